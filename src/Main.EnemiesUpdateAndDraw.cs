/*
 * Moves, updates, removes and draws the enemy and enemy-shot lists of the partial Main game class
 * each frame, and holds circle-collision helpers. UpdateEnemies shifts enemies by the camera
 * movement, then walks the enemies list from the end, choosing per enemy whether to process it. It
 * runs its spawn, death-delay or update steps, sometimes several times per frame, and removes it
 * when it is flagged or leaves the playfield. It then reorders Yolomo entries and updates enemy
 * shots the same backward way. DrawEnemies draws only uncategorised enemies and returns seven
 * layer flags; the DrawEnemies* methods draw those layers, some inside their own sprite batch and
 * shader. The CollisionRadiusEnemy overloads fill default arguments and forward toward one full
 * overload.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Linq;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;

namespace kitty {
    public partial class Main : Game {
        /// <summary>
        /// Does nothing during a big transition. It runs in two phases: enemies first with
        /// updatingprojectiles false, then enemy shots with it true.
        /// </summary>
        private void UpdateEnemies() {
            if (bigtransitionactive) return;
            // Eases the trumpet volume toward zero by 5% of what is left each frame (1.0, 0.95,
            // 0.9025, ...). playtrumpets is cleared here and set again below only while a throne
            // Gehligrukai is still in the list.
            Gehligrukai.trumpetvolume += (0 - Gehligrukai.trumpetvolume) * 0.05f;
            Gehligrukai.playtrumpets = false;

            updatingprojectiles = false;

            // The DoubleEnemy cheat makes the outer loop run twice. The second pass (doubles)
            // skips camera movement and hitboxes, and it skips anything that is not a plain living
            // non-boss, non-bullet enemy.
            int enemyspeedup = 0;
            if (Cheats.Active(Cheat.DoubleEnemy)) enemyspeedup = 1;
            for (int d = 0; d < enemyspeedup+1; d++)
            {
                bool doubles = (d > 0);

                #region Camera Movement
                // Camera movement is applied only in the first pass, so a doubled frame does not
                // shift enemies twice.
                if (!doubles)
                {
                    for (int i = enemies.Count() - 1; i >= 0; i--)
                    {
                        enemies[i].position = AddCameraMovement(enemies[i].position);

                        enemies[i].OnCameraChange(cameramove);
                    }
                }
                #endregion

                // Iterates backwards so RemoveAt(j) does not skip the next entry. The guard below
                // catches updates that removed more than one entry, which leaves j past the end.
                for (int j = enemies.Count() - 1; j >= 0; j--)
                {
                    if (j >= enemies.Count()) continue;

                    if (enemies[j] is Gehligrukai && (enemies[j] as Gehligrukai).throne)
                    {
                        Gehligrukai.playtrumpets = true;
                    }

                    #region Delete Enemy
                    // Entries flagged deleteimmediately are removed before any update and skip the
                    // rest of the loop, including the hitbox display.
                    if (enemies[j].deleteimmediately)
                    {
                        enemies[j].Delete();
                        enemies[j].RemoveFromBottom();
                        enemies.RemoveAt(j);
                        continue;
                    }
                    #endregion

                    bool delete = false;
                    // While a mission start screen is unfinished, no enemy spawns or updates;
                    // delete stays false, so only the hitbox branch can run.
                    if (missionStartScreen == null || missionStartScreen.IsDone())
                    {
                        #region Offscreen
                        // On-screen test: X is compared directly and Y relative to cameray,
                        // against the visible area widened by the process radii. Example:
                        // screenwidth 800 and camerazoom 2 give a visible width of 400, so X must
                        // lie in (-radius, 400 + radius).
                        bool process = (enemies[j].position.X > -enemyprocessradius && enemies[j].position.X < screenwidth / camerazoom + enemyprocessradius
                            && enemies[j].position.Y - cameray > -enemyprocessradiusvert && enemies[j].position.Y - cameray < screenheight / camerazoom + enemyprocessradiusvert);
                        // Enemies above or below the play area, burning, Hixant, flashing damage
                        // colour or friendly are processed even when off-screen.
                        if (enemies[j].position.Y > playheight) process = true;
                        if (enemies[j].position.Y < 0) process = true;
                        if (enemies[j].burntime > 0) process = true;
                        if (enemies[j] is Hixant) process = true;
                        if (enemies[j].damagecolor > 0) process = true;
                        if (enemies[j].isFriendly) process = true;
                        #endregion

                        #region Spawn
                        // A spawnframe of -1 means the spawn has not started. The first processed
                        // frame only sets it to 0, and because of the else chain that frame skips
                        // the death delay and the update.
                        if (enemies[j].spawnframe == -1 && !enemies[j].dead)
                        {
                            enemies[j].spawnframe = 0;
                        }
                        #endregion

                        #region Deathdelay
                        else if (enemies[j].deathdelay > 1)
                        {
                            // Player control is withheld while deathdelay counts down. Example:
                            // from 3, the next frame gives 2 and the one after gives 1, which
                            // resumes sounds, calls Death (except for FortressVirs and
                            // GigaDengrahx) and returns control. Values 0 and 1 fall through to
                            // the normal update.
                            player.control = false;
                            enemies[j].deathdelay--;

                            if (enemies[j].deathdelay == 1)
                            {
                                Sound.ResumeAll();

                                if (!(enemies[j] is FortressVirs) && !(enemies[j] is GigaDengrahx)) enemies[j].Death();

                                player.control = true;
                            }
                        }
                        #endregion

                        #region Update
                        else
                        {
                            #region Logic
                            // Off-screen enemies still update if flagged processoffscreen or
                            // delete, or outside mission mode; otherwise the else branches hide
                            // non-boss enemies unless drawoffscreen is set.
                            if (process || enemies[j].processoffscreen || enemies[j].delete || gamemode != GameMode.Mission)
                            {
                                // In training, enemies wait until the player has control, the
                                // training is cleared, or a Savant player has finished the
                                // transition (transitionpercent == 1).
                                if (!enemies[j].donothing && ((!training || player.control || Training.cleared || player is Savant && Training.transitionpercent == 1)))
                                {
                                    if (!enemies[j].bossinitialized) enemies[j].InitBoss();

                                    // This continue in the doubled pass also skips the delete and
                                    // hitbox steps for this entry; delete is still false at this
                                    // point.
                                    if (doubles && (!enemies[j].isEnemy || enemies[j].isBullet || enemies[j].isBoss || enemies[j].dead)) continue;

                                    // speedup is the number of full Update calls this frame. With
                                    // basespeed 0 an enemy gets one call on even totalframes and
                                    // none on odd ones, so it runs at half rate.
                                    int speedup = enemies[j].basespeed; if (speedup == 0 && totalframes % 2 == 0) speedup = 1;
                                    int loops = GetLoopsInTimeshift(enemies[j].position, false);
                                    // Inside a slowed time area (timestop below 1), a
                                    // zero-basespeed enemy gets one Update every frame instead of
                                    // every other frame.
                                    float timestop = GetSpeedInTimeshift(enemies[j].position, false, out bool faded);
                                    if (timestop < 1 && speedup == 0) speedup = 1;

                                    #region Update Loops
                                    // Tests j against the count each pass because an update can
                                    // shrink the list; loops can exceed 1 inside a time shift.
                                    for (int lo = 0; j < enemies.Count() && lo < loops; lo++)
                                    {
                                        #region Update
                                        // Non-boss enemies are made visible again whenever they
                                        // update; the off-screen branches below hide them again.
                                        if (!enemies[j].isBoss) enemies[j].donotdraw = false;
                                        if (enemies[j].spawning)
                                        {
                                            if (enemies[j].delete)
                                                enemies[j].DeSpawning();
                                            else
                                                enemies[j].Spawning();
                                        }
                                        else
                                        {
                                            // Shot invincibility and burn tick once per loop, not
                                            // once per speedup step.
                                            if (enemies[j].enemyshotinvincibilitytime > 0) enemies[j].enemyshotinvincibilitytime--;
                                            if (enemies[j].burntime > 0) enemies[j].ApplyBurn();
                                            for (int sp = 0; sp < speedup; sp++)
                                            {
                                                // While stoptime lasts (unless freezeimmune), each
                                                // step decrements it. A full Update runs only on
                                                // every 4th frame, or every 2nd frame for bosses and
                                                // version 3; the other frames run only UpdateBase.
                                                if (enemies[j].stoptime > 0 && !enemies[j].freezeimmune)
                                                {
                                                    enemies[j].stoptime--;
                                                    if (frame % 4 == 0 || (frame % 2 == 0 && (enemies[j].isBoss || enemies[j].version == 3)))
                                                    {
                                                        enemies[j].Update();
                                                    }
                                                    else
                                                    {
                                                        // If frame was 0 before UpdateBase, it is put back
                                                        // to 0 afterwards, so a frozen enemy sitting at
                                                        // frame 0 stays there.
                                                        int v = enemies[j].frame;
                                                        enemies[j].UpdateBase();
                                                        if (v == 0) enemies[j].frame = 0;
                                                    }
                                                }
                                                else enemies[j].Update();
                                            }
                                            // Zero speedup still runs UpdateBase once, with the
                                            // same frame-zero rule.
                                            if (speedup == 0)
                                            {
                                                int v = enemies[j].frame;
                                                enemies[j].UpdateBase();
                                                if (v == 0) enemies[j].frame = 0;
                                            }
                                        }
                                        #endregion

                                        #region Death
                                        if (j < enemies.Count())
                                        {
                                            // Enemies flagged diesfromtop die above Y -250, and
                                            // those flagged diesfrombottom die below playheight +
                                            // 50. Version 3 enemies do this only in mission mode.
                                            if ((enemies[j].diesfromtop && enemies[j].position.Y < -250 && (enemies[j].version != 3 || gamemode == GameMode.Mission))
                                                || (enemies[j].diesfrombottom && enemies[j].position.Y > playheight + 50 && (enemies[j].version != 3 || gamemode == GameMode.Mission)))
                                            {
                                                // No exit deaths happen while a Hixant exists or the
                                                // level loops vertically.
                                                if (!Enemy.hixantExists && !loopvertically)
                                                {
                                                    if (!enemies[j].dead && gamemode == GameMode.Mission)
                                                    {
                                                        // On boss levels only bosses count toward
                                                        // killsthisround. Shadow metal, friendly, non-enemy
                                                        // and nokillincrement entries never count.
                                                        if (!bosslevel || enemies[j].isBoss)
                                                        {
                                                            if (!enemies[j].shadowmetal && !enemies[j].isFriendly && enemies[j].isEnemy && !enemies[j].nokillincrement) killsthisround++;
                                                        }
                                                        if (enemies[j].isTarget) lasttarget = enemies[j];
                                                    }
                                                    // The achievement needs a type-1 Yolomo leaving
                                                    // through the bottom on AirshipAssault: version 2 in
                                                    // normal mode or version 3 in hard mode.
                                                    if (enemies[j] is Yolomo && enemies[j].position.Y > playheight && IsLevel(mission, "AirshipAssault") && enemies[j].enemytype == 1)
                                                    {
                                                        if (!hardmode && enemies[j].version == 2 || hardmode && enemies[j].version == 3)
                                                        {
                                                            achievements.Add("captainyolomo", 1);
                                                        }
                                                    }
                                                    // In Endless, an unharmed enemy (hitpoints equal to
                                                    // hitpointmax) that leaves the screen raises
                                                    // enemiesuntilnextwave. Waves divisible by 5 are
                                                    // excluded, so wave 10 gets no increment but wave 11
                                                    // does.
                                                    if (!enemies[j].dead && enemies[j].hitpoints == enemies[j].hitpointmax && !enemies[j].nokillincrement && !enemies[j].isFriendly
                                                        && !enemies[j].isBullet && enemies[j].isEnemy && gamemode == GameMode.Endless && wavenum % 5 != 0) enemiesuntilnextwave++;
                                                    // If the player is controlling the enemy that left,
                                                    // the player dies, unless it is a Virs or Dengrahx.
                                                    if (player.enemycontrolling != null && player.enemycontrolling == enemies[j] && !(player.enemycontrolling is Virs) && !(player.enemycontrolling is Dengrahx))
                                                    {
                                                        player.alive = false;
                                                    }
                                                    // break leaves the update loops at once; the removal
                                                    // happens in the Delete region below.
                                                    delete = true;
                                                    break;
                                                }
                                            }
                                            // An enemy flagged delete is removed only after it has
                                            // finished despawning.
                                            if (enemies[j].delete && !enemies[j].spawning)
                                            {
                                                delete = true;
                                                break;
                                            }
                                        }
                                        #endregion
                                    }
                                    #endregion

                                    // An update may have removed entries, so j is checked again
                                    // before this enemy is touched further.
                                    if (j >= enemies.Count()) continue;
                                }
                                else if (!enemies[j].drawoffscreen && !enemies[j].isBoss) enemies[j].donotdraw = true;
                            }
                            else if (!enemies[j].drawoffscreen && !enemies[j].isBoss) enemies[j].donotdraw = true;
                            #endregion
                        }
                        #endregion
                    }

                    #region Delete
                    // RemoveFromBottom runs before Delete. The removed object keeps
                    // deleteimmediately = true.
                    if (delete)
                    {
                        enemies[j].RemoveFromBottom();
                        enemies[j].Delete();
                        enemies[j].deleteimmediately = true;
                        enemies.RemoveAt(j);
                    }
                    #endregion
                    #region Hitboxes
                    else if (!doubles && j < enemies.Count() && displayhitboxes && !enemies[j].invincible)
                    {
                        // Each collision circle is added as (centre X, centre Y, radius, 2), with
                        // the centre at position plus the matching collisionoffset entry.
                        for (int i = 0; i < enemies[j].collisionradius.Count(); i++)
                            hitboxes.Add(new Vector4(enemies[j].position + enemies[j].collisionoffset[i], enemies[j].collisionradius[i], 2));
                    }
                    #endregion
                }
            }

            #region Yolomo Swapping
            // Repeats until no swap happens. Each Yolomo with a flyingon is moved to an index at
            // or before that entity, so the backward update loop updates the carrier first. If
            // flyingon is not in the list, pos stays 0 and the Yolomo moves to the front.
            if (Yolomo.tryswap)
            {
                Yolomo.tryswap = false;
                bool swapping = true;
                while (swapping)
                {
                    swapping = false;
                    for (int i = 0; i < enemies.Count(); i++)
                    {
                        if (enemies[i] is Yolomo && (enemies[i] as Yolomo).flyingon != null)
                        {
                            Enemy temp = enemies[i];
                            int pos = 0;
                            for (int j = 0; j < enemies.Count(); j++)
                            {
                                if (enemies[j] == (enemies[i] as Yolomo).flyingon) pos = j;
                            }
                            if (i > pos)
                            {
                                enemies[i] = enemies[pos];
                                enemies[pos] = temp;
                                swapping = true;
                            }
                        }
                    }
                }
            }
            #endregion

            // From here on the projectile phase is running.
            updatingprojectiles = true;
            #region Enemy Shots
            // The Laserbeam cheat repeats the shot pass brickheight times. Extra passes touch only
            // player-controlled shots, skip the camera shift, and may emit particles.
            for (int ll = 0; ll < (Cheats.Active(Cheat.Laserbeam) ? brickheight : 1); ll++)
            {
                bool doubles = (ll > 0);
                for (int i = enemyshots.Count() - 1; i >= 0; i--)
                {
                    if (i >= enemyshots.Count()) continue;

                    #region Logic
                    // Yinimro gears that are deleting are not advanced again in the extra passes.
                    if (doubles && ((enemyshots[i] is YinimroGear && (enemyshots[i] as YinimroGear).deleting)
                        || (enemyshots[i] is YinimroHomingGear && (enemyshots[i] as YinimroHomingGear).deleting))) continue;

                    if (!doubles)
                    {
                        #region Normal
                        #region Set Absolute
                        // Stores last frame's absolute position before recomputing it as position
                        // minus the horizontal camera offset.
                        enemyshots[i].positionabsolutelastframe = enemyshots[i].positionabsolute;
                        enemyshots[i].positionabsolute = enemyshots[i].position - new Vector2(camera, 0);
                        #endregion
                        #endregion
                    }

                    int loops;
                    // Time-slow-immune shots update once; others update once per time-shift loop
                    // at their position.
                    if (enemyshots[i].timeslowimmune) loops = 1;
                    else loops = GetLoopsInTimeshift(enemyshots[i].position, false);
                    for (int lo = 0; i < enemyshots.Count() && lo < loops; lo++)
                    {
                        if (i >= enemyshots.Count()) continue;
                        if (doubles && !enemyshots[i].isPlayerControlled) continue;

                        #region Update
                        if (enemyshots[i].noupdate)
                        {
                            enemyshots[i].noupdate = false; // just spawned
                        }
                        else if (!enemyshots[i].delete)
                        {
                            // These static flags are set only around this shot's Update and
                            // cleared right after, so they never leak to the next shot.
                            if (enemyshots[i].isPlayerControlled && player.Powerup(7)) Particle.iceColor = true;
                            if (enemyshots[i].isPlayerControlled && player.Powerup(8)) Particle.fireColor = true;
                            if (enemyshots[i].isPlayerControlled && enemyshots[i].wasReflected) EnemyShot.lastshotreflected = true;
                            enemyshots[i].Update();

                            // In extra Laserbeam passes, each updated shot has a 50% chance
                            // (rand.Next(0, 2) == 0) to emit a white particle.
                            if (doubles && rand.Next(0, 2) == 0) new Particle(enemyshots[i].position, Vector2.Zero, 2, 1, 0, Color.White, Color.White, Main.RandUnit() * 10, rand.Next(5, 9));

                            Particle.iceColor = false;
                            Particle.fireColor = false;
                            EnemyShot.lastshotreflected = false;
                        }
                        #endregion
                    }

                    if (i >= enemyshots.Count()) continue;
                    if (doubles && !enemyshots[i].isPlayerControlled) continue;

                    #region Update Location
                    // barrierpierceframes drops once per pass, so extra Laserbeam passes use it up
                    // faster.
                    enemyshots[i].barrierpierceframes--;

                    // Wraparound shots take the full camera movement; others only shift X by
                    // cameramove and may loop vertically.
                    if (enemyshots[i].wraparound)
                    {
                        if (!doubles) enemyshots[i].position = AddCameraMovement(enemyshots[i].position);
                    }
                    else
                    {
                        if (!doubles) enemyshots[i].position.X += cameramove;

                        #region Loop
                        if (loopvertically)
                        {
                            // Loop is applied, but X is restored so only Y wraps. The Y jump is
                            // also added to both absolute positions so their difference stays
                            // smooth. Example: Y moving from playheight + 5 to 5 shifts both
                            // absolute Y values by the same amount.
                            float storex = enemyshots[i].position.X;
                            float storey = enemyshots[i].position.Y;
                            enemyshots[i].position = Loop(enemyshots[i].position);
                            enemyshots[i].position.X = storex;
                            enemyshots[i].positionabsolute.Y += enemyshots[i].position.Y - storey;
                            enemyshots[i].positionabsolutelastframe.Y += enemyshots[i].position.Y - storey;
                        }
                        #endregion
                    }

                    if (!enemyshots[i].wraparound)
                    {
                        #region Delete
                        // Non-wraparound shots more than 10 units past either horizontal edge of
                        // the play width get OnOffScreenDelete.
                        if (enemyshots[i].position.X < -10 || enemyshots[i].position.X > playwidth + 10) enemyshots[i].OnOffScreenDelete();
                        #endregion
                    }

                    // Shots flagged delete are removed in the same pass, after Delete.
                    if (enemyshots[i].delete)
                    {
                        enemyshots[i].Delete();
                        enemyshots.RemoveAt(i);
                    }
                    #endregion
                    #endregion
                }
            }
            #endregion
        }
        /// <summary>
        /// Returns seven flags: 0 Dayelo, 1 hue change, 2 friendly, 3 top, 4 bottom, 5 shadow
        /// metal, 6 version 3. They tell the caller which layer draws are needed. All flags stay
        /// false during a big transition.
        /// </summary>
        private bool[] DrawEnemies() {
            bool[] layers = new bool[7];
            if (bigtransitionactive) return layers;

            foreach (Enemy c in enemies)
            {
                if (!c.donothing && !c.donotdraw)
                {
                    // In training's last area every drawn, undeleted enemy gets a normal target
                    // marker.
                    if (training && Training.inlastarea && !c.delete)
                    {
                        DrawTarget(spriteBatch, c, c.position + c.targetoffset, false);
                    }
                    else
                    {
                        // A metal target that is also a target alternates every 40 frames: a
                        // normal marker when frame % 80 < 40, an iron marker otherwise. For
                        // example, frame 45 gives 45, which draws the iron marker. A metal target
                        // that is not a target always gets the iron marker.
                        if (c.isTarget && !c.delete && !c.invisible && !c.drawOnBottom && (!c.isMetalTarget || c.frame % 80 < 40))
                        {
                            DrawTarget(spriteBatch, c, c.position + c.targetoffset, false);
                        }
                        else if (c.isMetalTarget && !c.delete && !c.invisible && !c.drawOnBottom)
                        {
                            DrawTarget(spriteBatch, c, c.position + c.targetoffset, true);
                        }
                    }
                    // Only the first matching category applies. Enemies in a layer are left to
                    // their layer's method, and only the rest are drawn directly here.
                    if (c.shadowmetal && !c.shadowmetaldrawoverride) layers[5] = true;
                    else if (c.version == 3) layers[6] = true;
                    else if (c.isDayelo) layers[0] = true;
                    else if (c.isFriendly && !(c is Virs) && !(c is Dengrahx)) layers[2] = true;
                    else if ((c.huechange || Enemy.Randomized) && (!c.ignorerandomcolor || !Enemy.Randomized)) layers[1] = true;
                    else if (c.drawOnTop) layers[3] = true;
                    else if (c.IsDrawnOnBottom()) layers[4] = true;
                    else c.Draw(spriteBatch, enemytexture, shotgraphics, font);
                }
            }
            return layers;
        }
        private void DrawEnemiesInBackground() {
            // Skipped during a big transition or while the mission start screen is unfinished.
            if (bigtransitionactive || (missionStartScreen != null && !missionStartScreen.IsDone())) return;

            // Uses two batches, each with its own shader: enemyEffect for bottom-layer enemies
            // without huechange and enemyEffectH for those with it. Each Begin must stay paired
            // with its End.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix); //Normal

            enemyEffect.Begin(); //Shader
            enemyEffect.CurrentTechnique.Passes[0].Begin();
            // Walks the bottom layer from the end and draws target markers with the same 40-frame
            // metal blinking rule as DrawEnemies.
            for (int h = enemiesbottomlayer.Count() - 1; h >= 0; h--)
            {
                if (enemiesbottomlayer[h].isTarget && !enemiesbottomlayer[h].delete && !enemiesbottomlayer[h].invisible
                    && (!enemiesbottomlayer[h].isMetalTarget || enemiesbottomlayer[h].frame % 80 < 40))
                {
                    DrawTarget(spriteBatch, enemiesbottomlayer[h], enemiesbottomlayer[h].position + enemiesbottomlayer[h].targetoffset, false);
                }
                else if (enemiesbottomlayer[h].isMetalTarget && !enemiesbottomlayer[h].delete && !enemiesbottomlayer[h].invisible)
                {
                    DrawTarget(spriteBatch, enemiesbottomlayer[h], enemiesbottomlayer[h].position + enemiesbottomlayer[h].targetoffset, true);
                }
                if (!enemiesbottomlayer[h].huechange) enemiesbottomlayer[h].Draw(spriteBatch, enemytexture, shotgraphics, font);
            }
            enemyEffect.CurrentTechnique.Passes[0].End();
            enemyEffect.End();

            spriteBatch.End(); //End normal

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix); //Normal
            enemyEffectH.Begin(); //Shader
            enemyEffectH.CurrentTechnique.Passes[0].Begin();
            for (int h = enemiesbottomlayer.Count() - 1; h >= 0; h--)
            {
                if (enemiesbottomlayer[h].huechange) enemiesbottomlayer[h].Draw(spriteBatch, enemytexture, shotgraphics, font);
            }
            enemyEffectH.CurrentTechnique.Passes[0].End();
            enemyEffectH.End();

            spriteBatch.End(); //End normal

            // DrawSpecial runs after both batches have ended, with the camera matrix and true for
            // this bottom-layer call.
            for (int h = enemiesbottomlayer.Count() - 1; h >= 0; h--)
            {
                if (!enemiesbottomlayer[h].donothing) enemiesbottomlayer[h].DrawSpecial(spriteBatch, enemytexture, shotgraphics, cameramatrix, true);
            }
        }
        /// <summary>
        /// The marker size is three quarters of targetsizeoverride, or of aurasize when the
        /// override is 0. Example: aurasize 2 gives 1.5. Nothing is drawn while inDatabase is set.
        /// </summary>
        public static void DrawTarget(SpriteBatch spriteBatch, Enemy current, Vector2 position, bool irontarget) {
            if (inDatabase) return;

            if (current.targetsizeoverride == 0)
            {
                DrawTarget(spriteBatch, current, position, irontarget, current.aurasize * 3f / 4, Vector2.Zero);
            }
            else
            {
                DrawTarget(spriteBatch, current, position, irontarget, current.targetsizeoverride * 3f / 4, Vector2.Zero);
            }
        }
        public static void DrawTarget(SpriteBatch spriteBatch, Enemy current, Vector2 position, bool irontarget, float size, Vector2 offset) {
            // Pulls the size halfway toward 1: 1.5 becomes 1.25, 3 becomes 2.
            size = MathHelper.Lerp(size, 1f, 0.5f);
            int offsety = 0; int ongoing = 4; int offsetoffset = 90;
            // The iron marker reads sprites 320 pixels further right and uses 3 orbiting pieces
            // 120° apart instead of 4 pieces 90° apart.
            if (irontarget) { offsety = 320; ongoing = 3; offsetoffset = 120; }
            // The animation counter is the enemy's frame, or totalframes wrapped to the ushort
            // range when no enemy is given.
            int target = current != null ? current.frame : (int)(totalframes % ushort.MaxValue);
            float target2;
            Color c = Color.White;

            bool last = false;
            // For the last remaining enemy outside boss levels, the colour flashes red on 5 of
            // every 10 frames unless a clean screenshot is taken. It then uses 5 pieces 72° apart
            // and adds a counter-rotating ring 0.4 larger.
            if (!irontarget && !bosslevel && lastenemies == 1) // last enemy
            {
                if (target % 10 < 5 && !IsCleanScreenshot()) c = new Color(1f, 0, 0, 0.5f); // red
                ongoing = 5;
                offsetoffset = 72;
                last = true;
                spriteBatch.Draw(particlegraphics, position + offset, new Rectangle(213 + offsety, 129, 62, 62), c,
                    target / 23f * -2, new Vector2(31, 31), size + 0.4f, SpriteEffects.None, 0);
            }

            // The label above the marker is skipped in edit mode and for the last enemy, which
            // gets its own labels below.
            if (!editmode && !last)
            {
                if (!irontarget) spriteBatch.Draw(particlegraphics, new Vector2((int)position.X, (int)(position.Y - size * 32 - 4)) + offset, new Rectangle(800, 148, 80, 28), c,
                        0, new Vector2(40, 25), 1f, SpriteEffects.None, 0);
                else spriteBatch.Draw(particlegraphics, new Vector2((int)position.X, (int)(position.Y - size * 32 - 4)) + offset, new Rectangle(800, 180, 80, 28), c,
                        0, new Vector2(40, 25), 1f, SpriteEffects.None, 0);
            }
            // The main ring turns by target/23 radians, while the last-enemy ring turns by twice
            // that in the opposite direction.
            spriteBatch.Draw(particlegraphics, position + offset, new Rectangle(213 + offsety, 129, 62, 62), c,
                target / 23f, new Vector2(31, 31), size, SpriteEffects.None, 0);
            for (int i = 0; i < ongoing; i++)
            {
                // Each piece's angle is target/18 radians plus its slot spacing. Its distance
                // switches between 25 and 15 every 20 frames (target 25 gives 25 % 40 = 25, so
                // 15). The last enemy adds 10, and the result is scaled by size.
                target2 = (float)target / 18 + MathHelper.ToRadians(i * offsetoffset); //Set the angle value
                float distance;
                if (target % 40 >= 20) distance = 15;
                else distance = 25;
                if (last) distance += 10;
                spriteBatch.Draw(particlegraphics, position + Main.AngleToVector(target2) * distance * size + offset, new Rectangle(213 + offsety, 193, 62, 62), c,
                        target2, new Vector2(31, 31), size, SpriteEffects.None, 0);
            }

            if (last)
            {
                // The last-enemy labels sit 15 and 1 units above the ring's top edge, which is
                // size * 32 above the position.
                spriteBatch.Draw(particlegraphics, new Vector2((int)position.X, (int)(position.Y - size * 32 - 15)) + offset, new Rectangle(797, 209, 90, 19), c,
                        0, new Vector2(45, 25), 1f, SpriteEffects.None, 0);
                spriteBatch.Draw(particlegraphics, new Vector2((int)position.X, (int)(position.Y - size * 32 + 1)) + offset, new Rectangle(800, 161, 80, 14), c,
                        0, new Vector2(40, 25), 1f, SpriteEffects.None, 0);
            }
        }
        private void DrawEnemyShots() {
            // No enemy shots are drawn during an Orzinav cutscene; the layer methods below skip
            // the same way.
            if (CutsceneMaster is Orzinav) return;

            foreach (EnemyShot c in enemyshots)
            {
                c.Draw(spriteBatch, enemytexture, shotgraphics);
            }
        }
        private void DrawEnemiesHueChange() {
            foreach (Enemy c in enemies)
            {
                // Hue-change enemies are drawn unless they are bottom-layer or friendly. Shadow
                // metal ones are drawn only if they are Kumalo or have the draw override. During
                // an Orzinav cutscene only Orzinav itself is drawn.
                if ((c.huechange || Enemy.Randomized) && (!c.ignorerandomcolor || !Enemy.Randomized) && !c.donotdraw && !c.IsDrawnOnBottom() && !c.isFriendly && (!c.shadowmetal || c is Kumalo || c.shadowmetaldrawoverride))
                {
                    if (!(CutsceneMaster is Orzinav) || c is Orzinav) c.Draw(spriteBatch, enemytexture, shotgraphics, font);
                }
            }
        }
        private void DrawEnemiesDayelo() {
            if (CutsceneMaster is Orzinav) return;

            foreach (Enemy c in enemies)
            {
                if (c.isDayelo && !c.donotdraw) c.Draw(spriteBatch, enemytexture, shotgraphics, font);
            }
        }
        private void DrawEnemiesFriendly() {
            if (CutsceneMaster is Orzinav) return;

            foreach (Enemy c in enemies)
            {
                if (c.isFriendly && !c.donotdraw && !(c is Virs) && !(c is Dengrahx)) c.Draw(spriteBatch, enemytexture, shotgraphics, font);
            }
        }
        private void DrawEnemiesShadowMetal() {
            if (CutsceneMaster is Orzinav) return;

            foreach (Enemy c in enemies)
            {
                if (c.shadowmetal && !c.shadowmetaldrawoverride && !c.donotdraw) c.Draw(spriteBatch, enemytexture, shotgraphics, font);
            }
        }
        private void DrawEnemiesDelta() {
            if (CutsceneMaster is Orzinav) return;

            foreach (Enemy c in enemies)
            {
                // Version 3 enemies drawn here exclude shadow metal ones unless their draw
                // override is set.
                if (c.version == 3 && !c.donotdraw && (!c.shadowmetal || c.shadowmetaldrawoverride)) c.Draw(spriteBatch, enemytexture, shotgraphics, font);
            }
        }
        /// <summary>
        /// Draws top-layer enemies inside a batch with enemyEffect, then runs their DrawSpecial
        /// with false after the batch ends, except for Aekros.
        /// </summary>
        private void DrawEnemiesTopLayer() {
            if (CutsceneMaster is Orzinav) return;

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix); //Normal

            enemyEffect.Begin(); //Shader
            enemyEffect.CurrentTechnique.Passes[0].Begin();
            foreach (Enemy c in enemies)
            {
                if (c.drawOnTop && !c.donotdraw && !c.donothing) c.Draw(spriteBatch, enemytexture, shotgraphics, font);
            }
            enemyEffect.CurrentTechnique.Passes[0].End();
            enemyEffect.End();

            spriteBatch.End(); //End normal

            foreach (Enemy c in enemies)
            {
                if (c.drawOnTop && !c.donotdraw && !c.donothing && !(c is Aekros)) c.DrawSpecial(spriteBatch, enemytexture, shotgraphics, cameramatrix, false);
            }
        }
        #region Collisions
        /// <summary>
        /// Circle-rectangle overlap test. It rejects when the centre is farther than half-size plus
        /// radius on either axis, and accepts when it lies within the half-size on either axis.
        /// Otherwise it checks the squared distance to the corner. Half-sizes use integer division.
        /// Example: rect centre (50,50), size 40x40, circle at (75,75) with radius 8: distances
        /// (25,25) pass the first test and fail the second, and 5² + 5² = 50 ≤ 64, so they overlap.
        /// </summary>
        static private bool CollisionAABB(Rectangle rect, Vector2 position, float radius) {
            Vector2 cirDist;
            cirDist.X = Math.Abs(position.X - rect.Center.X);
            cirDist.Y = Math.Abs(position.Y - rect.Center.Y);

            if (cirDist.X > (rect.Width / 2 + radius)) return false;
            if (cirDist.Y > (rect.Height / 2 + radius)) return false;

            if (cirDist.X <= (rect.Width / 2)) return true;
            if (cirDist.Y <= (rect.Height / 2)) return true;

            float cornerDistance_sq = (float)(Math.Pow(cirDist.X - rect.Width / 2, 2) +
                Math.Pow(cirDist.Y - rect.Height / 2, 2));
            if (cornerDistance_sq <= (radius * radius)) return true;

            return false;
        }
        /// <summary>
        /// The overload chain fills hitintensity 1, hitdistort true, a null source and finally a
        /// null Type before reaching the full overload.
        /// </summary>
        public static DamageRet CollisionRadiusEnemy(Vector2 position, int radius, int damage, int shotid, int[] shottype, bool piercedefense = false,
            float knockback = 1, Vector2 knockbackdir = default(Vector2))
        {
            return CollisionRadiusEnemy(position, radius, damage, shotid, shottype, piercedefense, knockback, knockbackdir, 1, true, (Enemy)null);
        }
        /// <summary>
        /// Takes a source enemy but keeps the default hit intensity 1 and distortion on.
        /// </summary>
        public static DamageRet CollisionRadiusEnemy(Vector2 position, int radius, int damage, int shotid, int[] shottype, bool piercedefense,
            float knockback, Vector2 knockbackdir, Enemy source)
        {
            return CollisionRadiusEnemy(position, radius, damage, shotid, shottype, piercedefense, knockback, knockbackdir, 1, true, source);
        }
        public static DamageRet CollisionRadiusEnemy(Vector2 position, int radius, int damage, int shotid, int[] shottype, bool piercedefense, 
            float knockback, Vector2 knockbackdir, float hitintensity, bool hitdistort = true)
        {
            return CollisionRadiusEnemy(position, radius, damage, shotid, shottype, piercedefense, knockback, knockbackdir, hitintensity, hitdistort, (Enemy)null);
        }
        /// <summary>
        /// Last step in the shown chain; it adds only the null Type argument.
        /// </summary>
        public static DamageRet CollisionRadiusEnemy(Vector2 position, int radius, int damage, int shotid, int[] shottype, bool piercedefense, 
            float knockback, Vector2 knockbackdir, float hitintensity, bool hitdistort, Enemy source)
        {
            return CollisionRadiusEnemy(position, radius, damage, shotid, shottype, piercedefense, knockback, knockbackdir, hitintensity, hitdistort, source, (Type)null);
        }
        #endregion
    }
}
