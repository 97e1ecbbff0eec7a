/*
 * Three enemy-side objects are defined here. A growing and shrinking energy shield scales its
 * collision radius with a smoothed copy of its hit points, regenerates, and in its small form
 * steers toward the nearest unclaimed enemy. Other variants push or pull the player, or burn with
 * fire particles. A homing laser shot coasts, accelerates toward a target point, reverses and
 * fades. A base for Dayelo-style enemies drives animation, eye tracking, a distortion halo and
 * blink timing. Small shields coordinate through a static list of already-shielded enemies and a
 * static countdown that every searching shield shares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace kitty
{
    public partial class Main : Game
    {
        /// <summary>
        /// Shield enemy whose size tracks its health; enemytype picks the variant (0 plain or
        /// small, 1 push/pull, 2 fire) and version tunes it.
        /// </summary>
        public class GehligrukaiShield : Enemy
        {
            /// <summary>
            /// Upper bound for hitpoints and the denominator when the smoothed hit points are
            /// mapped to a radius.
            /// </summary>
            private int maxhitpoints = 85;
            /// <summary>
            /// Frame counter for regeneration: one hit point every 16 frames, and RandomShield on
            /// even values.
            /// </summary>
            private int hitpointtimer = 0;
            private float shieldrotation = 0;
            private float alpha = 0;
            private Vector3 color = new Vector3();
            private Particle particled;
            private Particle particlec;
            /// <summary>
            /// Smoothed hit points that ease toward hitpoints, so the radius shrinks or grows
            /// gradually instead of jumping on each hit.
            /// </summary>
            private float hitpointpercent = 0;
            /// <summary>
            /// subtype 1 sets smallshield for any type, but only type 0 lowers its hit points and
            /// radii for it. Type 1 scales with version, e.g. version 2 gives 30 + 2*15 = 60 hit
            /// points and a maximum radius of 90 + 40 = 130. Type 2 uses fixed values and burn
            /// immunity.
            /// </summary>
            public GehligrukaiShield(int type, int subtype, Vector2 spawnposition, int Version)
            {
                version = Version;
                isEnemy = false;
                enemytype = type;
                diesfrombottom = false;
                processoffscreen = true;
                diesfromtop = false;
                spikeimmune = true;
                acidimmune = true;
                lavaimmune = true;
                immunetostomp = true;
                if (subtype == 1) { smallshield = true; }
                else { smallshield = false; }
                ignorerandomcolor = true;
                if (type == 0)
                {
                    // The particles are built before position is set from spawnposition; Spawning
                    // and Update move them onto the shield each frame.
                    particled = new Particle(position, Vector2.Zero, 3, 0, 0, new Microsoft.Xna.Framework.Graphics.Color((byte)0, (byte)255, (byte)0, (byte)200), Microsoft.Xna.Framework.Graphics.Color.Black, -2f, 10, 1);
                    if (version == 0)
                    { particlec = new Particle(position, Vector2.Zero, 5, 0, 0, new Microsoft.Xna.Framework.Graphics.Color((byte)255, (byte)255, (byte)255, (byte)100), Microsoft.Xna.Framework.Graphics.Color.TransparentBlack, -2f, 10, 2); }
                    else if (version == 1)
                    { particlec = new Particle(position, Vector2.Zero, 5, 0, 0, new Microsoft.Xna.Framework.Graphics.Color((byte)0, (byte)255, (byte)0, (byte)150), Microsoft.Xna.Framework.Graphics.Color.TransparentBlack, -2f, 10, 2); }
                    else
                    { particlec = new Particle(position, Vector2.Zero, 5, 0, 0, new Microsoft.Xna.Framework.Graphics.Color((byte)0, (byte)255, (byte)0, (byte)150), Microsoft.Xna.Framework.Graphics.Color.TransparentBlack, -2f, 10, 2); }
                    if (smallshield)
                    {
                        maxhitpoints = 50;
                        minradius = 30;
                        maxradius = 70;
                    }
                }
                else if (type == 1)
                {
                    maxhitpoints = 30 + version * 15;
                    minradius = brickheight + version * 20;
                    maxradius = 90 + version * 20;
                    particled = new Particle(position, Vector2.Zero, 3, 0, 0, new Microsoft.Xna.Framework.Graphics.Color((byte)0, (byte)255, (byte)0, (byte)100), Microsoft.Xna.Framework.Graphics.Color.Black, -2f, 10, 1);
                    if (version == 0)
                    { particlec = new Particle(position, Vector2.Zero, 5, 0, 0, new Microsoft.Xna.Framework.Graphics.Color((byte)255, (byte)255, (byte)100, (byte)100), Microsoft.Xna.Framework.Graphics.Color.TransparentBlack, -2f, 10, 2); }
                    else if (version == 1)
                    { particlec = new Particle(position, Vector2.Zero, 5, 0, 0, new Microsoft.Xna.Framework.Graphics.Color((byte)255, (byte)255, (byte)100, (byte)100), Microsoft.Xna.Framework.Graphics.Color.TransparentBlack, -2f, 10, 2); }
                    else
                    { particlec = new Particle(position, Vector2.Zero, 5, 0, 0, new Microsoft.Xna.Framework.Graphics.Color((byte)255, (byte)50, (byte)50, (byte)150), Microsoft.Xna.Framework.Graphics.Color.TransparentBlack, -2f, 10, 2); }
                }
                else
                {
                    burnimmune = true;
                    maxhitpoints = 80;
                    minradius = 80;
                    maxradius = 180;
                    particled = new Particle(position, Vector2.Zero, 3, 0, 0, new Microsoft.Xna.Framework.Graphics.Color((byte)0, (byte)255, (byte)0, (byte)100), Microsoft.Xna.Framework.Graphics.Color.Black, -2f, 10, 1);
                    particlec = new Particle(position, Vector2.Zero, 5, 0, 0, Microsoft.Xna.Framework.Graphics.Color.Black, Microsoft.Xna.Framework.Graphics.Color.TransparentBlack, -2f, 10, 2);
                }
                // hitpoints is filled from the variant's maxhitpoints before Init runs. Position
                // is assigned only after Init.
                hitpoints = maxhitpoints;
                Init();
                nodeatheffect = true;
                position = spawnposition;
                // The shield starts at its largest radius; Update then recomputes it from the
                // smoothed hit points.
                collisionradius[0] = maxradius;
                donotspawnitems = true;
                nodeatheffect = true;
                nokillincrement = true;
                // Inserted at the front of the shared enemy list rather than appended.
                enemies.Insert(0, this);
                diesfromtop = false; diesfrombottom = false;
                particled.angle = 0;
                particlec.angle = 0;
                // Starting the smoothed value at full health keeps the radius from easing up from
                // zero on the first frames.
                hitpointpercent = hitpoints;
                freezeimmune = true;
            }
            public override void Init()
            {
                base.Init();
            }
            /// <summary>
            /// Grows in over 20 frames and reshuffles the look every second frame. The particle
            /// scale is radius/28 times spawnframe/20, e.g. a radius of 130 at frame 10 gives
            /// 130/28*0.5 ≈ 2.32.
            /// </summary>
            public override void Spawning()
            {
                if (spawnframe % 2 == 0) { RandomShield(); }
                spawnframe++;
                if (spawnframe >= 20)
                {
                    spawning = false;
                }
                particled.position = position;
                particled.currentframe = 0;
                particled.scale1 = (float)collisionradius[0] / 28f * ((float)spawnframe / 20f);
                particlec.position = position;
                particlec.currentframe = 0;
                particlec.scale1 = (float)collisionradius[0] / 30f * ((float)spawnframe / 20f);
            }
            /// <summary>
            /// Shrinks out at half the spawn rate, since spawnframe drops only on even frames. From
            /// 20 that takes 40 frames. The sounds and screen shake fire only on the call where
            /// spawnframe is still exactly 20.
            /// </summary>
            public override void DeSpawning()
            {
                if (spawnframe == 20)
                {
                    Sound.Play("shutdown2", 0.8f, 1f, true, position);
                    Sound.Play("shutdown2", 0.8f, 0.5f, true, position);
                    Main.ShakeScreen(10, 7f);
                }
                if (frame % 8 == 0) { RandomShield(); }
                if (frame % 2 == 0)
                {
                    spawnframe--;
                }
                frame++;
                if (spawnframe <= 0)
                {
                    spawning = false;
                }
            }
            public override void Update()
            {
                if (smallshield)
                {
                    // A small shield that leaves the level area, with a 64-unit margin, is
                    // deleted.
                    if (!OnLevel(position, 64))
                    {
                        delete = true;
                    }
                    else if (target != null && !target.delete)
                    {
                        // Chase: outside Mission mode the playfield wraps horizontally, so the
                        // target is also tested shifted by plus and minus playwidth, and the
                        // nearest copy decides the direction.
                        Vector2 newtargetspeed = target.position;
                        float blehdistancesq = DistanceSq(position, newtargetspeed);
                        Vector2 blehdistance = newtargetspeed - position;
                        float blehdistancesq2;
                        if (gamemode != GameMode.Mission)
                        {
                            Vector2 belu = target.position + new Vector2(playwidth, 0);
                            blehdistancesq2 = DistanceSq(position, belu);
                            if (blehdistancesq2 < blehdistancesq)
                            {
                                blehdistancesq = blehdistancesq2;
                                blehdistance = belu - position;
                            }
                            belu = target.position - new Vector2(playwidth, 0);
                            blehdistancesq2 = DistanceSq(position, belu);
                            if (blehdistancesq2 < blehdistancesq)
                            {
                                blehdistancesq = blehdistancesq2;
                                blehdistance = belu - position;
                            }
                        }
                        // Desired speed is a quarter of the offset, capped to unit length, then
                        // times 3, so at most 3. For example, an offset of length 8 gives 2, which
                        // is normalized to 1 and becomes 3; an offset of length 2 gives 0.5, which
                        // becomes 1.5. Lerp at 0.07 smooths the turn.
                        Vector2 newspeed = blehdistance / 4;
                        if (DistanceSq(Vector2.Zero, newspeed) > 1) { newspeed.Normalize(); }
                        newspeed *= 3;
                        speed = Vector2.Lerp(speed, newspeed, 0.07f);
                    }
                    else
                    {
                        // No live target: pick one. targetdist -1 marks that no candidate has been
                        // found yet.
                        float targetdist = -1;
                        float targetdist2;
                        Vector2 belu = position;
                        // The countdown and list are static, so every searching shield decrements
                        // the same counter and the rebuild happens roughly every 120 such calls
                        // across all shields. The list holds each shield's current target.
                        shieldedcalculatetime--;
                        if (shieldedcalculatetime < 0)
                        {
                            shieldedcalculatetime = 120;
                            shielded = new List<Enemy>();
                            foreach (Enemy h in enemies)
                            {
                                if (h is GehligrukaiShield && (h as GehligrukaiShield).target != null)
                                {
                                    shielded.Add((h as GehligrukaiShield).target);
                                }
                            }
                        }
                        foreach (var h in enemies)
                        {
                            if (h is GehligrukaiShield)
                            {
                                // Two small shields whose radii overlap push apart by half a unit
                                // per frame. Only the slower one, by squared speed, is adjusted:
                                // speed is added to this shield, or subtracted from the other.
                                // Normalizing a zero vector gives NaN, hence the reset to zero
                                // when both sit at the same point.
                                targetdist2 = DistanceSq(position, h.position);
                                GehligrukaiShield h2 = h as GehligrukaiShield;
                                if (h != this && h2.smallshield && targetdist2 < (collisionradius[0] + h2.collisionradius[0]) * (collisionradius[0] + h2.collisionradius[0]))
                                {
                                    Vector2 blehbleh = position - h2.position;
                                    blehbleh.Normalize();
                                    if (float.IsNaN(blehbleh.X)) { blehbleh = new Vector2(0, 0); }
                                    blehbleh /= 2;
                                    if (DistanceSq(Vector2.Zero, speed) < DistanceSq(Vector2.Zero, h2.speed)) { speed += blehbleh; }
                                    else { h2.speed -= blehbleh; }
                                }
                            }
                            else if (!(h is Gehligrukai) && !h.isFriendly && !h.dead && h.isEnemy && !(h is Perbeg) && !(h is Tasbeht) && !h.shadowmetal && !shielded.Contains(h))
                            {
                                belu = h.position;
                                targetdist2 = DistanceSq(position, belu);
                                belu -= position;
                                if (gamemode != GameMode.Mission)
                                {
                                    Vector2 belu2 = h.position + new Vector2(playwidth, 0);
                                    float targetdist3 = DistanceSq(position, belu2);
                                    if (targetdist3 < targetdist2)
                                    {
                                        targetdist2 = targetdist3;
                                        belu = belu2 - position;
                                    }
                                    belu2 = h.position - new Vector2(playwidth, 0);
                                    targetdist3 = DistanceSq(position, belu2);
                                    if (targetdist3 < targetdist2)
                                    {
                                        targetdist2 = targetdist3;
                                        belu = belu2 - position;
                                    }
                                }
                                if (targetdist == -1 || targetdist2 < targetdist)
                                {
                                    targetdist = targetdist2;
                                    target = h;
                                }
                            }
                        }
                        if (target != null)
                        {
                            // Claiming the target at once keeps other shields searching in the
                            // same frame from choosing it too.
                            shielded.Add(target);
                        }
                    }
                }
                base.Update();
                hitpointtimer++;
                // Regeneration: +1 hit point every 16 frames, clamped at maxhitpoints.
                if (hitpointtimer >= 16)
                {
                    hitpointtimer = 0;
                    hitpoints += 1;
                    if (hitpoints > maxhitpoints) hitpoints = maxhitpoints;
                }
                if (hitpointtimer % 2 == 0) { RandomShield(); }
                // The radius interpolates between minradius and maxradius by the smoothed health
                // fraction. For example, type 0 large (80 to 130, 85 hit points) with the smoothed
                // value at 42.5 gives 80 + (int)(0.5*50) = 105. It uses the previous frame's
                // smoothed value, since that is updated after this.
                collisionradius[0] = minradius + (int)(hitpointpercent / (float)maxhitpoints * (maxradius - minradius));
                particled.position = position;
                particled.currentframe = 0;
                particled.scale1 = (float)collisionradius[0] / 28f;
                particlec.position = position;
                particlec.currentframe = 0;
                particlec.scale1 = (float)collisionradius[0] / 30f;
                // Exponential easing: each frame closes 1/7 of the gap, e.g. a gap of 14 moves by
                // 2.
                hitpointpercent += ((float)hitpoints - (float)hitpointpercent) / 7f;
                // The large type 0 shield from version 1 on moves a player inside its radius by 4
                // units per frame along the angle from the shield centre to the player. This is
                // skipped while the player is stunned, dead or in the database view. X moves
                // unless the player touches a wall; Y moves only while airborne.
                if (enemytype == 0 && version >= 1 && !smallshield)
                {
                    if (CollisionRadiusPlayer(position, collisionradius[0],0, this) > 0 && player.alive && player.stunframes == 0 && !inDatabase)
                    {
                        Vector2 temporaryspeed = AngleToVector(AngleTo(position, player.positioncenter())) * 4;
                        if (!player.touchingwall)
                        {
                            player.position.X += temporaryspeed.X;
                            if (!player.onground) { player.position.Y += temporaryspeed.Y; }
                        }
                        new Particle(player.positioncenter() + AngleToVector(RandAngle()) * RandUnit() * 50, temporaryspeed * 5, 2, 5f, 0, new Microsoft.Xna.Framework.Graphics.Color((byte)128, (byte)255, (byte)128), new Microsoft.Xna.Framework.Graphics.Color((byte)128, (byte)255, (byte)128), 0, 10);
                    }
                }
                // The same contact test as above, but the factor is -2, so the player is moved the
                // opposite way at half the rate, with red particles instead of green.
                if (enemytype == 1 && version >= 2)
                {
                    if (CollisionRadiusPlayer(position, collisionradius[0], 0, this) > 0 && player.alive && player.stunframes == 0 && !inDatabase)
                    {
                        Vector2 temporaryspeed = AngleToVector(AngleTo(position, player.positioncenter())) * -2;
                        if (!player.touchingwall)
                        {
                            player.position.X += temporaryspeed.X;
                            if (!player.onground) { player.position.Y += temporaryspeed.Y; }
                        }
                        new Particle(player.positioncenter() + AngleToVector(RandAngle()) * RandUnit() * 50, temporaryspeed * 5, 2, 5f, 0, new Microsoft.Xna.Framework.Graphics.Color((byte)255, (byte)128, (byte)128), new Microsoft.Xna.Framework.Graphics.Color((byte)255, (byte)128, (byte)128), 0, 10);
                    }
                }
                if (enemytype == 2)
                {
                    // Fire particles skip anything within 40 units of the centre. About one call
                    // in three passes true for destroyground.
                    Fire(collisionradius[0], 40, position, frame, rand.Next(0, 3) == 0);
                    CollisionRadiusPlayer(position, collisionradius[0], 0.25f, this);
                }
                // Ages the shield's own hit memory. Entries older than 45 frames, or with a
                // negative shot id, are dropped. The loop runs backward so RemoveAt does not skip
                // the next entry.
                for (int belu = hitby2.Count - 1; belu >= 0; belu--)
                {
                    hittime2[belu]++;
                    if (hittime2[belu] > 45 || hitby2[belu] < 0)
                    {
                        hittime2.RemoveAt(belu); hitby2.RemoveAt(belu);
                    }
                }
                timer++;
            }
            /// <summary>
            /// Shot ids that already hit the shield and their ages; Damage moves the base hit lists
            /// in here.
            /// </summary>
            List<int> hitby2 = new List<int>();
            List<int> hittime2 = new List<int>();
            private int timer = 0;
            /// <summary>
            /// Holds the most recently created fire sprite; each loop pass in Fire overwrites it.
            /// </summary>
            public static ParticleSp fire;
            /// <summary>
            /// Draws two rotating streaks and up to three fire sprites around a circle of the given
            /// radius. Sprites at a distance not above minradius are deleted at once.
            /// </summary>
            public static void Fire(int radius, int minradius, Vector2 position, int frame, bool destroyground)
            {
                //fire particles
                float dir, distance, scale;
                Vector2 finalposition;
                int minus;
                for (int amount = 0; amount < 2; amount++)
                {
                    // Seeded from frame/3, so the colour choice holds for three consecutive frames
                    // and both streaks in a frame share it.
                    Random sametimerand = new Random(frame / 3 * 12301);
                    // Each angle steps by 2π/5 and the two ends are two steps apart, so the streak
                    // is a chord of a five-pointed star. At frame 0, amount 0, the ends sit at π/2
                    // and π/2 + 4π/5. The chord length divided by 280 becomes the streak's x
                    // scale.
                    float angle1 = ((frame * 2 + amount) * (float)Math.PI * 2) / 5 + (float)Math.PI / 2;
                    float angle2 = ((frame * 2 + amount + 2) * (float)Math.PI * 2) / 5 + (float)Math.PI / 2;
                    Vector2 point1 = position + AngleToVector(angle1) * radius;
                    Vector2 point2 = position + AngleToVector(angle2) * radius;
                    float length = Distance(point1, point2);
                    length /= 280;
                    Microsoft.Xna.Framework.Graphics.Color color;
                    if (sametimerand.Next(0, 2) == 0) { color = new Microsoft.Xna.Framework.Graphics.Color(1f, (float)sametimerand.NextDouble() / 2, 0); }
                    else { color = new Microsoft.Xna.Framework.Graphics.Color(1f, 0, (float)sametimerand.NextDouble()); }
                    new Particle((point1 + point2) / 2, AngleToVector(RandAngle()) * 0.5f, 5, 5, 5, color, Microsoft.Xna.Framework.Graphics.Color.Black, 0, 10, new Vector2(length, 0.007f), new Vector2(length, 0.01f), AngleTo(point1, point2), 5);
                }
                for (int amount = 0; amount < 3; amount++)
                {
                    fire = new ParticleSp(ParticleSpType.Fire);
                    // The first two sprites land at a random spot inside the radius less a 5 to 19
                    // unit margin. A bigger margin gives a bigger sprite (margin/16). If the
                    // radius is smaller than the margin, the distance becomes 0 and the sprite is
                    // deleted below.
                    if (amount < 2)
                    {
                        minus = rand.Next(5, 20);
                        distance = rand.Next(0, (int)MathHelper.Clamp(radius - minus, 0, radius));
                        dir = MathHelper.ToRadians(rand.Next(0, 360));
                        finalposition = AngleToVector(dir) * distance;
                        fire.position = position + finalposition;
                        scale = minus / 16f;
                    }
                    else if (amount == 2)
                    {
                        // The third sprite sits on the rim and advances 98 degrees per frame
                        // around the circle.
                        scale = (float)rand.NextDouble() / 3 + 0.5f;
                        distance = radius;
                        dir = frame * MathHelper.ToRadians(98);
                        fire.position = position;
                        fire.position.X += (float)Math.Cos(dir) * distance;
                        fire.position.Y += (float)Math.Sin(dir) * distance;
                    }
                    else
                    {
                        scale = (float)rand.NextDouble() * 0.8f;
                        distance = rand.Next(radius / 2, radius);
                        dir = MathHelper.ToRadians(rand.Next(0, 360));
                        fire.position = position;
                        fire.position.X += (float)Math.Cos(dir) * distance;
                        fire.position.Y += (float)Math.Sin(dir) * distance;
                    }
                    // Kept sprites drift upward at up to 1 unit per step, live 1 to 49 steps, and
                    // shrink by 1/10 to 1/49 of their start scale per step. Half get graphics.Y
                    // shifted by 40.
                    if (distance > minradius)
                    {
                        float rand2 = (float)rand.NextDouble() * 5 + 1;
                        float rand1 = MathHelper.ToRadians(rand.Next(0, 360));
                        fire.speed.X = 0;
                        fire.speed.Y = -(float)rand.NextDouble();
                        fire.scale = new Vector2(scale, scale);
                        fire.angle = rand1;
                        fire.deletetime = rand.Next(1, 50);
                        fire.scaleadd = new Vector2(-scale / rand.Next(10, 50));
                        if (rand.Next(0, 2) == 0)
                        {
                            fire.graphics.Y += 40;
                        }
                    }
                    else
                    {
                        fire.delete = true;
                    }
                }
            }
            /// <summary>
            /// Defaults used by the large type 0 shield; the constructor overrides them for the
            /// other variants.
            /// </summary>
            int minradius = 80, maxradius = 130;
            bool smallshield = false;
            /// <summary>
            /// Shared by every shield instance: the enemies already claimed, rebuilt on the static
            /// countdown below.
            /// </summary>
            public static List<Enemy> shielded;
            Enemy target;
            public static int shieldedcalculatetime = 0;
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                // Scale grows with spawnframe over 20 frames. While delete is set, the shield is
                // hidden on two frames out of every four. Its size becomes 1 + sin((1 -
                // spawnframe/20)·π/2), going from 1 at spawnframe 20 to 2 at 0.
                float deletesizemultiply = (float)spawnframe / 20f;
                if (delete) { if (spawnframe % 4 < 2) { return; } deletesizemultiply = 1f - (float)spawnframe / 20f; deletesizemultiply = 1f + (float)Math.Sin(deletesizemultiply * (float)Math.PI / 2); }
                if (enemytype == 0 && version >= 1 && !smallshield)
                {
                    // Three rings expand outward: the start offset cycles through [0, 0.5) every
                    // 25 frames, and each ring's scale follows sin of its phase, capped at 1. The
                    // lerp weight (1-loop)*2 is 1 at phase 0.5 and 0 at phase 1, so rings take on
                    // the shield colour as they reach full size.
                    for (float loop = (frame / 50f) % 0.5f; loop < 1.5f; loop += 0.5f)
                    {
                        float loop12 = (float)Math.Sin(MathHelper.Min(loop, 1f) * Math.PI / 2);
                        DrawBasic(spriteBatch, texture[0], position, new Rectangle(1792, 618, 256, 256),
                        shieldrotation, Vector2.One * (collisionradius[0] / 120f) * loop12 * deletesizemultiply,
                        Microsoft.Xna.Framework.Graphics.Color.Lerp(new Microsoft.Xna.Framework.Graphics.Color(color.X, color.Y, color.Z, alpha),
                        new Microsoft.Xna.Framework.Graphics.Color(0f, 1f, 0f, 0f), (1f - loop) * 2));
                    }
                    return;
                }
                if (enemytype == 1 && version >= 2)
                {
                    // The phase counts down instead, so the rings contract. The start lies in (0,
                    // 0.5], so two or three rings are drawn depending on the frame.
                    for (float loop = 0.5f - (frame / 60f) % 0.5f; loop < 1.5f; loop += 0.5f)
                    {
                        float loop12 = (float)Math.Sin(MathHelper.Min(loop, 1f) * Math.PI / 2);
                        DrawBasic(spriteBatch, texture[0], position, new Rectangle(1792, 618, 256, 256),
                        shieldrotation, Vector2.One * (collisionradius[0] / 120f) * loop12 * deletesizemultiply,
                        Microsoft.Xna.Framework.Graphics.Color.Lerp(new Microsoft.Xna.Framework.Graphics.Color(color.X, color.Y, color.Z, alpha),
                        new Microsoft.Xna.Framework.Graphics.Color(1f, 0f, 0f, 0f), (1f - loop) * 2));
                    }
                    return;
                }
                Vector3 belu = color;
                float belu2 = alpha;
                // For a clean screenshot the fire shield is drawn with fixed red at zero alpha
                // instead of its random flicker.
                if (Main.IsCleanScreenshot() && enemytype == 2)
                {
                    belu = new Vector3(1, 0, 0);
                    belu2 = 0;
                }
                if (enemytype == 2)
                {
                    // Extra fire-shield layer at 1.1 times the size, turning 2π/5 every third
                    // frame.
                    DrawBasic(spriteBatch, texture[0], position, new Rectangle(1792, 362, 256, 256),
                    frame / 3 * (float)Math.PI * 2 / 5, Vector2.One * (collisionradius[0] / 120f) * 1.1f * deletesizemultiply,
                    new Microsoft.Xna.Framework.Graphics.Color(belu.X, belu.Y, belu.Z, belu2));
                }
                DrawBasic(spriteBatch, texture[0], position, new Rectangle(1792, 618, 256, 256),
                    shieldrotation, Vector2.One * (collisionradius[0] / 120f) * deletesizemultiply,
                    new Microsoft.Xna.Framework.Graphics.Color(belu.X, belu.Y, belu.Z, belu2));
            }
            /// <summary>
            /// Rerolls the shimmer. Types 0 and 1 get a random colour, a whole-degree rotation and
            /// alpha in 0 to 1. Type 2 instead turns steadily by 0.1 rad per call and keeps alpha
            /// below 1/3. Its outer particle colour is rerolled only when timer is a multiple of 3.
            /// </summary>
            private void RandomShield()
            {
                if (enemytype < 2)
                {
                    if (enemytype == 0 && version == 1)
                    {
                        color = Main.RandomColorHSV(0.3f, 0.3f, 0, 0.7f, 1, 1, 1).ToVector3();
                    }
                    else
                    {
                        color = Main.RandomColorHSV(0, 1, 0, 0.5f, 1, 1, 1).ToVector3();
                    }
                    shieldrotation = MathHelper.ToRadians(rand.Next(0, 360));
                    alpha = (float)rand.NextDouble();
                }
                else
                {
                    color = Main.RandomColorHSV(-0.1f, 0.1f, 1, 1, 0, 1, 1).ToVector3();
                    shieldrotation += 0.1f;
                    if (timer % 3 == 0)
                    {
                        double belu = rand.NextDouble();
                        particlec.color1 = new Microsoft.Xna.Framework.Graphics.Color((byte)((double)255 * belu), (byte)0, (byte)((double)rand.Next(0, 255) * belu), (byte)255);
                    }
                    alpha = (float)rand.NextDouble() / 3f;
                }
            }
            /// <summary>
            /// A shot id already in hitby2 does not reach base.Damage again until it ages out after
            /// 45 frames: it returns HitPartial, or Miss when the godlaser collision info is
            /// present. The bigtoss info always misses. After a real hit, the base lists are moved
            /// into hitby2 and hittime2 and cleared.
            /// </summary>
            public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
            {
                if (CheckCollisionInfo("bigtoss") > 0) { return DamageRet.Miss; }
                if (hitby2.Contains(shotid))
                {
                    if (CheckCollisionInfo("godlaser") > 0) { return DamageRet.Miss; }
                    return DamageRet.HitPartial;
                }
                var belu = base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
                for (int i = 0; i < hitby.Count(); i++) { hitby2.Add(hitby[i]); hittime2.Add(hittime[i]); }
                hitby.Clear(); hittime.Clear();
                return belu;
            }
        }
        /// <summary>
        /// Enemy shot that coasts, curves toward a target point, then brakes and fades out.
        /// </summary>
        public class GehligrukaiLaser : EnemyShot
        {
            private int turndelay;
            private int acceltime;
            /// <summary>
            /// The shot coasts for 20 frames at startspeed, then accelerates from that turn point
            /// toward the target. The target offset is lengthened to at least 150 if shorter.
            /// acceltime is that length over travelspeed, at least 20. The acceleration comes from
            /// d = v·t + ½·a·t². For example, zero startspeed and an offset of 300 at travelspeed
            /// 10 give t = 30 and a = 300/450 ≈ 0.67.
            /// </summary>
            public GehligrukaiLaser(Vector2 position, Vector2 target, Vector2 startspeed, float travelspeed)
            {
                turndelay = 20;
                Vector2 turnpoint = position + startspeed * turndelay;
                Vector2 point = target - turnpoint;
                if (point != Vector2.Zero)
                {
                    if (DistanceSq(Vector2.Zero, point) < 150 * 150) { point.Normalize(); point *= 150; }
                }
                acceltime = (int)(Distance(Vector2.Zero, point) / travelspeed);
                if (acceltime < 20) { acceltime = 20; }
                acceleration = (point - startspeed * acceltime) / (0.5f * acceltime * acceltime);
                this.position = position;
                this.speed = startspeed;
                // turndelay now counts up from -20. Negative values mark the coast phase, and
                // acceltime is reached 20 frames after coasting ends.
                turndelay = -turndelay;
                reflectdamage = 30;
                base.piercing = true;
                Init();
            }
            public override void Update()
            {
                turndelay++;
                // Halfway point: acceleration flips and both it and speed drop to 80%, so the shot
                // brakes. A flash marks the turn. The shot is deleted at twice acceltime.
                if (turndelay == acceltime)
                {
                    acceleration = -acceleration;
                    acceleration *= 0.8f;
                    speed *= 0.8f;
                    for (int loop = 0; loop < 2; loop++)
                    {
                        Particle p = new Particle(position, Vector2.Zero, -1, 0, 2, Microsoft.Xna.Framework.Graphics.Color.White, Microsoft.Xna.Framework.Graphics.Color.Yellow, 0, 10);
                        p.rect = new Rectangle(961, 385, 62, 62);
                        p.colorbias = 0.5f;
                        p.draw = true;
                    }
                }
                if (turndelay >= acceltime * 2) { delete = true; }
                // Acceleration is zeroed only for the base update during the coast phase and then
                // restored, so the computed value survives until coasting ends.
                Vector2 belu = acceleration;
                if (turndelay < 0) { acceleration = Vector2.Zero; }
                Vector2 temppo = position;
                base.Update();
                acceleration = belu;
                // Fade factor: 1 until the last 10 frames, then falling linearly, e.g. 5 frames
                // before deletion gives 0.5. It thins the trail and gates the enemy hit.
                float ani = MathHelper.Clamp((float)(acceltime * 2 - turndelay) / 10f, 0, 1);
                Microsoft.Xna.Framework.Graphics.Color color = Microsoft.Xna.Framework.Graphics.Color.Yellow;
                // Trail streaks span the previous and new positions, scaled to the step length
                // (0.05 per unit) and angled along it. Side sparks fan out at ±0.7 rad.
                float amount = Distance(position, temppo) * 0.05f;
                float belu3 = AngleTo(position, temppo);
                new Particle((position + temppo) / 2, Vector2.Zero, 4, 1, 1, Microsoft.Xna.Framework.Graphics.Color.White, color, 0, 30, new Vector2(amount, 0.1f * ani), new Vector2(amount, 0), belu3);
                new Particle((position + temppo) / 2, Vector2.Zero, 12, 1, 1, Microsoft.Xna.Framework.Graphics.Color.Black, color, 0, 30, new Vector2(amount + 0.1f, 0.4f * ani), new Vector2(amount, 0), belu3, 5);
                float belu4;
                for (int i = -1; i <= 1; i += 2)
                {
                    belu4 = belu3 + i * 0.7f;
                    new Particle(position, AngleToVector(belu4) * 3 * ani, 4, 1, 1, Microsoft.Xna.Framework.Graphics.Color.White, color, 0, 10, new Vector2(0.6f, 0.2f * ani), new Vector2(0.3f, 0), AngleTo(position, temppo + AngleToVector(belu4) * 3), 0);
                    new Particle(position, AngleToVector(belu4) * 3 * ani, 12, 1, 1, Microsoft.Xna.Framework.Graphics.Color.Black, color, 0, 10, new Vector2(0.7f, 0.4f * ani), new Vector2(0.3f, 0), AngleTo(position, temppo + AngleToVector(belu4) * 3), 5);
                }
                // The hit point lies behind the shot, twice the last step back from its current
                // position.
                Vector2 pos = position + (temppo - position) * 2;
                // The plasma tag is present only during these collision calls and cleared right
                // after.
                collisioninfo.Add("plasma:2");
                if (!isPlayerControlled)
                {
                    if (!player.projectileimmune)
                    {
                        CollisionRadiusPlayer(pos, (int)(8), 15, owner);
                    }
                }
                else
                {
                    // Player-controlled shots hit enemies with reflectdamage only at full fade
                    // factor, not during the final fade-out frames.
                    if (ani == 1)
                    {
                        CollisionRadiusEnemy(pos, 15, reflectdamage, shotid, shottypes, true);
                    }
                }
                collisioninfo.Clear();
            }
        }
        /// <summary>
        /// Note: When deriving from this class, call Init() after any context-sensitive changes.
        /// Don't forget to set isEnemy to false for friendlies.
        /// </summary>
        public partial class DayeloBase : Enemy
        {
            /// <summary>
            /// Frame index 0 to 14 of a looping animation.
            /// </summary>
            private int animtimer;
            /// <summary>
            /// Sub-counter; animtimer advances when it exceeds animspeed, i.e. every animspeed+1
            /// updates.
            /// </summary>
            private int animtimerpart;
            public int animspeed = 3;
            private float wavetimer;
            public float rotation;
            public int graphicoffset;
            private float eyeangle;
            private Vector2 eyeoffset;
            public DayeloBase(int type, int subtype, Vector2 spawnposition)
            {
            }
            public DayeloBase() : base() { }
            /// <summary>
            /// Randomizes the wave phase, blink countdown and animation frame so several instances
            /// do not move in sync.
            /// </summary>
            public override void Init()
            {
                base.Init();
                wavetimer = MathHelper.ToRadians(rand.Next(0, 360));
                distort = new Particle(position, Vector2.Zero, 0, 0, 0, new Microsoft.Xna.Framework.Graphics.Color(1f, 1f, 0f, 0.2f), Microsoft.Xna.Framework.Graphics.Color.TransparentBlack, 1, 120, 1);
                blinktimer = rand.Next(10, 180);
                animtimer = rand.Next(0, 15);
                spikeimmune = true;
                acidimmune = true;
                lavaimmune = true;
            }
            private Particle distort;
            private float distortalpha = 0;
            private int blinktimer;
            public int eyegraphic = 0;
            public override void Update()
            {
                base.Update();
                animtimerpart++;
                // With animspeed 3 the frame advances every 4 updates, so the 15-frame loop takes
                // 60 updates.
                if (animtimerpart > animspeed)
                {
                    animtimerpart = 0;
                    animtimer++;
                    animtimer %= 15;
                }
                wavetimer += 0.1f;
                // Eye offset is a unit vector toward the nearest player with Y doubled, so the
                // eyes move further vertically. It resets to zero while the player is dead.
                eyeangle = AngleTo(position, GetNearestPlayer(position));
                eyeoffset = AngleToVector(eyeangle);
                eyeoffset.X *= 1;
                eyeoffset.Y *= 2;
                if (!player.alive) { eyeoffset = Vector2.Zero; }
                // Knockback is added after base.Update on every frame.
                position += knockback;
                distort.position = position;
                distort.currentframe = 0;
                // The halo fades in at 0.03 per frame, reaching 1 after 34 frames, with scale up
                // to 3. Once at 1 the scale is no longer touched.
                if (distortalpha < 1)
                {
                    distortalpha += 0.03f;
                    if (distortalpha >= 1) { distortalpha = 1; }
                    distort.scale1 = distortalpha * 3;
                }
                blinktimer--;
                // After passing below zero, the countdown restarts at 10 to 79, plus 30 for fakes.
                if (blinktimer < 0)
                {
                    blinktimer = rand.Next(10, 80);
                    if (isDayeloFake) { blinktimer += 30; }
                }
                if (isDayeloFake)
                {
                    // Fakes drop their aura on countdown values 6, 5, 1 and 0: two 2-frame
                    // flickers just before each reset. Non-fakes always keep it.
                    if (blinktimer == 0 || blinktimer == 1 || blinktimer == 5 || blinktimer == 6) { noaura = true; }
                    else { noaura = false; }
                }
                else
                {
                    noaura = false;
                }
            }
        }
    }
}
