/*
 * Holds an inspector-selectable ClickSound value, defaulting to Simple, on a game object.
 */
using UnityEngine;

class ClickSoundChoice : MonoBehaviour
{
	public ClickSound Click = ClickSound.Simple;
}
