// Stand-in for the XNA 3.1 graphics device (Microsoft.Xna.Framework.Graphics): GraphicsDevice,
// its render, sampler and texture states, render targets, depth buffer, viewport and
// presentation parameters, the display adapter, vertex type and the enums the game names.
// Nothing is drawn; the device keeps the state that is set, so the game can read it back.
using System;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Graphics
{
	public enum SurfaceFormat { Unknown = -1, Color = 1, Bgr32 = 2, Luminance8 = 33, LuminanceAlpha16 = 34 }
	[Flags] public enum TextureUsage { None = 0, AutoGenerateMipMap = 1024 }
	public enum SetDataOptions { None = 0, Discard = 1, NoOverwrite = 2 }
	public enum ImageFileFormat { Bmp = 0, Jpg = 1, Png = 3 }
	public enum RenderTargetUsage { DiscardContents = 0, PreserveContents = 1, PlatformContents = 2 }
	public enum DepthFormat { Unknown = -1, Depth24Stencil8 = 48, Depth24 = 51, Depth16 = 54 }
	[Flags] public enum ClearOptions { Target = 1, DepthBuffer = 2, Stencil = 4 }
	public enum CullMode { None = 1, CullClockwiseFace = 2, CullCounterClockwiseFace = 3 }
	public enum BlendFunction { Add = 1, Subtract = 2, ReverseSubtract = 4, Min = 8, Max = 16 }
	public enum TextureAddressMode { Wrap = 1, Mirror = 2, Clamp = 3, Border = 4, MirrorOnce = 5 }
	public enum PrimitiveType { PointList = 1, LineList = 2, LineStrip = 3, TriangleList = 4, TriangleStrip = 5, TriangleFan = 6 }

	public class GraphicsDevice : IDisposable
	{
		private readonly RenderTarget2D[] renderTargets = new RenderTarget2D[4];
		private Viewport backBufferViewport;

		internal GraphicsDevice(PresentationParameters presentationParameters)
		{
			PresentationParameters = presentationParameters;
			RenderState = new RenderState();
			SamplerStates = new SamplerStateCollection();
			Textures = new TextureCollection();
			ResetViewport();
		}

		public PresentationParameters PresentationParameters { get; private set; }
		public RenderState RenderState { get; private set; }
		public SamplerStateCollection SamplerStates { get; private set; }
		public TextureCollection Textures { get; private set; }
		public DepthStencilBuffer DepthStencilBuffer { get; set; }
		public Viewport Viewport { get; set; }
		public DisplayMode DisplayMode { get { return GraphicsAdapter.DefaultAdapter.CurrentDisplayMode; } }
		public bool IsDisposed { get; private set; }

		// Called by GraphicsDeviceManager.ApplyChanges after the back buffer size changed.
		internal void ResetViewport()
		{
			backBufferViewport = new Viewport { X = 0, Y = 0, Width = PresentationParameters.BackBufferWidth, Height = PresentationParameters.BackBufferHeight, MinDepth = 0f, MaxDepth = 1f };
			if (renderTargets[0] == null)
				Viewport = backBufferViewport;
		}

		public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
		{
			renderTargets[renderTargetIndex] = renderTarget;
			if (renderTargetIndex == 0)
			{
				if (renderTarget == null)
					Viewport = backBufferViewport;
				else
					Viewport = new Viewport { X = 0, Y = 0, Width = renderTarget.Width, Height = renderTarget.Height, MinDepth = 0f, MaxDepth = 1f };
			}
		}

		public RenderTarget GetRenderTarget(int renderTargetIndex) { return renderTargets[renderTargetIndex]; }

		/// <summary>
		/// Each of the three Clear overloads ignores all its arguments and changes no state, unlike
		/// XNA, which fills the current render target with the color and, as the ClearOptions say,
		/// clears the depth and stencil buffers too.
		/// </summary>
		public void Clear(Color color) { }
		public void Clear(ClearOptions options, Color color, float depth, int stencil) { }
		public void Clear(ClearOptions options, Vector4 color, float depth, int stencil) { }

		/// <summary>
		/// Draws nothing and checks none of its arguments, unlike XNA, which renders primitiveCount
		/// primitives read from vertexData starting at vertexOffset.
		/// </summary>
		public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct { }

		// The back buffer holds nothing drawn, so the resolved texture keeps its pixels.
		public void ResolveBackBuffer(ResolveTexture2D resolveTarget) { }

		/// <summary>
		/// Does nothing, unlike XNA, which shows the back buffer's contents in the device window.
		/// </summary>
		public void Present() { }

		/// <summary>
		/// Only sets the flag, unlike XNA, which also releases the underlying Direct3D device and
		/// its resources.
		/// </summary>
		public void Dispose() { IsDisposed = true; }
	}

	public class PresentationParameters
	{
		public int BackBufferWidth { get; set; }
		public int BackBufferHeight { get; set; }
		public SurfaceFormat BackBufferFormat { get; set; }
		public bool IsFullScreen { get; set; }
		public IntPtr DeviceWindowHandle { get; set; }
	}

	[Serializable]
	public struct Viewport
	{
		public int X { get; set; }
		public int Y { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
		public float MinDepth { get; set; }
		public float MaxDepth { get; set; }
	}

	public class RenderState
	{
		public RenderState()
		{
			BlendFunction = BlendFunction.Add;
			CullMode = CullMode.CullCounterClockwiseFace;
		}
		public BlendFunction BlendFunction { get; set; }
		public CullMode CullMode { get; set; }
	}

	public class SamplerState
	{
		public SamplerState()
		{
			AddressU = TextureAddressMode.Wrap;
			AddressV = TextureAddressMode.Wrap;
			AddressW = TextureAddressMode.Wrap;
		}
		public TextureAddressMode AddressU { get; set; }
		public TextureAddressMode AddressV { get; set; }
		public TextureAddressMode AddressW { get; set; }
	}

	public class SamplerStateCollection
	{
		private readonly SamplerState[] states = new SamplerState[16];
		internal SamplerStateCollection()
		{
			for (int i = 0; i < states.Length; i++)
				states[i] = new SamplerState();
		}
		public SamplerState this[int index] { get { return states[index]; } }
	}

	public class TextureCollection
	{
		private readonly Texture[] textures = new Texture[16];
		internal TextureCollection() { }
		public Texture this[int index]
		{
			get { return textures[index]; }
			set { textures[index] = value; }
		}
	}

	public class DepthStencilBuffer : IDisposable
	{
		public DepthStencilBuffer(GraphicsDevice graphicsDevice, int width, int height, DepthFormat format)
		{
			GraphicsDevice = graphicsDevice;
			Width = width;
			Height = height;
			Format = format;
		}
		public GraphicsDevice GraphicsDevice { get; private set; }
		public int Width { get; private set; }
		public int Height { get; private set; }
		public DepthFormat Format { get; private set; }
		public bool IsDisposed { get; private set; }
		public void Dispose() { IsDisposed = true; }
	}

	public sealed class GraphicsAdapter
	{
		private static readonly GraphicsAdapter defaultAdapter = new GraphicsAdapter();
		private GraphicsAdapter() { }
		public static GraphicsAdapter DefaultAdapter { get { return defaultAdapter; } }

		// The desktop's size, from the primary screen.
		public DisplayMode CurrentDisplayMode
		{
			get
			{
				System.Drawing.Rectangle b = Screen.PrimaryScreen.Bounds;
				return new DisplayMode(b.Width, b.Height, SurfaceFormat.Bgr32);
			}
		}
	}

	public class DisplayMode
	{
		internal DisplayMode(int width, int height, SurfaceFormat format)
		{
			Width = width;
			Height = height;
			Format = format;
		}
		public int Width { get; private set; }
		public int Height { get; private set; }
		public SurfaceFormat Format { get; private set; }
	}

	[Serializable]
	public struct VertexPositionColorTexture
	{
		public Vector3 Position;
		public Color Color;
		public Vector2 TextureCoordinate;

		public VertexPositionColorTexture(Vector3 position, Color color, Vector2 textureCoordinate)
		{
			Position = position;
			Color = color;
			TextureCoordinate = textureCoordinate;
		}

		public static int SizeInBytes { get { return 24; } }
	}
}
