/*
 * Runs the Exgal boss fight each frame and draws the boss. Update plays an intro up to frame 700,
 * rising from below unless inDatabase, and at frame 700 creates three Ulsev satellites. After that
 * it regenerates hitpoints and counts dead Ulsevs to get a behavior level. That level picks the
 * spawn delay and the cycle of minion types, which are released through SpawnThroughPortal. Update
 * also refills ammo, bends the music, registers collision shapes against the player and pushes
 * other enemies out of the boss's rectangle. DrawSpecial draws flame wings aimed at each Ulsev,
 * the shaded body and reverse-subtracted ghost copies, and SubdivideTriangle breaks a triangle
 * into DeathParticle fragments in deathparticles.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main
    {

        public partial class Exgal : Enemy
        {
            /// <summary>
            /// One triangular fragment: point1 to point3 are offsets from position (the centroid),
            /// so moving position by speed carries the whole shape without changing its form.
            /// </summary>
            public struct DeathParticle
            {
                public Particle3D p;
                public Vector2 speed;
                public Vector2 position;
                public Vector2 point1;
                public Vector2 point2;
                public Vector2 point3;
            }

            /// <summary>
            /// Splits the triangle recursively, two children per level, so numsubdivides n yields
            /// 2^n fragments added to deathparticles; for example 3 gives 8.
            /// </summary>
            private void SubdivideTriangle(Vector2 point1, Vector2 point2, Vector2 point3, int numsubdivides)
            {
                // Base case: builds the fragment, using the centroid as its position and storing
                // the corners relative to it, with a random direction and a speed scaled by
                // RandUnit.
                if (numsubdivides == 0)
                {
                    DeathParticle p = new DeathParticle();
                    Particle3D p3 = new Particle3D(tex, PrimitiveType.TriangleList, SpriteBlendMode.AlphaBlend, 3, Color.White, true);
                    // Example: corners (0,0), (3,0), (0,3) give centroid (1,1) and stored offsets
                    // (-1,-1), (2,-1), (-1,2).
                    Vector2 centerpoint = (point1 + point2 + point3) / 3;
                    p.position = centerpoint;
                    p.point1 = point1 - centerpoint;
                    p.point2 = point2 - centerpoint;
                    p.point3 = point3 - centerpoint;
                    p.p = p3;
                    p.speed = AngleToVector(RandAngle()) * RandUnit();
                    deathparticles.Add(p);
                    return;
                }

                //make sure point2 is the longest of the sides
                float d1 = DistanceSq(point1, point2);
                float d2 = DistanceSq(point3, point2);
                float d3 = DistanceSq(point1, point3);
                Vector2 temppoint;
                // The swaps put the longest edge between point1 and point2, which is the edge
                // split below. The distances are not recomputed after the first swap, but when d3
                // is the strict maximum the second test fails, so at most one swap runs. On ties
                // neither test passes and point1 to point2 is split as given.
                if (d3 > d1 && d3 > d2)
                {
                    temppoint = point2;
                    point2 = point3;
                    point3 = temppoint;
                }
                if (d2 > d1 && d2 > d3)
                {
                    temppoint = point1;
                    point1 = point3;
                    point3 = temppoint;
                }
                //subdivide
                Vector2 newpoint = Vector2.Lerp(point1, point2, (float)rand.NextDouble() * 0.4f + 0.3f);
                // The new point lies 30% to 70% of the way along the longest edge. The two
                // children share point3 and the new point and recurse with one level fewer.
                SubdivideTriangle(point1, point3, newpoint, numsubdivides - 1);
                SubdivideTriangle(point2, point3, newpoint, numsubdivides - 1);
            }

            /// <summary>
            /// Order matters: the intro sets donothing and spawnTransitionPercent, which later
            /// steps read to gate spawning, Ulsev motion and collision, and base.Update runs last.
            /// </summary>
            public override void Update()
            {
                // The camera pulls toward a point 50 above the boss with weight frame/600, capped
                // at 0.6; at frame 300 it sits halfway between player and boss.
                camerafocuspoints.Add(Vector2.Lerp(Main.player.positioncenter(), position + new Vector2(0, -50), (float)Math.Min((float)frame / 600, 0.6)));

                // Every frame refills to maxammo any of the three slots holding a weapon id
                // between DEMONIC and COSMIC inclusive.
                for (int i = 0; i < 3; i++)
                {
                    if (player.weapon[i] >= (int)Items.Ids.DEMONIC &&
                        player.weapon[i] <= (int)Items.Ids.COSMIC)
                    {
                        player.ammo[i] = maxammo;
                    }
                }

                if (frame < 1200)
                {
                    // The weight 1 − cos(2π·frame/1200) is 0 at frame 0, reaches 2 at frame 600
                    // and returns to 0 at 1200. An amount of 2 means Lerp overshoots past the boss
                    // point, giving a sweep out and back.
                    camerafocuspoints.Add(Vector2.Lerp(Main.player.positioncenter(), position + new Vector2(0, -50), (float)Math.Cos((float)frame / 1200 * MathHelper.TwoPi) * -1 + 1));
                }

                if (frame == 0)
                {
                    totalenemies = 4;
                }

                // Stays true through the whole intro, which forces behavior to -1 and skips Ulsev
                // movement and boss collision.
                bool donothing = false;

                // Stays 0 up to frame 700, then ramps to 1 over 300 frames; frame 850 gives 0.5.
                float spawnTransitionPercent = 0; //0 -> 1
                if (frame <= 700)
                {
                    if (!inDatabase)
                    {
                        // On a repeat of the last mission the intro jumps ahead to frame 450,
                        // skipping most of the rise.
                        if (mission == lastmission && frame < 450)
                        {
                            frame = 450;
                        }
                        // Sine ease from Y 1500 at frame 0 to 655 at frame 700; at frame 450,
                        // sin(0.64·π/2) ≈ 0.847 puts Y near 784.
                        position.Y = MathHelper.Lerp(1500, 655, (float)Math.Sin((float)frame / 700 * MathHelper.PiOver2));
                    }
                    donothing = true;
                    // Runs once, at exactly frame 700. Spawn types (3 − i + 2) % 3 give 2, 1, 0
                    // for i = 0, 1, 2, and the boss takes health bar slot 0.
                    if (frame == 700)
                    {
                        endlesstimer.stop = false;
                        if (!inDatabase)
                        {
                            RemoveFromBottom();
                            for (int i = 0; i < 3; i++)
                            {
                                ulsevs.Add(new Ulsev((3 - i + 2) % 3, 0, position, false, tex, fx, this));
                            }
                            healthbardisplay[0] = this;
                        }
                    }
                    // In the database view frame gets one extra increment per update during the
                    // intro, and a second one while frame is below 200.
                    if (inDatabase)
                    {
                        frame++;
                    }

                    if (inDatabase && frame < 200)
                    {
                        frame++;
                    }
                }
                else
                {
                    spawnTransitionPercent = (frame - 700) / 300f;
                    if (spawnTransitionPercent > 1)
                    {
                        spawnTransitionPercent = 1;
                    }
                    if (!inDatabase)
                    {
                        // Small vertical bob driven by frame/200, applied cumulatively to
                        // position.Y.
                        position.Y += (float)Math.Sin((float)frame / 200) / 3;
                    }
                }

                if (!inDatabase)
                {
                    //modify music
                    int numweps = 0;
                    for (int i = 0; i < 3; i++)
                    {
                        if (player.weapon[i] >= (int)Items.Ids.DEMONIC &&
                            player.weapon[i] <= (int)Items.Ids.COSMIC)
                        {
                            numweps++;
                        }
                    }
                    // n counts evil weapons held. Pitch drops 0.1 per weapon, and the oscillation
                    // divisor is 90 − 20n (70 at n=1, 50 at n=2). With no weapons there is no
                    // wobble.
                    float pitchoffset = numweps * 0.1f;
                    float pitchoscillation = 90 - numweps * 20;
                    float pitchmult = 0.05f;
                    if (numweps == 0)
                    {
                        pitchmult = 0;
                    }
                    if (numweps == 3)
                    {
                        pitchmult = 0.05f;
                        // Seeding with frame/brickheight keeps the same divisor for a whole block
                        // of brickheight frames, then jumps to a new value between 60 and 120.
                        pitchoscillation = ((float)(new Random(frame / brickheight).NextDouble()) + 1) * 60;
                    }
                    //offset pitch if hixant on field
                    for (int i = 0; i < playershots.Count(); i++)
                    {
                        // Each Satan shot on the field lowers pitch by its time/1400, capped at
                        // 0.5 per shot.
                        if (playershots[i] is Satan)
                        {
                            pitchoffset += Math.Min(((Satan)playershots[i]).time / 1400f, 0.5f);
                        }
                    }

                    if (gamemode == GameMode.Mission && numweps > 0 && !SoundTest.soundlocked)
                    {
                        // Pitch is sin(frame/oscillation)·pitchmult − pitchoffset, floored at -1,
                        // and is only applied in mission mode with at least one evil weapon and
                        // sound not locked.
                        Sound.musicpitch = Math.Max((float)Math.Sin((float)frame / pitchoscillation) * pitchmult - pitchoffset, -1);

                        //modify channel volumes
                        Sound.audioEngine.SetGlobalVariable("Volume1", 1);
                        if (numweps == 3)
                        {
                            Sound.audioEngine.SetGlobalVariable("Volume2", 1);
                        }
                        else if (numweps > 0)
                        {
                            Sound.audioEngine.SetGlobalVariable("Volume2", 0.8f);
                        }
                        else
                        {
                            Sound.audioEngine.SetGlobalVariable("Volume2", 0);
                        }
                    }
                }

                // Every fifth frame until the transition completes, the shake strength falls
                // linearly from 5 to 0.
                if (frame % 5 == 0 && spawnTransitionPercent < 1)
                {
                    ShakeScreen(7, (1 - spawnTransitionPercent) * 5);
                }

                if (frame % (brickheight) == 0)
                {
                    //explosion sound
                    Sound.Play("sun", 0.5f);
                }

                if (frame % 2 == 0)
                {
                    // Regeneration alternates two rates: with 650 missing, even frames add
                    // ceil(6.5) = 7 and odd frames add floor(10) = 10. Below 65 missing, odd
                    // frames add nothing, but even frames still add at least 1 until the boss is
                    // full.
                    hitpoints += (int)Math.Ceiling((hitpointmax - hitpoints) / 100f);
                }
                else
                {
                    hitpoints += (int)Math.Floor((hitpointmax - hitpoints) / 65f);
                }

                collisionradius[0] = 160;
                // frame % 3 cycles the offset through y = -90, -20, 50, sweeping one circle over
                // three spots.
                collisionoffset[0] = new Vector2(0, 70 * (frame % 3 - 1) - 20);

                // behavior is -1 during the intro or while any dead Ulsev is still spawning; once
                // -1 is set the count stops. Otherwise it equals the number of dead Ulsevs (0 to
                // 3). The database view fixes it at 2.
                int behavior = 0;
                if (donothing)
                {
                    behavior = -1;
                }
                else if (!inDatabase)
                {
                    //spawn attack logic
                    //spawn attack increase behavior

                    for (int i = 0; i < ulsevs.Count(); i++)
                    {
                        if (ulsevs[i].dead)
                        {
                            if (ulsevs[i].spawning)
                            {
                                behavior = -1;
                            }
                            else if (behavior >= 0)
                            {
                                behavior++;
                            }
                        }
                    }
                }
                else
                {
                    behavior = 2;
                }
                // At any behavior above 0, every non-health pickup is marked for deletion each
                // frame.
                if (behavior > 0)
                {
                    //destroy pickups
                    foreach (Items.Pickup p in Items.itempickups)
                    {
                        if (!(p is Items.HealthPickup))
                        {

                            p.delete = true;
                        }
                    }
                }

                int maxenemies = 6;
                {
                    //attack patterns
                    int spawndelay, attacktype;
                    // Behavior 0 alternates 2 minion types every 200 frames, 1 cycles 3, 2 cycles
                    // 5 every 150 frames, and 3 or more cycles all 6 every brickheight frames with
                    // the cap raised to 10.
                    if (behavior == 0)
                    {
                        spawndelay = 200;
                        attacktype = 2;
                    }
                    else if (behavior == 1)
                    {
                        spawndelay = 200;
                        attacktype = 3;
                    }
                    else if (behavior == 2)
                    {
                        spawndelay = 150;
                        attacktype = 5;
                    }
                    else
                    {
                        spawndelay = brickheight;
                        attacktype = 6;
                        maxenemies = 10;
                    }

                    {
                        //count enemies (exclude bosses)
                        int numenemies = 0;
                        for (int i = 0; i < enemies.Count(); i++)
                        {
                            // The cap counts only living minions; the boss and its Ulsevs are left
                            // out.
                            if (!(enemies[i] is Exgal) && !(enemies[i] is Ulsev) && !enemies[i].dead)
                            {
                                numenemies++;
                            }
                        }

                        // Spawns need spawnTransitionPercent at 1, which holds from frame 1000 on.
                        if (frame % spawndelay == 0 && spawnTransitionPercent >= 1)
                        {
                            // The database view stops after one pass through the cycle: with delay
                            // 150 and type count 5, frame 1500 gives (1500 − 850)/150 = 4 < 5 and
                            // spawns, while 1650 gives 5 and stops.
                            if (!inDatabase || (frame - 700 - spawndelay) / spawndelay < attacktype)
                            {
                                // Blocked while a hixant exists, at the minion cap, or while
                                // behavior is -1.
                                if (!hixantExists && numenemies < maxenemies && behavior >= 0)
                                {
                                    // Random direction at a distance of 150 to 199, stretched
                                    // twice as far vertically, around the boss.
                                    Vector2 pos = AngleToVector(RandAngle()) * rand.Next(150, 200) * new Vector2(1, 2) + position;
                                    Enemy enemy;
                                    // The cycle index is frame/spawndelay % attacktype. With delay
                                    // 200 and 2 types, frame 1200 gives 6 % 2 = 0 (Exchikke) and
                                    // 1400 gives 1 (Pirhibyt). Only a type count of 6 reaches the
                                    // final branch.
                                    if (frame / spawndelay % attacktype == 0)
                                    {
                                        enemy = new Exchikke(4, 0, pos, false);
                                        enemy.weapondrop = 0;
                                        enemy.ammodrop = maxammo / 5;
                                        enemy.willdropweapon = true;
                                        // Weapon drops are only allowed at behavior 0, before any
                                        // Ulsev has died.
                                        if (behavior != 0)
                                        {
                                            enemy.willdropweapon = false;
                                        }
                                        enemy.ammochance = 0;
                                    }
                                    else if (frame / spawndelay % attacktype == 1)
                                    {
                                        nextversion = 1;
                                        enemy = new Pirhibyt(0, 0, pos, true);
                                        enemy.weapondrop = 4;
                                        enemy.weapondrop2 = -1;
                                        enemy.ammodrop = maxammo / 5;
                                        enemy.willdropweapon = true;
                                        if (behavior != 0)
                                        {
                                            enemy.willdropweapon = false;
                                        }
                                        enemy.ammochance = 0;
                                    }
                                    else if (frame / spawndelay % attacktype == 2)
                                    {
                                        nextversion = 2;
                                        enemy = new Yinimro(1, 0, pos, true);
                                        enemy.willdropweapon = false;
                                        enemy.ammochance = 0;
                                    }
                                    else if (frame / spawndelay % attacktype == 3)
                                    {
                                        nextversion = 2;
                                        enemy = new Gehligrukai(2, 0, pos, true, false);
                                        enemy.willdropweapon = false;
                                        // Halved health and no score for this minion.
                                        enemy.hitpointmax /= 2;
                                        enemy.hitpoints /= 2;
                                        enemy.ammochance = 0;
                                        enemy.score = 0;
                                    }
                                    else if (frame / spawndelay % attacktype == 4)
                                    {
                                        nextversion = 0;
                                        enemy = new Orzinav(0, 0, pos, true);
                                        Orzinav orz = enemy as Orzinav;
                                        orz.powerupnum = 0;
                                        orz.Transform(false);
                                        orz.SetOptionNum(1);
                                        orz.willdropweapon = false;
                                        orz.hitpoints /= 4;
                                        enemy.hitpointmax /= 4;
                                        //blow up powerup
                                        if (inDatabase)
                                        {
                                            Items.itempickups.Clear();
                                        }
                                    }
                                    else
                                    {
                                        nextversion = 0;
                                        enemy = new Orzinav(1, 0, pos, true);
                                        Orzinav orz = enemy as Orzinav;
                                        orz.powerupnum = 0;
                                        orz.Transform(true);
                                        orz.SetOptionNum(1);
                                        orz.willdropweapon = false;
                                        orz.hitpoints /= 2;
                                        enemy.hitpointmax /= 2;
                                    }
                                    // The enemy is already built; the portal releases it.
                                    SpawnThroughPortal(enemy, pos);
                                }
                            }
                        }
                    }
                }

                if (!inDatabase && !donothing)
                {
                    //move ulsevs in position
                    for (int i = 0; i < ulsevs.Count(); i++)
                    {
                        // Each Ulsev moves 1/20 of the remaining distance per frame toward a slot
                        // on a 500×300 ellipse, spaced 120° apart and rotating at frame/400.
                        // Scaling by spawnTransitionPercent spreads them out from the boss. Slots
                        // follow list index, so dead entries keep their place.
                        ulsevs[i].position += (position + AngleToVector((float)i * MathHelper.TwoPi / 3 + (float)frame / 400) * new Vector2(500, 300) * spawnTransitionPercent - ulsevs[i].position) / 20;
                    }
                }

                //collision
                int width = 130;
                int height = 230;
                // A 260×460 box centered on X, with its top at Y − 270; it is used both for player
                // collision and for pushing minions out.
                Rectangle bounds = new Rectangle((int)position.X - width, (int)position.Y - height - 40, width * 2, height * 2);

                if (!donothing)
                {
                    //collision with boss (rectangles)
                    collisioninfo.Add("shadow:1");
                    // Each collision call is preceded by its own "shadow:1" entry in
                    // collisioninfo, so the entries and calls stay paired one to one.
                    CollisionAABBPlayer(bounds, 10, this);
                    collisioninfo.Add("shadow:1");
                    CollisionAABBPlayer(new Rectangle((int)(position.X - width * 0.6f), (int)position.Y - height + 20, (int)(width * 1.2f), height * 2), 10, this);


                    //remaining collision with head circle mask
                    collisioninfo.Add("shadow:1");
                    // The two circles below the body and the four mirrored pairs (mult −1 and 1)
                    // above it fill in the outline beyond the two rectangles.
                    CollisionRadiusPlayer(position + new Vector2(0, 250), 50, 10, this);
                    collisioninfo.Add("shadow:1");
                    CollisionRadiusPlayer(position + new Vector2(0, 300), 20, 10, this);
                    for (int mult = -1; mult <= 1; mult += 2)
                    {
                        collisioninfo.Add("shadow:1");
                        CollisionRadiusPlayer(position + new Vector2(mult * 150, -250), 30, 5, this);
                        collisioninfo.Add("shadow:1");
                        CollisionRadiusPlayer(position + new Vector2(mult * 180, -255), 20, 5, this);
                        collisioninfo.Add("shadow:1");
                        CollisionRadiusPlayer(position + new Vector2(mult * 200, -280), 20, 5, this);
                        collisioninfo.Add("shadow:1");
                        CollisionRadiusPlayer(position + new Vector2(mult * 200, -300), 10, 5, this);
                    }
                }
                //spit out enemies
                for (int i = 0; i < enemies.Count(); i++)
                {
                    // Any other non-Ulsev enemy whose position is inside bounds is moved each
                    // frame along the direction from the boss to that enemy.
                    if (enemies[i] != this &&
                        !(enemies[i] is Ulsev) &&
                        bounds.Contains((int)enemies[i].position.X, (int)enemies[i].position.Y))
                    {
                        enemies[i].position += AngleToVector(AngleTo(position, enemies[i].position));
                    }
                }
                base.Update();
            }
            public override void Delete()
            {
                base.Delete();
            }
            /// <summary>
            /// Left empty; all rendering is done in DrawSpecial.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {

            }
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                // Nothing is drawn before the first update or after death.
                if (dead || frame == 0)
                {
                    return;
                }

                fx.Parameters["hixantpercent"].SetValue(hixantpercent - silhouettepercent);

                //head flame wings
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                // One wing pair per Ulsev slot, drawn while that Ulsev lives (always in the
                // database view). Each color is darkened halfway toward black, and scale grows
                // from 0 to 0.8 over the Ulsev's first 80 frames on a sine curve.
                for (int i = 0; i < 3; i++)
                {
                    if (i < ulsevs.Count())
                    {
                        if (inDatabase || !ulsevs[i].dead)
                        {
                            Color color;
                            if (i == 0)
                            {
                                //red-pink
                                color = new Color(1, 0, 0.5f);
                            }
                            else if (i == 1)
                            {
                                //red-orange
                                color = new Color(1, 0.2f, 0);
                            }
                            else
                            {
                                color = new Color(1, 0, 0);
                            }
                            color = Color.Lerp(color, Color.Black, 0.5f);

                            float scale = 0.8f;
                            if (i < ulsevs.Count())
                            {
                                scale *= (float)Math.Sin(Math.Min((float)ulsevs[i].frame / 80, 1) * MathHelper.PiOver2);
                            }
                            //draw from exgal's face
                            
                            Vector2 temp;
                            if (inDatabase)
                            {
                                // In the database view the three wings spin at frame/60, spaced
                                // 120°; otherwise each points from the center toward its Ulsev.
                                temp = RoundVector(position) + AngleToVector((float)frame / 60 + (float)i * MathHelper.ToRadians(120)) * 30;
                            }
                            else
                            {
                                temp = RoundVector(position) + AngleToVector(AngleTo(position, ulsevs[i].position)) * 30;
                            }
                            DrawBasic(spriteBatch, tex, temp, new Rectangle(1025, 1537, 510, 510), (float)frame / 20, new Vector2(scale), color);
                            DrawBasic(spriteBatch, tex, temp, new Rectangle(1537, 1537, 510, 510), (float)frame / 20, new Vector2(scale), Color.Gray);
                        }
                    }
                }
                spriteBatch.End();


                // Goes from 1 at frame 0 down to 0 at frame 666.
                float fadeinpercent = 0;
                if (frame < 666)
                {
                    fadeinpercent = 1 - (float)frame / 666;
                }

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                // Oscillates between 0 and 15, choosing a cell in a 4×4 grid of 300×128 frames: 9
                // gives column 1, row 2, at (900, 256).
                int redscreen = (int)Math.Round(Math.Sin((float)frame / 5) * 7.5f + 7.5f);
                GetGraphicMode();
                spriteBatch.End();

                // Bobs ±3 pixels with frame/22, rounded to whole pixels.
                Vector2 vec = RoundVector(position + new Vector2(0, (float)Math.Sin(frame / 22f) * 3));



                device.Textures[1] = cloudstwirl;
                // The shader animation loops every 2400 frames, with cloudstwirl bound as the
                // second texture.
                fx.Parameters["animation"].SetValue((frame % 2400) / 2400f);
                fx.Parameters["offset"].SetValue(Vector2.Zero);
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                fx.Begin();
                fx.CurrentTechnique.Passes[0].Begin();

                DrawBasic(spriteBatch, tex, vec, new Rectangle(0, 0, 600, 768), 0, Vector2.One, new Color(1f, 0.8f, 0.8f, GetColorChangeAlpha()));
                DrawBasic(spriteBatch, tex, vec + new Vector2(0, -234), new Rectangle(600 + (redscreen % 4) * 300, (redscreen / 4) * 128, 300, 128), 0, Vector2.One, new Color(1f, 0f, 0f, GetColorChangeAlpha()));
                DrawBasic(spriteBatch, tex, vec + new Vector2((float)Math.Sin(frame), -230 + (float)Math.Sin((float)frame * 1.1f)), new Rectangle(0 + 622, 512 + 18, 38, 56), 0, Vector2.One, GetDefaultColor());

                fx.CurrentTechnique.Passes[0].End();
                fx.End();
                spriteBatch.End();



                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                // The cube of the faded-in share: at frame 333, fadeinpercent 0.5 gives 0.125.
                float pkkp = (1 - fadeinpercent) * (1 - fadeinpercent) * (1 - fadeinpercent);
                spriteBatch.End();



                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                // Four copies orbit at radius 100 − 60·pkkp, tightening to 40 as the fade
                // finishes. While fading, a second set circles at 10. The blend is reverse
                // subtract, so these layers darken what lies beneath them.
                device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
                for (int i = 0; i < 4; i++)
                {
                    DrawBasic(spriteBatch, tex, vec + AngleToVector(i * MathHelper.ToRadians(90) + (float)frame / 30) * (100 - pkkp * 60), new Rectangle(924, 512, 600, 768), 0, Vector2.One, new Color(1 - fadeinpercent, 1f, 1f, 0.5f - (pkkp * 0.3f)));
                    if (fadeinpercent > 0)
                    {
                        DrawBasic(spriteBatch, tex, vec + AngleToVector(i * MathHelper.ToRadians(90) + (float)frame / -70) * 10,  new Rectangle(924, 512, 600, 768), 0, Vector2.One, new Color(1, 1, 1, fadeinpercent * 0.3f));
                    }
                }
                spriteBatch.End();
                // The blend function is device state that outlives this batch, so it is restored
                // to Add for later drawing.
                device.RenderState.BlendFunction = BlendFunction.Add;
            }
            /// <summary>
            /// Freezes the minion (donothing) and keeps it processed off screen while the portal
            /// holds it as enemytospawn, closing automatically after brickheight frames. With fewer
            /// than 3 evil weapons, kills of that minion are flagged not to increment.
            /// </summary>
            void SpawnThroughPortal(Enemy enemy, Vector2 pos)
            {
                if (player.GetNumEvilWeapons() < 3)
                {
                    enemy.nokillincrement = true;
                }
                enemy.processoffscreen = true;
                enemy.donothing = true;
                Sound.Play("sun", 0.5f);
                DimensionalPortal portal = new DimensionalPortal(pos, 0, 0.03f, new Vector2(100), whitepixel, Color.Black, false, DimensionalPortal.PortalType.Hell);
                portal.emitparticles = false;
                portal.enemytospawn = enemy;
                portal.autoclosetime = brickheight;
            }
        }
    }
}
