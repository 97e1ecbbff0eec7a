// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Graphics.Color: a packed 32-bit colour with byte
// channels (stored as A8R8G8B8 like XNA 3.1, so a Color[] has the same bytes as the pixel data).
using System;
using System.Globalization;

namespace Microsoft.Xna.Framework.Graphics
{
	[Serializable]
	public struct Color : IEquatable<Color>
	{
		private uint packedValue;

		private Color(uint packed) { packedValue = packed; }

		public Color(byte r, byte g, byte b) : this(r, g, b, 255) { }
		public Color(byte r, byte g, byte b, byte a)
		{
			packedValue = ((uint)a << 24) | ((uint)r << 16) | ((uint)g << 8) | b;
		}
		public Color(float r, float g, float b) : this(Pack(r), Pack(g), Pack(b), 255) { }
		public Color(float r, float g, float b, float a) : this(Pack(r), Pack(g), Pack(b), Pack(a)) { }
		public Color(Vector3 vector) : this(vector.X, vector.Y, vector.Z) { }
		public Color(Vector4 vector) : this(vector.X, vector.Y, vector.Z, vector.W) { }
		public Color(Color rgb, byte a) : this(rgb.R, rgb.G, rgb.B, a) { }
		public Color(Color rgb, float a) : this(rgb.R, rgb.G, rgb.B, Pack(a)) { }

		// 0..1 to 0..255, clamped and rounded as XNA does (NaN gives 0).
		private static byte Pack(float value)
		{
			if (float.IsNaN(value))
				return 0;
			return (byte)Math.Round(MathHelper.Clamp(value, 0f, 1f) * 255f);
		}

		public byte R
		{
			get { return (byte)(packedValue >> 16); }
			set { packedValue = (packedValue & 0xFF00FFFF) | ((uint)value << 16); }
		}
		public byte G
		{
			get { return (byte)(packedValue >> 8); }
			set { packedValue = (packedValue & 0xFFFF00FF) | ((uint)value << 8); }
		}
		public byte B
		{
			get { return (byte)packedValue; }
			set { packedValue = (packedValue & 0xFFFFFF00) | value; }
		}
		public byte A
		{
			get { return (byte)(packedValue >> 24); }
			set { packedValue = (packedValue & 0x00FFFFFF) | ((uint)value << 24); }
		}
		public uint PackedValue
		{
			get { return packedValue; }
			set { packedValue = value; }
		}

		public Vector3 ToVector3() { return new Vector3(R / 255f, G / 255f, B / 255f); }
		public Vector4 ToVector4() { return new Vector4(R / 255f, G / 255f, B / 255f, A / 255f); }

		// Amount is clamped to 0..1 and applied in 16.16 fixed point, as XNA 3.1 does.
		public static Color Lerp(Color value1, Color value2, float amount)
		{
			int num = float.IsNaN(amount) ? 0 : (int)Math.Round(MathHelper.Clamp(amount, 0f, 1f) * 65536f);
			return new Color(LerpByte(value1.R, value2.R, num), LerpByte(value1.G, value2.G, num), LerpByte(value1.B, value2.B, num), LerpByte(value1.A, value2.A, num));
		}
		private static byte LerpByte(byte a, byte b, int num) { return (byte)(a + (((b - a) * num) >> 16)); }

		public static bool operator ==(Color a, Color b) { return a.packedValue == b.packedValue; }
		public static bool operator !=(Color a, Color b) { return a.packedValue != b.packedValue; }
		public bool Equals(Color other) { return packedValue == other.packedValue; }
		public override bool Equals(object obj) { return obj is Color && Equals((Color)obj); }
		public override int GetHashCode() { return packedValue.GetHashCode(); }
		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, "{{R:{0} G:{1} B:{2} A:{3}}}", R, G, B, A);
		}

		/// <summary>
		/// Only these named colours exist in this stub, whereas XNA 3.1's Color has the full set of
		/// named web colours, so code that uses another one will not compile against it.
		/// </summary>
		public static Color TransparentBlack { get { return new Color(0u); } }
		public static Color TransparentWhite { get { return new Color(0x00FFFFFFu); } }
		public static Color Aqua { get { return new Color(0xFF00FFFFu); } }
		public static Color Azure { get { return new Color(0xFFF0FFFFu); } }
		public static Color Black { get { return new Color(0xFF000000u); } }
		public static Color Blue { get { return new Color(0xFF0000FFu); } }
		public static Color Brown { get { return new Color(0xFFA52A2Au); } }
		public static Color Cyan { get { return new Color(0xFF00FFFFu); } }
		public static Color DarkGray { get { return new Color(0xFFA9A9A9u); } }
		public static Color DarkRed { get { return new Color(0xFF8B0000u); } }
		public static Color DimGray { get { return new Color(0xFF696969u); } }
		public static Color Gray { get { return new Color(0xFF808080u); } }
		public static Color Green { get { return new Color(0xFF008000u); } }
		public static Color LightGreen { get { return new Color(0xFF90EE90u); } }
		public static Color LightYellow { get { return new Color(0xFFFFFFE0u); } }
		public static Color Magenta { get { return new Color(0xFFFF00FFu); } }
		public static Color MediumPurple { get { return new Color(0xFF9370DBu); } }
		public static Color Orange { get { return new Color(0xFFFFA500u); } }
		public static Color Pink { get { return new Color(0xFFFFC0CBu); } }
		public static Color Purple { get { return new Color(0xFF800080u); } }
		public static Color Red { get { return new Color(0xFFFF0000u); } }
		public static Color Silver { get { return new Color(0xFFC0C0C0u); } }
		public static Color White { get { return new Color(0xFFFFFFFFu); } }
		public static Color Yellow { get { return new Color(0xFFFFFF00u); } }
	}
}
