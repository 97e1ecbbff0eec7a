using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.Xna.Framework;
using kitty;
using Xunit;
using WinKeys = System.Windows.Forms.Keys;

namespace kitty.Tests
{
	// Extras menu (main menu row 4): screenshots, gallery, sound test, Ask Boki, enemy database,
	// cheats, and the Sound and Cheats rules they rest on.
	public class ExtrasTests
	{
		// Rows of the extras menu as strings2functions orders them.
		const int EnemyDatabase = 0, GalleryRow = 1, AskBokiRow = 2, SoundTestRow = 3, CheatsRow = 4, ScreenshotsRow = 6;

		static int MenuCursor()
		{
			return (int)typeof(Main).GetField("cursor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameDriver.Game);
		}

		static void DownTo(int row)
		{
			for (int i = 0; i < 12 && MenuCursor() != row; i++)
				GameDriver.Press(WinKeys.Down);
			Assert.Equal(row, MenuCursor());
		}

		// From the main menu: Extras, then the given row, as a user picks them. Leaving an extras
		// screen returns to the extras menu itself.
		static void OpenExtras(int row)
		{
			GameDriver.ToMainMenu();
			if (Main.menunum != 3)
			{
				DownTo(4);
				GameDriver.Press(WinKeys.Z);
				GameDriver.WaitUntil(() => Main.menunum == 3, 10);
			}
			GameDriver.Frames(10);
			DownTo(row);
			GameDriver.Press(WinKeys.Z);
		}

		// Letters of the "new" mark the extras menu draws beside an entry (font slot 139).
		static int NewMarks()
		{
			Font font = (Font)typeof(Main).GetField("font", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameDriver.Game);
			int n = 0;
			GameDriver.OnGameThread(() => n = font.lettermain.Count(l => l.id == 139 && !l.erasing && l.erasedelay == 0));
			return n;
		}

		static string SaveFile()
		{
			return Path.Combine(Main.datapath, "kittysave-" + Main.version + ".sav");
		}

		static bool SaveHolds(string text)
		{
			byte[] file = File.ReadAllBytes(SaveFile());
			byte[] s = new byte[] { (byte)text.Length }.Concat(Encoding.UTF8.GetBytes(text)).ToArray();
			for (int i = 0; i + s.Length <= file.Length; i++)
				if (file.Skip(i).Take(s.Length).SequenceEqual(s))
					return true;
			return false;
		}

		static void SetAchievement(string shortname, bool have)
		{
			int i = Array.IndexOf(Achievements.shortnames, shortname);
			Achievements.nums[i] = have ? Achievements.maxnums[i] : 0;
		}

		[Fact]
		public void ScreenshotKeyWritesTheNextFreeNumberedPng()
		{
			GameDriver.ToMainMenu();
			GameDriver.Press(WinKeys.Home);
			string folder = Main.screenshotpath;
			GameDriver.WaitUntil(() => folder != null && File.Exists(folder + "kitty0000.png"), 10);
			using (var image = System.Drawing.Image.FromFile(folder + "kitty0000.png"))
				Assert.True(image.Width > 0);
			// The search jumps ahead 20 at a time, then steps back: 0000-0022 taken gives 0023.
			for (int i = 1; i <= 22; i++)
				if (!File.Exists(folder + "kitty" + i.ToString("0000") + ".png"))
					File.Copy(folder + "kitty0000.png", folder + "kitty" + i.ToString("0000") + ".png");
			GameDriver.Press(WinKeys.Home);
			GameDriver.WaitUntil(() => File.Exists(folder + "kitty0023.png"), 10);
			Assert.False(File.Exists(folder + "kitty0024.png"));
		}

		[Fact]
		public void ScreenshotsEntryListsTheFolder()
		{
			GameDriver.ToMainMenu();
			GameDriver.Press(WinKeys.Home);
			GameDriver.WaitUntil(() => Directory.Exists(Path.Combine(Main.datapath, "screenshots")) && Directory.GetFiles(Path.Combine(Main.datapath, "screenshots")).Length > 0, 10);
			// A file in the folder that is no picture shows as a blank one.
			foreach (string file in Directory.GetFiles(Main.screenshotpath).Skip(1))
				File.Delete(file);
			File.WriteAllText(Main.screenshotpath + "notes.txt", "notes");
			OpenExtras(ScreenshotsRow);
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.Gallery && Main.nextmode == Main.GameMode.Gallery, 20);
			GameDriver.WaitUntil(() => Gallery.isScreenshotMode && Gallery.screenshotnames != null, 10);
			Assert.Equal(Directory.GetFiles(Main.screenshotpath).Length, Gallery.screenshotnames.Length);
			GameDriver.WaitUntil(() => Gallery.screenshotloaded.All(loaded => loaded), 10);
			GameDriver.Press(WinKeys.Escape);
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.MainMenu, 20);
		}

