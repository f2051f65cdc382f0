using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Tutorial overlay that points at other UI pieces. Start records each target's original parent.
/// Every step method first calls ResetAll to put all targets back and hide the hand, then moves the
/// one target it highlights under Container, so it shows above the overlay, and either places the
/// arrow at a fixed position or starts a hand animation phase. The dialog steps only move the
/// dialog box and set the hint text. Start must run before any step, because ResetAll reparents to
/// the saved parents.
/// </summary>
public class TutorialPanel : MonoBehaviour
{
	public Transform Turret2;
	public Transform Turret3;

	public Transform Skill1;
	public Transform Skill2;

	public Transform TurretButton;
	public Transform CrystalButton;

	public Transform SecondTurretDropArea;

	public Transform TurretPanelCloseBtn;
	public Transform StartLevelBtn;

	public Transform DragTurret;

	/// <summary>
	/// These are local positions for the arrow, set in the Inspector, one for each arrow step.
	/// </summary>
	public Vector3 Skill1Pos;

	public Vector3 Turret2Pos;

	public Vector3 Turret3Pos;

	public Vector3 UpgradeTurretPos;

	public Vector3 TurretClosePos;
	public Vector3 StartLevelPos;

	public Transform Dialog;
	public Text Hint;

	public Transform Container;
	public Transform Arrow;
	public Transform Hand;
	public Transform Main;

	public Transform Top;
	public Transform Bottom;

	/// <summary>
	/// Start saves these so ResetAll can return each target to the parent it came from.
	/// </summary>
	private Transform Turret2Parent;
	private Transform Turret3Parent;

	private Transform Skill1Parent;
	private Transform Skill2Parent;

	private Transform TurretButtonParent;
	private Transform CrystalButtonParent;

	private Transform SecondTurretDropAreaParent;

	private Transform TurretPanelCloseBtnParent;
	private Transform StartLevelBtnParent;

	private Transform DragTurretParent;

	private void Start()
	{
		Turret2Parent = Turret2.parent;
		Turret3Parent = Turret3.parent;

		Skill1Parent = Skill1.parent;
		Skill2Parent = Skill2.parent;

		TurretButtonParent = TurretButton.parent;
		CrystalButtonParent = CrystalButton.parent;

		SecondTurretDropAreaParent = SecondTurretDropArea.parent;

		TurretPanelCloseBtnParent = TurretPanelCloseBtn.parent;
		StartLevelBtnParent = StartLevelBtn.parent;

		DragTurretParent = DragTurret.parent;
	}

	/// <summary>
	/// The arrow tracks the enemy's hud transform, using the game and UI cameras taken from
	/// HudManager.
	/// </summary>
	public void ShowArrowFllowEnemy(EnemyController ec)
	{
		ResetAll();

		Arrow.gameObject.SetActive(true);
		Arrow.GetComponent<UIFollowTarget>().Target = ec.hud;
		Arrow.GetComponent<UIFollowTarget>().gameCam = HudManager.Instance.GameCamera;
		Arrow.GetComponent<UIFollowTarget>().uiCam = HudManager.Instance.UICamera;
	}

	public void HideArrow()
	{
		Arrow.gameObject.SetActive(false);
	}

	public void ShowArrowAtSkill1()
	{
		ResetAll();

		Skill1.SetParent(Container);

		Arrow.gameObject.SetActive(true);
		// Clearing Target stops following any enemy, so the fixed local position set below holds.
		Arrow.GetComponent<UIFollowTarget>().Target = null;
		Arrow.localPosition = Skill1Pos;
	}

	public void ShowArrowAtTurret2()
	{
		ResetAll();

		Turret2.SetParent(Container);

		Arrow.gameObject.SetActive(true);
		Arrow.GetComponent<UIFollowTarget>().Target = null;
		Arrow.localPosition = Turret2Pos;
	}

	public void ShowHandPhase1()
	{
		ResetAll();
		// ResetAll leaves the arrow visible, so the steps that use the hand hide the arrow
		// themselves.
		HideArrow();

		Skill2.SetParent(Container);

		Hand.gameObject.SetActive(true);
		// The Animator parameter Phase selects which hand animation plays; ShowHandPhase2 sets it
		// to 2.
		Hand.GetComponent<Animator>().SetInteger("Phase", 1);
	}

	public void ShowArrowAtTurret3()
	{
		ResetAll();

		Turret3.SetParent(Container);

		Arrow.gameObject.SetActive(true);
		Arrow.GetComponent<UIFollowTarget>().Target = null;
		Arrow.localPosition = Turret3Pos;
	}

	/// <summary>
	/// This hides the dialog, arrow and hand without calling ResetAll, so any target already under
	/// Container stays there. The overlay is kept but made almost transparent.
	/// </summary>
	public void WaitForStep8()
	{
		Dialog.gameObject.SetActive(false);
		Arrow.gameObject.SetActive(false);
		Hand.gameObject.SetActive(false);

		Main.gameObject.SetActive(true);
		Main.GetComponent<Image>().color = new Color(0, 0, 0, 0.05f);
	}

	public void ShowArrowAtUpgradeTurret()
	{
		ResetAll();

		// Restores the darker overlay after WaitForStep8 lightened it.
		Main.GetComponent<Image>().color = new Color(0, 0, 0, 0.75f);

		TurretButton.SetParent(Container);

		Arrow.gameObject.SetActive(true);
		Arrow.GetComponent<UIFollowTarget>().Target = null;
		Arrow.localPosition = UpgradeTurretPos;
	}

	public void ShowHandPhase2()
	{
		ResetAll();

		// Phase 2 lifts three pieces at once: the crystal button, the drop area and the turret to
		// drag.
		CrystalButton.SetParent(Container);

		SecondTurretDropArea.SetParent(Container);

		DragTurret.SetParent(Container);

        HideArrow();

        Hand.gameObject.SetActive(true);
        Hand.GetComponent<Animator>().SetInteger("Phase", 2);
    }

