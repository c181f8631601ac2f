/// <summary>
/// The side of its target a tutorial arrow stands on.
/// </summary>
public enum ArrowSide
{
	None,
	Top,
	Right,
	LeftTop,
	Bottom
}
