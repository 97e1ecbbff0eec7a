/*
 * Drives a computer-controlled player by filling the inherited key arrays each frame, as a human's
 * input would. The behaviour is chosen by ainum: values 0 and 1 wander to random targets and fire
 * bursts, kick and jump on timers, while 2 and 3 cycle random weapon pairs and hold a fire key.
 * Update must run once per frame, because every timer counts frames and frame drives the
 * every-third-frame checks. All actions read and change the shared Main.player directly.
 */
using System;
using Microsoft.Xna.Framework;

namespace kitty
{
    public class InputDatabase : Input
    {

        public int ainum;

        /// <summary>
        /// X is the spot the bot walks to. For ainum 1, Y is a height to climb or drop toward; for
        /// ainum 0, Y is only a 0 to 2 roll that, when 0, adds an extra key 1 press to the next
        /// burst.
        /// </summary>
        Vector2 target;
        /// <summary>
        /// Frames spent within 20 pixels of the target. Horizontal keys are pressed only while it
        /// is 0. The initial 300 lets a new target be picked as soon as the 1-in-30 roll succeeds.
        /// </summary>
        int targetreachedtime;
        int jumpdelay;
        int jumppressedtime;
        int shootdelay;
        int numshots;
        int kickdelay;
        Random rand;

      
        /// <summary>
        /// numshots 1 and shootdelay 0 make the first Update fire a single shot. After that shot, a
        /// full random pause of 120 to 239 frames starts.
        /// </summary>
        public InputDatabase(int ainum)
        {

            this.ainum = ainum;

            rand = new Random();

            controlscheme = 0;

            frame = 0;

            target = Vector2.Zero;
            targetreachedtime = 300;
            jumpdelay = RandomJumpDelay();
            jumppressedtime = 0;
            shootdelay = 0;
            numshots = 1;
            kickdelay = RandomKickDelay();

        }


