/*
 * Draws the ground marker under a unit: a shadow sized from the unit radius, and a target icon
 * hidden at Awake and toggled by SetTargetVis.
 */
using UnityEngine;
using UnityEngine.UI;

class OverHudBottom : MonoBehaviour
{
	private Image _shadow;
	private Image _target;

	public void Awake()
	{
		_shadow = Helper.GetChild<Image>(gameObject, "shadow");
		_target = Helper.GetChild<Image>(gameObject, "ico_target");
		_target.enabled = false;
	}

	public void Setup(int maxHealth, float radius)
	{
		var sd = _shadow.GetComponent<RectTransform>().sizeDelta;
		// The shadow is square with side radius times 220; for example, radius 0.5 gives 110.
		sd.x = sd.y = radius * 220;
		_shadow.GetComponent<RectTransform>().sizeDelta = sd;
	}

    public void SetShadowVis(bool val)
    {
        _shadow.enabled = val;
    }

    public void SetTargetVis(bool vis)
    {
        _target.enabled = vis;
    }
}
