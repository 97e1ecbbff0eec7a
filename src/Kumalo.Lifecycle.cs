/*
 * Sets up a boss enemy: loads its five textures, sets hitpoints from subtype and version, and adds
 * itself to `enemies`. `InitBoss` must follow. For upgraded versions it forces version 4, switches
 * a `Savant` player's boss to subtype 2, and splits subtype 0 into a second instance of subtype 1.
 * It then builds three tentacles and names the health bar. `Death` rewards beating an upgraded
 * version with a long-lasting health pickup and invincibility.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Game
    {
        #region bosses
        public partial class Kumalo : Enemy
        {
            Action action;
            int animation;
            float[,] animtable = new float[,] { { 0, 20}, { 20, 10 }, { 30, 2 }, { 32, 4 }, { 36, 4 }, { 41, 13 }, { 54, 16 }, { 82, 2 }, { 71, 11 } };
            float animframe;
            int actiontimer;
            Texture2D[] tex;
            Vector2 movedir;
            int attacknum;
            Tentacle[] tentacles;
            int newtype;
            int subtype;
            int laserlength;
            bool aimingup;
            public bool switchlava = true;
            public bool split;
            int raiselavatime;
            int raiselavadelay;
            /// <summary>
            /// Hitpoints are fixed here from the version passed in, before `InitBoss` raises
            /// upgraded versions to 4.
            /// </summary>
            int accumulateddamage;
            StageCyclone cyclone;
            

            public Kumalo(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                enemytype = type;
                position = FindSpawnPoint(spawnposition, true);
                this.subtype = subtype;
                version = GetUpgradeVersion(Enemy.nextversion);
                direction = 1;
                tex = new Texture2D[5];
                tex[0] = Content.Load<Texture2D>("bosses/kumalo1");
                tex[1] = Content.Load<Texture2D>("bosses/kumalo2");
                tex[2] = Content.Load<Texture2D>("bosses/kumalo3");
                tex[3] = Content.Load<Texture2D>("bosses/kumalo4");
                tex[4] = Content.Load<Texture2D>("bosses/kumalotentacle");
                processoffscreen = true;
                action = Action.Normal;
                animation = 0;
                animframe = 0;
                collisionradius[0] = 65;
                if (subtype == 2)
                {
                    // Subtype 2 gains 100 hitpoints per version, while other subtypes lose 25.
                    // Version 0 then adds 200, so it has 800; version 1 of subtype 0 has 575.
                    hitpoints = 600 + version * 100;
                    bosscombothresholddrain = 0.1f;
                    bosscombothreshold = 0.9f;
                }
                else
                {
                    hitpoints = 600 - version*25;
                    if (version > 0)
                    {
                        bosscombothresholddrain = 0.1f;
                        bosscombothreshold = 0.9f;
                    }
                }
                if (version == 0)
                    hitpoints+=200;
                actiontimer = 0;
                spikeimmune = true;
                acidimmune = true;
                lavaimmune = true;
                lavapillarimmune = true;
                attacknum = 0;
                noaura = true;
                shadowmetalguardinsteadofimmune = true;

                Init();
                // Clears the laser sweep's shared last position for each new instance.
                KumaloLaserSweep.LastPos = Vector2.Zero;

                if (layer)
                    enemies.Insert(0, this);
                else
                    enemies.Add(this);
            }

            public override void Init()
            {
                base.Init();
            }
            public override void InitBoss()
            {
                huechange = true;
                if (version > 0)
                {
                    version = 4;
                    nextversion = 4;
                    if (player is Savant)
                    {
                        // `switchlava` stays true after this assignment; only `subtype` changes
                        // its value here.
                        subtype = 2;
                        this.switchlava = true;
                    }
                    // `newtype` is set only on upgraded versions, which are also the only ones
                    // whose tentacle frames and health bars read it.
                    newtype = subtype;
                    if (subtype == 0)
                    {
                        // The extra instance goes to the front of `enemies` with subtype 1; this
                        // one faces left and counts one more enemy.
                        new Kumalo(type, 1, position, true);
                        direction = -1;
                        totalenemies++;
                        split = true;
                    }
                    // Each instance moves 20 px along its facing so the pair starts apart.
                    position.X += direction * 20;
                    nokillincrement = true;
                }
                tentacles = new Tentacle[3];
                int[] widths = new int[] { 3, 5, 4 };
                float[] sizes = new float[] { 0.03f, 0.02f, 0.015f };
                int startframe = 0;
                // Selects the tentacle texture column (32 px each) by type: 0 for version 0, then
                // 1, 2 or 3 for upgraded types 0, 1 or 2.
                if (version > 0 && newtype == 0)
                    startframe = 1;
                if (version > 0 && newtype == 1)
                    startframe = 2;
                if (version > 0 && newtype == 2)
                    startframe = 3;
                for (int n = 0; n < 3; n++)
                    tentacles[n] = new Tentacle(GetTentaclePos(n), tex[4],
                        new Rectangle(startframe*32, 0, 23, 16), new Rectangle(startframe*32, 16, 23, 16), new Rectangle(startframe*32, 32, 23, 16),
                        widths[n], sizes[n] + 0.015f, 0.005f, sizes[n], false, true, false);
                // Version 0 gets a plain bar; upgraded types get a coloured name.
                if (version == 0)
                    CreateHealthBar("Kumalo");
                else if (newtype == 0)
                    CreateHealthBar("Kumalo " + Font.Greek(4) + " Yellow", false, 0);
                else if (newtype == 1)
                    CreateHealthBar("Kumalo " + Font.Greek(4) + " Blue", false, 1);
                else if (newtype == 2)
                    CreateHealthBar("Kumalo " + Font.Greek(4) + " Red", false, 0);
                base.InitBoss();
            }
            public override void Spawning()
            {
                spawnframe++;
                if (spawnframe >= 20)
                    spawning = false;
            }
            public override void Death()
            {
                // Only for upgraded versions, on the first call while `deathdelay` is 0 and the
                // body is not yet dead. It drops a health pickup worth 30 for type 2 or 20
                // otherwise, extends its timer by 6000, and raises the player's invincibility to
                // at least 300 frames.
                if (version > 0 && !inDatabase && !dead)
                    if (deathdelay == 0)
                    {
                        if (newtype == 2)
                            new Items.HealthPickup(position, 30).timer += 6000;
                        else
                            new Items.HealthPickup(position, 20).timer += 6000;
                        if (player.invincibilityframes < 300)
                            player.invincibilityframes = 300;
                    }
                base.Death();
            }
        }
        #endregion
    }
}
