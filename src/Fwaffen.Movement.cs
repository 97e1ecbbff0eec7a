/*
 * Moves and draws a gravity-bound walking enemy whose body, two feet and a puff on top are tested
 * against terrain as rings of points each step. MoveIncrement rebuilds those rings from position,
 * angle and fatpercent. It pushes the body out of terrain, and when the puff touches terrain or a
 * flagged platform slot it shrinks fluffcollisionsize and bounces the enemy away. It then drives
 * the body along any surface the feet touch. hitplatforms and platformCollisionPoint persist
 * between calls: while gravity points down, slots 0 and 1 are the feet and slots from 2 on are the
 * puff, and hitplatforms is cleared at the end of each step. SetOptionNum sets the gravity and
 * traveldirection that movement, drawing and the editor preview all read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Color = Microsoft.Xna.Framework.Graphics.Color;
namespace kitty
{
    public partial class Main
    {
        public partial class Fwaffen : Enemy
        {
            /// <summary>
            /// Advances one physics step. The order matters: terrain push-outs move position before
            /// the feet measure contact, wall time is counted before foot contact sets collided,
            /// and speed is applied only after drive and gravity have changed it.
            /// </summary>
            void MoveIncrement()
            {
                collided = false;
                int numcollisionpoints = 8;
                int numbodypoints = 16;
                int numfluffpoints = 16;
                // Foot centres sit 13 units either side of the middle and 16 below it, turned with
                // the body. The puff centre sits 45 units above, plus 15 more per unit of
                // fatpercent.
                Vector2 footoffset = Main.RotateVectorAroundPoint(new Vector2(-13f, 16f), Vector2.Zero, angle);
                Vector2 secondfootoffset = Main.RotateVectorAroundPoint(new Vector2(13f, 16f), Vector2.Zero, angle);
                Vector2 fluffoffset = Main.RotateVectorAroundPoint(new Vector2(0f, -45f - fatpercent * 15f), Vector2.Zero, angle);
                List<Vector2> footpoints = new List<Vector2>(numcollisionpoints);
                List<Vector2> secondfootpoints = new List<Vector2>(numcollisionpoints);
                List<Vector2> bodypoints = new List<Vector2>(numbodypoints);
                List<Vector2> fluffpoints = new List<Vector2>(numfluffpoints);
                for (int i = 0; i < numcollisionpoints; i++)
                {
                    // Each ring spaces its points 2π/count apart; for the 8 foot points that is
                    // 45°, on a radius of 8 around the foot centre.
                    footpoints.Add(position + footoffset + Main.RotateVectorAroundPoint(Main.AngleToVector((float)i * 3.14159274f * 2f / (float)numcollisionpoints) * 8f, Vector2.Zero, angle));
                }
                for (int j = 0; j < numcollisionpoints; j++)
                {
                    secondfootpoints.Add(position + secondfootoffset + Main.RotateVectorAroundPoint(Main.AngleToVector((float)j * 3.14159274f * 2f / (float)numcollisionpoints) * 8f, Vector2.Zero, angle));
                }
                for (int k = 0; k < numbodypoints; k++)
                {
                    // The body ring has radius 18 around a centre 7 units above position. Rotating
                    // the sum gives the same result as rotating both parts.
                    bodypoints.Add(position + Main.RotateVectorAroundPoint(new Vector2(0f, -7f) + Main.AngleToVector((float)k * 3.14159274f * 2f / (float)numbodypoints) * new Vector2(18f, 18f), Vector2.Zero, angle));
                }
                for (int j = 0; j < numfluffpoints; j++)
                {
                    // The puff ring radius is 25 scaled by fluffcollisionsize and by 1 +
                    // fatpercent/2, e.g. 25 × 0.5 × 1.5 = 18.75 at half size with fatpercent 1.
                    fluffpoints.Add(position + fluffoffset + Main.RotateVectorAroundPoint(Main.AngleToVector((float)j * 3.14159274f * 2f / (float)numfluffpoints) * 25f * fluffcollisionsize * (1f + fatpercent * 0.5f), Vector2.Zero, angle));
                }
                // Platform points exist only while gravity has a positive Y. They are two
                // foot-bottom points, each 8 below its foot centre, then the 16 puff points, all
                // relative to position, and platformAdjustYpos is true only for the feet. With any
                // other gravity the array is empty.
                if (gravity.Y > 0f)
                {
                    platformCollisionPoint = new Vector2[2 + numfluffpoints];
                    platformAdjustYpos = new bool[2 + numfluffpoints];
                    platformCollisionPoint[0] = footoffset + new Vector2(0f, 8f);
                    platformCollisionPoint[1] = secondfootoffset + new Vector2(0f, 8f);
                    platformAdjustYpos[0] = true;
                    platformAdjustYpos[1] = true;
                    for (int j = 0; j < numfluffpoints; j++)
                    {
                        platformCollisionPoint[2 + j] = fluffpoints[j] - position;
                        platformAdjustYpos[2 + j] = false;
                    }
                }
                else
                {
                    platformCollisionPoint = new Vector2[0];
                }
                // hitplatforms is created zero-filled on the first step. Later steps reuse the
                // array cleared at the end of the previous call, so its size follows the previous
                // step's point list.
                if (hitplatforms == null)
                {
                    hitplatforms = new float[platformCollisionPoint.Length];
                    for (int j = 0; j < hitplatforms.Length; j++)
                    {
                        hitplatforms[j] = 0f;
                    }
                }
                // With displayhitboxes set, every point is shown as a short-lived particle: cyan
                // foot centres, red foot rings, blue body and yellow puff.
                if (displayhitboxes)
                {
                    new Particle(position + footoffset, Vector2.Zero, 5, 0.09f, 0f, Color.Cyan, Color.Cyan, 0f, 2, 4);
                    new Particle(position + secondfootoffset, Vector2.Zero, 5, 0.09f, 0f, Color.Cyan, Color.Cyan, 0f, 2, 4);
                    for (int l = 0; l < footpoints.Count<Vector2>(); l++)
                    {
                        new Particle(footpoints[l], Vector2.Zero, 5, 0.05f, 0f, Color.Red, Color.Red, 0f, 2, 4);
                    }
                    for (int m = 0; m < secondfootpoints.Count<Vector2>(); m++)
                    {
                        new Particle(secondfootpoints[m], Vector2.Zero, 5, 0.05f, 0f, Color.Red, Color.Red, 0f, 2, 4);
                    }
                    for (int n = 0; n < bodypoints.Count<Vector2>(); n++)
                    {
                        new Particle(bodypoints[n], Vector2.Zero, 5, 0.05f, 0f, Color.Blue, Color.Blue, 0f, 2, 4);
                    }
                    for (int fluffindex = 0; fluffindex < fluffpoints.Count<Vector2>(); fluffindex++)
                    {
                        new Particle(fluffpoints[fluffindex], Vector2.Zero, 5, 0.05f, 0f, Color.Yellow, Color.Yellow, 0f, 2, 4);
                    }
                }
                // uprightangle is the upright angle for this gravity: downward gravity (0,0.07) gives 0,
                // so the feet point along gravity.
                float uprightangle = Main.AngleTo(Vector2.Zero, gravity) - 1.5707964f;
                // Each body point inside terrain moves position one unit back toward the centre,
                // so a deep overlap takes several steps to resolve.
                for (int n = 0; n < bodypoints.Count<Vector2>(); n++)
                {
                    if (Main.TerrainCheckCamera(bodypoints[n]))
                    {
                        Vector2 pushdir = position - bodypoints[n];
                        pushdir.Normalize();
                        position += pushdir;
                        collided = true;
                        // When the push points against gravity, spin is nudged toward upright by
                        // the wrapped angle gap divided by 2000. A 1 radian tilt adds 0.0005 for
                        // each touching point.
                        if ((pushdir.Y < 0f && gravity.Y > 0f) || (pushdir.Y > 0f && gravity.Y < 0f) || (pushdir.X < 0f && gravity.X > 0f) || (pushdir.X > 0f && gravity.X < 0f))
                        {
                            float angletoupright = MathHelper.WrapAngle(uprightangle - angle);
                            angvel += angletoupright / 2000f;
                        }
                    }
                }
                if (collided)
                {
                    // Body contact removes 3% of speed each step.
                    speed *= 0.97f;
                }
                Vector2 fluffpush = Vector2.Zero;
                for (int n = 0; n < fluffpoints.Count<Vector2>(); n++)
                {
                    // A puff point counts as touching when it is inside terrain or its platform
                    // slot (n + 2, past the two foot slots) is non-zero. The length check covers
                    // the empty array used when gravity is not downward.
                    if (Main.TerrainCheckCamera(fluffpoints[n]) || (hitplatforms != null && hitplatforms.Length > 0 && hitplatforms[n + 2] != 0f))
                    {
                        // fluffpush sums the vectors from each touching point back to the puff
                        // centre, so it points away from the contact.
                        fluffpush += position + fluffoffset - fluffpoints[n];
                        collided = true;
                    }
                }
                if (fluffpush != Vector2.Zero)
                {
                    // Sound plays only while the puff is near full size. Each touching step halves
                    // fluffcollisionsize with a floor of 0.2 (1 → 0.5 → 0.25 → 0.2), so repeated
                    // touches are silent and use a smaller ring.
                    if (fluffcollisionsize >= 0.9f)
                    {
                        Sound.Play("blub", 0.4f * Sound.GetVolumeMultPlayerProximity(position, 150f, 700f), 1f, true, position);
                        Sound.Play("swosh", 0.9f * Sound.GetVolumeMultPlayerProximity(position, 150f, 700f), 0f, true, position);
                    }
                    fluffcollisionsize /= 2f;
                    if (fluffcollisionsize < 0.2f)
                    {
                        fluffcollisionsize = 0.2f;
                    }
                    fluffpush.Normalize();
                    // Speed moves 30% of the way toward a 3-unit bounce away from the contact, and
                    // spin moves 30% toward 0.04 in its current direction. Math.Sign(0) is 0, so
                    // zero spin would stay zero; it gets a random kick instead.
                    speed += (fluffpush * 3f - speed) * 0.3f;
                    angvel += (Math.Sign(angvel) * 0.04f - angvel) * 0.3f;
                    if (angvel == 0f)
                    {
                        angvel = RandUnit() * 0.1f;
                    }
                }
                // consecutivewalltime counts steps with body or puff contact, and at 40 the
                // walking direction reverses. Foot contact sets collided only later in the step,
                // so standing on ground does not add to it. Without contact the count falls by one
                // every 8th frame, but only while neither foot platform slot is set.
                if (collided)
                {
                    consecutivewalltime++;
                    if (consecutivewalltime == 40)
                    {
                        traveldirection = -traveldirection;
                        consecutivewalltime = 0;
                    }
                }
                else if (consecutivewalltime > 0 && frame % 8 == 0 && (hitplatforms.Length == 0 || (hitplatforms[0] == 0f && hitplatforms[1] == 0f)))
                {
                    consecutivewalltime--;
                }
                Vector2 footnormal = Vector2.Zero;
                // There are two passes, one per foot. The first uses the first foot's ring and
                // centre, which are then replaced by the second foot's for the second pass.
                for (int n = 0; n < 2; n++)
                {
                    Vector2 footpush = Vector2.Zero;
                    for (int o = 0; o < footpoints.Count<Vector2>(); o++)
                    {
                        if (Main.TerrainCheckCamera(footpoints[o]))
                        {
                            // Each foot point in terrain moves position one unit away from that
                            // point. footpush then adds the vector from the already moved foot
                            // centre to the point, so it points into the surface.
                            Vector2 towardpoint = Main.AngleToVector(Main.AngleTo(position, footpoints[o]));
                            position += towardpoint * -1f;
                            footpush += footpoints[o] - (position + footoffset);
                        }
                    }
                    if (footpush != Vector2.Zero)
                    {
                        footpush.Normalize();
                        footnormal += footpush;
                        // A touching foot eases angle a twentieth of the way toward upright, damps
                        // spin by 6% and adds 0.01 of spin: positive for the first foot, negative
                        // for the second.
                        float spinnudge;
                        if (n == 0)
                        {
                            spinnudge = 0.01f;
                        }
                        else
                        {
                            spinnudge = -0.01f;
                        }
                        angle += MathHelper.WrapAngle(uprightangle - angle) / 20f;
                        angvel *= 0.94f;
                        angvel += spinnudge;
                    }
                    footpoints = secondfootpoints;
                    footoffset = secondfootoffset;
                }
                // A set foot platform slot acts like foot contact with terrain: vertical speed is
                // damped 5%, the body lifts one unit, angle eases a fifteenth toward upright and
                // spin gets the same ±0.01 nudge. The raw platform point, which is not unit
                // length, joins footnormal and is normalized with the rest below.
                if (hitplatforms.Length > 0)
                {
                    if (hitplatforms[0] != 0f)
                    {
                        speed.Y *= 0.95f;
                        position.Y -= 1f;
                        angle += MathHelper.WrapAngle(uprightangle - angle) / 15f;
                        angvel *= 0.94f;
                        angvel += 0.01f;
                        footnormal += platformCollisionPoint[0];
                    }
                    if (hitplatforms[1] != 0f)
                    {
                        speed.Y *= 0.95f;
                        position.Y -= 1f;
                        angle += MathHelper.WrapAngle(uprightangle - angle) / 15f;
                        angvel *= 0.94f;
                        angvel -= 0.01f;
                        footnormal += platformCollisionPoint[1];
                    }
                }
                // footnormal is the summed foot-contact normal. With any foot contact the body is
                // driven along the surface at 3 units per step, twice that while burntime > 0.
                if (footnormal != Vector2.Zero)
                {
                    footnormal.Normalize();
                    speed += gravity;
                    float driveturn = -0.56f;
                    // drive is footnormal turned by 0.56π (about 101°) toward the side given by
                    // traveldirection, then scaled by 3. Since cos(0.56π) ≈ −0.19, about 0.56 of
                    // the 3 units leads away from the surface and about 2.95 run along it.
                    Vector2 drive = Main.RotateVectorAroundPoint(footnormal, Vector2.Zero, traveldirection * 3.14159274f * driveturn) * 3f;
                    if (burntime > 0)
                    {
                        drive *= 2f;
                    }
                    // Any drive component pointing along gravity is zeroed, so drive never adds
                    // motion toward the surface being walked on.
                    if (gravity.Y > 0f && drive.Y > 0f)
                    {
                        drive.Y = 0f;
                    }
                    if (gravity.Y < 0f && drive.Y < 0f)
                    {
                        drive.Y = 0f;
                    }
                    if (gravity.X > 0f && drive.X > 0f)
                    {
                        drive.X = 0f;
                    }
                    if (gravity.X < 0f && drive.X < 0f)
                    {
                        drive.X = 0f;
                    }
                    // drivematch is 1 when speed is within 1 unit of drive and 0 when they are 3
                    // or more apart. soundpercent gains between 0.05 and 0.1 per step, so a click
                    // plays every 10 to 20 grounded steps, with drivematch passed as its third
                    // argument.
                    float drivematch = MathHelper.Clamp(1.5f - Distance(speed, drive) / 2f, 0f, 1f);
                    soundpercent += MathHelper.Lerp(drivematch, 1f, 0.5f) / 10f;
                    if (soundpercent >= 1f)
                    {
                        Sound.Play("click", Sound.GetVolumeMultPlayerProximity(position, 150f, 700f), drivematch, true, position);
                        soundpercent -= 1f;
                    }
                    // Speed closes a tenth of its gap to drive. Position steps one unit along
                    // footnormal, toward the surface, to keep the feet on it. Gravity was already
                    // added once above and is added again after the move.
                    speed += (drive - speed) / 10f;
                    position += footnormal;
                    collided = true;
                }
                // Spin is capped at ±0.1 radians per step. Speed is capped at 10 units (100
                // squared) after gravity is added.
                angvel = MathHelper.Clamp(angvel, -0.1f, 0.1f);
                position += speed;
                speed += gravity;
                if (DistanceSq(Vector2.Zero, speed) > 100f)
                {
                    speed.Normalize();
                    speed *= 10f;
                }
                // A negative angle is lifted by one 2π before oldangle is taken, so that wrap is
                // not mistaken for a crossing below.
                if (angle < 0f)
                {
                    angle += 6.2831855f;
                }
                float oldangle = angle;
                angle += angvel;
                // turnoffset shifts the angle count by the gravity direction, so a full revolution
                // measured from the upright pose flips traveldirection.
                float turnoffset = Main.AngleTo(Vector2.Zero, gravity) / 3.14159274f / 2f + 0.25f;
                turnoffset = 1f - turnoffset;
                while (turnoffset < 0f)
                {
                    turnoffset += 1f;
                }
                // With downward gravity, AngleTo gives π/2 (upright angle 0), so turnoffset = 1 −
                // (0.25 + 0.25) = 0.5. The truncated count then changes as angle passes π: 3.1
                // gives (int)0.993 = 0 and 3.2 gives (int)1.009 = 1, which reverses
                // traveldirection.
                if ((int)(angle / 3.1415927f / 2f + turnoffset) != (int)(oldangle / 3.1415927f / 2f + turnoffset))
                {
                    traveldirection = -traveldirection;
                }
                // Clear hitplatforms, sized to this step's point list, for the next call.
                hitplatforms = new float[platformCollisionPoint.Length];
                for (int j = 0; j < hitplatforms.Length; j++)
                {
                    hitplatforms[j] = 0f;
                }
            }
            public override void Delete()
            {
                base.Delete();
            }
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                // Draws three parts from texture 42. The cap uses a 128×128 cell chosen by
                // sporecount, the puff uses 64×128 cells in the second row, and the feet use
                // 128×64 cells in the third row.
                int feetframe = (int)animframe;
                // The puff cycles through four frames, advancing every 8 game frames; fatpercent
                // above 0.5 moves it to the next four cells.
                int fluffframe = frame / 8 % 4;
                if (fatpercent > 0.5f)
                {
                    fluffframe += 4;
                }
                int sporecount = sporesscattered;
                float sporescale = 0.8f;
                // sporefraction rises from 0 to 1 as sporesscattered goes from 3 to 8.
                float sporefraction = MathHelper.Clamp((float)(sporecount - 3), 0f, 5f) / 5f;
                // The cap scale wobbles by ±0.1 around a circle driven by frame/7, a period of
                // about 44 frames, and grows by 0.7 per unit of fatpercent.
                Vector2 wobblescale = Vector2.One + Main.AngleToVector((float)frame / 7f) * 0.1f;
                wobblescale *= 1f + fatpercent * 0.7f;
                // All three parts share the spawn scale (spawnframe/20, 8 − 7·spawnframe/20). At
                // spawnframe 0 this is (0, 8), a thin vertical sliver; at 20 it is (1, 1).
                DrawBasic(spriteBatch, texture[42], position + Main.RotateVectorAroundPoint(new Vector2(0f, -45f - fatpercent * 15f), Vector2.Zero, angle), new Rectangle(sporecount * 128, 0, 128, 128), angle, new Vector2((float)spawnframe / 20f, 8f - (float)spawnframe / 20f * 7f) * sporescale * wobblescale, GetDefaultColor());
                // The puff is rotated to the gravity upright rather than to angle, so it keeps
                // pointing away from gravity while the body rolls. Its origin is (32, 53) in the
                // cell, and it shifts and shrinks by up to 30% as sporefraction rises.
                DrawBasic(spriteBatch, texture[42], position + Main.RotateVectorAroundPoint(new Vector2(0f, -50f - fatpercent * 25f) + new Vector2(-5f, 10f) * sporefraction, Vector2.Zero, angle), new Rectangle(fluffframe * 64, 128, 64, 128), Main.AngleTo(Vector2.Zero, gravity) - 1.5707964f, new Vector2((float)spawnframe / 20f, 8f - (float)spawnframe / 20f * 7f) * 0.7f * (1f - sporefraction * 0.3f) * (1f + fatpercent * 0.3f), GetDefaultColor(), SpriteEffects.None, new Vector2(32f, 53f));
                DrawBasic(spriteBatch, texture[42], position, new Rectangle(feetframe * 128, 256, 128, 64), angle, new Vector2((float)spawnframe / 20f, 8f - (float)spawnframe / 20f * 7f), GetDefaultColor());
            }
            public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
            {
                // A damage of 65530 or more sets sporesscattered to 8, the value at which sporefraction in
                // the draw code reaches 1.
                if (damage >= 65530)
                {
                    sporesscattered = 8;
                }
                // Sunny weather halves damage with integer division, so 5 becomes 2.
                if (Main.IsWeather(WeatherEffect.Sunny))
                {
                    damage /= 2;
                }
                // When the kick collision info is set, the hit is handled entirely here. It makes
                // a 20-particle puff at collisionoffset[1], sets the hit flags and applies
                // knockback at 2.5 times the given strength (doubled in a sandstorm). The early
                // return skips base.Damage.
                if (Main.CheckCollisionInfo("kick") > 0)
                {
                    for (int i = 0; i < 20; i++)
                    {
                        Vector2 vec = AngleToVector(RandAngle()) * new Vector2(30f, 30f) * RandUnit();
                        Vector2 particlevel = vec / 5f;
                        int particlelife = rand.Next(30, brickheight);
                        Particle particle = new Particle(position + collisionoffset[1], particlevel, 10, 2f, 0f, Color.White, Color.White, RandUnit() * 5f, particlelife, 4);
                        // Acceleration is chosen so each particle's velocity goes from particlevel
                        // to (0, −2) over its lifetime.
                        particle.acceleration = (new Vector2(0f, -2f) - particlevel) / particlelife;
                    }
                    base.hitthisframe = true;
                    hit = true;
                    knockback = (hitknockback * knockbackdir * 2.5f);
                    if (Main.IsWeather(WeatherEffect.Sandstorm))
                    {
                        knockback *= 2f;
                    }
                    Sound.Play("blub", 0.7f, 1f, true, position);
                    return DamageRet.HitFull;
                }
                return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
            }
            public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
            {
                // The editor preview uses fixed frames and no spores. spawnframe is set to 20 so
                // the spawn scale is (1, 1), the wobble is multiplied by 0 so it stays at one, and
                // offsets from position are scaled by size.
                int feetframe = 1;
                int fluffframe = 0;
                int sporecount = 0;
                float sporescale = 0.8f;
                spawnframe = 20;
                float sporefraction = MathHelper.Clamp((float)(sporecount - 3), 0f, 5f) / 5f;
                float editorangle = angle;
                // The preview is tilted 0.1 radian in the sign of traveldirection.
                editorangle += traveldirection * 0.1f;
                Vector2 wobblescale = Vector2.One + Main.AngleToVector((float)frame / 7f) * 0f;
                DrawBasic(spriteBatch, texture[42], position + Main.RotateVectorAroundPoint(new Vector2(0f, -45f), Vector2.Zero, editorangle) * size, new Rectangle(sporecount * 128, 0, 128, 128), editorangle, new Vector2((float)spawnframe / 20f, 8f - (float)spawnframe / 20f * 7f) * sporescale * wobblescale * size, GetDefaultColor());
                DrawBasic(spriteBatch, texture[42], position + Main.RotateVectorAroundPoint(new Vector2(0f, -50f) + new Vector2(-5f, 10f) * sporefraction, Vector2.Zero, editorangle) * size, new Rectangle(fluffframe * 64, 128, 64, 128), Main.AngleTo(Vector2.Zero, gravity) - 1.5707964f, new Vector2((float)spawnframe / 20f, 8f - (float)spawnframe / 20f * 7f) * 0.7f * (1f - sporefraction * 0.3f) * size, GetDefaultColor(), SpriteEffects.None, new Vector2(32f, 53f));
                DrawBasic(spriteBatch, texture[42], position, new Rectangle(feetframe * 128, 256, 128, 64), editorangle, new Vector2((float)spawnframe / 20f, 8f - (float)spawnframe / 20f * 7f) * size, GetDefaultColor());
            }
            public override string[] GetOptionStrings()
            {
                // Options come in pairs, one pair per gravity side, and SetOptionNum reads them by
                // index.
                return new string[] { "Ground - Left", "Ground - Right", "Ceiling - Left", "Ceiling - Right", "Wall - Down", "Wall - Up", "Other Wall - Down", "Other Wall - Up" };
            }
            public override void SetOptionNum(int num)
            {
                // num / 2 picks a gravity of strength 0.07: 0 is down, 1 up, 2 toward −X and 3
                // toward +X. For example, 5 ("Wall - Up") gives (−0.07, 0), and since 5 is in the
                // list below, traveldirection is −1.
                if (num / 2 == 0)
                {
                    gravity = new Vector2(0f, 0.07f);
                }
                if (num / 2 == 1)
                {
                    gravity = new Vector2(0f, -0.07f);
                }
                if (num / 2 == 2)
                {
                    gravity = new Vector2(-0.07f, 0f);
                }
                if (num / 2 == 3)
                {
                    gravity = new Vector2(0.07f, 0f);
                }
                if (num == 0 || num == 3 || num == 5 || num == 6)
                {
                    traveldirection = -1f;
                }
                else
                {
                    traveldirection = 1f;
                }
                // A flipped level mirrors the matching gravity component. When gravity lies across
                // the flip axis, such as vertical gravity with a horizontal flip, the flip mirrors
                // the walking path instead, so traveldirection is reversed.
                if (IsLevelFlippedVertically())
                {
                    gravity.Y *= -1f;
                }
                if (IsLevelFlippedHorizontally())
                {
                    gravity.X *= -1f;
                }
                if (Math.Abs(gravity.X) < 0.01f && IsLevelFlippedHorizontally())
                {
                    traveldirection *= -1f;
                }
                if (Math.Abs(gravity.Y) < 0.01f && IsLevelFlippedVertically())
                {
                    traveldirection *= -1f;
                }
                // The enemy starts upright for its gravity. targetoffset is half the head offset,
                // turned by the same angle.
                angle = Main.AngleTo(Vector2.Zero, gravity) - 1.5707964f;
                targetoffset = Main.RotateVectorAroundPoint(new Vector2(0f, -45f), Vector2.Zero, angle) / 2f;
                base.SetOptionNum(num);
            }
        }
    }
}
