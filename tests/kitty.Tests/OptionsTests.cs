using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using kitty;
using Xunit;
using WinKeys = System.Windows.Forms.Keys;

namespace kitty.Tests
{
	// Start screen choices, options, challenges, key bindings, update check, quit and the save file.
	public class OptionsTests
	{
		[Fact]
		public void StartScreenChoicesAreAppliedSavedAndComeBack()
		{
			try
			{
				// Right on every row (Graphics, then the advanced page's four), then "Start Windowed".
				GameDriver.Restart(() => Presses(WinKeys.Down, WinKeys.Down, WinKeys.Right, WinKeys.Down, WinKeys.Enter, WinKeys.Right, WinKeys.Down, WinKeys.Right,
					WinKeys.Down, WinKeys.Right, WinKeys.Down, WinKeys.Right, WinKeys.Down, WinKeys.Enter, WinKeys.Up, WinKeys.Up, WinKeys.Up, WinKeys.Enter));
				AssertChosen();
				Assert.False(Main.graphics.IsFullScreen);
				Assert.Equal(1024, GameDriver.Game.Window.ClientBounds.Width);
				Assert.Equal(768, GameDriver.Game.Window.ClientBounds.Height);
				Assert.False(GameDriver.Game.IsFixedTimeStep);
				Assert.True(Main.graphics.SynchronizeWithVerticalRetrace);
				// Variable time step with vsync: the display's 60 refreshes a second pace the updates.
				GameDriver.ToMainMenu();
				int first = Main.menuframe;
				GameDriver.Frames(60);
				Assert.InRange(Main.menuframe - first, 45, 75);
				// Saved on Exit and read at the next start, the cursor on the last start chosen; "Start Full Screen" at the native 800x600.
				GameDriver.Restart(() => { AssertChosen(); Assert.Equal(0, Startscreen.selection); Presses(WinKeys.Down, WinKeys.Enter); });
				Assert.True(Main.graphics.IsFullScreen);
				Assert.Equal(800, GameDriver.Game.Window.ClientBounds.Width);
			}
			finally
			{
				// From "Start Full Screen", Left on every row back to the defaults, then "Start Windowed".
				GameDriver.Restart(() => Presses(WinKeys.Up, WinKeys.Down, WinKeys.Down, WinKeys.Left, WinKeys.Down, WinKeys.Enter, WinKeys.Left, WinKeys.Down, WinKeys.Left,
					WinKeys.Down, WinKeys.Left, WinKeys.Down, WinKeys.Left, WinKeys.Down, WinKeys.Enter, WinKeys.Up, WinKeys.Up, WinKeys.Up, WinKeys.Enter));
			}
			Assert.Equal(Main.GraphicMode.Simple, Main.graphicmode);
			Assert.Equal(Main.defaultresolution, Main.resolution);
			Assert.False(Main.usenativeres);
			Assert.Equal(Main.VSyncSetting.Auto, Main.vsync);
			Assert.Equal(Main.TimeStepSetting.Fixed, Main.timestep);
			Assert.False(Main.graphics.IsFullScreen);
			Assert.Equal(800, GameDriver.Game.Window.ClientBounds.Width);
			Assert.True(GameDriver.Game.IsFixedTimeStep);
		}

		static void AssertChosen()
		{
			Assert.Equal(Main.GraphicMode.Shiny, Main.graphicmode);
			Assert.Equal(2, Main.resolution);
			Assert.True(Main.usenativeres);
			Assert.Equal(Main.VSyncSetting.On, Main.vsync);
			Assert.Equal(Main.TimeStepSetting.Variable, Main.timestep);
		}

		static void Presses(params WinKeys[] keys)
		{
			foreach (WinKeys key in keys)
				GameDriver.Press(key);
		}

		[Fact]
		public void HoldingRResetsTheOptionsAndBindings()
		{
			GameDriver.ToMainMenu();
			GameDriver.OnGameThread(() =>
			{
				Main.graphicmode = Main.GraphicMode.Shiny;
				Main.resolution = 4;
				Main.vsync = Main.VSyncSetting.Off;
				Main.timestep = Main.TimeStepSetting.Variable;
				Sound.musicvolume = 0.2f;
				GameInput.keyarray2[13] = Keys.Q;
				Main.ResetOptions();
			});
			Assert.Equal(Main.GraphicMode.Simple, Main.graphicmode);
			Assert.Equal(Main.defaultresolution, Main.resolution);
			Assert.Equal(Main.VSyncSetting.Auto, Main.vsync);
			Assert.Equal(Main.TimeStepSetting.Fixed, Main.timestep);
			Assert.Equal(1f, Sound.musicvolume);
			Assert.Equal(Keys.Home, GameInput.keyarray2[13]);
		}

