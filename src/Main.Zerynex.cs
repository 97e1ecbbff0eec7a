/*
 * Defines the Zerynex boss. The constructor loads four textures, picks an even difficulty version,
 * sets hitpoints and two collision circles, and adds the boss to the enemies list. InitBoss runs
 * later to add the health bar, swap background and music for versions above 0, settle the boss
 * onto the ground and build its chains. GetRandomPosition moves the boss to a new grounded spot
 * away from the player and drags every chain point with it. Death and DeSpawning switch the music
 * back, restore the saved background and emit exit particles.
 */
using System.Collections.Generic;
namespace kitty
{
	public partial class Main
	{
		public partial class Zerynex : Enemy
		{
			Microsoft.Xna.Framework.Graphics.Texture2D[] tex;

			int animation;
			float[,] animtable = new float[,] {
			{ 1, 10 },
			{ 11, 8 },
			{ 19, 8 },
			{ 27, 16 },
			{ 43, 18 } };
			float animframe;

			Microsoft.Xna.Framework.Rectangle smashrectL = new Microsoft.Xna.Framework.Rectangle(-219, -90, 131, 270);
			Microsoft.Xna.Framework.Rectangle smashrectR = new Microsoft.Xna.Framework.Rectangle(85, -90, 131, 270);
			bool smashsound;

			int flip = 1;

			int ballside = -1;
			int[,] handpos = new int[,] {
				{ -94, 82 }, //0
				{ -94, 84 }, //1
				{ -98, 86 }, //2
				{ -92, 82 }, //3
				{ -96, 86 }, //4
				{ -96, 84 }, //5
				{ -94, 82 }, //6
				{ -94, 84 }, //7
				{ -90, 80 }, //8
				{ -86, 86 }, //9
				{ -94, 80 }, //10
				{ -162, -32 }, //11
				{ -102, -128 }, //12
				{ -126, 110 }, //13
				{ -118, 116 }, //14
				{ -122, 118 }, //15
				{ -94, 106 }, //16
				{ -94, 94 }, //17
				{ -90, 80 }, //18
				{ -90, 84 }, //19
				{ -92, 80 }, //20
				{ -90, 74 }, //21
				{ -88, 78 }, //22
				{ -86, 84 }, //23
				{ -90, 88 }, //24
				{ -90, 86 }, //25
				{ -96, 80 }, //26
				{ -118, 54 }, //27
				{ 8, -36 }, //28
				{ 176, -28 }, //29
				{ 176, -28 }, //30
				{ 120, -128 }, //31
				{ 116, -128 }, //32
				{ -82, -132 }, //33
				{ -82, -132 }, //34
				{ -166, -38 }, //35
				{ -166, -38 }, //36
				{ -136, -92 }, //37
				{ -146, -74 }, //38
				{ -162, -28 }, //39
				{ -144, 50 }, //40
				{ -108, 80 }, //41
				{ -94, 84 }, //42
				{ -92, 78 }, //43
				{ -88, 90 }, //44
				{ -94, 86 }, //45
				{ -94, 84 }, //46
				{ -90, 80 }, //47
				{ -90, 80 }, //48
				{ -90, 82 }, //49
				{ -94, 78 }, //50
				{ -96, 80 }, //51
				{ -90, 84 }, //52
				{ -94, 84 }, //53
				{ -94, 90 }, //54
				{ -96, 80 }, //55
				{ -96, 74 }, //56
				{ -98, 82 }, //57
				{ -94, 84 }, //58
				{ -94, 82 }, //59
				};

			bool teleporting;
			float teleporttimer;
			public float teleportpercent;
			float attacktimer;
			int attacktype;
			/// <summary>
			/// Starts empty, so loops over chains before InitBoss see no elements.
			/// </summary>
			Tentacle[] chains = new Tentacle[0];
			float balltimer;

			System.Collections.Generic.List<Microsoft.Xna.Framework.Vector2> spawnpositions;

			Microsoft.Xna.Framework.Graphics.SpriteEffects flipeffect;
			bool angry;
			bool angryanimaton;
			float angrypercent;
			int numgertars;
			/// <summary>
			/// Holds a copy of the background taken in InitBoss for versions above 0, which
			/// DeSpawning puts back.
			/// </summary>
			Background oldbg;

