// Stand-in for the XNA 3.1 application model (Microsoft.Xna.Framework): Game with its Windows
// Forms window and fixed/variable time-step loop, GameTime, GameWindow, GraphicsDeviceManager,
// GameServiceContainer and PlayerIndex. Run() creates the device, calls Initialize, shows the
// window, then calls Update and Draw (60 times a second while IsFixedTimeStep or vsync is on) and pumps the
// window's messages until Exit() or the window closes. The window's KeyDown/KeyUp feed Keyboard.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.Graphics
{
	public interface IGraphicsDeviceService
	{
		GraphicsDevice GraphicsDevice { get; }
	}
}

namespace Microsoft.Xna.Framework
{
	public enum PlayerIndex { One = 0, Two = 1, Three = 2, Four = 3 }

	public class GameServiceContainer : IServiceProvider
	{
		private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

		public void AddService(Type type, object provider) { services.Add(type, provider); }
		public void RemoveService(Type type) { services.Remove(type); }
		public object GetService(Type type)
		{
			object provider;
			services.TryGetValue(type, out provider);
			return provider;
		}
	}

	public class GameTime
	{
		public GameTime() { }
		public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
			: this(totalRealTime, elapsedRealTime, totalGameTime, elapsedGameTime, false) { }
		public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime, bool isRunningSlowly)
		{
			TotalRealTime = totalRealTime;
			ElapsedRealTime = elapsedRealTime;
			TotalGameTime = totalGameTime;
			ElapsedGameTime = elapsedGameTime;
			IsRunningSlowly = isRunningSlowly;
		}

