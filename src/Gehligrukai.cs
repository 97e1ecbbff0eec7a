/*
 * Runs an enemy that has several forms: ordinary types with versions, a throne form, and a fallen
 * form (enemytype 2). The code covers its death effects, a timed transformation, damage rules,
 * layered drawing, an editor preview, colour and upgrade mapping, and a trumpet scheduler synced
 * to the music beat. Transform advances one step per call while transformtimer counts down from 1.
 * Its final step runs Death(), flags this instance for deletion and constructs a fallen
 * Gehligrukai at the same position. Draw reads state written elsewhere: spawnframe and
 * animationnum from Transform, and the hit flag that ApplyBurn preserves for the throne form.
 * Trump and PlayTrumpet share the static trumpets queue: both enqueue delayed notes, and
 * PlayTrumpet also counts every queued note down to playback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
    public partial class Main
    {
        public partial class Gehligrukai : Enemy
        {
            // gehligrukai
            static int[] animdirection = new int[] { 1, 1, 1, -1, 1, 1, -1, 1, 1, 1 };
            public static int transformchancefallen = 666;
            public static int transformchancethrone = 666;
            /// <summary>
            /// Only the fallen (enemytype 2) and throne forms get the large explosion, particles,
            /// screen shake, freeze and sounds. Every form, including these, finishes in
            /// base.Death().
            /// </summary>
            public override void Death()
            {
                if (enemytype == 2 || throne)
                {
                    // The "fallen" achievement is only granted for the fallen form, in Endless
                    // mode, when saving is allowed.
                    if (Cheats.AllowSave() && !throne && gamemode == GameMode.Endless)
                    {
                        achievements.Add("fallen", 1);
                    }
                    if (throne)
                    {
                        BigExplosion(position, 90, 0.3f, 0.7f, Color.Yellow, true, false);
                    }
                    else
                    {
                        BigExplosion(position, 90, 0.3f, 0.7f, Color.Red);
                    }

                    // In the database view the effect is toned down. volumemod drops from 0.5 to
                    // 0.15 and trailsdiv halves the particle lifetimes again.
                    float volumemod = 0.5f;
                    int trailsdiv = 1;
                    if (inDatabase)
                    {
                        volumemod *= 0.3f;
                        trailsdiv = 2;
                    }
                    // The throne form's fire uses a graphics Y offset of 232, while the other
                    // forms use 40.
                    for (int i = 0; i < brickheight; i++)
                    {
                        ParticleSp fire = new ParticleSp(ParticleSpType.Fire);
                        fire.position = position;
                        float speedangle = RandAngle();
                        fire.speed = AngleToVector(speedangle) * rand.Next(5, 10);
                        fire.angle = speedangle;
                        fire.deletetime = 1;
                        fire.deletespeed = 1f / rand.Next(30, 70);
                        fire.scale = new Vector2(3, 1) * 3;
                        // The vertical shrink rate is tied to deletespeed, so each fire sprite
                        // narrows in proportion to how fast it fades.
                        fire.scaleadd.Y = fire.scale.Y * fire.deletespeed * -0.5f;
                        if (throne)
                        {
                            fire.graphics.Y += 232;
                        }
                        else
                        {
                            fire.graphics.Y += 40;
                        }
                        fire.isHitEffect = true;
                    }
                    // Normally 120 * 0.5 = 60 spark particles are spawned; in the database view
                    // 120 * 0.15 = 18.
                    for (int i = 0; i < 120 * volumemod; i++)
                    {
                        float speedangle = RandAngle();
                        new Particle(position, AngleToVector(speedangle) * RandUnit() * 10, throne ? 2 : 4, 1, 0, new Color(1, 0.5f, 0.5f), throne ? new Color(1, 1, (float)rand.NextDouble()) : new Color(1, 0, (float)rand.NextDouble()), RandUnit() * 5, (int)(rand.Next(brickheight, 240) * volumemod) / trailsdiv, Vector2.One, new Vector2(1, 0), speedangle);
                    }
                    for (int i = 0; i < 200 * volumemod; i++)
                    {
                        // Example: rand.Next(200, 360) gives 200..359. Normally this is halved to
                        // 100..179 frames. In the database view it becomes 30..53, then divided by
                        // 2 for 15..26.
                        int life = (int)(rand.Next(200, 360) * volumemod) / trailsdiv;
                        Particle part = new Particle(position, AngleToVector(RandAngle()) * RandUnit() * 5, throne ? 2 : 3, 2, 0, throne ? new Color(1, 1, (float)rand.NextDouble()) : new Color(1, 0, (float)rand.NextDouble()), Color.Black, RandUnit() * 5, life, new Vector2(1, 1), new Vector2(1, 1), 0);
                        // The acceleration is divided by life, so a short-lived particle gets a
                        // stronger push.
                        part.acceleration = AngleToVector(RandAngle()) * RandUnit() * 1 / life;
                        part.isHitEffect = true;
                    }
                    Particle lensflare = new Particle(position, Vector2.Zero, 1, 0, 20, GetDistortionColor(-MathHelper.Pi / 2, 1), Color.TransparentBlack, 1, 30, 7);
                    lensflare.isHitEffect = true;
                    lensflare.draw = true;
                    ShakeScreen(30, 20);
                    FreezeForFrames(20);
                    // This only raises the player's invincibility to 180 frames and never shortens
                    // a longer one. noinvinceffect suppresses the usual invincibility visual.
                    if (player.invincibilityframes < 180)
                    {
                        player.invincibilityframes = 180;
                        player.noinvinceffect = true;
                    }
                    Sound.Play("flame", 1, -1);
                    Sound.Play("scythe", 1, 1);
                    Sound.Play("explode", 1, -1, true, position);
                    Sound.Play("explode", 1, 1, true, position);
                    Sound.Play("bossexplode", 1, 1, true, position);
                }
                if (throne && !inDatabase)
                {
                    // rand.Next(3, 5) is rolled again on each pass, but it is always at least 3,
                    // so passes 0 to 2 always run and pass 3 runs only on a roll of 4. That gives
                    // 3 or 4 trumpets, with the last argument stepping 20, 23, 26, 29 here and 20,
                    // 25, 30, 35 in the second loop.
                    for (int i = 0; i < rand.Next(3, 5); i++)
                    {
                        Sound.PlayDelayed("trumpet", 0.65f * trumpetvolume, RandUnit() * 0.6f + 0.4f, true, position, false, false, i * 3 + 20);
                    }
                    for (int i = 0; i < rand.Next(3, 5); i++)
                    {
                        Sound.PlayDelayed("trumpet", 0.65f * trumpetvolume, RandUnit() * 0.6f + 0, true, position, false, false, i * 5 + 20);
                    }
                }
                // Base death handling runs for every form, after the form-specific effects above.
                base.Death();
            }
            /// <summary>
            /// Advances the transformation by one step per call. transformtimer falls from 1 to 0
            /// over transformtime (140) calls. Once it is no longer positive, the final branch
            /// builds the fallen successor and removes this instance.
            /// </summary>
            public void Transform()
            {
                int transformtime = 140;
                // Defense and the shield are cleared on every call, so nothing the base class
                // restores can survive the sequence.
                defensepercent = 0;
                shield.delete = true;
                // This only matches on the first step, while the timer is still exactly 1.
                // Animation 2 moves to 3 and animation 5 moves to 6; animdirection marks both 3
                // and 6 as -1, so Draw plays them backwards from their start frame.
                if (transformtimer == 1)
                {
                    Sound.Play("demonblast");
                    Sound.Play("demonblast", 1, -1);
                    if (animationnum == 2 || animationnum == 5)
                    {
                        animationnum += 1;
                        animframe = 0;
                        animtimer = 0;
                    }
                }
                // Each call removes 1/140 of the timer.
                transformtimer -= 1f / transformtime;
                nodeatheffect = true;
                if (transformtimer > 0)
                {
                    // The player is kept at 2 or more invincibility frames on every step, so the
                    // invincibility cannot run out mid-sequence. The usual visual is suppressed.
                    if (player.invincibilityframes < 2)
                    {
                        player.invincibilityframes = 2;
                        player.noinvinceffect = true;
                    }
                    transformframe += 1;
                    // On every fourth step a pulse sound plays. Its pitch argument rises as the
                    // timer falls, from about -1 at the start to about 1 at the end.
                    if (transformframe % 4 == 0)
                    {
                        Sound.Play("pulse", 0.8f, 1 - transformtimer * 2);
                    }
                    float incomingangle;
                    int dist;
                    int life;
                    // spawnframe = clamp(160 * timer, 0, 20). It stays 20 until the timer drops
                    // below 0.125, then falls to 0. Draw scales the sprite by (spawnframe/20, 8 -
                    // spawnframe/20 * 7), so it goes from (1, 1) to (0, 8) and collapses into a
                    // thin vertical line.
                    spawnframe = (int)MathHelper.Clamp(20 * transformtimer * 8, 0, 20);
                    // Five particles per step start up to 149 units away in a random direction,
                    // with velocity pointing back toward position. They are scaled by dist/life,
                    // so farther or shorter-lived ones move faster.
                    for (int i = 0; i < 5; i++)
                    {
                        incomingangle = MathHelper.ToRadians(rand.Next(0, 360));
                        dist = rand.Next(10, 150);
                        life = rand.Next(10, 30);
                        float transformtimer2 = 1f - transformtimer;
                        new Particle(position - AngleToVector(incomingangle) * dist, AngleToVector(incomingangle) * dist / life, 4, 20, 20, new Color(255, 50, rand.Next(50, 255)), Color.Black, 0, life, new Vector2(transformtimer2, 0), new Vector2(0, 0.02f), incomingangle);
                    }
                    incomingangle = MathHelper.ToRadians(rand.Next(0, 360));
                    Vector2 scale2 = new Vector2(1, (float)rand.NextDouble());
                    // ringappear = min(2 * (1 - timer), 1). It is 0 at the start, reaches 1 at the
                    // halfway point (timer 0.5) and stays there.
                    float ringappear = 1f - transformtimer;
                    ringappear *= 2;
                    if (ringappear > 1)
                    {
                        ringappear = 1;
                    }
                    // A ring particle appears on every other frame. Rings stop during the last 20
                    // of the 140 steps, when the timer is at or below 20/140.
                    if (frame % 2 == 0 && transformtimer > 20f / transformtime)
                    {
                        new Particle(position, Vector2.Zero, 11, 20, 0, new Color((byte)0, (byte)0, (byte)0, (byte)(255 * ringappear)), new Color((byte)255, (byte)50, (byte)rand.Next(50, 255), (byte)(255 * ringappear)), 0, 20, scale2, scale2, incomingangle, 4);
                    }
                    // The fire sprite's angle is timer * 18 radians and its distance is timer *
                    // 400, so it spirals inward from 400 units to the centre. Adding Pi on even
                    // frames mirrors it, which gives two opposite arms.
                    incomingangle = transformtimer * 18;
                    if (frame % 2 == 0)
                    {
                        incomingangle += MathHelper.Pi;
                    }
                    ParticleSp fire = new ParticleSp(ParticleSpType.Fire);
                    fire.position = position + AngleToVector(incomingangle) * transformtimer * 400;
                    fire.angle = incomingangle;
                    fire.deletetime = 5;
                    fire.scale = new Vector2(ringappear, 4);
                    fire.graphics.Y += 40;
                }
                else
                {
                    // The finishing burst is 20 rings whose fifth argument steps evenly from 10 up
                    // to 19.5.
                    for (int i = 0; i < 20; i++)
                    {
                        Vector2 scale2 = new Vector2(1, (float)rand.NextDouble());
                        new Particle(position, Vector2.Zero, 11, 0, Vector2.Lerp(new Vector2(10, 10), new Vector2(20, 20), (float)i / 20).X, new Color((byte)255, (byte)50, (byte)rand.Next(50, 255), (byte)255), Color.TransparentBlack, 0, rand.Next(brickheight, 120), scale2, scale2, RandAngle(), 4);
                    }
                    for (int i = 0; i < 50; i++)
                    {
                        ParticleSp fire = new ParticleSp(ParticleSpType.Fire);
                        fire.position = position;
                        float speedangle = RandAngle();
                        fire.speed = AngleToVector(speedangle) * rand.Next(5, 10);
                        fire.angle = speedangle;
                        fire.deletetime = rand.Next(30, 70);
                        fire.scale = new Vector2(4, 1) * 3;
                        // Unlike the Death() fire, this one sets deletetime to a frame count and
                        // shrinks scale.Y by scale.Y / deletetime per step.
                        fire.scaleadd.Y = fire.scale.Y / -fire.deletetime;
                        fire.graphics.Y += 40;
                    }
                    // After the transformation the player keeps at least brickheight invincibility
                    // frames.
                    if (player.invincibilityframes < brickheight)
                    {
                        player.invincibilityframes = brickheight;
                        player.noinvinceffect = true;
                    }
                    Sound.Play("flame", 1, -1);
                    Sound.Play("scythe", 1, -1);
                    // The background is only swapped outside the database view. The curve, circuit
                    // colour and weather changes below apply in both cases.
                    if (!inDatabase)
                    {
                        ChangeBackground("bg-fallen");
                    }
                    if (bg.BGCurve() == BackgroundCurveType.Double)
                    {
                        bg.bgcurve = BackgroundCurveType.Flat;
                    }
                    bg.circuitcolor = Color.Black;
                    bg.circuitcolor2 = Color.Black;
                    bg.bgeffect = 0;
                    // The list is walked from the end so that RemoveAt does not shift entries that
                    // have not been checked yet.
                    for (int i = weather.Count() - 1; i >= 0; i--)
                    {
                        if (weather[i].w == WeatherEffect.Snow || weather[i].w == WeatherEffect.Thunder || weather[i].w == WeatherEffect.Tornado || weather[i].w == WeatherEffect.Sandstorm)
                        {
                            weather.RemoveAt(i);
                        }
                    }
                    ShakeScreen(brickheight, 20);
                    BigExplosion(position, 90, 0.3f, 0.7f, Color.Purple);
                    // Death() runs with delete already set and isEnemy cleared. Its burst block
                    // only fires if this instance is throne or enemytype 2.
                    donotspawnitems = true;
                    delete = true;
                    isEnemy = false;
                    Death();
                    nextversion = version;
                    // The successor takes this instance's position, type and isDayelo value, and
                    // is set to enemytype 2 with threat and dropchance of 100. It is constructed
                    // but not stored in this method.
                    Gehligrukai fallen = new Gehligrukai(2, -1, position, false, isDayelo)
                    {
                        threat = 100,
                        type = type,
                        enemytype = 2,
                        dropchance = 100,
                        willdropweapon = true,
                    };
                    // In the database view the successor drops no weapon, ammo or health.
                    if (inDatabase)
                    {
                        fallen.willdropweapon = false;
                        fallen.ammochance = 0;
                        fallen.healthchance = 0;
                    }
                }
            }
            /// <summary>
            /// Adds three rules around the base damage handling: stage hazards cannot hurt the
            /// throne or fallen forms, a pending transformation resets hit points first, and the
            /// fallen form re-arms its shield when crossing half health.
            /// </summary>
            public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
            {
                if (throne || enemytype == 2)
                {
                    if (CheckCollisionInfo("stagehazard") > 0)
                    {
                        return DamageRet.Miss;
                    }
                }
                if (willtransform)
                {
                    // While willtransform is set, hit points are reset to 10000 before every hit.
                    hitpoints = 10000;
                }
                int oldhitpoints = hitpoints;
                var damageret = base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
                if (enemytype == 2)
                {
                    // Only a hit that crosses the halfway mark sets shieldtimer. Example: with
                    // hitpointmax 200 the threshold is 100. Going from 110 to 90, or from 100 to
                    // 80, triggers it; going from 90 to 70 does not.
                    if (oldhitpoints >= hitpointmax / 2 && hitpoints < hitpointmax / 2)
                    {
                        shieldtimer = 1;
                    }
                }
                return damageret;
            }
            public override void ApplyBurn()
            {
                // For the throne form, burning must not change the hit flag. Draw uses hit to
                // switch the throne tint from green to red.
                bool oldhit = hit;
                base.ApplyBurn();
                if (throne)
                {
                    hit = oldhit;
                }
            }
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                // The throne effect always uses texture 38.
                if (throneeffect != null)
                {
                    throneeffect.texture = texture[38];
                }
                // animdirection picks the frame order. Animations marked -1 count down from their
                // start frame, and the others count up.
                int animationframe = startanimframe[animationnum] + animframe * animdirection[animationnum];
                Color imgcolor = Color.White;
                if (throne)
                {
                    // Once the throne has fully appeared, it draws beat-synced sprites in four
                    // directions, using 64x64 cells from column 15 of the sheet. There are two per
                    // direction: one for the previous beat (a = -1) and one for the current beat.
                    if (throneappeartime >= 1)
                    {
                        Vector2 effectpos = position;
                        float mod = (float)Math.Sin((beattime + beatnum) * MathHelper.Pi / 2);
                        for (int i = 0; i < 4; i++)
                        {
                            for (int a = -1; a <= 0; a++)
                            {
                                int offsetnum = (beatnum + a) % 16;
                                float offsetmod = (beattime - a) / 2;
                                // Each beat adds offsetnum/2 quarter turns, which is 45 degrees,
                                // to the four base directions. A triangle wave scaled by 0.3
                                // radians wobbles them.
                                float effectangle = MathHelper.TwoPi * (float)(i + offsetnum / 2f) / 4;
                                effectangle += TriangleWaveCos(offsetmod * MathHelper.Pi * 2) * 0.3f;
                                // Thickness follows a sine of offsetmod that is held at its peak
                                // until offsetmod passes 0.5, is boosted by 1.5, and is clamped to
                                // 0..1.
                                float effectthickness = MathHelper.Clamp((float)Math.Sin(Math.Max(offsetmod, 0.5f) * MathHelper.Pi) * 1.5f, 0, 1);
                                float distmod = (float)Math.Min(offsetmod * 7f, 1);
                                Vector2 effectscale;
                                // Even directions start wide and flat; odd directions start narrow
                                // and tall. Both settle toward (1, 1) as distmod reaches 1.
                                if (i % 2 == 0)
                                {
                                    effectscale = new Vector2(2 - distmod * 1, distmod * 0.5f + 0.5f);
                                }
                                else
                                {
                                    effectscale = new Vector2(distmod * 0.5f + 0.5f, 2 - distmod * 1);
                                }
                                // Pulling offsetmod 40% toward 1 sets the radius. At offsetmod 0
                                // the sprite sits 0.4 * 120 = 48 units out, and at offsetmod 1 it
                                // sits 120 units out.
                                offsetmod = MathHelper.Lerp(offsetmod, 1, 0.4f);
                                DrawBasic(spriteBatch, texture[graphicfile - 1], effectpos + AngleToVector(effectangle) * offsetmod * 120, new Rectangle(64 * 15, 64 * offsetnum, 64, 64), mod * 0.3f, effectscale * effectthickness * 0.8f, Color.White);
                            }
                        }
                    }
                    // a starts at (frame/40) % 0.5 and steps by 0.5 up to 1. That gives two echo
                    // layers, or three on frames where the start is exactly 0.
                    for (float a = (frame / 40f) % 0.5f; a <= 1; a += 0.5f)
                    {
                        float offsetmod = 1 - a;
                        // offsetmod2 = 1 - offsetmod^4, so a new layer (offsetmod 1) has zero size
                        // and grows quickly as a rises.
                        float offsetmod2 = 1 - offsetmod * offsetmod * offsetmod * offsetmod;
                        // The echo tint runs from white (offsetmod 1) to green when not hit, or to
                        // red when hit.
                        if (!hit)
                        {
                            imgcolor = new Color(offsetmod, 1, offsetmod, 0);
                        }
                        else
                        {
                            imgcolor = new Color(1, offsetmod, offsetmod, 0);
                        }
                        // The blend factor throneappeartime * 5 - 4 is below 0 until
                        // throneappeartime reaches 0.8, and equals 1 at throneappeartime 1.
                        if (throneappeartime < 1)
                        {
                            imgcolor = Color.Lerp(new Color(1, 1, offsetmod, 0), imgcolor, throneappeartime * 5 - 4);
                        }
                        float rotation = offsetmod / 4;
                        // There are two copies rotated by plus and minus offsetmod/4, followed by
                        // two copies shifted up and down by up to 6 units.
                        for (int sign = -1; sign <= 1; sign += 2)
                        {
                            DrawBasic(spriteBatch, texture[graphicfile - 1], position + positionoffset + new Vector2(0, offsetmod), new Rectangle(animationframe % graphicsperrow * graphicwidth, graphicy + animationframe / graphicsperrow * graphicheight, graphicwidth, graphicheight), rotation * sign, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * offsetmod2, imgcolor);
                        }
                        for (int sign = -1; sign <= 1; sign += 2)
                        {
                            DrawBasic(spriteBatch, texture[graphicfile - 1], position + positionoffset + new Vector2(0, (float)Math.Sin(offsetmod * MathHelper.Pi) * sign * 6), new Rectangle(animationframe % graphicsperrow * graphicwidth, graphicy + animationframe / graphicsperrow * graphicheight, graphicwidth, graphicheight), 0, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * offsetmod2, imgcolor);
                        }
                    }
                }
                else if (version == 2 || enemytype == 2)
                {
                    float fullsize = 1;
                    int yoff = 0;
                    if (enemytype == 2)
                    {
                        // The fallen glow cycles its green and blue channels at different rates
                        // (frame/7 and frame/13).
                        imgcolor = new Color(1, 0.5f + (float)Math.Sin(frame / 7f) / 2, 0.5f + (float)Math.Sin(frame / 13f) / 2, 0);
                    }
                    else if (enemytype == 0)
                    {
                        // enemytype 0 gets a white glow at 1.2 times size. Any other type gets a
                        // hue that cycles with frame and is lifted 3 units.
                        imgcolor = new Color(1, 1, 1, 0);
                        fullsize = 1.2f;
                    }
                    else
                    {
                        imgcolor = HSV(frame / 60f);
                        yoff = -3;
                    }
                    // The glow pulses between about 1.13 and 1.47 times the sprite scale, through
                    // 1.3 + sin(frame/30)/6.
                    DrawBasic(spriteBatch, texture[graphicfile - 1], position + positionoffset + new Vector2(0, yoff), new Rectangle(animationframe % graphicsperrow * graphicwidth, graphicy + animationframe / graphicsperrow * graphicheight, graphicwidth, graphicheight), 0, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * Vector2.One * (1.3f + ((float)Math.Sin(frame / 30f)) / 6) * fullsize, imgcolor);
                }
                if (enemytype == 2)
                {
                    // The fallen trails ignore the current animation and cycle through 16 cells,
                    // advancing one cell every 4 frames.
                    int animframefixed = (frame / 4) % 16;
                    // sign steps by 1, so there are three columns of trails: left, centre and
                    // right. Each starts at a different phase.
                    for (int sign = -1; sign <= 1; sign++)
                    {
                        // t starts somewhere in 0..0.7 and steps by 0.7. A second copy appears
                        // only when the start is at or below 0.3.
                        for (float t = ((frame / 20f) + (sign + 1) / 3f) % 1 * 0.7f; t <= 1; t += 0.7f)
                        {
                            // A trail drifts up 40 units and 20 units sideways while growing to
                            // 1.5 times its height. Past t = 0.5 it narrows, reaching zero width
                            // at t = 1.
                            Vector2 size2 = new Vector2(1 - Math.Max(t * 2 - 1, 0), 1 + t / 2);
                            Vector2 off = new Vector2(sign * 20, -40) * t;
                            DrawBasic(spriteBatch, texture[graphicfile - 1], position + positionoffset + off, new Rectangle(animframefixed % graphicsperrow * graphicwidth, graphicy + animframefixed / graphicsperrow * graphicheight, graphicwidth, graphicheight), 0, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * size2, imgcolor);
                        }
                    }
                }
                imgcolor = GetColor();
                if (throne && throneappeartime < 1 && !IsCleanScreenshot())
                {
                    // While the throne is still appearing, the main sprite flickers in alpha. From
                    // throneappeartime 0.8 it blends into its normal colour, which it reaches at
                    // 1. Clean screenshots skip the flicker.
                    imgcolor = Color.Lerp(new Color(1, 1, 1, (float)((Math.Sin(frame / 1.3f) * 0.5 + 0.5))), imgcolor, MathHelper.Clamp(throneappeartime * 5 - 4, 0, 1));
                }
                // The main sprite is always drawn last, over every glow and trail layer.
                DrawBasic(spriteBatch, texture[graphicfile - 1], position + positionoffset, new Rectangle(animationframe % graphicsperrow * graphicwidth, graphicy + animationframe / graphicsperrow * graphicheight, graphicwidth, graphicheight), 0, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7), imgcolor);
            }
            /// <summary>
            /// This form draws nothing in the special pass.
            /// </summary>
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
            }
            /// <summary>
            /// The caller's effect and sprite batch are ended in pass, effect, batch order so the
            /// backing disc can be drawn with enemyEffect. They are then restarted in reverse order
            /// so the caller continues with its own effect.
            /// </summary>
            public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
            {
                effect.CurrentTechnique.Passes[0].End();
                effect.End();
                spriteBatch.End();
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                enemyEffect.Begin();
                enemyEffect.CurrentTechnique.Passes[0].Begin();
                Vector3 gamma = new Vector3(1, 1, 1);
                float level = 0.7f;
                // These checks run in order and a later match overwrites an earlier one, so the
                // throne settings win over every other case.
                if (enemytype == 0 && version >= 1)
                {
                    gamma = new Vector3(0, 1, 0);
                    level = 0;
                }
                if (enemytype == 1 && version >= 2)
                {
                    gamma = new Vector3(1, 0, 0);
                    level = 0.5f;
                }
                if (enemytype == 2)
                {
                    gamma = new Vector3(1, 0, 0);
                    level = 0;
                }
                if (throne)
                {
                    gamma = new Vector3(0, 1, 0);
                    level = 0;
                }
                // The fallen and throne forms get an extra, larger disc behind the standard disc
                // drawn for every form.
                if (enemytype == 2)
                {
                    DrawBasic(spriteBatch, texture[0], position, new Rectangle(256 * 7, 362, 256, 256), 0, Vector2.One * size * 0.6f, new Color(gamma.X, gamma.Y, gamma.Z, level));
                }
                if (throne)
                {
                    DrawBasic(spriteBatch, texture[0], position, new Rectangle(256 * 7, 618, 256, 256), 0, Vector2.One * size * 0.53f, new Color(gamma.X, gamma.Y, gamma.Z, level));
                }
                DrawBasic(spriteBatch, texture[0], position, new Rectangle(256 * 7, 618, 256, 256), 0, Vector2.One * size * 0.5f, new Color(gamma.X, gamma.Y, gamma.Z, level));
                enemyEffect.CurrentTechnique.Passes[0].End();
                enemyEffect.End();
                spriteBatch.End();
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                effect.Begin();
                effect.CurrentTechnique.Passes[0].Begin();
                // The editor always shows the first animation cell.
                int animationframe = 0;
                if (version == 2 || enemytype == 2)
                {
                    Color vermil;
                    float fullsize = 1;
                    int yoff = 0;
                    if (enemytype == 2)
                    {
                        vermil = new Color(1, 0, 0, 0);
                    }
                    else if (enemytype == 0)
                    {
                        vermil = new Color(1, 1, 1, 0);
                    }
                    else
                    {
                        vermil = HSV(0);
                        yoff = -3;
                    }
                    // The glow layer uses fixed colours: red for fallen, white for type 0, hue 0
                    // otherwise. It is drawn at 1.3 times the icon size.
                    DrawBasic(spriteBatch, texture[graphicfile - 1], position + positionoffset + new Vector2(0, yoff), new Rectangle(0 % graphicsperrow * graphicwidth, graphicy + 0 / graphicsperrow * graphicheight, graphicwidth, graphicheight), 0, Vector2.One * 1.3f * size * fullsize, vermil);
                }
                DrawBasic(spriteBatch, texture[graphicfile - 1], position + positionoffset, new Rectangle(animationframe % graphicsperrow * graphicwidth, graphicy + animationframe / graphicsperrow * graphicheight, graphicwidth, graphicheight), 0, Vector2.One * size, GetColor());
            }
            /// <summary>
            /// Starts from the default colour and, unless Randomized is set, overrides it for
            /// specific type and version pairs. Type 0: blue for version 1, green for version 2
            /// (not for throne). Type 1: yellow for version 1, cyan for version 2.
            /// </summary>
            Color GetColor()
            {
                Color imgcolor = GetDefaultColor();
                if (!Randomized)
                {
                    if (enemytype == 0 && version == 1 && !throne)
                    {
                        imgcolor = new Color(0, 0, 1, GetColorChangeAlpha());
                    }
                    else if (enemytype == 0 && version == 2 && !throne)
                    {
                        imgcolor = new Color(0, 1, 0, GetColorChangeAlpha());
                    }
                    else if (enemytype == 1 && version == 1)
                    {
                        imgcolor = new Color(1, 1, 0, GetColorChangeAlpha());
                    }
                    else if (enemytype == 1 && version == 2)
                    {
                        imgcolor = new Color(0, 1, 1, GetColorChangeAlpha());
                    }
                }
                return imgcolor;
            }
            public override void Delete()
            {
                // throneeffect and smallshields are checked for null before use. shield is used
                // directly.
                if (throneeffect != null)
                {
                    throneeffect.delete = true;
                }
                shield.delete = true;
                if (smallshields != null)
                {
                    for (int i = 0; i < smallshields.Count(); i++)
                    {
                        smallshields[i].delete = true;
                    }
                }
                // spawning is set on the shield after it is flagged for deletion, and before
                // base.Delete() runs.
                shield.spawning = true;
                base.Delete();
            }
            /// <summary>
            /// Type 1 version 0 offers two upgrades. The fallen and throne forms each offer a
            /// switch to the other form; otherwise the base list is used.
            /// </summary>
            public override string[] GetUpgradeStrings()
            {
                if (enemytype == 1 && version == 0)
                {
                    return new string[] { "Gamma (Powerful)", "Beta (Fast)" };
                }
                else if (enemytype == 2)
                {
                    return new string[] { "Normal", "Throne" };
                }
                else if (throne)
                {
                    return new string[] { "Normal", "Fallen" };
                }
                return base.GetUpgradeStrings();
            }
            /// <summary>
            /// The version parameter hides the field of the same name, so the type 1 test checks
            /// the passed-in version.
            /// </summary>
            public override int GetUpgradeVersionHard(int version, int upgradenum)
            {
                if (enemytype == 2 || throne)
                {
                    // Index 0 maps to 0 and index 1 maps to -1. For type 1, "Gamma" maps to
                    // version 2 and "Beta" maps to version 1, matching the yellow and cyan pairs
                    // in GetColor. Any other upgradenum throws.
                    return (new int[] { 0, -1 })[upgradenum];
                }
                else if (enemytype == 1 && version == 0)
                {
                    return (new int[] { 2, 1 })[upgradenum];
                }
                return base.GetUpgradeVersionHard(version, upgradenum);
            }
            /// <summary>
            /// Converts the drop settings before base.SetUpgradeNum. The throne form maps
            /// brickwidth to 104 and 103 to 25. The fallen form maps them back.
            /// </summary>
            public override void SetUpgradeNum(int num)
            {
                if (throne)
                {
                    if (weapondrop == brickwidth)
                    {
                        weapondrop = 104;
                    }
                    if (weapondrop == 103)
                    {
                        weapondrop = 25;
                        // ammodrop is rescaled with integer maths. Example: with maxammo 30, 33
                        // becomes 990/100 = 9, and converting back gives 9*100/30 = 30, so the
                        // round trip can lose value.
                        ammodrop = ammodrop * maxammo / 100;
                    }
                }
                if (enemytype == 2)
                {
                    if (weapondrop == 104)
                    {
                        weapondrop = brickwidth;
                    }
                    if (weapondrop == 25)
                    {
                        weapondrop = 103;
                        ammodrop = ammodrop * 100 / maxammo;
                    }
                }
                base.SetUpgradeNum(num);
            }
            /// <summary>
            /// The queue of pending notes. It is filled by Trump() and drained by PlayTrumpet() as
            /// each delay reaches zero.
            /// </summary>
            public static List<Trumpet> trumpets = new List<Trumpet>();

            public class Trumpet
            {
                public float pitch;
                public float volume;
                public int delay;
                public Trumpet()
                {
                }
            }
            /// <summary>
            /// New notes are only scheduled on a beat while a song is playing and trumpets are
            /// enabled. The countdown loop below runs on every call, so queued notes keep playing
            /// after scheduling stops.
            /// </summary>
            public static void PlayTrumpet()
            {
                if (playtrumpets && Sound.currentsong >= 0 && onbeat)
                {
                    // Example: a tempo of 120 gives 3600/120 = 30 frames. Half of that is 15, a
                    // quarter is 7, and three quarters is 22 after integer division.
                    int framesinsixteenth = (int)(1f / Sound.tempos[Sound.currentsong] * 60 * 60);
                    int pitch1 = Sound.trumpitches[Sound.currentsong, 0];
                    int pitch2 = Sound.trumpitches[Sound.currentsong, 1];
                    long beatnum = Sound.beatnum;
                    // beatnum % 4 is the position within a four-beat pattern, and beatnum / 4
                    // counts patterns. Song 7 is shifted two patterns ahead.
                    long beatspatternrepeat = beatnum % 4;
                    long patternnumber = beatnum / 4;
                    if (Sound.currentsong == 7)
                    {
                        patternnumber += 2;
                    }
                    int pitch = 0;
                    // Position 0 uses pitch1, positions 1 and 3 use pitch1 one octave (12
                    // semitones) up, and position 2 uses pitch2. Semitone offsets are divided by
                    // 12 when passed on.
                    if (beatspatternrepeat == 0)
                    {
                        pitch = pitch1;
                    }
                    else if (beatspatternrepeat == 1 || beatspatternrepeat == 3)
                    {
                        pitch = pitch1 + 12;
                    }
                    else
                    {
                        pitch = pitch2;
                    }
                    // Every note waits at least 1. A note queued with delay 1 is counted to 0 by
                    // the loop below in the same call, so it plays immediately.
                    int delaypart = 1;
                    if (beatspatternrepeat == 0)
                    {
                        // The first beat of every pattern plays three hits: at 0, half, and three
                        // quarters of the interval.
                        Trump(1f, pitch / 12f, delaypart);
                        Trump(0.6f, pitch / 12f, delaypart + framesinsixteenth / 2);
                        Trump(0.6f, pitch / 12f, delaypart + framesinsixteenth * 3 / 4);
                    }
                    else
                    if (patternnumber % 4 == 3)
                    {
                        // Every fourth pattern (patternnumber % 4 == 3) plays a busier fill on
                        // beats 1 to 3.
                        if (beatspatternrepeat == 1)
                        {
                            Trump(1f, pitch / 12f, delaypart);
                            Trump(0.8f, pitch / 12f, delaypart + framesinsixteenth / 2);
                            Trump(0.8f, pitch / 12f, delaypart + framesinsixteenth * 3 / 4);
                        }
                        else if (beatspatternrepeat == 2)
                        {
                            Trump(0.6f, (pitch1 + 10) / 12f, delaypart);
                            Trump(0.6f, (pitch1 + 10) / 12f, delaypart + framesinsixteenth / 4);
                            Trump(1f, (pitch1 + 10) / 12f, delaypart + framesinsixteenth / 2);
                            Trump(0.6f, pitch / 12f, delaypart);
                            Trump(0.6f, pitch / 12f, delaypart + framesinsixteenth / 4);
                            Trump(1f, pitch / 12f, delaypart + framesinsixteenth / 2);
                        }
                        else
                        {
                            // Beat 3 of the fill plays pitch1 an octave up together with pitch2,
                            // fading from 1 to 0.1 over four quarter steps. Two notes at pitch1 -
                            // 2 are added at the half and three-quarter marks.
                            Trump(1f, (pitch1 + 12) / 12f, delaypart);
                            Trump(1f, (pitch2) / 12f, delaypart);
                            Trump(0.4f, (pitch1 + 12) / 12f, delaypart + framesinsixteenth / 4);
                            Trump(0.4f, (pitch2) / 12f, delaypart + framesinsixteenth / 4);
                            Trump(0.25f, (pitch1 + 12) / 12f, delaypart + framesinsixteenth * 2 / 4);
                            Trump(0.25f, (pitch2) / 12f, delaypart + framesinsixteenth * 2 / 4);
                            Trump(0.1f, (pitch1 + 12) / 12f, delaypart + framesinsixteenth * 3 / 4);
                            Trump(0.1f, (pitch2) / 12f, delaypart + framesinsixteenth * 3 / 4);
                            Trump(0.7f, (pitch1 - 2) / 12f, delaypart + framesinsixteenth / 2);
                            Trump(0.7f, (pitch1 - 2) / 12f, delaypart + framesinsixteenth * 3 / 4);
                        }
                    }
                    else
                    {
                        if (beatspatternrepeat == 1)
                        {
                            Trump(1f, pitch / 12f, delaypart);
                            Trump(0.8f, pitch / 12f, delaypart + framesinsixteenth / 2);
                        }
                        else if (beatspatternrepeat == 2)
                        {
                            Trump(0.6f, pitch / 12f, delaypart);
                            Trump(0.6f, pitch / 12f, delaypart + framesinsixteenth / 4);
                            Trump(1f, pitch1 / 12f, delaypart + framesinsixteenth / 2);
                        }
                        else
                        {
                            Trump(1f, (pitch) / 12f, delaypart);
                            Trump(0.4f, (pitch) / 12f, delaypart + framesinsixteenth / 4);
                            Trump(0.25f, (pitch) / 12f, delaypart + framesinsixteenth * 2 / 4);
                            Trump(0.1f, (pitch) / 12f, delaypart + framesinsixteenth * 3 / 4);
                            // In ordinary patterns, the two pitch1 - 2 notes on beat 3 are only
                            // added in odd-numbered patterns.
                            if (patternnumber % 2 == 1)
                            {
                                Trump(0.7f, (pitch1 - 2) / 12f, delaypart + framesinsixteenth / 2);
                                Trump(0.7f, (pitch1 - 2) / 12f, delaypart + framesinsixteenth * 3 / 4);
                            }
                        }
                    }
                }
                // The list is walked backwards so that RemoveAt does not skip entries. Each note's
                // delay drops by one per call, and the note is removed when it reaches 0.
                for (int i = trumpets.Count() - 1; i >= 0; i--)
                {
                    trumpets[i].delay -= 1;
                    if (trumpets[i].delay == 0)
                    {
                        // A due note is dropped silently when sound is effectively muted or a
                        // transition is showing. It is removed either way.
                        if (Sound.soundvolume > 0.01f && transitionalpha <= 0)
                        {
                            // soundvolume is temporarily replaced with musicvolume, so the trumpet
                            // follows the music volume setting, and is restored right after.
                            float temp = Sound.soundvolume;
                            Sound.soundvolume = Sound.musicvolume;
                            Sound.Play("trumpet", trumpets[i].volume * trumpetvolume * 0.45f, trumpets[i].pitch);
                            Sound.soundvolume = temp;
                        }
                        trumpets.RemoveAt(i);
                    }
                }
            }
            /// <summary>
            /// Queues one note with the given volume, pitch and delay. Song 0 notes are played at
            /// 80% volume.
            /// </summary>
            public static void Trump(float volume, float pitch, int delay)
            {
                if (Sound.currentsong == 0)
                {
                    volume *= 0.8f;
                }
                Trumpet trumpet = new Trumpet();
                trumpet.volume = volume;
                trumpet.pitch = pitch;
                trumpet.delay = delay;
                trumpets.Add(trumpet);
            }
        }
    }
}
