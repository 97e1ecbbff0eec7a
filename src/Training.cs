/*
 * Runs the training level's scripted scenes and the game's endings, and all of them share one set
 * of static fields. Init resets that state and loads textures, and InitGameEnd adds the ending
 * state on top. Update advances one frame and picks exactly one branch: the ending, the post-level
 * talk when begindialogue is set, the intro while the player lacks control, or area hints while
 * they have it. Each script is a step counter, cutscenestep, that moves on when dialoguedelay has
 * been lowered to -20 and a push arrives, though some steps advance by themselves or fire events
 * at set values of dialoguedelay. DrawBG, Draw and DrawFluxTitle read the same fields
 * (screenpercent, doorframe, transitionpercent, the Savant figure's fade and animation) to draw
 * the room, its screen, the characters and the ending overlays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace kitty
{
    /// <summary>
    /// All state is static, so only one training scene or ending can run at a time. Init has to
    /// reset it before each run, because values left from a previous run, such as cutscenestep,
    /// doorframe or programpercent, are otherwise read as they stand.
    /// </summary>
    internal class Training
    {
        /// <summary>
        /// Selects the ending path. When true, Update runs UpdateGameEnd, and Draw adds DrawGameEnd
        /// and DrawGameEndTopLayer, instead of the tutorial scripts and hint boxes.
        /// </summary>
        public static bool gameEndCutscene = false;
        /// <summary>
        /// Brightness of the blue circuit backdrop in DrawGameEnd; at 0 that method returns without
        /// drawing. Once an Arikan script makes it nonzero, it grows by 1/120 per update until it
        /// is clamped at 1.
        /// </summary>
        public static float circuitpercent = 0f;
        /// <summary>
        /// Set by the normal Arikan script at its thirteenth step. While true, UpdateGameEnd raises
        /// programpercent each update and plays the shutdown, error and teleport cues as it crosses
        /// its thresholds.
        /// </summary>
        private static bool startprogramming = false;
        /// <summary>
        /// Once true, UpdateGameEnd raises fadeoutpercent every update and the scripts stop
        /// accepting pushes, so the scene can only run on to the menu or the next level.
        /// </summary>
        private static bool fadingout = false;

        /// <summary>
        /// Drives the closing overlay in DrawGameEndTopLayer. From 0 to 1 a black cover and the end
        /// card fade in at its square; from 2 to 3 a second black cover hides the card.
        /// UpdateGameEnd returns to the menu once it passes 3, or once it passes 1 in the normal
        /// Arikan ending.
        /// </summary>
        public static float fadeoutpercent = 0f;

        /// <summary>
        /// Progress from 0 to 1 of the boss dissolve in the Arikan ending, and of the static over
        /// the fortress in the hard Savant ending. UpdateGameEnd clamps it at 1, which is also the
        /// moment the boss is released to fall.
        /// </summary>
        private static float programpercent = 0f;

        /// <summary>
        /// Boss sprite anchor for the Arikan ending. It starts at (0, 200) and, once programpercent
        /// passes 1, falls under gravity onto y 415.
        /// </summary>
        private static Vector2 enemyposition = Vector2.Zero;
        /// <summary>
        /// Falling weapon pieces. InitGameEnd creates this list only for the Arikan ending, which
        /// is why UpdateGameEnd checks it for null before looping in the Robots ending.
        /// </summary>
        private static List<EnemyWeapon> enemyweapons = null;
        private static Vector2 enemyspeed = Vector2.Zero;
        /// <summary>
        /// Latches once the boss lands, so the landing sounds and the shake fire a single time.
        /// </summary>
        private static bool enemyhitground = false;
        private static Texture2D enemygraphic = null;

        /// <summary>
        /// End card faded in by DrawGameEndTopLayer. The hard Arikan ending stretches it over the
        /// whole screen; the Robots ending draws a 512-pixel square of it at (144, 44).
        /// </summary>
        private static Texture2D continuegraphic = null;

        /// <summary>
        /// savantmovement is the horizontal speed the Savant figure eases toward while its
        /// animation is 2; savantspeed is the current speed, applied to savantpos at 0.7 of its
        /// value per update.
        /// </summary>
        private static float savantmovement = 0f;
        private static float savantspeed = 0f;

        /// <summary>
        /// Vertical shake strength for DrawGameEnd. The boss landing sets it to 2, and it drops by
        /// 1/60 per update, so it has died out 120 updates later.
        /// </summary>
        private static float shakepercent = 0f;

        public enum EndingType { Arikan, Robots };

        /// <summary>
        /// Read by Init and by every ending branch to pick textures, scripts and overlays; Init
        /// itself does not set it.
        /// </summary>
        public static EndingType endingtype = EndingType.Arikan;

        /// <summary>
        /// In the tutorial and the Arikan ending this holds the room background. For the Robots
        /// ending, Init loads the fortress core image into it instead, and DrawBG draws that image
        /// through virsfx.
        /// </summary>
        private static Texture2D bokihouse = null;
        private static Texture2D bokihousedoor = null;
        /// <summary>
        /// Index of the current line in whichever script is running. Each script increments it
        /// before its switch, so case 1 is the first line shown and 0 means not started yet.
        /// </summary>
        private static int cutscenestep = 0;

        /// <summary>
        /// Room texture for the Savant player. Besides the background it holds the clock hand
        /// strips from y 600 down and a right-edge column that lies past the screen width.
        /// </summary>
        private static Texture2D savanthouse = null;

        /// <summary>
        /// Shader chosen in Init by player type for the Robots ending; DrawBG applies it only in
        /// hard mode.
        /// </summary>
        private static Effect virsfx = null;

        /// <summary>
        /// Boxes removed by ClearDialogue are only Deleted. They stay in this list until their own
        /// Update returns true inside Update.
        /// </summary>
        private static List<DialogueBox> dialogue = new List<DialogueBox>();
        /// <summary>
        /// Counter lowered once per update by whichever script branch is active. Each script sets
        /// it when a line starts and accepts the next push only once it reaches -20, so a line that
        /// sets 70 waits 90 updates before a push counts.
        /// </summary>
        public static int dialoguedelay = 0;

        /// <summary>
        /// Shared generator for enemy placement, static particles and noise offsets.
        /// GetSavantHouseScreen makes its own seeded instance instead.
        /// </summary>
        private static Random rand = new Random();

        /// <summary>
        /// Two endpoints with separate velocities, kept length apart. Because this is a struct,
        /// UpdateGameEnd copies each list entry, changes the copy and then writes it back.
        /// </summary>
        private struct EnemyWeapon
        {
            public Vector2 pos1, pos2, speed1, speed2;
            public Rectangle graphic;
            public float offset, length;
        }

        /// <summary>
        /// Animation clock. It is incremented at the start of every Update and reset to 0 when a
        /// transition ends, which restarts the staggered reveal of metal tiles.
        /// </summary>
        private static int frame = 0;

        /// <summary>
        /// Door animation frame. 0 is closed and 35 is held open; DrawDoorPart shows sheet frame
        /// doorframe - 1. Values in between count up while the door opens and down while it closes.
        /// </summary>
        private static float doorframe = 0f;
        private static Texture2D flux = null;
        /// <summary>
        /// Progress of the static wipe. GetHouseBrightness fades the room out as this goes from 1/3
        /// to 2/3. The Robots Savant script reuses it, up to 0.5, as a black cover.
        /// </summary>
        public static float transitionpercent = 0f;
        private static bool transitioning = false;
        /// <summary>
        /// State of the hint sequence. It records which hint box last fired so that each hint shows
        /// once; it is -1 after Init, and BokiHintText and SavantHintText give the numbers their
        /// own meanings.
        /// </summary>
        public static int lastdialogue = -1;

        /// <summary>
        /// savantfade follows savantfadetarget in Update. Fading in jumps straight to the target;
        /// fading out eases down by a tenth of the gap plus 0.01 per update.
        /// </summary>
        private static float savantfade = 0f;
        private static float savantfadetarget = 0f;
        /// <summary>
        /// savantpos is in screen x and world y; Draw adds the camera offset to x.
        /// </summary>
        private static Vector2 savantpos = Vector2.Zero;
        /// <summary>
        /// savantanim selects a row of Main.Player.savantanimation and savantframe is the position
        /// within it. savantreverse plays the row backwards, and savantdirection mirrors the
        /// sprite.
        /// </summary>
        private static int savantanim = 0;
        private static float savantframe = 0f;
        private static bool savantreverse = false;
        private static bool savantdirection = false;

        /// <summary>
        /// cutinposition slides the picture panel in over 30 updates. cutinalpha darkens the
        /// panel's second layer in steps of 3 and stops at 129.
        /// </summary>
        private static float cutinposition = 0f;
        private static byte cutinalpha = 0;

        private static float randflicker = 0f;

        /// <summary>
        /// Which room DrawBG and Draw render. Savant also turns on the particle outlines of the
        /// monitors in Update.
        /// </summary>
        private enum HouseDisplayType { Boki, Savant };
        /// <summary>
        /// 0 means the double-jump hint timer has not started. Once set to 1 it counts up on every
        /// hint update, and the hint shows when it passes 900 while the player stands in its box.
        /// </summary>
        public static int timebeforehint = 0;
        /// <summary>
        /// Set in Update once 15 super-shot kills are made and no live enemy is left in the counted
        /// band; it stops further spawning.
        /// </summary>
        public static bool cleared = false;
        public static bool active = false;
        /// <summary>
        /// How far the in-room screen is open, from 0 closed to 1 full. It scales the screen
        /// image's width and brightness and the edge particles, and it dims the room by up to 30
        /// percent.
        /// </summary>
        public static float screenpercent = 0f;
        /// <summary>
        /// Teleport-out progress after the post-level talk. Both finish paths add 0.04 per update
        /// and switch to the menu at their own threshold.
        /// </summary>
        private static float playerteleport = 0f;

        /// <summary>
        /// 256 by 256 target that DrawFluxTitle redraws and DrawBG pastes onto the room's screen.
        /// </summary>
        private static RenderTarget2D fluxtitle;
        /// <summary>
        /// Picks the post-level conversation: 0 normal, 1 when hit points fell to 10 or below, 2
        /// when the last area was cleared while Main.unlockedanymetalblocks was false.
        /// </summary>
        private static int tutorialcutscenevariation = 0;

        /// <summary>
        /// Only kills made while inlastarea is true are counted. The super-shot count drives enemy
        /// spawning and the clear check; the other count triggers the last Boki hint.
        /// </summary>
        private static int enemieskilledwithsupershot = 0;
        private static int enemieskilledwithoutsupershot = 0;
        /// <summary>
        /// Compared with 10 in BokiHintText to show the weapon switch hint. It is reset in Init but
        /// incremented elsewhere.
        /// </summary>
        public static int helplessexchikkeskilled = 0;

        /// <summary>
        /// When true, Update runs the post-level talk instead of hints. In this file it is only
        /// read, and reset by Init.
        /// </summary>
        public static bool begindialogue = false;

        /// <summary>
        /// Set when the player reaches the last hint box. It enables enemy spawning in Update and
        /// both kill counters.
        /// </summary>
        public static bool inlastarea = false;
        /// <summary>
        /// Latches once any pickup has been seen, so the pickup hint keeps priority over the shoot
        /// hint afterwards.
        /// </summary>
        private static bool itemdropped = false;
        private static HouseDisplayType houseDisplayType = HouseDisplayType.Boki;
        /// <summary>
        /// Looping noise started at the intro's transition. Update scales its volume while
        /// transitioning, and the intro stops it two lines later.
        /// </summary>
        private static SoundEffectInstance sound = null;
        /// <summary>
        /// Scale used for the camera in Draw and for the circuit backdrop sampling. 1 means no
        /// zoom, and only the Arikan fade-out lowers it.
        /// </summary>
        private static float zoom = 1f;

        /// <summary>
        /// Sets up the ending after Init has reset the shared fields. It must run after Init: Init
        /// sets screenpercent to 0, and this sets it to 1 so the room screen starts fully open. The
        /// end card depends on hard mode and on the ending type.
        /// </summary>
        public static void InitGameEnd(ContentManager content, GraphicsDevice device)
        {
            enemyspeed = Vector2.Zero;
            // Only the Arikan ending places the boss and creates the weapon list; the Robots
            // ending instead darkens the level lighting for the Boki player.
            if (endingtype == EndingType.Arikan)
            {
                enemyposition = new Vector2(0, 200);
                enemyweapons = new List<EnemyWeapon>();
            }
            else
            {
                if (Main.player is Main.Boki)
                    Main.bg.lightingtype = Main.LightingType.Dark;
            }
            startprogramming = false;
            enemyhitground = false;
            programpercent = 0f;
            circuitpercent = 0f;
            screenpercent = 1f;
            savantmovement = 0f;
            savantspeed = 0f;
            fadingout = false;
            fadeoutpercent = 0f;
            shakepercent = 0f;
            // Every ending starts the player at x 340; the scripts move them from there.
            Main.player.position.X = 340;
            if (Main.hardmode)
                enemygraphic = content.Load<Texture2D>("bosses\\fortressvirs-ending");
            else
                enemygraphic = content.Load<Texture2D>("bosses\\fortressvirs-ending");
            if (Main.hardmode && endingtype == EndingType.Arikan)
                continuegraphic = content.Load<Texture2D>("congratulations");
            else
                continuegraphic = content.Load<Texture2D>("continued");
            zoom = 1f;
        }
        /// <summary>
        /// Runs once per Update, after dialoguedelay has been lowered. It empties the weapon slots
        /// and advances the boss dissolve and fall, the weapon pieces, the Savant drift, the shake
        /// and the fade. It then hands the frame to the one script that matches the ending type,
        /// the player type and hard mode.
        /// </summary>
        public static void UpdateGameEnd(Font font, Input input, bool pushed)
        {
            // The weapon slots are cleared every update so the player cannot fire during the
            // ending.
            Main.player.weapon[0] = -1;
            Main.player.weapon[1] = -1;
            Main.player.weapon[2] = -1;


            float olddelay;
            // programpercent climbs by 1/150 per update, so the dissolve takes 150 updates.
            // olddelay keeps last update's value so each cue fires only when its threshold is
            // crossed: shutdown at 1/9 (update 17), error every third frame in between, teleport
            // at 8/9 (update 134).
            if (startprogramming)
            {
                olddelay = programpercent;
                programpercent += 1f / 150f;
                if (programpercent > 1f / 9f && olddelay <= 1f / 9f)
                {
                    Sound.Play("shutdown2", 1, 0f);
                    Sound.Play("shutdown2", 1, -1f);
                }
                if (programpercent < 8f / 9f && programpercent > 1f / 9f)
                    if (frame % 3 == 0)
                        Sound.Play("error", 1f, Main.RandUnit());
                if (programpercent > 8f / 9f && olddelay <= 8f / 9f)
                {
                    Sound.Play("teleport", 1f, 0f);
                    Sound.Play("teleport", 1f, -0.5f);
                }
            }
            // Once past 1 the boss falls. Speed grows by 0.2 per update and the floor check comes
            // before the move, so from y 200 it lands on update 47. There it snaps to 415, stops,
            // sets the shake and plays the crash sounds once.
            if (programpercent > 1f)
            {
                programpercent = 1f;
                if (!enemyhitground)
                {
                    enemyspeed.Y += 0.2f;
                    if (enemyposition.Y >= 415)
                    {
                        enemyposition.Y = 415;
                        enemyspeed.Y = 0;
                        enemyhitground = true;
                        if (Main.hardmode)
                            shakepercent = 2f;
                        else
                            shakepercent = 2f;
                        Sound.Play("crash", 1, -1f);
                        Sound.Play("crash", 1, 0f);
                        Sound.Play("crash", 1, 1f);
                        Sound.Play("explode2", 1, -1f);
                        Sound.Play("explode2", 1, 0f);
                        Sound.Play("lightning", 1, -1f);
                        Sound.Play("flame", 1, -1f);
                        Sound.Play("mechstep", 1, -1f);
                    }
                    enemyposition += enemyspeed;
                }
            }
            // Each piece moves only once the dissolve has finished. Endpoints fall with gravity
            // and bounce off y 465 at half speed. The thump volume is clamp(speed / 2 - 1, 0, 1) *
            // 0.8, so a hit at speed 3 plays at 0.4 and a hit at 2 or less is silent.
            if (enemyweapons != null)
                for (int m = 0; m < enemyweapons.Count(); m++)
                {
                    EnemyWeapon w = enemyweapons[m];
                    if (programpercent >= 1f)
                    {
                        w.pos1 += w.speed1;
                        w.pos2 += w.speed2;
                        w.speed1.Y += 0.2f;
                        w.speed2.Y += 0.2f;
                        if (w.pos1.Y >= 465)
                        {
                            w.pos1.Y = 465;
                            Sound.Play("yolomowalk", MathHelper.Clamp(w.speed1.Y / 2f - 1f,0,1)*0.8f);
                            w.speed1.Y *= -0.5f;
                        }
                        if (w.pos2.Y >= 465)
                        {
                            w.pos2.Y = 465;
                            Sound.Play("yolomowalk", MathHelper.Clamp(w.speed2.Y / 2f - 1f, 0, 1) * 0.8f);
                            w.speed2.Y *= -0.5f;
                        }
                    }
                    // After moving, the endpoints are set back length apart along their current
                    // angle around their midpoint. The piece therefore stays rigid while each end
                    // bounces on its own, and the changed copy is stored back into the list.
                    float olddegree = Main.AngleTo(w.pos1, w.pos2);
                    Vector2 middle = (w.pos1 + w.pos2) / 2;
                    w.pos2 = middle + Main.AngleToVector(olddegree) * w.length / 2;
                    w.pos1 = middle - Main.AngleToVector(olddegree) * w.length / 2;
                    enemyweapons[m] = w;
                }
            // 0.7 scales both the Savant figure's drift and the Arikan zoom and fade rates below.
            float factor = 0.7f;
            // The figure accelerates toward savantmovement only while animation 2 plays, closing a
            // tenth of the gap per update; its position keeps changing at whatever speed it has.
            if (savantanim == 2)
                savantspeed += (savantmovement - savantspeed) / 10f;
            savantpos.X += savantspeed * factor;
            shakepercent -= 0.1f / 6f;
            if (shakepercent < 0f) shakepercent = 0f;
            if (fadingout)
            {
                // The ending music starts on the first fading update, while fadeoutpercent is
                // still 0.
                if (fadeoutpercent == 0f)
                {
                    if (endingtype == EndingType.Robots)
                        Sound.MusicPlay(0, 4, 700, true, 700);
                    else
                        Sound.MusicPlay(0, 4, 500, true, 500);
                }
                // Robots: the cover reaches 1 after 170 updates and 3 after 510.
                if (endingtype == EndingType.Robots)
                {
                    fadeoutpercent += 1f / 170f;
                }
                else
                {
                    // Arikan: zoom shrinks by 0.7 * 13/8000, about 0.00114, per update, so the
                    // fade only starts after about 93 updates, when zoom reaches 0.895. From then
                    // on fadeoutpercent gains 0.7/270 per update, and above 1 an extra 0.7/280.
                    zoom -= (1f / 100f / 6.153846153846154f)*factor;
                    if (zoom <= 1f - .15f * factor)
                        fadeoutpercent += factor / 270f;
                    if(fadeoutpercent >= 1f)
                        fadeoutpercent += factor / 280f;
                }
            }
            // Leaving is done by setting Main.nextmode. The normal Arikan ending goes as soon as
            // its cover is fully black past 1; the others wait for the last black layer to finish
            // past 3.
            if (fadeoutpercent > 3f || (fadeoutpercent >1f && !Main.hardmode && endingtype == EndingType.Arikan))
                Main.nextmode = Main.GameMode.MainMenu;
            Main.camerafocuspoints.Add(new Vector2(-1000, 3000));
            // Exactly one of six scripts runs per update, chosen by ending type, by hard mode and,
            // for the Robots ending, by whether the player is the Boki type.
            if (endingtype == EndingType.Arikan)
            {
                if (!Main.hardmode)
                    ArikanEndDialogue(font, input, pushed);
                else
                    ArikanEndDialogueHard(font, input, pushed);
            }
            else
            {
                if (Main.player is Main.Boki)
                {
                    if (!Main.hardmode)
                        RobotsEndDialogueBoki(font, input, pushed);
                    else
                        RobotsEndDialogueBokiHard(font, input, pushed);
                }
                else
                {
                    if (!Main.hardmode)
                        RobotsEndDialogueSavant(font, input, pushed);
                    else
                        RobotsEndDialogueSavantHard(font, input, pushed);
                }
            }
        }
        /// <summary>
        /// Draws the Arikan boss scene in three passes. First the dissolving boss with a binary
        /// overlay on black, then the additive circuit backdrop. Last, in camera space, the boss
        /// reflection and stretched copies that regroup as programpercent passes 8/9. Nothing is
        /// drawn while circuitpercent is 0.
        /// </summary>
        public static void DrawGameEnd(GraphicsDevice device, SpriteBatch spriteBatch, Texture2D texture,
            Font font, Matrix cameramatrix, Texture2D[] savantgraphics, Texture2D[] savantgraphics2, Texture2D savantshirt, Effect savantEffect)
        {
            if (circuitpercent == 0f)
                return;
            // Shake offset is round(sin(frame) * 4 * shakepercent), so at the landing value of 2
            // it jumps by up to 8 pixels.
            int yoffset = (int)Math.Round(Math.Sin(frame) * 4 * shakepercent);
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            spriteBatch.Draw(Main.whitepixel, new Rectangle(0, 0, Main.screenwidth, Main.screenheight), Color.Black);
            // Before the dissolve ends, the boss is drawn at alpha 1 with its visible height
            // growing from half at programpercent 0 to full at about 0.83. The tiled binary
            // texture is laid over it in black.
            if (programpercent < 1)
            {
                DrawEnemy(spriteBatch, yoffset, 1, Vector2.One, MathHelper.Clamp((programpercent * 1.2f)/2f+0.5f,0f,1f));
                for (int k = 0; k < Main.screenwidth; k += 256)
                    for (int m = 0; m < Main.screenheight; m += 256)
                        spriteBatch.Draw(Main.binary, new Vector2(k,m), Color.Black);
            }
            spriteBatch.End();

            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
            Main.circuitEffect2.Begin();
            Main.circuitEffect2.CurrentTechnique.Passes[0].Begin();
            // Two shifted copies of the ground texture are tinted by circuitpercent, one blue and
            // one green. Their alpha byte cycles with frame * 2 and goes through circuitEffect2.
            Color blue = new Color(0.3f * circuitpercent, 0.2f * circuitpercent, 0.7f * circuitpercent);
            blue.A = (byte)((frame * 2) % 256);
            // The sampled area widens as zoom drops. At zoom 0.9 the factor is lerp(1.111, 1, 0.8)
            // = 1.022, so 2.2 percent more texture fills the screen. startx and starty sit that
            // full sampled size left of and above the screen centre.
            int swidth = (int)(Main.screenwidth * MathHelper.Lerp(1 / zoom, 1, 0.8f));
            int sheight = (int)(Main.screenheight * MathHelper.Lerp(1 / zoom, 1, 0.8f));
            int startx = Main.screenwidth / 2 - swidth;
            int starty = Main.screenheight / 2 - sheight;
            spriteBatch.Draw(Main.groundtexture[0], new Rectangle(0,yoffset, Main.screenwidth, Main.screenheight), new Rectangle(startx, starty, swidth, sheight), blue);
            blue = new Color(0.3f * circuitpercent, 0.4f * circuitpercent, 0.3f * circuitpercent);
            blue.A = (byte)((frame * 2) % 256);
            spriteBatch.Draw(Main.groundtexture[0], new Rectangle(0, yoffset, Main.screenwidth, Main.screenheight), new Rectangle(startx+100, starty + 200, swidth, sheight), blue);
            Main.circuitEffect2.CurrentTechnique.Passes[0].End();
            Main.circuitEffect2.End();
            spriteBatch.End();
            // percent stays 0 until programpercent reaches 8/9 and then runs to 1; for example,
            // 0.95 gives 0.55. percent2 is its second half: it is 0 until percent reaches 0.5.
            float percent = MathHelper.Clamp((programpercent * 9f) - 8f,0,1);
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
            yoffset += Main.cameray;
            Main.enemyEffect.Begin();
            Main.enemyEffect.CurrentTechnique.Passes[0].Begin();
            // Dark reflection of the boss, flipped vertically and squashed to 0.2 height. It sits
            // at 930 - y/5, so it moves a fifth as far as the boss, and its width grows with
            // percent.
            if (Main.hardmode)
                spriteBatch.Draw(enemygraphic, new Vector2(enemyposition.X,930-enemyposition.Y/5+yoffset), new Rectangle(0,0,2048,2048), new Color(percent/20,
                    percent/20,percent/20,0), 0, new Vector2(1125,2076), new Vector2(percent,0.2f), SpriteEffects.FlipVertically, 0);
            else
                spriteBatch.Draw(enemygraphic, new Vector2(enemyposition.X, 930 - enemyposition.Y / 5 + yoffset), new Rectangle(0, 0, 2048, 2048), new Color(percent / 20,
                    percent / 20, percent / 20, 0), 0, new Vector2(1125, 2076), new Vector2(percent, 0.2f), SpriteEffects.FlipVertically, 0);
            float percent2 = MathHelper.Clamp(percent * 2 - 1, 0, 1);
            // For each a, one copy is stretched on y by a + 1 - percent * a. At percent 0 that is
            // 1, 2 and 3 times tall, and at percent 1 every scale is 1, so the copies collapse
            // onto the boss. The second copy is squashed on y by percent, with x stretched halfway
            // toward 1.
            for (int a = 0; a < 3; a++)
            {
                DrawEnemy(spriteBatch, yoffset, percent2, new Vector2(percent, a + 1 - percent * a), 1);
                DrawEnemy(spriteBatch, yoffset, percent2, new Vector2(MathHelper.Lerp(a + 1 - percent * a, 1, 0.5f), percent), 1);
            }
            
            Main.enemyEffect.CurrentTechnique.Passes[0].End();
            Main.enemyEffect.End();
            spriteBatch.End();
        }

        /// <summary>
        /// Draws the boss at enemyposition plus the shake. Its source is cropped to 2048 *
        /// lerp(height, 1, 0.65) rows from the top, so height 0.5 shows 1689 of 2048 rows. Because
        /// the origin stays fixed, cropping removes rows from the bottom.
        /// </summary>
        private static void DrawEnemy(SpriteBatch spriteBatch, int yoffset, float alpha, Vector2 scale, float height)
        {
            if (Main.hardmode)
                spriteBatch.Draw(enemygraphic, enemyposition + new Vector2(0, yoffset), new Rectangle(0, 0, 2048, (int)(2048 * MathHelper.Lerp(height, 1, .65f))), new Color(1f, 1f, 1f,
                    alpha), 0, new Vector2(1125, 1886), scale, SpriteEffects.None, 0);
            else
                spriteBatch.Draw(enemygraphic, enemyposition + new Vector2(0, yoffset), new Rectangle(0, 0, 2048, (int)(2048 * MathHelper.Lerp(height,1,.65f))), new Color(1f, 1f, 1f,
                    alpha), 0, new Vector2(1125, 1886), scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Covers the scene according to fadeoutpercent. First a black layer at its square, capped
        /// at 1. Then the end card at that same alpha, skipped during a transition. Last a second
        /// black layer at fadeoutpercent - 2. For example, 0.5 gives a 0.25 cover, and 2.5 gives a
        /// full card under a half black cover.
        /// </summary>
        public static void DrawGameEndTopLayer(GraphicsDevice device, SpriteBatch spriteBatch)
        {
            float alpha = fadeoutpercent * fadeoutpercent;
            if (alpha > 1f) alpha = 1f;
            float black = fadeoutpercent - 2f;
            if (black < 0f) black = 0f;
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            // The Robots Savant script raises transitionpercent to 0.5, which this doubles into a
            // fully opaque black layer.
            if (endingtype == EndingType.Robots && transitionpercent > 0f)
                spriteBatch.Draw(Main.whitepixel, new Rectangle(0, 0, Main.screenwidth, Main.screenheight), new Color(0, 0, 0, transitionpercent * 2));
            spriteBatch.Draw(Main.whitepixel, new Rectangle(0, 0, Main.screenwidth, Main.screenheight), new Color(0, 0, 0, alpha));
            if (!transitioning)
            {
                if (Main.hardmode && endingtype == EndingType.Arikan)
                {
                    spriteBatch.Draw(continuegraphic, new Rectangle(0, 0, Main.screenwidth, Main.screenheight), new Color(1, 1, 1, alpha));
                    // Once the card starts to show in the hard Arikan ending, the letterbox bars
                    // are removed.
                    if (alpha > 0f)
                        Main.letterboxpercent = 0;
                }
                if (endingtype == EndingType.Robots)
                {
                    spriteBatch.Draw(continuegraphic, new Vector2(144,44), new Rectangle(0,0,512,512), new Color(1, 1, 1, alpha));
                }
            }
            spriteBatch.Draw(Main.whitepixel, new Rectangle(0, 0, Main.screenwidth, Main.screenheight), new Color(0, 0, 0, black));
            spriteBatch.End();
        }

        /// <summary>
        /// Conversation after the Robots ending for the Boki player. Step 0 advances at once; later
        /// steps need a push once dialoguedelay is -20 or lower, and step 22 starts the fade-out.
        /// Through step 20 the player is pinned to one spot facing left, while the cases switch the
        /// player's poses and the Savant figure's animations.
        /// </summary>
        private static void RobotsEndDialogueBoki(Font font, Input input, bool pushed)
        {
            // Step 1 keeps the Savant figure hidden; it appears at step 3, when savantfadetarget
            // goes to 1.
            if(cutscenestep == 1)
            {
                savantfade = 0f;
                savantfadetarget = 0f;
            }
            if (cutscenestep <= 20)
            {
                Main.player.position.Y = Main.playheight - 220;
                Main.player.position.X = 390;
                if (cutscenestep <= 1)
                    Main.player.SetPlayerAnim(72);
            }
            Main.player.direction = -1;
            // Steps 6 and 13 play pose 75 but hold it at frame 7 or below.
            if (cutscenestep == 6 || cutscenestep == 13)
                if (Main.player.frame > 7)
                    Main.player.frame = 7;
            // In steps 7 and 8, pose 74 is replaced by pose 73 played backwards from frame 3.9,
            // returning to 72.
            if (cutscenestep == 7 || cutscenestep == 8)
                if (Main.player.animation == 74)
                {
                    Main.player.SetPlayerAnim(73);
                    Main.player.frame = 3.9f;
                    Main.player.reverseanim = true;
                    Main.player.reverseto = 72;
                }
            // From step 20 on, animation 64 is switched to 66 whenever it comes up.
            if (cutscenestep >= 20 && Main.player.animation == 64)
                Main.player.SetPlayerAnim(66);
            // Step 0 advances on the first update without input. Every advance clears the boxes
            // and resets dialoguedelay to 1, unless the case sets a longer wait.
            if ((dialoguedelay <= -20 && pushed != false && fadingout == false) || (cutscenestep == 0))
            {
                cutscenestep++;
                ClearDialogue();
                dialoguedelay = 1;
                switch (cutscenestep)
                {
                    
                    // Step 1 waits 180 updates, plus the usual 20, before a push can move on.
                    case 1:
                        Sound.MusicPlay(0, 5, 600, true, 600);
                        dialoguedelay = 180;                        
                        dialogue.Add(new DialogueBox("Mrrow... wait, so...", font, new Vector2(500, 200), 400, "Boki", dialoguedelay, 0));
                        break;
                    case 2:
                        dialogue.Add(new DialogueBox("Did that really just happen?", font, new Vector2(500, 200), 400, "Boki", dialoguedelay, 0));
                        break;
                        
                    case 3:
                        savantfadetarget = 1;
                        savantpos = new Vector2(230, 320 + Main.cameray);
                        savantanim = 0;
                        Main.player.SetPlayerAnim(73);
                        dialoguedelay = 70;
                        dialogue.Add(new DialogueBox("Well, well... I could *swear* something just like this has happened before, hasn't it?", font, new Vector2(300, 150), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 4:
                        dialogue.Add(new DialogueBox("Only on a much, much smaller scale, of course.", font, new Vector2(300, 200), 400, "Savant", dialoguedelay, 0));
                        break;
                        
                    case 5:
                        dialogue.Add(new DialogueBox("Yeah yeah, I know... okay, I'll admit it.", font, new Vector2(500, 200), 400, "Boki", dialoguedelay, 0));
                        break;
                        
                    case 6:
                        Main.player.SetPlayerAnim(75);
                        Main.ShakeScreen(10, 5f);
                        dialogue.Add(new DialogueBox("That was AWESOME!", font, new Vector2(500, 200), 400, "Boki", dialoguedelay, 0));
                        break;
                    case 7:
                        dialogue.Add(new DialogueBox("I don't even know how I did any of that, I just copied that big crystal thing, and the rest just... happened.", font, new Vector2(450, 150), 400, "Boki", dialoguedelay, 0));
                        break;
                    case 8:
                        dialoguedelay = 20;
                        dialogue.Add(new DialogueBox("Exactly. You are able to use other peoples' special powers against them, |without even needing to think about it!", font, new Vector2(350, 150), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 9:
                        savantanim = 10;
                        savantframe = 0f;
                        dialoguedelay = 60;
                        dialogue.Add(new DialogueBox("Do you know what it usually takes to \"copy\" a power?", font, new Vector2(300, 200), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 10:
                        dialogue.Add(new DialogueBox("I have to carefully analyze and process each and every nuance of my enemy's thought patterns and ability data.", font, new Vector2(350, 150), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 11:
                        savantanim = 10;
                        savantframe = 0f;
                        savantreverse = true;
                        dialogue.Add(new DialogueBox("Are you beginning to understand why your powers are special, now?", font, new Vector2(300, 200), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 12:
                        Main.player.SetPlayerAnim(73);
                        dialoguedelay = 30;
                        dialogue.Add(new DialogueBox("Um... maybe? But you always talk like this, with all these theories and mathematical meowmbo-jumbo.", font, new Vector2(500, 150), 400, "Boki", dialoguedelay, 0));
                        break;
                    case 13:
                        Main.player.SetPlayerAnim(75);
                        dialogue.Add(new DialogueBox("All I really want is to be a superhero, so I'm just going to keep training!", font, new Vector2(500, 150), 400, "Boki", dialoguedelay, 0));
                        break;
                    case 14:
                        savantanim = 10;
                        savantframe = 0f;
                        savantreverse = false;
                        dialogue.Add(new DialogueBox("My deepest apologies, though... this version of the simulation doesn't go on any further.", font, new Vector2(300, 150), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 15:
                        dialogue.Add(new DialogueBox("If you want to continue, then I'll just need some time to add more content and features.", font, new Vector2(300, 150), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 16:
                        dialogue.Add(new DialogueBox("Aww, really? That sucks.", font, new Vector2(500, 200), 400, "Boki", dialoguedelay, 0));
                        break;
                    case 17:
                        savantanim = 10;
                        savantframe = 0f;
                        savantreverse = true;
                        dialogue.Add(new DialogueBox("Can you blame me? Accurately simulating those last two bosses alone took weeks to get just right!", font, new Vector2(300, 150), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 18:
                        savantanim = 3;
                        savantframe = 0f;
                        dialogue.Add(new DialogueBox("Besides, there's always Endless Mode and Hard Mode if you want to continue challenging yourself in the meantime.", font, new Vector2(300, 150), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 19:
                        savantanim = 5;
                        savantframe = 0f;
                        dialogue.Add(new DialogueBox("I think you'll find that the more time you spend blasting robots, the quicker the wait will go by!", font, new Vector2(300, 150), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 20:
                        savantanim = 6;
                        savantframe = 0f;
                        dialogue.Add(new DialogueBox("In any case, see you then!", font, new Vector2(300, 200), 400, "Savant", dialoguedelay, 0));
                        break;
                    // The last line makes the player jump toward a target 40 pixels to the left
                    // and waits 90 updates before the push that starts the fade.
                    case 21:

                        Main.player.SetPlayerAnim(3);
                        Main.player.yspeed = -5f;
                        Main.player.target = Main.player.positioncenter();
                        Main.player.target.X -= 40;
                        dialoguedelay = 90;
                        dialogue.Add(new DialogueBox("No matter what you come up with... I'll be ready for it!", font, new Vector2(400, 250), 400, "Boki", dialoguedelay, 0));
                        break;
                    case 22:
                        fadingout = true;
                        break;

                }
            }
        }
        /// <summary>
        /// Hard-mode Robots ending for the Boki player. After a short exchange, from step 8 the
        /// steps advance without pushes once each wait ends. A forced jump follows, and step 10
        /// switches straight into a mission level instead of fading out.
        /// </summary>
        private static void RobotsEndDialogueBokiHard(Font font, Input input, bool pushed)
        {
            if (cutscenestep == 1)
            {
                savantfade = 0f;
                savantfadetarget = 0f;
            }
            // The player is pinned through step 3 and faces left through step 5. From step 9 they
            // ease toward x 400 by a twentieth of the gap per update and face right.
            if (cutscenestep <= 3)
            {
                Main.player.position.Y = Main.playheight - 220;
                Main.player.position.X = 390;
                Main.player.direction = -1;
                if(cutscenestep < 1)
                    Main.player.SetPlayerAnim(72);
            }
            if (cutscenestep == 1 && Main.player.frame > 7)
                Main.player.frame = 7;
            if (cutscenestep <= 5)
                Main.player.direction = -1;
            if (cutscenestep >= 9)
            {
                Main.player.position.X += (400 - Main.player.position.X) / 20f;
                Main.player.direction = 1;
            }
            // Step 10 sets a 20-update wait. When dialoguedelay reaches 0, the burst effect and
            // sounds fire once, with Sound.skipnextdelete set before the explosion.
            if (cutscenestep == 10 && dialoguedelay==0)
            {
                Sound.Play("shing", 0.2f);
                Sound.Play("hixant", 1f, -1f);
                Sound.skipnextdelete = true;
                Main.BigExplosion(Main.player.positioncenter(), 60, 0.4f, 1f, Color.Yellow);
            }
            // Unlike the normal version, step 0 still waits until dialoguedelay reaches -20, and
            // from step 8 on no push is needed.
            if (dialoguedelay <= -20 && (pushed || cutscenestep == 0 || cutscenestep>=8) && fadingout == false)
            {
                cutscenestep++;
                ClearDialogue();
                dialoguedelay = 1;
                switch (cutscenestep)
                {
                    
                    case 1:
                        Sound.MusicPlay(6, 3, 600, true, 600);
                        dialoguedelay = 20;
                        Main.player.SetPlayerAnim(75);
                        dialogue.Add(new DialogueBox("Woohoo!", font, new Vector2(500, 200), 400, "Boki", dialoguedelay, 0));
                        break;
                        
                    case 2:
                        savantfadetarget = 1;
                        savantpos = new Vector2(230, 320 + Main.cameray);
                        savantanim = 0;
                        dialoguedelay = 70;
                        dialogue.Add(new DialogueBox("That was very impressive.", font, new Vector2(300, 200), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 3:

                        dialogue.Add(new DialogueBox("Unfortunately, there are not many challenges remaining for you at this point...", font, new Vector2(300, 150), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 4:
                        Main.player.SetPlayerAnim(3);
                        Main.player.yspeed = -5f;
                        Main.player.target = Main.player.positioncenter();
                        Main.player.target.X -= 40;
                        dialoguedelay = 70;
                        dialogue.Add(new DialogueBox("Meow, can I just keep going with this? I want to smash things more.", font, new Vector2(500, 250), 400, "Boki", dialoguedelay, 0));
                        break;
                    // The computer's line holds the look-up pose for 6000 updates; step 7 cancels
                    // it.
                    case 5:
                        Main.player.controllookup = true;
                        Main.player.lookinguptime = 6000;
                        dialoguedelay = 20;
                        dialogue.Add(new DialogueBox("voice command accepted", font, new Vector2(400, 200), 500, "Computer", dialoguedelay, 0));
                        break;
                    case 6:
                        
                        dialogue.Add(new DialogueBox("I don't care what I fight, just make it big!", font, new Vector2(500, 250), 400, "Boki", dialoguedelay, 0));
                        break;

                    case 7:
                        savantanim = 10;
                        savantframe = 0f;
                        Main.player.controllookup = false;
                        Main.player.lookinguptime = 0;
                        dialoguedelay = 30;
                        dialogue.Add(new DialogueBox("Err... have fun, I guess.", font, new Vector2(300, 200), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 8:
                        savantfadetarget = 0f;
                        dialoguedelay = 50;
                        Main.player.target.X += 30;
                        Main.player.running = false;
                        break;
                    case 9:
                        Main.player.forcefulljump = true;
                        Main.player.yspeed = -15f;
                        Main.player.onground = false;
                        Main.player.SetPlayerAnim(3);
                        break;
                    // Main.mission is a 1-based index. It counts up from 1 until levels[mission -
                    // 1] holds the named level, so a level at index 4 gives mission 5;
                    // Main.Refresh is called afterwards.
                    case 10:
                        Main.mission = 1;
                        while (Main.levels[Main.mission - 1] != "superpopper")
                            Main.mission++;
                        dialoguedelay = 20;
                        Main.Refresh();
                        break;

                }
            }
        }
        /// <summary>
        /// Robots ending for the Savant player. It steers the player's target per step and fades
        /// the screen toward black from step 11. Steps 1, 5, 6 and 13 advance without a push, and
        /// step 14 starts the fade-out.
        /// </summary>
        private static void RobotsEndDialogueSavant(Font font, Input input, bool pushed)
        {
            // Above step 5 the player heads to (310, 390) and at step 5 to (540, 390). Before that
            // the target is (400, 300), shifted 90 to the right while the player is still below y
            // 150.
            if (cutscenestep > 5)
            {
                Main.player.target = new Vector2(310, 390 + Main.cameray);
            }
            else if (cutscenestep > 4)
            {
                Main.player.target = new Vector2(540, 390 + Main.cameray);
            }
            else
            {
                Main.player.target = new Vector2(400, 300 + Main.cameray);
                if (Main.player.position.Y > 150 + Main.cameray)
                    Main.player.target.X += 90;
            }
            
            // transitionpercent rises by 1/480 per update and stops at 0.5; DrawGameEndTopLayer
            // doubles that to full black after 240 updates.
            if (cutscenestep >= 11)
            {
                transitionpercent += 1f / 30f / 16f;
                if (transitionpercent > 0.5f)
                    transitionpercent = 0.5f;
            }
            // && binds tighter than ||, so step 0 advances regardless of the wait, the push and
            // the fade.
            if ((dialoguedelay <= -20 && ((pushed || cutscenestep == 1 || cutscenestep == 5 || cutscenestep == 6 || cutscenestep == 13) && fadingout == false) || (cutscenestep == 0)))
            {
                cutscenestep++;
                ClearDialogue();
                dialoguedelay = 1;
                switch (cutscenestep)
                {
                    
                    // Step 1 clears the level's special tiles, frees the player from collision at
                    // the top of the camera and waits 170 updates.
                    case 1:
                        Main.specialobjects.Clear();
                        Main.player.ignorecollision = true;
                        Main.player.direction = 1;
                        Main.player.position.X = 400;
                        Main.player.position.Y = Main.cameray;
                        Main.player.SetPlayerAnim(2);
                        Sound.MusicPlay(0, 5, 600, true, 600);
                        transitionpercent = 0f;
                        dialoguedelay = 170;
                        break;
                    case 2:
                        Main.player.SetPlayerAnim(10);
                        dialogue.Add(new DialogueBox("These two are among the larger war machines that the Cyber leaders have access to.", font, new Vector2(500, 150), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 3:
                        dialogue.Add(new DialogueBox("I'm both eager and curious to see how Boki manages to face them when the time comes.", font, new Vector2(500, 150), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 4:
                        Main.player.SetPlayerAnim(10);
                        Main.player.frame = 3;
                        Main.player.reverseanim = true;
                        Main.player.reverseto = 2;
                        dialogue.Add(new DialogueBox("Although, she'll be hopeless if she can't figure out how to use one against the other.", font, new Vector2(500, 150), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 5:
                        dialoguedelay = 60;
                        break;
                    case 6:
                        dialoguedelay = 70;
                        break;
                    case 7:
                        Main.player.SetPlayerAnim(10);
                        dialoguedelay = 40;
                        dialogue.Add(new DialogueBox("...Hm, and after this?", font, new Vector2(300, 250), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 8:

                        dialogue.Add(new DialogueBox("I do wonder what I should have in store for her next.", font, new Vector2(300, 250), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 9:

                        dialoguedelay = 40;
                        dialogue.Add(new DialogueBox("The actual Cybers themselves cannot ever be properly simulated.", font, new Vector2(300, 240), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 10:

                        dialogue.Add(new DialogueBox("But as far as these minions go, only a few more big surprises remain in my repertoire...", font, new Vector2(300, 230), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 11:
                        Sound.MusicFade(300);
                        dialoguedelay = 300;
                        dialogue.Add(new DialogueBox("Can you do it, Boki?", font, new Vector2(400, 270), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 12:

                        dialogue.Add(new DialogueBox("Will you continue growing until direct confrontation becomes the only challenge for you?", font, new Vector2(400, 250), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 13:

                        dialoguedelay = 60;
                        break;
                    case 14:
                        fadingout = true;
                        break;

                }
            }
        }
        /// <summary>
        /// Hard Robots ending for the Savant player. The player hovers, and while animation 5
        /// plays, programpercent rises over 300 updates to fill the view with static in DrawBG.
        /// Steps 1, 4 and 7 advance by themselves, and step 8 jumps to a named mission level.
        /// </summary>
        private static void RobotsEndDialogueSavantHard(Font font, Input input, bool pushed)
        {
            Main.player.target = new Vector2(400, 300 + Main.cameray);
            if (Main.player.position.Y > 150 + Main.cameray)
                Main.player.target.X -= 170;
            // When moving left slower than 2 while below y 170, the player's horizontal speed is
            // negated and they turn to face right.
            if(Main.player.xspeed < 2f && Main.player.direction<0 && Main.player.position.Y > 170+Main.cameray)
            {
                Main.player.xspeed = -Main.player.xspeed;
                Main.player.direction = 1;
            }

            // Animation 5 is frozen at frame 0 and drives the static. Shutdown plays on the first
            // update, error every third frame at falling volume, and programpercent gains 1/300
            // per update up to 1.
            if (Main.player.animation == 5)
            {
                Main.player.frame = 0;
                if (programpercent == 0f)
                {
                    Sound.Play("shutdown2", 1, 0f);
                    Sound.Play("shutdown2", 1, -1f);
                }
                if(frame%3==0)Sound.Play("error", 1f-programpercent, Main.RandUnit());
                programpercent += 1f / 5f/60f;
                if (programpercent >= 1f)
                    programpercent = 1f;
            }

            if (dialoguedelay <= -20 && ((pushed || cutscenestep == 1 || cutscenestep == 4  || cutscenestep == 7) && fadingout == false) || (cutscenestep == 0))
            {
                cutscenestep++;
                ClearDialogue();
                dialoguedelay = 1;
                switch (cutscenestep)
                {
                    
                    case 1:
                        Main.specialobjects.Clear();
                        Main.player.ignorecollision = true;
                        Main.player.direction = -1;
                        Main.player.position.X = 400;
                        Main.player.position.Y = Main.cameray;
                        Main.player.SetPlayerAnim(2);
                        Sound.MusicPlay(6, 3, 600, true, 600);
                        transitionpercent = 0f;
                        // programpercent is cleared here because DrawBG shows the static whenever
                        // it is above 0.
                        programpercent = 0f;
                        dialoguedelay = 170;
                        break;
                        
                        
                    case 2:
                        Main.player.SetPlayerAnim(10);
                        dialogue.Add(new DialogueBox("Hm... quite the challenge.", font, new Vector2(300, 150), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 3:
                        Main.player.SetPlayerAnim(10);
                        Main.player.frame = 3;
                        Main.player.reverseanim = true;
                        Main.player.reverseto = 2;
                        dialogue.Add(new DialogueBox("I don't think Boki will be ready to tackle this for quite some time.", font, new Vector2(300, 150), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 4:
                        dialoguedelay = 30;
                        break;
                    case 5:
                        Main.player.SetPlayerAnim(10);
                        dialoguedelay = 30;
                        dialogue.Add(new DialogueBox("Simulating this battle was immensely difficult.", font, new Vector2(300, 150), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 6:

                        dialogue.Add(new DialogueBox("Perhaps it's time for me to create something less mentally taxing.", font, new Vector2(300, 150), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 7:
                        Main.player.SetPlayerAnim(3);
                        dialoguedelay = 200;
                        break;
                    // Same 1-based level lookup as the hard Boki ending, with Sound.skipnextdelete
                    // set before Refresh.
                    case 8:
                        Main.mission = 1;
                        while (Main.levels[Main.mission - 1] != "WhenSavantGetsBored")
                            Main.mission++;
                        Sound.skipnextdelete = true;
                        Main.Refresh();
                        break;
                }
            }
        }

        /// <summary>
        /// Normal Arikan ending. The player stays in an idle pose until the script starts itself
        /// after 220 updates, speaks, and the room screen closes. At step 5 a sequence timed on
        /// dialoguedelay makes the player leap, blacks out the view, starts the circuit backdrop
        /// and brings in the Savant figure. His lines start the boss dissolve at step 13 and the
        /// fade at step 14.
        /// </summary>
        private static void ArikanEndDialogue(Font font, Input input, bool pushed)
        {
            int spawnencounterstep = 5;
            Main.player.running = false;
            // Step 0 ignores real input. At dialoguedelay -220 it switches the pose and fakes a
            // push so the first line starts.
            if (cutscenestep == 0)
            {
                Main.player.SetPlayerAnim(53);
                Main.player.frame = 0;
                pushed = false;
                if (dialoguedelay <= -220)
                {
                    Main.player.SetPlayerAnim(54);
                    pushed = true;
                }
            }
            // During step 5 the Savant figure is forced back to animation 0 every update.
            if (cutscenestep == spawnencounterstep)
                savantanim = 0;
            // Step 1 uses its 130-update wait as a clock: duck at 118, pose 90 at 100, click and
            // shutdown at 90, stand up at 60.
            if (cutscenestep == 1)
            {
                if (dialoguedelay == 118)
                {
                    Main.player.controlduck = true;
                }
                else if (dialoguedelay == 100)
                {
                    Main.player.SetPlayerAnim(90);
                }
                else if (dialoguedelay == 90)
                {
                    Sound.Play("click", 1f);
                    Sound.Play("shutdown", 0.8f, 1f);
                }
                else if (dialoguedelay == 60)
                {
                    Main.player.controlduck = false;
                }
            }
            // From 51 updates into step 1, the room screen closes by 0.1 per update and bottoms at
            // 0.001 after ten updates. Staying above 0 keeps DrawBG drawing the screen parts.
            if ((cutscenestep == 1 && dialoguedelay<80) || cutscenestep>1)
            {
                screenpercent -= 0.1f;
                if (screenpercent <= 0.001f)
                    screenpercent = 0.001f;
            }
            // circuitpercent only grows once something has made it nonzero, which step 5 does.
            // From then it takes 120 updates to reach 1.
            if (circuitpercent > 0f)
            {
                circuitpercent += 1f / 2f / 60f;
            }
            if (circuitpercent > 1f)
                circuitpercent = 1f;
            // Until step 4 the player is told to stay where they are.
            if(cutscenestep<spawnencounterstep-1)
                Main.player.target = Main.player.positioncenter();
            // Step 5 sets dialoguedelay to 340, so the next update sees 339 = startindex - 60.
            // Events: leap at 339, pose 49 at 329, an extra upward pull every update from 339,
            // floor at y 960 from 319, black full-screen particle at 269, music and circuit start
            // at 149, Savant appears at 29.
            if (cutscenestep == spawnencounterstep)
            {
                int startindex = 299 + 100;
                if (dialoguedelay == startindex - 60)
                {
                    Main.player.target.X = 520;
                    Main.player.SetPlayerAnim(48);
                    Main.player.doublejumptime = 10;
                    Main.player.yspeed = -6.5f;
                }
                if (dialoguedelay == startindex - 70)
                {
                    Main.player.SetPlayerAnim(49);
                }
                if (dialoguedelay <= startindex - 60)
                {
                    Main.player.onground = false;
                    Main.player.forcefulljump = true;
                    Main.player.yspeed -= 0.25f;
                }
                if (dialoguedelay <= startindex - 80)
                {
                    if (Main.player.position.Y > 960)
                    {
                        Main.player.position.Y = 960;
                        Main.player.yspeed = 0f;
                    }
                }
                if (dialoguedelay == startindex - 130)
                {
                    new Main.Particle(new Vector2(Main.screenwidth / 2, Main.screenheight / 2 + Main.cameray), Vector2.Zero, 5,
                        40, 40f, Color.TransparentBlack, Color.Black, 0f, 120, 2).FullScreenParticle();
                }
                if (dialoguedelay == startindex - 130 - 120)
                {
                    Sound.MusicPlay(0, 5, 220, true, 400);
                    circuitpercent += 1f / 2f / 60f;
                }
                if (dialoguedelay == startindex - 130 - 120 - 120)
                {
                    savantpos = new Vector2(500, 400 + Main.cameray);
                    savantfadetarget = 1f;
                    savantanim = 0;
                }
            }
            // Only a push advances the steps here; step 0 gets its push faked above.
            if (dialoguedelay <= -20)
            {
                if (pushed && fadingout == false)
                {
                    cutscenestep++;
                    ClearDialogue();
                    dialoguedelay = 1;
                    switch (cutscenestep)
                    {
                        
                        case 1:
                            dialoguedelay = 130;
                            dialogue.Add(new DialogueBox("Meeeow... that was so awesome!", font, new Vector2(400, 200), 400, "Boki", dialoguedelay, 0));
                            break;
                        case 2:
                            dialogue.Add(new DialogueBox("But it was so exhausting, too...", font, new Vector2(400, 200), 400, "Boki", dialoguedelay, 0));
                            break;

                        case 3:
                            Main.player.controlanimoverride = 37;
                            dialogue.Add(new DialogueBox("I'm going to need a lot more stamina if I'm going to do this for real.", font, new Vector2(400, 200), 400, "Boki", dialoguedelay, 0));
                            break;

                        case 4:
                            Main.player.target.X = 430;
                            Main.player.target.Y = Main.player.position.Y;
                            dialogue.Add(new DialogueBox("Right *now* though, I need a catnap.", font, new Vector2(400, 200), 400, "Boki", dialoguedelay, 0));
                            break;
                        case 5:
                            dialoguedelay = 340;
                            dialogue.Add(new DialogueBox("Just as I calculated.", font, new Vector2(400, 200), 500, "Savant", dialoguedelay, 0));
                            break;

                        case 6:
                            dialoguedelay = 30;
                            dialogue.Add(new DialogueBox("The ability to disassemble and replicate any power she comes across...", font, new Vector2(400, 200), 500, "Savant", dialoguedelay, 0));
                            break;
                        case 7:
                            dialogue.Add(new DialogueBox("It is one of my own powers' many applications already, but even I can't do it at nearly the efficiency or elegance that she can.", font, new Vector2(400, 200), 500, "Savant", dialoguedelay, 0));
                            break;
                        case 8:
                            dialogue.Add(new DialogueBox("A skill such as hers could perhaps even be instrumental in saving Zoincailla.", font, new Vector2(400, 200), 500, "Savant", dialoguedelay, 0));
                            break;

                        case 9:
                            savantanim = 10;
                            savantframe = 0f;
                            dialoguedelay = 90;
                            dialogue.Add(new DialogueBox("Hm... already she has exceeded the parameters of the original simulation...", font, new Vector2(400, 200), 500, "Savant", dialoguedelay, 0));
                            break;
                        case 10:
                            dialogue.Add(new DialogueBox("And yet, I still feel there is more I can teach her...", font, new Vector2(400, 200), 400, "Savant", dialoguedelay, 0));
                            break;
                        case 11:
                            dialogue.Add(new DialogueBox("Yes... I will need to up the ante a lot if I am to give her a challenge.", font, new Vector2(400, 200), 500, "Savant", dialoguedelay, 0));
                            break;

                        case 12:
                            savantanim = 10;
                            savantframe = 0f;
                            savantreverse = true;
                            dialogue.Add(new DialogueBox("And I know exactly where to start.", font, new Vector2(400, 200), 500, "Savant", dialoguedelay, 0));
                            break;
                        // Turns on startprogramming so UpdateGameEnd runs the dissolve; the
                        // 300-update wait outlasts its 150 updates.
                        case 13:
                            startprogramming = true;
                            dialoguedelay = 300;
                            savantanim = 3;
                            savantframe = 0;
                            savantreverse = false;
                            dialogue.Add(new DialogueBox("I hope you're ready for this, Boki!", font, new Vector2(400, 200), 500, "Savant", dialoguedelay, 0));
                            break;

                        // savantmovement -1 takes effect only once the figure's animation becomes
                        // 2.
                        case 14:
                            savantanim = 5;
                            savantframe = 0f;
                            savantmovement = -1f;
                            fadingout = true;
                            break;

                    }
                }
            }
        }
        /// <summary>
        /// Hard Arikan ending in the Boki room. It opens with the same idle start, then a run to
        /// the door, the Savant figure stepping in, two teleport kicks and his exit. After that the
        /// door closes and a static transition follows. Events are timed on dialoguedelay as in the
        /// normal version. At the end the script overrides fadeoutpercent so the card appears only
        /// after the transition.
        /// </summary>
        private static void ArikanEndDialogueHard(Font font, Input input, bool pushed)
        {
            int spawnencounterstep = 17;
            if (cutscenestep == 0)
            {
                Main.player.running = false;
                Main.player.SetPlayerAnim(53);
                Main.player.frame = 0;
                pushed = false;
                // This version starts itself at -200 instead of -220.
                if (dialoguedelay <= -200)
                {
                    Main.player.SetPlayerAnim(54);
                    pushed = true;
                }
            }
            // Same step 1 clock as the normal version, with only the click at 90.
            if (cutscenestep == 1)
            {
                if (dialoguedelay == 118)
                {
                    Main.player.controlduck = true;
                }
                else if (dialoguedelay == 100)
                {
                    Main.player.SetPlayerAnim(90);
                }
                else if (dialoguedelay == 90)
                {
                    Sound.Play("click", 1f);
                }
                else if (dialoguedelay == 60)
                {
                    Main.player.controlduck = false;
                }
            }
            // The screen closes once step 1's wait drops below 80 and stays closed through step 9.
            if ((cutscenestep == 1 && dialoguedelay < 80) || (cutscenestep > 1 && cutscenestep<10))
            {
                screenpercent -= 0.1f;
                if (screenpercent <= 0.001f)
                    screenpercent = 0.001f;
            }
            // Step 4 waits 200 updates; 120 updates in, the Savant figure appears at (320, 350) in
            // animation 2.
            if (cutscenestep == 4 && dialoguedelay == 80)
            {
                savantpos = new Vector2(320, 350 + Main.cameray);
                savantfadetarget = 1f;
                savantanim = 2;
                savantframe = 0f;
            }
            if (circuitpercent > 0f)
            {
                circuitpercent += 1f / 2f / 60f;
            }
            if (circuitpercent > 1f)
                circuitpercent = 1f;
            // Animation 30 pushes savantspeed toward -2 by a third of the gap per update;
            // otherwise it settles back toward 0 by a fifteenth.
            if (savantanim == 30)
                savantspeed += (-2 - savantspeed) / 3f;
            else
                savantspeed += (0 - savantspeed) / 15f;
            // The player is kept at or left of x 450, and before step 5 may not aim right of their
            // current x.
            if (Main.player.position.X > 450)
                Main.player.position.X = 450;
            if (Main.player.target.X > Main.player.position.X && cutscenestep < 5)
                Main.player.target.X = Main.player.position.X;
            if (cutscenestep >= 5 && cutscenestep<15)
            {
                Main.player.target = Main.player.positioncenter();
            }
            // Step 3 waits 60 updates. At 40 the player starts pose 20, locked for 15 divided by
            // that animation's speed entry. From 35 on the door opens one frame per update up to
            // 35, with the opening sound and a shake on its first frame.
            if(cutscenestep == 3 && dialoguedelay == 40)
            {
                Main.player.SetPlayerAnim(20, true);
                Main.player.lockedframes = (int)(15 / Main.Player.bokianimation[Main.player.animation, Main.Player.speed]);
            }
            if (cutscenestep == 3 && dialoguedelay <= 35)
            {
                if (doorframe == 0f)
                {
                    Sound.Play("dooropen", 1f, 0f, true, new Vector2(200, Main.player.position.Y));
                    Main.ShakeScreen(10, 3f);
                }
                if (doorframe < 35f)
                    doorframe += 1f;
            }
            // When step 16's wait reaches 0, the player's lock gets 60 extra updates. Five updates
            // later the door is set to 34, which starts it closing below.
            if (cutscenestep == 16 && dialoguedelay == 0)
            {
                Main.player.SetPlayerAnim(20, true);
                Main.player.lockedframes = (int)(15 / Main.Player.bokianimation[Main.player.animation, Main.Player.speed]) + 60;
                Main.player.running = true;
            }
            if (cutscenestep == 16 && dialoguedelay == -5)
            {
                Sound.Play("doorclose", 1f, 0f, true, new Vector2(200, Main.player.position.Y));
                doorframe = 34f;
            }
            if(cutscenestep == spawnencounterstep && dialoguedelay == 190)
            {
                Main.player.target.X = 335;
            }
            // From step 16, a door value strictly between 0 and 35 drops by 2 per update, so 34
            // closes in 17 updates while 35 stays open. The player cannot move left once it is at
            // 10 or below, nor right while above 10. Between steps 4 and 15 the door keeps opening
            // to 35.
            if (cutscenestep >= spawnencounterstep-1)
            {
                if (doorframe < 35f && doorframe>0f)
                    doorframe -= 2f;
                if (doorframe <= 10f && Main.player.target.X<Main.player.position.X)
                    Main.player.target.X = Main.player.position.X;
                if (doorframe > 10f && Main.player.target.X > Main.player.position.X)
                    Main.player.target.X = Main.player.position.X;
            }
            else if (cutscenestep > 3)
            {
                if (doorframe < 35f)
                    doorframe += 1f;
            }
            // During step 6, animation 4 is swapped for 5 in the last 30 updates of the wait.
            if(cutscenestep==6 && savantanim==4 && dialoguedelay<30)
            {
                savantanim = 5;
                savantframe = 0f;
            }
            // Step 17 runs on its 240-update wait: target x 335 at 190, duck at 110, pose 90 at
            // 90, click and drill at 80 with screen flicker from then on, stand up at 60.
            bool doortremble = false;
            if (cutscenestep == spawnencounterstep)
            {
                if (dialoguedelay == 110)
                {
                    Main.player.controlduck = true;
                }
                else if (dialoguedelay == 90)
                {
                    Main.player.SetPlayerAnim(90);
                }
                if (dialoguedelay == 80)
                {
                    Sound.Play("click", 1f);
                    Sound.Play("drill", 1f, -1f);
                }
                if (dialoguedelay <= 80)
                {
                    doortremble = true;
                }
                if (dialoguedelay == 60)
                {
                    Main.player.controlduck = false;
                }
            }
            // Flicker: below 0.9 the screen opens by 0.025 per update, otherwise it drops by
            // 0.125. From 0.9 it falls to 0.775 and climbs back in five updates, a six-update
            // cycle.
            if (cutscenestep > spawnencounterstep || doortremble)
            {
                if (screenpercent < 0.9f)
                {
                    screenpercent += 0.1f / 4f;
                }
                else
                {
                    screenpercent -= 0.1f / 4f*5;
                }
            }
            if (dialoguedelay <= -20)
            {
                if (pushed && fadingout == false)
                {
                    cutscenestep++;
                    ClearDialogue();
                    dialoguedelay = 1;
                    switch (cutscenestep)
                    {
                        case 1:
                            dialoguedelay = 140;
                            dialogue.Add(new DialogueBox("Meeeow... I rock at this!", font, new Vector2(400, 250), 400, "Boki", dialoguedelay, 0));
                            break;
                        case 2:
                            Main.player.running = true;
                            Main.player.target.X = 180;
                            dialoguedelay = 30;
                            dialogue.Add(new DialogueBox("Those Cybers have better watch out, because I'm ready to kick their metal butts!", font, new Vector2(400, 200), 400, "Boki", dialoguedelay, 0));
                            break;

                        case 3:
                            dialoguedelay = 60;
                            dialogue.Add(new DialogueBox("Meow!", font, new Vector2(200, 250), 400, "Boki", dialoguedelay, 0));
                            break;
                        case 4:
                            savantdirection = false;
                            Main.player.target.X = 0;
                            dialoguedelay = 200;
                            dialogue.Add(new DialogueBox("Hey, Boki?", font, new Vector2(350, 250), 500, "Savant", dialoguedelay, 0));
                            break;
                        case 5:
                            savantanim = 10;
                            savantframe = 0f;
                            dialoguedelay = 30;
                            dialogue.Add(new DialogueBox("*sigh*", font, new Vector2(350, 250), 500, "Savant", dialoguedelay, 1));
                            break;
                        case 6:
                            savantanim = 3;
                            savantframe = 0f;
                            Main.player.position = new Vector2(250, 270+Main.cameray);
                            Main.player.direction = 1;
                            Main.player.SetPlayerAnim(27);
                            Main.player.stuntype = 1;
                            Main.player.stunframes = 18;
                            Main.player.stunpar = 0;
                            Main.player.yspeed = -5f;
                            Vector2 pos = Main.player.positioncenter();
                            new Main.Particle(pos+new Vector2(Main.camera,0), Vector2.Zero, 3,
                                0, 6f, Main.GetDistortionColor(-(float)Math.PI / 2, 0.5f), Color.Black, 4f, 80, 7);
                            new Main.SavantKick(new Rectangle((int)pos.X - 50 + Main.camera, (int)pos.Y - 80, 100, 160), false, 20, false);
                            dialoguedelay = 60;
                            dialogue.Add(new DialogueBox("You realize it's past midnight, right?", font, new Vector2(350, 250), 500, "Savant", dialoguedelay, 0));
                            break;
                        case 7:
                            dialogue.Add(new DialogueBox("Meow, really?", font, new Vector2(200, 250), 400, "Boki", dialoguedelay, 0));
                            break;
                        // Picks the first reason that applies: last level 15 or more, session 60
                        // or more, more than three deaths (shown as deaths plus one tries),
                        // otherwise a fixed line.
                        case 8:
                            if(Main.lastleveltime.AllRemaining(2)>=15)
                                dialogue.Add(new DialogueBox("Just that one level was over "+Main.lastleveltime.AllRemaining(2)+" minutes.", font, new Vector2(350, 250), 500, "Savant", dialoguedelay, 0));
                            else if (Main.timethissession.AllRemaining(2) >= 60)
                                dialogue.Add(new DialogueBox("You have been playing for over " + Main.timethissession.AllRemaining(2) + " minutes.", font, new Vector2(350, 250), 500, "Savant", dialoguedelay, 0));
                            else if (Main.numtimesdied > 3)
                                dialogue.Add(new DialogueBox("It took you " + (Main.numtimesdied+1) + " tries to beat that level, so you should take a break.", font, new Vector2(350, 250), 500, "Savant", dialoguedelay, 0));
                            else
                                dialogue.Add(new DialogueBox("That was one of the hardest opponents in the simulation, so you should take a break.", font, new Vector2(350, 250), 500, "Savant", dialoguedelay, 0));
                            break;
                        case 9:
                            Main.player.running = false;
                            dialoguedelay = 60;
                            dialogue.Add(new DialogueBox("Do you really watch me the whole time, meow?", font, new Vector2(250, 250), 400, "Boki", dialoguedelay, 0));
                            break;
                        case 10:
                            dialoguedelay = 20;
                            savantanim = 10;
                            savantframe = 0f;
                            dialogue.Add(new DialogueBox("You are much more powerful than I had originally predicted.", font, new Vector2(350, 250), 500, "Savant", dialoguedelay, 0));
                            break;
                        case 11:

                            dialogue.Add(new DialogueBox("Challenges like that were supposed to be impossible for you.", font, new Vector2(350, 250), 500, "Savant", dialoguedelay, 0));
                            break;
                        case 12:
                            savantanim = 10;
                            savantframe = 0f;
                            savantreverse = true;
                            dialogue.Add(new DialogueBox("But don't get carried away and get yourself into real danger, okay?", font, new Vector2(350, 250), 500, "Savant", dialoguedelay, 0));
                            break;
                        case 13:

                            dialogue.Add(new DialogueBox("Now, go get some sleep.", font, new Vector2(350, 250), 500, "Savant", dialoguedelay, 0));
                            break;
                        case 14:
                            savantanim = 30;
                            savantframe = 0f;
                            Main.player.running = true;
                            Main.player.position = new Vector2(370, 270 + Main.cameray);
                            Main.player.direction = -1;
                            Main.player.SetPlayerAnim(27);
                            Main.player.stuntype = 1;
                            Main.player.stunframes = 18;
                            Main.player.stunpar = 0;
                            Main.player.yspeed = -5f;
                            pos = Main.player.positioncenter();
                            new Main.Particle(pos + new Vector2(Main.camera, 0), Vector2.Zero, 3,
                                0, 6f, Main.GetDistortionColor(-(float)Math.PI / 2, 0.5f), Color.Black, 4f, 80, 7);
                            new Main.SavantKick(new Rectangle((int)pos.X - 50 + Main.camera, (int)pos.Y - 80, 100, 160), false, 20, false);
                            dialoguedelay = 70;
                            dialogue.Add(new DialogueBox("Stop that!", font, new Vector2(550, 250), 400, "Boki", dialoguedelay, 0));
                            break;
                        // The box is built with 180, but the step waits only 120 updates, because
                        // dialoguedelay is overwritten after the box is added.
                        case 15:
                            Main.player.running = false;
                            savantanim = 6;
                            savantframe = 0f;
                            dialoguedelay = 180;

                            dialogue.Add(new DialogueBox("Meow, he could have at least closed the door.", font, new Vector2(550, 250), 400, "Boki", dialoguedelay, 0));
                            dialoguedelay = 120;
                            break;
                        case 16:
                            Main.player.running = false;
                            dialoguedelay = 150;
                            dialogue.Add(new DialogueBox("Well, I guess I should take his advice...", font, new Vector2(520, 250), 400, "Boki", dialoguedelay, 0));
                            Main.player.target.X = 180;
                            break;
                        case 17:
                            dialoguedelay = 240;
                            dialogue.Add(new DialogueBox("Or most of it, anyway.", font, new Vector2(420, 300), 400, "Boki", dialoguedelay, 0));
                            break;
                        // Fading and transitioning start together, and the player is moved to y 0.
                        case 18:
                            Sound.MusicPlay(0, 4, 2, false, 2);
                            dialoguedelay = 90;
                            fadingout = true;
                            transitioning = true;
                            Main.player.position.Y = 0;
                            break;
                    }
                }
            }
            // While transitioning, fadeoutpercent is held at 0, so the cover waits. Once Update
            // ends the transition, the value jumps to 1, so the card appears fully at once, and
            // UpdateGameEnd carries it on to 3.
            if (fadingout)
            {
                if (!transitioning && fadeoutpercent < 1f)
                {
                    fadeoutpercent = 1f;
                }
            }
            if(transitioning)
            {
                fadeoutpercent = 0f;
            }
        }
        /// <summary>
        /// Resets all shared state for a new training run or ending. It loads the room or fortress
        /// textures for the player type and creates the screen render target. With isGameEnd it
        /// then calls InitGameEnd, which overrides some of the values set here.
        /// </summary>
        public static void Init(ContentManager content, GraphicsDevice device, bool isGameEnd)
        {
            savantdirection = false;
            gameEndCutscene = isGameEnd;
            dialogue = new List<DialogueBox>();
            cutscenestep = 0;
            dialoguedelay = 0;
            playerteleport = 0f;
            houseDisplayType = HouseDisplayType.Boki;
            // The Robots ending draws the fortress core image through the bokihouse field, with a
            // shader picked by player type; the room door and title textures are not loaded on
            // this path.
            if (isGameEnd && endingtype == EndingType.Robots)
            {
                if (Main.player is Main.Boki)
                {
                    bokihouse = content.Load<Texture2D>("bosses\\fortressvirs-core");
                    virsfx = content.Load<Effect>("fortressfx");
                }
                else
                {
                    bokihouse = content.Load<Texture2D>("bosses\\fortressvirs-core");
                    virsfx = content.Load<Effect>("gigafx");
                }
            }
            else if (Main.player is Main.Boki)
            {
                bokihouse = content.Load<Texture2D>("bokihouse");
                bokihousedoor = content.Load<Texture2D>("bokihousedoor");
                flux = content.Load<Texture2D>("fluxtitle");
                // Puts the camera at the bottom of the play area.
                Main.cameray = Main.playheight - Main.screenheight;
            }
            else
            {
                savanthouse = content.Load<Texture2D>("savantroom");
                houseDisplayType = HouseDisplayType.Savant;
            }
            transitionpercent = 0f;
            transitioning = false;
            lastdialogue = -1;
            Main.player.control = false;
            // The Savant player starts with weapon slot 3 at -2; SavantHintText sets it to -1 in
            // the super shot box.
            if (Main.player is Main.Boki)
                Main.player.position.X = 450;
            else
                Main.player.weapon[3] = -2;
            Main.player.target = Main.player.positioncenter();
            timebeforehint = 0;
            cleared = false;
            begindialogue = false;
            active = true;
            savantfade = 0f;
            savantfadetarget = 0f;
            savantanim = 0;
            savantframe = 0f;
            savantreverse = false;
            Main.letterboxpercent = 1f;
            screenpercent = 0f;
            doorframe = 0f;
            cutinposition = 0f;
            cutinalpha = 0;
            // A new 256 by 256 target is created on every Init.
            fluxtitle = new RenderTarget2D(device, 256, 256, 1, SurfaceFormat.Bgr32);
            tutorialcutscenevariation = 0;
            enemieskilledwithsupershot = 0;
            enemieskilledwithoutsupershot = 0;
            helplessexchikkeskilled = 0;
            inlastarea = false;
            itemdropped = false;
            if (isGameEnd)
                InitGameEnd(content, device);
            zoom = 1f;
        }
        /// <summary>
        /// One frame of the scene, and the order matters. The frame counter ticks first, then come
        /// the room particles and last-area spawning. Next runs exactly one of the ending,
        /// post-level, intro or hint branches, then the transition, the tile reveal, the Savant
        /// fade and the Savant animation. The ending branch lowers dialoguedelay before its script
        /// runs; the post-level and intro branches lower it after.
        /// </summary>
        public static void Update(Font font, Input input, bool pushed)
        {
            frame++;
            // The Savant room's monitors are outlined with particles only while the room is fully
            // bright and no transition runs.
            if (houseDisplayType == HouseDisplayType.Savant && !transitioning && GetHouseBrightness() == 1f)
            {
                int width = 9;

                int height = 3;
                Vector2 block = new Vector2(435, 389);
                // Every 10 frames, three glow particles pulse at fixed spots, their sizes swaying
                // with sines of different periods. Every other frame two spinning sparks are
                // added.
                if (frame % 10 == 0)
                {
                    new Main.Particle(block + new Vector2(0, 20), Vector2.Zero, 4,
                        0, 3.5f + (float)Math.Sin(frame / 30f) * 1f, new Color(1f, 0f, 0f, 1f), new Color(1, 0, 0, 0), 0f, 60);
                    new Main.Particle(new Vector2(215, 320), Vector2.Zero, 4,
                        0, 2.5f + (float)Math.Sin(frame / 45f) * 1f, new Color(0f, 1f, 0f, 0.1f), new Color(1, 1, 0, 0), 0f, 60);
                    new Main.Particle(new Vector2(727, 301), Vector2.Zero, 4,
                        0, 2f + (float)Math.Sin(frame / 50f) * .7f, new Color(0f, 1f, 0f, 0.1f), new Color(1, 1, 0, 0), 0f, 60);
                }
                if (frame % 2 == 0)
                {
                    new Main.Particle(new Vector2(656, 368), Vector2.Zero, 4,
                        0, 1, new Color(1f, 1f, 1f, 1f), new Color(0f, 0f, 1f, 1f), 0f, 30, new Vector2(1f, 0.1f), new Vector2(1f, 0f),
                        Main.RandAngle());
                    new Main.Particle(new Vector2(680, 354), Vector2.Zero, 4,
                        0, 1, new Color(1f, 1f, 1f, 1f), new Color(0f, 0f, 1f, 1f), 0f, 30, new Vector2(1f, 0.1f), new Vector2(1f, 0f),
                        Main.RandAngle());
                }
                // Ring -1 outlines the monitors themselves; rings 0 to 2 are shrinking copies
                // pulled toward block. n starts at -2 on even frames and -1 on odd ones and steps
                // by 2, so odd and even monitors take turns. Negative n are the two side monitors,
                // outlined only in ring -1.
                for (int n2 = -1; n2 < height; n2 += 1)
                {
                    for (int n = frame % 2 - 2; n < width; n += 2)
                    {
                        if (n >= 0 || n2 < 0)
                        {
                            VertexPositionColorTexture[] vertices = new VertexPositionColorTexture[4];
                            for (int m = 0; m < 4; m++)
                                vertices[m] = GetSavantHouseScreen(n, m);
                            Vector2[] screen = new Vector2[4];
                            float[] scalein = new float[4];
                            for (int m = 0; m < 4; m++)
                            {
                                // Converts the vertex from -1..1 device coordinates to pixels,
                                // flipping y.
                                screen[m].X = (vertices[m].Position.X + 1) * Main.screenwidth / 2;
                                screen[m].Y = (-vertices[m].Position.Y + 1) * Main.screenheight / 2;
                                scalein[m] = 0;
                                if (n2 >= 0)
                                {
                                    // scalein = 1 - ((ring / 3 + frame / 60) mod 1), so each copy
                                    // loops once per 60 frames. For ring 1 at frame 30 it is 1 -
                                    // 0.833 = 0.167: the copy sits 13 percent of the way to block
                                    // and draws at alpha 0.167.
                                    scalein[m] = (1 - ((n2 / (float)height) + frame / 60f) % 1f);
                                    screen[m] = Vector2.Lerp(screen[m], block, scalein[m] * 0.8f);
                                }
                            }
                            for (int m = 0; m < 4; m++)
                            {
                                float alpha = 1;
                                if (n2 >= 0)
                                    alpha = (1 - scalein[m]) * 0.2f;
                                // Each edge becomes a line particle at its midpoint, rotated along
                                // the edge and stretched by edge length / 54. Main monitors are
                                // red; side monitors are blue with a slight random drift, plus
                                // corner sparks on alternating pairs of frames.
                                float scale = Main.Distance(screen[m], screen[(m + 1) % 4]) / 54f;
                                if (n >= 0)
                                {
                                    new Main.Particle((screen[m] + screen[(m + 1) % 4]) / 2f, Vector2.Zero, 5,
                                        1, 1, new Color(1f, 0.3f, 0.3f, alpha), new Color(1, 0, 0, alpha), 0f, 4, new Vector2(scale, .05f), new Vector2(scale, 0), Main.AngleTo(screen[m], screen[(m + 1) % 4]));
                                }
                                else
                                {
                                    new Main.Particle((screen[m] + screen[(m + 1) % 4]) / 2f, Main.AngleToVector(Main.RandAngle())*0.2f, 5,
                                        1, 1, new Color(0.3f, 0.3f, 1f, alpha), new Color(0, 0, 1, alpha), 0f, 10, new Vector2(scale, .02f), new Vector2(scale, 0), Main.AngleTo(screen[m], screen[(m + 1) % 4]));
                                    if (frame % 4 < 2)
                                    {
                                        if (m != 3 || n != -1)
                                            new Main.Particle(screen[m], Vector2.Zero, 4,
                                                0, 1, new Color(1f, 1f, 1f, alpha), new Color(0, 0, 1, alpha), 0f, 30, new Vector2(1f, 0.1f), new Vector2(1f, 0f),
                                                Main.RandAngle());
                                    }
                                }
                            }
                        }
                    }
                }
            }


            // Enemies are counted only if alive and inside a band near the camera, and the band
            // differs by player type.
            Rectangle enemyrange;
            if (Main.player is Main.Boki)
                enemyrange = new Rectangle(Main.camera, 0, 700, 540);
            else
                enemyrange = new Rectangle(Main.camera, 600, 800, 600);
            int enemycount = 0;
            foreach (Main.Enemy f in Main.enemies)
                if (enemyrange.Contains(new Point((int)f.position.X, (int)f.position.Y)) && !f.dead)
                    enemycount++;
            int enemystosummon = 15;
            // In the last area, while fewer than 6 counted enemies remain and fewer than 15
            // super-shot kills are made, one enemy spawns per update. Its type is picked at random
            // from the list, and its spot is rerolled until it is at least 250 pixels from the
            // player in x. It drops its weapon and half its ammo.
            if (enemycount < 6 && inlastarea && !cleared && enemieskilledwithsupershot < enemystosummon)
            {
                int[] enabled = new int[] { 1, 16, 2, 27, 17 };
                int[] versions = new int[] { 0, 0, 0, 0, 0 };
                int r = rand.Next(0, enabled.Length);
                Vector2 rpos = Main.player.position;
                while (Math.Abs(rpos.X - Main.player.position.X) < 250f)
                {
                    if (Main.player is Main.Boki)
                        rpos = new Vector2(rand.Next(30, 661) + Main.camera, rand.Next(270, 450));
                    else
                        rpos = new Vector2(rand.Next(30, 743) + Main.camera, rand.Next(800, 1086));
                }
                Main.Enemy.nextversion = 0;
                Main.Enemy e = Main.Enemy.SpawnAuto(enabled[r], versions[r], 0, rpos, true);
                e.willdropweapon = true;
                e.ammodrop /= 2;
            }
            // The area counts as cleared when 15 super-shot kills are made and the counted band is
            // empty. Without any unlocked metal blocks, the post-level talk then uses variation 2.
            if (enemieskilledwithsupershot >= enemystosummon && enemycount == 0)
            {
                cleared = true;
                if (!Main.unlockedanymetalblocks)
                    tutorialcutscenevariation = 2;
            }
            // Exactly one branch runs: the ending, the post-level talk, the intro while the player
            // lacks control, or hints while they have it.
            if (gameEndCutscene)
            {
                dialoguedelay--;
                UpdateGameEnd(font, input, pushed);
            }
            else if (begindialogue)
            {
                // Counts the hitbox columns that have terrain 3 pixels below the player against
                // those that do not. If the empty columns outnumber the solid ones, the strip
                // under the hitbox is destroyed.
                if (Main.player is Main.Boki)
                {
                    int leftmost = 0;
                    int rightmost = 0;
                    for (int w2 = Main.Player.floorhitbox.Left; w2 < Main.Player.floorhitbox.Right; w2++)
                    {
                        if (Main.TerrainCheckCamera(Main.player.position + new Vector2(w2, 3)))
                            leftmost++;
                        else
                            rightmost++;
                    }
                    if (rightmost > leftmost)
                        Main.DestroyTerrainBox(Main.player.position, new Rectangle(Main.Player.floorhitbox.Left, 1, Main.Player.floorhitbox.Width, 3));
                }
                Main.player.control = false;
                FinishedDialogue(font, input, pushed);
                dialoguedelay--;
            }
            else if (!Main.player.control)
            {
                if (Main.player is Main.Boki)
                {
                    Main.camerafocuspoints.Add(new Vector2(-1000, 1000));
                    if (cutscenestep <= 2)
                    {
                        Main.player.position.Y = Main.playheight - 215;
                        Main.player.position.X = 480;
                        Main.player.direction = -1;
                        if (cutscenestep == 0)
                            Main.player.SetPlayerAnim(72);
                    }
                }
                else
                    Main.camerafocuspoints.Add(new Vector2(-1000, -1000));

                IntroDialogue(font, input, pushed);
                dialoguedelay--;
            }
            else
            {
                if (Main.player is Main.Boki)
                    BokiHintText(font, input);
                else
                    SavantHintText(font, input);
            }

            // Leaving mission mode deletes every box and sets Main.training to false.
            if (Main.gamemode != Main.GameMode.Mission)
            {
                for (int w = 0; w < dialogue.Count(); w++)
                    dialogue[w].Delete();
                Main.training = false;
            }

            // During a transition, error sounds play every 4 frames and black falling particles
            // keep being added.
            if (transitioning)
            {
                if (frame % 4 == 0)
                    Sound.Play("error", 1f, Main.RandUnit());
                // On its first update the transition knocks the player back (Boki only) and
                // flashes the screen. It spawns 180 particles while running the particle update 60
                // times, so the static appears already spread out.
                if (transitionpercent == 0f)
                {
                    if (Main.player is Main.Boki)
                    {
                        Main.player.stunframes = 25;
                        Main.player.stunpar = 0;
                        Main.player.stuntype = 1;
                        Main.player.yspeed = -3;
                        Main.player.forcefulljump = true;
                        Main.player.SetPlayerAnim(27);
                    }
                    Main.player.controlduck = false;
                    Main.player.running = true;
                    Main.ScreenFlash(0.7f, 40);
                    for (int y1 = 0; y1 < 60; y1++)
                    {
                        for (int y2 = 0; y2 < 3; y2++)
                        {
                            new Main.Particle(new Vector2(rand.Next(0, 100) * 8, rand.Next(-50, 100) * 8), new Vector2(0, (float)rand.NextDouble() * 2), 5,
                                1, 1, new Color(0f, 0f, 0f, 1f), Color.Black, 0f, 180, new Vector2(1, rand.Next(1, 5)), new Vector2(1, rand.Next(1, 5)));
                        }
                        Main.UpdateParticles(false, false);
                    }
                    Sound.Play("shutdown2", 1, 0f);
                    Sound.Play("shutdown2", 1, -1f);
                }
                else
                    for (int w1 = 0; w1 < 3; w1++)
                    {
                        new Main.Particle(new Vector2(rand.Next(0, 100) * 8, rand.Next(-50, 100) * 8), new Vector2(0, (float)rand.NextDouble() * 2), 5,
                                1, 1, new Color(0f, 0f, 0f, 1f), Color.Black, 0f, 180, new Vector2(1, rand.Next(1, 5)), new Vector2(1, rand.Next(1, 5)));
                    }
                Main.player.target = Main.player.positioncenter();
                // The transition lasts 240 updates when fadingout is set, 150 otherwise. The noise
                // loop's volume follows sin(pi * progress) * 0.2, peaking halfway.
                if (fadingout == true)
                    transitionpercent += 1f / 30f / 8f;
                else
                    transitionpercent += 1f / 30f / 5f;
                if (sound != null)
                    sound.Volume = MathHelper.Max((float)Math.Sin(transitionpercent * Math.PI) * 0.2f, 0) * Sound.soundvolume;
                Main.terrainfadepercent = 0f;
                // At the end: teleport sounds, progress held at 1, particles cleared, a full
                // flash, collision restored for the Savant player, and frame reset to 0.
                if (transitionpercent > 1f)
                {
                    Sound.Play("teleport", 1f, 0f);
                    Sound.Play("teleport", 1f, -0.5f);
                    transitionpercent = 1f;
                    transitioning = false;
                    Main.particles.Clear();
                    Main.ScreenFlash(1f, 60);
                    if (Main.player is Main.Savant)
                    {
                        Main.player.ignorecollision = false;
                    }
                    frame = 0;
                }
            }
            // Staggered reveal of metal tiles. Tile w3 stays unanimated while (w3 * 0.731) mod 1
            // exceeds frame / 60, so after frame is reset, tile 1 waits until frame 44 and tile 2
            // until frame 28.
            for (int w3 = 0; w3 < Main.specialobjects.Count(); w3++)
            {
                if (Main.specialobjects[w3].type == 0)
                {
                    if (transitioning || ((w3 * .731f) % 1f > frame / 60f))
                    {
                        Main.specialobjects[w3].animation1 = 0f;
                        Main.specialobjects[w3].animation2 = 0f;
                    }
                }
            }
            // Screen edge particles are added every third frame while the room is mostly visible
            // and the screen is open, except in the Robots ending.
            if (GetHouseBrightness() > 0.5f && screenpercent > 0.01f && !transitioning && frame % 3 == 0)
            {
                if (!gameEndCutscene || endingtype != EndingType.Robots)
                    FluxScreenParticles();
            }
            // A teleport puff and a SavantKick mark the update on which the figure starts
            // appearing or starts leaving.
            if ((savantfadetarget > 0f && savantfade == 0f) || (savantfadetarget < 1f && savantfade == 1f))
            {
                new Main.Particle(savantpos + new Vector2(Main.camera, 0), Vector2.Zero, 3,
                                0, 6f, Main.GetDistortionColor(-(float)Math.PI / 2, 0.5f), Color.Black, 4f, 80, 7);
                int halfwidth = 50;
                int halfheight = 80;
                new Main.SavantKick(new Rectangle((int)savantpos.X - halfwidth + Main.camera,
                    (int)savantpos.Y - halfheight, halfwidth * 2, halfheight * 2), false, 20, false);
            }
            // Fading out from 1 runs 0.89, 0.79, about 0.70 and so on, and clamping stops it at 0.
            savantfade += (savantfadetarget - savantfade) / 10f + Math.Sign(savantfadetarget - savantfade) * .01f;
            if (savantfadetarget > savantfade)
                savantfade = savantfadetarget;
            savantfade = MathHelper.Clamp(savantfade, 0f, 1f);
            // Animation 0 is swapped for 1 as soon as the figure is almost fully visible.
            if (savantfade > 0.95f && savantanim == 0)
            {
                savantanim = 1;
                savantframe = 0f;
            }
            // Walks backwards so that RemoveAt does not skip the box after the one removed.
            for (int q = dialogue.Count() - 1; q >= 0; q--)
                if (dialogue[q].Update(font))
                    dialogue.RemoveAt(q);
            if (dialoguedelay % 3 == 0)
                randflicker = (float)rand.NextDouble() * 0.3f;

            // savantanimation columns as used here and in Draw: 0 is the first sprite index
            // (1-based), 1 the length, 2 the next animation, 3 the step per update.
            savantframe += Main.Player.savantanimation[savantanim, 3];
            // At the end of a row, animation 9 also hides the figure. Animation 30 plays once more
            // backwards with the figure mirrored and returns early. Any other row moves on to its
            // next animation, but a reversed playback always goes to 2.
            if (savantframe >= Main.Player.savantanimation[savantanim, 1])
            {
                if (savantanim == 9 && savantfadetarget > 0f)
                    savantfadetarget = 0f;
                if (savantanim == 30 && savantreverse == false)
                {
                    savantframe = 0;
                    savantdirection = !savantdirection;
                    savantreverse = true;
                    return;
                }
                savantframe = 0f;
                savantanim = (int)Main.Player.savantanimation[savantanim, 2];
                if (savantreverse)
                {
                    savantanim = 2;
                    savantreverse = false;
                }
            }
        }

        /// <summary>
        /// Outlines the in-room screen with particles, using the same size rule DrawBG uses for the
        /// screen image: width 256 * 0.6 * clamp(screenpercent * 1.7, 0, 1), height 128 * 0.84,
        /// centred on (380, 280). At screenpercent 0.3 that gives a 78 by 107 box from (341, 227).
        /// </summary>
        public static void FluxScreenParticles()
        {
            Vector2 screendimensions = 0.6f * new Vector2(MathHelper.Clamp(screenpercent * 1.7f, 0, 1), 1.4f);
            Rectangle screenbounds = new Rectangle(380 - (int)(screendimensions.X * 128), 280 - (int)(screendimensions.Y * 64),
                (int)(screendimensions.X * 256), (int)(screendimensions.Y * 128));
            // Edges run clockwise from the top-right corner. Each gets a spark at its start corner
            // and a line particle along it, sized by edge length / 54.
            for (int j = 0; j < 4; j++)
            {
                Vector2 start, end;
                if (j == 0)
                {
                    start = new Vector2(screenbounds.Right, screenbounds.Top);
                    end = new Vector2(screenbounds.Right, screenbounds.Bottom);
                }
                else if (j == 1)
                {
                    start = new Vector2(screenbounds.Right, screenbounds.Bottom);
                    end = new Vector2(screenbounds.Left, screenbounds.Bottom);
                }
                else if (j == 2)
                {
                    start = new Vector2(screenbounds.Left, screenbounds.Bottom);
                    end = new Vector2(screenbounds.Left, screenbounds.Top);
                }
                else
                {
                    start = new Vector2(screenbounds.Left, screenbounds.Top);
                    end = new Vector2(screenbounds.Right, screenbounds.Top);
                }
                new Main.Particle(start, Vector2.Zero, 4,
                        1, 1, new Color(.5f, .5f, 1f, 1f), new Color(0f, 0f, 1f, 0f), Main.RandUnit()*3f, 40, new Vector2(0, 1), new Vector2(0.4f, 1),
                        Main.RandAngle(), 0);
                float size = Main.Distance(start, end) / (24 * 2.25f);
                new Main.Particle((start + end) / 2f, Main.AngleToVector(Main.RandAngle())*0.1f, 5,
                    1, 1, new Color(.5f, .5f, 1f, 1f), new Color(0f, 0f, 1f, 0f), 0, 40, new Vector2(size, 0f), new Vector2(size, 0.08f),
                    Main.AngleTo(start,end), 0);
            }
            // A spark below the bottom centre, and one that travels from there to a random point
            // on the bottom edge in 30 updates.
            Vector2 middle = new Vector2(screenbounds.Center.X + 3, screenbounds.Bottom + 24);
            new Main.Particle(middle, Vector2.Zero, 4,
                        0.7f, 0.6f, new Color(.5f, .5f, 1f, 1f), new Color(0f, 0f, 1f, 0f), Main.RandUnit()*3f, 40, new Vector2(0, 1), new Vector2(0.4f, 1),
                        Main.RandAngle(), 0);
            int time = 30;
            new Main.Particle(middle, (new Vector2(rand.Next(screenbounds.Left, screenbounds.Right), screenbounds.Bottom) - middle) / time, 4,
                        1, 1, new Color(.5f, .5f, 1f, 1f), new Color(0f, 0f, 1f, 0f), 0, time, new Vector2(1, 0), new Vector2(1, 0.1f),
                        0, 0);
        }

        /// <summary>
        /// Runs each update while Boki has control, keeping the tutorial level stocked and
        /// narrated. It tops up weapon sources so the needed weapons stay obtainable, and opens a
        /// secret path. It also steps a hint sequence through lastdialogue, based on the player's
        /// position in screen x and world y.
        /// </summary>
        private static void BokiHintText(Font font, Input input)
        {
            // Tasbeht enemies with more than 1 max HP are set to 50 and regain 1 HP every 5
            // frames; their presence is what allows the detonate carrier to spawn.
            bool gainhits = false;
            foreach (Main.Enemy e in Main.enemies)
                if (e is Main.Tasbeht && e.hitpointmax > 1)
                {
                    e.hitpointmax = 50;
                    if (frame % 5 == 0 && e.hitpoints < e.hitpointmax)
                        e.hitpoints++;
                    gainhits = true;
                }
            // A weapon counts as available if it is on the field, carried by an enemy more than
            // 1000 pixels right of the camera, in a player slot, or on a pickup. For the shooting
            // weapon, a type 5 special tile also counts.
            bool shootspawned = Main.IsWeaponOnField(2);
            bool detonatespawned = false;
            bool switchspawned = false;
            foreach (Main.Enemy e in Main.enemies)
                if (e.position.X - Main.camera > 1000)
                {
                    if (e.willdropweapon && e.weapondrop == 8)
                        detonatespawned = true;
                    if (e.willdropweapon && e.weapondrop == 9)
                        switchspawned = true;
                }
            for (int w1 = 0; w1 < 3; w1++)
            {
                if (Main.player.weapon[w1] == 2)
                    shootspawned = true;
                if (Main.player.weapon[w1] == 8)
                    detonatespawned = true;
                if (Main.player.weapon[w1] == 9)
                    switchspawned = true;
            }
            // Pickups have their timer held at 200, except in three cases: far right in the upper
            // half, on the lower floor while the player is above it (the shooting weapon
            // excepted), and the shooting weapon left of x 1255.
            foreach (Items.Pickup p in Items.itempickups)
            {
                if (p is Items.WeaponPickup)
                {
                    if (!((p.position.X > 1800 + Main.camera) && (p.position.Y < 550))
                        && !(p.position.Y >= 550 && Main.player.position.Y < 550 && (p as Items.WeaponPickup).type != 2)
                        && !((p as Items.WeaponPickup).type == 2 && p.position.X < 1255 + Main.camera))
                        p.timer = 200;
                }
                if (p is Items.WeaponPickup && (p as Items.WeaponPickup).type == 2)
                    shootspawned = true;
                if (p is Items.WeaponPickup && (p as Items.WeaponPickup).type == 8)
                    detonatespawned = true;
                if (p is Items.WeaponPickup && (p as Items.WeaponPickup).type == 9)
                    switchspawned = true;
            }
            foreach (Main.SpecialTile tile in Main.specialobjects)
            {
                if (tile.type == 5)
                    shootspawned = true;
            }
            //spawn shooting weapon
            if (!shootspawned)
            {
                // The replacement carrier spawns at y -70, above the screen, and drops weapon 2.
                Main.Tasbeht t = new Main.Tasbeht(0, 0, new Vector2(1416 + Main.camera, 256), true);
                t.position.Y = -70;
                t.weapondrop = 2;
                t.willdropweapon = true;
            }
            //spawn detonate weapon
            bool spawningdetonate = false;
            foreach (Main.Enemy e in Main.enemies)
                if (e is Main.Tasbeht)
                {
                    if (e.weapondrop == 8 || e.weapondrop == 9)
                        spawningdetonate = true;
                }
            // Only one detonate or switch carrier exists at a time. It spawns while a Tasbeht is
            // alive and the player stands in the super shot box, dropping weapon 8 until that is
            // available and weapon 9 after.
            if (!detonatespawned || !switchspawned)
            {
                if (!spawningdetonate)
                {
                    if (gainhits && PlayerInBox(new Rectangle(1620, 231, 200, 240)))
                    {
                        Main.Tasbeht t = new Main.Tasbeht(0, 0, new Vector2(1783 + Main.camera, 305), true);
                        t.position.Y = -70;
                        if (!detonatespawned)
                            t.weapondrop = 8;
                        else
                            t.weapondrop = 9;
                        t.willdropweapon = true;
                    }
                }
            }
            //unlock secret area
            Main.Enemy tasbehtspeed = null;
            // If the Tasbeht between x 920 and 980 from the camera is dead, a metal block is
            // placed at (848, 32), unless a type 0 tile already starts there.
            for (int w = 0; w < Main.enemies.Count(); w++)
            {
                if (Main.enemies[w].position.X > 920 + Main.camera && Main.enemies[w].position.X < 980 + Main.camera)
                    if (Main.enemies[w] is Main.Tasbeht)
                        tasbehtspeed = Main.enemies[w];
            }
            if (tasbehtspeed != null)
            {
                if (tasbehtspeed.dead)
                {
                    Rectangle nonvoid = new Rectangle(848, 32, 32, 72);
                    bool orev = false;
                    foreach (Main.SpecialTile t in Main.specialobjects)
                    {
                        if (t.type == 0)
                            if (t.rect.X == nonvoid.X && t.rect.Y == nonvoid.Y)
                                orev = true;
                    }
                    if (!orev)
                        Main.CreateMetalGround(nonvoid, true);
                }
            }
            //text
            if (lastdialogue < 0 && PlayerInBox(new Rectangle(210, 850, 510, 280)))
            {
                ClearDialogue();
                dialogue.Add(new DialogueBox("Jump with |" + input.GetKeyName("Jump") + "|", font, new Vector2(Main.screenwidth - 60, 90), 300, "Computer2", 10, -1));
                lastdialogue = 0;
            }

            // In this box the pickup hint (2) wins once any pickup has been seen; before that, the
            // shoot hint (1) shows. The button text follows the pickup settings, and fully
            // automatic pickup just says to touch one.
            if (PlayerInBox(new Rectangle(820, 630, 540, 370)))
            {
                if ((itemdropped || Items.itempickups.Count() > 0) && lastdialogue!=2)
                {
                    itemdropped = true;
                    ClearDialogue();
                    string pickupbutton = "touch one";
                    if (input.pickupauto != Input.PickupAuto.All)
                    {
                        if (input.pickuptype == Input.PickupType.Shoot)
                            pickupbutton = "use " + input.GetKeyName("Shoot");
                        else if (input.pickuptype == Input.PickupType.DShoot)
                            pickupbutton = "use " + font.D() + input.GetKeyName("Shoot",false);
                        else if (input.pickuptype == Input.PickupType.Kick)
                            pickupbutton = "use " + input.GetKeyName("Kick");
                        else if (input.pickuptype == Input.PickupType.Drop)
                            pickupbutton = "use " + input.GetKeyName("Drop Weapon");
                    }
                    dialogue.Add(new DialogueBox("Defeated enemies drop glowing spheres - |" + pickupbutton + "| to copy that enemy's weapon", font,
                        new Vector2(Main.screenwidth - 60, 90), 400, "Computer2", 10, -1));
                    lastdialogue = 2;
                }
                else if (!itemdropped && lastdialogue!=1)
                {
                    ClearDialogue();
                    dialogue.Add(new DialogueBox("Shoot with |" + input.GetKeyName("Shoot") + "| in any direction", font,
                        new Vector2(Main.screenwidth - 60, 90), 400, "Computer2", 10, -1));
                    lastdialogue = 1;
                }
            }
            // A thin strip above that box clears the hint and marks 2, so the earlier hints do not
            // come back.
            if (PlayerInBox(new Rectangle(820, 610, 540, 20)) && lastdialogue < 2)
            {
                ClearDialogue();
                lastdialogue = 2;
            }
            // The kick hint (3) waits until no Waihnt is below y 560.
            bool waihntsovercirclestart = false;
            foreach (Main.Enemy e in Main.enemies)
                if (e is Main.Waihnt && e.position.Y > 560)
                    waihntsovercirclestart = true;
            if (lastdialogue != 3 && PlayerInBox(new Rectangle(1580, 860, 120, 290)) && !waihntsovercirclestart)
            {
                ClearDialogue();
                dialogue.Add(new DialogueBox("Kick with |" + input.GetKeyName("Kick") + "|", font,
                        new Vector2(Main.screenwidth - 60, 90), 320, "Computer2", 10, -1));
                lastdialogue = 3;
            }
            bool konthetsover = false;
            foreach (Main.Enemy e in Main.enemies)
                if (e is Main.Konthet && e.position.Y > 560)
                    konthetsover = true;
            // Coming from hint 3 or earlier, this box shows the weapon switch hint (4) only for
            // control scheme 1 with two or more weapons held; otherwise it just clears and marks
            // 5. Standing here also starts the double-jump timer, whose hint (6) appears after 900
            // updates while no Konthet is below y 560.
            if(PlayerInBox(new Rectangle(1805,880,220,540)))
            {
                if (lastdialogue <= 3)
                {
                    ClearDialogue();
                    int weaponsheld = 0;
                    for (int j = 0; j < 3; j++)
                        if (Main.player.weapon[j] >= 0)
                            weaponsheld++;
                    if (lastdialogue != 4 && input.controlscheme == 1 && weaponsheld > 1)
                    {
                        ClearDialogue();
                        WeaponSwitchText(input, font);
                        lastdialogue = 4;
                    }
                    else if (lastdialogue != 5 && lastdialogue != 4)
                    {
                        ClearDialogue();
                        lastdialogue = 5;
                    }
                }
                if (!konthetsover && lastdialogue != 6)
                {
                    if (timebeforehint == 0)
                        timebeforehint = 1;
                    if (timebeforehint > 900)
                    {
                        ClearDialogue();
                        dialogue.Add(new DialogueBox("Press |" + input.GetKeyName("Jump") + "| in the air to jump again", font,
                            new Vector2(Main.screenwidth / 2 + 50, 500), 450, "Computer2", 10, 0));
                        lastdialogue = 6;
                    }
                }
            }
            if (timebeforehint > 0)
                timebeforehint++;
            // Entering this area clears the hint and marks 7; after 10 helpless kills the weapon
            // switch hint shows and marks 8.
            if (PlayerInBox(new Rectangle(1600, 540, 450, 150)))
            {
                if (lastdialogue < 7)
                {
                    ClearDialogue();
                    lastdialogue = 7;
                }
                if(lastdialogue==7 && helplessexchikkeskilled>=10)
                {
                    WeaponSwitchText(input,font);
                    lastdialogue = 8;
                }
            }
            // Super shot hint (10). The longer wording names the switch keys when control scheme 1
            // uses the switch menu.
            if (lastdialogue < 10)
            {
                if (PlayerInBox(new Rectangle(1620, 231, 200, 240)))
                {
                    ClearDialogue();
                    if (input.controlscheme == 1 && input.weaponswitchmenu == 1)
                    dialogue.Add(new DialogueBox("Press |" + input.GetKeyName("Super Shot") + "| to fire a combined shot! This mixes |" +
                        "every weapon you're holding| - check the menu with " + input.GetKeyName("Switch L", false)+"/"+input.GetKeyName("Switch R"), font,
                        new Vector2(Main.screenwidth / 2 + 40, 470), 600, "Computer2", 10, 0));
                    else
                    dialogue.Add(new DialogueBox("Press |" + input.GetKeyName("Super Shot") + "| to fire a combined shot! This has" +
                        " the properties of |every weapon you're holding|.", font,
                        new Vector2(Main.screenwidth / 2 + 40, 470), 600, "Computer2", 10, 0));
                    lastdialogue = 10;
                }
            }
            if (lastdialogue < 11 && PlayerInBox(new Rectangle(1590, 140, 30, 470)))
            {
                ClearDialogue();
                lastdialogue = 11;
            }

            // While no Inensi exist, this area shows how to pick up with full slots (12) until
            // weapon 2 is held, then clears (13).
            if (lastdialogue < 14 && PlayerInBox(new Rectangle(1248, 145, 336, 456)))
            {
                int inensisonscreen = 0;
                for (int j = 0; j < Main.enemies.Count(); j++)
                    if (Main.enemies[j] is Main.Inensi)
                        inensisonscreen++;
                bool shootspawnedinarea = Main.player.weapon[0] == 2 || Main.player.weapon[1] == 2 || Main.player.weapon[2] == 2;
                if (inensisonscreen == 0)
                {
                    if (!shootspawnedinarea && lastdialogue != 12)
                    {
                        ClearDialogue();
                        if(input.pickuptype == Input.PickupType.Shoot)
                            dialogue.Add(new DialogueBox("Press |" + input.GetKeyName("Shoot") + "| to pick up weapons if all 3 slots are already full", font, new Vector2(Main.screenwidth - 60, 90), 470, "Computer2", 10, -1));
                        else if (input.pickuptype == Input.PickupType.DShoot)
                            dialogue.Add(new DialogueBox("Press |" + font.D()+input.GetKeyName("Shoot",false) + "| to pick up weapons if all 3 slots are already full", font, new Vector2(Main.screenwidth - 60, 90), 470, "Computer2", 10, -1));
                        else if (input.pickuptype == Input.PickupType.Kick)
                            dialogue.Add(new DialogueBox("Press |" + input.GetKeyName("Kick") + "| to pick up weapons if all 3 slots are already full", font, new Vector2(Main.screenwidth - 60, 90), 470, "Computer2", 10, -1));
                        else if(input.pickuptype == Input.PickupType.Drop)
                            dialogue.Add(new DialogueBox("Press |" + input.GetKeyName("Drop Weapon") + "| to pick up weapons if all 3 slots are already full", font, new Vector2(Main.screenwidth - 60, 90), 470, "Computer2", 10, -1));
                        lastdialogue = 12;
                    }
                    if (shootspawnedinarea && lastdialogue != 13)
                    {
                        ClearDialogue();
                        lastdialogue = 13;
                    }
                }
            }
            // The dodge hint (14) may replace any hint except 2.
            if (lastdialogue != 14 && lastdialogue!=2 && PlayerInBox(new Rectangle(870, 100, 100, 450)))
            {
                ClearDialogue();
                if (input.commanddodge)
                    dialogue.Add(new DialogueBox("Press |" + input.GetKeyName("Dodge") + "| or |"+font.D()+input.GetKeyName("Jump",false)+"| to dodge-roll", font, new Vector2(Main.screenwidth - 60, 90), 470, "Computer2", 10, -1));
                else
                    dialogue.Add(new DialogueBox("Press |" + input.GetKeyName("Dodge") + "| to dodge-roll", font, new Vector2(Main.screenwidth - 60, 90), 470, "Computer2", 10, -1));
                lastdialogue = 14;
            }

            // Entering the last area starts spawning, clears the hints and builds a metal column
            // at x 736, from Main.screentopthreshold down to 52 above y 605.
            if (lastdialogue < 20 && PlayerInBox(new Rectangle(0, 90, 660, 440)))
            {
                inlastarea = true;
                ClearDialogue();
                lastdialogue = 20;
                Main.CreateMetalGround(new Rectangle(736, Main.screentopthreshold, 50, 605-Main.screentopthreshold-52), true);
            }
            // After three kills without the super shot in the last area, a final hint says the
            // combined shot is stronger.
            if(lastdialogue<21 && enemieskilledwithoutsupershot>2)
            {
                ClearDialogue();
                dialogue.Add(new DialogueBox("Your combined shot is much more powerful than using weapons individually!", font,
                        new Vector2(Main.screenwidth - 60,90), 440, "Computer2", 10, -1));
                lastdialogue = 21;
            }
        }
        /// <summary>
        /// Adds the weapon switch hint only for control scheme 1. The wording uses "or" when the
        /// switch menu setting is 1 and "and" otherwise.
        /// </summary>
        private static void WeaponSwitchText(Input input, Font font)
        {
            if (input.controlscheme == 1)
            {
                if (input.weaponswitchmenu == 1)
                    dialogue.Add(new DialogueBox("Use |" + input.GetKeyName("Switch L") + "| or |" + input.GetKeyName("Switch R") +
                        "| to switch between weapons", font, new Vector2(Main.screenwidth / 2 + 50, 500), 450, "Computer2", 10, 0));
                else
                    dialogue.Add(new DialogueBox("Use |" + input.GetKeyName("Switch L") + "| and |" + input.GetKeyName("Switch R") +
                        "| to switch between weapons", font, new Vector2(Main.screenwidth / 2 + 50, 500), 450, "Computer2", 10, 0));
            }
        }

        /// <summary>
        /// Savant's hint sequence. It uses the same lastdialogue scheme as Boki's, but with its own
        /// numbers and boxes, and most hints need weapon 2 held.
        /// </summary>
        private static void SavantHintText(Font font, Input input)
        {
            if (PlayerInBox(new Rectangle(0, 0, 430, 400)))
            {
                bool tasbehtspawned = false;
                // Setting j past the end leaves the loop after the first Tasbeht found left of x
                // 430.
                for (int j = 0; j < Main.enemies.Count(); j++)
                    if (Main.enemies[j].position.X < 430 + Main.camera && Main.enemies[j] is Main.Tasbeht)
                    {
                        tasbehtspawned = true;
                        j = Main.enemies.Count();
                    }
                // The controls hint (0) shows while a Tasbeht is nearby; once none is, it is
                // replaced by the continuous-fire hint (1).
                if (lastdialogue != 0 && tasbehtspawned)
                {
                    ClearDialogue();
                    dialogue.Add(new DialogueBox("move with |"+font.L()+font.R()+font.U()+font.D()+"|, shoot with |" + input.GetKeyName("Shoot") + "|, dash with |"
                        + input.GetKeyName("Jump") + "|", font, new Vector2(Main.screenwidth / 2, 450), 500, "Computer2", 10, 0));
                    lastdialogue = 0;
                }
                if (lastdialogue < 1)
                {
                    if (!tasbehtspawned)
                    {
                        ClearDialogue();
                        dialogue.Add(new DialogueBox("all weapons have continuous fire if you hold the button. release and press the button again to re-aim the shots", font,
                                new Vector2(Main.screenwidth / 2, 420), 500, "Computer2", 10, 0));
                        lastdialogue = 1;
                    }
                }
            }
            if (lastdialogue != 2)
            {
                if (PlayerInBox(new Rectangle(440, 0, 250, 400)))
                {
                    if (Main.player.weapon[0] == 2 || Main.player.weapon[1] == 2 || Main.player.weapon[2] == 2)
                    {
                        ClearDialogue();
                        dialogue.Add(new DialogueBox("different weapons create different computer windows - the |explode| window is created at a distance, even through a wall", font,
                            new Vector2(Main.screenwidth / 2, 450), 600, "Computer2", 10, 0));
                        lastdialogue = 2;
                    }
                }
            }
            if (lastdialogue != 3)
            {
                if (PlayerInBox(new Rectangle(1093, 0, 127, 400)))
                {
                    if (Main.player.weapon[0] == 2 || Main.player.weapon[1] == 2 || Main.player.weapon[2] == 2)
                    {
                        ClearDialogue();
                        dialogue.Add(new DialogueBox("create an |explode| window, then switch to a different weapon without releasing it - the window does not change", font,
                            new Vector2(Main.screenwidth / 2, 450), 600, "Computer2", 10, 0));
                        lastdialogue = 3;
                    }
                }
            }
            if (lastdialogue != 4)
            {
                if (PlayerInBox(new Rectangle(1350, 0, 100, 400)))
                {
                    if (Main.player.weapon[0] == 2 || Main.player.weapon[1] == 2 || Main.player.weapon[2] == 2)
                    {
                        ClearDialogue();
                        dialogue.Add(new DialogueBox("(don't use your super shot for now though - learn the basics first)", font,
                            new Vector2(Main.screenwidth / 2 + 30, 500), 630, "Computer2", 10, 0));
                                dialogue.Add(new DialogueBox("you can mix and match any window with any shot (even super shots), so be creative!", font,
                                    new Vector2(Main.screenwidth - 70, 70), 450, "Computer2", 10, -1));
                        lastdialogue = 4;
                    }
                }
            }
            // In the lower corridor the camera focuses on the player's x at y 870. Near the
            // entrance an empty off-screen box marks 7 and clears the hints. The delete hint (5)
            // shows past x 1620, and the remote window hint (6) shows left of 1580 while weapon 7
            // is held.
            if (PlayerInBox(new Rectangle(1060, 460, 1000, 410)))
            {
                Main.camerafocuspoints.Add(new Vector2(Main.player.position.X, 870));
                if (Main.player.position.X - Main.camera < 1300f || Main.player.position.Y > 730)
                {
                    if (lastdialogue != 7 && Main.player.position.X - Main.camera < 1280f && Main.player.position.Y < 720)
                    {
                        ClearDialogue();
                        dialogue.Add(new DialogueBox("", font, new Vector2(-500, -500), 600, "Computer2", 10, 0));
                        lastdialogue = 7;
                    }
                }
                else if (Main.player.position.X - Main.camera > 1620f)
                {
                    if (lastdialogue != 5 && lastdialogue != 6)
                    {
                        ClearDialogue();
                        dialogue.Add(new DialogueBox("delete with |" + input.GetKeyName("Kick") + "|", font,
                            new Vector2(Main.screenwidth / 2, 500), 600, "Computer2", 10, 0));
                        lastdialogue = 5;
                    }
                }
                else if (Main.player.position.X - Main.camera < 1580f && lastdialogue != 6)
                {
                    if (Main.player.weapon[0] == 7 || Main.player.weapon[1] == 7 || Main.player.weapon[2] == 7)
                    {
                        ClearDialogue();
                        dialogue.Add(new DialogueBox("release and press the button again to change a |remote| window's direction", font,
                            new Vector2(Main.screenwidth - 50, 300), 450, "Computer2", 10, -1));
                        lastdialogue = 6;
                    }
                }
            }
            // Setting slot 3 from -2 to -1 unlocks the super shot. The trailing clause of the hint
            // is dropped when weapons 7 and 4 are both held.
            if (PlayerInBox(new Rectangle(800, 950, 300, 350)) && lastdialogue != 8)
            {
                //give flux super shot
                Main.player.weapon[3] = -1;
                ClearDialogue();
                dialogue.Add(new DialogueBox("Like Boki, |" + input.GetKeyName("Super Shot") + "| mixes weapons" +
                    ((Main.player.weapon[0] == 7 || Main.player.weapon[1] == 7 || Main.player.weapon[2] == 7) &&
                    (Main.player.weapon[0] == 4 || Main.player.weapon[1] == 4 || Main.player.weapon[2] == 4) ? "" : " - find one that works"), font,
                    new Vector2(Main.screenwidth - 100, 100), 400, "Computer2", 10, -1));
                lastdialogue = 8;
            }
            // The strip above clears the hint with an empty off-screen box and marks 9.
            if (PlayerInBox(new Rectangle(800, 890, 300, 30)) && lastdialogue != 9)
            {
                ClearDialogue();
                dialogue.Add(new DialogueBox("", font, new Vector2(-500, -500), 600, "Computer2", 10, 0));
                lastdialogue = 9;
            }
            // Last area: enables spawning and the counters, shows the super shot prompt and places
            // a metal block at (656, 760).
            if (lastdialogue < 10 && PlayerInBox(new Rectangle(0, 650, 620, 550)))
            {
                inlastarea = true;
                ClearDialogue();
                dialogue.Add(new DialogueBox("Now blow things up with |" + input.GetKeyName("Super Shot") + "|!", font,
                    new Vector2(Main.screenwidth - 100, 100), 400, "Computer2", 10, -1));
                lastdialogue = 10;
                Main.CreateMetalGround(new Rectangle(656, 760, 96, 32), true);
            }
        }

        /// <summary>
        /// Called per kill from outside; counts only while in the last area.
        /// </summary>
        public static void OnKilledEnemyWithSuperShot()
        {
            if (inlastarea)
                enemieskilledwithsupershot++;
        }

        public static void OnKilledEnemyWithoutSuperShot()
        {
            if (inlastarea)
                enemieskilledwithoutsupershot++;
        }

        /// <summary>
        /// X is compared relative to the camera and Y in world coordinates, so every hint box is
        /// written in those units.
        /// </summary>
        public static bool PlayerInBox(Rectangle rect)
        {
            return rect.Contains(new Point((int)Main.player.position.X - Main.camera, (int)Main.player.position.Y));
        }
        /// <summary>
        /// Deletes every box but leaves it in the list; Update drops each one once its own Update
        /// returns true.
        /// </summary>
        public static void ClearDialogue()
        {
            for (int w = 0; w < dialogue.Count(); w++)
                dialogue[w].Delete();
        }

        /// <summary>
        /// Does the same as ClearDialogue and also leaves the boxes in the list.
        /// </summary>
        public static void Exit()
        {
            for (int w = 0; w < dialogue.Count(); w++)
                dialogue[w].Delete();
        }

        /// <summary>
        /// Returns 1 until transitionpercent passes 1/3, 0.5 at 0.5, and 0 from 2/3 on.
        /// </summary>
        private static float GetHouseBrightness()
        {
            return MathHelper.Clamp(2 - transitionpercent * 3f, 0, 1);
        }

        /// <summary>
        /// Draws what lies behind the characters. In the Robots ending that is the fortress image,
        /// shaded in hard mode, plus static for the Savant player while programpercent is above 0.
        /// Otherwise it is the room, door, screen and title, the player's floor reflection and,
        /// during a transition, pixelated static.
        /// </summary>
        public static void DrawBG(GraphicsDevice device, RenderTarget2D maintarget, SpriteBatch spriteBatch, Texture2D texture,
            Font font, Matrix cameramatrix, Texture2D playergraphic, Texture2D clouds, Texture2D clouds2, Texture2D circle, Texture2D grid, Effect menuLightningEffect)
        {
            if (gameEndCutscene && endingtype == EndingType.Robots)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                spriteBatch.Draw(Main.whitepixel, new Rectangle(0, 0, Main.screenwidth, Main.screenheight), Color.Black);
                spriteBatch.End();
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                // In hard mode the fortress image is shaded. The Boki setup sets two parameters;
                // the Savant setup sets more and binds a stained-glass texture to slot 2.
                if (Main.hardmode && Main.player is Main.Boki)
                {
                    virsfx.Parameters["super"].SetValue(0.5f);
                    virsfx.Parameters["animation"].SetValue((float)frame / 1000f + 10);
                    virsfx.Begin();
                    virsfx.CurrentTechnique.Passes[0].Begin();
                }
                if (Main.hardmode && Main.player is Main.Savant)
                {
                    virsfx.Parameters["animation"].SetValue((float)frame / 1600f%1);
                    virsfx.Parameters["super"].SetValue(0.8f);
                    virsfx.Parameters["unsuper"].SetValue(0);
                    virsfx.Parameters["scroll"].SetValue(new Vector2(0.1f,1f));
                    virsfx.Parameters["texpercent"].SetValue(0.7f);
                    virsfx.Parameters["teleportpercent"].SetValue(0);
                    virsfx.Parameters["hixantpercent"].SetValue(0);
                    device.Textures[2] = Main.stainedglass;
                    virsfx.Begin();
                    virsfx.CurrentTechnique.Passes[0].Begin();
                }
                // Boki sees a 512 by 516 piece from the top-left, centred above the middle of the
                // screen; Savant sees a 582 by 542 piece starting at (443, 462).
                if (Main.player is Main.Boki)
                    spriteBatch.Draw(bokihouse, new Vector2(Main.screenwidth / 2 - 256, Main.screenheight / 2 - 258-95), new Rectangle(0,0,512,516), Color.White);
                else
                    spriteBatch.Draw(bokihouse, new Vector2(400, 300) + new Vector2(-443 + 150, -463 + 180), new Rectangle(443, 462, 582, 542), Color.White);
                // The effect is ended whenever hard mode is on, pairing with the Begin calls
                // above.
                if(Main.hardmode)
                {
                    virsfx.CurrentTechnique.Passes[0].End();
                    virsfx.End();
                }
                spriteBatch.End();
                // The white layer is gone by programpercent 0.25, while the scrolling noise
                // reaches full at about 0.83, with the binary texture drawn over it in black.
                if (Main.player is Main.Savant && programpercent>0)
                {

                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                    device.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
                    device.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
                    spriteBatch.Draw(Main.whitepixel, new Rectangle(0, 0, Main.screenwidth, Main.screenheight), new Rectangle(0, 0, Main.screenwidth, Main.screenheight), new Color(1f, 1f, 1f, 1 - programpercent * 4));
                    spriteBatch.Draw(Main.noisebig, new Rectangle(0, 0, Main.screenwidth, Main.screenheight), new Rectangle(frame / 3 * 50, frame / 3 * 150, Main.screenwidth, Main.screenheight), new Color(1f, 1f, 1f, programpercent * 1.2f));
                    spriteBatch.Draw(Main.binary, new Rectangle(0, 0, Main.screenwidth, Main.screenheight), new Rectangle(0, 0, Main.screenwidth, Main.screenheight), Color.Black);
                    spriteBatch.End();
                }
            }
            else
            {
                // housebrightness dims the room by up to 30 percent as the screen opens;
                // housepercent fades the whole room out during a transition.
                float housebrightness = 1 - screenpercent * 0.3f;
                float housepercent = GetHouseBrightness();
                if (houseDisplayType == HouseDisplayType.Savant)
                    DrawSavantHouse(spriteBatch, 0);
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                // The noise source rectangle jumps to a random offset each frame, and the white
                // layer over it fades as the transition advances.
                if (transitioning)
                {
                    spriteBatch.Draw(Main.noisebig, new Rectangle(0, 0, Main.screenwidth, Main.screenheight), new Rectangle(rand.Next(0, 1024 - Main.screenwidth),
                        rand.Next(0, 1024 - Main.screenheight), Main.screenwidth, Main.screenheight), Color.White);
                    spriteBatch.Draw(Main.whitepixel, new Rectangle(0, 0, Main.screenwidth, Main.screenheight), new Rectangle(rand.Next(0, 1024 - Main.screenwidth),
                        rand.Next(0, 1024 - Main.screenheight), Main.screenwidth, Main.screenheight), new Color(1f, 1f, 1f, 1 - transitionpercent));
                }
                if (houseDisplayType == HouseDisplayType.Boki)
                    spriteBatch.Draw(bokihouse, new Rectangle(0, 0, Main.screenwidth, Main.screenheight), new Rectangle(0, 0, Main.screenwidth, Main.screenheight),
                    new Color(housebrightness, housebrightness, housebrightness, housepercent));

                // The door is drawn 152 wide behind the player; Draw adds a 126-wide copy in front
                // once the door is past frame 30.
                if (doorframe > 0f)
                    DrawDoorPart(spriteBatch, 152, housebrightness, housepercent);
                // Screen parts: a base piece at full room alpha, a lit piece scaled by
                // screenpercent, and the title image at 0.6 scale. The title's width follows
                // clamp(screenpercent * 1.7, 0, 1), the same rule FluxScreenParticles uses.
                if (screenpercent > 0f)
                {
                    spriteBatch.Draw(bokihouse, new Rectangle(362, 377, 29, 14), new Rectangle(862, 27, 29, 14), new Color(housebrightness, housebrightness, housebrightness, housepercent));
                    spriteBatch.Draw(bokihouse, new Rectangle(366, 351, 36, 23), new Rectangle(816, 11, 36, 23), new Color(housebrightness, housebrightness, housebrightness, housepercent * screenpercent));
                    spriteBatch.Draw(fluxtitle.GetTexture(), new Vector2(380, 280), new Rectangle(0, 38, 256, 180),
                        new Color(1, 1, 1, housepercent * screenpercent), 0f, new Vector2(128, 90), 0.6f * new Vector2(MathHelper.Clamp(screenpercent * 1.7f, 0, 1), 1), SpriteEffects.None, 0);
                }
                spriteBatch.End();

                SpriteEffects leftright = SpriteEffects.FlipVertically;
                if (Main.player.direction > 0)
                    leftright |= SpriteEffects.FlipHorizontally;
                // Reflection strength depends on the animation. Animation 49 fades it to 0 two
                // thirds of the way through. Animations 76 and 3 fade it in with their frame.
                // Animations 50 and 72 to 75 hide it.
                float power = 1f;
                if (Main.player.animation == 49)
                    power = (1 - Main.player.frame / Main.Player.bokianimation[Main.player.animation, Main.Player.length] * 1.5f);
                if (Main.player.animation == 76)
                    power = (Main.player.frame / Main.Player.bokianimation[Main.player.animation, Main.Player.length]);
                if (Main.player.animation == 50 || (Main.player.animation >= 72 && Main.player.animation <= 75))
                    power = 0f;
                if (Main.player.animation == 3)
                    power = (Main.player.frame / Main.Player.bokianimation[Main.player.animation, Main.Player.length]);
                if (power < 0f) power = 0f;

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                // The reflection sits at 1040 + (1023 - y) / 3 and is squashed to 0.35. At y 1023
                // it is at 1040; with the player 60 pixels higher at y 963, it moves down 20 to
                // 1060.
                float deltay = 1023 - Main.player.position.Y;
                spriteBatch.Draw(playergraphic, new Vector2((int)Math.Round(Main.player.position.X - Main.player.direction * 0),
                    (int)Math.Round(1040 + deltay / 3)), Main.player.graphic, new Color(0, 0, 0, power * housepercent / 3), 0, new Vector2(48 - Main.player.direction * 8, 64), new Vector2(1, .35f), leftright, 0);
                spriteBatch.End();

                if (transitioning)
                {
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                    // Binary texture tiled in 256-pixel steps as a black layer under the static.
                    for (int y = 0; y < Main.screenwidth; y += 256)
                        for (int x = 0; x < Main.screenheight; x += 256)
                            spriteBatch.Draw(Main.binary, new Vector2(y, x), Color.Black);
                    // Particles are drawn snapped to an 8-pixel grid with rounded scales, so the
                    // static looks blocky.
                    for (int j = 0; j < Main.particles.Count; j++)
                    {
                        spriteBatch.Draw(Main.particlegraphics, Main.RoundVector(Main.particles[j].position / 8) * 8 +
                            new Vector2(5, (Main.RoundVector(Main.particles[j].scale).Y % 2) * 4), Main.particles[j].rect, Main.particles[j].color, 0, Vector2.One * 32,
                            Main.RoundVector(Main.particles[j].scale) * 0.13f, SpriteEffects.None, 0);
                    }
                    spriteBatch.End();
                }
                else if (GetHouseBrightness() > 0.5f)
                {
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
                    Main.DrawParticles(spriteBatch, Main.particles);
                    spriteBatch.End();
                }
            }
        }

        /// <summary>
        /// Draws everything in front of the background, in this order: zoom, door and room
        /// foreground, the cut-in panel, the ending scene, the Savant figure with its reflection,
        /// and the ending cover. After those come the Savant room's front layer, a hard Arikan
        /// tint, the dialogue boxes and a fast-forward prompt.
        /// </summary>
        public static void Draw(GraphicsDevice device, SpriteBatch spriteBatch, Texture2D texture,
            Font font, Matrix cameramatrix, Texture2D[] savantgraphics, Texture2D[] savantgraphics2, Texture2D savantshirt, Effect savantEffect)
        {
            Effect savanteffect = null;
            // The custom outfit cheat swaps in a recoloured shader. Inverted clothes add 0.5 to
            // the hue and set invertpercent to 2.1; otherwise it is -0.1.
            if (Cheats.Active(Cheat.SavantOutfit))
            {
                savanteffect = Main.savantEffectCustom;
                if (Main.player.input.savantclothesinvert)
                {
                    savanteffect.Parameters["invertpercent"].SetValue(2.1f);
                    savanteffect.Parameters["hue"].SetValue(Main.player.input.savantclothescolor + .5f);
                }
                else
                {
                    savanteffect.Parameters["invertpercent"].SetValue(-0.1f);
                    savanteffect.Parameters["hue"].SetValue(Main.player.input.savantclothescolor);
                }
            }
            else
                savanteffect = savantEffect;
            // Scales the camera by zoom and shifts it by (1 - zoom) * 600, which keeps the point
            // (600, 600) fixed. With zoom 0.9, x 0 lands at 60 and x 600 stays at 600.
            if(zoom!=1)
            {
                cameramatrix *= Matrix.CreateScale(zoom);
                cameramatrix *= Matrix.CreateTranslation((1 - zoom) * 600, (1 - zoom) * 600, 0);
            }
            float housebrightness = 1 - screenpercent * 0.3f;
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            // Past door frame 30, the room's left 126 pixels and the door are redrawn in front of
            // the characters.
            if (doorframe > 30f)
            {
                spriteBatch.Draw(bokihouse, new Rectangle(0, 0, 126, Main.screenheight), new Rectangle(0, 0, 126, Main.screenheight),
                    new Color(housebrightness, housebrightness, housebrightness, GetHouseBrightness()));
                DrawDoorPart(spriteBatch, 126, housebrightness, GetHouseBrightness());
            }
            // The room's lower strip is drawn over the player only before any transition.
            if(transitionpercent == 0f)
            {
                if (!gameEndCutscene || endingtype != EndingType.Robots)
                {
                    if (houseDisplayType == HouseDisplayType.Boki)
                        spriteBatch.Draw(bokihouse, new Rectangle(0, Main.screenheight - 256, Main.screenwidth, 130), new Rectangle(0, Main.screenheight, Main.screenwidth, 130),
                            new Color(housebrightness, housebrightness, housebrightness, GetHouseBrightness()));
                }
            }
            if (!gameEndCutscene || endingtype != EndingType.Robots)
            {
                // The cut-in slides from x -350 to 50 with a 2-pixel black border; its second
                // layer is tinted black by cutinalpha.
                if (cutinposition > 0f)
                {
                    spriteBatch.Draw(Main.whitepixel, new Rectangle(-350 + (int)(cutinposition * 400) - 2, 168, 304, 260), Color.Black);
                    spriteBatch.Draw(bokihouse, new Rectangle(-350 + (int)(cutinposition * 400), 170, 300, 256), new Rectangle(0, 768, 300, 256), Color.White);
                    spriteBatch.Draw(bokihouse, new Rectangle(-350 + (int)(cutinposition * 400), 170, 300, 256), new Rectangle(300, 768, 300, 256), new Color((byte)0,(byte)0,(byte)0,cutinalpha));
                }
            }
            // Colour particles are drawn three times over, which brightens them.
            if (gameEndCutscene && endingtype == EndingType.Arikan)
            {
                Main.DrawParticles(spriteBatch, Main.particlescolor);
                Main.DrawParticles(spriteBatch, Main.particlescolor);
                Main.DrawParticles(spriteBatch, Main.particlescolor);
            }
            spriteBatch.End();
            if (gameEndCutscene)
                DrawGameEnd(device, spriteBatch, texture, font, cameramatrix, savantgraphics, savantgraphics2, savantshirt, savanteffect);
            // dex counts 100 by 128 cells in rows of 10; every 1024 pixels of rows moves to the
            // next texture. For dex 87: column 7, row 8, y 1024, which becomes source y 0 on
            // texture 1.
            if (savantfade > 0)
            {
                int dex;
                if (!savantreverse)
                    dex = ((int)(Main.Player.savantanimation[savantanim, 0] + savantframe)) - 1;
                else
                    dex = ((int)(Main.Player.savantanimation[savantanim, 0] + (Main.Player.savantanimation[savantanim, 1] - savantframe))) - 1;
                Rectangle rect = new Rectangle(dex % 10 * 100, dex / 10 * 128, 100, 128);
                // The figure bobs by up to 10 pixels with sin(frame / 30) and is snapped to whole
                // pixels.
                Vector2 pos = savantpos + new Vector2(Main.camera, (float)Math.Sin(frame / 30f) * 10f);
                pos.X = (int)pos.X;
                pos.Y = (int)pos.Y;
                int entrance = 0;
                Rectangle source = rect;
                while (source.Y >= 1024)
                {
                    source.Y -= 1024;
                    entrance++;
                }
                savanteffect.Parameters["animation"].SetValue(0);
                savanteffect.Parameters["hixantpercent"].SetValue(1 - savantfade);
                savanteffect.Parameters["offset"].SetValue(((pos - new Vector2(rect.X + Main.camera, rect.Y)) / savantgraphics[0].Width) + new Vector2(10, 10));
                int tex = 0;
                if (Cheats.Active(Cheat.SavantOutfit))
                    tex = Input.savantshirtgraphics[Main.player.input.savantclothestype % Input.savantshirtgraphics.Length];
                savanteffect.Parameters["texnum"].SetValue(new Vector2(tex % 8, tex / 8));
                savanteffect.Parameters["directionmult"].SetValue(1);
                savanteffect.Parameters["alltexturepercent"].SetValue(0);
                device.Textures[1] = savantgraphics2[entrance];
                device.Textures[2] = savantshirt;
                // During animation 30 the figure shifts up to 10 pixels sideways as its frame
                // advances. It moves back when the animation is reversed, and the other way when
                // mirrored.
                if (savantanim == 30)
                {
                    float funcin = (int)savantframe / Main.Player.savantanimation[savantanim, 1];
                    if (savantreverse)
                        funcin = 1 - funcin;
                    if (savantdirection)
                        funcin = -funcin;
                    pos.X += (float)Math.Round(funcin * 10f);
                }

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                savanteffect.Begin();
                savanteffect.CurrentTechnique.Passes[0].Begin();
                // Mirrored when exactly one of "Robots ending" and savantdirection holds.
                spriteBatch.Draw(savantgraphics[entrance], pos, source, Color.White, 0, new Vector2(48, 64), new Vector2(1, 1), (gameEndCutscene && endingtype == EndingType.Robots) ^ savantdirection ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);
                savanteffect.CurrentTechnique.Passes[0].End();
                savanteffect.End();
                spriteBatch.End();
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                // In the Arikan ending a dim, squashed reflection is drawn 60 percent of the way
                // from the figure to 2130 - y, through the enemy shader once the circuit backdrop
                // is on. Before that it is a faint black shadow aimed at 2060 - y.
                if (gameEndCutscene && endingtype == EndingType.Arikan)
                    if (circuitpercent > 0f)
                    {
                        Main.enemyEffect.Begin();
                        Main.enemyEffect.CurrentTechnique.Passes[0].Begin();
                        spriteBatch.Draw(savantgraphics[entrance], new Vector2(pos.X, MathHelper.Lerp(pos.Y, 2130 - pos.Y, 0.6f)), source, new Color(.1f, .1f, .1f, 0),
                            0, new Vector2(50, 64), new Vector2(savantfade, .2f), SpriteEffects.FlipVertically | (savantdirection ? SpriteEffects.FlipHorizontally : SpriteEffects.None), 0);
                        Main.enemyEffect.CurrentTechnique.Passes[0].End();
                        Main.enemyEffect.End();
                    }
                    else
                    {
                        spriteBatch.Draw(savantgraphics[entrance], new Vector2(pos.X, MathHelper.Lerp(pos.Y, 2060 - pos.Y, 0.6f)), source, new Color(0f, 0f, 0f, 0.3f),
                            0, new Vector2(50, 64), new Vector2(savantfade, .2f), SpriteEffects.FlipVertically | (savantdirection ? SpriteEffects.FlipHorizontally : SpriteEffects.None), 0);
                    }
                spriteBatch.End();
            }
            if (gameEndCutscene)
                DrawGameEndTopLayer(device, spriteBatch);
            if (houseDisplayType == HouseDisplayType.Savant)
                DrawSavantHouse(spriteBatch, 1);

            // Hard Arikan tint. With reverse subtract and the additive mode's source-alpha factor,
            // about 0.1 of red and green and 0.2 of blue are taken from every pixel. The blend
            // function is then restored to Add.
            if (gameEndCutscene && endingtype == EndingType.Arikan && Main.hardmode && transitionpercent == 0f)
            {
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
                device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
                spriteBatch.Draw(Main.whitepixel, new Rectangle(0, 0, Main.screenwidth, Main.screenheight), new Color(0.5f, 0.5f, 1f, .2f));
                spriteBatch.End();
                device.RenderState.BlendFunction = BlendFunction.Add;
            }

            // Boxes are hidden once the pause overlay is at least half in.
            if (Main.pausepercent2 < .5f)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                for (int q = 0; q < dialogue.Count(); q++)
                    dialogue[q].Draw(spriteBatch, texture);
                spriteBatch.End();
            }
            // During the intro, players who already have the tutorial achievement see the
            // fast-forward prompt.
            if(!gameEndCutscene && !begindialogue && !Main.player.control)
            {
                bool hasachieved = false;
                if(Main.player is Main.Boki)
                    hasachieved = Achievements.HasAchievement("tutorial");
                if(Main.player is Main.Savant)
                    hasachieved = Achievements.HasAchievement("tutorialsavant");
                if(hasachieved)
                {
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                    font.DrawStringCenterOneFrameShadow(Main.player.input.GetKeyName("Kick") + ": Fast-Forward", new Vector2(400, 514), new Color(1f, 1f, 1f, 0.6f), new Color(0f, 0f, 0f, 0.2f), 24, 20, 3, 3);
                    spriteBatch.End();
                }
            }
        }

        /// <summary>
        /// Renders the title shown on the room screen into fluxtitle, then restores maintarget. The
        /// layers are lightning clouds scrolled by frame, a quarter-scale grid in black, two
        /// circles turning at different speeds, the logo, and a white cover that clears as the
        /// screen opens. The Savant room has no such screen, so the method returns early.
        /// </summary>
        public static void DrawFluxTitle(GraphicsDevice device, RenderTarget2D maintarget, SpriteBatch spriteBatch, Texture2D clouds, Texture2D clouds2, Texture2D circle, Texture2D grid, Effect menuLightningEffect)
        {
            if (houseDisplayType == HouseDisplayType.Savant)
                return;
            device.SetRenderTarget(0, fluxtitle);
            device.Textures[1] = clouds2;
            // The scroll moves 2 pixels per frame and wraps at 1024; the same values also go into
            // the draw colour's red and green channels.
            menuLightningEffect.Parameters["scroll"].SetValue(new Vector2(1024 - (frame * 2) % 1024, (frame * 2) % 1024));
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            menuLightningEffect.Begin();
            menuLightningEffect.CurrentTechnique.Passes[0].Begin();
            spriteBatch.Draw(clouds, Vector2.Zero, new Rectangle(0, 0, 512, 512), new Color((frame * 2) % 1024 / 1024f, (frame * 2) / 2048f % 1, 0, 0),
                0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
            menuLightningEffect.CurrentTechnique.Passes[0].End();
            menuLightningEffect.End();
            spriteBatch.End();
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

            spriteBatch.Draw(grid, Vector2.Zero, new Rectangle(0, 0, 1024, 1024), Color.Black, 0f, Vector2.Zero, 0.25f, 0, 0);
            spriteBatch.End();
            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
            spriteBatch.Draw(circle, Vector2.One * 128, new Rectangle(0, 0, 1024, 1024), Color.White, frame / 150f, Vector2.One * 512, 0.3f, 0, 0);
            spriteBatch.Draw(circle, Vector2.One * 128, new Rectangle(0, 0, 1024, 1024), Color.Gray, frame / 300f, Vector2.One * 512, 0.2f, 0, 0);
            spriteBatch.End();
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            spriteBatch.Draw(flux, Vector2.One * 128, new Rectangle(0, 0, 256, 128), Color.White, 0, new Vector2(128, 64), 1f, 0, 0);
            // The white cover's alpha is 1 - clamp(screenpercent * 2.5 - 1, 0, 1): solid up to
            // 0.4, half at 0.6, gone from 0.8.
            spriteBatch.Draw(Main.whitepixel, new Rectangle(0, 0, 256, 256), new Color(1, 1, 1,1 - MathHelper.Clamp(screenpercent * 2.5f - 1f,0,1)));
            spriteBatch.End();
            device.SetRenderTarget(0, maintarget);
        }

        /// <summary>
        /// The source frame is doorframe - 1 in a six-column sheet of 155 by 170 cells with a
        /// 1-pixel inset. doorframe 8 gives frame 7, column 1, row 1, source (156, 171); width sets
        /// how much of the door is drawn.
        /// </summary>
        private static void DrawDoorPart(SpriteBatch spriteBatch, int width, float brightness, float housepercent)
        {
            spriteBatch.Draw(bokihousedoor, new Rectangle(1, 283, width, 168),
                new Rectangle(((int)((doorframe - 1f) % 6f)) * 155 + 1, ((int)((doorframe - 1f) / 6f)) * 170 + 1, width, 168), new Color(brightness, brightness, brightness, housepercent));
        }

        /// <summary>
        /// Layer 0 draws the Savant room and two clocks behind everything. Layer 1 draws the
        /// right-edge column and the floating monitors as textured 3D quads in front, and only
        /// while the room is fully visible.
        /// </summary>
        public static void DrawSavantHouse(SpriteBatch spriteBatch, int layer)
        {
            if (GetHouseBrightness() == 0)
                return;
            if (layer == 0)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                spriteBatch.Draw(savanthouse, new Rectangle(0, 0, Main.screenwidth, Main.screenheight),
                    new Rectangle(0,0,Main.screenwidth,Main.screenheight), new Color(1, 1, 1, GetHouseBrightness()));
                for (int j = 0; j < 2; j++)
                    for (int n = 0; n < 3; n++)
                    {
                        Vector2 center;
                        float scale;
                        if (j == 0)
                        {
                            center = new Vector2(457, 65);
                            scale = 0.5f;
                        }
                        else
                        {
                            center = new Vector2(776, 62);
                            scale = 0.25f;
                        }
                        Rectangle start = new Rectangle(0, 600 + n * 64, 300, 64);
                        double angle;
                        if (j == 0)
                        {
                            // The first clock runs on days elapsed since a fixed start: days *
                            // 125000, modulo 60. The second and third hands are each 32 times
                            // slower than the one before.
                            TimeSpan elapsedTime = DateTime.Now - new DateTime(2000, 1, 1, 0, 0, 0, 0);
                            angle = elapsedTime.Days + (elapsedTime.Hours / 24f) + (elapsedTime.Minutes / 1440f) +
                        (elapsedTime.Seconds / 86400f) + (elapsedTime.Milliseconds / 86400000f);
                            angle *= 125000;
                            if (n >= 1)
                                angle /= 32;
                            if (n >= 2)
                                angle /= 32;
                            angle = angle % 60;
                            // The first hand ticks. The angle is scaled by 16/15, so 60 units
                            // become 64 steps; it moves only in the first eighth of each step and
                            // is then scaled back. For example, 30.5 becomes 32.53, then 32, then
                            // 30.
                            if (n == 0)
                            {
                                angle *= 1.0666666666666666666666666666667d;
                                angle = (int)angle - 1 + Math.Min((angle - (int)angle) * 8, 1d);
                                angle /= 1.0666666666666666666666666666667d;
                            }
                        }
                        else
                        {
                            // The second clock follows the wall clock: seconds, minutes, and hours
                            // times 5 on a 60-unit face. Its seconds hand also moves only in the
                            // first eighth of each second.
                            if (n == 0)
                                angle = DateTime.Now.Second + (DateTime.Now.Millisecond / 1000f);
                            else if (n == 1)
                                angle = DateTime.Now.Minute + (DateTime.Now.Second / 60f);
                            else
                                angle = DateTime.Now.Hour * 5f + (DateTime.Now.Minute / 60f);
                            if (n == 0)
                                angle = (int)angle-1 + Math.Min((angle - (int)angle) * 8, 1d);
                        }
                        // Angles are in 60ths of a turn, rotated a quarter turn. The third hand
                        // pivots at 240 instead of 340, and alpha drops as the pause overlay comes
                        // in.
                        spriteBatch.Draw(savanthouse, center, start, new Color(1, 1, 1, 1 - Main.pausepercent), (float)angle * (float)Math.PI * (2f / 60f) + (float)Math.PI / 2, new Vector2(n == 2 ? 240 : 340, 32), scale, 0, 0);
                    }
                spriteBatch.End();
            }
            else
            {
                if(GetHouseBrightness() == 1 && !transitioning)
                {
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                    spriteBatch.Draw(savanthouse, new Rectangle(Main.screenwidth - 64, 0, 64, Main.screenheight),
                        new Rectangle(Main.screenwidth, 0, 64, Main.screenheight), new Color(1, 1, 1, GetHouseBrightness() == 1 ? 1 : 0));
                    spriteBatch.End();

                    int width = 9;
                    int height = 1;
                    Vector3 block = new Vector3(Main.Particle3D.NormalizeX(435), Main.Particle3D.NormalizeY(391), 0);
                    // Eleven quads of six vertices each: monitors -2 and -1, then 0 to 8.
                    VertexPositionColorTexture[] vertices = new VertexPositionColorTexture[6 * (width+2) * height];
                    for (int j = 0; j < height; j++)
                    {
                        float removepercent = j / (float)height;
                        for (int n2 = 0; n2 < width+2; n2++)
                        {
                            int p = n2 * 6 + j * width * 6;
                            vertices[p] = GetSavantHouseScreen(n2 - 2, 0);
                            vertices[p + 1] = GetSavantHouseScreen(n2 - 2, 1);
                            vertices[p + 2] = GetSavantHouseScreen(n2 - 2, 2);
                            vertices[p + 3] = GetSavantHouseScreen(n2 - 2, 2);
                            vertices[p + 4] = GetSavantHouseScreen(n2 - 2, 3);
                            vertices[p + 5] = GetSavantHouseScreen(n2 - 2, 0);
                            if (removepercent > 0)
                                for (int n = 0; n < 6; n++)
                                {
                                    vertices[p + n].Position = Vector3.Lerp(vertices[p + n].Position, block, removepercent / 5);
                                    vertices[p + n].Color.A = (byte)(vertices[p+n].Color.A * (1 - removepercent));
                                }
                        }
                    }
                    // Reorders adjacent quads. When the next quad's bottom-minus-top height is
                    // larger, the two swap, so quads with larger values move earlier and are drawn
                    // first.
                    for (int m = 0; m < width * height; m++)
                        for (int n = m; n < width * height - 1; n++)
                        {
                            float firstheight = (vertices[n * 6].Position.Y + vertices[n * 6 + 1].Position.Y) / 2;
                            float secondheight = (vertices[n * 6 + 3].Position.Y + vertices[n * 6 + 4].Position.Y) / 2;
                            float firstheight2 = secondheight - firstheight;
                            float firstheight3 = (vertices[n * 6 + 6].Position.Y + vertices[n * 6 + 1 + 6].Position.Y) / 2;
                            float secondheight3 = (vertices[n * 6 + 3 + 6].Position.Y + vertices[n * 6 + 4 + 6].Position.Y) / 2;
                            float firstheight4 = secondheight3 - firstheight3;
                            if (firstheight4 > firstheight2)
                                for (int q = 0; q < 6; q++)
                                {
                                    VertexPositionColorTexture temp = vertices[n * 6 + q];
                                    vertices[n * 6 + q] = vertices[n * 6 + q + 6];
                                    vertices[n * 6 + q + 6] = temp;
                                }
                        }

                    // Drawn as a triangle list with the savantwindow texture and culling off, so
                    // mirrored quads still show.
                    Main.effect3d.Parameters["hixantPercent"].SetValue(0);
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                    Main.device.RenderState.CullMode = CullMode.None;
                    Main.effect3d.CurrentTechnique = Main.effect3d.Techniques["TexturedNoShading"];
                    Main.effect3d.Parameters["xTexture"].SetValue(Main.savantwindow);
                    Main.effect3d.Begin();
                    foreach (EffectPass pass in Main.effect3d.CurrentTechnique.Passes)
                    {
                        pass.Begin();
                        Main.device.DrawUserPrimitives(PrimitiveType.TriangleList, vertices, 0, vertices.Count() / 3);
                        pass.End();
                    }
                    Main.effect3d.End();
                    spriteBatch.End();
                }
            }
        }
        /// <summary>
        /// Builds one corner of a room monitor. Screens 0 to 8 float around (437, 294 + (n - 4.5) *
        /// 15), with motion drawn from a Random seeded by the screen number; -1 and -2 are the
        /// fixed side monitors. Numbers 9 and up reuse 0 to 8 with their motion phase shifted by
        /// pi. Texture cells are 60 by 50 in a 512 atlas.
        /// </summary>
        public static VertexPositionColorTexture GetSavantHouseScreen(int screennum, int vertexnum)
        {
            int entrance = 0;
            if (screennum >= 9)
            {
                entrance = 1;
                screennum -= 9;
            }
            // Seeding by the screen number gives each monitor the same speed, phase and size on
            // every call; the first draw is discarded.
            Random rand = new Random(screennum);
            rand.Next(0, 65536);
            // n is the corner's column (0 for corners 0 and 3) and n2 its row (0 for corners 0 and
            // 1).
            int n = vertexnum == 0 || vertexnum == 3 ? 0 : 1;
            int n2 = vertexnum < 2 ? 0 : 1;
            VertexPositionColorTexture vertex = new VertexPositionColorTexture();
            // Texture cell t is the screen number plus 1, skipping 4; s steps through 5 rows,
            // changing every 6 frames.
            int t = 1 + screennum;
            if (t >= 4)
                t++;
            int s = (frame / 6) % 5;
            if (screennum >= 0)
            {
                Vector2 pos = new Vector2(437, 294 + (screennum - 4.5f) * 15);
                float sx = n * 2 - 1;
                float sy = n2 * 2 - 1;
                float degrees = (float)frame / (float)rand.Next(30, 150) + sx * .4f + (((float)rand.NextDouble() * 2) + entrance) * (float)Math.PI;
                float scale = (float)(Math.Sin(degrees) / 5) + 0.8f;
                float randx = rand.Next(80, 100) / 100f;
                sx = (float)(Math.Cos(degrees) * 80) * randx;
                sy = (float)(Math.Sin(degrees) * 10) * randx + sy * 25;
                vertex.Position = new Vector3(Main.Particle3D.NormalizeX(pos.X + sx * scale),
                    Main.Particle3D.NormalizeY(pos.Y + (sy * scale * randx)), 0f);
                // Flips the texture column for floating monitors.
                n = 1 - n;
            }
            else
            {
                if (screennum == -1)
                {
                    if (vertexnum == 0)
                        vertex.Position = new Vector3(655, 280, 0);
                    else if (vertexnum == 1)
                        vertex.Position = new Vector3(706, 280, 0);
                    else if (vertexnum == 2)
                        vertex.Position = new Vector3(706, 280 + 42, 0);
                    else if (vertexnum == 3)
                        vertex.Position = new Vector3(655, 280 + 42, 0);
                    // The side monitors change picture every 90 and 65 frames, stepping 3 and 7
                    // cells through a cycle of 10.
                    t = 1 + ((frame / 90) * 3 % 10);
                }
                else
                {
                    if (vertexnum == 0)
                        vertex.Position = new Vector3(670, 308, 0);
                    else if (vertexnum == 1)
                        vertex.Position = new Vector3(643, 303, 0);
                    else if (vertexnum == 2)
                        vertex.Position = new Vector3(643, 303 + 36, 0);
                    else if (vertexnum == 3)
                        vertex.Position = new Vector3(670, 303 + 45, 0);
                    t = 1 + ((frame / 65) * 7 % 10);
                }
                vertex.Position.X = Main.Particle3D.NormalizeX(vertex.Position.X);
                vertex.Position.Y = Main.Particle3D.NormalizeY(vertex.Position.Y);
            }
            vertex.Color = Color.White;
            // For t 5, s 2, n 0 and n2 1: u = 5 * 60 / 512 = 0.586 and v = (1 + 2) * 50 / 512 =
            // 0.293.
            vertex.TextureCoordinate = new Vector2(((n + (t % 8)) * 60) / 512f, ((n2 + s + (t / 8) * 5) * 50) / 512f);
            return vertex;
        }

        /// <summary>
        /// Opening scene before the player gets control. It handles fast-forward, then either hands
        /// off to IntroDialogueSavant or runs Boki's scene: knocks, a delivery, the door, the
        /// screen coming on, and the static transition into the simulation. Step 17 resets the step
        /// to 0 and gives control.
        /// </summary>
        private static void IntroDialogue(Font font, Input input, bool pushed)
        {
            int normalspeed = 1;
            bool hasachieved = false;
            if (Main.player is Main.Boki)
                hasachieved = Achievements.HasAchievement("tutorial");
            if (Main.player is Main.Savant)
                hasachieved = Achievements.HasAchievement("tutorialsavant");
            // When the tutorial is already done, holding the melee key fast-forwards: game speed
            // goes to 5 and a push is faked every other frame.
            if (hasachieved && input.Melee() == input.hold)
            {
                if (frame % 2 == 0) //manual speed regulation because fastfowarding only works when I'm not calling Update
                    pushed = true;
                if (Main.gamespeed != 5)
                    Main.gamespeed = 5;
            }
            else
            {
                if (Main.gamespeed != normalspeed)
                    Main.gamespeed = normalspeed;
            }
            if (Main.player is Main.Savant)
            {
                IntroDialogueSavant(font, input, pushed);
                if (Main.player.control)
                    Main.gamespeed = normalspeed;
                return;
            }
            bool flashscreen = false;
            bool doortremble = false;
            // Step 6 runs on its 200-update wait: duck at 110, pose 90 at 90, click and drill at
            // 80 with screen flicker from then on, and stand up at 60. The look-up pose comes 10
            // updates after the wait ends.
            if (cutscenestep == 6)
            {
                if (dialoguedelay == 110)
                {
                    Main.player.controlduck = true;
                }
                else if (dialoguedelay == 90)
                {
                    Main.player.SetPlayerAnim(90);
                }
                if (dialoguedelay == 80)
                {
                    Sound.Play("click", 1f);
                    Sound.Play("drill", 1f, -1f);
                }
                if (dialoguedelay <= 80)
                {
                    doortremble = true;
                }
                if (dialoguedelay == 60)
                {
                    Main.player.controlduck = false;
                }
                if (dialoguedelay == -10)
                {
                    Main.player.controllookup = true;
                    Main.player.lookinguptime = 6000;
                }
            }
            if (cutscenestep > 6 || doortremble)
            {
                if (screenpercent < 0.9f)
                {
                    screenpercent += 0.1f / 4f;
                }
                else
                {
                    screenpercent -= 0.1f / 4f * 5;
                }
            }
            // In the last 40 updates of step 5, the cut-in slides in over 30 updates and, once the
            // wait is over, darkens by 3 per update up to 129. In every other step it slides out.
            if (cutscenestep == 5 && dialoguedelay < 40)
            {
                cutinposition += 1 / 30f;
                if (dialoguedelay < 0 && cutinalpha < 128)
                    cutinalpha += 3;
                if (dialoguedelay <= 40)
                    flashscreen = true;
            }
            else
            {
                cutinposition -= 1 / 30f;
            }
            cutinposition = MathHelper.Clamp(cutinposition, 0, 1);
            // In steps 2 to 5 the door opens, with a sound on its first frame, except while the
            // cut-in flashes. Otherwise it closes one frame per update and plays the closing sound
            // when it shuts.
            if (cutscenestep > 0)
            {
                if (cutscenestep > 1 && cutscenestep <= 5 && !flashscreen)
                {
                    if (doorframe == 0f)
                    {
                        Sound.Play("dooropen", 1f, 0f, true, new Vector2(200, Main.player.position.Y));
                    }
                    if (doorframe < 35f)
                        doorframe += 1f;
                }
                else if (doorframe > 0f)
                {
                    doorframe -= 1f;
                    if (doorframe == 0f)
                    {
                        Sound.Play("doorclose", 1f, 0f, true, new Vector2(200, Main.player.position.Y));
                    }
                }
            }
            else
            {
                // Before the first line, knocks at -70 and -80 nudge the door open by 2, and -75
                // and -85 close it again.
                if (dialoguedelay == -80 || dialoguedelay == -70)
                {
                    Sound.Play("doorknock", 1f, 0f, true, new Vector2(200, Main.player.position.Y));
                    doorframe += 2f;
                }
                if (dialoguedelay == -85 || dialoguedelay == -75)
                {
                    doorframe = 0f;
                }
            }
            // From step 1, pushes count after -20. Steps 0 and 9 advance on their own at -120, and
            // step 5 once below -240, 311 updates after its 70-update wait begins.
            if ((dialoguedelay <= -20 && pushed != false && cutscenestep > 0)
                || (dialoguedelay <= -120 && (cutscenestep == 0 || cutscenestep == 9)) || (dialoguedelay < -240 && cutscenestep == 5))
            {
                cutscenestep++;
                ClearDialogue();
                dialoguedelay = 1;
                switch (cutscenestep)
                {
                    
                    case 1:
                        Main.player.running = false;
                        dialogue.Add(new DialogueBox("Special delivery for Boki~", font, new Vector2(40, 200), 200, "Lymia", dialoguedelay));
                        break;
                        
                    case 2:
                        Main.player.SetPlayerAnim(73);
                        dialogue.Add(new DialogueBox("Hm?", font, new Vector2(400,230), 400, "Boki", dialoguedelay));
                        break;
                    case 3:

                        Main.player.SetPlayerAnim(3);
                        Main.player.yspeed = -5f;
                        Main.player.forcefulljump = true;
                        Main.player.running = true;
                        dialoguedelay = 80;
                        Main.player.target.X = 100;
                        dialogue.Add(new DialogueBox("A present, meow?", font, new Vector2(150,280), 400, "Boki", dialoguedelay));
                        break;
                    case 4:
                        Main.player.running = false;
                        dialogue.Add(new DialogueBox("It says \"Happy birthday from your uncle Savant\"...", font, new Vector2(150,280), 400, "Boki", dialoguedelay));
                        break;

                    case 5:
                        Main.player.running = false;
                        Main.player.target.X = 300;
                        dialoguedelay = 70;
                        break;
                    //flash screen
                    case 6:
                        dialoguedelay = 200;
                        Main.player.target.X = 350;
                        dialogue.Add(new DialogueBox("this is a training simulation for classified entanma only", font, new Vector2(400, 150), 400, "Computer", dialoguedelay, 0));
                        break;
                    case 7:
                        Main.player.controllookup = true;
                        Main.player.lookinguptime = 6000;
                        dialogue.Add(new DialogueBox("...I got a military training program for my birthday?", font, new Vector2(200, 230), 400, "Boki", dialoguedelay));
                        break;
                    case 8:
                        Main.player.controllookup = true;
                        Main.player.lookinguptime = 6000;
                        dialogue.Add(new DialogueBox("this program creates a virtual reality environment to prepare the user for battle against the cybers", font, new Vector2(400, 150), 450, "Computer", dialoguedelay, 0));
                        break;
                    case 9:
                        Main.player.controllookup = false;
                        Main.player.lookinguptime = 0;
                        dialogue.Add(new DialogueBox("now loading...", font, new Vector2(400, 180), 400, "Computer", dialoguedelay, 0));
                        break;
                    // Starts the static transition and the looping noise that Update fades along
                    // with it.
                    case 10:
                        sound = Sound.Play("noise", 0, 0, false, Vector2.Zero, true);
                        transitioning = true;
                        Main.player.controllookup = false;
                        Main.player.lookinguptime = 0;
                        dialoguedelay = 250;
                        Sound.MusicPlay(0, 4, 1, true, 150);
                        dialogue.Add(new DialogueBox("Whoa, awesome!", font, new Vector2(200, 230), 400, "Boki", dialoguedelay));
                        break;
                    case 11:
                        dialogue.Add(new DialogueBox("After all, I created it.", font, new Vector2(700, 130), 300, "Savant", dialoguedelay, -1));
                        break;
                    case 12:
                        // Stops the noise loop started two lines earlier.
                        sound.Stop();
                        savantfadetarget = 1;
                        savantpos = new Vector2(632, 865);
                        dialoguedelay = 60;
                        dialogue.Add(new DialogueBox("Yeah, this is cool, but why would you get me this mrow?", font, new Vector2(200, 230), 400, "Boki", dialoguedelay));
                        break;
                    case 13:
                        dialogue.Add(new DialogueBox("This will let you practice using that unique ability of yours.", font, new Vector2(700, 130), 400, "Savant", dialoguedelay, -1));
                        break;
                    case 14:
                        Main.player.controlanimoverride = 36;
                        dialogue.Add(new DialogueBox("But my power is lame, all I can do is copy!", font, new Vector2(200, 230), 400, "Boki", dialoguedelay));

                        break;
                    case 15:
                        savantanim = 3;
                        savantframe = 0f;

                        dialogue.Add(new DialogueBox("Hm, so you think that's unsatisfactory?", font, new Vector2(700, 130), 400, "Savant", dialoguedelay, -1));
                        break;
                    case 16:
                        savantanim = 5;
                        savantframe = 0f;
                        dialogue.Add(new DialogueBox("Let's see what you can do, then!", font, new Vector2(700, 130), 400, "Savant", dialoguedelay, -1));
                        break;
                    case 17:
                        savantanim = 6;
                        savantframe = 0f;
                        cutscenestep = 0;
                        Main.player.control = true;
                        break;
                }
            }
            if (Main.player.control)
                Main.gamespeed = normalspeed;
        }
        /// <summary>
        /// Savant's opening. He stands by the monitors and speaks, then from step 4 teleports out
        /// and back in at (300, 450), with a puff and a SavantKick each time. Step 6 starts the
        /// transition and step 9 gives control.
        /// </summary>
        private static void IntroDialogueSavant(Font font, Input input, bool pushed)
        {
            if (cutscenestep == 0)
            {
                Main.player.ignorecollision = true;
                Main.player.direction = -1;
                Main.player.SetPlayerAnim(37);
                Main.player.position = new Vector2(765, 424);
            }
            // Right of x 700, a frame below 3 triggers the puff and jumps to frame 3, and past
            // frame 4 he moves to (300, 700). Below y 600 and past frame 3, he reappears at (300,
            // 450).
            if(cutscenestep>=4)
            {
                if(Main.player.position.X > 700)
                {
                    if(Main.player.frame<3f)
                    {
                        int halfwidth = 50;
                        int halfheight = 80;
                        new Main.Particle(Main.player.positioncenter() + new Vector2(Main.camera, 0), Vector2.Zero, 3,
                            0, 6f, Main.GetDistortionColor(-(float)Math.PI / 2, 0.5f), Color.Black, 4f, 80, 7);
                        new Main.SavantKick(new Rectangle((int)Main.player.positioncenter().X - halfwidth + Main.camera,
                            (int)Main.player.positioncenter().Y - halfheight, halfwidth * 2, halfheight * 2), false, 20, false);
                        Main.player.frame = 3;
                    }
                    if (Main.player.frame > 4)
                    {
                        Main.player.position.X = 300;
                        Main.player.position.Y = 700;
                        Main.player.frame = 0f;
                    }
                }
                if (Main.player.position.Y > 600 && Main.player.frame>3f)
                {
                    Main.player.spawnanimationtime = 1;
                    Main.player.position = new Vector2(300, 450);
                    Main.player.direction = 1;
                    Main.player.SetPlayerAnim(0);
                    int halfwidth = 50;
                    int halfheight = 80;
                    new Main.Particle(Main.player.positioncenter() + new Vector2(Main.camera, 0), Vector2.Zero, 3,
                        0, 6f, Main.GetDistortionColor(-(float)Math.PI / 2, 0.5f), Color.Black, 4f, 80, 7);
                    new Main.SavantKick(new Rectangle((int)Main.player.positioncenter().X - halfwidth + Main.camera,
                        (int)Main.player.positioncenter().Y - halfheight, halfwidth * 2, halfheight * 2), false, 20, false);
                }
            }
            // Except in step 6, he is told to stay put.
            if (cutscenestep != 6)
            {
                Main.player.target = Main.player.positioncenter();
            }
            if ((dialoguedelay <= -20 && pushed != false && cutscenestep > 0)
                || (dialoguedelay <= -120 && cutscenestep == 0))
            {
                cutscenestep++;
                ClearDialogue();
                dialoguedelay = 1;
                switch (cutscenestep)
                {
                    
                    case 1:
                        dialogue.Add(new DialogueBox("Ah... good, everything seems to be functioning properly.", font, new Vector2(750, 250), 400, "Savant", dialoguedelay, -1));
                        break;
                    case 2:
                        Main.player.SetPlayerAnim(38);
                        dialogue.Add(new DialogueBox("This version might finally be ready for Boki to try firsthand.", font, new Vector2(750, 250), 400, "Savant", dialoguedelay, -1));
                        break;
                    case 3:
                        dialogue.Add(new DialogueBox("Still, one more test shouldn't hurt.", font, new Vector2(750, 250), 400, "Savant", dialoguedelay, -1));
                        break;
                    case 4:
                        Main.player.frame = 0;
                        dialoguedelay = 120;
                        dialogue.Add(new DialogueBox("Computer, make the usual preparations.", font, new Vector2(200, 250), 300, "Savant", dialoguedelay, 0));
                        break;
                    case 5:
                        dialoguedelay = 30;
                        dialogue.Add(new DialogueBox("acknowledged", font, new Vector2(450, 270), 300, "Computer", dialoguedelay, 0));
                        break;
                        //flash screen
                    case 6:
                        transitioning = true;
                        Sound.MusicPlay(0, 4, 1, true, 150);
                        dialoguedelay = 240;
                        Main.player.position.Y = 350;
                        dialogue.Add(new DialogueBox("I'll limit my powers to roughly the level of Boki's, and try my hand at this myself.", font, new Vector2(300, 180), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 7:
                        Main.player.SetPlayerAnim(10);
                        dialogue.Add(new DialogueBox("Our abilities are fundamentally different in some ways, but I'm certain it can be worked around, in any case.", font, new Vector2(300, 140), 500, "Savant", dialoguedelay, 0));
                        break;
                    case 8:
                        Main.player.SetPlayerAnim(10);
                        Main.player.frame = 4;
                        Main.player.reverseanim = true;
                        Main.player.reverseto = 2;
                        Main.ShakeScreen(10, 5f);
                        dialogue.Add(new DialogueBox("Begin!", font, new Vector2(300, 200), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 9:
                        cutscenestep = 0;
                        Main.player.control = true;
                        break;
                }
            }
        }
        /// <summary>
        /// Post-level conversation for Boki, in one of three variations. It heals the player every
        /// update, clears nearby metal blocks and waits until they land. After the last line it
        /// teleports them out to the menu.
        /// </summary>
        private static void FinishedDialogue(Font font, Input input, bool pushed)
        {
            //hides flux's super shot button
            Main.player.powerups[8] = 0;
            if (Main.player is Main.Savant)
            {
                FinishedDialogueSavant(font, input, pushed);
                return;
            }
            // Only a first low-HP check switches the variation; a variation 2 set by clearing
            // stays.
            if (Main.player.hitpoints <= 10 && tutorialcutscenevariation == 0)
                tutorialcutscenevariation = 1;
            Main.player.hitpoints = Main.player.GetMaxHP();
            // From savantkickstep on, animation 2 is replaced by 6; variation 2 uses step 17
            // instead of 8.
            int savantkickstep = 8;
            if (tutorialcutscenevariation == 2)
                savantkickstep = 17;
            if (cutscenestep >= savantkickstep && savantanim == 2)
            {
                savantanim = 6;
                savantframe = 0f;
            }
            // After the last line, playerteleport grows by 0.04 per update, with a sound on the
            // first. Past 0.8, about 20 updates later, the game heads to the main menu.
            if (cutscenestep >= 19)
            {
                if (playerteleport == 0f)
                {
                    Sound.Play("teleport", 1f * 0.5f);
                }
                playerteleport += 0.04f;
                Main.player.spawnanimationtime = playerteleport;
                if (playerteleport > 0.8f)
                {
                    Main.nextmode = Main.GameMode.MainMenu;
                    Sound.skipnextdelete = true;
                }
            }
            // Saved metal blocks in a 190-high band above the player, reaching right toward x 600,
            // are removed. The loop runs from last to first so the removal indices stay valid.
            Rectangle rect = new Rectangle((int)Main.player.position.X, (int)Main.player.position.Y - 200, 600 - Main.camera - (int)Main.player.position.X, 190);
            for (int w1 = Main.specialobjects.Count() - 1; w1 >= 0; w1--)
                if (Main.specialobjects[w1].type == 0 && Main.specialobjects[w1].save && Main.specialobjects[w1].rect.Intersects(rect))
                    Main.RemoveMetalGround(w1);
            // While the player is high up or in the air, the script only waits; on the ground up
            // high it sets pose 25.
            if (Main.player.position.Y < 220)
            {
                Main.player.target = Main.player.positioncenter();
                if (Main.player.onground)
                {
                    Main.player.controlanimoverride = 25;
                }
                return;
            }

            if (!Main.player.onground)
                return;

            Main.camerafocuspoints.Add(new Vector2(Main.player.position.X + 200, Main.player.position.Y - 400));
            Main.player.target = Main.player.positioncenter();

            // Step 0 advances once the wait reaches -20; later steps also need a push.
            if (dialoguedelay <= -20 && pushed != false && cutscenestep > 0
                || (dialoguedelay <= -20 && cutscenestep == 0))
            {
                cutscenestep++;
                ClearDialogue();
                float dposy = Main.player.position.Y - 200 - Main.cameray;
                dialoguedelay = 1;
                switch (cutscenestep)
                {
                    
                    case 1:
                        Main.achievements.Add("tutorial", 1); //tutorial achievement
                        savantanim = 0;
                        savantframe = 0f;
                        savantfadetarget = 1;
                        savantpos = new Vector2(600 - Main.camera, Main.player.position.Y - 150);
                        Main.player.direction = 1;
                        if (tutorialcutscenevariation == 0)
                            dialogue.Add(new DialogueBox("Are you sure this will help? It's too easy, meow.", font, new Vector2(100, dposy), 400, "Boki", dialoguedelay));
                        else if (tutorialcutscenevariation == 1)
                            dialogue.Add(new DialogueBox("I'm glad I got you this program... if that was a real battle, you'd be dead by now.", font, new Vector2(700, dposy -130), 400, "Savant", dialoguedelay, -1));
                        else
                            dialogue.Add(new DialogueBox("That was a very... interesting solution.", font, new Vector2(700, dposy - 130), 400, "Savant", dialoguedelay, -1));
                        break;
                    case 2:
                        if (tutorialcutscenevariation == 0)
                            dialogue.Add(new DialogueBox("But didn't you notice what you did?", font, new Vector2(700, dposy - 130), 400, "Savant", dialoguedelay, -1));
                        else if (tutorialcutscenevariation == 1)
                            dialogue.Add(new DialogueBox("I disabled failure for this little intro, but from now on, you WILL need to be more careful.", font, new Vector2(700, dposy - 130), 400, "Savant", dialoguedelay, -1));
                        else
                            dialogue.Add(new DialogueBox("I don't really understand why you did it that way, but I believe this is important data.", font, new Vector2(700, dposy - 130), 400, "Savant", dialoguedelay, -1));
                        break;
                    case 3:
                        if (tutorialcutscenevariation == 0)
                            dialogue.Add(new DialogueBox("Every combination of abilities gives you a completely new weapon!", font, new Vector2(700, dposy - 130), 400, "Savant", dialoguedelay, -1));
                        else if (tutorialcutscenevariation == 1)
                            dialogue.Add(new DialogueBox("You may dislike your abilities, but I believe that you show great potential.", font, new Vector2(700, dposy - 130), 400, "Savant", dialoguedelay, -1));
                        else
                            dialogue.Add(new DialogueBox("After all, if you can be so creative here, then it shows great potential for your ability's applications.", font, new Vector2(700, dposy - 130), 400, "Savant", dialoguedelay, -1));
                        break;
                    //kickin screen
                    case 4:
                        if (tutorialcutscenevariation == 0)
                            dialogue.Add(new DialogueBox("Yeah, but how am I supposed to stand out as a superhero if I'm always the same as what's around me?", font, new Vector2(100, dposy - 50), 370, "Boki", dialoguedelay));
                        else if (tutorialcutscenevariation == 1)
                            dialogue.Add(new DialogueBox("What potential is there for a superhero who just mooches powers from other people?", font, new Vector2(100, dposy), 400, "Boki", dialoguedelay));
                        else
                            dialogue.Add(new DialogueBox("I don't even know why you let me play this stage again, meow.", font, new Vector2(100, dposy), 400, "Boki", dialoguedelay));
                        break;
                    case 5:
                        if (tutorialcutscenevariation < 2)
                            dialogue.Add(new DialogueBox("Aha, but isn't that a unique and memorable ability all on its own?", font, new Vector2(700, dposy - 130), 500, "Savant", dialoguedelay, -1));
                        else
                            dialogue.Add(new DialogueBox("You have a virtual copy of my room inside the game, that's a little creepy...", font, new Vector2(100, dposy), 400, "Boki", dialoguedelay));
                        break;
                    case 6:
                        if (tutorialcutscenevariation < 2)
                            dialogue.Add(new DialogueBox("Plus, you can make up to " + '\x18' + "(" + '\x19' + "C" + '\x1A' + ")+10" +
                                " weapons just by copying the enemies in this simulation!", font, new Vector2(700, dposy - 130), 500, "Savant", dialoguedelay, -1));
                        else
                            dialogue.Add(new DialogueBox("Are you sure this is even the real me? I could just be an AI as well, you know.", font, new Vector2(700, dposy - 130), 500, "Savant", dialoguedelay, -1));
                        break;
                    case 7:
                        if (tutorialcutscenevariation < 2)
                        {
                            Main.player.SetPlayerAnim(80);
                            dialogue.Add(new DialogueBox("Stop that!", font, new Vector2(Main.player.position.X, dposy), 400, "Boki", dialoguedelay, 0));
                        }
                        else
                        {
                            Main.player.SetPlayerAnim(80);
                            dialogue.Add(new DialogueBox("Ugh, stop being such a weirdo! I know it's you!", font, new Vector2(100, dposy), 400, "Boki", dialoguedelay));
                            // Variation 2 jumps ahead by 4, so the next push goes to step 12.
                            cutscenestep += 4;
                        }
                        break;
                    //boki kick
                    case 8:
                        savantanim = 3;
                        savantframe = 0f;
                        dialogue.Add(new DialogueBox("Just figure it out yourself! It's part of the training.", font, new Vector2(700, dposy - 130), 400, "Savant", dialoguedelay, -1));
                        break;
                    //savant kick
                    case 9:
                        savantanim = 5;
                        savantframe = 0f;
                        dialogue.Add(new DialogueBox("Good luck!", font, new Vector2(600, dposy - 130), 400, "Savant", dialoguedelay, -1));
                        break;
                    case 10:
                        dialoguedelay = 60;
                        Main.player.running = false;
                        dialogue.Add(new DialogueBox("Sigh... my uncle is such a nerd.", font, new Vector2(100, dposy), 400, "Boki", dialoguedelay));
                        break;
                    case 11:
                        dialogue.Add(new DialogueBox("Where are the instructions for this thing?", font, new Vector2(100, dposy), 400, "Boki", dialoguedelay));
                        break;
                    //flash screen
                    case 12:
                        Main.player.controllookup = true;
                        Main.player.lookinguptime = 6000;
                        if (tutorialcutscenevariation == 2)
                        {
                            savantanim = 35;
                            savantframe = 0f;
                        }
                        dialogue.Add(new DialogueBox("|mission mode| is a gauntlet of pre-made scenarios, testing your strength and perseverance against difficult foes", font, new Vector2(400, 100), 600, "Computer", dialoguedelay, 0));
                        break;
                    case 13:
                        dialogue.Add(new DialogueBox("|endless mode| creates a never-ending stream of enemies, testing your adaptability through every environment", font, new Vector2(400, 140), 600, "Computer", dialoguedelay, 0));
                        break;
                    case 14:
                        dialogue.Add(new DialogueBox("press |" + input.GetKeyName("Pause") + "| to pause or adjust the options", font, new Vector2(400, 180), 500, "Computer", dialoguedelay, 0));
                        break;
                    case 15:
                        if (tutorialcutscenevariation < 2)
                            dialogue.Add(new DialogueBox("So you respond to voice commands?", font, new Vector2(100, dposy), 400, "Boki", dialoguedelay));
                        else
                        {
                            dialoguedelay = 30;
                            Main.player.controllookup = false;
                            Main.player.lookinguptime = 0;
                            savantreverse = true;
                            savantanim = 35;
                            savantframe = 2f;
                            dialogue.Add(new DialogueBox("Oh, we were supposed to be done with the conversation by then.", font, new Vector2(700, dposy - 130), 500, "Savant", dialoguedelay, -1));
                        }
                        break;
                    case 16:
                        if (tutorialcutscenevariation < 2)
                            dialogue.Add(new DialogueBox("yes", font, new Vector2(400, 250), 500, "Computer", dialoguedelay, 0));
                        else
                            dialogue.Add(new DialogueBox("One more thing on the list of bugs to fix!", font, new Vector2(700, dposy - 130), 500, "Savant", dialoguedelay, -1));
                        break;
                    case 17:
                        Main.player.running = true;
                        Main.player.controllookup = false;
                        Main.player.lookinguptime = 0;
                        if (tutorialcutscenevariation < 2)
                            dialogue.Add(new DialogueBox("Then stop making things complicated and just take me to the menu!", font, new Vector2(100, dposy - 70), 400, "Boki", dialoguedelay));
                        else
                            dialogue.Add(new DialogueBox("Now, do something productive instead of messing around in the training level.", font, new Vector2(700, dposy - 130), 500, "Savant", dialoguedelay, -1));
                        break;
                    case 18:
                        if (tutorialcutscenevariation < 2)
                        {
                            Main.player.controlanimoverride = 34;
                            dialogue.Add(new DialogueBox("Meow!", font, new Vector2(Main.player.position.X, dposy), 400, "Boki", dialoguedelay, 0));
                        }
                        else
                        {
                            Main.player.running = false;
                            dialoguedelay = 50;
                            dialogue.Add(new DialogueBox("*sigh*", font, new Vector2(Main.player.position.X, dposy), 400, "Boki", dialoguedelay, 0));                            
                        }
                        break;

                }
            }
        }
        /// <summary>
        /// Savant's post-level conversation. It heals every update and skips step 4 unless HP fell
        /// to 10 or below. After step 10 it teleports him out to the menu.
        /// </summary>
        private static void FinishedDialogueSavant(Font font, Input input, bool pushed)
        {
            // Any update with HP at 10 or below selects the low-HP lines, even over variation 2.
            if (Main.player.hitpoints <= 10)
                tutorialcutscenevariation = 1;
            Main.player.hitpoints = Main.player.GetMaxHP();
            // On the first update a puff and a SavantKick appear; past 0.1 he is hidden at y 3000;
            // past 1, about 25 updates in, the game heads to the menu.
            if (cutscenestep >= 11)
            {
                if (playerteleport == 0f)
                {
                    int halfwidth = 50;
                    int halfheight = 80;
                    new Main.Particle(Main.player.positioncenter(), Vector2.Zero, 3,
                        0, 6f, Main.GetDistortionColor(-(float)Math.PI / 2, 0.5f), Color.Black, 4f, 80, 7);
                    new Main.SavantKick(new Rectangle((int)Main.player.positioncenter().X - halfwidth,
                        (int)Main.player.positioncenter().Y - halfheight, halfwidth * 2, halfheight * 2), false, 20, false);
                }
                playerteleport += 0.04f;
                if (playerteleport > 0.1f)
                {
                    Main.player.spawnanimationtime = 2;
                    Main.player.ignorecollision = true;
                    Main.player.position.Y = 3000;
                }
                if (playerteleport > 1f)
                {
                    Main.nextmode = Main.GameMode.MainMenu;
                }
            }
            // Throughout the talk he is steered toward x 376 from the camera at y 1000.
            Main.player.target = new Vector2(376 + Main.camera, 1000);
            if ((dialoguedelay <= -20 && pushed != false && cutscenestep > 0)
                || (dialoguedelay <= -20 && cutscenestep == 0))
            {
                cutscenestep++;
                ClearDialogue();
                dialoguedelay = 1;
                switch (cutscenestep)
                {
                    
                    case 1:
                        Main.achievements.Add("tutorialsavant", 1); //tutorial achievement
                        dialogue.Add(new DialogueBox("this portion of the simulation has concluded", font, new Vector2(400, 200), 400, "Computer", dialoguedelay, 0));
                        break;
                    case 2:
                        dialoguedelay = 20;
                        if (tutorialcutscenevariation == 1)
                            dialogue.Add(new DialogueBox("Testing this more is probably a good idea... that was almost a disaster.", font, new Vector2(Main.player.position.X, 200), 400, "Savant", dialoguedelay, 0));
                            else
                            dialogue.Add(new DialogueBox("Hm. Yes, sometimes causing that much destruction is way more fun than it should be.", font, new Vector2(Main.player.position.X, 200), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 3:
                        Main.player.SetPlayerAnim(10);
                        if (tutorialcutscenevariation == 1)
                            dialogue.Add(new DialogueBox("I still need to get used to this new lowered power level of mine.", font, new Vector2(Main.player.position.X, 200), 400, "Savant", dialoguedelay, 0));
                        else
                        {
                            dialogue.Add(new DialogueBox("Let's hope I don't awaken too much bloodlust in Boki when she plays it.", font, new Vector2(Main.player.position.X, 200), 400, "Savant", dialoguedelay, 0));
                            // Without low HP the count jumps ahead, so the next push skips step 4.
                            cutscenestep++;
                        }
                        break;
                    case 4:
                        if (tutorialcutscenevariation == 1)
                            dialogue.Add(new DialogueBox("If *I* cannot clear it, then it must be too difficult for Boki as well.", font, new Vector2(Main.player.position.X, 200), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 5:
                        Main.player.SetPlayerAnim(35);
                        dialoguedelay = 10;
                        dialogue.Add(new DialogueBox("you may enter \"endless mode\" to fight randomized waves of enemies", font, new Vector2(400, 100), 600, "Computer", dialoguedelay, 0));
                        break;
                    case 6:
                        dialogue.Add(new DialogueBox("\"mission mode\" tests your abilities through a series of pre-created stages", font, new Vector2(400, 170), 600, "Computer", dialoguedelay, 0));
                        break;
                    case 7:
                        dialogue.Add(new DialogueBox("you may use |" + input.GetKeyName("Pause") + "| at any time to pause the simulation or adjust various options", font, new Vector2(400, 240), 600, "Computer", dialoguedelay, 0));
                        break;
                    case 8:
                        Main.player.SetPlayerAnim(35);
                        Main.player.frame = 4;
                        Main.player.reverseanim = true;
                        Main.player.reverseto = 2;
                        dialoguedelay = 40;
                        dialogue.Add(new DialogueBox("Hm, perhaps I should program you to be a better conversational partner sometime.", font, new Vector2(Main.player.position.X, 200), 400, "Savant", dialoguedelay, 0));
                        break;
                    case 9:
                        dialogue.Add(new DialogueBox("error: voice command not recognized", font, new Vector2(400, 240), 400, "Computer", dialoguedelay, 0));
                        break;
                    case 10:
                        Main.player.SetPlayerAnim(6);
                        dialoguedelay = 30;
                        dialogue.Add(new DialogueBox("...exactly.", font, new Vector2(Main.player.position.X, 250), 400, "Savant", dialoguedelay, 0));
                        break;
                }
            }
        }
    }
}
