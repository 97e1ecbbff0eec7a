using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using kitty;
using Xunit;
using Keys = System.Windows.Forms.Keys;

namespace kitty.Tests
{
	// The level editor and the custom-level page: new/edit level, editor Save/Test/Exit, copy,
	// delete, folders, and the level-pack rules (tags, zip-slip guard, edit lock).
	public class EditorTests
	{
		static Main Game { get { return GameDriver.Game; } }
		static string Levels { get { return Path.Combine(GameDriver.SavesFolder, "levels"); } }

		static object F(string name)
		{
			FieldInfo f = typeof(Main).GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
			return f.GetValue(f.IsStatic ? null : Game);
		}

		// Leaves the editor the way its Exit does, then goes to the main menu.
		static void Menu()
		{
			GameDriver.Start();
			since = DateTime.Now.AddSeconds(-1);
			GameDriver.OnGameThread(() =>
			{
				if (Main.editmode && Main.gamemode == Main.GameMode.Mission)
					Game.EndEditMode();
			});
			GameDriver.ToMainMenu();
			for (int i = 0; i < 6 && Main.menunum != 0; i++)
				GameDriver.Press(Keys.Escape, 6);
			GameDriver.WaitUntil(() => Main.menunum == 0 && Main.missionmenupercent == 0, 10);
		}

		// A custom level as a player drops it into the level folder: a built-in pair, renamed.
		static string AddLevel(string sub, string file, string name, string extra = "")
		{
			GameDriver.Start();
			string dir = Path.Combine(Levels, sub);
			Directory.CreateDirectory(dir);
			string src = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content", "levels", "AirshipAssault");
			string txt = File.ReadAllText(src + ".txt").Replace("NA,Airship Assault", "NA," + name) + extra;
			File.WriteAllText(Path.Combine(dir, file + ".txt"), txt);
			File.Copy(src + ".png", Path.Combine(dir, file + ".png"), true);
			return Path.Combine(dir, file);
		}

		static void WaitPage()
		{
			GameDriver.WaitUntil(() => Main.missionmenulastpage == Main.missionmenupage && Main.missionmenutransitionpercent == 0 && Main.levelLoadFinished, 20);
			GameDriver.Frames(5);
		}

		// Main menu → Mission → Boki → mission menu, with keys.
		static void MissionMenu()
		{
			Menu();
			int row = Game.IsMenuReversed() ? 2 : 1;
			for (int i = 0; i < 7 && (int)F("cursor") != row; i++)
				GameDriver.Press((int)F("cursor") > row ? Keys.Up : Keys.Down);
			GameDriver.Press(Keys.Enter);
			GameDriver.WaitUntil(() => Main.characterSelectActive, 10);
			GameDriver.Frames(10);
			GameDriver.Press(Keys.Enter);
			GameDriver.WaitUntil(() => Main.menunum == 2 && Main.missionmenupercent == 1 && !Main.characterSelectActive, 20);
			WaitPage();
		}

		// The mission menu's bottom button "Custom Levels", unless the menu reopened on that page.
		static void CustomLevels()
		{
			MissionMenu();
			if (Main.missionmenupage < Main.missionmenunumbuiltinpages)
				Bottom(1);
			GameDriver.WaitUntil(() => Main.missionmenupage == Main.missionmenunumbuiltinpages, 5);
			WaitPage();
			// A copy or delete mode still on from before ends with Back.
			if (Main.selectmode != 0)
				GameDriver.Press(Keys.Escape);
		}

		// Moves down to the bottom row and across to button b (on the custom page 0-2 are
		// Delete/New/Copy and 3-5 Pack/Import/Folder), then presses it.
		static void Bottom(int b)
		{
			for (int i = 0; i < 8 && Game.missionmenucursory < Main.missionmenupercolumn; i++)
				GameDriver.Press(Keys.Down);
			if (b >= 3 && Main.missionmenucursorbottom < 3)
				GameDriver.Press(Keys.Down);
			for (int i = 0; i < 6 && Main.missionmenucursorbottom != b; i++)
				GameDriver.Press(Main.missionmenucursorbottom > b ? Keys.Left : Keys.Right);
			Assert.Equal(b, Main.missionmenucursorbottom);
			GameDriver.Press(Keys.Enter);
		}

