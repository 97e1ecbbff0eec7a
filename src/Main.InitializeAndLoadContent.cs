/*
 * Sets up the game object and loads its assets, and computes the screen-shake offset. The
 * constructor creates the graphics manager and sets the content root. Initialize loads fonts and
 * UI textures, fills in default options, reads the mouse-button swap from the registry, builds the
 * level lists, loads saved data and starts the start screen. LoadStuff runs the base
 * initialization and resets session state, while LoadPlayerAndEnemies loads the numbered texture
 * sets.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using EventInput;



namespace kitty
{
	public partial class Main : Game
	{
		/// <summary>
		/// Gives the shake offset, which follows a sine wave of session time scaled by groundshake
		/// and is damped by the current screen or graphic mode.
		/// </summary>
		public static int GetGroundShake()
		{
			if (groundshake == 0)
				return 0;

			// Sine of session time scaled by groundshake. With groundshake 6 at a peak this is 6,
			// then divided to 1 in the database, 2 in Ugly mode and 3 in Simple mode. Integer
			// division truncates toward zero.
			int output = (int)Math.Round(Math.Sin((timethissession.Get(0) * 0.8f)) * groundshake);
			
			// With a raw value of 6, the database divides by 4 to give 1, Ugly divides by 3 to
			// give 2, and Simple divides by 2 to give 3; a raw -6 in the database gives -1.
			if (inDatabase)
				output = output / 4;
			else if (Main.GetGraphicMode() == GraphicMode.Ugly)
				output = output / 3;
			else if (Main.GetGraphicMode() == GraphicMode.Simple)
				output = output / 2;

			return output;
		}

		public Main()
		{
            graphics = new GraphicsDeviceManager(this);
			Content.RootDirectory = "Content";
		}

		protected override void Initialize()
		{
			spriteBatch = new SpriteBatch(GraphicsDevice);
			Window.Title = "Copy Kitty";

			fontgraphic = Content.Load<Texture2D>("font");
			fontgraphicalt = Content.Load<Texture2D>("font2");
			fontgraphicrunes = Content.Load<Texture2D>("font3");
			whitepixel = Content.Load<Texture2D>("whitepixel");
			background2 = Content.Load<Texture2D>("back-1");
			bargraphics = Content.Load<Texture2D>("weaponbar");
			hpgraphics = Content.Load<Texture2D>("hpgraphics");
			logo = Content.Load<Texture2D>("ralnora2");

			enemytexture = new Texture2D[numenemytexture];
			// Slot 15 is loaded here, before the other enemy textures, so numenemytexture must be
			// at least 16; LoadPlayerAndEnemies later fills only the slots that are still null.
			enemytexture[15] = Content.Load<Texture2D>("enemies16");

			player = new Boki();
			rand = new Random2();

			PopulateLevelList();

			font = new Font(spriteBatch, fontgraphic, fontgraphicalt, fontgraphicrunes);

			// SetDefaults builds the WeaponBar from bargraphics, hpgraphics and rand, so those
			// must already be loaded or created.
			SetDefaults();
			pause = new PauseMenu();

			try
			{
				// If the key is missing, mousekey is null and the resulting exception falls to the
				// catch. A value that is not a string fails the cast the same way, so both cases
				// leave the mouse unflipped.
				RegistryKey mousekey = Registry.CurrentUser.OpenSubKey("Control Panel\\Mouse", false);
				string swapped = (string)mousekey.GetValue("SwapMouseButtons", "0");
				Input.mouseFlipped = swapped != "0";
			}
			catch (Exception)
			{
				Input.mouseFlipped = false;
			}

			SetDataPath();
			levelsaves = new Dictionary<string, LevelSaveData>();

			Cheats.Init(font, input);

			levels = CreateLevelList(0);
			InitLevelList(false);
			numcustomlevels = GetNumLevelsInDirectory(levelpath, true);

			saveload.Load(input);
			achievements.InitValues();

			Cheats.CheckForUnlocks(false);
			// This runs after the save and unlock checks, so a cheat that was stored as enabled
			// but is not unlocked gets switched off.
			for (int cheat = 0; cheat < Cheats.numcheats; cheat++)
			{
				if (Cheats.enabled[cheat] && !Cheats.unlocked[cheat])
					Cheats.enabled[cheat] = false;
			}

			Startscreen.Init(this, graphics, font, Content.RootDirectory);
			SetUpForm();
		}

		public static void SetDefaults()
		{
			weaponbar = new WeaponBar(bargraphics, hpgraphics, rand);
			warningsound = 1;
			Sound.musicvolume = 1f;
			Sound.soundvolume = 0.8f;
			graphicmode = GraphicMode.Simple;
			contrastmode = ContrastMode.Medium;
			resolution = defaultresolution;
			vsync = VSyncSetting.Auto;
			timestep = TimeStepSetting.Fixed;
		}

		public static void ResetOptions()
		{
			SetDefaults();
			// Unlike SetDefaults, this also replaces the input settings with a new Input.
			input = new Input();
		}

		public void InitMain()
		{
			EventInput.EventInput.Initialize(Window);
		}

		public void LoadStuff()
		{
			base.Initialize();

			// The first update after the start screen runs the Startup branch, which picks the first mode.
			gamemode = GameMode.Startup;
			nextmode = GameMode.Blank;

			cameramatrix = Matrix.CreateScale(new Vector3(1f, 1f, 1f));
			globaloffsetmatrix = Matrix.CreateTranslation(0f, 0f, 0f);

			Scoring.timesplayed++;
			totalframes = ulong.MaxValue;
			textscroll = 0f;

			for (int i = 0; i < loadingscreentypeslast.Length; i++)
				loadingscreentypeslast[i] = -1;

			finaltarget = new RenderTarget2D(device, screenwidth, screenheight, 1, SurfaceFormat.Bgr32);

			// Only the Variable setting turns the fixed step off; every other value keeps it on.
			if (timestep == TimeStepSetting.Variable)
				IsFixedTimeStep = false;
			else
				IsFixedTimeStep = true;

			Sound.SetContent(Content);
		}

		protected override void LoadContent()
		{
			try
			{
				// A disposed object during loading ends the load without an error, but any other
				// exception still propagates.
				LoadEverythingElse(false);
			}
			catch (ObjectDisposedException)
			{
			}
		}

		public void LoadPlayerAndEnemies(bool OnlyCount)
		{
			groundtexture = new Texture2D[maxgroundtex];
			// Asset names are numbered from 1, so slot 0 loads "ground1".
			for (int i = 0; i < maxgroundtex; i++)
				groundtexture[i] = Content.Load<Texture2D>("ground" + (i + 1));

			groundtexturetop = new Texture2D[maxgroundtex];
			for (int i = 0; i < maxgroundtex; i++)
				groundtexturetop[i] = Content.Load<Texture2D>("groundtop" + (i + 1));

			bgdistorttexture = new Texture2D[numdistorttexture];
			for (int i = 0; i < numdistorttexture; i++)
				bgdistorttexture[i] = Content.Load<Texture2D>("distort" + (i + 1));

			bokigraphics = new Texture2D[numbokigraphics];
			for (int i = 0; i < numbokigraphics; i++)
				bokigraphics[i] = Content.Load<Texture2D>("player-a" + (i + 1));

			bokigraphics2 = new Texture2D[numbokigraphics];
			for (int i = 0; i < numbokigraphics; i++)
			{
				// When noColorLayer is set, every second-layer frame loads the same "testterrain"
				// texture.
				if (!Player.noColorLayer)
					bokigraphics2[i] = Content.Load<Texture2D>("player-b" + (i + 1));
				else
					bokigraphics2[i] = Content.Load<Texture2D>("testterrain");
			}

			savantgraphics = new Texture2D[numsavantgraphics];
			for (int i = 0; i < numsavantgraphics; i++)
				savantgraphics[i] = Content.Load<Texture2D>("savant-a" + (i + 1));

			savantgraphics2 = new Texture2D[numsavantgraphics];
			for (int i = 0; i < numsavantgraphics; i++)
			{
				if (!Player.noColorLayer)
					savantgraphics2[i] = Content.Load<Texture2D>("savant-b" + (i + 1));
				else
					savantgraphics2[i] = Content.Load<Texture2D>("testterrain");
			}

			for (int i = 0; i < numenemytexture; i++)
			{
				if (enemytexture[i] == null)
					enemytexture[i] = Content.Load<Texture2D>("enemies" + (i + 1));
			}

			// This runs last, after all the texture arrays have been filled.
			UpdateGraphicModifiers();
		}

		#region terraineditstuff


		#endregion

    }
}
