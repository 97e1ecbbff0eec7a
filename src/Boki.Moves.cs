using System;
using Microsoft.Xna.Framework;

namespace kitty
{
	public partial class Main : Game
	{
		public partial class Boki : Player
		{
			/// <summary>
			/// Sprites at the start of each shooting row that raise the cannon before the shot. A
			/// shooting animation plays two frames per sprite, so shots wait numwindupframes * 2
			/// frames before they launch.
			/// </summary>
			public const int numwindupframes = 3;

			/// <summary>
			/// Chooses the shooting row for the held direction, aims along it and fires through
			/// CreateBokiShot. Returns the row's offset from row 8 (0 forward, 1 up-forward, 2 up, 3
			/// crouched forward on the ground or down-forward in the air, 4 down in the air; 4 is
			/// added in the air), or -1 when nothing was fired or the shot drives its own animation.
			/// Slot 3 or higher fires the combined shot.
			/// </summary>
			public override int SetUpPlayerShot(int directionpressed, int slot)
			{
				int[] saveweapon = new int[0];
				if (weaponrandomtime > 0)
				{
					saveweapon = weapon.Clone() as int[];
					weapon = weaponrandom;
				}

				int saveshootangle = shootangle;
				bool up = input.Up() == input.hold;
				bool down = input.Down() == input.hold;

				int offset;
				int angle;
				if (up && directionpressed != 0)
				{
					offset = 1;
					angle = -45;
				}
				else if (up)
				{
					offset = 2;
					angle = -90;
				}
				else if (down && !onground && directionpressed != 0)
				{
					offset = 3;
					angle = 45;
				}
				else if (down && !onground)
				{
					offset = 4;
					angle = 90;
				}
				else if (down)
				{
					offset = 3;
					angle = 0;
				}
				else
				{
					offset = 0;
					angle = 0;
				}
				if (!onground)
				{
					offset += 4;
				}
				// Angles above are for facing right; facing left mirrors them about the vertical.
				if (direction < 0 && angle != -90 && angle != 90)
				{
					angle = 180 - angle;
				}
				shootangle = angle;

				// The shots start at the muzzle of the chosen row.
				Vector2 savehandpos = handpos;
				handpos.X = (int)(bokianimation[offset + 8, handx] + 8) * direction;
				handpos.Y = (int)bokianimation[offset + 8, handy];

				int[] wps = new int[] { -1, -1, -1 };
				if (slot < 3)
				{
					wps[0] = weapon[slot];
					currentweapon = slot;
				}
				else
				{
					wps = weapon;
				}

				// In control scheme 1 the buffered presses of the combo and current-weapon buttons
				// sit in slots 3 and 4.
				bool pressedonly;
				if (input.controlscheme == 1)
				{
					if (slot == 4)
					{
						pressedonly = lastshotpress[3] > 0;
					}
					else
					{
						pressedonly = lastshotpress[4] > 0;
					}
				}
				else
				{
					pressedonly = lastshotpress[slot] > 0;
				}

				float prevframe = frame;
				bool fired = CreateBokiShot(pressedonly, wps, slot, animation);

				if (weaponrandomtime > 0)
				{
					weapon = saveweapon;
				}

				if (!fired)
				{
					// A failed shot puts back the previous aim.
					shootangle = saveshootangle;
					handpos = savehandpos;
					return -1;
				}
				SetShootState(prevframe);
				return offset;
			}

			/// <summary>
			/// Sets the shoot state for a shot just fired. A shot fired while the arm is still in
			/// kickback from the last one skips the wind-up and keeps the pose reached at prevframe,
			/// the frame the animation had before the shot; otherwise the wind-up plays first.
			/// </summary>
			public void SetShootState(float prevframe)
			{
				if (shootState == ShootState.BigKickback || shootState == ShootState.SmallKickback)
				{
					shootState = ShootState.SmallKickback;
					shootFrame = prevframe;
				}
				else
				{
					shootState = ShootState.Prep;
				}
			}

			/// <summary>
			/// Lands the hero: into the run while moving fast, otherwise into the landing pose 5,
			/// which brakes the speed and settles into the stand 64.
			/// </summary>
			public void LandingAnimation()
			{
				if (Math.Abs(xspeed) > 2)
				{
					SetPlayerAnim(1);
				}
				else
				{
					SetPlayerAnim(5, true);
				}
			}

			/// <summary>
			/// Standing pose: the stands 0, 64 and 65 and the idle animations 68 to 71 are kept,
			/// anything else goes back to the stand 0.
			/// </summary>
			public void PlayNeutralAnimation()
			{
				if (animation == 0 || animation == 64 || animation == 65 || (animation >= 68 && animation <= 71))
				{
					return;
				}
				SetPlayerAnim(0);
			}

			/// <summary>
			/// The second jump, made in the air after yspeed is set. It uses up the double jump
			/// unless the Space Jump power-up (5) is on, which has its own animation.
			/// </summary>
			public void JumpInAir()
			{
				if (!Powerup(5))
				{
					doublejumped = true;
					SetPlayerAnim(40, true);
				}
				if (!Cheats.Active(Cheat.Ninja))
				{
					DustSmall(position, 5);
				}
				Sound.Play("jump2", 0.4f, 0.5f, true, positioncenter());
			}

