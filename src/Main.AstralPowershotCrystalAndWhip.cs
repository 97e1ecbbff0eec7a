/*
 * Defines three shot kinds nested in Main. The first is a glowing projectile that sprays particles
 * and, depending on whether it has an owner, collides with enemies or with the player. The second
 * is a crystal segment that grows, spawns its own continuation and side branches, hurts along its
 * length, then shrinks away. The third is a whip that builds a Tentacle whose segment speeds are
 * seeded from the aim direction. Powershots and crystals add themselves to the shared enemyshots
 * list in their constructors, and all three share Main.rand and the current player. Crystals draw
 * only in DrawSpecial, inside their own Begin/End pair.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Main : Game
    {
        public partial class AstralPowershot : EnemyShot
        {
            /// <summary>
            /// Sprays a fan of particles angled 125 degrees to either side of the travel angle
            /// before storing state. Power level 0 tints them blue and higher levels tint them
            /// orange.
            /// </summary>
            public AstralPowershot(Vector2 position, Vector2 speed, Vector2 gravity, int powerlevel, int time, Enemy owner)
            {
                this.shotid = NewShotID();
                this.powerlevel = powerlevel;
                float angle = Main.AngleTo(speed, Vector2.Zero);
                // Three steps give particle speeds of 5, 10 and 15. Each step emits a mirrored
                // pair with opposite spin.
                for (int i = 1; i < 4; i++)
                {
                    Color color;
                    if (powerlevel == 0)
                        color = new Color((byte)Main.rand.Next(100, 200), (byte)Main.rand.Next(100, 200), (byte)(255));
                    else
                        color = new Color((byte)(255), (byte)Main.rand.Next(100, 200), (byte)(100));
                    new Particle(position, Main.AngleToVector(angle + MathHelper.ToRadians(125)) * i * 5, 2, 5, 0, color, color, 1, 10, new Vector2(1, 0.3f), new Vector2(1, 0.3f), angle);
                    new Particle(position, Main.AngleToVector(angle - MathHelper.ToRadians(125)) * i * 5, 2, 5, 0, color, color, -1, 10, new Vector2(1, 0.3f), new Vector2(1, 0.3f), angle);
                }

                this.wraparound = false;
                this.owner = owner;
                this.position = position;
                this.speed = speed;
                this.time = time;
                this.gravity = gravity;
                // A missing owner marks a player shot, and Update uses that flag to choose which
                // collision test runs.
                if (owner == null) isPlayerControlled = true;
                enemyshots.Add(this);
            }
            public override void Update()
            {
                // Time counts down, so this runs every other frame. Each pass emits a tinted
                // particle and a white one toward the same random goal, using sprite cells at Y
                // 256 and Y 320.
                if (time % 2 == 0)
                {
                    Vector2 goal = Main.AngleToVector(Main.RandAngle()) * Main.RandUnit();
                    for (int i = 0; i < 2; i++)
                    {
                        
                        float value = time * 0.7f;
                        // Red is sin+1 and blue is 1-sin. Float components above 1 saturate, so
                        // the hue swings between red and blue through magenta as time falls.
                        Color color = new Color((float)Math.Sin(value) + 1, 0, -(float)Math.Sin(value) + 1);
                        
                        if (i == 1)
                            color = Color.White;

                        // Particles stay at full speed while 15 or more frames remain, then slow
                        // linearly. For example, time 6 gives 1.3 * 0.4 = 0.52.
                        float particlespeed = 1.3f * Math.Min((float)time / 15, 1);
                        Particle p = new Particle(position, goal, 2, particlespeed, particlespeed, Color.Lerp(Color.White, color, (float)rand.NextDouble()), color, 0, 30, new Vector2(1f, 1), new Vector2(0, 0), Main.AngleTo(Vector2.Zero, speed) + MathHelper.PiOver2, 5);
                        p.draw = true;
                        p.rect.X = 640;
                        p.rect.Y = 256;
                        if (i == 1)
                            p.rect.Y = 320;
                    }
                }

                if (isPlayerControlled)
                {
                    // A player shot is removed on any nonzero result from the enemy test.
                    if (CollisionRadiusEnemy(position, 40, 30, shotid, new int[]{19}, false) != 0)
                        delete = true;
                }
                else
                {
                    // Because time falls, an enemy shot can only hit the player while more than 20
                    // frames remain. It is removed only when the test returns 2.
                    if (time > 20 && CollisionRadiusPlayer(position, 30, 10, owner) == 2)
                        delete = true;
                }
                frame++;
                // Gravity is added after base.Update, so base.Update this frame sees the previous
                // speed.
                base.Update();
                speed += gravity;
                time--;
                // The frame guard of 80 lets a shot that starts off-screen survive long enough to
                // enter the 64-pixel margin.
                if (time < 0 || (!OnScreen(position, 64) && frame > 80))
                    delete = true;
            }
            /// <summary>
            /// Draws three layers: a wide tinted layer at 2x with alpha pulsing from 0 to 1.4, a
            /// tinted layer at 1.5x, and a translucent white core. All three shrink over the last
            /// 15 frames.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
                float value = time * 0.7f;
                Color color = new Color((float)Math.Sin(value) + 1, 0, -(float)Math.Sin(value) + 1);
                float alpha = (float)Math.Sin(time) * 0.7f + 0.7f;
                DrawBasicLooped(spriteBatch, particlegraphics, position, new Rectangle(641, 257, 62, 62), Main.AngleTo(Vector2.Zero, speed) - MathHelper.PiOver2, Vector2.One * Math.Min((float)time / 15, 1) * 2, new Color(color, alpha));
                DrawBasicLooped(spriteBatch, particlegraphics, position, new Rectangle(641, 257, 62, 62), Main.AngleTo(Vector2.Zero, speed) - MathHelper.PiOver2, Vector2.One * Math.Min((float)time / 15, 1) * 1.5f, color);
                DrawBasicLooped(spriteBatch, particlegraphics, position, new Rectangle(641, 321, 62, 62), Main.AngleTo(Vector2.Zero, speed) - MathHelper.PiOver2, Vector2.One * Math.Min((float)time / 15, 1) * 1.5f, new Color(255, 255, 255, 200));
            }
            /// <summary>
            /// Powered shots draw their body again during the trail pass. Level 0 draws nothing
            /// here.
            /// </summary>
            public override void DrawTrail(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 positionadd)
            {
                if (powerlevel > 0)
                {
                    Draw(spriteBatch, texture, shottexture);
                }
            }
        }
        public class AstralCrystal : EnemyShot
        {
            /// <summary>
            /// Growth fraction, clamped to 0..1. It rises until timer reaches 300, then falls, and
            /// the segment is deleted when it reaches 0.
            /// </summary>
            float percent;
            Vector2 basespeed;
            float offset;
            /// <summary>
            /// Starts at powerlevel and rises by one per late branch. Late branches require it to
            /// be below powerlevel minus 0.1.
            /// </summary>
            float maxpower;
            int timer;
            /// <summary>
            /// Flash timers start at random points in a 240-frame cycle, so segments don't flash
            /// together.
            /// </summary>
            int whitetimer = 100;
            int shinetimer = 100;
            /// <summary>
            /// Branch depth. Only depth-0 segments take the two guaranteed early branches, and
            /// continuations keep their parent's depth.
            /// </summary>
            int numbranched;
            public Player player;
            float angle;
            float targetangle;
            float length;
            Color color;
            public bool stopgrowing;
            public int powerlevel;
            /// <summary>
            /// Length is the smaller of a random 100..149 and what remains of a 500-unit budget
            /// after offset. For example, offset 420 gives 80 and offset 460 gives 40.
            /// </summary>
            public AstralCrystal(Vector2 position, float angle, float offset, int powerlevel, int shotid, Player player, Enemy owner)
            {
                this.player = player;
                this.shotid = shotid;
                this.powerlevel = powerlevel;
                Sound.Play("bow", 1, (float)Main.rand.NextDouble() - 1, true, position);
                this.shottypes = new int[] { 19 };
                this.owner = owner;
                this.position = position;
                targetangle = angle;
                // Jitter of up to 0.2 radians is applied only to the drawn angle. Children aim
                // from targetangle, so the jitter doesn't accumulate along the chain.
                this.angle = angle + Main.RandUnit() * 0.2f;
                this.offset = offset;
                int temp = Main.rand.Next(100, 150);
                length = 500 - offset;
                if (length > temp)
                    length = temp;
                whitetimer = Main.rand.Next(0, 240);
                shinetimer = Main.rand.Next(0, 240);
                maxpower = powerlevel;
                color = new Color(1f, (float)Main.rand.NextDouble() * 0.7f + 0.15f, 0f, 0.5f);
                reflectable = false;
                piercing = true;
                if (owner == null) isPlayerControlled = true;
                // Segments of 50 or less are not added to enemyshots, which stops a chain near the
                // end of its budget.
                if (length > 50)
                    enemyshots.Add(this);
            }
            public override void Update()
            {
                // Position.Y modulo 5 gives a rate of 20 to 24 frames. For example, Y 123.4 gives
                // 23, so percent rises by 1/23 per frame.
                int growthrate = 20 + (int)(position.Y % 5);
                base.Update();


                if (timer < 300)
                    percent += 1f / growthrate;
                else
                    percent -= 1f / growthrate;
                // Offsetting by Y modulo 20 staggers the retract sound across segments.
                if (timer == 300 + (int)(position.Y % 20))
                    Sound.Play("bow", 1, (float)Main.rand.NextDouble(), true, position);

                if (timer == growthrate && !stopgrowing)
                {
                    // The continuation starts 32 units before this tip so the sprites overlap. Its
                    // offset adds this length, spending the 500 budget.
                    AstralCrystal newshot = new AstralCrystal(position + Main.AngleToVector(angle) * (length - 32), targetangle, length + offset, powerlevel, shotid, player, owner);
                    newshot.numbranched = numbranched;
                }

                if (!stopgrowing)
                {
                    // Depth-0 segments branch at half the growth rate and again at the full rate.
                    // With rate 23, integer halving gives frame 11.
                    if (((timer == growthrate / 2 || timer == growthrate) && numbranched == 0) ||
                        (timer > growthrate && maxpower < powerlevel - 0.1f && Main.rand.Next(0, 15) == 0))
                    {
                        int newtimerdirection = -1;
                        // The early branch at half rate goes to the minus side and the one at full
                        // rate to the plus side, while late branches pick a side at random.
                        if (timer == growthrate || (timer > growthrate && Main.rand.Next(0, 2) == 0))
                            newtimerdirection = 1;
                        float newtimeradd = 0.5f + Main.RandUnit() * 0.15f;
                        // Early branches get offset 300 and late ones 350, which shortens their
                        // budget. Late branches below power 2 also halve their spread.
                        if (timer <= growthrate)
                        {
                            AstralCrystal newshot = new AstralCrystal(position + Main.AngleToVector(angle) * length * (float)Main.rand.NextDouble(), targetangle + newtimerdirection * newtimeradd, 300, powerlevel, shotid, player, owner);
                            newshot.numbranched = numbranched + 1;
                        }
                        else
                        {
                            if (powerlevel < 2)
                                newtimeradd /= 2;
                            AstralCrystal newshot = new AstralCrystal(position + Main.AngleToVector(angle) * length * (float)Main.rand.NextDouble(), targetangle + newtimerdirection * newtimeradd, 350, powerlevel, shotid, player, owner);
                            newshot.numbranched = numbranched + 1;
                            maxpower += 1;
                        }
                    }

                }

                // Hurts only between the end of growth and frame 280. It tests four points at 0,
                // 1/4, 1/2 and 3/4 of the length.
                if (timer > growthrate && timer < 280)
                {
                    if (isPlayerControlled)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            // The slice tag is queued before every enemy test. The third argument
                            // is 15, 20 or 25 for power levels 0 to 2.
                            collisioninfo.Add("slice:1");

                            CollisionRadiusEnemy(position + Main.AngleToVector(angle) * length * (float)i / 4, 16, 15 + powerlevel * 5, shotid, new int[] { 19 }, true);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            CollisionRadiusPlayer(position + Main.AngleToVector(angle) * length * (float)i / 4, 10, 10, owner);
                        }
                    }
                }
                whitetimer++;
                shinetimer++;
                // Each flash restarts at random with a 1-in-200 chance per frame, or after 240
                // frames.
                if (Main.rand.Next(0, 200) == 0 || whitetimer > 240)
                    whitetimer = 0;
                if (Main.rand.Next(0, 200) == 0 || shinetimer > 240)
                    shinetimer = 0;
                timer++;
                percent = MathHelper.Clamp(percent, 0, 1);
                // While shrinking, percent falls by 1/growthrate per frame, so the segment is
                // deleted about one growth period after frame 300.
                if (percent == 0)
                    delete = true;
            }
            /// <summary>
            /// Rendering is done only in DrawSpecial, which uses additive blending.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
            }
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix)
            {
                // Eases percent with a sine curve, so percent 0.5 draws at about 0.707.
                float add = (float)Math.Sin(percent * MathHelper.PiOver2);

                float width = 1;
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);

                // After frame 150 the width follows the eased value and the start slides toward
                // the tip, so shrinking retracts toward the far end.
                if (timer > 150)
                    width = add;

                float drawlength = length * add;
                // Sprite scale follows drawn length but is capped at 0.5, 0.7 or 0.9 by power
                // level. The floor of 0.01 keeps the later division finite.
                float growpercent = Math.Min(drawlength / 64, 0.5f + powerlevel * 0.2f);
                if (growpercent < 0.01f)
                    growpercent = 0.01f;

                Vector2 pos = position;
                if (timer > 150)
                    pos = pos + Main.AngleToVector(angle) * length * (1 - add);

                Color actualcolor = color;

                if (powerlevel == 1)
                    actualcolor = new Color(actualcolor.G, actualcolor.G, actualcolor.R, actualcolor.A);
                if (powerlevel == 2)
                    actualcolor = Main.HSV(position.Y / 300 + (position.X - Main.camera) / 400, 0.5f, 1, 0.5f);

                // Enemy crystals ignore the palette and flicker red to orange on the timer.
                if (!isPlayerControlled)
                    actualcolor = new Color(1, (float)Math.Sin(timer * 0.25f) / 4, 0, 1);

                // For its first 20 frames, a flash blends from half white toward the normal
                // colour.
                if (whitetimer < 20)
                    actualcolor = Color.Lerp(Color.White, actualcolor, ((float)whitetimer / 40) + 0.5f);
                
                SpriteEffects effect = SpriteEffects.None;
                // During the shine window the sprite flips in alternating five-frame blocks.
                if (shinetimer < 20 && shinetimer % 10 < 5)
                    effect = SpriteEffects.FlipVertically;
                // The first pass draws the tinted column and the second draws the white column 128
                // pixels over.
                for (int i = 0; i < 2; i++)
                {
                    // Draws the start cap, with its origin at the left middle so it grows from
                    // pos.
                    spriteBatch.Draw(shottexture, pos, new Rectangle(i * 128 + 9, 960, 32, 64), actualcolor, angle, new Vector2(0, 32), new Vector2(1, width) * growpercent, effect, 0);

                    // Unscaled length between the caps is tiled 64 pixels at a time, and the last
                    // tile is cut short. For example, drawlength 100 at scale 0.5 gives 168, so
                    // tiles at 32 and 96 are 64 wide and the tile at 160 is 8 wide.
                    float totallength = drawlength / growpercent - 32;
                    for (int j = 32; j < totallength; j += 64)
                        spriteBatch.Draw(shottexture, pos + Main.AngleToVector(angle) * j * growpercent, new Rectangle(i * 128 + 32, 960, (int)Math.Min(64, totallength - j), 64), actualcolor, angle, new Vector2(0, 32), new Vector2(1, width) * growpercent, effect, 0);

                    // Draws the end cap, with its origin at the right middle so it ends at the
                    // drawn length.
                    spriteBatch.Draw(shottexture, pos + Main.AngleToVector(angle) * drawlength, new Rectangle(i * 128 + 96 - 9, 960, 32, 64), actualcolor, angle, new Vector2(32, 32), new Vector2(1, width) * growpercent, effect, 0);
                    actualcolor = Color.White;
                }
                spriteBatch.End();
            }
        }
        public partial class Whip : PlayerShot
        {
            /// <summary>
            /// Starts at minus the pending framesuntilshot, so the delay is spent as negative
            /// frames.
            /// </summary>
            int frame;
            int whiptype;
            Tentacle whip;
            bool playsound = true;
            Items.Pickup grabbeditem;
            public Enemy e;
            public Vector2 eoffset;
            /// <summary>
            /// Builds a whip for an enemy. Init runs here, and only its timeslowimmune step applies
            /// because e is set.
            /// </summary>
            public Whip(Enemy e, Vector2 eoffset, float angle, int type, int length, bool playsound)
            {
                this.playsound = playsound;
                this.e = e;
                ownedbyenemy = true;
                this.eoffset = eoffset;
                whiptype = type;
                speed = AngleToVector(angle);
                // Each whip type selects a 16-pixel column. For example, type 2 starts at X 416.
                int temp = 384 + 16 * whiptype;
                whip = new Tentacle(e.position + eoffset, whitepixel, new Rectangle(temp, 864, 16, 32), new Rectangle(temp, 832, 16, 32), new Rectangle(temp, 896, 16, 32), length, 0.1f, 0.01f, 0.01f, false, true, false);
                // Each segment speed points back against the aim and is scaled by its index, so
                // segment 0 starts still and the tip moves fastest. A near-vertical aim uses
                // sign(X) with Y amplified 8 times.
                for (int i = 0; i < whip.speeds.Length; i++)
                {
                    if (Math.Abs(speed.X) < 0.2f)
                        whip.speeds[i] = (new Vector2(Math.Sign(speed.X), speed.Y * 8) * -1 + AngleToVector(RandAngle()) * 0.5f + new Vector2(0, -2)) * i;
                    else
                        whip.speeds[i] = (speed * -6 + AngleToVector(RandAngle()) * 0.5f + new Vector2(0, -4)) * i;
                }
                frame = -framesuntilshot;
                framesuntilshot = 0;
                Init();
            }
            /// <summary>
            /// Builds a whip for the player. It writes the player's 30-frame delay here, since
            /// SetShotDelay is left empty.
            /// </summary>
            public Whip(int type)
            {
                player.shotdelay = 30;
                whiptype = type;
                speed = AngleToVector(MathHelper.ToRadians(player.shootangle));
                int temp = 384 + 16 * whiptype;
                whip = new Tentacle(player.positioncenter(), whitepixel, new Rectangle(temp, 864, 16, 32), new Rectangle(temp, 832, 16, 32), new Rectangle(temp, 896, 16, 32), 8, 0.1f, 0.01f, 0.01f, false, true, false);
                for (int i = 0; i < whip.speeds.Length; i++)
                {
                    // Boki whips use a gentler factor of 3 and the player's facing direction
                    // instead of sign(X).
                    if (player is Boki)
                    {
                        if (Math.Abs(speed.X) < 0.2f)
                            whip.speeds[i] = (new Vector2(player.direction, speed.Y) * -3 + AngleToVector(RandAngle()) * 0.5f + new Vector2(0, -2)) * i;
                        else
                            whip.speeds[i] = (speed * -3 + AngleToVector(RandAngle()) * 0.5f + new Vector2(0, -2)) * i;
                    }
                    else if (Math.Abs(speed.X) < 0.2f)
                        whip.speeds[i] = (new Vector2(player.direction, speed.Y * 8) * -1 + AngleToVector(RandAngle()) * 0.5f + new Vector2(0, -2)) * i;
                    else
                        whip.speeds[i] = (speed * -6 + AngleToVector(RandAngle()) * 0.5f + new Vector2(0, -2)) * i;
                }
                frame = -framesuntilshot;
                framesuntilshot = 0;
            }
            public override void SetShotDelay()
            {
            }
            /// <summary>
            /// For player whips, marks no air difference and sets the shot types to shottype + 1
            /// before base.Init. Boki whips then start at the hand, and other whips collapse every
            /// segment onto the shot position.
            /// </summary>
            public override void Init()
            {
                if (e == null)
                {
                    player.noairdifference = true;
                    originalshottypes = new int[] { shottype + 1 };
                    base.Init();
                    if (player is Boki)
                    {
                        position = player.position + player.handpos;
                    }
                    else
                        for (int i = 0; i < whip.speeds.Length; i++)
                            whip.positions[i] = position;
                }
                // Enemy whips and player whips are both immune to time slowing.
                timeslowimmune = true;
            }
        }
    }
}
