/*
 * Runs the boss's attack timeline and the projectiles it fires. AttackScripts reads coreattack and
 * uses coretimer as a step counter: each pattern branch sets movetarget and movespeed, draws
 * converging charge particles through Charge, spawns AekrosShot projectiles at fixed timer values,
 * and calls NewAttack once its timeline ends. NewAttack resets coretimer to zero, records the
 * finished pattern in two histories and picks the next one under rules tied to chargemeter,
 * coreattacknum and the history lists. OnPlayerHit, OnPlayerAbsorb and Damage move chargemeter and
 * spawn AekrosAbsorb pickups. AekrosShot stores an optional constant acceleration and emits burst
 * particles and sound when ShotEffect is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class Aekros : Enemy
        {
            /// <summary>
            /// Amount OnPlayerHit subtracts from chargemeter on each hit. It is also the offset
            /// below maxchargemeter that OnPlayerHit uses as a floor.
            /// </summary>
            private static float supermeterdamage = 0.08f;
            /// <summary>
            /// Of these states, Damage in this file checks only Normal, and uses it to decide
            /// whether a hit spawns an absorb pickup.
            /// </summary>
            public enum CoreAction
            {
                Swoop,
                FlyAway,
                Normal,
                Dead,
                Intro,
            }
            /// <summary>
            /// NewAttack draws the next attack by casting rand.Next(0, 10) to this enum, so the
            /// draw depends on the order of these ten members and on there being exactly ten.
            /// Adding or reordering members changes which attacks can be drawn.
            /// </summary>
            public enum CoreAttack
            {
                Rapidfire,
                Bigshot,
                Swoop,
                Spiral,
                Arrow,
                Spray,
                Bigtunnel,
                Cross,
                Pinball,
                Explode
            }
            /// <summary>
            /// Draws particles that converge on the boss, but only while coretimer lies in [start,
            /// end], so callers can invoke it every step and schedule it purely by these bounds.
            /// </summary>
            void Charge(Color pcolor1, Color pcolor2, float radius, int start, int end)
            {
                if (coretimer < start || coretimer > end)
                    return;
                // The ring radius shrinks linearly from radius at start to zero at end. For
                // example, with radius 400, start 1 and end 50, the radius is 400 at step 1, about
                // 204 at step 25 and 0 at step 50.
                float dist = (1 - (float)(coretimer - start) / (end - start)) * radius;
                // Distance the ring contracts per step. The particles below move inward at half
                // this rate.
                float speedi = radius / (end - start);
                int num = 5;
                for (int i = 0; i < num; i++)
                {
                    // The spokes turn with frame, which makes the streaks spin as they close in.
                    float angle = i * MathHelper.Pi * 2 / 4 + frame / 3f;
                    Vector2 v = AngleToVector(angle) * dist;
                    Vector2 v2 = AngleToVector(angle) * 5f * RandUnit();
                    float speed = 3;
                    Color c = pcolor2;
                    Particle p = new Particle(position + v, v2 - AngleToVector(angle) * speedi / 2f, 4, 0, speed, pcolor1, c, 0, 20, new Vector2(1, 0.3f), new Vector2(1, 0), AngleTo(Vector2.Zero, v));
                }
                // A random starting angle keeps the 30-particle ring from lining up the same way
                // on every step.
                float angleoffset = RandAngle();
                for (int i = 0; i < 30; i++)
                {
                    float angle = i * MathHelper.Pi * 2 / 30 + angleoffset;
                    Vector2 v = AngleToVector(angle) * dist;
                    Particle p = new Particle(position + v, AngleToVector(angle) * -speedi / 2f, 4, 1, 1, pcolor1, pcolor2, 0, 10, new Vector2(0, 1), new Vector2(1, 0), AngleTo(Vector2.Zero, v));
                }
            }
            public void AttackScripts()
            {
                // The screen margins are divided by camerazoom to convert them to world units. For
                // example, at zoom 1 on a 720-high screen, marginy is 70 and boundy is 650. Most
                // patterns below keep movetarget between these bounds.
                int marginx = 30;
                float minx = marginx / camerazoom;
                float maxx = (screenwidth - marginx) / camerazoom;
                float marginy = (marginx + 40) / camerazoom;
                float boundy = (screenheight - marginx - 40) / camerazoom;
                // Rapidfire : Shotgun spam
                if ((int)coreattack == (int)CoreAttack.Rapidfire)
                {
                    // One cycle is 50 rest steps plus two volleys 15 steps apart, which gives
                    // restperiod = 80.
                    int spriodt = 50;
                    int rounds = 2;
                    int rt = 15;
                    int restperiod = spriodt + rounds * rt;
                    // Cycles start at steps 1, 81, 161 and 241. At 241, coretimer / 80 is 3, so
                    // the pattern ends after three cycles.
                    if (coretimer % restperiod == 1)
                    {
                        if (coretimer / restperiod >= 3)
                        {
                            NewAttack();
                        }
                        else
                        {
                            // Starting movetarget at the current position forces at least one
                            // random pick. The threshold drops by one on each retry, so the loop
                            // ends after at most about 300 picks even when no far point is found.
                            movetarget = position;
                            for (int tries = 300; Distance(position, movetarget) < tries; tries--)
                            {
                                // rand.Next excludes its upper bound, so X falls in 600..849.
                                movetarget.X = rand.Next(600, 850);
                                movetarget.Y = rand.Next((int)(marginy + 50), (int)(boundy - 50));
                            }
                            // Equals 0.05. The same 6/60/2 form recurs below.
                            movespeed = 6f / 60 / 2;
                        }
                    }
                    // Within each cycle, the volleys fire at steps 50 and 65. Each volley sends
                    // three shots at -0.6, 0 and +0.6 radians around the player direction, and the
                    // second volley is one unit slower because the speed subtracts o.
                    for (int o = 0; o < rounds; o++)
                        if (coretimer % restperiod == spriodt + rt * o)
                        {
                            for (int i = -1; i <= 1; i++)
                            {
                                // Only the centre shot of each spread plays the burst effect and
                                // sound.
                                AekrosShot p = new AekrosShot(position, AngleToVector(AngleTo(position, player.positioncenter()) + i * .6f + RandUnit() * .1f) * (6 + RandUnit() - o), 1, coreattack, this);
                                if (i == 0)
                                    p.ShotEffect(true);
                            }
                        }
                }

                // Big shots
                if (coreattack == CoreAttack.Bigshot)
                {
                    // The boss moves to a fresh random point at steps 1, 61 and 121, ahead of each
                    // of the three shots.
                    if (coretimer == 1 || coretimer == 60 + 1 || coretimer == 60 + 60 + 1)
                    {
                        movetarget = position;
                        for (int tries = 300; Distance(position, movetarget) < tries; tries--)
                        {
                            movetarget.X = rand.Next(600,850);
                            movetarget.Y = rand.Next((int)(marginy + 50), (int)(boundy - 50));
                        }
                        movespeed = 4f / 60 / 2;
                    }
                    // Each charge ends on the step its shot fires (50, 110, 170). The second
                    // charge window starts at brickheight.
                    Charge(Color.White, new Color(255,255,0), 400, 1, 50);
                    Charge(Color.White, new Color(255,255,0), 400, brickheight, 60 + 50);
                    Charge(Color.White, new Color(255,255,0), 400, 60 + 60, 60 + 110);
                    if (coretimer == 50 || coretimer == 60 + 50 || coretimer == 60 + 110)
                    {
                        // A single size-3 shot aimed at the player's centre at speed 8.
                        AekrosShot p = new AekrosShot(position, AngleToVector(AngleTo(position, player.positioncenter())) * 8, 3, coreattack, this);
                        p.ShotEffect(true);
                        Sound.Play("laser4", 1f, 0f, true, position);
                        Sound.Play("laser4", 0.5f, 0f, true, position);
                    }

                    // The pattern ends at step 200, 30 steps after the last shot.
                    if (coretimer >= 60 + 60 + 60 + 20)
                    {
                        NewAttack();
                    }
                }
                // Big tunnel
                if (coreattack == CoreAttack.Bigtunnel)
                {
                    // Each round is 50 steps long: a charge over steps 1..40 of the round, then a
                    // volley at step 40. The rounds fire at 40, 90, 140, 190 and 240, and the
                    // pattern ends once coretimer passes 270.
                    int m = 50;
                    for (int i = 0; i <= 4; i++)
                        Charge(Color.White, new Color(255, 0, 255), 500, 1 + i * m, m - 10 + i * m);
                    // Vertical target is half of (boundy - marginy). For example, it is 290 for
                    // marginy 70 and boundy 650.
                    movetarget = new Vector2(800, (boundy - marginy) / 2);
                    movespeed = 4f / 60 / 2;
                    if (coretimer % m == m - 10)
                    {
                        int round = coretimer / m;
                        // The variation's parity shifts which rounds get two shots and which get
                        // three.
                        round += coreattackvariation % 2;
                        // An even round fires i = -1 and 1. An odd round fires i = -2, 0 and 2, so
                        // the gaps alternate between volleys. Each shot starts at (7, 7i) and
                        // bends toward (-6, 0) over brickheight steps.
                        for (int i = round % 2 == 0 ? -1 : -2; i <= 2; i += 2)
                        {
                            AekrosShot p = new AekrosShot(position, new Vector2(7, i * 7), new Vector2(-6, 0), brickheight, 3, coreattack, this);
                            if (i == 1 || i == 0)
                                p.ShotEffect(true);
                        }
                        // Every volley also freezes the game for 3 frames and shakes the screen,
                        // on top of playing two laser sounds.
                        FreezeForFrames(3);
                        ShakeScreen(10, 10f);
                        Sound.Play("laser4", 1f, -0.3f, true, position);
                        Sound.Play("laser4", 1f, 0f, true, position);
                    }
                    if (coretimer > m * 4 + 70)
                        NewAttack();
                }
                // Spiral
                if (coreattack == CoreAttack.Spiral)
                {
                    int chargetime = 20;
                    int period = 9;
                    int startencirclewait = 5;
                    int encircletime = 22;
                    movetarget = new Vector2((maxx - minx) / 2, (boundy - marginy) / 2);
                    movespeed = 4f / 60 / 2;
                    // While the boss is more than 20 units from the centre (400 is 20 squared),
                    // coretimer is held at 0, so the firing schedule starts only after arrival.
                    if (DistanceSq(position, movetarget) > 400f)
                    {
                        coretimer = 0;
                    }
                    else if (coretimer >= chargetime && (coretimer - chargetime) % period == 0)
                    {
                        // t is the volley index, with volleys every 9 steps from step 20 on.
                        int t = (coretimer - chargetime) / period;
                        // For t up to 5, the rotation is 0. It then rises to 1 at t = 27, turning
                        // the pair of opposite shots by up to 1.5 pi in the direction given by the
                        // variation's sign.
                        float lerp = ((float)(t - startencirclewait) / encircletime);
                        lerp = MathHelper.Clamp(lerp, 0, 1);
                        float slightvariation = coreattackvariation % 2;
                        slightvariation = (slightvariation * 2 - 1);
                        for (int i = -1; i <= 1; i += 2)
                        {
                            AekrosShot asgfdgh =  new AekrosShot(position, RotateVectorAroundPoint(new Vector2(0, i) * 8, Vector2.Zero, lerp * MathHelper.Pi * 1.5f * slightvariation), 1.5f, coreattack, this);
                            // On even volleys only one shot gets the effect, and the side
                            // alternates: t = 0 picks i = -1, t = 2 picks i = 1, and so on.
                            if (t % 2 == 0)
                            {
                                int active = ((t / 2) % 2);
                                active *= 2;
                                active -= 1;
                                if (i == active)
                                    asgfdgh.ShotEffect(true);
                            }
                        }
                        // The pattern ends on the volley where t reaches 27.
                        if (t >= startencirclewait + encircletime)
                            NewAttack();
                    }
                }
                // Arrow
                if (coreattack == CoreAttack.Arrow)
                {
                    Charge(Color.White, Color.Yellow, 400, 1, 39);
                    int dt = 3;
                    movetarget = new Vector2(800, (boundy - marginy) / 2);
                    // The boss settles halfway between the arena's vertical target and the
                    // player's current height.
                    movetarget.Y += (player.positioncenter().Y - movetarget.Y) / 2;
                    movespeed = 3f / 60 / 2;
                    if (coretimer % 24 == 24-1)
                    {
                        // Operator precedence makes this (coretimer / 24) - 1. Step 23 gives s =
                        // -1 and is skipped, step 47 gives s = 0, and step 191 gives s = 7.
                        int s = coretimer / 24-1;
                        int t = s;
                        if (s >= 0)
                        {
                            // With dt = 3, volleys s = 0..6 fire. s = 7 is an empty beat, and s =
                            // 8 (step 215) ends the pattern.
                            if (s >= (dt*2 + 1))
                            {
                                if (s >= dt*2 + 2)
                                    NewAttack();
                            }
                            else
                            {
                                // This folds s into the spread t = 0, 1, 2, 3, 2, 1, 0, so the
                                // vertical opening widens and then narrows, forming the arrow
                                // shape.
                                if (s >= dt)
                                    t = dt * 2 - t;
                                    for (int i = -1; i <= 1; i += 2)
                                    {
                                        // At t = 0 both shots would be identical, so only the i =
                                        // 1 shot fires.
                                        if (i == 1 || t > 0)
                                        {
                                            // The shot starts with a vertical speed of ±3t and
                                            // straightens toward leftward motion of about 6 over
                                            // brickheight steps.
                                            AekrosShot p = new AekrosShot(position, new Vector2(7, i * 3 * t), new Vector2(-6 + RandUnit() * 0.5f, 0), brickheight, 1, coreattack, this);
                                            if (i == 1)
                                                p.ShotEffect(true);
                                        }
                                    }
                            }
                        }
                    }
                }
                // Swoop
                if (coreattack == CoreAttack.Swoop)
                {
                    // Maps the variation's parity to -1 or +1, which mirrors the swoop vertically.
                    int slightvariation = coreattackvariation % 2;
                    slightvariation = (slightvariation * 2 - 1);
                    if (coretimer == 1)
                    {
                        // At +1 the boss starts in the bottom-right corner. At -1 it starts in the
                        // top-right corner.
                        if (slightvariation == 1)
                        {
                            movetarget = new Vector2(maxx - 50, boundy - 50);
                        }
                        else
                        {
                            movetarget = new Vector2(maxx - 50, marginy + 50);
                        }
                        movespeed = 8f / 60 / 2;
                    }
                    int chargetime = 50;
                    int swoopduration = 180;
                    Charge(Color.White, Color.White, 1000, 1, chargetime);
                    Charge(Color.White, Color.White, 700, 1, chargetime);
                    // A sound plays every third step. Its pitch rises until step 70. Its volume, 3
                    // - 3·coretimer/230 clamped to [0,1], stays full until about step 153 and
                    // reaches 0 at 230.
                    if (coretimer % 3 == 0)
                    {
                        float lerp = (float)coretimer / (chargetime + 20);
                        lerp = MathHelper.Clamp(lerp, 0, 1);
                        float volume = (float)coretimer / (chargetime + swoopduration);
                        volume = MathHelper.Clamp(3-volume*3, 0, 1);
                        Sound.Play("laser1", volume, -1f + lerp * 2, true, position);
                        Sound.Play("laser1", volume, -1f + lerp, true, position);
                    }
                    if (coretimer >= chargetime && coretimer < chargetime + swoopduration)
                    {
                        movespeed = 0.04f;
                        float lerp = (float)(coretimer - chargetime) / swoopduration;
                        // lerp2 runs from 1 to -1 across the swoop. The Lerp toward its sign
                        // pushes values outward, for example 0.5 becomes 0.75, so the boss lingers
                        // near each edge and crosses the middle quickly.
                        float lerp2 = 1 - lerp * 2;
                        lerp2 = MathHelper.Lerp(lerp2, Math.Sign(lerp2), Math.Abs(lerp2));
                        lerp2 = MathHelper.Clamp(lerp2, -1, 1);
                        movetarget.Y = (boundy + marginy) / 2;
                        // The vertical target swings from one edge to the other around the
                        // midpoint of marginy and boundy, on the side chosen by slightvariation.
                        movetarget.Y += (boundy - 50 - movetarget.Y) * lerp2 * slightvariation;
                        // 2·sin(1.2·pi·lerp) passes 1 early and turns negative after lerp ≈ 0.83.
                        // After clamping, the boss dashes up to 800 units left, holds there, and
                        // returns to the right edge for the final part.
                        float lerp3 = (float)Math.Sin(lerp * MathHelper.Pi * 1.2f) * 2;
                        lerp3 = MathHelper.Clamp(lerp3 * 1.1f, 0, 1);
                        movetarget.X = (maxx - 50 - lerp3 * (800));
                    }
                    int m = 3;
                    int t = 10;
                    // Fires seven volleys, at steps 110 through 170 in steps of 10, centred on the
                    // middle of the swoop at step 140.
                    for (int o = -m; o <= m; o++)
                        if (coretimer == chargetime + swoopduration / 2 + o * t)
                        {
                            for (int i = 0; i < 4; i++)
                            {
                                // Four shots 90 degrees apart, with the first one aimed at the
                                // player.
                                AekrosShot p = new AekrosShot(position, AngleToVector(AngleTo(position, player.positioncenter()) + i * MathHelper.Pi / 2) * 5, 1, coreattack, this);
                                if (i == 0)
                                    p.ShotEffect(true);
                            }
                        }
                    // The pattern ends after step 230.
                    if (coretimer > chargetime + swoopduration)
                    {
                        NewAttack();
                    }
                }
                // Spray
                if (coreattack == CoreAttack.Spray)
                {
                    Charge(Color.White, Color.Yellow, 500, 1, 40);
                    if (coretimer == 1)
                    {
                        movetarget = position;
                        for (int tries = 300; Distance(position, movetarget) < tries; tries--)
                        {
                            movetarget.X = rand.Next(600, 850);
                            movetarget.Y = rand.Next((int)(marginy + 50), (int)(boundy - 50));
                        }
                        // The new target is halfway between the random far point and the current
                        // position, so this move is shorter.
                        movetarget = Vector2.Lerp(movetarget, position, 0.5f);
                        movespeed = 6f / 60 / 2;
                    }
                    if (coretimer >= 40)
                    {
                        int s = 3;
                        int e = 24;
                        float extraoffset = 0;
                        // Fires 24 shots, one every 3 steps from step 40. Each shot advances 1/30
                        // of a turn, so the spray covers 288 degrees, clockwise or
                        // counter-clockwise according to the variation.
                        for (int o = 0; o < e; o++)
                        {

                            if (coretimer - 40 == o * s)
                            {
                                int slightvariation = coreattackvariation % 2;
                                slightvariation = (slightvariation * 2 - 1);
                                float angle = extraoffset + ( MathHelper.TwoPi * o / 30 * slightvariation);
                                // Even shots are larger (0.8) and play the effect. Odd shots are
                                // smaller (0.5) and silent.
                                AekrosShot p = new AekrosShot(position, AngleToVector(angle) * (5f + RandUnit() * 1.5f), o % 2 == 0 ? 0.8f : 0.5f, coreattack, this);
                                if (o % 2 == 0)
                                    p.ShotEffect(true);
                            }
                        }
                        // The pattern ends after step 142.
                        if (coretimer > 40 + e * s + 30)
                            NewAttack();
                    }
                }
                if (coreattack == CoreAttack.Cross)
                {
                    if (coretimer == 1)
                    {
                        movetarget = position;
                        for (int tries = 300; Distance(position, movetarget) < tries; tries--)
                        {
                            movetarget.X = rand.Next(600, 850);
                            movetarget.Y = rand.Next((int)(marginy + 50), (int)(boundy - 50));
                        }
                        // The random Y is overwritten: only the random X survives. The boss moves
                        // halfway between the player's height and the arena middle.
                        movetarget.Y = player.positioncenter().Y;
                        movetarget.Y = MathHelper.Lerp(movetarget.Y, (boundy + marginy) / 2, 0.5f);
                        movespeed = 6f / 60 / 2;
                    }
                    int times = 4;
                    int begin = 40;
                    int period = 10;
                    Charge(Color.White, new Color(0,255,0), 500, 1, 40);
                    // The second, wider charge runs to step 50, the end of the second volley's
                    // step.
                    Charge(Color.White, new Color(0, 255, 0), 600, 1, 40 + (times - 3) * period);
                    // Volleys fire at steps 40, 50, 60 and 70. Each is a mirrored pair that starts
                    // with a vertical speed of ±10 and bends to ±4 over brickheight steps. The
                    // leftward speed drops from 6 to 3 across the volleys, so the pairs cross at
                    // different distances.
                    for (int i = 0; i < times; i++)
                    {
                        if (coretimer == begin + i * period)
                        {
                            for (int j = -1; j <= 1; j+=2)
                            {
                                float mod = 6 - i;
                                AekrosShot p = new AekrosShot(position, new Vector2(-mod, j * -10), new Vector2(-mod, j * 4), brickheight, 1, coreattack, this);
                                // The effect alternates between the two sides: on even volleys it
                                // goes to the j = -1 shot, on odd volleys to the j = 1 shot.
                                if ((j == 1) ^ (i % 2 == 0))
                                    p.ShotEffect(true);
                            }
                        }
                    }
                    // The pattern ends after step 150.
                    if (coretimer > begin + period * times + 70)
                        NewAttack();
                }
                // Pinball
                if (coreattack == CoreAttack.Pinball)
                {
                    if (coretimer == 1 || coretimer == 60 + 1)
                    {
                        movetarget = position;
                        for (int tries = 300; Distance(position, movetarget) < tries; tries--)
                        {
                            movetarget.X = rand.Next(600, 850);
                            movetarget.Y = rand.Next((int)(marginy + 50), (int)(boundy - 50));
                        }
                        movetarget.Y = player.positioncenter().Y;
                        movetarget.Y = MathHelper.Lerp(movetarget.Y, (boundy + marginy) / 2, 0.5f);
                        movespeed = 6f / 60 / 2;
                    }
                    Charge(Color.White, Color.Cyan, 400, 1, 50);
                    // As in Bigshot, the second charge window starts at brickheight and ends at
                    // step 110.
                    Charge(Color.White, Color.Cyan, 400, brickheight, 60 + 50);
                    if (coretimer == 50 || coretimer == 60 + 50)
                    {
                        // (dir + 0.5)·pi/2 always gives a diagonal: 45, 135, 225 or 315 degrees.
                        // Adding 2 for the first shot sends it along the opposite diagonal to the
                        // second.
                        int dir = coreattackvariation % 4;
                        if (coretimer == 50)
                            dir += 2;
                        AekrosShot p = new AekrosShot(position, AngleToVector((dir + 0.5f) * (MathHelper.Pi / 2)) * 4.5f, 2, coreattack, this);
                        p.ShotEffect(true);
                    }

                    // The pattern ends after step 170.
                    if (coretimer > 60 + 60 + 50)
                    {
                        NewAttack();
                    }
                }
                // Explode
                if (coreattack == CoreAttack.Explode)
                {
                    if (coretimer == 1)
                    {
                        movetarget = new Vector2(maxx - 50, (boundy+marginy)/2);
                        movespeed = 6f / 60 / 2;
                        Sound.Play("laser2", 1f, 0f, true, position);
                    }
                    // Two charges with different radii converge over steps 1..50.
                    Charge(Color.Yellow, Color.Red, 700, 1, 50);
                    Charge(Color.Yellow, Color.Red, 500, 1, 50);
                    if (coretimer == 50)
                    {
                        Sound.Play("laser5", 1f, -1f, true, position);
                        Sound.Play("laser4", 1f, -1f, true, position);
                        // A single size-3 shot fired straight left at speed 8.
                        AekrosShot p = new AekrosShot(position, new Vector2(-8, 0), 3, coreattack, this);
                        p.ShotEffect(true);
                    }

                    // Ends only when coretimer equals 150 exactly.
                    if (coretimer == 150)
                    {
                        NewAttack();
                    }
                }
            }
            public void NewAttack()
            {
                // Resetting coretimer lets the next pattern start its timeline at step 0.
                coretimer = 0;
                // prevattacksall keeps every attack used. prevattacks keeps only the last five.
                prevattacksall.Add(coreattack);
                prevattacks.Add(coreattack);
                if (prevattacks.Count() > 5)
                    prevattacks.RemoveAt(0);
                int attacknum = 10;
                bool redo = true;
                while (redo)
                {
                    redo = false;
                    coreattack = (CoreAttack)rand.Next(0, attacknum);
                    // Up to three rerolls try to avoid any attack ever used. The result may still
                    // be one already used, because this is not checked again.
                    for (int i = 0; i < 3; i++)
                    {
                        if (prevattacksall.Contains(coreattack)) // No recent attacks
                            coreattack = (CoreAttack)rand.Next(0, attacknum);
                    }
                    // Any of these conditions restarts the draw. Spiral and Swoop are never drawn.
                    // Bigtunnel needs chargemeter of at least 0.7, and Explode needs at least 0.4.
                    if (prevattacks.Contains(coreattack)) // No 2x in same sequence
                        redo = true;
                    if (coreattack == CoreAttack.Spiral) // No spiral
                        redo = true;
                    if (coreattack == CoreAttack.Swoop) // Swoop handled elsewhere
                        redo = true;
                    if (coreattack == CoreAttack.Bigtunnel && chargemeter < 0.7f) // Long attack needs to be guaranteed
                        redo = true;
                    if (coreattack == CoreAttack.Explode && chargemeter < 0.4f) // Long attack needs to be guaranteed
                        redo = true;
                }
                // These overrides bypass the loop. Once the meter reaches 0.4, Explode is forced
                // the first time it has never been used. At 0.7, Bigtunnel is forced the same way
                // and takes precedence, because it is checked later.
                if (chargemeter >= 0.4f)
                {
                    if (!prevattacksall.Contains(CoreAttack.Explode))
                        coreattack = CoreAttack.Explode;
                }
                if (chargemeter >= 0.7f)
                {
                    if (!prevattacksall.Contains(CoreAttack.Bigtunnel))
                        coreattack = CoreAttack.Bigtunnel;
                }

                // When the counter is 0, the pick becomes Bigshot.
                if (coreattacknum == 0)
                    coreattack = CoreAttack.Bigshot;

                // A negative coreattacknum disables both the counting and the Swoop rule.
                // Otherwise the count goes up, and every fifth attack (count 5, 10, ...) becomes
                // Swoop, overriding everything above.
                if (coreattacknum >= 0)
                {
                    coreattacknum++;
                    if (coreattacknum % 5 == 0)
                        coreattack = CoreAttack.Swoop;
                }
                
                // The variation's parity mirrors several patterns, and Pinball uses its value mod
                // 4.
                coreattackvariation = rand.Next(0, 65536);
            }
            public void OnPlayerHit()
            {
                // chargemeterlast keeps the pre-hit value and chargemeterchunkdisplay is set to 1.
                chargemeterlast = chargemeter;
                chargemeterchunkdisplay = 1;
                // The result is the largest of the reduced meter, maxchargemeter - 0.08, and 0.
                // For example, a meter of 0.5 with maxchargemeter 0.6 ends at 0.52, not 0.42.
                chargemeter -= supermeterdamage;
                if (chargemeter < maxchargemeter - supermeterdamage)
                {
                    chargemeter = maxchargemeter - supermeterdamage;
                }
                if (chargemeter < 0)
                {
                    chargemeter = 0;
                }
                player.SetPlayerAnim(86, true);
            }
            public void OnPlayerKill(Vector2 position)
            {
                // Only when player.aekrossuper is null: three absorb pickups burst out 120 degrees
                // apart from a random angle at speed 5. The position parameter shadows the enemy's
                // own field.
                if (player.aekrossuper == null)
                {
                    float angle = RandAngle();
                    for (int i = 0; i < 3; i++)
                    {
                        AekrosAbsorb p = new AekrosAbsorb(position, Main.AngleToVector(angle) * 5, player, this, 1);
                        angle += MathHelper.TwoPi / 3;
                    }
                }
            }
            public void OnPlayerAbsorb()
            {
                // Lowers chargemeterlast to the current meter when it is higher.
                if (chargemeterlast > chargemeter)
                    chargemeterlast = chargemeter;
                // Each absorb adds 0.6/120 = 0.005 in the second form and 0.8/120 ≈ 0.0067
                // otherwise, capped at 1. For example, 150 first-form absorbs fill an empty meter.
                if (secondform)
                {
                    chargemeterchunkdisplay = 1;
                    chargemeter += 0.6f / 60 / 2;
                    if (chargemeter > 1)
                    {
                        chargemeter = 1;
                    }
                }
                else
                {
                    chargemeterchunkdisplay = 1;
                    chargemeter += 0.8f / 60 / 2;
                    if (chargemeter > 1)
                    {
                        chargemeter = 1;
                    }
                }
            }
            /// <summary>
            /// In the Normal action, every hit also spawns a 0.6-strength absorb pickup drifting
            /// left from the hit point. Damage is then handled by the base class either way.
            /// </summary>
            public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
            {
                if (coreaction == CoreAction.Normal)
                {
                    new AekrosAbsorb(hitposition, new Vector2(-3, RandUnit() * 5), player, this, 0.6f);
                }
                return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
            }
            /// <summary>
            /// Bundles a Particle3D with a 2D speed, a position and three points.
            /// </summary>
            public struct DeathParticle
            {
                public Particle3D p;
                public Vector2 speed;
                public Vector2 position;
                public Vector2 point1;
                public Vector2 point2;
                public Vector2 point3;
            }
        }
        public partial class AekrosShot : EnemyShot
        {
            /// <summary>
            /// A random starting phase, so shots fired together do not animate in sync.
            /// </summary>
            float anim = (float)rand.NextDouble() * 10;
            float size;
            int frame;
            List<Particle> particles = new List<Particle>();
            Vector2 accel;
            int speedtime;
            Aekros.CoreAttack attack;
            /// <summary>
            /// Creates a shot with no acceleration: speedtime is 0 and accel keeps its default of
            /// zero.
            /// </summary>
            public AekrosShot(Vector2 position, Vector2 speed, float size, Aekros.CoreAttack attack, Enemy owner)
                : base()
            {
                this.owner = owner;
                this.position = position;
                this.speed = speed;
                this.size = size;
                this.attack = attack;
                speedtime = 0;
                Init();
            }
            public AekrosShot(Vector2 position, Vector2 speed, Vector2 speedtarget, int speedtime, float size, Aekros.CoreAttack attack, Enemy owner)
                : base()
            {
                this.owner = owner;
                this.position = position;
                this.speed = speed;
                this.size = size;
                // accel is the constant per-step change that turns speed into speedtarget after
                // speedtime additions. For example, (7, 7) toward (-6, 0) over 60 steps gives
                // about (-0.217, -0.117). speedtime must be nonzero for this to be finite.
                accel = (speedtarget - speed) / speedtime;
                this.speedtime = speedtime;
                this.attack = attack;
                Init();
            }

            /// <summary>
            /// Emits a 15-streak ring in the shot's colour, offset by half the shot's velocity.
            /// Enemy shots add two more rings plus a shake and sound. Player-controlled shots play
            /// only one higher-pitched sound.
            /// </summary>
            public void ShotEffect(bool sound)
            {
                Color col = GetColor();
                float angle = RandAngle();
                for (int i = 0; i < 15; i++)
                {
                    Vector2 sp = AngleToVector(angle) * 10 * size + speed / 2;
                    new Particle(position, sp, 2, size * 4, size * 8, Color.White, col, 0, rand.Next(10, 15), new Vector2(1, 0.3f), new Vector2(1, 0), AngleTo(Vector2.Zero, sp)).isHitEffect = true;
                    angle += MathHelper.TwoPi / 15;
                }
                if (!isPlayerControlled)
                {
                    for (int i = 0; i < 15; i++)
                    {
                        // The angle continues from the first ring. After 15 steps of 2·pi/15 it
                        // has made a full turn, so these streaks follow the same directions.
                        Vector2 sp = AngleToVector(angle) * 15 * size + speed / 2;
                        new Particle(position, sp, 10, size * 4, size * 8, Color.White, col, 0, rand.Next(10, 15), new Vector2(1, 1f), new Vector2(1, 0), AngleTo(Vector2.Zero, sp), 4).isHitEffect = true;
                        new Particle(position, sp / 2, 10, size * 4, size * 8, Color.White, col, 0, rand.Next(10, 15), new Vector2(1, 1f), new Vector2(0, 1), AngleTo(Vector2.Zero, sp), 4).isHitEffect = true;
                        angle += MathHelper.TwoPi / 15;
                    }
                    if (sound)
                    {
                        // Only shots of size 0.9 or more shake the screen. The strength uses size
                        // clamped to 1, so a size-3 shot shakes at (10, 8).
                        if (size >= 0.9f)
                        {
                            Main.ShakeScreen((int)(10f * MathHelper.Clamp(size, 0, 1)), 8f * MathHelper.Clamp(size, 0, 1));
                        }
                        // Volume scales with size clamped to [0,1]. For example, a size-0.5 shot
                        // plays at 0.5 and 0.4.
                        Sound.Play("laser5", 1f * MathHelper.Clamp(size, 0, 1), 0f, true, position);
                        Sound.Play("laser5", 0.8f * MathHelper.Clamp(size, 0, 1), -0.8f, true, position);
                    }
                }
                else
                {
                    if (sound)
                        Sound.Play("laser5", 0.7f, 1f, true, position);
                }
            }
        }
    }
}
