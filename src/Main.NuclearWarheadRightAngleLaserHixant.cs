/*
 * Drives three game objects. A warhead shot flies until it touches a target, which bursts it at
 * once, or terrain, which starts a 120-frame countdown; it then runs a 120-frame blast that grows
 * and deals damage. A laser shot pauses and turns 90 degrees once it passes the nearest player. A
 * Hixant enemy gets its starting flags and its entry and exit motion. Both shots carry their state
 * from one Update to the next: timeuntilexplode, exploded and particles for the warhead, and
 * frame, turning and numturns for the laser. DrawSpecial reads that same warhead state to draw it.
 * Hixant's constructor sets position and flags from type and game mode; Death sets a target that
 * DeSpawning then eases toward.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class NuclearWarhead : EnemyShot
        {
            public override void Update()
            {
                // Eases size toward 1 by a tenth of the remaining gap each frame. From 0 it
                // reaches 0.1, then 0.19, and passes 0.97 after 34 updates, which gates the enemy
                // warhead's terrain check below.
                size += (1 - size) / 10f;
                // anim loops from 0 to 1 over 15 frames and drives the pulsing glow rings in
                // DrawSpecial.
                anim += 1f / 15f;
                anim %= 1f;
                base.Update();
                // Flight phase. A timer of zero before any explosion means the warhead has not yet
                // touched terrain.
                if (timeuntilexplode == 0 && !exploded)
                {
                    if (sound != null && sound.State != SoundState.Stopped)
                    {
                        sound.Pan = Sound.GetPan(position);
                        sound.Volume = Sound.GetVolumeMult(position) * 0.8f;
                    }
                    // A direct hit on the player (enemy warhead) or on an enemy (player warhead)
                    // skips the countdown, so the blast starts on this same frame.
                    if (!isPlayerControlled && CollisionRadiusPlayer(position, 10, 20f, owner) == 2)
                    {
                        exploded = true;
                        timeuntilexplode = 0;
                    }
                    else if (isPlayerControlled && CollisionRadiusEnemy(position, 10, 0, -1, new int[] { -1 }, true, 0f, Vector2.Zero) != DamageRet.Miss)
                    {
                        exploded = true;
                        timeuntilexplode = 0;
                    }
                    else if (TerrainCheckCamera(position) && (size > 0.97f || isPlayerControlled))
                    {
                        Sound.Play("crash", 1f, 1f, true, position);
                        acceleration = Vector2.Zero;
                        // Slows the warhead to a 0.1-pixel drift in its travel direction and
                        // starts the 120-frame fuse.
                        speed.Normalize();
                        speed /= 10f;
                        timeuntilexplode = 120;
                    }
                }
                else if (timeuntilexplode > 0 && !exploded)
                {
                    if (sound != null && sound.State != SoundState.Stopped)
                    {
                        sound.Pan = Sound.GetPan(position);
                        sound.Volume = Sound.GetVolumeMult(position) * 0.8f * (timeuntilexplode / 120f) * explosionsize;
                    }
                    // Beeps when the timer is 120, 80 and 40, so there are three beeps before
                    // detonation.
                    if (timeuntilexplode % 40 == 0)
                    {
                        Sound.Play("beep2", 0.7f * explosionsize, 0f, true, position);
                    }
                    timeuntilexplode--;
                    // Reaching zero leaves timeuntilexplode at 0. The exploded branch below then
                    // uses it as the counter for the blast age.
                    if (timeuntilexplode == 0)
                    {
                        exploded = true;
                    }
                }
                if (!exploded)
                {
                    // Fire trail particle, emitted every frame before detonation. Its scale sits
                    // midway between explosionsize and 1, so a size of 2 gives 1.5.
                    ParticleSp p = new ParticleSp(ParticleSpType.Fire)
                    {
                        position = position,
                        angle = RandAngle(),
                        speed = AngleToVector(RandAngle()) / 4f,
                        scale = new Vector2(1f, 1f) * MathHelper.Lerp(explosionsize, 1f, 0.5f),
                        scaleadd = Vector2.One * (float)rand.NextDouble() * -0.1f,
                    };
                    if(owner != null && owner.UseCustomFireColor())
                    {
                        p.SetFireColor(owner.FireColor());
                    }
                    p.deletetime = 1;
                    p.angle = AngleTo(Vector2.Zero, speed);
                    p.layer = 0;
                }
                // particles is still null only on the first exploded frame. That branch runs the
                // one-time crater, sounds and burst, and assigning particles ends it.
                if (exploded)
                {
                    speed = Vector2.Zero;
                    timeslowimmune = true;
                    if (particles == null)
                    {
                        CheckIfExplosionCreatesLavaPillar(position);
                        // Crater radius is 140 pixels per unit of explosionsize; an explosionsize
                        // of 1.5 gives 210.
                        DestroyTerrainCircle(position, (int)(140 * explosionsize), 40 * explosionsize * 1f);
                        if (sound != null && sound.State != SoundState.Stopped)
                        {
                            sound.Stop();
                        }
                        if (radial)
                        {
                            float mult = Sound.GetVolumeMult(position);
                            // For radial warheads, the big white explosion is spawned only when
                            // GetVolumeMult returns a positive value for this position.
                            if (mult > 0)
                            {
                                Main.BigExplosion(position, 10, 0.1f, 0.2f * 1f * Math.Min(explosionsize, 1f), Color.White);
                            }
                        }
                        else
                        {
                            Main.BigExplosion(position, 10, 0.1f, 0.2f * 1f * Math.Min(explosionsize, 1f), Color.Yellow);
                        }
                        Main.ShakeScreen(120, 30f * explosionsize * 1f);
                        float mult2 = Math.Min(explosionsize, 1f);
                        Sound.Play("flame", 1f * mult2, -1, true, position);
                        Sound.Play("flame", 1f * mult2, 0, true, position);
                        Sound.Play("flame", 1f * mult2, 1, true, position);
                        Sound.Play("crash", 1f * mult2, -1, true, position);
                        Sound.Play("crash", 1f * mult2, 0, true, position);
                        Sound.Play("explode2", 0.8f * mult2, 0, true, position);
                        Sound.Play("explode2", 0.8f * mult2, -1, true, position);
                        new Particle(position, Vector2.Zero, 4, 4, 15, GetDistortionColor(MathHelper.PiOver2, mult2), Color.TransparentBlack, 0, Main.brickheight, 7);
                        new Particle(position, Vector2.Zero, 3, 4, 15, GetDistortionColor(-MathHelper.PiOver2, mult2), Color.TransparentBlack, 0, 30, 7);
                        if (radial)
                        {
                            new Particle(position, Vector2.Zero, 4, 5 * explosionsize, 15 * explosionsize, Color.Yellow, Color.Black, 0, Main.brickheight);
                            new Particle(position, Vector2.Zero, 4, 5 * explosionsize, 15 * explosionsize, Color.Blue, Color.Black, 0, 30);
                        }
                        else
                        {
                            new Particle(position, Vector2.Zero, 4, 5 * explosionsize, 15 * explosionsize, new Color(1f, 0.5f, 0f, 0.5f), Color.Black, 0, Main.brickheight);
                            new Particle(position, Vector2.Zero, 4, 5 * explosionsize, 15 * explosionsize, new Color(1f, 0.5f, 0f, 1f), Color.Black, 0, 30);
                        }
                        particles = new List<Particle>();
                        for (int i = 0; i < 30; i++)
                        {
                            foreach (Particle particle in particles)
                            {
                                particle.Update();
                            }
                        }
                    }
                    else
                    {
                        // Blast age counts up from 0. The shot is deleted once it passes 120, so
                        // the blast lasts about 121 updates after the first burst frame.
                        explosionpercent = timeuntilexplode / 120f;
                        timeuntilexplode++;
                        if (timeuntilexplode > 120)
                        {
                            delete = true;
                        }
                        // Damage applies only while the age is between 4 and brickheight - 1.
                        if (timeuntilexplode < Main.brickheight && timeuntilexplode > 3)
                        {
                            bool collide = false;
                            float power = 0;
                            // The hittime tag is present in collisioninfo only for the duration of
                            // this collision call.
                            collisioninfo.Add("hittime:120");
                            if (!isPlayerControlled)
                            {
                                // The hit radius grows over the first frames: 180 * explosionsize
                                // * clamp((age - 2) / 7). At age 4 with explosionsize 1 that is 51
                                // pixels, and from age 9 on it is the full 180.
                                collide = CollisionRadiusPlayer(position, (int)(180f * (1 - power) * MathHelper.Clamp(((timeuntilexplode - 2) / 7f), 0f, 1f) * explosionsize), 20 * 1f, owner) == 2;
                            }
                            else
                            {
                                collide = CollisionRadiusEnemy(position, (int)(180f * (1 - power) * MathHelper.Clamp(((timeuntilexplode - 2) / 7f), 0f, 1f) * explosionsize), Main.brickheight, shotid, new int[] { -1 }, true, 2f, Vector2.Zero) == DamageRet.HitFull;
                            }
                            collisioninfo.Clear();
                            // Enemy blasts flash, freeze and shake only on their first player hit,
                            // tracked by hitalready. Player blasts do so on every frame that lands
                            // a full hit.
                            if (collide && (!hitalready || isPlayerControlled))
                            {
                                Main.ScreenFlash(0.2f, 30);
                                Sound.Play("explode2", 1f, -1f, true, position);
                                if (!isPlayerControlled)
                                {
                                    Main.FreezeForFrames(15);
                                }
                                else
                                {
                                    Main.FreezeForFrames(5);
                                }
                                Main.ShakeScreen(40, 10f);
                                hitalready = true;
                            }
                            // When the player controls the owning Vopila and it sits 5 to 200
                            // pixels from the blast, it is knocked straight away from the centre
                            // at 15, or 30 in a sandstorm.
                            if (isPlayerControlled && player.enemycontrolling == owner && owner is Vopila && Distance(owner.position, position) < 200 * 1 && Distance(owner.position, position) > 5 * 1)
                            {
                                owner.knockback = AngleToVector(AngleTo(position, owner.position)) * 15f * 1;
                                if (IsWeather(WeatherEffect.Sandstorm))
                                {
                                    owner.knockback *= 2f;
                                }
                            }
                        }
                    }
                }
                // Caps speed at 4: a squared length above 16 is normalized and scaled to 2 * 2.
                if (DistanceSq(Vector2.Zero, speed) > 16)
                {
                    speed.Normalize();
                    speed *= 2f * 2f;
                }
            }
            /// <summary>
            /// Left empty because all of the warhead's drawing happens in DrawSpecial.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
            }
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix)
            {
                // Scale at rest, used for both the glow and the body sprite: the growth factor
                // times the midpoint of explosionsize and 1.
                float scale = size * MathHelper.Lerp(explosionsize, 1f, 0.5f);
                if (exploded)
                {
                    // The fire sphere reaches full size over the first 7 frames of blast age.
                    // After brickheight, which matches the end of the damage window, it drops to
                    // half opacity and 90% size.
                    float scale2 = explosionsize * 1.3f * MathHelper.Clamp((timeuntilexplode / 7f), 0f, 1f);
                    float opacity = 1f;
                    if (timeuntilexplode > Main.brickheight)
                    {
                        opacity = 0.5f;
                        scale2 *= 0.9f;
                    }
                    // opacity2 stays 0 until the blast is half over, then rises linearly: at
                    // explosionpercent 0.75 it is 1 - 0.25 * 2 = 0.5, and at 1 it is 1.
                    float opacity2 = 1 - MathHelper.Clamp((1 - explosionpercent) * 2, 0f, 1f);
                    float rot = 0f;
                    if (radial)
                    {
                        rot = 1f;
                    }
                    Color c = Color.White;
                    int customfirecolor = 0;
                    if (owner != null && owner.UseCustomFireColor())
                    {
                        customfirecolor = (int)owner.FireColor();
                    }
                    // A reflected player-controlled warhead overrides any owner colour with fire
                    // colour 6, a pink tint and no rotation.
                    if(isPlayerControlled && wasReflected)
                    {
                        customfirecolor = 6;
                        c = new Color(1f, 0.3f, 0.7f);
                        rot = 0f;
                    }
                    Texture2D spheretexture;
                    if (radial)
                    {
                        spheretexture = cloudstwirl;
                    }
                    else
                    {
                        spheretexture = lavagfx;
                    }
                    // An alpha-blended outer sphere at 1.1x scale and an additive inner sphere are
                    // drawn with different scroll rates and opposite last parameters (-0.2 and
                    // 0.2).
                    DrawFireSphere(spriteBatch, cameramatrix, SpriteBlendMode.AlphaBlend, spheretexture, position, scale2 * 1.1f, timeuntilexplode / 50f, 0f, 0.5f * opacity, 0.5f + opacity2 / 2f, -0.2f, customfirecolor, rot, c);
                    DrawFireSphere(spriteBatch, cameramatrix, SpriteBlendMode.Additive, spheretexture, position, scale2 * 1f, timeuntilexplode / 30f, 0.5f, opacity, opacity2, 0.2f, customfirecolor, rot, c);
                    return;
                }
                if (donotdraw)
                {
                    return;
                }
                float angle = AngleTo(Vector2.Zero, speed);
                // Additive pass for the glow rings. On the Shadow background the blend function
                // switches to reverse subtract, so the rings darken instead.
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                if(bg.backgroundType == BackgroundType.Shadow)
                {
                    device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
                }
                // Because anim is below 1, the first ring starts below 0.5. Stepping by 0.5 while
                // under 2 gives four rings, each growing and fading as anim advances.
                for (float i = anim / 2; i < 2f; i += 1f / 2f)
                {
                    if (!isPlayerControlled && owner != null && owner.UseCustomFireColor())
                    {
                        Color col = ParticleSp.GetFireColor(owner.FireColor());
                        col.A = 0;
                        DrawBasicLooped(spriteBatch, shottexture, position, new Rectangle(321, 321, 62, 62), angle, new Vector2(i * scale), Color.Lerp(col, Color.White, 1 - i / 2f));
                    }
                    else if (!isPlayerControlled)
                    {
                        DrawBasicLooped(spriteBatch, shottexture, position, new Rectangle(321, 321, 62, 62), angle, new Vector2(i * scale), new Color(1f, 1f - i / 2f, 0f, 1 - i / 2f));
                    }
                    else
                    {
                        DrawBasicLooped(spriteBatch, shottexture, position, new Rectangle(321, 321, 62, 62), angle, new Vector2(i * scale), new Color(1f, 0f, 1 - i, 1 - i / 2f));
                    }
                }
                spriteBatch.End();
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                // Resets the blend function changed for Shadow backgrounds before the body sprite
                // is drawn.
                device.RenderState.BlendFunction = BlendFunction.Add;

                SpriteEffects flip = SpriteEffects.None;
                // Flips the body vertically when the warhead heads left, so the rotated sprite is
                // not drawn upside down.
                if (AngleToVector(angle).X < 0)
                {
                    flip = SpriteEffects.FlipVertically;
                }
                DrawBasicLooped(spriteBatch, shottexture, position, new Rectangle(321, 257, 62, 62), angle, new Vector2(scale), bg.backgroundType == BackgroundType.Shadow ? Color.Black : Color.White, flip);
                spriteBatch.End();
            }
            /// <summary>
            /// The base reflection runs with the acceleration held aside and then restored, so the
            /// warhead keeps whatever acceleration it had.
            /// </summary>
            public override void Reflect(int[] newshottype, Vector2 reflectpoint)
            {
                Vector2 ac = acceleration;
                base.Reflect(newshottype, reflectpoint);
                acceleration = ac;
            }
        }
        public class RightAngleLaser : EnemyShot
        {
            /// <summary>
            /// 1 in Mission mode, otherwise 3: the main beam plus copies shifted by one playwidth
            /// right and left.
            /// </summary>
            int numlasers;
            /// <summary>
            /// In each beam, position is the head and position2 the tail. laser[0] is the only one
            /// used for collisions and trail particles.
            /// </summary>
            ParticleSp[] laser;
            /// <summary>
            /// Frames since creation, the last completed turn or a reflection. The tail starts
            /// following the head once this passes 20.
            /// </summary>
            int frame;
            /// <summary>
            /// Sign of the nearest player's side of the line through the head perpendicular to
            /// travel, from the previous update; 0 before the first update.
            /// </summary>
            int lastside;
            int numturns;
            /// <summary>
            /// Frames spent paused in the current turn; the turn ends after 21 frames.
            /// </summary>
            int turntime;
            Vector2 nextspeed;
            bool turning;
            public RightAngleLaser()
            {

            }
            public override void PlayerInit(Vector2 newposition, float newangle, int subtype)
            {
                // Player-fired lasers start at 6 pixels per frame along the aim angle.
                speed = AngleToVector(newangle) * 6f;
                position = newposition;
                float soundmult = 1f;
                Sound.Play("laser1", 1f * soundmult, 0, true, position);
                Sound.Play("laser1", 1f * soundmult, -1, true, position);
                Sound.Play("lasernew2", 1f * soundmult, 0, true, position);
                Sound.Play("explode2", 0.4f * soundmult, 0, true, position);
                Init();
            }
            public RightAngleLaser(Vector2 Position, Vector2 Speed, float sound, Enemy Owner)
            {
                owner = Owner;
                position = Position;
                speed = Speed;
                numturns++;
                if (sound > 0)
                {
                    Sound.Play("laser1", 1f * sound, 0, true, position);
                    Sound.Play("laser1", 1f * sound, -1, true, position);
                    Sound.Play("lasernew2", 1f * sound, 0, true, position);
                    Sound.Play("explode2", 0.4f * sound, 0, true, position);
                }
                Init();
            }
            /// <summary>
            /// Sets up the beams and one allowed turn. The shake strength works out to 30 * 20 /
            /// 95, about 6.3.
            /// </summary>
            public override void Init()
            {
                if (gamemode == GameMode.Mission)
                {
                    numlasers = 1;
                }
                else
                {
                    numlasers = 3;
                }
                InitLasers();
                lastside = 0;
                numturns = 1;
                turntime = 0;
                turning = false;
                frame = 0;
                for (int i = 0; i < 15; i++)
                {
                    CavitationBeam.Bubble(position, speed / 3f + AngleToVector(RandAngle()) * RandUnit() * 2f, 1f, false);
                }
                wraparound = false;
                int angle = 20;
                Main.ShakeScreen(15, 30f * (angle / 95f));
                reflectdamage = 30;
                base.Init();
            }
            /// <summary>
            /// Rebuilds every beam at the current head with a zero-length body, so a call after
            /// Reflect restarts the beam from the reflection point.
            /// </summary>
            void InitLasers()
            {
                laser = new ParticleSp[numlasers];
                for (int i = 0; i < numlasers; i++)
                {
                    laser[i] = new ParticleSp(ParticleSpType.Laser)
                    {
                        position = position
                    };
                    if (i == 1)
                    {
                        // Offset copies at plus and minus playwidth keep the beam visible across
                        // the horizontal wrap.
                        laser[i].position.X += playwidth;
                    }
                    if (i == 2)
                    {
                        laser[i].position.X -= playwidth;
                    }
                    laser[i].position2 = laser[i].position;
                    laser[i].lasercolor = 0;
                    laser[i].customlasercolor = true;
                    laser[i].colortarget = new Color((byte)128, (byte)0, (byte)255);
                    laser[i].laserwidth = 4f;
                    laser[i].deletetime = 5;
                    laser[i].minlaserwidth = 0.5f;
                    if (Enemy.Randomized && owner != null)
                    {
                        laser[i].colortarget = HSV(owner.GetRandomHue());
                    }
                }
            }
            public override void Update()
            {
                // deletetime is set back to 5 on every update while the shot exists.
                for (int i = 0; i < numlasers; i++)
                {
                    laser[i].deletetime = 5;
                }
                if (!isPlayerControlled)
                {
                    // Enemy lasers check the head and tail of the main beam against the player,
                    // but not while player.crouched is 2.
                    if (player.crouched != 2)
                    {
                        delete |= CollisionRadiusPlayer(position, 10, 15 * 1f, owner) == 2;
                        delete |= CollisionRadiusPlayer(laser[0].position2, 10, 15 * 1f, owner) == 2;
                    }
                }
                else
                {
                    delete |= CollisionRadiusEnemy(position, 15, 30, shotid, shottypes, true, 1f, Vector2.Zero) != DamageRet.Miss;
                    delete |= CollisionRadiusEnemy(laser[0].position2, 15, 30, shotid, shottypes, true, 1f, Vector2.Zero) != DamageRet.Miss;
                }
                if (frame % 2 == 0)
                {
                    // Trail particles inherit the shot's speed, scaled down linearly during a turn
                    // pause: the factor is 1 at turntime 0 and 0.5 at turntime 10.
                    float mult = 1 - turntime / 20f;
                    Color colortarget = laser[0].color;
                    new Particle(laser[0].position, speed * mult, 6, 0f, 3f, colortarget, new Color(colortarget, (byte)0), RandUnit() * 5, 10);
                    new Particle(laser[0].position2, speed * mult, 6, 0f, 3f, colortarget, new Color(colortarget, (byte)0), RandUnit() * 5, 10);
                }
                // While turning, base.Update is skipped and the heads stay still. frame keeps
                // counting, so once it is past 20 the tail keeps advancing at the old speed toward
                // the stopped head.
                if (!turning)
                {
                    base.Update();
                    for (int i = 0; i < numlasers; i++)
                    {
                        laser[i].position += speed;
                    }
                }
                else
                {
                    turntime++;
                    // After the 21-frame pause, the beam takes the new direction and resets frame,
                    // so the tail holds still for another 20 frames while the head pulls away.
                    if (turntime > 20)
                    {
                        turning = false;
                        frame = 0;
                        turntime = 0;
                        speed = nextspeed;
                        Sound.Play("laser1", 1f, 0.2f, true, position);
                        Sound.Play("laser1", 1f, -0.8f, true, position);
                        Sound.Play("lasernew2", 1f, 0.2f, true, position);
                        for (int i = 0; i < numlasers; i++)
                        {
                            laser[i].lasercolor = 0;
                        }
                    }
                }
                if (frame > 20)
                {
                    for (int i = 0; i < numlasers; i++)
                    {
                        laser[i].position2 += speed;
                    }
                }
                // The bounds check is the level in Mission mode and the screen otherwise; && binds
                // tighter than ||, which gives that grouping.
                if (gamemode == GameMode.Mission && !OnLevel(position, 20) || gamemode != GameMode.Mission && !OnScreen(position, 20))
                {
                    // Leaving the area deletes the laser once its tail is moving or no turns
                    // remain. Otherwise the head wraps, and every beam is shifted by the same X
                    // distance.
                    if (frame > 20 || numturns == 0)
                    {
                        delete = true;
                    }
                    else
                    {
                        float X = position.X;
                        position = Loop(position);
                        for (int i = 0; i < numlasers; i++)
                        {
                            laser[i].position.X += (position.X - X);
                            laser[i].position2.X += (position.X - X);
                        }
                    }
                }
                frame++;
                // Rotating speed by 90 degrees gives a line through the head across the direction
                // of travel. The sign flips when the nearest player moves from ahead of the head
                // to behind it.
                int side = Math.Sign(SideOfLine(position, position + RotateVectorAroundPoint(speed, Vector2.Zero, MathHelper.ToRadians(90f)), GetNearestPlayer(position)));

                // Requiring both signs to be non-zero stops the first update, where lastside is 0,
                // from counting as a pass.
                if (side != lastside && side != 0 && lastside != 0 && numturns > 0)
                {
                    numturns--;
                    turning = true;
                    // Turns toward the player: the sign of the player's side of the travel line
                    // picks +90 or -90 degrees, and the speed is halved, so 6 becomes 3.
                    int turnside = Math.Sign(SideOfLine(position, position + speed, GetNearestPlayer(position)));
                    nextspeed = RotateVectorAroundPoint(speed, Vector2.Zero, MathHelper.ToRadians(90 * turnside)) * 0.5f;
                }
                lastside = side;
                // The 300-frame lifetime counts from the last turn or reflection, since both reset
                // frame.
                if (frame > 300) delete = true;
            }
            public override void Delete()
            {
                base.Delete();
            }
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
                base.Draw(spriteBatch, texture, shottexture);
            }
            /// <summary>
            /// After a reflection no turns remain, so leaving the screen deletes it, and the beams
            /// are rebuilt at the new position.
            /// </summary>
            public override void Reflect(int[] newshottype, Vector2 reflectpoint)
            {
                frame = 0;
                base.Reflect(newshottype, reflectpoint);
                numturns = 0;
                InitLasers();
            }
        }
        public partial class Hixant : Enemy
        {
            float animation;
            float animspeed = 0.5f;
            public List<Enemy> fusedenemies = new List<Enemy>();
            public List<Enemy> fusingenemies = new List<Enemy>();
            float fusedelay;
            /// <summary>
            /// Holds a screen-flash frame count, which starts at 4.
            /// </summary>
            int flashscreenframes = 4;
            float fusepercent;
            float fusepercent2;
            public bool sucking;
            /// <summary>
            /// Hold a second copy of the position and the point the enemy eases toward while
            /// despawning.
            /// </summary>
            Vector2 positionunlooped;
            Vector2 positiontarget;
            public bool enemyoverride;
            public int enemyoverridetype;
            public int enemyoverridesubtype;
            public int enemyoverrideversion;
            public int enemyoverridehitpointadd;
            public int enemyoverridedeltalevel;
            public float shieldsize = 0f;
            public string backgroundchange = null;
            public bool isOverclock;
            public bool isInvert;
            public List<SoundEffectInstance> sounds = new List<SoundEffectInstance> { };
            /// <summary>
            /// In the database view, type 1 sets overclock and every type is turned into -1. Types
            /// from -1 up start 300 pixels left of the spawn point and 64 pixels above cameray;
            /// lower types start on it.
            /// </summary>
            public Hixant(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                if (inDatabase)
                {
                    if (type == 1) isOverclock = true;
                    else isOverclock = false;

                    type = -1;
                }
                enemytype = type;
                positiontarget = spawnposition;
                if (type >= -1)
                {
                    position.X = spawnposition.X - 300f;
                    position.Y = cameray - 64;
                }
                else
                {
                    position = positiontarget;
                }
                positionunlooped = position;
                // hixantExists is set only for non-negative types. Every type except -1 is made
                // invincible.
                if (type >= 0)
                {
                    hixantExists = true;
                }
                if (type != -1)
                {
                    invincible = true;
                }
                if (hardmode)
                {
                    isOverclock = true;
                }
                spikeimmune = true;
                diesfrombottom = false;
                diesfromtop = false;
                overrideautoloop = true;
                spawnframe = 0;
                ignorerandomcolor = true;
                if (gamemode == GameMode.Mission && hardmode)
                {
                    isInvert = true;
                }
                if (gamemode == GameMode.Mission && !editmode)
                {
                    endlesstimer.stop = true;
                }
                // Init runs before the type 6 shadowmetal flag is set and before the enemy is
                // added to the enemies list.
                Init();
                if (type == 6)
                {
                    shadowmetal = true;
                }
                // With layer set, the enemy goes at the front of the enemies list instead of the
                // end.
                if (layer)
                {
                    enemies.Insert(0, this);
                }
                else
                {
                    enemies.Add(this);
                }
                processoffscreen = true;
            }
            public override void Init()
            {
                base.Init();
            }
            /// <summary>
            /// Ends spawning at once and runs Update on the same frame.
            /// </summary>
            public override void Spawning()
            {
                spawning = false;
                Update();
            }
            public override void Death()
            {
                // Sets the exit target 200 pixels right of the current X and at Y -100, above the
                // top edge. DeSpawning eases toward it.
                positiontarget.Y = -100;
                positiontarget.X = position.X + 200;
            }
            /// <summary>
            /// Overclock offset on a circle of radius 170. The angle is 3.5 plus 0.01 * lerp(frame,
            /// frame², 0.023), so it speeds up over time: frame 0 gives 3.5 rad, and frame 100
            /// gives 3.5 + 0.01 * 327.7, about 6.78 rad.
            /// </summary>
            public Vector2 GetOverclockPos(float frame)
            {
                if (isOverclock)
                {
                    Vector2 posoffset = AngleToVector(MathHelper.Lerp(frame, frame * frame, 0.023f) * 0.01f + 3.5f) * 170f;
                    if (inDatabase)
                    {
                        // In the database view the offset is instead a vertical bob of amplitude
                        // 2, repeating about every 188 frames (2π * 30).
                        posoffset = new Vector2(0, (float)Math.Sin(frame / 30f)) * 2f;
                    }
                    return posoffset;
                }
                return Vector2.Zero;
            }
            public override void DeSpawning()
            {
                // Type -1 eases X by 1/14 and Y by 1/30 of the remaining gap each frame, so a Y
                // gap of 150 closes by 5 pixels.
                if (enemytype == -1)
                {
                    position.X += (positiontarget.X - position.X) / 14f;
                    position.Y += (positiontarget.Y - position.Y) / 30f;
                }
                // Despawning ends once the enemy is above Y -64, or at once for any type other
                // than -1.
                if (position.Y < -64 || enemytype != -1)
                {
                    spawning = false;
                }
            }
        }
    }
}
