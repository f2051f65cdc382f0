/*
 * Checks that show prints an enemy's fields, that a touch damages, and that an unknown command or
 * name comes back in Run's text.
 */
using Xunit;

public class SmokeTests : GameTest
{
	[Fact]
	public void StartedLevelTouchedEnemyLosesHpAndBadInputIsReported()
	{
		Assert.Contains("Hp = 100", Run("show Enemy1"));
		Run("call ChapterSelect OnStartBtnClick");
		Run("touch Enemy1 1");
		Assert.True(Get<EnemyController>("Enemy1").Hp < 100);
		Assert.Contains("unknown command", Run("fly Enemy1"));
		Assert.Contains("Nope", Run("show Nope"));
	}
}
