// Stand-in for XNA 3.1 math value types (Microsoft.Xna.Framework): Vector2, Vector3, Vector4,
// Matrix, Point, Rectangle and MathHelper. They compute for real, with XNA's formulas.
using System;
using System.Globalization;

namespace Microsoft.Xna.Framework
{
	[Serializable]
	public struct Vector2 : IEquatable<Vector2>
	{
		public float X;
		public float Y;

		public Vector2(float x, float y) { X = x; Y = y; }
		public Vector2(float value) { X = value; Y = value; }

		public static Vector2 Zero { get { return new Vector2(0f, 0f); } }
		public static Vector2 One { get { return new Vector2(1f, 1f); } }
		public static Vector2 UnitX { get { return new Vector2(1f, 0f); } }
		public static Vector2 UnitY { get { return new Vector2(0f, 1f); } }

		public float Length() { return (float)Math.Sqrt(X * X + Y * Y); }
		public float LengthSquared() { return X * X + Y * Y; }
		public void Normalize()
		{
			float num = 1f / (float)Math.Sqrt(X * X + Y * Y);
			X *= num;
			Y *= num;
		}
		public static Vector2 Normalize(Vector2 value) { value.Normalize(); return value; }
		public static float Distance(Vector2 value1, Vector2 value2) { return (value1 - value2).Length(); }
		public static float DistanceSquared(Vector2 value1, Vector2 value2) { return (value1 - value2).LengthSquared(); }
		public static float Dot(Vector2 value1, Vector2 value2) { return value1.X * value2.X + value1.Y * value2.Y; }
		public static Vector2 Lerp(Vector2 value1, Vector2 value2, float amount)
		{
			return new Vector2(value1.X + (value2.X - value1.X) * amount, value1.Y + (value2.Y - value1.Y) * amount);
		}
		public static Vector2 SmoothStep(Vector2 value1, Vector2 value2, float amount)
		{
			amount = amount > 1f ? 1f : (amount < 0f ? 0f : amount);
			amount = amount * amount * (3f - 2f * amount);
			return Lerp(value1, value2, amount);
		}
		public static Vector2 Transform(Vector2 position, Matrix matrix)
		{
			return new Vector2(position.X * matrix.M11 + position.Y * matrix.M21 + matrix.M41, position.X * matrix.M12 + position.Y * matrix.M22 + matrix.M42);
		}

		public static Vector2 operator -(Vector2 value) { return new Vector2(-value.X, -value.Y); }
		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
		public static Vector2 operator *(Vector2 a, Vector2 b) { return new Vector2(a.X * b.X, a.Y * b.Y); }
		public static Vector2 operator *(Vector2 a, float s) { return new Vector2(a.X * s, a.Y * s); }
		public static Vector2 operator *(float s, Vector2 a) { return new Vector2(a.X * s, a.Y * s); }
		public static Vector2 operator /(Vector2 a, Vector2 b) { return new Vector2(a.X / b.X, a.Y / b.Y); }
		public static Vector2 operator /(Vector2 a, float d) { float num = 1f / d; return new Vector2(a.X * num, a.Y * num); }
		public static bool operator ==(Vector2 a, Vector2 b) { return a.X == b.X && a.Y == b.Y; }
		public static bool operator !=(Vector2 a, Vector2 b) { return a.X != b.X || a.Y != b.Y; }

		public bool Equals(Vector2 other) { return X == other.X && Y == other.Y; }
		public override bool Equals(object obj) { return obj is Vector2 && Equals((Vector2)obj); }
		public override int GetHashCode() { return X.GetHashCode() + Y.GetHashCode(); }
		public override string ToString()
		{
			CultureInfo c = CultureInfo.CurrentCulture;
			return string.Format(c, "{{X:{0} Y:{1}}}", X.ToString(c), Y.ToString(c));
		}
	}