			public Zerynex(int type, int subtype, Microsoft.Xna.Framework.Vector2 spawnposition, bool layer)
			{
				enemytype = type;

				position = spawnposition;
				tex = new Microsoft.Xna.Framework.Graphics.Texture2D[4];
				tex[0] = Enemy.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("bosses/zery1");
				tex[1] = Enemy.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("bosses/zery2");
				tex[2] = Enemy.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("bosses/zery3");
				tex[3] = Enemy.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("bosses/zery4");

				// Odd versions round down to the even one below, so 1 becomes 0 and 3 becomes 2.
				// Version 2 mirrors the boss horizontally.
				version = GetUpgradeVersion(Enemy.nextversion);
				if (version % 2 == 1)
				{
					version--;
				}
				
				if (version == 2)
				{
					flip = -1;
					flipeffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
				}

				// Version 0 gets 900 + 200 = 1100 hitpoints, and version 2 also gets 900 + 100 +
				// 100 = 1100. Each further step of 2 adds 100.
				hitpoints = 900 + version * 50;
				if (version == 0)
				{
					hitpoints += 200;
				}
				else
				{
					hitpoints += 100;
				}

				// The main circle gets radius 100, plus a second circle of radius 50 placed 100
				// pixels below.
				collisionradius[0] = 100;
				collisionoffset.Add(new Microsoft.Xna.Framework.Vector2(0, 100));
				collisionradius.Add(50);
				Init();

				animation = 0;
				animframe = 0;

				processoffscreen = true;

				// layer puts the boss at the front of the enemies list instead of the end.
				if (layer)
					enemies.Insert(0, this);
				else
					enemies.Add(this);
			}

			public override void Init()
			{
				base.Init();
			}

			public override void InitBoss()
			{
				CreateHealthBar("Zerynex");

				if (version > 0)
				{
					oldbg = bg.Clone();
					ChangeBackground("bg-cat");
					specialobjectsdecorations.Clear();
				}

				if (Sound.currentsong == 3 && version > 0)
					Sound.MusicPlay(3, 3, 10, true, 10);

				// Outside mission edit mode, the boss moves down until the point 142 pixels below
				// it hits terrain, then up until that point is just clear. This leaves it resting
				// on the surface.
				if ((gamemode == GameMode.Mission && editmode) == false)
				{
					while (!TerrainCheckCamera(position + new Microsoft.Xna.Framework.Vector2(0, 128 + 14)))
						position.Y += 1;
					while (TerrainCheckCamera(position + new Microsoft.Xna.Framework.Vector2(0, 128 + 14)))
						position.Y -= 1;
				}

				// Version 0 uses one strict-length chain. Higher versions use three chains, each
				// with its own sprite column and slightly different numeric parameters per index
				// c.
				if (version == 0)
				{
					chains = new Tentacle[1];
					chains[0] = new Tentacle(GetChainPos(), tex[3], 29, 10, 0.2f, 0.001f, 0.01f, true);
					
					chains[0].strictlength = true;
					chains[0].momentum = 0.1f;
				}
				else
				{
					chains = new Tentacle[3];
					for (int c = 0; c < 3; c++)
					{
						chains[c] = new Tentacle(GetChainPos(), tex[3], new Microsoft.Xna.Framework.Rectangle(281 + 32 * c, 1573, 23, 38), Microsoft.Xna.Framework.Rectangle.Empty, Microsoft.Xna.Framework.Rectangle.Empty, 7, 0.1f - c * 0.01f, 0.001f + c * 0.0002f, 0.01f, true, true, true);
						chains[c].momentum = 0.02f;
					}
				}
				
				base.InitBoss();
			}

			public override void Spawning()
			{
				spawnframe++;
				// Spawning lasts 20 calls of this method.
				if (spawnframe >= 20)
					spawning = false;
			}

