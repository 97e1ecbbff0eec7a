/*
 * Runs each frame's behavior and drawing for a Perbeg enemy. It slides along a move vector and
 * back, and it links to the other Perbegs returned by GetConnections. Each link is filled
 * according to fillingtype. Solid links act as floors, ceilings or walls against the player, item
 * pickups and other enemies, and draw particles. Wire links keep one tripwire per connection that
 * powers on after each travel phase. Barrier links keep one SpecialTile per connection, and a
 * blocked shot on one of these tiles triggers BarrierCounterattack. The connections, wire and
 * barrier lists share indices, so entry k of wire or barrier always belongs to connections[k].
 * Update also schedules a flip animation and eye tracking, and Draw reads both from a sprite
 * atlas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Color = Microsoft.Xna.Framework.Graphics.Color;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class Perbeg : Enemy
        {
            /// <summary>
            /// Order matters here: links are rebuilt before any fill logic reads connections,
            /// collisionoffset is refreshed from the wobbled position, and base.Update runs last.
            /// </summary>
            public override void Update()
            {
                // Eases spawnpercent toward 1 by a tenth of the remaining gap each frame. For
                // example 0 becomes 0.1, then 0.19, then 0.271, and a value below 1 never passes
                // it.
                spawnpercent += (1f - spawnpercent) * 0.1f;

                // Cooldown set to 30 by BarrierCounterattack, which can fire again only once this
                // reaches zero.
                if (counterattacktime > 0)
                {
                    counterattacktime--;
                }

                // GetPos offsets the sprite 2 units along this angle, so the spin shows as a small
                // circular wobble rather than a rotation of the sprite.
                rotation += rotationspeed / 10f;

                // On frames divisible by 10 there is a 1 in 20 chance, since rand.Next(0, 20)
                // yields 0 to 19, of picking a new spin speed of 1 plus a random term scaled by
                // 0.1.
                if (frame % 10 == 0 && rand.Next(0, 20) == 0)
                {
                    rotationspeed = 1f + RandUnit() * 0.1f;
                }

                // brickheight doubles as the number of frames the Perbeg rests at each end of its
                // path.
                int thickness = brickheight;

                // Travel cycle: the Perbeg moves while movetime is below totaltraveltime, then
                // rests, then reverses. With totaltraveltime 60 and thickness 16 it moves at
                // movetime 1 to 59, rests from 60 to 75, and at 76 resets to 0 and flips movedir.
                movetime++;
                if (movetime < totaltraveltime)
                {
                    position += move * movedir;
                }

                if (movetime >= totaltraveltime + thickness)
                {
                    movetime = 0;
                    movedir *= -1;
                }

                // A dead or deleted partner flags the links for a rebuild in the block below.
                if (connections != null)
                {
                    for (int i = 0; i < connections.Count(); i++)
                    {
                        if (connections[i].delete || connections[i].dead)
                        {
                            connectiondead = true;
                        }
                    }
                }

                // Links are built on frame 0 and rebuilt whenever a partner died, so later loops
                // can index connections without a null check.
                if ((frame == 0 || connectiondead))
                {
                    connectiondead = false;
                    connections = GetConnections();
                    if (fillingtype == FillingType.Wire)
                    {
                        // One tripwire per connection, index-aligned with connections; autodelete
                        // is off so the wires persist between frames.
                        wire = new List<LeetheeTripwire>(connections.Count());
                        for (int i = 0; i < connections.Count(); i++)
                        {
                            wire.Add(new LeetheeTripwire(0, position, this));
                            wire[i].autodelete = false;
                        }
                    }
                    if (fillingtype == FillingType.Barrier)
                    {
                        // Old barrier tiles are marked broken before the list is replaced, so
                        // tiles from the previous link set do not linger.
                        if (barrier != null)
                        {
                            for (int i = 0; i < barrier.Count(); i++)
                            {
                                barrier[i].broken = true;
                            }
                        }
                        barrier = new List<SpecialTile>(connections.Count());
                        for (int i = 0; i < connections.Count(); i++)
                        {
                            // Each tile starts as a single point at this Perbeg's screen-space
                            // position, camera subtracted. Its real endpoints are written every
                            // frame through nextpos1 and nextpos2 further down.
                            SpecialTile bar = CreateBarrier(position + new Vector2(-camera, 0), position + new Vector2(-camera, 0));
                            // A barrier whose partner is Solid gets platformtype 1.
                            if (connections[i].fillingtype == FillingType.Solid)
                            {
                                bar.platformtype = 1;
                            }
                            bar.link = this;
                            barrier.Add(bar);
                        }
                    }
                }
                // Only a Solid Perbeg resolves collisions. It does so for every link, including
                // links to Wire and Barrier partners.
                if (fillingtype == FillingType.Solid)
                {
                    for (int i = 0; i < connections.Count(); i++)
                    {
                        // Partners closer than 2 units (squared distance 4) are skipped.
                        if (DistanceSq(position, connections[i].position) > 4)
                        {
                            Vector2 point1 = position;
                            Vector2 point2 = connections[i].position;
                            int platthickness = brickheight;

                            // Splits the link into brickheight-long pieces for the particle trail,
                            // with at least one piece. For example, a 100-unit link with
                            // brickheight 16 gives 6 pieces.
                            int piececount = (int)Distance(point1, point2) / platthickness;

                            if (piececount == 0)
                            {
                                piececount = 1;
                            }

                            // The piece count uses raw positions, but drawing and collision use
                            // the wobbled GetPos points from here on.
                            point1 = GetPos();
                            point2 = connections[i].GetPos();

                            // Even pieces are drawn on even frames and odd pieces on odd frames,
                            // which halves the particles spawned per frame.
                            for (int j = frame % 2; j < piececount; j += 2)
                            {
                                Vector2 pos1 = point1 + (point2 - point1) * ((float)j / piececount);
                                Vector2 pos2 = point1 + (point2 - point1) * ((float)(j + 1) / piececount);
                                // Particle size scales with piece length over 50, and r aligns the
                                // particle with the link.
                                float s = Distance(pos1, pos2) / 50f;
                                float r = AngleTo(pos1, pos2);
                                float offset = RandUnit();
                                int frm = 6;
                                // Toward a Barrier partner the sideways jitter doubles, the size
                                // grows by 1.5, and 12 is passed instead of 6.
                                if (connections[i].fillingtype == FillingType.Barrier)
                                {
                                    offset *= 2f;
                                    s *= 1.5f;
                                    frm = 12;
                                }
                                new Particle(Vector2.Lerp(pos1, pos2, 0.5f + RandUnit() * 0.3f), RotateVectorAroundPoint(new Vector2(0, offset), Vector2.Zero, r), 4, s, s, new Color(1f, 1f, 1f, 0.8f), new Color(0f, 1f, 0f, 0.8f), 0f, frm, new Vector2(1, 0.05f), new Vector2(1, 0), r, 3);
                            }

                            // A single glow particle centered on the link, stretched along it by
                            // length / 595.
                            float glowlength = Distance(point1, point2) / 595;
                            new Particle((point1 + point2) / 2f, RotateVectorAroundPoint(new Vector2(0, RandUnit()), Vector2.Zero, AngleTo(point1, point2)), 5, 10f, 10f, new Color(0f, 1f, 0f, 0.8f), new Color(0f, 0f, 0f, 0f), 0f, 6, new Vector2(glowlength, 0f), new Vector2(glowlength, 1f / 100f), AngleTo(point1, point2), 5);

                            // Collects contact points for spark particles; the player contacts
                            // gathered here also decide whether Wire damage applies.
                            List<Vector2> spikecollision = new List<Vector2>();

                            // True when the partner differs in Y by more than 2, meaning the link
                            // runs vertically and acts as a wall. False means a level link that
                            // acts as a floor or ceiling.
                            bool ishorizontal = Math.Abs(connections[i].position.Y - position.Y) > 2;

                            // A dodge-rolling Savant with dodgerolltime strictly between 0 and 1
                            // is tested at 10 substeps instead of 1, so a fast roll cannot pass
                            // through the link in one frame.
                            int itr = 1;
                            if (player is Savant && player.dodgerolltime > 0f && player.dodgerolltime < 1f)
                            {
                                itr = 10;
                            }

                            // Each substep backs the player's position up along this frame's
                            // velocity by k / itr. With itr 10 and k 9 that is 90% of the velocity
                            // back. Only k == 0, the current position, records a contact point.
                            for (int k = itr - 1; k >= 0; k--)
                            {
                                Vector2 pp = player.position;
                                pp -= new Vector2(player.xspeed * player.direction, player.yspeed) * ((float)k / itr);
                                // Orders the endpoints left to right, so the span test below needs
                                // only point1.X < point2.X.
                                if (!ishorizontal)
                                {
                                    if (point2.X < point1.X)
                                    {
                                        Vector2 switcher = point2;
                                        point2 = point1;
                                        point1 = switcher;
                                    }
                                    // The link span is widened by 12 on each side, and a player
                                    // who is controlling an enemy is ignored.
                                    if (pp.X > point1.X - 12f && pp.X < point2.X + 12f && player.enemycontrolling == null)
                                    {
                                        // Standing on the link: the player's position lies from 2
                                        // above the line to under 20 below it. A Savant is always
                                        // snapped onto the line. Other players are snapped only
                                        // while falling, and their yspeed is then set to 2.
                                        if (Math.Abs(pp.Y - position.Y) < 20 && pp.Y >= position.Y - 2f && player.alive && !inDatabase)
                                        {
                                            if (player is Savant)
                                            {
                                                player.position.Y = position.Y;
                                                player.ridingtime = 2;
                                                // A Savant falling during a dodge roll loses its
                                                // vertical dodge component, so the roll does not
                                                // keep pushing down through the platform.
                                                if (player.dodgerolltime > 0f && player.yspeed > 0f)
                                                {
                                                    (player as Savant).dodgedir.Y = 0f;
                                                    player.yspeed = 0f;
                                                }
                                            }
                                            if (!(player is Savant) && player.yspeed > 0f)
                                            {
                                                player.position.Y = position.Y;
                                                player.ridingtime = 2;
                                                if (!(player is Savant))
                                                {
                                                    player.yspeed = 2f;
                                                }
                                                if (player is Savant && player.dodgerolltime > 0f && player.yspeed > 0f)
                                                {
                                                    (player as Savant).dodgedir.Y = 0f;
                                                    player.yspeed = 0f;
                                                }
                                            }
                                            // overlappingspikes is set for every substep that
                                            // touches the link.
                                            player.overlappingspikes = true;
                                            if (k == 0)
                                            {
                                                spikecollision.Add(pp);
                                            }
                                        }

                                        // playeroffset is a point 65 above the player's position.
                                        // If that point comes within extramove of the link, the
                                        // link acts as a ceiling.
                                        float playeroffset = pp.Y - 65f;
                                        // The catch band grows with vertical speed per substep and
                                        // with the link's own motion, and it is at least 15. For
                                        // example, yspeed 8 at one substep gives 13, which is
                                        // raised to 15.
                                        float extramove = Math.Abs(player.yspeed) / itr + 5;

                                        if (movetime < totaltraveltime)
                                        {
                                            extramove += Distance(Vector2.Zero, move);
                                        }

                                        if (extramove < 15)
                                        {
                                            extramove = 15;
                                        }

                                        if (Math.Abs(playeroffset - position.Y) < extramove && player.alive && !inDatabase)
                                        {

                                            // Only an airborne player is pushed. The player's Y
                                            // becomes the link Y plus 65, so the point 65 above
                                            // the player's position sits on the link. Falling
                                            // speed is then added, and a Savant is pushed a
                                            // further extramove - 1.
                                            if (!player.onground)
                                            {
                                                player.position.Y = position.Y - (playeroffset - pp.Y);

                                                if (player.yspeed > 0f)
                                                {
                                                    player.position.Y += player.yspeed;
                                                }

                                                // A Savant rising during a dodge roll loses the
                                                // vertical dodge component and its upward speed.
                                                if (player is Savant && player.dodgerolltime > 0f && player.yspeed < 0f)
                                                {
                                                    (player as Savant).dodgedir.Y = 0f;
                                                    player.yspeed = 0f;
                                                }

                                                if (player is Savant)
                                                {
                                                    player.position.Y += extramove - 1;

                                                }
                                                // Upward or zero speed is nudged down by 0.5 each
                                                // frame the player's head stays under the link.
                                                if (player.yspeed <= 0f)
                                                {
                                                    player.yspeed += 0.5f;
                                                }

                                                player.touchingceiling = true;
                                                player.touchingceilingtime = 3;
                                            }

                                            if (k == 0)
                                            {
                                                spikecollision.Add(new Vector2(pp.X, position.Y));
                                            }
                                            player.overlappingspikes = true;
                                        }
                                    }

                                }

                                // Orders the endpoints top to bottom. The Y range then runs from 5
                                // below the top endpoint to 64 below the bottom one.
                                if (ishorizontal)
                                {
                                    if (point2.Y < point1.Y)
                                    {
                                        Vector2 switcher = point2;
                                        point2 = point1;
                                        point1 = switcher;
                                    }

                                    if (pp.Y > point1.Y + 5f && pp.Y < point2.Y + 64f && !player.touchingwall && player.enemycontrolling == null)
                                    {
                                        // Push distance from the link's X: 21, or 26 toward a
                                        // Barrier partner, plus the horizontal speed per substep.
                                        // For example, xspeed 12 at one substep gives 33.
                                        int wallthickness = 21;
                                        if (connections[i].fillingtype == FillingType.Barrier)
                                        {
                                            wallthickness = 26;
                                        }
                                        wallthickness += (int)Math.Abs(player.xspeed / itr);

                                        if (Math.Abs(pp.X - position.X) < wallthickness)
                                        {
                                            player.touchingwall = true;
                                            // The player is placed one unit beyond the push
                                            // distance on whichever side of the link they already
                                            // are.
                                            if (pp.X > position.X)
                                            {
                                                player.position.X = position.X + wallthickness + 1;
                                            }
                                            else
                                            {
                                                player.position.X = position.X - wallthickness - 1;
                                            }

                                            // Horizontal dodge motion is cancelled only when it
                                            // heads toward the link. A player left of the link
                                            // (sign -1) moving right (sign +1) is stopped, while
                                            // one moving away keeps their speed.
                                            if (player is Savant && player.dodgerolltime > 0f && Math.Sign(player.xspeed * player.direction) != Math.Sign(pp.X - position.X))
                                            {
                                                (player as Savant).dodgedir.X = 0f;
                                                player.xspeed = 0f;
                                            }
                                        }
                                        // Sparks and the overlap flag use a band 10 wider than the
                                        // push band.
                                        if (Math.Abs(pp.X - position.X) < wallthickness + 10)
                                        {
                                            if (k == 0)
                                            {
                                                spikecollision.Add(new Vector2(position.X, player.positioncenter().Y));
                                            }
                                            player.overlappingspikes = true;
                                        }
                                    }
                                }
                            }

                            // Damage applies only when the partner is a Wire and this Perbeg is
                            // resting after its travel phase. At this point spikecollision holds
                            // only player contacts, because item and enemy contacts are added
                            // afterward.
                            if (spikecollision.Count() > 0 && connections[i].fillingtype == FillingType.Wire)
                            {
                                if (movetime > totaltraveltime)
                                {
                                    // The "electric:1" tag is present in collisioninfo only for
                                    // the duration of this DamagePlayer call.
                                    collisioninfo.Add("electric:1");
                                    DamagePlayer(spikecollision[0], 10f, -1, 0, false, this);
                                    collisioninfo.Remove("electric:1");
                                }
                            }

                            // The player loop has left point1 before point2 along the link's axis,
                            // so moving each endpoint 7 units outward along n lengthens the span
                            // for item and enemy tests. The inequality check skips Normalize when
                            // the points coincide.
                            Vector2 n = point2 - point1;
                            if (point1 != point2)
                            {
                                n.Normalize();
                                point1 -= n * 7;
                                point2 += n * 7;
                            }

                            //item collision
                            for (int k = 0; k < Items.itempickups.Count(); k++)
                            {
                                // Each pickup is treated as a box of half-size size * 16, centered
                                // that far above its position.
                                float itmh = Items.itempickups[k].size * 16;
                                Vector2 itmp = Items.itempickups[k].position - new Vector2(0, itmh);

                                int prox = 20;

                                // On a wall link, an item whose right or left edge comes within 20
                                // of the link is pushed back to the side its center is on.
                                if (ishorizontal)
                                {
                                    if (itmp.Y + itmh > point1.Y && itmp.Y - itmh < point2.Y)
                                    {
                                        if (Math.Abs((itmp.X + itmh) - position.X) < prox && itmp.X + itmh > position.X)
                                        {
                                            Items.itempickups[k].position.X = position.X - itmh;
                                            spikecollision.Add(new Vector2(position.X, itmp.Y));
                                        }
                                        if (Math.Abs((itmp.X - itmh) - position.X) < prox && itmp.X - itmh < position.X)
                                        {
                                            Items.itempickups[k].position.X = position.X + itmh;
                                            spikecollision.Add(new Vector2(position.X, itmp.Y));
                                        }
                                    }
                                }
                                else
                                {
                                    // On a level link, an item landing from above gets Collide and
                                    // its position is set to the link Y + 1. An item hit from
                                    // below ends with its position 2 * itmh under the link, so its
                                    // top edge meets the line. Vertical speed is zeroed in both
                                    // cases.
                                    if (itmp.X + itmh > point1.X && itmp.X - itmh < point2.X)
                                    {
                                        if (Math.Abs((itmp.Y + itmh) - position.Y) < prox && itmp.Y + itmh > position.Y - 1f)
                                        {
                                            Items.itempickups[k].Collide();
                                            Items.itempickups[k].position.Y = position.Y - itmh - (itmp.Y - Items.itempickups[k].position.Y) + 1f;
                                            Items.itempickups[k].speed.Y = 0f;
                                            spikecollision.Add(new Vector2(itmp.X, position.Y));
                                        }
                                        if (Math.Abs((itmp.Y - itmh) - position.Y) < prox && itmp.Y - itmh < position.Y)
                                        {
                                            Items.itempickups[k].speed.Y = 0f;
                                            Items.itempickups[k].position.Y = position.Y + itmh - (itmp.Y - Items.itempickups[k].position.Y);
                                            spikecollision.Add(new Vector2(itmp.X, position.Y));
                                        }
                                    }
                                }
                            }

                            for (int k = 0; k < enemies.Count(); k++)
                            {
                                // Only living enemies that set interactWithPerbegs are handled,
                                // and other Perbegs are excluded.
                                if (enemies[k].interactWithPerbegs && !enemies[k].dead && !enemies[k].delete && !(enemies[k] is Perbeg))
                                {
                                    Vector2 enemypos = enemies[k].position;
                                    Rectangle enemyhitbox = enemies[k].perbegHitbox;

                                    if (!ishorizontal)
                                    {
                                        int enemyprox = 20;
                                        // A link that moves vertically widens the catch band by
                                        // ten times its vertical step. For example, move.Y 1.5
                                        // gives 35 instead of 20.
                                        if (movetime < totaltraveltime && move.Y != 0f)
                                        {
                                            enemyprox += (int)(Math.Abs(move.Y) * 10f);
                                        }

                                        if (enemypos.X > point1.X && enemypos.X < point2.X)
                                        {
                                            // Bottom edge near the link: if it has crossed below
                                            // the line, the enemy gets HitBottom and is clamped so
                                            // its hitbox bottom sits on the link. It is then
                                            // nudged 1 unit in the direction of its vertical
                                            // speed.
                                            if (Math.Abs((enemypos.Y + enemyhitbox.Bottom) - position.Y) < enemyprox)
                                            {
                                                if (enemypos.Y + enemyhitbox.Bottom > position.Y)
                                                {
                                                    enemies[k].HitBottom();
                                                    // A transformed Pokkaf is also given upward speed -1
                                                    // and has its platformcollisiontime reset.
                                                    if (enemies[k] is Pokkaf && (enemies[k] as Pokkaf).isTransformed)
                                                    {
                                                        enemies[k].speed.Y = -1f;
                                                        (enemies[k] as Pokkaf).platformcollisiontime = 0;
                                                    }
                                                    enemies[k].position.Y = Math.Min(enemies[k].position.Y, position.Y - enemyhitbox.Bottom);
                                                    if (enemies[k].speed.Y > 0f)
                                                    {
                                                        enemies[k].position.Y += 1f;
                                                    }
                                                    else
                                                    {
                                                        enemies[k].position.Y -= 1f;
                                                    }
                                                }
                                                // Sparks use a 5-unit wider band than the push.
                                                if (enemypos.Y + enemyhitbox.Bottom + 5f > position.Y)
                                                {
                                                    spikecollision.Add(new Vector2(enemies[k].position.X, position.Y));
                                                }
                                            }
                                            // Top edge near the link: if it is above the line, the
                                            // enemy gets HitTop and is kept below the link by its
                                            // hitbox top.
                                            if (Math.Abs((enemypos.Y + enemyhitbox.Top) - position.Y) < enemyprox)
                                            {
                                                if (enemypos.Y + enemyhitbox.Top < position.Y)
                                                {
                                                    enemies[k].HitTop();
                                                    enemies[k].position.Y = Math.Max(enemies[k].position.Y, position.Y - enemyhitbox.Top);
                                                    if (enemies[k].speed.Y > 0f)
                                                    {
                                                        enemies[k].position.Y += 1f;
                                                    }
                                                    else
                                                    {
                                                        enemies[k].position.Y -= 1f;
                                                    }
                                                }
                                                if (enemypos.Y + enemyhitbox.Top - 5f < position.Y)
                                                {
                                                    spikecollision.Add(new Vector2(enemies[k].position.X, position.Y));
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        int enemyprox = 20;


                                        // Wall link: the enemy's Y must lie strictly inside the
                                        // extended span. Crossing with the right edge pushes the
                                        // enemy left and calls HitSide(1); crossing with the left
                                        // edge pushes it right and calls HitSide(-1).
                                        if (enemypos.Y > point1.Y && enemypos.Y < point2.Y)
                                        {
                                            if (Math.Abs((enemypos.X + enemyhitbox.Right) - position.X) < enemyprox)
                                            {
                                                if (enemypos.X + enemyhitbox.Right > position.X)
                                                {
                                                    enemies[k].position.X = Math.Min(enemies[k].position.X, position.X - enemyhitbox.Right);
                                                    if (enemies[k].speed.X > 0f)
                                                    {
                                                        enemies[k].position.X += 1f;
                                                    }
                                                    else
                                                    {
                                                        enemies[k].position.X -= 1f;
                                                    }
                                                    enemies[k].HitSide(1);
                                                }
                                                if (enemypos.X + enemyhitbox.Right + 5f > position.X)
                                                {
                                                    spikecollision.Add(new Vector2(position.X, enemies[k].position.Y));
                                                }
                                            }
                                            if (Math.Abs((enemypos.X + enemyhitbox.Left) - position.X) < enemyprox)
                                            {
                                                if (enemypos.X + enemyhitbox.Left < position.X)
                                                {
                                                    enemies[k].position.X = Math.Max(enemies[k].position.X, position.X - enemyhitbox.Left);
                                                    if (enemies[k].speed.X > 0f)
                                                    {
                                                        enemies[k].position.X += 1f;
                                                    }
                                                    else
                                                    {
                                                        enemies[k].position.X -= 1f;
                                                    }
                                                    enemies[k].HitSide(-1);
                                                }
                                                if (enemypos.X + enemyhitbox.Left - 5f < position.X)
                                                {
                                                    spikecollision.Add(new Vector2(position.X, enemies[k].position.Y));
                                                }
                                            }
                                        }

                                    }
                                }
                            }

                            if (spikecollision.Count() > 0)
                            {

                                // Spark points are clamped to stay 30 units inside the endpoints
                                // along the link. Their spread direction is turned 90 degrees on a
                                // wall link so sparks scatter across it.
                                for (int k = 0; k < spikecollision.Count(); k++)
                                {
                                    if (!ishorizontal)
                                    {
                                        spikecollision[k] = new Vector2(MathHelper.Clamp(spikecollision[k].X, point1.X + 30, point2.X - 30), spikecollision[k].Y);
                                    }
                                    else
                                    {
                                        spikecollision[k] = new Vector2(spikecollision[k].X, MathHelper.Clamp(spikecollision[k].Y, point1.Y + 30, point2.Y - 30));
                                    }
                                    float widthlight = 1.5f;
                                    float lightnrot = 0f;
                                    if (ishorizontal)
                                    {
                                        lightnrot = (float)Math.PI / 2;
                                    }
                                    new Particle(spikecollision[k], RotateVectorAroundPoint(new Vector2(0, RandUnit() * 3f), Vector2.Zero, lightnrot), 4, widthlight, widthlight, new Color(1f, 1f, 1f, 1f), new Color(0f, 1f, 0f, 1f), 0f, 6, new Vector2(1, 0.25f), new Vector2(1, 0f), lightnrot);
                                }
                            }
                        }
                    }
                }


                // Wire handling runs for any Perbeg that built a wire list, whatever the partner
                // types.
                if (wire != null)
                {
                    // One frame after power-on, the zap and lightning sounds play once, at the
                    // stored zap point nearest the player's center, and the points are then
                    // cleared. closest starts at (-1000, -1000), so any stored point nearer than
                    // that replaces it.
                    if (movetime == totaltraveltime + 1 && zappos.Count() > 0)
                    {
                        Vector2 closest = new Vector2(-1000f, -1000f);
                        foreach (Vector2 keep in zappos)
                        {
                            if (DistanceSq(keep, player.positioncenter()) < DistanceSq(closest, player.positioncenter()))
                            {
                                closest = keep;
                            }
                        }
                        Sound.Play("zap", 1f, 0f, true, closest);
                        Sound.Play("lightning", 0.6f, 1f, true, closest);
                        zappos.Clear();
                    }

                    // On the power-on frame this Perbeg's own position becomes a zap point only if
                    // at least one partner is not a Wire; wire-to-wire links never power.
                    if (movetime == totaltraveltime)
                    {
                        if (connections.Count() > 0)
                        {
                            bool hascon = false;
                            for (int i = 0; i < connections.Count(); i++)
                            {
                                if (connections[i].fillingtype != FillingType.Wire)
                                {
                                    hascon = true;
                                }
                            }
                            if (hascon)
                            {
                                zappos.Add(position);
                            }
                        }
                    }
                    for (int k = 0; k < wire.Count(); k++)
                    {
                        // v1 and v2 measure how far each endpoint moved since the last frame, and
                        // their average later shifts the existing bolts so they follow the link.
                        Vector2 v1 = GetPos() - wire[k].pos;
                        Vector2 v2 = connections[k].GetPos() - wire[k].pos2;
                        wire[k].pos = GetPos();
                        wire[k].pos2 = connections[k].GetPos();
                        // The timer cycles 1 to 9 with frame, and timesincelastset is refreshed
                        // every frame the wire is updated.
                        wire[k].timer = 1 + frame % 9;
                        wire[k].timesincelastset = 5;
                        // Only links to non-Wire partners switch on and off. Links between two
                        // Wires keep whatever state they were given.
                        if (connections[k].fillingtype != FillingType.Wire)
                        {
                            if (movetime == totaltraveltime) { zappos.Add((wire[k].pos + wire[k].pos2) / 2); }
                            if (movetime >= totaltraveltime)
                            {
                                // After power-on, width starts at 3 and falls to 1 within 15
                                // frames. Before power-on it falls from 1 to 0 within 15 frames of
                                // the reset, and the wire stays disabled.
                                wire[k].width = 1 + MathHelper.Clamp(1 - ((movetime - totaltraveltime) / 15), 0, 1) * 2;
                                wire[k].enabled = true;
                            }
                            else
                            {
                                wire[k].width = Math.Max(1 - movetime / 15, 0);
                                wire[k].enabled = false;
                            }
                        }
                        for (int i = 0; i < wire[k].sublightnings.Count(); i++)
                        {
                            wire[k].sublightnings[i].position += (v1 + v2) / 2;
                            wire[k].sublightnings[i].position2 += (v1 + v2) / 2;
                            wire[k].sublightnings[i].layer = 0;
                            // Each bolt is drawn on layer 0, and its laser width eases a fifth of
                            // the way toward 6 times the wire width each frame. For example, width
                            // 3 gives a target of 18.
                            wire[k].sublightnings[i].laserwidth += (6 * wire[k].width - wire[k].sublightnings[i].laserwidth) / 5;
                        }
                    }

                }

                if (barrier != null)
                {
                    // Barrier endpoints follow the wobbled link ends each frame, in the same
                    // camera-subtracted screen space used when the tiles were created.
                    for (int k = 0; k < barrier.Count(); k++)
                    {
                        Vector2 pos1 = GetPos();
                        Vector2 pos2 = connections[k].GetPos();
                        barrier[k].nextpos1 = new Point((int)pos1.X - camera, (int)pos1.Y);
                        barrier[k].nextpos2 = new Point((int)pos2.X - camera, (int)pos2.Y);
                    }
                }

                // When the countdown reaches zero with no flip running, a flip starts unless the
                // Perbeg has both connection flags. Its axis is random with neither flag, 1 with
                // only the horizontal flag, and 0 with only the vertical flag. Adding 2 at random
                // reverses the direction, which Draw applies by negating progress.
                if (framesuntilflip <= 0 && fliptype == -1)
                {
                    if (framesuntilflip == 0)
                    {
                        if (!hasVerticalConnection || !hasHorizontalConnection)
                        {
                            if (!hasHorizontalConnection && !hasVerticalConnection)
                            {
                                fliptype = rand.Next(0, 2);
                            }
                            else if (hasHorizontalConnection)
                            {
                                fliptype = 1;
                            }
                            else if (hasVerticalConnection)
                            {
                                fliptype = 0;
                            }
                            if (rand.Next(0, 2) == 0)
                            {
                                fliptype += 2;
                            }
                            flipframe = 0f;
                        }
                    }
                    // The countdown restarts at 120 to 239 frames, because rand.Next excludes its
                    // upper bound.
                    framesuntilflip = (int)rand.Next(120, 240);
                }
                else if (fliptype == -1 && framesuntilflip > 0)
                {
                    framesuntilflip--;
                }

                // With both connection flags the countdown is lifted back above brickheight
                // whenever it drops below it. With a positive brickheight it then never reaches
                // zero, so no flip starts.
                if (hasVerticalConnection && hasHorizontalConnection && framesuntilflip < brickheight)
                {
                    framesuntilflip += brickheight;
                }

                // The eyes relax toward the center while a flip is near (under 15 frames) or
                // running. Otherwise they ease a fifteenth of the way each frame toward a unit
                // vector pointing at the nearest player; the zero check avoids normalizing a zero
                // vector.
                if (framesuntilflip < 15 || fliptype >= 0)
                {
                    eyeoffset *= 0.95f;
                }
                else
                {
                    Vector2 eyeoffsetwanted = GetNearestPlayer(position) - position;
                    if (eyeoffsetwanted != Vector2.Zero) eyeoffsetwanted.Normalize();
                    eyeoffset += (eyeoffsetwanted - eyeoffset) / 15f;
                }

                if (fliptype >= 0)
                {
                    // At 0.025 per frame a flip lasts 40 frames, after which fliptype returns to
                    // -1 and the countdown resumes.
                    flipframe += 0.025f;
                    if (flipframe >= 1f)
                    {
                        flipframe = 0f;
                        fliptype = -1;
                    }
                }

                // Records the wobble between the drawn point and the logical position.
                collisionoffset[0] = GetPos() - position;

                base.Update();
            }

            /// <summary>
            /// Rounds a point 2 units out along the current spin angle; drawing, link endpoints and
            /// barrier ends all use it.
            /// </summary>
            private Vector2 GetPos()
            {
                return RoundVector(position + AngleToVector(rotation) * 2f);
            }

            /// <summary>
            /// Predicts the editor preview position from editorscrolltimer. Whole cycles of travel
            /// plus rest are removed, counting laps, and the rest phase is clamped to the end of
            /// travel. Odd laps add maxscroll so the wave runs back. For example, with maxscroll
            /// 60, thickness 16 and timer 100, entry becomes 24 on lap 1, then 84. The wave value v
            /// is mapped to (v + 1) / 2 and scales the full travel. Zero movement with a nonzero
            /// wave value returns a point 0.1 below position instead of position itself.
            /// </summary>
            private Vector2 GetEndPos()
            {
                if (editorscrolltimer > 0)
                {
                    int thickness = brickheight;
                    int maxscroll = totaltraveltime;
                    int lap = 0;
                    int entry = Math.Max(editorscrolltimer, 0);
                    while (entry > maxscroll + thickness)
                    {
                        entry -= maxscroll + thickness;
                        lap++;
                    }
                    if (entry > maxscroll)
                    {
                        entry = maxscroll;
                    }
                    entry += maxscroll * (lap % 2);
                    float scrollframe = -(float)TriangleWaveCos((((float)(entry) / maxscroll) * (float)Math.PI));
                    scrollframe = (scrollframe + 1f) / 2f;
                    if (move == Vector2.Zero && scrollframe != 0f)
                    {
                        return position + new Vector2(0f, 0.1f);
                    }
                    return position + move * totaltraveltime * scrollframe;
                }
                else
                {
                    return position;
                }
            }

            /// <summary>
            /// When a player-controlled enemy shot is blocked by one of this Perbeg's tiles, a
            /// linear search finds its index. That index is also the partner's index in
            /// connections. This Perbeg counterattacks, and so does the partner if it is a Barrier.
            /// A tile that is not in the list causes nothing.
            /// </summary>
            public override void OnShotBlocked(EnemyShot shot, SpecialTile barrier)
            {
                if (shot.isPlayerControlled)
                {
                    int i = 0;
                    for (; i < this.barrier.Count() && this.barrier[i] != barrier; i++)
                    {
                    }
                    if (i < this.barrier.Count())
                    {
                        BarrierCounterattack();
                        if (connections[i].fillingtype == FillingType.Barrier)
                        {
                            connections[i].BarrierCounterattack();
                        }
                    }
                }
            }

            /// <summary>
            /// Same routing for player shots that are not owned by an enemy.
            /// </summary>
            public override void OnShotBlocked(PlayerShot shot, SpecialTile barrier)
            {
                if (!shot.ownedbyenemy)
                {
                    int i = 0;
                    for (; i < this.barrier.Count() && this.barrier[i] != barrier; i++)
                    {
                    }
                    if (i < this.barrier.Count())
                    {
                        BarrierCounterattack();
                        if (connections[i].fillingtype == FillingType.Barrier)
                        {
                            connections[i].BarrierCounterattack();
                        }
                    }
                }
            }

            /// <summary>
            /// Only when the cooldown is zero: fires a DayeloShot at speed 4 toward the nearest
            /// player with 1000 barrier-pierce frames, plays two shot sounds with slightly varied
            /// pitch, and starts a 30-frame cooldown.
            /// </summary>
            public void BarrierCounterattack()
            {
                if (counterattacktime == 0)
                {
                    new DayeloShot(1, position, AngleToVector(AngleTo(position, GetNearestPlayer(position))) * 4f, true, this).barrierpierceframes = 1000;
                    Sound.Play("shot2", 1f, 0.9f + RandUnit() * 0.1f, true, position);
                    Sound.Play("shot4", 1f, 0.9f + RandUnit() * 0.1f, true, position);
                    counterattacktime = 30;
                }
            }

            /// <summary>
            /// Adds no behavior beyond the base Delete.
            /// </summary>
            public override void Delete()
            {
                base.Delete();
            }

            /// <summary>
            /// type picks the atlas row band: 1 for Solid, 2 for Wire, and 0 for any other filling.
            /// Cells are 64 pixels, rows start at 512 + 64 * type, and a frame index maps to column
            /// index % 15 and row index / 15.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                int type = 0;
                if (fillingtype == FillingType.Solid)
                {
                    type = 1;
                }
                if (fillingtype == FillingType.Wire)
                {
                    type = 2;
                }

                int spriteframe = 7;

                // For the first 40% of a flip, progress dips back by up to 0.25 along a sine;
                // after that it runs linearly from 0 to 1. Reverse flips negate progress, and any
                // negative value wraps by adding 1. For example, flipframe 0.2 gives -0.25, which
                // wraps to 0.75 and frame 5. Flip types 1 and 3 use frames 8 and up.
                if (fliptype != -1)
                {
                    float cycle = 0.4f;
                    float flipprogress;
                    if (flipframe < cycle)
                    {
                        flipprogress = -(float)Math.Sin((flipframe / cycle) * Math.PI) * 0.25f;
                    }
                    else
                    {
                        flipprogress = (flipframe - cycle) / (1f - cycle);
                    }
                    if (fliptype >= 2)
                    {
                        flipprogress *= -1;
                    }
                    if (flipprogress < 0)
                    {
                        flipprogress = 1 + flipprogress;
                    }
                    spriteframe = (int)(flipprogress * 7f);
                    if (fliptype % 2 == 1)
                    {
                        spriteframe += 8;
                    }
                }

                bool isSpinning = fliptype == -1;

                // A non-flipping Wire Perbeg cycles 8 frames, advancing every 3 countdown ticks.
                // Indices 15 to 22 land in columns 0 to 7 of the next atlas row.
                if (isSpinning && type == 2)
                {
                    spriteframe = (framesuntilflip / 3) % 8;
                    spriteframe += 15;
                }

                // While spawning, the body turns through spawnpercent * 2π and its scale runs from
                // (0, 8) toward (1, 1), which it reaches at spawnframe 20.
                DrawBasic(spriteBatch, texture[32], GetPos(), new Rectangle((spriteframe % 15) * 64, (spriteframe / 15) * 64 + 512 + 64 * type, 64, 64), spawnpercent * 3.1415926535897931f * 2f, new Vector2((float)(spawnframe) / 20f, 8f - (float)spawnframe / 20f * 7f), GetDefaultColor());

                // The eye is column 15 of the type row, drawn only while not flipping and offset
                // by 1.5 times eyeoffset.
                if (isSpinning)
                {
                    Vector2 fromnormal = eyeoffset * 1.5f;

                    DrawBasic(spriteBatch, texture[32], GetPos() + fromnormal, new Rectangle(15 * 64, 512 + 64 * type, 64, 64), spawnpercent * 3.1415926535897931f * 2f, new Vector2((float)(spawnframe) / 20f, 8f - (float)spawnframe / 20f * 7f), GetDefaultColor());
                }
            }


        }

    }
}
