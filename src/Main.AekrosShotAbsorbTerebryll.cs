/*
 * Runs three boss-related pieces of game logic. AekrosShot's Update emits trail particles, checks
 * hits against the player, or against enemies when player-controlled, and bounces Pinball shots
 * off the screen edges. Large Explode shots burst into 45 small fragments. Its DrawSpecial stacks
 * three sprite layers, two of them through enemyEffectH. AekrosAbsorb steers harder and harder
 * toward the player, keeps its particles pinned to itself and calls aekros.OnPlayerAbsorb on
 * contact. Terebryll's constructor picks a drill type and weapon pool, rolls its boss shots,
 * orients its body from gravity and adds itself to enemies, and its helpers sample terrain around
 * the body.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class AekrosShot : EnemyShot
        {
            /// <summary>
            /// Per-frame order: spawn particles, test collisions, handle Pinball bounces and
            /// Explode detonation, call base.Update, shift trail particles by speed, apply
            /// acceleration, advance frame, then remove the shot once it is off screen.
            /// </summary>
            public override void Update()
            {
                Color color = GetColor();

                // The particle list is created lazily here, so Update works even when the field
                // was never set before the first frame.
                if (particles == null)
                {
                    particles = new List<Particle>();
                }
                // anim grows by one every 60 updates and drives both sprite rotation and the pulse
                // phase in DrawSpecial.
                anim += 1f / 60;

                // Only large Explode shots (size above 1.5) add these two extra sparks each frame;
                // the size-1 fragments they spawn never match this test.
                if (attack == Aekros.CoreAttack.Explode && size > 1.5f)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        float angle = RandAngle();
                        // Spark speed is 10 * size scaled by RandUnit(), so bigger shots throw
                        // sparks farther.
                        particles.Add(new Particle(position, AngleToVector(angle) * RandUnit() * 10 * size, 4, size, size * 2, Color.White, color, 0, 10, new Vector2(1, 0.5f), new Vector2(1, 0), angle, 3));
                    }
                }

                // Every other frame a slower trail spark is added, using factor 5 instead of 10
                // and lifetime value 20 instead of 10.
                if (frame % 2 == 0)
                {
                    float angle = RandAngle();
                    particles.Add(new Particle(position, AngleToVector(angle) * RandUnit() * 5 * size, 4, size, size * 2, Color.White, color, 0, 20, new Vector2(1, 0.5f), new Vector2(1, 0), angle, 3));
                }
                // Every ninth frame, enemy shots spawn a larger glow; Pinball glows stay still
                // with colorbias 0.7, others drift by a third of a unit vector.
                if (frame % 9 == 0 && !isPlayerControlled)//big ass particles
                {
                    if (attack == Aekros.CoreAttack.Pinball)
                    {
                        var p = new Particle(position, Vector2.Zero, 4, size, size, new Color(1f, 1f, 1f, 1f), new Color(color, 0), 0, rand.Next(30, 50), 3);
                        p.colorbias = 0.7f;
                    }
                    else
                    {
                        new Particle(position, AngleToVector(RandAngle()) / 3, 4, size, size, new Color(1f, 1f, 1f, 0.5f), new Color(color, 0), 0, rand.Next(30, 50), 3);
                    }
                }

                if (!isPlayerControlled)
                {
                    // Only a return value of 2 counts as a hit here; the hit radius is size * 30,
                    // so a size-1 shot checks 30 units.
                    if (CollisionRadiusPlayer(position, (int)(size * 30), 10, false, owner) == 2)
                    {
                        delete = true;
                        ShotEffect(true);

                        // A hit also deletes every AekrosShot within 170 units, clearing the
                        // surrounding cluster in one go.
                        foreach (EnemyShot shot in enemyshots)
                        {
                            if (shot is AekrosShot && Distance(position, shot.position) < 170)
                            {
                                shot.delete = true;
                            }
                        }
                    }
                }
                else
                {
                    // Player-controlled shots test enemies instead, and any result other than Miss
                    // counts as a hit.
                    if (CollisionRadiusEnemy(position, (int)(size * 30), 10, shotid, new int[0], true, 2f, Vector2.Zero) != DamageRet.Miss)
                    {
                        Sound.Play("explode2", 0.7f, 1f, true, position);
                        delete = true;
                        // Negating speed here affects ShotEffect and the later particle shift,
                        // which then moves the trail by the reversed vector.
                        speed = -speed;
                        ShotEffect(false);
                    }
                }

                Vector2 oldspeed;
                // Pinball shots bounce inside a 50-unit margin of the visible area (screen size
                // divided by camerazoom). Forcing the sign with Math.Abs instead of negating keeps
                // a shot that is past the margin from flipping every frame. The right edge only
                // bounces before frame 300, so after that the shot can leave and be removed by the
                // OnScreen check.
                if (attack == Aekros.CoreAttack.Pinball && player.aekrossuper == null)
                {
                    oldspeed = speed;
                    if (position.Y < 50) { speed.Y = Math.Abs(speed.Y); }
                    if (position.Y > screenheight / camerazoom - 50) { speed.Y = -Math.Abs(speed.Y); }
                    if (position.X < 50) { speed.X = Math.Abs(speed.X); }
                    if (position.X > screenwidth / camerazoom - 50 && frame < 300) { speed.X = -Math.Abs(speed.X); }
                    // Comparing with the copy taken before the edge checks detects any bounce, so
                    // the effect, shake and sound fire once even when two edges hit at a corner.
                    if (oldspeed != speed)
                    {
                        ShotEffect(false);
                        ShakeScreen(10, 5);
                        Sound.Play("laser5", 1f, 0.8f, true, position);
                    }
                }

                if (attack == Aekros.CoreAttack.Explode && size > 1.5f)
                {
                    // Detonation happens either on the timer at frame 90 or on the frame the shot
                    // was marked deleted, for example by the player hit above.
                    if (frame == 90 || delete)
                    {
                        Vector2 addspeed = Vector2.Zero;
                        if (delete)
                        {
                            // When detonation comes from deletion, every fragment gets an extra
                            // leftward push of 4 units per frame.
                            addspeed = new Vector2(-4, 0);
                        }

                        // i from -7 to 7 gives 15 directions spaced 1/3 radian around π, spreading
                        // about ±2.33 radians. Each direction fires speeds 8, 5 and 2, for 45
                        // fragments of size 1.
                        for (int i = -7; i <= 7; i++)
                        {
                            new AekrosShot(position, AngleToVector((float)Math.PI + i / 3f) * 8f + addspeed, 1, Aekros.CoreAttack.Explode, owner);
                            new AekrosShot(position, AngleToVector((float)Math.PI + i / 3f) * 5f + addspeed, 1, Aekros.CoreAttack.Explode, owner);
                            new AekrosShot(position, AngleToVector((float)Math.PI + i / 3f) * 2f + addspeed, 1, Aekros.CoreAttack.Explode, owner);
                        }
                        FreezeForFrames(15);
                        speed = -speed;
                        // ShotEffect receives true only for the timed detonation and false when
                        // the detonation was triggered by deletion.
                        ShotEffect(!delete);
                        Sound.Play("explode2", 1f, -1f, true, position);
                        Sound.Play("demonblast", 1f, 0f, true, position);
                        Sound.Play("explode", 1f, -1f, true, position);
                        Sound.Play("lightning", 1f, -1f, true, position);
                        BigExplosion(position, 20, 0, 1, Color.Red);

                        delete = true;
                    }
                }

                base.Update();

                // Trail particles are shifted by the shot's speed after base.Update, so they
                // travel with the shot.
                for (int i = 0; i < particles.Count(); i++)
                {
                    particles[i].position += speed;
                }

                // Acceleration lasts only speedtime frames; for example, speedtime 10 adds accel
                // ten times and then stops.
                if (speedtime > 0)
                {
                    speed += accel;
                    speedtime--;
                }

                frame++;

                // The off-screen margin scales with size: 64 * size, so a size-2 shot keeps 128
                // units of slack.
                if (!OnScreen(position, (int)(64f * size)))
                {
                    delete = true;
                }
            }

            /// <summary>
            /// Player control takes priority over attack type; any attack not listed falls back to
            /// yellow.
            /// </summary>
            private Color GetColor()
            {
                if (isPlayerControlled)
                {
                    return new Color(0.3f, 0.7f, 1f);
                }

                if (attack == Aekros.CoreAttack.Pinball)
                {
                    return new Color(0f, 1f, 1f);
                }
                if (attack == Aekros.CoreAttack.Explode)
                {
                    return new Color(1f, 0f, 0f);
                }
                if (attack == Aekros.CoreAttack.Cross)
                {
                    return new Color(0f, 1f, 0);
                }
                if (attack == Aekros.CoreAttack.Bigtunnel)
                {
                    return new Color(0.5f, 0f, 1);
                }

                return new Color(1f, 1f, 0f);
            }
            /// <summary>
            /// The returned index selects the texture row in DrawSpecial: 0 reads source Y 1, and 1
            /// reads Y 129.
            /// </summary>
            private int GetGraphic()
            {
                if (isPlayerControlled)
                {
                    return 0;
                }
                if (attack == Aekros.CoreAttack.Pinball)
                {
                    return 0;
                }

                return 1;
            }

            /// <summary>
            /// Supplies the tint for the enemyEffectH passes. Unlike GetColor it ignores
            /// isPlayerControlled, and it defaults to red.
            /// </summary>
            private Color GetHueShift()
            {
                if (attack == Aekros.CoreAttack.Pinball)
                {
                    return new Color(1, 0, 1);
                }
                if (attack == Aekros.CoreAttack.Explode)
                {
                    return new Color(1, 1, 0);
                }
                if (attack == Aekros.CoreAttack.Cross)
                {
                    return new Color(1, 0, 1);
                }
                if (attack == Aekros.CoreAttack.Bigtunnel)
                {
                    return new Color(0, 1, 0);
                }

                return Color.Red;
            }

            /// <summary>
            /// Draws three layers: an alpha-blended dark backdrop, one additive core through
            /// enemyEffectH, then additive overlay copies at alpha 0.5. The effect's alpha is reset
            /// to 1 at the end so later users of enemyEffectH are not left at 0.5.
            /// </summary>
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix)
            {
                // Large Explode shots get a red/black backdrop flicker every 3 frames, a 1.5x
                // backdrop, twice as many overlay copies and faster spin.
                bool oldschoolExplosion = attack == Aekros.CoreAttack.Explode && size > 1.5f;
                Color col = new Color(0, 0, 0, 0.7f);
                if (oldschoolExplosion)
                {
                    if ((frame % 6) < 3)
                        col = Color.Red;
                    else
                        col = Color.Black;
                }
                float growthstage = 1;

                // Over the first 15 frames the scale follows a quarter sine wave, from 0 at frame
                // 0 to about 0.67 at frame 7 (sin 0.733) and 1 from frame 15 on.
                if (frame < 15)
                {
                    growthstage = (float)Math.Sin((frame * (float)Math.PI / 2) / 15);
                }
                growthstage *= size;

                // anim * 8 mod 1 is a sawtooth, so the scale pulses from 1 down toward 0.9 eight
                // times per unit of anim; for example, anim 0.06 gives 0.48 and a scale of 0.952.
                float anim2 = 1f - ((anim * 8) % 1f) * 0.1f;

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                // The 126x126 source with origin 63 rotates the sprite about its center by anim
                // radians.
                spriteBatch.Draw(shottexture, position, new Rectangle(385, 257, 126, 126), col, anim, Vector2.One * 63f, growthstage * anim2 * (oldschoolExplosion ? 1.5f : 1f), SpriteEffects.None, 0);
                spriteBatch.End();

                int graphic = GetGraphic();
                col = GetHueShift();

                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                enemyEffectH.Begin();
                enemyEffectH.CurrentTechnique.Passes[0].Begin();
                spriteBatch.Draw(shottexture, position, new Rectangle(385, 128 * graphic + 1, 126, 126), col, anim, Vector2.One * 63f, growthstage * anim2 * 0.6f, SpriteEffects.None, 0);
                enemyEffectH.CurrentTechnique.Passes[0].End();
                enemyEffectH.End();
                spriteBatch.End();

                // Alpha is set before this batch begins so the overlay copies draw at half
                // strength.
                enemyEffectH.Parameters["alpha"].SetValue(0.5f);
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                enemyEffectH.Begin();
                enemyEffectH.CurrentTechnique.Passes[0].Begin();

                Random specialanimrand = new Random(139);
                float speedset = 10;
                if (oldschoolExplosion)
                    speedset = 20;
                // Ugly graphics mode halves the number of overlay copies.
                if (GetGraphicMode() == GraphicMode.Ugly)
                    speedset *= 0.5f;
                // speedset is a float; it makes 10 copies normally and 20 for the explosion look,
                // before the halving above.
                for (int i = 0; i < speedset; i++)
                {
                    // The per-copy spin multiplier goes from 1.0 toward 2.0; with 10 copies, i=5
                    // gives Lerp(10,20,0.5)/10 = 1.5. This local shadows the shot's speed field.
                    float speed = Microsoft.Xna.Framework.MathHelper.Lerp(10, 20, (float)i / speedset) / 10;
                    if (oldschoolExplosion)
                        speed *= 2;
                    // Each copy oscillates between 0 and 1 at its own rate, i/10 cycles per unit
                    // of anim (doubled for the explosion look). That moves its scale between a
                    // stretched (2, 0.2) and a uniform 0.8.
                    float sequenceanim = (float)Math.Sin(anim * (float)Math.PI * 2 * (float)i / 10 * (oldschoolExplosion ? 2 : 1)) * 0.5f + 0.5f;
                    spriteBatch.Draw(shottexture, position, new Rectangle(385, 128 * graphic + 1, 126, 126), col, anim * speed, Vector2.One * 63f, growthstage * anim2 * 0.6f * Vector2.Lerp(new Vector2(2, 0.2f), Vector2.One * 0.8f, sequenceanim), SpriteEffects.None, 0);
                }

                enemyEffectH.CurrentTechnique.Passes[0].End();
                enemyEffectH.End();
                spriteBatch.End();

                enemyEffectH.Parameters["alpha"].SetValue(1);
            }
        }
        /// <summary>
        /// A homing projectile that flies to the player and notifies its Aekros on contact; it owns
        /// a particle list that it deletes whenever it is removed.
        /// </summary>
        public class AekrosAbsorb : EnemyShot
        {
            Player player;
            Aekros aekros;
            float size;

            int frame;

            List<Particle> particles = new List<Particle>();

            /// <summary>
            /// The pierce flags and unbreakable keep barriers and reflection from stopping it. The
            /// first particle is a long-lived glow (lifetime value 600) drawn with draw set.
            /// </summary>
            public AekrosAbsorb(Vector2 pos, Vector2 spd, Player player, Aekros aekros, float size) : base()
            {
                position = pos;
                this.aekros = aekros;
                this.player = player;

                piercebarriers = true;
                piercing = true;
                reflectable = false;
                unbreakable = true;

                this.size = size;

                int part = rand.Next(0, 2);

                speed = spd;
                Particle g = new Particle(position, speed, 4, size * 0.5f, size * 0.5f, Color.White, Color.White, RandUnit() * 2, 600);
                g.draw = true;
                particles.Add(g);

                Init();
            }

            public override void Update()
            {
                // Every other frame two perpendicular streaks are added, with random red and green
                // and full blue.
                if (frame % 2 == 0)
                {
                    float angle = RandAngle();
                    var p = new Particle(position, speed, 2, 3 * size, 3 * size, new Color((float)rand.NextDouble(), (float)rand.NextDouble(), 1), Color.Black, 0, 10, new Vector2(1, 0.1f), new Vector2(1, 0), angle);
                    particles.Add(p);
                    p = new Particle(position, speed, 2, 3 * size, 3 * size, new Color((float)rand.NextDouble(), (float)rand.NextDouble(), 1), Color.Black, 0, 10, new Vector2(1, 0.1f), new Vector2(1, 0), angle + (float)Math.PI * 0.5f);
                    particles.Add(p);
                }
                // Every ten frames a dark ring is added that grows from 0 to 3 * size.
                if (frame % 10 == 0)
                {
                    var p = new Particle(position, speed, 12, 0, 3 * size, Color.Black, Color.TransparentBlack, 0, 30, 5);
                    p.draw = true;
                    particles.Add(p);
                }

                // Every owned particle is snapped to the shot's position as it stands before
                // base.Update.
                foreach (Particle p in particles)
                {
                    p.position = position;
                }

                frame++;

                // After 10 frames the target velocity points at the player's center with magnitude
                // (frame - 10) * 0.25, for example 5 at frame 30. Speed then closes 10% of the gap
                // each frame, so the turn is smooth while the pull keeps growing.
                if (frame > 10)
                {
                    Vector2 newSpeed = AngleToVector(AngleTo(position, player.positioncenter())) * (frame - 10) * 0.25f;
                    speed += (newSpeed - speed) * 0.1f;
                }


                Vector2 oldpos = position;
                base.Update();

                // Old and new positions define a streak centered between them, stretched by
                // distance * 0.05 along the angle back to the old spot.
                float dist = Distance(position, oldpos) * 0.05f;
                float ang = AngleTo(position, oldpos);
                float height = 1;
                Particle p2 = new Particle((position + oldpos) / 2, Vector2.Zero, 4, 1, 1, Color.White, Color.Blue, 0, 15, new Vector2(dist, 0.1f * height), new Vector2(dist, 0), ang);
                p2.draw = true;

                float speedPercent = Distance(Vector2.Zero, speed);

                // A squared distance below 40 means the shot is within about 6.3 units of the
                // player's center.
                if (DistanceSq(position, player.positioncenter()) < 40)
                {
                    int num = 15;
                    // 15 rays are spaced evenly at 2π/15, with a random overall rotation so bursts
                    // differ.
                    float angleshift = RandAngle();
                    for (int i = 0; i < num; i++)
                    {
                        new Particle(position, AngleToVector(i * (float)Math.PI * 2 / num + angleshift) * 20, 2, 5f, 10f, Color.White, Color.Blue, 0, 10, new Vector2(1, 0.2f), new Vector2(1, 0), i * (float)Math.PI * 2 / num + angleshift);
                    }
                    Sound.Play("pulse", 0.3f, 0.5f + RandUnit() * 0.1f);
                    // The Aekros is notified before the particles and the shot are cleared.
                    aekros.OnPlayerAbsorb();

                    foreach(Particle p in particles)
                    {
                        p.delete = true;
                    }

                    delete = true;
                }
            }

            /// <summary>
            /// Any removal path also clears the owned particles, not just absorption.
            /// </summary>
            public override void Delete()
            {
                foreach (Particle p in particles)
                {
                    p.delete = true;
                }

                base.Delete();
            }
        }

        public partial class Terebryll : Enemy
        {
            Vector2 drilldirection = new Vector2(0, 1);
            float drillangle;

            DrillAI ai = DrillAI.Drill;
            public DrillType drilltype;

            int aitimer;

            float drillanim;
            float bodyangle;

            bool nodamage;

            bool drilldown = true;

            bool onground;

            Vector2 gravitydir = new Vector2(0, 1);

            int timesincecollision;

            int nextattacknum;
            int numattacks;

            float[] drillpercents = new float[4];
            float[] drillpercenttargets = new float[4];

            Vector2 lookdir = Vector2.Zero;

            Texture2D tex;

            int currentcollision;

            bool hitleft;
            bool hitright;

            float rotationspeed;

            float legpercent;

            int animframe;

            /// <summary>
            /// The spawn position is resolved through FindSpawnPoint, and the boss only joins the
            /// enemies list when it lands inside the play height or the level loops vertically.
            /// </summary>
            public Terebryll(int type, int subtype, Vector2 spawnposition, bool layer) : base()
            {
                this.enemytype = type;
                this.position = FindSpawnPoint(spawnposition, true);
                processoffscreen = true;
                hitpoints = 700;

                // rand.Next(0, 3) yields 0, 1 or 2. Each type gets its own five-weapon pool, and
                // Nova Link appears in all three.
                drilltype = (DrillType)rand.Next(0, 3);

                List<string> types; 
                
                if (drilltype == 0)
                {
                    types = new List<string> { "Flamethrower", "Magma Stone", "Bomb Toss", "Nova Link", "Comet Blaster" };
                }
                else if (drilltype == DrillType.Blue)
                {
                    types = new List<string> { "Phasing Shot", "Nova Link", "Snaking Shot", "Smart Laser", "Aqua Jet" };
                }
                else
                {
                    types = new List<string> { "Diffusion Sphere", "Giga Buster", "Nova Link", "Remote Detonator", "Astro Laser" };
                }

                // Database mode forces Red, narrows the pool to two weapons, and later flips
                // gravity and drill direction.
                if (inDatabase)
                {
                    drilltype = DrillType.Red;
                    types = new List<string> { "Magma Stone", "Flamethrower" };
                }

                isBoss = true;
                diesfrombottom = false;
                diesfromtop = false;
                ignorerandomcolor = true;
                numattacks = 3;

                // Slot 0 gets a unique shot, and slots 1 and 2 are drawn from the pool.
                SetUpEndlessBossShotUnique(0);
                for (int i = 1; i <= 2; i++)
                    SetUpEndlessBossShot(types, i, false);

                // Both pool slots are rerolled together for as long as both report shotdistance
                // "C", so the loop ends only when at least one slot differs.
                while (GetRandShotInfo(1, RandShotInfoType.shotdistance) == "C" && GetRandShotInfo(2, RandShotInfoType.shotdistance) == "C")
                {
                    for (int i = 1; i <= 2; i++)
                        SetUpEndlessBossShot(types, i, false);
                }

                Init();

                // The boss starts standing, with nextattacknum -1 meaning no attack is queued yet.
                ai = DrillAI.Stand;
                nextattacknum = -1;

                defensepercent = 0.5f;

                tex = Content.Load<Texture2D>("bosses/drillboss");

                replacedshots = new int[] { };

                // The drill points up; in database mode gravity becomes (0, -1) and the drill (0,
                // 1).
                drilldirection.X = 0;
                drilldirection.Y = -1;

                if (inDatabase)
                {
                    gravitydir.Y *= -1;
                    drilldirection.Y *= -1;
                }


                huechange = true;

                bodyangle = AngleTo(Vector2.Zero, gravitydir) + (float)Math.PI * 1.5f;

                aurasize *= 2;

                acidimmune = true;
                lavaimmune = true;
                spikeimmune = true;

                drillangle = AngleTo(Vector2.Zero, drilldirection);
                // The body sits a quarter turn from the drill direction, and MathHelper.WrapAngle
                // keeps it within -π to π.
                bodyangle = drillangle + (float)Math.PI / 2;

                bodyangle = MathHelper.WrapAngle(bodyangle);

                if ((this.position.Y > 0 && this.position.Y < playheight) || loopvertically)
                {
                    DrawOnBottom();

                    // layer true puts the boss at the front of enemies; otherwise it is appended.
                    if (layer)
                    {
                        enemies.Insert(0, this);
                    }
                    else
                    {
                        enemies.Add(this);
                    }
                }
            }

            /// <summary>
            /// Red and Blue map to their colors, and any other type maps to yellow.
            /// </summary>
            public static Color GetColor(DrillType d)
            {
                if (d == DrillType.Red)
                    return Color.Red;
                else if (d == DrillType.Blue)
                    return Color.Blue;
                return Color.Yellow;
            }

            /// <summary>
            /// True when all eight samples at radius 24 are terrain; IsCompletelyInGround uses
            /// radius 32.
            /// </summary>
            public bool IsBodyInGround()
            {
                return InGround(24, Vector2.Zero);
            }

            /// <summary>
            /// Counts terrain hits among eight points every 45° at radius 24. It returns true when
            /// five or fewer hit, which includes being fully out of the ground.
            /// </summary>
            public bool IsBodyHalfOutOfGround()
            {
                int count = 0;
                for (int i = 0; i < 8; i++)
                {
                    if (TerrainCheckCamera(position + AngleToVector(i * (float)Math.PI * 2 / 8) * 24))
                    {
                        count += 1;
                    }
                }

                return count <= 5;
            }

            public bool IsCompletelyInGround()
            {
                return InGround(32, Vector2.Zero);
            }

            /// <summary>
            /// Samples eight points every 45° around position plus offset and returns false at the
            /// first one that is not terrain.
            /// </summary>
            public bool InGround(float radius, Vector2 offset)
            {
                for (int i = 0; i < 8; i++)
                {
                    if (!TerrainCheckCamera(position + offset + AngleToVector(i * (float)Math.PI * 2 / 8) * radius))
                    {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// The leg center is offset (side * 45, 35), rotated by bodyangle and scaled by
            /// legpercent, so legpercent 0 collapses it onto the body center.
            /// </summary>
            private Vector2 GetCollisionCenter(int side)
            {
                Vector2 offset = new Vector2(side * 45, 35); 
                Vector2 result = RotateVectorAroundPoint(offset, Vector2.Zero, bodyangle);
                result *= legpercent;
                return result;
            }
            /// <summary>
            /// Side 0 is a 48x64 body box centered on the origin; other sides get a 20x20 box
            /// around the rounded leg center.
            /// </summary>
            private Rectangle GetCollisionRect(int side)
            {
                if (side == 0)
                {
                    return new Rectangle(-24, -32, 48, 64);
                }

                Vector2 collis = GetCollisionCenter(side);

                return new Rectangle((int)Math.Round(collis.X) - 10, (int)Math.Round(collis.Y) - 10, 20, 20);
            }

            public override void Init()
            {
                base.Init();
            }


            public override void InitBoss()
            {
                // A Terebryll health bar is created only when HixantExists returns false.
                if (!HixantExists())
                {
                    CreateHealthBar("Terebryll", false, 0);
                }

                base.InitBoss();
            }

            /// <summary>
            /// Spawning lasts 20 frames; the counter is then clamped, spawning is cleared and one
            /// Update runs on the same frame.
            /// </summary>
            public override void Spawning()
            {
                spawnframe++;
                if (spawnframe >= 20)
                {
                    spawnframe = 20;
                    spawning = false;
                    Update();
                }
            }

            public override void Death()
            {
                base.Death();
            }

            public override void DeSpawning()
            {
                BossDespawning();
            }
        }
    }
}
