/*
 * Creates a Pyphora boss. It loads textures, sets 650 hitpoints and chooses a fish variant that
 * decides the body color, portal color and shot texture, then registers itself in enemies. Its
 * overrides keep it alive off-screen and beyond the top and bottom edges and end spawning at
 * spawnframe 20. When it dies, every PyphoraShot in enemyshots is marked for deletion.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace kitty
{
	public partial class Main : Game
	{
		public partial class Pyphora : Enemy
		{
			Texture2D tex;
			float portaloffset = 70;
			List<PyphoraShot> left = new List<PyphoraShot>();
			List<PyphoraShot> right = new List<PyphoraShot>();

			Texture2D shottex;
			Color bodycolor;
			Color portalcolor;
			Action action;
			public int actiontimer;
			float alerttime;
			public float portaly;
			float portalpercent;
			int animframe;
			int damagepercycle;
			FishType fish;

			public Pyphora(int type, int subtype, Vector2 spawnposition, bool layer)
			{
				tex = Content.Load<Texture2D>("bosses/pyphora");
				position = spawnposition;
				enemytype = type;
				hitpoints = 650;
				Init();

				action = Action.Spawn;

				if (inDatabase)
				{
					fish = FishType.Dolphin;
				}
				else
				{
					// The upper bound of Next(0, 5) is exclusive, so one of the first five
					// FishType values is chosen; database display always uses the dolphin.
					fish = (FishType)rand.Next(0, 5);
				}
				if (fish == FishType.Dolphin)
				{
					bodycolor = Color.Red;
					portalcolor = Color.Orange;
					shottex = Content.Load<Texture2D>("bosses/pyphora-dolphin");
				}
				if (fish == FishType.Shark)
				{
					bodycolor = new Color((byte)0, (byte)0, (byte)255);
					portalcolor = new Color((byte)0, (byte)128, (byte)255);
					shottex = Content.Load<Texture2D>("bosses/pyphora-shark");
				}
				if (fish == FishType.Jelly)
				{
					bodycolor = new Color((byte)0, (byte)255, (byte)0);
					portalcolor = new Color((byte)0, (byte)255, (byte)0);
					shottex = Content.Load<Texture2D>("bosses/pyphora-jelly");
				}
				if (fish == FishType.Starfish)
				{
					bodycolor = new Color((byte)0, (byte)255, (byte)255);
					portalcolor = new Color((byte)255, (byte)0, (byte)0);
					shottex = Content.Load<Texture2D>("bosses/pyphora-starfish");
				}
				if (fish == FishType.Eel)
				{
					bodycolor = new Color((byte)255, (byte)0, (byte)255);
					portalcolor = new Color((byte)255, (byte)255, (byte)0);
					shottex = Content.Load<Texture2D>("bosses/pyphora-eel");
				}

				// Green and blue are swapped after the choice, so the jelly's (0, 255, 0) becomes
				// (0, 0, 255); portalcolor is unchanged.
				bodycolor = new Color(bodycolor.R, bodycolor.B, bodycolor.G);

				// Inserting at index 0 puts the boss first in enemies; otherwise it is appended.
				if (layer)
				{
					enemies.Insert(0, this);
				}
				else
				{
					enemies.Add(this);
				}
			}


			/// <summary>
			/// Samples the outline of a 128 px square around the origin every 2 px: 65 positions
			/// per side, 260 points in all with the corners repeated.
			/// </summary>
			public override List<Vector2> GetPositionList()
			{
				List<Vector2> ans = new List<Vector2>();
				Rectangle hitbox = new Rectangle(-64, -64, 128, 128);
				for (int x = hitbox.Left; x <= hitbox.Right; x += 2)
				{
					ans.Add(new Vector2(x, hitbox.Top));
					ans.Add(new Vector2(x, hitbox.Bottom));
				}
				for (int y = hitbox.Top; y <= hitbox.Bottom; y += 2)
				{
					ans.Add(new Vector2(hitbox.Left, y));
					ans.Add(new Vector2(hitbox.Right, y));
				}
				return ans;
			}

			public override void Init()
			{
				processoffscreen = true;
				diesfrombottom = false;
				diesfromtop = false;
				base.Init();
			}

			public override void InitBoss()
			{
				// Skips the health bar when HixantExists is true.
				if (!HixantExists())
				{
					CreateHealthBar("Pyphora");
				}
				base.InitBoss();
			}



			public override string GetTitle()
			{
				return "The Abyssal Gatekeeper";
			}

			public override void Spawning()
			{
				spawnframe++;
				if (spawnframe >= 20)
				{
					spawning = false;
				}
			}
			public override void Death()
			{
				alerttime = 0.8f;
				base.Death();
				foreach (EnemyShot i in enemyshots)
				{
					if (i is PyphoraShot)
					{
						i.delete = true;
					}
				}
			}

			public override void DeSpawning()
			{
				BossDespawning();
			}
		}


	}
}
