/*
 * Handles damage and drawing for a segmented enemy made of a head plus a segments list, whose
 * hitpoints are pooled on the head. Hits on the head are passed on to the live segment nearest the
 * head, and the head's own base damage pass runs with hitpoints held high so it keeps its effects
 * but loses no health. A segment that is hit marks up to two neighbours on each side as already
 * hit by the shot. It can also be destroyed early when the pooled health says more segments should
 * be gone, and its leftover hitpoints are then spread over the others. Scoring always runs through
 * the head. Drawing picks 128-pixel cells from the head's sprite sheet based on mouth animation,
 * frame and destroyed state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;
namespace kitty
{
    public partial class Main : Game
    {
        public partial class Eadrarm : Enemy
        {
            /// <summary>
            /// A small value holder of turn, speed and time; the second constructor copies all
            /// three fields from another instance.
            /// </summary>
            private class Action
            {
                public float turn;
                public float speed;
                public int time;
                public Action(float turn, float speed, int time)
                {
                    this.turn = turn;
                    this.speed = speed;
                    this.time = time;
                }

                public Action(Action other)
                {
                    turn = other.turn;
                    speed = other.speed;
                    time = other.time;
                }
            }

            public override int GetMaxHP()
            {
                // Only a head with a built segments list reports the pooled maximum; segments and
                // unbuilt heads use the base value.
                if (!isHead || segments == null)
                    return base.GetMaxHP();
                if (calculatehp)
                    CalcHP();
                return hpmaxtotal;
            }

            /// <summary>
            /// Totals start from the head's own values. Every segment adds to the maximum, but only
            /// segments that are alive, have positive hitpoints and are not destroyed add to the
            /// current total. Clearing calculatehp means later GetMaxHP calls reuse the cached
            /// hpmaxtotal until the flag is set again.
            /// </summary>
            private void CalcHP()
            {
                calculatehp = false;
                hpmaxtotal = hitpointmax;
                hptotal = hitpoints;
                for (int s = 0; s < segments.Count(); s++)
                {
                    if (!segments[s].dead && segments[s].hitpoints > 0 && !segments[s].destroyed)
                        hptotal += segments[s].hitpoints;
                    hpmaxtotal += segments[s].hitpointmax;
                }
            }

            public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
            {
                // A head whose segments are not built yet takes no hits.
                if (isHead && segments == null)
                    return DamageRet.Miss;
                // rand.Next(0, 5) returns 0 to 4, so in database view four hits in five miss,
                // unless damage is at least 65530.
                if (inDatabase && rand.Next(0, 5) > 0 && damage < 65530)
                    return DamageRet.Miss;

                // A destroyed segment still records the shot with time 0 and plays a clang, but
                // changes no hitpoints and reports a partial hit.
                if (destroyed)
                {
                    hitby.Add(shotid); hittime.Add(0);
                    Sound.Play("clang", 0.5f * hitintensity, RandUnit() * 0.1f + 0.5f, true, hitposition);
                    return DamageRet.HitPartial;
                }

                if (!isHead)
                    isBoss = false;
                DamageRet return_value;

                //start with this eadrarms segment next to its head, and contiue until it reaches a lower (closer to head) segment
                //that is not destroyed
                Eadrarm targetEadrarm = this;
                // The loop runs from the tail toward the head, so the last assignment is the
                // lowest-index segment that is not destroyed. For example, with segments 0 and 1
                // destroyed and 2 intact, the target is segment 2. If every segment is destroyed,
                // the target stays the head itself.
                if (isHead)
                    for (int s = segments.Count() - 1; s >= 0; s--)
                    {
                        if (!segments[s].destroyed)
                            targetEadrarm = segments[s];
                    }
                if (targetEadrarm == this)
                {
                    return_value = base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
                    if (inDatabase)
                        hitpoints = hitpointmax; //prevents damage
                    if (hitdamage > 0)
                    {
                        if (!isHead)
                        {
                            //sends the shot to all other hitboxes close to this one
                            int segment = 0;
                            // Finds this segment's index in the head's list, which is needed to
                            // reach its neighbours.
                            for (int s = 0; s < head.segments.Count(); s++)
                                if (head.segments[s] == this)
                                    segment = s;
                            // Offsets -2 to 2 skip 0. For segment 1 this marks the head (index -1)
                            // and segments 0, 2 and 3, so the same shot cannot hit them again. An
                            // index of -2 or one past the end is skipped.
                            for (int s = -2; s <= 2; s++)
                            {
                                if (s != 0 && !inDatabase)
                                {
                                    int testsegment = segment + s;
                                    if (testsegment >= 0 && testsegment < head.segments.Count())//other segments
                                    {
                                        head.segments[testsegment].hitby.Add(shotid);
                                        head.segments[testsegment].hittime.Add(0);
                                    }
                                    if (testsegment == -1)//head
                                    {
                                        head.hitby.Add(shotid);
                                        head.hittime.Add(0);
                                    }
                                }
                            }
                            // Copies the hit colour to the head and clears its flash flag; in
                            // DrawSpecial a cleared flag forces the head's tint alpha to 255.
                            head.damagecolor = damagecolor;
                            head.damagecolorflash = false;
                            //checks if this segment can explode yet (the rest are full health and there is less than or equal to 2 left)
                            if (head.GetNumSegmentsDestroyed() < head.GetNumSegmentsShouldBeDestroyed() && hitpoints < hitpointmax / 2 && head.GetNumSegmentsDestroyed() < head.segments.Count() - 2)
                            {
                                // The leftover hitpoints are handed out one at a time, cycling
                                // from index 0 over segments not flagged destroyed, so the pooled
                                // total stays the same. For example, with extra 3 and only
                                // segments 0 and 2 intact, segment 0 gains 2 and segment 2 gains
                                // 1.
                                int extra = hitpoints;
                                hitpoints = 0;
                                Death();
                                int y = 0;
                                while (extra > 0)
                                {
                                    if (!head.segments[y].destroyed)
                                    {
                                        head.segments[y].hitpoints++;
                                        extra--;
                                    }
                                    y++;
                                    if (y >= head.segments.Count())
                                        y = 0;
                                }
                            }
                        }
                        else
                        {
                            //causes a hitby on a segment, no matter what, since hitpoints are counted from the bossbar
                            segments[0].hitby.Add(shotid);
                            segments[0].hittime.Add(0);
                        }
                    }
                }
                else
                {
                    // The whole hit is forwarded to the target segment, and its return value is
                    // discarded; the caller gets the head's own base result instead.
                    targetEadrarm.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
                    int oldhitpoints = hitpoints; //prevents attack damage from do anything
                    //we want to restore and continue damage functions, to restore things in the last few if checks
                    hitpoints = 10000;
                    return_value = base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
                    hitpoints = oldhitpoints;
                }

                if (!isHead && !destroyed)
                    isBoss = true;
                if (isHead)
                    damagecolorflash = true;

                // Scoring always goes through the head, whichever part was hit.
                if (isHead)
                    HandleBossScoring(hitposition, shottype);
                else
                    head.HandleBossScoring(hitposition, shottype);
                return return_value;
            }

            private int GetNumSegmentsDestroyed()
            {
                int destroyedcount = 0;
                for (int s = 0; s < segments.Count(); s++)
                {
                    if (segments[s].destroyed)
                        destroyedcount++;
                }
                return destroyedcount;
            }

            private int GetNumSegmentsShouldBeDestroyed()
            {
                // The share of pooled health lost is mapped onto 0 to count+1 and truncated. For
                // example, 8 segments at 50% health gives Lerp(0, 9, 0.5) = 4.5, so 4 segments
                // should be destroyed.
                float perc = GetHP() / (float)(GetMaxHP());
                int targetdestroyedcount = (int)MathHelper.Lerp(0, segments.Count() + 1, 1 - perc);
                return targetdestroyedcount;
            }

            public override void Delete()
            {
                base.Delete();
            }

            /// <summary>
            /// Left empty; all rendering happens in DrawSpecial.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
            }

            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {

                // Once exploded, nothing is drawn.
                if (exploded)
                    return;
                bool flashing = false;
                // Flashing alternates every two steps of attackdelay, for example 0 and 1 not
                // flashing, 2 and 3 flashing. The head never flashes while explodedelay is
                // negative.
                if (attackdelay % 4 >= 2)
                    flashing = true;
                if (isHead)
                    if (explodedelay < 0)
                        flashing = false;

                Effect effect; Color tint;
                if (!flashing)
                {
                    effect = enemyEffectH;
                    tint = new Color(colors[currentcolor].R / 255f, colors[currentcolor].B / 255f, colors[currentcolor].G / 255f, GetColorChangeAlpha());
                    if (isHead)
                        if (!damagecolorflash)
                            tint.A = 255;
                }
                else
                {
                    effect = enemyEffect;
                    tint = Color.TransparentWhite;
                }

                // The sprite faces along the velocity, and a half turn is added when drawing.
                float angle = AngleTo(Vector2.Zero, speed);

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                effect.Begin();
                effect.CurrentTechnique.Passes[0].Begin();

                // The sheet holds 8 cells of 128 pixels per row. The head starts at row 3, and its
                // mouthanim values 6 to 11 fold back to 5 to 0. A destroyed segment uses cell 14,
                // which is column 6 of row 1. An active mouth uses |mouthanim|-1 and mirrors the
                // sprite every two frames. Otherwise the idle cycle is 7 to 13. The loop below
                // wraps the column, so 13 becomes column 5 on the next row.
                int frame = 0;
                if (isHead)
                    frame = 3;
                int anim = 0;
                SpriteEffects spriteeffect = SpriteEffects.None;
                if (isHead)
                {
                    anim = mouthanim;
                    if (anim >= 6)
                        anim = 11 - anim;
                }
                else
                {
                    if (destroyed)
                        anim = 14;
                    else
                        if (mouthanim != 0)
                        {
                            anim = Math.Abs(mouthanim) - 1;
                            if (this.frame % 4 >= 2)
                                spriteeffect = SpriteEffects.FlipHorizontally;
                        }
                        else
                            anim = 7 + (this.frame / 2) % 7;
                }
                while (anim >= 8)
                {
                    anim -= 8;
                    frame++;
                }
                if (isHead)
                {
                    // The head draws the row above its own first, then additive lightning
                    // particles, then its own row on top, so the particles sit between the two
                    // layers. The blend state has to be swapped by ending and restarting the batch
                    // and effect.
                    DrawBasic(spriteBatch, isHead ? tex : head.tex, position, new Rectangle(anim * 128, frame * 128 - 128, 128, 128), angle + 3.1415927f, Vector2.One, tint, spriteeffect);
                    effect.CurrentTechnique.Passes[0].End(); effect.End();
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    foreach (ParticleSp p in lightninginmouth)
                        p.Draw(spriteBatch, particlegraphics, Vector2.Zero);
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    effect.Begin();
                    effect.CurrentTechnique.Passes[0].Begin();
                    DrawBasic(spriteBatch, isHead ? tex : head.tex, position, new Rectangle(anim * 128, frame * 128, 128, 128), angle + 3.1415927f, Vector2.One, tint, spriteeffect);
                }
                else
                    DrawBasic(spriteBatch, isHead ? tex : head.tex, position, new Rectangle(anim * 128, frame * 128, 128, 128), angle + 3.1415927f, Vector2.One, tint, spriteeffect);
                effect.CurrentTechnique.Passes[0].End(); effect.End();
                spriteBatch.End();
            }

            public override int[,] GetComponentTypes()
            {
                return new int[,] { 
                    { 31, 1 }, 
                    { 3, 1 },
                    { 24, 0 },
                    { 53, 2 }, 
                    { 53, 2 }, 
                };
            }

            public override string[] GetAttackNames()
            {
                // Three or two boss shots give that many numeric labels; any other count,
                // including zero or more than three, gives the single label "0".
                if (bossshotids.Count() == 3)
                    return new string[] { "0", "1", "2" };
                else
                    if (bossshotids.Count() == 2)
                        return new string[] { "0", "1" };
                    else
                        return new string[] { "0" };
            }

            public override ParticleSp.FireColor FireColor()
            {
                // The weapon of the current colour picks the fire tint: 8, 4 and 1 give blue; 0, 5
                // and 7 give gold; 3 and 9 give purple; 6 gives green; any other value, such as 2,
                // gives orange.
                int weaponType = weapons[currentcolor];
                if (weaponType == 8 || weaponType == 4 || weaponType == 1)
                    return ParticleSp.FireColor.Blue;
                else
                    if (weaponType == 0 || weaponType == 5 || weaponType == 7)
                        return ParticleSp.FireColor.Gold;
                    else
                        if (weaponType == 3 || weaponType == 9)
                            return ParticleSp.FireColor.Purple;
                        else
                            if (weaponType == 6)
                                return ParticleSp.FireColor.Green;
                            else
                                return ParticleSp.FireColor.Orange;
            }
        }
    }
}
