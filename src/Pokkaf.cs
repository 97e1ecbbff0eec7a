/*
 * Sets up a multi-version enemy and handles its looping flight sound, its collision sample points
 * and its exit sequence. The constructor picks hitpoints, weapon drop, shot replacement and fire
 * or lightning effects from the version, and in randomized mode from a version raised by one. It
 * starts a "helicopter" sound outside edit mode. Death stops that sound. DeSpawning replaces it
 * with a "sheep" sound whose volume falls to zero over the last 20 ticks.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace kitty
{
    public partial class Main
    {
        public partial class Pokkaf : Enemy
        {
            public Pokkaf(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                version = GetUpgradeVersion(nextversion);
                if (version == 1) huechange = true;
                enemytype = type;
                position = FindSpawnPoint(spawnposition, true);
                // Hitpoints by version: 40, 60, 80, then 85 for version 3, or 70 in Mission mode.
                hitpoints = 40 + version * 20;
                if (version == 3) hitpoints -= 15;
                if (version == 3 && gamemode == GameMode.Mission) hitpoints -= 15;
                direction = 1;
                if (version == 1)
                {
                    weapondrop = 5;
                }
                if (version == 2)
                {
                    weapondrop = brickwidth;
                }
                // Applies to any non-negative weapondrop, including one set before this
                // constructor, and gives it a 30% drop chance.
                if (weapondrop >= 0)
                {
                    weapondroplist = new int[] { weapondrop };
                    dropchance = 30;
                }
                int tempversion = version;
                // Randomized mode uses tempversion, one step higher (capped at 3), for shots and
                // effects. Hitpoints and drops still use the real version.
                if (Randomized && version < 3) tempversion++;
                if (Randomized)
                {
                    // The indices 0 and 1 match the digit prefixes in GetAttackNames: version 3
                    // replaces both attacks, 2 only the second, and 1 only the first.
                    if (tempversion == 3) replacedshots = new int[2] { 0, 1 };
                    else if (tempversion == 2) replacedshots = new int[1] { 1 };
                    else if (tempversion == 1) replacedshots = new int[1] { 0 };
                    dropchance = 30;
                }
                Init();
                // These assignments follow Init() and so are applied over whatever Init leaves.
                // collrect1.Bottom is read after Init as well.
                if (version == 2) lavaimmune = true;
                collisionradius[0] = 40;
                platformCollisionPoint = new Vector2[] { new Vector2(0, collrect1.Bottom) };
                interactWithPerbegs = true;
                perbegHitbox = new Rectangle(-45, -30, 90, 80);
                aurasize *= 3;
                noforbiddenattacks = true;
                if (Randomized)
                {
                    if (tempversion == 1 || tempversion == 3) haslightningeffect = true;
                    if (tempversion == 2 || tempversion == 3) isonfire = true;
                }
                else
                {
                    if (version == 1) haslightningeffect = true;
                    if (version == 2 || version == 3) isonfire = true;
                }
                animdirection = direction;
                // Unlike the base spawn test, this also requires that the spawn point search
                // succeeded (couldnotspawn is false).
                if ((position.Y > 0 && position.Y < playheight && !couldnotspawn) || loopvertically)
                {
                    if (!editmode)
                        helicopter = Sound.Play("helicopter", 0, 0, false, Vector2.Zero, true);
                    if (layer) enemies.Insert(0, this);
                    else enemies.Add(this);
                }
            }
            public bool isTransformed = false;
            public int animationnum = 0;
            public float animationframe = 0;
            float chasespeed = 1f;
            public int animdirection = 0;
            int movedowntime = 0;
            bool collidedthisframe = false;
            bool iswheelcollision = false;
            int bleattime = -1;
            bool isstandardcollision = false;
            bool fluffexploded = false;
            public int platformcollisiontime = 0;
            int fluffregrowtime = 0;
            /// <summary>
            /// Pitch and volume state for the looping flight sound held in helicopter. DeSpawning
            /// reuses that same field for the sheep sound.
            /// </summary>
            float helicopterpitch = -1;
            SoundEffectInstance helicopter;
            int numcollisions = 0;
            List<Fire> fireparticles = new List<Fire>();
            bool shootshots = false;
            public float transformpercent = 0;
            int fluffhp = 0;
            int untransformeddamage;
            bool isonfire;
            bool haslightningeffect;
            int headtuckedtime = 0;
            bool inDrawSpecial = false;

            public override void Init()
            {
                base.Init();
            }
            public override void Spawning()
            {
                spawnframe++;
                if (spawnframe >= 20) spawning = false;
            }
            public override List<Vector2> GetPositionList()
            {
                List<Vector2> total = new List<Vector2>();
                // Samples the perimeters of collrect1 and collrect2 every 2 pixels. Corners appear
                // more than once. With odd widths the x loop stops short of Right, but the y loop
                // still covers that edge.
                int radius = 2;
                for (int x = collrect1.Left; x <= collrect1.Right; x += radius)
                {
                    total.Add(new Vector2(x, collrect1.Top));
                    total.Add(new Vector2(x, collrect1.Bottom));
                }
                for (int y = collrect1.Top; y <= collrect1.Bottom; y += radius)
                {
                    total.Add(new Vector2(collrect1.Left, y));
                    total.Add(new Vector2(collrect1.Right, y));
                }
                for (int x = collrect2.Left; x <= collrect2.Right; x += radius)
                {
                    total.Add(new Vector2(x, collrect2.Top));
                    total.Add(new Vector2(x, collrect2.Bottom));
                }
                for (int y = collrect2.Top; y <= collrect2.Bottom; y += radius)
                {
                    total.Add(new Vector2(collrect2.Left, y));
                    total.Add(new Vector2(collrect2.Right, y));
                }
                return total;
            }
            public override string[] GetAttackNames()
            {
                return new string[] {"0Napalm Fluff",
                                     "1Diffusion Sphere"};
            }
            public override void Death()
            {
                if (helicopter != null) helicopter.Stop();
                base.Death();
            }
            public override void DeSpawning()
            {
                // spawnframe is 20 on the first exit tick. The flight sound is swapped for the
                // sheep sound held in the same field.
                if (spawnframe == 20)
                {
                    if (helicopter != null) helicopter.Stop();
                    helicopter = Sound.Play("sheep", 0.35f, 0, true, position);
                }
                // Every third tick the pitch is reset to RandUnit() * 0.3.
                if (helicopter != null && spawnframe % 3 == 0) helicopter.Pitch = (RandUnit() * 0.3f);
                // From spawnframe 0 down to -20, volume falls linearly. For example -10 gives half
                // of 0.35 times the positional volume multiplier.
                if (helicopter != null && spawnframe <= 0) helicopter.Volume = Sound.GetVolumeMult(position) * ((spawnframe + 20) / 20f) * 0.35f;
                spawnframe--;
                if (spawnframe <= -20)
                {
                    if (helicopter != null) helicopter.Stop();
                    spawning = false;
                }
            }
        }
    }
}
