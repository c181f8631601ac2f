/*
 * Holds the player's achievement progress as a list of UserAchiev records.
 */
using System.Collections.Generic;

namespace UserData
{
	public class UserAchievs
	{
		public List<UserAchiev> Achievs = new List<UserAchiev>();
	}
}
