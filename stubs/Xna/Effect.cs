// Stand-in for XNA 3.1 effects (Microsoft.Xna.Framework.Graphics): Effect, EffectParameter(+Collection),
// EffectTechnique(+Collection), EffectPass(+Collection). No shader runs. A placeholder effect has
// every parameter and technique the game asks for by name (made on first use, then kept); a
// parameter keeps the value last set, techniques have one pass, Begin/End do nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
	public class Effect : IDisposable
	{
		internal Effect(GraphicsDevice graphicsDevice)
		{
			GraphicsDevice = graphicsDevice;
			Parameters = new EffectParameterCollection();
			Techniques = new EffectTechniqueCollection();
			// The current technique starts as one named Technique1, made on demand; XNA starts
			// with the first technique the compiled effect defines.
			CurrentTechnique = Techniques["Technique1"];
		}

		public GraphicsDevice GraphicsDevice { get; private set; }
		public EffectParameterCollection Parameters { get; private set; }
		public EffectTechniqueCollection Techniques { get; private set; }
		public EffectTechnique CurrentTechnique { get; set; }
		public bool IsDisposed { get; private set; }

		public void Begin() { }
		public void Begin(SaveStateMode saveStateMode) { }
		public void End() { }
		public void Dispose() { IsDisposed = true; }
	}

	public sealed class EffectParameter
	{
		private object value;

		internal EffectParameter(string name) { Name = name; }

		public string Name { get; private set; }

		public void SetValue(bool value) { this.value = value; }
		public void SetValue(int value) { this.value = value; }
		public void SetValue(float value) { this.value = value; }
		public void SetValue(Vector2 value) { this.value = value; }
		public void SetValue(Vector3 value) { this.value = value; }
		public void SetValue(Vector4 value) { this.value = value; }
		public void SetValue(Matrix value) { this.value = value; }
		public void SetValue(Texture value) { this.value = value; }

		// A value never set reads as zero, as an unset shader constant would.
		public float GetValueSingle() { return value == null ? 0f : Convert.ToSingle(value); }
	}

	public sealed class EffectParameterCollection : IEnumerable<EffectParameter>
	{
		private readonly Dictionary<string, EffectParameter> parameters = new Dictionary<string, EffectParameter>();

		internal EffectParameterCollection() { }

		public EffectParameter this[string name]
		{
			get
			{
				lock (parameters)
				{
					EffectParameter parameter;
					// An unknown name makes and keeps a new parameter, so this indexer never gives
					// null; XNA gives null for a name the effect does not define.
					if (!parameters.TryGetValue(name, out parameter))
					{
						parameter = new EffectParameter(name);
						parameters.Add(name, parameter);
					}
					return parameter;
				}
			}
		}

		/// <summary>
		/// Counts only the names asked for so far, not every parameter of a shader.
		/// </summary>
		public int Count { get { return parameters.Count; } }
		public IEnumerator<EffectParameter> GetEnumerator() { return parameters.Values.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public sealed class EffectTechnique
	{
		internal EffectTechnique(string name)
		{
			Name = name;
			Passes = new EffectPassCollection(new EffectPass("P0"));
		}

		public string Name { get; private set; }
		public EffectPassCollection Passes { get; private set; }
	}

	public sealed class EffectTechniqueCollection : IEnumerable<EffectTechnique>
	{
		private readonly Dictionary<string, EffectTechnique> techniques = new Dictionary<string, EffectTechnique>();

		internal EffectTechniqueCollection() { }

		public EffectTechnique this[string name]
		{
			get
			{
				lock (techniques)
				{
					EffectTechnique technique;
					// Any name makes a technique here, where XNA gives null for one the effect
					// lacks.
					if (!techniques.TryGetValue(name, out technique))
					{
						technique = new EffectTechnique(name);
						techniques.Add(name, technique);
					}
					return technique;
				}
			}
		}

		public int Count { get { return techniques.Count; } }
		public IEnumerator<EffectTechnique> GetEnumerator() { return techniques.Values.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public sealed class EffectPass
	{
		internal EffectPass(string name) { Name = name; }
		public string Name { get; private set; }
		public void Begin() { }
		public void End() { }
	}

	public sealed class EffectPassCollection : IEnumerable<EffectPass>
	{
		private readonly EffectPass[] passes;

		internal EffectPassCollection(params EffectPass[] passes) { this.passes = passes; }

		public EffectPass this[int index] { get { return passes[index]; } }
		public int Count { get { return passes.Length; } }
		public IEnumerator<EffectPass> GetEnumerator() { return ((IEnumerable<EffectPass>)passes).GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
