/*
 * Handles how a bouncing bunny enemy comes off terrain and how bunnies form vertical stacks.
 * Bounce reflects the velocity about a wall direction found by GetWallAngle and applies per-type
 * speed rules. For enemytype 0 version 3 it also runs a three-step cycle of growing explosions,
 * and a stack base passes its bounce to every bunny resting on it through HitBottom. AdjustSpin
 * simulates the flight to the next predicted terrain hit and sets spin so the sprite turns toward
 * that wall. Stacks are chains through stackedOn, built by AccountForBunnyStacks using
 * TryCreateStack, with positions from GetStackPos, which walks down to the base with GetBaseBunny.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;

namespace kitty
{
    public partial class Main
    {
        public partial class Waihnt : Enemy
        {
            /// <summary>
            /// speedmult scales the current speed, angleadd tilts the outgoing direction and
            /// speedcap bounds the speed; isPlatform skips terrain sampling and uses a fixed 90
            /// degree wall angle instead.
            /// </summary>
            public void Bounce(Vector2 bounceposition, float speedmult, float angleadd, float speedcap, bool isPlatform)
            {
                // Stacked bunnies bounce with unchanged speed and no angle offset, so every bunny
                // in a stack reacts the same way.
                if (isBunnyStack)
                {
                    speedmult = 1f;
                    angleadd = 0f;
                }
                if (invisible)
                    angleadd *= 3f;
                // Type 0 from version 2 up also keeps its full speed on every bounce.
                if (enemytype == 0 && version >= 2)
                    speedmult = 1f;
                framesuntilshot = -60;
                float angle;
                float speedx;
                // The speed magnitude is scaled and then held between 1 and speedcap; e.g. speed 6
                // with speedmult 0.9 and speedcap 5 gives 5.4, clamped to 5.
                speedx = (float)Math.Sqrt(speed.X * speed.X + speed.Y * speed.Y);
                speedx *= speedmult;
                speedx = MathHelper.Clamp(speedx, 1f, speedcap);

                // The sampling radius grows with speed: speed 1 gives ceil(1.5)=2, a 5x5 square;
                // speed 5 gives ceil(3.5)=4, a 9x9 square.
                int radius = (int)Math.Ceiling(speedx / 2 + 1);

                float angle2;

                if (isPlatform)
                    angle2 = MathHelper.ToRadians(90);
                else
                    angle2 = GetWallAngle(bounceposition, radius);

                angle = AngleTo(Vector2.Zero, speed);

                // This simplifies to 2*angle2 - angle + pi: the incoming direction mirrored across
                // the wall direction, then reversed. E.g. with angle2 = pi/2 and an incoming angle
                // of pi/2 the result is 3pi/2, straight back out of the wall.
                angle = (float)((-2f * angle + 4f * angle2 + Math.PI) * 0.5f + Math.PI / 2f);

                angle += angleadd;

                // Keeps the outgoing direction within 1 radian of angle2 + pi, the direction
                // pointing straight out of the wall, which also limits how far angleadd can tilt
                // it.
                angle = MathHelper.Clamp(angle, angle2 + (float)Math.PI - 1f, angle2 + (float)Math.PI + 1f);

                if (!isSwirly())
                    spin = 0f;

                // These floors run after the clamp to at least 1, so the final minimum is 1.5, or
                // 2 for enemytype 2, even when speedcap is lower.
                if (speedx < 1.5f && enemytype != 2)
                    speedx = 1.5f;
                if (speedx < 2f && enemytype == 2)
                    speedx = 2f;

                speed = new Vector2((float)Math.Cos(angle) * speedx, (float)Math.Sin(angle) * speedx);

                // True when the wall angle is within 0.02 radians of 0 or pi, so the sampled
                // terrain lies along the X axis from the contact point; such hits get a Y kick of
                // -4, limited to -speedcap.
                if (Math.Abs(MathHelper.WrapAngle(angle2 + 1) - 1) < 0.02f || Math.Abs(MathHelper.WrapAngle(angle2) - Math.PI) < 0.02f)
                {
                    speed.Y -= 4f;
                    if (speed.Y < -speedcap)
                        speed.Y = -speedcap;

                    // With negative gravity, subtracting gravity*8 adds a positive Y term; e.g.
                    // gravity -0.1 adds 0.8.
                    if (enemytype == 0 && version >= 2 && gravity < 0)
                        speed.Y -= gravity * 8;
                }

                // Integer division makes the second argument 0 for versions 0 and 1 and 1 for
                // version 2. The shot is aimed along angle2 + pi, away from the wall. The same
                // collisionmult check also gates the version 3 branch below.
                if (enemytype == 0 && version < 3 && collisionmult > 0.6f && Randomized && !isFriendly)
                    PandemoniumShot(0, version / 2, position, angle2 + (float)Math.PI, true);

                // Version 3 cycles on bouncenum % 3 = 0, 1, 2: bounce speed 2, 4 or 6, blast size
                // 40, 60 or 80, no shake and then shakes of 8 and 16, and extra explode2 sounds on
                // steps 1 and 2. Stacked bunnies get only the speed change but still advance the
                // cycle.
                if (enemytype == 0 && version == 3 && collisionmult > 0.6f)
                {
                    float speed2 = bouncenum % 3 * 2f + 2f;
                    // Only the magnitude is replaced; the direction comes from the speed just
                    // reflected above.
                    speed = AngleToVector(AngleTo(Vector2.Zero, speed)) * speed2;

                    if (!isBunnyStack)
                    {
                        float boomsize = 40 + bouncenum % 3 * 20;

                        if (bouncenum % 3 > 0)
                            ShakeScreen(20, bouncenum % 3 * 8);

                        new Particle(position, Vector2.Zero,
                            1, 1f, 6f, new Color(40, 40, 80), Color.Black, rand.Next(-20, 21) / 10f, brickheight, 1);

                        new Particle(position, Vector2.Zero,
                            3, 1f, 6f, new Color(70, 70, 130), Color.Black, rand.Next(-20, 21) / 10f, brickheight, 1);

                        // Nine decorative particles in random directions, each with a random red
                        // channel.
                        for (int i = 0; i < 9; i++)
                        {
                            Vector2 vector2 = new Vector2((float)rand.NextDouble(), 1f);
                            float angle3 = MathHelper.ToRadians(rand.Next(0, 360));
                            new Particle(position, Vector2.Zero,
                                3, 0f, (float)rand.NextDouble() * 4f + 4f, new Color((byte)rand.Next(100, 255), (byte)255, (byte)100), Color.Black, 0f, rand.Next(10, 30), vector2, vector2, angle3);
                        }

                        // In Randomized mode the blast is replaced by two shots in opposite
                        // directions, and only the second passes true as its last argument. The
                        // cycle step sets the shot kind and its second argument, which is 0, 1/3
                        // or 2/3.
                        if (Randomized)
                        {
                            float angle3 = RandAngle();
                            for (int p = 0; p < 2; p++)
                            {
                                PandemoniumShot(bouncenum % 3, bouncenum % 3 / 3f, position, angle3 + (float)Math.PI * p, p == 1);
                            }
                        }
                        else
                        {
                            // Fire particles, 0, 3 or 6 by step: each is placed up to 49 pixels
                            // from the centre with a random drift of 1 to 4, lives 1 to 49, and
                            // has a scaleadd of -size divided by 10 to 49.
                            int times = bouncenum % 3 * 3;
                            for (int i = 0; i < times; i++)
                            {
                                float size = (float)rand.NextDouble() * 2f + 2f + bouncenum % 3;
                                ParticleSp thisparticle = new ParticleSp(ParticleSpType.Fire);
                                float speed4 = rand.Next(0, 50);
                                float angle4 = (float)MathHelper.ToRadians(rand.Next(0, 360));
                                thisparticle.position = position;
                                thisparticle.position.X += (float)Math.Cos(angle4) * speed4;
                                thisparticle.position.Y += (float)Math.Sin(angle4) * speed4;

                                speed4 = (float)rand.NextDouble() * 3f + 1f;
                                angle4 = (float)MathHelper.ToRadians(rand.Next(0, 360));
                                thisparticle.speed.X = (float)Math.Cos(angle4) * speed4;
                                thisparticle.speed.Y = (float)Math.Sin(angle4) * speed4;
                                thisparticle.scale = new Vector2(size, size);
                                thisparticle.angle = angle4;
                                thisparticle.deletetime = rand.Next(1, 50);
                                thisparticle.scaleadd = new Vector2(-size / rand.Next(10, 50));

                                if (bouncenum % 3 == 2)
                                    thisparticle.graphics.Y += 192;
                            }

                            // Burst particle sizes scale by boomsize / 95, e.g. 40/95 ≈ 0.42 on
                            // the smallest step; explodesize gives 20, 40 or 60 burst particles.
                            float explodesize = 20 + bouncenum % 3 * 20;
                            Color color3 = new Color(0, (byte)255, 0);
                            for (int i = 0; i < 5; i++)
                            {
                                new Particle(position, AngleToVector(RandAngle()) * (float)rand.NextDouble() * 3f, 0, 4f * (boomsize / 95f), rand.Next(10, 40) / 10f, Color.White, new Color(color3, 0), rand.Next(-10, 10), rand.Next(10, 35));
                            }
                            for (int i = 0; i < explodesize; i++)
                            {
                                Vector2 vector = AngleToVector(RandAngle()) * (float)rand.NextDouble() * 70f * (boomsize / 95f);
                                new Particle(position + vector, vector / 10f, 2, 5f * (boomsize / 95f), 0f, Color.White, color3, rand.Next(-10, 10), rand.Next(5, 30));
                            }

                            // The blast checks the player within boomsize, removes terrain in a
                            // circle 10 pixels smaller (30, 50 or 70), then checks the centre for
                            // a lava pillar.
                            CollisionRadiusPlayer(position, (int)boomsize, 15, this);
                            DestroyTerrainCircle(position, (int)boomsize - 10, 10, 3);
                            CheckIfExplosionCreatesLavaPillar(position);
                        }

                        Sound.Play("explode", 1f, 0f, true, position);
                        if (bouncenum % 3 > 0)
                            Sound.Play("explode2", 0.5f, 1f, true, position);
                        if (bouncenum % 3 > 1)
                            Sound.Play("explode2", 1f, 0f, true, position);
                    }
                    // Counted for every version 3 bounce that passes the collisionmult check,
                    // stacked or not.
                    bouncenum++;
                }

                // Only a stack base, which is stacked but rests on nothing, relays its bounce:
                // every other bunny whose chain ends at this one gets HitBottom. GetBaseBunny
                // returns null for unstacked bunnies, so they never match.
                if (isBunnyStack && stackedOn == null)
                {
                    for (int i = 0; i < enemies.Count(); i++)
                    {
                        if (enemies[i] is Waihnt && enemies[i] != this && ((Waihnt)enemies[i]).GetBaseBunny() == this)
                        {
                            enemies[i].HitBottom();
                        }
                    }
                }
            }
            /// <summary>
            /// Samples a square of side 2*radius+1 around the point and sums the offsets of all
            /// solid pixels. The angle of that sum points toward the mass of terrain. For a flat
            /// floor the X offsets cancel and only positive Y remains, so the angle points along
            /// +Y.
            /// </summary>
            public float GetWallAngle(Vector2 bounceposition, int radius)
            {
                Vector2 averagenormal = new Vector2();
                for (int j = -radius; j < radius + 1; ++j)
                {
                    for (int k = -radius; k < radius + 1; ++k)
                    {
                        if (TerrainCheckCamera(bounceposition + new Vector2(j, k)))
                        {
                            averagenormal += new Vector2(j, k);
                        }
                    }
                }
                return AngleTo(Vector2.Zero, averagenormal);
            }

            /// <summary>
            /// Predicts the next terrain hit by stepping copies of position and speed: half the
            /// speed per step, 0.025 added to Y speed each step, at most 800 steps. Spin is then
            /// set so graphicangle reaches the wall's angle by impact. If nothing is hit within 800
            /// steps, spin keeps its previous value and framesuntilcollision ends at the step
            /// count, at least 5.
            /// </summary>
            void AdjustSpin()
            {
                Vector2 tempposition = position;
                Vector2 tempspeed = speed;

                // The copied collision scale grows by 0.1 per step until it reaches 1, so the
                // first checks use the current, possibly smaller, hitbox.
                float tempcollisionmult = collisionmult;

                bool foundcollision = false;
                framesuntilcollision = 0;

                int timerthing = 0;

                while (!foundcollision && timerthing < 800)
                {
                    timerthing++;
                    for (int i = 0; i < collisionchecks.Count() && !foundcollision; i++)
                        if (TerrainCheckCamera(tempposition + collisionchecks[i] * tempcollisionmult))
                        {
                            // The floor of 5 keeps the divisor used below from falling under 2.
                            if (framesuntilcollision < 5)
                                framesuntilcollision = 5;

                            float speedx;
                            speedx = (float)Math.Sqrt(tempspeed.X * tempspeed.X + tempspeed.Y * tempspeed.Y);
                            // Speed is capped at 4 here, so the sampling radius is at most 3.
                            int bounceradius = 4;
                            if (speedx > bounceradius)
                                speedx = bounceradius;

                            int radius = (int)Math.Ceiling(speedx / 2 + 1);

                            float angle2 = GetWallAngle(tempposition + collisionchecks[i], radius);

                            // This is the gap between the wall angle and the current sprite angle,
                            // wrapped into [-pi, pi] so that by default the shorter turn is used.
                            spin = angle2 - graphicangle;
                            while (spin < -Math.PI)
                                spin += (float)Math.PI * 2f;
                            while (spin > Math.PI)
                                spin -= (float)Math.PI * 2f;

                            // Long flights can turn further. Above 200 steps, a coin flip adds a
                            // whole extra turn in the same direction. Otherwise, above 120 steps,
                            // a coin flip takes the long way round and flips the sign. Because of
                            // the else-if, a flight above 200 steps that loses the first flip
                            // still gets the second.
                            if (framesuntilcollision > 200 && rand.Next(0, 2) == 0)
                            {
                                if (spin > 0)
                                    spin += (float)Math.PI * 2f;
                                else
                                    spin -= (float)Math.PI * 2f;
                            }
                            else if (framesuntilcollision > 120 && rand.Next(0, 2) == 0)
                            {
                                if (spin < 0)
                                    spin += (float)Math.PI * 2f;
                                else
                                    spin -= (float)Math.PI * 2f;
                            }

                            // Type 1 from version 2 never lands without rotating: a near-zero spin
                            // becomes a full turn in a random direction.
                            if (enemytype == 1 && version >= 2)
                            {
                                if (Math.Abs(spin) < 0.01f)
                                {
                                    if (rand.Next(0, 2) == 0)
                                        spin += (float)Math.PI * 2f;
                                    else
                                        spin -= (float)Math.PI * 2f;
                                }
                            }

                            // The turn is spread over half the step count and then clamped to 0.2
                            // radians; e.g. a spin of pi/2 found at 40 steps gives about 0.079 per
                            // frame.
                            spin /= framesuntilcollision / 2;

                            spin = MathHelper.Clamp(spin, -0.2f, 0.2f);

                            foundcollision = true;
                        }

                    // This also runs on the step that found the hit, so the stored count ends one
                    // above the value used for spin.
                    framesuntilcollision++;

                    if (tempcollisionmult < 1)
                        tempcollisionmult += 0.1f;

                    tempposition += tempspeed / 2;

                    // Near the bottom of the play area, when screenbottomthreshold is not
                    // positive, the predicted path also gets -0.05 Y speed per step.
                    if (screenbottomthreshold <= 0 && tempposition.Y > playheight - 100)
                        tempspeed.Y -= 0.05f;

                    tempspeed.Y += 0.025f;
                }

                if (framesuntilcollision < 5)
                    framesuntilcollision = 5;
            }

            /// <summary>
            /// Type 0 gets the three bomber names; every other enemytype gets the second list.
            /// </summary>
            public override string[] GetAttackNames()
            {
                if (enemytype == 0)
                    return (new string[]
                        {
                             "0Bunny Bomber Bounce",
                            "1Bigger Bunny Bomber Bounce",
                            "2Biggest Bunny Bomber Bounce",
                        }
                    );
                return (new string[]
                    {
                        "0Shurikarrot",
                        "1Secret Squeaker",
                        "Vanishing Ninja Art",
                    }
                );
            }
            /// <summary>
            /// Only version 0 of types 0 and 1 lists its own two upgrade choices; every other case
            /// falls back to the base class.
            /// </summary>
            public override string[] GetUpgradeStrings()
            {
                if (enemytype == 0 && version == 0)
                    return (new string[]
                    {
                        "Gamma (No Gravity)",
                        "Beta (Spinny)",
                    }
                );
                if (enemytype == 1 && version == 0)
                    return (new string[]
                    {
                        "Gamma (Ninja)",
                        "Beta (Squeaky)",
                    }
                );
                return base.GetUpgradeStrings();
            }

            /// <summary>
            /// For version 0, upgrade index 0 maps to version 2 and index 1 to version 1, in the
            /// same order as the strings above; any other index throws IndexOutOfRangeException.
            /// The parameter version hides the field of the same name.
            /// </summary>
            public override int GetUpgradeVersionHard(int version, int upgradenum)
            {
                if (version == 0)
                    return (new int[]
                    {
                        2,
                        1,
                    }
                    )[upgradenum];
                else
                    return base.GetUpgradeVersionHard(version, upgradenum);
            }

            /// <summary>
            /// Walks stackedOn down to the bunny that rests on nothing. It returns null when this
            /// bunny is not in a stack and returns itself when it is the base.
            /// </summary>
            public Waihnt GetBaseBunny()
            {
                if (!isBunnyStack)
                    return null;

                Waihnt base2 = this;
                while (base2.stackedOn != null)
                {
                    base2 = base2.stackedOn;
                }
                return base2;
            }

            /// <summary>
            /// Counts the links down to the base: 0 for the base or an unstacked bunny, 1 for the
            /// bunny directly on the base.
            /// </summary>
            public int GetStackHeight()
            {
                if (!isBunnyStack)
                    return 0;

                int height = 0;

                Waihnt top = this;
                while (top.stackedOn != null)
                {
                    top = top.stackedOn;
                    height++;
                }

                return height;
            }

            /// <summary>
            /// Each level sits 30 pixels lower in Y than the one below it; e.g. height 2 on a base
            /// at (100, 500) gives (100, 440).
            /// </summary>
            public Vector2 GetStackPos()
            {
                if (!isBunnyStack)
                    return position;

                return GetBaseBunny().position + new Vector2(0, GetStackHeight() * -30);
            }

            /// <summary>
            /// Finds a Waihnt to rest on: its frame differs by less than 5, it lies within 10
            /// pixels (squared distance under 100) of the point 30 pixels further along Y from this
            /// bunny, and no Waihnt already names it as stackedOn. The first match in enemies order
            /// wins and null means none. A bunny cannot match itself, because its own position is
            /// 30 pixels from that point.
            /// </summary>
            public Waihnt TryCreateStack()
            {
                for (int i = 0; i < enemies.Count(); i++)
                {
                    if (enemies[i] is Waihnt && Math.Abs(frame - enemies[i].frame) < 5)
                    {
                        Waihnt otherBunny = (Waihnt)enemies[i];

                        if (DistanceSq(position + new Vector2(0, 30), otherBunny.position) < 100f)
                        {
                            bool occupied = false;
                            for (int j = 0; j < enemies.Count(); j++)
                            {
                                if (enemies[j] is Waihnt && ((Waihnt)enemies[j]).stackedOn == otherBunny)
                                {
                                    occupied = true;
                                }
                            }

                            if (!occupied)
                                return otherBunny;
                        }
                    }
                }
                return null;
            }

            /// <summary>
            /// Rebuilds stack links across enemies. In editmode the list is first refilled from
            /// enemyqueue, with Waihnt entries respawned, and all stack data is cleared so stacks
            /// come only from the current placement. Each unstacked Waihnt then tries to link to a
            /// bunny below it, and the upper one snaps to its stack position. At the end the
            /// affected slots are reordered by Y, and in editmode the matching queue entries are
            /// reordered too.
            /// </summary>
            public static void AccountForBunnyStacks()
            {
                if (editmode)
                {
                    enemies.Clear();
                    for (int i = 0; i < enemyqueue.Count(); i++)
                    {
                        if (enemyqueue[i].enemy is Waihnt)
                            enemyqueue[i].RespawnEnemy();

                        enemies.Add(enemyqueue[i].enemy);
                    }
                }

                // Indices into enemies of bunnies that joined a stack during this call; each is
                // added only once, when its isBunnyStack flips to true.
                List<int> used = new List<int>();

                if (editmode)
                {
                    for (int i = 0; i < enemies.Count(); i++)
                    {
                        if (enemies[i] is Waihnt)
                        {
                            ((Waihnt)enemies[i]).isBunnyStack = false;
                            ((Waihnt)enemies[i]).stackedOn = null;
                        }
                    }
                }

                for (int i = 0; i < enemies.Count(); i++)
                {
                    // Bunnies already resting on another are skipped, so a call outside editmode
                    // only adds new links.
                    if (enemies[i] is Waihnt && ((Waihnt)enemies[i]).stackedOn == null)
                    {
                        Waihnt bunny = (Waihnt)enemies[i];

                        bunny.stackedOn = bunny.TryCreateStack();

                        if (bunny.stackedOn != null)
                        {
                            if (!bunny.isBunnyStack)
                            {
                                bunny.isBunnyStack = true;
                                used.Add(i);
                            }
                            if (!bunny.stackedOn.isBunnyStack)
                            {
                                bunny.stackedOn.isBunnyStack = true;
                                for (int j = 0; j < enemies.Count(); j++)
                                {
                                    if (enemies[j] == bunny.stackedOn)
                                    {
                                        used.Add(j);
                                    }
                                }
                            }

                            // Uses the base's current position, so the bunny is placed 30 pixels
                            // per level from its base in Y.
                            bunny.position = bunny.GetStackPos();
                        }
                    }
                }

                // Sorting the indices keeps slot order for the swaps below.
                used.Sort();

                if (editmode)
                {
                    // Recomputes stack positions for the recorded bunnies in repeated passes
                    // before they are copied to the queue.
                    for (int j = 0; j < used.Count(); j++)
                    {
                        for (int k = 0; k < used.Count() - 1; k++)
                        {
                            enemies[used[k]].position = ((Waihnt)enemies[used[k]]).GetStackPos();
                        }
                    }

                    // Collects the queue slots whose enemy is a recorded bunny and gives each the
                    // bunny's position.
                    List<int> eusedID = new List<int>();
                    for (int i = 0; i < used.Count(); i++)
                    {
                        int usedi = used[i];
                        for (int j = 0; j < enemyqueue.Count(); j++)
                        {
                            if (enemyqueue[j].enemy == enemies[usedi])
                            {
                                enemyqueue[j].position = enemies[usedi].position;
                                eusedID.Add(j);
                            }
                        }
                    }

                    // Bubble sort over those queue slots by ascending Y; only entries in these
                    // slots move, and the rest of the queue keeps its order.
                    for (int j = 0; j < eusedID.Count(); j++)
                    {
                        for (int k = 0; k < eusedID.Count() - 1; k++)
                        {
                            if (enemyqueue[eusedID[k]].position.Y > enemyqueue[eusedID[k + 1]].position.Y)
                            {
                                EnemyQueue temp = enemyqueue[eusedID[k + 1]];
                                enemyqueue[eusedID[k + 1]] = enemyqueue[eusedID[k]];
                                enemyqueue[eusedID[k]] = temp;
                            }
                        }
                    }
                }

                // The same bubble sort on enemies, so the recorded slots hold their bunnies in
                // ascending Y order. stackedOn holds references, not indices, so the links survive
                // the swaps.
                for (int j = 0; j < used.Count(); j++)
                {
                    for (int k = 0; k < used.Count() - 1; k++)
                    {
                        if (enemies[used[k]].position.Y > enemies[used[k + 1]].position.Y)
                        {
                            Enemy temp = enemies[used[k + 1]];
                            enemies[used[k + 1]] = enemies[used[k]];
                            enemies[used[k]] = temp;
                        }
                    }
                }
            }
        }
    }
}
