/*
 * Runs the Magna Exchikke boss: setup, health bar, spawn-in, death and despawn. The constructor
 * loads five textures and sets version to 0 or 4, giving 800 or 1000 hitpoints. It builds a
 * 40-point hitbox ring, allocates the shield and weapon lists, calls Init, and adds itself to
 * enemies. Death runs base.Death; on the first kill it then keeps the boss alive with 1 hitpoint
 * and starts the shattering phase, while later calls only reset hixantpercent. DeSpawning lifts
 * invincibility from the enemies in spawnedenemies before the shared boss despawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class Exchikkalibur : Enemy
        {
            public float traveltime;
            private float traveldirection;
            public Vector2 speedraw;
            private int element;
            private float dashpercent;
            private float chargepercent;
            private float stunpercent;
            private int timesincespawn;
            private Vector2 graphic;
            public Vector2 graphictarget;
            List<Vector2> hitbox;
            public float hittimer;
            public float hitpercent;
            public float hitpercentadd;
            public Vector2 hitfromunit;
            public int spawntimer;
            private int sparktimer;
            /// <summary>
            /// The constructor fills these lists, apart from those initialised at their
            /// declaration.
            /// </summary>
            private List<Particle> auraparticles;

            private Texture2D[] tex;
            private List<ExchikkaliburWeaponEnemy> weapons;
            private bool attacking;
            private int timebeforeattack;
            private int attackdelay;
            private int attacknum;
            private float attackcounter = 3;
            private bool transforming;
            private float transformtimer;
            private Vector2 offset = Vector2.Zero;
            private Forms form;
            private List<float> shieldangle;
            private List<Vector2> shieldpos;
            private List<int> shieldblocktime;
            private List<ExchikkaliburWeapon> shieldblocked;
            private List<float> shieldbreaking;
            private bool shattering;
            private float shatterpercent;
            private int shatterdirection;
            private float defeatedypos;
            private List<Enemy> spawnedenemies = new List<Enemy>();

            private List<Vector2> smokepos = new List<Vector2>();
            private List<Vector4> smokespeed = new List<Vector4>();
            private float hitboxsize = 1;
            private int[] spawntypes = new int[] { 0, 1, 4, 2, 3 };
            private float playersupertimer;
            private int lastspawned;

            public Exchikkalibur(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                tex = new Texture2D[5];
                tex[0] = Content.Load<Texture2D>("bosses/exchikkalibur1");
                tex[1] = Content.Load<Texture2D>("bosses/exchikkalibur2");
                tex[2] = Content.Load<Texture2D>("bosses/exchikkalibur3");
                tex[3] = Content.Load<Texture2D>("bosses/magna2");
                tex[4] = Content.Load<Texture2D>("bosses/emblem");
                position = spawnposition;
                collisionradius[0] = 50;
                // Any upgrade version above 0 becomes 4.
                version = GetUpgradeVersion(nextversion);
                if (version > 0)
                {
                    version = 4;
                }
                // Hitpoints come to 800 at version 0 and 1000 at version 4.
                hitpoints = 800 + version * 50;
                hitbox = new List<Vector2>();
                for (int i = 0; i < 40; i++)
                {
                    // 0.15707963267949 is 2π/40, so the 40 points are 9° apart on a ring of radius
                    // 0.8*50 = 40. GetPositionList returns this same list instance.
                    hitbox.Add(AngleToVector(i * 0.15707963267949f) * collisionradius[0] * 0.8f);
                }
                weapons = new List<ExchikkaliburWeaponEnemy>();
                processoffscreen = true;
                auraparticles = new List<Particle>();
                shieldangle = new List<float>();
                shieldpos = new List<Vector2>();
                shieldblocktime = new List<int>();
                shieldblocked = new List<ExchikkaliburWeapon>();
                shieldbreaking = new List<float>();
                if (inDatabase)
                {
                    // Set only when inDatabase; otherwise spawntimer keeps its default of 0.
                    spawntimer = 240;
                }
                Init();
                donotspawnitems = true;
                // Construction registers the boss in enemies, so creating it is enough to put it
                // in play.
                enemies.Add(this);
            }

            public override void Init()
            {
                score = 1000;
                CreateHealthBar("Magna Exchikke");
                // The health bar is created and then slot 0 of its display is cleared; slot 1 is
                // cleared on the first defeat.
                healthbardisplay[0] = null;
                base.Init();
            }

            public override void Spawning()
            {
                spawnframe++;
                // Spawn-in lasts 20 calls, after which spawning is switched off.
                if (spawnframe >= 20)
                {
                    spawning = false;
                }
            }
            public override List<Vector2> GetPositionList()
            {
                return hitbox;
            }


            public override void Death()
            {
                // In the database view death goes straight to the base handling, with no shatter
                // sequence.
                if (inDatabase)
                {
                    base.Death();
                    return;
                }
                smallerdeatheffect = true;
                noithirandh = true;
                burntime = 0;
                base.Death();
                // Only the first defeat records the kill and starts shattering. shatterdirection
                // is -1 when the player is left of the boss, else 1, and the current Y is kept in
                // defeatedypos.
                if (!shattering)
                {
                    EnemyInfo.AddEnemyKill(42, 0, 1, version);
                    shattering = true;
                    shatterpercent = 0;
                    shatterdirection = 1;
                    defeatedypos = position.Y;
                    if (player.position.X < position.X)
                    {
                        shatterdirection = -1;
                    }

                    // Set after base.Death: dead and delete are cleared and hitpoints set to 1, so
                    // the boss stays an active enemy through the shatter sequence.
                    spawning = false;
                    dead = false;
                    delete = false;
                    hitpoints = 1;
                    // The two calls with a position are placed at the screen's left and right
                    // edges at mid-height, with opposite pitch offsets.
                    Sound.Play("enemyexplode", 0.8f, 0.1f, true, new Vector2(0, screenheight / 2 + cameray));
                    Sound.Play("enemyexplode", 0.8f, -0.1f, true, new Vector2(screenwidth, screenheight / 2 + cameray));
                    Sound.Play("enemyexplode", 0.8f, -1);
                    Sound.Play("enemyexplode", 0.8f, -0.97f);
                    Sound.Play("konthetlaser", 0.8f, -1);
                    Sound.Play("explode2", 1, -1);
                    Sound.Play("ninja", 0.5f, 0);
                    healthbardisplay[1] = null;
                    ScreenFlash();
                    ShakeScreen(120, 10);
                    // Marks for deletion every WeaponPickup whose type is 22.
                    for (int i = 0; i < Items.itempickups.Count(); i++)
                    {
                        if (Items.itempickups[i] is Items.WeaponPickup)
                        {
                            if ((Items.itempickups[i] as Items.WeaponPickup).type == 22)
                            {
                                Items.itempickups[i].delete = true;
                            }
                        }
                    }
                    nokillincrement = true;
                }
                else
                {
                    // Later deaths during shattering only reset hixantpercent.
                    hixantpercent = 0;
                }
            }

            public override void DeSpawning()
            {
                // Clears invincibility on every enemy in spawnedenemies before the list is emptied
                // and the shared boss despawn runs.
                for (int i = spawnedenemies.Count() - 1; i >= 0; i--)
                {
                    spawnedenemies[i].invincible = false;
                }
                spawnedenemies.Clear();
                BossDespawning();
            }
        }
    }
}
