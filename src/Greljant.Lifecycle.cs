/*
 * Sets up a Greljant enemy. The constructor places it at a spawn point and drops it to the ground.
 * It then picks an upgrade version and derives health, defense, immunities, drops and jump height
 * from that version, and adds the enemy to the enemy list. Death and DeSpawning stop the looping
 * servo sound, and a despawn during the spawn phase plays a version-dependent burst of effects.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace kitty
{
	public partial class Main : Microsoft.Xna.Framework.Game
	{
		public partial class Greljant : Enemy
		{
			private float jumpheight = 64 * 2;
			private bool onground;

			private Rectangle hitbox = new Rectangle(-40, -40, 80, 80);
			private int legxfront = -24;
			private int legxback = 10;

			private float gravity = 0.1f;

			private int maxleglength = 48;
			private int minleglength = 25;
			private int scrunchedlength = 15;

			private float leglengthfront = 1f;
			private float leglengthback = 1f;

			private float winduppercent;
			private int currentcollision;
			private bool frontleghit;
			private bool backleghit;
			private float shockpercent;
			private int shocktimer;
			private float lastyspeed;
			private float legadd;
			private int legaddtimer;
			private int offgroundtime;

			private FrogAI ai = FrogAI.Fall;
			private int attacknum = 1;

			private float shakepercent;
			public float meltpercent;

			float[,] animdata = new float[4, 4] {
												{0f,  0f, 1f/3f, 0f},
												{1f, 12f, 1f/2f, 2f},
												{13f, 1f, 1f/3f, 2f},
												{12f, -12f, 1f/2f, 0f},
												};

			private int aitimer;
			private int jumpsbeforeteleport = 2;

			private int animation;
			private float animframe;

			private float[] groundheights;
			private int lastcalculatedground;
			private int groundheightresolution = 4;
			private int groundheightleft = -1 * (64 + 6);
			private int groundheightright = 64 + 6;
			private int framesuntilground = 1;

			private int facehittime;

			private bool melt;
			
			private Microsoft.Xna.Framework.Audio.SoundEffectInstance servo;
			private float servopitch;

			private bool failedjump;
			private float materializedelay;

			public Greljant(int type, int subtype, Vector2 spawnposition, bool layer)
			{
				enemytype = type;
				position = FindSpawnPoint(spawnposition, true);

				if (!couldnotspawn)
				{
					// The ground search is skipped only while a mission is being edited.
					if(gamemode != GameMode.Mission || !Main.editmode)
					{
						InitializeFrogPos();
					}
					version = GetUpgradeVersion(Enemy.nextversion);
					direction = 1;
					if (Main.player.position.X < spawnposition.X)
					{
						direction = -1;
					}

					// Example: version 0 gets 40, version 2 gets 70, and version 3 gets 85 less
					// 15, also 70.
					hitpoints = 40 + version * 15;
					if(version == 3)
					{
						hitpoints -= 15;
					}

					if(gamemode != GameMode.Mission)
					{
						if(version == 3)
						{
							defensepercent = 1.3f;
						}
					}
					
					acidimmune = true;

					if(version >= 2)
					{
						lavaimmune = true;
						lavapillarimmune = true;
					}

					dropchance = 30;
					weapondrop = 2;
					weapondropsub = 2;
					weapondroplist = new int[1] { 2 };
					weapondropsublist = new int[1] { 2 };
					aurasize = 2f;

					if(gamemode != GameMode.Mission)
					{
						// Random.Next excludes the upper bound, so outside missions the jump
						// height is 196 to 255.
						jumpheight = Main.rand.Next(196, 64 * 4);
					}

					if(Main.inDatabase)
					{
						// Integer math gives 80; this runs after InitializeFrogPos, so it also
						// replaces the mission value measured there.
						jumpheight = 64 / 4 * 5;
					}


					Init();
					// Only enemies inside the vertical play area are added, or any enemy when the
					// level wraps vertically; layer puts it at the front of the list instead of
					// the end.
					if ((position.Y > 0 && position.Y < playheight) || Main.loopvertically)
					{
						if (layer)
						{
							enemies.Insert(0, this);
						}
						else
						{
							enemies.Add(this);
						}
					}
				}
			}

			private int movespeed = 1;

			public override System.Collections.Generic.List<Vector2> GetPositionList()
			{
				List<Vector2> poslist = new List<Vector2>();
				// Points lie every 2 units along the hitbox top and along y = 27 + maxleglength
				// (75), and down both sides between them, so the outline covers the body plus
				// fully extended legs; x from -40 to 40 gives 41 points per horizontal edge.
				for (int j = hitbox.Left; j <= hitbox.Right; j += 2)
				{
					poslist.Add(new Vector2(j, hitbox.Top));
					poslist.Add(new Vector2(j, 27 + maxleglength));
				}
				for (int j = hitbox.Top; j <= 27 + maxleglength; j += 2)
				{
					poslist.Add(new Vector2(hitbox.Left, j));
					poslist.Add(new Vector2(hitbox.Right, j));
				}
				return poslist;
			}

			public override void Init()
			{
				base.Init();
			}

			public override void Spawning()
			{
				// One Update runs with the spawn phase already off, and the aura is hidden only
				// after it.
				spawnframe = 20;
				spawning = false;
				Update();
				aurasize = 0;
			}

			private void InitializeFrogPos()	//Initially moves the Frog in its respective direction until it has reached the ground.
			{
				// Runs only while groundheights is null.
				if (groundheights == null)
				{
					float origpos = position.Y;
					framesuntilground = 0;
					meltpercent = 1;
					// Steps at most 300 frames; if ground is never reached, framesuntilground is
					// reset to 0 rather than left at 300.
					while (!onground && framesuntilground < 300)
					{
						MoveFrog();
						framesuntilground += 1;
					}
					if (!onground)
					{
						framesuntilground = 0;
					}

					CalculateAllGroundHeights();
					if (gamemode == GameMode.Mission)
					{
						// In missions the jump height becomes the distance fallen during the
						// search, never below 64: a 40 unit fall gives 64, a 150 unit fall gives
						// 150.
						jumpheight = position.Y - origpos;
						if(jumpheight < (64 * 1))
						{
							jumpheight = 64 * 1;
						}
					}
				}
				
			}

			public override void Death()
			{
				// The servo instance is stopped here and in DeSpawning so it does not keep playing
				// after the enemy is gone.
				if(servo != null)
				{
					servo.Stop();
				}
				base.Death();
			}

			public override void DeSpawning()
			{

				if(servo != null)
				{
					servo.Stop();
				}
				// Runs only during the spawn phase and clears spawning at the end, so it plays
				// once. Version 1 uses an acid bubble with explosion type 5, version 2 fire with
				// 0, version 3 a normal bubble with a rainbow type 0, and version 0 a normal
				// bubble with type 2.
				if(spawning)
				{
					AcidBubble.BubbleType bubbtype = AcidBubble.BubbleType.Normal;
					if(version == 1)
					{
						bubbtype = AcidBubble.BubbleType.Acid;
					}
					if(version == 2)
					{
						bubbtype = AcidBubble.BubbleType.Fire;
					}
					new AcidBubble(position + collisionoffset[0], Vector2.Zero, true, bubbtype, this) { explode = true, sizemult = 1.8f, noexplodeeffects = true }.Update();
					int explosiontype = 2;
					if(version == 1)
					{
						explosiontype = 5;
					}
					if (version >= 2)
					{
						explosiontype = 0;
					}
					new SphereExplosion(position + collisionoffset[0], 120f, 30, explosiontype, 0, 0, this) { rainbow = version == 3 };
					FreezeForFrames(5);
					ShakeScreen(10, 5f);
					Sound.Play("explode2", 1f, -1f, true, position);
					Sound.Play("explode2", 1f, -.5f, true, position);
					Sound.Play("explode", 1f, -1, true, position);
					spawning = false;
				}
			}
		}
	}
}
