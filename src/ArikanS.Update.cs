/*
 * Runs one frame of the ArikanS enemy. It first does shared bookkeeping: health pinning, camera
 * focus points, the power-up threshold test and the animation-table advance. It then takes one of
 * three exclusive branches: the scripted power-up sequence, a forced stun when a hit lands under
 * the threshold, or the main action state machine (taunt, stunned/dying, stand with its cutscene
 * hooks, attack, dash, jump). After that it applies shared physics (UpdateBase, knockback decay,
 * gravity, sub-stepped movement with clamping and collision), then stun build-up from hits. The
 * player object, gems, phase, actiontimer and the Cutscene triggers are shared state that these
 * steps read and change within the same frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
    public partial class Main
    {

        public partial class ArikanS : Enemy
        {

            /// <summary>
            /// Order matters here. The action branches set speed, animation and action before the
            /// physics block moves the enemy. The stun block near the end reads the hit flag and
            /// stunpercent that earlier branches may have set this frame, so a hit is turned into a
            /// stun before the next frame's state machine runs.
            /// </summary>
            public override void Update()
            {
                // While inDatabase is set, hitpoints are pinned to the maximum every frame, so
                // damage never carries over to the next frame.
                if (inDatabase)
                {
                    hitpoints = hitpointmax;
                }
                // Any action other than stand clears endlesstimer.stop every frame. While
                // standing, it keeps whatever value it already had.
                if (action != Action.stand)
                {
                    endlesstimer.stop = false;
                }
                // onPlatform is cleared at the start of every frame. Nothing in this method sets
                // it back to true.
                onPlatform = false;
                // Only in phase 1 of a version above 0, the player's superpowerpercent grows by
                // 1/40 per frame while it is under 0.5. Starting from 0, it takes 20 frames to
                // reach 0.5.
                if (Main.player.superpowerpercent < 0.5f && version > 0 && phase == 1)
                {
                    Main.player.superpowerpercent += 1f / 40f;
                }
                Vector2 camerafocus = position;
                // Squared distances avoid a square root. If the enemy is more than 400 px from the
                // player's center, the focus point is pulled in to 400 px from the player along
                // the line toward the enemy. For example, an enemy 1000 px to the right gives a
                // focus 400 px to the right of the player.
                if (DistanceSq(player.positioncenter(), camerafocus) > 400 * 400)
                {
                    camerafocus = player.positioncenter() + AngleToVector(AngleTo(player.positioncenter(), camerafocus)) * 400;
                }
                camerafocuspoints.Add(camerafocus);
                // While the player has no control and the enemy is not standing, the raw position
                // is added four more times. That makes five entries for this enemy this frame, and
                // the player's target is set to the player's own center.
                if (!Main.player.control && action != Action.stand)
                {
                    camerafocuspoints.Add(position);
                    camerafocuspoints.Add(position);
                    camerafocuspoints.Add(position);
                    camerafocuspoints.Add(position);
                    player.target = player.positioncenter();
                }
                // The health fraction below which a power-up can start: 0.6 for version 0 and 0.85
                // for every other version.
                float percent;
                if (version == 0)
                {
                    percent = 0.6f;
                }
                else
                {
                    percent = 0.85f;
                }
                // The float casts keep the ratio from truncating to 0. numpixelsonground still
                // holds the value from the previous frame's last collision step, since it is reset
                // only inside the movement loop. For example, with version 0, hitpointmax 100 and
                // hitpoints 59, 0.59 < 0.6 qualifies, provided phase is below 1, the player is
                // over 50 px away, hitpoints are above 1 and the action is not open.
                bool poweringuppercent = phase < 1 && numpixelsonground == 0 && ((float)hitpoints / (float)hitpointmax < percent) && DistanceSq(position, player.positioncenter()) > 50 * 50 && hitpoints > 1 && action != Action.open;

                // Columns of the animations table, as used here: column 2 is the per-frame step,
                // column 1 the length, and column 3 the animation that follows. Once animframe
                // reaches the length, playback switches to that next animation at frame 0.
                animframe += animations[animation, 2];
                if (animframe >= animations[animation, 1])
                {
                    animation = (int)animations[animation, 3];
                    animframe = 0;
                }
                float angle = AngleTo(position, GetNearestPlayer(position));
                // When facing left, the angle is mirrored with π - angle. This lets the ±50°
                // checks in the dash and jump branches mean the same thing for both facings.
                if (direction < 0)
                {
                    angle = (float)Math.PI - angle;
                }

                // This starts the power-up once. The player loses control in the forced-stun
                // branch below, and the poweredup flag stops this from firing again. actiontimer
                // is not reset here.
                if (!player.control && hitpoints > 1 && action != Action.stand && player.alive && !poweredup)
                {
                    action = Action.poweringup;
                    poweredup = true;
                }
                // Each power-up frame removes this enemy's own shots and every AstralBlade whose
                // arikan field is set, and zeroes hixantpercent.
                if (action == Action.poweringup)
                {
                    foreach (EnemyShot item in enemyshots)
                    {
                        if (item.owner == this)
                        {
                            item.Delete();
                            item.delete = true;
                        }
                    }
                    foreach (PlayerShot item in playershots)
                    {
                        if (item is AstralBlade && (item as AstralBlade).arikan != null)
                        {
                            item.delete = true;
                        }
                    }
                    hixantpercent = 0;
                    // While animation 24 plays, the timer is held. Animation 24 is set when the
                    // stunned path enters this action, so the timeline below starts only after the
                    // animation table hands off from 24 to another animation.
                    if (animation != 24)
                    {
                        // Timeline, counted by actiontimer: frame 0 stops all motion and makes the
                        // enemy invincible, frame 40 may change the music, and frame 140 ends the
                        // sequence. Frames 1, 21, 41, 61 and 81 play the charge effects further
                        // down.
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
                            // The end of the power-up: phase becomes 1, the player gets control
                            // back, invincibility drops, and the first false slot in gems is set
                            // to true.
                            phase = 1;
                            ScreenFlash(0.4f, 30);
                            Jump(10, -25);
                            frame = 0;
                            player.control = true;
                            invincible = false;
                            int index = 0;
                            while (gems[index])
                            {
                                index++;
                            }
                            gems[index] = true;
                            if (version == 0)
                            {
                                player.astrallevels = new int[] { 0, 1, 1, 2 };
                            }
                            else
                            {
                                player.astrallevels = new int[] { 0, 1, 2, 3 };
                            }
                            // The R, G and B bytes are summed and divided by 255, giving a value
                            // from 0 to 3. In version 0, a background of (100,100,100) gives
                            // 300/255 ≈ 1.18, so the new color is about (0.59, 0.29, 0.29). Other
                            // versions set the color straight to black.
                            float bscolor = (bg.bgcolor1.R + bg.bgcolor1.G + bg.bgcolor1.B) / 255f;
                            if (version == 0)
                            {
                                bg.bgcolor1 = new Color(bscolor / 2, bscolor / 4, bscolor / 4);
                            }
                            else
                            {
                                bg.bgcolor1 = Color.Black;
                            }
                            bscolor = (bg.bgcolor2.R + bg.bgcolor2.G + bg.bgcolor2.B) / 255f;
                            if (version == 0)
                            {
                                bg.bgcolor2 = new Color(bscolor / 2, bscolor / 4, bscolor / 4);
                            }
                            else
                            {
                                bg.bgcolor2 = Color.Black;
                            }
                            Sound.Play("explode2", 0.5f);
                            Sound.Play("shing", 1);
                        }
                        // This fires at frames 1, 21, 41, 61 and 81. actiontimer / 20 runs from 0
                        // to 4, so only the first three beats change the animation (8, 11, 10).
                        // The last argument of the charge and pulse sounds grows from -0.98 at
                        // frame 1 to 0.62 at frame 81.
                        if (actiontimer % 20 == 1 && actiontimer < 100)
                        {
                            if (astral != null)
                            {
                                astral.PlaySoundsBoki(new int[] { 1, 5 }, 1);
                            }
                            Sound.Play("harshlaser", 0.5f, 1);
                            Sound.Play("charge", 1, -1 + actiontimer / 10f / 5f);
                            Sound.Play("pulse", 0.7f, -1 + actiontimer / 10f / 5f);
                            if (actiontimer / 20 == 0)
                            {
                                SetAnimation(8);
                            }
                            if (actiontimer / 20 == 1)
                            {
                                SetAnimation(11);
                            }
                            if (actiontimer / 20 == 2)
                            {
                                SetAnimation(10);
                            }
                            // Both particles take their color from AstralBlade.GetColor at the
                            // current beat index. The first particle starts from that color with
                            // alpha 0.
                            new Particle(position, Vector2.Zero, 5, 10, 0, new Color(AstralBlade.GetColor(actiontimer / 20, 0), 0), AstralBlade.GetColor(actiontimer / 20, 0), 0, 40, Vector2.One, Vector2.One, (float)Math.PI / 4);
                            new Particle(position, Vector2.Zero, 5, 5, 0, Color.TransparentWhite, AstralBlade.GetColor(actiontimer / 20, 0), 0, 40, Vector2.One, Vector2.One, MathHelper.ToRadians(45));
                        }
                        actiontimer++;
                    }
                }
                else if (poweringuppercent && hit)
                {
                    // The forced stun for a hit that lands below the threshold. It takes player
                    // control, turns the player toward the enemy (keeping the old direction when
                    // the X positions are equal), and sets stunpercent to 1. That makes the stun
                    // block at the end of this frame fire even though hit has just been cleared.
                    hit = false;
                    Main.player.control = false;
                    int cam = Math.Sign(position.X - Main.player.positioncenter().X);
                    if (cam != 0)
                    {
                        Main.player.direction = cam;
                    }
                    stunpercent = 1;
                }
                else if (astral == null || astral.delete || action == Action.attack)
                {

                    // Once the player is dead and this enemy is on the ground outside marathon
                    // mode, it switches to taunt a single time, with the timer reset to 0.
                    if (!Main.player.alive && onground && !Main.marathonmode && action != Action.taunt)
                    {
                        action = Action.taunt;
                        actiontimer = 0;
                        if (Sound.currentsong == 7)
                        {
                            Sound.MusicPlay(7, 1, 1, false, 120);
                        }
                    }
                    if (action == Action.taunt)
                    {
                        if (actiontimer < 75)
                        {
                            SetAnimation(3);
                            // Over the first 75 taunt frames, animframe is swept by a cosine from
                            // 24 down to 0. At frame 0 it is 24, at 37.5 it is 12, and at 75 it is
                            // 0. During the same window, deadtimer is capped at 90.
                            animframe = 24 * ((float)Math.Cos(actiontimer * (float)Math.PI / 75) * 0.5f + 0.5f);
                            if (deadtimer > 90)
                            {
                                deadtimer = 90;
                            }
                        }
                        else if (animation != 12)
                        {
                            SetAnimation(12);
                        }
                    }
                    if (action == Action.stunned || action == Action.dying)
                    {
                        // While stunned or dying, animation 21 is the airborne pose. Landing
                        // switches it to 22 and cancels knockback, and leaving the ground from 22
                        // or 23 goes back to 21.
                        if (animation == 21 && onground)
                        {
                            SetAnimation(22);
                            knockback = Vector2.Zero;
                        }
                        if (animation == 22 || animation == 23)
                        {
                            if (!onground)
                            {
                                SetAnimation(21);
                            }
                        }
                        // plplat is +1 when the player is left of the enemy or level with it, and
                        // -1 when the player is to the right.
                        int plplat = 1;
                        if (player.position.X > position.X)
                        {
                            plplat = -1;
                        }
                        if (action == Action.dying)
                        {
                            foreach (EnemyShot item in enemyshots)
                            {
                                if (item.owner == this)
                                {
                                    item.delete = true;
                                }
                            }
                            hixantpercent = 1;
                            // When dying, the enemy faces the player. Both the player and the
                            // enemy are kept at least 30 px inside the screen edges.
                            direction = -plplat;
                            player.position.X = MathHelper.Clamp(player.position.X, 30, screenwidth - 30);
                            position.X = MathHelper.Clamp(position.X, 30, screenwidth - 30);
                        }
                        // For the first 30 grounded frames, the enemy slides away from its facing
                        // at 7 × (1 - t/30) px per frame: 7 at t=0 and 3.5 at t=15. After that it
                        // is 0. actiontimer advances only on the ground, so the slide stays at
                        // full speed while airborne.
                        if (actiontimer > 30)
                        {
                            speed.X = 0;
                        }
                        else
                        {
                            speed.X = (1 - actiontimer / 30f) * -direction * 7;
                        }
                        if (onground)
                        {
                            // Every grounded frame while dying, a controlled Dengrahx is reset.
                            if (action == Action.dying && player.enemycontrolling != null && player.enemycontrolling is Dengrahx)
                            {
                                (player.enemycontrolling as Dengrahx).Reset();
                            }
                            actiontimer++;
                            if (actiontimer > 30)
                            {
                                // The dying timeline: animation 24 at frame 84, a cut-off line at
                                // frame 100 when the player controls a Virs or a Dengrahx, and
                                // finishing moves from frame 91 onward.
                                if (action == Action.dying)
                                {
                                    if (actiontimer == 84)
                                    {
                                        SetAnimation(24);
                                    }
                                    if (actiontimer == 100)
                                    {
                                        if (player.enemycontrolling != null)
                                        {
                                            if (player.enemycontrolling is Virs || player.enemycontrolling is Dengrahx)
                                            {
                                                Cutscene.NonStoppingDialogue(new DialogueBox("I will never give u-", font, new Vector2(400, 150), 400, "Arikan", 1, 0) { fontEffect = FontEffect.Shake });
                                            }
                                        }
                                    }
                                    if (actiontimer > 90)
                                    {
                                        // With a controlled Virs within 120 px, the first pass
                                        // sets its clawsmash flag. Once that Virs reports
                                        // clawsmashed, the finish plays. hitpoints drop to 0,
                                        // spawning is set, and the explosion is orange for a
                                        // version-0 Virs and gray otherwise.
                                        if (player.enemycontrolling != null && player.enemycontrolling is Virs && DistanceSq(player.positioncenter(), position) < 120 * 120)
                                        {
                                            if ((player.enemycontrolling as Virs).clawsmashed)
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
                                        else if (plplat != -direction || DistanceSq(player.positioncenter(), position) < 80 * 80)
                                        {
                                            // Finishing swap: the player goes to the far side of
                                            // the enemy and the enemy steps 60 px the other way.
                                            // For example, with the enemy at 500 and the player at
                                            // 400 (plplat 1), the player moves to 500 +
                                            // brickheight and the enemy to 440.
                                            player.position.X = position.X + plplat * brickheight;
                                            position.X += plplat * -60;
                                            hitpoints = 0;
                                            spawning = true;
                                            SetAnimation(21);
                                        }
                                        else
                                        {
                                            if (actiontimer == 91)
                                            {
                                                // Otherwise the player is forced into a dodge roll
                                                // toward the enemy, and a controlled enemy or Virs
                                                // walk direction follows the player's facing.
                                                SetAnimation(1);
                                            }
                                            player.direction = plplat;
                                            if (player.enemycontrolling != null)
                                            {
                                                player.enemycontrolling.direction = player.direction;
                                                if (player.enemycontrolling is Virs)
                                                {
                                                    (player.enemycontrolling as Virs).walkdirection = player.direction;
                                                }
                                            }
                                            // The roll speed ramps as (t - 90) / 5 + 2, capped at
                                            // 20: 2.2 at frame 91 and 20 from frame 180 on. The
                                            // enemy moves at the same speed along its own facing,
                                            // which points at the player, so the two close in.
                                            player.xspeed = (actiontimer - 90) / 5f + 2;
                                            if (player.xspeed > 20)
                                            {
                                                player.xspeed = 20;
                                            }
                                            speed.X = player.xspeed * direction;
                                            player.dodgerolltime = 1;
                                            player.SetPlayerAnim(44); //dodge roll
                                            player.noinputframes = 10;
                                        }
                                        if (player.enemycontrolling != null && player.enemycontrolling is Dengrahx)
                                        {
                                            // A controlled Dengrahx is pushed 0.1 px per frame
                                            // against the enemy's facing. Within 120 px the enemy
                                            // is finished with animation -1.
                                            Main.player.enemycontrolling.speed.X -= direction * 0.1f;
                                            if (DistanceSq(player.positioncenter(), position) < 120 * 120)
                                            {
                                                hitpoints = 0;
                                                spawning = true;
                                                SetAnimation(-1);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Stunned recovery after 30 grounded frames. If the power-up
                                    // test still passes, the enemy goes into poweringup with the
                                    // timer at 0. Otherwise it faces the player and stands. Both
                                    // paths set animation 24.
                                    if (poweringuppercent)
                                    {
                                        action = Action.poweringup;
                                        actiontimer = 0;
                                        SetAnimation(24);
                                    }
                                    else
                                    {
                                        FacePlayer();
                                        action = Action.stand;
                                        actiontimer = 0;
                                        SetAnimation(24);
                                    }
                                }
                            }
                            // Invincibility drops on the ground unless the enemy is dying or still
                            // qualifies for the power-up. It is on for every airborne stunned or
                            // dying frame.
                            if (action != Action.dying && !poweringuppercent)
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
                        // Under these cheats, the stand branch waits only for a switch to
                        // animation 13.
                        if (Cheats.Active(Cheat.Yolomo) || Cheats.Active(Cheat.Yinimro) || Cheats.Active(Cheat.Jump))
                        {
                            if (animation != 13 && animation != 0)
                            {
                                // With this exact cheat combination, outside the last mission, the
                                // switch waits for the EnemyEnd trigger. The ArikanNinja cutscene
                                // is started first if no cutscene is running.
                                if (Cheats.Active(Cheat.Yolomo) && Cheats.Active(Cheat.InfAmmo) && !Cheats.Active(Cheat.Yinimro)
                                    && mission != lastmission)
                                {
                                    if (Cutscene.OnTrigger("EnemyEnd"))
                                    {
                                        SetAnimation(13);
                                    }
                                    else if (!Cutscene.inCutscene)
                                    {
                                        Cutscene.StartCutscene("ArikanNinja");
                                    }
                                }
                                else
                                {
                                    SetAnimation(13);
                                }
                            }
                        }
                        else
                        {
                            // The intro cutscene (plain or hard by version) starts on a frame that
                            // begins with actiontimer at -1 and no cutscene running, outside the
                            // last mission.
                            if (actiontimer == -1 && !Cutscene.inCutscene && mission != lastmission)
                            {
                                if (version == 0)
                                {
                                    Cutscene.StartCutscene("Arikan");
                                }
                                else
                                {
                                    Cutscene.StartCutscene("ArikanHard");
                                }
                            }
                            // While a cutscene runs, a timer of 0 is pushed back to -1 here and
                            // returned to 0 by the stand increment below. The stand timer
                            // therefore makes no progress until the cutscene ends.
                            if (actiontimer == 0 && Cutscene.inCutscene)
                            {
                                actiontimer = -1;
                            }
                            if (Cutscene.OnTrigger("ThrowSword") || mission == lastmission && actiontimer == -1)
                            {
                                // A type-18 weapon pickup is dropped 300 px to the left. Starting
                                // from y = 0, it steps down one pixel at a time while
                                // TerrainCheckCamera holds for the point 8 px above, stopping at
                                // playheight - screenbottomthreshold.
                                Vector2 newpos = new Vector2(position.X - 300, 0);
                                while (TerrainCheckCamera(newpos - new Vector2(0, 8)) && newpos.Y < playheight - screenbottomthreshold)
                                {
                                    newpos.Y += 1;
                                }
                                new Items.WeaponPickup(newpos, 18, maxammo, false).thresholdy = position.Y;
                            }
                            if (player.control && player.enemycontrolling != null)
                            {
                                // Finds the first WeaponPickup of type 18. aspick equals Count
                                // when there is none.
                                int aspick = 0;
                                while (aspick < Items.itempickups.Count() && (!(Items.itempickups[aspick] is Items.WeaponPickup)
                                       || (Items.itempickups[aspick] as Items.WeaponPickup).type != 18))
                                {
                                    aspick++;
                                }
                                if (aspick < Items.itempickups.Count())
                                {
                                    Rectangle currentbox = player.GetDamageHitbox();
                                    // Inflate(0, 20) grows the player's damage hitbox 20 px up and
                                    // 20 px down. The test point sits 50 px above the pickup's
                                    // position.
                                    currentbox.Inflate(0, 20);
                                    if (currentbox.Contains(new Point(
                                        (int)Items.itempickups[aspick].position.X, (int)Items.itempickups[aspick].position.Y - 50)))
                                    {
                                        Cutscene.StartCutscene("ArikanSwordBroken");
                                        Main.FreezeForFrames(10);
                                        Main.BigExplosion(Items.itempickups[aspick].position, brickheight, 0.5f, 1, Color.White);
                                        Sound.Play("glass2", 0.8f, 0);
                                        Sound.Play("glass", 1);
                                        Sound.Play("glass", 1, 0);
                                        hixantpercent = 0;
                                        SetAnimation(17);
                                        // The pickup is removed right after it breaks, so the
                                        // search finds nothing on the next frame.
                                        Items.itempickups.RemoveAt(aspick);
                                    }
                                }
                            }
                            // An idle counter runs while the player has control, the enemy is
                            // semiinvincible and damagecolor is 0. A first line is spoken at 600
                            // frames and a second at 1200.
                            if (player.control && semiinvincible && damagecolor == 0)
                            {
                                waitingtime++;
                                if (waitingtime == 10 * 60)
                                {
                                    Cutscene.NonStoppingDialogue(new DialogueBox("Why do you idle? Do you feel unprepared?",
                                                                 font, new Vector2(200, 200), 400, "Arikan", 1));
                                }
                                else if (waitingtime == 20 * 60)
                                {
                                    Cutscene.NonStoppingDialogue(new DialogueBox("I grow impatient. I will not allow you to back down on my challenge!",
                                                                 font, new Vector2(200, 200), 400, "Arikan", 1));
                                }
                                else if (waitingtime == 30 * 60 || hitpoints < hitpointmax - 20 && waitingtime > 0)
                                {
                                    if (!Cutscene.inCutscene && semiinvincible)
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
                            if (!player.control && !Cutscene.inCutscene)
                            {
                                semiinvincible = false;
                                // Losing control outside a cutscene ends the waiting. Dialogue is
                                // cleared only if at least the first idle line had been shown.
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
                            if (Cutscene.inCutscene)
                            {
                                camerafocuspoints.Add(position);
                            }
                            // Holding weapon type 18 in any of the first three slots moves
                            // animation 12 on to 13. Outside custom levels, music also starts.
                            if (player.weapon[0] == 18
                             || player.weapon[1] == 18
                             || player.weapon[2] == 18)
                            {
                                if (animation == 12)
                                {
                                    if (!customlevel)
                                    {
                                        Sound.MusicPlay(7, 1, 48);
                                    }
                                    SetAnimation(13);
                                }
                            }

                            // When the player lacks control and plays animation 34, gems[2] is set
                            // and a combo is prepared with the action set to open.
                            if (!player.control && player.animation == 34)
                            {
                                gems[2] = true;
                                AttackPrep(AstralBlade.SwordTypeOverride.Combo);
                                action = Action.open;
                            }
                        }
                        if (Cutscene.OnTrigger("ArikanDestroyAstral"))
                        {
                            // Assumes a type-18 pickup exists. The enemy teleports 50 px right of
                            // it and 20 px up, faces left, and spawns a dash blade. Once the blade
                            // exists, the state machine branch above is skipped until the blade is
                            // deleted.
                            int ints = 0;
                            while (!(Items.itempickups[ints] is Items.WeaponPickup) || (Items.itempickups[ints] as Items.WeaponPickup).type != 18)
                            {
                                ints++;
                            }
                            direction = -1;
                            position = Items.itempickups[ints].position + new Vector2(50, -20);
                            astral = new AstralBlade(this, AstralBlade.SwordTypeOverride.Dash, 2);

                            astral.nomoveduringdash = true;
                            ScreenFlash(1f, 20);
                            SetAnimation(11);
                            Items.itempickups.RemoveAt(ints);
                            skippedAstral = true;
                        }
                        // The fight starts either when animation 0 plays with the player in
                        // control, or on the ArikanPissedOffEnd trigger. It sets phase 0, marks
                        // gems 2 and 3, drops both invincibility flags, takes health-bar slot 0
                        // and restores the saved background effect.
                        if ((animation == 0 && Main.player.control) || Cutscene.OnTrigger("ArikanPissedOffEnd"))
                        {
                            if (!customlevel)
                            {
                                Sound.MusicPlay(7, 1, 48);
                            }
                            phase = 0;
                            gems[2] = true;
                            gems[3] = true;
                            semiinvincible = false;
                            invincible = false;
                            ScreenFlash(0.4f, 30);
                            Jump(10, -15);
                            frame = 0;
                            Enemy.healthbardisplay[0] = this;
                            bg.bgeffect = bgeffectbackup;
                            Sound.Play("ninja", 1);
                            Sound.Play("shing", 1);
                        }
                    }
                    // Stunned and dying advance their timer only on the ground, and poweringup
                    // advances inside its own block. Every other action advances here.
                    if (action != Action.stunned && action != Action.dying && action != Action.poweringup)
                    {
                        actiontimer++;
                    }
                    if (action == Action.attack)
                    {
                        // While attacking in the air, unless the attack is Down or a dash blade is
                        // active, the enemy hovers. speed.Y is reset to -0.5 every frame. The +1
                        // applied before movement then makes it fall 0.5 px per frame with no
                        // horizontal speed.
                        if (!onground && speed.Y > -0.5f && nextattack != AstralBlade.SwordTypeOverride.Down)
                        {
                            if (nextattack != AstralBlade.SwordTypeOverride.Dash || astral == null || astral.delete)
                            {
                                speed.Y = -0.5f;
                                Vector2 size = new Vector2(0.7f, 0.8f);
                                Vector2 posi = position + new Vector2(0, 55);
                                speed.X = 0;
                                // Two stacked particles: one tinted with a random hue between 0
                                // and 1/6, and a half-transparent white one over it.
                                Color colo = HSV((float)Main.rand.NextDouble() / 6, 0.5f, 1, 1);
                                size.X *= 1.2f;
                                size.Y *= 1.5f;
                                posi.Y += 7;
                                posi.X += RandUnit() * 20;
                                posi.Y += RandUnit() * 5;
                                Vector2 Speed = new Vector2(RandUnit() * 2, 0);
                                Main.Particle a2 = new Main.Particle(posi, Speed, 2, 1, 0, colo, new Color(colo, 0), 0, 20, size, size, MathHelper.ToRadians(90), 4);
                                a2.draw = true;
                                a2.rect.X = 640;
                                a2.rect.Y = 256;
                                a2 = new Main.Particle(posi, Speed, 2, 1, 0, new Color(1, 1, 1, 0.5f), Color.TransparentWhite, 0, 20, size, size, MathHelper.ToRadians(90), 4);
                                a2.draw = true;
                                a2.rect.X = 640;
                                a2.rect.Y = 320;
                            }
                        }
                        if (nextattack == AstralBlade.SwordTypeOverride.NormalShot)
                        {
                            if (actiontimer % 13 == 3)
                            {
                                // This local phase counts 13-frame beats and hides the field,
                                // which is read below as this.phase. Volleys fire at timer 29, 42
                                // and 55 (beats 2 to 4, the last with animation 20). At 68 (beat
                                // 5) the enemy returns to stand.
                                int phase = actiontimer / 13;
                                if (phase >= 2 && phase < 5)
                                {
                                    if (phase == 4)
                                    {
                                        SetAnimation(20);
                                    }
                                    else
                                    {
                                        SetAnimation(19);
                                    }
                                    // The spread width is the field phase, plus 1 for versions
                                    // above 0. This gives 2·range+1 shots turned by i × 0.3
                                    // through RotateVectorAroundPoint. For example, phase 1 in
                                    // version 1 gives 5 shots from -0.6 to 0.6 with colors (1,
                                    // |i|/4, 0).
                                    int range = this.phase;
                                    if (version > 0)
                                    {
                                        range++;
                                    }
                                    if (this.phase == 0)
                                    {
                                        Sound.Play("lasernew2", 1, RandUnit() * 0.1f + 0.25f, true, position);
                                    }
                                    else
                                    {
                                        Sound.Play("shot3", 1, 1, true, position);
                                        Sound.Play("lasernew2", 1, RandUnit() * 0.1f, true, position);
                                    }
                                    for (int i = -range; i <= range; i++)
                                    {
                                        Color col;
                                        if (range == 0)
                                        {
                                            col = new Color(0, 1f, 0);
                                        }
                                        else if (range == 1)
                                        {
                                            col = new Color(Math.Abs(i), 1f, 0);
                                        }
                                        else
                                        {
                                            col = new Color(1, Math.Abs(i) / 4f, 0);
                                        }
                                        new VirsShot(position + new Vector2(direction * 45, 1),
                                                     RotateVectorAroundPoint(new Vector2(direction, RandUnit() * 0.05f)
                                                     * MathHelper.Lerp(9, 3, phase / 5f), Vector2.Zero, i * 0.3f), col,
                                                     5, 5, this);
                                    }
                                }
                                else if (phase > 1)
                                {
                                    action = Action.stand;
                                    actiontimer = 0;
                                }
                            }
                        }
                        else if (nextattack != AstralBlade.SwordTypeOverride.None)
                        {
                            // Attack fires once, when the timer equals 10 for Normal1 or Combo, or
                            // 20 for the other types. The enemy returns to stand only after that
                            // blade is deleted.
                            int attacktime = 20;
                            if (nextattack == AstralBlade.SwordTypeOverride.Normal1 || nextattack == AstralBlade.SwordTypeOverride.Combo)
                            {
                                attacktime = 10;
                            }
                            if (actiontimer == attacktime)
                            {
                                Attack(nextattack);
                            }
                            if (astral != null && astral.delete && actiontimer > attacktime && action != Action.stand)
                            {
                                action = Action.stand;
                                actiontimer = 0;
                            }
                        }
                    }
                    else if (action == Action.stand)
                    {
                        // A CollisionRadiusPlayer result of 2, or a random roll, triggers a melee
                        // attack: Combo when its gem is ready, otherwise Normal1.
                        if (Main.CollisionRadiusPlayer(position, 30, 0, this) == 2 || AttackRandomly())
                        {
                            if (IsGemReady(AstralBlade.SwordTypeOverride.Combo))
                            {
                                AttackPrep(AstralBlade.SwordTypeOverride.Combo);
                            }
                            else
                            {
                                AttackPrep(AstralBlade.SwordTypeOverride.Normal1);
                            }
                        }
                        else if (actiontimer >= 15)
                        {
                            // After 15 standing frames, a far player (over 250 px with no ground
                            // between) leads to a Beam unless the next attack is NormalShot.
                            // AttackPrep returns false when Beam can't be prepared, which falls
                            // back to NormalShot.
                            if ((DistanceSq(position, GetNearestPlayer(position)) > 250 * 250 && !GroundInWay()
                              && nextattack != AstralBlade.SwordTypeOverride.NormalShot) || AttackRandomly())
                            {
                                // rand.Next(0, 4) > 0 is true for 3 of its 4 values, so the enemy
                                // turns toward the player three times out of four.
                                if (Main.rand.Next(0, 4) > 0)
                                {
                                    FacePlayer();
                                }
                                if (!AttackPrep(AstralBlade.SwordTypeOverride.Beam))
                                {
                                    AttackPrep(AstralBlade.SwordTypeOverride.NormalShot);
                                }
                            }
                            else if (Main.rand.Next(0, 4) > 0 || AttackRandomly())
                            {
                                if (Main.rand.Next(0, 4) > 0)
                                {
                                    FacePlayer();
                                }
                                Dash(false);
                            }
                            else
                            {
                                if (Main.rand.Next(0, 4) > 0)
                                {
                                    FacePlayer();
                                }
                                Jump(Main.rand.Next(3, 6), Main.rand.Next(-20, -15));
                            }
                        }
                    }
                    else if (action == Action.dash)
                    {
                        // Within 0.2 rad of -50° on the mirrored angle, or on a random roll, the
                        // enemy attacks Up.
                        if (Math.Abs(angle + MathHelper.ToRadians(50)) < 0.2f || AttackRandomly())
                        {
                            Attack(AstralBlade.SwordTypeOverride.Up);
                        }
                        // The speed gain combines with the 0.8 friction below. At steady state v =
                        // 0.8(v + 2), so v = 8 and the enemy moves 10 px per frame in version 0.
                        // With +3, v = 12 and it moves 15 px per frame.
                        if (version == 0)
                        {
                            speed.X += direction * 2;
                        }
                        else
                        {
                            speed.X += direction * 3;
                        }

                        // The dash ends after 30 frames, or after 8 frames once the player is
                        // within 150 px with no ground between. An early end stops for a melee
                        // attack half the time, and otherwise the enemy jumps.
                        if (actiontimer > 30 || (DistanceSq(position, GetNearestPlayer(position)) < 150 * 150
                                && !GroundInWay() && actiontimer > 8))
                        {
                            if (actiontimer < 30 && Main.rand.Next(0, 2) == 0)
                            {
                                SetAnimation(0);
                                action = Action.stand;
                                actiontimer = 0;
                                if (!AttackPrep(AstralBlade.SwordTypeOverride.Combo))
                                {
                                    AttackPrep(AstralBlade.SwordTypeOverride.Normal1);
                                }
                            }
                            else
                            {
                                Jump(Main.rand.Next(3, 6), Main.rand.Next(-20, -15));
                            }
                        }
                        // Leaving the ground mid-dash turns the dash into a jump with the timer
                        // reset.
                        if (action == Action.dash && !onground)
                        {
                            onground = false;
                            SetAnimation(6);
                            action = Action.jump;
                            actiontimer = 0;
                        }
                    }
                    else if (action == Action.jump)
                    {
                        if (onground)
                        {
                            // On landing, the enemy stands half the time. Otherwise it dashes,
                            // facing the player two times in three.
                            if (Main.rand.Next(0, 2) > 0)
                            {
                                SetAnimation(0);
                                action = Action.stand;
                                actiontimer = 0;
                            }
                            else
                            {
                                if (Main.rand.Next(0, 3) > 0)
                                {
                                    FacePlayer();
                                }
                                Dash(false);
                            }
                        }
                        else if (actiontimer > 20 && !Dash(true))
                        {
                            // A close melee attack sets a 240-frame cooldown held in
                            // normalattackdelay.
                            if (DistanceSq(position, GetNearestPlayer(position)) < 150 * 150 && normalattackdelay == 0)
                            {
                                normalattackdelay = 240;
                                FacePlayer();
                                if (!AttackPrep(AstralBlade.SwordTypeOverride.Combo))
                                {
                                    AttackPrep(AstralBlade.SwordTypeOverride.Normal1);
                                }
                            }
                            else if (Math.Abs(angle + MathHelper.ToRadians(50)) < 0.2f || AttackRandomly())
                            {
                                Attack(AstralBlade.SwordTypeOverride.Up);
                            }
                            else if (Math.Abs(angle - MathHelper.ToRadians(50)) < 0.2f || AttackRandomly())
                            {
                                Attack(AstralBlade.SwordTypeOverride.Down);
                            }
                            else if (speed.Y > 1 && Main.GetNearestPlayer(position).Y < position.Y && hasDoubleJump)
                            {
                                if (Main.rand.Next(0, 3) > 0)
                                {
                                    FacePlayer();
                                }
                                Jump(Main.rand.Next(6, 10), Main.rand.Next(-20, -15));
                            }
                        }
                    }
                }
                if (normalattackdelay > 0)
                {
                    normalattackdelay--;
                }
                // While the player lacks control, knockback is zeroed both before and after
                // UpdateBase is called.
                if (!Main.player.control)
                {
                    knockback = Vector2.Zero;
                }
                UpdateBase();
                // Knockback decays by the square of the remaining factor each frame. A decay of
                // 0.1 keeps 0.81 of it.
                knockback *= (1 - knockbackdecay) * (1 - knockbackdecay);
                onground = false;
                // Gravity is split. speed.Y is raised by 1 for movement and lowered after it, then
                // 0.8 is added. Movement therefore sees one extra pixel of fall, while the stored
                // speed gains 0.8 per frame.
                speed.Y++;
                if (semiinvincible)
                {
                    knockback = Vector2.Zero;
                }
                Vector2 combined = knockback;
                int substeps = 3;
                // There are at least 3 substeps, raised until no axis moves more than 1 px per
                // step. For example, a combined X speed of 10 gives 10 substeps.
                while (Math.Abs(speed.X + combined.X) > substeps || Math.Abs(speed.Y + combined.Y) > substeps)
                {
                    substeps++;
                }
                for (int i = 0; i < substeps; i++)
                {
                    position += speed / substeps;
                    position += combined / substeps;
                    // Every substep clamps the enemy to the camera-shifted play area before
                    // StandardCollision runs. numpixelsonground is reset each step, so it keeps
                    // only the last step's count.
                    position.X = MathHelper.Clamp(position.X, screensidesthreshold + 30 + camera, playwidth - screensidesthreshold - 30 + camera);
                    position.Y = MathHelper.Clamp(position.Y, screentopthreshold + brickheight, playheight - screenbottomthreshold - 55);
                    numpixelsonground = 0;
                    StandardCollision(new Rectangle(-40, -53, 80, brickwidth), 4);
                }

                speed.Y--;
                // onground is cleared before the substeps and read afterwards, so only the
                // collision calls can set it here.
                if (onground)
                {
                    hasDoubleJump = true;
                }
                // Friction of 0.8 applies to every action except jump, stunned and dying, which
                // keep their horizontal speed.
                if (action != Action.jump && action != Action.stunned && action != Action.dying)
                {
                    speed.X *= 0.8f;
                }
                speed.Y += 0.8f;
                // Once upward speed falls below 1 px per frame, animations 4 and 5 hand over to 6.
                if (speed.Y > -1)
                {
                    if (animation == 4 || animation == 5)
                    {
                        SetAnimation(6);
                    }
                }

                // gemanimation loops from 0 to 1 every 300 frames.
                gemanimation += 1f / 300;

                if (gemanimation > 1)
                {
                    gemanimation -= 1;
                }

                if (hit)
                {
                    // Volume is min(0.3 + damage/60, 1) × 0.8. Damage 12 gives 0.4, and damage 42
                    // or more gives the maximum of 0.8.
                    Sound.Play("yolomowalk", Math.Min(0.3f + hitdamage / 60f, 1) * 0.8f, 1);
                    Sound.Play("yolomowalk", Math.Min(0.3f + hitdamage / 60f, 1) * 0.8f, 0);
                }
                if (hit || stunpercent >= 1)
                {
                    // Nothing accumulates while semiinvincible or during a cutscene, but hit is
                    // still cleared below.
                    if (!semiinvincible && !Cutscene.inCutscene)
                    {
                        // Stun builds by damage/60 per hit, so 60 total damage fills it. There is
                        // no build-up while already stunned, or in phase 1 of versions above 0.
                        if (action != Action.stunned && (version <= 0 || phase != 1))
                        {
                            stunpercent += hitdamage / 60f;
                        }
                        if (stunpercent >= 1)
                        {
                            if (astral != null)
                            {
                                astral.delete = true;
                                playershots.Remove(astral);
                            }
                            // A stun that lands with exactly 1 hitpoint becomes dying. Otherwise
                            // the enemy is stunned.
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
                            // The enemy turns toward the player (keeping its direction when the X
                            // positions are equal) and is knocked 7 px per frame up and 3 px per
                            // frame away.
                            int plantant = Math.Sign(Main.player.position.X - position.X);
                            if (plantant != 0)
                            {
                                direction = plantant;
                            }
                            speed.Y = -7;
                            speed.X = direction * -3;
                            stunpercent = 0;
                            Main.FreezeForFrames(10);
                            Main.BigExplosion(position, 10, 0.2f, 0.2f, Color.Red);
                            Sound.Play("glass", 1);
                            hixantpercent = 0;
                            SetAnimation(21);
                        }
                    }
                    hit = false;
                }

                randomattacktimer++;
                // stunpercent drains by 1/600 per frame, so a full bar empties in 600 frames. It
                // is kept between 0 and 1.
                stunpercent -= 1 / 600f;
                stunpercent = MathHelper.Clamp(stunpercent, 0, 1);
            }
        }
    }
}
