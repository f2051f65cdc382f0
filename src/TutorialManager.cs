/*
 * Runs the first-play tutorial as an ordered list of steps, each waiting for a named hook. Game
 * code calls the static On hooks. Next runs the current step's action on the panel and advances
 * only while first play is on, an instance exists and the hook matches, so other events are
 * ignored. Because hooks repeat, only position decides which EnemyDead or SkillCast a step
 * answers. The final step calls Skip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The first-play tutorial. The first levels use its own loadout; each hook shows the next step of
/// TutorialPanel when it is the action the current step asks for.
/// </summary>
public class TutorialManager : MonoBehaviour
{
	public static TutorialManager Instance;

	public TutorialPanel Panel;

	/// <summary>
	/// Index of the step waiting for its hook; each new instance starts again at 0.
	/// </summary>
	int step;

	// Step i is shown when the hook named beside it comes.
	static readonly (string hook, Action<TutorialPanel> show)[] steps = {
		("LevelStart", p => {
			p.gameObject.SetActive(true);
			p.Main.gameObject.SetActive(true);
			// Takes the first enemy found, so at least one EnemyController must exist when the
			// level starts.
			p.ShowArrowFllowEnemy(FindObjectsOfType<EnemyController>()[0]);
			p.ShowDialogStep0();
		}),
		("EnemyDead", p => { p.ShowDialogStep1(); p.ShowArrowAtSkill1(); }),
		("SkillCast", p => { p.ShowDialogStep2(); p.ShowArrowAtTurret2(); }),
		("TurretSwitch", p => { p.ResetAll(); p.HideArrow(); p.ShowDialogStep3(); }),
		("EnemyDead", p => { p.ShowDialogStep4(); p.ShowHandPhase1(); }),
		("SkillCast", p => { p.ShowDialogStep5(); p.ShowArrowAtTurret3(); }),
		("TurretSwitch", p => { p.ResetAll(); p.HideArrow(); p.ShowDialogStep6(); }),
		("EnemyDead", p => p.WaitForStep8()),
		("ChapterScreenShow", p => { p.ShowDialogStep8(); p.ShowArrowAtUpgradeTurret(); }),
		("TurretPanelOpen", p => { p.ShowDialogStep81(); p.ShowHandPhase2(); }),
		("TurretDropped", p => { p.ShowDialogStep9(); p.ShowArrowAtTurretClose(); }),
		("TurretPanelClose", p => { p.ShowDialogStep10(); p.ShowArrowAtStartLevel(); }),
		("LevelStart", p => Skip()),
	};

	void Awake() {
		Instance = this;
		step = 0;
	}

	public static List<int> GetSelectedTurrets() { return new List<int> { 0, 11, 8 }; }

	public static int GetTurretLevel() { return 1; }

	public static List<int> GetSelectedSkills() { return new List<int> { 0, 2 }; }

	public static int GetSkillLevel() { return 1; }

	public static void OnLevelStart() { Next("LevelStart"); }

	public static void OnEnemyDead() { Next("EnemyDead"); }

	public static void OnSkillCast() { Next("SkillCast"); }

	public static void OnTurretSwitch() { Next("TurretSwitch"); }

	public static void OnChapterScreenShow() { Next("ChapterScreenShow"); }

	public static void OnTurretPanelOpen() { Next("TurretPanelOpen"); }

	public static void OnTurretDropped() { Next("TurretDropped"); }

	public static void OnTurretPanelClose() { Next("TurretPanelClose"); }

	static void Next(string hook) {
		if (!DataManager.GetFirstPlay() || Instance == null || steps[Instance.step].hook != hook)
			return;
		// The step advances before the action runs. After the last one, step equals the length of
		// steps, and Next never indexes past it only because that step's Skip clears first play,
		// so the guard returns first.
		steps[Instance.step++].show(Instance.Panel);
	}

	public static void Skip() {
		TutorialPanel p = Instance.Panel;
		p.ResetAll();
		p.HideArrow();
		p.Hand.gameObject.SetActive(false);
		p.Dialog.gameObject.SetActive(false);
		p.gameObject.SetActive(false);
		DataManager.SetFirstPlay(false);
	}
}
