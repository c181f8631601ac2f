/*
 * Holds the player's hero abilities as a plain list of HeroAbility records.
 */
using System.Collections.Generic;

namespace UserData
{
	public class UserHeroAbilities
	{
		public List<HeroAbility> HeroAbilities = new List<HeroAbility>();
	}
}
