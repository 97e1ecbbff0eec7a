using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace kitty
{
	/// <summary>
	/// Sound effects and music. Effects are found by name in Content\sounds and cached. Music is
	/// one looping instance per track of the current song (Content\music\song{song}-{track}); which
	/// track is heard comes from the audio engine's "Volume1".."VolumeN" and "Pitch" variables that
	/// Main.UpdateMusicVariations sets, and its overall level from the music volume and fade.
	/// </summary>
	public static class Sound
	{
		public static AudioEngine audioEngine;
		static ContentManager content;
		static Dictionary<string, SoundEffect> sounds = new Dictionary<string, SoundEffect>();
		// Names queued by LoadAll, loaded one at a time by LoadSomething.
		static List<string> toload = new List<string>();
		static List<PlayingSound> playing = new List<PlayingSound>();
		static List<DelayedSound> delayed = new List<DelayedSound>();
		static bool pausedall = false;

		public static float soundvolume = 0.8f;
		public static float soundvolumemult = 1f;
		// Loudness of the effects played lately. It decays every frame; while it is above
		// maxtotalvolume new effects are turned down so bursts of sounds do not pile up.
		public static float soundtotalvolume = 0f;
		const float maxtotalvolume = 4f;
		// Positional sounds fall silent this many screen pixels outside the screen.
		const float offscreenfalloff = 400f;
		public static bool skipnextdelete = false;

		public static float musicvolume = 1f;
		// Per song loudness, indexed by song.
		public static float[] musicvolumemult = new float[] { 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f };
		// 1 while the song plays, falls to 0 while it fades out.
		public static float musicvolumefade = 0f;
		static float musicfadespeed = 0f;
		public static bool lastsongfaded = true;
		public static int currentsong = -1;
		public static float musicpitch = 0f;
		public static float lastmusicpitch = 0f;
		// Beats per minute of the current song, and of each song.
		public static float musictempo = 120f;
		public static float[] tempos = new float[] { 120f, 120f, 120f, 120f, 120f, 120f, 120f, 120f };
		// Two notes per song in semitones (root, then the other note) for the trumpets that play
		// along with the music.
		public static int[,] trumpitches = new int[,] { { 0, -5 }, { 0, -5 }, { 0, -5 }, { 0, -5 }, { 0, -5 }, { 0, -5 }, { 0, -5 }, { 0, -5 } };
		public static long beatnum = 0;
		public static double beatpercent = 0;
		public static DateTime lastbeat = DateTime.UtcNow;
		// Number of tracks (variations mixed by the audio engine) in each song.
		static int[] numtracks = new int[] { 5, 4, 2, 5, 3, 4, 3, 1 };
		static SoundEffectInstance[] musictracks = new SoundEffectInstance[0];

		/// <summary>
		/// Song names by [song, variation - 1].
		/// </summary>
		public static string[,] musicnames = new string[,] {
			{ "Database Theme", "Gallery Theme", "Editor Theme", "Menu Theme", "Scene Theme" },
			{ "Blueberry Bubble", "Blueberry Bubble (Guitar)", "Blueberry Bubble (Orchestra)", "Blueberry Bubble (Acid)", "" },
			{ "Mission Theme", "Mission Theme (Remix)", "", "", "" },
			{ "Boss Theme", "Boss Theme (Hard)", "Boss Theme (Boing)", "Boss Theme (Endless)", "Boss Theme (Core)" },
			{ "Hard Level Theme", "Hard Level Theme (Scratch)", "Cave Theme", "", "" },
			{ "Banana Bastion", "Banana Bastion (Space)", "Banana Blight", "Banana Bastion (Finale)", "" },
			{ "Robot Boss Theme", "Robot Boss Theme (Virs)", "Robot Boss Theme (Inside)", "", "" },
			{ "Arikan Theme", "Arikan Theme (Rising)", "", "", "" },
		};
		/// <summary>
		/// The songs that can be chosen (sound test, level editor): song and variation (from 1).
		/// </summary>
		public static int[] musicchoicesmain = new int[] { 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 3, 3, 3, 3, 4, 4, 4, 5, 5, 5, 5, 6, 6, 6, 7, 7 };
		public static int[] musicchoicesvars = new int[] { 1, 2, 3, 4, 5, 1, 2, 3, 4, 1, 2, 1, 2, 4, 5, 1, 2, 3, 1, 2, 3, 4, 1, 2, 3, 1, 2 };

		// The song that starts once the playing one has faded out.
		static bool songpending = false;
		static int nextsong;
		// What MusicPreLoad stored for MusicPlayPreLoaded.
		public static bool preloaded = false;
		static int preloadsong, preloadvariation, preloadfadeout, preloadfadein;
		static float preloadvolume;

		class PlayingSound
		{
			public string name;
			public SoundEffectInstance instance;
		}
		class DelayedSound
		{
			public string name;
			public float volume, pitch;
			public bool positional, loop, ignorelimit;
			public Vector2 position;
			public int delay;
		}

		public static void SetContent(ContentManager newcontent)
		{
			content = newcontent;
			audioEngine = new AudioEngine(content.RootDirectory + "\\music.xgs");
		}

		/// <summary>
		/// Queues every sound in Content\sounds. Update loads one per frame and GameInit loads the
		/// rest.
		/// </summary>
		public static void LoadAll()
		{
			string folder = Path.Combine(content.RootDirectory, "sounds");
			if (Directory.Exists(folder))
			{
				foreach (string file in Directory.GetFiles(folder, "*.xnb"))
				{
					toload.Add(Path.GetFileNameWithoutExtension(file));
				}
			}
		}

		/// <summary>
		/// Loads one queued sound. False when nothing was left to load.
		/// </summary>
		public static bool LoadSomething()
		{
			if (toload.Count == 0)
			{
				return false;
			}
			GetSound(toload[0]);
			toload.RemoveAt(0);
			return true;
		}

		static SoundEffect GetSound(string name)
		{
			SoundEffect sound;
			if (!sounds.TryGetValue(name, out sound))
			{
				sound = PreLoad(name);
				sounds[name] = sound;
			}
			return sound;
		}

		/// <summary>
		/// Loads a sound without keeping it in the cache, for callers that hold it themselves.
		/// </summary>
		public static SoundEffect PreLoad(string name)
		{
			return content.Load<SoundEffect>("sounds\\" + name);
		}

		/// <summary>
		/// Plays a sound. Volume is scaled by the sound volume settings; a positional sound is also
		/// turned down off screen and panned by its place on screen. Looping sounds keep playing
		/// until the caller stops the returned instance. ignorelimit lets the sound through at full
		/// volume even when many sounds played lately.
		/// </summary>
		public static SoundEffectInstance Play(string name, float volume = 1f, float pitch = 0f, bool positional = false, Vector2 position = default(Vector2), bool loop = false, bool ignorelimit = false)
		{
			return Play(GetSound(name), name, volume, pitch, positional, position, loop, ignorelimit);
		}

		public static SoundEffectInstance PlayPreLoaded(SoundEffect sound, float volume, float pitch, bool positional, Vector2 position, bool loop, bool ignorelimit)
		{
			return Play(sound, null, volume, pitch, positional, position, loop, ignorelimit);
		}

		public static SoundEffectInstance LoadAndPlay(string name, float volume = 1f, float pitch = 0f, bool positional = false, Vector2 position = default(Vector2), bool loop = false)
		{
			return Play(PreLoad(name), name, volume, pitch, positional, position, loop, false);
		}

		static SoundEffectInstance Play(SoundEffect sound, string name, float volume, float pitch, bool positional, Vector2 position, bool loop, bool ignorelimit)
		{
			float pan = 0f;
			if (positional)
			{
				volume *= GetVolumeMult(position);
				pan = GetPan(position);
			}
			if (!ignorelimit && soundtotalvolume + volume > maxtotalvolume)
			{
				volume *= maxtotalvolume / (soundtotalvolume + volume);
			}
			soundtotalvolume += Math.Max(volume, 0f);
			volume = MathHelper.Clamp(volume * soundvolume * soundvolumemult, 0f, 1f);
			SoundEffectInstance instance = sound.Play(volume, MathHelper.Clamp(pitch, -1f, 1f), pan, loop);
			PlayingSound p = new PlayingSound();
			p.name = name;
			p.instance = instance;
			playing.Add(p);
			return instance;
		}

		/// <summary>
		/// Plays the sound after delay frames (counted by Update).
		/// </summary>
		public static void PlayDelayed(string name, float volume, float pitch, bool positional, Vector2 position, bool loop, bool ignorelimit, int delay)
		{
			DelayedSound d = new DelayedSound();
			d.name = name;
			d.volume = volume;
			d.pitch = pitch;
			d.positional = positional;
			d.position = position;
			d.loop = loop;
			d.ignorelimit = ignorelimit;
			d.delay = delay;
			delayed.Add(d);
		}

		/// <summary>
		/// Stops every playing instance of the named sound.
		/// </summary>
		public static void Stop(string name)
		{
			foreach (PlayingSound p in playing)
			{
				if (p.name == name)
				{
					p.instance.Stop();
				}
			}
		}

		public static void PauseAll()
		{
			pausedall = true;
			foreach (PlayingSound p in playing)
			{
				if (p.instance.State == SoundState.Playing)
				{
					p.instance.Pause();
				}
			}
		}

		public static void ResumeAll()
		{
			pausedall = false;
			foreach (PlayingSound p in playing)
			{
				if (p.instance.State == SoundState.Paused)
				{
					p.instance.Resume();
				}
			}
		}

		/// <summary>
		/// Stops all sound effects, including delayed ones. When skipnextdelete is set, this call
		/// only clears it and the sounds go on.
		/// </summary>
		public static void DeleteAll()
		{
			if (skipnextdelete)
			{
				skipnextdelete = false;
				return;
			}
			foreach (PlayingSound p in playing)
			{
				p.instance.Stop();
			}
			playing.Clear();
			delayed.Clear();
			pausedall = false;
		}

		/// <summary>
		/// Once a frame: lets the recent loudness decay, loads one queued sound, plays delayed
		/// sounds that are due and forgets finished ones.
		/// </summary>
		public static void Update()
		{
			soundtotalvolume *= 0.9f;
			LoadSomething();
			if (!pausedall)
			{
				for (int i = delayed.Count - 1; i >= 0; i--)
				{
					delayed[i].delay--;
					if (delayed[i].delay <= 0)
					{
						DelayedSound d = delayed[i];
						delayed.RemoveAt(i);
						Play(d.name, d.volume, d.pitch, d.positional, d.position, d.loop, d.ignorelimit);
					}
				}
			}
			playing.RemoveAll(p => p.instance.State == SoundState.Stopped);
		}

		/// <summary>
		/// 1 on screen, falling to 0 at offscreenfalloff screen pixels away from it.
		/// </summary>
		public static float GetVolumeMult(Vector2 position)
		{
			float x = position.X * Main.camerazoom;
			float y = (position.Y - Main.cameray) * Main.camerazoom;
			float dx = Math.Max(Math.Max(-x, x - Main.screenwidth), 0f);
			float dy = Math.Max(Math.Max(-y, y - Main.screenheight), 0f);
			return MathHelper.Clamp(1f - (float)Math.Sqrt(dx * dx + dy * dy) / offscreenfalloff, 0f, 1f);
		}

		/// <summary>
		/// -1 at the left edge of the screen, 1 at the right edge.
		/// </summary>
		public static float GetPan(Vector2 position)
		{
			float half = Main.screenwidth / 2f;
			return MathHelper.Clamp((position.X * Main.camerazoom - half) / half, -1f, 1f);
		}

		/// <summary>
		/// 1 within mindistance of the nearest player, falling to 0 at maxdistance.
		/// </summary>
		public static float GetVolumeMultPlayerProximity(Vector2 position, float mindistance, float maxdistance)
		{
			float distance = Main.Distance(position, Main.GetNearestPlayer(position));
			return 1f - MathHelper.Clamp((distance - mindistance) / (maxdistance - mindistance), 0f, 1f);
		}

		public static float GetVolumeMultPlayerProximity(Vector2 position, float maxdistance)
		{
			return GetVolumeMultPlayerProximity(position, 0f, maxdistance);
		}

		public static int GetNumMusicTracks(int song)
		{
			return numtracks[song];
		}

		public static float GetMusicVolumePercent()
		{
			return musicvolumefade;
		}

		public static void MusicPlay(int song)
		{
			MusicPlay(song, 1, 1, false, 1);
		}

		/// <summary>
		/// Switches to the variation within fadetime frames, keeping the song if it is playing.
		/// </summary>
		public static void MusicPlay(int song, int variation, int fadetime)
		{
			MusicPlay(song, variation, fadetime, true, fadetime);
		}

		public static void MusicPlay(int song, int variation, int fadeout, bool keep, int fadein)
		{
			MusicPlay(song, variation, fadeout, keep, fadein, 1f);
		}

		/// <summary>
		/// Plays a song with its variation (from 1) brought in over fadein frames at the given
		/// track volume. With keep, a song that is already playing only changes variation;
		/// otherwise the playing song fades out over fadeout frames and the song starts from its
		/// beginning. Nothing changes while the sound test's play forever holds the music.
		/// </summary>
		public static void MusicPlay(int song, int variation, int fadeout, bool keep, int fadein, float volume)
		{
			if (SoundTest.soundlocked && !SoundTest.active)
			{
				return;
			}
			preloaded = false;
			Main.FadeMusicType(variation, Math.Max(fadein, 1), volume);
			if (keep && song == currentsong && !lastsongfaded)
			{
				songpending = false;
				if (musicvolumefade < 1f)
				{
					musicfadespeed = 1f / Math.Max(fadein, 1);
				}
				return;
			}
			nextsong = song;
			songpending = true;
			if (lastsongfaded)
			{
				StartSong();
			}
			else
			{
				musicfadespeed = -1f / Math.Max(fadeout, 1);
			}
		}

		static void StartSong()
		{
			StopMusic();
			songpending = false;
			currentsong = nextsong;
			lastsongfaded = false;
			musictempo = tempos[currentsong];
			beatnum = 0;
			beatpercent = 0;
			lastbeat = DateTime.UtcNow;
			musicvolumefade = 1f;
			musicfadespeed = 0f;
			audioEngine.GetCategory("Music").SetVolume(musicvolume * musicvolumemult[currentsong] * musicvolumefade);
			musictracks = new SoundEffectInstance[GetNumMusicTracks(currentsong)];
			for (int i = 0; i < musictracks.Length; i++)
			{
				musictracks[i] = content.Load<SoundEffect>("music\\song" + currentsong + "-" + (i + 1)).Play(0f, 0f, 0f, true);
			}
		}

		static void StopMusic()
		{
			foreach (SoundEffectInstance track in musictracks)
			{
				track.Stop();
			}
			musictracks = new SoundEffectInstance[0];
		}

		/// <summary>
		/// Fades the music out over time frames, then stops it.
		/// </summary>
		public static void MusicFade(int time)
		{
			if (SoundTest.soundlocked && !SoundTest.active)
			{
				return;
			}
			preloaded = false;
			songpending = false;
			if (!lastsongfaded)
			{
				musicfadespeed = -1f / Math.Max(time, 1);
			}
		}

		public static void MusicFade()
		{
			MusicFade(1);
		}

		/// <summary>
		/// Keeps a song to be started later by MusicPlayPreLoaded, and loads its tracks now.
		/// </summary>
		public static void MusicPreLoad(int song, int variation, int fadeout, int fadein, float volume)
		{
			preloaded = true;
			preloadsong = song;
			preloadvariation = variation;
			preloadfadeout = fadeout;
			preloadfadein = fadein;
			preloadvolume = volume;
			for (int i = 0; i < GetNumMusicTracks(song); i++)
			{
				content.Load<SoundEffect>("music\\song" + song + "-" + (i + 1));
			}
		}

		public static void MusicPreLoad(int song, int variation, int fadeout, int fadein)
		{
			MusicPreLoad(song, variation, fadeout, fadein, 1f);
		}

		public static void MusicPreLoad(int song, int variation, int fadetime)
		{
			MusicPreLoad(song, variation, fadetime, fadetime, 1f);
		}

		public static void MusicPlayPreLoaded()
		{
			MusicPlay(preloadsong, preloadvariation, preloadfadeout, true, preloadfadein, preloadvolume);
		}

		/// <summary>
		/// Once a frame: runs the music fade, starts a pending song once the old one is silent,
		/// and sets each track's volume and pitch from the audio engine's variables.
		/// </summary>
		public static void UpdateMusic(GameTime gameTime)
		{
			if (musicfadespeed != 0f)
			{
				musicvolumefade += musicfadespeed;
				if (musicvolumefade >= 1f)
				{
					musicvolumefade = 1f;
					musicfadespeed = 0f;
				}
				if (musicvolumefade <= 0f)
				{
					musicvolumefade = 0f;
					musicfadespeed = 0f;
					if (songpending)
					{
						StartSong();
					}
					else
					{
						StopMusic();
						lastsongfaded = true;
					}
				}
				audioEngine.GetCategory("Music").SetVolume(musicvolume * musicvolumemult[currentsong] * musicvolumefade);
			}
			for (int i = 0; i < musictracks.Length; i++)
			{
				float trackvolume = MathHelper.Clamp(audioEngine.GetGlobalVariable("Volume" + Convert.ToString(i + 1)), 0f, 1f);
				musictracks[i].Volume = MathHelper.Clamp(trackvolume * musicvolume * musicvolumemult[currentsong] * musicvolumefade, 0f, 1f);
				musictracks[i].Pitch = MathHelper.Clamp(audioEngine.GetGlobalVariable("Pitch"), -1f, 1f);
			}
			audioEngine.Update();
		}
	}
}
