/*
 * Holds three parts of the game's Main class: the textured-primitive draw for Particle3D, a rising
 * bubble particle, and the setup, death and despawn behaviour of the Exchikke enemy.
 * Particle3D.Draw moves its model vertices into screen space, draws them with a chosen effect
 * technique, and then restores them. ParticleBubble adds itself to the shared particle list and
 * wobbles, pulses and rises until it leaves the water or runs out of frames. Exchikke picks its
 * stats and drops from type, subtype and version when built. When it dies, it spawns pieces or
 * bursts, and on each despawn frame it animates those pieces and ends the despawn when they are
 * gone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class Particle3D
        {
            /// <summary>
            /// Draws the particle's vertex array once with effect3d, inside its own spriteBatch
            /// Begin/End pair. The vertices are changed in place for the draw and set back to their
            /// model positions afterwards, so each call starts from the same untransformed shape.
            /// </summary>
            public void Draw(Effect effect3d, Matrix cameramatrix, SpriteBatch spriteBatch, Vector2 offset)
            {
                // The sprite batch is begun with the particle's blend mode and the camera matrix.
                // Culling is turned off so triangles show whichever way they wind.
                spriteBatch.Begin(blendmode, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                device.RenderState.CullMode = CullMode.None;
                // Technique choice has a fixed priority: shadowmetal wins over clamp, and clamp
                // wins over plain additive. For example, a clamped additive particle gets
                // "TexturedNoShadingAddClamp", and a shadowmetal particle ignores both flags.
                if (shadowmetal)
                {
                    effect3d.CurrentTechnique = effect3d.Techniques["TexturedNoShadingShadowmetal"];
                }
                else if (clamp)
                {
                    if (blendmode == SpriteBlendMode.Additive)
                    {
                        effect3d.CurrentTechnique = effect3d.Techniques["TexturedNoShadingAddClamp"];
                    }
                    else
                    {
                        effect3d.CurrentTechnique = effect3d.Techniques["TexturedNoShadingClamp"];
                    }
                }
                else if (blendmode == SpriteBlendMode.Additive)
                {
                    effect3d.CurrentTechnique = effect3d.Techniques["TexturedNoShadingAdd"];
                }
                else
                {
                    effect3d.CurrentTechnique = effect3d.Techniques["TexturedNoShading"];
                }
                // The texture has to be set before effect3d.Begin so the passes below sample the
                // right image.
                effect3d.Parameters["xTexture"].SetValue(texture);
                effect3d.Begin();
                // Reverse subtract takes the source colour away from what is already drawn. The
                // blend function is set back to Add only after spriteBatch.End, at the bottom of
                // this method.
                if (subtract)
                {
                    spriteBatch.GraphicsDevice.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
                }
                // Positions are saved before they are changed so the restore loop after drawing
                // can put the model shape back.
                Vector3[] originalpositions = new Vector3[vertices.Length];
                for (int i = 0; i < vertices.Length; i++)
                {
                    originalpositions[i] = vertices[i].Position;
                    float vertexangle;
                    float vertexdistance;
                    // With a non-zero angle, each vertex is turned about the origin. Its polar
                    // angle gets angle added, and its distance is multiplied by scale; only X and
                    // Y change here. Example: vertex (10,0), angle π/2, scale 2 gives polar angle
                    // 0+π/2 and distance 10, so the result is (0,20).
                    if (angle != 0f)
                    {
                        vertexangle = AngleTo(Vector2.Zero, new Vector2(vertices[i].Position.X, vertices[i].Position.Y));
                        vertexdistance = (float)Math.Sqrt(DistanceSq(Vector2.Zero, new Vector2(vertices[i].Position.X, vertices[i].Position.Y)));
                        vertexangle += angle;
                        // Scale is applied inside the rotation, which is why the else-if below
                        // scales only when there is no rotation.
                        vertices[i].Position.X = (float)Math.Cos(vertexangle) * vertexdistance * scale;
                        vertices[i].Position.Y = (float)Math.Sin(vertexangle) * vertexdistance * scale;
                    }
                    else if (scale != 1f)
                    {
                        vertices[i].Position *= scale;
                    }
                    // Order matters here. The camera Y is taken off and the offset added first,
                    // then everything is multiplied by camerazoom, and only after that is the
                    // world position added. Because of this order, zoom scales the shape and
                    // offset but not position.
                    vertices[i].Position.Y -= cameray;
                    vertices[i].Position.X += offset.X;
                    vertices[i].Position.Y += offset.Y;
                    // Multiplying the whole Vector3 by camerazoom scales Z as well as X and Y.
                    if (applyCamera)
                    {
                        vertices[i].Position *= camerazoom;
                    }
                    // The final coordinates go through NormalizeX and NormalizeY after the
                    // particle position is added.
                    vertices[i].Position.X = NormalizeX(vertices[i].Position.X + position.X);
                    vertices[i].Position.Y = NormalizeY(vertices[i].Position.Y + position.Y);
                    // Vertex colours are only overwritten when color is not white. Unlike
                    // positions, colours are not restored after drawing, so a tint stays on the
                    // vertices.
                    if (color != Color.White)
                    {
                        vertices[i].Color = color;
                    }
                }
                // Every pass of the chosen technique draws the same transformed vertices.
                EffectPassCollection passes = effect3d.CurrentTechnique.Passes;
                foreach (EffectPass pass in passes)
                {
                    pass.Begin();
                    // The primitive count depends on the vertex layout. A list uses three vertices
                    // per triangle, so 6 vertices make 2 triangles. Any other type here is counted
                    // as Length-2, so 6 vertices give 4 primitives.
                    if (primitivetype == PrimitiveType.TriangleList)
                    {
                        device.DrawUserPrimitives(primitivetype, vertices, 0, vertices.Length / 3);
                    }
                    else
                    {
                        device.DrawUserPrimitives(primitivetype, vertices, 0, vertices.Length - 2);
                    }
                    pass.End();
                }
                // Puts the saved positions back so the next Draw does not stack rotation, scale
                // and offset on top of this one.
                for (int j = 0; j < vertices.Length; j++)
                {
                    vertices[j].Position = originalpositions[j];
                }
                effect3d.End();
                spriteBatch.End();
                // Restores additive blending after a subtract draw so later drawing on the device
                // is not subtracted.
                if (subtract)
                {
                    spriteBatch.GraphicsDevice.RenderState.BlendFunction = BlendFunction.Add;
                }
            }
        }

        /// <summary>
        /// Bubble particle that rises, sways sideways and pulses in size. It is removed once it is
        /// out of water, or once its lifetime passes when a positive life was given.
        /// </summary>
        public class ParticleBubble : Particle
        {
            /// <summary>
            /// Phase of the sideways sway. Update adds sinespeed/20 to it each frame.
            /// </summary>
            private float sinewaveposition;

            /// <summary>
            /// Phase of the size pulse. Update adds sinespeed/30 to it each frame, so it pulses
            /// more slowly than the sway.
            /// </summary>
            private float sinewavesize;

            /// <summary>
            /// Base size. Update divides it by 13 to 19 to get the drawn scale.
            /// </summary>
            private float size = 1f;

            private float sinespeed;

            /// <summary>
            /// Lifetime in frames. A value of zero or less turns off both the shrink and the timed
            /// delete.
            /// </summary>
            private int maxtime;

            /// <summary>
            /// The bubble adds itself to the shared particles list as soon as it is built, so a
            /// caller does not add it again.
            /// </summary>
            public ParticleBubble(Vector2 p, float s, Color c, int life)
            {
                particles.Add(this);
                position = p;
                rotationspeed = RandUnit();
                graphic = 5;
                size = s;
                // Vertical speed is -NextDouble()*2-1, which lies in (-3,-1]. Update adds it to Y,
                // so in normal water the bubble rises 1 to 3 pixels per frame.
                speed.Y = (float)(-rand.NextDouble()) * 2f - 1f;
                // A random starting phase for both sine waves keeps bubbles spawned together from
                // moving in step.
                sinewaveposition = RandAngle();
                sinewavesize = RandAngle();
                // sinespeed is in [1,2) and sets how fast both the sway and the pulse advance.
                sinespeed = (float)rand.NextDouble() + 1f;
                color = c;
                frames = 0;
                currentframe = 0;
                maxtime = life;
                // A 64x64 source rectangle from graphic 5.
                rect = new Rectangle(0, 0, 64, 64);
                // At the Ugly graphics mode the bubble still updates and still takes part in the
                // particle list, but it is never drawn.
                if (GetGraphicMode() == GraphicMode.Ugly)
                {
                    draw = false;
                }
                else
                {
                    draw = true;
                }
            }

            /// <summary>
            /// Each frame the bubble sways, resizes, ages, moves vertically, and then checks
            /// whether it should be deleted.
            /// </summary>
            public override void Update()
            {
                // Sideways motion is sin(phase) per frame, so X swings by up to one pixel per
                // frame, back and forth.
                position.X += (float)Math.Sin(sinewaveposition);
                sinewaveposition += sinespeed / 20f;
                sinewavesize += sinespeed / 30f;
                // The denominator stays between 13 and 19. For size 16, the scale pulses between
                // about 0.84 (16/19) and 1.23 (16/13).
                scale = new Vector2(size / (16f + (float)Math.Sin(sinewavesize) * 3f));
                // Linear shrink over the lifetime. With maxtime 60 at frames 30, scale is
                // multiplied by 0.5. At frames equal to maxtime it reaches 0, just before the
                // delete check fires.
                if (maxtime > 0)
                {
                    scale *= 1f - (float)frames / (float)maxtime;
                }
                frames++;
                // When the water is flipped vertically, speed is subtracted instead of added, so
                // the bubble still moves toward the flipped surface.
                if (IsWaterFlippedVertically())
                {
                    position.Y -= speed.Y;
                }
                else
                {
                    position.Y += speed.Y;
                }
                // A bubble that has left the water is deleted at once whatever its age. With
                // maxtime of zero or less, leaving the water is the only delete condition here.
                if (!IsUnderWater(position) || (frames > maxtime && maxtime > 0))
                {
                    delete = true;
                }
            }
        }

        public partial class Exchikke : Enemy
        {
            public float traveltime;

            private float traveldirection;

            public Vector2 speedraw;

            public int element;

            private Vector2 offset = Vector2.Zero;

            private int attackcounter;

            private float chargepercent;

            private int chargeparticletimer;

            private int numshots;

            private Vector2 graphic;

            public Vector2 graphictarget;

            public float hittimer;

            public float hitpercent;

            public float hitpercentadd;

            public Vector2 hitfromunit;

            private int graphictype = 0;

            private int explodetimer;

            private int sparktimer;

            private Color color = Color.White;

            private float stunpercent;

            private float dashpercent;

            /// <summary>
            /// Gets its own id from NewShotID when each Exchikke is built.
            /// </summary>
            private int tornadoid = NewShotID();

            private bool crushed = false;

            /// <summary>
            /// ParticlePart used for the death effect. It is not set anywhere in this code.
            /// </summary>
            private ParticlePart deathpart;

            private List<Particle> auraparticles;

            private List<Particle> auraparticles2;

            private bool isDashing;

            /// <summary>
            /// Range centre, copied onto a replacement Exchikke spawned in training by DeSpawning.
            /// </summary>
            private Vector2 rangecenter = Vector2.Zero;

            private float range = 70f;

            private bool rangeset;

            /// <summary>
            /// Pieces made by DeathParticle. DeSpawning moves, explodes and removes them, and the
            /// despawn ends when this list is empty.
            /// </summary>
            private List<Particle> deathparticles = new List<Particle>();

            public bool grayscaled;

            /// <summary>
            /// Shared texture, loaded by InitExchikke for type 1, subtype 0, version 3 and kept
            /// static for all instances.
            /// </summary>
            public static Texture2D meteor;

            private float shootangle;

            private SoundEffectInstance sound;

            public bool shadow;

            public bool exalted;

            private float exalteddashtimer;

            private bool exalteddashed;

            private int exploderadius;

            public bool differenthard;

            public int hardtype;

            public int hardsubtype;

            public int hardversion;

            /// <summary>
            /// Finds a spawn point near spawnposition. If that works, it sets up the enemy and adds
            /// it to enemies when it is vertically on the play field or the level loops vertically.
            /// With layer true it is inserted at index 0 instead of appended. shootangle and the
            /// aura lists are set even when spawning failed.
            /// </summary>
            public Exchikke(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                position = FindSpawnPoint(spawnposition, true);
                enemytype = type;
                if (!couldnotspawn)
                {
                    isDashing = false;
                    nextversion = GetUpgradeVersion(nextversion);
                    version = nextversion;
                    InitExchikke(type, subtype);
                    if ((position.Y > 0f && position.Y < (float)playheight) || loopvertically)
                    {
                        if (layer)
                        {
                            // Inserting at the front of enemies instead of adding to the end is
                            // the only difference the layer flag makes.
                            enemies.Insert(0, this);
                        }
                        else
                        {
                            enemies.Add(this);
                        }
                    }
                    Init();
                }
                shootangle = AngleTo(position, GetNearestPlayer(position));
                auraparticles = new List<Particle>();
                auraparticles2 = new List<Particle>();
            }

            public override void Init()
            {
                base.Init();
            }

            /// <summary>
            /// Counts spawnframe up until 20. InitExchikke starts it at -1 to -9, so the spawn
            /// phase lasts 21 to 29 frames and enemies spawned together do not finish at the same
            /// moment.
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
            /// Sets hitpoints, drops, colour, graphic type and flags from type and subtype. Types 4
            /// and 5 become shadow and exalted unless version is 3; both then reset version to 0.
            /// Other types adjust nextversion on their own. The second block after the type
            /// branches then overrides hitpoints and graphics for types 1 to 3.
            /// </summary>
            private void InitExchikke(int type, int subtype)
            {
                exalted = false;
                shadow = false;
                huechange = false;
                ignorerandomcolor = false;
                if (type == 4 && version != 3)
                {
                    shadow = true;
                }
                if (type == 5 && version != 3)
                {
                    exalted = true;
                }
                // Shadow and exalted have the same stats: 50 hitpoints and a dropchance of 30. The
                // drop is picked 50/50 from their two-entry list, and shadowmetal drawing is used
                // unless the foreground is Noise.
                if (shadow)
                {
                    dropchance = 30;
                    hitpoints = 50;
                    ignorerandomcolor = true;
                    weapondroplist = new int[2]
                    {
                        0,
                        4
                    };
                    weapondrop = 0;
                    if (rand.Next(0, 2) == 0)
                    {
                        weapondrop = 4;
                    }
                    weapondropsublist = new int[2] { 1, 1 };
                    weapondropsub = 1;
                    version = 0;
                    if (bg.fgtype != ForegroundType.Noise)
                    {
                        shadowmetaldrawoverride = true;
                    }
                }
                else if (exalted)
                {
                    dropchance = 30;
                    hitpoints = 50;
                    ignorerandomcolor = true;
                    weapondroplist = new int[2]
                    {
                        0,
                        9
                    };
                    weapondrop = 0;
                    weapondropsub = 1;
                    // For exalted, the 50/50 pick sets weapondrop and weapondropsub together: 0
                    // with sub 1, or 9 with sub 2.
                    if (rand.Next(0, 2) == 0)
                    {
                        weapondrop = 9;
                        weapondropsub = 2;
                    }
                    weapondropsublist = new int[2] { 1, 2 };
                    version = 0;
                    if (bg.fgtype != ForegroundType.Noise)
                    {
                        shadowmetaldrawoverride = true;
                    }
                }
                else if (type == 0)
                {
                    version = nextversion;
                    if (version == 2)
                    {
                        version = 1;
                    }
                    hitpoints = 20 + version * 15;
                    weapondrop = 0;
                    if (version == 1)
                    {
                        huechange = true;
                        color = new Color(1f, 0f, 1f);
                    }
                    // new int[1] is a one-entry list holding 0.
                    weapondroplist = new int[1];
                    weapondropsublist = new int[2] { 1, 1 };
                    dropchance = 20;
                    weapondropsub = 1;
                    aurasize = 1.3f;
                }
                else if (type == 1)
                {
                    version = nextversion;
                    dropchance = 40;
                    // The drop is indexed by subtype, so type 1 needs subtype 0, 1 or 2; any other
                    // value throws IndexOutOfRangeException.
                    int[] dropweapons = new int[3] { brickwidth, 4, 6 };
                    int[] ammodivisors = new int[3] { 2, 2, 2 };
                    weapondrop = dropweapons[subtype];
                    // At version 2, subtypes 1 and 2 have a 50% chance of an alternative drop, and
                    // their drop list gets both weapons.
                    if (version == 2 && subtype == 1 && rand.Next(0, 2) == 0)
                    {
                        weapondrop = 107;
                    }
                    if (version == 2 && subtype == 2 && rand.Next(0, 2) == 0)
                    {
                        weapondrop = 9;
                    }
                    if (version == 2 && subtype == 1)
                    {
                        weapondroplist = new int[2] { 4, 107 };
                    }
                    else if (version == 2 && subtype == 2)
                    {
                        weapondroplist = new int[2] { 6, 9 };
                    }
                    else
                    {
                        weapondroplist = new int[1] { weapondrop };
                    }
                    // A brickwidth drop halves dropchance, from 40 to 20.
                    if (weapondrop == brickwidth)
                    {
                        dropchance /= 2;
                    }
                    ammodrop = maxammo / ammodivisors[subtype];
                    aurasize = 1.5f;
                    if (subtype == 0)
                    {
                        lavaimmune = true;
                    }
                    if (subtype == 0 && version == 3)
                    {
                        meteor = Content.Load<Texture2D>("bosses\\krijylmeteor");
                    }
                }
                else if (type == 2)
                {
                    // Type 2 has no version 1, which drops to 0. The drop is 100 one time in
                    // three, otherwise 2; the sub value 1 is only set for drop 2 at version above
                    // 0.
                    version = nextversion;
                    if (version == 1)
                    {
                        version = 0;
                    }
                    weapondroplist = new int[2] { 2, 100 };
                    weapondropsublist = new int[2]
                    {
                        (version > 0) ? 1 : 0,
                        0
                    };
                    dropchance = 100;
                    weapondrop = 2;
                    if (rand.Next(0, 3) == 0)
                    {
                        weapondrop = 100;
                    }
                    else if (version > 0)
                    {
                        weapondropsub = 1;
                    }
                    exploderadius = 150;
                    ammodrop = maxammo / 3;
                    aurasize = 1.5f;
                    ignorerandomcolor = true;
                    criticalmessagewhenfrozen = true;
                }
                else if (type == 3)
                {
                    // Type 3 versions above 1 are clamped to 1, and only version 1 dashes. Version
                    // 0 has an empty drop list and dropchance 0.
                    replacedshots = new int[0];
                    version = nextversion;
                    if (version >= 1)
                    {
                        version = 1;
                        isDashing = true;
                    }
                    if (version > 0)
                    {
                        weapondroplist = new int[1] { 101 };
                        weapondrop = 101;
                        dropchance = 30;
                    }
                    else
                    {
                        weapondroplist = new int[0];
                        weapondrop = 101;
                        dropchance = 0;
                    }
                    genericammodrop = maxammo / 6;
                    ammochance = 40;
                    // Hitpoints are 20 or 40 here and are halved further down for non-shadow,
                    // non-exalted type 3, which gives 10 or 20.
                    hitpoints = 20 + version * 20;
                }
                enemytype = type;
                element = subtype;
                attackcounter = 1;
                graphictype = 0;
                interactWithPerbegs = true;
                perbegHitbox = new Rectangle(-16, -16, 32, 32);
                // Type 1 looks up its graphic and colour in a table by subtype and version%3.
                // Example: subtype 1 at version 2 gives graphictype 1 and pure blue. Version 3
                // wraps to column 0, which gives a white colour.
                if (type == 1)
                {
                    // This overrides any hitpoints set above: 30+10*version for type 1.
                    hitpoints = 30 + version * 10;
                    int[,] graphictypes = new int[3, 3]
                    {
                        { 1, 3, 3 },
                        { 2, 3, 1 },
                        { 3, 1, 2 }
                    };
                    Color[,] colors = new Color[3, 3]
                    {
                        { Color.White, new Color(0f, 1f, 0f), new Color(1f, 1f, 0f) },
                        { Color.White, new Color(0f, 0f, 1f), new Color(0f, 0f, 1f) },
                        { Color.White, new Color(0.5f, 0.5f, 1f), new Color(0f, 0f, 1f) }
                    };
                    graphictype = graphictypes[subtype, version % 3];
                    color = colors[subtype, version % 3];
                    if (version > 0)
                    {
                        huechange = true;
                    }
                }
                else if (type == 2)
                {
                    hitpoints = 25;
                    graphictype = 4;
                }
                else if (type == 3 && !shadow && !exalted)
                {
                    graphictype = 5;
                    hitpoints /= 2;
                }
                // A negative start staggers the spawn phase counted up in Spawning.
                spawnframe = -rand.Next(1, 10);
            }

            /// <summary>
            /// Stops the sound, then chooses the death effect. Ordinary exchikke below version 3
            /// are split into four pieces. Shadow and exalted ones burst into particles instead.
            /// </summary>
            public override void Death()
            {
                if (sound != null)
                {
                    sound.Stop();
                }
                // No pieces for a type 2 that was not crushed, a Dayelo, type 0 version 2, shadow,
                // exalted, or version 3 and above.
                if (enemytype != 2 || crushed)
                {
                    if (!isDayelo)
                    {
                        if (enemytype != 0 || version != 2)
                        {
                            if (!shadow && !exalted && version < 3)
                            {
                                // spawnframe is reused here as the despawn timer. A slice gives 50
                                // frames of drift before the pieces fall, anything else gives 20.
                                // It must be set before DeathParticle, which uses it for the slice
                                // slowdown.
                                if (CheckCollisionInfo("slice") > 0)
                                {
                                    spawnframe = 50;
                                }
                                else
                                {
                                    spawnframe = 20;
                                }
                                for (int i = 0; i < 4; i++)
                                {
                                    DeathParticle(Vector2.Zero, i);
                                }
                            }
                        }
                    }
                }
                // Shadow burst: four black smoke puffs and 33 sparks fired in random directions.
                if (shadow)
                {
                    Color color = Color.Red;
                    // For element 1, the spark hue cycles with totalframes. Example: totalframes
                    // 100 gives 100*2-40=160 degrees, so hue 1-160/360, about 0.556. Randomized
                    // overrides this with a random hue.
                    if (element == 1)
                    {
                        color = HSV(1f - ((int)(totalframes % 180uL) * 2 - 40) / 360f, 1f, 1f, 1f);
                    }
                    if (Enemy.Randomized)
                    {
                        color = HSV(GetRandomHue(), 1f, 1f, 1f);
                    }
                    for (int j = 0; j < 4; j++)
                    {
                        new Particle(position, Vector2.Zero, 12, 6f, 8f, Color.Black, Color.TransparentBlack, 0f, 50, 5).draw = true;
                    }
                    for (int k = 0; k < 33; k++)
                    {
                        float rotation = RandAngle();
                        new Particle(position, AngleToVector(rotation) * RandUnit() * 6f, 11, 1f, 1f, color, new Color(color, 0), 0f, rand.Next(30, 50), new Vector2(1f, 1f), new Vector2(1f, 0f), rotation, 5);
                    }
                }
                if (exalted)
                {
                    // These colour values are computed and then discarded. Exalted sparks always
                    // use white fading to yellow.
                    if (element == 1)
                    {
                        _ = HSV(1f - ((int)(totalframes % 180uL) * 2 - 40) / 360f, 1f, 1f, 1f);
                    }
                    if (Enemy.Randomized)
                    {
                        _ = HSV(GetRandomHue(), 1f, 1f, 1f);
                    }
                    for (int l = 0; l < 1; l++)
                    {
                        new Particle(position, Vector2.Zero, 4, 3f, 6f, Color.White, Color.TransparentWhite, 0f, 50, 0).draw = true;
                    }
                    for (int m = 0; m < 23; m++)
                    {
                        float rotation2 = RandAngle();
                        new Particle(position, AngleToVector(rotation2) * RandUnit() * 8f, 2, 3f, 3f, Color.White, Color.Yellow, 0f, rand.Next(40, 50), new Vector2(1f, 1f), new Vector2(1f, 0f), rotation2, 0);
                    }
                }
                base.Death();
            }

            /// <summary>
            /// Makes one death piece, using graphicid to select which piece, with a life of 290 to
            /// 299 frames. It is added to deathparticles for DeSpawning to handle.
            /// </summary>
            private void DeathParticle(Vector2 offset, int graphicid)
            {
                Particle particle = new Particle(position + offset, Vector2.Zero, -1, 1f, 1f, Color.White, Color.White, 0f, rand.Next(290, 300), Vector2.One, Vector2.One, 0f, 0);
                particle.rect = new Rectangle(0, 0, 0, 0);
                particle.graphic = graphicid;
                // Death always passes a zero offset, so the half-turn flip only happens for
                // callers that pass a downward offset.
                if (offset.Y > 1f)
                {
                    particle.angle += (float)Math.PI;
                }
                // When sliced, pieces 0 and 1 move up-left and pieces 2 and 3 move down-right. The
                // acceleration brings them to rest in spawnframe+10 frames. Example: with
                // spawnframe 50, piece 0 starts at (-0.5,-0.3) and stops after 60 frames.
                if (CheckCollisionInfo("slice") > 0)
                {
                    if (graphicid == 0 || graphicid == 1)
                    {
                        particle.speed.Y = -1f;
                    }
                    else
                    {
                        particle.speed.Y = 1f;
                    }
                    particle.speed.X = particle.speed.Y / 2f;
                    particle.speed.Y *= 0.3f;
                    particle.acceleration = -particle.speed / (float)(spawnframe + 10);
                }
                else
                {
                    // Without a slice, pieces carry half the knockback. Their spin follows
                    // knockback.X/4, clamped to ±1 and scaled to at most ±0.07 per frame.
                    particle.rotationspeed = MathHelper.Clamp(knockback.X / 4f, -1f, 1f) * 0.07f;
                    particle.speed = knockback / 2f;
                }
                deathparticles.Add(particle);
            }

            /// <summary>
            /// Runs once per despawn frame. It stops the sound, may respawn a training dasher or a
            /// gas cloud, and then runs one despawn style: underwater pop, explosion, plain
            /// countdown, or animating the death pieces.
            /// </summary>
            public override void DeSpawning()
            {
                if (sound != null)
                {
                    sound.Stop();
                }
                // In training, a type 3 killed more than 1600 pixels right of the camera, without
                // hit type 9, respawns at the position of the farthest other type 3 within 300.
                // The check runs on the frame spawnframe equals 20. This one is skipped because
                // its distance 0 is not greater than the starting 0.
                if (enemytype == 3 && training && spawnframe == 20 && position.X - camera > 1600f && lasthittype != null)
                {
                    if (lasthittype != null && !((IEnumerable<int>)lasthittype).Contains(9))
                    {
                        int farthestindex = -1;
                        float farthestdistance = 0f;
                        for (int i = 0; i < ((IEnumerable<Enemy>)enemies).Count<Enemy>(); i++)
                        {
                            if (enemies[i] is Exchikke && enemies[i].enemytype == 3)
                            {
                                float distance = Distance(position, enemies[i].position);
                                if (distance < 300f && distance > farthestdistance)
                                {
                                    farthestdistance = distance;
                                    farthestindex = i;
                                }
                            }
                        }
                        if (farthestindex >= 0)
                        {
                            // In the object initializer, the right-hand rangecenter is the dying
                            // enemy's own, so the replacement keeps the same range centre.
                            new Exchikke(3, 0, enemies[farthestindex].position, true)
                            {
                                rangecenter = rangecenter,
                                rangeset = true
                            };
                        }
                    }
                }
                // A type 2 above version 0 leaves a gas cloud on its first despawn frame, unless a
                // Maszylg is present or the game is Randomized. The 150 argument is halved to 75
                // underwater.
                if (enemytype == 2 && version > 0 && spawnframe == 20)
                {
                    bool maszylgpresent = false;
                    for (int i = 0; i < ((IEnumerable<Enemy>)enemies).Count<Enemy>(); i++)
                    {
                        if (enemies[i] is Maszylg)
                        {
                            maszylgpresent = true;
                            break;
                        }
                    }
                    float cloudscale = 1f;
                    if (underwater)
                    {
                        cloudscale = 0.5f;
                    }
                    if (!maszylgpresent && !Randomized)
                    {
                        new KumaloGasCloud(position, Vector2.Zero, 300, 150f * cloudscale, this);
                    }
                }
                // Underwater, type 2 pops in bubbles and sparks with a screen shake, and ends its
                // despawn on this same frame.
                if (enemytype == 2 && underwater)
                {
                    for (int i = 0; i < 20; i++)
                    {
                        CavitationBeam.Bubble(position, AngleToVector(RandAngle()) * RandUnit() * 2f, (float)rand.NextDouble(), true);
                    }
                    for (int i = 0; i < 8; i++)
                    {
                        new Particle(position, Vector2.Zero, 3, 0f, (float)rand.NextDouble() * 3f + 1f, new Color((byte)255, (byte)rand.Next(100, 255), (byte)100), Color.Black, 0f, rand.Next(30, brickheight), new Vector2(1f, 0.5f), new Vector2(1f, 0.5f), RandAngle());
                    }
                    ShakeScreen(30, 3f);
                    spawning = false;
                }
                else if (enemytype == 2 && !crushed && (!isDayelo || hitpoints <= 0))
                {
                    if (version == 0)
                    {
                        ExplodeDespawning(isExploderExchikke: true, Color.Red, ParticleSp.FireColor.Orange, 110f, -2);
                    }
                    else
                    {
                        ExplodeDespawning(isExploderExchikke: true, Color.White, ParticleSp.FireColor.Green, 110f, -2);
                    }
                }
                else if (isDayelo || shadow || exalted)
                {
                    // Dayelo, shadow and exalted have no pieces, so they just count spawnframe
                    // down to 0.
                    spawnframe--;
                    if (spawnframe <= 0)
                    {
                        spawning = false;
                    }
                }
                else
                {
                    // The loop runs backwards so RemoveAt does not skip the next piece.
                    spawnframe--;
                    for (int index = ((IEnumerable<Particle>)deathparticles).Count() - 1; index >= 0; index--)
                    {
                        // When the countdown reaches 0, each piece gets a random push, gravity of
                        // 0.13 and extra spin, so sliced pieces drift first and then fall.
                        if (spawnframe == 0)
                        {
                            deathparticles[index].speed += AngleToVector(RandAngle()) * 0.4f;
                            deathparticles[index].acceleration.Y = 0.13f;
                            deathparticles[index].rotationspeed += RandUnit() * 0.02f;
                        }
                        // After the countdown, any piece that TerrainCheckCamera reports at its
                        // position is deleted.
                        if (TerrainCheckCamera(deathparticles[index].position) && spawnframe < 0)
                        {
                            deathparticles[index].delete = true;
                        }
                        // Pieces deleted for any reason burst into four shrinking fire puffs
                        // lasting 10, 15, 20 and 25 frames, with an explosion sound, and are
                        // removed from the list.
                        if (!deathparticles[index].delete)
                        {
                            continue;
                        }
                        for (int p = 0; p < 4; p++)
                        {
                            ParticleSp particleSp = new ParticleSp(ParticleSpType.Fire);
                            particleSp.position = deathparticles[index].position + AngleToVector(RandAngle()) * 8f;
                            particleSp.speed = AngleToVector(RandAngle()) * RandUnit();
                            particleSp.scale = Vector2.One * (1f + (float)rand.NextDouble()) / 2f;
                            particleSp.angle = RandAngle();
                            particleSp.deletetime = p * 5 + 10;
                            particleSp.scaleadd = -particleSp.scale / particleSp.deletetime;
                        }
                        Sound.Play("explode", 0.5f, 0.7f + RandUnit() * 0.1f, true, deathparticles[index].position);
                        deathparticles.RemoveAt(index);
                    }
                    // The despawn ends once every piece is gone. This happens on the first frame
                    // when Death made no pieces.
                    if (((IEnumerable<Particle>)deathparticles).Count() == 0)
                    {
                        spawning = false;
                    }
                }
            }
        }
    }
}
