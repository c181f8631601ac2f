using UnityEngine;

/// <summary>
/// A piece of UI placed in the world, shown and hidden as a whole.
/// </summary>
public class GuiNode : MonoBehaviour
{
	public bool Visible
	{
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}
}
