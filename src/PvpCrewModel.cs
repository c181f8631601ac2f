using StaticData;

/// <summary>
/// One crew slot of an async PvP opponent: a unit (Unit is its model id) with its equipment, or a
/// support (Unit is the support model id).
/// </summary>
public class PvpCrewModel : UserData.EquipUnit
{
    public int CrewID { get; set; }
    public int Unit { get; set; }
    public CrewType Type { get; set; }
    public int Position { get; set; }
}
