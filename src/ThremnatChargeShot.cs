/*
 * A plasma ball whose size and strength scale with its level. The constructor sets the radius and
 * spawns a muzzle flash. Each Update counts down the timer and checks terrain, the screen edge,
 * and a hit on the player or, once player-controlled, on enemies; any of these ends in Burst.
 * Between bursts it throws cyan lightning arcs and a trail, and Draw uses the same frame counter
 * for spin and pulse.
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
        /// The Thremnat's charged plasma ball, fired when a charge completes. It crackles with the
        /// same cyan lightning as the charge, and bursts on terrain, on a hit or after 200 frames.
        /// </summary>
        public class ThremnatChargeShot : EnemyShot
        {
            /// <summary>
            /// Frames left before the ball bursts on its own.
            /// </summary>
            int timer = 200;
            int level;
            int frame;
            /// <summary>
            /// Static, so every ball shares this cyan.
            /// </summary>
            static Color color = new Color(0, 255, 255);

            public ThremnatChargeShot(Vector2 Position, Vector2 Speed, int Level, Enemy Owner)
            {
                owner = Owner;
                position = Position;
                speed = Speed;
                level = Level;
                reflectdamage = 30;
                // At level 2 this is 24. With the same level, the player collision radius below is
                // 20, the enemy one is 30, and the lightning arcs are 50 px long.
                radius = 16 + level * 4;
                Init();
                new Particle(position, Vector2.Zero, 3, 0, 6, color, Color.Black, 0, 15, new Vector2(0.3f, 1), new Vector2(0.3f, 1), AngleTo(Vector2.Zero, speed), 7);
                for (int i = 0; i < 8; i++)
                {
                    new Particle(position, AngleToVector(RandAngle()) * (float)rand.NextDouble() * 4, 2, 2, 0, Color.White, color, RandUnit() * 5, rand.Next(10, 25));
                }
            }

            public override void Update()
            {
                frame++;
                timer--;
                base.Update();
                // A spent timer, terrain, or a position more than 100 px off screen end the ball
                // the same way a hit does.
                if (timer <= 0 || TerrainCheckCamera(position) || !OnScreen(position, 100))
                {
                    Burst();
                    return;
                }
                bool hit;
                if (!isPlayerControlled)
                {
                    // Only a result of 2 from the player test counts as a hit.
                    hit = !player.projectileimmune && CollisionRadiusPlayer(position, 12 + level * 4, 15 + level * 5, owner) == 2;
                }
                else
                {
                    hit = CollisionRadiusEnemy(position, 20 + level * 5, reflectdamage, shotid, shottypes, false, 2, Vector2.Normalize(speed)) != DamageRet.Miss;
                }
                if (hit)
                {
                    Burst();
                    return;
                }
                // Every other frame a new arc starts in a random direction and moves with the
                // ball.
                if (frame % 2 == 0)
                {
                    Vector2 unitvector = AngleToVector(RandAngle());
                    ParticleSp particle = new ParticleSp(ParticleSpType.Lightning);
                    particle.position = position;
                    particle.position2 = position + unitvector * (30 + level * 10);
                    particle.speed = speed;
                    particle.speed2 = speed;
                    particle.wrap = true;
                    particle.customlasercolor = true;
                    particle.colortarget = color;
                    particle.deletetime = 2;
                }
                new Particle(position, speed * 0.5f, 2, 1.5f + level * 0.5f, 0, Color.White, new Color(color, (byte)0), RandUnit() * 3, 12, 3);
            }

            void Burst()
            {
                delete = true;
                BigExplosion(position, 10, 0.1f, 0.3f, color);
                new Particle(position, Vector2.Zero, 1, 0, 8, new Color(0, 200, 255, 100), Color.Black, 0, 30, 1);
                Sound.Play("explode3", 0.5f, 0.5f, true, position);
            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
                // The scale swings between 0.85 and 1.15 times the level size, one cycle every 6π,
                // or about 19 frames.
                float pulse = 1 + (float)Math.Sin(frame / 3f) * 0.15f;
                DrawBasicLooped(spriteBatch, shottexture, position, new Rectangle(64, 0, 32, 32), frame * 0.2f, Vector2.One * (1.5f + level * 0.5f) * pulse, color);
            }
        }
    }
}
