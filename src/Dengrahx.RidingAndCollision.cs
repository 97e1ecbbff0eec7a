/*
 * Implements a ridable enemy's mount and dismount sequence, its flamethrower, its terrain and
 * damage reactions, and its level-editor options. HandleEntering drives the `enteringanimation`
 * state: -1 means idle, values from 0 up to 1 play the mounting sequence, and 1 or more means the
 * sequence has finished. A Boki player ends up riding and steering the enemy. Any other player
 * type instead turns it into a friendly follower. Flamethrower takes its nozzle point from
 * DefaultHeadPos, which builds on Rot and Offset, or from the chain tip during a chain attack, and
 * samples ten points along a 300-unit line. Damage first filters hits by hitbox and by ridden
 * state, then applies defense before passing the hit to the base Enemy.
 */
using System;
using System.Net.Sockets;
using System.Linq;
using System.Media;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ICSharpCode.SharpZipLib.Zip;
using System.Xml.Serialization;
namespace kitty
{
    public partial class Main : Game
    {
        public partial class Dengrahx : Enemy
        {
            /// <summary>
            /// Clears the chain-attack flag and its timer. The dismount check in HandleEntering
            /// refuses to eject the player while `chainattack` is set, and Flamethrower moves its
            /// nozzle to the chain tip while it is set.
            /// </summary>
            public void Reset()
            {
                chainattack = false;
                chainattacktime = 0f;
            }

