// Stand-in for XNA 3.1: namespaces that the game names in using lines.
// The game's tests press keys and run the loop through the stand-in's internals.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("kitty.Tests")]

namespace Microsoft.Xna.Framework { internal static class NamespaceMarker { } }
namespace Microsoft.Xna.Framework.Graphics { internal static class NamespaceMarker { } }
namespace Microsoft.Xna.Framework.Graphics.PackedVector { internal static class NamespaceMarker { } }
namespace Microsoft.Xna.Framework.Audio { internal static class NamespaceMarker { } }
namespace Microsoft.Xna.Framework.Input { internal static class NamespaceMarker { } }
namespace Microsoft.Xna.Framework.Input.Touch { internal static class NamespaceMarker { } }
namespace Microsoft.Xna.Framework.Content { internal static class NamespaceMarker { } }
namespace Microsoft.Xna.Framework.Media { internal static class NamespaceMarker { } }
namespace Microsoft.Xna.Framework.GamerServices { internal static class NamespaceMarker { } }
namespace Microsoft.Xna.Framework.Storage { internal static class NamespaceMarker { } }
namespace Microsoft.Xna.Framework.Net { internal static class NamespaceMarker { } }
