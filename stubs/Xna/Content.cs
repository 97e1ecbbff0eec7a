// Stand-in for the XNA 3.1 content pipeline (Microsoft.Xna.Framework.Content): ContentManager and
// ContentLoadException. The game's compiled art, effects and sounds (.xnb) are not part of the
// project, so Load<T> gives a blank placeholder of the asked type for every name: the project's
// RootDirectory/<name>.png where it ships one (for art whose size the code needs), else a 64x64
// transparent Texture2D; an Effect that takes any parameter, a silent one-second SoundEffect.
// Like XNA it keeps one asset per name until Unload.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
	public class ContentLoadException : Exception
	{
		public ContentLoadException() { }
		public ContentLoadException(string message) : base(message) { }
		public ContentLoadException(string message, Exception innerException) : base(message, innerException) { }
	}

	public class ContentManager : IDisposable
	{
		internal const int PlaceholderSize = 64;
		private readonly Dictionary<string, object> loadedAssets = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		public ContentManager(IServiceProvider serviceProvider) : this(serviceProvider, string.Empty) { }
		public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
		{
			if (serviceProvider == null)
				throw new ArgumentNullException("serviceProvider");
			ServiceProvider = serviceProvider;
			RootDirectory = rootDirectory;
		}

		public IServiceProvider ServiceProvider { get; private set; }
		public string RootDirectory { get; set; }

		public virtual T Load<T>(string assetName)
		{
			if (string.IsNullOrEmpty(assetName))
				throw new ArgumentNullException("assetName");
			string key = assetName.Replace('/', '\\');
			lock (loadedAssets)
			{
				object asset;
				if (!loadedAssets.TryGetValue(key, out asset))
				{
					asset = CreatePlaceholder(typeof(T), assetName);
					loadedAssets.Add(key, asset);
				}
				if (!(asset is T))
					throw new ContentLoadException("Error loading \"" + assetName + "\". File contains " + asset.GetType() + " but trying to load as " + typeof(T) + ".");
				return (T)asset;
			}
		}

		private object CreatePlaceholder(Type type, string assetName)
		{
			GraphicsDevice device = GetDevice();
			string png = System.IO.Path.Combine(RootDirectory, assetName.Replace('\\', '/') + ".png");
			if ((type == typeof(Texture2D) || type == typeof(Texture)) && System.IO.File.Exists(png))
				return Texture2D.FromFile(device, png);
			if (type == typeof(Texture2D) || type == typeof(Texture))
				return new Texture2D(device, PlaceholderSize, PlaceholderSize) { Name = assetName };
			if (type == typeof(Effect))
				return new Effect(device);
			if (type == typeof(SoundEffect))
				return new SoundEffect(assetName, TimeSpan.FromSeconds(1));
			throw new ContentLoadException("Error loading \"" + assetName + "\". The stand-in has no placeholder for " + type + ".");
		}

		private GraphicsDevice GetDevice()
		{
			IGraphicsDeviceService service = ServiceProvider.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
			return service == null ? null : service.GraphicsDevice;
		}

		public virtual void Unload()
		{
			lock (loadedAssets)
			{
				foreach (object asset in loadedAssets.Values)
				{
					IDisposable disposable = asset as IDisposable;
					if (disposable != null)
						disposable.Dispose();
				}
				loadedAssets.Clear();
			}
		}

		public void Dispose() { Unload(); }
	}
}
