/*
 * An enemy bullet whose strength grows with level: the constructor sets its colour from the owner,
 * its collision values and its reflect damage, then puffs three particles. Each Update counts down
 * timer and moves the shot through base.Update. The shot then either ends with one last particle
 * (timeout, terrain, or failing OnScreen with a margin of 50) or is tested for hits: against the
 * player while isPlayerControlled is false, against enemies otherwise. Draw spins the sprite with
 * frame and turns it cyan once player-controlled.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// The Thremnat's gun shot. Level 0 is the basic easy shot, level 1 the stronger one. It
        /// flies straight until timer runs out, it meets terrain or it hits.
        /// </summary>
        public class ThremnatShot : EnemyShot
        {
            public int timer = 150;
            int level;
            int frame;
            Color color;

            public ThremnatShot(Vector2 Position, Vector2 Speed, int Level, Enemy Owner)
            {
                owner = Owner;
                position = Position;
                speed = Speed;
                level = Level;
                // A null owner is not a Thremnat, so GetThremnatColor returns yellow for it
                // without touching its fields.
                color = GetThremnatColor(owner);
                // Level 0 gives a reflect damage of 10 and a radius of 6; level 1 gives 15 and 8.
                reflectdamage = 10 + level * 5;
                radius = 6 + level * 2;
                Init();
                for (int i = 0; i < 3; i++)
                {
                    new Particle(position, speed * (float)rand.NextDouble() * 0.5f, 3, 0, 1 + level, Color.White, new Color(color, (byte)0), 0, rand.Next(8, 15));
                }
            }

            /// <summary>
            /// Shot colour after the owner, as in the Thremnat's death burst: yellow for the basic
            /// robot, blue from version 2 up, pink for the other types.
            /// </summary>
            public static Color GetThremnatColor(Enemy owner)
            {
                // && binds before ||, so the result is yellow for any non-Thremnat or for a type 0
                // below version 2; a type 0 at version 2 or above falls through to blue.
                if (!(owner is Thremnat) || owner.enemytype == 0 && owner.version < 2)
                {
                    return new Color(255, 255, 100);
                }
                if (owner.enemytype == 0)
                {
                    return new Color(150, 150, 255);
                }
                return new Color(255, 100, 255);
            }

            public override void Update()
            {
                frame++;
                timer--;
                base.Update();
                if (timer <= 0 || TerrainCheckCamera(position) || !OnScreen(position, 50))
                {
                    delete = true;
                    new Particle(position, Vector2.Zero, 3, 0, 2 + level, Color.White, new Color(color, (byte)0), 0, 10);
                    return;
                }
                if (!isPlayerControlled)
                {
                    // The player test passes 4 + level * 2 and 5 + level * 5 (4 and 5 at level 0,
                    // 6 and 10 at level 1). Only a return of 2 removes the shot, and
                    // player.projectileimmune skips the test entirely.
                    if (!player.projectileimmune && CollisionRadiusPlayer(position, 4 + level * 2, 5 + level * 5, owner) == 2)
                    {
                        delete = true;
                    }
                }
                else
                {
                    // The enemy test uses a wider 8 + level * 4 (8 or 12) together with
                    // reflectdamage; any result other than DamageRet.Miss removes the shot.
                    if (CollisionRadiusEnemy(position, 8 + level * 4, reflectdamage, shotid, shottypes, false, 1, Vector2.Zero) != DamageRet.Miss)
                    {
                        delete = true;
                    }
                }
                if (frame % 2 == 0)
                {
                    new Particle(position, Vector2.Zero, 0, 0.4f + level * 0.2f, 0, Color.White, new Color(color, (byte)0), 0, 10, 3);
                }
            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
                DrawBasicLooped(spriteBatch, shottexture, position, new Rectangle(64, 0, 32, 32), frame * 0.3f, Vector2.One * (0.6f + level * 0.3f), isPlayerControlled ? new Color(0, 255, 255) : color);
            }
        }
    }
}
