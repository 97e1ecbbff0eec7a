using kitty;
using Xunit;

namespace kitty.Tests
{
	public class StartTests
	{
		[Fact]
		public void FirstRunGoesFromTheStartScreenIntoTraining()
		{
			GameDriver.Start();
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.Training || Main.training, 30);
		}

		[Fact]
		public void MainMenuComesUp()
		{
			GameDriver.ToMainMenu();
			Assert.Equal(Main.GameMode.MainMenu, Main.gamemode);
		}
	}
}