	[Serializable]
	public struct Vector3 : IEquatable<Vector3>
	{
		public float X;
		public float Y;
		public float Z;

		public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
		public Vector3(float value) { X = value; Y = value; Z = value; }
		public Vector3(Vector2 value, float z) { X = value.X; Y = value.Y; Z = z; }

		public static Vector3 Zero { get { return new Vector3(0f); } }
		public static Vector3 One { get { return new Vector3(1f); } }

		public float Length() { return (float)Math.Sqrt(X * X + Y * Y + Z * Z); }
		public float LengthSquared() { return X * X + Y * Y + Z * Z; }
		public void Normalize()
		{
			float num = 1f / (float)Math.Sqrt(X * X + Y * Y + Z * Z);
			X *= num;
			Y *= num;
			Z *= num;
		}
		public static Vector3 Normalize(Vector3 value) { value.Normalize(); return value; }
		public static float Distance(Vector3 value1, Vector3 value2) { return (value1 - value2).Length(); }
		public static float Dot(Vector3 a, Vector3 b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }
		public static Vector3 Lerp(Vector3 value1, Vector3 value2, float amount)
		{
			return new Vector3(value1.X + (value2.X - value1.X) * amount, value1.Y + (value2.Y - value1.Y) * amount, value1.Z + (value2.Z - value1.Z) * amount);
		}
		public static Vector3 Transform(Vector3 position, Matrix m)
		{
			return new Vector3(position.X * m.M11 + position.Y * m.M21 + position.Z * m.M31 + m.M41,
				position.X * m.M12 + position.Y * m.M22 + position.Z * m.M32 + m.M42,
				position.X * m.M13 + position.Y * m.M23 + position.Z * m.M33 + m.M43);
		}

		public static Vector3 operator -(Vector3 v) { return new Vector3(-v.X, -v.Y, -v.Z); }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
		public static Vector3 operator *(Vector3 a, Vector3 b) { return new Vector3(a.X * b.X, a.Y * b.Y, a.Z * b.Z); }
		public static Vector3 operator *(Vector3 a, float s) { return new Vector3(a.X * s, a.Y * s, a.Z * s); }
		public static Vector3 operator *(float s, Vector3 a) { return new Vector3(a.X * s, a.Y * s, a.Z * s); }
		public static Vector3 operator /(Vector3 a, Vector3 b) { return new Vector3(a.X / b.X, a.Y / b.Y, a.Z / b.Z); }
		public static Vector3 operator /(Vector3 a, float d) { float num = 1f / d; return new Vector3(a.X * num, a.Y * num, a.Z * num); }
		public static bool operator ==(Vector3 a, Vector3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

		public bool Equals(Vector3 other) { return this == other; }
		public override bool Equals(object obj) { return obj is Vector3 && Equals((Vector3)obj); }
		public override int GetHashCode() { return X.GetHashCode() + Y.GetHashCode() + Z.GetHashCode(); }
		public override string ToString()
		{
			CultureInfo c = CultureInfo.CurrentCulture;
			return string.Format(c, "{{X:{0} Y:{1} Z:{2}}}", X.ToString(c), Y.ToString(c), Z.ToString(c));
		}
	}

	[Serializable]
	public struct Vector4 : IEquatable<Vector4>
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
		public Vector4(Vector2 value, float z, float w) { X = value.X; Y = value.Y; Z = z; W = w; }
		public Vector4(Vector3 value, float w) { X = value.X; Y = value.Y; Z = value.Z; W = w; }
		public Vector4(float value) { X = value; Y = value; Z = value; W = value; }

		public static Vector4 Zero { get { return new Vector4(0f); } }
		public static Vector4 One { get { return new Vector4(1f); } }

		public static Vector4 Lerp(Vector4 a, Vector4 b, float amount)
		{
			return new Vector4(a.X + (b.X - a.X) * amount, a.Y + (b.Y - a.Y) * amount, a.Z + (b.Z - a.Z) * amount, a.W + (b.W - a.W) * amount);
		}