		public TimeSpan TotalRealTime { get; private set; }
		public TimeSpan ElapsedRealTime { get; private set; }
		public TimeSpan TotalGameTime { get; private set; }
		public TimeSpan ElapsedGameTime { get; private set; }
		public bool IsRunningSlowly { get; private set; }
	}

	/// <summary>
	/// This stub has no ClientSizeChanged or ScreenDeviceNameChanged event, both of which XNA's
	/// GameWindow raises.
	/// </summary>
	public class GameWindow
	{
		private readonly Form form;

		internal GameWindow(Form form) { this.form = form; }

		public IntPtr Handle { get; internal set; }
		public string Title
		{
			get { return form.Text; }
			set { Invoke(() => form.Text = value); }
		}
		public Rectangle ClientBounds
		{
			get
			{
				System.Drawing.Rectangle r = form.RectangleToScreen(form.ClientRectangle);
				return new Rectangle(r.X, r.Y, r.Width, r.Height);
			}
		}
		public bool AllowUserResizing
		{
			get { return form.FormBorderStyle == FormBorderStyle.Sizable; }
			set { Invoke(() => { if (form.FormBorderStyle != FormBorderStyle.None) form.FormBorderStyle = value ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle; }); }
		}

		// Window changes made from the game's worker threads run on the window's thread.
		internal void Invoke(Action action)
		{
			if (form.IsHandleCreated && form.InvokeRequired)
				form.Invoke(action);
			else
				action();
		}

		// Sets the client size; full screen takes the whole screen's corner without a border.
		internal void SetSize(int width, int height, bool fullScreen)
		{
			Invoke(() =>
			{
				if (fullScreen)
				{
					form.FormBorderStyle = FormBorderStyle.None;
					form.Location = Screen.PrimaryScreen.Bounds.Location;
				}
				else if (form.FormBorderStyle == FormBorderStyle.None)
					form.FormBorderStyle = FormBorderStyle.FixedSingle;
				form.ClientSize = new System.Drawing.Size(width, height);
			});
		}
	}

	/// <summary>
	/// This stub has no Components collection and no IsMouseVisible, both of which XNA's Game has,
	/// so only the game's own Update and Draw overrides run each frame.
	/// </summary>
	public class Game : IDisposable
	{
		private readonly Form form;
		private readonly GameWindow window;
		private readonly GameServiceContainer services = new GameServiceContainer();
		private ContentManager content;
		internal GraphicsDeviceManager graphicsDeviceManager;
		private volatile bool exitRequested;
		private bool isActive;
		private bool disposed;

		public Game()
		{
			form = new Form();
			form.FormBorderStyle = FormBorderStyle.FixedSingle;
			form.MaximizeBox = false;
			form.StartPosition = FormStartPosition.CenterScreen;
			form.BackColor = System.Drawing.Color.Black;
			form.ClientSize = new System.Drawing.Size(GraphicsDeviceManager.DefaultBackBufferWidth, GraphicsDeviceManager.DefaultBackBufferHeight);
			window = new GameWindow(form);
			window.Handle = form.Handle;
			Mouse.WindowHandle = window.Handle;
			form.KeyDown += (sender, e) => Keyboard.SetKey(e.KeyCode, true);
			form.KeyUp += (sender, e) => Keyboard.SetKey(e.KeyCode, false);
			form.Activated += (sender, e) =>
			{
				if (!isActive)
				{
					isActive = true;
					OnActivated(this, EventArgs.Empty);
				}
			};
			form.Deactivate += (sender, e) =>
			{
				Keyboard.ReleaseAll();
				if (isActive)
				{
					isActive = false;
					OnDeactivated(this, EventArgs.Empty);
				}
			};
			form.FormClosed += (sender, e) => exitRequested = true;

			content = new ContentManager(services);
			IsFixedTimeStep = true;
			TargetElapsedTime = TimeSpan.FromTicks(166667);
			InactiveSleepTime = TimeSpan.FromMilliseconds(20);
		}

		public GameServiceContainer Services { get { return services; } }
		public ContentManager Content
		{
			get { return content; }
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				content = value;
			}
		}
		public GraphicsDevice GraphicsDevice
		{
			get
			{
				IGraphicsDeviceService service = services.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
				if (service == null)
					throw new InvalidOperationException("No Graphics Device Service");
				return service.GraphicsDevice;
			}
		}
		public GameWindow Window { get { return window; } }
		public bool IsActive { get { return isActive; } }
		public bool IsFixedTimeStep { get; set; }
		public TimeSpan TargetElapsedTime { get; set; }
		public TimeSpan InactiveSleepTime { get; set; }

		public event EventHandler Activated;
		public event EventHandler Deactivated;
		public event EventHandler Exiting;
		public event EventHandler Disposed;

		public void Run()
		{
			if (graphicsDeviceManager != null)
				graphicsDeviceManager.CreateDevice();
			Initialize();
			BeginRun();
			form.Show();
			form.Activate();
			// A newly shown window is the active one, as on Windows; without a window manager
			// (as under Xvfb) no Activated event would ever say so.
			if (!isActive)
			{
				isActive = true;
				OnActivated(this, EventArgs.Empty);
			}

			Stopwatch clock = Stopwatch.StartNew();
			TimeSpan lastTime = TimeSpan.Zero;
			TimeSpan totalGameTime = TimeSpan.Zero;
			TimeSpan accumulated = TimeSpan.Zero;
			while (!exitRequested)
			{
				Application.DoEvents();
				if (exitRequested)
					break;
				if (!isActive)
					Thread.Sleep(InactiveSleepTime);

				TimeSpan now = clock.Elapsed;
				TimeSpan elapsedReal = now - lastTime;
				if (IsFixedTimeStep)
				{
					accumulated += elapsedReal;
					lastTime = now;
					if (accumulated < TargetElapsedTime)
					{
						int wait = (int)(TargetElapsedTime - accumulated).TotalMilliseconds;
						Thread.Sleep(wait > 1 ? wait - 1 : 0);
						continue;
					}
					// Updates catch up with real time, at most 5 per frame; past that the time is
					// dropped and the game is running slowly.
					int steps = 0;
					bool slow = accumulated >= TimeSpan.FromTicks(TargetElapsedTime.Ticks * 2);
					GameTime gameTime = null;
					while (accumulated >= TargetElapsedTime && !exitRequested)
					{
						if (++steps > 5)
						{
							accumulated = TimeSpan.Zero;
							break;
						}
						accumulated -= TargetElapsedTime;
						totalGameTime += TargetElapsedTime;
						gameTime = new GameTime(now, elapsedReal, totalGameTime, TargetElapsedTime, slow);
						Keyboard.NextFrame();
						Update(gameTime);
					}
					if (!exitRequested && gameTime != null)
						DrawFrame(gameTime);
				}
				else
				{
					// With vsync the device waits for the display's next refresh, 60 times a second.
					if (graphicsDeviceManager != null && graphicsDeviceManager.SynchronizeWithVerticalRetrace && elapsedReal.Ticks < 166667)
					{
						Thread.Sleep(1);
						continue;
					}
					lastTime = now;
					accumulated = TimeSpan.Zero;
					totalGameTime += elapsedReal;
					GameTime gameTime = new GameTime(now, elapsedReal, totalGameTime, elapsedReal, false);
					Keyboard.NextFrame();
					Update(gameTime);
					if (!exitRequested)
						DrawFrame(gameTime);
				}
			}
			EndRun();
			OnExiting(this, EventArgs.Empty);
		}

		private void DrawFrame(GameTime gameTime)
		{
			if (BeginDraw())
			{
				Draw(gameTime);
				EndDraw();
			}
		}

		public void Exit() { exitRequested = true; }

		protected virtual void Initialize()
		{
			if (graphicsDeviceManager != null && graphicsDeviceManager.GraphicsDevice != null)
				LoadContent();
		}
		protected virtual void LoadContent() { }
		protected virtual void UnloadContent() { }
		protected virtual void BeginRun() { }
		protected virtual void EndRun() { }
		protected virtual void Update(GameTime gameTime) { }
		protected virtual void Draw(GameTime gameTime) { }
		/// <summary>
		/// Always true in this stub; XNA's BeginDraw returns false when the device cannot draw,
		/// which skips that frame's Draw and EndDraw.
		/// </summary>
		protected virtual bool BeginDraw() { return true; }
		protected virtual void EndDraw()
		{
			if (graphicsDeviceManager != null && graphicsDeviceManager.GraphicsDevice != null)
				graphicsDeviceManager.GraphicsDevice.Present();
		}

		protected virtual void OnActivated(object sender, EventArgs args) { Raise(Activated, args); }
		protected virtual void OnDeactivated(object sender, EventArgs args) { Raise(Deactivated, args); }
		protected virtual void OnExiting(object sender, EventArgs args) { Raise(Exiting, args); }

		private void Raise(EventHandler handler, EventArgs args)
		{
			if (handler != null)
				handler(this, args);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposed || !disposing)
				return;
			disposed = true;
			if (graphicsDeviceManager != null && graphicsDeviceManager.GraphicsDevice != null)
			{
				UnloadContent();
				graphicsDeviceManager.Dispose();
			}
			if (!form.IsDisposed)
				form.Dispose();
			Raise(Disposed, EventArgs.Empty);
		}
	}

	public class GraphicsDeviceManager : IGraphicsDeviceService, IDisposable
	{
		public static readonly int DefaultBackBufferWidth = 800;
		public static readonly int DefaultBackBufferHeight = 600;

		private readonly Game game;

		public GraphicsDeviceManager(Game game)
		{
			if (game == null)
				throw new ArgumentNullException("game");
			this.game = game;
			game.graphicsDeviceManager = this;
			game.Services.AddService(typeof(IGraphicsDeviceService), this);
			PreferredBackBufferWidth = DefaultBackBufferWidth;
			PreferredBackBufferHeight = DefaultBackBufferHeight;
			SynchronizeWithVerticalRetrace = true;
		}

		public GraphicsDevice GraphicsDevice { get; private set; }
		public int PreferredBackBufferWidth { get; set; }
		public int PreferredBackBufferHeight { get; set; }
		public bool IsFullScreen { get; set; }
		public bool SynchronizeWithVerticalRetrace { get; set; }

		internal void CreateDevice()
		{
			if (GraphicsDevice != null)
				return;
			PresentationParameters parameters = new PresentationParameters { BackBufferFormat = SurfaceFormat.Color, DeviceWindowHandle = game.Window.Handle };
			GraphicsDevice = new GraphicsDevice(parameters);
			ApplyChanges();
		}

		// Sizes the back buffer and the window to the preferred size and mode.
		public void ApplyChanges()
		{
			if (GraphicsDevice == null)
			{
				CreateDevice();
				return;
			}
			PresentationParameters parameters = GraphicsDevice.PresentationParameters;
			parameters.BackBufferWidth = PreferredBackBufferWidth;
			parameters.BackBufferHeight = PreferredBackBufferHeight;
			parameters.IsFullScreen = IsFullScreen;
			// Only the viewport, the parameters and the window size change. XNA's ApplyChanges
			// resets the device and raises the manager's device events, which this stub does not
			// have, so code waiting on DeviceReset never hears of a resize here.
			GraphicsDevice.ResetViewport();
			game.Window.SetSize(PreferredBackBufferWidth, PreferredBackBufferHeight, IsFullScreen);
		}

		public void ToggleFullScreen()
		{
			IsFullScreen = !IsFullScreen;
			ApplyChanges();
		}

		public void Dispose()
		{
			if (GraphicsDevice != null)
				GraphicsDevice.Dispose();
		}
	}
}
