namespace StaticData
{
	// Numbers matter: IslandCanvas tests 15..17 for the ship places, and BuildingView skips the
	// range PortalGate..CastleGate.
	public enum BuildingType
	{
		None,
		Main,
		Castle,
		Sawmill,
		Quarry,
		Diggings,
		WareHouse,
		Camp,
		Inn,
		Barracks,
		Smithy,
		Armory,
		VooDoo,
		Port,
		ShipPlace1 = 15,
		ShipPlace2,
		ShipPlace3,
		PortalGate,
		IslandArmory,
		IslandClan,
		CastleGate
	}
}
