/*
 * Renders the Maszylg boss in a fixed stack of sprite batches (smoke, fire jet, backdrop
 * darkening, aurora-shaded panel, glow, body, fire particles, arm target markers, fade overlay,
 * cutscene text), and sets up its four arms. Each batch uses immediate sort mode, so render-state
 * and effect changes made after Begin apply to the draws that follow. Shared device texture slots
 * 1 and 2 and the blend function are changed along the way and restored before the arm markers are
 * drawn. The arm constructor picks side, row, weapon type, texture and hitpoints from its type
 * number, then calls Init, which names the health bar from the chosen weapon.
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
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Dynamic;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib;

namespace kitty
{
	public partial class Main
	{
		public partial class Maszylg : Enemy
		{
			/// <summary>
			/// Source cell of 256x256 pixels inside texture[7], used for every smoke puff.
			/// </summary>
			static Rectangle smokegraphic = new Rectangle(768, 768, 256, 256);

			public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
			{
				if (donotdraw)
				{
					return;
				}
				if (Main.editmode)
				{
					return;
				}
				// Draws only in the pass where isInBackground equals invincible XOR inDatabase;
				// for example, an invincible boss outside the database is drawn only in the
				// background pass.
				if (isInBackground ^ (invincible ^ Main.inDatabase))
				{
					return;
				}

				Vector2 camerashake = Vector2.Zero;
				if (bigdeathtimer > 0)
				{
					// Shake length is bigdeathtimer/120 clamped to 0..1, times 5: a timer of 60
					// gives 2.5 units, and 120 or more gives 5, with the direction turning as
					// frame advances.
					camerashake = Main.AngleToVector(frame * 100) * MathHelper.Clamp((float)bigdeathtimer / 120f, 0f, 1f) * 5f;
				}

				spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);
				DrawMaszylgSmoke(spriteBatch, texture, 1f);
				spriteBatch.End();

				// Sine of firetimer*pi times 5, capped at 1, so the jet fades in over roughly the
				// first 6% of a 0..1 timer, stays full, and fades out over the last 6%; zero or
				// negative values skip the jet.
				float firescale = (float)Math.Sin(firetimer * Math.PI) * 5f;
				if (firescale > 1f)
				{
					firescale = 1f;
				}
				if (firescale > 0f && !dead)
				{
					// Jet length shrinks from 400 at firetimer 0 to 120 at 1; at 0.5 it is 260,
					// which becomes an x scale of 260/26*0.6 = 6.
					int len = (int)((0.3f + (1f - firetimer) * 0.7f) * 400);
					spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);
					for (int i = 0; i < 2; i++)
					{
						// Two copies, red and green, sit on opposite sides of the boss 15 units
						// out; a facefiredirection of 1 puts the origin at x 0 so the sprite
						// stretches away from that point.
						spriteBatch.Draw(particlegraphics, position + AngleToVector(frame + i * (float)Math.PI) * 15, new Rectangle(641, 129, 62, 62), new Color((float)(1 - i), i, 0.2f), 0f, new Vector2(32 - facefiredirection * 32, 32f - firetimer * 5f), new Vector2((float)len / 26f, (12f + firetimer * 6f) * firescale) * 0.6f, SpriteEffects.None, 0f);
					}
					spriteBatch.End();
				}
				if (backgroundpercent > 0f)
				{
					// No camera matrix, so this darkening rectangle covers the screen rather than
					// the world.
					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
					spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(0f, 0f, 0f, backgroundpercent));
					spriteBatch.End();
				}

				device.Textures[1] = transition;
				device.Textures[2] = clouds;
				auroraEffect.Parameters["texturescroll"].SetValue(frame / 60f);
				auroraEffect.Parameters["texturescale"].SetValue(new Vector2(1f, 1f));

				spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);
				auroraEffect.Begin();
				auroraEffect.CurrentTechnique.Passes[0].Begin();
				if (version == 0)
				{
					// The source rectangle moves down the transition texture by 10 pixels per
					// frame; a scale of 0.5 in y makes the 240x512 region a 240x256 panel centred
					// by the origin.
					spriteBatch.Draw(transition, position + camerashake, new Rectangle(0, frame * 10, 240, 512), new Color((byte)255, (byte)0, (byte)0), 0f, new Vector2(120, 256), new Vector2(1f, 0.5f), SpriteEffects.None, 0f);
				}
				else
				{
					spriteBatch.Draw(transition, position + camerashake, new Rectangle(0, frame * 10, 240, 512), new Color((byte)0, (byte)255, (byte)0), 0f, new Vector2(120, 256), new Vector2(1f, 0.5f), SpriteEffects.None, 0f);
				}
				auroraEffect.CurrentTechnique.Passes[0].End();
				auroraEffect.End();
				spriteBatch.End();

				spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);
				// Set after Begin so it overrides the additive batch's blend function for the glow
				// draw.
				device.RenderState.BlendFunction = BlendFunction.Subtract;
				Color glowcolor;
				if (version == 0)
				{
					// Version 0 swings between blue and cyan about every 19 frames; other versions
					// trade red against green, with the two summing to 1, about every 31 frames.
					glowcolor = new Color(0f, ((float)Math.Sin((frame / 3f)) * 0.5f + 0.5f), 1f);
				}
				else
				{
					glowcolor = new Color(((float)Math.Sin((frame / 5f)) * 0.5f + 0.5f), ((float)Math.Sin((frame / 5f)) * -0.5f + 0.5f), 0f);
				}
				if (invincible)
				{
					if (version == 0)
					{
						// The lerp weight is 0.3 at backgroundpercent 0 and falls to 0 as the
						// backdrop darkens fully.
						glowcolor = Color.Lerp(glowcolor, Color.White, 0.3f * (1f - backgroundpercent));
					}
					else
					{
						glowcolor = Color.Lerp(glowcolor, Color.Black, 0.3f * (1f - backgroundpercent));
					}
				}
				spriteBatch.Draw(whitepixel, position + camerashake, new Rectangle(0, 0, 240, 512), glowcolor, 0f, new Vector2(120, 256), new Vector2(1f, 0.5f), SpriteEffects.None, 0f);
				spriteBatch.End();

				if (version > 0)
				{
					spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);
					// Later versions also draw white with the Max function over the same panel.
					device.RenderState.BlendFunction = BlendFunction.Max;
					spriteBatch.Draw(whitepixel, position + camerashake, new Rectangle(0, 0, 240, 512), Color.White, 0f, new Vector2(120, 256), new Vector2(1f, 0.5f), SpriteEffects.None, 0f);
					spriteBatch.End();
				}
				// Restores the default function so the body batch below is not drawn with Subtract
				// or Max.
				device.RenderState.BlendFunction = BlendFunction.Add;

				spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);
				enemyEffect.Begin();
				enemyEffect.CurrentTechnique.Passes[0].Begin();
				if (invincible)
				{
					// While invincible the body is a black silhouette whose alpha, 0.67 at most,
					// fades to 0 as backgroundpercent reaches 1.
					DrawMaszylg(spriteBatch, texture, new Color(0f, 0f, 0f, 0.67f * (1f - backgroundpercent)));
				}
				else
				{
					DrawMaszylg(spriteBatch, texture, GetDefaultColor());
				}
				enemyEffect.CurrentTechnique.Passes[0].End();
				enemyEffect.End();
				spriteBatch.End();

				device.Textures[1] = clouds2;
				device.Textures[2] = clouds;
				auroraEffect.Parameters["texturescroll"].SetValue(frame / 60f);
				auroraEffect.Parameters["texturescale"].SetValue(new Vector2(30f, 15f));
				tubeEffect.Parameters["colorswap"].SetValue(new Vector3(0f, 1f, ((float)Math.Sin((frame / 3f)) * 0.5f + 0.5f)));
				tubeEffect.Parameters["scroll"].SetValue(0);
				tubeEffect.Parameters["yoffset"].SetValue(0);
				spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);
				tubeEffect.Begin();
				tubeEffect.CurrentTechnique.Passes[0].Begin();
				DrawParticles(spriteBatch, fireparticles, false);
				tubeEffect.CurrentTechnique.Passes[0].End();
				tubeEffect.End();
				spriteBatch.End();

				device.RenderState.BlendFunction = BlendFunction.Add;
				// Clears the extra texture slots so later drawing does not sample these textures.
				device.Textures[1] = null;
				device.Textures[2] = null;

				spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);
				for (int i = 0; i < 4; i++)
				{
					// Markers appear only over arms that can be hit and are alive, and never in
					// the database view.
					if (!arms[i].invincible && !arms[i].dead && !Main.inDatabase)
					{
						Main.DrawTarget(spriteBatch, arms[i], arms[i].position, false, arms[i].aurasize, new Vector2(0, -50));
					}
				}
				spriteBatch.End();

				if (backgroundpercent > 0f)
				{
					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
					// Alpha stays 1 up to frame 36, is 0.5 at frame 96, and reaches 0 from frame
					// 156 on.
					spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(0f, 0f, 0f, 1f - MathHelper.Clamp(frame / 120f - 0.3f, 0f, 1f)));
					spriteBatch.End();
				}
				if (Main.CutsceneMaster == this && savedFont != null)
				{
					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
					savedFont.DrawAllStrings(0);
					spriteBatch.End();
				}
			}

			void DrawMaszylgSmoke(SpriteBatch spriteBatch, Texture2D[] texture, float endscale)
			{
				Color smokecolor = Color.White;
				// Iterates from the last puff to the first, so lower indices are drawn on top.
				for (int i = smokepos.Count() - 1; i >= 0; i--)
				{
					if (version > 0)
					{
						smokecolor = new Color(((float)Math.Sin((frame / 5f + smokespeed[i].Z * 3f))) * 0.5f + 0.5f, 1f, 0f);
						float redamount = 0f;
						if (!invincible && thwompdirection == 0)
						{
							redamount = 1f;
						}
						else if (!invincible && thwompdirection == 1)
						{
							// With thwompdirection 1 the red tint fades out over 60 frames after
							// impact, 0.5 at 30 frames; past 60 it goes negative and the tint is
							// skipped.
							redamount = 1f - (float)timesinceimpact / 60;
						}
						if (redamount > 0f)
						{
							smokecolor = Color.Lerp(smokecolor, new Color((byte)255, (byte)0, (byte)0), ((float)Math.Sin((frame / 4f + smokespeed[i].Z * 9f)) * 0.5f + 0.5f) * redamount);
						}
						if (invincible)
						{
							smokecolor = Color.Lerp(smokecolor, Color.White, 0.7f);
						}
					}
					// Z drives the fade: 0 gives alpha 200, 0.5 gives 100, 1 gives 0. In version 0
					// the colour stays white and only alpha changes.
					smokecolor.A = (byte)(200f - smokespeed[i].Z * 200f);
					// Rotation W is in degrees; with endscale 1, as DrawSpecial passes, the scale
					// is always 0.4, while endscale 0 would shrink from 0.2 at Z 0 to 0 at Z 1.
					DrawBasic(spriteBatch, texture[7], smokepos[i], smokegraphic, MathHelper.ToRadians(smokespeed[i].W), new Vector2(0.4f) * (1f - (smokespeed[i].Z + 1f) * 0.5f * (1f - endscale)), smokecolor);
				}
			}

			void DrawMaszylg(SpriteBatch spriteBatch, Texture2D[] texture, Color color)
			{
				Vector2 shake = Vector2.Zero;
				if (bigdeathtimer > 0)
				{
					shake = Main.AngleToVector(frame * 100) * MathHelper.Clamp((float)bigdeathtimer / 120f, 0f, 1f) * 5f;
				}
				int yframe = 0;
				if (version != 0)
				{
					// Later versions pick a cell from 8 on in a sheet four 512-pixel cells wide;
					// bodyframe 1 gives cell 9, at (512, 1024).
					yframe = (int)Math.Round(8f + bodyframe);
				}
				// Rounded body frames shift the sprite 12 units left each, bodyframe 1 giving an x
				// offset of -18.
				DrawBasic(spriteBatch, tex[0], Main.RoundVector(position) + new Vector2((int)(-6 - (int)Math.Round(bodyframe) * 12), 0f) + shake, new Rectangle(yframe % 4 * 512, yframe / 4 * 512, 512, 512), 0.0f, Vector2.One, color);
			}
		}

		public partial class MaszylgArm : Enemy
		{
			Enemy maszylg;
			MaszylgArm.ArmType armtype;
			public int side;
			public float ypos;
			public int targetypos;
			float animframe;
			public int attackstep;
			int steptimer;
			float macepos;
			float angle;
			Vector2 deathspeed = Vector2.Zero;
			Texture2D[] tex;
			SoundEffectInstance sound;

			/// <summary>
			/// Type 0 is the Mace (left, row 0), 1 the Hammer (right, row 0), 2 the Saw (left, row
			/// 1), 3 the Drill (right, row 1); any other type also becomes a Mace.
			/// </summary>
			public MaszylgArm(int Type, Enemy Maszylg)
			{
				maszylg = Maszylg;
				version = Maszylg.version;
				diesfrombottom = false;
				diesfromtop = false;
				processoffscreen = true;
				aurasize = -1;
				spikeimmune = true;
				freezeimmune = true;
				immunetostomp = true;
				if (Type % 2 == 0)
				{
					side = -1;
				}
				else
				{
					side = 1;
				}
				if (Type / 2 == 0)
				{
					ypos = 0f;
				}
				else
				{
					ypos = 1f;
				}
				targetypos = (int)ypos;
				// Slot 1 is filled only for the Saw in later versions.
				tex = new Texture2D[2];
				if (Type == 1)
				{
					armtype = MaszylgArm.ArmType.Hammer;
					tex[0] = Content.Load<Texture2D>("bosses\\maszylghammer");
				}
				else if (Type == 2)
				{
					armtype = MaszylgArm.ArmType.Saw;
					tex[0] = Content.Load<Texture2D>("bosses\\maszylgsaw");
					if (version > 0)
					{
						tex[1] = Content.Load<Texture2D>("bosses\\maszylgsaw2");
					}
				}
				else if (Type == 3)
				{
					armtype = MaszylgArm.ArmType.Drill;
					tex[0] = Content.Load<Texture2D>("bosses\\maszylgdrill");
				}
				else
				{
					armtype = MaszylgArm.ArmType.Mace;
					tex[0] = Content.Load<Texture2D>("bosses\\maszylgmace");
				}
				// Version 0 arms get 170; later versions get 110 plus 25 per version, 135 for
				// version 1.
				hitpoints = 110 + version * 25;
				if (version == 0)
				{
					hitpoints = 170;
				}
				donotspawnitems = true;
				// Must come after armtype is set, since Init names the health bar from it.
				Init();
				DrawOnBottom();
				Main.enemies.Add(this);
				bosscombothresholddrain = 0.33333334f;
				bosscombothreshold = 0.6666667f;
			}

			public override void Spawning()
			{
				spawnframe = 20;
				// Ends spawning at once instead of playing a spawn sequence.
				spawning = false;
			}

			public override void Init()
			{
				// Exactly one health bar is created because the constructor always assigns one of
				// the four arm types first.
				base.Init();
				if (armtype == MaszylgArm.ArmType.Saw)
				{
					CreateHealthBar("Maszylg Saw");
				}
				if (armtype == MaszylgArm.ArmType.Drill)
				{
					CreateHealthBar("Maszylg Drill");
				}
				if (armtype == MaszylgArm.ArmType.Hammer)
				{
					CreateHealthBar("Maszylg Hammer");
				}
				if (armtype == MaszylgArm.ArmType.Mace)
				{
					CreateHealthBar("Maszylg Mace");
				}
			}
		}
	}
}
