/*
 * Runs one frame of a scripted beam attack against an Aekros enemy, fired either by the player or
 * from an `aekroscore` position. A step machine (wait, laser1, laser2, laser3, then destroy and
 * end) moves forward through `NextStep` or direct assignment. `frame` counts ticks within the
 * current step and `totalframe` counts across the whole attack. Each update pins the shot's
 * position, paints a scrolling background into a render target, and steers camera and player
 * around the Aekros. It also drives charge and beam particles, sounds, hit tests, the Aekros
 * health script and the laser vertex segments. The destroy step hands off to the enemy's second
 * form, and the end step flags the shot for deletion.
 */
using System;
using System.Linq;
using System.IO.Compression;
using System.Net.Sockets;
using System.Net.Mail;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Windows.Forms;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class GodLaser : PlayerShot
        {
            public override void Update()
            {
                // Returning here first freezes everything during a big transition: `frame`,
                // `totalframe` and `time` do not advance, so no step timer moves on while it
                // lasts.
                if (Main.bigtransitionactive)
                    return;

                // With no core the shot sits on the player's center and keeps the player's
                // invincibility effect switched off. Otherwise it follows the core, and later
                // player-control blocks are skipped.
                if (aekroscore == null)
                {
                    position = player.positioncenter();
                    player.noinvinceffect = true;
                }
                else
                    position = aekroscore.position;
                // On every third tick (time 0, 3, 6, ...) the shake angle turns by a random
                // amount. NextDouble is in [0,1), so the step falls in [π/4, 3π/4), roughly 45° to
                // 135°.
                if (time % 3 == 0)
                    shakeangle += (float)rand.NextDouble() * MathHelper.Pi / 2f + MathHelper.Pi / 4f;
                time++;

                // Only the player-fired version repaints the background target. It does so every
                // frame with a SpriteBatch that is created, ended and disposed inside this block.
                if (aekroscore == null)
                {
                    //I don't know why it won't show up if I do the silhouette percent like a percent in a normal draw function, so I'll just do this
                    SpriteBatch vlasatime = new SpriteBatch(device);
                    device.SetRenderTarget(0, target);
                    device.Clear(ClearOptions.Target, new Color(0, 0, 0), 1f, 0);
                    // The fixed seed gives every column the same start offset and speed on every
                    // frame. Only `frame` and `totalframe` change between frames, so the streaks
                    // scroll steadily instead of jumping to new random places.
                    Random sobek = new Random(2);
                    vlasatime.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
                    // One 2-pixel-wide column every 2 pixels across the screen. Each column gets a
                    // random start height, a hue that shifts with its x and with `totalframe`, and
                    // a scroll speed of 10 to 50 pixels per frame.
                    for (int isis = 0; isis < screenwidth; isis += 2)
                    {
                        int apophis = sobek.Next(0, screenheight);
                        Color anubis = HSV(isis * 2f / screenwidth + totalframe / 60f, 1f, 1f, 1f);
                        float horus = (float)sobek.NextDouble() * 40f + 10f;
                        // Each column is drawn twice, the second copy one screen height lower, so
                        // the wrapped strip always covers the screen. Example with screenheight
                        // 720, start 100, speed 20, frame 10: (100 + 200) % 720 = 300, so the
                        // copies sit at y = -300 and y = 420.
                        for (int a = 0; a < 2; ++a)
                            vlasatime.Draw(gradient, new Rectangle(isis, -((int)(apophis + frame * horus) % screenheight) + a * screenheight, 2, screenheight), new Rectangle(0, 0, 1, 2048), anubis, 0f, Vector2.Zero, SpriteEffects.None, 0f);
                    }
                    vlasatime.End();
                    vlasatime.Dispose();
                    // After the batch ends, texture slots 1 and 2 are unbound and the blend
                    // function is set to Add before drawing returns to the default target.
                    device.Textures[1] = null;
                    device.Textures[2] = null;
                    device.RenderState.BlendFunction = Microsoft.Xna.Framework.Graphics.BlendFunction.Add;
                    SetDefaultTarget(device);
                }

                // Ramps from 0 to 1 over the first 240 total frames and then stays at 1. It sets
                // how far the camera focus has moved from the player toward the Aekros.
                float fucked = totalframe / 240f;
                fucked = MathHelper.Clamp(fucked, 0f, 1f);

                // If several Aekros are in the list, the last one wins. The variable stays null
                // when there is none, and many later blocks check for that.
                Aekros yourself = null;
                for (int i = 0; i < enemies.Count(); i++)
                {
                    if (enemies[i] is Aekros)
                        yourself = enemies[i] as Aekros;
                }

                // In the player-fired version, any enemy within 100 units of the player center
                // (squared distance under 10000) is pushed 2 units per frame directly away from
                // the player.
                if (aekroscore == null)
                {
                    for (int i = 0; i < enemies.Count(); i++)
                    {
                        if (DistanceSq(enemies[i].position, player.positioncenter()) < 10000)
                            enemies[i].Move(AngleToVector(AngleTo(player.positioncenter(), enemies[i].position)) * 2f);
                    }
                }

                // In Endless mode, except during laser1, the wave timer and spawn delay are capped
                // at 2 on every frame of the attack.
                if (gamemode == GameMode.Endless && step != Step.laser1)
                {
                    if (wavetimer > 2)
                        wavetimer = 2;
                    if (enemyspawndelay > 2)
                        enemyspawndelay = 2;
                }

                // Framing and player placement relative to the Aekros, skipped during a finishing
                // blow.
                if (yourself != null && !isFinishingBlow)
                {
                    float angle128 = AngleTo(player.positioncenter(), yourself.position);
                    // Focus point: move from the player toward the Aekros by the camera ramp, then
                    // back off 300 × ramp along that line toward the player. Once the ramp reaches
                    // 1, the point is 300 units in front of the Aekros on the player's side. The
                    // point is appended 100 times to the focus list.
                    Vector2 boreas = Vector2.Lerp(player.positioncenter(), yourself.position, fucked);
                    boreas -= AngleToVector(angle128) * 300f * fucked;
                    for (int i = 0; i < 100; ++i)
                        camerafocuspoints.Add(boreas);
                    player.ignorecollision = true;
                    // These set the minimum horizontal gap, the maximum horizontal gap, the
                    // vertical half-band around the Aekros, and a 0..1 blend for the horizontal
                    // follow rate. Defaults are 350, 400, 200 and 0. Fully ramped laser2 gives
                    // 450, 500, 120, 1; fully ramped laser3 stacks both blocks to give 600, 650,
                    // 40, 1.
                    float wait = 350f;
                    float penis = 400f;
                    float kys = 0f;
                    float nuts = 200f;
                    if (step == Step.laser2 || step == Step.laser3)
                    {
                        // Ramps over the step's first 10 frames. In laser3 this first block is
                        // held at 1, so only the second block ramps.
                        float fourtimes = MathHelper.Clamp(frame / 10f, 0f, 1f);
                        if (step == Step.laser3)
                            fourtimes = 1f;
                        wait += fourtimes * 100f;
                        penis += fourtimes * 100f;
                        nuts -= 80f * fourtimes;
                        kys = fourtimes;
                    }
                    if (step == Step.laser3)
                    {
                        float egg2 = MathHelper.Clamp(frame / 10f, 0f, 1f);
                        wait += egg2 * 150f;
                        penis += egg2 * 150f;
                        kys = egg2;
                        nuts -= 80f * egg2;
                    }
                    // The target X keeps the player on their current side of the Aekros, at least
                    // `wait` and at most `penis` away. Example: Aekros at 1000, player at 900,
                    // wait 350: target 650, which lies inside [600, 1400] and stands.
                    float notthedoom = player.position.X;
                    if (notthedoom < yourself.position.X)
                    {
                        if (notthedoom > yourself.position.X - wait)
                            notthedoom = yourself.position.X - wait;
                    }
                    else
                        if (notthedoom < yourself.position.X + wait)
                            notthedoom = yourself.position.X + wait;
                    notthedoom = MathHelper.Clamp(notthedoom, yourself.position.X - penis, yourself.position.X + penis);
                    // The player closes 1/200 of the gap per frame when the blend is 0 and 1/70
                    // when it is 1. This uses the player's `position`, not the centered one.
                    player.position.X += (notthedoom - player.position.X) / MathHelper.Lerp(200f, 70f, kys);
                    float heaven = yourself.position.Y;
                    // The vertical lock is clamped to within the band around the Aekros's Y and
                    // eased 1/60 per frame. The player's Y is pulled toward it further down,
                    // outside the end step.
                    float n = MathHelper.Clamp(playerlock, heaven - nuts, heaven + nuts);
                    playerlock += (n - playerlock) / 60f;
                }
                // The clash point lies between the player and the Aekros, from halfway at
                // clashpercent 0 toward 90% of the way at clashpercent 1. At 0.5 it sits 70% of
                // the way.
                if (isFinishingBlow)
                {
                    clashpoint = Vector2.Lerp(player.positioncenter(), yourself.position, 0.5f + yourself.clashpercent * .4f);
                }

                // Until the end step, the player-fired version holds the player in a hovering
                // pose. Facing follows the beam's horizontal direction, invincibility and input
                // lock are refreshed every frame, and a small upward speed with a forced jump
                // keeps the player off the ground.
                if (step != Step.end)
                {
                    if (aekroscore == null)
                    {

                        if (AngleToVector(angle).X > 0)
                            player.direction = 1;
                        else
                            player.direction = -1;

                        if (step == Step.wait)
                            player.SetPlayerAnim(83);

                        // These values are rewritten on every frame, so they only start counting
                        // down once this block stops running at the end step.
                        player.invincibilityframes = 120;
                        player.noinputframes = brickheight;
                        SetCooldown(30f);

                        player.yspeed = -2;
                        player.forcefulljump = true;
                        player.onground = false;

                        // Horizontal speed decays 5% per frame while Y eases 1/30 of the way
                        // toward the vertical lock.
                        player.xspeed *= 0.95f;
                        player.position.Y += (playerlock - player.positioncenter().Y) / 30f;
                    }

                    // The laser particles are put back at the origin every frame. Their vertex
                    // arrays are replaced and filled by `LaserSegment` further down in this
                    // method.
                    foreach (Particle3D laserpart in laser)
                        laserpart.position = Vector2.Zero;
                }

                // `frame` is reset to 0 below when a laser step finishes, and also in the destroy
                // block. `totalframe` is never reset here, which is why the camera ramp keeps its
                // value across steps.
                frame++;
                totalframe++;
                // The wait step runs for 120 frames with percent rising 0..1, keeping the Aekros
                // drawn below. A finishing blow skips ahead on its first frame.
                if (step == Step.wait)
                {
                    if (yourself != null)
                        yourself.drawOnTop = false;
                    percent = frame / 120f;
                    if (percent >= 1f || isFinishingBlow)
                        NextStep();
                }

                // `egghurting` is the charge length before the beam fires: 90 frames, or 180 in
                // laser3. `distress` is how long it fires: brickheight in laser1, 100 in laser2,
                // 300 in laser3. A laser step ends once frame passes their sum, for example after
                // frame 190 in laser2.
                if (step == Step.laser1 || step == Step.laser2 || step == Step.laser3)
                {
                    int egghurting = 90;
                    int distress = brickheight;
                    if (step == Step.laser2)
                        distress = 100;
                    if (step == Step.laser3)
                    {
                        egghurting = 180;
                        distress = 300;
                    }

                    // In laser3, starting 30 frames before firing (frame 151), the Aekros head
                    // eases 1/30 per frame toward a point 500 units above its default.
                    if (yourself != null && step == Step.laser3 && !isFinishingBlow && frame > egghurting - 30)
                        yourself.headpos += (yourself.defaultheadpos + new Vector2(0, -500f) - yourself.headpos) / 30f;

                    // For a player-fired finishing blow, laser3's first frame removes the boss
                    // from health bar slot 0 and clears its bar row.
                    if (step == Step.laser3 && frame == 1 && isFinishingBlow && aekroscore == null)
                    {
                        Enemy.healthbardisplay[0] = null;
                        yourself.healthbarrow = -1;
                    }

                    // Player movement is only allowed in laser1 and laser2 before frame 70 (90 −
                    // 15 − 5). The speed is zeroed first, so laser3 and the end of each charge
                    // always freeze the player.
                    int december = 15;
                    playermovespeed = 0f;
                    if (step == Step.laser1 && frame < egghurting - december - 5)
                        playermovespeed = 1f;
                    if (step == Step.laser2 && frame < egghurting - december - 5)
                        playermovespeed = 1f;
                    // Core variant with a finishing blow, outside laser3: at frame 75 the beam is
                    // aimed from the core at the player, and the Aekros is given a random place to
                    // move to.
                    if (isFinishingBlow && step != Step.laser3 && frame == egghurting - december && aekroscore != null)
                    {
                        angle = AngleTo(aekroscore.position, player.positioncenter());
                        bool flag = true;
                        Vector2 sacrifice = Vector2.Zero;
                        while (flag)
                        {
                            // Candidate X lies between 60% of the visible width and the visible
                            // width minus 90, and at least 200 to the right of the player. Y keeps
                            // 70 units from the top and bottom edges. Both bounds are divided by
                            // camerazoom.
                            sacrifice = new Vector2(rand.Next((int)(screenwidth / camerazoom * .6f), (int)(screenwidth / camerazoom) - 90), rand.Next(70, (int)(screenheight / camerazoom) - 70));
                            if (sacrifice.X < player.position.X + 200)
                                sacrifice.X = player.position.X + 200;
                            // Candidates are drawn again until the point is more than 300 units
                            // above or below the beam line at that X, so the Aekros moves out of
                            // the beam's path.
                            float elysium = YOnLineFromX(position, position + AngleToVector(angle) * 1000f, sacrifice.X, 0);
                            if (Math.Abs(elysium - sacrifice.Y) > 300)
                                flag = false;
                        }
                        yourself.movetarget = sacrifice;
                    }
                    // The charge and beam visuals run for every player-fired laser step, but for
                    // the core only in laser3.
                    if (aekroscore == null || step == Step.laser3)
                    {
                        if (aekroscore == null)
                        {
                            // Four pulse sounds start together on a step's first frame, two with
                            // -1 and two with 0 as the last argument.
                            if (frame == 1)
                            {
                                Sound.Play("risepulse", 1f, -1f);
                                Sound.Play("risepulse", 1f, 0);
                                Sound.Play("risepulse", 1f, -1f);
                                Sound.Play("risepulse", 1f, 0);
                            }
                            // In laser2, egghurting + distress − 100 = 90 + 100 − 100 = 90, so
                            // this charge sound plays on the same frame the beam fires.
                            if (step == Step.laser2 && frame == egghurting + distress - 100)
                            {
                                Sound.Play("lasercharge", 1f, -1f);
                                Sound.Play("lasercharge", 1f, -0.9f);
                                Sound.Play("lasercharge", 1f, -0.8f);
                            }
                        }

                        // Charge progress is eased with a sine. Example: at frame 45 of 90, 0.5
                        // becomes sin(π/4) ≈ 0.707. It reaches 1 at the firing frame and stays
                        // there.
                        float xart = (float)frame / (float)egghurting;
                        xart = MathHelper.Clamp(xart, 0f, 1f);
                        xart = (float)Math.Sin(xart * MathHelper.PiOver2);
                        // This ring index is 2, 1 and 0 for laser1, laser2 and laser3. It picks
                        // the ring percent slot and the column of the distance table below.
                        int cunt = 2;
                        if (step == Step.laser2)
                            cunt = 1;
                        if (step == Step.laser3)
                            cunt = 0;
                        // The charge ring shrinks linearly from 400 units to 0 over the charge
                        // (200 at frame 45 of 90), then stays at 10 once the beam fires.
                        float radius = (1f - frame / (float)egghurting) * 400f;
                        if (frame >= egghurting)
                            radius = 10f;
                        // Four spokes while charging, six after firing and throughout laser3. The
                        // spoke angle step is a quarter turn, so spokes 4 and 5 repeat the
                        // directions of 0 and 1.
                        int points = 4;
                        if (frame >= egghurting || step == Step.laser3)
                            points = 6;
                        // Spoke color is blue. After laser1 it turns green every other frame,
                        // laser3 turns it magenta every third frame (winning on frames that are
                        // multiples of 6), and the core always uses yellow.
                        Color round = Color.White;
                        Color normal = Color.Blue;
                        if (step != Step.laser1 && frame % 2 == 0)
                            normal = new Color(0, 255, 0);
                        if (step == Step.laser3 && frame % 3 == 0)
                            normal = new Color(255, 0, 255);

                        if (aekroscore != null)
                            normal = Color.Yellow;

                        // Both colors fade in with the eased charge progress: alpha 0 at the
                        // start, 255 at firing.
                        byte FUCKYOU = (byte)(255f * MathHelper.Clamp(xart * 1f, 0f, 1f));
                        round.A = FUCKYOU;
                        normal.A = FUCKYOU;
                        // While the core charges, it draws two concentric passes (offsets scaled
                        // by 1 and 2), each with half as many spokes.
                        int distance = 1;
                        if (aekroscore != null && frame < egghurting)
                        {
                            distance = 2;
                            points /= 2;
                            xart = MathHelper.Lerp(xart, 0f, 0.1f);
                        }
                        for (int i = 1; i <= distance; ++i)
                        {
                            for (int q = 0; q < points; ++q)
                            {
                                // Spokes turn frame/3 radians per frame. After firing, their
                                // outward jitter doubles and they get a push of 1 along the beam.
                                // laser3 doubles the jitter again and doubles the fifth particle
                                // argument.
                                float angle128 = q * MathHelper.Pi * 2f / 4f + (frame / 3f);
                                Vector2 boreas = AngleToVector(angle128) * radius;
                                Vector2 setpieces = AngleToVector(angle128) * 5f * RandUnit();
                                Vector2 lets = Vector2.Zero;
                                float evil = 3f;
                                if (frame >= egghurting)
                                {
                                    setpieces *= 2;
                                    lets = AngleToVector(angle) * 1f;
                                    if (step == Step.laser3)
                                    {
                                        setpieces *= 2;
                                        evil *= 2;
                                    }
                                }
                                // Offsets are squashed to 40% on their x axis before being turned
                                // by the beam angle, so the ring shows as an ellipse whose long
                                // axis crosses the beam.
                                boreas = RotateVectorAroundPoint(boreas * new Vector2(.4f, 1f), Vector2.Zero, angle);
                                setpieces = RotateVectorAroundPoint(setpieces * new Vector2(.4f, 1f), Vector2.Zero, angle);
                                Color banana = normal;
                                // Once laser3 fires, each spoke gets its own hue from its angle,
                                // which also drifts with frame.
                                if (step == Step.laser3 && frame >= egghurting)
                                    banana = HSV(angle128 * 2 + frame / 20f, 1, 1, 1);
                                new Particle(position + boreas * i, setpieces + lets, 4, 0, evil, round, banana, 0f, 20, new Vector2(1f, .3f), new Vector2(1f, 0f), AngleTo(Vector2.Zero, boreas));

                            }
                            // A 40-particle ring at a random rotation, drawn only during the
                            // charge. The loop still runs after firing but spawns nothing.
                            float cry = RandAngle();
                            for (int q = 0; q < 40; ++q)
                            {
                                float angle128 = q * MathHelper.Pi * 2f / 40f + cry;
                                if (frame < egghurting)
                                {
                                    Vector2 boreas = AngleToVector(angle128) * radius;
                                    boreas = RotateVectorAroundPoint(boreas * new Vector2(.4f, 1f), Vector2.Zero, angle);
                                    new Particle(position + boreas * i, Vector2.Zero, 4, 1, 1, round, normal, 0f, 10, new Vector2(0f, 1f), new Vector2(1f, 0f), AngleTo(Vector2.Zero, boreas));
                                }
                            }
                        }

                        // During a laser3 finishing blow after firing, sparks fly from the clash
                        // point every other frame. For the player-fired version, each color is
                        // picked with chance 1/3: magenta, else half of the remaining cases blue,
                        // the rest green.
                        if (isFinishingBlow && frame >= egghurting && frame % 2 == 0 && step == Step.laser3)
                        {
                            Color cock;
                            if (aekroscore != null)
                            {
                                cock = Color.Yellow;
                            }
                            else if (rand.Next(0, 3) == 0)
                                cock = Color.Magenta;
                            else if (rand.Next(0, 2) == 0)
                                cock = Color.Blue;
                            else
                                cock = new Color(0f, 1f, 0f);

                            // Two sparks per burst, one on each side of the beam: 150 units off
                            // the beam line, angled back toward the beam's origin and turned one
                            // radian outward.
                            Vector2 dong = AngleToVector(angle + MathHelper.PiOver2);
                            for (int i = -1; i <= 1; i += 2)
                            {
                                float angle128 = angle + MathHelper.Pi + i + RandUnit() * .3f;
                                float velcoity = 20f + RandUnit() * 10f;
                                new Particle(clashpoint + AngleToVector(angle128) * 40 + dong * i * -150f, AngleToVector(angle128) * velcoity, 2, 10f, 15f, Color.White, cock, 0f, 20, Vector2.One, new Vector2(1f, 0f), angle128);
                            }
                        }

                        // Rows are rings in reverse order, columns are steps in reverse order.
                        // Ring i moves from the previous step's distance to this step's as the
                        // charge progresses. Example laser2, ring 0: it goes from panties[2,0] =
                        // 50 to panties[2,1] = 150. In laser1 both ends come from column 0, so
                        // distances stay fixed.
                        int[,] panties = new int[3, 3] { { 150, 100, 50 }, { 0, 200, 150 }, { 50, 150, 250 } };
                        if (aekroscore == null)
                        {
                            // Only the current step's ring slot is written. In this method, laser3
                            // fills slot 0 and laser2 fills slot 1, which the beam width tiers
                            // below read.
                            player.aekrosringoverridepercent[cunt] = xart;
                            for (int i = 0; i < 3; i++)
                            {
                                player.aekrosringangleoverride[i] = angle;
                                int two = panties[2 - i, 2 - cunt];
                                int hundred = two;
                                if (cunt != 2)
                                    hundred = panties[2 - i, 2 - (cunt + 1)];
                                player.aekrosringdistanceoverride[i] = MathHelper.Lerp(hundred, two, xart);
                            }
                        }
                        // Percent stays 0 through the charge and rises to 1 over the first 5
                        // frames of firing. It scales the beam width.
                        percent = (frame - egghurting) / 5f;
                        percent = MathHelper.Clamp(percent, 0f, 1f);

                        if (aekroscore == null)
                        {
                            // The player-fired camera is offset 300 units along the beam
                            // direction.
                            player.endlesscameraoverride = AngleToVector(angle) * 300f;
                        }
                        // With an Aekros present, the beam aims at it. Without one, the player
                        // steers the beam by hand in the else branch.
                        if (yourself != null)
                        {
                            if (!isFinishingBlow)
                                Enemy.healthbardisplay[0] = yourself;
                            // `&&` binds tighter than `||`. Outside a finishing blow the beam
                            // always tracks. During one it tracks when frame is under egghurting −
                            // 15 and either past 30 or in laser1, or in laser3 past frame 30.
                            if (!isFinishingBlow || (frame < egghurting - december && (frame > 30 || step == Step.laser1) || step == Step.laser3 && frame > 30))
                            {
                                Vector2 dilf = yourself.position;
                                // During a non-finishing laser3 burn, the aim point slides down 40
                                // units over the firing time. Example: 150 frames into a 300-frame
                                // burn it is 20 units lower.
                                if (step == Step.laser3 && frame > egghurting && !isFinishingBlow)
                                    dilf.Y += (frame - egghurting) / (float)distress * 40f;
                                // During a finishing blow after laser1, the beam eases 1/20 of the
                                // way per frame toward the target while charging. In laser3 after
                                // firing it snaps straight onto the target.
                                if (isFinishingBlow && step != Step.laser1)
                                {
                                    if (step != Step.laser3 || frame < egghurting)
                                        angle += (AngleTo(position, dilf) - angle) / 20f;
                                    else
                                        angle = AngleTo(position, dilf);
                                }
                                else
                                    angle = AngleTo(position, dilf);
                                // On laser3's first frame the zoom speed is chosen to reach 0.7 by
                                // firing time. Example: from zoom 1, 0.3 / 180 per frame.
                                if (frame == 1 && step == Step.laser3)
                                {
                                    zoomtarget = .7f;
                                    zoomspeed = Math.Abs(zoomtarget - camerazoom) / egghurting;
                                }
                            }
                            // A player-fired finishing blow zooms in further, to 0.5, timed to
                            // arrive 5 frames before firing. Example: from zoom 1, 0.5 / 175 per
                            // frame.
                            if (isFinishingBlow && aekroscore == null && frame == 1 && step == Step.laser3)
                            {
                                zoomtarget = .5f;
                                zoomspeed = Math.Abs(zoomtarget - camerazoom) / (egghurting - 5);
                            }
                            // The core always points straight at the player, replacing any aim set
                            // above.
                            if (aekroscore != null)
                            {
                                angle = AngleTo(position, player.positioncenter());
                            }
                        }
                        else
                        {
                            // Right wins over Left and Down over Up when both are held. Diagonals
                            // come from two held keys.
                            Vector2 iroll = new Vector2(0f, 0f);
                            if (player.input.Left() == input.hold)
                                iroll.X = -1;
                            if (player.input.Right() == input.hold)
                                iroll.X = 1;
                            if (player.input.Up() == input.hold)
                                iroll.Y = -1;
                            if (player.input.Down() == input.hold)
                                iroll.Y = 1;
                            // The beam turns toward the held direction by at most 0.015 rad per
                            // frame while charging and 0.008 after firing. WrapAngle makes it take
                            // the shorter way round, and it snaps onto the target once within one
                            // step.
                            if (iroll != Vector2.Zero)
                            {
                                float fuck = AngleTo(Vector2.Zero, iroll);
                                float me = .008f;
                                if (frame < egghurting)
                                    me = .015f;
                                float wtf = MathHelper.WrapAngle(fuck - angle);
                                if (Math.Abs(wtf) < me)
                                    angle = fuck;
                                else
                                    angle += Math.Sign(wtf) * me;
                            }
                        }
                    }
                    // The player-fired pose plays animation 85 on frame 1 and 84 on the firing
                    // frame.
                    if (aekroscore == null)
                    {
                        if (frame == 1)
                            player.SetPlayerAnim(85);
                        if (frame == egghurting)
                            player.SetPlayerAnim(84);
                        float uninstallhl3 = 1f;
                        if (step == Step.laser1)
                            uninstallhl3 = MathHelper.Clamp(frame / (float)egghurting, 0f, 1f);
                        // The body tilt follows the beam angle mirrored by facing. In laser1 the
                        // tilt grows from 0 to full over the charge; other steps apply it at full
                        // strength from the start.
                        player.angledraw = MathHelper.WrapAngle(angle + MathHelper.PiOver2 + MathHelper.PiOver2 * -player.direction) * uninstallhl3 * -player.direction;
                    }
                    // The firing phase. Width is percent times a flare that decays to 1: from 2
                    // over 20 frames in laser1, from 1.5 over 30 in laser2, from 1.5 over 40 in
                    // laser3. Example laser1, 10 frames in: 1 × lerp(2, 1, 0.5) = 1.5.
                    if (frame >= egghurting)
                    {

                        laserwidthtotal = percent * 1f;
                        if (step == Step.laser3)
                        {
                            laserwidthtotal *= MathHelper.Lerp(1.5f, 1f, MathHelper.Clamp((frame - egghurting) / 40f, 0f, 1f));
                            // A laser3 finishing blow makes the beam 1.5 times wider again and
                            // marks the Aekros as clashing. Its animation frame restarts on the
                            // firing frame.
                            if (isFinishingBlow)
                            {
                                laserwidthtotal *= 1.5f;
                                yourself.clashing = true;
                                if (frame == egghurting)
                                    yourself.frame = 0;
                            }
                        }
                        else if (step == Step.laser2)
                            laserwidthtotal *= MathHelper.Lerp(1.5f, 1f, MathHelper.Clamp((frame - egghurting) / 30f, 0f, 1f));
                        else
                            laserwidthtotal *= MathHelper.Lerp(2f, 1f, MathHelper.Clamp((frame - egghurting) / 20f, 0f, 1f));
                        if (step == Step.laser3 && frame >= egghurting && yourself != null)
                            yourself.drawOnTop = true;

                        // Thunder plays every 40 frames, stopping 40 frames before the step ends.
                        // laser3 adds flame every 15 frames and nuke4 every 30.
                        if (frame % 40 == 0 && frame < egghurting + distress - 40)
                            Sound.Play("lightning", 1f, -1f);
                        if (frame % 15 == 0 && step == Step.laser3)
                            Sound.Play("flame", .5f, RandUnit() * .5f - .5f);
                        if (frame % 30 == 0 && step == Step.laser3)
                            Sound.Play("nuke4", .5f, RandUnit() * .5f - .5f);
                        // Background intensity per step: 0.3, 0.5 and full. It decays again in the
                        // charge branch below.
                        if (step == Step.laser1)
                            bgpercent = .3f;
                        if (step == Step.laser2)
                            bgpercent = .5f;
                        if (step == Step.laser3)
                            bgpercent = 1f;
                        // From 4 frames into a non-finishing burn, the crack visual is scripted.
                        if (frame >= egghurting + 4 && !isFinishingBlow)
                        {
                            if (step == Step.laser1 && yourself != null)
                            {
                                // laser1: cracks are held at 0.99 until 10 frames in, then fade by
                                // 1/30 per frame down to a floor of 0.01.
                                if (frame <= egghurting + 10)
                                    yourself.crackpercent = .99f;
                                else
                                {
                                    yourself.crackpercent -= 1f / 30f;
                                    if (yourself.crackpercent < .01f)
                                        yourself.crackpercent = .01f;
                                }
                            }
                            // laser2: a value below 0.7, such as the 0.01 left by laser1, jumps to
                            // 2 and then falls 1/30 per frame to a floor of 1, reaching it in 30
                            // frames.
                            if (step == Step.laser2 && yourself != null)
                            {
                                if (yourself.crackpercent < .7f)
                                    yourself.crackpercent = 2f;
                                else
                                {
                                    yourself.crackpercent -= 1f / 30f;
                                    if (yourself.crackpercent < 1f)
                                        yourself.crackpercent = 1f;
                                }
                            }
                        }
                        // On the firing frame, overall sound volume is set to 0 for both variants.
                        // Only the player-fired version then picks a per-step song index and a
                        // value that shifts the last argument of the shutdown and thunder sounds:
                        // −0.5, −0.75 or −1.
                        if (frame == egghurting)
                        {
                            Sound.soundtotalvolume = 0f;
                            int song = 0;
                            float eat = -.5f;
                            if (aekroscore == null)
                            {
                                if (step == Step.laser1)
                                    Sound.Play("konthetlaser", 1f, 0f);
                                if (step == Step.laser2)
                                {
                                    song = 1;
                                    Sound.Play("konthetlaser", 1f, 0f);
                                    Sound.Play("konthetlaser", 1f, -.5f);
                                    eat = -.75f;
                                }
                                if (step == Step.laser3)
                                {
                                    song = 2;
                                    Sound.Play("konthetlaser", 1f, -.5f);
                                    Sound.Play("konthetlaser", 1f, -.8f);
                                    Sound.Play("nuke4", 1f, -1f);
                                    Sound.Play("nuke4", 1f, 0f);
                                    Sound.Play("bossexplode", 1f, -1f);
                                    Sound.PlayPreLoaded(sounds[0], .5f, 0f, false, Vector2.Zero, false, true);
                                    Sound.PlayPreLoaded(sounds[1], .5f, 0f, false, Vector2.Zero, false, true);
                                    Sound.PlayPreLoaded(sounds[2], .5f, -.5f, false, Vector2.Zero, false, true);
                                    if (isFinishingBlow)
                                        Sound.PlayPreLoaded(sounds[2], .5f, -1f, false, Vector2.Zero, false, true);
                                    // laser3 also calls RemoveFromBottom on the Aekros.
                                    eat = -1f;
                                    if (yourself != null)
                                        yourself.RemoveFromBottom();
                                }
                                Sound.Play("shutdown", 1f, eat + 1f);
                                Sound.Play("shutdown", 1f, eat);
                                Sound.Play("lightning", 1f, eat + 1f);
                                Sound.Play("lightning", 1f, eat);
                                Sound.Play("konthetlaser", 1, -1f);
                                Sound.PlayPreLoaded(sounds[song], .7f, 0f, false, Vector2.Zero, false, true);
                                // The screen flash grows with the step: 0.5 for 40, 0.7 for 50,
                                // and full for 90 in laser3.
                                if (step == Step.laser3)
                                    ScreenFlash(1, 90);
                                else if (step == Step.laser2)
                                    ScreenFlash(.7f, 50);
                                else
                                    ScreenFlash(.5f, 40);
                            }
                        }
                        // Destruction progress for a non-finishing laser3: (frame − 180 − 20) /
                        // 270. It is negative for the first 20 burn frames, reaches 1 at frame
                        // 470, and is about 1.04 on frame 481, the last one.
                        if (step == Step.laser3 && yourself != null && !isFinishingBlow)
                        {
                            yourself.destroypercent = (frame - egghurting - 20) / (float)(distress - 30);
                        }
                        // Shake strength is 10, except in a laser3 finishing blow, where it runs
                        // from 2 to 20 with the clamped button-press timer. Ground shake takes the
                        // same value.
                        int spookyscarymonsters = 10;
                        if (step == Step.laser3 && isFinishingBlow)
                            spookyscarymonsters = (int)MathHelper.Lerp(2f, 20f, MathHelper.Clamp(yourself.buttonpresstimer, 0f, 1f));
                        ShakeScreen(spookyscarymonsters, 60f);
                        groundshake = spookyscarymonsters;
                        // Sideways scatter of the hit points: 20, 80 or 160 units by step.
                        float beanbag = 20f;
                        if (step == Step.laser2)
                            beanbag = 80f;
                        if (step == Step.laser3)
                            beanbag = 160f;

                        if (!isFinishingBlow)
                        {
                            // Outside a finishing blow, 12 hit tests are made per frame at random
                            // points along the beam, each tagged "godlaser:1" in the collision
                            // info.
                            bool asd = step == Step.laser3 && yourself != null;
                            for (int asds = 0; asds < 12; ++asds)
                            {
                                // Normally points lie 0 to 1199 units along the beam with a radius
                                // of 50, and only points within 10 units of the screen are tested.
                                // In laser3 with the Aekros present, they range from −500 to 1999
                                // units, scatter 20 times wider, use radius 150, and are tested
                                // even off screen.
                                float throbbing = Main.rand.Next(0, 1200);
                                if (asd)
                                    throbbing = Main.rand.Next(-500, 2000);
                                float cult = RandUnit() * beanbag * (asd ? 20 : 1);
                                Vector2 fartbutt = position + AngleToVector(angle) * throbbing + AngleToVector(angle + MathHelper.PiOver2) * cult;
                                if (Main.OnScreen(fartbutt, 10) || asd)
                                {
                                    collisioninfo.Add("godlaser:1");
                                    CollisionRadiusEnemy(fartbutt, asd ? 150 : 50, 128, shotid, new int[1] { -1 }, true, 2, AngleToVector(angle), 1, true, null, typeof(Aekros));
                                }
                            }
                        }
                        // Every 10 frames the shot takes a fresh id, so the id passed to the hit
                        // tests changes on that cycle.
                        if (frame % 10 == 0)
                            shotid = NewShotID();
                    }
                    else
                    {
                        // While charging, leftover width and background intensity from the
                        // previous step fade by 10% and 15% per frame.
                        laserwidthtotal *= .9f;
                        bgpercent *= .85f;
                    }
                    // The Aekros health is scripted instead of taken from the hit tests. Caps only
                    // lower hitpoints and never raise them, and the floor of 1 keeps this code
                    // from killing it.
                    if (yourself != null && !isFinishingBlow)
                    {
                        // The comparison is strict, so the firing frame itself still counts as
                        // charge here.
                        bool kys = frame > egghurting;
                        int mewes = 0;
                        if (step == Step.laser1 && kys)
                            mewes = 1;
                        if (step == Step.laser2 && kys || step == Step.laser3 && !kys)
                            mewes = 2;
                        if (step == Step.laser3 && kys)
                            mewes = 3;
                        float notyours = 1f;
                        if (mewes == 1)
                            notyours = .9f;
                        if (mewes == 2)
                            notyours = .75f;
                        if (mewes == 3)
                            notyours = MathHelper.Lerp(.45f, -.7f, (frame - egghurting) / (float)distress);
                        // Cap levels: 90% of max during laser1's burn, 75% during laser2's burn
                        // and laser3's charge, and in laser3's burn a line from 45% down to −70%.
                        // That line hits 0 after about 39% of the burn (117 of 300 frames), after
                        // which the floor of 1 applies. A small random jitter is added to each
                        // cap.
                        int hopefully = (int)((notyours + RandUnit() * .03f) * yourself.hitpointmax);
                        if (yourself.hitpoints > hopefully && mewes != 0)
                            yourself.hitpoints = hopefully;
                        if (yourself.hitpoints < 1)
                            yourself.hitpoints = 1;
                        // Each time health falls past a combo threshold, the threshold drops by
                        // the drain and score is awarded. Example: max 10000, drain 0.1 gives
                        // (int)(2000) × 2 = 4000 per threshold. Several thresholds can be paid out
                        // on one frame.
                        while (yourself.bosscombothreshold > yourself.bosscombothresholddrain && (float)yourself.hitpoints / yourself.hitpointmax < yourself.bosscombothreshold)
                        {
                            yourself.bosscombothreshold -= yourself.bosscombothresholddrain;
                            Scoring.score += (int)(yourself.hitpointmax * yourself.bosscombothresholddrain * 2f) * 2;
                        }
                    }

                    // A laser step ends once frame passes charge plus burn. A laser3 finishing
                    // blow never leaves this way and stays in laser3.
                    if (frame > egghurting + distress)
                    {
                        if (!isFinishingBlow || step != Step.laser3)
                        {
                            frame = 0;
                            NextStep();
                        }
                    }
                }

                {
                    // Three width tiers for the beam, inner to outer. Each outer tier stays
                    // collapsed to the one inside it until its ring percent passes 0.75, then
                    // opens fully by 1.
                    float lol = 40f;
                    {
                        float lmao = 100f;
                        {
                            float rofl = 190f;
                            // Example: ring slot 1 at 0.875 gives clamp(3.5 − 3) = 0.5, so the
                            // middle tier is lerp(40, 100, 0.5) = 70. The outer tier lerps from
                            // that adjusted middle width, and all three are then scaled by the
                            // current beam width.
                            lmao = MathHelper.Lerp(lol, lmao, MathHelper.Clamp(player.aekrosringoverridepercent[1] * 4f - 3f, 0f, 1f));
                            rofl = MathHelper.Lerp(lmao, rofl, MathHelper.Clamp(player.aekrosringoverridepercent[0] * 4f - 3f, 0f, 1f));
                            lol *= laserwidthtotal;
                            lmao *= laserwidthtotal;
                            rofl *= laserwidthtotal;
                            {
                                // In laser2, segments 2 to 5 are pushed 50 units further out.
                                int lmfao = 0;
                                if (step == Step.laser2)
                                    lmfao = 50;
                                {
                                    // Each of the four laser particles gets a new 16-vertex array,
                                    // twice the 8 segments set below. The segments are set at
                                    // distances 10, 70, 90, 150, 200, 260, then the far pair at
                                    // 1024 and 1124, using the inner, middle and outer widths from
                                    // near to far.
                                    int stfu = 8;
                                    laser[0].vertices = new VertexPositionColorTexture[stfu * 2];
                                    laser[1].vertices = new VertexPositionColorTexture[stfu * 2];
                                    laser[2].vertices = new VertexPositionColorTexture[stfu * 2];
                                    laser[3].vertices = new VertexPositionColorTexture[stfu * 2];
                                    LaserSegment(0, 10f, lol / 2f);
                                    LaserSegment(1, 70f, lol);
                                    LaserSegment(2, 90 + lmfao, lol);
                                    LaserSegment(3, 150 + lmfao, lmao);
                                    LaserSegment(4, 200 + lmfao, lmao);
                                    LaserSegment(5, 260 + lmfao, rofl);
                                    {
                                        // During a laser3 finishing blow the far pair moves out to
                                        // 2000 and 2100.
                                        int wtf = 1024;
                                        if (isFinishingBlow && step == Step.laser3)
                                            wtf = 2000;
                                        LaserSegment(6, wtf, rofl);
                                        LaserSegment(7, wtf + 100, rofl);
                                        {
                                            // Sparkle thresholds: distances up to 120 use the
                                            // inner width, over 120 the middle, and over 230 the
                                            // outer.
                                            float bruh = 120f;
                                            {
                                                float no = 230f;
                                                {
                                                    // Sparkles spawned per frame: 2 in laser1, 3 in
                                                    // laser2 and 6 otherwise.
                                                    int please = 6;
                                                    if (step == Step.laser2)
                                                        please = 3;
                                                    if (step == Step.laser1)
                                                        please = 2;
                                                    {
                                                        // Sparkle color cycles magenta, green, blue by frame
                                                        // modulo 3.
                                                        Color two = Color.White;
                                                        if (frame % 3 == 0)
                                                            two = Color.Magenta;
                                                        else if (frame % 3 == 1)
                                                            two = new Color(0, 255, 0);
                                                        else
                                                            two = Color.Blue;
                                                        {
                                                            {
                                                                {
                                                                    {
                                                                        {
                                                                            for (int twothousand = 0; twothousand < please; ++twothousand)
                                                                            {
                                                                                // Distance along the beam is 20 to 999. It is
                                                                                // measured from the player's center in both
                                                                                // variants.
                                                                                float sixteen = rand.Next(20, 1000);
                                                                                float guys = lol;
                                                                                if (sixteen > bruh)
                                                                                    guys = lmao;
                                                                                if (sixteen > no)
                                                                                    guys = rofl;
                                                                                // In a laser3 finishing blow, sparkle size shrinks
                                                                                // to between 20% and 100% with the button-press
                                                                                // timer.
                                                                                if (step == Step.laser3 && isFinishingBlow)
                                                                                    guys *= MathHelper.Lerp(.2f, 1, MathHelper.Clamp(yourself.buttonpresstimer, 0f, 1f));
                                                                                Vector2 lord = player.positioncenter() + AngleToVector(angle) * sixteen;
                                                                                // Only the first two sparkles each frame also leave
                                                                                // a streak, and only when on screen within
                                                                                // brickheight.
                                                                                if (twothousand < 2 && Main.OnScreen(lord, brickheight))
                                                                                    new Particle(lord, Vector2.Zero, 3, 1f, 3f, two, Color.TransparentWhite, 0f, 15, new Vector2(1f + RandUnit() * 1.1f, 0f), new Vector2(0.5f + RandUnit() * 0.1f, guys / 30f), angle).wrap = false;
                                                                                lord = player.positioncenter() + AngleToVector(angle) * sixteen;
                                                                                if (Main.OnScreen(lord, brickheight))
                                                                                {
                                                                                    Vector2 gay = AngleToVector(RandAngle()) * (guys + 20f);
                                                                                    new Particle(lord + gay * 0.7f, AngleToVector(angle) * (float)rand.NextDouble() * guys * -0.5f + gay * 0.3f / 10f, 4, laserwidthtotal, guys / 50f, Color.White, two, 0f, 10, new Vector2(1f, 0.3f), new Vector2(guys / 30f, 0f), angle).wrap = false;
                                                                                }
                                                                            }
                                                                            // The destroy step does all its work on a single
                                                                            // frame. Health bars are cleared, enemy shots
                                                                            // deleted, and the Aekros's second form started. The
                                                                            // player's state is reset and a burst, flash and
                                                                            // sounds play. The step is then set to end, so the
                                                                            // end block below runs in this same update.
                                                                            if (step == Step.destroy)
                                                                            {
                                                                                if (yourself != null)
                                                                                {
                                                                                    for (int i = 0; i < Enemy.healthbardisplay.Length; i++)
                                                                                        Enemy.healthbardisplay[i] = null;
                                                                                    yourself.healthbarrow = -1;
                                                                                    foreach (EnemyShot shot in enemyshots)
                                                                                        shot.delete = true;
                                                                                    yourself.SecondFormActivate();
                                                                                }
                                                                                zoomtarget = 1f;
                                                                                zoomspeed = .01f;
                                                                                // Only Mission mode refills the player's health.
                                                                                // Stun and invincibility are cleared in every mode.
                                                                                if (gamemode == GameMode.Mission)
                                                                                    player.hitpoints = player.GetMaxHP();
                                                                                player.stunframes = 0;
                                                                                player.invincibilityframes = 0;
                                                                                player.stunpar = 0;
                                                                                player.stuntype = -1;
                                                                                foreach (Particle3D part in tentacles)
                                                                                    part.delete = true;
                                                                                player.yspeed = 0;
                                                                                // Three colored bursts of 25 particles, each spawned
                                                                                // at two speeds, for 150 particles. The bursts are
                                                                                // turned 120° apart, and each is squashed to 30% on
                                                                                // x before turning.
                                                                                int numparticle = 25;
                                                                                float angle128 = RandAngle();
                                                                                for (int q = 0; q < 3; q++)
                                                                                {
                                                                                    Color kys;
                                                                                    if (q == 0)
                                                                                        kys = Color.Magenta;
                                                                                    else if (q == 1)
                                                                                        kys = new Color(0, 255, 0);
                                                                                    else
                                                                                        kys = new Color(0, 0, 255);
                                                                                    float angmente = q * MathHelper.Pi * 2f / 3f;
                                                                                    for (int i = 0; i < numparticle; ++i)
                                                                                    {
                                                                                        Vector2 boreas = AngleToVector(i * MathHelper.Pi * 2f / numparticle + angle128) * (3f + (float)rand.NextDouble() / 2f);
                                                                                        boreas.X = boreas.X * 0.3f;
                                                                                        new Particle(player.positioncenter(), RotateVectorAroundPoint(boreas, Vector2.Zero, angmente), 2, 10f, 15f, Color.White, kys, 0f, rand.Next(120, 180), new Vector2(1f, 0.2f), new Vector2(0.7f, 0f), Main.AngleTo(Vector2.Zero, boreas));
                                                                                        new Particle(player.positioncenter(), RotateVectorAroundPoint(boreas * 3f, Vector2.Zero, angmente), 2, 10f, 15f, Color.White, kys, 0f, rand.Next(30, brickheight), new Vector2(1f, 0.2f), new Vector2(0.7f, 0f), Main.AngleTo(Vector2.Zero, boreas));
                                                                                    }
                                                                                }
                                                                                Main.ScreenFlash(1f, 30);
                                                                                new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50f, 50f, new Color(1f, 1f, 0f, .5f), Microsoft.Xna.Framework.Graphics.Color.TransparentWhite, 0f, 120, 4).FullScreenParticle();
                                                                                Sound.Play("lightning", 1f, -1f);
                                                                                Sound.Play("flame", 1f, -1f);
                                                                                Sound.Play("demondeath", 1f, 0f);
                                                                                Sound.Play("demondeath", 1f, -1f);
                                                                                Sound.Play("sun", 1f, 1f);
                                                                                Sound.Play("sun", 1f, 0f);
                                                                                silhouettepercent = 0f;
                                                                                hixantpercent = 0f;
                                                                                // Setting end here also stops the hover block at the
                                                                                // top from running on later frames. Beam width,
                                                                                // background and all three ring percents are zeroed
                                                                                // with it.
                                                                                step = Step.end;
                                                                                frame = 0;
                                                                                laserwidthtotal = 0f;
                                                                                bgpercent = 0f;
                                                                                for (int i = 0; i < 3; i++)
                                                                                    player.aekrosringoverridepercent[i] = 0f;
                                                                                // Every living enemy except Aekros is killed
                                                                                // outright.
                                                                                foreach (Enemy enemy in enemies)
                                                                                {
                                                                                    if (!enemy.dead && !(enemy is Aekros))
                                                                                    {
                                                                                        enemy.hitpoints = 0;
                                                                                        enemy.Death();
                                                                                    }
                                                                                }
                                                                                player.SetPlayerAnim(0);
                                                                            }
                                                                            // The flag is raised on each frame the Aekros is
                                                                            // found. The end block lowers it.
                                                                            if (yourself != null)
                                                                                Enemy.hixantExists = true;
                                                                            // Outside Mission mode, ending clears the player's
                                                                            // three weapon slots and turns off `allaekrosrings`.
                                                                            if (step == Step.end)
                                                                            {
                                                                                if (gamemode != GameMode.Mission)
                                                                                {
                                                                                    for (int nyanerfsquick = 0; nyanerfsquick < 3; ++nyanerfsquick)
                                                                                        player.SetPlayerWeapon(nyanerfsquick, -1, -1);
                                                                                    player.allaekrosrings = false;
                                                                                }
                                                                                Enemy.hixantExists = false;
                                                                                percent = 1f;
                                                                                // Percent was just set to 1, so reaching the end
                                                                                // step always deletes the shot in the same update.
                                                                                if (percent >= 1f)
                                                                                    delete = true;
                                                                            }
                                                                            // While the attack lasts, every living
                                                                            // GehligrukaiShield is killed each frame.
                                                                            if (step != Step.end)
                                                                            {
                                                                                for (int i = 0; i < enemies.Count(); i++)
                                                                                {
                                                                                    if (enemies[i] is GehligrukaiShield && !enemies[i].dead)
                                                                                    {
                                                                                        enemies[i].hitpoints = 0;
                                                                                        enemies[i].Death();
                                                                                    }
                                                                                }
                                                                                // Non-Aekros enemies within 250 units (squared
                                                                                // 62500) are shoved away by 100 / max(distance − 50,
                                                                                // 1). At 150 units that is 1 per frame, at 60 units
                                                                                // 10, and at 51 or closer 100.
                                                                                for (int i = 0; i < enemies.Count(); i++)
                                                                                {
                                                                                    if (!(enemies[i] is Aekros) && DistanceSq(enemies[i].position, player.positioncenter()) < 62500)
                                                                                        enemies[i].position += AngleToVector(AngleTo(player.positioncenter(), enemies[i].position)) * (100f / Math.Max(Distance(player.positioncenter(), enemies[i].position) - 50f, 1f));
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }

                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }
    }
}
