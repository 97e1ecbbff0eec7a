/*
 * Defines three lightning shots and the Tasbeht enemy. KrijylBoltWarning counts frames. At its
 * delay it draws a full-height white laser as a warning. After the warning time it spawns a
 * full-height KrijylBolt that takes over its control flag and shot ids, then marks itself for
 * deletion. KrijylElectrocuteMetalBlock flashes lightning around a rectangle and hurts the player
 * there during its first ten frames. KrijylBolt moves in a straight line to a target over a fixed
 * number of frames, dragging six lightning strands with it. Tasbeht eases toward a stored height,
 * bobs, and on some deaths turns intangible for a while instead of dying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
public partial class Main : Microsoft.Xna.Framework.Game
{

public partial class KrijylBoltWarning : EnemyShot
{

    /// <summary>
    /// Only X is set here, so the warning works on a whole column; delay and warningtime are both
    /// counted in Update frames.
    /// </summary>
    public KrijylBoltWarning(int X, int Delay, int WarningTime, Enemy Owner)
    {
        reflectable = false;
        unbreakable = true;
        piercing = true;

        owner = Owner;
        position.X = X;
        delay = Delay;
        warningtime = WarningTime;

        Init();
    }

    public override void Update()
    {
        // For example, with delay 30 and warningtime 40, the beam appears on frame 30 and the bolt
        // spawns on frame 71, the first frame where timer is greater than 70.
        timer++;

        if(timer == delay)
        {
            Sound.Play("shot0", 1, 0, true, position);
            Sound.Play("shot0", 1, -1, true, position);

            //Find the first busted block
            int scany = 0;
            // Both scans stop at playheight, so a column that is solid or open all the way down
            // still ends the loop. The scany they find is not used afterwards.
            while(TerrainCheckCamera(new Vector2(position.X, scany)) && scany < playheight)
            {
                scany++;
            }
            
            //Find the last busted block if the first busted block happened on the level's top
            while(!TerrainCheckCamera(new Vector2(position.X, scany)) && scany < playheight)
            {
                scany++;
            }

            //Laser

            ParticleSp warningbeam = new ParticleSp(ParticleSpType.Laser);
            // The beam always spans the full height from 0 to playheight, whatever terrain lies in
            // the column.
            warningbeam.position = new Vector2(position.X, 0);
            warningbeam.position2 = new Vector2(position.X, playheight);
            warningbeam.wrap = false;
            warningbeam.particlepercent = 0;
            // The beam lives 15 frames longer than the warning wait, so it is still visible when
            // the bolt appears.
            warningbeam.deletetime = warningtime + 15;
            warningbeam.customlasercolor = true;
            warningbeam.colortarget = new Color((byte)255, (byte)255, (byte)255);
        }

        // This is a strict greater-than, so the bolt spawns one frame after delay + warningtime;
        // setting delete right after is what keeps it from spawning again.
        if(timer > delay + warningtime)
        {
            Sound.Play("lightning", 0.3f, 1, true, new Vector2(position.X, screenheight/2 + cameray));

            //Spawn bolt, delete self

            //Find the first busted block
            int scany = 0;
            while(TerrainCheckCamera(new Vector2(position.X, scany)) && scany < playheight)
            {
                scany++;
            }
            
            //Find the last busted block if the first busted block happened on the level's top
            while(!TerrainCheckCamera(new Vector2(position.X, scany)) && scany < playheight)
            {
                scany++;
            }

            //Laser
            KrijylBolt bolt = new KrijylBolt(new Vector2(position.X, 0), new Vector2(position.X, playheight), 20, true, true, true, owner);
            // These copies make a player-controlled warning produce a bolt that hits enemies under
            // the same shot identity, rather than hitting the player.
            bolt.isPlayerControlled = isPlayerControlled;
            bolt.shotid = shotid;
            bolt.shottypes = shottypes;
            delete = true;
        }

        base.Update();
    }

}

/// <summary>
/// Lives for 21 updates. It flashes lightning around the block's edges and deals contact damage to
/// the player only early on.
/// </summary>
public class KrijylElectrocuteMetalBlock : EnemyShot
{

    /// <summary>
    /// Frames since creation; it sets the flash rate, the damage window and the lifetime.
    /// </summary>
    private int electrocutetimer;
    /// <summary>
    /// Kept without the camera offset; the offset is added to a fresh copy each frame, so it never
    /// builds up.
    /// </summary>
    private Rectangle rect;
    public KrijylElectrocuteMetalBlock(Rectangle Rect, Enemy Owner)
    {
        owner = Owner;
        rect = Rect;

        Init();
    }

    public override void Update()
    {
        Rectangle blockrect = new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
        blockrect.X += camera;

        // Flashes on even frames only: frames 0, 2, …, 20 give 11 rounds of four strands.
        if(electrocutetimer % 2 == 0)
        {
            LightningLine(new Vector2(blockrect.Left, blockrect.Top), new Vector2(blockrect.Right, blockrect.Top));
            LightningLine(new Vector2(blockrect.Left, blockrect.Bottom), new Vector2(blockrect.Right, blockrect.Bottom));
            LightningLine(new Vector2(blockrect.Left, blockrect.Top), new Vector2(blockrect.Left, blockrect.Bottom));
            LightningLine(new Vector2(blockrect.Right, blockrect.Top), new Vector2(blockrect.Right, blockrect.Bottom));
        }

        // The hitbox grows 5 pixels upward, so something resting on the block's top edge is caught
        // too.
        blockrect.Y -= 5;
        blockrect.Height += 5;
            
        // Damage 15 is checked only while the timer is 0–9; later frames are visual only.
        if(electrocutetimer < 10)CollisionAABBPlayer(blockrect, 15, owner);
            
        electrocutetimer++;
        // The timer reaches 21 on the 21st update, and that update sets delete.
        if(electrocutetimer > 20)delete = true;
    }

    /// <summary>
    /// Spawns one 15-frame strand between the two points, with both ends given a random drift.
    /// </summary>
    private void LightningLine(Vector2 pos1, Vector2 pos2)
    {
        ParticleSp strand = new ParticleSp(ParticleSpType.Lightning);
        strand.position = pos1;
        strand.position2 = pos2;
        strand.speed = AngleToVector(RandAngle()) * RandUnit() * 1;
        strand.speed2 = AngleToVector(RandAngle()) * RandUnit() * 1;
        strand.laserwidth = 2;
        strand.frame = rand.Next(0, 1000);
        strand.wrap = false;
        strand.deletetime = 15;
        // The colour is cyan 1/3 of the time, blue 1/3 (half of the remaining 2/3), and black 1/3.
        if(rand.Next(0, 3) == 0)
        {
            strand.colortarget = new Color((byte)0, (byte)255, (byte)255);
        }
        else
        if(rand.Next(0, 2) == 0)
        {
            strand.colortarget = new Color((byte)0, (byte)0, (byte)255);
        }
        else
        {
            strand.colortarget = new Color((byte)0, (byte)0, (byte)0);
        }
    }

}
/// <summary>
/// A moving bolt with six lightning strands. The strand heads follow it fully and the tails lag
/// behind; without noball, three strands instead orbit as a ball.
/// </summary>
public class KrijylBolt : EnemyShot
{

    /// <summary>
    /// Created once in the constructor, moved in every Update, and set to fade in Delete.
    /// </summary>
    private List<ParticleSp> lightnings;
    /// <summary>
    /// Equals the travel time, so the bolt is deleted right after reaching its target.
    /// </summary>
    private int maxtime;
    private int frame;
    private bool pierce;
    private bool collision;
    private Rectangle rect;
    /// <summary>
    /// Used only for hits on the player; hits on enemies use reflectdamage.
    /// </summary>
    public int damage = 20;
    private bool noball;

    public KrijylBolt(Vector2 Position, Vector2 Targetposition, int time, bool Pierce, bool Collision, bool noball, Enemy Owner)
    {
        owner = Owner;
        position = Position;
        // Dividing by time makes the bolt arrive after exactly time frames; for example, (0,0) to
        // (0,480) with time 20 gives 24 per frame. time must be positive.
        speed = (Targetposition - Position) / time;
        maxtime = time;
        pierce = Pierce;
        collision = Collision;
        this.noball = noball;

        lightnings = new List<ParticleSp>();
        for(int a = 0; a < 6; a++)
        {
            lightnings.Add(new ParticleSp(ParticleSpType.Lightning));
            lightnings[a].position = position;
            lightnings[a].position2 = position;
            // Adding π/2 gives a direction perpendicular to the flight path; each strand's start
            // is pushed along it to spread the strands sideways.
            Vector2 angle = AngleToVector(AngleTo(Position, Targetposition)+1.5707964f);
            lightnings[a].position += angle * RandUnit() * 10;
            // The tail drift is scaled by 60/time, a factor of 3 when time is 20, so shorter bolts
            // spread faster.
            lightnings[a].speed2 = AngleToVector(RandAngle()) * RandUnit() * 60/time;
            lightnings[a].laserwidth = 2;
            lightnings[a].frame = a;
            
            if(gamemode == GameMode.Mission)
            {
                lightnings[a].wrap = false;
            }
            else
            {
                lightnings[a].wrap = true;
            }
            
            // Strands cycle through three colours by a % 3. Randomized mode uses the owner's hue
            // for indices 0 and 1, and black otherwise or when there is no owner.
            if(Enemy.Randomized)
            {
                if(a % 3 <= 1 && owner != null) lightnings[a].colortarget = HSV(owner.GetRandomHue());
                else lightnings[a].colortarget = new Color((byte)0, (byte)0, (byte)0);
            }
            else
            if((owner is Disaro || owner is Nebwaht))
            {
                if(a % 3 == 0)
                {
                    lightnings[a].colortarget = new Color((byte)255, (byte)0, (byte)255);
                }
                else
                if(a % 3 == 1)
                {
                    lightnings[a].colortarget = new Color((byte)0, (byte)0, (byte)255);
                }
                else
                {
                    lightnings[a].colortarget = new Color((byte)0, (byte)0, (byte)0);
                }
            }
            else
            if(owner is Vaerzet)
            {
                if(a % 3 == 0)
                {
                    lightnings[a].colortarget = new Color((byte)0, (byte)255, (byte)255);
                }
                else
                if(a % 3 == 1)
                {
                    lightnings[a].colortarget = new Color((byte)0, (byte)0, (byte)255);
                }
                else
                {
                    lightnings[a].colortarget = new Color((byte)0, (byte)0, (byte)0);
                }
            }
            else
            {
                if(a % 3 == 0)
                {
                    lightnings[a].colortarget = new Color((byte)0, (byte)255, (byte)255);
                }
                else
                if(a % 3 == 1)
                {
                    lightnings[a].colortarget = new Color((byte)0, (byte)0, (byte)255);
                }
                else
                {
                    lightnings[a].colortarget = new Color((byte)0, (byte)0, (byte)0);
                }
            }
            
            // Swaps red and blue for upgraded owners other than Vaerzet: cyan (0,255,255) becomes
            // (255,255,0), blue becomes red, and magenta stays unchanged.
            if(owner != null && owner.version > 0 && !(owner is Vaerzet))
            {
                lightnings[a].colortarget = new Color(lightnings[a].colortarget.B, lightnings[a].colortarget.G, lightnings[a].colortarget.R);
            }

            // Only strands 4 and 5 get alpha 240.
            if(a > 3) lightnings[a].colortarget.A = 240;
        }

        Init();
    }

    public override void Init()
    {
        base.Init();
    }
    
    /// <summary>
    /// Stays true until the bolt has once been outside terrain, so a bolt fired from inside a block
    /// is not deleted at once.
    /// </summary>
    private bool firstcollision = true;

    public override void Update()
    {
        // Saved before moving so that the strands can be shifted by exactly this frame's
        // displacement.
        Vector2 oldposition = position;

        frame++;
        // With maxtime 20, delete is set on the 21st update.
        if(frame > maxtime)
        {
            delete = true;
        }

        if(collision)
        {
            // Enemy bolts tag the hit as electric and use radius 8 on the player. Player bolts use
            // radius 15 on enemies, and a full hit adds freeze, shake, explosion and sounds.
            if(!isPlayerControlled)
            {
                collisioninfo.Add("electric:1");
                CollisionRadiusPlayer(position, 8, damage, owner);
            }
            else
            if(CollisionRadiusEnemy(position, 15, reflectdamage, shotid, shottypes, false, 1, Vector2.Zero, 1, true, (Enemy)null, typeof(FortressVirs)) == DamageRet.HitFull)
            {
                FreezeForFrames(3);
                ShakeScreen(30, 10);
                BigExplosion(position, 10, 0.2f, 0.2f, Color.Yellow);
                Sound.Play("explode2", 1);
                Sound.Play("lightning", 1, 1);
            }
        }

        position += speed;

        //So we don't delete right off the bat when the player is too near a block
        if(firstcollision && !TerrainCheckCamera(position))
        {
            firstcollision = false;
        }

        // Only non-piercing bolts stop in terrain, and only after they have been clear of it once.
        if(!pierce && TerrainCheckCamera(position) && !firstcollision)
        {
            delete = true;
        }

        // On the deleting frame, the strand tails' drift is halved.
        if(delete)
        {
            for(int a = 0; a < lightnings.Count(); a++)
            {
                lightnings[a].speed2 /= 2;
            }
        }

        // Heads move the full step and tails a quarter (noball) or a half; for a 24-pixel step, a
        // noball tail moves 6, so the strands stretch behind the bolt.
        for(int a = 0; a < lightnings.Count(); a++)
        {
            lightnings[a].position += position - oldposition;
            if(noball)
            {
                lightnings[a].position2 += (position - oldposition) / 4;
            }
            else
            {
                lightnings[a].position2 += (position - oldposition) / 2;
            }
        }

        // Overwrites strands 0–2 each frame. Head and tail sit at opposite ends of a 20-pixel
        // offset through the bolt's centre. The angle grows with frame and is divided by 1+a, so
        // higher strands turn more slowly; shotid shifts the phase.
        if(!noball)
        {
            for(int a = 0; a < 3; a++)
            {
                lightnings[a].laserwidth = 4;
                lightnings[a].position = AngleToVector((frame+shotid*10)/(1+a) * 6) * 20;
                lightnings[a].position2 = position - lightnings[a].position;
                lightnings[a].position += position;
            }
        }
    }

    /// <summary>
    /// Fading the strands lets them die out instead of vanishing with the bolt.
    /// </summary>
    public override void Delete()
    {
        for(int a = 0; a < lightnings.Count(); a++)
        {
            lightnings[a].fade = true;
        }
        base.Delete();
    }

    /// <summary>
    /// Pulls every tail back to the bolt and restarts frame, so the reflected bolt gets a full
    /// maxtime lifetime again.
    /// </summary>
    public override void Reflect(int[] newshottype, Vector2 reflectpoint)
    {
        for(int a = 0; a < lightnings.Count(); a++)
        {
            lightnings[a].position2 = position;
        }
        frame = 0;

        base.Reflect(newshottype, reflectpoint);
    }

}
//the tasbeht

public partial class Tasbeht : Enemy
{
    private float size;
    private int colorchangeframe;
    private float sinewave;
    private float blinktimer;
    private int blinkdelay;
    private float randomangle;
    private float offsetangle;
    /// <summary>
    /// Frames left in the revival period set in Death. While it is above zero, Death restores the
    /// enemy, contact checks are skipped and bobbing stops.
    /// </summary>
    private int intangibletimer;
    /// <summary>
    /// The height the enemy eases toward; Update closes 1/30 of the gap each frame.
    /// </summary>
    private float finaly;
    private bool questionmark;
    private int debugdamage;
    private Vector2 hitplayerdirection;
    /// <summary>
    /// Set to 1 on contact and lowered by 2/60 each frame, so it reaches zero after 30 frames.
    /// </summary>
    private float hitplayerpercent;
    private float deathspeed;
    private int oldversion;
    /// <summary>
    /// Outside Mission, the spawn is rerolled until it is out of terrain and below the top: x in
    /// [0, playwidth), y in [64, playheight-64).
    /// </summary>
    public Tasbeht(int type, int subtype, Vector2 spawnposition, bool layer)
    {
        enemytype = type;
        position = spawnposition;
        
        if(gamemode != GameMode.Mission)
        {
            while(TerrainCheck(position) || position.Y <= 0)
            {
                position = new Vector2(rand.Next(0, playwidth), rand.Next(64, playheight-64));
            }
        }

        // The target height is saved before the enemy is lifted to -64, so it glides down from
        // above the level.
        finaly = position.Y;
        if(gamemode != GameMode.Mission || inDatabase)
        {
            position.Y = -64;
        }

        if(loopvertically)
        {
            position.Y += cameray;
        }

        diesfromtop = false;
        processoffscreen = true;
        overrideautoloop = true;

        // Upgraded versions come from nextversion; version 1 and type 2 are both forced to 0.
        version = GetUpgradeVersion(nextversion);
        if(version == 1 || type == 2) version = 0;

        weapondroplist = new int[]{0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 24, 25, 100, 101, 102, 103, 104, 105, 106, 107, brickwidth};
        
        // Type 1 always drops a weapon from the list above, and is not counted as a kill or in the
        // enemy counter.
        if(type == 1)
        {
            dropchance = 100;
            weapondrop = weapondroplist[rand.Next(0, weapondroplist.Length)];
            nokillincrement = true;
            noaddtoenemycounter = true;
            arrow = false;
        }
        else
        {
            noaura = true;

            if(gamemode != GameMode.Mission)
            {
                dropchance = 100;
                weapondrop = rand.Next(0, 10);
            }
        }
        
        if(version > 0)
        {
            criticalmessagewhenfrozen = true;
        }
        
        SetOptionNum(0);
        // Seeding the phase from position keeps separate instances from bobbing in step.
        sinewave = (position.X+position.Y)/10;
        
        spikeimmune = true;
        acidimmune = true;
        lavaimmune = true;

        // Type 2 is an invincible marker drawn underneath, and is logged in the kill info as soon
        // as it is built.
        if(type == 2)
        {
            EnemyInfo.AddEnemyKill(type, enemytype, 0, 0);
            DrawOnBottom();
            nokillincrement = true;
            noaddtoenemycounter = true;
            arrow = false;
            invincible = true;
        }

        Init();
        // layer puts the enemy at the front of the enemy list; otherwise it goes at the end.
        if(layer)
        {
            enemies.Insert(0, this);
        }
        else
        {
            enemies.Add(this);
        }
        randomangle = RandAngle();
    }
    public override string[] GetOptionStrings()
    {
        //up up-right right down-right down down-left left up-left
        if(enemytype == 2)
        {
            return new string[] {"Up", "Up-Right", "Right", "Down-Right", "Down", "Down-Left", "Left", "Up-Left", "Skull", "Makyrooni"};
        }
        else
        if(enemytype == 0)
        {
            return new string[] {"Small", "Big"};
        }
        else
        {
            return new string[] {"Display Item", "Display ?"};
        }
    }
    /// <summary>
    /// Type 2 keeps its stats. For type 0, option 1 gives 15 hit points and size 1.8, which makes
    /// the radius (int)(32*1.8) = 57. Other types get 1 hit point, and option 1 shows a question
    /// mark with no aura.
    /// </summary>
    public override void SetOptionNum(int num)
    {
        if(shadowmetal) noaura = false;
        if(enemytype == 2){}else
        if(enemytype == 0)
        {
            if(num == 0)
            {
                size = 1;
                hitpoints = 1;
                aurasize = 2;
            }
            if(num == 1)
            {
                size = 1.8f;
                hitpoints = 15;
                aurasize = 4;
                score = 5;
                huechange = true;
                editornameoffset = 64;

                editordropoffset = 35;
            }
            hitpointmax = hitpoints;
            collisionradius[0] = (int)(32*size);
        }
        else
        {
            hitpoints = 1;
            size = 1;
            aurasize = 2;

            collisionradius[0] = (int)(32*size);
            hitpointmax = hitpoints;

            if(num == 1)
            {
                noaura = true;
                questionmark = true;
            }
        }
        base.SetOptionNum(num);
    }

    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// In Mission, spawning ends after 20 frames; elsewhere it ends on the first call.
    /// </summary>
    public override void Spawning()
    {
        if(gamemode == GameMode.Mission)
        {
            spawnframe++;
            if(spawnframe == 20)
            {
                spawning = false;
            }
        }
        else
        {
            spawning = false;
            spawnframe = 20;
        }
    }

    /// <summary>
    /// During intangibility, death is refused and one hit point is restored. In the database, only
    /// kicks during that time are refused, and only outside cleared training.
    /// </summary>
    public override void Death()
    {
        if(intangibletimer > 0 && !inDatabase)
        {
            hitpoints = 1;
            dead = false;
            delete = false;
            spawning = false;
            spawnframe = 20;
            return;
        }
        else
        if(inDatabase && CheckCollisionInfo("kick") > 0 && intangibletimer > 0 && (!training || !Training.cleared))
        {
            hitpoints = 1;
            dead = false;
            delete = false;
            spawning = false;
            spawnframe = 20;
            return;
        }
    
        if(isDayelo){base.Death();return;}
        Sound.Play("glass", 1, -1, true, position);
    
        base.Death();
        Delete();

        // Type 1 revives even after base.Death and Delete. The flags are reset, and 600 frames of
        // intangibility begin. When version is above 0, ten despawn steps run to play the
        // disappearance, and then spawnframe is reset.
        if(enemytype == 1)
        {
            if(!inDatabase || CheckCollisionInfo("kick") > 0)
            {
                if(!training || !Training.cleared)
                {
                    dead = false;
                    delete = false;
                    spawning = false;
                    hitpoints = 1;
                    intangibletimer = 600;
                    if(!inDatabase)invincible = true;
                    noaura = true;
                    if(version > 0) //Disappear during intangibility
                    {
                        
                        spawnframe = 20;
                        for(int a = 0; a < 10; a++)
                        {
                            DeSpawning();
                            spawnframe--;
                        }
                    }
                    spawnframe = 20;
                    stoptime = 0;
                    burntime = 0;
                    return;
                }
            }
        }

        // Set only on a real death, since every revival path returns before this.
        donotspawnitems = true;
    }

    /// <summary>
    /// At version 0 it jitters for 20 frames and then rises, speeding up by 0.2 each frame; ten
    /// frames later it has climbed 0.2+0.4+…+2.0 = 11 pixels. Spawning ends above -128, or 50 above
    /// the camera when looping.
    /// </summary>
    public override void DeSpawning()
    {
        if(!isDayelo)
        {
            if(version > 0)
            {
                ExplodeDespawning(false, Color.Red, ParticleSp.FireColor.Orange);
            }
            else
            {
                if(gamemode != GameMode.Mission && weapondrop == 104 && spawnframe < 100 && spawnframe % 20 == 0)
                {
                    Sound.Play("extend", 1-(spawnframe/100f), 1);
                }

                if(spawnframe % 2 == 0)
                {
                    offsetangle = RandAngle();
                }
                spawnframe++;
                if(spawnframe > 20)
                {
                    deathspeed += 0.2f;
                    position.Y -= deathspeed;
                    if(position.Y < -128 || (loopvertically && position.Y < cameray-50))
                    {
                        spawning = false;
                    }
                }
            }
        }
        else
        {
            spawnframe++;
            if(spawnframe > 20)
            {
                spawning = false;
            }
        }
    }

    public override void Update()
    {
        if(shadowmetal)
        {
            noaura = false;
            willdropweapon = false;
        }
        
        if(hitplayerpercent > 0) // Knockback effect
            hitplayerpercent -= 1/60f * 2;

        // Contact counts only when the enemy is tangible, within 5 pixels of its target, and not
        // type 2.
        if(intangibletimer == 0 && Math.Abs(finaly-position.Y) < 5 && enemytype != 2) // Only if in line with finaly
        {
            int damage = 1;
            if(version > 0) damage = 0; // Zero damage to player if version is 1+

            if(CollisionRadiusPlayer(position, collisionradius[0], damage, this) == 2) // If player touches the Item
            {
                // Upgraded versions deal no damage and die on touch, like an item being picked up;
                // type 0 also gets three extra despawn steps.
                if(version > 0)
                {
                    hitpoints = 0;
                    Death();

                    if(enemytype == 0) // Disappear instantly
                    {
                        for(int b = 0; b < 3; b++)
                        {
                            DeSpawning();
                        }
                    }
                }
                else // Item knocks back player
                {
                    hitplayerdirection = AngleToVector(AngleTo(position, player.positioncenter()));
                    hitplayerpercent = 1;
                }
            }
        }
    
        if(gamemode != GameMode.Mission && weapondrop == 104 && frame < 100 && frame % 20 == 0)
        {
            Sound.Play("extend", 1-(frame/100f), 1);
        }

        // Picks the copy of finaly, over five level heights, nearest to Y. With playheight 480, Y
        // 470 and finaly 10, b=1 gives 490, at distance 20 rather than 460.
        if(loopvertically)
        {
            for(int b = -2; b <= 2; b++)
            {
                float currentdist = Math.Abs(position.Y-finaly);
                float copydist = Math.Abs(position.Y - (finaly+b*playheight));

                if(copydist < currentdist)
                {
                    finaly += b*playheight;
                }
            }
        }

        // Moves 1/30 of the gap; from -64 toward 200, the first step is 8.8 pixels.
        position.Y += (finaly - position.Y)/30;

        // When it settles over terrain reporting 2 or more, it probes a spiral of 200 points. The
        // angle is probe*0.1 and the radius probe*5. It then nudges 0.3 pixels toward the first
        // point reporting less than 2. A hit at probe 0 means no move; setting probe to 201 ends
        // the loop.
        if(Math.Abs(position.Y-finaly) < 15 && gamemode != GameMode.Mission && TerrainCheckSpecific(position-new Vector2(camera,0)) >= 2)
        {
            //Find a nearby non-breakable block and force position on it
            int probe = 0;
            while(probe < 200)
            {
                Vector2 probedir = AngleToVector(probe*0.1f);
                if(TerrainCheckSpecific(Loop(position+probedir*probe*5-new Vector2(camera, 0)))
                    < 2)
                {
                    if(probe > 0)
                    {
                        position += probedir * 0.3f;
                        finaly += probedir.Y * 0.3f;
                    }
                    probe = 201;
                }

                probe++;
            }
        }

        colorchangeframe++;

        if(intangibletimer == 0)
        {
            sinewave += 0.05f;
            speed.Y = (float)Math.Sin(sinewave) / 4;
        }
        else
        {
            speed.Y = 0;
        }
        
        // After the random delay, it steps half a frame per update through blinkframes, then waits
        // between 2*length+1 and 199 frames.
        blinkdelay--;
        if(blinkdelay < 0)
        {
            blinktimer += 0.5f;
            if(blinktimer >= blinkframes.Length)
            {
                blinktimer = 0;
                blinkdelay = rand.Next(blinkframes.Length*2+1, 200);
            }
        }

        if(intangibletimer > 0)
        {
            intangibletimer--;
            // At zero, the enemy becomes hittable again, unless the level is ending; in that case
            // the timer restarts at brickheight.
            if(intangibletimer == 0)
            {
                if(levelendtimer == 0)
                {
                    damagecolor = 255;
                    invincible = false;
                    if(!questionmark)noaura = false;
                }
                else
                {
                    intangibletimer = brickheight; //Try again in a short time if the level is ending
                }
            }
        }

        base.Update();

        // The hit points are reset to 10000 every frame. Damage taken since the last reset is
        // added to debugdamage from frame 6 on, up to 9999. A last hit type of -2 kills it.
        if(enemytype == 3) // Training dummy thing
        {
            if(frame > 5)
            {
                debugdamage += 10000 - hitpoints;
                if(debugdamage > 9999)debugdamage = 9999;
            }
            hitpoints = 10000;
            if(lasthittype != null && lasthittype.Length > 0 && lasthittype[0] == -2) // Simulator
            {
                hitpoints = 0;
                donotspawnitems = true;
                Death();
            }
        }
    }

    public override void Delete()
    {
        base.Delete();
    }
    /// <summary>
    /// In the running editor, type 2 is drawn twice: as a question mark with editmode off, then in
    /// normal editor form. The pass and effect are ended before the batch and reopened in reverse
    /// order afterwards, so the caller's state returns to Texture-sorted with the effect active.
    /// </summary>
    public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
    {
        //Show a ? in the editor
        if(enemytype == 2 && editmode && !editpaused)
        {
            editmode = false;
            questionmark = true;
            spawnframe = 20;
            Draw(spriteBatch, texture, shottexture, position, size, null);

            effect.CurrentTechnique.Passes[0].End();
            effect.End();
            spriteBatch.End();
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

            questionmark = false;
            editmode = true;
            Draw(spriteBatch, texture, shottexture, position, size, null);

            spriteBatch.End();
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Texture, SaveStateMode.None);
            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();
        }
        else
        {
            // Other cases force editor drawing only for this call and restore the previous flag.
            bool wasediting = editmode;
            editmode = true;
            Draw(spriteBatch, texture, shottexture, position, size, null);
            editmode = wasediting;
        }
    }
    /// <summary>
    /// Draws at the enemy's own position at scale 1.
    /// </summary>
    public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
    {
        Draw(spriteBatch, texture, shottexture, position, 1, font);
    }
}
}
}
