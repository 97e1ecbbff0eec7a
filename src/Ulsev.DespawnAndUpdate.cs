/*
 * Runs the Ulsev boss's defeat sequence and its attack cycle each frame. DeSpawning is called
 * while the boss is leaving: on its first call it sets weapon decay and buffs or heals the other
 * Ulsev, then emits light and dark particle sets. The set that homes in on the player takes hold
 * of the player's movement when it touches them. When the whole homing set is consumed, the player
 * gets a weapon, health and a screen clear. Update alternates the hitbox shape, advances
 * attacktimer, and fires one spell pattern chosen by spell and by whether the boss is the Aekros
 * variant. playerlockposition, playerspeed and particlecollided carry the catch state from frame
 * to frame, and OnCameraChange keeps playerlockposition in step with camera shifts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class Ulsev : Enemy
        {
            /// <summary>
            /// Called once per frame while despawning; despawnanimtime stays 0 during the first
            /// call, which is what runs the one-time setup block.
            /// </summary>
            public override void DeSpawning()
            {
                // Cached copy of isAekros; it selects which particle set homes (light for Aekros,
                // dark otherwise) and which weapon family the player is given at the end.
                var aek = isAekros;

                // Keeps the player at two or more invincibility frames, with the effect hidden,
                // for as long as the sequence runs. The catch branch raises this to 180 later.
                if (player.invincibilityframes < 2)
                {
                    player.invincibilityframes = 2;
                    player.noinvinceffect = true;
                }
                // One-time setup on the first frame: weapon decay, fresh particle lists, the other
                // Ulsev's hitpoints and the numdied count.
                if (despawnanimtime == 0)
                {
                    // SetWeaponDecay runs numdecayslots / 2 times for each matching slot, using
                    // integer division, so a numdecayslots of 0 or 1 applies no decay at all.
                    for (int i = 0; i < numdecayslots / 2; i++)
                    {
                        for (int a = 0; a < 3; a++)
                        {
                            if (player.weapon[a] >= 19 && player.weapon[a] <= 21)
                            {
                                // Weapons 19–21 pass their id plus one (20–22), while weapons
                                // 26–28 further down pass their own id unchanged.
                                SetWeaponDecay(new int[] { player.weapon[a] + 1 });
                            }
                            if (player.weapon[a] >= 26 && player.weapon[a] <= 28)
                            {
                                SetWeaponDecay(new int[] { player.weapon[a] });
                            }
                        }
                    }

                    // New lists are created each time the sequence starts, so particles from an
                    // earlier despawn are not reused by the loops below.
                    lightparticles = new List<Particle>();
                    darkparticles = new List<Particle>();

                    // The first Ulsev to die resets every other Ulsev to a 1500 max (600 × 2.5)
                    // and keeps part of its health ratio. Each later death instead heals the
                    // remaining Ulsev.
                    if (numdied == 0)
                    {
                        foreach (Main.Enemy en in enemies)
                        {
                            if (en is Main.Ulsev && en != this)
                            {
                                float per = (float)en.hitpoints / (float)en.hitpointmax;
                                en.hitpointmax = 600;
                                en.hitpointmax = (int)((float)en.hitpointmax * 2.5f);
                                // New health is 1500 × Lerp(per, 1, 0.5), which is halfway between
                                // the old ratio and full. For example, an Ulsev at 40% health
                                // becomes 1500 × 0.7 = 1050.
                                en.hitpoints = (int)((float)en.hitpointmax * MathHelper.Lerp(per, 1, 0.5f));
                            }
                        }
                    }
                    else
                    {
                        foreach (Main.Enemy en in enemies)
                        {
                            if (en is Main.Ulsev && en != this)
                            {
                                // Heals half of the missing health, with integer division rounding
                                // down. At 300 out of 1500, this adds 600 and gives 900.
                                en.hitpoints += (en.hitpointmax - en.hitpoints) / 2;
                            }
                        }
                    }

                    // numdied goes up only in the setup block, so it counts despawn starts. The
                    // screen clear further down checks it against 3.
                    numdied++;
                }
                // If the player is dead, both particle sets are flagged for deletion and emptied,
                // and spawning is cleared. The loops below then have nothing to iterate.
                if (!player.alive)
                {
                    foreach (Particle p in lightparticles)
                    {
                        p.delete = true;
                    }
                    lightparticles.Clear();
                    foreach (Particle p in darkparticles)
                    {
                        p.delete = true;
                    }
                    darkparticles.Clear();

                    spawning = false;
                }
                // spawnframe counts down and is clamped at 0. In the database view it is the only
                // thing that ends the sequence.
                spawnframe--;
                if (spawnframe < 0)
                {
                    spawnframe = 0;
                }
                // In the database view, none of the particle animation, catch or reward logic
                // runs, and despawnanimtime is not advanced.
                if (inDatabase)
                {
                    if (spawnframe <= 0)
                    {
                        spawning = false;
                    }
                }
                else
                {
                    // Emits on every third frame while despawnanimtime is below brickheight. The
                    // catch checks require despawnanimtime > brickheight, so no particle can be
                    // caught while new ones are still being emitted.
                    if (despawnanimtime < brickheight && despawnanimtime % 3 == 0)
                    {
                        var partspeed = AngleToVector(RandAngle()) * 6;
                        // Light particles are emitted in pairs with the same velocity. They live
                        // 600 frames for Aekros, where they are the homing set, and 180–239 frames
                        // otherwise.
                        var p = new Particle(position, partspeed, 4, 1, 1, new Color(1f, 1f, 0), new Color(1, 1, 0), RandUnit() * 2, aek ? 600 : rand.Next(180, 240), new Vector2(1, 0.3f), new Vector2(1, 0.3f), RandAngle());
                        p.draw = true;
                        lightparticles.Add(p);
                        p = new Particle(position, partspeed, 4, 1, 1, new Color(1, 1, 0), new Color(1, 1, 0), RandUnit() * 2, aek ? 600 : rand.Next(180, 240), new Vector2(1, 0.3f), new Vector2(1, 0.3f), RandAngle());
                        p.draw = true;
                        lightparticles.Add(p);
                        
                        // Dark particles are emitted only for the non-Aekros boss. Inside this
                        // branch aek is false, so al stays 1 and the lifetime is 600.
                        if (!isAekros)
                        {
                            float al = 1;
                            if (aek)
                            {
                                al = 0.5f;
                            }
                            partspeed = AngleToVector(RandAngle()) * 6;
                            p = new Particle(position, partspeed, 13, 1, 1, new Color(1, 0, 1, al), new Color(1, 0, 1, al), 0, !aek ? 600 : rand.Next(180, 240), Vector2.One
                                * 1, Vector2.One * 1, 0, 4);
                            p.draw = true;
                            darkparticles.Add(p);
                            // A smaller black particle that shares the magenta one's velocity,
                            // drawn as its dark core.
                            p = new Particle(position, partspeed, 13, 0.9f, 0.9f, new Color(0, 0f, 0f, al), Color.TransparentBlack, 0, !aek ? 600 : rand.Next(180, 240), Vector2.One
                                * 1, Vector2.One * 1, 0, 4);
                            p.draw = true;
                            darkparticles.Add(p);
                        }
                    }
                    // Dark particle pass. For the non-Aekros boss, these are the particles that
                    // home in on the player and can be caught.
                    for (int a = 0; a < darkparticles.Count(); a++)
                    {
                        Particle p = darkparticles[a];
                        if (!p.delete)
                        {
                            // Adding the index staggers the trails, so on any frame only about one
                            // particle in five emits a trail particle.
                            if ((despawnanimtime + a) % 5 == 0)
                            {
                                if (aek)
                                {
                                    var tr = new Particle(p.position, AngleToVector(RandAngle()) * RandUnit() * 5, 11, 1, 0, new Color((float)rand.NextDouble(), 0, (float)rand.NextDouble(), 0.3f), new Color(0, 0, 0, 0.3f), 0, 20, 4);
                                }
                                else
                                {
                                    var tr = new Particle(p.position, AngleToVector(RandAngle()) * RandUnit() * 5, 11, 1, 0, new Color((float)rand.NextDouble(), 0, (float)rand.NextDouble()), Color.Black, 0, 20, 4);
                                }
                            }
                            // For Aekros the dark particles only slow down at 0.98 per frame.
                            // Otherwise they slow at 0.95 and are pulled toward the player.
                            if (aek)
                            {
                                p.speed *= 0.98f;
                            }
                            else
                            {
                                p.speed *= 0.95f;
                                // The pull starts once currentframe / 120 is larger than 0.8 + a /
                                // 200, and later particles in the list start later. For a = 0, the
                                // pull is 0 at frame 96 and (1.0 − 0.8) × 1.4 = 0.28 at frame 120.
                                // For a = 20, it starts 12 frames later.
                                float homingpull = (((float)p.currentframe / 120f) - 0.8f) - (((float)a / 200));

                                if (homingpull < 0)
                                {
                                    homingpull = 0;
                                }
                                else
                                {
                                    homingpull = homingpull * 1.4f;
                                }

                                // The pull is added along the direction from the particle to the
                                // player's center, so it grows each frame until damping balances
                                // it.
                                p.speed += AngleToVector(AngleTo(p.position, player.positioncenter())) * homingpull;

                                // A catch happens when the squared distance is less than 3 ×
                                // speed², which means within about 1.73 frames of travel. Using
                                // the particle's own speed keeps fast particles from skipping past
                                // the player.
                                if (DistanceSq(p.position, player.positioncenter()) < DistanceSq(Vector2.Zero, p.speed) * 3 && despawnanimtime > brickheight)
                                {
                                    var pl = new Particle(p.position, Vector2.Zero, 11, 2, 20, new Color(1f, 0f, 0, 1), Color.TransparentBlack, 0, 10, 4);
                                    playerspeed = p.speed;
                                    // The direction of the caught particle becomes the player's
                                    // push direction. A zero-speed particle normalizes to NaN, so
                                    // the direction falls back to straight up.
                                    playerspeed.Normalize();
                                    if (float.IsNaN(playerspeed.X))
                                    {
                                        playerspeed = new Vector2(0, -1);
                                    }
                                    // The lock position is taken from the player only on the first
                                    // catch. Later catches keep the position that the drag code
                                    // has been moving.
                                    if (!particlecollided)
                                    {
                                        playerlockposition = player.position;
                                    }
                                    p.delete = true;
                                    particlecollided = true;

                                    // consumedcount counts the particles already consumed, so the pulse
                                    // pitch rises toward 1 as the set is used up. The remaining
                                    // particles are pushed away from the catch point.
                                    int consumedcount = 0;
                                    for (int i = 0; i < darkparticles.Count(); i++)
                                    {
                                        if (darkparticles[i].delete)
                                        {
                                            consumedcount++;
                                        }
                                        else
                                        {
                                            // Each catch pushes every surviving particle in the
                                            // set 2 units away from the catch point, which
                                            // scatters the rest before they home in again.
                                            darkparticles[i].speed += AngleToVector(AngleTo(p.position, darkparticles[i].position)) * 2;
                                        }
                                    }
                                    // The pitch is the consumed fraction, from near 0 on the first
                                    // catch up to 1 on the last.
                                    Sound.Play("pulse", 0.5f, ((float)consumedcount / (float)darkparticles.Count()));
                                }
                            }
                        }
                    }
                    // Light particle pass. It mirrors the dark pass, but homing is on for Aekros
                    // and off otherwise.
                    for (int a = 0; a < lightparticles.Count(); a++)
                    {
                        Particle p = lightparticles[a];
                        if (!p.delete)
                        {
                            
                            // Same staggered every-fifth-frame trail as the dark pass. It builds a
                            // faint dark particle plus two streaks at a random angle and that
                            // angle + π/2, forming a cross.
                            if ((despawnanimtime + a) % 5 == 0)
                            {
                                float ran = RandAngle();
                                var tr = new Particle(p.position, p.speed, 12, 0, 5, new Color(0, 0, 0, 0.5f), Color.TransparentBlack, 0, 20, 5);
                                var tre = new Particle(p.position, p.speed, 2, 5, 5, new Color(1f, 1f, (float)rand.NextDouble()), Color.Black, 0, 20, new Vector2(1, 0.1f), new Vector2(1, 0f), ran);
                                var t = new Particle(p.position, p.speed, 2, 5, 5, new Color(1f, 1f, (float)rand.NextDouble()), Color.Black, 0, 20, new Vector2(1, 0.1f), new Vector2(1, 0f), ran + MathHelper.PiOver2);

                            }

                            // For the non-Aekros boss, light particles only drift and slow down.
                            // For Aekros, they use the same homing formula as the dark set.
                            if (!aek)
                            {
                                p.speed *= 0.98f;
                            }
                            else
                            {
                                p.speed *= 0.95f;
                                float homingpull = (((float)p.currentframe / 120f) - 0.8f) - (((float)a / 200f));

                                if (homingpull < 0)
                                {
                                    homingpull = 0;
                                }
                                else
                                {
                                    homingpull = homingpull * 1.4f;
                                }
                                p.speed += AngleToVector(AngleTo(p.position, player.positioncenter())) * homingpull;


                                // Same catch rule as the dark set: within about 1.73 frames of
                                // travel, and only after the emission window has ended.
                                if (DistanceSq(p.position, player.positioncenter()) < DistanceSq(Vector2.Zero, p.speed) * 3 && despawnanimtime > brickheight)
                                {
                                     var cou = 15;
                                    var sta = RandAngle();
                                    // A burst of 15 spokes, spaced 2π/15 apart and rotated by a
                                    // random start angle, each moving outward at speed 20.
                                    for (int o = 0; o < cou; o++)
                                    {
                                        var tre = new Particle(p.position, AngleToVector((float)o * MathHelper.TwoPi / (float)cou + sta) * 20, 2, 5, 10, Color.White, Color.Yellow, 0, 10, new Vector2(1, 0.2f), new Vector2(1, 0f), (float)o * MathHelper.TwoPi / (float)cou + sta);
                                    }
                                    playerspeed = p.speed;
                                    playerspeed.Normalize();
                                    if (float.IsNaN(playerspeed.X))
                                    {
                                        playerspeed = new Vector2(0, -1);
                                    }
                                    if (!particlecollided)
                                    {
                                        playerlockposition = player.position;
                                    }
                                    p.delete = true;
                                    particlecollided = true;

                                    int consumedcount = 0;
                                    for (int i = 0; i < lightparticles.Count(); i++)
                                    {
                                        if (lightparticles[i].delete)
                                        {
                                            consumedcount++;
                                        }
                                        else
                                        {
                                            lightparticles[i].speed += AngleToVector(AngleTo(p.position, lightparticles[i].position)) * 2;
                                        }
                                    }
                                    // The light catch sound uses a pitch 0.5 higher than the dark
                                    // one, running from 0.5 up to 1.5 as the set is used up.
                                    Sound.Play("pulse", 0.5f, ((float)consumedcount / (float)lightparticles.Count()) + 0.5f);
                                    
                                }
                            }

                        }
                    }
                    // Runs every frame after the first catch, even on frames with no new catch, so
                    // the player stays under control until the homing set is used up.
                    if (particlecollided)
                    {
                        int consumedcount = 0;
                        int max;
                        // max and consumedcount only count the set that actually homes: light when aek is
                        // true, dark otherwise. Checking the other set would never finish.
                        if (aek)
                        {
                            max = lightparticles.Count();
                            for (int i = 0; i < lightparticles.Count(); i++)
                            {
                                if (lightparticles[i].delete)
                                {
                                    consumedcount++;
                                }
                            }
                        }
                        else
                        {
                            max = darkparticles.Count();
                            for (int i = 0; i < darkparticles.Count(); i++)
                            {
                                if (darkparticles[i].delete)
                                {
                                    consumedcount++;
                                }
                            }
                        }
                        
                        // Long invincibility with no visible effect while the player is held. The
                        // final reward branch sets it again.
                        player.invincibilityframes = 180;
                        player.noinvinceffect = true;

                        // Aekros holds the player in place, rising slowly, and blends their colors
                        // from yellow toward the spell's target colors by the consumed fraction.
                        // For example, 10 of 40 consumed gives 0.25, which is still mostly yellow.
                        if (aek)
                        {
                            player.xmomentum = 0;
                            player.xspeed = 0;
                            player.yspeed = -2;
                            player.SetPlayerAnim(45);
                            player.SetPlayerColor(26 + spell, 0);
                            var al = (float)consumedcount / (float)lightparticles.Count();
                            player.color1 = Color.Lerp(Color.Yellow, player.color1target, al);
                            player.color2 = Color.Lerp(Color.Yellow, player.color2target, al);
                            player.color3 = Color.Lerp(Color.Yellow, player.color3target, al);    
                        }
                        else
                        {
                            // Non-Aekros drags the player along playerspeed. The speed shrinks by
                            // 0.9 per frame, so the push fades out.
                            playerlockposition += playerspeed * 1.5f;
                            playerspeed = playerspeed * 0.9f;
                            player.MoveTo(playerlockposition);
                            // Terrain collision runs after the move, and the lock position is then
                            // read back from the player, so walls stop the drag instead of being
                            // passed through.
                            player.PlayerTerrainCollision();
                            playerlockposition = player.position;
                            player.xmomentum = 0;
                            player.xspeed = 0;
                            player.yspeed = playerspeed.Y * 2;
                            player.noinputframes = 10;
                            player.doublejumped = true;
                            player.SetPlayerAnim(0);
                            // Picks animation 28 when the push is in the direction the player
                            // faces and 27 otherwise. The earlier call with 0 is always replaced
                            // within the same frame.
                            if (Math.Sign(playerspeed.X) == player.direction)
                            {
                                player.SetPlayerAnim(28);
                            }
                            else
                            {
                                player.SetPlayerAnim(27);
                            }
                        }
                        // A Virs the player is controlling is told to exit, so the drag is not
                        // applied to a possessed enemy.
                        if (player.enemycontrolling != null)
                        {
                            if (player.enemycontrolling is Virs)
                            {
                                (player.enemycontrolling as Virs).forcedexit = true;
                            }
                        }

                        // The reward runs once every particle in the homing set is flagged.
                        // Because spawning is set false here, it runs a single time.
                        if (consumedcount == max)
                        {
                            if (aek)
                            {
                                Sound.Play("sun", 0.8f, 0f);
                                Sound.Play("sun", 0.8f, 1f);
                                Sound.Play("shine", 0.8f, 0f);
                            }
                            Sound.Play("jump2", 0.8f, 0f);
                            Sound.Play("jump2", 0.8f, -0.5f);
                            Sound.Play("jump2", 0.8f, -1);
                            Sound.Play("pulse", 1f, -1);
                            if (aek)
                            {
                                player.yspeed = -5;
                                player.xspeed = 0;
                                player.forcefulljump = true;
                                player.invincibilityframes = 120;
                                player.noinvinceffect = false;
                                player.noinputframes = 20;
                                player.SetPlayerAnim(3, true);
                                BigExplosion(player.positioncenter(), 50, 0.5f, 1f, Color.Yellow, true);
                            }
                            else
                            {
                                // The player is turned to face against the horizontal push. A push
                                // with no horizontal part leaves the direction as it was.
                                if (Math.Sign(playerspeed.X) != 0)
                                {
                                    player.direction = -Math.Sign(playerspeed.X);
                                }
                                player.yspeed = -5;
                                player.stuntype = 2;
                                // Non-Aekros gives invincibility for brickheight frames, with the
                                // effect shown, and a type 2 stun for 20 frames.
                                player.invincibilityframes = brickheight;
                                player.noinvinceffect = false;
                                player.stunframes = 20;
                                player.stunpar = 0;
                                player.noinputframes = 0;
                            }
                            spawning = false;
                            // The granted weapon is base + spell: 19–21 for the non-Aekros boss
                            // and 26–28 for Aekros. It goes in slot spell, with full ammo, and is
                            // selected.
                            var pl = 19;
                            if (aek)
                            {
                                pl = 26;
                            }
                            player.SetPlayerWeapon(spell, pl + spell, 0);
                            player.ammo[spell] = Main.maxammo;
                            player.currentweapon = spell;
                            // Clears every slot whose weapon is outside the granted family's three
                            // ids, so only weapons from this family stay.
                            for (int i = 0; i < 3; i++)
                            {
                                if (player.weapon[i] < pl || player.weapon[i] > pl + 2)
                                {
                                    player.SetPlayerWeapon(i, -1, -1);
                                }
                            }

                            // Heals 25 for Aekros or 20 otherwise, capped at GetMaxHP. No healing
                            // happens while the OneHP cheat is active.
                            if (!Cheats.Active(Cheat.OneHP))
                            {
                                if (isAekros)
                                {
                                    player.hitpoints += 25;
                                }
                                else
                                {
                                    player.hitpoints += 20;
                                }
                                if (player.hitpoints > player.GetMaxHP())
                                {
                                    player.hitpoints = player.GetMaxHP();
                                }
                            }

                            if (aek)
                            {
                                var cou = 25;
                                var sta = RandAngle();
                                for (int o = 0; o < cou; o++)
                                {
                                    var tre = new Particle(player.positioncenter(), AngleToVector((float)o * MathHelper.TwoPi / (float)cou + sta) * 20, 2, 10, 20, Color.White, Color.Yellow, 0, 20, new Vector2(1, 0.2f), new Vector2(1, 0f), (float)o * MathHelper.TwoPi / (float)cou + sta);
                                }
                            }
                            else
                            {
                                // The color goes from magenta (f = 1) toward red as f drops by 0.2
                                // each step. Each particle's lifetime is 5 + 10f frames.
                                for (float f = 1; f > 0; f -= 0.2f)
                                {
                                    var pl2 = new Particle(player.positioncenter(), Vector2.Zero, 11, 2, 20, new Color(1f, 0, f, 1), Color.TransparentBlack, 0, (int)(5 + 10 * f), 4);
                                }
                            }

                            // Every pickup that is not a health pickup is flagged for deletion.
                            foreach (Items.Pickup p in Items.itempickups)
                            {
                                if (!(p is Items.HealthPickup))
                                {
                                    p.delete = true;
                                }
                            }

                            // With either of these cheats on, invincibility is cleared and 65530
                            // damage is dealt to the player.
                            if (Cheats.Active(Cheat.Yolomo) || Cheats.Active(Cheat.Yinimro))
                            {
                                player.invincibilityframes = 0;
                                DamagePlayer(player.positioncenter(), 65530, 2, 1, true, this);
                            }
                            // While numdied is below 3, every enemy except the boss types listed
                            // is killed without a weapon drop, and all enemy shots are deleted.
                            if (numdied < 3)
                            {
                                for (int i = 0; i < enemies.Count(); i++)
                                {
                                    if (!(enemies[i] is Exgal) && !(enemies[i] is Aekros) && !(enemies[i] is Ulsev) && !(enemies[i] is Virs) && !(enemies[i] is Dengrahx))
                                    {
                                        enemies[i].willdropweapon = false;
                                        enemies[i].Damage(player.positioncenter(), 65530, Main.NewShotID(), new int[] { }, true, 1, true);
                                        enemies[i].Death();
                                    }
                                }
                                for (int i = 0; i < enemyshots.Count(); i++)
                                {
                                    enemyshots[i].delete = true;
                                }
                            }

                        }
                    }
                    // Advances only outside the database view. It paces emission, the catch gate
                    // and the stagger of the trail particles.
                    despawnanimtime++;
                }
            }
            /// <summary>
            /// playerlockposition is in the same coordinates as the player. Shifting it by the
            /// camera move keeps the drag from jumping when the view moves.
            /// </summary>
            public override void OnCameraChange(int move)
            {
                playerlockposition.X += move;
                base.OnCameraChange(move);
            }
            /// <summary>
            /// Per-frame update while active: hitbox cycling, spell timing, spin of the spell
            /// circle, contact checks, then base.Update.
            /// </summary>
            public override void Update()
            {
                // The hitbox cycles every four frames. Even frames use radius 90 at the center.
                // Odd frames use radius 70 at y = +30 (frame % 4 == 3) or y = −30 (frame % 4 ==
                // 1), which together cover a taller shape.
                if (frame % 2 == 0)
                {
                    collisionradius[0] = 90;
                    collisionoffset[0] = Vector2.Zero;
                }
                else
                {
                    collisionradius[0] = 70;
                    collisionoffset[0] = new Vector2(0, 30);
                    if (frame % 4 == 1)
                    {
                        collisionoffset[0] = new Vector2(collisionoffset[0].X, collisionoffset[0].Y * -1);
                    }
                }

                int p = 300;

                // For Aekros, attacktimer stays frozen until frame 300, which delays its first
                // spell.
                if (!isAekros || frame > 300)
                {
                    attacktimer++;
                }

                if (isAekros)
                {
                    p = 200;
                    // Aekros uses p = 200. Spell 0 fills the flash meter over 430 frames, then
                    // fires one Holy1 at the nearest player and resets. The shot is owned by
                    // aekros if one is set, otherwise by this boss.
                    if (spell == 0)
                    {
                        spellcircleflashpercent = ((float)attacktimer / (230 + p));


                        if (attacktimer == 230 + p)
                        {
                            Enemy u;
                            if (aekros == null)
                            {
                                u = this;
                            }
                            else
                            {
                                u = aekros;
                            }
                            var dr = new Holy1(u, position, AngleTo(position, GetNearestPlayer(position)));
                            attacktimer = 0;
                        }
                    }
                    if (spell == 1)
                    {
                        spellcircleflashpercent = ((float)attacktimer / (92 + p));

                        // The meter fills by 292 and is clamped below. Holy2 then fires every 5
                        // frames from 405 to 470, which is 14 shots, and the timer resets at 471.
                        if (attacktimer > 200 + p && attacktimer % 5 == 0)
                        {
                            Enemy u;
                            if (aekros == null)
                            {
                                u = this;
                            }
                            else
                            {
                                u = aekros;
                            }
                            var dr = new Holy2(u, position, AngleTo(position, GetNearestPlayer(position)));
                        }
                        if (attacktimer > 270 + p)
                        {
                            attacktimer = 0;
                        }
                    }
                    if (spell == 2)
                    {
                        spellcircleflashpercent = ((float)attacktimer / (180 + p));

                        // Holy3 fires once at 380. The timer resets on the next frame, when it
                        // passes 380.
                        if (attacktimer == 180 + p)
                        {
                            Enemy u;
                            if (aekros == null)
                            {
                                u = this;
                            }
                            else
                            {
                                u = aekros;
                            }
                            var dr = new Holy3(u, position, AngleTo(position, GetNearestPlayer(position)));
                        }
                        if (attacktimer > 180 + p)
                        {
                            attacktimer = 0;
                        }
                    }
                }
                else
                {
                    if (spell == 0)
                    {
                        spellcircleflashpercent = ((float)attacktimer / (200 + p));
                        // Non-Aekros uses p = 300. Spell 0 fires UnderworldFire every third frame
                        // from 501 to 650, which is 50 shots owned by exgal if set, then resets
                        // after 650.
                        if (attacktimer > 200 + p && attacktimer % 3 == 0)
                        {
                            Enemy u;
                            if (exgal == null)
                            {
                                u = this;
                            }
                            else
                            {
                                u = exgal;
                            }
                            var dr = new UnderworldFire(u, position, AngleTo(position, GetNearestPlayer(position)));
                        }
                        if (attacktimer > 350 + p)
                        {
                            attacktimer = 0;
                        }
                    }
                    if (spell == 1)
                    {
                        spellcircleflashpercent = ((float)attacktimer / (92 + p));
                        // Uses >= so the claw still fires if the timer has gone past 392. The claw
                        // is moved 100 units along its angle so it starts away from the body.
                        if (attacktimer >= 92 + p)
                        {
                            Enemy u;
                            if (exgal == null)
                            {
                                u = this;
                            }
                            else
                            {
                                u = exgal;
                            }
                            var dr = new AccursedClaw(u, position, AngleTo(position, GetNearestPlayer(position)));
                            dr.position += AngleToVector(dr.angle) * 100;
                            attacktimer = 0;
                        }
                    }
                    if (spell == 2)
                    {
                        spellcircleflashpercent = ((float)attacktimer / (230 + p));
                        // ProfaneEdict fires at 460, before the meter fills at 530. Unlike the
                        // other spells, it is always owned by this boss.
                        if (attacktimer == 160 + p)
                        {
                            var dr = new ProfaneEdict(this, position, AngleTo(position, GetNearestPlayer(position)));
                        }
                        if (attacktimer > 230 + p)
                        {
                            attacktimer = 0;
                        }
                    }
                }

                // Caps the meter at 1. The circle then turns by meter / 10 per frame, so at most
                // 0.1 radians per frame once it is full.
                spellcircleflashpercent = MathHelper.Min(spellcircleflashpercent, 1f);
                spellcircleangle += spellcircleflashpercent / 10;
                // Three player contact checks stacked at y = −50, 0 and +50 around the position,
                // each passing brickheight and 10.
                for (int i = -1; i <= 1; i++)
                {
                    CollisionRadiusPlayer(position + new Vector2(0, i * 50), brickheight, 10, this);
                }

                base.Update();
            }
            public override void Delete()
            {
                base.Delete();
            }
            /// <summary>
            /// Draws nothing itself.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
            }
        }
    }
}
