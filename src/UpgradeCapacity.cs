/*
 * Sets only the localized title on Start. The capacity text fields are public and are not written
 * here, and Update is empty.
 */
using UnityEngine;

public class UpgradeCapacity : MonoBehaviour 
{
    public UnityEngine.UI.Text TitleText;
    public UnityEngine.UI.Text GoldCapacity;
    public UnityEngine.UI.Text StoneCapacity;
    public UnityEngine.UI.Text WoodCapacity;

    void Start()
    {
        TitleText.text = StaticData.Language.Get("CapacityTitleText");
    }
	
	void Update ()
	{
	
	}
}
