using UnityEngine;

[System.Serializable]
class EquipsView : MonoBehaviour
{
	public GameObject[] Swords;

	public EquipsView()
	{
	}

	/// <summary>
	/// Shows only the sword whose name matches weaponPrefub, ignoring case. With no match the first
	/// sword is shown, so Swords must not be empty.
	/// </summary>
	public GameObject EquipWeapon(string weaponPrefub)
	{
		weaponPrefub = weaponPrefub.ToLower();
		GameObject gameObject = null;
		bool flag = false;
		foreach (GameObject gameObject1 in this.Swords)
		{
			gameObject1.SetActive(gameObject1.name.ToLower() == weaponPrefub);
			flag = (flag ? true : gameObject1.activeSelf);
			if (gameObject1.activeSelf)
			{
				gameObject = gameObject1;
			}
		}
		if (!flag)
		{
			this.Swords[0].SetActive(true);
			gameObject = this.Swords[0];
		}
		return gameObject;
	}
}
