/*
 * Builds a boss enemy with a randomly chosen texture variant, its behaviour flags and its two
 * attack slots, and then adds it to the shared enemies list. The constructor sets position before
 * calling Init, because Init sets hitpoints and three circular hitboxes and then moves position
 * through FindSpawnPoint. The other overrides cover the boss health bar, a 20-step spawn phase,
 * the death-time achievement and sound stop, and despawning through BossDespawning.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
namespace kitty
{
    public partial class Main : Game
    {
        public partial class AncientKrijyl : Enemy
        {
            private Texture2D tex;
            private float spinanimation;

            public AncientKrijyl(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                // rand.Next(0, 4) yields 0 to 3, and the texture path adds 1, so variants 1 to 4
                // can load; database view always uses variant 2 (tapestrynum 1).
                tapestrynum = rand.Next(0, 4);
                if (inDatabase)
                    tapestrynum = 1;
                tex = Content.Load<Texture2D>("bosses/ancient" + (tapestrynum + 1));

                enemytype = type;
                position = spawnposition;
                spinanimation = 0;
                // Init reads position for FindSpawnPoint, so position must be assigned before this
                // call.
                Init();
                processoffscreen = true;
                diesfrombottom = false;
                diesfromtop = false;
                ignorerandomcolor = true;
                attacknum = 2;
                movetype = -1;

                replacedshots = new int[] { 1, 2 };
                ignorerandomcolor = true;
                lavaimmune = true; lavapillarimmune = true; burnimmune = true;
                // Database view gives each attack slot a single named shot; normal play passes
                // longer candidate lists for slots 1 and 2, while slot 0 always gets the unique
                // shot.
                if (inDatabase)
                {
                    SetUpEndlessBossShotUnique(0);
                    SetUpEndlessBossShot(new List<string> { "Bomb Toss" }, 1, false);
                    SetUpEndlessBossShot(new List<string> { "Flamethrower" }, 2, false);
                }
                else
                {
                    SetUpEndlessBossShotUnique(0);
                    SetUpEndlessBossShot(new List<string> { "Magma Stone", "Bomb Toss", "Cavitation Beam", "Blaze Missile", "Napalm Wool", "Comet Blaster" }, 1, false);
                    SetUpEndlessBossShot(new List<string> { "Flamethrower", "Magma Stone", "Dragonsoul", "Nova Link", "Cavitation Beam", "Light of Ra", "Blaze Missile", "Comet Blaster" }, 2, false);
                }
                // With layer set the boss goes to index 0, ahead of every enemy already in the
                // list; otherwise it is appended at the end.
                if (layer)
                    enemies.Insert(0, this);
                else
                    enemies.Add(this);
            }

            private bool attacking = true;
            private int attacknum = 2;

            /// <summary>
            /// One third, stored as a float; spinspeedtarget starts at the same value.
            /// </summary>
            private float spinspeed = 0.33333334f;

            private float spinspeedtarget = 0.33333334f;
            private int itemdropnum = 1;
            private int movetype;

            private int timer;

            public override void Init()
            {
                hitpoints = 800;
                // The hitbox lists are rebuilt here rather than appended to, so calling Init again
                // does not pile up duplicate circles.
                collisionradius = new List<int>();
                collisionoffset = new List<Vector2>();
                // Three circles stacked vertically around position: radius 50 at 20 above, radius
                // 30 at 80 above, and radius 30 at 10 below.
                collisionradius.Add(50);
                collisionoffset.Add(new Vector2(0, -20));
                collisionradius.Add(30);
                collisionoffset.Add(new Vector2(0, -80));
                collisionradius.Add(30);
                collisionoffset.Add(new Vector2(0, 10));

                position = FindSpawnPoint(position, true);

                base.Init();
            }


            public override void InitBoss()
            {
                // The health bar is created only when HixantExists returns false.
                if (!HixantExists())
                    CreateHealthBar("Ancient Krijyl");
                base.InitBoss();
            }


            public override string GetName()
            {
                return "Ancient Krijyl";
            }

            public override void Spawning()
            {
                spawnframe++;
                // Spawning ends on the 20th call, since spawnframe is incremented before the
                // check.
                if (spawnframe >= 20)
                    spawning = false;
            }

            private Color flashcolor;
            private float flashtimer;
            private bool flash;
            private float movespeed;
            private Vector2 movetarget;
            private SoundEffectInstance sound;

            public override void Death()
            {
                // The achievement is recorded only when Cheats.AllowSave allows saving.
                if (Cheats.AllowSave())
                    achievements.Add("krijyl", 1);
                // Stops any stored sound instance before the base death handling runs.
                if (sound != null)
                    sound.Stop();
                base.Death();
            }

            private bool initialized;
            private bool angry;
            private int numspawns;
            private int stuntimer;

            public override void DeSpawning()
            {
                BossDespawning();
            }

            private Vector2 testposition;
            private int tapestrynum;
        }

        
    }
}
