/*
 * Builds a Leethee enemy: the upgrade version is resolved first, then the type picks colour,
 * hitpoints and weapon drop tables, a random-colour setting may override the colour, and only a
 * successful spawn runs Init and joins the enemies list. Most fields hold state read by other
 * members of the partial class, and here only some get starting values. Spawning counts frames
 * until the entrance ends.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace kitty
{
    public partial class Main
    {
        public partial class Leethee : Enemy
        {
            int gravity = 1;

            List<Vector2> shotlist = new List<Vector2>();

            int traveltime;
            int stoppedtime;
            int traveldirection;
            int nextdirection;
            int shottimer;
            float acceleration;
            bool onground;

            float guardmax;

            bool cannotguard;

            bool provoked;

            int collisionloops;

            Vector2 oldposition;
            Vector2 movementthisframe;

            /// <summary>
            /// Default tint, kept only by an ordinary type 0; every other branch, or the Randomized
            /// setting, replaces it.
            /// </summary>
            public Vector3 color = new Vector3(120, 150, 255);

            int timermax = 2;

            int animationnum;
            int animframe;
            int animtimer;

            int platformtime;
            int colortimer;

            ParticleSp effect;
            int lightningoffset;

            bool flipping;

            /// <summary>
            /// Base countdown; the constructor shifts it by -30 to +29, so 300 becomes 270 to 329,
            /// and the isDayelo case of the last branch starts it at 120 instead.
            /// </summary>
            int timeuntillaser = 300;

            LeetheeTripwire wire;

            int guardtimer;

            float laserpitch = -1;
            float laservolume = 0.4f;
            float prismcolor;
            int fliptimer;

            int lasertimer;
            ParticleSp laser1;
            ParticleSp laser2;
            ParticleSp laser3;
            ParticleSp laser4;
            bool laseractive;
            int laserlength;

            SoundEffectInstance lasersound;
            #region mirror
            SpecialTile mirror;
            float mirrorangle;
            float mirrorpercent;
            int mirrortime;
            float totalenergy;
            int mirrorsoundtimer;
            #endregion
            List<Particle> auraparticles;
            int numlasersideshots;
            bool absorb;
            public Leethee(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                version = GetUpgradeVersion(nextversion);
                // Version 3 overwrites the type argument and forces the last branch, and version 1
                // collapses to 0, so the type branches never see either value.
                if (version == 3)
                {
                    type = 3;
                    replacedshots = new int[2] { 0, 1 };
                }
                else if (version == 1) version = 0;
                noforbiddenattacks = true;
                interactWithPerbegs = true;
                perbegHitbox = new Rectangle(-20, -36, 40, 72);
                position = FindSpawnPoint(spawnposition, true);
                enemytype = type;
                ignorerandomcolor = true;
                if (type == 0)
                {
                    dropchance = 50;
                    weapondrop = 1;
                    // About a 1 in 412 chance outside Mission mode gives a pink tint, a guaranteed
                    // weapon 11 with sub 2 and full ammo, and resets the version to 0, so the
                    // single-item drop list and 18 hitpoints apply.
                    if (rand.Next(0, 412) == 0 && gamemode != GameMode.Mission)
                    {
                        color = new Vector3(255, 128, 255);
                        dropchance = 100;
                        weapondrop = 11;
                        ammodrop = maxammo;
                        weapondropsub = 2;
                        version = 0;
                    }
                    // An upgraded version gets a two-item list and a coin flip between weapons 1
                    // and 4.
                    if (version == 0) weapondroplist = new int[] { weapondrop };
                    else
                    {
                        weapondroplist = new int[] { 1, 4 };
                        if (rand.Next(0, 2) == 0) weapondrop = 4;
                    }
                    // Version 0 gives 18 hitpoints, and version 2 gives 38.
                    hitpoints = 18 + version * 10;
                    if (version > 0) huechange = true;
                }
                else if (type == 1)
                {
                    if (version == 2) color = new Vector3(255, 128, 0);
                    else color = new Vector3(255, 255, 0);
                    dropchance = 40;
                    weapondrop = 5;
                    // Odds: a 20% chance of weapons 5 and 7 together; otherwise 20% of the rest
                    // (16% overall) gives weapon 11 sub 1, which leaves 64% split evenly between 5
                    // and 7.
                    if (rand.Next(0, 2) == 0) weapondrop = 7;
                    if (rand.Next(0, 5) == 0)
                    {
                        weapondrop = 5;
                        weapondrop2 = 7;
                    }
                    else if (rand.Next(0, 5) == 0)
                    {
                        weapondrop = 11;
                        weapondropsub = 1;
                    }
                    weapondroplist = new int[3] { 5, 7, 11 };
                    weapondropsublist = new int[3] { 0, 0, 1 };
                    hitpoints = 18 + version * 10;
                }
                else if (type == 2)
                {
                    weapondrop = 14;
                    dropchance = 50;
                    weapondroplist = new int[1] { weapondrop };
                    if (version > 0) color = new Vector3(40, 40, 40);
                    else color = new Vector3(255, 255, 255);
                    // Version 0 gives 15 hitpoints, and version 2 gives 45.
                    hitpoints = 15 + version * 15;
                    replacedshots = new int[1] { 1 };
                }
                else
                {
                    if (version == 2) color = new Vector3(130, 255, 255);
                    else color = new Vector3(130, 255, 50);
                    dropchance = 40;
                    weapondrop = 9;
                    // Version 3 is fixed at 35; version 0 gives 25 and version 2 gives 45.
                    if (version == 3) hitpoints = 35;
                    else hitpoints = 25 + version * 10;
                    weapondroplist = new int[1] { weapondrop };
                    processoffscreen = true;
                    if (isDayelo) timeuntillaser = 120;
                }
                if (Randomized) color = HSV(GetRandomHue(), 0.8f, 1).ToVector3() * 255;
                // Init and list insertion only happen when spawning succeeded, but the timer,
                // direction and platform point below are set either way.
                if (!couldnotspawn)
                {
                    aurasize = 2;
                    Init();
                    // Assigned after Init so that it replaces the 30 that Init writes.
                    collisionradius[0] = 25;
                    // An enemy placed above or below the play area is not added unless vertical
                    // looping is on; layer puts it at the front of the list instead of the end.
                    if ((position.Y > 0 && position.Y < playheight) || loopvertically)
                    {
                        if (layer) enemies.Insert(0, this);
                        else enemies.Add(this);
                    }
                }
                timeuntillaser += rand.Next(-30, 30);
                // Yields -1 or +1.
                traveldirection = rand.Next(0, 2) * 2 - 1;
                // A point 36 below the origin, which is the bottom edge of the 72-tall
                // perbegHitbox.
                platformCollisionPoint = new Vector2[1] { new Vector2(0, 36) };
            }
            public override void Init()
            {
                collisionradius[0] = 30;
                base.Init();
            }
            public override void Spawning()
            {
                spawnframe++;
                // The entrance lasts 20 Spawning calls.
                if (spawnframe >= 20) spawning = false;
            }
        }
    }
}