		[Fact]
		public void GalleryViewsAnOpenPictureAndSavesItButNotALockedOne()
		{
			SetAchievement("tutorial", false);
			OpenExtras(GalleryRow);
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.Gallery && Main.nextmode == Main.GameMode.Gallery, 20);
			Assert.False(Gallery.isScreenshotMode);
			GameDriver.Frames(20);
			// Picture 0 is open to all; picture 1 needs the "tutorial" challenge.
			GameDriver.Press(WinKeys.Z);
			GameDriver.Press(WinKeys.Escape);
			GameDriver.Press(WinKeys.Right);
			GameDriver.Press(WinKeys.Z);
			GameDriver.Press(WinKeys.Escape);
			GameDriver.Press(WinKeys.Escape);
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.MainMenu, 20);
			Assert.Contains("surprisedboki", Gallery.viewedpictures);
			Assert.DoesNotContain("cookieboki", Gallery.viewedpictures);
			Assert.True(SaveHolds("surprisedboki"));
		}

		[Fact]
		public void SoundTestPlaysTracksAndPlayForeverKeepsTheMusic()
		{
			OpenExtras(SoundTestRow);
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.SoundTest && SoundTest.cursor == 0, 20);
			// Row 0 is song 0; Right picks its second variation.
			GameDriver.Press(WinKeys.Right);
			GameDriver.Press(WinKeys.Z);
			GameDriver.WaitUntil(() => Sound.currentsong == 0 && !Sound.lastsongfaded && Main.musictrack == 1, 10);
			GameDriver.Press(WinKeys.Up);
			GameDriver.Press(WinKeys.Up);
			GameDriver.Press(WinKeys.Z);
			Assert.True(SoundTest.soundlocked);
			GameDriver.Press(WinKeys.Down);
			GameDriver.Press(WinKeys.Z);
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.MainMenu && Main.nextmode == Main.GameMode.MainMenu, 20);
			GameDriver.Frames(60);
			// The menu's own music may not replace the song while play forever holds it.
			Assert.Equal(0, Sound.currentsong);
			Assert.False(Sound.lastsongfaded);
			Assert.True(SoundTest.soundlocked);
			GameDriver.OnGameThread(() => SoundTest.soundlocked = false);
		}

		[Fact]
		public void AskBokiListsQuestionsAndSavesTheOneRead()
		{
			OpenExtras(AskBokiRow);
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.AskBoki && Main.nextmode == Main.GameMode.AskBoki, 20);
			Assert.Equal(5, AskBoki.unlocked.Length);
			GameDriver.Press(WinKeys.Z);
			GameDriver.WaitUntil(() => AskBoki.viewed.Contains("modes"), 10);
			GameDriver.Press(WinKeys.Escape);
			GameDriver.Press(WinKeys.Escape);
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.MainMenu, 20);
			Assert.True(SaveHolds("modes"));
		}

		[Fact]
		public void EnemyDatabaseShowsAKilledEnemyWithALiveDemo()
		{
			// A kill of type 1, subtype 0 makes its entry seen, as playing does.
			GameDriver.OnGameThread(() => EnemyInfo.AddEnemyKill(1, 0, 1, 0));
			OpenExtras(EnemyDatabase);
			GameDriver.WaitUntil(() => Main.gamemode == Main.GameMode.Mission && Main.nextmode == Main.GameMode.Mission, 30);
			Assert.True(Main.inDatabase);
			Assert.Equal(-1, Main.mission);
			GameDriver.Frames(30);
			GameDriver.Press(WinKeys.Z);
			GameDriver.Frames(40);
			int seen = Array.FindIndex(EnemyInfo.dataenemies, e => e.isSeen);
			Assert.True(seen >= 0);
			for (int i = 0; i < seen; i++)
				GameDriver.Press(WinKeys.Down);
			GameDriver.Press(WinKeys.Z);
			GameDriver.WaitUntil(() => Main.enemies.Count > 0, 20);
			GameDriver.ToMainMenu();
		}

		[Fact]
		public void CheatMenuSwitchesAnUnlockedCheatAndSavesItByName()
		{
			// Row 0 is Ride Yolomo (unlocked by "captainyolomo"), row 1 Ride Yinimro ("yolomacho").
			SetAchievement("captainyolomo", true);
			SetAchievement("yolomacho", false);
			GameDriver.OnGameThread(() => { Cheats.CheckForUnlocks(false); Cheats.enabled[0] = Cheats.enabled[1] = false; });
			OpenExtras(CheatsRow);
			GameDriver.WaitUntil(() => Cheats.active, 10);
			GameDriver.Frames(50);
			GameDriver.Press(WinKeys.Z);
			Assert.True(Cheats.Active(Cheat.Yolomo));
			Assert.False(Cheats.AllowSave(new System.Collections.Generic.List<Cheat>(), false));
			GameDriver.Press(WinKeys.Down);
			GameDriver.Press(WinKeys.Z);
			GameDriver.Press(WinKeys.Escape);
			Assert.False(Cheats.enabled[1]);
			GameDriver.Press(WinKeys.Escape);
			GameDriver.WaitUntil(() => !Cheats.active, 10);
			Assert.True(SaveHolds("Ride Yolomo"));
			Assert.False(SaveHolds("Ride Yinimro"));
			SetAchievement("captainyolomo", false);
			GameDriver.OnGameThread(() => { Cheats.enabled[0] = false; Cheats.CheckForUnlocks(false); Cheats.disallowsave = false; });
		}

		// A challenge earned in the options (a new HUD type, for Rainbow Vision) shows its cheat
		// unlocked the first time the cheat menu opens after it.
		[Fact]
		public void CheatEarnedInTheOptionsShowsUnlockedInTheCheatMenu()
		{
			GameDriver.ToMainMenu();
			SetAchievement("hud", false);
			GameDriver.OnGameThread(() => Cheats.CheckForUnlocks(false));
			int hud = Main.weaponbar.displaytype;
			// Options (row 3), the options column, HUD options (row 2), then the HUD type.
			DownTo(3);
			foreach (WinKeys k in new[] { WinKeys.Z, WinKeys.Right, WinKeys.Down, WinKeys.Down, WinKeys.Z, WinKeys.Z, WinKeys.Escape, WinKeys.Escape })
				GameDriver.Press(k, 5);
			GameDriver.WaitUntil(() => !Main.paused, 10);
			Assert.NotEqual(hud, Main.weaponbar.displaytype);
			OpenExtras(CheatsRow);
			GameDriver.WaitUntil(() => Cheats.active, 10);
			Assert.True(Cheats.unlocked[(int)Cheat.RainbowVision]);
			GameDriver.Frames(50);
			GameDriver.Press(WinKeys.Escape);
			GameDriver.WaitUntil(() => !Cheats.active, 10);
			GameDriver.OnGameThread(() => Main.weaponbar.displaytype = hud);
		}

		[Fact]
		public void ViewingANewCheatClearsItsNewMarkInTheExtrasMenu()
		{
			GameDriver.ToMainMenu();
			if (Main.menunum == 3)
			{
				GameDriver.Press(WinKeys.Escape);
				GameDriver.WaitUntil(() => Main.menunum == 0, 10);
			}
			// A newly unlocked cheat the player has not seen yet, as the main menu finds it.
			SetAchievement("kick", true);
			GameDriver.OnGameThread(() => { Cheats.viewedcheats.Remove("Kung Fu"); Main.newincheats = Cheats.CheckForUnlocks(false); });
			OpenExtras(CheatsRow);
			GameDriver.WaitUntil(() => Cheats.active, 10);
			int marks = NewMarks();
			GameDriver.Frames(50);
			GameDriver.Press(WinKeys.Escape);
			GameDriver.WaitUntil(() => !Cheats.active, 10);
			GameDriver.Frames(10);
			Assert.Contains("Kung Fu", Cheats.viewedcheats);
			Assert.False(Main.newincheats);
			Assert.Equal(4, MenuCursor());
			// The extras menu is drawn again without the mark on Cheats.
			Assert.Equal(marks - 1, NewMarks());
			SetAchievement("kick", false);
			GameDriver.OnGameThread(() => Cheats.CheckForUnlocks(false));
		}

		[Fact]
		public void PositionalSoundsFollowTheCamera()
		{
			GameDriver.OnGameThread(() =>
			{
				int oldy = Main.cameray;
				float oldzoom = Main.camerazoom;
				try
				{
					Main.cameray = 100;
					Main.camerazoom = 1;
					int w = Main.screenwidth, h = Main.screenheight;
					Assert.Equal(1f, Sound.GetVolumeMult(new Vector2(w / 2, 100 + h / 2)), 3);
					// 50 px above the view, then 200 px right of it, then past the 400 px falloff.
					Assert.Equal(0.875f, Sound.GetVolumeMult(new Vector2(w / 2, 50)), 3);
					Assert.Equal(0.5f, Sound.GetVolumeMult(new Vector2(w + 200, 300)), 3);
					Assert.Equal(0f, Sound.GetVolumeMult(new Vector2(-500, 300)), 3);
					Assert.Equal(-1f, Sound.GetPan(new Vector2(0, 300)), 3);
					Assert.Equal(0f, Sound.GetPan(new Vector2(w / 2, 300)), 3);
					Assert.Equal(1f, Sound.Play("menumove", 1, 0, true, new Vector2(w, 300)).Pan, 3);
					Assert.Equal(0f, Sound.Play("menumove", 1, 0, true, new Vector2(-500, 300)).Volume, 3);
					// Zoomed out to half, the world twice as wide fits the screen.
					Main.camerazoom = 0.5f;
					Assert.Equal(1f, Sound.GetVolumeMult(new Vector2(2 * w, 300)), 3);
					Assert.Equal(0f, Sound.GetPan(new Vector2(w, 300)), 3);
				}
				finally
				{
					Main.cameray = oldy;
					Main.camerazoom = oldzoom;
				}
			});
		}

		[Fact]
		public void MusicFadesOutBeforeASwitchKeepsASongForAVariationAndPlayForeverHoldsIt()
		{
			GameDriver.ToMainMenu();
			GameDriver.OnGameThread(() => Sound.MusicPlay(1, 1, 10, false, 1));
			GameDriver.WaitUntil(() => Sound.currentsong == 1 && Sound.musicvolumefade == 1, 10);
			GameDriver.OnGameThread(() =>
			{
				Sound.MusicPlay(2, 1, 30, false, 1);
				// The old song fades out first; the new one starts after it.
				Assert.Equal(1, Sound.currentsong);
			});
			GameDriver.WaitUntil(() => Sound.currentsong == 2 && Sound.musicvolumefade == 1, 10);
			GameDriver.OnGameThread(() =>
			{
				// The same song with keep only changes variation: it does not start over.
				Sound.beatnum = 5;
				Sound.MusicPlay(2, 2, 30, true, 30);
				Assert.Equal(5, Sound.beatnum);
				Assert.Equal(1, Main.musictrack);
				// While play forever holds the music outside the sound test, nothing changes it.
				SoundTest.soundlocked = true;
				Sound.MusicPlay(3, 1, 1, false, 1);
				Sound.MusicFade(1);
			});
			GameDriver.Frames(10);
			Assert.Equal(2, Sound.currentsong);
			Assert.False(Sound.lastsongfaded);
			GameDriver.OnGameThread(() => { SoundTest.soundlocked = false; Sound.MusicFade(10); });
			GameDriver.WaitUntil(() => Sound.lastsongfaded, 10);
			GameDriver.OnGameThread(() => Sound.MusicPlay(0, 4, 1, false, 1));
		}

		[Fact]
		public void CheatsUnlockFromChallengesAndALockedOrBlockingCheatKeepsRules()
		{
			GameDriver.ToMainMenu();
			GameDriver.OnGameThread(() =>
			{
				try
				{
					// A new unlock switches on only the cheats marked for it (Secret Menu), and
					// only when asked to.
					SetAchievement("aekros", true);
					SetAchievement("kick", true);
					Cheats.enabled[(int)Cheat.SecretMenu] = false;
					Assert.True(Cheats.CheckForUnlocks(true));
					Assert.True(Cheats.Active(Cheat.SecretMenu));
					Assert.False(Cheats.enabled[(int)Cheat.KungFu]);
					// Enabled but locked stays off and does not block saving.
					SetAchievement("kick", false);
					Cheats.CheckForUnlocks(false);
					Cheats.enabled[(int)Cheat.KungFu] = true;
					Assert.False(Cheats.Active(Cheat.KungFu));
					Assert.True(Cheats.AllowSave());
					// A play-changing cheat stops records, even after it is turned off again.
					int kills = EnemyInfo.GetEnemyKills(2, 0);
					SetAchievement("kick", true);
					Cheats.CheckForUnlocks(false);
					Assert.False(Cheats.AllowSave());
					Cheats.enabled[(int)Cheat.KungFu] = false;
					EnemyInfo.AddEnemyKill(2, 0, 1, 0);
					Assert.False(Cheats.AllowSave());
					Assert.Equal(kills, EnemyInfo.GetEnemyKills(2, 0));
				}
				finally
				{
					Cheats.enabled[(int)Cheat.SecretMenu] = Cheats.enabled[(int)Cheat.KungFu] = false;
					SetAchievement("aekros", false);
					SetAchievement("kick", false);
					Cheats.CheckForUnlocks(false);
					Cheats.disallowsave = false;
				}
			});
		}
	}
}
