/*
 * Runs the per-frame behaviour of the Maszylg boss, a nested partial class of the game. On a newly
 * entered mission it first plays an intro: it claims CutsceneMaster, hides the other enemies,
 * rises into place and starts a scripted cutscene, returning early each frame until the player has
 * control again. After that, four arms take turns attacking while the body tracks the player. Once
 * every arm is dead, the body repeats a cycle: it rises off screen, drops onto the player's column
 * and pauses on impact; when version is above 0 it also breathes fire, and the end of each breath
 * spawns Exchikke. Smoke lives in two parallel lists, smokepos and smokespeed, which Update fills
 * and HandleSmoke advances and prunes once per frame.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using System.IO.IsolatedStorage;

#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class Maszylg : Enemy
        {
            /// <summary>
            /// Called once per frame. The intro path updates the arms itself and returns early, so
            /// everything after the CutsceneMaster block runs only after the intro has handed
            /// control back.
            /// </summary>
            public override void Update()
            {
                // The intro runs only on the first frame of a new mission outside the database
                // view; re-entering the same mission skips it and places the body at its final
                // height instead.
                if (frame == 0 && mission != lastmission && !inDatabase)
                {
                    backgroundpercent = 1f;

                    // Claiming CutsceneMaster routes later frames into the intro branch below; it
                    // is released only after frame 250, once player.control is true again.
                    CutsceneMaster = this;
                    inEnemyCutscene = true;

                    player.control = false;

                    player.target = player.positioncenter();

                    // Starting at 600 lets the body rise to 400 during the intro.
                    position.Y = 600;
                    for (int i = 0; i < 2; i++)
                    {
                        Sound.Play("maszylgappear", 1, -0.5f);
                    }
                    // Other enemies are hidden rather than removed, and they become visible again
                    // when the intro ends.
                    foreach (Enemy e in enemies)
                    {
                        if (e != this)
                        {
                            e.donotdraw = true;
                        }
                    }
                    // In hard mode the alarm counter starts at 0, so alarms play during the intro.
                    if (hardmode)
                    {
                        alarmframe = 0;
                    }
                }

                if (frame == 0 && mission == lastmission)
                {
                    position.Y = 400;
                }

                // A negative alarmframe means silence. From 0 the counter rises each frame and
                // plays the alarm at 0, 100 and 200, three times in all, then keeps counting
                // quietly.
                if (alarmframe >= 0)
                {
                    if (alarmframe % 100 == 0 && alarmframe / 100 < 3)
                    {
                        Sound.Play("alarm", 1, 0);
                    }

                    alarmframe++;
                }

                // Walks backwards so RemoveAt does not shift elements not yet visited; half of the
                // fire-breath particles are placed in this list.
                for (int i = fireparticles.Count() - 1; i >= 0; i--)
                {
                    fireparticles[i].Update();
                    if (fireparticles[i].delete)
                    {
                        fireparticles.RemoveAt(i);
                    }
                }

                // Adds one smoke puff per frame below the body. The Vector4 holds X drift (-1..1),
                // starting downward speed (0..4), a life value that starts at -1 and is counted up
                // to 1 by HandleSmoke, and an angle.
                smokepos.Add(position + new Vector2(rand.Next(-50, 50), 200));
                smokespeed.Add(new Vector4(rand.Next(-1, 2), rand.Next(0, 5), -1, rand.Next(0, 360)));
                // While vulnerable and rising in versions above 0, a second puff doubles the
                // smoke.
                if (version > 0 && !invincible && thwompdirection == 0)
                {
                    smokepos.Add(position + new Vector2(rand.Next(-50, 50), 200));
                    smokespeed.Add(new Vector4(rand.Next(-1, 2), rand.Next(0, 5), -1, rand.Next(0, 360)));
                }

                base.Update();

                // The intro branch, taken every frame while this boss owns the cutscene.
                if (CutsceneMaster == this)
                {
                    invincible = true;

                    HandleSmoke(false);

                    if (position.Y > 400)
                    {
                        // Rises at most 1 pixel per frame and eases in over the last 40 pixels: at
                        // 600 the step is min(200/40, 1) = 1, at 420 it is 0.5.
                        position.Y -= Math.Min((position.Y - 400) / 40f, 1);
                    }

                    // At frame 250 the alarm stops and the cutscene matching the difficulty
                    // starts.
                    if (frame == 250)
                    {
                        alarmframe = -1;
                        if (!hardmode)
                        {
                            Cutscene.StartCutscene("MaszylgIntro");
                        }
                        else
                        {
                            Cutscene.StartCutscene("MaszylgIntroHard");
                        }
                    }
                    // player.control was set false on frame 0, so this waits for it to become true
                    // again before it restores cutscene ownership and the hidden enemies.
                    if (frame > 250 && player.control)
                    {
                        inEnemyCutscene = false;
                        CutsceneMaster = null;

                        foreach (Enemy e in enemies)
                        {
                            if (e != this)
                            {
                                e.donotdraw = false;
                            }
                        }
                    }

                    // A rumble every 5 frames whose volume ramps as frame/250, capped at 0.5; at
                    // frame 125 it is 0.25.
                    if (frame % 5 == 0)
                    {
                        Sound.Play("explode", MathHelper.Clamp(frame / 250f, 0, 1) / 2, -1 + (float)rand.NextDouble() * 0.5f, true, position);
                    }

                    for (int i = 0; i < 4; i++)
                    {
                        arms[i].Update();
                    }

                    // Returning skips the background fade, the attack and thwomp logic and the
                    // final HandleSmoke call, so smoke advances exactly once per frame on either
                    // path.
                    return;
                }

                // After the intro, backgroundpercent fades from 1 to 0 over 180 frames.
                backgroundpercent -= 1 / 180f;

                if (backgroundpercent < 0)
                {
                    backgroundpercent = 0;
                }

                bool allarmsdead = true;

                for (int i = 0; i < 4; i++)
                {
                    // inDatabase forces allarmsdead to stay false, so the database view never
                    // reaches the thwomp phase.
                    if (!arms[i].dead || inDatabase)
                    {
                        allarmsdead = false;
                    }
                }

                if (!allarmsdead)
                {
                    armattacktimer++;

                    // Attack attempts begin 190 frames after the last attack; in versions above 0
                    // an attempt is made every frame, limited only by the attackstep checks.
                    if (armattacktimer > 190 || version > 0)
                    {
                        int attackerindex = rand.Next(0, 4);
                        // Arms pair across the array, 0 with 2 and 1 with 3; for example, attacker
                        // 3 pairs with (3+2)%4 = 1. An attack needs its partner idle (step 0), at
                        // step 3, or dead.
                        int nonattackerindex = (attackerindex + 2) % 4;

                        if (!arms[attackerindex].dead && arms[attackerindex].attackstep == 0)
                        {
                            if (arms[nonattackerindex].attackstep == 0 || arms[nonattackerindex].attackstep == 3 || arms[nonattackerindex].dead)
                            {
                                arms[attackerindex].Attack();

                                // attackdir stores the attacker's side, which shifts the body's
                                // horizontal target 200 pixels that way below.
                                attackdir = arms[attackerindex].side;

                                arms[attackerindex].targetypos = 1;

                                arms[nonattackerindex].targetypos = 0;

                                // The timer resets only on a successful attack, so after 190
                                // frames a failed pick is retried every frame.
                                armattacktimer = 0;
                            }
                        }
                    }

                    Vector2 targetpos = position;
                    targetpos.X += attackdir * 200;

                    float xdif = targetpos.X - player.position.X;
                    float dispercent = Math.Abs((xdif - 20) / 120f);

                    dispercent = MathHelper.Clamp(dispercent, 0, 1);

                    // Horizontal speed moves a thirtieth of the way each frame toward
                    // -sign(xdif)*dispercent, which steers targetpos toward the player. With xdif
                    // 140 the target speed is -1, with 80 it is -0.5, and with 20 it is 0.
                    speed.X += (Math.Sign(xdif) * dispercent * -1f - speed.X) / 30f;

                    if (inDatabase)
                    {
                        // In the database view the player is pinned 50 pixels above playheight.
                        player.position.Y = playheight - 50;
                    }

                    // Aims to keep the player 220 pixels below position, plus a ±13 pixel sine bob
                    // with a period of about 251 frames. The step is the gap divided by 20,
                    // clamped to ±1, so a 10 pixel gap moves the body 0.5 pixels.
                    float ydif = player.position.Y + (float)Math.Sin(frame / 40f) * 13 - (position.Y + 220);
                    ydif = MathHelper.Clamp(ydif / 20f, -1, 1);

                    position.Y += ydif;
                }
                else
                {
                    // In versions above 0 the alarm restarts when the last arm dies. After that
                    // alarmframe stays at or above 0, so the alarm does not restart again.
                    if (alarmframe < 0 && version > 0)
                    {
                        alarmframe = 0;
                    }
                    // camdis goes from 1 at no vertical gap to 0 at a gap of 300. After
                    // subtracting 0.3, a gap of 0 pulls the camera focus 35% of the way to the
                    // body, and a gap of 210 or more adds no pull.
                    float camdis = 1f - Math.Abs((position.Y + 190) - player.positioncenter().Y) / 300f;

                    camdis = MathHelper.Clamp(camdis - 0.3f, 0, 1);

                    camerafocuspoints.Add(Vector2.Lerp(player.positioncenter(), position, camdis / 2));

                    // thwompdirection 0 is the rising half of the cycle and 1 is the falling half.
                    if (thwompdirection == 0)
                    {
                        speed.X *= 0.97f;
                        speed.Y -= 0.1f;

                        // Once 600 pixels above cameray, the body sets up the next drop. It
                        // becomes hittable, lines up on the player's X, takes the player's centre
                        // as its floor target, shows its health bar, and resets the face, the fire
                        // hitbox and the impact counter.
                        if (position.Y < cameray - 600)
                        {
                            invincible = false;
                            thwompdirection = 1;
                            position.X = player.position.X;
                            thwompytarget = player.positioncenter().Y;
                            healthbardisplay[0] = this;
                            timesinceimpact = 0;
                            facefiredirection = 0;
                            bodyframe = 0;
                            disabledfirehitbox = false;

                            RemoveFromBottom();
                        }
                    }
                    else
                    {
                        if (position.Y > 100 && facefiredirection == 0 && version > 0)
                        {
                            facefiredirection = Math.Sign(player.position.X - position.X);
                        }

                        if (thwomppausetime > 0 && facefiredirection == 0 && version > 0)
                        {
                            facefiredirection = rand.Next(0, 2) * 2 - 1;
                        }

                        speed.X = 0;
                        int faceyoffset = 20;
                        // Fall speed grows as health drops: 8 at full health, 9.5 at half, 11 at
                        // zero.
                        speed.Y = 11 - hitpoints / (float)hitpointmax * 3;

                        Vector2 collisionpoint = position + new Vector2(0, 235);

                        if (thwomppausetime > 0)
                        {
                            // The breath needs the face fully turned. bodyframe moves 0.1 per
                            // frame and is clamped at ±7, so starting from 0 the first flame comes
                            // after 70 frames.
                            if (Math.Abs(bodyframe) == 7 && version > 0 && firetimer > 0)
                            {
                                // Impact sets firetimer to exactly 1, so the triple flame sound
                                // plays only on the first breath frame.
                                if (firetimer == 1)
                                {
                                    Sound.Play("flame", 1, 1);
                                    Sound.Play("flame");
                                    Sound.Play("flame", 1, -1);
                                }

                                // The breath lasts about 180 frames; as firetimer falls from 1 to
                                // 0, firepercent grows from 0.3 to 1.
                                firetimer -= (1 / 180f);

                                if (frame % 30 == 0 && firetimer > 0.2f)
                                {
                                    Sound.Play("flame", 1, -0.5f + RandUnit() * 0.5f);
                                    Sound.Play("sun", 0.75f, -0.5f + RandUnit() * 0.5f);
                                }

                                BigExplosion(position + new Vector2(facefiredirection * 80, -15), 10, 0, 0.2f, new Color((float)(Math.Sin(frame / 3f) * 0.5f + 0.5f), 1, 0));

                                float firepercent = 0.3f + (1 - firetimer) * 0.7f;

                                // Emits two particles per frame, one at the mouth and one 105
                                // pixels lower. Even frames put them in fireparticles, which this
                                // boss updates itself; odd frames put them in particlesalphaunder.
                                for (int i = 0; i < 1; i++)
                                {
                                    Color c = new Color(0, 1, (float)(Math.Sin(frame / 10f) * 0.5f + 0.5f));
                                    int talltileyOUCH = 11;

                                    if (rand.Next(0, 2) == 0)
                                    {
                                        talltileyOUCH = 8;
                                    }

                                    int ftimer = rand.Next(15, 70);

                                    // X speed is direction*firepercent*1900/ftimer, so speed times
                                    // lifetime equals firepercent*1900 whatever ftimer (15..69) is
                                    // rolled. The acceleration is -2 times that speed over ftimer.
                                    Particle fp = new Particle(position + new Vector2(facefiredirection * 80, -15), new Vector2(facefiredirection * firepercent * 1900 / ftimer, RandUnit() * 5) + AngleToVector(RandAngle()) * RandUnit() * 8, talltileyOUCH, 3, 0, c, Color.Black, 0, ftimer, Vector2.One, Vector2.One, RandAngle());
                                    fp.rect.Inflate(-2, -2);
                                    if (frame % 2 == 0)
                                    {
                                        fireparticles.Add(fp);
                                    }
                                    else
                                    {
                                        particlesalphaunder.Add(fp);
                                    }
                                    fp.acceleration = new Vector2(2 * fp.speed.X / -ftimer, -0.1f);

                                    fp = new Particle(position + new Vector2(facefiredirection * 100, 90), new Vector2(facefiredirection * firepercent * 1900 / ftimer, RandUnit() * 5) + AngleToVector(RandAngle()) * RandUnit() * 8, talltileyOUCH, 2, 0, c, Color.Black, 0, ftimer, Vector2.One, Vector2.One, RandAngle());
                                    fp.acceleration = new Vector2(2 * fp.speed.X / -ftimer, -0.1f);
                                    fp.rect.Inflate(-2, -2);
                                    if (frame % 2 == 0)
                                    {
                                        fireparticles.Add(fp);
                                    }
                                    else
                                    {
                                        particlesalphaunder.Add(fp);
                                    }
                                }

                                // The flame hitbox is eight boxes chained outward from position.X,
                                // each displacementtofireballs wide: 18 at the start of the breath
                                // and 60 at the end. For a leftward face the first box is shifted
                                // one width left so that it ends at position.X.
                                int displacementtofireballs = (int)(firepercent * 60);

                                int firecollisionx = (int)position.X;
                                if (facefiredirection < 0)
                                {
                                    firecollisionx -= displacementtofireballs;
                                }

                                int firecollisiony = 110;

                                float hpoffset = 40;

                                for (int i = 0; i < 8; i++)
                                {
                                    Rectangle r = new Rectangle(firecollisionx, (int)position.Y - firecollisiony + (int)hpoffset, displacementtofireballs, firecollisiony * 2);
                                    int hit = 0;

                                    if (!disabledfirehitbox)
                                    {
                                        hit = CollisionAABBPlayer(r, 15, false, false, 2, facefiredirection, this);
                                    }

                                    Main.CollisionAABBEnemy(r, 1, -1, new int[] { }, true, 0, false, 1f, new Vector2(facefiredirection, 0), this, false, typeof(Penguin));

                                    firecollisionx += displacementtofireballs * facefiredirection;
                                    // Each further box grows taller by 2*(int)(12+firetimer*5),
                                    // and hpoffset drops by 5 + width/(25-firetimer*10). With
                                    // firetimer 0.5 the width is 39, the half-height grows by 14
                                    // and the offset drops by 6.95.
                                    firecollisiony += (int)(12 + firetimer * 5);
                                    hpoffset -= 5 + displacementtofireballs / (25 - firetimer * 10);

                                    if (hit == 2)
                                    {
                                        // A hit result of 2 disables player checks for the rest of
                                        // this breath; the next drop re-enables them.
                                        disabledfirehitbox = true;
                                    }

                                    // firetimer first drops below 0 on the last breath frame, and
                                    // only boxes 2, 3 and 4 spawn, so each breath ends with three
                                    // Exchikke at random points inside those boxes.
                                    if (firetimer < 0 && i < 5 && i > 1)
                                    {
                                        nextversion = 2;
                                        Exchikke echi = new Exchikke(2, 0, new Vector2(rand.Next(r.Left, r.Right), rand.Next(r.Top, r.Bottom)), false);

                                        numexchikkesspawned++;

                                        // Every 9th spawn, while the player has 25 or fewer
                                        // hitpoints, drops 15 health for certain. Otherwise even
                                        // counts drop weapon 2 with a third of maxammo, and the
                                        // rest drop nothing; so with the player above 25
                                        // hitpoints, spawn 18 drops the weapon.
                                        if (numexchikkesspawned % 9 == 0 && player.hitpoints <= 25)
                                        {
                                            echi.willdropweapon = false;
                                            echi.healthchance = 100;
                                            echi.healthdrop = 15;
                                            echi.ammochance = 0;
                                        }
                                        else if (numexchikkesspawned % 2 == 0)
                                        {
                                            echi.willdropweapon = true;
                                            echi.weapondrop = 2;
                                            echi.weapondropsub = 1;
                                            echi.ammodrop = (int)(maxammo / 3);
                                        }
                                        else
                                        {
                                            echi.healthchance = 0;
                                            echi.ammochance = 0;
                                            echi.willdropweapon = false;
                                        }

                                        echi.spawnframe = 18;

                                        echi.nokillincrement = true;
                                    }

                                    // Only the outermost box knocks two random 40x40 holes in the
                                    // terrain each frame.
                                    if (i > 6)
                                    {
                                        for (int j = 0; j < 2; j++)
                                        {
                                            DestroyTerrainBox(new Vector2(rand.Next(r.Left, r.Right), rand.Next(r.Top, r.Bottom)), new Rectangle(-20, -20, 40, 40));
                                        }
                                    }

                                    if (i == 7 && firetimer < 0.8f)
                                    {
                                        // Checks one special object per frame, cycling through the
                                        // list by frame number.
                                        int j = frame % specialobjects.Count();

                                        if (specialobjects[j].type == 0 && specialobjects[j].save && specialobjects[j].rect.Intersects(r))
                                        {
                                            RemoveSpecialTile(j);
                                        }
                                    }
                                }
                            }

                            // While paused the body holds still, and the value passed to the body
                            // collision drops from 20 to 5.
                            faceyoffset = 5;
                            speed.Y = 0;

                            // The countdown starts only after the breath ends; defensepercent
                            // returns to 1 from the 0.5 set on impact.
                            if (firetimer <= 0)
                            {
                                defensepercent = 1;
                                thwomppausetime--;
                            }
                            if (thwomppausetime == 0 && (firetimer <= 0 || version == 0))
                            {
                                thwompdirection = 0;
                            }
                        }
                        else if (thwomppausetime == 0 && collisionpoint.Y > thwompytarget + 20)
                        {
                            // A landing counts only once the probe is 20 pixels past the floor
                            // target. The scan tests 27 points from -130 to 130, dipping up to
                            // about 4.3 pixels at the edges, and the first solid point ends it by
                            // pushing xco past the limit.
                            for (int xco = -130; xco <= 130; xco += 10)
                            {
                                if (TerrainCheckCamera(collisionpoint + new Vector2(xco, Math.Abs(xco) / 30f)))
                                {
                                    xco = 1000;

                                    // The current Y becomes the floor target, which the rising
                                    // column hitbox below stretches down to.
                                    thwompytarget = position.Y;
                                    timesinceimpact = 0;
                                    // Version 0 drops ten debris pieces from just above the
                                    // screen; later versions halve defensepercent and send out two
                                    // shockwaves in opposite directions.
                                    if (version == 0)
                                    {
                                        for (int i = 0; i < 10; i++)
                                        {
                                            new MaszylgDebris(new Vector2(rand.Next(-50, screenwidth + 50), cameray - rand.Next(20, 50)), new Vector2(0, (float)rand.NextDouble()));
                                        }
                                    }
                                    else
                                    {
                                        defensepercent = 0.5f;

                                        for (int i = -1; i <= 1; i += 2)
                                        {
                                            new ZerynexShockwave(collisionpoint + new Vector2(0, 40), new Vector2(i * 2, 0), 30, this);
                                        }
                                    }
                                    Sound.Play("explode2", 1, -1, true, position);
                                    Sound.Play("explode2", 1, -0.5f, true, position);

                                    // The pause scales with remaining health: version 0 waits 120
                                    // frames at full health and 70 at zero, later versions 60 and
                                    // 10.
                                    if (version == 0)
                                    {
                                        thwomppausetime = (int)(70 + 50 * ((float)hitpoints / hitpointmax));
                                    }
                                    else
                                    {
                                        thwomppausetime = (int)(10 + 50 * ((float)hitpoints / hitpointmax));
                                    }
                                    ShakeScreen(brickheight, 40);

                                    // A grounded player is stunned for 18 frames and turned to
                                    // face the body.
                                    if (player.onground)
                                    {
                                        player.stunframes = 18;
                                        player.stunpar = 0;
                                        player.stuntype = 0;

                                        if (player.position.X != position.X)
                                        {
                                            player.direction = Math.Sign(position.X - player.position.X);
                                        }
                                    }

                                    if (version > 0)
                                    {
                                        firetimer = 1;
                                    }
                                }
                            }
                        }

                        collisionradius[0] = 200;

                        int wideness = 150;
                        int tallness = 180;

                        // The body hitbox is a 300 by 360 box centred on position.
                        CollisionAABBPlayer(new Rectangle((int)position.X - wideness, (int)position.Y - tallness, wideness * 2, tallness * 2), faceyoffset, this);

                        bodyframe += facefiredirection / 10f;
                        bodyframe = MathHelper.Clamp(bodyframe, -7, 7);
                    }
                }

                // Volume is 1 while all arms are dead and the body is not paused, and 0.25
                // otherwise.
                float vol = 0.25f;
                if (allarmsdead && thwomppausetime == 0)
                {
                    vol = 1;
                }

                if (this.frame % 5 == 0 && vol != 0)
                    Sound.Play("explode", vol, -1 + (float)rand.NextDouble() * 0.5f, true, position);

                // While rising in versions above 0, a column hitbox reaches from the body down to
                // 130 + wideness below the last floor. wideness is 50 + timesinceimpact/4, so at a
                // count of 200 the box is 200 wide.
                if (version > 0 && !invincible && thwompdirection == 0 && firetimer <= 0)
                {
                    timesinceimpact++;

                    int wideness = (int)(50 + timesinceimpact / 4);

                    Rectangle r = new Rectangle((int)position.X - wideness, (int)position.Y, wideness * 2, (int)(thwompytarget - position.Y) + 130 + wideness);
                    CollisionAABBPlayer(r, 0.3f, this);
                }

                if (version > 0 && !invincible && thwompdirection == 1 && firetimer <= 0)
                {
                    timesinceimpact++;
                }

                HandleSmoke(allarmsdead);
            }

            /// <summary>
            /// Emits a fire particle under a living, vulnerable, rising body once all arms are
            /// dead, then advances and prunes the smoke.
            /// </summary>
            void HandleSmoke(bool allarmsdead)
            {
                if (allarmsdead && thwompdirection == 0 && !invincible && !dead)
                {
                    ParticleSp p = new ParticleSp(ParticleSpType.Fire);
                    p.position = position + new Vector2(rand.Next(-80, 80), 200);
                    p.speed = new Vector2(0, (float)rand.NextDouble() * 2);
                    p.scale = Vector2.One * 3;
                    p.scaleadd = new Vector2(-0.1f, 0.1f);
                    p.angle = 0;
                    p.layer = 0;
                    if (version > 0)
                    {
                        // Versions above 0 shift p.graphics.Y by 192.
                        p.graphics.Y += 192;
                    }
                    p.deletetime = brickheight;
                }

                // smokepos and smokespeed must stay the same length; each index is updated or
                // removed in both lists together.
                for (int i = smokepos.Count() - 1; i >= 0; i--)
                {
                    Vector2 pos = smokepos[i];
                    Vector4 spd = smokespeed[i];

                    pos.Y += spd.Y;
                    // A puff sinks first and turns upward once its speed passes zero, after at
                    // most 80 frames.
                    spd.Y -= 0.05f;

                    // Z goes from -1 to 1 over 60 frames, or over 240 frames with a quarter of the
                    // drift during the vulnerable rise in later versions.
                    if (version > 0 && !invincible && thwompdirection == 0)
                    {
                        spd.Z += (1 / 120f);
                        pos.X += (spd.X / 4 + cameramove);
                    }
                    else
                    {
                        spd.Z += (1 / 30f);
                        pos.X += spd.X + cameramove;
                    }

                    spd.W += 4;

                    if (spd.Z < 1)
                    {
                        smokepos[i] = pos;
                        smokespeed[i] = spd;
                    }
                    else
                    {
                        smokepos.RemoveAt(i);
                        smokespeed.RemoveAt(i);
                    }
                }
            }

            public override void Delete()
            {
                base.Delete();
            }

            /// <summary>
            /// Only stores the first font passed in savedFont; it draws nothing itself.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                if (savedFont == null)
                {
                    savedFont = font;
                }
            }
        }
    }
}
