/*
 * Runs the per-frame update and drawing of the player's projectiles, and provides static helpers
 * for remaining-shot counts, shot IDs, repetition-based damage decay, weapon and combo display
 * names, and endless-mode setup. UpdatePlayerShots walks playershots backwards. It counts down
 * each shot's framesuntilshot, steps active shots through terrain collision and Update, and
 * removes deleted ones. With the Laserbeam cheat it calls itself brickheight more times with
 * onlyupdatecheatlasers set, so laser-format shots move further and leave trail particles. During
 * the update, the static flags Particle.iceColor and Particle.fireColor are set for each shot and
 * cleared at the end. SetWeaponDecay fills a ring buffer of sorted shot-type sets that GetDecay
 * counts matches against, so ClearWeaponDecay must fill that buffer first.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// onlyupdatecheatlasers selects the extra Laserbeam-cheat pass, which only touches
        /// laser-format shots and never moves shots with the camera or decrements countdowns.
        /// numupdate is the index of that extra pass and is only used to trigger stream culling on
        /// pass 40.
        /// </summary>
        public void UpdatePlayerShots(bool onlyupdatecheatlasers, int numupdate = 0)
        {
            // Set for the whole pass and cleared at the end. Each recursive cheat pass sets and
            // clears it itself, so it is already false when the outer call reaches its remaining
            // steps.
            updatingprojectiles = true;
            PlayerShot.playedsound = false;
            PlayerShot a; //current PlayerShot
            // Counts shots scheduled for detonation in this pass, so their detonations can be
            // staggered.
            int numdetonated = 0;
            // Culling happens when the melee input state equals push, on every 50th frame while
            // inDatabase is set, or on the 41st cheat pass (numupdate 40), which only occurs when
            // brickheight exceeds 40.
            bool shouldculstream = input.Melee() == input.push ||
                Main.inDatabase && frame % 50 == 0 || numupdate == 40;
            // Iterates from the end so that RemoveAt(i) only shifts entries that have already been
            // visited.
            for (int i = playershots.Count - 1; i >= 0; i--)
            {
                // Re-checks the bound because the list can shrink while the loop runs; an index
                // that is no longer valid is skipped.
                if (i < playershots.Count)
                {
                    a = playershots[i];
                    // Cleared per shot so one shot's elemental colouring does not carry over into
                    // the next shot's particles.
                    Particle.iceColor = false;
                    Particle.fireColor = false;
                    bool laserformat = false;
                    // A shot becomes laser-format only when Powerup(7), Powerup(8) or the
                    // Laserbeam cheat is on, and only when it is not one of these types with its
                    // held-object field set. Whip, AstralBlade, AstralDrill and ExchikkaliburArrow
                    // are also on the exception list below. For those types the checks here
                    // therefore only decide whether the ice/fire particle flags get set, never
                    // whether laserformat ends up true.
                    if (player.Powerup(7) || player.Powerup(8) ||
                        Cheats.Active(Cheat.Laserbeam)) //other weapons where they are laserbeams
                    {
                        if (!(playershots[i] is Whip && (playershots[i] as Whip).e != null)) //whip has form if enemy caught in it
                        {
                            if (!(playershots[i] is UnderworldFire && (playershots[i] as UnderworldFire).e != null)) //underworld fire has form if enemy caught on it
                            {
                                if (!(playershots[i] is AccursedClaw && (playershots[i] as AccursedClaw).e != null))
                                {
                                    if (!(playershots[i] is ProfaneEdict && (playershots[i] as ProfaneEdict).e != null))
                                    {
                                        if (!(playershots[i] is AstralBlade && (playershots[i] as AstralBlade).arikan != null)) //faster astral blade/drill have forms when thrown
                                        {
                                            if (!(playershots[i] is AstralDrill && (playershots[i] as AstralDrill).arikan != null))
                                            {
                                                if (!(playershots[i] is ExchikkaliburArrow && (playershots[i] as ExchikkaliburArrow).enemy != null))
                                                {
                                                    // The ice and fire flags stay set for the rest of
                                                    // this shot's update, so the particles it spawns
                                                    // this frame are tinted.
                                                    laserformat = true;
                                                    if (player.Powerup(7))
                                                    {
                                                        Particle.iceColor = true;
                                                    }
                                                    if (player.Powerup(8))
                                                    {
                                                        Particle.fireColor = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (laserformat)
                    {
                        // These types are never laser-format, whatever the powerups or cheat
                        // state.
                        if (a is SavantWindow || a is Drill || a is Sword || a is AstralBlade ||
                            a is AstralDrill || a is SavantKick ||
                            a is PlayerReflector || a is Whip || a is Shoryuken ||
                            a is ExchikkaliburWeapon || a is Satan || a is SavantCutsceneSpellCircle || a is SavantHat ||
                            a is ExchikkaliburArrow || a is GodLaser) //exceptions
                        {
                            laserformat = false;
                        }
                    }
                    // nolaser overrides everything above.
                    if (a.nolaser)
                    {
                        laserformat = false;
                    }
                    bool resetupdated = false;
                    // A shot is active once its countdown has gone negative, or when it is marked
                    // for deletion so it can be removed. In the cheat pass only laser-format shots
                    // qualify.
                    if ((a.framesuntilshot < 0 || a.delete) && (!onlyupdatecheatlasers || laserformat))
                    {
                        // noupdate skips exactly one update and is consumed. In a normal pass the
                        // shot is still shifted by cameramove so it keeps scrolling with the view.
                        if (a.noupdate)
                        {
                            a.noupdate = false;
                            if (!onlyupdatecheatlasers)
                            {
                                a.position.X += cameramove;
                                a.position2.X += cameramove;
                            }
                        }
                        else
                        {
                            // Stores the previous camera-relative position before recomputing it.
                            // positionabsolute is position with camera subtracted on X.
                            a.positionabsolutelastframe = a.positionabsolute;
                            a.positionabsolute = a.position - new Vector2(camera, 0);
                            // The bound is re-evaluated on every test from positionabsolute plus
                            // camera, so the number of sub-steps can change if Update moves the
                            // shot. Each sub-step does its own terrain check and Update.
                            for (int o = 0; o < GetLoopsInTimeshift(a.positionabsolute + new Vector2(camera, 0), false); o++)
                            {
                                // Once a sub-step deletes the shot, the remaining sub-steps do
                                // nothing.
                                if (!a.delete)
                                {

                                    // A result of 0 means no terrain at the shot's camera-relative
                                    // position.
                                    byte terrainType = TerrainCheckSpecific(a.position - new Vector2(camera, 0));
                                    if (terrainType > 0)
                                    {
                                        // Values below 32 collide with every shot. Values of 32
                                        // and up collide only with shots that are not plasmabased,
                                        // so plasma shots pass through them without Collision and
                                        // never damage the crystal.
                                        if (terrainType < 32 || !a.plasmabased)
                                        {
                                            a.Collision(false);
                                        }
                                        if (terrainType >= 32 && a.delete) //blue boxes - bulletproof
                                        {
                                            // The crystal takes double the shot's damage; for
                                            // example, damage 5 applies 10.
                                            DamageCrystal(terrainType, (byte)(a.damage * 2));
                                        }
                                    }
                                    else
                                    {
                                        // Called on every sub-step spent outside terrain, not just
                                        // once per frame.
                                        a.NotCollision();
                                    }
                                    // The cheat pass spawns one trail particle per sub-step for
                                    // every shot except LightningB2.
                                    if (onlyupdatecheatlasers && !(a is LightningB2))
                                    {
                                        Vector3 rgb = Vector3.One;
                                        int type2 = -1;
                                        // Draws random entries from originalshottypes, up to 10
                                        // tries, until one is not -1. If every draw is -1 or the
                                        // array is empty, rgb stays white.
                                        if (a.originalshottypes.Length > 0)
                                        {
                                            for (int i2 = 0; i2 < 10 && type2 == -1; i2++)
                                            {
                                                type2 = a.originalshottypes[rand.Next(0, a.originalshottypes.Length)];
                                            }
                                        }
                                        // Only types 0 to 9 have a base colour; anything else
                                        // keeps white.
                                        if (type2 >= 0 && type2 < 10)
                                        {
                                            switch (type2)
                                            {
                                                case 0: rgb = new Vector3(1f, 0.5f, 0f); break;
                                                case 1: rgb = new Vector3(1f, 1f, 1f); break;
                                                case 2: rgb = new Vector3(1f, 0f, 0f); break;
                                                case 3: rgb = new Vector3(1f, 0f, 1f); break;
                                                case 4: rgb = new Vector3(0f, 0f, 1f); break;
                                                case 5: rgb = new Vector3(1f, 1f, 0f); break;
                                                case 6: rgb = new Vector3(0f, 1f, 0f); break;
                                                case 7: rgb = new Vector3(1f, 0.5f, 0f); break;
                                                case 8: rgb = new Vector3(0f, 0.5f, 1f); break;
                                                case 9: rgb = new Vector3(1f, 0f, 0.5f); break;
                                                default: break;
                                            }
                                        }
                                        // Each channel is raised by a random part of its distance
                                        // to 1. With base (1, 0.5, 0), red stays 1, green lands
                                        // between 0.5 and 1, and blue between 0 and 1.
                                        Color color = color = new Color(rgb.X + (float)rand.NextDouble() * (1f - rgb.X), rgb.Y + (float)rand.NextDouble() * (1f - rgb.Y), rgb.Z + (float)rand.NextDouble() * (1f - rgb.Z));
                                        // Random.Next excludes its upper bound, so the lifetime is
                                        // 5 to 9.
                                        int timeleft = rand.Next(5, 10);
                                        float speedmod = RandUnit() * 10;
                                        Particle b = new Particle(a.position, Vector2.Zero, 2, 1, 0, color, color, speedmod, timeleft, Vector2.One, Vector2.One, speedmod);
                                        // Roughly half the particles get draw set from the Shiny
                                        // graphic-mode test; the rest keep their default.
                                        if (rand.Next(0, 2) == 0)
                                            b.draw = GetGraphicMode() == GraphicMode.Shiny;
                                    }
                                    // Runs once per sub-step, after the terrain check for that
                                    // sub-step.
                                    a.Update();
                                }
                            }
                            // Deleted shots are removed at their own index; surviving shots in a
                            // normal pass are shifted by cameramove instead.
                            if (a.delete && i < playershots.Count)
                            {
                                a.Delete();
                                playershots.RemoveAt(i);
                            }
                            else if (!onlyupdatecheatlasers)
                            {
                                a.position.X += cameramove;
                                a.position2.X += cameramove;
                            }
                        }
                    }
                    else if (a.framesuntilshot == 0 && !onlyupdatecheatlasers)
                    {
                        a.Init();
                        a.Update();
                        // Marks that this shot fired this frame, so the countdown below is not
                        // decremented again.
                        resetupdated = true;
                        a.position -= a.speed; //normalizes it
                        a.position.X += cameramove;
                        a.position2.X += cameramove;
                        a.positionabsolute = a.position - new Vector2(camera, 0);
                        // The previous-frame position is placed two speed steps behind, so the
                        // shot starts with a movement history along its heading.
                        a.positionabsolutelastframe = a.positionabsolute - a.speed * 2;
                    }

                    // The countdown keeps running past zero; reaching negative values is what
                    // makes the shot active at the check above.
                    if (!onlyupdatecheatlasers && !resetupdated)
                    {
                        //invincible whip boki animation handling
                        if (!(a.framesuntilshot == 1 && player is Boki && Player.bokianimation[player.animation, Player.shot] == 3 && 
                            player.frame < Player.bokianimation[player.animation, Player.kickframe]))
                        {
                            a.framesuntilshot--;
                        }
                    }
                }
            }
            // Each shot that is not already detonating and has a negative framesuntildetonation is
            // set to detonate, staggered 3 frames apart: the first gets 1, the second 4, the third
            // 7.
            if (shouldculstream)
            {
                for (int b = 0; b < playershots.Count; b++)
                {
                    if (!playershots[b].detonate && playershots[b].framesuntildetonation < 0)
                    {
                        playershots[b].detonate = true;
                        playershots[b].framesuntildetonation = numdetonated * 3 + 1;
                        numdetonated++;
                    }
                }
            }
            // Each extra pass is followed by HandleBarriers for every shot whose countdown is at
            // or below 0. The camera-relative positions are saved and restored around that call,
            // so barrier handling cannot alter them.
            if (!onlyupdatecheatlasers && Cheats.Active(Cheat.Laserbeam))
            {
                for (int i2 = 0; i2 < brickheight; i2++)
                {
                    UpdatePlayerShots(true, i2);
                    foreach (PlayerShot w in playershots)
                    {
                        if (w.framesuntilshot <= 0)
                        {
                            Vector2 posold = w.positionabsolute;
                            Vector2 posold2 = w.positionabsolutelastframe;
                            w.HandleBarriers();
                            w.positionabsolute = posold;
                            w.positionabsolutelastframe = posold2;
                        }
                    }
                }
            }
            // Runs once per frame, not in the recursive cheat passes.
            if (!onlyupdatecheatlasers)
            {
                RemoteLightTripwire.HandleSound();
            }
            // Cleared so later code does not inherit the last shot's elemental colouring.
            Particle.iceColor = false;
            Particle.fireColor = false;
            updatingprojectiles = false;
        }

        /// <summary>
        /// Draws each shot's source rectangle from shotgraphics, rotated and scaled about its
        /// centre. With Powerup(7) the shot's colour first goes through Particle.GetElementColor.
        /// </summary>
        public void DrawPlayerShots()
        {
            Vector2 origin = new Vector2();
            foreach (PlayerShot qq in playershots)
            {
                // Integer division, so an odd width such as 15 gives an origin of 7.
                origin.X = qq.graphic.Width / 2;
                origin.Y = qq.graphic.Height / 2;
                if (player.Powerup(7))
                    spriteBatch.Draw(shotgraphics, qq.position, qq.graphic, Particle.GetElementColor(qq.color, 1), qq.angle, origin, qq.scale, SpriteEffects.None, 0f);
                else
                    spriteBatch.Draw(shotgraphics, qq.position, qq.graphic, qq.color, qq.angle, origin, qq.scale, SpriteEffects.None, 0f);
            }
        }

        /// <summary>
        /// Gives Shoryuken and NatureBomb shots the enemy texture before drawing. Satan's font is
        /// assigned only after its Draw call, so each Draw sees the font from the previous frame's
        /// assignment.
        /// </summary>
        public void DrawPlayerShotsSpecial()
        {
            foreach (PlayerShot qq in playershots)
            {
                if (qq is Shoryuken)
                    (qq as Shoryuken).enemygraphic = enemytexture;
                if (qq is NatureBomb)
                    (qq as NatureBomb).enemytex = enemytexture;
                qq.Draw(spriteBatch, shotgraphics, cameramatrix, effect3d);
                if (qq is Satan)
                    (qq as Satan).font = font;
            }
        }

        /// <summary>
        /// Three stages: a Powerup(4) sparkle ring around the player, the blur sprite of every shot
        /// with bluractive, and auras around shadowmetal enemies. With onlycheatlasers, only the
        /// blur stage runs.
        /// </summary>
        public void DrawPlayerShotBlur(bool onlycheatlasers)
        {
            // The ring is also hidden during big transitions and while a mission start screen
            // exists and is not yet done.
            if (player.Powerup(4) && !onlycheatlasers && !Main.bigtransitionactive)
            {
                if (Main.missionStartScreen == null || Main.missionStartScreen.IsDone() == true)
                {
                    // Used as degrees. 3600 degrees is exactly ten turns, so the wrap from 3599
                    // back to 0 lands on the same angle.
                    float spinmod = frame % 3600;
                    Vector2 spawnpos = player.positioncenter();
                    // Eight rings of four mirrored points each, on an ellipse with horizontal
                    // radius 30 and vertical radius 50.
                    for (int j = 0; j < 16 / 2; j++)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            Vector2 pos = new Vector2();
                            int[] multx = new int[4] { 1, -1, 1, -1 };
                            int[] multy = new int[4] { 1, 1, -1, -1 };

                            pos.X = (float)Math.Cos(MathHelper.ToRadians(spinmod * multx[i])) * 30;
                            pos.Y = (float)Math.Sin(MathHelper.ToRadians(spinmod * multy[i])) * 50;

                            // The source row is 224 about 1 time in 20 and 192 otherwise. Each
                            // sprite is a 32 by 32 cell drawn at 0.4 scale about its centre with a
                            // random rotation.
                            spriteBatch.Draw(shotgraphics, Loop(spawnpos + pos - new Vector2(0, cameray)),
                                new Rectangle?(new Rectangle(0, rand.Next(0, 20) == 0 ? 224 : 192, 32, 32)), Microsoft.Xna.Framework.Graphics.Color.White, RandAngle(),
                                new Vector2(16, 16), new Vector2(0.4f, 0.4f), SpriteEffects.None, 0);

                            if (i == 0)
                            {
                                // One particle per ring, at the first of its four points.
                                new Particle(spawnpos + pos, Vector2.Zero, 2, 1, 0, Microsoft.Xna.Framework.Graphics.Color.White, Microsoft.Xna.Framework.Graphics.Color.Yellow, 0, 3);
                            }
                        }                      
                        // Each later ring is rotated slightly further and pushed ahead along the
                        // player's velocity, scaled by slowpercent. Vertical velocity only counts
                        // while airborne, which stretches the ring into a trail.
                        spinmod += 0.125f;
                        spawnpos.X += player.xspeed * player.direction * player.slowpercent/16*2;
                        if (!player.onground)
                            spawnpos.Y += player.yspeed * player.slowpercent/16*2;
                    }
                }
            }
            Vector2 origin = new Vector2();
            foreach (PlayerShot qq in playershots)
            {

                int looptodo = 0;
                // With vertical looping, each blur is drawn three times, at offsets of -1, 0 and
                // +1 playheight, so it shows across the vertical seam.
                if (Main.loopvertically)
                {
                    looptodo = 1;
                }
                for (int j = -looptodo; j <= looptodo; j++)
                {

                    if (qq.bluractive)
                    {
                        origin.X = qq.graphic2.Width / 2;
                        origin.Y = qq.graphic2.Height / 2;

                        // The blur uses graphic2 and scale2 with the shot's colour at alpha 200.
                        Microsoft.Xna.Framework.Graphics.Color bluecolor = new Microsoft.Xna.Framework.Graphics.Color(qq.color, (byte)200);
                        // The particle flags are set only for the GetElementColor call and cleared
                        // straight after, leaving no state behind.
                        if (player.Powerup(7) || player.Powerup(8))
                        {
                            Particle.iceColor = player.Powerup(7);
                            Particle.fireColor = player.Powerup(8);
                            bluecolor = Particle.GetElementColor(bluecolor, 0);
                            Particle.iceColor = false;
                            Particle.fireColor = false;
                        }
                        spriteBatch.Draw(shotgraphics, new Vector2(Loop(qq.position.X), qq.position.Y - cameray + (j * playheight)),
                                        qq.graphic2, bluecolor, qq.angle, origin, qq.scale2, SpriteEffects.None, 0f);
                        // Outside Mission mode a second copy is drawn one screen width to the
                        // right.
                        if (Main.gamemode != Main.GameMode.Mission)
                            spriteBatch.Draw(shotgraphics, new Vector2(Loop(qq.position.X) + screenwidth, qq.position.Y - cameray + (j * playheight)),
                            qq.graphic2, bluecolor, qq.angle, origin, qq.scale2, SpriteEffects.None, 0f);
                    }
                }
            }
            if (onlycheatlasers)
            {
                return;
            }
            for (int i2 = 0; i2 < enemies.Count; i2++)
            {
                // The aura is skipped for dead, spawning and noaura enemies, in edit mode, and
                // when the foreground type is Noise.
                if (enemies[i2].shadowmetal && !enemies[i2].dead && !enemies[i2].spawning && !enemies[i2].noaura && !Main.editmode && Main.bg.fgtype != ForegroundType.Noise)
                {
                    // Adding i2 * 5 puts each enemy's aura at a different phase.
                    float spinmod = enemies[i2].frame / 2 + i2 * 5;
                    Vector2 spawnpos = enemies[i2].position;
                    // Three rings of four points each, on a circle of radius 20 times sizemod.
                    for (int j = 0; j < 12 / 4; j++)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            Vector2 pos = new Vector2();
                            int[] multx = new int[4] { 1, -1, 1, -1 };
                            int[] multy = new int[4] { 1, 1, -1, -1 };

                            float sizemod = 0;
                            // targetsizeoverride wins whenever it is nonzero; otherwise aurasize
                            // is used.
                            if (enemies[i2].targetsizeoverride != 0)
                                sizemod = enemies[i2].targetsizeoverride;
                            else
                                sizemod = enemies[i2].aurasize;

                            pos.X = (float)Math.Cos(MathHelper.ToRadians(spinmod * multx[i])) * 20 * sizemod;
                            pos.Y = (float)Math.Sin(MathHelper.ToRadians(spinmod * multy[i])) * 20 * sizemod;
                            // After the radius is set, sizemod is pulled 80% of the way toward 1,
                            // so sprite size varies much less than orbit size. For example, 3
                            // becomes 1.4.
                            sizemod = MathHelper.Lerp(sizemod, 1f, 0.8f);

                            spriteBatch.Draw(shotgraphics, Loop(spawnpos + pos - new Vector2(0, cameray)),
                                new Rectangle?(new Rectangle(0, rand.Next(0, 20) == 0 ? 224 : 192, 32, 32)), Microsoft.Xna.Framework.Graphics.Color.White, RandAngle(),
                                new Vector2(16, 16), new Vector2(0.4f, 0.4f) * sizemod, SpriteEffects.None, 0);

                            if (i == 0)
                            {
                                new Particle(spawnpos + pos, Vector2.Zero, 2, 0.75f * sizemod, 0, Microsoft.Xna.Framework.Graphics.Color.White, Microsoft.Xna.Framework.Graphics.Color.Yellow, 0, 3);
                            }
                        }
                        
                        // Each successive ring is rotated a third of a degree further.
                        spinmod += 1f / 3f;
                    }
                }
            }
        }

        /// <summary>
        /// For slots 0 to 2 the result is ammo divided by the weapon's per-shot cost, rounded up;
        /// ammo 25 at cost 10 gives 3. The cost table is indexed by weapon plus 1, so weapon -1
        /// reads entry 0. A cost of 0 returns one more than maxammo. Slots of 3 and up return 1000.
        /// </summary>
        public static int GetRemainingShots(int slot)
        {
            if (slot < 3)
            {
                if (Main.player is Savant) //Savant
                {
                    if (ammousagesavant[Main.player.weapon[slot] + 1] == 0)
                        return Main.maxammo + 1;
                    else
                        return (int)Math.Ceiling((float)Main.player.ammo[slot] / (float)ammousagesavant[Main.player.weapon[slot] + 1]);
                }
                else //Boki
                {
                    if (ammousageboki[Main.player.weapon[slot] + 1] == 0)
                        return Main.maxammo + 1;
                    else
                        return (int)Math.Ceiling((float)Main.player.ammo[slot] / (float)ammousageboki[Main.player.weapon[slot] + 1]);
                }
            }
            else
                return 1000;
        }

        /// <summary>
        /// Keeps the first occurrence of each value in input order; the Contains check makes this
        /// quadratic in the array length.
        /// </summary>
        private static int[] RemoveDuplicates(int[] input)
        {
            ArrayList lst = new ArrayList();
            foreach (int i in input)
                if (!lst.Contains(i))
                    lst.Add(i);
            return (int[])lst.ToArray(typeof(int));
        }

        /// <summary>
        /// Returns the current ID and then advances it, wrapping from 65535 to 0. IDs therefore
        /// repeat after 65536 calls.
        /// </summary>
        public static int NewShotID()
        {
            int g = currentshotid;
            if (currentshotid + 1 < 65536)
                currentshotid++;
            else
                currentshotid = 0;
            return g;
        }

        /// <summary>
        /// Fills every slot with {-1}, which GetDecay never counts because it returns early for
        /// that exact input. decayindex is left unchanged.
        /// </summary>
        public static void ClearWeaponDecay()
        {
            weapondecay = new List<int[]>();
            for (int i = 0; i < numdecayslots; i++)
            {
                weapondecay.Add(new int[] { -1 });
            }
        }

        /// <summary>
        /// Ignores null, arrays with no entry other than -1 (including empty ones), and the
        /// single-type sets shown. Anything else is copied, sorted and written over the oldest ring
        /// slot. Sorting makes {3, 1} and {1, 3} count as the same set.
        /// </summary>
        public static void SetWeaponDecay(int[] type)
        {
            if (type != null)
            {
                if (type.Count(p => p != -1) == 0)
                    return;
                if (type.Length == 0)
                    return;
                if (type.Length == 1 && type[0] == -1)
                    return;
                if (type.Length == 1 && type[0] == 10) //ballistic
                    return;
                if (type.Length == 1 && type[0] == 19) //satan
                    return;
                if (type.Length == 1 && type[0] == 101) //drill kick
                    return;
                int[] type2 = new int[type.Length];
                for (int i = 0; i < type.Length; i++)
                    type2[i] = type[i];
                Array.Sort(type2);
                weapondecay[decayindex] = type2;
                decayindex += 1;
                if (decayindex >= numdecayslots)
                    decayindex = 0;
            }
        }

        /// <summary>
        /// Returns a damage multiplier that falls linearly from 1 to 0.4 as more ring slots hold
        /// the same sorted type set. With 10 slots and 5 matches, Lerp(1, 0.4, 0.5) gives 0.7. It
        /// returns 1 outright for null, empty or {-1} input, under the InfAmmo or Jump cheat, and
        /// for {-2} under the DrillKick cheat.
        /// </summary>
        public static float GetDecay(int[] type)
        {
            if (type == null || type.Length == 0 || (type.Length == 1 && type[0] == -1))
                return 1;
            if (Cheats.Active(Cheat.InfAmmo) || Cheats.Active(Cheat.Jump))
                return 1;
            if (type.Length == 1 && type[0] == -2 && Cheats.Active(Cheat.DrillKick))
                return 1;
            int[] type2 = new int[type.Length];
            for (int i = 0; i < type.Length; i++)
                type2[i] = type[i];
            Array.Sort(type2);
            int repeats = 0;
            // A slot matches only when it has the same length and every element is equal after
            // sorting.
            for (int i = 0; i < weapondecay.Count; i++)
            {
                if (type2.Length == weapondecay[i].Length)
                {
                    bool equal = true;
                    for (int j = 0; j < type2.Length; j++)
                    {
                        if (type2[j] != weapondecay[i][j])
                        {
                            equal = false;
                        }
                    }
                    if (equal)
                        repeats++;
                }
            }
            return MathHelper.Lerp(1, 0.4f, (float)repeats / numdecayslots);
        }

        /// <summary>
        /// -2 and -1 have fixed names. Indices below 10 read WeaponNames at index plus 1, indices
        /// 10 to 99 read WeaponNamesEX at index minus 9 (so 10 reads entry 1), and 100 and up read
        /// Items.powerupnames at index minus 100.
        /// </summary>
        public static string GetWeaponName(int index)
        {
            if (index == -2)
            {
                return "Health";
            }
            else if (index == -1)
            {
                return "Ammo";
            }
            else if (index < 10)
            {
                return WeaponNames[index + 1];
            }
            else if (index < 100)
            {
                return WeaponNamesEX[index - 9];
            }
            else
            {
                return Items.powerupnames[index - 100];
            }
        }

        /// <summary>
        /// Same mapping as the single-argument overload, except index 10, which gets a prefix from
        /// subtype. Subtype 1 and 2 have their own prefixes; any other value gets Ballistic.
        /// </summary>
        public static string GetWeaponName(int index, int subtype)
        {
            if (index == -2)
            {
                return "Health";
            }
            else if (index == -1)
            {
                return "Ammo";
            }
            else if (index < 10)
            {
                return WeaponNames[index + 1];
            }
            else if (index < 100)
            {
                if (index == 10)
                {
                    if (subtype == 1)
                        return "Paradox " + WeaponNamesEX[index - 9];
                    else if (subtype == 2)
                        return "Eternity " + WeaponNamesEX[index - 9];
                    else
                        return "Ballistic " + WeaponNamesEX[index - 9];
                }
                else
                    return WeaponNamesEX[index - 9];
            }
            else
            {
                return Items.powerupnames[index - 100];
            }
        }

        /// <summary>
        /// Removes every occurrence of " Talisman", not only a trailing one.
        /// </summary>
        public static string GetWeaponNameShort(int index)
        {
            string name = GetWeaponName(index);
            name = name.Replace(" Talisman", "");
            return name;
        }

        /// <summary>
        /// Uses the single-argument name lookup, so subtype affects only names equal to Gear, which
        /// get a one-letter prefix for subtype 0, 1 or 2.
        /// </summary>
        public static string GetWeaponNameOnBar(int index, int subtype)
        {
            string name = GetWeaponName(index);
            name = name.Replace(" Talisman", "");
            if (name == "Lightning")
                name = "Light";
            if (name == "Pentacle Spear")
                name = "P Spear";
            if (name == "Gear")
            {
                if (subtype == 0)
                    name = "B " + name;
                if (subtype == 1)
                    name = "P " + name;
                if (subtype == 2)
                    name = "E " + name;
            }
            return name;
        }

        /// <summary>
        /// Duplicates are removed, the values sorted, and only 0 to 9 kept; fewer than two left
        /// gives an empty name. For example, {4, 1, 1, 12} becomes {1, 4}. The table is scanned
        /// forward for the first entry whose leading characters match each sorted value in turn.
        /// This relies on single-digit values and on the table being ordered by those digits. Only
        /// with exactly three weapons is the third character checked.
        /// </summary>
        public static string GetComboName(int[] weapons, bool isSavant)
        {
            List<int> weapons2 = RemoveDuplicates(weapons).ToList();
            weapons2.Sort();
            for (int i = weapons2.Count() - 1; i >= 0; i--)
            {
                if (weapons2[i] >= 10 || weapons2[i] < 0)
                    weapons2.RemoveAt(i);
            }
            if (weapons2.Count() == 0)
                return "";
            if (weapons2.Count() == 1)
                return "";
            int comboid = 0;
            while (combonamesboki[comboid][0].ToString() != weapons2[0].ToString())
                comboid++;
            while (combonamesboki[comboid][1].ToString() != weapons2[1].ToString())
                comboid++;
            if (weapons2.Count() == 3)
            {
                while (combonamesboki[comboid][2].ToString() != weapons2[2].ToString())
                    comboid++;
            }
            // The same index is used in the Savant table, so both tables must list combos in the
            // same order. The first three characters of each entry are the digit key and are
            // dropped.
            if (isSavant)
                return combonamessavant[comboid].Substring(3, combonamessavant[comboid].Length - 3);
            return combonamesboki[comboid].Substring(3, combonamesboki[comboid].Length - 3);
        }

        /// <summary>
        /// subtype indexes a fixed list for each weapon; weapons not listed return an empty string.
        /// </summary>
        public static string GetWeaponSubtitle(int weapon, int subtype)
        {
            if (weapon == 0) //bullet
                return new string[] { "Standard", "Exchikke" }[subtype];
            if (weapon == 2) //rocket
                return new string[] { "Standard", "Nuclear", "Chemical" }[subtype];
            if (weapon == 4) //drill
                return new string[] { "Standard", "Shadow" }[subtype];
            if (weapon == 7) //boomerang
                return new string[] { "Standard", "Carrot" }[subtype];
            if (weapon == 8) //electr0n
                return new string[] { "Standard", "Glowy" }[subtype];
            if (weapon == 9) //miasma
                return new string[] { "Standard", "Swirly P", "Swirly Y" }[subtype];
            if (weapon == 10) //tropo
                return new string[] { "Ballistic", "Paradox", "Eternity" }[subtype];
            if (weapon == 11) //nature
                return new string[] { "Vine G", "Electric", "Krijyl D", "Philyk W", "Philyk M", "Zerynex", "Krijyl I", "Vine R" }[subtype];
            if (weapon == 17) //exchikkalibur
                return new string[] { "Fire", "Ice" }[subtype];
            return "";
        }

        /// <summary>
        /// Resets endless-mode state, builds the cumulative spawn-rarity table, starts the first
        /// wave and sets up the mission start screen.
        /// </summary>
        public void EndlessInit(GameTime gameTime)
        {
            Main.Checkpoint.Clear();
            previousbosses = new List<int>();
            quit = false;
            Main.bosslevel = false;
            Main.hardmode = false;
            numsaviors = 0;
            waterwavesremaining = 0;
            deadtimer = 0;
            wavetimer = 150;
            wavenum = startwave - 1;
            // A high score of zero for this character marks the run as a first play.
            if (Scoring.GetHighScore(Enemy.Randomized, Main.currentCharacter) == 0)
                firstplay = true;
            else
                firstplay = false;
            // rarity is flattened three columns per row into a running total. Rows {2, 1, 0} and
            // {3, 0, 0} give rarity2 {2, 3, 3, 6, 6, 6} and totalrarity 6. rejectchance is zeroed
            // for every entry.
            rarity2 = new int[rarity.GetLength(0) * 3];
            rejectchance = new float[rarity.GetLength(0) * 3];
            totalrarity = 0;
            int d = 0;
            for (int i = 0; i < rarity.GetLength(0); i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    rarity2[i * 3 + j] = rarity[i, j] + d;
                    d = rarity2[i * 3 + j];
                    totalrarity += rarity[i, j];
                    rejectchance[i * 3 + j] = 0;
                }
            }
            SetTerrainGeneratorMode(true);
            endlesstimer = new Timer();
            waterwavesremaining = 0;
            // When the water is flipped vertically, waterlevel is mirrored within playheight.
            if (IsWaterFlippedVertically())
                waterlevel = playheight - waterlevel;
            enemyspawndelay = 0;
            NewWave(true);
            // Doubles dropchancemod in place, so the result depends on its value when this runs.
            dropchancemod *= 2;
            Main.lastenemies = -1;
            Scoring.Init();
            Scoring.Update(font, wavenum, true);
            // The Water cheat targets a water level of 0; otherwise the target is playheight.
            if (!Cheats.Active(Cheat.Water))
                waterleveltarget = playheight;
            else
                waterleveltarget = 0;
            int prevOptionAmnt = 0;
            // Counts how many option thresholds wavenum has reached, up to 3, checking
            // minimumwaveforoptions from index 1 upward. With thresholds 5, 10 and 20 at wave 12,
            // the result is 2.
            for (int i = 0; i < 3; i++)
            {
                if (wavenum >= minimumwaveforoptions[prevOptionAmnt + 1])
                    prevOptionAmnt++;
            }
            // Under the Yinimro or Yolomo cheat the screen offers only -1 with an amount of 1.
            // Otherwise it offers the full twelve-entry list with the computed amount.
            if (Cheats.Active(Cheat.Yinimro) || Cheats.Active(Cheat.Yolomo))
            {
                missionStartScreen = new MissionStartScreen(font, rand, new int[1]{ -1 }, new string[0], 1, new List<Main.Enemy>(), false);
                missionStartScreen.cursor = 1;
            }
            else
            {
                missionStartScreen = new MissionStartScreen(font, rand, new int[12] { -1, -4, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 },
                        new string[0], prevOptionAmnt, new List<Main.Enemy>(), false);
                missionStartScreen.cursor = 1;
            }
            // The cursor animation starts on the cursor itself, so it does not slide in from
            // elsewhere.
            missionStartScreen.cursorlerp = missionStartScreen.cursor;
            // With no options unlocked the screen ends immediately. This also happens in the cheat
            // path, even though it passed an amount of 1.
            if (prevOptionAmnt == 0)
                missionStartScreen.End();
            levelendexplosiontimer = 0;
        }
    }
}
