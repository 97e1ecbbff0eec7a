/*
 * Runs a two-part boss: one master Inkoyo and one satellite Inkoyo per weapons entry, which the
 * master builds on its first Update. Every frame the master sets the satellites around a rotating
 * ring and ties each live one to its core with an electric tether. It passes the attack around the
 * ring, one satellite at a time swinging out, charging and firing. The master holds the
 * satellites, distances, distancetargets and lparticles collections, while each satellite handles
 * only its own glow and hitbox. The master's barrier holds until shielddowntime, the count of
 * frames with no live satellite, reaches 30. Damage turns that barrier into a temporary
 * shadowmetal guard, the draw methods render it, and after it falls the master fires volleys of
 * every weapon from its own eye.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;


namespace kitty
{
	public partial class Main : Game
	{
		public partial class Inkoyo : Enemy
		{
			/// <summary>
			/// Enemy types that GetComponentTypes offers to a boss fusion.
			/// </summary>
			enum Actualbosscomponents { Projectile, Internal, Core }
            /// <summary>
            /// Per-frame update for both roles; isMaster decides which half runs, after which both
            /// prune their particle lists and call base.Update.
            /// </summary>
            public override void Update()
            {
                // This matches HasBarrier: while the barrier stands, endlessbossalivetime stays at
                // 0 and homing ignores the core.
                if (isMaster && shielddowntime < 30)
                {
                    endlessbossalivetime = 0;
                    ignoreHoming = true;
                }
                else
                {
                    ignoreHoming = false;
                }

                // Runs once, on the master's first Update. It builds one satellite per weapons
                // entry, and distances and distancetargets arrays that share the slot index.
                if (!initialized && isMaster)
                {
                    initialized = true;
                    satellites = new Inkoyo[weapons.Length];
                    distances = new float[weapons.Length];
                    distancetargets = new float[weapons.Length];
                    for (int i = 0; i < weapons.Length; i++)
                    {
                        // Each satellite takes this core as master and i as its slot, and is
                        // handed references to the core's own weapons and bossshotids arrays.
                        satellites[i] = new Inkoyo(this, position, tex, i, true);
                        satellites[i].weapons = weapons;
                        satellites[i].bossshotids = bossshotids;
                        satellites[i].weapondrop = weapons[i];
                        satellites[i].willdropweapon = true;
                        // Drops and health are divided by slot count: 4 weapons and a 650-hitpoint
                        // core leave each satellite 162 after the int cast. bosscombothreshold
                        // starts at 1 - 0.2 = 0.8.
                        satellites[i].ammodrop = maxammo / weapons.Length;
                        satellites[i].bosscombothresholddrain = 0.2f;
                        satellites[i].bosscombothreshold = 1 - satellites[i].bosscombothresholddrain;
                        satellites[i].hitpoints = (int)(hitpoints / weapons.Length * 1f);
                        satellites[i].hitpointmax = satellites[i].hitpoints;
                        satellites[i].threat = 0;

                        // A weapon equal to brickwidth makes this satellite and the core
                        // burn-immune, and weapon 107 does the same for freezing. Setting the
                        // core's flag means a single such satellite protects the whole boss.
                        if (weapons[i] == brickwidth)
                        {
                            burnimmune = true;
                            satellites[i].burnimmune = true;
                        }
                        if (weapons[i] == 107)
                        {
                            freezeimmune = true;
                            satellites[i].freezeimmune = true;
                        }
                    }
                    // The new satellites are added to enemiesuntilnextwave.
                    enemiesuntilnextwave += satellites.Count();
                }


                if (isMaster)
                {
                    // The core heads for the nearest player, offset by sin(dist·0.7π) radians,
                    // with dist being distance/500 clamped to 0..1. At 500 px or beyond the offset
                    // is about 0.81 rad and the wanted speed 1. At 100 px the offset is about 0.43
                    // rad and the speed 0.4, and touching the player it stops.
                    Vector2 target = GetNearestPlayer(position);
                    float heading = AngleTo(position, target);
                    float dist = Distance(position, target) / 500f;
                    dist = MathHelper.Clamp(dist, 0, 1);
                    // Taken before the offset, so the eye faces the player directly; the
                    // components span -2..2, which DrawSpecial turns into a sprite frame.
                    facingtarget = AngleToVector(heading) * 2f;
                    heading -= (float)Math.Sin(dist * pi * 0.7f);
                    target = AngleToVector(heading) * MathHelper.Clamp(dist * 2f, 0f, 1f);
                    // Velocity moves a tenth of the way to the wanted value per frame.
                    speed.X += (target.X - speed.X) / 10f;
                    speed.Y += (target.Y - speed.Y) / 10f;
                    if (!loopvertically)
                    {
                        // When the level does not loop vertically, Y drifts a twentieth of the way
                        // back into the screentopthreshold to playheight - screenbottomthreshold
                        // band each frame.
                        position.Y += (MathHelper.Clamp(position.Y, screentopthreshold, playheight - screenbottomthreshold) - position.Y) / 20f;
                    }

                    // A slot is live only if its satellite is alive, has hitpoints and is still in
                    // enemies; sataliveandvalid holds the result for this frame.
                    numalivesatellites = 0;
                    bool[] sataliveandvalid = new bool[weapons.Length];
                    for (int i = 0; i < weapons.Length; i++)
                    {
                        if (!satellites[i].dead && satellites[i].hitpoints > 0 && enemies.Contains(satellites[i]))
                        {
                            numalivesatellites++;
                            sataliveandvalid[i] = true;
                        }
                    }

                    // The shot delay drops 20 frames per enemytype with brickheight as the floor:
                    // 220 at enemytype 0 and 160 at enemytype 3.
                    int shotwaittime = 220 - enemytype * 20;
                    if (shotwaittime < brickheight)
                    {
                        shotwaittime = brickheight;
                    }
                    if (numalivesatellites > 0)
                    {
                        // attacktimer sits at -1 during a shot and does not count until the charge
                        // logic below restarts it at 0.
                        if (attacktimer >= 0)
                        {
                            attacktimer++;
                        }

                        //Position satellites and lasers
                        for (int i = 0; i < weapons.Length; i++)
                        {
                            // Slot i is placed at angle i·2π/n + rotation and radius distances[i].
                            // The satellite's tracking particles move by the same offset, so a
                            // charge in progress follows it.
                            Vector2 attachedmove = AngleToVector(i * pi * 2 / weapons.Length + rotation) * distances[i];
                            Vector2 oldpos = satellites[i].position;
                            satellites[i].position = position + attachedmove;
                            satellites[i].MoveParticles(satellites[i].position - oldpos);

                            if (sataliveandvalid[i])
                            {
                                // Each live link is covered by radius-10 player hitboxes every 15
                                // px from the core center, each paired with a preceding
                                // "electric:1" collisioninfo entry; a 240 px link gets 16 of them.
                                float linkdist = Distance(position, satellites[i].position);
                                Vector2 dir = AngleToVector(AngleTo(position, satellites[i].position));
                                for (int j = 0; j < linkdist; j += 15)
                                {
                                    collisioninfo.Add("electric:1");
                                    CollisionRadiusPlayer(position + dir * j, 10, 10, this);
                                }

                            }

                            // The attacker reaches out to 240 px and the rest keep 140, each
                            // easing a twentieth of the gap per frame.
                            if (i == attackingsatellite)
                            {
                                distancetargets[i] = 240;
                            }
                            else
                            {
                                distancetargets[i] = 140;
                            }
                            distances[i] += (distancetargets[i] - distances[i]) / 20f;

                            // One slot per 5 frames, chosen as frame/5 mod n, spawns two lightning
                            // bolts if it is live. With 3 slots, frames 0, 5 and 10 serve slots 0,
                            // 1 and 2, and frame 15 returns to slot 0.
                            if (frame % 5 == 0 && frame / 5 % weapons.Length == i && sataliveandvalid[i])
                            {
                                for (int k = 0; k < 2; k++)
                                {
                                    ParticleSp lparticle = new ParticleSp(ParticleSpType.Lightning);
                                    lparticle.deletetime = 5;
                                    lparticle.layer = 0;
                                    lparticle.customlasercolor = true;
                                    // Bolt color is lightningcolor inverted per channel, 1 -
                                    // c/255.
                                    lparticle.colortarget = new Color(1 - lightningcolor.R / 255f, 1 - lightningcolor.G / 255f, 1 - lightningcolor.B / 255f);
                                    lparticle.wrap = true;
                                    lparticle.laserwidth *= 2;

                                    // Records the slot so the update pass can attach the bolt to
                                    // its satellite.
                                    LParticle attachedbolt = new LParticle();
                                    attachedbolt.p = lparticle;
                                    attachedbolt.attachednum = i;
                                    lparticles.Add(attachedbolt);
                                }
                            }
                        }

                        //Rotate
                        Vector2 rotatetarget = GetNearestPlayer(satellites[attackingsatellite].position);
                        // The ring turns until the attacking slot faces the player closest to that
                        // satellite. The gap is wrapped into -π..π so the ring takes the short
                        // way, and each frame it moves a twenty-fifth of the gap, at most 0.015
                        // rad.
                        float targetrotation = AngleTo(position, rotatetarget) - attackingsatellite * pi * 2 / weapons.Length;
                        float rotationdiff = Microsoft.Xna.Framework.MathHelper.WrapAngle(targetrotation - rotation);
                        rotation += MathHelper.Clamp(rotationdiff / 25, -0.015f, 0.015f);

                        //Charge effect
                        if (attacktimer == shotwaittime - 30)
                        {
                            // Charge particles appear on the attacker 30 frames before it fires;
                            // with shotwaittime 160 that is at attacktimer 130.
                            satellites[attackingsatellite].ChargeEffect(attackingsatellite, satellites[attackingsatellite].position, 32);
                        }

                        //Fire
                        if (attacktimer >= shotwaittime)
                        {
                            // The attacker fires at its nearest player at strength 1 + enemytype,
                            // and the -1 holds the timer until that satellite has
                            // donewithrandomshots or is gone.
                            attacktimer = -1;
                            if (sataliveandvalid[attackingsatellite])
                            {
                                satellites[attackingsatellite].PandemoniumShot(attackingsatellite, 1 + enemytype, satellites[attackingsatellite].position, AngleTo(satellites[attackingsatellite].position, GetNearestPlayer(satellites[attackingsatellite].position)), true);

                            }
                        }
                        //Charge logic
                        else if (attacktimer == -1 && ((!sataliveandvalid[attackingsatellite] || satellites[attackingsatellite].donewithrandomshots)))
                        {
                            // After the shot, the timer restarts and the attack moves to the next
                            // live slot. The do-while moves at least one step, so a lone live slot
                            // wraps back to itself. The loop stops because at least one slot is
                            // live in this branch.
                            attacktimer = 0;

                            do
                            {
                                attackingsatellite++;
                                attackingsatellite %= weapons.Length;
                            }
                            while (!sataliveandvalid[attackingsatellite]);
                        }

                        // If the current slot has died since its turn began, the attack moves
                        // forward to a live slot with a fresh timer.
                        while (!sataliveandvalid[attackingsatellite])
                        {
                            attackingsatellite++;
                            attackingsatellite %= weapons.Length;
                            attacktimer = 0;

                        }
                    }
                    else
                    {
                        // With every satellite gone, shielddowntime counts up. At exactly 30 the
                        // barrier drops, the shutdown sound plays twice with different last
                        // arguments, and the screen shakes.
                        shielddowntime++;

                        if (shielddowntime == 30)
                        {
                            Sound.Play("shutdown2", 1, 1);
                            Sound.Play("shutdown2", 1, 0);
                            ShakeScreen(20, 10);
                        }
                        //fire illusions
                        if (attacktimer < shotwaittime)
                        {
                            // attacktimer never counts from below shotwaittime here, so after a
                            // volley sets it to 1, the next frame it is shotwaittime + 1.
                            attacktimer = shotwaittime;
                        }
                        attacktimer++;
                        // volleytime is twice the unscaled shotwaittime: with shotwaittime 220 the
                        // volley fires at 440 with the charge at 400, repeating every 220 frames.
                        int volleytime = shotwaittime * 2;
                        shadowmetal = false;
                        // shotwaittime is scaled only after the volley threshold volleytime has
                        // already been taken from it.
                        shotwaittime = (int)((float)shotwaittime * 1.5f);
                        float cycles = (float)frame / (float)shotwaittime;
                        int cycleslot = (int)cycles;
                        cycleslot %= satellites.Length;
                        if (attacktimer == volleytime - 40)
                        {
                            for (int i = 0; i < weapons.Length; i++)
                            {
                                // Charge particles for every slot; on the master ChargeEffect
                                // starts them 90 px around the core and pulls them in.
                                ChargeEffect(i, position, 42);
                            }
                        }
                        if (attacktimer >= volleytime)
                        {
                            for (int i = 0; i < weapons.Length; i++)
                            {
                                // Every weapon fires once from 15 px along facing, in facing's
                                // direction, at strength enemytype; attacktimer = 1 starts the
                                // next cycle.
                                PandemoniumShot(i, enemytype, position + facing * 15, AngleTo(Vector2.Zero, facing), true);
                            }
                            attacktimer = 1;
                        }
                    }
                    // Runs each master frame whatever the satellites' state: the barrier brings a
                    // radius-55 player hitbox, collisionradius 80 and no homing. Once it falls,
                    // both radii are 45 and homing applies.
                    if (HasBarrier())
                    {
                        CollisionRadiusPlayer(position, 55, 10, this);
                        collisionradius[0] = 80;
                        ignoreHoming = true;
                    }
                    else
                    {
                        CollisionRadiusPlayer(position, 45, 10, this);
                        collisionradius[0] = 45;
                        ignoreHoming = false;
                    }
                    // facing moves a twentieth of the way toward facingtarget per frame, so the
                    // eye turns smoothly.
                    facing.X += (facingtarget.X - facing.X) / 20;
                    facing.Y += (facingtarget.Y - facing.Y) / 20;
                }
                else
                {
                    // sin(frame/10) scaled into 0..1 swings the color between the weapon's two bar
                    // colors about every 63 frames.
                    float pulse = (float)Math.Sin((double)(frame / 10f)) * 0.5f + 0.5f;
                    Color bulletcolor = Color.Lerp(WeaponBar.GetBarColor(weapons[num]), WeaponBar.GetBarColor2(weapons[num]), pulse);
                    if (frame % 2 == 0)
                    {
                        // A glow particle every second frame, held on the satellite by the
                        // centerparticles pass.
                        centerparticles.Add(new Particle(position, Vector2.Zero, 3, 0, 1.6f, Color.Black, bulletcolor, 0f, 10, 3));
                    }

                    //Collision
                    CollisionRadiusPlayer(position, 25, 10, this);
                    // A satellite's body hitbox has radius 25, and its collisionradius is 35.
                    collisionradius[0] = 35;

                }

                //Update lparticles
                for (int i = lparticles.Count() - 1; i >= 0; i--)
                {
                    // Runs backward so RemoveAt does not skip entries. A bolt starts 70 px out
                    // from the core toward its satellite and ends 32 px before reaching it.
                    if (lparticles[i].p.delete)
                    {
                        lparticles.RemoveAt(i);
                    }
                    else
                    {
                        Vector2 tosatellite = satellites[lparticles[i].attachednum].position - position;
                        tosatellite.Normalize();
                        lparticles[i].p.position = position + tosatellite * 70;

                        lparticles[i].p.position2 = satellites[lparticles[i].attachednum].position;
                        Vector2 tocore = position - lparticles[i].p.position2;
                        tocore.Normalize();
                        lparticles[i].p.position2 += tocore * 32;
                        // Both ends move left a playwidth at a time until neither lies past
                        // screenwidth / camerazoom. Even-indexed bolts are then pushed one
                        // playwidth right, so bolts at even and odd indexes cover both sides of
                        // the wrap.
                        while (lparticles[i].p.position.X > screenwidth / camerazoom || lparticles[i].p.position2.X > screenwidth / camerazoom)
                        {
                            lparticles[i].p.position.X -= playwidth;
                            lparticles[i].p.position2.X -= playwidth;
                        }
                        if (i % 2 == 0)
                        {
                            lparticles[i].p.position.X += playwidth;
                            lparticles[i].p.position2.X += playwidth;
                        }
                    }
                }
                //Update centerparticles
                for (int i = centerparticles.Count() - 1; i >= 0; i--)
                {
                    if (centerparticles[i].delete)
                    {
                        centerparticles.RemoveAt(i);
                    }
                    else
                    {
                        // Keeps each live glow on the current position.
                        centerparticles[i].position = position;
                    }
                }
                //Update trackingparticles
                for (int i = trackingparticles.Count() - 1; i >= 0; i--)
                {
                    // Tracking particles are only removed here; MoveParticles is what moves them.
                    if (trackingparticles[i].delete)
                    {
                        trackingparticles.RemoveAt(i);
                    }
                }


                // base.Update runs first, and then this enemy's speed shifts its tracking
                // particles.
                base.Update();
                MoveParticles(speed);
            }


            public override string GetTitle()
            {
                return "Shielded Eye at the Heart of the Factory";
            }

            /// <summary>
            /// Moves each tracking particle by move and wraps it with Loop. The master also calls
            /// it on each satellite with that satellite's movement for the frame.
            /// </summary>
            public void MoveParticles(Vector2 move)
            {
                for (int i = trackingparticles.Count() - 1; i >= 0; i--)
                {
                    trackingparticles[i].position += move;
                    trackingparticles[i].position = Loop(trackingparticles[i].position);
                }
            }
            public override void Delete()
            {
                base.Delete();
            }

            /// <summary>
            /// Only a master has a barrier, and only while shielddowntime is under 30.
            /// </summary>
            public bool HasBarrier()
            {
                return isMaster && shielddowntime < 30;
            }

            /// <summary>
            /// Creates four particles, i = 1 to 4, at the looped position. For the master they
            /// begin 90 px out at angle slot·2π/n + frame and drift in at start/time·0.8 per frame;
            /// with time 32 they cover 72 px in 32 frames. For a satellite start stays zero and
            /// they stay put.
            /// </summary>
            private void ChargeEffect(int weaponnum, Vector2 position, int time)
            {
                position = Loop(position);
                Vector2 start = Vector2.Zero;
                int particlecount = 5;
                float sizestep = 2f;
                if (isMaster)
                {
                    particlecount = 5;
                    sizestep = 2f;
                    start = AngleToVector(weaponnum * pi * 2 / weapons.Length + frame) * 90;
                }
                for (int i = 1; i < particlecount; i++)
                {
                    // color1 mixes in up to 25% white with zero alpha, and color2 mixes in 25 to
                    // 50% white.
                    Color color1 = Color.Lerp(Items.GetItemColor(weapons[weaponnum]), Color.White, (float)rand.NextDouble() / 4);
                    color1.A = (byte)(0f);
                    Color color2 = Color.Lerp(Items.GetItemColor(weapons[weaponnum]), Color.White, (float)rand.NextDouble() / 4 + 0.25f);
                    Particle particle = new Particle(position + start, -start / (float)time * 0.8f, 3, i * sizestep, 0, color1, color2, RandUnit() * 8 + 8, time);
                    particle.draw = true;
                    trackingparticles.Add(particle);
                }
            }

            /// <summary>
            /// With the barrier up, base.Damage sees shadowmetal and
            /// shadowmetalguardinsteadofimmune set. Only a shadowmetal flag set by this call is
            /// cleared afterwards, and shadowmetalguardinsteadofimmune stays set.
            /// </summary>
            public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
            {
                bool setshadowmetal = false;
                if (HasBarrier() && !shadowmetal)
                {
                    setshadowmetal = true;
                    shadowmetal = true;
                    shadowmetalguardinsteadofimmune = true;
                }

                DamageRet result = base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);

                if (setshadowmetal)
                {
                    shadowmetal = false;
                }

                return result;
            }

            /// <summary>
            /// The master draws its barrier only while GetBarrierSize is above 0; a satellite draws
            /// its weapon icon and sprite frames 25 and 26.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                Vector2 spot = RoundVector(position);
                float barriersize = 1;
                if (isMaster)
                {
                    barriersize = GetBarrierSize();

                    // The sheet is 8 cells of 128 px per row, so frame 25 is at (128, 384). This
                    // local hides the timer field, which is read as this.frame.
                    int frame = 25;
                    if (barriersize > 0)
                    {
                        float destroyAnim = GetBarrierDestroyAnimation();
                        Color addColor = new Color(lightningcolor, 0f);

                        for (int i = -1; i <= 1; i++)
                        {
                            // Three copies spaced 120° apart circle at 3 + 3·destroyAnim px,
                            // turning with frame/4 and tinted lightningcolor with zero alpha. The
                            // scale goes from (0, 8) at spawnframe 0 to (1, 1) at spawnframe 20.
                            DrawBasic(spriteBatch, tex, spot + AngleToVector(pi * 2 / 3 * i + (float)this.frame / 4) * (3 + destroyAnim * 3), new Rectangle(frame % 8 * 128, frame / 8 * 128, 128, 128), i * destroyAnim * 5, new Vector2((float)spawnframe / 20, 8 - (float)spawnframe / 20 * 7) * barriersize, addColor);
                        }
                    }
                }
                else
                {
                    float fade = 0.5f;

                    int frame = 25;
                    DrawBasic(spriteBatch, itemgraphic, spot, GetPowerupRect(weapons[num], true), 0, new Vector2((float)spawnframe / 20, 8 - (float)spawnframe / 20 * 7) * fade * 0.5f, Color.TransparentWhite);
                    DrawBasic(spriteBatch, tex, spot, new Rectangle(frame % 8 * 128, frame / 8 * 128, 128, 128), 0, new Vector2((float)spawnframe / 20, 8 - (float)spawnframe / 20 * 7) * fade * 1.2f, GetDefaultColor());

                    frame = 26;
                    // Origin (0, 64) is the left edge's midpoint, so frame 26 pivots on the
                    // satellite and points at master.
                    DrawBasic(spriteBatch, tex, spot, new Rectangle(frame % 8 * 128, frame / 8 * 128, 128, 128), AngleTo(position, master.position), new Vector2((float)spawnframe / 20, 8 - (float)spawnframe / 20 * 7) * fade * 1.2f, GetDefaultColor(), SpriteEffects.None, new Vector2(0, 64));

                }
            }
            /// <summary>
            /// Both branches open and close their own SpriteBatch with the camera matrix and an
            /// effect.
            /// </summary>
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                Vector2 spot = RoundVector(position);
                if (!isMaster)
                {
                    float fade = 0.5f;
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    enemyEffectF.Begin();
                    enemyEffectF.CurrentTechnique.Passes[0].Begin();
                    // Deferred sprites are drawn at End, so this reverse-subtract blend applies to
                    // them; Add is restored after End.
                    device.RenderState.BlendFunction = BlendFunction.ReverseSubtract; 
                    int layers = 2;
                    // This weapon gets 4 icon passes instead of 2.
                    if (weapons[num] == 100 + (int)Items.Powerups.FlameTalisman)
                    {
                        layers = 4;
                    }
                    for (int i = 0; i < layers; i++)
                    {
                        DrawBasic(spriteBatch, itemgraphic, spot, GetPowerupRect(weapons[num], true), 0, new Vector2((float)spawnframe / 20, 8 - (float)spawnframe / 20 * 7) * fade * 0.5f, new Color(1f, 1f, 1f, 1f));
                    }

                    enemyEffectF.CurrentTechnique.Passes[0].End();
                    enemyEffectF.End();
                    spriteBatch.End();
                    device.RenderState.BlendFunction = BlendFunction.Add;
                }
                else
                {
                    // The rounded facing components give 0..4 each, and frame picks one of eye
                    // frames 0 to 24. Facing (0, -2) gives column 2, row 0, frame 2.
                    int facingcol = (int)Math.Round(facing.X) + 2;//not actually pixel offsets, used to recycle code for spreadsheet
                    int facingrow = (int)Math.Round(facing.Y) + 2;//not actually pixel offsets, used to recycle code for spreadsheet
                    int frame = facingcol + facingrow * 5;
                    if (!HasBarrier())
                    {
                        spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                        enemyEffect.Begin();
                        enemyEffect.CurrentTechnique.Passes[0].Begin();
                        for (int i = 0; i < weapons.Length; i++)
                        {
                            // The eye frame rotates which weapon color each slot uses. Each color
                            // has three copies at 5, 10 and 15 px, each half a radian behind the
                            // last, circling with this.frame/20.
                            int colorslot = (i + frame) % weapons.Length;
                            Color color1 = Items.GetItemColor(weapons[colorslot]);
                            Color color2 = Color.White;
                            for (int j = 0; j < 3; j++)
                            {
                                Vector2 drawadd = AngleToVector(colorslot * pi * 2 / weapons.Length + (float)this.frame / 20 - j / 2f) * 5;
                                if (j == 0)
                                {
                                    // The tints go 80% toward transparent white, then full color,
                                    // then half toward transparent black, each with alpha zeroed.
                                    color2 = Color.Lerp(color1, Color.TransparentWhite, 0.8f);
                                }
                                if (j == 1)
                                {
                                    color2 = color1;
                                }
                                if (j == 2)
                                {
                                    color2 = Color.Lerp(color1, Color.TransparentBlack, 0.5f);
                                }
                                color2.A = 0;
                                DrawBasic(spriteBatch, tex, spot + drawadd * (j + 1), new Rectangle(frame % 8 * 128, frame / 8 * 128, 128, 128), 0, new Vector2((float)spawnframe / 20, 8 - (float)spawnframe / 20 * 7), color2);
                            }
                        }
                        enemyEffect.CurrentTechnique.Passes[0].End();
                        enemyEffect.End();
                        spriteBatch.End();
                    }

                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    enemyEffectH.Begin();
                    enemyEffectH.CurrentTechnique.Passes[0].Begin();
                    // The body is drawn in bodycolor at GetColorChangeAlpha, then the red frame 25
                    // barrier at GetBarrierSize whenever GetBarrierDestroyAnimation is not -1.
                    DrawBasic(spriteBatch, tex, spot, new Rectangle(frame % 8 * 128, frame / 8 * 128, 128, 128), 0, new Vector2((float)spawnframe / 20, 8 - (float)spawnframe / 20 * 7), new Color(bodycolor, GetColorChangeAlpha()));
                    if (GetBarrierDestroyAnimation() >= 0)
                    {
                        frame = 25;
                        DrawBasic(spriteBatch, tex, spot, new Rectangle(frame % 8 * 128, frame / 8 * 128, 128, 128), 0, new Vector2((float)spawnframe / 20, 8 - (float)spawnframe / 20 * 7) * GetBarrierSize(), new Color(1, 0, 0, GetColorChangeAlpha()));
                    }
                    enemyEffectH.CurrentTechnique.Passes[0].End();
                    enemyEffectH.End();
                    spriteBatch.End();

                }
            }

            /// <summary>
            /// Returns 0 up to shielddowntime 30, then climbs (shielddowntime - 30)/50 toward 1. In
            /// that span it gives -1 on frames where frame % 6 &lt; 3, so the barrier blinks, and
            /// from 80 onward it is always -1; -1 means hidden.
            /// </summary>
            private float GetBarrierDestroyAnimation()
            {
                float progress = ((float)shielddowntime - 30f) / 50f;
                if (progress < 0)
                {
                    progress = 0;
                }

                if ((progress > 0 && frame % 6 < 3) || progress >= 1)
                {
                    return -1f;
                }
                return progress;
            }

            /// <summary>
            /// Returns 0 when hidden, otherwise 1.3 + 3(2p - p²) from Lerp(p, 1, p). That is 1.3
            /// before the collapse, about 2.59 at p = 0.2 and 3.55 at p = 0.5.
            /// </summary>
            private float GetBarrierSize()
            {
                float progress = GetBarrierDestroyAnimation();
                if (progress < 0)
                {
                    return 0;
                }

                return 1.3f + MathHelper.Lerp(progress, 1, progress) * 3;
            }


            /// <summary>
            /// Two Projectile rows, one Internal and one Core, and only the Core row carries 1 in
            /// the second column.
            /// </summary>
            public override int[,] GetComponentTypes()
            {
                return
                   new int[,]{
            {(int)Actualbosscomponents.Projectile, 0},
                {(int)Actualbosscomponents.Projectile, 0},
                {(int)Actualbosscomponents.Internal, 0},
                {(int)Actualbosscomponents.Core, 1},
                   };

            }

            /// <summary>
            /// Names run "0" to "n-1" for 1 to 7 weapons; any other count, including 0 or over 8,
            /// gets eight names.
            /// </summary>
            public override string[] GetAttackNames()
            {
                if (weapons.Length == 1)
                {
                    return new string[] { "0" };
                }
                if (weapons.Length == 2)
                {
                    return new string[] { "0", "1" };
                }
                if (weapons.Length == 3)
                {
                    return new string[] { "0", "1", "2" };
                }
                if (weapons.Length == 4)
                {
                    return new string[] { "0", "1", "2", "3" };
                }
                if (weapons.Length == 5)
                {
                    return new string[] { "0", "1", "2", "3", "4" };
                }
                if (weapons.Length == 6)
                {
                    return new string[] { "0", "1", "2", "3", "4", "5" };
                }
                if (weapons.Length == 7)
                {
                    return new string[] { "0", "1", "2", "3", "4", "5", "6" };
                }
                return new string[] { "0", "1", "2", "3", "4", "5", "6", "7" };
            }

            /// <summary>
            /// A lightning bolt plus the satellite slot it connects to. Reading it through the List
            /// indexer gives a copy, and updates through p still reach the live bolt because p is a
            /// reference.
            /// </summary>
            private struct LParticle
            {
                public ParticleSp p;
                public int attachednum;
            }
        }
    }
}
