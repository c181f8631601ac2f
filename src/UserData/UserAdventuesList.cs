using System.Collections.Generic;
using System.Linq;
using StaticData;

namespace UserData
{
	public class UserAdventuesList
	{
		public List<UserAdventure> Adventures = new List<UserAdventure>();

		/// <summary>
		/// True when the adventure has been won at the given tier or a higher one.
		/// </summary>
		public bool Have(int adventure, AdvStars stars)
		{
			return Adventures.Any(x => x.Adventure == adventure && x.Stars >= stars);
		}
	}
}
