/*
 * Sets up and ends a crystal enemy of the FortressVirs fight. The constructor picks its version,
 * makes it invincible outside database view, halves the boss combo drain and adds itself to
 * enemies. Death holds off while the player is down; otherwise it clears Konthet enemies and
 * KrijylLaser shots. DeSpawning then raises shatterpercent until it reaches 1.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
namespace kitty
{
	public partial class Main
	{
		public partial class FortressVirsCrystal : Enemy
		{
			private float laserpercent = -1f;

			public float shatterpercent;

			private float laserangle;

			private bool laseractive;

			private float lasersplitangle;

			private float lasersplitpercent;

			private float timebeforelasersplit = 1f;

			private int laserdirection;

			private int stage;

			private float lasermovemult;

			private Texture2D tex;

			public FortressVirsCrystal(int type, int subtype, Vector2 spawnposition, bool layer, Texture2D tex)
			{
				// Any upgraded version is raised to 4.
				version = GetUpgradeVersion(nextversion);
				if (version > 0)
				{
					version = 4;
				}
				enemytype = type;
				this.tex = tex;
				position = spawnposition;
				if (!inDatabase)
				{
					invincible = true;
				}
				else
				{
					shatterpercent = 1f;
				}
				// Halving the drain raises the threshold: a drain of 0.2 becomes 0.1, giving a
				// threshold of 0.9.
				bosscombothresholddrain /= 2f;
				bosscombothreshold = 1f - bosscombothresholddrain;
				laserdirection = -1;
				laserangle = -1.5707964f;
				donotspawnitems = true;
				timebeforelasersplit = 0.5f;
				stage = -1;
				Init();
				if (layer)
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
				base.Init();
			}

			public override void Spawning()
			{
				spawning = false;
			}

			public override void Death()
			{
				// While the player has 0 hit points and controls no enemy, the death is undone by
				// restoring 1 hit point.
				if (player.hitpoints == 0 && player.enemycontrolling == null)
				{
					hitpoints = 1;
					dead = false;
					spawning = false;
				}
				else
				{
					collisioninfo.Clear();
					for (int i = 0; i < enemies.Count(); i++)
					{
						// Konthet enemies die with the crystal, except one the player controls.
						if (enemies[i] is Konthet && player.enemycontrolling != enemies[i])
						{
							enemies[i].hitpoints = 0;
							enemies[i].Death();
						}
					}
					for (int j = 0; j < enemyshots.Count(); j++)
					{
						if (enemyshots[j] is KrijylLaser)
						{
							enemyshots[j].delete = true;
						}
					}
					if (deathdelay == 0 && !inDatabase)
					{
						isBoss = true;
						base.Death();
						isBoss = false;
					}
					else
					{
						if (!inDatabase)
						{
							BigExplosion(position, 400, 0.3f, 0.5f, Color.Red);
						}
						Sound.Play("glass", 1f, -0.5f);
						Sound.Play("glass", 1f, 0f);
						if (!inDatabase)
						{
							Sound.Play("glass", 1f, -1f);
							Sound.Play("bossexplode", 1f);
							Sound.Play("bossexplode", 1f, 1f);
							Sound.Play("gravity", 1f, 0f);
						}
						Sound.Play("flame", 1f);
						for (int k = 0; k < 50; k++)
						{
							ParticleSp particleSp = new ParticleSp(ParticleSpType.PlasmaWind);
							particleSp.position = position;
							particleSp.position2 = position;
							particleSp.speed = AngleToVector(RandAngle()) * RandUnit() * new Vector2(30f, 60f) / 5f;
							particleSp.speed2 = particleSp.speed / 2f;
							particleSp.deletetime = rand.Next(brickheight, 120);
							if (inDatabase)
							{
								particleSp.deletetime /= 2;
							}
							particleSp.endparticle = false;
							particleSp.customlasercolor = true;
							particleSp.colortarget = new Color(0f, 1f, 1f, 1f);
							new Particle(position, AngleToVector(RandAngle()) * RandUnit() * 7f, 2, 4f, 0f, Color.White, Color.Red, RandUnit() * 10f, rand.Next(120, 240));
						}
						ShakeScreen(120, 10f);
						base.Death();
					}
				}
			}

			public override void DeSpawning()
			{
				levelendexplosiontimer = 0;
				frame++;
				if (!inDatabase)
				{
					// Starting from 0, this takes 90 frames, and it freezes 2 frames each Update
					// for about the first 54. In database view each step is 0.025, so 40 frames.
					shatterpercent += 1f / 90f;
					if (shatterpercent < 0.6f)
					{
						FreezeForFrames(2);
					}
				}
				else
				{
					shatterpercent += 0.025f;
				}
				if (shatterpercent >= 1f)
				{
					spawning = false;
				}
			}
		}
	}
}
