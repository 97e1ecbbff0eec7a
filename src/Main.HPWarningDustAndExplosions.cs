using System.Collections.Generic;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using System.Linq;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using System.Runtime.Serialization.Formatters.Binary;
#if __IOS__
using UIKit;
#endif

#if !__IOS__ && !WINDOWS
using System.Windows.Forms;
#endif

namespace kitty
{
	public partial class Main : Game
	{
		public Microsoft.Xna.Framework.Graphics.Color LerpLoop(List<Microsoft.Xna.Framework.Graphics.Color> colors, float percent, float multiply)
		{
			if (colors.Count() == 0)
			{
				return Microsoft.Xna.Framework.Graphics.Color.Black;
			}
			int startcol = (int)percent;
			float pc = percent - startcol;
			startcol %= colors.Count();
			int endcol = (startcol + 1) % colors.Count();
			return Microsoft.Xna.Framework.Graphics.Color.Lerp(colors[startcol], colors[endcol], pc * multiply - (multiply - 1) / 2f);
		}

		public void DrawLineWeaponInfo(Vector2 pos1, Vector2 pos2, Microsoft.Xna.Framework.Graphics.Color c, Rectangle rect, float animoffset)
		{
			animoffset /= 2.5f;
			DrawLine(spriteBatch, pos1, pos2, Microsoft.Xna.Framework.Graphics.Color.TransparentWhite, Microsoft.Xna.Framework.Graphics.Color.White);
			//Take only the decimal part of the percent, so that when it hits 1 it'll start over from the beginning.
			float percent = ((float)pause.menuanim / 60f) + animoffset;
			percent %= 1f;
			for (int i = 0; i < 3; i++) //Flash white at the end
			{
				spriteBatch.Draw(particlegraphics, Vector2.Lerp(pos1, pos2, percent), new Rectangle(257, 1, 62, 62), (i < 2) ? c : Microsoft.Xna.Framework.Graphics.Color.White, 0, Vector2.One * 31, (i < 2) ? 0.4f : 0.2f, SpriteEffects.None, 0);
			}
		}

