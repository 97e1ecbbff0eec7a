/*
 * Advances one combined player shot by a frame, with behaviour chosen by movementtype: 3 is a fast
 * flame bolt that splits on contact, 7 is a fused projectile that can home, stick to enemies and
 * finally detonate into splits, tornadoes, tripwires or rings of child shots, and 6 is a
 * travelling tornado that emits child shots. Within each mode the bool array typesb picks
 * variants, and the first matching flag in each if/else chain wins, so the order of those chains
 * matters. The int arrays types, typesmod and originalshottypes are passed on to the spawned
 * shots, with -1 marking an empty slot. Counters kept on the shot (timer, grenadetimer,
 * framesuntildetonation, tornadotimer, stucktimer, time) carry the timing from frame to frame, and
 * movementtype 6 is the one branch that calls base.Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.Net.NetworkInformation;
using ICSharpCode.SharpZipLib.Zip;
namespace kitty
{
    public partial class Main : Game
    {
        public partial class CombinedShotSpawnerBoki : PlayerShot
        {
            /// <summary>
            /// Runs once per frame. Any movementtype other than 3, 7 or 6 falls through every
            /// branch, so the shot does nothing that frame.
            /// </summary>
            public override void Update()
            {
                if (movementtype == 3)
                {
                    // graphictimer counts the frames this bolt has lived and drives the lifetime
                    // check at the end of the branch. The bolt moves at 1.5 times its speed and is
                    // not stepped through terrain.
                    graphictimer++;
                    position += speed * 1.5f;
                    // Two fire particles are created each frame, and fire is reassigned at 33, so
                    // the field ends up holding the second one. Both are given a deletetime of 1.
                    fire = new ParticleSp(ParticleSpType.Fire);
                    fire.position = position;
                    // ovg falls in [-1, 1), so this particle drifts forward or backward along the
                    // shot's angle. For example, ovg = -0.5 moves it half a unit per frame against
                    // the direction of flight.
                    float ovg = (float)rand.NextDouble() * 2f - 1f;
                    fire.speed = new Vector2((float)Math.Cos(angle) * ovg, (float)Math.Sin(angle) * ovg);
                    fire.scale = new Vector2(1, 0.05f);
                    fire.deletetime = 1;
                    // Jitters the streak by up to ±0.25 rad around the shot's angle, because
                    // (NextDouble - 0.5) * 0.5 stays inside that range.
                    fire.angle = ((float)rand.NextDouble() - 0.5f) * 0.5f + angle;
                    fire.graphics.Y += 40;
                    fire = new ParticleSp(ParticleSpType.Fire);
                    fire.position = position;
                    fire.scale = new Vector2(1, 0.3f);
                    fire.scaleadd = new Vector2(-0.05f);
                    fire.deletetime = 1;
                    fire.angle = angle;
                    fire.graphics.Y += 40;
                    // The bolt splits when it is already flagged as colliding or when a radius-10
                    // hit check with damage 1 lands on an enemy. Any result other than Miss counts
                    // as a hit.
                    if (colliding || CollisionRadiusEnemy(position, 10, 1, shotid, originalshottypes, false, knockback, knockbackdirection) != DamageRet.Miss)
                    {
                        // A new id is taken before splitting. Hit tracking keyed by shotid, such
                        // as the enemy.hitby checks further down, then starts fresh for whatever
                        // uses the new id.
                        shotid = NewShotID();
                        // The scratch arrays have four slots. CopyTo throws if types or typesmod
                        // has more than four entries, so both must stay at that size or smaller.
                        int[] tvf = new int[4];
                        int[] wrg = new int[4];
                        types.CopyTo(tvf, 0);
                        typesmod.CopyTo(wrg, 0);
                        // Entries equal to 7 are set to -1 so the split shots don't carry that
                        // type on. Every count in this method treats negative values as empty
                        // slots.
                        for (int e = tvf.Length - 1; e >= 0; e--)
                        {
                            if (tvf[e] == 7)
                            {
                                tvf[e] = -1;
                            }
                        }
                        PlaySplitSplitSound();
                        PlaySoundsBoki(tvf);
                        // The split starts three frames of travel behind the contact point, which
                        // keeps the child shots out of whatever was struck. Eight shots are
                        // requested.
                        SpawnSplit(tvf, wrg, position - speed * 3f, 8);
                        // The typesb[2] blast is placed at the same backed-up point by shifting
                        // position temporarily. Position is restored afterwards because the
                        // sparkle calls and the bounds check below read it.
                        if (typesb[2])
                        {
                            position -= speed * 3f;
                            RocketExplode(70, 40, new Color(255, 0, 255));
                            DestroyTerrainCircle(position, brickheight, 10f, 2);
                            position += speed * 3f;
                        }
                        // Setting delete does not end the frame. The sparkles and the bounds check
                        // below still run.
                        delete = true;
                    }
                    // The sparkle count is the number of non-negative types plus one. For example,
                    // types {1, 4, -1, -1} gives 3. The two calls are separated by the timer
                    // increment, so each frame emits two bursts from different timer values.
                    AddSparklesBoki(position, types, typesmod, types.Count((int p) => { return p >= 0; }) + 1, 1, false, 1, typesb, new Color(255, 255, 255));
                    timer++;
                    AddSparklesBoki(position, types, typesmod, types.Count((int p) => { return p >= 0; }) + 1, 1, false, 1, typesb, new Color(255, 255, 255));
                    // The bolt expires after brickheight * 5 frames or once it leaves the visible
                    // width, which is taken as screenwidth / camerazoom in world units.
                    if (graphictimer > brickheight * 5 || position.X < 0 || position.X > screenwidth / camerazoom)
                    {
                        delete = true;
                    }
                }
                else if (movementtype == 7)
                {
                    // pal takes the typesmod value of the last slot whose type is 9, and stays 0
                    // when there is none. It is used only when an AuroraStar is created at 548.
                    int pal = 0;
                    for (int i = 0; i < types.Length; i++)
                    {
                        if (types[i] == 9)
                        {
                            pal = typesmod[i];
                        }
                    }

                    if (carrot)
                    {
                        // rand.Next(-20, 21) yields whole degrees from -20 to 20 inclusive. These
                        // values jitter where the exhaust particle starts and which way it
                        // travels.
                        float ri = MathHelper.ToRadians(rand.Next(-20, 21));
                        float rey = MathHelper.ToRadians(rand.Next(-20, 21));
                        Color t = Color.Pink;
                        Color travy = Color.Red;
                        Vector2 w = speed;
                        // Just after a terrain collision the shot has been rolled back, so the
                        // exhaust stops inheriting the shot's velocity.
                        if (collidinglastframe)
                        {
                            w = Vector2.Zero;
                        }
                        // The particle appears 16 units behind the shot, along the jittered angle.
                        // It moves backward at up to 3 units per frame plus half the inherited
                        // velocity.
                        new Particle(position + AngleToVector(angle + ri) * -16f, AngleToVector(angle + rey + (float)Math.PI) * (float)rand.NextDouble() * 3f + w / 2f,
                                     1, (float)rand.NextDouble() * 0.2f + 0.2f, 0f, t, travy, 0f, 12, 3);
                    }
                    timer++;
                    Color col;
                    // Picks the particle colour col. Only the typesb[0] case reads col for the
                    // homing shots, and every later flag takes the first match in the order
                    // written.
                    if (typesb[0])
                    {
                        if (typesb[8])
                        {
                            // When typesb[8] is set and the shot is stuck or colliding, it shows
                            // red for 2 frames out of every 4. Otherwise it alternates red and
                            // blue every frame, so the blink slows down once the shot attaches.
                            bool harry = colliding || stuck;
                            if ((harry && grenadetimer % 4 < 2) || (!harry && grenadetimer % 2 == 0))
                            {
                                col = Color.Red;
                            }
                            else
                            {
                                col = Color.Blue;
                            }
                        }
                        else
                        {
                            // The hue argument grows by 1 every 30 frames of timer.
                            col = HSV(timer / 30f, 0.8f, 1, 1);
                        }
                    }
                    else if (typesb[6])
                    {
                        col = new Color((byte)rand.Next(100, 255), (byte)255, (byte)rand.Next(100, 255));
                    }
                    else if (typesb[8] || (typesb[4] && originalshottypes.Contains(5)))
                    {
                        col = new Color((byte)100, (byte)rand.Next(100, 255), (byte)255);
                    }
                    else if (typesb[2])
                    {
                        col = new Color((byte)255, (byte)rand.Next(0, 200), (byte)rand.Next(0, 200));
                    }
                    else if (typesb[3])
                    {
                        col = new Color((byte)255, (byte)rand.Next(0, 200), (byte)255);
                    }
                    else if (typesb[9])
                    {
                        col = new Color((byte)255, (byte)rand.Next(128, 255), (byte)rand.Next(128, 255));
                    }
                    else
                    {
                        col = new Color((byte)255, (byte)rand.Next(100, 255), (byte)100);
                    }
                    // This writes the shot's own color field, not col. ansis = sin * 100 + 150
                    // swings between 50 and 250, so the green and blue channels pulse.
                    if (!typesb[6] && typesb[2])
                    {
                        byte ansis = (byte)(Math.Sin(timer / 1.5f) * 100 + 150);
                        color.G = ansis;
                        color.B = ansis;
                    }
                    // The remote trail particles are skipped when typesb[1] is set without
                    // typesb[6], and also when both typesb[2] and typesb[8] are set.
                    if (!typesb[1] || typesb[6])
                    {
                        if (!typesb[2] || !typesb[8])
                        {
                            // The second argument falls linearly from 1 at grenadetimer 0 to 0 at
                            // 300, which is when the fuse forces detonation. For example,
                            // grenadetimer 150 passes 0.5.
                            RemoteParticles(colliding || stuck, 1 - grenadetimer / 300f, col);
                        }
                    }
                    // Homing looks for the nearest enemy that can be targeted. It skips enemies
                    // that are invincible, friendly, spawning, off the visible width, controlled
                    // by the player, ignoring homing, idle, or already hit by this shotid.
                    if (typesb[0])
                    {
                        Vector2 targ = Vector2.Zero;
                        // targdist starts at 90000 (300 squared), so enemies further than 300
                        // units are never recorded. Distances are compared squared, which avoids a
                        // square root per enemy.
                        float targdist = 90000;
                        foreach (Enemy enemy in enemies)
                        {
                            if (!enemy.invincible && !enemy.shadowmetal && !enemy.spawning && !enemy.isFriendly && enemy.isEnemy)
                            {
                                if (enemy.position.X >= 0 && enemy.position.X < screenwidth / camerazoom)
                                {
                                    if (player.enemycontrolling != enemy)
                                    {
                                        if (!enemy.ignoreHoming && !enemy.donothing)
                                        {
                                            if (!enemy.hitby.Contains(shotid))
                                            {

                                                float dist = (float)DistanceSq(enemy.position, position);
                                                if (dist < targdist)
                                                {
                                                    targdist = dist;
                                                    targ = enemy.position;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Steering needs the target to be closer than 250 units. A nearest enemy
                        // between 250 and 300 units away is found but ignored.
                        if (targdist < 250 * 250)
                        {
                            float home = (float)Math.Atan2(targ.Y - position.Y, targ.X - position.X);
                            // Homing strength goes from 1 at distance 0 down to 0.4 at 250 units.
                            // For example, an enemy 125 units away gives 0.7 added to the speed
                            // each frame.
                            float homepow = MathHelper.Lerp(1, 0.4f, (float)Math.Sqrt(targdist) / 250);
                            speed.X += (float)Math.Cos(home) * homepow * 1.0f;
                            speed.Y += (float)Math.Sin(home) * homepow * 1.0f;
                            // Speed is rescaled to remotespeedlimit whenever homing pushes it over
                            // that limit. The direction is kept and only the magnitude changes.
                            if (DistanceSq(Vector2.Zero, speed) > remotespeedlimit * remotespeedlimit)
                            {
                                home = (float)Math.Atan2(speed.Y, speed.X);
                                speed.X = (float)Math.Cos(home) * remotespeedlimit;
                                speed.Y = (float)Math.Sin(home) * remotespeedlimit;
                            }
                        }
                    }
                    // A carrot-type shot faces along its velocity. The facing is frozen while it
                    // is colliding, or for the frame after a collision, so the rollback doesn't
                    // snap it around.
                    if (carrot)
                    {
                        if (!colliding)
                        {
                            if (!collidinglastframe)
                            {
                                angle = AngleTo(Vector2.Zero, speed);
                            }
                        }
                    }
                    else if (!norotate)
                    {
                        // Shots that aren't carrots spin by 0.15 rad per frame in spindirection,
                        // unless norotate holds them still.
                        angle += 0.15f * spindirection;
                    }
                    // grenadetimer is the fuse. It reaches the forced-detonation threshold of 300
                    // after 300 frames unless one of the branches below jumps it forward.
                    grenadetimer++;
                    // The typesb[8] sticky variant. knockback is cleared every frame, so neither
                    // its hit checks nor its explosion push enemies through this field.
                    if (typesb[8])
                    {
                        knockback = 0;
                        if (!stuck)
                        {
                            if (typesb[2])
                            {
                                norotate = false;
                            }
                            // The move is split into two half steps with a terrain check between
                            // them. This keeps a fast shot from passing through thin terrain. The
                            // second half step still runs after Collision is called.
                            position += speed / 2;
                            position2 += speed / 2;
                            if (TerrainCheckCamera(position))
                            {
                                Collision(false);
                            }
                            position += speed / 2;
                            position2 += speed / 2;
                            // Straight shots are deleted when they leave the visible width. All
                            // other shots wrap through Loop instead.
                            if (straight)
                            {
                                if (position.X < 0 || position.X > screenwidth / camerazoom)
                                {
                                    delete = true;
                                }
                            }
                            else
                            {
                                position = Loop(position);
                            }
                        }
                        else
                        {
                            if (typesb[2])
                            {
                                norotate = true;
                            }
                            speed = Vector2.Zero;
                            // While stuck, the shot rides at the fixed offset stuckto from the
                            // enemy. position2 is moved by the same change in position as the rest
                            // of the shot.
                            Vector2 zot = position;
                            position = stucktoenemy.position + stuckto;
                            Vector2 wasd = position - zot;
                            // Outside Mission mode, a jump larger than half the play width means
                            // the enemy wrapped across the edge, so the shorter way round is
                            // taken. For example, with playwidth 1000 a change of +990 becomes
                            // -10. The vertical check applies only when the level loops
                            // vertically.
                            if (gamemode != GameMode.Mission)
                            {
                                if (wasd.X > playwidth / 2)
                                {
                                    wasd.X -= playwidth;
                                }
                                if (wasd.X < -playwidth / 2)
                                {
                                    wasd.X += playwidth;
                                }
                                if (loopvertically)
                                {
                                    if (wasd.Y > playheight / 2)
                                    {
                                        wasd.Y -= playheight;
                                    }
                                    if (wasd.Y < -playheight / 2)
                                    {
                                        wasd.Y += playheight;
                                    }
                                }
                            }
                            position2 += wasd;
                            // The shot lets go when its host enemy starts spawning or is deleted.
                            // With typesb[2] and typesb[8] set, letting go also sets the fuse to
                            // 300, so it detonates this frame.
                            if (stucktoenemy.spawning || stucktoenemy.delete)
                            {
                                if (typesb[2] && typesb[8])
                                {
                                    grenadetimer = 300;
                                }
                                stuck = false;
                            }
                        }
                        // New attachments wait until stucktimer drops below 0. The hit check deals
                        // 0 damage with id -1, and collidedid is read right after it as the enemy
                        // that was touched.
                        if (stucktimer < 0 && CollisionRadiusEnemy(position, 3, 0, -1, types, false, knockback, knockbackdirection) != DamageRet.Miss)
                        {
                            // The shot re-attaches only when it is free, or when it has touched an
                            // enemy other than the one it is already on.
                            if (!stuck || collidedid != stucktoenemy)
                            {
                                if (!typesb[2])
                                {
                                    Sound.Play("leaf", 0.7f, -0.8f, true, position);
                                    Sound.Play("text", 0.5f, -0.7f, true, position);
                                }
                                // Ten particles form a ring at 36° steps with speed 10. They are
                                // red with typesb[2] and cyan otherwise.
                                for (int i = 0; i < 10; i++)
                                {
                                    Vector2 w = AngleToVector(MathHelper.TwoPi * i / 10f) * 10;
                                    new Particle(position, w, 4, 0f, 2.5f, Color.White, typesb[2] ? Color.Red : new Color(0, 255, 255), 0, 15, new Vector2(0.3f, 1f), new Vector2(0, 1f), AngleTo(Vector2.Zero, w));
                                }
                                // Stores the offset relative to the host enemy so the shot keeps
                                // its spot on the host. stucktimer = brickheight starts a cooldown
                                // before it can re-attach.
                                stuckto = position - collidedid.position;
                                stucktoenemy = collidedid;
                                stucktimer = brickheight;
                                stuck = true;
                                // The typesb[2] + typesb[8] variant shortens its fuse when it
                                // attaches. grenadetimer becomes at least 270, so it detonates
                                // within 30 more frames.
                                if (typesb[2] && typesb[8])
                                {
                                    bluractive = false;
                                    if (grenadetimer < 270)
                                    {
                                        grenadetimer = 270;
                                    }
                                    graphic.Width = 32;
                                }
                            }
                        }
                        // stucktimer counts down every frame in the sticky variant. After it
                        // attaches, the next attachment can happen once brickheight + 1 frames
                        // have passed.
                        stucktimer--;
                    }
                    else
                    {
                        // Shots that don't stick take one full step per frame, with no terrain
                        // check in the middle.
                        position += speed;
                        position2 += speed;

                        if (straight)
                        {
                            if (position.X < 0 || position.X > screenwidth / camerazoom)
                            {
                                delete = true;
                            }
                        }
                        else
                        {
                            position = Loop(position);
                        }
                        // Contact-fuse shots run a zero-damage probe with a fresh id each frame.
                        // On a hit, framesuntildetonation is 0 and grenadetimer is 21, so the
                        // check at 460 decrements the countdown to -1 and the shot explodes in
                        // this same frame.
                        if (detonateoncontact)
                        {
                            if (CollisionRadiusEnemy(position, 5, 0, NewShotID(), new int[] { }, true, 0, Vector2.Zero) != DamageRet.Miss)
                            {
                                framesuntildetonation = 0;
                                grenadetimer = 21;
                                detonate = true;
                            }
                        }
                    }
                    // Handles gravity and landing. The combination typesb[4] + typesb[7] gets its
                    // own chain. In both chains, when originalshottypes contains 5 the shot is
                    // tinted, falls under 0.2 gravity, and is deleted once it sinks 32 units below
                    // the play height, unless the level loops vertically.
                    if (typesb[4] && typesb[7])
                    {
                        if (typesb[8] || (originalshottypes.Contains(3)))
                        {
                            color.G = 92;
                            speed.Y += 0.2f;
                            if (position.Y > playheight + 32 && !loopvertically)
                            {
                                delete = true;
                            }
                        }
                        else if (originalshottypes.Contains(5))
                        {
                            color.G = 92;
                            speed.Y += 0.2f;
                            if (position.Y > playheight + 32 && !loopvertically)
                            {
                                delete = true;
                            }
                        }
                        else if (colliding)
                        {
                            // A colliding shot more than brickheight below the camera's top edge
                            // is rolled back one step and marked collidinglastframe. A shot within
                            // that top band instead stops dead at once.
                            if (position.Y - cameray > brickheight)
                            {
                                position -= speed;
                                position2 -= speed;
                                collidinglastframe = true;
                                colliding = false;
                            }
                            else
                            {
                                // The typesb[2] + typesb[8] variant detonates when it lands in the
                                // top band. In this chain that happens even when the shot is
                                // stuck.
                                if (typesb[2] && typesb[8])
                                {
                                    grenadetimer = 300;
                                }
                                position -= speed;
                                position2 -= speed;
                                speed = Vector2.Zero;
                                collidinglastframe = false;
                            }
                        }
                        else if (!straight)
                        {
                            // Free-falling shots gain 0.2 downward speed per frame. Straight shots
                            // keep their line.
                            speed.Y += (float)0.2;
                        }
                    }
                    else if (originalshottypes.Contains(5))
                    {
                        color.G = 92;
                        speed.Y += 0.2f;
                        if (position.Y > playheight + 32 && !loopvertically)
                        {
                            delete = true;
                        }
                    }
                    else if (colliding)
                    {
                        if (position.Y - cameray > brickheight)
                        {
                            position -= speed;
                            position2 -= speed;
                            collidinglastframe = true;
                            colliding = false;
                        }
                        else
                        {
                            // The typesb[2] + typesb[8] variant detonates on landing unless it is
                            // attached to an enemy.
                            if (typesb[2] && typesb[8])
                            {
                                if (!stuck)
                                {
                                    grenadetimer = 300;
                                }
                            }
                            position -= speed;
                            position2 -= speed;
                            speed = Vector2.Zero;
                            collidinglastframe = false;
                        }
                    }
                    else if (collidinglastframe)
                    {
                        if (typesb[2] && typesb[8])
                        {
                            if (!stuck)
                            {
                                grenadetimer = 300;
                            }
                        }
                        position -= speed;
                        position2 -= speed;
                        speed = Vector2.Zero;
                        collidinglastframe = false;
                    }
                    else if (!straight)
                    {
                        speed.Y += (float)0.2;
                    }
                    // While the typesb[2] + typesb[8] variant is stuck (norotate), its red channel
                    // pulses between 115 and 255 with grenadetimer, since sin * 70 + 185 stays in
                    // that range.
                    if (typesb[2] && typesb[8] && norotate)
                    {
                        color = new Color((byte)(Math.Sin(grenadetimer / 1.5f) * 70 + 255 - 70), (byte)255, (byte)255, (byte)255);
                    }
                    // typesb[1] without typesb[6] ends the fuse at 100 frames instead of 300.
                    if (grenadetimer >= 100)
                    {
                        if (typesb[1] && !typesb[6])
                        {
                            grenadetimer = 300;
                        }
                    }
                    // Reaching the fuse limit arms the detonation with no countdown left.
                    if (grenadetimer >= 300)
                    {
                        framesuntildetonation = 0;
                        detonate = true;
                    }
                    // When originalshottypes contains 5 and typesb[1] is off, any pending
                    // countdown is cut to 1. The explosion then follows on the next frame at the
                    // latest.
                    if (framesuntildetonation > 0 && !typesb[1] && originalshottypes.Contains(5))
                    {
                        framesuntildetonation = 1;
                    }
                    // The countdown runs only once detonate is set and more than 20 frames of fuse
                    // have passed. The explosion fires when the countdown reaches exactly -1, so a
                    // countdown of 0 explodes in the frame it was set.
                    if (grenadetimer > 20 && detonate)
                    {
                        framesuntildetonation--;
                    }
                    if (framesuntildetonation == -1 && detonate)
                    {
                        // Setting delete does not stop the explosion. Everything below still runs
                        // this frame.
                        delete = true;
                        if (mainwire)
                        {
                            ShakeScreen(30, 5);
                        }
                        // Before exploding, the code searches for a point free of terrain. It
                        // checks 40 points along a spiral whose radius grows from 0 to 19.5 in
                        // steps of 0.5, turning 80° at each step. The first sample is the shot's
                        // own position, so a shot already in the open doesn't move, and a shot
                        // with no free sample found stays where it is.
                        Vector2 wef = position;
                        int loopsteps = 20;
                        Vector2 bvc = Vector2.Zero;
                        bool fee = false;
                        float dfg = 0;
                        float looprot = 0;
                        while (dfg < loopsteps && !fee)
                        {
                            bvc.X = (float)Math.Cos(looprot) * dfg;
                            bvc.Y = (float)Math.Sin(looprot) * dfg;
                            if (!TerrainCheckCamera(wef + bvc))
                            {
                                fee = true;
                            }
                            dfg += 0.5f;
                            looprot += MathHelper.ToRadians(80);
                        }
                        // The same offset is applied to position and position2 so the two stay
                        // consistent.
                        if (fee)
                        {
                            position2 += bvc;
                            position += bvc;
                        }
                        // typesb[0] + typesb[9] adds two distortion particles with opposite ±90°
                        // colour inputs. The first lasts brickheight frames and the second lasts
                        // 30.
                        if (typesb[0])
                        {
                            if (typesb[9])
                            {
                                new Particle(position, Vector2.Zero, 3, 2, 4, GetDistortionColor(MathHelper.ToRadians(90), 1), Color.Black, 0, brickheight, 7);
                                new Particle(position, Vector2.Zero, 3, 2, 4, GetDistortionColor(MathHelper.ToRadians(-90), 1), Color.Black, 0, 30, 7);
                            }
                        }
                        // Sub-detonator explosions use darker smoke than the main ones.
                        if (subdetonator)
                        {
                            new Particle(position, Vector2.Zero, 1, 1, 6, new Color(15, 15, 30), Color.Black, rand.Next(-20, 21) / 10f, brickheight, 1);
                            new Particle(position, Vector2.Zero, 3, 1, 6, new Color(30, 30, 30), Color.Black, rand.Next(-20, 21) / 10f, brickheight, 1);
                        }
                        else
                        {
                            new Particle(position, Vector2.Zero, 1, 1, 6, new Color(40, 40, 80), Color.Black, rand.Next(-20, 21) / 10f, brickheight, 1);
                            new Particle(position, Vector2.Zero, 3, 1, 6, new Color(70, 70, 130), Color.Black, rand.Next(-20, 21) / 10f, brickheight, 1);
                        }
                        // Six streak particles get random widths and directions. They are
                        // blue-tinted with typesb[8] and orange otherwise.
                        for (int i = 0; i < 6; i++)
                        {
                            Vector2 scale = new Vector2((float)rand.NextDouble(), 1);
                            float angle = MathHelper.ToRadians(rand.Next(0, 360));
                            if (typesb[8])
                            {
                                new Particle(position, Vector2.Zero, 3, 0, (float)rand.NextDouble() * 4 + 4, new Color((byte)100, (byte)rand.Next(100, 255), (byte)255), Color.Black, 0, rand.Next(10, 30), scale, scale, angle);
                            }
                            else
                            {
                                new Particle(position, Vector2.Zero, 3, 0, (float)rand.NextDouble() * 4 + 4, new Color((byte)255, (byte)rand.Next(100, 255), (byte)100), Color.Black, 0, rand.Next(10, 30), scale, scale, angle);
                            }
                        }
                        PlaySoundsBoki(types, 1);
                        // onid1 and onid1mod hold the payload types for this explosion. They use
                        // the same four-slot copy as before, with 7 removed, and are further
                        // edited by the tornado step below.
                        int[] onid1 = new int[4];
                        int[] onid1mod = new int[4];
                        types.CopyTo(onid1, 0);
                        typesmod.CopyTo(onid1mod, 0);
                        for (int i = onid1.Length - 1; i >= 0; i--)
                        {
                            if (onid1[i] == 7)
                            {
                                onid1[i] = -1;
                            }
                        }
                        int yzz;
                        // foxtrox marks that a Sword or AuroraStar has replaced the usual burst,
                        // which skips the fallback at 740. delta marks that a tripwire was built,
                        // which suppresses the RemoteBSmall ring at 764. droopy is the variant
                        // number given to the tripwire.
                        bool foxtrox = false;
                        bool delta = false;
                        int droopy = 0;
                        if (typesb[1] && originalshottypes.Contains(5))
                        {
                            new Sword(position, 0, originalshottypes, originalshottypes, 0);
                            foxtrox = true;
                            delete = true;
                        }
                        else if (typesb[4] && typesb[9])
                        {
                            new AuroraStar(position, originalshottypes, pal, shotid);
                            foxtrox = true;
                            delete = true;
                        }
                        else if (originalshottypes.Contains(5))
                        {
                            // ids starts at 500, and each later flag overwrites it, so the last
                            // true flag wins. For example, typesb[9] together with typesb[2] ends
                            // at 250.
                            int ids = 500;
                            if (typesb[9])
                            {
                                ids = 400;
                            }
                            if (typesb[1])
                            {
                                ids = 150;
                            }
                            if (typesb[2])
                            {
                                ids = 250;
                            }
                            // Marks each weapon id found in originalshottypes. Every non-negative
                            // entry must be below numweapons or the indexing throws.
                            bool[] nffhb = new bool[numweapons];
                            for (int i = 0; i < originalshottypes.Length; i++)
                            {
                                if (originalshottypes[i] >= 0)
                                {
                                    nffhb[originalshottypes[i]] = true;
                                }
                            }
                            if (typesb[2])
                            {
                                droopy = 1;
                            }
                            else if (typesb[9])
                            {
                                droopy = 2;
                            }
                            if (typesb[2] && mainwire)
                            {
                                ExpandPortal();
                            }
                            // The tripwire gets twice the computed damage. Its two corner
                            // positions and its centre are stored relative to this shot's
                            // position2. For example, with the shot at (0,0) and targets at
                            // (100,0) and (0,100), centerpos is about (33.3, 33.3).
                            RemoteLightTripwire remote = new RemoteLightTripwire(droopy, position2, ids, (int)GetDamageBoki(originalshottypes, nffhb) * 2, types);
                            remote.position = position2;
                            remote.position2 = LightningTarget.position2 - position2;
                            remote.position3 = LightningTarget2.position2 - position2;
                            remote.centerpos = (LightningTarget.position2 + LightningTarget2.position2 + position2) / 3f - position2;
                            remote.originalshottypes = originalshottypes;
                            remote.shotnum = wirenum;
                            // With typesb[2], only the mainwire shot widens the portal before
                            // construction and creates it afterwards.
                            if (typesb[2] && mainwire)
                            {
                                remote.CreatePortal();
                            }
                            if (typesb[4])
                            {
                                for (int i = 0; i < remote.lightnings.Count(); i++)
                                {
                                    remote.lightnings[i].colortarget = new Color(255, 255, 0);
                                }
                            }
                            // The typesb[3] recolour runs after the typesb[4] one, so green wins
                            // when both are set.
                            if (typesb[3])
                            {
                                for (int i = 0; i < remote.lightnings.Count(); i++)
                                {
                                    remote.lightnings[i].colortarget = new Color(0, 255, 0);
                                }
                            }
                            delta = true;
                        }
                        // A 6 left in the payload turns part of the explosion into tornadoes. tdf
                        // is taken from the held direction keys in degrees and then shifted by
                        // -90° into radians. For example, holding right gives 0 rad, and holding
                        // nothing gives -90°, the same angle the typesb[9] split uses at 689.
                        if (onid1.Contains(6))
                        {
                            CheckIfExplosionCreatesLavaPillar(position);
                            float tdf = 0;
                            if (input.Left() == input.hold)
                            {
                                if (input.Up() == input.hold)
                                {
                                    tdf = -45;
                                }
                                else if (input.Down() == input.hold)
                                {
                                    tdf = -135;
                                }
                                else
                                {
                                    tdf = -90;
                                }
                            }
                            else if (input.Right() == input.hold)
                            {
                                if (input.Up() == input.hold)
                                {
                                    tdf = 45;
                                }
                                else if (input.Down() == input.hold)
                                {
                                    tdf = 135;
                                }
                                else
                                {
                                    tdf = 90;
                                }
                            }
                            else if (input.Down() == input.hold)
                            {
                                tdf = 180;
                            }
                            tdf = MathHelper.ToRadians(tdf - 90);
                            // typesb[3] fires four tornadoes spaced 90° apart. Holding a diagonal
                            // rotates the fan by ±45°, and the last constructor argument
                            // alternates 1, 2, 1, 2.
                            if (typesb[3])
                            {
                                PlaySplitSplitSound();
                                PlaySoundsBoki(originalshottypes);
                                Sound.Play("plasmatornado", 1, 0);
                                int wfv = 0;
                                if (input.Up() == input.hold || input.Down() == input.hold)
                                {
                                    if (input.Left() == input.hold)
                                    {
                                        wfv = -45;
                                    }
                                    else if (input.Right() == input.hold)
                                    {
                                        wfv = 45;
                                    }
                                }
                                for (int i = 0; i < 4; i++)
                                {
                                    TornadoB rt = new TornadoB(position, MathHelper.ToRadians(i * 90 + wfv - 90), i % 2 + 1);
                                    rt.Init();
                                    rt.position = position;
                                    rt.originalshottypes = originalshottypes;
                                }
                            }
                            else if (onid1.Count((int p) => { return p >= 0; }) <= 1)
                            {//single-combo tornado
                                TornadoB rt = new TornadoB(position, tdf);
                                rt.Init();
                                rt.position = position;
                                rt.originalshottypes = originalshottypes;
                            }
                            else
                            {//split tornado
                                if (typesb[9])
                                {
                                    new CombinedShotSpawnerBoki(onid1, onid1mod, originalshottypes, position, MathHelper.ToRadians(-90), true);
                                }
                                else
                                {
                                    new CombinedShotSpawnerBoki(onid1, onid1mod, originalshottypes, position, tdf, true);
                                }
                            }
                            // After the tornadoes are created, entries equal to 6 are blanked so
                            // the splits and rings later in this explosion don't carry that type.
                            for (int i = 0; i < onid1.Length; i++)
                            {
                                if (onid1[i] == 6)
                                {
                                    onid1[i] = -1;
                                }
                            }
                        }
                        // typesb[3] also produces a split burst. It is skipped when both typesb[6]
                        // and typesb[7] are set.
                        if (typesb[3])
                        {
                            CheckIfExplosionCreatesLavaPillar(position);
                            PlaySplitSplitSound();
                            PlaySoundsBoki(originalshottypes);
                            if (IsWeather(WeatherEffect.Sunny))
                            {
                                // In sunny weather an extra ring deals half damage under shotid +
                                // 1, which gives it an id separate from the shot's own hits.
                                CollisionRadiusEnemy(position, ExplosionSize(position, 70), damage / 2, shotid + 1, originalshottypes, false, knockback, knockbackdirection);
                                SunExplosion(position, 80f);
                            }
                            if (!typesb[6] || !typesb[7])
                            {
                                // The split count is 16, or 11 for a sub-detonator, and it doubles
                                // with typesb[7] + typesb[9]. For example, a sub-detonator with
                                // both flags spawns 22.
                                yzz = 16;
                                if (subdetonator)
                                {
                                    yzz = 11;
                                }
                                if (typesb[3] && typesb[7] && typesb[9])
                                {
                                    yzz *= 2;
                                }
                                SpawnSplit(onid1, onid1mod, position, yzz);
                            }
                            if (typesb[2])
                            {
                                Sound.Play("explode2", 1);
                                // The rocket blast uses 1.3 * 0.9 = 1.17 times the base size of
                                // 130, about 152. The sphere uses 0.9 times, or 117. Both pass
                                // through ExplosionSize.
                                var omer = 0.9f;
                                var pody = 1.3f * omer;
                                RocketExplode((int)ExplosionSize(position, 130 * pody), 20, color);
                                SphereExplosion rquesea = new SphereExplosion(position, ExplosionSize(position, 130 * omer), 30, 5, damage / 2, 0, null);
                                rquesea.isPlayerControlled = true;
                                rquesea.shottypes = originalshottypes;
                                rquesea.color = color;
                                SunExplosion(position, 120);
                            }
                        }
                        else if (!foxtrox)
                        {
                            CheckIfExplosionCreatesLavaPillar(position);
                            PlaySoundsBoki(originalshottypes);
                            if (typesb[2] && typesb[9])
                            {
                                Sound.Play("explode2", 1);
                                var omer = 0.9f;
                                var pody = 1.3f * omer;
                                RocketExplode((int)ExplosionSize(position, 130 * pody), 20, Color.Red);
                                SphereExplosion highlight = new SphereExplosion(position, ExplosionSize(position, 130 * omer), 30, 0, damage / 2, 0, null);
                                highlight.isPlayerControlled = true;
                                highlight.shottypes = originalshottypes;
                                SunExplosion(position, 120);
                            }
                            // fillyfix set to true means a payload has already handled this burst,
                            // so the regular ring at 858 is skipped. complier is the ring size:
                            // 20, or 10 for a sub-detonator.
                            bool fillyfix = false;
                            int complier = 20;
                            if (subdetonator)
                            {
                                complier = 10;
                            }
                            // With no payload types left, a ring of RemoteBSmall shots is fired,
                            // unless a tripwire was built. 360 / complier is integer division,
                            // giving exact 18° or 36° steps.
                            if (onid1.Count((int p) => { return p >= 0; }) <= 0)
                            {
                                fillyfix = true;
                                if (!delta)
                                {
                                    SunExplosion(position, 50);
                                    float rote = RandAngle();
                                    for (int i = 0; i < complier; i++)
                                    {
                                        PlayerShot joo = new RemoteBSmall(false, position, MathHelper.ToRadians(i * (360 / complier)), 20, TriangleWaveSin(rote * 5));
                                        joo.Init();
                                        joo.shotid = shotid;
                                        rote += MathHelper.TwoPi / complier;
                                    }
                                }
                            }
                            else if (typesb[2] && !typesb[9])
                            {
                                fillyfix = true;
                                // Takes the typesb[2] fire burst, used when typesb[9] is off.
                                // Damage is the truncated GetDamageBoki value plus one, so 7.9
                                // becomes 8. malnatural is set when originalshottypes contains 5
                                // and typesb[7] is set. That case swaps the sphere explosion for a
                                // direct 110-size hit and uses fewer particles.
                                bool malnatural = originalshottypes.Contains(5) && typesb[7];
                                bool youcaught = !malnatural;
                                float normalBonus = GetDamageBoki(types, typesb);
                                damage = (int)Math.Truncate(normalBonus) + 1;
                                // With typesb[4] the regular ring at 858 also fires, and the
                                // direct hit is skipped.
                                if (typesb[4] && typesb[2])
                                {
                                    fillyfix = false;
                                }
                                else
                                {
                                    if (!youcaught)
                                    {
                                        CollisionRadiusEnemy(position, ExplosionSize(position, 110), damage, -1, originalshottypes, false, knockback, knockbackdirection);
                                    }
                                }
                                // luna sizes the sphere, and luna3 sizes the rocket blast. luna3
                                // is 1.3 times larger when youcaught. For example, typesb[1] gives
                                // luna 0.7 and luna3 0.91, so the rocket base becomes 118.3.
                                float luna = 1;
                                if (typesb[1] || typesb[8])
                                {
                                    luna = 0.7f;
                                }
                                float luna3 = luna;
                                if (youcaught)
                                {
                                    luna3 *= 1.3f;
                                }
                                for (int i = 0; i < (malnatural ? 3 : 10); i++)
                                {
                                    float sz, dir;
                                    // Each flame particle starts up to 49 units from the centre,
                                    // moves at 1 to 4 units per frame, and shrinks by its scale
                                    // divided by a random 10 to 49 each frame.
                                    float sca = (float)rand.NextDouble() * 2 + 3f;
                                    ParticleSp luna2 = new ParticleSp(ParticleSpType.Fire);
                                    sz = rand.Next(0, 50);
                                    dir = (float)MathHelper.ToRadians(rand.Next(0, 360));
                                    luna2.position = position;
                                    luna2.position.X += (float)Math.Cos(dir) * sz;
                                    luna2.position.Y += (float)Math.Sin(dir) * sz;
                                    sz = (float)rand.NextDouble() * 3f + 1;
                                    dir = (float)MathHelper.ToRadians(rand.Next(0, 360));
                                    luna2.speed.X = (float)Math.Cos(dir) * sz;
                                    luna2.speed.Y = (float)Math.Sin(dir) * sz;
                                    luna2.scale = new Vector2(sca, sca);
                                    luna2.angle = dir;
                                    luna2.deletetime = rand.Next(1, 50);
                                    luna2.scaleadd = new Vector2(-sca / rand.Next(10, 50));
                                }
                                if (typesb[2] && typesb[8])
                                {
                                    RocketExplode((int)ExplosionSize(position, 130 * luna3), malnatural ? 30 : 40, Color.Red);
                                }
                                else
                                {
                                    RocketExplode((int)ExplosionSize(position, 130 * luna3), malnatural ? 10 : 20, Color.Red);
                                }
                                if (youcaught)
                                {
                                    // The later checks overwrite aida, so iceColor beats
                                    // typesb[4], which beats typesb[1]. The result is passed as
                                    // the sphere's fourth argument.
                                    int aida = 0;
                                    if (typesb[1])
                                    {
                                        aida = 5;
                                    }
                                    if (typesb[4])
                                    {
                                        aida = 6;
                                    }
                                    if (Particle.iceColor)
                                    {
                                        aida = 4;
                                    }
                                    SphereExplosion highlights = new SphereExplosion(position, ExplosionSize(position, 130 * luna), 30, aida, damage, 0, null);
                                    highlights.isPlayerControlled = true;
                                    highlights.shottypes = originalshottypes;
                                }
                                DestroyTerrainCircle(position, ExplosionSize(position, 95), 20, 5);
                                SunExplosion(position, 120);
                                if (!malnatural)
                                {
                                    Sound.Play("explode2", 0.8f, -0.5f, true, position);
                                }
                            }
                            if (!fillyfix)
                            {
                                if (IsWeather(WeatherEffect.Sunny))
                                {
                                    CollisionRadiusEnemy(position, ExplosionSize(position, 70), damage / 2, shotid + 1, originalshottypes, false, knockback, knockbackdirection);
                                    SunExplosion(position, 80f);
                                }
                                if (typesb[4])
                                {
                                    for (int i = 0; i < 10; i++)
                                    {
                                        float gxy = (float)rand.NextDouble() / 2;
                                        new ParticleIthirandh(position, 2f, 7f, 2, true, rand.Next(20, 50), new Color(gxy, gxy, 1), true, SpriteBlendMode.Additive);
                                    }
                                }
                                // rif rotates the whole ring by a random whole number of degrees
                                // from 0 to 359.
                                float rif = rand.Next(0, 360);
                                // This variant replaces the ring's types with a fixed set. Because
                                // typesb[4] is true here, the terrain test at 880 always passes
                                // and every slot spawns a shot.
                                if (typesb[4] && typesb[7] && typesb[8])
                                {
                                    onid1 = new int[] { 4, 8, -1, -1 };
                                    for (int i = 0; i < complier; i++)
                                    {
                                        float dir = MathHelper.ToRadians(i * (360 / complier) + rif);
                                        if (typesb[4] || !TerrainCheckCamera(position + AngleToVector(dir) * 10))
                                        {
                                            CombinedShotBoki kitty = new CombinedShotBoki(onid1, onid1mod, originalshottypes, position, MathHelper.ToRadians(i * (360 / complier) + rif), true);
                                            kitty.speed *= 1f;
                                            kitty.damage = 15;
                                            kitty.decelframes = 120;
                                            kitty.shotid = shotid;
                                            kitty.underwater = IsUnderWater(position);
                                        }
                                    }
                                }
                                else//regular
                                {
                                    // The regular ring probes the terrain 10 units out along each
                                    // direction. The X coordinate is made camera-relative and
                                    // rounded for the lookup. A shot is skipped there when the
                                    // probe hits terrain, except terrain value 1 with typesb[2],
                                    // values of 32 or more with typesb[9], or any terrain with
                                    // typesb[4].
                                    float rote = RandAngle();
                                    for (int i = 0; i < complier; i++)
                                    {
                                        float dir = MathHelper.ToRadians(i * (360 / complier) + rif);
                                        Vector2 yan = position + AngleToVector(dir) * 10;
                                        byte terrain = TerrainCheckSpecific(new Vector2((float)Math.Round(yan.X - camera), yan.Y));
                                        bool yms = true;
                                        if (terrain > 0)
                                        {
                                            yms = false;
                                        }
                                        if (terrain == 1)
                                        {
                                            if (typesb[2])
                                            {
                                                yms = true;
                                            }
                                        }
                                        if (terrain >= 32)
                                        {
                                            if (typesb[9])
                                            {
                                                yms = true;
                                            }
                                        }
                                        if (typesb[4])
                                        {
                                            yms = true;
                                        }
                                        if (yms)
                                        {
                                            CombinedShotBoki kitty = new CombinedShotBoki(onid1, onid1mod, originalshottypes, position, dir, true);
                                            // Speed is scaled by (wave + 3) / 4, so a wave value
                                            // of 1 keeps full speed and -1 halves it. rote
                                            // advances only when a shot actually spawns.
                                            if (!typesb[4] || typesb[9] || typesb[0])
                                            {
                                                kitty.speed *= (TriangleWaveSin(rote * 5) + 3) / 4f;
                                            }
                                            kitty.wavesize = 0;
                                            kitty.shotid = shotid;
                                            rote += MathHelper.TwoPi / complier;
                                            kitty.underwater = IsUnderWater(position);
                                            // Each ring shot is advanced one frame immediately, so
                                            // it starts already clear of the centre.
                                            kitty.Update();
                                        }
                                    }
                                }
                            }
                        }
                        // The spent shot stops moving and carves a small crater with radius 30 at
                        // the final position.
                        speed = Vector2.Zero;
                        DestroyTerrainCircle(position, 30, 5f, 3);
                    }
                }
                else if (movementtype == 6)
                {
                    // The typesb[2] + typesb[0] dragon variant. The achievement is granted on the
                    // frame when timer equals exactly 300.
                    if (typesb[2] && typesb[0])
                    {
                        if (timer == 300)
                        {
                            achievements.Add("dragon", 1);
                        }
                        deletewhenoffscreen = false;
                        Vector2 carl = Vector2.Zero;
                        // tgf starts just above 500 squared, and steering toward an enemy needs a
                        // squared distance below 250000, meaning closer than 500 units. On-screen
                        // enemies are the only ones considered.
                        float tgf = 250001;
                        foreach (Enemy enemy in enemies)
                        {
                            if (!enemy.invincible && !enemy.shadowmetal && !enemy.spawning && !enemy.isFriendly && enemy.isEnemy && enemy.position.X >= 0 && enemy.position.X < screenwidth / camerazoom)
                            {
                                if (player.enemycontrolling != enemy)
                                {
                                    if (!enemy.ignoreHoming)
                                    {
                                        if (!enemy.donothing)
                                        {
                                            if (!enemy.hitby.Contains(shotid))
                                            {
                                                if (OnScreen(enemy.position))
                                                {
                                                    float tdy = (float)Math.Abs(DistanceSq(enemy.position, position));
                                                    if (tdy < tgf)
                                                    {
                                                        tgf = tdy;
                                                        carl = enemy.position;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (tgf < 250000)
                        {
                            angle = (float)Math.Atan2(carl.Y - position.Y, carl.X - position.X);
                        }
                        else
                        {
                            // With no target, the shot turns toward the player. The squared
                            // distance is clamped to at most 350, so its square root stays below
                            // about 18.7 and the pull stays close to full strength.
                            angle = (float)Math.Atan2(player.position.Y - position.Y, player.position.X - position.X);
                            tgf = MathHelper.Clamp((float)DistanceSq(player.position, position), 0, 350);
                        }
                        // The pull falls from 1 at distance 0 to 0 at 500 units. For example, an
                        // enemy 250 units away adds 0.5 to the speed each frame. Speed is then
                        // capped at 10, since 100 is 10 squared.
                        float hjk = MathHelper.Lerp(1, 0, (float)Math.Sqrt(tgf) / 500);
                        speed.X += (float)Math.Cos(angle) * hjk * 1f;
                        speed.Y += (float)Math.Sin(angle) * hjk * 1f;
                        if (DistanceSq(Vector2.Zero, speed) > 100)
                        {
                            angle = (float)Math.Atan2(speed.Y, speed.X);
                            speed.X = (float)Math.Cos(angle) * 10f;
                            speed.Y = (float)Math.Sin(angle) * 10f;
                        }
                        new Particle(position, new Vector2(rand.Next(-10, 11) / 30f, rand.Next(-10, 11) / 30f) - speed / 3, 2, 3, 0, Color.White, Color.Red, rand.Next(-5, 5), rand.Next(35, 75));
                        fire = new ParticleSp(ParticleSpType.Fire);
                        fire.position = position;
                        fire.speed = -speed;
                        fire.scale = new Vector2(3f, 3f);
                        fire.deletetime = 30;
                        fire.scaleadd = -fire.scale / fire.deletetime;
                        fire.angle = MathHelper.ToRadians(rand.Next(0, 360));
                        fire = new ParticleSp(ParticleSpType.Fire);
                        fire.position = position;
                        fire.speed = Vector2.Zero;
                        fire.scale = new Vector2((float)rand.NextDouble() * 1.5f + 0.5f);
                        fire.deletetime = rand.Next(30, 75);
                        fire.angle = MathHelper.ToRadians(rand.Next(0, 360));
                        position = Loop(position);
                        // Deals 1 damage in a radius of 20 on about half of the frames, with id
                        // -1.
                        if (rand.Next(0, 2) == 0)
                        {
                            CollisionRadiusEnemy(position, 20, 1, -1, originalshottypes, false, knockback, knockbackdirection);
                        }
                        BigExplosion(position, 30, 0.2f, 0.1f, new Color(255, (byte)rand.Next(0, 255), 0));
                        // Adding 0.35 per frame makes the spawn loop at 1193 fire roughly once
                        // every three frames, since 0.35 * 3 = 1.05.
                        tornadotimer += 0.35f;
                    }
                    else
                    {
                        // fvt doubles the tornado's reach and particle speed in windy weather.
                        int fvt = 1;
                        if (IsWeather(WeatherEffect.Wind))
                        {
                            fvt = 2;
                        }
                        if (typesb[2])
                        {
                            ParticleSp r = new ParticleSp(IsUnderWater(position) && !waterIsLava ? ParticleSpType.Water : ParticleSpType.Fire);
                            r.position = position;
                            int oip = 1;
                            // oip flips sign on alternate frames, so the exhaust wobbles to both
                            // sides. The wobble is rotated into the tornado's heading.
                            if (timer % 2 == 0)
                            {
                                oip = -oip;
                            }
                            r.speed = RotateVectorAroundPoint(new Vector2(0, (float)Math.Sin(timer / 4f)) * oip, Vector2.Zero, angle) * fvt;
                            r.scale = new Vector2(1.3f, 0.6f);
                            r.deletetime = rand.Next(15, 25);
                            r.angle = angle;
                            if (typesb[4])
                            {
                                r.graphics.Y += 40;
                            }
                        }
                        if (typesb[0] && !typesb[9])
                        {
                            // After 220 frames, typesb[0] without typesb[9] turns the velocity by
                            // 1/20 rad per frame toward whichever side HomingAngle reports. The
                            // facing is then updated to match.
                            if (timer > 220)
                            {
                                float lg = HomingAngle(position, AngleTo(Vector2.Zero, speed), 2, 50, shotid);
                                if (lg != 0)
                                {
                                    speed = RotateVectorAroundPoint(speed, Vector2.Zero, Math.Sign(lg) / 20f);
                                }
                                angle = AngleTo(Vector2.Zero, speed);
                            }

                        }
                        Color q = Color.White;
                        Color col;
                        // lenmod sets the tornado's drawn length. It defaults to brickheight,
                        // becomes 75 or 85 with typesb[9], and is overwritten to 80 with
                        // typesb[1].
                        int lenmod = brickheight;
                        if (typesb[2] && typesb[4])
                        {
                            col = Color.Red;
                            q = new Color((byte)255, (byte)0, (byte)255);
                        }
                        else if (typesb[9])
                        {
                            lenmod = 75;
                            if (!typesb[1])
                            {
                                col = HSV(position.Y / screenheight, 0.8f, 1, 0.8f);
                            }
                            else
                            {
                                col = HSV(time / 20f, 0.8f, 1, 0.8f);
                            }
                            if (typesb[5])
                            {
                                lenmod = 85;
                            }
                        }
                        else if (typesb[2])
                        {
                            col = new Color((byte)255, (byte)rand.Next(50, 255), (byte)rand.Next(50, 255), (byte)200);
                        }
                        else if (typesb[4])
                        {
                            col = new Color((byte)rand.Next(50, 255), (byte)rand.Next(50, 255), (byte)255, (byte)200);
                        }
                        else if (typesb[3])
                        {
                            col = new Color((byte)255, (byte)rand.Next(50, 255), (byte)255, (byte)200);
                        }
                        else if (typesb[5])
                        {
                            col = new Color((byte)255, (byte)255, (byte)rand.Next(50, 255), (byte)200);
                        }
                        else if (typesb[8])
                        {
                            col = new Color((byte)rand.Next(50, 255), (byte)255, (byte)255, (byte)200);
                        }
                        else if (typesb[1] && !typesb[7])
                        {
                            col = new Color((byte)255, (byte)255, (byte)255, (byte)255);
                        }
                        else
                        {
                            col = new Color((byte)rand.Next(50, 255), (byte)255, (byte)rand.Next(50, 255), (byte)200);
                        }
                        if (typesb[1])
                        {
                            lenmod = 80;
                        }
                        if (IsWeather(WeatherEffect.Wind))
                        {
                            col = Color.White;
                        }
                        for (int i = 0; i < 4; i++)
                        {
                            // zxc is +1 or -1 depending on whether shotid is odd or even, which
                            // decides the spin direction. Each of the four particles sits a
                            // quarter turn apart on an ellipse 20 units wide and 80 * fvt long,
                            // which grows to full size over the first 10 counts of time, or 5 with
                            // typesb[9].
                            int zxc = (shotid % 2 * 2 - 1);
                            float qwe = timer / 8f;
                            if (typesb[9])
                            {
                                qwe *= 2;
                            }
                            Vector2 wert = AngleToVector(zxc * qwe + shotid + i * MathHelper.PiOver2) * new Vector2(20, 80 * fvt) * MathHelper.Clamp((time / 10f) * (typesb[9] ? 2 : 1), 0, 1);
                            // Odd-numbered particles sit at 80% radius and fade sooner, unless
                            // typesb[1] or typesb[9] is set.
                            bool y = i % 2 == 1 && !typesb[1] && !typesb[9];
                            if (y)
                            {
                                wert *= 0.8f;
                            }
                            Vector2 conid = Vector2.Zero;
                            wert = RotateVectorAroundPoint(wert, Vector2.Zero, angle);
                            new Particle(position + wert, conid, 2, i % 2 == 0 ? 1.5f : 0.8f, 0, q, col, RandUnit() * 10,
                                         y ? rand.Next(15, 20) : rand.Next(35, 45)).draw = true;
                        }
                        time++;
                        // The length passed in is lenmod * 40 / brickheight with integer division,
                        // so the default lenmod gives 40.
                        ParticleTornado adropp = new ParticleTornado(position, angle, lenmod * 40 / brickheight, MathHelper.Clamp(time / 5f, 0, 1) * fvt, col);
                        adropp.extendmult *= 2;
                        // typesb[9] without typesb[1] damages with a column instead of circles.
                        // With typesb[5] the column runs from the camera top down to the shot, is
                        // 50 * fvt wide, and exists only while the shot is below that top. Without
                        // typesb[5] it runs from the shot downward, playheight tall and 30 * fvt
                        // wide.
                        if (typesb[9] && !typesb[1])
                        {
                            if (typesb[5])
                            {
                                if (position.Y > cameray)
                                {
                                    collisioninfo.Add("electric:1");
                                    CollisionAABBEnemy(new Rectangle((int)position.X - 25 * fvt, cameray, 50 * fvt, (int)position.Y - cameray), damage, shotid, originalshottypes, true,
                                                        hitintensity, hitdistort, knockback, knockbackdirection);
                                }
                                DestroyTerrainCircle(position, 50, 10, 1);
                            }
                            else
                            {
                                CollisionAABBEnemy(new Rectangle((int)position.X - 15 * fvt, (int)position.Y, 30 * fvt, playheight), damage, shotid, originalshottypes, false,
                                                    hitintensity, hitdistort, knockback, knockbackdirection);
                            }
                        }
                        else if (!typesb[1])//normal tornado
                        {
                            // The normal tornado places hit circles of radius 20 on both sides of
                            // its axis, at 17.5 and 52.5 units times fvt. The inner pair deals 20
                            // and the outer pair 10. Knockback is -hold * sign(a), which points
                            // from each circle back toward the axis.
                            for (int i = 0; i < 2; i++)
                            {
                                for (int a = -1; a <= 1; a += 2)
                                {
                                    if (lightningbased)
                                    {
                                        collisioninfo.Add("electric:1");
                                    }
                                    // Tags are added to collisioninfo before each hit check.
                                    collisioninfo.Add("wind:1");
                                    Vector2 hold = AngleToVector(angle + MathHelper.PiOver2);
                                    CollisionRadiusEnemy(position + hold * (i + 0.5f) * a * 35 * fvt, 20, (int)(20 * (1 - i / 2f)), shotid, originalshottypes, false, 1, -hold * Math.Sign(a));
                                    // In wind, extra circles are added at the centre (i = 0) and
                                    // at 35 * fvt out.
                                    if (fvt > 1)
                                    {
                                        if (lightningbased)
                                        {
                                            collisioninfo.Add("electric:1");
                                        }
                                        collisioninfo.Add("wind:1");
                                        CollisionRadiusEnemy(position + hold * (i + 0) * a * 35 * fvt, 20, (int)(20 * (1 - i / 2f)), shotid, originalshottypes, false, 1, -hold * Math.Sign(a));
                                    }
                                }
                            }
                        }
                        // Each frame adds 4 / (cooldown - tornadodelay) to the spawn accumulator,
                        // twice with typesb[9] unless typesb[5] is set. For example, a gap of 40
                        // adds 0.1 per frame, so a shot spawns every 10 frames.
                        for (int i = 0; i < (typesb[9] && !typesb[5] ? 2 : 1); i++)
                        {
                            tornadotimer += 1f / (cooldown - tornadodelay) * 4f;
                        }
                        if (typesb[1] && typesb[8])
                        {
                            tornadotimer += 1f / (cooldown - tornadodelay) * 6f;
                        }
                    }
                    // Every whole unit in the accumulator produces one spawn pass, so a large
                    // increment can spawn several times in one frame. Each pass still subtracts 1
                    // at 1332, even when the vertical band check skips the spawning.
                    while (tornadotimer >= 1f)
                    {
                        // && binds tighter than ||, so spawning needs the shot inside the vertical
                        // band between the top and bottom thresholds. The dragon variant and
                        // vertically looping levels skip that test.
                        if (position.Y > screentopthreshold && position.Y < playheight - screenbottomthreshold || (typesb[2] && typesb[0]) || loopvertically)
                        {
                            // wus is 0.5 to 0.9 in steps of 0.1 because rand.Next(5, 10) excludes
                            // 10. It scales the child speed and gets +0.25 in the typesb[5] case.
                            float wus = rand.Next(5, 10) / 10f;
                            int eggs = 1;
                            if (typesb[5] && !typesb[4])
                            {
                                eggs = 5;
                                wus += 0.25f;
                            }
                            else if (typesb[2] && typesb[8])
                            {
                                eggs = 4;
                            }
                            // The children's types drop 5 and 6. This copy is used by the
                            // typesb[3] spawner child and for the sounds.
                            int[] oiprx = new int[4];
                            int[] oiprz = new int[4];
                            types.CopyTo(oiprx, 0);
                            typesmod.CopyTo(oiprz, 0);
                            for (int i = oiprx.Length - 1; i >= 0; i--)
                            {
                                if (oiprx[i] == 5 || oiprx[i] == 6)
                                {
                                    oiprx[i] = -1;
                                }
                            }
                            if (typesb[5] && originalshottypes.Count((int p) => { return p >= 0; }) == 2)
                            {
                                PlaySoundsBoki(new int[] { 5 });
                            }
                            else
                            {
                                PlaySoundsBoki(oiprx, 0.9f);
                            }
                            for (int i = 0; i < eggs; i++)
                            {
                                if (typesb[2] && typesb[9])
                                {
                                    // Two shots are added on top of the chain below. Negating
                                    // speedmagnitude and then negating the vector leaves speed
                                    // pointing along the angle. The rewind loop then backs each
                                    // shot up until it is off screen, so it flies in from outside.
                                    // The second shot's spread is up to ±55° instead of ±5°.
                                    for (int a = 0; a <= 1; a++)
                                    {
                                        CombinedShotBoki ftu = new CombinedShotBoki(types, typesmod, originalshottypes, position,
                                                           MathHelper.ToRadians(tornadodirection * 90 + rand.Next(-5, 6) * (1 + a * 10)) + angle, true);
                                        ftu.position = position;
                                        ftu.position2 = position;
                                        ftu.speedmagnitude *= -wus;
                                        ftu.speed = -new Vector2((float)(Math.Cos(ftu.angle) * ftu.speedmagnitude),
                                                                     (float)(Math.Sin(ftu.angle) * ftu.speedmagnitude));
                                        ftu.knockbackdirection = -AngleToVector(AngleTo(Vector2.Zero, ftu.speed));
                                        while (OnScreen(ftu.position))
                                        {
                                            ftu.position -= ftu.speed;
                                            ftu.position2 -= ftu.speed;
                                        }
                                        // Every spawn flips tornadodirection, so successive
                                        // children alternate sides at ±90° from the tornado's
                                        // heading.
                                        tornadodirection = -tornadodirection;
                                    }
                                }
                                if (typesb[3])
                                {
                                    CombinedShotSpawnerBoki btu = new CombinedShotSpawnerBoki(oiprx, oiprz, originalshottypes, position,
                                                                                               MathHelper.ToRadians(tornadodirection * 90 + rand.Next(-5, 6)) + angle, true);
                                    if (IsWeather(WeatherEffect.Wind))
                                    {
                                        btu.speed *= 2;
                                    }
                                    tornadodirection = -tornadodirection;
                                }
                                else if (typesb[4] && typesb[5])
                                {
                                    float mayday = rand.Next(-10, 11);
                                    int[] jkl = new int[] { 0, -1, 1 };
                                    for (int a = 0; a < 3; a++)
                                    {
                                        CombinedShotBoki xcv = new CombinedShotBoki(types, typesmod, originalshottypes, position,
                                                           MathHelper.ToRadians(tornadodirection * 90 - 90 + mayday), true);
                                        xcv.wavesize = jkl[a];
                                        xcv.waveoffset = 0;
                                        xcv.speedmagnitude *= wus;
                                        xcv.speed = new Vector2((float)(Math.Cos(xcv.angle) * xcv.speedmagnitude),
                                                                     (float)(Math.Sin(xcv.angle) * xcv.speedmagnitude));
                                        xcv.knockbackdirection = -AngleToVector(AngleTo(Vector2.Zero, xcv.speed));
                                    }
                                    tornadodirection = -tornadodirection;
                                }
                                else
                                {
                                    CombinedShotBoki uqx;
                                    if (typesb[0] && typesb[2])
                                    {
                                        uqx = new CombinedShotBoki(new int[] { 2, 5, 0, -1 }, new int[4],
                                                                           originalshottypes, position,
                                                                           MathHelper.ToRadians(tornadodirection * 90 + rand.Next(-5, 6)) + angle, true);
                                    }
                                    else
                                    {
                                        uqx = new CombinedShotBoki(types, typesmod, originalshottypes, position,
                                                                    MathHelper.ToRadians(tornadodirection * 90 + rand.Next(-5, 6)) + angle, true);
                                        if (typesb[4] && !typesb[9] && !typesb[2])
                                        {
                                            // typesb[4] without typesb[9] or typesb[2] adds a
                                            // second shot at tornadodirection * 110° that shares
                                            // uqx's id.
                                            CombinedShotBoki zza = new CombinedShotBoki(types, typesmod, originalshottypes, position,
                                                           MathHelper.ToRadians(tornadodirection * 110) + angle, true);
                                            zza.shotid = uqx.shotid;
                                        }
                                    }
                                    if (typesb[9])
                                    {
                                        uqx.shotid = shotid;
                                    }
                                    else
                                    {
                                        // Without typesb[9], the child's id is shotid plus 0, 1 or
                                        // 2.
                                        uqx.shotid = shotid + rand.Next(0, 3);
                                    }
                                    uqx.position = position;
                                    uqx.position2 = position;
                                    uqx.speedmagnitude *= wus;
                                    uqx.speed = new Vector2((float)(Math.Cos(uqx.angle) * uqx.speedmagnitude),
                                                                 (float)(Math.Sin(uqx.angle) * uqx.speedmagnitude));
                                    if (!typesb[8])
                                    {
                                        uqx.knockbackdirection = -AngleToVector(AngleTo(Vector2.Zero, uqx.speed));
                                    }
                                    if (typesb[5] && typesb[9])
                                    {
                                        uqx.explosionradius = 25;
                                    }
                                    if (IsWeather(WeatherEffect.Wind))
                                    {
                                        uqx.speed *= 2;
                                    }
                                    // With typesb[1] and typesb[9], the child is run through
                                    // Update until it deletes itself, so its whole flight resolves
                                    // within this frame.
                                    if (typesb[1] && typesb[9])
                                    {
                                        while (!uqx.delete)
                                        {
                                            uqx.Update();
                                        }
                                    }
                                    tornadodirection = -tornadodirection;
                                }
                            }
                        }
                        tornadotimer--;
                        // Each spawn pass moves the distortion effect to 128 units behind the
                        // tornado and restarts its animation.
                        distort.position = position - AngleToVector(angle) * 32 * 4;
                        distort.angle = angle;
                        distort.speed = speed;
                        distort.scale1 = 8;
                        distort.currentframe = 0;
                        // When typesb[2] + typesb[8] rises above the camera top, detonateoncontact
                        // works as a one-shot latch for a large blast: radius 430, damage 40,
                        // knockback 3. The flag is checked here before the blast, so the blast
                        // fires at most once.
                        if (typesb[2] && typesb[8] && position.Y < cameray && !detonateoncontact)
                        {
                            detonateoncontact = true;
                            Sound.Play("explode2", 0.8f, -1);
                            Sound.Play("explode2", 0.8f, 0.5f);
                            RocketExplode(230, 40, Color.Red);
                            BigExplosion(position, 30, 0.5f, 0.8f, Color.Red);
                            ShakeScreen(20, 15);
                            CollisionRadiusEnemy(position, 430, 40, NewShotID(), originalshottypes, false, 3, Vector2.Zero);
                            for (int i = 0; i < 40; i++)
                            {
                                ParticleSp e = new ParticleSp(ParticleSpType.Fire);
                                e.position = position;
                                e.speed = AngleToVector(RandAngle()) * RandUnit() * 10;
                                e.wrap = true;
                                e.scale = Vector2.One * (float)rand.NextDouble() * 4;
                                int u = rand.Next(20, 40);
                                e.scaleadd = new Vector2(-0.75f / u, -0.75f / u);
                                e.angle = RandAngle();
                                e.deletetime = rand.Next(30, brickheight);
                            }
                            for (int i = 2; i < 6; i++)
                            {
                                new ParticleFireExplosion(position, Vector2.Zero, 40 + i * 5, i * 2, i * 4, Color.Red, Color.Yellow, Color.White, false);
                            }
                        }
                    }
                    // typesb[2] + typesb[4] + typesb[6] reverses off the top edge. numbounces
                    // stops it from happening a second time.
                    if (typesb[2] && typesb[4] && typesb[6] && numbounces == 0 && position.Y < 10 + cameray)
                    {
                        speed = -speed;
                        angle += (float)Math.PI;
                        numbounces++;
                    }
                    base.Update();
                }
            }
        }
    }
}
