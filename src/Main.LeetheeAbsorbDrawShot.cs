/*
 * Runs a mirror-and-laser boss enemy, a tripwire projectile's setup, and a homing, rainbow-trailed
 * shot the boss fires. While absorb is on, each blocked enemy or player shot is counted once by
 * its shot id, spawns an aura burst, and adds to totalenergy, which is capped at 1. The laser
 * helpers clip a laser segment against barrier tiles and the player, and spawn collision,
 * explosion and particle effects. Draw picks a sprite frame from the static animation tables and
 * draws it in two layers. Option numbers set facing and gravity, and Damage adds melee and
 * reflection rules around the base damage logic.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class Leethee : Enemy
        {
            /// <summary>
            /// Per-animation tables indexed by animationnum. Draw computes the sprite frame as
            /// startanimframe + animframe * animdirection; for example, animation 6 starts at 65
            /// and runs backwards, so animframe 3 gives frame 62.
            /// </summary>
            static int[] startanimframe = { 0, 30, 50, 55, 56, 60, 65, 66, 72, 77, 53 };
            /// <summary>
            /// Parallel to startanimframe: each array has one entry per animation number, 11
            /// entries each.
            /// </summary>
            static int[] maxanimframe = {30, 20, 5, 0, 4, 5, 5, 7, 6, 0, 6 };
            static int[] nextanim = { 0, 0, 3, 3, 0, 6, 8, 8, 9, 9, 0 };
            static int[] animdirection = { 1, 1, 1, 1, 1, 1, -1, 1, 1, 1, 1 };
            /// <summary>
            /// Absorbs an enemy shot stopped by a barrier. Only shots whose id is not already in
            /// hitby count; each counted shot adds reflectdamage/70 to totalenergy, capped at 1.
            /// </summary>
            public override void OnShotBlocked(EnemyShot shot, SpecialTile barrier)
            {
                if (!absorb)
                    return;
                // A shot touching the barrier over several frames is counted only on its first
                // contact.
                if (hitby.Contains(shot.shotid))
                    return;
                hitby.Add(shot.shotid);
                // hittime grows in step with hitby, so the two lists stay index-aligned.
                hittime.Add(0);
                ShotBlocked2();
                // When mirrorpercent is below one half, energy only rises from zero; once there is
                // any energy, more blocked shots still make the aura burst but add nothing.
                if (mirrorpercent < 0.5f && totalenergy > 0)
                    return;
                // For example, a shot with reflectdamage 15 adds 15/70 ≈ 0.214 of the bar.
                totalenergy += shot.reflectdamage/70.0f;              
                if (totalenergy > 1)
                    totalenergy = 1;
            }
            /// <summary>
            /// Same absorption rules as the enemy-shot overload, but the gain comes from the player
            /// shot's damage instead of reflectdamage.
            /// </summary>
            public override void OnShotBlocked(PlayerShot shot, SpecialTile barrier)
            {
                if (!absorb)
                    return;
                if (hitby.Contains(shot.shotid))
                    return;
                hitby.Add(shot.shotid);
                hittime.Add(0);
                ShotBlocked2();
                if (mirrorpercent < 0.5f && totalenergy > 0)
                    return;
                // For example, damage 35 adds 0.5, and two such shots fill the bar to its cap of
                // 1.
                totalenergy += shot.damage / 70.0f;                
                if (totalenergy > 1)
                    totalenergy = 1;
            }
            /// <summary>
            /// Builds the aura burst for an absorbed shot and resets mirrorsoundtimer. Three
            /// particles are layered white, black, white, each moving at half the enemy's speed and
            /// fading in from transparent to opaque.
            /// </summary>
            void ShotBlocked2()
            {
                mirrorsoundtimer = 0;
                for (int j = 0; j < 3; j++)
                {
                    Color c =Color.White; ;
                    if (j == 1)
                        c = Color.Black;
                    // Size shrinks with j as 5, 4.5 and 4, and the ninth argument steps down as
                    // 10, 9, 8.
                    Particle p = new Particle(position, speed/2, 11, 5 * (1 - j * 0.1f), 0, new Color(c, 0), new Color(c, 255), 3, 10 - j, new Vector2(1, 1), new Vector2(1, 1), 1, 5);
                    p.colorbias = 2;
                    p.draw = true;
                    // The aura list is created on first use, so it may be null before any shot has
                    // been absorbed.
                    if (auraparticles==null)
                        auraparticles = new List<Particle>();     
                    auraparticles.Add(p);
                    
                }
                }
            /// <summary>
            /// Tests the laser as a 2-pixel-wide vertical strip at the laser's start X, spanning
            /// both end Y values. When CollisionAABBPlayer returns 2, it plays a doubled explosion
            /// sound, makes a green explosion, shakes the screen and freezes for 5 frames.
            /// </summary>
            void LaserCollision(ParticleSp laser)
            {
                int minY = (int)laser.position.Y;
                int maxY = (int)laser.position2.Y;
                // The endpoints may come in either order, so they are swapped to keep the
                // rectangle height non-negative.
                if (minY > maxY)
                {
                    int i = minY;
                    minY = maxY;
                    maxY = i;
                }
                if(CollisionAABBPlayer(new Rectangle((int)laser.position.X,minY,2,maxY-minY),20,this)==2)
                {
                    Sound.Play("explode2", 1, 1);                   
                    Sound.Play("explode2", 1, 0);
                    BigExplosion(position, 20, 0, 1, new Color(0, 255, 0));
                    ShakeScreen(30, 15);
                    FreezeForFrames(5);
                }
                

            }
            /// <summary>
            /// Shortens the laser at barrier tiles of type 1 that are not linked to this enemy. The
            /// barrier is treated as a line segment, and the laser end is clamped to the segment's
            /// Y at the laser's end X. It returns true if any barrier clamped it.
            /// </summary>
            bool OffsetLaserBarriers(ParticleSp laser)
            {
                //Check for barriers to block the laser
                bool blocked = false;
                int x1;
                int x2;
                int y1;
                int y2;
                foreach (SpecialTile tile in specialobjects)
                {
                    if (tile.type == 1)
                    if (tile.link == null || (tile.link != this))
                    {
                            // Only X is shifted by camera; barrier Y coordinates are used as
                            // stored.
                            x1 = tile.pos1.X + camera;
                            x2 = tile.pos2.X + camera;
                            y1 = tile.pos1.Y;
                            y2 = tile.pos2.Y;
                            // Swapping both coordinates together keeps the same segment while
                            // ordering it left to right, which the percent calculation below
                            // assumes.
                            if (x1 > x2)
                            {
                                int i = x1;
                                x1 = x2;
                                x2 = i;
                                i = y1;
                                y1 = y2;
                                y2 = i;                                
                            }
                            

                            //Check collision
                            if (laser.position2.X < x1 || laser.position2.X > x2)
                                continue;

                            //Find what Y value of X laser is when intersecting the barrier
                            float percent = (laser.position2.X - x1) / (float)(x2 - x1);
                            // Worked example: a barrier from (100,200) to (300,400) with the laser
                            // end at X 150 gives percent 0.25 and Y 250. If both barrier ends
                            // share one X, percent becomes NaN or infinite, the comparisons below
                            // fail, and that barrier never blocks.
                            float Y = MathHelper.Lerp(y1, y2, percent);
                            // With positive gravity the laser starts below the barrier and ends
                            // above it; with negative gravity the reverse. It only counts as
                            // blocked when the segment actually crosses Y in that direction. A
                            // later barrier can shorten the end further.
                            if (((laser.position2.Y < Y && laser.position.Y > Y) && gravity > 0 )||((laser.position2.Y > Y && laser.position.Y<Y ) && gravity<0 ))
                            {
                                //Block laser
                                laser.position2.Y = Y;
                                blocked=true;
                            }
                        
                    }
                }
                return blocked;
            }
            /// <summary>
            /// Clips the laser end to the player and returns whether it was caught by the
            /// horizontal check. The loop below can still move the end even when the result is
            /// false.
            /// </summary>
            bool OffsetLaser(ParticleSp laser, float radius)
            {
                //Offset the laser's end points to the player and return if laser hit within player's radius
                bool hit = false;
                // Within radius horizontally, an end past the player's center (above it for
                // positive gravity, below for negative) is pulled back to the center's Y.
                if (Math.Abs(laser.position2.X - player.position.X) < radius)
                {
                    if (gravity > 0)
                    {
                        if (laser.position2.Y < player.positioncenter().Y)
                        {
                            laser.position2.Y = player.positioncenter().Y;
                            hit = true;
                        }
                    }
                    else
                    {
                        if (laser.position2.Y > player.positioncenter().Y)
                        {
                            laser.position2.Y = player.positioncenter().Y;
                            hit = true;
                        }
                    }
                }
                // Then the end is stepped back toward the laser's start, 3 pixels per step, until
                // it leaves the player's circle. With radius 20 and the end on the center, 6 steps
                // leave it 18 away (inside), and 7 steps reach 21. The loop needs gravity to be
                // non-zero; SetOptionNum assigns ±1.
                while (DistanceSq(player.positioncenter(), laser.position2) < radius * radius)
                {
                    laser.position2.Y += gravity*3;
                }

                return hit;
            }
            /// <summary>
            /// Makes the laser-start burst: brickheight rounds of two particles each. One bursts
            /// from position in a random direction at up to 10 speed; the other starts up to 30
            /// pixels away and rises against gravity at up to 20. Random.Next(10, brickheight)
            /// throws if brickheight is below 10.
            /// </summary>
            void LaserSpawn()
            {
                Color c;
                //Create laser effect
                for (int j = 0; j < brickheight; j++)
                {
                    // Versions below 3 keep green at full and randomize the rest; version 3 keeps
                    // red at full. Alpha is always 150–254.
                    if(version<3)
                        c = new Color((byte)rand.Next(0, 255), (byte)255, (byte)rand.Next(0, 255), (byte)rand.Next(150, 255));                      
                    else
                        c = new Color((byte)255, (byte)rand.Next(0, 255), (byte)rand.Next(0, 255), (byte)rand.Next(150, 255));
   
                    //Particle(Vector2 position, Vector2 speed, int type, float size, float fade, Color color1, Color color2, float speedY, int deletetime, Vector2 offsetpercent, Vector2 offsetcenter, float angle, int numframe = 0, int orderInLayer = 0)
                    new Particle(position, AngleToVector(RandAngle()) * (float)rand.NextDouble()*10, 2, 2, 0, c, c, 0, rand.Next(10, brickheight));

                    new Particle(position+AngleToVector(RandAngle())*(float)rand.Next(0,30), new Vector2(0,(float)rand.NextDouble()*-20*gravity), 2, 2, 0, c, c, 0, rand.Next(10, brickheight));

                }
            }
            /// <summary>
            /// Fires one side shot from the given point; this parameter hides the position field.
            /// It spawns three smoldering orbs, and on the first call of a volley it also shakes,
            /// plays sound and bursts. numlasersideshots is incremented at the end, so the first
            /// call sees 0.
            /// </summary>
            void ShootLaserSideShots(Vector2 position)
            {
                //Smoldering orbs
                for (int i = 0; i < 3; i++)
                {
                    // Version 3 orbs take a random hue; other versions use a warm fixed-red color.
                    // Each orb's speedY argument is 5–10 with a random sign.
                    if (version == 3)
                    {
                        //Particle(Vector2 position, Vector2 speed, int type, float size, float fade, Color color1, Color color2, float speedY, int deletetime, Vector2 offsetpercent, Vector2 offsetcenter, float angle, int numframe = 0, int orderInLayer = 0)
                        new Particle(position, Vector2.Zero, 6, 0, 6+ i*2, HSV((float)rand.NextDouble(), 0.7f, 1, 1), Color.Black, ((float)rand.NextDouble() * 5 + 5) * (rand.Next(0, 2) * 2 - 1), 30);
                    }else
                        new Particle(position, Vector2.Zero, 6, 0, 3+ i*2, new Color(255, (float)rand.NextDouble() * 0.5f + 0.5f, 0.5f), Color.Black, ((float)rand.NextDouble() * 5 + 5) * (rand.Next(0, 2) * 2 - 1), 30);

                }
                //Explosion particles when firing shot
                Color c;
                // The opening burst plays only for the first shot of the volley.
                if (numlasersideshots == 0)
                {
                    ShakeScreen(10, 10);
                    Sound.Play("laser4", 1, 1, true, position);
                    Sound.Play("laser4", 1, 0.6f, true, position);
                    //Laser effect
                    for (int j = 0; j < brickheight; j++)
                    {
                        if(version>=2)
                            c = new Color((byte)255, (byte)rand.Next(0, 255), (byte)rand.Next(0, 255), (byte)rand.Next(150, 255));
                        else
                            c = new Color((byte)rand.Next(0, 255), (byte)255, (byte)rand.Next(0, 255), (byte)rand.Next(150, 255));

                        Vector2 speed = AngleToVector(RandAngle()) * (float)rand.NextDouble() * 10;
                        // Forcing Y to |Y| * gravity sends every burst particle toward the gravity
                        // side.
                        speed.Y = Math.Abs(speed.Y) * gravity;
                        //Particle(Vector2 position, Vector2 speed, int type, float size, float fade, Color color1, Color color2, float speedY, int deletetime, Vector2 offsetpercent, Vector2 offsetcenter, float angle, int numframe = 0, int orderInLayer = 0)
                        new Particle(position, speed, 2, 8, 0, Color.White, c, 0, rand.Next(10, 40));
                    }
                }
                //Laser
                float percent = numlasersideshots / 15.0f;
                if (percent > 1)
                    percent = 1;
                // Volume falls as the volley grows: percent = count/15, capped at 1, and volume =
                // 1 − 0.5 * percent. For example, shot 6 plays at 0.8, and from shot 15 on at 0.5.
                Sound.Play("laser4", 1 - percent*0.5f, (float)rand.NextDouble(), true, position);
                Sound.Play("laser5", 1 - percent * 0.5f, (float)rand.NextDouble(), true, position);
                // The direction starts mostly along gravity with a small non-negative X lean, gets
                // a random unit nudge, is normalized, and then has a 50% chance of mirroring X.
                Vector2 v = new Vector2((float)rand.NextDouble()*1.5f,gravity)*2;
                v += AngleToVector(RandAngle());
                v.Normalize();
                // On ticks where lasertimer is a multiple of 20, the shot is four times as fast.
                if (lasertimer % 20 == 0)
                    v *= 4;
                if (rand.Next(0, 2) == 0)
                    v.X *= -1;
                // Randomized enemies replace the side shots with a PandemoniumShot on every third
                // count (0, 3, 6, …) and fire nothing on the others.
                if(Randomized)
                {
                    if (numlasersideshots % 3 == 0)
                    {
                        // version is held at 0 only for the duration of the call and restored
                        // afterwards; version minus 2 is passed as the second argument, so version
                        // 3 passes 1.
                        int oldversion = version;
                        version = 0;
                        PandemoniumShot(1, oldversion - 2, position, AngleTo(Vector2.Zero, v),true);
                        version = oldversion;
                    }
                } else
                {
                   
                    new LeetheeShot(2, position, v, this);
                    // Version 3 fires a second shot mirrored in X, so the pair spreads to both
                    // sides.
                    if (version == 3)
                    {
                        v.X *= -1;
                        new LeetheeShot(2, position, v, this);
                    }
                }
                numlasersideshots++;
            }
            /// <summary>
            /// Spawns one spark at a random point along the laser segment, moving sideways at up to
            /// 6, tinted from white to a random pastel hue.
            /// </summary>
            void BigLaserEffect(ParticleSp laser)
            {//Vector2 position, Vector2 speed, int type, float size, float fade, Color color1, Color color2, float speedY, int deletetime, Vector2 offsetpercent, Vector2 offsetcenter, float angle, int numframe = 0, int orderInLayer = 0
                new Particle(Vector2.Lerp(laser.position, laser.position2, (float)rand.NextDouble()), new Vector2(RandUnit() * 6, 0), 2, 4, 4, Color.White, HSV((float)rand.NextDouble(), 0.5f, 1, 1), 0, 20, new Vector2(0.5f, 1), new Vector2(0, 1), 0);
            }
            /// <summary>
            /// Thirteen offsets: the center, ±20 and ±46 horizontally, ±20 and ±40 vertically, and
            /// the four corners at (±46, ±40).
            /// </summary>
            public override List<Vector2> GetPositionList()
            {
                return new List<Vector2> { new Vector2(0,0), new Vector2(-20,0), new Vector2(-20-26,0),new Vector2(20,0), new Vector2(20+26,0),
                new Vector2(0,-20),new Vector2(0,-20-20), new Vector2(0,20),new Vector2(0,20+20),new Vector2(20+26,20+20),new Vector2(-20-26,20+20),new Vector2(-20-26,-20-20),new Vector2(20+26,-20-20)};
            }
            /// <summary>
            /// Ends any active laser particles by setting their deletetime to 1, so they are
            /// removed instead of outliving the enemy.
            /// </summary>
            public override void Death()
            {
                if (laseractive)
                {
                    laser1.deletetime = 1;
                    laser2.deletetime = 1;
                    laser3.deletetime = 1;
                    laser4.deletetime = 1;
                }
                // For enemy type 0, version 2, not Randomized and hitdamage below 65530, the base
                // Death is skipped. The enemy is instead flagged dead and deleted, with no kill
                // increment and no item spawn.
                if(enemytype==0&&version==2 && (!Randomized) && hitdamage<65530)
                {
                    nokillincrement = true;
                    spawning = true;
                    dead = true;
                    delete = true;
                    donotspawnitems = true;
                    return;
                }
                base.Death();

            }
            /// <summary>
            /// Applies the same laser cleanup as Death, so removal by any path ends the lasers.
            /// </summary>
            public override void Delete()
            {
                if (laseractive)
                {
                    laser1.deletetime = 1;
                    laser2.deletetime = 1;
                    laser3.deletetime = 1;
                    laser4.deletetime = 1;
                }
                base.Delete();
            }
            /// <summary>
            /// Draws the enemy in two 80×80 layers from texture[0], 20 cells per row: the rows from
            /// Y 1620 first, then the rows from Y 1300 on top. Frame t = 25, for example, is column
            /// 5 (X 400), row 1 (Y 1700 and 1380). The scale runs from (0, 8) at spawnframe 0 to
            /// (1, 1) at spawnframe 20, stretching the sprite in as it spawns.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                // Version 3 zeroes color, so the later color-tinted 1620 layer gets only the
                // damagecolor term.
                if (version == 3)
                    color = Vector3.Zero;
                SpriteEffects spriteEffects = 0;
                if (traveldirection < 0)
                    spriteEffects = SpriteEffects.FlipHorizontally;
                if (gravity < 0)
                    spriteEffects |= SpriteEffects.FlipVertically;

                // Frame index from the static tables. animframe is scaled by the direction entry,
                // so backwards animations step down from their start frame.
                int t = startanimframe[animationnum] + animframe * animdirection[animationnum];
                // The 1620 layer has three cases: type 0 version 2 is red (white when Randomized)
                // with the color-change alpha; isDayelo uses the override draw with alpha falling
                // as damagecolor rises; other non-shadowmetal enemies add damagecolor to color
                // with alpha 0. A shadowmetal enemy that is not isDayelo skips this layer
                // entirely.
                if (enemytype==0&&version==2)
                {
                    DrawBasic(spriteBatch, texture[0], position, new Rectangle((t%20)*80, 1620+(t/20)*80, 80, 80), 0,
                new Vector2((spawnframe / 20f), 8 - spawnframe / 20f * 7), new Color(1, Randomized ? 1 : 0, Randomized ? 1 : 0, GetColorChangeAlpha()), spriteEffects);
                }
                else if (isDayelo)
                {
                    DrawBasicOverride(spriteBatch, texture[0], position, new Rectangle((t % 20) * 80, 1620 + (t / 20) * 80, 80, 80), 0,
                new Vector2((spawnframe / 20f), 8 - spawnframe / 20f * 7), new Color(color.X / 255, color.Y / 255, color.Z / 255, 1 - damagecolor / 255f), spriteEffects);
                }else if (!shadowmetal)
                {
                    DrawBasic(spriteBatch, texture[0], position, new Rectangle((t % 20) * 80, 1620 + (t / 20) * 80, 80, 80), 0,
                new Vector2((spawnframe / 20f), 8 - spawnframe / 20f * 7), new Color(color.X / 255f+ damagecolor / 255f, color.Y / 255f+ damagecolor / 255f, color.Z / 255f+ damagecolor / 255f, 0), spriteEffects);                
                }
                // The 1300 layer is magenta for non-Randomized type 0 version 2, otherwise the
                // default color.
                DrawBasic(spriteBatch, texture[0], position, new Rectangle((t % 20) * 80, 1300 + (t / 20) * 80, 80, 80), 0,
                new Vector2((spawnframe / 20f),8-spawnframe / 20f * 7), (enemytype == 0 && version == 2 && (!Randomized) ) ? new Color(1f, 0, 1f, GetColorChangeAlpha()) : GetDefaultColor(), spriteEffects);
                
            }
            /// <summary>
            /// Editor preview: always frame 0 at a uniform size, with the flip taken from the
            /// option number.
            /// </summary>
            public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
            {
                SpriteEffects spriteEffects = 0;
                // Even options face left, so they flip horizontally; options 2 and 3 are the
                // ceiling ones and flip vertically.
                if ((GetOptionNum() % 2) == 0)
                    spriteEffects |= SpriteEffects.FlipHorizontally;
                if ((GetOptionNum() / 2) == 1)
                    spriteEffects |= SpriteEffects.FlipVertically;

                int t = 0;
                if (enemytype == 0 && version == 2)
                    DrawBasic(spriteBatch, texture[0], position, new Rectangle((t % 20) * 80, 1620 + (t / 20) * 80, 80, 80), 0,
                Vector2.One * size, Color.Red, spriteEffects);
                else if (!shadowmetal)
                    DrawBasic(spriteBatch, texture[0], position, new Rectangle((t % 20) * 80, 1620 + (t / 20) * 80, 80, 80), 0,
                    Vector2.One * size, new Color(color.X / 255f + damagecolor / 255f, color.Y / 255f + damagecolor / 255f, color.Z / 255f + damagecolor / 255f, 0), spriteEffects);
                DrawBasic(spriteBatch, texture[0], position, new Rectangle((t % 20) * 80, 1300 + (t / 20) * 80, 80, 80), 0,
                Vector2.One * size, enemytype == 0 && version == 2 ? new Color(1f, 0, 1f, GetColorChangeAlpha()) : GetDefaultColor(), spriteEffects);
 
            }
            /// <summary>
            /// Jumps off the surface toward the opposite side, once per 120-tick cooldown; the flip
            /// is refused while fliptimer is 0 or more. It starts animation 5 from its first frame
            /// and leaves the ground.
            /// </summary>
            void Flip(int jumpspeed)
            {
                if (fliptimer >= 0)
                    return;
                Sound.Play("lightsaber", 1f, 1, true, position);
                fliptimer = 120;
                speed.Y = -jumpspeed * gravity;          
                animationnum = 5;
                animframe = 0;
                animtimer = 0;
                onground = false;
                
  
                // Enemy type 1, and any version 3, also stops accelerating, sets flipping, and
                // lays a tripwire. The wire's lifetime is set to 250 instead of its default 450.
                if (enemytype == 1 || version == 3)
                {
                    Sound.Play("zap", 0.7f, 0.5f, true, position);
                    acceleration = 0;
                    flipping = true;
                    wire = new LeetheeTripwire(0, position, this);
                    wire.timer = 250;
                    // Type 1 above version 0 also fires along its facing direction: a
                    // PandemoniumShot when Randomized, otherwise a lightning ZerynexMissile at
                    // speed 5.
                    if (enemytype == 1 && version > 0)
                    {
                        if (Randomized)
                        {
                            PandemoniumShot(1, 1, position, AngleTo(Vector2.Zero, new Vector2(traveldirection, 0)),true);                            
                        }
                        else
                        {
                            Sound.Play("explode2", 0.8f, 0.5f, true, position);
                            ZerynexMissile missile = new ZerynexMissile(position, new Vector2(traveldirection * 5, 0), null, new Rectangle(640, 960, 128, 64), this);
                            missile.type = ZerynexMissile.Type.Lightning;
                            missile.leetheeshot =true;
                        }
                    }
                }
           }
            /// <summary>
            /// Spawns two laser column streaks near the enemy. The color is green-keyed by default,
            /// red-keyed for version 2 and a random pastel hue for version 3.
            /// </summary>
            public void LaserEffect()
            {
                Vector2 pos = position;
                Color c = new Color((byte)rand.Next(0, 255), (byte)255, (byte)rand.Next(0, 255), (byte)rand.Next(150, 255));
                if (version == 2)
                    c = new Color((byte)255, (byte)rand.Next(0, 255), (byte)rand.Next(0, 255), (byte)rand.Next(150, 255));
                if (version == 3)
                    c = HSV((float)rand.NextDouble(), 0.5f, 1, 1);
                for (int j = 0; j < 2; j++)
                {
                    // In Mission mode the start point is first pulled back to the screen edge on
                    // the gravity side when it lies past it.
                    if (gamemode == GameMode.Mission)
                    {
                        if (gravity > 0 && pos.Y - cameray > screenheight)
                            pos.Y = screenheight + cameray;
                        if (gravity < 0 && pos.Y - cameray < 0)
                            pos.Y = cameray;
                    }
                    // pos is not reset between the two passes, so the second streak's offsets add
                    // onto the first's. Each pass moves 0–599 pixels against gravity, plus X
                    // jitter (±30, or ±70 for version 3) and 8 pixels toward traveldirection.
                    pos.Y += rand.Next(0, 600) * -gravity;
                    if (version == 3)
                        pos.X += rand.Next(-70, 71) + 8 * traveldirection;
                    else
                        pos.X += rand.Next(-30, 31) + 8 * traveldirection;
                    // Streaks outside 0 < Y < playheight are dropped.
                    if (pos.Y > 0 && pos.Y < playheight)
                        //Particle(Vector2 position, Vector2 speed, int type, float size, float fade, Color color1, Color color2, float speedY, int deletetime, Vector2 offsetpercent, Vector2 offsetcenter, float angle)
                        new Particle(pos, Vector2.Zero, 5, 0.2f, 0.2f, c, c, 0, 20, new Vector2(1, 0), new Vector2(0, 1),0);
                }
            }
            /// <summary>
            /// On a floor (positive gravity), landing sets platformtime to 5 and speed.Y to 5
            /// before the base handling.
            /// </summary>
            public override void HitBottom()
            {
                if (gravity > 0)
                {
                    platformtime = 5;
                    speed.Y = 5;
                }
                base.HitBottom();
            }
            /// <summary>
            /// Ceiling counterpart of HitBottom for negative gravity; like it, it ends by calling
            /// base.HitBottom.
            /// </summary>
            public override void HitTop()
            {
                if (gravity < 0)
                {
                    platformtime = 5;
                    speed.Y = 5;
                }
                base.HitBottom();
            }
            public override void HitSide(int side)
            {
                // Turns away from the wall that was hit: side 1 gives direction −1.
                traveldirection = -side;
                base.HitSide(side);
            }
            public override String[] GetOptionStrings()
            {
                // The index encodes the placement: bit 0 chooses right over left, and index/2
                // chooses ceiling over floor.
                return new String[] { "On floor, facing left", "On floor, facing right", "On ceiling, facing left", "On ceiling, facing right" };
            }
            /// <summary>
            /// Maps the option index to traveldirection and gravity, adjusting for mirrored levels.
            /// For example, option 2 in an unflipped level gives direction −1 and gravity −1, and
            /// in a vertically flipped level gravity becomes 1.
            /// </summary>
            public override void SetOptionNum(int num)
            {
                // An even option faces left only outside the database view; inDatabase always
                // starts facing right.
                if ((num %2)==0&&!inDatabase)
                    traveldirection = -1;
                else
                    traveldirection = 1;
                if (IsLevelFlippedHorizontally())
                    traveldirection *= -1;
                // nextdirection is kept equal so the facing does not change on the next update.
                nextdirection = traveldirection;

                if ((num / 2 == 0) ^ IsLevelFlippedVertically())
                    gravity = 1;
                else
                    gravity = -1;
                base.SetOptionNum(num);
            }
            public override String GetName()
            {
                // Version 3 appends the string returned by Font.Greek(3) to the name.
                if (version == 3)
                    return "Leethee " + Font.Greek(3);
                return base.GetName();
            }
            public override int[,] GetComponentTypes()
            {
                // Four pairs of component values, returned in a fresh array on each call.
                return new int[,] { { 3, 0 }, { 3, 1 }, { 3, 2 }, { 15, 0 } };
            }
            public override String[] GetAttackNames()
            {
                // Each name keeps its leading digit as part of the string.
                return new string[] { "1Annihilaser", "0Darkshine Mirror", "2Power Arc" };
            }
            /// <summary>
            /// Wraps the base damage with melee and reflection rules. The melee check runs before
            /// base.Damage so the adjusted damage and intensity are what the base sees.
            /// </summary>
            public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
            {
                bool hitmelee = false;
                if (piercedefense)
                {
                    // Piercing hits on type 2, or on type 3 version 3, count as melee when
                    // CheckCollisionInfo("kick") returns 0. Melee doubles hitintensity.
                    if (enemytype == 2 || (enemytype == 3 && version == 3))
                    {
                        if (CheckCollisionInfo("kick") == 0)
                        {
                            hitmelee = true;
                            hitintensity *= 2;
                            if (enemytype == 3)
                            {
                                // Type 3 melee damage is halved but kept at least 1: 3 becomes 1,
                                // and 1 becomes 0 and is raised to 1.
                                damage = (int)(damage * 0.5f);
                                if (damage < 1)
                                    damage = 1;
                            }
                        }
                    }
                }
                DamageRet ret = base.Damage(hitposition, damage, shotid, shottype,piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
                // After a reflected shot, any full-hit damage is cleared and the result becomes
                // Miss, which also cancels the melee effect below.
                if (EnemyShot.lastshotreflected)
                {
                    if (fullhitdamage > 0)
                    {
                        fullhitdamage = 0;
                        ret = DamageRet.Miss;
                        hitmelee = false;
                    }
                }
                if (ret == DamageRet.HitFull)
                {
                    if (hitmelee)
                    {
                        if (damage > 0)
                        {
                            // A full melee hit with positive damage, where
                            // CheckCollisionInfo("burndamage") returns 0, shows a critical guard
                            // particle. Its sound volume is 0.8 times the already doubled
                            // intensity.
                            if (CheckCollisionInfo("burndamage") == 0)
                            {
                                new ParticleGuard(hitposition, 1, ParticleGuard.PType.Critical);
                                Sound.Play("enemyexplode", 0.8f * hitintensity, 1, true, hitposition);
                            }
                        }
                    }
                }
                return ret;
            }
        }
        public partial class LeetheeTripwire : EnemyShot
        {
            public Vector2 pos;
            public Vector2 pos2;
            int numlightning;
            /// <summary>
            /// Particle lists, both empty at construction.
            /// </summary>
            public List<ParticleSp> lightnings=new List<ParticleSp>();
            public List<ParticleSp> sublightnings = new List<ParticleSp>();
            /// <summary>
            /// Lifetime default of 450; Flip lowers it to 250 for the wires it lays.
            /// </summary>
            public int timer = 450;
            public int timesincelastset = 3;
            public int indmairespawntime;
            public bool autodelete = true;
            public bool disableend=false;
            public float width = 1;
            public int collradius = 3;
            public bool enabled = true;

            /// <summary>
            /// Both ends start at the spawn point. The lightning count is 9 outside Mission mode
            /// and 3 in it, and Init runs only after these fields are set.
            /// </summary>
            public LeetheeTripwire(int type, Vector2 position, Enemy Owner)
            {
                owner = Owner;
                if (gamemode != GameMode.Mission)
                    numlightning = 9;
                else
                    numlightning = 3;
                pos = position;
                pos2 = position;
                timeslowimmune = true;
                Init();
            }
        }
        /// <summary>
        /// Boss projectile in three kinds: type 0 ramps up its speed, type 1 is the
        /// player-controlled homing variant, and type 2 is the long-lived side shot. timer counts
        /// updates and drives movement, particles, lifetime and the drawn scale.
        /// </summary>
        public class LeetheeShot : EnemyShot
        {
            int timer;
            public float angle;
            float accel = 1;
            float rainbowcolor;
            int shottype; 
            Particle particle;
            public LeetheeShot()
            {

            }
            /// <summary>
            /// Type 0 starts with accel 0 and ramps up by 0.02 per update, reaching full speed
            /// after about 50 updates. The other types move at full speed from the start. shottype
            /// must be set before Init, which branches on it.
            /// </summary>
            public LeetheeShot(int type, Vector2 spawnposition, Vector2 spawnspeed, Enemy Owner)
            {
                owner = Owner;
                angle = AngleTo(Vector2.Zero, spawnspeed);
                shottype = type;
                if (type == 0)
                    accel = 0;
                speed = spawnspeed;
                position = spawnposition;
                Init();

                new Particle(position, Vector2.Zero, 3, 1, 3, new Color((byte)rand.Next(0, 255), (byte)255, (byte)rand.Next(0, 255)), Color.TransparentWhite, 10, 13);
            }
            /// <summary>
            /// Turns the shot into a type 1 shot flying away from the player. The angle from the
            /// player's center is corrected by a homing turn and the speed set to 8. timer starts
            /// at brickheight, which shortens the 120-tick lifetime and moves the draw fade
            /// accordingly.
            /// </summary>
            public override void PlayerInit(Vector2 newposition, float newangle, int subtype)
            {
                position = newposition;
                speed = Vector2.Zero;
                shottype = 1;
                angle = AngleTo(player.positioncenter(), position);
                angle += PlayerShot.HomingAngle(position, angle, 0.5f, 150, shotid);
                speed = AngleToVector(angle) * 8;
                timer = brickheight;
                reflectdamage = 1;
                Init();
            }
            /// <summary>
            /// Type 0 gets a collision radius of 0. Other types spawn a pastel puff, get radius 3
            /// and a random starting hue for the rainbow trail. reflectdamage is 15 for type 2 and
            /// 10 otherwise.
            /// </summary>
            public override void Init()
            {
                if (shottype == 0)
                {
                    collisionradius = 0;
                }
                else
                {
                    new Particle(position, Vector2.Zero, 3, 0, (float)rand.NextDouble() * 3 + 1, HSV((float)rand.NextDouble(), 0.5f, 1, 1), Color.Black, 0, rand.Next(15, 40));
                    collisionradius = 3;
                    rainbowcolor = (float)rand.NextDouble();
                }
                reflectdamage = 10;
                if (shottype == 2)
                    reflectdamage = 15;
                base.Init();
            }
            /// <summary>
            /// Advances the shot and applies contact damage. Enemy-owned shots test the player only
            /// while the player is not projectile-immune; player-controlled shots test enemies,
            /// dealing 5 for type 0 and reflectdamage for the others.
            /// </summary>
            public override void Update()
            {
                if (accel < 1)
                    accel += 0.02f;                    
                timer++;
                position += speed*accel;
                //Collision
                if (shottype == 0)
                {
                        if (!isPlayerControlled)
                    {
                        if (!player.projectileimmune)
                            CollisionRadiusPlayer(position, 1, 5, owner);
                    }
                    else
                        CollisionRadiusEnemy(position, 5, 5, shotid, shottypes, false, 1, Vector2.Zero);
                }
                else
                {
                    if (!isPlayerControlled)
                    {
                        if(!player.projectileimmune)
                            CollisionRadiusPlayer(position, 5, 10, owner);
                    }
                    else
                        CollisionRadiusEnemy(position, 10, reflectdamage, shotid, shottypes, false, 1, Vector2.Zero);
                }
                // Types 0 and 2 leave a sparkle every 3rd tick. The tint depends on who controls
                // the shot, and every 12th tick adds two longer-lived particles with lifetimes 12
                // and 24.
                if (shottype != 1&&timer % 3 == 0)
                {
                    if (isPlayerControlled)
                        new Particle(position, AngleToVector(RandAngle()) * RandUnit() * 0.5f, 0, 0.4f, 0, Color.White, new Color((byte)rand.Next(0, 255), (byte)255, (byte)255), RandUnit() * 4, 20, 3);
                    else
                        new Particle(position, AngleToVector(RandAngle()) * RandUnit() * 0.5f, 0, 0.4f, 0, Color.White, new Color((byte)255, (byte)rand.Next(0, 255), (byte)255), RandUnit() * 4, 20, 3);
                    
                    if (timer % 12 == 0)
                    {
                        for (int j = 0; j < 2; j++)
                            new Particle(position, speed * accel, 3, 0, 1, new Color((byte)255, (byte)rand.Next(0, 255), (byte)255), Color.TransparentWhite, RandUnit() * 4, 12+j*12, 3);
                    }
                }
                // Types 1 and 2 leave a rainbow streak every 4th tick, aligned to angle, with the
                // hue advancing 0.05 per streak.
                if (shottype >= 1 && timer % 4 == 0)
                {//(Vector2 position, Vector2 speed, int type, float size, float fade, Color color1, Color color2, float speedY, int deletetime, Vector2 offsetpercent, Vector2 offsetcenter, float angle)
                    particle=       new Particle(position, Vector2.Zero, 2, 2, 1, Color.White, HSV(rainbowcolor, 1,1,1), 0, 40, new Vector2(1,0.6f), new Vector2(1, 0), angle, 3);
                    particle.draw = true;
                    rainbowcolor += 0.05f;
                }
                // Type 2 lives for exactly 240 ticks. Other types die at 121, or earlier when an
                // enemy-owned shot hits terrain after its first 30 ticks.
                if (shottype == 2)
                {
                    if (timer > 240)
                        delete = true;
                }
                else if ((TerrainCheckCamera(position) && timer > 30 && (!isPlayerControlled)) || timer > 120)
                    delete = true;
            }
            public override void Delete()
            {
               
                base.Delete();
            }
            /// <summary>
            /// Scale = min(fade-out, grow-in) × boost. Fade-out falls over ticks 110–120, grow-in
            /// is timer/7, and the boost starts at 2 and decays to 1 by tick 15. For example, timer
            /// 3 gives about 0.43 × 1.8 ≈ 0.77, timer 7 gives about 1.53, and timer 115 gives 0.5.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
                float a=Math.Min(1,(120-timer)/10.0f);
                float b=timer/7.0f;
                float c=MathHelper.Clamp(1-(timer/15.0f),0,1)+1;
                a=Math.Min(a,b)*c;
                switch(shottype)
                {
                    case 0:
                        // Type 0 spins at 0.3 radians per tick.
                        DrawBasic(spriteBatch, shottexture, position, new Rectangle(64, 0, 32, 32), timer*0.3f, Vector2.One * a, shottype == 2 ? HSV(timer / 60f+shotid/7.0f, 0.5f, 1, 1) : Color.White);
                        break;
                    case 1:
                        // Type 1 cycles a four-frame 32×16 strip, changing frames every 4 ticks,
                        // rotated to the flight angle with a hue that shifts over time and by shot
                        // id.
                        if (shottype != 0)
                            DrawBasic(spriteBatch, shottexture, position, new Rectangle(96, 128+timer/4%4*16, 32,16), angle, Vector2.One*a, HSV(timer / 60f+ shotid / 7.0f, 0.5f, 1, 1));
                        break;
                    case 2:
                        // Type 2 is drawn at a fixed scale of 1, ignoring the computed fade.
                        DrawBasic(spriteBatch, shottexture, position, new Rectangle(64, 0, 32, 32), timer * 0.3f,Vector2.One, shottype == 2 ? HSV(timer / 60f + shotid / 7.0f, 0.5f, 1, 1) : Color.White);
                        break;
                }
            }
            /// <summary>
            /// Restarting timer gives the reflected shot a fresh lifetime and grow-in. The angle is
            /// recomputed after the base call, so it follows the speed as it stands after
            /// reflection.
            /// </summary>
            public override void Reflect(int[] newshottype, Vector2 reflectpoint)
            {
                timer = 0;
                base.Reflect(newshottype, reflectpoint);
                angle = AngleTo(Vector2.Zero, speed);
            }
        }
    }
}
