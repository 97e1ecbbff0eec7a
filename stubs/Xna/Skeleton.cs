// Stand-in for XNA 3.1: type skeletons (filled in by the files beside this one).
namespace Microsoft.Xna.Framework
{
    public partial class Game { }
    public partial struct Vector2 { }
    public partial struct Vector3 { }
    public partial struct Vector4 { }
    public partial struct Matrix { }
    public partial struct Rectangle { }
    public partial struct Point { }
    public partial class GameTime { }
    public partial class GraphicsDeviceManager { }
    public static partial class MathHelper { }
}
namespace Microsoft.Xna.Framework.Graphics
{
    public partial struct Color { }
    public partial class Texture2D { }
    public partial class SpriteBatch { }
    public partial class Effect { }
    public partial class RenderTarget2D { }
    public partial class GraphicsDevice { }
    public partial class DepthStencilBuffer { }
    public partial struct Viewport { }
    public partial struct VertexPositionColorTexture { }
    public enum SpriteEffects { None = 0, FlipHorizontally = 1, FlipVertically = 2 }
    public enum SpriteBlendMode { None, AlphaBlend, Additive }
    public enum PrimitiveType { PointList = 1, LineList = 2, LineStrip = 3, TriangleList = 4, TriangleStrip = 5, TriangleFan = 6 }
}
namespace Microsoft.Xna.Framework.Audio
{
    public partial class SoundEffect { }
    public partial class SoundEffectInstance { }
    public partial class AudioEngine { }
}
namespace Microsoft.Xna.Framework.Content
{
    public partial class ContentManager { }
}
namespace Microsoft.Xna.Framework.Input
{
    public partial struct KeyboardState { }
    public partial struct MouseState { }
    public partial struct GamePadState { }
    public static partial class Mouse { }
    public enum Buttons { }
    public enum Keys { }
}
