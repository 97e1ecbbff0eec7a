/*
 * Plays out the ArikanD boss's death in one of two ways, and then runs the per-frame sequence that
 * follows it. Death either hands off to the base death and latches normaldeath, or it stages a
 * final scene. In that scene it revives the player, wipes the terrain and objects, and keeps only
 * this boss and any controlled Virs or Dengrahx on the field. DeSpawning is then called each frame
 * and reads normaldeath to pick its path. On the staged path, the counter deadframes times the
 * sounds, particles, dialogue, explosions and achievements. When BossDespawning leaves spawning
 * false, shouldbedead takes over and drives the fade to black and the victory loop.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using IO = System.IO;
using Diagnostics = System.Diagnostics;
using Forms = System.Windows.Forms;

namespace kitty
{
    public partial class Main
    {
        public partial class ArikanD : Enemy
        {
            /// <summary>
            /// normaldeath is set to true on the ordinary path, so any later call takes the same
            /// path and DeSpawning knows which sequence to run.
            /// </summary>
            public override void Death()
            {
                bool found = false;
                // Only the first three weapon slots are scanned for id 18, so id 18 held in any
                // other slot counts as not found.
                for (int i = 0; i < 3; i++)
                {
                    if (player.weapon[i] == 18)
                        found = true;
                }
                // Any one of these sends the boss to the base death: database mode, either cheat,
                // no id 18 in those slots, or an earlier normal death.
                if (inDatabase || Cheats.Active(Cheat.Yinimro) || Cheats.Active(Cheat.Yolomo) || !found || normaldeath)
                {
                    normaldeath = true;
                    base.Death();
                }
                else
                {
                    SetAnimation(20);

                    List<Cheat> cheats = new List<Cheat>();
                    cheats.Add(Cheat.InfAmmo);
                    cheats.Add(Cheat.Flip);

                    // The line is shown only without either cheat and while the player controls a
                    // Virs or Dengrahx. It is non-stopping, so the scene keeps running under it.
                    if (!Cheats.Active(Cheat.Yolomo) && !Cheats.Active(Cheat.Yinimro))
                    {
                        if (player.enemycontrolling != null && (player.enemycontrolling is Virs || player.enemycontrolling is Dengrahx))
                        {
                            DialogueBox z = new DialogueBox("Even in the face of this...", font, new Vector2(400, 150), 400, "Arikan", 1);
                            z.fontEffect = FontEffect.Shake;
                            Cutscene.NonStoppingDialogue(z);
                        }
                    }


                    // The boss is left alive at one hit point, and the rest of the ending is
                    // played out by DeSpawning, driven by deadframes.
                    hitpoints = 1;
                    diedonce = true;


                    // The kill is credited under id 19 to the grid for the player's character:
                    // weapongridboki for Boki and weapongridsavant for anyone else.
                    if (player is Boki)
                    {
                        weapongridboki.IncreaseKills(new int[] { 19 }, player);
                    }
                    else
                    {
                        weapongridsavant.IncreaseKills(new int[] { 19 }, player);
                    }

                    Vector2 pos;
                    // A dead player is respawned on the spot. The position is saved before
                    // SpawnPlayer and written back after it, the spawn animation time is zeroed,
                    // and the current slot gets weapon 18.
                    if (!player.alive)
                    {
                        pos = player.position;
                        player.SpawnPlayer(0, false, player.input);
                        player.position = pos;
                        player.spawnanimationtime = 0;
                        player.weapon[player.currentweapon] = 18;
                        player.TryAddCape(false);
                    }

                    // A living player is also lifted to at least one hit point.
                    if (player.hitpoints < 1)
                        player.hitpoints = 1;

                    healthbardisplay[0] = null;
                    healthbardisplay[1] = null;
                    bg.bgeffect = -1;
                    bg.groundtexnum = -1;
                    // phase 1 holds only until the explosion variant of DeSpawning resets it to 0
                    // on its first frame.
                    phase = 1;

                    knockback = Vector2.Zero;
                    stunpercent = 1;

                    // The boss can no longer be hurt, and the player loses control and is put 200
                    // above the bottom of the play area.
                    invincible = true;
                    player.control = false;
                    player.position.Y = playheight - 200;
                    // Both a controlled Virs and a controlled Dengrahx are placed 200 above the
                    // player. Any other controlled enemy is released, so later checks treat the
                    // player as controlling nothing.
                    if (player.enemycontrolling != null)
                    {
                        if (player.enemycontrolling is Virs)
                            player.enemycontrolling.position = player.position + new Vector2(0, -200);
                        else if (player.enemycontrolling is Dengrahx)
                            player.enemycontrolling.position = player.position + new Vector2(0, -200);
                        else
                            player.enemycontrolling = null;
                    }
                    for (int i = 0; i < 5; i++)
                        player.astralpower[i] = 1;
                    // A new byte array holds only zeros, which wipes all terrain. Only when an
                    // enemy is controlled does a full-width metal floor get laid from the player's
                    // Y to the bottom of the play area.
                    terrainmap = new byte[playwidth, playheight];
                    if (player.enemycontrolling != null)
                        CreateMetalGround(new Rectangle(0, (int)player.position.Y, playwidth, playheight - (int)player.position.Y), true);
                    // After ClearLists, only what the scene needs is put back: the cape as a
                    // particle, empty special-tile lists, this boss, and any controlled enemy.
                    ClearLists(Enemy.Content);
                    if (player.cape != null)
                        particles.Add(player.cape);
                    specialobjects = new List<SpecialTile>();
                    specialobjectsacid = new List<SpecialTile>();
                    specialobjectsdecorations = new List<SpecialTile>();
                    enemies.Add(this);
                    if (player.enemycontrolling != null)
                        enemies.Add(player.enemycontrolling);
                    // hixantpercent starts at 1, and DeSpawning fades it to 0. The centre is moved
                    // to (-1000, -1000), well off the play area.
                    hixantpercent = 1;
                    hixantcenter = new Vector2(-1000, -1000);
                    // playerpos keeps the player's spot before the shuffle below, so the camera
                    // shift can be worked out from it.
                    Vector2 playerpos = player.position;
                    // The boss turns to face the player. If the player is to its right, dir is
                    // negative and direction becomes 1. When both X values match, the old
                    // direction is kept.
                    float dir = (position - player.position).X;
                    if (dir != 0)
                        direction = -Math.Sign(dir);
                    position.Y = player.position.Y - 80;
                    player.direction = -direction;
                    int zoom = (int)(player.position.X - position.X);
                    zoom = (int)MathHelper.Clamp(zoom, -350, 250);
                    // Spacing comes from 300 * direction. With direction 1, the player goes to
                    // centre plus 300 and the boss to centre minus 300, relative to the camera.
                    zoom = 300 * direction;
                    disablecamera = true;
                    player.position.X = playwidth / 2 + zoom + camera;
                    player.xspeed = 0;
                    player.yspeed = 0;
                    position.X = playwidth / 2 - zoom + camera;
                    FreezeForFrames(5);
                    // Example: camera 0, playwidth 1000, player at 900 and direction 1. The player
                    // is set to 800, cameramove is 100, the camera becomes 100 and the player goes
                    // back to 900. The player stays put in the world and shows at screen X 800.
                    cameramove = (int)(playerpos.X - player.position.X);
                    camera += cameramove;
                    player.position.X += cameramove;
                    ScreenFlash(1, 30);
                    if (player.cape != null)
                    {
                        // Every cape segment gets a speed of 4 along the player's new facing, so
                        // the cape starts moving that way.
                        player.cape.ResetPosition();
                        for (int i = 0; i < player.cape.speeds.Length; i++)
                            player.cape.speeds[i] = new Vector2(player.direction * 4, 0);
                    }
                }
            }

            /// <summary>
            /// Each call advances the ending by one frame. A normal death, database mode or a dead
            /// player all go straight to BossDespawning.
            /// </summary>
            public override void DeSpawning()
            {

                SetAnimation(20);
                if (normaldeath)
                {
                    BossDespawning();
                }
                else
                {

                    // Horizontal speed is zeroed on every frame of the staged ending, so the
                    // player cannot drift.
                    player.xspeed = 0;
                    if (inDatabase || !player.alive)
                    {
                        BossDespawning();
                    }
                    else
                    {
                        // Once shouldbedead is set, only this block runs, and it returns early. At
                        // 350 a 210-frame fade to black starts, from 400 on VictoryLoop is called
                        // on each call, and at 560 a lasting black particle is added and spawning
                        // is cleared.
                        if (shouldbedead)
                        {
                            deadframes++;
                            if (deadframes >= 400)
                                player.VictoryLoop();
                            if (deadframes == 350)
                                new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, Color.TransparentBlack, Color.Black, 0, 210, 4).draw = true;
                            if (deadframes == 560)
                            {
                                new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, Color.Black, Color.Black, 0, int.MaxValue, 4).draw = true;
                                spawning = false;
                            }
                            return;
                        }
                        else
                        {
                            // levelendtimer is pinned at 400 on every frame while the sequence
                            // runs.
                            levelendtimer = 400;
                            frame++;

                            // There are two variants. Without a controlled Dengrahx the explosion
                            // ending plays; with one, a short squish ending clears spawning after
                            // 200 frames.
                            if (player.enemycontrolling == null || !(player.enemycontrolling is Dengrahx))
                            {
                                SetAnimation(33);
                                // Frame 0 fires the opening burst: the sounds, a screen shake, a
                                // big explosion 80 in front of the boss, and 200 rounds of three
                                // particles each.
                                if (deadframes == 0)
                                {
                                    Sound.Play("ninja", 1, 1f);
                                    Sound.Play("ninja", 1, 0.5f);
                                    Sound.Play("ninja", 1, 0f);
                                    Sound.Play("ninja", 1, -0.5f);
                                    Sound.Play("ninja", 1, -1f);
                                    Sound.Play("glass", 1, -1);
                                    Sound.Play("glass", 1, 0);
                                    Sound.Play("bossexplode", 1, 1);


                                    ShakeScreen(120, 5);
                                    BigExplosion(position + new Vector2(direction * 80, 0), brickheight, 0.5f, 0.3f, Color.Orange);

                                    for (int i = 0; i < 200; i++)
                                    {
                                        Vector2 pos = position + new Vector2(direction * 80, 0);
                                        // X starts between 0 and 20 along direction, then is
                                        // pulled back by half of abs(Y), and abs(Y) is capped at
                                        // 20 minus abs(X). Example: direction 1, X 18 and Y 6
                                        // become X 15, and the cap of 5 brings Y to 5.
                                        Vector2 speed = new Vector2(direction * 2 * (float)rand.NextDouble(), RandUnit()) * 10;
                                        speed.X -= direction * Math.Abs(speed.Y) / 2;
                                        if (Math.Abs(speed.Y) > 20 - Math.Abs(speed.X))
                                            speed.Y = (20 - Math.Abs(speed.X)) * Math.Sign(speed.Y);
                                        int time = rand.Next(30, 240);
                                        // In each round, two textured shards share a position,
                                        // speed and lifetime and are rotated to their speed plus a
                                        // quarter turn. A spark then flies off in a random
                                        // direction.
                                        new Particle(pos, speed, 0, 1, 0, new Color(1, (float)rand.NextDouble() / 2 + 0.5f, (float)rand.NextDouble()), HSV((float)rand.NextDouble(), 1, 1, 1), 0, time, Vector2.One, Vector2.One, AngleTo(Vector2.Zero, speed) + (float)Math.PI / 2).rect = new Rectangle(643, 259, brickheight, brickheight);
                                        new Particle(pos, speed, 0, 1, 0, Color.White, Color.TransparentWhite, 0, time, Vector2.One, Vector2.One, AngleTo(Vector2.Zero, speed) + (float)Math.PI / 2).rect = new Rectangle(643, 323, brickheight, brickheight);
                                        new Particle(pos, AngleToVector(RandAngle()) * RandUnit() * 40, 2, 1, 0, Color.White, HSV((float)rand.NextDouble(), 1, 1, 1), RandUnit() * 10, time);
                                    }
                                    phase = 0;
                                }
                                // At frame 30, the line appears only when AllowSave passes for
                                // InfAmmo and Flip, in hardmode, with no controlled enemy. Its
                                // text runs three times faster.
                                if (deadframes == 30)
                                {
                                    Cutscene.ClearDialogue();
                                    if (Cheats.AllowSave(new List<Cheat>() { Cheat.InfAmmo, Cheat.Flip }, false) && hardmode && player.enemycontrolling == null)
                                    {
                                        DialogueBox dialogue = new DialogueBox("I feel... content...", font, new Vector2(400 + Math.Sign(position.X - screenwidth / 2) * 100, 180), 400, "Arikan", 1);
                                        dialogue.textspeed *= 3;
                                        Cutscene.NonStoppingDialogue(dialogue);
                                    }
                                }
                                if (deadframes > 120)
                                {
                                    // Frame 121 sets off the second wave, and version above 0 adds
                                    // more explosions and a long shake. version and
                                    // bossdespawntimer are saved before InvertExplosion and
                                    // DeltaExplosion and written back afterwards, so they leave
                                    // that block with their old values.
                                    if (deadframes == 121)
                                    {
                                        Sound.Play("bossexplode", 1, -1);
                                        Sound.Play("bossexplode", 1, -0.5f);
                                        Sound.Play("flame", 1, -1f);
                                        if (version > 0)
                                        {
                                            Sound.Play("explode", 1, -1);
                                            Sound.Play("explode2", 1, 0);
                                            Sound.Play("explode2", 1, -1);
                                            Sound.Play("explode3", 1, 0);
                                            Sound.Play("explode3", 1, -1);
                                            ShakeScreen(600, 20);
                                        }
                                        if (version > 0)
                                        {
                                            int version2 = version;
                                            int despawntimer2 = bossdespawntimer;
                                            InvertExplosion(1f, 300);
                                            DeltaExplosion(1f);
                                            version = version2;
                                            bossdespawntimer = despawntimer2;
                                        }
                                        Cutscene.ClearDialogue();
                                        // The death cutscene uses the same condition as the frame
                                        // 30 line.
                                        if (Cheats.AllowSave(new List<Cheat>() { Cheat.InfAmmo, Cheat.Flip }, false) && hardmode && player.enemycontrolling == null)
                                            Cutscene.StartCutscene("SavantArikanDeath");
                                        disableui = true;
                                    }

                                    // BossDespawning runs every frame past 120. Once spawning
                                    // reads false, the boss switches to shouldbedead and sets
                                    // spawning back to true, so DeSpawning keeps being called. The
                                    // kill is counted only once, because later frames return
                                    // early.
                                    BossDespawning();
                                    if (!spawning)
                                    {
                                        shouldbedead = true;
                                        spawning = true;
                                        donotdraw = true;
                                        killsthisround++;
                                        if (!customlevel)
                                        {
                                            // Achievements are granted outside custom levels only,
                                            // keyed by version: 0 gives "arikan" and anything
                                            // above 0 gives "arikanhard".
                                            if (version == 0 && Cheats.AllowSave())
                                                achievements.Add("arikan", 1);
                                            if (version > 0 && Cheats.AllowSave())
                                                achievements.Add("arikanhard", 1);
                                        }
                                    }
                                }
                                // Up to frame 180, the player is held on animation 4, frame 0, and
                                // any dodge roll is cancelled.
                                if (deadframes < 180)
                                {
                                    player.animation = 4;
                                    player.frame = 0;
                                    player.dodgerolltime = 0;
                                }
                                if (deadframes < 100)
                                {
                                    // The player eases from 300 to almost 400 away from the boss.
                                    // At 0 the sine is 0, giving 300; at 50 it is about 0.71,
                                    // giving about 371.
                                    player.position.X = position.X + (300 + 100 * (float)Math.Sin(deadframes * MathHelper.PiOver2 / 100)) * direction;
                                    player.direction = -direction;

                                }

                                // A controlled enemy drops hixantpercent to 0 at once. Otherwise
                                // it fades linearly, for example to 0.5 at frame 15, and is set to
                                // exactly 0 at frame 30.
                                if (player.enemycontrolling != null)
                                {
                                    hixantpercent = 0;
                                }
                                else
                                {
                                    if (deadframes < 30)
                                    {
                                        hixantpercent = 1 - deadframes / 30f;
                                    }
                                }
                            }
                            else
                            {
                                if (deadframes == 0)
                                {
                                    Cutscene.ClearDialogue();
                                    Sound.Play("squish", 1, -1);
                                    hixantpercent = 0;
                                }
                                if (deadframes > 200)
                                {
                                    spawning = false;
                                }
                            }
                            if (deadframes == 30)
                                hixantpercent = 0;

                        }
                        player.target = player.positioncenter();
                        if (deadframes < 180)
                            player.direction = -direction;
                        else
                            player.direction = -direction;
                        // A controlled enemy is turned to match the player's facing.
                        if (player.enemycontrolling != null)
                            player.enemycontrolling.direction = player.direction;
                        // This is the only increment on the non-shouldbedead path; the
                        // shouldbedead block counts for itself before returning.
                        deadframes++;
                    }
                }
            }
        }
    }
}
