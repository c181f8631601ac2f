/*
 * Holds the island pick-ups, one UserGarbage per entry, each naming its slot.
 */
using System.Collections.Generic;

namespace UserData
{
	public class UserGarbages
	{
		public List<UserGarbage> Garbages = new List<UserGarbage>();
	}
}
