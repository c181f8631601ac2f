/// <summary>
/// The side of its target a tutorial arrow stands on; TutorShowCadaver picks sides by number.
/// </summary>
public enum ArrowSide
{
	None,
	Top,
	Right,
	LeftTop,
	Bottom
}
