/*
 * An electric wire shot stretched between pos and pos2. It is drawn entirely through lightning
 * particles, which is why Draw is empty. Init builds the main beams. MoveStartPosition and
 * MoveEndPosition shift the ends, and each call renews a three-frame keep-alive. Update follows
 * the camera, updates beam shape and colour, adds short sparks at both ends and samples points
 * along the wire to hit the player, or enemies when the shot is player-controlled. The shot is
 * deleted when its timer runs out, when a hit lands while autodelete is set, or when it goes
 * unrefreshed while shorter than 70 units. Delete then fades its particles.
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
        public partial class LeetheeTripwire : EnemyShot
        {


            public override void Init()
            {
                this.reflectable = false;
                // Frames cycle 0, 1, 2 so neighbouring beams differ. Wrap is off because Update
                // places explicit shifted copies instead.
                for (int i = 0; i < numlightning; i++)
                {
                    lightnings.Add(new ParticleSp(ParticleSpType.Lightning));
                    lightnings[i].position = pos;
                    lightnings[i].position2 = pos;
                    lightnings[i].wrap = false;
                    lightnings[i].laserwidth = 2;
                    lightnings[i].frame = i % 3;
                    lightnings[i].deletespeed *= 2;
                }
                base.Init();
            }

            public Vector2 GetPos()
            {
                return pos;
            }

            public Vector2 GetPos2()
            {
                return pos2;
            }

            public void MoveStartPosition(Vector2 move)
            {
                pos += move;
                // Update decrements this every frame. Without another move the value goes 2, 1, 0,
                // -1, and a wire shorter than 70 units is deleted on the fourth Update.
                timesincelastset = 3;
            }

            public void MoveEndPosition(Vector2 move)
            {
                pos2 += move;
                timesincelastset = 3;
            }

            public override void Update()
            {
                float oldpoint = pos.X;
                pos = AddCameraMovement(pos);
                // Only the horizontal camera shift is passed on to the far end.
                pos2.X += pos.X - oldpoint;
                for (int i = 0; i < numlightning; i++)
                {
                    lightnings[i].position = pos;
                    lightnings[i].position2 = pos2;
                    Vector2 midpoint = (pos + pos2) / 2;
                    // Pulling both ends 10% toward the midpoint makes each beam cover the central
                    // 80% of the wire.
                    lightnings[i].position += (midpoint - lightnings[i].position) * 0.1f;
                    lightnings[i].position2 += (midpoint - lightnings[i].position2) * 0.1f;

                    lightnings[i].laserwidth = width * 2;

                    // Colours cycle red, black, yellow by index, so each group of three beams
                    // shows all three.
                    if (i % 3 == 0)
                    {
                        lightnings[i].colortarget = new Color(255, 0, 0);
                    }
                    else if (i % 3 == 1)
                    {
                        lightnings[i].colortarget = new Color(0, 0, 0);
                    }
                    else
                    {
                        lightnings[i].colortarget = new Color(255, 255, 0);
                    }
                    // Beams 3 to 5 are copies one playfield width to the right and beams 6 and up
                    // are copies one width to the left, so the wire shows across the horizontal
                    // wrap.
                    if (i >= 6)
                    {
                        lightnings[i].position.X -= playwidth;
                        lightnings[i].position2.X -= playwidth;
                    }
                    else if (i >= 3)
                    {
                        lightnings[i].position.X += playwidth;
                        lightnings[i].position2.X += playwidth;
                    }
                }
                if (timer % 3 == 0)
                {
                    // Picks a colour from the first three beams, so numlightning must be at least
                    // 3. As timer counts down by 3 from 9, this gives 0, 2, 1, which is red,
                    // yellow, black.
                    int ti = (timer / 3) % 3;
                    for (int i = 0; i < 2; i++)
                    {
                        ParticleSp ls = new ParticleSp(ParticleSpType.Lightning);
                        if (i == 0)
                            ls.position = pos;
                        else
                            ls.position = pos2;
                        ls.position2 = ls.position;
                        ls.deletespeed = 0.025f;
                        ls.colortarget = lightnings[ti].colortarget;
                        ls.laserwidth *= 8 * width;
                        ls.wrap = true;
                        // The noflash flag also marks which end a spark belongs to: in the loop
                        // below, flagged sparks are anchored at pos and unflagged ones at pos2.
                        if (i == 1)
                            ls.noflash = true;
                        ls.fade = true;
                        ls.deletespeed *= 2;
                        sublightnings.Add(ls);
                    }
                }
                // Iterates backwards so RemoveAt does not skip the next spark.
                for (int i = sublightnings.Count() - 1; i >= 0; i--)
                {
                    Vector2 midpoint = (pos + pos2) / 2;
                    Vector2 startpos;
                    if (sublightnings[i].noflash)
                        startpos = pos;
                    else
                        startpos = pos2;
                    // Squaring the fade makes sparks grow slowly at first. At fadepercent 0.5 a
                    // spark reaches a quarter of the way to the midpoint.
                    float percent = sublightnings[i].fadepercent * sublightnings[i].fadepercent;
                    sublightnings[i].position = startpos;
                    sublightnings[i].position2 = Vector2.Lerp(startpos, midpoint, percent);
                    // disableend removes only the sparks anchored at pos.
                    if (disableend && sublightnings[i].noflash)
                    {
                        sublightnings[i].delete = true;
                    }
                    if (sublightnings[i].delete)
                    {
                        sublightnings.RemoveAt(i);
                    }
                }

                // 4900 is 70 squared, so wires shorter than 70 units neither collide nor survive
                // without refresh.
                bool longenough = DistanceSq(pos, pos2) >= 4900;

                if (longenough && enabled)
                {
                    // One sample per 10 units. For a 200-unit wire that gives 20 checks and
                    // percentback 0.1, so the samples run evenly from 20 units in from one end to
                    // 20 units in from the other. The 70-unit minimum guarantees at least 7
                    // checks, so checks - 1 is never zero.
                    int checks = (int)(Math.Sqrt(DistanceSq(pos, pos2)) / 10);
                    float backdist = 20f;
                    float percentback = backdist / Distance(pos, pos2);

                    for (int i = 0; i < checks; i++)
                    {
                        float percent = ((float)i / ((float)checks - 1));
                        percent = MathHelper.Lerp(percentback, 1 - percentback, percent);
                        Vector2 checkpos = pos + ((pos2 - pos) * percent);
                        if (gamemode != GameMode.Mission)
                        {
                            // Outside Mission mode, samples that fall past the left or right edge
                            // are wrapped horizontally back into the playfield.
                            checkpos.X = (checkpos.X + playwidth) % playwidth;
                        }
                        if (!isPlayerControlled)
                        {
                            {
                                // The wire does not hit the player while the player controls a
                                // FortressVirs.
                                if ((player.enemycontrolling == null) || (!(player.enemycontrolling is FortressVirs)))
                                {
                                    collisioninfo.Add("electric:1");
                                    // A result of 2 from the player collision deletes the wire.
                                    if (CollisionRadiusPlayer(checkpos, collradius, 10, owner) == 2)
                                    {
                                        this.delete = true;
                                    }
                                }
                            }
                        }
                        if (isPlayerControlled)
                        {
                            if (CollisionRadiusEnemy(checkpos, 5, reflectdamage, shotid, shottypes) != DamageRet.Miss)
                            {
                                this.delete = true;
                            }
                        }
                        // Without autodelete, any deletion from a hit is cancelled, so the wire
                        // persists through hits. The timer and keep-alive checks below can still
                        // delete it.
                        if (!autodelete)
                        {
                            delete = false;
                        }
                    }
                }
                timer--;
                if (timer < 0)
                {
                    this.delete = true;
                }

                timesincelastset--;
                if (timesincelastset < 0 && !longenough)
                {
                    this.delete = true;
                }

            }

            public override void Delete()
            {
                for (int i = 0; i < numlightning; i++)
                {
                    lightnings[i].fade = true;
                }
                // Sparks are made to vanish quickly instead of finishing their own fade.
                for (int i = 0; i < sublightnings.Count(); i++)
                {
                    sublightnings[i].deletespeed = 0.2f;
                    sublightnings[i].deletetime = 2;
                }
                base.Delete();
            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {

            }
        }
    }
}
