/*
 * Shard thrown by a detonating carrot: it slows linearly to a stop over a random 24 to 27 updates
 * and hits the player, or enemies when player-controlled, along the way. It leaves stretched spark
 * particles on even frames and shrinks out over its last 10 frames before deleting itself.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
    public partial class Main
    {
        public class WaihntCarrotExplode : EnemyShot
        {
            int timer;
            Particle particle;
            int maxtimer = 60;
            public WaihntCarrotExplode(Vector2 spawnposition, Vector2 spawnspeed, Enemy Owner)
            {
                owner = Owner;
                Init();
                speed = spawnspeed;
                position = spawnposition;
                // The upper bound of rand.Next is exclusive, so this gives 24 to 27.
                maxtimer = rand.Next(24, 28);
                timer = maxtimer;
                reflectdamage = 2;
            }
            public override void Init()
            {
                collisionradius = 0;
                base.Init();
            }
            public override void Update()
            {
                // Step length scales with the remaining time: a 0.8 spawn speed moves 8 pixels at
                // full timer and about 3.7 at 12 of 26.
                Vector2 drawspeed = speed * 10 * ((float)timer / maxtimer);
                position += drawspeed;
                if (!isPlayerControlled)
                {
                    // Once timer is 3 or below, the shard no longer hurts the player.
                    if (!player.projectileimmune && timer > 3) CollisionRadiusPlayer(position, 10, 10, owner);
                }
                else CollisionRadiusEnemy(position, 10, 10, shotid, shottypes);
                timer--;
                if (timer % 2 == 0)
                {
                    Color pcolor;
                    if (!isPlayerControlled) pcolor = new Color(255, rand.Next(128, 255), rand.Next(0, 128));
                    else pcolor = new Color(128, rand.Next(128, 255), rand.Next(128, 255));
                    // Particle length follows how far the shard moved this frame, at a tenth of
                    // the step.
                    float yscale = Distance(Vector2.Zero, drawspeed) / 10;
                    new Particle(position - drawspeed / 2, Vector2.Zero, 4, 1, 1, Color.White, pcolor, (float)rand.NextDouble() * 6 - 3, 10, new Vector2(yscale, MathHelper.Clamp(timer / 10.0f, 0, 1) / 2), new Vector2(yscale, 0), AngleTo(Vector2.Zero, speed), 3);
                }
                if (timer < 0) delete = true;
            }
            public override void Delete()
            {
                base.Delete();
            }
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
                // Size stays at 1.2 until timer falls below 10, then shrinks linearly toward 0.
                DrawBasicLooped(spriteBatch, shottexture, position, new Rectangle(160, 64, 32, 32), timer / 5.0f, Vector2.One * 1.2f * Math.Min(timer, 10) / 10, Color.White);
            }
        }
    }
}