			void GetRandomPosition()
			{
				Microsoft.Xna.Framework.Vector2 oldposition = this.position;
				int attempt = 50;
				bool checkradius = true;
				bool loop = false;
				int tried = 0;
				int needed = 7;
				// Rolling continues while the new spot is within 200 pixels (40000 squared) of the
				// start or the ground scan found fewer than 7 solid cells. attempt only counts
				// down on rolls with at least 7, so those are capped at 50.
				while ((DistanceSq(this.position, oldposition) < 40000 || tried < needed) && attempt > 0)
				{
					tried = 0;
					checkradius = true;
					loop = false;
					while (checkradius || loop == false)
					{
						if (checkradius)
						{
							// X is rolled at RandUnit() * 600 from the old X and clamped 70 pixels
							// inside the camera view. Y is rolled 128 pixels inside the play
							// height.
							oldposition.X = Microsoft.Xna.Framework.MathHelper.Clamp(oldposition.X, 300 + camera, playwidth - 300 + camera);
							this.position.X = oldposition.X + RandUnit()*600;
							this.position.X = Microsoft.Xna.Framework.MathHelper.Clamp(this.position.X, 64+6 + camera, playwidth - 64-6 + camera);
							this.position.Y = rand.Next(64+64, (int)playheight-64-64);
						}
						else
						{
							this.position.Y += 1;
						}
						// The scan covers rows -34 to 126 and columns -128 to 128 in 16-pixel
						// steps. loop marks any solid cell, and since tried resets each row it
						// ends up counting solid cells in the bottom row only.
						float scany = -50;
						loop = false;
						while (scany < 64 + 64)
						{
							scany += 16;
							float scanx = -64-64;
							tried = 0;
							while(scanx <= 64+64)
							{
								Microsoft.Xna.Framework.Vector2 offset = new Microsoft.Xna.Framework.Vector2(scanx, scany);
								if (TerrainCheckCamera(this.position + offset))
								{
									loop = true;
									tried++;
								}
								scanx += 16;
							}
						}
						// A roll clear of terrain switches to descending, so later passes move the
						// spot down 1 pixel at a time until the scan touches ground.
						if (loop == false)
						{
							if (checkradius)
							{
								checkradius = false;
								loop = false;
							}
						}
						// Once grounded, a spot whose 440 by 400 box around the boss overlaps the
						// player's hitbox is dropped and rolled again.
						if(checkradius == false)
						if (player.GetDamageHitbox().Intersects(new Microsoft.Xna.Framework.Rectangle(-220 + (int)this.position.X, -100 + (int)this.position.Y, 220 + 220, 100 + 100 + 100 + 100)))
						{
							checkradius = true;
							loop = false;
						}
					}
					if (tried >= needed)
						attempt--;
				}
				int k;
				int p;
				// Every chain point moves by the same displacement, so the chains follow the boss.
				for (k = 0; k < chains.Length; k++)
					for (p = 0; p < chains[k].positions.Length; p++)
						chains[k].positions[p] += this.position - oldposition;
			}

			public override void Death()
			{
				if (Sound.currentsong == 3 && version > 0)
					Sound.MusicPlay(3, 1, 10, true, 10);
				base.Death();
			}

			public override void DeSpawning()
			{
				// At bossdespawntimer 120 the saved background is restored.
				if (bossdespawntimer == 0 && version > 0)
					Sound.Play("sparkle", 1, 0.5f);
				BossDespawning();
				
				if (bossdespawntimer == 120 && oldbg != null)
				{
					bg = oldbg;
				}
				if (!spawning && version > 0)
				{
					// Each such call emits 150 particles with random direction, speed and hue
					// offset of RandUnit() / 10, and a texture cell from one of two rows.
					for (int i = 0; i < 150; i++)
						new Particle(position, AngleToVector(RandAngle()) * RandUnit() * 5f, -1, 0, (float)(rand.NextDouble()) * 2, HSV(RandUnit() / 10, (float)(rand.NextDouble()) * 0.5f + 0.5f, 1, 1), Microsoft.Xna.Framework.Graphics.Color.TransparentWhite, RandUnit() * 3f, rand.Next(180, 290), 5) { rect = new Microsoft.Xna.Framework.Rectangle(468, 384 - 128 * rand.Next(0, 2), 128, 128) }.rect.Inflate(-2, -2);
					Sound.Play("sparkle", 1, -0.5f);
				}
			}
		}
	}
}
