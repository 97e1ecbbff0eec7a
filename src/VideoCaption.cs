/*
 * Shows timed banner captions. Each instance lays out an optional name line and wrapped caption
 * lines through the shared Font under its own id, draws an animated band behind them, and
 * registers itself in a static list. UpdateAll advances every caption, erases its text when its
 * time is up and drops it after the exit animation. DrawAll draws each band, then all font strings
 * in two passes. Type -1 gives a larger, stretch-style look with a different shader. A caption can
 * only be constructed once font exists, whether it was set directly or by a first DrawAll.
 */
using System.Linq;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.Collections.Generic;


namespace kitty {
	class VideoCaption {
		public static Random rand;
		public static Font font;

		public static List<VideoCaption> captions = new List<VideoCaption>();
		/// <summary>
		/// Each caption takes the next id. That id keys its strings in the font, so EraseStrings
		/// can target this caption alone.
		/// </summary>
		public static int nextid = 0;

		private string name = "";
		private string caption = "";

		public int frame;
		public int maxframe;
		private int ypos;
		private int id;
		private bool delete;
		private float xoffset;
		private List<Font.Letter> letters;
		private int totalheight;
		private int type;
		private int appeartime = 10;
		public VideoCaption(string name, string caption, int time, int ypos, int type) {
			if (rand == null)
				rand = new Random(0);

			this.name = name;
			this.caption = caption;
			this.frame = 0;
			this.maxframe = time;
			this.ypos = ypos;
			this.type = type;

			// This value replaces the field default. The fade in, the fade out and the sweeps all
			// scale from it.
			appeartime = 30;

			id = nextid;
			nextid++;

			int nameheight = 48;

			int ypad = 48;
			int captionheight = 38;
			int captionypad = 35;
			int yinbetweenpad = 10;
			int spareheight = 10;

			Color namecolor = Color.White;
			Color captioncolor = Color.White;
			AppearEffect nameeffect = AppearEffect.Matrix;
			AppearEffect captioneffect = AppearEffect.Matrix;
			FontEffect namefonteffect = FontEffect.Highlight;
			FontEffect captionfonteffect = FontEffect.Outline;

			if (type == -1) {
				nameheight = 64;

				ypad = 64;
				captionheight = 40;
				captionypad = 32;
				spareheight = 8;

				nameeffect = AppearEffect.StretchVertical;
				captioneffect = AppearEffect.StretchVertical;
				namefonteffect = FontEffect.Flame;
				captionfonteffect = FontEffect.Outline;
			}



			// With no name, the name row and its padding collapse so the caption centres on its
			// own.
			if (name == "") {
				nameheight = 0;
				ypad = 0;
				yinbetweenpad = 0;
			}

			// Lines wrap at 700 pixels. A single " " line counts as no caption and zeroes its
			// height, while a single real line halves the gap under the name.
			var captionsplit = Font.SplitStringEven(caption, 700, captionheight);
			if (captionsplit.Count() == 1 && captionsplit[0] == " ") {
				yinbetweenpad = 0;
				captionypad = 0;
				captionheight = 0;
			}
			else if (captionsplit.Count() == 1) {
				yinbetweenpad /= 2;
			}
			// totalheight spans the name row, the caption rows and the gap. With the defaults, a
			// name and two lines give 48 + 35*2 + 10 + (38 - 35) = 131. Both layout passes centre
			// this block on ypos.
			totalheight = ypad + captionypad * (captionsplit.Count()) + yinbetweenpad + (captionheight - captionypad);

			font.UseAltFont(1);
			// The reveal argument is appeartime / length * 2, so longer strings get a smaller
			// value.
			letters = font.DrawStringCenter(0, id, name, new Vector2(400, ypos - totalheight / 2 + ypad / 2), namecolor, nameheight, nameheight, nameeffect, (float)appeartime / (float)name.Length * 2, namefonteffect);
			font.UseAltFont(0);

			for (int i = 0; i < captionsplit.Count(); i++) {
				letters.AddRange(font.DrawStringCenter(0, id, captionsplit[i], new Vector2(400, ypos - totalheight / 2 + ypad + yinbetweenpad + captionypad / 2f + i * captionypad), captioncolor, captionheight, captionheight, captioneffect, (float)appeartime / (float)captionsplit[i].Length * 2, captionfonteffect));
			}

			// This padding is added after layout, so the background band extends slightly beyond
			// the text.
			totalheight += spareheight;

			captions.Add(this);
		}













