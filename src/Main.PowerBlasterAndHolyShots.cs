/*
 * PowerBlaster is a player shot whose movement, trail, colour and impact all branch on an integer
 * type. Its Init sets speed and damage, and Update steers the shot and emits particles. Collision
 * plays the explosion, destroys terrain and, for some types, spawns child PowerBlasters or tornado
 * shots that share the parent's shot ID. Holy1 does all its work inside Init: it spawns six
 * Holy1Sub shots under one fresh shot ID, plays sounds and a burst, then marks itself deleted.
 * Each Holy1Sub moves along a fixed vector with a sideways triangle-wave sway and checks for hits
 * on every Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main
    {
        public partial class PowerBlaster : PlayerShot
        {
            /// <summary>
            /// Countdown used only by type 5 zigzagging. Starting at -1 makes the first Update load
            /// a random 5–9 without turning the shot.
            /// </summary>
            int reaimtime = -1;

            public PowerBlaster(int type, bool shooteffect)
            {
                // Value in [0,1) that type 4 uses as its wave phase, so sibling shots don't sway
                // in step.
                random = (float)rand.NextDouble();
                this.type = type;
                this.shooteffect = shooteffect;
                deletewhenoffscreen = false;
                shottype = -7;
                // rand.Next(0, 2) gives 0 or 1, so the direction is -1 or +1. Type 5 flips it
                // after every turn so the zigzag alternates.
                reaimdir = rand.Next(0, 2) * 2 - 1;
                // Collision passes this array to enemy damage and copies it onto child tornado
                // shots, so it keeps the -7 set just above.
                originalshottypes = new int[] { shottype };
                particles = new List<ParticleSp>();
                if (type == 8)
                {
                    // Type 8 starts with its timer 100 lower, and Collision lowers it again on
                    // every bounce.
                    timer -= 100;
                }
            }

            public override void SetShotDelay()
            {
                base.SetShotDelay();
            }

            public override void Init()
            {
                // Base damage is set before base.Init. Type 2 triples it to 60, the value its
                // explosion passes to CollisionRadiusEnemy.
                damage = 20;
                RandAngle();
                // Keeps the launch position, which every wind trail particle copies into its own
                // position2 when created.
                position2 = position;
                // Base speed is 20 px per frame along the angle. Type 2 ends at 10, type 9 at 15,
                // and a type 7 main shot at 10.
                this.speed = AngleToVector(angle) * 20;
                if (type == 2)
                {
                    speed /= 2;
                    damage *= 3;
                }
                if (type == 7 && shooteffect)
                {
                    speed /= 2;
                }
                if (type == 9)
                {
                    speed *= 0.75f;
                }
                bluractive = false;
                piercedefense = true;
                base.Init();
                // Assigned after base.Init, so this radius is the one in place once initialisation
                // ends.
                radius = 40;

                // Only the fired shot has shooteffect set. Children created in Collision pass
                // false and so skip the flash, shake and sounds.
                if (shooteffect)
                {
                    Color c = GetDistortionColor(angle, 1);
                    new Particle(this.position, Vector2.Zero, 3, 0, 5, c, Color.Black, 0, 15, new Vector2(0.3f, 1), new Vector2(0.3f, 1), angle, 7);
                    ShakeScreen(10, 10);
                    Sound.Play("laser5", 1, 1);
                    Sound.Play("laser5", 1, 0.9f);
                    Sound.Play("laser1", 1, 0);
                    Sound.Play("shot4", 1, -1);

                }

                // Rejection sampling: vec starts at (1,1), whose squared length is 2, so the loop
                // redraws at least once and stops at a point inside the unit circle. Type 1 gains
                // up to 5 px of random spread, type 5 up to 3. The angle is then recomputed to
                // match the new velocity.
                if (type == 1 || type == 5)
                {
                    Vector2 vec = Vector2.One;
                    while (DistanceSq(Vector2.Zero, vec) > 1)
                    {
                        vec = new Vector2(RandUnit(), RandUnit());
                    }
                    if (type == 1)
                    {
                        speed += vec * 5;
                    }
                    else
                    {
                        speed += vec * 3;
                    }
                    this.angle = AngleTo(Vector2.Zero, speed);
                }

                // Halves the speed of type 4 children only; a type 4 fired shot keeps full speed.
                if (type == 4 && !shooteffect)
                {
                    speed /= 2;
                }
                
                // Type 9 runs its whole flight inside Init. It repeats Update and updates its
                // particles, colliding whenever the position is inside terrain. The loop ends only
                // when delete turns true, so Init does not return until the shot has ended.
                if (type == 9)
                {
                    while(!delete) {
                        Update();
                        for(int i=0;i<particles.Count();i++) {
                            particles[i].Update();
                        }
                        if (TerrainCheckCamera(position))
                        {
                            Collision(false);
                        }
                    }
                }

            }

            /// <summary>
            /// Picks a base colour per type, then adds RandUnit() * multAdd to each channel in 0–1
            /// float space, so every call returns a differently jittered colour. Types 1 and 2
            /// jitter by 1, the rest by 0.7. Type 9 cycles its hue with timer / 20. Types with no
            /// branch, such as the -1 children of type 3, start from black.
            /// </summary>
            Color GetColor()
            {
				Color baseColor;
				float multAdd = 0.7f;
				if (type == 1)
				{
					baseColor = Color.White;
					multAdd = 1;
				}
				else if (type == 5)
				{
					baseColor = Color.Yellow;
				}
				else if (type == 0)
				{
					baseColor = Color.Red;
				}
				else if (type == 3)
				{
					baseColor = new Color(255, 0, 255);
				}
				else if (type == 4)
				{
					baseColor = Color.Blue;
				}
				else if(type==6)
				{
					baseColor = new Color(0, 255, 0);
				}
                else if (type == 7)
                {
                    baseColor = new Color(1f, 0.5f, 0f);
                }
                else if (type == 8)
                {
                    baseColor = new Color(0, 255, 255);
                }
                else if (type == 9)
                {
                    baseColor = HSV(timer / 20f, 1, 1, 1);
                }
                else if (type == 2)
                {
                    baseColor = new Color(255, 0, 0);
                    multAdd = 1;
                }
				else
				{
					baseColor = Color.Black;
				}
				// Each channel draws its own random jitter. The float Color constructor clamps
				// results to the 0–1 range.
				return new Color((float)baseColor.R / 255 + RandUnit() * multAdd, (float)baseColor.G / 255 + RandUnit() * multAdd, (float)baseColor.B / 255 + RandUnit() * multAdd);
            }

            /// <summary>
            /// Each channel becomes 1 minus itself, so a mostly red colour turns mostly cyan.
            /// Because GetColor is random, two calls don't return exact inverses of one result.
            /// </summary>
            Color GetInverseColor()
            {
                Color baseColor = GetColor();
                return new Color(1 - (float)baseColor.R / 255, 1 - (float)baseColor.G / 255, 1 - (float)baseColor.B / 255);
            }

            public override void Update()
            {
                base.Update();
                // Off-screen shots collide. Type 4 must pass true because Collision(false) returns
                // at once for type 4, which would leave it flying forever.
                if (!OnScreen(position))
                {
                    if(type == 4) {
                        Collision(true);
                    } else {
                        Collision(false);
                    }
                }
                
                // Scale applied to trail speed and glow particle sizes. It is 0.5 for the type 7
                // main shot and for types 1 and 5, otherwise 1. A value under 0.9 also makes the
                // glow emit every frame instead of every other frame.
                float subdmghax = 1;
                if(type == 7 && shooteffect) {
                    subdmghax /= 2;
                }
                if(type == 1) {
                    subdmghax /= 2;
                }
                if(type == 5) {
                    subdmghax /= 2;
                }
                
                if(type == 4) {
                    // Phase advances by 1/7 rad per frame, so one sway takes 14π, about 44 frames.
                    // The sine times 8 is added to the position each frame at right angles to the
                    // velocity, so the path snakes around the straight line.
                    float wavemove = random * PI * 2 + ((float)timer / 7);
                    Vector2 waveVec = AngleToVector(AngleTo(Vector2.Zero, speed) + PI / 2);
                    position += (float)Math.Sin(wavemove) * (waveVec) * 8;
                }
                
                
                // Type 0 homing searches every collision point of every eligible enemy within 300
                // px and keeps the nearest one. cDist holds squared distance, starting at 300².
                if (type == 0)
                {
                    Vector2 closestEnemy = Vector2.Zero;
                    float cDist = 300f * 300f;
                    foreach (Enemy e in enemies)
                    {
                        for (int k = 0; k < e.collisionoffset.Count(); k++)
                        {
                            // Skips enemies that can't be hurt or shouldn't be chased, those
                            // outside the screen horizontally, the one the player controls, and
                            // any already hit by this shot ID.
                            if (!e.invincible && !e.shadowmetal && !e.spawning && !e.isFriendly && e.isEnemy && e.position.X >= 0 && e.position.X < screenwidth && player.enemycontrolling != e && !e.ignoreHoming && !e.donothing && !e.hitby.Contains(shotid))
                            {
                                float cDist2 = Math.Abs(DistanceSq(e.position + e.collisionoffset[k], this.position));
                                if (cDist2 < cDist)
                                {
                                    cDist = cDist2;
                                    closestEnemy = e.position + e.collisionoffset[k];
                                }
                            }
                        }
                    }
                    // cDist only falls below 300² when a target was found, so with no target the
                    // velocity is left alone.
                    if (cDist < 300f * 300f)
                    {
                        float eAngle = (float)Math.Atan2(closestEnemy.Y - this.position.Y, closestEnemy.X - this.position.X);
                        // The pull fades from 6 at distance 0 to 3 at 300 px. For example, a
                        // target 150 px away gives 4.5.
                        float homingForce = MathHelper.Lerp(6.0f, 3.0f, (float)Math.Sqrt(cDist) / 300f);
                        this.speed.X += (float)Math.Cos((double)eAngle) * (float)homingForce;
                        this.speed.Y += (float)Math.Sin((double)eAngle) * (float)homingForce;
                        // Caps the speed at 20 by keeping the new direction and resetting the
                        // length. Without the cap, repeated pulls would keep speeding the shot up.
                        if (DistanceSq(Vector2.Zero, speed) > 20 * 20)
                        {
                            eAngle = (float)Math.Atan2(speed.Y, speed.X);
                            this.speed.X = (float)Math.Cos((double)eAngle) * 20f;
                            this.speed.Y = (float)Math.Sin((double)eAngle) * 20f;
                        }
                        this.angle = AngleTo(Vector2.Zero, speed);
                    }
                }
                
                // Type 5 reloads a random 5–9 count each time reaimtime is at or below 0. When the
                // count reaches 0 it turns the velocity by 0.4–0.8 rad, then flips the turn
                // direction for next time.
                if(type == 5) {
                    if(reaimtime <= 0) {
                        reaimtime = rand.Next(5, 10);
                    } else {
                        reaimtime--;
                        if(reaimtime == 0) {
                            speed = RotateVectorAroundPoint(speed, Vector2.Zero, (float)(rand.NextDouble() + 1) * reaimdir * 0.4f);
                            reaimdir = -reaimdir;
                            angle = AngleTo(Vector2.Zero, speed);
                        }
                    }
                }
                
                int particleEmitFreq = 3;
                // Adds a wind particle every third frame, or every frame until the list holds 15,
                // so the trail builds up quickly at launch.
                if(timer % particleEmitFreq == 0 || particles.Count() < 15) {
                    ParticleSp p = new ParticleSp(ParticleSpType.Wind);
                    p.colortarget = GetInverseColor();
                    p.position = this.position;
                    p.position2 = this.position2;
                    p.deletetime = 10;
                    p.speed = AngleToVector(angle) * 2 * subdmghax;
                    p.laserwidth *= 5;
                    particles.Add(p);
                }

                // Seeding with shotid on every Update replays the same sequence, so particle i
                // gets the same rotation each frame. The result is a steady twist per index, not
                // flicker.
                Random r = new Random(shotid);
                for (int i = 0; i < particles.Count(); i++)
                {
                    
                    particles[i].speed = RotateVectorAroundPoint(particles[i].speed, Vector2.Zero, ( (float)r.NextDouble() * 2 - 1) * 0.5f);
                    particles[i].speed2 = -particles[i].speed;
                    // Local timer hides the field; here it is the length of the ease-in in frames.
                    int timer = 10;
                    float mod = 0;
                    if(particles[i].frame > timer) {
                        mod = 1;
                    } else {
                        // mod eases from 0 to 1 over the particle's first 10 frames. Frame 5 gives
                        // sin(π/4) ≈ 0.71.
                        mod = (float)Math.Sin(particles[i].frame * MathHelper.Pi / 2 / timer);
                    }
                    // Each wind particle is a segment centred on the shot's current position,
                    // reaching speed × mod × 30 to either side. The trail therefore moves with the
                    // shot instead of staying where it was emitted.
                    particles[i].position = this.position - particles[i].speed * mod * timer * 3;
                    particles[i].position2 = this.position + particles[i].speed * mod * timer * 3;
                }

                if(type == 6) {
                    for (int i = 0; i < 3; i++)
                    {
                        // Type 6 adds three tornado particles per frame. Green is fixed at full
                        // and red and blue are random, keeping them greenish.
                        new ParticleTornado(this.position, angle, rand.Next(45, brickheight), 1.2f, new Color((float)rand.NextDouble(), 1, (float)rand.NextDouble()));
                    }
                }


                if(timer % 2 == 0 || subdmghax < 0.9) {
                    new Particle(this.position, Vector2.Zero, 7, 0.5f * subdmghax, 2 * subdmghax, Color.White, GetColor(), 0, 20, Vector2.One, new Vector2(1f, 0), angle + timer / 2 * MathHelper.Pi);

                    
                    // x = -1 and +1 give two sparks, one on each side. Each moves 2 px sideways
                    // plus half the shot's velocity.
                    for (int x = -1; x <= 1; x += 2)
                    {
                        Vector2 vec = AngleToVector(AngleTo(Vector2.Zero, speed) + PI / 2) * (float)x;
                        new Particle(this.position, vec * 2 + speed / 2, 0, 0.5f * subdmghax, 1 * subdmghax, Color.White, new Color(GetColor(), 1), 0, 18, Vector2.One, new Vector2(1f, 0), angle + timer / 2 * MathHelper.Pi);

                    }
                }

                if (timer % 2 == 0 || type == 9 || type == 5)
                {
                    // The loop bound is 3 for type 9 and 0 otherwise, so only type 9 emits these
                    // three lightning sparks per frame.
                    for (int x = 0; x < (type == 9 ? 3 : 0); x++)
                    {
                        ParticleSp p = new ParticleSp(ParticleSpType.Lightning);
                        p.position = this.position + AngleToVector(RandAngle()) * (RandUnit() * 20);
                        p.position2 = p.position;
                        if (type != 9) {
                            p.speed = speed / 2;
                        }
                        p.speed2 = AngleToVector(RandAngle()) * 4;
                        p.colortarget = GetInverseColor();
                        p.deletetime = 5;
                        p.deletespeed *= 2;
                        p.laserwidth *= 3;
                        p.wrap = false;
                    }
                }


                // For the type 7 main shot, Collision is called every frame while timer is under
                // 280, so its impact branch can run each frame as long as delete is still false.
                if(timer < 280 && type == 7 && shooteffect) {
                    Collision(false);
                }
            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D shotgraphics, Matrix cameraMatrix, Effect effect3d)
            {
                base.Draw(spriteBatch, shotgraphics, cameraMatrix, effect3d);
            }

            public override void Collision(bool isenemy)
            {
                // Type 4 ignores terrain and other non-enemy collisions, so it passes through
                // walls. Update sends it true once it leaves the screen.
                if(!isenemy && type == 4) {
                    return;
                }
                // Effects run only for a shot not yet deleted. Every path that doesn't return
                // early still ends in base.Collision.
                if (!delete)
                {
                    CheckIfExplosionCreatesLavaPillar(this.position);
                    // Pitch multiplier for the sounds and spark speeds. It is halved for a type 7
                    // main shot and doubled for types 6 and 2. Non-enemy hits halve it again
                    // before the third sound, except for type 2 and a type 7 main shot. Example: a
                    // type 6 terrain hit goes 2 → 1.
                    float pitchmod = 1;
                    if(type == 7 && shooteffect) {
                        pitchmod /= 2;
                    }
                    if(type == 6 || type == 2) {
                        pitchmod *= 2;
                    }
                    Sound.Play("explode2", pitchmod, 1, true, this.position);
                    Sound.Play("zap", 0.5f * pitchmod, 1, true, this.position);
                    if(!isenemy && type != 2) {
                        if(type != 7 || !shooteffect) {
                            pitchmod /= 2;
                        }
                    }
                    Sound.Play("explode", pitchmod, 1, true, this.position);
                    for (int i = 0; i < 10; i++)
                    {
                        ParticleSp p = new ParticleSp(ParticleSpType.Lightning);
                        p.position = this.position + AngleToVector(RandAngle()) * (RandUnit() * 20);
                        p.position2 = p.position;
                        p.speed = AngleToVector(RandAngle()) * 10 * pitchmod;
                        p.speed2 = -p.speed;
                        p.colortarget = GetInverseColor();
                        p.deletetime = 15;
                        p.deletespeed *= 3;
                        p.laserwidth *= 5;
                        p.isHitEffect = true;
                        p.wrap = false;
                    }
                    for (int i = 0; i < 10; i++)
                    {
                        ParticleSp p = new ParticleSp(ParticleSpType.PlasmaWind);
                        p.position = this.position;
                        p.position2 = p.position;
                        // Plasma arc i runs from angle 36°·i to 36°·(i + 2), so the ten arcs
                        // overlap into a full ring.
                        p.speed = AngleToVector((MathHelper.TwoPi / 10) * i) * 10 * pitchmod;
                        p.speed2 = AngleToVector((MathHelper.TwoPi / 10) * (i + 2)) * 10 * pitchmod;
                        p.colortarget = GetInverseColor();
                        p.deletetime = 15;
                        p.deletespeed *= 3;
                        p.laserwidth *= 2;
                        p.isHitEffect = true;
                        p.wrap = false;
                    }

                    if(type == 6) {
                        for (int x = 0; x < 4; x++)
                        {
                            // Four tornado shots leave at 0°, 90°, 180° and 270° with speed 9.
                            // Vertical speed is doubled and horizontal halved, so the sideways
                            // ones move 4.5 and the vertical ones 18. Each takes this shot's ID
                            // and shot types.
                            ExchikkeTornado ext = new ExchikkeTornado(1, this.position, AngleToVector(x * PI / 2) * 9, null, true);
                            ext.speed.Y *= 2;
                            ext.collisionprecision *= 2;
                            ext.speed.X /= 2;
                            ext.isPlayerControlled = true;
                            ext.shotid = this.shotid;
                            ext.shottypes = originalshottypes;
                            ext.size -= 0.2f;
                            ext.lasergraphic = 64;
                        }
                        for(int i=0;i<90;i++) {
                            new ParticleTornado(this.position, (MathHelper.TwoPi / 90) * i, rand.Next(110, 120), 4f, new Color((float)rand.NextDouble(), 1, (float)rand.NextDouble())).isHitEffect = true;
                        }
                    }

                    // Type 2 makes the large blast: a terrain crater of radius 100 and enemy
                    // damage within 250 px using the tripled damage from Init.
                    if(type == 2) {
                        DestroyTerrainCircle(this.position, 100, 20f, 4);
                        Sound.Play("explode2", 1, -1, true, this.position);
                        Sound.Play("explode2", 1, -0.5f, true, this.position);
                        BigExplosion(this.position, 25, 0.7f, 0.5f, Color.Red);
                        RocketExplode(200, 100, Color.Red);
                        RocketExplode(200, 50, Color.Red, false, false);
                        CollisionRadiusEnemy(this.position, 150 + 100, damage, this.shotid, originalshottypes, this.piercedefense, 8, Vector2.Zero);
                        // Resets the ground shake values before starting a stronger screen shake.
                        groundshake = 0;
                        groundshakeadd = 0;
                        ShakeScreen(30, 20f);
                    } else {
                        DestroyTerrainCircle(this.position, 40, 10f, 3);
                        Color exCol = GetColor();
                        // Other types get a small crater. They add a big explosion only while
                        // bigexplosionpercent is below 0.5.
                        if (bigexplosionpercent < 0.5f)
                        {
                            BigExplosion(this.position, 5, 0.2f, 0.25f, exCol);
                        }
                    }
                    // Type 3 splits into type -1 shots: 2 on terrain, 4 on enemies. The offsets
                    // are 135° + 90°·i, so two children fly back diagonally at 135° and 225°, and
                    // four add 315° and 45°.
                    if(type == 3) {
                        int ammo = 2;
                        if(isenemy) {
                            ammo = 4;
                        }
                        for (int i = 0; i < ammo; i++)
                        {
							// player.shotdelay is saved and put back around the child's Init, so
							// spawning children leaves the player's fire delay unchanged.
							int shotDelay = player.shotdelay;
                            PowerBlaster pb = new PowerBlaster(-1, false);
                            pb.Init();
							player.shotdelay = shotDelay;
                            pb.speed = AngleToVector(angle + MathHelper.ToRadians(135 + i * 90)) * 15;
                            pb.angle = AngleTo(Vector2.Zero, pb.speed);
                            pb.position = this.position + pb.speed * 1;
                            // Pushes the child forward up to four velocity steps while it is
                            // inside terrain, so it doesn't collide the moment it spawns.
                            for (int j = 0; TerrainCheckCamera(pb.position) && j < 4; j++)
                            {
                                pb.position += pb.speed;
                            }
                            pb.shotid = this.shotid;
                        }
                    }
                    // Type 7 main shot releases two type 7 children. They start at right angles to
                    // its heading, one on each side, then AimRemoteAtEnemy adjusts the two
                    // directions before scaling to speed 15.
                    if(type == 7 && shooteffect) {
                        Vector2[] speeds = new Vector2[2];
                        for(int i=0;i<2;i++) {
                            speeds[i] = AngleToVector(angle + PI / 2 + PI * i);
                        }
                        speeds = AimRemoteAtEnemy(position, speeds, 400, 2, true);
                        for (int i = 0; i < 2; i++)
                        {
							int shotDelay = player.shotdelay;
                            PowerBlaster pb = new PowerBlaster(7, false);
                            pb.Init();
							player.shotdelay = shotDelay;
                            pb.speed = speeds[i] * 15;
                            pb.angle = AngleTo(Vector2.Zero, pb.speed);
                            pb.position = this.position + pb.speed * 1;
                            for (int j = 0; TerrainCheckCamera(pb.position) && j < 4; j++)
                            {
                                pb.position += pb.speed;
                            }
                            pb.shotid = this.shotid;
                        }
                    }
                    // Type 8 survives impacts. On terrain it backs out along its heading 1 px at a
                    // time, for up to 20 steps, then bounces. On enemies it simply reverses. The
                    // early return skips base.Collision.
                    if (type == 8)
                    {
                        if (!isenemy)
                        {

                            for (int i = 0; TerrainCheckCamera(this.position) && i < 20; i++)
                            {
                                this.position -= AngleToVector(AngleTo(Vector2.Zero, speed));
                            }
                            Bounce(1, false);
                        }
                        else
                        {
                            speed *= -1;
                        }
                        timer -= brickheight;
                        return;
                    } else if(isenemy && type == 9) {
                        return;
                    }
                }
                base.Collision(isenemy);
            }

        }

        public class Holy1 : PlayerShot
        {
			/// <summary>
			/// Parameterless form sets only the shot type and damage and does not call Init.
			/// </summary>
			public Holy1()
			{
                originalshottypes = new int[] { 26 };
                damage = 0;
			}
            /// <summary>
            /// Enemy-owned form stores the firing point and angle and fires at once by calling
            /// Init.
            /// </summary>
            public Holy1(Enemy e, Vector2 pos, float angle)
            {
                originalshottypes = new int[] { 26 };
                damage = 0;
                this.e = e;
                this.basepos = pos;
                this.baseangle = angle;
                deletewhenoffscreen = false;
                ownedbyenemy = true;
                Init();
            }

            public override void Init()
            {
                base.Init();
                // When an enemy owns the shot, the stored position and angle are reapplied after
                // base.Init.
                if (e != null)
                {
                    this.position = basepos;
                    this.angle = baseangle;
                }
                // Random phase in [0,2) shared by all six sub-shots, with each distance step
                // offsetting it further.
                float start = (float)rand.NextDouble() * 2;
                // Local speed hides the field: 14 for the player, 11 for an enemy.
                float speed = 14;
                if (e != null)
                {
                    speed = 11;
                }
                int sid = NewShotID();
                // dist 0–2 times dir ±1 makes six sub-shots. The timing moves by dist/2 and the
                // cycle drops from 1 to 15/16 to 14/16. For example, dist 2 gives timing start + 1
                // and cycle 0.875, so the paths drift apart.
                for (int dist = 0; dist < 3; dist++)
                {
                    for (int dir = -1; dir <= 1; dir += 2)
                    {
                        Holy1Sub h1 = new Holy1Sub(position, AngleToVector(angle) * speed, dir, start + dist / 2f, 1 - ((float)dist / 16));
                        h1.shotid = sid;
                        h1.shottypes = new int[] { 26 };
                        h1.isPlayerControlled = e == null;
                        h1.owner = e;
                    }
                }


				float holysoundmult = 0.7f;
                Sound.Play("laser4", holysoundmult, 1, true, position, false, true);
                Sound.Play("laser4", holysoundmult, 0, true, position, false, true);
                Sound.Play("laser5", holysoundmult, 1, true, position, false, true);
                Sound.Play("laser5", holysoundmult, 0, true, position, false, true);
                Sound.Play("harshlaser", holysoundmult, -1, true, position, false, true);
                Sound.Play("hixant2", holysoundmult, 1, true, position, false, true);
                Sound.Play("hixant2", holysoundmult, 0.5f, true, position, false, true); //spam it to make it louder
                // Fifteen particles in a ring, each pushed 5 px forward along the firing angle to
                // skew the burst.
                int ammo = 15;
                float startdir = RandAngle();
                for (int i = 0; i < ammo; i++)
                {
                    Vector2 vec = AngleToVector(i * PI * 2 / ammo + startdir) * 10;
                    vec += AngleToVector(angle) * 5;
                    new Particle(position, vec, 2, 10, 15, Color.White, new Color(1, 0, 1), 0, 10, new Vector2(1, 0.2f), new Vector2(1, 0), AngleTo(Vector2.Zero, vec));
                }
                ShakeScreen(10, 8f);
                // Holy1 only launches; it deletes itself as soon as the sub-shots exist.
                delete = true;
            }

			Enemy e;
			Vector2 basepos;
			float baseangle;
        }

        public class Holy1Sub : EnemyShot
        {
			/// <summary>
			/// offset is the ±1 side and scales the sway. timing is stored negated and becomes a
			/// phase shift in GetPos.
			/// </summary>
			public Holy1Sub(Vector2 pos, Vector2 spd, float offset, float timing, float cycle)
            {
                position = pos;
                move = spd;
                this.offset = offset;
                this.timing = -timing;
                this.cycle = cycle;
                wraparound = false;
                Init();
			}

			/// <summary>
			/// Only the Y part is used, as sideways sway. The triangle wave is doubled and clamped
			/// to ±1, so it rests at each extreme. The amplitude is 40 × offset px.
			/// </summary>
			public Vector2 GetPos() {
				float tri = TriangleWaveSin(timer * cycle / 5 + this.timing * PI / 2);
				tri = MathHelper.Clamp(tri * 2, -1, 1);
				return new Vector2(0, tri * offset * 40);
			}

            public override void Update()
            {
                Vector2 oldpos = this.position;

				Vector2 oldcalc = GetPos();
				timer++;
				Vector2 newcalc = GetPos();

                // Takes the change in sway between the old and new timer, turned to the heading of
                // move. Adding these changes each frame traces the wave around the straight path,
                // and it keeps working after Reflect flips move.
                position += RotateVectorAroundPoint(newcalc - oldcalc, Vector2.Zero, AngleTo(Vector2.Zero, move));
                position += move;
                base.Update();

				// 5% of the distance moved this frame, used to stretch the trail particles along
				// the path.
				float spacing = Distance(position, oldpos) * 0.05f;

                float angle = AngleTo(position, oldpos);

				float len = 1;

				Color plasmaCol = new Color(0.5f, 0, 1);

				Particle p = new Particle((position + oldpos) / 2, Vector2.Zero, 4,
					1, 1, Color.White, plasmaCol, 0, 30,
					new Vector2(spacing, 0.1f * len), new Vector2(spacing, 0), angle);
				p.draw = true;
                p.wrap = false;

				p = new Particle((position + oldpos) / 2, Vector2.Zero, 12,
					1, 1, Color.Black, plasmaCol, 0, 30,
					new Vector2(spacing + 0.1f, 0.4f * len), new Vector2(spacing, 0), angle, 5);
				p.draw = true;
                p.wrap = false;

				float size = 0.5f;


				p = new Particle(position, Vector2.Zero, 4,
					size, size, Color.White, plasmaCol,
					0, 5,
					new Vector2(1), new Vector2(spacing, 0), angle);
				p.draw = true;
                p.wrap = false;

				p = new Particle(position, Vector2.Zero, 12,
					size, size, Color.Black, plasmaCol,
					0, 5,
					new Vector2(1.1f), new Vector2(spacing, 0), angle, 5);
				p.draw = true;
                p.wrap = false;

				// Counts down from a random 5–9 and spawns a ring particle at 0. The first Update
				// drops the starting -1 to -2, which triggers a reload.
				this.circletimer--;
				if (circletimer == 0)
				{
					p = new Particle(position, Vector2.Zero, -1,
						size, size, Color.White, plasmaCol,
						0, 25, 0);
					p.rect = new Rectangle(961, 385, 62, 62);
					p.draw = true;
                    p.wrap = false;
				}
				if (circletimer < 0)
				{
					circletimer = rand.Next(5, 10);
				}

				if (rand.Next(0, 3) == 0)
				{
					int leafTime = rand.Next(30, 50);
					Vector2 leafVec = AngleToVector(RandAngle()) * 3;
					p = new Particle(position, leafVec, -1, 0.7f, 0.7f,
						Color.White, plasmaCol, RandUnit() * 5, leafTime, 0);
					p.rect = Particle.LeafRect();
                    p.wrap = false;
					p.acceleration = new Vector2(0, 2) - leafVec;
					p.acceleration /= (float)(leafTime);
				}

				// After the reload, circletimer is 9 only right after reloading and 0 only on a
				// ring frame, so the leaf sound plays on those frames. It is skipped when the
				// player is too far for any volume.
				if (circletimer % 9 == 0)
				{
					float vol = Sound.GetVolumeMultPlayerProximity(position, 200, 600);
					if (vol > 0)
						Sound.Play("leaf", vol, 0.95f + RandUnit() * 0.05f, true, position);
				}

				collisioninfo.Add("plasma:" + 1);
				bool hit = false;
				// Only enemy-fired sub-shots test the player, and only a return value of 2 counts
				// as a hit.
				if (!isPlayerControlled)
				{
					hit |= CollisionRadiusPlayer(position, (int)(15), 15, owner) == 2;
				}
				
				int damageDiv = 1;
				if(!isPlayerControlled) {
					damageDiv = 2;
				}
				
				collisioninfo.Add("godlaser:1");
				// Enemy-fired shots deal 55 / 2 = 27 by integer division. A hit counts only when
				// the result is HitFull.
				hit |= CollisionRadiusEnemy(position, 15, (int)(55 / damageDiv), this.shotid,
					shottypes, true, 4, AngleToVector(AngleTo(oldpos, position)), 1,
                    true, !isPlayerControlled ? owner : null, owner is Aekros ? typeof(Ulsev) : null) == DamageRet.HitFull;

				// A hit does not delete the sub-shot; it only freezes the game for 7 frames,
				// shakes the screen and spawns the burst.
				if (hit)
				{
					Sound.Play("shine", 1, 0.8f);
					Sound.Play("explode2", 1, 0.8f);
					Sound.Play("laser1", 1, 0f);
					Sound.Play("shing", 1, 0f);
					FreezeForFrames(7);
					ShakeScreen(10, 5);
					BigExplosion(position, 10, 0.4f, 0.5f, plasmaCol, true, true);
					for (int i = 0; i < 30; i++)
					{
						float randangle = RandAngle();
						p = new Particle(position, AngleToVector(randangle) * RandUnit() * 20, 4,
							4, 4, Color.White, plasmaCol, 0, rand.Next(10, 20), new Vector2(1, 0.1f), new Vector2(1, 0), randangle);
						p.draw = true;
						p.isHitEffect = true;
						p.colorbias = 0.4f;
					}

					for (int t = 0; t < 30; t++)
                    {
                        int leafTime = rand.Next(brickheight, 90);
                        Vector2 leafVec = AngleToVector(RandAngle()) * rand.Next(5, 11);
                        p = new Particle(position, leafVec, -1, 1, 1,
                            Color.White, plasmaCol, RandUnit() * 15, leafTime, 0);
                        p.rect = Particle.LeafRect();
                        p.wrap = false;
                        p.acceleration = new Vector2(0, 3) - leafVec;
                        p.acceleration /= (float)(leafTime);
                    }
				}

				// Player sub-shots are deleted once they are off screen by the margin (20 px, or
				// 300 in Mission) and off the level. Enemy sub-shots are deleted off level unless
				// loopvertically is set. In that case they go once they are 40 px past the screen.
				int removeDist = 20;
				if (gamemode == GameMode.Mission)
				{
					removeDist = 300;
				}
				if (!OnScreen(position, removeDist))
				{
					if (!OnLevel(position, 20))
					{
						if(isPlayerControlled)
							delete = true;
					}
				}

				if (!OnLevel(position, 20))
				{
					if (!loopvertically)
						if(!isPlayerControlled)
							delete = true;
				}

				if (!OnScreen(position, 40) && loopvertically)
				{
					delete = true;
				}

            }

			float offset;
			float timing;
			Vector2 move;
			int timer;
			int circletimer = -1;
			float cycle;

			/// <summary>
			/// Empty override, so off-screen deletion comes only from the checks in Update.
			/// </summary>
			public override void OnOffScreenDelete()
            {
            }

			/// <summary>
			/// Reversing move sends the shot back. The sway follows because it is rotated by move's
			/// direction.
			/// </summary>
			public override void Reflect(int[] newshottype, Vector2 reflectpoint)
            {
                base.Reflect(newshottype, reflectpoint);
                move = -move;
            }
        }

		public partial class Holy2 : PlayerShot
		{
			/// <summary>
			/// Enemy-owned form stores the firing point and angle, then calls Init straight away.
			/// </summary>
			public Holy2(Enemy e, Vector2 p, float angle)
			{
				this.basepos = p;
				this.originalshottypes = new int[] { 27 };
				this.damage = 0;
				this.e = e;
				this.baseangle = angle;
				this.deletewhenoffscreen = false;
				this.ownedbyenemy = true;
				Init();
			}

			/// <summary>
			/// Parameterless form sets only the shot type and damage and does not call Init.
			/// </summary>
			public Holy2()
			{
				this.originalshottypes = new int[] { 27 };
				this.damage = 0;
			}
			Enemy e;
			Vector2 basepos;
			float baseangle;
			public Holy2Sub ret;
		}
    }
}
