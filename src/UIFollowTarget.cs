using UnityEngine;

/// <summary>
/// Keeps a UI element over a world object, mapping its position from the game camera to the UI camera.
/// </summary>
public class UIFollowTarget : MonoBehaviour
{
	public Transform Target;
	public Camera gameCam, uiCam;

	void LateUpdate() {
		if (Target != null)
			transform.position = uiCam.ScreenToWorldPoint(gameCam.WorldToScreenPoint(Target.position));
	}
}
