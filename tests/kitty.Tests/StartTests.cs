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
			Assert.Equal(Main.GameMode.Training, GameDriver.FirstMode);
		}

		[Fact]
		public void MainMenuComesUp()
		{
			GameDriver.ToMainMenu();
			Assert.Equal(Main.GameMode.MainMenu, Main.gamemode);
		}
	}
}
