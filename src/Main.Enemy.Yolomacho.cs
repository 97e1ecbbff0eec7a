/*
 * Runs the Yolomacho boss: how it reacts to ceiling, wall and floor contact, where its head and
 * two smokestacks sit for each animation, how its sprite and fist are drawn through a shader, and
 * how incoming damage is filtered. The current animation index and animframe drive GetHeadPos,
 * GetSmokestackPos and DrawSpecial alike, so the same animation numbering must hold across all
 * three. Damage reads action, animation and version to pick one of four outcomes for each hit: a
 * full block, a critical on hitbox 2, a guard that turns the hit into reflected shots, or fan
 * damage that builds toward a break.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Windows.Forms;

namespace kitty
{
	public partial class Main : Game
	{
		public partial class Yolomacho : Enemy
		{
			/// <summary>
			/// With fire set, the hit gets a longer freeze and an explosion sound. Without it, the
			/// freeze is shorter, any upward motion of the player is cancelled, and 13 YolomoShot
			/// objects are spawned around the player's centre, at X offsets of -20..19 and Y
			/// offsets of -80..79, since Random.Next excludes its upper bound.
			/// </summary>
			private void UppercutHit(Player player, bool fire)
			{
				if (fire)
                {
					FreezeForFrames(10);
					Sound.Play("explode2", 0.8f, 0f, false, Vector2.Zero);
					ShakeScreen(10, 15f);
				}
				if (!fire)
				{
					FreezeForFrames(5);
					Sound.Play("shine", 1f, 1f, false, Vector2.Zero);
					Sound.Play("shine", 1f, 0f, false, Vector2.Zero);
					Sound.Play("demonslash", 0.8f, 1f, false, Vector2.Zero);
					// Only upward (negative) speed is cleared, so a player who is already falling
					// keeps falling.
					if (player.yspeed < 0f)
					{
						player.yspeed = 0f;
					}
					ShakeScreen(10, 15f);
				
					for (int i = 0; i < 13; i++)
					{
						var newShot = new YolomoShot(5, player.positioncenter() + new Vector2(Main.rand.Next(-20, 20), Main.rand.Next(-80, 80)), Vector2.Zero, this, 2f, true);
						newShot.invincibleoverride = true;
					}
				}
			}

			/// <summary>
			/// Clears only upward speed after the base handling, so the boss stops rising into the
			/// ceiling but keeps any downward motion.
			/// </summary>
			public override void HitTop()
			{
				base.HitTop();
				if (speed.Y < 0f)
				{
					speed.Y = 0f;
				}
			}

			public override void HitSide(int side)
			{
				// A crash only happens when running into a wall on the side it faces while moving
				// that way. It bounces back 3 and up 8, restarts animation 18 and resets
				// platformtime to 0.
				if (action == Action.Run && side == direction && Math.Sign(speed.X) == direction)
				{
					Sound.Play("crash", 0.8f, 0.2f, true, position);
					speed.X = -3 * direction;
					speed.Y = -8f;
					animation = 18;
					animframe = 0f;
					platformtime = 0;
				}
				base.HitSide(side);
			}

			public override void HitBottom()
			{
				// Landing sounds and dust happen only during Opening while platformtime is 0.
				// Setting platformtime to 2 just below suppresses them on later calls until
				// something resets it.
				if (action == Action.Opening && platformtime == 0)
				{
					Sound.Play("yolomowalkdouble", 0.5f, -0.12f, true, position);
					Sound.Play("yolomowalkdouble", 0.5f, -0.62f, true, position);
					Main.DustBig(position + new Vector2(direction * -20, 100f), 15, direction);
				}
				platformtime = 2;
				// A steady downward speed of 2 keeps the body pressed onto the floor while it
				// stands.
				speed.Y = 2f;
				base.HitBottom();
			}

			private enum Action
			{
				Opening, Stand, Shoot, Airblast, Run, Uppercut, Bounce, NewFist, Dead
			}

			private int GetFrameNum()
			{
				// Column 0 of animdata is a start frame. The truncated animframe is added to it to
				// give an absolute frame index.
				return (int)animdata[animation, 0] + (int)animframe;
			}

			private Vector2 GetHeadPos()
			{
				Vector2 headPos = Vector2.Zero;
				// Divides the whole frames elapsed by column 1 of animdata. If that value is 4,
				// frame 2 gives 0.5, which the Lerp cases use as their blend.
				float percent = (int)animframe / animdata[animation, 1];
				// Offsets are written for a left-facing body and mirrored below when direction is
				// positive. Any animation not listed leaves the head at zero.
				switch (animation)
				{
				case 0:
					headPos = new Vector2(-25f, -50f);
					break;
				case 1:
					headPos = new Vector2(-15f, -50f);
					break;
				case 2:
					headPos = new Vector2(15f, -50f);
					break;
				case 3:
					headPos = new Vector2(-5f, -50f);
					break;
				case 4:
					// Turns percent into a triangle wave: 0 and 1 map to 0, and 0.5 maps to 1. At
					// percent 0.25 the head is at Y -57.5, at its peak of -65 halfway through, and
					// back at -50 at the end.
					percent = 1f - Math.Abs(0.5f - percent) * 2f;
					headPos = Vector2.Lerp(new Vector2(0f, -50f), new Vector2(0f, -65f), percent);
					break;
				case 5:
					headPos = Vector2.Lerp(new Vector2(0f, -50f), new Vector2(-25f, -50f), percent);
					break;
				case 6:
					headPos = new Vector2(-25f, -50f);
					break;
				case 7:
				case 30:
					headPos = Vector2.Lerp(new Vector2(0f, -50f), new Vector2(-25f, -50f), percent);
					break;
				case 8:
					headPos = new Vector2(-25f, -50f);
					break;
				case 9:
					headPos = Vector2.Lerp(new Vector2(-20f, -50f), new Vector2(5f, -50f), percent);
					break;
				case 10:
					headPos = new Vector2(5f, -50f);
					break;
				case 11:
					headPos = Vector2.Lerp(new Vector2(5f, -50f), new Vector2(10f, -50f), percent);
					break;
				case 12:
					headPos = new Vector2(10f, -50f);
					break;
				case 13:
					headPos = new Vector2(20f, -55f);
					break;
				case 14:
					headPos = new Vector2(20f, -55f);
					break;
				case 15:
					headPos = new Vector2(35f, -40f);
					break;
				case 16:
					headPos = new Vector2(30f, -40f);
					break;
				case 17:
					headPos = new Vector2(20f, -50f);
					break;
				case 18:
					headPos = Vector2.Lerp(new Vector2(0f, -50f), new Vector2(25f, -40f), percent);
					break;
				case 19:
					headPos = new Vector2(10f, -40f);
					break;
				case 20:
					headPos = new Vector2(0f, -40f);
					break;
				case 21:
					headPos = Vector2.Lerp(new Vector2(-10f, -40f), new Vector2(0f, -50f), percent);
					break;
				case 22:
				case 24:
					headPos = new Vector2(-15f, -40f);
					break;
				case 23:
					headPos = Vector2.Lerp(new Vector2(5f, -50f), new Vector2(0f, -60f), percent);
					break;
				}
				if (direction > 0)
				{
					headPos.X = 0f - headPos.X;
				}
				return headPos;
			}

			/// <summary>
			/// num picks one of the two stacks. It is swapped when facing left so the same table
			/// entry follows the body as it turns. The result is head offset plus stack offset
			/// relative to position, and position itself is never added here.
			/// </summary>
			private Vector2 GetSmokestackPos(int num)
			{
				if (direction < 0)
				{
					num = 1 - num;
				}
				Vector2 headPos = GetHeadPos();
				int anim = animation;
				float percent = (int)animframe / animdata[animation, 1];
				Vector2 offset = Vector2.Zero;

				if (num == 0)
				{
					switch (anim)
					{
						case 0:
							offset = new Vector2(30f, -10f);
							break;
						case 1:
							offset = new Vector2(55f, -30f);
							break;
						case 2:
							offset = new Vector2(38f, -8f);
							break;
						case 3:
							offset = new Vector2(45f, -20f);
							break;
						case 4:
						case 5:
							offset = new Vector2(42f, -45f);
							break;
						case 6:
						case 8:
							offset = new Vector2(46f, -46f);
							break;
						case 7:
						case 30:
							offset = Vector2.Lerp(new Vector2(55f, -15f), new Vector2(37f, -60f), percent);
							break;
						case 9:
							offset = Vector2.Lerp(new Vector2(54f, -45f), new Vector2(46f, -46f), percent);
							break;
						case 10:
							offset = new Vector2(43f, -46f);
							break;
						case 11:
							offset = Vector2.Lerp(new Vector2(33f, -46f), new Vector2(14f, -56f), percent);
							break;
						case 12:
							offset = new Vector2(14f, -56f);
							break;
						case 13:
							offset = new Vector2(47f, -44f);
							break;
						case 14:
							offset = new Vector2(10f, -44f);
							break;
						case 15:
							offset = new Vector2(-35f, -48f);
							break;
						case 16:
							offset = new Vector2(-8f, -58f);
							break;
						case 17:
							offset = new Vector2(19f, -56f);
							break;
						case 18:
							offset = Vector2.Lerp(new Vector2(-33f, -42f), new Vector2(-65f, -10f), percent);
							break;
						case 19:
							offset = new Vector2(-37f, -14f);
							break;
						case 20:
							offset = new Vector2(-29f, -2f);
							break;
						case 21:
							offset = Vector2.Lerp(new Vector2(-19f, 5f), new Vector2(0f, 5f), percent);
							break;
						case 22:
						case 24:
							offset = new Vector2(0f, 0f);
							break;
						case 23:
							offset = Vector2.Lerp(new Vector2(0f, 5f), new Vector2(10f, -10f), percent);
							break;
					}
				}
				else
				{
					switch (anim)
					{
						case 0:
							offset = new Vector2(-47f, -20f);
							break;
						case 1:
							offset = new Vector2(-35f, -20f);
							break;
						case 2:
							offset = new Vector2(-48f, -45f);
							break;
						case 3:
							offset = new Vector2(-45f, -20f);
							break;
						case 4:
						case 5:
							offset = new Vector2(-24f, -10f);
							break;
						case 6:
						case 8:
							offset = new Vector2(-18f, -10f);
							break;
						case 7:
						case 30:
							offset = Vector2.Lerp(new Vector2(10f, -15f), new Vector2(-35f, -10f), percent);
							break;
						case 9:
							offset = Vector2.Lerp(new Vector2(-18f, -10f), new Vector2(-6f, -36f), percent);
							break;
						case 10:
							offset = new Vector2(0f, -20f);
							break;
						case 11:
							offset = Vector2.Lerp(new Vector2(0f, -20f), new Vector2(-5f, -16f), percent);
							break;
						case 12:
							offset = new Vector2(-5f, -16f);
							break;
						case 13:
							offset = new Vector2(0f, -24f);
							break;
						case 14:
							offset = new Vector2(20f, -14f);
							break;
						case 15:
							offset = new Vector2(30f, 0f);
							break;
						case 16:
							offset = new Vector2(12f, -5f);
							break;
						case 17:
							offset = new Vector2(-9f, -16f);
							break;
						case 18:
							offset = Vector2.Lerp(new Vector2(13f, -12f), new Vector2(40f, -20f), percent);
							break;
						case 19:
							offset = new Vector2(47f, -19f);
							break;
						case 20:
							offset = new Vector2(45f, -2f);
							break;
						case 21:
							offset = Vector2.Lerp(new Vector2(45f, -25f), new Vector2(-40f, -40f), percent);
							break;
						case 22:
						case 24:
							offset = new Vector2(-6f, -37f);
							break;
						case 23:
							offset = Vector2.Lerp(new Vector2(-15f, -40f), new Vector2(-30f, -50f), percent);
							break;
					}
				}
				// Same mirroring as GetHeadPos, so both parts of the sum flip together.
				if (direction > 0)
				{
					offset.X = 0f - offset.X;
				}

				return (headPos + offset);
			}

			public override void Delete()
			{
				// Adds nothing beyond the base behaviour.
				base.Delete();
			}

			public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
			{
				// Shader parameters are only updated for version above 0. Otherwise the effect
				// runs with whatever values it already holds.
				if (version > 0)
				{
					fx.Parameters["anim"].SetValue(frame / 30f);
					fx.Parameters["hixantpercent"].SetValue(hixantpercent - silhouettepercent);
				}
				// The batch, the effect and its first pass are started here and ended in reverse
				// order at the bottom, so both draws in between go through the shader.
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
				fx.Begin();
				fx.CurrentTechnique.Passes[0].Begin();

				float dir = direction;
				// Animations 0 to 3 are always drawn facing right, whatever direction holds.
				if (animation <= 3)
				{
					dir = 1f;
				}
				float fistprogress;
				int fistframe;
				float fistoffset;
				float fistalpha;
				// During the first 50 ticks of NewFist, a fist slides in. fistoffset eases from 1
				// to 0 along a sine, so at actiontimer 25 the fist is still about 59 pixels (0.293
				// × 200) back along fistdir. fistalpha reaches 1 after 12.5 ticks, so the passed
				// vector goes from (0, 4) to (1, 1).
				if (action == Action.NewFist && actiontimer < 50 && !spawning)
				{
					fistprogress = actiontimer / 50f;
					// Maps direction -1 to column 0 and +1 to column 1 of the fist sprites.
					fistframe = (direction + 1) / 2;
					fistoffset = 1f - (float)Math.Sin((double)(fistprogress * (float)Math.PI / 2f));
					fistalpha = Math.Min(fistprogress * 4f, 1f);
					Vector2 fistdir = new Vector2(dir, 0.6f);
					Vector2 angle = Vector2.Zero - fistdir;
					DrawBasic(spriteBatch, shottexture, position + new Vector2(124f * (0f - dir), -55f) + fistdir * fistoffset * -200f, new Rectangle(256 + 96 * fistframe, 960, 96, 64), AngleTo(Vector2.Zero, angle), new Vector2(fistalpha, 4f - fistalpha * 3f), new Color(1f, 1f, 1f, fistalpha));
				}
				int frameNum = GetFrameNum();
				if (dir < 0f)
				{
					// Left-facing frames sit 51 frames later in the sequence, and animation 30
					// takes 8 of those back.
					frameNum += 51;
					if (animation == 30)
					{
						frameNum -= 8;
					}
				}
				// Each texture holds 49 frames in a 7 by 7 grid of 288-pixel cells. For example,
				// frame 60 gives texture 1, cell 11, column 4 and row 1, so the source rectangle
				// starts at (1152, 288).
				int texIndex = frameNum / 49;
				frameNum %= 49;
				Rectangle srcRect = new Rectangle(frameNum % 7 * 288, frameNum / 7 * 288, 288, 288);
				// Per-animation nudges are added to this base offset before mirroring. For
				// animation 18 at frame 0, X goes 40, then 30, then back to 40.
				Vector2 drawOffset = new Vector2(40f, -10f);

				if (animation == 18)
				{
					if ((int)animframe == 0)
					{
						drawOffset.X -= 10f;
					}
					else
					{
						drawOffset.X -= 20f;
					}
				}
				if (animation == 19)
				{
					drawOffset.X -= 20f;
				}
				if (animation == 18 || animation == 19)
				{
					drawOffset.X += 10f;
				}
				if (animation == 1)
				{
					drawOffset.X -= 50f;
				}
				if (animation == 2)
				{
					drawOffset.X -= 35f;
				}
				if (animation == 3)
				{
					drawOffset.X -= 45f;
				}
				if (animation >= 25 && animation <= 29)
				{
					drawOffset.X -= 40f;
				}
				if (animation == 21)
				{
					if ((int)animframe == 0)
					{
						drawOffset.X -= 20f;
					}
					else
					{
						drawOffset.X -= 57f;
					}
				}
				if (animation == 22 || animation == 24)
				{
					drawOffset += new Vector2(-70f, 3f);
				}
				if (dir < 0f)
				{
					drawOffset.X *= -1f;
				}
				// Animation 23 flips X again, so when it is drawn facing left the two flips
				// cancel.
				if (animation == 23)
				{
					drawOffset.X *= -1f;
				}
				// The two-component value runs from (0, 8) at spawnframe 0 to (1, 1) at spawnframe
				// 20.
				DrawBasic(spriteBatch, tex[texIndex], RoundVector(position + drawOffset), srcRect, 0f, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7f), GetDefaultColor(), (!(dir > 0f)) ? SpriteEffects.FlipHorizontally : SpriteEffects.None);

				fx.CurrentTechnique.Passes[0].End();
				fx.End();
				spriteBatch.End();
			}

			public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense = false, float hitintensity = 1f, bool hitdistort = false, float hitknockback = 0f, Vector2 knockbackdir = default(Vector2), int hitboxid = -1)
			{
				// In version above 0, shot type -2 is fully blocked. The shot is logged in hitby
				// with a zero in hittime, and HitPartial is returned without reaching the base, so
				// no hitpoints are lost.
				if (shottype.Length > 0 && shottype[0] == -2 && version > 0)
				{
					new ParticleGuard(hitposition, 1f, ParticleGuard.PType.Muscles);
					Sound.Play("shine", 0.8f, 1f, true, position);
					hitby.Add(shotid);
					hittime.Add(0);
					return DamageRet.HitPartial;
				}
				if (shottype.Length > 0 && shottype[0] == 10)
				{
					// Integer halving, so 5 damage becomes 2.
					damage /= 2;
				}
				// Hitbox 2 skips the guard and fan logic entirely. Damage is doubled as a critical
				// unless burndamage collision info is set, or the version is above 0 and the shot
				// type is 10. In version 0, a type-10 hit of 7 is halved to 3 and then doubled to
				// 6.
				if (hitboxid == 2 && damage > 0)
				{
					if (version == 0 || (shottype.Length <= 0 || shottype[0] != 10))
					{
						if (CheckCollisionInfo("burndamage") == 0)
						{
							Sound.Play("enemyexplode", 0.8f * hitintensity, 1f, true, hitposition);
							damage *= 2;
							new ParticleGuard(hitposition, 1f, ParticleGuard.PType.Critical);
						}
					}
					hittimer = 3;
					return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
				}
				int facing = 1;
				// Animations 18 to 23 turn the body around, so what counts as the front is
				// flipped.
				if (animation >= 18 && animation <= 23)
				{
					facing = -1;
				}
				bool hitFront = (hitposition.X - base.position.X) * (float)base.direction * (float)facing > 0f;
				bool hitFan = action == Action.Airblast && hitFront && hitboxid == 1;
				// In version above 0, a front hit on any non-negative hitbox other than the fan is
				// guarded. It is turned into reflected LeetheeShots, and the hit is passed on with
				// zero damage and intensity, leaving hittimer unset.
				if (version > 0 && !hitFan && hitboxid >= 0 && hitFront)
				{
					int side = Math.Sign(hitposition.X - base.position.X);
					Vector2 guardPos = new Vector2(base.position.X + side * 50, hitposition.Y);
					reflectparticles.Add(new ParticleGuard(guardPos + AngleToVector(RandAngle()) * RandUnit() * 10f, 1f, ParticleGuard.PType.Muscles));
					
					
					Vector2 shotDir = Vector2.Zero;
					// (damage - 2) / 3 is truncated, with a floor of 1. Damage 14 gives 4 shots,
					// and damage 4 gives 0.67, which becomes 0 and is raised to 1.
					int shotCount = (int)((damage - 2) / 3f);
					if (shotCount < 1)
					{
						shotCount = 1;
					}

					for (int i = 0; i < shotCount; i++)
					{
						shotDir = new Vector2(side, RandUnit() * 0.5f);
						// Shots fly outward on the hit side with a vertical spread, at speeds from
						// 2 up to 6.
						reflectshots.Add(new LeetheeShot(1, guardPos + (shotDir * 20f), shotDir * (float)(rand.NextDouble() * 4.0 + 2.0), this));
					}
					damage = 0;
					hitintensity = 0f;
				}
				else
				{
					hittimer = 3;
				}

				// Halved intensity goes to the base and also scales the fan sounds below.
				hitintensity /= 2f;
				// Kept so the hitpoints actually removed by the base can be added to fandamage.
				int oldHitpoints = hitpoints;
				DamageRet result = base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);

				if (hitFan)
				{
					beampercent = 0f;
					hittimer = 3;
					Sound.Play("yolomowalk", 1f * hitintensity * 2f, -1f, true, hitposition);
					Sound.Play("yolomowalk", 1f * hitintensity * 2f, 0.9f, true, hitposition);
					Sound.Play("enemyexplode", 0.7f * hitintensity, 0.6f, true, hitposition);
					Sound.Play("enemyhit", 0.7f * hitintensity * 2f, 1f, true, hitposition);
					fandamage += oldHitpoints - hitpoints;
					// The fan breaks after more than 30 accumulated damage in version 0 or below,
					// or at brickheight or more in any version.
					if ((fandamage > 30 && version <= 0) || fandamage >= brickheight)
					{
						action = Action.Run;
						actiontimer = -60;
						speed = new Vector2((float)(direction * -2), -4f);
						animation = 17;
						animframe = 0f;
						Sound.Play("explode2", 1f, 1f, true, position);
						Sound.Play("explode2", 1f, -1f, true, position);
						Sound.Play("crash", 1f, 0f, true, position);
						Sound.Play("enemyexplode", 1f, 0f, true, hitposition);
						Sound.Play("enemyexplode", 1f, 1f, true, hitposition);
						Vector2 sparticlePos = position + new Vector2(20 * direction, -5f);
						// 70 hitpoints are added and then taken straight back by the recursive
						// call. Type 10 passes 140, which is halved back to 70 at the top of that
						// call. Hitbox -1 keeps the call out of the guard and fan branches, so it
						// cannot break the fan again.
						hitpoints += 70;
						Damage(sparticlePos, (shottype.Length > 0 && shottype[0] == 10) ? 140 : 70, NewShotID(), shottype, true, 5f, true, hitknockback, knockbackdir, -1);
						BigExplosion(sparticlePos, 10, 0.3f, 0.3f, Color.White);
						FreezeForFrames(10);
						for (int i = 0; i < 40; i++)
						{
							Main.ParticleSp particleSp = new Main.ParticleSp(Main.ParticleSpType.Fire);
							particleSp.position = sparticlePos;
							particleSp.scale = Vector2.One * 4f * ((float)rand.NextDouble() * 0.5f + 0.5f);
							particleSp.deletetime = Main.rand.Next(30, 50);
							// Each particle's fade rate comes from its random 30 to 49 lifetime.
							particleSp.deletespeed = 1f / particleSp.deletetime;
							particleSp.deletetime = 2;
							particleSp.speed = new Vector2(direction * 5, 0f) + AngleToVector(RandAngle()) * RandUnit() * 3f;
							particleSp.angle = RandAngle();
						}


						// One pickup worth 100 is dropped in version 0. Later versions drop two
						// mirrored pickups worth brickheight each.
						int pickupAmount = 100;
						if (version > 0)
						{
							pickupAmount = brickheight;
						}
						new Items.MiscPickup(sparticlePos, (direction > 0) ? 7 : 8, pickupAmount).speed = new Vector2(direction * 2, -1f);
						if (version > 0)
						{
							new Items.MiscPickup(sparticlePos, (direction > 0) ? 8 : 7, pickupAmount).speed = new Vector2(direction * 1.8f, -1f);
						}
						ShakeScreen(40, 10f);
					}
				}
				return result;
			}
		}
	}
}
