/*
 * The projectile an Exchikke fires. The full constructor stores the owner, takes the heading from
 * the spawn speed, then runs Init, which zeroes the collision radius before base.Init. After Init
 * it sets per-shot traits: normal shots reflect 15 damage and don't pierce water, and underwater
 * gamma shots are slowed. Shadow shots reflect 25 and start a sound that is kept on the shot.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
    public partial class Main
    {
        public partial class ExchikkeHomingShot : EnemyShot
        {
            public int timer;
            private float angle;
            Main.ParticleSp lightning;
            bool isShadow;
            public int damageoverride;
            public bool passthroughwalls;
            int ingroundframes = 30;
            SoundEffectInstance sound;
            public override void Init()
            {
                collisionradius = 0;
                base.Init();
            }
            public ExchikkeHomingShot()
            {

            }
            public ExchikkeHomingShot(int type, Vector2 spawnposition, Vector2 spawnspeed, Enemy Owner, bool IsShadow = false)
            {
                isShadow = IsShadow;
                owner = Owner;
                angle = AngleTo(Vector2.Zero, spawnspeed);
                position = spawnposition;
                Init();
                if (!isShadow)
                {
                    // type is compared with an Exchikke version, so a gamma shot slows by dividing
                    // the speed left by Init by 1.5.
                    if (underwater && type == (int)Exchikke.typebotversion.gamma)
                    {
                        speed /= 1.5f;
                    }
                    reflectdamage = 15;
                    nopiercewater = true;
                }
                else
                {
                    reflectdamage = 25;
                    sound = Sound.Play("shadow", 0, RandUnit(), true, position, true);
                }
            }
        }

    }
}
