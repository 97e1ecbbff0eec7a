/*
 * Advances one boss enemy by one frame. While a cut-in is running it does nothing else and returns
 * early; otherwise at most one behaviour branch runs, chosen by `action`: power-up, dash, shot
 * burst, drill attack, taunt, free movement, or the stunned/dying/clashing finale. Each branch is
 * timed by `actiontimer`, which counts frames since the action began. Branches hand off to each
 * other by setting `action` and resetting `actiontimer`, so a new state starts counting on the
 * next frame. After the branch, shared physics runs: knockback decay, sub-stepped movement with
 * terrain collision, friction, gravity, stun build-up from hits and fire trail particles. The boss
 * reads and writes shared game state directly (the player, both shot lists, camera focus points,
 * background colours, cutscene flags and sound), so several branches steer the player as well as
 * the boss.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class ArikanD : Enemy
        {
            /// <summary>
            /// The many `(60f / 60)` factors evaluate to 1, so every rate below is a per-frame
            /// amount; for example, a step of `1f / 45` empties a value of 1 in 45 frames.
            /// </summary>
            public override void Update()
            {
                // While `inDatabase` is set, hit points are restored to the maximum every frame,
                // so damage taken there never accumulates.
                if (inDatabase)
                {
                    hitpoints = hitpointmax;
                }

                // The cut-in counter is set to 0 when the clash begins and is raised before any
                // test, so its first processed value is 1. Impacts play on frames 1 and 41, and
                // the sequence ends on frame 101.
                if (inEnemyCutscene == true)
                {
                    cutinanimation++;
                    if (cutinanimation == 1)
                    {
                        Sound.Play("ninja", 1f, -1);
                    }

                    // Frame 1 matches both this test and the one above, so it plays the single
                    // ninja sound plus this whole set of sounds and the shake.
                    if (cutinanimation == 1 || cutinanimation == 41)
                    {
                        Sound.Play("shine", 1f, 1);
                        Sound.Play("shine", 1f, 0);
                        Sound.Play("explode2", 1f, -1);
                        Sound.Play("ninja", 1f, 0f);
                        ShakeScreen(10, 5);
                    }

                    // The first frame above 100 is 101. It plays the closing burst of sounds and a
                    // 30-frame flash, then resets the counter so a later cut-in starts from 1
                    // again.
                    if (cutinanimation > 100)
                    {
                        Sound.Play("shine", 1f, 1);
                        Sound.Play("crash", 1f, -1);
                        Sound.Play("explode2", 1f, -1);
                        Sound.Play("lightning", 1f, -1);
                        Sound.Play("drillstart", 1f, -1);
                        Sound.Play("drillstart", 1f, 1);
                        Sound.Play("demonslash", 1f, 1);
                        Sound.Play("demonslash", 1f, -1);
                        Sound.Play("ninja", 1f, -1);
                        ScreenFlash(1f, 60 / 2);
                        cutinanimation = 0;
                        inEnemyCutscene = false;
                    }
                    // Returning here skips movement, physics, hit and stun handling on every
                    // cut-in frame, so the boss and its timers stay frozen until the sequence
                    // ends.
                    return;
                }

                // The shared endless timer is resumed every frame; the taunt is the only action
                // that leaves it untouched.
                if (action != Action.taunt)
                {
                    endlesstimer.stop = false;
                }
                // Position before this frame's movement. Its difference from the final position is
                // pushed onto `lastpositions` at the end.
                Vector2 prevpos = position;

                onPlatform = false;
                // In phase 1 of a non-zero `version`, the player's super meter gains 0.025 per
                // frame while it is under 0.5. From 0 it reaches 0.5 after 20 frames; since the
                // test happens before adding, it can finish just over 0.5.
                if (player.superpowerpercent < 0.5f && version > 0 && phase == 1)
                {
                    player.superpowerpercent += 0.025f * (60f / 60);
                }
                // The camera focus point is the boss, but never more than 400 units from the
                // player's centre. With the boss 1000 units away, the point sits 400 units from
                // the player along the line toward the boss. Comparing squared distances avoids a
                // square root.
                Vector2 camerafocusvector = position;
                if (DistanceSq(player.positioncenter(), camerafocusvector) > 400 * 400)
                {
                    camerafocusvector = player.positioncenter() + AngleToVector(AngleTo(player.positioncenter(), camerafocusvector)) * 400;
                }
                camerafocuspoints.Add(camerafocusvector);

                // Outside the taunt, when the player has no control, four more entries at the
                // boss's unclipped position are added to the focus list. The player's aim target
                // is also pinned to their own centre.
                if (player.control == false && action != Action.taunt)
                {
                    camerafocuspoints.Add(position);
                    camerafocuspoints.Add(position);
                    camerafocuspoints.Add(position);
                    camerafocuspoints.Add(position);
                    player.target = player.positioncenter();
                }
                // Health fraction below which the first power-up can trigger: 0.6 for version 0,
                // 0.85 otherwise.
                float hurtlimit;
                if (version == 0)
                {
                    hurtlimit = 0.6f;
                }
                else
                {
                    hurtlimit = 0.85f;
                }
                // True while the boss can still power up. That requires: before phase 1, not
                // touching ground, below the health threshold, more than 50 units from the nearest
                // player, above 1 hit point, not taunting, and the player alive. Example:
                // hitpointmax 200 in version 0 needs hitpoints under 120, because 120/200 = 0.6 is
                // not below 0.6. `numpixelsonground` still holds last frame's count, since the
                // movement loop below recomputes it.
                bool beforepowerup = phase < 1 && numpixelsonground == 0 && (float)hitpoints / (float)hitpointmax < hurtlimit && DistanceSq(position, GetNearestPlayer(position)) > 50 * 50 && hitpoints > 1 && action != Action.taunt && player.alive;

                // Animation table columns as used here: 1 is the frame count (sign ignored), 2 the
                // per-frame advance, 3 the follow-up animation, and 4 how many loops play before
                // switching. Columns 5 and 6 are trail slots read at the end. Example: a count of
                // 8, an advance of 0.5 and 2 loops switch after 32 frames.
                animframe += animations[animation, 2] * (60f / 60);
                if (animframe >= Math.Abs(animations[animation, 1]))
                {
                    looptimes++;
                    if (looptimes >= animations[animation, 4])
                    {
                        // Leaving animation 14 adds a flash and sounds before the normal switch;
                        // the follow-up still comes from column 3.
                        if (animation == 14)
                        {
                            ScreenFlash(0.7f, 30);
                            Sound.Play("shing", 1f, 0f);
                            Sound.Play("drillstart", 0.7f, 0.5f);
                            animation = (int)animations[animation, 3];
                        }
                        else
                        {
                            animation = (int)animations[animation, 3];

                            // Entering animation 17 (only on the non-14 path) or 11 (on either
                            // path) plays its sound once, at the switch.
                            if (animation == 17)
                            {
                                Sound.Play("drill", 0.7f, 0.7f);
                            }
                        }
                        if (animation == 11)
                        {
                            Sound.Play("swosh", 1f, 0);
                        }
                        looptimes = 0;
                    }
                    // The frame resets to 0 rather than carrying over the overshoot, so any
                    // fractional remainder is lost on each loop.
                    animframe = 0;
                }

                float angletoplayer = AngleTo(position, GetNearestPlayer(position));
                if (direction < 0)
                {
                    angletoplayer = (float)Math.PI - angletoplayer;
                }
                // Starts the power-up when the player has lost control, the player is alive, the
                // boss has more than 1 hit point, it is not taunting, and `poweredup` is still
                // false. Setting that flag makes the power-up a single event per fight. The
                // pre-power-up hit branch below is what clears `player.control` to set this off.
                if (player.control == false && hitpoints > 1 && action != Action.taunt && player.alive == true && !poweredup)
                {
                    action = Action.poweringup;
                    poweredup = true;
                }
                // Power-up sequence. Every frame it removes this boss's enemy shots and every
                // player drill whose `arikan` link is set, and zeroes `hixantpercent`. Its timer
                // only advances while the animation is not 20, so the timeline starts once the
                // animation has moved off 20.
                if (action == Action.poweringup)
                {
                    foreach (EnemyShot x in enemyshots)
                    {
                        if (x.owner == this)
                        {
                            x.delete = true;
                        }
                    }

                    foreach (PlayerShot shot in playershots)
                    {
                        if (shot is AstralDrill && (shot as AstralDrill).arikan != null)
                        {
                            shot.delete = true;
                        }
                    }
                    hixantpercent = 0;

                    if (animation != 20)
                    {
                        // Timeline in `actiontimer` frames: 0 freezes the boss and makes it
                        // invincible, 40 reissues the music when track 7 is playing, and 140
                        // finishes into phase 1. Frames 1, 21, 41, 61 and 81 play charge effects.
                        if (actiontimer == 0)
                        {
                            speed = Vector2.Zero;
                            knockback = Vector2.Zero;
                            invincible = true;
                        }
                       else if (actiontimer == 40)
                        {
                            if (Sound.currentsong == 7)
                            {
                                Sound.MusicPlay(7, 2, 1, false, 40);
                            }
                        }
                        else if (actiontimer == 140)
                        {
                            // Finishing the power-up enters phase 1, returns control to the
                            // player, clears invincibility and marks the lowest-index gem slot
                            // that is still false.
                            int gem = 0;
                            phase = 1;
                            ScreenFlash(0.4f, 30);

                            frame = 0;
                            player.control = true;
                            invincible = false;
                            while (gems[gem] == true)
                            {
                                gem++;
                            }
                            gems[gem] = true;
                            if (version == 0)
                            {
                                // The player's astral levels are replaced wholesale, with higher
                                // values for non-zero versions.
                                player.astrallevels = new int[4]{ 0, 1, 1, 2 };
                            }
                            else
                            {
                                player.astrallevels = new int[4] { 0, 1, 2, 3 };
                            }

                            // Brightness is the sum of the three byte channels divided by 255, so
                            // it ranges from 0 to 3. Version 0 keeps a reddish tint scaled from
                            // it: a colour of (100, 50, 50) sums to 200, giving brightness 0.78
                            // and about (0.39, 0.20, 0.20). Other versions turn both background
                            // colours black.
                            float brightness = (bg.bgcolor1.R + bg.bgcolor1.G + bg.bgcolor1.B) / 255f;
                            if (version == 0)
                            {
                                bg.bgcolor1 = new Color(brightness / 2, brightness / 4, brightness / 4);
                            }
                            else
                            {
                                bg.bgcolor1 = Color.Black;
                            }
                            brightness = (bg.bgcolor2.R + bg.bgcolor2.G + bg.bgcolor2.B) / 255f;
                            if (version == 0)
                            {
                                bg.bgcolor2 = new Color(brightness / 2, brightness / 4, brightness / 4);
                            }
                            else
                            {
                                bg.bgcolor2 = Color.Black;
                            }

                            // The power-up ends by launching straight into a full dash in the
                            // facing direction.
                            Sound.Play("explode2", 0.5f, -1);
                            Sound.Play("shing", 1f, -1);
                            action = Action.dash;
                            movedir = new Vector2(direction, 0);
                            actiontimer = 0;
                            dashtimer = 1;
                        }

                        // Charge pulses fire on frames 1, 21, 41, 61 and 81. The pitch `-1 +
                        // actiontimer / 50` rises from -0.98 on frame 1 to 0.62 on frame 81.
                        // `actiontimer / 20` (0 to 4) picks the colour index for both particles
                        // and selects the animation on frames 1, 41 and 81.
                        if (actiontimer % 20 == 1 && actiontimer < 100)
                        {
                            if (astral != null)
                            {
                                astral.PlaySoundsSavant(new int[2]{1, 9}, 1f);
                            }
                            Sound.Play("harshlaser", 0.5f, 1);
                            Sound.Play("charge", 1f, -1 + actiontimer / 10f / 5f);
                            Sound.Play("pulse", 0.7f, -1 + actiontimer / 10f / 5f);


                            attackanimationnum = 0;
                            if (actiontimer / 20 == 0)
                            {
                                SetAnimation(21);
                            }
                            if (actiontimer / 20 == 2)
                            {
                                SetAnimation(31);
                            }
                            if (actiontimer / 20 == 4)
                            {
                                SetAnimation(26);
                            }
                            new Particle(position, Vector2.Zero, 5, 10, 0, new Color(AstralDrill.GetColor(actiontimer / 20), (byte)0), AstralBlade.GetColor(actiontimer / 20, 1), 0, 40, Vector2.One, Vector2.One, (float)Math.PI / 4);
                            new Particle(position, Vector2.Zero, 5, 5, 0, Color.TransparentWhite, AstralDrill.GetColor(actiontimer / 20), 0, 40, Vector2.One, Vector2.One, (float)Math.PI / 4);
                        }
                        actiontimer++;
                    }
                }
                else if (beforepowerup == true && hit == true)
                {
                    hit = false;
                    player.control = false;
                    // When the two X positions are equal, `Math.Sign` gives 0 and the player's
                    // facing is left unchanged.
                    int dir = Math.Sign(position.X - player.positioncenter().X);
                    if (dir != 0)
                    {
                        player.direction = dir;
                    }
                    stunpercent = 1;
                }
                else if (action == Action.dash)
                {
                    if (actiontimer % 3 == 0)
                    {
                        // Every third frame an explosion sound plays at the boss, with volume
                        // `min(dashtimer, 1)` and pitch `2 * dashtimer - 1`; the pitch falls from
                        // 1 to -1 as the dash fades.
                        Sound.Play("explode", (float)Math.Min(dashtimer, 1), (float)dashtimer * 2 - 1, true, position);
                    }
                    actiontimer++;
                    if (dashtimer >= 0.5f)
                    {
                        SetAnimation(19);
                    }
                    // `movedelay` keeps counting down during the dash, so free movement can pick a
                    // new move on the first frame the boss stands again.
                    movedelay--;
                    direction = Math.Sign(movedir.X);
                    speed = movedir * 18 * (float)dashtimer;
                    dashtimer -= 1f / 45 * (60f / 60);
                    if (dashtimer <= 0)
                    {
                        action = Action.stand;
                        actiontimer = 0;
                    }
                }
                else if (action == Action.attack && (nextattack == AstralDrill.DrillTypeOverride.ShotF || nextattack == AstralDrill.DrillTypeOverride.ShotFD  || nextattack == AstralDrill.DrillTypeOverride.ShotFU))
                {
                    if (actiontimer == 0)
                    {
                        SetAnimation(26);
                    }
                    if (actiontimer % 13 == 3)
                    {
                        int burstnum = actiontimer / 13;
                        if (burstnum >= 2 && burstnum < 5)
                        {
                            if (burstnum == 4)
                            {
                                SetAnimation(29);
                            }
                            else
                            {
                                SetAnimation(28);
                            }
                            // Each burst fires `2 * altshots + 1` shots, where `altshots` is the
                            // phase plus one for a non-zero version. Phase 0 of version 0 fires
                            // one shot; phase 1 of a non-zero version fires five.
                            int altshots = phase;
                            if (version > 0)
                            {
                                altshots++;
                            }

                            // Phase 0 uses a single, higher-pitched laser sound; later phases add
                            // a second shot sound.
                            if (phase == 0)
                            {
                                Sound.Play("lasernew2", 1f, (Main.RandUnit() * 0.1f + 0.25f), true, position);
                            }
                            else
                            {
                                Sound.Play("shot3", 1f, 1, true, position);
                                Sound.Play("lasernew2", 1f, (Main.RandUnit() * 0.1f), true, position);
                            }

                            // Spawn offset and base aim depend on the shot type: level from (±42,
                            // -10), diagonally up from (±32, -40), or diagonally down from (±37,
                            // 14). The X sign follows `direction`.
                            Vector2 spawnvector = new Vector2(direction * 42, -10);
                            Vector2 directionvector = new Vector2(direction, 0);
                            if (nextattack == AstralDrill.DrillTypeOverride.ShotFU)
                            {
                                spawnvector = new Vector2(direction * 32, -40);
                                directionvector.Y = -1;
                            }
                            else if (nextattack == AstralDrill.DrillTypeOverride.ShotFD)
                            {
                                spawnvector = new Vector2(direction * 37, 14);
                                directionvector.Y = 1;
                            }

                            // Each shot starts along +X with a small random Y, scaled by a speed
                            // that falls with the burst number, `Lerp(9, 3, burstnum / 5)`: 6.6,
                            // 5.4 and 4.2 for bursts 2 to 4. It is then rotated by the base angle
                            // plus 0.3 radians per step from the centre, so five shots spread from
                            // -0.6 to 0.6 radians.
                            float baseangle = AngleTo(Vector2.Zero, directionvector);
                            for (int i = -altshots; i <= altshots; i++)
                            {

                                Color color;
                                // A single shot is green. With three shots, the centre is green
                                // and the sides yellow (red channel `|i|`). With five or more,
                                // shots are red, with green rising by a quarter per step outward.
                                if (altshots == 0)
                                {
                                    color = new Color(0f, 1f, 0f);
                                }
                                else if (altshots == 1)
                                {
                                    color = new Color(Math.Abs(i), 1f, 0f);
                                }
                                else
                                {
                                    color = new Color(1f, Math.Abs(i) / 4f, 0f);
                                }
                                new VirsShot(position + spawnvector, RotateVectorAroundPoint(new Vector2(1, Main.RandUnit() * 0.05f) * MathHelper.Lerp(9f, 3, (float)burstnum / 5), Vector2.Zero, i * 0.3f + baseangle), color, 5, 5, this);
                            }
                        } 
                        else if (burstnum > 1)
                        {
                            action = Action.stand;
                            actiontimer = -1;
                            attackdelay = 1000;
                        }
                    }

                    actiontimer++;
                }
                else if (action == Action.attack)
                {
                    if (actiontimer == 0)
                    {
                        SetAnimation(21);
                        shotnum = 0;
                    }
                    // While the window reports `stopmoving`, the boss is held in place.
                    if (astral != null && astral.stopmoving == true)
                    {
                        speed = Vector2.Zero;
                        movedir = Vector2.Zero;
                    }

                    if (actiontimer == attackchargetime)
                    {
                        SetAnimation(23);
                        astral = new SavantWindow(this, nextattack);
                        astral.Init();
                        // The window is updated once right away, so its `shootvector` and position
                        // are ready before the speed below and the first drill read them.
                        astral.Update();

                        if (nextattack == AstralDrill.DrillTypeOverride.FD)
                        {
                            speed = astral.shootvector * 10;
                        }

                        // For every type except U, the boss lunges toward the nearest player at
                        // speed 10.
                        if (nextattack != AstralDrill.DrillTypeOverride.U)
                        {
                            speed = AngleToVector(AngleTo(position, GetNearestPlayer(position))) * 10;
                        }
                    }
                    if (actiontimer > attackchargetime)
                    {
                        // The window's `arikandeletedelay` is refreshed to 20 on every frame after
                        // the charge.
                        astral.arikandeletedelay = 20;

                        if (actiontimer % 8 == 0)
                        {
                            shotnum++;
                            AstralDrill astraldrill = new AstralDrill(AngleTo(Vector2.Zero, astral.shootvector), this, astral, shotnum);
                            astraldrill.position = astral.position;
                        }

                        // Forward drill. While the player is more than 40 units away horizontally,
                        // the window's X aim and the boss's facing follow them. Vertically, speed
                        // eases 1/20 of the gap toward -5 or +5 when the player is more than 40
                        // units above or below; from a vertical speed of 0 with the player above,
                        // it becomes -0.25 on the first frame.
                        if (nextattack == AstralDrill.DrillTypeOverride.F)
                        {
                            Vector2 playerpos = GetNearestPlayer(position);
                            if (Math.Abs(position.X - playerpos.X) > 40)
                            {
                                astral.shootvector.X = direction;
                                FacePlayer();
                            }
                            if (playerpos.Y < position.Y - 40)
                            {
                                speed.Y += (-5 - speed.Y) / 20 * (60f / 60);
                            }
                            if (playerpos.Y > position.Y + 40)
                            {
                                speed.Y += (5 - speed.Y) / 20 * (60f / 60);
                            }
                        }
                        else
                        {
                            // Diagonal-down drill: unless the window has stopped, speed eases a
                            // tenth of the way each frame toward (7 * direction, 7). Other types
                            // add a 0.2 push toward the nearest player, measured from a point 50
                            // units out along the aim, but only while speed is under 8.
                            if (nextattack == AstralDrill.DrillTypeOverride.FD)
                            {
                                if (astral.stopmoving == true)
                                {
                                    speed = Vector2.Zero;
                                }
                                else
                                {
                                    speed += (new Vector2(direction, 1)  * 7 - speed) / 10 * (60f / 60);
                                }
                            }
                            else if (DistanceSq(Vector2.Zero, speed) < 8 * 8)
                            {
                                Vector2 anchor = position + astral.shootvector * 50;
                                speed += AngleToVector(AngleTo(anchor, GetNearestPlayer(position))) * (60f / 60) * 0.2f;
                            }
                        }

                        // The three `Drill*` types end a fixed `brickheight` frames after the
                        // charge time. The others end when `drillpower` fills, except FD, which
                        // keeps going while its window moves and the boss's Y is not past
                        // `playheight`.
                        if (nextattack == AstralDrill.DrillTypeOverride.DrillF || nextattack == AstralDrill.DrillTypeOverride.DrillFD || nextattack == AstralDrill.DrillTypeOverride.DrillFU)
                        {
                            if (actiontimer > brickheight + attackchargetime)
                            {
                                drillpower = 0.0f;
                                action = Action.stand;
                                astral.deleting = true;
                                movedelay = 0;
                                attackdelay = 0;
                                SetAnimation(25);
                            }
                        }
                        else if (nextattack != AstralDrill.DrillTypeOverride.FD || astral.stopmoving == true || position.Y > playheight)
                        {
                            // `drillpower` gains `rate / ticstocharge` per frame and ends at
                            // `rate`, so the attack lasts about `ticstocharge` frames whatever the
                            // rate: 120 in phase 0 and 150 in phase 1. The rate is 0.5, plus 0.5
                            // for phase 1 and 0.5 for a non-zero version; for example, 1.5 / 150
                            // gives 0.01 per frame.
                            float astraldrillchargerate = 0.5f;
                            int ticstocharge = 120;
                            if (phase == 1)
                            {
                                astraldrillchargerate += 0.5f;
                                ticstocharge += 30;
                            }
                            if (version > 0)
                            {
                                astraldrillchargerate += 0.5f;
                            }
                            drillpower += astraldrillchargerate / ticstocharge / (60f / 60);
                            if (drillpower >= astraldrillchargerate)
                            {
                                // Ending the drill marks the window for deletion and zeroes both
                                // delays. Free movement then picks a move on its first frame, and
                                // the next drill attack comes 90 frames later.
                                drillpower = 0.0f;
                                action = Action.stand;
                                astral.deleting = true;
                                movedelay = 0;
                                attackdelay = 0;
                                SetAnimation(25);
                            }
                        }
                    }
                    actiontimer++;
                }
                else if (action == Action.taunt)
                {
                    if (position.Y < 300 + cameray)
                    {
                        speed.Y += (3 - speed.Y) / 20 * (60f / 60);
                    }
                    if (position.Y > 500 + cameray)
                    {
                        speed.Y += (-3 - speed.Y) / 20 * (60f / 60);
                    }
                    if (animation != 17 && animation != 30)
                    {
                        SetAnimation(30);
                    }

                    if (actiontimer < 5 * 15 && deadtimer > 90)
                    {
                        deadtimer = 90;
                    }
                    actiontimer++;
                }
                else if (action == Action.stand)
                {
                    // Outside marathon mode, a dead player turns the boss to the taunt, with a
                    // music call when track 7 is playing.
                    if (player.alive == false && !marathonmode && action != Action.taunt)
                    {
                        action = Action.taunt;
                        actiontimer = 0;
                        if (Sound.currentsong == 7)
                        {
                            Sound.MusicPlay(7, 1, 1, false, 2 * 60);
                        }
                    }

                    // The shot aim snaps the angle to the nearest multiple of 45 degrees, so 100
                    // degrees becomes 90. Straight up or down (|X| under 0.1) fires nothing. Level
                    // fires ShotF, negative Y fires ShotFU and positive Y fires ShotFD, each only
                    // when `AttackPrep` allows it. The animation index is set either way.
                    if (attackdelay == 40)
                    {
                        FacePlayer();
                        float angle = AngleTo(position, GetNearestPlayer(position));
                        angle = (float)Math.Round(angle / MathHelper.PiOver4) * MathHelper.PiOver4;
                        Vector2 direc = AngleToVector(angle);
                        if (Math.Abs(direc.X) >= 0.1f)
                        {
                            if (Math.Abs(direc.Y) < 0.1f)
                            {
                                if (AttackPrep(AstralDrill.DrillTypeOverride.ShotF))
                                {
                                    Attack(AstralDrill.DrillTypeOverride.ShotF);
                                }
                                attackanimationnum = 0;
                            }
                            else
                            {
                                if (direc.Y < 0)
                                {
                                    if (AttackPrep(AstralDrill.DrillTypeOverride.ShotFU))
                                    {
                                        Attack(AstralDrill.DrillTypeOverride.ShotFU);
                                    }
                                    attackanimationnum = 1;
                                }
                                else
                                {
                                    if (AttackPrep(AstralDrill.DrillTypeOverride.ShotFD))
                                    {
                                        Attack(AstralDrill.DrillTypeOverride.ShotFD);
                                    }
                                    attackanimationnum = 2;
                                }
                            }
                        }
                        // If no shot started, the boss sidesteps at speed 10, perpendicular to the
                        // line to the player. `rand.Next(0, 2) * 2 - 1` yields -1 or 1, choosing a
                        // 90-degree turn either way.
                        if (action != Action.attack)
                        {
                            speed = AngleToVector(AngleTo(position, GetNearestPlayer(position)) + MathHelper.PiOver2 * (rand.Next(0, 2) * 2 - 1)) * 10;
                        }
                    }
                    // Switches the movement animation by horizontal speed relative to facing.
                    // Moving forward faster than 1 picks 4, moving backward picks 1, and
                    // animations 2 and 5 change to 3 and 6 once speed drops under 1.
                    if (animation == 0 && speed.X * direction > 1f)
                    {
                        SetAnimation(4);
                    }
                    if (animation == 0 && speed.X * direction < -1f)
                    {
                        SetAnimation(1);
                    }
                    if (animation == 2 && Math.Abs(speed.X) < 1f)
                    {
                        SetAnimation(3);
                    }
                    if (animation == 5 && Math.Abs(speed.X) < 1f)
                    {
                        SetAnimation(6);
                    }

                    // When the move countdown runs out, one time in ten the boss dashes left or
                    // right. Otherwise `movedir` is blended 70% toward the nearest player's angle
                    // plus a random offset, turned a further 90 degrees either way when ground
                    // blocks the path, and the next choice comes 30 frames later.
                    movedelay--;
                    if (movedelay <= 0f)
                    {
                        if (rand.Next(0, 10) == 0)
                        {
                            direction = rand.Next(0, 2) * 2 - 1;
                            if (direction == 0)
                            {
                                direction = 1;
                            }
                            action = Action.dash;
                            movedir = new Vector2(direction, 0);
                            actiontimer = 0;
                            dashtimer = 1;
                        }
                        else
                        {
                            float movedirweight = 0.7f;
                            float movetoangle = AngleTo(position, GetNearestPlayer(position)) + Main.RandUnit() / 2;
                            if (GroundInWay() == true)
                            {
                                movetoangle += (rand.Next(0, 2) * 2 - 1) * (float)Math.PI / 2;
                            }
                            // Example of the blend: with `movedir` (1, 0) and a target direction
                            // (0, 1), the result is (0.3, 0.7), which is not normalised.
                            movedir += (AngleToVector(movetoangle) - movedir) * movedirweight;
                            movetimer = 0;
                            movedelay = 30;
                            FacePlayer();
                        }
                    }
                    // `movetimer` grows by 1/30 per frame from 0, so the push `movedir * movetimer
                    // * 0.5` increases for 30 frames and then stops until the next move resets the
                    // timer.
                    if (movetimer < 1f)
                    {
                        speed += movedir * movetimer * 0.5f * (60f / 60);
                        movetimer += 1f / 30 * (60f / 60);
                    }
                    attackdelay++;
                    if (attackdelay >= 90)
                    {
                        action = Action.attack;
                        actiontimer = 0;
                        drillpower = 0;
                    
                        // Drill attack choice. The snapped angle gets a random offset scaled by 20
                        // degrees, so aims near a diagonal can land on either side of the
                        // thresholds below.
                        float angle = AngleTo(position, GetNearestPlayer(position));
                        angle = (float)Math.Round(angle / MathHelper.PiOver4) * MathHelper.PiOver4;
                        Vector2 direc = AngleToVector(angle + Main.RandUnit() * MathHelper.ToRadians(20));
                        
                        // In phase 1 or a non-zero version, one time in three the aim is forced
                        // straight up or down toward the player's side, but only if gem slot 0
                        // (above) or 4 (below) is set. Ground in the way instead causes a dash
                        // three times in four, and that takes priority.
                        bool altattack = (phase > 0 || version > 0) && rand.Next(0, 3) == 0;
                        if (GroundInWay() == true && rand.Next(0, 4) > 0)
                        {
                            action = Action.dash;
                            movedir = new Vector2(rand.Next(0, 2) * 2 - 1, 0);
                            actiontimer = 0;
                            dashtimer = 1f;
                        }
                        else if (altattack == true)
                        {
                            if (GetNearestPlayer(position).Y < position.Y)
                            {
                                if (gems[0] == true)
                                {
                                    direc = new Vector2(0, -1);
                                }
                            }
                            else
                            {
                                if (gems[4] == true)
                                {
                                    direc = new Vector2(0, 1);
                                }
                            }
                        }

                        if (action != Action.dash)
                        {
                            AstralDrill.DrillTypeOverride astraldrilltype;
                            AstralDrill.DrillTypeOverride altastraldrilltype;
                            // Direction thresholds: |X| under 0.2 (within about 11.5 degrees of
                            // vertical) picks U or D, |Y| under 0.2 picks F, and otherwise FU or
                            // FD by the sign of Y. Each choice has a fallback used when
                            // `AttackPrep` rejects it. For U and D, the fallback is the diagonal
                            // type if its gem is ready, else the matching Drill type.
                            if (Math.Abs(direc.X) < 0.2f)
                            {
                                if (direc.Y < 0)
                                {
                                    astraldrilltype = AstralDrill.DrillTypeOverride.U;
                                    if (IsGemReady(AstralDrill.DrillTypeOverride.FU))
                                    {
                                        altastraldrilltype = AstralDrill.DrillTypeOverride.FU;
                                    }
                                    else
                                    {
                                        altastraldrilltype = AstralDrill.DrillTypeOverride.DrillFU;
                                    }

                                    attackanimationnum = 3;
                                }
                                else
                                {
                                    astraldrilltype = AstralDrill.DrillTypeOverride.D;
                                    if (IsGemReady(AstralDrill.DrillTypeOverride.FD))
                                    {
                                        altastraldrilltype = AstralDrill.DrillTypeOverride.FD;
                                    }
                                    else
                                    {
                                        altastraldrilltype = AstralDrill.DrillTypeOverride.DrillFD;
                                    }

                                    attackanimationnum = 4;
                                }
                            }
                            else if (Math.Abs(direc.Y) < 0.2f)
                            {
                                astraldrilltype = AstralDrill.DrillTypeOverride.F;
                                altastraldrilltype = AstralDrill.DrillTypeOverride.DrillF;

                                attackanimationnum = 0;
                            }
                            else if (direc.Y < 0)
                            {
                                astraldrilltype = AstralDrill.DrillTypeOverride.FU;
                                altastraldrilltype = AstralDrill.DrillTypeOverride.DrillFU;

                                attackanimationnum = 1;
                            }
                            else
                            {
                                astraldrilltype = AstralDrill.DrillTypeOverride.FD;
                                altastraldrilltype = AstralDrill.DrillTypeOverride.DrillFD;

                                attackanimationnum = 2;
                            }
                            // A primary attack charges for 20 frames before its window appears; a
                            // fallback charges for only 5. The fallback's animation index is
                            // switched to the diagonal one, so a vertical aim that falls back is
                            // animated as a diagonal.
                            if (AttackPrep(astraldrilltype))
                            {
                                Attack(astraldrilltype);
                                attackchargetime = 20;
                            }
                            else
                            {
                                if ((altastraldrilltype == AstralDrill.DrillTypeOverride.DrillFD || altastraldrilltype == AstralDrill.DrillTypeOverride.FD))
                                {
                                    attackanimationnum = 2;
                                }
                                if ((altastraldrilltype == AstralDrill.DrillTypeOverride.DrillFU || altastraldrilltype == AstralDrill.DrillTypeOverride.FU))
                                {
                                    attackanimationnum = 1;
                                }
                                Attack(altastraldrilltype);
                                attackchargetime = 5;
                            }
                        }
                    }
                }
                else if ((astral == null || astral.delete == true || action == Action.attack))
                {
                    // The horizontal gap held between boss and player during the clash and its
                    // lead-in.
                    int diff = 380;

                    // While dying or clashing, speed decays 3% per frame. The boss eases 1/20 of
                    // the way toward mid-screen height, never above `cameray + 200`, and pulls the
                    // player's centre toward the same height. If the player controls an enemy, the
                    // boss follows the player's height instead.
                    if (action == Action.dying || action == Action.clashing)
                    {
                        speed *= 0.97f;
                        
                        if (player.enemycontrolling == null)
                        {
                            position.Y += (screenheight / 2 + cameray - position.Y) / 20 * (60f / 60);
                            if (position.Y < cameray + 200)
                            {
                                position.Y = cameray + 200;
                            }

                            player.position.Y += (position.Y - player.positioncenter().Y) / 20 * (60f / 60);
                        }
                        else
                        {
                            position.Y += (player.positioncenter().Y - position.Y) / 20 * (60f / 60);
                        }
                    }
                    // Once the finale drills are on, every 6 frames the player fires an astral
                    // drill at the boss and the boss fires one back from a fresh window.
                    // `player.shootangle` is 180 when the boss faces right and 0 when it faces
                    // left. The boss's drill flies the opposite way and starts `brickheight` ahead
                    // of its window.
                    if (displaydrills == true)
                    {
                        marathonfulldeath = true;

                        player.direction = Math.Sign(position.X - player.position.X);
                        if (actiontimer % 6 == 0)
                        {
                            player.shootangle = 90 + direction * 90;
                            player.shotnum = 5;
                            AstralDrill astralDrill = new AstralDrill(MathHelper.ToRadians(player.shootangle), player);
                            // Every savant window in the player's shot list gets `drilldirection`
                            // -1 with each volley.
                            for (int i = 0; i < System.Linq.Enumerable.Count(playershots); i++)
                            {
                                if (playershots[i] is SavantWindow)
                                {
                                    (playershots[i] as SavantWindow).drilldirection = -1;
                                }
                            }
                            player.shotdelay = 10;
                            (player as Savant).shooting = true;
                            

                            SavantWindow drill = new SavantWindow(this, AstralDrill.DrillTypeOverride.F);
                            drill.Update();
                            shotnum++;
                            new AstralDrill(MathHelper.ToRadians(player.shootangle + 180), this, drill, shotnum).position = drill.position + new Vector2(direction * brickheight, 0);
                            
                            // During the clash, sparks appear `diff / 2` in front of the boss,
                            // where the two streams meet: one white-to-red streak and four
                            // white-to-purple streaks flying left or right.
                            if (displaydrillsclashing == true)
                            {
                                new Particle(position + new Vector2(direction * diff / 2, 0), Vector2.Zero, 4, 4f, 7f, Color.White, Color.Red, Main.RandUnit(), 10, new Vector2(0.05f, 1), new Vector2(0, 1), Main.RandUnit() / 5);
                                for (int i = 0; i < 4; i++)
                                {
                                    Vector2 makespeed = new Vector2(rand.Next(0, 2) * 2 - 1, Main.RandUnit()) * 10;
                                    new Particle(position + new Vector2(direction * diff / 2, 0), makespeed, 4, 4f, 7f, Color.White, Color.Purple, Main.RandUnit(), 10, new Vector2(1, 0.05f), new Vector2(1, 0), AngleTo(Vector2.Zero, makespeed));
                                }
                            }
                        }
                        CutsceneMaster = this;
                    }

                    // Clash struggle. Each frame with a press of any listed button pushes the boss
                    // back by `7 + numbuttonspressed / 20`, with presses counted up to 200; that
                    // is 7.05 on the first press and 17 from the 200th. Between presses the boss
                    // drifts forward, and whoever is driven to the edge behind them loses.
                    if (action == Action.clashing)
                    {
                        displaydrillsclashing = true;
                        if (actiontimer % 3 == 0)
                        {
                            ShakeScreen(12, 3);
                        }
                        if (actiontimer % 7 == 0)
                        {
                            Sound.Play("servo", 0.3f, (float)rand.NextDouble() * 0.5f + 0.5f);
                            Sound.Play("servo", 0.5f, (float)buttonpresstimer * 1.2f);
                        }
                        // `buttonpresstimer` jumps to 1 on a press and falls by 0.05 per frame to
                        // 0. The second servo sound's pitch follows it, dropping over 20 frames
                        // without presses.
                        buttonpresstimer -= 0.05f * (60f / 60);
                        if (buttonpresstimer < 0)
                        {
                            buttonpresstimer = 0;
                        }
                        framessincebuttonpress++;
                        if (input.ShotCurrent() == input.push || input.ShotSuper() == input.push || input.Shot(0) == input.push || input.Shot(1) == input.push || input.Shot(2) == input.push || input.Jump() == input.push || input.Dodge() == input.push || input.SwitchL() == input.push || input.SwitchR() == input.push)
                        {
                            // Ten lightning particles burst from the meeting point, alternating
                            // magenta and blue.
                            for (int i = 0; i < 10; i++)
                            {
                                ParticleSp particle = new ParticleSp(ParticleSpType.Lightning);
                                particle.position = position + new Vector2(direction * diff / 2, 0);
                                particle.position2 = particle.position;
                                particle.speed = AngleToVector(RandAngle()) * 20;
                                particle.deletetime = 2;
                                particle.customlasercolor = true;
                                particle.laserwidth *= 5;
                                particle.deletespeed *= 2;
                                if (i % 2 == 0)
                                {
                                    particle.colortarget = new Color(255, (byte)0, 255);
                                }
                                else
                                {
                                    particle.colortarget = new Color(0, (byte)128, 255);
                                }
                            }

                            numbuttonspressed++;
                            if (numbuttonspressed > 200)
                            {
                                numbuttonspressed = 200;
                            }
                            float speed3 = 1;
                            if (version > 0)
                            {
                                speed3 = 1f;
                            }
                            position.X += -(7 + numbuttonspressed / 20f) * direction * speed3;
                            Sound.Play("zap", 1f, Main.RandUnit() * 0.3f, true, player.positioncenter());
                            Sound.Play("glass", 1f, 1, true, player.positioncenter());
                            Sound.Play("lightning", 1f, 1, true, player.positioncenter());
                            buttonpresstimer = 1;
                            framessincebuttonpress = 0;
                        }

                        // Bounds for the meeting point `position.X + direction * diff / 2`, which
                        // by default stays within 0 to 800. For non-zero versions the far limit
                        // swings over 600 frames: with t = actiontimer / 600 clamped to 1, `sin(t
                        // * 3π/2)` is 0, 1, 0, -1 at t = 0, 1/3, 2/3 and 1, and negative values
                        // are scaled by 1.5. So `max2 = 400 - 140 * value` runs 400, 260, 400,
                        // 610. Facing right mirrors the range to `800 - max2` to 800.
                        player.standstilltime = 0;
                        float min2 = 0;
                        float max2 = 800;
                        if (version > 0)
                        {
                            float speed2 = (float)actiontimer / 60f / 10f;
                            speed2 = MathHelper.Clamp(speed2, 0f, 1f);
                            speed2 = (float)Math.Sin(speed2 * MathHelper.TwoPi * 3f / 4f);
                            if (speed2 < 0)
                            {
                                speed2 *= 1.5f;
                            }
                            max2 = 400 - speed2 * 140;
                        }
                        if (direction > 0)
                        {
                            min2 = 800 - max2;
                            max2 = 800;
                        }
                        // The meeting point is moved back inside the bounds one unit at a time.
                        while (position.X + direction * diff / 2 > max2)
                        {
                            position.X -= 1;
                        }
                        while (position.X + direction * diff / 2 < min2)
                        {
                            position.X += 1;
                        }
                        actiontimer++;
                        // The player is pinned `diff` ahead of the boss, with their centre at the
                        // boss's height, and neither side keeps any speed.
                        player.position.Y = position.Y + (player.position.Y - player.positioncenter().Y);
                        player.position.X = position.X + direction * diff;

                        if (animation != 24)
                        {
                            SetAnimation(24);
                        }

                        speed = Vector2.Zero;
                        player.xspeed = 0;
                        player.yspeed = 0;
                        // Win: when the boss is pushed within 20 units of the edge behind it, hit
                        // points drop to 0 and `spawning` is set, with shatter sounds and a music
                        // fade.
                        if ((position.X > screenwidth - 20 && direction < 0) || (position.X < 20 && direction > 0))
                        {
                            position.X += 50 * direction;
                            hitpoints = 0;
                            spawning = true;
                            Sound.Play("glass2", 1f, 0);
                            Sound.Play("glass2", 1f, -1);
                            Sound.MusicFade(2 * 60);
                        }
                        // While the player is within 25 units of the edge behind them, they are
                        // damaged every frame, forced into a hurt animation and left without
                        // control. The kill only happens when `DamagePlayer` returns true, the
                        // player was on 1 hit point and no button was pressed for more than 30
                        // frames. The boss then taunts, and savant hats are removed from the
                        // player's shots.
                        if ((player.position.X > screenwidth - 25 && direction > 0) || (player.position.X < 25 && direction < 0))
                        {
                            int hp = player.hitpoints;
                            player.control = true;
                            bool die = DamagePlayer(position, 0.5f, -1, direction, true, this);
                            player.animation = 21;
                            player.frame = 0;
                            player.control = false;

                            if (die == true && hp == 1 && framessincebuttonpress > 0.5f * 60f)
                            {
                                player.position.X -= direction * 30;

                                action = Action.taunt;
                                actiontimer = 0;
                                player.KillPlayer(position, this);
                                player.control = true;
                                for (int i = 0; i < Enumerable.Count(playershots); i++)
                                {
                                    if (playershots[i] is SavantHat)
                                    {
                                        playershots[i].delete = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Forward drift when the player isn't at the edge. `speed4` starts at
                            // 1 (version 0) or `3 - min(t / 1200, 1)`, plus an opening boost of `1
                            // - min(t / 120, 1)`. Version 0 therefore drifts 0.4 * 2 = 0.8 per
                            // frame at t = 0 and 0.4 from t = 120. The step rises from 0.4 to 0.6
                            // once there have been 10 presses or 300 frames.
                            float speed4 = 1;

                            if (version > 0)
                            {
                                speed4 = 3 - Math.Min((float)actiontimer / 20f / 60f, 1);
                            }
                            speed4 += 1 - Math.Min((float)actiontimer / 2f / 60f, 1);

                            if (numbuttonspressed < 10 && actiontimer < 0.5 * 60 * 10)
                            {
                                position.X += 0.4f * direction * speed4;
                            }
                            else
                            {
                                position.X += 0.6f * direction * speed4;
                            }
                        }
                    }

                    // Stunned and dying share a timeline. For the first 19 frames animation 20 is
                    // held on its first frame, up to frame 30 speed decays 5% per frame, and after
                    // 30 horizontal speed is zeroed and the next step is chosen. `playerdir` is -1
                    // when the player is to the right.
                    if (action == Action.stunned || action == Action.dying)
                    {
                        int playerdir = 1;
                        if (player.position.X > position.X)
                        {
                            playerdir = -1;
                        }
                        // Each dying frame clears this boss's shots, sets `hixantpercent` to 1 and
                        // turns the boss toward the player. Unless the player controls an enemy,
                        // the player's collision is also switched off.
                        if (action == Action.dying)
                        {
                            foreach (EnemyShot x in enemyshots)
                            {
                                if (x.owner == this)
                                {
                                    x.delete = true;
                                }
                            }
                            hixantpercent = 1;
                            direction = -playerdir;
                            if (player.enemycontrolling == null)
                            {
                                player.ignorecollision = true;
                            }
                        }
                        actiontimer++;
                        if (actiontimer < 20)
                        {
                            SetAnimation(20);
                            animframe = 0f;
                        }
                        if (actiontimer > 30)
                        {
                            speed.X = 0;
                        }
                        else
                        {
                            speed *= 0.95f;
                            // During the first 30 dying frames, boss and player each move 1/20 of
                            // the way per frame toward opposite edges, 30 units inside. The boss
                            // goes to the side behind it and the player to the side the boss
                            // faces.
                            if (action == Action.dying)
                            {
                                position.X += (screenwidth / 2 + (screenwidth / 2 - 30) * -direction - position.X) / 20 * (60f / 60);
                                player.position.X += (screenwidth / 2 + (screenwidth / 2 - 30) * direction - player.position.X) / 20 * (60f / 60);
                            }
                        }

                        // The first time frame 30 is reached, the finale drills start and the
                        // timer is rewound by 25, so frames 6 to 30 play again with drills firing.
                        // `displaydrills` stays on afterward, so the rewind happens once.
                        if (actiontimer == 30 && action == Action.dying)
                        {
                            if (displaydrills == false)
                            {
                                displaydrills = true;
                                actiontimer -= 25;
                            }
                        }
                        if (actiontimer > 30)
                        {
                            if (action == Action.dying)
                            {
                                // Past frame 30 while dying, a Dengrahx controlled by the player
                                // is reset every frame.
                                if (player.enemycontrolling != null && player.enemycontrolling is Dengrahx)
                                {
                                    (player.enemycontrolling as Dengrahx).Reset();
                                }
                            }

                            if (actiontimer > 30)
                            {
                                if (action == Action.dying)
                                {
                                    // Dying timeline after frame 30: animation 4 at 84, a cut-off
                                    // line of dialogue at 100 when the player controls a Virs or
                                    // Dengrahx, and the finishing checks below from 91 on.
                                    if (actiontimer == 30 + 54)
                                    {
                                        SetAnimation(4);
                                    }

                                    if (actiontimer == 30 + 70)
                                    {
                                        if (player.enemycontrolling != null)
                                        {
                                            if (player.enemycontrolling is Virs || player.enemycontrolling is Dengrahx)
                                            {
                                                Cutscene.NonStoppingDialogue(new DialogueBox("I will never give u-", font, new Vector2(400, 150), 400, "Arikan", 1, 0) { fontEffect = FontEffect.Shake });
                                            }
                                        }
                                    }

                                    if (actiontimer > 30 + 60)
                                    {
                                        // A controlled Virs within 120 units finishes the boss
                                        // with its claw. The first frame sets `clawsmash`. Once
                                        // the Virs reports `clawsmashed`, the boss explodes
                                        // (orange for version 0, grey otherwise), play freezes for
                                        // 15 frames and hit points drop to 0.
                                        if (player.enemycontrolling != null && player.enemycontrolling is Virs && DistanceSq(player.positioncenter(), position) < 120 * 120)
                                        {
                                            if ((player.enemycontrolling as Virs).clawsmashed == true)
                                            {
                                                Sound.Play("shing", 0.7f, -0.5f, true, position);
                                                ShakeScreen(50, 30);
                                                Sound.Play("explode2", 0.7f, -1, true, position);
                                                Sound.Play("explode2", 0.7f, 1, true, position);
                                                if (player.enemycontrolling.version == 0)
                                                {
                                                    BigExplosion(position, 3, 0.5f, 0.3f, Color.Orange);
                                                }
                                                else
                                                {
                                                    BigExplosion(position, 3, 0.5f, 0.3f, Color.Gray);
                                                }
                                                FreezeForFrames(15);
                                                hitpoints = 0;
                                                spawning = true;
                                                SetAnimation(21);
                                            }
                                            else
                                            {
                                                (player.enemycontrolling as Virs).clawsmash = true;
                                            }
                                        }
                                        else if (playerdir != -direction || DistanceSq(player.positioncenter(), position) < diff * diff)
                                        {
                                            // When the facing check fails or the player's centre
                                            // is within `diff` units, boss and player are placed
                                            // `diff` apart around screen centre and the clash
                                            // begins. It opens with the cut-in handled at the top
                                            // of this method.
                                            player.position.X = screenwidth / 2 + diff * direction / 2;
                                            position.X = screenwidth / 2 - diff * direction / 2;

                                            action = Action.clashing;
                                            actiontimer = 0;
                                            attackanimationnum = 0;
                                            ScreenFlash(1f, 40);
                                            Sound.Play("shing", -1);
                                            hixantpercent = 0;
                                            SetAnimation(22);
                                            cutinanimation = 0;
                                            inEnemyCutscene = true;
                                            CutsceneMaster = this;
                                        }
                                        else
                                        {
                                            // Until then, the player is run toward the boss. Both
                                            // face each other, and a controlled enemy copies the
                                            // facing. The player's speed is `(actiontimer - 90) /
                                            // 5 + 2`: 2.2 at frame 91, capped at 20 from frame
                                            // 180. The boss moves toward the player at the same
                                            // speed, and input stays blocked because the 10-frame
                                            // lock is renewed every frame.
                                            if (actiontimer == 91)
                                            {
                                                SetAnimation(1);
                                            }
                                            player.direction = playerdir;
                                            if (player.enemycontrolling != null)
                                            {
                                                player.enemycontrolling.direction = player.direction;
                                                if (player.enemycontrolling is Virs)
                                                {
                                                    (player.enemycontrolling as Virs).walkdirection = player.direction;
                                                }
                                            }
                                            player.xspeed = (actiontimer - 90) / 5f + 2;
                                            if (player.xspeed > 20)
                                            {
                                                player.xspeed = 20;
                                            }
                                            speed.X = player.xspeed * direction;
                                            player.noinputframes = 10;
                                        }
                                        // A controlled Dengrahx is pulled toward the boss by 0.1
                                        // per frame, and within 120 units the boss is removed at
                                        // once.
                                        if (player.enemycontrolling != null && player.enemycontrolling is Dengrahx)
                                        {
                                            player.enemycontrolling.speed.X -= direction * 0.1f;
                                            if (DistanceSq(player.positioncenter(), position) < 120 * 120)
                                            {
                                                hitpoints = 0;
                                                spawning = true;
                                                SetAnimation(-1);
                                            }
                                        }
                                    }
                                }
                                else if (beforepowerup == true)
                                {
                                    // A stunned boss that can still power up goes to the power-up
                                    // with animation 24; otherwise it faces the player and stands.
                                    action = Action.poweringup;
                                    actiontimer = 0;
                                    SetAnimation(24);
                                }
                                else
                                {
                                    FacePlayer();
                                    action = Action.stand;
                                    actiontimer = 0;
                                    SetAnimation(0);
                                }
                            }
                            // Invincibility covers the first 30 frames of a stun or death.
                            // Afterward it is lifted unless the boss is dying or can still power
                            // up.
                            if (action != Action.dying && beforepowerup == false)
                            {
                                invincible = false;
                            }
                        }
                        else
                        {
                            invincible = true;
                        }
                    }
                    else if (action == Action.stand)
                    {
                        if (Cheats.Active(Cheat.Yolomo) || Cheats.Active(Cheat.Yinimro))
                        {
                            if (animation == 7)
                            {
                                SetAnimation(8);
                                if (!customlevel)
                                {
                                    Sound.MusicPlay(7, 1, 48);
                                }
                            }
                        }
                        else
                        {
                            if (actiontimer == -1 && Cutscene.inCutscene == false && mission != lastmission)
                            {
                                if (version == 0)
                                {
                                    Cutscene.StartCutscene("ArikanS");
                                }
                                else
                                {
                                    Cutscene.StartCutscene("ArikanHardS");
                                }
                            }
                            if (Cutscene.currentScene == "ArikanS" || Cutscene.currentScene == "ArikanHardS")
                            {
                                player.target = player.positioncenter();
                            }
                            if (actiontimer == 0 && Cutscene.inCutscene == true)
                            {
                                actiontimer = -1;
                            }
                            if (Cutscene.OnTrigger("ThrowSword") == true || (mission == lastmission && actiontimer == -1))
                            {
                                Vector2 xybranch = new Vector2(position.X - 300, cameray - 50);
                                while (TerrainCheckCamera(xybranch - new Vector2(0, 8)) == true && xybranch.Y < playheight - screenbottomthreshold)
                                {
                                    xybranch.Y += 1;
                                }
                                xybranch.Y += 5;
                                new Items.WeaponPickup(xybranch, 18, maxammo, false).thresholdy = position.Y;
                            }
                            actiontimer++;
                            if (player.control == true && player.enemycontrolling != null)
                            {
                                int branch = 0;
                                while (branch < Enumerable.Count(Items.itempickups) && (!(Items.itempickups[branch] is Items.WeaponPickup) || (Items.itempickups[branch] as Items.WeaponPickup).type != 18))
                                {
                                    branch++;
                                }
                                if (branch < Enumerable.Count(Items.itempickups))
                                {
                                    Rectangle drillhurthitbox2 = player.GetDamageHitbox();
                                    drillhurthitbox2.Inflate(0, 20);
                                    if (drillhurthitbox2.Contains(new Point((int)Items.itempickups[branch].position.X, (int)Items.itempickups[branch].position.Y - 50)))
                                    {
                                        Cutscene.StartCutscene("ArikanSwordBroken");
                                        FreezeForFrames(10);
                                        BigExplosion(Items.itempickups[branch].position, brickheight, 0.5f, 1, Color.White);
                                        Sound.Play("glass2", 0.8f, 0);
                                        Sound.Play("glass", 1f, -1);
                                        Sound.Play("glass", 1f, 0);
                                        hixantpercent = 0;
                                        SetAnimation(20);
                                        Items.itempickups.RemoveAt(branch);
                                    }
                                }
                            }
                            if (player.control == true && semiinvincible == true && animation == 7 && damagecolor == 0)
                            {
                                waitingtime++;
                                if (waitingtime == 10 * 60)
                                {
                                    Cutscene.NonStoppingDialogue(new DialogueBox("Why do you idle? Do you feel unprepared?", font, new Vector2(200, 200), 400, "Arikan", 1));
                                }
                                else if (waitingtime == 20 * 60)
                                {
                                    Cutscene.NonStoppingDialogue(new DialogueBox("I grow impatient. I will not allow you to back down on my challenge!", font, new Vector2(200, 200), 400, "Arikan", 1));
                                }
                                else if (waitingtime == 30 * 60 || hitpoints < hitpointmax - 20)
                                {
                                    if (Cutscene.inCutscene == false && semiinvincible == true)
                                    {
                                        semiinvincible = false;
                                        waitingtime = 0;
                                        hit = false;
                                        knockback = Vector2.Zero;
                                        invincible = true;
                                        Cutscene.StartCutscene("ArikanPissedOff");
                                    }
                                }
                            }
                            if (player.control == false && Cutscene.inCutscene == false)
                            {
                                semiinvincible = false;
                                if (waitingtime >= 10 * 60)
                                {
                                    Cutscene.ClearDialogue();
                                }
                                waitingtime = 0;
                                if (Cutscene.currentScene == "ArikanPissedOff")
                                {
                                    player.target = player.positioncenter();
                                }
                            }
                            if (Cutscene.inCutscene == true)
                            {
                                camerafocuspoints.Add(position);
                            }

                            if (Cutscene.OnTrigger("ArikanPose") == true || (mission == lastmission && animation == 7 && (player.weapon[0] == 18 || player.weapon[1] == 18 || player.weapon[2] == 18)))
                            {
                                SetAnimation(8);
                                if (!customlevel)
                                {
                                    Sound.MusicPlay(7, 1, 48);
                                }
                            }
                        }
                        if (Cutscene.OnTrigger("ArikanDestroyAstral") == true)
                        {
                            int branch = 0;
                            while (!(Items.itempickups[branch] is Items.WeaponPickup) || (Items.itempickups[branch] as Items.WeaponPickup).type != 18)
                            {
                                branch++;
                            }
                            direction = -1;
                            position = Items.itempickups[branch].position + new Vector2(100, -60);
                            ScreenFlash(1f, 20);
                            Sound.Play("ninja", 1f, -1);
                            Sound.Play("ninja", 1f, 1);
                            Sound.Play("glass2", 1f, 0f);
                            movedir = new Vector2(-1, 0);
                            actiontimer = 1;
                            dashtimer = 1;
                            direction = -1;
                            Items.itempickups.RemoveAt(branch);
                            skippedAstral = true;
                        }
                        if (Cutscene.currentScene == "ArikanPissedOff")
                        {
                            player.direction = Math.Sign(position.X - player.position.X);
                        }
                        if (Cutscene.currentScene == "ArikanPissedOff" && dashtimer > 0)
                        {
                            Sound.Play("explode", (float)Math.Min(dashtimer, 1), (float)dashtimer * 2 - 1, true, position);
                            if (dashtimer >= 0.5f)
                            {
                                SetAnimation(19);
                            }
                            speed = movedir * 15 * (float)dashtimer;
                            dashtimer -= 1f / 35;
                            if (dashtimer <= 0)
                            {
                                direction = Math.Sign(player.position.X - position.X);
                                SetAnimation(26);
                            }
                            player.target = player.positioncenter();
                        }
                        if ((animation == 17 && (player.control == true || mission == lastmission)) || Cutscene.OnTrigger("ArikanPissedOffEnd") == true)
                        {
                            player.control = true;
                            if (!customlevel)
                            {
                                Sound.MusicPlay(7, 1, 48);
                            }
                            phase = 0;
                            gems[1] = true;
                            gems[2] = true;
                            gems[3] = true;
                            semiinvincible = false;
                            invincible = false;
                            ScreenFlash(0.4f, 25);
                            SetAnimation(6);
                            frame = 0;
                            Enemy.healthbardisplay[0] = this;
                            bg.bgeffect = bgeffectbackup;
                            Sound.Play("ninja", 1f, -1);
                            Sound.Play("shing", 1f, -1);
                            action = Action.dash;
                            movedir = new Vector2(-1, 0);
                            dashtimer = 1;
                            actiontimer = 0;
                        }
                    }
                }
                // Knockback is dropped while the player has no control and during an FD drill
                // attack.
                if (player.control == false || (action == Action.attack && nextattack == AstralDrill.DrillTypeOverride.FD))
                {
                    knockback = Vector2.Zero;
                }
                // `UpdateBase` runs between the state logic and movement. Knockback then decays by
                // `(1 - knockbackdecay)` squared, so a decay of 0.1 keeps 81% per frame.
                UpdateBase();
                knockback *= ((1 - knockbackdecay) * (1 - knockbackdecay));
                onground = false;
                if (semiinvincible == true)
                {
                    knockback = Vector2.Zero;
                }

                // Movement is split into substeps so each one covers at most about one unit per
                // axis before collision (1.5 for non-zero versions, whose speed is scaled after
                // the count is taken). `intvelo` starts at 3 and grows until neither combined
                // component exceeds it. Example: speed (10, -4) with no knockback gives 10 steps
                // of (1, -0.4).
                Vector2 velocity = knockback;
                int intvelo = 3;
                while (Math.Abs(speed.X + velocity.X) > intvelo || Math.Abs(speed.Y + velocity.Y) > intvelo)
                {
                    intvelo++;
                }
                for (int i = 0; i < intvelo; i++)
                {
                    float speed3 = 1f;

                    if (version > 0)
                    {
                        speed3 = 1.5f;
                    }
                    position += speed * speed3 / intvelo;
                    position += velocity / intvelo;
                    // Each substep clamps the boss to the playfield: 30 units inside the side
                    // thresholds, offset by the camera, and vertically between the top threshold
                    // plus `brickheight` and 55 above the bottom threshold.
                    position.X = MathHelper.Clamp(position.X, screensidesthreshold + 30 + camera, playwidth - screensidesthreshold - 30 + camera);
                    position.Y = MathHelper.Clamp(position.Y, screentopthreshold + brickheight, playheight - screenbottomthreshold - 55);

                    // Ground contact is recounted on every substep. When more than 10 pixels
                    // touch, the vertical change made by collision in that substep is limited to
                    // one unit either way from the pre-collision height.
                    numpixelsonground = 0;
                    float y = position.Y;
                    StandardCollision(new Rectangle(-40, -53, 80, brickwidth), 4);

                    if (numpixelsonground > 10)
                    {
                        position.Y = MathHelper.Clamp(position.Y, y - (float)((60f / 60)), y + (float)(60f / 60));
                    }
                }
                // Friction of 5% per frame applies except when stunned, dying or dashing, and
                // during an FD drill attack, which sets its own speed each frame.
                if (action != Action.stunned && action != Action.dying && action != Action.dash)
                {
                    if (action != Action.attack || nextattack != AstralDrill.DrillTypeOverride.FD)
                    {
                        speed *= (float)Math.Pow(0.95, (60f / 60));
                    }
                }
                // Gravity of 0.8 per frame applies only while standing, and not during the
                // ArikanPissedOff scene.
                if (action == Action.stand && Cutscene.currentScene != "ArikanPissedOff")
                {
                    speed.Y += 0.8f * (60f / 60);
                }
                // An FD drill attack is cut off after 120 frames unless its window has stopped,
                // switching straight to animation 25 from its first frame.
                if (action == Action.attack && nextattack == AstralDrill.DrillTypeOverride.FD)
                {
                    diagonalattacktime++;
                    if (diagonalattacktime > 2 * 60 && astral.stopmoving == false)
                    {
                        action = Action.stand;
                        actiontimer = 0;
                        animation = 25;
                        animframe = 0;
                    }
                }
                // `gemanimation` cycles from 0 to 1 over 300 frames, wrapping by subtracting 1.
                gemanimation += 0.2f / 60 * (60f / 60);
                if (gemanimation > 1)
                {
                    gemanimation--;
                }
                // Hit sound volume scales with damage, `min(0.3 + hitdamage / 60, 1) * 0.8`; 12
                // damage gives 0.4.
                if (hit == true)
                {
                    Sound.Play("yolomowalk", Math.Min(0.3f + (float)hitdamage / 60, 1) * 0.8f, 1);
                    Sound.Play("yolomowalk", Math.Min(0.3f + (float)hitdamage / 60, 1) * 0.8f, 0);
                }

                // Stun build-up. Outside cutscenes and semi-invincibility, each hit adds
                // `hitdamage / 100` (nothing in phase 1 of a non-zero version), so four 25-damage
                // hits fill the bar. A full bar removes the drill window and knocks the boss up
                // and away from the player at 3. It then freezes play for 10 frames and stuns the
                // boss, or starts dying when it is on 1 hit point.
                if (hit == true || stunpercent >= 1)
                {
                    if (semiinvincible == false && Cutscene.inCutscene == false)
                    {
                        if (action != Action.stunned)
                        {
                            if (version <= 0 || phase != 1)
                            {
                                stunpercent += (float)((double)hitdamage / 100);
                            }
                        }
                        if (stunpercent >= 1)
                        {
                            if (astral != null)
                            {
                                astral.delete = true;
                                playershots.Remove(astral);
                            }
                            if (hitpoints == 1)
                            {
                                action = Action.dying;
                                if (player.enemycontrolling != null && player.enemycontrolling is Dengrahx)
                                {
                                    (player.enemycontrolling as Dengrahx).Reset();
                                }
                            }
                            else
                            {
                                action = Action.stunned;
                            }
                            actiontimer = 0;
                            int dir = Math.Sign(player.position.X - position.X);
                            if (dir != 0)
                            {
                                direction = dir;
                            }
                            speed.Y = -3;
                            speed.X = direction * -3;
                            stunpercent = 0;
                            FreezeForFrames(10);
                            BigExplosion(position, 10, 0.2f, 0.2f, Color.Red);
                            Sound.Play("glass", 1f, -1);
                            attackdelay = 0;
                            hixantpercent = 0;
                            SetAnimation(20);
                        }
                    }
                    // The hit flag is consumed on every frame it is seen, even when the stun is
                    // blocked, so a blocked hit counts for nothing later.
                    hit = false;
                }
                // Every second frame, a fire particle is made from the two trail slots of the
                // current animation (columns 5 and 6). Each slot number picks an offset and a
                // drift, and the particle is placed between the two by the animation's progress.
                // Slot number 1 also switches the particle's scale and layer.
                if (frame % 2 == 0)
                {
                    Vector2[] trailpos = new Vector2[2];
                    Vector2[] trailspeed = new Vector2[2];
                    int trailnum = -1;
                    int mixnum = 0;
                    for (int i = 0; i < 2; i++)
                    {
                        if (i == 0)
                        {
                            trailnum = (int)animations[animation, 5];
                        }
                        else
                        {
                            trailnum = (int)animations[animation, 6];
                        }
                        if (trailnum == 0)
                        {
                            trailpos[i] = position + new Vector2(direction * -10, 15);
                            trailspeed[i] = new Vector2(direction * -1, 3);
                        }
                        if (trailnum == 1)
                        {
                            trailpos[i] = position + new Vector2(direction * 10, 20);
                            trailspeed[i] = new Vector2(0, 3);
                            mixnum = 1;
                        }
                        if (trailnum == 5)
                        {
                            trailpos[i] = position + new Vector2(direction * -20, 15);
                            trailspeed[i] = new Vector2(0, 3);
                        }
                        if (trailnum == 2)
                        {
                            trailpos[i] = position + new Vector2(direction * 10, 10);
                            trailspeed[i] = new Vector2(0, 3);
                        }
                        if (trailnum == 3)
                        {
                            trailpos[i] = position + new Vector2(direction * -10, -30);
                            trailspeed[i] = new Vector2(direction * -1, 0);
                        }
                        if (trailnum == 4)
                        {
                            trailpos[i] = position + new Vector2(direction * -20, 15);
                            trailspeed[i] = new Vector2(0, 3);
                        }
                    }
                    // Only the second slot's number is tested here, so a negative value there
                    // suppresses the trail. The exhaust sound plays when `frame` is a multiple of
                    // 10.
                    if (trailnum >= 0)
                    {
                        if (frame % 5 == 0)
                        {
                            float volume;
                            // Volume is 0 while this boss type is the cutscene master and full
                            // while standing. Otherwise it fades with distance: 1 within 150
                            // units, 0 beyond 350, and 0.5 at 250.
                            if (CutsceneMaster is ArikanD)
                            {
                                volume = 0;
                            }
                            else
                            {
                                volume = 1 - MathHelper.Clamp(Main.Distance(position, GetNearestPlayer(position)) - 150, 0, 200) / 200;
                                if (this.action == Action.stand)
                                {
                                    volume = 1;
                                }
                            }
                            Sound.Play("explode", volume, -1 + (float)rand.NextDouble() * 0.5f, true, position);
                        }
                        ParticleSp particle = new ParticleSp(ParticleSpType.Fire);
                        particle.position = Vector2.Lerp(trailpos[0], trailpos[1], GetAnimationPercent());
                        Vector2 makespeed = AngleToVector(RandAngle()) * RandUnit();
                        // The speed blends the two drifts the same way, adds random jitter and
                        // subtracts a quarter of the boss's speed. The angle is taken before a
                        // second half of the jitter is added.
                        particle.speed = Vector2.Lerp(trailspeed[0], trailspeed[1], GetAnimationPercent()) + makespeed / 2 - speed / 4;
                        if (mixnum == 0)
                        {
                            particle.scale = new Vector2(1f, 0.8f) * 2;
                            particle.scaleadd = new Vector2(0f, -0.2f);
                        }
                        else
                        {
                            particle.scale = new Vector2(0f, 0.8f) * 2;
                            particle.scaleadd = new Vector2(0.2f, -0.2f);
                        }
                        particle.deletetime = 10;
                        particle.angle = AngleTo(Vector2.Zero, particle.speed);
                        particle.speed += makespeed / 2;
                        particle.layer = mixnum;
                    }
                }
                randomattacktimer++;
                // Stun decays by 1/600 per frame, so a full bar empties in 600 frames without
                // hits, and it is clamped to 0–1.
                stunpercent -= 1f / 600 * (60f / 60);
                stunpercent = MathHelper.Clamp(stunpercent, 0, 1);

                // `lastpositions` keeps the last 15 per-frame displacements, newest first, each
                // being the previous position minus the new one.
                lastpositions.Insert(0, prevpos - position);
                if (Enumerable.Count(lastpositions) > 15)
                {
                    lastpositions.RemoveAt(Enumerable.Count(lastpositions) - 1);
                }
			}
		}
	}
}
