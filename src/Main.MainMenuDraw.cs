/*
 * Composes the main menu frame: the background is rendered, then the default target is set and the
 * main render target is copied onto it, with the logo, cheat badge, secret-menu shader overlay,
 * mission menu, pause panel and character select layered on top. Menu text is drawn before the
 * switch to the default target while the mission menu is under half open, and after the mission
 * menu once it is at least half open (unless a pack is being created). Each layer opens and closes
 * its own sprite batch with globaloffsetmatrix.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Windows.Forms;

namespace kitty
{
	public partial class Main : Game
	{
		public void MainMenuDrawLoop(GameTime gameTime)
		{
			MainMenuBackgroundDrawLoop(gameTime);
			if (missionmenupercent < 0.5f)
			{
				DrawMenuText();
			}
			SetDefaultTarget(device);
			device.DepthStencilBuffer = null;
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
			// Source and destination rectangles match, so the render target is copied pixel for
			// pixel from the top-left corner.
			spriteBatch.Draw(maintarget.GetTexture(), new Rectangle(0, 0, screenwidth, screenheight), new Rectangle?(new Rectangle(0, 0, screenwidth, screenheight)), Color.White);
			if (!baremenu)
			{
				// With SecretMenu on, the logo sits at the left; otherwise its x is mirrored as
				// 670 minus the offset. The offset 5 - (1 - logoalpha) * 160 slides it in:
				// logoalpha 1 gives x 5 (or 665), logoalpha 0 gives -155 (or 825).
				if (Cheats.Active(Cheat.SecretMenu))
				{
					// Five black copies shifted -1 to 3 pixels diagonally form a shadow under the
					// white copy drawn after the loop. The source picks a 256-pixel cell in an
					// 8-by-2 sheet: logoframe 11 gives column 3, row 1, so (768, 256).
					for (int i = -1; i <= 3; i++)
					{
						spriteBatch.Draw(logo, new Rectangle((int)(5f - (1f - logoalpha) * 160f) + i, screenheight - 150 + i, 140, 140), new Rectangle?(new Rectangle((int)logoframe % 8 * 256, (int)(logoframe / 8f % 2f) * 256, 256, 256)), new Color(0f, 0f, 0f, 1f));
					}
					spriteBatch.Draw(logo, new Rectangle((int)(5f - (1f - logoalpha) * 160f), screenheight - 150, 140, 140), new Rectangle?(new Rectangle((int)logoframe % 8 * 256, (int)(logoframe / 8f % 2f) * 256, 256, 256)), new Color(1f, 1f, 1f, 1f));
				}
				else
				{
					for (int j = -1; j <= 3; j++)
					{
						spriteBatch.Draw(logo, new Rectangle(670 - ((int)(5f - (1f - logoalpha) * 160f) + j), screenheight - 150 + j, 140, 140), new Rectangle?(new Rectangle((int)logoframe % 8 * 256, (int)(logoframe / 8f % 2f) * 256, 256, 256)), new Color(0f, 0f, 0f, 1f));
					}
					spriteBatch.Draw(logo, new Rectangle(670 - (int)(5f - (1f - logoalpha) * 160f), screenheight - 150, 140, 140), new Rectangle?(new Rectangle((int)logoframe % 8 * 256, (int)(logoframe / 8f % 2f) * 256, 256, 256)), new Color(1f, 1f, 1f, 1f));
				}
			}
			spriteBatch.End();
			// The left half of imgcheat marks that saving is disallowed; the right half is shown
			// only when saving is allowed and Pumpkin is active.
			if (!Cheats.AllowSave())
			{
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
				spriteBatch.Draw(imgcheat, new Rectangle(660, -10, 150, 150), new Rectangle?(new Rectangle(0, 0, 256, 256)), Color.White);
				spriteBatch.End();
			}
			else
			{
				_ = Cheats.Active(Cheat.Confetti);
				if (Cheats.Active(Cheat.Pumpkin))
				{
					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
					spriteBatch.Draw(imgcheat, new Rectangle(660, -10, 150, 150), new Rectangle?(new Rectangle(256, 0, 256, 256)), Color.White);
					spriteBatch.End();
				}
			}
			if (Cheats.Active(Cheat.SecretMenu))
			{
				secretmenufx.Parameters["anim"].SetValue((float)menuframe / 60f);
				secretmenufx.Parameters["resolution"].SetValue(1);
				secretmenufx.Parameters["alpha"].SetValue(1);
				device.Textures[1] = binary;
				device.Textures[2] = transition;
				secretmenufx.Parameters["scroll"].SetValue(Vector2.Zero);
				secretmenufx.Parameters["resolution"].SetValue(1);
				secretmenufx.Parameters["binarymult"].SetValue(1);
				secretmenufx.Parameters["binaryadd"].SetValue(0);
				// Scale is 512 / 100 = 5.12 on each axis.
				secretmenufx.Parameters["scale"].SetValue(Vector2.One / 100f * (1024f / 2f));
				secretmenufx.Parameters["texturesize"].SetValue(new Vector2(1f / 16f));
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
				secretmenufx.Begin();
				secretmenufx.CurrentTechnique.Passes[0].Begin();
				// Overlay alpha runs from 0.2 to 0.6: faceflash 1 clamps to 0.5, giving 0.2 + 0.2
				// = 0.4.
				spriteBatch.Draw(anglegrid, new Rectangle(0, 0, screenwidth, screenheight), new Rectangle?(new Rectangle(0, 0, screenwidth, screenheight)), new Color(0f, 0f, 0f, 0.2f + MathHelper.Clamp(faceflash / 2f, 0f, 1f) * 0.4f));
				secretmenufx.CurrentTechnique.Passes[0].End();
				secretmenufx.End();
				spriteBatch.End();
			}
			if (missionmenupercent > 0f)
			{
				DrawMissionMenu(spriteBatch, whitepixel);
			}
			if (missionmenupercent >= 0.5f && !creatingpack)
			{
				DrawMenuText();
			}
			if (pausepercent > 0f && !menuinvisible)
			{
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
				spriteBatch.Draw(whitepixel, new Rectangle(0, 0, 800, 600), new Color(0f, 0f, 0f, pausepercent * 0.5f));
				Rectangle rectangle;
				Vector2 position;
				// While pausing, the panel grows from the pause target's top-left corner at (200,
				// 150). While unpausing, it shrinks toward the bottom-right: at 800x600 and
				// pausepercent 0.25 the source is 100x75 at (300, 225), drawn at (500, 375).
				if (paused)
				{
					rectangle = new Rectangle(0, 0, (int)((float)(screenwidth - 400) * pausepercent), (int)((float)(screenheight - 300) * pausepercent));
					position = new Vector2(200f, 150f);
				}
				else
				{
					rectangle = new Rectangle((int)((float)(screenwidth - 400) * (1f - pausepercent)), (int)((float)(screenheight - 300) * (1f - pausepercent)), (int)((float)(screenwidth - 400) * pausepercent), (int)((float)(screenheight - 300) * pausepercent));
					position = new Vector2(200 + rectangle.X, 150 + rectangle.Y);
				}
				spriteBatch.Draw(pausetarget.GetTexture(), position, new Rectangle?(rectangle), Color.White);
				if (pause.nobottombar)
				{
					// Without a bottom bar, the border is sampled 512 pixels further right at the
					// same size.
					rectangle.X += 512;
				}
				spriteBatch.Draw(pauseborder, new Rectangle((int)position.X, (int)position.Y, rectangle.Width, rectangle.Height), new Rectangle?(rectangle), Color.White);
				font.DrawAllStrings(2);
				pause.DrawWeaponBar(spriteBatch, input);
				spriteBatch.End();
			}
			// Character select is drawn last so it covers every other layer.
			if (drawCharacterSelect)
			{
				DrawCharacterSelect();
			}
		}
	}
}
