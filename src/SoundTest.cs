/*
 * Runs the sound test screen: a list of songs with selectable variations, plus rows for music
 * volume, an HP-warning level, a play-forever lock and exit. Init builds the rows and resets the
 * static state. Update handles input, the falling bars and the enemy parade each frame. Draw
 * renders the bars, the enemies, the option panel and then the Font's stored strings, in that
 * order. Selecting a song row starts playback and writes its name and descriptions as Font strings
 * that stay until erased. All state is static, so Init must run before Update or Draw, and Exit
 * decides whether the lock and the parade survive to the next visit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace kitty
{
	public static class SoundTest
	{
		/// <summary>
		/// Height of each of the ten bars as a fraction of the 600-pixel screen height; Update
		/// lowers it every frame and beats refill it.
		/// </summary>
		public static float[] bars;
		/// <summary>
		/// barstop is the peak marker hanging above each bar; it falls at barstopspeed, which grows
		/// each frame until the marker meets its bar.
		/// </summary>
		public static float[] barstop, barstopspeed;
		/// <summary>
		/// Index into options of the focused row; -1 means the first Update has not yet drawn the
		/// screen.
		/// </summary>
		public static int cursor;
		/// <summary>
		/// HP-warning setting from 0 to 1 in steps of 0.2; it drives both the VolumeH audio
		/// variable and the warning drawn at the end of Draw.
		/// </summary>
		public static float warningpercent;
		/// <summary>
		/// Rows in screen order: one per song, then the settings and exit rows; Exit sets it to
		/// null.
		/// </summary>
		static List<SoundTestEntry> options;
		public static bool active = false;
		/// <summary>
		/// Play-forever flag: when set, Init leaves the current music playing and the first Update
		/// puts the cursor on the playing song.
		/// </summary>
		public static bool soundlocked = false;
		/// <summary>
		/// Parade of walking enemies; created lazily and kept across visits while the lock is on.
		/// </summary>
		public static List<SoundTestEnemy> enemies;
		/// <summary>
		/// Frames since the last beat that was allowed to spawn; a spawn needs at least 10.
		/// </summary>
		static int timesincespawn = 0;
		static Random rand;
		/// <summary>
		/// Gates the beat refill of the bars, so they stay flat until music is started from this
		/// screen or kept playing by the lock.
		/// </summary>
		static bool played;
		public static void Init()
		{
			rand = new Random();
			bars = new float[10];
			barstop = new float[10];
			barstopspeed = new float[10];
			active = true;
			warningpercent = 0;

			options = new List<SoundTestEntry>();

			// Silences the HP-warning layer until Update applies the setting.
			Sound.audioEngine.SetGlobalVariable("VolumeH", 0f);
			// idtoy reorders the songs: row a shows song idtoy[a], so row 3 holds song 4 and row 5
			// holds song 3.
			int[] idtoy = new int[] { 0, 1, 2, 4, 5, 3, 7, 6 };
			for (int a = 0; a < Sound.musicnames.GetLength(0); a++)
			{
				options.Add(new SoundTestEntry(idtoy[a], a));
			}
			// Settings rows start at the song count plus one, leaving an empty row between the
			// songs and the settings.
			options.Add(new SoundTestEntry(-2, Sound.musicnames.GetLength(0) + 1));//music volume
			options.Add(new SoundTestEntry(-4, Sound.musicnames.GetLength(0) + 2));//hp warning
			options.Add(new SoundTestEntry(-3, Sound.musicnames.GetLength(0) + 3));//play forever
			options.Add(new SoundTestEntry(-1, Sound.musicnames.GetLength(0) + 4));//return

			// An existing list is reused, so a parade that Exit kept under the lock carries on.
			if (enemies == null)
			{
				enemies = new List<SoundTestEnemy>();
			}
			played = false;
			// Without the lock the playing music fades out; with it the music keeps playing and
			// the bars react at once.
			if (!soundlocked)
			{
				Sound.MusicFade(120);
			}
			else
			{
				played = true;
			}
			// -1 defers drawing the title and rows to the first Update, which has the Font.
			cursor = -1;
		}
		public static void Update(Input input, Font font)
		{
			if (Main.gamemode == Main.GameMode.SoundTest)
			{
				// First frame after Init: draws the title and the text of every row.
				if (cursor == -1)
				{
					font.EraseStrings(0, -1, AppearEffect.None, 0);
					font.UseAltFont(1);
					font.DrawStringCenter(0, 8, "Sound Test", new Vector2(400, 50), Color.White, 60,60, AppearEffect.StretchHorizontal, 2, FontEffect.Highlight);

					if (!soundlocked)
					{
						// Each row is updated unfocused first so it draws its gray text; row 0 is
						// then selected without playing so its description fills the right panel.
						for (int a = 0; a < options.Count(); a++)
						{
							options[a].Update(false,font);
						}
						options[0].Select(font,false);
						cursor = 0;
					}
					else
					{
						// With the lock on, finds the row of the playing song and moves its
						// variation cursor to the playing track.
						int curid = 0;
						for (int a = 0; a < options.Count(); a++)
						{
							if (options[a].songid == Sound.currentsong)
							{
								// An index that runs past the tables is caught and ignored,
								// leaving the cursor where the walk stopped.
								try
								{
									// Song 3 on track 2: totalid becomes 25, Switch(1) takes it to
									// 26 and Switch(-1) back to 25, where Switch forces
									// currentcursor to 4, the extra variant that only totalid can
									// reach.
									if (Sound.currentsong == 3 && Main.musictrack == 2)
									{
										options[a].totalid = 25;
										options[a].Switch(1);
										options[a].Switch(-1);
									}
									else
									{
										// Walks to the song's first slot in musicchoicesmain, then
										// steps forward one variation per slot until
										// musicchoicesvars equals the 1-based track number, so a
										// song's variations are expected in adjacent slots.
										int id = 0;
										while (Sound.musicchoicesmain[id] != options[a].songid)
										{
											id++;
										}
										while (Sound.musicchoicesvars[id] != Main.musictrack + 1)
										{
											id++;
											options[a].currentcursor++;
										}
									}
								}
								catch (Exception e)
								{
								}
								options[a].Select(font,false);
								// A spoiler row answers its first Select with a warning and sets
								// its flag; the second Select then shows the real description.
								if (options[a].IsSpoilers())
								{
									options[a].Select(font, false);
								}
								curid = a;
							}
						}
						for (int a = 0; a < options.Count(); a++)
						{
							options[a].Update(false, font);
						}
						// Selects the found row again after the unfocused updates so the panel
						// shows its text, then focuses it.
						options[curid].Select(font, false);
						cursor = curid;
					}
				}
				// SoundTestEntry.Update redraws text only for rows whose focus changed or that
				// were switched.
				for (int a = 0; a < options.Count(); a++)
				{
					options[a].Update(cursor == a,font);
				}

				// Left and right change the focused row's value: its variation, the volume, the
				// warning level or the lock.
				if (input.Left() == input.push)
				{
					options[cursor].Switch(-1);
				}
				if (input.Right() == input.push)
				{
					options[cursor].Switch(1);
				}



				Sound.audioEngine.SetGlobalVariable("Water", 0f);
				// Below 0.1 the layer is silent; otherwise the gain is the sine of
				// warningpercent*30+60 degrees, e.g. 0.2 gives sin 66° ≈ 0.91 and 1 gives sin 90°
				// = 1, so every nonzero setting is close to full gain.
				if (warningpercent < 0.1)
				{
					Sound.audioEngine.SetGlobalVariable("VolumeH", 0f);
				}
				else
				{
					Sound.audioEngine.SetGlobalVariable("VolumeH", (float)Math.Sin(MathHelper.ToRadians(warningpercent * 30 + 60)) * 1f);
				}



				// If both are held, Up wins because it is applied last.
				int difup = 0;
				if (input.DownRepeat())
				{
					difup = 1;
				}
				if (input.UpRepeat())
				{
					difup = -1;
				}
				cursor += difup;
				// Adding the count before the modulo keeps the index positive: moving up from row
				// 0 of 12 gives (-1+12)%12 = 11.
				cursor = (cursor + options.Count()) % options.Count();


				for (int a = 0; a < bars.Length; a++)
				{
					// Bars fall by 1/45 per frame, so a full bar empties in 45 frames.
					bars[a] -= 0.022222223f;
					bars[a] = MathHelper.Clamp(bars[a], 0f, 1f);
				}
				// Peak markers fall with growing speed, 0.0005 more per frame; once a marker
				// reaches its bar, or the bar jumps above it, it snaps to the bar and stops.
				for (int a = 0; a < bars.Length; a++)
				{
					barstop[a] -= barstopspeed[a];
					if (barstop[a] <= bars[a])
					{
						barstop[a] = bars[a];
						barstopspeed[a] = 0;
					}
					else
					{
						barstopspeed[a] += 0.0005f;
					}
				}
			}
			// Outside the game-mode check, so the bars refill whenever Update runs on a beat while
			// the music fade is above 0.
			if (Main.onbeat && Sound.musicvolumefade > 0)
			{
				for (int a = 0; a < bars.Length; a++)
				{
					// On every fourth beat all bars jump; on other beats each bar has an even
					// chance. Heights fall in 0.3 to 1.3, times 0.8 off the fourth beat and times
					// the music volume percent; the decay step clamps them to 1 on the next
					// sound-test frame.
					if (rand.Next(0, 2) == 0 || Sound.beatnum % 4 == 0)
					{
						if (played)
						{
							bars[a] = (float)rand.NextDouble() + 0.3f;
							if (Sound.beatnum % 4 != 0)
							{
								bars[a] *= 0.8f;
							}
							bars[a] *= Sound.GetMusicVolumePercent();
						}
					}
				}
			}
			UpdateEnemyParade();

			if (Main.gamemode == Main.GameMode.SoundTest)
			{
				// Back only fades the music; leaving the screen goes through the exit row, which
				// sets Main.nextmode.
				if (input.Back() == input.push)
				{
					Sound.MusicFade(120);
				}
				// Confirm passes play = true, so the focused song starts.
				if(input.Select() == input.push)
				{
					options[cursor].Select(font, true);
				}
				// totalframes also drives the color sweep of song 3's bars in Draw.
				Main.totalframes++;
			}
		}
		public static void UpdateEnemyParade()
		{
			if (enemies == null)
			{
				enemies = new List<SoundTestEnemy>();
			}
			// Spawning needs an even beat with the music at full volume percent; a qualifying beat
			// that comes within 10 frames of the previous one spawns nothing.
			if (Main.onbeat && Sound.beatnum % 2 == 0 && Sound.GetMusicVolumePercent() == 1f)
			{
				if (timesincespawn >= 10)
				{
					SoundTestEnemy spawn = new SoundTestEnemy();
					enemies.Add(spawn);
					// One Bunny in 15 becomes a group: 2 or 3, plus one more each time a 1-in-3
					// roll succeeds, capped at 6. The spawn itself is the first, and each extra
					// bunny gets offset 1, 2, …, which Draw uses to stack them.
					if(spawn.type == SoundTestEnemy.EType.Bunny && rand.Next(0,15) == 0)
					{
						int bunnynum = rand.Next(2, 4);
						while(rand.Next(0,3) == 0)
						{
							bunnynum++;
						}
						if(bunnynum > 6)
						{
							bunnynum = 6;
						}
						for (int a = 1; a < bunnynum; a++)
						{
							// overridetype forces the next constructor's type and is cleared
							// inside it, so it has to be set before each construction.
							SoundTestEnemy.overridetype = SoundTestEnemy.EType.Bunny;
							SoundTestEnemy bunny = new SoundTestEnemy();
							bunny.bunnyoffset = a;
							// Inserted at the front so the list tail, which the constructor checks
							// for Dayelo pairing, stays the last normal spawn; the bunnies are
							// also drawn before the others.
							enemies.Insert(0, bunny);
						}
					}
				}
				// Reset on every qualifying beat, whether or not anything spawned.
				timesincespawn = 0;
			}
			timesincespawn++;
			// Walks backwards so RemoveAt does not skip the next enemy.
			for (int a = enemies.Count() - 1; a >= 0; a--)
			{
				// Once the fade drops below 0.9, each enemy gets a 2-in-3 chance per even beat to
				// start fleeing, and nothing here clears the flag.
				if (Sound.musicvolumefade < 0.9f && Main.onbeat && rand.Next(0, 3) > 0 && Sound.beatnum % 2 == 0)
				{
					enemies[a].fleeing = true;
				}
				// The first argument counts down once over two beats: on an even beat (2 -
				// beatpercent)/2 runs from 1 to 0.5, on an odd beat (1 - beatpercent)/2 runs from
				// 0.5 to 0; beatpercent 0.25 on an even beat gives 0.875. The second argument
				// marks the start of an even beat.
				enemies[a].Update(
					(1f - (float)Sound.beatpercent + ((Sound.beatnum + 1) % 2)) / 2f,
					Main.onbeat && Sound.beatnum % 2 == 0);
				if (enemies[a].delete)
				{
					enemies.RemoveAt(a);
				}
			}
		}
		public static void Exit()
		{
			// Play-forever is cleared if the music was fading on exit; only a still-locked session
			// keeps the enemy list for the next Init.
			if (Sound.musicvolumefade < 1)
			{
				soundlocked = false;
			}
			active = false;
			options = null;
			if (!soundlocked)
			{
				enemies = null;
			}
		}
		public static void Draw(SpriteBatch spriteBatch, Font font, Effect textEffect, Texture2D[] enemytexture)
		{
			// Bars are drawn additively, so overlapping outlines brighten.
			spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None);
			for (int a = 0; a < bars.Length; a++)
			{
				Color barcol = new Color(1f, 1f, 1f, 0.2f);
				// For song 3 the bar color sweeps between white and magenta, across the bars and
				// over time with an 80-frame period, and blends back toward plain white as
				// musicfadepercent[2] falls.
				if (Sound.currentsong == 3)
				{
					float fade = Main.musicfadepercent[2];
					float change = (float)Math.Sin(((float)a / (float)bars.Length + (float)Main.totalframes / 120f) * (float)Math.PI * 3) * 0.5f + 0.5f;
					barcol = Color.Lerp(new Color((byte)255, (byte)255, (byte)255), new Color((byte)255, (byte)0, (byte)255), change);
					barcol.A = 130;
					barcol = Color.Lerp(barcol, new Color(1f, 1f, 1f, 0.2f), 1f - fade);
				}
				// Heights are cut to even numbers, e.g. a bar of 0.5025 gives 301 and is drawn at
				// 300.
				int height = (int)(bars[a] * 600);
				if (height % 2 == 1)
				{
					height--;
				}
				// Ten 74-pixel bars on an 80-pixel pitch fill the 800-pixel width, growing up from
				// y 600.
				Rectangle barspos = new Rectangle(a * 80 + 3, 600 - height, 74, height);
				spriteBatch.Draw(Main.whitepixel, barspos, barcol);
				Main.DrawBorder(spriteBatch, Main.whitepixel, new Color(barcol, 1f), 1, barspos.Center.X, barspos.Center.Y, barspos.Width, barspos.Height);
				// A second outline, 60 pixels wider on each side, overlaps the neighbouring bars.
				barspos.Width += 120;
				barspos.X -= 60;
				Main.DrawBorder(spriteBatch, Main.whitepixel, new Color(barcol, 1f), 1, barspos.Center.X, barspos.Center.Y, barspos.Width, barspos.Height);
				
				height = (int)(barstop[a] * 600);
				if (height % 2 == 1)
				{
					height--;
				}
				// The peak marker is a 4-pixel strip at barstop's height.
				barspos = new Rectangle(a * 80 + 3, 600 - height, 74, 4);
				spriteBatch.Draw(Main.whitepixel, barspos, barcol);
				Main.DrawBorder(spriteBatch, Main.whitepixel, new Color(barcol, 1f), 1, barspos.Center.X, barspos.Center.Y, barspos.Width, barspos.Height);

			}
			
			// Ended before the enemies because each enemy's Draw opens its own batch.
			spriteBatch.End();
			foreach (SoundTestEnemy se in enemies)
			{
				se.Draw(spriteBatch,enemytexture);
			}
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
			// A translucent panel from y 90 to 410, with white rules on both edges and a divider
			// at x 300 between the list and the description.
			spriteBatch.Draw(Main.whitepixel, new Rectangle(0, 90, 800, 320), new Color(0, 0, 40, 150));
			spriteBatch.Draw(Main.whitepixel, new Rectangle(0, 88, 800, 2), new Color(1f, 1f, 1f, 0.7f));
			spriteBatch.Draw(Main.whitepixel, new Rectangle(0, 410, 800, 2), new Color(1f, 1f, 1f, 0.7f));

			spriteBatch.Draw(Main.whitepixel, new Rectangle(300, 90, 2, 320), new Color(1f, 1f, 1f, 0.7f));

			for (int a = 0; a < options.Count(); a++)
			{
				options[a].Draw(spriteBatch, font);
			}
			spriteBatch.End();
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
			// DrawAllStrings(0, 0) is drawn inside textEffect's first pass, and DrawAllStrings(0,
			// 1) after it without the effect.
			textEffect.Begin();
			textEffect.CurrentTechnique.Passes[0].Begin();
			font.DrawAllStrings(0,0);
			textEffect.CurrentTechnique.Passes[0].End();
			textEffect.End();

			spriteBatch.End();
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
			font.DrawAllStrings(0, 1);
			spriteBatch.End();

			// Warning strength uses the two-beat countdown without the halving given to enemies,
			// so it runs from 2 to 0 before being scaled by the setting and the music volume.
			Main.DrawHPWarning((1f - (float)Sound.beatpercent + ((Sound.beatnum + 1) % 2))*
				warningpercent * Sound.GetMusicVolumePercent(), spriteBatch);
		}
		/// <summary>
		/// General description of a song id; any id outside 0 to 7, including -1, gives "No
		/// description".
		/// </summary>
		public static string GetDesc1(int songid)
		{
			if (songid == 0)
			{
				return "The menu theme, so it's one of the songs that you'll be listening to the most. It also has the shortest loop of any song here.";
			}
			if (songid == 1)
			{
				return "The first piece of music composed for this game, a remix of Raindrops on a Dream. (I promise I'll finish AWC, but Copy Kitty is more important right now!)";
			}
			if (songid == 2)
			{
				return "Another remix of one of my previous songs, but completely different in tone.";
			}
			if (songid == 3)
			{
				return "This was the first song that I prototyped in Famitracker before making the full version. I based it off the general style of Mega Man boss themes.";
			}
			if (songid == 4)
			{
				return "The theme for more difficult levels. I wanted it to still sound energetic, but a bit ominous too.";
			}
			if (songid == 5)
			{
				return "Made for sky and space levels. After making the prototype in Famitracker, the first 2 finalized versions were composed simultaneously.";
			}
			if (songid == 6)
			{
				return "The final boss, for now. This is the culmination of everything you've worked for!";
			}
			if (songid == 7)
			{
				return "The first of the three major bosses - Arikan! Prepare yourself for the clash of the ages!";
			}
			return "No description";
		}
		/// <summary>
		/// Description of one variation, indexed from 0 (Select passes the 1-based musicchoicesvars
		/// value minus one). A leading '!' marks it special, which Select checks and strips.
		/// Unknown pairs give "No description", whose first character is not '!'.
		/// </summary>
		public static string GetDesc2(int songid, int variation)
		{
			if (songid == 0)
			{
				if (variation == 0)
				{
					return "This was actually the first version of it that I made, and was the main menu theme for quite a while. The trumpet is awesome but it never really seemed to fit the main menu... it worked fine after I switched it to the enemy database though.";
				}
				if (variation == 1)
				{
					return "This version was really easy to make actually, it's mostly just an instrument swap. I just wanted something relaxing for when you're flipping through pictures in the gallery, so I replaced everything with bells and then edited it from there. Mostly, I just changed the drums.";
				}
				if (variation == 2)
				{
					return "Story time! My first experience in game design was Chu Chu Rocket, for the Dreamcast. It had a very nice level editor, and I spent many hours locked away in my room, creating mazes for mice to run through. That's why I put a level editor in this game, so other people might experience the same joy. This song contains a few small throwbacks to Chu Chu Rocket too.";
				}
				if (variation == 3)
				{
					return "This variation came about because I needed something for the training mode - I thought it would be very powerful to immediately transition into a new version once Flux booted up, without missing a beat. So, I had images of virtual reality (Tron and stuff like that) in my head as I was composing it, and that's probably why it became fitting for the main menu as well.";
				}
				if (variation == 4)
				{
					return "A little experimental variation made specifically for a few scenes. The other variations of this song all follow an \"A - B - A - B\" pattern for looping, with the second half being only a small edit of the first. But since this one will only be heard briefly anyway, it's exactly half the length of the others - the fade transition will be smooth regardless of which half it's at.";
				}
			}
			if (songid == 1)
			{
				if (variation == 0)
				{
					return "This was the first variation I made, a pretty basic one. I modified the end part and added trumpets recently though, because otherwise this seemed a bit generic compared to the rest of them. This song is what convinced me to have multiple variations, since I didn't want it to get repetitive in Endless Mode.";
				}
				if (variation == 1)
				{
					return "Guitars are pretty fun to work with. I don't think this is the best I could have done for this song, but it still ended up pretty cool! Because each variation of the same song needs to use the same general layout and the same key signature and stuff, sometimes it's hard to get certain musical styles to work.";
				}
				if (variation == 2)
				{
					return "For some reason, orchestral music and techno fit pretty well together. I'm actually a pretty big fan of orchestral music, but it's really hard to compose normally, unless I do some strange mashup like this. I also wanted an excuse to have a cello solo.";
				}
				if (variation == 3)
				{
					return "I don't even know what genre to call this variation... \"techno\" seems too generic, maybe it's acid or trance too? In any case, this is my personal favorite version of the song, and I think it has the most variety out of all of them.";
				}
			}
			if (songid == 2)
			{
				if (variation == 0)
				{
					return "I wanted something happier and calmer for the more tactical Mission Mode, as opposed to the always-pressing-forward feel of Blueberry Bubble. I messed around a lot with basic synths here, just normal square or triangle waves with some filters applied. It gives it a very computer-generated feel without falling into the normal high-energy repetitive techno stuff.";
				}
				if (variation == 1)
				{
					return "I had apparently started making this variation soon after finishing the main one, but completely forgot about it. When going through all the songs for the Waveform Compilation, I stumbled onto it again, and finished it up. This means it's the only song that I made specifically for the remix album, and then only later put it into the actual game.";
				}
			}
			if (songid == 3)
			{
				if (variation == 0)
				{
					return "I wanted something intense for boss battles. Maybe I should mention that I didn't expect bosses in this game to be so popular - Endless Mode was supposed to be the main game mode, with lots of small enemies to destroy and no bosses in sight.";
				}
				if (variation == 1)
				{
					return "This is only a slight variation of the normal song, made for Hard Mode bosses. They're a lot harder than the other missions, so a music swap helps keep things fresh as you repeatedly bash yourself against a washing machine's gilded muscles.";
				}
				if (variation == 2)
				{
					return "If you are wondering ameowt this song, it happened because I discovered the \"Boingmeow\" instrument and replaced some stuff with it. I decided that it was purrfect and needed to go in the game somewhere, since I was feline weird that day.";
				}
				if (variation == 3)
				{
					return "This version is for Endless Mode bosses. It's a bit crazier than Demolition, because you don't have any time to think or plan ahead in Endless. It took a pretty long time before that mode had bosses, but I'm hoping they were worth the wait!";
				}
				if (variation == 4)
				{
					return "Exgal starts out with the normal boss music but gets more corrupted as the fight goes on. That's a cool gimmick, but it wouldn't quite work for Aekros, so I made a new variation just for this one battle. We spent about a month making this boss, so I hope it was worth it! Wish us luck on the next one, it's going to be even bigger!";
				}
			}
			if (songid == 4)
			{
				if (variation == 0)
				{
					return "This is another song inspired by Mega Man, as you can probably tell from the 8-bit triangle drums. This variation is a little repetitive on purpose, but I still switch it up a little. This had a bit of Kirby inspiration too, with repeating the same thing twice but with different instruments each time.";
				}
				if (variation == 1)
				{
					return "This version happened because I was messing around with synth plugins and found that scratchy thing. The rest kinda just composed itself!";
				}
				if (variation == 2)
				{
					return "Melbevex pointed out that there's no cave music, so I made this version of the song. It ended up sounding more calm and serene than I expected, so it's used for nature levels as well.";
				}
			}
			if (songid == 5)
			{
				if (variation == 0)
				{
					return "Trying to capture the feel of flying is pretty hard! I used lots of fluctuating volumes, which gives it a \"swooping\" feel. Hypersaw is my favorite synth ever (along with its variations) - that's the one you hear for the main melody, the angelic-sounding one. I use it for a few other songs, but it really shines here.";
				}
				if (variation == 1)
				{
					return "Have you ever thought about how space has no sounds at all, and yet things like this are universally and immediately recognizable as \"space music\"?";
				}
				if (variation == 2)
				{
					return "!Sam's Comments:` /The first collaborative song! I offered to do a song variant for Copy Kitty, and Banana Bastion got suggested because it only had two.` /Dark sounding songs aren't too difficult to do, but making a dark version of an uplifting song while using the same key can be tricky. I started with the idea of subtle downwards melodies, and the rest of the composition progressed naturally from that. Overall, it was a neat challenge, and I hope this song fits nicely alongside Robin's versions!";
				}
				if (variation == 3)
				{
					return "I wanted this to be the exact opposite of Banana Blight. This will probably be the last new stage song that you hear when playing, so I made sure to make it really unique and memorable. This version actually starts at a different point in the loop, since I wanted the bell part to play during the cutscene, and only have the organs play when the stage is revealed.";
				}
			}
			if (songid == 6)
			{
				if (variation == 0)
				{
					return "Trumpets! This was really fun to make since I got to use a bunch of non-standard stuff, like that snare drum. And also trumpets. I also played around a lot with the HP warning beat in this song, like making it 3-3-2 instead of just 4-4, because I figure you're going to be at low health a lot when fighting these!";
				}
				if (variation == 1)
				{
					return "When looking for references for giant robot music, Melbevex pointed out the final boss of \"Sonic 3 and Knuckles\", which is what I based the intro riff on. That boss was actually the same kind of feel I wanted for these bosses too, but more for the Virs than the Dengrahx.";
				}
				if (variation == 2)
				{
					return "When making the fight, both me and Melbevex noticed that the inside portion was really cool when it just had the background machinery and laser sounds, with no music. I found a compromise here, having it just really quiet and tense. Try turning off the music next time - the machinery sounds are pretty cool!";
				}
			}
			if (songid == 7 && variation == 0)
			{
				return "The Arikan battle ended up being a huge hit among players, more than me and Melbevex expected! So, this song was added long after Arikan was already in the game. Obviously I was going for an eastern feel here, which was really fun to work with! I used stuff like Studio Ghibli movies and \"Muramasa: The Demon Blade\" as inspiration. It's also the only song so far where I mess with the time signature a bit.";
			}
			return "No description";
		}
		/// <summary>
		/// One row of the list: song rows have songid 0 or above, settings rows use -2 to -4 and
		/// the exit row uses -1.
		/// </summary>
		public class SoundTestEntry
		{
			public int songid;
			/// <summary>
			/// Position among this song's variations, 0 to numchoices-1, or 4 for the extra song 3
			/// variant.
			/// </summary>
			public int currentcursor;
			/// <summary>
			/// Width of the focus bar from 0 to 1.
			/// </summary>
			float activepercent;
			/// <summary>
			/// Row index used by GetY and as the Font string group 10 + y.
			/// </summary>
			int y;
			/// <summary>
			/// Number of slots in musicchoicesmain holding this song id.
			/// </summary>
			int numchoices;
			/// <summary>
			/// Focus state when the text was last drawn; it starts true so the first unfocused
			/// Update draws the row.
			/// </summary>
			bool highlighted;
			/// <summary>
			/// Direction of a change that needs a redraw with a scroll effect; cleared after the
			/// redraw.
			/// </summary>
			int switchdirection;
			/// <summary>
			/// Net left/right presses wrapped to 0..49; for song 3 the value 25 selects the extra
			/// variant.
			/// </summary>
			public int totalid;
			/// <summary>
			/// Set while this row's spoiler warning is showing, so the next Select plays instead of
			/// warning.
			/// </summary>
			bool spoilerwarning;
			/// <summary>
			/// Song and variation whose text fills the panel, shared by all rows; -1 forces a
			/// redraw.
			/// </summary>
			static int lastplayed = -1;
			static int lastplayedvariation = -1;

			public SoundTestEntry(int songID, int Y)
			{
				// Each construction resets lastplayed, so a freshly built list redraws the panel
				// on its first Select.
				lastplayed = -1;
				songid = songID;
				y = Y;
				currentcursor = 0;
				activepercent = 0;
				numchoices = 0;
				switchdirection = 0;
				highlighted = true;
				// A song listed in three slots gets 3; an id absent from the table gets 0.
				for (int a = 0; a < Sound.musicchoicesmain.Length; a++)
				{
					if (Sound.musicchoicesmain[a] == songid)
					{
						numchoices++;
					}
				}
			}
			public void Update(bool focused, Font font)
			{
				if (focused)
				{
					// Changes by 0.1 per frame, so the focus bar fully grows or shrinks in 10
					// frames.
					activepercent += 0.1f;
				}
				else
				{
					activepercent -= 0.1f;
				}
				activepercent = MathHelper.Clamp(activepercent, 0f, 1f);
				// Text is rebuilt only when focus changes or a Switch left a direction; otherwise
				// the earlier strings stay as drawn.
				if (focused != highlighted || switchdirection != 0)
				{
					highlighted = focused;
					FontEffect effect;
					AppearEffect appear = AppearEffect.StretchVertical;
					Color textcol;
					string text = GetName();
					if (focused)
					{
						// && binds tighter than ||, so arrows surround rows with two or more
						// variations and the three settings rows; other rows get two spaces of
						// padding on each side.
						if (numchoices >= 2 || songid <= -2 && songid >= -4)
						{
							text = font.L() + " " + text + " " + font.R();
						}
						else
						{
							text = "  " + text + "  ";
						}
						// Spoiler rows show red when focused and dark red otherwise.
						if (IsSpoilers())
						{
							textcol = new Color(255, 70, 70);
						}
						else
						{
							textcol = Color.White;
						}
						effect = FontEffect.Flame;
					}
					else
					{
						// Leaving a row clears its pending spoiler warning, so coming back needs
						// two selects again.
						spoilerwarning = false;
						if (IsSpoilers())
						{
							textcol = new Color(128, 0, 0);
						}
						else
						{
							textcol = Color.Gray;
						}
						effect = FontEffect.None;
					}
					// With the lock on, the play-forever row loses three quarters of its blue,
					// tinting white toward yellow.
					if (songid == -3 && soundlocked)
					{
						textcol.B /= 4;
					}
					// The scroll effect matches the direction of the change.
					if (switchdirection < 0)
					{
						appear = AppearEffect.ScrollLeftSmall;
					}
					if (switchdirection > 0)
					{
						appear = AppearEffect.ScrollRightSmall;
					}
					font.EraseStrings(0, 10 + y, appear, 0);
					int size = 26;
					// Song names start at size 32 and shrink one step at a time until they fit in
					// 290 pixels, left of the divider at x 300; other rows use a fixed 26.
					if (songid >= 0)
					{
						size = 32;
						while (Font.GetStringWidth(text, size) > 290)
						{
							size--;
						}
					}
					// Text sits at x 10, 16 pixels below the top of the row's bar from GetY.
					font.DrawString(0, 10 + y, text, new Vector2(10, GetY() + 16), textcol, size, songid >= 0 ? 32 : 26, appear, 0, effect);
					switchdirection = 0;
				}
			}
			public void Switch(int direction)
			{
				spoilerwarning = false;
				// Adding 50 before the modulo keeps the value in 0 to 49: from 0, one left press
				// gives 49.
				totalid += direction;
				totalid = (totalid + 50) % 50;
				if (songid == -2)
				{
					float oldvolume = Sound.musicvolume;
					// Volume moves in tenths and is rounded to one decimal so repeated steps do
					// not drift; the Music category gets it times the song's multiplier and the
					// current fade.
					Sound.musicvolume = MathHelper.Clamp(Sound.musicvolume + direction / 10f, 0f, 1f);
					Sound.musicvolume = (int)Math.Round(Sound.musicvolume * 10f) / 10f;
					Sound.audioEngine.GetCategory("Music").SetVolume(Sound.musicvolume * Sound.musicvolumemult[Sound.currentsong] * Sound.musicvolumefade);
					// switchdirection is set only on a real change, so pressing past 0 or 1 does
					// not replay the scroll.
					if (oldvolume != Sound.musicvolume)
					{
						switchdirection = direction;
					}
				}
				if (songid == -4)
				{
					float oldwarning = warningpercent;
					warningpercent += direction / 5f;
					warningpercent = MathHelper.Clamp(warningpercent, 0f, 1f);
					// Steps are 0.2, so any real change is larger than 0.1.
					if (Math.Abs(oldwarning - warningpercent) > 0.1f)
					{
						switchdirection = direction;
					}
				}
				if (songid == -3)
				{
					// Either direction toggles the lock.
					soundlocked = !soundlocked;
					switchdirection = direction;
				}
				// Settings rows and rows with one variation skip this; variations wrap at both
				// ends.
				if (numchoices >= 2)
				{
					currentcursor += direction;
					if (currentcursor >= numchoices)
					{
						currentcursor = 0;
					}
					if (currentcursor < 0)
					{
						currentcursor = numchoices - 1;
					}
					switchdirection = direction;
					// totalid 25 forces variation 4, the extra song 3 entry outside numchoices; it
					// is reached after 25 net right presses from 0, or 25 left presses since -25
					// wraps to 25.
					if (songid == 3 && totalid == 25)
					{
						currentcursor = 4;
					}
					// A spoiler variation 3 of song 3 is skipped by switching once more in the
					// same direction, which also moves totalid again.
					if (songid == 3 && currentcursor == 3 && IsSpoilers())
					{
						Switch(direction);
					}
				}
			}
			/// <summary>
			/// Song rows are 23 pixels apart from y 100 and other rows 21 apart from 120, e.g. with
			/// 8 songs the exit row (y 12) sits at 372.
			/// </summary>
			public float GetY()
			{
				if (songid >= 0)
				{
					return y * 23 + 100;
				}
				return y * 21 + 120;
			}
			/// <summary>
			/// Before checking, sets Main.currentCharacter to 0 and Main.levels to Main.levelsboki,
			/// changing that global state on every call; the row's cursor position is passed as the
			/// variation.
			/// </summary>
			public bool IsSpoilers()
			{
				Main.currentCharacter = 0;
				Main.levels = Main.levelsboki;
				return IsSpoilers(songid, currentcursor);
			}
			/// <summary>
			/// Songs 7 and 6 count as spoilers until their named level is reported beaten;
			/// variation 3 of songs 5 and 3 does so until its level is reported beaten on hard.
			/// </summary>
			public static bool IsSpoilers(int songid, int variation)
			{
				if (songid == 7 && !Main.IsBeatenEitherCharacter("*arikan"))
				{
					return true;
				}
				if (songid == 6 && !Main.IsBeatenEitherCharacter("*superrobots"))
				{
					return true;
				}
				if (songid == 5 && variation == 3 && !Main.IsBeatenHardEitherCharacter("DevilsMachine"))
				{
					return true;
				}
				if (songid == 3 && variation == 3 && !Main.IsBeatenHardEitherCharacter("exgal"))
				{
					return true;
				}
				return false;
			}
			/// <summary>
			/// The focus bar starts at x -1, so its left outline is off screen, and it widens up to
			/// 301 pixels with activepercent.
			/// </summary>
			public void Draw(SpriteBatch spriteBatch, Font font)
			{
				Rectangle bar = new Rectangle(-1, (int)GetY() + 4, (int)(300 * activepercent) + 1, 25);
				spriteBatch.Draw(Main.whitepixel, bar, new Color(1f, 1f, 1f, 0.2f));
				Main.DrawBorder(spriteBatch, Main.whitepixel, Color.White, 1, bar.Center.X, bar.Center.Y, bar.Width, bar.Height);
			}
			public int GetID()
			{
				return currentcursor;
			}
			public string GetName()
			{
				string name = "";
				if (songid == -1)
				{
					name = "Exit";
				}
				else if (songid == -2)
				{
					name = "Music Volume: " + Math.Round(Sound.musicvolume * 100f) + "%";
				}
				else if (songid == -3)
				{
					name = "Play Forever: " + (soundlocked ? "Yes" : "No");
				}
				else if (songid == -4)
				{
					name = "HP Warning: " + Math.Round(warningpercent * 100f) + "%";
				}
				else
				{
					// The extra song 3 variant reads musicnames column 2 directly.
					if (songid == 3 && currentcursor == 4)
					{
						return Sound.musicnames[songid, 2];
					}
					// Finds the slot holding the GetID()-th occurrence of songid: if the song's
					// slots are 4, 5 and 9 and GetID() is 2, the loop counts 4 and 5 and stops at
					// 9. musicchoicesvars is 1-based, hence the -1.
					int found = 0;
					int id = 0;
					while (found < GetID() || Sound.musicchoicesmain[id] != songid)
					{
						if (Sound.musicchoicesmain[id] == songid)
						{
							found++;
						}
						id++;
					}
					name = Sound.musicnames[songid, Sound.musicchoicesvars[id] - 1];
				}
				return name;
			}
			public void Select(Font font, bool play)
			{
				if (songid == -1)
				{
					Main.nextmode = Main.GameMode.MainMenu;
					return;
				}
				if (songid == -3)
				{
					Switch(1);
					return;
				}
				if (songid >= 0)
				{
					int found = 0;
					int id = 0;
					bool warning = false;
					// The first select of a spoiler row shows a warning and clears lastplayed so
					// the panel redraws; the second select plays and describes it. A select on a
					// non-spoiler row clears the flag.
					if (IsSpoilers())
					{
						if (spoilerwarning)
						{
							warning = false;
						}
						else
						{
							warning = true;
							spoilerwarning = true;
							lastplayedvariation = -1;
							lastplayed = -1;
						}
					}
					else
					{
						spoilerwarning = false;
					}
					if (!warning)
					{
						// The extra song 3 variant plays track 3 and fixes id at 2 for the
						// description lookups below.
						if (songid == 3 && currentcursor == 4)
						{
							id = 2;
							if (play)
							{
								Sound.MusicPlay(songid, 3, 30, false, 60);
								played = true;
							}
						}
						else
						{
							while (found < GetID() || Sound.musicchoicesmain[id] != songid)
							{
								if (Sound.musicchoicesmain[id] == songid)
								{
									found++;
								}
								id++;
							}
							if (play)
							{
								// When song 7 is not already playing or the last song faded, its
								// track 2 is started by playing track 1, incrementing
								// Main.musictrack and setting Main.musicfade[1] with a step of
								// 0.1; otherwise song 7 plays directly. Song 7 passes 10 as the
								// last MusicPlay argument and other songs pass 60.
								if (songid == 7 && Sound.musicchoicesvars[id] == 2 && (Sound.currentsong != 7 || Sound.lastsongfaded))
								{
									Sound.MusicPlay(songid, 1, 30, false, 1);
									Main.musictrack++;
									Main.musicfadeadd[1] = 0.1f;
									Main.musicfade[1] = true;
								}
								else if (songid == 7)
								{
									Sound.MusicPlay(songid, Sound.musicchoicesvars[id], 30, false, 10);
								}
								else
								{
									Sound.MusicPlay(songid, Sound.musicchoicesvars[id], 30, false, 60);
								}
								// played lets beats refill the bars.
								played = true;
							}
						}
					}
					font.EraseStrings(0, 0, AppearEffect.StretchHorizontal, 2f);
					// Compares the '!' marker of the previous and the new variation; with
					// lastplayed -1 the lookup gives "No description", which does not count as
					// special.
					bool wasspecial = GetDesc2(lastplayed, lastplayedvariation)[0] == '!';
					bool isspecial = GetDesc2(songid, Sound.musicchoicesvars[id] - 1)[0] == '!';
					int offset = 20;
					string text = GetDesc1(songid);
					if (warning)
					{
						isspecial = true;
					}
					List<string> desclines = Font.SplitString(text, 440, 24);
					// The general description in group 1 is redrawn only when the song or the
					// specialness changes. A special or warning entry drops it and moves the
					// variation text up 40 pixels by turning offset from 20 into -20.
					if (lastplayed != songid || isspecial != wasspecial)
					{
						font.EraseStrings(0, 1, AppearEffect.StretchVertical, 0.5f);
						if (isspecial)
						{
							desclines = new List<string>();
							offset -= 40;
						}
						else
						{
							// Each string is drawn twice at the same spot: a black highlight
							// behind a white outline.
							font.DrawString(0, 1, "Robin's comments:", new Vector2(330, 140), Color.Black, 24, AppearEffect.StretchVertical, 0.5f, FontEffect.Highlight);
							font.DrawString(0, 1, "Robin's comments:", new Vector2(330, 140), Color.White, 24, AppearEffect.StretchVertical, 0.5f, FontEffect.Outline);
							for (int a = 0; a < desclines.Count(); a++)
							{
								font.DrawString(0, 1, desclines[a], new Vector2(330, 150 + a * 20 + offset), Color.Black, 24, AppearEffect.StretchVertical, 0.5f, FontEffect.Highlight);
								font.DrawString(0, 1, desclines[a], new Vector2(330, 150 + a * 20 + offset), Color.White, 24, AppearEffect.StretchVertical, 0.5f, FontEffect.Outline);
							}
						}
					}
					if (songid == 3 && currentcursor == 4)
					{
						text = GetDesc2(songid, 2);
					}
					else
					{
						text = GetDesc2(songid, Sound.musicchoicesvars[id] - 1);
					}
					// Strips the special marker before display.
					if (text[0] == '!')
					{
						text = text.Remove(0, 1);
					}
					Color textcol = Color.White;
					if (warning)
					{
						text = "Spoiler warning! `/The song or description might spoil stuff from later in the game. Click on it again if you want to listen anyway.";
						textcol = Color.Yellow;
					}
					// Group 2, holding the title and the variation text, is redrawn only when the
					// song or the variation changed.
					if (lastplayed != songid || lastplayedvariation != currentcursor)
					{
						font.EraseStrings(0, 2, AppearEffect.StretchVertical, 0.5f);
						font.DrawStringCenter(0, 2, GetName(), new Vector2(550, 110), Color.White, 34, 34, AppearEffect.StretchVertical, 0.5f, FontEffect.Highlight);
						font.DrawStringCenter(0, 2, GetName(), new Vector2(550, 110), Color.White, 34, 34, AppearEffect.StretchVertical, 0.5f, FontEffect.Boss);
						font.DrawStringCenter(0, 2, GetName(), new Vector2(550, 110), Color.White, 34, 34, AppearEffect.StretchVertical, 0.5f, FontEffect.Outline);
						List<string> lines = Font.SplitString(text, 440, 24);
						for (int a = 0; a < lines.Count(); a++)
						{
							if (lines[a].Length > 0 && lines[a][0] == '/')
							{
								lines[a] = lines[a].Remove(0, 1);
								offset += 10;
							}
							font.DrawString(0, 2, lines[a], new Vector2(330, 160 + (a + desclines.Count()) * 20 + offset), Color.Black, 24, AppearEffect.StretchVertical, 0.5f, FontEffect.Highlight);
							font.DrawString(0, 2, lines[a], new Vector2(330, 160 + (a + desclines.Count()) * 20 + offset), textcol, 24, AppearEffect.StretchVertical, 0.5f, FontEffect.Outline);
						}
					}
					// After a warning lastplayed stays -1, so the next select of the same row
					// still redraws.
					if (!warning)
					{
						lastplayed = songid;
						lastplayedvariation = currentcursor;
					}
				}
			}
		}
		/// <summary>
		/// An enemy that walks right to left below the panel, moved by the two-beat countdown and
		/// drawn from the game's sprite sheets.
		/// </summary>
		public class SoundTestEnemy
		{
			public enum EType
			{
				None,
				ExDrone,
				ExSlave,
				ExElem,
				Inensi,
				Disaro,
				Leethee,
				Bunny,
				Yolomo,
				Dayelo,
				Tasbeht,
				Virs,
			}
			/// <summary>
			/// Pairs a type with its spawn weight.
			/// </summary>
			struct enemy
			{
				public EType t;
				public int c;
				public enemy(EType T, int C)
				{
					t = T;
					c = C;
				}
			}
			public EType type;
			int subtype = 0;

			Vector2 position, target;

			/// <summary>
			/// fleeing is set by the parade once the music fades; delete tells the parade to remove
			/// the enemy.
			/// </summary>
			public bool fleeing, delete = false;
			/// <summary>
			/// Per-type state: Yolomo's jump phase, beat counts for Tasbeht and Virs, and 0 while a
			/// Dayelo flees; -1 means idle.
			/// </summary>
			int actiontimer = -1;
			/// <summary>
			/// Position in a bunny group; 0 is the leader, which picks the spins.
			/// </summary>
			public int bunnyoffset = 0;
			public static EType overridetype = EType.None;

			public SoundTestEnemy()
			{
				List<enemy> common = new List<enemy>();

				// Weights total 366, so a Virs appears about once in 366 spawns and an ExElem 60
				// times.
				common.Add(new enemy(EType.ExDrone, 30));
				common.Add(new enemy(EType.ExElem, 60));
				common.Add(new enemy(EType.ExSlave, 50));
				common.Add(new enemy(EType.Bunny, 50));
				common.Add(new enemy(EType.Inensi, 40));
				common.Add(new enemy(EType.Disaro, 40));
				common.Add(new enemy(EType.Leethee, 20));
				common.Add(new enemy(EType.Yolomo, 15));
				common.Add(new enemy(EType.Dayelo, 20));
				common.Add(new enemy(EType.Tasbeht, 40));
				common.Add(new enemy(EType.Virs, 1));
				// rand is the shared static field; it is created here if the constructor runs
				// before Init.
				if (rand == null)
				{
					rand = new Random();
				}
				int totalchoices = 0;
				foreach (enemy e in common)
				{
					totalchoices += e.c;
				}
				// Weighted pick: choice 100 skips ExDrone (100-30 = 70) and ExElem (70-60 = 10),
				// then 10 < 50 selects ExSlave.
				int choice = rand.Next(0, totalchoices);

				int id = 0;
				type = EType.None;
				while (type == EType.None)
				{
					if (choice < common[id].c)
					{
						type = common[id].t;
					}
					else
					{
						choice -= common[id].c;
					}
					id++;
				}

				if (overridetype != EType.None)
				{
					type = overridetype;
				}
				overridetype = EType.None;


				int overridevariant = -1;
				// With more than two enemies, a Dayelo at the tail without a Dayelo before it
				// makes this spawn a Dayelo with the same subtype, even over overridetype, so
				// Dayelos tend to come in pairs.
				if (enemies.Count() > 2 && enemies[enemies.Count() - 1].type == EType.Dayelo && enemies[enemies.Count() - 2].type != EType.Dayelo)
				{
					type = EType.Dayelo;
					overridevariant = enemies[enemies.Count() - 1].subtype;
				}
					if (type == EType.ExSlave)
					{
						subtype = 0;
						// ExSlave's subtype follows the playing song and track.
						if (Sound.currentsong == 5 && Main.musictrack == 2)
						{
							subtype = 1;
						}
						if (Sound.currentsong == 5 && Main.musictrack == 3)
						{
							subtype = 2;
						}
						if (Sound.currentsong == 3 && Main.musictrack == 4)
						{
							subtype = 2;
						}
					}
					if (type == EType.ExElem)
					{
						subtype = rand.Next(0, 3);
					}
					// Subtype 0 with chance 2/3, else 1; then 1 in 50 becomes 2 either way.
					if (type == EType.Bunny)
					{
						if (rand.Next(0, 3) > 0)
						{
							subtype = 0;
						}
						else
						{
							subtype = 1;
						}
						if (rand.Next(0, 50) == 0)
						{
							subtype = 2;
						}
					}
					if (type == EType.Disaro)
					{
						target.Y = 1;
						// One Disaro in six gets a random subtype from 1 to 4; the rest keep 0,
						// which Draw tints red.
						if (rand.Next(0, 6) == 0)
						{
							subtype = rand.Next(1, 5);
						}
					}
					if (type == EType.Leethee)
					{
						target.Y = rand.Next(0, 2) * 2 - 1;
						position.Y = 0;
					}
					if (type == EType.Yolomo)
					{
						subtype = rand.Next(0, 2);
					}
					if (type == EType.Dayelo)
					{
						target.Y = 1;
						position.Y = 1;
						if (overridevariant >= 0)
						{
							subtype = overridevariant;
						}
						else
						{
							// Subtype 0 or 1, then 1 in 4 becomes 2 and 1 in 10 becomes 3, with
							// the later check winning.
							subtype = rand.Next(0, 2);
							if (rand.Next(0, 4) == 0)
							{
								subtype = 2;
							}
							if (rand.Next(0, 10) == 0)
							{
								subtype = 3;
							}
						}
					}
					// Enemies start 30 pixels right of the 800-pixel screen at y 0.
					position = new Vector2(830, 0);
					if (type == EType.Tasbeht)
					{
						// Tasbeht gets up to 50 pixels of vertical jitter, and Virs starts 20
						// pixels further right.
						position.Y += (float)(rand.NextDouble() * 2 - 1) * 50;
					}
					if (type == EType.Virs)
					{
						position.X += 20;
					}
			}
			public void Update(float beattime, bool onbeat)
			{
				// Adding 1000 before the remainder wraps the countdown into [0,1): 1.0 becomes 0
				// and -0.2 becomes about 0.8.
				beattime += 1000;
				beattime %= 1;
				// Ex types drift left by 4*beattime per frame, fast just after the even beat and
				// slowing to a stop, and they steer by target.Y.
				if (type == EType.ExDrone || type == EType.ExElem || type == EType.ExSlave)
				{
					// Fleeing moves 6 pixels left per frame and keeps the last heading.
					if (fleeing)
					{
						position.X -= 6;
						position.Y += target.Y * 3;
					}
					else
					{
						Vector2 injection = Vector2.Zero;
						injection.X = beattime * -4;
						injection.Y = target.Y * 4 * beattime;

						position += injection;

						if (onbeat)
						{
							// A new heading each beat: random within ±0.5, pulled toward y 0 by
							// position.Y/100 (at y 80 the pull is -0.8), then clamped to ±1.
							target.Y = ((float)rand.NextDouble() * 2f - 1f) * 0.5f;
							target.Y -= position.Y / 100;
							target.Y = MathHelper.Clamp(target.Y, -1, 1);
						}
					}
					if (position.X < -50)
					{
						delete = true;
					}
				}

				if (type == EType.Inensi)
				{
					if (fleeing)
					{
						position.X -= 6;
					}
					else
					{
						// Inensi walks 4 pixels per frame only in the first half of each two-beat
						// cycle.
						if (beattime > 0.5f)
						{
							position.X -= 4;
						}
					}
					if (position.X < -50)
					{
						delete = true;
					}
				}

				if (type == EType.Disaro)
				{
					if (fleeing)
					{
						position.X -= 6;
					}
					else
					{
						position.X -= 2;
						// Disaro jumps (negative target.Y) on one beat in three; target.Y then
						// follows the countdown with that sign, which Draw turns into frames and a
						// lift.
						if (onbeat)
						{
							if (rand.Next(0, 3) == 0)
							{
								target.Y = -1f;
							}
							else
							{
								target.Y = 1f;
							}
						}
						target.Y = beattime * Math.Sign(target.Y);
					}
					
					if (position.X < -50)
					{
						delete = true;
					}
				}
				if (type == EType.Leethee)
				{
					if (fleeing)
					{
						position.X -= 6;
					}
					else
					{
						position.X -= 2;
						// On each beat Leethee surfaces on target.Y's side (position.Y becomes ±1)
						// and switches side one time in three; skipping beattime 0 keeps the sign
						// from being lost.
						if (onbeat)
						{
							position.Y = Math.Sign(target.Y);
							if (rand.Next(0, 3) == 0)
							{
								target.Y = -target.Y;
							}
						}
						if(beattime != 0)
						{
							target.Y = beattime * Math.Sign(target.Y);
						}
					}

					if (position.X < -50)
					{
						delete = true;
					}
				}
				if (type == EType.Yolomo)
				{
					position.X -= 2;
					if (onbeat)
					{
						// actiontimer: -1 idle, 0 rising, 1 falling. From idle it jumps with
						// chance 1/3 per beat, or at once while fleeing; otherwise it counts down
						// to -3, which forces a jump, so it idles for at most three beats.
						if (( actiontimer <= -1 && (rand.Next(0, 3) == 0 || fleeing) )
							|| actiontimer == -3)
						{
							actiontimer = 0;
						}
						else if (actiontimer == 0)
						{
							actiontimer = 1;
						}
						else if (actiontimer == 1 && (!fleeing || target.Y < 0.5f))
						{
							actiontimer = -1;
						}
						else if (actiontimer < 0)
						{
							actiontimer--;
						}
					}
					// In state 1 a fleeing Yolomo has target.Y pinned to 1, so the state-1 exit
					// above never triggers and it keeps flying up and left until deleted.
					if (fleeing && actiontimer == 1)
					{
						position.X -= 4;
						target.Y = 1f;
						position.Y -= 2;
					}
					else
					{
						target.Y = beattime;
					}
					if (position.X < -50)
					{
						delete = true;
					}
				}
				if (type == EType.Dayelo)
				{
					// A fleeing Dayelo first drops target.X to 0, then lowers it by 0.1 per frame
					// and is deleted once it passes -1, about 11 frames later; Draw squashes it
					// meanwhile.
					if (fleeing)
					{
						actiontimer = 0;
						if (target.X > 0)
						{
							target.X = 0;
						}
						else
						{
							target.X -= 0.1f;
							if (target.X < -1)
							{
								delete = true;
							}
						}
					}
					else
					{
						if (onbeat)
						{
							// Switches between top and bottom on each even beat; the starting
							// target.Y of 1 becomes -1.
							target.Y = -Math.Sign(target.Y);
						}
						target.X = beattime;
						position.X += beattime * -4;
						// Simplifies to target.Y*(2*beattime²-1)*50: with target.Y 1 it runs from
						// 50 at beattime 1, through 0 near 0.707, to -50 at 0.
						position.Y = MathHelper.Lerp(
							-target.Y + beattime * 2f * target.Y,
							-target.Y,
							1f - beattime) * 50f;

						if (position.X < -50)
						{
							delete = true;
						}
					}
				}
				if (type == EType.Bunny)
				{
					// Bunnies move 4*beattime per frame, tripled when fleeing; only the -200 limit
					// at the end deletes them.
					float speed = beattime * 4f;
					if (fleeing)
					{
						speed *= 3;
					}
					position.X -= speed;

					if (onbeat && bunnyoffset == 0)
					{
						// Only the leader picks a spin of -1, 0 or 1, doubled one time in 20 and
						// otherwise zeroed half the time; followers keep target.X at 0.
						target.X = rand.Next(0, 3) - 1;
						if (rand.Next(0, 20) == 0)
						{
							target.X *= 2;
						}
						else if (rand.Next(0, 2) == 0)
						{
							target.X = 0;
						}
					}
					target.Y = beattime;
				}
				if (type == EType.Tasbeht)
				{
					position.X -= 2;
					if (fleeing)
					{
						// A fleeing Tasbeht rises with a speed that grows by 0.2 per frame and is
						// removed above y -600.
						target.Y += 0.2f;
						position.Y -= target.Y;
						if (position.Y < -600)
						{
							delete = true;
						}
					}
					else
					{
						if (onbeat)
						{
							// The beat count alternates Tasbeht's tilt in Draw.
							actiontimer++;
						}
						target.X = beattime;
					}
				}

				if (type == EType.Virs)
				{
					// Virs moves in the second half of each cycle (beattime under 0.5), twice as
					// fast when fleeing, and is removed past x -120.
					if (beattime < 0.5f || onbeat || fleeing)
					{
						position.X -= 2;
					}
					if (fleeing)
					{
						position.X -= 2;
					}
					if (onbeat && !fleeing)
					{
						actiontimer++;
					}
					target.X = beattime;
					if (fleeing)
					{
						target.X *= 2;
					}
					if (position.X < -120)
					{
						delete = true;
					}
				}




				// Removes any type that has gone past x -200.
				if(position.X < -200)
				{
					delete = true;
				}
			}
			public void Draw(SpriteBatch spriteBatch, Texture2D[] enemytex)
			{
				// y 510 is the ground line; each type adds its own offsets.
				Vector2 hspos = new Vector2(0, 510f);
				if (type == EType.ExDrone || type == EType.ExElem || type == EType.ExSlave)
				{
					Vector2 hixantdrawn = new Vector2(-3, target.Y * 3);
					// x is fixed at -3, so curanim = 448*(round(target.Y*3)+3); a heading of 0.4
					// rounds to 1 and gives 1792, which wraps at 1600 to x 191 in the second
					// 64-pixel row.
					int curanim = (int)(((Math.Round(hixantdrawn.X) + 3)) * 64 + (Math.Round(hixantdrawn.Y) + 3) * 64 * 7);

					int herotype = 0;
					if (type == EType.ExElem)
					{
						// ExElem picks a 128-pixel band per subtype, one band past the plain
						// ExSlave.
						herotype = subtype + 1;
					}

					if (type == EType.ExSlave && subtype > 0)
					{
						Color extra = new Color(1f, 0f, 0f, 0f);
						Color extra2 = new Color(0f, 0f, 0f, 0f);
						if (subtype == 2) {
							extra = new Color(1f, 1f, 0f, 0f);
							extra2 = new Color(1f, 1f, 1f, 0f);
						}
						Main.enemyEffect.Parameters["hixantpercent"].SetValue(0);

						spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
						Main.enemyEffect.Begin();
						Main.enemyEffect.CurrentTechnique.Passes[0].Begin();
						// Tinted ExSlave: four copies 2 pixels out on a circle that turns with the
						// beat, then a center copy, all drawn through enemyEffect with
						// hixantpercent 0.
						for(int a = 0; a < 4; a++)
						{
							spriteBatch.Draw(enemytex[0], position + hspos + Main.AngleToVector(((float)a + (float)Sound.beatpercent) * (float)Math.PI * 2 / 4) * 2,
							new Rectangle(-1 + curanim % 1600, herotype * 128 + (curanim / 1600) * 64, 64, 64), extra, 0,
							Vector2.One * 32, 1f, SpriteEffects.None, 0);
						}
						spriteBatch.Draw(enemytex[0], position + hspos,
							new Rectangle(-1 + curanim % 1600, herotype * 128 + (curanim / 1600) * 64, 64, 64), extra2, 0,
							Vector2.One * 32, 1f, SpriteEffects.None, 0);
						Main.enemyEffect.CurrentTechnique.Passes[0].End();
						Main.enemyEffect.End();
						spriteBatch.End();
					}
					else
					{
						spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);

						// ExDrone uses its own sheet, texture 27, whose rows wrap at 1024.
						if (type == EType.ExDrone)
						{
							spriteBatch.Draw(enemytex[27], position + hspos,
							new Rectangle(-1 + curanim % 1024, (curanim / 1024) * 64, 64, 64), Color.White, 0,
							Vector2.One * 32, 1f, SpriteEffects.None, 0);
						}
						else
						{
							spriteBatch.Draw(enemytex[0], position + hspos,
							new Rectangle(-1 + curanim % 1600, herotype * 128 + (curanim / 1600) * 64, 64, 64), Color.White, 0,
							Vector2.One * 32, 1f, SpriteEffects.None, 0);
						}
						spriteBatch.End();
					}
				}
				if (type == EType.Inensi)
				{
					hspos.Y += 5;
					// The frame advances one step for every 2 pixels walked, cycling through 20
					// frames on a 12-column sheet that starts at y 832.
					int drawframe = 19 - ((int)((position.X + 400) / 2)) % 20;


					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
					spriteBatch.Draw(enemytex[11], position + hspos + new Vector2(0, 40),
						new Rectangle((drawframe % 12) * 64, 832 + (drawframe / 12) * 64, 64, 64), Color.White, 0,
						Vector2.One * 32, 0.75f, SpriteEffects.None, 0);
					spriteBatch.End();
				}

				if (type == EType.Bunny)
				{
					// Frame from the countdown: target.Y 0.5 gives (10+5)%20 = 15, so frame 35;
					// subtypes 1 and 2 use frames 60 later, and subtype 2 uses texture 2 with a
					// 9-pixel shift.
					int frame = 20 + (int)(((target.Y) * 20) + 5) % 20;
					Rectangle drawframe = new Rectangle(0, 0, 75, 75);
					if (subtype >= 1)
					{
						frame += 60;
					}
					drawframe.X = (frame % 12) * 75;
					drawframe.Y = (frame / 12) * 75;
					if (subtype == 2)
					{
						drawframe.Y += 9;
					}
					int tex = 1;
					if (subtype == 2)
					{
						tex = 2;
					}
					// Hop arc: percent stays 0 until target.Y reaches about 0.18 and rises to 1 at
					// target.Y 1; the height peaks at 30 pixels at percent 0.5 (target.Y about
					// 0.59), and the spin is one full turn per unit of target.X.
					float percent = Math.Max(((target.Y) * 220f) - 40, 0) / 180f;
					hspos.Y -= (float)Math.Sin(MathHelper.ToRadians(percent * 180)) * 30;
					hspos.Y += 35;
					// Each follower is drawn 35 pixels above the previous one, stacking the group.
					hspos.Y -= 35 * bunnyoffset;

					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
					spriteBatch.Draw(enemytex[tex], position + hspos, drawframe,
						Color.White, percent* target.X * MathHelper.ToRadians(360), Vector2.One * 75 / 2,
						1, SpriteEffects.None, 0);
					spriteBatch.End();
				}

				if (type == EType.Disaro)
				{
					// Walking uses frame 29 plus 30*target.Y; while jumping the sine lifts the
					// sprite and frames 63 to 66 cycle; fleeing switches to a run cycle driven by
					// x.
					int drawframe = 29 + (int)(target.Y * 30);
					if (target.Y < 0)
					{
						hspos.Y += (float)Math.Sin(target.Y * MathHelper.ToRadians(180)) * 40;
						drawframe = 63 + ((int)(-target.Y * 40)) % 4;
					}



					if (fleeing)
					{
						drawframe = 50 - (((int)((position.X+400) / 3)) % 20);
					}
					// Subtypes 0 to 4 each tint the sprite; any other value stays white.
					Color bullcol = Color.White;
					if(subtype==0)
					{
						bullcol = new Color(1f, 0, 0);
					}
					if (subtype == 1)
					{
						bullcol = new Color(1f, 0.85f, 0.85f);
					}
					if (subtype == 2)
					{
						bullcol = new Color(0.9f, 1f, 0);
					}
					if (subtype == 3)
					{
						bullcol = new Color(1f, 0, 1f);
					}
					if (subtype == 4)
					{
						bullcol = new Color(0, 1f, 1f);
					}

					Main.enemyEffectH.Parameters["alpha"].SetValue(1);
					Main.enemyEffectH.Parameters["hixantpercent"].SetValue(0);

					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
					Main.enemyEffectH.Begin();
					Main.enemyEffectH.CurrentTechnique.Passes[0].Begin();
					spriteBatch.Draw(enemytex[13], position + hspos + new Vector2(0, 40),
						new Rectangle((drawframe % 16) * 64, (drawframe / 16) * 64, 64, 64), bullcol, 0,
						Vector2.One * 32, 1f, SpriteEffects.None, 0);
					Main.enemyEffectH.CurrentTechnique.Passes[0].End();
					Main.enemyEffectH.End();
					spriteBatch.End();
				}

				if (type == EType.Leethee)
				{
					int drawframe = 0;
					Vector2 waterpos = Vector2.Zero;

					// Until its first beat position.Y is 0 and the sprite sits 50 pixels toward
					// target.Y's side; after that it sits at 50*position.Y, shifted by up to 100
					// pixels while target.Y's sign disagrees with position.Y.
					if (position.Y == 0)
					{
						waterpos.Y = Math.Sign(target.Y) * 50;
					}
					else
					{
						waterpos.Y = position.Y * 50;
						if (position.Y != Math.Sign(target.Y))
						{
							waterpos.Y -= target.Y * 100 - 100 * Math.Sign(target.Y);
						}
					}

					SpriteEffects eff = SpriteEffects.None;
					if (position.Y == 0)
					{
						drawframe = 50 - (int)((Math.Abs(target.Y) * 40) % 20);
					}
					else
					{
						if (fleeing)
						{
							drawframe = 50 - (((int)((position.X + 400) / 3)) % 20);
						}
						else
						{

							if (position.Y != Math.Sign(target.Y))
							{
								drawframe = 65 - (int)(5 * Math.Abs(waterpos.Y / 50));
							}
							else
							{
								drawframe = 50 - ((int)(Math.Abs(target.Y) * 40)) % 20;
							}
						}
					}
					// Below the line the sprite is flipped vertically.
					if (waterpos.Y < 0)
					{
						eff = SpriteEffects.FlipVertically;
					}

					waterpos.X += position.X;
					waterpos.Y *= 0.95f;

					hspos.Y -= 25;

					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
					Main.enemyEffect.Begin();
					Main.enemyEffect.CurrentTechnique.Passes[0].Begin();
					// Drawn twice: a blue-tinted pass through enemyEffect from y 1620 of the
					// sheet, then the plain sprite from y 1300, both mirrored horizontally.
					spriteBatch.Draw(enemytex[0], hspos + waterpos,
						new Rectangle((drawframe % 20) * 80, 1620 + (int)(drawframe / 20) * 80, 80, 80),
						new Color(150, 200, 255, 0), 0,
						Vector2.One * 32, 1f, SpriteEffects.FlipHorizontally | eff, 0);
					Main.enemyEffect.CurrentTechnique.Passes[0].End();
					Main.enemyEffect.End();

					spriteBatch.End();
					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
					spriteBatch.Draw(enemytex[0], hspos + waterpos,
						new Rectangle((drawframe % 20) * 80, 1300 + (int)(drawframe / 20) * 80, 80, 80), Color.White, 0,
						Vector2.One * 32, 1f, SpriteEffects.FlipHorizontally | eff, 0);
					spriteBatch.End();
				}

				if (type == EType.Yolomo)
				{
					int drawframe = 20 - ((int)(target.Y * 20)) % 20; ;
					SpriteEffects eff = SpriteEffects.None;
					float rot = 0;

					// Rising: lifts by up to 70 pixels as the countdown runs out and spins a full
					// turn, reversed for subtype 1.
					if(actiontimer == 0)
					{
						hspos.Y -= (float)Math.Sin((1f - target.Y) * Math.PI / 2) * 70;
						rot -= target.Y * (float)Math.PI * 2;
						if (subtype == 1)
						{
							rot = -rot;
						}
						drawframe = 40-(int)(MathHelper.Clamp(target.Y * 2 - 1, 0, 1) * 10);
					}

					// Falling: starts 70 pixels up and comes down; while target.Y is above 0.5 it
					// shows frame 64, flipped, with a random 2.5-pixel shake.
					if (actiontimer == 1)
					{
						hspos.Y -= (float)Math.Sin(target.Y * Math.PI / 2) * 70;
						float direction = target.Y * 2;
						if (direction <= 1)
						{
							drawframe = 49 - (int)(direction * 9);
						}
						else
						{
							drawframe = 64;
							eff = SpriteEffects.FlipHorizontally;
							hspos += Main.AngleToVector(Main.RandAngle()) * 2.5f;
							if (position.Y < 0)
							{
								rot += 0.3f;
							}
						}
					}
					hspos.Y += 20;
					Color extra;
					// Subtype 0 is red, and any other subtype light blue.
					if (subtype == 0)
					{
						extra = new Color(1f, 0f, 0f, 1f);
					}
					else
					{
						extra = new Color(0.3f, 0.75f, 1, 1);
					}

					Main.enemyEffectH.Parameters["alpha"].SetValue(1);
					Main.enemyEffectH.Parameters["hixantpercent"].SetValue(0);

					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
					Main.enemyEffectH.Begin();
					Main.enemyEffectH.CurrentTechnique.Passes[0].Begin();
					spriteBatch.Draw(enemytex[3], hspos + position,
						new Rectangle((drawframe % 10) * 96, (drawframe / 10) * 95 + 1, 96, 94), extra, rot,
						new Vector2(96, 94) / 2, 1, eff, 0);
					Main.enemyEffectH.CurrentTechnique.Passes[0].End();
					Main.enemyEffectH.End();
					spriteBatch.End();
				}

				if (type == EType.Dayelo)
				{
					// The body frame advances every 4 pixels of travel across 15 frames; the row
					// is the subtype.
					int drawframe = (int)((position.X + 100) / 4) % 15;
					int row = subtype;
					int teeth = 0;
					if (row == 2)
					{
						teeth = 2;
					}
					else
					{
						teeth = 0;
					}
					// Teeth overlay: row 2 for subtype 2, else 0, one row lower while target.X is
					// between 0.25 and 0.5.
					if (target.X <= 0.5f && target.X >= 0.25f)
					{
						teeth += 1;
					}
					float teethdrown = target.X;
					// Near the end of the cycle the tilt gets a bump: target.X 0 gives teethdrown
					// 0.5 and a rotation of -0.25.
					if (target.X < 0.1f)
					{
						teethdrown += (1f - target.X * 10) / 2;
					}
					float drawrot = (teethdrown * -0.5f);
					Vector2 drawscale = Vector2.One;

					Main.enemyEffectH.Parameters["alpha"].SetValue(1);
					Main.enemyEffectH.Parameters["hixantpercent"].SetValue(0);

					// Only a fleeing Dayelo has actiontimer 0; as target.X falls toward -1 it
					// narrows and stretches (at -0.5 the scale is 0.5 wide and 3 tall), with
					// hixantpercent set to -target.X.
					if (actiontimer == 0)
					{
						drawrot = 0;
						Main.enemyEffectH.Parameters["hixantpercent"].SetValue(-target.X);
						drawscale.X += target.X;
						drawscale.Y -= target.X * 4f;
					}


					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
					Main.enemyEffectH.Begin();
					Main.enemyEffectH.CurrentTechnique.Passes[0].Begin();

					spriteBatch.Draw(enemytex[3], position + hspos,
						new Rectangle(drawframe * 64, row*64 + 768, 64, 62), Color.Red, drawrot,
						Vector2.One * 32, drawscale, SpriteEffects.None, 0);
					drawframe = 15;
					spriteBatch.Draw(enemytex[3], position + hspos + new Vector2(-1, 0),
						new Rectangle(drawframe * 64, teeth * 64 + 768, 64, 63), Color.Red, drawrot,
						Vector2.One * 32, drawscale, SpriteEffects.None, 0);
					Main.enemyEffectH.CurrentTechnique.Passes[0].End();
					Main.enemyEffectH.End();
					spriteBatch.End();
				}

				if (type == EType.Tasbeht)
				{
					hspos.Y += (float)Math.Sin(position.X / 30) * 10;
					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);

					// column is 0 while target.X is at least 0.5 and 1 after; specialspin is the
					// fraction of 2*target.X, falling from near 1 to 0 within each half.
					int column = 1 - (int)(target.X * 2);
					float specialspin = (target.X * 2) % 1;

					int drawframe = column;
					int tex = 0;

					// Tilt alternates between ±0.1 with the beat count.
					spriteBatch.Draw(enemytex[23], position + hspos,
						new Rectangle(drawframe * 256, tex * 256, 256, 256),
						Color.White, (actiontimer % 2 < 1 ? 1 : -1) * 0.1f, Vector2.One * (256 / 2),
						0.5f, SpriteEffects.None, 0);

					drawframe = 2 + column;
					tex = 2;

					spriteBatch.Draw(enemytex[23], position + hspos,
						new Rectangle(drawframe * 256, tex * 256, 256, 256),
						Color.White, 0, Vector2.One * (256 / 2),
						0.5f, SpriteEffects.None, 0);

					drawframe = column;
					tex = 3;

					spriteBatch.Draw(enemytex[23], position + hspos,
						new Rectangle(drawframe * 256, tex * 256, 256, 256),
						Color.White, 0, Vector2.One * (256 / 2),
						0.5f, SpriteEffects.None, 0);

					// The two extra layers from texture 24 are drawn only on the sound test screen
					// and fade with specialspin.
					if (Main.gamemode == Main.GameMode.SoundTest)
					{
						drawframe = 3;
						tex = 3;

						spriteBatch.Draw(enemytex[24], position + hspos,
							new Rectangle(drawframe * 256, tex * 256, 256, 256),
							new Color(1, 1, 1, specialspin), (actiontimer % 2 - 0.5f) * specialspin * 2, Vector2.One * (256 / 2),
							0.6f, SpriteEffects.None, 0);

						drawframe = 2;
						tex = 3;

						spriteBatch.Draw(enemytex[24], position + hspos,
							new Rectangle(drawframe * 256, tex * 256, 256, 256),
							Color.White, (column % 2 < 1 ? -1 : 1) * 0.2f, Vector2.One * (256 / 2),
							0.4f + specialspin * 0.4f, SpriteEffects.None, 0);
					}

					drawframe = 2;
					tex = 3;

					spriteBatch.Draw(enemytex[23], position + hspos,
						new Rectangle(drawframe * 256, tex * 256, 256, 256),
						Color.White, 0, Vector2.One * (256 / 2),
						0.5f, SpriteEffects.None, 0);

					spriteBatch.End();
				}

				if(type == EType.Virs)
				{
					hspos.Y -= 35;

					// Reuses the game's Virs drawing through a throwaway Main.Virs: Main.enemies
					// is replaced by a new list and emptied again, and Main.Enemy.nextversion is
					// reset, global state touched on every draw.
					Main.enemies = new List<Main.Enemy>();

					Main.Enemy.nextversion = 0;

					Main.Virs fakevirs = new Main.Virs(0, 0, new Vector2(100, 100), false);
					fakevirs.SetOptionNum(0);

					// walktimer sets the leg pose: holdup is twice the countdown capped at 1, or
					// the countdown itself when fleeing, and an odd beat count adds 1, so the
					// stride phase alternates from beat to beat.
					float holdup = Math.Min(target.X * 2, 1);

					if (fleeing)
					{
						holdup = target.X;
					}

					if (actiontimer % 2 == 1)
					{
						holdup += 1;
					}

					fakevirs.walktimer = holdup * (10) * MathHelper.Pi;

					fakevirs.spawnpercent = 1;

					Main.enemies.Clear();
					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
					fakevirs.DrawVirs(spriteBatch,enemytex,null,position + hspos,0.85f,20, 0, Color.White);
					spriteBatch.End();
				}

				if(type == EType.None)
				{
					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
					spriteBatch.Draw(Main.whitepixel, position + hspos,
						new Rectangle(0, 0, 20, 20), Color.White, 0,
						Vector2.One * 10, 1f, SpriteEffects.None, 0);
					spriteBatch.End();
				}
			}
		}
	}
}