        public void Update()
        {

            prevkeyspressed = keyspressed;
            prevshotkeyspressed = shotkeyspressed;
            // Fresh arrays release every key each frame, so a key is down only if this frame's
            // logic sets it again.
            keyspressed = new bool[keyspressed.Length];
            shotkeyspressed = new bool[shotkeyspressed.Length];

            // Modes 0 and 1 clear all three weapon slots with -1.
            if (ainum <= 1)
            {

                Main.player.SetPlayerWeapon(0, -1, 0);
                Main.player.SetPlayerWeapon(1, -1, 0);
                Main.player.SetPlayerWeapon(2, -1, 0);

                if (ainum == 1)
                {
                    
                    // During a dodge roll or spawn animation the vertical target snaps to the
                    // current height, so no vertical key is pressed.
                    if (Main.player.dodgerolltime > 0 || Main.player.spawnanimationtime > 0)
                    {
                        target.Y = Main.player.positioncenter().Y;
                    }

                    // Pressing a vertical key resets targetreachedtime to 0, which re-enables
                    // horizontal movement in the same frame.
                    if (Main.player.positioncenter().Y < target.Y - 20 && targetreachedtime <= 2)
                    {
                        keyspressed[2] = true;
                        targetreachedtime = 0;
                    }
                    else if (Main.player.positioncenter().Y > target.Y + 20 && targetreachedtime <= 2)
                    {
                        keyspressed[1] = true;
                        targetreachedtime = 0;
                    }
                }

                // Within the 20-pixel dead zone no direction key is pressed, which keeps the bot
                // from jittering around the target.
                if (Main.player.position.X < target.X - 20 && targetreachedtime == 0)
                {
                    keyspressed[4] = true;
                }
                else if (Main.player.position.X > target.X + 20 && targetreachedtime == 0)
                {
                    keyspressed[3] = true;
                }
                else
                {
                    targetreachedtime++;
                    // The target only changes after 30 settled frames, and then only on a 1-in-30
                    // chance each frame.
                    if (targetreachedtime > 30 && rand.Next(0, 30) == 0)
                    {
                        
                        float oldx = target.X;
                        // Rerolls until the new X is at least 100 away from the old one. For
                        // example, an old X of 500 rejects any roll from 401 to 599.
                        while (Math.Abs(target.X - oldx) < 100)
                        {
                            target.X = rand.Next(400, Main.playwidth - 100);
                        }

                        if (ainum == 1)
                        {
                            target.Y = rand.Next(100, Main.playheight - 100);
                        }

                        targetreachedtime = 0;

                    }

                }

                
                shootdelay--;
                if (shootdelay <= 0)
                {

                    if (numshots <= 0)
                    {
                        if (ainum == 0)
                        {
                            // Next excludes its upper bound, so ainum 0 bursts have 2 to 5 shots
                            // spaced 13 frames apart. ainum 1 bursts have 60 to 119 shots, one per
                            // frame.
                            numshots = rand.Next(2, 6);
                        }
                        else
                        {
                            numshots = rand.Next(60, 120);
                        }

                        if (ainum == 1)
                        {
                            if (rand.Next(0, 2) == 0)
                            {
                                if (Main.player.positioncenter().Y < Main.playheight / 2)
                                {
                                    keyspressed[2] = true;
                                    // Setting the previous-frame entry as well makes a comparison
                                    // of the two arrays see the key as held, not newly pressed.
                                    // The same pairing is used for every forced key below.
                                    prevkeyspressed[2] = true;
                                }
                                else
                                {
                                    keyspressed[1] = true;
                                    prevkeyspressed[1] = true;
                                }
                                if (Main.player.direction > 0)
                                {
                                    keyspressed[4] = true;
                                    prevkeyspressed[4] = true;
                                }
                                else
                                {
                                    keyspressed[3] = true;
                                    prevkeyspressed[3] = true;
                                }
                            }
                        }
                    }
                    // Moving the target onto the bot's own X stops horizontal walking while it
                    // shoots.
                    target.X = Main.player.position.X;
                    targetreachedtime = 0;
                    shotkeyspressed[0] = true;

                    // With target.Y rolled at 0, which happens one time in three after each burst,
                    // an ainum 0 burst also holds key 1 plus the key matching the player's
                    // direction.
                    if (target.Y < 0.5f && ainum == 0)
                    {
                        keyspressed[1] = true;
                        prevkeyspressed[1] = true;
                        if (Main.player.direction > 0)
                        {
                            keyspressed[4] = true;
                            prevkeyspressed[4] = true;
                        }
                        else
                        {
                            keyspressed[3] = true;
                            prevkeyspressed[3] = true;
                        }
                    }

                    numshots--;
                    if (numshots <= 0)
                    {
                        // After the last shot of a burst, numshots stays at 0 until the next burst
                        // refills it. ainum 0 kicks rely on this.
                        shootdelay = RandomShootDelay();
                        if (ainum == 0)
                        {
                            target.Y = rand.Next(0, 3);
                        }
                    }
                    else if (ainum == 0)
                    {
                        shootdelay = 13;
                    }
                    else
                    {
                        shootdelay = 1;
                    }

                }

                
                kickdelay--;
                // If the condition below fails, kickdelay keeps falling below zero. For ainum 0,
                // the kick then happens on the first frame after a burst ends.
                if (kickdelay < 0)
                {
                    if (numshots == 0 || ainum == 1)
                    {
                        // A kick postpones shooting for at least 30 frames.
                        if (shootdelay < 30)
                        {
                            shootdelay = 30;
                        }
                        keyspressed[6] = true;
                        if (rand.Next(0, 2) == 0)
                        {
                            if (rand.Next(0, 2) == 0)
                            {
                                keyspressed[4] = true;
                                prevkeyspressed[4] = true;
                            }
                            else
                            {
                                keyspressed[3] = true;
                                prevkeyspressed[3] = true;
                            }
                        }
                        if (rand.Next(0, 2) == 0 && !Main.player.onground)
                        {
                            keyspressed[2] = true;
                            prevkeyspressed[2] = true;
                        }

                        if (rand.Next(0, 3) == 0)
                        {
                            keyspressed[1] = true;
                            prevkeyspressed[1] = true;
                        }
                        kickdelay = RandomKickDelay();
                        
                    }
                }

                
                jumpdelay--;
                if (jumpdelay < 0)
                {

                    if (ainum == 0)
                    {
                        if (rand.Next(0, 3) == 0)
                        {
                            keyspressed[2] = true;
                            prevkeyspressed[2] = true;
                        }
                        // ainum 0 holds key 5 for 15 frames. The block below runs in this same
                        // frame and counts 15 down to 14, so the hold spans exactly 15 Updates.
                        jumppressedtime = 15;
                        // Half the time, if on the ground, ainum 0 jumps again after 30 frames
                        // instead of a long random wait.
                        if (rand.Next(0, 2) == 0 && Main.player.onground)
                        {
                            jumpdelay = 30;
                        }
                        else
                        {
                            jumpdelay = RandomJumpDelay();
                        }
                    }
                    else
                    {
                        // Each direction gets a one-in-three chance (1/3, then 2/3 times 1/2), and
                        // one time in three no direction is pressed.
                        if (rand.Next(0, 3) == 0)
                        {
                            keyspressed[4] = true;
                            prevkeyspressed[4] = true;
                        }
                        else if (rand.Next(0, 2) == 0)
                        {
                            keyspressed[3] = true;
                            prevkeyspressed[3] = true;
                        }
                        keyspressed[5] = true;
                        jumpdelay = RandomJumpDelay();
                    }
                }
                if (jumppressedtime > 0)
                {
                    keyspressed[5] = true;
                    jumppressedtime--;
                }
            }

        
            if (ainum == 2 || ainum == 3)
            {

                shootdelay--;
                // The refill waits until shootdelay has gone 20 frames below zero and frame is a
                // multiple of 3. This leaves a pause of 20 to 22 frames between firing windows.
                if (shootdelay <= -20 && frame % 3 == 0)
                {
                    // ainum 3 also waits until Main.player.shotdelay is below -20.
                    if (ainum == 2 || Main.player.shotdelay < -20)
                    {
                        // A firing window lasts 70 to 119 frames.
                        shootdelay = rand.Next(70, 120);

                        bool repeat = true;
                        // Rerolls two weapon ids from 0 to 9 until the two slots differ. ainum 3
                        // also rerolls while the current slot holds 6 or 7.
                        while (repeat)
                        {
                        repeat = false;
                        Main.player.SetPlayerWeapon(0, rand.Next(0, 10), 0);
                        Main.player.SetPlayerWeapon(1, rand.Next(0, 10), 0);

                            if (Main.player.weapon[1] == Main.player.weapon[0])
                            {
                                repeat = true;
                            }
                            if (Main.player.weapon[0] == 6 && Main.player.weapon[1] != 1 && ainum == 2)
                            {
                                shootdelay /= 2;
                            }
                            if (Main.player.weapon[1] == 6 && Main.player.weapon[0] != 1 && ainum == 2)
                            {
                                shootdelay /= 2;
                            }

                            if (Main.player.weapon[Main.player.currentweapon] == 6 || Main.player.weapon[Main.player.currentweapon] == 7)
                            {
                                if (ainum == 3)
                                {
                                    repeat = true;
                                }
                            }

                            Main.player.norapidfire = false;

                        }

                        // Both slots are refilled to Main.maxammo after each weapon change.
                        Main.player.ammo[0] = Main.maxammo;
                        Main.player.ammo[1] = Main.maxammo;
                    }
                }
                if (shootdelay >= 0)
                {
                    // While the window is open, ainum 2 presses shot key 3 every third frame and
                    // ainum 3 presses it every frame.
                    if (frame % 3 == 0 || ainum == 3)
                    {
                        shotkeyspressed[3] = true;
                    }
                }
            }
            
            // frame counts Updates since construction, so the modulo-3 checks line up with calls
            // made by this instance.
            frame++;

        }

        int RandomJumpDelay()
        {
            // Returns 120 to 239 frames, since the upper bound is exclusive.
            return rand.Next(120, 240);
        }
        int RandomShootDelay()
        {
            return rand.Next(120, 240);
        }
        int RandomKickDelay()
        {
            // Returns 120 to 129 frames, so kicks recur at a nearly fixed rate.
            return rand.Next(120, 130);
        }


    }
}
