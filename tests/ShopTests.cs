/*
 * Drives purchases through Unibiller. An unpaid one fails with an alert and no coins. A completed
 * test purchase adds coins, and the tutorial offer levels up the current level's turret.
 */
using Unibill;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
	const string Item = "com.pritedex.iwanttd.item";

	[Fact]
	public void UnpaidPurchaseShowsFailureAndAddsNoCoins()
	{
		string log = "";
		Application.LogCallback onLog = (text, stack, type) => log += text;
		Application.logMessageReceived += onLog;
		Run("call ShopPanel OnPay4Yuan");
		Application.logMessageReceived -= onLog;
		Assert.Contains("Purchase failed: " + Item + "102", log);
		Assert.True(Program.Find("Alert").activeSelf);
		Assert.Equal("購買失敗", Get<Dialog>("Dialog").AlertText.text);
		Assert.Equal(1000, DataManager.GetCoin());
	}

	[Fact]
	public void CompletedCoinPackAddsItsCoins()
	{
		// Starting from 1000, this pack adds 320000 coins.
		Unibiller.CompleteTestPurchase(Item + "103");
		Assert.Equal(321000, DataManager.GetCoin());
		Assert.Equal("購買成功", Get<Dialog>("Dialog").AlertText.text);
	}

	[Fact]
	public void TutorialOfferLevelsUpTheLevelsTurretAndClosesItsPanel()
	{
		DataManager.SetCurrentLevel(2);
		Run("call ChapterSelect OnStartBtnClick");
		var buy = Get<FightPanel>("FightPanel").TutorialBuyPanel.gameObject;
		buy.SetActive(true);
		// At level 2 the offer raises turret 2 to level 1, adds 2500 coins and hides its panel.
		Unibiller.CompleteTestPurchase(Item + "106");
		Assert.Equal(1, DataManager.GetTurretLevel(2));
		Assert.Equal(3500, DataManager.GetCoin());
		Assert.False(buy.activeSelf);
		Assert.Equal("購買成功", Get<Dialog>("Dialog").AlertText.text);
	}
}
