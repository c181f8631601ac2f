/// <summary>
/// Where a crew popup opens relative to its item; Vertical, Horisontal and Both mirror its border.
/// </summary>
public enum PopupPosition
{
	Design,
	Vertical,
	Horisontal,
	Both,
	Left,
	Left2
}
