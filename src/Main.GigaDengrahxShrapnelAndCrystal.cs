/*
 * Runs three pieces of a boss fight: a barrier tint helper for the boss, falling debris shots, and
 * a laser-firing crystal enemy tied to the boss through `master`. Each debris frame applies
 * gravity and spin, tests a ring of points around the piece against terrain, bounces it with
 * impact sounds and shakes, and emits fire particles from opaque texels of its sprite. The crystal
 * stays pinned above the boss's inside rectangle while `invincible` is true. Once `invincible` is
 * false, its beams grow, it wanders around that rectangle, and it periodically splits and rotates
 * its beams while spawning pickups and Indmai through portals. Beam visuals go into the boss's
 * `positivelightning` and `negativelightning` lists, so the crystal must have a live master.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {

        public partial class GigaDengrahx : Enemy
        {

            public enum Action { None, Chomp, SlowChomp, SpawnEnemy, Appear, Dying, SuperLaser };

            /// <summary>
            /// Blends the boss's base barrier color toward a red-leaning tint as spark hitpoints
            /// drop. The base color is (1,1,white) for upgraded versions and (white,1,white)
            /// otherwise. Example with white = 0.5, version 0 and half spark health:
            /// Lerp((1,.5,.5), (.5,1,.5), 0.5) gives (0.75, 0.75, 0.5).
            /// </summary>
            Color GetBarrierColor(float white)
			{
                Color color;
				if (version > 0)
				{
                    color = new Color(1, 1, white);
                }
                else
                {
                    color = new Color(white, 1, white);
                }
				// The cast makes the division floating point, so a partly drained barrier gives a
				// fraction rather than truncating to zero.
				float barrierpercent = (float)sparkhitpoints / sparkmaxhp;
				// Outside of player control of a FortressVirs the ratio is forced to 1, so the
				// tint is always the plain base color.
				if (player.enemycontrolling == null || !(player.enemycontrolling is FortressVirs))
				{
					barrierpercent = 1;
				}
				color = Color.Lerp(new Color(1, white, white), color, barrierpercent);
				return color;
            }
        }
        

        /// <summary>
        /// Tumbling piece of boss debris that bounces off terrain under its own simple physics and
        /// draws a region of a texture at double scale.
        /// </summary>
        public class GigaDengrahxShrapnel : EnemyShot
        {
            Texture2D tex;
            /// <summary>
            /// Current draw angle in radians; Update adds `rotation` to it each frame, so
            /// `rotation` is the spin speed.
            /// </summary>
            float angle;
            float rotation;
            Rectangle graphic;
            Vector2 origin;
            int width;
            int height;

            /// <summary>
            /// Selects a different spin rule while the piece moves vertically; see the rotation
            /// update in Update.
            /// </summary>
            bool isSquareTop;

            /// <summary>
            /// `graphic` is the source rectangle in `tex` and `origin` is in its unscaled pixels.
            /// Width and height are doubled because DrawSpecial draws at scale 2, so the collision
            /// ring matches the drawn size. Init runs last, after every field is set.
            /// </summary>
            public GigaDengrahxShrapnel(Texture2D tex, Vector2 position, Vector2 speed, float angle, float rotation, Rectangle graphic, Vector2 origin, int width, int height, bool isSquareTop)
            {
                this.tex = tex;
                this.position = position;
                this.speed = speed;
                this.angle = angle;
                this.rotation = rotation;
                this.graphic = graphic;
                this.origin = origin;
                this.width = width * 2;
                this.height = height * 2;
                this.isSquareTop = isSquareTop;
                this.Init();
            }

            public override void Update()
            {
                base.Update();
                // Spin and gravity are applied before the terrain test, so the collision ring uses
                // this frame's angle.
                angle += rotation;
                speed.Y += 0.15f;

                Vector2 pushamount = Vector2.Zero;
                int num = 0;
                // Samples 180 points, every 2 degrees from 0 to 358, on an ellipse with half-axes
                // width/2 and height/2, rotated by the current angle.
                int stepamount = 2;
                for (int i = 0; i < 360; i+= stepamount)
                {
                    Vector2 checkpos = AngleToVector(MathHelper.ToRadians(i)) * new Vector2(width, height) / 2;
                    checkpos = RotateVectorAroundPoint(checkpos, Vector2.Zero, angle);
                    if (TerrainCheckCamera(position + checkpos))
                    {
                        // Summing the offsets of the buried points and dividing by their count
                        // gives the average direction, from the center, in which the piece touches
                        // terrain.
                        pushamount += checkpos;
                        num++;
                    }
                }
                if (num > 0)
                {
                    pushamount /= num;
                    Vector2 oldspeed = speed;
                    // The new velocity keeps the old speed times 0.999 but points from the average
                    // contact offset back toward the center, away from the terrain.
                    Vector2 newspeed = AngleToVector(AngleTo(pushamount, Vector2.Zero)) * Distance(Vector2.Zero, oldspeed) * 0.999f;
                    // Only 70% of the turn is applied each frame, which softens the bounce. The
                    // extra position step on the next line helps move the piece out of the terrain
                    // it overlaps.
                    speed = Vector2.Lerp(oldspeed, newspeed, 0.7f);
                    position += speed;

                    // Below 1 pixel per frame (squared length under 1), horizontal motion is
                    // dropped so a resting piece stops sliding.
                    if (DistanceSq(Vector2.Zero, speed) < 1)
                    {
                        speed.X = 0;
                    }

                    // Torque comes from where the contact lies across the width. A contact at the
                    // right edge (pushamount.X = width/2) gives -1/6 radian per frame before speed
                    // scaling.
                    float normTorque = pushamount.X / -width / 3;
                    // Spin is scaled by speed/10, clamped to 0..1, so a piece at speed 5 gets half
                    // the torque and a resting piece stops turning. A square-top piece moving
                    // vertically faster than 0.5 blends from |sin(angle)|/30 toward the torque
                    // instead; that term is zero when the piece is upright or upside down.
                    if (isSquareTop && Math.Abs(speed.Y) > 0.5f)
                    {
                        rotation = MathHelper.Lerp((float)System.Math.Abs(Math.Sin(angle)) / 30, normTorque, MathHelper.Clamp(Distance(Vector2.Zero, speed) / 10, 0, 1));
                    }
                    else
                    {
                        rotation = normTorque * MathHelper.Clamp(Distance(Vector2.Zero, speed) / 10, 0, 1);
                    }
                    
                    // Impact loudness comes from how much this frame's bounce changed the
                    // velocity: a change of 1 or less is silent, 7 or more is full, and a change
                    // of 4 gives 0.5.
                    float iVol = MathHelper.Clamp((Distance(oldspeed, speed) - 1.0f) / 6, 0, 1);
                    if (iVol > 0)
                    {
                        // Wider source graphics pass a lower third argument, so larger pieces
                        // sound heavier.
                        Sound.Play("yolomowalk", iVol * 0.8f, -0.7f - graphic.Width / 800.0f);
                        Sound.Play("mechstep", iVol * 0.3f, 1.0f - graphic.Width / 400.0f);
                        Sound.Play("crash", iVol * 0.8f, 0f + iVol * 0.2f);
                        // Shake strength scales with the impact, up to 30 and 20 at full loudness.
                        ShakeScreen((int)(30 * iVol), (int)(20 * iVol));
                    }
                }

                // Find a point to emit from
                if (rand.Next(0, 3) == 0)
                {
                    // Picks random texels from the source rectangle until one has alpha above 200,
                    // so fire appears only on visible parts of the sprite. The loop ends only if
                    // the region holds at least one such texel.
                    bool foundPoint = false;
                    int x = 0;
                    int y = 0;
                    while (!foundPoint)
                    {
                        x = rand.Next(0, graphic.Width);
                        y = rand.Next(0, graphic.Height);
                        Color[] px = new Color[1];
                        // Reads a single texel from the texture at the chosen position inside
                        // `graphic` on each attempt.
                        tex.GetData(0, new Rectangle(graphic.X + x, graphic.Y + y, 1, 1), px, 0, 1);
                        if (px[0].A > 200)
                        {
                            foundPoint = true;
                        }
                    }
                    // Spawn Particle
                    Vector2 offset = new Vector2(x, y) - origin;
                    // The texel offset from the origin is doubled to match the scale-2 drawing and
                    // then rotated by the draw angle, so the particle sits on the drawn pixel.
                    offset = RotateVectorAroundPoint(offset * 2, Vector2.Zero, angle);
                    ParticleSp p = new ParticleSp(ParticleSpType.Fire);
                    p.position = offset + position;
                    // Half the particles are fainter (alpha 100) on their default layer; the other
                    // half are brighter (alpha 200) on layer 0.
                    if (Main.rand.Next(0, 2) == 0)
                    {
                        p.color = new Color((byte)255, (byte)255, (byte)255, (byte)100);
                    }
                    else
                    {
                        p.color = new Color((byte)255, (byte)255, (byte)255, (byte)200);
                        p.layer = 0;
                    }
                    // Particles drift upward by up to 2 pixels per frame, start at scale 1 to 2,
                    // and get a scaleadd of one sixtieth of that starting scale.
                    p.speed = new Vector2(0, -2 * (float)Main.rand.NextDouble());
                    p.deletetime = 40;
                    p.deletespeed = 0.025f;
                    p.scale = Vector2.One * (1 + (float)Main.rand.NextDouble());
                    p.angle = RandAngle();
                    p.scaleadd = p.scale / 60;
                }
            }

            /// <summary>
            /// Left empty because the piece is drawn in DrawSpecial.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
            }

            /// <summary>
            /// Opens its own sprite batch with the camera matrix, so it must be called outside any
            /// batch that is already begun. Scale 2 matches the doubled width and height used for
            /// collision.
            /// </summary>
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.None, cameramatrix);
                spriteBatch.Draw(tex, position, graphic, Color.White, angle, origin, 2, SpriteEffects.None, 0);
                spriteBatch.End();
            }
        }

        public partial class GigaDengrahxCrystal : Enemy
        {
            /// <summary>
            /// Base beam angle in radians. The constructor sets it to -π/2, and each completed
            /// split adds π/laserdirs.
            /// </summary>
            float laserangle;
            bool laseractive;
            /// <summary>
            /// Fraction of full beam length. Each beam is traced for up to laserpercent × 300 steps
            /// of 2 pixels, up to 600 pixels, and it only hurts the player at 0.9 or more.
            /// </summary>
            float laserpercent = -1;
            /// <summary>
            /// Countdown from 1 toward 0 that starts a split when it goes negative.
            /// </summary>
            float timebeforelasersplit = 1;
            float lasersplitangle;
            /// <summary>
            /// Progress of the current split from 0 to 1. Zero means no split is running, and
            /// several branches test that exact value.
            /// </summary>
            float lasersplitpercent;
            int laserdirection;
            
            /// <summary>
            /// Attack stage derived from hitpoints. It starts at -1 so the first frame with a beam
            /// always counts as a stage rise.
            /// </summary>
            int stage;

            /// <summary>
            /// Movement speed multiplier that ramps toward 1 with each new movement leg.
            /// </summary>
            float lasermovemult;

            Texture2D tex;
            /// <summary>
            /// Advanced by DeSpawning from 0 to 1 over the shatter sequence.
            /// </summary>
            public float shatterpercent;
            GigaDengrahx master;

            Vector2 movedirection;
            int movetime;
            int moveframe;

            /// <summary>
            /// Starts invincible, with no beam and its beam pointing along -π/2. Only `type` among
            /// the first two arguments is stored. `layer` true puts the crystal at the front of
            /// `enemies` rather than the end.
            /// </summary>
            public GigaDengrahxCrystal(int type, int subtype, Vector2 spawnposition, bool layer, Texture2D tex, GigaDengrahx master)
            {
                enemytype = type;
                this.tex = tex;

                position = spawnposition;
                invincible = true;
                laserdirection = -1;
                laserangle = -1.5707963267948966f;

                donotspawnitems = true;

                timebeforelasersplit = 0.5f;

                stage = -1;

                laserpercent = 0;

                // The version decides two or three beams, the stage thresholds, the split timing,
                // whether beams sweep, and whether beams pass through the boss's core area.
                version = GetUpgradeVersion(nextversion);

                this.master = master;

                // Init runs before the combo changes below, so they apply to the values Init
                // leaves. Example: a drain of 0.2 becomes 0.1, giving a threshold of 0.9.
                this.Init();

                bosscombothresholddrain /= 2;
                bosscombothreshold = 1 - bosscombothresholddrain;

                if (layer)
                {
                    enemies.Insert(0, this);
                }
                else
                {
                    enemies.Add(this);
                }
            }

            public override void Init()
            {
                base.Init();
            }

            /// <summary>
            /// Ends any spawn sequence at once, so the crystal is active from its first frame.
            /// </summary>
            public override void Spawning()
            {
                spawning = false;
            }

            /// <summary>
            /// If the player is dead on foot at this moment, the crystal cancels its own death with
            /// 1 hitpoint and stays alive. Otherwise it grants the player at least 20 invincibility
            /// frames and deletes every Indmai.
            /// </summary>
            public override void Death()
            {
                if (player.hitpoints == 0 && player.enemycontrolling == null)
                {
                    hitpoints = 1;
                    dead = false;
                    spawning = false;
                }
                else
                {
                    if (player.invincibilityframes < 20)
                    {
                        player.invincibilityframes = 20;
                    }

                    for (int i = 0; i < enemies.Count(); i++)
                    {
                        if (enemies[i] is Indmai)
                        {
                            enemies[i].deleteimmediately = true;
                        }
                    }

                    // With no death delay, `isBoss` is true only for the base call, so base.Death
                    // sees a boss just this once and the flag is cleared right after.
                    if (deathdelay == 0)
                    {
                        isBoss = true;
                        base.Death();
                        isBoss = false;
                    }
                    else
                    { 
                        BigExplosion(position, 400, 0.3f, 0.3f, Color.Yellow);

                        Sound.Play("glass", 1.0f, -1.0f);
                        Sound.Play("glass", 1.0f, -0.5f);
                        Sound.Play("glass", 1.0f, 0.0f);
                        Sound.Play("bossexplode", 1);
                        Sound.Play("bossexplode", 1, 1.0f);
                        Sound.Play("gravity", 1, 0.0f);
                        Sound.Play("flame", 1);
                        
                        // Each of the 50 passes makes one PlasmaWind burst and one white-to-yellow
                        // Particle, 100 in total. The burst lifetimes run from brickheight up to
                        // 120 frames.
                        for (int i = 0; i < 50; i++)
                        {
                            ParticleSp p = new ParticleSp(ParticleSpType.PlasmaWind);
                            p.position = position;
                            p.position2 = position;
                            p.speed = AngleToVector(RandAngle()) * RandUnit() * new Vector2(30, 60)/5;
                            p.speed2 = p.speed / 2;
                            p.deletetime = rand.Next(brickheight, 120);
                            p.endparticle = false;
                            
                            new Particle(position, AngleToVector(RandAngle()) * RandUnit() * 7, 2, 4.0f, 0, Color.White, Color.Yellow, RandUnit() * 10, rand.Next(120, 240));

                            p.customlasercolor = true;
                            p.colortarget = new Color(0, 0, 1, 1.0f);
                        }

                        ShakeScreen(120, 10);

                        base.Death();
                    }
                }
            }

            /// <summary>
            /// Each call keeps the level-end explosion timer at 0 and adds 1/90 to
            /// `shatterpercent`, so the sequence takes about 90 calls. The game freezes for 2
            /// frames on roughly the first 54 calls, while the value is under 0.6.
            /// </summary>
            public override void DeSpawning()
            {
                Main.levelendexplosiontimer = 0;
                frame++;
                shatterpercent += 1.0f / 90;
                if (shatterpercent < 0.6f)
                {
                    Main.FreezeForFrames(2);
                }
                if (shatterpercent >= 1)
                {
                    spawning = false;
                }
            }

            public override void Update()
            {
                // Stage rises by one for each threshold the hitpoints fall under. Version 0 uses
                // 0, 1/8, 1/4 and 3/8 of max; upgraded versions use 0, 1/6 and 1/3. Example: max
                // 800 and 150 hitpoints is below 200 and 300, giving stage 3. The zero threshold
                // only counts for negative hitpoints.
                int newstage = 1;

                if (version == 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (hitpoints < hitpointmax / 2 * i / 4.0f)
                        {
                            newstage++;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (hitpoints < hitpointmax / 2 * i / 3.0f)
                        {
                            newstage++;
                        }
                    }
                }

                // Beams are spread evenly around the crystal: two opposite beams, or three 120
                // degrees apart.
                int laserdirs = 2;
                if (version > 0)
                {
                    laserdirs = 3;
                }

                // Everything down to the stage check needs a visible beam. Before that, the split
                // timer, stage and beam sweep all stay put.
                if (laserpercent > 0)
                {
                    for (int multdir = -1; multdir <= 1; multdir++)
                    {
                        // These two tests draw only the centre red set (multdir 0) when no split
                        // is running, and only the two aqua sets (±1) during a split.
                        if (multdir == 0 || lasersplitpercent != 0)
                        {
                            if (multdir != 0 || lasersplitpercent == 0)
                            {
                                for (int i = 0; i < laserdirs; i++)
                                {
                                    float angle = laserangle;
                                    Color col = Color.Red;
                                    if (multdir != 0)
                                    {
                                        col = Color.Aqua;
                                        // The eased split fraction is (1 - cos(pπ))/2, rising
                                        // smoothly from 0 to 1. Each aqua beam swings by up to
                                        // ±π/laserdirs. At the end the swung beams land where the
                                        // beams sit after laserangle gains π/laserdirs, so the
                                        // switch back to red shows no jump.
                                        float percentsplitangle = (float)Math.Cos(lasersplitpercent * Math.PI) * -0.5f + 0.5f;
                                        angle += multdir * percentsplitangle * (float)Math.PI / laserdirs;
                                    }
                                    angle += i * (float)Math.PI * 2 / laserdirs;

                                    // Emit Laser
                                    Vector2 start = position;
                                    Vector2 direction = AngleToVector(angle) * 2;

                                    Vector2 startlaserpos = start;
                                    Vector2 insidecenter = new Vector2(master.GetInsideRect().Center.X, master.GetInsideRect().Center.Y);
                                    // Marches the beam 2 pixels per step. It stops at the first
                                    // terrain hit, except that upgraded crystals pass through a
                                    // 200 by 200 box around the boss's inside center.
                                    for (int j = 0; j < laserpercent * 300; j++)
                                    {
                                        if (!TerrainCheckCamera(startlaserpos) || (version > 0 && Math.Abs(startlaserpos.X - insidecenter.X) < 100 && Math.Abs(startlaserpos.Y - insidecenter.Y) < 100))
                                        {
                                            // Hit checks run every 10 steps (20 pixels), with
                                            // radius 5, and only when the beam is at 90% length or
                                            // more.
                                            if (j % 10 == 0)
                                            {
                                                if (laserpercent >= 0.9f)
                                                {
                                                    CollisionRadiusPlayer(startlaserpos, 5, 10, this);
                                                }
                                            }
                                            startlaserpos += direction;
                                        }
                                        else
                                        {
                                            // At the terrain hit, one spark is sent back along the
                                            // beam with spread ±0.7 radians and speed stage + 2.
                                            // Then the march stops, so `startlaserpos` is the
                                            // beam's end.
                                            float randoffset = RandUnit();

                                            float randangle = angle + (float)Math.PI + randoffset * 0.7f;
                                            ParticleSp p = new ParticleSp(ParticleSpType.Laser);
                                            p.layer = -1;
                                            p.position = startlaserpos + AngleToVector(angle + (float)Math.PI / 2) * 10 + AngleToVector(RandAngle()) * 20;
                                            p.position2 = p.position;
                                            p.speed = AngleToVector(randangle) * (stage + 2);
                                            p.deletetime = 10;
                                            p.laserwidth *= 3;
                                            p.deletespeed = 0.1f;
                                            p.customlasercolor = true;
                                            p.colortarget = col;
                                            p.particlepercent = 0;
                                            p.endparticle = false;
                                            master.negativelightning.Add(p);
                                            break;
                                        }
                                    }
                                    
                                    if (frame % 6 == 0)
                                    {
                                        // Loudness is the larger of the player's closeness to the
                                        // beam end and half the closeness to the crystal. The aqua
                                        // halves differ by ±0.2 in the third argument.
                                        float pitch = Math.Max(Sound.GetVolumeMultPlayerProximity(startlaserpos, 100, 300), Sound.GetVolumeMultPlayerProximity(start, 100, 300) / 2);
                                        if (pitch > 0)
                                        {
                                            Sound.Play("drill", pitch, 1.0f + multdir * 0.2f, true, position);
                                        }
                                        
                                    }
                                    
                                    if (frame % 3 == 0)
                                    {
                                        // Beam width grows with stage. s is 0.15 at stage 1,
                                        // giving widths of 3× and 1.5× the default; at stage 3 it
                                        // is 0.25, giving 5× and 2.5×. The white core goes into
                                        // the positive list and the colored beam into the negative
                                        // list.
                                        float s = 0.15f + (stage - 1) * 0.05f;
                                        ParticleSp p = new ParticleSp(ParticleSpType.Laser);
                                        p.layer = -1;
                                        p.position = start;
                                        p.position2 = startlaserpos;
                                        p.deletetime = 10;
                                        p.laserwidth *= 20 * s;
                                        p.deletespeed = 0.1f;
                                        p.customlasercolor = true;
                                        p.colortarget = Color.White;
                                        p.particlepercent = 0;
                                        p.endparticle = false;
                                        master.positivelightning.Add(p);
                                        p = new ParticleSp(ParticleSpType.Laser);
                                        p.layer = -1;
                                        p.position = start;
                                        p.position2 = startlaserpos;
                                        p.deletetime = 10;
                                        p.laserwidth *= 10 * s;
                                        p.deletespeed = 0.1f;
                                        p.customlasercolor = true;
                                        p.colortarget = col;
                                        p.particlepercent = 0;
                                        p.endparticle = false;
                                        master.negativelightning.Add(p);
                                        // The colored wind streak along the beam becomes more
                                        // frequent at higher stages.
                                        if (rand.Next(1, 4) < stage)
                                        {
                                            p = new ParticleSp(ParticleSpType.Wind);
                                            p.layer = 1;
                                            p.position = start;
                                            p.position2 = startlaserpos;
                                            p.wrap = false;
                                            p.deletetime = 10;
                                            p.laserwidth *= 5 * s;
                                            p.customlasercolor = true;
                                            p.colortarget = HSV((float)rand.NextDouble(), 1, 1, 1.0f);
                                            p.deletespeed = 1.0f;
                                            p.particlepercent = 0;
                                            p.endparticle = false;
                                        }
                                        
                                    }
                                    else
                                    {
                                        // On the other two frames of every three, two thin
                                        // one-frame white lines are drawn 10 pixels to each side
                                        // of the beam.
                                        for (int i2 = -1; i2 <= 1; i2 += 2)
                                        {
                                            ParticleSp p = new ParticleSp(ParticleSpType.Laser);
                                            Vector2 offset = AngleToVector(angle + i2 * (float)Math.PI / 2) * 10;
                                            p.position = start + offset;
                                            p.position2 = startlaserpos + offset;
                                            p.wrap = false;
                                            p.deletetime = 1;
                                            p.deletespeed = 1.0f / 3;
                                            p.laserwidth = 4;
                                            p.noflash = true;
                                            p.customlasercolor = true;
                                            p.colortarget = Color.White;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    bool tripleLaser = false;


                    if (laserpercent > 0)
                    {
                        if (version > 0)
                        {
                            // The countdown runs for Lerp(600, 280, stage/3) frames in upgraded
                            // versions, or Lerp(400, 200, stage/3) in version 0. The amount can
                            // exceed 1: version 0 at stage 4 gives 400 - 200 × 4/3 ≈ 133 frames.
                            timebeforelasersplit -= 1.0f / MathHelper.Lerp(600, 280, stage / 3.0f);
                        }
                        else
                        {
                            timebeforelasersplit -= 1.0f / MathHelper.Lerp(400, 200, stage / 3.0f);
                        }
                        
                    }
                    // Starts a split. `tripleLaser` lets the block below run on this frame even
                    // though `lasersplitpercent` is still 0.
                    if (timebeforelasersplit < 0 && lasersplitpercent == 0)
                    {
                        lasersplitangle = RandUnit();
                        tripleLaser = true;
                        new Particle(position, Vector2.Zero, 1, 5, 10, GetDistortionColor(0, 1), Color.Black, 2.0f, 20, 7);
                        new Particle(position, Vector2.Zero, 1, 5, 10, GetDistortionColor((float)Math.PI, 1), Color.Black, -2.0f, 20, 7);
                        Sound.Play("teleport");
                    }
                    if (version > 0)
                    {
                        // Upgraded crystals sweep their beams by 0.005 × (stage - 1) radians per
                        // frame, so stage 1 does not sweep.
                        laserangle -= 0.005f * (stage - 1);
                    }
                        // Triple Crystal
                    if (tripleLaser || lasersplitpercent > 0)
                    {
                        if (frame % 3 == 0)
                        {
                            Sound.Play("drill", (1.0f - lasersplitpercent) * 0.8f, -2 + lasersplitpercent * 4);                            
                        }
                        // A split lasts about 550/(1 + 0.4 × stage) frames: about 393 at stage 1
                        // and 250 at stage 3.
                        lasersplitpercent += (float)(1.0f + stage * 0.4f) / 550;

                        // Finishing rotates the base angle by one half beam spacing, resets the
                        // countdown to 1 and drops a BioMissile pickup with a quarter of max ammo.
                        if (lasersplitpercent >= 1)
                        {
                            laserangle += (float)Math.PI / laserdirs;
                            timebeforelasersplit = 1;
                            lasersplitpercent = 0;
                            laserdirection = -laserdirection;

                            // Effects
                            new Particle(position, Vector2.Zero, 1, 5, 10, GetDistortionColor((float)(-Math.PI / 2), 0.5f), Color.Black, -2.0f, 20, 7);
                            ShakeScreen(30, 5);
                            new Items.WeaponPickup(position, (int)Items.Weapons.BioMissile, maxammo / 4, false);
                            
                            Sound.Play("gravity");

                            // Indmai still flagged `donothing`, such as those waiting in a portal,
                            // are not counted toward the limit of 3.
                            int indmaicount = 0;
                            for (int i = 0; i < enemies.Count(); i++)
                            {
                                if (enemies[i] is Indmai && !enemies[i].donothing)
                                {
                                    indmaicount++;
                                }
                            }

                            if (indmaicount < 3)
                            {
                                // Spawn Indmai
                                Rectangle insideenemyrect = master.GetInsideRect();
                                Vector2 pending = new Vector2(insideenemyrect.Center.X, insideenemyrect.Center.Y);
                                // Mirrors the crystal through the boss's inside center. Example:
                                // crystal at (100,0) and center at (0,0) put the spawn at
                                // (-100,0).
                                pending = position + (pending - position) * 2;
                                
                                Indmai inm = new Indmai(0, 0, pending, true);
                                inm.Init();

                                if (version == 0)
                                {
                                    inm.SetOptionNum(1);
                                }
                                else
                                {
                                    inm.SetOptionNum(2);
                                }
                                
                                inm.willdropweapon = true;
                                inm.weapondrop = 2;
                                inm.ammodrop = Main.maxammo / 2;
                                inm.ammochance = 0;
                                inm.healthchance = 0;

                                inm.processoffscreen = true;
                                // The Indmai is left idle and handed to the portal as
                                // `enemytospawn`, with the portal set to close on its own after
                                // 80.
                                inm.donothing = true;
                                Sound.Play("teleport", 0.5f);
                                DimensionalPortal dp = new DimensionalPortal(pending, 0, 0.03f, new Vector2(100, 100), Main.cloudspixel, Color.Black, false, DimensionalPortal.PortalType.Paradigm);
                                dp.emitparticles = false;
                                dp.enemytospawn = inm;
                                dp.autoclosetime = 80;

                            }
                        }
                    }
                    // Check Hitpoints

                    if (newstage > stage && lasersplitpercent == 0)
                    {
                        if (timebeforelasersplit < 0.3f)
                        {
                            timebeforelasersplit = 0.3f;
                        }
                        stage = newstage;

                        Sound.Play("lasercharge", 0.7f);
                        float randangle = RandAngle();
                        for (int i = 0; i < 40; i++)
                        {
                            // Forty particles 9 degrees apart, 300 pixels out, each moving 1/60 of
                            // its offset per frame back toward the crystal.
                            Vector2 pos2 = AngleToVector(MathHelper.ToRadians(i * 360 / 40) + randangle) * 300;
                            new Particle(position + pos2, -pos2/60, 5, 2, 2, Color.White, Color.Yellow, 0, 30, new Vector2(1, 0.2f), new Vector2(1, 0), AngleTo(Vector2.Zero, pos2) );
                        }
                    }
                }

                // Inner Particles
                if (frame % 3 == 0)
                {
                    // The first particle is a faint random puff. The second makes a vertical glow
                    // that tilts by up to 90 degrees to a random side as `glassbreakpercent` falls
                    // below 1.
                    ParticleSp p = new ParticleSp(ParticleSpType.PlasmaWind);
                    p.position = position;
                    p.position2 = position;
                    p.speed = AngleToVector(RandAngle()) * new Vector2(30, 60) / 30;
                    p.deletetime = 30;
                    p.endparticle = false;
                    p.customlasercolor = true;
                    p.colortarget = new Color(0, 0, 1, 0.2f);

                    p = new ParticleSp(ParticleSpType.PlasmaWind);
                    p.position = position + new Vector2(RandUnit() * 20, 0);
                    int deletetime = Main.rand.Next(30, 40);
                    if (master.glassbreakpercent == 1)
                    {
                        // Moving 200/deletetime per frame for about half of deletetime frames
                        // covers about 100 pixels.
                        p.speed = new Vector2(0, (200.0f / deletetime));
                    }
                    else
                    {
                        float newangle = master.glassbreakpercent * (float)Math.PI / 2 * (Main.rand.Next(0, 2) * 2 - 1);
                        p.speed = RotateVectorAroundPoint(new Vector2((200.0f / deletetime), 0), Vector2.Zero, newangle);
                        p.position = RotateVectorAroundPoint(p.position, position, newangle + (float)Math.PI / 2);
                    }

                    if (frame % 6 == 0)
                    {
                        // On every other emitting frame (every 6 frames) the glow moves the
                        // opposite way.
                        p.speed *= -1;
                    }

                    p.position2 = p.position;
                    p.deletetime = deletetime / 2;
                    p.deletespeed = 2.0f / deletetime;
                    p.endparticle = false;
                    p.customlasercolor = true;
                    p.colortarget = new Color(0, 0, 1, 0.4f);
                    p.particlepercent = 0;
                    p.layer = 0;
                }

                if (!invincible)
                {
                    // RISE
                    laserpercent += 0.004166667f;
                    if (laserpercent > 1)
                    {
                        laserpercent = 1;
                    }

                    // When a movement leg ends, a new target is picked around a point 30 above the
                    // boss's inside center. It lies 1 radian around from the crystal's bearing
                    // from that point, at a random distance from 50 to 199 pixels, so the crystal
                    // circles the boss.
                    if (moveframe <= 0)
                    {
                        // Move
                        if (version > 0)
                        {
                            // The multiplier reaches 1 after 2 legs in upgraded versions and after
                            // 5 legs in version 0.
                            lasermovemult += 0.5f;
                        }
                        else
                        {
                            lasermovemult += 0.2f;
                        }
                        if (lasermovemult > 1)
                        {
                            lasermovemult = 1;
                        }

                        Rectangle insideenemyrect = master.GetInsideRect();
                        Vector2 pending = new Vector2(insideenemyrect.Center.X, insideenemyrect.Center.Y - 30);
                        float pendingangle = AngleTo(pending, position);
                        pendingangle+= 1;
                        Vector2 startingpos = pending + AngleToVector(pendingangle) * rand.Next(50, 200);
                        movedirection = startingpos - position;
                        float movespeed = lasermovemult * (0.8f + (stage - 1) * 0.2f);
                        // Leg length in frames is distance/speed. Example: 150 pixels at
                        // multiplier 1 and stage 1 (speed 0.8) takes 187 frames. A target closer
                        // than one frame's speed gives 0, and a new leg is picked on the next
                        // frame before any division by movetime.
                        movetime = (int)(Distance(position, startingpos) / (movespeed));
                        moveframe = movetime;
                    }
                    else
                    {
                        moveframe--;
                        // Moving 1/movetime of the offset per frame reaches the target after
                        // movetime frames. The bob added below shifts the final position slightly.
                        position += movedirection / (float)movetime;
                    }

                    position.Y += (float)Math.Sin(frame / 60.0f) / 5;
                }
                else
                {
                    // While invincible, only Y is held at 135 above the boss's inside center; X
                    // keeps its current value.
                    position.Y = master.GetInsideRect().Center.Y - 135;
                }
                base.Update();
            }

            public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
            {
                // Shots that are not enemy attacks (type -1, such as rams and flames) do 0.375
                // of their damage while the player is on foot, so 10 damage becomes 3. An enemy
                // attack, or any shot while controlling an enemy, does 0.75, and an eye laser
                // (type -4) among them does 0.5.
                float damagemult = 0.75f;
                if (!shottype.Contains(-1) && player.enemycontrolling == null)
                {
                    damagemult /= 2;
                    // Hit intensity is halved along with the damage in this case and doubled in
                    // every other case.
                    hitintensity /= 2;
                }
                else 
                {
                    if (shottype.Contains(-4))
                    {
                        damagemult /= 1.5f;
                    }
                    hitintensity *= 2;
                }
                // Truncation can reduce small hits to 0, so the floor of 1 keeps every hit
                // counting. Example: 2 × 0.375 = 0.75 truncates to 0 and is raised to 1.
                damage = (int)(damage * damagemult);
                if (damage == 0)
                {
                    damage = 1;
                }

                return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
            }

            /// <summary>
            /// Left empty, so nothing is drawn for the crystal in this method; its beams and glow
            /// come from the particles made in Update.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
            }
        }
    }
}
