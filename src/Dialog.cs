/*
 * One shared instance, set on Awake, serves both boxes. An alert only shows text. A confirm stores
 * a callback and a parameter, and Answer hides the box and passes the choice back with that
 * parameter.
 */
using UnityEngine;
using UnityEngine.UI;

public class Dialog : MonoBehaviour
{
	public static Dialog Instance;

	public Transform Alert, Confirm;
	public Text AlertText, ConfirmText;

	/// <summary>
	/// A second OpenConfirm before an answer replaces the first callback and parameter.
	/// </summary>
	System.Action<bool, object> callback;
	object param;

	void Awake() {
		Instance = this;
	}

	public void OpenAlert(string text) {
		AlertText.text = text;
		Alert.gameObject.SetActive(true);
	}

	public void OnAlertOk() {
		Alert.gameObject.SetActive(false);
	}

	public void OpenConfirm(string text, System.Action<bool, object> callback, object param = null) {
		ConfirmText.text = text;
		Confirm.gameObject.SetActive(true);
		this.callback = callback;
		this.param = param;
	}

	public void OnConfirmYes() {
		Answer(true);
	}

	public void OnConfirmNo() {
		Answer(false);
	}

	void Answer(bool yes) {
		Confirm.gameObject.SetActive(false);
		callback?.Invoke(yes, param);
	}
}
