/*
 * Walks the first-play tutorial through the command host. Step runs one action, then checks that
 * the dialog shows the expected hint, which objects are lifted into the container and in what
 * order, and whether the arrow or the hand is shown. The arrow must lie within 100 pixels of the
 * first lifted object.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
	TutorialPanel p => Get<TutorialPanel>("TutorialPanel");

	void Step(string action, string word, string lifted, string pointer)
	{
		Run(action);
		var c = p.Container;
		Assert.True(p.Dialog.gameObject.activeSelf);
		Assert.Contains(word, p.Hint.text);
		Assert.Equal(lifted, string.Join(" ", Enumerable.Range(0, c.childCount).Select(i => c.GetChild(i).name)));
		Assert.Equal(pointer == "Arrow", p.Arrow.gameObject.activeSelf);
		Assert.Equal(pointer == "Hand", p.Hand.gameObject.activeSelf);
		if (pointer == "Arrow" && c.childCount > 0)
			Assert.True(Vector3.Distance(p.Arrow.position, c.GetChild(0).position) < 100);
	}

	[Fact]
	public void NewUserDoingWhatEachDialogSaysWalksEveryStepThenPlaysWithSavedLoadout()
	{
		// The first arrow follows a HUD point on an enemy, matching its screen position after 0.5
		// s. After the last enemy dies, the dialog and arrow close. The menu steps then save
		// Crystal into slot 2, and the next start ends the tutorial with no second skill.
		Step("call ChapterSelect OnStartBtnClick", "點擊敵人", "", "Arrow");
		var hud = p.Arrow.GetComponent<UIFollowTarget>().Target;
		Assert.NotNull(hud.parent.GetComponent<EnemyController>());
		Run("wait 0.5");
		var seen = Camera.main.WorldToScreenPoint(hud.position);
		Assert.True(Mathf.Abs(p.Arrow.position.x - seen.x) < 1 && Mathf.Abs(p.Arrow.position.y - seen.y) < 1);
		Step("touch Enemy1 3", "點擊施放技能", "Skill1", "Arrow");
		Step("click Skill1", "藍色", "Turret2", "Arrow");
		Step("click Turret2", "藍魔火箭炮", "", "");
		Step("touch Enemy2 3", "拖動技能", "Skill2", "Hand");
		var e = Camera.main.WorldToScreenPoint(Program.Find("Enemy3").transform.position);
		Step("drag Skill2 " + (int)e.x + " " + (int)e.y, "綠色", "Turret3", "Arrow");
		Step("click Turret3", "激光類", "", "");
		Run("touch Enemy3 2");
		Assert.Empty(Object.FindObjectsOfType<EnemyController>());
		Assert.False(p.Dialog.gameObject.activeSelf || p.Arrow.gameObject.activeSelf);
		Assert.True(p.Main.gameObject.activeSelf);
		Step("wait 1", "裝備", "TurretButton", "Arrow");
		Step("call ChapterSelect OnTurretBtnClick", "出戰列表", "CrystalButton SelectedTurret2 DragTurret", "Hand");
		Step("drag CrystalButton 120 400 SelectedTurret2", "回到主界面", "TurretCloseBtn", "Arrow");
		Step("call TurretPanel Close", "開始", "StartButton", "Arrow");
		Run("call ChapterSelect OnStartBtnClick");
		Assert.False(p.gameObject.activeSelf || DataManager.GetFirstPlay());
		Assert.Equal(0, p.Container.childCount);
		Assert.Equal("Crystal1", Get<TurretIcon>("Turret2").Icon.sprite.name);
		Assert.Equal(-1, Get<SkillIcon>("Skill2").id);
	}

	[Fact]
	public void SkipMidWayRestoresControlsAndEndsTutorialForGood()
	{
		// Skipping mid-way returns the lifted Turret2 to FightPanel so it can be clicked. After a
		// rebuild the tutorial stays off, and the second turret and skill are empty.
		Run("call ChapterSelect OnStartBtnClick");
		Run("touch Enemy1 3");
		Run("click Skill1");
		Run("call TutorialPanel Skip");
		Assert.Equal("FightPanel", Program.Find("Turret2").transform.parent.name);
		Run("click Turret2");
		Assert.False(p.gameObject.activeSelf || p.Dialog.gameObject.activeSelf);
		Program.BuildGame();
		Run("call ChapterSelect OnStartBtnClick");
		Assert.False(p.Dialog.gameObject.activeSelf);
		Assert.False(Get<TurretIcon>("Turret2").Icon.enabled);
		Assert.Equal(-1, Get<SkillIcon>("Skill2").id);
	}
}
