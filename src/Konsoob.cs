/*
 * Runs a ground enemy that creeps along in squash-and-stretch hops, tuned by its upgrade version
 * (0 to 3). The constructor sets stats and immunities, picks a drop, and adds the instance to
 * `enemies` only when it spawns inside the play area or the level loops vertically. Each `Update`
 * turns `stretchpercent` and `wobbletime` into speed. It then runs two collision boxes whose
 * `HitBottom`/`HitSide`/`HitSlope` callbacks raise `numcollisions` and set `onground`, and
 * advances the squash cycle. `Draw` maps the same `stretchpercent` onto a sprite frame. `Damage`
 * handles the special shot types, bouncing the player and blocking weak hits against `defense`.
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
        public partial class Konsoob : Enemy
        {
            /// <summary>
            /// Movement multiplier that drifts 0.01 per frame toward `speedpercenttarget`, so
            /// walking speed wanders slightly per instance.
            /// </summary>
            float speedpercent = 1;
            float speedpercenttarget = 1;

            public Konsoob(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                // Grid of 21 x 13 = 273 points at 5 px spacing over a 100 x 60 area, handed out by
                // `GetPositionList`.
                collision = new List<Vector2>();
                for (int xx = -50; xx <= 50; xx += 5)
                    for (int yy = -30; yy <= 30; yy += 5)
                        collision.Add(new Vector2(xx, yy));
                // Version 2 is dropped to version 1 in vertically looping levels; `Update` also
                // never makes lava there.
                version = GetUpgradeVersion(nextversion);
                if (version == 2 && loopvertically)
                    version = 1;
                huechange = true;
                enemytype = type;
                position = FindSpawnPoint(spawnposition, true);
                overrideautoloop = true;
                // Maps the random 0 or 1 to -1 (left) or +1 (right).
                direction = rand.Next(0, 2) * 2 - 1;
                offgroundframes = 0;
                animframe = rand.Next(0, 12);
                stretchpercent = 1;
                acidimmune = true;
                lavaimmune = true;
                spikeimmune = true;
                burnimmune = true;
                if (version == 3 && gamemode != GameMode.Mission)
                    freezeimmune = true;
                collisionradius[0] = 32;
                // 20 hitpoints at version 0, rising by 10 per version to 50 at version 3.
                hitpoints = 20 + version * 10;
                defense = 5;
                wobbletime = 0;
                diesfrombottom = false;
                diesfromtop = false;
                replacedshots = new int[0];
                platformCollisionPoint = new Vector2[] { new Vector2(0, 40) };
                interactWithPerbegs = true;
                perbegHitbox = new Rectangle(-30, -20, brickheight, brickheight);
                weapondroplist = new int[] { 8, 104 };
                // One chance in 32 of dropping weapon 104 with 100 ammo; otherwise weapon 8 with a
                // third of `maxammo`.
                if (rand.Next(0, 32) == 0)
                {
                    weapondrop = 104;
                    ammodrop = 100;
                }
                else
                {
                    weapondrop = 8;
                    ammodrop = maxammo/3;
                }
                aurasize = 1.5f;
                Init();

                // An instance spawned outside the vertical play range is never added to `enemies`,
                // so it never updates or draws; `layer` puts it at the front of the list instead
                // of the end.
                if ((position.Y > 0 && position.Y < playheight) || loopvertically)
                {
                    if (layer)
                        enemies.Insert(0, this);
                    else
                        enemies.Add(this);
                }
            }

            public override void Init()
            {
                base.Init();
            }
            /// <summary>
            /// No spawn-in phase: spawning ends at once, and `spawnframe` is preset to 30 for
            /// `DeSpawning` to count down.
            /// </summary>
            public override void Spawning()
            {
                spawnframe = 30;
                spawning = false;
            }
            public override void Death()
            {
                base.Death();
            }
            public override void DeSpawning()
            {
                frame = 0;
                // Emits a version-coloured particle every third frame of the countdown; version 3
                // and above gets a random hue.
                if (spawnframe%3 == 0)
                {
                    Color c;
                    if (version == 0) c = new Color(255, 105, 38);
                    else if (version == 1) c = new Color(255, 100, 255);
                    else if (version == 2) c = new Color(100, 255, 255);
                    else
                        c = HSV((float)RandUnit(), 0.7f, 1, 1);
                    new ParticleIthirandh(position, 3, 1, 1, true, rand.Next(30, 90), c, true, SpriteBlendMode.Additive);
                }
                spawnframe--;
                if (spawnframe < 0)
                    spawning = false;
            }
            public override void Update()
            {
                // Base speed per version: 0 gives 1, 1 gives 3, 2 gives 2, 3 and above give 3. It
                // is then scaled by `speedpercent`, or zeroed while frozen (`stoptime`).
                float movespeed = 1;
                if (version == 1 || version > 2)
                    movespeed = 3;
                if (version == 2)
                    movespeed = 2;

                movespeed *= speedpercent;
                if (stoptime > 0)
                {
                    movespeed = 0;
                    speed = Vector2.Zero;
                }
                else
                {
                    // Walk cycle of 12 frames; at speed 3 with no wobble it advances one frame per
                    // update, and wobbling speeds it up.
                    animframe += movespeed / 3 + wobbletime * 2;
                    if (animframe >= 12)
                        animframe -= 12;
                }

                // Horizontal speed is non-zero only while squashed (`stretchpercent` < 1). At 0
                // the factor is 1.3, giving about 0.7 * 1.3 * 1.10011 ≈ 1.0; at 0.5 it is 0.65; at
                // 1 or above it is 0, so the body moves only during the ground phase.
                speed.X = direction * 0.7f * (1 - Math.Min(stretchpercent * 1.3f - 0.3f, 1)) * 1.10011f;
                // A `wobbletime` of 2/3 or more stops horizontal motion entirely.
                speed.X *= ((1 - Math.Min(wobbletime * 1.5f, 1)) * movespeed);
                // Vertical speed eases a fortieth of the way toward `movespeed` each frame. From
                // rest with speed 3 it gains 0.075, acting like gravity with a terminal fall
                // speed.
                speed.Y += (movespeed - speed.Y) / 40;
                CollisionRadiusPlayer(position, 15, 10, this);

                const float mcap = 0.01f;
                // Once within one step of the target, a new target of 1 + 0.2 * `RandUnit()` is
                // chosen; otherwise `speedpercent` steps 0.01 toward it.
                if (Math.Abs(speedpercent - speedpercenttarget) < mcap)
                    speedpercenttarget = 1 + (RandUnit() * 0.2f);
                else
                    speedpercent += Math.Sign(speedpercenttarget - speedpercent) * mcap;

                if (version >= 2 && !loopvertically)
                {
                    // Lava is laid on three frames out of four while grounded, in a cell snapped
                    // to the lava grid within 30 px of the body. Version 2 makes one cell of
                    // colour 1; version 3 makes two cells tall, colour 2. Nothing is made while
                    // the player controls a `FortressVirs` or `GigaDengrahx`.
                    if (frame % 4 < 3)
                    {
                        if (onground)
                        {
                            if (player.enemycontrolling == null || !(player.enemycontrolling is FortressVirs || player.enemycontrolling is GigaDengrahx))
                                CreateLava(new Point(0, 0), new Point(0, 0), new Rectangle((int)(((position.X + rand.Next(-30, 31) - camera) / lavawidth)) * lavawidth, (int)((position.Y + 18) / lavaheight) * lavaheight, lavawidth, lavaheight * (version - 1))).lavacolor = version - 1;
                        }
                    }
                }

                // Falling more than 100 px below the play area wraps the body back to 100 px above
                // it.
                if (position.Y > playheight + 100 && !loopvertically)
                    position.Y = -100;

                base.Update();
                // Contact counts from hits recorded since the reset at the end of the last update,
                // or from the grace frames that `HitBottom` gives through `platformtime`. Reading
                // this before the reset keeps `onground` steady across brief gaps.
                bool wason = numcollisions > 0 || platformtime > 0;
                if (platformtime > 0)
                    platformtime--;

                onground = false;
                numcollisions = 0;

                // Two boxes, a wide low one and a tall narrow one; every surface callback from
                // either one adds to `numcollisions`.
                StandardCollision(new Rectangle(-30, -20, brickheight, 40), 4);
                StandardCollision(new Rectangle(-15, -35, 30, 70), 4);

                if (wason)
                    onground = true;

                // More than 20 hits means the body is buried. It clears terrain in a 120 x 100
                // box, moves to a new spawn point and retests; if still buried, it takes damage
                // equal to its full hitpoints with defense pierced.
                if (numcollisions > 20)
                {
                    DestroyTerrainBox(position, new Rectangle(-60, -55, 120, 100));
                    position = FindSpawnPoint(position);
                    numcollisions = 0;
                    StandardCollision(new Rectangle(-30, -20, brickheight, 40), 4);
                    StandardCollision(new Rectangle(-15, -35, 30, 70), 4);
                    if (numcollisions > 20)
                        Damage(position, hitpoints, -1, new int[0], true);
                }
                if (onground)
                {
                    // On the ground the squash shrinks by `movespeed`/50 per frame, so at speed 3
                    // it goes from 1 to 0.4 in 10 frames. Crossing 0.4 downward restarts the walk
                    // cycle at frame 0.
                    float tempsquash = stretchpercent;
                    if (stretchpercent > 1)
                        stretchpercent = 1;
                    stretchpercent -= movespeed / 50f;
                    if (stretchpercent < 0)
                        stretchpercent = 0;

                    if (stretchpercent <= 0.4f && tempsquash > 0.4f)
                        animframe = 0;
                }
                else
                {
                    // In the air the stretch grows by `movespeed`/40. Once at 1 or above, wobble
                    // adds more, and values at 2 or above wrap back by 1, keeping the air phase
                    // within [1, 2).
                    stretchpercent += movespeed / 40;
                    if (stretchpercent >= 1)
                        stretchpercent += wobbletime / 10;
                    while (stretchpercent >= 2)
                        stretchpercent--;
                 }
                // Cleared so the next update's contact test sees only new hits.
                numcollisions = 0;

                // Decays the wall-push counter that `HitSide` raises, so only sustained pushing
                // into a wall turns the body around.
                offgroundframes--;
                if (offgroundframes < 0)
                    offgroundframes = 0;
                if (hit)
                    hit = false;
                // Wobble lasts 80 frames after being set to 1.
                wobbletime -= 1f / 80;
                if (wobbletime < 0)
                    wobbletime = 0;

                const float seperationdist = 40;
                const float seperationdistsq = seperationdist * seperationdist;
                // Checks every other list index, alternating parity each frame, so each pair is
                // tested every second frame. Overlapping bodies within 40 px are pushed apart
                // horizontally by 0.3 px each along their connecting direction; vertical position
                // is untouched.
                for (int n = frame%2; n < enemies.Count(); n += 2)
                {
                    if (enemies[n] is Konsoob && enemies[n] != this && DistanceSq(position, enemies[n].position) < seperationdistsq)
                    {
                        Vector2 v = enemies[n].position - position;
                        v = AngleToVector(AngleTo(Vector2.Zero, v)) * 0.3f;
                        enemies[n].position.X += v.X;
                        position.X -= v.X;
                    }
                }
            }
            public override void SetOptionNum(int num)
            {
                // Option 0 faces left and any other option faces right, mirrored when the level is
                // flipped horizontally.
                if (num == 0)
                    direction = -1;
                else
                    direction = 1;

                if (IsLevelFlippedHorizontally())
                    direction *= -1;

                base.SetOptionNum(num);
            }
            public override string[] GetOptionStrings()
            {
                return new string[] { "Facing left", "Facing right" };
            }
            public override string[] GetUpgradeStrings()
            {
                // The labels line up with `GetUpgradeVersionHard`: from version 0, choice 0 leads
                // to version 2 and choice 1 to version 1; from other versions, choice 0 leads to 3
                // and choice 1 stays at 1.
                if (version == 0)
                    return new string[] { "Gamma (Acid)", "Beta (Fast)" };
                else if (version == 1)
                    return new string[] { "Delta", "Unchanged" };
                return base.GetUpgradeStrings();
            }
            public override int GetUpgradeVersionHard(int version, int upgradenum)
            {
                // Only `upgradenum` 0 or 1 is valid; any other index throws.
                if (version == 0)
                    return new int[] { 2, 1 }[upgradenum];
                return new int[] { 3, 1 }[upgradenum];
            }

            public override void HitBottom()
            {
                numcollisions++;
                onground = true;
                // Keeps `onground` true for three more updates through the `wason` check in
                // `Update`.
                platformtime = 3;

                base.HitBottom();
            }
            public override void HitTop()
            {
                numcollisions++;
                base.HitTop();
            }
            public override void HitSide(int side)
            {
                numcollisions++;

                // Each side contact lifts the body 1 px.
                position.Y -= 1;
                // Hitting a wall on the facing side adds 4 per callback while `Update` removes 1
                // per frame. Once the total passes 20 the body turns away and the counter resets.
                if (side == direction)
                {
                    offgroundframes += 4;
                    if (offgroundframes > 20)
                    {
                        direction = -side;
                        offgroundframes = 0;
                    }
                }
                base.HitSide(side);
            }
            /// <summary>
            /// Counts as ground contact but does not call the base handler.
            /// </summary>
            public override void HitSlope(int side)
            {
                numcollisions++;
                onground = true;
                position.Y -= 1;
            }
            public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense = false, float hitintensity = 1f, bool hitdistort = false, float hitknockback = 0f, Vector2 knockbackdir = default(Vector2), int hitboxid = -1)
            {
                // Hits flagged "stagehazard" or "bigtoss", or taken while `HixantSucking()` is
                // true, miss outright.
                if (CheckCollisionInfo("stagehazard") > 0 || HixantSucking())
                    return DamageRet.Miss;
                if (CheckCollisionInfo("bigtoss") > 0)
                    return DamageRet.Miss;

                // Shot type -2 from a `Boki` player without a "stomp" collision flag bounces the
                // player instead of hitting normally. A zero-damage hit stops here as a full hit.
                if (shottype.Length > 0 && shottype[0] == -2 && player is Boki)
                    if (CheckCollisionInfo("stomp") == 0)
                    {
                        if (damage == 0)
                            return DamageRet.HitFull;

                        // A frozen body shatters: hitpoints drop to 1 and defense to 0 before the
                        // hit reaches the base handler, with shake, sound and 40 shard particles.
                        if (stoptime > 0)
                        {
                            hitpoints = 1;
                            piercedefense = true;
                            defense = 0;
                            spawnframe = 0;
                            new ParticleGuard(position + new Vector2(0, 30), 1, ParticleGuard.PType.Critical);
                            ShakeScreen(10, 10);
                            FreezeForFrames(2);
                            Sound.Play("glass2", 1, 0.5f, true, position);
                            Sound.Play("glass2", 1, -0.1f, true, position);
                            for (int j = 0; j < 40; j++)
                            {
                                Particle p = new Particle(position + AngleToVector(RandAngle()) * RandUnit() * 30, AngleToVector(RandAngle()) * RandUnit() * 8, -1, 1.5f, 0, new Color((float)rand.NextDouble(), 1, 1), Color.TransparentWhite, RandUnit(), rand.Next(30, brickheight));
                                p.rect = new Rectangle(640, 256, 64, 64);
                                p.rect.Inflate(-1, -1);
                                p.angle = AngleTo(Vector2.Zero, p.speed) + 1.5707964f;
                                p.acceleration.Y = 0.08f;
                            }
                            return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
                        }

                        // Bounce strength grows with damage. For damage 20: `mult` 2 and damage
                        // 15; after the lerp halfway to 1, `mult` is 1.5. During player animation
                        // 22 both are first divided by 1.9, and a sandstorm doubles `mult`.
                        float mult = damage / 10f;
                        if ((player is Boki && player.animation == 22))
                        {
                            mult /= 1.9f;
                            damage = (int)(damage / 1.9f);
                        }
                        damage = (int)(damage*0.75f);
                        mult = MathHelper.Lerp(mult, 1, 0.5f);
                        if (IsWeather(WeatherEffect.Sandstorm))
                            mult *= 2;

                        // Aims from this body toward the player's centre, tilted 0.3 upward. It
                        // falls back to a horizontal push when the positions coincide, because
                        // normalising a zero vector yields NaN.
                        Vector2 pushdir = player.positioncenter() - position;
                        pushdir.Normalize();
                        pushdir.Y -= 0.3f;
                        pushdir.Normalize();
                        if (float.IsNaN(pushdir.X))
                            pushdir = new Vector2(-player.direction, 0);

                        // After the bounce the -2 hit is not returned; its reduced damage
                        // continues through the defense checks below.
                        player.xspeed = pushdir.X * player.direction * 20 * mult;
                        player.yspeed = pushdir.Y * 30 * mult;
                        player.xmomentum = 0.9f;
                        player.xmomentumdamage = true;
                        player.forcefulljump = true;
                        player.doublejumped = false;
                        player.onground = false;
                        player.SetPlayerAnim(3);
                        wobbletime = 1f;
                        Sound.Play("blub", 1, 0, true, position);
                    }
                // Shot type -4 never hurts unless defense is pierced; it only wobbles the body.
                if (shottype.Length > 0 && shottype[0] == -4 && !piercedefense)
                {
                    wobbletime = 1f;
                    Sound.Play("blub", 1, 0, true, position);
                    new ParticleGuard(position + AngleToVector(RandAngle()) * RandUnit() * 10, 1, ParticleGuard.PType.Immune);
                    return DamageRet.HitPartial;
                }
                // Positive damage at or below `defense` (5) is blocked. The shot is recorded in
                // `hitby`/`hittime` here because the base handler is not reached on this path.
                if (damage <= defense && !piercedefense && damage > 0)
                {
                    wobbletime = 1f;
                    Sound.Play("blub", 1, 0, true, position);
                    Sound.Play("clang", 0.2f, 1, true, position);
                    hitby.Add(shotid);
                    hittime.Add(0);
                    new ParticleGuard(position + AngleToVector(RandAngle()) * RandUnit() * 10, 1, ParticleGuard.PType.Immune);
                    return DamageRet.HitPartial;
                }
                else
                {
                    if (damage > 0)
                    {
                        // Outside the listed exclusions, a pierced hit shows a critical marker and
                        // doubles `hitintensity` before it is passed on.
                        if (piercedefense && CheckCollisionInfo("kick") == 0 && !shadowmetal && thronetime == 0 && !inDatabase && CheckCollisionInfo("burndamage") == 0)
                        {
                            new ParticleGuard(hitposition, 1, ParticleGuard.PType.Critical);
                            Sound.Play("enemyexplode", 0.8f * hitintensity, 1, true, hitposition);
                            hitintensity *= 2;
                        }
                        // attack
                        wobbletime = 0.75f;
                    }
                }
                return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
            }
            public override List<Vector2> GetPositionList()
            {
                return collision;
            }
            public override void Delete()
            {
                base.Delete();
            }
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                int specialframe;
                // Squash values below 1 are remapped by ×1.4 − 0.4, so the walk frames show from
                // about 0.286 down.
                float actualstretchpercent = stretchpercent;
                if (actualstretchpercent < 1)
                    actualstretchpercent = actualstretchpercent * 1.4f - 0.4f;
                if ((actualstretchpercent <= 0) || stoptime > 0)
                    specialframe = (int)animframe;
                else
                {
                    // Frames 0–11 are the walk cycle, 12–19 the rise from squash and 20–31 the air
                    // stretch. For example, stretch 0.8 maps to 0.72, frame 12 + 5 = 17, source
                    // cell (128, 256) on the 8-column sheet of 128 px cells.
                    if (actualstretchpercent < 1)
                        specialframe = (int)(actualstretchpercent * 8) + 12;
                    else
                        specialframe = (int)((actualstretchpercent - 1) * 12) + 12 + 8;
                }
                Color color;
                
                // Frozen bodies draw as translucent blue; otherwise the tint is red, yellow or
                // cyan by version.
                if (stoptime > 0)
                    color = new Color(0, 0.5f, 1, 0.3f);
                else if (version == 0)
                    color = new Color(1, 0, 0, GetColorChangeAlpha());
                else if (version == 1)
                    color = new Color(1, 1, 0, GetColorChangeAlpha());
                else
                    color = new Color(0, 1, 1, GetColorChangeAlpha());

                Vector2 scale = Vector2.One;
                scale.X = (float)Math.Sin(frame / 3f) * Math.Max(1 - frame/60f, 0) * 0.5f + 1;
                scale.Y = (float)Math.Sin(frame / 4f) * Math.Max(1 - frame / 60f, 0) * 0.5f + 1;
                scale *= Math.Min(frame / 10f, 1);

                DrawBasic(spriteBatch, texture[33], RoundVector(position) + new Vector2(0, -15), new Rectangle(specialframe % 8 * 128, specialframe / 8 * 128, 128, 128),
                    0, scale, color, direction > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
            }
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                if (stoptime > 0)
                {
                    // While frozen, the sprite is drawn a second time in its own additive batch
                    // through `enemyEffect`; `Draw` ignores the font, so null is passed.
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    enemyEffect.Begin();
                    enemyEffect.CurrentTechnique.Passes[0].Begin();
                    Draw(spriteBatch, texture, shottexture, null);
                    enemyEffect.CurrentTechnique.Passes[0].End();
                    enemyEffect.End();
                    spriteBatch.End();
                }
            }
            public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
            {
                // The editor always shows frame 0 with the version tint, with no freeze or spawn
                // scaling.
                int specialframe = 0;

                Color color;
                if (version == 0)
                    color = new Color(1, 0, 0, GetColorChangeAlpha());
                else if (version == 1)
                    color = new Color(1, 1, 0, GetColorChangeAlpha());
                else
                    color = new Color(0, 1, 1, GetColorChangeAlpha());

                Vector2 scale = Vector2.One * size;

                DrawBasic(spriteBatch, texture[33], RoundVector(position) + new Vector2(0, -15), new Rectangle(specialframe % 8 * 128, specialframe / 8 * 128, 128, 128),
                    0, scale, color, direction > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
            }

         }
    }
}
