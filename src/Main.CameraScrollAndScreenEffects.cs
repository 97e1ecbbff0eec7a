/*
 * Runs the per-frame camera and screen-effect bookkeeping, all kept in static Main fields.
 * UpdateScreeneffects fades the explosion, flash and ground-shake values at a rate scaled by game
 * speed. LoopCamera follows the player horizontally inside a dead zone, shifts the player by the
 * same amount and feeds that movement into the wrapped background offset. It then calls
 * UpdateCameraY, which eases the zoom, drifts the camera center, follows vertically and rebuilds
 * the camera matrix. LockYToGeneratableArea clamps a Y value to the visible band, except in the
 * cases it passes through.
 */
using System;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using File = System.IO.File;

namespace kitty
{
	public partial class Main : Game
	{
		/// <summary>
		/// Flash and explosion fade by the raw gamespeed, while ground shake uses a speed floored
		/// at 0.5, so a shake still ends when the game is nearly paused. Example: with
		/// screenflashtime 20 and speed 1, a flash of 1 lasts 20 calls.
		/// </summary>
		public static void UpdateScreeneffects()
		{
			float speed = (float)Main.gamespeed;
			if (Main.bigexplosionpercent > 0f)
			{
				Main.bigexplosionpercent -= Main.bigexplosionadd * speed;
			}
			else
			{
				// bigexplosionpercent can dip below zero for one call, and the next call snaps it
				// back to zero.
				Main.bigexplosionpercent = 0f;
			}
			if (Main.screenflash > 0f)
			{
				Main.screenflash -= 1f * speed / (float)Main.screenflashtime;
				if (Main.screenflash < 0f)
				{
					Main.screenflash = 0f;
				}
			}
			if (speed < 0.5f)
			{
				speed = 0.5f;
			}
			Main.groundshake -= Main.groundshakeadd * speed;
			if (Main.groundshake < 0f)
			{
				Main.groundshake = 0f;
				// Clearing the rate means a new shake must also supply a new groundshakeadd.
				Main.groundshakeadd = 0f;
			}
		}

		/// <summary>
		/// When looping vertically, the band is 0 to screenheight; otherwise it is cameraysquare
		/// plus one screen height.
		/// </summary>
		public static float LockYToGeneratableArea(float y)
		{
			if (Main.totalframes == 0UL || (Main.bigtransitionactive && !Main.loopvertically) || Main.terraingen.generateblank)
			{
				return y;
			}
			if (Main.loopvertically && !Main.bigtransitionactive)
			{
				return MathHelper.Clamp(y, 0f, (float)Main.screenheight);
			}
			return MathHelper.Clamp(y, (float)Main.cameraysquare, (float)(Main.cameraysquare + Main.screenheight));
		}

		public void LoopCamera()
		{
			Main.cameramove = 0;
			int offset = 0;
			// The target is half the screen width in world units, plus cameracenterx, with
			// camerathreshold of slack on each side. Example: width 800, zoom 2, center 0,
			// threshold 10 gives 190 to 210, so a player at 180 yields an offset of -10.
			if (Main.player.position.X < (float)Main.screenwidth / Main.camerazoom / 2f + (float)Main.cameracenterx - (float)Main.camerathreshold)
			{
				offset = (int)(Main.player.position.X - ((float)Main.screenwidth / Main.camerazoom / 2f + (float)Main.cameracenterx - (float)Main.camerathreshold));
			}
			if (Main.player.position.X > (float)Main.screenwidth / Main.camerazoom / 2f + (float)Main.cameracenterx + (float)Main.camerathreshold)
			{
				offset = (int)(Main.player.position.X - ((float)Main.screenwidth / Main.camerazoom / 2f + (float)Main.cameracenterx + (float)Main.camerathreshold));
			}
			if (!Main.disablecamera)
			{
				// The move is 15% of the offset, truncated, and it is applied to the player too.
				// An offset of -10 gives cameramove +1 and moves the player 1 to the right.
				// Offsets below 7 in magnitude truncate to no movement.
				Main.cameramove -= (int)((double)offset * 0.15);
				Main.player.position.X -= (float)((int)((double)offset * 0.15));
			}
			Main.camera = Main.AddCameraMovement(Main.camera);
			Main.camera2 += (float)Main.cameramove * this.GetBGScrollSpeed();
			Main.cameraunlimited += Main.cameramove;
			// C# % keeps the sign of the dividend, so screenwidth is added first to land in [0,
			// screenwidth).
			Main.camera2 = (Main.camera2 + (float)Main.screenwidth) % (float)Main.screenwidth;
			this.UpdateCameraY(0, Main.player.positioncenter());
			Main.bigexplosioncenter.X += (float)Main.cameramove;
		}