		[Fact]
		public void OptionsFromTheMainMenuAreSavedOnClose()
		{
			OpenOptions();
			Key(WinKeys.Right, () => Pause.menux == 1);
			for (int i = 1; i <= 5; i++)
				Key(WinKeys.Down, () => Pause.menuy == i);
			float before = Sound.musicvolume;
			Key(WinKeys.Left, () => Sound.musicvolume != before);
			Assert.Equal((float)Math.Round(before * 10 - 1) / 10f, Sound.musicvolume);
			float chosen = Sound.musicvolume;
			File.Delete(SaveFile);
			CloseOptions();
			using (BinaryReader save = new BinaryReader(File.OpenRead(SaveFile)))
			{
				save.ReadBytes(7);
				Assert.Equal(chosen, save.ReadSingle());
			}
			GameDriver.OnGameThread(() => Sound.musicvolume = before);
			LoadSave();
			Assert.Equal(chosen, Sound.musicvolume);
			GameDriver.OnGameThread(() => Sound.musicvolume = before);
		}

		[Fact]
		public void ChallengesListOpensFromTheOptionsAndClearsNewMarks()
		{
			OpenOptions();
			for (int i = 1; i <= 4; i++)
				Key(WinKeys.Down, () => Pause.menuy == i);
			GameDriver.OnGameThread(() => Main.achievements.newachievement[2] = true);
			Key(WinKeys.Z, () => Main.achievements.active);
			Key(WinKeys.Escape, () => !Main.achievements.active);
			// Back on the Challenges row of the still-open options.
			Assert.True(Main.paused);
			Assert.Equal(4, Pause.menuy);
			Assert.DoesNotContain(true, Main.achievements.newachievement);
			CloseOptions();
		}

		[Fact]
		public void KeyRebindingRefusesEnterSwapsTakenKeysAndIsSaved()
		{
			try
			{
				OpenBindings();
				Rebind(WinKeys.Enter);
				CloseOptions();
				Assert.Equal(Keys.Home, GameInput.keyarray2[13]);
				OpenBindings();
				// X belongs to a shot: that shot takes Home instead.
				Rebind(WinKeys.X);
				CloseOptions();
				Assert.Equal(Keys.X, GameInput.keyarray2[13]);
				Assert.Equal(Keys.Home, GameInput.keyarray2[5]);
				using (BinaryReader save = new BinaryReader(File.OpenRead(SaveFile)))
				{
					save.ReadBytes(17 + 2 * 14 + 2 * 5);
					Assert.Equal((short)Keys.Home, save.ReadInt16());
					save.ReadBytes(2 * 7);
					Assert.Equal((short)Keys.X, save.ReadInt16());
				}
			}
			finally
			{
				GameDriver.OnGameThread(() => new Input().keyarray2.CopyTo(GameInput.keyarray2, 0));
			}
		}

