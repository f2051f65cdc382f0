/*
 * One shared instance, set on Awake, lets static calls reach the battle icons and hint. ShowHint
 * shows text and restarts a two-second coroutine that hides it. The pause and resume buttons pair
 * the pause panel with GameManager's pause flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// The battle HUD: loadout icons, hint text and the pause and tutorial-buy panels.
/// </summary>
public class FightPanel : MonoBehaviour
{
	public static FightPanel Instance;

	public TurretIcon[] TurretIcons;
	public SkillIcon[] SkillIcons;
	public Text Hint;
	public Transform PausePanel, TutorialBuyPanel;

	void Awake() {
		Instance = this;
	}

	public void ResetIcons() {
		foreach (TurretIcon icon in TurretIcons)
			icon.Reset();
		foreach (SkillIcon icon in SkillIcons)
			icon.Reset();
	}

	/// <summary>
	/// Every turret icon's Cd is called together.
	/// </summary>
	public static void CdTurretSwitch() {
		foreach (TurretIcon icon in Instance.TurretIcons)
			icon.Cd();
	}

	public static void DeselectAllTurrets() {
		foreach (TurretIcon icon in Instance.TurretIcons)
			icon.Deselect();
	}

	public static void ShowHint(string text) {
		Instance.Hint.text = text;
		Instance.Hint.gameObject.SetActive(true);
		// A new hint gets its own full 2 seconds.
		Instance.StopCoroutine("HideHint");
		Instance.StartCoroutine("HideHint");
	}

	/// <summary>
	/// The hint is started and stopped by name, which is what lets ShowHint cancel the earlier
	/// timer.
	/// </summary>
	IEnumerator HideHint() {
		yield return new WaitForSeconds(2);
		Hint.gameObject.SetActive(false);
	}

	public void OnPauseBtnClick() {
		GameManager.Pause();
		PausePanel.gameObject.SetActive(true);
	}

	public void OnResumeBtnClick() {
		PausePanel.gameObject.SetActive(false);
		GameManager.Resume();
	}

	public void OnCloseTutorialBuyPanel() {
		TutorialBuyPanel.gameObject.SetActive(false);
	}
}
