/*
 * Spawns the enemy waves of the FortressVirs fight based on distance travelled. spawningdelay
 * works as a credit that forward movement of position relative to camera pays off. Each time it
 * reaches zero or less, one enemy spawns and one spacing is added back. State is kept in shared
 * fields, so setting initspawner restarts the wave on the next call. The superpopper level swaps
 * in a smaller wave of big penguins; otherwise a 13-slot rotation runs, with larger enemies added
 * at spawns 6, 12, 18 and 24.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace kitty
{
	public partial class Main
	{
		public partial class FortressVirs : Enemy
		{
			public enum Attack
			{
				None,
				Downstab,
				Anglestab,
				Gun,
				SpawnEnemy,
				Victory,
				VictoryHitDelay,
				Dying
			}

			public static void HandleBossSpawning(float position, int direction, int frame)
			{
				int spawnlimit = 28;
				int spawnspacing = 22;
				bool penguinmode = false;
				if (mission > 0 && mission <= levels.Length && levels[mission - 1] == "superpopper")
				{
					bosslevel = false;
					penguinmode = true;
					spawnspacing *= 2;
					spawnlimit /= 2;
					totalenemies = spawnlimit + 1;
					int bigpenguincount = 0;
					for (int i = 0; i < enemies.Count(); i++)
					{
						if (enemies[i] is Penguin && (enemies[i] as Penguin).isBig)
						{
							bigpenguincount++;
						}
					}
					// With more than four big penguins alive the limit drops to 0, which blocks
					// spawning once any penguin has spawned.
					if (bigpenguincount > 4)
					{
						spawnlimit = 0;
					}
				}
				// On reset the delay is one spacing and the last position sits 10 spacings behind
				// (3 in penguin mode). With the player standing still, the normal wave then spawns
				// 10 enemies on consecutive checks (220 of credit at 22 each), and the penguin
				// wave spawns 3 (132 at 44 each).
				if (initspawner)
				{
					spawningdelay = spawnspacing;
					if (penguinmode)
					{
						spawninglastpos = position - (float)camera - (float)direction * (float)spawnspacing * 3f;
					}
					else
					{
						spawninglastpos = position - (float)camera - (float)direction * (float)spawnspacing * 10f;
					}
					numspawned = 0;
					initspawner = false;
				}
				Items.itempickups.Clear();
				if (frame % 13 != 0)
				{
					return;
				}
				// Only travel in direction pays off the delay. Moving back leaves spawninglastpos
				// where it was, so that ground must be regained before any travel counts again.
				if (Math.Sign(position - (float)camera - spawninglastpos) == direction)
				{
					spawningdelay -= Math.Abs(position - (float)camera - spawninglastpos);
					spawninglastpos = position - (float)camera;
				}
				// numspawned > spawnlimit allows spawnlimit + 1 spawns (indices 0..spawnlimit), matching totalenemies =
				// spawnlimit + 1 in the penguin variant.
				if (!(spawningdelay <= 0f) || numspawned > spawnlimit)
				{
					return;
				}
				spawningdelay += spawnspacing;
				int triesleft = 1;
				// Penguin mode tries up to 200 spots to stay 192 plus collision radius away from
				// every penguin, and uses the last spot if all of them fail.
				if (penguinmode)
				{
					triesleft = 200;
				}
				bool spotok = false;
				Vector2 aheadpoint = new Vector2((float)(400 + 300 * direction) / camerazoom, (float)cameray + 300f / camerazoom);
				Vector2 spawnpos = Vector2.Zero;
				int enemyindex;
				while (!spotok)
				{
					spotok = true;
					spawnpos = new Vector2(((float)(400 + 300 * direction) + RandUnit() * 100f) / camerazoom, MathHelper.Clamp((float)(cameray + rand.Next(100, (int)(500f / camerazoom))), screentopthreshold + 40, playheight - screenbottomthreshold - 40));
					if (spawnpos.X < (float)(200 + camera))
					{
						spawnpos.X = 200 + camera;
					}
					if (penguinmode)
					{
						for (enemyindex = 0; enemyindex < enemies.Count(); enemyindex++)
						{
							if (enemies[enemyindex] is Penguin && Distance(spawnpos, enemies[enemyindex].position) < 192 + enemies[enemyindex].collisionradius[0])
							{
								spotok = false;
							}
						}
					}
					if (!spotok)
					{
						triesleft--;
					}
					if (triesleft <= 0)
					{
						spotok = true;
					}
				}
				// 4 and 13 share no factor, so the first 13 spawns visit every slot once, in the
				// order 0, 4, 8, 12, 3, 7, 11, 2, 6, 10, 1, 5, 9.
				int rosterslot = numspawned * 4 % 13;
				Enemy enemy;
				if (penguinmode)
				{
					enemy = new Penguin(0, 0, spawnpos, true);
					enemy.SetOptionNum(rand.Next(6, 7));
					enemy.willdropweapon = false;
					enemy.ammochance = 0;
					enemy.healthchance = 0;
					enemy.processoffscreen = true;
					enemy.isTarget = true;
					enemy.score = 500;
					// The last penguin is upgraded with hardmode forced on for that one call and
					// gets six times the hit points.
					if (numspawned == spawnlimit)
					{
						bool prevhardmode = hardmode;
						hardmode = true;
						enemy.SetUpgradeNum(1);
						hardmode = prevhardmode;
						enemy.hitpoints *= 6;
						enemy.hitpointmax *= 6;
					}
					numspawned++;
					return;
				}
				// Enemy constructors read nextversion, as FortressVirsCrystal's shows, so it must
				// be set before each new. A milestone enemy spawns 70% of the way toward
				// aheadpoint with a third of its hit points. The roster spawn below still runs in
				// that same step.
				nextversion = 0;
				if (hardmode)
				{
					nextversion = 4;
				}
				if (numspawned == 6)
				{
					enemy = new MagnaExchikke(0, 0, Vector2.Lerp(spawnpos, aheadpoint, 0.7f), true);
					enemy.hitpoints /= 3;
					enemy.hitpointmax /= 3;
				}
				else
				{
					if (numspawned == 12)
					{
						nextversion = 0;
						enemy = new Kumalo(0, 0, Vector2.Lerp(spawnpos, aheadpoint, 0.7f), true);
						enemy.direction = -1;
						enemy.hitpoints /= 3;
						enemy.hitpointmax /= 3;
					}
					else
					{
						if (numspawned == 18)
						{
							nextversion = 0;
							enemy = new Zerynex(0, 0, Vector2.Lerp(spawnpos, aheadpoint, 0.7f), true);
							enemy.hitpoints /= 3;
							enemy.hitpointmax /= 3;
						}
						else
						{
							if (numspawned == 24)
							{
								enemy = new Krijyl(0, 0, Vector2.Lerp(spawnpos, aheadpoint, 0.7f), true);
								enemy.hitpoints /= 3;
								enemy.hitpointmax /= 3;
							}
						}
					}
				}
				nextversion = 0;
				if (hardmode)
				{
					nextversion = 2;
				}
				if (rosterslot == 0)
				{
					enemy = new Exchikke(0, 0, spawnpos, true);
				}
				else if (rosterslot == 1)
				{
					enemy = new Thremnat(0, 0, spawnpos, true);
				}
				else if (rosterslot == 2)
				{
					nextversion = 2;
					enemy = new Vopila(0, 0, spawnpos, true);
				}
				else if (rosterslot == 3)
				{
					enemy = new Gehligrukai(1, 0, spawnpos, true, false);
				}
				else if (rosterslot == 4)
				{
					nextversion = 2;
					enemy = new Thremnat(0, 0, spawnpos, true);
				}
				else if (rosterslot == 5)
				{
					enemy = new Exchikke(1, 0, spawnpos, false);
				}
				else if (rosterslot == 6)
				{
					enemy = new Exchikke(1, 1, spawnpos, false);
				}
				else if (rosterslot == 7)
				{
					enemy = new Exchikke(1, 2, spawnpos, false);
				}
				else if (rosterslot == 8)
				{
					// This Thremnat starts 400/zoom beyond aheadpoint, faces against direction,
					// and has Spawning and Update called right away.
					enemy = new Thremnat(2, 0, spawnpos, false);
					(enemy as Thremnat).jetpackappeartime = 2f;
					enemy.position.Y = spawnpos.Y;
					enemy.position.X = aheadpoint.X + (400f / camerazoom) * (float)direction;
					enemy.direction = -direction;
					enemy.spawning = false;
					enemy.Spawning();
					enemy.Update();
				}
				else if (rosterslot == 9)
				{
					enemy = new Gehligrukai(0, 0, spawnpos, false, false);
				}
				else if (rosterslot == 10)
				{
					enemy = new Konthet(0, 0, spawnpos, false);
				}
				else if (rosterslot == 11)
				{
					enemy = new Konthet(1, 0, spawnpos, false);
				}
				else if (rosterslot == 12)
				{
					nextversion = 1;
					enemy = new Vopila(0, 0, spawnpos, true);
				}
				else
				{
					nextversion = 0;
					enemy = new Indmai(0, 0, spawnpos, false);
					enemy.SetOptionNum(2);
				}
				enemy.willdropweapon = false;
				enemy.ammochance = 0;
				enemy.healthchance = 0;
				enemy.processoffscreen = true;
				numspawned++;
			}
		}
	}
}
