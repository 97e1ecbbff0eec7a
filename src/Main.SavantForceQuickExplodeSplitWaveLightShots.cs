/*
 * Defines the Savant player shot kinds as PlayerShot subclasses nested in Main. Each one sets its
 * cooldown in SetShotDelay and its damage, speed, size and graphics in Init. Its Update adds
 * steering, timing or particles and then calls base.Update, and Collision is overridden where a
 * hit should behave differently. Several shots create more shots: QuickS chains through its
 * constructor, a full-size ExplodeS makes three half-size copies, and SplitS makes two SplitS2 and
 * deletes itself. Each kind tags itself with a single originalshottypes index, and that index is
 * also the flag it sets for AddSparklesSavant.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace kitty
{
 public partial class Main : Microsoft.Xna.Framework.Game {

  public partial class SavantKick : PlayerShot {
   /// <summary>
   /// Draws the picture squeezed horizontally by GetWidth and inflated over time, with black bars
   /// covering the sides and a white border around it. Drawing only happens while texture is set.
   /// </summary>
   public override void Draw(SpriteBatch spriteBatch, Texture2D shotgraphics, Matrix cameraMatrix, Effect effect3d){
    if(texture!=null){
     // Percent runs 0 to 1 over the first 40 frames; borderfade stays 0 until frame 40, then climbs
     // to 1 by frame 48, which fades the border out after the picture is gone.
     float percent = frame/40f;
     float width = GetWidth();
     // Min only caps the top at 1, so negative widths pass through. The sign chooses the
     // horizontal flip, and Math.Abs gives the squeeze factor.
     width=Math.Min(width,1);
     float borderfade = (percent-1)/0.2f;
     borderfade=Math.Max(borderfade,0);
     Rectangle drawrect = rect;
     drawrect.X+=(int)(position.X);
     {int growth = (int)(percent*expand); drawrect.Inflate(growth,growth);}
     Vector2 pos = new Vector2(drawrect.Center.X,drawrect.Center.Y);
     spriteBatch.Begin(SpriteBlendMode.AlphaBlend,SpriteSortMode.Deferred,SaveStateMode.None,cameraMatrix);
     try{
      // The picture stops drawing after frame 30 (percent 0.75), while the bars and border go on.
      if(percent<0.75f){
       spriteBatch.Draw(texture,pos,null,Color.White,0,new Vector2(rect.Width/2,rect.Height/2),new Vector2(Math.Abs(width),1)*drawrect.Width/rect.Width,width>0?SpriteEffects.None:SpriteEffects.FlipHorizontally,0);
      }
      if(borderfade==0){
       // Gives the width of each black bar. With a drawrect 100 wide and width 0.5, each bar is 25
       // pixels, which leaves a 50-pixel middle matching the picture scaled by 0.5.
       int inflate = (int)(drawrect.Width*(1-Math.Abs(width))/2);
       spriteBatch.Draw(whitepixel,new Rectangle(drawrect.X,drawrect.Y,inflate,drawrect.Height),Color.Black);
       spriteBatch.Draw(whitepixel,new Rectangle(drawrect.Right-inflate,drawrect.Y,inflate,drawrect.Height),Color.Black);
       // borderfade is 0 in this branch, so alpha is 1, and the border hugs the squeezed width.
       DrawBorder(spriteBatch,whitepixel,new Color(1f,1f,1f,1f-borderfade),2,(int)pos.X,(int)pos.Y,(int)Math.Abs(drawrect.Width*width),drawrect.Height);
      }
      else if(borderfade<=1){
       // While fading, the border uses the full inflated width and its alpha drops from 1 at frame
       // 40 to 0 at frame 48.
       DrawBorder(spriteBatch,whitepixel,new Color(1f,1f,1f,1f-borderfade),2,(int)pos.X,(int)pos.Y,Math.Abs(drawrect.Width),drawrect.Height);
      }
     }
     catch(Exception ex){
      // Clearing texture makes the guard at the top fail, so a failed draw is not tried again. End
      // still runs below, so Begin stays paired with End.
      texture=null;
     }
     spriteBatch.End();
    }
   }
   static SavantKick(){}
   public override void Collision(bool isenemy){}
  }
  public class ForceS : PlayerShot {
   /// <summary>
   /// Counts re-aims. Its parity, together with shotnum, picks the turn side, and its parity alone
   /// picks the next trail color.
   /// </summary>
   int bustertimer;
   Color trailcolor;
   int reaimtimer;
   public override void SetShotDelay(){
    SetCooldown(10f);
   }
   public override void Init(){
    this.originalshottypes = new int[]{0};
    base.Init();
    // The first heading takes half of the homing correction.
    this.angle+=HomingAngle(position,angle,0.8f,150f,-1,0f,shotid)/2f;
    damage=(int)(8);
    {float launchspeed = 10f*1f; this.speed=(AngleToVector(this.angle)*launchspeed);}
    this.bluractive=(true);
    this.scale2=Vector2.One*0.35f;
    ForceShotEffect();
    graphic = new Rectangle(0,rand.Next(0,3)*32,64,32);
    graphic2 = graphic;
    trailcolor = (new Color((byte)(255*1f),(byte)(200*1f),(byte)(128*1f)));
    // Sets the number of frames until the first zigzag turn.
    reaimtimer = rand.Next(10,15);
   }
   public override void Update(){
    reaimtimer--;
    if(reaimtimer<=0){
     float turnangle = HomingAngle(position,angle,1.0f,150f,-1,0f,shotid)*0.8f;
     // Gives -1 or +1. For example, a sum of 3 gives 3%2=1, so dir is +1. Because bustertimer
     // rises by one on each re-aim, the turn side alternates.
     float dir = (bustertimer+shotnum)%2*2-1;
     // With no target a larger sideways nudge is used, so the bolt still zigzags; turnangle can then
     // never be 0 unless the homing term cancels the nudge.
     if( turnangle==0f){
      turnangle+=dir*0.4f;
     }
     else{
      turnangle+=dir*0.3f;
     }
     if(turnangle!=0){
      // The old speed length is kept, so a turn rotates the velocity without changing how fast the
      // bolt flies.
      float speedsize = Distance(Vector2.Zero,speed);
      angle+=turnangle;
      {float keptspeed = speedsize*1f; speed=(AngleToVector(angle)*keptspeed);}
     }
     reaimtimer = rand.Next(10,15);
     // Drops a still particle at each turn point.
     new Particle(position,Vector2.Zero,5,0.3f,0f,trailcolor,trailcolor,0,10,Vector2.One,Vector2.One,angle);
     if(bustertimer%2==1){
      trailcolor = (new Color((byte)(255*1f),(byte)(200*1f),(byte)(128*1f)));
     }
     else{
      trailcolor = (new Color((byte)(128*1f),(byte)(200*1f),(byte)(255*1f)));
     }
     graphic = new Rectangle(0,rand.Next(0,3)*32,64,32);
     bustertimer++;
     graphic2 = graphic;
    }
    // The shot's own color follows the trail color every frame.
    color = trailcolor;
    // Each trail particle starts 10 pixels away in a random direction and drifts backward at 0.5
    // to 0.9 of the shot's speed.
    new Particle(position+AngleToVector(RandAngle())*10,-speed*(rand.Next(5,10)/10f),5,0.2f,0.2f,trailcolor,trailcolor,0,10,new Vector2(1,0.5f),new Vector2(1,0),angle);
    base.Update();
   }
  }
  public class QuickS : PlayerShot {
   bool colliding;
   int graphictimer;
   int delay;
   /// <summary>
   /// Builds a chain of shots by recursion. QuickS(3) makes shots with delays 8, 4 and 0, because
   /// each call lowers num before computing delay and stops when num reaches 0.
   /// </summary>
   public QuickS(int num){
    this.shotnum+=num;
    num--;
    delay = 4*num;
    if(num>0){
     new QuickS(num);
    }
   }
   public override void SetShotDelay(){
    SetCooldown(40f);
   }
   public override void Init(){
    this.originalshottypes = new int[]{1};
    base.Init();
    this.damage=(int)(7);
    this.graphic = new Rectangle(64,0,32,32);
    this.graphic2 = new Rectangle(64,32,32,32);
    this.graphictimer = rand.Next(0,100);
    this.scale = Vector2.One*1.5f;
    this.scale2 = scale*0.5f;
    this.bluractive = true;
    this.knockbackdirection = AngleToVector(angle);
    // Shifts the shot 10 pixels sideways, with the side alternating on shotnum parity.
    this.position+=AngleToVector(angle+MathHelper.ToRadians(90))*10*(shotnum%2*2-1);
    {float launchspeed = 15f*1f; this.speed=(AngleToVector(this.angle)*launchspeed);}
    this.color = Color.Lerp(new Color((byte)(255*1f),(byte)(255*1f),(byte)(200*1f)),new Color((byte)(200*1f),(byte)(200*1f),(byte)(255*1f)),(float)rand.NextDouble());
    this.nolaser = true;
   }
   public override void Update(){
    // While delay is 0 or more the shot only counts down and does not move. The sound plays on the
    // frame the count reaches 0, the launch effect when it reaches -1, and motion starts on the
    // next frame.
    if(delay>=0){
     delay--;
     if(delay==0){
      PlaySoundsSavant(this.originalshottypes,1.0f);
     }
     if(delay==-1){
      QuickShotEffect();
     }
     return;
    }
    // Clears the nolaser flag that Init set for the waiting period.
    this.nolaser = false;
    graphictimer++;
    angle+=0.4f;
    if(timer%2==0){
     bool[] types = new bool[10];
     types[1]=(true);
     AddSparklesSavant(position,new int[]{1},1,timer,1,types,Color.White);
    }
    // Splits movement into five base.Update steps at a fifth of the speed, so the distance covered
    // per frame stays the same. Multiplying afterwards restores the speed.
    this.speed/=5;
    for(int i = 0;i<5;i++){
     base.Update();
    }
    this.speed*=5;
   }
   public override void Collision(bool isenemy){
    base.Collision(isenemy);
   }
  }
  public class ExplodeS : PlayerShot {
   /// <summary>
   /// Starts at 1 and eases toward size each frame. Every enemy hit lowers it by 0.5, so later hits
   /// freeze and sound weaker, and hits stop counting once it is not above 0.
   /// </summary>
   float freezeframes = 1;
   public float size = 1;
   int frame;
   public bool noflash;
   public bool nosplit;
   public int delay;
   public bool blue;
   public override void SetShotDelay(){
    SetCooldown(40f);
   }
   public override void Init(){
    this.originalshottypes = new int[]{2};
    base.Init();
    this.damage=(int)(15);
    {float launchspeed = 7f*1f; this.speed=(AngleToVector(this.angle)*launchspeed);}
    ExplodeShotEffect();
    graphic = new Rectangle(0,0,0,0);
    // Only a full-size shot without nosplit fans out. The children have size 0.5, so they fail
    // this test and never split again.
    if(size==1&&!nosplit){
     int cooldown = player.shotdelay;
     for(int i = -1;i<=1;i++)
     {
      ExplodeS shot = new ExplodeS();
      // Passes back the player.shotdelay value read before the loop.
      SetCooldown(cooldown);
      shot.size = 0.5f;
      shot.Init();
      // Sends each child backward: the rotation is π plus -1.2, 0 or 1.2 radians, and the 0.4
      // factor turns a speed of 7 into 2.8.
      shot.speed=(RotateVectorAroundPoint(shot.speed,Vector2.Zero,1.2f*i+(float)Math.PI)*0.4f);
      shot.angle=AngleTo(Vector2.Zero,shot.speed);
      shot.shotid=(shotid);
      // Integer division halves the damage, so 15 becomes 7.
      shot.damage/=2;
     }
    }
   }
   public override void Update(){
    // While delayed, the shot flashes a red or blue particle on even counts and plays its sound
    // when the count hits 0. Returning early holds back the blast.
    if(delay>0){
     if(delay%2==0){
      Color color;
      if(blue){
       color = Color.Blue;
      }
      else{
       color = Color.Red;
      }
      new Particle(position,Vector2.Zero,2,3f,0,Color.White,color,0,20);
     }
     delay--;
     if(delay==0){
      nosound=(false);
      PlaySoundsSavant(this.originalshottypes,1.0f);
     }
     return;
    }
    // The blast particles are built once, on the first active frame. The size==1 test runs before
    // size is rescaled below, so only full-size shots shake the screen and carve terrain.
    if(frame==0){
     speed*=ExplosionSizeMult(position);
     Color color1,color2,color3;
     if(blue){
      color1=Color.Blue;
      color2=(new Color((byte)(0*1f),(byte)(255*1f),(byte)(255*1f)));
      color3=Color.White;
     }
     else{
      color1=Color.Red;
      color2=(new Color((byte)(255*1f),(byte)(255*1f),(byte)(0*1f)));
      color3=Color.White;
     }
     if(size==1){
      SunExplosion(position,90);
      CheckIfExplosionCreatesLavaPillar(position);
      new ParticleFireExplosion(position,speed/2f,15,0f,10f*ExplosionSizeMult(position),color1,color2,color3,false);
      ShakeScreen(10,4f);
      DestroyTerrainCircle(position,50,5f,3);
     }
     size*=ExplosionSizeMult(position);
     new ParticleFireExplosion(position,speed,10,1f*size,4f*size,color1,color2,color3,false);
     new ParticleFireExplosion(position,speed,15,3f*size,3f*size,color1,color2,color3,false);
     new ParticleFireExplosion(position,speed,25,5f*size,0f,Color.Black,Color.Black,Color.Black,color1,color2,color3,false);
     for(int i = 0;i<3*2;i++){
      new Particle(position,speed+AngleToVector(RandAngle())*size*3,0,3*size,0,Color.White,Color.Lerp(color1,color2,(float)rand.NextDouble()),RandUnit()*10,rand.Next(10,20));
      new Particle(position,speed,2,15*size,0*size,Color.White,color1,RandUnit()*5,rand.Next(10,30),new Vector2(1,0.1f),new Vector2(1,0),RandAngle());
     }
    }
    // The radius follows half a sine wave over 20 frames. It is 0 at frame 0, peaks at 70*size at
    // frame 10, and is back to 0 at frame 20, just before deletion.
    radius = (int)(Math.Sin(frame/20f*Math.PI)*70*size);
    frame++;
    if(frame>20){
     delete=true;
    }
    freezeframes+=(size-freezeframes)/5;
    deletewhenoffscreen=(false);
    base.Update();
   }
   public override void Collision(bool isenemy){
    if(isenemy&&freezeframes>0){
     if(!noflash){
      FreezeForFrames((int)(5*freezeframes));
      BigExplosion(position,10,0.1f,(0.7f*freezeframes),Color.Red);
     }
     // The volume falls as freezeframes drops: 1.0 at first, then 0.75 after one hit.
     Sound.Play("explode2",0.5f*freezeframes+0.5f,0,false,Vector2.Zero);
     freezeframes-=0.5f;
    }
   }
  }
  public class SplitS : PlayerShot {
   public override void SetShotDelay(){
    SetCooldown(20f);
   }
   public override void Init(){
    for(int i = -1;i<=1;i+=2){
     SplitS2 shot = new SplitS2(i);
     shot.Init();
     // Set after Init, because Init overwrites shotangle with angle. The result is ±20 degrees off
     // the parent's heading.
     shot.shotangle=angle+(i*MathHelper.ToRadians(20));
     shot.shotid=(shotid);
    }
    // The parent is deleted at once without base.Init, so only the two children fly.
    delete=true;
   }
  }
  public class SplitS2 : PlayerShot {
   ParticleSp trail;
   int frame;
   int dir;
   public float shotangle;
   public SplitS2(int dir){
    this.dir=dir;
   }
   public override void SetShotDelay(){
   }
   public override void Init(){
    this.originalshottypes = new int[]{3};
    base.Init();
    this.shotangle=angle;
    // position2 is the anchor that the flight path is measured from.
    position2 = position;
    damage=(10);
    knockback=(1);
    radius=(12);
    graphic = (new Rectangle(320,384,32,32));
    graphic2 = graphic;
    scale*=1.5f;
    scale2*=1f;
    bluractive=(true);
   }
   public override void Update(){
    collisioninfo.Add("slice:1");
    base.Update();
    float percent = frame/60f;
    Vector2 posadd = Vector2.Zero;
    // X runs out and back, peaking at 350 at frame 30 and returning to 0 at frame 60. Y swings
    // once through ±30, mirrored by dir so the two blades curve to opposite sides.
    posadd.X=(float)(Math.Sin(percent*MathHelper.ToRadians(180))*350);
    posadd.Y=(float)Math.Sin(percent*MathHelper.ToRadians(360))*30*-dir;
    // Position is set after base.Update, so this path replaces whatever position base.Update left.
    position = position2+RotateVectorAroundPoint(posadd,Vector2.Zero,shotangle);
    angle += 0.2f*dir;
    bool[] types = new bool[10];
    types[3] = (true);
    AddSparklesSavant(position,new int[]{3},1,frame,1,types,(new Color((byte)(255*1f),(byte)(128*1f),(byte)(255*1f))));
    if(percent>=1){
     delete = true;
    }
    frame++;
   }
   public override void Collision(bool isenemy){
    if(!isenemy){
     // Hits on anything other than an enemy cut a circle of radius 20 out of the terrain.
     DestroyTerrainCircle(position,20,3f,2);
    }
    base.Collision(isenemy);
   }
   public override void Delete(){
   }
  }
  public class WaveS : PlayerShot {
   bool colliding;
   int graphictimer;
   bool split;
   float size;
   public override void SetShotDelay(){
    SetCooldown(7f);
   }
   public override void Init(){
    this.originalshottypes = new int[]{4};
    base.Init();
    this.damage=(int)(7);
    this.graphic = new Rectangle(320,0,32,32);
    this.graphic2 = graphic;
    this.bluractive = true;
    // size lies from 0.5 to 1.0. For example, size 0.75 gives speed 10-4.5=5.5 and radius 11, so
    // bigger waves are slower and wider.
    this.size = (float)(rand.NextDouble()/2+0.5f);
    float speed = 10f-size*6;
    radius = (int)(size*15);
    this.graphictimer = rand.Next(0,100);
    this.speed=(AngleToVector(angle)*speed);
    WaveShotEffect();
    // Resetting angle after the velocity is built keeps the direction in speed only.
    this.angle = 0;
   }
   public override void Update(){
    CheckWaveDistance();
    // Overrides the Init damage every frame: 8 in water that is not lava, otherwise 6.
    if(underwater&&!waterIsLava){
     this.damage=(int)(8);
    }
    else{
     this.damage=(int)(6);
    }
    // The scale wobbles around 1.2 with a phase of graphictimer/7, scaled by size. The random
    // starting graphictimer keeps waves out of step.
    scale = (AngleToVector(graphictimer/7f)*0.5f+Vector2.One*1.2f)*size;
    scale2 = scale;
    bool[] types = new bool[10];
    types[4] = (true);
    AddSparklesSavant(position,new int[]{4},1,timer,1,types,(new Color((byte)(128*1f),(byte)(128*1f),(byte)(255*1f))));
    graphictimer++;
    base.Update();
   }
   public override void Collision(bool isenemy){
    colliding = true;
    // Only enemy hits reach base.Collision. Other hits just set colliding.
    if(isenemy){
     base.Collision(true);
    }
   }
  }
  public class LightS : PlayerShot {
   public override void SetShotDelay(){
    SetCooldown(5f);
   }
   public override void Init(){
    this.originalshottypes = new int[]{5};
    base.Init();
    this.damage=(int)(3);
    this.knockback=(1);
    this.graphic = new Rectangle(0,0,0,0);
    // Inherits the player's velocity. If its length is above 7 (49 is 7 squared), it is normalized
    // and set to exactly 7.
    this.speed = new Vector2(player.xspeed*player.direction,player.yspeed);
    if(DistanceSq(Vector2.Zero,speed)>49){
     speed.Normalize();
     speed*=7;
    }
    lightningbased=(true);
    this.radius = 90;
   }
   public override void Update(){
    Particle particle = new Particle(position,AngleToVector(RandAngle())*RandUnit()*2+speed/2f,1,3.5f,1.5f,new Color(1f,1f,1f,1f),new Color(1f,1f,0f,0f),RandUnit()*4,10);
    particle.draw=true;
    ParticleSp bolt = new ParticleSp(ParticleSpType.Lightning);
    // The big bolt spans 140 pixels through the shot at a random angle.
    Vector2 pos = AngleToVector(RandAngle())*70f;
    bolt.position=(position+pos);
    bolt.position2=(position-pos);
    bolt.deletetime=(10);
    bolt.laserwidth*=10;
    for(int i = 1;i<5;i++){
     bolt = new ParticleSp(ParticleSpType.Lightning);
     bolt.position=(position);
     bolt.position2=(position);
     float angle = RandAngle();
     bolt.speed=(AngleToVector(angle)*((float)rand.NextDouble()*2+2));
     bolt.speed2=(AngleToVector(angle+0.4f*i)*((float)rand.NextDouble()*2f+2));
     // Even-numbered bolts sit still at 25 times their random speeds from the center, while odd
     // ones start at the center and spread out. All of them also drift at half the shot's speed.
     if(i%2==0){
      bolt.position+=(bolt.speed*25f);
      bolt.position2+=(bolt.speed2*25);
      bolt.speed2=(Vector2.Zero);
      bolt.speed=(Vector2.Zero);
     }
     bolt.speed+=(speed/2f);
     bolt.speed2+=(speed/2f);
     bolt.laserwidth*=2;
     bolt.colortarget=(new Color((byte)(0*1f),(byte)(0*1f),(byte)(255*1f)));
     bolt.deletetime=(5);
     bolt.deletespeed*=2;
    }
    collisioninfo.Add("electric:1");
    base.Update();
    // The shot lives a single Update. It deletes itself after one base.Update pass tagged
    // electric.
    delete=(true);
   }
   public override void Collision(bool isenemy){
   }
   public override void Delete(){
   }
  }
  public partial class TornadoS : PlayerShot {
   int frame;
   public bool[] typesb;
   float percent = 0f;public struct ParticleFollow {
    public Particle p;
    public float percent;
   }
   public int quickdelay;
   public float slowdownpercent;
   public bool[] collidedparts;
   public bool small;
   bool wasbig;
   /// <summary>
   /// Pairs a particle with a percent and appends the pair to this shot's follow list.
   /// </summary>
   void AddParticle(Particle p,float percent){
    ParticleFollow follow = new ParticleFollow();
    follow.p = p;
    follow.percent = percent;
    this.follow.Add(follow);
   }
   public override void SetShotDelay(){
    SetCooldown(60f);
    // Init replaces this array with a fresh one that has only index 6 set, matching
    // originalshottypes.
    typesb = new bool[10];
   }
   public override void Init(){
    typesb = new bool[10];
    typesb[6]=true;
    this.originalshottypes = new int[]{6};
    base.Init();
    float launchspeed = 5f;
    damage=(int)(20);
    this.speed=(AngleToVector(angle)*launchspeed);
    graphic = new Rectangle(0,0,0,0);
    // Holds one flag for each of five parts.
    this.collidedparts = new bool[5];
   }
  }
 }
}
