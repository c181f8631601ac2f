/// <summary>
/// The extra tutorials that follow the main one; each name is also its list in the tutorial script.
/// </summary>
public enum DopTutors
{
	Ship,
	Reqruit,
	Equip,
	Cadaver
}