		// Moves the grid cursor with the arrows to the entry whose path ends so (Left and Right
		// cross pages; for a built-in level, Back ends a copy or delete mode and leaves the custom
		// pages for the index page), and presses it.
		internal static void Pick(string end)
		{
			int row = Main.missionmenuperrow, per = row * Main.missionmenupercolumn;
			int i = Main.files.FindIndex(Main.missionmenunumindexpages * per, f => f.EndsWith(end));
			for (int k = 0; k < 3 && i < Main.missionmenunumbuiltinpages * per && (Main.selectmode != 0 || Main.missionmenupage >= Main.missionmenunumbuiltinpages); k++)
				GameDriver.Press(Keys.Escape);
			WaitPage();
			for (int k = 0; k < 8 && Game.missionmenucursory != i % per / row; k++)
				GameDriver.Press(Game.missionmenucursory > i % per / row ? Keys.Up : Keys.Down);
			for (int k = 0, at; k < 60 && (at = Main.missionmenupage * row + Game.missionmenucursorx) != i / per * row + i % row; k++)
			{
				GameDriver.Press(at > i / per * row + i % row ? Keys.Left : Keys.Right);
				WaitPage();
			}
			GameDriver.Press(Keys.Enter);
		}

		static DateTime since;

		// Fails with the game's error log if the game stopped on an error since the test began.
		static void NoError()
		{
			string log = Main.datapath + "errorlog.txt";
			if (File.Exists(log) && File.GetLastWriteTime(log) > since)
				throw new Exception("The game failed: " + File.ReadAllText(log));
		}

		static void WaitEditor()
		{
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.Mission && Main.nextmode == Main.GameMode.Mission && Main.editmode, 30);
			GameDriver.Frames(20);
			NoError();
		}

		// Opens the custom level in the editor: pick it, then the level start menu's third choice.
		static void EditLevel(string file)
		{
			CustomLevels();
			Pick(file + ".png");
			GameDriver.WaitUntil(() => Main.missionmenulevelselected, 10);
			GameDriver.Frames(5);
			GameDriver.Press(Keys.Right);
			GameDriver.Press(Keys.Right);
			GameDriver.Press(Keys.Enter);
			WaitEditor();
		}

		const int Save = 2, Test = 3, Exit = 4;

		// The editor's menu (open when the editor starts; Escape toggles it): its last rows are
		// grid, Save, Test and Exit after the edit type's own options. Moves there and picks it.
		static void EditorMenu(int row)
		{
			if (!(bool)F("editpaused"))
				GameDriver.Press(Keys.Escape);
			GameDriver.WaitUntil(() => (bool)F("editpaused"), 5);
			row += Main.editoptionslength[(int)F("edittype")];
			for (int i = 0; i < 12 && (int)F("editmenu") != row; i++)
				GameDriver.Press((int)F("editmenu") > row ? Keys.Up : Keys.Down);
			GameDriver.Press(Keys.Enter);
		}