		private void Update() {
			frame++;

			// Erasing starts exactly at maxframe. Removal waits a further two appeartimes so the
			// scroll-out and the band animation can finish.
			if (frame == maxframe) {
				font.EraseStrings(0, id, AppearEffect.ScrollLeft, 1);
			}

			if (frame >= maxframe + appeartime * 2) {
				delete = true;
				// Letters are also removed from font.lettermain directly.
				foreach (var letter in letters) {
					font.lettermain.Remove(letter);
				}
			}
		}
		private void Draw(SpriteBatch spriteBatch, bool alpha) {
			// alp ramps from 0 to 1 over the first appeartime frames, and back to 0 over the
			// appeartime frames after maxframe. With appeartime 30, frame 15 and frame maxframe+15
			// both give 0.5.
			float alp = Math.Min((float)frame / (float)appeartime, (float)(maxframe - frame + appeartime) / (float)appeartime);
			if (alp > 1) alp = 1;
			if (alp < 0) alp = 0;

			float startalp = (float)frame / (float)(appeartime);
			if (startalp > 2)
				startalp = 2;

			float endalp = (float)(frame - maxframe) / (float)(appeartime);
			if (endalp < 0)
				endalp = 0;

			// Lerp(alp, 1, alp) equals 2alp − alp², an ease-out: alp 0.5 gives y 0.75.
			float y = MathHelper.Lerp(alp, 1, alp);
			int actheight = (int)(totalheight * y / 2);
			// For type -1 the exit swells the band instead: Lerp(1, 2−y, 3) is 1 + 3(1−y), which
			// grows from 1 to 4 times the height as y falls to 0.
			if (type == -1 && endalp > 0)
				actheight = (int)(totalheight * MathHelper.Lerp(1, 2 - y, 3) / 2);
			Rectangle bg = new Rectangle(0, ypos - actheight, 800, (actheight) * 2);
			xoffset = 0;
			// For other types the letters slide in from the left and out to the right by up to 800
			// pixels. During the first appeartime frames the band itself stays pinned at x 0, and
			// only xoffset moves.
			if (startalp < 1 && type >= 0)
				xoffset = (int)(-800 * (1 - y));
			if (endalp > 0 && type >= 0)
				xoffset = (int)(800 * (1 - y));
			bg.X += (int)xoffset;
			if (frame < appeartime) {
				bg.X = (int)0;
			}

			// topalp starts half an appeartime in and is eased the same way. It fades the band
			// tint from blue toward black.
			float topalp = (float)frame / (float)(appeartime) - 0.5f;
			topalp = MathHelper.Clamp(topalp, 0, 1);
			topalp = MathHelper.Lerp(topalp, 1, topalp);
			Rectangle border = bg;
			border.Inflate(0, 2);
			Color mainColor = new Color(0, (1 - topalp) / 2f, 1 - topalp, y);
			if (type == -1) {
				mainColor.R = mainColor.B;
				mainColor.G = mainColor.B;
			}
			// The alpha flag turns the tint white.
			if (alpha) {
				mainColor.R = 255;
				mainColor.G = 255;
				mainColor.B = 255;
			}
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

			spriteBatch.Draw(Main.gradienttrans, new Rectangle(bg.X, bg.Bottom, bg.Width, 20), mainColor);
			spriteBatch.Draw(Main.gradienttrans, new Rectangle(bg.X, bg.Top - 20, bg.Width, 20), null, mainColor, 0, Vector2.Zero, SpriteEffects.FlipVertically, 0);
			if (type == -1) {
				if (alpha)
					spriteBatch.Draw(Main.whitepixel, bg, new Color(1, 1, 1, alp));
				else
					spriteBatch.Draw(Main.whitepixel, bg, new Color(0, 0, 0, alp / 2));
			}
			// Type 0 gets a white 2-pixel border: it fills the inflated rectangle white, then
			// paints the inner band black.
			if (type == 0) {
				if (alpha) {
					spriteBatch.Draw(Main.whitepixel, border, Color.White);
				}
				else {
					spriteBatch.Draw(Main.whitepixel, border, Color.White);
					spriteBatch.Draw(Main.whitepixel, bg, Color.Black);
				}
			}
			spriteBatch.End();

			Effect eff;
			Color maincolor;
			Color addcolor;
			Rectangle bgsmall;
			// Type -1 samples a source rectangle four times the band height through TankEffect.
			// Other types sample a fixed 1024-pixel square through auroraEffect. Both shaders
			// scroll with Main.textscroll.
			if (type == -1) {
				eff = Main.TankEffect;
				eff.Parameters["anim"].SetValue(Main.textscroll);
				eff.Parameters["alpha"].SetValue(1 - endalp);
				maincolor = Color.White;
				addcolor = new Color(0, 0, 1, 1 - topalp);
				bgsmall = bg;
				bgsmall.Height *= 4;
			}
			else {
				bgsmall = new Rectangle(0, 0, 1024, 1024);
				eff = Main.auroraEffect;
				eff.Parameters["texturescroll"].SetValue(Main.textscroll);
				eff.Parameters["texturescale"].SetValue(new Vector2(1, 0.5f));
				maincolor = new Color(0, 255, 0);
				addcolor = new Color(0, 0, 1, 1 - topalp);
			}












			// Texture slots 1 and 2 feed the shader's extra samplers. The cloud texture is then
			// drawn twice additively, once in white or green and once with the fading blue.
			Main.device.Textures[1] = Main.cloudstwirl;
			Main.device.Textures[2] = Main.clouds2;
			if (!alpha) {
				spriteBatch.Begin(SpriteBlendMode.Additive);

				eff.Begin();
				eff.CurrentTechnique.Passes[0].Begin();

				spriteBatch.Draw(Main.clouds, bg, bgsmall, maincolor);
				spriteBatch.Draw(Main.clouds, bg, bgsmall, addcolor);

				eff.CurrentTechnique.Passes[0].End();
				eff.End();

				spriteBatch.End();
			}



			Main.TankEffect.Parameters["hixantpercent"].SetValue(0);
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend);








