/*
 * Updates and draws a bouncing projectile whose element picks its behavior. Element 0 uses fire
 * particles, turns toward the nearest player, explodes through Splode on each bounce and dies
 * after 4 bounces. Element 1 uses water particles, falls under gravity, speeds up off walls and
 * dies after 8 bounces, and its super form bursts into snowballs. Update probes the terrain with a
 * ring of samples and reflects the speed off the wall angle. It then smooths speed into
 * displayspeed, which sets the trail direction and the drawn rotation. DrawSpecial draws the
 * sprite through the shared effect, and Draw adds a target marker while its weapon drop is still
 * wanted.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace kitty
{
    public partial class Main
    {
        public partial class YolomachoShot : Enemy
        {
            public override void Update()
            {
                // Surplus hit points above the maximum drain by 1 every second frame.
                if (frame % 2 == 0 && hitpoints > hitpointmax)
                {
                    hitpoints--;
                }

                Vector2 wallBounceNormal = Vector2.Zero;
                int checksolid = 0;
                // Samples 16 points around a circle of radius 10 * size * bouncedelay and adds up
                // the offsets that land in terrain. The sum points toward the solid side. If the
                // samples hit evenly all around, the sum is near zero, and that case kills the
                // shot below.
                for (int i = 0; i < 16; i++)
                {
                    if (TerrainCheckCamera(position + AngleToVector(i * MathHelper.Pi * 2 / 16) * 10 * size * bouncedelay) == true)
                    {
                        checksolid++;
                        wallBounceNormal += AngleToVector(i * MathHelper.Pi * 2 / 16) * 10 * size * bouncedelay;
                    }
                }

                size += (sizetarget - size) * sizechange;

                // The particle's start point is 24 * size behind the shot, opposite its smoothed
                // direction.
                Vector2 trailspeed = displayspeed;

                trailspeed.Normalize();

                trailspeed *= -24 * size;

                ParticleSp particle;

                if (element == 0)
                {
                    particle = new Main.ParticleSp(Main.ParticleSpType.Fire);
                }
                else
                {
                    particle = new Main.ParticleSp(Main.ParticleSpType.Water);
                }

                // Adding 0 or π randomly flips the trail particle end for end along the direction
                // of travel.
                particle.angle = AngleTo(Vector2.Zero, displayspeed) + rand.Next(0, 2) * MathHelper.Pi;
                particle.position = position + trailspeed;
                particle.scale = new Vector2(0.5f, 1f);
                particle.scaleadd = new Vector2(0.05f, -0.05f);
                particle.deletetime = 20;
                particle.speed = AngleToVector(RandAngle()) * RandUnit() * 0.5f * size;

                // On the first frame only: optional sounds and shake, plus 12 larger particles
                // spread around the direction of travel.
                if (frame == 0)
                {
                    if (sound)
                    {
                        Sound.Play("explode2", 1, 1, true, position);
                        if (element == 0)
                        {
                            Sound.Play("flame", 0.8f, 1, true, position);
                        }
                        else
                        {
                            Sound.Play("shing", 0.8f, 1, true, position);
                        }

                        ShakeScreen(10, 10);
                    }

                    for (int i = 0; i < 12; i++)
                    {
                        if (element == 0)
                        {
                            particle = new Main.ParticleSp(Main.ParticleSpType.Fire);
                        }
                        else
                        {
                            particle = new Main.ParticleSp(Main.ParticleSpType.Water);
                        }

                        float shotangle = AngleTo(Vector2.Zero, displayspeed) + RandUnit();

                        particle.angle = shotangle + rand.Next(0, 2) * MathHelper.Pi;
                        particle.position = position + trailspeed;
                        particle.scale = new Vector2(1, 1);
                        particle.deletetime = rand.Next(20, 40);
                        // Scale and scaleadd get the same random 2x to 4x factor, so the growth of
                        // x and the shrink of y stay at 1/deletetime of the starting size.
                        particle.scaleadd = new Vector2(1f / particle.deletetime, -1f / particle.deletetime);

                        float scalemultiply = 2f + (float)rand.NextDouble() * 2f;

                        particle.scaleadd *= scalemultiply;
                        particle.scale *= scalemultiply;

                        // Next(20, 40) / 10 gives speeds from 2.0 to 3.9.
                        particle.speed = AngleToVector(shotangle) * (float)rand.Next(20, 40) / 10f;
                    }
                }

                // Each hit on a shot that will drop a weapon winds its age back to at most 180 and
                // its bounce count to at most 1, which keeps it alive longer.
                if (damagecolor > 0 && frame > 180 && willdropweapon == true)
                {
                    frame = 180;
                }

                if (damagecolor > 0 && numbounces > 1 && willdropweapon == true)
                {
                    numbounces = 1;
                }

                // Expires after 1200 frames without spawning items or a weapon.
                if (frame > 20 * 60)
                {
                    hitpoints = 0;
                    donotspawnitems = true;
                    willdropweapon = false;
                    Death();
                }

                // Eases the probe radius back toward full size, covering a tenth of the gap each
                // frame: 0, 0.1, 0.19, 0.271, and so on after a bounce.
                bouncedelay += (1 - bouncedelay) / 10;

                targetsizeoverride = size * 1.5f;

                // A negative bounce count is held until the shot is first clear of terrain. Until
                // then, touching terrain counts as a bounce only once frame reaches 40.
                if (checksolid == 0 && numbounces < 0)
                {
                    numbounces = 0;
                }

                if (checksolid > 0 && (numbounces >= 0 || frame >= 40))
                {
                    Sound.Play("yolomowalk", 1, 0.2f, true, position);

                    numbounces++;

                    bouncedelay = 0;

                    // Fire shots die on their 4th bounce and water shots on their 8th.
                    if (DistanceSq(Vector2.Zero, wallBounceNormal) < 1 || numbounces >= 8 || (element == 0 && numbounces >= 4))
                    {
                        hitpoints = 0;
                        donotspawnitems = true;
                        willdropweapon = false;
                        Death();
                    }
                    else if (element == 0)
                    {
                        Splode();
                    }
                    else
                    {
                        if (super == true)
                        {
                            // Sixteen snowballs share four new shot ids in turn (i % 4), so each
                            // id goes to four of them.
                            int numsnowgrains = 4;
                            int[] newShotids = new int[numsnowgrains];

                            for (int i = 0; i < numsnowgrains; i++)
                            {
                                newShotids[i] = NewShotID();
                            }

                            for (int i = 0; i < 16; i++)
                            {
                                // The ring of speeds is each direction times 3 plus RandUnit, with
                                // an extra 3 upward.
                                Snowball clone = new Snowball(0, position, AngleToVector(i * MathHelper.Pi * 2 / 16) * (3 + RandUnit()) + new Vector2(0, -3), owner);

                                clone.shotid = newShotids[i % numsnowgrains];
                            }

                            //Particle effect if snowballs
                            for (int i = 0; i < 10; i++)
                            {
                                new Particle(position, AngleToVector(RandAngle()) * RandUnit() * 5, 2, 5, 3, Color.White, new Color(0, (float)rand.NextDouble(), 1, 0), RandUnit() * 3, rand.Next(10, 30));
                            }

                            Sound.Play("shot2", 1, 1f, true, position);
                            Sound.Play("shing", 1, 1f, true, position);
                        }
                    }

                    // Probes the wall angle at the mean offset of the solid samples.
                    float checkAngle = GetWallAngle(position + wallBounceNormal / checksolid, 15);
                    float yolomoangle = AngleTo(Vector2.Zero, speed);

                    // Simplifies to 2 * checkAngle - angle + π: the direction mirrored across the
                    // wall angle and then turned half a circle, with a jitter of up to 0.1 added
                    // below. For a wall angle of 0 and a heading of π/4, this gives 3π/4.
                    yolomoangle = (float)(0.5 * (-2 * yolomoangle + checkAngle * 4 + Math.PI) + MathHelper.PiOver2);
                    yolomoangle += RandUnit() * 0.1f;

                    float yolomohowfast = Distance(Vector2.Zero, speed);

                    if (element == 0)
                    {
                        // Fire shots keep only 20% of their speed after a bounce, and the maxspeed
                        // easing below builds it back up. Water shots gain 40% and are kept within
                        // 0.5 radians of the wall's opposite direction.
                        speed = AngleToVector(yolomoangle) * yolomohowfast * 0.2f;
                    }
                    else
                    {
                        yolomoangle = MathHelper.Clamp(yolomoangle, checkAngle + MathHelper.Pi - 0.5f, checkAngle + MathHelper.Pi + 0.5f);

                        speed = AngleToVector(yolomoangle) * yolomohowfast * 1.4f;
                    }
                }

                // Homing turns speed toward the nearest player by at most 0.01 radians per frame,
                // and the speed's length stays the same.
                if (element == 0 && player.alive == true)
                {
                    Vector2 turntoplayer = GetNearestPlayer(position) - position;
                    turntoplayer.Normalize();
                    turntoplayer *= maxspeed;

                    float movement = MathHelper.WrapAngle(AngleTo(Vector2.Zero, turntoplayer) - AngleTo(Vector2.Zero, speed));

                    float maxTurn = 0.01f;

                    movement = MathHelper.Clamp(movement, -maxTurn, maxTurn);

                    speed = RotateVectorAroundPoint(speed, Vector2.Zero, movement);
                }

                // Above maxspeed, or every fifth frame for fire, speed moves 5% of the way toward
                // the same heading at exactly maxspeed.
                if (DistanceSq(Vector2.Zero, speed) > maxspeed * maxspeed || (element == 0 && frame % 5 == 0))
                {
                    Vector2 speedmove = AngleToVector(AngleTo(Vector2.Zero, speed)) * maxspeed;

                    speed += (speedmove - speed) * 0.05f;
                }

                if (element == 1)
                {
                    speed.Y += 0.1f;
                }

                if (knockback != Vector2.Zero)
                {
                    // Only half of any knockback is applied, and it is cleared so it acts once.
                    speed += knockback / 2;
                    knockback = Vector2.Zero;
                }
                
                // displayspeed trails speed by 10% per frame, which smooths the drawn rotation and
                // the trail direction.
                displayspeed += (speed - displayspeed) * 0.1f;

                base.Update();

                CollisionRadiusPlayer(position, (int)(20 * size), 5, owner);
                // The radius of collisionradius[0] grows with size at 30 units per unit of size.
                collisionradius[0] = (int)(30 * size);

                shotdelay--;

                // Super shots reset the delay every 84 frames. Only fire shots fire, launching a
                // Hadoken 32 * size ahead along the drawn direction at speed 5.
                if (shotdelay <= 0 && super == true)
                {
                    shotdelay = 84;

                    Vector2 hadokenspeed = displayspeed;
                    hadokenspeed.Normalize();

                    if (element == 0)
                    {
                        new Hadoken(position + hadokenspeed * 32 * size, hadokenspeed * 5, 1, true, owner);
                    }
                }
            }

            /// <summary>
            /// Plays the explosion sounds, runs the lava pillar check and spawns fire and spark
            /// particles. All of it scales from a radius of 60 * size.
            /// </summary>
            void Splode()
            {
                Sound.Play("explode", 1f, RandUnit() * 0.1f, true, position);
                Sound.Play("explode2", 0.7f, RandUnit() * 0.1f + 0.8f, true, position);

                CheckIfExplosionCreatesLavaPillar(position);

                float explosionradius = size * 60;

                // Runs for i = 2 and 4, giving two fireballs that last 25 and 15 frames.
                for (int i = 2; i < 5; i += 2)
                {
                    new ParticleFireExplosion(position, AngleToVector(RandAngle()) * explosionradius / 280, 35 - i * 5, i * explosionradius / (8 * 16), i * explosionradius / 65, Color.Red, Color.Yellow, Color.White, false);
                }

                for (int i = 0; i < 40; i++)
                {
                    Vector2 pspeed = AngleToVector(RandAngle()) * (float)rand.NextDouble() * 70 * (explosionradius / 95f);

                    new Particle(position + pspeed, pspeed / 5, 2, 10 * (explosionradius / 95f), 0, Color.Yellow, Color.Red, rand.Next(-10, 10), rand.Next(5, 30));
                }
            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                // The marker shows only while none of the player's three weapon slots already
                // holds this shot's weapon drop.
                if (willdropweapon == true && player.weapon[0] != weapondrop && player.weapon[1] != weapondrop && player.weapon[2] != weapondrop)
                {
                    DrawTarget(spriteBatch, this, position, false);
                }
            }

            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                // The super form feeds the effect an anim value that rises by 1 every 30 frames.
                if (super)
                {
                    fx.Parameters["anim"].SetValue(frame / 30f);
                }

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                fx.Begin();
                fx.CurrentTechnique.Passes[0].Begin();
                // Picks the source column from element: element 0 reads at x 256 and element 1 at
                // x 352, each 96 wide, rotated to the smoothed direction and scaled by size.
                DrawBasic(spriteBatch, shottexture, position, new Rectangle(256 + 96 * element, 960, 96, 64), AngleTo(Vector2.Zero, displayspeed), Vector2.One * size, GetDefaultColor());
                fx.CurrentTechnique.Passes[0].End();
                fx.End();
                spriteBatch.End();
            }
        }
    }
}
