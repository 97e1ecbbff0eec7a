/*
 * Draws the Aekros enemy in its special layers and a space backdrop for its fight. DrawSpecial
 * handles three cases. In the background after death it draws a tinted egg with rising particle
 * streams. After death with cracking it fills the screen through an explosion shader. While alive
 * it draws necks, beaks, eye and a cycling core, each as a centre copy plus faded echo copies
 * whose number and spread shrink over the first 700 frames. DrawSpaceBackground draws scrolling
 * swirl and streak layers only while coreaction is Normal, and returns whether it drew.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class Aekros : Main.Enemy
        {
            #region Draw
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
				// Background pass after death: only the egg and its particles are drawn, then the
				// method returns before any alive-state drawing.
				if (isInBackground && coreaction == CoreAction.Dead)
				{
					Vector2 shake = AngleToVector(shakeangle) * 1f;
					spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
					// egg
					{
						int doingframe = 0;
						// doingframe is fixed at 0, so the source is the first cell (1224, 0) of
						// the core sheet; the egg rotates with its height, position.Y / 200
						// radians.
						DrawBasic(spriteBatch, tex, position + shake, new Rectangle(1224 + doingframe % 2 * 412, doingframe / 2 * 358, 412, 358), position.Y / 200f * 1f, Vector2.One * 0.4f, new Color(0.2f, 0.3f, 0.4f, 1f));
						// Four particle streams: stream 0 starts at the egg centre, streams 1 to 3
						// sit 40 px out at 120, 240 and 360 degrees.
						for (int i = 0; i < 4; i++)
						{
							Vector2 offset, start;
							if (i == 0)
							{
								offset = Vector2.Zero;
								start = new Vector2(50f, -100f);
							}
							else
							{
								offset = AngleToVector(i * (float)Math.PI * 2f / 3f) * 40f;
								start = new Vector2(50f, -100f);
							}
							// Each stream places particles every 0.3 along its path, and the
							// starting phase cycles with time. For frame 30 and i 0, a starts at
							// 0.5 % 0.3 = 0.2, giving particles at 0.2, 0.5 and 0.8 that grow with
							// a and fade as 1 - a.
							for (float a = (frame / 60f + i / 4f) % 0.3f; a <= 1f; a += 0.3f)
							{
								DrawBasic(spriteBatch, texture[7], position + offset + start * a, new Rectangle(768, 768, 256, 256), a * (1f + i * 0.2f) + i, Vector2.One * a, new Color(1f, 1f, 1f, 1f - a));
							}
						}
					}
					spriteBatch.End();
					return;
				}

				// Dead with cracking and not in the background: a full-screen explosion shader
				// pass replaces the creature, and its animation repeats every 120 frames.
				if (coreaction == CoreAction.Dead && crackpercent > 0f)
				{
					device.Textures[1] = rainbow;
					fxexplode.Parameters["anim"].SetValue((frame / 120f) % 1f);
					fxexplode.Parameters["percent"].SetValue(MathHelper.Clamp(crackpercent * 1f, 0f, 1f));
					fxexplode.Parameters["center"].SetValue(new Vector2(0.25f, -0.05f));
					spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
					fxexplode.Begin();
					fxexplode.CurrentTechnique.Passes[0].Begin();
					spriteBatch.Draw(transition, new Rectangle(0, 0, 800, 800), new Rectangle(0, 0, 512, 512), Color.White);
					fxexplode.CurrentTechnique.Passes[0].End();
					fxexplode.End();
					spriteBatch.End();
					// Texture slot 1 is cleared again so the rainbow does not leak into later
					// shader draws.
					device.Textures[1] = null;
					return;
				}

				// Also catches Dead with no cracking outside the background pass, so nothing is
				// drawn in that case.
				if (dead || frame == 0 || coreaction == CoreAction.Dead)
				{
					return;
				}
				if (drawingTopLayer && !clashing)
				{
					device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
				}
				// headbase circles with radius 7 at frame/18 rad, and headbasenext is the same
				// vector turned 90 degrees, so alternating echoes swing out of step.
				Vector2 headbase = AngleToVector(frame / 18f) * 7f;
				Vector2 headbasenext = RotateVectorAroundPoint(headbase, Vector2.Zero, (float)Math.PI / 2f);
				// The two beak parts bob by 6 px around y 100 and 320 and tilt by up to 0.03 rad,
				// a quarter cycle apart.
				Vector2 beak1 = new Vector2(0f, 100f + (float)Math.Sin(frame / 30f) * 6f);
				float angle1 = (float)Math.Sin(frame / 30f - Math.PI / 2f) * 0.03f;
				Vector2 beak2 = new Vector2(0f, 320f + (float)Math.Cos(frame / 30f) * 6f);
				float angle2 = (float)Math.Cos(frame / 30f - Math.PI / 2f) * 0.03f;
				// The centre copy uses enemyEffect unless cracking, when the crack shader and its
				// three extra textures are bound instead.
				Effect fxtoggle = enemyEffect;
				if (crackpercent > 0f)
				{
					fxcrack.Parameters["anim"].SetValue(frame / 60f);
					fxcrack.Parameters["destroy"].SetValue(destroypercent);
					fxcrack.Parameters["reverse"].SetValue((drawingTopLayer) ? 1 : 0);
					fxcrack.Parameters["white"].SetValue((crackpercent) % 1f);
					fxcrack.Parameters["crackpercent"].SetValue(MathHelper.Clamp(crackpercent, 0f, 1f));
					device.Textures[1] = texcrack;
					device.Textures[2] = stainedglass;
					device.Textures[3] = rainbow;
					fxtoggle = fxcrack;
				}
				// shineness starts at 1 on frame 0 and falls linearly to 0 by frame 700; second
				// form skips this intro glow.
				float shineness = 1f - MathHelper.Clamp(frame / 700f, 0f, 1f);
				if (secondform)
				{
					shineness = 0f;
				}
				float maxduplicate = 2f;
				if (GetGraphicMode() == GraphicMode.Simple)
				{
					maxduplicate = 1f;
				}
				if (GetGraphicMode() == GraphicMode.Ugly || crackpercent > 0f)
				{
					// Ugly mode, or any cracking, leaves no echoes once the intro glow is
					// over.
					maxduplicate = 0f;
				}
				// Blends from 7 echoes at full glow down to the mode's count. At frame 350
				// (shineness 0.5) in the normal mode this gives lerp(7, 2, 0.5) = 4.5, and the
				// echo spread is scaled by 2.
				maxduplicate = MathHelper.Lerp(7f, maxduplicate, 1f - shineness);
				headbase *= MathHelper.Lerp(3f, 1f, 1f - shineness);
				headbasenext *= MathHelper.Lerp(3f, 1f, 1f - shineness);
				// Echo alpha is shared out as 0.3 divided by the echo count, e.g. 0.15 for 2; with
				// no echoes the alpha is 0 so there is no division.
				Color timestentcolor = new Color(1f, 1f, 1f, (maxduplicate > 0) ? (0.3f / maxduplicate) : 0);
				if (frame < 700)
				{
					// During the intro the echoes start fully white and ease toward that faint
					// colour.
					timestentcolor = Color.Lerp(Color.White, timestentcolor, 1f - shineness);
				}
				Color colorerino = GetDefaultColor();
				if (crackpercent > 0f)
				{
					colorerino = Color.White;
					if (drawingTopLayer)
					{
						// On the top layer while cracking, the centre copy shows in proportion to
						// destroypercent, reaching full alpha at 0.5.
						colorerino = new Color(1f, 1f, 1f, destroypercent * 2f);
					}
				}
				// base
				int duplicate = (int)Math.Ceiling(maxduplicate);
				if (!secondform)
				{
					for (int i = -duplicate; i <= duplicate; i++)
					{
						Color colorfade = colorerino;
						if (i != 0)
						{
							colorfade = timestentcolor;
							if (maxduplicate != duplicate)
							{
								colorfade.A = (byte)(colorfade.A * MathHelper.Clamp(maxduplicate - Math.Abs(i) + 1f, 0f, 1f));
							}
						}
						// All copies share the rounded position plus a crack shake of up to 5 px
						// at crackpercent 1.
						Vector2 shake = RoundVector(position) + AngleToVector(shakeangle) * crackpercent * 5f;
						if (duplicate > 0 && Math.Abs(i) % 2 == 0)
						{
							shake += headbase * i;
						}
						if (duplicate > 0 && Math.Abs(i) % 2 == 1)
						{
							shake += headbasenext * i;
						}
						// Only the centre copy below the top layer is alpha-blended; echoes and
						// top-layer drawing are additive glows.
						if (i == 0 && !drawingTopLayer)
						{
							spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
						}
						else
						{
							spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
						}
						if (i == 0)
						{
							fxtoggle.Begin();
							fxtoggle.CurrentTechnique.Passes[0].Begin();
						}
						float neckangle = (float)Math.Sin(frame / 40f) * 0.08f;
						float neckangle2 = (float)Math.Cos(frame / 40f) * 0.08f;
						// neck
						for (int j = -1; j <= 1; j += 2)
						{
							// Each side is mirrored by j: the flip, the x offset and the sign of
							// the sway angle all follow j, and the origin moves with j so both
							// halves pivot at matching points.
							DrawBasic(spriteBatch, tex, shake + new Vector2(130 * j, -90), new Rectangle(419, 423, 520, 256), neckangle * j, Vector2.One, colorfade, (j > 0) ? SpriteEffects.FlipHorizontally : SpriteEffects.None, new Vector2(260f - j * 246, 239f));
							DrawBasic(spriteBatch, tex, shake + new Vector2(90 * j, 60), new Rectangle(0, 618, 418, 179), neckangle2 * j, Vector2.One, colorfade, (j > 0) ? SpriteEffects.FlipHorizontally : SpriteEffects.None, new Vector2(209f - j * 200, 85f));
						}
						// beak
						DrawBasic(spriteBatch, tex, beak1 + shake, new Rectangle(322, 0, 415, 211), angle1, Vector2.One, colorfade);
						// Neck and beak rows at y 0 are drawn in this loop, before all head
						// copies, so the head from row 211 lands on top of them.
						DrawBasic(spriteBatch, tex, beak2 + shake, new Rectangle(733, 0, 286, 211), angle2, Vector2.One, colorfade);
						if (i == 0)
						{
							fxtoggle.CurrentTechnique.Passes[0].End();
							fxtoggle.End();
						}
						spriteBatch.End();
					}
					// head
					for (int i = -duplicate; i <= duplicate; i++)
					{
						Vector2 shake = RoundVector(position) + AngleToVector(shakeangle) * crackpercent * 5f;
						if (duplicate > 0 && Math.Abs(i) % 2 == 0)
						{
							shake += headbase * i;
						}
						if (duplicate > 0 && Math.Abs(i) % 2 == 1)
						{
							shake += headbasenext * i;
						}
						if (i == 0 && !drawingTopLayer)
						{
							spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
						}
						else
						{
							spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
						}
						if (i == 0)
						{
							fxtoggle.Begin();
							fxtoggle.CurrentTechnique.Passes[0].Begin();
						}
						Color colorfade = colorerino;
						if (i != 0)
						{
							colorfade = timestentcolor;
							if (maxduplicate != duplicate)
							{
								colorfade.A = (byte)(colorfade.A * MathHelper.Clamp(maxduplicate - Math.Abs(i) + 1f, 0f, 1f));
							}
						}
						// eye
						DrawBasic(spriteBatch, tex, shake, new Rectangle(0, 0, 324, 618), 0f, Vector2.One, colorfade, SpriteEffects.None, new Vector2(162f, 180f));
						// beak
						DrawBasic(spriteBatch, tex, beak1 + shake, new Rectangle(322, 211, 415, 211), angle1, Vector2.One, colorfade);
						DrawBasic(spriteBatch, tex, beak2 + shake, new Rectangle(733, 211, 286, 211), angle2, Vector2.One, colorfade);
						if (i == 0)
						{
							fxtoggle.CurrentTechnique.Passes[0].End();
							fxtoggle.End();
						}
						spriteBatch.End();
					}
				}
				// Outside second form the core is drawn with enemyEffect even while cracking; in
				// second form it keeps the crack shader.
				if (!secondform)
				{
					fxtoggle = enemyEffect;
				}
				// The core is skipped on a top-layer pass unless the enemy is clashing.
				if (!drawingTopLayer || clashing)
				{
					// The core animates through 8 cells of a 2-column sheet at x 1224. Cell 5, for
					// example, is column 1 and row 2, giving source (1636, 716). It advances every
					// 3 frames, or every 2 in second form.
					int texturestain = frame / 3 % 8;
					if (secondform)
					{
						texturestain = frame / 2 % 8;
					}
					Vector2 coreshake = Vector2.Zero;
					if (secondform)
					{
						if (coreattack == CoreAttack.Swoop)
						{
							// During a swoop the core shakes by 20 px when coretimer is 0 and by
							// 10 px at 60, settling at coretimer 120.
							float a = 1f - coretimer / 120f;
							if (a > 0f)
							{
								coreshake = AngleToVector(shakeangle) * 20f * a;
							}
						}
						if (GetGraphicMode() != GraphicMode.Ugly)
						{
							// main body
							spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
							// Additive trails lag behind along speedlerp: two of them in Shiny
							// mode, one otherwise, and none in Ugly mode.
							if (GetGraphicMode() == GraphicMode.Shiny)
							{
								DrawBasic(spriteBatch, tex, position - speedlerp * 12f + coreshake, new Rectangle(1224 + texturestain % 2 * 412, texturestain / 2 * 358, 412, 358), 0f, Vector2.One, new Color(1f, 1f, 1f, 0.5f));
								DrawBasic(spriteBatch, tex, position - speedlerp * 6f + coreshake, new Rectangle(1224 + texturestain % 2 * 412, texturestain / 2 * 358, 412, 358), 0f, Vector2.One, new Color(1f, 1f, 1f, 0.8f));
							}
							else
							{
								DrawBasic(spriteBatch, tex, position - speedlerp * 10f + coreshake, new Rectangle(1224 + texturestain % 2 * 412, texturestain / 2 * 358, 412, 358), 0f, Vector2.One, new Color(1f, 1f, 1f, 0.8f));
							}
							spriteBatch.End();
						}
					}
					for (int i = -duplicate; i <= duplicate; i++)
					{
						Vector2 shake = RoundVector(position) + AngleToVector(shakeangle) * crackpercent * 5f;
						if (duplicate > 0 && Math.Abs(i) % 2 == 0)
						{
							shake += headbase * i;
						}
						if (duplicate > 0 && Math.Abs(i) % 2 == 1)
						{
							shake += headbasenext * i;
						}
						if (i == 0 && (!drawingTopLayer || clashing))
						{
							spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
						}
						else
						{
							spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
						}
						if (i == 0)
						{
							fxtoggle.Begin();
							fxtoggle.CurrentTechnique.Passes[0].Begin();
						}
						Color colorfade = colorerino;
						if (i != 0)
						{
							colorfade = timestentcolor;
							if (maxduplicate != duplicate)
							{
								colorfade.A = (byte)(colorfade.A * MathHelper.Clamp(maxduplicate - Math.Abs(i) + 1f, 0f, 1f));
							}
						}
						// While clashing, the centre core is drawn at alpha 200 and then drawn
						// again additively just below to brighten it.
						if (clashing && i == 0)
						{
							colorfade.A = 200;
						}
						// In second form the core sits at the body position itself instead of
						// being offset by headpos.
						Vector2 head = shake + headpos;
						if (secondform)
						{
							head = shake;
						}
						DrawBasic(spriteBatch, tex, head + coreshake, new Rectangle(1224 + texturestain % 2 * 412, texturestain / 2 * 358, 412, 358), 0f, Vector2.One, colorfade);
						if (i == 0)
						{
							fxtoggle.CurrentTechnique.Passes[0].End();
							fxtoggle.End();
						}
						spriteBatch.End();
						if (i == 0 && clashing)
						{
							spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
							DrawBasic(spriteBatch, tex, head + coreshake, new Rectangle(1224 + texturestain % 2 * 412, texturestain / 2 * 358, 412, 358), 0f, Vector2.One, colorfade);
							spriteBatch.End();
                        }
                    }
                }
				// Puts back the default blend function and clears texture slots 1 and 2 that the
				// crack shader used.
				device.RenderState.BlendFunction = BlendFunction.Add;
				device.Textures[1] = null;
				device.Textures[2] = null;
            }
            public bool DrawSpaceBackground(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
			{
				// Draws only while coreaction is Normal and returns true; in any other state it
				// draws nothing and returns false.
				if (coreaction == CoreAction.Normal)
				{
					// backgroundtype picks the direction: positive fades in forward streaks,
					// negative fades in backward streaks. With the 0.7 bias both swirl layers show
					// at 0.7 when it is 0, and at 1 only the forward swirl remains.
					float transforwards = MathHelper.Clamp(backgroundtype, 0f, 1f);
					float transbackwards = MathHelper.Clamp(-backgroundtype, 0f, 1f);
					float transspaceforwards = MathHelper.Clamp(backgroundtype + 0.7f, 0f, 1f);
					float transspacebackwards = MathHelper.Clamp(-backgroundtype + 0.7f, 0f, 1f);
					float cc = GetContrast();
					// Background scroll is scaled by 10 into source-texture pixel offsets, with
					// the sign of X flipped.
					int xxx = (int)(backgroundscroll.X * -10f);
					int yyy = (int)(backgroundscroll.Y * 10f);
					int swirlyfx = 2;
					bgfx[swirlyfx].Parameters["xspeed"].SetValue(0);
					bgfx[swirlyfx].Parameters["yspeed"].SetValue((frame / -200f) * 1f);
					float colorness = cc * transspaceforwards;
					bgfx[swirlyfx].Parameters["color2"].SetValue(new Vector3(0f, 0f, 1f * 0.2f * colorness));
					device.Textures[1] = clouds2;
					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
					bgfx[swirlyfx].Begin();
					bgfx[swirlyfx].CurrentTechnique.Passes[0].Begin();
					device.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
					device.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
					// Turned 90 degrees about its top-left corner at x = screenwidth, the
					// screenheight by screenwidth rectangle covers the whole screen; its source is
					// twice as wide as the screen is tall.
					spriteBatch.Draw(transition, new Rectangle(screenwidth + 0, 0 + 0, screenheight, screenwidth), new Rectangle(yyy, xxx, screenheight * 2, screenwidth), new Color(0.1f * colorness, 0.1f * colorness, 0.3f * colorness, 1f), (float)Math.PI / 2f, Vector2.Zero, SpriteEffects.None, 0f);
					bgfx[swirlyfx].CurrentTechnique.Passes[0].End();
					bgfx[swirlyfx].End();
					spriteBatch.End();
					// The backward swirl is an unrotated, additive second copy drawn only while it
					// has some weight.
					if (transspacebackwards > 0f)
					{
						colorness = cc * transspacebackwards;
						bgfx[swirlyfx].Parameters["color2"].SetValue(new Vector3(0f, 0f, 1f * 0.2f * colorness));
						spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
						bgfx[swirlyfx].Begin();
						bgfx[swirlyfx].CurrentTechnique.Passes[0].Begin();
						device.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
						device.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
						spriteBatch.Draw(transition, new Rectangle(0 + 0, 0 + 0, screenwidth, screenheight), new Rectangle(0 - xxx, 0 + yyy, screenheight * 2, screenwidth), new Color(0.1f * colorness, 0.1f * colorness, 0.3f * colorness, 1f), 0f, Vector2.Zero, SpriteEffects.None, 0f);
						bgfx[swirlyfx].CurrentTechnique.Passes[0].End();
						bgfx[swirlyfx].End();
						spriteBatch.End();
					}
					spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
					device.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
					device.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
					// forwards lines
					int scanline = 3;
					if (GetGraphicMode() == GraphicMode.Ugly)
					{
						scanline = 4;
					}
					// The random generator is reseeded with a fixed value on every call, so each
					// streak keeps the same speed from frame to frame.
					Random r = new Random(139);
					if (transforwards > 0f)
					{
						for (int i = 0; i < screenheight; i += scanline)
						{
							// t grows with distance from the vertical centre and is at most 0 in
							// the middle third. With screenheight 600, i = 0 gives t = 1 while i =
							// 200 gives 0, so that line is skipped.
							float t = Math.Abs(((int)(screenheight / 2f) - i)) / (float)(screenheight / 2) * 1.5f - 0.5f;
							if (t > 0f)
							{
								// Each strip of gradient is turned a quarter turn to lie across
								// the screen. Its source scrolls at 20 plus up to 40 × (1 + t)
								// pixels per frame, so the outer lines move faster.
								spriteBatch.Draw(gradient, new Rectangle(0, i, scanline, screenwidth), new Rectangle(0, (int)(frame * (20f + (float)r.NextDouble() * 40f * (1 + t))), scanline, screenwidth), new Color(1f, 1f, 1f, t * cc * transforwards), -(float)Math.PI / 2f, new Vector2(scanline, 0f), SpriteEffects.None, 0f);
							}
						}
					}
					r = new Random(1024);
					if (transbackwards > 0f)
					{
						// Backward streaks are vertical strips every scanline pixels across
						// playheight. They are rotated by π from the bottom edge, and their weight
						// t rises from 0 at the horizontal centre.
						for (int i = 0; i < playheight; i += scanline)
						{
							float t = Math.Abs(((int)(screenwidth / 2f) - i)) / (float)(screenwidth / 2) * 1f - 0f;
							if (t > 0f)
							{
								spriteBatch.Draw(gradient, new Rectangle(i, screenheight, scanline, screenwidth), new Rectangle(0, (int)(frame * (20f + (float)r.NextDouble() * 40f * (1 + t))), scanline, screenwidth), new Color(1f, 1f, 1f, t * cc * transbackwards), -(float)Math.PI, new Vector2(scanline, 0f), SpriteEffects.None, 0f);
							}
						}
					}
					spriteBatch.End();
					return true;
				}
				return false;
			}

            #endregion
        }
    }
}