		//This kind of logic (not working with a single i) is used because it reduces the changes of having a billion instances of text and new rectangles
		public Rectangle WeaponInfoRect(int i)
		{
			Rectangle result = new Rectangle(40 + (int)((1f - pausepercent2) * -300f), 150 + i * 105, 276, 80);
			if(input.weaponswitchmenu == 0)
			{result.X += 15;}else{result.X += 30;}
			if (i == 3)
			{
				result.Height = 50; result.Width += 20; result.Y += 10;
			}
			return result;
		}
		public static int GetPauseOffset()
		{
			if(gamemode != GameMode.MainMenu && input.weaponswitchmenu == 0) {return (int)(180f * pausepercent2);}else{return 0;}
		}
		public static void DrawHPWarning(float lowhpeffectalpha, SpriteBatch spriteBatch)
		{
			if (lowhpeffectalpha > 0)
			{
				int frame = (int)(totalframes % 512);
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
				if (lowhpeffectalpha > 0)
				{
					var c = new Microsoft.Xna.Framework.Graphics.Color(1f, 0f, 0f, lowhpeffectalpha);
					for (int i = frame / 2 * 200 % 256 * -1; i < screenheight; i += 256)
					{
						spriteBatch.Draw(whoosh, new Rectangle(0, i, 100, 256), new Rectangle(0, 0, 512, 256), c, 0, Vector2.Zero, SpriteEffects.None, 0);
						spriteBatch.Draw(whoosh, new Rectangle(screenwidth - 100, i, 100, 256), new Rectangle(0, 0, 512, 256), c, 0, Vector2.Zero, SpriteEffects.FlipHorizontally, 0);
					}
					for (int i = frame / 2 * 200 % 256; i < screenwidth + 256; i += 256)
					{
						spriteBatch.Draw(whoosh, new Rectangle(i, 0, 100, 256), new Rectangle(0, 0, 512, 256), c, MathHelper.PiOver2, Vector2.Zero, SpriteEffects.None, 0);
						spriteBatch.Draw(whoosh, new Rectangle(i, screenheight - 100, 100, 256), new Rectangle(0, 0, 512, 256), c, MathHelper.PiOver2, Vector2.Zero, SpriteEffects.FlipHorizontally, 0);
					}
				}
				spriteBatch.End();
			}
		}
		void DrawWater(int offset, Microsoft.Xna.Framework.Graphics.Color color, float xwave, float yoffset, float depthbrightness, bool inBackground, int shake)
		{
			float absHixantPercent = 1 - Math.Abs(hixantpercent);
			if (absHixantPercent < 0.01f)
			{
				absHixantPercent = 0.01f;
			}
			color.A = (byte)(color.A * absHixantPercent);
			if (!IsLevelFlippedVertically() ? waterlevel >= playheight : waterlevel <= 0) //When water level is below the bottom of the screen, ignore drawing.
			{
				return;
			}
			if(CutsceneMaster is Orzinav)
			{return;}
			//if the water is bleeding through on custom cutscenes in edit mode...
			if(editmode)
			{
				if(hardoptions.Contains("NoWaterN") && !InHardModeMenu())
				{return;}
				if(hardoptions.Contains("NoWaterH") && InHardModeMenu())
				{return;}
			}
			if (bg.backgroundType == BackgroundType.Shadow)
				device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
			SpriteEffects spriteEffect = SpriteEffects.None;
			if (IsWaterFlippedVertically())
				spriteEffect = SpriteEffects.FlipVertically;
			if (!waterIsLava)
			{
				device.Textures[1] = (Microsoft.Xna.Framework.Graphics.Texture)watertarget.GetTexture();
				device.Textures[2] = bgdistorttexture[2];
			}
			Texture2D watertexture;
			Effect shader;
			if (!waterIsLava)
			{
				watertexture = watergfx;
				shader = waterEffect;
				if (bg.watercolor == 1)
					shader.CurrentTechnique = shader.Techniques["Murky"];
				else
					shader.CurrentTechnique = shader.Techniques["Normal"];
				if (color.R == 0)
					watertexture = clouds;
				if (bg.watercolor == 0)
					shader.Parameters["shine"].SetValue(.7f);
				else if (bg.watercolor == 1)
					shader.Parameters["shine"].SetValue(.2f);
				else
					shader.Parameters["shine"].SetValue(.5f);
			}
			else
			{
				watertexture = lavagfx;
				shader = lavaEffect;
				color.A = (byte)(255 * absHixantPercent);
				xwave /= 3f;
				shader.Parameters["softness"].SetValue(1);
				shader.Parameters["softness2"].SetValue(1);
				if (bg.backgroundType == BackgroundType.Shadow)
					shader.Parameters["colorpercent"].SetValue(0);
				else
					shader.Parameters["colorpercent"].SetValue(1);
				if (bg.lavacolor == 1)
					shader.Parameters["acidcolorpercent"].SetValue(1);
				else
					shader.Parameters["acidcolorpercent"].SetValue(0);
			}
			shader.Parameters["variation"].SetValue(((float)waterlevelvariation / screenheight));
			shader.Parameters["scroll"].SetValue(((float)(totalframes % 500) / 500f));
			shader.Parameters["camera"].SetValue(-(float)camera / screenwidth);
			if (IsWaterFlippedVertically())
			{
				shader.Parameters["waterlevel"].SetValue((1f - (waterlevel + offset + shake - cameray) / screenheight));
			}
			else
			{
				shader.Parameters["waterlevel"].SetValue(((waterlevel + offset + shake - cameray) / screenheight));
			}
			shader.Parameters["xwave"].SetValue(xwave);
			shader.Parameters["yoffset"].SetValue(yoffset * (((float)(totalframes % 8600) / 860)));
			shader.Parameters["depthbrightness"].SetValue(depthbrightness);
			if (!waterIsLava || inBackground)
			{
				if (!waterIsLava && (bg.watercolor == 1 || bg.watercolor == 2))
				{
					spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
				}
				else
				{
					spriteBatch.Begin(SpriteBlendMode.Additive);
				}
				shader.Begin();
				shader.CurrentTechnique.Passes[0].Begin();
				spriteBatch.Draw(watertexture, new Rectangle(0, 0, screenwidth, screenheight), null, color, 0, Vector2.Zero, spriteEffect, 0);
				shader.CurrentTechnique.Passes[0].End();
				shader.End();
				spriteBatch.End();
			}
			if (waterIsLava && GetGraphicMode() != GraphicMode.Ugly && !inBackground)
			{
				shader.Parameters["softness"].SetValue(.05f);
				shader.Parameters["softness2"].SetValue(.2f);
				shader.Parameters["scroll"].SetValue(((float)(totalframes % 200) / 200f));
				shader.Parameters["camera"].SetValue(-(float)camera / screenwidth + 0.2f);
				color.A = (byte)(color.A * 0.65f);
				if (GetGraphicMode() == GraphicMode.Simple)
					color.A /= 2;
				spriteBatch.Begin(SpriteBlendMode.Additive);
				shader.Begin();
				shader.CurrentTechnique.Passes[0].Begin();
				spriteBatch.Draw(watertexture, new Rectangle(0, 0, screenwidth, screenheight), null, color, 0, Vector2.Zero, spriteEffect, 0);
				shader.CurrentTechnique.Passes[0].End();
				shader.End();
				spriteBatch.End();
			}
			if (bg.backgroundType == BackgroundType.Shadow)
			{
				device.RenderState.BlendFunction = BlendFunction.Add;
			}
			device.Textures[1] = null;
		}

