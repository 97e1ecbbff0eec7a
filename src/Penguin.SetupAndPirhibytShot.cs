/*
 * Defines an enemy projectile that weaves sideways as it flies, and the despawn sequence of a
 * penguin enemy that can split into smaller penguins. PirhibytShot builds its whole look from
 * particles spawned each Update, grows in size and forward speed over its first frames, and checks
 * for a hit against the player or, when player-controlled, against enemies. Penguin counts
 * spawnframe up to 20 in Spawning. In DeSpawning it counts spawnframe down by 2 per call, and
 * values 20 and 24 set off splitting, explosions and freezes. Matryoshka penguins pass option
 * numbers down a chain until a penguin with option 2 or 3 ends it.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Projectile whose Draw is empty: all its visuals come from particles created in the
        /// constructor and in every Update call.
        /// </summary>
        public class PirhibytShot : EnemyShot
        {
            /// <summary>
            /// Direction of travel in radians; the sideways weave is applied along angle + PiOver2.
            /// </summary>
            float angle;
            /// <summary>
            /// Starts at 0 and ramps toward 1 by .05 per frame, scaling both the forward step and
            /// the weave, so the shot eases up to full speed.
            /// </summary>
            float wavepercent;
            /// <summary>
            /// Phase of the sine weave, and also a lifetime counter: below 10 the shot wraps
            /// around, above 80 it is deleted.
            /// </summary>
            float waveoffset;
            /// <summary>
            /// Scale of the trailing particles, grown by .03 per frame up to 1, so it reaches full
            /// size after about 34 frames.
            /// </summary>
            float size;
            /// <summary>
            /// Holds the last core particle made in Update; each frame replaces it.
            /// </summary>
            Particle particle;
            /// <summary>
            /// Palette selector: 0 gives bluish or randomized-hue tints, 1 white with a transparent
            /// yellow end, 2 reddish tints, and any other value hue-cycled colors.
            /// </summary>
            int shotcolor;

            /// <summary>
            /// Damage passed to the player collision check; reflectdamage is used instead once the
            /// shot is player-controlled.
            /// </summary>
            public int damage = 10;

            public PirhibytShot(int color, Vector2 position2, float shootangle, Enemy Owner)
            {
                shotcolor = color;

                owner = Owner;

                // Init runs before the assignments below, so these fields end up with the values
                // set here whatever Init assigns.
                Init();

                reflectdamage = 15;

                position = position2;
                angle = shootangle;
                shottypes = new int[] { -1 };
                // AngleToVector gives a direction vector scaled here to speed 4; Update multiplies
                // it by wavepercent, so the shot starts at rest.
                speed = AngleToVector(angle) * 4;
                // Random starting phase, so shots fired together do not weave in step.
                waveoffset = RandAngle();
                size = 0;
                wraparound = false;

                // One random base angle is shared by all eight burst directions, which are then
                // spaced 45 degrees apart around it.
                float randangle = RandAngle();
                for (int l = 0; l < 8; l++)
                {
                    Color c;
                    // Per-particle color for the muzzle burst; the same palette rules are repeated
                    // per frame in Update for the trail.
                    if (color == 2)
                        c = new Color((byte)255, (byte)rand.Next(100, 255), (byte)rand.Next(100, 255));
                    else if (color == 0)
                    {
                        if (Enemy.Randomized)
                        {
                            c = HSV(owner.GetRandomHue(), 1);
                            // Each channel is pushed to a random value between the hue's channel
                            // and 255, lightening the owner's random hue toward white.
                            c = new Color(rand.Next(c.R, 256) / 255f, rand.Next(c.G, 256) / 255f, rand.Next(c.B, 256) / 255f);
                        }
                        else
                            c = new Color((byte)rand.Next(100, 255), (byte)rand.Next(100, 255), (byte)255);
                    }
                    else if (color == 3)
                        c = HSV(shotid / 10f);
                    else
                        c = Color.White;
                    // Palette 3 adds an extra white-to-color particle in each forward direction.
                    if (color == 3)
                        new Particle(position, AngleToVector(randangle + MathHelper.ToRadians(l * 45)) * 4, 5, 0.4f, 0.1f, Color.White, c, rand.Next(-10, 11), 13, 4);
                    // Forward burst at speed 4 and a weaker opposite burst at speed 2 (angle + 180
                    // degrees), both fading to transparent black.
                    new Particle(position, AngleToVector(randangle + MathHelper.ToRadians(l * 45)) * 4, 5, 0.3f, 0.1f, c, Color.TransparentBlack, rand.Next(-10, 11), 10, 4);
                    new Particle(position, AngleToVector(randangle + MathHelper.ToRadians(l * 45 + 180)) * 2, 5, 0.3f, 0.1f, c, Color.TransparentBlack, rand.Next(-10, 11), 10, 4);
                }
            }
            public override void Init()
            {
                // The shot's own collision radius is zeroed; hits are found by the explicit radius
                // checks in Update instead.
                collisionradius = 0;

                base.Init();
            }
            public override void Update()
            {
                size += .03f;
                if (size > 1)
                {
                    size = 1;
                }
                // Forward step uses wavepercent from before this frame's increment, so the first
                // Update, with wavepercent 0, does not move the shot forward.
                position += speed * wavepercent;
                // Margin passed to OnLevel. It is -15 by default and 100 for shots owned by a
                // Gehligrukai in Mission mode, which keeps those shots alive over a wider area.
                int bottommargin = -15;
                if (owner != null)
                    if (owner is Gehligrukai)
                        if (gamemode == GameMode.Mission)
                            bottommargin = 100;

                // While waveoffset is under 10 the shot wraps around the level edges; after that
                // it is deleted on leaving the level or once waveoffset passes 80. With a starting
                // phase near 0 and steps of .2, wrapping ends after about 50 frames and deletion
                // comes by about 400 frames.
                if (waveoffset < 10)
                    position = Loop(position);
                else if (!OnLevel(position, bottommargin) || waveoffset > 80)
                    delete = true;

                if (wavepercent < 1)
                    wavepercent += .05f;
                // Version 3 Pirhibyt owners get a slower, wider weave: phase grows .1 per frame
                // with amplitude 5 instead of .2 with amplitude 2.
                if (owner is Pirhibyt && owner.version == 3)
                {
                    waveoffset += .1f;
                    // The sine offset is added to position each frame rather than set from a base
                    // line, so sideways displacement builds up as a running sum of sines.
                    position += AngleToVector(angle + MathHelper.PiOver2) * (float)Math.Sin(waveoffset) * wavepercent * 5;
                }
                else
                {
                    waveoffset += .2f;
                    position += AngleToVector(angle + MathHelper.PiOver2) * (float)Math.Sin(waveoffset) * wavepercent * 2;
                }

                // Random trail particle size up to .2 times the current size, so trail particles
                // grow with the shot.
                float randpos = (float)rand.NextDouble() * .2f * size;
                Color randcolor, s;

                // Same palette rules as the constructor; s is the end color that each trail
                // particle fades toward.
                if (shotcolor == 2)
                {
                    randcolor = new Color((byte)255, (byte)rand.Next(100, 255), (byte)rand.Next(100, 255));
                    s = Color.TransparentBlack;
                }
                else if (shotcolor == 0)
                {
                    if (Enemy.Randomized)
                    {
                        randcolor = HSV(owner.GetRandomHue(), 1);
                        randcolor = new Color(rand.Next(randcolor.R, 256) / 255f, rand.Next(randcolor.G, 256) / 255f, rand.Next(randcolor.B, 256) / 255f);
                    }
                    else
                        randcolor = new Color((byte)rand.Next(100, 255), (byte)rand.Next(100, 255), (byte)255);
                    s = Color.TransparentBlack;
                }
                else if (shotcolor == 1)
                {
                    randcolor = Color.White;
                    s = new Color((byte)255, (byte)255, (byte)0, (byte)0);

                    // Palette 1 takes a second forward step this frame and then locks wavepercent
                    // and size at 1, skipping the ramp-up so it travels at double speed from here
                    // on.
                    position += speed * wavepercent;
                    wavepercent = 1;
                    size = 1;
                }
                else
                {
                    // Other palettes fade toward a hue driven by the weave phase, so the color
                    // cycles as the shot travels.
                    s = HSV(waveoffset / 10, 1, 1, 0);
                    randcolor = Color.White;
                }
                // Player-controlled shots override every palette with white fading to transparent
                // green.
                if (isPlayerControlled)
                {
                    randcolor = Color.White;
                    s = new Color((byte)0, (byte)255, (byte)0, (byte)0);
                }
                // Short-lived trail particle with a random lifetime of 10 to 29 frames; the next
                // particle is the larger core blob at .35 times size, kept in the particle field.
                new Particle(position, Vector2.Zero, 5, randpos, randpos, randcolor, s, rand.Next(-10, 11), rand.Next(10, 30), 4);
                particle = new Particle(position, Vector2.Zero, 5, .35f * size, 0, randcolor, s, rand.Next(-10, 11), 5, Vector2.One, Vector2.One, waveoffset, 4);
                particle.draw = true;

                bool enemyhit = false;
                if (!isPlayerControlled)
                {
                    // The shadow tag is added to collisioninfo before the check that follows.
                    if (shotcolor == 2)
                        collisioninfo.Add("shadow:1");
                    // A result of 2 or more from CollisionRadiusPlayer counts as a hit on the
                    // player.
                    enemyhit = CollisionRadiusPlayer(position, 5, damage, owner) >= 2;
                }
                else
                {
                    if (owner is Virs)
                        collisioninfo.Add("virs:1");

                    // When player-controlled, the shot tests enemies at radius 10 with
                    // reflectdamage, using its shottypes of { -1 } and its shot id; any result
                    // other than Miss is a hit.
                    enemyhit = CollisionRadiusEnemy(position, 10, reflectdamage, shotid, shottypes) != DamageRet.Miss;
                }
                // Only enemy-side shots are removed on a hit; a player-controlled shot keeps
                // flying after hitting an enemy.
                if (enemyhit && !isPlayerControlled)
                    delete = true;

                // A Virs-owned shot that hits anything, on either side, ends in an explosion:
                // sparks, flashes, two sounds, and a terrain cut of radius 20 at the hit point.
                if (enemyhit)
                    if (owner != null && owner is Virs)
                    {
                        for (int l = 0; l < 10; l++)
                        {
                            // Random direction with speed up to 14; the white and black particles
                            // share it so each spark is drawn as a white outline around a black
                            // core.
                            Vector2 shotspeed = AngleToVector(RandAngle()) * RandUnit() * 14;
                            int spark = rand.Next(5, 15);
                            new Particle(position, shotspeed, 13, 2, 0, Color.White, Color.White, 0, spark, 4);
                            new Particle(position, shotspeed, 13, 1.4f, 0, Color.Black, Color.Black, 0, spark, 4);
                            new Particle(position, Vector2.Zero, 13, 6, 0, Color.White, Color.White, 0, rand.Next(5, 10), new Vector2(1, .03f), new Vector2(1, 0), RandAngle());
                        }
                        for (int l = 0; l < 3; l++)
                        {
                            Vector2 mult = new Vector2(1, (float)rand.NextDouble() * .3f + .3f);
                            new Particle(position, Vector2.Zero, 3, 0, 2, Color.White, new Color(Color.White, (byte)0), 0, rand.Next(20, 40), mult, mult, RandAngle());
                        }
                        Sound.Play("explode", .5f, RandUnit() * .2f - .5f, true, position);
                        Sound.Play("explode2", .8f, RandUnit() * .2f + .5f, true, position);
                        DestroyTerrainCircle(position, 20, 4, 4);
                    }
            }
            public override void Delete()
            {
                // Only calls base.Delete; the shot's particles are not removed here and run out on
                // their own lifetimes.
                base.Delete();
            }
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
            }
        }

        public partial class Penguin : Enemy
        {
            /// <summary>
            /// Animation state: facing used for drawing, current frame and frame step per update.
            /// </summary>
            int graphicdirection;
            float frame;
            float animspeed;
            bool inwall;

            float angle;
            public float speedmagnitude;

            int shotid;

            float damagepercent;

            /// <summary>
            /// Big penguins split into smaller ones at spawnframe 20 of DeSpawning instead of dying
            /// alone.
            /// </summary>
            public bool isBig;
            int penguinsparkle;

            public bool nosetoption;

            bool setplatformcollision;

            /// <summary>
            /// Marks a penguin in the nesting chain; DeSpawning reads its option number to decide
            /// whether it spawns one more penguin.
            /// </summary>
            bool matryoshkapenguin;

            /// <summary>
            /// Scales collision radii, aura and death particles. The field initializer runs before
            /// the constructor body, so the constructor always sees 1 here.
            /// </summary>
            float size = 1;
            float lasertimer;
            bool laserpenguin;

            Vector2[] eyes;
            Vector2[] eyeaims;

            bool seteyes;

            List<Particle> movewitheye0, movewitheye1;
            List<ParticleSp> movewitheye0sp, movewitheye1sp;

            /// <summary>
            /// Static, so it is shared by every Penguin instance.
            /// </summary>
            public static bool sawlaserpenguin;
            /// <summary>
            /// Set to 30 on the penguins a big penguin releases when it splits.
            /// </summary>
            public int disableinterpenguincollisiontime;
            /// <summary>
            /// Offsets filled by the constructor: rings of radius 4 to 24 in steps of 4, each
            /// sampled every eighth of pi radians around the circle.
            /// </summary>
            List<Vector2> list;
            /// <summary>
            /// Counts splitting waves in the Savant sequence; waves stop being spawned once this
            /// reaches 9.
            /// </summary>
            int penguinwavesspawned;

            public Penguin(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                list = new List<Vector2>();
                for (int l = 4; l < 28 * size; l += 4)
                    for (float ll = 0; ll < Math.PI * 2; ll += MathHelper.PiOver4 / 2)
                        list.Add(AngleToVector(ll) * l);

                immunetokick = true;
                immunetostomp = true;

                enemytype = type;
                spikeimmune = true;
                breakspikes = true;

                // Spawn point comes from FindSpawnPoint rather than the given position directly.
                position = FindSpawnPoint(spawnposition, true);
                direction = -1;
                graphicdirection = -1;
                frame = 0;
                animspeed = 1 / 3f;
                speed.X = direction;
                damagepercent = 0;
                shotid = NewShotID();
                processoffscreen = true;
                diesfrombottom = false;
                aurasize = 1.5f * size;

                // First radius is 32 times size, with a second radius 14 larger added at zero
                // offset; at size 1 these are 32 and 46.
                collisionradius[0] = (int)(32*size);
                collisionradius.Add(collisionradius[0] + 14);
                collisionoffset.Add(Vector2.Zero);

                noithirandh = true;

                ignorerandomcolor = true;

                weapondroplist = new int[] { 8 };

                // Init runs before the penguin joins the enemies list; layer true inserts it at
                // the front of the list instead of the end.
                Init();
                if (layer)
                    enemies.Insert(0, this);
                else
                    enemies.Add(this);
            }
            public override void Init()
            {
                base.Init();
            }
            public override void Spawning()
            {
                // Counts up one per call and ends spawning at 20, the value DeSpawning tests for
                // its split.
                spawnframe += 1;
                if (spawnframe >= 20)
                {
                    spawning = false;
                }
            }
            public override void Death()
            {
                // Blends 60 percent toward 1, giving size * .4 + .6; at size 1 this is 1.
                float particlesize = MathHelper.Lerp(size, 1, .6f);
                // A big laser penguin dying in the UnleashthePenguin level starts music track 5.
                if (isBig && laserpenguin)
                    if (IsLevel(mission, "UnleashthePenguin"))
                    {
                        Sound.MusicPlay(5, 2, 120, true, 120);
                    }
                if (!isBig)
                {
                    // With the Pumpkin cheat, small penguins burst into two additive gold
                    // particles with squish sounds; otherwise into one ordinary particle sized 4 *
                    // particlesize.
                    if (Cheats.Active(Cheat.Pumpkin))
                    {
                        Sound.Play("squish", 1, -1, true, position);
                        Sound.Play("squish", 1, -.5f, true, position);
                        
                        new ParticleIthirandh(position, particlesize, 2 * particlesize, 10, true, brickheight, new Color((byte)255, (byte)210, (byte)20), true, SpriteBlendMode.Additive);
                        new ParticleIthirandh(position, particlesize, 1 * particlesize, 10, true, brickheight, new Color((byte)255, (byte)210, (byte)20), true, SpriteBlendMode.Additive);
                    }
                    else
                    {
                        new ParticleIthirandh(position, particlesize, 4 * particlesize, 5);
                    }
                }
                base.Death();
            }
            public override void DeSpawning()
            {
                // Matryoshka chain: option 2 or 3 ends the chain, with a squeak and, in
                // UnleashthePenguin, levelendexplosiontimer set to 600. Any other option spawns
                // one penguin. From option 4 or 5 the child gets 0 or 1, and from 0 or 1 it gets 2
                // or 3, so a chain started at 4 gives three penguins in all.
                if (spawnframe == 20)
                    if (matryoshkapenguin)
                    {
                        if (GetOptionNum() == 2 || GetOptionNum() == 3)
                        {
                            Sound.Play("squeak", 1, 1);
                            if (IsLevel(mission, "UnleashthePenguin"))
                                levelendexplosiontimer = 600;
                        }
                        else
                        {
                            // The child appears within 100 units, is thrown upward at speed 10,
                            // starts at spawnframe 10 and is worth an eighth of the parent's
                            // score.
                            Penguin newpenguin = new Penguin(0, 0, position + AngleToVector(RandAngle()) * RandUnit() * 100, true);
                            newpenguin.speed = new Vector2(RandUnit() * 4, -10);
                            newpenguin.spawnframe = 10;
                            newpenguin.score = score / 8;
                            if (isTarget)
                                newpenguin.isTarget = true;
                            if (GetOptionNum() == 4 || GetOptionNum() == 5)
                            {
                                newpenguin.SetOptionNum(rand.Next(0, 2));
                                Sound.Play("squeak", 1, 0);
                            }
                            else if (GetOptionNum() == 0 || GetOptionNum() == 1)
                            {
                                newpenguin.SetOptionNum(rand.Next(0, 2) + 2);
                                Sound.Play("squeak", 1, 0.5f);
                            }
                            newpenguin.nokillincrement = true;
                            newpenguin.donotspawnitems = true;
                            newpenguin.matryoshkapenguin = true;
                            // Child hit points are set from brickheight, replacing the
                            // constructor's values.
                            newpenguin.hitpoints = brickheight;
                            newpenguin.hitpointmax = brickheight;
                        }
                    }
                if (isBig)
                {
                    if (laserpenguin)
                    {
                        // FreezeForFrames(1) is called on every DeSpawning call of a big laser
                        // penguin, not only at spawnframe 20.
                        FreezeForFrames(1);
                        if (spawnframe == 20)
                        {
                            if (laserpenguin)
                                if (IsLevel(mission, "UnleashthePenguin"))
                                    if (player is Savant)
                                    {
                                        // In the Savant case the penguin stops dying from the top
                                        // or bottom. An off-screen penguin moves 120 units toward
                                        // the player, an on-screen one jitters 20 units.
                                        diesfrombottom = false;
                                        diesfromtop = false;
                                        if (!OnScreen(position, 0))
                                            position += AngleToVector(AngleTo(position, player.positioncenter())) * 120;
                                        else
                                            position += AngleToVector(RandAngle()) * 20;
                                    }
                            if (IsLevel(mission, "UnleashthePenguin"))
                            {
                                Sound.MusicFade(300);
                                if (player is Savant)
                                    Cutscene.currentScene = "SavantPenguinError";
                            }

                            // Three expanding spheres with different alpha, gray level, growth
                            // rate and spin make up the blast, together with layered explosion
                            // sounds, a flash and a 300-frame shake.
                            FreezeForFrames(30);
                            SphereExplosion sp;
                            sp = new SphereExplosion(position, 200, 30, 0, 0, 0, this);
                            sp.disappearspeed = 1 / 120f;
                            sp.radiusadd = 2;
                            
                            sp = new SphereExplosion(position, 200, 15, 0, 0, 0, this);
                            sp.disappearspeed = 1 / 120f;
                            sp.alpha = 0.7f;
                            sp.color = new Color((byte)200, (byte)200, (byte)200);
                            sp.radiusadd = 3;
                            sp.angle = -0.6f;

                            sp = new SphereExplosion(position, 200, 1, 0, 0, 0, this);
                            sp.disappearspeed = 1 / 120f;
                            sp.alpha = 0.4f;
                            sp.color = new Color((byte)100, (byte)100, (byte)100);
                            sp.radiusadd = 4;
                            sp.angle = 0.6f;


                            Sound.Play("explode2", 1, 0);
                            Sound.Play("explode2", 1, 1);
                            Sound.Play("explode2", 1, -1);

                            Sound.Play("explode", 1, 0);

                            Sound.Play("bossexplode", 1, 0);
                            Sound.Play("bossexplode", 1, -1);
                            Sound.Play("bossexplode", 1, 1);

                            Sound.Play("squeak", 1, -1);

                            ScreenFlash(1, brickheight);
                            ShakeScreen(300, 20);
                        }
                    }
                }
                // Spawnframe 24 comes up in the Savant loop after a wave resets spawnframe to 30,
                // giving a 20-frame freeze before the next wave.
                if (spawnframe == 24)
                {
                    FreezeForFrames(20);
                }
                if (isBig)
                    if (spawnframe == 20)
                    {
                        if (laserpenguin && IsLevel(mission, "UnleashthePenguin"))
                        {
                            // Called before the wave below is created, so penguins spawned in this
                            // same call are not part of this check.
                            CollisionRadiusEnemy(position, 65535, 65535, -1, new int[] { }, true, 1, Vector2.Zero, 1, true, this, typeof(Penguin));
                            if (player is Savant)
                            {
                                // Each wave spawns 4 penguins and sets spawnframe to 30; the
                                // decrement at the end of this call and the next calls bring it to
                                // 24 (freeze) and back to 20, which repeats the blast above and
                                // the next wave. After 9 waves spawnframe keeps falling toward
                                // -60.
                                if (penguinwavesspawned < 9)
                                {
                                    for (int l = 0; l < 4; l++)
                                    {
                                        Penguin newpenguin = new Penguin(0, 0, position + AngleToVector(RandAngle()) * RandUnit() * 100, true);
                                        newpenguin.speed = AngleToVector(RandAngle()) * 20;
                                        newpenguin.spawnframe = 10;
                                        newpenguin.nokillincrement = true;
                                        // Released penguins get a quarter of their normal hit
                                        // points.
                                        newpenguin.hitpointmax /= 4;
                                        newpenguin.hitpoints /= 4;
                                        newpenguin.donotspawnitems = true;
                                        newpenguin.score = score / 8;
                                        newpenguin.disableinterpenguincollisiontime = 30;
                                        // Even-indexed penguins get option 0 or 1 and odd-indexed
                                        // ones 2 or 3, so each wave mixes the two groups.
                                        if (l % 2 == 0)
                                            newpenguin.SetOptionNum(rand.Next(0, 2));
                                        else
                                            newpenguin.SetOptionNum(rand.Next(0, 2) + 2);
                                        if (isTarget)
                                            newpenguin.isTarget = true;
                                        // Runs 30 updates at once so each new penguin is already
                                        // spread out when the wave appears.
                                        for (int ll = 0; ll < 30; ll++)
                                            newpenguin.Update();
                                    }
                                    Sound.Play("explode2", 1, 1);
                                    Sound.Play("squeak", 1, 0);
                                    penguinwavesspawned += 1;
                                    spawnframe = 30;
                                }
                                // Checked after the increment, so the cutscene starts in the same
                                // call as the seventh wave.
                                if (penguinwavesspawned == 7)
                                    Cutscene.StartCutscene("SavantPenguinError");
                            }
                            else
                            {
                                // Outside the Savant case, the level's big laser penguin releases
                                // one matryoshka penguin with option 4 or 5, which begins the
                                // longest nesting chain.
                                Penguin newpenguin = new Penguin(0, 0, position + AngleToVector(RandAngle()) * RandUnit() * 100, true);
                                newpenguin.speed = new Vector2(RandUnit() * 4, -10);
                                newpenguin.spawnframe = 10;
                                newpenguin.nokillincrement = true;
                                newpenguin.donotspawnitems = true;
                                newpenguin.score = score / 8;
                                newpenguin.SetOptionNum(rand.Next(0, 2) + 4);
                                if (isTarget)
                                    newpenguin.isTarget = true;
                                newpenguin.matryoshkapenguin = true;
                                newpenguin.hitpoints = brickheight;
                                newpenguin.hitpointmax = brickheight;
                            }
                        }
                        else
                        {
                            // Every other big penguin splits into 8 penguins at speed 20 with a
                            // quarter of their hit points, alternating between the two option
                            // groups as in the Savant waves.
                            for (int l = 0; l < 8; l++)
                            {
                                Penguin newpenguin = new Penguin(0, 0, position + AngleToVector(RandAngle()) * RandUnit() * 100, true);
                                newpenguin.speed = AngleToVector(RandAngle()) * 20;
                                newpenguin.spawnframe = 10;
                                newpenguin.nokillincrement = true;
                                newpenguin.hitpointmax /= 4;
                                newpenguin.hitpoints /= 4;
                                newpenguin.donotspawnitems = true;
                                newpenguin.score = score / 8;
                                newpenguin.disableinterpenguincollisiontime = 30;
                                if (l % 2 == 0)
                                    newpenguin.SetOptionNum(rand.Next(0, 2));
                                else
                                    newpenguin.SetOptionNum(rand.Next(0, 2) + 2);
                                if (isTarget)
                                    newpenguin.isTarget = true;
                            }
                            Sound.Play("explode2", 1, 1);
                            Sound.Play("squeak", 1, 0);
                        }
                    }
                if (Cheats.Active(Cheat.Pumpkin) && !isBig)
                {
                    // Seeded with spawnframe, so the three firework directions and speeds are
                    // fixed for each spawnframe value.
                    Random explodeangle = new Random(spawnframe);
                    for (int l = 0; l < 3; l++)
                        new Firework(position, AngleToVector((float)explodeangle.NextDouble() * (float)Math.PI * 2), (float)explodeangle.NextDouble() * 2.5f + 1, new Color(1f, (float)explodeangle.NextDouble() * .5f + .5f, 0));
                }
                // Counting down by 2 means only even spawnframe values are reached from an even
                // start. Ordinary penguins stop at 0, while big laser penguins run on to -60 so
                // their blast and waves can finish.
                spawnframe -= 2;
                if (spawnframe == 0)
                    if (!isBig || !laserpenguin)
                        spawning = false;
                if (spawnframe <= -60)
                    if (isBig)
                        if (laserpenguin)
                            spawning = false;
            }
        }
    }
}
