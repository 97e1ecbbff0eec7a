/*
 * Builds the Fortress Virs boss in one of two starting states. It loads its four textures and two
 * effects, sets its fixed immunities and resistances, and makes its health bar through Init. It
 * also creates three flag tentacles, chooses its music and adds itself to the enemy list. It then
 * either starts already opened up with the core dead, or moves the player's spawn point to the
 * right when it is the only enemy. Spawning then counts spawnframe up to 20 before the fight
 * proper runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace kitty
{
    public partial class Main
    {
        public partial class FortressVirs : Enemy
        {
            Texture2D[] tex;
            float legposition = -0.5f;
            float armrotationfront;
            float armrotationback;
            float armheightfront;
            float flagdeploypercent = -1;
            float spearrotation;
            int movementdirection;
            int gundelay = 1;
            float gatepercent;
            int numenemiestospawn;
            int enemiesspawned;
            int legshotid;
            int spearshotid;
            float fortresspercent = 1;
            int walknextframe;
            public Attack attack;
            public int attacktimer;
            int flagnum;
            List<Tentacle> flags;
            int playershotdelay;
            bool charginglaser = false;
            int laserchargetime = 0;
            bool secondphase;
            int aistep;
            int aistepphase2;
            public bool riding;
            float guntarget;
            float insidepercent;
            public int fortresstimer;
            SoundEffectInstance legsound;
            SoundEffectInstance armsoundl;
            SoundEffectInstance armsoundr;
            SoundEffectInstance insidesound;
            float armsoundlpercent;
            float armsoundrpercent;
            float gunkickbackpercent;
            Vector2 gunoffset;
            bool faceBroken;
            bool isInside;
            bool insidefade;
            Effect fx;
            Effect lightfx;
            FortressVirsCrystal core;
            bool glassbroken;
            float glassbreakpercent;

            bool corecutscene;
            int corecutscenetimer;
            int playershotnum;
            public float jumpcharge;
            float neutralypos;

            bool lancehit;
            float lanceshake;

            float finishingmovepercent;
            float lancelightningpercent;
            float lancelightningdelay;
            public float disintegrationpercent;
            public bool raisespear;
            public bool shotrathiscycle;

            public static bool initspawner;
            public static float spawningdelay;
            public static float spawninglastpos;
            public static int numspawned;
            public FortressVirs(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                // The superpopper level forces nextversion to 4 before it is turned into a version
                // below.
                if (IsLevel(mission, "superpopper"))
                    nextversion = 4;
                // An inDatabase instance returns here, before anything is loaded or added to
                // enemies, so its fields keep their declared defaults (legposition -0.5,
                // flagdeploypercent -1, fortresspercent 1).
                if (inDatabase)
                    return;
                version = GetUpgradeVersion(nextversion);
                // Any nonzero upgrade version becomes 4, so Init only ever sees 0 or 4 when it
                // picks the health bar name.
                if (version > 0)
                    version = 4;
                enemytype = type;
                // The X position is measured from the right edge of the current view, because the
                // camera offset is added; Y starts at neutralypos, 360 above the bottom.
                position.X = playwidth - 500 + camera;
                neutralypos = playheight - 360;
                position.Y = neutralypos;
                tex = new Texture2D[4];
                tex[0] = Content.Load<Texture2D>("bosses/fortressvirs");
                tex[1] = Content.Load<Texture2D>("bosses/fortressvirs2");
                tex[2] = Content.Load<Texture2D>("bosses/fortressvirs-core");
                tex[3] = Content.Load<Texture2D>("bosses/fortressvirs3");
                fx = Content.Load<Effect>("fortressfx");
                lightfx = Content.Load<Effect>("fortresslightfx");
                processoffscreen = true;
                hitpoints = 1000;

                direction = -1;
                diesfrombottom = false;
                diesfromtop = false;
                immunetostomp = true;
                drawOnTop = true;
                freezeimmune = true;


                // This replaces the declared -0.5; the inside-start branch below resets it to 0.
                legposition = 0.5f;
                initspawner = true;

                armrotationback = -MathHelper.PiOver2 - 0.1f;
                armrotationfront = 0.05f;
                flagdeploypercent = 0;
                burnresistant = true;
                Init();
                // The combo drain is halved after Init and the threshold becomes its complement,
                // so a drain of 0.2 becomes 0.1 with a threshold of 0.9.
                bosscombothresholddrain /= 2f;
                bosscombothreshold = 1 - bosscombothresholddrain;

                flags = new List<Tentacle>();
                for (int a = 0; a < 3; a++)
                {//make tentacles way off-screen so they don't appear on start
                    flags.Add(new Tentacle(position + new Vector2(10000, 0), tex[0], new Rectangle(19, 497, 56, 10), Rectangle.Empty, Rectangle.Empty, 11, 0.02f, 0.0003f, 0.01f, false, false, true));
                    // Each tentacle's particle is taken out of particle3d as soon as it is made,
                    // so that shared list does not handle these three; the boss keeps them in
                    // flags.
                    particle3d.Remove(flags[a].particle);
                }
                flags[0].particle.blendmode = SpriteBlendMode.AlphaBlend;
                flags[1].particle.blendmode = SpriteBlendMode.AlphaBlend;
                flags[2].particle.blendmode = SpriteBlendMode.AlphaBlend;

                // enemies is counted before this boss is added, so zero means it is the first
                // enemy. The song plays at once if song 6 is already current; otherwise, outside
                // custom levels, it is only preloaded. The superpopper level skips both.
                if (Sound.currentsong == 6 && enemies.Count() == 0 && !IsLevel(mission, "superpopper"))
                    Sound.MusicPlay(6, 1, 1, true, 240);
                else if (!customlevel && enemies.Count() == 0 && !IsLevel(mission, "superpopper"))
                    Sound.MusicPreLoad(6, 1, 300, 300, 1f);

                // With layer set, the boss goes to the front of enemies instead of the end.
                if (layer)
                    enemies.Insert(0, this);
                else
                    enemies.Add(this);
                DrawOnBottom();

                // The inside start hides the fortress shell, takes control from the player and
                // marks the core dead and fully shattered. core is used only after LoadInside and
                // before UpdateInside. spawnframe 19 means a single Spawning call finishes
                // spawning.
                if ((Checkpoint.name == "RobotFight" && player.enemycontrolling == null) || IsLevel(mission, "superpopper"))
                {
                    fortresspercent = 0;
                    player.control = false;
                    LoadInside();
                    insidepercent = 1;
                    core.hitpoints = 0;
                    core.dead = true;
                    core.shatterpercent = 1;
                    legposition = 0;
                    spawnframe = 19;
                    UpdateInside();
                    missionStartScreen.End();
                    endlesstimer.stop = false;
                }
                else if (enemies.Count() == 1)
                {
                    endlesstimer.stop = true;
                    if (mission == lastmission)
                    {
                        player.position.X += 1300;
                        player.SetSpawnPosition(player.position);
                    }
                    else
                    {
                        player.position.X += 800;
                        player.SetSpawnPosition(player.position);
                    }
                }
            }
            public override void Init()
            {
                base.Init();
                if (version == 0)
                    CreateHealthBar("Fortress Virs", false, 0);
                else
                    CreateHealthBar("Stronghold Virs", false, 0);
            }
            /// <summary>
            /// spawnframe counts up once per call and spawning ends when it reaches 20, so a boss
            /// that starts at 19 finishes on the next call.
            /// </summary>
            public override void Spawning()
            {
                spawnframe++;
                if (spawnframe >= 20)
                    spawning = false;
            }
        }
    }
}
