using System;

internal partial class SpokenHead
{
	/// <summary>
	/// Raised by any click on the screen; the tutorial step waits for it.
	/// </summary>
	public Action OnDarkClick;
}