		[Fact]
		public void CheckForUpdatesOffersTheServersNewerBuild()
		{
			int port = FreePort();
			string folder = Path.Combine(RepoRoot(), "stubs", "UpdateServer");
			Process server = Process.Start(new ProcessStartInfo("python3", "-m http.server " + port + " --bind 127.0.0.1 --directory \"" + folder + "\"") { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
			try
			{
				GameDriver.WaitUntil(() => Listening(port), 15);
				Environment.SetEnvironmentVariable("KITTY_UPDATE_SERVER", "http://127.0.0.1:" + port + "/");
				Main.MenuMessage offer = CheckForUpdates("New update available!");
				Assert.StartsWith("Version 1115 (update server stand-in)", offer.message);
				Assert.True(offer.isYesNo);
				// No: the offered build is remembered as turned down.
				Key(WinKeys.Right, () => offer.yesnocursor == 1);
				Key(WinKeys.Z, () => Main.menumessagetime < 0 || !Main.menumessages.Contains(offer));
				GameDriver.WaitUntil(() => Main.menumessages.Count == 0, 10);
				Assert.Contains(1115, Downloads.dismissedupdates);
			}
			finally
			{
				Environment.SetEnvironmentVariable("KITTY_UPDATE_SERVER", "http://127.0.0.1:" + FreePort() + "/");
				server.Kill();
				server.WaitForExit(5000);
			}
		}

		[Fact]
		public void CheckForUpdatesWithoutServerSaysItCannotConnect()
		{
			Environment.SetEnvironmentVariable("KITTY_UPDATE_SERVER", "http://127.0.0.1:" + FreePort() + "/");
			Main.MenuMessage error = CheckForUpdates("Error");
			Assert.Equal("Cannot connect to the update server.", error.message);
			Assert.False(error.isYesNo);
			Key(WinKeys.Z, () => Main.menumessagetime < 0 || !Main.menumessages.Contains(error));
			GameDriver.WaitUntil(() => Main.menumessages.Count == 0, 10);
		}

		[Fact]
		public void ExitStartsTheShutdownSceneBeforeSaving()
		{
			GameDriver.ToMainMenu();
			Key(WinKeys.Escape, () => Cursor == 6);
			try
			{
				Key(WinKeys.Z, () => Main.exitinggame);
				// At frame 90 a farewell scene is picked and kept in the exit history that the save holds.
				GameDriver.WaitUntil(() => Main.exitgameframe > 90, 20);
				GameDriver.OnGameThread(() => Main.exitinggame = false);
				Assert.True(Cutscene.inCutscene);
				Assert.StartsWith("Shutdown", Cutscene.currentScene);
				// Right after a start, with nothing played yet, the quick farewell is picked and not kept.
				Assert.Equal(Main.totalframes == ulong.MaxValue, Cutscene.currentScene == "ShutdownFast");
				if (Cutscene.currentScene == "ShutdownFast")
					return;
				Assert.Equal(Cutscene.currentScene, Main.lastexits.Last());
				GameDriver.OnGameThread(() => GameDriver.Game.saveload.Save(GameInput));
				Assert.Contains(Cutscene.currentScene, System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(SaveFile)));
			}
			finally
			{
				// Back to the menu instead of quitting the shared game.
				GameDriver.OnGameThread(() =>
				{
					Main.exitinggame = false;
					Main.exitgamepercent = 0;
					Main.exitgameframe = 0;
					Main.refreshing = true;
				});
				GameDriver.WaitUntil(() => !Main.refreshing && Main.gamemode == Main.GameMode.MainMenu, 20);
			}
		}

		[Fact]
		public void SaveFileKeepsSettingsAndFallsBackToBackupOrOlderSave()
		{
			GameDriver.ToMainMenu();
			byte[] counters = null;
			GameDriver.OnGameThread(() =>
			{
				Main.graphicmode = Main.GraphicMode.Shiny;
				Sound.soundvolume = 0.3f;
				Main.resolution = 3;
				Main.vsync = Main.VSyncSetting.Off;
				Main.usenativeres = true;
				Main.contrastmode = Main.ContrastMode.High;
				GameInput.commanddodge = !GameInput.commanddodge;
				GameDriver.Game.saveload.Save(GameInput);
				counters = new byte[] { 0, (byte)Achievements.nums.Length }.Concat(Achievements.nums.Take(4).SelectMany(BitConverter.GetBytes)).ToArray();
			});
			bool dodge = GameInput.commanddodge;
			byte[] good = File.ReadAllBytes(SaveFile);
			Scramble();
			GameDriver.OnGameThread(() => GameDriver.Game.saveload.Save(GameInput));
			// A damaged save (more challenge counters than there are) gives way to the backup of the save before.
			byte[] damaged = File.ReadAllBytes(SaveFile);
			damaged[IndexOf(damaged, counters) + 1] = 255;
			File.WriteAllBytes(SaveFile, damaged);
			LoadSave();
			AssertSettings(dodge);
			Assert.Equal(good, File.ReadAllBytes(SaveFile));
			// Without a save of this build, the newest older one is read.
			string older = Path.Combine(GameDriver.SavesFolder, "kittysave-" + (Main.version - 14) + ".sav");
			File.Move(SaveFile, older);
			try
			{
				Scramble();
				LoadSave();
				AssertSettings(dodge);
			}
			finally
			{
				File.Move(older, SaveFile);
				GameDriver.OnGameThread(() => { Main.ResetOptions(); Main.usenativeres = false; GameDriver.Game.saveload.Save(GameInput); });
			}
		}

		static int IndexOf(byte[] data, byte[] part)
		{
			for (int i = 0; i + part.Length <= data.Length; i++)
				if (data.Skip(i).Take(part.Length).SequenceEqual(part))
					return i;
			throw new Exception("not in the save");
		}

		static void AssertSettings(bool dodge)
		{
			Assert.Equal(Main.GraphicMode.Shiny, Main.graphicmode);
			Assert.Equal(0.3f, Sound.soundvolume);
			Assert.Equal(3, Main.resolution);
			Assert.Equal(Main.VSyncSetting.Off, Main.vsync);
			Assert.True(Main.usenativeres);
			Assert.Equal(Main.ContrastMode.High, Main.contrastmode);
			Assert.Equal(dodge, GameInput.commanddodge);
		}

		static void Scramble()
		{
			GameDriver.OnGameThread(() =>
			{
				Main.SetDefaults();
				Main.usenativeres = false;
				Main.contrastmode = Main.ContrastMode.Low;
				GameInput.commanddodge = !GameInput.commanddodge;
			});
		}

		static Main.MenuMessage CheckForUpdates(string name)
		{
			GameDriver.ToMainMenu();
			Key(WinKeys.Escape, () => Cursor == 6);
			Key(WinKeys.Up, () => Cursor == 5);
			Key(WinKeys.Z, () => Downloads.checkingForUpdate || Main.menumessages.Count > 0);
			GameDriver.WaitUntil(() => Main.menumessages.Any(m => m.name == name), 20);
			GameDriver.WaitUntil(() => Main.menumessagetime > 60, 10);
			return Main.menumessages.First(m => m.name == name);
		}

		static void OpenOptions()
		{
			GameDriver.ToMainMenu();
			Key(WinKeys.Escape, () => Cursor == 6);
			for (int i = 5; i >= 3; i--)
				Key(WinKeys.Up, () => Cursor == i);
			Key(WinKeys.Z, () => Main.paused);
		}

		// The controls column, on its last row (up from the top wraps): the screenshot key, Home.
		static void OpenBindings()
		{
			OpenOptions();
			Key(WinKeys.Right, () => Pause.menux == 1);
			Key(WinKeys.Right, () => Pause.menux == 2);
			Key(WinKeys.Up, () => Pause.menuy == 19);
		}

		static void CloseOptions()
		{
			Key(WinKeys.Escape, () => !Main.paused);
		}

		// Holds a key until the game has acted on it, then lets go and waits until the game has seen it let go.
		// The key changes between two frames, as a real key press does, so that every reader of the keyboard in
		// one frame sees the same keys.
		static void Key(WinKeys key, Func<bool> done)
		{
			GameDriver.WaitUntil(() => !GameInput.InputForbidden(), 10);
			GameDriver.OnGameThread(() => Keyboard.SetKey(key, true));
			try
			{
				GameDriver.WaitUntil(done, 10);
			}
			finally
			{
				GameDriver.OnGameThread(() => Keyboard.SetKey(key, false));
				GameDriver.WaitUntil(() => !GameInput.keystate.IsKeyDown((Keys)(int)key), 10);
				GameDriver.Frames(2);
			}
		}

		// Select starts the rebinding once let go; the next key pressed is taken (or refused).
		static void Rebind(WinKeys key)
		{
			Key(WinKeys.Z, () => Assigning < 0);
			GameDriver.WaitUntil(() => Assigning > 0, 10);
			Key(key, () => Assigning == 0);
		}

		static float Assigning
		{
			get { return (float)typeof(PauseMenu).GetField("assigningkey", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Pause); }
		}

		static PauseMenu Pause
		{
			get { return GameDriver.Game.pause; }
		}

		// Loads the save as the game does at start, before any level record is made, keeping the menu messages as they are.
		static void LoadSave()
		{
			GameDriver.OnGameThread(() =>
			{
				var messages = Main.menumessages.ToList();
				Main.levelsaves.Clear();
				GameDriver.Game.saveload.Load(GameInput);
				Main.menumessages.Clear();
				Main.menumessages.AddRange(messages);
			});
		}

		static string SaveFile
		{
			get { return Path.Combine(GameDriver.SavesFolder, "kittysave-" + Main.version + ".sav"); }
		}

		static Input GameInput
		{
			get { return (Input)typeof(Main).GetField("input", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
		}

		static int Cursor
		{
			get { return (int)typeof(Main).GetField("cursor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameDriver.Game); }
		}

		static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		static bool Listening(int port)
		{
			try
			{
				using (TcpClient client = new TcpClient())
				{
					client.Connect(IPAddress.Loopback, port);
					return true;
				}
			}
			catch (SocketException)
			{
				return false;
			}
		}

		static string RepoRoot()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!Directory.Exists(Path.Combine(dir, "stubs")))
				dir = Path.GetDirectoryName(dir.TrimEnd('/', '\\'));
			return dir;
		}
	}
}
