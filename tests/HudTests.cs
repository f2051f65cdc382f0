/*
 * Checks the fight HUD: turret icons and their shared cooldown, click and drag skills with coin
 * costs, the single wall, pause, and the dialogs. Start begins a level from chapter select. Active
 * reads a named object's own active flag.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HudTests : GameTest
{
	static void Start()
	{
		Run("call ChapterSelect OnStartBtnClick");
	}

	static bool Active(string name)
	{
		return Program.Find(name).activeSelf;
	}

	[Fact]
	public void TurretIconSwitchesOnceCooledDownAndLevelStartResetsIcons()
	{
		// The default loadout hides the fourth icon. Clicking the current turret keeps id 0 and
		// starts no cooldown. Switching to id 11 puts every mask at about half after 1 s, and a
		// click during that time is ignored. By 2.1 s the masks are clear and the switch to id 8
		// works.
		Start();
		var icons = FightPanel.Instance.TurretIcons;
		Assert.False(icons[3].gameObject.activeSelf);
		Assert.Equal("Rocket11", icons[1].Icon.sprite.name);
		Assert.Equal("Laser1", icons[2].Icon.sprite.name);
		Run("click Turret1");
		Assert.Equal(0, TurretManager.GetCurrentTurretId());
		Assert.Equal(0, icons[1].CdMask.fillAmount);
		Run("click Turret2");
		Assert.Equal(11, TurretManager.GetCurrentTurretId());
		Assert.Equal(new[] { "Normal", "Selected", "Normal" }, new[] { icons[0].Frame.sprite.name, icons[1].Frame.sprite.name, icons[2].Frame.sprite.name });
		Run("wait 1");
		for (int i = 0; i < 3; i++)
			Assert.InRange(icons[i].CdMask.fillAmount, 0.45f, 0.55f);
		Run("click Turret3");
		Assert.Equal(11, TurretManager.GetCurrentTurretId());
		Run("wait 1.1");
		Assert.Equal(0, icons[0].CdMask.fillAmount);
		Run("click Turret3");
		Assert.Equal(8, TurretManager.GetCurrentTurretId());

		// Skipping the tutorial and saving loadout 0, 3 shows that a new level clears the
		// cooldown, selects the first turret and marks the empty slot Disable.
		Run("call TutorialPanel Skip");
		DataManager.SetSelectedTurrets(new List<int> { 0, 3 });
		Start();
		Run("wait 0.1");
		Assert.Equal(0, TurretManager.GetCurrentTurretId());
		Assert.Equal(0, icons[1].CdMask.fillAmount);
		Assert.Equal("Disable", icons[2].Frame.sprite.name);
		Run("click Turret2");
		Assert.Equal(3, TurretManager.GetCurrentTurretId());
		Run("wait 2.1");
		Run("click Turret3");
		Assert.Equal(3, TurretManager.GetCurrentTurretId());
		Assert.Equal(0, icons[0].CdMask.fillAmount);
	}

	[Fact]
	public void ClickSkillHitsAllAndCostsGrowAfterFreeUseUntilCoinsRunOut()
	{
		// The first use is free, and a second click during cooldown does nothing. Each cast takes
		// 20 Hp from all three enemies. Paid casts then cost 50, 75 and 100, and the cooldown ends
		// between 2.9 and 3.1 s.
		Start();
		var icon = Get<SkillIcon>("Skill1");
		var e = Get<EnemyController>("Enemy1");
		Assert.Equal("免費", icon.Cost.text);
		Run("click Skill1");
		Run("click Skill1");
		Assert.Equal(new[] { 80f, 80, 80 }, new[] { e.Hp, Get<EnemyController>("Enemy2").Hp, Get<EnemyController>("Enemy3").Hp });
		Assert.Equal(1000, DataManager.GetCoin());
		Assert.Equal("50", icon.Cost.text);
		Run("wait 2.9");
		Run("click Skill1");
		Assert.Equal(80, e.Hp);
		Run("wait 0.2");
		Run("click Skill1");
		Assert.Equal(60, e.Hp);
		Assert.Equal(950, DataManager.GetCoin());
		Assert.Equal("75", icon.Cost.text);
		Run("wait 3.1");
		Run("click Skill1");
		Assert.Equal(875, DataManager.GetCoin());
		Assert.Equal("100", icon.Cost.text);

		// With 75 coins left, the 100-cost cast still lands but takes no coins, and play pauses
		// behind the recharge prompt. No keeps the shop closed and Yes opens it. A new level
		// resets the cost to free.
		DataManager.AddCoin(-800);
		Run("wait 3.1");
		Run("click Skill1");
		Assert.Equal(40, e.Hp);
		Assert.Equal(75, DataManager.GetCoin());
		Assert.False(GameManager.IsGamePlaying());
		Assert.True(Active("PausePanel"));
		Assert.True(Active("Confirm"));
		Assert.Equal("金幣不足，是否馬上充值？", Dialog.Instance.ConfirmText.text);
		Run("call Dialog OnConfirmNo");
		Assert.False(Active("Confirm"));
		Assert.False(Active("ShopContent"));
		Run("call FightPanel OnResumeBtnClick");
		Run("click Skill1");
		Run("call Dialog OnConfirmYes");
		Assert.False(Active("Confirm"));
		Assert.True(Active("ShopContent"));
		Assert.Equal(40, e.Hp);
		Start();
		Assert.Equal("免費", icon.Cost.text);
		Run("click Skill1");
		Assert.Equal(20, e.Hp);
		Assert.Equal(75, DataManager.GetCoin());
	}

	[Fact]
	public void DragSkillHitsOnlyEnemiesUnderIndicatorDroppedOnField()
	{
		// A drop at y 285 puts the indicator at z 30, hides it and hurts no one. A drop onto
		// Turret1 casts nothing. Only the drop at y 397, near Enemy1 at z 12, costs Enemy1 alone
		// 30 Hp, raises the cost to 80 and fills the cooldown mask.
		Start();
		var icon = Get<SkillIcon>("Skill2");
		var ind = SkillManager.GetSkillIndicator(2);
		var e = Get<EnemyController>("Enemy1");
		Run("drag Skill2 640 285");
		Assert.Equal(30, ind.position.z, 0);
		Assert.False(ind.gameObject.activeSelf);
		Assert.Null(Program.Find("MachinegunProjectile"));
		Assert.Equal("免費", icon.Cost.text);
		Run("drag Skill2 640 397 Turret1");
		Assert.Equal(30, ind.position.z, 0);
		Assert.Equal(100, e.Hp);
		Run("drag Skill2 640 397");
		Assert.Equal(12, ind.position.z, 0);
		Assert.Equal(new[] { 70f, 100, 100 }, new[] { e.Hp, Get<EnemyController>("Enemy2").Hp, Get<EnemyController>("Enemy3").Hp });
		Assert.Equal("80", icon.Cost.text);
		Assert.True(icon.CdMask.fillAmount > 0.9f);
		Assert.False(SkillManager.Instance.IsDragging);
	}

	[Fact]
	public void WallHoldsEnemiesAndOnlyOneStandsAtATime()
	{
		// Skill 5 is leveled and made the only loadout skill, with the tutorial off. Dropped at y
		// 380 the wall stands at z 16, and after 9 s Enemy1 waits one unit before it. A second
		// wall is refused with a hint and no coins spent. The first wall expires within 10.5 s and
		// the enemy passes z 15.3.
		DataManager.SetFirstPlay(false);
		DataManager.SkillLevelUp(5);
		DataManager.SetSelectedSkills(new List<int> { 5 });
		Start();
		var e = Get<EnemyController>("Enemy1").transform;
		Run("drag Skill1 640 380");
		var wall = GameManager.GetWall();
		Assert.Equal(16, wall.position.z, 0);
		Assert.Equal("100", Get<SkillIcon>("Skill1").Cost.text);
		Run("wait 9");
		Assert.Equal(wall.position.z - 1, e.position.z, 3);
		Run("drag Skill1 640 300");
		Assert.Same(wall, GameManager.GetWall());
		Assert.Equal(1000, DataManager.GetCoin());
		Assert.True(Active("Hint"));
		Assert.Equal("同時隻能存在一堵城牆", FightPanel.Instance.Hint.text);
		Run("wait 1.5");
		Assert.True(GameManager.GetWall() == null);
		Assert.True(e.position.z > 15.3f);
	}

	[Fact]
	public void PauseFreezesBattleUntilResumedAndAlertOkCloses()
	{
		// While paused, touches and skill or turret clicks change nothing, and the enemy stays
		// put. After resuming, switching and walking work again. The failed purchase alert closes
		// with OK.
		Start();
		var e = Get<EnemyController>("Enemy1");
		Run("call FightPanel OnPauseBtnClick");
		var z = e.transform.position.z;
		Run("touch Enemy1 0.5");
		Run("click Skill1");
		Run("click Turret2");
		Assert.True(Active("PausePanel"));
		Assert.Equal(100, e.Hp);
		Assert.Equal(z, e.transform.position.z);
		Assert.Equal(0, TurretManager.GetCurrentTurretId());
		Run("call FightPanel OnResumeBtnClick");
		Assert.False(Active("PausePanel"));
		Run("click Turret2");
		Assert.Equal(11, TurretManager.GetCurrentTurretId());
		Run("wait 0.5");
		Assert.True(e.transform.position.z > z);
		Run("call ShopPanel OnPay2Yuan");
		Assert.Equal("購買失敗", Dialog.Instance.AlertText.text);
		Assert.True(Active("Alert"));
		Run("call Dialog OnAlertOk");
		Assert.False(Active("Alert"));
	}
}
