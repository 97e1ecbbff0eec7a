/*
 * Sets up the Burst Krijyl boss. The constructor picks its version, loads that version's textures,
 * fills starting attack values, runs Init and adds itself to the enemies list. Init and InitBoss
 * set hitpoints, collision radius, score and health-bar title. Spawning, Death and DeSpawning run
 * the spawn-in count, death cleanup and despawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using System.Collections.Generic;
namespace kitty
{
	public partial class Main : Game
	{
		



		public partial class BurstKrijyl : Enemy
		{
			
			Texture2D tex;
			Texture2D meteor;
			Texture2D hypercube;
			float spinanimation = 0;
			int movetype = 0;
			bool attacking = true;
			int attacknum = 2;
			float attackangle;
			int timer = 0;
			float spinspeed = 1f / 3;
			float spinspeedtarget = 1f / 3;
			Color flashcolor = new Color(1f, 1f, 1f);
			float flashtimer = 0f;
			bool flash = false;
			int verticalmovedir = -1;
			float movespeed = 0;
			Vector2 movetarget;
			float angle = 0;
			float sizemult = 1f;
			bool willFireGiantLaser = false;
			bool isFiringGiantLaser = false;
			int laserrisingtime = 0;
			int laserchargetime = 0;
			int laseraimtime = 0;
			int laserfiretime = 0;
			bool hitplayerwithlaser = false;
			int laserreflectedtime = 0;
			int numlasersfired = 0;
			float cutscenecameraoffset = 0f;

			bool showreticle = false;
			bool showbigreticle = false;
			SoundEffectInstance sound = null;
			SoundEffectInstance lasersound = null;
			List<Main.Particle> stars;
			int chargeupeffecttime = 0;
			Vector2 chargeupeffectpos;

			int teleportsremaining = 0;
			float teleportanimation = 0;
			int teleporttimer = 0;
			int spawntimer = 0;
			int spawntype = 0;
			List<DimensionalPortal> portals;
			int laserstep = 0;
			bool bunnydrop = false;

			int cyclesbeforehypercube = 0;
			bool shothypercube = false;

			bool playedCutscene = false;

		

		
			public List<Particle> positiveparticles;
			public List<ParticleSp> positivelightning;
			public List<ParticleSp> negativelightning;
			Font font;
			
			public BurstKrijyl(int type, int subtype, Vector2 spawnposition, bool layer)
			{
				// Any upgraded version becomes 4 here. That value raises the collision radius in
				// Init.
				version = GetUpgradeVersion(nextversion);
				if (version > 0)
				{
					version = 4;
				}
				
				if (version == 0)
				{
					// Version 0 loads only the base sheet. Upgraded versions also load the meteor
					// and hypercube textures and start with four attacks and a 1.2 size
					// multiplier.
					tex = Enemy.Content.Load<Texture2D>("bosses/burstkrijyl");
				}
				else
				{
					tex = Enemy.Content.Load<Texture2D>("bosses/burstkrijyl2");
					meteor = Enemy.Content.Load<Texture2D>("bosses/krijylmeteor");
					attacknum = 4;
					attacking = true;
					movetype = -1;
					cyclesbeforehypercube = 1;
					hypercube = Enemy.Content.Load<Texture2D>("bosses/hypercube");
					sizemult = 1.2f;
				}
				enemytype = type;
				position = FindSpawnPoint(spawnposition, true);
				attackangle = RandAngle();
				positiveparticles = new List<Main.Particle>();
				positivelightning = new List<Main.ParticleSp>();
				negativelightning = new List<Main.ParticleSp>();
				spinanimation = 0;
				// Init reads version and sizemult, so it must run after both are set above.
				Init();
				processoffscreen = true;
				diesfrombottom = false;
				diesfromtop = false;
				// layer true puts him at the front of enemies; otherwise he is added at the end.
				if (layer == true)
				{
					enemies.Insert(0, this);
				}
				else
				{
					enemies.Add(this);
				}
				
			}
			public override void Init()
			{
				// Version 0 gets 1400 hitpoints and upgraded versions 1200.
				hitpoints = 1200;
				if (version == 0)
				{
					hitpoints = 1400;
				}
				// The radius grows with version and size: 120 for version 0, and (120 + 20) * 1.2
				// = 168 for version 4.
				collisionradius[0] = (int)((120 + (version * 5)) * sizemult);
				score = 1000;

				base.Init();
			}

			public override void InitBoss()
			{
				if (version == 0)
				{
					CreateHealthBar("Burst Krijyl", false, 0);
				}
				else
				{
					CreateHealthBar("Hypercube Krijyl", false, 0);
				}
				base.InitBoss();
			}
			public override void Spawning()
			{
				spawnframe++;
				// Spawning ends once spawnframe reaches 20.
				if (spawnframe >= 20)
				{
					spawning = false;
				}
			}
			public override void Death()
			{
				if(sound != null)
				{
					sound.Stop();
				}
				// The sound is stopped on death, but the achievement is only recorded when
				// Cheats.AllowSave permits saving.
				if (Cheats.AllowSave())
				{
					achievements.Add("krijyl", 1);
				}																
				base.Death();
			}
			public override void DeSpawning()
			{
				BossDespawning();
				if (!spawning)
				{
					// Gravity is set to 0 only once the spawning flag is false.
					Main.gravity = 0;
				}
				
			}

		}
	}
}
