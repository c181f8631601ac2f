/// <summary>
/// Two placement choices, left bottom and right bottom; LeftBottom is the default.
/// </summary>
enum HeadPos {
	LeftBottom,
	RightBottom
}
