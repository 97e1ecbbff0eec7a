/*
 * Falling spark shot with no hit radius that cannot be reflected: each update blends its launch
 * velocity toward a plain downward drift, moves by that blend and turns to face it, then removes
 * itself once the blend is complete; both draw passes render a thinning white-pixel streak in its
 * colour.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
    public partial class Main
    {
        public class Firework : EnemyShot
        {
            /// <summary>
            /// Lifetime fraction, raised by 1/60 per update; it weights the velocity blend and
            /// thins the streak.
            /// </summary>
            float percent;
            Color color;
            Vector2 speed2;
            float angle;
            public Firework(Vector2 spawnposition, Vector2 speed, float multiply, Color Color)
            {
                Init();
                position = spawnposition;
                color = Color;
                this.speed = speed * multiply;
                // The blend target points along +Y with the launch multiplier as its length, so
                // multiply 2 ends at (0, 2).
                speed2 = new Vector2(0, multiply);
                reflectable = false;
            }
            public override void Init()
            {
                collisionradius = 0;
                base.Init();
            }
            public override void Update()
            {
                percent += 1.0f / 60;
                // Example: launch speed (3, 0), target (0, 2) and percent 0.5 give (1.5, 1).
                Vector2 drawspeed = Vector2.Lerp(speed, speed2, percent);
                position += drawspeed;
                angle = AngleTo(Vector2.Zero, drawspeed);
                if (percent >= 1) delete = true;
            }
            public override void Delete()
            {
                base.Delete();
            }
            public override void DrawTrail(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 positionadd)
            {
                // At percent 0.5 the streak is 8 by 3.
                DrawBasicLooped(spriteBatch, whitepixel, position + positionadd, new Rectangle(0, 0, 1, 1), angle, new Vector2(8, 6 * (1 - percent)), color);
            }
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
                // The tapered 4-segment tail is only drawn in Ugly graphics mode.
                if (GetGraphicMode() != GraphicMode.Ugly) return;
                for (int i = 0; i < 4; i++)
                {
                    // Segment i sits 8i pixels behind along the heading, and its thickness is
                    // scaled by 1, 0.75, 0.5, then 0.25.
                    DrawBasicLooped(spriteBatch, whitepixel, position - AngleToVector(angle) * i * 8, new Rectangle(0, 0, 1, 1), angle, new Vector2(8, 6 * (1 - percent) * (1 - i / 4.0f)), color);
                }
            }
        }
    }
}
