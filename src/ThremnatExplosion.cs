using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// One burst of a dying Thremnat: it flies out along angle, slows down and leaves a fading
        /// trail in the robot's colour over time frames. It only shows; it hits nothing.
        /// </summary>
        public class ThremnatExplosion : EnemyShot
        {
            float angle;
            float size;
            Color color;
            int time;
            int frame;

            public ThremnatExplosion(Vector2 Position, float Angle, float Size, Color Color, int Time)
            {
                position = Position;
                angle = Angle;
                size = Size;
                color = Color;
                time = Time;
                speed = AngleToVector(angle) * 8 * size;
                reflectable = false;
                unbreakable = true;
                radius = 0;
                Init();
            }

            public override void Update()
            {
                frame++;
                base.Update();
                speed *= 0.95f;
                // The trail thins out as the burst ages.
                float percent = 1 - (float)frame / time;
                if (frame >= time || percent <= 0)
                {
                    delete = true;
                    return;
                }
                if (frame % 2 == 0)
                {
                    new Particle(position, speed * 0.3f, 2, 2 * size * percent, 0, Color.White, new Color(color, (byte)0), RandUnit() * 3, rand.Next(10, 20));
                }
            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
                float percent = 1 - (float)frame / time;
                DrawBasicLooped(spriteBatch, shottexture, position, new Rectangle(64, 0, 32, 32), angle, new Vector2(1.5f, 0.5f) * size * percent, color);
            }
        }
    }
}
