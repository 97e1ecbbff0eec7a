/*
 * A generic boss enemy that loads two boss textures, keeps processing while off screen, and always
 * adds itself to the enemies list. Unlike the basic enemy, it has no play-area check before
 * registering. Boss setup creates a "Boss" health bar unless HixantExists reports true. Despawning
 * is handed to BossDespawning rather than counting spawnframe down.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using System.Windows.Forms;

namespace kitty
{
	public partial class Main
	{
		public class BossBase : Enemy
		{
			Texture2D[] tex;
			public BossBase(int type, int subtype, Vector2 spawnposition, bool layer)
			{
				enemytype = type;
				position = FindSpawnPoint(spawnposition, true);

				tex = new Texture2D[2];
				tex[0] = Enemy.Content.Load<Texture2D>("bosses/magna");
				tex[1] = Enemy.Content.Load<Texture2D>("bosses/magna2");
				processoffscreen = true;

				Init();

				// There is no position test here, so the boss is registered wherever
				// FindSpawnPoint puts it.
				if (layer)
				{
					enemies.Insert(0, (Enemy)this);
				}
				else
				{
					enemies.Add((Enemy)this);
				}
			}
			public override void Init()
			{
				base.Init();
			}
			public override void InitBoss()
			{
				// When HixantExists is true, the health bar is skipped, but base.InitBoss still
				// runs afterwards.
				if (!HixantExists())
				{
					CreateHealthBar("Boss");
				}
				base.InitBoss();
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
				base.Death();
			}
			public override void DeSpawning()
			{
				BossDespawning();
			}
			public override void Update()
			{
				CollisionRadiusPlayer(position, 15, 10f, this);
				base.Update();
			}
			public override void Delete() { base.Delete(); }
			public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
			{
				DrawBasic(spriteBatch, texture[0], position, new Rectangle(0, 0, 64, 64),
					0, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7), GetDefaultColor());
			}
		}
	}
}