		public void BeginHixantEffect(bool additive)
		{
			if (hixantpercent != 0 || silhouettepercent > 0)
			{
				if (silhouettepercent > 0 && hixantpercent == 0 && additive != false)
				{
					device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
					hixantEffect.Parameters["hixantpercent"].SetValue(silhouettepercent);
				}
				else
				{
					hixantEffect.Parameters["hixantpercent"].SetValue(hixantpercent - (silhouettepercent * (1 - hixantpercent)));
				}
				hixantEffect.Parameters["additive"].SetValue(additive);
				hixantEffect.Begin();
				hixantEffect.CurrentTechnique.Passes[0].Begin();
			}
		}

		public void EndHixantEffect()
		{
			if (hixantpercent != 0 || silhouettepercent > 0)
			{
				hixantEffect.CurrentTechnique.Passes[0].End();
				hixantEffect.End();
			}
		}

		public static void BeginEnemyWarning(string bossname, List<string> attacks)
		{
		}

		public static bool IsUnderWater(Vector2 pos)
		{
			if(waterlevel >= playheight-5 && !IsWaterFlippedVertically()) {return false;}
			if(waterlevel < 5 && IsWaterFlippedVertically()) {return false;} //IsUnderWater shouldn't return true in degenerate cases
			return pos.Y > waterlevel ^ IsWaterFlippedVertically();
		}

		public static void WaterSplash(float x, float size, bool splashupwards)
		{
			if(size <= 0 || waterIsLava) {return;}
			Particle p;
			Microsoft.Xna.Framework.Graphics.Color c = Microsoft.Xna.Framework.Graphics.Color.White;if(bg.watercolor == 2){c=Microsoft.Xna.Framework.Graphics.Color.Red;}
			for (int i = 0; i < 15f * size; i++)
			{
				p = new Particle(new Vector2(x + rand.Next(-30, 31) * size, waterlevel), new Vector2(RandUnit() * 2, -(float)rand.NextDouble() * 2 - 1), 5, 0.08f, 0, c, Microsoft.Xna.Framework.Graphics.Color.Black, 0, rand.Next(30, brickheight));
				p.acceleration.Y = 0.1f;
			}
			while (particleswater.Count() > 64)
			{
				float lownum = 2;
				int lowpostition = 0;
				for (int i = 0; i < particleswater.Count(); i++)
				{
					float lifeleft = 1f - (float)particleswater[i].currentframe / (float)particleswater[i].frames;
					if (lifeleft < lownum)
					{
						lownum = lifeleft;
						lowpostition = i;
					}
				}
				particleswater.RemoveAt(lowpostition);
			}
			p = new Particle(new Vector2(x, 0), Vector2.Zero, 3, 0, 15 * size, new Microsoft.Xna.Framework.Graphics.Color(.2f, 0f, 0f, size), Microsoft.Xna.Framework.Graphics.Color.Black, 1, (int)(200 * size), 6);
			p = new Particle(new Vector2(x, 0), Vector2.Zero, 0, 0, 13 * size, new Microsoft.Xna.Framework.Graphics.Color(.2f, 0f, 0f, size), Microsoft.Xna.Framework.Graphics.Color.Black, 0, (int)(300 * size), 6);
			p = new Particle(new Vector2(x, 0), Vector2.Zero, 3, 0, 13 * size, new Microsoft.Xna.Framework.Graphics.Color(0f, .2f, 0f, size), Microsoft.Xna.Framework.Graphics.Color.Black, 1, (int)(200 * size), 6);
			p = new Particle(new Vector2(x, 0), Vector2.Zero, 0, 0, 11 * size, new Microsoft.Xna.Framework.Graphics.Color(0f, .2f, 0f, size), Microsoft.Xna.Framework.Graphics.Color.Black, 0, (int)(300 * size), 6);
		}

