/*
 * Holds the game and UI cameras in one instance set on Awake.
 */
using UnityEngine;

public class HudManager : MonoBehaviour
{
	public static HudManager Instance;

	public Camera GameCamera, UICamera;

	void Awake() {
		Instance = this;
	}
}
