/*
 * Runs two enemies each update: a laser crystal and a two-part walker. The crystal sweeps a beam
 * that stops at terrain. Near one angle it splits that beam into two swinging side beams. It
 * raises its stage as hitpoints fall, and it scales down incoming damage by the frame counter that
 * its first stage change resets. DrawSpecial draws the crystal only while inDatabase, stacking
 * rings, flares, a shadow and a colored sprite. Nabbel loops through seven 30-update phases of
 * walking, bouncing and shooting; on DeSpawning a whole one replaces itself with a head half and a
 * pants half linked through other, which Death checks to set nokillincrement while the partner
 * lives.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class FortressVirsCrystal : Enemy
        {
            /// <summary>
            /// The stage check sits inside the laserpercent &gt; 0 block, so the crystal cannot
            /// change stage before its laser has started. laserpercent and lasermovemult only ramp
            /// up at the end of the method, so the beams are built from the previous update's
            /// values.
            /// </summary>
            public override void Update()
            {
                // While inDatabase, shatterpercent drops by 1/30 per update, so a full shatter of
                // 1 clears in 30 updates. DrawSpecial2 uses it to shake, fade and shrink the
                // sprite.
                if (inDatabase)
                {
                    shatterpercent -= 1f / 30f;
                    if (shatterpercent < 0f)
                    {
                        shatterpercent = 0f;
                    }
                }
                // targetstage is the stage that current health calls for: 1 by default, 2 below 3/8 of
                // max hitpoints and 3 below 2/8. The stage only changes at the check further down,
                // where targetstage is compared with stage.
                int targetstage = 1;
                // Example with hitpointmax 800: hitpoints 299 gives targetstage 2 and 199 gives 3.
                // Exactly 300 stays at 1 because the test is strict.
                if ((float)hitpoints < (float)hitpointmax * 3f / 8f)
                {
                    targetstage++;
                }
                if ((float)hitpoints < (float)hitpointmax * 2f / 8f)
                {
                    targetstage++;
                }
                if (laserpercent > 0f)
                {
                    // i runs -1, 0, 1: 0 is the red main beam, and -1 and 1 are the green side
                    // beams. With version 0, only the main beam shows outside a split and only the
                    // side beams during one. With version above 0, the side beams are always on
                    // and the main beam is never built, though laserangle still drives them.
                    for (int i = -1; i < 2; i++)
                    {
                        if (version > 0)
                        {
                            if (i == 0)
                            {
                                continue;
                            }
                        }
                        else if ((i != 0 && lasersplitpercent == 0f) || (i == 0 && lasersplitpercent != 0f))
                        {
                            continue;
                        }
                        float beamangle;
                        Color color;
                        if (i == 0)
                        {
                            beamangle = laserangle;
                            color = Color.Red;
                        }
                        else
                        {
                            color = new Color(0, 255, 0);
                            // splitease eases 0 to 1 and back to 0 over one full split cycle (cos
                            // curve). The side beams therefore leave the main angle, swing to
                            // their split angles and return by the time lasersplitpercent reaches
                            // 1.
                            float splitease = (float)Math.Cos((double)(lasersplitpercent * (float)Math.PI * 2f)) * -0.5f + 0.5f;
                            // swingfrom wraps the main angle into -π..π before the lerp. For
                            // version above 0 the side beams rest π/7 either side of it instead of
                            // on it.
                            float swingfrom = MathHelper.WrapAngle(laserangle);
                            if (version > 0)
                            {
                                swingfrom += (float)i * ((float)Math.PI / 7f);
                            }
                            // For lasersplitangle a, the targets are π/2 - 0.4 + 0.8a for i = 1
                            // and -3π/2 + 0.4 + 0.8a for i = -1. As directions these are π/2 ∓ 0.4
                            // around the shared offset. Because Lerp does not wrap, the two beams
                            // turn in opposite senses to reach them. Example with a = 0: targets
                            // of about 1.17 and -4.31.
                            float swingto = -(float)Math.PI / 2f + (float)Math.PI * (float)i + lasersplitangle * 0.8f - (float)i * 0.4f;
                            beamangle = MathHelper.Lerp(swingfrom, swingto, splitease);
                        }
                        Vector2 beamorigin = position;
                        Vector2 beamstep = AngleToVector(beamangle);
                        Vector2 beamtip = beamorigin;
                        // The beam is marched one beamstep at a time for up to laserpercent*300
                        // steps, e.g. 150 steps at half charge. Every tenth step checks for the
                        // player, but only once laserpercent reaches 0.9, so a growing beam does
                        // no harm. Meeting terrain sprays a spark and stops the march, leaving
                        // beamtip at the first terrain point.
                        for (int j = 0; (float)j < laserpercent * 300f; j++)
                        {
                            if (!TerrainCheckCamera(beamtip))
                            {
                                if (j % 10 == 0 && laserpercent >= 0.9f)
                                {
                                    CollisionRadiusPlayer(beamtip, 5, 10f, this);
                                }
                                beamtip += beamstep;
                                continue;
                            }
                            // Sparks point back along the beam, scattered by RandUnit()*0.7, and
                            // move faster at higher stage (2 + stage).
                            float radians = beamangle + (float)Math.PI + RandUnit() * 0.7f;
                            new Particle(beamtip + AngleToVector(radians) * 3f, AngleToVector(radians) * (float)(2 + stage), 5, 0.5f, 1f, Color.White, color, 0f, 20, new Vector2(1f, 0.3f), new Vector2(1f, 0f), radians);
                            break;
                        }
                        if (frame % 6 == 0)
                        {
                            // Volume takes the louder of the player's proximity to the tip and
                            // half the proximity to the origin. Pitch shifts by 0.2 per beam
                            // index, so the side beams play at 0.8 and 1.2.
                            float drillvolume = Math.Max(Sound.GetVolumeMultPlayerProximity(beamtip, 100f, 300f), Sound.GetVolumeMultPlayerProximity(beamorigin, 100f, 300f) / 2f);
                            if (drillvolume > 0f)
                            {
                                Sound.Play("drill", drillvolume, 1f + (float)i * 0.2f, true, beamorigin);
                            }
                        }
                        if (frame % 3 == 0)
                        {
                            ParticleSp particleSp;
                            // Every third frame one full-length beam particle is made.
                            // rand.Next(0, 4) gives 0..3, and the plasma-wind style is picked when
                            // the roll is below stage, halved during a split. At stage 2 that is
                            // rolls 0 and 1 outside a split (half the time), and only roll 0
                            // during one. Both styles widen by 1.5 + stage.
                            if ((float)rand.Next(0, 4) < (float)stage * ((lasersplitpercent > 0f) ? 0.5f : 1f))
                            {
                                particleSp = new ParticleSp(ParticleSpType.PlasmaWind);
                                particleSp.colortarget = new Color((byte)(255 - color.R), (byte)(255 - color.B), (byte)(255 - color.G));
                                particleSp.laserwidth /= 2f;
                                particleSp.squareparticles = true;
                            }
                            else
                            {
                                particleSp = new ParticleSp(ParticleSpType.Laser);
                                particleSp.colortarget = color;
                            }
                            particleSp.position = beamorigin;
                            particleSp.position2 = beamtip;
                            particleSp.wrap = false;
                            particleSp.deletetime = 1;
                            particleSp.laserwidth *= 1.5f + (float)stage;
                            particleSp.customlasercolor = true;
                        }
                        else
                        {
                            // On the other two of every three frames, two thin white lines run
                            // from the origin to points 10 units either side of the tip,
                            // perpendicular to the beam.
                            for (int k = -1; k <= 1; k += 2)
                            {
                                ParticleSp edgebeam = new ParticleSp(ParticleSpType.Laser);
                                edgebeam.colortarget = Color.White;
                                Vector2 edgeoffset = AngleToVector(beamangle + (float)k * ((float)Math.PI / 2f)) * 10f;
                                edgebeam.position = beamorigin;
                                edgebeam.position2 = beamtip + edgeoffset;
                                edgebeam.wrap = false;
                                edgebeam.deletetime = 1;
                                edgebeam.deletespeed = 0.3333333f;
                                edgebeam.laserwidth = 4f;
                                edgebeam.noflash = true;
                                edgebeam.customlasercolor = true;
                            }
                        }
                    }
                    // The sweep per update is laserdirection*(1.1 + 0.5*stage)/100, e.g. 0.016 rad
                    // at stage 1 with direction 1. It is scaled by lasermovemult, which climbs
                    // from 0 to 1 over 60 updates after each reset. The angle holds still while a
                    // split runs.
                    float sweepspeed = (float)laserdirection * (1.1f + (float)stage * 0.5f) / 100f;
                    if (lasersplitpercent == 0f)
                    {
                        laserangle += sweepspeed * lasermovemult;
                    }
                    bool splitstarted = false;
                    // The split countdown only runs while the main angle is within π/3 of -π/2, or
                    // while a split is already going. Each tick subtracts 1/Lerp(340, 200,
                    // stage/3). At stage 1 that is about 1/293, so starting from 1 a split comes
                    // after about 293 updates spent in that window.
                    if (Math.Abs(MathHelper.WrapAngle(laserangle - (0f - (float)Math.PI / 2f))) < (float)Math.PI / 3f || lasersplitpercent > 0f)
                    {
                        timebeforelasersplit -= 1f / MathHelper.Lerp(340f, 200f, (float)stage / 3f);
                        // A split starts only when the countdown is below 0 and none is running.
                        // lasersplitangle sets the random offset used by the side-beam targets,
                        // and splitstarted lets progress advance in this same update.
                        if (timebeforelasersplit < 0f && lasersplitpercent == 0f)
                        {
                            lasersplitangle = RandUnit();
                            splitstarted = true;
                            new Particle(position, Vector2.Zero, 1, 5f, 10f, GetDistortionColor(0f), Color.Black, 2f, 20);
                            new Particle(position, Vector2.Zero, 1, 5f, 10f, GetDistortionColor((float)Math.PI), Color.Black, -2f, 20);
                            Sound.Play("teleport");
                        }
                        if (splitstarted || lasersplitpercent > 0f)
                        {
                            if (frame % 3 == 0)
                            {
                                // The drill fades and drops in pitch as the split goes on. At
                                // progress 0.25 it plays at volume 0.6 and pitch 0.
                                Sound.Play("drill", (1f - lasersplitpercent) * 0.8f, 1f - lasersplitpercent * 4f);
                            }
                            // Progress grows by (1 + 0.4*stage)/600 per update, so a split takes
                            // about 429 updates at stage 1.
                            lasersplitpercent += (1f + (float)stage * 0.4f) / 600f;
                            // Ending a split resets the countdown to 1 and progress to 0, reverses
                            // the sweep, and zeroes lasermovemult so the sweep eases back in. It
                            // also drops a weapon pickup carrying half of maxammo.
                            if (lasersplitpercent >= 1f)
                            {
                                timebeforelasersplit = 1f;
                                lasersplitpercent = 0f;
                                laserdirection = -laserdirection;
                                lasermovemult = 0f;
                                new Particle(position, Vector2.Zero, 1, 5f, 10f, GetDistortionColor((float)Math.PI / -2f, 0.5f), Color.Black, -2f, 20);
                                BigExplosion(position, 20, 0.1f, 0.2f, Color.Purple);
                                ShakeScreen(30, 5f);
                                new Items.WeaponPickup(position, 9, maxammo / 2, false);
                                Sound.Play("gravity");
                            }
                        }
                    }
                    // Stages only rise, and only between splits. targetstage 1 can exceed stage
                    // only when stage is 0. That first change resets frame, which restarts the
                    // 1200-frame ramp in Damage and every frame-based cycle.
                    if (targetstage > stage && lasersplitpercent == 0f)
                    {
                        if (targetstage == 1)
                        {
                            frame = 0;
                        }
                        if (targetstage > 1)
                        {
                            // From stage 2 on, each stage change spawns one type-27 Konthet guard,
                            // flung at speed 8 in a random direction. A jump from 1 straight to 3
                            // still spawns only one guard. nextversion is set before the guard is
                            // built: 3 for version above 0, otherwise 0.
                            Vector2 guardspeed = AngleToVector(RandAngle());
                            guardspeed.X *= 8f;
                            guardspeed.Y *= 8f;
                            if (version > 0)
                            {
                                nextversion = 3;
                            }
                            else
                            {
                                nextversion = 0;
                            }
                            Konthet konthet = new Konthet(1, 0, position, false);
                            konthet.type = 27;
                            konthet.SetEnemyToProtect(this);
                            konthet.spawnspeed = guardspeed;
                            konthet.healthchance = 0;
                            konthet.ammochance = 0;
                            konthet.shadowmetal = true;
                            konthet.immunetostomp = true;
                            konthet.willdropweapon = false;
                            konthet.processoffscreen = true;
                        }
                        // Raising the countdown to at least 0.3 delays the next split after a
                        // stage change. Zeroing lasermovemult makes the sweep ease in again.
                        if (timebeforelasersplit < 0.3f)
                        {
                            timebeforelasersplit = 0.3f;
                        }
                        lasermovemult = 0f;
                        stage = targetstage;
                        BigExplosion(position, 50, 0f, 1f, Color.Red);
                        Sound.Play("lasercharge", 0.7f, 1f);
                        float ringstart = RandAngle();
                        // Forty particles sit on a 300-unit ring at 9-degree steps from a random
                        // start. Each gets speed -offset/60 toward the center and a rotation
                        // pointing outward from it.
                        for (int l = 0; l < 40; l++)
                        {
                            Vector2 ringoffset = AngleToVector(MathHelper.ToRadians((float)l * 360f / 40f) + ringstart) * 300f;
                            new Particle(position + ringoffset, -ringoffset / 60f, 5, 2f, 2f, Color.White, Color.Red, 0f, brickheight, new Vector2(1f, 0.2f), new Vector2(1f, 0f), AngleTo(Vector2.Zero, ringoffset));
                        }
                    }
                }
                // Version above 0 fires a volley every 180 frames between splits. It spaces 4 +
                // stage angles evenly from a random start and fires only along those whose vector
                // has Y >= 0. At stage 2 that is 6 angles 60 degrees apart.
                if (lasersplitpercent == 0f && version > 0 && frame % 180 == 0 && laserpercent > 0f)
                {
                    float firstangle = RandAngle();
                    int lasercount = 4 + stage;
                    for (int m = 0; m < lasercount; m++)
                    {
                        float sideangle = (float)Math.PI * 2f * (float)m / (float)lasercount + firstangle;
                        if (AngleToVector(sideangle).Y >= 0f)
                        {
                            new KrijylLaser(position, sideangle, 500f, 80, 10, this);
                        }
                    }
                    Sound.Play("laser4", 0.8f, 0f, true, position);
                    Sound.Play("laser4", 0.8f, -1f, true, position);
                }
                // Every third frame two plasma-wind particles are made. The first leaves the
                // center in a random direction, stretched twice as much on Y. The second starts
                // near the center with a Y speed of 200/risetime, where risetime is 30..39. Its
                // direction flips on every other call, since frame % 6 alternates between 0 and 3
                // here.
                if (frame % 3 == 0)
                {
                    ParticleSp particleSp = new ParticleSp(ParticleSpType.PlasmaWind);
                    particleSp.position = position;
                    particleSp.position2 = position;
                    particleSp.speed = AngleToVector(RandAngle()) * new Vector2(30f, 60f) / 30f;
                    particleSp.deletetime = 30;
                    particleSp.endparticle = false;
                    particleSp.customlasercolor = true;
                    particleSp.colortarget = new Color(0f, 1f, 1f);
                    particleSp = new ParticleSp(ParticleSpType.PlasmaWind);
                    particleSp.position = position + new Vector2(RandUnit() * 20f, 0f);
                    particleSp.position2 = particleSp.position;
                    int risetime = rand.Next(30, 40);
                    particleSp.speed = new Vector2(0f, 200f / (float)risetime);
                    if (frame % 6 == 0)
                    {
                        particleSp.speed.Y *= -1f;
                    }
                    particleSp.deletetime = risetime / 2;
                    particleSp.deletespeed = 2f / (float)risetime;
                    particleSp.endparticle = false;
                    particleSp.customlasercolor = true;
                    particleSp.colortarget = new Color(0f, 1f, 1f);
                    particleSp.particlepercent = 0f;
                    particleSp.layer = 0;
                }
                // Charge only builds while the crystal is neither invincible nor inDatabase.
                // lasermovemult reaches 1 after 60 updates and laserpercent after 120.
                if (!invincible && !inDatabase)
                {
                    lasermovemult += 0.0166666675f;
                    if (lasermovemult > 1f)
                    {
                        lasermovemult = 1f;
                    }
                    laserpercent += 1f / 120f;
                    if (laserpercent > 1f)
                    {
                        laserpercent = 1f;
                    }
                }
                // Adding sin(frame/60)/5 each update accumulates into a swing of about ±12 units
                // over a cycle of about 377 frames.
                position.Y += (float)Math.Sin(frame / 60f) / 5f;
                base.Update();
            }

            /// <summary>
            /// Damage is rescaled before base.Damage sees it. While stage is 0 the multiplier is
            /// 0.5. After stage 1 begins, it ramps from 0.5 toward 0.85 + 0.02*version over 1200
            /// frames.
            /// </summary>
            public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
            {
                float damageramp = 1f;
                if (stage == 0)
                {
                    damageramp = 0f;
                }
                else if ((float)frame < 1200f)
                {
                    damageramp = (float)frame / 1200f;
                }
                // Example: damage 10 at frame 600, version 0, gives Lerp(0.5, 0.85, 0.5) = 0.675,
                // truncated to 6.
                damage = (int)((float)damage * MathHelper.Lerp(0.5f, 0.85f + (float)version * 0.08f / 4f, damageramp));
                // Piercing hits, and any hit while player.enemycontrolling is set, take (damage -
                // 2)/2 and double hitintensity, unless they are kick or stomp collisions. That
                // turns 6 into 2, and 1 into 0 because integer division truncates toward zero. All
                // other hits take a third with a floor of 1 and lose hitdistort: 6 becomes 2, and
                // 2 becomes 1.
                if ((piercedefense || player.enemycontrolling != null) && CheckCollisionInfo("kick") <= 0 && CheckCollisionInfo("stomp") <= 0)
                {
                    damage -= 2;
                    damage /= 2;
                    hitintensity *= 2f;
                }
                else
                {
                    damage /= 3;
                    if (damage < 1)
                    {
                        damage = 1;
                    }
                    hitdistort = false;
                }
                return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
            }

            /// <summary>
            /// Draw is empty; the crystal appears only through DrawSpecial, which draws only while
            /// inDatabase.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
            }

            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                if (inDatabase)
                {
                    DrawSpecial2(spriteBatch, texture, shottexture, cameramatrix, isInBackground);
                }
            }

            /// <summary>
            /// Drawing uses four batches, each with its own Begin/End: additive rings,
            /// alpha-blended flares, a translucent black copy of the sprite, then the colored
            /// sprite drawn additively. Keeping them separate lets the effect pass wrap only the
            /// last one.
            /// </summary>
            public void DrawSpecial2(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                Vector2 drawcenter = position;
                if (shatterpercent > 0f)
                {
                    // While shattering, the center jitters by 10*shatterpercent units in a
                    // direction that jumps with frame*100.
                    drawcenter += AngleToVector(frame * 100) * shatterpercent * 10f;
                }
                // The fixed seed replays the same sequence on every draw, so ring rotations stay
                // steady from frame to frame. spriteframe cycles through four 80-pixel-wide
                // frames, holding each for 5 frames.
                Random ringrandom = new Random(512);
                int spriteframe = frame / 5 % 4;
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                float scale;
                // Ring scale starts at (frame/150) % 0.3 and steps by 0.3 while below 1, so 3 or 4
                // copies grow outward and fade with alpha 1 - scale. For example, a start of 0.05
                // draws 0.05, 0.35, 0.65 and 0.95. Rotation is zero whenever inDatabase is set.
                for (scale = (float)frame / 150f % 0.3f; scale < 1f; scale += 0.3f)
                {
                    DrawBasic(spriteBatch, tex, drawcenter, new Rectangle(spriteframe * 80, 520, 80, 159), (float)(ringrandom.NextDouble() * 2.0 - 1.0) * shatterpercent * 10f * (inDatabase ? 0 : 1), Vector2.One * scale * (2f + shatterpercent * 2f), new Color(1f, 1f, 1f, (1f - scale) * (1f - shatterpercent)));
                }
                spriteBatch.End();
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                // Each of the five flares takes three values from this fixed-seed generator, in
                // order: whiteness frequency, spin rate and Y-stretch frequency. Reordering the
                // NextDouble calls would change every flare. flareage cycles over 55 frames,
                // staggered by fifths. Alpha is also multiplied by laserpercent, so the flares
                // vanish when the laser has no charge.
                Random flarerandom = new Random(139);
                for (int i = 0; i < 5; i++)
                {
                    float whiteness = (float)Math.Sin((double)(frame * (float)(flarerandom.NextDouble() * 2.0 - 1.0) * 0.1f)) * 0.5f + 0.5f;
                    float flareage = ((float)i / 5f + (float)frame / 55f) % 1f;
                    DrawBasic(spriteBatch, whitepixel, drawcenter, new Rectangle(0, 0, 64, 64), frame * (float)(flarerandom.NextDouble() * 2.0 - 1.0) * 0.1f, new Vector2(1f, (float)Math.Sin((double)(frame * (float)(flarerandom.NextDouble() * 2.0 - 1.0) * 0.1f)) * 0.5f + 0.5f) * (1.5f - (float)i / 5f * 0.5f) * 2f * flareage * (1f + shatterpercent), new Color(1f, whiteness, whiteness, (2f - flareage * 2f) * (1f - shatterpercent) * laserpercent));
                }
                spriteBatch.End();
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                // A black copy at half opacity, fading with shatter, sits beneath the additive
                // colored pass.
                DrawBasic(spriteBatch, tex, drawcenter, new Rectangle(spriteframe * 80, 520, 80, 159), 0f, Vector2.One, new Color(0f, 0f, 0f, 0.5f * (1f - shatterpercent)));
                spriteBatch.End();
                Color color;
                // When shattering, the color is white with alpha 1 - shatterpercent. Otherwise
                // stage 0 or 1 is red, stage 2 is red with blue pulsing at frame*0.2, and stage 3
                // and up cycles hue with frame/60. All non-shatter cases take their alpha from
                // GetColorChangeAlpha.
                if (shatterpercent > 0f)
                {
                    color = new Color(1f, 1f, 1f, 1f - shatterpercent);
                }
                else if (stage <= 1)
                {
                    color = new Color(1f, 0f, 0f, GetColorChangeAlpha());
                }
                else if (stage == 2)
                {
                    float bluepulse = (float)Math.Sin((double)((float)frame * 0.2f)) * 0.5f + 0.5f;
                    color = new Color(1f, 0f, bluepulse, GetColorChangeAlpha());
                }
                else
                {
                    color = HSV((float)frame / 60f, 1f, 1f, GetColorChangeAlpha());
                }
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                // The enemyEffectH pass wraps the colored sprite only when not shattering. Both
                // shatterpercent checks must agree so a pass is never left open. The sprite also
                // shrinks with 1 - shatterpercent.
                if (shatterpercent == 0f)
                {
                    enemyEffectH.Begin();
                    enemyEffectH.CurrentTechnique.Passes[0].Begin();
                }
                DrawBasic(spriteBatch, tex, drawcenter, new Rectangle(spriteframe * 80, 520, 80, 159), 0f, Vector2.One * (1f - shatterpercent), color);
                if (shatterpercent == 0f)
                {
                    enemyEffectH.CurrentTechnique.Passes[0].End();
                    enemyEffectH.End();
                }
                spriteBatch.End();
            }
        }

        public partial class Nabbel : Enemy
        {
            /// <summary>
            /// animframe counts from 0 to 2*phaselength - 1 within a phase. The enemy moves during
            /// the first phaselength counts and stands still for the rest.
            /// </summary>
            private int animframe;

            /// <summary>
            /// Each phase lasts 2*phaselength, or 30 updates.
            /// </summary>
            private int phaselength = 15;

            /// <summary>
            /// Its length of 7 sets how many phases phasenum wraps through.
            /// </summary>
            private int[] animstart = new int[7] { 4, 0, 4, 0, 4, 4, 8 };

            private int[] animdir = new int[7] { -1, 1, -1, 1, 1, 0, 1 };

            /// <summary>
            /// isHead and isPants are both true for the whole enemy; a split half has only one of
            /// them set.
            /// </summary>
            private bool isHead;

            private bool isPants;

            private int phasenum;

            private int deathframe;

            /// <summary>
            /// other links the two halves built in DeSpawning, so Death can check whether the
            /// partner is still alive.
            /// </summary>
            private Nabbel other;

            private SpriteEffects flip;

            /// <summary>
            /// Both flags are cleared before each collision pass in Update. When both are set
            /// afterwards, terrain around the enemy is destroyed.
            /// </summary>
            private bool collidedleft;

            private bool collidedright;

            /// <summary>
            /// Subtype 0 builds the whole enemy, 1 a head half and 2 a pants half. Any other
            /// subtype sets neither flag.
            /// </summary>
            public Nabbel(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                enemytype = type;
                position = FindSpawnPoint(spawnposition);
                if (subtype == 0 || subtype == 1)
                {
                    isHead = true;
                }
                if (subtype == 0 || subtype == 2)
                {
                    isPants = true;
                }
                subtype = (typesub = 0);
                if (isHead && isPants)
                {
                    // The whole enemy gets one extra collision slot, because Update writes slots 0
                    // and 1 when both parts are present, while a half writes only slot 0.
                    collisionoffset.Add(Vector2.Zero);
                    collisionradius.Add(0);
                }
                platformCollisionPoint = new Vector2[1] { new Vector2(0f, 50f) };
                weapondrop = 3;
                dropchance = 30;
                weapondroplist = new int[1] { 3 };
                // Version comes from the shared nextversion. DeSpawning sets that to its own
                // version before building the halves, so both halves match the whole.
                version = GetUpgradeVersion(nextversion);
                if (version > 0)
                {
                    huechange = true;
                }
                direction = 1;
                // Hitpoints are 20 plus 10 per version, e.g. 50 at version 3.
                hitpoints = 20 + version * 10;
                aurasize = 2f;
                editornameoffset = 80;
                interactWithPerbegs = true;
                flip = ((rand.Next(0, 2) != 0) ? SpriteEffects.None : SpriteEffects.FlipHorizontally);
                Init();
                // The enemy is registered when its Y lies strictly between 0 and playheight or the
                // level loops vertically. layer puts it at the front of enemies instead of the
                // end.
                if ((position.Y > 0f && position.Y < playheight) || subtype > 0 || loopvertically)
                {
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

            public override void Init()
            {
                base.Init();
            }

            /// <summary>
            /// Spawning ends after 20 calls. Halves start at spawnframe 19, so they leave spawning
            /// on their first call.
            /// </summary>
            public override void Spawning()
            {
                spawnframe++;
                if (spawnframe >= 20)
                {
                    spawning = false;
                }
            }

            /// <summary>
            /// nokillincrement is set while the partner half is still alive, so only the second
            /// half's death goes through unflagged. The whole enemy flags both the kill and its
            /// items off. At version 3 it skips base.Death entirely and sets levelendexplosiontimer
            /// to 240 instead.
            /// </summary>
            public override void Death()
            {
                if (other != null && !other.dead)
                {
                    nokillincrement = true;
                }
                if (isHead && isPants)
                {
                    nokillincrement = true;
                    donotspawnitems = true;
                }
                if (!isHead || !isPants || version < 3)
                {
                    base.Death();
                }
                if (version == 3 && isHead && isPants)
                {
                    levelendexplosiontimer = 240;
                }
            }

            /// <summary>
            /// A whole enemy whose hitdamage is below 65530 splits instead of falling. It builds a
            /// head half and a pants half at their offsets, links them through other, and copies
            /// its status, timers and animation phase into them before it is deleted. Halves, and a
            /// whole enemy with hitdamage of 65530 or more, take the falling path below.
            /// </summary>
            public override void DeSpawning()
            {
                if (isHead && isPants && hitdamage < 65530)
                {
                    // Setting nextversion before construction makes both halves read this version
                    // in their constructors.
                    nextversion = version;
                    Nabbel headhalf = new Nabbel(0, 1, position + new Vector2(0f, GetHeadOffset()), layer: false);
                    Nabbel pantshalf = new Nabbel(0, 2, position + new Vector2(0f, GetPantsOffset()), layer: false);
                    headhalf.willdropweapon = willdropweapon;
                    pantshalf.willdropweapon = willdropweapon;
                    headhalf.weapondrop = weapondrop;
                    pantshalf.weapondrop = weapondrop;
                    // Ammo and score are halved with integer division, so an odd value loses one:
                    // score 5 gives 2 to each half.
                    headhalf.ammodrop = ammodrop / 2;
                    pantshalf.ammodrop = ammodrop / 2;
                    headhalf.animframe = animframe;
                    pantshalf.animframe = animframe;
                    headhalf.phasenum = phasenum;
                    pantshalf.phasenum = phasenum;
                    headhalf.spawnframe = 19;
                    pantshalf.spawnframe = 19;
                    headhalf.other = pantshalf;
                    pantshalf.other = headhalf;
                    headhalf.hitby = hitby;
                    pantshalf.hitby = hitby;
                    headhalf.hittime = hittime;
                    pantshalf.hittime = hittime;
                    headhalf.flip = flip;
                    pantshalf.flip = flip;
                    headhalf.score = score / 2;
                    pantshalf.score = score / 2;
                    headhalf.type = type;
                    pantshalf.type = type;
                    // The head turns the opposite way from the pants, and the two halves are
                    // knocked apart vertically by ±5.
                    headhalf.direction = -direction;
                    pantshalf.direction = direction;
                    headhalf.isTarget = isTarget;
                    pantshalf.isTarget = isTarget;
                    headhalf.isBoss = isBoss;
                    pantshalf.isBoss = isBoss;
                    headhalf.stoptime = stoptime;
                    pantshalf.stoptime = stoptime;
                    headhalf.burntime = burntime;
                    pantshalf.burntime = burntime;
                    headhalf.burntype = burntype;
                    pantshalf.burntype = burntype;
                    headhalf.knockback.Y = -5f;
                    pantshalf.knockback.Y = 5f;
                    // At version 3 outside Mission mode, the split runs base.Death here for the
                    // whole enemy. Each half then gets its own health bar, hitpointmax of
                    // hitpointmax/1.8 and no drops: 100 becomes 55 each.
                    if (version == 3 && gamemode != GameMode.Mission)
                    {
                        smallerdeatheffect = true;
                        base.Death();
                        if (gamemode != GameMode.Mission)
                        {
                            headhalf.CreateHealthBar("Nabbel " + Font.Greek(3) + " Head", hasOmega: false, 1);
                            pantshalf.CreateHealthBar("Nabbel " + Font.Greek(3) + " Pants", hasOmega: false, 0);
                        }
                        headhalf.hitpointmax = (int)((float)hitpointmax / 1.8f);
                        pantshalf.hitpointmax = (int)((float)hitpointmax / 1.8f);
                        headhalf.hitpoints = headhalf.hitpointmax;
                        pantshalf.hitpoints = pantshalf.hitpointmax;
                        headhalf.willdropweapon = false;
                        pantshalf.willdropweapon = false;
                        headhalf.healthchance = 0;
                        pantshalf.healthchance = 0;
                        headhalf.ammochance = 0;
                        pantshalf.ammochance = 0;
                    }
                    spawning = false;
                    delete = true;
                    if (hitdamage > 65530)
                    {
                        headhalf.hitpoints = 0;
                        pantshalf.hitpoints = 0;
                        headhalf.Death();
                        pantshalf.Death();
                    }
                    return;
                }
                platformCollisionPoint = new Vector2[0];
                deathframe++;
                int falldir = 1;
                // Fall speed is (deathframe - 30)*0.1, so position.Y first shrinks, holds at
                // deathframe 30, and then grows ever faster. Deathframe 1 gives -2.9 and 50 gives
                // 2.0.
                float fallspeed = (float)(deathframe - 30) * (float)falldir * 0.1f;
                ParticleSp particleSp = new ParticleSp(ParticleSpType.Wind);
                particleSp.speed2.Y = fallspeed;
                particleSp.position = position + AngleToVector(RandAngle()) * 40f * RandUnit();
                particleSp.position2 = particleSp.position;
                particleSp.deletetime = 1;
                particleSp.customlasercolor = true;
                particleSp.colortarget = new Color(0, 255, 0);
                particleSp.deletespeed = 1f / 35f;
                particleSp.layer = 0;
                particleSp.laserwidth *= 0.2f;
                position.Y += fallspeed;
                // spawning is cleared once the body is 150 past playheight. When the level loops
                // vertically, it is cleared 30 past the bottom of the camera view instead.
                if ((!loopvertically && position.Y > (float)playheight + 150f) || (loopvertically && position.Y > cameray + (float)screenheight / camerazoom + 30f))
                {
                    spawning = false;
                }
            }

            /// <summary>
            /// Each phase has a moving half and a still half. The phase counter drives the bounce
            /// of the collision circles and fires shots on entering phase 5. Knockback is folded
            /// into speed only around the collision calls after base.Update.
            /// </summary>
            public override void Update()
            {
                if (!isHead)
                {
                    // Halves use a platform point 25 below the center instead of the whole body's
                    // 50.
                    platformCollisionPoint = new Vector2[1] { new Vector2(0f, 25f) };
                }
                // Unless the level loops vertically, a lone head is nudged 1 unit per update back
                // inside 30 units of the top and bottom of the play area.
                if (isHead && !isPants && !loopvertically && position.Y < 30f)
                {
                    position.Y += 1f;
                }
                if (isHead && !isPants && !loopvertically && position.Y > (float)(playheight - 30))
                {
                    position.Y -= 1f;
                }
                // During the first phaselength updates the enemy walks at 3 in its direction, and
                // any part with pants also gets Y speed 2. Phase 5, and the second half of every
                // phase, stand still.
                if (animframe < phaselength && phasenum != 5)
                {
                    speed.X = direction * 3;
                    if (isPants)
                    {
                        speed.Y = 2f;
                    }
                }
                else
                {
                    speed = Vector2.Zero;
                }
                animframe++;
                // After 30 updates the phase advances, wrapping through 7 phases. Entering phase 5
                // fires shots unless HixantSucking() is true. In every other case the maraca
                // plays, at pitch 0.7 for any enemy with pants and 1 for a lone head.
                if (animframe >= phaselength * 2)
                {
                    animframe = 0;
                    phasenum++;
                    phasenum %= animstart.Length;
                    if (phasenum == 5 && !HixantSucking())
                    {
                        if (!Randomized)
                        {
                            // Shot level is version capped at 2, while the shot itself still gets
                            // the full version.
                            int shotlevel = version;
                            if (shotlevel > 2)
                            {
                                shotlevel = 2;
                            }
                            // The whole enemy fires two shots diagonally outward, from 30 units
                            // either side and 50 along -Y. A lone head fires along +Y from 20
                            // units off its center, and lone pants fire along -Y from 20 units the
                            // other way.
                            if (isHead && isPants)
                            {
                                new NabbelShot(position + new Vector2(30f, -50f), new Vector2(1f, -1f) * 3f, version, shotlevel, this, sound: true);
                                new NabbelShot(position + new Vector2(-30f, -50f), new Vector2(-1f, -1f) * 3f, version, shotlevel, this, sound: false);
                            }
                            else if (isHead)
                            {
                                new NabbelShot(position + new Vector2(0f, 20f), new Vector2(0f, 1f) * 3f, version, shotlevel, this, sound: true);
                            }
                            else if (isPants)
                            {
                                new NabbelShot(position + new Vector2(0f, -20f), new Vector2(0f, -1f) * 3f, version, shotlevel, this, sound: true);
                            }
                        }
                        else
                        {
                            // The Randomized path uses PandemoniumShot at the same positions and
                            // angles, with level 5 in place of version 3.
                            int pandemoniumlevel = version;
                            if (version == 3)
                            {
                                pandemoniumlevel = 5;
                            }
                            if (isHead && isPants)
                            {
                                PandemoniumShot(0, pandemoniumlevel, position + new Vector2(30f, -50f), AngleTo(Vector2.Zero, new Vector2(1f, -1f)), sound: false);
                                PandemoniumShot(0, pandemoniumlevel, position + new Vector2(-30f, -50f), AngleTo(Vector2.Zero, new Vector2(-1f, -1f)), sound: true);
                            }
                            else if (isHead)
                            {
                                PandemoniumShot(0, pandemoniumlevel, position + new Vector2(0f, 20f), (float)Math.PI / 2f, sound: true);
                            }
                            else if (isPants)
                            {
                                PandemoniumShot(0, pandemoniumlevel, position + new Vector2(0f, -20f), -(float)Math.PI / 2f, sound: true);
                            }
                        }
                    }
                    else if (isPants)
                    {
                        Sound.Play("maraca", 0.7f, 0.7f, true, position);
                    }
                    else
                    {
                        Sound.Play("maraca", 0.7f, 1f, true, position);
                    }
                }
                int slotindex = 0;
                // Example: animframe 6 gives bounceease 0.4, or 0.6 in an odd phase. From
                // animframe 15 on, it stays at 1 before any reversal.
                float bounceease = Math.Min((float)animframe / (float)phaselength, 1f);
                // bounceease drives the 0..1 bounce of the collision offset. Odd phases and phase 6 play
                // it in reverse, and phase 5 holds it at 1.
                if (phasenum % 2 == 1 || phasenum == 6)
                {
                    bounceease = 1f - bounceease;
                }
                if (phasenum == 5)
                {
                    bounceease = 1f;
                }
                // slotindex walks the collision slots, so a lone half always uses slot 0.
                if (isHead)
                {
                    collisionradius[slotindex] = 40;
                    // The head circle's Y offset runs from 15 at ease 0 to 0 at ease 1, plus
                    // GetHeadOffset. The pants circle runs from 5 to -10, plus GetPantsOffset.
                    collisionoffset[slotindex] = new Vector2(0f, 15f + bounceease * -15f + GetHeadOffset());
                    CollisionRadiusPlayer(position + collisionoffset[slotindex], 15, 10f, this);
                    slotindex++;
                }
                if (isPants)
                {
                    collisionradius[slotindex] = 30;
                    collisionoffset[slotindex] = new Vector2(0f, 5f + bounceease * -15f + GetPantsOffset());
                    CollisionRadiusPlayer(position + collisionoffset[slotindex], 15, 10f, this);
                    slotindex++;
                }
                // A half makes one wind particle per update and the whole enemy makes two, plus
                // one more at version 2 exactly. The whole enemy's particle spans from the head
                // slot to the pants slot. A half's particle hangs from its slot with speed2 pushed
                // 7 along Y, positive for a head and negative for pants. The end point's X is then
                // matched to the start.
                for (int i = 0; i < ((isHead && isPants) ? 2 : 1) + ((version == 2) ? 1 : 0); i++)
                {
                    ParticleSp particleSp = new ParticleSp(ParticleSpType.Wind);
                    particleSp.speed = speed;
                    particleSp.speed2 = speed;
                    if (isHead && isPants)
                    {
                        particleSp.position = position + collisionoffset[0] + new Vector2(RandUnit() * 15f, 5f);
                        particleSp.position2 = position + collisionoffset[1] + new Vector2(0f, -5f);
                    }
                    else if (isHead)
                    {
                        particleSp.position = position + collisionoffset[0] + new Vector2(RandUnit() * 15f, 20f);
                        particleSp.position2 = position + collisionoffset[0] + new Vector2(0f, 20f);
                        particleSp.speed2.Y += 7f;
                    }
                    else
                    {
                        particleSp.position = position + collisionoffset[0] + new Vector2(RandUnit() * 15f, -10f);
                        particleSp.position2 = position + collisionoffset[0] + new Vector2(0f, -10f);
                        particleSp.speed2.Y -= 7f;
                    }
                    particleSp.position2.X = particleSp.position.X;
                    particleSp.deletetime = 1;
                    particleSp.customlasercolor = true;
                    // The color is a random hue when Randomized; otherwise blue from version 2,
                    // magenta at version 1 and green at version 0.
                    if (Randomized)
                    {
                        particleSp.colortarget = HSV(GetRandomHue());
                    }
                    else if (version >= 2)
                    {
                        particleSp.colortarget = new Color(0, 0, 255);
                    }
                    else if (version == 1)
                    {
                        particleSp.colortarget = new Color(255, 0, 255);
                    }
                    else
                    {
                        particleSp.colortarget = new Color(0, 255, 0);
                    }
                    particleSp.deletespeed = 0.2f;
                    particleSp.layer = 0;
                }
                base.Update();
                // Knockback moves the position and is added to speed only for StandardCollision
                // and InWallCheck, then removed, so it never stays in the stored speed.
                position += knockback;
                speed += knockback;
                collidedleft = false;
                collidedright = false;
                Rectangle bodybox;
                // Body boxes are relative to position and 40 wide. They are 90 tall for the whole
                // enemy, 50 for a head and 45 for pants.
                if (isHead && isPants)
                {
                    bodybox = new Rectangle(-20, -40, 40, 90);
                }
                else if (isHead)
                {
                    bodybox = new Rectangle(-20, -30, 40, 50);
                }
                else
                {
                    bodybox = new Rectangle(-20, -20, 40, 45);
                }
                StandardCollision(bodybox, 2);
                InWallCheck(bodybox);
                perbegHitbox = bodybox;
                // When both sides collided, every 15th frame destroys terrain in the box grown by
                // 20 on each side and 2 above and below. The whole-body box (-20, -40, 40, 90)
                // becomes (-40, -42, 80, 94).
                if (collidedleft && collidedright && frame % 15 == 0)
                {
                    bodybox.Inflate(20, 2);
                    DestroyTerrainBox(position, bodybox);
                }
                speed -= knockback;
            }
        }
    }
}
