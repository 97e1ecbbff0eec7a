/*
 * Turns keyboard, gamepad and mouse state into per-frame action flags, records those flags as a
 * replay and plays them back, and collects typed text. Each Init call is one frame: it shifts
 * current slots into previous ones, polls the devices or applies the next replay record, and
 * updates timers, direction repeats and click durations. Queries such as Jump or LeftClick compare
 * current with previous state and return 0, push (1), hold (2) or pull (4), or 0 while
 * InputForbidden holds. SaveReplay and LoadReplay share one binary layout, and StartReplay applies
 * a loaded header and sets isReplay, which turns off the direct device reads in the queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using EventInput;

namespace kitty
{
    public class Input
    {
        /// <summary>
        /// push, hold and pull are distinct bits (1, 2, 4), so query results can be ORed together,
        /// as Select, Back and Grab do; a combined result such as hold | push = 3 equals none of
        /// the three, so a comparison with == push is false for it.
        /// </summary>
        public short push = 1;
        /// <summary>
        /// Set by StartReplay and cleared by BeginRecordingReplay; while true, Select, Back, Grab
        /// and the editor shortcuts skip the live keyboard and pad reads and use only the slots
        /// that came from records.
        /// </summary>
        public bool isReplay;
        public short hold = 2;
        public short pull = 4;
        public bool commanddodge = true;
        /// <summary>
        /// Current and previous device snapshots: Init copies each current state into its previous
        /// field before polling, so a button that is down now and was up before reads as push.
        /// </summary>
        public KeyboardState keystate = new KeyboardState();
        public KeyboardState prevkeystate = new KeyboardState();
        public GamePadState padstate = new GamePadState();
        public GamePadState prevpadstate = new GamePadState();
        public GamePadState padstate2 = new GamePadState();
        public GamePadState prevpadstate2 = new GamePadState();
        public MouseState mousestate = new MouseState();
        public MouseState prevmousestate = new MouseState();
        /// <summary>
        /// Left-stick threshold per axis: a stick value beyond ±0.25 on an axis presses that
        /// direction's slot, e.g. Y = -0.4 presses Down and Y = -0.2 presses nothing.
        /// </summary>
        public Vector2 deadzone = new Vector2(0.25f, 0.25f);
        /// <summary>
        /// 0 selects keyarray plus the four shot bindings, 1 selects keyarray2; GetInput picks its
        /// first or second index by this value, and Shot always returns 0 under scheme 1.
        /// </summary>
        public short controlscheme = 1;
        /// <summary>
        /// Restored from replay headers and "Pause" commands; a value of 0 makes DisplaysPauseMenu
        /// true whatever the pause menu position.
        /// </summary>
        public short weaponswitchmenu = 1;
        /// <summary>
        /// Scheme 0 bindings: entry i feeds keyspressed[i + 1], so keyarray[4] (Z) and
        /// X360keyarray[4] (LeftTrigger) both drive slot 5, which Jump reads through GetInput(4,
        /// 4).
        /// </summary>
        public Keys[] keyarray = new Keys[] { Keys.Up, Keys.Down, Keys.Left, Keys.Right, Keys.Z, Keys.V, Keys.Space, Keys.A, Keys.Escape, Keys.Home }; //u d l r z v space a esc home
        public Buttons[] X360keyarray = new Buttons[] { Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight, Buttons.LeftTrigger, Buttons.RightTrigger, Buttons.LeftShoulder, Buttons.Back, Buttons.Start, Buttons.RightStick }; //DU DD DL DR LT RT LB Back Start RS
        /// <summary>
        /// Scheme 0 only: shotarray[i] and X360shotarray[i] both feed shotkeyspressed[i], which
        /// Shot(i) reads.
        /// </summary>
        public Keys[] shotarray = new Keys[] { Keys.S, Keys.X, Keys.C, Keys.D };
        public Buttons[] X360shotarray = new Buttons[] { Buttons.X, Buttons.A, Buttons.B, Buttons.Y };
        /// <summary>
        /// Scheme 1 bindings under the same i to slot i + 1 rule: the 14 entries fill slots 1 to
        /// 14.
        /// </summary>
        public Keys[] keyarray2 = new Keys[] { Keys.Up, Keys.Down, Keys.Left, Keys.Right, Keys.Z, Keys.X, Keys.S, Keys.D, Keys.C, Keys.V, Keys.Space, Keys.A, Keys.Escape, Keys.Home }; //u d l r z x s d c v space a esc home
        public Buttons[] X360keyarray2 = new Buttons[] { Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight, Buttons.A, Buttons.X, Buttons.LeftTrigger, Buttons.RightTrigger, Buttons.B, Buttons.RightShoulder, Buttons.LeftShoulder, Buttons.Back, Buttons.Start, Buttons.RightStick }; //DU DD DL DR A X LT RT B RB LB Back Start RS
        /// <summary>
        /// Slot layout: slot 0 is not filled by UpdateButton, slots 1 to 14 hold bound buttons (1
        /// to 10 under scheme 0), and the last three (15, 16, 17) carry Select, Back and Grab for
        /// replay records.
        /// </summary>
        public bool[] keyspressed = new bool[18];
        public bool[] prevkeyspressed = new bool[18];
        public bool[] pausekeyspressed = new bool[18];
        public bool[] pauseprevkeyspressed = new bool[18];
        public bool[] shotkeyspressed = new bool[4];
        public bool[] prevshotkeyspressed = new bool[4];
        public bool[] pauseshotkeyspressed = new bool[4];
        public bool[] pauseprevshotkeyspressed = new bool[4];
        /// <summary>
        /// 0 after a keyboard press and 1 after a pad button or stick input; queries and GetKeyName
        /// use it to choose keyboard or pad paths.
        /// </summary>
        public int lastcontroller;
        public bool changedcontroller;
        /// <summary>
        /// Counts down once per Init; while above zero InputForbidden is true.
        /// DisableInputForFrames overwrites it rather than adding to it.
        /// </summary>
        public int inputdisabledframes;
        /// <summary>
        /// Indexed 0 up, 1 down, 2 left, 3 right, matching the repeat getters: frames counts
        /// consecutive held frames, percents builds up toward the next repeat, and activate is the
        /// pulse for this frame.
        /// </summary>
        public float[] helddirectionpercents = new float[4];
        public int[] helddirectionframes = new int[4];
        public bool[] helddirectionactivate = new bool[4];
        public PickupType pickuptype;
        public PickupAuto pickupauto;
        public bool autoswitch;
        /// <summary>
        /// Cursor movement over the last Init, new position minus old, e.g. moving from (100, 50)
        /// to (103, 48) gives (3, -2).
        /// </summary>
        public Vector2 mousemove = Vector2.Zero;
        /// <summary>
        /// True in the mission editor after mouse movement or a click, and false again after a
        /// keyboard direction push; outside the editor Init keeps it false.
        /// </summary>
        public bool mouseactive = false;
        public bool mouseactivelastframe = false;
        /// <summary>
        /// Frames each mouse button has read non-zero, counted in Init including the release frame;
        /// the Short and Long queries compare these with 10.
        /// </summary>
        public int rightclicktime;
        public int leftclicktime;
        /// <summary>
        /// Most recently pushed horizontal (-1 left, 1 right) and vertical (-1 up, 1 down)
        /// direction, reset to 0 when either key of the pair reads 0; Up, Down, Left and Right use
        /// it so the later of two opposing keys wins.
        /// </summary>
        public int lastdirectionx;
        public int lastdirectiony;
        public bool enteringstring;
        /// <summary>
        /// Text being typed; EnterString seeds it and UpdateStringEntering edits it one character
        /// at a time.
        /// </summary>
        public string str;
        /// <summary>
        /// Action names queued by OverrideKey; Init applies the direction names and then clears the
        /// list, and Select and Back look for "Select" and "Back" until that clear.
        /// </summary>
        private List<string> keyoverrides = new List<string>();
        /// <summary>
        /// Counts Init calls since the last reset and serves as the replay clock: recording stores
        /// it as startframe, and playback applies a record when the two match.
        /// </summary>
        public uint frame;
        /// <summary>
        /// A second countdown for InputForbidden, set to 3 when text entry starts or ends and
        /// decremented once per Init.
        /// </summary>
        public int noinputtime;
        /// <summary>
        /// Init calls since Select last read push during Init; IsMashing is true while it is below
        /// 20.
        /// </summary>
        public int timesinceselect = 0;
        /// <summary>
        /// Grows by 1/60 per Init and wraps at 1, so it cycles every 60 calls; starting entry or
        /// typing a character resets it to 0.
        /// </summary>
        public float cursorflash = 0;
        public bool clampmouse;
        /// <summary>
        /// Whether the last Init applied any override; while true, a direction push in the editor
        /// does not clear mouseactive.
        /// </summary>
        private bool keyoverridden = false;
        /// <summary>
        /// Set by DisableRightClick; RightClick returns 0 while it is set, and Init clears it once
        /// the physical right button is up.
        /// </summary>
        private bool norightclick;

        //capes/clothes features
        public static int[] savantshirtgraphics = new[] {0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 23, 28, 29, 13, 14, 15, 16, 17, 18, 19, 21, 22, 39, 40, 43, 61, 60, 59, 58, 24, 25, 26, 27, 30, 31, 32, 33, 34, 35, 36, 41 }; //constant for refreshing Savant clothes
        public bool bokicapecoloron = false; //is the custom coloring enabled
        public float bokicapecolor1 = 0, bokicapecolor2 = 0, bokicapecolor3 = 0; //three shades of color
        public float bokicapelightness1 = 1f;
        public float bokicapelightness2 = 1f;
        public float bokicapelightness3 = 1f;
        public int savantclothestype = 0; //the chosen clothes for Savant
        public float savantclothescolor = 0; //the color that that's added to the body of a clothes
        public bool savantclothesinvert = false; //should the 2nd and 3rd shades be inverted
        public SavantTrailColor savanttrailcolor = SavantTrailColor.White;
        /// <summary>
        /// Colors in SavantTrailColor order, so (int)savanttrailcolor indexes this table.
        /// </summary>
        public static Color[] SavantTrailColorColors = new Color[] { Color.White, Color.Red, Color.Yellow, new Color(0, 255, 0), Color.Cyan, Color.Blue, new Color(255, 0, 255), Color.Black };
        public enum SavantTrailColor
        {
            White,
            Red,
            Yellow,
            Green,
            Cyan,
            Blue,
            Violet,
            Rainbow
        }

        /// <summary>
        /// Display names in keyarray and X360keyarray order; GetKeyName finds a binding by
        /// searching for its name here, and ReplayData.ToString names slot i with entry i - 1.
        /// </summary>
        public static string[] keynames = new string[] { "Up", "Down", "Left", "Right", "Jump", "Kick", "Dodge", "Drop Weapon", "Pause", "Screenshot" };
        /// <summary>
        /// Display names in shotarray and X360shotarray order, searched by GetKeyName once a name
        /// is not found in keynames.
        /// </summary>
        public static string[] shotnames = new string[] { "Shoot 1", "Shoot 2", "Shoot 3", "Super Shot" };
        /// <summary>
        /// Display names in keyarray2 and X360keyarray2 order, used the same way under scheme 1.
        /// </summary>
        public static string[] keynames2 = new string[] { "Up", "Down", "Left", "Right", "Jump", "Shoot", "Switch L", "Switch R", "Super Shot", "Kick", "Dodge", "Drop Weapon", "Pause", "Screenshot" };
        /// <summary>
        /// When true, LeftClick reads the right mouse button and RightClick the left; being static,
        /// it applies to every Input object.
        /// </summary>
        public static bool mouseFlipped = false;

        /// <summary>
        /// Incremented on every Init call, including the nested calls made when several records
        /// share a start frame.
        /// </summary>
        public int accessesthisframe;
        /// <summary>
        /// Generator call log read from a replay file; StartReplay hands it to the new generator as
        /// expectedcalls.
        /// </summary>
        public List<string> calls;
        /// <summary>
        /// Index of the next record to apply during playback; LoadReplay sets it to 0 and
        /// BeginRecordingReplay to -1.
        /// </summary>
        public int nextreplaydata;
        public ReplayInitializationData replayinitializationdata;
        public List<ReplayData> replaydata;
        /// <summary>
        /// Outcome of LoadReplay; only None means the header, and the records if requested, were
        /// fully read and checked.
        /// </summary>
        public enum LoadReplayError
        {
            None,
            ReplayNotFound,
            VersionDifference,
            CustomLevelNotFound,
            FileCorrupted
        }

        public enum PickupAuto
        {
            All,
            ItemsOnly,
            None
        }

        public enum PickupType
        {
            Shoot,
            DShoot,
            Kick,
            Drop
        }

        /// <summary>
        /// How Init fills the slots: Normal polls the devices, SaveToReplay polls and appends a
        /// record whenever the slots change, and ReadFromReplay leaves the button slots alone so
        /// they come from records.
        /// </summary>
        public enum InputType
        {
            Normal,
            SaveToReplay,
            ReadFromReplay
        }

        /// <summary>
        /// One entry per frame on which recorded input changed; recording stores copies of the slot
        /// arrays, and playback installs a record's arrays as the live slot arrays at its
        /// startframe.
        /// </summary>
        public struct ReplayData
        {
            public uint startframe;
            /// <summary>
            /// Control scheme at record time; ToString uses it to choose between keynames and
            /// keynames2.
            /// </summary>
            public short controllertype;
            public bool[] keyspressed;
            public bool[] shotkeyspressed;
            /// <summary>
            /// Generator call count from GetNumCalls when the record was made; in playback it goes
            /// to SetMaxCalls once the record before it has been applied.
            /// </summary>
            public int numaccesses;
            /// <summary>
            /// Command text checked in playback for "QuitEndless" and for "Pause" followed by
            /// settings digits; recording stores an empty string.
            /// </summary>
            public string additionaldata;

            /// <summary>
            /// Builds "frame: name, name, " from the pressed slots, leaving out the last three
            /// (Select, Back, Grab); slot i is named by index i - 1 because slot = binding index +
            /// 1. Scheme 0 also lists pressed shots. Example: scheme 1 with slots 5 and 6 set at
            /// frame 40 gives "40: Jump, Shoot, ". Any other controllertype gives only the frame
            /// prefix.
            /// </summary>
            public override string ToString()
            {
                string s = startframe + ": ";
                if (controllertype == 1)
                {
                    for (int i = 0; i < keyspressed.Length - 3; i++)
                    {
                        if (keyspressed[i])
                        {
                            s += keynames2[i - 1] + ", ";
                        }
                    }
                }
                if (controllertype == 0)
                {
                    for (int i = 0; i < keyspressed.Length - 3; i++)
                    {
                        if (keyspressed[i])
                        {
                            s += keynames[i - 1] + ", ";
                        }
                    }
                    for (int j = 0; j < shotkeyspressed.Length; j++)
                    {
                        if (shotkeyspressed[j])
                        {
                            s += shotnames[j] + ", ";
                        }
                    }
                }

                return s;
            }
        }
        /// <summary>
        /// Replay header: seed, mode, settings, appearance and cheats captured when recording
        /// starts, plus names and level data set later. month, day, year, score and the time fields
        /// are only filled by LoadReplay; SaveReplay writes them from its own parameters and
        /// Scoring.score.
        /// </summary>
        public struct ReplayInitializationData
        {
            public int gamemode;
            public string filename;
            public string levelname;
            public string username;
            public int randseed;
            public bool difficulty;
            public bool[] cheats;
            public short month, day, year;
            public int score;
            /// <summary>
            /// LoadReplay fills minutes, seconds and frames in that order; a run saved as not
            /// beaten reads -1, -1 and 0.
            /// </summary>
            public short frames, seconds;
            public int minutes;
            public int startingwave;
            public int numstartingweapons;
            public int character;
            /// <summary>
            /// true for control scheme 1, false for scheme 0.
            /// </summary>
            public bool controltype;
            public bool autoswitch;
            public int pickuptype;
            public int pickupauto;
            public bool commanddodge;
            public short weaponswitch;
            public bool bokicapecoloron;
            public float bokicapecolor1;
            public float bokicapecolor2;
            public float bokicapecolor3;
            public float bokicapelightness1;
            public float bokicapelightness2;
            public float bokicapelightness3;
            public int savantclothestype;
            public float savantclothescolor;
            public bool savantclothesinvert;
            public int savanttrailcolor;
            public bool unlockedExtras;
            public int numtimesdied;
            public bool enemyrandomized;
            /// <summary>
            /// For custom levels, LoadReplay compares this with a name built from the level file's
            /// last write time; BeginRecordingReplay sets it to "".
            /// </summary>
            public string levelchecksum;
            public bool restarted;
            public bool continued;
            public string startcutscene;
            public string lastintro;
            /// <summary>
            /// Entries below 0 are dropped on save; bonusweaponlistsub[i] holds the sub-list for
            /// entry i and must be non-null for every kept entry.
            /// </summary>
            public int[] bonusweaponlist;
            public List<int>[] bonusweaponlistsub;
        }

        /// <summary>
        /// Subscribes to the character event so typed characters reach UpdateStringEntering; they
        /// change nothing unless enteringstring is set.
        /// </summary>
        public Input()
        {
            CharEnteredHandler eventCharEntered = UpdateStringEntering;
            EventInput.EventInput.CharEntered += eventCharEntered;
        }

        /// <summary>
        /// Updates only the screenshot slot (binding 9 under scheme 0, 13 under scheme 1) from a
        /// fresh poll, then puts keystate and padstate back so Init's own snapshots and edges are
        /// undisturbed. It still shifts that slot's previous value, as every UpdateButton call
        /// does.
        /// </summary>
        public void UpdateScreenshotButton()
        {
            KeyboardState prevkeystate2 = keystate;
            GamePadState prevpadstate2 = padstate;
            keystate = Keyboard.GetState();
            padstate = GamePad.GetState(PlayerIndex.One);
            if (controlscheme == 0)
            {
                UpdateButton(9, InputType.Normal);
            }
            else
            {
                UpdateButton(13, InputType.Normal);
            }
            keystate = prevkeystate2;
            padstate = prevpadstate2;
        }
        /// <summary>
        /// Fills slot i + 1 from binding i of the active scheme. If the key and the pad button are
        /// both down, the pad test runs last, so lastcontroller ends at 1.
        /// </summary>
        public void UpdateButton(int i, InputType type)
        {
            // Shifted even during playback, so slots set by records still produce push and pull
            // edges against the previous frame.
            prevkeyspressed[i + 1] = keyspressed[i + 1];
            if (type != InputType.ReadFromReplay)
            {
                keyspressed[i + 1] = false;
                if (controlscheme == 1)
                {
                    if (keystate.IsKeyDown(keyarray2[i]))
                    {
                        keyspressed[i + 1] = true;
                        lastcontroller = 0;
                    }
                    if (padstate.IsButtonDown(X360keyarray2[i]))
                    {
                        keyspressed[i + 1] = true;
                        lastcontroller = 1;
                    }
                }
                else
                {
                    if (keystate.IsKeyDown(keyarray[i]))
                    {
                        keyspressed[i + 1] = true;
                        lastcontroller = 0;
                    }
                    if (padstate.IsButtonDown(X360keyarray[i]))
                    {
                        keyspressed[i + 1] = true;
                        lastcontroller = 1;
                    }
                }
            }
        }
        /// <summary>
        /// Advances one frame: counters and Select timing first, then either the text-entry branch
        /// or the device poll, button slots, stick, shot keys, replay reading or recording and
        /// direction memory; then key overrides, held-direction repeats and click counters, a
        /// nested call for records sharing this frame, and finally frame++.
        /// </summary>
        public void Init(Game game, InputType type, Random2 rand)
        {
            accessesthisframe++;
            if (inputdisabledframes > 0)
            {
                inputdisabledframes--;
            }
            // Adds 1/60 and wraps, e.g. 0.99 + 0.0167 = 1.0067 becomes 0.0067.
            cursorflash += .016666668f;
            if (cursorflash >= 1)
            {
                cursorflash--;
            }
            // Select is read here from last frame's slots and device states, before this frame's
            // poll.
            if (Select() == push)
            {
                timesinceselect = 0;
            }
            else
            {
                timesinceselect++;
            }
            if (noinputtime > 0)
            {
                noinputtime--;
            }
            // Kept so changedcontroller can report whether this frame's polling switched between
            // keyboard and pad.
            int lastcontroller2 = lastcontroller;
            // While text is being typed, every action slot and repeat is zeroed each frame so game
            // keys do nothing; keystate and prevmousestate are not refreshed in this branch.
            if (enteringstring)
            {
                keyspressed = new bool[18];
                prevkeyspressed = new bool[18];
                shotkeyspressed = new bool[4];
                prevshotkeyspressed = new bool[4];
                mouseactivelastframe = mouseactive;
                mousestate = Mouse.GetState();
                helddirectionactivate = new bool[4];
                helddirectionframes = new int[4];
                helddirectionpercents = new float[4];
                // InputForbidden is true during text entry unless Main.exitinggame is set, so the
                // click and direction checks here return 0 and only mouse movement, measured
                // against the state from before entry began, can make the mouse active.
                if (Main.gamemode == Main.GameMode.Mission && Main.editmode)
                {
                    if (mousestate.X != prevmousestate.X || mousestate.Y != prevmousestate.Y)
                    {
                        mouseactive = true;
                    }
                    if ((LeftClick(game) == push))
                    {
                        mouseactive = true;
                    }
                    if ((RightClick(game) == push))
                    {
                        mouseactive = true;
                    }
                    if (((GetInput(0, 0) == push || GetInput(1, 1) == push || GetInput(2, 2) == push || GetInput(3, 3) == push) && !keyoverridden))
                    {
                        mouseactive = false;
                    }
                }
                else
                {
                    mouseactive = false;
                }
            }
            else
            {
                // The previous snapshots must be taken before polling: every push, hold and pull
                // result compares them with the new states.
                prevkeystate = keystate;
                prevpadstate = padstate;
                prevpadstate2 = padstate2;
                prevmousestate = mousestate;

                mouseactivelastframe = mouseactive;
                keystate = Keyboard.GetState();
                padstate = GamePad.GetState(PlayerIndex.One);
                // mousestate still holds last frame's state here, so this captures the old cursor
                // position; the subtraction after the poll turns it into the delta.
                mousemove = new Vector2((float)MouseX(), (float)MouseY());
                mousestate = Mouse.GetState();
                // Keeps the cursor inside the screen only while the game window is active, e.g. X
                // = -5 is moved to 0; the state is read again so the clamped position is used.
                if (clampmouse && game.IsActive)
                {
                    Point mousePos = new Point(MouseX(), MouseY());
                    if (MouseX() < 0)
                    {
                        mousePos.X = 0;
                    }
                    if (MouseX() > Main.screenwidth)
                    {
                        mousePos.X = Main.screenwidth;
                    }
                    if (MouseY() < 0)
                    {
                        mousePos.Y = 0;
                    }
                    if (MouseY() > Main.screenheight)
                    {
                        mousePos.Y = Main.screenheight;
                    }
                    Mouse.SetPosition(mousePos.X, mousePos.Y);
                    mousestate = Mouse.GetState();
                }
                mousemove = new Vector2((float)MouseX(), (float)MouseY()) - mousemove;
                // Tests the physical right button rather than RightClick, which returns 0 while
                // norightclick is set.
                if (norightclick && mousestate.RightButton == ButtonState.Released)
                {
                    norightclick = false;
                }
                // In the mission editor, moving the mouse or pushing a mouse button makes it
                // active, and pushing a direction key (unless an override was applied last Init)
                // hands control back to the keys; elsewhere Init sets it false.
                if (Main.gamemode == Main.GameMode.Mission && Main.editmode)
                {
                    if (mousestate.X != prevmousestate.X || mousestate.Y != prevmousestate.Y)
                    {
                        mouseactive = true;
                    }
                    if ((LeftClick(game) == push))
                    {
                        mouseactive = true;
                    }
                    if ((RightClick(game) == push))
                    {
                        mouseactive = true;
                    }
                    if (((GetInput(0, 0) == push || GetInput(1, 1) == push || GetInput(2, 2) == push || GetInput(3, 3) == push) && !keyoverridden))
                    {
                        mouseactive = false;
                    }
                }
                else
                {
                    mouseactive = false;
                }
                // Scheme 1 has 14 bindings and scheme 0 has 10, so slots 11 to 14 are not written
                // under scheme 0.
                if (controlscheme == 1)
                {
                    for (int i = 0; i < 14; i++)
                    {
                        UpdateButton(i, type);
                    }
                }
                else
                {
                    for (int i = 0; i < 10; i++)
                    {
                        UpdateButton(i, type);
                    }
                }
                // The left stick adds to the direction slots set above; it is skipped during a
                // mode change and during playback. Stick Y is positive upward, so a negative Y
                // presses Down (slot 2).
                if (padstate.IsConnected && Main.nextmode == Main.gamemode && type != InputType.ReadFromReplay)
                {
                    if (padstate.ThumbSticks.Left.Y < -deadzone.Y)
                    {
                        keyspressed[2] = true;
                        lastcontroller = 1;
                    }
                    if (padstate.ThumbSticks.Left.Y > deadzone.Y)
                    {
                        keyspressed[1] = true;
                        lastcontroller = 1;
                    }
                    if (padstate.ThumbSticks.Left.X < -deadzone.X)
                    {
                        keyspressed[3] = true;
                        lastcontroller = 1;
                    }
                    if (padstate.ThumbSticks.Left.X > deadzone.X)
                    {
                        keyspressed[4] = true;
                        lastcontroller = 1;
                    }
                }

                // Shot slots are filled only under scheme 0, with keyboard and pad bindings
                // sharing each slot.
                if (controlscheme == 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        prevshotkeyspressed[i] = shotkeyspressed[i];
                        if (type != InputType.ReadFromReplay)
                        {
                            shotkeyspressed[i] = false;
                            if (keystate.IsKeyDown(shotarray[i]) || padstate.IsButtonDown(X360shotarray[i]))
                            {
                                shotkeyspressed[i] = true;
                            }
                        }
                    }
                }

                // UpdateButton is not called for the last three slots, so their previous values
                // are shifted here.
                for (int i = 1; i <= 3; i++)
                {
                    prevkeyspressed[keyspressed.Length - i] = keyspressed[keyspressed.Length - i];
                }

                // Playback: the slots come from stored records instead of the devices.
                if (type == InputType.ReadFromReplay)
                {
                    // Clears any live state before the first record is applied.
                    if (frame == 0)
                    {
                        keyspressed = new bool[keyspressed.Length];
                        shotkeyspressed = new bool[shotkeyspressed.Length];
                    }
                    // A record applies on the frame equal to its startframe; between records the
                    // slots keep the last record's values, so a held key stays held.
                    if ((nextreplaydata < replaydata.Count()) && (frame == replaydata[nextreplaydata].startframe))
                    {
                        bool iscommand = false;
                        // Commands are found by substring, so one record can carry both; the
                        // recorded weapon is switched to only when it differs from the current
                        // one.
                        if (replaydata[nextreplaydata].additionaldata.Length > 0)
                        {
                            string s = replaydata[nextreplaydata].additionaldata;
                           
                            if (s.Contains("QuitEndless"))
                            {
                                Main.quit = true;
                            }
                            if (s.Contains("Pause"))
                            {
                                // The text after the "Pause" marker is read one digit per
                                // character: the scheme, autoswitch, the pickup type, the pickup
                                // auto setting, command dodge, the weapon switch menu, and then the
                                // weapon number.
                                int index = s.IndexOf("Pause") + "Pause".Length;
                                controlscheme = s[index] == '1' ? (short)1 : (short)0;
                                autoswitch = s[index + 1] == '1';
                                pickuptype = (PickupType)int.Parse(s[index + 2].ToString());
                                pickupauto = (PickupAuto)int.Parse(s[index + 3].ToString());
                                commanddodge = s[index + 4] == '1';
                                weaponswitchmenu = (short)int.Parse(s[index + 5].ToString());

                                int weapon = int.Parse(s[index + 6].ToString());
                                if (weapon != Main.player.currentweapon)
                                {
                                    Main.player.SwitchWeapon(weapon);
                                }
                            }
                        }
                        if (!iscommand)
                        {
                            // Installs the record's own arrays as the live slot arrays; the
                            // previous arrays were already shifted in this call, so edges against
                            // last frame still show.
                            keyspressed = replaydata[nextreplaydata].keyspressed;
                            shotkeyspressed = replaydata[nextreplaydata].shotkeyspressed;
                        }
                        nextreplaydata++;
                        // The generator is given the call count stored with the next record.
                        if (nextreplaydata < replaydata.Count())
                        {
                            rand.SetMaxCalls(replaydata[nextreplaydata].numaccesses);
                        }
                    }
                    // -1 once no records remain, which also covers an empty record list.
                    if (nextreplaydata >= replaydata.Count())
                    {
                        rand.SetMaxCalls(-1);
                    }
                }

                // Example: Right held and then Left pushed sets -1, so Right() returns 0 while
                // Left() works; when Left is released it reads pull for one frame, then 0, which
                // resets this to 0 and Right() works again. While input is forbidden GetInput
                // returns 0, so both values reset.
                if ((GetInput(2, 2) == 0) || (GetInput(3, 3) == 0))
                {
                    lastdirectionx = 0;
                }
                if (GetInput(2, 2) == push)
                {
                    lastdirectionx = -1;
                }
                if (GetInput(3, 3) == push)
                {
                    lastdirectionx = 1;
                }

                // The same rule vertically: -1 for Up and 1 for Down.
                if ((GetInput(0, 0) == 0) || (GetInput(1, 1) == 0))
                {
                    lastdirectiony = 0;
                }
                if (GetInput(0, 0) == push)
                {
                    lastdirectiony = -1;
                }
                if (GetInput(1, 1) == push)
                {
                    lastdirectiony = 1;
                }

                if (lastcontroller2 != lastcontroller)
                {
                    changedcontroller = true;
                }
                else
                {
                    changedcontroller = false;
                }

                // Recording: the Select, Back and Grab results go into the last three slots, since
                // in playback isReplay turns off the device reads and those queries rely on these
                // slots.
                if (type == InputType.SaveToReplay && replaydata != null)
                {
                    if (type == InputType.SaveToReplay)
                    {
                        if (Select() == hold || Select() == push)
                        {
                            keyspressed[keyspressed.Length - 3] = true;
                        }
                        if (Back() == hold || Back() == push)
                        {
                            keyspressed[keyspressed.Length - 2] = true;
                        }
                        if (Grab() == hold || Grab() == push)
                        {
                            keyspressed[keyspressed.Length - 1] = true;
                        }
                    }
                    // Compares the first 15 slots and the shot slots with the previous frame; on
                    // the first difference the index jumps past the end to stop the loop. The last
                    // three slots are left out here and covered by the edge test below.
                    bool equal = true;
                    for (int i = 0; i < keyspressed.Length - 3; i++)
                    {
                        if (keyspressed[i] != prevkeyspressed[i])
                        {
                            equal = false;
                            i = keyspressed.Length;
                        }
                    }
                    for (int i = 0; i < shotkeyspressed.Length; i++)
                    {
                        if (shotkeyspressed[i] != prevshotkeyspressed[i])
                        {
                            equal = false;
                            i = shotkeyspressed.Length;
                        }
                    }
                    // A push or pull of Select, Back, Grab or Pause also forces a record, e.g. on
                    // the frame Enter is released.
                    if (Select() == push || Select() == pull || Back() == push || Back() == pull || Grab() == push || Grab() == pull || Pause() == push || Pause() == pull)
                    {
                        equal = false;
                    }
                    if (equal == false)
                    {
                        // The arrays are copied so later changes to the live slots do not alter
                        // the stored record; numaccesses stores how many generator calls were made
                        // so far.
                        var dat = new ReplayData();
                        dat.controllertype = controlscheme;
                        dat.keyspressed = new bool[keyspressed.Length];
                        Array.Copy(keyspressed, dat.keyspressed, keyspressed.Length);
                        dat.shotkeyspressed = new bool[shotkeyspressed.Length];
                        Array.Copy(shotkeyspressed, dat.shotkeyspressed, shotkeyspressed.Length);
                        dat.startframe = frame;
                        dat.numaccesses = rand.GetNumCalls();
                        dat.additionaldata = "";
                        replaydata.Add(dat);
                    }
                    // Nothing else clears these slots while recording, so without this they would
                    // stay true and Select, Back and Grab would read as held on every later frame.
                    keyspressed[keyspressed.Length - 1] = false;
                    keyspressed[keyspressed.Length - 2] = false;
                    keyspressed[keyspressed.Length - 3] = false;
                }
            }
            // Overrides are applied after this frame's record was made. Up and Down clear each
            // other's slot; Left and Right do not, and if both are queued Left is applied last,
            // leaving lastdirectionx at -1.
            if (keyoverrides.Contains("Right"))
            {
                keyspressed[4] = true;
                lastdirectionx = 1;
            }
            if (keyoverrides.Contains("Left"))
            {
                keyspressed[3] = true;
                lastdirectionx = -1;
            }
            if (keyoverrides.Contains("Up"))
            {
                keyspressed[1] = true;
                keyspressed[2] = false;
            }
            if (keyoverrides.Contains("Down"))
            {
                keyspressed[2] = true;
                keyspressed[1] = false;
            }
            // Clearing here means a queued name lasts only until the next Init.
            if (keyoverrides.Count() > 0)
            {
                keyoverridden = true;
                keyoverrides.Clear();
            }
            else
            {
                keyoverridden = false;
            }
            // Each direction repeats while its key reads non-zero, release frame included, and the
            // opposite direction was not pushed more recently; otherwise its repeat state resets
            // so the next press fires at once.
            if (lastdirectionx != -1 && GetInput(3, 3) != 0)
            {
                UpdateHeldButtons(3);
            }
            else
            {
                ClearHeldButtons(3);
            }
            if (lastdirectionx != 1 && GetInput(2, 2) != 0)
            {
                UpdateHeldButtons(2);
            }
            else
            {
                ClearHeldButtons(2);
            }
            if (lastdirectiony != -1 && GetInput(1, 1) != 0)
            {
                UpdateHeldButtons(1);
            }
            else
            {
                ClearHeldButtons(1);
            }
            if (lastdirectiony != 1 && GetInput(0, 0) != 0)
            {
                UpdateHeldButtons(0);
            }
            else
            {
                ClearHeldButtons(0);
            }
            // norightclick keeps this counting after DisableRightClick set it to 100, so on the
            // release frame RightClick reads pull with a count above 100 and RightClickShort stays
            // false.
            if (RightClick(game) != 0 || norightclick)
            {
                rightclicktime++;
            }
            else
            {
                rightclicktime = 0;
            }
            if (LeftClick(game) != 0)
            {
                leftclicktime++;
            }
            else
            {
                leftclicktime = 0;
            }
            // When the next record has the same start frame, Init runs again to apply it;
            // RestoreKeysAfterPause then makes previous slots equal current ones, so that frame
            // shows holds instead of pushes, and frame-- cancels the nested call's frame++.
            if (type == InputType.ReadFromReplay && nextreplaydata < replaydata.Count() && frame == replaydata[nextreplaydata].startframe)
            {
                Init(game, type, rand);
                RestoreKeysAfterPause();
                frame--;
            }

            // Both recording and playback compare this counter with startframe.
            frame++;
        }

        /// <summary>
        /// Produces key-repeat pulses: active on the first held frame, silent while the counter is
        /// 1 to 8, then from 9 adds counter × 0.002 (at most 0.3) each frame and fires whenever the
        /// sum reaches 1. The first repeat comes at counter 33 (0.018 + 0.020 + … + 0.066 = 1.05);
        /// from counter 150 the step stays 0.3, giving a pulse every 3 or 4 frames.
        /// </summary>
        private void UpdateHeldButtons(int i)
        {
            helddirectionactivate[i] = false;
            if (helddirectionframes[i] == 0)
            {
                helddirectionactivate[i] = true;
            }
            else if (helddirectionframes[i] > 8)
            {
                helddirectionpercents[i] += Math.Min(helddirectionframes[i] * .002f, .3f);
                if (helddirectionpercents[i] >= 1)
                {
                    helddirectionpercents[i]--;
                    helddirectionactivate[i] = true;
                }
            }
            helddirectionframes[i]++;
        }
        private void ClearHeldButtons(int i)
        {
            helddirectionactivate[i] = false;
            helddirectionframes[i] = 0;
            helddirectionpercents[i] = 0;
        }

        /// <summary>
        /// Reads a pad button straight from the live snapshots, bypassing the slots and replay
        /// records; every caller here uses it only when isReplay is false.
        /// </summary>
        private short GetInput(Buttons button)
        {
            if (InputForbidden())
            {
                return 0;
            }
            else
            {
                if (padstate.IsButtonDown(button))
                {
                    if (prevpadstate.IsButtonDown(button))
                    {
                        return hold;
                    }
                    else
                    {
                        return push;
                    }
                }
                else if (prevpadstate.IsButtonDown(button))
                {
                    return pull;
                }
            }
            return 0;
        }

        /// <summary>
        /// index1 is the scheme 0 binding and index2 the scheme 1 binding, each read from slot
        /// index + 1. Example: Melee is GetInput(5, 9), slot 6 (V or RightTrigger) under scheme 0
        /// and slot 10 (V or RightShoulder) under scheme 1. An index of -1 reads slot 0, which
        /// UpdateButton does not fill.
        /// </summary>
        private short GetInput(short index1, short index2)
        {
            if (InputForbidden())
            {
                return 0;
            }
            else
            {
                if ((keyspressed[index1 + 1] && controlscheme == 0) || (keyspressed[index2 + 1] && controlscheme == 1))
                {
                    if ((prevkeyspressed[index1 + 1] && controlscheme == 0) || (prevkeyspressed[index2 + 1] && controlscheme == 1))
                    {
                        return hold;
                    }
                    else
                    {
                        return push;
                    }
                }
                else if ((prevkeyspressed[index1 + 1] && controlscheme == 0) || (prevkeyspressed[index2 + 1] && controlscheme == 1))
                {
                    return pull;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns 0 while Down was pushed more recently; Down, Left and Right follow the same rule
        /// against their opposite.
        /// </summary>
        public short Up()
        {
            return lastdirectiony != 1 ? GetInput(0, 0) : (short)0;
        }
        public short Down()
        {
            return lastdirectiony != -1 ? GetInput(1, 1) : (short)0;
        }
        public short Left()
        {
            return lastdirectionx != 1 ? GetInput(2, 2) : (short)0;
        }
        public short Right()
        {
            return lastdirectionx != -1 ? GetInput(3, 3) : (short)0;
        }
        public short Jump()
        {
            return GetInput(4, 4);
        }
        /// <summary>
        /// ShotCurrent, ShotSuper, SwitchL and SwitchR have no scheme 0 binding; their -1 index
        /// reads slot 0 under that scheme.
        /// </summary>
        public short ShotCurrent()
        {
            return GetInput(-1, 5);
        }
        public short ShotSuper()
        {
            return GetInput(-1, 8);
        }
        public short Melee()
        {
            return GetInput(5, 9);
        }
        public short Dodge()
        {
            return GetInput(6, 10);
        }
        public short Drop()
        {
            return GetInput(7, 11);
        }
        public short SwitchL()
        {
            return GetInput(-1, 6);
        }
        public short SwitchR()
        {
            return GetInput(-1, 7);
        }
        public short Pause()
        {
            return GetInput(8, 12);
        }
        public short Screenshot()
        {
            return GetInput(9, 13);
        }
        /// <summary>
        /// The repeat getters are true only on the pulse frames produced by UpdateHeldButtons.
        /// </summary>
        public bool UpRepeat()
        {
            return helddirectionactivate[0];
        }
        public bool DownRepeat()
        {
            return helddirectionactivate[1];
        }
        public bool LeftRepeat()
        {
            return helddirectionactivate[2];
        }
        public bool RightRepeat()
        {
            return helddirectionactivate[3];
        }

        /// <summary>
        /// Narrows to short; the index must be 0 to 3.
        /// </summary>
        public short Shot(int index)
        {
            return Shot((short)index);
        }
        /// <summary>
        /// Shot slots exist only under scheme 0, so scheme 1 always gives 0.
        /// </summary>
        public short Shot(short index)
        {
            if (InputForbidden())
            {
                return 0;
            }
            else if (controlscheme == 1)
            {
                return 0;
            }
            else
            {
                if (shotkeyspressed[index])
                {
                    if (prevshotkeyspressed[index])
                    {
                        return hold;
                    }
                    else
                    {
                        return push;
                    }
                }
                else if (prevshotkeyspressed[index])
                {
                    return pull;
                }
            }
            return 0;
        }

        /// <summary>
        /// Starts from the recorded slot, then: a "Select" override returns push; in live play with
        /// the pad last used, pad A replaces the value and is returned alone on the main menu,
        /// sound test, gallery and enemy info screens; live Enter replaces it when Enter is down
        /// now or was last frame. The result is ORed with Jump, so Jump held (2) with Enter pushed
        /// (1) returns 3.
        /// </summary>
        public short Select()
        {
            if (InputForbidden())
            {
                return 0;
            }
            else
            {
                short select = 0;
                if (keyspressed[keyspressed.Length - 3])
                {
                    if (prevkeyspressed[keyspressed.Length - 3])
                    {
                        select = hold;
                    }
                    else
                    {
                        select = push;
                    }
                }
                else if (prevkeyspressed[keyspressed.Length - 3])
                {
                    select = pull;
                }
                if (keyoverrides.Contains("Select"))
                {
                    return push;
                }
                if (lastcontroller == 1 && !isReplay)
                {
                    select = GetInput(Buttons.A);
                    if (Main.gamemode == Main.GameMode.MainMenu || Main.gamemode == Main.GameMode.SoundTest || Main.gamemode == Main.GameMode.Gallery || Main.gamemode == Main.GameMode.EnemyInfo)
                    {
                        return select;
                    }
                }
                if (!isReplay)
                {
                    if (keystate.IsKeyDown(Keys.Enter))
                    {
                        if (prevkeystate.IsKeyDown(Keys.Enter))
                        {
                            select = hold;
                        }
                        else
                        {
                            select = push;
                        }
                    }
                    else if (prevkeystate.IsKeyDown(Keys.Enter))
                    {
                        select = pull;
                    }
                }
                return (short)(Jump() | select);
            }
        }
        /// <summary>
        /// Starts from the recorded slot; a "Back" override returns push. In live play with the pad
        /// last used, the result is the slot ORed with pad B only. Otherwise Escape replaces the
        /// slot value when down now or last frame, and the shots are ORed in: ShotCurrent under
        /// scheme 1, Shot 0 to 2 under scheme 0, so any normal shot also counts as Back.
        /// </summary>
        public short Back()
        {
            if (InputForbidden())
            {
                return 0;
            }
            else
            {
                short back = 0;
                if (keyspressed[keyspressed.Length - 2])
                {
                    if (prevkeyspressed[keyspressed.Length - 2])
                    {
                        back = hold;
                    }
                    else
                    {
                        back = push;
                    }
                }
                else if (prevkeyspressed[keyspressed.Length - 2])
                {
                    back = pull;
                }
                if (keyoverrides.Contains("Back"))
                {
                    return push;
                }
                if (lastcontroller == 1 && !isReplay)
                {
                    return (short)(back | GetInput(Buttons.B));
                }
                else if (!isReplay)
                {
                    if (keystate.IsKeyDown(Keys.Escape))
                    {
                        if (prevkeystate.IsKeyDown(Keys.Escape))
                        {
                            back = hold;
                        }
                        else
                        {
                            back = push;
                        }
                    }
                    else if (prevkeystate.IsKeyDown(Keys.Escape))
                    {
                        back = pull;
                    }
                }
                return (short)(ShotCurrent() | Shot(0) | Shot(1) | Shot(2) | back);
            }
        }
        /// <summary>
        /// The recorded slot ORed with pad X in live play with the pad, otherwise with the super
        /// shot of the active scheme; during playback the pad branch is skipped, so the scheme
        /// decides.
        /// </summary>
        public short Grab()
        {
            short grab = 0;
            if (InputForbidden())
            {
                return 0;
            }
            else
            {
                if (keyspressed[keyspressed.Length - 1])
                {
                    if (prevkeyspressed[keyspressed.Length - 1])
                    {
                        grab = hold;
                    }
                    else
                    {
                        grab = push;
                    }
                }
                else if (prevkeyspressed[keyspressed.Length - 1])
                {
                    grab = pull;
                }
                if (lastcontroller == 1 && !isReplay)
                {
                    grab |= GetInput(Buttons.X);
                }
                else if (controlscheme == 1)
                {
                    grab |= ShotSuper();
                }
                else
                {
                    if (controlscheme == 0)
                    {
                        grab |= Shot(3);
                    }
                }
                return grab;
            }
        }

        /// <summary>
        /// Editor shortcuts: with the pad last used in live play they read fixed pad buttons
        /// directly; otherwise they map to scheme 0 shot buttons or scheme 1 actions, and
        /// GetKeyName gives matching labels under the same names.
        /// </summary>
        public short BackSpecific()
        {
            if (lastcontroller == 1 && !isReplay)
            {
                return GetInput(Buttons.B);
            }
            if (controlscheme == 0)
            {
                return Shot(1);
            }
            return ShotCurrent();
        }
        /// <summary>
        /// With the pad, either the left shoulder or the left trigger counts; both results are
        /// ORed.
        /// </summary>
        public short Undo()
        {
            if (lastcontroller == 1 && !isReplay)
            {
                return (short)(GetInput(Buttons.LeftShoulder) | GetInput(Buttons.LeftTrigger));
            }
            if (controlscheme == 0)
            {
                return Shot(0);
            }
            return SwitchL();
        }
        /// <summary>
        /// With the pad, either the right shoulder or the right trigger counts; both results are
        /// ORed.
        /// </summary>
        public short Redo()
        {
            if (lastcontroller == 1 && !isReplay)
            {
                return (short)(GetInput(Buttons.RightShoulder) | GetInput(Buttons.RightTrigger));
            }
            if (controlscheme == 0)
            {
                return Shot(2);
            }
            return SwitchR();
        }
        public short EditMenu()
        {
            if (lastcontroller == 1 && !isReplay)
            {
                return (short)(GetInput(Buttons.Start) | GetInput(Buttons.Back) | GetInput(Buttons.Y));
            }
            return Pause();
        }

        /// <summary>
        /// Returns 0 while the game window is inactive or input is forbidden; with mouseFlipped the
        /// right button supplies the result, and RightClick mirrors this.
        /// </summary>
        public short LeftClick(Game game)
        {
            if (Main.isactive == false)
            {
                return 0;
            }
            if (InputForbidden())
            {
                return 0;
            }
            else if (mouseFlipped)
            {
                if (mousestate.RightButton == ButtonState.Pressed)
                {
                    if (prevmousestate.RightButton == ButtonState.Pressed)
                    {
                        return hold;
                    }
                    else
                    {
                        return push;
                    }
                }
                else if (prevmousestate.RightButton == ButtonState.Pressed)
                {
                    return pull;
                }
            }
            else if (mousestate.LeftButton == ButtonState.Pressed)
            {
                if (prevmousestate.LeftButton == ButtonState.Pressed)
                {
                    return hold;
                }
                else
                {
                    return push;
                }
            }
            else if (prevmousestate.LeftButton == ButtonState.Pressed)
            {
                return pull;
            }
            return 0;
        }
        /// <summary>
        /// True on the release frame when the button was down for under 10 frames, counting the
        /// release frame: down for 5 frames gives leftclicktime 6 on release.
        /// </summary>
        public bool LeftClickShort(Game game)
        {
            if (InputForbidden())
            {
                return false;
            }
            return (LeftClick(game) == pull && leftclicktime < 10);
        }
        /// <summary>
        /// True on every held frame once the count reaches 10, not only on the first.
        /// </summary>
        public bool LeftClickLong(Game game)
        {
            if (InputForbidden())
            {
                return false;
            }
            return (LeftClick(game) == hold && leftclicktime >= 10);
        }
        /// <summary>
        /// Same as LeftClick, with norightclick also forcing 0.
        /// </summary>
        public short RightClick(Game game)
        {
            if (Main.isactive == false)
            {
                return 0;
            }
            if (InputForbidden() || norightclick)
            {
                return 0;
            }
            else if (mouseFlipped)
            {
                if (mousestate.LeftButton == ButtonState.Pressed)
                {
                    if (prevmousestate.LeftButton == ButtonState.Pressed)
                    {
                        return hold;
                    }
                    else
                    {
                        return push;
                    }
                }
                else if (prevmousestate.LeftButton == ButtonState.Pressed)
                {
                    return pull;
                }
            }
            else if (mousestate.RightButton == ButtonState.Pressed)
            {
                if (prevmousestate.RightButton == ButtonState.Pressed)
                {
                    return hold;
                }
                else
                {
                    return push;
                }
            }
            else if (prevmousestate.RightButton == ButtonState.Pressed)
            {
                return pull;
            }
            return 0;
        }
        /// <summary>
        /// RightClickShort and RightClickLong skip the InputForbidden check, but RightClick returns
        /// 0 then, so both still give false.
        /// </summary>
        public bool RightClickShort(Game game)
        {
            return (RightClick(game) == pull && rightclicktime < 10);
        }
        public bool RightClickLong(Game game)
        {
            return (RightClick(game) == hold && rightclicktime >= 10);
        }
        /// <summary>
        /// Blocks RightClick until the physical right button is released; starting the count at 100
        /// keeps it at 10 or more, so that release is not a short click.
        /// </summary>
        public void DisableRightClick(Game game)
        {
            norightclick = true;
            rightclicktime = 100;
        }
        /// <summary>
        /// Unlike the other two buttons, not affected by mouseFlipped.
        /// </summary>
        public short MiddleClick(Game game)
        {
            if (Main.isactive == false)
            {
                return 0;
            }
            if (InputForbidden())
            {
                return 0;
            }
            else if (mousestate.MiddleButton == ButtonState.Pressed)
            {
                if (prevmousestate.MiddleButton == ButtonState.Pressed)
                {
                    return hold;
                }
                else
                {
                    return push;
                }
            }
            else if (prevmousestate.MiddleButton == ButtonState.Pressed)
            {
                return pull;
            }
            return 0;
        }

        public int MouseX()
        {
            return mousestate.X;
        }
        public int MouseY()
        {
            return mousestate.Y;
        }

        /// <summary>
        /// Checks every raw slot, slot 0 and the last three included, and does not consult
        /// InputForbidden.
        /// </summary>
        public bool AnyKey()
        {
            for (int i = 0; i < keyspressed.Length; i++)
            {
                if (keyspressed[i])
                {
                    return true;
                }
            }
            for (int i = 0; i < shotkeyspressed.Length; i++)
            {
                if (shotkeyspressed[i])
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True within 20 Init calls of Select reading push: 0 on that frame, 19 nineteen frames
        /// later, and 20 (false) one frame after that.
        /// </summary>
        public bool IsMashing()
        {
            return timesinceselect < 20;
        }

        /// <summary>
        /// "Up", "Down", "Left" and "Right" are applied by the next Init; "Select" and "Back" make
        /// those queries return push until Init clears the list.
        /// </summary>
        public void OverrideKey(string name)
        {
            keyoverrides.Add(name);
        }
        /// <summary>
        /// Builds a control label from a display name. Compound names (Select, Back, Grab, Undo and
        /// others) are resolved first, mostly by recursing into other names; any other name is
        /// searched in keynames and then shotnames under scheme 0, or keynames2 under scheme 1, and
        /// its binding is returned as a key name or a ButtonToString character. A name missing from
        /// the searched lists runs the index past the end and throws IndexOutOfRangeException.
        /// </summary>
        public string GetKeyName(string name, bool includekey = false)
        {
            if (name == "Select")
            {
                if (lastcontroller == 1)
                {
                    return ButtonToString(Buttons.A);
                }
                // Keyboard example under scheme 0: Jump is Z, so this gives "Z/Enter", or "Z/Enter
                // key" with includekey.
                return GetKeyName("Jump", false) + "/Enter" + (includekey ? " key" : "");
            }
            if (name == "Select2")
            {
                if (lastcontroller == 1)
                {
                    return ButtonToString(Buttons.A);
                }
                return GetKeyName("Jump", false) + (includekey ? " key" : "");
            }
            if (name == "Back")
            {
                if (lastcontroller == 1)
                {
                    return ButtonToString(Buttons.B);
                }
                return GetKeyName("Shoot", includekey);
            }
            if (name == "Grab")
            {
                if (lastcontroller == 1)
                {
                    return ButtonToString(Buttons.X);
                }
                return GetKeyName("Super Shot", includekey);
            }
            if (name == "Dodge2")
            {
                if (Main.player is Main.Savant)
                {
                    return GetKeyName("Jump", false) + " / " + GetKeyName("Dodge", includekey);
                }
                // Non-Savant characters get one extra leading character in front of the same text.
                return "" + '\x11' + GetKeyName("Jump", false) + " / " + GetKeyName("Dodge", includekey);
            }
            if (name == "BackSpecific")
            {
                if (lastcontroller == 1)
                {
                    return ButtonToString(Buttons.B);
                }
                else if (controlscheme == 0)
                {
                    return GetKeyName("Shoot 2", includekey);
                }
                return GetKeyName("Shoot", includekey);
            }
            if (name == "Undo")
            {
                if (lastcontroller == 1)
                {
                    return ButtonToString(Buttons.LeftShoulder);
                }
                else if (controlscheme == 0)
                {
                    return GetKeyName("Shoot 1", includekey);
                }
                return GetKeyName("Switch L", includekey);
            }
            if (name == "Redo")
            {
                if (lastcontroller == 1)
                {
                    return ButtonToString(Buttons.RightShoulder);
                }
                else if (controlscheme == 0)
                {
                    return GetKeyName("Shoot 3", includekey);
                }
                return GetKeyName("Switch R", includekey);
            }
            if (name == "EditMenu")
            {
                if (lastcontroller == 1)
                {
                    return ButtonToString(Buttons.Start) + " / " + ButtonToString(Buttons.Y);
                }
                return GetKeyName("Pause", includekey);
            }

            int i = 0;
            string s = "";
            if (controlscheme == 0)
            {
                if (name == "Shoot")
                {
                    // Scheme 0 example: "S/X/C", with " keys" added only for the keyboard when
                    // includekey is set.
                    return GetKeyName("Shoot 1", false) + "/" + GetKeyName("Shoot 2", false) + "/" + GetKeyName("Shoot 3", false) + (includekey && lastcontroller == 0 ? " keys" : "");
                }
                bool shot = false;
                // Walks keynames; reaching its end switches to shotnames with shot set, so i then
                // indexes shotarray instead.
                while (keynames[i] != name)
                {
                    i++;
                    if (i == keynames.Length)
                    {
                        shot = true;
                        i = 0;
                        while (shotnames[i] != name)
                        {
                            i++;
                        }
                        break;
                    }
                }
                if (!shot)
                {
                    if (lastcontroller == 0)
                    {
                        // The enum name of the key, e.g. Keys.Z gives "Z".
                        s = "" + keyarray[i] + (includekey ? " key" : "");
                    }
                    else
                    {
                        s = ButtonToString(X360keyarray[i]);
                    }
                }
                else
                {
                    if (lastcontroller == 0)
                    {
                        s = "" + shotarray[i] + (includekey ? " key" : "");
                    }
                    else
                    {
                        s = ButtonToString(X360shotarray[i]);
                    }
                }
            }
            else
            {
                // Scheme 1 example: "Shoot" is index 5 and keyarray2[5] is X, giving "X".
                while (keynames2[i] != name)
                {
                    i++;
                }
                if (lastcontroller == 0)
                {
                    s = "" + keyarray2[i] + (includekey ? " key" : "");
                }
                else
                {
                    s = ButtonToString(X360keyarray2[i]);
                }
            }
            return s;
        }
        /// <summary>
        /// Returns a one-character string whose code is the button's position in this list, e.g.
        /// Start gives code 4; buttons not listed, such as the left thumbstick directions, give an
        /// empty string.
        /// </summary>
        public static string ButtonToString(Buttons button)
        {
            Buttons[] array = {
                Buttons.A, //0
                Buttons.B, //1
                Buttons.X, //2
                Buttons.Y, //3
                Buttons.Start, //4
                Buttons.Back, //5
                Buttons.LeftShoulder, //6
                Buttons.RightShoulder, //7
                Buttons.LeftTrigger, //8
                Buttons.RightTrigger, //9
                Buttons.LeftStick, //10
                Buttons.RightStick, //11
                Buttons.RightThumbstickUp, //12
                Buttons.RightThumbstickDown, //13
                Buttons.RightThumbstickLeft, //14
                Buttons.RightThumbstickRight, //15
                Buttons.DPadUp, //16
                Buttons.DPadDown, //17
                Buttons.DPadLeft, //18
                Buttons.DPadRight }; //19
            for (int i = 0; i < array.Length; i++)
            {
                if (button == array[i])
                {
                    return "" + (char)i;
                }
            }
            return "";
        }

        public void SaveKeysBeforePause()
        {
            Array.Copy(keyspressed, pausekeyspressed, keyspressed.Length);
            Array.Copy(prevkeyspressed, pauseprevkeyspressed, keyspressed.Length);
            Array.Copy(shotkeyspressed, pauseshotkeyspressed, shotkeyspressed.Length);
            Array.Copy(prevshotkeyspressed, pauseprevshotkeyspressed, shotkeyspressed.Length);
        }
        /// <summary>
        /// Makes previous slots equal current ones, so on the next query a key already down reads
        /// hold instead of push and a released key reads 0 instead of pull; playback calls it after
        /// a nested Init.
        /// </summary>
        public void RestoreKeysAfterPause()
        {
            Array.Copy(keyspressed, prevkeyspressed, keyspressed.Length);
            Array.Copy(shotkeyspressed, prevshotkeyspressed, shotkeyspressed.Length);
        }
        public bool InputForbidden()
        {
            // True during a mode change (nextmode differs from gamemode), while either countdown
            // is above zero, during text entry or a save, while an update check runs outside the
            // main menu, or while an update downloads; Main.exitinggame overrides all of these.
            // Most queries return 0 while it holds, which also resets lastdirectionx and
            // lastdirectiony in Init.
            return (Main.nextmode != Main.gamemode || noinputtime > 0 || enteringstring || inputdisabledframes > 0 || SaveLoad.savingFile || (Downloads.checkingForUpdate && Main.gamemode != Main.GameMode.MainMenu || Downloads.downloadingUpdate)) && !Main.exitinggame;
        }

        /// <summary>
        /// Both this and DisplaysWeaponMenu are true when menux is below 0 and weaponswitchmenu is
        /// 0.
        /// </summary>
        public bool DisplaysPauseMenu(PauseMenu pause)
        {
            return pause.menux >= 0 || weaponswitchmenu == 0;
        }
        public bool DisplaysWeaponMenu(PauseMenu pause)
        {
            return pause.menux < 0;
        }

        /// <summary>
        /// Starts text entry with null turned into "". noinputtime is also set to 3 here, although
        /// enteringstring already forbids input while typing.
        /// </summary>
        public void EnterString(string newstring)
        {
            str = newstring;
            if (str == null)
            {
                str = "";
            }
            enteringstring = true;
            noinputtime = 3;
            cursorflash = 0;
        }

        /// <summary>
        /// Backspace removes the last character (nothing on empty text); carriage return ends entry
        /// and blocks input for three Init calls, keeping the Enter that ended it from reading as a
        /// Select push at once; codes 32 to 127 are appended; other characters are ignored.
        /// </summary>
        public void UpdateStringEntering(object sender, CharacterEventArgs e)
        {
            if (enteringstring)
            {
                char character = e.Character;
                if (character == '\b')
                {
                    if (str.Length > 0)
                    {
                        str = str.Remove(str.Length - 1);
                    }
                    cursorflash = 0;
                }
                else if (character == '\r')
                {
                    enteringstring = false;
                    noinputtime = 3;
                }
                else if (character >= ' ' && character < 128)
                {
                    str += character;
                    cursorflash = 0;
                }
            }
        }

        public string GetEnteredString()
        {
            return str;
        }

        /// <summary>
        /// Replaces any remaining count rather than adding to it.
        /// </summary>
        public void DisableInputForFrames(int frames)
        {
            inputdisabledframes = frames;
        }
        /// <summary>
        /// Init clamps only while the game window is active.
        /// </summary>
        public void ClampMouse(bool clamp, Game game)
        {
            clampmouse = clamp;
        }

        /// <summary>
        /// Starts recording: empties the record list, resets both frame counters, and replaces the
        /// caller's generator with one seeded from System.Random in [0, int.MaxValue), storing the
        /// seed so playback can rebuild the same sequence. Current settings, appearance and cheat
        /// flags go into the header, the cheats into a new array so later toggles do not change it.
        /// </summary>
        public void BeginRecordingReplay(ref Random2 rand, Main.GameMode gamemode)
        {
            replaydata = new List<ReplayData>();
            nextreplaydata = -1;
            frame = 0;
            Main.totalframes = 0;
            replayinitializationdata = new ReplayInitializationData();
            int seed = new Random().Next(0, int.MaxValue);
            rand = new Random2(seed);
            replayinitializationdata.randseed = seed;
            replayinitializationdata.gamemode = (int)gamemode;
            replayinitializationdata.difficulty = (gamemode == Main.GameMode.Mission && Main.hardmode);
            replayinitializationdata.cheats = new bool[Cheats.enabled.Length];
            replayinitializationdata.restarted = (gamemode == Main.GameMode.Mission && Main.mission == Main.lastmission);
            replayinitializationdata.character = Main.currentCharacter;
            replayinitializationdata.controltype = (controlscheme > 0);
            replayinitializationdata.autoswitch = autoswitch;
            replayinitializationdata.pickuptype = (int)pickuptype;
            replayinitializationdata.pickupauto = (int)pickupauto;
            replayinitializationdata.commanddodge = commanddodge;
            replayinitializationdata.weaponswitch = weaponswitchmenu;
            replayinitializationdata.bokicapecoloron = bokicapecoloron;
            replayinitializationdata.bokicapecolor1 = bokicapecolor1;
            replayinitializationdata.bokicapecolor2 = bokicapecolor2;
            replayinitializationdata.bokicapecolor3 = bokicapecolor3;
            replayinitializationdata.bokicapelightness1 = bokicapelightness1;
            replayinitializationdata.bokicapelightness2 = bokicapelightness2;
            replayinitializationdata.bokicapelightness3 = bokicapelightness3;
            replayinitializationdata.savantclothestype = savantclothestype;
            replayinitializationdata.savantclothescolor = savantclothescolor;
            replayinitializationdata.savantclothesinvert = savantclothesinvert;
            replayinitializationdata.savanttrailcolor = (int)savanttrailcolor;
            replayinitializationdata.unlockedExtras = Achievements.HasAchievement("fallen");
            replayinitializationdata.numtimesdied = Main.numtimesdied;
            replayinitializationdata.enemyrandomized = Main.Enemy.Randomized;
            replayinitializationdata.levelchecksum = "";
            // Runs resumed from a checkpoint are marked here, and SaveReplay writes nothing for
            // them.
            replayinitializationdata.continued = Main.Checkpoint.name != "";
            Cheats.enabled.CopyTo(replayinitializationdata.cheats, 0);
            isReplay = false;
            Main.totalframes = 0;
        }
        public void SetReplayNames(string filename, string levelname)
        {
            replayinitializationdata.filename = filename;
            replayinitializationdata.levelname = levelname;
        }
        /// <summary>
        /// Checks slots 0 to 9 and returns the one with the earliest last write time; ties keep the
        /// lower index because the comparison is strict.
        /// </summary>
        public int GetOldestReplay()
        {
            int index = -1;
            DateTime lastwrite = new DateTime();
            for (int i = 0; i < 10; i++)
            {
                DateTime tempdate = System.IO.File.GetLastWriteTime(Main.datapath + "\\replays\\" + i + ".replaykitty");
                if (index < 0 || tempdate < lastwrite)
                {
                    index = i;
                    lastwrite = tempdate;
                }
            }
            return index;
        }
        /// <summary>
        /// Writes nothing for runs continued from a checkpoint, for the "temporary" file name, or
        /// in marathon mode. Without a file name it takes the first free slot 0 to 9 and, when all
        /// ten exist, overwrites the oldest. The layout must match LoadReplay read for read:
        /// version, header, date, score, time, cutscene names, bonus weapons, records and the
        /// generator's call log.
        /// </summary>
        public void SaveReplay(Random2 rand, DateTime date, Timer time, bool beaten = false, string filename = "", string username = "")
        {
            if (replayinitializationdata.continued || replayinitializationdata.filename == "temporary" || Main.marathonmode)
            {
                return;
            }
            if (filename == "")
            {
                int index = 0;
                // Exists is tested before the bound, so the loop stops at 10 when slots 0 to 9 are
                // all taken.
                while (System.IO.File.Exists(Main.datapath + "\\replays\\" + index + ".replaykitty") && index < 10)
                {
                    index++;
                }
                if (index == 10)
                {
                    index = GetOldestReplay();
                }
                filename = "" + index;
            }
            if (!System.IO.Directory.Exists(Main.datapath + "\\replays\\"))
            {
                System.IO.Directory.CreateDirectory(Main.datapath + "\\replays\\");
            }
            // FileMode.Create overwrites an existing file of the same name.
            var file = new System.IO.FileStream(Main.datapath + "\\replays\\" + Font.SafeFilename(filename) + ".replaykitty", System.IO.FileMode.Create);
            var writer = new System.IO.BinaryWriter(file);

            // LoadReplay reads this number first and stops on a mismatch.
            writer.Write(Main.version); //4
            writer.Write(Main.versionstring);
            writer.Write(replayinitializationdata.gamemode); //4
            writer.Write(replayinitializationdata.randseed); //4
            writer.Write(replayinitializationdata.filename);
            writer.Write(replayinitializationdata.levelname);
            writer.Write(username);
            writer.Write(replayinitializationdata.startingwave); //4
            writer.Write(replayinitializationdata.numstartingweapons); //4
            // One byte per cheat; LoadReplay reads as many as Cheats.enabled holds at load time,
            // so that length has to be the same when saving and loading.
            for (int i = 0; i < replayinitializationdata.cheats.Length; i++)
            {
                writer.Write(replayinitializationdata.cheats[i]); //1 per
            }
            writer.Write(replayinitializationdata.difficulty); //1
            writer.Write(replayinitializationdata.restarted); //1
            writer.Write(replayinitializationdata.character); //4
            writer.Write(replayinitializationdata.controltype); //1
            writer.Write(replayinitializationdata.autoswitch); //1
            writer.Write(replayinitializationdata.pickuptype); //4
            writer.Write(replayinitializationdata.pickupauto); //4
            writer.Write(replayinitializationdata.commanddodge); //1
            writer.Write(replayinitializationdata.weaponswitch); //2
            writer.Write(replayinitializationdata.bokicapecoloron); //L1 ----enabled custom cape coloring
            writer.Write(replayinitializationdata.bokicapecolor1); //L4 ----custom cape color
            writer.Write(replayinitializationdata.bokicapecolor2); //L4 ----custom cape inner color
            writer.Write(replayinitializationdata.bokicapecolor3); //L4 ----custom cape trim color
            writer.Write(replayinitializationdata.bokicapelightness1); //L4
            writer.Write(replayinitializationdata.bokicapelightness2); //L4
            writer.Write(replayinitializationdata.bokicapelightness3); //L4

            writer.Write(replayinitializationdata.savantclothestype); //L4 ----clothes type
            writer.Write(replayinitializationdata.savantclothescolor); //L4 ----clothes color
            writer.Write(replayinitializationdata.savantclothesinvert); //L1 ----clothes shade inversion
            writer.Write(replayinitializationdata.savanttrailcolor); //L4 ----trail color

            writer.Write(replayinitializationdata.unlockedExtras); //1
            writer.Write(replayinitializationdata.numtimesdied); //4
            writer.Write(replayinitializationdata.enemyrandomized); //1
            writer.Write(replayinitializationdata.levelchecksum);
            writer.Write((short)(date.Month)); //2
            writer.Write((short)(date.Day)); //2
            writer.Write((short)(date.Year)); //2
            writer.Write(Scoring.score); //4
            // Runs not beaten store -1, -1, 0, which LoadReplay reads into minutes, seconds and
            // frames.
            if (beaten)
            {
                writer.Write((int)time.AllRemaining(2)); //4
                writer.Write((short)time.Get(1)); //2
                writer.Write((short)time.Get(0)); //2
            }
            else
            {
                writer.Write(-1); //4
                writer.Write((short)-1); //2
                writer.Write((short)0); //2
            }
            // BinaryWriter cannot write a null string, so nulls are stored as empty strings.
            if (replayinitializationdata.startcutscene == null)
            {
                writer.Write("");
            }
            else
            {
                writer.Write(replayinitializationdata.startcutscene);
            }
            if (replayinitializationdata.lastintro == null)
            {
                writer.Write("");
            }
            else
            {
                writer.Write(replayinitializationdata.lastintro);
            }
            // Only entries of 0 or more are kept: their count, their values, then for each its
            // sub-list length and values. Example: {3, -1, 5} writes 2, 3, 5, then the sub-lists
            // of entries 0 and 2.
            if (replayinitializationdata.bonusweaponlist == null || replayinitializationdata.bonusweaponlist.Length == 0)
            {
                writer.Write(0); //4
            }
            else
            {
                int numweapons = 0;
                for (int i = 0; i < replayinitializationdata.bonusweaponlist.Length; i++)
                {
                    if (replayinitializationdata.bonusweaponlist[i] >= 0)
                    {
                        numweapons++;
                    }
                }
                writer.Write(numweapons); //4
                for (int i = 0; i < replayinitializationdata.bonusweaponlist.Length; i++)
                {
                    if (replayinitializationdata.bonusweaponlist[i] >= 0)
                    {
                        writer.Write(replayinitializationdata.bonusweaponlist[i]); //4
                    }
                }
                for (int i = 0; i < replayinitializationdata.bonusweaponlist.Length; i++)
                {
                    if (replayinitializationdata.bonusweaponlist[i] >= 0)
                    {
                        writer.Write(replayinitializationdata.bonusweaponlistsub[i].Count()); //4
                        for (int j = 0; j < replayinitializationdata.bonusweaponlistsub[i].Count(); j++)
                        {
                            writer.Write(replayinitializationdata.bonusweaponlistsub[i][j]); //4
                        }
                    }
                }
            }
            // Each record: startframe, scheme, every slot and shot flag as one byte each, call
            // count and command text.
            writer.Write(replaydata.Count());
            for (int i = 0; i < replaydata.Count(); i++)
            {
                writer.Write(replaydata[i].startframe);
                writer.Write(replaydata[i].controllertype);
                for (int j = 0; j < replaydata[i].keyspressed.Length; j++)
                {
                    writer.Write(replaydata[i].keyspressed[j]);
                }
                for (int j = 0; j < replaydata[i].shotkeyspressed.Length; j++)
                {
                    writer.Write(replaydata[i].shotkeyspressed[j]);
                }
                writer.Write(replaydata[i].numaccesses);
                if (replaydata[i].additionaldata == null)
                {
                    writer.Write("");
                }
                else
                {
                    writer.Write(replaydata[i].additionaldata);
                }
            }
            // The generator's call log, read back into calls and passed to the new generator as
            // expectedcalls by StartReplay.
            writer.Write(rand.calls.Count());
            for (int i = 0; i < rand.calls.Count(); i++)
            {
                writer.Write(rand.calls[i]);
            }
            writer.Close();
            file.Close();
        }
        /// <summary>
        /// Reads a replay written by SaveReplay. With onlyloadinitializationdata set it stops after
        /// the header and leaves replaydata and calls as they were; it resets nextreplaydata and
        /// frame and clears Main.Checkpoint either way. Any read error, a truncated file included,
        /// ends in FileCorrupted.
        /// </summary>
        public LoadReplayError LoadReplay(string filename, bool onlyloadinitializationdata)
        {
            if (System.IO.File.Exists(Main.datapath + "\\replays\\" + filename + ".replaykitty"))
            {
                var file = new System.IO.FileStream(Main.datapath + "\\replays\\" + filename + ".replaykitty", System.IO.FileMode.Open);
                var reader = new System.IO.BinaryReader(file);
                try
                {
                    replayinitializationdata = new ReplayInitializationData();
                    int versionnumber = reader.ReadInt32(); //version
                    // On a version mismatch only a label is kept: from version 1148 on, the next
                    // string is read as the level name, ignoring any read error; older versions
                    // get "Build " plus the number.
                    if (versionnumber != Main.version)
                    {
                        if (versionnumber >= 1148)
                        {
                            try
                            {
                                string levelname = reader.ReadString(); //level
                                replayinitializationdata.levelname = levelname;
                            }
                            catch (Exception) { }
                        }
                        else
                        {
                            replayinitializationdata.levelname = "Build " + versionnumber;
                        }
                        reader.Close();
                        file.Close();
                        return LoadReplayError.VersionDifference;
                    }
                    reader.ReadString(); //versionstring
                    nextreplaydata = 0;
                    frame = 0;
                    replayinitializationdata.gamemode = reader.ReadInt32(); //gamemode
                    replayinitializationdata.randseed = reader.ReadInt32(); //seed
                    replayinitializationdata.filename = reader.ReadString(); //filename
                    replayinitializationdata.levelname = reader.ReadString(); //level
                    replayinitializationdata.username = reader.ReadString(); //user
                    replayinitializationdata.startingwave = reader.ReadInt32(); //startingwave
                    replayinitializationdata.numstartingweapons = reader.ReadInt32(); //weapons
                    // The cheat count comes from the current Cheats.enabled length, not from the
                    // file.
                    replayinitializationdata.cheats = new bool[Cheats.enabled.Length];
                    for (int i = 0; i < Cheats.enabled.Length; i++)
                    {
                        replayinitializationdata.cheats[i] = reader.ReadBoolean(); //cheats
                    }
                    replayinitializationdata.difficulty = reader.ReadBoolean(); //hardmode
                    replayinitializationdata.restarted = reader.ReadBoolean(); //restarted
                    replayinitializationdata.character = reader.ReadInt32(); //character
                    replayinitializationdata.controltype = reader.ReadBoolean(); //controltype
                    replayinitializationdata.autoswitch = reader.ReadBoolean(); //autoswitch
                    replayinitializationdata.pickuptype = reader.ReadInt32(); //pickuptype
                    replayinitializationdata.pickupauto = reader.ReadInt32(); //pickupauto
                    replayinitializationdata.commanddodge = reader.ReadBoolean(); //commanddodge
                    replayinitializationdata.weaponswitch = reader.ReadInt16(); //weaponswitchmenu

                    replayinitializationdata.bokicapecoloron = reader.ReadBoolean(); //bokicapecoloron
                    replayinitializationdata.bokicapecolor1 = reader.ReadSingle(); //bokicapecolor1
                    replayinitializationdata.bokicapecolor2 = reader.ReadSingle(); //bokicapecolor2
                    replayinitializationdata.bokicapecolor3 = reader.ReadSingle(); //bokicapecolor3
                    replayinitializationdata.bokicapelightness1 = reader.ReadSingle(); //bokicapelightness1
                    replayinitializationdata.bokicapelightness2 = reader.ReadSingle(); //bokicapelightness2
                    replayinitializationdata.bokicapelightness3 = reader.ReadSingle(); //bokicapelightness3

                    replayinitializationdata.savantclothestype = reader.ReadInt32(); //savantclothestype
                    replayinitializationdata.savantclothescolor = reader.ReadSingle(); //savantclothescolor
                    replayinitializationdata.savantclothesinvert = reader.ReadBoolean(); //savantclothesinvert
                    replayinitializationdata.savanttrailcolor = reader.ReadInt32(); //savanttrailcolor

                    replayinitializationdata.unlockedExtras = reader.ReadBoolean(); //unlockedextras
                    replayinitializationdata.numtimesdied = reader.ReadInt32(); //numtimesdied
                    replayinitializationdata.enemyrandomized = reader.ReadBoolean(); //enemyrandomized
                    replayinitializationdata.levelchecksum = reader.ReadString(); //levelchecksum
                    replayinitializationdata.month = reader.ReadInt16(); //date
                    replayinitializationdata.day = reader.ReadInt16(); //date
                    replayinitializationdata.year = reader.ReadInt16(); //date
                    replayinitializationdata.score = reader.ReadInt32(); //score
                    replayinitializationdata.minutes = reader.ReadInt32(); //time
                    replayinitializationdata.seconds = reader.ReadInt16(); //time
                    replayinitializationdata.frames = reader.ReadInt16(); //time
                    replayinitializationdata.startcutscene = reader.ReadString(); //startcutscene
                    replayinitializationdata.lastintro = reader.ReadString(); //lastintro
                    // Mirrors SaveReplay: every kept weapon value first, then each weapon's
                    // sub-list length and values.
                    int numweapons = reader.ReadInt32();
                    replayinitializationdata.bonusweaponlist = new int[numweapons]; //bonusweaponlist
                    replayinitializationdata.bonusweaponlistsub = new List<int>[numweapons];
                    for (int i = 0; i < numweapons; i++)
                    {
                        replayinitializationdata.bonusweaponlist[i] = reader.ReadInt32(); //bonusweaponlist
                    }
                    for (int i = 0; i < numweapons; i++)
                    {
                        int numupgrades = reader.ReadInt32();
                        replayinitializationdata.bonusweaponlistsub[i] = new List<int>();
                        for (int j = 0; j < numupgrades; j++)
                        {
                            replayinitializationdata.bonusweaponlistsub[i].Add(reader.ReadInt32());
                        }
                    }
                    Main.Checkpoint.Clear();
                    int numrecords = reader.ReadInt32(); //records
                    if (!onlyloadinitializationdata)
                    {
                        replaydata = new List<ReplayData>(numrecords);
                        for (int i = 0; i < numrecords; i++)
                        {
                            ReplayData record = new ReplayData();
                            record.startframe = reader.ReadUInt32();
                            record.controllertype = reader.ReadInt16();
                            // Slot arrays are sized from the live arrays, so each record's flag
                            // count must match keyspressed.Length and shotkeyspressed.Length.
                            record.keyspressed = new bool[keyspressed.Length];
                            record.shotkeyspressed = new bool[shotkeyspressed.Length];
                            for (int j = 0; j < keyspressed.Length; j++)
                            {
                                record.keyspressed[j] = reader.ReadBoolean();
                            }
                            for (int j = 0; j < shotkeyspressed.Length; j++)
                            {
                                record.shotkeyspressed[j] = reader.ReadBoolean();
                            }
                            record.numaccesses = reader.ReadInt32();
                            record.additionaldata = reader.ReadString();
                            replaydata.Add(record);
                        }
                        numrecords = reader.ReadInt32();
                        calls = new List<string>(numrecords);
                        for (int i = 0; i < numrecords; i++)
                        {
                            calls.Add(reader.ReadString());
                        }
                    }
                    reader.Close();
                    file.Close();
                    // Custom-level replays (mode value 5 with a file name not starting with '/')
                    // must find their level and confirm its timestamp. Each candidate in
                    // Main.files past the built-in levels loses its first 8 characters and has its
                    // last 3 replaced by "txt"; the last 16 characters of its level ID must equal
                    // those of the stored file name. A stored name shorter than 16 characters
                    // throws inside the try and gives FileCorrupted.
                    if (replayinitializationdata.gamemode == 5 && replayinitializationdata.filename.Length > 0 && replayinitializationdata.filename[0] != '/')
                    {
                        int nfile = -1;
                        for (int i = Main.levels.Length; i < Main.files.Count(); i++)
                        {
                            if (Main.files[i].Length >= 8 && Main.files[i][0] != '>')
                            {
                                string s = Main.files[i].Substring(8);
                                s = '\\' + s.Remove(s.Length - 3) + "txt";
                                s = Main.GetLevelID(s, false);
                                s = s.Substring(s.Length - 16);
                                if (s == replayinitializationdata.filename.Substring(replayinitializationdata.filename.Length - 16))
                                {
                                    nfile = i;
                                    break;
                                }
                            }
                        }
                        if (nfile == -1)
                        {
                            return LoadReplayError.CustomLevelNotFound;
                        }
                        // The level file's UTC last write time, turned into a name by
                        // Main.CreateFileName, must equal the stored levelchecksum, so a later
                        // write to the level file makes the replay fail with CustomLevelNotFound.
                        string path = Main.files[nfile].Substring(8);
                        path = path.Remove(path.Length - 4) + ".txt";
                        if (!System.IO.File.Exists(path))
                        {
                            return LoadReplayError.CustomLevelNotFound;
                        }
                        string timestamp = Main.CreateFileName(System.IO.File.GetLastWriteTimeUtc(path).Ticks, "");
                        if (timestamp != replayinitializationdata.levelchecksum)
                        {
                            return LoadReplayError.CustomLevelNotFound;
                        }
                    }
                    return LoadReplayError.None;
                }
                catch (Exception)
                {
                    reader.Close();
                    file.Close();
                }
                return LoadReplayError.FileCorrupted;
            }
            return LoadReplayError.ReplayNotFound;
        }
        /// <summary>
        /// Loads the whole file and, only on success, applies the header: counters reset, a
        /// generator rebuilt from the stored seed and given the call log, then mode, difficulty,
        /// wave, character, controls and appearance. It returns false on any load error, though
        /// LoadReplay may already have replaced the header data and record list.
        /// </summary>
        public bool StartReplay(string filename, ref Random2 rand, Microsoft.Xna.Framework.Content.ContentManager content)
        {
            if (LoadReplay(filename, false) == LoadReplayError.None)
            {
                Main.numtimesbeaten = 0;
                Main.numtimesdied = 0;
                int seed = replayinitializationdata.randseed;
                rand = new Random2(seed);
                rand.expectedcalls = calls;
                Main.nextmode = (Main.GameMode)replayinitializationdata.gamemode;
                Main.totalframes = 0;
                Main.hardmode = replayinitializationdata.difficulty;
                Main.startwave = replayinitializationdata.startingwave;
                Main.editmode = false;
                Main.currentCharacter = replayinitializationdata.character;
                controlscheme = (replayinitializationdata.controltype ? (short)1 : (short)0);
                autoswitch = replayinitializationdata.autoswitch;
                pickuptype = (PickupType)replayinitializationdata.pickuptype;
                pickupauto = (PickupAuto)replayinitializationdata.pickupauto;
                commanddodge = replayinitializationdata.commanddodge;
                weaponswitchmenu = replayinitializationdata.weaponswitch;
                bokicapecoloron = replayinitializationdata.bokicapecoloron;
                bokicapecolor1 = replayinitializationdata.bokicapecolor1;
                bokicapecolor2 = replayinitializationdata.bokicapecolor2;
                bokicapecolor3 = replayinitializationdata.bokicapecolor3;
                bokicapelightness1 = replayinitializationdata.bokicapelightness1;
                bokicapelightness2 = replayinitializationdata.bokicapelightness2;
                bokicapelightness3 = replayinitializationdata.bokicapelightness3;
                savantclothestype = replayinitializationdata.savantclothestype;
                savantclothescolor = replayinitializationdata.savantclothescolor;
                savantclothesinvert = replayinitializationdata.savantclothesinvert;
                savanttrailcolor = (SavantTrailColor)replayinitializationdata.savanttrailcolor;
                Main.Gehligrukai.SetTransformChance(replayinitializationdata.unlockedExtras);
                Main.numtimesdied = replayinitializationdata.numtimesdied;
                // The recorded cheats too, until the player's own input is put back.
                Main.cheatsbackup = Cheats.enabled;
                Cheats.enabled = replayinitializationdata.cheats;
                // Enemy randomization is restored only for Endless.
                if (Main.nextmode == Main.GameMode.Endless)
                {
                    Main.Enemy.Randomized = replayinitializationdata.enemyrandomized;
                }
                ReplayConsole.Init(content);
                // From here the queries skip live keyboard and pad reads.
                isReplay = true;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Forced on while Boki is in Mission training below Y 600 and less than 1800 past
        /// Main.camera on X; otherwise the saved setting.
        /// </summary>
        public bool AutoSwitch()
        {
            if (Main.gamemode == Main.GameMode.Mission && Training.active && Main.player is Main.Boki && Main.player.position.Y > 600f && Main.player.position.X - Main.camera < 1800)
            {
                return true;
            }
            return autoswitch;
        }
    }
}