		public static float GetNearestPlatformHeight(Vector2 position, float xthreshold, float ythreshold)
		{
			float height = float.NaN;
			foreach (SpecialTile s in specialobjects)
			{
				if (s.type == 4 && !s.broken)
				{
					Vector2 pos1 = Vector2.Zero, pos2 = Vector2.Zero;
					pos1.X = s.pos1.X + camera;
					pos1.Y = s.pos1.Y;
					pos2.X = s.pos2.X + camera;
					pos2.Y = s.pos2.Y;
					while (pos1.X - xthreshold > position.X && pos2.X - xthreshold > position.X)
					{
						pos1.X -= playwidth;
						pos2.X -= playwidth;
					}
					while (pos1.X + xthreshold < position.X && pos2.X + xthreshold < position.X)
					{
						pos1.X += playwidth;
						pos2.X += playwidth;
					}
					if(loopvertically)
					{
						while (pos1.Y - ythreshold > position.Y && pos2.Y - ythreshold > position.Y)
						{
							pos1.Y -= playheight;
							pos2.Y -= playheight;
						}
						while (pos1.Y + ythreshold < position.Y && pos2.Y + ythreshold < position.Y)
						{
							pos1.Y += playheight;
							pos2.Y += playheight;
						}
					}
					float subtractheight = (s.GetPlatformHeight(position.X + (s.pos1.X - pos1.X)) + (pos1.Y - s.pos1.Y)) - position.Y;
					if(position.X > pos1.X - xthreshold && position.X < pos2.X + xthreshold && Math.Abs(subtractheight) < ythreshold)
					{
						float testheight = position.Y + subtractheight;
						if(float.IsNaN(height))
						{
							height = testheight;
						}
						else if(Math.Abs(position.Y - testheight) < Math.Abs(position.Y - height))
						{
							height = testheight;
						}
					}
				}
			}
			return height;
		}

		public static SpecialTile GetNearestPlatform(Vector2 position)
		{
			SpecialTile platFORM = null;
			int requireddistance = 25;
			foreach (SpecialTile s in specialobjects)
			{
				if (s.type == 4 && !s.broken)
				{
					Vector2 pos1 = Vector2.Zero, pos2 = Vector2.Zero;
					pos1.X = s.pos1.X + camera;
					pos1.Y = s.pos1.Y;
					pos2.X = s.pos2.X + camera;
					pos2.Y = s.pos2.Y;
					while (pos1.X - requireddistance > position.X && pos2.X - requireddistance > position.X)
					{
						pos1.X -= playwidth;
						pos2.X -= playwidth;
					}
					while (pos1.X + requireddistance < position.X && pos2.X + requireddistance < position.X)
					{
						pos1.X += playwidth;
						pos2.X += playwidth;
					}
					if(loopvertically)
					{
						while (pos1.Y - requireddistance > position.Y && pos2.Y - requireddistance > position.Y)
						{
							pos1.Y -= playheight;
							pos2.Y -= playheight;
						}
						while (pos1.Y + requireddistance < position.Y && pos2.Y + requireddistance < position.Y)
						{
							pos1.Y += playheight;
							pos2.Y += playheight;
						}
					}
					float plateaudistance = Math.Abs((s.GetPlatformHeight(position.X + (s.pos1.X - pos1.X)) + (pos1.Y - s.pos1.Y)) - position.Y);
					if(position.X > pos1.X - requireddistance && position.X < pos2.X + requireddistance && plateaudistance < requireddistance)
					{
						platFORM = s;
					}
				}
			}
			return platFORM;
		}

