/*
 * Runs the per-frame behaviour of several shots fired by an owning Enemy: a homing shot with an
 * optional slow "shadow" phase, a fire, water or sprite-drawn projectile, a bouncing boulder, and
 * the construction of an icicle. Each class overrides the EnemyShot hooks: Update moves the shot,
 * spawns its particles and tests hits every frame; Delete fades or stops what the shot owns;
 * Reflect resets counters so a reflected shot restarts its behaviour. The inherited flag
 * isPlayerControlled decides whether hits are tested against the player or against enemies.
 * Setting delete during Update is how a shot ends itself. Owner data such as version, GetRandomHue
 * and FireColor picks colours and variants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace kitty
{
    partial class Main : Microsoft.Xna.Framework.Game
    {

        public partial class ExchikkeHomingShot : EnemyShot
        {
            /// <summary>
            /// One frame of the homing shot. Order matters: the trail segment is refreshed before
            /// timer is incremented, particles and hits use the new timer, and the trail end is
            /// moved only after the shot has moved.
            /// </summary>
            public override void Update()
            {

                // ingroundframes is a countdown during which terrain contact does not delete the
                // shot. Once the shot is out of terrain the countdown is cleared at once, so the
                // next terrain contact ends it.
                if (ingroundframes > 0)
                {
                    ingroundframes--;
                    if (!(TerrainCheckCamera(position)))
                    {
                        ingroundframes = 0;
                    }
                }

                // The position before movement is kept so the trail end can follow this frame's
                // displacement and the sound code can tell whether the shot is closing on the
                // player.
                Vector2 oldposition = position;

                // Every 10 frames (timer 0, 10, 20...) a new trail segment starts and the old one
                // is given 30 frames to fade. Shadow shots never get a trail.
                if (timer % 10 == 0 && !(isShadow))
                {
                    if (lightning != null)
                    {
                        lightning.deletetime = 30;
                    }

                    // Segment type: wall-piercing shots use half-width plasma wind, owners other
                    // than version 1 (or no owner) use lightning, and version 1 uses a laser
                    // without an end particle.
                    if (passthroughwalls)
                    {
                        lightning = new ParticleSp(ParticleSpType.PlasmaWind);
                        lightning.laserwidth *= 0.5f;
                    }
                    else if (owner == null || owner.version != 1)
                    {
                        lightning = new ParticleSp(ParticleSpType.Lightning);
                    }
                    else
                    {
                        lightning = new ParticleSp(ParticleSpType.Laser);
                        lightning.endparticle = false;
                    }
                    lightning.customlasercolor = true;
                    if (Enemy.Randomized && owner != null)
                    {
                        lightning.colortarget = HSV(owner.GetRandomHue(), 1f, 1f, 1f);
                    }
                    else if (owner == null || owner.version != 1)
                    {
                        // Zero red, with green and blue each drawn from 128 to 254, since
                        // Random.Next excludes its upper bound.
                        lightning.colortarget = new Color((byte)0, (byte)rand.Next(128, 255), (byte)rand.Next(128, 255));
                    }
                    else
                    {
                        lightning.colortarget = new Color(0f, 0f, 1f);
                    }

                    // Both ends start at the shot. position2 is then dragged along each frame, so
                    // the segment stretches from its spawn point to the shot.
                    lightning.position = position;
                    lightning.position2 = position;
                    // The doubling comes after any halving, so a plasma-wind segment ends up at
                    // its default width (0.5 × 2) and the other types at twice theirs.
                    lightning.laserwidth *= 2;
                }

                timer++;

                // Particles are emitted on even timer values only, which is every other frame.
                if (timer % 2 == 0)
                {
                    Color color = Color.Red;
                    bool isWhite = false;
                    bool rainbow = false;

                    if (Enemy.Randomized && owner != null)
                    {
                        float colorswitch = owner.GetRandomHue();
                        // The owner's hue is mapped to one of six colour buckets; adding 6 keeps
                        // the result non-negative for hues down to -1. Example: hue 0.4 gives 2.4
                        // + 6 = 8.4, which rounds to 8, and 8 % 6 = 2 (a green shade).
                        colorswitch = (int)Math.Round(colorswitch * 6 + 6) % 6;

                        if (colorswitch == 0) { color = Color.Red; }
                        else if (colorswitch == 1) { color = new Color((float)1, (float)rand.NextDouble() / 2, 0); }
                        else if (colorswitch == 2) { color = new Color((float)rand.NextDouble() / 3, (float).85, (float)rand.NextDouble() / 3); }
                        else if (colorswitch == 3) { color = Color.White; }
                        else if (colorswitch == 4) { color = new Color((float)0, (float)rand.NextDouble(), (float)1); }
                        else if (colorswitch == 5) { color = new Color((float)rand.NextDouble(), (float)0, (float)1); }
                    }

                    // Version 3 owners override any bucket colour with a hue that cycles once
                    // every 120 frames, and switch the particle core to white.
                    if (owner != null && owner.version == 3)
                    {
                        rainbow = true;
                    }
                    if (rainbow)
                    {
                        isWhite = true;
                        color = HSV(timer / 120f, 1f, 1f, 1f);
                    }

                    // Shadow shots draw a three-particle cluster: a long-lived static mark, plus
                    // two short ones drifting at half the shot's speed.
                    if (isShadow)
                    {
                        int lifetime = 50;
                        // Virs owners shorten the static mark from 50 to 20 frames.
                        if (owner != null && owner is Virs)
                        {
                            lifetime = 20;
                        }
                        Color color2;
                        // Player-controlled shadows are always magenta with a black core, which
                        // overrides both the random and the rainbow colouring.
                        if (isPlayerControlled)
                        {
                            color2 = new Color((float)1, (float)0, (float)1);
                            isWhite = false;
                        }
                        else if (Enemy.Randomized || rainbow)
                        {
                            color2 = color;
                        }
                        else
                        {
                            color2 = Color.Red;
                        }
                        float particleangle = RandAngle();
                        new Particle(position, Vector2.Zero, 11, 0.4f, 0.4f, isWhite ? Color.White : Color.Black, color2, 0, lifetime, new Vector2(1f, 1f), new Vector2(1f, 0f), particleangle, 5).draw = true;

                        new Particle(position, speed / 2, 11, 1, 1, isWhite ? Color.White : Color.Black, color2, 0, 13, new Vector2(1f, 1f), new Vector2(1f, 0f), particleangle, 4).draw = true;

                        new Particle(position, speed / 2, 11, 0.5f, 0.5f, color2, Color.TransparentBlack, 0, 5, new Vector2(1f, 1f), new Vector2(1f, 1f), RandAngle(), 4).draw = true;

                        // In vertically looping levels a shadow older than 120 frames is removed
                        // once it is more than 100 px above or below the visible area (cameray to
                        // cameray + screenheight / camerazoom).
                        if (loopvertically && timer > 120 && (position.Y<cameray - 100 || position.Y>cameray + screenheight / camerazoom + 100))
                        {
                            delete = true;
                        }
                    }
                    else if (owner == null || owner.version == 0)
                    {
                        // Owners of version 0, or no owner, give red particles, and other versions
                        // give aqua, unless randomized colours are on.
                        new Particle(position, Vector2.Zero, 2, 2f, 2f, Color.White, Enemy.Randomized ? color : Color.Red, 0, 20, new Vector2(0.5f, 1f), new Vector2(1f, 0f), angle + timer / 10f).draw = true;
                    }
                    else
                    {
                        new Particle(position, Vector2.Zero, 2, 2f, 2f, Color.White, Enemy.Randomized ? color : Color.Aqua, 0, 20, new Vector2(0.5f, 1f), new Vector2(1f, 0f), angle + timer / 10f).draw = true;
                    }
                }

                // Only non-shadow shots that are past their grace countdown and cannot pass walls
                // are stopped by terrain. Shadow shots ignore terrain here.
                if (TerrainCheckCamera(position) && !(isShadow) && ingroundframes == 0 && !(passthroughwalls))
                {
                    delete = true;
                }

                // A shadow hits harder and wider. The radius passed is 2 × 3 = 6 instead of 2, and
                // the damage is 10 × 1.5 = 15 unless damageoverride is positive, in which case
                // that value is used unscaled.
                float damagemult = 1f;
                int collisionradius = 1;
                if (isShadow)
                {
                    damagemult *= 1.5f;
                    collisionradius = 3;
                }
                if (!(isPlayerControlled))
                {
                    if (!(player.projectileimmune))
                    {
                        if (isShadow)
                        {
                            // The tag is added before the collision call so that call can see it.
                            collisioninfo.Add("shadow:1");
                        }
                        int collision = CollisionRadiusPlayer(position, 2 * collisionradius, damageoverride > 0 ? damageoverride : 10 * damagemult, owner);
                        // Only a return value above 1 removes the shot; 0 or 1 leaves it flying.
                        if (collision > 1)
                        {
                            delete = true;
                        }
                    }
                }
                else
                {
                    // Against enemies, any non-zero result removes the shot.
                    if (CollisionRadiusEnemy(position, 2 * collisionradius, reflectdamage, shotid, shottypes) != 0)
                    {
                        delete = true;
                    }
                }

                // Non-shadow shots steer and move every frame. Shadow shots join in only after
                // frame 90.
                if (!(isShadow) || timer > 90)
                {
                    // Homing applies only while timer is from 1 to 239. Each frame the shot turns
                    // one fortieth of the wrapped angle to its target, so a target 40° off turns
                    // it by 1°.
                    if (timer < 240 && timer > 0)
                    {
                        if (!isPlayerControlled)
                        {
                            angle += MathHelper.WrapAngle(AngleTo(position, GetNearestPlayer(position)) - angle) / 40;
                        }
                        else
                        {
                            angle += PlayerShot.HomingAngle(position, angle, 2.5f, 150, shotid) / 40;
                        }
                    }
                    // Non-shadow shots fly at a fixed 3 px per frame along angle. speed is not
                    // used for their movement.
                    if (!(isShadow))
                    {
                        position += AngleToVector(angle) * 3;
                    }
                }
                // At exactly frame 90 the steering block above is skipped (it needs timer > 90),
                // so a shadow instead turns fully onto its target in one step.
                if (isShadow && (timer == 90))
                {
                    if (!isPlayerControlled)
                    {
                        angle += MathHelper.WrapAngle(AngleTo(position, GetNearestPlayer(position)) - angle);
                    }
                    else
                    {
                        angle += PlayerShot.HomingAngle(position, angle, 3f, 150, shotid);
                    }
                }
                // Shadow speed is |timer − 90| / 20 px per frame. At timer 10 that is 4, at 90 it
                // is 0, and at 130 it is 2, so the shot slows to a halt, aims, then speeds up
                // again.
                if (isShadow)
                {
                    position += AngleToVector(angle) * Math.Abs(timer - 90) / 20f;
                }

                // Leaving the level (with a margin of -10) removes the shot, except for shadows up
                // to frame 90 and for any shot whose timer is negative.
                if (!(OnLevel(position, -10)))
                {
                    if (!(isShadow) || timer > 90)
                    {
                        if (timer >= 0)
                        {
                            delete = true;
                        }
                    }
                }

                // Shifting only position2 keeps the segment's far end where it was spawned while
                // its near end follows the shot.
                if (lightning != null)
                {
                    lightning.position2 += position - oldposition;
                }

                // A shadow's looping sound is updated every 10 frames. The update frame is offset
                // by (shotid × 2) % 10, so shots with different ids update on different frames.
                if (isShadow && sound != null)
                {
                    if (timer % 10 == shotid * 2 % 10)
                    {
                        // The volume depends on player proximity and ramps from 0 at timer 10 to
                        // full at timer 30.
                        float soundvolumemult = Sound.GetVolumeMultPlayerProximity(position, 150, 300) * MathHelper.Clamp((timer - 10) / 20f, 0, 1);
                        if ((soundvolumemult > 0.01f))
                        {
                            float playerdist = Distance(position, GetNearestPlayer(position));
                            float playerdist2 = Distance(oldposition, GetNearestPlayer(oldposition));
                            float soundpitch = 0.2f;
                            if (isPlayerControlled)
                            {
                                soundpitch = 0.6f;
                            }
                            // Closing in raises the pitch by up to 0.2 and moving away lowers it
                            // by up to 0.2. Example: getting 15 px closer in a frame adds 0.1.
                            // Random jitter of up to ±0.2 follows.
                            soundpitch += MathHelper.Clamp((playerdist2 - playerdist) / 150, -0.2f, 0.2f);
                            soundpitch += (RandUnit() * 0.2f);
                            sound.Pitch = soundpitch;
                            sound.Volume = soundvolumemult * 0.4f * Sound.soundvolume * Sound.soundvolumemult;
                            // Lerp with an amount of 3 gives player + 3 × (shot − player), so the
                            // shot's offset from the player is tripled before it is turned into
                            // pan.
                            sound.Pan = Sound.GetPan(Vector2.Lerp(GetNearestPlayer(position), position, 3));
                        }
                    }
                }

                UnderwaterCheck(makesplashes);
            }

            /// <summary>
            /// Stops the shot's sound and lets its current trail segment fade over 30 frames before
            /// running the base removal.
            /// </summary>
            public override void Delete()
            {
                if (sound != null)
                {
                    sound.Stop();
                }
                if (lightning != null)
                {
                    lightning.deletetime = 30;
                }
                base.Delete();
            }

            /// <summary>
            /// Draws nothing itself. The particles and trail segments spawned in Update are the
            /// shot's only visuals.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {

            }

            public override void Reflect(int[] newshottype, Vector2 reflectpoint)
            {
                // Resetting timer restarts the homing window, and for a shadow it restarts the
                // slow-down and aim phase.
                timer = 0;
                // The reversed direction is read before base.Reflect runs. It then replaces
                // whatever speed the base call set, and angle is rebuilt from it because angle is
                // what drives movement.
                Vector2 oldspeed = -AngleToVector(angle);
                base.Reflect(newshottype, reflectpoint);
                speed = oldspeed;
                angle = AngleTo(Vector2.Zero, speed);
            }
        }

        /// <summary>
        /// One projectile class with three behaviours chosen by element. Elements 0 and 1 carry a
        /// fire or water ParticleSp that follows the shot, while element 2 is drawn as a sprite and
        /// accelerates.
        /// </summary>
        public class ExchikkeShot : EnemyShot
        {
            /// <summary>
            /// Remaining lifetime in frames. It counts down, and the shot is removed once it goes
            /// negative.
            /// </summary>
            public int timer;
            public ParticleSp fire;
            int element;
            float scale;
            /// <summary>
            /// Shared by every instance, so player shots from any source advance the same counter.
            /// </summary>
            static short playercount;
            Particle particle;
            bool isShadow;
            /// <summary>
            /// Trail particles spawned by this shot, kept so Delete can fade them together with the
            /// main particle.
            /// </summary>
            List<ParticleSp> trailfires = new List<ParticleSp>();

            public ExchikkeShot()
            {
            }

            /// <summary>
            /// Player-fired variant: always element 0 fire with a 120-frame life, leaving the
            /// player's hand at speed 8 along newangle plus a random jitter of up to 2 in a random
            /// direction.
            /// </summary>
            public override void PlayerInit(Vector2 newposition, float newangle, int subtype)
            {
                Vector2 target = GetNearestPlayer(position);
                float playerangle = AngleTo(position, target);
                rand.NextDouble();
                speed = AngleToVector(newangle) * 8 + AngleToVector(RandAngle()) * (float)RandUnit() * 2;
                // The position is set to the hand before Init, so Init works with the spawn point.
                position = player.position + player.handpos;
                Init();
                if (underwater)
                {
                    speed /= 1.5f;
                }
                fire = new ParticleSp(ParticleSpType.Fire);
                fire.position = position;
                fire.speed = speed;
                fire.angle = AngleTo(Vector2.Zero, speed);
                fire.graphics.Y += 40;
                // Scale starts at 0 here (0.5 for enemy shots), so a player shot takes 30 frames
                // to reach full size.
                scale = 0f;
                element = 0;
                timer = 120;
                reflectdamage = 5;
                // Rounds shotid down to a multiple of 3. Example: 7 becomes 6.
                shotid = shotid / 3 * 3;

                // The sound plays on every second player shot: the counter reaches 2, plays, and
                // resets to 0.
                playercount++;
                if (playercount >= 2)
                {
                    Sound.Play("shot2", 0.3f, -0.3f, true, position);
                    playercount = 0;
                }
            }

            /// <summary>
            /// Enemy-fired variant. type 0 is fire and type 1 is water; both need a non-null Owner
            /// for their colour calls, and fire also reads owner.version.
            /// </summary>
            public ExchikkeShot(int type, Vector2 spawnposition, Vector2 spawnspeed, Enemy Owner)
            {
                owner = Owner;
                speed = spawnspeed;
                position = spawnposition;
                Init();

                if (type < 2)
                {
                    // Fire moves twice as fast when spawned in lava. In ordinary water or rain it
                    // is slowed to 1/1.5; water shots keep their speed in either case.
                    if (underwater && type == 0 && waterIsLava)
                    {
                        speed *= 2;
                    }
                    else if (underwater || IsWeather(WeatherEffect.Rain))
                    {
                        if (type == 0)
                        {
                            speed /= 1.5f;
                        }
                    }
                    fire = new ParticleSp(type == 0 ? ParticleSpType.Fire : ParticleSpType.Water);
                    fire.position = position;
                    fire.speed = speed;
                    fire.angle = AngleTo(Vector2.Zero, speed);
                    fire.scale = new Vector2(2, 1);
                    reflectdamage = 5;
                    if (Enemy.Randomized)
                    {
                        float randomhue = Owner.GetRandomHue();
                        fire.color = HSV(randomhue, 0.5f, 1, 1);
                    }
                    if (type == 0)
                    {
                        fire.SetFireColor((ParticleSp.FireColor)owner.FireColor());
                    }
                    else
                    {
                        fire.SetWaterColor((ParticleSp.WaterColor)owner.WaterColor());
                    }
                    nopiercewater = true;
                }
                else
                {
                    // type 2 and above get no particle and reflect for 20 instead of 5.
                    reflectdamage = 20;
                }
                element = type;
                if (type == 0)
                {
                    // Version 0 fire lives brickheight frames and every other case 120. A type
                    // above 2 keeps timer 0, so its first Update takes it to -1 and removes it.
                    if(owner.version==0)
                    {
                        timer = brickheight;
                    }
                    else
                    {
                        timer = 120;
                    }
                }
                else if (type == 1)
                {
                    timer = 120;
                }
                else if (type == 2)
                {
                    timer = 120;
                }
                scale = 0.5f;
            }

            public override void Init()
            {
                // The radius is zeroed before the base Init. Every collision call in Update passes
                // its own explicit radius.
                collisionradius = 0;
                base.Init();
            }

            /// <summary>
            /// Decrementing first means a shot with timer 0 is removed on its first frame.
            /// </summary>
            public override void Update()
            {
                timer--;
                if (element == 0)
                {
                    BurnVines(position, 15);
                }
                // Removal happens when fire touches terrain or the timer runs out. Only a terrain
                // hit (timer still ≥ 0) outside water leaves three embers.
                if (((element == 0 && TerrainCheckCamera(position)) || timer < 0))
                {
                    if (timer >= 0 && !(underwater))
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            ParticleSp trailfire = new ParticleSp(ParticleSpType.Fire);
                            trailfire.position = position+AngleToVector(RandAngle())*5;
                            // The X drift is from -0.5 to 0.5 and the Y value is negated, so
                            // embers drift upward for 20 to 29 frames.
                            trailfire.speed = new Vector2((float)rand.NextDouble()-0.5f, -(float)rand.NextDouble());
                            trailfire.angle = AngleTo(Vector2.Zero, speed);
                            trailfire.scale = new Vector2(1,1) * (float)rand.NextDouble();
                            trailfire.deletetime = rand.Next(20, 30);
                            trailfire.graphics.Y = fire.graphics.Y;
                            trailfire.color = fire.color;
                            trailfires.Add(trailfire);
                        }
                    }
                    delete = true;
                }
                else
                {
                    if (element == 0)
                    {
                        // In non-lava water the flame turns mostly transparent and throws bubbles:
                        // roughly one frame in 15 for enemy shots, and every frame for player
                        // shots.
                        if (underwater && !waterIsLava)
                        {
                            fire.color.A = 50;
                            if (rand.Next(0, 15) == 0 || isPlayerControlled)
                            {
                                CavitationBeam.Bubble(position, speed + AngleToVector(RandAngle()) * (float)RandUnit() * 1f, 0.2f, Color.White);
                                new Particle(position, AngleToVector(RandAngle()) * (float)RandUnit() * 2, 0, 1f, 0f, new Color((byte)255, (byte)255, (byte)255, (byte)200), Color.TransparentWhite, 0f, rand.Next(10, 20), 2);
                            }
                        }

                        // On every seventh frame of the flame's animation a copy is left behind.
                        // It shrinks to zero height over its 8 frames, since scaleadd.Y = −scale.Y
                        // / 8.
                        if ((fire.frame - 0) % 7 == 0)
                        {
                            ParticleSp trailfire = new ParticleSp(ParticleSpType.Fire);
                            trailfire.position = fire.position;
                            trailfire.speed = AngleToVector(RandAngle());
                            trailfire.angle = fire.angle;
                            trailfire.scale = fire.scale;
                            trailfire.deletetime = 8;
                            trailfire.scaleadd.Y = -trailfire.scale.Y / trailfire.deletetime;
                            trailfire.color = fire.color;
                            trailfire.graphics.Y = fire.graphics.Y;
                            trailfires.Add(trailfire);
                        }
                    }
                    if (element == 2)
                    {
                        // Speed ramps as the timer counts down. The factor (1 − timer/120) × 3 is
                        // 0.025 at timer 119, 1.5 at timer 60 and 3 at timer 0.
                        position += speed * (1 - timer / 120f) * 3;

                        if (timer % 3 == 0)
                        {
                            Color color;
                            if(owner is Exchikke)
                            {
                                color = ((Exchikke)owner).ElementColor(1);
                            }
                            else
                            {
                                // Non-Exchikke owners get a hue derived from their type numbers
                                // plus slight randomness, so the colour differs by owner. This
                                // path reads owner, so owner must be set.
                                color = HSV(owner.type * 0.8453f + owner.enemytype * 0.3538f + (float)(RandUnit() * 0.05), 0.8f, 1, 1);
                            }
                            particle = new Particle(position, Vector2.Zero, 2, 3f, 3f, Color.White, color, (float)(rand.NextDouble() - 0.5) * 10, 15, new Vector2(1f, 0.4f), new Vector2(0.2f, 0f), AngleTo(Vector2.Zero, speed), 3);
                            particle.draw = true;
                        }
                        // This element cannot hit anything for its first 20 frames (timer 120 down
                        // to 100). Its hits never remove it.
                        if (timer < 100)
                        {
                            if (!isPlayerControlled)
                            {
                                if (!(player.projectileimmune))
                                {
                                    CollisionRadiusPlayer(position, 2, 10, owner);
                                }
                            }
                            else
                            {
                                CollisionRadiusEnemy(position, 2, 10, shotid, shottypes);
                            }
                        }
                    }
                    else
                    {
                        // Fire and water grow by 1/30 per frame up to full size and move at
                        // constant speed.
                        scale += 1 / 30f;
                        if (scale > 1)
                        {
                            scale = 1;
                        }
                        fire.scale = new Vector2(2, 1) * scale;
                        position += speed;
                        if (!isPlayerControlled)
                        {
                            // No player hit is tested while the player controls a FortressVirs.
                            if (!(player.projectileimmune) && !((player.enemycontrolling != null && player.enemycontrolling is FortressVirs)))
                            {
                                CollisionRadiusPlayer(position, 10, 10, false, -1, owner);
                            }
                        }
                        else
                        {
                            if (element == 0)
                            {
                                // Player-fired fire adds a 300-frame burn tag, except while the
                                // player controls a GigaDengrahx.
                                if (player.enemycontrolling == null || !(player.enemycontrolling is GigaDengrahx))
                                {
                                    collisioninfo.Add("burn:300");
                                }
                            }
                            if (CollisionRadiusEnemy(position, 10, reflectdamage, shotid, shottypes, false, 0.5f, AngleToVector(AngleTo(Vector2.Zero, speed))) != 0)
                            {
                                delete = true;
                            }
                        }
                    }
                }

                // Underwater state is read before UnderwaterCheck so that only the frame of entry
                // is caught. Shots already in water are not removed by this.
                bool wasunderwater = underwater;
                if (element < 2)
                {
                    fire.position = position;
                }
                UnderwaterCheck(makesplashes);
                if (underwater && !(wasunderwater))
                {
                    // Entering ordinary water puts out fire, and entering lava removes water
                    // shots.
                    if ((!(waterIsLava) && element == 0) || (waterIsLava && element == 1))
                    {
                        delete = true;
                    }
                }
            }

            public override void Delete()
            {
                // Fire and water particles are not cut off. They and every trail copy fade out,
                // and the main one also slows to a third.
                if (element < 2)
                {
                    fire.fade = true;
                    fire.speed /= 3;
                    fire.deletespeed = 0.1f;
                    foreach (ParticleSp trailfire in trailfires)
                    {
                        trailfire.fade = true;
                        trailfire.deletespeed = 0.1f;
                    }
                }
                base.Delete();
            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
                if (element == 2)
                {
                    // Element 2 cycles four 16-px-high sprite rows, advancing every 3 frames.
                    // Example: timer 120 gives 40 % 4 = 0 (row y 128), and timer 117 gives 39 % 4
                    // = 3 (y 176).
                    DrawBasicLooped(spriteBatch, shottexture, position, new Rectangle(32*3, 128 + timer / 3 % 4 * 16, 32, 16), AngleTo(Vector2.Zero, speed), Vector2.One, Color.White);
                }
            }

            public override void Reflect(int[] newshottype, Vector2 reflectpoint)
            {
                // A reflected shot gets a full 120-frame life again. For element 2 this also
                // restarts the speed ramp from almost zero.
                timer = 120;
                base.Reflect(newshottype, reflectpoint);
            }
        }

        /// <summary>
        /// A falling, spinning boulder. It bounces on first contact with terrain, releases five
        /// HoagallVolcano shots on each bounce from a fall, and trails fire.
        /// </summary>
        public class ExchikkeBoulder : EnemyShot
        {
            /// <summary>
            /// The previous frame's contact state, used so a bounce fires only on the frame contact
            /// begins.
            /// </summary>
            bool colliding;
            /// <summary>
            /// Y threshold that must be passed before another bounce can happen. It is set 16 px
            /// below each bounce point and reset to 0 on reflect.
            /// </summary>
            float nocollidey;
            int graphic;
            float angle, rotation, size;
            int frame;

            /// <summary>
            /// Starts at size 0 with a random spin and sprite (0 or 1) under 0.1 px per frame of
            /// gravity. Y grows downward, as the removal below the play height shows.
            /// </summary>
            public ExchikkeBoulder(Vector2 spawnpos, Vector2 spawnspeed, Enemy Owner)
            {
                position = spawnpos;
                speed = spawnspeed;
                owner = Owner;
                graphic = rand.Next(0, 2);
                angle = RandAngle();
                rotation = RandUnit();
                size = 0f;
                acceleration = new Vector2(0, 0.1f);
                Init();
            }

            public override void Update()
            {
                position += speed;
                speed += acceleration;
                // Speed is capped at 6: a squared length over 36 is rescaled to length 6.
                if (DistanceSq(Vector2.Zero, speed) > 36)
                {
                    speed.Normalize();
                    speed *= 6;
                }
                bool wascolliding = colliding;
                colliding = false;
                // Terrain is probed at 8 points 12 px out, every 45°, stopping at the first hit.
                for (float i = 0; i < Math.PI * 2 && colliding==false; i += (float)(Math.PI / 4f))
                {
                    if (TerrainCheckCamera(position + AngleToVector(i) * 12))
                    {
                        colliding = true;
                    }
                }
                // Burning vines counts as a hit only while falling.
                if (speed.Y > 0)
                {
                    if (BurnVines(position, 20))
                    {
                        colliding = true;
                    }
                }
                if (colliding && !(wascolliding))
                {
                    // Bounce: speed is halved, Y is flipped and upward Y is capped at 5. Example:
                    // (2, 6) becomes (1, 3), then (1, -3). The crash volume is |speed.Y| / 10
                    // capped at 0.5, so here 0.3.
                    if (position.Y > nocollidey)
                    {
                        speed /= 2;
                        speed.Y = -speed.Y;
                        if (speed.Y < -5)
                        {
                            speed.Y = -5;
                        }
                        nocollidey = position.Y + 0.5f * 32;
                        rotation = RandUnit();
                        ShakeScreen(5, 5f);
                        Sound.Play("crash", MathHelper.Min(Math.Abs(speed.Y) / 10, 0.5f), 0, true, position);

                        // A negative Y after the flip means the boulder was falling, so only
                        // landings release the five shots.
                        if (speed.Y < 0)
                        {
                            for (int i = 0; i < 5; i += 1)
                            {
                                HoagallVolcano icicle = new HoagallVolcano(position, owner);
                                icicle.isPlayerControlled = isPlayerControlled;
                                // Player-controlled boulders colour their shots purple, or blue
                                // when the owner's fire is already purple.
                                if(isPlayerControlled)
                                {
                                    if(owner!=null && owner.FireColor()==ParticleSp.FireColor.Purple)
                                    {
                                        icicle.fire.SetFireColor(ParticleSp.FireColor.Blue);
                                    }
                                    else
                                    {
                                        icicle.fire.SetFireColor(ParticleSp.FireColor.Purple);
                                    }
                                }
                                icicle.reflectdamage = reflectdamage;
                                icicle.shotid = shotid;
                            }
                        }
                    }
                }
                // Every third frame a fire puff spawns within 10 × size px. It drifts back at up
                // to 0.3 of the boulder's speed and shrinks to nothing over its 20 to 29 frames.
                if ((frame - 0) % 3 == 0)
                {
                    ParticleSp trailfire = new ParticleSp(ParticleSpType.Fire);
                    trailfire.position = position + AngleToVector(RandAngle()) * 10 * size;
                    trailfire.angle = AngleTo(Vector2.Zero, speed);
                    trailfire.speed = speed * (float)rand.NextDouble() * -0.3f;
                    trailfire.scale = Vector2.One * 0.8f;
                    trailfire.deletetime = rand.Next(20, 30);
                    trailfire.scaleadd = -trailfire.scale / trailfire.deletetime;
                    if(owner!=null)
                    {
                        trailfire.SetFireColor(owner.FireColor());
                    }
                    if (isPlayerControlled)
                    {
                        if (owner != null && owner.FireColor() == ParticleSp.FireColor.Purple)
                        {
                            trailfire.SetFireColor(ParticleSp.FireColor.Blue);
                        }
                        else
                        {
                            trailfire.SetFireColor(ParticleSp.FireColor.Purple);
                        }
                    }
                    trailfire.layer = 0;
                }

                angle += rotation / 10;

                // Size eases a tenth of the way to 1 each frame: 0, 0.1, 0.19, 0.271, and about
                // 0.65 after 10 frames.
                size += (1 - size) / 10;

                if (!(isPlayerControlled))
                {
                    if (!(player.projectileimmune))
                    {
                        // The hit radius toward the player grows with size (int)(20 × size), so it
                        // is 0 for the first frame. Hits on enemies always use 20 plus a burn tag.
                        CollisionRadiusPlayer(position, (int)(20 * size), 15, owner);
                    }
                }
                else
                {
                    collisioninfo.Add("burn:300");
                    CollisionRadiusEnemy(position, 20, reflectdamage, shotid, shottypes, false, 0.5f, AngleToVector(AngleTo(Vector2.Zero, speed)));
                }
                frame++;

                // In vertically looping levels a boulder more than 40 px above the camera wraps
                // down by one play height.
                if (position.Y < cameray - 40 && loopvertically)
                {
                    position.Y += playheight;
                }

                if ((position.Y > playheight + 64 && !(loopvertically)) || (position.Y > cameray + screenheight / camerazoom + 64 && loopvertically))
                {
                    delete = true;
                }
            }

            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix)
            {
                // The boulder begins and ends its own batch with the camera matrix in Immediate
                // mode, so the effect passes begun around each draw are applied to it.
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);
                if (!isPlayerControlled)
                {
                    Color firecolor = ParticleSp.GetFireColor(owner != null ? (ParticleSp.FireColor)owner.FireColor() : default(ParticleSp.FireColor));
                    Color flashcolor = new Color(firecolor, (byte)200);
                    enemyEffect.Begin();
                    enemyEffect.CurrentTechnique.Passes[0].Begin();
                    // Sprite column 256 + graphic × 64 + 1 with width 62 trims 1 px from each side
                    // of a 64-px cell. The body flickers between white and the fire colour every 4
                    // frames, and is lerped toward a transparent red by 1 − size so it fades in as
                    // it grows.
                    DrawBasicLooped(spriteBatch, shottexture, position, new Rectangle(128 * 2 + graphic * 64 + 1, 65, 62, 62), angle, Vector2.One * size, Color.Lerp(((frame % 8) < 4) ? Color.White : flashcolor, new Color((byte)255, (byte)0, (byte)0, (byte)0), 1 - size));
                    // A second row drawn over the body flashes every 3 frames: transparent for
                    // frames 0–2 of each 6, then a zero-alpha fire colour.
                    DrawBasicLooped(spriteBatch, shottexture, position, new Rectangle(128 * 2 + graphic * 64 + 1, 129, 62, 62), angle, Vector2.One * size, ((frame % 6) < 3) ? Color.TransparentBlack : new Color(flashcolor, (byte)0));
                    enemyEffect.CurrentTechnique.Passes[0].End();
                    enemyEffect.End();
                }
                else
                {
                    // Player-controlled boulders draw the body with enemyEffectH in yellow and
                    // green. The batch is then ended and restarted before the overlay is drawn
                    // with enemyEffect.
                    enemyEffectH.Begin();
                    enemyEffectH.CurrentTechnique.Passes[0].Begin();
                    DrawBasicLooped(spriteBatch, shottexture, position, new Rectangle(128 * 2 + graphic * 64 + 1, 65, 62, 62), angle, Vector2.One * size, ((frame % 8) < 4) ? new Color((byte)255, (byte)255, (byte)0, (byte)255) : new Color((byte)0, (byte)255, (byte)0, (byte)255));
                    enemyEffectH.CurrentTechnique.Passes[0].End();
                    enemyEffectH.End();
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);
                    enemyEffect.Begin();
                    enemyEffect.CurrentTechnique.Passes[0].Begin();
                    DrawBasicLooped(spriteBatch, shottexture, position, new Rectangle(128 * 2 + graphic * 64 + 1, 129, 62, 62), angle, Vector2.One * size, ((frame % 6) < 3) ? Color.TransparentBlack : new Color((byte)255, (byte)0, (byte)255, (byte)0));
                    enemyEffect.CurrentTechnique.Passes[0].End();
                    enemyEffect.End();
                }
                spriteBatch.End();
            }

            public override void Reflect(int[] newshottype, Vector2 reflectpoint)
            {
                // Gravity is kept across ReflectStraight. Clearing nocollidey lets the next
                // contact bounce the boulder again.
                Vector2 oldaccel = acceleration;
                ReflectStraight(newshottype);
                acceleration = oldaccel;
                nocollidey = 0;
            }
        }

        public partial class ExchikkeIcicle : EnemyShot
        {
            float angle;
            int particletime;
            public float speedpercent;
            float accel;
            float movementsincelastparticle;
            public int graphicoffset;
            public bool freezes;
            public int frame;
            public int sounddisabletime;

            public float speedmult = 1;
            private float fadepercent = 1;
            public Color color = Color.Blue;
            public int damage = 10;
            /// <summary>
            /// Only the direction of Speed is kept, because it is normalized here, and accel is
            /// stored on its own. speedpercent starts at -1 and the facing angle comes from the
            /// normalized direction.
            /// </summary>
            public ExchikkeIcicle(Vector2 Position, Vector2 Speed, float Accel, Enemy owner)
            {
                position = Position;
                speed = Speed;
                speed.Normalize();
                accel = Accel;
                particletime = 0;
                movementsincelastparticle = 0f;
                speedpercent = -1;
                reflectdamage = 30;
                angle = AngleTo(Vector2.Zero, speed);
                this.owner = owner;
                Init();
            }
        }
    }
}
