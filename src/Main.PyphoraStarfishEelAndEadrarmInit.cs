/*
 * Runs two kinds of shot that a Pyphora master spawns, and sets up the Eadrarm boss. A starfish is
 * one hub object plus five arm objects: the hub does all steering and the open/close cycle, while
 * each arm copies the hub's shoot flag, angle and split radius every frame, sits on a ring around
 * it, and supplies collision and drawing. The eel keeps a trail of body points relative to its
 * head and rebuilds two triangle strips from it each Update. The Eadrarm constructor draws three
 * weapons with distinct normalised colours, repeating the whole draw until every slot validates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Random = System.Random;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

namespace kitty {
    public partial class Main : Game {
        public partial class PyphoraStarfish : Main.PyphoraShot {
            /// <summary>
            /// Phases of the hub's cycle once shot: In is closed, Out is fully open, and the two
            /// transition modes ease splitradius between 0 and 60 over 120 frames.
            /// </summary>
            private enum Mode {
                In,
                InToOut,

                Out,

                OutToIn
            }

            /// <summary>
            /// Both constructors overwrite this with height * 2, which is 128, so the size / 128
            /// scale in DrawSpecial comes to 1.
            /// </summary>
            private float size = 96f;

            /// <summary>
            /// Builds the hub. It points center at itself, then creates five arms that share its
            /// settings, at angle offsets of i·2π/5 (0°, 72°, 144°, 216°, 288°). The arm instances
            /// are not stored here; each arm reaches the hub through its own center field.
            /// </summary>
            public PyphoraStarfish(Vector2 pos, Vector2 homingoffset, bool hideuntilshot, int direction,
                Color c, Texture2D tex, Main.Pyphora master) {
                this.master = master;
                this.direction = direction;
                position = pos;
                this.hideuntilshot = hideuntilshot;
                this.homingoffset = homingoffset;
                this.tex = tex;
                this.c = c;
                height = 64;
                size = height * 2;
                Init();
                center = this;
                for (int i = 0; i < 5; i++) {
                    new Main.PyphoraStarfish(pos, homingoffset, hideuntilshot, direction, c, tex, master, this,
                        i * 3.1415927f * 2f / 5f);
                }
            }

            /// <summary>
            /// Builds one arm. angleoffset fixes where on the ring around center it sits.
            /// </summary>
            public PyphoraStarfish(Vector2 pos, Vector2 homingoffset, bool hideuntilshot, int direction,
                Color c, Texture2D tex, Main.Pyphora master, PyphoraStarfish center, float angleoffset) {
                this.master = master;
                this.direction = direction;
                position = pos;
                this.hideuntilshot = hideuntilshot;
                this.homingoffset = homingoffset;
                this.tex = tex;
                this.c = c;
                this.center = center;
                this.angleoffset = angleoffset;
                height = 64;
                size = height * 2;
                Init();
            }

            public override void Update() {
                // Loop wraps a position shifted 70 units right, and the shift is then removed, so
                // the wrap boundary moves by 70 units compared with calling Loop directly.
                position.X += 70f;
                position = Loop(position);
                position.X -= 70f;
                // At 0.25 per update over 16 frames, the animation cycles every 64 updates.
                animframe += 0.25f;
                animframe %= 16f;
                // An arm dies with its hub.
                if (center != this && center.delete) {
                    delete = true;
                }

                // Every 10 to 19 frames (the upper bound of rand.Next is exclusive), an arm checks
                // that its hub is still in enemyshots and deletes itself if it is not.
                timecheck--;
                if (timecheck <= 0 && center != this && !enemyshots.Contains(center)) {
                    delete = true;
                }

                if (timecheck <= 0) {
                    timecheck = rand.Next(10, 20);
                }

                // Arms do no steering of their own. They copy the hub's state, sit splitradius
                // away from it along angle + angleoffset − π/2, and return before the hub-only
                // movement and knockback below.
                if (center != this) {
                    shoot = center.shoot;
                    angle = center.angle;
                    splitradius = center.splitradius;
                    position = center.position +
                               AngleToVector(angle + angleoffset - 1.5707964f) * splitradius;
                    // A radius-10 collision circle sits 15 units beyond the arm's tip. Radius-3
                    // circles placed at tenths of splitradius along the line from the hub cover
                    // the arm itself; when splitradius is 0 they all sit on the hub.
                    CollisionRadiusPlayer(center.position +
                                          AngleToVector(angle + angleoffset - 1.5707964f) * (splitradius + 15f),
                        10, 5f, master);
                    for (float armfraction = 0f; armfraction < 1f; armfraction += 0.1f) {
                        CollisionRadiusPlayer(center.position +
                                              AngleToVector(angle + angleoffset - 1.5707964f) *
                                              (splitradius * armfraction), 3, 5f, master);
                    }

                    base.Update();
                    return;
                }

                // The homing offset rotates 0.02 rad per frame in the shot's direction, so the
                // extra pull it adds while homing turns a full circle about every 314 frames.
                homingoffset = RotateVectorAroundPoint(homingoffset, Vector2.Zero, 0.02f * direction);
                if (!shoot) {
                    // The closest of the master's position and its copies one playwidth left and
                    // right is used, so the shot follows the near copy when the master is by the
                    // wrap edge.
                    Vector2 target = master.position;
                    Vector2 nearesttarget = target;
                    for (int i = -1; i <= 1; i += 2) {
                        if (DistanceSq(position, target + new Vector2(playwidth * i, 0f)) <
                            DistanceSq(position, target)) {
                            nearesttarget = target + new Vector2(playwidth * i, 0f);
                        }
                    }

                    target = nearesttarget;
                    // Y eases 1/20 of the gap per frame toward the target with a ±10 bob, since
                    // sin(actiontimer / 240 · 3π) repeats every 160 actiontimer ticks. X eases
                    // more slowly, 1/50 of the gap, toward a point 70 units to the direction side.
                    position.Y += (target.Y +
                                   (float)Math.Sin(master.actiontimer / 240f * 3.1415927f * 3f) * 10f -
                                   position.Y) / 20f;
                    position.X += (target.X + direction * 70 - position.X) / 50f;
                    // While the shot is 20 to 80 % inside the portal, one particle per frame
                    // spawns on the portal line; the j/k loop runs exactly once.
                    if (InPortalPercent() > 0.2f && InPortalPercent() < 0.8f) {
                        for (int j = 1, k = 0; k < j; k++) {
                            new Particle(
                                new Vector2(position.X + RandUnit() * 30f, master.portaly),
                                new Vector2(0f, RandUnit() * 1f), 2, 0.7f, 0f, Color.White, c, 0f, 30);
                        }
                    }
                } else {
                    // The first shot frame sets a knockback of (4·direction, −8), which decays
                    // further down.
                    if (!firstframeshot) {
                        firstframeshot = true;
                        knockback = new Vector2(direction, -2f) * 4f;
                    }

                    float openness = 0f;
                    float maxsplitradius = 60f;
                    int easeframes;
                    // In is closed. After more than 700 shot frames the hub starts fleeing. Until
                    // then, once it has spent at least 30 frames in this mode, it opens when the
                    // nearest player is within 150 units (22500 = 150²).
                    if (mode == Mode.In) {
                        openness = 0f;
                        if (frame > 700) {
                            fleeing = true;
                        }

                        modetimer++;
                        if (modetimer >= 30 &&
                            DistanceSq(position, GetNearestPlayer(position)) < 22500f && !fleeing) {
                            mode = Mode.InToOut;
                            modetimer = 0;
                        }
                    } else if (mode == Mode.Out) {
                        openness = 1f;
                        modetimer++;
                        if (modetimer >= 120) {
                            mode = Mode.OutToIn;
                            modetimer = 0;
                        }
                    } else {
                        // Cosine easing over 120 frames. For OutToIn, openness runs 1 → 0.5 at frame
                        // 60 → 0 at frame 120. InToOut flips this to 0 → 1, so splitradius eases
                        // between 0 and 60.
                        easeframes = 120;
                        openness = (float)Math.Cos(modetimer * 3.1415927f / easeframes) * 0.5f + 0.5f;
                        if (mode == Mode.InToOut) {
                            openness = 1f - openness;
                        }

                        splitradius = maxsplitradius * openness;
                        modetimer++;
                        // After 120 frames the transition lands in Out or In, and modetimer
                        // restarts so the next mode counts from 0.
                        if (modetimer >= 120) {
                            if (mode == Mode.InToOut) {
                                mode = Mode.Out;
                            } else {
                                mode = Mode.In;
                            }

                            modetimer = 0;
                        }
                    }

                    // While fleeing, the target velocity keeps half the current horizontal speed
                    // and adds 1.5 vertically away from the nearest player. Speed moves 1/20 of
                    // the way to it each frame.
                    if (fleeing) {
                        Vector2 fleespeed = speed;
                        fleespeed.X /= 2f;
                        if (position.Y < GetNearestPlayer(position).Y) {
                            fleespeed.Y -= 1.5f;
                        } else {
                            fleespeed.Y += 1.5f;
                        }

                        speed += (fleespeed - speed) / 20f;
                        // Once the hub is more than 90 units (60 + 30) off screen, it deletes
                        // itself and every starfish arm in enemyshots whose center is this hub.
                        if (!OnScreen(position, (int)maxsplitradius + 30)) {
                            delete = true;
                            foreach (EnemyShot enemyShot in enemyshots) {
                                if (enemyShot is Main.PyphoraStarfish &&
                                    (enemyShot as Main.PyphoraStarfish).center == this) {
                                    enemyShot.delete = true;
                                }
                            }
                        }
                    } else {
                        // The homing speed is 2.5 when closed and 1 when open, times (1 +
                        // enemytype). For example, enemytype 1 at openness 0.5 gives 1.75 · 2 =
                        // 3.5. The rotating homingoffset adds a sideways pull of homingoffset/500
                        // of that speed.
                        float homingspeed = MathHelper.Lerp(2.5f, 1f, openness);
                        homingspeed *= 1 + master.enemytype;
                        speed += (AngleToVector(AngleTo(position,
                                      GetNearestPlayer(position))) * homingspeed + homingoffset / 500f * homingspeed -
                                  speed) / 20f;
                        // The spin rate rises with openness: 1/300 rad per frame when closed and
                        // 1/50 when open, with the sign taken from direction.
                        angle += direction / MathHelper.Lerp(300f, 50f, openness);
                    }

                    // On every 12th modetimer value while not closed, a sound plays whose volume
                    // scales with openness and whose pitch argument runs from −1 when closed to +1
                    // when open.
                    if (modetimer % 12 == 0 && center == this && openness > 0.01f) {
                        Sound.Play("gloopup",
                            Sound.GetVolumeMultPlayerProximity(position, 100f, 500f) * openness,
                            -1f + openness * 2f, true, position);
                    }

                    frame++;
                }

                // Only the hub reaches this point. Knockback from the first shot frame or from a
                // shield hit is added on top of the base movement and shrinks by 8 % per frame.
                position += knockback;
                knockback *= 0.92f;
                base.Update();
                // Arms return before this line, so the shared kick flag on the hub is reset once
                // per hub update.
                kicked = false;
                // While the hub is off screen (64-unit margin), it takes up to four extra speed
                // steps in the same frame and stops as soon as it is back on screen.
                if (center == this && !OnScreen(position, 64)) {
                    for (int j = 0; j < 4; j++) {
                        if (!OnScreen(position, 64)) {
                            position += speed;
                        }
                    }
                }
            }

            /// <summary>
            /// Hub and arms share one kick flag on the hub. The first piece to touch a shield sets
            /// it, and later pieces return at once until the hub's Update clears it. The speed that
            /// base.ShieldCollision leaves, doubled, becomes the hub's knockback, and this piece's
            /// own speed is then put back, so the hit moves the starfish only through knockback.
            /// </summary>
            public override void ShieldCollision() {
                if (center.kicked) {
                    return;
                }

                center.kicked = true;
                Vector2 savedspeed = speed;
                base.ShieldCollision();
                center.knockback = speed * 2f;
                speed = savedspeed;
            }

            /// <summary>
            /// Empty override: reflecting has no effect on a starfish.
            /// </summary>
            public override void Reflect(int[] newshottype, Vector2 reflectpoint) {
            }

            public override void Delete() {
                delete = true;
                base.Delete();
            }

            /// <summary>
            /// Empty override; the starfish draws only in DrawSpecial.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture) {
            }

            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture,
                Texture2D shottexture, Matrix cameramatrix) {
                // The hub draws nothing. An arm with hideuntilshot stays hidden until shoot is
                // set, because && binds tighter than ||.
                if (hideuntilshot && !shoot || center == this) {
                    return;
                }

                Vector2 hubpos = position;
                SpriteEffects effects = SpriteEffects.None;
                Vector2 spriteorigin = new Vector2(32f, 32f);
                // All sprites are drawn with additive blending inside enemyEffectH's first pass,
                // and each Begin here must keep its matching End below.
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None,
                    cameramatrix);
                enemyEffectH.Begin();
                enemyEffectH.CurrentTechnique.Passes[0].Begin();
                // Two layers, wide (0.4) then narrow (0.15), each drawn at two animation frames 8
                // apart in the 16-frame strip and rotated π from the arm's direction. Scale Y is
                // splitradius / 25, so a fully open arm (60) is stretched 2.4 times. The source
                // height shrinks with InPortalPercent; for example, at 50 % only the top 32 of 64
                // rows are drawn.
                for (int i = 0; i < 2; i++) {
                    int offsetframe = (int)(animframe + 8f) % 16;
                    DrawBasicLooped(spriteBatch, tex, position,
                        new Rectangle((int)animframe * 64, 0, 64,
                            (int)(64f - 64f * InPortalPercent())), center.angle + angleoffset + 3.1415927f,
                        new Vector2(0.4f - i * 0.25f, splitradius / 25f) * size / 128f,
                        new Color(c.R, c.B, c.G), effects, spriteorigin);
                    DrawBasicLooped(spriteBatch, tex, position,
                        new Rectangle(offsetframe * 64, 0, 64, (int)(64f - 64f * InPortalPercent())),
                        center.angle + angleoffset + 3.1415927f,
                        new Vector2(0.4f - i * 0.25f, splitradius / 25f) * size / 128f,
                        new Color(c.R, c.B, c.G), effects, spriteorigin);
                }

                // One more sprite at the arm's own position at unit scale, without the π turn.
                DrawBasicLooped(spriteBatch, tex, hubpos,
                    new Rectangle((int)animframe * 64, 0, 64, (int)(64f - 64f * InPortalPercent())),
                    center.angle + angleoffset, Vector2.One * size / 128f, new Color(c.R, c.B, c.G),
                    effects, spriteorigin);
                enemyEffectH.End();
                enemyEffectH.CurrentTechnique.Passes[0].End();
                spriteBatch.End();
            }
        }

        public class PyphoraEel : Main.PyphoraShot {
            private int direction;

            private Texture2D tex;

            private float animframe;

            private float animspeed = 0.2f;

            private float angle;

            /// <summary>
            /// Body points stored relative to the head position, with index 0 the newest. movements
            /// holds a unit direction for each point and is kept the same length.
            /// </summary>
            private List<Vector2> positions = new List<Vector2>();

            private List<Vector2> movements = new List<Vector2>();

            /// <summary>
            /// Maximum number of body points kept.
            /// </summary>
            private int length = 28;

            /// <summary>
            /// A new body point is recorded every this many frames.
            /// </summary>
            private int frequency = 4;

            private bool hideuntilshot;

            /// <summary>
            /// Set to 1 by a shield hit and reduced by 2 % each shot frame; while it is high,
            /// steering is slower.
            /// </summary>
            private float blocktime;

            /// <summary>
            /// Added to the chase target velocity at 1/100 of its size.
            /// </summary>
            private Vector2 homingoffset;

            private Color c;

            /// <summary>
            /// Two triangle strips given identical vertices; p2 is positioned one playwidth to the
            /// right of p.
            /// </summary>
            private Particle3D p;

            private Particle3D p2;

            /// <summary>
            /// Starts with an angle of −π/2 and an empty body. Each strip gets two vertices per
            /// body point, 56 for length 28.
            /// </summary>
            public PyphoraEel(Vector2 pos, Vector2 homingoffset, bool hideuntilshot, int direction, Color c,
                Texture2D tex, Main.Pyphora master) {
                this.master = master;
                this.direction = direction;
                position = pos;
                this.hideuntilshot = hideuntilshot;
                this.homingoffset = homingoffset;
                this.tex = tex;
                this.c = c;
                angle = -1.5707964f;
                height = 96;
                length = 28;
                p = new Particle3D(tex, PrimitiveType.TriangleStrip, SpriteBlendMode.Additive, length * 2,
                    Color.White, false);
                p2 = new Particle3D(tex, PrimitiveType.TriangleStrip, SpriteBlendMode.Additive, length * 2,
                    Color.White, false);
                Init();
            }

            public override void Update() {
                // Set in the flee phase and cleared if any body point is still within the vertical
                // play band; if it is still set after the loop below, the eel is deleted.
                bool mightbegone = false;
                Vector2 prevheadpos = position;
                // 7 at enemytype 0 and 14 at enemytype 1.
                float chasespeed = 7f;
                chasespeed *= 1 + master.enemytype;
                if (!shoot) {
                    // Before shooting, every body point drifts by (−direction/2, 1) per frame,
                    // since 28 / length is 1 at the default length. Each point is clamped so that
                    // its absolute Y (head Y plus stored offset) never exceeds master.portaly.
                    Vector2 driftstep = new Vector2(-direction / 2f, 1f) * 28f / length;
                    for (int i = 0; i < positions.Count<Vector2>(); i++) {
                        positions[i] = positions[i] + driftstep;
                        if (positions[i].Y + position.Y > master.portaly) {
                            positions[i] = new Vector2(positions[i].X, master.portaly - position.Y);
                        }
                    }

                    // All directions point along (−direction, 2), matching the drift.
                    for (int i = 0; i < movements.Count<Vector2>(); i++) {
                        movements[i] = AngleToVector(AngleTo(Vector2.Zero,
                            new Vector2(-direction, 2f)));
                    }

                    Vector2 target = master.position;
                    Vector2 nearesttarget = target;
                    for (int i = -1; i <= 1; i += 2) {
                        if (DistanceSq(position, target + new Vector2(playwidth * i, 0f)) <
                            DistanceSq(position, target)) {
                            nearesttarget = target + new Vector2(playwidth * i, 0f);
                        }
                    }

                    target = nearesttarget;
                    // Hovers 50 units above the nearest master copy with the same 160-tick ±10 bob
                    // as the starfish, and eases X toward a point 100 units to the direction side.
                    position.Y += (target.Y - 50f +
                                   (float)Math.Sin(master.actiontimer / 240f * 3.1415927f * 3f) * 10f -
                                   position.Y) / 20f;
                    position.X += (target.X + direction * 100 - position.X) / 50f;
                    // Once the head is more than height/2 (48) above the portal line, angle eases
                    // 1/20 per frame toward −π/2 + 0.4·direction.
                    if (position.Y < master.portaly - height / 2) {
                        angle += (-1.5707964f + direction * 0.4f - angle) / 20f;
                    }

                    // Spawns one portal particle per frame while the eel is 10 to 90 % inside the
                    // portal.
                    if (InPortalPercent() > 0.1f && InPortalPercent() < 0.9f) {
                        for (int j = 1, k = 0; k < j; k++) {
                            new Particle(
                                new Vector2(position.X + RandUnit() * 30f, master.portaly),
                                new Vector2(0f, RandUnit() * 1f), 2, 0.7f, 0f, Color.White, c, 0f, 30);
                        }
                    }
                } else {
                    // On the first shot frame the eel launches at twice chasespeed along its
                    // current angle, and frame restarts so the 600-frame chase timer counts from
                    // the shot.
                    if (!firstframeshot) {
                        firstframeshot = true;
                        speed = AngleToVector(angle) * chasespeed * 2f;
                        frame = 0;
                    }

                    animspeed = 0.5f;
                    Vector2 desiredspeed = speed;
                    // In the chase phase the eel wraps its position and aims at the nearest player
                    // at chasespeed. It adds a unit vector turning by frame/40 rad (a full turn
                    // about every 251 frames) and homingoffset/100.
                    if (frame < 600) {
                        position = Loop(position);
                        Vector2 nearestPlayer = GetNearestPlayer(position);
                        desiredspeed = nearestPlayer - position;
                        desiredspeed = AngleToVector(AngleTo(Vector2.Zero, desiredspeed)) * chasespeed;
                        desiredspeed += AngleToVector(1.5707964f + frame / 40f * direction) * 1f;
                        desiredspeed += homingoffset / 100f;
                    } else {
                        // After 600 frames the eel flees. mightbegone marks the eel as possibly gone, to
                        // be cleared if any body point is still in the vertical play band.
                        desiredspeed = AngleToVector(AngleTo(Vector2.Zero, desiredspeed)) * chasespeed;
                        desiredspeed.X /= 2f;
                        if (position.Y < GetNearestPlayer(position).Y) {
                            desiredspeed.Y -= chasespeed / 2f;
                        } else {
                            desiredspeed.Y += chasespeed / 2f;
                        }

                        mightbegone = true;
                    }

                    // Steering closes 1/60 of the gap per frame normally and 1/180 right after a
                    // shield block. For example, 20 frames after a block, blocktime is 0.98^20 ≈
                    // 0.67, so the divisor is about 140.
                    speed += (desiredspeed - speed) / (60f + blocktime * 120f);
                    blocktime *= 0.98f;
                    // 1.44 is 1.2². Speed is kept between 1.2 and chasespeed/2, for example between 1.2
                    // and 3.5 at enemytype 0.
                    if (DistanceSq(Vector2.Zero, speed) < 1.44f) {
                        speed.Normalize();
                        speed *= 1.2f;
                    }

                    if (DistanceSq(Vector2.Zero, speed) > chasespeed / 2f * (chasespeed / 2f)) {
                        speed.Normalize();
                        speed *= chasespeed / 2f;
                    }

                    // While shot, the facing always follows velocity.
                    angle = AngleTo(Vector2.Zero, speed);
                }

                // Keeps animframe in [0, 8).
                animframe += animspeed;
                if (animframe >= 8f) {
                    animframe -= 8f;
                }

                base.Update();
                // Points are stored relative to the head, so subtracting the head's full
                // displacement this frame, including Loop and base.Update, keeps the body fixed in
                // the world while the head moves.
                for (int j = 0; j < positions.Count<Vector2>(); j++) {
                    positions[j] = positions[j] - (position - prevheadpos);
                }

                // Every fourth frame a point is inserted at the head. Its direction is taken from
                // the new point toward the previous one, or is (0, −1) for the very first point.
                // Past length points, the oldest point and its direction are dropped together.
                if (frame % frequency == 0) {
                    positions.Insert(0, Vector2.Zero);
                    if (positions.Count<Vector2>() == 1) {
                        movements.Insert(0, new Vector2(0f, -1f));
                    } else {
                        movements.Insert(0, AngleToVector(AngleTo(positions[0], positions[1])));
                    }

                    if (positions.Count<Vector2>() > length) {
                        positions.RemoveAt(positions.Count<Vector2>() - 1);
                        movements.RemoveAt(movements.Count<Vector2>() - 1);
                    }
                }

                // p starts at the origin and p2 one playwidth to the right. Each time a body
                // point, offset by p's running shift, lies past playwidth, both shift one
                // playwidth left, so p2 always stays one playwidth to the right of p.
                p.position = Vector2.Zero;
                p2.position = new Vector2(playwidth, 0f);
                for (int j = 0; j < positions.Count<Vector2>(); j++) {
                    Vector2 pointpos = positions[j] + position + p.position;
                    if (pointpos.X > playwidth) {
                        p.position.X -= playwidth;
                        p2.position.X -= playwidth;
                    }
                }

                // Fractional sampling offset between insertions: frame % 4 of 0, 1, 2, 3 gives
                // 0.75, 0.5, 0.25, 0. Body samples therefore slide along the trail instead of
                // jumping when a point is added.
                float slideoffset = (frequency - 1 - frame % frequency) / (float)frequency;
                for (int j = 0; j < length; j += 1) {
                    // Half-width of 16, perpendicular to the local direction.
                    Vector2 sideoffset = RotateVectorAroundPoint(GetMovement(j + slideoffset),
                        Vector2.Zero, 1.5707964f) * 16f;
                    Vector2 zero = new Vector2(0f, 0f);
                    // waveamp is 0 at the head and peaks at 1 mid-body (j = 14 of 28). bodywave is
                    // a sine that travels back along the body, lagging 4 frames per point, at 0.4
                    // of the half-width.
                    float waveamp = (float)Math.Sin(j * 3.1415927f * 1f / length);
                    Vector2 bodywave = (float)Math.Sin((frame - j * frequency) / 4f) *
                                      sideoffset * waveamp * 0.4f;
                    Vector3 vertexpos =
                        new Vector3(position + GetPos(j + slideoffset) + sideoffset + zero + bodywave, 0f);
                    // U runs from pixel 66 to 1024 of the texture across the body. V is 0 on one
                    // side and 1 on the other, swapped when direction is negative so the texture
                    // is mirrored.
                    Vector2 texturecoordinate = new Vector2(
                        MathHelper.Lerp(66f, 1024f, j / (float)(length - 1)) / p.texture.Width,
                        0f);
                    if (direction < 0) {
                        texturecoordinate.Y = 1f;
                    }

                    // Vertex 2j lies on the + side and 2j+1 on the − side, the alternating order a
                    // triangle strip needs to form quads between consecutive points.
                    p.vertices[j * 2] = new VertexPositionColorTexture(vertexpos, Color.White,
                        texturecoordinate);
                    p2.vertices[j * 2] = new VertexPositionColorTexture(vertexpos, Color.White,
                        texturecoordinate);
                    vertexpos = new Vector3(
                        position + GetPos(j + slideoffset) - sideoffset + zero + bodywave, 0f);
                    texturecoordinate.Y = 1f - texturecoordinate.Y;
                    p.vertices[j * 2 + 1] = new VertexPositionColorTexture(vertexpos, Color.White,
                        texturecoordinate);
                    p2.vertices[j * 2 + 1] = new VertexPositionColorTexture(vertexpos, Color.White,
                        texturecoordinate);
                    // Only points 1 through Count − 4 collide or spark, which skips the head point
                    // and the tail.
                    if (0 < j &&
                        j < positions.Count<Vector2>() - 3) {
                        // When shot, each such point adds "electric:1" to collisioninfo and a
                        // radius-5 collision circle.
                        if (shoot) {
                            collisioninfo.Add("electric:1");
                            CollisionRadiusPlayer(position + GetPos(j + slideoffset) + bodywave, 5, 10f,
                                master);
                        }

                        // A point can spark at most once every 40 frames (frame % 40 must equal j,
                        // since j < 28), with a 1 in 4 chance, and never in the last six points.
                        if (frame % 40 == j % 40 && j < positions.Count<Vector2>() - 6 &&
                            rand.Next(0, 4) == 0) {
                            ParticleSp particleSp = new ParticleSp(ParticleSpType.Lightning);
                            particleSp.position = position + GetPos(j + slideoffset) + bodywave;
                            particleSp.position2 = particleSp.position;
                            Vector2 movement = GetMovement(j + slideoffset);
                            if (!shoot) {
                                movement /= 2f;
                            }

                            // The bolt spans 20 units along the body direction, or 10 before
                            // shooting. Its width is 2.5 times the default before shooting and 5
                            // times after, and it lasts 10 frames.
                            particleSp.position += movement * 10f;
                            particleSp.position2 -= movement * 10f;
                            if (!shoot) {
                                particleSp.laserwidth *= 2.5f;
                            } else {
                                particleSp.laserwidth *= 5f;
                            }

                            particleSp.deletetime = 10;
                            if (rand.Next(0, 3) == 0 && shoot) {
                                Sound.Play("zap",
                                    Sound.GetVolumeMultPlayerProximity(particleSp.position, 100f,
                                        500f) * 0.4f, 1f, true, particleSp.position);
                            }
                        }
                    }

                    if (mightbegone) {
                        Vector2 bodypoint = position + GetPos(j + slideoffset) + bodywave;
                        if (bodypoint.Y > -16f && bodypoint.Y < playheight + 16) {
                            mightbegone = false;
                        }
                    }
                }

                // No body point was within 16 units of the vertical play band, so the eel is
                // removed along with its strips.
                if (mightbegone) {
                    Delete();
                    delete = true;
                }

                frame++;
            }

            /// <summary>
            /// Linearly interpolates between neighbouring points; for example, i = 2.25 gives 75 %
            /// of positions[2] plus 25 % of positions[3]. Any i at or past Count − 1 returns the
            /// last point.
            /// </summary>
            private Vector2 GetPos(float i) {
                if (i >= positions.Count<Vector2>() - 1) {
                    return positions[positions.Count<Vector2>() - 1];
                }

                return Vector2.Lerp(positions[(int)i], positions[(int)i + 1], i - (int)i);
            }

            /// <summary>
            /// Same interpolation as GetPos, applied to movements.
            /// </summary>
            private Vector2 GetMovement(float i) {
                if (i >= movements.Count<Vector2>() - 1) {
                    return movements[movements.Count<Vector2>() - 1];
                }

                return Vector2.Lerp(movements[(int)i], movements[(int)i + 1], i - (int)i);
            }

            /// <summary>
            /// Flags both strips as well, so they do not outlive the eel.
            /// </summary>
            public override void Delete() {
                p.delete = true;
                p2.delete = true;
                base.Delete();
            }

            public override void OnOffScreenDelete() {
                p.delete = true;
                p2.delete = true;
                base.OnOffScreenDelete();
            }

            /// <summary>
            /// After the base response, blocktime = 1 makes steering three times slower (divisor
            /// 180 instead of 60), recovering over the following frames.
            /// </summary>
            public override void ShieldCollision() {
                base.ShieldCollision();
                blocktime = 1f;
            }

            /// <summary>
            /// Both draw overrides are empty; the eel's body exists only as the vertices written
            /// into p and p2 each Update.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture) {
            }

            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture,
                Texture2D shottexture, Matrix cameramatrix) {
            }
        }

        public partial class Eadrarm : Main.Enemy {
            private List<Main.Eadrarm.Action> actions = new List<Main.Eadrarm.Action>();

            private Texture2D tex;

            private Vector2 movedir = Vector2.Zero;

            private bool calculatehp = true;

            private float spawnanim;

            private float movetimer;

            private float angle;

            private float shootangle;

            private bool isHead;

            private List<Main.Eadrarm> segments;

            private Main.Eadrarm head;

            private int hptotal;

            private int hpmaxtotal;

            private int maxsegment;

            private bool damagecolorflash = true;

            private Vector2 startingmoveoffset;

            private float startingmovetime;

            private int startingmovemaxtime;

            private float movespeed;

            private float move;

            private int attackdelay;

            private int atktimer;

            /// <summary>
            /// Weapon id for each of three slots; colors holds the matching tint at the same index.
            /// </summary>
            private int[] weapons;

            private Color[] colors;

            private int currentcolor;

            private int mouthanim;

            private bool exploded;

            private int explodedelay;

            private bool destroyed;

            private List<Main.ParticleSp> lightninginmouth = new List<Main.ParticleSp>();

            private float lightningdelay = 1f;

            private float speedaddpercent = 1f;

            /// <summary>
            /// Builds the head segment: it places the spawn point, loads the texture, sets 1000
            /// hitpoints, disables the aura and random colour, then picks weapons before Init and
            /// registration in enemies.
            /// </summary>
            public Eadrarm(int type, int subtype, Vector2 spawnposition, bool layer) {
                enemytype = type;
                position = FindSpawnPoint(spawnposition, true);
                tex = Enemy.Content.Load<Texture2D>("bosses/eadrarm");
                hitpoints = 1000;
                bosscombothresholddrain *= 1f;
                // The combo threshold is one minus the drain.
                bosscombothreshold = 1f - bosscombothresholddrain;
                isHead = true;
                aurasize = 3f;
                noaura = true;
                ignorerandomcolor = true;

                // Each slot draws from 0–9 up to 50 times until its weapon is not a repeat (unless
                // Randomized) and its colour is not too close to an earlier slot's. A slot that
                // uses up its tries gets −1. The whole set is then checked, and any failure
                // repeats the draw for all three slots.
                bool weaponsvalid = false;
                weapons = new int[3];
                colors = new Color[weapons.Length];
                while (!weaponsvalid) {
                    int[] weaponpool = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
                    for (int i = 0; i < weapons.Length; i++) {
                        bool reroll = true;
                        int triesleft = 50;
                        while (reroll && triesleft > 0) {
                            triesleft--;
                            weapons[i] = weaponpool[rand.Next(0, weaponpool.Length)];
                            colors[i] = Items.GetItemColor(weapons[i]);
                            Color originalcolor = colors[i];
                            // Channels are shifted so the smallest is 0 and scaled so the largest
                            // is 255, then blended halfway back to the item colour. For example,
                            // (200, 100, 50) becomes (255, 85, 0), then about (227, 92, 25).
                            // Colours with all channels equal skip scaling, so there is no
                            // division by zero.
                            byte minchannel = byte.MaxValue;
                            byte maxchannel = 0;
                            if (colors[i].R > maxchannel) {
                                maxchannel = colors[i].R;
                            }

                            if (colors[i].G > maxchannel) {
                                maxchannel = colors[i].G;
                            }

                            if (colors[i].B > maxchannel) {
                                maxchannel = colors[i].B;
                            }

                            if (colors[i].R < minchannel) {
                                minchannel = colors[i].R;
                            }

                            if (colors[i].G < minchannel) {
                                minchannel = colors[i].G;
                            }

                            if (colors[i].B < minchannel) {
                                minchannel = colors[i].B;
                            }

                            if (maxchannel != minchannel) {
                                colors[i].R -= minchannel;
                                colors[i].G -= minchannel;
                                colors[i].B -= minchannel;
                                colors[i].R = (byte)(colors[i].R * (int)byte.MaxValue / (maxchannel - minchannel));
                                colors[i].G = (byte)(colors[i].G * (int)byte.MaxValue / (maxchannel - minchannel));
                                colors[i].B = (byte)(colors[i].B * (int)byte.MaxValue / (maxchannel - minchannel));
                            }

                            colors[i] = Color.Lerp(colors[i], originalcolor, 0.5f);
                            reroll = false;
                            for (int j = 0; j < i; j++) {
                                if (weapons[j] == weapons[i] && !Randomized) {
                                    reroll = true;
                                }

                                if (ColorsTooClose(colors[i], colors[j])) {
                                    reroll = true;
                                }
                            }
                        }

                        if (triesleft == 0) {
                            weapons[i] = -1;
                        }
                    }

                    // The non-short-circuit & calls SetUpEndlessBossShot for every slot even after
                    // one fails. The second loop also rejects any weapon below 1, so a draw of 0
                    // or a −1 slot forces another round.
                    weaponsvalid = true;
                    for (int i = 0; i < weapons.Length; i++) {
                        weaponsvalid = weaponsvalid & SetUpEndlessBossShot(new List<int>() { weapons[i] }, i, false,
                                  true);
                    }

                    for (int i = 0; i < weapons.Length; i++) {
                        weaponsvalid = weaponsvalid & weapons[i] >= 1;
                    }
                }

                // In the database view, the first slot is replaced with fixed values after
                // selection.
                if (inDatabase) {
                    weapons[0] = 4;
                    colors[0] = Items.GetItemColor(weapons[0]);
                    bossshotids[0] = 25;
                }

                Init();
                // With layer set, the boss goes to the front of enemies instead of the end.
                if (layer) {
                    enemies.Insert(0, this);
                    return;
                }

                enemies.Add(this);
            }
        }
    }
}
