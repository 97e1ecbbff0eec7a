/*
 * Draws a boss laser shot and runs several stage hazards that behave as enemy shots. GodLaser
 * rebuilds its beam ribbons segment by segment and steps through its Step phases with NextStep.
 * Its Draw method overlays a rotated, faded copy of a render target as screen distortion, and adds
 * mirrored copies at the clash point during the finishing blow. VolcanoPillar, StageLightning and
 * StageCyclone each add themselves to the shared enemyshots list from their constructors. The
 * pillar and the lightning then use Update to test the player and enemies for damage and to spawn
 * particles. WeatherInstance pairs a weather effect with a count of remaining turns.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;
using System.Xml.Linq;
using System.Net.Sockets;
using System.Windows.Forms;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class GodLaser : PlayerShot
        {
            /// <summary>
            /// Flags every particle in the laser ribbons for deletion and clears the player's
            /// aekrossuper reference, so the player no longer points at this shot once it is gone.
            /// </summary>
            public override void Delete()
            {
                foreach (Particle3D p in laser)
                {
                    p.delete = true;
                }
                player.aekrossuper = null;
            }
            /// <summary>
            /// Writes the two vertices that this segment adds to each of the four ribbons in laser.
            /// Segment n fills vertices 2n and 2n+1, placed distance along angle from position and
            /// width to either side. During the finishing blow in laser3, the length is capped at
            /// the clash point and the width is scaled by the state of the Aekros enemy.
            /// </summary>
            private void LaserSegment(int segment, float distance, float width)
            {
                // Only the finishing-blow branch below reads this cap, and that branch first
                // replaces it with the distance to clashpoint, so the segment stops where the
                // beams meet.
                float MAXDISTANCE = 30000;
                bool showweakpoint = false;
                if (isFinishingBlow && step == Step.laser3)
                {
                    MAXDISTANCE = Distance(position, clashpoint); 
                    // Segment 7 reaches 50 units past the clash point. For example, with the clash
                    // 600 away it is capped at 650 while the other segments stop at 600.
                    if (segment == 7)
                        MAXDISTANCE += 50;
                    if (distance > MAXDISTANCE)
                        distance = MAXDISTANCE;
                    // Once frame passes brickheight, the colored ribbons orbit at half their
                    // radius (see laseradd below). Draw uses the same frame test to add its
                    // clash-point copies.
                    if (frame > brickheight) //if aekros laser breaks all the way through
                        showweakpoint = true;
                }


                if (isFinishingBlow && step == Step.laser3)
                {
                    if (segment == 6 || segment == 7)
                    {
                        // The widening ramps with distance: the factor is 1 at 800 or less, 1.5 at
                        // 1050, and capped at 3 from 1800 on.
                        width *= 1 + (MathHelper.Clamp((distance - 800) / 500, 0, 2));
                    }
                    //growing over time if sustained
                    if (aekroscore == null)
                    {
                        // The scan keeps the last Aekros found in enemies. Its buttonpresstimer
                        // and clashpercent drive the width below.
                        Aekros aekros = null;
                        for (int i = 0; i < enemies.Count(); i++)
                        {

                            if (enemies[i] is Aekros)
                            {
                                aekros = enemies[i] as Aekros;
                            }
                        }
                        // btn runs from 0.3 when buttonpresstimer is 0 up to 1.0 when it is 1 or
                        // more.
                        float btn = 0.3f + MathHelper.Clamp(aekros.buttonpresstimer, 0, 1) * 0.7f;
                        // clash stays 0 while clashpercent is at most 1 and reaches 2 at
                        // clashpercent 2. The lerp moves from btn toward 1 + clash: for example,
                        // clashpercent 1.25 gives clash 0.5, and with btn at 1 the factor is
                        // lerp(1, 1.5, 0.5) = 1.25.
                        float clash = MathHelper.Clamp(aekros.clashpercent - 1, 0, 1) * 2;
                        width *= MathHelper.Lerp(btn, 1 + clash, MathHelper.Clamp(clash, 0, 1));
                    }
                }

                // slowangle flips between 0 and 1 every three frames, which swaps which side of
                // the ribbon gets the even vertex index. slowframe is the frame count divided by 3
                // in integer math, so the start wiggle also changes only every three frames.
                int slowangle = totalframe / 3 % 2;
                float slowframe = totalframe / 3;
                Vector2 start = position;
                start += AngleToVector(angle) * distance;
                // Each segment's start is nudged 2 units in a direction that depends on both the
                // segment number and slowframe, so neighbouring segments jitter out of step.
                start += AngleToVector(segment + slowframe * 17) * 2;//wigglify the start
                // Ribbon 0 is the white core and keeps laseradd at zero. Ribbons 1 to 3 are
                // colored and orbit around it.
                for (int r = 0; r < 4; r++)
                {
                    // The V offset grows by (16 + r) / 512 each frame, so each ribbon's texture
                    // scrolls at a slightly different speed.
                    float l = (totalframe * (16 + r) / 512.0f);//UV scrolling
                    Vector2 laseradd = Vector2.Zero;//how far away from center the laser is
                    Color color = Color.White;
                    if (r != 0)
                    {
                        color = Color.Black;
                        if (aekroscore != null)
                        {
                            color = Color.Yellow;
                        }
                        else
                        {
                            if (r == 1)
                                color = Color.Magenta;
                            if (r == 2)
                                color = new Color(0, 255, 0);
                            if (r == 3)
                                color = Color.Blue;
                        }
                        // The three colored ribbons sit 2π/3 apart in phase and turn a quarter
                        // radian per frame. Their orbit radius is half the segment width times
                        // laserwidthtotal.
                        laseradd = AngleToVector(totalframe / 4f + r * 6.2831854820251465f / 3f) * width / 2 * laserwidthtotal;
                        if (showweakpoint)
                            laseradd *= 0.5f;
                    }
                    if (segment == 0 || segment == 7)
                    {
                        color.A = 0; //we don't even see it... it exists to exert force
                    }

                    // offset is perpendicular to the beam with length width, so the two vertices
                    // of a segment lie on opposite sides of the centre line and the ribbon is 2 *
                    // width across.
                    Vector2 offset = AngleToVector(angle + (float)Math.PI / 2) * (width * 1);
                    Microsoft.Xna.Framework.Vector3 zpos = Microsoft.Xna.Framework.Vector3.Zero;

                    zpos.X = start.X + offset.X + laseradd.X;
                    zpos.Y = start.Y + offset.Y + laseradd.Y;
                    laser[r].vertices[segment * 2 + slowangle] = new VertexPositionColorTexture(zpos, color,
                        new Vector2((384 + 0.5f) / 512,//at x=384, always matches, because it's the third tile over 
                        distance / 512 - l));//distance is the vertical length of the beam
                    zpos.X = start.X - offset.X + laseradd.X;
                    zpos.Y = start.Y - offset.Y + laseradd.Y;
                    // The second vertex samples the far edge of the same 128-pixel column (511.5
                    // of 512), so each ribbon stretches that one strip across its width. V is the
                    // same as for the first vertex.
                    laser[r].vertices[segment * 2 + 1 - slowangle] = new VertexPositionColorTexture(zpos, color,
                        new Vector2((511 + 0.5f) / 512,
                        distance / 512 - l));
                }
            }

            /// <summary>
            /// Moves to the next Step value by declaration order and resets frame and percent, so
            /// each phase times itself from zero.
            /// </summary>
            private void NextStep()
            {
                step += 1;
                frame = 0;
                percent = 0;
            }
            /// <summary>
            /// Draws the screen distortion: the render target texture is redrawn about the screen
            /// centre, rotated to the beam angle, scaled up and faded by bgpercent. Nothing is
            /// drawn once aekroscore is set.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D shotgraphics, Matrix cameraMatrix, Effect effect3d)
            {
                if (aekroscore != null)
                {
                    return;
                }
                //draw distortion
                float size = Distance(Vector2.Zero, new Vector2(screenwidth + 20, screenheight + 20));
                float ang = shakeangle;
                // The copy shakes along shakeangle by up to 15 pixels at full bgpercent. The shake
                // is halved once the finishing blow breaks through.
                Vector2 correction = AngleToVector(ang) * bgpercent * 15;
                if (isFinishingBlow && step == Step.laser3 && frame > brickheight)
                    correction /= 2;

                // Opacity multiplier: 0.7 normally. During the finishing blow it is lerped from
                // 0.2 to 0.7 by the Aekros buttonpresstimer, clamped to 0..1.
                float mult = 0.7f;
                if (step == Step.laser3 && isFinishingBlow)
                {
                    Aekros aekros = null;
                    for (int i = 0; i < enemies.Count(); i++)
                    {

                        if (enemies[i] is Aekros)
                        {
                            aekros = enemies[i] as Aekros;
                        }
                    }
                    mult = MathHelper.Lerp(0.2f, 0.7f, MathHelper.Clamp(aekros.buttonpresstimer, 0, 1));
                }

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

                // The rotation is angle + π/2 about the screen centre, which lines the copy up
                // with the beam.
                spriteBatch.Draw(target.GetTexture(),
                    new Vector2(screenwidth / 2, screenheight / 2) + correction,
                    new Rectangle(0, 0, screenwidth, screenheight),
                    new Color(1f, 1f, 1f, bgpercent * mult),
                    angle + (float)Math.PI / 2,
                    new Vector2(screenwidth / 2, screenheight / 2),
                    size / screenheight,
                    SpriteEffects.None, 0);
                spriteBatch.End();
                if (isFinishingBlow && step == Step.laser3 && frame > brickheight)
                {
                    spriteBatch.Begin(SpriteBlendMode.Additive);
                    //draw at clash point
                    Vector2 targetdraw = clashpoint * camerazoom - new Vector2(screenwidth / 2, screenheight / 2);
                    // This additive copy is flipped both ways and its origin is at the bottom
                    // centre, so it extends from the clash point to one side only.
                    spriteBatch.Draw(target.GetTexture(),
                        new Vector2(screenwidth / 2, screenheight / 2) + correction + targetdraw,
                        new Rectangle(0, 0, screenwidth, screenheight),
                        new Color(1f, 1f, 1f, bgpercent * 1f),
                        angle + (float)Math.PI / 2,
                        new Vector2(screenwidth / 2, screenheight),
                        size / screenheight,
                        SpriteEffects.FlipVertically | SpriteEffects.FlipHorizontally, 0);
                    spriteBatch.End();
                    //add masks
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                    // Two gradienttrans strips, one flipped and one not, are drawn with origins at
                    // their bottom and top edges. Each is scaled to a tenth of its 256-pixel
                    // height (about 26 pixels), so they sit on either side of the clash-point
                    // line.
                    spriteBatch.Draw(gradienttrans,
                        new Vector2(screenwidth / 2, screenheight / 2) + correction + targetdraw,
                        new Rectangle(0, 0, screenwidth, 256),
                        new Color(1f, 1f, 1f, bgpercent * 1f),
                        angle + (float)Math.PI / 2,
                        new Vector2(screenwidth / 2, 256),
                        new Vector2(size / screenheight, 0.1f),
                        SpriteEffects.FlipVertically | SpriteEffects.FlipHorizontally, 0);
                    spriteBatch.Draw(gradienttrans,
                        new Vector2(screenwidth / 2, screenheight / 2) + correction + targetdraw,
                        new Rectangle(0, 0, screenwidth, 256),
                        new Color(1f, 1f, 1f, bgpercent * 1f),
                        angle + (float)Math.PI / 2,
                        new Vector2(screenwidth / 2, 0),
                        new Vector2(size / screenheight, 0.1f),
                        SpriteEffects.None, 0);
                    spriteBatch.End();
                }
            }
            /// <summary>
            /// Darkens the whole screen by bgpercent. Under ReverseSubtract the white pixel is
            /// subtracted from what is already drawn. The blend function is set back to Add
            /// afterwards because the device state is shared with all later drawing.
            /// </summary>
            public void DrawUnder(SpriteBatch spriteBatch, Texture2D shotgraphics, Matrix cameraMatrix, Effect effect3d)
            {
                //draw bg distortion black
                device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                spriteBatch.Draw(whitepixel,
                   new Rectangle(0, 0, screenwidth, screenheight),
                   new Color(1f, 1f, 1f, bgpercent));
                spriteBatch.End();
                device.RenderState.BlendFunction = BlendFunction.Add;
            }

            public override void Collision(bool isenemy)//shouldnt ever get called
            {

            }
            /// <summary>
            /// NextStep moves forward by adding 1, so the phases must stay declared in the order
            /// they play.
            /// </summary>
            public enum Step
            {
                wait,
                chargeup,
                laser1,
                laser2,
                laser3,
                destroy,
                end
            }

        }


        /// <summary>
        /// Holds a weather effect together with the number of turns it has left.
        /// </summary>
        public class WeatherInstance
        {
            public WeatherEffect w;
            public int turns;
            public WeatherInstance(WeatherEffect weather, int numTurns)
            {
                w = weather;
                turns = numTurns;
            }
            /// <summary>
            /// Counts down one turn and returns true once the count is zero or below. A count of 2
            /// returns false and then true; a count of 0 returns true on the first call.
            /// </summary>
            public bool DecrementTurns()
            {
                turns--;
                return turns <= 0;
            }
        }


        /// <summary>
        /// A lava pillar rising from the water level at a fixed x. While fadepercent is above 0.5
        /// it hits the player and enemies it overlaps; after that it fades out and deletes itself.
        /// </summary>
        public class VolcanoPillar : EnemyShot
        {
            public int timer = 0; //time since spawning, in frames
            public bool deleting = false; //only one pillar at a time, for performance reasons
            /// <summary>
            /// Pixels of pillar above the water. Update grows it every frame.
            /// </summary>
            public int height;
            /// <summary>
            /// Starts at 1 and falls by 1/60 per frame once height reaches 200. Above 0.5 the
            /// pillar deals damage and counts toward the pillar limit; the value also sets the
            /// drawing alpha.
            /// </summary>
            public float fadepercent = 1;
            /// <summary>
            /// Returns without registering if a pillar that is not yet fading stands within 50
            /// pixels. If more than three such pillars exist, the one with the largest timer is
            /// pushed down to fadepercent 0.5, which ends its damage and starts its fade partway
            /// through.
            /// </summary>
            public VolcanoPillar(float x)
            {
                reflectable = false;
                unbreakable = true;
                int oldest = -1;
                int oldesttimer = -1;
                int numpillars = 0;
                position = new Vector2(x, playheight);

                //find if any fading pillars
                for (int i = 0; i < enemyshots.Count(); i++)
                {
                    if (enemyshots[i] is VolcanoPillar && (enemyshots[i] as VolcanoPillar).fadepercent > 0.5f) //not already fading
                    {
                        if (Math.Abs((enemyshots[i] as VolcanoPillar).position.X - position.X) < 50) //dont stack pillars
                        {
                            return;
                        }
                        numpillars++;
                        // The largest timer marks the pillar that has lived longest.
                        if ((enemyshots[i] as VolcanoPillar).timer > oldesttimer && (enemyshots[i] as VolcanoPillar).fadepercent > 0.5f)
                        {
                            oldest = i;
                            oldesttimer = (enemyshots[i] as VolcanoPillar).timer;
                        }
                    }
                }
                if (numpillars > 3 && oldest < enemyshots.Count() && oldest >= 0) //cant just check for not -1 because it'll crash the game instead
                {
                    (enemyshots[oldest] as VolcanoPillar).deleting = true;
                    (enemyshots[oldest] as VolcanoPillar).fadepercent = 0.5f;
                }
                enemyshots.Add(this);
                Sound.Play("flame", 1, 0, true, new Vector2(x, waterlevel));
                Sound.Play("swosh", 1, -1, true, new Vector2(x, waterlevel));

                //initial burst
                for (int i = 0; i < 40; i++)
                {
                    // The initial burst makes 40 fire particles. height is still zero here, so
                    // they all start at waterlevel. negative is 0.5 to 1.5 with a random sign, and
                    // it sets both the x offset (30 to 90 pixels to either side) and the
                    // horizontal speed.
                    ParticleSp p = new ParticleSp(ParticleSpType.Fire);
                    if (bg.lavacolor == 1)
                        p.SetFireColor(ParticleSp.FireColor.Green);
                    float negative = (float)rand.NextDouble() + 0.5f;
                    if (rand.Next(0, 2) == 0)
                        negative *= -1;
                    p.position.X = x + 60 * negative;
                    p.position.Y = waterlevel - height;
                    p.scale = Vector2.One * (float)(rand.NextDouble() * 2 + 1);
                    // Upward speed is up to 16 pixels per frame (0 to -4, times 4). It is reversed
                    // when the water is flipped, and an acceleration of 0.2 pulls it back.
                    p.speed.Y = (float)rand.NextDouble() * -4;
                    p.speed.Y *= 4;
                    if (IsWaterFlippedVertically())
                        p.speed.Y *= -1;
                    p.speed.X = negative;
                    p.deletetime = 30;
                    p.color = new Color(1, 1, 1, fadepercent * fadepercent);
                    p.acceleration.Y = 0.2f;
                }
            }
            public override void Update()
            {
                timer++;
                if (height < 250)
                {
                    // height eases toward 250 by a rounded 1/35 of the gap, plus the extra 1
                    // below. From 0 it gains 7 + 1 = 8; from 240 it gains only 0 + 1.
                    height += (int)Math.Round((250 - height) / 35.0f);
                }
                // This increment runs every frame, so height keeps rising by 1 even past 250.
                height++;
                // From height 200 on, fadepercent drops below 0.5 after 30 frames, which ends the
                // damage, and below 0 after about 60 frames, which deletes the pillar.
                if (height >= 200)
                {
                    fadepercent -= 1.0f / 60;
                    if (fadepercent < 0)
                    {
                        delete = true;
                    }
                }
                // percent ramps from 0 to 1 over the first 20 frames. It sets the hitbox
                // half-width, up to 30 pixels.
                float percent = Math.Min(timer / 20.0f, 1);
                if (fadepercent > 0.5f)//damage collision check
                {
                    //liquid damage square...
                    int yloc;
                    // When the water is flipped the damage rectangle starts at the top of the
                    // screen; otherwise it starts height above waterlevel. In both cases it is
                    // height + waterlevel long.
                    if (IsWaterFlippedVertically())
                        yloc = 0;
                    else
                        yloc = (int)waterlevel - height;
                    int ylength;
                    if (IsWaterFlippedVertically())
                        ylength = height + (int)waterlevel;
                    else
                        ylength = height + (int)waterlevel;
                    int xdist = (int)(percent * 30);
                    int retval = 0;
                    // The player is not tested while controlling a Dengrahx.
                    if (player.enemycontrolling == null || !(player.enemycontrolling is Dengrahx))
                    {
                        collisioninfo.Add("stagehazard:1");
                        retval = CollisionAABBPlayer(new Rectangle((int)position.X - xdist, yloc, xdist * 2, ylength), 15, false, false, 2, Math.Sign(player.position.X - position.X), owner); //instakill
                    }
                    // Vines burn at the pillar's tip: the far end of the rectangle when the water
                    // is flipped, its start otherwise. Three spots are burned, 40 pixels apart.
                    int burnheight;
                    if (IsWaterFlippedVertically())
                        burnheight = yloc + ylength;
                    else
                        burnheight = yloc;
                    for (int i = -1; i <= 1; i++)
                    {
                        BurnVines(new Vector2(position.X + i * 40, burnheight), 40);
                    }
                    // A result of 2 from the player test sets lavapercent to 2.
                    if (retval == 2)
                    {
                        player.lavapercent = 2;
                    }
                    //enemy instakill
                    xdist += 10;
                    // The enemy hitbox is 10 pixels wider on each side than the player's. Outside
                    // Mission mode it is repeated one playwidth to each side, so enemies across
                    // the wrap seam are hit too.
                    for (int i = -1; i <= 1; i++)
                    {
                        if (i == 0 || gamemode != GameMode.Mission)
                        {
                            collisioninfo.Add("stagehazard:1");
                            CollisionAABBEnemy(new Rectangle((int)position.X - xdist + i * playwidth, yloc, xdist * 2, ylength), 12, shotid, new int[] { -1 }, true, 1f, true, 3f, new Vector2(0, -1), null, true, null);
                        }
                    }
                }

                //water "smoke" particle
                ParticleSp p = new ParticleSp(ParticleSpType.Fire);
                if (bg.lavacolor == 1)
                    p.SetFireColor(ParticleSp.FireColor.Green);
                // One fire particle is spawned per frame at the pillar tip, and it widens as
                // percent grows.
                p.position.X = position.X;
                if (IsWaterFlippedVertically())
                    p.position.Y = waterlevel + height;
                else
                    p.position.Y = waterlevel - height;
                p.scale = new Vector2(5 * percent, rand.Next(2, 7));
                p.speed = AngleToVector(RandAngle()) * RandUnit() * 3;
                p.deletetime = 5;
                // The angle is 0 or π at random, which flips the particle.
                p.angle = rand.Next(0, 2) * (float)Math.PI;
                // Shrinks the particle's height by half over its 5-frame life.
                p.scaleadd.Y = -p.scale.Y / p.deletetime / 2;
                p.color = new Color(1, 1, 1, fadepercent);
                p.wrap = true;

                base.Update();
            }
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
            }
            /// <summary>
            /// Draws the pillar as lava texture strips through lavaEffect in two passes: a 300-wide
            /// layer, then a 500-wide layer. Each pass draws a mirrored pair of strips turned a
            /// quarter turn so the texture runs vertically from yloc. Copies one playwidth to
            /// either side are drawn outside Mission mode when they fall on screen.
            /// </summary>
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix)
            {
                // Full width is reached after 10 frames, twice as fast as the hitbox grows in
                // Update.
                float percent = Math.Min(timer / 10.0f, 1); //instantly launches


                //draw pillar of fire 
                Texture2D lava = lavagfx;
                Effect lavaeff = lavaEffect;

                lavaeff.Parameters["softness"].SetValue((int)1);
                lavaeff.Parameters["softness2"].SetValue((int)1);
                if (bg.backgroundType != BackgroundType.Shadow)
                    lavaeff.Parameters["colorpercent"].SetValue(1);
                else
                    lavaeff.Parameters["colorpercent"].SetValue(0);
                lavaeff.Parameters["variation"].SetValue(waterlevelvariation / (float)screenheight);
                lavaeff.Parameters["scroll"].SetValue((timer % 150) / 150.0f);
                lavaeff.Parameters["camera"].SetValue((int)0);
                lavaeff.Parameters["waterlevel"].SetValue(0.8f);
                lavaeff.Parameters["xwave"].SetValue((int)0);
                lavaeff.Parameters["yoffset"].SetValue(1.0f * ((timer % 8600) / 860.0f));
                lavaeff.Parameters["depthbrightness"].SetValue((int)1);
                if (bg.lavacolor == 1)//green
                    lavaeff.Parameters["acidcolorpercent"].SetValue((int)1);
                else
                    lavaeff.Parameters["acidcolorpercent"].SetValue((int)0);

                // On the Shadow background the pillar is subtracted from the scene and
                // colorpercent is 0. The blend function goes back to Add after both passes.
                if (bg.backgroundType == BackgroundType.Shadow)
                    device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;

                for (int r = 0; r < 2; r++)
                {
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    lavaeff.Begin();
                    lavaeff.CurrentTechnique.Passes[0].Begin();
                    float width = 300;
                    if (r == 1)
                        width = 500;
                    width *= percent;
                    int yloc;
                    if (IsWaterFlippedVertically())
                        yloc = 0;
                    else
                        yloc = playheight;
                    float ang2;
                    if (IsWaterFlippedVertically())
                        ang2 = (float)Math.PI / 2;
                    else
                        ang2 = -(float)Math.PI / 2;
                    int ylength;
                    if (IsWaterFlippedVertically())
                        ylength = (int)(waterlevel + height);
                    else
                        ylength = (int)(playheight - waterlevel + height);
                    for (int j = -1; j <= 1; j++)
                    {
                        if (j == 0 || gamemode != GameMode.Mission)
                            if (position.X + j * playwidth + percent * 50 > 0 && position.X + j * playwidth - percent * 50 < screenwidth)
                            {
                                for (int i = -1; i <= 1; i += 2)
                                {
                                    // The source rectangle scrolls 3 pixels per frame in the first
                                    // pass only, since (1 - r) zeroes it in the second. The i = -1
                                    // strip sits at position.X, and the flipped i = 1 strip sits
                                    // width further along, with the direction negated when the
                                    // water is flipped.
                                    spriteBatch.Draw(lava,
                                        new Vector2(j * playwidth + position.X + (i + 1) * width / 2 * (IsWaterFlippedVertically() ? -1 : 1), yloc),
                                        new Rectangle(512 - ((timer * (1 - r) * 3) % 512), 0, ylength, 512),
                                        new Color(1, 1, 1, fadepercent),
                                        ang2, new Vector2(0, 512), new Vector2(1, width / 512), i == 1 ? SpriteEffects.FlipVertically : SpriteEffects.None, 0);
                                }
                            }
                    }

                    lavaeff.CurrentTechnique.Passes[0].End();
                    lavaeff.End();
                    spriteBatch.End();
                    // These settings apply only to the second pass. They stay on the shared effect
                    // afterwards, and the top of this method resets each of them before the next
                    // draw.
                    lavaeff.Parameters["softness"].SetValue((float)0.6);
                    lavaeff.Parameters["softness2"].SetValue((int)2);
                    lavaeff.Parameters["depthbrightness"].SetValue((int)0);
                    lavaeff.Parameters["scroll"].SetValue((timer % 130) / 130.0f);
                }

                if (bg.backgroundType == BackgroundType.Shadow)
                    device.RenderState.BlendFunction = BlendFunction.Add;
            }
        }


        /// <summary>
        /// A branching lightning bolt built recursively by its constructor. Each non-root instance
        /// is one segment starting at position, and it creates its children at once with delay + 1.
        /// Because every instance counts down in Update, each child strikes one frame after its
        /// parent, so the strike spreads outward from the root.
        /// </summary>
        public class StageLightning : EnemyShot
        {
            private int delay;
            private float targetangle;
            private float maxangle;
            private int numbranches;
            private float targetdistance;
            private bool isroot;


            /// <summary>
            /// A non-root segment picks a length of 50 to 99 and a random deviation from
            /// targetangle, doubled when the segment end is underwater. The deviation is clamped to
            /// between -0.8π and 0.4π. The segment's progress along targetangle is then taken off
            /// targetdistance, and once nothing is left the constructor returns without
            /// registering.
            /// </summary>
            public StageLightning(Vector2 pos, float targetAngle, float maxAngle, int numBranches, float targetDistance, int Delay, bool isRoot, Enemy owner)
            {
                this.owner = owner;
                reflectable = false;
                unbreakable = true;
                piercing = true;
                timeslowimmune = true;
                position = pos;
                targetangle = targetAngle;
                maxangle = maxAngle;
                targetdistance = targetDistance;
                delay = Delay;
                isroot = isRoot;
                numbranches = numBranches;
                Vector2 offset = Vector2.Zero;

                //update nextangle and angle to new temporary angle. sin/cos
                float newangle = 0;
                float distanceForThisSegment = 0;
                if (!isroot)
                {
                    distanceForThisSegment = rand.Next(50, 100); //is constant
                    float randAngle;
                    if (IsUnderWater(position + AngleToVector(targetangle) * distanceForThisSegment))
                        randAngle = RandUnit() * maxangle * 2; //no negative because it'll just get absorbed to 0
                    else
                        randAngle = RandUnit() * maxangle; //no negative because it'll just get absorbed to 0
                    randAngle = MathHelper.Clamp(randAngle, -(float)Math.PI / 1.25f, (float)Math.PI / 2.5f); //0* can reach 97, after moving the values become now, and then go down. so less limit up but more limit down(wont touch bg)
                    newangle = targetangle + randAngle;
                    offset = AngleToVector(newangle) * distanceForThisSegment;
                    //movement down the y axis since we dont move across the x axis, in the case that we're not spawning a root
                    targetdistance -= (float)Math.Cos(Math.Abs(newangle - targetangle)) * distanceForThisSegment;
                    if (targetdistance <= 0)
                    {
                        return;
                    }
                    
                    // A thin black-targeted preview line along the segment, with its lifetime set
                    // to this segment's delay.
                    ParticleSp p = new ParticleSp(ParticleSpType.Lightning);
                    p.position = position;
                    p.position2 = p.position + offset;
                    p.deletetime = delay;
                    p.laserwidth *= 0.6f;
                    p.customlasercolor = true;
                    p.colortarget = Color.Black;
                    p.wrap = true;
                }
                //growers
                if (numbranches > 0)
                {
                    int numGrowers = rand.Next(1, 3);//1-2
                    if (isroot)
                        numGrowers = 3;
                    for (int i = 0; i < numGrowers; i++)
                    {
                        int childbranches = 1;
                        if (IsUnderWater(position + offset) && rand.Next(0, 3) == 0)
                            childbranches = 2;
                        if (i == 0 || (isroot && i == 1))
                        {
                            childbranches = numBranches - 1;
                        }
                        new StageLightning(position + offset, targetangle, maxangle, childbranches, targetdistance, delay + 1, false, owner).shotid = shotid;
                    }
                }
                // After the children are spawned, these fields describe this segment itself:
                // targetangle becomes its direction and targetdistance its length. Update uses
                // them to place the strike.
                targetangle = newangle;
                targetdistance = distanceForThisSegment;

                // Only the root flashes the screen and plays a sound at spawn.
                if (isroot)
                {
                    ScreenFlash(.5f, 5);
                    Sound.Play("lightning", 1, 1);
                }
                enemyshots.Add(this);
            }

            /// <summary>
            /// Counts delay down; on the frame it reaches zero the bolt strikes and deletes itself.
            /// The root only flashes the screen and plays sounds. A segment breaks any conveyors it
            /// crosses, draws the thick bolt, and damages the player and enemies along its length.
            /// </summary>
            public override void Update()
            {
                delay--;
                if (delay == 0)
                {
                    //flash
                    int flashtime = rand.Next(brickheight, 180);
                    Particle p = new Particle(position + AngleToVector(targetangle) * targetdistance, Vector2.Zero, 4, 8, 5, new Color(.4f, .4f, 1f, .05f), Color.TransparentWhite, 0, flashtime, Vector2.One, Vector2.One, 0);
                    if (isroot)
                    {
                        ScreenFlash(.5f, 2 * 60);
                        Sound.Play("lightning", 1, 0);
                        Sound.Play("lightning", 1, -1);
                        Sound.Play("explode", 1, -1);
                    }
                    else
                    {
                        //main line

                        Vector2 offset = AngleToVector(targetangle) * targetdistance;
                        // Only type-4 special objects with a nonzero conveyordirection below 3 in
                        // magnitude are tested. A hit sets the direction to ±3 with the same sign,
                        // so the conveyor is not tested again.
                        for (int i = 0; i < specialobjects.Count(); i++)
                        {
                            if (specialobjects[i].type == 4)
                            {
                                if (specialobjects[i].conveyordirection != 0)
                                {
                                    if (Math.Abs(specialobjects[i].conveyordirection) < 3)
                                    {
                                        // Conveyor endpoints are moved into world space with
                                        // camera - playwidth. They are then stepped right by
                                        // playwidth while both lie left of both ends of the bolt,
                                        // so the copy tested is the first one not wholly to the
                                        // left of it.
                                        Vector2 pos1= new Vector2(specialobjects[i].pos1.X + camera - playwidth, specialobjects[i].pos1.Y);
                                        Vector2 pos2= new Vector2(specialobjects[i].pos2.X + camera - playwidth, specialobjects[i].pos2.Y);
                                        while (pos1.X < position.X && pos2.X < position.X && pos1.X < position.X + offset.X && pos2.X < position.X + offset.X)
                                        {
                                            pos1.X += playwidth;
                                            pos2.X += playwidth;
                                        }
                                        if (LineSegmentIntersection(position, position + offset, pos1, pos2))
                                        {
                                            specialobjects[i].conveyordirection = (int)Math.Sign(specialobjects[i].conveyordirection) * 3; //break conveyors
                                        }
                                    }
                                }
                            }
                        }

                        // The visible bolt is 3 to 4 times the default line width, with deletetime
                        // 1 and deletespeed 1/120.
                        ParticleSp p2 = new ParticleSp(ParticleSpType.Lightning);
                        p2.position = position;
                        p2.position2 = p2.position + offset;
                        p2.deletetime = 1;
                        p2.deletespeed = (1f / 120);
                        p2.laserwidth *= 3 + (float)rand.NextDouble();
                        p2.customlasercolor = true;
                        p2.colortarget = Color.Black;
                        p2.wrap = true;
                        //electric travels along, from start to finish...
                        offset = AngleToVector(targetangle);
                        Vector2 offset2 = AngleToVector(targetangle + (float)Math.PI / 2);
                        // Steps back from the tip 30 units at a time and tests after each step.
                        // For example, a 70-long segment tests at 40, 10 and -20 along its
                        // direction, each time within radius 20 for the player and the enemies.
                        while (targetdistance > 0)
                        {
                            if (rand.Next(0, 3) == 0)
                            {
                                new Particle(position + offset * targetdistance, offset2 * RandUnit(), 2, 1, 0, Color.White, Color.White, RandUnit() * 10, rand.Next(brickheight, 120));
                            }
                            targetdistance -= 30;
                            CollisionRadiusPlayer(position + offset * targetdistance, 20, 15, false, 2, owner);
                            collisioninfo.Add("stagehazard:1");
                            collisioninfo.Add("stagelightning:1");
                            CollisionRadiusEnemy(position + offset * targetdistance, 20, 20, shotid, new int[0], true, 1f, Vector2.Zero, owner);
                        }
                    }
                    //all positions and so on were set on spawn, so its simple- ends when out of distance left needed. shadow = default initialiser
                    delete = true;

                }
            }
            /// <summary>
            /// Draws nothing itself; the bolt appears only through the particles created in the
            /// constructor and Update.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
            }

            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix)
            {
            }
        }


        public partial class StageCyclone : EnemyShot
        {

            public float percent = 0;
            public bool fading = false;
            public int timer;
            public int maxtime;
            private bool deleteduringnoweather;
            private float lavapercent;
            /// <summary>
            /// Static, so a single value is shared by every cyclone.
            /// </summary>
            public static float volume = 0;
            /// <summary>
            /// Moves the spawn x away from the player: while x is within 150 of the player, it
            /// retries at start plus a random offset scaled by i. i grows by 10 from 100 until it
            /// reaches playwidth, after which the last x is kept. The cyclone then starts at y 0,
            /// moving horizontally at xspeed, and adds itself to enemyshots.
            /// </summary>
            public StageCyclone(float x, float xspeed, int maxTime, bool DeleteDuringNoWeather)
            {
                float start = x;
                for(float i=100;Math.Abs(x-player.position.X)<150 && i<playwidth;i+=10)
                    x = start + RandUnit() * i;

                reflectable = false;
                unbreakable = true;
                position = new Vector2(x, 0);
                speed = new Vector2(xspeed, 0);
                maxtime = maxTime;
                timeslowimmune = true;
                deleteduringnoweather = DeleteDuringNoWeather;
                enemyshots.Add(this);
            }
        }
    }
}
