using System;
using Microsoft.Xna.Framework;

namespace kitty
{
	public partial class Main : Game
	{
		public partial class Inensi : Enemy
		{
			/// <summary>
			/// The flyer's buzz loop: the pitch eases toward soundpitchtarget by 1/smoothing of the
			/// gap each frame, and volume and pan follow the flyer's place on the screen.
			/// </summary>
			void UpdateSoundThings(float smoothing)
			{
				soundpitch += (soundpitchtarget - soundpitch) / smoothing;
				if (sound == null)
					return;
				sound.Pitch = MathHelper.Clamp(soundpitch, -1f, 1f);
				sound.Volume = Sound.soundvolume * Sound.GetVolumeMult(position);
				sound.Pan = Sound.GetPan(position);
			}

			/// <summary>
			/// The flier (enemytype 1). It flies along movedir and turns at walls, holding the
			/// height flyingypos, or 50 px below it while flyingmode is off (a rider moves both).
			/// The player can stand on top of it and is carried along; otherwise it drops a bomb
			/// straight down whenever the player passes below it.
			/// </summary>
			void UpdateFlying()
			{
				if (HixantSucking())
				{
					return;
				}
				Vector2 lastposition = position;
				animframe = (animframe + 0.5f) % 8f;
				flyingsquishpercent = Math.Max(flyingsquishpercent - 0.1f, 0);
				if (TerrainCheckCamera(position + new Vector2(movedir * 20, 0)))
				{
					movedir = -movedir;
				}
				// Version 1 flies faster and bombs twice as often.
				speed.X = movedir * (version == 1 ? 3f : 2f);
				float targety = flyingypos + (flyingmode ? 0 : 50);
				speed.Y = MathHelper.Clamp((targety - position.Y) / 20f, -2f, 2f) + (float)Math.Sin(frame / 10f) * 0.3f;

				bombtimer--;
				if (bombtimer <= 0 && !riding && player.alive && Math.Abs(player.position.X - position.X) < 40 && player.position.Y > position.Y)
				{
					bombtimer = version == 1 ? 30 : 60;
					Sound.Play("bomb", 0.3f, 1f, true, position);
					if (Randomized)
					{
						PandemoniumShot(0, version, position, MathHelper.PiOver2, true);
					}
					else if (version == 2)
					{
						// The Gamma flier drops really big bombs.
						new InensiShot(position + new Vector2(0f, 10f), new Vector2(speed.X / 2f, 1f), this, 2f, 2);
					}
					else
					{
						new InensiShot(position + new Vector2(0f, 10f), new Vector2(speed.X / 2f, 1f), this, 1f, version);
					}
				}

				soundpitchtarget = MathHelper.Clamp(-speed.Y / 2f, -1f, 1f);
				UpdateSoundThings(10f);
				base.Update();

				// Riding, as on a Vopila: a falling player within 30 px of the back lands on it and
				// is carried by the flier's motion. Only the stomp-immune versions can be ridden.
				Vector2 ridingpoint = position + new Vector2(0, -12);
				if (immunetostomp && DistanceSq(ridingpoint, player.position) < 900 && player.position.Y > ridingpoint.Y - 2 && player.yspeed > 0)
				{
					if (player.MoveTo(new Vector2(player.position.X, ridingpoint.Y + 2)))
					{
						if (!riding)
						{
							flyingsquishpercent = 1;
						}
						player.MoveTo(player.position + position - lastposition);
						player.onground = true;
						player.ridingtime = 2;
						player.yspeed = 2;
						riding = true;
						Scoring.inensitime.Tick();
					}
				}
				else
				{
					riding = false;
				}
			}
		}
	}
}
