/*
 * Defines a walking enemy built from a head half and a pants half, a plasma shot that splits when
 * it hits terrain, and the setup of a large boss. The walker drops any knockback pushing into a
 * surface it hits and turns away from walls. Its editor option number picks both its facing and
 * which halves exist, and its Draw methods place the two halves on one sprite sheet. Each shot
 * carries a split count that is spent one level per terrain hit until the shots are deleted. The
 * boss constructor loads its textures, sounds, chains and health bar, and adds itself to the enemy
 * list.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using static kitty.Main;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class Nabbel : Enemy
        {
            /// <summary>
            /// Runs the base ceiling handling first, then clears only negative (upward) knockback,
            /// so a push toward the ceiling it just hit does not carry on.
            /// </summary>
            public override void HitTop()
            {
                base.HitTop();
                if (knockback.Y < 0)
                {
                    knockback.Y = 0;
                }
            }
            /// <summary>
            /// direction is set before the base handler runs so the enemy faces away from the wall.
            /// Only the knockback component pointing into that wall is cleared. Example: side = 1
            /// gives direction -1, clears any positive knockback.X and sets collidedright.
            /// </summary>
            public override void HitSide(int side)
            {
                direction = -side;
                base.HitSide(side);
                if (Math.Sign(knockback.X) == side)
                {
                    knockback.X = 0;
                }
                if (side == -1)
                    collidedleft = true;
                if (side == 1)
                    collidedright = true;
            }
            /// <summary>
            /// After landing, vertical speed is set to a small downward value of 1 and any downward
            /// knockback is dropped; upward knockback is kept.
            /// </summary>
            public override void HitBottom()
            {
                base.HitBottom();
                speed.Y = 1;
                if (knockback.Y > 0)
                {
                    knockback.Y = 0;
                }
            }
            /// <summary>
            /// Samples the edge of the box from x -20 to 20 and y -40 to 50 (Rectangle Right and
            /// Bottom are X+Width and Y+Height) every 2 units, with inclusive ends. That gives 21 x
            /// 2 points on the top and bottom edges and 46 x 2 on the sides, 134 in all, and each
            /// corner appears twice.
            /// </summary>
            public override List<Vector2> GetPositionList()
            {
                List<Vector2> outline = new List<Vector2>();
                var bounds = new Rectangle(-20, -40, 40, 90);
                for (int i = bounds.Left; i <= bounds.Right; i += 2)
                {
                    outline.Add(new Vector2(i, bounds.Top));
                    outline.Add(new Vector2(i, bounds.Bottom));
                }
                for (int i = bounds.Top; i <= bounds.Bottom; i += 2)
                {
                    outline.Add(new Vector2(bounds.Left, i));
                    outline.Add(new Vector2(bounds.Right, i));
                }


                return outline;
            }
            public override void Delete()
            {
                base.Delete();
            }

            /// <summary>
            /// Lifts the head 30 units only when the pants half is drawn too. A full body therefore
            /// draws its halves 60 units apart, while a lone head sits at position.
            /// </summary>
            float GetHeadOffset()
            {
                if (isPants)
                {
                    return -30;
                }
                return 0;
            }
            /// <summary>
            /// Mirror of GetHeadOffset: pants drop 30 units only when a head half is present.
            /// </summary>
            float GetPantsOffset()
            {
                if (isHead)
                {
                    return 30;
                }
                return 0;
            }

            /// <summary>
            /// The order matters because SetOptionNum decodes the index: even entries face left,
            /// odd entries face right, and index / 2 picks full (0), head (1) or pants (2).
            /// </summary>
            public override string[] GetOptionStrings()
            {
                return new string[]
                {
                    "Full, facing left",
                    "Full, facing right",
                    "Head, facing left",
                    "Head, facing right",
                    "Pants, facing left",
                    "Pants, facing right",
                };
            }

            /// <summary>
            /// Example: num = 5 is odd, so direction = 1. Because 5 / 2 = 2, isHead is cleared and
            /// only the pants remain, and editornameoffset becomes 32. Options 0 and 1 leave both
            /// flags as they were.
            /// </summary>
            public override void SetOptionNum(int num)
            {
                if (num % 2 == 0)
                {
                    direction = -1;
                }
                else
                {
                    direction = 1;
                }
                // The facing chosen above is inverted when the level is flipped horizontally, so a
                // flipped level mirrors the chosen direction.
                if (IsLevelFlippedHorizontally())
                {
                    direction *= -1;
                }

                // Only one flag is ever cleared here; the other keeps whatever value it already
                // had.
                if (num / 2 == 1)
                {
                    isPants = false;
                }

                if (num / 2 == 2)
                {
                    isHead = false;
                }

                // Options 2 to 5 are the single-half variants.
                if (num / 2 > 0)
                {
                    editornameoffset = 32;
                }

                base.SetOptionNum(num);
            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                float deathspin = 0f;
                // Steps through at most 5 sheet frames over a phase: the progress animframe /
                // phaselength is scaled to 0..4, capped at 4 and truncated. Example: animstart 8,
                // animdir 1 and animframe at half of phaselength gives 8 + 2 = 10.
                var frame = animstart[phasenum] + (int)Math.Min(animframe * 4f / phaselength, 4) * animdir[phasenum];

                if (frame == 12)
                {
                    frame = 4;
                }
                // A phase with animdir 0 always shows frame 8, whatever the computation above
                // produced.
                if (animdir[phasenum] == 0)
                {
                    frame = 8;
                }

                // While dead, the frame cycles through 4..11, one step per 3 death frames. The
                // rotation passed to DrawBasic grows by 1/8 per death frame.
                if (dead)
                {
                    frame = deathframe / 3 % 8 + 4;
                    deathspin = deathframe / 8f;
                }

            
                Color color;
                // Only exact versions 1 and 2 get the tinted colors here. Version 3 or higher
                // falls through to the default color, while DrawInEditor uses >= comparisons.
                if (version == 2)
                {
                    color = new Color(0, 0, 1, GetColorChangeAlpha());
                }
                else if (version == 1)
                {
                    color = new Color(0, 1, 0, GetDefaultAlpha());
                }
                else
                {
                    color = GetDefaultColor();
                }
                Vector2 offset = Vector2.Zero;
                // In phase 5 both halves shake. The offset angle advances 65 per tick of the field
                // this.frame, not the local frame. Its length is 5 x (1.5 - progress), so it
                // shrinks from 7.5 at the start of the phase to 2.5 at its end.
                if (phasenum == 5)
                {
                    offset = AngleToVector(this.frame * 65) * 5f * Math.Max(1.5f - (float)animframe / phaselength, 0);
                }

                // Head cells are 128x128, with frame % 8 as the column and frame / 8 as the row.
                // The scale grows from (0, 8), a thin tall line, at spawnframe 0 to (1, 1) at
                // spawnframe 20.
                if (isHead)
                {
                    DrawBasic(spriteBatch, texture[38], RoundVector(position + new Vector2(0, GetHeadOffset()) + offset), new Rectangle(frame % 8 * 128, frame / 8 * 128, 128, 128), deathspin, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7f), color,
                    flip);
                }
                if (isPants)
                {
                    // Pants cells are 128x64 and start at y 288. Example: frame 10 gives a source
                    // rect at (256, 352).
                    DrawBasic(spriteBatch, texture[38], RoundVector(position + new Vector2(0, GetPantsOffset()) + offset), new Rectangle(frame % 8 * 128, frame / 8 * 64 + 256 + 32, 128, 64), deathspin, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7f), color,
                 flip);
                }

            }

            /// <summary>
            /// The editor preview uses animframe directly as the sheet frame instead of the phase
            /// calculation. It scales the half offsets by size, so a full body keeps its layout at
            /// any preview size.
            /// </summary>
            public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
            {
                Color color;
                if (version >= 2)
                {
                    color = new Color(0, 0, 1, GetColorChangeAlpha());
                }
                else if (version >= 1)
                {
                    color = new Color(0, 1, 0, GetDefaultAlpha());
                }
                else
                {
                    color = GetDefaultColor();
                }
                // A positive direction means the sprite is mirrored.
                var flip = direction > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
                if (isHead)
                {
                    DrawBasic(spriteBatch, texture[38], position + new Vector2(0, GetHeadOffset() * size), new Rectangle(animframe % 8 * 128, animframe / 8 * 128, 128, 128), 0, Vector2.One * size, color,
                   flip);
                }
                if (isPants)
                {
                    DrawBasic(spriteBatch, texture[38], position + new Vector2(0, GetPantsOffset() * size), new Rectangle(animframe % 8 * 128, animframe / 8 * 64 + 256 + 32, 128, 64), 0, Vector2.One * size, color,
                 flip);
                }
            }

            public override string[] GetAttackNames()
            {
                return new string[] { "0Dispersal Ring", "Bisection" };
            }
        }
        /// <summary>
        /// An enemy plasma shot that splits on terrain, or a reflected shot when isPlayerControlled
        /// is set. splittimes is how many more split levels remain.
        /// </summary>
        public class NabbelShot : EnemyShot
        {
            int splittimes;
            int shotcolor;

            /// <summary>
            /// Terrain is ignored until this counts down to 0 at the end of Update, which means for
            /// the first 3 updates. Children created at the impact point can therefore move off it
            /// before they can split again.
            /// </summary>
            int nocollidetimer = 3;

            int frame;

            float flashtimer;

            public NabbelShot(Vector2 position, Vector2 speed, int splittimes, int shotcolor, Enemy owner, bool sound)
            {
                this.owner = owner;
                this.position = position;
                this.speed = speed;
                this.splittimes = splittimes;
                this.shotcolor = shotcolor;

                // A random start in [0, 1) keeps shots created together from flashing in step.
                flashtimer = (float)rand.NextDouble();


                float dir = AngleTo(Vector2.Zero, speed);
                // Spawns 5 + 5 x splittimes particles in a disc of radius up to 1. The disc is
                // stretched to 32 by 32, or 32 by 64 for splitting shots, then rotated to the
                // travel angle, and the particles are sent forward along it.
                for (int i = 0; i < 5 + splittimes * 5; i++)
                {
                    Vector2 offset = AngleToVector(RandAngle()) * RandUnit();
                    offset *= new Vector2(32, splittimes > 0 ? 64 : 32);
                    offset = RotateVectorAroundPoint(offset, Vector2.Zero, dir);
                    new Particle(position + offset, AngleToVector(dir) * (float)rand.NextDouble() * 5, 3, 1, 0, Color.White, Color.White, 0, rand.Next(10, 20), new Vector2(0.2f, 1), new Vector2(0.2f, 1), dir);

                }

                // Splitting shots play the sound a second time with a different third argument.
                if (sound)
                {
                    Sound.Play("plasmatornado", 1, 1, position: position);
                    if (splittimes > 0)
                        Sound.Play("plasmatornado", 1, 0.5f, position: position);
                }


                // Init runs last so it sees the fields set above.
                Init();
            }
            public override void Update()
            {
                frame++;
                base.Update();

                // On a terrain hit after the grace period, the shot always deletes itself and may
                // first replace itself with children turned back around 180 degrees.
                if (TerrainCheckCamera(position) && nocollidetimer <= 0)
                {
                    if (splittimes > 0)
                    {
                        // Level 3 or more makes three children at 150, 180 and 210 degrees from
                        // the current speed, each with splittimes 2, not splittimes - 1. Because i
                        // takes only -2, 0 and 2, only the middle child plays a sound. Over
                        // further hits a level-3 shot becomes 3, then 6, then 12 shots.
                        if (splittimes >= 3)
                        {
                            for (int i = -2; i <= 2; i += 2)
                            {
                                new NabbelShot(position, RotateVectorAroundPoint(speed, Vector2.Zero, MathHelper.ToRadians(180 + 15 * i)), 2, shotcolor, owner, i == 1 || i == 0).isPlayerControlled = isPlayerControlled;
                            }
                        }
                        else
                            for (int i = -1; i <= 1; i += 2)
                            {
                                // Levels 1 and 2 make two children at 145 and 215 degrees with one
                                // level less, and only the i = 1 child plays a sound. A level-0
                                // shot just disappears.
                                new NabbelShot(position, RotateVectorAroundPoint(speed, Vector2.Zero, MathHelper.ToRadians(180 + 35 * i)), splittimes - 1, shotcolor, owner, i > 0).isPlayerControlled = isPlayerControlled;
                            }
                    }
                    delete = true;
                }

                // Splitting shots hit with three circles instead of one, spaced 15 units apart
                // across the travel direction.
                int width = 0;
                if (splittimes > 0)
                {
                    width = 1;
                }

                Vector2 offset = speed;
                offset.Normalize();
                offset = RotateVectorAroundPoint(offset, Vector2.Zero, MathHelper.ToRadians(90));
                bool collided = false;
                int damage = 5;
                // Shots from a version-3 owner deal 10 instead of 5.
                if (owner != null && owner.version == 3)
                {
                    damage = 10;
                }
                for (int i = -width; i <= width; i++)
                {
                    // Reflected shots hit enemies for reflectdamage x (1 + splittimes), and any
                    // result other than Miss counts as a hit. Otherwise the shot counts as hit
                    // only when the player check returns 2.
                    if (isPlayerControlled)
                        collided |= CollisionRadiusEnemy(position + offset * i * 15, 10, reflectdamage * (1 + splittimes), shotid, shottypes) != Main.DamageRet.Miss;
                    else
                        collided |= CollisionRadiusPlayer(position + offset * i * 15, 10, damage, owner) == 2;


                    // The lane index i shifts the particle timing, so the side lanes do not emit
                    // on the same frame as the centre.
                    if (splittimes >= 3 && (frame + i + 3) % 3 == 0)
                    {
                        new Particle(position + offset * i * 15 + AngleToVector(RandAngle()) * 15, Vector2.Zero, 5, 0.7f, 0, Color.White, HSV((float)rand.NextDouble(), 1, 1, 1), 0, 30, Vector2.Zero, Vector2.One * 1, 0, 3);
                    }
                    if (splittimes >= 2 && (frame + i + 3) % 4 == 0)
                    {
                        new Particle(position + offset * i * 15 + AngleToVector(RandAngle()) * 15, Vector2.Zero, 2, 0.5f, 0, Color.White, Color.White, RandUnit() * 3, 30);
                    }

                }
                nocollidetimer--;
                // && binds tighter than ||. The shot is removed when it is outside 0..playheight
                // in a level that does not loop vertically, or more than 40 units outside the
                // camera's vertical view in a level that does, or when it has hit, or when it is
                // older than 400 frames.
                if ((position.Y > playheight || position.Y < 0) && !loopvertically || (position.Y > cameray + screenheight / camerazoom + 40 || position.Y < cameray - 40) && loopvertically || collided || frame > 400)
                {
                    delete = true;
                }

                // rand.Next(6, 10) returns 6 to 9, so each tick adds between 1/9 and 1/6. The
                // flash cycle therefore lasts 6 to 9 ticks and varies every tick. The value wraps
                // to stay in [0, 1).
                flashtimer += 1f / rand.Next(6, 10);
                if (flashtimer >= 1f)
                {
                    flashtimer--;
                }
            }

            /// <summary>
            /// Left empty. The shot is drawn through DrawSpecial and DrawTrail.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {

            }



            /// <summary>
            /// The sprite depends on the level: 2 or more uses a 64x36 strip of 4 frames that
            /// advances every 4 ticks, 1 uses a 64x32 cell and 0 a 32x32 cell. The flash row sits
            /// 40 pixels lower, and the sprite is rotated to the travel angle plus 90 degrees.
            /// </summary>
            public void DrawNabbelShot(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Color c)
            {
                Rectangle sourcerect;
                if (splittimes >= 2)
                {
                    sourcerect = new Rectangle(608 + frame / 4 % 4 * 64, 128, 64, 36);
                }
                else if (splittimes == 1)
                {
                    sourcerect = new Rectangle(512, 128, 64, 32);
                }
                else
                {
                    sourcerect = new Rectangle(576, 128, 32, 32);

                }

                if (flashtimer >= 0.5f)
                {
                    sourcerect.Y += 40;
                }

                DrawBasicLooped(spriteBatch, texture[38], position,
                    sourcerect, AngleTo(Vector2.Zero, speed) + MathHelper.PiOver2, Vector2.One,
                    c);
            }

            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix)
            {
                Color drawcolor;


                // Reflected shots always use index 3. Shots of level 3 or more, or from a
                // version-3 owner, cycle through 0..3, changing every 10 frames. Any other index
                // outside 1..3 draws red.
                int colorindex = shotcolor;
                if (isPlayerControlled)
                {
                    colorindex = 3;  
                }
                else if (splittimes > 2 || owner != null && owner.version == 3)
                {
                    colorindex = (frame / 10 % 4);
                }

                if (colorindex == 1)
                {
                    drawcolor = new Color(0f, 1f, 0f);
                }
                else if (colorindex == 2)
                {
                    drawcolor = new Color(0f, 0f, 1f);
                }
                else if (colorindex == 3)
                {
                    drawcolor = new Color(0f, 1f, 1f);
                }
                else
                {
                    drawcolor = new Color(1f, 0f, 0f);
                }

                // Opens and closes its own batch around the effect pass with the camera matrix.
                // The pass End must come before the effect End and the batch End, in reverse order
                // of the Begins.
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                enemyEffectH.Begin();
                enemyEffectH.CurrentTechnique.Passes[0].Begin();

                DrawNabbelShot(spriteBatch, texture, shottexture, drawcolor);
                enemyEffectH.CurrentTechnique.Passes[0].End();
                enemyEffectH.End();

                spriteBatch.End();
            }
            /// <summary>
            /// Uses the same index rules as DrawSpecial with a different palette. It draws into a
            /// batch the caller already has open.
            /// </summary>
            public override void DrawTrail(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 positionadd)
            {
                int colorindex = shotcolor;
                Color drawcolor;
                if (isPlayerControlled)
                {
                    colorindex = 3;
                }
                else if (splittimes > 2 || owner != null && owner.version == 3)
                {
                    colorindex = (frame / 10 % 4);
                }

                if (colorindex == 1)
                {
                    drawcolor = new Color(0f, 1f, 1f);
                }
                else if (colorindex == 2)
                {
                    drawcolor = new Color(1f, 1f, 0f);
                }
                else if (colorindex == 3)
                {
                    drawcolor = new Color(0f, 0.5f, 0f);
                }
                else
                {
                    drawcolor = new Color(1f, 0f, 1f);
                }
                // position and flashtimer are changed only for this draw and then restored. The
                // trail is offset by positionadd and always uses the non-flash row, and the shot's
                // real state is left unchanged.
                var oldposition = position;
                var oldflashtimer = flashtimer;
                position += positionadd;
                flashtimer = 0;
                DrawNabbelShot(spriteBatch, texture, shottexture, drawcolor);
                position = oldposition;
                flashtimer = oldflashtimer;

            }
        }
        public partial class GigaDengrahx : Enemy
        {
            Texture2D[] tex;

            public bool riding;

            bool faceBroken;
            bool isInside;
            bool insidefade;
            bool secondphase;
            bool onground = true;
            float insidepercent;

            int enemiesspawned;

            public float fuel = 1;

            float enemyspawnglow;

            int facebrokenframes;

            GigaDengrahxCrystal core;
            Effect fx;

            public Vector2 headpos;
            /// <summary>
            /// Head position relative to the boss; the joints, the head and the chain anchors all
            /// start here.
            /// </summary>
            Vector2 defaultheadpos = new Vector2(150, -120);

            Vector2 jointpos1, jointpos2;

            public float mouthangle;
            public float mouthopen;
            public float mouthextendpercent;

            bool ridable;
            float teleportpercent;
            bool teleporting;

            bool settexture;

            int sparkhitpoints;
            int sparkmaxhp;
            bool sparkactive;
            int sparkregentime;
            float sparksize;

            int mouthhitid;
            int flamehitid;
            public bool broken;

            int missiledelay;
            SoundEffectInstance[] sounds;
            float[] soundpitches;
            float[] soundpitchtargets;


            float shieldflashpercent;
            public float crushershake;

            int timesincelastflamethrower;

            float laserpercent;
            float lasercharge;
            bool firinglaser;
            float laserangle;

            /// <summary>
            /// -1 is the starting value.
            /// </summary>
            public int explodetimer = -1;

            public GigaDengrahx(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                // In database mode the constructor returns at once, so only the field initializers
                // above take effect.
                if (inDatabase)
                {
                    return;
                }

                // Any upgrade level above 0 becomes 4, so the boss has only versions 0 and 4. Init
                // names version 0 "Giga Dengrahx" and every other version "Tera Dengrahx".
                version = GetUpgradeVersion(Enemy.nextversion);
                if (version > 0)
                {
                    version = 4;
                }
                enemytype = type;
                // The spawn point is tied to the current camera, 500 units to its right and 660
                // above the bottom of the play area.
                position.X = 500 + camera;
                position.Y = playheight - 360 - 300;

                burnresistant = true;

                // The texture slots are fixed: 0 to 2 are boss sheets, 3 is the core and 4 is
                // shrapnel.
                tex = new Texture2D[5];
                tex[0] = Content.Load<Texture2D>("bosses/gigadengrahx");
                tex[1] = Content.Load<Texture2D>("bosses/gigadengrahx2");
                tex[2] = Content.Load<Texture2D>("bosses/gigadengrahx3");
                tex[3] = Content.Load<Texture2D>("bosses/fortressvirs-core");
                tex[4] = Content.Load<Texture2D>("bosses/gigadengrahxshrapnel");

                fx = Content.Load<Effect>("gigafx");

                player.direction = -1;

                processoffscreen = true;
                hitpoints = 1300;
                direction = 1;
                diesfrombottom = false;
                diesfromtop = false;

                immunetostomp = true;

                drawOnTop = true;

                mouthangle = 0;
                mouthextendpercent = 0;
                mouthopen = 0;
                teleportpercent = 1;

                jointpos1 = defaultheadpos;
                jointpos2 = defaultheadpos;
                headpos = defaultheadpos;

                freezeimmune = true;
                action = Action.Appear;

                negativelightning = new List<ParticleSp>();
                positivelightning = new List<ParticleSp>();
                positiveparticles = new List<Particle>();


                mouthhitid = NewShotID();
                flamehitid = NewShotID();

                FortressVirs.initspawner = true;

                sparkactive = true;
                sparkregentime = 0;
                sparkmaxhp = 200;
                sparkhitpoints = sparkmaxhp;
                sparksize = 1;

                // Halving the drain also raises the threshold. Example: a drain of 0.2 becomes
                // 0.1, giving a threshold of 0.9.
                bosscombothresholddrain /= 2;
                bosscombothreshold = 1 - bosscombothresholddrain;


                // Two collision circles start with radius 0 at zero offset.
                collisionoffset = new List<Vector2>();
                collisionradius = new List<int>();

                collisionradius.Add(0);
                collisionradius.Add(0);

                collisionoffset.Add(Vector2.Zero);
                collisionoffset.Add(Vector2.Zero);


                // The three sound arrays run in parallel, one slot per looping sound.
                sounds = new SoundEffectInstance[3];
                soundpitches = new float[3];
                soundpitchtargets = new float[3];

                sounds[0] = Sound.Play("tank", 0, 0, false, Vector2.Zero, true);

                sounds[1] = Sound.LoadAndPlay("gigadengrahx", 0, 0, false, Vector2.Zero, true);

                sounds[2] = Sound.Play("servoloop", 0, 0, false, Vector2.Zero, true);

                missiledelay = 120;

                player.position.Y -= 150;

                // Runs before this boss adds itself, so 0 means no other enemy is present.
                if (enemies.Count() == 0)
                {
                    endlesstimer.stop = true;
                }


                #region Spawning

                // Each per-chain array has one slot per chain and is indexed 0..count-1.
                int count = 3;
                headframe = new int[count];
                smallmouths = new Vector2[count];
                chains = new Tentacle[count];
                chainangles = new float[count];
                mouthattackpercent = new float[count];
                chainretracting = new bool[count];
                chainanimationtime = new float[count];
                smallmouthhitid = new int[count];
                for (int i = 0; i < count; i++)
                {
                    smallmouthhitid[i] = NewShotID();
                    mouthattackpercent[i] = 0;
                    chainretracting[i] = true;
                    Rectangle evenlink = new Rectangle(522, 728, brickheight, 49);
                    Rectangle oddlink = evenlink;
                    oddlink.Y += 49;

                    // Every chain is anchored at the default head point. Chain 0 gets 15 links and
                    // the others 14, and its links alternate between two 49-pixel-high source
                    // rects.
                    chains[i] = new Tentacle(position + defaultheadpos, whitepixel, evenlink, oddlink, evenlink, i == 0 ? 15 : 14, 0.1f, 0.005f, 0.02f, true, false, false);
                    // The chain's particle is taken out of particle3d, so that shared list no
                    // longer holds it.
                    particle3d.Remove(chains[i].particle);
                }

                #endregion

                Init();

                // Only when this boss is the sole enemy: song 6 is played if it is already
                // current, otherwise it is preloaded outside custom levels.
                if (Sound.currentsong == 6 && enemies.Count() == 0)
                {
                    Sound.MusicPlay(6, 2, 1, true, 240);
                }
                else if (!customlevel && enemies.Count() == 0)
                {
                    Sound.MusicPreLoad(6, 2, 300, 300);
                }



                // layer puts the boss at the front of the enemy list instead of the end.
                if (layer)
                {
                    enemies.Insert(0, this);
                }
                else
                {
                    enemies.Add(this);
                }
                DrawOnBottom();

                #region fight start
                // Starts the fight already inside the boss, with the core destroyed, the glass
                // broken and the boss ridable. The core is used right after LoadInside, so that
                // call must leave it non-null.
                if (Checkpoint.name == "RobotFight" && player.enemycontrolling == null)
                {
                    player.position.Y = 0;
                    player.position.X = 0;
                    camera = 0;
                    cameramove = 0;
                    player.control = false;
                    LoadInside();
                    insidepercent = 1;
                    core.hitpoints = 0;
                    core.dead = true;
                    core.shatterpercent = 1;

                    glassbroken = true;
                    glassbreakpercent = 1;
                    spawnframe = 19;
                    ridable = true;
                    UpdateInside();
                    missionStartScreen.End();
                    endlesstimer.stop = false;

                }
                else if (enemies.Count() == 1)
                {
                    endlesstimer.stop = true;
                    if (mission == lastmission)
                    {
                        player.position.X -= 200;
                        player.SetSpawnPosition(player.position);
                    }
                } 
                #endregion
            }

            public override void Init()
            {
                base.Init();
                if (version == 0)
                {
                    CreateHealthBar("Giga Dengrahx", false);
                }
                else
                {
                    CreateHealthBar("Tera Dengrahx", false);
                }
            }
            /// <summary>
            /// Skips the spawn-in by jumping straight to the final spawn frame.
            /// </summary>
            public override void Spawning()
            {
                spawnframe = 20;
                spawning = false;
            }
            /// <summary>
            /// The boss cannot die while the player controls it. While the player controls a
            /// FortressVirs, its hitpoints are held at 1 instead.
            /// </summary>
            public override void Death()
            {
                if (player.enemycontrolling == this)
                {
                    return;
                }

                else if (player.enemycontrolling != null && player.enemycontrolling is FortressVirs)
                {
                    hitpoints = 1;
                    return;
                }
                base.Death();
            }

            /// <summary>
            /// Clears the removal flags and runs Update, so the boss keeps acting instead of being
            /// taken away.
            /// </summary>
            public override void DeSpawning()
            {
                spawning = false;
                dead = false;
                delete = false;
                Update();
            }

            float[] mouthattackpercent;
            Tentacle[] chains;
            Vector2[] smallmouths;
            int[] smallmouthhitid;
            int[] headframe;
            public bool[] chainretracting;
            float[] chainanimationtime;
            float[] chainangles;

            public List<Particle> positiveparticles;


            public List<ParticleSp> positivelightning;
            public List<ParticleSp> negativelightning;
            public Action action;

            public int actiontimer;


            Vector2 teleportvector;

            /// <summary>
            /// All four AI delays start at 1.
            /// </summary>
            float ailaserdelay = 1, aimouthdelay = 1, aiteleportdelay = 1, aimovementdelay = 1;

            float aimovementoffset;

            int aiclawaim;

            bool glassbroken;
            public float glassbreakpercent;
            float eyeballteleport = 1;

            Konthet eyeball;
            bool eyeballteleported;
            int eyeballlasertimer;
            float eyeballangle;
        }
    }
}