			/// <summary>
			/// Starts a dodge roll on the ground toward runinput, or the facing when none is held.
			/// oldyspeed is the vertical speed from before a jump press, put back so the roll stays on
			/// the ground. Fails during a kick that has not finished.
			/// </summary>
			public bool AttemptRollGround(float oldyspeed, int runinput)
			{
				if (lockedframes > 0 && bokianimation[animation, shot] == 3)
				{
					return false;
				}
				if (runinput != 0)
				{
					direction = runinput;
				}
				yspeed = oldyspeed;
				StartRoll(44);
				return true;
			}

			/// <summary>
			/// Starts a dodge roll in the air. One air roll is allowed per airtime, sharing the double
			/// jump; the Space Jump power-up (5) lifts that limit. The roll does not keep falling
			/// speed from before it.
			/// </summary>
			public bool AttemptRollAir(float oldyspeed)
			{
				if (doublejumped && !Powerup(5))
				{
					return false;
				}
				doublejumped = true;
				yspeed = Math.Min(oldyspeed, 0);
				StartRoll(3);
				return true;
			}

			/// <summary>
			/// Shared start of both rolls: the roll timer, its animation and its sound.
			/// </summary>
			private void StartRoll(int rollanimation)
			{
				dodgerolltime = 1;
				xspeed = 9.5f;
				xmomentum = 0;
				lockedframes = 0;
				SetPlayerAnim(rollanimation, true);
				Sound.Play("swosh", 0.5f, 0.5f, true, positioncenter());
			}

			/// <summary>
			/// Tilts the drill kick sprite to its flight. The sprite is drawn for the plain drill,
			/// 13 forward and 20 down, so that flight gives no tilt.
			/// </summary>
			public void SetDrillKickAngle()
			{
				if (xspeed == 0 && yspeed == 0)
				{
					return;
				}
				angledraw = AngleTo(Vector2.Zero, new Vector2(-xspeed, yspeed)) - AngleTo(Vector2.Zero, new Vector2(-13, 20));
			}

			/// <summary>
			/// The foot of kick animation kickanimation strikes: enemies within 30 pixels of the
			/// foot, at the row's hand offset, are hit once per kickshotid and pushed away, and
			/// loose terrain there breaks. The Power Kick power-up (0) doubles the damage and the
			/// break. sound plays the swing; the drill kick plays its own.
			/// </summary>
			public void Kick(int kickanimation, bool sound)
			{
				Vector2 footpos = position + new Vector2((int)(bokianimation[kickanimation, handx] + 8) * direction, bokianimation[kickanimation, handy]);
				int damage = 12;
				int breaksize = 15;
				if (Powerup(0))
				{
					damage *= 2;
					breaksize *= 2;
				}
				Vector2 knockdir = footpos - positioncenter();
				if (knockdir != Vector2.Zero)
				{
					knockdir.Normalize();
				}
				collisioninfo.Add("kick:1");
				if (CollisionRadiusEnemy(footpos, 30, damage, kickshotid, new int[] { -2 }, Powerup(0), 3, knockdir) != DamageRet.Miss)
				{
					FreezeForFrames(3);
					Sound.Play("explode2", 0.6f, 0.5f, true, footpos);
				}
				collisioninfo.Clear();
				DestroyTerrainCircle(footpos, breaksize, 3, 1);
				if (sound)
				{
					Sound.Play("swosh", 0.6f, 0.3f, true, footpos);
				}
			}

			/// <summary>
			/// Runs every frame of the drill kick (animation 22). The feet hit enemies along the way;
			/// a hit bounces the hero back up as a stomp does. Landing ends the kick in the landing
			/// pose, and a wall or 90 frames without landing end it in a fall.
			/// </summary>
			public void DropKick()
			{
				dropkicktime++;

				int damage = 15;
				if (Powerup(0))
				{
					damage = damage * 3 / 2;
				}
				Vector2 knockdir = new Vector2(xspeed * direction, yspeed);
				if (knockdir != Vector2.Zero)
				{
					knockdir.Normalize();
				}
				collisioninfo.Add("kick:1");
				collisioninfo.Add("stomp:1");
				if (CollisionRadiusEnemy(position + handpos, 25, damage, kickshotid, new int[] { -2 }, Powerup(0), 2, knockdir) != DamageRet.Miss)
				{
					collisioninfo.Clear();
					FreezeForFrames(4);
					Sound.Play("explode2", 0.7f, 1, true, position);
					yspeed = -10;
					xspeed = 0;
					forcefulljump = true;
					doublejumped = false;
					SetPlayerAnim(2);
					lockedframes = 15;
					return;
				}
				collisioninfo.Clear();

				if (onground)
				{
					if (!Cheats.Active(Cheat.Ninja))
					{
						DustBig(position, 3, 1);
						DustBig(position, 3, -1);
					}
					ShakeScreen(5, 3);
					PlayTerrainSound(TerrainCheckSpecific(position + new Vector2(-camera, 4)));
					xspeed = 0;
					SetPlayerAnim(5, true);
				}
				else if (touchingwall || dropkicktime > 90)
				{
					SetPlayerAnim(4);
				}
			}
		}
	}
}
