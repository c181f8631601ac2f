/*
 * Base for UI windows: shows or hides its own GameObject and toggles dragging on the main camera's
 * CameraIsland.
 */
using UnityEngine;

public class BaseWindow : MonoBehaviour {
	public void Show(bool state) {
		gameObject.SetActive(state);
	}
	
	protected void DisableCameraMoving() {
		Camera.main.GetComponent<CameraIsland>().DragEnabled = false;
	}
	
	protected void EnableCameraMoving() {
		Camera.main.GetComponent<CameraIsland>().DragEnabled = true;
	}
	
	// Called by the Close button
	public void CloseButtonClicked() {
		// Restores camera dragging before the window hides itself.
		EnableCameraMoving();
		Show(false);
	}
}