		public void UpdateCameraY(int cameraoffset, Vector2 camerafocus)
		{
			Main.lastcamerazoom = Main.camerazoom;
			if (Main.zoomspeed > 0f)
			{
				if (Math.Abs(Main.camerazoom - Main.zoomtarget) <= Main.zoomspeed)
				{
					Main.camerazoom = Main.zoomtarget;
					Main.zoomspeed = 0f;
				}
				else
				{
					Main.camerazoom += (float)Math.Sign(Main.zoomtarget - Main.camerazoom) * Main.zoomspeed;
				}
				// The lower zoom bound keeps the scaled play area covering the screen. Example:
				// screen 800 over play width 1600 gives 0.5.
				Main.camerazoom = Math.Max(Main.camerazoom, Math.Max((float)Main.screenwidth / (float)Main.playwidth, (float)Main.screenheight / (float)Main.playheight));
			}
			int maxCenterX = 130;
			bool aimingVertically = false;
			int maxCenterY = 180;
			int minCenterY = -150;
			int overrideLimitX = 0;
			bool overridden = false;
			if (!Main.editmode)
			{
				if (Main.gamemode != Main.GameMode.Endless || Main.gamemode != Main.GameMode.Mission || Main.missionStartScreen.IsDone())
				{
					if (Main.player.enemycontrolling == null)
					{
						// The override's magnitudes set the center limits and its signs nudge the
						// center. It is then cleared, so it has effect only on calls where it has
						// been set again.
						if (Main.player.endlesscameraoverride != Vector2.Zero)
						{
							int overrideX = (int)Math.Abs(Main.player.endlesscameraoverride.X);
							int overrideY = (int)Math.Abs(Main.player.endlesscameraoverride.Y);
							overrideLimitX = overrideX;
							minCenterY = -overrideY;
							maxCenterY = overrideY;
							Main.cameracenterx -= Math.Sign(Main.player.endlesscameraoverride.X) * 5;
							Main.cameracentery -= Math.Sign(Main.player.endlesscameraoverride.Y) * 5;
							Main.player.endlesscameraoverride = Vector2.Zero;
							overridden = true;
						}
						else if (Main.player is Main.Savant && Main.player.shotdelay > 0)
						{
							// Each aim component beyond 0.1 pushes the center the other way. A
							// vertical push also stops the recentering below.
							Vector2 aimDirection = AngleToVector(MathHelper.ToRadians((float)Main.player.shootangle));
							if (Math.Abs(aimDirection.X) > 0.1f)
							{
								Main.cameracenterx -= Math.Sign(aimDirection.X) * 5;
							}
							if (Math.Abs(aimDirection.Y) > 0.1f)
							{
								Main.cameracentery -= Math.Sign(aimDirection.Y) * 5;
								aimingVertically = true;
							}
							minCenterY = -100;
							maxCenterY = 100;
							maxCenterX += 30;
						}
						else
						{
							// Each call the center shifts 4 against the facing direction, so the
							// view leads the player.
							Main.cameracenterx -= (int)Main.player.direction * 4;
						}
					}
					else
					{
						Main.cameracenterx -= (int)Main.player.enemycontrolling.direction * 4;
					}
				}
			}
			if (Main.gamemode != Main.GameMode.Mission)
			{
				maxCenterX -= 50;
			}
			if (Main.player.enemycontrolling is Main.Dengrahx)
			{
				maxCenterX = 170;
			}
			if (Main.player.enemycontrolling is Main.FortressVirs)
			{
				maxCenterX = 200;
			}
			if (overrideLimitX != 0)
			{
				maxCenterX = overrideLimitX;
			}
			// The 6-per-call correction exceeds the 4-or-5 pushes, so the center is pulled back
			// gradually instead of being hard clamped.
			if (Main.cameracenterx < -maxCenterX)
			{
				Main.cameracenterx += 6;
			}
			if (Main.cameracenterx > maxCenterX)
			{
				Main.cameracenterx -= 6;
			}
			if (!overridden)
			{
				if (Main.player.lookingdowntime > 20)
				{
					Main.cameracentery -= 5;
				}
				else if (Main.player.lookinguptime > 20 && Cutscene.currentScene != "PenguinVaultHard")
				{
					Main.cameracentery += 5;
				}
				else if (!aimingVertically)
				{
					Main.cameracentery -= Math.Sign(Main.cameracentery) * 5;
				}
			}
			if (Main.cameracentery < minCenterY)
			{
				Main.cameracentery += 6;
			}
			if (Main.cameracentery > maxCenterY)
			{
				Main.cameracentery -= 6;
			}
			if (Main.missionStartScreen != null && !Main.missionStartScreen.IsDone())
			{
				Main.cameracenterx = 0;
				Main.cameracentery = 0;
			}
			// This converts the focus to screen space. Example: screenheight 600 and zoom 2 give
			// 300/2 - 300 = -150, adding 150 to Y.
			camerafocus.Y -= (float)Main.cameray;
			float halfHeight = (float)Main.screenheight * 0.5f;
			camerafocus.Y -= halfHeight / Main.camerazoom - halfHeight;
			float offsetY = 0f;
			if (camerafocus.Y < (float)(Main.screenheight / 2 + Main.cameracentery - Main.camerathreshold))
			{
				offsetY = camerafocus.Y - (float)(Main.screenheight / 2 + Main.cameracentery - Main.camerathreshold);
			}
			if (camerafocus.Y > (float)(Main.screenheight / 2 + Main.cameracentery + Main.camerathreshold))
			{
				offsetY = camerafocus.Y - (float)(Main.screenheight / 2 + Main.cameracentery + Main.camerathreshold);
			}
			int previousCameraY = Main.cameray;
			Main.cameray += (int)((double)offsetY * 0.15);
			if (!Main.loopvertically)
			{
				// Example: playheight 1200, zoom 1, screenheight 600 and cameraoffset 0 cap
				// cameray at 600.
				Main.cameray = (int)MathHelper.Clamp((float)Main.cameray, 0f, ((float)Main.playheight * Main.camerazoom - (float)Main.screenheight) / Main.camerazoom + (float)cameraoffset);
			}
			// cameramovey is the negated change in cameray during this call.
			Main.cameramovey = -(Main.cameray - previousCameraY);
			// Translating before scaling keeps cameray in unzoomed world units.
			this.cameramatrix = Matrix.CreateTranslation(0f, (float)(-(float)Main.cameray), 0f);
			this.cameramatrix *= Matrix.CreateScale(Main.camerazoom);
		}
	}
}
