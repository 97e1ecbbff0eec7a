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

		// A returning player (here after an Endless run) starts at the main menu itself.
		[Fact]
		public void ASecondStartAfterPlayingComesUpAtTheMainMenu()
		{
			EndlessTests.RecordRun();
			Assert.Equal(Main.GameMode.MainMenu, GameDriver.Restart());
			GameDriver.Frames(60);
			Assert.Equal(0, Main.menunum);
			Assert.Equal(-1, Main.missionmenupage);
		}
	}
}