		public static Vector4 operator -(Vector4 v) { return new Vector4(-v.X, -v.Y, -v.Z, -v.W); }
		public static Vector4 operator +(Vector4 a, Vector4 b) { return new Vector4(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W); }
		public static Vector4 operator -(Vector4 a, Vector4 b) { return new Vector4(a.X - b.X, a.Y - b.Y, a.Z - b.Z, a.W - b.W); }
		public static Vector4 operator *(Vector4 a, Vector4 b) { return new Vector4(a.X * b.X, a.Y * b.Y, a.Z * b.Z, a.W * b.W); }
		public static Vector4 operator *(Vector4 a, float s) { return new Vector4(a.X * s, a.Y * s, a.Z * s, a.W * s); }
		public static Vector4 operator *(float s, Vector4 a) { return a * s; }
		public static Vector4 operator /(Vector4 a, float d) { float num = 1f / d; return a * num; }
		public static bool operator ==(Vector4 a, Vector4 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z && a.W == b.W; }
		public static bool operator !=(Vector4 a, Vector4 b) { return !(a == b); }

		public bool Equals(Vector4 other) { return this == other; }
		public override bool Equals(object obj) { return obj is Vector4 && Equals((Vector4)obj); }
		public override int GetHashCode() { return X.GetHashCode() + Y.GetHashCode() + Z.GetHashCode() + W.GetHashCode(); }
		public override string ToString()
		{
			CultureInfo c = CultureInfo.CurrentCulture;
			return string.Format(c, "{{X:{0} Y:{1} Z:{2} W:{3}}}", X.ToString(c), Y.ToString(c), Z.ToString(c), W.ToString(c));
		}
	}

	// Row-vector convention as in XNA: a point is transformed as v * M, the translation sits in M41..M43.
	[Serializable]
	public struct Matrix : IEquatable<Matrix>
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		public Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
			float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
		{
			M11 = m11; M12 = m12; M13 = m13; M14 = m14;
			M21 = m21; M22 = m22; M23 = m23; M24 = m24;
			M31 = m31; M32 = m32; M33 = m33; M34 = m34;
			M41 = m41; M42 = m42; M43 = m43; M44 = m44;
		}

