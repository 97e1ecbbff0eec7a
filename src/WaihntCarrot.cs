/*
 * Sets up the carrot enemy shot. The constructor stores type and owner, then runs Init, which
 * zeroes collisionradius before the base setup, and then takes speed, facing and position. It
 * starts timer by type: random 180 to 599 for most types, 90 for type 1, which alone gets a trail
 * list here, and random 180 to 239 for type 2. The draw angle starts along the spawn speed and
 * reflected damage is 30.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.IO.Compression;

namespace kitty
{
    public partial class Main
    {
        public partial class WaihntCarrot : EnemyShot
        {
            int timer;
            int detonationtimer = -1;
            int direction;
            float rotation;
            float drawangle;
            public int inwalldelay = 20;
            bool collision;
            bool collided;
            int graphic;
            List<Vector3> trails;
            int type;
            public int delay;

            float appearpercent;

            public WaihntCarrot(int type, Vector2 spawnposition, Vector2 spawnspeed, Enemy Owner)
            {
                this.type = type;

                owner = Owner;
                Init();
                speed = spawnspeed;
                // A zero X speed counts as direction 1.
                if (speed.X < 0)
                    direction = -1;
                else
                    direction = 1;

                position = spawnposition;

                if (type != 1)
                {
                    timer = rand.Next(180, 600);
                }
                else
                {
                    timer = 90;

                    trails = new List<Vector3>();
                }

                if (type == 2)
                    timer = rand.Next(180, 240);

                drawangle = AngleTo(Vector2.Zero, speed);
                reflectdamage = 30;
            }

            public override void Init()
            {
                collisionradius = 0;

                base.Init();
            }
        }
    }
}
