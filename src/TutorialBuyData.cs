/// <summary>
/// What the tutorial offer (shop items 105..117) gives at levels 1..13: one turret level and coins.
/// </summary>
public static class TutorialBuyData
{
	static readonly int[] turrets = { 1, 2, 5, 4, 7, 9, 11, 6, 8, 10, 1, 5, 7 };
	static readonly int[] coins = { 2000, 2500, 3000, 3500, 4000, 4500, 5000, 5500, 6000, 6500, 7000, 7500, 8000 };

	public static int GetTurret(int level) { return turrets[level - 1]; }

	public static int GetCoin(int level) { return coins[level - 1]; }
}
