/*
 * Holds the player's ships; each UserShip finds its own crew through its ID.
 */
using System.Collections.Generic;

namespace UserData
{
	public class UserShipsList
	{
		public List<UserShip> Ships = new List<UserShip>();
	}
}
