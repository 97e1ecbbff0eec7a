/*
 * Nested helper classes of the game run the title and edit menus and one step of the
 * combined-weapon shots. MenuParticle and MenuLine are advanced once per frame: the particle fades
 * and scales over its lifetime, and each line falls down the screen until its Update returns
 * false. MenuMessage holds a dialog's text and can be turned once into a yes/no prompt. Each
 * EditMenuItem adds itself to the shared editmenuitems list and redraws its label in font string
 * slots only when something changes. CombinedShotSpawnerBokiDelay reads a weapon combination, may
 * spawn special objects, plays ring effects, and, at once or after a countdown, hands off to a
 * CombinedShotSpawnerBoki.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace kitty {
    public partial class Main : Game {
        public partial class MenuParticle {
            /// <summary>
            /// Moves by its own speed plus the camera's movement scaled by followcamerapercent,
            /// then sets percentage to currentframe / frames (for example 5 / 20 = 0.25). Once
            /// currentframe reaches frames the particle is flagged for deletion and interpolation
            /// stops, so the last blended frame uses (frames - 1) / frames and color2 is never
            /// fully reached.
            /// </summary>
            public void Update() {
                position += speed;
                position.X += cameramove * followcamerapercent;
                position.Y += cameramovey * followcamerapercent;
                percentage = currentframe / (float) frames;
                if (currentframe >= frames) {
                    delete = true;
                }
                else {
                    color = Color.Lerp(color1, color2, percentage);
                    linearscale = MathHelper.Lerp(scale1, scale2, percentage);
                    // Blends the two proportions by the same percentage as the colour and
                    // multiplies the result by the interpolated linearscale, so shape and size
                    // change together.
                    scale = (proportion1 * (1f - percentage) + proportion2 * percentage) * linearscale;
                    angle += rotationspeed;
                }

                currentframe++;
            }
        }

        /// <summary>
        /// A coloured streak that falls from above the screen; Update reports whether it is still
        /// visible.
        /// </summary>
        public class MenuLine {
            private float x;

            private float y;

            private float speed;

            private Color color;

            public MenuLine(float newspeed, Color newcolor) {
                speed = newspeed;
                color = newcolor;
                // Picks a random angle between 0 and 90 degrees and takes 1 - sin of it, which
                // falls between 0 and 1 and is more often near 0, so lines gather toward the left
                // edge within the left half of the screen. Example: NextDouble 0.5 gives 45
                // degrees, 1 - 0.707 = 0.293, so x is about 117 on an 800-wide screen.
                x = (int) ((1.0 - Math.Sin(rand.NextDouble() * MathHelper.ToRadians(90f))) * screenwidth / 2.0);
                // Starts one texture height (128) above the top edge so the line slides into view.
                y = -128f;
            }

            public bool Update() {
                y += speed * 60f;
                // The drawn length is speed * 60 * 30, so the line stays alive until its top has
                // passed below the screen by that length plus 10. Example: speed 0.1 moves 6
                // pixels per call, length 180, alive while y < screenheight + 190.
                return y < screenheight + speed * 60f * 30f + 10f;
            }

            /// <summary>
            /// Draws a 3 x 128 slice of the texture stretched so its height equals speed * 60 * 30.
            /// In the secret background the position is mirrored against fixed 800 and 600: x is
            /// doubled and measured from the right, and y from the bottom, so lines rise instead of
            /// fall and are drawn twice as wide.
            /// </summary>
            public void Draw(SpriteBatch spriteBatch, Texture2D texture, bool secretbg) {
                if (!secretbg) {
                    spriteBatch.Draw(texture, new Vector2(x, y), new Rectangle(0, 128, 3, 128), color, 0f, Vector2.Zero,
                        new Vector2(0.5f, speed * 60f * 30f / 128f), SpriteEffects.None, 0f);
                    return;
                }

                spriteBatch.Draw(texture, new Vector2(800f - x * 2f, 600f - y),
                    new Rectangle(0, 128, 3, 128), color, 0f, Vector2.Zero, new Vector2(1f, speed * 60f * 30f / 128f),
                    SpriteEffects.None, 0f);
            }
        }

        /// <summary>
        /// Data for one menu dialog; UpdateYesNo adds the two choices and their callbacks.
        /// </summary>
        public class MenuMessage {
            public string name;

            public string message;

            public string texturename;

            public Rectangle texturerect;

            public Color color1;

            public Color color2;

            public int background;

            public bool externalmessage;

            public bool isYesNo;

            public string choice1;

            public string choice2;

            public string downloadURL;

            public int yesnocursor;

            public Func<SaveLoad.WindowHandle, bool> onYes;

            public Func<SaveLoad.WindowHandle, bool> onNo;

            /// <summary>
            /// Leaves every field at its default, so strings stay null and yesnocursor is 0, unlike
            /// the full constructor.
            /// </summary>
            public MenuMessage() {
            }

            public MenuMessage(string name, string message, string texturename, Rectangle texturerect, Color color1,
                Color color2, int background) {
                this.name = name;
                this.message = message;
                this.texturename = texturename;
                this.texturerect = texturerect;
                this.color1 = color1;
                this.color2 = color2;
                this.background = background;
                externalmessage = false;
                isYesNo = false;
                downloadURL = "";
                choice1 = "";
                choice2 = "";
                // The yes/no cursor starts on the second position.
                yesnocursor = 1;
                onYes = null;
                onNo = null;
            }

            /// <summary>
            /// Only the first call has an effect; the isYesNo guard keeps the suffix from being
            /// appended again to the message on later calls.
            /// </summary>
            public void UpdateYesNo(string s1, string s2, string url, Func<SaveLoad.WindowHandle, bool> yesfunction,
                Func<SaveLoad.WindowHandle, bool> nofunction) {
                if (isYesNo) {
                    return;
                }

                isYesNo = true;
                choice1 = s1;
                choice2 = s2;
                downloadURL = url;
                message += "` ` ` ";
                onYes = yesfunction;
                onNo = nofunction;
                yesnocursor = 1;
            }
        }

        /// <summary>
        /// A text menu entry whose label lives in font string slots: slot index + 2 holds its
        /// inactive text, and slot 0 holds the single highlighted entry shared by all items.
        /// </summary>
        public class EditMenuItem {
            private string name;
            public bool arrows;
            private int layer;
            public int index;
            public int fontlayer = 2;
            public Color inactivecolor;
            public Color activecolor;
            private Font font;
            private int yoffset;
            private int xoffset;
            public bool active;
            public Rectangle intersectionrect;
            private FontEffect middleeffect;
            public bool refresh;

            public EditMenuItem(int Layer, int Index, string Name, int XOffset, int YOffset, bool Arrows,
                Color InactiveColor, Color ActiveColor, Font Font, FontEffect effect = FontEffect.None) {
                active = false;
                middleeffect = effect;
                font = Font;
                name = Name;
                layer = Layer;
                index = Index;
                activecolor = ActiveColor;
                inactivecolor = InactiveColor;
                yoffset = YOffset;
                xoffset = XOffset;
                arrows = Arrows;
                refresh = true;
                // The mouse hit box is 400 by 20, centred horizontally on the item. Example: on
                // 800 x 600 with offsets 0 and 40, it is (200, 330, 400, 20).
                intersectionrect = new Rectangle(screenwidth / 2 - 200 + XOffset, screenheight / 2 + YOffset - 10, 400,
                    20);
                // Registers each new item in the shared editmenuitems list as soon as it is built.
                editmenuitems.Add(this);
            }

            /// <summary>
            /// Strips spaces only while both ends are spaces, so "  a" keeps its leading spaces. It
            /// then lowers the size one step at a time from 30 until the measured width is 300 or
            /// less; there is no lower bound on the loop.
            /// </summary>
            public int GetFontSize() {
                int fontsize = 30;
                string trimmedname = name;
                while (trimmedname.Length > 0 && trimmedname[0] == ' ' && trimmedname[trimmedname.Length - 1] == ' ') {
                    trimmedname = trimmedname.Remove(trimmedname.Length - 1).Remove(0, 1);
                }

                for (; Font.GetStringWidth(trimmedname, fontsize) > 300; fontsize--) {
                }

                return fontsize;
            }

            /// <summary>
            /// Default overload: no colour override, Point appear effect and Flame font effect.
            /// </summary>
            public void Update(int menucursor, short clicked, Input input, string newname) {
                Update(menucursor, clicked, input, newname, false, Color.Black, AppearEffect.Point, FontEffect.Flame);
            }

            public void Update(int menucursor, short clicked, Input input, string newname, bool overridecolor,
                Color coloroverride, AppearEffect effect, FontEffect fonteffect) {
                var color = activecolor;
                if (overridecolor) {
                    color = coloroverride;
                }

                // Turns a mouse click into a key press: plain items get Select, arrow items get
                // Left or Right depending on which half of the screen the mouse is on.
                if (clicked == input.push && !arrows) {
                    input.OverrideKey("Select");
                }

                if (arrows && clicked == input.push) {
                    if (input.MouseX() < screenwidth / 2) {
                        input.OverrideKey("Left");
                    }
                    else {
                        input.OverrideKey("Right");
                    }
                }

                float sizescale = 1f;
                // Text on edit page 1 is drawn at 90 percent, for example a fitted size of 30
                // becomes 27.
                if (editpage == 1) {
                    sizescale = 0.9f;
                }

                // Redraws the inactive label only when the text changes or refresh is set, and
                // clears active so the highlighted version is drawn again below. The move sound is
                // skipped when a colour override is used.
                if (newname != name || refresh) {
                    refresh = false;
                    if (!overridecolor) {
                        Sound.Play("menumove", 1f);
                    }

                    name = newname;
                    active = false;
                    var trimmedname = name;
                    // Leading and trailing spaces are stripped separately here, unlike the paired
                    // trimming in GetFontSize.
                    while (trimmedname.Length > 0 && trimmedname[0] == ' ') {
                        trimmedname = trimmedname.Remove(0, 1);
                    }

                    while (trimmedname.Length > 0 && trimmedname[trimmedname.Length - 1] == ' ') {
                        trimmedname = trimmedname.Remove(trimmedname.Length - 1, 1);
                    }

                    var inactiveleft = "";
                    string inactiveright = "";
                    if (arrows) {
                        inactiveleft = font.L() + " ";
                        inactiveright = " " + font.R();
                    }

                    // Erases this item's own slot before drawing so labels do not stack.
                    font.EraseStrings(fontlayer, index + 2, effect, 0f);
                    font.DrawStringCenter(fontlayer, index + 2, inactiveleft + trimmedname + inactiveright,
                        new Vector2(screenwidth / 2 + xoffset, screenheight / 2 + yoffset), inactivecolor,
                        (int) (GetFontSize() * sizescale), (int) (30f * sizescale), effect, 0f, middleeffect);
                }

                // Items not under the cursor drop their active flag, so the highlight is redrawn
                // when the cursor returns.
                if (menucursor != index) {
                    active = false;
                    return;
                }

                // The highlight is already drawn; skipping avoids redrawing it every frame.
                if (active) {
                    return;
                }

                // Erasing slot 0 removes whichever item was highlighted before. The highlighted
                // text uses the untrimmed name.
                font.EraseStrings(fontlayer, 0, effect, 0f);
                var activeleft = "";
                string activeright = "";
                if (arrows) {
                    activeleft = font.L() + " ";
                    activeright = " " + font.R();
                }

                font.DrawStringCenter(fontlayer, 0, activeleft + name + activeright,
                    new Vector2(screenwidth / 2 + xoffset, screenheight / 2 + yoffset), color,
                    (int) (GetFontSize() * sizescale), (int) (30f * sizescale), effect, 0f, fonteffect);
                active = true;
            }
        }

        /// <summary>
        /// Checks which weapon ids are in the combination, runs any special effects, and then
        /// creates the actual CombinedShotSpawnerBoki either at once or after a countdown.
        /// </summary>
        public class CombinedShotSpawnerBokiDelay : PlayerShot {
            private bool[] typesb;

            public bool noincreaseuses;

            public bool noplayeranim;

            public int overrideplayeranim = -1;

            private int spawndelay = -1;

            private int[] weapons2;

            private int[] weaponsmod2;

            private int[] fullweapons2;

            private float shootangle;

            /// <summary>
            /// weapons and fullweapons are kept as references, while weaponsmod is cloned. Only ids
            /// 0 to 9 mark typesb, and the loop at the lightning branch indexes weapons by the
            /// length of fullweapons, so weapons must be at least that long.
            /// </summary>
            public CombinedShotSpawnerBokiDelay(int[] weapons, int[] weaponsmod, int[] fullweapons) {
                weapons2 = weapons;
                fullweapons2 = fullweapons;
                typesb = new bool[numweapons];
                for (int i = 0; i < fullweapons.Length; i++) {
                    if (fullweapons[i] >= 0 && fullweapons[i] < 10) {
                        typesb[fullweapons[i]] = true;
                    }
                }

                weaponsmod2 = (int[]) weaponsmod.Clone();
                GetCooldownBoki(typesb, true);
                // When weapon 6 is present without 1 and 7, the normal shooting animation is
                // replaced: pose 10 on the ground, 14 in the air.
                if (!typesb[1] && typesb[6] && !typesb[7]) {
                    noplayeranim = true;
                    if (player.onground) {
                        overrideplayeranim = 10;
                    }
                    else {
                        overrideplayeranim = 14;
                    }
                }

                // The combination 0, 4, 9 becomes a lightning chaser using the mods of weapons 4
                // and 9; the last match in the array wins, and a missing weapon leaves its mod at
                // 0. This shot is flagged deleted and framesuntilshot is set to -1.
                if (typesb[0] && typesb[4] && typesb[9]) {
                    int plasmamod = 0;
                    int wavemod = 0;
                    for (int j = 0; j < fullweapons.Length; j++) {
                        if (weapons[j] == 4) {
                            wavemod = weaponsmod[j];
                        }

                        if (weapons[j] == 9) {
                            plasmamod = weaponsmod[j];
                        }
                    }

                    var lightningChaser = new LightningChaser(position, fullweapons, plasmamod, wavemod);
                    delete = true;
                    framesuntilshot = -1;
                    // Underwater (but not in lava) or in rain, a second chaser is made and the two
                    // are turned 0.2 radians, about 11.5 degrees, to opposite sides.
                    if (IsUnderWater(player.positioncenter()) && !waterIsLava || IsWeather(WeatherEffect.Rain)) {
                        lightningChaser.speed2 = RotateVectorAroundPoint(lightningChaser.speed2, Vector2.Zero, 0.2f);
                        lightningChaser = new LightningChaser(position, fullweapons, plasmamod, wavemod);
                        delete = true;
                        framesuntilshot = -1;
                        lightningChaser.speed2 = RotateVectorAroundPoint(lightningChaser.speed2, Vector2.Zero, -0.2f);
                    }
                }
                else {
                    // Every combination that is not 0, 4, 9 locks the player for 25 frames.
                    player.lockedframes = 25;
                }

                if (typesb[0] && typesb[3] && typesb[9]) {
                    SetCooldown(15f);
                    new ChameleonSting(position, fullweapons, 0f, false);
                    delete = true;
                    framesuntilshot = -1;
                }

                // With 1 and 5 but not 7, the sword takes its mod from the first of the player's
                // three slots that is not empty, 1 or 5. Example: weapons {1, 5, 2} stop at slot 2
                // and use weaponmod[2]; if no slot qualifies the mod is 0.
                if (typesb[1] && typesb[5] && !typesb[7]) {
                    int swordmod = 0;
                    int i;
                    for (i = 0; i < 3 && (player.weapon[i] < 0 || player.weapon[i] == 1 || player.weapon[i] == 5);
                        i++) {
                    }

                    if (i < 3) {
                        swordmod = player.weaponmod[i];
                    }

                    new Sword(Vector2.Zero, 0, weapons, fullweapons, swordmod);
                    delete = true;
                    framesuntilshot = -1;
                    noplayeranim = true;
                    overrideplayeranim = -1;
                }
            }

            /// <summary>
            /// A negative spawndelay marks the first call. That call sets the position to the
            /// player's hand and plays the ring effect for combinations 6, 0, 2 or 6, 5, 9. With
            /// weapon 9 the delay becomes 40, so this call returns early and Update calls Init
            /// again at zero, which skips this block and fires from the position saved now.
            /// </summary>
            public override void Init() {
                if (spawndelay < 0) {
                    position = player.position + player.handpos;
                    if (typesb[6] && typesb[0] && typesb[2] || typesb[6] && typesb[5] && typesb[9]) {
                        var ringlimit = 3;
                        // With 9 the loop makes rings 1 to 4 and delays the shot; otherwise rings
                        // 1 and 2 and three roars at falling pitch.
                        if (typesb[9]) {
                            spawndelay = 40;
                            ringlimit = 5;
                        }
                        else {
                            Sound.LoadAndPlay("zerynexroar", 1f, -1f);
                            Sound.LoadAndPlay("zerynexroar", 1f, -0.75f);
                            Sound.LoadAndPlay("zerynexroar", 1f, -0.5f);
                        }

                        ShakeScreen(20, 5f);
                        FreezeForFrames(5);
                        Color color;
                        if (typesb[0]) {
                            color = new Color(byte.MaxValue, 128, 0);
                        }
                        else {
                            color = Color.White;
                        }

                        // Each ring has brickheight particles whose directions are spaced 6
                        // degrees apart (j / 60 of a turn). Normally ring i moves at 1 / i, so
                        // ring 2 has speed 15; with 9 the speed is i / 5, so later rings are
                        // faster, and the hue cycles every 30 particles.
                        for (int i = 1; i < ringlimit; i++) {
                            for (int j = 0; j < brickheight; j++) {
                                float ringspeed = 1f / i;
                                if (typesb[9]) {
                                    color = Main.HSV(j / 30f, 0.7f, 1f, 1f);
                                    ringspeed = i / 5f;
                                }

                                var winddir = AngleToVector(6.28318548f * j / 60f);
                                var ringparticle = new ParticleSp(ParticleSpType.Wind) {
                                    position = position,
                                    position2 = position,
                                    speed = winddir * 30f * ringspeed
                                };
                                if (typesb[0]) {
                                    ringparticle.speed2 = winddir * 15f * ringspeed;
                                }
                                else {
                                    ringparticle.speed2 = winddir * 28f * ringspeed;
                                }

                                ringparticle.customlasercolor = true;
                                // The target colour is the inverse of the ring colour; orange
                                // (255, 128, 0) becomes about (0, 0.5, 1).
                                ringparticle.colortarget = new Color(1f - color.R / 255f, 1f - color.G / 255f,
                                    1f - color.B / 255f);
                                ringparticle.wrap = false;
                                ringparticle.deletetime = 1;
                                if (typesb[0]) {
                                    ringparticle.laserwidth *= 10f;
                                    // Outer rings fade more slowly: ring 1 uses 0.025 and ring 2
                                    // uses 0.0125.
                                    ringparticle.deletespeed = 1f / (40 * i);
                                }
                                else {
                                    ringparticle.laserwidth *= 5f;
                                    ringparticle.deletespeed = 0.025f;
                                }
                            }
                        }

                        if (typesb[0]) {
                            Sound.Play("bossexplode", 1f, 1f, true, position);
                            Sound.Play("harshlaser", 1f, 0f, true, position);
                            Sound.Play("konthetlaser", 1f, 1f, true, position);
                            Sound.Play("crash", 1f, -1f, true, position);
                        }
                        else {
                            Sound.Play("shine", 1f, -0.8f, true, position);
                        }
                    }
                }

                if (spawndelay > 0) {
                    return;
                }

                // Reads the player's aim at firing time, so with a delay it is the angle after the
                // 40 frames. The angle is converted from degrees, and acceptangle is false.
                shootangle = player.shootangle;
                new CombinedShotSpawnerBoki(weapons2, weaponsmod2, fullweapons2, position,
                    MathHelper.ToRadians(shootangle), false);
                base.Init();
                delete = true;
            }

            /// <summary>
            /// Counts down only while positive; reaching zero fires through Init. A delay of -1 or
            /// 0 does nothing here.
            /// </summary>
            public override void Update() {
                if (spawndelay <= 0) {
                    return;
                }

                spawndelay--;
                if (spawndelay == 0) {
                    Init();
                }
            }

            public override void Collision(bool isenemy) {
            }
        }

        public partial class CombinedShotSpawnerBoki : PlayerShot {
            /// <summary>
            /// Starts the tornado timer at a random value from 0 to 0.99 in steps of 0.01, and
            /// takes the facing direction from the player at construction.
            /// </summary>
            private float tornadotimer = rand.Next(0, 100) / 100f;
            private int tornadodirection = player.direction;
            private bool[] typesb = new bool[numweapons];
            private int[] types;
            private int[] typesmod;
            private int spindirection = 1;
            private float cooldown;
            private int movementtype;
            private bool colliding;
            private bool collidinglastframe;
            private bool subdetonator;
            private int grenadetimer;
            private Main.ParticleSp fire;
            private Main.ParticleSp laser;
            private List<ParticleSp> otherlasers;
            private int graphictimer;
            private Vector2 tornadovel;
            private Vector2 stuckto;
            private Enemy stucktoenemy;
            private int stucktimer;
            public bool detonateoncontact;
            private Particle distort;
            private bool straight;
            private bool norotate;
            private bool carrot;
            private int numbounces;
            private bool mainwire;
            private int wirenum;
            private float remotespeedlimit = 5f;
            public CombinedShotSpawnerBoki LightningTarget;
            public CombinedShotSpawnerBoki LightningTarget2;

            /// <summary>
            /// Spawns at the player's hand with angle 0, acceptangle false and the current shotid.
            /// </summary>
            public CombinedShotSpawnerBoki(int[] weapons, int[] weaponsmod, int[] fullweapons) {
                position = player.position + player.handpos;
                CombinedShotSpawnerInit(weapons, weaponsmod, fullweapons, position, 0f, false, shotid);
            }

            /// <summary>
            /// Uses the given spawn position and angle with the current shotid.
            /// </summary>
            public CombinedShotSpawnerBoki(int[] weapons, int[] weaponsmod, int[] fullweapons, Vector2 spawnposition,
                float shootangle, bool acceptangle) {
                CombinedShotSpawnerInit(weapons, weaponsmod, fullweapons, spawnposition, shootangle, acceptangle,
                    shotid);
            }

            /// <summary>
            /// Same as the previous constructor, but with an explicit shot id.
            /// </summary>
            public CombinedShotSpawnerBoki(int[] weapons, int[] weaponsmod, int[] fullweapons, Vector2 spawnposition,
                float shootangle, bool acceptangle, int newshotid) {
                CombinedShotSpawnerInit(weapons, weaponsmod, fullweapons, spawnposition, shootangle, acceptangle,
                    newshotid);
            }
        }
    }
}
