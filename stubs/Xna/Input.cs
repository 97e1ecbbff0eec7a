// Stand-in for XNA 3.1 input (Microsoft.Xna.Framework.Input): Keyboard, Mouse and GamePad with their
// states, and the Keys, Buttons and ButtonState enums with XNA's values. The keyboard state holds
// the keys down in the game's window (Game feeds its form's KeyDown/KeyUp here); the mouse state is
// the cursor in the window's client coordinates and the buttons held; no gamepad is connected.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Input
{
	// Values are the Windows virtual-key codes, as in XNA.
	public enum Keys
	{
		None = 0, Back = 8, Tab = 9, Enter = 13, Pause = 19, CapsLock = 20, Kana = 21, Kanji = 25, Escape = 27,
		ImeConvert = 28, ImeNoConvert = 29, Space = 32, PageUp = 33, PageDown = 34, End = 35, Home = 36,
		Left = 37, Up = 38, Right = 39, Down = 40, Select = 41, Print = 42, Execute = 43, PrintScreen = 44,
		Insert = 45, Delete = 46, Help = 47,
		D0 = 48, D1 = 49, D2 = 50, D3 = 51, D4 = 52, D5 = 53, D6 = 54, D7 = 55, D8 = 56, D9 = 57,
		A = 65, B = 66, C = 67, D = 68, E = 69, F = 70, G = 71, H = 72, I = 73, J = 74, K = 75, L = 76, M = 77,
		N = 78, O = 79, P = 80, Q = 81, R = 82, S = 83, T = 84, U = 85, V = 86, W = 87, X = 88, Y = 89, Z = 90,
		LeftWindows = 91, RightWindows = 92, Apps = 93, Sleep = 95,
		NumPad0 = 96, NumPad1 = 97, NumPad2 = 98, NumPad3 = 99, NumPad4 = 100, NumPad5 = 101, NumPad6 = 102,
		NumPad7 = 103, NumPad8 = 104, NumPad9 = 105, Multiply = 106, Add = 107, Separator = 108, Subtract = 109,
		Decimal = 110, Divide = 111,
		F1 = 112, F2 = 113, F3 = 114, F4 = 115, F5 = 116, F6 = 117, F7 = 118, F8 = 119, F9 = 120, F10 = 121,
		F11 = 122, F12 = 123, F13 = 124, F14 = 125, F15 = 126, F16 = 127, F17 = 128, F18 = 129, F19 = 130,
		F20 = 131, F21 = 132, F22 = 133, F23 = 134, F24 = 135,
		NumLock = 144, Scroll = 145,
		LeftShift = 160, RightShift = 161, LeftControl = 162, RightControl = 163, LeftAlt = 164, RightAlt = 165,
		BrowserBack = 166, BrowserForward = 167, BrowserRefresh = 168, BrowserStop = 169, BrowserSearch = 170,
		BrowserFavorites = 171, BrowserHome = 172, VolumeMute = 173, VolumeDown = 174, VolumeUp = 175,
		MediaNextTrack = 176, MediaPreviousTrack = 177, MediaStop = 178, MediaPlayPause = 179, LaunchMail = 180,
		SelectMedia = 181, LaunchApplication1 = 182, LaunchApplication2 = 183,
		OemSemicolon = 186, OemPlus = 187, OemComma = 188, OemMinus = 189, OemPeriod = 190, OemQuestion = 191,
		OemTilde = 192, ChatPadGreen = 202, ChatPadOrange = 203, OemOpenBrackets = 219, OemPipe = 220,
		OemCloseBrackets = 221, OemQuotes = 222, Oem8 = 223, OemBackslash = 226, ProcessKey = 229,
		OemCopy = 242, OemAuto = 243, OemEnlW = 244, Attn = 246, Crsel = 247, Exsel = 248, EraseEof = 249,
		Play = 250, Zoom = 251, Pa1 = 253, OemClear = 254
	}

	[Flags]
	public enum Buttons
	{
		DPadUp = 1, DPadDown = 2, DPadLeft = 4, DPadRight = 8, Start = 16, Back = 32, LeftStick = 64, RightStick = 128,
		LeftShoulder = 256, RightShoulder = 512, BigButton = 2048, A = 4096, B = 8192, X = 16384, Y = 32768,
		LeftThumbstickLeft = 2097152, RightTrigger = 4194304, LeftTrigger = 8388608, RightThumbstickUp = 16777216,
		RightThumbstickDown = 33554432, RightThumbstickRight = 67108864, RightThumbstickLeft = 134217728,
		LeftThumbstickUp = 268435456, LeftThumbstickDown = 536870912, LeftThumbstickRight = 1073741824
	}

	public enum ButtonState { Released = 0, Pressed = 1 }
	public enum KeyState { Up = 0, Down = 1 }

	[Serializable]
	public struct KeyboardState : IEquatable<KeyboardState>
	{
		// One bit per key code 0..255.
		private uint k0, k1, k2, k3, k4, k5, k6, k7;

		public KeyboardState(params Keys[] keys)
		{
			k0 = k1 = k2 = k3 = k4 = k5 = k6 = k7 = 0;
			if (keys != null)
				foreach (Keys key in keys)
					Set((int)key);
		}

		private void Set(int code)
		{
			uint bit = 1u << (code & 31);
			switch ((code >> 5) & 7)
			{
				case 0: k0 |= bit; break;
				case 1: k1 |= bit; break;
				case 2: k2 |= bit; break;
				case 3: k3 |= bit; break;
				case 4: k4 |= bit; break;
				case 5: k5 |= bit; break;
				case 6: k6 |= bit; break;
				default: k7 |= bit; break;
			}
		}

		private uint Word(int index)
		{
			switch (index)
			{
				case 0: return k0;
				case 1: return k1;
				case 2: return k2;
				case 3: return k3;
				case 4: return k4;
				case 5: return k5;
				case 6: return k6;
				default: return k7;
			}
		}

		public bool IsKeyDown(Keys key)
		{
			int code = (int)key;
			return code >= 0 && code < 256 && (Word(code >> 5) & (1u << (code & 31))) != 0;
		}
		public bool IsKeyUp(Keys key) { return !IsKeyDown(key); }
		public KeyState this[Keys key] { get { return IsKeyDown(key) ? KeyState.Down : KeyState.Up; } }

		public Keys[] GetPressedKeys()
		{
			List<Keys> keys = new List<Keys>();
			for (int code = 1; code < 256; code++)
				if (IsKeyDown((Keys)code))
					keys.Add((Keys)code);
			return keys.ToArray();
		}

		public static bool operator ==(KeyboardState a, KeyboardState b)
		{
			return a.k0 == b.k0 && a.k1 == b.k1 && a.k2 == b.k2 && a.k3 == b.k3 && a.k4 == b.k4 && a.k5 == b.k5 && a.k6 == b.k6 && a.k7 == b.k7;
		}
		public static bool operator !=(KeyboardState a, KeyboardState b) { return !(a == b); }
		public bool Equals(KeyboardState other) { return this == other; }
		public override bool Equals(object obj) { return obj is KeyboardState && Equals((KeyboardState)obj); }
		public override int GetHashCode() { return (int)(k0 ^ k1 ^ k2 ^ k3 ^ k4 ^ k5 ^ k6 ^ k7); }
	}

	public static class Keyboard
	{
		private static readonly HashSet<Keys> down = new HashSet<Keys>();
		// Keys pressed since the frame began, and those pressed during the previous frame: a key
		// tapped and let go between two frames (as a scripted key press is) still shows as down
		// for one frame.
		private static readonly HashSet<Keys> pressedSinceFrame = new HashSet<Keys>();
		private static readonly HashSet<Keys> tappedThisFrame = new HashSet<Keys>();

		// The keys as they stood when the frame began: every read in one frame sees the same keys.
		private static KeyboardState frameState = new KeyboardState(new Keys[0]);

		public static KeyboardState GetState()
		{
			lock (down)
				return frameState;
		}
		public static KeyboardState GetState(PlayerIndex playerIndex) { return GetState(); }

		// Called by Game before each Update.
		internal static void NextFrame()
		{
			lock (down)
			{
				tappedThisFrame.Clear();
				tappedThisFrame.UnionWith(pressedSinceFrame);
				pressedSinceFrame.Clear();
				HashSet<Keys> keys = new HashSet<Keys>(down);
				keys.UnionWith(tappedThisFrame);
				Keys[] array = new Keys[keys.Count];
				keys.CopyTo(array);
				frameState = new KeyboardState(array);
			}
		}

		// Fed by the game window. Windows Forms key codes are the virtual-key codes, which XNA's
		// Keys use too; the side-less Shift, Control and Alt codes count as the left-hand keys.
		internal static void SetKey(System.Windows.Forms.Keys keyCode, bool isDown)
		{
			Keys key;
			switch (keyCode)
			{
				case System.Windows.Forms.Keys.ShiftKey: key = Keys.LeftShift; break;
				case System.Windows.Forms.Keys.ControlKey: key = Keys.LeftControl; break;
				case System.Windows.Forms.Keys.Menu: key = Keys.LeftAlt; break;
				default: key = (Keys)(int)(keyCode & System.Windows.Forms.Keys.KeyCode); break;
			}
			lock (down)
			{
				if (isDown)
				{
					down.Add(key);
					pressedSinceFrame.Add(key);
				}
				else
					down.Remove(key);
			}
		}

		// Keys let go while the window had no focus never send KeyUp, so all count as released.
		internal static void ReleaseAll()
		{
			lock (down)
			{
				down.Clear();
				pressedSinceFrame.Clear();
				tappedThisFrame.Clear();
				frameState = new KeyboardState(new Keys[0]);
			}
		}
	}

	[Serializable]
	public struct MouseState : IEquatable<MouseState>
	{
		public MouseState(int x, int y, ButtonState leftButton, ButtonState middleButton, ButtonState rightButton) : this()
		{
			X = x;
			Y = y;
			LeftButton = leftButton;
			MiddleButton = middleButton;
			RightButton = rightButton;
		}

		public int X { get; private set; }
		public int Y { get; private set; }
		public ButtonState LeftButton { get; private set; }
		public ButtonState MiddleButton { get; private set; }
		public ButtonState RightButton { get; private set; }

		public static bool operator ==(MouseState a, MouseState b)
		{
			return a.X == b.X && a.Y == b.Y && a.LeftButton == b.LeftButton && a.MiddleButton == b.MiddleButton && a.RightButton == b.RightButton;
		}
		public static bool operator !=(MouseState a, MouseState b) { return !(a == b); }
		public bool Equals(MouseState other) { return this == other; }
		public override bool Equals(object obj) { return obj is MouseState && Equals((MouseState)obj); }
		public override int GetHashCode() { return X ^ (Y << 16) ^ ((int)LeftButton << 1) ^ ((int)MiddleButton << 2) ^ ((int)RightButton << 3); }
	}

	public static class Mouse
	{
		// The window whose client area the positions are measured in (set by Game).
		public static IntPtr WindowHandle { get; set; }

		public static MouseState GetState()
		{
			System.Drawing.Point position = Control.MousePosition;
			Control window = WindowHandle == IntPtr.Zero ? null : Control.FromHandle(WindowHandle);
			if (window != null)
				position = window.PointToClient(position);
			MouseButtons buttons = Control.MouseButtons;
			return new MouseState(position.X, position.Y,
				(buttons & MouseButtons.Left) != 0 ? ButtonState.Pressed : ButtonState.Released,
				(buttons & MouseButtons.Middle) != 0 ? ButtonState.Pressed : ButtonState.Released,
				(buttons & MouseButtons.Right) != 0 ? ButtonState.Pressed : ButtonState.Released);
		}

		public static void SetPosition(int x, int y)
		{
			System.Drawing.Point position = new System.Drawing.Point(x, y);
			Control window = WindowHandle == IntPtr.Zero ? null : Control.FromHandle(WindowHandle);
			if (window != null)
				position = window.PointToScreen(position);
			Cursor.Position = position;
		}
	}

	[Serializable]
	public struct GamePadThumbSticks
	{
		public GamePadThumbSticks(Vector2 leftThumbstick, Vector2 rightThumbstick) : this()
		{
			Left = leftThumbstick;
			Right = rightThumbstick;
		}
		public Vector2 Left { get; private set; }
		public Vector2 Right { get; private set; }
	}

	// The state of a pad that is not connected: no buttons down, sticks at rest.
	[Serializable]
	public struct GamePadState
	{
		public bool IsConnected { get { return false; } }
		public GamePadThumbSticks ThumbSticks { get { return new GamePadThumbSticks(); } }
		public bool IsButtonDown(Buttons button) { return false; }
		public bool IsButtonUp(Buttons button) { return true; }
	}

	// No gamepad is attached to the stand-in: every state is the default, not connected one.
	public static class GamePad
	{
		public static GamePadState GetState(PlayerIndex playerIndex) { return new GamePadState(); }
	}
}
