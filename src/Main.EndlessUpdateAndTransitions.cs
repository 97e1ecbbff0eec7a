/*
 * Runs endless mode one call at a time, in two phases linked by the shared static fields
 * `spawned`, `enemytospawn`, `enemysubtospawn` and `numbertospawn`. While `spawned` is false,
 * `EndlessUpdate` makes a weighted, rejection-tested pick of an enemy kind and group size. While
 * it is true, the group is spawned one member at a time within a threat budget checked against
 * `GetTotalThreat`. The same method ends waves, updates the enemies-left text, spawns helper
 * enemies carrying weapon drops when ammo runs low, and shows results after death or quit.
 * `StartBigTransition` clears the field and runs the first frame of `UpdateBigTransition`, which
 * must then be called each frame until it resizes the level, regenerates terrain and hands play
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace kitty
{
	public partial class Main : Microsoft.Xna.Framework.Game
	{
		public void EndlessUpdate()
		{
			// Nothing below runs, not even timers, scoring or water, until the mission start
			// screen reports done.
			if (!missionStartScreen.IsDone())
			{
				return;
			}

			// Number of hostile enemies allowed to remain when the wave counts as cleared: one on
			// ordinary waves, zero on a boss wave or the wave just before one. The same value is
			// subtracted from the enemies-left count shown on screen.
			int numbossestokill = 1;
			if (IsBossWave(wavenum) || IsBossWave(wavenum + 1))
			{
				numbossestokill = 0;
			}
			if (spawned == false)
			{
				// The timer keeps counting below zero, so when all 200 tries fail, selection
				// simply runs again on the next call.
				wavetimer--;
				if (wavetimer < 0 && terrainfadepercent > 0.1f && !bigtransitionactive)
				{
					bool trysuccess = false;
					int tries = 0;
					while (!trysuccess && tries < 200)
					{
						tries++;
						// Weighted pick: `rarity2` holds rising cumulative thresholds, and the
						// scan stops at the first one above the draw. For example, with thresholds
						// {3, 5, 9} a draw of 4 selects index 1. The scan relies on the last
						// threshold exceeding every possible draw.
						enemysubtospawn = rand.Next(0, totalrarity);

						enemytospawn = 0;
						while (rarity2[enemytospawn] <= enemysubtospawn)
						{
							enemytospawn++;
						}
						//special case for fallen transformation spawns in new player wave after 50
						if (Gehligrukai.transformchancefallen < 666 && wavenum >= startwave + 5 && wavenum > 50 && rejectchance[16] < 0.95f)
						{
							// Counts filled slots (non-negative entries); when every slot is still
							// -1, the pick is overridden with combined index 16.
							int numfallenspawned = 0;
							for (int i = 0; i < typesspawned.Length; i++)
							{
								if (typesspawned[i] >= 0)
								{
									numfallenspawned++;
								}
							}
							if (numfallenspawned == 0)
							{
								//newplayer spawned first, next spawn the fallens
								enemytospawn = 16;
							}
						}
						// A combined index packs type and subtype as type*3+subtype, so index 16
						// splits into type 5, subtype 1.
						enemysubtospawn = enemytospawn % 3;
						enemytospawn = enemytospawn / 3;

						// The group size is drawn from 0 to `maxgroup` inclusive and forced to
						// zero before the kind's minimum wave.
						numbertospawn = rand.Next(0, maxgroup[enemytospawn, enemysubtospawn] + 1);
						if (wavenum < minwave[enemytospawn, enemysubtospawn])
						{
							numbertospawn = 0;
						}

						// Shrinks the group until its total threat fits `maxthreat` * `threatmod`;
						// a kind with zero or negative threat always shrinks to 0 and can never be
						// accepted.
						while (numbertospawn > 0 && (enemythreat[enemytospawn, enemysubtospawn] <= 0 || enemythreat[enemytospawn, enemysubtospawn] * numbertospawn > maxthreat * threatmod))
						{
							numbertospawn -= 1;
						}

						if (numbertospawn > 0)
						{
							// `typesspawned` stores a kind as type*4+subtype+1 (type 5, subtype 1
							// gives 22). A pick is accepted if that code or type*4 is already
							// listed, or a free slot (-1) remains, which caps the distinct kinds
							// per wave at the array length.
							if (typesspawned.Contains(enemytospawn * 4 + enemysubtospawn + 1) || typesspawned.Contains(enemytospawn * 4) || typesspawned.Contains(-1))
							{
								trysuccess = true;
							}
						}
						//don't spawn the weird edge cases
						if (DoNotSpawn(enemytospawn, enemysubtospawn))
						{
							trysuccess = false;
						}
						if (trysuccess)
						{
							float tryreject = rejectchance[enemytospawn * 3 + enemysubtospawn];
							// A random rejection with probability `rejectchance`, each rejection
							// lowering that chance by 0.005 so a repeatedly refused kind slowly
							// gets through; skipped when `maxtypesspawned` is 1 or less.
							if (rand.NextDouble() < tryreject && maxtypesspawned > 1)
							{
								trysuccess = false;
								rejectchance[enemytospawn * 3 + enemysubtospawn] -= 0.005f;
							}
						}
					}

					if (trysuccess)
					{
						// After acceptance, the chance moves 85% of the way to 1 (0.2 becomes
						// 0.88), making the same kind unlikely on the next pick.
						rejectchance[enemytospawn * 3 + enemysubtospawn] = MathHelper.Lerp(rejectchance[enemytospawn * 3 + enemysubtospawn], 1, 0.85f);
						//this is gross lol
						int k = 0;
						// Writes the code into its existing slot or the first free one; when
						// accepted only through a type*4 match with no free slot, nothing is
						// written.
						while (k < typesspawned.Length && typesspawned[k] != enemytospawn * 4 + enemysubtospawn + 1 && typesspawned[k] != -1)
						{
							k++;
						}
						if (k < typesspawned.Length)
						{
							typesspawned[k] = enemytospawn * 4 + enemysubtospawn + 1;
						}
						spawned = true;
						// The delay before the next pick is 120–239 scaled from 1 toward 0.3 by
						// wave 150. At wave 75 the scale is 0.65, so 180 becomes 117. Past wave
						// 150 the lerp keeps falling and turns negative near wave 215, hence the
						// floor of 10.
						wavetimer = (int)(rand.Next(120, 240) * MathHelper.Lerp(1, 0.3f, wavenum / 150f));
						if (wavetimer < 10)
						{
							wavetimer = 10;
						}
					}
				}
			}
			else if (advancewave)
			{
				// `advancewave` starts the next wave in place of spawning on this call.
				NewWave(false);
				advancewave = false;
			}
			else if (enemiesuntilnextwave > 0)
			{
				//spawn enemy based on available slots
				int calcthreat = 1;
				if (Enemy.IsSuperPower(enemytospawn, enemysubtospawn, 0))
				{
					calcthreat = 2;
				}
				if (enemyspawndelay < 0)
				{
					// One member spawns when its remaining group threat plus the live threat fits
					// the budget. It also spawns when two or fewer uncontrolled hostiles remain,
					// so a full budget cannot stall a nearly empty wave.
					if ((enemythreat[enemytospawn, enemysubtospawn] * numbertospawn * calcthreat + GetTotalThreat() <= maxthreat * threatmod && numbertospawn > 0) || enemies.Count(p => !p.isFriendly && p.isEnemy && !p.IsControlled()) <= 2)
					{

                        // Version steps up every 30 waves past the kind's minimum wave. For half
                        // the combinations, chosen by the parity of wave+type+subtype, it drops by
                        // one, and it is then clamped to 2. Example: minimum wave 10 at wave 75
                        // gives 2, or 1 when the sum is even.
                        if (wavenum >= minwave[enemytospawn, enemysubtospawn] + 90)
                        {
                            Enemy.nextversion = 3;
                        }
                        else if (wavenum >= minwave[enemytospawn, enemysubtospawn] + 60)
						{
							Enemy.nextversion = 2;
						}
						else if (wavenum >= minwave[enemytospawn, enemysubtospawn] + 30)
						{
							Enemy.nextversion = 1;
						}
						else
						{
							Enemy.nextversion = 0;
						}
						if ((wavenum + enemytospawn + enemysubtospawn) % 2 == 0 && Enemy.nextversion > 0)
						{
							Enemy.nextversion--;
						}
						Enemy.nextversion = (int)MathHelper.Clamp(Enemy.nextversion, 0, 2);
						if (Enemy.IsSuperPower(enemytospawn, enemysubtospawn, 0))
						{
							Enemy.nextversion++;
							Enemy.nextversion = (int)MathHelper.Clamp(Enemy.nextversion, 0, 2);
						}
						Enemy e;
						e = Enemy.SpawnAuto(enemytospawn, enemysubtospawn, enemythreat[enemytospawn, enemysubtospawn]);
						
						//increase the threat of higher versions in line with how hard they are to fight
						if (e.version == 1)
						{
							e.threat *= 2;
						}
						if (e.version == 2)
						{
							e.threat *= 3;
						}
						e.threat *= calcthreat;
						
						// Members are spaced 5–14 frames apart, scaled toward zero by wave 200 and
						// floored at 5. From about wave 129 on, 14 times the scale is below 5, so
						// the spacing is always 5.
						enemyspawndelay = (int)(rand.Next(5, 15) * MathHelper.Clamp(MathHelper.Lerp(1, 0, wavenum / 200f), 0, 1));
						if (enemyspawndelay < 5)
						{
							enemyspawndelay = 5;
						}
						numbertospawn -= 1;
						// A random super uses up two members of the group.
						if (e.israndomsuper && numbertospawn > 0)
						{
							numbertospawn--;
						}
						enemiesuntilnextwave--;
						if (numbertospawn <= 0)
						{
							// When the group is exhausted, control returns to the selection phase.
							spawned = false;
						}
					}
				}
				if (bosswarning == null && bossspawner == null && !bigtransitionactive)
				{
					// The countdown pauses during boss warnings, boss spawners and transitions,
					// holding back further members.
					enemyspawndelay--;
				}
			}
			//no more enemies to spawn, remove last spawned enemy
			else if (enemies.Count(p => !p.isFriendly && p.isEnemy && !p.IsControlled()) <= numbossestokill)
			{
				// Wave-end phase. While `levelendexplosiontimer` is still positive after
				// decrementing, each call sweeps leftover enemies with a huge radius around the
				// player. Once it reaches zero, the next wave starts unless a `GiantCrusher` shot
				// exists, in which case the check repeats every call.
				Scoring.stopcombodrain = true;
				deadtimer = 0;
				levelendexplosiontimer--;
				if (levelendexplosiontimer <= 0)
				{

					//check for crusher before advancing to next wave
					bool crushertime = false;
					for (int j = 0; j < enemyshots.Count(); j++)
					{
						if (enemyshots[j] is GiantCrusher)
						{
							crushertime = true;
						}
					}
					if (!crushertime)
					{
						NewWave(false);
					}
				}
				else
				{
					Scoring.ScoreOff();
					// Scoring is switched off and the kill count restored around the sweep, so
					// cleared leftovers are not credited.
					int k = killsthisround;
					collisioninfo.Add("onehit:1");
					CollisionRadiusEnemy(player.positioncenter(), 10000, 65535, -1, new int[] {}, true, 1.5f, Vector2.Zero, 0, false);
					Scoring.ScoreOn();
					killsthisround = k;
				}
			}
			
			if (clearwavenum)
			{
				font.EraseStrings(0, 0);
				clearwavenum = false;
			}
			// Counts hostiles not dead, including controlled ones; with none left, the pick timer
			// is cut to 5 so the next group comes at once.
			int numlefttoalive = enemies.Count(p => !p.isFriendly && p.isEnemy && !p.dead);
			if (numlefttoalive == 0 && wavetimer > 5 && !bigtransitionactive)
			{
				wavetimer = 5; //spawn the next wave now if you've killed everything
			}
			// Adds still-queued enemies, so 2 alive and 3 queued on an ordinary wave shows 4. The
			// text is redrawn only when this value changes. It is blank for 0 or above 5, and a
			// count of 1 is drawn a second time with a shake effect.
			numlefttoalive += enemiesuntilnextwave - numbossestokill;
			if (lastenemies != numlefttoalive)
			{
				font.EraseStrings(0, 1);
				if (!IsBossWave(wavenum))
				{
					string t = "";
					if (numlefttoalive == 1)
					{
						t = numlefttoalive+" enemy left!";
					}
					else if (numlefttoalive <= 5 && numlefttoalive > 0)
					{
						t = numlefttoalive + " enemies left!";
					}
					font.DrawStringCenter(0, 1, t, new Vector2(screenwidth / 2, screenheight - 12 - 20), Color.White, 24, 24, AppearEffect.SlotReel, 0, FontEffect.Outline);
					if (numlefttoalive == 1)
					{
						font.DrawStringCenter(0, 1, t, new Vector2(screenwidth / 2, screenheight - 12 - 20), Color.White, 24, 24, AppearEffect.SlotReel, 0, FontEffect.Shake);
					}
				}
			}
			lastenemies = numlefttoalive;
			
			// The high score is saved as soon as it is passed, keyed by randomized mode and
			// character, and only when cheats allow saving.
			if (Scoring.score > Scoring.GetHighScore(Enemy.Randomized, currentCharacter) && Cheats.AllowSave())
			{
				Scoring.SaveHighScore(Enemy.Randomized, currentCharacter, Scoring.score);
			}
			
			if (player.alive)
			{
				// Survival time counts only while alive; `deadtimer` counts calls after death and
				// drives the results screen below.
				endlesstimer.Tick();
			}
			else
			{
				deadtimer++;
			}

			//water level animation
			if (waterleveltarget != waterlevel)
			{
				if (!waterIsLava)
				{

					// Water eases by 1/30 of the gap per call, capped at 2 and snapped when under
					// 1. A gap of 90 moves 2, and a gap of 45 moves 1.5. Lava levels skip this.
					float toadd = (waterleveltarget - waterlevel) / 30f;
					if (Math.Abs(waterleveltarget - waterlevel) < 1)
					{
						toadd = (waterleveltarget - waterlevel);
					}
					else if (Math.Abs(toadd) > 2)
					{
						toadd = Math.Sign(toadd) * 2;
					}
					waterlevel += toadd;
				}
			}
			
			if (missionStartScreen.IsDone())
			{
				Scoring.Update(font, wavenum);
			}
			// Every 60 frames the code checks whether to spawn a helper, capped by `numsaviors` at
			// 10, or 4 when the only boss is a `Pyphora`.
			if (totalframes % 60 == 0 && player.alive && player.enemycontrolling == null && bossspawner == null && !bigtransitionactive)
			{
				int minsaviors = 10;
				if (bosses != null)
				{
					if (bosses.Count() == 1 && bosses[0] is Pyphora)
					{
						minsaviors = 4;
					}
				}
				if (numsaviors < minsaviors)
				{
					//find all the weapons you can draw from
					List<int> weps = new List<int>();
					for (int k = 0; k < 3; k++)
					{
						if (player.weapon[k] >= 0)
						{
							weps.Add(player.weapon[k]);
						}
					}
					//find all the ammo you can draw from
					int numammolefts = player.ammo[0] + player.ammo[1] + player.ammo[2];
					for (int k = 0; k < enemies.Count(); k++)
					{
						if (enemies[k].willdropweapon && enemies[k].weapondrop < 20 && enemies[k].version < 3)
						{
							if (enemies[k] is Inkoyo)
							{
								//nothing
							}
							else
							{
								numammolefts += enemies[k].ammodrop;
							}
						}
						if (enemies[k].weapondrop == 104)
						{
							numammolefts += maxammo;
						}
						if (enemies[k].weapondrop < 10 && enemies[k].willdropweapon)
						{
							if (!weps.Contains(enemies[k].weapondrop))
							{
								weps.Add(enemies[k].weapondrop);
							}
						}
					}
					for (int k = 0; k < Items.itempickups.Count(); k++)
					{
						if (Items.itempickups[k] is Items.WeaponPickup)
						{
							numammolefts += (Items.itempickups[k] as Items.WeaponPickup).ammo;
							int tow = (Items.itempickups[k] as Items.WeaponPickup).type;
							if (!weps.Contains(tow))
							{
								weps.Add(tow);
							}
						}
						if (Items.itempickups[k] is Items.MiscPickup)
						{
							if ((Items.itempickups[k] as Items.MiscPickup).type == 4)
							{
								numammolefts += maxammo;
							}
						}
					}
					// Triggers when ammo is below a third of `maxammo`, below two thirds on boss
					// waves, or fewer than two weapons are reachable. With `maxammo` 300, the
					// limits are 100 and 200.
					if (numammolefts < maxammo / 3 || (numammolefts < maxammo / 1.5f && IsBossWave(wavenum)) || weps.Count() < 2)
					{
						// Never on the start wave, and only while the shown enemies-left count is
						// above zero.
						if (wavenum != startwave && numlefttoalive > 0)
						{
							bool foundammodrop = false;
							for (int k = 0; k < enemies.Count(); k++)
							{
								if (enemies[k].willdropweapon)
								{
									if (enemies[k].weapondrop == 104)
									{
										foundammodrop = true;
									}
								}

							}
							if (IsBossWave(wavenum))
							{
								foundammodrop = true;
							}
							Enemy.nextversion = 0;
							// The helper, type 25 at version 0, appears at a random x and a random
							// y inside the visible band inset 50 pixels.
							Enemy hp = Enemy.SpawnAuto(25, 0, 0, new Vector2(rand.Next(0, playwidth), rand.Next(cameray + 50, screenheight + cameray - 50)), true);
							//sometimes drop super ammo if you're low on hp
							if (player.hitpoints <= 20 && rand.Next(0, 5) == 0 && !foundammodrop && !player.Powerup(4))
							{
								hp.willdropweapon = true;
								hp.weapondrop = 104;
								hp.ammodrop = 100;
							}
							else
							{
								int id = rand.Next(0, 10);
								// Rerolls until the id is not equipped; with three slots and ten
								// ids, a free id always exists.
								while (player.weapon[0] == id || player.weapon[1] == id || player.weapon[2] == id)
								{
									id = rand.Next(0, 10);
								}
								hp.willdropweapon = true;
								hp.weapondrop = id;
								hp.ammodrop = maxammo / 2;
							}
							numsaviors++;
						}
					}
				}
			}

			//slow down slick transitions
			if (bigtransitionactive)
			{
				// Capping `deadtimer` at 120 keeps the results screen, which needs more than 240,
				// from opening mid-transition.
				if (deadtimer > 120)
				{
					deadtimer = 120;
				}
			}
			
			if (deadtimer > 240 || quit)
			{
				// A replay name is set only for live runs and a replay saved only when not already
				// playing one.
				if (replaytoload == null)
				{
					if (!Enemy.Randomized)
					{
						input.SetReplayNames("/endless", "Endless " + startwave + " to " + wavenum);
					}
					else
					{
						input.SetReplayNames("/endless", "Pandemonium " + startwave + " to " + wavenum);
					}
				}
				if (!input.isReplay)
				{
					input.SaveReplay(rand, DateTime.Today, endlesstimer);
				}

				string defeatedby = "---";
				if (quit)
				{
					defeatedby = "The Exit Button";
				}
				// A recorded killer replaces both the "---" default and the quit text.
				if (player.killedby != null && player.killedby != "")
				{
					defeatedby = player.killedby;
				}
				bool[] buttondisable = new bool[7];
				string[] buttonnames = new string[] { "Retry", "Back to Menu" };
				// Replays offer only a return to the menu, a quit offers only OK, and a death
				// offers Retry too.
				if (replaytoload != null)
				{
					buttonnames = new string[] { "Back to Menu" };
				}
				else if (quit)
				{
					buttonnames = new string[] { "OK" };
				}

				DisplayResults(Enemy.Randomized ? "Pandemonium" : "Endless Mode", new string[] { 
					"Wave " + startwave + " to Wave " + wavenum,
					"Final Score:|" + font.Format(Scoring.score.ToString()) + (Scoring.beathighscore && !firstplay ? "!" : ""),
					"Survival Time:|" + endlesstimer.NumericTime(),
					"Damage Taken:|" + font.Format(damagethisround.ToString()),
					"Enemies Deleted:|" + font.Format(killsthisround.ToString()),
					"||Defeated By:",
					"|"+defeatedby }, buttonnames, new Color(255, 0, 0), FontEffect.Bubble, buttondisable, false);
				if (!quit)
				{
					resultsmenux = 1;
				}
			}
		}
		
		/// <summary>
		/// Sums threat over every enemy in the list, friendly or not. Enemies still spawning are
		/// left out, except while a boss warning is active.
		/// </summary>
		public static int GetTotalThreat()
		{
			int val = 0;
			foreach (Enemy p in enemies)
			{
				if (!p.spawning || bosswarning != null)
				{
					val += p.threat;
				}
			}
			return val;
		}
		
		/// <summary>
		/// Waves ending in 5, 9 or 0 are boss waves, such as 15, 19 and 20.
		/// </summary>
		public static bool IsBossWave(int wavenum)
		{
			if (wavenum % 10 == 5 || wavenum % 10 == 9 || wavenum % 10 == 0)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Midboss waves end in 5 or 9, except that Forest terrain has none on 9.
		/// </summary>
		public static bool IsMidbossWave(int wavenum)
		{
			if (wavenum % 10 == 9 && terrainType == TerrainType.Forest)
			{
				//jungle has no midboss
				return false;
			}
			if (wavenum % 10 == 5 || wavenum % 10 == 9)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Maps a terrain to a boss enemy type id; terrains not listed get 56.
		/// </summary>
		public static int GetBossType(TerrainType t)
		{			
			if (t == TerrainType.Factory)
			{				
				return 58; 
			}
			else if (t == TerrainType.Sky)
			{
				return 59; 
			}
			else if (t == TerrainType.Space)
			{
				return brickheight; 
			}
			else if (t == TerrainType.Volcano)
			{
				return 61; 
			}
			else if (t == TerrainType.Cave)
			{
				return 64; 
			}
			else if (t == TerrainType.Forest)
			{
				return 65; 
			}
			else if (t == TerrainType.Desert)
			{
				return 63; 
			}
			else if (t == TerrainType.Ocean)
			{
				return 61;
			}
			return 56;
		}
		
		public static int GetBossSubtype(TerrainType t)
		{			
			return 0;
		}

		/// <summary>
		/// Draws an arrow for each live hostile. An x more than half the play width right of screen
		/// centre is shifted left by `playwidth`. The second flag is true on ordinary waves, and on
		/// boss waves only for version-3 enemies and bosses. The bottom-right corner shows the
		/// timer, or "Debug Mode" in debug play.
		/// </summary>
		public void EndlessDraw()
		{
			foreach (Enemy e in enemies)
			{
				if (!e.delete && !e.isFriendly && e.isEnemy)
				{
					if (!(e is Yinimro && e.noaura))
					{
						float tx = e.position.X;
						if (tx - (screenwidth / 2) > playwidth / 2)
						{
							tx -= playwidth;
						}
						DrawArrow(new Vector2(tx, e.position.Y), !IsBossWave(wavenum) || e.version == 3 || e.isBoss, false);
					}
				}
			}
			if (gamemode == Main.GameMode.Debug)
			{
				font.DrawStringRightOneFrame("Debug Mode", new Vector2(screenwidth - 5, screenheight - 20 - 6), Color.White, 30, 24);
			}
			else
			{
				font.DrawStringRightOneFrame(endlesstimer.NumericTime(), new Vector2(screenwidth - 5, screenheight - 20 - 6), Color.White, 40, 24);
			}
		}
		
		/// <summary>
		/// The shutdown sound plays only when no transition is running. Enemies are removed back to
		/// front so `RemoveAt` skips none; friendly and controlled ones stay. Shots, weather,
		/// bosses and decorations are cleared, and "Loading..." with the next terrain's name goes
		/// in string slot 240. The first transition frame then runs immediately.
		/// </summary>
		public void StartBigTransition()
		{
			if (!bigtransitionactive)
			{
				Sound.Play("shutdown2", .7f, 0f);
				Sound.Play("shutdown2", .7f, -1);
			}
			camerazoom = 1;
			zoomtarget = 1;
			bigtransitionactive = true;
			SetTerrainGeneratorMode(false);

			bigtransitionframe = 0;
			for (int k = enemies.Count() - 1; k >= 0; k--)
			{
				if (!enemies[k].IsControlled() && !enemies[k].isFriendly)
				{
					enemies[k].Delete();
					enemies.RemoveAt(k);
				}
			}
			enemiesbottomlayer.Clear();
			for (int k = 0; k < enemyshots.Count(); k++)
			{
				enemyshots[k].Delete();
			}
			enemyshots.Clear();
			weather.Clear();
			bosses.Clear();

			ClearDecorations(true);

			font.EraseStrings(0, 240, AppearEffect.Matrix, 0f);
			font.UseAltFont(1);
			font.DrawStringCenter(0, 240, "Loading...", new Vector2(screenwidth / 2, 270), Color.White, 32, 32, AppearEffect.Matrix, 1f, FontEffect.None);
			font.UseAltFont(1);
			font.DrawStringCenter(0, 240, GetTerrainName(nextTerrainType), new Vector2(screenwidth / 2, 305), Color.White, 64, 64, AppearEffect.Matrix, 1f, FontEffect.None);

			player.comboweaponname = GetComboName(player.weapon, player is Savant);

			ScreenFlash(1.0f, brickheight);
			
			UpdateBigTransition();
		}
		
		/// <summary>
		/// Calculates the number of frames this transition will take to complete.
		/// </summary>
		public int GetBigTransitionTime()
		{
			int waittime = 250;
			// It is recomputed on every frame, so frame 0, which runs before the resize, uses the
			// old level size and later frames the new one.
			if (playwidth > screenwidth || playheight > screenheight)
			{
				waittime += 100;
			}
			return waittime;
		}
		
		public void UpdateBigTransition()
		{
			if (!bigtransitionactive)
			{
				return;
			}
				
			terraingen.generateblank = false;
			int waittime = GetBigTransitionTime();
			// The camera pans linearly: x from -(`playwidth`-`screenwidth`) to 0 and y from 0 to
			// `playheight`-`screenheight`, with `cameraysquare` resynced every 60 frames.
			camera = (int)(-(playwidth - screenwidth) * (1.0f - (float)(bigtransitionframe) / (float)(waittime)));
			camera2 = 0;
			cameraunlimited = 0;
			cameramove = 0;
			cameray = (int)((float)(playheight - screenheight) * (float)(bigtransitionframe) / (float)(waittime));
			if (bigtransitionframe % 60 == 0)
			{
				cameraysquare = cameray;
			}

			// Each frame the player is pinned at the centre of the visible band, invincible and
			// without a spawn animation or sound.
			player.invincibilityframes = 120;
			player.noinvinceffect = false;
			player.position.X = screenwidth / 2;
			player.position.Y = screenheight / 2 + cameray;
			player.spawnanimationtime = 1;
			player.spawnsound = false;
			backgroundscroll = 0;

			InvertExplosion(.5f, 3);

			// Frame 0 builds the new level: `ResizeLevel` runs, water starts at the bottom, and
			// only then does `terrainType` become the next type.
			if (bigtransitionframe == 0)
			{
				weather.Clear();
				ResizeLevel(nextTerrainType, 1, true);
				waterlevel = playheight;
				UpdateTerrainGraphics(true, false);

				terrainType = nextTerrainType;
				AdvanceWeather();
				RandomizeTheme(bg, BackgroundType.Normal);
			}
			if (bigtransitionframe % 4 == 0)
			{
				Sound.Play("error", .7f, RandUnit());
			}
			terrainfadepercent = (float)bigtransitionframe / (float)waittime;
			// Terrain regenerates right to left, one slice of `playwidth`/`waittime` columns per
			// frame. With width 1600 and 350 frames, frame 10 gives start 1554 and end 1558, so
			// five columns are generated from 1549 and columns 1548–1554 are marked for update.
			int startofrangetogen = (int)((float)playwidth - ((float)bigtransitionframe) * ((float)playwidth / (float)waittime));
			int endofrangetogen = (int)((float)playwidth - ((float)bigtransitionframe - 1) * ((float)playwidth / (float)waittime));

			int numtogen = endofrangetogen - startofrangetogen + 1;
			terraingen.Generate(startofrangetogen - numtogen, numtogen, rand);
			for (int k = -1; k < numtogen + 1; k++)
			{
				terrainmapupdatescolumns.Add(startofrangetogen - numtogen + k);
			}

			// Play resumes on the first frame past `waittime`. The player is placed a quarter
			// screen above the bottom, and friendlies and pickups are moved onto the player.
			if (bigtransitionframe > waittime)
			{
				bigtransitionactive = false;
				SetTerrainGeneratorMode(true);
				player.position.Y = playheight - screenheight / 4;
				if (player is Boki)
				{
					player.SetPlayerAnim(7);
				}
				player.CreatePlayerSpawnPoint();
				terrainfadepercent = 0;
				ScreenFlash(1.0f, 60);

				for (int k = 0; k < enemies.Count(); k++)
				{
					if (enemies[k].isFriendly)
					{
						enemies[k].position = player.positioncenter();
					}
				}

				if (player.cape != null)
				{
					player.cape.position = player.positioncenter();
					player.cape.ResetPosition();
					for (int i = 0; i < player.cape.speeds.Length; i++)
					{
						// Cape segments get random speeds up to 9 in random directions.
						player.cape.speeds[i] = AngleToVector(RandAngle()) * RandUnit() * 9;
					}
				}
				Sound.Play("teleport", 1f, 0f);
				Sound.Play("teleport", 1f, -.5f);
				font.EraseStrings(0, 240, AppearEffect.Matrix, 0f);
				for (int k = 0; k < Items.itempickups.Count(); k++)
				{
					Items.itempickups[k].position = player.position;
				}

				PlaceDecorationTiles(false, bg.decorationtype, true);
			}
			bigtransitionframe++;
		}

		public void ResizeLevel(TerrainType newtype, int wavenum, bool setborderblocks)
		{
			// Width is one screen, doubled for Forest, Sky, Space, Factory and Ocean and tripled
			// for Desert. Height is fixed per terrain, and only Space wraps vertically.
			playwidth = screenwidth;
			loopvertically = false;
			if (newtype == TerrainType.Space)
			{
				playheight = 1200;
				loopvertically = true;
			}
			else if (newtype == TerrainType.Cave || newtype == TerrainType.Sky)
			{
				playheight = 900;
			}
			else if (newtype == TerrainType.Volcano)
			{
				playheight = 750;
			}
			else if (newtype == TerrainType.Forest)
			{
				playheight = 800;
			}
			else if (newtype == TerrainType.Ocean)
			{
				playheight = 800;
			}
			else
			{
				playheight = screenheight;
			}
			if (newtype == TerrainType.Forest)
			{
				playwidth = screenwidth * 2;
			}
			if (newtype == TerrainType.Sky || newtype == TerrainType.Space)
			{
				playwidth = screenwidth * 2;
			}
			else if (newtype == TerrainType.Desert)
			{
				playwidth = screenwidth * 3;
			}
			else if (newtype == TerrainType.Factory)
			{
				playwidth = screenwidth * 2;
			}
			else if (newtype == TerrainType.Ocean)
			{
				playwidth = screenwidth * 2;
			}

			terrainmap = new byte[playwidth, playheight];
			for (int ix = 0; ix < playwidth; ix++)
			{
				for (int iy = 0; iy < playheight; iy++)
				{
					terrainmap[ix, iy] = 0;
				}
			}
			specialobjects.Clear();
			specialobjectsacid.Clear();

			// These thresholds follow `nextTerrainType`, not the `newtype` argument.
			if (nextTerrainType == TerrainType.Sky || nextTerrainType == TerrainType.Space)
			{
				screentopthreshold = 0;
				screenbottomthreshold = 0;
			}
			else
			{
				screentopthreshold = 32;
				screenbottomthreshold = 32;
			}

			if (setborderblocks)
			{
				// `SetBorderBlocks` reads `terrainType`, so it is swapped to the new type for the
				// call and restored afterwards.
				TerrainType temp = terrainType;
				terrainType = newtype;
				SetBorderBlocks(true);
				terrainType = temp;
			}

			// One byte per cell, in a flat array of width × height.
			terrainnochanges = new byte[playwidth * playheight]; //byte array

			// The target is the level bottom unless the water cheat is on, which sets 0;
			// `EndlessUpdate` eases `waterlevel` toward it.
			if (!Cheats.Active(Cheat.Water))
			{
				waterleveltarget = playheight;
			}
			else
			{
				waterleveltarget = 0;
			}
		}

		/// <summary>
		/// Three weathers get custom labels; any other returns its enum name.
		/// </summary>
		public string GetWeatherName(WeatherEffect w)
		{
			if (w == WeatherEffect.LowGravity)
			{
				return "Low Gravity";
			}
			else if (w == WeatherEffect.Desert)
			{
				return "Sun+Sand";
			}
			else if (w == WeatherEffect.Rainbow)
			{
				return "Rain+Sun";
			}
			else
			{
				return "" + w;
			}
		}
	}
}
