/*
 * Resolves attack hits against enemies and the player, testing a circle or rectangle hit area
 * against each enemy's collision circles, where collisionoffset and collisionradius are lists read
 * at the same index. The enemy functions merge each enemy's Damage result into one DamageRet,
 * where HitFull outranks HitPartial and HitPartial outranks Miss. The player functions first let
 * enemies marked vulnerable to enemy shots take the hit, then test the player's damage hitbox and
 * return 0, 1 or 2. Each exit clears the shared collisioninfo list, so tags placed in it apply to
 * one call only.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;
using System.Runtime.CompilerServices;
using System.Runtime;
using System.Net.Sockets;
using System.Security;
using System.Windows.Forms;

using System.Security.Cryptography;
using static kitty.Main;

namespace kitty
{
    public partial class Main : Game
    {
		public static DamageRet CollisionRadiusEnemy(Vector2 position, int radius, int damage, int shotid, int[] shottype, bool piercedefense, float knockback, Vector2 knockbackdir, float hitintensity, bool hitdistort, Enemy source, Type ignoretype)
		{
			// The test radius grows by 5 before anything else, so an attack of radius 10 hits as
			// 15, and the debug hitbox records the enlarged size.
			radius += 5;
			DamageRet returncode = DamageRet.Miss;
			// With the fire colour active, burning vines alone makes the call report HitFull even
			// if no enemy is touched. The burn tag with 300 reaches the Damage calls below through
			// collisioninfo.
			if (Particle.fireColor)
			{
				if (BurnVines(position, radius))
				{
					returncode = DamageRet.HitFull;
				}
				collisioninfo.Add("burn" + ":" + 300);
			}
			if (Particle.iceColor)
			{
				collisioninfo.Add("freeze" + ":" + 300);
			}
			if (displayhitboxes)
			{
				hitboxes.Add(new Vector4(position, radius, 1));
			}
			try
			{
			foreach (Enemy e in enemies)
			{
				// Each collision circle of an enemy is tested from last to first, and its index i
				// is passed on to Damage.
				for (int i = e.collisionoffset.Count() - 1; i >= 0; i--)
				{
					if (e != source && e.GetType() != ignoretype && !e.donothing)
					{
						// An enemy already hit this frame is skipped unless the Laserbeam cheat is
						// on or damage exceeds 65530.
						if ((!e.hitthisframe || Cheats.Active(Cheat.Laserbeam) || damage > 65530))
						{
							// Offsets -1, 0 and 1 test the attack at its own position and one
							// playwidth to either side, which catches hits across the horizontal
							// wrap. In Mission mode only the unshifted position is tested.
							for (int j = -1; j <= 1; j++)
							{
								if (gamemode != GameMode.Mission || j == 0)
								{
									// Comparing squared distance with the squared radius sum
									// avoids a square root. For example, radius 15 against an
									// enemy circle of 10 hits within 25 units, so the squared
									// distance must be 625 or less. Friendly enemies are hit only
									// if they take friendly knockback, no source enemy is given
									// and scoring is on.
									if ((!e.isFriendly || (e.takeFriendlyKnockback && source == null && Scoring.IsScoreOn())) && !e.invincible && !e.spawning && !e.dead && Vector2.DistanceSquared(position + new Vector2(playwidth * j, 0), e.position + e.collisionoffset[i]) <= ((radius + e.collisionradius[i])*(radius + e.collisionradius[i])) && !e.hitby.Contains(shotid) && e != source)
									{
										Vector2 hitpoint = position + new Vector2(playwidth * j, 0);
										// The hit point moves from the attack centre toward the
										// circle centre by min(radius, distance - 1). With radius
										// 15 and distance 20 it moves 15; with distance 8 it moves
										// 7 and stops just short of the centre.
										hitpoint += AngleToVector(Main.AngleTo(hitpoint, e.position + e.collisionoffset[i])) * (Math.Min(radius, Main.Distance(hitpoint, e.position + e.collisionoffset[i]) - 1));
										if (e.isFriendly && e.takeFriendlyKnockback)
										{
											if (damage > 0)
											{
												// The flag is raised only for the length of this
												// Damage call. The result is not read, so friendly
												// hits never change returncode.
												e.isFriendlyDamage = true;
												e.Damage(hitpoint, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, knockback, knockbackdir, i);
												e.isFriendlyDamage = false;
											}
										}
										else
										{
											collidedid = e;
											DamageRet ret = e.Damage(hitpoint, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, knockback, knockbackdir, i);
											// A bullet enemy, when no playerreflector tag is
											// present, lifts the result at most to HitPartial,
											// even if its own Damage reports HitFull.
											if (e.isBullet && CheckCollisionInfo("playerreflector") == 0)
											{
												if (ret != DamageRet.Miss && returncode == DamageRet.Miss)
												{
													returncode = DamageRet.HitPartial;
												}
											}
											else
											{
												if (ret == DamageRet.HitPartial && returncode == DamageRet.Miss)
												{
													returncode = DamageRet.HitPartial;
												}
												if (ret == DamageRet.HitFull)
												{
													returncode = DamageRet.HitFull;
													// A onehit tag ends the scan at the first full hit.
													if (CheckCollisionInfo("onehit") > 0)
													{
														collisioninfo.Clear();
														return returncode;
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			}catch(InvalidOperationException) { }
			// An InvalidOperationException, such as the one foreach raises when the enemies
			// collection changes mid-loop, ends the scan, and the result gathered so far is
			// returned.
			collisioninfo.Clear();
			return returncode;
		}
		/// <summary>
		/// Both short overloads pass no source, isLava false and no ignored type.
		/// </summary>
		static DamageRet CollisionAABBEnemy(Rectangle rect, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float knockback, Vector2 knockbackdir)
		{
			return CollisionAABBEnemy(rect, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, knockback, knockbackdir, null, false, null);
		}
		static DamageRet CollisionAABBEnemy(Rectangle rect, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float knockback, Vector2 knockbackdir, Enemy source)
		{
			return CollisionAABBEnemy(rect, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, knockback, knockbackdir, source, false, null);
		}
		/// <summary>
		/// Rectangle counterpart of CollisionRadiusEnemy. It adds no padding, burns no vines, skips
		/// friendly enemies, tests no wrapped copies and has no onehit exit. Lava hits spare
		/// enemies with lavapillarimmune set.
		/// </summary>
		static DamageRet CollisionAABBEnemy(Rectangle rect, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float knockback, Vector2 knockbackdir, Enemy source, bool isLava, Type ignoretype)
		{
			if (displayhitboxes && damage > 0)
			{
				hitboxesrect.Add(rect);
			}
			DamageRet returncode = DamageRet.Miss;
			if (Particle.fireColor)
			{
				collisioninfo.Add("burn" + ":" + 300);
			}
			if (Particle.iceColor)
			{
				collisioninfo.Add("freeze" + ":" + 300);
			}
			try
			{
				foreach (Enemy e in enemies)
				{
					for (int i = e.collisionoffset.Count() - 1; i >= 0; i--)
					{
						if(e != source && !e.invincible && !e.spawning)
						{ 
							if ((!e.hitthisframe || Cheats.Active(Cheat.Laserbeam) || damage > 65530))
							{
								if (!e.isFriendly && !e.hitby.Contains(shotid) && CollisionAABB(rect, e.position + e.collisionoffset[i], e.collisionradius[i]))
								{
									if (!isLava || !e.lavapillarimmune)
									{
										if (ignoretype == null || e.GetType() != ignoretype)
										{
											if (!e.dead)
											{
												// The impact point comes from
												// RectangleCircleCollisionPoint: the rectangle
												// centre, or the nearest point on the circle's edge
												// toward it.
												DamageRet ret = e.Damage(Main.RectangleCircleCollisionPoint(rect, e.position + e.collisionoffset[i], e.collisionradius[i]), damage, shotid, shottype, piercedefense, hitintensity, hitdistort, knockback, knockbackdir, i);
												if (ret == DamageRet.HitPartial && returncode == DamageRet.Miss)
												{
													returncode = DamageRet.HitPartial;
												}
												if (ret == DamageRet.HitFull)
												{
													returncode = DamageRet.HitFull;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch(InvalidOperationException) { }
			collisioninfo.Clear();
			return returncode;
		}
		/// <summary>
		/// These overloads fill in knockbackoverride -1 and piercerolling false.
		/// </summary>
		static int CollisionRadiusPlayer(Vector2 position, int radius, float damage, Enemy cause)
		{
			return CollisionRadiusPlayer(position, radius, damage, false, -1, cause);
		}
		static int CollisionRadiusPlayer(Vector2 position, int radius, float damage, bool pierceinvincibility, Enemy cause)
		{
			return CollisionRadiusPlayer(position, radius, damage, false, -1, cause);
		}
		static int CollisionRadiusPlayer(Vector2 position, int radius, float damage, bool pierceinvincibility, int knockbackoverride, Enemy cause)
		{
			return CollisionRadiusPlayer(position, radius, damage, pierceinvincibility, false, knockbackoverride, cause);
		}
		/// <summary>
		/// Returns 0 when nothing is hit, 1 when the player is touched but DamagePlayer returns
		/// false, and 2 when DamagePlayer returns true or an enemy takes the hit without a Miss.
		/// </summary>
		static int CollisionRadiusPlayer(Vector2 position, int radius, float damage, bool pierceinvincibility, bool piercerolling, int knockbackoverride, Enemy cause)
		{
			// The position is wrapped first, so the wrapped enemy copies below are compared
			// against it.
			position = Loop(position);
			if (displayhitboxes && damage > 0)
			{
				hitboxes.Add(new Vector4(position, radius, 0));
			}
			foreach (Enemy e in enemies)
			{
				if (e.vulnerabletoenemyshots && e != cause && !e.donothing)
				{
					// Enemies shield the player only while projectiles are being updated.
					if(updatingprojectiles)
					{ 
						for (int i = e.collisionoffset.Count() - 1; i >= 0; i--)
						{
							// The first circle hit on any enemy ends the call. That enemy gets 30
							// frames of enemyshotinvincibilitytime, full damagecolor and a fresh
							// shot id, so later shots skip it for that time.
							if (!e.invincible && !e.spawning && !e.hitthisframe && e.enemyshotinvincibilitytime == 0 && Vector2.DistanceSquared(position, e.position + e.collisionoffset[i]) <= ((radius + e.collisionradius[i]) * (radius + e.collisionradius[i])))
							{
								collidedid = e;
								e.enemyshotinvincibilitytime = 30;
								e.damagecolor = 255;
								int v = e.Damage(position, (int)damage, NewShotID(), new int[0], false, 1, true, 1, Vector2.Zero, i) == DamageRet.Miss ? 0 : 2;
								collisioninfo.Clear();
								return v;
							}
							// This check and the next one test the enemy's copies one playwidth
							// left and right, but Damage still receives the unshifted position.
							if (gamemode != GameMode.Mission && !e.invincible && !e.spawning && !e.hitthisframe && e.enemyshotinvincibilitytime == 0 && Vector2.DistanceSquared(position, e.position + new Vector2(-playwidth, 0) + e.collisionoffset[i]) <= ((radius + e.collisionradius[i]) * (radius + e.collisionradius[i])))
							{
								collidedid = e;
								e.enemyshotinvincibilitytime = 30;
								e.damagecolor = 255;
								int v = e.Damage(position, (int)damage, NewShotID(), new int[0], false, 1, true, 1, Vector2.Zero, i) == DamageRet.Miss ? 0 : 2;
								collisioninfo.Clear();
								return v;
							}
							if (gamemode != GameMode.Mission && !e.invincible && !e.spawning && !e.hitthisframe && e.enemyshotinvincibilitytime == 0 && Vector2.DistanceSquared(position, e.position + new Vector2(playwidth, 0) + e.collisionoffset[i]) <= ((radius + e.collisionradius[i]) * (radius + e.collisionradius[i])))
							{
								collidedid = e;
								e.enemyshotinvincibilitytime = 30;
								e.damagecolor = 255;
								int v = e.Damage(position, (int)damage, NewShotID(), new int[0], false, 1, true, 1, Vector2.Zero, i) == DamageRet.Miss ? 0 : 2;
								collisioninfo.Clear();
								return v;
							}
						}
					}
				}
			}
			if (CollisionAABB(player.GetDamageHitbox(), position, radius))
			{
				// Outside the Aekros cutscene, ignorecollision makes the player untouchable.
				if (!player.ignorecollision || CutsceneMaster is Aekros)
				{
					if (player.alive)
					{
						Vector2 oldpos = position;
						Rectangle playerrect = player.GetDamageHitbox();
						if (damage > 0)
						{
							// For a damaging hit whose point lies outside the hitbox inflated by
							// 6, position is pushed 15 units away from the hitbox centre, and
							// oldpos walks in 2-unit steps until it is inside. The segment between
							// the two crosses the hitbox edge and is checked against type 1
							// special objects in camera-relative coordinates.
							playerrect.Inflate(6, 6);
							if (!playerrect.Contains((int)oldpos.X, (int)oldpos.Y))
							{
								Vector2 displace = new Vector2(playerrect.Center.X - position.X, playerrect.Center.Y - position.Y);
								displace.Normalize();
								position += displace * -15;
								while (!playerrect.Contains((int)oldpos.X, (int)oldpos.Y))
								{
									oldpos += displace * 2;
								}
							}
							for (int i = 0; i < specialobjects.Count(); i++)
							{
								if (specialobjects[i].type == 1)
								{
									if (BarrierCheck(position - new Vector2(camera, 0), oldpos - new Vector2(camera, 0), new Vector2(specialobjects[i].pos1.X, specialobjects[i].pos1.Y), new Vector2(specialobjects[i].pos2.X, specialobjects[i].pos2.Y), false))
									{
										// A blocked hit returns 0 and leaves the player at least 2
										// invincibility frames.
										if (player.invincibilityframes < 2)
										{
											player.invincibilityframes = 2;
										}
										collisioninfo.Clear();
										return 0;
									}
								}
							}
						}
						// The point then walks in 2-unit steps into the hitbox inflated by 10, so
						// DamagePlayer receives a point on or beside the player. This also undoes
						// the 15-unit push above.
						playerrect = player.GetDamageHitbox();
						playerrect.Inflate(10, 10);
						if (!playerrect.Contains((int)position.X, (int)position.Y))
						{
							Vector2 displace = new Vector2(playerrect.Center.X - position.X, playerrect.Center.Y - position.Y);
							displace.Normalize();
							while (!playerrect.Contains((int)position.X, (int)position.Y))
							{
								position += displace * 2;
							}
						}
						if (DamagePlayer(position, damage, knockbackoverride, 0, piercerolling, cause))
						{
							collisioninfo.Clear();
							return 2;
						}
						collisioninfo.Clear();
						return 1;
					}
				}
			}
			collisioninfo.Clear();
			return 0;
		}
		static int CollisionAABBPlayer(Rectangle rect, float damage, Enemy cause)
		{
			return CollisionAABBPlayer(rect, damage, false, false, cause);
		}
		static int CollisionAABBPlayer(Rectangle rect, float damage, bool pierceinvincibility, bool piercerolling, Enemy cause)
		{
			return CollisionAABBPlayer(rect, damage, pierceinvincibility, piercerolling, -1, 0, cause);
		}
		/// <summary>
		/// Unlike the circle version, this one returns 1 rather than 2 when an enemy takes the hit,
		/// and it honours player invincibility frames unless pierceinvincibility is set.
		/// </summary>
		static int CollisionAABBPlayer(Rectangle rect, float damage, bool pierceinvincibility, bool piercerolling, int knockbackoverride, int knockbackdir, Enemy cause)
		{
			if (displayhitboxes && damage > 0)
			{
				hitboxesrect.Add(rect);
			}
			foreach (Enemy e in enemies)
			{
				if (e.vulnerabletoenemyshots && e != cause && !e.donothing)
				{
					for (int i = e.collisionoffset.Count() - 1; i >= 0; i--)
					{
						if (!e.invincible && !e.spawning && !e.hitthisframe && e.enemyshotinvincibilitytime == 0 && CollisionAABB(rect, e.position + new Vector2(0, 0) + e.collisionoffset[i], e.collisionradius[i]))
						{
							collidedid = e;
							e.damagecolor = 255;
							e.enemyshotinvincibilitytime = 30;
							int v = e.Damage(Main.RectangleCircleCollisionPoint(rect, e.position + e.collisionoffset[i], e.collisionradius[i]), (int)damage, NewShotID(), new int[0], false, 1, true, 1, Vector2.Zero, i) == DamageRet.Miss ? 0 : 1;
							collisioninfo.Clear();
							return v;
						}
						if (gamemode != GameMode.Mission && !e.invincible && !e.spawning && !e.hitthisframe && e.enemyshotinvincibilitytime == 0 && CollisionAABB(rect, e.position + new Vector2(-playwidth, 0) + e.collisionoffset[i], e.collisionradius[i]))
						{
							collidedid = e;
							e.damagecolor = 255;
							e.enemyshotinvincibilitytime = 30;
							int v = e.Damage(Main.RectangleCircleCollisionPoint(rect, e.position + e.collisionoffset[i], e.collisionradius[i]), (int)damage, NewShotID(), new int[0], false, 1, true, 1, Vector2.Zero, i) == DamageRet.Miss ? 0 : 1;
							collisioninfo.Clear();
							return v;
						}
						if (gamemode != GameMode.Mission && !e.invincible && !e.spawning && !e.hitthisframe && e.enemyshotinvincibilitytime == 0 && CollisionAABB(rect, e.position + new Vector2(playwidth, 0) + e.collisionoffset[i], e.collisionradius[i]))
						{
							collidedid = e;
							e.damagecolor = 255;
							e.enemyshotinvincibilitytime = 30;
							int v = e.Damage(Main.RectangleCircleCollisionPoint(rect, e.position + e.collisionoffset[i], e.collisionradius[i]), (int)damage, NewShotID(), new int[0], false, 1, true, 1, Vector2.Zero, i) == DamageRet.Miss ? 0 : 1;
							collisioninfo.Clear();
							return v;
						}
					}
				}
			}
			if (player.invincibilityframes <= 0 || pierceinvincibility)
			{
				if (player.alive)
				{
					// The centre of the overlap between the attack and the player hitbox becomes
					// the impact point. An empty overlap means no hit.
					Rectangle playerrect = Rectangle.Intersect(rect, player.GetDamageHitbox());
					if (playerrect.IsEmpty)
					{
						collisioninfo.Clear();
						return 0;
					}
					if (DamagePlayer(new Vector2(playerrect.Center.X, playerrect.Center.Y), damage, knockbackoverride, knockbackdir, piercerolling, cause))
					{
						collisioninfo.Clear();
						return 2;
					}
					collisioninfo.Clear();
					return 1;
				}
			}
			collisioninfo.Clear();
			return 0;
		}
		/// <summary>
		/// Returns the rectangle centre if it lies inside the circle. Otherwise it returns the
		/// point on the circle's edge facing that centre. With a circle at (0,0) of radius 10 and a
		/// rectangle centred at (30,0), the result is (10,0).
		/// </summary>
		public static Vector2 RectangleCircleCollisionPoint(Rectangle rect, Vector2 pos, float radius)
		{
			Vector2 v = new Vector2(rect.Center.X, rect.Center.Y);
			if (DistanceSq(v, pos) > radius * radius)
			{
				float angle = AngleTo(pos, v);
				v = pos + Main.AngleToVector(angle) * radius;
			}
			return v;
		}
		/// <summary>
		/// Moves a living player by speed when the damage hitbox overlaps rect, and returns whether
		/// it moved. It does not touch collisioninfo.
		/// </summary>
		static bool PushBackPlayer(Rectangle rect, Vector2 speed)
		{
			if (!player.alive)
				return false;
			Rectangle playerrect = Rectangle.Intersect(rect, player.GetDamageHitbox());
			if (playerrect.IsEmpty)
			{
				return false;
			}
			player.position += speed;
			return true;
		}
    }
}
