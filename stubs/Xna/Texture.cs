// Stand-in for XNA 3.1 textures (Microsoft.Xna.Framework.Graphics): Texture, Texture2D,
// RenderTarget, RenderTarget2D, ResolveTexture2D. A texture keeps real pixels in memory in its
// surface format (Color and Bgr32 as B,G,R,A bytes, Luminance8 one byte, LuminanceAlpha16 two):
// FromFile reads an image file through System.Drawing, GetData/SetData copy pixels, Save writes
// an image file. Render targets are blank textures of their size, since nothing is drawn.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
	public abstract class Texture : IDisposable
	{
		public GraphicsDevice GraphicsDevice { get; protected set; }
		public string Name { get; set; }
		public bool IsDisposed { get; private set; }
		public void Dispose() { IsDisposed = true; }

		// Paths with backslashes (Windows style) are turned into the host's separators.
		internal static string HostPath(string path)
		{
			return Path.DirectorySeparatorChar == '\\' ? path : path.Replace('\\', Path.DirectorySeparatorChar);
		}
	}

	public class Texture2D : Texture
	{
		// Allocated on first use, all zero (transparent black) until written.
		private byte[] pixels;

		public Texture2D(GraphicsDevice graphicsDevice, int width, int height)
			: this(graphicsDevice, width, height, 1, TextureUsage.None, SurfaceFormat.Color) { }

		public Texture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, TextureUsage usage, SurfaceFormat format)
		{
			GraphicsDevice = graphicsDevice;
			Width = width;
			Height = height;
			// A level count of 0 or less becomes 1 here, whereas XNA treats 0 as a request for the
			// full mipmap chain and reports that chain's length.
			LevelCount = numberLevels < 1 ? 1 : numberLevels;
			TextureUsage = usage;
			Format = format;
		}

		public int Width { get; private set; }
		public int Height { get; private set; }
		public int LevelCount { get; private set; }
		public SurfaceFormat Format { get; private set; }
		public TextureUsage TextureUsage { get; private set; }

		private static int BytesPerPixel(SurfaceFormat format)
		{
			switch (format)
			{
				case SurfaceFormat.Luminance8: return 1;
				case SurfaceFormat.LuminanceAlpha16: return 2;
				default: return 4;
			}
		}

		public void GetData<T>(T[] data) where T : struct { GetData(0, null, data, 0, data.Length); }
		public void GetData<T>(T[] data, int startIndex, int elementCount) where T : struct { GetData(0, null, data, startIndex, elementCount); }
		public void GetData<T>(int level, Rectangle? rect, T[] data, int startIndex, int elementCount) where T : struct
		{
			// The level argument is ignored, so every level reads the single full-size pixel
			// buffer; XNA reads the chosen mipmap level at that level's smaller size.
			Copy(rect, data, startIndex, elementCount, false);
		}

		public void SetData<T>(T[] data) where T : struct { SetData(0, null, data, 0, data.Length, SetDataOptions.None); }
		public void SetData<T>(T[] data, int startIndex, int elementCount, SetDataOptions options) where T : struct { SetData(0, null, data, startIndex, elementCount, options); }
		public void SetData<T>(int level, Rectangle? rect, T[] data, int startIndex, int elementCount, SetDataOptions options) where T : struct
		{
			// The level and options arguments are both ignored, and every write goes to the
			// full-size buffer; XNA writes the chosen mipmap level.
			Copy(rect, data, startIndex, elementCount, true);
		}

		// Copies the rectangle's rows (the whole texture when rect is null) between the pixels
		// and data[startIndex .. startIndex + elementCount), as raw bytes in the surface format.
		private void Copy<T>(Rectangle? rect, T[] data, int startIndex, int elementCount, bool toTexture) where T : struct
		{
			if (data == null)
				throw new ArgumentNullException("data");
			Rectangle r = rect ?? new Rectangle(0, 0, Width, Height);
			if (r.X < 0 || r.Y < 0 || r.Width < 0 || r.Height < 0 || r.Right > Width || r.Bottom > Height)
				throw new ArgumentException("The rectangle is outside the texture.", "rect");
			int elementSize = Marshal.SizeOf(typeof(T));
			int bpp = BytesPerPixel(Format);
			int rowBytes = r.Width * bpp;
			int total = Math.Min(elementCount * elementSize, rowBytes * r.Height);
			GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
			try
			{
				IntPtr basePtr = handle.AddrOfPinnedObject() + startIndex * elementSize;
				lock (this)
				{
					if (pixels == null)
						pixels = new byte[Width * Height * bpp];
					for (int row = 0, done = 0; row < r.Height && done < total; row++)
					{
						int count = Math.Min(rowBytes, total - done);
						int offset = ((r.Y + row) * Width + r.X) * bpp;
						if (toTexture)
							Marshal.Copy(basePtr + done, pixels, offset, count);
						else
							Marshal.Copy(pixels, offset, basePtr + done, count);
						done += count;
					}
				}
			}
			finally
			{
				handle.Free();
			}
		}

		public static Texture2D FromFile(GraphicsDevice graphicsDevice, string filename)
		{
			using (FileStream stream = File.OpenRead(HostPath(filename)))
				return FromFile(graphicsDevice, stream);
		}

		public static Texture2D FromFile(GraphicsDevice graphicsDevice, Stream textureStream)
		{
			// The image is decoded by GDI+, so only formats it can open load, and anything else
			// throws; XNA's FromFile goes through Direct3D and also reads formats such as DDS and
			// TGA.
			using (Bitmap bitmap = new Bitmap(textureStream))
			{
				Texture2D texture = new Texture2D(graphicsDevice, bitmap.Width, bitmap.Height);
				texture.pixels = new byte[bitmap.Width * bitmap.Height * 4];
				BitmapData bits = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				try
				{
					for (int y = 0; y < bitmap.Height; y++)
						Marshal.Copy(bits.Scan0 + y * bits.Stride, texture.pixels, y * bitmap.Width * 4, bitmap.Width * 4);
				}
				finally
				{
					bitmap.UnlockBits(bits);
				}
				return texture;
			}
		}

		public void Save(string filename, ImageFileFormat format)
		{
			using (Bitmap bitmap = new Bitmap(Width, Height, PixelFormat.Format32bppArgb))
			{
				byte[] argb = new byte[Width * Height * 4];
				lock (this)
				{
					if (pixels == null)
						pixels = new byte[Width * Height * BytesPerPixel(Format)];
					for (int i = 0; i < Width * Height; i++)
					{
						switch (Format)
						{
							case SurfaceFormat.Luminance8:
								argb[i * 4] = argb[i * 4 + 1] = argb[i * 4 + 2] = pixels[i];
								argb[i * 4 + 3] = 255;
								break;
							case SurfaceFormat.LuminanceAlpha16:
								argb[i * 4] = argb[i * 4 + 1] = argb[i * 4 + 2] = pixels[i * 2];
								argb[i * 4 + 3] = pixels[i * 2 + 1];
								break;
							default:
								Buffer.BlockCopy(pixels, i * 4, argb, i * 4, 4);
								if (Format == SurfaceFormat.Bgr32)
									argb[i * 4 + 3] = 255;
								break;
						}
					}
				}
				BitmapData bits = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, Width, Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
				try
				{
					for (int y = 0; y < Height; y++)
						Marshal.Copy(argb, y * Width * 4, bits.Scan0 + y * bits.Stride, Width * 4);
				}
				finally
				{
					bitmap.UnlockBits(bits);
				}
				// Only Bmp and Jpg are honoured, and any other format is written as PNG; XNA
				// writes the requested format, such as DDS or TGA.
				ImageFormat imageFormat = format == ImageFileFormat.Bmp ? ImageFormat.Bmp : format == ImageFileFormat.Jpg ? ImageFormat.Jpeg : ImageFormat.Png;
				bitmap.Save(HostPath(filename), imageFormat);
			}
		}
	}

	public class ResolveTexture2D : Texture2D
	{
		public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
			: base(graphicsDevice, width, height, numberLevels, TextureUsage.None, format) { }
	}

	public abstract class RenderTarget : IDisposable
	{
		public GraphicsDevice GraphicsDevice { get; protected set; }
		public int Width { get; protected set; }
		public int Height { get; protected set; }
		public SurfaceFormat Format { get; protected set; }
		public RenderTargetUsage RenderTargetUsage { get; protected set; }
		// The stand-in device is never lost, so contents are never lost either.
		public bool IsContentLost { get { return false; } }
		public event EventHandler ContentLost { add { } remove { } }
		public bool IsDisposed { get; private set; }
		public void Dispose() { IsDisposed = true; }
	}

	public class RenderTarget2D : RenderTarget
	{
		private readonly Texture2D texture;

		public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
			: this(graphicsDevice, width, height, numberLevels, format, RenderTargetUsage.DiscardContents) { }

		public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format, RenderTargetUsage usage)
		{
			GraphicsDevice = graphicsDevice;
			Width = width;
			Height = height;
			Format = format;
			RenderTargetUsage = usage;
			texture = new Texture2D(graphicsDevice, width, height, numberLevels, TextureUsage.None, format);
		}

		public Texture2D GetTexture() { return texture; }
	}
}