		public static List<Particle> DustSmall(Vector2 position, int num) {return DustSmall(position, num, true, true);}
		public static List<Particle> DustSmall(Vector2 position, int num, bool includeplatforms, bool autooffset)
		{
			if ((training && Training.transitionpercent < 0.5f) || bg.groundtexnum < 0)
			{
				return new List<Particle>();
			}
			SpecialTile platFORM;if(includeplatforms){platFORM = GetNearestPlatform(position);}else{platFORM = null;}
			List<Particle> particles = new List<Particle>();
			if (platFORM != null && (platFORM.platformtype == 1 || platFORM.platformtype == 2 || platFORM.platformtype == 3))
			{
				if (platFORM.platformtype == 2)
					num /= 2;
				for (int i = 0; i < num; i++)
				{
					Vector2 angle = AngleToVector(RandAngle()) * (1 + (float)rand.NextDouble() * 2);
					byte basecolor = (byte)(rand.Next(50, 200));
					Microsoft.Xna.Framework.Graphics.Color color;
					if (platFORM.platformtype != 3)
						color = new Microsoft.Xna.Framework.Graphics.Color((byte)(basecolor + rand.Next(0, 55)), (byte)255, (byte)(basecolor + rand.Next(0, 55)), (byte)200);
					else
						color = new Microsoft.Xna.Framework.Graphics.Color((byte)(200), (byte)(rand.Next(20, 200)), (byte)(rand.Next(0, 20)), (byte)200);
					int frames = rand.Next(20, 40);
					float size = 0.5f + (float)rand.NextDouble() * 0.2f;
					Particle p = new Particle(player.position, angle, 0, size, size, color, new Microsoft.Xna.Framework.Graphics.Color(color, (byte)0), RandUnit() * 8, frames, 5);
					p.acceleration = (new Vector2(0, 1) - angle) / (float)frames;
					p.colorbias = 0.5f;
					p.rect = Particle.LeafRect();
					particles.Add(p);
				}
			}
			else
			{
				byte terrain = TerrainCheckSpecific(position - new Vector2((float)camera, autooffset ? -5 : 0));
				for (int i = 0; i < num; i++)
				{
					Microsoft.Xna.Framework.Graphics.Color color = Microsoft.Xna.Framework.Graphics.Color.Lerp(bg.circuitcolor, bg.circuitcolor2, (float)rand.NextDouble());
					if(platFORM != null && platFORM.conveyordirection != 0)
					{
						color = Microsoft.Xna.Framework.Graphics.Color.White;
					}
					else if (terrain > 2)
					{
						color = new Microsoft.Xna.Framework.Graphics.Color((float)rand.NextDouble() * 0.5f, 0.5f, 1);
					}
					else if (terrain == 2)
					{
						if(bg.fgtype == ForegroundType.Brick && (bg.fgtypecolor == 1 || bg.fgtypecolor == 3))
						{
							color = new Microsoft.Xna.Framework.Graphics.Color(1f,(float)rand.NextDouble() * 0.5f  + 0.5f, 0.5f);
						}
						else
							color = Microsoft.Xna.Framework.Graphics.Color.Lerp(Microsoft.Xna.Framework.Graphics.Color.Black, Microsoft.Xna.Framework.Graphics.Color.White, 0.5f + RandUnit() * .1f);
					}
					particles.Add(new Particle(position, AngleToVector(RandAngle()) * new Vector2(2, 1), 5, 0.2f, 0, Microsoft.Xna.Framework.Graphics.Color.White, color, 0, rand.Next(10, 20), Vector2.One, Vector2.One, 0, 5));
				}
			}
			return particles;
		}

