/*
 * Pops a button into view by growing its scale from zero to full over about a sixth of a second
 * when Show activates it.
 */
using UnityEngine;

public class BuildingButton : MonoBehaviour {

	Transform _self;

	float _showAnimTimer = -1.0f;

	void Awake() {

		_self = transform;
	}
	
	void Update() {

		// At 6 per second, the timer drops from 1 to 0 in about 0.17 s.
		_showAnimTimer -= Time.deltaTime * 6.0f;
		if (_showAnimTimer < 0.0f) {
			_self.localScale = Vector3.one;
		}
		else {
			_self.localScale = Vector3.one * (1.0f - _showAnimTimer);
		}
	}

	public void Show(bool state) {

		// Only a switch from hidden to shown restarts the grow animation.
		if (state && !gameObject.activeSelf) {
			_showAnimTimer = 1.0f;
			transform.localScale = Vector3.zero;
		}
		gameObject.SetActive(state);
	}
}
