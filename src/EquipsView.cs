/*
 * Shows one weapon model at a time by toggling the objects in Swords.
 */
using UnityEngine;

[System.Serializable]
class EquipsView : MonoBehaviour
{
	public GameObject[] Swords;

	public EquipsView()
	{
	}

	/// <summary>
	/// Name matching ignores case; if nothing matches, Swords[0] is shown instead, so Swords must
	/// hold at least one entry.
	/// </summary>
	public GameObject EquipWeapon(string weaponPrefub)
	{
		weaponPrefub = weaponPrefub.ToLower();
		GameObject shown = null;
		bool found = false;
		foreach (GameObject sword in this.Swords)
		{
			sword.SetActive(sword.name.ToLower() == weaponPrefub);
			found = (found ? true : sword.activeSelf);
			if (sword.activeSelf)
			{
				shown = sword;
			}
		}
		if (!found)
		{
			this.Swords[0].SetActive(true);
			shown = this.Swords[0];
		}
		return shown;
	}
}