	public void ShowArrowAtTurretClose()
	{
		ResetAll();

		TurretPanelCloseBtn.SetParent(Container);

		Arrow.gameObject.SetActive(true);
		Arrow.GetComponent<UIFollowTarget>().Target = null;
		Arrow.localPosition = TurretClosePos;
		// The arrow is flipped around X here, and ResetAll sets the rotation back to zero for the
		// other arrow steps.
		Arrow.localRotation = Quaternion.Euler(180, 0, 0);
	}

	public void ShowArrowAtStartLevel()
	{
		ResetAll();

		StartLevelBtn.SetParent(Container);

		Arrow.gameObject.SetActive(true);
		Arrow.GetComponent<UIFollowTarget>().Target = null;
		Arrow.localPosition = StartLevelPos;
	}

	public void ShowDialogStep0()
	{
		// Dialog steps 0 to 8 place the box at y 195, while steps 81, 9 and 10 place it at y -237.
		Dialog.localPosition = new Vector3(0, 195, 0);

		Dialog.gameObject.SetActive(true);

		// The hint strings use rich text color tags, so the Text needs rich text enabled to show
		// the colours.
		Hint.text = "點擊敵人進行攻擊，按定可進行連射。\n<color=red>紅色</color>的炮塔為<color=red>物理傷害</color>，對<color=red>紅色</color>的敵人能造成高額傷害";
	}

	public void ShowDialogStep1()
	{
		Dialog.localPosition = new Vector3(0, 195, 0);

		Dialog.gameObject.SetActive(true);

		Hint.text = "點擊施放技能。\n技能分<color=red>點擊</color>和<color=blue>拖動</color>兩種施放方式，註意看技能右上角的角標";
	}

	public void ShowDialogStep2()
	{
		Dialog.localPosition = new Vector3(0, 195, 0);

		Dialog.gameObject.SetActive(true);

		Hint.text = "敵方出現了一個<color=blue>藍色</color>的敵人，註意看敵人腳下的光圈。\n點擊<color=blue>藍色</color>炮塔切換，針對敵人的弱點進行攻擊！";
	}

	public void ShowDialogStep3()
	{
		Dialog.localPosition = new Vector3(0, 195, 0);

		Dialog.gameObject.SetActive(true);

		Hint.text = "您現在使用的炮塔的<color=blue>藍魔火箭炮</color>，自帶追蹤功能，按定屏幕任意地方開火，就可消滅敵人";
	}

	public void ShowDialogStep4()
	{
		Dialog.localPosition = new Vector3(0, 195, 0);

		Dialog.gameObject.SetActive(true);

		Hint.text = "好，現在來嘗試施放<color=blue>拖動技能</color>。\n把技能從技能框拖到敵人臉上釋放";
	}

	public void ShowDialogStep5()
	{
		Dialog.localPosition = new Vector3(0, 195, 0);

		Dialog.gameObject.SetActive(true);

		Hint.text = "敵方出現了一個<color=green>綠色</color>的敵人，這類敵人雙抗都很高。\n點擊<color=green>綠色</color>炮塔切換，針對敵人的弱點，對敵人造成無視防御的真實傷害！";
	}

	public void ShowDialogStep6()
	{
		Dialog.localPosition = new Vector3(0, 195, 0);

		Dialog.gameObject.SetActive(true);

		Hint.text = "註意當前的炮塔是<color=red>激光類</color>，需要<color=red>手指按定</color>進行攻擊！";
	}

	public void ShowDialogStep8()
	{
		Dialog.localPosition = new Vector3(0, 195, 0);

		Dialog.gameObject.SetActive(true);

		Hint.text = "工慾善其事必先利其器，點擊<color=red>炮塔</color>按鈕，進去裝備界面。";
	}

	public void ShowDialogStep81()
	{
		Dialog.localPosition = new Vector3(0, -237, 0);

		Dialog.gameObject.SetActive(true);

		Hint.text = "拖動新的炮塔到左方的出戰列表，就可以在戰鬥中使用新的武器";
	}

	public void ShowDialogStep9()
	{
		Dialog.localPosition = new Vector3(0, -237, 0);

		Dialog.gameObject.SetActive(true);

		Hint.text = "很好，讓我們回到主界面，準備迎擊敵人！";
	}

	public void ShowDialogStep10()
	{
		Dialog.localPosition = new Vector3(0, -237, 0);

		Dialog.gameObject.SetActive(true);

		Hint.text = "萬事俱備，主人請點擊<color=red>開始</color>按鈕出戰，迎擊敵人！";
	}

	public void ResetAll()
	{
		Hand.gameObject.SetActive(false);

		// Undoes any flip from ShowArrowAtTurretClose before the next arrow is placed.
		Arrow.localRotation = Quaternion.Euler(0, 0, 0);

		// Every target is reparented whether or not it was lifted, so a step need not know which
		// piece the previous step moved.
		Turret2.SetParent(Turret2Parent);
		Turret3.SetParent(Turret3Parent);

		Skill1.SetParent(Skill1Parent);
		Skill2.SetParent(Skill2Parent);

		TurretButton.SetParent(TurretButtonParent);
		CrystalButton.SetParent(CrystalButtonParent);

		SecondTurretDropArea.SetParent(SecondTurretDropAreaParent);

		TurretPanelCloseBtn.SetParent(TurretPanelCloseBtnParent);
		StartLevelBtn.SetParent(StartLevelBtnParent);

		DragTurret.SetParent(DragTurretParent);
	}

	public void Skip()
	{
		TutorialManager.Skip();
	}
}
