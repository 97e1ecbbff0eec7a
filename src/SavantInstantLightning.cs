using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
    //I usually don't do this, but the Main class is broken up into many files
    public partial class Main : Game
    {
        public partial class SavantInstantLightning : PlayerShot
        {
			/// <summary>
			/// State for an instant branching lightning shot. Its behaviour is defined in other
			/// files of this partial class.
			/// </summary>
			private float targetangle;
			float maxangle;
			int numbranches;
			float targetdistance;
			bool isroot;
			int lightningtype;
			int numbounces;
			Vector2 move1;
			Vector2 move2;
			Vector2 offset;
		}
	}
}
