/*
 * Shows the skill upgrade screen, with one button and one model per skill, both indexed by skill
 * id, plus the title, description and upgrade cost of the selected skill. Select highlights a
 * skill, and RefreshDetail redraws its model, text and cost from the saved level. OnUpgrade spends
 * coins to raise that level. Close hands control back to the chapter selection panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class SkillPanel : MonoBehaviour {

	private static SkillPanel instance;

	public ChapterSelect SelectionPanel;

	public Transform Bottom;

	public List<Transform> SkillTransforms;

	public List<SkillButton> SkillButtons;

	public AudioSource SwitchSound;

	public Text Title;

	public Text Desc;

	public Transform CostTr;

	public Text Cost;

	public Button UpgradeBtn;

	public SelectedSkill[] SelectedSkills;

	public Image DragObject;

	[NonSerialized]
	public bool IsDragging;

	[NonSerialized]
	public int DraggingIndex;	// 当前拖拽的所选技能componet的index

	/// <summary>
	/// Skill id shown in detail, -1 until the first Refresh; it indexes both SkillButtons and
	/// SkillTransforms.
	/// </summary>
	[NonSerialized]
	public int SelectedSkill = -1;

	public static SkillPanel Instance {
		get {
			return instance;
		}
	}

	void Awake() {
		instance = this;
	}

	public void Refresh() {
		for(int i = 0; i < SkillButtons.Count; i++) {
			SkillButtons [i].Refresh ();
		}

		// 如果没有选之前的技能，选择第一个技能
		if (this.SelectedSkill == -1) {
			// Needs at least one saved selected skill, or indexing element 0 throws.
			List<int> selected = DataManager.GetSelectedSkills();
			Select(selected[0]);
		}

		// 重新刷新选中的技能
		Select (this.SelectedSkill);

		// 刷新seletectin panel
		RefreshSelection();
	}

	public void RefreshSelection() {
		for (int i = 0; i < SelectedSkills.Length; i++) {
			SelectedSkills [i].Refresh ();
		}
	}

	public void Select(int id) {
		// Reselecting the current skill does nothing, so callers that need a redraw after the
		// level changes must call RefreshDetail themselves.
		if (id == this.SelectedSkill) {
			return;
		}

		for(int i = 0; i < SkillButtons.Count; i++) {
			SkillButtons [i].Deselect ();
		}
		SkillButtons [id].Select ();

		this.SelectedSkill = id;

		RefreshDetail ();
	}

	void RefreshDetail() {
		int level = DataManager.GetSkillLevel (this.SelectedSkill);
		RefreshModel ();
		RefreshTitleAndDesc (level);
		RefreshCost (level);
	}

	void RefreshCost(int level) {
		if (level == 3) {	// 如果已经满级，就不显示升级价格和按钮
			CostTr.gameObject.SetActive (false);
			UpgradeBtn.gameObject.SetActive (false);
		} else {
			CostTr.gameObject.SetActive (true);
			UpgradeBtn.gameObject.SetActive (true);
			// Shows the price of reaching the next level; for example, at level 1 it shows the
			// cost of level 2.
			Cost.text = SkillData.GetUpgradeCostById (this.SelectedSkill, level + 1).ToString ();
		}
	}

	void RefreshTitleAndDesc(int level) {
		// Level 0 means not yet learned, so its texts come from level 1. Levels 1 and 2 add the
		// next level's description after a line break, and level 3 has no next level.
		Title.text = SkillData.GetName (this.SelectedSkill, level == 0 ? level + 1 : level).Trim ();
		string desc = SkillData.GetDesc (this.SelectedSkill, level == 0 ? level + 1 : level).Trim ();
		if (level > 0 && level < 3) {
			desc = string.Format ("{0}\n下一級，{1}", desc, SkillData.GetDesc(this.SelectedSkill, level + 1).Trim ());
		}
		Desc.text = desc;
	}

	void RefreshModel() {
		for(int i = 0; i < SkillTransforms.Count; i++) {
			SkillTransforms [i].gameObject.SetActive (false);
		}
		SkillTransforms [this.SelectedSkill].gameObject.SetActive (true);

		// 技能刷新时播放的音效
		AudioManager.SpawnFx (SwitchSound);
	}

	public void Close() {
		gameObject.SetActive (false);
		SelectionPanel.gameObject.SetActive (true);
		Bottom.gameObject.SetActive (true);

		// Brings the selection panel's skill list up to date on return.
		SelectionPanel.RefreshSelectedSkills ();
	}

	public void OnUpgrade() {
		// 如果已经满级，目前没有必要执行升级逻辑，之所以会调到这个方法，可能是按钮禁用失败了
		int level = DataManager.GetSkillLevel (this.SelectedSkill);
		if (level == 3) {
			return;
		}

		int cost = SkillData.GetUpgradeCostById (this.SelectedSkill, level + 1);

		// 如果金币不足，弹出确认框询问用户是否进入商城购买更多金币
		if (cost > DataManager.GetCoin ()) {
			Dialog.Instance.OpenConfirm ("金幣不足，是否馬上充值？", (b, o) => {
				if (b) {
					ShopPanel.Open();
				}
			});
			return;
		}

		// 金币足够，升级，刷新面板
		DataManager.SkillLevelUp (this.SelectedSkill);
		DataManager.AddCoin (-cost);
		// Select returns early for an unchanged id, so Refresh alone would not redraw the new
		// level; the RefreshDetail call below does.
		Refresh ();
		RefreshDetail ();
	}

	public void PlaySwitchSound() {
		AudioManager.SpawnFx (SwitchSound);
	}
}