		public static Matrix Identity { get { return new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1); } }

		public Vector3 Translation
		{
			get { return new Vector3(M41, M42, M43); }
			set { M41 = value.X; M42 = value.Y; M43 = value.Z; }
		}

		public static Matrix CreateTranslation(float x, float y, float z)
		{
			Matrix m = Identity;
			m.M41 = x; m.M42 = y; m.M43 = z;
			return m;
		}
		public static Matrix CreateTranslation(Vector3 position) { return CreateTranslation(position.X, position.Y, position.Z); }
		public static Matrix CreateScale(float x, float y, float z)
		{
			Matrix m = Identity;
			m.M11 = x; m.M22 = y; m.M33 = z;
			return m;
		}
		public static Matrix CreateScale(float scale) { return CreateScale(scale, scale, scale); }
		public static Matrix CreateScale(Vector3 scales) { return CreateScale(scales.X, scales.Y, scales.Z); }
		public static Matrix CreateRotationZ(float radians)
		{
			float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
			Matrix m = Identity;
			m.M11 = c; m.M12 = s; m.M21 = -s; m.M22 = c;
			return m;
		}
		public static Matrix Multiply(Matrix a, Matrix b) { return a * b; }
		public static Matrix operator *(Matrix a, Matrix b)
		{
			Matrix r;
			r.M11 = a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41;
			r.M12 = a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42;
			r.M13 = a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43;
			r.M14 = a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44;
			r.M21 = a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41;
			r.M22 = a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42;
			r.M23 = a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43;
			r.M24 = a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44;
			r.M31 = a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41;
			r.M32 = a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42;
			r.M33 = a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43;
			r.M34 = a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44;
			r.M41 = a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41;
			r.M42 = a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42;
			r.M43 = a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43;
			r.M44 = a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44;
			return r;
		}

		public static Matrix Invert(Matrix m)
		{
			float[] a = { m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24, m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44 };
			float[] inv = new float[16];
			inv[0] = a[5] * a[10] * a[15] - a[5] * a[11] * a[14] - a[9] * a[6] * a[15] + a[9] * a[7] * a[14] + a[13] * a[6] * a[11] - a[13] * a[7] * a[10];
			inv[4] = -a[4] * a[10] * a[15] + a[4] * a[11] * a[14] + a[8] * a[6] * a[15] - a[8] * a[7] * a[14] - a[12] * a[6] * a[11] + a[12] * a[7] * a[10];
			inv[8] = a[4] * a[9] * a[15] - a[4] * a[11] * a[13] - a[8] * a[5] * a[15] + a[8] * a[7] * a[13] + a[12] * a[5] * a[11] - a[12] * a[7] * a[9];
			inv[12] = -a[4] * a[9] * a[14] + a[4] * a[10] * a[13] + a[8] * a[5] * a[14] - a[8] * a[6] * a[13] - a[12] * a[5] * a[10] + a[12] * a[6] * a[9];
			inv[1] = -a[1] * a[10] * a[15] + a[1] * a[11] * a[14] + a[9] * a[2] * a[15] - a[9] * a[3] * a[14] - a[13] * a[2] * a[11] + a[13] * a[3] * a[10];
			inv[5] = a[0] * a[10] * a[15] - a[0] * a[11] * a[14] - a[8] * a[2] * a[15] + a[8] * a[3] * a[14] + a[12] * a[2] * a[11] - a[12] * a[3] * a[10];
			inv[9] = -a[0] * a[9] * a[15] + a[0] * a[11] * a[13] + a[8] * a[1] * a[15] - a[8] * a[3] * a[13] - a[12] * a[1] * a[11] + a[12] * a[3] * a[9];
			inv[13] = a[0] * a[9] * a[14] - a[0] * a[10] * a[13] - a[8] * a[1] * a[14] + a[8] * a[2] * a[13] + a[12] * a[1] * a[10] - a[12] * a[2] * a[9];
			inv[2] = a[1] * a[6] * a[15] - a[1] * a[7] * a[14] - a[5] * a[2] * a[15] + a[5] * a[3] * a[14] + a[13] * a[2] * a[7] - a[13] * a[3] * a[6];
			inv[6] = -a[0] * a[6] * a[15] + a[0] * a[7] * a[14] + a[4] * a[2] * a[15] - a[4] * a[3] * a[14] - a[12] * a[2] * a[7] + a[12] * a[3] * a[6];
			inv[10] = a[0] * a[5] * a[15] - a[0] * a[7] * a[13] - a[4] * a[1] * a[15] + a[4] * a[3] * a[13] + a[12] * a[1] * a[7] - a[12] * a[3] * a[5];
			inv[14] = -a[0] * a[5] * a[14] + a[0] * a[6] * a[13] + a[4] * a[1] * a[14] - a[4] * a[2] * a[13] - a[12] * a[1] * a[6] + a[12] * a[2] * a[5];
			inv[3] = -a[1] * a[6] * a[11] + a[1] * a[7] * a[10] + a[5] * a[2] * a[11] - a[5] * a[3] * a[10] - a[9] * a[2] * a[7] + a[9] * a[3] * a[6];
			inv[7] = a[0] * a[6] * a[11] - a[0] * a[7] * a[10] - a[4] * a[2] * a[11] + a[4] * a[3] * a[10] + a[8] * a[2] * a[7] - a[8] * a[3] * a[6];
			inv[11] = -a[0] * a[5] * a[11] + a[0] * a[7] * a[9] + a[4] * a[1] * a[11] - a[4] * a[3] * a[9] - a[8] * a[1] * a[7] + a[8] * a[3] * a[5];
			inv[15] = a[0] * a[5] * a[10] - a[0] * a[6] * a[9] - a[4] * a[1] * a[10] + a[4] * a[2] * a[9] + a[8] * a[1] * a[6] - a[8] * a[2] * a[5];
			float det = 1f / (a[0] * inv[0] + a[1] * inv[4] + a[2] * inv[8] + a[3] * inv[12]);
			return new Matrix(inv[0] * det, inv[1] * det, inv[2] * det, inv[3] * det, inv[4] * det, inv[5] * det, inv[6] * det, inv[7] * det,
				inv[8] * det, inv[9] * det, inv[10] * det, inv[11] * det, inv[12] * det, inv[13] * det, inv[14] * det, inv[15] * det);
		}

		public static bool operator ==(Matrix a, Matrix b)
		{
			return a.M11 == b.M11 && a.M12 == b.M12 && a.M13 == b.M13 && a.M14 == b.M14 && a.M21 == b.M21 && a.M22 == b.M22 && a.M23 == b.M23 && a.M24 == b.M24
				&& a.M31 == b.M31 && a.M32 == b.M32 && a.M33 == b.M33 && a.M34 == b.M34 && a.M41 == b.M41 && a.M42 == b.M42 && a.M43 == b.M43 && a.M44 == b.M44;
		}
		public static bool operator !=(Matrix a, Matrix b) { return !(a == b); }
		public bool Equals(Matrix other) { return this == other; }
		public override bool Equals(object obj) { return obj is Matrix && Equals((Matrix)obj); }
		public override int GetHashCode()
		{
			return M11.GetHashCode() + M12.GetHashCode() + M13.GetHashCode() + M14.GetHashCode() + M21.GetHashCode() + M22.GetHashCode() + M23.GetHashCode() + M24.GetHashCode()
				+ M31.GetHashCode() + M32.GetHashCode() + M33.GetHashCode() + M34.GetHashCode() + M41.GetHashCode() + M42.GetHashCode() + M43.GetHashCode() + M44.GetHashCode();
		}
	}

	[Serializable]
	public struct Point : IEquatable<Point>
	{
		public int X;
		public int Y;

		public Point(int x, int y) { X = x; Y = y; }

		public static Point Zero { get { return new Point(); } }

		public static bool operator ==(Point a, Point b) { return a.X == b.X && a.Y == b.Y; }
		public static bool operator !=(Point a, Point b) { return !(a == b); }
		public bool Equals(Point other) { return this == other; }
		public override bool Equals(object obj) { return obj is Point && Equals((Point)obj); }
		public override int GetHashCode() { return X.GetHashCode() + Y.GetHashCode(); }
		public override string ToString()
		{
			CultureInfo c = CultureInfo.CurrentCulture;
			return string.Format(c, "{{X:{0} Y:{1}}}", X.ToString(c), Y.ToString(c));
		}
	}

	[Serializable]
	public struct Rectangle : IEquatable<Rectangle>
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;

		public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }

		public static Rectangle Empty { get { return new Rectangle(); } }

		public int Left { get { return X; } }
		public int Right { get { return X + Width; } }
		public int Top { get { return Y; } }
		public int Bottom { get { return Y + Height; } }
		public Point Location
		{
			get { return new Point(X, Y); }
			set { X = value.X; Y = value.Y; }
		}
		public Point Center { get { return new Point(X + Width / 2, Y + Height / 2); } }
		public bool IsEmpty { get { return Width == 0 && Height == 0 && X == 0 && Y == 0; } }

		public void Offset(int offsetX, int offsetY) { X += offsetX; Y += offsetY; }
		public void Offset(Point amount) { X += amount.X; Y += amount.Y; }
		public void Inflate(int horizontalAmount, int verticalAmount)
		{
			X -= horizontalAmount;
			Y -= verticalAmount;
			Width += horizontalAmount * 2;
			Height += verticalAmount * 2;
		}
		public bool Contains(int x, int y) { return X <= x && x < X + Width && Y <= y && y < Y + Height; }
		public bool Contains(Point value) { return Contains(value.X, value.Y); }
		public bool Contains(Rectangle value)
		{
			return X <= value.X && value.X + value.Width <= X + Width && Y <= value.Y && value.Y + value.Height <= Y + Height;
		}
		public bool Intersects(Rectangle value)
		{
			return value.X < X + Width && X < value.X + value.Width && value.Y < Y + Height && Y < value.Y + value.Height;
		}
		public static Rectangle Intersect(Rectangle value1, Rectangle value2)
		{
			int right1 = value1.X + value1.Width, right2 = value2.X + value2.Width;
			int bottom1 = value1.Y + value1.Height, bottom2 = value2.Y + value2.Height;
			int left = Math.Max(value1.X, value2.X), top = Math.Max(value1.Y, value2.Y);
			int right = Math.Min(right1, right2), bottom = Math.Min(bottom1, bottom2);
			if (right > left && bottom > top)
				return new Rectangle(left, top, right - left, bottom - top);
			return Empty;
		}
		public static Rectangle Union(Rectangle value1, Rectangle value2)
		{
			int left = Math.Min(value1.X, value2.X), top = Math.Min(value1.Y, value2.Y);
			int right = Math.Max(value1.X + value1.Width, value2.X + value2.Width);
			int bottom = Math.Max(value1.Y + value1.Height, value2.Y + value2.Height);
			return new Rectangle(left, top, right - left, bottom - top);
		}

		public static bool operator ==(Rectangle a, Rectangle b) { return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height; }
		public static bool operator !=(Rectangle a, Rectangle b) { return !(a == b); }
		public bool Equals(Rectangle other) { return this == other; }
		public override bool Equals(object obj) { return obj is Rectangle && Equals((Rectangle)obj); }
		public override int GetHashCode() { return X.GetHashCode() + Y.GetHashCode() + Width.GetHashCode() + Height.GetHashCode(); }
		public override string ToString()
		{
			CultureInfo c = CultureInfo.CurrentCulture;
			return string.Format(c, "{{X:{0} Y:{1} Width:{2} Height:{3}}}", X.ToString(c), Y.ToString(c), Width.ToString(c), Height.ToString(c));
		}
	}

	public static class MathHelper
	{
		public const float E = 2.718282f;
		public const float Pi = 3.141593f;
		public const float TwoPi = 6.283185f;
		public const float PiOver2 = 1.570796f;
		public const float PiOver4 = 0.7853982f;

		public static float ToRadians(float degrees) { return degrees * 0.01745329f; }
		public static float ToDegrees(float radians) { return radians * 57.29578f; }
		public static float Clamp(float value, float min, float max)
		{
			value = value > max ? max : value;
			value = value < min ? min : value;
			return value;
		}
		public static float Lerp(float value1, float value2, float amount) { return value1 + (value2 - value1) * amount; }
		public static float Min(float value1, float value2) { return Math.Min(value1, value2); }
		public static float Max(float value1, float value2) { return Math.Max(value1, value2); }
		public static float Distance(float value1, float value2) { return Math.Abs(value1 - value2); }
		public static float SmoothStep(float value1, float value2, float amount)
		{
			float num = Clamp(amount, 0f, 1f);
			return Lerp(value1, value2, num * num * (3f - 2f * num));
		}
		public static float WrapAngle(float angle)
		{
			angle = (float)Math.IEEERemainder(angle, 6.2831854820251465);
			if (angle <= -3.141593f)
				angle += 6.283185f;
			else if (angle > 3.141593f)
				angle -= 6.283185f;
			return angle;
		}
	}
}
