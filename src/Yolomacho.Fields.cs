/*
 * Declares per-instance state for the Yolomacho enemy: textures and an effect, animation progress,
 * timers for platform, hit, action and run phases, fan damage and aim flags, and death-pose
 * sequencing. It holds fields only, no behavior.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace kitty
{
	public partial class Main
	{
		public partial class Yolomacho : Enemy
		{
			Texture2D[] tex;
			int animation;
			float animframe;
			int platformtime;
			int fandamage;
			Effect fx;
			bool temporaryturn;
			bool aimfanupwards;
			int hittimer;
			Action action;
			int actiontimer;
			int runtimer;
			int deathpose;
			int deathposedelay;
			bool donewithstupiddeathanimation;
		}
	}
}
