/*
 * Sets up a nuclear warhead shot from a launch position, speed, gravity, explosion size and owner;
 * CavitationBeam creates one with exploded and radial set when its giant nuke finishes charging.
 * The constructor sets motion, spawns ten red launch bubbles, can start a "bomb" sound, and calls
 * Init last.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using System;
using System.Collections.Generic;


namespace kitty
{
    public partial class Main
    {
        public partial class NuclearWarhead : EnemyShot
        {
            float explosionsize;
            public bool exploded;

            public int timeuntilexplode;

            public bool donotdraw;

            float anim;
            float size;

            List<Particle> particles;

            SoundEffectInstance sound;

            public bool radial;

            float explosionpercent;

            bool hitalready;
            public NuclearWarhead(Vector2 Position, Vector2 Speed, Vector2 Gravity, float Explosionsize, bool playsound, Enemy Owner)
            {
                position = Position;
                speed = Speed;
                acceleration = Gravity;
                explosionsize = Explosionsize;
                owner = Owner;

                size = 0.5f;

                for (int i = 0; i < 10; i++)
                {
                    // Speed / 4 * 2 is half the launch speed, plus random spread.
                    CavitationBeam.Bubble(position, Speed / 4 * 2 + AngleToVector(RandAngle()) * RandUnit() * 2, 1, true);
                }

                if (playsound)
                {
                    // Owners below version 3, or no owner, get volume 0.7*min(Explosionsize, 1),
                    // e.g. 0.7 at size 1.3. Other owners still get the sound instance, but at
                    // volume 0.
                    if (owner == null || owner.version < 3)
                    {
                        sound = Sound.Play("bomb", 0.7f * Math.Min(Explosionsize, 1), 0, true, position);
                    }
                    else
                    {
                        sound = Sound.Play("bomb", 0, 0, true, position);
                    }
                }

                Init();
            }
        }
    }
}
