/*
 * Runs one frame of a boss enemy that walks around terrain and cycles through regrowing its orb,
 * growing a vine and dashing along it, reaching out with its tail orb or head to attack, flinching
 * and dying. A single `action` value picks which blocks run, and `actiontimer` is reset on every
 * change of action because most blocks use it as their own frame counter. The action blocks only
 * set goals such as orbtarget, headtarget, angle targets, movespeed and speed. Shared code near
 * the end eases toward those goals, resolves terrain contact and picks the next attack. `version`
 * switches between two variants with different timings, colors and attacks. After base.Update, the
 * orb's lag and the servo sound are worked out against a pose snapshot taken at the start of the
 * frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace kitty
{
    public partial class Main : Game
    {
        public partial class Vaerzet : Enemy
        {
            // Frames per second of the game's fixed step; timings below are written in seconds.
            const int FPS = 60;

            /// <summary>
            /// Expects one call per fixed frame, because every duration below is a frame count
            /// measured against FPS. State carries over between calls only through fields;
            /// targetspot, movespeed and the old* snapshots are rebuilt on every call.
            /// </summary>
            public override void Update()
            {
                // Picked before any attack block runs, so all aiming this frame uses the same
                // nearest player.
                tplayer = GetNearestPlayerObject(position);
                // Inside the database with version above 0, hitpoints go back to full every frame,
                // so damage never builds up across frames.
                if (inDatabase && version > 0)
                {
                    hitpoints = hitpointmax;
                }
                // The looping servo sound is started once and kept in the field. It is only
                // started while deadpercent is exactly 0, and its volume, pitch and pan are driven
                // at the end of Update.
                if (servo == null && deadpercent == 0)
                {
                    servo = Sound.Play("servoloop", 0, 0, true, position, true);
                }
                // Resting orb offset in body-local space, mirrored by dirfloat. For dirfloat -1 it
                // is (-40,-140); it is rotated by angle whenever it is turned into a world point.
                Vector2 targetspot = new Vector2(40 * dirfloat, -140);
                float movespeed = 0;
                // Pose snapshot before anything moves, used at the end for the orb's drag and the
                // servo volume.
                Vector2 oldpos = position;
                Vector2 oldorbpos = orbpos;
                Vector2 oldheadpos = headpos;
                float oldangle = angle;
                //Orb regen stuff
                if (orbhp <= 0)
                {
                    // While the orb is gone, orbregentime drops by one on even frames only, so a
                    // value of 60 lasts 120 frames.
                    orbnotkilledtime = 0;
                    if (frame % 2 == 0)
                    {
                        orbregentime--;
                    }
                    // Regrowth starts only from Walk, and only when hitpoints exceed a sixth of
                    // max (integer division, so max 600 needs more than 100). orbhp is refilled at
                    // once, and the RegenOrb block then plays the animation.
                    if (orbregentime <= 0 && action == Action.Walk && hitpoints > hitpointmax / 6)
                    {
                        orbhp = orbmaxhp;
                        action = Action.RegenOrb;
                        actiontimer = 0;
                    }
                }
                else
                {
                    // Counts frames with a live orb. It is also zeroed further down whenever
                    // orbregenanimation is 0.
                    orbnotkilledtime++;
                }
                //Dying stuff
                bool StopSpeed = false;
                // Dead has two phases. While `dead` is set, the body is held on screen and
                // deadpercent climbs toward 1. Once `dead` is cleared, a close player brings
                // deadpercent back down and the body revives through the regrowth block.
                if (action == Action.Dead)
                {
                    movespeed = 0;
                    if (dead)
                    {
                        orbtarget = new Vector2(dirfloat * 30, -15);
                    }
                    else
                    {
                        // With deadpercent 1 the orb sits at the slumped pose (30*dirfloat,-15).
                        // With deadpercent 0 it sits at targetspot, and values in between blend
                        // the two linearly.
                        orbtarget = Vector2.Lerp(new Vector2(dirfloat * 30, -15), targetspot, 1 - deadpercent);
                    }
                    bodyanimation = 5;
                    orbnotkilledtime = 0;
                    // Facing, orb and head are snapped here, not eased as in other actions, so the
                    // corpse pose does not drift.
                    dirfloat = -direction;
                    orbpos = orbtarget;
                    headangle = headangletarget;
                    if (dead)
                    {
                        // Pulls the body a twentieth of the way back into the band 100 px inside
                        // each screen edge. For example, 60 px left of min gives 3 px this frame.
                        float min = 100 + camera;
                        float max = playwidth - 100 + camera;
                        if (position.X < min)
                        {
                            position.X += (min - position.X) / 20;
                        }
                        if (position.X > max)
                        {
                            position.X += (max - position.X) / 20;
                        }
                        camerafocuspoints.Add(position);
                        camerafocuspoints.Add(position);
                        // actiontimer counts down first. Once it is negative, deadpercent rises by
                        // 1/120 per frame, so going from 0 to 1 takes 120 frames.
                        actiontimer--;
                        if (actiontimer < 0)
                        {
                            deadpercent += 1f / 120;
                            if (deadpercent > 1)
                            {
                                deadpercent = 1;
                            }
                        }
                    }
                    // Skipped during the first 30 frames. From then on the darkening and revive
                    // logic follow the distance to the nearest player.
                    if (!dead && frame > 30)
                    {
                        float dist = Distance(position, GetNearestPlayer(position));
                        // The darkness floor goes from 0.5 right at the player to 1.0 at 600 px
                        // (dist/600/2 + 0.5). It is forced to 0 while deadpercent is below 1, that
                        // is, once reviving has begun.
                        float finalblackpercent = (dist / 600) / 2 + 1f / 2;
                        if (deadpercent < 1)
                        {
                            finalblackpercent = 0;
                        }
                        // blackpercent is only ever lowered here, by 0.0025 per frame down toward
                        // the floor, plus a slow extra 1/2700 per frame while above 0.9. The clamp
                        // then keeps it within 0 to 1.
                        if (blackpercent > finalblackpercent)
                        {
                            blackpercent -= 0.0025f;
                        }
                        if (blackpercent > 0.9f)
                        {
                            blackpercent -= 1f / 2700;
                        }
                        blackpercent = MathHelper.Clamp(blackpercent, 0, 1);
                        // Trigger radius for reviving: 250 px normally, 400 on the last mission,
                        // and 10000 in the database.
                        int startdist = 250;
                        if (mission == lastmission)
                        {
                            startdist = 400;
                        }
                        if (inDatabase)
                        {
                            startdist = 10000;
                        }
                        // Once deadpercent has dropped below 1 the revive keeps going, even if the
                        // player walks back out of range.
                        if ((dist < startdist || deadpercent < 1) && !dead)
                        {
                            // The music call runs only on the frame the flag flips, because
                            // invincible is cleared straight after.
                            if (invincible && !customlevel && !inDatabase)
                            {
                                Sound.MusicPlay(3, 2, 600);
                            }
                            invincible = false;
                            defensepercent = 1;
                            // The step is -deadpercent/20, capped at 1/240 per frame. From 1 it
                            // falls linearly at 1/240 per frame until it reaches 1/12; below that
                            // it loses a twentieth of itself each frame. On the last mission the
                            // step is doubled.
                            float amount = MathHelper.Clamp(-deadpercent / 20, -1f / 240, 1f / 240);
                            if (mission == lastmission)
                            {
                                amount *= 2;
                            }
                            deadpercent += amount;
                            if (deadpercent < 0)
                            {
                                deadpercent = 0;
                            }
                            // Every third frame the body frame twitches by -1, 0 or +1 and wraps
                            // into the range 0 to 11.
                            if (frame % 3 == 0)
                            {
                                bodyanimation += rand.Next(-1, 2);
                                if (bodyanimation < 0)
                                {
                                    bodyanimation += 12;
                                }
                                if (bodyanimation >= 12)
                                {
                                    bodyanimation -= 12;
                                }
                            }
                            // Below 0.75, StopSpeed lets the regrowth block run while the action
                            // is still Dead; that block finishes the revive.
                            if (deadpercent < 0.75)
                            {
                                StopSpeed = true;
                            }
                        }
                    }
                }
                else
                {
                    // Away from Dead, darkness fades by 0.05 per frame, so full black clears in 20
                    // frames.
                    if (blackpercent > 0)
                    {
                        blackpercent -= 0.05f;
                        if (blackpercent < 0)
                        {
                            blackpercent = 0;
                        }
                    }
                }
                //Prevent sudden angle change when regenerating orb
                if (orbregenanimation == 0)
                {
                    orbnotkilledtime = 0;
                }
                //Regenerate orb
                bool complete;
                // Handles both orb regrowth and reviving. With no brain, `complete` is true;
                // otherwise progress waits on what brain.MoveToTarget returns for the orb socket's
                // world position and angle.
                if (action == Action.RegenOrb || StopSpeed)
                {
                    complete = true;
                    if (brain != null)
                    {
                        complete = brain.MoveToTarget(RotateVectorAroundPoint(orbpos + new Vector2(5, 0), Vector2.Zero, angle) + position, orbangle + angle + 0.5f, 0);
                    }
                    // Progress only starts once speed is below 0.1 (squared 0.01). Setting
                    // regenstarted also zeroes speed and stops terrain contacts from being
                    // collected further down.
                    if (DistanceSq(Vector2.Zero, speed) < 0.01f)
                    {
                        regenstarted = true;
                        if (complete)
                        {
                            // The two blub sounds play every 25 frames. Their volume is
                            // min(3-3r,1), so it stays full until r reaches 2/3 and then falls to
                            // 0 at r=1; their pitch is r itself.
                            if (frame % 25 == 0)
                            {
                                Sound.Play("blub", Math.Min(3 - orbregenanimation * 3, 1), orbregenanimation, true, position);
                                Sound.Play("blub", Math.Min(3 - orbregenanimation * 3, 1), orbregenanimation, true, position);
                            }
                            // Regrowth takes 300 frames for version 0 and 200 frames otherwise.
                            if (version == 0)
                            {
                                orbregenanimation += 1f / 300;
                            }
                            else
                            {
                                orbregenanimation += 1f / 200;
                            }
                            bool OneHundredPercentComplete = orbregenanimation > 1;
                            //Brain interation
                            if (brain != null)
                            {
                                // After 0.8, the brain fades out over FPS frames. While any alpha
                                // is left, completion is held back even past r>1. On the frame
                                // alpha goes negative, the brain is flagged for deletion and
                                // dropped.
                                if (orbregenanimation > 0.8f)
                                {
                                    brain.alpha -= (1f / FPS);
                                    if (brain.alpha < 0)
                                    {
                                        brain.deleteimmediately = true;
                                        brain = null;
                                    }
                                    else
                                    {
                                        OneHundredPercentComplete = false;
                                    }
                                }
                            }
                            if (orbregenanimation > 1)
                            {
                                orbregenanimation = 1;
                            }
                            // Finishing from Dead restarts endlesstimer and clears deadpercent,
                            // with actiontimer set to 40. Finishing a normal regrowth sets
                            // secondcycle, which changes later extend and attack timings. Both
                            // paths return to Walk.
                            if (OneHundredPercentComplete)
                            {
                                actiontimer = FPS * 2;
                                if (action == Action.Dead)
                                {
                                    endlesstimer.stop = false;
                                    actiontimer = 40;
                                    deadpercent = 0;
                                }
                                else
                                {
                                    secondcycle = true;
                                }
                                orbregenanimation = 1;
                                action = Action.Walk;
                            }
                        }
                    }
                }
                else
                {
                    // Cleared here; the DashAim, TailExtend and TailAttack blocks below can set it
                    // again in the same frame, before the collision code reads it.
                    regenstarted = false;
                }
                //Reset timers, get movespeed
                if (action == Action.Walk)
                {
                    // Base crawl is 2 px per frame along dirfloat. It doubles once the walk timer
                    // has run out or hitpoints are under half.
                    movespeed = dirfloat * 2;
                    if (actiontimer < 0 || hitpoints < hitpointmax / 2)
                    {
                        movespeed *= 2;
                    }

                    // The walk timer runs down to 0 or below, and then the rolling block may start
                    // an attack. For version above 0 with an intact orb it drops twice per frame,
                    // so 200 lasts 100 frames.
                    actiontimer--;
                    if (version > 0 && orbhp > 0)
                    {
                        actiontimer--;
                    }

                    orbtarget = targetspot;
                }
                if (action == Action.Walk || action == Action.TailRetract)
                {
                    // Resting orb tilt of 15 degrees, given in radians.
                    orbangletarget = (float)(15 * Math.PI / 180);
                }
                //Leaf sounds
                if (version > 0)
                {
                    // A rustle plays on every 14th frame, plus a random 1-in-14 chance on other
                    // frames. As deadpercent goes from 0 to 1, the hearing range widens from
                    // 100–400 px to 300–1200 px while the volume falls to 0.
                    float speedmult = 1f + deadpercent * 2;
                    float origvol = 1f - deadpercent;
                    if (frame % (int)(14) == 0 || rand.Next(0, (int)14) == 0)
                    {
                        Sound.Play("shing-small", Sound.GetVolumeMultPlayerProximity(position, 100 * speedmult, 400 * speedmult) * 0.3f * origvol, -1 + (float)rand.NextDouble() * 0.1f, true, position);
                    }
                }
                //Head angle
                if (!(((action == Action.TailAttack || action == Action.TailExtend) && headextend)))
                {
                    // Head faces along the body's axis on the side given by dirfloat: -1 gives
                    // angle, and +1 gives angle+π. This is skipped while the head itself is the
                    // extended attacker.
                    headangletarget = angle + (float)Math.PI / 2 + dirfloat * (float)Math.PI / 2;
                }
                //DASH attack aim
                if (action == Action.DashAim && DistanceSq(Vector2.Zero, speed) < 0.01f && Math.Abs(-direction - dirfloat) < 0.1f)
                {
                    // DashAim only advances once the body is stopped and has finished turning,
                    // that is, with dirfloat within 0.1 of -direction. The vine grows from a point
                    // 70 px behind the centre, along the body's orientation.
                    regenstarted = true;
                    int vinestep = 8;
                    Vector2 vinebase = position + RotateVectorAroundPoint(new Vector2(-70 * dirfloat, 0), Vector2.Zero, angle);
                    //Create vines
                    if (actiontimer == 0)
                    {
                        // On the first DashAim frame, a SpecialTile platform linked to this enemy
                        // is created and registered. Its type is 1 for version 0 and 3 otherwise.
                        Sound.Play("leaf", 0.7f, 0, true, position);
                        Sound.Play("maraca", 1f, 0, true, position);
                        Point basepoint = new Point((int)vinebase.X, (int)vinebase.Y);
                        platform = new SpecialTile(4, basepoint, basepoint, Rectangle.Empty);
                        if (version == 0)
                        {
                            platform.platformtype = 1;
                        }
                        else
                        {
                            platform.platformtype = 3;
                        }
                        platform.link = this;
                        specialobjects.Add(platform);
                        //Bigger is better
                        int maxlen = 0;
                        // Tries candidate angles 6 degrees apart with a random offset, up to
                        // brickheight of them, and keeps the one whose ray travels farthest before
                        // meeting terrain. With no surviving candidate, maxangle stays 0.
                        float maxangle = 0;
                        for (int i = 0; i < brickheight; i++)
                        {
                            platformangle = (2 * (float)Math.PI * (i + RandUnit() / 2)) / 60;
                            Vector2 trydir = AngleToVector(platformangle);
                            // Rejects steep directions where |y| > 1.2|x|. For example, 30° (x
                            // 0.866, y 0.5) passes, while 60° (x 0.5, y 0.866) fails.
                            if (Math.Abs(trydir.X * 1.2f) < Math.Abs(trydir.Y))
                            {
                                continue;
                            }
                            // With one vine already up, the same diagonal orientation as the last
                            // vine (sign of x*y) is refused, so the next vine crosses the other
                            // way.
                            if (Math.Sign(trydir.X * trydir.Y) == lastvinedir && numvines == 1)
                            {
                                continue;
                            }
                            if (Math.Abs(trydir.Y) < 0.1f)
                            {
                                continue;
                            }
                            Vector2 normal = AngleToVector(platformangle + (float)Math.PI / 2);
                            int reachsteps = 5;
                            bool success = false;
                            // Walks outward in steps of vinestep (8) pixels, checking a 9-point strip
                            // 40 pixels wide across the line, until terrain is hit or length
                            // reaches 3000.
                            for (; !success && reachsteps < 3000; reachsteps++)
                            {
                                for (int i2 = -4; i2 <= 4; i2++)
                                {
                                    if (TerrainCheckCamera(vinebase + trydir * reachsteps * vinestep + normal * i2 * 5))
                                    {
                                        success = true;
                                    }
                                }
                            }
                            // The loop increments once more after the hit, so a hit at the first
                            // step scores 6. The strict > keeps the earliest of equal lengths.
                            if (reachsteps > maxlen)
                            {
                                maxlen = reachsteps;
                                maxangle = platformangle;
                            }
                        }
                        numvines++;
                        numvines = 1;
                        // lastvinedir stores the vine's diagonal sign. The candidate filter above
                        // and the attack chooser in the rolling block both compare against it.
                        platformangle = maxangle;
                        platformmove = Vector2.Zero;
                        lastvinedir = Math.Sign(AngleToVector(platformangle).X * AngleToVector(platformangle).Y);
                    }
                    // Value 2 means the vine points right, otherwise 1. This decides which
                    // platform end is the growing tip.
                    int rotdirection = 1;
                    if (AngleToVector(platformangle).X > 0)
                    {
                        rotdirection = 2;
                    }
                    //Rotation direction
                    if (actiontimer == 0)
                    {
                        // nextpos1 is set once to sign values: X is -1 or +1 by vine side, and Y
                        // is +1 when the vine's Y component is positive, else -1.
                        if (rotdirection == 1)
                        {
                            platform.nextpos1.X = -1;
                        }
                        else
                        {
                            platform.nextpos1.X = 1;
                        }
                        int slopesign = -1;
                        if (AngleToVector(platformangle).Y > 0)
                        {
                            slopesign = 1;
                        }
                        platform.nextpos1.Y = slopesign;
                    }
                    headangletarget = platformangle;
                    // Counts vine growth frames from 0; a leaf sound plays on every fourth.
                    actiontimer++;
                    if (actiontimer % 4 == 0)
                    {
                        Sound.Play("leaf", 0.4f, (float)rand.NextDouble() * 0.5f + 0.5f, true, position);
                    }
                    Vector2 vinedir = AngleToVector(platformangle);
                    // The vine tip grows vinestep (8) pixels per frame along the chosen angle.
                    Vector2 vinetip = vinebase + vinedir * actiontimer * vinestep;
                    // Both branches put the left end in pos1 and the right end in pos2. X values
                    // are stored camera-relative, which is why camera is subtracted.
                    if (rotdirection == 1)
                    {
                        platform.pos1 = new Point((int)vinetip.X - camera, (int)vinetip.Y);
                        platform.pos2 = new Point((int)vinebase.X - camera, (int)vinebase.Y);
                    }
                    else
                    {
                        platform.pos2 = new Point((int)vinetip.X - camera, (int)vinetip.Y);
                        platform.pos1 = new Point((int)vinebase.X - camera, (int)vinebase.Y);
                    }
                    platform.rolldown = 0;
                    new Particle(vinebase, AngleToVector(platformangle) * 2 + AngleToVector(RandAngle()) * RandUnit(), 0, 1f, 1f, Color.White, version == 0 ? Color.Green : Color.Orange, RandUnit() * 5, 20).rect = Particle.LeafRect();
                    byte randcol = (byte)rand.Next(50, 200);
                    Color leafcolor;
                    if (version == 0)
                    {
                        leafcolor = new Color((byte)(randcol + rand.Next(0, 55)), 255, (byte)(randcol + rand.Next(0, 55)), 200);
                    }
                    else
                    {
                        leafcolor = new Color(200, (byte)rand.Next(20, 200), (byte)rand.Next(0, 20), 200);
                    }
                    Particle part = new Particle(vinebase, AngleToVector(platformangle) * 6 + AngleToVector(RandAngle()) * RandUnit(), 0, 1f, 1f, leafcolor, new Color(leafcolor, 0), RandUnit() * 5, 30, 4);
                    part.rect = Particle.LeafRect();
                    // Growth is added to platformmove, and only whole pixels of X are used. Each
                    // one shifts vineburncenter while the vine is burning, and the fraction
                    // carries over. For example, a step of 7.2 moves 7 and keeps 0.2.
                    platformmove += vinedir * vinestep;
                    while ((int)platformmove.X != 0)
                    {
                        if (platform.vineburntime != 0)
                        {
                            platform.vineburncenter += Math.Sign(platformmove.X);
                        }
                        platformmove.X -= Math.Sign(platformmove.X);
                    }
                    platform.leftstand = platform.pos1.X;
                    platform.rightstand = platform.pos2.X;
                    // The dash starts once the tip reaches terrain after more than 5 frames, so
                    // the vine is over 40 px long. dashlen is the vine length; 30 frames of growth
                    // gives 240 px.
                    if (TerrainCheckCamera(vinetip) && actiontimer > 5)
                    {
                        dashlen = Distance(vinebase, vinetip);
                        action = Action.Dash;
                        platformmove = Vector2.Zero;
                        actiontimer = 0;
                    }
                }
                // Frame before this frame's animation changes, compared at the footstep sounds.
                int oldbodyframe = (int)bodyanimation;
                //Perform DASH attack
                if (action == Action.Dash)
                {
                    int rotdirection = 1;
                    if (AngleToVector(platformangle).X > 0)
                    {
                        rotdirection = 2;
                    }
                    actiontimer++;
                    // While the vine's base end is clear of terrain, platformmove builds up -3
                    // times vinedir per frame. Its whole-pixel part is added to that end of the
                    // platform.
                    if (rotdirection == 1 && !TerrainCheck(platform.pos2) || rotdirection == 2 && !TerrainCheck(platform.pos1))
                    {
                        Vector2 vinedir = AngleToVector(platformangle);
                        headangle = platformangle;
                        headangletarget = platformangle;
                        platformmove -= vinedir * 3;
                        int wholemovex = (int)platformmove.X;
                        int wholemovey = (int)platformmove.Y;
                        if (wholemovex != 0)
                        {
                            if (rotdirection == 1)
                            {
                                platform.pos2.X += wholemovex;
                            }
                            if (rotdirection == 2)
                            {
                                platform.pos1.X += wholemovex;
                            }
                            platformmove.X -= Math.Sign(platformmove.X);
                        }
                        if (wholemovey != 0)
                        {
                            if (rotdirection == 1)
                            {
                                platform.pos2.Y += wholemovey;
                            }
                            if (rotdirection == 2)
                            {
                                platform.pos1.Y += wholemovey;
                            }
                            platformmove.Y -= Math.Sign(platformmove.Y);
                        }
                    }
                    // Same back point the vine grew from. The body angle eases 10% per frame
                    // toward the vine's direction turned a quarter turn, with the side set by
                    // dirfloat.
                    Vector2 center = RotateVectorAroundPoint(new Vector2(-70 * dirfloat, 0), Vector2.Zero, angle) + position;
                    targetangle = platformangle + (float)Math.PI / 2 + (float)Math.PI * dirfloat / 2;
                    angle += MathHelper.WrapAngle(targetangle - angle) * 0.1f;
                    // If the platform surface under that point is more than 100 px above it, the
                    // dash stops: vines are checked and Walk resumes with a 200-frame timer.
                    float height = platform.GetPlatformHeight(center.X - camera);
                    if (height < center.Y - 100)
                    {
                        CheckForTooManyVines();
                        action = Action.Walk;
                        actiontimer = 200;
                    }
                    // A height beyond playheight is treated as no surface: the body aims 70 px
                    // below itself. After half a second dashlen is zeroed, so the dash ends at the
                    // next terrain contact.
                    if (height > playheight)
                    {
                        height = center.Y + 70;
                        if (actiontimer > FPS / 2)
                        {
                            dashlen = 0;
                        }
                    }
                    Vector2 bodyup = RotateVectorAroundPoint(new Vector2(0, -1), Vector2.Zero, targetangle);
                    // Raises the target by up to 50 px along the body's up vector, ramping in over
                    // the first 10 frames of the dash.
                    height += 50 * bodyup.Y * MathHelper.Clamp(actiontimer / 10f, 0, 1);
                    // Position closes 20% of the height gap per frame. If the dash just ended this
                    // frame, a downward kick of 3 is added to speed instead.
                    float heightgap = (height - center.Y) * 0.2f;
                    if (action == Action.Walk)
                    {
                        speed.Y += 3f;
                    }
                    else
                    {
                        position.Y += heightgap;
                    }
                    bodyanimation += 1;
                    if (bodyanimation >= 12)
                    {
                        bodyanimation -= 12;
                    }
                    // actiontimer rises twice per frame during Dash, here and in the speed block.
                    // Holding it at 4 while the gap is over 3 px keeps the speed ramp at its start
                    // until the body has settled onto the vine.
                    if (Math.Abs(heightgap) > 3 && actiontimer < 7 && actiontimer >= 4)
                    {
                        actiontimer = 4;
                    }
                }
                //Tail extend - aim attack
                bool BiggerHeadSize = false;
                if (action == Action.TailExtend && DistanceSq(Vector2.Zero, speed) < 0.01f)
                {
                    // At actiontimer 0 the block picks which limb extends. Version 0 always uses
                    // the tail alone. Otherwise head and tail swap on every attack. In
                    // secondcycle, a pending numextraattacks makes retraction lead back into
                    // TailExtend. The random pre-flip, cancelled by the flip after it, repeats the
                    // previous limb.
                    regenstarted = true;
                    if (actiontimer == 0)
                    {
                        if (version == 0)
                        {
                            headextend = false;
                            tailextend = true;
                        }
                        else
                        {
                            if (secondcycle)
                            {
                                if (numextraattacks == 0)
                                {
                                    numextraattacks = 1;
                                    if (rand.Next(0, 2) == 0)
                                    {
                                        headextend = !headextend;
                                        tailextend = !tailextend;
                                    }
                                }
                                else
                                {
                                    numextraattacks--;
                                }
                            }
                            headextend = !headextend;
                            tailextend = !tailextend;
                        }
                    }
                    actiontimer++;
                    if (tailextend)
                    {
                        // Player offset in body space, pulled 40% of the way toward a point 200 px
                        // above the body. The orb goal then blends from targetspot to that point
                        // over 90 frames.
                        Vector2 playeroffset = tplayer.positioncenter() - position;
                        playeroffset = RotateVectorAroundPoint(playeroffset, Vector2.Zero, -angle);
                        playeroffset = Vector2.Lerp(new Vector2(0, -200), playeroffset, 0.6f);
                        Vector2 orbgoal = Vector2.Lerp(targetspot, playeroffset, MathHelper.Clamp(actiontimer / (FPS * 1.5f), 0, 1));
                        // orbtarget moves 5 px per frame toward the goal and snaps once within
                        // about 2.2 px (squared distance under 5).
                        if (DistanceSq(orbtarget, orbgoal) < 5)
                        {
                            orbtarget = orbgoal;
                        }
                        else
                        {
                            orbtarget += AngleToVector(AngleTo(orbtarget, orbgoal)) * 5;
                        }
                        // The orb tilt is twice the player's angle off the body's facing, clamped
                        // to ±π/2. For example, 0.3 rad off gives 0.6.
                        float facingangle = angle - (float)Math.PI / 2;
                        float playerangle = AngleTo(position, tplayer.positioncenter());
                        float dif = MathHelper.WrapAngle(playerangle - facingangle);
                        orbangletarget = MathHelper.Clamp(dif * 2, -(float)Math.PI / 2, (float)Math.PI / 2);
                    }
                    if (headextend)
                    {
                        BiggerHeadSize = true;
                    }
                    // After 100 frames of reaching, the strike starts.
                    if (actiontimer > 100)
                    {
                        action = Action.TailAttack;
                        actiontimer = 0;
                    }
                }
                //Tail attack
                if (action == Action.TailAttack)
                {
                    regenstarted = true;
                    actiontimer++;
                    // Strike length is 120 frames, 80 for version 0 below half health, and
                    // brickheight for version above 0 in secondcycle.
                    int attacktime = FPS * 2;
                    if (hitpoints < hitpointmax / 2 && version == 0)
                    {
                        attacktime = 80;
                    }
                    if (secondcycle && version > 0)
                    {
                        attacktime = brickheight;
                    }
                    if (headextend && actiontimer < attacktime)
                    {
                        BiggerHeadSize = true;
                    }
                    // On even frames before the strike, the extended limb jitters 4 px. Its
                    // direction is (actiontimer/3)*2.3 rad with integer division, so it changes
                    // every 3 frames; actiontimer 6 gives 4.6 rad.
                    if (actiontimer % 2 == 0 && actiontimer < attacktime)
                    {
                        if (tailextend)
                        {
                            orbpos += AngleToVector((actiontimer / 3) * 2.3f) * 4;
                        }
                        if (headextend)
                        {
                            headpos += AngleToVector((actiontimer / 3) * 2.3f) * 4;
                        }
                    }
                    if (version == 0)
                    {
                        // Version 0 fires 4 rings of 6 whips, 10 frames apart, starting at
                        // attacktime. Each ring is turned a quarter of the 60° spacing from the
                        // one before. Colors alternate, and the first whip of each ring gets the
                        // true flag.
                        int waves = 4;
                        int gap = 10;
                        for (int i = 0; i < waves; i++)
                        {
                            if (actiontimer == attacktime + gap * i)
                            {
                                int rays = 6;
                                int headcol = 8;
                                int tailcol = 7;
                                for (int i2 = 0; i2 < rays; i2++)
                                {
                                    Whip whip = new Whip(this, RotateVectorAroundPoint(orbpos, Vector2.Zero, angle), (2 * (float)Math.PI * (i2 + (float)i / waves)) / rays, 0, (i2 + i) % 2 == 0 ? headcol : tailcol, i2 == 0);
                                }
                            }
                        }
                        // The weapon drop comes 110 frames after attacktime. Retraction starts at
                        // 180 frames after it, with actiontimer set to the orb's distance from
                        // rest so the retract time scales with reach.
                        if (actiontimer == attacktime + waves * gap + 70 && tailextend && !inDatabase)
                        {
                            Items.WeaponPickup newpickup = new Items.WeaponPickup(position + RotateVectorAroundPoint(orbpos, Vector2.Zero, angle), 11, maxammo / 3);
                            Sound.Play("gravity", 1, 1, true, position + RotateVectorAroundPoint(orbpos, Vector2.Zero, angle));
                        }
                        if (actiontimer >= attacktime + waves * gap + 140)
                        {
                            action = Action.TailRetract;
                            actiontimer = (int)Distance(targetspot, orbpos);
                        }
                    }
                    else
                    {
                        // Version above 0 with the head out spits 5 acid bubbles, spaced 10 frames
                        // apart and ending at attacktime. They follow headangle with random spread
                        // and an upward push of 2.
                        if (headextend)
                        {
                            int bubblecount = 5;
                            int bubblegap = FPS / 6;
                            for (int i = 0; i < bubblecount; i++)
                            {
                                if (actiontimer == attacktime - bubblegap * i)
                                {
                                    float aimangle = headangle;
                                    float playerangle = AngleTo(position + collisionoffset[1], tplayer.positioncenter());
                                    float dif = MathHelper.WrapAngle(playerangle - aimangle);
                                    AcidBubble bubble = new AcidBubble(position + collisionoffset[1], AngleToVector(aimangle) * 5 + AngleToVector(RandAngle()) * 2 + new Vector2(0, -2), true, AcidBubble.BubbleType.Normal, this);
                                }
                            }
                        }
                        // Three bursts at attacktime, +10 and +20 frames. For the first one, an
                        // extra pass 30 frames early draws warning lines instead of bolts.
                        int burstcount = 3;
                        int burstgap = FPS / 6;
                        for (int s = 0; s < burstcount; s++)
                        {
                            if (actiontimer == attacktime + s * burstgap || actiontimer == attacktime - 30 && s == 0)
                            {
                                if (tailextend)
                                {
                                    // 24 rays, 15° apart, from the orb target's world spot. Odd
                                    // rays are short: at most 200 px, at half bolt speed.
                                    for (int t = 0; t < 24; t++)
                                    {
                                        float raylength = 0;
                                        Vector2 rayend = RotateVectorAroundPoint(orbtarget, Vector2.Zero, angle) + position;
                                        Vector2 raydir = AngleToVector(2 * (float)Math.PI * t / 24);
                                        bool shortray = t % 2 != 0;
                                        // The ray starts 20 px out and is first extended 20 more.
                                        // It then steps 3 px past any terrain it began inside, and
                                        // on through open space until terrain or its maximum
                                        // length. It ends at the first wall beyond its start.
                                        rayend += raydir * 20;
                                        raylength += 20;
                                        Vector2 raystart = rayend;
                                        rayend += raydir * 20;
                                        raylength += 20;
                                        float maxlength = 700;
                                        float boltspeed = 18;
                                        if (shortray)
                                        {
                                            maxlength = 200;
                                            boltspeed /= 2;
                                        }
                                        while (TerrainCheckCamera(rayend) && raylength < maxlength)
                                        {
                                            rayend += raydir * 3;
                                            raylength += 3;
                                        }
                                        while (!TerrainCheckCamera(rayend) && raylength < maxlength)
                                        {
                                            rayend += raydir * 3;
                                            raylength += 3;
                                        }
                                        if (actiontimer >= attacktime)
                                        {
                                            if (t == 0)
                                            {
                                                ShakeScreen(10, 10f);
                                                Sound.Play("lightning", 1f, 0f, true, raystart);
                                                Sound.Play("lightning", 1f, -1, true, raystart);
                                            }
                                            // Bolt duration is length divided by speed. For
                                            // example, a full 700 px ray at 18 gives 38 frames.
                                            new KrijylBolt(raystart, rayend, (int)(Distance(raystart, rayend) / boltspeed), true, true, false, this);
                                            new KrijylBolt(raystart, rayend, (int)(Distance(raystart, rayend) / boltspeed), true, false, true, this);
                                        }
                                        else
                                        {
                                            if (t == 0)
                                            {
                                                Sound.Play("laser1", 1, 0, true, raystart);
                                                Sound.Play("laser1", 1, -1, true, raystart);
                                            }
                                            for (int ds = 0; ds < 3; ds++)
                                            {
                                                var warnline = new ParticleSp(ParticleSpType.Lightning);
                                                Vector2 span = raystart - rayend;
                                                // Each warning line runs 10% past both ends of the
                                                // ray. Three overlapping lines are drawn in blue,
                                                // black and cyan, each lasting 20 frames.
                                                warnline.position = rayend - span * 0.1f;
                                                warnline.position2 = raystart + span * 0.1f;
                                                warnline.wrap = false;
                                                warnline.deletetime = 20;
                                                warnline.laserwidth *= 0.5f;
                                                warnline.customlasercolor = true;
                                                if (ds == 0)
                                                {
                                                    warnline.colortarget = new Color(0f, 0f, 1f);
                                                }
                                                else if (ds == 1)
                                                {
                                                    warnline.colortarget = Color.Black;
                                                }
                                                else
                                                {
                                                    warnline.colortarget = new Color(0f, 1f, 1f);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Drops appear 50 frames after attacktime, one for whichever limbs were
                        // out. Retraction starts 81 frames after it, timed from the head offset's
                        // length.
                        if (actiontimer == attacktime + 50 && !inDatabase)
                        {
                            if (tailextend)
                            {
                                Items.WeaponPickup newpickup = new Items.WeaponPickup(position + RotateVectorAroundPoint(orbpos, Vector2.Zero, angle), 5, maxammo / 3);
                                Sound.Play("gravity", 1, 1, true, position + RotateVectorAroundPoint(orbpos, Vector2.Zero, angle));
                            }
                            if (headextend)
                            {
                                Items.WeaponPickup newpickup = new Items.WeaponPickup(position + collisionoffset[1], 2, maxammo / 2, false, 2);
                                Sound.Play("gravity", 1, 1, true, position + RotateVectorAroundPoint(orbpos, Vector2.Zero, angle));
                            }
                        }
                        if (actiontimer > attacktime + 80)
                        {
                            action = Action.TailRetract;
                            actiontimer = (int)Distance(Vector2.Zero, headpos);
                        }
                    }
                }
                // The head reaches for the player: the player's offset from the neck in body
                // space, pushed 150 px further along headangle and capped at 200 px (squared
                // 40000).
                if (BiggerHeadSize)
                {
                    Vector2 distfrombase = RotateVectorAroundPoint(tplayer.positioncenter() - (position + new Vector2(70 * dirfloat, 20)), Vector2.Zero, -angle);
                    distfrombase += AngleToVector(headangle) * 150;
                    if (DistanceSq(Vector2.Zero, distfrombase) > 40000)
                    {
                        distfrombase.Normalize();
                        distfrombase *= 200;
                    }
                    Vector2 neckside = RotateVectorAroundPoint(new Vector2(-70 * dirfloat, -20), Vector2.Zero, angle);
                    // During TailExtend the head leaves straight back at 5 px per frame and curves
                    // toward the player over 90 frames. At 45 frames it is halfway between
                    // (-dirfloat*225,0) and the player spot. During TailAttack, 300 puts it fully
                    // on the player spot.
                    int extendtime = actiontimer;
                    if (action == Action.TailAttack)
                    {
                        extendtime = 300;
                    }
                    Vector2 newheadspot = Vector2.Lerp(new Vector2(-dirfloat, 0) * extendtime * 5, distfrombase, MathHelper.Clamp(extendtime / 90f, 0, 1));
                    // headtarget moves 5 px per frame while extending and 3 px per frame during
                    // the strike. It snaps once the squared distance is under that step.
                    float headstep = 5;
                    if (action != Action.TailExtend)
                    {
                        headstep = 3;
                    }
                    if (DistanceSq(headtarget, newheadspot) < headstep)
                    {
                        headtarget = newheadspot;
                    }
                    else
                    {
                        headtarget += AngleToVector(AngleTo(headtarget, newheadspot)) * headstep;
                    }
                    // Head aims at the player from its own world position: neck offset plus
                    // headpos, rotated by angle.
                    headangletarget = AngleTo(position + neckside + RotateVectorAroundPoint(headpos, Vector2.Zero, angle), tplayer.positioncenter());
                }
                if ((action == Action.TailExtend && actiontimer > 0) || action == Action.TailAttack)
                {
                    if (!headextend)
                    {
                        // With only the tail out, the head still tracks the player from the body's
                        // back point.
                        headangletarget = AngleTo(position + RotateVectorAroundPoint(new Vector2(-70 * dirfloat, 0), Vector2.Zero, angle), tplayer.positioncenter());
                    }
                }
                //Retract tails
                if (action == Action.TailRetract)
                {
                    // actiontimer is the remaining reach here, shrinking 8 px per frame, so 240
                    // takes 30 frames. At 0, a pending extra attack goes back into TailExtend;
                    // otherwise Walk resumes with a 200-frame timer.
                    actiontimer -= 8;
                    if (actiontimer <= 0)
                    {
                        if (numextraattacks == 0)
                        {
                            action = Action.Walk;
                            actiontimer = 200;
                            if (version <= 0 || frame >= 900)
                            {
                                didwhipattack = true;
                            }
                        }
                        else
                        {
                            action = Action.TailExtend;
                            actiontimer = 0;
                        }
                        headtarget = Vector2.Zero;
                        orbtarget = targetspot;
                    }
                    else
                    {
                        if (tailextend)
                        {
                            // The orb is kept on its current bearing from targetspot, at the
                            // shrinking distance.
                            Vector2 orbretractdir = orbpos - targetspot;
                            orbretractdir.Normalize();
                            orbtarget = targetspot + orbretractdir * actiontimer;
                        }
                        if (headextend)
                        {
                            Vector2 headretractdir = headpos;
                            headretractdir.Normalize();
                            headtarget = headretractdir * actiontimer;
                        }
                    }
                }
                //Flinching
                if (action == Action.Flinch)
                {
                    // A flinch pulls both limbs home and cancels any queued extra attack.
                    orbtarget = targetspot;
                    headtarget = Vector2.Zero;
                    headangle = headangletarget;
                    numextraattacks = 0;
                }
                //Check to see what parts are attached the body
                orbpos += (orbtarget - orbpos) * 0.1f;
                orbangle += (orbangletarget - orbangle) * 0.04f;
                headpos += (headtarget - headpos) * 0.1f;
                //Collision detection and quick movement
                int radius = 40;
                // X is clamped using radius 35, inside the side thresholds and offset by camera. Y
                // is clamped only where a threshold is positive.
                radius -= 5;
                position.X = MathHelper.Clamp(position.X, screensidesthreshold + radius + camera, playwidth - screensidesthreshold - radius + camera);
                if (screentopthreshold > 0)
                {
                    position.Y = Math.Max(position.Y, screentopthreshold);
                }
                if (screenbottomthreshold > 0)
                {
                    position.Y = Math.Min(position.Y, playheight - screenbottomthreshold);
                }
                radius += 5;
                List<Vector2> collisions = new List<Vector2>();
                List<Vector2> rollcollisions = new List<Vector2>();
                // 20 probes, 18° apart, on a 40 px circle. During Flinch or Dead, a probe hitting
                // terrain to the left, right or above pushes the body 5 px away and limits speed
                // toward that wall: to 0 when Dead, and to 1 px per frame back out when flinching.
                // Lower probes never push.
                for (int i = 0; i < 20; i++)
                {
                    Vector2 probe = AngleToVector(2 * (float)Math.PI * i / 20) * radius;
                    if (action == Action.Flinch || action == Action.Dead)
                    {
                        if (TerrainCheckCamera(position + probe))
                        {
                            if (probe.X > 20)
                            {
                                position.X -= 5;
                                int speedcap = -1;
                                if (action == Action.Dead)
                                {
                                    speedcap = 0;
                                }
                                if (speed.X > speedcap)
                                {
                                    speed.X = speedcap;
                                }
                            }
                            if (probe.X < -20)
                            {
                                position.X += 5;
                                int speedcap = 1;
                                if (action == Action.Dead)
                                {
                                    speedcap = 0;
                                }

                                if (speed.X < speedcap)
                                {
                                    speed.X = speedcap;
                                }
                            }
                            if (probe.Y < -20)
                            {
                                position.Y += 5;
                                if (speed.Y < 1)
                                {
                                    speed.Y = 1;
                                }
                            }
                        }
                    }
                    // Contacts are ignored entirely while regenstarted, so phases that stand still
                    // skip pushback and walking.
                    if (TerrainCheckCamera(position + probe) && !regenstarted)
                    {
                        collisions.Add(probe);
                        rollcollisions.Add(probe);
                    }
                }
                if (action != Action.Flinch && action != Action.Dead)
                {
                    for (int i = 0; i < 10; i++)
                    {
                        // Ten points on a 20 px circle 70 px along the body axis. They only steer
                        // the rolling angle, never pushback.
                        Vector2 tailprobe = AngleToVector(2 * (float)Math.PI * i / 10) * 20 + AngleToVector(angle) * -70 * dirfloat;
                        if (TerrainCheckCamera(position + tailprobe))
                        {
                            rollcollisions.Add(tailprobe);
                        }
                    }
                }
                // Version above 0 multiplies walking speed by 1.5, and by 1.5 again when the orb
                // is gone. For example, 2 doubled for low health becomes 9.
                if (orbhp <= 0 && version > 0)
                {
                    movespeed *= 1.5f;
                }
                if (version > 0)
                {
                    movespeed *= 1.5f;
                }
                // avg adds up the GetWallAngle directions at every contact; their sum steers both
                // pushback and walking.
                Vector2 avg = Vector2.Zero;
                for (int i = 0; i < collisions.Count(); i++)
                {
                    Vector2 wallnormal = AngleToVector(GetWallAngle(position + collisions[i], 5));
                    avg += wallnormal;
                }
                if (regenstarted)
                {
                    speed = Vector2.Zero;
                }
                else
                {
                    if (avg == Vector2.Zero)
                    {
                        // With nothing touched, gravity adds 0.1 per frame, except during the
                        // first 40 frames when spawnedfromhixant.
                        if (frame > 40 || !spawnedfromhixant)
                        {
                            speed.Y += 0.1f;
                        }
                    }
                    else
                    {
                        // Up to four passes: each contact still inside terrain moves the body 1 px
                        // against avg's direction. Afterwards the body moves 2 px along it.
                        for (int i = 0; i < 4; i++)
                        {
                            for (int i2 = 0; i2 < collisions.Count(); i2++)
                            {
                                if (TerrainCheckCamera(position + collisions[i2]))
                                {
                                    position -= AngleToVector(AngleTo(Vector2.Zero, avg));
                                }
                            }
                        }
                        position += AngleToVector(AngleTo(Vector2.Zero, avg)) * 2;
                        avg.Normalize();
                        // Walking velocity is avg's direction turned a quarter turn times
                        // movespeed, so the body runs along the surface; the sign of movespeed
                        // picks the way. Speed closes 5% of the difference per frame.
                        Vector2 goal = AngleToVector(AngleTo(Vector2.Zero, avg) + (float)Math.PI / 2) * movespeed;
                        speed += (goal - speed) * 0.05f;
                    }
                }
                //ROLLING DIRECTION
                if (rollcollisions.Count() > 0 && action != Action.Flinch && action != Action.Dead)
                {
                    // Points the body's down side at the average contact direction. A contact
                    // straight below, (0,1) at π/2, gives goal 0.
                    Vector2 dir = Vector2.Zero;
                    for (int i = 0; i < rollcollisions.Count(); i++)
                    {
                        Vector2 contact = rollcollisions[i];
                        contact.Normalize();
                        dir += contact;
                    }
                    if (dir != Vector2.Zero && action != Action.Flinch)
                    {
                        dir.Normalize();
                        float goal = AngleTo(Vector2.Zero, dir) - (float)Math.PI / 2;
                        float dif = MathHelper.WrapAngle(goal - angle);
                        float turnstep = 0.05f;
                        // Within 0.05 rad the angle snaps, and only then can a walking body with
                        // an expired timer start an attack. Even attack counts dash and flip
                        // direction; odd counts reach with a limb. With the orb gone the count is
                        // reset, so only dashes follow.
                        if (Math.Abs(dif) < turnstep)
                        {
                            angle = goal;
                            if (action == Action.Walk && actiontimer <= 0 && !HixantExists())
                            {
                                if (orbhp <= 0)
                                {
                                    attacks = 0;
                                }
                                if (attacks % 2 == 0)
                                {
                                    // The body's screen quadrant is compared with the last vine's
                                    // diagonal. For example, top-left gives sign +1; if that
                                    // matches while one vine is up, no dash starts and the check
                                    // repeats next frame.
                                    if (numvines != 1 || Math.Sign((playwidth / 2 - position.X) * (playheight / 2 - position.Y)) != lastvinedir)
                                    {
                                        action = Action.DashAim;
                                        attacks++;
                                        actiontimer = 0;
                                        direction = -direction;
                                    }
                                }
                                else
                                {
                                    action = Action.TailExtend;
                                    attacks++;
                                    actiontimer = 0;
                                }
                            }
                        }
                        else
                        {
                            // Turning goes at 0.05 rad per frame. A reach less than 20 frames old
                            // that still needs to turn is called off: Walk returns for 10 frames
                            // and the attack count is undone.
                            angle += Math.Sign(dif) * turnstep;
                            if (action == Action.TailExtend && actiontimer < FPS * 1 / 3)
                            {
                                action = Action.Walk;
                                actiontimer = FPS / 6;
                                attacks--;
                            }
                        }
                    }
                }
                if (action == Action.Dash)
                {
                    actiontimer++;
                    // Dash speed ramps up to 7 over 10 timer units, and dashlen drops by 1.5 times
                    // speed per frame. It ends on terrain contact once under 100 px are left.
                    float dashspd = MathHelper.Clamp(actiontimer / 10f, 0, 1) * 7;
                    dashlen -= dashspd * 1.5f;
                    speed = AngleToVector(platformangle) * dashspd;
                    if (collisions.Count() > 0 && dashlen < 100)
                    {
                        CheckForTooManyVines();
                        action = Action.Walk;
                        actiontimer = 200;
                        // New direction is 1 on the left half and -1 on the right. It is flipped
                        // if the player is in the upper half, and flipped again for version 0
                        // under half health or with the orb gone.
                        if (position.X < playwidth / 2)
                        {
                            direction = 1;
                        }
                        else
                        {
                            direction = -1;
                        }
                        if (tplayer.positioncenter().Y < playheight / 2)
                        {
                            direction = -direction;
                        }
                        if ((hitpoints < hitpointmax / 2 && version == 0) || orbhp <= 0)
                        {
                            direction = -direction;
                        }
                    }
                }
                //Flinch stuff
                if (action == Action.Flinch)
                {
                    // While flinching, the orb tilts back 45° and the body rolls toward upside
                    // down, at a fixed 0.03 rad per frame; the overwrite of difrad makes the rate
                    // constant.
                    orbangletarget = -(float)Math.PI / 4;
                    float goal = (float)Math.PI + direction * 0.1f;
                    float dif = MathHelper.WrapAngle(goal - angle);
                    float difrad = Math.Abs(dif) * 0.03f;
                    difrad = 0.03f;
                    // Runs on the frame after the initial blast, since the blast block below
                    // leaves actiontimer at 1 and this check comes first. It spawns six Gertar 60°
                    // apart, placed 40 px out and moving 4 px per frame.
                    if (actiontimer == 1)
                    {
                        Sound.ResumeAll();
                        ShakeScreen(FPS / 3, 10f);
                        Sound.Play("enemyexplode", 1, 0, true, position);
                        Sound.Play("enemyexplode", 1, -1, true, position);
                        Sound.Play("squish", 1, -1, true, position);
                        Sound.Play("squish", 1f, -49f / 50, true, position);
                        Sound.Play("squish", 1f, -48f / 50, true, position);

                        Vector2 shootoutorb = position + RotateVectorAroundPoint(orbpos, Vector2.Zero, angle);
                        for (int i = 0; i < 60 / 10; i++) //6
                        {
                            Vector2 launchdir = AngleToVector(i * 2 * (float)Math.PI / 6) * 4;
                            Gertar gert = new Gertar(0, 2, shootoutorb, true);
                            gert.position = shootoutorb + launchdir * 10;
                            gert.speed = launchdir;
                            gert.notplantedyet = true;
                            gert.spawnframe = 19;
                            gert.popuptimer = rand.Next((int)(FPS * 3), (int)(FPS * 4));
                            if (version > 0)
                            {
                                gert.zombie = true;
                                gert.huechange = true;
                                gert.sporeface = 1;
                            }
                            else
                            {
                                gert.hitpoints /= 2;
                                gert.hitpointmax /= 2;
                            }
                            // Of the six, i 0 and 3 drop a weapon, i 2 always drops health (15 for
                            // version 0, 10 otherwise), and the rest drop nothing.
                            if (i % 3 == 0)
                            {
                                gert.willdropweapon = true;
                                gert.weapondrop = 2;
                                gert.ammodrop = maxammo / 5;
                            }
                            else if (i == 2)
                            {
                                gert.willdropweapon = false;
                                if (version == 0)
                                {
                                    gert.healthdrop = 15;
                                }
                                else
                                {
                                    gert.healthdrop = 10;
                                }
                                gert.healthchance = 100;
                                gert.ammochance = 0;
                            }
                            else
                            {
                                gert.donotspawnitems = true;
                            }

                            gert.invincibletime = FPS / 3;
                            gert.noplatformtime = brickheight;
                        }
                        if (version > 0)
                        {
                            // Version above 0 also releases a brain at the orb spot, given a ±1
                            // pair chosen from the body's position. Its alpha and movement then
                            // gate the regrowth block.
                            brain = new VaerzetBrain(shootoutorb, new Vector2(position.X + camera > playwidth / 2 ? -1 : 1, position.Y > playwidth / 2 ? -1 : 1), this);
                        }
                        Color particolors;
                        if (version == 0)
                        {
                            particolors = new Color(0f, 1f, 0f, 0f);
                        }
                        else
                        {
                            particolors = new Color(1f, 0f, 0f, 0f);
                        }
                        Particle part = new Particle(shootoutorb, Vector2.Zero, 3, 1f * 2, FPS / 6, Color.White, particolors, FPS / 6, 10);
                        part.draw = true;
                        part.rect = new Rectangle(961, 449, 62, 62);
                        part.isHitEffect = true;
                        part = new Particle(shootoutorb, Vector2.Zero, 3, 1f * 2, FPS / 6, Color.White, particolors, FPS / 6, FPS / 3);
                        part.draw = true;
                        part.rect = new Rectangle(961, 449, 62, 62);
                        part.isHitEffect = true;
                        actiontimer++;
                    }
                    // First flinch frame: sound is paused and the game frozen for 50 frames,
                    // screen effects are cleared, and the body is knocked by (4*dirfloat,-4)
                    // rotated by angle. orbregenanimation 0 marks the orb as gone.
                    if (actiontimer == 0)
                    {
                        Sound.PauseAll();
                        Sound.Play("enemyexplode", 0.8f, 0.1f, true, new Vector2(0, screenheight / 2 + cameray));
                        Sound.Play("enemyexplode", 0.8f, -0.1f, true, new Vector2(screenwidth, screenheight / 2 + cameray));
                        Sound.Play("enemyexplode", 0.8f, -0.67f);
                        Sound.Play("konthetlaser", 0.7f, -0.5f);
                        Sound.Play("explode2", 1, -1);
                        Sound.Play("ninja", 0.5f, 0);
                        FreezeForFrames(50);
                        groundshake = 0;
                        groundshakeadd = 0;
                        invertpercent = 0;
                        invertadd = 0;
                        BigExplosion(position, 80, 0f, 1, new Color(0, 128, 128));
                        damagecolor = 0;
                        speed = RotateVectorAroundPoint(new Vector2(dirfloat * 4, -4), Vector2.Zero, angle);
                        actiontimer++;
                        Vector2 orbspot = position + RotateVectorAroundPoint(orbpos, Vector2.Zero, angle);
                        orbregenanimation = 0;
                        if (!inDatabase)
                        {
                            Items.WeaponPickup newpickup = new Items.WeaponPickup(orbspot, 24, maxammo * 2 / 3, false, 1);
                            // The orb's weapon drop gets FPS*20 added to its timer, 20 seconds
                            // beyond the default.
                            newpickup.timer += FPS * 20;
                        }
                        Sound.Play("shot2", 1, 1,true,position);
                        Sound.Play("swosh", 1, 0, true, position);
                        Sound.Play("squish", 1, -1, true, position);
                        for (int i2 = 0; i2 < brickheight; i2++)
                        {
                            Color sparkcolor;
                            if (version == 0)
                            {
                                sparkcolor = new Color((float)rand.NextDouble(), 1f, (float)rand.NextDouble(), 1f);
                            }
                            else
                            {
                                sparkcolor = new Color(1f, (float)rand.NextDouble() * 0.3f + 0.7f, (float)rand.NextDouble(), 1f);
                            }
                            ParticleIthirandh spark = new ParticleIthirandh(orbspot, rand.Next(10, 30) / 10f, rand.Next(8, 15), 1, true, rand.Next((int)(FPS * 0.5f), (int)(FPS * 2f)), sparkcolor, true, SpriteBlendMode.Additive);
                            spark.isHitEffect = true;
                        }
                        Color particolors;
                        if (version == 0)
                        {
                            particolors = new Color(0f, 1f, 0f, 0f);
                        }
                        else
                        {
                            particolors = new Color(1f, 0f, 0f, 0f);
                        }
                        Particle part = new Particle(orbspot, Vector2.Zero, 3, 1f, 5f, Color.White, particolors, 0, FPS / 2);
                        part.draw = true;
                        part.rect = new Rectangle(961, 385, 62, 62);
                        part.isHitEffect = true;
                        part = new Particle(orbspot, Vector2.Zero, 3, 4f, 0f, Color.White, particolors, FPS / 6, FPS / 2);
                        part.draw = true;
                        part.rect = new Rectangle(961, 449, 62, 62);
                        part.isHitEffect = true;
                    }
                    else if (collisions.Count() > 0)
                    {
                        // After the blast, terrain contact bleeds off 2% of speed per frame.
                        speed *= 0.98f;
                    }
                    // For frames 1 to 9, direction is set by which half of the play width the body
                    // is on.
                    if (actiontimer > 0 && actiontimer < FPS / 6)
                    {
                        if (position.X > playwidth / 2)
                        {
                            direction = 1;
                        }
                        if (position.X < playwidth / 2)
                        {
                            direction = -1;
                        }
                    }
                    //FALL OVER
                    if (actiontimer > FPS / 6 / 2 || collisions.Count() > 0)
                    {
                        // After 120 frames the body rights itself toward angle 0 at 0.05 rad per
                        // frame, animating at half speed. Within 0.4 rad, Walk resumes for 120
                        // frames facing away from the player, defaulting to 1 when level.
                        if (actiontimer > 120)
                        {
                            bodyanimation += 0.5f;
                            if (bodyanimation >= 12)
                            {
                                bodyanimation = 0;
                            }
                            goal = 0;
                            difrad = 0.05f;
                            if (Math.Abs(MathHelper.WrapAngle(angle - goal)) < 0.4f)
                            {
                                action = Action.Walk;
                                actiontimer = 120;
                                direction = -Math.Sign(player.position.X - position.X);
                                if (direction == 0)
                                {
                                    direction = 1;
                                }
                            }
                        }
                        if (actiontimer != 1)
                        {
                            actiontimer++;
                        }
                    }
                    // Shared step toward the flinch goal angle, snapping when the remaining gap is
                    // under the step.
                    dif = MathHelper.WrapAngle(goal - angle);
                    if (Math.Abs(dif) < difrad)
                    {
                        angle = goal;
                    }
                    else
                    {
                        angle += Math.Sign(dif) * difrad;
                    }
                }
                // Two collision circles are used until regrowth passes 0.8, and three after that,
                // adding the orb. The lists are rebuilt only when the count is wrong, so sizes
                // stay matched for the index writes below.
                if (orbregenanimation < 0.8f)
                {
                    if (collisionradius.Count() != 2)
                    {
                        collisionradius = new List<int>(2);
                        collisionoffset = new List<Vector2>(2);
                        collisionradius.Add(0);
                        collisionradius.Add(0);
                        collisionoffset.Add(Vector2.Zero);
                        collisionoffset.Add(Vector2.Zero);
                    }
                }
                else
                {
                    if (collisionradius.Count() != 3)
                    {
                        collisionradius = new List<int>(3);
                        collisionoffset = new List<Vector2>(3);
                        collisionradius.Add(0);
                        collisionradius.Add(0);
                        collisionradius.Add(0);
                        collisionoffset.Add(Vector2.Zero);
                        collisionoffset.Add(Vector2.Zero);
                        collisionoffset.Add(Vector2.Zero);
                    }
                }
                collisionradius[0] = 50;
                collisionradius[1] = 35;
                collisionoffset[0] = Vector2.Zero;
                collisionoffset[1] = RotateVectorAroundPoint(new Vector2(-65 * dirfloat, -10) + headpos, Vector2.Zero, angle);
                // Because List is a reference type, offsetlist is the same list, and this pushes
                // the head circle 10 px along headangle.
                var offsetlist = collisionoffset;
                offsetlist[1] += AngleToVector(headangle) * 10;
                if (collisionradius.Count() == 3)
                {
                    collisionradius[2] = 45;
                    collisionoffset[2] = RotateVectorAroundPoint(orbpos, Vector2.Zero, angle);
                }
                for (int i = 0; i < collisionoffset.Count(); i++)
                {
                    if (action != Action.Flinch && action != Action.Dead)
                    {
                        // Every circle is passed to CollisionRadiusPlayer, with 10 for version
                        // above 0 and 5 otherwise, except while flinching or dead.
                        CollisionRadiusPlayer(position + collisionoffset[i], collisionradius[i], version > 0 ? 10 : 5, this);
                    }
                }
                if (Math.Abs(-direction - dirfloat) > 0.03f)
                {
                    // While turning around, the body uses frames 12 to 14: dirfloat 0 gives 14.5,
                    // clamped to 14, and |dirfloat| 0.9 gives 11.8, clamped to 12.
                    bodyanimation = 14.5f - Math.Abs(dirfloat) * 3;
                    bodyanimation = MathHelper.Clamp(bodyanimation, 12, 14);
                }
                else
                {
                    // Walking frames advance by a quarter of |movespeed| and wrap to 0 at 12.
                    bodyanimation += Math.Abs(movespeed) * 0.25f;
                    if (bodyanimation >= 12)
                    {
                        bodyanimation = 0;
                    }
                }
                //Walking sounds
                if ((int)bodyanimation != oldbodyframe)
                {
                    // A footstep plays when leaving frame 5 or 11, while touching terrain or
                    // dashing, unless HixantSucking.
                    if (collisions.Count() > 0 || action == Action.Dash)
                    {
                        if (oldbodyframe % 6 == 5 && !HixantSucking())
                        {
                            if (action == Action.Dash)
                            {
                                Sound.Play("yolomowalk", 0.3f, 0.15f, true, position);
                                Sound.Play("leaf", 0.5f, 0.6f, true, position);
                            }
                            else
                            {
                                Sound.Play("yolomowalk", 0.3f, 0.1f, true, position);
                            }
                        }
                    }
                }
                //Direction and head movement
                {
                    // Head turns 0.1 rad per frame toward its target, landing exactly once closer
                    // than that.
                    float goal = headangletarget;
                    float dif = MathHelper.WrapAngle(goal - headangle);
                    float turnstep = 0.1f;
                    if (Math.Abs(dif) < turnstep)
                    {
                        headangle += dif;
                    }
                    else
                    {
                        headangle += Math.Sign(dif) * turnstep;
                    }
                }
                // dirfloat eases 10% per frame toward -direction; from 1 toward -1 the first step
                // gives 0.8.
                dirfloat += ((-direction) - dirfloat) / 10;
                // The hit flash drops 15 per frame and then clears: 40 goes to 25, then 10, then
                // 0.
                if (orbhitflash >= 15)
                {
                    orbhitflash -= 15;
                }
                else if (orbhitflash > 0)
                {
                    orbhitflash = 0;
                }
                // Runs after all goals and speed are set. The code below compares the resulting
                // position and angle with the start-of-frame snapshot.
                base.Update();
                // While the orb is fully gone and the boss is not dead, a one-frame spark flickers
                // at the orb's spot each frame.
                if (orbregenanimation == 0 && action != Action.Dead)
                {
                    var part = new ParticleSp(ParticleSpType.Lightning);
                    part.position = RotateVectorAroundPoint(orbpos, Vector2.Zero, angle) + position;
                    part.speed = AngleToVector(RandAngle()) * (1 - orbregenanimation);
                    part.position2 = part.position + part.speed * 4;
                    part.colortarget = new Color(0, 0, 1, 0.8f * (1 - orbregenanimation));
                    part.deletetime = 1;
                }

                //Pushy when a tail is attached
                Vector2 orbanchor = position + RotateVectorAroundPoint(orbpos - targetspot / 2, Vector2.Zero, angle);
                Vector2 oldorbanchor = oldpos + RotateVectorAroundPoint(oldorbpos - targetspot / 2, Vector2.Zero, oldangle);
                if (action != Action.TailAttack && action != Action.TailExtend && action != Action.TailRetract)
                {
                    // Outside limb attacks, the orb is pushed back by half of the anchor's world
                    // movement, turned into body space. It trails body motion and eases home: a 10
                    // px move right shifts the orb 5 px left.
                    orbpos += RotateVectorAroundPoint((oldorbanchor - orbanchor) / 2, Vector2.Zero, -angle);
                }

                if (servo != null)
                {
                    // Servo loudness follows how far the anchor moved during reaching or
                    // retracting, or the head's movement if that is larger. Two px per frame gives
                    // full volume.
                    float servotarget = 0;
                    if (action == Action.TailRetract || (action == Action.TailExtend && actiontimer > 0))
                    {
                        servotarget = MathHelper.Clamp(Distance(orbanchor, oldorbanchor) / 2, 0, 1);
                        if (headextend)
                        {
                            float headservotarget = MathHelper.Clamp(Distance(headpos, oldheadpos) / 2, 0, 1);
                            if (headservotarget > servotarget)
                            {
                                servotarget = headservotarget;
                            }
                        }
                    }
                    // Volume closes a fifth of its gap per frame. Pitch follows it from -0.5 to
                    // 0.5, and pan tracks the anchor.
                    servovolume += (servotarget - servovolume) / 5;
                    servo.Volume = servovolume * Sound.soundvolume;
                    servo.Pitch = servovolume - 0.5f;
                    servo.Pan = Sound.GetPan(orbanchor);
                }
            }
        }
    }
}
