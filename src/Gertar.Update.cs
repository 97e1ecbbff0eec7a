/*
 * Drives the per-frame life of a Gertar enemy: the death sequence, a revived "zombie" state and
 * the main update. Update first runs shared upkeep (status timers, fire and its spread, weather
 * particles), then follows one of two behaviours: the viney form stays put and emits whips or
 * shots on a timer, while the other form falls, plants, pops out, walks, and latches onto the
 * player or, when friendly, onto other enemies. DeSpawning, Zombie and Update share
 * explodepercent, exploding and explodespeeds: DeSpawning raises explodepercent by 0.04 per call,
 * while Update lowers it by 0.025 per frame and skips all other behaviour while it is above zero.
 * Zombie sets it to 1, so the next forty updates play that shrinking phase. Latching relies on
 * cannotattachtime and attachtime, which several branches count up or down and reset.
 */
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using Microsoft.Win32;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.Diagnostics.SymbolStore;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Media;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using Point2 = Microsoft.Xna.Framework.Point;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class Gertar : Enemy
        {
            /// <summary>
            /// Runs the death sequence, which ends by clearing spawning. Spores end at once, viney
            /// ones shrink spawnframe down to zero, and all others drift, explode once and then
            /// play out the explosion phase.
            /// </summary>
            public override void DeSpawning()
            {
                // Set on every call, so the dying enemy is drawn above others for the whole
                // sequence.
                drawOnTop = true;
                if (spore)
                {
                    spawning = false;
                }
                else if (isViney)
                {
                    // Update caps spawnframe at 20, so a fully grown viney one takes 20 calls here
                    // to shrink away.
                    spawnframe = spawnframe - 1;
                    if (spawnframe <= 0)
                    {
                        spawning = false;
                    }
                }
                else if (exploding)
                {
                    // Shots are advanced on every call, even after the explosion has reached full
                    // size. The sequence ends only when explodepercent has reached 1, which takes
                    // about 25 calls at 0.04 per call, and UpdateRandomShots also reports true.
                    bool shotsFinished = UpdateRandomShots();
                    explodepercent += 0.04f;
                    if (explodepercent >= 1f)
                    {
                        explodepercent = 1f;
                        if (shotsFinished)
                        {
                            spawning = false;
                        }
                    }
                }
                else
                {
                    // Pre-explosion phase: the body keeps its last speed until deathexplodedelay
                    // falls below zero. The explosion block then runs once, because it sets
                    // exploding and later calls take the branch above.
                    position += speed;
                    deathexplodedelay--;
                    if (deathexplodedelay < 0)
                    {
                        if (Randomized && !isViney && !isFriendly)
                        {
                            // Four shots 90 degrees apart, all rotated together by angleOffset *
                            // 22.5 degrees. Only the first shot receives true as its last
                            // argument.
                            float angleOffset = RandAngle();
                            for (int i = 0; i < 4; i++)
                            {
                                PandemoniumShot(0, 0f, position, MathHelper.ToRadians((float)(90 * i) + angleOffset * 22.5f), i == 0);
                            }
                        }
                        Sound.Play("squish", -1f);
                        CheckIfExplosionCreatesLavaPillar(position);
                        // Hostile ones deal an area hit to the player within radius 40. This is
                        // skipped when hitthisframe is set and always skipped for friendly ones.
                        if (!isFriendly && !hitthisframe)
                        {
                            CollisionRadiusPlayer(position, 40, 5f, this);
                        }
                        // The number of debris particles equals brickheight.
                        for (int k = 0; k < brickheight; k++)
                        {
                            new Particle(position, AngleToVector(RandAngle()) * RandUnit() * 5f, 2, 1.5f, 0f, Color.Green, Color.Brown, 0f, rand.Next(20, 40));
                        }
                        exploding = true;
                        // explodepercent is reset to zero so that the exploding branch grows it
                        // from nothing.
                        explodepercent = 0f;
                        explodespeeds = new List<Vector2>();
                        // Builds 20 spread vectors 18 degrees apart, each nudged by up to a tenth
                        // of a radian, with lengths from 30 to 110. For example, j = 5 gives a
                        // direction near 90 degrees.
                        for (int j = 0; j < 20; j++)
                        {
                            float radian = MathHelper.ToRadians((float)j * 360f / 20f);
                            radian += RandUnit() / 10f;
                            explodespeeds.Add(AngleToVector(radian) * ((float)rand.NextDouble() * 80f + 30f));
                        }
                    }
                }
            }

            /// <summary>
            /// Puts the enemy into the zombie state. explodepercent = 1 together with exploding
            /// makes Update spend 40 frames (1 / 0.025) shrinking the explosion with X speed held
            /// at zero. cannotattachtime = 120 blocks latching for the next 120 countdown frames.
            /// spawnframe = 19 sits one below the cap that Update grows it to. The body is lifted
            /// 20 pixels and given a single platform collision point 19 pixels below its centre.
            /// Update clears zombie and huechange again on friendly ones.
            /// </summary>
            public void Zombie()
            {
                zombie = true;
                explodepercent = 1f;
                huechange = true;
                isPlanted = false;
                exploding = true;
                attachtime = 0.99f;
                cannotattachtime = 120;
                spawnframe = 19;
                position.Y = position.Y - 20f;
                platformCollisionPoint = new Vector2[]
                {
                    new Vector2(0f,19f)
                };
                // Rebuilds the same 20-direction spread that DeSpawning makes, with fresh random
                // jitter and lengths.
                explodespeeds = new List<Vector2>();
                for (int i = 0; i < 20; i++)
                {
                    float radian = MathHelper.ToRadians((float)i * 360f / 20f);
                    radian += RandUnit() / 10f;
                    explodespeeds.Add(AngleToVector(radian) * ((float)rand.NextDouble() * 80f + 30f));
                }
            }

            /// <summary>
            /// Per-frame update. Shared upkeep runs first, and it can end the update early while an
            /// explosion is shrinking. Then either the viney behaviour or the
            /// planted/walking/attached behaviour runs, and non-viney ones finish with a fall-speed
            /// cap.
            /// </summary>
            public override void Update()
            {
                // Friendly ones cannot keep the zombie or hue-change flags, so the zombie whip
                // type is never chosen for them.
                if (isFriendly)
                {
                    zombie = false;
                    huechange = false;
                }
                // Stomp immunity follows the attached flag on every frame.
                if (attached)
                {
                    immunetostomp = true;
                }
                else
                {
                    immunetostomp = false;
                }
                // While an explosion is shrinking, it loses 0.025 per frame, X speed is pinned to
                // zero and only UpdateBase runs. All timers and behaviour below are frozen until
                // the value drops below zero, at which point exploding is cleared.
                if (explodepercent > 0f)
                {
                    explodepercent -= 0.025f;
                    if (explodepercent < 0f)
                    {
                        explodepercent = 0f;
                        exploding = false;
                    }
                    speed.X = 0f;
                    UpdateBase();
                    return;
                }
                // Wind pushes airborne spores along a direction that turns with frame / 20
                // radians, completing a circle about every 126 frames. The vertical part is halved
                // and the push is scaled to 0.2.
                if (spore && IsWeather(WeatherEffect.Wind))
                {
                    Vector2 windPush = AngleToVector(frame / 20f);
                    windPush.Y /= 2f;
                    speed += windPush * 0.2f;
                }
                if (invincibletime > 0)
                {
                    invincibletime--;
                }
                // spawnframe grows by one per frame up to 20. Both DeSpawning and the spore
                // planting step reset it lower.
                if (spawnframe < 20)
                {
                    spawnframe++;
                }
                // Outside randomized mode the weapon drop id is 11 for the viney form and 2
                // otherwise. The viney form also gets aurasize 2.5.
                if (isViney)
                {
                    if (willdropweapon && !Enemy.Randomized)
                    {
                        weapondrop = 11;
                    }
                    aurasize = 2.5f;
                }
                else if (willdropweapon && !Enemy.Randomized)
                {
                    weapondrop = 2;
                }
                // Flower particles appear every third frame while the enemy is unplanted or still
                // falling, but never while it is a spore. The sprite alternates between two
                // vertically stacked 128-pixel cells every 5 frames, and the viney form doubles
                // the particle size and speed.
                if (flowery && frame % 3 == 0 && (!isPlanted || notplantedyet) && !spore)
                {
                    Rectangle flowerRect = new Rectangle(468, 256, 128, 128);
                    if (frame % 10 < 5)
                    {
                        flowerRect.Y += 128;
                    }
                    float particleScale = 1f;
                    if (isViney)
                    {
                        particleScale = 2f;
                    }
                    new Particle(position, AngleToVector(RandAngle()) * particleScale, -1, 0.1f * particleScale, 0.3f * particleScale, HSV(RandUnit() / 10f - 0.1f, (float)rand.NextDouble() * 0.5f + 0.5f, 1f, 1f), Color.TransparentWhite, RandUnit() * 3f, 20, 5)
                    {
                        rect = flowerRect
                    }.rect.Inflate(-2, -2);
                }
                // During noplatformtime, platformAdjustYpos holds a single false entry. On the
                // frame the countdown reaches zero it becomes an empty array.
                if (noplatformtime > 0)
                {
                    noplatformtime--;
                    if (noplatformtime == 0)
                    {
                        platformAdjustYpos = new bool[0];
                    }
                    else
                    {
                        platformAdjustYpos = new bool[1];
                        platformAdjustYpos[0] = false;
                    }
                }
                // Catching fire with no burn time left grants 300 frames of burntime. Burntime is
                // not counted down in this method.
                if (onfire && burntime == 0)
                {
                    burntime += 300;
                }
                if (burntime > 0)
                {
                    // When burntime exists but onfire was not yet set, the ignition sound and
                    // critical particle play once. After that, onfire stays true, attachtime is
                    // zeroed and a planted one is forced out.
                    if (!onfire)
                    {
                        Sound.Play("enemyexplode", 0.8f, 1f, true, position);
                        new ParticleGuard(position, 1f, ParticleGuard.PType.Critical);
                    }
                    onfire = true;
                    attachtime = 0f;
                    if (isPlanted)
                    {
                        PopOut();
                    }
                }
                // Every 2 frames the random draw offset and angle are re-rolled. A burning one
                // also emits a fire particle, which goes on layer 0 in two of three cases.
                offsetframe--;
                if (offsetframe <= 0)
                {
                    offset = AngleToVector(RandAngle());
                    angle = RandUnit();
                    offsetframe = 2;
                    if (onfire)
                    {
                        ParticleSp fireParticle = new ParticleSp(ParticleSpType.Fire);
                        fireParticle.position = position + AngleToVector(RandAngle()) * RandUnit() * 10f;
                        fireParticle.speed = new Vector2(RandUnit() * 2f, -3f + RandUnit() * 3f);
                        fireParticle.scale = new Vector2(1f);
                        fireParticle.scaleadd = new Vector2(-1 / 60f * 1f, RandUnit() / 60f);
                        fireParticle.deletetime = rand.Next(5, 10);
                        if (rand.Next(0, 3) != 0)
                        {
                            fireParticle.layer = 0;
                        }
                        // Fire spreads to any other Gertar within 20 pixels (squared distance
                        // under 400) when neither one is spawning and the other is not already
                        // burning. The victim copies burntype and is popped out if planted.
                        foreach (Enemy enemy in enemies)
                        {
                            if (enemy is Gertar && this != enemy)
                            {
                                Gertar other = (Gertar)enemy;
                                if (DistanceSq(other.position, position) < 400f && !spawning && !other.spawning && !other.onfire)
                                {
                                    other.onfire = true;
                                    other.attachtime = 0f;
                                    other.burntype = burntype;
                                    if (other.isPlanted)
                                    {
                                        other.PopOut();
                                    }
                                }
                            }
                        }
                    }
                }
                // In sunny weather, an unplanted one spawns a ray particle every 12 frames, which
                // it keeps in sunparticles, and a sparkle every 3 frames.
                if (!isPlanted && IsWeather(WeatherEffect.Sunny))
                {
                    if (frame % 12 == 0)
                    {
                        float sunScale = 1f;
                        Particle sunParticle = new Particle(position, Vector2.Zero, -1, 1f * sunScale, 2f * sunScale, Color.White, new Color(1f, 1f, 0.5f, 0f), RandUnit() * 0.5f, 40, new Vector2(0.25f, 0f), new Vector2(0.25f, 0.7f), (float)(frame * 3), 3);
                        sunParticle.draw = true;
                        sunParticle.colorbias = 0.4f;
                        sunParticle.rect = new Rectangle(641, 513, 254, 62);
                        sunParticle.origin = new Vector2(2f, 30f);
                        sunparticles.Add(sunParticle);
                    }
                    if (frame % 3 == 0)
                    {
                        Rectangle sparkleRect = new Rectangle(468, 256, 128, 128);
                        new Particle(position + AngleToVector(RandAngle()) * 0f, AngleToVector(RandAngle()), -1, 0f, (float)rand.NextDouble() * 0.5f, HSV(RandUnit() / 10f, (float)rand.NextDouble() * 0.5f + 0.5f, 1f, 1f), Color.TransparentWhite, RandUnit() * 3f, 50, 5)
                        {
                            rect = sparkleRect
                        }.rect.Inflate(-2, -2);
                    }
                    // Walks the list backwards so that RemoveAt does not skip the next entry.
                    // Deleted rays are dropped and the rest are pinned to the current position.
                    // This runs only in this sunny unplanted state, so stored rays stop following
                    // if the weather changes or the enemy plants.
                    for (int i = sunparticles.Count() - 1; i >= 0; i--)
                    {
                        if (sunparticles[i].delete)
                        {
                            sunparticles.RemoveAt(i);
                        }
                        else
                        {
                            sunparticles[i].position = position;
                        }
                    }
                }
                // Viney behaviour: base update first, then a tenth of the knockback, collision
                // with a 20x20 box and 3% friction per frame.
                if (isViney)
                {
                    base.Update();
                    position += knockback * 0.1f;
                    StandardCollision(new Rectangle(-10, -10, 20, 20), 4);
                    speed *= 0.97f;
                    turningaround = false;
                    if (IsWeather(WeatherEffect.Sunny))
                    {
                        // The animation cycles through 8 cells, one cell per 3 frames, or per 1.5
                        // frames in sunny weather.
                        animframe = (float)((int)(frame / 1.5f % 8f));
                    }
                    else
                    {
                        animframe = (float)(frame / 3 % 8);
                    }
                    // Frames between attacks: 16 normally and 24 when randomized. In sunny weather
                    // these become 10 and 18.
                    int whipInterval = 16;
                    if (Randomized)
                    {
                        whipInterval = 24;
                    }
                    if (IsWeather(WeatherEffect.Sunny))
                    {
                        whipInterval = 10;
                        if (Randomized)
                        {
                            whipInterval = 18;
                        }
                    }
                    // Attacks start at frame 80, one per interval. whipIndex = frame / interval -
                    // 5, and the angle is -90 + (135 * whipIndex + 22.5) * direction degrees. With
                    // interval 16 and direction 1, frame 80 gives index 0 (-67.5 degrees) and
                    // frame 96 gives index 1 (67.5 degrees). Each attack steps 135 degrees, so the
                    // pattern repeats every 8 attacks. The index can be negative when the first
                    // multiple of the interval is past 80, for example 96 / 24 - 5 = -1.
                    if (frame >= 80 && frame % whipInterval == 0)
                    {
                        int whipIndex = frame / whipInterval - 5;
                        if (Randomized)
                        {
                            // Randomized mode fires a shot instead of a whip and ends the update.
                            PandemoniumShot(0, 0f, position, MathHelper.ToRadians(-90f + (135 * whipIndex + 22.5f) * (float)direction), true);
                            return;
                        }
                        // Whip type: 0 by default, 5 if flowery, and 7 if zombie. Zombie wins when
                        // both flags are set.
                        int whipType = 0;
                        if (flowery)
                        {
                            whipType = 5;
                        }
                        if (zombie)
                        {
                            whipType = 7;
                        }
                        if (IsWeather(WeatherEffect.Sunny))
                        {
                            // Sunny whips add up to 10 degrees of random angle and pass 10 instead
                            // of 5 as their fifth argument.
                            new Whip(this, AngleToVector(RandAngle()) * 10f + new Vector2(0f, -20f), MathHelper.ToRadians(-90f + (135 * whipIndex + 22.5f) * (float)direction + RandUnit() * 10f), whipType, 10, true);
                            return;
                        }
                        new Whip(this, AngleToVector(RandAngle()) * 10f + new Vector2(0f, -20f), MathHelper.ToRadians(-90f + (135 * whipIndex + 22.5f) * (float)direction), whipType, 5, true);
                        return;
                    }
                }
                else
                {
                    // Type 1 instances flagged inDatabase die on their own after frame 290.
                    if (enemytype == 1 && inDatabase && frame > 290)
                    {
                        Death();
                    }
                    if (isPlanted)
                    {
                        if (isFriendly)
                        {
                            HandleFriendlyEnemyPowerups(false);
                        }
                        // Falling-seed phase. Spores rise against 0.15 gravity, fall with only
                        // 0.05, are capped at 2 downward and lose 1% speed per frame. Other seeds
                        // use 0.15 gravity and 2% damping.
                        if (notplantedyet)
                        {
                            if (spore)
                            {
                                if (speed.Y < 0f)
                                {
                                    speed.Y += 0.15f;
                                }
                                else
                                {
                                    speed.Y += 0.05f;
                                }
                                if (speed.Y > 2f)
                                {
                                    speed.Y = 2f;
                                }
                                speed *= 0.99f;
                            }
                            else
                            {
                                speed.Y += 0.15f;
                                speed *= 0.98f;
                            }
                            // On touching terrain or a platform, a non-spore plants immediately. A
                            // spore reads the surface angle: when its Y component is near zero, X
                            // speed is set against the sign of its X component. A Y component
                            // below -0.1 sets a downward speed of 1, and one above 0.1 plants it.
                            if (TerrainCheckCamera(position) || platformcollided)
                            {
                                if (spore)
                                {
                                    bool wallHit;
                                    bool wallOther;
                                    Vector2 wallNormal = AngleToVector(GetWallAngleCircular(position, 10, out wallHit, out wallOther));
                                    if (Math.Abs(wallNormal.Y) < 0.2f)
                                    {
                                        speed.X = -(float)Math.Sign(wallNormal.X);
                                    }
                                    if (wallNormal.Y < -0.1f)
                                    {
                                        speed.Y = 1f;
                                    }
                                    if (wallNormal.Y > 0.1f)
                                    {
                                        // Planting turns the spore into a normal planted one.
                                        // spawnframe restarts from 0 so it grows back over 20
                                        // frames, and 16 puff particles are each updated once
                                        // immediately.
                                        spawnframe = 0;
                                        spore = false;
                                        notplantedyet = false;
                                        speed = Vector2.Zero;
                                        for (int i = 0; i < 16; i++)
                                        {
                                            new Particle(position + AngleToVector(RandAngle()) * RandUnit() * 10f + new Vector2(0f, -30f * (float)rand.NextDouble() + 10f), new Vector2(0f, (float)rand.NextDouble() * -2f), 2, 2f, 1f, Color.White, Color.TransparentWhite, 5f, rand.Next(10, 15)).Update();
                                        }
                                    }
                                }
                                else
                                {
                                    notplantedyet = false;
                                    speed = Vector2.Zero;
                                }
                            }
                        }
                        // Once planted, the body rises one pixel per frame while terrain sits just
                        // above it, which works it out of the ground.
                        if (!notplantedyet && TerrainCheckCamera(position + new Vector2(0f, -1f)))
                        {
                            position.Y--;
                        }
                        // The planted animation loops over 16 cells, at a full cell per frame in
                        // sun and half a cell otherwise.
                        if (IsWeather(WeatherEffect.Sunny))
                        {
                            animframe += 1f;
                        }
                        else
                        {
                            animframe += 0.5f;
                        }
                        if (animframe >= 16f)
                        {
                            animframe -= 16f;
                        }
                        if (cannotattachtime > 0)
                        {
                            cannotattachtime--;
                        }
                        // Hostile ones count popuptimer down only after landing and pop out when
                        // it reaches zero. The else-if chain below is checked only while no
                        // hostile countdown is running.
                        if (popuptimer > 0 && !isFriendly)
                        {
                            if (!notplantedyet)
                            {
                                popuptimer--;
                            }
                            if (popuptimer == 0)
                            {
                                PopOut();
                            }
                        }
                        else if (isFriendly && (cannotattachtime <= 0 && CollisionRadiusEnemy(position, 90, 0, 0, new int[0], false, 0f, Vector2.Zero) != 0 || hitthisframe))
                        {
                            if (collidedid != null)
                            {
                                int enemyDirection = Math.Sign(collidedid.position.X - position.X);
                                if (enemyDirection != 0)
                                {
                                    direction = enemyDirection;
                                    animationdirection = enemyDirection;
                                }
                                PopOut();
                                AimForEnemy();
                            }
                            else
                            {
                                PopOut();
                                int randomDirection = rand.Next(0, 2) * 2 - 1;
                                direction = randomDirection;
                                animationdirection = randomDirection;
                            }
                        }
                        else if (!isFriendly && DistanceSq(position, player.position) < 22500f && !notplantedyet)
                        {
                            int playerDirection = Math.Sign(player.position.X - position.X);
                            if (playerDirection != 0)
                            {
                                direction = playerDirection;
                                animationdirection = playerDirection;
                            }
                            PopOut();
                        }
                        else if (hitpoints < hitpointmax * 0.7f || HixantSucking())
                        {
                            PopOut();
                        }
                        // Friendly ones keep their own popuptimer countdown here, separately from
                        // the hostile one above, so it runs whichever way the chain above went.
                        if (popuptimer > 0 && isFriendly && isPlanted)
                        {
                            if (!notplantedyet)
                            {
                                popuptimer--;
                            }
                            if (popuptimer == 0)
                            {
                                PopOut();
                            }
                        }
                        base.Update();
                    }
                    else
                    {
                        // The walking animation loops over 12 cells. At each wrap, turningaround
                        // marks whether direction changed since the last wrap, so turns show only
                        // at cycle boundaries.
                        animframe += 1f;
                        if (animframe >= 12f)
                        {
                            turningaround = false;
                            animframe -= 12f;
                            if (direction != animationdirection)
                            {
                                turningaround = true;
                            }
                            animationdirection = direction;
                        }
                        // A friendly walker whose cannotattachtime has run below -300 expires.
                        // attachtime climbs by 1/60 per frame, and after about 60 frames it is
                        // removed, with nodeatheffect raised only around the Death call. While
                        // this branch runs, no movement, collision or base update happens.
                        if (isFriendly && cannotattachtime < -300)
                        {
                            attachtime += 1f / 60f;
                            if (attachtime >= 1f)
                            {
                                hitpoints = 0;
                                nodeatheffect = true;
                                Death();
                                dead = true;
                                spawning = true;
                                delete = true;
                                nodeatheffect = false;
                            }
                        }
                        else if (!attached)
                        {
                            // When free, attachtime decays by 1/90 per frame to a floor of 0, and
                            // gravity adds 0.2.
                            attachtime -= 0.011111111f;
                            if (attachtime < 0f)
                            {
                                attachtime = 0f;
                            }
                            speed.Y += 0.2f;
                            // Walk tuning: by default the cap is 3 with one step of direction / 30
                            // per frame. On fire, the cap is 6 with 8 steps. In sun, the cap is 8
                            // with 3 steps at triple strength, which adds 0.3 per frame.
                            float maxSpeed = 3f;
                            float acceleration = 1f;
                            int accelerationSteps = 1;
                            if (onfire)
                            {
                                maxSpeed = 6f;
                                accelerationSteps = 8;
                            }
                            else if (IsWeather(WeatherEffect.Sunny))
                            {
                                maxSpeed = 8f;
                                accelerationSteps = 3;
                                acceleration = 3f;
                            }
                            // When over the cap on the ground, each step pushes a further 0.1 in
                            // the facing direction.
                            for (int step = 0; step < accelerationSteps; step++)
                            {
                                speed.X += (float)direction / 30f * acceleration;
                                if (Math.Abs(speed.X) > maxSpeed && onground)
                                {
                                    speed.X += (float)direction * 0.1f;
                                }
                            }
                            // Moving faster than the cap in the facing direction flips the
                            // direction, so the walker accelerates back the other way.
                            if (Math.Abs(speed.X) > maxSpeed && Math.Sign(speed.X * (float)direction) > 0)
                            {
                                direction = -direction;
                            }
                            // The cooldown keeps counting below zero without limit. The friendly
                            // expiry check above relies on how far negative it has gone.
                            cannotattachtime--;
                            if (!isFriendly)
                            {
                                // A hostile one latches when touching the player within 16, the
                                // cooldown has expired, the player is alive and not invincible, it
                                // is not burning and HixantExists returns false. It stores its
                                // offset from the player.
                                if (cannotattachtime <= 0 && CollisionRadiusPlayer(position, 16, 0f, this) > 0 && player.invincibilityframes == 0 && player.alive && !onfire && !HixantExists())
                                {
                                    LatchOnEffect();
                                    attached = true;
                                    attachpoint = position - player.position;
                                    attachtime = 0f;
                                    attachshakeoffpercent = 0f;
                                    cannotattachtime = 0;
                                    drawOnTop = true;
                                }
                            }
                            else
                            {
                                if (isFriendly)
                                {
                                    // While a friendly one stands on the ground with an enemy
                                    // within 90, it faces that enemy and aims. Its cooldown is
                                    // also clamped to no lower than -240, so the -300 expiry
                                    // cannot happen while a target stays in range.
                                    if (onground && !attached && CollisionRadiusEnemy(position, 90, 0, 0, new int[0], false, 0f, Vector2.Zero) != 0 && collidedid != null)
                                    {
                                        int targetDirection = Math.Sign(collidedid.position.X - position.X);
                                        if (targetDirection != 0)
                                        {
                                            direction = targetDirection;
                                            animationdirection = targetDirection;
                                        }
                                        if (cannotattachtime < -240)
                                        {
                                            cannotattachtime = -240;
                                        }
                                        AimForEnemy();
                                    }
                                    HandleFriendlyEnemyPowerups(false);
                                    // A friendly one latches onto a touching non-bullet enemy only
                                    // while fewer than 4 Gertars have that enemy as attachedto.
                                    if (CollisionRadiusEnemy(position, 14, 0, -1, new int[0], false, 0f, Vector2.Zero) != 0 && collidedid != null && !collidedid.isBullet)
                                    {
                                        int latchedCount = 0;
                                        for (int j = 0; j < enemies.Count(); j++)
                                        {
                                            if (enemies[j] is Gertar && (enemies[j] as Gertar).attachedto == collidedid)
                                            {
                                                latchedCount++;
                                            }
                                        }
                                        if (latchedCount < 4)
                                        {
                                            LatchOnEffect();
                                            attached = true;
                                            attachedto = collidedid;
                                            attachedtohitbox = 0;
                                            // Picks the target hitbox whose edge (centre distance
                                            // minus radius) is nearest. The starting value of 1000
                                            // leaves hitbox 0 chosen if every edge is farther than
                                            // that. attachpoint is stored relative to the chosen
                                            // hitbox centre.
                                            float closestDistance = 1000f;
                                            for (int k = 0; k < collidedid.collisionradius.Count(); k++)
                                            {
                                                Vector2 hitboxCenter = collidedid.position + collidedid.collisionoffset[k];
                                                float hitboxDistance = Distance(position, hitboxCenter) - (float)collidedid.collisionradius[k];
                                                if (hitboxDistance < closestDistance)
                                                {
                                                    attachedtohitbox = k;
                                                    closestDistance = hitboxDistance;
                                                }
                                            }
                                            attachpoint = position - (collidedid.position + collidedid.collisionoffset[attachedtohitbox]);
                                            attachtime = 0f;
                                            attachshakeoffpercent = 0f;
                                            cannotattachtime = 0;
                                        }
                                    }
                                }
                            }
                            base.Update();
                            // While nocollisiontime counts down, terrain collision is skipped.
                            // Otherwise onground is cleared first, so only this frame's collision
                            // can set it.
                            if (nocollisiontime > 0)
                            {
                                nocollisiontime--;
                            }
                            else
                            {
                                onground = false;
                                StandardCollision(new Rectangle(-13, -19, 26, 38), 2);
                            }
                            if (knockback != Vector2.Zero)
                            {
                                // Knockback moves speed halfway toward the knockback, with each
                                // axis scaled by a random 0.5 to 1. The vertical speed then takes
                                // the knockback Y exactly, and the knockback is used up.
                                speed += (new Vector2(knockback.X * ((float)rand.NextDouble() * 0.5f + 0.5f), knockback.Y * ((float)rand.NextDouble() * 0.5f + 0.5f)) - speed) / 2f;
                                speed.Y = knockback.Y;
                                knockback = Vector2.Zero;
                            }
                        }
                        else
                        {
                            // Attached: speed is zeroed around the base update so base movement
                            // cannot shift the body, and the last speed is kept for the shake
                            // measure.
                            Vector2 previousSpeed = speed;
                            speed = Vector2.Zero;
                            base.Update();
                            if (!isFriendly)
                            {
                                // speed becomes this frame's follow displacement. The shake meter
                                // grows by the change from last frame's displacement, with X
                                // weighted 3 times and the total divided by 200. For example, a
                                // jump from (0,0) to (10,0) adds 30 / 200 = 0.15. The offset also
                                // drifts 1% per frame toward (0,-30).
                                Vector2 targetPosition = player.position + attachpoint;
                                speed = targetPosition - position;
                                attachshakeoffpercent += Distance(speed * new Vector2(3f, 1f), previousSpeed * new Vector2(3f, 1f)) / 200f;
                                attachpoint = Vector2.Lerp(attachpoint, new Vector2(0f, -30f), 0.01f);
                                position = player.position + attachpoint;
                            }
                            else if (attachedtohitbox < attachedto.collisionoffset.Count())
                            {
                                // A friendly latch pulls its offset 0.5 pixels per frame toward
                                // the hitbox centre and moves halfway to the latch point each
                                // frame.
                                attachpoint -= AngleToVector(AngleTo(Vector2.Zero, attachpoint)) * 0.5f;
                                Vector2 latchPosition = attachedto.position + attachedto.collisionoffset[attachedtohitbox] + attachpoint;
                                speed = (latchPosition - position) / 2f;
                                position += speed;
                                // attachtime gains 1/90 per frame. A damage tick fires whenever it
                                // crosses a multiple of 0.2, so there are five hits of 4 over
                                // about 90 frames, and comparing against the previous value makes
                                // each threshold fire once. Player powerups 7 and 8 add a
                                // 300-frame freeze or burn on every tick.
                                float previousAttachTime = attachtime;
                                attachtime += 0.011111111f;
                                int damageTicks = 5;
                                for (int l = 1; l <= damageTicks; l++)
                                {
                                    if (previousAttachTime < (float)l / (float)damageTicks && attachtime >= (float)l / (float)damageTicks)
                                    {
                                        attachedto.Damage(position, 4, -1, new int[]
                                        {
                                            25
                                        }, true, 1f, false, 0.5f, AngleToVector(RandAngle()), attachedtohitbox);
                                        if (player.Powerup(7))
                                        {
                                            attachedto.Freeze(300);
                                        }
                                        if (player.Powerup(8))
                                        {
                                            attachedto.Burn(300, new int[]
                                            {
                                                25
                                            });
                                        }
                                    }
                                }
                                // The latch ends in death once attachtime passes 1 or the target
                                // is dead. A stored hitbox index that is out of range also kills
                                // it.
                                if (attachtime > 1f || attachedto.dead)
                                {
                                    hitpoints = 0;
                                    Death();
                                }
                            }
                            else
                            {
                                hitpoints = 0;
                                Death();
                            }
                            // A full shake meter flings it off upward with a random spread. A
                            // hostile one is also flung off when the player becomes invincible or
                            // dies. The cooldown is then set to brickheight before it can latch
                            // again.
                            if (attachshakeoffpercent >= 1f || ((player.invincibilityframes > 0 || !player.alive) && !isFriendly))
                            {
                                speed = new Vector2(RandUnit() * 6f, -8f + RandUnit() * 3f);
                                cannotattachtime = brickheight;
                                attached = false;
                                drawOnTop = false;
                            }
                            else if (!isFriendly)
                            {
                                // A hostile latch damages the player each frame, with 0.3 in sun
                                // and 0.1 otherwise. It dies after its attachtime passes 1, which
                                // takes 40 frames in sun (0.025 per frame) and 90 frames
                                // otherwise.
                                if (IsWeather(WeatherEffect.Sunny))
                                {
                                    CollisionRadiusPlayer(position, 8, 0.3f, this);
                                    attachtime += 0.025f;
                                }
                                else
                                {
                                    CollisionRadiusPlayer(position, 8, 0.1f, this);
                                    attachtime += 0.011111111f;
                                }
                                if (attachtime > 1f)
                                {
                                    hitpoints = 0;
                                    Death();
                                }
                            }
                        }
                    }
                    // Speed is capped at 20 downward. Upward speed is not limited.
                    if (speed.Y > 20f)
                    {
                        speed.Y = 20f;
                    }
                    // Friendly ones are never left drawn on top after their update.
                    if (isFriendly)
                    {
                        drawOnTop = false;
                    }
                }
            }
        }
    }
}
