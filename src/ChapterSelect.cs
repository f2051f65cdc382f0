/*
 * Reads the saved loadouts into fixed icon slots. The screen hides itself and its bottom bar
 * whenever it hands over to the turret panel, the skill panel or a level; Show undoes that and
 * tells the tutorial.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// The chapter screen: shows the loadouts and opens the turret and skill screens or the next level.
/// </summary>
public class ChapterSelect : MonoBehaviour
{
	public TurretPanel TurretPanel;
	public SkillPanel SkillPanel;
	public Transform Bottom;
	public Image[] Turrets, Skills;

	void Start() {
		RefreshSelectedTurrets();
		RefreshSelectedSkills();
	}

	public void Show() {
		gameObject.SetActive(true);
		Bottom.gameObject.SetActive(true);
		RefreshSelectedTurrets();
		RefreshSelectedSkills();
		TutorialManager.OnChapterScreenShow();
	}

	public void RefreshSelectedTurrets() {
		ShowIcons(Turrets, DataManager.GetSelectedTurrets(), id => TurretManager.GetSprite(id, DataManager.GetTurretLevel(id)));
	}

	public void RefreshSelectedSkills() {
		ShowIcons(Skills, DataManager.GetSelectedSkills(), SkillManager.GetSprite);
	}

	void ShowIcons(Image[] icons, List<int> ids, System.Func<int, Sprite> sprite) {
		for (int i = 0; i < icons.Length; i++) {
			// Slots past the loadout length are disabled but keep their old sprite. With two ids
			// and three icons, the third is hidden.
			icons[i].enabled = i < ids.Count;
			if (i < ids.Count)
				icons[i].sprite = sprite(ids[i]);
		}
	}

	public void OnTurretBtnClick() {
		Hide();
		TurretPanel.gameObject.SetActive(true);
		TurretPanel.Refresh();
		TutorialManager.OnTurretPanelOpen();
	}

	public void OnSkillBtnClick() {
		Hide();
		SkillPanel.gameObject.SetActive(true);
		SkillPanel.Refresh();
	}

	public void OnStartBtnClick() {
		Hide();
		// The level started is the furthest one saved, not one the player picks.
		GameManager.StartLevel(DataManager.GetCurrentLevel());
	}

	void Hide() {
		gameObject.SetActive(false);
		Bottom.gameObject.SetActive(false);
	}
}
