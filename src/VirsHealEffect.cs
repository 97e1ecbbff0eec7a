/*
 * An enemy shot whose Update and DrawSpecial run no collision checks: a glowing orb that arcs from
 * its start position to an end point over maxtime frames, then deletes itself. When a Virs is
 * given, endpos is stored relative to that Virs, so the destination follows it as it moves.
 * Otherwise endpos is stored relative to the start point. Update only advances the travel
 * fraction, the spin and an optional fade-out. DrawSpecial works out the point on the arc and
 * draws three passes: additive shrinking rings, a core shaded by circuitEffect, and an
 * alpha-blended flickering core.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
namespace kitty
{
    public partial class Main : Game
    {
        public class VirsHealEffect : EnemyShot
        {
            Vector2 endpos;
            bool exploding = false;
            float explodepercent = 0;
            float angle;
            float rotation;
            float colorindex;
            int timer = 0;
            int graphicindex;
            int shotnum;
            float angleoffset;
            float percent;
            Virs follow;
            int maxtime;
            public VirsHealEffect(Vector2 Position, Vector2 endpos, int time, Virs follow)
            {
                position = Position;
                // Storing an offset, not the absolute point, lets DrawSpecial and the
                // end-of-flight particles add follow.position each frame.
                if (follow != null)
                {
                    this.endpos = endpos - follow.position;
                }
                else
                {
                    this.endpos = endpos - Position;
                }
                this.follow = follow;
                maxtime = time;
                // shotnum in 0..99 offsets the circuit border animation so that shots are out of
                // phase.
                shotnum = rand.Next(0, 100);
                colorindex = (float)rand.NextDouble();
                rotation = RandUnit();
                // graphicindex is 0 or 1 and picks one of two 64-pixel sprite columns.
                graphicindex = rand.Next(0, 2);
                angleoffset = RandAngle();
                percent = 0f;
                reflectable = false;
                timeslowimmune = true;
                piercing = true;
                enemyshots.Add(this);
            }
            public override void Update()
            {
                // While exploding, the shot neither travels nor spins; it fades for about 20
                // updates and then deletes.
                if (exploding)
                {
                    explodepercent += 1f / 20f;
                    if (explodepercent > 1f)
                    {
                        delete = true;
                    }
                    return;
                }
                timer++;
                angle += rotation / 10f;
                // percent advances by 1/maxtime per update, so maxtime 60 gives a 60-frame flight.
                // With maxtime 0, float division gives infinity and the shot deletes on its first
                // update.
                percent += 1f / maxtime;
                if (percent >= 1f)
                {
                    delete = true;
                    // End-of-flight particles appear only when there is a Virs to follow.
                    if (follow != null)
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            Particle p = new Particle(endpos + follow.position, Vector2.Zero, 2, 0, 4, Color.White, Color.TransparentWhite, 5, 20);
                        }
                    }
                }
            }
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameraMatrix)
            {
                Color p;
                Vector2 pos;
                if (follow != null) pos = endpos + follow.position;
                else pos = endpos + position;
                float distance = Distance(position, pos);
                Vector2 v = Vector2.Lerp(position, pos, percent);
                // The sideways bow along angleoffset is sin(percent·π)·distance/2. It is zero at
                // both ends and peaks at the midpoint, so a 200 px flight bows out 100 px.
                v += AngleToVector(angleoffset) * (float)Math.Sin(percent * 3.1415927f) * distance / 2f;
                // Size stays at 15 until the halfway point, then shrinks linearly to 0. At percent
                // 0.75 it is 15·0.5 = 7.5.
                float size = 15f * MathHelper.Clamp(2f - percent * 2f, 0f, 1f);
                // Draws at -playwidth, 0 and +playwidth after Loop, so the orb shows across the
                // horizontal wrap. Copies more than 80 px outside the visible width are skipped.
                for (int o = -1; o <= 1; o++)
                {
                    Vector2 fs = Loop(v);
                    fs.X += playwidth * o;
                    if (fs.X + 80 >= 0 && fs.X - 80 <= screenwidth / camerazoom)
                    {
                        int count = 1;
                        // Seeding with shotid repeats the same scatter every frame for this shot.
                        Random r = new Random(shotid);
                        if (exploding)
                        {
                            count = 5;
                        }
                        for (int j = 0; j < count; j++)
                        {
                            float extraalpha = 1f;
                            float extraangle = angle;

                            if (exploding)
                            {
                                // fs is not reset between copies, so each of the five exploding
                                // copies adds its offset on top of the previous ones.
                                fs += AngleToVector((float)r.NextDouble() * 3.1415927f * 2f) * (float)r.NextDouble() * 4 * size * explodepercent;
                                extraalpha = 1 - explodepercent;
                                extraangle += ((float)r.NextDouble() * 2 - 1) * (1 - explodepercent);
                            }


                            Color color = Color.Lerp(bg.circuitcolor, bg.circuitcolor2, colorindex);
                            if (terrainfadepercent < 1)
                            {
                                color = Color.Lerp(Color.Black, color, terrainfadepercent);
                            }
                            // p is the colour inverse of the circuit colour and tints the ring
                            // pass.
                            p = new Color(1f - (float)color.R / 255, 1f - (float)color.G / 255, 1f - (float)color.B / 255);
                            // circuitEffect reads the white pixel and the current ground texture
                            // from sampler slots 1 and 2.
                            device.Textures[1] = whitepixel;
                            device.Textures[2] = groundtexture[bg.groundtexnum];

                            circuitEffect.Parameters["borderanim"].SetValue(shotnum * 0.846f + timer / 10f);

                            if (bg.backgroundType == BackgroundType.Shadow)
                            {
                                circuitEffect.Parameters["color2"].SetValue(new Vector3(0));
                            }
                            else
                            {
                                circuitEffect.Parameters["color2"].SetValue(color.ToVector3());
                            }
                            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameraMatrix);

                            if (!exploding)
                            {
                                // The ring scale is f and the alpha is 1 - f. At timer 0 the rings
                                // sit at f = 0, 0.2, …, 1. At timer 5 the start is 5.9 % 0.2 =
                                // 0.1, giving 0.1, 0.3, …, 0.9. The rings therefore shrink and
                                // brighten, and the pattern repeats every 10 frames.
                                for (float f = (300 - timer) / 50f % 0.2f; f <= 1f; f += 0.2f)
                                {
                                    spriteBatch.Draw(shottexture, fs, new Rectangle(256 
                                        + graphicindex * 64, 128, 64, 64), 
                                        new Color(p, 1f - f),
                                        extraangle, new Vector2(32f), size * f * 2f * extraalpha / 22f, SpriteEffects.None, 0f);
                                }
                            }
                            // The batch restarts so that the core is drawn inside the
                            // circuitEffect pass.
                            spriteBatch.End();
                            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameraMatrix);
                            circuitEffect.Begin();
                            circuitEffect.CurrentTechnique.Passes[0].Begin();
                            spriteBatch.Draw(shottexture, fs, new Rectangle(384 
                                + graphicindex * 64, 512, 64, 64), Color.White, 
                                extraangle, new Vector2(32f), size * extraalpha / 22f, SpriteEffects.None, 0f);
                            circuitEffect.CurrentTechnique.Passes[0].End();
                            circuitEffect.End();
                            spriteBatch.End();

                            // The last core's alpha is sin(timer/2 + shotid·10)·0.5 + 0.5, which
                            // swings between 0 and 1.
                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameraMatrix);
                            spriteBatch.Draw(shottexture, fs, new Rectangle(384 + 
                                graphicindex * 64, 512, 64, 64), 
                                new Color(color, (float)Math.Sin(timer / 2f + shotid * 10) * 0.5f + 0.5f),
                                extraangle, new Vector2(32f), size * extraalpha / 22f, SpriteEffects.None, 0f);
                            spriteBatch.End();
                        }
                    }
                }
            }
        }
    }
}
