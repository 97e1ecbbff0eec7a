/*
 * Sets up and runs the lifecycle of a two-phase boss enemy. The constructor loads two textures,
 * removes health and ammo drops, fills four endless-mode shot slots, sets collision and hitbox
 * geometry, and starts a looping helicopter sound. It then adds itself to the enemy list only when
 * the spawn position is valid. Death breaks certain special tiles and skips the kill count while
 * the boss is still in its first phase. DeSpawning then revives the boss once into helicopter mode
 * with more hit points; the looping sound is stopped only after that phase or in the database.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace kitty {
	public partial class Main : Game {
		public partial class Desibon : Enemy {

			public bool defluffed;
			float chasespeed = 1;
			bool turning;
			int animation;
			int animtimer;
			int animdirection;
			int bleattime = -1;
			int movedowntime;
			bool collidedthisframe;
			bool iswheelcollision;
			bool isstandardcollision;
			bool fluffexploded;
			public int platformcollisiontime;
			public int collisiontime;
			int fluffregrowtime;
			float helicopterpitch = -1;
			SoundEffectInstance helicopter;
			float jumpdelay = 1;
			float shootdelay = 1;
			int numcollisions;
			public float transformpercent;
			int fluffhp;
			int damagethiscycle;
			Texture2D[] tex;
			int jumpframe;
			Vector2 stretch;
			int platformdisabletime;
			int stretchlandingtime;
			int numgertars;
			bool helicoptermode;
			int helicoptertimer;
			float falloverpercent;
			int attacknum;
			float stoppercent;

			public Desibon(int type, int subtype, Vector2 spawnposition, bool layer) {
				version = GetUpgradeVersion(Enemy.nextversion);

				enemytype = type;
				position = FindSpawnPoint(spawnposition, true);
				hitpoints = 600;
				// rand.Next(0, 2) yields 0 or 1, so the direction is -1 or 1.
				direction = rand.Next(0, 2) * 2 - 1;

				animdirection = direction;
				ignorerandomcolor = true;

				tex = new Texture2D[2];
				tex[0] = Content.Load<Texture2D>("bosses\\desibon1");
				tex[1] = Content.Load<Texture2D>("bosses\\desibon2");

				shootdelay = 0;


				Init();
				// In endless mode the terrain generator is told to emit blank terrain for
				// playwidth + 20 units.
				if (gamemode == GameMode.Endless) {
					terraingen.generateblanktime = playwidth + 20;
					terraingen.generateblank = true;
					generateterrain = true;
				}

				healthchance = 0;
				ammochance = 0;

				stretch = Vector2.One;
				// Slots 0 and 1 each draw from the same five-weapon list; slots 2 and 3 below each
				// get one fixed option.
				for (int i = 0; i < 2; i++) {
					SetUpEndlessBossShot(new List<string>(new string[] { "Nefarious Vegetable", "Bouncy Ball-o-Fun", "Power Whip", "Napalm Wool", "Sparkshooter" }), i, false);
				}
				SetUpEndlessBossShot(new List<string>(new string[] { "Diffusion Sphere" }), 2, false);
				SetUpEndlessBossShot(new List<string>(new string[] { "Dispersal Halo" }), 3, false);

				collisionradius[0] = 40;

				platformCollisionPoint = new Vector2[]{
						new Vector2(0, collrect1.Bottom)
					};

				interactWithPerbegs = true;
				perbegHitbox = new Rectangle(-45, -30, 90, 80);

				aurasize *= 3;

				noforbiddenattacks = true;
				// && binds tighter than ||, so loopvertically alone is enough. Otherwise the
				// position must lie strictly inside the play height and the spawn must have
				// succeeded. If neither holds, the enemy is never added to the list.
				if (position.Y > 0 && position.Y < playheight && !couldnotspawn || loopvertically) {
					// No sound starts in edit mode, so helicopter can stay null; DeSpawning checks
					// for that.
					if (!editmode) helicopter = Sound.Play("helicopter", 0, 0, false, Vector2.Zero, true);
					if (layer) {
						// With layer set, the boss goes to index 0 of the enemy list instead of
						// the end.
						enemies.Insert(0, this);
					} else {
						enemies.Add(this);
					}
				}
			}

			public override void InitBoss() {
				if (!HixantExists()) {
					CreateHealthBar("Desibon");
				}
				base.InitBoss();
			}

			public override void Init() {
				base.Init();
			}
			public override void Spawning() {
				spawnframe++;
				// Spawning lasts 20 frames, after which the spawning flag clears.
				if (spawnframe >= 20) {
					spawning = false;
				}
			}

			/// <summary>
			/// Samples the outlines of both collision rectangles every 2 units. A rectangle
			/// spanning x 0..10 gives x = 0, 2, …, 10, which is 12 points for its top and bottom
			/// edges. Corners appear more than once.
			/// </summary>
			public override List<Vector2> GetPositionList() {
				List<Vector2> increment = new List<Vector2>();
				int amount = 2;
				for (int i = collrect1.Left; i <= collrect1.Right; i += amount) {
					increment.Add(new Vector2(i, collrect1.Top));
					increment.Add(new Vector2(i, collrect1.Bottom));
				}
				for (int i = collrect1.Top; i <= collrect1.Bottom; i += amount) {
					increment.Add(new Vector2(collrect1.Left, i));
					increment.Add(new Vector2(collrect1.Right, i));
				}
				for (int i = collrect2.Left; i <= collrect2.Right; i += amount) {
					increment.Add(new Vector2(i, collrect2.Top));
					increment.Add(new Vector2(i, collrect2.Bottom));
				}
				for (int i = collrect2.Top; i <= collrect2.Bottom; i += amount) {
					increment.Add(new Vector2(collrect2.Left, i));
					increment.Add(new Vector2(collrect2.Right, i));
				}
				return increment;
			}

			public override void Death() {
				if (inDatabase) {
					version = 0;
				}
				// Only a first-phase death breaks type-4 special tiles with a nonzero
				// platformtype.
				if (!helicoptermode) {
					foreach (SpecialTile s in specialobjects) {
						if (s.type == 4 && s.platformtype != 0) {
							s.broken = true;
						}
					}
				}
				if (!helicoptermode) {
					nokillincrement = true;
				} else {
					nokillincrement = false;
				}
				base.Death();
			}


			public override void DeSpawning() {
				if (helicopter != null) {
					// The loop keeps playing through the phase change and stops only once
					// helicopter mode is on or in the database.
					if (helicoptermode || inDatabase) {
						helicopter.Stop();
					}
				}
				BossDespawning();
				// The first despawn after spawning revives the boss in helicopter mode. It clears
				// the dead, delete and donotdraw flags and raises the maximum hit points by 30%,
				// truncated: a maximum of 600 becomes 780.
				if (!spawning && !helicoptermode && !inDatabase) {
					helicoptermode = true;
					helicoptertimer = 0;
					dead = false;
					delete = false;
					donotdraw = false;
					hitpointmax = (int)(hitpointmax * 1.3f);
					hitpoints = hitpointmax;
					bosscombothresholddrain = 0.05f;
					bosscombothreshold = 0.95f;
				}
			}
		}
	}
}
