/*
 * Draws a spinning boss in several sprite batch passes and changes how it takes damage depending
 * on where a hit lands. DrawSpecial first draws an additive motion trail, then up to three body
 * layers that crossfade between animation frames. It adds glow circles and arcs whose strength
 * grows with the absolute value of sawspinspeed. Each pass begins and ends its own batch with the
 * shared effect enemyEffectH, and the effect's alpha is reset to 1 at the end. Damage halves hits
 * from behind when they pierce defense. Otherwise it sets the guard flags only for the duration of
 * the base call.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty {
	public partial class Main : Game {
		public partial class Ghemzaw : Enemy {
			enum AI {
				Spin,
				Attack
			}


			public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground) {
				// The draw position is pushed up to 3 units along shakeangle, scaled by
				// shakepercent.
				Vector2 usepos = position + AngleToVector(shakeangle) * shakepercent * 3;

				// Over spawning the scale goes from (0, 6) at frame 0 to (1, 1) at frame 20,
				// widening while it flattens.
				var dim = new Vector2(spawnframe / 20f, 6 - spawnframe / 20f * 5);
				// lookdirection is rotated into the body's frame, stretched by (7, 17) and rotated
				// back, giving an offset along an ellipse aligned with the body.
				Vector2 sawoffset = RotateVectorAroundPoint(lookdirection, Vector2.Zero, -angle);
				sawoffset *= new Vector2(7, 17);
				sawoffset = RotateVectorAroundPoint(sawoffset, Vector2.Zero, angle);

				// Trail copies sit 3, 6 and 9 times the speed-scaled movement direction behind the
				// body.
				Vector2 speeddir = movedir;
				speeddir *= Distance(Vector2.Zero, speed);

				enemyEffectH.Parameters["alpha"].SetValue(0.3f * glowpercent);
				spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
				enemyEffectH.Begin();
				enemyEffectH.CurrentTechnique.Passes[0].Begin();
				for (int i = 1; i < 4; i++) {
					// Cells are 256 px in a 4-column grid; animframe 5.6 truncates to 5, giving
					// source (256, 256).
					DrawBasic(spriteBatch, tex, usepos - speeddir * 3 * i, new Rectangle((int)animframe % 4 * 256, (int)animframe / 4 * 256, 256, 256), angle - MathHelper.PiOver2, dim, new Color(c, GetColorChangeAlpha()));
				}
				enemyEffectH.CurrentTechnique.Passes[0].End();
				enemyEffectH.End();
				spriteBatch.End();

				for (int sawlayer = 0; sawlayer < 3; sawlayer++) {
					// Layer 1 draws only outside graphic mode 0, outside clean screenshots and
					// when the absolute spin speed is at least 0.35.
					if(sawlayer != 1 || (GetGraphicMode() != 0 && !IsCleanScreenshot() && !(Math.Abs(sawspinspeed) < 0.35f))) {
						if (sawlayer == 1) {
							// Layer 1 is the next frame, drawn with alpha equal to the fraction of
							// animframe. At animframe 2.25, frame 2 is drawn opaque and frame 3 at
							// 0.25.
							enemyEffectH.Parameters["alpha"].SetValue(animframe - (int)animframe);
						} else {
							enemyEffectH.Parameters["alpha"].SetValue(1);
						}
						if (sawlayer == 2) {
							spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
							enemyEffectH.Begin();
							enemyEffectH.CurrentTechnique.Passes[0].Begin();
							DrawBasic(spriteBatch, tex, usepos + sawoffset, new Rectangle(768, 256, 256, 256), angle - MathHelper.PiOver2, dim, new Color(c, GetColorChangeAlpha()));
							enemyEffectH.CurrentTechnique.Passes[0].End();
							enemyEffectH.End();
							spriteBatch.End();
						} else {

							// Frames wrap over 7 cells; animframe 6.5 on layer 1 gives 7 % 7 = 0.
							int use = (int)(animframe + sawlayer) % 7;

							spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
							enemyEffectH.Begin();
							enemyEffectH.CurrentTechnique.Passes[0].Begin();
							DrawBasic(spriteBatch, tex, usepos, new Rectangle(use % 4 * 256, use / 4 * 256, 256, 256), angle - MathHelper.PiOver2, dim, new Color(c, GetColorChangeAlpha()));
							enemyEffectH.CurrentTechnique.Passes[0].End();
							enemyEffectH.End();
							spriteBatch.End();
						}
					}
				}

				// Circle strength rises from 0 at a spin of 0.35 to 1 at 0.6; a spin of 0.5 gives
				// 0.15 × 4 = 0.6.
				float circleintensity = Math.Abs(sawspinspeed) - 0.35f;
				circleintensity *= 4;
				circleintensity = MathHelper.Clamp(circleintensity, 0, 1);

				// Arc strength rises from 0 at a spin of 1 to 1 near 1.67; a spin of 1.4 gives 0.4
				// × 1.5 = 0.6.
				float arcintensity = Math.Abs(sawspinspeed) - 1f;
				arcintensity *= 1.5f;
				arcintensity = MathHelper.Clamp(arcintensity, 0, 1);

				enemyEffectH.Parameters["alpha"].SetValue(circleintensity);
				spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
				enemyEffectH.Begin();
				enemyEffectH.CurrentTechnique.Passes[0].Begin();
				// Halving frame makes the glow cells advance every second frame.
				int even = frame / 2;
				if (circleintensity > 0) DrawBasic(spriteBatch, tex, usepos, new Rectangle(even % 4 * 256, 512, 256, 256), angle - MathHelper.PiOver2, dim, c);
				enemyEffectH.CurrentTechnique.Passes[0].End();
				enemyEffectH.End();
				spriteBatch.End();

				if (arcintensity > 0) {
					enemyEffectH.Parameters["alpha"].SetValue(arcintensity);
					spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
					enemyEffectH.Begin();
					enemyEffectH.CurrentTechnique.Passes[0].Begin();
					DrawBasic(spriteBatch, tex, usepos, new Rectangle(even % 3 * 256, 768, 256, 256), angle - MathHelper.PiOver2, dim, c, SpriteEffects.FlipHorizontally);

					// The start value cycles through [0, 0.5) every 5 frames, so two rings are
					// always drawn, half a cycle apart, scaled between 1 and about 1.33.
					for (float i = frame / 10f % 0.5f; i < 1; i += 0.5f) {
						DrawBasic(spriteBatch, tex, usepos, new Rectangle(even % 4 * 256, 512, 256, 256), angle - MathHelper.PiOver2, dim * (1 + i / 3), c);
					}

					enemyEffectH.CurrentTechnique.Passes[0].End();
					enemyEffectH.End();
					spriteBatch.End();
				}

				// The effect is shared, so alpha returns to 1 for later draws.
				enemyEffectH.Parameters["alpha"].SetValue(1);
			}

			public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity = 1f, bool hitdistort = false, float hitknockback = 0f, Vector2 knockbackdir = default(Vector2), int hitboxid = -1) {
				// This is the hit direction relative to facing, wrapped to [-π, π].
				float hitangle = MathHelper.WrapAngle(AngleTo(position, hitposition) - angle);

				float maxangle = MathHelper.ToRadians(100);
				bool skipimmunity = false;
				// Only hits more than 100° off facing are affected, and only when shadowmetal is
				// not already set.
				if (Math.Abs(hitangle) > maxangle && !shadowmetal) {
					if (piercedefense) {
						damage = damage / 2;
					} else {
						// Both guard flags are set just for the base call; skipimmunity records
						// that they must be cleared afterwards.
						shadowmetal = true;
						shadowmetalguardinsteadofimmune = true;
						skipimmunity = true;
					}
				}

				DamageRet ret = base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
				// Clearing the flags here keeps a rear hit from leaving the boss guarded for later
				// hits.
				if (skipimmunity) {
					shadowmetal = false;
					shadowmetalguardinsteadofimmune = false;
				}
				return ret;
			}

			public override int[,] GetComponentTypes() {
				return new int[,] { { 4, 0 }, { 4, 1 }, { 18, 0 }, { 6, 0 } };
            }

			public override string[] GetAttackNames() {
				return new string[] { "1", "2", "Nightmare Edge" };
			}
		}
	}
}
