using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
	public partial class Main : Game
	{
		private partial class InensiShot : Main.EnemyShot
		{
			/// <summary>
			/// A bomb. Dropped or lobbed, it falls until it touches terrain, water or the player,
			/// then blows up. One made with explode set blows up at once. After each blast, a
			/// chain moves chainoffset further on and blows up again 6 frames later, until
			/// chainexplosions are used up.
			/// </summary>
			public override void Update()
			{
				this.frame++;
				if (!this.explode)
				{
					base.Update();
					if (this.position.Y > (float)Main.playheight + 50f && !Main.loopvertically)
					{
						this.delete = true;
						return;
					}
					int contact = (int)(10f * this.sizemult);
					bool hit = Main.TerrainCheckCamera(this.position) || this.underwater;
					if (this.isPlayerControlled)
					{
						hit |= Main.CollisionRadiusEnemy(this.position, contact, 0, this.shotid, this.shottypes) != Main.DamageRet.Miss;
					}
					else
					{
						hit |= Main.DistanceSq(this.position, Main.GetNearestPlayer(this.position)) < contact * contact;
					}
					if (!hit)
					{
						return;
					}
					this.explode = true;
					this.frame = 1;
				}
				if ((this.frame - 1) % 6 == 0)
				{
					this.Explode();
					if (this.chainexplosions <= 0)
					{
						this.delete = true;
						return;
					}
					this.chainexplosions--;
					this.position += this.chainoffset;
				}
			}

			/// <summary>
			/// One blast: 40 px across per sizemult, half as large again for each type step (type 2
			/// is the big bomb). It hurts whoever it is aimed at and breaks terrain.
			/// </summary>
			private void Explode()
			{
				float size = this.sizemult * (1f + this.type * 0.5f);
				int blastradius = (int)(40f * size);
				if (this.sound)
				{
					Sound.Play("explode", 0.6f, 0.5f - this.type * 0.3f, true, this.position);
				}
				if (this.isPlayerControlled)
				{
					Main.CollisionRadiusEnemy(this.position, blastradius, 20 + this.type * 10, this.shotid, this.shottypes);
				}
				else if (!Main.player.projectileimmune)
				{
					Main.CollisionRadiusPlayer(this.position, blastradius, 10f + this.type * 5f, this.owner);
				}
				Main.DestroyTerrainCircle(this.position, blastradius / 2, 3f, 2);
				Main.ShakeScreen(10, 3f * size);
				Main.BigExplosion(this.position, 10, 0.2f * size, 0.2f * size, Color.Orange);
				for (int i = 0; i < 8; i++)
				{
					Main.ParticleSp fire = new Main.ParticleSp(Main.ParticleSpType.Fire);
					fire.position = this.position;
					fire.speed = Main.AngleToVector(Main.RandAngle()) * ((float)Main.rand.NextDouble() * 4f * size);
					fire.scale = new Vector2(2f * size);
					fire.scaleadd = fire.scale / -Main.rand.Next(10, 30);
					fire.angle = Main.RandAngle();
					fire.deletetime = 30;
				}
			}
		}
	}
}
