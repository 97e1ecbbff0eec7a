/*
 * Sets up and tears down a boss enemy whose upgraded version starts dead and invincible. The
 * constructor picks textures, hit points and orb health from the upgrade version, calls Init, and
 * then puts the boss at the front or the end of enemies. Death and DeSpawning both stop the servo
 * sound instance and drop it. Outside the database, DeSpawning also clears the brain, every
 * Gertar, linked special objects and, outside marathon mode, item pickups. It then switches a
 * living boss into its Dead action and runs one Update.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System.Windows.Forms;
using Color = Microsoft.Xna.Framework.Graphics.Color;
namespace kitty
{
    public partial class Main
    {
        public partial class Vaerzet : Enemy
        {
            public Texture2D[] tex;
            float angle;
            float targetangle;
            Vector2 orbpos;
            Vector2 orbtarget;
            float orbangle;
            float orbangletarget;

            /// <summary>
            /// Orb health ceiling: 150 by default, raised to 300 in the constructor for upgraded
            /// versions.
            /// </summary>
            int orbmaxhp = 150;
            Vector2 headpos;
            Vector2 headtarget;
            Action action;
            int actiontimer;
            int orbhp;
            int orbregentime;
            SpecialTile platform;
            Vector2 platformmove = Vector2.Zero;
            float platformangle;
            int attacks;
            float dirfloat;
            float dashlen;
            int lastvinedir;
            int numvines;
            bool tailextend = true;
            bool didwhipattack;
            int orbnotkilledtime;
            float orbregenanimation;
            byte orbhitflash;
            /// <summary>
            /// Sound instance kept across steps; Death and DeSpawning stop it and set it to null.
            /// </summary>
            SoundEffectInstance servo;
            float servovolume;
            float bodyanimation;
            float headangle;
            float headangletarget;
            bool headextend;
            public float deadpercent;
            public float blackpercent;
            public VaerzetBrain brain;
            public bool regenstarted;
            int numextraattacks;
            bool secondcycle;
            Player tplayer;
            public Texture2D GetWeaponTexture()
            {
                return tex[0];
            }
            public static Texture2D GetWeaponTextureStatic(bool dead)
            {
                if (dead)
                {
                    return Content.Load<Texture2D>("bosses\\bugdead");
                }
                return Content.Load<Texture2D>("bosses\\bug");
            }
            public Vaerzet(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                enemytype = type;
                position = FindSpawnPoint(spawnposition, true);
                // Any upgrade above 0 becomes 4, so only versions 0 and 4 occur: version 0 loads
                // one texture and version 4 loads two.
                version = GetUpgradeVersion(nextversion);
                if (version > 0)
                {
                    version = 4;
                }
                if (version == 0)
                {
                    tex = new Texture2D[1];
                    tex[0] = Content.Load<Texture2D>("bosses/bug");
                }
                else
                {
                    tex = new Texture2D[2];
                    tex[0] = Content.Load<Texture2D>("bosses/bugdead");
                    tex[1] = Content.Load<Texture2D>("bosses/braintentacles");
                }
                processoffscreen = true;
                actiontimer = 200;
                // Version 0 gets 400 + 150 = 550 hit points; version 4 gets 400 + 480 = 880.
                hitpoints = 400 + version * 120;
                if (version == 0)
                {
                    hitpoints += 150;
                }
                direction = -1;
                // In the database the boss gets direction 1 and is moved 50 units left.
                if (inDatabase)
                {
                    direction = 1;
                    position.X -= 50f;
                }
                if (version > 0)
                {
                    orbmaxhp = 300;
                    attacks++;
                }
                orbhp = orbmaxhp;
                orbregenanimation = 1f;
                shadowmetalguardinsteadofimmune = true;
                Init();
                DrawOnBottom();
                // Upgraded versions begin in the Dead action, fully dark, with 10% defense,
                // invincible and with orbregenanimation at 0.
                if (version > 0)
                {
                    deadpercent = 1f;
                    action = Action.Dead;
                    orbregenanimation = 0f;
                    blackpercent = 1f;
                    defensepercent = 0.1f;
                    invincible = true;
                }
                // With layer set, the boss goes to index 0 of enemies instead of the end.
                if (layer)
                {
                    enemies.Insert(0, this);
                    return;
                }
                enemies.Add(this);
            }
            public override void Init()
            {
                base.Init();
            }
            bool spawnedfromhixant;
            public override void InitBoss()
            {
                // The health bar is created, and spawnedfromhixant set, only when HixantExists()
                // is false.
                if (!HixantExists())
                {
                    CreateHealthBar("Vaerzet");
                    spawnedfromhixant = true;
                }
                base.InitBoss();
            }
            public override void Spawning()
            {
                // spawning ends once spawnframe reaches 20.
                spawnframe++;
                if (spawnframe >= 20)
                {
                    spawning = false;
                }
            }
            public override void Death()
            {
                // In the database, a dead boss is set back to Walk before the base death runs.
                if (inDatabase && action == Action.Dead)
                {
                    action = Action.Walk;
                }
                if (servo != null)
                {
                    servo.Stop();
                    servo = null;
                }
                base.Death();
            }
            public override void DeSpawning()
            {
                if (inDatabase && brain != null)
                {
                    brain.deleteimmediately = true;
                    brain = null;
                }
                if (servo != null)
                {
                    servo.Stop();
                    servo = null;
                }
                // BossDespawning runs only for a living boss. A boss that is still spawning and
                // not dead returns before any cleanup.
                if (action != Action.Dead)
                {
                    BossDespawning();
                }
                if (spawning && action != Action.Dead)
                {
                    return;
                }
                if (!inDatabase)
                {
                    headpos = Vector2.Zero;
                    orbpos = Vector2.Zero;
                    if (brain != null)
                    {
                        brain.deleteimmediately = true;
                        brain = null;
                    }
                    // Every Gertar in enemies is marked for immediate deletion.
                    for (int i = 0; i < enemies.Count<Enemy>(); i++)
                    {
                        if (enemies[i] is Gertar)
                        {
                            enemies[i].deleteimmediately = true;
                        }
                    }
                    spawning = true;
                    if (action != Action.Dead)
                    {
                        // The loop runs backward so RemoveAt does not skip the element after a
                        // removed one.
                        for (int i = specialobjects.Count<SpecialTile>() - 1; i >= 0; i--)
                        {
                            if (specialobjects[i].link == this)
                            {
                                specialobjects.RemoveAt(i);
                            }
                        }
                        if (!marathonmode)
                        {
                            for (int j = 0; j < Items.itempickups.Count<Items.Pickup>(); j++)
                            {
                                Items.itempickups[j].delete = true;
                            }
                        }
                        // A living boss is turned dead: levelendtimer is cut by 230, deadpercent
                        // starts at 0.15, and actiontimer is 180, or 230 for upgraded versions.
                        levelendtimer -= 230;
                        action = Action.Dead;
                        deadpercent = 0.15f;
                        actiontimer = 180;
                        if (version > 0)
                        {
                            actiontimer += 50;
                        }
                        angle = 0f;
                        orbregenanimation = 0f;
                        // direction becomes −1 when the screen x (position plus camera) is past
                        // half the play width, otherwise 1; dirfloat holds the opposite sign.
                        if (position.X + camera > (float)(playwidth / 2))
                        {
                            direction = -1;
                        }
                        else
                        {
                            direction = 1;
                        }
                        dirfloat = (float)(-(float)direction);
                    }
                    // Update runs once at the end, whether or not the boss was already dead.
                    Update();
                }
            }
        }
    }
}
