/*
 * Checks the menu screens: the chapter screen's loadout, and the turret and skill screens with
 * unlock, upgrade and loadout drags. Program.BuildGame rebuilds the scene while the save is kept,
 * so choices must survive it.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenTests : GameTest
{
	/// <summary>
	/// activeInHierarchy counts a child of a hidden panel as off, unlike activeSelf.
	/// </summary>
	static bool On(string name)
	{
		return Program.Find(name).activeInHierarchy;
	}

	static string Icon(string name)
	{
		return Get<Image>(name).sprite.name;
	}

	[Fact]
	public void ChapterScreenShowsLoadoutAndOpensScreensAndLevel()
	{
		// The default loadout shows one turret and one skill, with the second turret image
		// disabled.
		Run("call TutorialPanel Skip");
		Assert.Equal("Machinegun1", Icon("LoadoutTurret1"));
		Assert.False(Get<Image>("LoadoutTurret2").enabled);
		Assert.Equal("Skill0", Icon("LoadoutSkill1"));
		Run("call ChapterSelect OnTurretBtnClick");
		Assert.True(On("TurretPanel"));
		Assert.False(On("ChapterSelect"));
		Run("call TurretPanel Close");
		Run("call ChapterSelect OnSkillBtnClick");
		Assert.True(On("SkillPanel"));
		Run("call SkillPanel Close");
		Assert.True(On("ChapterSelect"));
		Run("call ChapterSelect OnStartBtnClick");
		Assert.False(On("ChapterSelect"));
		Assert.True(GameManager.IsGamePlaying());
		Assert.Equal(0, TurretManager.GetCurrentTurretId());
		Assert.Equal("Skill0", Get<SkillIcon>("Skill1").Icon.sprite.name);
	}

	[Fact]
	public void TurretScreenShowsStateAndUnlockTakesCoins()
	{
		// With 1000 coins the locked Crossbow, at 800, is marked unlockable and FireTurret is not.
		// Unlocking leaves 200 and shows level 1 with a next cost of 2500, and both survive a
		// rebuild.
		Run("call ChapterSelect OnTurretBtnClick");
		var p = TurretPanel.Instance;
		var mg = Get<TurretButton>("MachinegunButton");
		var cb = Get<TurretButton>("CrossbowButton");
		Assert.False(mg.Lock.gameObject.activeSelf);
		Assert.Equal("1", mg.Level.text);
		Assert.True(cb.Lock.gameObject.activeSelf);
		Assert.True(cb.CanUnlock.gameObject.activeSelf);
		Assert.Equal("可解鎖", cb.CanUnlock.Find("Text").GetComponent<Text>().text);
		Assert.False(Get<TurretButton>("FireTurretButton").CanUnlock.gameObject.activeSelf);
		Run("click CrossbowButton");
		Assert.True(On("CrossbowModel1"));
		Assert.Equal("弩箭", p.Title.text);
		Assert.Equal("射出一支箭", p.Desc.text);
		Assert.Equal("800", p.Cost.text);
		Assert.Equal("解鎖", p.UnlockBtnText.text);
		Run("call TurretPanel OnUpgrade");
		Assert.Equal(200, DataManager.GetCoin());
		Assert.False(cb.Lock.gameObject.activeSelf);
		Assert.Equal("弩箭 等級1", p.Title.text);
		Assert.Equal("射出一支箭\n下一級，同時射出兩支箭", p.Desc.text);
		Assert.Equal("2500", p.Cost.text);
		Program.BuildGame();
		Run("call ChapterSelect OnTurretBtnClick");
		Assert.Equal(200, DataManager.GetCoin());
		Assert.Equal("1", Get<TurretButton>("CrossbowButton").Level.text);
	}

	[Fact]
	public void UnlockWaitsForChapterAndLevelThreeEndsUpgrades()
	{
		// FireTurret waits for chapter 2. After level 3 is saved and 6000 coins are added, two
		// machine gun upgrades spend exactly 7000 and reach level 3, where the cost and the button
		// are hidden.
		Run("call ChapterSelect OnTurretBtnClick");
		Run("click FireTurretButton");
		var p = TurretPanel.Instance;
		Assert.Equal("2關解鎖", p.UnlockBtnText.text);
		Assert.False(p.UnlockBtn.interactable);
		Run("click MachinegunButton");
		Assert.Equal("2關升級", p.UnlockBtnText.text);
		DataManager.SetCurrentLevel(3);
		DataManager.AddCoin(6000);
		Program.BuildGame();
		Run("call ChapterSelect OnTurretBtnClick");
		p = TurretPanel.Instance;
		Assert.Equal("可升級", Get<TurretButton>("MachinegunButton").CanUnlock.Find("Text").GetComponent<Text>().text);
		Assert.True(Get<TurretButton>("FireTurretButton").CanUnlock.gameObject.activeSelf);
		Assert.Equal("升級", p.UnlockBtnText.text);
		Assert.True(p.UnlockBtn.interactable);
		Run("call TurretPanel OnUpgrade");
		Run("call TurretPanel OnUpgrade");
		Assert.Equal(0, DataManager.GetCoin());
		Assert.True(On("MachinegunModel3"));
		Assert.False(p.CostTr.gameObject.activeSelf);
		Assert.False(p.UnlockBtn.gameObject.activeSelf);
	}

	[Fact]
	public void UpgradeWithoutCoinsSpendsNothingAndOffersShop()
	{
		// The Cannon upgrade that 1000 coins cannot pay is refused without spending or leveling,
		// and it offers the shop.
		Run("call ChapterSelect OnTurretBtnClick");
		Run("click CannonButton");
		Run("call TurretPanel OnUpgrade");
		Assert.Equal("金幣不足，是否馬上充值？", Get<Dialog>("Dialog").ConfirmText.text);
		Assert.Equal(1000, DataManager.GetCoin());
		Assert.Equal(0, DataManager.GetTurretLevel(1));
		Run("call Dialog OnConfirmYes");
		Assert.True(On("ShopContent"));
		Run("call ShopPanel OnClose");
		Assert.False(On("ShopContent"));
	}

	[Fact]
	public void DraggedTurretJoinsOrSwapsLoadoutAndNextLevelUsesIt()
	{
		// The Cannon drop leaves the loadout as [0]. Crystal joins slot 2, and dropped on slot 1
		// it swaps with the machine gun, giving [3, 0], which the next level starts with.
		Run("call TutorialPanel Skip");
		Run("call ChapterSelect OnTurretBtnClick");
		Run("drag CannonButton 120 520 SelectedTurret1");
		Assert.Equal(new[] { 0 }, DataManager.GetSelectedTurrets());
		Run("drag CrystalButton 120 400 SelectedTurret2");
		Run("drag CrystalButton 120 520 SelectedTurret1");
		Assert.Equal(new[] { 3, 0 }, DataManager.GetSelectedTurrets());
		Assert.Equal("Crystal1", Get<SelectedTurret>("SelectedTurret1").Icon.sprite.name);
		Assert.Equal("Machinegun1", Get<SelectedTurret>("SelectedTurret2").Icon.sprite.name);
		Run("call TurretPanel Close");
		Assert.Equal("Crystal1", Icon("LoadoutTurret1"));
		Assert.Equal("Machinegun1", Icon("LoadoutTurret2"));
		Program.BuildGame();
		Assert.Equal("Crystal1", Icon("LoadoutTurret1"));
		Run("call ChapterSelect OnStartBtnClick");
		Assert.Equal(3, TurretManager.GetCurrentTurretId());
		Assert.Equal("Machinegun1", Get<TurretIcon>("Turret2").Icon.sprite.name);
	}

	[Fact]
	public void SkillScreenSelectsUpgradesAndChangesSkillLoadout()
	{
		// Adding 4300 makes 5300. Skill 1's 800 plus skill 0's two upgrades to level 3 spend it
		// all, so skill 2 can only open the prompt. The drags reorder the skill loadout to [1, 0].
		DataManager.AddCoin(4300);
		Run("call ChapterSelect OnSkillBtnClick");
		var p = SkillPanel.Instance;
		Run("click SkillButton1");
		Assert.True(On("SkillModel1"));
		Assert.Equal("冰霜", p.Title.text);
		Assert.Equal("點擊施放 冰霜打擊所有敵人 傷害25", p.Desc.text);
		Assert.Equal("800", p.Cost.text);
		Run("call SkillPanel OnUpgrade");
		Assert.Equal("1", Get<SkillButton>("SkillButton1").Level.text);
		Assert.Equal("2000", p.Cost.text);
		Run("click SkillButton0");
		Run("call SkillPanel OnUpgrade");
		Run("call SkillPanel OnUpgrade");
		Assert.Equal(0, DataManager.GetCoin());
		Assert.False(p.CostTr.gameObject.activeSelf);
		Assert.False(p.UpgradeBtn.gameObject.activeSelf);
		Run("click SkillButton2");
		Run("call SkillPanel OnUpgrade");
		Assert.True(On("Confirm"));
		Assert.Equal(0, DataManager.GetSkillLevel(2));
		Run("drag SkillButton2 120 520 SelectedSkill1");
		Run("drag SkillButton1 120 400 SelectedSkill2");
		Run("drag SkillButton1 120 520 SelectedSkill1");
		Assert.Equal(new[] { 1, 0 }, DataManager.GetSelectedSkills());
		Assert.Equal("3", Get<SelectedSkill>("SelectedSkill2").Level.text);
		Run("call SkillPanel Close");
		Assert.Equal("Skill1", Icon("LoadoutSkill1"));
		Program.BuildGame();
		Assert.Equal("Skill1", Icon("LoadoutSkill1"));
		Assert.Equal(3, DataManager.GetSkillLevel(0));
		Assert.Equal(0, DataManager.GetCoin());
	}
}
