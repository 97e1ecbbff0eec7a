/*
 * Summons a floating weapon that drifts on an ellipse above the player, eases in over a spawn
 * phase, and then plays an attack pattern chosen by its type: a bow shot, an axe or sword swing, a
 * pike dash, or a plain hover. Init merges duplicates: a new weapon whose type already has a live
 * instance deletes itself and gives the existing one 20 frames of Attack calls. Each Update drives
 * the attack from attacktimer, which decays toward zero. Damage applies only while attacktimer is
 * high, and when it runs out the weapon fades unless the player still holds a matching weapon
 * slot.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main
    {
        #region Exchikkalibur Weapon
        public partial class ExchikkaliburWeapon : PlayerShot
        {
            /// <summary>
            /// Weapon kind after the Fire offset is folded out; it selects the attack pattern, the
            /// damage and the orbit speed.
            /// </summary>
            public WType type;
            /// <summary>
            /// Set equal to type; compared against other instances in Init and against the player's
            /// weapon slots when the swing ends.
            /// </summary>
            public WType internaltype;
            public GraphicType gtype;
            Vector2 shootvector;
            int direction;
            public Player player;
            float percent = 0;
            /// <summary>
            /// frame drives the orbit angle in GetPosition and the parity of the trail particles,
            /// and it keeps counting while fading.
            /// </summary>
            int frame = 0, soundframe = 0;
            /// <summary>
            /// Attack progress: 1 at the start of a swing, lowered by 0.025 a frame and clamped at
            /// 0; it gates damage and sounds, and sets how far the weapon strays from its hover
            /// point.
            /// </summary>
            public float attacktimer = 0;
            /// <summary>
            /// Frames left during which Attack is called again, once per Update.
            /// </summary>
            int attackdelay = 0;
            public bool deleting = false;
            /// <summary>
            /// Bow draw countdown from 1; while it is positive it pins attacktimer at 0.8.
            /// </summary>
            float bowdelay = 0;
            /// <summary>
            /// Axe: set to 1 when the first crash restarts the swing, which prevents a second
            /// restart.
            /// </summary>
            public int swingnum = 0;
            /// <summary>
            /// Spawn fade: rises from 0 to 1 while the weapon eases in, and falls back to 0 while
            /// deleting.
            /// </summary>
            public float spawntime = 0;
            /// <summary>
            /// While positive the attack is held at rest, with attacktimer and attackdelay zeroed
            /// each frame.
            /// </summary>
            public int blocktime = 0;
            public bool willRandomize = false;

            public ExchikkaliburWeapon(Player p, WType Type)
            {
                // Type values from 5 up are Fire variants of the first five types, e.g. 6 becomes
                // type 1 with Fire graphics; the weapon-slot check at the end of Update uses the
                // same mod-5 mapping.
                if ((int)Type >= 5)
                {
                    Type = (WType)((int)Type - 5);
                    gtype = GraphicType.Fire;
                }
                player = p;
                type = Type;
                internaltype = type;
                radius = 10;
                damage = 0;
                shootvector = AngleToVector(p.shootangle);
                direction = p.direction;
                deletewhenoffscreen = false;
                piercebarriers = true;

                originalshottypes = new int[] { 23 };

                // Savant initialises immediately on construction; for other players Init is not
                // called here.
                if (player is Savant)
                {
                    Init();
                }
            }

            public override void Init()
            {
                base.Init();

                // Start at the hover point so the spawn ease-in begins in place.
                position = GetPosition();
                // Only one live instance per internaltype. If another one exists and is not
                // deleting, this one marks itself for deletion and hands that instance 20 frames
                // of Attack calls instead.
                for (int i = 0; i < playershots.Count(); i++)
                {
                    if (playershots[i] is ExchikkaliburWeapon)
                        if (playershots[i] != this && (playershots[i] as ExchikkaliburWeapon).internaltype == type)
                            if (!(playershots[i] as ExchikkaliburWeapon).deleting)
                            {
                                delete = true;
                                deleting = true;
                                (playershots[i] as ExchikkaliburWeapon).attackdelay = 20;
                                (playershots[i] as ExchikkaliburWeapon).Attack();
                                return;
                            }
                }
                // No duplicate was found, so this instance attacks itself.
                attackdelay = 20;
                Attack();
            }

            public Vector2 GetPosition()
            {
                // Offset on a 100 by 40 ellipse whose angle advances with frame. Heavier types
                // turn more slowly because the divisor is 30 + 3·type: 30 for type 0, 42 for type
                // 4.
                Vector2 pos = AngleToVector((float)frame / (30 + (int)type * 3) + MathHelper.ToRadians(90)) * new Vector2(100, 40);
                // The hover point is 60 units above the player's center. As attacktimer rises the
                // ellipse offset shrinks, reaching that exact point at 1 and the full ellipse at
                // 0.
                return player.positioncenter() + new Vector2(0, -60) + pos * (1 - attacktimer);
            }

            public override void Update()
            {
                timer = 300;
                frame++;
                soundframe++;
                // Fading out: at 0.025 a frame, a fully spawned weapon (spawntime 1) takes 40
                // frames to reach 0 and be deleted.
                if (deleting)
                {
                    spawntime -= .025f;
                    if (spawntime <= 0)
                        delete = true;
                }
                else if (frame > 1)
                {
                    // Blocked: hold the attack at rest and leave early. After the block, blocktime
                    // keeps decrementing below 0; only values above 0 are tested here.
                    if (blocktime > 0)
                    {
                        attacktimer = 0;
                        attackdelay = 0;
                        blocktime--;
                        return;
                    }
                    blocktime--;
                    // Spawn phase: position eases toward the hover point with weight spawntime/10,
                    // so movement starts still and speeds up.
                    if (spawntime < 1)
                    {
                        // Only the first spawn frame plays the appearance sounds and discards
                        // queued Attack calls.
                        if (spawntime == 0)
                        {
                            Sound.Play("drill", 1, 1f, true, position);
                            Sound.Play("bow", 1, -1f, true, position);
                            attackdelay = 0;
                        }
                        // Normal graphics take about 40 frames to spawn; Gold and Shadow step by
                        // 0.1 and take about 10.
                        if (gtype != GraphicType.Gold && gtype != GraphicType.Shadow)
                            spawntime += 0.025f;
                        else
                            spawntime += 0.1f;


                        position = position + (GetPosition() - position) / 10 * spawntime;
                        return;
                    }
                    // Clamp, since the spawn increments can overshoot past 1.
                    spawntime = 1;

                    if (attackdelay > 0)
                    {
                        attackdelay--;
                        Attack();
                    }

                    // Damage applies only from attacktimer 1 down to 0.4, about 24 frames at 0.025
                    // a frame. Sword and Lance deal 20, Axe and Pike 30, and Bow deals no contact
                    // damage.
                    if (attacktimer >= .4f)
                    {
                        damage = 20;
                        knockback = 2;

                        if (type == WType.Axe || type == WType.Pike)
                            damage = 30;
                        if (type == WType.Bow)
                        {
                            damage = 0;
                            knockback = 0;
                        }
                    }
                    else
                    {
                        damage = 0;
                        knockback = 0;
                    }

                    base.Update();

                    // attacktimer equals exactly 1 only on a frame where it was just set to 1, so
                    // these sounds play once per swing start.
                    if (attacktimer == 1)
                    {
                        if (type == WType.Sword)
                            Sound.Play("shing", 0.7f, 1f, true, position);
                        if (type == WType.Lance)
                            Sound.Play("swosh", 0.7f, 1f, true, position);

                        if (type == WType.Axe || type == WType.Pike)
                            Sound.Play("shing", 0.7f, .5f, true, position);
                        if (type == WType.Pike)
                            Sound.Play("laser5", 0.7f, .7f, true, position);
                    }

                    // Bow: the draw holds attacktimer at 0.8 for about 12 frames (1 reduced by
                    // 6/72 a frame). Then it spawns an arrow moving at 9 times the aim vector and
                    // plays the release sounds.
                    if (type == WType.Bow)
                    {
                        if (attacktimer == 1)
                        {
                            bowdelay = 1;
                        }

                        if (bowdelay > 0)
                        {
                            attacktimer = .8f;
                            bowdelay -= 6f / 72;
                            if (bowdelay <= 0)
                            {
                                ExchikkaliburArrow arrow = new ExchikkaliburArrow(player, position, shootvector * 9);
                                arrow.graphictype = gtype;
                                arrow.Init();
                                arrow.position = position;
                                arrow.angle = AngleTo(Vector2.Zero, shootvector);
                                Sound.Play("bow", 0.7f, -1f, true, position);
                                Sound.Play("harshlaser", 0.7f, 0f, true, position);
                            }
                        }
                        speed = Vector2.Zero;
                        // With attacktimer pinned at 0.8, the bow drifts only 2% of the remaining
                        // distance home per frame while drawing.
                        position = position + (GetPosition() - position) / 10 * (1 - attacktimer);
                    }
                    else if (type == WType.Axe || type == WType.Sword)
                    {
                        // ea maps attacktimer 1 to 0.5 onto 1 to 0 for the strike; below 0.5 it
                        // turns negative and the weapon recovers.
                        float ea = attacktimer * 2 - 1;
                        if (ea > 0)
                        {
                            Vector2 pos2;
                            if (type == WType.Axe)
                            {
                                speed = Vector2.Zero;
                                // Axe: the angle offset sweeps with ea, mirrored by direction, and
                                // the reach grows from 200 at ea 1 to 400 at ea 0. The weapon
                                // closes a fifth of the gap each frame.
                                float v = MathHelper.Lerp(ea - .4f, 1f, ea) * -3 * direction;

                                pos2 = AngleToVector(v + AngleTo(Vector2.Zero, shootvector)) * (400 - ea * 200);
                                position = position + (GetPosition() + pos2 - position) / 5;
                            }
                            else
                            {
                                // Sword: the sweep runs from +1 to -1 radian (times direction) as
                                // ea falls. Reach is 200 at both ends and 400 in the middle
                                // through sin(ea·π), and the weapon is driven by speed rather than
                                // by placement.
                                float v = (ea - .5f) * 2 * direction;
                                pos2 = AngleToVector(v + AngleTo(Vector2.Zero, shootvector)) * (200 + 200 * (float)Math.Sin(ea * Math.PI));

                                if (attacktimer == 1)
                                {
                                    speed = Vector2.Zero;
                                }
                                else
                                {
                                    speed = (GetPosition() + pos2 - position) / 8;
                                }

                                // Pull the facing target 80% toward the aim vector so the blade
                                // mostly points where the player shoots, not outward from the
                                // player.
                                pos2 = Vector2.Lerp(pos2, shootvector, 0.8f);
                            }

                            // Turn by a fifth of the remaining wrapped angle each frame.
                            angle += MathHelper.WrapAngle(AngleTo(Vector2.Zero, pos2) - angle) / 5;
                        }
                        else
                        {
                            // ea is now attacktimer·2, so the weight 1-ea returns the weapon home
                            // slowly at 0.5 and fully at 0.
                            ea++;
                            position = position + (GetPosition() - position) / 10 * (1 - ea);
                            speed = speed * MathHelper.Lerp(0.9f, 1f, attacktimer);
                        }
                    }
                    else if (type == WType.Pike)
                    {
                        // Pike thrust frame: burst particles, then step the weapon along its speed
                        // up to 1000 times in this one frame. Each step draws a laser segment, and
                        // the loop stops when the weapon leaves the level area or collidedid gets
                        // set.
                        if (attacktimer == 1)
                        {
                            ShakeScreen(20, 10);
                            for (int i = 0; i < 20; i++)
                            {
                                Color paco;
                                if (gtype == GraphicType.Gold)
                                    paco = new Color(1, 1, (float)rand.NextDouble());
                                else
                                    paco = new Color((float)rand.NextDouble(), (float)rand.NextDouble(), 1);
                                new Particle(position + AngleToVector(angle) * RandUnit() * 60, AngleToVector(angle + RandUnit() / 2) * (float)rand.NextDouble() * -6, 2, 2, 0, Color.White, paco, 0, rand.Next(10, 30));
                            }

                            collidedid = null;
                            for (int i = 0; OnLevel(position, 100) && collidedid == null && i < 1000; i++)
                            {
                                ParticleSp sp = new ParticleSp(ParticleSpType.Laser);
                                sp.position = position;
                                sp.deletetime = 20;
                                sp.endparticle = false;
                                sp.particlepercent = 0;
                                sp.customlasercolor = true;
                                sp.laserwidth = 2;
                                if (gtype == GraphicType.Gold)
                                    sp.colortarget = new Color(1f, 1f, 0);
                                else
                                    sp.colortarget = new Color(0f, 0f, 1f);

                                // At attacktimer 1 the lerp gives 1, so the dash keeps its full
                                // speed through every step.
                                speed = speed * MathHelper.Lerp(0.9f, 1f, attacktimer);
                                position += speed;
                                DoCollision();
                                sp.position2 = position;
                            }
                        }
                        else
                        {
                            position = position + (GetPosition() - position) / 10 * (1 - attacktimer);
                            speed = speed * MathHelper.Lerp(0.8f, 1f, attacktimer);
                        }
                    }
                    else
                    {
                        position = position + (GetPosition() - position) / 10 * (1 - attacktimer);
                        speed = speed * MathHelper.Lerp(0.9f, 1f, attacktimer);
                    }
                    // Hits are tested at five points along the blade angle, 20 units apart
                    // (offsets -40 to +40). A full hit by a non-bow weapon adds a 3-frame freeze.
                    if (damage > 0)
                    {
                        for (int i = -2; i <= 2; i++)
                        {
                            collisioninfo.Add("slice:1");
                            if (CollisionRadiusEnemy(position + Main.AngleToVector(angle) * i * 20, radius, damage, shotid, originalshottypes, piercedefense, knockback, knockbackdirection, hitintensity, hitdistort) == DamageRet.HitFull && type != WType.Bow && damage > 0)
                            {
                                Sound.Play("shing", 1, 0f, true, position);
                                Main.FreezeForFrames(3);
                            }
                            // Trail particles alternate points from frame to frame; the Axe gets
                            // every point and the Pike gets none.
                            if ((frame + i + 10) % 2 == 0 || type == WType.Axe)
                            {
                                if (type != WType.Pike)
                                {
                                    float ang = angle;
                                    // Sword and Axe trail particles are turned a quarter turn from
                                    // the blade.
                                    if (type == WType.Sword || type == WType.Axe)
                                        ang += (float)Math.PI / 2;

                                    if (gtype == GraphicType.Gold)
                                        new Particle(position + Main.RotateVectorAroundPoint(new Vector2(RandUnit() * 30, RandUnit() * 10) + Main.AngleToVector(angle) * i * 20, Vector2.Zero, angle), Vector2.Zero, 5, .5f, 0, Color.White, Color.Yellow, 0, 10, new Vector2(1, 0f), new Vector2(1, 1), ang, 3);
                                    else
                                        new Particle(position + Main.RotateVectorAroundPoint(new Vector2(RandUnit() * 30, RandUnit() * 10) + Main.AngleToVector(angle) * i * 20, Vector2.Zero, angle), Vector2.Zero, 5, .5f, 0, Color.White, Color.Blue, 0, 10, new Vector2(1, 0f), new Vector2(1, 1), ang, 3);
                                }
                            }
                        }
                    }
                    float oldatt = attacktimer;
                    // A swing lasts 40 frames from 1 to 0. Savant gets back 1/(10·(1-type/4)+300)
                    // each frame: 1/310 for type 0 and 1/300 for type 4, which stretches the swing
                    // to about 46 frames.
                    attacktimer -= .025f;

                    if (player is Savant)
                    {
                        attacktimer += (float)(1f / ((1 - ((int)type / 4f)) * 10 + 300));
                    }

                    if (attacktimer < 0)
                        attacktimer = 0;

                    // The Axe crossing 0.5 is the impact, with a shake and a crash sound. The
                    // first impact restarts the swing at 1 for a second blow.
                    if (oldatt > 0.5f && attacktimer <= .5f && type == WType.Axe)
                    {
                        ShakeScreen(20, 10);
                        Sound.Play("crash", .5f, 0, true, position);

                        if (swingnum == 0)
                        {
                            swingnum = 1;
                            attacktimer = 1;
                        }
                    }

                    // Drift the angle toward 0 degrees for direction 1 or 180 for -1. The
                    // (1-attacktimer)^4 factor keeps this near zero during a swing.
                    angle += MathHelper.WrapAngle(MathHelper.ToRadians(90 - player.direction * 90) - angle) * (float)Math.Pow(1 - attacktimer, 4) * .02f;

                    // Swing over: fade out unless one of the player's three weapon slots still
                    // holds Exchikkalibur with a weaponmod whose value mod 5 equals internaltype.
                    // A dead player always fades.
                    if (attacktimer <= 0)
                    {
                        deleting = true;

                        for (int i = 0; i < 3; i++)
                        {
                            if (player.weapon[i] == (int)Main.WType.Exchikkalibur && player.weaponmod[i] % 5 == (int)internaltype)
                            {
                                deleting = false;
                            }
                        }
                        if (!player.alive)
                            deleting = true;
                    }

                }
                willRandomize = false;
                // Gold and Shadow run one extra Update every third frame, four updates per three
                // frames. The nested call increments frame first, so its own check fails and the
                // recursion stops after one level.
                if (gtype == GraphicType.Gold || gtype == GraphicType.Shadow)
                {
                    if (frame % 3 == 0)
                    {
                        Update();
                    }
                }
            }
        }
        #endregion
    }
}
