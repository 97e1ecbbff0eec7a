/*
 * Tests drive the single running game through GameDriver, pressing keys and reading the game's
 * statics, often from the game thread through OnGame so that values are read between frames. The
 * helpers build on each other in a fixed order: Menu reaches the top menu, PickRowAsBoki or
 * PickRowAsSavant passes character select, MissionMenu waits for the mission grid, and SelectLevel
 * and Play start a level. Win then ends the start screen, kills the targets and waits for the
 * results, and ChooseLastResultsOption leaves them. Tests that change statics directly put them
 * back in finally blocks, since every later test shares the same game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using kitty;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using Keys = System.Windows.Forms.Keys;

namespace kitty.Tests
{
	// Training, Mission and Hard mode, results and records, marathon, the in-game pause, cutscenes
	// and the ending, and the level file and terrain rules they stand on.
	public class MissionTests
	{
		static Main Game { get { return GameDriver.Game; } }

		/// <summary>
		/// Looks the field up on Main among public, non-public, static and instance fields, reads a
		/// static one with a null target and an instance one from the running game, and returns it
		/// boxed. The read runs on the test thread, not between frames.
		/// </summary>
		static object F(string name)
		{
			FieldInfo f = typeof(Main).GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
			return f.GetValue(f.IsStatic ? null : Game);
		}

		/// <summary>
		/// Runs get on the game thread and hands back what it returned; an exception inside it
		/// comes back wrapped by OnGameThread.
		/// </summary>
		static T OnGame<T>(Func<T> get)
		{
			T value = default(T);
			GameDriver.OnGameThread(() => value = get());
			return value;
		}

		static void Menu()
		{
			GameDriver.ToMainMenu();
			// Coming back from a level reopens the mission menu; Back leaves it.
			for (int i = 0; i < 6 && Main.menunum != 0; i++)
				GameDriver.Press(Keys.Escape, 6);
			// Besides the top menu, the wait needs missionmenupercent back at 0, so the next row
			// pick starts from a closed mission menu.
			GameDriver.WaitUntil(() => Main.menunum == 0 && Main.missionmenupercent == 0, 10);
		}

		// Main menu row → character select → Boki.
		static void PickRowAsBoki(int row)
		{
			// At most eight presses, Up while the cursor is past the row and Down while it is
			// before it; the assert below fails if the row was not reached.
			for (int i = 0; i < 8 && (int)F("cursor") != row; i++)
				GameDriver.Press((int)F("cursor") > row ? Keys.Up : Keys.Down);
			Assert.Equal(row, (int)F("cursor"));
			GameDriver.Press(Keys.Enter);
			GameDriver.WaitUntil(() => Main.characterSelectActive, 10);
			GameDriver.Frames(10);
			// The second Enter picks whoever the character select cursor is on without moving it;
			// PickRowAsSavant presses Right first.
			GameDriver.Press(Keys.Enter);
		}

		static void MissionMenu()
		{
			Menu();
			// Row 0 is training, and the mission row is 1, or 2 when IsMenuReversed is true.
			PickRowAsBoki(Game.IsMenuReversed() ? 2 : 1);
			// Menu number 2 fully open, its levels loaded and character select closed; only then
			// can the grid take arrow keys.
			GameDriver.WaitUntil(() => Main.menunum == 2 && Main.missionmenupercent == 1 && Main.levelLoadFinished && !Main.characterSelectActive, 20);
		}

		// Moves the mission grid cursor to the level with the arrows and picks it.
		static void SelectLevel(string name)
		{
			// Entries of Main.files begin with a backslash, as the IndexOf in PlayDirect also
			// shows.
			EditorTests.Pick("\\" + name);
			GameDriver.WaitUntil(() => Main.missionmenulevelselected, 10);
			GameDriver.Frames(5);
		}

		internal static void WaitForMission()
		{
			// Read between frames: the mode changes before the level is built in the same update.
			GameDriver.WaitUntil(() => OnGame(() => Main.gamemode == Main.GameMode.Mission && Main.nextmode == Main.GameMode.Mission), 30);
			GameDriver.Frames(10);
		}

		// Level start menu: cursor 0 Normal, 1 Hard.
		static void Play(string name, bool hard = false)
		{
			MissionMenu();
			SelectLevel(name);
			// Right moves the level start menu cursor from Normal (0) to Hard (1).
			if (hard)
				GameDriver.Press(Keys.Right);
			GameDriver.Press(Keys.Enter);
			WaitForMission();
		}

		// A level the fresh save keeps locked, started as the level start menu's Normal choice does.
		static void PlayDirect(string name)
		{
			MissionMenu();
			GameDriver.OnGameThread(() =>
			{
				// The search starts past the slots of the index pages (pages × per row × per
				// column), and mission is the found index plus one: a file at index 25 gives
				// mission 26.
				Main.mission = Main.files.IndexOf("\\" + name, Main.missionmenunumindexpages * Main.missionmenuperrow * Main.missionmenupercolumn) + 1;
				Game.RedrawMissionPreview();
				Main.levelname = Main.ReadTextFile("NA", "Level Name");
				Main.hardmode = false;
				Main.Checkpoint.Clear();
				Main.lastmission = -1;
				Main.numtimesbeaten = 0;
				Main.numtimesdied = 0;
				Main.editmode = false;
				Main.nextmode = Main.GameMode.Mission;
				// With the fields above set as the Normal choice sets them, MainMenuExit leaves
				// the menu toward nextmode.
				Game.MainMenuExit();
			});
			WaitForMission();
		}

		static void EndStartScreen()
		{
			// Up to five Enter presses; the assert fails if the start screen is still up after
			// them.
			for (int i = 0; i < 5 && !Main.missionStartScreen.IsDone(); i++)
				GameDriver.Press(Keys.Enter);
			Assert.True(Main.missionStartScreen.IsDone());
			GameDriver.Frames(10);
		}

		internal static int TargetsLeft()
		{
			// Counts live targets that the enemy counter includes plus targets still queued, so 2
			// in play and 1 queued gives 3.
			return Main.enemies.Count(e => e.isTarget && !e.delete && e.isEnemy && !e.noaddtoenemycounter) + Main.enemyqueue.Count(q => q.target == 1);
		}

		// Walks the player up to each target still waiting off screen, and hits the ones in play
		// through the game's own damage path, until none is left.
		static void KillTargets()
		{
			// The whole sweep runs on the game thread and repeats on every WaitUntil check (about
			// every 20 ms) until no target is left or 30 seconds pass.
			GameDriver.WaitUntil(() => OnGame(() =>
			{
				foreach (Main.Enemy e in Main.enemies.ToList())
				{
					// Dead targets are skipped so they are not hit again.
					if (!e.isTarget || e.dead)
						continue;
					// A target still spawning is not hit; the player is put 200 px to its left
					// instead.
					if (e.spawning)
						Main.player.position.X = e.position.X - 200;
					else
						Main.CollisionRadiusEnemy(e.position, 20, 65535, -1, new int[0], true);
				}
				return TargetsLeft() == 0;
			}), 30);
		}

		internal static void Win()
		{
			EndStartScreen();
			KillTargets();
			WaitForResults();
		}

		static void WaitForResults()
		{
			// Results count as settled once resultsactive is set, resultspercent has reached 2 and
			// resultsmissiontocheckfor is below zero; the tests press keys on the results only
			// after that.
			GameDriver.WaitUntil(() => Game.resultsactive && Main.resultspercent >= 2 && Main.resultsmissiontocheckfor < 0, 30);
		}

		internal static void ChooseLastResultsOption()
		{
			// Right until resultsmenux is the last index of resultsstrings, then Enter picks that
			// entry; the tests that use it expect the main menu next.
			while (Main.resultsmenux < Main.resultsstrings.Length - 1)
				GameDriver.Press(Keys.Right);
			GameDriver.Press(Keys.Enter);
		}

		static Main.LevelSaveData Record()
		{
			// Looks up the record for the current level file, its id and the current character on
			// the game thread.
			return OnGame(() => Game.FindLevelData(Main.textfilepath, Main.GetLevelID(Main.textfilepath, true), false, Main.currentCharacter));
		}

		// The level's tag 9 section in the save file: score, scoreH, kills, killsH, killmax, killmaxH,
		// damage, damageH, time[6], timeH[6] after the record's key.
		static int[] SavedRecord(string file, string id)
		{
			byte[] bytes = File.ReadAllBytes(file);
			byte[] key = System.Text.Encoding.UTF8.GetBytes(id);
			// Finds the first occurrence of the record's id bytes and starts reading just after
			// it; First throws if the id is not in the file.
			int at = Enumerable.Range(0, bytes.Length - key.Length).First(i => bytes.Skip(i).Take(key.Length).SequenceEqual(key)) + key.Length;
			using (var reader = new BinaryReader(new MemoryStream(bytes, at, bytes.Length - at)))
				return Enumerable.Range(0, 20).Select(i => reader.ReadInt32()).ToArray();
		}

		static int TrainingFrame()
		{
			// Reads Training's private static frame counter, which the tutorial advances while it
			// runs.
			return (int)typeof(Training).GetField("frame", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		}

		static System.Drawing.Size PngSize(string path)
		{
			// The image is disposed before returning, so only its size leaves this method.
			using (var image = System.Drawing.Image.FromFile(path))
				return image.Size;
		}

		[Fact]
		public void TrainingFromTheMainMenuLoadsTheTutorialLevel()
		{
			Menu();
			PickRowAsBoki(0);
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.Mission && Main.training && Training.active, 30);
			GameDriver.Frames(30);
			// The play area must match the size of the tutorial's level picture.
			var size = PngSize(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content", "levels", "training.png"));
			Assert.Equal(size.Width, Main.playwidth);
			Assert.Equal(size.Height, Main.playheight);
			Assert.EndsWith("training.txt", Main.textfilepath);
			Assert.IsType<Main.Boki>(Main.player);
			Assert.True(Main.player.alive);
			Assert.InRange(Main.player.position.X, 0, Main.playwidth);
			Assert.InRange(Main.player.position.Y, 0, Main.playheight);
			Assert.False(Training.gameEndCutscene);
			// The tutorial runs.
			int before = TrainingFrame();
			GameDriver.Frames(10);
			Assert.True(TrainingFrame() > before);
		}

		[Fact]
		public void MissionPlaysTheChosenLevelWithItsEnemiesAfterTheStartScreen()
		{
			Play("TrickyDolls");
			Assert.False(Main.training);
			Assert.False(Main.hardmode);
			Assert.Equal("TrickyDolls", Path.GetFileNameWithoutExtension(Main.textfilepath));
			var size = PngSize(Path.ChangeExtension(Main.textfilepath, "png"));
			Assert.Equal(size.Width, Main.playwidth);
			Assert.Equal(size.Height, Main.playheight);
			// Each EN5 line's fourth field is read as an X position; sorted, these must equal the
			// X positions of the enemies the level built.
			var en5 = File.ReadAllLines(Main.textfilepath).Where(l => l.StartsWith("EN5,")).Select(l => float.Parse(l.Split(',')[3])).OrderBy(x => x);
			Assert.Equal(en5, OnGame(() => Main.enemies.Where(e => e.isEnemy).Select(e => e.position.X).OrderBy(x => x).ToList()));
			Assert.True(Main.player.alive);
			Assert.False(Main.missionStartScreen.IsDone());
			GameDriver.Press(Keys.Enter);
			GameDriver.Frames(5);
			Assert.True(Main.missionStartScreen.IsDone());
		}

		[Fact]
		public void WinningShowsTheResultsAndSavesTheLevelRecord()
		{
			Play("Penguins101");
			// Set a second back, so a save written within the same second still compares as newer.
			DateTime start = DateTime.Now.AddSeconds(-1);
			Win();
			Main.LevelSaveData record = Record();
			Assert.True(record.IsBeaten(false));
			Assert.Equal(3, record.kills);
			Assert.Contains("Retry", Main.resultsstrings);
			string save = Main.datapath + "kittysave-" + Main.version + ".sav";
			Assert.True(File.GetLastWriteTime(save) > start);
			int[] saved = SavedRecord(save, record.id);
			// Kills and killmax in the saved layout are both 3 for this level's three targets.
			Assert.Equal(new[] { 3, 3 }, new[] { saved[2], saved[4] });
			Assert.Equal(record.time.ToArray(), saved.Skip(8).Take(6));
			ChooseLastResultsOption();
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.MainMenu, 30);
		}

		[Fact]
		public void AClearWithASaveBlockingCheatKeepsNoRecord()
		{
			Play("BunnyJail");
			// The earlier unlock state is kept so the finally block puts it back even if Win
			// throws.
			bool unlocked = Cheats.unlocked[(int)Cheat.Invincible];
			GameDriver.OnGameThread(() => Cheats.enabled[(int)Cheat.Invincible] = Cheats.unlocked[(int)Cheat.Invincible] = true);
			try
			{
				Win();
			}
			finally
			{
				GameDriver.OnGameThread(() => { Cheats.enabled[(int)Cheat.Invincible] = false; Cheats.unlocked[(int)Cheat.Invincible] = unlocked; });
			}
			Main.LevelSaveData record = Record();
			// With the cheat on, IsBeaten(false) stays false while IsBeaten(true) is true, and
			// kills and score stay 0.
			Assert.False(record.IsBeaten(false));
			Assert.True(record.IsBeaten(true));
			Assert.Equal(0, record.kills);
			Assert.Equal(0, record.score);
			ChooseLastResultsOption();
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.MainMenu, 30);
		}

		[Fact]
		public void HardModeOpensAfterANormalClearAndKeepsItsOwnRecord()
		{
			MissionMenu();
			SelectLevel("PestControl");
			// On a locked Hard, choosing it leaves nextmode at MainMenu; the level is then cleared
			// on Normal first so that Hard opens.
			if (OnGame(() => Main.IsHardLocked(Main.mission, 0)))
			{
				GameDriver.Press(Keys.Right);
				GameDriver.Press(Keys.Enter);
				GameDriver.Frames(30);
				Assert.Equal(Main.GameMode.MainMenu, Main.nextmode);
				GameDriver.Press(Keys.Left);
				GameDriver.Press(Keys.Enter);
				WaitForMission();
				Win();
				ChooseLastResultsOption();
			}
			Play("PestControl", true);
			Assert.True(Main.hardmode);
			Win();
			Assert.True(Record().IsBeatenOnHard(false));
			ChooseLastResultsOption();
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.MainMenu, 30);
		}

		[Fact]
		public void MarathonStaysLockedUntilEveryMissionIsBeaten()
		{
			// Back goes to the index page, whose bottom left button is Marathon Mode.
			MissionMenu();
			if (Main.missionmenupage != 0)
				GameDriver.Press(Keys.Escape);
			GameDriver.WaitUntil(() => Main.missionmenupage == 0 && Main.missionmenulastpage == 0 && Main.missionmenutransitionpercent == 0 && Main.levelLoadFinished, 20);
			// Moving down to missionmenucursory equal to missionmenupercolumn reaches the row of
			// bottom buttons.
			while (Game.missionmenucursory < Main.missionmenupercolumn)
				GameDriver.Press(Keys.Down);
			Assert.Equal(0, (int)F("missionmenucursorbottom"));
			Assert.False(Main.MarathonModeUnlocked(false));
			GameDriver.Press(Keys.Enter);
			GameDriver.Frames(10);
			Assert.False(Main.marathonmode);
			Assert.False(Main.missionmenulevelselected);
			GameDriver.OnGameThread(() =>
			{
				// The beaten lists are swapped for test lists and the originals put back in
				// finally.
				var normal = Main.levelsbeatenb;
				var hard = Main.levelsbeatenhardb;
				try
				{
					Main.levelsbeatenb = normal.Select(b => true).ToList();
					Main.levelsbeatenhardb = hard.Select(b => false).ToList();
					Assert.True(Main.MarathonModeUnlocked(false));
					Assert.False(Main.MarathonModeUnlocked(true));
					// A hard clear counts for Normal; one unbeaten mission keeps it locked.
					int penguins = Main.files.IndexOf("\\Penguins101", 20);
					Main.levelsbeatenb[penguins] = false;
					Main.levelsbeatenhardb[penguins] = true;
					Assert.True(Main.MarathonModeUnlocked(false));
					Main.levelsbeatenhardb[penguins] = false;
					Assert.False(Main.MarathonModeUnlocked(false));
				}
				finally
				{
					Main.levelsbeatenb = normal;
					Main.levelsbeatenhardb = hard;
				}
			});
		}

		[Fact]
		public void MarathonProgressFileRoundTrips()
		{
			Menu();
			GameDriver.OnGameThread(() =>
			{
				string path = Main.MarathonSaveDataPath();
				// GetNextMission(0) gives the first mission a marathon plays.
				int first = Main.GetNextMission(0);
				try
				{
					// Nothing is written for the first mission.
					Main.mission = first;
					Main.SaveMarathonData();
					Assert.False(File.Exists(path));
					Main.mission = first + 3;
					Main.hardmode = true;
					Main.endlesstimer = new Timer(new[] { 1, 2, 3, 0, 0, 0 });
					Main.marathonscore = 4321;
					Main.marathondeaths = 2;
					Main.SaveMarathonData();
					// Every value is cleared before loading, so the asserts can only pass from
					// what the file holds.
					Main.mission = Main.marathonscore = Main.marathondeaths = 0;
					Main.hardmode = false;
					Main.endlesstimer = new Timer();
					Assert.Equal(first + 3, Main.LoadMarathonMissionNum());
					Main.LoadMarathonData(true);
					Assert.Equal(new[] { first + 3, 4321, 2 }, new[] { Main.mission, Main.marathonscore, Main.marathondeaths });
					Assert.True(Main.hardmode);
					Assert.Equal(new[] { 1, 2, 3, 0, 0, 0 }, Main.endlesstimer.ToArray());
					// A file from another version counts as no saved run.
					byte[] bytes = File.ReadAllBytes(path);
					// Overwrites the start of the file with the next version number.
					BitConverter.GetBytes(Main.version + 1).CopyTo(bytes, 0);
					File.WriteAllBytes(path, bytes);
					Assert.False(Main.MarathonDataExists());
					Assert.Equal(0, Main.LoadMarathonMissionNum());
				}
				finally
				{
					// The file is deleted even on failure, so no later test finds a saved run.
					File.Delete(path);
					Main.hardmode = false;
					Main.marathonscore = Main.marathondeaths = 0;
				}
			});
		}

		[Fact]
		public void PauseReturnsRetriesAndGoesBackToTheMenu()
		{
			Play("Penguins101");
			EndStartScreen();
			// Return to game.
			GameDriver.Press(Keys.Escape);
			GameDriver.WaitUntil(() => Main.paused, 5);
			GameDriver.Press(Keys.Enter);
			GameDriver.WaitUntil(() => !Main.paused, 5);
			// Retry, after one target is down.
			GameDriver.WaitUntil(() => OnGame(() =>
			{
				foreach (Main.Enemy e in Main.enemies.Where(e => e.isTarget && !e.spawning).ToList())
					Main.CollisionRadiusEnemy(e.position, 20, 65535, -1, new int[0], true);
				return TargetsLeft() < 3;
			}), 10);
			GameDriver.Frames(20);
			GameDriver.Press(Keys.Escape);
			GameDriver.WaitUntil(() => Main.paused, 5);
			// Down once reaches Retry, whose Enter asks for confirmation; Down then Enter
			// confirms.
			GameDriver.Press(Keys.Down);
			GameDriver.Press(Keys.Enter);
			Assert.True(Game.pause.confirming);
			GameDriver.Press(Keys.Down);
			int died = Main.numtimesdied;
			GameDriver.OnGameThread(() => Main.player.hitpoints = 20);
			GameDriver.Press(Keys.Enter);
			// A retry at 20 HP or less counts as a death, and the level starts over.
			GameDriver.WaitUntil(() => !Main.paused && Main.gamemode == Main.GameMode.Mission && OnGame(() => TargetsLeft()) == 3, 30);
			Assert.Equal(died + 1, Main.numtimesdied);
			// Back to menu, confirmed with Yes.
			EndStartScreen();
			GameDriver.Press(Keys.Escape);
			GameDriver.WaitUntil(() => Main.paused, 5);
			// In this level's pause menu, row 6 is Back to menu.
			while (Game.pause.menuy != 6)
				GameDriver.Press(Keys.Down);
			GameDriver.Press(Keys.Enter);
			GameDriver.Press(Keys.Down);
			GameDriver.Press(Keys.Enter);
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.MainMenu, 30);
		}

		[Fact]
		public void EndOfLevelCutsceneRunsThenHandsOverToTheResults()
		{
			PlayDirect("InShiningArmor");
			EndStartScreen();
			KillTargets();
			// The cutscene takes control from the player, and the results follow only after its
			// end trigger.
			GameDriver.WaitUntil(() => Cutscene.inCutscene && Cutscene.currentScene == "Exchikkalibur", 30);
			Assert.False(Main.player.control);
			GameDriver.WaitUntil(() => !Cutscene.inCutscene, 30);
			Assert.True(Cutscene.OnTriggerNoDelete("EndLevelCutsceneOver"));
			WaitForResults();
			Assert.True(Main.player.control);
			ChooseLastResultsOption();
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.MainMenu, 30);
		}

		[Fact]
		public void LeavingABeatenArikanAsBokiPlaysTheEnding()
		{
			PlayDirect("arikan");
			Win();
			ChooseLastResultsOption();
			// Leaving the results of a beaten arikan switches to the training level with the
			// ending cutscene instead of the menu.
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.Mission && Main.training && Training.gameEndCutscene && Training.active, 30);
			Assert.Equal(Training.EndingType.Arikan, Training.endingtype);
			Assert.EndsWith("training.txt", Main.textfilepath);
			int before = TrainingFrame();
			GameDriver.Frames(10);
			Assert.True(TrainingFrame() > before);
		}

		[Fact]
		public void LevelImageGivesTheTerrainAboveHalfBrightAndThePlayAreaSize()
		{
			Play("DandelionGrove");
			// A 1000 × 700 picture whose untouched pixels stay transparent, with three set pixels
			// to test the threshold on.
			string png = Path.Combine(Main.datapath, "threshold.png");
			using (var bitmap = new System.Drawing.Bitmap(1000, 700))
			{
				bitmap.SetPixel(0, 0, System.Drawing.Color.FromArgb(128, 128, 128));
				bitmap.SetPixel(1, 0, System.Drawing.Color.FromArgb(129, 0, 0));
				bitmap.SetPixel(2, 5, System.Drawing.Color.White);
				bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
			}
			GameDriver.OnGameThread(() =>
			{
				int w = Main.playwidth, h = Main.playheight;
				try
				{
					byte[,] map = Game.TextureTo2DArray(Texture2D.FromFile(Game.GraphicsDevice, png));
					Assert.Equal(new[] { 1000, 700 }, new[] { Main.playwidth, Main.playheight });
					// The map is indexed [x, y]: gray 128 gives 0, red 129 and white give 1, and
					// an untouched pixel gives 0.
					Assert.Equal(new byte[] { 0, 1, 1, 0 }, new[] { map[0, 0], map[1, 0], map[2, 5], map[3, 3] });
					// Hard mode with FlipX mirrors the map.
					Main.hardmode = true;
					Main.hardoptions = new List<string> { "FlipX" };
					map = Game.TextureTo2DArray(Texture2D.FromFile(Game.GraphicsDevice, png));
					// FlipX maps x to 999 - x, so the pixel at (1, 0) reads at (998, 0).
					Assert.Equal(new byte[] { 0, 1, 1 }, new[] { map[999, 0], map[998, 0], map[997, 5] });
				}
				finally
				{
					// TextureTo2DArray sets the play size, so it is put back with the hard mode
					// settings.
					Main.hardmode = false;
					Main.hardoptions = new List<string>();
					Main.playwidth = w;
					Main.playheight = h;
				}
			});
			File.Delete(png);
		}

		// Main menu row → character select → Savant.
		static void PickRowAsSavant(int row)
		{
			while ((int)F("cursor") != row)
				GameDriver.Press((int)F("cursor") > row ? Keys.Up : Keys.Down);
			GameDriver.Press(Keys.Enter);
			GameDriver.WaitUntil(() => Main.characterSelectActive, 10);
			GameDriver.Frames(10);
			// Right moves character select from Boki to Savant.
			GameDriver.Press(Keys.Right);
			GameDriver.Press(Keys.Enter);
		}

		static void PressUntil(Keys key, Func<bool> condition, double seconds)
		{
			// The condition is checked before each press; every failed check holds the key 15
			// frames and releases it 15 frames, about half a second, until the timeout.
			GameDriver.WaitUntil(() =>
			{
				if (condition())
					return true;
				GameDriver.Press(key, 15);
				return false;
			}, seconds);
		}

		// The tutorial opens with a talk that Enter goes through until the player has control.
		static void WaitForTraining()
		{
			GameDriver.WaitUntil(() => OnGame(() => Main.gamemode == Main.GameMode.Mission && Main.training && Training.active), 30);
			// Enter is pressed until the player has control, for up to 60 seconds.
			PressUntil(Keys.Enter, () => Main.player.control, 60);
		}

		[Fact]
		public void TrainingAsBokiStartsOnTheFirstLessonAndGoesOnByPlay()
		{
			Menu();
			PickRowAsBoki(0);
			WaitForTraining();
			Assert.IsType<Main.Boki>(Main.player);
			// "Jump with Z"; walking right comes to "Shoot with X".
			GameDriver.WaitUntil(() => Training.lastdialogue == 0, 5);
			PressUntil(Keys.Right, () => Training.lastdialogue == 1, 30);
		}

		[Fact]
		public void SavantTrainingPlaysAsSavantAndOpensSavantMissionsAfterARestart()
		{
			Menu();
			PickRowAsSavant(0);
			WaitForTraining();
			Assert.IsType<Main.Savant>(Main.player);
			Assert.EndsWith("training2.txt", Main.textfilepath);
			// Back to menu from the pause menu, confirmed with Yes.
			GameDriver.Press(Keys.Escape);
			GameDriver.WaitUntil(() => Main.paused, 5);
			// In Savant's training pause menu, Back to menu is row 5.
			PressUntil(Keys.Down, () => Game.pause.menuy == 5, 10);
			GameDriver.Press(Keys.Enter);
			GameDriver.Press(Keys.Down);
			GameDriver.Press(Keys.Enter);
			GameDriver.WaitUntil(() => OnGame(() => Main.gamemode == Main.GameMode.MainMenu), 30);
			Assert.True(Scoring.savanttutorialplayed);
			// Restart resets every static, so the flag seen after it must come back from the saved
			// data.
			GameDriver.Restart();
			Assert.True(Scoring.savanttutorialplayed);
			Menu();
			PickRowAsSavant(Game.IsMenuReversed() ? 2 : 1);
			GameDriver.WaitUntil(() => Main.menunum == 2 && Main.missionmenupercent == 1 && Main.levelLoadFinished && !Main.characterSelectActive, 20);
			SelectLevel("Penguins101");
			GameDriver.Press(Keys.Enter);
			WaitForMission();
			Assert.IsType<Main.Savant>(Main.player);
			Assert.True(Main.player.alive);
		}

		[Fact]
		public void RetryAfterADeathStartsAliveWithTheEnemiesBack()
		{
			Play("Penguins101");
			EndStartScreen();
			// Killing the player ends the mission in failure and brings up the results.
			GameDriver.OnGameThread(() => Main.player.KillPlayer(Main.player.position, null));
			WaitForResults();
			PressUntil(Keys.Right, () => Main.resultsstrings[Main.resultsmenux] == "Retry", 5);
			GameDriver.Press(Keys.Enter);
			// The retry is done once the level has finished refreshing and the results are gone.
			GameDriver.WaitUntil(() => OnGame(() => !Main.refreshing && !Game.resultsactive), 30);
			Assert.True(Main.player.alive);
			Assert.Equal(3, OnGame(() => TargetsLeft()));
			// "Mission Failed!" doesn't come back.
			EndStartScreen();
			// About four seconds of play without the results coming back.
			GameDriver.Frames(240);
			Assert.False(Game.resultsactive);
		}

		[Fact]
		public void AStartAfterARestartGoesIntoTheMission()
		{
			// With a mission played, the game starts again at the main menu.
			Play("Penguins101");
			// Restart answers the start screen with Enter, then the second Play runs from the main
			// menu.
			GameDriver.Restart();
			Play("Penguins101");
			Assert.Equal("Penguins101", Path.GetFileNameWithoutExtension(Main.textfilepath));
		}
	}
}
