/*
 * Creates a Yolomacho projectile that is itself an enemy. The constructor sets its stats and adds
 * it to the enemies list. element sets extra lift, hitpoints and weapon drop. Element 0 explodes
 * on death, and despawning shrinks the shot until it is gone.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Windows.Forms;

namespace kitty
{
	public partial class Main : Game
	{
		public partial class YolomachoShot : Enemy
		{
			private int element;
			private float maxspeed;
			private float size;
			private float sizetarget;
			private float sizechange;
			private Enemy owner;
			private Vector2 displayspeed;
			private int numbounces;
			private float bouncedelay;
			public bool sound = true;
			public Effect fx;
			public bool super;
			public int shotdelay;

			public YolomachoShot(int element, Vector2 pos, Vector2 speed, float maxspeed, float size, float sizetarget, float sizechange, Enemy owner)
			{
				numbounces = -1;
				this.element = element;
				position = pos;
				displayspeed = speed;
				// Element 1 gets 2 extra upward speed in the moving speed only. displayspeed keeps
				// the value that was passed in.
				if (element == 1)
				{
					speed.Y -= 2f;
				}
				this.speed = speed;
				this.maxspeed = maxspeed;
				this.size = size;
				this.sizetarget = sizetarget;
				this.sizechange = sizechange;
				this.owner = owner;
				score = 0;
				healthchance = 0;
				hitpoints = 30;
				if (element == 1)
				{
					hitpoints -= 10;
				}
				processoffscreen = true;
				ammochance = 0;
				dropchance = 0;
				isEnemy = false;
				noithirandh = true;
				Init();
				// The extra 100 is added after Init, giving 130, or 120 for element 1.
				hitpoints += 100;
				shotdelay = brickheight;
				willdropweapon = true;
				if (element == 0)
				{
					weapondrop = 2;
				}
				else
				{
					weapondrop = 8;
				}
				ammodrop = maxammo / 2;
				noaura = true;
				spawning = false;
				fx = enemyEffect;
				ignorerandomcolor = true;
				enemies.Add(this);
			}

			public override void Death()
			{
				if (element == 0)
				{
					Splode();
				}
				base.Death();
			}

			public override void Spawning()
			{
				spawning = false;
			}

			public override void DeSpawning()
			{
				// Shrinks 0.1 per call and ends despawning once size is at or below 0.01.
				size -= 0.1f;
				if (size <= 0.01f)
				{
					spawning = false;
				}
			}
		}
	}
}
