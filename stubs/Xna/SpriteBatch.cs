// Stand-in for XNA 3.1 SpriteBatch (Microsoft.Xna.Framework.Graphics) with its XNA 3.1 Begin
// (SpriteBlendMode, SpriteSortMode, SaveStateMode[, Matrix]) and Draw overloads. It draws nothing;
// like XNA it insists on Begin before Draw/End and on End before the next Begin.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
	[Flags] public enum SpriteEffects { None = 0, FlipHorizontally = 1, FlipVertically = 256 }
	public enum SpriteBlendMode { None = 0, AlphaBlend = 1, Additive = 2 }
	public enum SpriteSortMode { Deferred = 0, Immediate = 1, Texture = 2, BackToFront = 3, FrontToBack = 4 }
	public enum SaveStateMode { None = 0, SaveState = 1 }

	public class SpriteBatch : IDisposable
	{
		private bool inBeginEndPair;

		public SpriteBatch(GraphicsDevice graphicsDevice)
		{
			if (graphicsDevice == null)
				throw new ArgumentNullException("graphicsDevice");
			GraphicsDevice = graphicsDevice;
		}

		public GraphicsDevice GraphicsDevice { get; private set; }
		public bool IsDisposed { get; private set; }

		public void Begin() { Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, Matrix.Identity); }
		public void Begin(SpriteBlendMode blendMode) { Begin(blendMode, SpriteSortMode.Deferred, SaveStateMode.None, Matrix.Identity); }
		public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode) { Begin(blendMode, sortMode, stateMode, Matrix.Identity); }
		/// <summary>
		/// Only the Begin/End pairing is tracked here, and the blend, sort, save-state and matrix
		/// arguments are ignored; XNA applies them to the device's render states and to how the
		/// sprites are ordered and transformed.
		/// </summary>
		public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode, Matrix transformMatrix)
		{
			if (inBeginEndPair)
				throw new InvalidOperationException("Begin cannot be called again until End has been successfully called.");
			inBeginEndPair = true;
		}

		/// <summary>
		/// End only clears the flag here; in XNA, End is where deferred sprites are sorted and
		/// drawn.
		/// </summary>
		public void End()
		{
			if (!inBeginEndPair)
				throw new InvalidOperationException("Begin must be called before End can be called.");
			inBeginEndPair = false;
		}

		private void CheckDraw(Texture2D texture)
		{
			if (texture == null)
				throw new ArgumentNullException("texture");
			if (!inBeginEndPair)
				throw new InvalidOperationException("Begin must be called successfully before a Draw can be called.");
		}

		public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color) { CheckDraw(texture); }
		public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color) { CheckDraw(texture); }
		public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, SpriteEffects effects, float layerDepth) { CheckDraw(texture); }
		public void Draw(Texture2D texture, Vector2 position, Color color) { CheckDraw(texture); }
		public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color) { CheckDraw(texture); }
		public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth) { CheckDraw(texture); }
		public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth) { CheckDraw(texture); }

		public void Dispose() { IsDisposed = true; }
	}
}
