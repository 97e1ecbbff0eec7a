/*
 * Draws the layered backgrounds for the Exgal and Angel styles and picks a curve sign for
 * background geometry, working from the shared bg state, the frame counters bgframe and
 * totalframes, and the current graphic mode. Each draw method opens and closes its own sprite
 * batches. Where the blend function is switched to ReverseSubtract, it is put back to Add before
 * the method returns so later drawing is not subtracted. Foreground particles, lines and shapes
 * appear only when the graphic mode is not Ugly, bg.bgeffect is non-negative, and the game is
 * either outside Mission and Endless or past the mission start screen. One-line predicates at the
 * end test enemies, queue entries and booleans.
 */
using System;
using System.Windows.Forms;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public partial class Main : Microsoft.Xna.Framework.Game
	{
		#region DrawBackground methods
		private void DrawBackgroundFrontExgal(){
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None); //shadow
			device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
			// The top screenwidth by 512 strip of backgroundtex2 is stretched over the whole
			// screen. Each channel swings between 1 and 1 minus bgcolor2's channel over 255, on
			// periods of 50, 55 and 60 frames. For example, with R at 255 and a sine of 1, red is
			// 0, and with a sine of -1 it is 1.
			spriteBatch.Draw(bg.backgroundtex2, new Rectangle(0,0,screenwidth,screenheight), new Rectangle(0,0,screenwidth,512),
				new Color(1 - (.5f + (float)Math.Sin(bgframe/50f)/2)*((float)bg.bgcolor2.R/255), 1 - (.5f + (float)Math.Sin(bgframe/55f)/2)*((float)bg.bgcolor2.G/255), 1 - (.5f + (float)Math.Sin(bgframe/60f)/2)*((float)bg.bgcolor2.B/255), .65f));
			spriteBatch.End();
			device.RenderState.BlendFunction = BlendFunction.Add;

			if (GetGraphicMode() != GraphicMode.Ugly){ //draws foreground background thing
                // The && pair binds before ||, so outside Mission and Endless this always passes,
                // and inside them it passes only once missionStartScreen.IsDone() is true.
                if (gamemode != Main.GameMode.Mission
                    && gamemode != Main.GameMode.Endless
                    || missionStartScreen.IsDone())
                {
				    if (bg.bgeffect >= 0){
					    spriteBatch.Begin (SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
					    foreach (MenuParticle p in bg.fgparticles){
						    if (GetGraphicMode() == GraphicMode.Simple){
							    // Simple mode divides the particle's alpha by 512 rather than 255,
							    // so an alpha of 255 becomes about 0.5 and particles draw at
							    // roughly half strength.
							    spriteBatch.Draw (particlegraphics, p.position, new Rectangle (p.graphic * 64 + 1, 1, 62, 62), new Color(p.color, p.color.A / 512f), p.angle, new Vector2(32, 32), p.scale, SpriteEffects.None, 0);
						    } else {
							    spriteBatch.Draw (particlegraphics, p.position, new Rectangle (p.graphic * 64 + 1, 1, 62, 62), p.color, p.angle, new Vector2(32, 32), p.scale, SpriteEffects.None, 0);
						    }
					    }
					    spriteBatch.End ();
				    }
                }
			}
		}
		private void DrawBackgroundAngel(){
			Vector2 center = new Vector2(400, 300);
			// The angle makes one full turn every 1200 frames; at totalframes 300 it is 0.25 of a
			// turn, or pi/2.
			float angle = ((int)(totalframes % 1200)) / 1200f;
			angle *= MathHelper.TwoPi;
			if (angelBG != null){
				float[] scales2 = {5f, 3.5f, 2f, 1.2f, .8f};
				Vector2 camerashift = new Vector2(400, 0);
				spriteBatch.Begin (SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
				float light = .85f;
				// Both lerps pull 85 percent of the way from camerashift to center, giving (400,
				// 255). The white square therefore spans x 320 to 480 and y 175 to 335.
				int lightx = (int)MathHelper.Lerp(camerashift.X, center.X, light);
				int lighty = (int)MathHelper.Lerp(camerashift.Y, center.Y, light);
				spriteBatch.Draw (whitepixel, new Rectangle(lightx - 80, lighty - 80, 160, 160), Color.White);
				spriteBatch.End ();
				
				bool c = false;
				angelBG.clamp = true;
				angelBG.texture = angeltex;
				angelBG.blendmode = SpriteBlendMode.AlphaBlend;
				for (int j = 0, i = 4; j < i+1; j++){//i+1th one is the final frame
					// Dividing by i-1, which is 3, makes j=3 fully bgcolor2. The fifth pass, j=4,
					// overrides its colour just below.
					Color color = Color.Lerp(Color.White, bg.bgcolor2, ((float)j)/(i-1));
					if (j == i) { //last one
						color = Color.Lerp (Color.Black, bg.bgcolor2, .8f);
					}
					float scale = scales2[j];
					float interp = 1;
					// A layer of scale 5 samples from -2048 to 3072, while one of scale 0.8
					// samples from 102.4 to 921.6. Later, smaller layers therefore show less of
					// the texture, spread over the same screen quad.
					float texstart0 = 512 - 512 * scale;
					float texstart1 = 512 + 512 * scale;
					float start0 = 0;
					float start1 = 800;
					// Because interp is 1, every lerp here returns its second argument, so the
					// quad spans x 0 to 800 and y -100 to 700, offset by cameray.
					start0 = MathHelper.Lerp (400 - camerashift.X, start0, interp);
					start1 = MathHelper.Lerp (400 - camerashift.X, start1, interp);
					float start0b = MathHelper.Lerp (400 - camerashift.Y, 0, interp);
					float start1b = MathHelper.Lerp (400 - camerashift.Y, 800, interp);
					Vector2 v = new Vector2(400, 300) - camerashift;
					angelBG.SetVertex(0, new Vector3(start0, start0b - 100 + cameray, 0), color, RotateVectorAroundPoint(new Vector2(texstart0, texstart0) + v, Vector2.One * 512, -angle));
					angelBG.SetVertex(1, new Vector3(start1, start0b - 100 + cameray, 0), color, RotateVectorAroundPoint(new Vector2(texstart1, texstart0) + v, Vector2.One * 512, -angle));
					angelBG.SetVertex(2, new Vector3(start1, start1b - 100 + cameray, 0), color, RotateVectorAroundPoint(new Vector2(texstart1, texstart1) + v, Vector2.One * 512, -angle));
					angelBG.SetVertex(3, new Vector3(start0, start1b - 100 + cameray, 0), color, RotateVectorAroundPoint(new Vector2(texstart0, texstart1) + v, Vector2.One * 512, -angle));
					angelBG.applyCamera = false;
					angelBG.Draw(effect3d, globaloffsetmatrix, spriteBatch, Vector2.Zero);
					c = !c;
					// Adding 1 and negating makes the layers alternate. Starting from a0, the next
					// layer uses -(a0+1), and the one after returns to a0, so neighbouring layers
					// turn in opposite directions.
					angle++;
					angle = -angle;
				}
				// R*150/60 is integer division before the float divide. For R=255 this gives
				// 637/255, about 2.5, and any channel of 102 or more reaches 1.
				Color halo = new Color(bg.bgcolor1.R * 150/60/255f, bg.bgcolor1.G * 150/60/255f, bg.bgcolor1.B * 150/60/255f);
				spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix); //angel particles
				// A fixed seed makes every frame draw the same sequence, so each of the ten rays
				// keeps its own period and phase between frames.
				Random rand = new Random(472);
				for (int i = 0; i < 10; i++){
					float a = MathHelper.ToRadians((float)(i * 360 / 10));
					int t = rand.Next(200, 400);
					// f is this ray's position in a cycle of t frames, from 200 to 399, shifted by
					// a random phase; it runs from 0 up to just under 1.
					float f = ((float)((totalframes + (ulong)rand.Next(0, t)) % (ulong)t)) / t;
					float g = (float)Math.Cos((double)f * Math.PI * 2);
					// The ray angle wobbles by up to 0.1 radian around its 36-degree slot.
					a -= g/10;
					Color c2 = halo;
					// Over one cycle the ray fades from alpha 150 toward 0 while its length
					// stretches from 1 to nearly 3 times.
					c2.A = (byte)(150 - 150*f);
					Vector2 scale = new Vector2(((float)f)*2 + 1, 1);
					spriteBatch.Draw (particlegraphics, new Vector2(lightx, lighty), new Rectangle(641, 513, 254, 62), c2, a, new Vector2(11, 32), scale, SpriteEffects.None, 0);
				}
				spriteBatch.End ();
			}
			// Foreground lines and shapes are drawn even when angelBG is null.
			spriteBatch.Begin (SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
			if (GetGraphicMode() != GraphicMode.Ugly){ //draws lines and shapes on foreground
                if (gamemode != Main.GameMode.Mission
                    && gamemode != Main.GameMode.Endless
                    || missionStartScreen.IsDone())
                {
				    if (bg.bgeffect >= 0){
					    foreach (BGLine l in bg.fglines){
						    l.Draw (spriteBatch, hexagon);
					    }
					    foreach (BGShape s in bg.fgshapes){
						    s.Draw (spriteBatch, hexagon);
					    }
				    }
                }
			}
			spriteBatch.End ();
		}
		private void DrawBackgroundFrontAngel(){
			// Immediate mode applies the batch's states at Begin, so the Wrap sampler settings
			// made after it are the ones used for this draw.
			spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None); //main background texture
			device.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
			device.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
			if (bg.backgroundtex1 == gradient){
				spriteBatch.Draw (bg.backgroundtex1, new Rectangle(0, 0, 800, 600), new Color(bg.bgcolor1.R * 150/60/255f, bg.bgcolor1.G * 150/60/255f, bg.bgcolor1.B * 150/60/255f));
			} else {
				bool b = true;
				if (bg.backgroundtex1 == transition){
					b = false;
				}
				// The 1024 square source window scrolls down by bgframe and wraps. It turns by
				// bgframe/-200 around the texture centre, except for the transition texture, which
				// stays unrotated.
				spriteBatch.Draw (bg.backgroundtex1, new Vector2(400, 300), new Rectangle(0, bgframe, 1024, 1024), new Color(bg.bgcolor1.R * 150/60/255f, bg.bgcolor1.G * 150/60/255f, bg.bgcolor1.B * 150/60/255f), b ? bgframe / -200.0f : 0, new Vector2(512, 512), 1, SpriteEffects.None, 0);
			}
			spriteBatch.End ();
			device.RenderState.BlendFunction = BlendFunction.Add;
			if (GetGraphicMode() != GraphicMode.Ugly){ //draws foreground background thing
                if (gamemode != Main.GameMode.Mission
                    && gamemode != Main.GameMode.Endless
                    || missionStartScreen.IsDone())
                {
				    if (bg.bgeffect >= 0){
					    spriteBatch.Begin (SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
					    foreach (MenuParticle p in bg.fgparticles){
						    if (GetGraphicMode() == GraphicMode.Simple){
							    spriteBatch.Draw (particlegraphics, p.position, new Rectangle (p.graphic * 64 + 1, 1, 62, 62), new Color(p.color, p.color.A / 512f), p.angle, new Vector2(32, 32), p.scale, SpriteEffects.None, 0);
						    } else {
							    spriteBatch.Draw (particlegraphics, p.position, new Rectangle (p.graphic * 64 + 1, 1, 62, 62), p.color, p.angle, new Vector2(32, 32), p.scale, SpriteEffects.None, 0);
						    }
					    }
					    spriteBatch.End ();
				    }
                }
			}
		}
		#endregion
		#region holy crap just help me find the background curve
		/// <summary>
		/// Gets the background curve: 1 for inwards, -1 otherwise, 0 for flat.
		/// </summary>
		/// <returns>The background curve.</returns>
		/// <param name="c">The curve type.</param>
		public float GetBGCurve(BackgroundCurveType c){
			// An Angel background returns 0 for every curve type, ahead of all the other checks.
			if (c == BackgroundCurveType.Flat || bg.backgroundType == BackgroundType.Angel){ //angel don't need no curves
				return 0;
			}
			// Double only curves at Ugly. At any other setting it falls back to flat, and at Ugly it
			// goes on to return -1.
			if (c == BackgroundCurveType.Double){ //double is ugly only
				if (GetGraphicMode() != GraphicMode.Ugly){
					return 0;
				}
			}
			if (c == BackgroundCurveType.Reverse){ //true
				return 1;
			}
			// Reverse gives 1, and any other type that reaches here gives -1, including Double at
			// Ugly.
			return -1;
		}
		#endregion

		#region selectors
		/// <summary>
		/// True for a target that is not deleted, is an enemy, and is counted toward the enemy
		/// total.
		/// </summary>
		static bool cx(Enemy p){return p.isTarget && !p.delete && p.isEnemy && !p.noaddtoenemycounter;}
		/// <summary>
		/// Same test as dd.
		/// </summary>
		static bool cy(EnemyQueue p){return p.target == 1;}
		/// <summary>
		/// True for a boss or Hixant that is not dead.
		/// </summary>
		static bool cz(Enemy p){return (p.isBoss || p is Hixant) && !p.dead;}
		static bool da(Enemy p){return !p.isFriendly && p.isEnemy && !p.noaddtoenemycounter;}
		/// <summary>
		/// True only for a Virs whose hasnotbeenridden is false.
		/// </summary>
		static bool db(Enemy p){return p is Virs && !(p as Virs).hasnotbeenridden;}
		/// <summary>
		/// Returns its argument unchanged.
		/// </summary>
		static bool dc(bool p){return p;}
		static bool dd(EnemyQueue p){return p.target == 1;}
		/// <summary>
		/// Matches queue entries whose type is 23.
		/// </summary>
		static bool de(EnemyQueue p){return p.type == 23;}
		#endregion
	}
}
