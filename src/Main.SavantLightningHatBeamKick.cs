/*
 * Implements four player shots that run each frame through Update and take hits through Collision.
 * SavantInstantLightning builds a whole branching bolt in its constructor, with each segment
 * spawning its children, then uses a depth-based delay so segments appear one after another and
 * damage enemies along their length. SavantHat is a tumbling prop that falls under gravity,
 * rebounds off terrain sampled around its rotated outline, and shrinks away at the end of its
 * lifetime. SavantBeam lets SetShotDelay choose a mode that Init then acts on, and SavantKick
 * wraps a hit box into the play area and does its damage on one fixed frame.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace kitty {
    public partial class Main : Microsoft.Xna.Framework.Game {
        public partial class SavantInstantLightning : PlayerShot {
            /// <summary>
            /// Builds one segment and, recursively, every segment below it. The child count comes
            /// from numBranches, and targetDistance is the distance still left toward the target.
            /// The root segment only spawns children. Each non-root segment picks a random
            /// direction and length, subtracts the progress it makes from targetDistance, and hands
            /// the remainder to its children, so the bolt stops growing once that budget runs out.
            /// </summary>
            public SavantInstantLightning(int type, int[] fulltype, int damage, Vector2 pos, float targetAngle, float maxAngle, int numBranches, float targetDistance, bool isRoot, int shotID, int depth, int numbounces)
            {
                Init();
                shotid = shotID;
                // Deeper segments wait longer before they appear, which makes the bolt look like
                // it grows. For types other than 9, depth 0 waits 1 frame and depth 3 waits 7.
                // Type 9 uses integer division, so depths 0–2 wait 1 frame and depth 3 waits 2.
                if (type != 9)
                    delay = depth * 2 + 1;
                else
                    delay = depth / 3 + 1;
                this.numbounces = numbounces;
                this.damage = damage;
                lightningtype = type;
                originalshottypes = fulltype;
                position = pos;
                targetangle = targetAngle;
                if (lightningtype == 0)
                {
                    // Type 0 bends its heading a third of the way toward whatever HomingAngle
                    // returns, so those bolts curve gently toward targets.
                    targetangle += HomingAngle(position, targetangle, 0.5f, 150, shotid) / 3;
                }
                maxangle = maxAngle;
                targetdistance = targetDistance;
                isroot = isRoot;
                numbranches = numBranches;
                lightningbased = true;
                radius = 10;
                if (lightningtype == 2)
                    radius = 20;
                offset = Vector2.Zero;
                float go = 0;
                float dist = 0;
                bool wallhit = false;
                if (!isroot)
                {
                    // A non-root segment gets a random length from rand.Next(50, 100). Type 4
                    // always uses a fixed length of 100.
                    dist = rand.Next(50, 100);
                    if (lightningtype == 4)
                        dist = 100;
                    float angleoff;
                    // If the planned endpoint is under water, the random spread is doubled, so
                    // underwater bolts wander more.
                    if (IsUnderWater(position + AngleToVector(targetangle) * dist))
                    {
                        angleoff = (RandUnit()) * maxangle * 2;
                    }
                    else
                    {
                        angleoff = (RandUnit()) * maxangle;
                    }
                    if (lightningtype == 0)
                        angleoff *= 0.2f;
                    // The clamp is asymmetric: the deviation can reach -0.8·pi on one side but
                    // only 0.4·pi on the other. Types 8 and 3 narrow the result further after the
                    // clamp.
                    angleoff = MathHelper.Clamp(angleoff, -pi * 0.8f, pi * 0.4f);
                    if (type == 8)
                        angleoff /= 3;
                    if (type == 3)
                        angleoff /= 2;
                    go = targetangle + angleoff;
                    // Type 4 ignores the deviation computed above and uses its own clamp of
                    // ±tau/4, applied to twice maxangle.
                    if (lightningtype == 4)
                        go = targetangle + MathHelper.Clamp(RandUnit() * maxangle * 2, -tau / 4, tau / 4);
                    offset = AngleToVector(go) * dist;
                    // Only the part of the segment that points along the target heading counts
                    // against the budget. For example, with dist 80, a deviation of 0 removes 80,
                    // and a deviation of pi/2 removes nothing because cos is 0.
                    targetdistance -= (float)Math.Cos(Math.Abs(go - targetangle)) * dist;
                    // Type 8 walks the segment from its start in 2-pixel steps so it can stop at
                    // the first terrain pixel. The wallhit check at the top of the loop ends the
                    // walk after one bounce.
                    if (type == 8 && offset != Vector2.Zero)
                    {
                        int o = 0;
                        int maxo = (int)Distance(Vector2.Zero, offset);
                        Vector2 offs2 = offset;
                        offs2.Normalize();
                        offset = Vector2.Zero;
                        while (o < maxo)
                        {
                            if (wallhit)
                                break;
                            o += 2;
                            offset += offs2 * 2;
                            if (TerrainCheckCamera(position + offset))
                            {
                                wallhit = true;
                                float angle = Main.GetWallAngle(position + offset, 10);
                                float angledest = (float)Math.Atan2(speed.Y, speed.X);
                                // This expression reduces to 2·angle − go + pi, which mirrors the
                                // heading about the wall angle. targetangle is rotated by the same
                                // amount, so the children keep their bearing relative to the new
                                // direction.
                                angledest = (float)(.5 * (-2 * go + 4 * angle + Math.PI) + Math.PI * .5);
                                targetangle += angledest - go;
                                go = angledest;
                                // The endpoint is pushed 5 pixels along the new heading so the
                                // next segment does not start inside the wall. While fewer than
                                // two bounces have happened, each bounce also adds 400 to the
                                // remaining budget.
                                offset += Main.AngleToVector(go) * 5;
                                if (numbounces < 2)
                                    targetdistance += 400;
                            }
                        }
                    }
                }
                // A non-root segment whose budget is used up removes itself before it spawns
                // anything, which ends that branch. The root is never removed here.
                if (targetdistance <= 0 && !isroot)
                {
                    delete = true;
                    return;
                }
                // Children are spawned only if this segment's endpoint is clear of terrain, except
                // for type 4, which branches through terrain.
                if (numbranches > 0)
                {
                    if (!TerrainCheckCamera(position + offset) || lightningtype == 4)
                    {
                        // The root always spawns 3 children and type 0 always spawns 1. Every
                        // other segment spawns the count returned by rand.Next(1, 3).
                        int range = rand.Next(1, 3);
                        if (isroot)
                            range = 3;
                        if (lightningtype == 0)
                            range = 1;
                        for (int q = 0; q < range; q++)
                        {
                            int newbranch = 1;
                            if (IsUnderWater(position + offset) && rand.Next(0, 3) == 0)
                                newbranch = 2;
                            // Only the main line keeps the full depth, getting numbranches − 1;
                            // the root has two such children. Side children get 1, or 2 with a
                            // one-in-three chance under water. For example, a root with 4 branches
                            // spawns two children with 3 and one with 1 or 2.
                            if (q == 0 || (isroot && q == 1))
                                newbranch = numbranches - 1;
                            // Each child starts at this segment's endpoint, gets depth + 1, and
                            // inherits the reduced budget. Its bounce count goes up by one if this
                            // segment hit a wall.
                            new SavantInstantLightning(type, fulltype, damage, position + offset, targetangle, maxangle, newbranch, targetdistance, false, shotID, depth + 1, wallhit ? numbounces + 1 : numbounces);
                        }
                    }
                }

                // From here on, both fields take new meanings: the segment's actual heading and
                // length, which Update uses to rebuild offset. On the root both are 0.
                targetangle = go;
                targetdistance = dist;
            }

            /// <summary>
            /// Counts down to 0 while the segment waits to appear. After that it keeps going
            /// negative, and that negative value measures how long the segment has been active.
            /// </summary>
            int delay = 1;
            /// <summary>
            /// Runs in three phases: it waits while delay is positive, spawns visuals and acts on
            /// conveyors once at delay 0, and damages while delay is negative. The root does
            /// nothing at delay 0 and removes itself on its next update.
            /// </summary>
            public override void Update()
            {
                if (lightningtype == 0 || lightningtype == 9)
                    piercedefense = true;
                if (delay > 0)
                {
                    delay--;
                    return;
                }
                if (delay == 0)
                {
                    rand.Next(brickheight, 180);
                    if (!isroot)
                    {
                        // Rebuilds the segment vector from the heading and length that the
                        // constructor stored.
                        offset = AngleToVector(targetangle) * targetdistance;

                        // Any type-4 special object whose conveyordirection has a magnitude of 1
                        // or 2 and that this segment crosses gets its direction set to ±3, keeping
                        // its sign. The while loop shifts the object's endpoints right by
                        // playwidth until they are no longer both left of the whole segment, so
                        // crossings still register across the horizontal wrap.
                        for (int i = 0; i < specialobjects.Count(); i++)
                        {
                            if (specialobjects[i].type == 4 && specialobjects[i].conveyordirection != 0 && Math.Abs(specialobjects[i].conveyordirection) < 3)
                            {
                                Vector2 pos1 = new Vector2((float)(specialobjects[i].pos1.X + camera - playwidth), (float)specialobjects[i].pos1.Y);
                                Vector2 pos2 = new Vector2((float)(specialobjects[i].pos2.X + camera - playwidth), (float)specialobjects[i].pos2.Y);
                                while (pos1.X < position.X && pos2.X < position.X && pos1.X < position.X + offset.X && pos2.X < position.X + offset.X)
                                {
                                    pos1.X += playwidth;
                                    pos2.X += playwidth;
                                }
                                if (LineSegmentIntersection(position, position + offset, pos1, pos2))
                                {
                                    specialobjects[i].conveyordirection = Math.Sign(specialobjects[i].conveyordirection) * 3;
                                }
                            }
                        }

                        ParticleSp p;
                        if (lightningtype != 9)
                        {
                            p = new ParticleSp(ParticleSpType.Lightning);
                            p.deletespeed = 0.05f;
                        }
                        else
                        {
                            p = new ParticleSp(ParticleSpType.Laser);
                            p.particlepercent = 0;
                            p.laserwidth *= 0.3f;
                            p.deletespeed = 0.025f;
                            // The sprite stretches with the segment's length, which is divided by
                            // 300; for example, a 150-pixel segment gives a width scale of 0.5.
                            float width = Distance(Vector2.Zero, offset) / 300;
                            Particle part = new Particle(position + offset / 2, Vector2.Zero, 5, 5, 5, Color.Pink, Color.Black, 0, 10, new Vector2(width, 0.2f), new Vector2(width, 0), AngleTo(Vector2.Zero, offset));
                            part.rect = new Rectangle(1 + rand.Next(0, 5) * 128, 65, 126, 62);
                        }
                        p.position = position;
                        p.position2 = p.position + offset;
                        if (lightningtype == 9)
                        {
                            // For type 9, move1 and move2 are length-2 vectors whose angle is the
                            // sum of each endpoint's coordinates. This gives each end a drift that
                            // depends only on its position. The negative-delay phase applies this
                            // drift every frame.
                            move1 = Main.AngleToVector(p.position.X + p.position.Y) * 2;
                            move2 = Main.AngleToVector(p.position2.X + p.position2.Y) * 2;
                            p.speed = move1;
                            p.speed2 = move2;
                        }
                        p.deletetime = 1;
                        p.laserwidth *= 2;
                        if (lightningtype != 9)
                        {
                            p.deletespeed *= 2;
                            p.customlasercolor = true;
                            // For type 8, the red channel grows with bounces because the float
                            // cast happens before the division: 0 bounces gives 0, 1 gives 0.5,
                            // and 2 or more give 1.
                            if (lightningtype == 8)
                                p.colortarget = new Color(MathHelper.Clamp((float)(numbounces) / 2, 0, 1), 0, 0);
                            else if (lightningtype == 4)
                                p.colortarget = new Color((byte)255, (byte)255, (byte)0);
                            else if (lightningtype == 0)
                            {
                                if (rand.Next(0, 2) == 0)
                                    p.colortarget = new Color((byte)255, (byte)128, (byte)0);
                                else
                                    p.colortarget = new Color((byte)0, (byte)128, (byte)255);
                            }
                            else if (lightningtype == 2)
                                p.colortarget = new Color((byte)0, (byte)255, (byte)255);
                            else if (lightningtype == 3)
                                p.colortarget = new Color((byte)0, (byte)255, (byte)0);
                            else if (lightningtype == 7)
                                p.colortarget = new Color((byte)0, (byte)0, (byte)255);
                            else if (lightningtype == 8)
                                p.colortarget = new Color((byte)255, (byte)0, (byte)0);
                            else
                                p.colortarget = Color.Black;
                        }
                        p.wrap = true;
                        if (lightningtype != 9)
                        {
                            // The wider glow particles created next use this width multiplier,
                            // which is 5 unless type 8 changes it.
                            float draw = 5;
                            if (lightningtype == 8)
                                draw = MathHelper.Lerp(MathHelper.Clamp((float)(numbounces / 2), 0, 1), 1, 5);
                            ParticleSp p2 = new ParticleSp(ParticleSpType.Lightning);
                            p2.position = p.position;
                            p2.position2 = p.position2;
                            p2.colortarget = p.colortarget;
                            p2.deletetime = 5;
                            p2.deletespeed = 1;
                            p2.laserwidth *= draw;
                            // The first glow spans the whole segment and moves by one fifth of
                            // that span per frame. The second starts collapsed at the start point
                            // and moves by 0.2 of the span per frame.
                            p2.speed = (p.position2 - p.position) / p2.deletetime;
                            p2 = new ParticleSp(ParticleSpType.Lightning);
                            p2.position = p.position;
                            p2.position2 = p.position;
                            p2.colortarget = p.colortarget;
                            p2.deletetime = 1;
                            p2.deletespeed = 0.2f;
                            p2.laserwidth *= draw;
                            p2.speed = (p.position2 - p.position) * p2.deletespeed;
                            if (lightningtype == 2)
                            {
                                p2 = new ParticleSp(ParticleSpType.PlasmaWind);
                                p2.position = p.position;
                                p2.position2 = p.position2;
                                p2.colortarget = Color.Aqua;
                                p2.deletetime = 1;
                                p2.deletespeed = 1f / 3;
                                p2.laserwidth *= 10;
                            }
                        }
                    }
                }
                else if (!isroot)
                {
                    // Damage phase: the active part grows from the start toward the tip over
                    // divider frames. At delay −1, percent is 0.1; at −10 it is 1.0. At −11 the
                    // segment is deleted, after that frame's damage.
                    int divider = 10;


                    if (lightningtype == 9)
                        divider = 40;
                    float percent = (float)-delay / divider;
                    Vector2 thisoffset = offset * percent;
                    // orth is the unit direction along the segment. It is used both to place the
                    // damage probes and as the shot speed that CollisionRadiusEnemy can read.
                    Vector2 orth = AngleToVector(AngleTo(Vector2.Zero, offset));
                    speed = orth;
                    // A drifting type-9 segment recomputes its length from its moved offset. It
                    // deletes itself once its start or its current tip enters terrain.
                    if (move1 != Vector2.Zero || move2 != Vector2.Zero)
                    {
                        targetdistance = Distance(Vector2.Zero, offset);
                        if (TerrainCheckCamera(position) || TerrainCheckCamera(position + thisoffset))
                            delete = true;
                    }
                    float length = targetdistance * percent;
                    speed = orth * 4;
                    // Probes are placed every 30 pixels, moving back from the current tip toward
                    // the start. For example, a length of 80 probes at 80, 50 and 20. Each probe
                    // also adds its tags to collisioninfo first.
                    while (length > 0)
                    {
                        collisioninfo.Add("electric:" + 1);
                        if (lightningtype == 9)
                            collisioninfo.Add("plasma:" + 1);
                        CollisionRadiusEnemy(position + orth * length, radius, damage, shotid, new int[0], lightningtype == 9);
                        length -= 30;
                    }
                    // Flags for the sparkle effect: the segment's own type, 0 always, and 5 unless
                    // the type is 6 or 9. lightningtype must be below 10, or indexing this array
                    // fails.
                    bool[] tetratypes = new bool[10];
                    if (lightningtype >= 0)
                        tetratypes[lightningtype] = true;
                    tetratypes[0] = true;
                    if (lightningtype != 6 && lightningtype != 9)
                        tetratypes[5] = true;
                    Color c = Color.Yellow;
                    if (tetratypes[2])
                        c = Color.White;
                    if (tetratypes[8])
                    {
                        if (rand.Next(0, 2) == 0)
                            c = new Color((byte)255, (byte)200, (byte)128);
                        else
                            c = new Color((byte)128, (byte)200, (byte)255);
                    }
                    // No sparkles are drawn for type 9, and type 2 shows them only after at least
                    // one bounce.
                    if (lightningtype != 9 && (lightningtype != 2 || numbounces > 0))
                        AddSparklesSavant(position + thisoffset, new int[] { lightningtype }, lightningtype >= 0 ? 2 : 1, rand.Next(0, 6), 1, tetratypes, c);
                    speed = Vector2.Zero;
                    // Moving position by move1 and offset by move2 − move1 moves the start by
                    // move1 and the tip by move2.
                    position += move1;
                    offset += move2 - move1;
                    if (delay < -divider)
                        delete = true;
                }
                else
                    delete = true;
                delay--;
            }
            /// <summary>
            /// Hitting something other than an enemy ends the segment, except for type 4, which
            /// passes through.
            /// </summary>
            public override void Collision(bool isenemy)
            {
                if (!isenemy && lightningtype != 4)
                    delete = true;
            }
        }



        /// <summary>
        /// Thrown hat that gets its speed from the constructor. It waits falldelay frames, then
        /// falls, spins, rebounds off terrain, and fades out after its lifetime.
        /// </summary>
        public class SavantHat : PlayerShot {
            public SavantHat(Vector2 position, Vector2 speed, float angle, float anglespeed, int falldelay, int graphic)
            {
                Init();
                this.position = position;
                this.speed = speed;
                this.falldelay = falldelay;
                this.angle = angle;
                this.anglespeed = anglespeed;
                this.graphicid = graphic;
            }
            int falldelay;
            public override void Update()
            {
                // When the squared speed is above 4, meaning faster than 2 pixels per frame, it
                // uses the base update. Slower hats just add speed to position.
                if (Main.DistanceSq(speed, Vector2.Zero) > 4)
                    base.Update();
                else
                    position += speed;
                if (falldelay > 0)
                    falldelay--;
                else
                {
                    angle += anglespeed;
                    speed.Y += 0.1f;
                    Vector2 sum = Vector2.Zero;
                    int num = 0;
                    // Samples points every 2 pixels over the hat's rotated box. With 39×25, that
                    // is x from −19 to 19 and y from −12 to 12. It then averages the offsets that
                    // lie in terrain to find where the contact is.
                    for (int x = -width/2; x <= width / 2; x+=2)
                    {
                        for (int y = -height / 2; y <= height / 2; y+=2)
                        {
                            Vector2 offsetorig = new Vector2(x, y);
                            Vector2 offsetrotated = RotateVectorAroundPoint(offsetorig, Vector2.Zero, angle);
                            if (TerrainCheckCamera(position + offsetrotated))
                            {
                                sum += offsetrotated;
                                num++;
                            }
                        }
                    }
                    if (num > 0)
                    {
                        Vector2 center = sum / num;
                        Vector2 speedold = speed;
                        // The new direction points away from the contact centre and keeps 0.999 of
                        // the old speed. The result is 70% of the way toward it, so a contact
                        // directly below turns the speed mostly upward.
                        Vector2 normaldirection = AngleToVector(AngleTo(center, Vector2.Zero)) * Distance(Vector2.Zero, speedold) * 0.999f;
                        speed = Vector2.Lerp(speedold, normaldirection, 0.7f);
                        // Contact to one side spins the hat; for example, center.X of 10 gives an
                        // impulse of −0.5. The blend favours that impulse as speed nears 10. A
                        // slow hat gets a spin of −|sin angle|/30 instead, which is 0 when angle
                        // is a multiple of pi.
                        float angleimpulse = center.X / -20;
                        anglespeed = MathHelper.Lerp((float)Math.Abs(Math.Sin(angle)) / -30, angleimpulse, MathHelper.Clamp(Distance(Vector2.Zero, speed) / 10, 0, 1));
                    }

                    // The lifetime of 1200 frames only counts down after falldelay ends. The sound
                    // plays 10 frames before removal, which is when Draw starts shrinking the hat.
                    timeuntildelete--;
                    if(timeuntildelete == 10)
                        Sound.Play("teleport", 0.5f, 1, true, position);
                    if (timeuntildelete <= 0)
                        delete = true;
                }
                timer = 300;
            }
            /// <summary>
            /// When it hits an enemy, the hat pops upward with a random sideways push and spin, and
            /// raises the all-time record if this hat has hit more enemies. Clearing delete last
            /// keeps the hat alive after any collision, including anything base.Collision set.
            /// </summary>
            public override void Collision(bool isenemy)
            {
                if (isenemy)
                {
                    speed.Y = -2;
                    speed.X = RandUnit() * 2;
                    anglespeed = RandUnit() * 0.06f;
                    numenemieshit++;
                    if (numenemieshit > Scoring.mostenemieshitbyhat)
                        Scoring.mostenemieshitbyhat = numenemieshit;
                }
                if (isenemy)
                    base.Collision(isenemy);
                delete = false;
            }
            int numenemieshit;
            int timeuntildelete = 1200;
            int width = 39;
            int height = 25;
            public override void Draw(SpriteBatch spriteBatch, Texture2D shotgraphics, Matrix cameraMatrix, Effect effect3d)
            {
                int graphic2 = 2;
                Rectangle sectionofsheet = new Rectangle(422, 388, 54, 32);
                // Stays 0 until 10 frames remain, then rises to 1. At 5 frames left it is 0.5,
                // which scales the sprite to (0.5, 3.5), narrowing and stretching it.
                float disappearpercent = 1 - MathHelper.Clamp(timeuntildelete / 10f, 0, 1);
                {
                    Effect savantEffect = Main.savantEffect;
                    if (Cheats.Active(Cheat.SavantOutfit))
                        savantEffect = Main.savantEffectCustom;
                    // Extra textures are bound to slots 1 and 2 for the effect and cleared after
                    // spriteBatch.End, so later draws do not sample them.
                    device.Textures[1] = savantgraphics2[graphic2];
                    device.Textures[2] = (Texture2D)savantshirt;
                    savantEffect.Parameters["alltexturepercent"].SetValue(0);
                    savantEffect.Parameters["offset"].SetValue((position - new Vector2(sectionofsheet.X * -1, sectionofsheet.Y)) / savantgraphics[0].Width + new Vector2(10, 10));
                    // graphicid indexes an 8-wide grid; for example, 11 selects column 3, row 1.
                    savantEffect.Parameters["texnum"].SetValue(new Vector2(graphicid % 8, graphicid / 8));
                    // Mirrors the sprite whenever the hat's angle points left, meaning its cosine
                    // is negative.
                    savantEffect.Parameters["directionmult"].SetValue(Math.Cos(angle) < 0 ? -1 : 1);
                    savantEffect.Parameters["fire"].SetValue(0);
                    savantEffect.Parameters["animation"].SetValue(0);
                    savantEffect.Parameters["hixantpercent"].SetValue(hixantpercent + disappearpercent - silhouettepercent * 2);
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameraMatrix);
                    savantEffect.Begin();
                    savantEffect.CurrentTechnique.Passes[0].Begin();
                    spriteBatch.Draw(savantgraphics[graphic2],
                    position,
                    sectionofsheet, Color.White, angle,
                    new Vector2(sectionofsheet.Width / 2, sectionofsheet.Height / 2 + 0), new Vector2(1 - disappearpercent, 1 + disappearpercent * 5), 0, 0);
                    savantEffect.CurrentTechnique.Passes[0].End();
                    savantEffect.End();


                    spriteBatch.End();
                    device.Textures[1] = null;
                    device.Textures[2] = null;
                }

            }
            float anglespeed;

            int graphicid;
        }
        public class SavantBeam : PlayerShot {
            /// <summary>
            /// Sets super, which Init reads, so this must run before Init for the large-laser mode
            /// to be chosen.
            /// </summary>
            public override void SetShotDelay()
            {
                SetCooldown(14);
                if (player.Powerup(9) || Cheats.Active(Cheat.Buster))
                {
                    player.shotdelay = 23;
                    super = true;
                }
            }
            public override void Init()
            {
                // Super mode replaces this shot with a piercing ReallyBigLaser, shakes the screen,
                // and spends 1/35 of powerup 9's full time per shot, never letting it go below
                // zero.
                if (super)
                {
                    originalshottypes = new int[] { };
                    base.Init();
                    delete = true;
                    new ReallyBigLaser(position, AngleToVector(angle) * 12, null, true) { maxtime = 40, isPlayerControlled = true, reflectdamage = 20, piercing = true }.shottypes = new int[] { 10 };
                    ShakeScreen(20, 10);
                    player.powerups[9] -= (int)(Items.poweruptimes[9] / 35f);
                    if (player.powerups[9] < 0)
                        player.powerups[9] = 0;
                }
                else if (player.weapon[0] == 18 || player.weapon[1] == 18 || player.weapon[2] == 18)
                {
                    base.Init();
                    delete = true;
                    // Fires 2·numsections + 1 shots 0.3 rad apart. An astral level of 1 gives one
                    // shot, and level 3 gives five. A level of 0 makes numsections −1, so no shots
                    // are fired.
                    int numsections = player.astrallevels[3] - 1;
                    if(numsections == 0)
                        Sound.Play("lasernew2", 1, RandUnit() * 0.1f + 0.25f, true, position);
                    else
                    {
                        Sound.Play("shot3", 1, 1, true, position);
                        Sound.Play("lasernew2", 1, RandUnit() * 0.1f, true, position);
                    }
                        
                    for (int i = -numsections; i <= numsections; i++)
                    {
                        // Blue fades with distance from the centre of the fan: 1 for the middle
                        // shot, 0.5 next to it, 0 two steps out.
                        Color drawcolor = new Color(1, 0, 1 - (float)Math.Abs(i) / 2);
                        VirsShot v = new VirsShot(position, RotateVectorAroundPoint(new Vector2(1, RandUnit() * 0.05f) * 7, Vector2.Zero, i * 0.3f + angle), drawcolor, 5, 5, null);
                        v.Init();
                        v.isPlayerControlled = true;
                        v.reflectdamage = 4;
                        v.knockback = 0.3f;
                        v.shotid = shotid;
                    }
                    position.Y = -1000 + cameray;
                    // Ammo is used only when no ArikanD or ArikanS enemy exists. The slot search
                    // always finds weapon 18, because this branch is only entered when one of
                    // slots 0–2 holds it.
                    bool hasarikan = true;
                    for (int i = 0; i < enemies.Count(); i++)
                    {
                        if (enemies[i] is ArikanD || enemies[i] is ArikanS)
                        {
                            hasarikan = false;
                        }
                    }
                    if (hasarikan)
                    {
                        int found = 0;
                        while (player.weapon[found] != 18)
                        {
                            found++;
                        }
                        UseAmmo(player, found, 1);
                    }

                }
                else
                {
                    // Plain mode: a 4-damage bolt with up to ±0.025 rad of random aim jitter. It
                    // starts its animation at a random frame from 0 to 11.
                    originalshottypes = new int[] { 10 };
                    base.Init();
                    Sound.Play("lasernew3", 0.8f, 0.4f + (float)rand.NextDouble() * 0.4f);
                    damage = 4;
                    speedmagnitude = 8;
                    angle += (((float)rand.NextDouble() - 0.5f) * 0.05f);
                    speedraw = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
                    bluractive = true;
                    scale2 = Vector2.One * 0.65f;
                    gtimer = rand.Next(0, 12);
                    // The animation row is 128 + 16·(gtimer/3 % 4); for example, gtimer 7 gives 2,
                    // which selects row 160. graphic2 uses the matching row 64 pixels lower.
                    graphic = new Rectangle(96, 128 + 16 * (gtimer / 3 % 4), 32, 16);
                    graphic2 = graphic;
                    graphic2.Y += 64;
                    color = new Color(200, 255, 200);
                }
            }
            int gtimer;
            public override void Update()
            {
                // Moves to the next of four sprite rows every 3 frames and repeats every 12.
                if (gtimer % 3 == 0)
                {
                    graphic.Y = 128 + 16 * (gtimer / 3 % 4);
                    graphic2.Y = graphic.Y + 64;
                }
                gtimer++;
                // Speed is rebuilt from the direction and magnitude every frame, plus xspeedadd,
                // before base.Update runs. Changes made to speed elsewhere therefore do not carry
                // over.
                speed = speedraw * speedmagnitude;
                speed.X += xspeedadd;
                Particle p = new Particle(position + AngleToVector(RandAngle()) * 4, Vector2.Zero, 100, 0.2f, 0.2f, color, Color.TransparentWhite, 0f, 15, Vector2.One, Vector2.One, 0f);
                base.Update();
            }
            float speedmagnitude;
            float xspeedadd;
            Vector2 speedraw;
            bool super;
        }

        public partial class SavantKick : PlayerShot {
            /// <summary>
            /// Moves the rectangle by whole playwidths until its centre lies between 0 and
            /// playwidth; for example, a centre at −10 with playwidth 800 ends at 790. Mission mode
            /// skips all wrapping, and vertical wrapping also requires loopvertically.
            /// </summary>
            public SavantKick(Rectangle r, bool damagestuff, int expand, bool silent = false)
            {
                rect = r;
                while (rect.Center.X < 0)
                {
                    if (Main.gamemode == GameMode.Mission)
                        break;
                    rect.X += playwidth;
                }
                while (rect.Center.X > playwidth)
                {
                    if (Main.gamemode == GameMode.Mission)
                        break;
                    rect.X -= playwidth;
                }
                while (rect.Center.Y < cameray && Main.gamemode != GameMode.Mission)
                {
                    if (loopvertically)
                        rect.Y += playheight;
                    else
                        break;
                }
                while (rect.Center.Y > playheight + cameray && !(Main.gamemode == GameMode.Mission) && loopvertically)
                    rect.Y -= playheight;
                createWindow = false;
                piercebarriers = true;
                piercedefense = true;
                deletewhenoffscreen = false;
                timeslowimmune = true;
                setTexture = true;
                framesuntilshot = 0;
                this.damagestuff = damagestuff;
                this.expand = expand;
                this.silent = silent;
                // With powerup 0, a damaging kick grows by 30 on every side, making it 60 pixels
                // wider and taller.
                if (Main.player.Powerup(0))
                {
                    if (damagestuff)
                    {
                        rect.Inflate(30, 30);
                    }
                }

            }
            public static bool setTexture;
            public Texture2D texture;
            public Rectangle rect;
            public int frame;
            public bool damagestuff;
            public int expand;
            bool silent;
            public bool isMelee;
            public override void SetShotDelay()
            {
            }
            public override void Init()
            {
            }
            public override void Update()
            {
                // All effects happen once, on the fourth update, because frame starts at 0 and is
                // incremented afterwards. Kicks created with damagestuff false only beep.
                if (frame == 3 && damagestuff)
                {
                    Sound.Play("shot1", 1, -0.5f);
                    Rectangle newrect = rect;
                    newrect.X += (int)position.X;
                    Vector2 middle = new Vector2(newrect.Center.X, newrect.Center.Y);
                    DestroyTerrainBox(Vector2.Zero, newrect);
                    // A melee kick also clears a second box, shrunk by 8 on every side and centred
                    // halfway toward the player, so the gap between the player and the kick is
                    // opened up too.
                    if(isMelee)
                    {
                        Vector2 middle2 = Vector2.Lerp(middle, player.positioncenter(), 0.5f);
                        Rectangle newrect2 = newrect;
                        newrect2.X += (int)(middle2.X - middle.X);
                        newrect2.Y += (int)(middle2.Y - middle.Y);
                        newrect2.Inflate(-8, -8);
                        DestroyTerrainBox(Vector2.Zero, newrect2);
                    }
                    // Enemies are tested against a box 5 pixels smaller on every side than the
                    // terrain box. They are knocked back along the direction from the player to
                    // the kick.
                    newrect.Inflate(-5, -5);
                    collisioninfo.Add("kick:" + 1);
                    Vector2 kickangle = AngleToVector(AngleTo(player.positioncenter(), new Vector2(rect.Center.X, rect.Center.Y)));
                    // Powerup 0 raises damage from 4 to 10, adds the electric tag and an
                    // explosion, and outlines the box with four lightning edges.
                    if (Main.player.Powerup(0))
                    {
                        collisioninfo.Add("electric:" + 1);
                        CollisionAABBEnemy(newrect, 10, shotid, new int[] { (int)ShotType.allenemies }, true, 1, true, 2, kickangle);
                        Sound.Play("shot1", 1, -0.8f);
                        Sound.Play("zap", 0.5f, 0.8f);
                        Sound.Play("explode", 0.5f, -0.1f);
                        CheckIfExplosionCreatesLavaPillar(middle + new Vector2(0, 30));
                        BigExplosion(middle, 20, 0.3f, 0.5f, Color.Red);
                        Vector2 tl = new Vector2(newrect.Left, newrect.Top);
                        Vector2 tr = new Vector2(newrect.Right, newrect.Top);
                        Vector2 bl = new Vector2(newrect.Left, newrect.Bottom);
                        Vector2 br = new Vector2(newrect.Right, newrect.Bottom);
                        for (int i = 0; i < 4; i++)
                        {
                            var p = new ParticleSp(ParticleSpType.Lightning);
                            if (i == 0)
                            {
                                p.position = tl;
                                p.position2 = tr;
                            }
                            if (i == 1)
                            {
                                p.position = bl;
                                p.position2 = br;
                            }
                            if (i == 2)
                            {
                                p.position = tl;
                                p.position2 = bl;
                            }
                            if (i == 3)
                            {
                                p.position = tr;
                                p.position2 = br;
                            }
                            p.laserwidth *= 5;
                            p.colortarget = new Color(0f, 1f, 1f);
                            p.deletetime = 5;
                        }
                        for (int i = 0; i < 10; i++)
                        {
                            Vector2 dir = new Vector2(1, (float)rand.NextDouble());
                            Particle boom = new Particle(middle, Vector2.Zero, 3, 0, (float)rand.NextDouble() * 4 + 4, Color.Lerp(Color.White, Color.Red, (float)rand.NextDouble()), Color.Black, 0, rand.Next(5, 10), dir, dir, RandAngle());
                        }
                    }
                    else
                        CollisionAABBEnemy(newrect, 4, shotid, new int[] { (int)ShotType.allenemies }, true, 1, true, 1, kickangle);
                    for (int i = 0; i < 4; i++)
                    {
                        // Breaks platforms at four points 20 pixels from the centre, at 45°, 135°,
                        // 225° and 315°, with a stronger setting under powerup 0.
                        Main.DestroyPlatforms(35, middle + AngleToVector(MathHelper.ToRadians(45 + i * 90)) * 20, Main.player.Powerup(0) ? 2 : 1, false);
                    }
                    collisioninfo.Add("delete:" + 1);
                    // The Reflector cheat changes three of the flags passed when clearing shots
                    // inside the kick's box.
                    if (Cheats.Active(Cheat.Reflector))
                        DeleteShotsInRectangle(rect, false, true, true, false, true);
                    else
                        DeleteShotsInRectangle(rect, false, false, false, false, true);
                }
                // Beeps every 4 frames for the first 40. The volume fades linearly from 0.35, so
                // frame 20 plays at 0.175, and the pitch follows GetWidth and sin(frame).
                if (frame % 4 == 0 && frame < 40 && !silent)
                    Sound.Play("beep2", (1 - frame / 40f) * 0.35f, GetWidth() * 0.5f + (float)Math.Sin(frame) * 0.5f);
                positionabsolute = new Vector2((float)(rect.Center.X - camera), (float)(rect.Center.Y));
                frame++;
                // The kick lasts 101 updates and then removes itself.
                if (frame > 100)
                    delete = true;
            }
            /// <summary>
            /// Returns the cosine of Pi2 times frame/40; for example, frame 20 gives cos(Pi2 ·
            /// 0.5).
            /// </summary>
            private float GetWidth()
            {
                float percent = frame / 40f;
                return (float)Math.Cos(Pi2 * percent);

            }
        }
    }
}
