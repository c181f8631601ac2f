using System.Collections.Generic;
using System.Linq;

namespace UserData
{
	public class UserInventory
	{
		public List<UserEquip> Inventory = new List<UserEquip>();

		public int CountUnequipedItems()
		{
			return Inventory.Count(IsUnequiped);
		}

		/// <summary>
		/// True when an item of the equip model lies in the inventory with no unit wearing it.
		/// </summary>
		public bool HaveUnequipedItem(int equip)
		{
			return Inventory.Any(x => x.Equip == equip && IsUnequiped(x));
		}

		private static bool IsUnequiped(UserEquip item)
		{
			return !DataStorage.UserUnits.Units.Any(x => x.MainHand == item.ID || x.OffHand == item.ID || x.Cloth == item.ID);
		}
	}
}