		// The editor's Exit; a level it counts as changed (one with enemies, opened unsaved) first
		// asks "Quit without saving?" on No, and Up picks Yes.
		static void ExitEditor()
		{
			EditorMenu(Exit);
			GameDriver.Frames(10);
			if ((int)F("editpage") == 2)
			{
				GameDriver.Press(Keys.Up);
				GameDriver.Press(Keys.Enter);
			}
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.MainMenu && Main.menunum == 2, 20);
		}

		[Fact]
		public void NewLevelOpensTheEditorAndNeedsATargetToSaveOrTest()
		{
			CustomLevels();
			Bottom(1);
			WaitEditor();
			Assert.Equal(-1, Main.mission);
			Assert.False(string.IsNullOrEmpty(Main.levelname));
			Assert.Empty(Main.enemyqueue);
			// With no target enemy, Save and Test refuse and write nothing.
			EditorMenu(Save);
			GameDriver.WaitUntil(() => Game.savemessage == "Save failed: at least one enemy needs to be a target.", 5);
			EditorMenu(Test);
			GameDriver.WaitUntil(() => Game.savemessage == "At least one enemy needs to be a target.", 5);
			Assert.Equal(0, (int)F("editpage"));
			Assert.False(Directory.GetFiles(Levels).Any(f => f.EndsWith(Main.CreateFileName(0, Main.levelname) + ".txt")));
			Assert.False(File.Exists(Path.Combine(GameDriver.SavesFolder, "temporary.txt")));
			// Nothing changed: Exit leaves at once.
			EditorMenu(Exit);
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.MainMenu && Main.menunum == 2, 20);
		}

		[Fact]
		public void EditingACustomLevelOpensItAndSaveWritesTheRenamedPair()
		{
			string old = AddLevel("", "dropped", "Edit Me");
			EditLevel("dropped");
			Assert.Equal("Edit Me", Main.levelname);
			Assert.Equal(3, Main.enemyqueue.Count(e => e.target == 1));
			EditorMenu(Save);
			string saved = Path.Combine(Levels, "EditMe");
			GameDriver.WaitUntil(() => File.Exists(saved + ".png") && Main.textfilepath.EndsWith("EditMe.txt"), 10);
			Assert.Equal("Save successful!", Game.savemessage);
			string[] lines = File.ReadAllLines(saved + ".txt");
			Assert.Equal("NA,Edit Me", lines[0]);
			Assert.Contains("VE," + (Main.version - 1), lines);
			Assert.Equal(3, lines.Count(l => l.StartsWith("EN5,") && l.Split(',')[7] == "1"));
			// The edit-lock digit (third of AR) is odd: the saved level stays editable.
			Assert.Contains(lines.Single(l => l.StartsWith("AR,"))[5], "13579");
			// The level took its name's file: the dropped pair is gone.
			Assert.False(File.Exists(old + ".txt") || File.Exists(old + ".png"));
			// Exit after saving goes straight back to the custom levels page.
			EditorMenu(Exit);
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.MainMenu && Main.menunum == 2, 20);
			WaitPage();
			Assert.Equal(Main.missionmenunumbuiltinpages, Main.missionmenupage);
			Assert.Contains(Main.files, f => f.EndsWith("EditMe.png"));
		}

		[Fact]
		public void TestPlaysTheEditedLevelFromTheTemporaryPairAndBackReturnsToTheEditor()
		{
			AddLevel("", "tryme", "Try Me");
			EditLevel("tryme");
			EditorMenu(Test);
			GameDriver.WaitUntil(() => (int)F("editpage") == 4, 5);
			GameDriver.Press(Keys.Enter);
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.Mission && Main.nextmode == Main.GameMode.Mission && !Main.editmode, 30);
			NoError();
			Assert.EndsWith("temporary.txt", Main.textfilepath);
			Assert.Contains("NA,Try Me", File.ReadAllLines(Path.Combine(GameDriver.SavesFolder, "temporary.txt")));
			Assert.True(File.Exists(Path.Combine(GameDriver.SavesFolder, "temporary.png")));
			// The level is built after the mode changes, and targets in view leave the queue at once.
			int targets = 0;
			GameDriver.WaitUntil(() => { GameDriver.OnGameThread(() => targets = MissionTests.TargetsLeft()); return targets == 3; }, 10);
			// Leaving the test run for the menu (as the pause menu's quit does) reopens the editor.
			GameDriver.OnGameThread(() => Main.nextmode = Main.GameMode.MainMenu);
			WaitEditor();
			Assert.Equal("Try Me", Main.levelname);
			// Unsaved: Exit asks "Quit without saving?" on No; Up picks Yes.
			EditorMenu(Exit);
			GameDriver.WaitUntil(() => (int)F("editpage") == 2, 5);
			Assert.Equal(Main.GameMode.Mission, Main.nextmode);
			GameDriver.Press(Keys.Up);
			GameDriver.Press(Keys.Enter);
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.MainMenu && Main.menunum == 2, 20);
			Assert.True(File.Exists(Path.Combine(Levels, "tryme.txt")));
		}

		// Answers the Delete/Copy confirmation: it opens on No, Down moves to Yes.
		static void Confirm()
		{
			GameDriver.WaitUntil(() => Main.confirmationwindow, 5);
			GameDriver.Press(Keys.Down);
			GameDriver.Press(Keys.Enter);
			GameDriver.WaitUntil(() => !Main.confirmationwindow, 5);
			WaitPage();
		}

		// A built-in level the player has beaten (Penguins 101, open on a new save) offers Copy in
		// its start menu; the copy is listed on the custom page, unlocked, and opens in the editor.
		[Fact]
		public void CopyingABuiltInLevelMakesAnUnlockedCustomLevel()
		{
			MissionMenu();
			Pick("\\Penguins101");
			GameDriver.WaitUntil(() => Main.missionmenulevelselected, 10);
			GameDriver.Press(Keys.Enter);
			MissionTests.WaitForMission();
			MissionTests.Win();
			MissionTests.ChooseLastResultsOption();
			MissionMenu();
			Pick("\\Penguins101");
			GameDriver.WaitUntil(() => Main.missionmenulevelselected, 10);
			GameDriver.Press(Keys.Right);
			GameDriver.Press(Keys.Right);
			GameDriver.Press(Keys.Enter);
			Confirm();
			string copy = Main.CreateFileName(0, "Penguins 101");
			Assert.Contains("VE,1114", File.ReadAllLines(Path.Combine(Levels, copy + ".txt")));
			Assert.Equal(Main.missionmenunumbuiltinpages, Main.missionmenupage);
			Assert.Contains(Main.files, f => f.EndsWith(copy + ".png"));
			EditLevel(copy);
			Assert.Equal("Penguins 101", Main.levelname);
			ExitEditor();
		}

		// In the open editor menu: the edit type on row 0 (Terrain, Enemies, Features, Weather,
		// Info), then the row.
		static void EditRow(int type, int row)
		{
			for (int i = 0; i < 12 && (int)F("editmenu") != 0; i++)
				GameDriver.Press(Keys.Up);
			for (int i = 0; i < 5 && (int)F("edittype") != type; i++)
				GameDriver.Press(Keys.Right);
			for (int i = 0; i < 12 && (int)F("editmenu") != row; i++)
				GameDriver.Press(Keys.Down);
		}

		// The Weather row on a new level: None first, then the environment weathers Rain to Null,
		// round in both directions; the hard-mode effects are not offered.
		[Fact]
		public void WeatherRowGoesFromNoneThroughTheEnvironmentWeathers()
		{
			CustomLevels();
			Bottom(1);
			WaitEditor();
			Func<Main.WeatherEffect> current = () => Main.weather.Count == 0 ? Main.WeatherEffect.None : Main.weather[0].w;
			EditRow(3, 4);
			Assert.Equal(Main.WeatherEffect.None, current());
			for (Main.WeatherEffect w = Main.WeatherEffect.Rain; w <= Main.WeatherEffect.Null; w++)
			{
				GameDriver.Press(Keys.Right);
				Assert.Equal(w, current());
			}
			GameDriver.Press(Keys.Right);
			Assert.Equal(Main.WeatherEffect.None, current());
			GameDriver.Press(Keys.Left);
			Assert.Equal(Main.WeatherEffect.Null, current());
			GameDriver.Press(Keys.Left);
			Assert.Equal(Main.WeatherEffect.Rainbow, current());
			ExitEditor();
		}

		// What the editor's Save writes reads back the same when the level is opened again: a
		// randomized name, a weather and a target enemy placed with the keys.
		[Fact]
		public void LevelFileWrittenBySaveEditsReadsBackTheSameLevel()
		{
			AddLevel("", "roundtrip", "Round Trip");
			EditLevel("roundtrip");
			EditRow(4, 1);
			GameDriver.Press(Keys.C);
			EditRow(3, 4);
			GameDriver.Press(Keys.Right);
			EditRow(1, 4);
			GameDriver.Press(Keys.Right);
			GameDriver.Press(Keys.Escape);
			GameDriver.Press(Keys.Left, 20);
			GameDriver.Press(Keys.Z);
			string name = Main.levelname;
			Main.WeatherEffect weather = Main.weather[0].w;
			Assert.Equal(Main.WeatherEffect.Rain, weather);
			Main.EnemyQueue placed = Main.enemyqueue.Last();
			Assert.Equal(1, placed.target);
			EditorMenu(Save);
			// The message shows before the pair is written and the level takes its name's file.
			string file = null;
			GameDriver.WaitUntil(() => Game.savemessage == "Save successful!" && (file = Path.GetFileNameWithoutExtension(Main.textfilepath)).StartsWith(Main.CreateFileName(0, name)), 10);
			ExitEditor();
			EditLevel(file);
			Assert.Equal(name, Main.levelname);
			Assert.Equal(weather, Main.weather[0].w);
			Main.EnemyQueue back = Main.enemyqueue.Last();
			Assert.Equal(new object[] { placed.type, placed.subtype, new Vector2((int)placed.position.X, (int)placed.position.Y), 1 }, new object[] { back.type, back.subtype, back.position, back.target });
			ExitEditor();
		}

		[Fact]
		public void CopyAndDeleteOnTheCustomPage()
		{
			AddLevel("", "mine", "Mine");
			AddLevel("", "mineCopy3", "Mine3");
			string inner = AddLevel("old", "last", "Last");
			CustomLevels();
			// Copy mode, then the level: a "Copy" pair beside it.
			Bottom(2);
			Assert.Equal(1, Main.selectmode);
			Pick("mine.png");
			Confirm();
			Assert.True(File.Exists(Path.Combine(Levels, "mineCopy.txt")) && File.Exists(Path.Combine(Levels, "mineCopy.png")));
			Assert.Contains(Main.files, f => f.EndsWith("mineCopy.png"));
			// Delete mode, then the copy: both files go.
			Bottom(0);
			Assert.Equal(-1, Main.selectmode);
			Pick("mineCopy.png");
			Confirm();
			Assert.False(File.Exists(Path.Combine(Levels, "mineCopy.txt")) || File.Exists(Path.Combine(Levels, "mineCopy.png")));
			Assert.DoesNotContain(Main.files, f => f.EndsWith("mineCopy.png"));
			Assert.True(File.Exists(Path.Combine(Levels, "mine.txt")));
			// Deleting the last level of a folder removes the folder and goes back to the top.
			Pick("old\\");
			GameDriver.WaitUntil(() => Main.levelsubdirectory.EndsWith("old\\"), 5);
			WaitPage();
			Pick("last.png");
			Confirm();
			Assert.False(Directory.Exists(Path.GetDirectoryName(inner)));
			Assert.Equal("", Main.levelsubdirectory);
			// A copy of a copy takes that level's own files, under the first free "Copy" name.
			Bottom(2);
			Pick("mineCopy3.png");
			Confirm();
			Assert.Contains("NA,Mine3", File.ReadAllText(Path.Combine(Levels, "mineCopy.txt")));
		}

		[Fact]
		public void CustomLevelListShowsFoldersAndTagGroupsAndHidesLockedLevels()
		{
			AddLevel("", "plain", "Plain");
			AddLevel("", "tagged", "Tagged", "TAG,Pack\n");
			// A level pack's edit-locked level (VE at least 1114, even third AR digit) is not listed.
			File.WriteAllText(AddLevel("", "sealed", "Sealed") + ".txt", "NA,Sealed\nVE,1114\nAR,1020\n");
			AddLevel("sub", "deep", "Deep");
			CustomLevels();
			int first = Main.missionmenunumbuiltinpages * Main.missionmenuperrow * Main.missionmenupercolumn;
			Assert.Equal(">", Main.files[first]);
			Assert.EndsWith("sub\\", Main.files[first + 1]);
			int tagged = Main.files.FindIndex(f => f.EndsWith("tagged.png"));
			Assert.StartsWith("pack    ", Main.files[tagged]);
			Assert.True(tagged < Main.files.FindIndex(f => f.EndsWith("plain.png")));
			Assert.DoesNotContain(Main.files, f => f.EndsWith("sealed.png") || f.EndsWith("deep.png"));
			// Into the folder and back out with Back.
			Pick("sub\\");
			GameDriver.WaitUntil(() => Main.levelsubdirectory.EndsWith("sub\\"), 5);
			WaitPage();
			Assert.Contains(Main.files, f => f.EndsWith("deep.png"));
			Assert.DoesNotContain(Main.files, f => f.EndsWith("plain.png"));
			GameDriver.Press(Keys.Escape);
			GameDriver.WaitUntil(() => Main.levelsubdirectory == "", 5);
			WaitPage();
			Assert.Contains(Main.files, f => f.EndsWith("plain.png"));
		}

		// IsLevelLocked reads through Main.textfilepath, which the game thread also moves: asked there.
		static bool Locked(string path, bool whenNoAR)
		{
			bool locked = false;
			GameDriver.OnGameThread(() => locked = SaveLoad.IsLevelLocked(path, whenNoAR));
			return locked;
		}

		// The level-pack export and import open Windows file dialogs (and the import a Yes/No box)
		// on their own thread before any zip work, so a test can't answer them; these are the rules
		// both sides stand on: the pack tag and the import's zip-slip guard.
		[Fact]
		public void PackTagIsRewrittenAndImportEntriesStayInThePackFolder()
		{
			GameDriver.Start();
			string dir = Path.Combine(GameDriver.SavesFolder, "packtag");
			Directory.CreateDirectory(dir);
			string a = Path.Combine(dir, "a.txt"), b = Path.Combine(dir, "b.txt");
			// A TAG line goes in as the third line, or replaces the first TAG (later ones dropped);
			// rewriting in place leaves no temporary file behind.
			File.WriteAllLines(a, new[] { "NA,A", "CR,me", "TSC,0", "VE,2" });
			SaveLoad.ReplaceTag(a, b, "new");
			Assert.Equal(new[] { "NA,A", "CR,me", "TAG,new", "TSC,0", "VE,2" }, File.ReadAllLines(b));
			File.WriteAllLines(a, new[] { "NA,A", "TAG,old", "VE,2", "TAG,two" });
			SaveLoad.ReplaceTag(a, a, "new");
			Assert.Equal(new[] { "NA,A", "TAG,new", "VE,2" }, File.ReadAllLines(a));
			Assert.Equal(2, Directory.GetFiles(dir).Length);
			MethodInfo stays = typeof(SaveLoad).GetMethod("StaysInFolder", BindingFlags.NonPublic | BindingFlags.Static);
			Func<string, bool> inside = entry => (bool)stays.Invoke(null, new object[] { dir + "/pack/", dir + "/pack/" + entry });
			Assert.True(inside("level.txt"));
			Assert.False(inside("../level.txt"));
			Assert.False(inside("../pack2/level.txt"));
			Assert.False(inside("..\\..\\level.txt"));
		}

		// The edit lock is the parity of AR's third digit, counted from VE 1114 on;
		// AddLevelProtection raises VE to 1114 (never lowers it) and puts a missing AR before PL.
		[Fact]
		public void EditLockIsTheParityOfTheThirdARDigitFromVersion1114()
		{
			GameDriver.Start();
			string a = Path.Combine(GameDriver.SavesFolder, "lock-a.txt"), b = Path.Combine(GameDriver.SavesFolder, "lock-b.txt");
			for (int i = 0; i < 10; i++)
				foreach (bool locked in new[] { true, false })
				{
					File.WriteAllLines(a, new[] { "NA,A", "VE,1200", "SP,1,1", "PL,1", "AR,1111" });
					SaveLoad.AddLevelProtection(a, locked);
					Assert.Equal(locked, Locked(a, !locked));
					File.WriteAllLines(b, new[] { "NA,B", "VE,2", "PL,1" });
					SaveLoad.AddLevelProtection(b, locked);
					Assert.Equal(new[] { "NA,B", "VE,1114" }, File.ReadAllLines(b).Take(2));
					Assert.StartsWith("AR,", File.ReadAllLines(b)[2]);
					Assert.Equal(locked, Locked(b, !locked));
				}
			Assert.Contains("VE,1200", File.ReadAllLines(a));
			// Below VE 1114 nothing is locked; without AR the caller's default decides.
			File.WriteAllLines(a, new[] { "NA,A", "VE,1113", "AR,0000" });
			Assert.False(Locked(a, true));
			File.WriteAllLines(a, new[] { "NA,A", "VE,1114" });
			Assert.True(Locked(a, true));
			Assert.False(Locked(a, false));
		}
	}
}