			// For type -1 the edge darkening follows the exit fade instead of the entrance.
			if (type == -1) {
				topalp = 1 - endalp;
			}
			if (!alpha) {
				float darkrange = 0.5f;
				// Each gradient is rotated a quarter turn, so its rectangle gives the band height
				// as its width. The two gradients shade the band's ends, each spanning half its
				// width.
				spriteBatch.Draw(Main.gradienttrans, new Rectangle(bg.Right, bg.Y, bg.Height, (int)(bg.Width * darkrange)), null,
					new Color(0f, 0f, 0f, topalp),
					(float)(Math.PI / 2), Vector2.Zero, SpriteEffects.None, 0);
				spriteBatch.Draw(Main.gradienttrans, new Rectangle(bg.X, bg.Bottom, bg.Height, (int)(bg.Width * darkrange)), null,
					new Color(0f, 0f, 0f, topalp),
					-(float)(Math.PI / 2), Vector2.Zero, SpriteEffects.None, 0);
			}

			spriteBatch.End();





			spriteBatch.Begin(SpriteBlendMode.Additive);
			// On exit, a white gradient sweep stays at the border's left edge until endalp reaches
			// 1. It then moves right by 800 pixels per appeartime.
			if (endalp > 0 && type != -1) {
				int dx = 0;
				if (endalp >= 1)
					dx = (int)(800 * (endalp - 1));
				spriteBatch.Draw(Main.gradienttrans, new Rectangle(border.X + dx, border.Y, border.Height, border.Width), null,
					new Color(255, 255, 255, (int)255f),
					(float)(Math.PI / 2), Vector2.Zero, SpriteEffects.None, 0);
			}
			// On entry, a white sweep crosses from dx −400 at frame 0 to 1200 at two appeartimes.
			// A solid white block sits 800 pixels to its right.
			if (startalp < 2) {
				int dx = 0;

				dx = (int)(800 * ((float)startalp - 0.5f));

				spriteBatch.Draw(Main.gradienttrans, new Rectangle(border.Right + (int)dx, border.Y, border.Height, border.Width), null,
					new Color(255, 255, 255, (int)255f),
					(float)(Math.PI / 2), Vector2.Zero, SpriteEffects.None, 0);
				spriteBatch.Draw(Main.whitepixel, new Rectangle(border.Right + (int)dx + 800, border.Y, border.Height, border.Width), null,
					new Color(255, 255, 255, (int)255f),
					(float)(Math.PI / 2), Vector2.Zero, SpriteEffects.None, 0);
			}
			spriteBatch.End();
		}

