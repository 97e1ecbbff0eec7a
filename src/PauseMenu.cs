/*
 * Runs a pause and options screen laid out as side-by-side columns that scroll horizontally: the
 * main action list, the options, the control settings with key bindings beside them, and a
 * weapon-select column to the left of the main list. There are two extra views, a HUD settings
 * list (submenu 1) and a scrolling statistics page (submenu 2). InitInGame or InitInMenu must run
 * first to pick the main list, because Init draws from the arrays they select. Init then copies
 * the player's bindings into working arrays. Update is called each frame: it moves the cursor
 * through MenuInput, applies setting changes, captures new bindings and returns a code to the
 * caller. End writes the bindings back and clears the text; ConfirmScreen and Confirm run a Yes/No
 * dialog on top of the menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
    public class PauseMenu
    {
        private static int multiscrolldelay = 20;
        private static int multiscrollfreq = 5;
        /// <summary>
        /// Loaded from content in Init.
        /// </summary>
        private Texture2D whitepixel;
        private ContentManager cont;
        private Font font;
        /// <summary>
        /// Refreshed on every Update call and used when the music volume is changed, so Update must
        /// have run before any volume adjustment.
        /// </summary>
        private AudioEngine audioEngine;

        /// <summary>
        /// Cursor column: -1 is weapon select, 0 the main list, 1 options, 2 controls. Column 3
        /// holds the key names and is only drawn, never selected. In submenus 1 and 2 this is
        /// forced to 1 and 0.
        /// </summary>
        public int menux;
        /// <summary>
        /// Cursor row within the current column or submenu; it wraps using menulength, or the
        /// submenu's list length.
        /// </summary>
        public int menuy;

        /// <summary>
        /// Read by Draw to pulse the background alpha and tile brightness.
        /// </summary>
        public int menuanim;

        /// <summary>
        /// Static view selector shared by all instances: 0 for the column menu, 1 for the HUD
        /// settings list, 2 for the statistics list. Init resets it to 0.
        /// </summary>
        public static int submenu;
        /// <summary>
        /// Lowest vertical scroll (negated) allowed on the statistics page.
        /// </summary>
        public static int maxyscroll = 1600;

        /// <summary>
        /// Current scroll offset. Update eases it toward menuscrolltarget by a tenth of the
        /// remaining distance each frame, and Draw uses it for parallax.
        /// </summary>
        public static Vector2 menuscroll;
        public static Vector2 menuscrolltarget;
        /// <summary>
        /// Layout anchors in screen pixels. Text positions are computed from menul and menut, and
        /// each Init call resets all four from the screen size.
        /// </summary>
        private int menul = 200;
        private int menur = Main.screenwidth - 200;
        private int menut = 150;
        private int menub = Main.screenheight - 150;
        private List<Vector2> textpositions = new List<Vector2>();
        private List<bool> textalign = new List<bool>();
        private List<string> textstrings = new List<string>();
        private List<Color> textcolors = new List<Color>();
        private List<int> textscalesx = new List<int>();
        private List<int> textscalesy = new List<int>();
        /// <summary>
        /// Three sets of parallel arrays (labels, descriptions, function ids), one each for endless
        /// play, the title-screen menu and missions. The InitIn methods pick one set into
        /// menustrings1, menudesc1a and menufunctions.
        /// </summary>
        private string[] menustrings1_endless = new string[] {"Return to game", "Weapon Stats", "Other Stats", "Challenges", "Instructions", "Back to menu"};
        private string[] menudesc1a_endless = new string[]
        {"Return to the chaos.", "See how much you use each weapon combo.", "Play time, damage taken, and things like that.", "See how many useless things you've done!", "Too chaotic? Check here!", "Back to the title screen."};
        /// <summary>
        /// Function ids are what Update acts on: 2 opens the statistics submenu, and every other id
        /// is turned into a return code through menureturn1.
        /// </summary>
        private int[] menufunctions_endless = new int[] {0, 1, 2, 3, 4, 5};
        private string[] menustrings1_menu = new string[] {"Return to menu", "Weapon Stats (Boki)", "Weapon Stats (Savant) ", "Other Stats", "Challenges", "Instructions"};
        private string[] menudesc1a_menu = new[]
        {
            "Return to the really fancy title screen.", "See how much you use each weapon combo.", "See how much you use each weapon combo.",
            "Play time, damage taken, and things like that.", "See how many useless things you've done!", "Too chaotic? Check here!"
        };
        /// <summary>
        /// Both weapon-stat rows share function 1, so either one returns the same code from Update.
        /// </summary>
        private int[] menufunctions_menu = new int[] {0, 1, 1, 2, 3, 4};
        private string[] menustrings1_mission = new string[] {"Return to game", "Retry", "Weapon Stats", "Other Stats", "Challenges", "Instructions", "Back to menu"};
        private string[] menudesc1a_mission = new[]
        {
            "Return to the chaos.", "Try the mission again.", "See how much you use each weapon combo.", "Play time, damage taken, and things like that.",
            "See how many useless things you've done!", "Too chaotic? Check here!", "Back to the title screen."
        };
        /// <summary>
        /// Function 6 is Retry, which exists only in the mission list and maps to return code 7.
        /// </summary>
        private int[] menufunctions_mission = new int[] {0, 6, 1, 2, 3, 4, 5};
        private string[] menustrings1;
        private string[] menudesc1a;
        private int[] menufunctions;

        /// <summary>
        /// While true, Update drives the Yes/No dialog and ignores normal menu input.
        /// </summary>
        public bool confirming = false;
        public int confirmindex;
        /// <summary>
        /// -1 until the player first moves in the dialog, 0 for No, 1 for Yes.
        /// </summary>
        public int confirmcursor;

        /// <summary>
        /// Binding-capture state: 0 is idle; a negative value means a binding row was picked and
        /// the code waits for Select to be released; a positive value is the 1-based binding row
        /// now waiting for a key or button.
        /// </summary>
        private float assigningkey = 0;
        /// <summary>
        /// Working copies of the player's keyboard and gamepad bindings, edited here.
        /// SaveControlConfig copies them back into Input.
        /// </summary>
        private Keys[] keynew;
        private Buttons[] X360keynew;
        private Keys[] shotnew;
        private Buttons[] X360shotnew;
        private Keys[] keynew2;
        private Buttons[] X360keynew2;
        /// <summary>
        /// Control scheme being edited: 0 is Precise, 1 is Simple. Only 0 versus non-zero is
        /// tested, and toggling uses 1 - controls.
        /// </summary>
        private short controls = 0;
        /// <summary>
        /// Option labels with two parallel description lines. Entries 0, 1 and 3 to 6 are rewritten
        /// by UpdateMenuStrings with the current values.
        /// </summary>
        private string[] menustrings2 = new string[] { "Effects:", "Background:", "HUD options", "Warning sound", "Score display", "Music Volume", "Sound Volume" };
        private string[] menudesc2a = new string[] { "", "", "Adjust the health/ammo display.", "When this is on, there is a sound and visual", "Settings for the combo meter and score numbers.", "Higher numbers annoy your neighbors more!", "Higher numbers mean louder explosions!"};
        private string[] menudesc2b = new string[] { "", "", "", "effect when you are low on health.", "", "", "" };
        private static Color inactivecolor = new Color(140, 140, 160, 255);
        /// <summary>
        /// The first six rows of the controls column. Rows after these are key-binding rows, and
        /// the three topdesc arrays give the two description lines for these six rows.
        /// </summary>
        private string[] menustrings3top = new[] {"Control type", "Switch Menu", "Pickup Button", "Auto Pickup", "Autoswitch", "Dodge"};
        private string[] menustrings3topdesc = new[] {"", "", "", "", "", "When enabled, " + char.ConvertFromUtf32(17) + "+Jump makes Boki dodge."};
        private string[] menustrings3topdesc2 = new[] {"", "", "", "", "", ""};
        /// <summary>
        /// Controls column text. The first six entries are the setting rows and the other sixteen
        /// hold binding labels; menustrings4 holds the matching key or button names drawn in column
        /// 3.
        /// </summary>
        private string[] menustrings3 = new string[22];
        private string[] menustrings4 = new string[22];
        /// <summary>
        /// HUD submenu rows. The first four get their current values appended by UpdateMenuStrings.
        /// </summary>
        private string[] menustringssub1 = {"Type", "Position X", "Position Y", "Size", "Defaults", "Exit"};
        /// <summary>
        /// Statistics lines in "label|value" form, built by CalculateOtherStats; it stays empty
        /// until the statistics page is first opened.
        /// </summary>
        private string[] menustringssub2 = { };
        /// <summary>
        /// Maps a main-list function id to the code Update returns. For example, function 3 returns
        /// 5 and function 6 (Retry) returns 7.
        /// </summary>
        private int[] menureturn1 = {1, 2, 0, 5, 6, 4, 7};
        /// <summary>
        /// Row counts used to wrap the cursor per column: entry 0 is set by InitInGame or
        /// InitInMenu, the options column has 7 rows, and the controls column wraps at 20 of its 22
        /// strings.
        /// </summary>
        private int[] menulength = {0, 7, 20};
        /// <summary>
        /// Horizontal offset of each column. The scroll target is the negated offset, so selecting
        /// column 2 slides everything 500 px left.
        /// </summary>
        private int[] targetscrollx = {0, 250, 500};
        /// <summary>
        /// Binding rows for Precise controls. A value below 100 indexes keynew and Input.keynames
        /// directly; 100 and above index shotnew and Input.shotnames after % 100. For example, 102
        /// is shot binding 2.
        /// </summary>
        private int[] controlindex = {0, 1, 2, 3, 4, 100, 101, 102, 103, 5, 6, 7, 8, 9};
        /// <summary>
        /// Vertical shift of the main list: -15 for the seven-row mission list, 12 on the title
        /// screen, 0 otherwise. Draw also checks for 0 to shift its first tile layer.
        /// </summary>
        private int menuyoffset;

        /// <summary>
        /// Set by the help and cheat entry points, which skip the normal menu.
        /// </summary>
        public bool exitimmediately;
        /// <summary>
        /// Set while the statistics page is active and cleared in the HUD submenu and the cheat
        /// menu.
        /// </summary>
        public bool nobottombar;

        /// <summary>
        /// Prepares the main list for a pause during play. It stores the player's keys so End can
        /// restore them, pauses all sounds, and picks the mission or endless arrays.
        /// </summary>
        public void InitInGame()
        {
            Main.player.input.SaveKeysBeforePause();
            Sound.PauseAll();
            exitimmediately = false;
            if (Main.gamemode == Main.GameMode.Mission && !Main.training)
            {
                // The mission arrays are cloned because rows 1 and 6 can be renamed below for this
                // pause only, and the clone keeps the shared templates unchanged for later pauses.
                menustrings1 = (string[]) menustrings1_mission.Clone();
                menudesc1a = (string[]) menudesc1a_mission.Clone();
                menufunctions = menufunctions_mission;
                if (Main.marathonmode)
                {
                    menustrings1[1] = "Retry Current Stage";
                    // In marathon mode the exit row becomes a saving exit only when the current
                    // mission number is above GetNextMission() and is not the mission already
                    // stored by LoadMarathonMissionNum().
                    if (Main.mission > Main.GetNextMission() && Main.mission != Main.LoadMarathonMissionNum())
                    {
                        menustrings1[6] = "Save & Exit";
                        menudesc1a[6] = "Exit Marathon Mode while saving your progress.";
                    }
                }
                else if (Main.mission == -1)
                {
                    menustrings1[6] = "Back to Editor";
                    menudesc1a[6] = "Return to the mission editor.";
                }
                // Lifts the seven-row mission list so it fits above the same area the six-row
                // lists use.
                menuyoffset = -15;
            }
            else
            {
                // The endless arrays are used directly without cloning because nothing here
                // rewrites them.
                menustrings1 = menustrings1_endless;
                menudesc1a = menudesc1a_endless;
                menufunctions = menufunctions_endless;
                menuyoffset = 0;
            }
            // Keeps cursor wrapping in column 0 in step with the list now in use: 7 rows for
            // missions, 6 otherwise.
            menulength[0] = menustrings1.Length;
        }

        /// <summary>
        /// Selects the title-screen list. Its arrays are assigned directly because none of its rows
        /// are renamed.
        /// </summary>
        public void InitInMenu()
        {
            exitimmediately = false;
            menustrings1 = menustrings1_menu;
            menudesc1a = menudesc1a_menu;
            menufunctions = menufunctions_menu;
            menulength[0] = menustrings1.Length;
            menuyoffset = 12;
        }

        /// <summary>
        /// Full menu setup after InitInGame or InitInMenu. It resets the view to the main column,
        /// copies every binding array into the working copies, builds all strings and draws every
        /// row.
        /// </summary>
        public void Init(ContentManager Content, Font mfont, Input input, int startx, int starty)
        {
            // Runs first so that the new-achievement flags are current when the Challenges row
            // decides whether to show its marker.
            Main.achievements.CheckForNewAchievements();
            submenu = 0;
            cont = Content;
            whitepixel = Content.Load<Texture2D>("whitepixel");
            font = mfont;
            menux = startx;
            menuy = starty;
            // Sets both the scroll and its target to column 0, so the menu opens in place without
            // sliding.
            menuscroll = new Vector2(-targetscrollx[0], 0);
            menuscrolltarget = menuscroll;
            assigningkey = 0;
            // Each working array is sized from the matching Input array before CopyTo, which needs
            // the destination to be at least as long as the source.
            keynew = new Keys[input.keyarray.Length];
            X360keynew = new Buttons[input.X360keyarray.Length];
            shotnew = new Keys[input.shotarray.Length];
            X360shotnew = new Buttons[input.X360shotarray.Length];
            keynew2 = new Keys[input.keyarray2.Length];
            X360keynew2 = new Buttons[input.X360keyarray2.Length];
            controls = input.controlscheme;
            input.keyarray.CopyTo(keynew, 0);
            input.X360keyarray.CopyTo(X360keynew, 0);
            input.shotarray.CopyTo(shotnew, 0);
            input.X360shotarray.CopyTo(X360shotnew, 0);
            input.keyarray2.CopyTo(keynew2, 0);
            input.X360keyarray2.CopyTo(X360keynew2, 0);
            // Builds the binding labels from the fresh copies; it also calls UpdateMenuStrings.
            RedrawKeyLayout(input);
            menul = 200;
            menur = Main.screenwidth - 200;
            menut = 150;
            menub = Main.screenheight - 150;
            UpdateMenuStrings(input);
            DrawAllMenuStrings(input);
        }

        /// <summary>
        /// Opens the help screen directly from play. It runs InitInGame and the same binding and
        /// layout setup as Init, but draws no menu rows and hands control to help.Init. The submenu
        /// parameter hides the static field, so the menu's own submenu is left unchanged.
        /// </summary>
        public void InitHelpImmediate(Font mfont, Input input, Help help, int menunum, int submenu)
        {
            InitInGame();
            // Blocks input for 45 frames so the press that opened help is not also read by it.
            input.DisableInputForFrames(45);
            exitimmediately = true;
            menux = 0;
            menuy = 0;
            menuscroll = new Vector2(-targetscrollx[0], 0);
            menuscrolltarget = menuscroll;
            font = mfont;
            assigningkey = 0;
            keynew = new Keys[input.keyarray.Length];
            X360keynew = new Buttons[input.X360keyarray.Length];
            shotnew = new Keys[input.shotarray.Length];
            X360shotnew = new Buttons[input.X360shotarray.Length];
            keynew2 = new Keys[input.keyarray2.Length];
            X360keynew2 = new Buttons[input.X360keyarray2.Length];
            controls = input.controlscheme;
            input.keyarray.CopyTo(keynew, 0);
            input.X360keyarray.CopyTo(X360keynew, 0);
            input.shotarray.CopyTo(shotnew, 0);
            input.X360shotarray.CopyTo(X360shotnew, 0);
            input.keyarray2.CopyTo(keynew2, 0);
            input.X360keyarray2.CopyTo(X360keynew2, 0);
            RedrawKeyLayout(input);
            menul = 200;
            menur = Main.screenwidth - 200;
            menut = 150;
            menub = Main.screenheight - 150;
            UpdateMenuStrings(input);
            help.Init(font, input, menunum, submenu);
        }

        /// <summary>
        /// Redraws the whole current view. Every row is drawn dim under its own background id so it
        /// can later be erased on its own; then the column headings are drawn, and finally a
        /// highlighted copy of the cursor row.
        /// </summary>
        private void DrawAllMenuStrings(Input input)
        {
            // Uses the larger of the main-list length and the statistics count, because
            // DrawStringMenu draws statistics lines in submenu 2 for the same column-0 calls.
            for (int y = 0; y < Math.Max(menulength[0], menustringssub2.Length); y++)
            {
                DrawStringMenu(true, 0, y, inactivecolor);
            }
            // The extra index past the option count only erases that id, since DrawStringMenu
            // draws nothing past the end of either list.
            for (int i = 0; i < menustrings2.Count() + 1; i++)
            {
                DrawStringMenu(true, 1, i, inactivecolor);
            }
            // Rebuilds the binding text so both controls columns are drawn from the current
            // working copies.
            RedrawKeyLayout(input);
            for (int y = 0; y < menustrings3.Count(); y++)
            {
                DrawStringMenu(true, 2, y, inactivecolor);
                DrawStringMenu(true, 3, y, inactivecolor);
            }
            // All headings share id 500, so one erase clears them before they are redrawn for the
            // current submenu.
            font.EraseStrings(1, 500, AppearEffect.StretchVertical);
            if (submenu == 0)
            {
                font.UseAltFont(1);
                font.DrawStringCenter(1, 500, "- menu -",
                    new Vector2(menul, menut - 128), Color.White, 32, 32,
                    AppearEffect.StretchVertical, 0.0f, FontEffect.None);
                font.UseAltFont(1);
                font.DrawStringCenter(1, 500, "- options -",
                    new Vector2(menul + targetscrollx[1], menut - 128), Color.White, 32, 32,
                    AppearEffect.StretchVertical, 0.0f, FontEffect.None);
                font.UseAltFont(1);
                font.DrawStringCenter(1, 500, "- controls -",
                    new Vector2(menul + targetscrollx[2], menut - 128), Color.White, 32, 32,
                    AppearEffect.StretchVertical, 0.0f, FontEffect.None);
                // The buttons heading sits at menut + 57, in the gap DrawStringMenu leaves between
                // the six setting rows and the first binding row.
                font.UseAltFont(1);
                font.DrawStringCenter(1, 500, "- buttons -",
                    new Vector2(menul + targetscrollx[2], menut + 57), Color.White, 28, 28,
                    AppearEffect.StretchVertical, 0.0f, FontEffect.None);
            }
            if (submenu == 1)
            {
                font.UseAltFont(1);
                font.DrawStringCenter(1, 500, "- hud -", new Vector2(menul + targetscrollx[1], menut - 128), Color.White, 32, 32,
                    AppearEffect.StretchVertical, 0.0f, FontEffect.None);
            }
            // The highlight uses id 0, and each draw erases that id first, so only one highlighted
            // row exists at a time.
            DrawStringMenu(false, menux, menuy, Color.White, FontEffect.Flame);
        }

        /// <summary>
        /// Draws a row with the usual outlined style.
        /// </summary>
        private void DrawStringMenu(bool usebgid, int x, int y, Color color)
        {
            DrawStringMenu(usebgid, x, y, color, FontEffect.Outline);
        }

        /// <summary>
        /// Draws one row of column x at row y in the current submenu. With usebgid the row gets id
        /// 3 + x*100 + y (for example, column 2 row 7 gets 210) so it can be replaced alone;
        /// without it, id 0 is the single shared highlight slot.
        /// </summary>
        private void DrawStringMenu(bool usebgid, int x, int y, Color color, FontEffect middleeffect)
        {
            // Controls rows that have no effect under Precise controls are darkened halfway toward
            // black.
            if (x == 2 && IsControlOptionDisabled(y)) color = Color.Lerp(color, Color.Black, 0.5f);
            int bgid = 0;
            if (usebgid) bgid = 3 + x * 100 + y;
            font.EraseStrings(1, bgid, AppearEffect.StretchVertical);
            string prfx = "";
            string sffx = "";
            if (middleeffect == FontEffect.Flame)
            {
                // Arrow markers go only on the highlighted row, and only when that row is changed
                // with left/right: the volume rows (cursor on options row 5 or 6) or HUD rows 0 to
                // 3. The submenu 0 part tests the cursor fields, not x and y.
                if (submenu == 0 && menux == 1 && menuy > 4 || submenu == 1 && y < 4)
                {
                    prfx = font.L() + " ";
                    sffx = " " + font.R();
                }
            }
            if (submenu == 0)
            {
                if (x == 0 && y < menustrings1.Length)
                {
                    // Main rows are 30 px apart. For example, row 2 with menut 150 and offset 0 is
                    // placed at y 120.
                    font.DrawStringCenter(1, bgid, prfx + menustrings1[y] + sffx,
                        new Vector2(menul, menut + y * 30 - 90 + menuyoffset),
                        color, 32, 32,
                        AppearEffect.StretchVertical, 0.0f, middleeffect);
                    // Only on the dim copy of the Challenges row, a marker is drawn when any
                    // newachievement flag is set. It is right-aligned 5 px left of the centred
                    // label, using half the label width at size 32.
                    if (menufunctions[y] == 3)
                    {
                        if (usebgid)
                        {
                            bool newachieve = false;
                            for (int i = 0; i < Main.achievements.newachievement.Length; i++)
                            {
                                if (Main.achievements.newachievement[i]) newachieve = true;
                            }
                            if (newachieve)
                            {
                                int halfwidth = Font.GetStringWidth(menustrings1[y], 32) / 2;
                                font.UseAltFont(1);
                                font.DrawStringRight(1, bgid, char.ConvertFromUtf32(29), new Vector2(menul - halfwidth - 5, (menut + y * 30 - 89 + menuyoffset)),
                                Color.Yellow, 30, 30, AppearEffect.StretchHorizontal, 0.0f, FontEffect.None);
                                font.UseAltFont(0);
                            }
                        }
                    }
                }
                else if (x == 1 && y < menustrings2.Length)
                {
                    font.DrawStringCenter(1, bgid, prfx + menustrings2[y] + sffx,
                        new Vector2(menul + targetscrollx[1], menut + y * 25 - 85), color, 26, 26,
                        AppearEffect.StretchVertical, 0.0f, middleeffect);
                }
                else if (x == 2 && y < menustrings3.Count())
                {
                    // The six setting rows are centred in the column and start 100 px above menut
                    // + y*25.
                    if (y < menustrings3top.Length)
                    {
                        font.DrawStringCenter(1, bgid, prfx + menustrings3[y] + sffx,
                            new Vector2(menul + targetscrollx[2], menut + y * 25 - 100),
                            color, 26, 26,
                            AppearEffect.StretchVertical, 0.0f, middleeffect);
                    }
                    else
                    {
                        // Binding labels are left-aligned 80 px left of the column centre and
                        // start 60 px above menut + y*25. This leaves a 65 px step between row 5
                        // (y 175) and row 6 (y 240) when menut is 150.
                        font.DrawString(1, bgid, prfx + menustrings3[y] + sffx, new Vector2(menul + targetscrollx[2] - 80, menut + y * 25 - 60),
                            color, 26, 26,
                            AppearEffect.StretchVertical, 0.0f, middleeffect);
                    }
                }
                else if (x == 3 && y < menustrings4.Length && y >= menustrings3top.Length)
                {
                    font.DrawString(1, bgid, prfx + menustrings4[y] + sffx,
                        new Vector2(menul + targetscrollx[2] + 50, menut + y * 25 - 60), color, 26, 26,
                        AppearEffect.StretchVertical, 0.0f, middleeffect);
                }
            }
            else if (submenu == 1)
            {
                // HUD submenu rows are 30 px apart in the options column position.
                if (x == 1 &&y < menustringssub1.Count())
                {
                    font.DrawStringCenter(1, bgid, prfx + menustringssub1[y] + sffx,
                        new Vector2(menul + targetscrollx[1], menut + y * 30 - 70), color, 26, 26,
                        AppearEffect.StretchVertical, 0.0f, middleeffect);
                }
            }
            else if (submenu == 2)
            {
                int yoffset = 0;
                if (y < menustringssub2.Length)
                {
                        string descname = menustringssub2[y];
                        string descval = "";
                        // Splits the line at its last '|' by moving characters from the end of the
                        // label to the front of the value until the value starts with '|'. For
                        // example, "Deaths|12" gives the label "Deaths" and the value "12". A line
                        // with no '|' ends with an empty label and the whole text as the value.
                        while (descname.Length > 0 && (descval.Length == 0 || descval[0] != '|'))
                        {
                            descval = descname[descname.Length - 1] + descval;
                            descname = descname.Remove(descname.Length - 1);
                        }
                        if (descval.Length > 0 && descval[0] == '|') descval = descval.Remove(0, 1);
                        // Lines without a label are drawn as centred headings, and empty lines
                        // become blank rows. A leading '#' is removed and keeps the normal font
                        // instead of the alternate one, as in "#- Normal -".
                        if (descname.Length == 0)
                        {
                            bool dontalt = false;
                            if (descval.Length > 0)
                            {
                                if (descval[0] == '#')
                                {
                                    descval = descval.Remove(0, 1);
                                    dontalt = true;
                                }
                            }
                            if (!dontalt) font.UseAltFont(1);
                            font.DrawStringCenter(1, bgid, prfx + descval + sffx, new Vector2(menul, menut + y * 24 - 110 + yoffset),
                                Color.White, 24, 24, AppearEffect.StretchVertical, 0.0f, FontEffect.Outline);
                        }
                        else
                        {
                            // Labels shrink one size step at a time until they fit within 200 px.
                            // They are right-aligned at menul, with the yellow value 16 px to the
                            // right of it.
                            int fontsize = 24;
                            while (Font.GetStringWidth(prfx + descname + sffx, fontsize) > 200) fontsize--;
                            font.DrawStringRight(1, bgid, prfx + descname + sffx, new Vector2(menul, menut + y * 24 - 110 + yoffset),
                                Color.White, fontsize, 24, AppearEffect.StretchVertical, 0.0f, FontEffect.None);
                            font.DrawString(1, bgid, prfx + descval + sffx, new Vector2(menul + 16, menut + y * 24 - 110 + yoffset),
                            Color.Yellow, 24, 24, AppearEffect.StretchVertical, 0.0f, FontEffect.None);
                        }
                }
            }
        }

        /// <summary>
        /// Rebuilds the label and description text from the current settings without drawing
        /// anything. It also sets the bottom description lines for the weapon column, HUD type and
        /// HUD submenu rows; Update overwrites those lines for the main columns right after calling
        /// it.
        /// </summary>
        private void UpdateMenuStrings(Input input)
        {
            // The control-type texts depend on the working scheme being edited, not on the scheme
            // Input is using.
            if (controls == 0)
            {
                menustrings3[0] = "Control Type: Precise";
                menustrings3topdesc[0] = "3 shoot buttons - one for each weapon.";
                menustrings3topdesc2[0] = "";
                menustrings3topdesc[4] = "This has no effect with Precise controls.";
                menustrings3topdesc[1] = "This has no effect with Precise controls.";
                menustrings3topdesc2[1] = "";
            }
            else
            {
                menustrings3[0] = "Control Type: Simple";
                menustrings3topdesc[0] = "One button to shoot, and two buttons to";
                menustrings3topdesc2[0] = "switch between your 3 weapons.";
                menustrings3topdesc[4] = "If on, any new weapon is immediately equipped.";
                // Under Simple controls the Switch Menu description depends on the weapon menu
                // setting.
                if (input.weaponswitchmenu == 1)
                {
                    menustrings3topdesc[1] = "The \"Switch Weapon\" buttons bring up a detailed";
                    menustrings3topdesc2[1] = "menu which freezes the action.";
                }
                else
                {
                    menustrings3topdesc[1] = "The \"Switch Weapon\" buttons work immediately.";
                    menustrings3topdesc2[1] = "Push it while paused for the weapon menu.";
                }
            }
            // Three graphics modes: Shiny, Simple, and anything else shown as Ugly.
            if (Main.GetGraphicMode() == Main.GraphicMode.Shiny)
            {
                menustrings2[0] = "Effects: Shiny";
                menudesc2a[0] = "Full graphics effects. Be careful if you're";
                menudesc2b[0] = "sensitive to moving lights or patterns.";
            }
            else if (Main.GetGraphicMode() == Main.GraphicMode.Simple)
            {
                menustrings2[0] = "Effects: Simple";
                menudesc2a[0] = "The default option. Most background";
                menudesc2b[0] = "animations are lessened or disabled.";
            }
            else
            {
                menustrings2[0] = "Effects: Ugly";
                menudesc2a[0] = "Turns off almost all stage animations.";
                menudesc2b[0] = "Use this if you have trouble seeing.";
            }
            if (Main.contrastmode == Main.ContrastMode.High)
            {
                menustrings2[1] = "Background: Bright";
                menudesc2a[1] = "Max intensity backgrounds. Looks the";
                menudesc2b[1] = "coolest but might be distracting.";
            }
            else if (Main.contrastmode == Main.ContrastMode.Medium)
            {
                menustrings2[1] = "Background: Medium";
                menudesc2a[1] = "The normal setting. Backgrounds";
                menudesc2b[1] = "are flashy but not overly so.";
            }
            else
            {
                menustrings2[1] = "Background: Dark";
                menudesc2a[1] = "Raises the contrast to make terrain";
                menudesc2b[1] = "and bullets stand out more.";
            }
            // Each pickup description names the key currently bound to that action, through
            // Input.GetKeyName.
            if ((int)input.pickuptype == (int)Input.PickupType.Shoot)
            {
                menustrings3[2] = "Item Grab: Shoot";
                menustrings3topdesc[2] = "Press " + input.GetKeyName("Shoot") + " to pick up an item.";
                menustrings3topdesc2[2] = "The default option and the easiest.";
            }
            else if (input.pickuptype == Input.PickupType.DShoot)
            {
                menustrings3[2] = "Item Grab: " + char.ConvertFromUtf32(17) + "Shoot";
                menustrings3topdesc[2] = "Press down and " + input.GetKeyName("Shoot") + " to pick up an item.";
                menustrings3topdesc2[2] = "";
            }
            else if (input.pickuptype == Input.PickupType.Kick)
            {
                menustrings3[2] = "Item Grab: Kick";
                menustrings3topdesc[2] = "Press " + input.GetKeyName("Kick") + " to pick up an item.";
                menustrings3topdesc2[2] = "";
            }
            else if (input.pickuptype == Input.PickupType.Drop)
            {
                menustrings3[2] = "Item Grab: Drop";
                menustrings3topdesc[2] = "Press " + input.GetKeyName("Drop Weapon") + " to pick up an item.";
                menustrings3topdesc2[2] = "";
            }
            if ((int)input.pickupauto == (int)Input.PickupAuto.All)
            {
                menustrings3[3] = "Auto Grab: All";
                menustrings3topdesc[3] = "All items/weapons are automatically picked up.";
                menustrings3topdesc2[3] = "If weapon slots are full, use Item Grab button.";
            }
            else if (input.pickupauto == Input.PickupAuto.ItemsOnly)
            {
                menustrings3[3] = "Auto Grab: Only Items";
                menustrings3topdesc[3] = "All items are automatically picked up,";
                menustrings3topdesc2[3] = "but weapons need to be grabbed manually.";
            }
            else if (input.pickupauto == Input.PickupAuto.None)
            {
                menustrings3[3] = "Auto Grab: None";
                menustrings3topdesc[3] = "Everything must be picked up manually";
                menustrings3topdesc2[3] = "using the Item Grab button setting.";
            }
            // The dodge row text is rebuilt on every call from the live Input flag.
            menustrings3[5] = "Command Dodge: " + (input.commanddodge ? "On" : "Off");

            // Volumes are stored as 0 to 1 and shown as rounded percentages, so 0.7 reads "Music:
            // 70%".
            menustrings2[5] = "Music: " + Math.Round(Sound.musicvolume * 100) + "%";
            menustrings2[6] = "Sound: " + Math.Round(Sound.soundvolume * 100) + "%";
            // The HP warning setting has three values: 0 Off, 1 On, and anything else Audio Only.
            if (Main.warningsound == 0)
            {
                menustrings2[3] = "HP Warning: Off";
            }
            else if (Main.warningsound == 1)
            {
                menustrings2[3] = "HP Warning: On";
            }
            else
            {
                menustrings2[3] = "   HP Warning: Audio Only";
            }
            if (Scoring.scoringmode == 0)
            {
                menustrings2[4] = "Score: Simple";
                menudesc2b[4] = "Default option, hides the complex stuff.";
            }
            else
            {
                menustrings2[4] = "Score: Detailed";
                menudesc2b[4] = "Displays the exact multiplier, plus additional info.";
            }

            string[] typename = {
                                    "Normal", "Minimum", "Inverse", "Inverse Minimum", "Simple Vertical", "Simple Horizontal"
                                };
            string[] typedesc =
            {
                "Shows all information, including controls and combo names. Recommended.", "Does not show the health bar, controls, remaining air, or combo names.",
                "Shows all information, including controls and combo names. Health and ammo are switched.",
                "Does not show the health bar, controls, remaining air, or combo names. Is horizontal.",
                "Bare minimum; does not show controls, weapon details, or combo names.", "Bare minimum; does not show controls, weapon details, or combo names."
            };
            // typename and typedesc are indexed by displaytype, so displaytype has to stay between
            // 0 and 5. The callers that change it wrap it by WeaponBar.numdisplaytypes.
            menustringssub1[0] = "Type: " + typename[Main.weaponbar.displaytype];
            // Positions are stored in steps of 10 and shown divided by 10, so an X of 30 reads
            // "Position X: 3".
            menustringssub1[1] = "Position X: " + Convert.ToString(Main.weaponbar.position.X / 10);
            menustringssub1[2] = "Position Y: " + Convert.ToString(Main.weaponbar.position.Y / 10);
            menustringssub1[3] = "Size: " + Convert.ToString(Main.weaponbar.scale) + "x";

            if (menux == -1)
            {
                Main.descstring1 = "Set your current weapon.";
                Main.descstring2 = "";
            }
            else if (menuy == 0)
            {
                // On row 0 of any column right of the main list, the HUD type description is
                // wrapped to 400 px at size 22, and the first two lines fill the two description
                // slots.
                if (menux > 0)
                {
                    List<string> a = Font.SplitString(typedesc[Main.weaponbar.displaytype], 400, 22);
                    Main.descstring1 = a[0];
                    if (a.Count() > 1)
                    {
                        Main.descstring2 = a[1];
                    }
                    else
                    {
                        Main.descstring2 = "";
                    }
                }
            }
            else if (submenu == 1)
            {
                // Rows 1 to 3 share one description; the Defaults and Exit rows have their own.
                switch (menuy)
                {
                    case 1:
                    case 2:
                    case 3:
                        Main.descstring1 = "Change the position of the HUD.";
                        break;
                    case 4:
                        Main.descstring1 = "Change everything back to normal.";
                        break;
                    case 5:
                        Main.descstring1 = "Back to options menu.";
                        break;
                }
                Main.descstring2 = "";
            }

            // These rows are refreshed last because RedrawKeyLayout overwrites all six setting
            // rows with plain labels before calling this method.
            if (input.weaponswitchmenu == 1)
            {
                menustrings3[1] = "Weapon Menu: On";
            }
            else
            {
                menustrings3[1] = "Weapon Menu: Off";
            }
            if (input.autoswitch == false)
            {
                menustrings3[4] = "Auto Switch: Off";
            }
            else
            {
                menustrings3[4] = "Auto Switch: On";
            }            
        }

        //finds the index of the menu option with the given function
        public int GetMenuIndex(int function)
        {
            // Linear search; a missing function gives 0, the first row. For example, function 2 is
            // row 3 in the mission list and row 2 in the endless list.
            int i = 0;
            while (i < menufunctions.Length && menufunctions[i] != function) i++;
            if (i == menufunctions.Length) return 0;
            return i;
        }

        /// <summary>
        /// Rebuilds the statistics lines from the current score, mission and kill totals. It is
        /// called each time the page is opened, so the numbers are a snapshot taken at that moment.
        /// </summary>
        private void CalculateOtherStats()
        {
            // Mission-section boss count: the kill counts of every enemy entry marked as a boss,
            // added up.
            int currbossesd = 0;
            for (int i = 0; i < EnemyInfo.dataenemies.Length; i++)
            {
                if (EnemyInfo.dataenemies[i].isBoss)
                {
                    currbossesd += (int) EnemyInfo.dataenemies[i].kills;
                }
            }
            // Each entry follows the "label|value" form that DrawStringMenu splits. Empty strings
            // give spacer rows and '#' headings keep the normal font. Several entries show only
            // "?" until their counter is non-zero.
            menustringssub2 = new string[]
            {
                "- Endless Mode -",
                "Times played|" + font.Format(Scoring.endlessplayed.ToString()),
                "Bosses defeated|" + font.Format((Main.weapongridboki.deltakills + Main.weapongridsavant.deltakills).ToString()),
                "#- Normal -",
                "High score - Boki|" + font.Format(Scoring.endlesshighscorenormalboki.ToString()),
                "High score - Savant|" + font.Format(Scoring.endlesshighscorenormalsavant.ToString()),
                "Highest wave|" + font.Format(Scoring.highestwavenormal.ToString()),
                "Total waves|" + font.Format(Scoring.totalwavesnormal.ToString()),
                "#- Pandemonium -",
                "High score - Boki|" + font.Format(Scoring.endlesshighscorerandomboki.ToString()),
                "High score - Savant|" + font.Format(Scoring.endlesshighscorerandomsavant.ToString()),
                "Highest wave|" + font.Format(Scoring.highestwaverandom.ToString()),
                "Total waves|" + font.Format(Scoring.totalwavesrandom.ToString()),
                "",
                "- Mission Mode -",
                "Missions played|" + font.Format(Scoring.missionsplayed.ToString()),
                "Levels beaten - Boki|" + Main.GetNumLevelsBeaten(0) + " / " + Main.GetNumLevels(),
                "Hard Mode - Boki|" + Main.GetNumLevelsBeatenHard(0) + " / " + Main.GetNumLevelsHard(0),
                " Levels beaten - Savant|" + Main.GetNumLevelsBeaten(1) + " / " + Main.GetNumLevels(),
                "Hard Mode - Savant|" + Main.GetNumLevelsBeatenHard(1) + " / " + Main.GetNumLevelsHard(1),
                "Levels perfected|" + Main.levelsperfected + " / " + Main.GetNumLevels(),
                "Combined Time - Boki|" + Main.levelstotaltimeboki.NumericTime(),
                "Combined Score - Boki|" + font.Format(Main.levelstotalscoreboki.ToString()),
                "Combined Time - Savant|" + Main.levelstotaltimesavant.NumericTime(),
                "Combined Score - Savant|" + font.Format(Main.levelstotalscoresavant.ToString()),
                "Custom levels|" + font.Format(Main.numcustomlevels.ToString()),
                "Bosses defeated|" + currbossesd,
                "",
                "- Miscellaneous -",
                "Times powered on|" + font.Format(Scoring.timesplayed.ToString()), 
                "Play time|" + Main.playtime.ToString(4),
                "Total kills - Boki|" + font.Format(Main.weapongridboki.totalkills.ToString()),
                "Total kills - Savant|" + font.Format(Main.weapongridsavant.totalkills.ToString()),
                "Total shots - Boki|" + font.Format(Main.weapongridboki.totalshots.ToString()),
                "Total shots - Savant|" + font.Format(Main.weapongridsavant.totalshots.ToString()),
                "Damage given|" + font.Format(Scoring.enemydamage.ToString()),
                "Damage taken|" + font.Format(Scoring.playerdamage.ToString()),
                "Deaths|" + font.Format(Scoring.deaths.ToString()),
                "Shots blocked|" + font.Format(Scoring.shotsblocked.ToString()),
                "Perfect guards|" + font.Format(Scoring.shotsperfectblocked.ToString()),
                "Best combo|" + font.Format(Scoring.maxcombo.ToString()),
                "Highest multiplier|x" + string.Format("{0:0.0}", Scoring.maxmultiplier),
                (Scoring.penguinskicked == 0 ? "?|: 0" : "Penguins kicked|" + font.Format(Scoring.penguinskicked.ToString())),
                (Scoring.inensitime.LessThan(new Timer()) ? "?" + "| 0" : "Time on top of Inensi|" + Scoring.inensitime.ToString(4)),
                (Scoring.vopilatime.LessThan(new Timer()) ? "?" + "| 0" : "Time on top of Vopila|" + Scoring.vopilatime.ToString(4)),
                (Scoring.virstime.LessThan(new Timer()) ? "?" + "| 0" : "Time riding Virs|" + Scoring.virstime.ToString(4)),
                (Scoring.dengrahxtime.LessThan(new Timer()) ? "?" + "| 0" : "Time riding Dengrahx|" + Scoring.dengrahxtime.ToString(4)),
                (Scoring.mostenemieshitbyhat == 0 ? "?" + "| 0" : "Most enemies damaged by 1 hat|" + font.Format(Scoring.mostenemieshitbyhat.ToString())),
                "Challenges|" + Main.achievements.TotalAchievements() + " / " + Main.achievements.NumAchievements(),
                "Sandwiches|" +
                font.Format((Main.weapongridboki.GetKills(new[] {8, 5, 6}) +
                             Main.weapongridsavant.GetKills(new[] {8, 5, 6})).ToString()),
                "Dragons|" + font.Format(Main.weapongridboki.GetUses(new[] {0, 2, 6}).ToString()),
                "",
                "Total explosions|" + font.Format(Scoring.totalexplosions.ToString())
            };
        }

        /// <summary>
        /// Rebuilds the controls column text from the working binding copies. It first puts back
        /// the six plain setting labels, then fills each binding row with an action name and the
        /// matching key or button name for the last controller used.
        /// </summary>
        private void RedrawKeyLayout(Input input)
        {
            int toplength = menustrings3top.Length;
            for (int i = 0; i < toplength; i++)
            {
                menustrings3[i] = menustrings3top[i];
            }
            // There are sixteen binding rows after the six settings. With Precise controls, rows
            // past the 14 controlindex entries are blanked; with Simple controls, rows past
            // keynames2 are blanked.
            for (int i = 0; i < menustrings3.Count() - toplength; i++)
            {
                if (controls == 0)
                {
                    if (i < controlindex.Count())
                    {
                        // For example, controlindex entry 5 is 100, so binding row 5 (string 11)
                        // shows shotnames[0] with shotnew[0].
                        if (controlindex[i] < 100)
                        {
                            menustrings3[i + toplength] = "" + Input.keynames[controlindex[i]];
                            // lastcontroller 0 shows keyboard keys; any other value shows gamepad
                            // button names.
                            if (input.lastcontroller == 0)
                            {
                                menustrings4[i + toplength] = "" + keynew[controlindex[i] % 100];
                            }
                            else
                            {
                                menustrings4[i + toplength] = "" + Input.ButtonToString(X360keynew[controlindex[i]]);
                            }
                        }
                        else
                        {
                            menustrings3[i + toplength] = "" + Input.shotnames[controlindex[i] % 100];
                            if (input.lastcontroller == 0)
                            {
                                menustrings4[i + toplength] = "" + shotnew[controlindex[i] % 100];
                            }
                            else
                            {
                                menustrings4[i + toplength] = "" + Input.ButtonToString(X360shotnew[controlindex[i] % 100]);
                            }
                        }
                    }
                    else
                    {
                        menustrings3[i + toplength] = "";
                        menustrings4[i + toplength] = "";
                    }
                }
                else
                {
                    if (i < Input.keynames2.Length)
                    {
                        menustrings3[i + toplength] = "" + Input.keynames2[i];
                        if (input.lastcontroller == 0)
                        {
                            menustrings4[i + toplength] = "" + keynew2[i % 100];
                        }
                        else
                        {
                            menustrings4[i + toplength] = "" + Input.ButtonToString(X360keynew2[i]);
                        }
                    }
                    else
                    {
                        menustrings3[i + toplength] = "";
                        menustrings4[i + toplength] = "";
                    }
                }
            }
            // Puts the value text back into the six setting rows that were reset to plain labels
            // above.
            UpdateMenuStrings(input);
        }

        /// <summary>
        /// Copies the scheme and all six working binding arrays into Input. It runs in End and
        /// whenever the cursor leaves the controls column to the left.
        /// </summary>
        public void SaveControlConfig(Input input)
        {
            input.controlscheme = controls;
            keynew.CopyTo(input.keyarray, 0);
            X360keynew.CopyTo(input.X360keyarray, 0);
            shotnew.CopyTo(input.shotarray, 0);
            X360shotnew.CopyTo(input.X360shotarray, 0);
            keynew2.CopyTo(input.keyarray2, 0);
            X360keynew2.CopyTo(input.X360keyarray2, 0);
        }

        /// <summary>
        /// Closes the menu: it saves the bindings, restores the keys stored by InitInGame, and
        /// erases all of text layer 1 plus the dialog strings with ids 0 to 2 on layer 2. The four
        /// description lines are also cleared so no menu text stays on screen.
        /// </summary>
        public void End(Input input)
        {
            SaveControlConfig(input);
            input.RestoreKeysAfterPause();
            font.EraseStrings(1, -1, AppearEffect.StretchVertical);
            font.EraseStrings(2, 0, AppearEffect.StretchVertical);
            font.EraseStrings(2, 1, AppearEffect.StretchVertical);
            font.EraseStrings(2, 2, AppearEffect.StretchVertical);
            Main.descstring1 = "";
            Main.descstring2 = "";
            Main.descstring1b = "";
            Main.descstring2b = "";
        }

        /// <summary>
        /// Called every frame. It returns 1 to close the menu, a menureturn1 code when a main-list
        /// action is chosen, and 0 otherwise. The work runs in this order: scrolling, cursor
        /// movement or binding capture, description text, action handling, and global shortcuts.
        /// </summary>
        public int Update(Input input, bool allowinput, AudioEngine newAudioEngine)
        {
            audioEngine = newAudioEngine;
            // Eases the scroll toward the target. For example, with a target of -250 it goes from
            // 0 to -25, then to -47.5, each frame moving a tenth of what remains.
            menuscroll.X += (menuscrolltarget.X - menuscroll.X) / 10;
            menuscroll.Y += (menuscrolltarget.Y - menuscroll.Y) / 10;
            if (menux < 0)
            {
                menuscrolltarget.X = -targetscrollx[0];
            }
            else
            {
                menuscrolltarget.X = -targetscrollx[menux];
            }
            if (submenu == 0)
            {
                // Only binding rows scroll the controls column vertically. For example, row 10
                // gives (10 - 1.5) * 25 = 212.5, so the target is -212.5; the value is capped at
                // 340.
                if (menux == 2 && menuy >= menustrings3top.Length)
                {
                    menuscrolltarget.Y = -MathHelper.Clamp((menuy - 1.5f) * 25, 0, 340);
                }
                else
                {
                    menuscrolltarget.Y = 0;
                }
            }
            else if (submenu == 1)
            {
                menuscrolltarget.Y = 0;
            }
            if (allowinput == true && confirming == false)
            {
                if (submenu == 0)
                {
                    if (assigningkey == 0)
                    {
                        int xp = menux;
                        int yp = menuy;
                        MenuInput(input);
                        // The weapon column shares row limits with the three weapon slots, so the
                        // row is clamped to 0 to 2 rather than wrapped.
                        menux = (int) MathHelper.Clamp(menux, -1, 2);
                        if (menux == -1)
                        {
                            // When the cursor first enters the weapon column it jumps to the
                            // weapon in use.
                            if (xp != -1) menuy = Main.player.currentweapon;
                            menuy = (int) MathHelper.Clamp(menuy, 0, 2);
                        }
                        else
                        {
                            // Wraps the row inside the column: -1 becomes the last row, and one
                            // past the end becomes 0.
                            if (menuy < 0) menuy += menulength[menux];
                            if (menuy >= menulength[menux]) menuy -= menulength[menux];
                        }
                        if (xp != menux || yp != menuy)
                        {
                            // The move sound plays for moves inside the weapon column or between
                            // normal columns. It is skipped when entering or leaving the weapon
                            // column, because MenuInput already played the pause or unpause sound
                            // for those.
                            if (xp >= 0 || menux < 0)
                            {
                                if (xp < 0 || menux >= 0) Sound.Play("menumove", 1);
                            }
                            DrawStringMenu(false, menux, menuy, Color.White, FontEffect.Flame);
                        }
                    }
                    else if (assigningkey < 0)
                    {
                        // Waits until Select is neither pushed nor held before listening, so the
                        // press that picked the row is not captured as the new key.
                        if (input.Select() != input.push && input.Select() != input.hold)
                        {
                            Sound.Play("menuselect", 1);
                            assigningkey = -assigningkey;
                        }
                    }
                    else
                    {
                        // Keyboard capture takes the first key in the pressed list.
                        if (input.lastcontroller == 0 && input.keystate.GetPressedKeys().Length > 0)
                        {
                            int errorindex = -1;
                            // Enter is rejected with an error sound, but the code below still ends
                            // capture, so pressing Enter cancels the assignment.
                            if (input.keystate.GetPressedKeys()[0] == Keys.Enter)
                            {
                                Sound.Play("error", 1);
                            }
                            else
                            {
                                Keys swapkey = Keys.A;
                                Sound.Play("menuselect", 1);
                                Keys oldkey;
                                if (controls == 0)
                                {
                                    // assigningkey is the 1-based binding row. Its controlindex
                                    // entry decides whether the movement keys or the shot keys are
                                    // edited.
                                    if (controlindex[(int)assigningkey - 1] < 100)
                                    {
                                        oldkey = keynew[controlindex[(int)assigningkey - 1]];
                                        keynew[controlindex[(int)assigningkey - 1]] = input.keystate.GetPressedKeys()[0];
                                        swapkey = keynew[controlindex[(int)assigningkey - 1]];
                                    }
                                    else
                                    {
                                        oldkey = shotnew[controlindex[(int)assigningkey - 1] % 100];
                                        shotnew[controlindex[(int)assigningkey - 1] % 100] = input.keystate.GetPressedKeys()[0];
                                        swapkey = shotnew[controlindex[(int)assigningkey - 1] % 100];
                                    }
                                }
                                else
                                {
                                    oldkey = keynew2[(int)assigningkey - 1];
                                    keynew2[(int)assigningkey - 1] = input.keystate.GetPressedKeys()[0];
                                }
                                // Keeps bindings unique by swapping: any other row already holding
                                // the new key gets the old key of the edited row. For example, if
                                // Jump is Z and Shoot is X, assigning X to Jump moves Z to Shoot.
                                // The scan walks indexes below keynew2.Length and skips the edited
                                // row.
                                if (controls == 0)
                                {
                                    for (int i = 0; i < keynew2.Length; i++)
                                    {
                                        if (i != (int)assigningkey - 1)
                                        {
                                            if (
                                                controlindex[i] < 100 && keynew[controlindex[i]] == swapkey
                                                )
                                            {
                                                errorindex = i;
                                                keynew[controlindex[i]] = oldkey;
                                            }
                                            if (
                                                controlindex[i] >= 100 && shotnew[controlindex[i] % 100] == swapkey
                                                )
                                            {
                                                errorindex = i;
                                                shotnew[controlindex[i] % 100] = oldkey;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < keynew2.Length; i++)
                                    {
                                        if (i != (int)assigningkey - 1)
                                        {
                                            if (keynew2[i] == keynew2[(int)assigningkey - 1])
                                            {
                                                errorindex = i;
                                                keynew2[i] = oldkey;
                                            }
                                        }
                                    }
                                }
                            }

                            // Rebuilds the text and redraws the edited row. The row index is
                            // assigningkey + 6 - 1, so assigningkey 3 is string 8. Any row that
                            // received the swapped key is redrawn too.
                            RedrawKeyLayout(input);
                            DrawStringMenu(true, 3, (int)assigningkey + menustrings3top.Length - 1, inactivecolor);
                            if (errorindex >= 0)
                            {
                                DrawStringMenu(true, 3, errorindex + menustrings3top.Length, inactivecolor);
                            }
                            DrawStringMenu(false, 2, menuy, Color.White, FontEffect.Flame);
                            // Input is blocked for 30 frames and Update returns at once, so the
                            // key just bound does not also move the cursor or act on the menu.
                            input.DisableInputForFrames(30);
                            assigningkey = 0;
                            return 0;
                        }
                        else if (input.lastcontroller == 1 && GetPressedButtons(input.padstate).Count > 0)
                        {
                            int errorindex = -1;
                            Buttons swapkey = (Buttons.A);
                            Sound.Play("menuselect", 1);
                            Buttons oldkey;
                            if (controls == 0)
                            {
                                if (controlindex[(int)assigningkey - 1] < 100)
                                {
                                    oldkey = X360keynew[controlindex[(int)assigningkey - 1]];
                                    X360keynew[controlindex[(int)assigningkey - 1]] = GetPressedButtons(input.padstate)[0];
                                    swapkey = X360keynew[controlindex[(int)assigningkey - 1]];
                                }
                                else
                                {
                                    oldkey = X360shotnew[controlindex[(int)assigningkey - 1] % 100];
                                    X360shotnew[controlindex[(int)assigningkey - 1] % 100] = GetPressedButtons(input.padstate)[0];
                                    swapkey = X360shotnew[controlindex[(int)assigningkey - 1] % 100];
                                }
                            }
                            else
                            {
                                oldkey = X360keynew2[(int)assigningkey - 1];
                                X360keynew2[(int)assigningkey - 1] = GetPressedButtons(input.padstate)[0];
                            }
                            if (controls == 0)
                            {
                                for (int i = 0; i < X360keynew2.Length; i++)
                                {
                                    if (i != (int)assigningkey - 1)
                                    {
                                        if (
                                            controlindex[i] < 100 && X360keynew[controlindex[i]] == swapkey
                                            )
                                        {
                                            errorindex = i;
                                            X360keynew[controlindex[i]] = oldkey;
                                        }
                                        if (
                                            controlindex[i] >= 100 && X360shotnew[controlindex[i] % 100] == swapkey
                                            )
                                        {
                                            errorindex = i;
                                            X360shotnew[controlindex[i] % 100] = oldkey;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                for (int i = 0; i < X360keynew2.Length; i++)
                                {
                                    if (i != (int)assigningkey - 1)
                                    {
                                        if (X360keynew2[i] == X360keynew2[(int)assigningkey - 1])
                                        {
                                            errorindex = i;
                                            X360keynew2[i] = oldkey;
                                        }
                                    }
                                }
                            }

                            RedrawKeyLayout(input);
                            DrawStringMenu(true, 3, (int)assigningkey + menustrings3top.Length - 1, inactivecolor);
                            if (errorindex >= 0)
                            {
                                DrawStringMenu(true, 3, errorindex + menustrings3top.Length, inactivecolor);
                            }
                            DrawStringMenu(false, 2, menuy, Color.White, FontEffect.Flame);
                            input.DisableInputForFrames(30);
                            assigningkey = 0;
                            return 0;
                        }
                    }
                }
                else if (submenu == 1)
                {
                    // In the HUD submenu the column is forced back to 1 after input, because left
                    // and right change values there instead of moving between columns.
                    int prevdisp = menuy;
                    MenuInput(input);
                    menux = 1;
                    if (menuy < 0)
                    {
                        menuy += menustringssub1.Count();
                    }
                    if (menuy >= menustringssub1.Count())
                    {
                        menuy -= menustringssub1.Count();
                    }
                    if (prevdisp != menuy)
                    {
                        Sound.Play("menumove", 1);
                        DrawStringMenu(false, menux, menuy, Color.White, FontEffect.Flame);
                    }
                }
                else if (submenu == 2)
                {
                    // Holding down or up scrolls the statistics page 5 px per frame, clamped
                    // between -maxyscroll and 0.
                    nobottombar = true;
                    MenuInput(input);       
                    if (input.Down() == input.hold)
                    {
                        menuscrolltarget.Y -= 5;
                    }
                    if (input.Up() == input.hold)
                    {
                        menuscrolltarget.Y += 5;
                    }
                    menuscrolltarget.Y = MathHelper.Clamp(menuscrolltarget.Y, -maxyscroll, 0);
                    menux = 0;
                }
            }

            textpositions.Clear();
            textalign.Clear();
            textstrings.Clear();
            textcolors.Clear();
            if (allowinput == true)
            {
                if (submenu == 0)
                {
                    UpdateMenuStrings(input);
                    // These loops pick the description for the cursor row of the active column;
                    // only the entry whose index equals menuy matches.
                    for (int i = 0; i < menustrings1.Count(); i++)
                    {
                        if (i == menuy && menux == 0)
                        {
                            Main.descstring1 = menudesc1a[i];
                            Main.descstring2 = "";
                        }
                    }
                    for (int i = 0; i < menustrings2.Count(); i++)
                    {
                        if (i == menuy && menux == 1)
                        {
                            Main.descstring1 = menudesc2a[i];
                            Main.descstring2 = menudesc2b[i];
                        }
                    }
                    for (int i = 0; i < menustrings3.Count(); i++)
                    {
                        if (i == menuy && menux == 2)
                        {
                            // Binding rows show a prompt naming the Select key, or, while a key is
                            // being captured, which action it will be assigned to.
                            if (i < menustrings3top.Length)
                            {
                                Main.descstring1 = menustrings3topdesc[i];
                                Main.descstring2 = menustrings3topdesc2[i];
                            }
                            else if (assigningkey == 0)
                            {
                                Main.descstring1 = "Key configuration.";
                                Main.descstring2 = "Press " + (input.GetKeyName("Select", true)) + " to change.";
                            }
                            else
                            {
                                Main.descstring1 = "Press the key you want to assign " + menustrings3[i] + " to.";
                                Main.descstring2 = "";

                            }
                        }
                    }

                }
                else if (submenu == 1)
                {
                    UpdateMenuStrings(input);                    
                }
                else
                {
                    UpdateMenuStrings(input);
                    Main.descstring1 = "";
                    Main.descstring2 = "";
                }
            }

            bool redraw = false;
            if (confirming)
            {
                // The dialog cursor clamps to 0 and 1. From the starting -1, either Up or Down
                // lands on 0 (No) with no sound, so the first press always highlights No.
                int prevdisp = confirmcursor;
                if (input.Up() == input.push) confirmcursor -= 1;
                if (input.Down() == input.push) confirmcursor += 1;
                confirmcursor = (int)MathHelper.Clamp(confirmcursor, 0, 1);
                if (confirmcursor != prevdisp)
                {
                    if (prevdisp != -1) Sound.Play("menumove", 1);
                    font.EraseStrings(2, 1, AppearEffect.StretchVertical);
                    DrawConfirmOption(confirmcursor, 1, Color.White, FontEffect.Flame);
                }
                // Select confirms the highlighted choice; if nothing has been highlighted yet,
                // Confirm sees -1 and only closes the dialog. Back always counts as No.
                if (input.Select() == input.push) Confirm();
                if (input.Back() == input.push)
                {
                    confirmcursor = 0;
                    Confirm();
                }
            }
            else if (submenu == 0)
            {
                // In the weapon column, Select or either switch button closes the menu, keeping
                // the weapon chosen with up/down.
                if (input.Select() == input.push || input.SwitchL() == input.push || input.SwitchR() == input.push)
                {
                    if (menux == -1) return 1;
                }
                // The statistics entry is checked first: it opens submenu 2 in place instead of
                // returning a code.
                if (input.Select() == input.push && menux == 0 && (menufunctions[menuy] == 2))
                {
                    Sound.Play("menuselect", 1);
                    submenu = 2;
                    menuy = 0;
                    UpdateMenuStrings(input);
                    CalculateOtherStats();
                    DrawAllMenuStrings(input);
                }
                else if (input.Select() == input.push && menux == 0 && Cheats.active == false)
                {
                    Sound.Play("menuselect", 1);
                    return menureturn1[menufunctions[menuy]];
                }
                if (input.Select() == input.push && menux == 2 && menuy == 0)
                {
                    Sound.Play("menuselect", 1);
                    // Toggling the scheme changes which binding rows exist and which setting rows
                    // are darkened, so those rows are redrawn dim here.
                    controls = (short)(1 - controls);
                    RedrawKeyLayout(input);
                    DrawStringMenu(true, 2, 1, inactivecolor);
                    DrawStringMenu(true, 2, 4, inactivecolor);
                    for (int i = 5; i < 8; i++)
                    {
                        DrawStringMenu(true, 2, i + menustrings3top.Length, inactivecolor);
                    }
                    for (int i = 0; i < menustrings3.Count(); i++)
                    {
                        DrawStringMenu(true, 3, i + menustrings3top.Length, inactivecolor);
                    }
                    redraw = true;
                }
                // When the player switches between keyboard and gamepad, all key names are rebuilt
                // to match.
                if (input.changedcontroller == true)
                {
                    if (allowinput == true)
                    {
                        RedrawKeyLayout(input);
                        for (int i = 0; i < menustrings3.Count(); i++)
                        {
                            DrawStringMenu(true, 3, i, inactivecolor);
                        }
                    }
                }
                if (input.Select() == input.push && menux == 1 && menuy == 0)
                {
                    // Adding 2 modulo 3 steps the graphics mode backward through its three values:
                    // 0 to 2, 2 to 1, 1 to 0. Contrast and the HP warning cycle the same way.
                    byte a = (byte)Main.graphicmode;
                    a += 2;
                    a %= 3;
                    Main.graphicmode = (Main.GraphicMode)a;
                    redraw = true;
                    Sound.Play("menuselect", 1);
                }
                if (input.Select() == input.push && menux == 1 && menuy == 1)
                {
                    byte a = (byte)Main.contrastmode;
                    a += 2;
                    a %= 3;
                    Main.contrastmode = (Main.ContrastMode)a;
                    redraw = true;
                    Sound.Play("menuselect", 1);
                }
                if (input.Select() == input.push && menux == 2 && menuy == 1)
                {
                    input.weaponswitchmenu = (short)(1 - input.weaponswitchmenu);
                    redraw = true;
                    Sound.Play("menuselect", 1);
                }
                if (input.Select() == input.push && menux == 2 && menuy == 2)
                {
                    // Pickup type cycles forward through four values and auto-pickup through
                    // three.
                    input.pickuptype = (Input.PickupType)(((int) input.pickuptype + 1)%4);
                    redraw = true;
                    Sound.Play("menuselect", 1);
                }
                if (input.Select() == input.push && menux == 2 && menuy == 3)
                {
                    input.pickupauto = (Input.PickupAuto)(((int)input.pickupauto + 1) % 3);
                    redraw = true;
                    Sound.Play("menuselect", 1);
                }
                if (input.Select() == input.push && menux == 2 && menuy == 4)
                {
                    input.autoswitch = !input.autoswitch;
                    redraw = true;
                    Sound.Play("menuselect", 1);
                }
                if (input.Select() == input.push && menux == 2 && menuy == 5)
                {
                    input.commanddodge = !input.commanddodge;
                    redraw = true;
                    Sound.Play("menuselect", 1);
                }
                if (input.Select() == input.push && menux == 1 && menuy == 3)
                {
                    Sound.Play("menuselect", 1);
                    Main.warningsound = (byte)((Main.warningsound + 2) % 3);
                    redraw = true;
                }
                if (input.Select() == input.push && menux == 1 && menuy == 4)
                {
                    Sound.Play("menuselect", 1);
                    Scoring.scoringmode = (byte)((Scoring.scoringmode + 1) % 2);
                    redraw = true;
                }
                // Options row 2 opens the HUD submenu with its cursor on the type row.
                if (input.Select() == input.push && menux == 1 && menuy == 2)
                {
                    Sound.Play("menuselect", 1);
                    submenu = 1;
                    menuy = 0;
                    UpdateMenuStrings(input);
                    DrawAllMenuStrings(input);
                }
                // Back closes the menu, but not during key capture.
                if (input.Back() == input.push && assigningkey == 0) return 1;
            }
            else if (submenu == 1)
            {
                // Defaults resets the weapon bar through its Init and redraws every row with the
                // restored values.
                if (input.Select() == input.push && menuy == 4)
                {
                    Sound.Play("menumove", 1);
                    Main.weaponbar.Init();
                    UpdateMenuStrings(input);
                    DrawAllMenuStrings(input);
                }
                if (input.Select() == input.push && menuy == 0)
                {
                    Sound.Play("menumove", 1);
                    // Select steps the HUD type forward, skipping types 1 and 3. For example, 0
                    // goes to 2 and 2 goes to 4; past the last type it wraps to 0.
                    Main.weaponbar.displaytype++;
                    //Skip this display type if it looks graphically wrong
                    if (Main.weaponbar.displaytype == 1 || Main.weaponbar.displaytype == 3) Main.weaponbar.displaytype++;
                    Main.weaponbar.displaytype %= WeaponBar.numdisplaytypes;
                    Main.achievements.Add("hud", 1);
                    redraw = true;
                }
                // Leaving the HUD submenu puts the cursor back on the HUD options row. Input is
                // blocked for two frames so the same press is not read again.
                if (input.Select() == input.push && menuy == 5 || input.Back() == input.push)
                {
                    Sound.Play("menuselect", 1);
                    submenu = 0;
                    menuy = 2;
                    DrawAllMenuStrings(input);
                    input.DisableInputForFrames(2);
                }
                nobottombar = false;
            }
            else
            {
                if (input.Select() == input.push || input.Back() == input.push)
                {
                    Sound.Play("menuselect", 1);
                    submenu = 0;
                    // Leaving the statistics page puts the cursor back on whichever main row has
                    // function 2.
                    menuy = GetMenuIndex(2);
                    DrawAllMenuStrings(input);
                    redraw = false;
                    input.DisableInputForFrames(2);
                }
            }
            // A changed setting replaces the row's dim copy and then its highlight so both show
            // the new text.
            if (redraw)
            {
                UpdateMenuStrings(input);
                DrawStringMenu(true, menux, menuy, inactivecolor);
                DrawStringMenu(false, menux, menuy, Color.White, FontEffect.Flame);
            }

            if (input.Select() == input.push && menux == 2 && menuy >= menustrings3top.Length)
            {
                // Starts capture in its waiting-for-release stage, storing the 1-based binding row
                // as a negative number. For example, cursor row 8 gives -3.
                assigningkey = -(menuy - menustrings3top.Length + 1);
                DrawStringMenu(false, 3, menuy, Color.White, FontEffect.Flame);
            }

            // Pause closes the menu from any view except the dialog.
            if (input.Pause() == input.push && confirming == false)
            {
                return 1;
            }
            // Screenshots are ignored in the controls column, so that key can be pressed there
            // without side effects.
            if (input.Screenshot() == input.push && menux < 2 && Cheats.active == false)
            {
                Main.takescreenshot = true;
                Sound.Play("camera", 1);
            }
            // Holding melee outside the controls column hides the menu while held.
            if (input.Melee() == input.hold && menux < 2)
            {
                Main.menuinvisible = true;
            }
            else
            {
                Main.menuinvisible = false;
            }
            return 0;
        }

        /// <summary>
        /// Applies directional input to the cursor, and on value rows turns left/right into
        /// changes. It also handles the switch-button shortcut into and out of the weapon column.
        /// </summary>
        private void MenuInput(Input input)
        {
            // The shortcut works only when the switch buttons act immediately, and never on the
            // title screen.
            if (input.weaponswitchmenu == 0)
            {
                if (menux == 0 && submenu == 0 && Main.gamemode != Main.GameMode.MainMenu)
                {
                    if (input.SwitchL() == input.push || input.SwitchR() == input.push)
                    {
                        menux = -1;
                        menuy = Main.player.currentweapon;
                        input.DisableInputForFrames(2);
                        Sound.Play("pause", 1f, 1f);
                    }
                }
                if (menux == -1)
                {
                    if (input.SwitchL() == input.push || input.SwitchR() == input.push)
                    {
                        // Pressing a switch button again in the weapon column equips the
                        // highlighted weapon and returns to the top of the main list.
                        Main.player.SwitchWeapon(menuy);
                        menux = 0;
                        menuy = 0;
                        input.DisableInputForFrames(2);
                        Sound.Play("unpause", 1f, 1f);
                    }
                }
            }

            // Value rows are the two volume rows and every HUD submenu row. There, a left/right
            // press leaves the row unchanged and is turned into an adjustment below.
            bool specialop = false;
            if (menux == 1 && submenu == 0)
            {
                if (menuy == 5 || menuy == 6)
                {
                    specialop = true;
                }
            }
            if (submenu == 1)
            {
                specialop = true;
            }
            if (menux < 0)
            {
                if (input.Down() == input.push)
                {
                    menuy++;
                }
                if (input.Up() == input.push)
                {
                    menuy--;
                }
                // Wraps through the three weapons, for example -1 becomes 2, and changes the
                // current weapon right away as the cursor moves.
                menuy = (menuy + 3) % 3;
                Main.player.currentweapon = menuy;
            }
            else
            {
                int changemenuy = 0;
                if (input.DownRepeat()) changemenuy = 1;
                // Up is applied after Down, so it wins when both repeat in the same frame.
                if (input.UpRepeat()) changemenuy = -1;
                menuy += changemenuy;
                // Skips darkened controls rows in the direction of travel.
                while (menux == 2 && IsControlOptionDisabled(menuy))
                {
                    menuy += changemenuy;
                }
            }
            // Columns stop at 2 on the right and 0 on the left; the weapon column is reached only
            // through the switch buttons.
            if (input.RightRepeat() && menux != 2 && menux >= 0)
            {
                menux++;
                if (specialop == false) menuy = 0;
            }
            if (input.LeftRepeat() && menux > 0)
            {
                menux--;
                if (specialop == false) menuy = 0;
                if (menux == 1)
                {
                    SaveControlConfig(input);
                }
            }
            // On a value row, the left/right press has moved menux to 0 or 2, so menux - 1 is the
            // step of -1 or +1, and menux is then put back to 1.
            if (specialop && menux != 1)
            {
                if (submenu == 0)
                {
                    if (menuy == 5)
                    {
                        float pval = Sound.musicvolume;
                        // Volume moves by 0.1, for example from 0.7 to 0.8, and is clamped to 0 to
                        // 1. It is then rounded to tenths so repeated float steps do not drift.
                        Sound.musicvolume = MathHelper.Clamp(Sound.musicvolume + (menux - 1) / 10f, 0, 1);
                        Sound.musicvolume = (int)Math.Round(Sound.musicvolume * 10f) / 10f;
                        // The new volume is applied to the Music category at once, scaled by the
                        // current song's multiplier and the fade level.
                        audioEngine.GetCategory("Music").SetVolume(Sound.musicvolume * Sound.musicvolumemult[Sound.currentsong] * Sound.musicvolumefade);
                        UpdateMenuStrings(input);
                        menux = 1;
                        if (pval != Sound.musicvolume)
                        {
                            DrawStringMenu(true, menux, menuy, inactivecolor);
                            DrawStringMenu(false, menux, menuy, Color.White, FontEffect.Flame);
                        }
                    }
                    else if (menuy == 6)
                    {
                        float pval = Sound.soundvolume;
                        Sound.soundvolume = MathHelper.Clamp(Sound.soundvolume + (menux - 1) / 10f, 0, 1);
                        Sound.soundvolume = (int)Math.Round(Sound.soundvolume * 10f) / 10f;
                        UpdateMenuStrings(input);
                        menux = 1;
                        if (pval != Sound.soundvolume)
                        {
                            // Plays a sample at the new sound volume, stopping the previous one
                            // first so quick changes do not pile up.
                            Sound.Stop("explode2");
                            DrawStringMenu(true, menux, menuy, inactivecolor);
                            DrawStringMenu(false, menux, menuy, Color.White, FontEffect.Flame);
                            Sound.Play("explode2", 0.7f);
                        }
                    }
                }
                else
                {
                    if (menuy < 4) Sound.Play("menumove", 1);
                    if (menuy == 0)
                    {
                        // Steps the HUD type by -1 or +1, skipping types 1 and 3 in the same
                        // direction, then wraps both ends by numdisplaytypes.
                        Main.weaponbar.displaytype += (menux - 1);
                        //Skip this display type if it looks graphically wrong
                        if (Main.weaponbar.displaytype == 1 || Main.weaponbar.displaytype == 3)
                            Main.weaponbar.displaytype += (menux - 1);
                        if (menux != 1) Main.achievements.Add("hud", 1);
                        //Make sure there is not an underflow
                        if (Main.weaponbar.displaytype < 0)
                            Main.weaponbar.displaytype += WeaponBar.numdisplaytypes;
                        if (Main.weaponbar.displaytype >= WeaponBar.numdisplaytypes)
                            Main.weaponbar.displaytype = 0;
                        UpdateMenuStrings(input);
                        menux = 1;
                        DrawStringMenu(true, 1, menuy, inactivecolor);
                        DrawStringMenu(false, 1, menuy, Color.White, FontEffect.Flame);
                    }
                    if (menuy == 1)
                    {
                        float pval = Main.weaponbar.position.X;
                        // Position moves by 10 per press within -50 to 100, shown as -5 to 10.
                        Main.weaponbar.position.X += (menux - 1) * 10;
                        Main.weaponbar.position.X = MathHelper.Clamp(Main.weaponbar.position.X, -50, 100);
                        UpdateMenuStrings(input);
                        menux = 1;
                        if (pval != Main.weaponbar.position.X)
                        {
                            DrawStringMenu(true, 1, menuy, inactivecolor);
                            DrawStringMenu(false, 1, menuy, Color.White, FontEffect.Flame);
                        }
                    }
                    if (menuy == 2)
                    {
                        float pval = Main.weaponbar.position.Y;
                        Main.weaponbar.position.Y += (menux - 1) * 10;
                        Main.weaponbar.position.Y = MathHelper.Clamp(Main.weaponbar.position.Y, -50, 100);
                        UpdateMenuStrings(input);
                        menux = 1;
                        if (pval != Main.weaponbar.position.Y)
                        {
                            DrawStringMenu(true, 1, menuy, inactivecolor);
                            DrawStringMenu(false, 1, menuy, Color.White, FontEffect.Flame);
                        }
                    }
                    if (menuy == 3)
                    {
                        float pval = Main.weaponbar.scale;
                        // Scale moves by 0.05, rounded to two decimals, within 0.7 to 1.5.
                        Main.weaponbar.scale += (menux - 1) / 20f;
                        Main.weaponbar.scale = (float)Math.Round(Main.weaponbar.scale, 2);
                        Main.weaponbar.scale = MathHelper.Clamp(Main.weaponbar.scale, 0.7f, 1.5f);
                        UpdateMenuStrings(input);
                        menux = 1;
                        if (pval != Main.weaponbar.scale)
                        {
                            DrawStringMenu(true, 1, menuy, inactivecolor);
                            DrawStringMenu(false, 1, menuy, Color.White, FontEffect.Flame);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the menu background and the text layers, ending the caller's sprite batch and
        /// leaving a new alpha-blended batch open. Two scrolling circuit layers go first, then a
        /// grid of tiles for each column, then font layer 1.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, GraphicsDevice device,
            GraphicsDeviceManager graphics, Texture2D circuitgraphic, Effect circuitEffect2,
            bool drawtext)
        {
            spriteBatch.End();

            // The circuit layers are drawn additively through the shader after the target is
            // cleared to black.
            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
            circuitEffect2.Begin();
            circuitEffect2.CurrentTechnique.Passes[0].Begin();
            device.Clear(ClearOptions.Target, Color.Black, 1.0f, 0);
            // The two circuit copies scroll at 1/1.5 and 1/2 of the menu scroll, wrapped to 800 by
            // 600, for a parallax effect. Their alpha cycles with menuanim at different rates; the
            // second copy is flipped vertically.
            spriteBatch.Draw(circuitgraphic, new Rectangle(0, 0, Main.screenwidth - 400, Main.screenheight - 300),
                new Rectangle((int)(-((menuscroll.X / 1.5) % 800)), (int)(-((menuscroll.Y / 1.5) % 600)),
                    Main.screenwidth - 400, Main.screenheight - 300), new Color(Main.player.color1target, (byte)((menuanim * 2) % 256)));
            spriteBatch.Draw(circuitgraphic, new Rectangle(0, 0, Main.screenwidth - 400, Main.screenheight - 300),
                new Rectangle((int)(-((menuscroll.X / 2) % 800)), (int)((menuscroll.Y / 2) % 600 + 100),
                    Main.screenwidth - 400, Main.screenheight - 300), new Color(Main.player.color2target, (byte)((menuanim * 1.5) % 256)),
                0.0f, Vector2.Zero, SpriteEffects.FlipVertically, 0);
            circuitEffect2.CurrentTechnique.Passes[0].End();
            circuitEffect2.End();

            spriteBatch.End();

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

            // A fixed seed gives each tile the same phase every frame, so tiles pulse smoothly
            // with menuanim instead of flickering.
            Random rand = new Random(0);
            Vector2 scroll = new Vector2(1.5f, 1.4f);
            for (int layer = 0; layer < 3; layer++)
            {
                int yoffset = 0;
                int xsize = 2;
                int ystartdist = -2;
                int yenddist = 1;
                // Each column gets its own tile layer. The extent and offset depend on which
                // screen is active, with later checks overriding earlier ones. While a weapon grid
                // is shown, only the first layer is drawn, wider.
                if (layer == 0 && menuyoffset == 0)
                {
                    ystartdist--;
                    yoffset += 20;
                }
                if (layer == 2)
                {
                    yenddist = 12;
                    yoffset -= 20;
                }
                if (Main.weapongridboki.active || Main.weapongridsavant.active)
                {
                    xsize = 3;
                    ystartdist = -4;
                    yenddist = 2;
                    if (layer > 0) continue;
                }
                if (submenu == 2)
                {
                    ystartdist = -3;
                    yenddist = 50;
                    yoffset -= 10;
                }
                if (Main.achievements.active)
                {
                    ystartdist = -3;
                    yenddist = 200;
                }
                if (Main.help.active)
                {
                    ystartdist = -3;
                    yenddist = 2;
                    yoffset = 5;
                }
                if (Cheats.active)
                {
                    ystartdist = -3;
                    yenddist = 30;
                }

                for (int y = ystartdist; y <= yenddist; y++)
                {
                    for (int x = -xsize; x <= xsize; x++)
                    {
                        // Rows alternate a half-tile horizontal offset. The +100 keeps negative
                        // rows positive before % 2; for example, row -1 gives 1. The last tile of
                        // offset rows is left out.
                        int xoffset = (y + 100) % 2;
                        Vector2 pos = new Vector2((x + xoffset / 2f) * 55 + menul + targetscrollx[layer] * scroll.X, y * 42 + menut + 10 + yoffset) +
                                      menuscroll * scroll;
                        // Tiles below y 350 are skipped.
                        if (pos.Y > 350) continue;
                        float jitter = (float)Math.Sin((rand.NextDouble() + menuanim / 300f) * MathHelper.Pi * 2) * 0.5f + 0.5f;
                        Color tempcolor;
                        if (Cheats.active)
                        {
                            tempcolor = new Color(180, 180, 180);
                        }
                        else if (Main.help.active)
                        {
                            tempcolor = new Color(50, 180, 180);
                        }
                        else if (Main.achievements.active)
                        {
                            tempcolor = new Color(20, 20, 180);
                        }
                        else if (Main.weapongridboki.active)
                        {
                            tempcolor = Color.Lerp(new Color(255, 255, 128), new Color(64, 128, 128), (y - ystartdist) / (float)(yenddist - ystartdist));
                        }
                        else if (Main.weapongridsavant.active)
                        {
                            tempcolor = Color.Lerp(new Color(128, 255, 128), new Color(128, 64, 128), (y - ystartdist) / (float)(yenddist - ystartdist));
                        }
                        else if (submenu == 2)
                        {
                            tempcolor = new Color(150, 80, 150);
                        }
                        else
                        {
                            if (layer == 0)
                            {
                                tempcolor = new Color(80, 150, 250);
                            }
                            else if (layer == 1)
                            {
                                tempcolor = new Color(130, 250, 130);
                            }
                            else
                            {
                                tempcolor = new Color(200, 200, 120);
                            }
                        }

                        // Tile brightness ranges from 50% to 100% of its color and alpha from 100
                        // to 200 as the jitter value moves from 0 to 1.
                        tempcolor = Color.Lerp(Color.Black, tempcolor, jitter / 2f + 0.5f);
                        tempcolor.A = (byte)(100 + 100 * jitter);

                        if (xoffset == 0 || x < xsize)
                        {
                            spriteBatch.Draw(Main.pauseborder, pos, new Rectangle(449, 449, 62, 62), tempcolor, 0, Vector2.One * 31, 1.0f,
                                SpriteEffects.None, 0);
                        }
                    }
                }
            }

            font.DrawAllStrings(1, 2);
            font.DrawAllStrings(1, 3);

            spriteBatch.End();

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
        }

        /// <summary>
        /// Shows the live weapon bar preview only while the HUD submenu is open from the title
        /// screen.
        /// </summary>
        public void DrawWeaponBar(SpriteBatch spriteBatch, Input input)
        {
            if (Main.gamemode == Main.GameMode.MainMenu && submenu == 1)
            {
                Main.weaponbar.Draw(spriteBatch, font, input, false);
            }
        }

        /// <summary>
        /// Collects the gamepad buttons that are down, in the fixed order of the list. Binding
        /// capture uses the first one, and only the twenty listed buttons can be detected.
        /// </summary>
        private List<Buttons> GetPressedButtons(GamePadState state)
        {
            List<Buttons> pressed = new List<Buttons>();
            Buttons[] buttonlist =
            {
                Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.LeftShoulder, Buttons.RightShoulder, Buttons.Start, Buttons.Back,
                Buttons.LeftTrigger, Buttons.RightTrigger, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadUp, Buttons.DPadRight, Buttons.LeftStick,
                Buttons.RightStick, Buttons.RightThumbstickDown, Buttons.RightThumbstickLeft, Buttons.RightThumbstickRight, Buttons.RightThumbstickUp
            };
            foreach (Buttons butt in buttonlist)
            {
                if (state.IsButtonDown(butt)) pressed.Add(butt);
            }
            return pressed;
        }

        /// <summary>
        /// Rows 1 and 4 of the controls column (Weapon Menu and Autoswitch) count as disabled under
        /// Precise controls. Callers apply this only to column 2.
        /// </summary>
        private bool IsControlOptionDisabled(int y)
        {
            if (y == 1 || y == 4)
            {
                if (controls == 0) return true;
            }
            return false;
        }

        /// <summary>
        /// Opens the Yes/No dialog on text layer 2. The prompt and the two dim options use id 0 and
        /// the highlight uses id 1. index picks what Confirm does: 0 quits, 1 retries.
        /// </summary>
        public void ConfirmScreen(int index, string str)
        {
            confirming = true;
            confirmindex = index;
            confirmcursor = -1;
            font.DrawStringCenter(2, 0, str, new Vector2(Main.screenwidth / 2, Main.screenheight / 2 - 25),
                new Color(255, 180, 180, 255), 32, 32, AppearEffect.StretchVertical, 2f, FontEffect.None);
            DrawConfirmOption(0, 0, new Color(100, 100, 180, 255), FontEffect.None);
            DrawConfirmOption(1, 0, new Color(100, 100, 180, 255), FontEffect.None);
        }

        public void DrawConfirmOption(int i, int textindex, Color color, FontEffect effect)
        {
            font.DrawStringCenter(2, textindex, i == 0 ? "No" : "Yes", new Vector2(Main.screenwidth / 2, Main.screenheight / 2 + 5 + i * 20),
                color, 28, 28, AppearEffect.StretchVertical, 2f, effect);
        }

        /// <summary>
        /// Acts on the dialog result. On Yes it either quits to the title or an ending, or restarts
        /// the mission, then unpauses. On every path it closes the dialog, erases its text and
        /// plays the select sound.
        /// </summary>
        public void Confirm()
        {
            if (confirmcursor == 1)
            {
                if (confirmindex == 0)
                {
                    font.EraseStrings(1, -1, AppearEffect.StretchVertical, 0.5f);
                    font.EraseStrings(0, -1, AppearEffect.None);
                    font.EraseStrings(1, -1, AppearEffect.None);
                    font.EraseStrings(2, -1, AppearEffect.None);
                    // Quitting endless play while recording appends a marker to the last replay
                    // entry and writes the entry back into the list.
                    if (Main.gamemode == Main.GameMode.Endless && Main.player.input.isReplay == false &&
                        Main.player.input.replaydata != null && Main.player.input.replaydata.Count() > 0)
                    {
                        Main.quit = true;
                        Main.pausepercent = 0;
                        Input.ReplayData replay1 = Main.player.input.replaydata[Main.player.input.replaydata.Count() - 1];
                        replay1.additionaldata += "QuitEndless";
                        Main.player.input.replaydata[Main.player.input.replaydata.Count() - 1] = replay1;
                    }
                    else
                    {
                        //save if in marathon
                        if (Main.marathonmode && Main.mission > 1 && Main.LoadMarathonMissionNum() != Main.mission)
                        {
                            if (Main.player.alive)
                            {
                                Main.marathondeaths++;
                            }
                            Main.SaveMarathonData();
                        }

                        // Quitting certain missions already beaten at least once, with saving
                        // allowed and outside marathon mode, leads to an ending instead of the
                        // title screen; the first of these also requires Boki.
                        if (Main.gamemode == Main.GameMode.Mission && Main.IsLevel(Main.mission,"*arikan") && Main.numtimesbeaten >= 1 &&
                            Cheats.AllowSave() && Main.player is Main.Boki && !Main.marathonmode)
                        {
                            Main.nextmode = Main.GameMode.Ending;
                            Training.endingtype = Training.EndingType.Arikan;
                        }
                        else if (Main.gamemode == Main.GameMode.Mission && Main.IsLevel(Main.mission,"*superrobots") && Main.numtimesbeaten >= 1 &&
                                 Cheats.AllowSave() && !Main.marathonmode)
                        {
                            Main.nextmode = Main.GameMode.Ending;
                            Training.endingtype = Training.EndingType.Robots;
                        }
                        else
                        {
                            Main.nextmode = Main.GameMode.MainMenu;
                            Main.pausetransition = true;
                        }
                    }
                }
                if (confirmindex == 1)
                {
                    // A retry counts as a marathon death, and in missions it counts toward
                    // numtimesdied when the player is alive at 20 HP or less.
                    if (Main.marathonmode)
                    {
                        Main.marathondied = true;
                        Main.marathondeaths++;
                    }
                    if (Main.gamemode == Main.GameMode.Mission && Main.player.hitpoints <= 20 && Main.player.alive)
                    {
                        Main.numtimesdied++;
                    }
                    Main.Refresh();
                    font.EraseStrings(0, -1, AppearEffect.None);
                    font.EraseStrings(1, -1, AppearEffect.None);
                    font.EraseStrings(2, -1, AppearEffect.None);
                    Main.pausetransition = true;
                }
                Main.paused = false;
            }
            confirming = false;
            font.EraseStrings(2, 0, AppearEffect.StretchVertical);
            font.EraseStrings(2, 1, AppearEffect.StretchVertical);
            Sound.Play("menuselect", 1);
        }

        /// <summary>
        /// Opens the cheat screen directly from play, using the same basic setup as
        /// InitHelpImmediate minus the binding copies, and hands off to Cheats.Init. The submenu
        /// parameter hides the static field.
        /// </summary>
        public void InitCheatMenu(Font mfont, Input input, int menunum, int submenu)
        {
            InitInGame();
            input.DisableInputForFrames(45);
            exitimmediately = true;
            menux = 0;
            menuy = 0;
            menuscroll = new Vector2(-targetscrollx[0], 0);
            menuscrolltarget = menuscroll;
            font = mfont;
            menul = 200;
            menur = Main.screenwidth - 200;
            menut = 150;
            menub = Main.screenheight - 150;
            UpdateMenuStrings(input);
            Cheats.Init(font, input, menunum,submenu);
            nobottombar = false;
        }
    }
}