            /// <summary>
            /// Runs once per frame. It first checks for a dismount, then advances any mounting
            /// sequence in progress, and otherwise tests whether a new mount can start. Because of
            /// operator precedence, the first condition reads as (drop pressed and `canexit`) or
            /// `forcedexit`.
            /// </summary>
            void HandleEntering()
            {
                if (ControlledDrop() == input.push && canexit || forcedexit)
                {
                    // Ejection only happens once mounting has fully finished and the enemy is
                    // neither chain attacking nor turning. Otherwise the request is ignored for
                    // this frame.
                    if (enteringanimation >= 1 && !chainattack && !turning)
                    {
                        ignoreHoming = false;
                        // Sets `playerexittimer` so that the mount test further down, which
                        // requires it to be 0, cannot re-enter straight away. The timer counts
                        // down only while the enemy is ridable and unridden.
                        playerexittimer = brickheight;
                        player.enemycontrolling = null;
                        player.position = position;
                        player.stunframes = 0;
                        // Places the player 30 units above the enemy and 30 units ahead in its
                        // facing direction. This launches the player clear of the body instead of
                        // leaving them inside it.
                        player.position.Y -= 30;
                        player.position.X += direction * 30;
                        player.direction = direction;
                        player.xmomentum = 0.5f * direction;
                        player.xmomentumdamage = false;
                        weaponbar.SwitchedBar();
                        player.xspeed = direction * 7;
                        // Guarantees an upward launch speed of at least 6. An airborne enemy's
                        // vertical speed is then added on top. For example, a player at yspeed 0
                        // on an enemy falling at speed.Y -3 ends at -6 + -3 = -9.
                        if (player.yspeed > -6)
                        {
                            player.yspeed = -6;
                        }
                        if (!onground)
                        {
                            player.yspeed += speed.Y;
                        }
                        player.forcefulljump = true;
                        player.doublejumped = true;

                        player.SetPlayerAnim(3);

                        // Setting -1 returns the state to idle. That matters because the mount
                        // blocker loop treats any `enteringanimation` of 0 or more as an active
                        // mount.
                        enteringanimation = -1;
                    }
                }
                // A mount is in progress. `processoffscreen` keeps this enemy updating even when
                // the camera is elsewhere, so the sequence can finish.
                if (enteringanimation >= 0 && enteringanimation < 1)
                {
                    processoffscreen = true;

                    if (player is Boki)
                    {
                        // Lets each cape segment ease 30% of the way toward the previous one and
                        // damps its speed by 5% per frame. This settles the cape while the player
                        // is held still.
                        if ((player as Boki).cape != null)
                        {
                            for (int i = 1; i < (player as Boki).cape.speeds.Length; i++)
                            {
                                (player as Boki).cape.speeds[i] *= 0.95f;
                                (player as Boki).cape.positions[i] += ((player as Boki).cape.positions[i - 1] - (player as Boki).cape.positions[i]) * 0.3f;
                            }
                        }
                        // Freezes the player and refreshes short no-input and invincibility
                        // windows every frame, so the player cannot act or be hurt while being
                        // pulled into the seat.
                        player.xspeed = 0;
                        player.yspeed = 0;
                        player.stunframes = 0;
                        player.shotdelay = 10;
                        player.invincibilityframes = 3;
                        player.noinputframes = 3;
                        player.doublejumped = true;
                        player.drawbelowenemies = true;
                        // The first half runs from 0 to 0.5 at 1/30 per frame, which is 15 frames.
                        // The second half runs from 0.5 to 1 at 1/90 per frame, which is 45
                        // frames.
                        if (enteringanimation < 0.5f)
                        {
                            player.direction = -direction;

                            // Moves the player one fifth of the remaining gap per frame toward a
                            // point 110 units ahead of the enemy. This is an eased approach that
                            // slows as it closes.
                            player.position.X += (position.X + direction * 110 - player.position.X) / 5;
                            player.position.Y += (position.Y - player.position.Y) / 5;
                            player.animation = 56;
                            // Counts the frame down as the animation advances. At 0 and 0.1 the
                            // value is clamped to 2, at 0.2 it is 1, and from 0.3 on it is 0.
                            player.frame = MathHelper.Clamp((0.3f - enteringanimation) * 10, 0, 2);
                            enteringanimation += 0.033333335f;

                            // The sound plays exactly once, on the frame that crosses 0.5, because
                            // the increment is applied just before this check.
                            if (enteringanimation >= 0.5f)
                            {
                                Sound.Play("swosh", 0.5f, 1);
                            }
                        }
                        else
                        {
                            player.direction = -direction;
                            
                            // Steps the player 5 units per frame toward a seat point 10 units
                            // behind the enemy's centre. It snaps onto that point once within 5
                            // units, so it never overshoots.
                            if (Math.Abs(player.position.X - (position.X + direction * -10)) > 5)
                            {
                                player.position.X -= 5 * Math.Sign(player.position.X - (position.X + direction * -10));
                            }
                            else
                            {
                                player.position.X = (position.X + direction * -10);
                            }
                            player.position.Y += (position.Y - 40 - player.position.Y) / 10;
                            player.animation = 44;
                            // Scales the remaining progress to frames 0 to 10. The frame reaches
                            // 10 at about 0.68, for example (0.682 - 0.5) * 55 ≈ 10.
                            player.frame = MathHelper.Clamp((enteringanimation - 0.5f) * 55, 0, 10);
                            enteringanimation += 0.011111111f;
                        }
                        player.ridingtime = 2;
                        player.onground = false;

                        // Mounting completes here. Linking `player.enemycontrolling` to this enemy
                        // is what IsControlled and the dismount test depend on.
                        if (enteringanimation >= 1)
                        {
                            alwaysflashred = false;
                            player.enemycontrolling = this;
                            weaponbar.SwitchedBar();
                            invincible = false;
                            ignoreHoming = false;
                            player.invincibilityframes = 20;
                            frame = 0;
                            hasnotbeenridden = false;
                            sound.Pitch = 1;
                            sound.Volume = Sound.GetVolumeMult(position);
                        }
                    }
                    else
                    {
                        // Handles non-Boki players. The sequence plays an error sound instead of
                        // seating the player, and it runs at 0.00625 per frame, which is 160
                        // frames. The volume stays at 1 until 0.5 and then fades to 0 at 1, while
                        // the pitch rises with progress.
                        if (frame % 4 == 0)
                        {
                            Sound.Play("error", Math.Min(2 - enteringanimation * 2, 1), enteringanimation * 2 + RandUnit() * 0.3f, true, position);
                        }
                        enteringanimation += 0.00625f;
                        player.stunframes = 2;
                        player.stuntype = -1;
                        player.shotdelay = 10;
                        player.invincibilityframes = 2;
                        player.direction = -direction;
                        // Keeps the player in the stunned animation for the first 80% of the
                        // sequence. Animation 5 only has its frame pinned to 0.
                        if (enteringanimation < 0.8f)
                        {
                            if (player.animation == 5)
                            {
                                player.frame = 0;
                            }
                            else if (player.animation != 3)
                            {
                                player.SetPlayerAnim(3);
                            }
                        }

                        // Ends the sequence by making the enemy a friendly follower of the player
                        // rather than a mount. Setting `ridable` to false stops future mount
                        // tests, and Damage later gives a follower defense 10.
                        if (enteringanimation >= 1)
                        {
                            alwaysflashred = false;
                            following = player;
                            deltaaura = true;
                            ignoreHoming = false;
                            ridable = false;
                            vulnerabletoenemyshots = true;
                            invincible = false;
                            isFriendly = true;
                            player.invincibilityframes = 20;
                            frame = 0;
                            hasnotbeenridden = false;
                            sound.Pitch = 1;
                            sound.Volume = Sound.GetVolumeMult(position);
                            aiflamethrowerdelay = 1;
                        }
                    }
                }
                else if (ridable && !IsControlled())
                {
                    // Toggles `delayanimation` between 0 and 1 on every frame while the enemy
                    // waits to be mounted.
                    if (delayanimation == 0)
                    {
                        delayanimation = 1;
                    }
                    else
                    {
                        delayanimation = 0;
                    }
                    bool canenter = false;
                    if (player is Savant)
                    {
                        // This is positive when the player is on the side the enemy faces. For
                        // example, with direction 1 and the player 50 units to the right, 50 * 1 >
                        // 0.
                        bool playerIsInFront = ((player.position.X - position.X) * direction > 0);
                        float disttoplay = Math.Abs(player.position.X - position.X);
                        // A Savant may mount from 20 to 130 units away horizontally and within 60
                        // units vertically, provided it is free, in control, and past the exit
                        // cooldown.
                        if (playerexittimer == 0 && player.enemycontrolling == null && player.control && disttoplay < 130 && disttoplay > 20)
                        {
                            if (playerIsInFront && Math.Abs(player.position.Y - position.Y) < 60)
                            {
                                canenter = true;
                            }
                        }
                    }
                    else
                    {
                        // Other player types must be falling onto the front, flagged by
                        // `standingonfront`, within 100 units, and facing the enemy, among the
                        // other listed conditions.
                        if (playerexittimer == 0 && player.yspeed > 0 && player.enemycontrolling == null && player.control && standingonfront && Math.Abs(player.position.X - position.X) < 100 && player.direction == -direction && player.xspeed > 0)
                        {
                            canenter = true;
                        }
                    }
                    if (canenter)
                    {
                        bool playeriscool = true;

                        // Scans the enemies from last to first and stops at the first blocker. Any
                        // Virs mid-mount blocks, as does any Dengrahx whose state is 0 or more
                        // without a follow target, including one already being ridden. As a
                        // result, only one mount can be in progress or active at a time.
                        for (int i = enemies.Count() - 1; i >= 0 && playeriscool != false; i--)
                        {
                            if (enemies[i] is Virs && (enemies[i] as Virs).enteringanimation >= 0 || enemies[i] is Dengrahx && (enemies[i] as Dengrahx).enteringanimation >= 0 && (enemies[i] as Dengrahx).following == null)
                            {
                                playeriscool = false;
                            }
                        }
                        if (playeriscool)
                        {
                            enteringanimation = 0;
                            forcedexit = false;
                        }
                    }
                    // For a Savant, `standingonfront` is cleared every frame. For other player
                    // types the flag is left as set elsewhere.
                    if (player is Savant)
                    {
                        standingonfront = false;
                    }
                    if (playerexittimer > 0)
                    {
                        playerexittimer--;
                    }
                }
            }
            /// <summary>
            /// Draws the flame and applies its hits each frame. When `outOfFuel` is set, or at
            /// points under non-lava water, it emits gray sputter particles and weaker, shorter
            /// hits instead.
            /// </summary>
            void Flamethrower(bool outOfFuel)
            {
                float flamewidth = 1;
                // Upgraded versions double flamewidth. That widens particle spread fourfold
                // (10·flamewidth·flamewidth: 10 → 40 px) and enemy hit radius from 70 to 140.
                if (version > 0)
                {
                    flamewidth = 2;
                }
                // A ridden enemy fires at full reach immediately. An AI-driven flame grows by
                // 1/120 per frame, reaching full length after 120 frames, and is clamped at 1.
                if (ridable)
                {
                    flamethrowerlength = 1;
                }
                else
                {
                    flamethrowerlength += 0.008333334f;
                }
                if (flamethrowerlength > 1)
                {
                    flamethrowerlength = 1;
                }

                Vector2 defaultheadpos = DefaultHeadPos();
                float headangle = angle;

                // Adds 180 degrees to the body angle when facing left, so the flame points forward
                // in either direction.
                if (direction < 0)
                {
                    headangle += MathHelper.ToRadians(180);
                }

                headangle += flamethrowerangle;

                // During a chain attack, the nozzle moves to the chain's last segment and aims
                // along the line from the second-to-last segment to the last.
                if (chainattack)
                {
                    defaultheadpos = chain.positions[chain.positions.Length - 1];
                    headangle = AngleTo(chain.positions[chain.positions.Length - 2], chain.positions[chain.positions.Length - 1]);
                }

                // Pushes the origin 50 units out along the heading. `scale` is the full 300-unit
                // flame vector, which `flamethrowerlength` shortens.
                defaultheadpos += AngleToVector(headangle) * 50;
                Vector2 scale = AngleToVector(headangle) * 300;
                // Takes ten samples at fractions i/10 of the flame. At full length they fall at 0,
                // 30, … 270 units from the origin.
                for (int i = 0; i < 10; i++)
                {
                    if (!outOfFuel && (!IsUnderWater(defaultheadpos + scale * (i / 10f)) || waterIsLava))
                    {
                        ParticleSp part = new ParticleSp(ParticleSpType.Fire);
                        part.position = defaultheadpos + scale * (i / 10f) * flamethrowerlength + Main.AngleToVector(Main.RandAngle()) * 10 * flamewidth * flamewidth * Main.RandUnit();
                        part.deletetime = rand.Next(10, 30);
                        part.angle = headangle;
                        part.scale = new Vector2(2, 1 * flamewidth);
                        // Over the particle's lifetime its X scale grows by its starting value (2
                        // → 4) while its Y scale shrinks to 0. The 22-unit total backward
                        // acceleration outweighs the initial forward speed of 5, so the particle
                        // slows down and reverses.
                        part.scaleadd = new Vector2(1, -1) * part.scale / part.deletetime;
                        part.speed = AngleToVector(headangle) * 5 + AngleToVector(headangle + MathHelper.ToRadians(90)) * RandUnit() * 6;
                        part.acceleration = AngleToVector(headangle) * -22 / part.deletetime;
                        if (version > 0 && rand.Next(0, 2) == 0)
                        {
                            part.graphics.Y += 40;
                            part.color.R = 128;
                        }
                        // Burns vines only at samples 0, 3, 6 and 9, each with radius 30.
                        if (i % 3 == 0)
                        {
                            BurnVines(defaultheadpos + scale * (i / 10f) * flamethrowerlength, 30);
                        }
                        // A wild enemy hits only the player. A return value of 2 cancels
                        // `aichargingflame`. A ridden enemy or a follower tags its hits with
                        // "dengrahx:1" and hits enemies with a radius of 70 * flamewidth.
                        if (!ridable && following == null)
                        {
                            if (CollisionRadiusPlayer(defaultheadpos + scale * (i / 10f) * flamethrowerlength, 50, 20, this) == 2)
                            {
                                aichargingflame = false;
                            }
                        }
                        else
                        {
                            collisioninfo.Add("dengrahx:1");
                            CollisionRadiusEnemy(defaultheadpos + scale * (i / 10f) * flamethrowerlength, (int)(70 * flamewidth), 30, flameshotid, new int[] { -1 }, true, 3, AngleToVector(headangle));
                        }
                    }
                    else if (i < 5)
                    {
                        collisioninfo.Add("dengrahx:1");
                        CollisionRadiusEnemy(defaultheadpos + scale * (i / 10f) * flamethrowerlength, 10, 0, flameshotid, new int[] { -1 }, true, 3, AngleToVector(headangle + RandUnit()));
                    }
                }
                if (version > 0 && !outOfFuel && OnScreen(defaultheadpos + scale * flamethrowerlength / 2, 20))
                {
                    BigExplosion(Vector2.Lerp(defaultheadpos, defaultheadpos + scale * flamethrowerlength, (float)rand.NextDouble()), 10, 0.05f, 0.05f, new Color(1, (float)Math.Sin(frame / 3f) * 0.5f + 0.5f, 0));
                }

                // The green channel oscillates with a period of about 63 frames (2π * 10), cycling
                // the color between red and yellow. Upgraded versions swap the channels to give a
                // green-dominant palette.
                Color parColor = new Color(1, (float)Math.Sin(frame / 10f) * 0.5f + 0.5f, 0);
                if (version > 0)
                {
                    parColor.R = parColor.G;
                    parColor.G = 255;
                }
                int pardrawtype = 11;
                if (rand.Next(0, 2) == 0)
                {
                    pardrawtype = 8;
                }
                // One extra pair of particles spawns at a single random point along the flame each
                // frame, using draw type 11 or 8 at even odds, and 3 or 0 for the second particle.
                int parframes = rand.Next(15, 70);

                Vector2 pos1 = Vector2.Lerp(defaultheadpos, defaultheadpos + scale * flamethrowerlength, (float)rand.NextDouble());
                if (!outOfFuel && (!IsUnderWater(pos1) || waterIsLava))
                {
                    // Over lava, on every fifth frame there is a 1-in-3 chance to test for a lava
                    // pillar. The test is made at the point halfway between the random sample and
                    // the flame tip.
                    if (waterIsLava && frame % 5 == 0 && Main.rand.Next(0, 3) == 0)
                    {
                        CheckIfExplosionCreatesLavaPillar(Vector2.Lerp(pos1, defaultheadpos + scale * flamethrowerlength, 0.5f));
                    }

                    Particle testpart = new Particle(pos1, AngleToVector(headangle) * 5 + AngleToVector(headangle + MathHelper.ToRadians(90)) * RandUnit() * 7,
                        pardrawtype, 3, 0, parColor, Color.Black, 0, parframes, Vector2.One, Vector2.One, RandAngle(), 3);
                    testpart.rect.Inflate(-2, -2);
                    // This X acceleration cancels the particle's horizontal speed in half its
                    // lifetime and then reverses it, while the -0.1 Y term makes it drift upward.
                    testpart.acceleration = new Vector2(2 * testpart.speed.X / -parframes, -0.1f);

                    testpart = new Particle(pos1, AngleToVector(headangle) * 5 + AngleToVector(headangle + MathHelper.ToRadians(90)) * RandUnit() * 4,
                    pardrawtype - 8, 2, 0, parColor, Color.Black, 0, parframes, Vector2.One, Vector2.One, RandAngle(), 0);
                    testpart.acceleration = AngleToVector(headangle) * -30 / parframes;
                    testpart.rect.Inflate(-2, -2);
                }
                else
                {
                    // Sputtering smoke starts 25 units behind the nozzle and moves forward at a
                    // random speed between 7 and 15.
                    Particle testpart = new Particle(defaultheadpos - AngleToVector(headangle) * 25, AngleToVector(headangle) * (float)(rand.NextDouble() * 8 + 7) + AngleToVector(headangle + MathHelper.ToRadians(90)) * RandUnit() * 2,
                        pardrawtype - 8, 0.5f, 0, Color.Gray, Color.Black, 0, parframes, Vector2.One, Vector2.One, RandAngle(), 0);
                    testpart.acceleration = AngleToVector(headangle) * -20 / parframes;
                    testpart.acceleration.Y -= 0.1f;
                    testpart.rect.Inflate(-2, -2);

                    // Upgraded versions also fire an ExchikkeShot while sputtering. It counts as
                    // player-controlled only when the enemy is ridable, and it shares
                    // `flameshotid`.
                    if (version > 0)
                    {
                        ExchikkeShot shot = new ExchikkeShot(0, defaultheadpos - AngleToVector(headangle) * 25, AngleToVector(headangle) * 6 + Main.AngleToVector(RandAngle()) * RandUnit() * 3, this);
                        shot.isPlayerControlled = ridable;
                        shot.timer = 30;
                        shot.shotid = flameshotid;

                        if (frame % 8 == 0)
                        {
                            Sound.Play("flame", 0.2f, (float)rand.NextDouble() * 0.2f + 0.8f);
                        }
                    }
                }
            }
            /// <summary>
            /// Rotates a local offset around the origin by the body's current tilt.
            /// </summary>
            Vector2 Rot(Vector2 input)
            {
                Vector2 output = RotateVectorAroundPoint(input, Vector2.Zero, angle);
                return output;
            }
            /// <summary>
            /// Shifts a point by 40 units per radian of tilt horizontally. It raises the point by
            /// the same amount only when the tilt's sign matches the facing direction. For example,
            /// angle 0.5 with direction 1 gives X + 20 and Y - 20.
            /// </summary>
            Vector2 Offset(Vector2 input)
            {
                input.X -= angle * -40;
                if (Math.Sign(angle) == direction)
                {
                    input.Y += Math.Abs(angle) * -40;
                }
                return input;
            }
            Vector2 DefaultHeadPos()
            {
                // Starts from a local head point at (52 * direction, -55) plus a 20-unit arm at
                // `flamethrowerangle`. The extra 90 - 90 * direction degrees evaluates to 0 facing
                // right and 180 facing left.
                Vector2 output = position + Offset(Rot(new Vector2(direction * 52, -55) + AngleToVector(flamethrowerangle + MathHelper.ToRadians(90 - direction * 90)) * 20));
                if (aichompdelay > 0 || (flamethrowertime > 0 && fuel > 0.01f))
                {
                    // Shakes the head while chomping or while flaming with fuel left. Seeding
                    // Random with the frame number makes every call within the same frame return
                    // the same shake, so the nozzle and head stay aligned.
                    output += AngleToVector((float)new Random(frame * 1000).NextDouble() * (float)Math.PI) * (1 - aichompdelay) * 5;
                }

                return output;
            }
            /// <summary>
            /// An unridden mount keeps a downward speed of 1 and drops its sub-pixel Y. This keeps
            /// it pressed against the ground each frame instead of resting at 0 speed.
            /// </summary>
            public override void HitBottom()
            {
                onground = true;
                base.HitBottom();
                if (ridable && !IsControlled())
                {
                    speed.Y = 1;
                    position.Y = (int)position.Y;
                }
                else
                {
                    speed.Y = 0;
                }
            }
            public override void HitSide(int side)
            {
                // Reacts only when moving into the wall that was hit, not when a side contact
                // comes from another direction.
                if (Math.Sign(speed.X) == side)
                {
                    if (!ridable && aiboostertime < 40 && !aichargingflame && aichompdelay <= 0)
                    {
                        // An AI booster recovering from a negative value gains 15 per wall hit
                        // while fuel is above half, and refills fuel to 1 once it reaches 0. For
                        // example, -20 → -5 → 10 with fuel set to 1. Otherwise the booster gains
                        // 8.
                        if (aiboostertime < 0 && fuel > 0.5f)
                        {
                            aiboostertime += 15;
                            if (aiboostertime >= 0)
                            {
                                fuel = 1;
                            }
                        }
                        else
                        {
                            aiboostertime += 8;
                        }
                    }

                    // Tries to dig through the wall. The first attempt is far ahead (150 units, 20
                    // to 99 below the centre), and the second is close (35 units, -70 to 99).
                    // Either one counts when it returns more than 20. A success slows the enemy by
                    // 20% and arms a 4-frame cooldown, while two failures stop it dead.
                    if (destructiontime <= 0)
                    {
                        if (DestroyTerrainCircle(position + new Vector2(direction * 150, rand.Next(20, 100)), 30, 5, 2) > 20)
                        {
                            speed.X *= 0.8f;
                            Sound.Play("explode", 0.5f, -0.3f + (float)rand.NextDouble() * 0.4f + 0.4f, true, position);
                            destructiontime = 4;
                            if (aiboostertime < 0)
                            {
                                aiboostertime = -60;
                            }
                        }
                        else if (DestroyTerrainCircle(position + new Vector2(direction * 35, rand.Next(-70, 100)), 30, 5, 2) > 20)
                        {
                            speed.X *= 0.8f;
                            Sound.Play("explode", 0.5f, -0.3f + (float)rand.NextDouble() * 0.4f + 0.4f, true, position);
                            destructiontime = 4;
                            if (aiboostertime < 0)
                            {
                                aiboostertime = -60;
                            }
                        }
                        else
                        {
                            speed.X = 0;
                        }
                    }
                }
                base.HitSide(side);
            }
            /// <summary>
            /// Hitting a ceiling cancels upward motion and caps `aiboostertime` at -20.
            /// </summary>
            public override void HitTop()
            {
                base.HitTop();
                if (speed.Y < 0)
                {
                    speed.Y = 0;
                }
                if (aiboostertime > -20)
                {
                    aiboostertime = -20;
                }
            }
            public override void Delete()
            {
                // Stops the looping sound so it does not keep playing after the enemy is removed.
                if (sound != null)
                {
                    sound.Stop();
                }

                base.Delete();
            }
            /// <summary>
            /// Filters a hit before passing it to the base Enemy. Hitbox 1 never deals damage. A
            /// parked mount ignores every other hitbox. Defense then depends on the follower state,
            /// piercing and the hitbox.
            /// </summary>
            public override Main.DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
            {
                // Hits tagged as coming from a Virs or a Dengrahx deal half damage to a wild
                // enemy. A ridden enemy or a follower takes full damage.
                if (CheckCollisionInfo("virs") > 0 || CheckCollisionInfo("dengrahx") > 0)
                {
                    if (!IsControlled() && following == null)
                    {
                        damage /= 2;
                    }
                }

                if (ridable && hitboxid != 1)
                {
                    return DamageRet.Miss;
                }
                if (damage == 0 && hitboxid != 1)
                {
                    return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
                }
                if (hitboxid == 1)
                {
                    // Hitbox 1 on a parked mount with a retracting chain knocks the chain instead
                    // of damaging the enemy. Each segment's speed blends toward four times the
                    // knockback, weighted by i / length, so segment 0 stays put and the tip moves
                    // most. Recording the hit in `hitby` and `hittime` registers the shot, and the
                    // call still returns Miss.
                    if (chainattack && chainretracting && ridable && !IsControlled() && CheckCollisionInfo("stomp") == 0 && damage > 0 && hitknockback > 1 && damage < 65530)
                    {
                        for (int i = 0; i < chain.speeds.Length; i++)
                        {
                            chain.speeds[i] += (hitknockback * knockbackdir * 4 - chain.speeds[i]) * (i / (float)chain.speeds.Length);
                        }
                        Sound.Play("clang", 0.3f, 1, true, position);
                        hitthisframe = true;
                        hitby.Add(shotid);
                        hittime.Add(0);
                    }
                    return DamageRet.Miss;
                }
                if (ridable && !IsControlled())
                {
                    return DamageRet.Miss;
                }
                if (CheckCollisionInfo("kick") > 0)
                {
                    piercedefense = false;
                }
                if (shadowmetal)
                {
                    return base.Damage(hitposition, damage, shotid, shottype, true, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
                }

                // A follower always has defense 10. Otherwise piercing hits and hitboxes other
                // than 0 strike a zero-defense weak point, while hitbox 0 has defense 8.
                if (following != null)
                {
                    weakpoint = false;
                    defense = 10;
                }
                else if (piercedefense)
                {
                    weakpoint = true;
                    defense = 0;
                }
                else if (hitboxid == 0)
                {
                    weakpoint = false;
                    defense = 8;
                    if (CheckCollisionInfo("kick") > 0)
                    {
                        piercedefense = false;
                    }
                }
                else
                {
                    weakpoint = true;
                    defense = 0;
                }
                if (damage == 0)
                {
                    defense = 0;
                }

                // Stomps and ridable states skip the defense check. Otherwise damage at or below
                // defense is deflected as a partial hit. For example, on hitbox 0 a hit of 8
                // clangs, while 9 passes through with half the hit intensity.
                if (!ridable && CheckCollisionInfo("stomp") == 0)
                {
                    if (damage <= defense)
                    {
                        Sound.Play("clang", 0.2f, 1, true, position);
                        new ParticleGuard(hitposition + AngleToVector(RandAngle()) * RandUnit() * 10, 1, ParticleGuard.PType.Guard);
                        hitby.Add(shotid);
                        hittime.Add(0);
                        return DamageRet.HitPartial;
                    }
                    else
                    {
                        // A weak-point hit that is not burn damage shows a critical effect and
                        // doubles the intensity passed to the base.
                        if (weakpoint && !shadowmetal && CheckCollisionInfo("burndamage") == 0)
                        {
                            new ParticleGuard(hitposition, 1, ParticleGuard.PType.Critical);
                            Sound.Play("enemyexplode", 0.8f * hitintensity, 1, true, hitposition);
                            hitintensity *= 2;
                        }
                        else
                        {
                            hitintensity /= 2;
                        }
                    }
                }

                return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
            }
            public override string[] GetOptionStrings()
            {
                // Six editor options, read by SetOptionNum as facing = num % 2 and state = num /
                // 2.
                return new string[] { "Facing left", "Facing right", "Facing left, dead", "Facing right, dead", "Facing left, inactive", "Facing right, inactive" };
            }
            public override void SetOptionNum(int num)
            {
                // Even numbers face left and odd numbers face right, and a horizontally flipped
                // level inverts the choice. For example, option 3 gives facing right and state 1,
                // which means dead.
                if (num % 2 == 0)
                {
                    direction = -1;
                }
                else
                {
                    direction = 1;
                }
                if (IsLevelFlippedHorizontally())
                {
                    direction *= -1;
                }
                // State 1 kills the enemy without a death effect and leaves a ridable wreck. That
                // wreck is not a target and is not counted in the enemy counter.
                if (num / 2 == 1)
                {
                    nodeatheffect = true;
                    Death();
                    nodeatheffect = false;
                    isTarget = false;
                    spawning = true;
                    noaddtoenemycounter = true;
                    ridable = true;
                    arrow = false;
                }
                // State 2 is inactive. Any other state clears `inactive`.
                if (num / 2 == 2)
                {
                    inactive = true;
                }
                else
                {
                    inactive = false;
                }
                base.SetOptionNum(num);
            }
            public override string[] GetUpgradeStrings()
            {
                // Two upgrade choices, which GetUpgradeVersionHard maps to version values.
                return new string[] { "Inferno", "Normal" };
            }
            public override int GetUpgradeVersionHard(int version, int upgradenum)
            {
                // Index 0 (Inferno) maps to version 2 and index 1 (Normal) to version 0. Any other
                // index throws IndexOutOfRangeException.
                int[] vals = { 2, 0 };
                return vals[upgradenum];
            }
            /// <summary>
            /// Empty override, so nothing is drawn through this method.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
            }
        }
    }
}
