// Stand-in for XNA 3.1 audio (Microsoft.Xna.Framework.Audio): SoundEffect, SoundEffectInstance,
// SoundState and the XACT AudioEngine/AudioCategory. Nothing is heard. The objects keep their
// state: an instance keeps volume, pitch, pan and looping, and is Playing from Play until its
// sound's length has passed (never, while looped), Paused between Pause and Resume, Stopped after
// Stop; the engine keeps its global variables and its categories' volumes.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Microsoft.Xna.Framework.Audio
{
	public enum SoundState { Playing = 0, Paused = 1, Stopped = 2 }
	public enum AudioStopOptions { AsAuthored = 0, Immediate = 1 }

	public sealed class SoundEffect : IDisposable
	{
		internal SoundEffect(string name, TimeSpan duration)
		{
			Name = name;
			Duration = duration;
		}

		public string Name { get; private set; }
		public TimeSpan Duration { get; private set; }
		public bool IsDisposed { get; private set; }

		public SoundEffectInstance Play() { return Play(1f, 0f, 0f, false); }
		public SoundEffectInstance Play(float volume, float pitch, float pan) { return Play(volume, pitch, pan, false); }
		public SoundEffectInstance Play(float volume, float pitch, float pan, bool loop)
		{
			SoundEffectInstance instance = new SoundEffectInstance(this) { Volume = volume, Pitch = pitch, Pan = pan, IsLooped = loop };
			instance.Play();
			return instance;
		}

		public void Dispose() { IsDisposed = true; }
	}

	public sealed class SoundEffectInstance : IDisposable
	{
		private readonly SoundEffect sound;
		private readonly Stopwatch played = new Stopwatch();
		private bool stopped = true;

		internal SoundEffectInstance(SoundEffect sound)
		{
			this.sound = sound;
			Volume = 1f;
		}

		public float Volume { get; set; }
		public float Pitch { get; set; }
		public float Pan { get; set; }
		public bool IsLooped { get; set; }
		public bool IsDisposed { get; private set; }

		public SoundState State
		{
			get
			{
				lock (played)
				{
					if (!stopped && !IsLooped && played.Elapsed >= sound.Duration)
					{
						played.Reset();
						stopped = true;
					}
					if (stopped)
						return SoundState.Stopped;
					return played.IsRunning ? SoundState.Playing : SoundState.Paused;
				}
			}
		}

		public void Play()
		{
			lock (played)
			{
				if (State == SoundState.Paused)
				{
					played.Start();
					return;
				}
				stopped = false;
				played.Reset();
				played.Start();
			}
		}

		public void Pause()
		{
			lock (played)
			{
				if (State == SoundState.Playing)
					played.Stop();
			}
		}

		public void Resume()
		{
			lock (played)
			{
				if (State == SoundState.Paused)
					played.Start();
			}
		}

		public void Stop() { Stop(true); }
		/// <summary>
		/// The immediate flag is ignored and the instance always stops at once, whereas XNA stops a
		/// looped sound as authored, letting its release play out, when immediate is false.
		/// </summary>
		public void Stop(bool immediate)
		{
			lock (played)
			{
				played.Reset();
				stopped = true;
			}
		}

		public void Dispose()
		{
			Stop();
			IsDisposed = true;
		}
	}

	public class AudioEngine : IDisposable
	{
		private readonly Dictionary<string, float> globalVariables = new Dictionary<string, float>();
		private readonly Dictionary<string, AudioCategory.State> categories = new Dictionary<string, AudioCategory.State>();

		// The settings file (.xgs) is not read: the stand-in has no XACT project.
		public AudioEngine(string settingsFile) { }

		public bool IsDisposed { get; private set; }

		/// <summary>
		/// Does nothing here, whereas XNA's AudioEngine does its periodic audio work in Update.
		/// </summary>
		public void Update() { }

		public AudioCategory GetCategory(string name)
		{
			lock (categories)
			{
				AudioCategory.State state;
				if (!categories.TryGetValue(name, out state))
				{
					state = new AudioCategory.State();
					categories.Add(name, state);
				}
				return new AudioCategory(name, state);
			}
		}

		public float GetGlobalVariable(string name)
		{
			lock (globalVariables)
			{
				float value;
				globalVariables.TryGetValue(name, out value);
				return value;
			}
		}

		public void SetGlobalVariable(string name, float value)
		{
			lock (globalVariables)
				globalVariables[name] = value;
		}

		public void Dispose() { IsDisposed = true; }
	}

	public struct AudioCategory : IEquatable<AudioCategory>
	{
		internal sealed class State
		{
			public float Volume = 1f;
			public bool Paused;
		}

		private readonly State state;

		internal AudioCategory(string name, State state)
		{
			Name = name;
			this.state = state;
		}

		public string Name { get; private set; }
		internal float Volume { get { return state.Volume; } }

		public void SetVolume(float volume) { state.Volume = volume; }
		public void Pause() { state.Paused = true; }
		public void Resume() { state.Paused = false; }
		/// <summary>
		/// Only clears the paused flag, because this stub has no cues; XNA stops every cue in the
		/// category.
		/// </summary>
		public void Stop(AudioStopOptions options) { state.Paused = false; }

		public bool Equals(AudioCategory other) { return state == other.state; }
		public override bool Equals(object obj) { return obj is AudioCategory && Equals((AudioCategory)obj); }
		public override int GetHashCode() { return state == null ? 0 : state.GetHashCode(); }
	}
}
