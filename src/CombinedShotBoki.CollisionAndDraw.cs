/*
 * Collision response, terrain carving, effect cleanup and drawing for a combined player shot whose
 * behaviour is picked by the flags in typesb and by per-type modifiers in typesmod, which runs
 * parallel to types. Collision first takes the main path (enemy hits, or terrain hits without
 * typesb[4]), which can split, bounce, reverse or end the shot and then explode; terrain hits with
 * typesb[4] instead spawn copies or dig through terrain. Collision sets colliding and
 * collidedlastframe, and NotCollision clears both after carving the plasma tail once, so
 * per-contact work runs once per stretch of contact. Delete releases the laser or lightning effect
 * and Draw adds a pulsing glow.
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
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class CombinedShotBoki : PlayerShot
        {
            public override void Collision(bool isenemy)
            {
                // Set before any early return, so even an ignored hit counts as contact.
                colliding = true;
                // Terrain hits on a shot already marked for deletion are dropped.
                if (!isenemy && delete)
                {
                    return;
                }
                // Enemy hits always take this path; terrain hits only when typesb[4] is off,
                // otherwise the else-if branches below handle them.
                if (!typesb[4] || isenemy)
                {
                    relativespeed = 0;

                    // Splits into 18 small shots 20 degrees apart, a full circle turned by a
                    // random offset, each at a speed between 8.0 and 11.9, placed two frames of
                    // travel behind the impact.
                    if (typesb[3])
                    {
                        Scoring.IncreaseExplosions(1);
                        float offsetangle = MathHelper.ToRadians(rand.Next(0, 360));
                        for (int i = 0; i < 18; i++)
                        {
                            PlayerShot newshot = new SplitSmallB();
                            newshot.position = position - speed * 2;
                            newshot.angle = MathHelper.ToRadians(i * 20) + offsetangle;
                            float speedbase = rand.Next(80, 120) / 10f;
                            newshot.speed = new Vector2((float)(Math.Cos(newshot.angle) * speedbase), (float)(Math.Sin(newshot.angle) * speedbase));
                        }
                        new Particle(position, Vector2.Zero, 3, 0f, 8f, new Color(75, 0, 150), Color.Black, (float)rand.Next(-20, 21) / 10f, brickheight);
                    }

                    // Terrain bounce while bounces remain; enemy hits never bounce here.
                    if (typesb[8] && numbounces != 0 && !isenemy)
                    {
                        relativespeed = 0;

                        if (typesb[9])
                        {
                            // Inside this branch typesb[8] is already true, so only shots without
                            // typesb[0] replace their laser here.
                            if (typesb[0] == false || !typesb[8])
                            {
                                // The old beam fades and a new one starts at the bounce point, so
                                // the drawn beam bends at each bounce instead of stretching across
                                // it.
                                lasereffect.fade = true;
                                if (typesb[5])
                                {
                                    lasereffect = new ParticleSp(ParticleSpType.PlasmaWind);
                                    lasereffect.wrap = false;
                                    lasereffect.noflash = false;
                                }
                                else
                                {
                                    lasereffect = new ParticleSp(ParticleSpType.Laser);
                                }
                                lasereffect.position = position;
                                lasereffect.position2 = position;
                                if (typesb[8])
                                {
                                    lasereffect.lasercolor = 1;
                                }
                                else if (typesb[2])
                                {
                                    lasereffect.lasercolor = 2;
                                }
                                else if (typesb[4])
                                {
                                    lasereffect.lasercolor = 3;
                                }

                                // Takes the modifier of the last entry in types equal to 9, or 0
                                // if there is none.
                                int modd = 0;
                                for (int i = 0; i < types.Length; i++)
                                {
                                    if (types[i] == 9)
                                    {
                                        modd = typesmod[i];
                                    }
                                }
                                if (modd == 1 && !typesb[0])
                                {
                                    lasereffect.laserwidth /= 2;
                                }
                            }
                            Bounce(1, true);
                        }
                        else if (typesb[5] && typesb[0])
                        {
                            position2 = position;
                            wavesize = 0;
                            waveoffset = 0;
                            // Steps back one unit along the heading per iteration, at most as many
                            // steps as the speed's length, while TerrainCheckCamera holds at the
                            // position; with speed length 12 that is up to 12 steps before the
                            // bounce.
                            for (int i = 0; i < Distance(Vector2.Zero, speed) && TerrainCheckCamera(position); i++)
                            {
                                position -= AngleToVector(angle);
                            }
                            Bounce(1, false);
                        }
                        else
                        {
                            Bounce(1, true);
                        }
                        // Counts down once per terrain bounce, whichever bounce style ran.
                        numbounces--;

                    }
                    else if (!typesb[9] || !isenemy)
                    {
                        // A terrain hit with typesb[8] and bounces left already took the branch
                        // above, so this reversal only happens on enemy hits.
                        if (typesb[0] && typesb[8] && numbounces > 0)
                        {
                            speed = -speed;
                            numbounces--;
                        }
                        else
                        {
                            // Shots with typesb[9] skip this on enemy hits and keep flying.
                            base.Collision(false);
                        }
                    }

                    if (explosionradius > 0)
                    {
                        Color explosioncolor = Color.Red;
                        // modd here is the modifier of type 2 and picks the explosion style below.
                        int modd = 0;
                        for (int i = 0; i < types.Length; i++)
                        {
                            if (types[i] == 2)
                            {
                                modd = typesmod[i];
                            }
                        }
                        // First matching rule wins, so the earlier combinations take priority.
                        if (typesb[1] && typesb[2] && typesb[8])//boki, popa and alice
                        {
                            explosioncolor = color;
                        }
                        else if (typesb[5] && typesb[6] && typesb[9])//all element missiles
                        {
                            explosioncolor = HSV((float)position.Y / screenheight, 1, 1, 1);
                        }
                        else if (typesb[0] && typesb[1])//dream and popa
                        {
                            explosioncolor = HSV((float)rand.NextDouble(), 1, 1, 1);
                        }
                        else if (typesb[4])//box and stan
                        {
                            explosioncolor = Color.Blue;
                        }
                        else if (originalshottypes.Contains(3))//chameleon
                        {
                            explosioncolor = new Color(255, 0, 255);
                        }
                        else if (typesb[8])//stan and alice
                        {
                            explosioncolor = new Color(0, 128, 255);
                        }
                        else if (typesb[9])//stan and cord
                        {
                            explosioncolor = Color.Pink;
                        }
                        else if (typesb[1])//boki and popa
                        {
                            explosioncolor = new Color(255, 100, 100);
                        }
                        else if (typesb[6])//all elemental
                        {
                            explosioncolor = Color.Lerp(Color.Green, Color.Yellow, (float)rand.NextDouble());
                        }

                        // Also sets explosionradius to 120, which then sizes the sun explosion,
                        // terrain destruction and area damage further down.
                        if (typesb[2] && typesb[0] && typesb[9])
                        {
                            FreezeForFrames(3);
                            explosionradius = 120;
                            RocketExplode(ExplosionSize(position, explosionradius), explosionradius, new Color(1f, 0, 0), new Color(1f, 1f, 0, 1), Color.White, false, false);
                            new ParticleFireExplosion(position, Vector2.Zero, 30, 10 * ExplosionSizeMult(position), 20 * ExplosionSizeMult(position), new Color(1f, 0f, 0, 0.2f), new Color(1f, 1f, 1, 0.2f), Color.Black, new Color(1f, 0f, 0, 0f), new Color(1f, 1f, 1, 0f), Color.Black, false);
                            Sound.Play("explode2", 1, -1, true, position);
                            Sound.Play("explode2", 1, 1, true, position);
                            for (int i = 0; i < 3; i++)
                            {
                                new Particle(position, Vector2.Zero, 0, 5 * ExplosionSizeMult(position), 6 * ExplosionSizeMult(position), GetDistortionColor(AngleTo(Vector2.Zero, speed)), new Color(), i * 0.5f, 40, 7).smoothcolor = true;
                            }
                        }
                        else if (modd == 2)
                        {
                            RocketExplode(ExplosionSize(position, explosionradius), ExplosionSize(position, explosionradius / 2), new Color(0f, 1, 0), new Color(1f, 0, 1), Color.White, true, true);
                            new ParticleIthirandh(position, 3, ExplosionSize(position, explosionradius) * 0.15f, explosionradius / 10, false, 30, new Color(0f, 1f, 0), true, SpriteBlendMode.Additive);
                            new ParticleIthirandh(position, 3, ExplosionSize(position, explosionradius) * 0.15f, explosionradius / 10, false, 30, new Color(0f, 1f, 0), true, SpriteBlendMode.AlphaBlend);
                        }
                        else if (modd == 1)
                        {
                            RocketExplode(ExplosionSize(position, explosionradius), ExplosionSize(position, explosionradius / 2), new Color(0f, 1, 0), new Color(1f, 0, 0), Color.White, true, true);
                            for (int i = 0; i < 4; i++)
                            {
                                ParticleSp fireparticle = new ParticleSp(ParticleSpType.Fire);
                                fireparticle.graphics.Y += 192;
                                fireparticle.position = position;
                                // Four flames at 0, 45, 90 and 135 degrees.
                                fireparticle.angle = (float)i * MathHelper.PiOver4;
                                // rand.Next(10, 11) always returns 10.
                                fireparticle.deletetime = rand.Next(10, 11);
                                fireparticle.scale = Vector2.One * ExplosionSizeMult(position) * explosionradius / 15;
                                // X shrinks and Y grows by the same amount relative to the
                                // lifetime; if applied once per frame over 10 frames, X reaches
                                // zero while Y doubles.
                                fireparticle.scaleadd.X = -fireparticle.scale.X / fireparticle.deletetime;
                                fireparticle.scaleadd.Y = fireparticle.scale.Y / fireparticle.deletetime;
                            }
                        }
                        else if (color != Color.White)
                        {
                            RocketExplode(ExplosionSize(position, explosionradius), ExplosionSize(position, explosionradius / 4), color);
                        }
                        else if (originalshottypes.Contains(0) && originalshottypes.Contains(6))
                        {
                            // Hue between 0 and 0.19.
                            RocketExplode(ExplosionSize(position, explosionradius), ExplosionSize(position, explosionradius / 4), HSV((float)rand.Next(0, 20) / 100, 1f, 1f, 1f));
                        }
                        else
                        {
                            // explosioncolor chosen above is used only in this last fallback.
                            RocketExplode(ExplosionSize(position, explosionradius), ExplosionSize(position, explosionradius / 4), explosioncolor, true, !originalshottypes.Contains(6));
                        }

                        SunExplosion(position, explosionradius);

                        if (typesb[2] && typesb[9])//cord and alice
                        {
                            for (int i = 0; i < 20; i++)
                            {
                                CavitationBeam.Bubble(position, AngleToVector(RandAngle()) * RandUnit() * 2, 1f, true);
                            }
                        }
                        relativespeed = 0;

                        DestroyTerrainCircle(position, ExplosionSize(position, explosionradius), explosionradius / 4, 5);

                        if (lightningbased)
                        {
                            collisioninfo.Add("electric:1");
                        }
                        if (plasmabased)
                        {
                            collisioninfo.Add("plasma:1");
                        }

                        // Half damage, using integer division if damage is an integer, with shot
                        // id -1 and the shot's own knockback direction.
                        CollisionRadiusEnemy(position, ExplosionSize(position, explosionradius), damage / 2, -1, originalshottypes, false, knockback, knockbackdirection);

                        if (modd == 1)//alice null explosion
                        {
                            // A second, drifting burst of flames for the same modifier, each
                            // fading at a rate between 1/29 and 1/20 per tick with its scale
                            // shrinking alongside.
                            for (int i = 0; i < 4; i++)
                            {
                                ParticleSp fpart = new ParticleSp(ParticleSpType.Fire);
                                fpart.graphics.Y += 192;
                                fpart.position = position;
                                fpart.angle = RandAngle();
                                fpart.speed = AngleToVector(RandAngle()) * 4 * RandUnit();
                                fpart.deletetime = 1;
                                fpart.deletespeed = 1f / rand.Next(20, 30);
                                fpart.scale = Vector2.One * explosionradius * 0.05f * ExplosionSizeMult(position);
                                fpart.scaleadd = -fpart.scale * fpart.deletespeed / 2;
                            }
                        }
                    }
                }
                else if (typesb[8])
                {
                    relativespeed = 0;
                    if (!collidedlastframe && timesincelastspawn < 0)
                    {
                        timesincelastspawn = 10;
                        if (!typesb[5])
                        {
                            // Array.CopyTo throws if types or typesmod holds more than four
                            // entries.
                            int[] addtypes = new int[4];
                            int[] addmods = new int[4];
                            types.CopyTo(addtypes, 0);
                            typesmod.CopyTo(addmods, 0);
                            // Removes type 4 from the copy's types.
                            for (int i = addtypes.Length - 1; i >= 0; i--)
                            {
                                if (addtypes[i] == 4)
                                {
                                    addtypes[i] = -1;
                                }
                            }

                            // The copy shares this shot's id and starts already bounced off the
                            // terrain.
                            CombinedShotBoki s = new CombinedShotBoki(addtypes, addmods, originalshottypes, position, angle, true);
                            s.speed = speed;
                            s.shotid = shotid;
                            s.Bounce(1, true);
                            s.underwater = IsUnderWater(position);
                            collidedlastframe = true;
                        }
                        else if (wavesize == 0 && numbounces == -1)
                        {
                            // Type list for three wave copies; each copy's modifier is looked up
                            // from the entry in types with the same value.
                            int[] types1 = new int[] { 4, 5, 8, -1 };
                            int[] mods1 = new int[4];
                            for (int i1 = 0; i1 < types1.Length; i1++)
                            {
                                // Reads types[0..3], so types needs at least four entries.
                                for (int i = 0; i < 4; i++)
                                {
                                    if (types1[i1] == types[i])
                                    {
                                        mods1[i1] = typesmod[i];
                                    }
                                }
                            }
                            CombinedShotBoki s = new CombinedShotBoki(types1,mods1, originalshottypes, position, angle, true);
                            s.speed = speed;
                            s.Bounce(1, true);
                            s.numbounces = 0;
                            s.wavesize = 1;
                            s.waveoffset = 0;
                            // The second and third copies reuse the first copy's post-bounce
                            // velocity without bouncing themselves.
                            Vector2 speedbase = s.speed;
                            s.underwater = IsUnderWater(position);
                            s = new CombinedShotBoki(types1,mods1, originalshottypes, position, angle, true);
                            s.speed = speedbase;
                            s.numbounces = 0;
                            // Copies get wavesize 1, -1 and the default, all with no bounces left.
                            s.wavesize = -1;
                            s.waveoffset = 0;
                            s.underwater = IsUnderWater(position);
                            s = new CombinedShotBoki(types1,mods1, originalshottypes, position, angle, true);
                            s.speed = speedbase;
                            s.numbounces = 0;
                            s.underwater = IsUnderWater(position);
                            collidedlastframe = true;
                        }
                    }
                }
                else if (typesb[9] && !typesb[5] && !typesb[8])
                {
                    relativespeed = 0;
                    if (typesb[2])
                    {
                        // Blasts every 8th frame, or every 2nd frame while TerrainCheckSpecific is
                        // at most 1.
                        if (timer % 8 == 0 || (timer % 2 == 0 && TerrainCheckSpecific(position) <= 1))
                        {
                            DestroyTerrainCircle(position, rand.Next(20, 40), 10, 2);
                            RocketExplode(100, 10, Color.Blue, true, false);
                            CollisionRadiusEnemy(position, 40, damage / 2, shotid, originalshottypes, true, knockback, knockbackdirection);
                        }
                        // Carves a small circle of radius 5 to 9, 30 to 69 units to a random side
                        // of the path (rand.Next(0, 2) * 2 - 1 gives -1 or +1), shifted one frame
                        // ahead.
                        DestroyTerrainCircleBasic(position + AngleToVector(AngleTo(Vector2.Zero, speed) + (float)Math.PI / 2) * rand.Next(30, 70) * (rand.Next(0, 2) * 2 - 1) + speed, rand.Next(5, 10));
                    }
                    else if (!originalshottypes.Contains(7))
                    {
                        if (TerrainCheckSpecific(position) == 1)
                        {
                            DestroyTerrainPlasma();
                        }
                    }
                    // Lets NotCollision carve the tail once contact ends.
                    collidedlastframe = true;
                }
            }

            /// <summary>
            /// Removes 4x4 boxes at steps of 3 units back along speed / speedmagnitude; with
            /// speedmagnitude 12, i takes 0, 3, 6 and 9, and at 0 or below nothing is removed.
            /// </summary>
            public void DestroyTerrainPlasma()
            {
                for (int i = 0; i < speedmagnitude; i += 3)
                {
                    DestroyTerrainBox(position - speed / speedmagnitude * i, -2, -2, 2, 2);
                }
            }

            public override void Delete()
            {
                if (typesb[5] && !typesb[9] && !typesb[4])
                {
                    lightningeffect.fade = true;
                }
                if (typesb[9])//plasma
                {
                    // && binds tighter than ||, so this is (typesb[4] && typesb[5]) || typesb[0].
                    if(typesb[4] && typesb[5] || typesb[0])//box wave and dream
                        lasereffect.delete = true;
                    if (typesb[6] && typesb[1])//popa electric
                    {
                        // Gives the laser a 30-frame lifetime instead of fading.
                        lasereffect.deletetime = 30;
                    }
                    else
                        lasereffect.fade = true;
                }
            }

            public override void NotCollision()
            {
                // Runs on the first frame after terrain contact ends, for typesb[9] shots without
                // typesb[8], skipping shots with both typesb[2] and typesb[4].
                if (collidedlastframe && typesb[9] && !typesb[8])
                {
                    if (!typesb[2] || !typesb[4])
                    {
                        DestroyTerrainPlasma();
                    }
                }
                // Clearing both flags re-arms the once-per-contact spawning and carving in
                // Collision.
                colliding = false;
                collidedlastframe = false;
            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D shotgraphics, Matrix cameraMatrix, Effect effect3d)
            {
                if(typesb[8])
                {
                    int waveshotmod = 0;
                    for (int i = 0; i < types.Length; i++)
                    {
                        if (types[i] == 8)
                        {
                            waveshotmod = typesmod[i];
                        }
                    }

                    // && binds tighter than ||: drawn for wave modifier 1, for typesb[5], or for
                    // typesb[2] together with typesb[6].
                    if (waveshotmod == 1 || typesb[5] || typesb[2] && typesb[6])
                    {

                        // Opens its own additive batch with the camera matrix, so the caller must
                        // not have this spriteBatch begun.
                        spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameraMatrix);
                        // Pulses between 19 and 31, then shrinks to 75% on half of each 6-frame
                        // cycle and scales by radius over 10 with a floor of 7; radius 10, sine 0
                        // and timer % 6 below 3 give 18.75.
                        float length = 25 + (float)Math.Sin(timer / 5f) * 6;
                        if (timer % 6 < 3)
                        {
                            length *= 0.75f;
                        }
                        length *= Math.Max(radius, 7) / 10f;
                        // j of -1 and 1 draw copies shifted by one play width, outside Mission
                        // mode only, when the glow overlaps the right or left edge.
                        for (int j = -1; j <= 1; j++)
                        {
                            if (gamemode != GameMode.Mission || j == 0)
                            {
                                if (!(j == -1 && position.X + length < playwidth))
                                {
                                    if (!(j == 1 && position.X - length > 0))
                                    {
                                        float timercolor = (float)(Math.Sin(timer / 2f) * 0.5 + 0.5);
                                        // The 126-pixel sprite scaled by length / 64 is about
                                        // twice length wide; alpha ramps to 0.3 over the first 10
                                        // timer ticks while red and blue pulse together.
                                        spriteBatch.Draw(shotgraphics, position + new Vector2(j * playwidth, 0), new Rectangle(385, 1, 126, 126), new Color(timercolor, 1, timercolor, 0.3f * Math.Min(timer / 10f, 1)), 0, Vector2.One * 63, Vector2.One * length / 64, SpriteEffects.None, 0);
                                    }
                                }
                            }

                        }
                        spriteBatch.End();
                    }
                }
            }
        }
    }
}
