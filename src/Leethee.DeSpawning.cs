/*
 * Runs the despawn step for this enemy. A non-randomized, non-Dayelo type-0 enemy at version 2
 * dies with a glass sound and a shard, and can hand itself off to a new Pirhibyt that inherits its
 * drops, target flags, colour and score. Every other enemy just runs its spawn countdown
 * backwards.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class Leethee : Enemy
        {
            public override void DeSpawning()
            {
                if (enemytype == 0 && version == 2 && !Randomized && !isDayelo)
                {
                    // The Pirhibyt handoff happens only when hitdamage is below 65530; otherwise
                    // the enemy simply dies.
                    if (hitdamage < 65530)
                    {
                        nextversion = 1;

                        var p = new Pirhibyt(0, 0, position, false);
                        p.willdropweapon = willdropweapon;
                        p.weapondrop = weapondrop;
                        p.weapondrop2 = weapondrop2;
                        p.ammochance = ammochance;
                        p.healthchance = healthchance;
                        p.isTarget = isTarget;
                        p.isMetalTarget = isMetalTarget;
                        p.type = type;
                        p.enemytype = enemytype;
                        p.randomizedcolor = randomizedcolor;
                        p.wasEjectorLeethee = true;

                        // Special objects locked onto this enemy are repointed to the Pirhibyt so
                        // their lock carries over.
                        for (int i = 0; i < specialobjects.Count(); i++)
                        {
                            if (specialobjects[i].lockenemy == this)
                            {
                                specialobjects[i].lockenemy = p;
                            }
                        }

                        nokillincrement = true;
                        // The score is handed to the Pirhibyt and cleared here.
                        p.score = score;
                        score = 0;

                        dead = false;
                    }
                    Death();

                    Sound.Play("glass2", 0.7f, 0, true, position);
                    new PirhibytDeathShard(0,position);

                    spawning = false;
                }
                else
                {
                    if (enemytype == 3 && laserpitch > -1)
                    {
                        // The pitch drops 0.1 per call until it passes -1, and the volume follows
                        // (pitch + 1) * 0.5, so pitch 0 gives half of laservolume and -1 gives
                        // silence.
                        laserpitch -= 0.1f;
                        lasersound.Volume = (laserpitch + 1) * 0.5f * laservolume * Sound.soundvolume;
                    }

                    // Counting down two frames per call ends spawning once spawnframe reaches zero
                    // or below.
                    spawnframe = spawnframe - 2;
                    if (spawnframe <= 0) spawning = false;
                }
            }
        }
    }
}
