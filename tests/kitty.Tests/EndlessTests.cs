using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using kitty;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using Keys = System.Windows.Forms.Keys;

namespace kitty.Tests
{
	// Endless mode, Pandemonium, the Endless menu's secret, Debug mode and replays.
	public class EndlessTests
	{
		static object Field(Type type, string name, object on)
		{
			FieldInfo f = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
			return f.GetValue(f.IsStatic ? null : on);
		}

		static object Field(string name) { return Field(typeof(Main), name, GameDriver.Game); }
		static int Cursor { get { return (int)Field("cursor"); } }
		static Input GameInput { get { return (Input)Field("input"); } }
		static int EndlessRow { get { return GameDriver.Game.IsMenuReversed() ? 1 : 2; } }
		static string ReplayFolder { get { return Main.datapath + "replays\\"; } }

		// Moves the menu cursor to a row with the arrow keys.
		static void CursorTo(int row)
		{
			for (int i = 0; i < 12 && Cursor != row; i++)
				GameDriver.Press(Cursor < row ? Keys.Down : Keys.Up);
			Assert.Equal(row, Cursor);
		}

		// Back to the main menu itself (menu 0), out of any submenu, with character select closed.
		static void ToMenu()
		{
			GameDriver.Start();
			GameDriver.OnGameThread(() => Main.replaytoload = null);
			GameDriver.ToMainMenu();
			GameDriver.WaitUntil(() => Main.characterSelectPercent == 0 && !Main.characterSelectActive, 10);
			for (int i = 0; i < 3 && Main.menunum != 0; i++)
				GameDriver.Press(Keys.Escape, 5);
			Assert.Equal(0, Main.menunum);
		}

		// Main menu → the Endless menu (menu 1), cursor on "Start Game".
		static void OpenEndlessMenu()
		{
			ToMenu();
			GameDriver.OnGameThread(() => { Main.debugmode = false; Main.startwave = 1; });
			CursorTo(EndlessRow);
			GameDriver.Press(Keys.Enter);
			Assert.Equal(1, Main.menunum);
			Assert.Equal(0, Cursor);
		}

		// From the Endless menu: Start Game, pick Boki, take the starting weapon, and wait for the first wave.
		static void StartRun()
		{
			CursorTo(0);
			GameDriver.Press(Keys.Enter);
			GameDriver.Frames(10);
			MissionStartScreen before = Main.missionStartScreen;
			GameDriver.Press(Keys.Enter);
			// The mode changes before the run is set up in the same frame: wait for its own start screen.
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.Endless && Main.missionStartScreen != before && Main.totalframes > 0, 30);
			for (int i = 0; i < 20 && !Main.missionStartScreen.IsDone(); i++)
				GameDriver.Press(Keys.Enter, 5);
			GameDriver.WaitUntil(() => Main.enemies.Count > 0, 30);
		}

		// Pause → "Back to menu" → Yes, then wait for the results.
		static void QuitRun()
		{
			GameDriver.Press(Keys.Escape);
			GameDriver.Frames(20);
			for (int i = 0; i < 5; i++)
				GameDriver.Press(Keys.Down);
			GameDriver.Press(Keys.Enter);
			GameDriver.Frames(10);
			GameDriver.Press(Keys.Down);
			GameDriver.Press(Keys.Down);
			GameDriver.Press(Keys.Enter);
			GameDriver.WaitUntil(() => (bool)Field("resultsactive"), 30);
		}

		// Presses Select on the results until the game leaves them for the given mode.
		static void LeaveResults(Main.GameMode to)
		{
			for (int i = 0; i < 30 && Main.gamemode != to; i++)
				GameDriver.Press(Keys.Enter, 10);
			GameDriver.WaitUntil(() => Main.gamemode == to && Main.nextmode == to, 30);
		}

		static string NewestReplay()
		{
			return Directory.GetFiles(ReplayFolder, "*.replaykitty").OrderBy(f => File.GetLastWriteTime(f)).Last();
		}

