/*
 * Sets the attached Text to the language entry for LangKey when notified.
 */
using UnityEngine;
using UnityEngine.UI;

class Localized : MonoBehaviour
{
	public string LangKey;

	public void OnLangChanged()
	{
		this.GetComponent<Text>().text = StaticData.Language.Get(this.LangKey);
	}
}
