/*
 * Holds crew placements for all ships in one list; each UserCrew names its ship.
 */
using System.Collections.Generic;

namespace UserData
{
	public class UserCrewList
	{
		public List<UserCrew> Crew = new List<UserCrew>();
	}
}
