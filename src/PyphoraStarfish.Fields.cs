/*
 * Holds state for a PyphoraStarfish shot: mode timing, knockback, split radius, angle offset, flee
 * and kick flags, and a PyphoraStarfish reference named center.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
	public partial class Main
	{
	public partial class PyphoraStarfish : PyphoraShot
	{
		int direction;
		Texture2D tex;
		float animframe;
		bool hideuntilshot;
		Vector2 homingoffset;
		Mode mode;
		int modetimer;
		float splitradius;
		Vector2 knockback;
		float angle;
		Color c;
		PyphoraStarfish center;
		float angleoffset;
		bool fleeing;
		bool kicked;
		int timecheck;
	}
	}
}