		// Reads a replay's header the way the replay menu does.
		static Input Header(string name, out Input.LoadReplayError status)
		{
			Input input = null;
			Input.LoadReplayError s = Input.LoadReplayError.None;
			GameDriver.OnGameThread(() => { input = new Input(); s = input.LoadReplay(name, true); });
			status = s;
			return input;
		}

		// Records a quick Endless run (start, first wave, quit) and returns its replay file.
		internal static string RecordRun()
		{
			OpenEndlessMenu();
			StartRun();
			QuitRun();
			LeaveResults(Main.GameMode.MainMenu);
			return NewestReplay();
		}

		// Opens Extras → Replays.
		static void OpenReplayMenu()
		{
			ToMenu();
			CursorTo(4);
			GameDriver.Press(Keys.Enter);
			Assert.Equal(3, Main.menunum);
			CursorTo(Array.IndexOf((int[])Field("strings2functions"), 4));
			GameDriver.Press(Keys.Enter);
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.ReplayMenu && Main.nextmode == Main.GameMode.ReplayMenu, 30);
			GameDriver.Frames(10);
		}

		static void LeaveReplayMenu()
		{
			GameDriver.Press(Keys.Escape);
			GameDriver.Press(Keys.Escape);
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.MainMenu && Main.nextmode == Main.GameMode.MainMenu, 30);
		}

		static int MenuY { get { return (int)Field(typeof(ReplayMenu), "menuy", null); } }

		// The list position of the replay file with this name, as the replay menu orders them.
		static int OrderOf(string name)
		{
			return ((List<Replay>)Field(typeof(ReplayMenu), "replays", null)).Single(r => r.replayname == name).order;
		}

		// Moves the replay menu's cursor to a replay with the arrow keys (Right/Left cross between the two columns).
		static void ReplayCursorTo(string name)
		{
			int target = OrderOf(name);
			int auto = ReplayMenu.numautoreplays;
			if ((target < auto) != (MenuY < auto))
				GameDriver.Press(target < auto ? Keys.Left : Keys.Right);
			for (int i = 0; i < 20 && MenuY != target; i++)
				GameDriver.Press(MenuY < target ? Keys.Down : Keys.Up);
			Assert.Equal(target, MenuY);
		}

		// Types text into the field the game is reading, as the window's character events do.
		static void Type(string text)
		{
			foreach (char c in text)
			{
				GameDriver.OnGameThread(() => GameInput.UpdateStringEntering(null, new EventInput.CharacterEventArgs(c)));
				GameDriver.Frames(3);
			}
		}

		// A run from the Endless menu spawns a wave;
		// quitting ends it with the results, the replay "/endless" and the save with the best wave.
		[Fact]
		public void EndlessRunSpawnsWavesAndItsEndWritesReplayAndSave()
		{
			OpenEndlessMenu();
			DateTime started = DateTime.Now.AddSeconds(-2);
			StartRun();
			Assert.Equal(1, Main.wavenum);
			Assert.True(Main.enemies.Count > 0);
			QuitRun();
			Assert.Equal(new[] { "OK" }, Main.resultsstrings);
			string replay = NewestReplay();
			Assert.True(File.GetLastWriteTime(replay) > started);
			Input.LoadReplayError status;
			Input header = Header(Path.GetFileNameWithoutExtension(replay), out status);
			Assert.Equal(Input.LoadReplayError.None, status);
			Assert.Equal("/endless", header.replayinitializationdata.filename);
			Assert.Equal("Endless 1 to " + Main.wavenum, header.replayinitializationdata.levelname);
			Assert.Equal((int)Main.GameMode.Endless, header.replayinitializationdata.gamemode);
			LeaveResults(Main.GameMode.MainMenu);
			string save = Main.datapath + "kittysave-" + Main.version + ".sav";
			Assert.True(File.GetLastWriteTime(save) > started);
			// The next start reads the best wave back from the save.
			GameDriver.Restart();
			Assert.True(Scoring.highestwavenormal >= 1);
		}

		// The start wave steps by five up to the best wave of the chosen mode and wraps around;
		// switching to Pandemonium clamps it to that mode's best.
		[Fact]
		public void StartWaveIsLimitedByTheBestWaveOfTheMode()
		{
			OpenEndlessMenu();
			GameDriver.OnGameThread(() => { Scoring.highestwavenormal = 23; Scoring.highestwaverandom = 7; Main.startwave = 1; });
			CursorTo(1);
			var waves = new List<int>();
			for (int i = 0; i < 5; i++)
			{
				GameDriver.Press(Keys.Right);
				waves.Add(Main.startwave);
			}
			Assert.Equal(new[] { 6, 11, 16, 21, 1 }, waves);
			GameDriver.Press(Keys.Left);
			Assert.Equal(21, Main.startwave);
			CursorTo(2);
			GameDriver.Press(Keys.Right);
			Assert.True(Main.Enemy.Randomized);
			Assert.InRange(Main.startwave, 1, 6);
			GameDriver.Press(Keys.Left);
			Assert.False(Main.Enemy.Randomized);
			GameDriver.Press(Keys.Escape);
		}

		// Pandemonium is switched on in the Endless menu's row 2, and the run then has
		// randomized enemies with the enemyfx-random effect; its replay is named after it.
		[Fact]
		public void PandemoniumRunHasRandomizedEnemies()
		{
			OpenEndlessMenu();
			CursorTo(2);
			GameDriver.Press(Keys.Right);
			Assert.True(Main.Enemy.Randomized);
			Assert.Equal(Main.randomizedname, Main.menuoptions[2]);
			StartRun();
			Assert.True(Main.Enemy.Randomized);
			Assert.Same(GameDriver.Game.Content.Load<Effect>("enemyfx-random"), Main.enemyEffect);
			QuitRun();
			Input.LoadReplayError status;
			Input header = Header(Path.GetFileNameWithoutExtension(NewestReplay()), out status);
			Assert.True(header.replayinitializationdata.enemyrandomized);
			Assert.StartsWith("Pandemonium 1 to ", header.replayinitializationdata.levelname);
			LeaveResults(Main.GameMode.MainMenu);
		}

		// The secret key sequence in the Endless menu raises the best wave of both modes to
		// at least 51 (never lowering one); a wrong key starts the sequence over.
		[Fact]
		public void SecretSequenceRaisesBestWavesTo51()
		{
			OpenEndlessMenu();
			GameDriver.OnGameThread(() => { Scoring.highestwavenormal = 70; Scoring.highestwaverandom = 0; Main.secretnum = 0; });
			Keys[] secret = { Keys.Up, Keys.Up, Keys.Down, Keys.Down, Keys.Left, Keys.Right, Keys.Left, Keys.Right, Keys.B, Keys.A };
			foreach (Keys k in secret.Take(5).Concat(new[] { Keys.Q }).Concat(secret.Skip(5)))
				GameDriver.Press(k);
			Assert.Equal(0, Scoring.highestwaverandom);
			foreach (Keys k in secret)
				GameDriver.Press(k);
			Assert.Equal(70, Scoring.highestwavenormal);
			Assert.Equal(51, Scoring.highestwaverandom);
			Assert.Equal(1, Main.menunum);
			GameDriver.Press(Keys.Escape);
		}

		// Drop on the Endless row switches it to Debug Mode, which starts the debug sandbox.
		[Fact]
		public void DropOnEndlessRowStartsDebugMode()
		{
			ToMenu();
			GameDriver.OnGameThread(() => Main.debugmode = false);
			CursorTo(EndlessRow);
			GameDriver.Press(Keys.A);
			Assert.True(Main.debugmode);
			Assert.Equal("Debug Mode", Main.menuoptions[EndlessRow]);
			GameDriver.Press(Keys.A);
			Assert.False(Main.debugmode);
			GameDriver.Press(Keys.A);
			GameDriver.Press(Keys.Enter);
			GameDriver.Frames(10);
			GameDriver.Press(Keys.Enter);
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.Debug, 30);
			GameDriver.Frames(30);
			Assert.Equal(Main.GameMode.Debug, Main.gamemode);
			// Back on the main menu the row is Endless again.
			ToMenu();
			Assert.False(Main.debugmode);
			Assert.Equal("Endless Mode", Main.menuoptions[EndlessRow]);
		}

		// A recorded run is watched from Extras → Replays; it plays back in Endless mode on
		// the recorded input, with the recorded cheats, and the player's own cheats come back after.
		[Fact]
		public void RecordedReplayPlaysBackWithItsCheats()
		{
			ToMenu();
			GameDriver.OnGameThread(() => Cheats.enabled[(int)Cheat.Ninja] = true);
			string replay = RecordRun();
			int lastwave = Main.wavenum;
			GameDriver.OnGameThread(() => Cheats.enabled[(int)Cheat.Ninja] = false);
			OpenReplayMenu();
			ReplayCursorTo(Path.GetFileNameWithoutExtension(replay));
			GameDriver.Press(Keys.Enter);
			GameDriver.Press(Keys.Enter);
			// The recording's results stay up until the replay's round starts.
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.Endless && GameInput.isReplay && Main.totalframes > 0 && !(bool)Field("resultsactive"), 30);
			Assert.True(Cheats.enabled[(int)Cheat.Ninja]);
			GameDriver.WaitUntil(() => (bool)Field("resultsactive"), 60);
			Assert.Equal(new[] { "Back to Menu" }, Main.resultsstrings);
			Assert.Equal(lastwave, Main.wavenum);
			LeaveResults(Main.GameMode.ReplayMenu);
			Assert.False(Cheats.enabled[(int)Cheat.Ninja]);
			LeaveReplayMenu();
		}

		// A pause in a recorded run that changes the weapon switch menu (controls row 1) and the
		// auto grab (row 3) is played back with the same settings.
		[Fact]
		public void ReplayPlaysBackTheSettingsChangedInAPause()
		{
			OpenEndlessMenu();
			StartRun();
			GameDriver.Press(Keys.Escape);
			GameDriver.WaitUntil(() => Main.paused, 5);
			foreach (Keys k in new[] { Keys.Right, Keys.Right, Keys.Down, Keys.Enter, Keys.Down, Keys.Down, Keys.Enter, Keys.Escape })
				GameDriver.Press(k);
			GameDriver.WaitUntil(() => !Main.paused, 5);
			short menu = GameInput.weaponswitchmenu;
			Input.PickupAuto auto = GameInput.pickupauto;
			Assert.Equal(new object[] { (short)0, Input.PickupAuto.ItemsOnly }, new object[] { menu, auto });
			GameDriver.Frames(20);
			QuitRun();
			LeaveResults(Main.GameMode.MainMenu);
			string replay = Path.GetFileNameWithoutExtension(NewestReplay());
			OpenReplayMenu();
			ReplayCursorTo(replay);
			GameDriver.Press(Keys.Enter);
			GameDriver.Press(Keys.Enter);
			// The playback runs on an input of its own; the results give the player's back.
			Input played = null;
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.Endless && (played = GameInput).isReplay && Main.totalframes > 0 && !(bool)Field("resultsactive"), 30);
			GameDriver.WaitUntil(() => (bool)Field("resultsactive"), 60);
			Assert.Equal(new object[] { menu, auto }, new object[] { played.weaponswitchmenu, played.pickupauto });
			LeaveResults(Main.GameMode.ReplayMenu);
			LeaveReplayMenu();
			GameDriver.OnGameThread(() => { GameInput.weaponswitchmenu = 1; GameInput.pickupauto = Input.PickupAuto.All; });
		}

		// An automatic replay is saved forever under a typed name, then renamed.
		[Fact]
		public void ReplaySavedForeverThenRenamed()
		{
			string auto = Path.GetFileNameWithoutExtension(RecordRun());
			foreach (string old in new[] { "keep", "kept" })
				File.Delete(ReplayFolder + old + ".replaykitty");
			OpenReplayMenu();
			ReplayCursorTo(auto);
			GameDriver.Press(Keys.Enter);
			GameDriver.Press(Keys.Down);
			GameDriver.Press(Keys.Enter);
			GameDriver.Press(Keys.Enter);
			Type("keep\r");
			GameDriver.Press(Keys.Down);
			GameDriver.Press(Keys.Down);
			GameDriver.Press(Keys.Enter);
			Assert.True(File.Exists(ReplayFolder + "keep.replaykitty"));
			Assert.False(File.Exists(ReplayFolder + auto + ".replaykitty"));
			Assert.Equal(OrderOf("keep"), MenuY);
			GameDriver.Press(Keys.Enter);
			GameDriver.Press(Keys.Down);
			GameDriver.Press(Keys.Enter);
			GameDriver.Press(Keys.Enter);
			Type("\b\b\b\bkept\r");
			GameDriver.Press(Keys.Down);
			GameDriver.Press(Keys.Down);
			GameDriver.Press(Keys.Enter);
			Assert.True(File.Exists(ReplayFolder + "kept.replaykitty"));
			Assert.False(File.Exists(ReplayFolder + "keep.replaykitty"));
			Input.LoadReplayError status;
			Assert.Equal("/endless", Header("kept", out status).replayinitializationdata.filename);
			LeaveReplayMenu();
		}

		// The version check: a replay from another build is outdated; Watch refuses
		// it and its second row deletes it.
		[Fact]
		public void OutdatedReplayCannotBeWatchedOnlyDeleted()
		{
			string source = Directory.GetFiles(ReplayFolder, "*.replaykitty").FirstOrDefault() ?? RecordRun();
			byte[] bytes = File.ReadAllBytes(source);
			BitConverter.GetBytes(Main.version - 1).CopyTo(bytes, 0);
			File.WriteAllBytes(ReplayFolder + "old.replaykitty", bytes);
			OpenReplayMenu();
			ReplayCursorTo("old");
			GameDriver.Press(Keys.Enter);
			GameDriver.Press(Keys.Enter);
			Assert.Equal(Main.GameMode.ReplayMenu, Main.nextmode);
			GameDriver.Press(Keys.Down);
			GameDriver.Press(Keys.Enter);
			Assert.False(File.Exists(ReplayFolder + "old.replaykitty"));
			LeaveReplayMenu();
		}

		// The replay file round trip: what SaveReplay writes, LoadReplay reads back the same; a
		// file of another build is outdated, a cut file corrupted, a missing one not found.
		[Fact]
		public void ReplayFileRoundTripAndVersionCheck()
		{
			ToMenu();
			Input back = null, other = null;
			var results = new List<Input.LoadReplayError>();
			GameDriver.OnGameThread(() =>
			{
				Random2 rand = null;
				Input rec = new Input();
				rec.BeginRecordingReplay(ref rand, Main.GameMode.Endless);
				rec.replayinitializationdata.startingwave = 16;
				rec.replayinitializationdata.numstartingweapons = 2;
				rec.replaydata.Add(new Input.ReplayData { startframe = 7, controllertype = 1, keyspressed = Enumerable.Range(0, 18).Select(i => i % 3 == 0).ToArray(), shotkeyspressed = new[] { false, true, false, true }, numaccesses = 3, additionaldata = "QuitEndless" });
				rec.SetReplayNames("/endless", "Endless 16 to 20");
				rec.SaveReplay(rand, new DateTime(2010, 3, 7), new Timer(), false, "roundtrip", "me");
				back = new Input();
				results.Add(back.LoadReplay("roundtrip", false));
				byte[] bytes = File.ReadAllBytes(ReplayFolder + "roundtrip.replaykitty");
				File.WriteAllBytes(ReplayFolder + "cut.replaykitty", bytes.Take(bytes.Length / 2).ToArray());
				results.Add(new Input().LoadReplay("cut", false));
				BitConverter.GetBytes(1200).CopyTo(bytes, 0);
				File.WriteAllBytes(ReplayFolder + "newer.replaykitty", bytes);
				other = new Input();
				results.Add(other.LoadReplay("newer", true));
				results.Add(new Input().LoadReplay("nosuchreplay", true));
				foreach (string f in new[] { "roundtrip", "cut", "newer" })
					File.Delete(ReplayFolder + f + ".replaykitty");
			});
			Assert.Equal("None FileCorrupted VersionDifference ReplayNotFound", string.Join(" ", results));
			var d = back.replayinitializationdata;
			Assert.Equal(new object[] { "/endless", "Endless 16 to 20", "me", 16, 2, (int)Main.GameMode.Endless, 3, 7, 2010, -1 },
				new object[] { d.filename, d.levelname, d.username, d.startingwave, d.numstartingweapons, d.gamemode, (int)d.month, (int)d.day, (int)d.year, (int)d.seconds });
			Input.ReplayData r = back.replaydata.Single();
			Assert.Equal(new object[] { 7u, (short)1, 3, "QuitEndless" }, new object[] { r.startframe, r.controllertype, r.numaccesses, r.additionaldata });
			Assert.Equal(Enumerable.Range(0, 18).Select(i => i % 3 == 0), r.keyspressed);
			Assert.Equal(new[] { false, true, false, true }, r.shotkeyspressed);
			Assert.Equal(Main.versionstring, other.replayinitializationdata.levelname);
		}

		// The automatic slot: the first free of 0-9, else the oldest; runs continued from a
		// checkpoint, temporary levels and marathons write no replay.
		[Fact]
		public void AutomaticReplayTakesFirstFreeSlotElseTheOldest()
		{
			ToMenu();
			string keep = Main.datapath + "replays-kept";
			Directory.Move(ReplayFolder.TrimEnd('\\'), keep);
			try
			{
				Directory.CreateDirectory(ReplayFolder);
				Func<Action<Input>, string[]> save = arrange =>
				{
					string[] before = Directory.GetFiles(ReplayFolder).Select(f => File.GetLastWriteTime(f) + f).ToArray();
					GameDriver.OnGameThread(() =>
					{
						Random2 rand = null;
						Input rec = new Input();
						rec.BeginRecordingReplay(ref rand, Main.GameMode.Endless);
						rec.SetReplayNames("/endless", "slot");
						arrange(rec);
						rec.SaveReplay(rand, DateTime.Today, new Timer());
						Main.marathonmode = false;
					});
					return Directory.GetFiles(ReplayFolder).Where(f => !before.Contains(File.GetLastWriteTime(f) + f)).Select(Path.GetFileName).ToArray();
				};
				foreach (int i in new[] { 0, 1, 3 })
					File.WriteAllText(ReplayFolder + i + ".replaykitty", "");
				Assert.Equal(new[] { "2.replaykitty" }, save(r => { }));
				for (int i = 0; i < 10; i++)
				{
					File.WriteAllText(ReplayFolder + i + ".replaykitty", "");
					File.SetLastWriteTime(ReplayFolder + i + ".replaykitty", DateTime.Now.AddHours(i == 6 ? -5 : -1));
				}
				Assert.Equal(new[] { "6.replaykitty" }, save(r => { }));
				Assert.Empty(save(r => r.replayinitializationdata.continued = true));
				Assert.Empty(save(r => r.SetReplayNames("temporary", "temporary")));
				Assert.Empty(save(r => Main.marathonmode = true));
			}
			finally
			{
				Directory.Delete(ReplayFolder, true);
				Directory.Move(keep, ReplayFolder.TrimEnd('\\'));
			}
		}
	}
}
