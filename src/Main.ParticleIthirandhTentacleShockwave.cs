/*
 * Particle types that live inside Main and are stepped one frame per Update call.
 * ParticleIthirandh spawns a burst of blob particles that fly, stretch along their motion, wobble,
 * and slow down when they hit terrain, and dripping ones shed smaller blobs. Tentacle simulates a
 * chain of points joined by springs and rebuilds a textured triangle strip over the chain.
 * ParticleShockwave blends color, scale and rotation between two end states over a fixed frame
 * count. The ParticleSp constructor picks a variant from the global iceColor/fireColor flags.
 * Shared statics such as rand, cameramove, particles, particlesspecial and TerrainCheckCamera link
 * them; ParticleIthirandh, Tentacle and ParticleSp add themselves to their list when constructed.
 */
using System;
using System.Timers;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class ParticleIthirandh : Particle
        {
            /// <summary>
            /// Shorthand constructor: white, alpha-blended, and alwaysdraw false.
            /// </summary>
            public ParticleIthirandh(Vector2 Position, float Size, float Speed, int num, bool drip, int frames)
            {
                Init(Position, Size, Speed, num, drip, frames, Color.White, false, SpriteBlendMode.AlphaBlend);
            }

            public ParticleIthirandh(Vector2 Position, float Size, float Speed, int num, bool drip, int frames, Color color, bool alwaysdraw, SpriteBlendMode blend)
            {
                Init(Position, Size, Speed, num, drip, frames, color, alwaysdraw, blend);
            }

            /// <summary>
            /// Creates num particles in total by recursing with num - 1 before setting up this one,
            /// and each adds itself to particles. For example, num = 3 yields three particles with
            /// separate random sizes and velocities; num of 1 or less yields only this one.
            /// </summary>
            public void Init(Vector2 Position, float Size, float Speed, int num, bool drip, int frames, Color color, bool alwaysdraw, SpriteBlendMode blend)
            {
                jiggleframe = RandAngle();
                if (num > 1)
                {
                    new ParticleIthirandh(Position, Size, Speed, num - 1, drip, frames, color, alwaysdraw, blend);
                }
                this.blend = blend;
                this.color = color;
                // Random size between 50% and 100% of Size.
                size = Size * ((float)rand.NextDouble() / 2f + 0.5f);
                position = Position;
                draw = false;
                dripping = drip;
                float angle = RandAngle();
                // Magnitude is 20% to 100% of Speed in a random direction; with Speed 5 that is 1
                // to 5. Subtracting Speed / 2 (2.5) from Y then biases the burst upward on screen.
                speed = AngleToVector(angle) * Speed * ((float)rand.NextDouble() * 0.8f + 0.2f);
                speed.Y -= Speed / 2;
                // Starting as inground means a blob spawned inside terrain gets no landing
                // response until it has left the terrain and entered it again.
                inground = true;
                // Four vertices in a triangle fan make one quad, filled in by Update.
                particle = new Particle3D(ParticleIthirandh.particlegraphics, PrimitiveType.TriangleFan, blend, 4, color, false);
                numframes = frames;
                particles.Add(this);
            }

            public override void Update()
            {
                // With the Particles cheat active, movement, gravity, wobble decay and fade all
                // run at 30% speed.
                float timefac = 1f;
                if (Cheats.Active(Cheat.Particles))
                {
                    timefac = 0.3f;
                }
                // jigglespeed is raised on landing, so the wobble cycles faster just after impact.
                jiggleframe += jigglespeed / 4;
                jiggle.X = (float)Math.Cos(jiggleframe);
                jiggle.Y = (float)Math.Sin(jiggleframe);

                // The wobble offset travels a circle of radius 0.2, scaling the quad by up to 20%
                // along each axis.
                jiggle /= 5;

                float speedto = AngleTo(Vector2.Zero, speed);
                // Stretch is three times the speed's length, capped at 22; a speed of length 4
                // gives 12.
                float stretch = (float)Math.Sqrt(DistanceSq(Vector2.Zero, speed)) * 3;
                stretch = MathHelper.Clamp(stretch, 0, 22);

                if (firstframe == true)
                {
                    angleslow = speedto;
                    stretchslow = stretch;
                    firstframe = false;
                }
                else
                {
                    // A stretched quad looks the same after half a turn, so when the motion
                    // direction is more than 90 degrees from the current angle, the angle is
                    // flipped by pi instead of spinning the blob all the way round.
                    if (Math.Abs(MathHelper.WrapAngle(speedto - angleslow)) > Math.PI / 2)
                    {
                        angleslow += (float)Math.PI;
                    }
                    // The angle and the stretch each move 1/15 of the remaining gap per frame, so
                    // the shape lags behind sudden changes in velocity.
                    angleslow += MathHelper.WrapAngle(speedto - angleslow) / 15;

                    stretchslow += (stretch - stretchslow) / 15;
                }

                // Stretch widens the quad and flattens it equally: a stretch of 12 and a size of 1
                // give a half-width of 44 and a half-height of 20. At the cap of 22 the
                // half-height is 10.
                float width = (32 + stretchslow) * size;
                float height = (32 - stretchslow) * size;
                Vector2[] graphicspoint = new Vector2[4];
                graphicspoint[0] = new Vector2(-1, -1);
                graphicspoint[1] = new Vector2(1, -1);
                graphicspoint[2] = new Vector2(1, 1);
                graphicspoint[3] = new Vector2(-1, 1);
                // Each corner of the unit square is rotated by angleslow about its center, moved
                // into the 0 to 64 range, then shifted to a texture area centered at (752, 192) in
                // particlegraphics.
                for (int i = 0; i < graphicspoint.Length; i++)
                {
                    float angle = AngleTo(Vector2.Zero, new Vector2(graphicspoint[i].X, graphicspoint[i].Y));
                    float length = (float)Math.Sqrt(DistanceSq(Vector2.Zero, new Vector2(graphicspoint[i].X, graphicspoint[i].Y)));
                    angle += angleslow;
                    graphicspoint[i].X = (float)Math.Cos(angle) * length;
                    graphicspoint[i].Y = (float)Math.Sin(angle) * length;

                    graphicspoint[i].X += 1;
                    graphicspoint[i].Y += 1;

                    graphicspoint[i] *= 32;

                    graphicspoint[i].X += 720;
                    graphicspoint[i].Y += 32 * 5;
                }

                // jiggle.X and jiggle.Y push opposite edges in the same direction, so the quad
                // pulses in width and height. Cosine and sine put the two pulses out of phase.
                particle.SetVertex(0, new Vector3((-1 - jiggle.X) * width, (-1 - jiggle.Y) * height, 0), color, graphicspoint[0]);
                particle.SetVertex(1, new Vector3((1 + jiggle.X) * width, (-1 - jiggle.Y) * height, 0), color, graphicspoint[1]);
                particle.SetVertex(2, new Vector3((1 + jiggle.X) * width, (1 + jiggle.Y) * height, 0), color, graphicspoint[2]);
                particle.SetVertex(3, new Vector3((-1 - jiggle.X) * width, (1 + jiggle.Y) * height, 0), color, graphicspoint[3]);
                particle.angle = angleslow;
                particle.scale = scale;

                // The drawn position is set before this frame's move, so the quad shows where the
                // blob was at the start of the step.
                particle.position = position;
                position += speed * timefac;
                speed.Y += 0.1f * timefac;
                bool ingroundnow = TerrainCheckCamera(position);
                // Reacts only on the frame the blob enters terrain. Horizontal speed is halved.
                // Downward speed is cut to a seventh, and upward speed is halved. The wobble is
                // sped up to 3.
                if (ingroundnow == true && inground == false)
                {
                    speed.X /= 2;
                    if (speed.Y > 0)
                    {
                        speed.Y /= 7;
                    }
                    else
                    {
                        speed.Y /= 2;
                    }
                    jigglespeed = 3;
                }
                // The wobble rate eases back toward 1; from 3, one full-speed frame gives 3 + (1 -
                // 3) / 15 ≈ 2.87.
                jigglespeed += timefac * ((1 - jigglespeed) / 15);
                inground = ingroundnow;
                frame++;
                // Dripping blobs shed one child every tenth frame.
                if (frame % 10 == 0)
                {
                    if (dripping == true)
                    {
                        // The child is not dripping, so drips never chain. It takes the current
                        // scaled size and a speed of stretch / 5 (at most 4.4), and it lasts 10 to
                        // 19 frames.
                        ParticleIthirandh newone = new ParticleIthirandh(position, scale * size, stretch / 5, 1, false, rand.Next(10, 20), color, false, blend);
                        newone.isHitEffect = isHitEffect;
                    }
                }
                // The blob is removed once it falls 20 units below the play area or its scale is
                // used up; its Particle3D is flagged too.
                if (position.Y > playheight + 20 || scale <= 0)
                {
                    delete = true;
                    particle.delete = true;
                }
                // Scale drops by 1/numframes per full-speed frame; with frames = 20 it drops 0.05
                // each frame.
                scale -= timefac * (1f / numframes);
            }
        }

        /// <summary>
        /// A rope of points, where positions[0] can follow position and the last point can be
        /// pinned to endpos. Each link is a spring whose rest length is boxEven.Height. Update
        /// integrates speeds and then emits two triangles per link.
        /// </summary>
        public class Tentacle : Particle
        {
            /// <summary>
            /// Stays null when the segment-length constructor is used, and then Update builds no
            /// vertices.
            /// </summary>
            public Particle3D particle;

            public Rectangle boxEven;
            public Rectangle boxOdd;
            public Rectangle boxEnd;
            int segments;
            public float gravity;
            bool collision;
            public Vector2[] positions;
            public Vector2[] speeds;
            /// <summary>
            /// Fraction of each point's speed removed per frame before spring forces are added.
            /// </summary>
            public float dampening;
            /// <summary>
            /// Scales the summed spring force into a speed change.
            /// </summary>
            public float movechange;
            /// <summary>
            /// When false, the first point is pinned to position every frame.
            /// </summary>
            public bool freehanging;
            /// <summary>
            /// When false, the last point is pinned to endpos every frame. The default leaves the
            /// end free.
            /// </summary>
            public bool endfreehanging = true;
            public Vector2 endpos = Vector2.Zero;
            int frame;
            public float width = 1;
            bool useSingleBox;
            /// <summary>
            /// A value of -1 disables the timed removal. A positive value counts down each frame,
            /// and at 0 the tentacle starts thinning out.
            /// </summary>
            public int deletetime = -1;
            public float deletepercent = 0;
            public float deletespeed = 0.05f;
            public bool overrideverticalloop;
            public bool strictlength;
            /// <summary>
            /// Portion of a length-clamp correction fed back into speed. The default of 0 moves the
            /// point without changing its speed.
            /// </summary>
            public float momentum;
            /// <summary>
            /// Per-point width multipliers used for the two edges of each link.
            /// </summary>
            public float[] widths;

            public Tentacle(Vector2 Position, Texture2D Graphic, Rectangle BoxEven, Rectangle BoxOdd, Rectangle BoxEnd, int Segments, float Gravity, float Dampening, float Movechange, bool Collision, bool BackLayer, bool SingleBox)
            {
                // Segments counts links, so one more point is needed; 5 links give 6 points.
                Segments++;
                position = Position;
                draw = false;
                positions = new Vector2[Segments];
                speeds = new Vector2[Segments];
                widths = new float[Segments];
                segments = Segments;
                boxEven = BoxEven;
                boxOdd = BoxOdd;
                boxEnd = BoxEnd;
                gravity = Gravity;
                collision = Collision;
                dampening = Dampening;
                movechange = Movechange;
                color = Color.White;
                useSingleBox = SingleBox;
                for (int i = 0; i < segments; i++)
                {
                    positions[i] = position;
                    widths[i] = 1;
                }
                // Six vertices per link (two triangles); 5 links give 30 vertices.
                particle = new Particle3D(Graphic, PrimitiveType.TriangleList, SpriteBlendMode.AlphaBlend, 6 * (segments - 1), Color.White, BackLayer);
                // Runs one step before registering so the vertex buffer is filled before the first
                // draw.
                Update();
                particles.Add(this);
            }

            public Tentacle(Vector2 Position, Texture2D Graphic, int segmentLength, int Segments, float Gravity, float Dampening, float Movechange, bool Collision)
            {
                Segments++;
                position = Position;
                draw = false;
                positions = new Vector2[Segments];
                speeds = new Vector2[Segments];
                widths = new float[Segments];
                segments = Segments;
                // Only the height matters here: it sets the link rest length. No texture or
                // Particle3D is created.
                boxEven = new Rectangle(0, 0, 0, segmentLength);
                boxOdd = boxEven;
                boxEnd = boxEven;
                gravity = Gravity;
                collision = Collision;
                dampening = Dampening;
                movechange = Movechange;
                color = Color.White;
                for (int i = 0; i < segments; i++)
                {
                    positions[i] = position;
                }
                Update();
                particles.Add(this);
            }

            public override void Update()
            {
                // Once the countdown reaches 0, deletepercent rises by deletespeed each frame; at
                // the default 0.05 the tentacle shrinks to nothing and is deleted after 20 frames.
                if (deletetime >= 0)
                {
                    if (deletetime == 0)
                    {
                        deletepercent += deletespeed;
                        if (deletepercent >= 1)
                        {
                            Delete();
                        }
                    }
                    else
                    {
                        deletetime--;
                    }
                }
                frame++;
                // New positions go into a separate array, so every point's spring force reads the
                // same snapshot from the previous frame.
                Vector2[] newpos = new Vector2[segments];
                for (int i = 0; i < segments; i++)
                {
                    // Shifts every point by the camera scroll so the rope stays fixed relative to
                    // the world.
                    positions[i].X += cameramove;
                }
                if (freehanging == false)
                {
                    positions[0] = position;
                }
                if (endfreehanging == false)
                {
                    positions[positions.Length - 1] = endpos;
                }
                // Rest length of every link.
                float length = boxEven.Height;
                for (int i = 0; i < segments; i++)
                {
                    Vector2 springforce = Vector2.Zero;
                    // Sums Hooke-style forces from the two neighbours: a link longer than length
                    // pulls toward the neighbour, and a shorter one pushes away.
                    for (int j = i - 1; j <= i + 1; j++)
                    {
                        if (j >= 0 && j < segments && j != i)
                        {
                            Vector2 newangle = positions[j] - positions[i];
                            // Points closer than one unit get a straight-down direction, which
                            // avoids dividing by a near-zero length.
                            if (DistanceSq(Vector2.Zero, newangle) < 1)
                            {
                                newangle = new Vector2(0, 1);
                            }
                            float anglelength = Distance(Vector2.Zero, newangle);
                            float extension = anglelength - length;

                            springforce += (newangle / anglelength) * extension;
                        }
                    }
                    // Pinned ends get zero speed, so they only move through the pinning above.
                    if (i == 0 && freehanging == false)
                    {
                        speeds[i] = Vector2.Zero;
                    }
                    else if (i == positions.Length - 1 && endfreehanging == false)
                    {
                        speeds[i] = Vector2.Zero;
                    }
                    else
                    {
                        speeds[i] = speeds[i] * (1 - dampening) + springforce * movechange;
                        speeds[i].Y += gravity;
                    }
                    newpos[i] = positions[i] + speeds[i];
                    // Caps each link's length against the previous point's old position. For
                    // example, with length 10 a point that ends up 15 away is pulled back 5 along
                    // the same direction. The correction times momentum goes into its speed, which
                    // is then damped again.
                    if (i > 0 && DistanceSq(newpos[i],positions[i - 1]) > length * length)
                    {
                        Vector2 oldPos = newpos[i];
                        newpos[i] = positions[i - 1] + AngleToVector(AngleTo(positions[i - 1], newpos[i])) * length;

                        speeds[i] += (newpos[i] - oldPos) * momentum;
                        speeds[i] *= 1f - dampening;
                    }
                    // A point inside terrain is lifted by one unit per frame and loses any
                    // downward speed. The main menu skips this check.
                    if (collision == true && gamemode != GameMode.MainMenu && TerrainCheckCamera(newpos[i]) == true)
                    {
                        newpos[i].Y -= 1;
                        if (speeds[i].Y > 0)
                        {
                            speeds[i].Y = 0;
                        }
                    }
                }
                // The arrays are swapped rather than copied; speeds keeps its own array.
                positions = newpos;
                if (strictlength == true)
                {
                    for (int i = 0; i < positions.Length - 2; i++)
                    {
                        float distsq = DistanceSq(positions[i], positions[i + 1]);
                        if (Math.Abs(distsq - length) > length / 10f)
                        {
                            // Puts point i+1 at exactly length from point i along their current
                            // direction, and adds a tenth of that move to its speed.
                            float dir = AngleTo(positions[i], positions[i + 1]);
                            Vector2 old = positions[i + 1];
                            positions[i + 1] = positions[i] + AngleToVector(dir) * length;
                            speeds[i + 1] += (positions[i + 1] - old) / 10;
                        }
                    }
                }
                // Starting direction for the first edge; it is carried over so each link's start
                // edge matches the previous link's end edge.
                float angle = AngleTo(positions[0], positions[1]);
                for (int i = 0; i < segments - 1; i++)
                {
                    if (particle != null)
                    {
                        // Vertices use absolute positions, so the Particle3D's own X offset is
                        // held at 0.
                        particle.position.X = 0;
                        float linklength = Distance(positions[i], positions[i + 1]);

                        Vector2[] textures = new Vector2[4];
                        // Single-box mode walks down the texture, one box height per link.
                        // Otherwise the last link uses boxEnd, and the others alternate between
                        // boxEven and boxOdd.
                        if (useSingleBox == true)
                        {
                            textures[0] = new Vector2(boxEven.Left, boxEven.Top + boxEven.Height * i);
                            textures[1] = new Vector2(boxEven.Right, boxEven.Top + boxEven.Height * i);
                            textures[2] = new Vector2(boxEven.Right, boxEven.Bottom + boxEven.Height * i);
                            textures[3] = new Vector2(boxEven.Left, boxEven.Bottom + boxEven.Height * i);
                        }
                        else if (i == segments - 2)
                        {
                            textures[0] = new Vector2(boxEnd.Left, boxEnd.Top);
                            textures[1] = new Vector2(boxEnd.Right, boxEnd.Top);
                            textures[2] = new Vector2(boxEnd.Right, boxEnd.Bottom);
                            textures[3] = new Vector2(boxEnd.Left, boxEnd.Bottom);
                        }
                        else if (i % 2 == 0)
                        {
                            textures[0] = new Vector2(boxEven.Left, boxEven.Top);
                            textures[1] = new Vector2(boxEven.Right, boxEven.Top);
                            textures[2] = new Vector2(boxEven.Right, boxEven.Bottom);
                            textures[3] = new Vector2(boxEven.Left, boxEven.Bottom);
                        }
                        else
                        {
                            textures[0] = new Vector2(boxOdd.Left, boxOdd.Top);
                            textures[1] = new Vector2(boxOdd.Right, boxOdd.Top);
                            textures[2] = new Vector2(boxOdd.Right, boxOdd.Bottom);
                            textures[3] = new Vector2(boxOdd.Left, boxOdd.Bottom);
                        }
                        // Half-width perpendicular to the current direction, scaled by width, the
                        // point's widths entry, the remaining (1 - deletepercent) and half of
                        // boxEven.Width.
                        Vector3 vleft = new Vector3(AngleToVector(angle + MathHelper.ToRadians(90)) * width * widths[i] * (1f - deletepercent) * (float)boxEven.Width / 2f, 0);

                        // The vertices form triangles (0,1,2) and (3,4,5), which together cover
                        // the quad from point i to point i+1.
                        particle.SetVertex(i * 6, new Vector3(positions[i], 0) - vleft, color, textures[0]);
                        particle.SetVertex(1 + i * 6, new Vector3(positions[i], 0) + vleft, color, textures[1]);
                        particle.SetVertex(5 + i * 6, new Vector3(positions[i], 0) - vleft, color, textures[0]);
                        // The end edge of an inner link lies perpendicular to the direction from
                        // point i to i+2, which bends the joint smoothly. The last link uses its
                        // own direction.
                        if (i < segments - 2)
                        {
                            angle = AngleTo(positions[i],positions[i + 2]);
                        }
                        else if (i == segments - 2) //for the last one
                        {
                            angle = AngleTo(positions[i], positions[i + 1]);
                        }
                        Vector3 vright = new Vector3(AngleToVector(angle + MathHelper.ToRadians(90)) * width * widths[i + 1] * (1f - deletepercent) * (float)boxEven.Width / 2f, 0);
                        particle.SetVertex(2 + i * 6, new Vector3(positions[i + 1], 0) + vright, color, textures[2]);
                        particle.SetVertex(3 + i * 6, new Vector3(positions[i + 1], 0) + vright, color, textures[2]);
                        particle.SetVertex(4 + i * 6, new Vector3(positions[i + 1], 0) - vright, color, textures[3]);
                    }
                }
            }

            /// <summary>
            /// Flags both the tentacle and its mesh, if there is one, for removal.
            /// </summary>
            public void Delete()
            {
                delete = true;
                if (particle != null)
                {
                    particle.delete = true;
                }
            }

            /// <summary>
            /// Folds the chain into a zigzag: even points sit at position and odd points one link
            /// length below, so every link starts at rest length with zero speed.
            /// </summary>
            public void ResetPosition()
            {
                for (int i = 0; i < segments; i++)
                {
                    if (i % 2 == 0)
                    {
                        positions[i] = position;
                    }
                    else
                    {
                        positions[i] = position + new Vector2(0f,(float)boxEven.Height);
                    }
                    speeds[i] = Vector2.Zero;
                }
            }
        }

        /// <summary>
        /// Holds a rotating effect whose color and scale blend from the first values to the second
        /// over a set number of frames; position, scale, color and angle are public for drawing.
        /// </summary>
        public class ParticleShockwave
        {
            public Vector2 position;
            public Vector2 scale1;
            public Vector2 scale2;
            Color color1;
            Color color2;
            float rotationspeed;
            int frames;
            public int currentframe;
            float percentage;

            public Vector2 scale;
            public Color color;
            public float angle;
            public bool delete;

            /// <summary>
            /// rs is in degrees per frame and f is the lifetime in frames. The start angle is a
            /// random whole degree from 0 to 359.
            /// </summary>
            public ParticleShockwave(Vector2 p, Vector2 s1, Vector2 s2, Color c1, Color c2, float rs, int f)
            {
                delete = false;
                position = p;
                scale1 = s1;
                scale2 = s2;
                color1 = c1;
                color2 = c2;
                rotationspeed = MathHelper.ToRadians(rs);
                frames = f;
                currentframe = 0;
                angle = MathHelper.ToRadians(rand.Next(0, 360));
            }

            /// <summary>
            /// scale and color stay at their defaults until the first call.
            /// </summary>
            public void Update()
            {
                // Percentage is taken before the frame counter advances. With f = 10, updates 1 to
                // 10 use 0.0 to 0.9, and the eleventh sets delete, so color2 and scale2 are
                // approached but not reached.
                percentage = (float)currentframe / (float)frames;

                // With f = 0 the first call only sets delete.
                if (currentframe >= frames)
                {
                    delete = true;
                }
                else
                {
                    color = Color.Lerp(color1, color2, percentage);
                    scale.X = MathHelper.Lerp(scale1.X, scale2.X, percentage);
                    scale.Y = MathHelper.Lerp(scale1.Y, scale2.Y, percentage);

                    angle += rotationspeed;
                }
                currentframe++;
            }
        }

        public partial class ParticleSp : Particle
        {
            public Vector2 position2;
            public Vector2 speed2;

            public Vector2 scaleadd;

            public int deletetime;

            /// <summary>
            /// Default is 1/30; the Laser type sets 0.05.
            /// </summary>
            public float deletespeed = 1f / 30f;

            public float laserwidth = 1;

            public ParticleSpType type;

            public bool endparticle = true;

            public int frame;

            public bool fade;
            public bool noflash;
            public float fadepercent;

            public bool customlasercolor;
            public Color colorstart = new Color(255, 255, 255);
            public Color colortarget;
            private float colorsubtract;

            /// <summary>
            /// Halved to 0.005 for fire-colored plasma.
            /// </summary>
            public float particlepercent = 0.01f;

            public int lasercolor;

            public float laserwidthadd;
            public int laserwidthaddframes;

            public bool squareparticles;

            public int layer = 1;

            public Rectangle graphics;

            public float basescale;

            public float minlaserwidth;

            /// <summary>
            /// Set to false when either element flag was on at construction.
            /// </summary>
            private bool updatedforelement = true;

            /// <summary>
            /// Snapshot of the global element flags taken when the particle was built.
            /// </summary>
            bool savefirecolor;
            bool saveicecolor;

            /// <summary>
            /// The requested type can be swapped for an element variant before type-specific setup.
            /// The result is stored in type, and the particle is added to particlesspecial.
            /// </summary>
            public ParticleSp(ParticleSpType particletype)
            {
                delete = false;
                fadepercent = 0;
                fade = false;

                if (iceColor == true || fireColor == true)
                {
                    updatedforelement = false;
                    // With an element flag set, Plasma becomes PlasmaWind for fire or Wind for ice
                    // only, and its laser width is halved. As a result, the Plasma branch below
                    // runs only when neither flag is set.
                    if (particletype == ParticleSpType.Plasma)
                    {
                        if (fireColor == true)
                        {
                            particletype = ParticleSpType.PlasmaWind;
                            particlepercent /= 2;
                        }
                        else
                        {
                            particletype = ParticleSpType.Wind;
                        }
                        laserwidth *= 0.5f;
                    }
                    savefirecolor = fireColor;
                    saveicecolor = iceColor;
                }

                if (particletype == ParticleSpType.Plasma)
                {
                    colortarget = new Color((byte)0, (byte)0, (byte)255);
                }
                else if (particletype == ParticleSpType.Wind)
                {
                    colortarget = new Color((byte)255, (byte)0, (byte)255);
                }
                else if (particletype == ParticleSpType.Laser)
                {
                    // The Laser setup runs before the element switch below, so a laser turned into
                    // PlasmaWind keeps this graphic, lasercolor, wrap and deletespeed.
                    graphics = new Rectangle(642, 65, 62, brickheight);
                    lasercolor = 0;
                    wrap = false;
                    deletespeed = 0.05f;
                    // Only alpha is set; the color channels keep their default values.
                    colortarget.A = 255;
                }
                else if (particletype == ParticleSpType.Fire)
                {
                    // Random index from 0 to 5.
                    lasercolor = rand.Next(0, 6);
                    graphics = new Rectangle(705, 65, 38, 38);
                    color = Color.White;
                }
                else if (particletype == ParticleSpType.Water)
                {
                    lasercolor = rand.Next(0, 6);
                    graphics = new Rectangle(1, 129, 34, 34);
                    color = Color.White;
                }

                if ((iceColor == true || fireColor == true) && updatedforelement == false)
                {
                    // Element lasers become PlasmaWind. Their width is halved for ice, and with
                    // fire it is doubled back, so it ends at 1 with fire and 0.5 with ice only.
                    if (particletype == ParticleSpType.Laser)
                    {
                        particletype = ParticleSpType.PlasmaWind;
                        laserwidth *= 0.5f;
                        if (fireColor == true)
                        {
                            laserwidth *= 2;
                        }
                    }
                }

                // Every PlasmaWind particle, whether it came from Plasma or Laser, has noflash
                // set.
                if (particletype == ParticleSpType.PlasmaWind)
                {
                    noflash = true;
                }

                type = particletype;
                particlesspecial.Add(this);
            }
        }
    }
}
