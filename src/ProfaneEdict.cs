/*
 * Drives a shot that charges for 70 frames and then flies out as a blast whose speed fades. It is
 * fired either by the Boki player, when e is null, or on behalf of an enemy e. While charging it
 * stays pinned to its parent shot, the player or the enemy, and its scale grows; on the first
 * release frame it plays its burst effects and takes 3 hit points from Boki. During release it
 * moves along angle, spawns fire and lightning particles, and tests hits, sending full hits to
 * CollisionEnemy. Draw only renders the p and p2 particle lists, which Update advances every
 * frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main
    {
        public partial class ProfaneEdict : PlayerShot
        {
            public override void Update()
            {
                // Charge phase, for time 0 to 69; from time 70 on the release branch below runs
                // until percent reaches 1.
                if (time < 70)
                {
                    if (parentshot != null)
                    {
                        position = parentshot.position;
                    }
                    if (time % 5 == 0)
                    {
                        // Pitch rises with time: -1 at time 0, 0 at time 35, and about 0.86 at
                        // time 65, the last multiple of 5 below 70.
                        Sound.Play("explode", 0.7f, -1 + (float)time/70 * 2, true, position);
                    }
                    if (e == null && player as Boki != null)
                    {
                        player.SetPlayerAnim(45);
                        player.resetanimtimer = 10;
                    }
                    // Eases scale along a quarter sine from 0 toward 2: about 1.41 at time 35 and
                    // about 2.0 at time 69; scale2 copies it, and the final value also sizes the
                    // hit radii in the release phase.
                    scale = Vector2.One * (float)Math.Sin((float)time / 70 * (float)Math.PI/2) * 2;
                    scale2 = scale;
                    // A player-owned shot keeps Boki invincible and centered on it, and sets the
                    // cooldown back to 20 on every charge frame, so it stays there for the whole
                    // charge.
                    if (e == null)
                    {
                        if (player as Boki != null)
                        {
                            player.invincibilityframes = 3;
                            position = player.positioncenter();
                        }
                        SetCooldown(20);
                    }
                    else if (!(e as Orzinav != null))
                    {
                        // An enemy-owned shot follows the enemy plus enemyoffset; for an Orzinav
                        // it keeps its current position.
                        position = e.position + enemyoffset;
                    }
                }
                else if (percent < 1)
                {
                    // Runs on the first release frame only, because percent is raised by .0125
                    // after this check.
                    if (percent == 0)
                    {
                        ShakeScreen(20, 10);
                        new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(255, 0, 0, 70), Color.TransparentBlack, 0, 10, 4).FullScreenParticle();
                        // f steps down from 1 by 0.1, changing the blue component and the argument
                        // 20 + 30 * f (50 at f = 1) from one particle to the next.
                        for (float f = 1; f > 0; f -= .1f)
                        {
                            new Particle(position, Vector2.Zero, 11, 2, 20, new Color(1, 0, f), Color.TransparentBlack, 0, (int)(20 + 30 * f), 4);
                        }
                        new Particle(position, Vector2.Zero, 1, 2, 20, GetDistortionColor(angle + (float)Math.PI, 1), Color.Black, 1, 40, 7);
                        Sound.Play("demonblast", 1f, 0, true, position);
                        Sound.Play("demonslash", 1f, -1, true, position);
                        Sound.Play("lightning", 1f, -1, true, position);
                        if(player as Boki != null && e == null)
                        {
                            // Boki pays 3 hit points but never drops below 1: 4 hp becomes 1 and
                            // grants 300 invincibility frames, 5 hp becomes 2 with no extra
                            // invincibility, and at 1 hp nothing is taken and no hit sound plays.
                            int damage = 3;
                            if (player.hitpoints > 1)
                            {
                                player.hitpoints -= damage;
                                if (player.hitpoints <= 1)
                                {
                                    player.hitpoints = 1;
                                    player.invincibilityframes = 300;
                                }
                                Sound.Play("hit", .3f, 0, true, player.positioncenter());
                            }
                        }
                        FreezeForFrames(3);
                    }
                    // boostpercent reaches 1 when percent reaches 0.5, so the recoil below covers
                    // the first half of the release.
                    float boostpercent = percent * 2;
                    if (e == null && boostpercent < 1 && player as Boki != null)
                    {
                        player.noinputframes = 4;
                        if (player.invincibilityframes < 15)
                        {
                            player.invincibilityframes = 15;
                        }
                        player.SetPlayerAnim(0);
                        player.SetPlayerAnim(27);
                        player.xspeed = 0;
                        player.yspeed = -.2f;
                        // Pushes the player back against angle, scaled by 1 - boostpercent, so the
                        // push is strongest at release and fades to nothing at the halfway point;
                        // input stays blocked and invincibility stays at 15 or more meanwhile.
                        player.position += AngleToVector(angle) * -1 * (1 - boostpercent);
                    }
                    // frompercent keeps the value from before the increment, so crossing 0.5 is
                    // seen on one frame only.
                    float frompercent = percent;
                    // At .0125 per frame, percent needs about 80 frames to go from 0 to 1.
                    percent += .0125f;
                    if(e == null && frompercent < .5f && percent >= .5f && player as Boki != null)
                    {
                        player.yspeed = 0;
                        player.forcefulljump = true;
                        player.SetPlayerAnim(17);
                    }
                    // Speed fades linearly: 10 times AngleToVector(angle) at percent 0, 5 times at
                    // 0.5 and near 0 at the end; Loop then wraps the moved position.
                    speed = AngleToVector(angle) * (1 - percent) * 10;
                    position += speed;
                    position = Loop(position);
                    float angle2 = RandAngle();
                    // A fire particle on a ring of radius scale * 64, moving along the tangent
                    // (angle2 + pi/2) plus half the shot's speed, tinted with the color set on the
                    // previous frame.
                    ParticleSp p = new ParticleSp(ParticleSpType.Fire);
                    p.position = position + AngleToVector(angle2) * scale * 64;
                    p.speed = AngleToVector(angle2 + (float)Math.PI / 2) * 5 + speed / 2;
                    p.deletetime = 20;
                    p.scale = new Vector2(1);
                    p.scaleadd = new Vector2(-.05f, .1f);
                    p.graphics.Y += 40;
                    p.angle = angle2;
                    p.color = color;
                    p.wrap = true;
                    if (e == null)
                    {
                        // This p2 is the local lightning particle, its two ends spread at random
                        // angles by up to 42 horizontally and 70 vertically, times RandUnit.
                        ParticleSp p2 = new ParticleSp(ParticleSpType.Lightning);
                        p2.position = position + AngleToVector(RandAngle()) * new Vector2(42, 70) * RandUnit();
                        p2.position2 = position + AngleToVector(RandAngle()) * new Vector2(42, 70) * RandUnit();
                        p2.deletetime = 10;
                        p2.colortarget = new Color(0, 1, time%2);
                        // The hit test for a player-owned shot uses radius 60 * scale.X, about 120
                        // once scale is near 2; only a HitFull result calls CollisionEnemy.
                        if (CollisionRadiusEnemy(position, (int)(60 * scale.X), damage, shotid, originalshottypes, piercedefense, knockback, speed, 1, true, e, (e != null ? typeof(Ulsev) : null)) == DamageRet.HitFull)
                        {
                            CollisionEnemy();
                        }
                    }
                    if (e != null)
                    {
                        // When e is an Ulsev with an exgal, the enemy hit test is given exgal in
                        // place of e; both branches run their test only when hurtenemies is set.
                        if(e as Ulsev != null && (e as Ulsev).exgal != null)
                        {
                            if (hurtenemies && CollisionRadiusEnemy(position, (int)(60 * scale.X), damage, shotid, originalshottypes, piercedefense, knockback, speed, 1, true, (e as Ulsev).exgal, (e != null ? typeof(Ulsev) : null)) == DamageRet.HitFull)
                            {
                                CollisionEnemy();
                            }
                        }
                        else
                        {
                            if (hurtenemies && CollisionRadiusEnemy(position, (int)(60 * scale.X), damage, shotid, originalshottypes, piercedefense, knockback, speed, 1, true, e, (e != null ? typeof(Ulsev) : null)) == DamageRet.HitFull)
                            {
                                CollisionEnemy();
                            }
                        }
                        // Adds "shadow:1" to collisioninfo before the player test, which uses
                        // radius 40 * scale.X; a result of 2 calls CollisionEnemy.
                        collisioninfo.Add("shadow:1");
                        if (CollisionRadiusPlayer(position, (int)(40 * scale.X), 20, false, 2, e) == 2)
                        {
                            CollisionEnemy();
                        }
                    }
                }
                else
                {
                    // Once percent has reached 1 the shot marks itself for deletion; the code
                    // below still runs on this frame.
                    delete = true;
                }
                // Runs in every phase: a lightning arc across the ring of radius scale * 64,
                // carried along with the shot's speed.
                ParticleSp p3 = new ParticleSp(ParticleSpType.Lightning);
                p3.position = position + AngleToVector(RandAngle()) * scale * 64;
                p3.position2 = position + AngleToVector(RandAngle()) * scale * 64;
                p3.deletetime = 20;
                p3.speed = speed;
                p3.speed2 = speed;
                p3.colortarget = new Color(0, 1, .5f);
                // Picks new random red and blue values every frame; the fire particle reads this
                // value on the next frame.
                color = new Color((float)rand.NextDouble(), 0, (float)rand.NextDouble());
                // Runs every 6 frames; the second particle only appears once the release has
                // begun.
                if (time % 6 == 0)
                {
                    new Particle(position, speed, 11, scale.X * 3, 0, new Color(color, 0), Color.Black, 0, 50, 4);
                    if (percent > 0)
                    {
                        new Particle(position, speed * .8f, 11, 2, 10, new Color(1, 0, (float)rand.NextDouble()), Color.TransparentBlack, 0, 40, 4);
                    }
                }
                // time is raised after all checks, so the charge branch sees time values 0 through
                // 69.
                time++;
                // Walks the p and p2 lists from the end so RemoveAt does not skip the next
                // element; after its own update each particle is shifted horizontally by
                // cameramove / 3.
                for (int n = p.Count - 1; n >= 0; n--)
                {
                    Particle p4 = p[n];
                    p4.Update();
                    p4.position.X += cameramove / 3;
                    if (p4.delete)
                    {
                        p.RemoveAt(n);
                        continue;
                    }
                }
                for (int n = p2.Count - 1; n >= 0; n--)
                {
                    Particle p4 = p2[n];
                    p4.Update();
                    p4.position.X += cameramove / 3;
                    if (p4.delete)
                    {
                        p2.RemoveAt(n);
                        continue;
                    }
                }
            }

            /// <summary>
            /// On an enemy hit: screen shake, lightning and explosion sounds in pairs at opposite
            /// pitches, a big explosion, black and red full-screen overlays and a 4-frame freeze;
            /// Collision(false) does nothing.
            /// </summary>
            public override void Collision(bool isenemy)
            {
                if (isenemy)
                {
                    ShakeScreen(50, 30);
                    Sound.Play("lightning", 1f, 0, true, position);
                    Sound.Play("lightning", 1f, 1, true, position);
                    Sound.Play("explode2", .7f, -1, true, position);
                    Sound.Play("explode2", .7f, 1, true, position);
                    BigExplosion(position, 10, .5f, .3f, Color.White);
                    new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(0, 0, 0, 70), Color.TransparentBlack, 0, 10, 4);
                    new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(255, 0, 0, 70), Color.TransparentBlack, 0, 10, 3);
                    FreezeForFrames(4);
                }
            }
            /// <summary>
            /// Renders only the p and p2 particle lists, in one deferred alpha-blended batch using
            /// the camera matrix.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D shotgraphics, Matrix cameramatrix, Effect effect3d)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                DrawParticles(spriteBatch, p, true);
                DrawParticles(spriteBatch, p2, true);
                spriteBatch.End();
            }
        }
    }
}
