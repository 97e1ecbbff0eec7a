/*
 * Runs the Indmai enemy, in two types chosen by enemytype. Type 0 is a blast mine that destroys
 * itself on touching the player or most other enemies and explodes over its radius. Type 1 is a
 * spinner whose lightning arms are LeetheeTripwire objects, created on the first Update, rotated
 * each frame and rebuilt after they are deleted. Both types ease lookingdir toward the player and
 * advance animframe, which drives the arm rotation. Editor options and the upgrade version set the
 * radius, arm count and spin direction.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class Indmai : Enemy
        {
            /// <summary>
            /// For type 0, the explosion radius. For type 1, the full arm length.
            /// </summary>
            private float radius = 100;

            private Vector2 lookingdir = Vector2.Zero;
            private float animframe;
            private float blinktimer;
            /// <summary>
            /// Created on the first Update, one entry per arm.
            /// </summary>
            private List<LeetheeTripwire> wires;
            private int numlightningarms = 2;
            /// <summary>
            /// Sign gives the spin direction. Its size is the speed factor set from version in
            /// SetOptionNum.
            /// </summary>
            private float rotdir = 1;
            private int shotid = NewShotID();

            public Indmai(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                enemytype = type;
                position = spawnposition;
                noithirandh = true;
                // Type 1 arms reach 150 + 100*version, so version 2 gives 350.
                if (type == 1)
                {
                    version = GetUpgradeVersion(nextversion);
                    radius = 150 + version * 100;
                    processoffscreen = true;
                    weapondroplist = new int[] { 5, 7 };
                }
                else
                {
                    processoffscreen = true;
                    weapondroplist = new int[] { 2, 7 };
                    immunetostomp = true;
                    criticalmessagewhenfrozen = true;
                }
                shotid = NewShotID();
                if (enemytype == 1) hitpoints = 50;
                if (enemytype == 0) processoffscreen = true;
                Init();
                // The enemy is registered only if it starts inside the play height or the level
                // loops vertically. layer puts it at the front of the list.
                if ((position.Y > 0 && position.Y < playheight) || loopvertically)
                {
                    if (layer) enemies.Insert(0, this);
                    else enemies.Add(this);
                }
            }
            public override void Init()
            {
                base.Init();
            }
            /// <summary>
            /// Skips the spawn animation and starts at full size.
            /// </summary>
            public override void Spawning()
            {
                spawnframe = 20;
                spawning = false;
            }
            public override void Death()
            {
                shotid = NewShotID(); // Make it stop damaging by resetting the shotID.
                base.Death();
            }
            public override void DeSpawning()
            {
                if (enemytype == 0)
                {
                    // The explosion uses the mine's radius and current shotid.
                    ExplodeDespawning(false, Color.Red, ParticleSp.FireColor.Orange, radius, shotid);
                }
                else
                {
                    spawning = false;
                    Sound.Play("explode", 0.4f, Main.RandUnit() * 0.3f + 0.7f, true, position);
                    // Spreads lightning particles at steps of π/10 around the circle. Each one's
                    // second direction is rotated 1 radian further, and all start 1.5× knockback
                    // behind the centre.
                    for (float i = 0; i < Math.PI * 2; i += (float)Math.PI / 10)
                    {
                        ParticleSp p = new ParticleSp(ParticleSpType.Lightning);
                        p.position2 = position - knockback * 1.5f;
                        p.speed = AngleToVector(i) * ((float)Main.rand.NextDouble() + 1);
                        p.speed2 = AngleToVector(i + 1) * ((float)Main.rand.NextDouble() + 1);
                        p.position = position - knockback * 1.5f + speed * 5;
                        p.laserwidth *= 4;
                        p.deletetime = Main.rand.Next(10, 25);
                        p.colortarget = new Color(0, (float)Main.rand.NextDouble(), 1);
                    }
                }
            }
            public override void Update()
            {
                if (enemytype == 0)
                {
                    // A fresh shot id every 30 frames lets the mine's collision test hit the same
                    // enemy again.
                    if (frame % 30 == 0) shotid = NewShotID();
                    // Destroys the mine when the player collision test returns 2. Outside boss
                    // levels it also does so when it touches an enemy, unless a Hixant exists or
                    // the enemy is an Indmai, a Gehligrukai or a type 1 Konthet.
                    if ((CollisionRadiusPlayer(position, 20, 0, this) == 2 || (!bosslevel && CollisionRadiusEnemy(position, 20, 0, shotid, new int[] { -1 }, true, 0, Vector2.Zero, this) != 0 && !HixantExists() && collidedid != null && collidedid.isEnemy && !(collidedid is Indmai) && !(collidedid is Gehligrukai) && !(collidedid is Konthet && collidedid.enemytype == 1)))) { hitpoints = 0; Death(); }
                    speed *= 0.95f;
                }
                Vector2 newtargetdir = player.position - position;
                newtargetdir.Normalize();
                // Normalizing a zero vector gives NaN when the enemy sits on the player, so the
                // direction is zeroed instead.
                if (Single.IsNaN(newtargetdir.X)) newtargetdir = new Vector2(0, 0);
                // Strength falls with distance and then gets +0.1. For example, 0 becomes 1, 250
                // becomes 0.6 and anything from 550 up becomes 0. lookingdir then moves 1/7 of the
                // way each frame.
                float mag = 1 - Distance(position, player.position) / 500f;
                mag += 0.1f;
                mag = MathHelper.Clamp(mag, 0, 1);
                newtargetdir *= mag;
                lookingdir += (newtargetdir - lookingdir) / 7;
                // The mine animates faster as the player nears, up to about 1.83 per frame. The
                // spinner runs at 2/3 in water or rain and 1/4 otherwise.
                if (enemytype == 0) animframe += 1 / 3f + mag * 3 / 2f;
                else
                {
                    if (IsUnderWater(position) || IsWeather(WeatherEffect.Rain)) animframe += 2 / 3f;
                    else animframe += 1 / 4f;
                }
                if (enemytype == 1)
                {
                    if (wires == null)
                    {
                        wires = new List<LeetheeTripwire>();
                        for (int i = 0; i < numlightningarms; i++)
                        {
                            LeetheeTripwire lt = new LeetheeTripwire(0, position, this);
                            lt.timer = 15;
                            lt.disableend = true;
                            wires.Add(lt);
                        }
                    }
                    for (int i = 0; i < numlightningarms; i++)
                    {
                        // A deleted arm counts up once per frame. After more than 5 frames it is
                        // replaced by a fresh wire, which is then handled in the same frame.
                        if (wires[i].delete) { wires[i].indmairespawntime++; if (wires[i].indmairespawntime > 5) { wires[i] = new LeetheeTripwire(0, position, this); wires[i].disableend = true; wires[i].timer = 15; } }
                        if (!wires[i].delete)
                        {
                            // The arms are spread evenly from -90°. With 2 arms they sit at -90°
                            // and 90°, and at 1/4 frame per tick they turn by about 1.4° per frame
                            // times rotdir.
                            float angle = MathHelper.ToRadians(rotdir * animframe * 90 / 16 + 360 * (i / (float)numlightningarms) - 90);
                            float armradius = radius;
                            float innerradius = 29;
                            {
                                float timeOnCharge = frame;
                                // The arm grows from 29 to radius over the first `radius` frames
                                // of the frame counter. For example, with radius 250 at frame 125
                                // it is lerp(29, 250, 0.5) = 139.5.
                                float fullycharged = timeOnCharge / radius;
                                fullycharged = MathHelper.Min(fullycharged, 1);
                                armradius = MathHelper.Lerp(innerradius, armradius, fullycharged);
                                // Adding to the timer whenever it drops below 6 keeps the wire
                                // active.
                                if (wires[i].timer < 6) { wires[i].timer += 9; }
                            }
                            Vector2 armstart = this.position + AngleToVector(angle) * innerradius;
                            Vector2 armend = this.position + AngleToVector(angle) * armradius;
                            float oldwireangle = AngleTo(wires[i].GetPos(), wires[i].GetPos2());
                            float newwireangle = AngleTo(armstart, armend);
                            // Both ends are moved by their difference from the target points.
                            wires[i].MoveStartPosition(armstart - wires[i].GetPos());
                            wires[i].MoveEndPosition(armend - wires[i].GetPos2());
                        }
                    }
                }
                // On every 8th frame, a non-blinking eye has a 1 in 30 chance to blink. The timer
                // of 1 or 2 drains by 0.1 per frame, so a blink lasts 10 or 20 frames.
                if (Main.rand.Next(0, 30) == 0 && blinktimer == 0 && frame % 8 == 0)
                {
                    blinktimer = Main.rand.Next(1, 3);
                }
                blinktimer -= 0.1f;
                if (blinktimer < 0) blinktimer = 0;
                base.Update();
            }
            public override string[] GetOptionStrings()
            {
                if (enemytype == 0) return new string[] { "Tiny", "Medium", "Large", "Freaking Huge" };
                return new string[] { "1 prong, clockwise", "2 prongs, clockwise", "3 prongs, clockwise", "4 prongs, clockwise", "1 prong, counterclockwise", "2 prongs, counterclockwise", "3 prongs, counterclockwise", "4 prongs, counterclockwise" };
            }
            public override void SetOptionNum(int num)
            {
                base.SetOptionNum(num);
                if (enemytype == 0)
                {
                    if (num == 0) radius = 50;
                    if (num == 1) radius = 100;
                    if (num == 2) radius = 150;
                    if (num == 3) radius = 200;
                }
                else
                {
                    if (inDatabase) numlightningarms = 3;
                    else numlightningarms = (num % 4) + 1;
                    // Options 0–3 spin clockwise and 4–7 spin counterclockwise. Each mirrored axis
                    // reverses the spin.
                    if (num <= 3) rotdir = 1;
                    else rotdir = -1;
                    if (IsLevelFlippedHorizontally()) rotdir *= -1;
                    if (IsLevelFlippedVertically()) rotdir *= -1;
                    // Higher versions have longer arms but spin slower. Version 0 keeps full
                    // speed, 1 gives 0.75 and 2 gives 0.5.
                    rotdir *= MathHelper.Lerp(1, 0.5f, version / 2f);
                }
            }
            public override string[] GetUpgradeStrings()
            {
                if (enemytype == 1) return new string[] { "Max Length", "Unchanged" };
                return base.GetUpgradeStrings();
            }
            public override int GetUpgradeVersionHard(int version, int upgradenum)
            {
                // Upgrade 0 sets version 2, the longest arms. Upgrade 1 keeps the current version.
                if (enemytype == 1) return new int[] { 2, version }[upgradenum];
                return base.GetUpgradeVersionHard(version, upgradenum);
            }
            public override void Delete()
            {
                base.Delete();
            }
            /// <summary>
            /// Returns point index of totalnum spaced evenly on a circle of the current radius,
            /// starting at angle 0.
            /// </summary>
            private Vector2 GetPoint(int index, int totalnum)
            {
                return AngleToVector((float)index / (float)totalnum * (float)Math.PI * 2) * radius;
            }
        }
    }
}
