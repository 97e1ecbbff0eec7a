/*
 * Turns a fire request into player shots and charges their ammo, prices combined shots, and steps
 * and draws the particle lists. CreateBokiShot reads and writes shared static state: the player,
 * the weapon-use grid, the ammo and shot-delay tables, firedshot and the current cutscene master.
 * It returns a flag that the caller uses after a shot. Several shots that did fire clear that
 * flag, so it does not simply mean "fired". UpdateParticles walks each list backwards, so a
 * RemoveAt does not skip the next entry. The draw methods repeat a particle at ±playwidth, and
 * sometimes ±playheight, when it crosses a screen edge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace kitty
{
	public partial class Main : Game
	{
		/// <summary>
		/// pressedonly gates most weapons. Types 1, 14, 19 and 27, and a combination containing
		/// type 1, also fire while player.norapidfire is false. A slot below 3 fires one slot's
		/// weapon. A slot of 3 or more tries the three-weapon specials, then the combined shot. The
		/// result is true only when something fired and no later case cleared it.
		/// </summary>
		public static bool CreateBokiShot(bool pressedonly, int[] type, int slot, int previousanimation)
		{
			// Captured before any SetPlayerAnim call, so the reflector, tornado and combo-override
			// paths can hand the frame at entry back to SetShootState.
			float prevanim = player.frame;

			//Frequently used in an if statement to determine if a shot needs to be fired
			bool execute = false;

			//Weapon Combos: Checks to see if there is more than 1 kind of shot in the weapon variable
			int shotems = 0;
			// shotems counts the entries of the deduplicated list that lie in 0–9. Only a value
			// above 1 lets the combined-shot branch at the end spawn anything. Example: if
			// deduplication leaves {1, 5, 22}, shotems is 2.
			int[] morethanone = RemoveDuplicates(type);
			for (int q = 0; q < morethanone.Length; q++)
			{
				if (morethanone[q] >= 0 && morethanone[q] < 10)
				{
					shotems++;
				}
			}

			// Cleared on every call, whichever branch runs afterwards.
			player.noairdifference = false;

			//In case you have 2+ energy blades (where one gets reserved)
			if (slot >= 3)
			{
				// With two or more 22s equipped, the do-while advances player.shotnum round-robin
				// until it lands on a slot holding 22. It then narrows type to that one weapon.
				// Example: weapons {22, 5, 22} with shotnum 4 gives slot 1 (not 22) and shotnum 5,
				// then slot 2 and shotnum 6, and the loop stops. slot is now below 3, so the
				// specials are skipped and the single-slot path fires the blade. The loop always
				// ends because at least two slots hold 22.
				int numbladesequip = 0;

				//Runs 3 times: once per slot for every possible weapon, counting the amount of energy blades equipped
				for (int i = 0; i < 3; i++)
				{
					if (player.weapon[i] == 22)
					{
						numbladesequip++;
					}
				}

				//If there are two or more energy blades equipped
				if (numbladesequip > 1)
				{
					//Cycle through the slots until the weapon is an energy blade
					do
					{
						slot = player.shotnum % 3;

						player.shotnum++;
					} while (player.weapon[slot] != 22);
					type = new int[] { player.weapon[slot] };
				}
			}

			// underworld fire + accursed claw + profane edict = satan
			if (slot >= 3 && player.weapon.Contains(19) && player.weapon.Contains(20) && player.weapon.Contains(21) && pressedonly != false)
			{
				// Needs all of 19, 20 and 21 somewhere in player.weapon plus a press. No ammo is
				// charged on this path.
				execute = true;

				player.lockedframes = 40;
				player.shotdelay = 120;

				new Satan();
			}
			// holy weapons combined = god laser
			else if (slot >= 3 && player.weapon.Contains(26) && player.weapon.Contains(27) && player.weapon.Contains(28) && pressedonly != false)
			{
				execute = true;

				// While the cutscene master is an Aekros, the laser fires only if chargemeter is
				// exactly 1. Otherwise chargeflash is set to 1 and execute stays false. The error
				// sound is played before the meter is checked.
				if ((CutsceneMaster is Aekros))
				{
					Sound.Play("error", 1, 0);
					execute = false;
					if ((CutsceneMaster as Aekros).chargemeter == 1)
					{
						execute = true;
					}
					else
					{
						(CutsceneMaster as Aekros).chargeflash = 1;
					}
				}
				if (execute)
				{
					player.lockedframes = 40;
					player.shotdelay = 120;

					new GodLaser();
				}
			}
			// normal shot
			else
			{
				//Single weapon shot from one slot
				if (slot < 3)
				{
					// An expired combo timer restarts the sword swipe count before any single
					// shot.
					if (player.combotimer <= 0)
					{
						player.swordswipenum = 0;
					}
					//No weapon in the slot: fire the basic beam
					if (type[0] == -1 && pressedonly != false && player.Powerup(9) == false)
					{
						// An empty slot (-1) without powerup 9 fires the basic beam. This bypasses
						// GetRemainingShots and charges no ammo. Its use is recorded at index 10.
						new BokiBeam();

						execute = true;
						player.lockedframes = 25;
						weapongridboki.IncreaseUses(new int[] { 10 });
						firedshot = true;
						player.ResetLastPlayerShotTime();
					}
					else if (GetRemainingShots(slot) > 0 || player.Powerup(9) != false)
					{
						// Powerup 9 bypasses the remaining-shots check. norapidfireset marks that
						// the type 17 input produced the Hadoken rather than the Shoryuken, and
						// the type 17 check after bookkeeping reads it.
						bool norapidfireset = false; //set when hadoken is fired

						//B-boki stuff
						if (player.Powerup(9) != false && (type[0] <= 9 && type[0] >= -1))
						{
							// With powerup 9, every type from -1 to 9 is handed to UpgradeShot,
							// and its return becomes execute. None of the per-type branches below
							// run for those types.
							execute = UpgradeShot(player, slot, type[0], pressedonly);
						}
						else if (type[0] == 0 && pressedonly != false)
						{
							new ForceB();
							// ammousageboki is indexed by type + 1, so index 0 holds the cost of
							// the empty slot (-1). The same offset appears in every branch and in
							// the combined-shot cost.
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							weapongridboki.IncreaseUses(new int[] { 0 });
							execute = true;

						}
						else if (type[0] == 1 && (pressedonly != false || player.norapidfire == false))
						{
							// Also fires on held input while norapidfire is false. rapidfiretime
							// 10 spaces the repeats.
							new QuickB();
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							weapongridboki.IncreaseUses(new int[] { 1 });
							execute = true;
							player.rapidfiretime = 10;
						}
						else if (type[0] == 2 && pressedonly != false)
						{
							new ExplodeB();
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							weapongridboki.IncreaseUses(new int[] { 2 });
							execute = true;
						}
						else if (type[0] == 3 && pressedonly != false)
						{
							new SplitB();
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							weapongridboki.IncreaseUses(new int[] { 3 });
							execute = true;
						}
						else if (type[0] == 4 && pressedonly != false)
						{
							new WaveB();
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							weapongridboki.IncreaseUses(new int[] { 4 });
							execute = true;
						}
						else if (type[0] == 5 && pressedonly != false)
						{
							new LightningB();
							// Charges a fixed 24 instead of reading the cost table.
							UseAmmo(player, slot, 24);
							weapongridboki.IncreaseUses(new int[] { 5 });
							execute = true;
						}
						else if (type[0] == 6 && pressedonly != false)
						{
							new TornadoB();
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							weapongridboki.IncreaseUses(new int[] { 6 });
							execute = true;
						}
						else if (type[0] == 7 && pressedonly != false)
						{
							new RemoteB();
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							weapongridboki.IncreaseUses(new int[] { 7 });
							execute = true;
						}
						else if (type[0] == 8 && pressedonly != false)
						{
							new BounceB();
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							weapongridboki.IncreaseUses(new int[] { 8 });
							execute = true;
						}
						else if (type[0] == 9 && pressedonly != false)
						{
							new PlasmaB();
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							weapongridboki.IncreaseUses(new int[] { 9 });
							execute = true;
						}

						//B-boki EX stuff
						else if (type[0] == 10 && pressedonly != false)
						{
							// Mod 2 costs double ammo here, and the bookkeeping below also doubles
							// its shot delay.
							new PlayerEnemyShot(typeof(YinimroGear), player.weaponmod[slot]);
							(execute) = true;

							if(player.weaponmod[slot] == 2) //left move forwards but also more ammo used
							{
								UseAmmo(player, slot, ammousageboki[type[0] + 1] * 2);
							}
							else //otherwise use normal ammo
							{
								UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							}
						}
						else if (type[0] == 11 && pressedonly != false)
						{
							new Whip(player.weaponmod[slot]);
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							(execute) = true;
						}
						else if (type[0] == 12 && pressedonly != false) // spawn shots
						{
							new EnemySpawnShot(0);
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							(execute) = true;
						}
						else if (type[0] == 13 && pressedonly != false) // spawn shots
						{
							new EnemySpawnShot(1);
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							(execute) = true;
						}
						else if (type[0] == 14 && (pressedonly != false || player.norapidfire == false)) // reflector plane
						{
							PlayerReflector pr = new PlayerReflector();
							// The reflector instance is passed to UseAmmo, unlike the other shots.
							UseAmmo(player, slot, ammousageboki[type[0] + 1], pr);
							(execute) = true;
							player.rapidfiretime = 10;
						}
						else if (type[0] == 15 && pressedonly != false) // nova
						{
							// Init is called explicitly on this shot before the screen flash.
							var pes = new PlayerEnemyShot(typeof(DisaroNova), 121);
							pes.Init();
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							ScreenFlash(0.5f, 80);
							(execute) = true;
						}
						else if (type[0] == 16 && pressedonly != false) // thunder
						{
							new EnemySpawnShot(2);
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							(execute) = true;
						}

						//+F-boki EX stuff
						else if (type[0] == 17 && pressedonly != false && player.onground != false && (player.WasInput(new Player.DPad[] { Player.DPad.D, Player.DPad.DR, Player.DPad.R }) != false || player.WasInput(new Player.DPad[] { Player.DPad.D, Player.DPad.R }) != false))
						{
							// Reached only on the ground, with a recorded down, down-right, right
							// or down, right input. Without that input the next branch fires the
							// Shoryuken instead. The delay of 40 set here survives, because the
							// bookkeeping skips the table delay for type 17.
							norapidfireset = true;

							new PlayerEnemyShot(typeof(Hadoken), player.weaponmod[slot]);
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							(execute) = true;
							player.shotdelay = 40;
						}
						else if (type[0] == 17 && pressedonly != false)
						{
							new Shoryuken(player.weaponmod[slot]);
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							(execute) = true;
						}
						else if (type[0] == 18 && pressedonly != false)
						{
							// execute ends false, so the bookkeeping block never runs for this
							// weapon. That is why its use is counted here rather than below.
							new AstralBlade(player, AstralBlade.SwordTypeOverride.None, -1);
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							//Use up the weapon use for this specific weapon (increase the use of slot 19)
							weapongridboki.IncreaseUses(new int[] { type[0] + 1 });
							(execute) = false;
						}

						//=W-boki EX stuff
						//underworld fire
						else if (type[0] == 19 && (pressedonly != false || player.norapidfire == false))
						{
							new UnderworldFire();
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							(execute) = true;
							player.rapidfiretime = 10;
						}
						else if (type[0] == 20 && pressedonly != false) // accursed claw
						{
							new AccursedClaw();
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							(execute) = true;
							player.rapidfiretime = 10;
						}
						else if (type[0] == 21 && pressedonly != false) // profane edict
						{
							new ProfaneEdict();
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							(execute) = true;
							player.rapidfiretime = 10;
						}

						//#E-book stuff
						else if (type[0] == 22 && pressedonly != false) // exchikkalibur
						{
							// weaponmod is cast straight to the blade's WType enum, so mod values
							// must match that enum.
							new ExchikkaliburWeapon(player, (ExchikkaliburWeapon.WType)player.weaponmod[slot]);
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							(execute) = true;
							player.rapidfiretime = 10;
						}
						else if (type[0] == 23 && pressedonly != false) // scythe
						{
							new Scythe();
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							(execute) = true;
						}
						else if (type[0] == 24 && pressedonly != false) // nature bomb
						{
							new NatureBomb((int)player.weaponmod[slot]);
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							(execute) = true;
						}
						else if (type[0] == 25 && pressedonly != false) // pentacle
						{
							new Pentacle();
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							(execute) = true;
						}
						else if (type[0] == 26 && pressedonly != false) // holy stuff
						{
							new Holy1();
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							(execute) = true;
							player.rapidfiretime = 10;
						}
						else if (type[0] == 27 && (pressedonly != false || player.norapidfire == false)) // holy laser
						{
							new Holy2();
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							(execute) = true;
							player.rapidfiretime = 10;
						}
						else if (type[0] == 28 && pressedonly != false) // holy crystal
						{
							new Holy3(player);
							UseAmmo(player, slot, ammousageboki[type[0] + 1]);
							(execute) = true;
							player.rapidfiretime = 10;
						}

						//Bookkeeping after a shot was fired
						if (execute)
						{
							// For types 10 and up, use is recorded at type + 1 and the shot delay
							// is read from shotdelayEXBoki[type - 10]. Example: type 15 records
							// index 16 and reads delay entry 5. Types 0–9 recorded their use at
							// index type inside their own branch.
							player.ResetLastPlayerShotTime();

							if (type[0] >= 10) //anything NOT buster in slot 0
							{
								weapongridboki.IncreaseUses(new int[] { type[0] + 1 });

								if (type[0] != 17) //unless its a F-boki weapon
								{
									player.shotdelay = shotdelayEXBoki[type[0] - 10];
								}

								// Must follow the table assignment above, because the doubling
								// multiplies whatever delay was just set.
								if (type[0] == 10 && player.weaponmod[slot] == 2) //left move forwards, player has more shot delay
								{
									player.shotdelay *= 2;
								}
							}
							// Common to every single-slot shot that left execute true. It shows
							// the single-shot ammo display for 120 frames, re-enables rapid fire
							// and locks 25 frames.
							firedshot = true;
							player.ammodisplaycomboshot = false;
							player.ammodisplaytime = 120;

							player.norapidfire = false;
							player.lockedframes = 25;

							//Savants spin kick
							if (type[0] == 23)
							{
								// Spin kick: animation 34 is forced from frame 1, and execute is
								// cleared so the caller does nothing further.
								player.SetPlayerAnim(34, true);
								player.frame = 1;
								execute = false;
							}

							//Mechanical Reflector
							if (type[0] == 14)
							{
								// The shoot state is held across SetPlayerAnim and written back,
								// then SetShootState receives the frame saved at entry. Animation
								// 12 is used in the air and 8 on the ground.
								Player.ShootState holdstate = player.shootState;
								if (player.onground == false)
								{
									player.SetPlayerAnim(12, true);
								}
								else
								{
									player.SetPlayerAnim(8, true);
								}
								execute = false;

								player.shootState = holdstate;
								((Boki)player).SetShootState(prevanim);
							}

							//Tornado -- locked arm animation while firing
							if (type[0] == 6 && player.Powerup(9) == false)
							{
								// Only without powerup 9, since powered tornado shots go through
								// UpgradeShot. The same hold-and-restore as the reflector applies,
								// with animation 10 on the ground and 14 in the air.
								Player.ShootState holdstate = player.shootState;

								if (player.onground != false)
								{
									player.SetPlayerAnim(10, true);
								}
								else
								{
									player.SetPlayerAnim(14, true);
								}

								execute = false;
								player.shootState = holdstate;
								((Boki)player).SetShootState(prevanim);
							}

							//Shoryuuken
							if (type[0] == 17 && norapidfireset == false) //17 E boki shoryuuken has no normal steering - just upw
							{
								// Only the Shoryuken clears execute. The Hadoken keeps it because
								// norapidfireset was set.
								execute = false;
							}

							//Astral blade
							if (type[0] == 18) //no autoshot no rapidfire
							{
								execute = false;
							}

							//Nova - no rapidfire
							if (type[0] == 15) //no autoshot no rapidfire
							{
								execute = false;
							}
						}
					}
				}
				else if (pressedonly != false || (type.Contains(1) != false && player.norapidfire == false))
				{
					// Reached only for slot 3 or more when no special matched. Fewer than two
					// distinct 0–9 types leaves execute false and does nothing.
					if (shotems > 1)
					{
						player.ResetLastPlayerShotTime();

						if (type.Contains(1) != false && player.norapidfire == false) //rapid fire double: second pause timer
						{
							player.rapidfiretime = 10;
						}
						if (player.combotimer <= 0)
						{
							player.swordswipenum = 0;
						}
						// At three or more sword swipes nothing fires and execute stays false.
						if (player.swordswipenum < 3)
						{
							player.norapidfire = false;

							// The cost is worked out once and charged to every contributing slot
							// below. morelikeammore counts slots 0–2 with a 0–9 type, duplicates
							// included, unlike shotems.
							int totalammo = GetAmmoForCombinedShotBoki();

							int morelikeammore = 0;

							for (int q = 0; q < 3; q++)
							{
								if (player.weapon[q] >= 0 && player.weapon[q] < 10)
								{
									morelikeammore++;
								}
							}

							bool noplayeranim = false;

							if (morelikeammore > 1)
							{
								//increase number of uses on all weapons shot
								int[] actuallyshottypes = new int[4];

								// player.weapon is read at indexes 0–3 below and copied into a
								// four-element array, so it holds four entries. The fourth copy is
								// then replaced with -1.
								player.weapon.CopyTo(actuallyshottypes, 0);
								//bonus energy blade shot type
								actuallyshottypes[3] = -1;

								// Types 10 and up are blanked to -1, so only types 0–9 reach the
								// spawner and the use counter.
								for (int q = 0; q < 4; q++)
								{
									if (actuallyshottypes[q] >= 10)
									{
										actuallyshottypes[q] = -1;
									}
								}
								RemoveDuplicates(actuallyshottypes);

								// For each shot type this takes the mod of the last slot, scanning
								// 0–3, that holds that type. Entries of -1 take the mod of the
								// last empty slot.
								int[] theirmods = new int[4];
								for (int q = 0; q < 4; q++)
								{
									int checkshottype = actuallyshottypes[q];
									for (int w = 0; w < 4; w++)
									{
										if (player.weapon[w] == checkshottype)
										{
											theirmods[q] = player.weaponmod[w];
										}
									}
								}

								// The spawner is given the types, their mods and the types again.
								// Afterwards its noincreaseuses, noplayeranim and
								// overrideplayeranim fields are read to steer the rest of this
								// branch.
								CombinedShotSpawnerBokiDelay comspawn = new CombinedShotSpawnerBokiDelay(actuallyshottypes, theirmods, actuallyshottypes);
								if (comspawn.noincreaseuses == false)
								{
									weapongridboki.IncreaseUses(actuallyshottypes);
								}

								// Each of slots 0–2 holding a 0–9 type pays the full combined
								// cost. Example: weapons {1, 1, 5} charge all three slots.
								for (int q = 0; q < 3; q++)
								{
									if (player.weapon[q] >= 0 && player.weapon[q] < 10)
									{
										UseAmmo(player, q, totalammo, true, true);
									}
								}

								player.SetPlayerColor(player.weapon[player.currentweapon], player.weaponmod[player.currentweapon]);

								player.ammodisplaycomboshot = true;
								player.ammodisplaytime = 120;
								// Any weapon-name display still running is cut to 0 while the
								// combo ammo display shows for 120 frames.
								if (player.weapondisplaytime > 0)
								{
									player.weapondisplaytime = 0;
								}

								//overrides for playeranim
								//overrides for firedshot
								if (comspawn.noplayeranim)
								{
									noplayeranim = true;

									if (comspawn.overrideplayeranim >= 0)
									{
										Player.ShootState holdstate = player.shootState;
										player.SetPlayerAnim(comspawn.overrideplayeranim, true);

										player.shootState = holdstate;
										((Boki)player).SetShootState(prevanim);
									}
								}

								firedshot = true;
							}
							// execute is true whenever the swipe limit allowed the attempt. It is
							// cleared only when the spawner asked for no player animation.
							execute = true;	

							if (noplayeranim)
							{
								execute = false;
							}
						}
					}
				}
			}
			return execute;
		}
		/// <summary>
		/// Adds the cost of each deduplicated weapon below 10, including -1. Only types 0–9 count
		/// toward shotsused and are flagged in containedshots, shifted by one. containedshots[0] is
		/// always true, so a -1 in an ammocases row always matches. Illustration: costs 6 and 10
		/// for two types plus 0 for an empty slot give (6 + 10 + 0) / 2 = 8.
		/// </summary>
		public static int GetAmmoForCombinedShotBoki()
		{
			int[] rearrangedweapons = RemoveDuplicates(player.weapon);

			float totalammo = 0;
			int shotsused = 0;

			bool[] containedshots = new bool[Main.numweapons + 1];
			containedshots[0] = true;

			for (int q = 0; q < rearrangedweapons.Length; q++)
			{
				if (rearrangedweapons[q] < 10)
				{

					if (rearrangedweapons[q] >= -1)
					{
						totalammo += ammousageboki[rearrangedweapons[q] + 1];
					}
					if (rearrangedweapons[q] >= 0)
					{
						shotsused++;
						containedshots[rearrangedweapons[q] + 1] = true;
					}
				}
			}

			// This is a float division, so shotsused 0 gives infinity or NaN rather than throwing.
			// The shotsused ≤ 1 check below replaces that value.
			totalammo /= shotsused;

			// Type 1 divides the average by 1.5. Types 1 and 5 together override everything before
			// with a flat 7.
			if (containedshots[1 + 1] != false)
			{
				totalammo /= 1.5f;
			}
			if (containedshots[1 + 1] != false && containedshots[5 + 1] != false)
			{
				totalammo = 7;
			}

			// ammocasesboki has four columns per row: three type ids and a multiplier. Length / 4
			// is the row count. Every matching row multiplies in, so the multipliers stack.
			for (int q = 0; q < ammocasesboki.Length / 4; q++)
			{
				if (containedshots[(int)ammocasesboki[q, 0] + 1] && containedshots[(int)ammocasesboki[q, 1] + 1] && containedshots[(int)ammocasesboki[q, 2] + 1])
				{
					totalammo *= (float)ammocasesboki[q, 3];
				}
			}

			// One or no distinct type makes the cost one more than maxammo. The result is then
			// floored at 1 and truncated to int.
			if (shotsused <= 1)
			{
				totalammo = maxammo + 1;
			}

			if (totalammo < 1)
			{
				totalammo = 1;
			}

			return (int)totalammo;
		}
		/// <summary>
		/// Same pricing as the Boki version, but it reads the savant tables and has no type 1
		/// divisor. Types 6 and 7 together force a base of 5 before the table multipliers.
		/// </summary>
		public static int GetAmmoForCombinedShotSavant()
		{
			int[] rearrangedweapons = RemoveDuplicates(player.weapon);

			float totalammo = 0;
			int shotsused = 0;

			bool[] containedshots = new bool[Main.numweapons + 1];
			containedshots[0] = true;

			for (int q = 0; q < rearrangedweapons.Length; q++)
			{
				if (rearrangedweapons[q] < 10)
				{
					if (rearrangedweapons[q] >= -1)
					{
						totalammo += ammousagesavant[rearrangedweapons[q] + 1];
					}
					if (rearrangedweapons[q] >= 0)
					{
						shotsused++;
						containedshots[rearrangedweapons[q] + 1] = true;
					}
				}
			}

			totalammo /= shotsused;

			if (containedshots[6 + 1] != false && containedshots[7 + 1] != false)
			{
				totalammo = 5;
			}

			for (int q = 0; q < ammocasessavant.Length / 4; q++)
			{
				if (containedshots[(int)ammocasessavant[q, 0] + 1] && containedshots[(int)ammocasessavant[q, 1] + 1] && containedshots[(int)ammocasessavant[q, 2] + 1])
				{
					totalammo *= (float)ammocasessavant[q, 3];
				}
			}

			if (shotsused <= 1)
			{
				totalammo = maxammo + 1;
			}

			if (totalammo < 1)
			{
				totalammo = 1;
			}

			return (int)totalammo;
		}

		/// <summary>
		/// Each particle's Update runs as many times as GetLoopsInTimeshift returns for its
		/// position, which may be zero. The bound is re-read after every step, so a particle that
		/// moves can change its own step count. With onlyhiteffects, only hit effects step and no
		/// camera shift is applied, but deleted particles of every kind are still removed.
		/// </summary>
		public static void UpdateParticles(bool includespecials, bool onlyhiteffects)
		{
			Particle particle;


			for (int q = particles.Count - 1; q >= 0; q--)
			{
				particle = particles[q];

				if (particle.isHitEffect || !onlyhiteffects)
				{
					// Same step, camera-shift and removal pattern as the other 2D lists in this
					// method.
					for (int i = 0; i < GetLoopsInTimeshift(particle.position, false); i++)
					{
						particle.Update();
					}
				}

				if (onlyhiteffects == false)
				{
					particle.position.X += cameramove;
				}
				if (particle.delete)
				{
					particles.RemoveAt(q);
				}
			}
			for (int q = particlesunder.Count - 1; q >= 0; q--)
			{
				particle = particlesunder[q];

				if (particle.isHitEffect || !onlyhiteffects)
				{
					for (int i = 0; i < GetLoopsInTimeshift(particle.position, false); i++)
					{
						particle.Update();
					}
				}

				if (onlyhiteffects == false)
				{
					particle.position.X += cameramove;
				}
				if (particle.delete)
				{
					particlesunder.RemoveAt(q);
				}
			}
			for (int q = particlesdistort.Count - 1; q >= 0; q--)
			{
				particle = particlesdistort[q];

				if (particle.isHitEffect || !onlyhiteffects)
				{
					for (int i = 0; i < GetLoopsInTimeshift(particle.position, false); i++)
					{
						particle.Update();
					}
				}

				if (onlyhiteffects == false)
				{
					particle.position.X += cameramove;
				}
				if (particle.delete)
				{
					particlesdistort.RemoveAt(q);
				}
			}
			for (int q = particlescolor.Count - 1; q >= 0; q--)
			{
				particle = particlescolor[q];

				if (particle.isHitEffect || !onlyhiteffects)
				{
					for (int i = 0; i < GetLoopsInTimeshift(particle.position, false); i++)
					{
						particle.Update();
					}
				}

				if (onlyhiteffects == false)
				{
					particle.position.X += cameramove;
				}
				if (particle.delete)
				{
					particlescolor.RemoveAt(q);
				}
			}
			for (int q = particlesalpha.Count - 1; q >= 0; q--)
			{
				particle = particlesalpha[q];

				if (particle.isHitEffect || !onlyhiteffects)
				{
					for (int i = 0; i < GetLoopsInTimeshift(particle.position, false); i++)
					{
						particle.Update();
					}
				}

				if (onlyhiteffects == false)
				{
					particle.position.X += cameramove;
				}
				if (particle.delete)
				{
					particlesalpha.RemoveAt(q);
				}
			}
			for (int q = particlesalphaunder.Count - 1; q >= 0; q--)
			{
				particle = particlesalphaunder[q];

				if (particle.isHitEffect || !onlyhiteffects)
				{
					for (int i = 0; i < GetLoopsInTimeshift(particle.position, false); i++)
					{
						particle.Update();
					}
				}

				if (onlyhiteffects == false)
				{
					particle.position.X += cameramove;
				}
				if (particle.delete)
				{
					particlesalphaunder.RemoveAt(q);
				}
			}
			for (int q = particleswater.Count - 1; q >= 0; q--)
			{
				particle = particleswater[q];

				if (particle.isHitEffect || !onlyhiteffects)
				{
					for (int i = 0; i < GetLoopsInTimeshift(particle.position, false); i++)
					{
						particle.Update();
					}
				}

				if (onlyhiteffects == false)
				{
					particle.position.X += cameramove;
				}
				if (particle.delete)
				{
					particleswater.RemoveAt(q);
				}
			}
			for (int q = particleshockwave.Count - 1; q >= 0; q--)
			{
				particle = particleshockwave[q];

				if (particle.isHitEffect || !onlyhiteffects)
				{
					for (int i = 0; i < GetLoopsInTimeshift(particle.position, false); i++)
					{
						particle.Update();
					}
				}

				if (onlyhiteffects == false)
				{
					particle.position.X += cameramove;
				}
				if (particle.delete)
				{
					particleshockwave.RemoveAt(q);
				}
			}
			// Special particles are stepped only when includespecials is set.
			if (includespecials)
			{
				ParticleSp particle_;
				for (int q = particlesspecial.Count - 1; q >= 0; q--)
				{
					particle_ = particlesspecial[q];

					if (particle_.isHitEffect || !onlyhiteffects)
					{
						for (int i = 0; i < GetLoopsInTimeshift(particle_.position, false); i++)
						{
							particle_.Update();
						}
					}

					if (onlyhiteffects == false)
					{
						particle_.position.X += cameramove;
						// Both endpoints are shifted, so the particle keeps its shape as the
						// camera scrolls.
						particle_.position2.X += cameramove;
					}
					if (particle_.delete)
					{
						particlesspecial.RemoveAt(q);
					}
				}
			}
			ParticlePart particlepart_;
			for (int q = particlesparts.Count - 1; q >= 0; q--)
			{
				particlepart_ = particlesparts[q];

				if (onlyhiteffects == false)
				{
					// Enemy parts are never stepped or shifted during a hit-effects-only pass, but
					// removal still runs. Each removal adds one explosion to Scoring.
					for (int i = 0; i < GetLoopsInTimeshift(particlepart_.position, false); i++)
					{
						particlepart_.Update();
					}
					particlepart_.position.X += cameramove;
				}
				if (particlepart_.delete)
				{
					particlesparts.RemoveAt(q);
					Scoring.IncreaseExplosions(1);
				}
			}
			Particle3D particle3d_;
			for (int q = particle3d.Count - 1; q >= 0; q--)
			{
				particle3d_ = particle3d[q];
				if (onlyhiteffects == false)
				{
					// 3D particles are not stepped here: they are only shifted with the camera and
					// removed once flagged.
					particle3d_.position.X += cameramove;
				}
				if (particle3d_.delete)
				{
					particle3d.RemoveAt(q);
				}
			}
		}
		/// <summary>
		/// Empty; 3D particles receive no stepping from this method.
		/// </summary>
		public static void UpdateParticles3D()
		{

		}
		/// <summary>
		/// Draws without the vertical camera offset.
		/// </summary>
		public static void DrawParticles(SpriteBatch spriteBatch, List<Particle> list)
		{
			DrawParticles(spriteBatch, list, false);
		}
		/// <summary>
		/// Index 0 of each offset array is always 0, which is the normal draw. Outside Mission
		/// mode, offset 1 is -playwidth when the sprite extends past the right edge, and offset 2
		/// is +playwidth past the left edge. Example: playwidth 800, X 790 and linearscale 1 reach
		/// 822, so a copy is also drawn at X -10. A negative origin X means the centre of rect is
		/// used.
		/// </summary>
		public static void DrawParticles(SpriteBatch spriteBatch, List<Particle> list, bool cameraoffset)
		{
			if (bigtransitionactive)
			{
				return;
			}

			int[] screenoffsetx = new int[3];
			int[] screenoffsety = new int[3];
			// Under an Orzinav cutscene master, only particles owned by that master are drawn.
			bool isorzinav = (CutsceneMaster is Orzinav);

			for (int i = 0; i < list.Count; i++)
			{
				if (isorzinav == false || list[i].owner == CutsceneMaster)
				{
					if (list[i].draw || gamemode == GameMode.MainMenu)
					{

						if (gamemode != GameMode.Mission)
						{
							if (list[i].wrap && list[i].position.X + (list[i].linearscale * 32) > playwidth)
							{
								screenoffsetx[1] = -playwidth;
							}
							else
							{
								screenoffsetx[1] = 0;
							}

							if (list[i].wrap && list[i].position.X - (list[i].linearscale * 32) < 0)
							{
								screenoffsetx[2] = playwidth;
							}
							else
							{
								screenoffsetx[2] = 0;
							}

							if (loopvertically)
							{
								if (list[i].wrap && list[i].position.Y + (list[i].linearscale * 32) > playheight + cameray)
								{
									screenoffsety[1] = -playheight;
								}
								else
								{
									screenoffsety[1] = 0;
								}

								if (list[i].wrap && list[i].position.Y - (list[i].linearscale * 32) < 0 + cameray)
								{
									screenoffsety[2] = playheight;
								}
								else
								{
									screenoffsety[2] = 0;
								}
							}
						}

						int verticalloops = 0;
						if (loopvertically)
						{
							verticalloops = 1;
						}

						// With vertical looping, rows 0–2 are tried, and rows 1 and 2 are drawn
						// only when their offset is nonzero. Without it only row 0 is drawn.
						// cameraoffset subtracts cameray from every copy.
						for (int p = 0; p <= verticalloops * 2; p++)
						{
							for (int q = 0; q < 3; q++)
							{
								if (screenoffsetx[q] != 0 || q == 0)
								{
									if (!loopvertically || screenoffsety[p] != 0 || p == 0)
									{
										spriteBatch.Draw(list[i].texture, list[i].position + new Vector2(screenoffsetx[q], (cameraoffset ? -cameray : 0) + screenoffsety[p]), list[i].rect, list[i].color, list[i].angle, list[i].origin.X >= 0 ? list[i].origin : new Vector2(list[i].rect.Width / 2, list[i].rect.Height / 2), list[i].scale, list[i].flip, 0);
									}
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Draws only the layer asked for. Under an Orzinav master it draws no 3D particles at all,
		/// unlike the 2D lists, which filter by owner.
		/// </summary>
		public void DrawParticles3D(bool backLayer)
		{
			if (bigtransitionactive)
			{
				return;
			}
			if (CutsceneMaster is Orzinav)
			{
				return;
			}

			foreach (Particle3D particle in particle3d)
			{
				if (particle.backLayer == backLayer)
				{
					particle.Draw(effect3d, cameramatrix, spriteBatch, Vector2.Zero);
				}
			}
		}
		/// <summary>
		/// Draws only particles on the given layer. Horizontal wrap works as in DrawParticles but
		/// measures with scale.X * 32. With vertical looping, each wanted column is drawn at rows
		/// -1, 0 and 1 × playheight without testing the edge.
		/// </summary>
		public void DrawParticlesSpecial(int layer)
		{
			if (bigtransitionactive)
			{
				return;
			}
			int[] screenoffsetx = new int[3];
			Vector2 vect = new Vector2();

			vect.X = 32;
			vect.Y = 32;

			bool isorzinav = (CutsceneMaster is Orzinav);
			foreach (ParticleSp particle in particlesspecial)
			{
				if (particle.layer == layer)
				{
					if (isorzinav == false || particle.owner == CutsceneMaster)
					{
						if (gamemode != GameMode.Mission)
						{
							if (particle.wrap && particle.position.X + (particle.scale.X * 32) > playwidth)
							{
								screenoffsetx[1] = -playwidth;
							}
							else
							{
								screenoffsetx[1] = 0;
							}

							if (particle.wrap && particle.position.X - (particle.scale.X * 32) < 0)
							{
								screenoffsetx[2] = playwidth;
							}
							else
							{
								screenoffsetx[2] = 0;
							}
						}

						int verticalloops = 0;
						if (Main.loopvertically)
						{
							verticalloops = 1;
						}

						for (int p = -verticalloops; p <= verticalloops; p++)
						{
							for (int q = 0; q < 3; q++)
							{
								if (screenoffsetx[q] != 0 || q == 0)
								{
									particle.Draw(spriteBatch, particle.texture, new Vector2(screenoffsetx[q], p * playheight));
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Each part is flagged by the first of isDayelo, huechange and isFriendly that holds, into
		/// entries 0, 1 and 2 of the returned array. Entries 3–6 are never set. A negative type
		/// draws only parts with none of these flags. Types 0–2 draw only parts of that class,
		/// using the same precedence.
		/// </summary>
		public bool[] DrawEnemyParts(int type)
		{
			Vector2 vect = new Vector2();

			vect.X = 32;
			vect.Y = 32;

			int[] screenoffsetx = new int[3];

			bool[] typezfound = new bool[7];
			bool execute;

			foreach (ParticlePart particle in particlesparts)
			{
				execute = true;
				if (particle.isDayelo)
				{
					typezfound[0] = true;
					execute = false;
				}
				else if (particle.huechange)
				{
					typezfound[1] = true;
					execute = false;
				}
				else if (particle.isFriendly)
				{
					typezfound[2] = true;
					execute = false;
				}

				if (type >= 0)
				{
					execute = (type == 0 && particle.isDayelo) || (type == 1 && !particle.isDayelo && particle.huechange) || (type == 2 && !particle.isDayelo && !particle.huechange && particle.isFriendly);
				}

				if (execute)
				{	
					// Horizontal wrap uses half of rect's width, and there is no vertical copy for
					// enemy parts.
					if (gamemode != GameMode.Mission)
					{
						if (particle.position.X + particle.rect.Width / 2 > playwidth)
						{
							screenoffsetx[1] = -playwidth;
						}
						else
						{
							screenoffsetx[1] = 0;
						}
						if (particle.position.X - particle.rect.Width / 2 < 0)
						{
							screenoffsetx[2] = playwidth;
						}
						else
						{
							screenoffsetx[2] = 0;
						}
					}

					for (int q = 0; q < 3; q++)
					{
						if (screenoffsetx[q] != 0 || q == 0)
						{
							particle.Draw(spriteBatch, enemyparts, new Vector2(screenoffsetx[q], 0));
						}
					}
				}
			}

			// Reports which flagged classes exist in the list, whichever type was drawn.
			return typezfound;
		}
	}
}
