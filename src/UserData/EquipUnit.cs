namespace UserData
{
	/// <summary>
	/// A unit that carries equipment: the player's units, adventure enemies and PvP crews.
	/// </summary>
	public abstract class EquipUnit
	{
		public int ID;
		public int Cloth;
		public int MainHand;
		public int OffHand;
	}
}
