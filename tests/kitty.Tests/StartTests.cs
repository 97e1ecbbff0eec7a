using System;
using kitty;
using Xunit;
using WinKeys = System.Windows.Forms.Keys;

namespace kitty.Tests
{
	public class StartTests
	{
		[Fact]
		public void StartScreenLeadsIntoTheGame()
		{
			GameDriver.Start();
			GameDriver.Press(WinKeys.Enter);
			GameDriver.WaitUntil(() => Startscreen.done, 60);
			GameDriver.WaitUntil(() => Main.gamemode != Main.GameMode.Startup && Main.gamemode != Main.GameMode.Blank, 60);
			Console.WriteLine("mode " + Main.gamemode + " datapath " + Main.datapath);
		}
	}
}
