/*
 * Runs one frame of a large walking enemy that can be hostile, ridden by the player, or following
 * the player or another leader as an ally. Update first applies gravity, the lift near the bottom
 * of the play area and footstep effects. It then runs the wake-up burst, and in its active branch
 * it handles jumping, hovering, walking, shooting, the claw swing with terrain-eating healing and
 * the charged super shot. After base.Update it does collision and landing, then mounting and
 * dismounting, damage flames and teleporting near a Savant leader. The mode fields (following,
 * enteringanimation, animation, shotnum, supershottimer, the timers) carry each mode from frame to
 * frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
	public partial class Main : Game
	{
		public partial class Virs : Enemy
		{
			/// <summary>
			/// Called once per frame; most branches test IsControlled() and following to choose
			/// between player control, ally behaviour and hostile behaviour.
			/// </summary>
			public override void Update()
			{
				// Starts as an all-zero rectangle and is only filled in by the step-hitbox code
				// further down, so it has no meaning outside that branch.
				var stepBox = default(Rectangle);
				processoffscreen = true;
				if (IsControlled())
				{
					Scoring.virstime.Tick();
				}
				// Cleared every frame and set again only on claw frames whose shotid is still
				// live, so it is true for at most the first active claw frame of a swing.
				clawsmashed = false;
				// True for a ridable unit that nobody is riding, that is not in the middle of
				// being entered and that has a leader. Such a unit is not lifted back up from the
				// bottom of the play area and is deleted once it falls more than 64 below
				// playheight.
				var diesOffBottom = !IsControlled() && ridable && enteringanimation <= 0f && following != null;
				var bottomLift = 0f;
				if (IsControlled())
				{
					// While ridden, the player's onground copies the mount's value from the end of
					// the previous frame.
					Main.player.onground = onground;
				}
				if (Main.screenbottomthreshold <= 0 && !onground && !diesOffBottom)
				{
					// Lift strength grows from 0 at 170 above playheight to 1 at 20 below it. For
					// example, with playheight 1000 and position.Y 905, (905 - 830) / 150 = 0.5.
					// Anything at or above playheight - 170 gives 0 or less.
					bottomLift = (position.Y - (float)(Main.playheight - 170)) / 150f;
					if (bottomLift > 1f)
					{
						bottomLift = 1f;
					}
					// Only ridden or non-ridable units are pushed up. A ridable unit nobody rides
					// gets a lift of 0.
					if (bottomLift > 0f && (IsControlled() || !ridable))
					{
						// This keeps offgroundframes cycling through 0 to 5 at the landing check
						// while the lift acts, so a landing straight out of the lift never
						// triggers the landing shake, and the counter stays under the thruster
						// limit of 10.
						if (offgroundframes >= 6)
						{
							offgroundframes = 0;
						}
						if (speed.Y > 10f)
						{
							speed.Y = 10f;
						}
						// The downward speed is capped at 10 before the push. If the unit is
						// already rising the push is applied twice. For example, at lift 1, a
						// speed of 0.5 becomes -0.5 and then -1.5, while 3 only becomes 2.
						speed.Y -= 1f * bottomLift;
						if (speed.Y < 0f)
						{
							speed.Y -= 1f * bottomLift;
						}
						if (speed.Y < -20f)
						{
							speed.Y = -20f;
						}
					}
					else
					{
						bottomLift = 0f;
					}
					// Hard floor at 200 below playheight, so the unit can sink no deeper and its
					// fall speed is dropped.
					if (position.Y > (float)(Main.playheight + 200))
					{
						position.Y = (float)(Main.playheight + 200);
						if (speed.Y > 0f)
						{
							speed.Y = 0f;
						}
					}
				}
				diesfrombottom = diesOffBottom;
				if (position.Y > (float)(Main.playheight + 64) && diesOffBottom)
				{
					delete = true;
				}
				// Non-aggressive units fall slowly: at most 2 per frame on ground and 8 in the
				// air.
				if (!aggressive && speed.Y > 2f && onground)
				{
					speed.Y = 2f;
				}
				if (!aggressive && speed.Y > 8f && !onground)
				{
					speed.Y = 8f;
				}
				if (bottomLift < 0f)
				{
					bottomLift = 0f;
				}
				// The fraction of hit points lost, remapped to a flame spawn rate per frame. At
				// 75% health or more it is 0. At 50% health 0.5 * 2 - 0.5 = 0.5, and at 0 health
				// it is 1.5, meaning three flames every two frames.
				var flameRate = 1f - (float)hitpoints / (float)hitpointmax;
				// Rebuilt every frame as three points 110 below the origin, at -30, 0 and +30
				// horizontally.
				platformCollisionPoint = new Vector2[]
				{
					new Vector2(-30f, 110f),
					new Vector2(0f, 110f),
					new Vector2(30f, 110f)
				};
				flameRate = Math.Max(flameRate * 2f - 0.5f, 0f);
				var flameScale = flameRate;
				// An unridden ridable unit always shows a fixed flame rate and size, whatever its
				// health.
				if (ridable && hasnotbeenridden)
				{
					flameRate = 0.7f;
					flameScale = 0.6f;
				}
				// Gravity of 0.5 per frame, reduced by the lift, so at full lift gravity is
				// cancelled.
				speed.Y += 0.5f * (1f - bottomLift);
				// Both values come from the walk phase in walktimer. idleFrame is the resting
				// frame for that phase and facing. stepPhase reaching ±4 marks a footfall.
				var idleFrame = (int)Math.Round((double)(Main.TriangleWaveCos(walktimer / 10f) * -1f * (float)direction + 1f));
				var stepPhase = (int)Math.Round((double)(Main.TriangleWaveCos(walktimer / 10f) * 4f));
				if (stepPhase == 4 || stepPhase == -4)
				{
					// shookscreen latches the footfall, so shake, sound and the new stomp id
					// happen once per footfall and not on every frame the phase stays at ±4.
					if (!shookscreen)
					{
						Main.ShakeScreen(5, 5f);
						if (IsControlled() && Cheats.Active(Cheat.Squeak))
						{
							// Pitch shifts slightly with the step side: -0.5 + 4/40 = -0.4 for one
							// foot and -0.6 for the other.
							Sound.Play("squeak", 0.3f, -0.5f + (float)stepPhase / 40f, true, position);
						}
						Sound.Play("crash", 0.3f, -0.5f + (float)stepPhase / 40f, true, position);
						// A fresh id per footfall for the step and falling-stomp hitboxes that
						// reuse stompid.
						stompid = Main.NewShotID();
					}
					shookscreen = true;
				}
				else
				{
					shookscreen = false;
				}
				// Horizontal speed is rebuilt from scratch each frame; only the active walking
				// branch sets it again.
				speed.X = 0f;
				if (shadowmetal && hitthisframe)
				{
					// A hit on a shadowmetal unit sets its health to one below max, which meets
					// the damaged condition below and so starts the wake-up sequence.
					hitpoints = hitpointmax - 1;
				}
				// Wake-up sequence for an unridden, damaged unit. The burst fires only when
				// disabledanimation is exactly 1, then the value drops by 0.025 per frame, so
				// after 40 frames it reaches 0 and the unit turns aggressive.
				if (hitpoints < hitpointmax && !IsControlled() && disabledanimation > 0f)
				{
					if (disabledanimation == 1f)
					{
						Sound.Play("sun", 1f, 0.8f, true, position);
						Sound.Play("sun", 1f, -1f, true, position);
						Sound.Play("gravity", 1f, -1f, true, position);
						Sound.Play("risepulse", 1f, 1f, true, position);
						Sound.Play("risepulse", 1f, 0f, true, position);
						Sound.Play("risepulse", 1f, -1f, true, position);
						// Thirty wind particles in a ring, 12 degrees apart, blue for version 0
						// and yellow for other versions.
						for (int i = 0; i < 30; i++)
						{
							var dirVector = Main.AngleToVector((float)Math.PI * 2f * (float)i / 30f);
							var particleSp = new Main.ParticleSp(Main.ParticleSpType.Wind);
							particleSp.position = position;
							particleSp.position2 = position;
							particleSp.speed = dirVector * 15f;
							particleSp.speed2 = dirVector * 8f;
							particleSp.customlasercolor = true;
							if (version == 0)
							{
								particleSp.colortarget = new Color(0f, 0f, 1f);
							}
							else
							{
								particleSp.colortarget = new Color(1f, 1f, 0f);
							}
							particleSp.wrap = false;
							particleSp.deletetime = 1;
							particleSp.deletespeed = 1f / (float)Main.rand.Next(30, 40);
							particleSp.laserwidth *= 5f;
							particleSp.isHitEffect = true;
						}
						Main.ShakeScreen(20, 5f);
						Main.FreezeForFrames(10);
					}
					disabledanimation -= 0.025f;
					// During the wake-up frames in the GuardedRuins level the music call is
					// repeated every frame.
					if (Main.IsLevel(Main.mission, "GuardedRuins"))
					{
						Sound.MusicPlay(4, 1, brickheight, true, brickheight);
					}
					if (disabledanimation <= 0f)
					{
						disabledanimation = 0f;
						aggressive = true;
					}
				}
				var thrusterPower = 0f;
				var hovering = false;
				// && binds tighter than ||, so the active branch runs for a ridden unit that has
				// finished waking, an aggressive unit that is not disabled, or any unit with a
				// leader. Otherwise the unit only settles its walk pose.
				if (IsControlled() && disabledanimation == 0f || (!disabled && aggressive) || following != null)
				{
					// Only versions above 0 hover: when airborne and the rider holds jump, or for
					// AI when falling at 0.8 or faster and no more than 300 above the nearest
					// player, unless HixantSucking() is true.
					if (version > 0 && !onground && (ControlledJump() == Main.input.hold || (!IsControlled() && speed.Y >= 0.8f && position.Y > Main.GetNearestPlayer(position).Y - 300f && !HixantSucking())))
					{
						speed.Y -= 0.3f;
						hovering = true;
						// Combined with the gravity already added this frame, descent while
						// hovering is capped at 0.9 per frame.
						if (speed.Y >= 0.9f)
						{
							speed.Y = 0.9f;
						}
						if (frame % 3 == 0)
						{
							thrusterPower = 5f;
						}
						if (frame % 6 == 0)
						{
							Sound.Play("explode", 0.5f, -0.3f + (float)Main.rand.NextDouble() * 0.4f - 0.2f, true, position);
						}
					}
					// Rising in the first 10 airborne frames gives thruster power of half the
					// upward speed, overriding the hover value; for example, speed.Y -17 gives
					// 8.5.
					if (speed.Y < 0f && offgroundframes < 10)
					{
						thrusterPower = speed.Y * -0.5f;
					}
					else if (!onground && speed.Y > 5f)
					{
						if (IsControlled() || following != null)
						{
							Main.collisioninfo.Add("virs:1");
							var stompBox = new Rectangle((int)position.X - 50, (int)position.Y + 100, 100, 30);
							var stompDamage = 40;
							var stompShotId = stompid;
							int[] damageTypes = new int[1];
							damageTypes[0] = 100;
							Main.CollisionAABBEnemy(stompBox, stompDamage, stompShotId, damageTypes, true, 1f, true, 2f, Vector2.One);
						}
						else
						{
							Main.CollisionAABBPlayer(new Rectangle((int)position.X - 50, (int)position.Y + 100, 100, 30), 25f, this);
						}
					}
					if (thrusterPower != 0f)
					{
						for (int i = 0; i < 2; i++)
						{
							Vector2 footOffset;
							if (i == 0)
							{
								// Foot rectangles are relative to position; the particle spawns at
								// a foot's bottom centre, raised by 10.
								footOffset = new Vector2((float)terraincollisionleftfoot.Center.X, (float)terraincollisionleftfoot.Bottom);
							}
							else
							{
								footOffset = new Vector2((float)terraincollisionrightfoot.Center.X, (float)terraincollisionrightfoot.Bottom);
							}
							footOffset.Y -= 10f;
							Main.ParticleSp thrusterParticle;
							// Water particles appear only for version 0, underwater, when the
							// water is not lava; otherwise the particles are fire.
							if (Main.IsUnderWater(position + footOffset) && version == 0 && !Main.waterIsLava)
							{
								thrusterParticle = new Main.ParticleSp(Main.ParticleSpType.Water);
							}
							else
							{
								thrusterParticle = new Main.ParticleSp(Main.ParticleSpType.Fire);
							}
							thrusterParticle.position = position + footOffset;
							thrusterParticle.speed = (new Vector2(0f, (float)Main.rand.NextDouble() + 0.5f) + Main.AngleToVector(Main.RandAngle()) / 8f) * thrusterPower;
							thrusterParticle.scale = new Vector2(2f);
							thrusterParticle.angle = Main.RandAngle();
							var lifetime = Main.rand.Next(20, 30);
							// The scale shrinks from 2 to 1 over the particle's lifetime.
							thrusterParticle.scaleadd = -thrusterParticle.scale / 2f / (float)lifetime;
							thrusterParticle.deletetime = lifetime;
							thrusterParticle.layer = 0;
							if (version > 0)
							{
								thrusterParticle.graphics.Y += 40;
								thrusterParticle.color = new Color(0.5f, 0.5f, 1f);
							}
						}
						if (frame % 6 == 0)
						{
							// Volume follows upward speed: speed.Y -7.5 gives 0.5, and -15 or
							// faster gives the cap of 1.
							var thrusterVolume = -speed.Y / 15f;
							if (thrusterVolume > 1f)
							{
								thrusterVolume = 1f;
							}
							Sound.Play("explode", 0.9f * thrusterVolume, -0.3f + (float)Main.rand.NextDouble() * 0.2f - 0.5f * thrusterVolume, true, position);
						}
					}
					if (IsControlled())
					{
						// The wall timer that makes the AI jump never builds up while ridden.
						aihittingwalltime = 0;
					}
					// Jump charge runs on the ground outside the database while a charge is under
					// way, or when jump is held or the AI has been against a wall for more than 25
					// frames. It needs the animation outside the claw and turn range and no super
					// charge in progress.
					if ((jumptimer > 0f || ((ControlledJump() == Main.input.hold || aihittingwalltime > 25) && animation < 5f && supershottimer <= 0f)) && onground && !Main.inDatabase)
					{
						animation -= 0.5f;
						if (animation < idleFrame)
						{
							animation = (float)idleFrame;
						}
						shotanimationtimer = 0f;
						StabilizeWalk(stepPhase);
						speed.X = 0f;
						// Charge grows 0.025 per frame and caps at 1 after 40 frames.
						jumptimer += 0.025f;
						if (jumptimer > 1f)
						{
							jumptimer = 1f;
						}
						// The player jumps on release; the AI jumps once the charge passes 0.8,
						// about 33 frames. Launch speed is -4 - 13 * charge, so a full charge
						// gives -17.
						if ((ControlledJump() == 0 && IsControlled()) || (jumptimer > 0.8f && !IsControlled()))
						{
							Sound.Play("explode", jumptimer, 0.5f, true, position);
							Sound.Play("explode", jumptimer, 1f, true, position);
							speed.Y = -4f - jumptimer * 13f;
							jumptimer = 0f;
							aihittingwalltime = 0;
						}
					}
					else
					{
						// Walking, shooting, claw and charge logic. It starts by choosing an X
						// target around the player and a distance the AI tries to keep.
						var turning = false;
						var walkSign = 1;
						var targetX = (float)Main.player.position.X;
						var keepDistance = 80f;
						var playerRiding = false;
						var playerAbove = false;
						if (Main.player.enemycontrolling != null)
						{
							// When the player rides a Virs or Dengrahx, hostiles stay 250 away.
							if (Main.player.enemycontrolling is Main.Virs || Main.player.enemycontrolling is Main.Dengrahx)
							{
								keepDistance = 250f;
								playerRiding = true;
							}
						}
						// Player more than 120 above (and not riding): head for a point 120 ahead
						// of the player in this unit's walk direction, keeping only 40 away.
						if (position.Y < Main.player.positioncenter().Y - 120f && !playerRiding)
						{
							keepDistance = 40f;
							targetX = (float)Main.player.position.X + (float)walkdirection * 120f;
							playerAbove = true;
						}
						else if (position.Y > Main.player.positioncenter().Y + 220f)
						{
							// Player more than 220 above this unit: aisundelay is raised to at
							// least 4, bringing the charge attack closer, and the target is moved
							// ahead of the player.
							if (aisundelay < 4)
							{
								aisundelay = 4;
							}
							keepDistance = 40f;
							targetX = (float)Main.player.position.X + (float)walkdirection * (float)brickheight;
						}
						else if (Math.Sign(targetX - position.X) == walkdirection)
						{
							// Already walking toward the target: the kept distance shrinks from 80
							// to 40.
							keepDistance -= 40f;
						}
						var moveDir = Math.Sign(targetX - position.X);
						// Formation for allies: count every Virs with the same leader and find
						// this unit's index among them. Both are limited to four slots, and the
						// slot is placed ahead of the leader in its facing direction.
						if (following != null)
						{
							processoffscreen = true;
							var followerCount = 0;
							var followerIndex = 0;
							for (int i = 0; i < Enumerable.Count<Enemy>(Main.enemies); i++)
							{
								if (Main.enemies[i] is Main.Virs && ((Main.enemies[i] as Main.Virs).following == following))
								{
									if (Main.enemies[i] == this)
									{
										followerIndex = followerCount;
									}
									followerCount++;
								}
							}
							followerIndex %= 4;
							if (followerCount > 4)
							{
								followerCount = 4;
							}
							followerCount--;
							// With three followers the count becomes 2 and indices 0, 1 and 2 get
							// offsets of 50, 100 and 150 ahead of the leader. Within 30 of the
							// slot the unit stops.
							var followSpot = following.positioncenter() + new Vector2((float)following.direction * (100f + ((float)followerIndex - (float)followerCount / 2f) * 50f), 0f);
							if (Math.Abs(followSpot.X - position.X) < 30f)
							{
								moveDir = 0;
							}
							else
							{
								moveDir = Math.Sign(followSpot.X - position.X);
								if (moveDir != direction)
								{
									turning = true;
									shotanimationtimer -= 0.1f;
								}
							}
							// If the slot is more than 300 above, a tiny jumptimer is set so the
							// jump-charge branch takes over on the next frame.
							if (followSpot.Y < position.Y - 300f && supershottimer == 0f && jumptimer == 0f && onground)
							{
								jumptimer = 0.01f;
							}
						}
						else if (!IsControlled() && following == null && Math.Abs(position.X - targetX) < keepDistance && !playerAbove && following == null)
						{
							moveDir = -moveDir;
							walkSign = -1;
						}
						else if (IsControlled() || (frame % (int)HPLerp(40f, 20f) > 10 && onground && following == null))
						{
							moveDir = 0;
						}
						else if (!IsControlled() && moveDir * walkSign != direction && animation < 9f)
						{
							turning = true;
						}
						// Database mode wanders at random. There is a 1 in 200 chance per frame of
						// pausing for 30 to 179 frames, a random direction after a pause, and
						// otherwise a 1 in 200 chance or a wall hit to reverse.
						if (Main.inDatabase)
						{
							if (aistoptimer > 0)
							{
								aistoptimer--;
								if (aistoptimer == 0)
								{
									moveDir = Main.rand.Next(0, 2) * 2 - 1;
								}
							}
							else if (Main.rand.Next(0, 200) == 0)
							{
								aistoptimer = Main.rand.Next(30, 180);
							}
							else
							{
								moveDir = walkdirection;
								if (Main.rand.Next(0, 200) == 0 || aihittingwalltime > 0)
								{
									moveDir = -moveDir;
								}
							}
						}
						// Walking sets ±1.5 horizontal speed. On the ground it also advances
						// walktimer, which drives the step phase; in the air the speed becomes
						// 2.625 instead.
						var stepDir = 0;
						if (ControlledLeft() == Main.input.hold || moveDir == -1)
						{
							walkdirection = -1;
							speed.X = -1.5f;
							if (onground)
							{
								walktimer -= 1f;
								stepDir = -1;
							}
							else
							{
								speed.X *= 1.75f;
							}
						}
						else if (ControlledRight() == Main.input.hold || moveDir == 1)
						{
							walkdirection = 1;
							speed.X = 1.5f;
							if (onground)
							{
								walktimer += 1f;
								stepDir = 1;
							}
							else
							{
								speed.X *= 1.75f;
							}
						}
						else
						{
							StabilizeWalk(stepPhase);
						}
						// Version 2 walks 1.5 times faster. After that, an airborne hostile
						// without a leader, or else a hovering unit, has its speed halved; the
						// else-if means never both.
						if (version == 2)
						{
							speed.X *= 1.5f;
						}
						if (!IsControlled() && !onground && following == null)
						{
							speed.X *= 0.5f;
						}
						else if (hovering)
						{
							speed.X *= 0.5f;
						}
						// Allies walking on the ground deal 10 damage with a thin step box: 4 wide
						// and half a foot tall, at the left foot on even frames and the right on
						// odd frames. It is pushed 20 in the walk direction, then moved from
						// foot-relative to world coordinates.
						if (stepDir != 0 && (IsControlled() || following != null))
						{
							if (frame % 2 == 0)
							{
								stepBox.X = terraincollisionleftfoot.Center.X;
								stepBox.Y = terraincollisionleftfoot.Center.Y;
							}
							else
							{
								stepBox.X = terraincollisionrightfoot.Center.X;
								stepBox.Y = terraincollisionrightfoot.Center.Y;
							}
							stepBox.X -= 2;
							stepBox.X += stepDir * 20;
							stepBox.Width = 4;
							stepBox.Height = terraincollisionleftfoot.Height / 2;
							stepBox.X += (int)position.X;
							stepBox.Y += (int)position.Y;
							Main.collisioninfo.Add("virs:1");
							var stepHitbox = stepBox;
							var stepDamage = 10;
							var stepShotId = stompid;
							int[] damageTypes = new int[1];
							damageTypes[0] = 100;
							Main.CollisionAABBEnemy(stepHitbox, stepDamage, stepShotId, damageTypes, true, 1f, true, 1f, new Vector2((float)stepDir, 0f));
						}
						// Claw box is 110 by 180 from (x+20, y-120). Versions above 0 inflate it
						// to 120 by 240 and shift it 10 toward the facing. Facing right, the front
						// box spans x+20 to x+130 and the back box x-130 to x-20; facing left the
						// two swap.
						var clawBox = new Rectangle((int)position.X + 20, (int)position.Y - 120, 110, 180);
						if (version > 0)
						{
							clawBox.Inflate(5, 30);
							clawBox.X += direction * 10;
						}
						var backClawBox = clawBox;
						if (direction < 0)
						{
							clawBox.X -= 150;
						}
						else
						{
							backClawBox.X -= 150;
						}
						// aishotdelay counts frames since the last shot. A ridden unit caps it at
						// 10, so a held-back press fires as soon as 10 frames have passed.
						aishotdelay++;
						var playerShotDelay = 10;
						if (IsControlled())
						{
							if (aishotdelay > playerShotDelay)
							{
								aishotdelay = playerShotDelay;
							}
							aisundelay = 0;
						}
						var followerFactor = 1f;
						if (following != null)
						{
							followerFactor = 0.5f;
						}
						// AI shot gap by volley position: the first shot waits longest and the
						// fifth (spread) shot waits a middle amount. Allies halve the base, and
						// versions above 0 take 70% of the result.
						var shotDelay = (float)(int)HPLerp(40f * followerFactor, 10f);
						if (shotnum == 0)
						{
							shotDelay = (float)(int)HPLerp(120f * followerFactor, 40f);
						}
						if (shotnum == 4)
						{
							shotDelay = (float)(int)HPLerp(70f * followerFactor, 20f);
						}
						if (version > 0)
						{
							shotDelay = 0.7f * shotDelay;
						}
						// A stopped endless timer keeps hostile shot timers at zero.
						if (Main.endlesstimer != null && Main.endlesstimer.stop && !IsControlled())
						{
							aishotdelay = 0;
						}
						// The first shot of a volley waits 600 extra frames while the unit faces
						// away from the player, or from its leader's facing for an ally.
						if (following == null)
						{
							if (shotnum == 0 && Math.Sign(Main.player.position.X - position.X) != direction)
							{
								shotDelay += 600f;
							}
						}
						else if (shotnum == 0 && following.direction != direction)
						{
							shotDelay += 600f;
						}
						// A press is latched until a shot actually fires, so it is not lost while
						// the 10-frame delay runs.
						if (ControlledShotAny() == Main.input.push)
						{
							playershotpressed = true;
						}
						// Fires only outside claw and turn animation (animation at most 4) and
						// when HixantSucking() is false; each shot also counts toward aisundelay
						// for the charge attack.
						if ((playershotpressed && aishotdelay >= playerShotDelay || (aishotdelay > shotDelay && !turning && supershottimer == 0f)) && animation <= 4f && !HixantSucking())
						{
							playershotpressed = false;
							if (IsControlled())
							{
								Main.firedshot = true;
							}
							aishotdelay = 0;
							aisundelay++;
							var shotOffset = Vector2.Zero;
							// Facing left moves the muzzle 70 back and 10 down; facing right fires
							// from the origin.
							if (direction < 0)
							{
								shotOffset = new Vector2(-70f, 10f);
							}
							supershottimer = 0f;
							shotanimationtimer = 1f;
							shotnum++;
							// Every fifth shot is a four-shot spread at -1.5, -0.5, 0.5 and 1.5
							// times 0.4 rad (±0.2 and ±0.6 rad), after which shotnum returns to 0.
							if (shotnum == 5)
							{
								for (var spread = -1.5f; spread <= 1.5f; spread += 1f)
								{
									var shotPos = position + shotOffset;
									shotPos.Y -= 35f;
									var shotAngle = Main.AngleTo(Vector2.Zero, new Vector2((float)direction, 0f)) + spread * 0.4f;
									var homing = 0.1f;
									if (following != null)
									{
										homing *= 2f;
									}
									// Allies aim with PlayerShot.HomingAngle. Hostiles turn toward
									// the player nearest a point 300 along the shot, limited to
									// ±homing radians (0.1 for the spread and 0.2 for single
									// shots).
									if (IsControlled() || following != null)
									{
										shotAngle += Main.PlayerShot.HomingAngle(shotPos, shotAngle, homing, 150f, shotid);
									}
									else
									{
										var nearestPlayer = Main.GetNearestPlayer(shotPos + Main.AngleToVector(shotAngle) * 300f);
										var angleToPlayer = Main.AngleTo(shotPos, nearestPlayer);
										shotAngle += MathHelper.Clamp(MathHelper.WrapAngle(angleToPlayer - shotAngle), -homing, homing);
									}
									var shotSpeed = Main.AngleToVector(shotAngle) * 12f;
									shotSpeed = Main.RotateVectorAroundPoint(shotSpeed, Vector2.Zero, Main.RandUnit() / 20f);
									// In randomized mode hostiles fire PandemoniumShot; version /
									// 2 is integer division, so versions 0 and 1 give 0 and
									// version 2 gives 1.
									if (Main.Enemy.Randomized && following == null)
									{
										PandemoniumShot(0, (float)(version / 2), shotPos, Main.AngleTo(Vector2.Zero, shotSpeed), true);
									}
									else if (version == 0)
									{
										var virsShot = new Main.VirsShot(shotPos, shotSpeed, Color.Red, 15, 15, this);
										virsShot.outsideland = true;
										if (IsControlled() || following != null)
										{
											virsShot.isPlayerControlled = true;
										}
									}
									else
									{
										var pirhibytShot = new Main.PirhibytShot(1, shotPos, Main.AngleTo(Vector2.Zero, shotSpeed), this);
										pirhibytShot.reflectdamage = 14;
										pirhibytShot.damage = 15;
										if (IsControlled() || following != null)
										{
											pirhibytShot.isPlayerControlled = true;
										}
									}
								}
								shotnum = 0;
								if (!Main.Enemy.Randomized)
								{
									Sound.Play("shot3", 1f, 1f, true, position);
									Sound.Play("lasernew2", 1f, Main.RandUnit() * 0.1f, true, position);
								}
							}
							else
							{
								var shotPos = position + shotOffset;
								shotPos.Y -= 50f;
								// Single shots start lower as the volley goes on: shotnum 1 is
								// 42.5 above the origin and shotnum 4 is 20 above.
								shotPos.Y += (float)shotnum * 7.5f;
								var shotSpeed = Vector2.Zero;
								var shotAngle = Main.AngleTo(Vector2.Zero, new Vector2((float)direction, 0f));
								var homing = 0.2f;
								if (following != null)
								{
									homing *= 2f;
								}
								if (IsControlled() || following != null)
								{
									shotAngle += Main.PlayerShot.HomingAngle(shotPos, shotAngle, homing, 150f, shotid);
								}
								else
								{
									var nearestPlayer = Main.GetNearestPlayer(shotPos + new Vector2((float)(direction * 300), 0f));
									var angleToPlayer = Main.AngleTo(shotPos, nearestPlayer);
									shotAngle += MathHelper.Clamp(MathHelper.WrapAngle(angleToPlayer - shotAngle), -homing, homing);
								}
								shotSpeed = Main.AngleToVector(shotAngle) * 12f;
								shotSpeed = Main.RotateVectorAroundPoint(shotSpeed, Vector2.Zero, Main.RandUnit() / 20f);
								if (Main.Enemy.Randomized)
								{
									PandemoniumShot(0, (float)(version / 2), shotPos, Main.AngleTo(Vector2.Zero, shotSpeed), true);
								}
								else if (version == 0)
								{
									var virsShot = new Main.VirsShot(shotPos, shotSpeed, Color.Orange, 15, 4, this);
									if (IsControlled() || following != null)
									{
										virsShot.isPlayerControlled = true;
									}
								}
								else
								{
									var pirhibytShot = new Main.PirhibytShot(1, shotPos, Main.AngleTo(Vector2.Zero, shotSpeed), this);
									pirhibytShot.reflectdamage = 14;
									if (IsControlled() || following != null)
									{
										pirhibytShot.isPlayerControlled = true;
									}
								}
							}
							if (!Main.Enemy.Randomized)
							{
								Sound.Play("lasernew2", 1f, Main.RandUnit() * 0.1f + 0.25f, true, position);
							}
						}
						// With the shot pose active the animation climbs to 4. Otherwise, outside
						// the claw range it eases back 0.5 per frame to idleFrame.
						if (shotanimationtimer <= 0f)
						{
							if (animation < 5f)
							{
								animation -= 0.5f;
								if (animation < idleFrame)
								{
									animation = idleFrame;
								}
							}
						}
						else
						{
							animation += 1f;
							if (animation > 4f)
							{
								animation = 4f;
							}
						}
						// Turn: start at 9, climb by a third per frame, and on passing 11 (after
						// seven frames) jump to 11.6 and flip direction. Once the facing matches,
						// fall by a third per frame until below 9, then snap to idleFrame.
						if (walkdirection != direction && animation < 4f && supershottimer <= 0f)
						{
							animation = 9f;
						}
						else if (animation >= 9f)
						{
							if (walkdirection != direction)
							{
								animation += 0.33333334f;
								if (animation > 11f)
								{
									animation = 11.6f;
									direction = walkdirection;
								}
							}
							else
							{
								animation -= 0.33333334f;
								if (animation < 9f)
								{
									animation = idleFrame;
								}
							}
						}
						else if (animation >= 5f)
						{
							if ((int)animation == 5)
							{
								animation += 0.2f;
							}
							else if ((int)animation == 6)
							{
								var destroyed = 0;
								animation += 0.33333334f;
								// shotid is set at swing start and cleared below, so the damage
								// part runs once per swing while terrain chunks are eaten on every
								// frame-6 step.
								if (shotid != -1)
								{
									clawsmashed = true;
									destroyed += Main.DestroyTerrainBox(new Vector2((float)(direction * -30), 0f), clawBox);
									if (IsControlled() || following != null)
									{
										var deleteBox = clawBox;
										deleteBox.Inflate(-8, -8);
										// Allies also delete shots inside the claw box, shrunk by
										// 8 on each side.
										Main.DeleteShotsInRectangle(deleteBox, false, true, version > 0, false, false);
									}
									var clawDamage = 30;
									if (version > 0)
									{
										// Versions above 0 draw a column of 15 fire rows by 3
										// sides. Strength 1 - |8-row|/8 is 1 at row 8 and 0.125 at
										// rows 1 and 15; rows are 20 apart around the box centre.
										for (int row = 1; row < 16; row++)
										{
											for (int side = -1; side <= 1; side++)
											{
												var clawParticle = new Main.ParticleSp(Main.ParticleSpType.Fire);
												var strength = 1f - (float)Math.Abs(8 - row) / 8f;
												clawParticle.position = new Vector2((float)clawBox.Center.X, (float)(clawBox.Center.Y + (row - 8) * 20));
												clawParticle.speed = new Vector2(strength * (float)direction * 6f * (float)side + Main.RandUnit() * 2f, Main.RandUnit() * 0f);
												clawParticle.angle = (float)Main.rand.Next(0, 2) * (float)Math.PI;
												clawParticle.scale = new Vector2(1.5f, 4f) * strength;
												clawParticle.scaleadd = new Vector2(-0.05f - strength * 0.05f, 0f) * strength;
												clawParticle.deletetime = Main.rand.Next(0, 30);
												clawParticle.color.G = (byte)Main.rand.Next(0, 255);
												clawParticle.color.R = (byte)Main.rand.Next(0, 255);
												clawParticle.graphics.Y += 40;
												clawParticle.layer = 1 - (direction + 1) / 2;
											}
										}
										clawDamage = 35;
									}
									Sound.Play("shing", 0.7f, 0.5f, true, position);
									// A claw hit on the player (a result of 2) turns the player to
									// face this unit and adds shake, a freeze and a big explosion.
									if (!IsControlled() && following == null && Main.CollisionAABBPlayer(clawBox, (float)clawDamage, this) == 2)
									{
										Main.player.direction = -direction;
										Sound.Play("shing", 0.7f, -0.5f, true, position);
										Main.ShakeScreen(50, 30f);
										Sound.Play("explode2", 0.7f, -1f, true, position);
										Sound.Play("explode2", 0.7f, 1f, true, position);
										if (version == 0)
										{
											Main.BigExplosion(new Vector2((float)clawBox.Center.X, (float)clawBox.Center.Y), 3, 0.5f, 0.3f, Color.Orange);
										}
										else
										{
											Main.BigExplosion(new Vector2((float)clawBox.Center.X, (float)clawBox.Center.Y), 3, 0.5f, 0.3f, Color.Gray);
										}
										Main.FreezeForFrames(5);
									}
									if (IsControlled() || following != null)
									{
										Main.collisioninfo.Add("virs:1");
										var clawHitbox = clawBox;
										// Ally claw damage is 30 * 1.3 = 39, or 35 * 1.3 = 45
										// after the int cast for versions above 0, with damage
										// type 101 and a downward push.
										var clawHitDamage = (int)((float)clawDamage * 1.3f);
										var clawShotId = shotid;
										int[] damageTypes = new int[1];
										damageTypes[0] = 101;
										var damageRet = Main.CollisionAABBEnemy(clawHitbox, clawHitDamage, clawShotId, damageTypes, true, 1f, true, 7f, new Vector2(0f, 1f), this);
										if (damageRet != Main.DamageRet.Miss)
										{
											Sound.Play("shing", 0.7f, -0.5f, true, position);
											Sound.Play("explode2", 0.7f, 1f, true, position);
											Sound.Play("explode2", 0.7f, -1f, true, position);
											if (damageRet == Main.DamageRet.HitFull)
											{
												if (version == 0)
												{
													Main.BigExplosion(new Vector2((float)clawBox.Center.X, (float)clawBox.Center.Y), 3, 0.5f, 0.3f, Color.Orange);
												}
												else
												{
													Main.BigExplosion(new Vector2((float)clawBox.Center.X, (float)clawBox.Center.Y), 10, 0.5f, 0.3f, Color.White);
													Sound.Play("shing", 0.8f, -1f, true, position);
													new Main.Particle(new Vector2((float)(Main.screenwidth / 2), (float)(Main.screenheight / 2 + Main.cameray)), Vector2.Zero, 5, 50f, 50f, new Color(0, 0, 0, 100), Color.TransparentBlack, 0f, 10, 4);
													new Main.Particle(new Vector2((float)(Main.screenwidth / 2), (float)(Main.screenheight / 2 + Main.cameray)), Vector2.Zero, 5, 50f, 50f, new Color(50, 0, 130, 100), Color.TransparentBlack, 0f, 10, 3);
												}
												Main.FreezeForFrames(5);
												Main.ShakeScreen(50, 30f);
											}
										}
									}
									shotid = -1;
								}
								var healPoints = new List<Vector2>();
								for (int chunk = 0; chunk < 9; chunk++)
								{
									// Nine chunk centres run down the claw box with the fractional
									// animation progress, each moved up to 50 in a random
									// direction and sized 5 to 24.
									var chunkPos = new Vector2((float)(clawBox.Center.X + direction), (float)clawBox.Top + (float)(clawBox.Height + 20) * (animation - (float)((int)animation) - (float)chunk / 9f / 3f));
									var chunkSize = Main.rand.Next(5, 25);
									chunkPos += Main.AngleToVector(Main.RandAngle()) * Main.RandUnit() * 50f;
									var chunkDestroyed = Main.DestroyTerrainBox(chunkPos, -chunkSize, -chunkSize, chunkSize, chunkSize);
									if (chunkDestroyed > 0)
									{
										var debrisColor = Color.Lerp(Main.bg.circuitcolor, Main.bg.circuitcolor2, (float)Main.rand.NextDouble());
										new Main.Particle(chunkPos, Main.AngleToVector(Main.RandAngle()) * Main.RandUnit() * 2f, 2, 3f, 0f, Color.White, debrisColor, 0f, Main.rand.Next(5, 15));
										for (int k = 0; k < chunkDestroyed; k++)
										{
											// Each unit of destroyed terrain adds one random point
											// near the chunk; these points are where heal effects
											// start.
											healPoints.Add(chunkPos + new Vector2((float)Main.rand.Next(-chunkSize, chunkSize), (float)Main.rand.Next(-chunkSize, chunkSize)));
										}
										destroyed += chunkDestroyed;
									}
								}
								// Healing gets harder the more has been healed: 1400 destroyed
								// with nothing healed yet gives 1400 / 700 = 2, but after 100
								// healed the divisor is 1400 and it gives 1.
								var healAmount = (int)(destroyed / (700 + amounthealed * 7) + 0.5f);
								if (healAmount > 0)
								{
									if (Enumerable.Count<Vector2>(healPoints) > 1 && hitpoints < hitpointmax)
									{
										for (int h = 0; h < healAmount * 2; h++)
										{
											new Main.VirsHealEffect(healPoints[Main.rand.Next(0, Enumerable.Count<Vector2>(healPoints))], position + new Vector2((float)Main.rand.Next(-40, 40), (float)Main.rand.Next(-100, 30)), Main.rand.Next(40, brickheight), this);
										}
									}
									if (!IsControlled() && following == null)
									{
										// Hostiles without a leader heal four times as much.
										// amounthealed grows only by the real gain after clamping
										// to hitpointmax.
										healAmount *= 4;
									}
									var previousHitpoints = hitpoints;
									if (IsControlled() && hitpoints < hitpointmax)
									{
										Main.weaponbar.RefillSound();
									}
									hitpoints += healAmount;
									if (hitpoints > hitpointmax)
									{
										hitpoints = hitpointmax;
									}
									amounthealed += hitpoints - previousHitpoints;
									Sound.Play("shing", 0.4f, -0.5f, true, position);
									Main.ShakeScreen(30, 15f);
								}
							}
							else
							{
								animation += 0.2f;
							}
							if (animation >= 9f)
							{
								animation = 0f;
							}
						}
						// A claw swing starts on a kick press, the leader's melee press, the
						// clawsmash flag, or for a hostile when the player is in the front claw
						// box (a zero-damage test) or by a 1 in 150 chance in the database. It
						// never starts mid-swing.
						if ((ControlledKick() == Main.input.push || (following != null && following.input.Melee() == Main.input.push) || clawsmash || (!IsControlled() && following == null && ((Main.CollisionAABBPlayer(clawBox, 0f, this) == 2 && supershottimer <= 0f) || (Main.inDatabase && Main.rand.Next(0, 150) == 0 && supershottimer <= 0f)))) && (animation < 5f || animation >= 9f))
						{
							if (IsControlled())
							{
								direction = walkdirection;
								Main.firedshot = true;
							}
							supershottimer = 0f;
							shotanimationtimer = 0f;
							animation = 5f;
							shotid = Main.NewShotID();
						}
						clawsmash = false;
						// A hostile with the player in the back box turns around and swings.
						if (!IsControlled() && following == null && Main.CollisionAABBPlayer(backClawBox, 0f, this) == 2 && (animation < 5f || animation >= 9f) && supershottimer <= 0f)
						{
							direction = -direction;
							supershottimer = 0f;
							shotanimationtimer = 0f;
							animation = 5f;
							shotid = Main.NewShotID();
						}
						// Releasing the charge button between 0.25 and about 0.87 of the charge
						// cancels it.
						if (ControlledShot4() == 0 && supershottimer * 1.15f < 1f && supershottimer > 0.25f && IsControlled())
						{
							supershottimer = 0f;
						}
						if (Main.endlesstimer != null && Main.endlesstimer.stop)
						{
							aisundelay = 0;
						}
						// Charging starts on a press, or for the AI once a volley is finished and
						// enough shots have been counted in aisundelay, and then continues while
						// supershottimer is above 0. It gains 0.005 per frame, so a full charge
						// takes 200 frames.
						if (((ControlledShot4() == Main.input.push || (aisundelay > HPLerp(8f, 4f) && shotnum == 0)) && animation <= 4f || supershottimer > 0f) && !HixantSucking())
						{
							aisundelay = 0;
							if (frame % 15 == 0)
							{
								// Charge sounds are kept so they can be stopped if the charge ends
								// without firing.
								chargeupsounds.Add(Sound.Play("sun", 0.3f, Main.RandUnit() * 0.2f, true, position));
							}
							if (frame % 5 == 0)
							{
								if (version == 0)
								{
									Sound.Play("swosh", 1f, supershottimer * 2f - 1f, true, position);
								}
								else
								{
									Sound.Play("swosh", 1f, supershottimer * 1f - 1f, true, position);
									Sound.Play("swosh", 1f, supershottimer * 1f, true, position);
								}
							}
							supershottimer += 0.005f;
							var chargePos = position;
							chargePos.Y -= 60f;
							chargePos.X += (float)(direction * brickheight);
							if (frame % 2 == 0)
							{
								if (version == 0)
								{
									var ringColor = Color.Yellow;
									// The version 0 ring adds a particle per 0.125 of progress, up
									// to nine. Its radius stays full until progress passes 1/1.15,
									// then shrinks: at a charge of 1 it is 1 - 0.15 * 4 = 0.4.
									var ringRadius = 1f - MathHelper.Clamp(supershottimer * 1.15f - 1f, 0f, 1f) * 4f;
									for (var ringStep = 0f; ringStep <= supershottimer * 1.15f && ringStep <= 1f; ringStep += 0.125f)
									{
										var ringAngle = (ringStep * (float)direction - 0.25f - supershottimer * 1.15f * (float)direction) * (float)Math.PI * 2f;
										ringAngle += (1f - ringRadius) * (1f - ringRadius) * 5f * (float)direction;
										new Main.Particle(chargePos + Main.AngleToVector(ringAngle) * ringRadius * 70f, new Vector2(0f, -2f) + Main.AngleToVector(Main.RandAngle()) * new Vector2(0.2f, 1f), 2, 0.8f, 0f, Color.White, ringColor, 0f, 10);
									}
								}
								else
								{
									// Other versions spin a white and a black particle pair half a
									// turn apart on a radius of 120 * (1 - charge), which closes
									// in as the charge grows.
									var spinAngle = supershottimer * 20f;
									for (var side = 0; side < 2; side++)
									{
										var spinScale = Math.Min(supershottimer * 10f, 1f);
										spinScale *= 0.5f + supershottimer * 0.7f;
										spinScale /= 2f;
										var spinColor = new Color((float)side, (float)side, (float)side);
										new Main.Particle(chargePos + Main.AngleToVector(spinAngle - (float)side * 3.14159274f) * (1f - supershottimer) * 120f, new Vector2(0f, (float)(side * 2 - 1)) * supershottimer, 13, spinScale, 0f, spinColor, new Color(spinColor, 0), 0f, 20, Vector2.One, Vector2.One, spinAngle, 4);
										spinColor = new Color(1f - (float)side, (float)(1 - side), (float)(1 - side));
										new Main.Particle(chargePos + Main.AngleToVector(spinAngle - (float)side * 3.14159274f) * (1f - supershottimer) * 120f, new Vector2(0f, (float)(side * 2 - 1)) * supershottimer, 13, spinScale * 0.8f, 0f, spinColor, new Color(spinColor, 0), 0f, 20, Vector2.One, Vector2.One, spinAngle, 4);
									}
								}
							}
							for (var glowLayer = 0f; glowLayer < 3f; glowLayer += 1f)
							{
								// Three glow layers sized (1 - charge) * (layer + 1) show only
								// below 1; at a charge of 0.5 only the first (size 0.5) appears.
								var glowSize = (1f - supershottimer) * (glowLayer + 1f);
								if (glowSize < 1f)
								{
									var glowColor = new Color(1f, 1f, 0f, (1f - glowSize) / 2f);
									if (version > 0)
									{
										glowColor = new Color(1f, 0f, 0f, (1f - glowSize) / 2f);
									}
									else if (IsControlled() || following != null)
									{
										glowColor = new Color(0.7f, 0.7f, 1f, (1f - glowSize) / 2f);
									}
									var glowScale = glowSize;
									if (version > 0)
									{
										glowScale *= 2f;
									}
									new Main.Particle(chargePos, Vector2.Zero, 13, glowScale * 4f, glowScale * 4f, glowColor, glowColor, 0f, 2);
								}
							}
						}
						// At full charge one super shot fires for version 0, or two with opposite
						// spin at 1.5 times speed for other versions. The charge sounds list is
						// emptied here without stopping the sounds.
						if (supershottimer >= 1f)
						{
							supershottimer = 0f;
							var superPos = position;
							superPos.Y -= 60f;
							superPos.X += (float)(direction * 40);
							var superSpeed = Vector2.Zero;
							superSpeed.X = (float)(direction * 2);
							superSpeed = Main.RotateVectorAroundPoint(superSpeed, Vector2.Zero, Main.RandUnit() / 20f);
							for (int burst = 0; burst < 10; burst++)
							{
								Color burstColor;
								if (version == 0)
								{
									burstColor = new Color(1f, 1f, (float)Main.rand.NextDouble());
								}
								else
								{
									var tint = (float)Main.rand.NextDouble();
									burstColor = new Color(tint, tint, 1f - tint);
								}
								new Main.Particle(superPos, Vector2.Zero, 3, 0f, (float)Main.rand.NextDouble() * 15f, burstColor, new Color(burstColor, 0), Main.RandUnit() * 2f, Main.rand.Next(30, 90), 0);
								if (version > 0)
								{
									new Main.Particle(superPos, Vector2.Zero, 6, 0f, (float)Main.rand.NextDouble() * 15f, burstColor, new Color(burstColor, 0), Main.RandUnit() * 2f, Main.rand.Next(30, 90), 0);
								}
							}
							Main.ShakeScreen(20, 5f);
							if (version == 0)
							{
								var virsSuperShot = new Main.VirsSuperShot(superPos, superSpeed, this, 0);
								if (IsControlled() || following != null)
								{
									virsSuperShot.isPlayerControlled = true;
								}
							}
							else
							{
								var spinSide = Main.rand.Next(0, 2) * 2 - 1;
								for (int side = 1; side >= -1; side -= 2)
								{
									var virsSuperShot = new Main.VirsSuperShot(superPos, superSpeed * 1.5f, this, side * spinSide);
									if (IsControlled() || following != null)
									{
										virsSuperShot.isPlayerControlled = true;
									}
								}
							}
							chargeupsounds.Clear();
							Sound.Play("harshlaser", 1f, -1f, true, position);
							Sound.Play("harshlaser", 1f, 0f, true, position);
							Sound.Play("harshlaser", 1f, 1f, true, position);
							if (version > 0)
							{
								Sound.Play("lightning", 1f, -1f, true, position);
								Sound.Play("crash", 1f, -1f, true, position);
							}
							aishotdelay = 0;
							if (IsControlled())
							{
								Main.firedshot = true;
							}
						}
						else if (supershottimer <= 0f)
						{
							using (var enumerator = chargeupsounds.GetEnumerator())
							{
								while (enumerator.MoveNext())
								{
									var soundEffectInstance = enumerator.Current;
									soundEffectInstance.Stop();
								}
							}
							chargeupsounds.Clear();
						}
						// Hostiles hold the shot pose 110 frames (1/110 per frame); ridden or
						// turning units hold it 40.
						if (!IsControlled() && !turning)
						{
							shotanimationtimer -= 0.009090909f;
						}
						else
						{
							shotanimationtimer -= 0.025f;
						}
						if (shotanimationtimer <= 0f && animation < 5f)
						{
							animation -= 0.5f;
							if (animation < idleFrame)
							{
								animation = idleFrame;
							}
						}
					}
				}
				else
				{
					StabilizeWalk(stepPhase);
				}
				base.Update();
				// Moving at speed 1 or more wears down the wall timer one frame at a time.
				if (Math.Abs(speed.X) >= 1f && aihittingwalltime > 0)
				{
					aihittingwalltime--;
				}
				// onground is cleared and recomputed by collision on the body and both feet, so
				// the previous value and fall speed are saved first for the landing check.
				var wasOnGround = onground;
				var landingSpeed = speed.Y;
				onground = false;
				CalculateLegHitboxes();
				StandardCollision(terraincollisionmain, 6);
				StandardCollision(terraincollisionleftfoot, 6);
				StandardCollision(terraincollisionrightfoot, 6);
				// Aggressive units crumble terrain around one foot, inflated 3 sideways, on about
				// one frame in eight.
				if (Main.rand.Next(0, 8) == 0 && aggressive)
				{
					Rectangle footBox;
					if (frame % 2 == 0)
					{
						footBox = terraincollisionleftfoot;
					}
					else
					{
						footBox = terraincollisionrightfoot;
					}
					footBox.Inflate(3, 0);
					Main.DestroyTerrainBox(position, footBox);
				}
				// A landing after more than five airborne frames shakes the screen. The sound
				// volume is fall speed / 22, and a 12-tall strip under each foot, 8 wider than the
				// foot, is destroyed.
				if (onground && !wasOnGround && frame > 40 && offgroundframes > 5)
				{
					Main.ShakeScreen(20, 20f);
					if (IsControlled() && Cheats.Active(Cheat.Squeak))
					{
						Sound.Play("squeak", landingSpeed / 22f, -0.5f, true, position);
						Sound.Play("squeak", landingSpeed / 22f, -0.2f, true, position);
					}
					Sound.Play("crash", landingSpeed / 22f, -0.3f, true, position);
					var landBox = terraincollisionleftfoot;
					landBox.Y += landBox.Height - 2;
					landBox.Height = 4;
					landBox.Inflate(4, 4);
					Main.DestroyTerrainBox(position, landBox);
					landBox = terraincollisionrightfoot;
					landBox.Y += landBox.Height - 2;
					landBox.Height = 4;
					landBox.Inflate(4, 4);
					Main.DestroyTerrainBox(position, landBox);
				}
				if (onground)
				{
					offgroundframes = 0;
				}
				else
				{
					offgroundframes++;
				}
				if (!onground && wasOnGround)
				{
					// Leaving the ground gets a new stomp id, so the falling stomp uses a fresh
					// id.
					stompid = Main.NewShotID();
				}
				if (IsControlled())
				{
					Main.player.direction = direction;
					// The rider's invincibility frames are limited to brickheight.
					if (Main.player.invincibilityframes > brickheight)
					{
						Main.player.invincibilityframes = brickheight;
					}
				}
				// Dismount needs a finished entry (enteringanimation at least 1). The player is
				// placed 30 above with at least 8 upward speed, plus the mount's vertical speed if
				// airborne. enteringanimation -1 shuts the entry branch, and playerexittimer holds
				// off an immediate re-entry.
				if ((ControlledDrop() == Main.input.push && canexit || forcedexit) && enteringanimation >= 1f)
				{
					playerexittimer = brickheight;
					Main.player.enemycontrolling = null;
					Main.player.position = position;
					Main.player.stunframes = 0;
					Main.player.position.Y -= 30f;
					Main.weaponbar.SwitchedBar();
					if (Main.player.yspeed > -8f)
					{
						Main.player.yspeed = -8f;
					}
					jumptimer = 0f;
					supershottimer = 0f;
					if (!onground)
					{
						Main.player.yspeed += speed.Y;
					}
					Main.player.forcefulljump = true;
					Main.player.doublejumped = true;
					Main.player.SetPlayerAnim(3);
					enteringanimation = -1f;
					Brick();
				}
				// Entry animation. A Boki player is pulled a fifth of the way toward a seat 25
				// behind and 40 above each frame and advances 1/90 per frame, about 90 frames. A
				// Savant is held stunned and advances 1/160, clamped to 1.
				if (enteringanimation >= 0f && enteringanimation < 1f && following == null)
				{
					processoffscreen = true;
					var previousEntering = enteringanimation;
					if (Main.player is Main.Boki)
					{
						Main.player.position += (position + new Vector2((float)(direction * -25), -40f) - Main.player.position) / 5f;
						if (Main.player.cape != null)
						{
							for (var segment = 1; segment < Main.player.cape.speeds.Length; segment++)
							{
								Main.player.cape.speeds[segment] *= 0.95f;
								// Each cape segment slows and is pulled 20% toward the one before
								// it, so the cape follows the pull.
								Main.player.cape.positions[segment] += (Main.player.cape.positions[segment - 1] - Main.player.cape.positions[segment]) * 0.2f;
							}
						}
						Main.player.xspeed = 0f;
						Main.player.yspeed = 0f;
						Main.player.stunframes = 0;
						Main.player.shotdelay = 10;
						Main.player.invincibilityframes = 2;
						Main.player.noinvinceffect = true;
						Main.player.direction = direction;
						Main.player.doublejumped = true;
						Main.player.drawbelowenemies = true;
						Main.player.animation = 90;
						Main.player.frame = MathHelper.Clamp(enteringanimation * 25f, 0f, 13f);
						enteringanimation += 0.011111111f;
					}
					if (Main.player is Main.Savant)
					{
						Main.player.stunframes = 2;
						Main.player.stuntype = -1;
						Main.player.shotdelay = 10;
						Main.player.invincibilityframes = 2;
						Main.player.direction = Math.Sign(position.X - Main.player.position.X);
						if (enteringanimation < 0.8f)
						{
							if (Main.player.animation == 5)
							{
								Main.player.frame = 0f;
							}
							else if (Main.player.animation != 3)
							{
								Main.player.SetPlayerAnim(3);
							}
						}
						if (frame % 4 == 0)
						{
							Sound.Play("error", Math.Min(2f - enteringanimation * 2f, 1f), enteringanimation * 2f + Main.RandUnit() * 0.3f, true, position);
						}
						enteringanimation += 0.00625f;
						if (enteringanimation >= 1f)
						{
							enteringanimation = 1f;
						}
					}
					// Sounds mark the entry crossing 0 and 0.2.
					if (previousEntering <= 0f && enteringanimation > 0f)
					{
						Sound.Play("sun", 0.5f, 0.5f, true, position);
					}
					if (previousEntering <= 0.2f && enteringanimation > 0.2f)
					{
						Sound.Play("risepulse", 1f, 0f, true, position);
					}
					if (enteringanimation >= 1f)
					{
						Sound.Play("shine", 1f, 0f, true, position);
						// Boki takes direct control and keeps enteringanimation at 1 or more, so
						// the dismount check can fire. Any other player gets a friendly follower,
						// and enteringanimation goes to -1.
						if (Main.player is Main.Boki)
						{
							Main.player.enemycontrolling = this;
							Main.weaponbar.SwitchedBar();
							Main.player.invincibilityframes = 20;
						}
						else
						{
							isFriendly = true;
							vulnerabletoenemyshots = true;
							following = Main.player;
							donotspawnitems = true;
							enteringanimation = -1f;
							deltaaura = true;
						}
						invincible = false;
						frame = 0;
						// Starting at 11 puts the unit at the end of the turn range, which winds
						// down to idleFrame once facing and walk direction match.
						animation = 11f;
						hasnotbeenridden = false;
						Main.BigExplosion(position, 40, 0.5f, 0.5f, version == 0 ? Color.Yellow : Color.Blue);
					}
				}
				else if (ridable && !IsControlled() && following == null)
				{
					// An unridden ridable unit forces animation to -2 every other frame and stays
					// invincible while it waits.
					if (delayanimation == 0)
					{
						delayanimation = 1;
					}
					else
					{
						animation = -2f;
						delayanimation = 0;
					}
					invincible = true;
					if (Main.player is Main.Boki)
					{
						// A Boki falling onto the unit can enter within 50 horizontally and when
						// its Y is within 20 of 50 above the unit. While touching a ceiling the
						// window is within 50 of the unit's own Y.
						var enterRangeY = 20;
						var enterOffsetY = 50;
						if (Main.player.touchingceiling)
						{
							enterRangeY = 50;
							enterOffsetY = 0;
						}
						if (playerexittimer == 0 && Main.player.yspeed > 0f && Main.player.enemycontrolling == null && Main.player.control && canenter && Math.Abs(Main.player.position.X - position.X) < 50f && Math.Abs(Main.player.position.Y - position.Y + (float)enterOffsetY) < (float)enterRangeY)
						{
							var canStart = true;
							// Only one entry at a time: any Virs already entering, or any
							// leaderless Dengrahx entering, blocks a new one.
							for (var index = Enumerable.Count<Enemy>(Main.enemies) - 1; index >= 0 && canStart; index--)
							{
								if ((Main.enemies[index] is Main.Virs && (Main.enemies[index] as Main.Virs).enteringanimation >= 0f) || (Main.enemies[index] is Main.Dengrahx && (Main.enemies[index] as Main.Dengrahx).enteringanimation >= 0f && (Main.enemies[index] as Main.Dengrahx).following == null))
								{
									canStart = false;
								}
							}
							if (canStart)
							{
								direction = Main.player.direction;
								walkdirection = Main.player.direction;
								enteringanimation = 0f;
								forcedexit = false;
							}
						}
						if (playerexittimer > 0)
						{
							playerexittimer--;
						}
					}
					// A Savant starts entry by touching a 240 by 200 box around the unit while
					// more than 50 away horizontally.
					if (Main.player is Main.Savant && Main.player.GetDamageHitbox().Intersects(new Rectangle((int)position.X - 120, (int)position.Y - 100, 240, 200)) && Math.Abs(Main.player.position.X - position.X) > 50f && canenter)
					{
						var canStart = true;
						for (var index = Enumerable.Count<Enemy>(Main.enemies) - 1; index >= 0 && canStart; index--)
						{
							if ((Main.enemies[index] is Main.Virs && (Main.enemies[index] as Main.Virs).enteringanimation >= 0f) || (Main.enemies[index] is Main.Dengrahx && (Main.enemies[index] as Main.Dengrahx).enteringanimation >= 0f && (Main.enemies[index] as Main.Dengrahx).following == null))
							{
								canStart = false;
							}
						}
						if (canStart)
						{
							enteringanimation = 0f;
						}
					}
				}
				// Flames accumulate fractional rates; at 1.5, three flames spawn every two frames.
				// Each rises at 1 to 2 times flameScale and shrinks to nothing over its 10 to 19
				// frame life.
				flametimer += flameRate;
				while (flametimer >= 1f)
				{
					flametimer -= 1f;
					var flame = new Main.ParticleSp(Main.ParticleSpType.Fire);
					flame.position = position + new Vector2((float)Main.rand.Next(-60, brickheight), (float)Main.rand.Next(-110, 90));
					flame.speed = new Vector2(0f, (-2f + (float)Main.rand.NextDouble()) * flameScale);
					flame.scale = new Vector2(flameScale);
					flame.angle = Main.RandAngle();
					var flameLife = Main.rand.Next(10, 20);
					flame.scaleadd = -flame.scale / (float)flameLife;
					flame.deletetime = flameLife;
				}
				// An unridden ridable unit gives off cyan sparks on about one frame in four.
				if (Main.rand.Next(0, 4) == 0 && !IsControlled() && ridable && hasnotbeenridden)
				{
					var spark = new Main.ParticleSp(Main.ParticleSpType.Lightning);
					spark.position = position + new Vector2((float)Main.rand.Next(-70, 70), (float)Main.rand.Next(-80, 110));
					spark.position2 = position + new Vector2((float)Main.rand.Next(-70, 70), (float)Main.rand.Next(-80, 110));
					spark.colortarget = new Color(0, 255, 255);
					var sparkLife = Main.rand.Next(10, 20);
					spark.laserwidth *= 0.7f;
					spark.deletetime = sparkLife;
				}
				if (following != null && following is Main.Savant)
				{
					timesinceteleport++;
					processoffscreen = true;
					// Off screen (margin 120) for more than 300 frames, an ally of a Savant tries
					// to reappear 150 from the leader on its own side, within about ±0.5 rad.
					if (timesinceteleport > 300 && !Main.OnScreen(position, 120))
					{
						timesinceteleport = 0;
						var teleportAngle = Main.AngleTo(position, following.positioncenter()) + Main.RandUnit() * 0.5f;
						var spawnPoint = FindSpawnPoint(following.positioncenter() - Main.AngleToVector(teleportAngle) * 150f);
						// When couldnotspawn is left false the unit moves, clears a 200 by 340
						// kick box around itself and may change the Savant's animation. Otherwise
						// the flag is reset and the next try comes 300 frames later.
						if (!couldnotspawn)
						{
							position = spawnPoint;
							var kickHalfWidth = 100;
							var kickHalfHeight = 170;
							new Main.SavantKick(new Rectangle((int)position.X - kickHalfWidth, (int)position.Y - kickHalfHeight, kickHalfWidth * 2, kickHalfHeight * 2), false, 1, false);
							var savant = following as Main.Savant;
							// In animation 2 or 23 to 29 the Savant switches to 19 if the unit
							// appeared on the side it is not facing, or to 3 if it is.
							if (savant.animation == 2 || (savant.animation >= 23 && savant.animation <= 29))
							{
								if (Math.Sign(position.X - savant.position.X) != savant.direction)
								{
									savant.SetPlayerAnim(19);
								}
								else
								{
									savant.SetPlayerAnim(3);
								}
							}
						}
						else
						{
							couldnotspawn = false;
						}
					}
				}
			}
		}
	}
}