		public static void UpdateAll() {
			// Iterates backwards so that RemoveAt doesn't skip the caption after a removed one.
			for (int i = captions.Count() - 1; i >= 0; i--) {
				captions[i].Update();
				if (captions[i].delete) {
					captions.RemoveAt(i);
				}
			}
			if (font != null) {
				font.UpdateStrings(0);
			}
		}
		public static void DrawAll(SpriteBatch spriteBatch, Effect textEffect, Texture2D textbg) {
			bool alpha = false;
			// The font is created here, on the first draw, if it doesn't exist yet.
			if (font == null)
				font = new Font(spriteBatch, Main.fontgraphic, Main.fontgraphicalt, Main.fontgraphicrunes);
			for (int i = 0; i < captions.Count(); i++) {
				captions[i].Draw(spriteBatch, alpha);
				// Letters are shifted by each caption's xoffset only for this draw and shifted
				// back at the end, so stored positions don't accumulate the slide.
				foreach (var letter in captions[i].letters) {
					letter.position2.X += captions[i].xoffset;
				}
			}

			// textbg in texture slot 1 feeds textEffect, and the slot is cleared afterward.
			spriteBatch.GraphicsDevice.Textures[1] = textbg;
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
			if (alpha) {
				Main.enemyEffect.Parameters["hixantpercent"].SetValue(1);
				Main.enemyEffect.Begin();
				Main.enemyEffect.CurrentTechnique.Passes[0].Begin();
			}
			else {
				textEffect.Begin();
				textEffect.CurrentTechnique.Passes[0].Begin();
			}

			// Strings are drawn twice: with argument 0 under textEffect, then with argument 1 in a
			// plain batch.
			font.DrawAllStrings(0, 0);

			if (alpha) {
				Main.enemyEffect.End();
				Main.enemyEffect.CurrentTechnique.Passes[0].End();
			}
			else {
				textEffect.CurrentTechnique.Passes[0].End();
				textEffect.End();
			}
			spriteBatch.End();
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
			if (alpha) {
				Main.enemyEffect.Begin();
				Main.enemyEffect.CurrentTechnique.Passes[0].Begin();
			}
			font.DrawAllStrings(0, 1);
			if (alpha) {
				Main.enemyEffect.End();
				Main.enemyEffect.CurrentTechnique.Passes[0].End();
			}
			spriteBatch.End();


			spriteBatch.GraphicsDevice.Textures[1] = null;



			for (int i = 0; i < captions.Count(); i++) {
				foreach (var letter in captions[i].letters) {
					letter.position2.X -= captions[i].xoffset;
				}
			}
		}
	}
}
