/*
 * Shows the three star toggles for a Boss adventure, turned on by the player's earned stars, and
 * hides itself for any other adventure type.
 */
using UnityEngine;
using UnityEngine.UI;

internal class AdventureStars : MonoBehaviour
{
	public void Setup(StaticData.AdventureModel model, UserData.UserAdventure userAdv)
	{
		if (model.Type == StaticData.AdventureType.Boss)
		{
			base.gameObject.SetActive(value: true);
			Toggle star = Helper.GetChild<Toggle>(base.gameObject, "star0");
			// A null userAdv means the adventure was never played, so all three stars are off.
			star.isOn = userAdv != null && userAdv.Stars >= StaticData.AdvStars.Star1;
			star = Helper.GetChild<Toggle>(base.gameObject, "star1");
			star.isOn = userAdv != null && userAdv.Stars >= StaticData.AdvStars.Star2;
			star = Helper.GetChild<Toggle>(base.gameObject, "star2");
			star.isOn = userAdv != null && userAdv.Stars >= StaticData.AdvStars.Star3;
		}
		else
		{
			base.gameObject.SetActive(value: false);
		}
	}
}
