/*
 * Three nested game classes are defined here: a drawn suction effect for the Hoagall, a falling
 * fire shot, and the UWK enemy together with the bullets it fires. The suction effect draws itself
 * with no per-object state beyond its fields; it picks a position along an arc from start to end,
 * then draws ring, border and core layers. HoagallVolcano arcs under gravity, slows when it first
 * enters terrain, and drags a fire particle and flame trail along with it. Uwk runs a mode state
 * machine: mode 0 drifts, mode 2 dives, and mode 3 is embedded and shooting UwkShot volleys. While
 * in mode 3 it raises shared terrainnochanges counters, and ClearLockedGround must lower them
 * again when it leaves that mode or is deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        // Suction effect shot of the Hoagall.
        public partial class HoagallSuckEffect : EnemyShot
        {
            // Custom drawing behavior.
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameraMatrix)
            {
                // Start spinning animation.
            float dist = Distance(startpos, endpos);
			// The base point moves linearly from startpos to endpos as percent goes from 0 to 1,
			// and it is carried along by the followed object's position.
			Vector2 effectpos = Vector2.Lerp(startpos, endpos, percent) + follow.position;
            // The sideways push is sin(percent·π)·dist/4, so the effect bows out along a curve
            // that is widest at the halfway point. For example, with dist 200 at percent 0.5 the
            // offset is 50 in the angleoffset direction, and at both ends it is 0.
            effectpos += AngleToVector(angleoffset) * (float)Math.Sin(percent * Math.PI) * dist / 4;
            // particleadd stays at 15 up to percent 0.5 and then falls linearly to 0. For example,
            // percent 0.75 gives 2 − 1.5 = 0.5, so particleadd is 7.5. This value scales every
            // layer drawn below.
            float particleadd = 15 * MathHelper.Clamp(2 - percent * 2, 0, 1);
            // End spinning animation.

                // Draw 3 times, one for each horizontal direction that it could be in.
                for (int j = -1; j <= 1; j++)
                {
                    // Each pass takes the wrapped position and shifts it by −1, 0 or +1 play
                    // widths, so an effect that crosses the horizontal wrap seam is drawn on both
                    // sides.
                    Vector2 looppos = Loop(effectpos);
                    looppos.X += playwidth * j;
                    // Copies more than 80 units outside the zoomed screen width are skipped.
                    if (looppos.X + 80 < 0 || looppos.X - 80 > screenwidth / camerazoom)
                    {
                        continue;
                    }
                    // Setup variables.
                    int copycount = 1;
                    // Seeding with shotid makes the scatter sequence the same every frame and on
                    // every wrap copy of the same shot, so exploding fragments keep steady offsets
                    // instead of jittering.
                    Random scatterrandom = new Random(shotid);
                    if (exploding)
                    {
                        // Exploding draws five fragments. A shot that is not exploding draws a
                        // single copy.
                        copycount = 5;
                    }
                    // Draw multiple times if it's exploding.
                    for (int i = 0; i < copycount; i++)
                    {
                        float alpha = 1;
                        float copyangle = angle;
                        if (exploding)
                        {
                            // Offsets accumulate across the copycount iterations because looppos
                            // is not reset inside this loop, so later copies scatter further.
                            looppos += AngleToVector((float)scatterrandom.NextDouble() * (float)Math.PI * 2) * (float)scatterrandom.NextDouble() * 4 * particleadd * explodepercent;
                            // Fragments fade out as explodepercent goes to 1, and their random
                            // tilt shrinks by the same factor on the next line.
                            alpha = 1 - explodepercent;
                            copyangle += ((float)scatterrandom.NextDouble() * 2 - 1) * (1 - explodepercent);
                        }
                        Color lineColor;
                        // colorindex mixes the background's two circuit colors. While
                        // terrainfadepercent is below 1, the mix is darkened toward black in the
                        // same proportion.
                        Color circuitblend = Color.Lerp(bg.circuitcolor, bg.circuitcolor2, colorindex);
                        if (terrainfadepercent < 1)
                        {
                            circuitblend = Color.Lerp(Color.Black, circuitblend, terrainfadepercent);
                        }
                        // The ring color is the RGB inverse of the circuit color. For example, a
                        // blend of (255, 0, 0) gives rings of (0, 1, 1), which is cyan.
                        lineColor = new Color(1 - circuitblend.R / 255f, 1 - circuitblend.G / 255f, 1 - circuitblend.B / 255f);
                        // Draw background.
                        device.Textures[1] = whitepixel;
                        // Texture slots 1 and 2 are set before any batch begins, for use by the
                        // circuitEffect shader in the border pass.
                        device.Textures[2] = groundtexture[bg.groundtexnum];
                        // shotnum offsets the border animation phase, so shots drawn at the same
                        // time do not animate in lockstep.
                        circuitEffect.Parameters["borderanim"].SetValue(shotnum * .846f + timer / 10f);
                        if (bg.backgroundType == BackgroundType.Shadow)
                        {
                            // Shadow backgrounds force the shader's second color to black instead
                            // of the circuit blend.
                            circuitEffect.Parameters["color2"].SetValue(new Vector3(0));

                        }
                        else
                        {
                            circuitEffect.Parameters["color2"].SetValue(circuitblend.ToVector3());
                        }
                        // Each layer gets its own Begin/End pair because the three layers need
                        // different blend modes or the custom effect.
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameraMatrix);
                        if (!exploding)
                        {
                            // Rings spaced 0.2 apart scroll with timer. Larger ringsize draws a
                            // bigger ring that is more transparent.
                            for (float ringsize = ((300 - timer) / 50f) % .2f; ringsize <= 1; ringsize += 0.2f)
                            {
                                // Rings sit 0.2 apart, and their sizes scroll as timer changes.
                                // For example, timer 295 gives a start of 5/50 = 0.1, so rings of
                                // size 0.1, 0.3, 0.5, 0.7 and 0.9 are drawn. The ring of size 0.9
                                // has opacity 0.1 and scale 15·0.9·2/22 ≈ 1.23 when particleadd is
                                // 15.
                                spriteBatch.Draw(shottexture, looppos, new Rectangle(256 + graphicindex * 64, 128, 64, 64), new Color(lineColor, 1 - ringsize), copyangle, new Vector2(32), particleadd * ringsize * 2 * alpha / 22, SpriteEffects.None, 0);
                            }
                        }
                        // The batch is ended even when no rings were drawn, which is the exploding
                        // case.
                        spriteBatch.End();
                        // Draw borders.
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameraMatrix);
                        // The border sprite is drawn inside pass 0 of circuitEffect. The effect's
                        // Begin and End must wrap the Draw call in that order.
                        circuitEffect.Begin();
                        circuitEffect.CurrentTechnique.Passes[0].Begin();
                        // Border and core use the same 64×64 source cell and the same scale
                        // (particleadd·alpha/22, about 0.68 at full size), so they line up
                        // exactly.
                        spriteBatch.Draw(shottexture, looppos, new Rectangle(384 + graphicindex * 64, 512, 64, 64), Color.White, copyangle, new Vector2(32), particleadd * alpha / 22, SpriteEffects.None, 0);
                        circuitEffect.CurrentTechnique.Passes[0].End();
                        circuitEffect.End();
                        spriteBatch.End();
                        // Draw core.
                        spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameraMatrix);
                        // The core is drawn additively, with opacity sin(timer/2 + shotid·10)·0.5
                        // + 0.5, which stays between 0 and 1. The shotid term gives each shot its
                        // own pulse phase.
                        spriteBatch.Draw(shottexture, looppos,
                                new Rectangle(384 + graphicindex * 64, 512, 64, 64),
                                new Color(circuitblend, (float)Math.Sin(timer / 2.0f + shotid * 10) * .5f + .5f), copyangle, new Vector2(32), particleadd * alpha / 22, SpriteEffects.None, 0);
                        spriteBatch.End();
                    }
                }
            }
        }

        // A falling fire shot.
        public class HoagallVolcano : EnemyShot
        {
            /// <summary>
            /// inguard is true from the first frame of a terrain or vine contact until the shot is
            /// clear again. It keeps the slowdown from repeating while the shot stays inside.
            /// </summary>
            public bool inground = false;
            /// <summary>
            /// The visible flame that follows the shot. Delete marks it for removal as well.
            /// </summary>
            public ParticleSp fire;

            /// <summary>
            /// Added to speed.Y every frame. A negative value makes the shot fall upward and turns
            /// on the top-edge deletion check.
            /// </summary>
            public float gravity = .1f;

            // For initializing moving shots.
            public HoagallVolcano(Vector2 newposition, Enemy Owner)
            {
                // Owner must be set before Init, because Init reads owner to color the flame.
                owner = Owner;
                position = newposition;
                Init();
            }

            public override void Init()
            {
                // The angle is −90° plus a random whole number from −6 to 6 degrees. The speed is
                // 2 to just under 4, because NextDouble() + 1 lies in [1, 2) and is then doubled.
                reflectdamage = 5;
                collisionradius = 10;
                float angle = MathHelper.ToRadians(-90 + Main.rand.Next(-6, 7));
		        speed = AngleToVector(angle) * ((float)Main.rand.NextDouble() + 1 )* 2;
		        fire = new ParticleSp(ParticleSpType.Fire);
		        fire.angle = 0;
		        // Shots with no owner keep the flame's default color.
		        if (owner != null)
                {
		            fire.SetFireColor(owner.FireColor());
		        }
		        base.Init();   
            }
            public override void Update()
            {
                // Gravity is applied before the cap, so the shot can accelerate up to the limit
                // but never past it.
                speed.Y += gravity;
                // Squared length above 36 means a speed above 6, so the vector is rescaled to
                // exactly 6. For example, (0, 6.1) becomes (0, 6).
                if (DistanceSq(Vector2.Zero, speed) > 36)
                {
                    speed.Normalize();
                    speed *= 6;
                }
                // Burning vines count as contact just like terrain does.
                if (TerrainCheckCamera(position) || BurnVines(position, 5))
                {
                    if (Main.rand.Next(0, 40) != 0 && !inground)
                    {
                        int oldsign = Math.Sign(speed.Y);
                        int newsign = Math.Sign(gravity);
                    }
                    // Only the first frame of contact stops vertical motion and halves horizontal
                    // speed. While the shot stays inside, gravity builds speed.Y back up again.
                    if (!inground)
                    {
                        speed.Y = 0;
                        speed.X /= 2;
                        inground = true;
                    }
                }
                else
                {
                    // Leaving terrain rearms the slowdown for the next contact.
                    inground = false;
                }
                base.Update();
                // Horizontal wrapping is applied after the base update.
                position = Loop(position);
                // && binds tighter than ||, so the bottom limit is the play area in non-looping
                // levels and the camera's lower edge in looping ones. Both limits include a
                // 64-unit margin.
                if (!loopvertically && position.Y > playheight + 64 || loopvertically && position.Y > cameray + screenheight + 64)
                {
                    delete = true;
                }
                // The top edge is only checked when gravity is reversed.
                if (position.Y < -64 && gravity < 0)
                {
                    delete = true;
                }
                // Falling into ordinary water removes the shot and leaves a platform. Lava water
                // lets the shot continue.
                if (IsUnderWater(position) && speed.Y > 0 && !waterIsLava)
                {
                    delete = true;
                    CreatePlatformOnWater(4, 1, 20);
                }
                // Shots under player control hit enemies. Other shots hit the player unless the
                // player is immune to projectiles.
                if (!isPlayerControlled)
                {
                    if (!player.projectileimmune)
                    {
                        CollisionRadiusPlayer(position, 7, 15, owner);
                    }
                }
                else
                {
                    CollisionRadiusEnemy(position, 7, 15, shotid, shottypes);
                }
                // A trail flame is made on every third frame of the fire particle's animation,
                // copying its position, angle, scale and graphic row.
                if (fire.frame % 3 == 0)
                {
                    ParticleSp trailflame = new ParticleSp(ParticleSpType.Fire);
                    trailflame.position = fire.position;
                    trailflame.speed = AngleToVector(RandAngle());
                    trailflame.angle = fire.angle;
                    trailflame.scale = fire.scale;
                    trailflame.deletetime = 8;
                    // Over its 8-frame life the trail's X scale shrinks by scale.X/8 per frame,
                    // reaching zero as it is deleted.
                    trailflame.scaleadd.X = -trailflame.scale.X / trailflame.deletetime;
                    trailflame.graphics.Y = fire.graphics.Y;
                }
                // The flame is moved to the shot after the trail copies the old flame position, so
                // trails lag one frame behind.
                fire.position = position;
                // Faster vertical motion stretches the flame, up to double height. For example,
                // speed.Y of 6 gives a scale of (1, 1.6).
                float firescale = Math.Abs(speed.Y) / 10;
                if (firescale > 1)
                {
                    firescale = 1;
                }
                fire.scale = new Vector2(1, 1 + firescale);
		
            }
            
            // Delete flame trails.
            public override void Delete()
            {
                // The flame is a separate particle, so it has to be flagged here or it would stay
                // on screen after the shot is gone.
                fire.delete = true;
                base.Delete();
            }

            /// <summary>
            /// Draws nothing itself. The shot is seen only through its fire particle and trails.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
            }
            
            // Makes a whole different type of fire.
            public override void Reflect(int[] newshottype, Vector2 reflectpoint)
            {
                // A reflected shot swaps the flame to purple, or to blue when the owner's fire is
                // already purple, so reflected shots look different from incoming ones.
                if (owner.FireColor() == ParticleSp.FireColor.Purple)
                {
                    fire.SetFireColor(ParticleSp.FireColor.Blue);
                }
                else
                {
                    fire.SetFireColor(ParticleSp.FireColor.Purple);
                }
                // After the straight reflection, the horizontal direction is flipped as well.
                ReflectStraight(newshottype);
                speed.X *= -1;
            }
        }
        
        // The UWK.
        public class Uwk : Enemy
        {
            /// <summary>
            /// Center of the round barrier sprite. It is placed 22 units behind the body on impact
            /// and shifted by camera movement every frame.
            /// </summary>
            Vector2 barrierposition = new Vector2(0, 0);
            float barriersize;
            float targetbarriersize;
            Rectangle graphicrect;
            float graphicangle;
            /// <summary>
            /// Parallel lists that share one index per crack. For each crack, X/Y hold its step
            /// direction, Z its remaining life and W its base heading.
            /// </summary>
            List<Vector2> crackpositions = new List<Vector2>();
            List<Vector4> crackspeeds = new List<Vector4>();
            /// <summary>
            /// Total displacement of the current eased move. movetime runs from 0 to 1 across it.
            /// </summary>
            Vector2 movetarget;
            float movetime;
            float waveoffset;
            float movementadd;
            float anglewave;
            /// <summary>
            /// 0 is drifting, 2 is diving toward terrain, and 3 is embedded and shooting.
            /// </summary>
            public int mode;
            int shoottimer;
            /// <summary>
            /// Alternates between 0 and 1 so the two volley shapes take turns.
            /// </summary>
            int shootpattern;
            /// <summary>
            /// +1 points the body down and −1 points it up. It is derived from the option number in
            /// SetOptionNum.
            /// </summary>
            int verticaldirection;
            bool cancelledmovement = false;
            public bool attached = false;
            bool keeplooping;
            Vector2 spikepos;
            /// <summary>
            /// Frames of drifting before the first dive. It is reset to 240 after each detach.
            /// </summary>
            int timeuntilspike = 300;
            /// <summary>
            /// Terrain cells whose terrainnochanges counter this enemy has raised.
            /// ClearLockedGround walks this list to undo exactly those increments.
            /// </summary>
            List<Vector2> lockedgroundpixels = new List<Vector2>();
            /// <summary>
            /// Adds the enemy to the front of the enemy list when layer is set, otherwise to the
            /// back. Outside missions it starts 64 units above the top edge (or the camera's top
            /// edge in looping levels) and glides to spawnposition over 80 frames. In missions it
            /// stays at spawnposition, and the option number picks its direction.
            /// </summary>
            public Uwk(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                diesfromtop = false;
                weapondrop = 7;
                weapondroplist = new int[] { 7 };
                dropchance = 35;
                aurasize = 2;
                enemytype = type;
                spikeimmune = true;
                acidimmune = true;
                Init();
                if (layer)
                {
                    // Inserting at index 0 puts this enemy at the start of the list, before every
                    // existing enemy.
                    enemies.Insert(0, this);
                }
                else
                {
                    enemies.Add(this);
                }
                position = spawnposition;
                if (gamemode == GameMode.Mission)
                {
                    SetOptionNum(type);
                }
                else
                {
                    SetOptionNum(Main.rand.Next(0, 2));
                }
                graphicrect = new Rectangle(0, 0, 128, 128);
                diesfrombottom = false;
                diesfromtop = false;
                if (gamemode != GameMode.Mission)
                {

                    position.Y = -64;
                    if (loopvertically)
                    {
                        position.Y += cameray;
                    }
                    position.X = spawnposition.X;
                    MoveToTarget(spawnposition, 80);
                }
                else
                {
                    position = spawnposition;
                }
                // Random starting phases for the body sway and the drift wobble, so several UWKs
                // do not move in step.
                anglewave = (float)Main.rand.NextDouble() * MathHelper.ToRadians(Main.rand.Next(0, 360));
                waveoffset = (float)Main.rand.NextDouble() * MathHelper.ToRadians(Main.rand.Next(0, 360));
                processoffscreen = true;
            }
            /// <summary>
            /// Breaks into 40 glass-like shards that start near a point 18 units behind the body
            /// along its facing. Each shard gets a random bluish tint: red 0.3–1, green 0.6–1, blue
            /// 1.
            /// </summary>
            public override void Death()
            {
                Sound.Play("glass2", 1, 0, true, position);
                ShakeScreen(10, 10);
                FreezeForFrames(3);
                for (int i = 0; i < 40; i++)
                {
                    float shardheading = RandAngle();
                    Particle shardparticle = new Particle(position - AngleToVector(graphicangle) * 18 + AngleToVector(RandAngle()) * RandUnit() * 5, AngleToVector(shardheading) * RandUnit() * 5, -1, 1.5f, 0, new Color((float)rand.NextDouble() * .7f + .3f, (float)rand.NextDouble() * .4f + .6f, 1), Color.TransparentWhite, 0, rand.Next(30, brickheight));
                    shardparticle.rect = new Rectangle(640, 256, 64, 64);
                    shardparticle.rect.Inflate(-1, -1);
                    // Each shard is rotated a quarter turn from its heading so its sprite lines up
                    // with the direction it travels.
                    shardparticle.angle = shardheading + (float)Math.PI / 2;
                    shardparticle.isHitEffect = true;
                }
                base.Death();
            }
            public override void Init()
            {
                // The values are set after base.Init, so these radius, hit point and zero-speed
                // settings are the ones that remain.
                base.Init();
                collisionradius[0] = 30;
                hitpoints = 25;
                rand.NextDouble();
                speed = Vector2.Zero;
            }
            /// <summary>
            /// Spawning finishes at once. spawnframe 20 is the value at which Draw uses full,
            /// unstretched scale.
            /// </summary>
            public override void Spawning()
            {
                spawning = false;
                spawnframe = 20;
            }
            public override void DeSpawning()
            {
                // Counts down by 2 per frame, so despawning lasts 10 frames. Draw turns the
                // falling spawnframe into a thin, tall stretch. For example, 10 gives a scale of
                // (0.5, 4.5)·0.75.
                spawnframe -= 2;
                if (spawnframe <= 0)
                {
                    spawning = false;
                }
            }
            public override void Update()
            {
                // The first time isDayelo is seen, the current move is replaced by a zero-length
                // one, once only.
                if (!cancelledmovement && isDayelo)
                {
                    cancelledmovement = true;
                    Move(Vector2.Zero, 10);
                }
                if (mode == 0)
                {
                    targetbarriersize = 0;
                    // Follow wave movement
                    movetime += movementadd;
                    // A new drift target is picked each time the eased move completes.
                    if (movetime > 1)
                    {
                        Vector2 moveoffset = Vector2.Zero;
                        int rollcount = 0;
                        // Picks a random offset of up to ±120 that keeps the new Y at least 30
                        // from the top and bottom of the play area. rollcount == 0 forces at least
                        // one roll, because moveoffset starts at zero.
                        while (((moveoffset.Y + position.Y < 30) || (moveoffset.Y + position.Y > playheight - 30)) || rollcount == 0)
                        {
                            moveoffset = new Vector2(Main.rand.Next(-120, 120), Main.rand.Next(-120, 120));
                            rollcount++;
                            if (rollcount >= 30)
                            {
                                break;
                            }
                        }
                        // After 30 failed rolls the enemy heads toward Y = 30 or Y = playheight −
                        // 30, depending on which half it is in. It uses MoveToTarget, which treats
                        // the vector as an absolute point rather than an offset.
                        if (rollcount >= 30)
                        {
                            if (position.Y > playheight / 2)
                            {
                                moveoffset.Y = playheight - 30;
                            }
                            else
                            {
                                moveoffset.Y = 30;
                            }
                            moveoffset.X = 0;
                            MoveToTarget(moveoffset, 90);
                        }
                        else
                        {
                            Move(moveoffset, 90);
                        }
                    }
                    anglewave += .03f;
                    // The body sways ±0.7 radians around straight down (π/2), or around straight
                    // up when verticaldirection is −1.
                    graphicangle = (float)Math.Sin(anglewave) * .7f + (float)Math.PI / 2;
                    if (verticaldirection == -1)
                    {
                        graphicangle += (float)Math.PI;
                    }
                    waveoffset += .01f;
                    // The difference between the eased position at this frame and at the previous
                    // frame gives this frame's step along the SmoothStep curve. A cosine wobble is
                    // then added, and the sum is halved.
                    speed = Vector2.SmoothStep(Vector2.Zero, movetarget, movetime) - Vector2.SmoothStep(Vector2.Zero, movetarget, movetime - movementadd);
                    speed.X += (float)Math.Cos(waveoffset) * 2;
                    speed.Y += (float)Math.Cos(waveoffset * 2) * 2;
                    speed /= 2;



                    // END follow wave movement

                    // Enables the morph.
                    timeuntilspike--;
                    // Before diving, positions 28 to 84 units ahead (15 samples, 4 units apart)
                    // must all be free of terrain, and no Hixant may exist. If the check fails,
                    // the timer stays at or below zero and the test repeats every frame.
                    if (timeuntilspike <= 0 && !HixantExists())
                    {
                        bool canbarrier = true;
                        Vector2 facing = AngleToVector(graphicangle);
                        for (float k = 28; k < 85; k += 4)
                        {
                            if (TerrainCheckCamera(position + facing * k))
                            {
                                canbarrier = false;
                            }
                        }
                        if (canbarrier)
                        {
                            mode = 2;
                            speed = Vector2.Zero;
                            Sound.Play("shing", 1, 1);
                        }
                    }
                    // Damage the player.
                    CollisionRadiusPlayer(position + AngleToVector(graphicangle) * 18, 18, 10, this);
                    CollisionRadiusPlayer(position - AngleToVector(graphicangle) * 18, 18, 10, this);
                }
                else if (mode == 2)
                {
                    targetbarriersize = 0;
                    // Flies into the terrain (or spins wildly)
                    speed = AngleToVector(graphicangle);
                    for (int k = 0; k < 4; k++)
                    {
                        // After an impact in an earlier substep, the remaining substeps do
                        // nothing.
                        if (mode != 3)
                        {
                            // Only the screen edge the enemy is diving toward is enabled as an
                            // edge it can die from.
                            if (speed.Y > 0)
                            {
                                diesfrombottom = true;
                                diesfromtop = false;
                            }
                            else
                            {
                                diesfromtop = true;
                                diesfrombottom = false;
                            }
                            position += speed * 4;
                            if (TerrainCheckCamera(position + speed * 32))
                            {
                                mode = 3;
                                ShakeScreen(15, 5);
                                // cracklife takes the values 50 and 65, so two cracks start at the
                                // impact point. Z holds each crack's lifetime in frames and W holds
                                // the heading the cracks wander around.
                                for (int cracklife = 50; cracklife < 80; cracklife += 15)
                                {
                                    crackpositions.Add(position + speed * 32);
                                    crackspeeds.Add(new Vector4(speed, cracklife, graphicangle));
                                }
                                shoottimer = 0;
                                // The barrier is centered 22 units back from the body, and the
                                // locked ground is measured from that center.
                                barrierposition = position - speed * 22;
                                if (gamemode != GameMode.Mission)
                                {
                                    // Every terrain cell within 100 units of the barrier gets its
                                    // terrainnochanges count raised, and the cell is recorded for
                                    // later release. The column is shifted by the camera into
                                    // terrain-array space. For example, with camera 50 and
                                    // playwidth 1000, screen column 10 maps to (10 − 50 + 1000) %
                                    // 1000 = 960.
                                    for (int i = 0; i < playwidth; i++)
                                    {
                                        for (int j = 0; j < playheight; j++)
                                        {
                                            if ((i - barrierposition.X) * (i - barrierposition.X) + (j - barrierposition.Y) * (j - barrierposition.Y) < 100 * 100)
                                            {
                                                lockedgroundpixels.Add(new Vector2((i - camera + playwidth) % playwidth, j));
                                                terrainnochanges[j * playwidth + ((i - camera + playwidth) % playwidth)] += 1;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Damage player
                    speed = Vector2.Zero;
                    CollisionRadiusPlayer(position + AngleToVector(graphicangle) * 18, 18, 30, this);
                    CollisionRadiusPlayer(position - AngleToVector(graphicangle) * 18, 18, 30, this);
                }
                else if (mode == 3)
                {
                    // The barrier eases toward full size only while the enemy is embedded, and
                    // shrinks back to 0 in the other modes.
                    targetbarriersize = 1;
                    // shoottimer counts frames since the last volley. The unbraced timer test
                    // takes the HixantExists test as its body, so both must pass to fire. The
                    // 40–43 threshold is re-rolled every frame, while Randomized enemies wait
                    // until the timer passes 70.
                    shoottimer += 1;
                    // Attacks
                    if ((shoottimer > rand.Next(40, 44) && !Enemy.Randomized) || shoottimer > 70)
                    // Prevents shooting your fireball alongside this shot.
                    if (!HixantExists())
                    {
                        if (!Enemy.Randomized)
                        {
                            Sound.Play("shot0", .6f, 1, true, position);
                            Sound.Play("shot2", .6f, 1, true, position);
                        }
                        if (shootpattern == 0)
                        {
                            if (Enemy.Randomized)
                            {
                                PandemoniumShot(0, version, position - AngleToVector(graphicangle) * 18,
                                                MathHelper.ToRadians(180) + graphicangle, true);
                            }
                            else
                            {
                                // Pattern 0 is three shots at −90°, 0° and +90° around the
                                // backward direction, all launched from 18 units behind the body
                                // at speed 4.
                                for (int i = -90; i <= 90; i += 90)
                                {
                                    new UwkShot(position - AngleToVector(graphicangle) * 18, AngleToVector(MathHelper.ToRadians(i + 180) + graphicangle) * 4, 0, false, this);
                                }
                            }
                            shootpattern = 1;
                        }
                        else
                        {
                            if (Enemy.Randomized)
                            {
                                for (int i = -45; i <= 45; i += 90)
                                {
                                    PandemoniumShot(0, version - 1,
                                            position + AngleToVector(
                                                    MathHelper.ToRadians(i * 2.3f + 180) + graphicangle), MathHelper.ToRadians(i + 180) + graphicangle, i == -45);
                                }
                            }
                            else
                            {
                                for (int i = -45; i <= 45; i += 90)
                                {
                                    // Pattern 1 is two shots angled ±45° off backward. They start
                                    // 28 units out at ±103.5° (i·2.3), so they leave from the
                                    // sides of the body.
                                    new UwkShot(position + AngleToVector(MathHelper.ToRadians(i * 2.3f + 180) + graphicangle) * 28, AngleToVector(MathHelper.ToRadians(i + 180) + graphicangle) * 4, 0, false, this);
                                }
                            }
                            shootpattern = 0;
                        }

                        // Resetting to 0 also lines the timer up with the %5 anchor check below.
                        shoottimer = 0;
                    }
                    // Turn around to reseek the player.
                    spikepos = position + AngleToVector(graphicangle) * 32;
                    // Every fifth timer tick after frame 30, a 17×17 box around the point 32 units
                    // ahead is scanned for terrain, with the camera movement added to X.
                    if (shoottimer % 5 == 0 && frame > 30)
                    {
                        keeplooping = true;
                        for (int probex = -8; probex <= 8 && keeplooping; probex++)
                        {
                            for (int probey = -8; probey <= 8 && keeplooping; probey++)
                            {
                                if (TerrainCheckCamera(spikepos + new Vector2(probex + cameramove, probey)))
                                {
                                    keeplooping = false;
                                }
                            }
                        }
                        // If the scan finds no terrain under the spike, the ground it held is
                        // released. The enemy then goes back to drifting and lunges 130 units
                        // toward the nearest player over 80 frames.
                        if (keeplooping)
                        {
                            ClearLockedGround();
                            mode = 0;
                            timeuntilspike = 240;
                            shoottimer = 0;
                            Move(AngleToVector(AngleTo(position, GetNearestPlayer(position))) * 130, 80);
                        }
                    }
                    // Damage player
                    speed = Vector2.Zero;
                    // Contact damage while embedded uses smaller circles, radius 15.
                    CollisionRadiusPlayer(position + AngleToVector(graphicangle) * 18, 15, 1, this);
                    CollisionRadiusPlayer(position - AngleToVector(graphicangle) * 18, 15, 1, this);
                }

                // Update impacts
                for (int l = 0; l < 5; l++)
                {
                    // Five substeps run per frame. Cracks are walked from the end so RemoveAt does
                    // not skip the next entry. The camera term is cameramove/5 per substep, which
                    // adds up to one full camera shift per frame and keeps the cracks pinned to
                    // the scrolling terrain.
                    for (int k = crackpositions.Count() - 1; k >= 0; k--)
                    {
                        Vector2 crackpos = crackpositions[k];
                        Vector4 crackspeed = crackspeeds[k];
                        crackpos.X += crackspeed.X / 2 + cameramove / 5;
                        crackpos.Y += crackspeed.Y / 2;
                        // Whenever the remaining life is a multiple of 20, the direction is
                        // re-rolled to within ±1 radian of the base heading W. The cracks wander
                        // but keep their general course.
                        if (crackspeed.Z % 20 == 0)
                        {
                            crackspeed = new Vector4(AngleToVector(crackspeed.W + (float)(Main.rand.NextDouble() - .5f) * 2), crackspeed.Z, crackspeed.W);
                        }
                        crackspeed.Z -= 1;
                        // A crack ends when its life runs out or when the box it tries to cut
                        // removes nothing.
                        if (crackspeed.Z < 0 || DestroyTerrainBox(crackpos, 0, 0, 1, 1) == 0)
                        {
                            crackpositions.RemoveAt(k);
                            crackspeeds.RemoveAt(k);
                        }
                        else
                        {
                            // The structs were changed as copies, so they are written back to keep
                            // both lists in sync.
                            crackpositions[k] = crackpos;
                            crackspeeds[k] = crackspeed;
                        }
                    }
                }
                // Each frame the barrier closes 10% of the gap to its target. For example, growing
                // from 0 toward 1 gives 0.1, 0.19, 0.271 and so on.
                barriersize += (targetbarriersize - barriersize) / 10;
                base.Update();
                // The barrier is shifted after the base update so it stays fixed to the scrolling
                // terrain.
                barrierposition = AddCameraMovement(barrierposition);
            }
            
            // Allows ground to exist in this mode again.
            public void ClearLockedGround()
            {
                // Each stored cell's counter is lowered by exactly one, so locks taken by other
                // enemies on the same cell remain. The list is then replaced so a second call does
                // nothing.
                if (gamemode != GameMode.Mission)
                {
                    foreach (Vector2 lockedpixel in lockedgroundpixels)
                    {
                        terrainnochanges[(int)lockedpixel.Y * playwidth + (((int)lockedpixel.X + playwidth) % playwidth)] -= 1;
                    }
                    lockedgroundpixels = new List<Vector2>();
                }
            }
            /// <summary>
            /// The target is an absolute point, stored as an offset from the current position.
            /// movementadd = 1/frames, so for example 80 frames advance movetime by 0.0125 per
            /// frame.
            /// </summary>
            public void MoveToTarget(Vector2 newposition, int frames)
            {
                movementadd = 1f / frames;
                movetarget = newposition - position;
                movetime = 0;
            }
            /// <summary>
            /// Same as MoveToTarget, except the given vector is already an offset.
            /// </summary>
            public void Move(Vector2 offset, int frames)
            {
                movementadd = 1f / frames;
                movetarget = offset;
                movetime = 0;
            }
            public override void Delete()
            {
                // Locks are released before removal so terrain cells are not left stuck with
                // raised counters.
                ClearLockedGround();
                base.Delete();
            }
            public override string[] GetOptionStrings()
            {
                return(new string[] { "Down", "Up"});
            }
            /// <summary>
            /// Type 1 always uses option 1. Option 0 gives verticaldirection 1 (down) and option 1
            /// gives −1 (up), and vertically flipped levels invert this. In a mission outside edit
            /// mode, a nearby wall makes the enemy start attached in mode 3. Otherwise it aims at
            /// its own position, which is a zero-length move, so it only wobbles in place.
            /// </summary>
            public override void SetOptionNum(int num)
            {
                if(enemytype == 1)
                {
                    num = 1;
                }
                base.SetOptionNum(num);
                verticaldirection = num * -2 + 1;
                if(IsLevelFlippedVertically())
                {
                    verticaldirection *= -1;
                }
                auradirection = -verticaldirection;
                if(gamemode == GameMode.Mission && !editmode)
                {
                    if (AdjustWallAngle(position))
                    {
                        position = OffsetPosition(position);
                        mode = 3;
                    }
                    else
                    {
                        MoveToTarget(position, 80);
                    }
                }
            }
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                if (gamemode != GameMode.Mission)
                {
                    // The barrier sprite spins with frame. At full barriersize its scale is
                    // 100/127 ≈ 0.79, which draws the 256-pixel cell about 200 units across,
                    // matching the 100-unit locked radius.
                    DrawBasic(spriteBatch, texture[11], barrierposition, new Rectangle(768, 768, 256, 256), (float)frame * .05f, new Vector2(1, 1) * ((barriersize / 127f) * 100), Color.White, SpriteEffects.None);
                }
                if (!huechange)
                {
                    // Rotation subtracts π/2 so a facing of π/2 (down) draws the sprite unrotated.
                    // The stretch comes from spawnframe and is (1, 1)·0.75 at 20.
                    DrawBasic(spriteBatch, texture[11], position, graphicrect, graphicangle - (float)Math.PI / 2, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * .75f, GetDefaultColor(), SpriteEffects.None);
                }
                else
                {
                    // During a hue change the body is drawn in solid blue, with opacity lowered as
                    // damagecolor rises.
                    DrawBasic(spriteBatch, texture[11], position, graphicrect, graphicangle - (float)Math.PI / 2, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * .75f, new Color(0, 0, 1, 1 - damagecolor / 255f), SpriteEffects.None);
                }
            }
            /// <summary>
            /// In the editor, a wall near the preview point attaches the preview and pulls it back
            /// 20 units. Otherwise it points up for option 1 and down for anything else.
            /// </summary>
            public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
            {
                attached = false;
                if (editmode && AdjustWallAngle(position + new Vector2(0, cameray)))
                {
                    position = OffsetPosition(position);
                    attached = true;
                }
                else if(editmode && GetOptionNum() == 1)
                {
                    graphicangle = (float)-Math.PI / 2;
                }
                else
                {
                    graphicangle = (float)Math.PI / 2;
                }
                DrawBasic(spriteBatch, texture[11], position, graphicrect, graphicangle - (float)Math.PI / 2, new Vector2(1, 1) * size * .75f, GetDefaultColor(), SpriteEffects.None);
            }
            /// <summary>
            /// Returns true only when a real wall surface is found in the facing direction. The
            /// angle is then clamped to within 45° of vertical: [π/4, 3π/4] when facing down,
            /// [−3π/4, −π/4] when facing up. For example, a wall angle of 0.3 while facing down
            /// becomes π/4 ≈ 0.785. On rejection, the angle is reset to straight down or straight
            /// up.
            /// </summary>
            private bool AdjustWallAngle(Vector2 position)
            {
                bool inair;
                bool inwall;
                graphicangle = GetWallAngleCircular(position, 15, out inair, out inwall);
                if (verticaldirection == 1 && graphicangle < 0 ||
                        (huechange && graphicangle > 0) ||
                           (inair || inwall))
                {
                    if (verticaldirection == 1)
                    {
                        graphicangle = (float)Math.PI / 2;
                    }
                    else
                    {
                        graphicangle = -(float)Math.PI / 2;
                    }
                    return false;
                }
                else
                {
                    if(verticaldirection == 1)
                    {
                        graphicangle = MathHelper.Clamp(graphicangle, (float)Math.PI / 4, (float)Math.PI / 4 * 3);
                    }
                    else
                    {
                        graphicangle = MathHelper.Clamp(graphicangle, -(float)Math.PI / 4 * 3, -(float)Math.PI / 4);
                    }
                    return true;
                }
            }
            /// <summary>
            /// Moves a point 20 units back against the facing, so an attached body sits out from
            /// the wall surface.
            /// </summary>
            private Vector2 OffsetPosition(Vector2 position)
            {
                return(position + AngleToVector(graphicangle) * -20);
            }
        }
        
        // The bullets from the UWK.
        public partial class UwkShot : Enemy
        {
            /// <summary>
            /// The launch velocity, stored under its own name; the constructor also uses it to set
            /// travelangle.
            /// </summary>
            Vector2 speed2;
            Rectangle graphicrect;
            int particletimer = 0;
            float travelangle;
            float angle;
            ParticleSp[] tri = new ParticleSp[3];
            ParticleSp center;
            float sizepercent = .2f;
            float percentage = 1;
            int palette;
            Enemy owner;
            int invincitime;
            /// <summary>
            /// Registers the bullet in the enemy list (at the front when layer is set) and marks it
            /// as a bullet rather than an enemy. It sets up its particles and owner, and calls Init
            /// last so the spawn burst appears at the position that has already been set.
            /// </summary>
            public  UwkShot(Vector2 spawnposition, Vector2 spawnspeed, int Palette, bool layer, Enemy Owner)
            {
                isBullet = true;
                isEnemy = false;
                if (layer)
                {
                    enemies.Insert(0, this);
                }
                else
                {
                    enemies.Add(this);
                }
                nodeatheffect = true;
                palette = enemytype;
                graphicrect = new Rectangle(64, 0, 32, 32);
                diesfrombottom = false;
                diesfromtop = false;
                position = spawnposition;
                speed2 = spawnspeed;
                donotspawnitems = true;
                processoffscreen = true;
                // A random value from 8 to 15.
                invincitime = rand.Next(8, 16);
                travelangle = AngleTo(Vector2.Zero, spawnspeed);
                for (int k = 0; k < 3; k++)
                {
                    tri[k] = new ParticleSp(ParticleSpType.Lightning);
                    tri[k].deletetime = 10;
                }
                // All three lightning particles share the same green target color.
                tri[0].colortarget = new Color(0, 255, 0);
                tri[1].colortarget = new Color(0, 255, 0);
                tri[2].colortarget = new Color(0, 255, 0);
                spikeimmune = true;
                acidimmune = true;
                lavaimmune = true;
                center = new ParticleSp(ParticleSpType.Water);
                center.scale = new Vector2(1, 1);
                center.SetWaterColor(ParticleSp.WaterColor.Purple);
                center.deletetime = 10;
                owner = Owner;
                Init();
                
            }

            public override void Init()
            {
                // Two burst particles appear at the spawn point. The second is one size unit
                // larger and 5 lifetime units longer than the first, and each has a random
                // vertical squash between 0.5 and 1.
                for (int i = 0; i < 2; i++)
                {
                    Vector2 scale = new Vector2(1, (float)rand.NextDouble() * .5f + .5f);
                    new Particle(position, Vector2.Zero, 3, 0, 1.5f + i, new Color(1, 1, 1), new Color(1, (float)rand.NextDouble(), 1, 0), 0f, i * 5 + 10, scale, scale, RandAngle());
                }
                
                base.Init();
                // Set after base.Init, so the bullet keeps a radius of 10 and dies from a single
                // hit.
                collisionradius[0] = 10;
                hitpoints = 1;
            }
            public override void Spawning()
            {
                // Bullets appear at full size straight away.
                spawning = false;
                spawnframe = 20;
            }
            public override void DeSpawning()
            {
                // Ends despawning at once, with no shrink animation.
                spawning = false;
            }
        }
    }
}
