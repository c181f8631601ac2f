/// <summary>
/// The scroll area of a paged list.
/// </summary>
internal class ScrollerWithCloser : UnityEngine.UI.ScrollRect
{
}
