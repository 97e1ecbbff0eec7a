/*
 * Builds a ground-planted enemy and runs its death, which for type 1 revives it once into a loose
 * vine form instead of killing it. Unless it is in Mission mode or is type 2, the constructor
 * drops the spawn point pixel by pixel onto terrain. It then raises a counter in terrainnochanges
 * for each pixel of a 41×41 block around that point and records the block in lockedgroundpixels.
 * It sets direction and drop tables, then registers itself in enemies. Death calls
 * ClearLockedGround on every path, then takes one of three branches: a spore burst, the vine
 * revival, or a tentacle burst for an enemy already in vine form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
namespace kitty
{
    public partial class Main : Game
    {
        public partial class Gertar : Enemy
        {
            int animationdirection;
            bool turningaround;
            float animframe;
            bool attached;
            Vector2 attachpoint;
            float attachtime;
            float attachshakeoffpercent;
            public int cannotattachtime = 0;
            int deathexplodedelay = 0;
            bool exploding = false;
            float explodepercent;
            List<Vector2> explodespeeds;
            bool isPlanted;
            List<Vector2> lockedgroundpixels = new List<Vector2>();
            int nocollisiontime;
            int offsetframe;
            Vector2 offset;
            float angle;
            public bool notplantedyet = false;
            public int invincibletime = 0;
            bool onground;
            public int noplatformtime = 0;
            public int popuptimer;
            bool onfire = false;
            bool platformcollided = false;
            List<Tentacle> explosionvines = new List<Tentacle>();
            bool isViney = false;
            public bool flowery = false;
            float random = (float)rand.NextDouble();
            List<Particle> sunparticles = new List<Particle>();
            public bool white = false;
            public bool zombie = false;
            Enemy attachedto;
            int attachedtohitbox;
            public bool spore = false;
            public int sporeface;
            public Fwaffen fwaffen;
            public Gertar(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                // Hard mode with the "VineDead" option always gives the zombie variant. Otherwise,
                // only in Endless, there is a 1-in-256 chance of the flowery variant, because
                // rand.Next(0, 256) returns 0..255. The else-if means the constructor never sets
                // both.
                if (hardmode && hardoptions.Contains("VineDead"))
                {
                    zombie = true;
                    huechange = true;
                }
                else if (gamemode == GameMode.Endless && rand.Next(0, 256) == 0)
                {
                    flowery = true;
                }
                // In Endless, type 1 is downgraded to type 0 five times in six: rand.Next(0, 6)
                // gives 0..5 and only 0 keeps it.
                if (type == 1 && gamemode == GameMode.Endless)
                 {
                     if (rand.Next(0, 6) > 0)
                     {
                         type = 0;
                     }
                 }
                enemytype = type;
                // Type 2 becomes enemytype 0, but the local type stays 2, so the terrain-settling
                // block below is skipped for it.
                if (type == 2) enemytype = 0;
                // The type-1 flag is cleared again in Death when the enemy turns viney.
                if (enemytype == 1) nokillincrement = true;
                position = FindSpawnPoint(spawnposition, true);
                interactWithPerbegs = true;
                perbegHitbox = new Rectangle(-13, -19, 26, 38);
                if (gamemode != GameMode.Mission && type != 2)
                {
                    // count2 counts wraparounds. Each time the downward search passes the bottom
                    // (playheight, or cameray + playheight when looping vertically), it restarts
                    // at the top with a random X in [-200, 200).
                    int count2 = 0;
                    while (!TerrainCheckCamera(position) && count2 < 10)
                    {
                        position.Y++;
                        if((position.Y > playheight && !loopvertically) || (position.Y > cameray + playheight && loopvertically))
                        {
                            if (!loopvertically)
                            {
                                position.Y = 0;
                            }
                            else
                            {
                                position.Y = cameray;
                            }
                            position.X = rand.Next(-200, 200);
                            count2++;
                        }
                    }
                    // After 10 failed wraparounds the constructor returns early. The enemy is then
                    // never added to enemies, locks no pixels and skips Init.
                    if (count2 == 10)
                    {
                        couldnotspawn = true;
                        return;
                    }

                    if (gamemode != GameMode.Mission)
                    {
                        // Covers x and y from -20 to 20, which is 41×41 = 1681 pixels centred on
                        // the spawn point, in camera-relative terrain coordinates.
                        for (int x = -20; x <= 20; x++)
                        {
                            for (int y = -20; y <= 20; y++)
                            {
                                int posy = (int)position.Y + y;
                                int posx = (int)position.X + x - camera;
                                // C# % keeps the sign of a negative operand, so the loop first
                                // lifts posx to zero or above. For example, with playwidth 800, a
                                // posx of -5 becomes 795.
                                while (posx < 0)
                                {
                                    posx += playwidth;
                                }
                                posx = posx % playwidth;
                                // Vertical wrapping happens only in vertical-loop levels.
                                // Elsewhere an out-of-range posy is still recorded in
                                // lockedgroundpixels, but the guard below skips the terrain
                                // counter for it.
                                if (loopvertically)
                                {
                                    while (posy < 0)
                                    {
                                        posy += playheight;
                                    }
                                    posy = posy % playheight;
                                }
                                lockedgroundpixels.Add(new Vector2(posx, posy));
                                if ((posy >= 0 && posy < playheight) || loopvertically)
                                {
                                    // This is an increment, not a flag, so two enemies whose
                                    // blocks overlap each add one to the shared pixels.
                                    terrainnochanges[posy * playwidth + posx]++;
                                }
                            }
                        }

                    }


                }
                // rand.Next(0, 2) is 0 or 1, so direction is -1 or 1.
                direction = rand.Next(0, 2) * 2 - 1;
                animationdirection = direction;
                turningaround = false;
                // The starting animation frame is random in 0..11.
                animframe = rand.Next(0, 12);
                // Type 0 drops weapon 2; type 1 drops weapon 11 with subtype 1.
                if (enemytype == 0)
                {
                    weapondroplist = new int[] { 2 };
                }
                else
                {
                    weapondroplist = new int[] { 11 };
                    weapondropsublist = new int[] { 1 };
                }
                noithirandh = true;
                isPlanted = true;
                DrawOnBottom();
                collisionradius[0] = 18;
                hitpoints = 20;
                offsetframe = 0;
                onfire = false;

                weapondrop = 2;
                dropchance = 30;
                if (enemytype == 1)
                {
                    dropchance = 50;
                }

                replacedshots = new int[1];
                Init();
                // The enemy is registered only when Y lies strictly inside (0, playheight) or the
                // level loops vertically. With layer set it goes to the front of enemies,
                // otherwise to the end.
                if ((position.Y > 0 && position.Y < playheight) || loopvertically)
                {
                    if (layer)
                    {
                        enemies.Insert(0, this);
                    }
                    else
                    {
                        enemies.Add(this);
                    }
                }
                // A single platform collision point sits 4 pixels below the enemy's position.
                platformCollisionPoint = new Vector2[] { new Vector2(0, 4) };
            }
            public override void Init()
            {
                base.Init();
            }
            public override void Spawning()
            {
                spawnframe++;
                // Spawning lasts 20 updates.
                if (spawnframe >= 20)
                {
                    spawning = false;
                }
            }
            public override void Death()
            {
                ClearLockedGround();
                if (spore)
                {
                    // Places 40 particles within 20 px of the enemy and gives each an outward
                    // velocity of v/20. The acceleration is sized so that, applied once per frame
                    // over rand3 frames, it would turn vel3 into (0, -2).
                    for (int i = 0; i < 40; i++)
                    {
                        Vector2 v = AngleToVector(RandAngle()) * new Vector2(20f, 20f) * RandUnit();
                        Vector2 vel3 = v / 20f;
                        int rand3 = rand.Next(20, brickheight);
                        Particle p = new Particle(position + v, vel3, 10, 4f, 0f, Color.White, 
                            Color.White, RandUnit() * 5, rand3, 4);
                        p.acceleration = (new Vector2(0f, -2f) - vel3) / (float)rand3;
                    }
                    Sound.Play("swosh", 1f, 1f, true, position);
                    // This branch returns right after base.Death, skipping the vine and attached
                    // logic below.
                    base.Death();
                    spawnframe = 0;
                    explodepercent = 1f;
                    spawning = false;
                    return;
                }
                else if (enemytype == 1 && !isViney && hitdamage < 65530)
                {
                    // Unless drops are randomized, it forces weapon 11, with subtype 5 for
                    // flowery, 7 for zombie and 0 otherwise.
                    if (!Enemy.Randomized)
                    {
                        weapondrop = 11;
                        if (flowery)
                        {
                            weapondropsub = 5;
                        }
                        else if (zombie)
                        {
                            weapondropsub = 7;
                        }
                        else
                        {
                            weapondropsub = 0;
                        }
                    }
                    aurasize *= 3;
                    // base.Death runs with donotspawnitems forced true, and the caller's previous
                    // value is restored afterwards.
                    bool itemsbefore = donotspawnitems;
                    donotspawnitems = true;
                    base.Death();
                    donotspawnitems = itemsbefore;
                    frame = 0;
                    // From here on the flags set by base.Death are undone so the enemy stays alive
                    // in vine form. Its maximum health triples, so a maximum of 20 would become
                    // 60.
                    nokillincrement = false;
                    isViney = true;
                    isPlanted = false;
                    // This undoes the DrawOnBottom call made in the constructor.
                    RemoveFromBottom();
                    hitpointmax *= 3;
                    hitpoints = hitpointmax;
                    dead = false;
                    spawning = false;
                    delete = false;
                    attachtime = 0;
                    speed.Y = -2;
                    // Emits brickheight particles, fading from green to red, with random speeds of
                    // up to 8.
                    for (int i = 0; i < brickheight; i++)
                    {
                        new Particle(position, AngleToVector(RandAngle()) * RandUnit() * 8, 10, 8.5f, 0, new Color(0, 255, 0), Color.Red,
                            0, rand.Next(20, 40), 4);
                    }
                    // Returning here skips the attached handling and the final base.Death.
                    return;
                }
                else if (isViney)
                {
                    // An enemy already in vine form bursts into six free-hanging tentacles, then
                    // falls through to the normal death below.
                    for (int i = 0; i < 6; i++)
                    {
                        Vector2 speed = new Vector2(0, -1);
                        int addition = 0;
                        if (flowery)
                        {
                            addition = 80;
                        }
                        // Zombie is tested after flowery, so its sprite offset of 112 wins over 80
                        // if both flags are set.
                        if (zombie)
                        {
                            addition = 112;
                        }
                        Tentacle t = new Tentacle(position, whitepixel,
                            new Rectangle(384 + addition, 864, 16, 32), new Rectangle(384 + addition, 832, 16, 32), new Rectangle(384 + addition, 896, 16, 32),
                            7, 0.05f, 0.01f, 0.01f, true, true, false);
                        // Deletion is staggered at 10, 20, …, 60.
                        t.deletetime = i * 10 + 10;
                        t.deletespeed = 1f / 60f;

                        t.freehanging = true;
                        t.width *= 2;
                        for (int j = 0; j < t.speeds.Length; j++)
                        {
                            // Every tentacle segment starts moving upward at (0, -1), plus a
                            // random vector of length 4.
                            t.speeds[j] = speed + AngleToVector(RandAngle()) * 4f;
                        }

                        explosionvines.Add(t);
                    }
                }
                if (attached)
                {
                    // A death while attachtime is still below 1 delays the explosion by 20.
                    if (attachtime < 1) 
                        deathexplodedelay = 20;
                    if (!isFriendly)
                    {
                        // A hostile enemy is flung diagonally upward at (±6, -6) after the
                        // multiply by 6. A friendly one is flung in a random direction at speed 6.
                        speed.X = rand.Next(0, 2) * 2 - 1;
                        speed.Y = -1;
                    }
                    else
                    {
                        speed = AngleToVector(RandAngle());
                    }
                    speed *= 6;
                }
                base.Death();
            }
        }
    }
}
