/*
 * Defines four game objects nested in Main: a laser shot, a meteor shot, a portal particle and a
 * spawned enemy, each driven one frame at a time by its Update override. The laser runs on a frame
 * timer: a guide moves ahead first, then at guidetime a laser particle is created whose head
 * advances from the start point, and collision samples are taken along its trail. The meteor
 * accelerates, sheds fire particles and plays a distance-scaled flame sound. The portal eases its
 * size open or shut, redraws a three-vertex fan and emits edge particles. The Hypercube eases a
 * spawn value that drives its sound, size, collision radius and sprite layers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using ICSharpCode.SharpZipLib.Zip;
using System.Net.Mail;
using System.Net.Sockets;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Input;
namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class KrijylLaser : EnemyShot
        {
            /// <summary>
            /// Advances one frame of the laser's phase timeline. The phases are chosen by comparing
            /// timer with guidetime and lasertime, so timer must be incremented exactly once per
            /// call, which happens at the end.
            /// </summary>
            public override void Update()
            {
                // Guide phase. Each frame the guide steps move * length / lasertime, but only
                // while timer is also below lasertime. For example, with length 600 and lasertime
                // 30, each step is 20 units along move.
                if (timer < guidetime)
                {
                    if (timer < lasertime)
                    {
                        laserguide.position += move * length / lasertime;
                    }
                    // Loop is applied after every step, so the guide keeps moving across a wrapped
                    // playfield instead of leaving it.
                    laserguide.position = Loop(laserguide.position);
                    laserguide.deletetime = lasertime;
                }
                // This branch runs once, on the first beam frame. Both laser ends start at the
                // shot's current position. From here, position tracks the head while position2
                // stays put as the tail.
                if (timer == guidetime)
                {
                    Sound.Play("laser4", 0.6f, RandUnit());
                    Sound.Play("laser5", 0.6f, RandUnit());
                    laser = new ParticleSp(ParticleSpType.Laser);
                    laser.position = position;
                    laser.position2 = position;
                    laser.laserwidth = 6;
                    laser.minlaserwidth = 0.5f;
                    laser.customlasercolor = true;
                    laser.particlepercent = 0;
                    if (version == 0)
                        laser.colortarget = new Color(0, 128, 255);
                    else
                        laser.colortarget = new Color(255, 0, 0);
                    // wrap is off, so the beam is drawn between its two stored points even when
                    // the head has looped across the field.
                    laser.wrap = false;
                }
                // Beam phase. The head moves at the same per-frame step as the guide did, and the
                // laser's head end is copied from it every frame.
                if (timer >= guidetime)
                {
                    position += move * length / lasertime;
                    position = Loop(position);
                    laser.position = position;
                    // deletetime is set to 5 again on every frame of this phase.
                    laser.deletetime = 5;

                    // Spark colour depends on ownership. Enemy beams cycle their hue with the
                    // timer (timer / 20 as the hue input), while reflected beams use a fixed
                    // green.
                    if (!isPlayerControlled)
                    {
                        new Particle(position, AngleToVector(RandAngle()) * RandUnit() * 3, 2, 7, 0, HSV(timer / 20f, 0.8f, 1), Color.Black, 0, 20);
                    }
                    else
                    {
                        new Particle(position, AngleToVector(RandAngle()) * RandUnit() * 3, 2, 7, 0, new Color(100, 255, 100), Color.Black, 0, 20);
                    }
                    // Every third frame, and only when the owner's version is 0, a distortion
                    // particle is added, coloured by the beam's travel angle.
                    if (timer % 3 == 0 && owner.version == 0)
                        new Particle(position, Vector2.Zero, 4, 0, 2, GetDistortionColor(AngleTo(Vector2.Zero, move), 0.8f), Color.Black, 0, brickheight, 7);
                    // Every fifth frame, a lightning particle is spanned from the head back to the
                    // laser's tail end. It is given a random drift and lasts 10 frames.
                    if (timer % 5 == 0)
                    {
                        ParticleSp p = new ParticleSp(ParticleSpType.Lightning);
                        p.position = position;
                        p.position2 = laser.position2;
                        p.customlasercolor = true;
                        if (owner.version == 0)
                            p.colortarget = new Color(255, 255, rand.Next(0, 255));
                        else
                            p.colortarget = new Color(rand.Next(0, 255), rand.Next(0, 255), 255);
                        p.speed2 = AngleToVector(RandAngle()) * RandUnit() * 2;
                        p.speed = p.speed2;
                        p.deletetime = 10;
                        p.wrap = false;
                        p.laserwidth = 3;
                    }
                    // The distance the head has covered since the beam phase began. For a step of
                    // 20 units and timer - guidetime = 10, traveled is 200.
                    float traveled = Distance(Vector2.Zero, move * length / lasertime) * (timer - guidetime);

                    // The shot is removed 10 frames after the head has run for lasertime frames
                    // past guidetime. Until then, collision is tested each frame.
                    if (timer > lasertime + guidetime + 10)
                        delete = true;
                    else if (isPlayerControlled == false)
                    {
                        if (player.projectileimmune == false)
                        {
                            // Samples player collision behind the head along -move in steps of 25,
                            // up to the shorter of the beam length and the distance traveled. A
                            // beam that has travelled 60 is tested at 0, 25 and 50. Each sample
                            // first adds an "electric:1" entry to collisioninfo.
                            for (float p = 0; p < Math.Min(length, traveled); p += 25)
                            {
                                collisioninfo.Add("electric:1");
                                CollisionRadiusPlayer(position - move * p, 8, 15, owner);
                            }
                        }
                    }
                    else
                    {
                        // A reflected beam tests enemies only near the far end of a full-length
                        // trail, at offsets length, length - 15, and so on down to length - 90.
                        // That gives seven samples of radius 30 each.
                        for (float p = length; p > length - 100; p -= 15)
                        {
                            CollisionRadiusEnemy(position - move * p, 30, reflectdamage, shotid, shottypes, false);
                        }
                    }
                }

                timer++;
            }
            public override void Delete()
            {
                base.Delete();
            }
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {

            }
            /// <summary>
            /// Restarts the timeline from zero, which replays the guide phase and then the
            /// once-only beam setup at guidetime. Meanwhile the current laser's tail is moved to
            /// the reflect point and recoloured green before the base reflect logic runs.
            /// </summary>
            public override void Reflect(int[] newshottype, Vector2 reflectpoint)
            {
                timer = 0;
                laser.position2 = position;
                laser.colortarget = new Color(0, 255, 0);
                base.Reflect(newshottype, reflectpoint);
            }
        }
        /// <summary>
        /// A meteor shot that moves under constant acceleration and trails fire. Only when
        /// hascollision is set does it hit targets, explode on a full hit and play its flame sound.
        /// Otherwise it is drawn as a dim, flickering decoy.
        /// </summary>
        public class KrijylMeteor : EnemyShot
        {
            int graphic;
            Texture2D meteortex;
            float angle;
            float rotation;
            public float size;
            int frame;
            bool hascollision;
            /// <summary>
            /// graphic selects one of two 256-pixel texture columns, since rand.Next(0, 2) yields 0
            /// or 1. The spin direction and rate come from RandUnit. All fields are set before Init
            /// is called.
            /// </summary>
            public KrijylMeteor(Texture2D tex, Vector2 spawnpos, Vector2 spawnspeed, Vector2 accel, bool hasCollision, Enemy Owner)
            {
                position = spawnpos;
                speed = spawnspeed;
                owner = Owner;
                meteortex = tex;
                hascollision = hasCollision;
                acceleration = accel;
                graphic = rand.Next(0, 2);
                angle = RandAngle();
                rotation = RandUnit();
                size = 1;
                reflectdamage = 10;
                Init();
            }
            /// <summary>
            /// Position is advanced before speed, so each frame's acceleration first affects
            /// movement on the following frame.
            /// </summary>
            public override void Update()
            {
                position += speed;
                speed += acceleration;
                ParticleSp p = new ParticleSp(ParticleSpType.Fire);
                // One fire particle per frame is placed 100 * size away from the centre in a
                // random direction, moving opposite to the meteor.
                p.position = position + AngleToVector(RandAngle()) * 100 * size;
                p.angle = AngleTo(Vector2.Zero, speed);
                p.speed = speed * -1;
                p.scale = new Vector2(2, 0.5f) * size;
                p.deletetime = rand.Next(20, 30);
                // Shrinks the particle's height to zero over its lifetime. For example, a height
                // of 0.5 over 25 frames changes by -0.02 per frame.
                p.scaleadd.Y = -p.scale.Y / p.deletetime;
                p.angle = AngleTo(Vector2.Zero, speed);
                if (hascollision == false)
                {
                    p.color = new Color(128, 128, 128);
                }
                // Every tenth frame, a colliding meteor adds a larger trail flame and may play the
                // flame sound.
                if (frame % 10 == 0)
                {
                    if (hascollision == true)
                    {
                        ParticleSp trailfire = new ParticleSp(ParticleSpType.Fire);
                        trailfire.position = position;
                        trailfire.angle = AngleTo(Vector2.Zero, speed);
                        trailfire.speed = size * speed * -1 + AngleToVector(RandAngle()) / 4;
                        trailfire.scale = new Vector2(5, 5) * size;
                        trailfire.deletetime = rand.Next(10, 20);
                        trailfire.angle = AngleTo(Vector2.Zero, speed);
                        trailfire.deletespeed /= size;
                        trailfire.layer = 0;
                        float dist = Distance(position, GetNearestPlayer(position));
                        // Volume falls off with distance to the nearest player: 1 up to 200 units,
                        // 0 from 700 onward. At 450 units it is 0.5.
                        float vol = 1 - MathHelper.Clamp((dist - 200) / 500, 0, 1);
                        // Adds an early-life boost of (brickheight - frame) / 60 / 2. This boost
                        // drops to zero once frame reaches brickheight, and the total is capped at
                        // 1.
                        vol += (float)Math.Max((brickheight - frame) / 60f, 0) / 2;

                        vol = (float)Math.Min(vol, 1);
                        if (vol > 0)
                        {
                            // The sound is placed at the meteor's X but the nearest player's Y, so
                            // panning follows horizontal offset only.
                            Sound.Play("flame", vol * 0.3f, (float)rand.NextDouble() - 1, true, new Vector2(position.X, GetNearestPlayer(position).Y));
                        }
                    }
                }

                angle += rotation / 10;
                if (hascollision == true)
                {
                    bool collided = false;
                    if (isPlayerControlled == false)
                    {
                        if (player.projectileimmune == false)
                        {
                            // The hit radius scales with size, 90 units at size 1. Only a result
                            // of 2 from the player check, or HitFull from the enemy check, counts
                            // as a collision.
                            int ret = CollisionRadiusPlayer(position, (int)(90 * size), 15, owner);
                            collided = ret == 2;
                        }
                    }
                    else
                    {
                        // When reflected, the meteor passes its travel direction to the enemy
                        // check, together with a 0.5 factor.
                        DamageRet ret = CollisionRadiusEnemy(position, (int)(90 * size), reflectdamage, shotid, shottypes, false, 0.5f, AngleToVector(AngleTo(Vector2.Zero, speed)));
                        collided = ret == DamageRet.HitFull;
                    }
                    if (collided)
                    {
                        // A collision triggers screen shake, a 5-frame freeze, a large explosion
                        // and two layered explosion sounds at pitches 1 and 0. The meteor itself
                        // is not flagged for deletion here.
                        ShakeScreen(10, 10);
                        FreezeForFrames(5);
                        Color minimapcolor = Color.Orange;
                        BigExplosion(position, 30, 0.3f, 0.3f, minimapcolor);
                        Sound.Play("explode2", 1, 1, true, position);
                        Sound.Play("explode2", 1, 0, true, position);
                    }
                }
                frame++;
                // The meteor is removed once it falls more than 128 below the play area. Above the
                // area it is removed only when it is not moving downward, so meteors that spawn
                // high and fall in are kept.
                if ((position.Y > playheight + 128) || (position.Y < -128 && speed.Y <= 0))
                {
                    delete = true;
                }
            }
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix)
            {
                // The sprite batch is begun before the effect pass and ended before it. With
                // deferred sorting, sprites are only submitted at End, so End must run while the
                // pass is still active.
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                enemyEffect.Begin();
                enemyEffect.CurrentTechnique.Passes[0].Begin();
                if (hascollision == true)
                {
                    Color colortarget;
                    if (isPlayerControlled)
                    {
                        colortarget = new Color(255, 0, 255, 0);
                    }
                    else
                    {
                        colortarget = new Color(255, 0, 0, 0);
                    }
                    // The base layer is taken from the texture's top row, with a 1-pixel inset on
                    // each side. Its tint pulses between white and the target colour following
                    // sin(frame / 10).
                    DrawBasicLooped(spriteBatch, meteortex, position, new Rectangle(graphic * 256 + 1, 1, 254, 254), angle, Vector2.One * size, Color.Lerp(Color.White, colortarget, (float)Math.Sin(frame / 10f) * 0.5f + 0.5f));
                    if (isPlayerControlled)
                    {
                        colortarget = (frame % 6 < 3 ? new Color(255, 0, 100, 0) : new Color(255, 0, 255, 0));
                    }
                    else
                    {
                        colortarget = (frame % 6 < 3 ? new Color(255, 100, 0, 0) : new Color(255, 0, 0, 0));
                    }
                    // The overlay is taken from the second row (starting at y 257) and alternates
                    // its colour every 3 frames.
                    DrawBasicLooped(spriteBatch, meteortex, position, new Rectangle(graphic * 256 + 1, 257, 254, 254), angle, Vector2.One * size, colortarget);
                }
                else
                {
                    Color color;
                    if (isPlayerControlled)
                    {
                        // A non-colliding meteor alternates every 4 frames between a dark
                        // translucent tint and a coloured one.
                        color = (frame % 8 < 4 ? new Color(0, 0, 0, 180) : new Color(180, 0, 128, 200));

                    }
                    else
                    {
                        color = (frame % 8 < 4 ? new Color(0, 0, 0, 180) : new Color(180, 0, 0, 200));
                    }
                    DrawBasicLooped(spriteBatch, meteortex, position, new Rectangle(graphic * 256 + 1, 1, 254, 254), angle, Vector2.One * size, color);
                }

                spriteBatch.End();
                enemyEffect.CurrentTechnique.Passes[0].End();
                enemyEffect.End();
            }
            /// <summary>
            /// Unlike the laser, the meteor reflects by calling ReflectStraight with the new shot
            /// type.
            /// </summary>
            public override void Reflect(int[] newshottype, Vector2 reflectpoint)
            {
                ReflectStraight(newshottype);
            }
        }
        /// <summary>
        /// A triangular portal drawn as a three-vertex 3D fan. Its corners grow and shrink with
        /// openpercent and it emits type-specific particles. Optionally it closes itself after a
        /// countdown, releasing a waiting enemy.
        /// </summary>
        public class DimensionalPortal : Particle
        {
            public Particle3D particle;
            public Vector3 point1;
            public Vector3 point2;
            public Vector3 point3;
            public Vector2 scroll = Vector2.Zero;
            public int scrollframe;
            public float openpercent;
            public float rotation;
            public bool emitparticles;
            public bool open;
            public Enemy enemytospawn;
            public int autoclosetime;
            public PortalType type;
            public enum PortalType
            {
                Paradigm,
                Hell,
                Holy
            }
            /// <summary>
            /// openpercent starts at 0 and open at true, so the portal grows in from a point. The
            /// vertices are built before the object is added to the particle list.
            /// </summary>
            public DimensionalPortal(Vector2 Center, float Angle, float Spin, Vector2 Scale, Texture2D texture, Color color, bool backLayer, PortalType type)
            {
                position = Center;
                angle = Angle;
                rotationspeed = Spin;
                scale = Scale;
                openpercent = 0;
                open = true;
                emitparticles = true;
                rotation = (float)rand.NextDouble();
                particle = new Particle3D(texture, PrimitiveType.TriangleFan, SpriteBlendMode.AlphaBlend, 3, color, backLayer);
                SetVertices();
                particles.Add(this);
                this.type = type;
            }
            /// <summary>
            /// Places the three corners 120 degrees apart on a unit circle at the current rotation
            /// and scales X and Y by scale. Z is fixed at 1, and Update later uses it as each
            /// vertex's alpha.
            /// </summary>
            public void SetVertices()
            {
                point1 = new Vector3(AngleToVector(rotation), 1);
                point2 = new Vector3(AngleToVector(rotation + MathHelper.ToRadians(120)), 1);
                point3 = new Vector3(AngleToVector(rotation + MathHelper.ToRadians(240)), 1);
                point1 *= new Vector3(scale, 1);
                point2 *= new Vector3(scale, 1);
                point3 *= new Vector3(scale, 1);
            }
            /// <summary>
            /// Vertices are rebuilt only while the portal spins. openpercent then eases one
            /// twentieth of the way toward its target per frame, going 0, 0.05, 0.0975 and so on
            /// when opening.
            /// </summary>
            public override void Update()
            {
                if (rotationspeed != 0)
                {
                    rotation += rotationspeed;
                    SetVertices();
                }
                if (open)
                    openpercent += (1 - openpercent) / 20;
                else
                {
                    // Closing multiplies openpercent by 0.95 each frame. Starting from 1, it falls
                    // below 0.001 after about 135 frames. At that point both the portal and its 3D
                    // particle are flagged for deletion.
                    openpercent += (0 - openpercent) / 20;
                    if (openpercent < 0.001f)
                    {
                        delete = true;
                        particle.delete = true;
                    }
                }
                Vector2[] corners = new Vector2[3];
                corners[0] = new Vector2(point1.X, point1.Y) * openpercent;
                corners[1] = new Vector2(point2.X, point2.Y) * openpercent;
                corners[2] = new Vector2(point3.X, point3.Y) * openpercent;
                for (int i = 0; i < 3; i++)
                {
                    // Corners are rotated by the portal's angle plus 90 degrees about the centre.
                    // They stay relative offsets until the centre is added.
                    corners[i] = RotateVectorAroundPoint(corners[i], Vector2.Zero, angle + MathHelper.ToRadians(90));
                }
                Vector2 cameraposition = Vector2.Zero;
                cameraposition.X += camera;
                cameraposition.Y += -cameray;
                scrollframe++;
                // The fan's centre and vertex offsets are scaled by camerazoom. The texture
                // coordinates use world positions shifted by scroll * scrollframe, so the texture
                // slides by scroll each frame.
                particle.position = position * camerazoom;
                particle.SetVertex(0, new Vector3(corners[0] * camerazoom, 0), new Color(1f, 1f, 1f, point1.Z), (corners[0] + position) - scroll * scrollframe);
                particle.SetVertex(1, new Vector3(corners[1] * camerazoom, 0), new Color(1f, 1f, 1f, point2.Z), (corners[1] + position) - scroll * scrollframe);
                particle.SetVertex(2, new Vector3(corners[2] * camerazoom, 0), new Color(1f, 1f, 1f, point3.Z), (corners[2] + position) - scroll * scrollframe);
                // For each edge, a particle is spawned at the edge's midpoint, rotated along the
                // edge. Its width is distance / 550, so the glow stretches with the edge length.
                for (int i = 0; i < 3; i++)
                {
                    Vector2 firstcorner = corners[i];
                    Vector2 secondcorner = corners[(i + 1) % 3];
                    float angletoside = AngleTo(firstcorner, secondcorner);
                    float distance = Distance(firstcorner, secondcorner);
                    if (type == PortalType.Paradigm)
                        new Particle(position + firstcorner + AngleToVector(angletoside) * distance / 2, AngleToVector(RandAngle()) * RandUnit() * 1, 5, 10, 10, new Color(0, 255, 0), new Color(255, 0, 255), 0, 10, new Vector2(distance / 550f, 0.02f), new Vector2(distance / 550f, 0), angletoside, 3);
                    else if (type == PortalType.Hell)
                        new Particle(position + firstcorner + AngleToVector(angletoside) * distance / 2, AngleToVector(RandAngle()) * RandUnit() * 4, 5, 10, 10, new Color((float)rand.NextDouble(), 0, 0), new Color((float)rand.NextDouble(), 0, 0), 0, 3, new Vector2(distance / 550f, 0.01f), new Vector2(distance / 550f, 0), angletoside, 5);
                    else if (type == PortalType.Holy)
                        new Particle(position + firstcorner + AngleToVector(angletoside) * distance / 2, AngleToVector(RandAngle()) * RandUnit() * 4, 5, 10, 10, Color.White, new Color(1f, 1f, (float)rand.NextDouble()), 0, 3, new Vector2(distance / 550f, 0.01f), new Vector2(distance / 550f, 0), angletoside);
                }
                // Extra particles are emitted only while open, with emitparticles set and both
                // scale axes nonzero.
                if (open && emitparticles && scale.X != 0 && scale.Y != 0)
                {
                    if (type == PortalType.Paradigm)
                    {
                        // Picks a random point on a random edge, then pulls it a random fraction
                        // toward the centre, giving a point inside the triangle.
                        int randcorner = rand.Next(0, 3);
                        Vector2 emitposition = Vector2.Lerp(corners[randcorner], corners[(randcorner + 1) % 3], (float)rand.NextDouble());
                        emitposition = Vector2.Lerp(emitposition, Vector2.Zero, (float)rand.NextDouble());
                        new Particle(position + emitposition, AngleToVector(angle) * (float)rand.NextDouble() * 10, 5, 0.5f, 2, Color.White, Color.Green, 0, 30, new Vector2(0, 1), new Vector2(1, 0), angle);
                    }
                    else if (type == PortalType.Hell)
                    {
                        int randcorner = rand.Next(0, 3);
                        Vector2 emitposition = Vector2.Lerp(corners[randcorner], corners[(randcorner + 1) % 3], (float)rand.NextDouble());
                        emitposition = Vector2.Lerp(emitposition, Vector2.Zero, (float)rand.NextDouble());
                        // Hell particles start at the centre and move outward toward the chosen
                        // point at 1/30 of its offset per frame.
                        new Particle(position, emitposition / 30, 5, 2, 0, Color.Black, Color.Black, 0, 30, new Vector2(1, 0), new Vector2(1, .5f), AngleTo(Vector2.Zero, emitposition), 4);
                    }
                    else if (type == PortalType.Holy)
                    {
                        int randcorner = rand.Next(0, 3);
                        Vector2 emitposition = Vector2.Lerp(corners[randcorner], corners[(randcorner + 1) % 3], (float)rand.NextDouble());
                        emitposition = Vector2.Lerp(emitposition, Vector2.Zero, (float)rand.NextDouble());
                        new Particle(position + emitposition, AngleToVector(angle) * (float)rand.NextDouble() * 10, 5, 0.5f, 2, Color.White, Color.Yellow, 0, 30, new Vector2(0, 1), new Vector2(1, 0), angle);
                    }
                }
                // autoclosetime counts down only while positive, so 0 leaves the portal open. When
                // the countdown reaches 0, any waiting enemy has donothing cleared before the
                // portal closes.
                if (autoclosetime > 0)
                {
                    autoclosetime--;
                    if (autoclosetime == 0)
                    {
                        if (enemytospawn != null)
                        {
                            enemytospawn.donothing = false;
                        }
                        Close();
                    }
                }
            }
            /// <summary>
            /// Only clears the open flag. The shrink and deletion happen gradually in Update.
            /// </summary>
            public void Close()
            {
                open = false;
            }
        }
        /// <summary>
        /// An enemy that fades in around a looping sound, drifts toward the nearest player and
        /// damages on contact. After Death, it fades out before despawning ends.
        /// </summary>
        public class Hypercube : Enemy
        {
            Texture2D tex;
            float spawnpercent;
            float animation;
            Enemy krijyl;
            SoundEffectInstance sound;
            /// <summary>
            /// Sets its flags and runs Init, then fires a one-time burst with screen freeze, shake
            /// and sounds before adding itself to the enemy list.
            /// </summary>
            public Hypercube(Vector2 spawnposition, Texture2D tex, bool layer, Enemy krijyl)
            {
                position = spawnposition;
                shadowmetal = true;
                processoffscreen = true;
                nodeatheffect = true;
                this.tex = tex;
                this.krijyl = krijyl;
                Init();
                FreezeForFrames(10);
                ShakeScreen(30, 20);
                Sound.Play("harshlaser", 1, -1);
                Sound.Play("hixant2", 1, 1);
                Sound.Play("kumalolaser", 1, -1);
                int raycount = 20;
                int width = 3;
                // Emits 2 rings × 3 widths × 20 rays, 120 plasma particles in all. The base speed
                // is 10, then about 7.33 and 4.67 for j = 0, 1 and 2, multiplied by the ring
                // number. Each particle's second point leads its first by two ray steps, 36
                // degrees.
                for (int ringcount = 2, i = 1; i < ringcount + 1; i++)
                {
                    for (int j = 0; j < width; j++)
                    {
                        for (int k = 0; k < raycount; k++)
                        {
                            ParticleSp p = new ParticleSp(ParticleSpType.PlasmaWind);
                            p.deletespeed = i / 30f;
                            // Integer division, so outer-ring particles (i = 2) live about half as
                            // long.
                            p.deletetime = rand.Next(20, 40) / i;
                            p.position = position;
                            p.position2 = position;
                            float speed = 10f * (1 - (float)j / width * 0.8f);
                            p.speed = AngleToVector(6.2831855f * k / raycount) * speed * i;
                            p.speed2 = AngleToVector(6.2831855f * (k + 2) / raycount) * speed * i;
                            p.wrap = false;
                            p.laserwidth *= 2;
                            p.colortarget = new Color(0, 0, 255);
                            p.particlepercent /= 2;
                            p.isHitEffect = true;
                        }
                    }
                }
                // The looping sound starts silent. Update sets its volume every frame.
                sound = Sound.LoadAndPlay("hypercube", 0, 0, false, Vector2.Zero, true);
                // With layer set, the enemy is inserted at the front of the enemies list rather
                // than appended.
                if (layer)
                    enemies.Insert(0, this);
                else
                {
                    enemies.Add(this);
                }
            }
            /// <summary>
            /// Returns 0.8 only when gravity is positive and the player is a Boki, otherwise 1.
            /// This factor scales every size, radius and aura in this class.
            /// </summary>
            float GetSize()
            {
                if (gravity > 0)
                {
                    if (player is Boki)
                        return 0.8f;
                }
                return 1f;
            }
            public override void Init()
            {
                base.Init();
            }
            /// <summary>
            /// Spawning ends immediately. The fade-in is handled in Update through spawnpercent
            /// instead.
            /// </summary>
            public override void Spawning()
            {
                spawning = false;
            }
            /// <summary>
            /// Only marks the enemy dead. The fade-out runs through DeSpawning.
            /// </summary>
            public override void Death()
            {
                dead = true;
            }
            /// <summary>
            /// Runs Update, which eases spawnpercent toward 0 by one fortieth of its value per
            /// frame. It drops below 0.005 after roughly 210 frames from 1, and then despawning
            /// ends and the sound is stopped.
            /// </summary>
            public override void DeSpawning()
            {
                Update();
                if (spawnpercent < 0.005f)
                {
                    spawning = false;
                    sound.Stop();
                    sound = null;
                }
            }
            public override void Update()
            {
                // Volume is scaled by player proximity and spawnpercent. Pitch wobbles with the
                // animation and rises by up to 1 as spawnpercent falls, clamped to the range -1 to
                // 1.
                sound.Volume = Sound.GetVolumeMultPlayerProximity(position, 300, 900) * Sound.soundvolume * spawnpercent;
                sound.Pan = Sound.GetPan(position);
                sound.Pitch = MathHelper.Clamp((float)Math.Sin(animation / 7) * 0.1f + (1 - spawnpercent), -1, 1);
                float age = spawnpercent * 6;
                aurasize = age * GetSize();

                // The radius uses the spawnpercent from before this frame's easing step. At full
                // spawn it is 140, or 112 at the 0.8 size.
                collisionradius[0] = (int)(spawnpercent * 140 * GetSize());
                if (!dead)
                {
                    // spawnpercent closes one fortieth of its gap to the target each frame: toward
                    // 1 while alive, toward 0 once dead.
                    spawnpercent += (1 - spawnpercent) / 40;
                }
                else
                {
                    spawnpercent += (0 - spawnpercent) / 40;
                }
                animation += 0.1f;
                Vector2 direction = Vector2.Zero;
                if (player.alive && !dead)
                {
                    direction = AngleToVector(AngleTo(position, GetNearestPlayer(position)));
                }
                // Vertical pursuit is damped to 0.8. Speed then eases one thirtieth toward this
                // direction, so its magnitude stays near 1 or below.
                direction *= new Vector2(1, 0.8f);
                speed += (direction - speed) / 30;
                // The contact radius grows with spawnpercent, up to 110 at full size. A return of
                // 2 plays the hit feedback at the player's centre.
                if (!dead && CollisionRadiusPlayer(position, (int)(spawnpercent * 110 * GetSize()), 15, false, false, 2, krijyl) == 2)
                {
                    ShakeScreen(20, 20);
                    BigExplosion(player.positioncenter(), 40, 0.2f, 0.5f, Color.Yellow);
                    Sound.Play("lightning", 1, -1);
                    Sound.Play("zap", 0.5f, 0);
                    FreezeForFrames(20);
                }
                if (!dead)
                {
                    base.Update();
                }
            }
            public override void Delete()
            {
                base.Delete();
            }
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {

            }
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                // Draws two interleaved half-step frames from a 4×4 sheet of 512-pixel cells. Each
                // frame fades in and out so consecutive frames cross-blend.
                for (int j = 0; j < 2; j++)
                {
                    int framebonus = j;
                    if (animation - (int)animation >= 0.5f)
                        framebonus = 1 - framebonus;
                    // Example: at animation 3.2, j = 0 gives frame 3.2 and frameint 7, cell (3,
                    // 1). j = 1 gives frame 3.7 and frameint 6, cell (2, 1).
                    float frame = (animation + framebonus * 0.5f) % 16;
                    int frameint = (int)frame * 2;
                    if (framebonus == 0)
                    {
                        frameint++;
                    }
                    frameint = frameint % 16;
                    int framex = frameint % 4;
                    int framey = frameint / 4;
                    Rectangle rect = new Rectangle(framex * 512, framey * 512, 512, 512);
                    float framepercent = frame - (int)frame;
                    // A triangle ramp over the frame, peaking at its midpoint and then doubled and
                    // clamped. A fraction of 0.2 gives 0.8, and 0.7 gives 1.
                    float opacity;
                    if (framepercent < 0.5f)
                    {
                        opacity = framepercent * 2;
                    }
                    else
                    {
                        opacity = 2 - framepercent * 2;
                    }
                    opacity = MathHelper.Clamp(opacity * 2, 0, 1);
                    if (dead)
                        opacity *= spawnpercent;
                    float rotation = animation / 10;
                    // sizemult runs from 3 at spawnpercent 0 down to 1 at full spawn. It drives
                    // the stretched cross layers, which are drawn only while it is above 1.
                    float sizemult = 3 - spawnpercent * 2;
                    float layeropacity = 1 - framepercent;
                    if (dead)
                        layeropacity *= spawnpercent;
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    DrawBasic(spriteBatch, tex, position, rect, rotation, Vector2.One * (spawnpercent - framepercent / 5) * 0.6f * GetSize(), new Color(1, 1, 0, layeropacity));
                    if (sizemult > 1.001f)
                    {
                        // The cross layers fade out entirely as spawnpercent goes from 0.8 to 1.
                        // Their three copies (i = -1, 0, 1) fan out by (1 - spawnpercent) * 2
                        // radians.
                        layeropacity = opacity * spawnpercent * MathHelper.Clamp(5 - spawnpercent * 5, 0, 1);
                        for (int i = -1; i <= 1; i++)
                        {
                            DrawBasic(spriteBatch, tex, position, rect, rotation + i * (1 - spawnpercent) * 2, new Vector2(sizemult, spawnpercent) * 0.6f * GetSize(), new Color(1, 1, 0, layeropacity));
                            DrawBasic(spriteBatch, tex, position, rect, rotation + i * (1 - spawnpercent) * 2, new Vector2(spawnpercent, sizemult) * 0.6f * GetSize(), new Color(1, 1, 0, layeropacity));
                        }
                    }
                    spriteBatch.End();
                    // For clean screenshots, the alpha layer is forced opaque and drawn only on
                    // the framebonus 0 pass. The additive layers are still drawn on both passes.
                    if (IsCleanScreenshot())
                    {
                        opacity = 1;
                    }
                    if (!IsCleanScreenshot() || framebonus != 1)
                    {
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                        DrawBasic(spriteBatch, tex, position, rect, rotation, Vector2.One * spawnpercent * 0.6f * GetSize(), new Color(1, 1, 1, opacity * spawnpercent));
                        spriteBatch.End();
                    }
                }
            }
            public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
            {
                base.DrawInEditor(spriteBatch, texture, shottexture, position, size, effect);
            }
            public override string[] GetOptionStrings()
            {
                return base.GetOptionStrings();
            }
            public override void SetOptionNum(int num)
            {
                base.SetOptionNum(num);
            }
        }
        public partial class Konsoob : Enemy
        {
            List<Vector2> collision;
            int offgroundframes;
            bool onground;
            float animframe;
            float stretchpercent;
            float wobbletime;
            int platformtime;
            int numcollisions;
        }

        
    }
}
