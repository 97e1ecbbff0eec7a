/*
 * Turns a numeric enemy type and subtype into a concrete Enemy subclass and adjusts the result for
 * game mode, hardmode options, terrain, the shared nextversion counter and Randomized play.
 * SpawnAuto first rewrites type and subtype, then builds an enemy in a retry loop. The loop
 * watches the static enemies list and stops once its count changes, or after 50 tries. It then
 * sets threat, score, health and, when Randomized, a weapon drop chosen by SetRandomDrop. The rest
 * of the class sets up hit points and drop chances, orders enemies, manages the bottom draw layer
 * and swaps a despawned Dayelo into a DayeloTransform.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace kitty
{
	public partial class Main : Microsoft.Xna.Framework.Game
	{
		public partial class Enemy
		{
			/// <summary>
			/// The differences between Enemy.SpawnAuto and Main.SpawnAuto is that Main.SpawnAuto only spawns the enemies actually being spawned by hordes or leveleditor but Enemy.SpawnAuto can be used for specific adjustments, i.e. DayeloSplit spawning is a Yol hardmode replacement.
			/// Another thing is that it will put it in enemies only if enemies is before executing enemygroup.update(). Or else it will be stuck forever.
			/// I know that's confusing so I implied that this was only for community use, because I don't know how to put warnings on the description.
			/// </summary>
			public static Enemy SpawnAuto(int type, int subtype, int newthreat, Vector2 position, bool usepos, bool isDayelo)
			{
				// In Mission mode a type 1, subtype 0 spawn with nextversion 2 becomes subtype 4,
				// and nextversion is set back to 0. As a result, prevnextversion reads 0 and the
				// score multiplier stays 1.
				if(type == 1 && subtype == 0 && nextversion == 2 && gamemode == GameMode.Mission)
				{
					subtype = 4;
					nextversion = 0;
				}

				// Taken after the Mission reset above and before the loop; it picks the score
				// multiplier further down, while the boss check reads nextversion directly.
				int prevnextversion = nextversion;

				if(hardmode)
				{
					// With the Element option, type 16 subtypes 0 and 1 swap, and type 9 maps
					// subtype 0 to 1 and 1 to 0.
					if(hardoptions.Contains("Element"))
					{
						if(type == 16 && (subtype == 0 || subtype == 1))
						{
							subtype = 1 - subtype;
						}
						if(type == 9)
						{
							subtype = 1 - subtype;
						}
					}
				}
				if(type == 5 && subtype == 0 && !isDayelo)
				{
					// WillTransform runs only when transformchancethrone is positive. A hit turns
					// the spawn into type 57, which builds a Gehligrukai with 1 as its second
					// constructor argument instead of 0.
					if(Gehligrukai.transformchancethrone > 0 && Gehligrukai.WillTransform(true))
					{
						type = 57;
						subtype = 0;
					}
				}
				// Outside Mission, a type 1, subtype 0 spawn with nextversion 2 becomes type 0.
				// Type 0 builds an Exchikke with subtype + 3, so the first constructor argument is
				// 4 on the listed terrains and 5 on any other.
				if(type == 1 && subtype == 0 && nextversion == 2 && gamemode != GameMode.Mission)
				{
					if(terrainType == TerrainType.Normal || terrainType == TerrainType.Cave || terrainType == TerrainType.Factory || terrainType == TerrainType.Volcano || terrainType == TerrainType.Forest)
					{
						type = 0;
						subtype = 1;
					}
					else
					{
						type = 0;
						subtype = 2;
					}
				}
				// Sets the shared hardmodeallowdelta flag from the type and subtype as they stand
				// here. It runs before the type 37 to 62 remap below, so a hardmode Exgal is
				// checked as type 37.
				if(nextversion >= HardModeAllowDelta(type, subtype))
				{
					hardmodeallowdelta = true;
				}
				else
				{
					hardmodeallowdelta = false;
				}
				// Snapshot of the list size. The loop below keeps building a new enemy until
				// enemies.Count() differs from it. If the count never changes, the loop gives up
				// after 50 builds and returns the last one.
				int enemyCount = enemies.Count();
				int security2 = 0;
				// Horizontal jitter: randomposx falls in [-100, 100], shifted by screenwidth half
				// the time. A spawn therefore lands within 100 pixels of the left or the right
				// edge. The + 1 is there because Next excludes its upper bound.
				int count = 100;
				Enemy result = new Enemy();
				if(type == 37 && hardmode)
				{
					type = 62;
				}
				while(enemies.Count() == enemyCount && security2 < 50)
				{
					security2++;
					int replacex = 0;
					if(rand.Next(0, 2) == 0)
					{
						replacex = screenwidth;
					}
					int randomposx = rand.Next(-count, count + 1) + replacex;
					int randomposy = playheight;
					// With lava water, the random vertical range tops out at waterlevel - 100 but
					// never below 100. For example, waterlevel 450 gives 350, and waterlevel 150
					// gives 100.
					if(waterIsLava) { randomposy = (int)Math.Max(waterlevel - 100f, 100f); }
					bool addnopenguin = false;
					// In Mission mode outside the database, types 58 to 61 and 65 are swapped
					// through enemytypes and enemysubtypes, each indexed at EnemyNames.Length plus
					// the type or the subtype. Because this sits inside the loop, the new type
					// stays in effect for later tries.
					if(gamemode == GameMode.Mission && !inDatabase)
					{
						if(type == 58 || type == 59 || type == 60 || type == 61 || type == 65)
						{
							type = Main.enemytypes[Main.EnemyNames.Length + type];
							subtype = Main.enemysubtypes[Main.EnemyNames.Length + subtype];
						}
					}

					// Each branch passes subtype first and 0 second, with two exceptions: type 16
					// passes 1 and then subtype, and type 57 passes subtype and then 1. When
					// usepos is false, a random point replaces position.
					if(type == 0)//Exchikke
					{
						result = new Exchikke(subtype + 3, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if(type == 1)//Exchikke
					{
						result = new Exchikke(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if(type == 16)//Exchikke
					{
						result = new Exchikke(1, subtype, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if(type == 2)//Waihnt
					{
						result = new Waihnt(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if(type == 3)//Leethee
					{
						result = new Leethee(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if(type == 15)//Leethee
					{
						result = new Leethee(subtype + 3, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if(type == 4)//Gomotra
					{
						result = new Gomotra(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if(type == 5)//Gehligrukai
					{
						result = new Gehligrukai(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false, isDayelo);
					}
					else if(type == 6)//Dayelo
					{
						result = new DayeloSplit(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if(type == 7)//Dayelo
					{
						result = new DayeloTeleport(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if(type == 8)//Dayelo
					{
						result = new DayeloTransform(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if(type == 9)//Yolomo
					{
						result = new Yolomo(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if(type == 10)//Yinimro
					{
						result = new Yinimro(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if(type == 11)//Hoagall
					{
						// Hoagall's random y stays 100 pixels away from both the top and
						// randomposy.
						result = new Hoagall(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(100, (int)(randomposy-100))), false);
					}
					else if(type == 13)//Uwk
					{
						result = new Uwk(subtype, 0, usepos ? position : new Vector2((float)randomposx, (float)rand.SafeNext(0, randomposy)), false);
					}
					else if(type == 14)//Inensi
					{
						// Inensi's random y runs from 50 to the smaller of randomposy and
						// waterlevel - 50.
						result = new Inensi(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(50, (int)Math.Min(randomposy, waterlevel - 50))), false);
					}
					else if (type == 18) //Pirhibyt
					{
						result = new Pirhibyt(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if (type == 19) //Penguin
					{
						result = new Penguin(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if (type == 20) //Thremnat
					{
						result = new Thremnat(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if (type == 21) //Desouck
					{
						result = new Desouck(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, (int)Math.Min(randomposy, waterlevel - 50))), false);
					}
					else if (type == 22) //Vopila
					{
						result = new Vopila(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if (type == 23) //Hixant
					{
						result = new Hixant(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
						// The Hixant sets up its own enemy only outside edit mode, so the editor
						// places a bare Hixant.
						if(editmode == false) { ((Hixant)result).CreateEnemy(false); }
					}
					else if (type == 24) //Krijyl
					{
						result = new Krijyl(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if (type == 25) //Tasbeht
					{
						result = new Tasbeht(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if (type == 26) //MagnaExchikke
					{
						result = new MagnaExchikke(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if (type == 27) //Konthet
					{
						result = new Konthet(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if (type == 28) //Maszylg
					{
						// Maszylg ignores the random point and uses (400, 300) when usepos is
						// false.
						result = new Maszylg(subtype, 0, usepos ? position : new Vector2(400, 300), false);
					}
					else if (type == 29) //Virs
					{
						result = new Virs(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if (type == 30) //Gertar
					{
						result = new Gertar(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if (type == 31) //Indmai
					{
						result = new Indmai(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if (type == 32) //Zerynex
					{
						result = new Zerynex(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if (type == 33) //Arikan
					{
						// A Savant player, or a database view asking for subtype 1, gets ArikanD
						// with subtype forced to 1. Every other case gets ArikanS with subtype 0.
						// The rewritten subtype then flows into typesub and the score lookup.
						if(player is Savant || (inDatabase && subtype == 1))
						{
							subtype = 1;
							result = new ArikanD(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(150, screenheight - 150)), false);
						}
						else
						{
							subtype = 0;
							result = new ArikanS(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(150, screenheight - 150)), false);
						}
					}
					else if (type == 34) //BKrijyl
					{
						result = new BurstKrijyl(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(50, screenheight - 150)), false);
					}
					else if (type == 35) //Konsoob
					{
						result = new Konsoob(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(0, randomposy)), false);
					}
					else if (type == 36) //Kumalo
					{
						result = new Kumalo(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(0, randomposy)), false);
					}
					else if (type == 37) //Exgal
					{
						result = new Exgal(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(0, randomposy)), false);
					}
					else if (type == 38) //Ulsev
					{
						result = new Ulsev(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(0, randomposy)), false);
					}
					else if (type == 39) //Lexem
					{
						result = new Lexem(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(0, randomposy)), false);
					}
					else if (type == 40) //Pokkaf
					{
						result = new Pokkaf(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(0, randomposy)), false);
					}
					else if (type == 41) //Dengrahx
					{
						result = new Dengrahx(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(0, randomposy)), false);
					}
					else if (type == 42) //Exchikkalibur
					{
						result = new Exchikkalibur(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(0, randomposy)), false);
					}
					else if (type == 44) //FortressVirs
					{
						result = new FortressVirs(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(0, randomposy)), false);
					}
					else if (type == 45)//Nabbel
					{
						result = new Nabbel(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(0, randomposy)), false);
					}
					else if (type == 46)//GigaDengrahx
					{
						result = new GigaDengrahx(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(0, randomposy)), false);
					}
					else if (type == 47)//Nebwaht
					{
						result = new Nebwaht(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(0, randomposy)), false);
					}
					else if (type == 48)//Orzinav
					{
						result = new Orzinav(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(0, randomposy)), false);
					}
					else if (type == 49)//Yolomacho
					{
						result = new Yolomacho(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(0, randomposy)), false);
					}
					else if (type == 50)//Philyk
					{
						result = new Philyk(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(0, randomposy)), false);
					}
					else if (type == 51)//Fwaffen
					{
						result = new Fwaffen(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(0, randomposy)), false);
					}
					else if (type == 52)//Vaerzet
					{
						result = new Vaerzet(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(0, randomposy)), false);
					}
					else if (type == 53)//Perbeg
					{
						result = new Perbeg(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(0, randomposy)), false);
					}
					else if (type == 54)//Greljant
					{
						result = new Greljant(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(0, randomposy)), false);
					}
					else if (type == 55)//Kazaader
					{
						result = new Kazaader(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(0, randomposy)), false);
					}
					else if (type == 56)//JumboExchikke
					{
						result = new JumboExchikke(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(0, randomposy)), false);
					}
					else if (type == 57)
					{
						result = new Gehligrukai(subtype, 1, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false, isDayelo);
					}
					else if (type == 58)
					{
						result = new Inkoyo(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if (type == 59)
					{
						result = new Pyphora(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if (type == 60)
					{
						result = new Eadrarm(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if (type == 61)
					{
						result = new AncientKrijyl(subtype, 0, usepos ? position : new Vector2(randomposx, rand.SafeNext(0, randomposy)), false);
					}
					else if (type == 62)
					{
						result = new Aekros(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(0, randomposy)), false);
					}
					else if (type == 63)
					{
						result = new Terebryll(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(0, randomposy)), false);
					}
					else if (type == 64)
					{
						result = new Ghemzaw(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(0, randomposy)), false);
					}
					else if (type == 65)
					{
						result = new Desibon(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(0, randomposy)), false);
					}
					else //Disaro
					{
						// Any type not matched above ends up here, including gaps such as 12, 17
						// and 43 and any type above 65. The random y is clamped to [0, waterlevel
						// - 50].
						result = new Disaro(subtype, 0, usepos ? position : new Vector2(randomposx, rand.Next(0, (int)Microsoft.Xna.Framework.MathHelper.Clamp(randomposy, 0, waterlevel - 50))), false);
					}
					result.threat = newthreat;
					// The stored type and subtype are the values after all remaps. Type 16 is then
					// rewritten to 1 after the score lookup.
					result.type = type;
					result.typesub = subtype;
					if(result.IsSuperPower(type, subtype))
					{
						result.israndomsuper = true;
					}
					// Nebwaht's typesub is forced to 0 whatever subtype was asked for.
					if (result is Nebwaht) { result.typesub = 0; } //I have to set Nebwaht because she would reset it.
					if (Randomized && !result.ignorerandomcolor) { result.huechange = false; }
					if (addnopenguin && result is Penguin)
					{
						(result as Penguin).nosetoption = true;
					}
					if (gamemode == GameMode.Mission)
					{
						result.deltalevel = 0.5f;
					}
					// Hit point changes stack in this order. A Mission version 3 enemy with 50 HP
					// doubles to 100, and if it is also a random super it gains 80 more, ending at
					// 180.
					if (result.version == 3 && gamemode == GameMode.Mission)
					{
						result.hitpointmax = result.hitpointmax * 2;
						result.hitpoints = result.hitpoints * 2;
					}
					if (result.israndomsuper)
					{
						result.hitpoints += 80;
						result.hitpointmax += 80;
					}
					// The multiplier comes from prevnextversion: 0 gives 1, 1 gives 2, 2 gives 3
					// and 3 gives 25. The table column is subtype % 3, so subtype 4 reads column
					// 1. The score is only ever raised, and never for a Hixant (type 23) or a
					// boss.
					if (type >= 0 && subtype >= 0)
					{
						int mod = 1;
						if (prevnextversion == 1)
						{
							mod = 2;
						}
						else if (prevnextversion == 2)
						{
							mod = 3;
						}
						else if (prevnextversion == 3)
						{
							mod = 25;
						}

						if (type != 23 && !result.isBoss && enemyscores[type, subtype % 3] * mod > result.score)
						{
							result.score = enemyscores[type, subtype % 3] * mod;
						}
						// Outside Mission, nextversion 3 makes this spawn a boss: it takes
						// healthbardisplay slot 0 and gets its name from GetName.
						if (nextversion == 3 && gamemode != GameMode.Mission)
						{
							healthbardisplay[0] = result;
							result.name = result.GetName();
							result.isBoss = true;
						}
					}
					// This runs after the score lookup, so a type 16 enemy is scored from row 16
					// but then reports itself as type 1.
					if (type == 16)
					{
						result.type = 1;
					}

					// Only Randomized enemies with a replaced shot or a random property get a
					// random drop. A random super is also offered weapon 109, but only if none is
					// on the field, the player lacks powerup 9 and no MiscPickup of type 9 exists.
					// Either way, willdropweapon is cleared for a random super.
					if (Randomized && (result.replacedshots.Length > 0 || result.GetRandomProperties().Count() > 0))
					{
						result.SetRandomDrop();
						if (result.israndomsuper)
						{
							bool alreadyhaspower = IsWeaponOnField(109);
							if (player.Powerup(9)) { alreadyhaspower = true; }
							for (int i = 0; i < kitty.Items.itempickups.Count(); i++)
							{
								if (kitty.Items.itempickups[i] is kitty.Items.MiscPickup && (kitty.Items.itempickups[i] as kitty.Items.MiscPickup).type == 9)
								{
									alreadyhaspower = true;
								}
							}
							if (alreadyhaspower == false)
							{
								result.weapondrop = 109;
							}
							result.willdropweapon = false;
						}
					}
				}

				// Returns the last enemy built, whether or not the enemies count changed.
				return result;
			}
			public void SetRandomDrop()
			{
				weapondropsub = 0;
				List<int> properties = GetRandomProperties();
				// The roll is uniform over all shots and properties together. Values below
				// replacedshots.Length pick a shot; higher values index the property list. For
				// example, with 2 shots and 3 properties, a roll of 3 picks properties[1].
				// SpawnAuto calls this only when at least one list is non-empty.
				int dropmod = Main.rand.Next(0, replacedshots.Length + properties.Count());
				if(dropmod >= replacedshots.Length)
				{
					weapondrop = properties[dropmod - replacedshots.Length];
				}
				else
				{
					// Drop strings hold either an id or an id, a dash and a sub value, split at
					// the first dash. For example, "22-3" gives drop 22 with sub 3.
					string basestr = GetRandShotInfo(GetRandShotId(replacedshots[dropmod], 0), RandShotInfoType.drop1);
					string basedropstr = GetRandShotInfo(GetRandShotId(replacedshots[dropmod], 0), RandShotInfoType.drop2);
					int basesub = 0;
					int basedropsub = 0;
					if(basestr.Contains('-'))
					{
						basesub = int.Parse(basestr.Substring(basestr.IndexOf('-') + 1));
						basestr = basestr.Substring(0, basestr.IndexOf('-'));
					}
					if(basedropstr.Contains('-'))
					{
						basedropsub = int.Parse(basedropstr.Substring(basedropstr.IndexOf('-') + 1));
						basedropstr = basedropstr.Substring(0, basedropstr.IndexOf('-'));
					}
					// When the second drop string is non-empty, it wins half the time; otherwise
					// the first string is parsed.
					if(basedropstr != "" && rand.Next(0, 2) == 0)
					{
						weapondrop = int.Parse(basedropstr);
						weapondropsub = basedropsub;
					}
					else
					{
						weapondrop = int.Parse(basestr);
						weapondropsub = basesub;
					}
					if(weapondrop == 22)
					{
						//Wyrotek firing pattern
						//0 - Shoot once, wait, pass 4 shots
						//1 - Shoot once, wait, pass 8 shots
						//2 - Shoot 12 shots with delays
						//3 - Shoot once, wait inbetween, pass 4 shots with big delays between
						//4 - Shoot 8 shots, pass 4, shoot 4
						weapondropsub = (Randomseed + type + enemytype + version) % 5;
						if(version == 3) { weapondropsub += 10; } //Mangekyou Wyrotek
                    }
                    if (weapondrop == 11)
                    {
                        //Spoffax diagonal beam
                        //0 - simultaneous steep spread 32 degrees
                        //1 - alternating steep spread 32 degrees
                        //2 - simultaneous steep spread 16 degrees
                        //3 - alternating steep spread 16 degrees
                        //4 - alternating steep spread 12 degrees and 20 speed
                        //5 - none
                        weapondropsub = (Randomseed + type + enemytype + version) % 6;
                        // Pattern 5 gets one second try with the seed doubled. For example, seed 4
                        // with the other three summing to 1 gives 5, then 9 % 6 = 3. The second
                        // try can still give 5.
                        if (weapondropsub == 5) { weapondropsub = (Randomseed * 2 + type + enemytype + version) % 6; }
                    }
                    if(weapondrop == 12)
                    {
                        //0, 1, 2 - Leelme, Aerowand, Energy Bow
                        int mod = (Randomseed + type + enemytype + version) % 3;
                        // Drop 12 is replaced by 12, 13 or 16, chosen by the same kind of seeded
                        // sum, taken mod 3.
                        int[] repshot = { 12, 13, 16 };
                        weapondrop = repshot[mod];
                    }
				}
				// Both branches end with the second drop cleared.
				weapondrop2 = -1;
			}
			
			/// <summary>
			/// The differences between Enemy.SpawnAuto and Main.SpawnAuto is that Main.SpawnAuto only spawns the enemies actually being spawned by hordes or leveleditor but Enemy.SpawnAuto can be used for specific adjustments, i.e. DayeloSplit spawning is a Yol hardmode replacement.
			/// Another thing is that it will put it in enemies only if enemies is before executing enemygroup.update(). Or else it will be stuck forever.
			/// I know that's confusing so I implied that this was only for community use, because I don't know how to put warnings on the description.
			/// </summary>
			public static Enemy SpawnAuto(string type, int subtype, int newthreat, Vector2 position, bool usepos)
			{
				// Linear search from index 1, so entry 0 never matches. A name that is not in
				// EnemyNames runs past the end and throws IndexOutOfRangeException. The index
				// found is passed to the integer SpawnAuto overload that takes five arguments.
				int t = 1;
				while(EnemyNames[t] != type) { t++; }
				return SpawnAuto(t, subtype, newthreat, position, usepos);
			}
			public virtual List<EnemyProperty> GetPropertyList()
			{
				// A Greljant always counts as interacting with platforms, and breaking spikes also
				// counts as immunity to spikes.
				return new List<EnemyProperty>
					{
						new EnemyProperty("Interacts with platforms", this.platformCollisionPoint.Length > 0 || this.breakplatforms || this is Greljant),
						new EnemyProperty("Breaks platforms", this.breakplatforms),
						new EnemyProperty("Immune to lava", lavaimmune),
						new EnemyProperty("Immune to spikes", spikeimmune || breakspikes),
						new EnemyProperty("Breaks spikes", breakspikes),
						new EnemyProperty("Immune to acid", acidimmune),
						new EnemyProperty("Interacts with Perbegs", interactWithPerbegs),
						new EnemyProperty("Immune to stomp", immunetostomp)
					};
			}
			public void Despawn()
			{
				// Both flags are set for every enemy. Only a Dayelo that isn't fake goes on to
				// build a DayeloTransform at the same position, carrying over health, drops,
				// threat, target status, score and dayeloVersion.
				spawning = true;
				delete = true;
				if(isDayelo && !isDayeloFake)
				{
					var e = new DayeloTransform(0, 0, this.position, false);
					e.hitpoints = this.hitpoints;
					e.weapondrop = this.weapondrop;
					e.ammodrop = this.ammodrop;
					e.healthchance = this.healthchance;
					e.ammochance = this.ammochance;
					e.willdropweapon = this.willdropweapon;
					e.threat = this.threat;
					e.isTarget = this.isTarget;
					e.score = this.score;
					e.version = this.dayeloVersion;
					TransformEffect(); //Spawn a transform effect. Not a death effect.
					nodeatheffect = true; //Disable death effect because Colwal wants to show off his mind powers... or not
					donotspawnitems = true; //Why replicate items? The effect is different.
					// When the despawning Dayelo has no health left, the replacement is killed at
					// once through its own Death.
					if(this.hitpoints <= 0) //If baka death cannon, execute enemy
					{
						e.Death();
					}
				}
			}
			public void DrawOnBottom()
			{
				// The drawOnBottom flag keeps the enemy from being added twice, and nothing is
				// added in edit mode. A Tasbeht goes to the end of enemiesbottomlayer; any other
				// enemy goes to the front.
				if(!drawOnBottom && !editmode)
				{
					drawOnBottom = true;
					if(this is Tasbeht)
					{
						enemiesbottomlayer.Add(this);
					}
					else
					{
						enemiesbottomlayer.Insert(0, this);
					}
				}
			}
			public void RemoveFromBottom()
			{
				// Removes the enemy only if DrawOnBottom added it, and clears the flag so
				// DrawOnBottom can add it again later.
				if(drawOnBottom)
				{
					drawOnBottom = false;
					enemiesbottomlayer.Remove(this);
				}
			}
			public bool IsDrawnOnBottom()
			{
				return drawOnBottom;
			}
			public virtual void Init()
			{
				//Regular enemies
				if(version == 3)
				{
					if(gamemode == GameMode.Mission)
					{
						this.hitpoints = this.hitpoints; //BL it is
					}
					else
					{
						this.hitpoints *= 2; //Normal gameplay MV is doubled HP
					}
					if(gamemode == GameMode.Debug)
					{
						this.hitpoints += 200;
					}
				}
				this.hitpointmax = this.hitpoints;
				if(this.version < 3)
				{
					// Enemies below version 3 get several drop rolls, more the longer no enemy has
					// dropped. The count is (numenemieswithoutdrop - 2) * 3, clamped to 1 through
					// 10: a counter of 0 gives 1 roll, 3 gives 3, and 6 or more gives 10. Any roll
					// under dropchance * dropchancemod out of 100 sets the drop. A drop resets the
					// shared counter; otherwise it grows by one.
					int d = (int)MathHelper.Clamp((numenemieswithoutdrop - 2) * 3, 1, 10);
					for (int i = 0; i < d; i++)
					{
						if (rand.Next(0, 100) < this.dropchance * dropchancemod)
						{
							this.willdropweapon = true;
						}
					}
					if (this.willdropweapon) { numenemieswithoutdrop = 0; }
					else { numenemieswithoutdrop++; }
				}
				this.underwater = Main.IsUnderWater(this.position);
			}
			public int GetOrder(Enemy other)
			{
				// Compares type, typesub, version, element (when both are Exchikke) and optionnum,
				// in that order. It returns the sign of the first nonzero difference of other
				// minus this, so the result is 1 when other's key is larger, and 0 only when all
				// keys match.
				int i = other.type - this.type;
				if(i != 0) { return Math.Sign(i); }
				i = other.typesub - this.typesub;
				if(i != 0) { return Math.Sign(i); }
				i = other.version - this.version;
				if(i != 0) { return Math.Sign(i); }
				if(this is Exchikke && other is Exchikke)
				{
					i = (other as Exchikke).element - (this as Exchikke).element;
					if(i != 0) { return Math.Sign(i); }
				}
				i = other.optionnum - this.optionnum;
				if(i != 0) { return Math.Sign(i); }
				return 0; //I don't expect anything to be equal to this.
			}
			public virtual void InitBoss()
			{
				bossinitialized = true;
			}
			public virtual void Spawning()
			{
				spawning = false;
			}
			public virtual void DeSpawning()
			{
				delete = false;
			}
			protected bool HixantExists()
			{
				// Each helper needs its static flag set and this enemy not immune to the first
				// Hixant in enemies. GetFirstHixant returns null when there is none.
				return hixantExists && !Hixant.IsImmuneToHixant(this, GetFirstHixant());
			}
			protected bool HixantSucking()
			{
				return hixantSucking && !Hixant.IsImmuneToHixant(this, GetFirstHixant());
			}
			private Hixant GetFirstHixant()
			{
				for(int i = 0; i < enemies.Count(); i++)
				{
					if(enemies[i] is Hixant)
					{
						return enemies[i] as Hixant;
					}
				}
				return null;
			}
			public virtual int GetHP()
			{
				return this.hitpoints;
			}
			public virtual int GetMaxHP()
			{
				return this.hitpointmax;
			}
		}
	}
}
