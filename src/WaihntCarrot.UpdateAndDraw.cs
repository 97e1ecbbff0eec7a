/*
 * Per-frame logic and drawing for three kinds of carrot shot, selected by type. After an optional
 * delay, a shot flies while detonationtimer is negative, moving in two half-steps with terrain
 * checks, then counts that timer down and detonates at zero. Type 1 detonates as a blast that
 * shakes the screen, damages a 50-pixel circle and carves terrain; the others burst into a ring of
 * 20 WaihntCarrotExplode shards. Type 0 arcs under gravity, type 1 lights a fuse on impact or on a
 * player hit, and type 2 weaves a particle strand and triggers when a player comes near. Reflect
 * relaunches a stuck shot and restores its flight state.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
    public partial class Main
    {
        public partial class WaihntCarrot : EnemyShot
        {
            public override void Update()
            {
                // Eases a tenth of the remaining gap toward 1 each frame (0, 0.1, 0.19, 0.271 and
                // so on), so Draw's scale grows from a thin (0, 3) sliver to (1, 1); this runs
                // during the delay too.
                appearpercent += (1 - appearpercent) / 10;
                piercebarriers = true;
                // The return keeps a delayed shot frozen, and Draw also hides it until the count
                // reaches 0 and the sound plays.
                if (delay > 0)
                {
                    delay--;
                    if (delay == 0) Sound.Play("shing", 0.8f, 1, true, position);
                    return;
                }
                // && binds tighter than ||, so there are two alternatives: below playheight + 50
                // without vertical looping, or failing OnScreen with a brickheight margin when
                // looping. The rest of the frame still runs after delete is set.
                if (!loopvertically && position.Y > playheight + 50 || loopvertically && !OnScreen(position, brickheight)) delete = true;
                // Counts down on every undelayed frame, including the fuse phase, and keeps going
                // below 0; the particle and graphic cadences below key off it.
                timer--;
                if (type == 2)
                {
                    // The angle is perpendicular to the flight direction and flipped by pi on even
                    // frames, so the sin(timer / 4) * 20 offset lays particles on both sides and
                    // forms a weaving double strand.
                    float angle = AngleTo(Vector2.Zero, speed) + (float)Math.PI / 2;
                    if (timer % 2 == 0) angle += (float)Math.PI;
                    // Once stuck, even frames instead place a particle 20 pixels out at angle
                    // timer / 5, shifted by pi on two of every four frames; the assignment inside
                    // the call also feeds the final angle argument, because arguments are
                    // evaluated left to right.
                    if (!collided) new Particle(position + AngleToVector(angle) * (float)Math.Sin(timer / 4.0) * 20, Vector2.Zero, 5, 0.4f, 0.4f, Color.White, Color.Black, 0, 30, new Vector2(0, 1), new Vector2(0.5f, 1), angle);
                    else if (timer % 2 == 0) new Particle(position + AngleToVector(angle = timer / 5.0f + ((timer % 4 < 2) ? (float)Math.PI : 0)) * 20, Vector2.Zero, 5, 0.4f, 0.4f, Color.White, Color.Black, 0, 30, new Vector2(0, 1), new Vector2(0.5f, 1), angle);
                }
                // Comparing squared distance avoids a root: within 80 pixels (6400 squared), a
                // type 2 shot drops its timer to 0, which the flight loop treats as expiry.
                if (timer > 0 && type == 2 && DistanceSq(position, GetNearestPlayer(position)) < 80 * 80) timer = 0;
                // A negative detonationtimer means the shot is still flying; any value set below
                // starts the countdown handled in the else branch.
                if (detonationtimer < 0)
                {
                    // Two half-steps per frame cover the full speed while checking terrain at half
                    // the spacing. Gravity is added per half-step, so type 0 gains 0.08 and type 2
                    // gains 0.04 vertical speed per frame.
                    for (int i = 0; i < 2; i++)
                    {
                        position += speed / 2;
                        if (type == 0) speed.Y += 0.04f;
                        if (type == 2) speed.Y += 0.02f;
                        collision = TerrainCheckCamera(position);
                        // Initial grace: while inwalldelay is positive, terrain hits are ignored
                        // and use it up one per half-step, but any clear half-step zeroes it, so
                        // the grace only covers a start inside terrain.
                        if (collision && inwalldelay > 0)
                        {
                            inwalldelay--;
                            collision = false;
                        }
                        else inwalldelay = 0;
                        // Hitting terrain stops the shot. Type 1 also lights a 20-frame fuse,
                        // while types 0 and 2 stay stuck until their timer runs out or the terrain
                        // check stops finding terrain there.
                        if (collision)
                        {
                            speed = Vector2.Zero;
                            collided = true;
                            if (type == 1) detonationtimer = 20;
                        }
                        // A player-controlled shot other than type 1 detonates early, 5 frames
                        // after a fresh melee press.
                        if (isPlayerControlled && player.input.Melee() == input.push && type != 1)
                        {
                            detonationtimer = 5;
                            speed = Vector2.Zero;
                        }
                        else if (!collision && collided || timer <= 0)
                        {
                            // Reached when the shot has been freed after being stuck, or is out of
                            // time: types 0 and 2 stop and light a 40-frame fuse marked by two
                            // particles.
                            if (type != 1)
                            {
                                detonationtimer = 40;
                                new Particle(position, Vector2.Zero, 3, 5, 0, Color.TransparentWhite, Color.White, 5, 40);
                                new Particle(position, Vector2.Zero, 3, 2.5f, 0, Color.TransparentWhite, Color.White, 5, 40);
                                speed = Vector2.Zero;
                            }
                        }
                        // Type 1 is skipped by the branch above, so it lights its 20-frame fuse
                        // here once timer drops below 0.
                        if (timer < 0 && type == 1) detonationtimer = 20;
                    }
                    rotation += direction / 3.0f;
                    if (!isPlayerControlled)
                    {
                        // Enemy-owned shots only hurt the player while still flying and while the
                        // player is not projectile-immune. Type 1 passes 0 as the third argument
                        // and lights a 10-frame fuse on a result of 2.
                        if (!player.projectileimmune && !collided)
                        {
                            if (type != 1) CollisionRadiusPlayer(position, 10, 10, owner);
                            else if (CollisionRadiusPlayer(position, 10, 0, owner) == 2) detonationtimer = 10;
                        }
                    }
                    else CollisionRadiusEnemy(position, 10, 10, shotid, shottypes);
                }
                else
                {
                    rotation += direction / 3.0f;
                    detonationtimer--;
                    // Detonation happens on the frame the fuse reaches 0, and the shot is marked
                    // for deletion then.
                    if (detonationtimer == 0)
                    {
                        delete = true;
                        if (type == 1)
                        {
                            // Effects scale by radius / 95, about 0.53 here: particle offsets
                            // reach about 37 pixels, the hit radius is 50 and the carved terrain
                            // circle is 40.
                            float radius = 50;
                            ShakeScreen(20, 5);
                            new Particle(position, Vector2.Zero, 1, 1, 6, new Color(40, 40, 80), Color.Black, rand.Next(-20, 21) / 10.0f, brickheight);
                            new Particle(position, Vector2.Zero, 3, 1, 6, new Color(70, 70, 130), Color.Black, rand.Next(-20, 21) / 10.0f, brickheight);
                            for (int i = 0; i < 6; i++)
                            {
                                Vector2 scale;
                                scale.X = (float)rand.NextDouble();
                                scale.Y = 1;
                                float angle = MathHelper.ToRadians(rand.Next(0, 360));
                                new Particle(position, Vector2.Zero, 3, 0, (float)rand.NextDouble() * 4 + 4, new Color(255, rand.Next(100, 255), 100), Color.Black, 0, rand.Next(10, 30), scale, scale, angle);
                            }
                            // Five fire particles start up to 49 pixels out in a random direction,
                            // move 1 to 4 pixels per frame at a separate random angle, and shrink
                            // by scale2 / (10 to 49) per frame.
                            for (int i = 0; i < 5; i++)
                            {
                                float scale2 = (float)rand.NextDouble() * 2 + 3;
                                ParticleSp s = new ParticleSp(ParticleSpType.Fire);
                                float add = rand.Next(0, 50);
                                float angle = (float)MathHelper.ToRadians(rand.Next(0, 360));
                                s.position = position;
                                s.position.X += (float)Math.Cos(angle) * add;
                                s.position.Y += (float)Math.Sin(angle) * add;
                                add = (float)rand.NextDouble() * 3 + 1;
                                angle = (float)MathHelper.ToRadians(rand.Next(0, 360));
                                s.speed.X = (float)Math.Cos(angle) * add;
                                s.speed.Y = (float)Math.Sin(angle) * add;
                                s.scale = new Vector2(scale2, scale2);
                                s.angle = angle;
                                s.deletetime = rand.Next(1, 50);
                                s.scaleadd = new Vector2(-scale2 / rand.Next(10, 50));
                            }
                            int numparticles = 30;
                            Color particlecolor = Color.Red;
                            for (int i = 0; i < 5; i++) new Particle(position, AngleToVector(RandAngle()) * (float)rand.NextDouble() * 3, 0, 4 * (radius / 95), rand.Next(10, 40) / 10.0f, Color.White, new Color(particlecolor, 0), rand.Next(-10, 10), rand.Next(10, 35));
                            for (int i = 0; i < numparticles; i++)
                            {
                                // Each of the 30 particles starts at a random offset and drifts
                                // outward by a tenth of that offset per frame.
                                Vector2 add = AngleToVector(RandAngle()) * (float)rand.NextDouble() * 70 * (radius / 95);
                                new Particle(position + add, add / 10, 2, 5 * (radius / 95), 0, Color.White, particlecolor, rand.Next(-10, 10), rand.Next(5, 30));
                            }
                            // Damage goes to enemies or to the player, depending on who controls
                            // the shot.
                            if (isPlayerControlled) CollisionRadiusEnemy(position, (int)radius, 15, shotid, shottypes);
                            else CollisionRadiusPlayer(position, (int)radius, 15, owner);
                            DestroyTerrainCircle(position, (int)radius - 10, 10, 3);
                            CheckIfExplosionCreatesLavaPillar(position);
                            Sound.Play("explode2", 0.8f, -0.5f, true, position);
                            Sound.Play("lasernew1", 1, 0);
                            Sound.Play("laser5", 0.4f, 0);
                        }
                        else
                        {
                            CheckIfExplosionCreatesLavaPillar(position);
                            {
                                // Twenty shards 18 degrees apart (360 / 20 is an exact integer
                                // division). Each gets speed 0.5 to 1, or 15% more for type 2, and
                                // inherits control and shot id so its hits count the same way.
                                for (int i = 0; i < 20; i++)
                                {
                                    float angle = i * MathHelper.ToRadians(360 / 20);
                                    WaihntCarrotExplode b = new WaihntCarrotExplode(position, AngleToVector(angle) * ((float)rand.NextDouble() * 0.5f + 0.5f), owner);
                                    if (type == 2) b.speed *= 1.15f;
                                    b.isPlayerControlled = isPlayerControlled;
                                    b.shotid = shotid;
                                }
                            }
                            Sound.Play("crash", 0.7f, 1, true, position);
                        }
                    }
                }
                // A stopped shot keeps its last heading, which Reflect uses to throw a stuck shot
                // back out.
                if (speed != Vector2.Zero) drawangle = AngleTo(Vector2.Zero, speed);
                // Type 0 leaves a trail on even frames: a particle 16 pixels behind, with angles
                // jittered by up to 20 degrees, green for enemy shots and pink to red for player
                // shots.
                if (timer % 2 == 0 && type == 0)
                {
                    float drawangle1 = MathHelper.ToRadians(rand.Next(-20, 21));
                    float drawangle2 = MathHelper.ToRadians(rand.Next(-20, 21));
                    Color pcolor1 = Color.LightGreen;
                    Color pcolor2 = Color.Green;
                    if (isPlayerControlled)
                    {
                        pcolor1 = Color.Pink;
                        pcolor2 = Color.Red;
                    }
                    new Particle(position + AngleToVector(drawangle + drawangle1) * -16, AngleToVector(drawangle + drawangle2 + (float)Math.PI) * (float)rand.NextDouble() * 3 + speed, 1, (float)rand.NextDouble() * 0.2f + 0.2f, 0, pcolor1, pcolor2, 0, 12, 3);
                }
                // Cycles graphic through 0 to 3 on every fourth timer value; type 0 uses all four
                // frames, and type 1 uses only the parity.
                if (timer % 4 == 0)
                {
                    graphic++;
                    graphic = graphic % 4;
                }
                // Trail samples store X minus camera along with the graphic parity, and Draw adds
                // camera back.
                if (type == 1 && timer % 2 == 0) trails.Add(new Vector3(position.X - camera, position.Y, (float)(graphic % 2)));
            }

            public override void Delete()
            {
                base.Delete();
            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
                if (delay > 0) return;
                // X grows and Y shrinks as appearpercent rises, so the sprite starts tall and
                // narrow and settles at normal size.
                Vector2 scale = new Vector2(appearpercent, 3 - appearpercent * 2);
                if (type == 0)
                {
                    DrawBasic(spriteBatch, shottexture, position, new Rectangle(160, 128 + graphic * 32, 32, 32), drawangle, scale, Color.White);
                }
                else if (type == 1)
                {
                    if (trails != null)
                    {
                        float alpha = 1;
                        // Newest sample first, with alpha falling by 0.1 per step, so about ten
                        // samples are drawn at half that alpha (0.5, 0.45 and so on).
                        for (int i = trails.Count() - 1; alpha > 0 && i >= 0; alpha -= 0.1f, i--) DrawBasic(spriteBatch, shottexture, new Vector2(trails[i].X + camera, trails[i].Y), new Rectangle(32, 192 + (int)trails[i].Z % 2 * 32, 32, 32), drawangle, Vector2.One, new Color(1, 1, 1, alpha / 2));
                    }
                    DrawBasic(spriteBatch, shottexture, position, new Rectangle(32, 192 + graphic % 2 * 32, 32, 32), drawangle, Vector2.One, Color.White);
                }
                else
                {
                    // Two copies 45 degrees apart, spinning with the timer, make up the type 2
                    // sprite.
                    DrawBasic(spriteBatch, shottexture, position, new Rectangle(160, 0, 32, 32), timer / 20.0f, scale * 1.2f, Color.White);
                    DrawBasic(spriteBatch, shottexture, position, new Rectangle(160, 0, 32, 32), timer / 20.0f + (float)Math.PI / 4, scale * 1.2f, Color.White);
                }
            }
            public override void Reflect(int[] newshottype, Vector2 reflectpoint)
            {
                base.Reflect(newshottype, reflectpoint);
                // A stuck shot is thrown back opposite its last heading at 5 pixels per frame and
                // moved one step at once.
                if (collided)
                {
                    speed = AngleToVector(drawangle) * -5;
                    position += speed;
                }
                collision = false;
                collided = false;
                // Types 0 and 1 get a fresh 240-frame timer, and type 2 keeps its countdown.
                if (type != 2) timer = 240;
            }
        }
    }
}