		public static List<Particle> DustBig(Vector2 position, int num, int direction)
		{
			if ((training && Training.transitionpercent < 0.5f) || bg.groundtexnum < 0)
			{
				return new List<Particle>();
			}
			SpecialTile platFORM = GetNearestPlatform(position);
			List<Particle> particles = new List<Particle>();
			if (platFORM != null && (platFORM.platformtype == 1 || platFORM.platformtype == 2 || platFORM.platformtype == 3))
			{
				if (platFORM.platformtype == 2)
				num /= 2;
				for (int i = 0; i < num; i++)
				{
					Vector2 angle = AngleToVector(RandAngle()) * new Vector2(2, 1) + new Vector2(direction, -1);
					byte basecolor = (byte)(rand.Next(50, 200));
					Microsoft.Xna.Framework.Graphics.Color color;
					if (platFORM.platformtype != 3)
						color = new Microsoft.Xna.Framework.Graphics.Color((byte)(basecolor + rand.Next(0, 55)), (byte)255, (byte)(basecolor + rand.Next(0, 55)), (byte)200);
					else
						color = new Microsoft.Xna.Framework.Graphics.Color((byte)(200), (byte)(rand.Next(20, 200)), (byte)(rand.Next(0, 20)), (byte)200);
					int frames = rand.Next(30, brickheight);
					float size = 0.7f + (float)rand.NextDouble() * 0.2f;
					Particle p = new Particle(player.position, angle, 0, size, size, color, new Microsoft.Xna.Framework.Graphics.Color(color, (byte)0), RandUnit() * 8, frames, 5);
					p.acceleration = (new Vector2(0, 1) - angle) / (float)frames;
					p.colorbias = 0.5f;
					p.rect = Particle.LeafRect();
					particles.Add(p);
				}
			}
			else
			{
				byte terrain = TerrainCheckSpecific(position - new Vector2((float)camera, -5));
				for (int i = 0; i < num; i++)
				{
					Microsoft.Xna.Framework.Graphics.Color color = Microsoft.Xna.Framework.Graphics.Color.Lerp(bg.circuitcolor, bg.circuitcolor2, (float)rand.NextDouble());
					if(platFORM != null && platFORM.conveyordirection != 0)
					{
						color = Microsoft.Xna.Framework.Graphics.Color.White;
					}
					else if (terrain > 2)
					{
						color = new Microsoft.Xna.Framework.Graphics.Color((float)rand.NextDouble() * 0.5f, 0.5f, 1);
					}
					else if (terrain == 2)
					{
						if(bg.fgtype == ForegroundType.Brick && (bg.fgtypecolor == 1 || bg.fgtypecolor == 3))
						{
							color = new Microsoft.Xna.Framework.Graphics.Color(1f,(float)rand.NextDouble() * 0.5f  + 0.5f, 0.5f);
						}
						else
							color = Microsoft.Xna.Framework.Graphics.Color.Lerp(Microsoft.Xna.Framework.Graphics.Color.Black, Microsoft.Xna.Framework.Graphics.Color.White, 0.5f + RandUnit() * .1f);
					}
					Particle added = new Particle(position, AngleToVector(RandAngle()) * new Vector2(2, 1) + new Vector2((float)direction, -1), 5, 0.2f, 0, Microsoft.Xna.Framework.Graphics.Color.White, color, 0, rand.Next(15, 40), Vector2.One, Vector2.One, 0, 5);
					added.acceleration = new Vector2(0, .1f);
					particles.Add(added);
				}
			}
			return particles;
		}

		public static float ExplosionSizeMult(Vector2 position, bool onlyincrease)
		{
			if(IsWeather(WeatherEffect.Sunny))
			{
				return 1.5f;
			}
			else if((IsWeather(WeatherEffect.Rain) || IsUnderWater(position)) && !onlyincrease)
			{
				return 0.5f;
			}
			return 1;
		}

		public static float ExplosionSizeMult(Vector2 position)
		{
			return ExplosionSizeMult(position, false);
		}

		//If I was smart enough, all instances of explosion sizes would be multiplied by this.
		public static int ExplosionSize(Vector2 position, int size)
		{
			return (int)(size * ExplosionSizeMult(position));
		}
		public static float ExplosionSize(Vector2 position, float size)
		{
			return size * ExplosionSizeMult(position);
		}

		public static List<Particle> SunExplosion(Vector2 position, float size) {return SunExplosion(position, size, false);}
		public static List<Particle> SunExplosion(Vector2 position, float size, bool alwaysplayevenifnotsun) {
			if (!IsWeather(WeatherEffect.Sunny) && !alwaysplayevenifnotsun) {
				return new List<Particle>();
			} else {
				List<Particle> particles = new List<Particle>();
				size = ExplosionSize(position, size);
				int soredsuns = 6;
				float anglestart = RandAngle();
				float sizestart = size * .01f;
				for (int i = 0; i < 2; i++) {
					Particle p = new Particle(position, Vector2.Zero, 4, sizestart, sizestart * 3, Microsoft.Xna.Framework.Graphics.Color.White, new Microsoft.Xna.Framework.Graphics.Color(1f,1f,0f,0f), 0, 30 + i * 10);
					p.draw = true;
					p.colorbias = 0.4f;
					particles.Add(p);
				}
				sizestart *= 0.9f;
				for (int i = 0; i < soredsuns; i++) {
					Particle p = new Particle(position, Vector2.Zero, -1, sizestart, sizestart, Microsoft.Xna.Framework.Graphics.Color.White, new Microsoft.Xna.Framework.Graphics.Color(1,1,0.5f,0), RandUnit() * 0.3f, rand.Next(30, 40), new Vector2(.3f, .3f), new Vector2(1, .5f), 6.2831855f * i / soredsuns + anglestart);
					p.draw = true;
					p.colorbias = 0.4f;
					p.rect = new Rectangle(641, 513, 254, 62);
					p.origin = new Vector2(2, 30);
					particles.Add(p);
				}
				Sound.Play("explode2", size / 200f, 0.7f + RandUnit() * 0.3f);
				return particles;
			}
		}
	}
}
