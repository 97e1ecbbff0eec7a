using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework.Input;
using kitty;
using Xunit;
using WinKeys = System.Windows.Forms.Keys;

// One game runs for the whole test run, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace kitty.Tests
{
	// Runs the game as Program.Main does, on its own thread, once per test run: the tests press keys
	// in its window and read what the game keeps.
	public static class GameDriver
	{
		public static Main Game;
		public static string SavesFolder;
		// The mode the game went into from the start screen.
		public static Main.GameMode FirstMode;
		static Thread thread;
		static Exception crash;
		static DateTime started;

		// Starts the game on a first run (no save), picks "Start Windowed" on the start screen and
		// waits for the first mode.
		public static void Start()
		{
			if (thread != null)
				return;
			Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
			// A first run: the game's data folder (two folders above the program) starts empty.
			string up = System.Windows.Forms.Application.StartupPath.TrimEnd('/', '\\');
			for (int i = 0; i < 2; i++)
				up = up.Substring(0, up.LastIndexOfAny(new[] { '/', '\\' }));
			SavesFolder = Path.Combine(up, "Saves");
			if (Directory.Exists(SavesFolder))
				Directory.Delete(SavesFolder, true);
			AppDomain.CurrentDomain.ProcessExit += (s, e) =>
			{
				Game.Exit();
				thread.Join(10000);
			};
			FirstMode = Run(null);
		}

		// Closes the game as its window's close does, then starts it again as a new process would,
		// with its data folder kept: every static of the game starts from its initial value. The
		// start screen shows with the choices saved on Exit; pressKeys answers it (no keys: Enter).
		// Gives the mode it went into from the start screen.
		public static Main.GameMode Restart(Action pressKeys = null)
		{
			Start();
			Game.Exit();
			if (!thread.Join(30000))
				throw new TimeoutException("The game did not close");
			// A process's threads end with it: the mission menu's level loader is let finish first.
			if (Main.levelLoadThread != null && !Main.levelLoadThread.Join(30000))
				throw new TimeoutException("The level loader did not finish");
			foreach (Type type in typeof(Main).Assembly.GetTypes())
			{
				if (type.ContainsGenericParameters)
					continue;
				foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral)
						f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			}
			// A static initializer that reads another type's statics runs again once those are set.
			List<Type> types = typeof(Main).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters && t.TypeInitializer != null).ToList();
			for (int pass = 0; types.Count > 0; pass++)
				foreach (Type type in types.ToList())
					try
					{
						type.TypeInitializer.Invoke(null, null);
						types.Remove(type);
					}
					catch (TargetInvocationException) when (pass < 5) { }
			Game = null;
			crash = null;
			return Run(pressKeys);
		}

		static Main.GameMode Run(Action pressKeys)
		{
			started = DateTime.Now.AddSeconds(-1);
			thread = new Thread(() =>
			{
				try
				{
					using (Main game = new Main())
					{
						Game = game;
						game.Run();
					}
				}
				catch (Exception e)
				{
					crash = e;
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.IsBackground = true;
			thread.Start();
			WaitUntil(() => Game != null && Game.IsActive, 60);
			Frames(10);
			(pressKeys ?? (() => Press(WinKeys.Enter)))();
			WaitUntil(() => Startscreen.done, 60);
			WaitUntil(() => Main.gamemode != Main.GameMode.Startup && Main.gamemode != Main.GameMode.Blank, 60);
			return Main.gamemode;
		}

		// Runs an action on the game's thread, between two frames.
		public static void OnGameThread(Action action)
		{
			Exception error = null;
			Game.Window.Invoke(() =>
			{
				try { action(); }
				catch (Exception e) { error = e; }
			});
			if (error != null)
				throw new Exception("On the game thread", error);
		}

		// Goes back to the main menu, as leaving a screen does, and waits until it is up.
		public static void ToMainMenu()
		{
			Start();
			if (Main.gamemode != Main.GameMode.MainMenu)
			{
				OnGameThread(() => Main.nextmode = Main.GameMode.MainMenu);
				WaitUntil(() => Main.gamemode == Main.GameMode.MainMenu && Main.nextmode == Main.GameMode.MainMenu, 60);
			}
			Frames(20);
			// The top menu, as a user reaches it with Back from a submenu.
			if (Main.menunum != 0)
			{
				OnGameThread(() => Game.InitMenuNum(0, false));
				Frames(20);
			}
		}

		// Presses a key for a few frames, then lets go and waits a few frames.
		public static void Press(WinKeys key, int frames = 3)
		{
			Keyboard.SetKey(key, true);
			Frames(frames);
			Keyboard.SetKey(key, false);
			Frames(frames);
		}

		public static void Frames(int n)
		{
			Thread.Sleep(n * 17 + 5);
		}

		public static void WaitUntil(Func<bool> condition, double seconds)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!condition())
			{
				if (crash != null)
					throw new Exception("The game stopped", crash);
				string log = Main.datapath == null ? null : Main.datapath + "errorlog.txt";
				if (log != null && File.Exists(log) && File.GetLastWriteTime(log) > started)
				{
					Thread.Sleep(500);
					throw new Exception("The game failed: " + File.ReadAllText(log));
				}
				if (DateTime.Now > end)
					throw new TimeoutException("Timed out; mode " + Main.gamemode + ", next " + Main.nextmode);
				Thread.Sleep(20);
			}
		}
	}
}
