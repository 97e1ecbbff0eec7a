/*
 * Runs a homing orb created by a Zerynex or a Leethee. The constructor picks the orb's kind and
 * registers it in enemies. Update steers the orb toward the player, spawns and ages its light
 * beams, and shrinks it away after a time limit or after death. totalsize eases from 0 toward 1
 * and scales collision and drawing. deletepercent eases from 1 toward 0 once removal starts and
 * scales motion as well. Death sets dead and spawning, which Update and DeSpawning read to run the
 * shrink until the ball is flagged for deletion; all rendering happens in DrawSpecial.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
    partial class Main : Microsoft.Xna.Framework.Game
    {
        //Zerynex
        public partial class ZerynexBall : Enemy
        {
            /// <summary>
            /// One orbiting streak: angle turns by spin/10 each update, and time runs from 1 down
            /// to 0, setting both its distance from the core and its size.
            /// </summary>
            struct LightBeam
            {
                public float angle;
                public float time;
                public float spin;
            }
            List<LightBeam> beams;
            /// <summary>
            /// Starts at 1 and eases toward 0 once removal begins. It multiplies speed, collision
            /// radii and every drawn size.
            /// </summary>
            float deletepercent = 1f;
            /// <summary>
            /// Starts at 0 and eases toward 1, so a new ball grows in.
            /// </summary>
            float totalsize;
            /// <summary>
            /// Upper bound on the length of speed in Update's homing step.
            /// </summary>
            float maxspeed;
            /// <summary>
            /// The creator, of either kind; Update uses its position to bend knockback.
            /// </summary>
            Enemy owner;
            public ZerynexBall(Vector2 Position, Vector2 Speed, Zerynex Owner)
            {
                position = Position;
                speed = Speed;
                owner = Owner;
                zerynex = Owner;
                maxspeed = Distance(Vector2.Zero, speed);
                beams = new List<LightBeam>();
                hitpoints = 50;
                noithirandh = true;
                nodeatheffect = true;
                donotspawnitems = true;
                processoffscreen = true;
                // Version-2 owners spawn a Heart ball, which changes sounds, collision tags,
                // particles and colors; other owners spawn Dark.
                if (zerynex.version == 2)
                {
                    t = Type.Heart;
                }
                else
                {
                    t = Type.Dark;
                }

                Init();
                // The ball registers itself, so callers need only construct it.
                enemies.Add(this);
                // The cap Update uses is 1.5 whatever the initial speed, because this assignment
                // follows the one computed from speed.
                maxspeed = 1.5f;
            }
            /// <summary>
            /// Leethee variant: Gray type with 80 hitpoints instead of 50, and three sounds played
            /// on creation.
            /// </summary>
            public ZerynexBall(Vector2 Position, Vector2 Speed, Leethee Owner)
            {
                Sound.Play("risepulse", 1, 0, true, position);
                Sound.Play("risepulse", 1, 1, true, position);
                Sound.Play("demonblast", 1, 0, true, position);

                position = Position;
                speed = Speed;
                owner = Owner;
                leethee = Owner;
                maxspeed = Distance(Vector2.Zero, speed);
                beams = new List<LightBeam>();
                hitpoints = 80;
                noithirandh = true;
                nodeatheffect = true;
                donotspawnitems = true;
                processoffscreen = true;
                t = Type.Gray;

                Init();
                enemies.Add(this);
                maxspeed = 1.5f;
            }

            /// <summary>
            /// Counts updates since creation. It drives the pulse and beam timers, the removal time
            /// and the knockback scaling.
            /// </summary>
            int frame2;
            Zerynex zerynex;
            Leethee leethee;
            public override void Init()
            {
                base.Init();
            }
            Type t;
            public override void Update()
            {
                // Eases by 10% of the remaining gap per update: 0, 0.1, 0.19, 0.271, and so on.
                totalsize += ((1f - totalsize) / 10);
                position += speed * deletepercent;
                // The loop runs backward so that RemoveAt does not skip the next beam. LightBeam
                // is a struct, so the changed copy has to be written back. Each beam lives about
                // 70 updates.
                for (int i = beams.Count - 1; i >= 0; i--)
                {
                    var temp = beams[i];
                    temp.time -= 1 / 70f;
                    temp.angle += temp.spin / 10f;
                    if (temp.time <= 0)
                    {
                        beams.RemoveAt(i);
                    }
                    else
                    {
                        beams[i] = temp;
                    }
                }
                if (frame2 % 30 == 0)
                {
                    // Every 30 updates a pulse plays. Its volume falls linearly from 0.7 next to
                    // the player to silence at 500 pixels, and Heart balls pass 1 as the third
                    // argument where the others pass -1.
                    var d = 1f - ( Distance(position, GetNearestPlayer(position)) / 500f);
                    if (d > 0)
                    {
                        if (t == Type.Heart)
                        {
                            Sound.Play("pulse", d * 0.7f, 1, true, position);
                        }
                        else
                        {
                            Sound.Play("pulse", d * 0.7f, -1, true, position);
                        }
                    }
                }
                // A new beam starts every 4 updates; with a 70-update life, about 18 are alive at
                // once.
                if (frame2 % 4 == 0)
                {
                    LightBeam l = new LightBeam();
                    l.angle = RandAngle();
                    l.time = 1;
                    l.spin = RandUnit();
                    beams.Add(l);
                }

                frame2++;
                // Lifetime before shrinking: 3600 updates by default, 600 in the database, 1200
                // for Gray balls.
                int removetime = 60 * 60;
                if (inDatabase)
                {
                    removetime = 60 * 10;
                }
                else if (t == Type.Gray )
                {
                    removetime = 60 * 20;
                }
                // After that lifetime, or once Death has set dead and spawning, deletepercent
                // loses an eighth of its value each update: 1, 0.875, 0.766, and so on. It drops
                // below 0.03 after 27 updates, when the ball is flagged for deletion.
                if (frame2 > removetime || dead && spawning)
                {
                    deletepercent += (0 - deletepercent) / 8;
                    if (deletepercent < 0.03f)
                    {
                        delete = true;
                        spawning = false;
                    }
                }

                if (t == Type.Heart)
                {
                    collisioninfo.Add("electric:1");
                }
                else
                {
                    collisioninfo.Add("shadow:1");
                }

                // The player contact radius is 40·totalsize·deletepercent, so a growing or
                // shrinking ball hits a smaller area. A return value of 2 triggers a small purple
                // explosion and a 4-frame freeze.
                if (CollisionRadiusPlayer(position, (int)(40 * totalsize * deletepercent), 15, (Enemy)this) == 2)
                {
                    Main.BigExplosion(position, 7, 0.2f, 0.2f, Color.Purple);
                    Main.FreezeForFrames(4);
                }

                // Only one player position is collected. The steering below runs only while that
                // player's squared distance stays under the 36,000,000 sentinel, which is 6000
                // pixels.
                var players = new List<Vector2>();
                players.Add(player.positioncenter());

                Vector2 nearest = Vector2.Zero;
                float d2 = 36000 * 1000;
                foreach (Vector2 j in players)
                {
                    var u = Math.Abs(DistanceSq(j, position));
                    if (u < d2)
                    {
                        d2 = u;
                        nearest = j;
                    }
                }
                if (d2 < 36000 * 1000)
                {
                    float angle = AngleTo(position, nearest);
                    // Steering strength falls linearly from 1 at the player to 0 at 750 pixels.
                    // MathHelper.Lerp does not clamp, so beyond 750 pixels the strength turns
                    // negative and pushes the ball away. At 375 pixels the speed gains 0.5·0.05 =
                    // 0.025 per update along the line to the player.
                    float speed = MathHelper.Lerp(1f, 0f, (float)Math.Sqrt(d2) / 750);
                    this.speed.X += (float)Math.Cos(angle) * speed * 0.05f;
                    this.speed.Y += (float)Math.Sin(angle) * speed * 0.05f;
                    // Speed longer than maxspeed is rescaled to exactly maxspeed.
                    if (DistanceSq(Vector2.Zero, this.speed) > maxspeed * maxspeed)
                    {
                        this.speed.Normalize();
                        this.speed *= maxspeed;
                    }
                }

                if (knockback != Vector2.Zero)
                {
                    // A hit whose direction lies within 0.7 radians of the line to the owner is
                    // turned to point exactly at the owner, keeping its strength. A rough hit
                    // therefore still sends the ball back at its creator.
                    float knockbackangle = AngleTo(Vector2.Zero, knockback);
                    float ownerangle = AngleTo(position, owner.position);
                    if (Math.Abs(MathHelper.WrapAngle(knockbackangle - ownerangle)) < 0.7f)
                    {
                        knockback = AngleToVector(AngleTo(position, owner.position)) * Distance(Vector2.Zero, knockback);
                    }
                    
                    // Knockback counts fully only after 240 updates (mul = frame2/240 clamped to
                    // 1, so 120 updates gives 0.5), and only half as much for balls without a
                    // Zerynex. It is added at a quarter strength and then cleared. Because it
                    // comes after the speed cap, the push can exceed maxspeed until the next
                    // update's cap.
                    float mul = frame2 / 240f;
                    mul = MathHelper.Clamp(mul, 0f, 1f);
                    if (zerynex == null)
                    {
                        mul /= 2;
                    }

                    this.speed += mul * knockback / 4;
                    knockback = Vector2.Zero;
                }
                // The enemy collision radius of 70 is scaled by the same grow and shrink factors.
                collisionradius[0] = (int)(70 * totalsize * deletepercent);
                // A ball below a third of its hitpoints that reaches a Zerynex not in mid-teleport
                // dies on the spot.
                if (zerynex != null && Distance(position, zerynex.position) < collisionradius[0] && hitpoints < hitpointmax / 3 && zerynex.teleportpercent == 0)
                {
                    hitpoints = 0;
                    Death();
                }
                base.Update();
            }
            /// <summary>
            /// There is no spawn phase: the ball is active from its first update.
            /// </summary>
            public override void Spawning()
            {
                spawning = false;
            }
            bool died = false;
            /// <summary>
            /// The died flag makes repeated calls return at once, so the shake, explosion,
            /// particles, blast and pickup happen only once.
            /// </summary>
            public override void Death()
            {
                if (died)
                {
                    return;
                }
                died = true;

                base.Death();
                ShakeScreen(20, 8f);
                BigExplosion(position, 30, 0.5f, 0.7f, Color.Purple);
                FreezeForFrames(3);

                // dead and spawning together start the shrink in Update and keep DeSpawning
                // running.
                dead = true;
                spawning = true;
                Sound.Play("explode2", 1, -1);
                var p = new List<Particle>();
                // Each kind spawns 40 colored particles, then 40 more (black, or white for Dark)
                // that reuse the first batch's speeds and lifetimes, so each pair travels
                // together.
                if (t == Type.Heart)
                {
                    for (int i = 0; i < 40; i++)
                    {
                        p.Add(new Particle(position, AngleToVector(RandAngle()) * RandUnit() * 10, 13, 2f, 0, Color.Red, Color.Purple, 0, rand.Next(15, 35), 4));
                    }
                    for (int i = 0; i < 40; i++)
                    {
                        new Particle(position, p[i].speed, 13, 1.5f, 0f, Color.Black, Color.Black, 0, p[i].frames, 4);
                    }
                }
                else if (t == Type.Gray)
                {
                    for (int i = 0; i < 40; i++)
                    {
                        p.Add(new Particle(position, AngleToVector(RandAngle()) * RandUnit() * 10, 13, 2f, 0, Color.White, Color.Gray, 0, rand.Next(15, 35), 4));
                    }
                    for (int i = 0; i < 40; i++)
                    {
                        new Particle(position, p[i].speed, 13, 1.5f, 0f, Color.Black, Color.Black, 0, p[i].frames, 4);
                    }
                }
                else
                {
                    for (int i = 0; i < 40; i++)
                    {
                        p.Add(new Particle(position, AngleToVector(RandAngle()) * RandUnit() * 10, 13, 2f, 0, Color.White, Color.Purple, 0, rand.Next(15, 35)));
                    }
                    for (int i = 0; i < 40; i++)
                    {
                        new Particle(position, p[i].speed, 13, 1.5f, 0f, Color.White, Color.White, 0, p[i].frames);
                    }
                }
                // When a Zerynex owns the ball, the blast passes typeof(Zerynex) and 110;
                // otherwise it passes 50 and no type.
                if (zerynex != null)
                {
                    CollisionRadiusEnemy(position, 130, 110, -1, new int[] { -1 }, true, 3, Vector2.Zero, 1, false, this, typeof(Zerynex));
                }
                else
                {
                    CollisionRadiusEnemy(position, 130, 50, -1, new int[] { -1 }, true, 3, Vector2.Zero, 1, false, this);
                }
                // The pickup appears only for Zerynex-owned balls at 0 or fewer hitpoints outside
                // the database, which includes the contact death above. Math.Min keeps its y no
                // greater than 800.
                if (hitpoints <= 0 && !inDatabase && zerynex != null)
                {
                    new Items.WeaponPickup(new Vector2(position.X, Math.Min(position.Y, 800)), 0, maxammo / 2, false);
                }
            }
            /// <summary>
            /// The full Update runs during despawn so the shrink continues; spawning clears once
            /// deletepercent falls below 0.03.
            /// </summary>
            public override void DeSpawning()
            {
                Update();
                if (deletepercent < 0.03f)
                {
                    spawning = false;
                }
            }
            /// <summary>
            /// Left empty; the ball is drawn only in DrawSpecial.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
            }
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                Color color = new Color(0, 1f, 0);
                if (t == Type.Heart)
                {
                    color = new Color(0, 1f, 0);
                }
                if (t == Type.Gray)
                {
                    color = new Color(1f, 1f, 1f);
                }
                // On 3 of every 6 frames, red rises with lost health: 25 of 50 hitpoints gives R =
                // 127.
                if (frame % 6 < 3)
                {
                    if (t == Type.Heart)
                    {
                        color.R = (byte)(255 - (float)hitpoints / hitpointmax * 255);
                    }
                    else
                    {
                        color.R = (byte)(255 - (float)hitpoints / hitpointmax * 255);
                    }
                }
                // A pulse between -0.25 and 0.25 that scales the two core sprites in opposite
                // directions.
                var k = (float)Math.Sin(frame / 12f) / 4;

                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                // On a Shadow background the effect is skipped and white is subtracted, so beams
                // darken the scene instead of lighting it.
                if (bg.backgroundType != BackgroundType.Shadow)
                {
                    enemyEffectH.Begin();
                    enemyEffectH.CurrentTechnique.Passes[0].Begin();
                }
                else
                {
                    color = Color.White;
                    device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
                }

                // Each beam is drawn twice, on opposite sides of the core. Its distance, 80·time,
                // shrinks as it ages, so the streaks fall inward. Its size, sin(time·π)·0.5, is
                // zero at birth and at death and largest at time 0.5. Heart beams are squashed to
                // 0.4 height.
                foreach (LightBeam l in beams)
                {
                    for (int j = -1; j <= 1; j += 2)
                    {
                        if (t != Type.Heart)
                        {
                            DrawBasic(spriteBatch, shottexture, position + AngleToVector(l.angle) * l.time * 80 * deletepercent * j, new Rectangle(385, 129, 126, 126),
                                l.angle, Vector2.One * (float)Math.Sin(l.time * Math.PI) * deletepercent * 0.5f, color);
                        }
                        else
                        {
                            DrawBasic(spriteBatch, shottexture, position + AngleToVector(l.angle) * l.time * 80 * deletepercent * j, new Rectangle(385, 129, 126, 126),
                                l.angle, new Vector2(1f, 0.4f) * (float)Math.Sin(l.time * Math.PI) * deletepercent * 0.5f, color);
                        }
                    }
                }

                if (bg.backgroundType != BackgroundType.Shadow)
                {
                    enemyEffectH.CurrentTechnique.Passes[0].End();
                    enemyEffectH.End();
                }
                spriteBatch.End();

                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                // Non-Heart cores are subtracted, which draws a dark hole; Heart cores add light.
                if (t != Type.Heart)
                {
                    device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
                }
                if (bg.backgroundType != BackgroundType.Shadow)
                {
                    enemyEffectH.Begin();
                    enemyEffectH.CurrentTechnique.Passes[0].Begin();
                }
                // On flashing frames the green channel equals the health fraction. Heart then maps
                // it to (255,255,G), running from yellow to red as health falls, and Gray maps it
                // to (G,G,255).
                color = new Color(0f, 1, 1f);
                if (frame % 6 < 3)
                {
                    color.G = (byte)((float)hitpoints / hitpointmax * 255);
                }
                if (t == Type.Heart)
                {
                    color = new Color((byte)255, (byte)255, color.G);
                }
                if (t == Type.Gray)
                {
                    color = new Color(color.G, color.G, (byte)255);
                }
                // Two cores scaled by 1+k and 1-k overlap into a throbbing shape.
                DrawBasic(spriteBatch, shottexture, position, new Rectangle(385, 129, 126, 126), 0, new Vector2(1f + k, 1f + k) * totalsize * deletepercent, color);
                DrawBasic(spriteBatch, shottexture, position, new Rectangle(385, 129, 126, 126), 0, new Vector2(1f - k, 1f - k) * totalsize * deletepercent, color);
                if (bg.backgroundType != BackgroundType.Shadow)
                {
                    enemyEffectH.CurrentTechnique.Passes[0].End();
                    enemyEffectH.End();
                }
                spriteBatch.End();

                if (t == Type.Heart)
                {
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;

                    // On half of every 10 frames, the ring color is pulled toward black by up to
                    // 0.7 as health falls.
                    color = new Color(0.2f, 0.6f, 0.2f);
                    if (frame % 10 < 5)
                    {
                        color = Color.Lerp(color, Color.Black, (1f - (float)hitpoints / hitpointmax) * 0.7f);
                    }
                    // Five rings expand outward: j starts at the fraction of frame/50 divided by 5
                    // and steps by 0.2, and the scale is 1.4·j. Alpha is 4 - 4j clamped, which
                    // stays 1 until j = 0.75 and fades to 0 at j = 1; for example, j = 0.875 gives
                    // 0.5.
                    for (float j = (frame / 50f % 1f) / 5; j < 1; j += 1f / 5)
                    {
                        DrawBasic(spriteBatch, particlegraphics, position + new Vector2(0, 10), new Rectangle(468, 384, 128, 128), 0, Vector2.One * j * 1.4f, new Color(color, MathHelper.Clamp(MathHelper.Lerp(4f,0f,j),0f,1f)));
                    }

                    spriteBatch.End();
                }
                // The device keeps its blend function, so it is put back to Add for whatever draws
                // next.
                device.RenderState.BlendFunction = BlendFunction.Add;
            }
        }
    }
}
