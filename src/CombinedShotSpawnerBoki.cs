/*
 * Builds a player shot from a combination of weapon types. CombinedShotSpawnerInit stores the
 * weapon lists, sets a flag in typesb for each type present, and plays launch sounds. It then
 * picks one behaviour by checking flags in the order 7, 6, 3, 5. Type 7 gives a thrown remote
 * projectile or a ring of linked wires; type 6 gives a tornado or a laser whose path is traced at
 * once through HandleBarriers; type 3 gives a fast shot or a fan of wires; type 5 and the default
 * case create CombinedShotBoki objects and mark this spawner deleted. Every path ends by setting
 * cooldown and damage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class CombinedShotSpawnerBoki : PlayerShot
        {
            /// <summary>
            /// Has an empty body, so calling Init on this shot changes none of the state that
            /// CombinedShotSpawnerInit set up.
            /// </summary>
            public override void Init()
            {
            }
            /// <summary>
            /// Spawns a bullet that is a combination of multiple bullet types.
            /// </summary>
            /// <param name="weapons">The array of weapon types.</param>
            /// <param name="weaponsmod">The array of weapon modifier.</param>
            /// <param name="spawnposition">Where the bullet has been spawned from.</param>
            /// <param name="shootangle">The initial angle of the bullet.</param>
            /// <param name="acceptangle">Whether the bullet copies the spawner's angle.</param>
            /// <param name="newshotid">The shot ID of this bullet.</param>
            void CombinedShotSpawnerInit(int[] weapons, int[] weaponsmod, int[] fullweapons, Vector2 spawnposition, float shootangle, bool acceptangle, int newshotid)
            {
                // CombinedShotSpawnerInit is the setup routine. It takes the active weapon types
                // with their modifiers, the full weapon list of the combination, a spawn point, an
                // aim angle and a shot id; a newshotid of -1 marks a copy spawned by another
                // spawner.
                framesuntilshot = -1;
                shotid = newshotid;
                // The full weapon list is kept so it can be passed on unchanged to every child
                // shot created below.
                originalshottypes = fullweapons;
                angle = shootangle;
                position = spawnposition;
                position2 = spawnposition;
                GetAmmoForCombinedShotBoki();
                types = weapons;
                typesmod = weaponsmod;
                // Negative entries mark empty slots and are skipped. Flags are only set here,
                // never cleared, so typesb[n] is true when weapon n appears anywhere in types.
                for (int i = 0; i < types.Length; i++)
                {
                    if (types[i] >= 0)
                        typesb[types[i]] = true;
                }
                // Remote shots play their throw sounds only when newshotid is not -1, so aqua
                // copies made with -1 stay silent. Type 3 shots play at 0.6 volume and every other
                // shot at full volume.
                if (typesb[7])
                {
                    framesuntildetonation = -1;
                    if (newshotid != -1)
                    {
                        PlayRemoteThrowSound(1);
                        if (!typesb[2])
                            PlaySoundsBoki(weapons, 0.3f);
                        if (typesb[2] && typesb[3])
                            Sound.Play("bomb", 0.3f);
                    }
                }
                else if (typesb[3])
                {
                    PlaySoundsBoki(weapons, 0.6f);
                }
                else
                {
                    PlaySoundsBoki(weapons, 1);
                }
                // The remote branch runs for type 7 unless types 4 and 3 are both present. In that
                // case control falls to the later type 6 or type 3 branch.
                if (typesb[7] && !(typesb[4] && typesb[3]))
                {
                    // The base throw speed is 6. The aqua branch below may scale it before the
                    // speed vector is built.
                    float speedmultiplier = 6;
                    if (typesb[4])
                    {
                        // && binds tighter than ||, so this is true when the spawn point is under
                        // water that is not lava, or when it is raining.
                        if (IsUnderWater(spawnposition) && !Main.waterIsLava || IsWeather(WeatherEffect.Rain))
                        {
                            if (!fullweapons.Contains(3))
                            {
                                if (!(typesb[7] && fullweapons.Contains(5)))
                                {
                                    // The copy is constructed with -1 as its id argument, and this
                                    // guard only lets a spawner whose newshotid is not -1 make
                                    // one. The copy then gets this shot's id.
                                    if (newshotid != -1)
                                    {
                                        CombinedShotSpawnerBoki aquaShot = new CombinedShotSpawnerBoki(weapons, weaponsmod, originalshottypes, spawnposition, shootangle, acceptangle, -1);
                                        aquaShot.shotid = shotid;
                                        if (typesb[0]) // H-Storm
                                        {
                                            // With H-Storm both the copy's speed and its speed
                                            // limit are halved. This shot's own multiplier is left
                                            // unchanged.
                                            aquaShot.speed *= 0.5f;
                                            aquaShot.remotespeedlimit *= 0.5f;
                                        }
                                        else if (typesb[1]) // Revitalizer
                                        {
                                            // The copy is slowed while this shot is sped up, which
                                            // spreads the pair apart. For example, 6 × 1.2 gives
                                            // 7.2 here, and 6 × 1.5 gives 9 in the other case.
                                            aquaShot.speed *= 0.8f;
                                            speedmultiplier *= 1.2f;
                                        }
                                        else
                                        {
                                            aquaShot.speed *= 0.5f;
                                            speedmultiplier *= 1.5f;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    isRemote = true;
                    knockback = 2;
                    // With type 5 and without type 1, the remote becomes a ring of wire shots and
                    // this spawner deletes itself.
                    if (typesb[5] && !typesb[1])
                    {
                        // CopyTo needs types and typesmod to have at most four entries each, or it
                        // throws.
                        int[] wires = new int[4];
                        int[] wirevars = new int[4];
                        types.CopyTo(wires, 0);
                        typesmod.CopyTo(wirevars, 0);
                        // Weapon 5 is replaced by -1, so the wire children are not handed the wire
                        // weapon again.
                        for (int i = wires.Length - 1; i >= 0; i--)
                        {
                            if (wires[i] == 5)
                                wires[i] = -1;
                        }
                        // Each pair of forwardangle[i] and sideways[i] is a velocity offset:
                        // forward along the wire's angle, sideways perpendicular to it. The
                        // default layout gives three wires: one straight and two swept back to
                        // either side.
                        float[] forwardangle = new float[] { 0, -4, -4 };
                        float[] sideways = new float[] { 0, -2, 2 };
                        if (typesb[3])
                        {
                            forwardangle = new float[5];
                            sideways = new float[5];
                            for (int i = 0; i < 5; i++)
                            {
                                // Stepping by 144° visits the five corners of a radius-3 pentagon
                                // in star order, shifted back by 1. For example, i=0 gives (2, 0)
                                // and i=1 gives about (-3.43, 1.76), so linking each wire to the
                                // next one draws a star.
                                forwardangle[i] = (float)Math.Cos(i * MathHelper.ToRadians(72) * 2) * 3 - 1;
                                sideways[i] = (float)Math.Sin(i * MathHelper.ToRadians(72) * 2) * 3;
                            }
                        }
                        if (typesb[0])
                        {
                            // H-Storm overrides the earlier layouts with four wires at the corners
                            // of a rectangle: two 3 back and two 1 forward, each 2 to the side.
                            forwardangle = new float[] { -3, -3, 1, 1 };
                            sideways = new float[] { -2, 2, 2, -2 };
                        }
                        if (typesb[4])
                        {
                            if (IsUnderWater(spawnposition) && !Main.waterIsLava || IsWeather(WeatherEffect.Rain))
                            {
                                forwardangle = new float[5];
                                sideways = new float[5];
                                for (int i = 0; i < 5; i++)
                                {
                                    // In water or rain, the five wires sit evenly on a radius-3
                                    // circle, 72° apart with no offset. This overrides every
                                    // earlier layout.
                                    forwardangle[i] = (float)Math.Cos(i * MathHelper.Pi * 2 / 5) * 3;
                                    sideways[i] = (float)Math.Sin(i * MathHelper.Pi * 2 / 5) * 3;
                                }
                            }
                            else
                            {
                                forwardangle = new float[] { -2, -2, 2, 2 };
                                sideways = new float[] { -2, 2, -2, 2 };
                            }
                        }
                        CombinedShotSpawnerBoki[] shots = new CombinedShotSpawnerBoki[forwardangle.Length];
                        for (int i = 0; i < forwardangle.Length; i++)
                        {
                            CombinedShotSpawnerBoki wire = new CombinedShotSpawnerBoki(wires, wirevars, originalshottypes, position, 0, false);
                            // Only the last wire in the array is flagged as the main wire.
                            if (i == forwardangle.Length - 1)
                            {
                                wire.mainwire = true;
                            }
                            else
                                wire.mainwire = false;
                            wire.wirenum = i;
                            float forward = wire.angle;
                            // The offset is rotated into the wire's own frame. For example, with
                            // an angle of 0, forward -4 and sideways 2 add (-4, 2) to the speed.
                            wire.speed.X += (float)Math.Cos(forward) * forwardangle[i];
                            wire.speed.Y += (float)Math.Sin(forward) * forwardangle[i];
                            wire.speed.X += (float)Math.Cos(forward + Math.PI / 2) * sideways[i];
                            wire.speed.Y += (float)Math.Sin(forward + Math.PI / 2) * sideways[i];
                            // Each wire is pushed one step along its new speed, so the wires start
                            // apart instead of stacked on the spawn point.
                            wire.position += wire.speed;
                            wire.subdetonator = true;
                            wire.timeslowimmune = true;
                            shots[i] = wire;
                            // The speed limit is the length of the final speed vector. For
                            // example, a speed of (-4, 2) gives about 4.47.
                            wire.remotespeedlimit = Distance(Vector2.Zero, wire.speed);
                        }
                        for (int i = 0; i < forwardangle.Length; i++)
                        {
                            // Each wire targets the next and the one after, wrapping around. With
                            // three wires this gives 0→1,2; 1→2,0; 2→0,1, so every pair is linked.
                            shots[i].LightningTarget = shots[(i + 1) % forwardangle.Length];
                            shots[i].LightningTarget2 = shots[(i + 2) % forwardangle.Length];
                        }
                        delete = true;
                    }
                    else
                    {
                        // A remote with type 2 explodes on contact, unless the full weapon list
                        // contains type 5.
                        if (typesb[2] && !fullweapons.Contains(5))
                            detonateoncontact = true;
                        base.Init();
                        // The base sprite is at x 160 on the sheet. The flags below shift both the
                        // sprite and its second frame.
                        graphic = new Rectangle(4 * 40, 0 * 40, 32, 32);
                        graphic2 = new Rectangle(4 * 40, 1 * 32, 32, 32);
                        int grenadevar = 0;
                        // grenadevar takes the modifier of the type 7 slot. If type 7 appears more
                        // than once, the last one wins.
                        for (int i = 0; i < types.Length; i++)
                        {
                            if (types[i] == 7)
                                grenadevar = typesmod[i];
                        }
                        bool foundgraphic = false;
                        if (typesb[0])
                        {
                            graphic.Y += 3 * 32; graphic2.Y = graphic.Y;
                            foundgraphic = true;
                        }
                        // Type 8, or type 4 combined with 5 or 3 in the full list, takes
                        // precedence over type 6 for the sprite. It moves both rectangles 64 right
                        // and 96 down.
                        if (typesb[8] || (typesb[4] && (fullweapons.Contains(5) || fullweapons.Contains(3))))
                        {
                            graphic.X += 2 * 32; graphic.Y += 3 * 32;
                            graphic2.X += 2 * 32; graphic2.Y += 3 * 32;
                            foundgraphic = true;
                        }
                        else if (typesb[6])
                        {
                            graphic.X -= 32; graphic.Y += 4 * 32;
                            graphic2.X -= 32; graphic2.Y += 4 * 32;
                            foundgraphic = true;
                        }
                        if (!foundgraphic && grenadevar == 1)
                        {
                            // With no other sprite chosen and grenade modifier 1, the carrot
                            // sprite animates through four 32-pixel rows, advancing every 8 ticks
                            // of grenadetimer. For example, a timer of 20 gives row 2, so y is 128
                            // + 64 = 192.
                            graphic = new Rectangle(4 * 40, 4 * 32 + grenadetimer / 8 % 4 * 32, 32, 32); graphic2 = graphic; norotate = true; carrot = true;
                        }
                        bluractive = true;
                        // The angle and position are reset from the player's aim and hand position
                        // here. This replaces the shootangle and spawnposition stored at the start
                        // of the method.
                        angle = MathHelper.ToRadians(player.shootangle);
                        position = player.handpos + player.position;
                        if (typesb[0] || (typesb[2] && typesb[8]))
                            straight = true;
                        // Types 2 and 8 together make a fast spinning rocket. The timer is set to
                        // 20 and the speed multiplier is quadrupled, so the base 6 becomes 24.
                        if (typesb[2] && typesb[8])
                        {
                            grenadetimer = 20;
                            speedmultiplier *= 4;
                            graphic.X = 192;
                            graphic.Y = 192;
                            graphic2.X = 192;
                            graphic2.Y = 224;
                            // In any graphic mode other than Ugly, the first sprite is hidden by
                            // giving it zero width.
                            if (Main.GetGraphicMode() != GraphicMode.Ugly)
                                graphic.Width = 0;
                            scale2 = Vector2.One;
                            // The spin follows the horizontal aim: a shot aimed right or straight
                            // up or down spins at +2, and a shot aimed left spins at -2.
                            if (Math.Cos(angle) >= 0)
                            {
                                spindirection = 2;
                            }
                            else
                                spindirection = -2;
                        }
                        else
                            spindirection = player.direction;
                        // A lobbed shot gets 2 subtracted from its Y speed, so it starts with an
                        // upward arc. For example, an angle of 0 with a multiplier of 6 gives (6,
                        // -2), while a straight shot gives (6, 0).
                        if (straight)
                            speed = new Vector2((float)(Math.Cos(angle) * speedmultiplier), (float)(Math.Sin(angle) * speedmultiplier));
                        else
                            speed = new Vector2((float)(Math.Cos(angle) * speedmultiplier), (float)(Math.Sin(angle) * speedmultiplier - 2));
                        // H-Storm doubles the speed after the direction is set. For example, (6,
                        // 0) becomes (12, 0).
                        if (typesb[0])
                            speed *= 2;

                        // The speed limit is taken before the player's movement and the random
                        // jitter below are added, so it reflects only the aimed launch speed.
                        remotespeedlimit = Distance(Vector2.Zero, speed);
                        SetSpeedRelativeToPlayer(player);
                        if (typesb[1])
                        {
                            // rand.Next has an exclusive upper bound, so each axis gets a random
                            // nudge from -1.2 to 1.2 in steps of 0.1.
                            speed.X += rand.Next(-12, 13) / 10f;
                            speed.Y += rand.Next(-12, 13) / 10f;
                        }
                        movementtype = 7;
                    }
                }
                else if (typesb[6])
                {
                    // Type 6 path: a tornado or laser. A distortion particle is attached, and the
                    // sprite is emptied so the shot itself draws nothing.
                    distort = new Particle(position, Vector2.Zero, 1, 0, 0, new Color(0, 50, 0, 255), Color.Black, 0, 30, new Vector2(1f, 0.3f), new Vector2(1f, 0.3f), angle, 1);
                    distort.wrap = false;
                    time = 0;
                    delete = false;
                    scale = Vector2.One;
                    color = Color.White;
                    graphic = new Rectangle(0, 0, 0, 0);
                    // The default heading is straight up at 10. When type 7 is in the full list,
                    // the given shootangle is used instead. With type 1, the player's aim is used.
                    speed = new Vector2(0, -10);
                    if (fullweapons.Contains(7))
                    {
                        angle = shootangle;
                        speed = AngleToVector(angle) * 10;
                    }
                    else if (typesb[1])
                    {
                        speed.X = (float)Math.Cos(MathHelper.ToRadians(player.shootangle)) * 10;
                        speed.Y = (float)Math.Sin(MathHelper.ToRadians(player.shootangle)) * 10;
                    }
                    // Types 0 and 2 together let the shot pass barriers for 400 ticks, and they
                    // set noairdifference on the player.
                    if (typesb[0] && typesb[2])
                    {
                        piercebarriers = true;
                        timer = 400;
                        player.noairdifference = true;
                    }
                    if (typesb[9])
                    {
                        Sound.Play("laser4");
                        Sound.Play("laser5");
                        if (typesb[5])
                        {
                            Sound.Play("laser4", 1, -0.5f);
                            Sound.Play("konthetlaser");
                        }
                    }
                    movementtype = 6;
                    // The angle is recomputed from the final speed. tornadovel is the unit vector
                    // perpendicular to that heading.
                    angle = (float)Math.Atan2(speed.Y, speed.X);
                    tornadovel.X = (float)Math.Cos(angle + Math.PI / 2);
                    tornadovel.Y = (float)Math.Sin(angle + Math.PI / 2);
                    if (typesb[9])
                    {
                        // Laser path: the speed is doubled, so the default (0, -10) becomes (0,
                        // -20).
                        speed *= 2;
                        if (!typesb[1])
                        {
                            int c = 0;
                            // The laser's lower end is found by stepping down 4 pixels at a time
                            // until the shot passes the bottom of the screen or is deleted. The
                            // first two steps only fill in positionabsolute and its previous
                            // value; HandleBarriers runs from the third step on.
                            while (position.Y < Main.screenheight + Main.cameray && !delete)
                            {
                                {
                                    position.Y += 4;
                                    if (c > 1)
                                        HandleBarriers();
                                    else
                                    {
                                        positionabsolutelastframe = positionabsolute;
                                        positionabsolute = position - new Vector2(Main.camera, 0);
                                    }
                                    c++;
                                }
                            }
                            // This steps back to the last position before the loop stopped.
                            position.Y -= 4;
                        }
                        float aux = position.Y;
                        // If the march reached the screen bottom, the beam end is placed 50 pixels
                        // past it. If a barrier deleted the shot, the end is at the hit point. The
                        // delete flag is then cleared, because it was used only as a hit signal.
                        if (!delete)
                            aux += 50;
                        delete = false;
                        otherlasers = new List<ParticleSp>();
                        if (typesb[5])
                        {
                            // With type 5, the beam also marches upward to the top of the camera
                            // in the same way. The speed is then flipped and doubled, so (0, -20)
                            // becomes (0, 40), pointing down.
                            int c = 0;
                            while (position.Y > Main.cameray && !delete)
                            {
                                {
                                    position.Y -= 4;
                                    if (c > 1)
                                        HandleBarriers();
                                    else
                                    {
                                        positionabsolutelastframe = positionabsolute;
                                        positionabsolute = position - new Vector2(Main.camera, 0);
                                    }
                                    c++;
                                }
                            }
                            position.Y += 4;
                            speed *= -2;
                            if (!delete)
                                aux = position.Y - 50;
                            else
                                aux = position.Y;
                            delete = false;
                            Main.ShakeScreen(90, 15);
                            // Nine lightning particles are spread up to 50 pixels either side. The
                            // term i % 2 - 0.5 alternates between -0.5 and +0.5, so their sideways
                            // drift of up to 1.5 alternates direction.
                            for (int i = 0; i < 9; i++)
                            {
                                laser = new ParticleSp(ParticleSpType.Lightning);
                                laser.position = position + new Vector2(Main.rand.Next(-50, 51), 0);
                                laser.position2 = laser.position;
                                laser.laserwidth = (float)Main.rand.NextDouble() * 4;
                                laser.wrap = false;
                                laser.speed.X = (float)Main.rand.NextDouble() * 3 * (i % 2 - 0.5f);
                                laser.speed.Y = 0;
                                laser.speed2 = speed / Main.rand.Next(2, 8);
                                laser.colortarget = Main.RandomColorHSV(0, 1, .5f, 1, 1, 1, 1);
                                // Each lightning bolt lives about as many frames as the beam needs
                                // to cross the screen, plus 0 to 24. For example, a screen height
                                // of 720 at speed 40 gives 18 frames plus the random part.
                                laser.deletetime = (int)Math.Abs((float)Main.screenheight / speed.Y) + Main.rand.Next(0, 25);
                                otherlasers.Add(laser);
                            }
                        }
                        else
                        {
                            Main.ShakeScreen(brickheight, 8);
                        }
                        // Four laser particles form the visible beam. For a downward laser, each
                        // starts at aux and ends at the current position.
                        for (int i = 0; i < 4; i++)
                        {
                            laser = new ParticleSp(ParticleSpType.Laser);
                            laser.position = position;
                            if (!typesb[1])
                                laser.position.Y = aux;
                            laser.position2 = position;
                            laser.laserwidth = (float)Main.rand.NextDouble() * 4;
                            laser.wrap = false;
                            if (typesb[1])
                            {
                                Vector2 oldpos = position;
                                int c = 0;
                                // An aimed laser (type 1) traces along its speed until it leaves
                                // the screen or hits a barrier. It records that point as the beam
                                // end and then restores the start position.
                                while (OnScreen(position) && !delete)
                                {
                                    {
                                        position += speed;
                                        if (c > 1)
                                            HandleBarriers();
                                        else
                                        {
                                            positionabsolutelastframe = positionabsolute;
                                            positionabsolute = position - new Vector2(Main.camera, 0);
                                        }
                                        c++;
                                    }
                                }
                                delete = false;
                                laser.position2 = position;
                                position = oldpos;
                                // The aimed beams fade in turn after 6, 12, 18 and 24 frames, and
                                // each gets a random jitter.
                                laser.deletetime = 6 * (i + 1);
                                laser.speed = AngleToVector(RandAngle()) * RandUnit();
                                laser.speed2 = AngleToVector(RandAngle()) * RandUnit();
                            }
                            else
                            {
                                // Vertical beams alternate their drift direction in the same way
                                // as the lightning, up to 1 sideways, and live for one screen
                                // crossing plus 2 to 14 frames.
                                laser.speed.X = (float)Main.rand.NextDouble() * 2 * (i % 2 - 0.5f);
                                laser.deletetime = (int)Math.Abs((float)Main.screenheight / speed.Y) + Main.rand.Next(2, 15);
                                laser.speed.Y = 0;
                                laser.speed2 = speed + laser.speed / 2;
                            }
                            laser.lasercolor = 0;
                            laser.particlepercent /= 8;
                            if (typesb[5])
                                laser.lasercolor = Main.rand.Next(0, 5);
                            otherlasers.Add(laser);
                        }
                    }
                    else if (typesb[5])
                    {
                        // Without a laser, a type 5 tornado first climbs to the top of the camera
                        // through barriers. It then reverses its speed so it comes back down from
                        // there.
                        int c = 0;
                        while (position.Y > Main.cameray && !delete)
                        {
                            {
                                position.Y -= 4;
                                if (c > 1)
                                    HandleBarriers();
                                else
                                {
                                    positionabsolutelastframe = positionabsolute;
                                    positionabsolute = position - new Vector2(Main.camera, 0);
                                }
                                c++;
                            }
                        }
                        position.Y += 4;
                        speed *= -1;
                        delete = false;
                    }

                    // TornadoShotEffect runs with the angle pointing along the current speed, and
                    // the stored angle is restored afterwards. The speed limit then matches the
                    // final speed.
                    float previous = angle;
                    angle = Main.AngleTo(Vector2.Zero, speed);
                    TornadoShotEffect();
                    angle = previous;
                    remotespeedlimit = Distance(Vector2.Zero, speed);
                }
                else if (typesb[3])
                {
                    knockback = 0.2f;
                    damage = 4;
                    // Type 3 with type 5 makes a fan of wire shots and deletes the spawner. The
                    // center wire flies at 11 and two side wires at 9, 0.3 radians to either side.
                    if (typesb[5])
                    {
                        int[] wires = new int[4];
                        int[] wirevars = new int[4];
                        types.CopyTo(wires, 0);
                        typesmod.CopyTo(wirevars, 0);
                        for (int i = wires.Length - 1; i >= 0; i--)
                        {
                            if (wires[i] == 5)
                                wires[i] = -1;
                        }
                        float[] alteranglefromshot = new float[] { 0, 0.3f, -0.3f };
                        float[] speedforthisshot = new float[] { 11, 6 * 1.5f, 6 * 1.5f };
                        if (typesb[4])
                        {
                            if (IsUnderWater(spawnposition) && !Main.waterIsLava || IsWeather(WeatherEffect.Rain))
                            {
                                // In water or rain, four wires are made at ±0.15 and ±0.45
                                // radians, with the inner pair at 11 and the outer pair at 9.
                                alteranglefromshot = new float[] { -0.15f, -0.45f, 0.15f, 0.45f };
                                speedforthisshot = new float[] { 11, 6 * 1.5f, 11, 6 * 1.5f };
                            }
                        }
                        for (int i = 0; i < alteranglefromshot.Length; i++)
                        {
                            CombinedShotSpawnerBoki wire = new CombinedShotSpawnerBoki(wires, wirevars, originalshottypes, position, 0, false);
                            wire.angle = shootangle;
                            wire.angle += alteranglefromshot[i];
                            wire.speed.X = (float)Math.Cos(wire.angle) * speedforthisshot[i];
                            wire.speed.Y = (float)Math.Sin(wire.angle) * speedforthisshot[i];
                            // The spawner's own angle is set to each wire's angle before
                            // AddShotEffects, so each effect points along that wire. After the
                            // loop it holds the last wire's angle.
                            angle = wire.angle;
                            AddShotEffects(typesb);
                        }
                        delete = true;
                    }
                    else
                    {
                        base.Init();
                        float speedmultiplier = 7;
                        position = spawnposition;
                        angle = shootangle;
                        if (typesb[1])
                            angle += ((float)Main.rand.NextDouble() - 0.5f) * 0.6f;
                        speed = new Vector2((float)(Math.Cos(angle) * speedmultiplier), (float)(Math.Sin(angle) * speedmultiplier));
                        SetSpeedRelativeToPlayer(player);
                        movementtype = 3;
                        if (typesb[4])
                        {
                            if (IsUnderWater(spawnposition) && !Main.waterIsLava || IsWeather(WeatherEffect.Rain))
                            {
                                if (!fullweapons.Contains(5))
                                {
                                    if (newshotid != -1)
                                    {
                                        CombinedShotSpawnerBoki aquaShot = new CombinedShotSpawnerBoki(weapons, weaponsmod, originalshottypes, spawnposition, shootangle, acceptangle, -1);
                                        aquaShot.shotid = shotid;
                                        // The aqua copy is turned 0.3 radians one way and this
                                        // shot 0.3 radians the other, so the pair leaves 0.6
                                        // radians apart. Both angles are then recomputed from the
                                        // rotated speeds.
                                        aquaShot.speed = Main.RotateVectorAroundPoint(aquaShot.speed, Vector2.Zero, 0.3f);
                                        speed = Main.RotateVectorAroundPoint(speed, Vector2.Zero, -0.3f);
                                        aquaShot.angle = Main.AngleTo(Vector2.Zero, aquaShot.speed);
                                        angle = Main.AngleTo(Vector2.Zero, speed);
                                    }
                                }
                            }
                        }
                    }
                    // When this spawner stays alive as the projectile, AddShotEffects runs twice,
                    // unless the full list contains type 5 and typesb[5] is false.
                    if (!delete)
                    {
                        if (typesb[5])
                        {
                            AddShotEffects(typesb);
                            AddShotEffects(typesb);
                        }
                        else if (!fullweapons.Contains(5))
                        {
                            AddShotEffects(typesb);
                            AddShotEffects(typesb);
                        }
                    }
                }
                else if (typesb[5])
                {
                    if (typesb[4])
                    {
                        int extrashots = 0;
                        // Water or rain adds one extra pair of angles, unless the shot is a laser
                        // (type 9).
                        if (IsUnderWater(position) && !Main.waterIsLava || IsWeather(WeatherEffect.Rain))
                        {
                            if (!typesb[9])
                                extrashots = 1;
                        }
                        // All positive-wave shots share one new id and all negative-wave shots
                        // share another, apart from this shot's id.
                        int wavy = Main.NewShotID();
                        int negwavy = Main.NewShotID();
                        // With extrashots = 1, i takes -1 and 1 (0 is skipped), giving angles
                        // ±0.3. Otherwise i is only 0. Each angle gets a plain shot (unless it is
                        // a laser) and a pair of mirrored waves, which are halved to ±0.5 for
                        // lasers.
                        for (int i = -extrashots; i <= extrashots; i++)
                        {
                            if (i == 0 && extrashots == 1)
                                continue;
                            if (!typesb[9])
                            {
                                //Panic Button; Ocean
                                CombinedShotBoki boki = new CombinedShotBoki(types, typesmod, originalshottypes, spawnposition, shootangle + i * 0.3f, acceptangle);
                                boki.shotid = shotid;
                            }
                            //Wavy Lazer; Ocean
                            {
                                CombinedShotBoki boki = new CombinedShotBoki(types, typesmod, originalshottypes, spawnposition, shootangle + i * 0.3f, acceptangle);
                                boki.wavesize = 1;
                                boki.waveoffset = 0;
                                if (typesb[9])
                                    boki.wavesize /= 2;
                                boki.shotid = wavy;
                            }
                            {
                                CombinedShotBoki boki = new CombinedShotBoki(types, typesmod, originalshottypes, spawnposition, shootangle + i * 0.3f, acceptangle);
                                boki.wavesize = -1;
                                boki.waveoffset = 0;
                                if (typesb[9])
                                    boki.wavesize /= 2;
                                boki.shotid = negwavy;
                            }
                        }
                    }
                    else if (typesb[0])
                    {
                        // With H-Storm, a straight shot is made, then two waves of size ±0.5 on
                        // the same angle.
                        CombinedShotBoki boki = new CombinedShotBoki(types, typesmod, originalshottypes, spawnposition, shootangle, acceptangle);
                        boki = new CombinedShotBoki(types, typesmod, originalshottypes, spawnposition, shootangle, acceptangle);
                        boki.wavesize = 0.5f;
                        boki.waveoffset = 0;
                        boki = new CombinedShotBoki(types, typesmod, originalshottypes, spawnposition, shootangle, acceptangle);
                        boki.wavesize = -0.5f;
                        boki.waveoffset = 0;
                    }
                    else if (typesb[2] && typesb[8])
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            // (i % 3 - 1) × 0.7 gives -0.7, 0 and 0.7 radians. The rocket form
                            // makes one shot per angle; the loop below makes two per angle, six in
                            // all.
                            CombinedShotBoki dividendrocket = new CombinedShotBoki(types, typesmod, originalshottypes, spawnposition, shootangle + (i % 3 - 1) * 0.7f, acceptangle);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < 6; i++)
                        {
                            CombinedShotBoki dividend = new CombinedShotBoki(types, typesmod, originalshottypes, spawnposition, shootangle + (i % 3 - 1) * 0.7f, acceptangle);
                        }
                    }
                    delete = true;
                }
                else
                {
                    // The default case makes one CombinedShotBoki on the aim. In water or rain,
                    // unless types 8 and 1 are both present, it makes two instead at ±0.2 radians
                    // with acceptangle forced true.
                    bool splitshot = false;
                    if (typesb[4])
                    {
                        if (IsUnderWater(position) && !Main.waterIsLava || IsWeather(WeatherEffect.Rain))
                        {
                            if (!typesb[8] || !typesb[1])
                            {
                                //Panic Button; Ocean
                                CombinedShotBoki boki = new CombinedShotBoki(types, typesmod, originalshottypes, spawnposition, shootangle + 0.2f, true);
                                boki.shotid = shotid;
                                delete = true;
                                boki = new CombinedShotBoki(types, typesmod, originalshottypes, spawnposition, shootangle - 0.2f, true);
                                boki.shotid = shotid;
                                delete = true;
                                splitshot = true;
                            }
                        }
                    }
                    if (!splitshot)
                    {
                        CombinedShotBoki boki = new CombinedShotBoki(types, typesmod, originalshottypes, spawnposition, shootangle, acceptangle);
                        boki.shotid = shotid;
                        delete = true;
                    }
                }
                // Every path sets cooldown and damage from the final flags, whether or not the
                // spawner itself stays alive.
                cooldown = GetCooldownBoki(typesb, false);
                damage = (int)GetDamageBoki(types, typesb);
                // A type 1 tornado without type 7 is run to its end immediately. Update and
                // HandleBarriers repeat until something sets delete, using the same two seeding
                // steps as the laser marches. With type 2, on the eighth step it explodes with a
                // radius of 100, destroys terrain and damages enemies in that circle.
                if (typesb[1] && typesb[6] && !typesb[7])
                {
                    int c = 0;
                    while (!delete)
                    {
                        Update();
                        if (c > 1)
                            HandleBarriers();
                        else
                        {
                            positionabsolutelastframe = positionabsolute;
                            positionabsolute = position - new Vector2(Main.camera, 0);
                        }
                        c++;
                        if (c == 8 && typesb[2])
                        {
                            RocketExplode(150, 40, new Color(0f, 1f, 0f), true, true);
                            Main.DestroyTerrainCircle(position, 100, 20, 3);
                            Main.CollisionRadiusEnemy(position, 100, damage, shotid, originalshottypes, false, 3f, AngleToVector(angle));
                        }
                    }
                }
            }
        }
    }
}
