/*
 * Defines a boss enemy made of one head and segment objects, each segment constructed with a
 * reference to its head. The head alone gets the boss health bar and boss despawn handling. A
 * segment's first death drops its color's weapon, ammo and a health pickup, plays effects and
 * pushes the head's speedaddpercent to 1. The segment is then kept in play as a destroyed body
 * rather than deleted. GetAimRating turns the current random shot's distance code into a number.
 */
namespace kitty
{
	#region Using Statements
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Audio;
	using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.GamerServices;
	using Microsoft.Xna.Framework.Input;
	using Microsoft.Xna.Framework.Media;
	#endregion

	public partial class Main : Microsoft.Xna.Framework.Game
	{
		public partial class Eadrarm : Enemy
		{




			/// <summary>
			/// Gives 0 for any code other than "R", "C" or "E".
			/// </summary>
			float GetAimRating()
			{
				string rst = this.GetRandShotInfo(this.GetRandShotId(this.currentcolor, 0), Enemy.RandShotInfoType.shotdistance);
				float ret = 0;
				if (rst == "R")
				{
					// Angle error between the nearest player and whichever side (facing angle ±
					// π/2) is closer, so a player straight off either side scores 0.
					ret = Math.Min(Math.Abs(MathHelper.WrapAngle(this.angle + MathHelper.Pi / 2 - Main.AngleTo(this.position, Main.GetNearestPlayer(this.position)))),
						Math.Abs(MathHelper.WrapAngle(this.angle - MathHelper.Pi / 2 - Main.AngleTo(this.position, Main.GetNearestPlayer(this.position)))));
					// Clamped to at most 1 radian, then scaled by distance/100; for example, an
					// error of 0.5 at distance 300 gives 1.5.
					ret = MathHelper.Clamp(ret, 0, 1); ret *= Main.Distance(this.position, Main.GetNearestPlayer(this.position)) / 100;
				}
				if (rst == "C")
					ret = Main.Distance(this.position, Main.GetNearestPlayer(this.position));
				if (rst == "E")
				{
					// Random value in [0, 1), raised by 0.5 when TerrainCheckCamera passes for
					// this position.
					ret = (float)Main.rand.NextDouble();
					if (Main.TerrainCheckCamera(this.position))
						ret += 0.5f;
				}
				return ret;
			}

			bool ColorsTooClose(Color c1, Color c2)
			{
				// True only when all three channels differ by under 100; for example, (200,50,50)
				// against (120,10,140) differs by 80, 40 and 90, so it returns true.
				return Math.Abs((int)c1.R - (int)c2.R) < 100 &&
					Math.Abs((int)c1.G - (int)c2.G) < 100 &&
					Math.Abs((int)c1.B - (int)c2.B) < 100;
			}


			public Eadrarm(Eadrarm head)
			{
				this.isHead = false;
				this.head = head;
				// Segments go to the front of the enemies list.
				Main.enemies.Insert(0, this);
			}

			public override void Init()
			{
				this.isBoss = true;
				this.processoffscreen = true;
				this.freezeimmune = true;

				this.diesfrombottom = false;
				this.diesfromtop = false;

				this.collisionradius[0] = 40;

				// Doubled before base.Init runs.
				this.threat *= 2;

				base.Init();
			}

			public override void InitBoss()
			{
				// Only the head creates the bar, and only when HixantExists is false.
				if (!this.HixantExists() && this.isHead)
					this.CreateHealthBar("Eadrarm");
				base.InitBoss();
			}

			public override string GetTitle()
			{
				return "Serpent from Beyond the Stars";
			}

			public override void Spawning()
			{
				this.spawning = false;
				this.spawnframe = 20;
			}

			public override void Death()
			{
				// Drop rewards run only on a segment's first death, before it is marked destroyed.
				if (!this.isHead && !this.exploded)
				{
					this.isBoss = false;
					this.willdropweapon = true;
					this.weapondrop = this.weapons[this.currentcolor];
					// Integer division: for example, maxammo 300 with 6 segments gives 100.
					this.ammodrop = Main.maxammo * 2 / this.head.segments.Count();
					if (!Main.inDatabase)
					{
						Items.HealthPickup l = new Items.HealthPickup(this.position, 15);
						l.timer += 60 * 30;
					}
				}
				// The head gets these effects only in the database.
				if (!this.isHead || Main.inDatabase)
				{
					if (!this.nodeatheffect)
						if (this.isHead || !Main.inDatabase)
						{
							Sound.Play("explode2", 1, 1, true, this.position);
							Sound.Play("explode2", 1, 0, true, this.position);
							if (!this.exploded)
							{
								Sound.Play("explode2", 1f, -1f, true, this.position);
								Sound.Play("enemyexplode", 1f, -1f, true, this.position);
							}
						}
					for (int i = 0; i < 20; i++)
					{
						ParticleSp l = new ParticleSp(ParticleSpType.Fire);
						Vector2 offset = Main.AngleToVector(Main.RandAngle()) * (float)Main.rand.NextDouble() * 70;
						// Keeps Y at or below zero, so sparks start on or above the body in screen
						// coordinates.
						offset.Y = -Math.Abs(offset.Y);
						l.position = this.position + offset;
						l.speed = Main.AngleToVector(Main.RandAngle()) * (float)Main.rand.NextDouble() * new Vector2(3, 3);
						l.scale = Vector2.One * ((float)Main.rand.NextDouble() * 3 + 3);
						l.angle = Main.RandAngle();
						l.deletetime = Main.rand.Next(10, 30);
						l.scaleadd = l.scale / (-Main.rand.Next(40, 80));
					}
					new Main.Particle(this.position, Vector2.Zero, 1, 5, 10, GetDistortionColor(-MathHelper.PiOver2, 1f), Color.Black, 2, 40, 7);
					new Main.Particle(this.position, Vector2.Zero, 3, 0, 30, GetDistortionColor(-MathHelper.PiOver2, 1f), Color.Black, 2, 20, 7).isHitEffect = true;
					new Main.Particle(this.position, Vector2.Zero, 3, 0, 30, GetDistortionColor(-MathHelper.PiOver2, 1f), Color.Black, 2, 20, 7).isHitEffect = true;
					if (!this.exploded && !this.isHead)
					{
						Main.FreezeForFrames(10);
						Main.BigExplosion(this.position, 30, 1, 0.7f, Color.White);
						this.head.speedaddpercent = 1;
					}
				}
				base.Death();
				// Reset after base.Death so later deaths of the body drop nothing.
				this.willdropweapon = false;
				this.donotspawnitems = true;
				if (!this.isHead && !this.exploded)
				{
					// The segment is revived as a destroyed body with 1000 hitpoints that homing
					// ignores.
					this.destroyed = true;
					this.hitpoints = 1000;
					this.dead = false;
					this.spawning = false;
					this.delete = false;
					this.ignoreHoming = true;
				}
			}

			public override void DeSpawning()
			{
				if (this.isHead)
					this.BossDespawning();
				else
					this.spawning = false;
			}
		}
	}
}
