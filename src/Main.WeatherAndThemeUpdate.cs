/*
 * Runs the per-wave weather roll and the per-frame stage update for the current terrain, and
 * provides helper queries that other game code calls. AdvanceWeather ages and drops expired
 * WeatherInstance entries. Outside Debug mode it then forces scripted weather on Forest and Sky
 * waves below the endless loop point, or rolls random effects through TryAddWeather. Last, it
 * rebuilds the Timeshift fields when Timeshift or Manashift is active. IsWeather counts implied
 * effects as active, so Sandstorm or Tornado read as Wind and Thunder reads as Rain. UpdateTheme
 * runs each frame and drives metal blocks, factory platforms and crushers, volcano lava, terrain
 * jitter, lightning, cyclones, and the rain and wind sound loops, while the color helpers remap a
 * color's sorted channels to suit a terrain.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Versioning;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using System.Linq;

using ICSharpCode.SharpZipLib.Zip;
using System.IO.Compression;

namespace kitty
{
	public partial class Main : Game
	{
		/// <summary>
		/// Called on each wave advance; it shares the static weather list, maxweathereffects and
		/// timeshifts with TryAddWeather and IsWeather.
		/// </summary>
		public static void AdvanceWeather()
		{
			//decrement timers
			for (int x = Main.weather.Count() - 1; x >= 0; x--)
			{
				if (Main.weather[x].DecrementTurns())
				{
					Main.weather.RemoveAt(x);
				}
			}
			
			#region weather randomization
			if (gamemode != GameMode.Debug)
			{
				// Reset on every call so a Sky stage's raised cap of three does not carry over to
				// other terrain.
				maxweathereffects = 2;
				
				// chancemult scales every random roll below. On wave 10 on non-space terrain it is
				// 0.8 / 2 = 0.4, so a base 0.1 Rain roll becomes 0.04. Space and waves 1 to 5 get
				// 0, and because NextDouble is never negative no random roll can then succeed,
				// while scripted rolls with percent 1 still do.
				float chancemult = 0.8f;//20% chance to roll no weather
				if (terrainType == TerrainType.Space)
				{
					chancemult = 0;
				}
				if (terrainType == TerrainType.Sky)
				{
					maxweathereffects = 3;
				}
				if (wavenum < 21)
				{
					chancemult /= 2;
				}
				if (wavenum < 6)
				{
					chancemult = 0;
				}
				// Waves at or past this point count as endless looping, where scripted weather is
				// lifted.
				int breakpoint = GetEndlessLoopPoint();
				
				// When true, the general random rolls below are skipped so only scripted weather
				// applies.
				bool lockweather = false;
				
				if (terrainType == TerrainType.Forest &&
					wavenum < breakpoint)
				{
					lockweather = true;
					// Scripted Forest weather depends on the last digit of the wave: 9 gives
					// Thunder, 4 to 8 give Rain, and 0 to 3 give nothing. For example, wave 27
					// gets one turn of Rain at chance 1. Boss waves are skipped unless they are
					// midboss waves.
					if (!IsBossWave(wavenum) || IsMidbossWave(wavenum))
					{
						if (wavenum % 10 > 8)
						{
							TryAddWeather(WeatherEffect.Thunder, 1, 1);
						}
						else
						if (wavenum % 10 > 3)
						{
							TryAddWeather(WeatherEffect.Rain, 1, 1);
						}
					}
				}
				if (terrainType == TerrainType.Sky &&
					wavenum < breakpoint)
				{
					lockweather = true;
					// On Sky, last digits 8 and 9 give Rain, 6 and 7 give Wind, and 1 to 5 give
					// Sunny; for example, wave 16 gets Wind.
					if (wavenum % 10 != 0)//not boss wave
					{
						if (wavenum % 10 > 7)
						{
							TryAddWeather(WeatherEffect.Rain, 1, 1);
						}
						else
						if (wavenum % 10 > 5)
						{
							TryAddWeather(WeatherEffect.Wind, 1, 1);
						}
						else
						{
							TryAddWeather(WeatherEffect.Sunny, 1, 1);
						}
					}
				}
				// Desert below the loop point gets no random weather; the next check unlocks every
				// terrain once the loop point is reached.
				if (terrainType == TerrainType.Desert)
				{
					lockweather = true;
				}
				if (wavenum >= breakpoint)
				{
					lockweather = false;
				}
				// Past the loop point an extra round of rolls runs before the ordinary ones,
				// giving most effects two chances. TryAddWeather still refuses an effect that is
				// already active, and the cap still limits the total. rand.Next(2, 4) gives 2 or 3
				// turns and rand.Next(1, 3) gives 1 or 2.
				if ((wavenum >= breakpoint && !lockweather) || gamemode == GameMode.Debug)
				{
					TryAddWeather(WeatherEffect.Rain, rand.Next(2, 4), 0.1f * chancemult);
					TryAddWeather(WeatherEffect.Wind, rand.Next(2, 4), 0.1f * chancemult);
					TryAddWeather(WeatherEffect.Thunder, rand.Next(2, 4), 0.05f * chancemult);
					TryAddWeather(WeatherEffect.Sandstorm, rand.Next(2, 4), 0.05f * chancemult);
					TryAddWeather(WeatherEffect.Tornado, rand.Next(2, 4), 0.05f * chancemult);
					TryAddWeather(WeatherEffect.Timeshift, rand.Next(2, 4), 0.03f * chancemult);
					if (terrainType == TerrainType.Volcano)
					{
						TryAddWeather(WeatherEffect.Tornado, rand.Next(1, 3), 0.05f * chancemult);
						
					}
				}
				// Order matters because effects that fill the cap first block later ones, so Wind
				// and Rain are tried before the rarer kinds. Volcano, Cave and Factory never roll
				// Wind, Rain, Thunder or Tornado in this block.
				if (!lockweather)
				{
					if (terrainType != TerrainType.Volcano &&
						terrainType != TerrainType.Cave &&
						terrainType != TerrainType.Factory)
					{
						TryAddWeather(WeatherEffect.Wind, rand.Next(2, 4), 0.1f * chancemult);
					}
					if (terrainType != TerrainType.Volcano &&
						terrainType != TerrainType.Cave &&
						terrainType != TerrainType.Factory)
					{
						TryAddWeather(WeatherEffect.Rain, rand.Next(2, 4), 0.1f * chancemult);
					}
					if (terrainType != TerrainType.Volcano &&
						terrainType != TerrainType.Cave &&
						terrainType != TerrainType.Factory)
					{
						if (gamemode == GameMode.Debug || wavenum > 20)
						{
							TryAddWeather(WeatherEffect.Thunder, rand.Next(1, 3), 0.05f * chancemult);
						}
					}
					if (terrainType != TerrainType.Volcano &&
						terrainType != TerrainType.Cave &&
						terrainType != TerrainType.Factory)
					{
						if (gamemode == GameMode.Debug || wavenum > 30)
						{
							TryAddWeather(WeatherEffect.Tornado, rand.Next(1, 3), 0.05f * chancemult);
						}
					}
					if (gamemode == GameMode.Debug || wavenum > 70)
					{
						TryAddWeather(WeatherEffect.Timeshift, rand.Next(2, 4), 0.03f * chancemult);
					}
					if (gamemode == GameMode.Debug || wavenum > 70)
					{
						TryAddWeather(WeatherEffect.Manashift, rand.Next(2, 4), 0.03f * chancemult);
					}
					
					// An unlocked Sky wave that rolled nothing falls back to one turn of Sunny.
					if (terrainType == TerrainType.Sky && weather.Count() == 0)
					{
						TryAddWeather(WeatherEffect.Sunny, 1, 1);
					}
				}
			}
			#endregion
			
			// Fields left over from the previous wave are cleared before this wave's fields are
			// created.
			if (timeshifts != null && timeshifts.Count() > 0)
			{
				timeshifts.Clear();//any left over spawned ones need to be cleared
			}
			if (IsWeather(WeatherEffect.Timeshift))
			{
				// The field count scales with the play area relative to the screen. A play area
				// twice the screen width at the same height gives 2 * 1 * 2 = 4; the int cast
				// truncates, so a smaller area can give fewer fields, even zero.
				List<Vector2> directions = new List<Vector2>();
				int numtimeshifts = 2;
				numtimeshifts = (int)(numtimeshifts *
					((float)playheight / (float)screenheight) *
					((float)playwidth / (float)screenwidth));
				for (int x = 0; x < numtimeshifts; x++)
				{
					int fixangle = 0;
					Vector2 newdir = Vector2.Zero;
					bool fixingangle = true;
					// Picks a random unit direction and retries while it lies within 0.2 of a
					// direction already chosen, so the fields drift apart. After 200 tries the
					// last pick is accepted so the loop ends even when no gap remains.
					while (fixingangle)
					{
						fixingangle = false;
						newdir = AngleToVector(RandAngle());
						for (int y = 0; y < directions.Count(); y++)
						{
							if (DistanceSq(newdir, directions[y]) < 0.2f * 0.2f)
							{
								fixingangle = true;
							}
						}
						fixangle++;
						if (fixangle>200)//fix in case get stuck
						{
							fixingangle = false;
						}
					}
					directions.Add(newdir);
				}
				for (int x = 0; x < numtimeshifts; x++)
				{
					// Each field starts at a random point in the play area, moves a quarter unit
					// per update, and gets type 0 or 1 from rand.Next(0, 2).
					new Main.Timeshift(
						new Vector2(
						rand.Next(0, playwidth),
						rand.Next(0, playheight)),
						directions[x] * 0.25f, rand.Next(0, 2));
				}
			}
			// Uses the same placement as above, but every field gets type 2, which
			// GetSpeedInTimeshift reports through its manashift flag.
			if (IsWeather(WeatherEffect.Manashift))
			{
				List<Vector2> directions = new List<Vector2>();
				int numtimeshifts = 2;
				numtimeshifts = (int)(numtimeshifts *
					((float)playheight / (float)screenheight) *
					((float)playwidth / (float)screenwidth));
				for (int x = 0; x < numtimeshifts; x++)
				{
					int fixangle = 0;
					Vector2 newdir = Vector2.Zero;
					bool fixingangle = true;
					while (fixingangle)
					{
						fixingangle = false;
						newdir = AngleToVector(RandAngle());
						for (int y = 0; y < directions.Count(); y++)
						{
							if (DistanceSq(newdir, directions[y]) < 0.2f * 0.2f)
							{
								fixingangle = true;
							}
						}
						fixangle++;
						if (fixangle>200)//fix in case get stuck
						{
							fixingangle = false;
						}
					}
					directions.Add(newdir);
				}
				for (int x = 0; x < numtimeshifts; x++)
				{
					new Main.Timeshift(
						new Vector2(
						rand.Next(0, playwidth),
						rand.Next(0, playheight)),
						directions[x] * 0.25f, 2);
				}
			}
			
		}

		/// <summary>
		/// Adds w for the given number of turns with probability percent (0 to 1). It skips the add
		/// if IsWeather already reports w active, including implied effects such as Wind under
		/// Sandstorm, or if the list has reached maxweathereffects. Timeshift is refused while
		/// either named cheat is on, and Sandstorm is refused on Ocean terrain.
		/// </summary>
		public static void TryAddWeather(WeatherEffect w, int turns, float percent)
		{
			if (w == WeatherEffect.Timeshift)
			{
				if (Cheats.Active(Cheat.Yolomo) || Cheats.Active(Cheat.Yinimro))
				{
					return;
				}
			}
			if (w == WeatherEffect.Sandstorm &&
				terrainType == TerrainType.Ocean)
			{
				return;
			}
			if (rand.NextDouble() < percent &&
				!IsWeather(w) &&
				weather.Count() < maxweathereffects)
			{
				weather.Add(new WeatherInstance(w, turns));
			}
		}

		/// <summary>
		/// Replaces all weather with one-turn instances of the given list, and does nothing on the
		/// main menu or with no mode. Gravity is reset to 0 first and set to -1 only when
		/// LowGravity is in the new list, so any earlier low gravity is cleared.
		/// </summary>
		public static void SetWeather(List<WeatherEffect> newweathers)
		{
			if (gamemode == GameMode.MainMenu || gamemode == GameMode.Null)
			{
				return;
			}
			
			gravity = 0;
			weather.Clear();
			foreach (WeatherEffect w in newweathers)
			{
				weather.Add(new WeatherInstance(w, 1));
			}
			if (IsWeather(WeatherEffect.LowGravity))
			{
				gravity = -1;
			}
		}

		/// <summary>
		/// Reports w as active if it is in the list or implied by another effect. Sandstorm and
		/// Tornado imply Wind; Thunder, AcidRain and Rainbow imply Rain; Rainbow and Desert imply
		/// Sunny; Desert implies Sandstorm. The Sandstorm check on Rain comes first, so Rain reads
		/// false under Sandstorm even with Thunder. An active Null effect makes every other query
		/// false.
		/// </summary>
		public static bool IsWeather(WeatherEffect w)
		{
			if (w != WeatherEffect.Null)
			if (IsWeather(WeatherEffect.Null))
			{
				return false;
			}
			
			if (w == WeatherEffect.Wind && IsWeather(WeatherEffect.Sandstorm))
			{
				return true;
			}
			if (w == WeatherEffect.Wind && IsWeather(WeatherEffect.Tornado))
			{
				return true;
			}
			if (w == WeatherEffect.Rain && IsWeather(WeatherEffect.Sandstorm))
			{
				return false;
			}
			if (w == WeatherEffect.Rain && IsWeather(WeatherEffect.Thunder))
			{
				return true;
			}
			if (w == WeatherEffect.Rain && IsWeather(WeatherEffect.AcidRain))
			{
				return true;
			}
			if (w == WeatherEffect.Rain && IsWeather(WeatherEffect.Rainbow))
			{
				return true;
			}
			if (w == WeatherEffect.Sunny && IsWeather(WeatherEffect.Rainbow))
			{
				return true;
			}
			if (w == WeatherEffect.Sandstorm && IsWeather(WeatherEffect.Desert))
			{
				return true;
			}
			if (w == WeatherEffect.Sunny && IsWeather(WeatherEffect.Desert))
			{
				return true;
			}
			
			// A null list reads as no weather.
			if (weather != null)
			{
				for (int x = 0; x < weather.Count(); x++)
				{
					if (weather[x].w == w)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Per-frame stage update; in Mission and Endless modes it does nothing until the mission
		/// start screen is done.
		/// </summary>
		public void UpdateTheme()
		{
			if (gamemode == GameMode.Mission || gamemode == GameMode.Endless)
			{
				if (!missionStartScreen.IsDone())
				{
					return;
				}
			}

			// Spawns queued metal blocks. The delay counts up each frame and a spawn is tried on
			// frames 10, 15, 20 and so on. A success shows as specialobjects growing, which uses
			// up one block and restarts the count. A failed try at 35 discards that block and sets
			// the delay to 9, so the next block is tried one frame later.
			if (metalblocksremaining > 0)
			{
				metalblockdelay++;
				if (metalblockdelay >= 10 && metalblockdelay % 5 == 0)
				{
					int before = specialobjects.Count();
					CreateARandomMetalBlock();
					if (specialobjects.Count() > before)
					{
						metalblocksremaining--;
						metalblockdelay = 0;
					}
					else
					if (metalblockdelay > 30)
					{
						metalblocksremaining--;
						metalblockdelay = 9;
					}
				}
			}

			//platforms
			if (terrainType == Main.TerrainType.Factory)
			if (generateterrain)
			if (rand.Next(0, 300 * 3) == 0)
			{
				//count platforms
				bool maxplatform = false;
				// Runs about once per 900 frames on generated Factory terrain. Any type 4 object
				// whose rolldown is not 1 counts as an existing platform, and CreateAllPlatforms
				// is then called with 0 instead of 1 or 2.
				for (int x = 0; x < specialobjects.Count(); x++)
				{
					if (specialobjects[x].type == 4)
					if (specialobjects[x].rolldown != 1)
					{
						maxplatform = true;
					}
				}
				if (!maxplatform)
				{
					CreateAllPlatforms(rand.Next(1, 3));
				}
				else
				{
					CreateAllPlatforms(0);//attemptted to generate platform
				}
			}

			//crushers
			if (terrainType == Main.TerrainType.Factory)
			if (generateterrain)
			if (terrainfadepercent == 1)
			{
				// The crusher countdown runs only while the terrain fade is complete.
				crusherdelay--;
			}
			if (terrainType == Main.TerrainType.Factory)
			if (crusherdelay == 0)
			{
				// After this attempt, the negative delay is reset to 4500 further down in the same
				// frame, unless the retry branch sets it to 600.
				crusherdelay = -1;//wait for crushers to spawn
				
				//count gergals
				bool maxgergal = false;
				// Crushers are held back while any Gehligrukai has enemytype 2, a defensepercent
				// of zero, or throne set.
				for (int x = 0; x < enemies.Count(); x++)
				{
					if (enemies[x] is Main.Gehligrukai && enemies[x].enemytype == 2)
					{
						maxgergal = true;
					}
					if (enemies[x] is Main.Gehligrukai && enemies[x].defensepercent == 0)
					{
						maxgergal = true;
					}
					if (enemies[x] is Main.Gehligrukai && ((enemies[x] as Main.Gehligrukai).throne == true))
					{
						maxgergal = true;
					}
				}
				
				if ((gamemode == GameMode.Debug || !IsBossWave(wavenum)) &&
					!maxgergal)
				{
					//destroy metal floors
					for (int x = specialobjects.Count() - 1; x >= 0; x--)
					{
						if (specialobjects[x].type == 0 &&
							specialobjects[x].save == false)
						{
							ClearTerrainUnderMetalGround(x, 1);
							specialobjects.RemoveAt(x);
						}
					}
					
					// whichside (0 or 1) shifts both crushers by half a screen from the camera;
					// the second crusher sits half the play width to the right of the first.
					int whichside = rand.Next(0, 2);

					new Main.GiantCrusher(
						whichside * screenwidth / 2 + camera,
						crusher, true);//left

					new Main.GiantCrusher(
						whichside * screenwidth / 2 + camera + playwidth / 2,
						crusher, false);//right
				}
				else
				{
					crusherdelay = 10 * 60;//try again soon
				}
			}
			// Turns any negative delay, such as the -1 set above, into the normal 4500-frame wait.
			if (crusherdelay < 0)
			{
				crusherdelay = 4500;//normal delay until try to spawn them
			}

			//rising lava
			if (gamemode != GameMode.Mission)
			if (terrainType == TerrainType.Volcano &&
				bigtransitionactive == false)
			{
				// Outside Mission mode on Volcano without a big transition, waterlevel grows by 2
				// per frame until it reaches playheight, where waterIsLava is set. It then shrinks
				// by 1 every second frame until it reaches playheight - 220.
				if (waterIsLava == false && waterlevel < playheight)
				{
					waterlevel += 2;
				}
				if (waterlevel >= playheight)
				{
					waterIsLava = true;
				}
				if (waterIsLava == true && waterlevel > playheight - 220)
				if (frame % 2 == 0)
				{
					waterlevel -= 1;
				}
			}
			else
			{
				//force it back to normal
				if (waterIsLava == true && waterlevel < playheight)
				{
					// Outside Mission mode on any other terrain, or during a big transition, lava
					// returns to playheight at 2 per frame and turns back into water there; in
					// Mission mode neither branch runs.
					waterlevel += 2;
				}
				if (waterlevel >= playheight)
				{
					waterIsLava = false;
				}
			}

			if (terrainType == TerrainType.Volcano ||
				terrainType == TerrainType.Cave)
			{
				// Volcano and Cave terrain jitters each frame. Each column's value in each array
				// has a 1 in 20 chance to shift: height by -5 to 4, and the two float arrays by
				// -2.0 to 1.8 in steps of 0.2.
				for (int x = 0; x < terraingen.height.Length; x++)
				{
					if (rand.Next(0, 20) == 0)
					{
						terraingen.height[x] += rand.Next(-5, 5);
					}
					if (rand.Next(0, 20) == 0)
					{
						terraingen.heightadd[x] += (float)rand.Next(-10, 10) / 5f;
					}
					if (rand.Next(0, 20) == 0)
					{
						terraingen.heightaddbottom[x] += (float)rand.Next(-10, 10) / 5f;
					}
				}
			}
			if (terrainType == TerrainType.Factory)
			{
				// Factory keeps its first terrain column at height 0.
				terraingen.height[0] = 0;
			}

			#region weather
			//lightning
			if (IsWeather(WeatherEffect.Thunder))
			{
				// thunderdelay counts down every frame and a bolt spawns at 0. The bolt rises from
				// the bottom when screenbottomthreshold is not positive and a coin flip allows it;
				// otherwise it strikes down from the top. Below -60 a new delay of 200 to 599
				// frames is drawn. While the count is above 10, every tenth frame has a 1 in 20
				// chance of a screen flash and thunder sound.
				if (thunderdelay == 0)
				{
					if (generateterrain || inDatabase)
					{
						if (screenbottomthreshold <= 0 && rand.Next(0, 2) == 0)
						{
							new Main.StageLightning(
								new Vector2(rand.Next(0, playwidth), playheight),
								(float)Math.PI / -2f, 1, 100, playheight, 80, true, null);
						}
						else
						{
							new Main.StageLightning(
								new Vector2(rand.Next(0, playwidth), 0),
								(float)Math.PI / 2f, 1, 100, playheight, 80, true, null);
						}
					}
				}
				if (thunderdelay < -60)
				{
					thunderdelay = rand.Next(200, 600);
				}
				if (thunderdelay > 10 && thunderdelay % 10 == 0 && rand.Next(0, 20) == 0)
				{
					ScreenFlash(0.2f, 10);
					Sound.Play("lightning", 0.3f, (float)rand.NextDouble() / 2f - 0.35f);
				}
				thunderdelay--;
			}

			//tornado
			if (IsWeather(WeatherEffect.Tornado))
			{
				// The timer runs twice as fast in the database view. When it expires, a cyclone
				// spawns at a random offset within the first screen width, another every screen
				// width across the play area, and the timer is set to 500. Without Tornado the
				// timer is held at 0, so cyclones appear on the first frame that Tornado is
				// active.
				tornadodelay--;
				
				if (inDatabase)
				{
					tornadodelay--;
				}
				
				if (tornadodelay < 0)
				{
					int x = rand.Next(0, screenwidth);
					while (x < playwidth)
					{
						new StageCyclone(x, RandUnit() / 2, rand.Next(400, 500), true);
						x += screenwidth;
					}
					
					tornadodelay = 500;
				}
			}
			else
			{
				tornadodelay = 0;
			}
			
			//rain
			float percentunderwater = MathHelper.Clamp((player.positioncenter().Y - waterlevel) / 50f, -0.5f, 0.5f) + 0.5f;
			if (waterlevel == playheight)
			{
				percentunderwater = 0;
			}
			if (IsWaterFlippedVertically())
			{
				percentunderwater = 1 - percentunderwater;
			}
			if (editmode)
			{
				percentunderwater = 0;
			}

			Sound.audioEngine.GetGlobalVariable("Water");
			
			// The rain loop also plays while the player is near or under water. Volume eases
			// toward its target by 1/15 of the gap each frame. Underwater, pitch eases toward -1;
			// with Thunder the pitch target comes from a Random seeded with thunderdelay / 25, so
			// it holds while that quotient is unchanged and then jumps to a new value between -0.5
			// and 0.5.
			if (IsWeather(WeatherEffect.Rain) || percentunderwater > 0)
			{
				if (rainsound == null)
				{
					rainsound = Sound.Play("rain", 0, 0, false, Vector2.Zero, true);
				}
				float newvolume = 0.5f;
				if (IsWeather(WeatherEffect.Thunder))
				{
					newvolume = 0.6f;
				}
				newvolume = MathHelper.Lerp(newvolume, 0.6f, percentunderwater);

				// Without real rain the target is scaled by depth, so the loop fades in as the
				// player submerges.
				if (!IsWeather(WeatherEffect.Rain))
				{
					newvolume = newvolume * percentunderwater * Sound.soundvolume;
					rainsound.Volume += (newvolume - rainsound.Volume) / 15f;
					rainsound.Pitch += (-1f - rainsound.Pitch) / 15f;
				}
				else
				{
					rainsound.Volume += (newvolume * Sound.soundvolume - rainsound.Volume) / 15f;
					if (player.underwater)
					{
						rainsound.Pitch += (-1f - rainsound.Pitch) / 15f;
					}
					else
					if (IsWeather(WeatherEffect.Thunder))
					{
						Random r = new Random(thunderdelay / 25);
						rainsound.Pitch += (((float)r.NextDouble() - 0.50f) - rainsound.Pitch) / 15f;
					}
					else
					{
						rainsound.Pitch += (0 - rainsound.Pitch) / 15f;
					}
				}
			}
			else
			{
				// With neither rain nor water, the loop fades by 0.125 / 40 per frame, taking 320
				// frames from volume 1. At zero it is stopped and released, so the next start
				// creates a new instance.
				if (rainsound != null)
				{
					rainsound.Volume = Math.Max(rainsound.Volume - 0.125f / 40f, 0);
					if (rainsound.Volume == 0)
					{
						rainsound.Stop();
						rainsound = null;
					}
				}
			}

			//wind
			if (IsWeather(WeatherEffect.Wind) || IsWeather(WeatherEffect.Tornado))
			{
				if (windsound == null)
				{
					windsound = Sound.Play("wind", 0, 0, false, Vector2.Zero, true);
				}
				
				// The target is 0.5, or 0.7 while the terrain fade is partway, or 0.2 when only
				// Tornado is active, and it is raised to StageCyclone.volume when that is louder.
				// The current volume climbs 0.025 per frame but falls only 0.005.
				float newwindsoundvolume = 0.5f;
				if (terrainfadepercent < 0.9f && terrainfadepercent > 0)
				{
					newwindsoundvolume = 0.7f;
				}
				if (!IsWeather(WeatherEffect.Wind))
				{
					newwindsoundvolume = 0.2f;
				}
				float newwindsoundvolume2 = StageCyclone.volume;
				if (newwindsoundvolume2 > newwindsoundvolume)
				{
					newwindsoundvolume = newwindsoundvolume2;
				}

				if (windsoundvolume > newwindsoundvolume)
				{
					windsoundvolume -= 0.005f;
				}
				else
				if (windsoundvolume < newwindsoundvolume)
				{
					windsoundvolume += 0.025f;
				}

				windsound.Volume = windsoundvolume * 0.25f * Sound.soundvolume * Sound.soundvolumemult;
				
				// Pitch drifts by a random step that is redrawn every 40 frames or at a 1 in 60
				// chance, decays 2% toward 0, and is clamped to -1..1. The final pitch is pulled
				// toward 1 as StageCyclone.volume approaches 1.
				windsoundpitch += windsoundpitchadd;
				windsoundpitch += (0 - windsoundpitch) * 0.02f;
				windsoundpitch = MathHelper.Clamp(windsoundpitch, -1, 1);
				if (rand.Next(0, 60) == 0 || totalframes % (long)40 == 0)
				{
					windsoundpitchadd = Main.RandUnit() * 0.05f;
				}

				float extrapitch = 0;
				if (IsWeather(WeatherEffect.Sandstorm))
				{
					extrapitch = -0.3f;
				}
				else
				{
					extrapitch = 0.1f;
				}
				windsound.Pitch = MathHelper.Lerp(windsoundpitch * 0.15f + extrapitch, 1, StageCyclone.volume);
			}
			else
			{
				if (windsound != null)
				{
					// Fades by 1/300 per frame, so from 1 the loop stops after 300 frames.
					windsoundvolume -= (1.0f / 60f) / 5f;
					if (windsoundvolume <= 0)
					{
						windsound.Stop();
						windsound = null;
					}
					else
					{
						windsound.Volume = windsoundvolume * 0.25f * Sound.soundvolume * Sound.soundvolumemult;
					}
				}
			}
			// StageCyclone.volume decays by 1/60 per frame with a floor of 0; the wind code above
			// reads it before it decays.
			StageCyclone.volume -= (1 / 60f) / 1;
			if (StageCyclone.volume < 0)
			{
				StageCyclone.volume = 0;
			}

			// Each Timeshift field updates once per frame here.
			foreach (Timeshift t in Main.timeshifts)
			{
				t.Update();
			}
			#endregion
		}

		/// <summary>
		/// Sorts the channels and puts the largest, multiplied by 1 to 3 and capped at 255, into
		/// red. Half the time green and blue get the middle and smallest values divided by 2 to 4;
		/// otherwise they are kept as they are. For example, (40, 200, 90) with multiplier 2 gives
		/// red 255.
		/// </summary>
		private Color VolcanoizeColor(Color c)
		{
			byte[] nums = new byte[3];
			nums[0] = c.R;
			nums[1] = c.G;
			nums[2] = c.B;
			Array.Sort(nums);
			c.R = (byte)Math.Min(nums[2] * rand.Next(1, 4), 255);
			if (rand.Next(0, 2) == 0)
			{
				c.G = (byte)(nums[1] / rand.Next(2, 5));
				c.B = (byte)(nums[0] / rand.Next(2, 5));
			}
			else
			{
				c.G = (byte)nums[1];
				c.B = (byte)nums[0];
			}
			return c;
		}
		/// <summary>
		/// Assigns the sorted channels to R, G and B using one of six orderings, picked by
		/// totalframes modulo 6. It then pushes each channel away from the average: Lerp with -1
		/// gives 2 * c - avg, clamped to 0..255. For example, (30, 90, 150) averages 90 and becomes
		/// (0, 90, 210).
		/// </summary>
		private Color CaveColor(Color c)
		{
			byte[] nums = new byte[3];
			nums[0] = c.R;
			nums[1] = c.G;
			nums[2] = c.B;
			Array.Sort(nums);
			int[,] set = new int[,]
			{
				{ 0, 1, 2 },
				{ 0, 2, 1 },
				{ 1, 0, 2 },
				{ 1, 2, 0 },
				{ 2, 0, 1 },
				{ 2, 1, 0 }
			};
			
			int randomindex = (int)(totalframes % (ulong)set.GetLength(0));
			c.R = (byte)nums[set[randomindex, 0]];
			c.G = (byte)nums[set[randomindex, 1]];
			c.B = (byte)nums[set[randomindex, 2]];

			float avg = ((int)c.R + c.G + c.B) / 3f;
			c.R = (byte)MathHelper.Clamp(MathHelper.Lerp(c.R, avg, -1), 0, 255);
			c.G = (byte)MathHelper.Clamp(MathHelper.Lerp(c.G, avg, -1), 0, 255);
			c.B = (byte)MathHelper.Clamp(MathHelper.Lerp(c.B, avg, -1), 0, 255);
			
			return c;
		}
		/// <summary>
		/// The largest channel goes to green; the other two go to red and blue in random order.
		/// </summary>
		private Color ForestColor(Color c)
		{
			byte[] nums = new byte[3];
			nums[0] = c.R;
			nums[1] = c.G;
			nums[2] = c.B;
			Array.Sort(nums);
			c.G = (byte)nums[2];
			if (rand.Next(0, 2) == 0)
			{
				c.R = (byte)nums[1];
				c.B = (byte)nums[0];
			}
			else
			{
				c.R = (byte)nums[0];
				c.B = (byte)nums[1];
			}
			return c;
		}
		/// <summary>
		/// Reorders channels so blue is the largest, green the middle and red the smallest.
		/// </summary>
		private Color OceanColor(Color c)
		{
			byte[] nums = new byte[3];
			nums[0] = c.R;
			nums[1] = c.G;
			nums[2] = c.B;
			Array.Sort(nums);
			c.B = (byte)nums[2];
			c.G = (byte)nums[1];
			c.R = (byte)nums[0];
			return c;
		}
		/// <summary>
		/// Uses the same ordering as OceanColor: blue largest, red smallest.
		/// </summary>
		private Color DesertColor(Color c)
		{
			byte[] nums = new byte[3];
			nums[0] = c.R;
			nums[1] = c.G;
			nums[2] = c.B;
			Array.Sort(nums);
			c.B = (byte)nums[2];
			c.G = (byte)nums[1];
			c.R = (byte)nums[0];
			return c;
		}

		/// <summary>
		/// Counts every explosion for scoring. An explosion below the water surface spawns a
		/// VolcanoPillar at its x only while the water is lava.
		/// </summary>
		public static void CheckIfExplosionCreatesLavaPillar(Vector2 pos)
		{
			Scoring.IncreaseExplosions(1);

			if (IsUnderWater(pos))
			{
				if (waterIsLava)
				{
					new VolcanoPillar(pos.X);
				}
			}
		}

		/// <summary>
		/// Emits two particles per unit of intensity, with intensity capped at 20, so at most 40.
		/// For example, 3.5 gives 7 particles, since x runs from 0 while it stays below 7. Each
		/// velocity is a random point in the unit disk, found by rejection, times 15.
		/// </summary>
		public static void SandstormHitEffect(Vector2 position, float intensity)
		{
			if (intensity > 20f)
			{
				intensity = 20f;
			}

			for (int x = 0; x < intensity * 2f; x++)
			{
				Vector2 v = Vector2.One;
				while (Vector2.DistanceSquared(Vector2.Zero, v) > 1)
				{
					v = new Vector2(Main.RandUnit(), Main.RandUnit());
				}

				Particle p = new Particle(position,
					v * 15,
					5,
					0.15f, 0,
					Color.White,
					new Color(1f, (float)rand.NextDouble() * 0.5f + 0.5f, 0.5f),
					23f,
					rand.Next(30, brickheight));
				p.isHitEffect = true;
			}
		}

		/// <summary>
		/// Returns how many times a caller should run something this frame at position: 1 without
		/// Timeshift, and the rounded speed when not slowed (1 or 2, given the 0.5..2 clamp). When
		/// slowed it returns the first field's frame parity, 0 or 1, so the work runs on alternate
		/// frames.
		/// </summary>
		public static int GetLoopsInTimeshift(Vector2 position, bool showflash = false)
		{
			if (!IsWeather(WeatherEffect.Timeshift))
			{
				return 1;
			}
			bool manafound;
			float speed = GetSpeedInTimeshift(position, showflash, out manafound);

			if (speed < 1)
			{
				return timeshifts[0].frame % 2;
			}

			return (int)Math.Round(speed);
		}

		/// <summary>
		/// Multiplies the time speeds of every field that contains position, then clamps the result
		/// to 0.5..2. For example, two overlapping 0.5 fields give 0.25, which is returned as 0.5.
		/// manashift is set when any containing field has type 2. With showflash, each containing
		/// field is marked fully active, and every tenth frame it emits a pair of crossed particles
		/// colored by whether it slows, speeds up or keeps time.
		/// </summary>
		public static float GetSpeedInTimeshift(Vector2 position, bool showflash, out bool manashift)
		{
			manashift = false;
			if (!IsWeather(WeatherEffect.Timeshift) &&
				!IsWeather(WeatherEffect.Manashift))
			{
				return 1;
			}
			float newtimespeed = 1;

			foreach (Timeshift t in Main.timeshifts)
			{
				if (t.isCollided(position))
				{
					if (t.type == 2)
					{
						manashift = true;
					}
					if (showflash)
					{
						t.activationpercent = 1;
						if (t.frame % 10 == 0)//to save cpu
						{
							Color c1;
							Color c2;
							if (t.GetTimeSpeed() < 1)
							{
								c1 = new Color(128, 128, 255);
								c2 = new Color(255, 255, 128);
							}
							else
							if (t.GetTimeSpeed() > 1)
							{
								c1 = new Color(255, 128, 128);
								c2 = new Color(128, 255, 255);
							}
							else
							{
								c1 = Color.White;
								c2 = new Color(128, 255, 128);
							}

							float angle = Main.RandAngle();
							new Particle(position, Vector2.Zero, 12,
								0, 3, c1, c2,
								2, (int)(20 * t.GetTimeSpeed()), new Vector2(1, 0.5f), new Vector2(1, 0), angle, 5);

							new Particle(position, Vector2.Zero, 12,
								0, 3, Color.White, c1,
								2, (int)(20 * t.GetTimeSpeed()), new Vector2(1, 0.5f), new Vector2(1, 0), angle + (float)(Math.PI / 2.0), 5);
						}
					}
					newtimespeed *= t.GetTimeSpeed();
				}
			}

			return MathHelper.Clamp(newtimespeed, 0.5f, 2.0f);
		}

		/// <summary>
		/// Returns true when the given enemy type and subtype should be held back for the current
		/// terrain, weather, play area and wave. Some checks are random, so repeated calls for the
		/// same enemy can differ: ground enemies on Volcano and Sky are refused 2 times in 3,
		/// flyers on Factory 2 in 3, and flyers on Desert 4 in 5.
		/// </summary>
		public static bool DoNotSpawn(int enemytype, int enemysubtype)
		{
			if (enemytype == 6 && enemysubtype == 1)
			{
				// Type 6 subtype 1 is refused whenever the play area is larger than the screen in
				// either direction.
				if (playheight > screenheight ||
					playwidth > screenwidth)
				{
					return true;
				}
			}
			if (enemytype == 17 &&//geltero
				IsWeather(WeatherEffect.Rain))
			{
				return true;
			}
			if (enemytype == 11 &&//fish to click
				IsWeather(WeatherEffect.Rain))
			{
				return true;
			}
			if (
				(enemytype == 3 || enemytype == 15))//all flyers except dragote since you have to kill it remotely
			{
				if (terrainType == TerrainType.Sky ||
					terrainType == TerrainType.Space)
				{
					return true;
				}
			}
			if (enemytype == 14 &&
				enemysubtype == 1 &&//no ruidoses except Gruurm, who has no 1s
				terrainType == TerrainType.Cave)
			{
				return true;
			}
			if (enemytype == 14 &&//no ruidoses in space
				terrainType == TerrainType.Space)
			{
				return true;
			}
			if (enemytype == 6 && enemysubtype == 1 &&//no 3-headed trigas in space
				terrainType == TerrainType.Space)
			{
				return true;
			}
			if (enemytype == 13 && terrainType == TerrainType.Space)//rats
			{
				return true;
			}
			if (enemytype == 2 && //gergals
				terrainType == TerrainType.Space &&
				rand.Next(0, 3) >= 0)
			{
				return true;
			}
			if (enemytype == 55 && //gerfeather
				(terrainType == TerrainType.Sky ||
					terrainType == TerrainType.Space))
			{
				return true;
			}
			if (enemytype == 11 || enemytype == 17)//no fishes in ocean
			{
				if (terrainType == TerrainType.Ocean)
				{
					return true;
				}
			}
			if (enemytype == 54 && terrainType == TerrainType.Space)//no geltechis in space
			{
				return true;
			}
			if (enemytype == 55 && terrainType == TerrainType.Volcano)//no gerfeathers in volcano
			{
				return true;
			}
			if (terrainType == TerrainType.Volcano ||
				terrainType == TerrainType.Sky)
			{
				if (EnemyIsGround(enemytype, enemysubtype) &&
					rand.Next(0, 3) > 0)
				{
					return true;
				}
			}
			if (terrainType == TerrainType.Factory)
			{
				if (EnemyIsFlying(enemytype, enemysubtype) &&
					rand.Next(0, 3) > 0)
				{
					return true;
				}
			}
			if (terrainType == TerrainType.Desert)
			{
				if (EnemyIsFlying(enemytype, enemysubtype) &&
					rand.Next(0, 5) > 0)
				{
					return true;
				}
			}

			//special cases
			if (wavenum > 15)//tenton too hard
			{
				if (enemytype == 25)
				{
					return true;
				}
			}
			if (wavenum > 60)//niretch
			{
				if (enemytype == 0 && enemysubtype == 0)
				{
					return true;
				}
			}
			return false;
		}
	}
}
