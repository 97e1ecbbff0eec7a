/*
 * A basic enemy that picks a spawn point, initialises itself and adds itself to the shared enemies
 * list. Each update it tests a radius collision against the player before the base update runs.
 * Its spawn and despawn effect is driven by spawnframe, which counts up to 20 when appearing and
 * down to 0 when leaving, and Draw turns that count into a squash-and-stretch scale.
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
		public class Base : Enemy 
		{ 
			public Base (int type, int subtype, Vector2 spawnposition, bool layer) 
			{
				enemytype = type;
				position = FindSpawnPoint(spawnposition, true);
				Init();

				// Registration happens only when the spawn Y lies strictly inside the play height
				// or vertical looping is on; otherwise the object is built but never added to
				// enemies.
				if ((position.Y > 0 && position.Y < playheight) || loopvertically)
				{
					{
						// Inserting at index 0 puts the enemy first in the list, while Add puts it
						// last; layer chooses between the two.
						if (layer)
						{
							enemies.Insert(0, (Enemy)this);
						}
						else
						{
							enemies.Add((Enemy)this);
						}
					}
				}
			}
			public override void Init()
			{
				base.Init();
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
				spawnframe--;
				if (spawnframe <= 0)
				{
					spawning = false;
				}
			}
			public override void Update()
			{
				CollisionRadiusPlayer(position, 15, 10f, this);

				base.Update();
			}
			public override void Delete() { base.Delete(); }
			public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font) 
			{
				// The scale runs from (0, 8) at spawnframe 0 through (0.5, 4.5) at 10 to (1, 1) at
				// 20, so the sprite grows from a thin, tall sliver to its normal size.
				DrawBasic(spriteBatch, texture[0], position, new Rectangle(0, 0, 64, 64),
					0, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7), GetDefaultColor());
			}
			public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
			{
				base.DrawInEditor(spriteBatch, texture, shottexture, position, size, effect);
			}
			public override string[] GetOptionStrings() { return base.GetOptionStrings(); }
			public override void SetOptionNum(int num) { base.SetOptionNum(num); }
		}
	}
}
