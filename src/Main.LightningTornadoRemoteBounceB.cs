/*
 * Defines player projectile classes nested in Main, each derived from PlayerShot. Init sets
 * damage, sprite rectangles and launch velocity, usually around a call to base.Init. Update runs
 * every frame: it moves the shot, spawns particles, tests enemy hits through base.Update or direct
 * CollisionRadiusEnemy calls, and sets delete when the shot should go. Some shots spawn others:
 * LightningB builds ten LightningB2 bolts in its Init, and a detonating RemoteB spawns twenty
 * RemoteBSmall shards. Water, lava and the current weather change damage, motion and colours.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class WaveB : PlayerShot
        {
            /// <summary>
            /// Runs each frame: checks distance, animates, picks damage by water, emits sparkles,
            /// then nudges position by a third of speed depending on whether a hit was recorded,
            /// and only then calls base.Update.
            /// </summary>
            public override void Update()
            {
                CheckWaveDistance();
                float Size = rand.Next(50, 150) / 100f;
                // The frame advances every second tick and cycles four 32-pixel rows in the column
                // at x 192; graphictimer 6 gives 6/2 % 4 = 3, so y is 96.
                if (graphictimer % 2 == 0)
                {
                    graphic = new Rectangle(3 * 64, (graphictimer / 2 % 4) * 32, 32, 32);
                }
                // Lava does not count as water here, so only plain water raises damage from 6 to
                // 8.
                if (underwater && !waterIsLava)
                {
                    damage = 8;
                }
                else
                {
                    damage = 6;
                }
                graphictimer++;
                AddSparklesBoki(position, new int[] { 4 }, new int[] { shottypemod }, 1, 0, colliding, 0, new bool[10], Color.Red);
                // colliding is set by Collision and cleared here, so a hit affects exactly one
                // Update: that frame steps forward by speed/3 with blur, every other frame steps
                // back by speed/3.
                if (colliding)
                {
                    colliding = false;
                    graphic2 = new Rectangle(3 * 64, 128 + rand.Next(0, 2) * 32, 32, 32);
                    scale2 = Vector2.One * (float)rand.Next(50, 80) / 100f;
                    bluractive = true;
                    position += speed / 3f;
                }
                else
                {
                    position -= speed / 3f;
                    bluractive = false;
                }
                base.Update();
            }
            /// <summary>
            /// Any contact is recorded for the next Update, but only enemy contact reaches
            /// base.Collision.
            /// </summary>
            public override void Collision(bool isenemy)
            {
                colliding = true;
                if (isenemy)
                {
                    base.Collision(true);
                }
            }
        }
        /// <summary>
        /// Launcher with a 45-frame cooldown that never acts as a projectile itself: its Init
        /// creates the bolts and flags the launcher for deletion in the same call.
        /// </summary>
        public class LightningB : PlayerShot
        {
            public override void SetShotDelay()
            {
                SetCooldown(45);
            }
            public override void Init()
            {
                // Ten bolts are built and initialised one by one; each takes its position and
                // heading from its own Init.
                for (int i = 0; i < 10; i++)
                {
                    LightningB2 temp = new LightningB2();
                    temp.Init();
                }
                lightningbased = true;
                delete = true;
            }
            public override void Collision(bool isenemy)
            {

            }
        }
        /// <summary>
        /// A zig-zag bolt that moves in an unrotated local frame, heading roughly along +X, and is
        /// rotated about startingpoint by movementangle only for drawing, hit tests and terrain
        /// checks.
        /// </summary>
        public class LightningB2 : PlayerShot
        {
            /// <summary>
            /// Length in frames of the first straight segment, 1 to 3; later segments get 5 to 9.
            /// </summary>
            private int anglechangetime = rand.Next(1, 4);
            private int direction;
            private float startingangle;
            /// <summary>
            /// Furthest that display may turn away from startingangle when a segment changes
            /// direction.
            /// </summary>
            private float maxangle;
            /// <summary>
            /// Current heading in radians within the local frame.
            /// </summary>
            private float display;
            /// <summary>
            /// Local Y at launch; straying more than width from it makes the bolt bounce back.
            /// </summary>
            private float startingy;
            private float newspeed;
            /// <summary>
            /// Pivot of the rotation from local to world coordinates.
            /// </summary>
            public Vector2 startingpoint;
            private Vector2 lastposition;
            /// <summary>
            /// Rotation of the whole local frame, fixed at Init.
            /// </summary>
            public float movementangle;
            public bool willExplode;
            public float speedmult = 1;
            /// <summary>
            /// Half-height of the band in local Y that the bolt stays within.
            /// </summary>
            public float width = 90;
            /// <summary>
            /// The segment being drawn: position stays at the segment start while position2 follows
            /// the bolt tip.
            /// </summary>
            private ParticleSp lightningeffect;
            public override void Init()
            {
                maxangle = MathHelper.ToRadians(30);
                originalshottypes = new int[] { 5 };
                base.Init();
                damage = 5;
                knockback = 1.5f;
                knockbackdirection.X = player.direction;
                graphic = new Rectangle(0, 0, 0, 0);
                // Segment speed of 15 to 25 and a starting heading of -30 to 30 degrees, since
                // Random.Next excludes its upper bound.
                newspeed = rand.Next(15, 26);
                display = MathHelper.ToRadians(rand.Next(-30, 31));
                startingangle = 0;
                // The angle left by base.Init becomes the frame rotation, and angle is reset so
                // the local heading starts at zero.
                movementangle = angle;
                angle = 0;
                direction = 1;
                // With display 0, newspeed 20 and speedmult 1 this gives (20, 0); direction is 1,
                // so the X term keeps its sign.
                speed = new Vector2((float)(Math.Cos(display) * newspeed) * direction, (float)(Math.Sin(display) * newspeed)) * speedmult;
                startingy = position.Y;
                lightningeffect = new ParticleSp(ParticleSpType.Lightning);
                lightningeffect.position = position;
                lightningeffect.position2 = position;
                lightningeffect.laserwidth = 10;
                // Both equal the spawn point, so the pivot starts where the bolt starts.
                lastposition = position;
                startingpoint = position;
            }
            public override void Update()
            {
                // Shifts the pivot by any change in local position since lastposition was stored
                // at the end of the previous Update.
                startingpoint += position - lastposition;
                // The current segment's end follows the bolt tip in world space.
                lightningeffect.position2 = RotateVectorAroundPoint(position, startingpoint, movementangle);
                new Particle(lightningeffect.position2, Vector2.Zero, 2, 2, 0, Color.White, Color.Yellow, 0, 5);
                anglechangetime--;
                // Leaving the band reverses the vertical heading (display 20 degrees becomes -20),
                // picks a new speed of 10 to 25, lets the old segment drift and fade, and starts a
                // 2-wide segment at the tip; the extra step here plus the normal one below moves
                // the bolt twice this frame.
                if (Math.Abs(position.Y - startingy) > width)
                {
                    // Must run before lightningeffect is replaced, because the particles aim at
                    // the old segment's start.
                    LightningParticle();
                    newspeed = rand.Next(10, 26);
                    display = -display;
                    lightningeffect.speed = AngleToVector(RandAngle()) / 2;
                    lightningeffect.speed2 = AngleToVector(RandAngle()) / 2;
                    lightningeffect.fade = true;
                    lightningeffect = new ParticleSp(ParticleSpType.Lightning);
                    lightningeffect.position = RotateVectorAroundPoint(position, startingpoint, movementangle);
                    lightningeffect.position2 = lightningeffect.position;
                    lightningeffect.laserwidth = 2;
                    speed = new Vector2((float)(Math.Cos(display) * newspeed) * direction, (float)(Math.Sin(display) * newspeed)) * speedmult;
                    position += speed;
                }
                else
                {
                    // When a segment expires it is released and a new one begins, turned by up to
                    // 20 degrees each way and clamped to 30 of startingangle; display 25 plus 15
                    // gives 40, clamped to 30.
                    if (anglechangetime < 0)
                    {
                        lightningeffect.speed = AngleToVector(RandAngle()) / 2;
                        lightningeffect.speed2 = AngleToVector(RandAngle()) / 2;
                        lightningeffect.fade = true;
                        lightningeffect = new ParticleSp(ParticleSpType.Lightning);
                        lightningeffect.position = RotateVectorAroundPoint(position, startingpoint, movementangle);
                        lightningeffect.position2 = lightningeffect.position;
                        lightningeffect.laserwidth = 2;

                        newspeed = rand.Next(10, 26);
                        display += MathHelper.ToRadians(rand.Next(-20, 21));
                        display = MathHelper.Clamp(display, startingangle - maxangle, startingangle + maxangle);
                        speed = new Vector2((float)(Math.Cos(display) * newspeed) * direction, (float)(Math.Sin(display) * newspeed)) * speedmult;
                        anglechangetime = rand.Next(5, 10);
                    }
                }
                // In plain water or rain, one frame in three on average sprays water particles at
                // the tip.
                if ((underwater && !waterIsLava) || IsWeather(WeatherEffect.Rain))
                {
                    if (rand.Next(0, 3) == 0)
                    {
                        LightningWaterParticle(RotateVectorAroundPoint(position, startingpoint, movementangle), 30, 4);
                    }
                }
                angle = display;
                if (direction == -1)
                {
                    angle = -angle + (float)Math.PI;
                }
                // Water or rain lifts damage by half only for this frame's hit tests (5 becomes 7
                // after truncation); it is restored below so the boost never compounds.
                int damageoriginal = damage;
                if ((underwater && !waterIsLava) || IsWeather(WeatherEffect.Rain))
                {
                    damage = (int)(damage * 1.5f);
                }
                // After the local step the shot swaps in its rotated world position and zero speed
                // for base.Update and the terrain check, then puts the local values back so the
                // zig-zag continues next frame.
                position += speed;
                Vector2 unrotatedposition = position;
                Vector2 unrotatedspeed = speed;
                position = RotateVectorAroundPoint(position, startingpoint, movementangle);
                speed = Vector2.Zero;
                collisioninfo.Add("electric:1");
                base.Update();
                if (TerrainCheckCamera(position))
                {
                    delete = true;
                }
                // The screen-relative position is taken from the rotated world position, minus the
                // camera offset.
                positionabsolute = position - new Vector2(camera, 0);
                position = unrotatedposition;
                speed = unrotatedspeed;
                damage = damageoriginal;
                lastposition = position;
            }
            /// <summary>
            /// Spawns two particles at the tip: one drifting toward the segment start so it arrives
            /// in 45 frames, the other drifting away at half that rate.
            /// </summary>
            private void LightningParticle()
            {
                Vector2 position = RotateVectorAroundPoint(this.position, startingpoint, movementangle);
                int time = 45;
                new Particle(position, (lightningeffect.position - position) / time, 2, 1, 0, Color.White, Color.Yellow, direction * 5, time);
                new Particle(position, (lightningeffect.position - position) / time / -2, 2, 1, 0, Color.White, Color.Yellow, direction * 5, time);
            }
            /// <summary>
            /// Only enemy hits are handled; a bolt with willExplode set also freezes, shakes the
            /// screen and adds explosion effects before base.Collision.
            /// </summary>
            public override void Collision(bool isenemy)
            {
                if (isenemy)
                {
                    if (willExplode)
                    {
                        FreezeForFrames(3);
                        ShakeScreen(5 * 6, 10);
                        BigExplosion(position, 10 * 1, 0.2f, 0.2f, Color.Yellow);
                        RocketExplode(70, 25, Color.Yellow);
                        Sound.Play("explode2", 1);
                        Sound.Play("lightning", 1, 1);
                    }

                    base.Collision(isenemy);
                }
            }
            /// <summary>
            /// Lets the segment being drawn fade out instead of ending abruptly.
            /// </summary>
            public override void Delete()
            {
                lightningeffect.fade = true;
            }
        }
        /// <summary>
        /// A tornado that moves along angle in two half-steps per frame, drawing a spinning ring of
        /// particles and a ParticleTornado on each step, and hitting enemies on both sides of its
        /// path.
        /// </summary>
        public class TornadoB : PlayerShot
        {
            private int smallspeed;
            private Particle distort;
            private int tornadocolor;
            /// <summary>
            /// Overwritten with 0 in Init, so the growth ramps always start from zero.
            /// </summary>
            private int tornadotimer = rand.Next(0, 5);
            /// <summary>
            /// Without an angle the tornado heads to -90 degrees, toward negative Y.
            /// </summary>
            public TornadoB(Vector2 spawnposition)
            {
                position = spawnposition;
                angle = MathHelper.ToRadians(-90);
            }
            public TornadoB(Vector2 spawnposition, float angle)
            {
                position = spawnposition;
                this.angle = angle;
            }
            /// <summary>
            /// type picks the colour scheme: 0 green, 1 purple, 2 orange, anything else white.
            /// </summary>
            public TornadoB(Vector2 spawnposition, float angle, int type)
            {
                position = spawnposition;
                this.angle = angle;
                tornadocolor = type;
            }
            /// <summary>
            /// Spawns at the player's hand, heading toward negative Y.
            /// </summary>
            public TornadoB()
            {
                position = player.handpos;
                angle = MathHelper.ToRadians(-90);
            }
            public override void SetShotDelay()
            {
                SetCooldown(60);
            }
            public override void Init()
            {
                originalshottypes = new int[] { 6 };
                shottype = 6;
                // The angle is saved around base.Init and restored, so whatever base.Init leaves
                // in angle is discarded.
                float angle = this.angle;
                base.Init();
                this.angle = angle;
                graphic = new Rectangle(0, 0, 0, 0);
                // Travel speed 15; at -90 degrees this gives roughly (0, -15).
                float speed = 15;
                damage = 30;
                this.speed = new Vector2((float)(Math.Cos(angle) * speed), (float)(Math.Sin(angle) * speed));
                TornadoShotEffect();
                // A stretched distortion particle that Update keeps pinned behind the tornado.
                distort = new Particle(position, Vector2.Zero, 1, 0, 0, new Color(0, 50, 0, 255), Color.Black, 0, 30, new Vector2(1, 0.3f), new Vector2(1, 0.3f), angle, 1);
                distort.wrap = false;
                tornadotimer = 0;
            }
            public override void Update()
            {
                // Wind doubles the particle ellipse height, the tornado extent and the spacing of
                // the hit circles, adds extra hit circles, and switches the colour to white for
                // good because tornadocolor is never set back.
                float windmodifier = 1;
                if (IsWeather(WeatherEffect.Wind))
                {
                    windmodifier = 2;
                    tornadocolor = 3;
                }
                tornadotimer++;
                // Two sub-steps per frame, each moving half of speed and taking one from timer, so
                // the lifetime runs down by two per frame and particles fill in along the path.
                for (int repeats = 0; repeats < 2; repeats++)
                {
                    Color color2;
                    if (tornadocolor == 0)
                    {
                        color2 = Color.Green;
                    }
                    else if (tornadocolor == 1)
                    {
                        color2 = Color.Purple;
                    }
                    else if (tornadocolor == 2)
                    {
                        color2 = Color.Orange;
                    }
                    else
                    {
                        color2 = Color.White;
                    }
                    for (int i = 0; i < 4; i++)
                    {
                        // +1 or -1 by shotid parity, which sets the spin direction: shotid 3 gives
                        // 1, shotid 4 gives -1.
                        int swap = ((shotid % 2) * 2) - 1;
                        // Four points 90 degrees apart on an ellipse 20 wide and 80 tall (160 in
                        // wind), growing to full size over the first 10 ticks; the odd points sit
                        // at 0.8 of the radius.
                        Vector2 tempvector = AngleToVector(swap * timer / 8f + shotid + i * (float)Math.PI / 2) * new Vector2(20, 80 * windmodifier) * MathHelper.Clamp(tornadotimer / 10f, 0, 1);
                        if (i % 2 == 1)
                        {
                            tempvector *= 0.8f;
                        }
                        tempvector = RotateVectorAroundPoint(tempvector, Vector2.Zero, angle);
                        Particle temp = new Particle(position + tempvector, Vector2.Zero, 2, (i % 2 == 0) ? 1.5f : 0.8f, 0, Color.White, color2, RandUnit() * 10, (i % 2 == 0) ? rand.Next(35, 45) : rand.Next(15, 20));
                        temp.draw = true;
                    }
                    ParticleTornado tempParticleTornado;
                    // The tornado's reach ramps up over 5 ticks, is doubled by wind, and is
                    // doubled again below.
                    float tempExtendMult = MathHelper.Clamp(tornadotimer / 5f, 0, 1) * windmodifier;
                    if (tornadocolor == 0)
                    {
                        tempParticleTornado = new ParticleTornado(position, angle, 40, tempExtendMult, new Color((byte)rand.Next(50, 255), 255, (byte)rand.Next(50, 255), 200));
                    }
                    else if (tornadocolor == 1)
                    {
                        tempParticleTornado = new ParticleTornado(position, angle, 40, tempExtendMult, new Color(255, (byte)rand.Next(50, 255), 255));
                    }
                    else if (tornadocolor == 2)
                    {
                        tempParticleTornado = new ParticleTornado(position, angle, 40, tempExtendMult, new Color(255, (byte)rand.Next(128, 255), (byte)rand.Next(50, 128)));
                    }
                    else
                    {
                        tempParticleTornado = new ParticleTornado(position, angle, 40, tempExtendMult, Color.White);
                    }
                    tempParticleTornado.extendmult *= 2;
                    timer--;
                    position += speed / 2;
                }
                // Hit circles of radius 20 sit either side of the path: the inner pair at 17.5
                // times windmodifier with full damage, the outer pair at 52.5 with half (30
                // becomes 15). Knockback points back toward the path.
                for (int i = 0; i < 2; i++)
                {
                    for (int j = -1; j <= 1; j += 2)
                    {
                        Vector2 tempangle = AngleToVector(angle + (float)Math.PI / 2);
                        collisioninfo.Add("wind:1");
                        CollisionRadiusEnemy(position + tempangle * (i + 0.5f) * j * 35f * windmodifier, 20, (int)(damage * (1 - i / 2f)), shotid, originalshottypes, false, 1, -tempangle * Math.Sign(j));
                        // In wind the extra pair sits at offset 0 for i = 0 (on the path) and at
                        // 70 for i = 1.
                        if (windmodifier > 1)
                        {
                            collisioninfo.Add("wind:1");
                            CollisionRadiusEnemy(position + tempangle * (i + 0) * j * 35f * windmodifier, 20, (int)(damage * (1 - i / 2f)), shotid, originalshottypes, false, 1, -tempangle * Math.Sign(j));
                        }
                    }
                }
                // The tornado ends when its timer runs out, when it leaves the screen, or when it
                // passes Y -50 with no vertical looping.
                if (timer <= 0)
                {
                    delete = true;
                }
                if (!OnScreen(position))
                {
                    delete = true;
                }
                if (position.Y < -50 && !loopvertically)
                {
                    delete = true;
                }
                // The distortion sits 128 units behind the tornado, moves with it, and is held on
                // its first frame.
                if (distort != null)
                {
                    distort.position = position - AngleToVector(angle) * 64 * 2;
                    distort.speed = speed;
                    distort.scale1 = 8f;
                    distort.currentframe = 0;
                }
                UnderwaterCheck(true);
            }
            public override void Collision(bool isenemy)
            {

            }
        }
        /// <summary>
        /// A short-lived shot whose speed and scale both shrink from full to zero over decelframes
        /// frames; it ends on its first enemy hit or when it stops.
        /// </summary>
        public class TornadoBSmall : PlayerShot
        {
            private Vector2 acceleration;
            private float decelframes;
            private int explodetimer = 4;
            private int graphictimer;
            public int tornadocolor;
            public override void Init()
            {
                originalshottypes = new int[] { 6 };
                base.Init();
                damage = 4;
                acceleration.X = 1;
                acceleration.Y = 1;
                // 10 to 24 frames; acceleration falls by 1/decelframes each frame, so with 20 it
                // drops 0.05 a frame and reaches zero after about 20 frames.
                decelframes = (float)rand.Next(10, 25);
                graphic = new Rectangle(0, 0, 0, 0);
                // Colour channels are randomised by tornadocolor; every type other than 0 and 1
                // gets the green-with-fixed-blue mix.
                if (tornadocolor == 0)
                {
                    color.R = (byte)rand.Next(50, 255);
                    color.B = (byte)rand.Next(50, 255);
                }
                else if (tornadocolor == 1)
                {
                    color.G = (byte)rand.Next(50, 255);
                }
                else
                {
                    color.G = (byte)rand.Next(50, 255);
                    color.B = (byte)50;
                }
            }
            public override void Update()
            {
                graphic = new Rectangle(128, ((graphictimer / 3) % 4) * 32, 32, 32);
                graphic2 = new Rectangle(128, ((graphictimer / 3) % 4) * 32, 32, 32);
                graphictimer++;
                acceleration.X -= (float)(1 / decelframes);
                acceleration.Y -= (float)(1 / decelframes);
                bluractive = true;
                // A hit goes to CollisionEnemy; otherwise, once acceleration reaches zero,
                // Collision(false) marks the shot deleted.
                if (CollisionRadiusEnemy(position, radius, damage, shotid, originalshottypes, piercedefense, knockback, knockbackdirection) != 0)
                {
                    CollisionEnemy();
                }
                else
                {
                    if (acceleration.X <= 0)
                    {
                        Collision(false);
                    }
                }
                // Speed is scaled per component by acceleration, so the shot slows as it shrinks.
                position += speed * acceleration;
                scale = Vector2.One * acceleration.X;
                scale2 = Vector2.One * acceleration.X;
                explodetimer--;
            }
            public override void Collision(bool isenemy)
            {
                delete = true;
            }
        }
        /// <summary>
        /// A remote grenade that flies under gravity, stops against terrain, and explodes after 200
        /// frames or when detonate is set, spawning twenty RemoteBSmall shards.
        /// </summary>
        public class RemoteB : PlayerShot
        {
            /// <summary>
            /// Set by terrain contact in Collision and consumed on the next Update.
            /// </summary>
            private bool colliding;
            private RemoteBSmall temp;
            private int direction;
            /// <summary>
            /// Marks the frame after a contact, when the grenade's speed is zeroed.
            /// </summary>
            private bool collidinglastframe;
            private int grenadetimer;
            public override void SetShotDelay()
            {
                SetCooldown(30);
            }
            public override void Init()
            {
                PlayRemoteThrowSound(1f);
                // base.Init runs with an empty type array; the type 7 array is set only
                // afterwards.
                originalshottypes = new int[0];
                base.Init();
                originalshottypes = new int[] { 7 };
                graphic = new Rectangle(5 * 32, 0, 32, 32);
                graphic2 = new Rectangle(5 * 32, 1 * 32, 32, 32);
                bluractive = true;
                float tempspeed = 64 / 8f;
                direction = player.direction;
                // Base speed 8 along angle with an extra 2 toward negative Y; angle 0 gives (8,
                // -2).
                speed = new Vector2((float)(Math.Cos(angle) * tempspeed), (float)(Math.Sin(angle) * tempspeed - 2));
                SetSpeedRelativeToPlayer(player);
                // The countdown starts negative, and timer caps the grenade's life at 400 frames.
                framesuntildetonation = -1;
                isRemote = true;
                timer = 400;
            }
            public override void Update()
            {
                grenadetimer++;
                if (shottypemod == 1)
                {
                    graphic = new Rectangle(5 * 32, 2 * 64 + (grenadetimer / 8 % 4) * 32, 32, 32);
                    graphic2 = graphic;
                }
                // Particle intensity falls from 1 at launch to 0 at frame 200.
                RemoteParticles(colliding, 1 - grenadetimer / 200f, new Color(255, (byte)rand.Next(100, 255), 100));

                // A contact frame backs the grenade out by one step, the next frame stops it, and
                // any other frame adds 0.2 gravity, so a stopped grenade starts falling again
                // unless it touches terrain once more.
                if (colliding)
                {
                    position -= speed;
                    collidinglastframe = true;
                    colliding = false;
                }
                else if (collidinglastframe)
                {
                    speed = Vector2.Zero;
                    collidinglastframe = false;
                }
                else
                {
                    speed.Y += 0.2f;
                }
                // At frame 201 detonate is forced with a count of 0; the decrement below makes it
                // -1 in the same frame, so the explosion happens at once.
                if (grenadetimer > 200)
                {
                    detonate = true;
                    framesuntildetonation = 0;
                }
                // The countdown only ticks after frame 20; a negative count with detonate set
                // explodes straight away either way.
                if (grenadetimer > 20 && detonate)
                {
                    framesuntildetonation--;
                }
                if (framesuntildetonation < 0 && detonate)
                {
                    ShakeScreen(10, 8);
                    CheckIfExplosionCreatesLavaPillar(position);
                    // Backs off two steps before cutting the terrain and spawning effects.
                    position -= speed * 2;
                    DestroyTerrainCircle(position, 20, 5, 2);
                    new Particle(position, Vector2.Zero, 1, 1f, 6, new Color(40, 40, 80), Color.Black, (float)rand.Next(-20, 21) / 10f, brickheight, 1);
                    new Particle(position, Vector2.Zero, 3, 1f, 6, new Color(brickheight, brickheight, 130), Color.Black, (float)rand.Next(-20, 21) / 10f, brickheight, 1);
                    // Sunny weather adds a radius hit under shotid + 1 and a sun explosion.
                    if (IsWeather(WeatherEffect.Sunny))
                    {
                        CollisionRadiusEnemy(position, ExplosionSize(position, 70), 8, shotid + 1, originalshottypes, false, knockback, knockbackdirection);
                        SunExplosion(position, 80);
                    }
                    // Twenty shards go out every 18 degrees with damage 16; their speed factor
                    // comes from a triangle wave of a random phase that advances by pi/10 per
                    // shard, and each shard takes the grenade's shotid after its Init.
                    float angle = RandAngle();
                    for (int i = 0; i < 20; i++)
                    {
                        temp = new RemoteBSmall(false, position, MathHelper.ToRadians(i * 18), 16, TriangleWaveSin(angle * 5) * 1.2f + 1);
                        temp.Init();
                        temp.shotid = shotid;
                        angle += (float)Math.PI / 10;
                    }
                    for (int i = 0; i < 6; i++)
                    {
                        Vector2 scale = new Vector2((float)rand.NextDouble(), 1);
                        float angle2 = MathHelper.ToRadians(rand.Next(0, 360));
                        new Particle(position, Vector2.Zero, 3, 0, (float)rand.NextDouble() * 4 + 4, new Color(255, (byte)rand.Next(100, 255), 100), Color.Black, 0, rand.Next(10, 30), scale, scale, angle2);
                    }
                    delete = true;
                }
                // Mode 0 spins 0.2 radians per frame in the throw direction; mode 1 faces its
                // velocity except on a contact frame.
                if (shottypemod == 0)
                {
                    angle += 0.2f * direction;
                }
                else
                {
                    if (!colliding)
                    {
                        angle = AngleTo(Vector2.Zero, speed);
                    }
                }
                timer--;
                position += speed;
                // Mode 1 leaves a trail behind it, and the trail stays still on the frame the
                // grenade stops.
                if (shottypemod == 1)
                {
                    float tangangle1 = MathHelper.ToRadians(rand.Next(-20, 21));
                    float tangangle2 = MathHelper.ToRadians(rand.Next(-20, 21));
                    Color tempcolor1 = Color.LightGreen;
                    Color tempcolor2 = Color.Green;
                    tempcolor1 = Color.Pink;
                    tempcolor2 = Color.Red;
                    Vector2 tspeed = speed;
                    if (collidinglastframe)
                    {
                        tspeed = Vector2.Zero;
                    }
                    Particle temp2 = new Particle(position + AngleToVector(angle + tangangle1) * -16, AngleToVector(angle + tangangle2 + (float)Math.PI) * (float)rand.NextDouble() * 3 + tspeed / 2, 1, (float)rand.NextDouble() * 0.2f + 0.2f, 0, tempcolor1, tempcolor2, 0, 12, 3);
                }
                UnderwaterCheck(true);
                // The position is wrapped after the move.
                position = Loop(position);
                if (timer <= 0)
                {
                    delete = true;
                }
            }
            /// <summary>
            /// Only terrain contact stops the grenade; enemy contact is ignored.
            /// </summary>
            public override void Collision(bool isenemy)
            {
                if (!isenemy)
                {
                    colliding = true;
                }
            }
        }
        /// <summary>
        /// An explosion shard whose acceltimer falls from 1 to -1 by 1/15 a frame: it moves and
        /// hits while the timer is non-negative (about 15 frames), then stays still and shrinks
        /// until it is deleted after about 31 frames.
        /// </summary>
        public class RemoteBSmall : PlayerShot
        {
            private float acceltimer = 1;
            private int particletimer;
            /// <summary>
            /// Random spin direction, -1 or 1.
            /// </summary>
            private int direction = rand.Next(0, 2) * 2 - 1;
            /// <summary>
            /// Combined shards emit trail particles every 5 frames instead of every 3.
            /// </summary>
            private bool combinedshot;
            public RemoteBSmall(bool type, Vector2 spawnposition, float spawnangle, int newdamage, float Speed)
            {
                combinedshot = type;
                position = spawnposition;
                angle = spawnangle;
                damage = newdamage;
                basespeed = Speed;
            }
            public override void Init()
            {
                originalshottypes = new int[] { 7 };
                // Position and angle are saved around base.Init and restored, and the
                // screen-relative position is rebuilt from them for this frame and the last.
                Vector2 position = this.position;
                float angle = this.angle;
                base.Init();
                this.position = position;
                positionabsolute = position - new Vector2(camera, 0);
                positionabsolutelastframe = positionabsolute;
                this.angle = angle;
                knockback = 2f;
                graphic = new Rectangle(5 * 32, 2 * 32, 32, 32);
                graphic2 = new Rectangle(5 * 32, 2 * 32, 32, 32);
                bluractive = true;
                // Launch velocity is the heading times basespeed + 3; a basespeed of 2.2 gives a
                // length of 5.2 before the multipliers in Update.
                speed2 = AngleToVector(angle) * (basespeed + 3);
                radius = 20;
            }
            private Vector2 speed2;
            private float basespeed;
            public override void Update()
            {
                particletimer++;
                scale = Vector2.One * MathHelper.Clamp(acceltimer + 1, 0, 1);
                scale2 = scale;
                float size = (float)rand.Next(50, 150) / 100;
                size *= scale.X;
                if (!combinedshot && particletimer % 3 == 0 || combinedshot && particletimer % 5 == 0)
                {
                    new Particle(position, speed2 * -0.5f, 2, size, size, new Color(255, (byte)rand.Next(100, 255), 100), Color.Black, 0, 10);
                }
                angle += direction / 4f;
                // Speed falls linearly to zero as acceltimer drops to 0, and is scaled by 3 and by
                // the explosion size factor at the current position.
                speed = speed2 * MathHelper.Clamp(acceltimer, 0, 1) * 3 * ExplosionSizeMult(position, true);
                position += speed;
                position = Loop(position);
                if (acceltimer >= 0 && CollisionRadiusEnemy(position, radius, damage, shotid, originalshottypes, piercedefense, knockback, knockbackdirection) != 0)
                {
                    CollisionEnemy();
                }
                // A streak every fourth frame, offset by the spin direction so shards do not all
                // streak on the same frame.
                if ((particletimer + direction) % 4 == 0)
                {
                    // Streak length grows with speed: a speed of 10 gives a factor of 2.
                    float tempsizemult = Distance(Vector2.Zero, speed) / 10 * 2;
                    Particle temp = new Particle(position - speed / 2, -speed, 4, 1, 1, Color.White, new Color(255, (byte)rand.Next(100, 255), 100), (float)rand.NextDouble() * 4 - 2, 10, new Vector2(size, 0.5f), new Vector2(tempsizemult, 0), AngleTo(Vector2.Zero, speed), 3);
                }
                acceltimer -= 1f/15;
                if (acceltimer < -1)
                {
                    delete = true;
                }
            }
        }
        /// <summary>
        /// A bouncing ball with a 15-frame cooldown, pulled down in air and up in water, capped at
        /// speed 7, and bounced off terrain; after its timer passes zero any bounce deletes it.
        /// </summary>
        public class BounceB : PlayerShot
        {
            public override void SetShotDelay()
            {
                SetCooldown(15);
            }
            private int sparkletimer = rand.Next(0, 5);
            public override void Init()
            {
                originalshottypes = new int[] { 8 };
                base.Init();
                damage = 13;
                graphic = new Rectangle(7 * 32, 0, 32, 32);
                graphic2 = new Rectangle(7 * 32, 1 * 32, 32, 32);
                scale2 = Vector2.One * 0.5f;
                // 64 / 8 * 6 / 8 = 6; a shot fired underwater gets 2 added to Y, otherwise 3 is
                // taken off.
                float tempspeed = 64f / 8 * 6 / 8;
                if (IsUnderWater(position))
                {
                    speed = new Vector2((float)(Math.Cos(angle) * tempspeed), (float)(Math.Sin(angle) * tempspeed + 2));
                }
                else
                {
                    speed = new Vector2((float)(Math.Cos(angle) * tempspeed), (float)(Math.Sin(angle) * tempspeed - 3));
                }
                SetSpeedRelativeToPlayer(player);
                BounceShotEffect();
                bluractive = true;
                timer /= 2;
                bounceonwater = true;
            }
            public override void Update()
            {
                if (underwater)
                {
                    speed.Y -= 0.1f;
                }
                else
                {
                    speed.Y += 0.15f;
                }
                // Speed is capped at 7 keeping its direction: (6, 8) has length 10 and becomes
                // (4.2, 5.6).
                if ((float)Math.Sqrt(speed.X * speed.X + speed.Y * speed.Y) > 7f)
                {
                    angle = (float)Math.Atan2(speed.Y, speed.X);
                    speed = new Vector2((float)Math.Cos(angle) * 7f, (float)Math.Sin(angle) * 7f);
                }
                // Two half-steps with the tests in between, so hits are checked at the midpoint;
                // terrain is only tested when no enemy was hit.
                position += speed / 2;
                if (CollisionRadiusEnemy(position, radius, damage, shotid, originalshottypes, piercedefense, knockback, knockbackdirection) != 0)
                {
                    CollisionEnemy();
                }
                else if (TerrainCheckCamera(position))
                {
                    Collision(false);
                }
                position += speed / 2;
                position = Loop(position);
                // Spins in step with horizontal speed.
                angle += speed.X * 0.1f;
                // Sparkles every other frame, sized 0.2 plus or minus 0.1 by a sine wave; mode 1
                // makes about half of them green.
                if (sparkletimer % 2 == 0)
                {
                    float size = 0.2f + (float)Math.Sin(sparkletimer / 4f) * 0.1f;
                    if (shottypemod == 1 && rand.Next(0, 2) == 0)
                    {
                        Particle temp = new Particle(position, Vector2.Zero, 6, size, 0, Color.White, new Color(0f, 1f, 0f), rand.Next(-10, 11), 30);
                    }
                    else
                    {
                        Particle temp = new Particle(position, Vector2.Zero, 6, size, 0, Color.White, Color.Aqua, rand.Next(-10, 11), 30);
                    }
                }
                UnderwaterCheck(true);
                sparkletimer++;
                timer--;
                // Deleted once timer falls 180 below zero, even with no further bounces.
                if (timer < -3 * 60)
                {
                    delete = true;
                }
            }
            /// <summary>
            /// Every contact bounces; once timer is negative the ball is also marked for deletion.
            /// </summary>
            public override void Collision(bool isenemy)
            {
                if (timer < 0)
                {
                    delete = true;
                }
                Bounce(1, true);
            }
            /// <summary>
            /// Only mode 1 draws anything here: an additive glow that pulses between 19 and 31,
            /// shrunk to three quarters for 3 of every 6 ticks.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D shotgraphics, Matrix cameraMatrix, Effect effect3d)
            {
                if (shottypemod != 1)
                {
                    return;
                }
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameraMatrix);
                float scale = 25 + (float)Math.Sin(timer / 5f) * 6;
                if (timer % 6 < 3)
                {
                    scale *= 0.75f;
                }
                for (int i = -1; i <= 1; i++)
                {
                    // Mission mode draws only the centre copy, without wrap copies.
                    if (gamemode.Equals(GameMode.Mission) && i != 0)
                    {
                        continue;
                    }
                    // The copy one playwidth to the left is drawn only when the glow reaches the
                    // right edge, and the copy to the right only when it reaches the left edge.
                    if (i == -1 && position.X + scale < playwidth)
                    {
                        continue;
                    }
                    if (i == 1 && position.X - scale > 0)
                    {
                        continue;
                    }
                    float temp = (float)Math.Sin(timer / 2f) * 0.5f + 0.5f;
                    // Draws the 126-pixel square from the sheet centred on the ball, scaled by
                    // scale/64 (about 49 pixels at 25), with a green-white flicker and alpha
                    // ramping in over the first 10 ticks of timer.
                    spriteBatch.Draw(shotgraphics, position + new Vector2(i * playwidth, 0), new Rectangle(1 + 128 * 3, 1, 126, 126), new Color(temp, 1, temp, 0.3f * (float)Math.Min(timer / 10f, 1)), 0, Vector2.One * 126 / 2, Vector2.One * scale / 64f, SpriteEffects.None, 0);
                }
                spriteBatch.End();
            }
        }
        public partial class PlasmaB : PlayerShot
        {
            /// <summary>
            /// Plasma shot with a 20-frame cooldown.
            /// </summary>
            public override void SetShotDelay()
            {
                SetCooldown(20);
            }
            private ParticleSp trail;
        }
    }
}
