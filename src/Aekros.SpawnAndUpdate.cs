/*
 * Builds and runs the first form of a boss: the constructor loads its art, shaders and sounds,
 * sets up music and registers it in Main.enemies, and Update drives it each frame. Update first
 * advances the charge-meter and super-bar displays shared by both forms, then hands off to
 * SecondFormUpdate once secondform is set. Otherwise it plays a 700-frame rise-in intro, spawns
 * three Ulsev that orbit it, and counts how many of them are dead. That count sets the pace and
 * mix of reinforcements spawned through portals, and at three dead the boss takes CutsceneMaster,
 * which lets the charge meter fill. Death never kills the first form; it pins hitpoints at 1,
 * where regeneration stops.
 */
using System;
using System.IO.Compression;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms; 
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
namespace kitty{
	public partial class Main
	{





		public partial class Aekros : Enemy{


			public Texture2D tex,texspell,texcrack;
			public Effect fx,fxspell,fxcrack,fxexplode;
			private List<Ulsev> ulsevs;
			private float shakeangle;
			private SoundEffect[] sounds;
			public bool secondform;
			private Font font;
			private int timesincethrone;

			/// <summary>
			/// Offset of the head from position; Update puts both a 200-radius hit circle and a
			/// 160-radius player-damage circle here.
			/// </summary>
			public Vector2 headpos = new Vector2(0,-350);
			public Vector2 defaultheadpos = new Vector2(0,-350);

			private int coreattacknum = -1;
			public CoreAction coreaction;
			private List<CoreAttack> prevattacks = new List<CoreAttack>();
			private List<CoreAttack> prevattacksall = new List<CoreAttack>();
			private Vector2 speedlerp = Vector2.Zero;

			int coretimer;

			float fadeout;

			public float chargemeter,maxchargemeter, chargeflash;
			/// <summary>
			/// Trailing copy of chargemeter for display: it eases toward the real value only after
			/// chargemeterchunkdisplay runs out, and it is never more than 0.2 below it.
			/// </summary>
			public float chargemeterlast;
			public float chargemeterchunkdisplay;
			public bool finisheractivated;

			public float clashpercent = -0.2f;

			public bool fullcharge;

			float superchargebarwidthtop,superchargebarwidthbottom;


			float backgroundtype = -1;
			Vector2 backgroundscroll = Vector2.Zero;
			public Aekros(int type,int subtype,Vector2 spawnposition,bool layer){

				enemytype = type;

				position = FindSpawnPoint(spawnposition,true);
				
				tex = Content.Load<Texture2D>("bosses\\aekros");
				texspell = Content.Load<Texture2D>("bosses\\aekrosrings");
				texcrack = Content.Load<Texture2D>("bosses\\aekros2");
				fx = Content.Load<Effect>("ulsev-aekros");
				fxspell = Content.Load<Effect>("player-aekros-rings");
				fxcrack = Content.Load<Effect>("aekroscrack");
				fxexplode = Content.Load<Effect>("aekrosexplode");
				processoffscreen = true;
				diesfrombottom = false;
				diesfromtop = false;
				arrow = false;
				hitpoints = 5000;
				ulsevs = new List<Ulsev>();

				// In the final mission the music starts at once at pitch 0; in other missions a
				// track is only preloaded, and Update calls MusicPlayPreLoaded at intro frame 600.
				if(!inDatabase && gamemode == GameMode.Mission && mission == lastmission && ! SoundTest.soundlocked){
					
					Sound.musicpitch = 0;
					Sound.MusicPlay(3,1,1,true,1);
					Sound.MusicPlay(3,5,1,true,1);

				} else if(!inDatabase && mission != lastmission){
					Sound.MusicPreLoad(3,5,300,300,1);
				}

				SetBackground(Content);

				immunetostomp = true;
				ignoreHoming = true;
				sounds = GetSoundsStatic();

				if(!inDatabase){
					endlesstimer.stop = true;
				}
				Init();
				// layer puts the boss at the front of Main.enemies instead of the end.
				if(layer){
					Main.enemies.Insert(0,this);
				} else {
					Main.enemies.Add(this);
				}
				DrawOnBottom();
			}

			public override void Init(){
				base.Init();
				CreateHealthBar("aekros",false,0);
			}

			public Texture2D GetSpellTexture(){
				return texspell;
			}

			public static Texture2D GetSpellTextureStatic(){
				return Content.Load<Texture2D>("bosses\\aekrosrings");
			}


			public Effect GetSpellShader(){
				return fxspell;
			}

			public static Effect GetSpellShaderStatic(){
				return Content.Load<Effect>("player-aekros-rings");
			}

			public SoundEffect[] GetSounds(){
				return sounds;
			}

			public static SoundEffect[] GetSoundsStatic() {
				return new SoundEffect[] {
					Sound.PreLoad("hyperbeam1"),
					Sound.PreLoad("hyperbeam2"),
					Sound.PreLoad("hyperbeam3"),
					Sound.PreLoad("hyperbeam4")
				};
			}

			/// <summary>
			/// Clears the spawn flag and runs Update straight away, so the boss acts on the same
			/// frame it spawns.
			/// </summary>
			public override void Spawning(){
				spawning = false;
				Update();
			}
			public override void Death(){
				if(inDatabase){
					Sound.Play("lavos",1,-1);
					Sound.Play("lavos",1,0);
				}
				
				// The first form cannot die here: hitpoints is held at 1, which also halts the
				// regeneration in Update. Only the second form records the kill and deletes
				// itself.
				if(! secondform){
					hitpoints = 1;
				} else {
					endlesstimer.stop = true;
					EnemyInfo.AddEnemyKill(type,enemytype,0,0);
					dead = true;
					spawning = true;
					delete = true;
					DeSpawning();
				}
			}
			public override void DeSpawning(){
				spawning = false;
			}

			public override void Update(){

				if(frame % 2 == 0){
					shakeangle += 1 * MathHelper.Pi + RandUnit() * 0.5f;
				}

				

				// The chunk display drains over 30 updates; only after that does chargemeterlast
				// move, by at most 0.005 per update.
				chargemeterchunkdisplay -= 0.033333333f;

				if(chargemeterchunkdisplay < 0){
					chargemeterchunkdisplay = 0;

					float speed = 0.005f;
					// also display charge meter normally
					chargemeterlast += MathHelper.Clamp(chargemeter - chargemeterlast,-speed,speed);
				}
				if(chargemeterlast < chargemeter - 0.2f){
					chargemeterlast = chargemeter - 0.2f;
				}

				if(CutsceneMaster == this){
				if(coreaction == CoreAction.Normal || ! secondform){
				// Passive charging takes 5400 updates in the first form or 7200 in the second, and
				// it is capped at 0.9999, so it never sets fullcharge on its own.
				if(chargeflash == 0 && chargemeter < 1 ){
					if(secondform){
						chargemeter += 1/7200f;
					} else {
						chargemeter += 1/5400f;
					}
					if(chargemeter >= 1){
						chargemeter = 0.9999f;
					}
				}
				chargemeter = MathHelper.Clamp(chargemeter,0,1);
				// and the charge up of the super bar
				superchargebarwidthtop += (1-superchargebarwidthtop) / 20;
				superchargebarwidthtop += 0.0033333334f;
				if(superchargebarwidthtop > 1){
					superchargebarwidthtop = 1;
				}
				// The bottom bar grows only while no boss health bar is shown and the player's
				// super laser is at its laser3 step.
				if(healthbardisplay[0] == null){
					if(player.aekrossuper != null && player.aekrossuper.step == GodLaser.Step.laser3){
						superchargebarwidthbottom += (1-superchargebarwidthbottom) / 20;
						superchargebarwidthbottom += 0.0033333334f;
						if(superchargebarwidthbottom > 1){
							superchargebarwidthbottom = 1;
						}
					}
				}
				}
				}

				if(chargemeter > maxchargemeter){
					maxchargemeter = chargemeter;
				}

				if(chargemeter == 1){
					// Sounds and the flash fire only on the update where the meter first reaches
					// 1; fullcharge remembers that it is already full.
					if(! fullcharge){
						Sound.Play("shine",1);
						Sound.Play("shing",1);
						Sound.Play("shing",1,1);
						ScreenFlash(0.5f,brickheight);
					}
					fullcharge = true;
				} else {
					fullcharge = false;
				}
				if(secondform){
					// In the second form the meter and top bar stay at 0 during the first 220
					// frames and during any non-Normal action, unless the finisher is already
					// active.
					if(coreaction != CoreAction.Normal || frame < 220){
						if(! finisheractivated){
							chargemeter = 0;
							superchargebarwidthtop = 0;
						}
					}
				}
				chargeflash -= 0.025f;
				if(chargeflash < 0){
					chargeflash = 0;
				}

				if(chargemeter == 1 && frame % 10 == 0 && ! finisheractivated && player.aekrossuper == null){
					Sound.Play("drill",0.8f,0.95f + RandUnit()*0.01f);
					Sound.Play("drill",0.8f,0.75f + RandUnit()*0.01f);
				}

				if(! secondform || coreaction != CoreAction.Dead){
					float c = 0;
					if(secondform){
						if(coreaction == CoreAction.Normal){
							// c is 0 unless fadeout is negative. For example, fadeout -2 gives c
							// 0.5, a music pitch of 0.5/12, and Volume4 of Lerp(0.5,1,0.5) = 0.75
							// times 0.98, which is 0.735. With c 0 the volume variable is 0.
							c = MathHelper.Clamp(1 - fadeout/4 - 1, 0,1);
						}
					}	
					Sound.musicpitch = c * 1/12f;
					Sound.audioEngine.SetGlobalVariable("Volume4",MathHelper.Lerp(c,1,c) * 0.98f);
				}

				// Everything below this point is first-form behaviour only.
				if(secondform){
					SecondFormUpdate();
					base.Update();
					return;
				}

				bool skip = false;
				
				// The camera pulls from the player toward the boss with a weight of min(frame/600,
				// 0.6) * 0.7, which stops growing at 0.42 from frame 360.
				camerafocuspoints.Add(Vector2.Lerp(player.positioncenter(),position + new Vector2(0,100), Math.Min(frame/600f,0.6f) * 0.7f));

				for(int x = 0; x < 3; x++){
					// Weapons 19 to 21 in any of the three slots are refilled to maxammo on every
					// update of this form.
					if(player.weapon[x] >= 19 && player.weapon[x] <= 21){
						player.ammo[x] = maxammo;
					}
				}
				if(frame < 1200){
					// Zoom dips to 0.6 at frame 600 and returns toward 1. The extra focus weight,
					// 1 - cos, runs 0 → 2 → 0 over 1200 frames, so around frame 600 the point is
					// pushed past the boss target.
					zoomtarget = 1f - (float)Math.Sin(frame * MathHelper.Pi/1200) * 0.4f;
					zoomspeed = 0.002f;
					camerafocuspoints.Add(Vector2.Lerp(player.positioncenter(),position + new Vector2(0,-350 + frame/1200f * 250), (float)Math.Cos(frame/1200f * 2 * MathHelper.Pi) * -1 + 1));
				}
				if(frame == 1200){
					zoomtarget = 1f;
					zoomspeed = 0.002f;
				}

				if(frame == 0){
					totalenemies = 4;
				}


				bool dispbar = false;

				float transition = 0;
				float shakesize = 0;
				
				if(frame <= 700 && ! secondform){

				
					// Every 20 ticks a particle column rises at the boss X, with its alpha fading
					// from 1 at frame 0 to 0 at frame 700.
					if(coretimer % 20 == 0){

						float a = MathHelper.Clamp(1 - frame/700f,0,1);
						if(a > 0){
							new Particle(new Vector2(position.X,cameray + screenheight/2),Vector2.Zero,5,60,60,
							new Color(1,1,1,a),
							new Color(0,0,0,a),0,brickheight,new Vector2(0,1),new Vector2(0.2f,1),0).draw = true;
						}
					} 
					coretimer ++;

					// The flash ramps in over 60 ticks and is scaled down as the intro ends.
					transition = MathHelper.Clamp(coretimer/60f,0,1);
					transition *= 1 - frame/700f;
					ScreenFlash(transition,brickheight);


					if(! inDatabase){
						// Outside the database, the intro skips ahead to frame 450 in the final
						// mission and to at least frame 50 elsewhere.
						if(mission == lastmission){ if(frame < 450){ frame = 450;}}
						if(frame < 50){
							frame = 50;
						}

						// The boss rises along a quarter sine from Y -600 to 655. At frame 50 that
						// is sin(0.112) ≈ 0.112, so Y ≈ -600 + 0.112 * 1255 ≈ -459; at frame 700 Y
						// is 655.
						position.Y = MathHelper.Lerp(-600,655,(float)Math.Sin(frame/700f * MathHelper.Pi/2));
					}

				

					if(frame == 600){ Sound.MusicPlayPreLoaded();}

					dispbar = true;
					if(frame == 700){
						endlesstimer.stop = false;
						if(! inDatabase){
						for(int x = 0; x < 3; x++){
							// (3 - x + 2) % 3 gives the three Ulsev the types 2, 1 and 0. skip
							// snaps them into their orbit start points below.
							ulsevs.Add(new Ulsev((3-x + 2) % 3,0,position,true,tex,fx,this));
						}
						skip = true;
						Main.Enemy.healthbardisplay[0] = this;
						}
					}


					// In the database the frame counter gets one extra step per update, and a
					// second one before frame 200, which shortens the intro.
					if(inDatabase){ frame ++;}
					if(inDatabase && frame < 200){
						frame ++;
					}
				} else {
					coretimer = 0;
					// After the intro, shakesize grows from 0 at frame 700 to 1 at frame 1000. The
					// spawning and the Ulsev orbit radius below depend on it.
					shakesize = (frame - 700) / 300f;
					if(shakesize > 1){ shakesize = 1;}

					if(! inDatabase){
					position.Y += (float)Math.Sin(frame/200f)/3;
					}
				}

				if(frame % 5 == 0 && shakesize < 1){
					groundshake = (1-shakesize)*5;
					groundshakeadd = 0.1f;
				}

				if(frame % brickheight == 0){
					Sound.Play("sun",MathHelper.Lerp(0.7f,0.3f,shakesize),0);
				}
				if(frame % 40 == 0){
					// This second rumble stops only when shakesize is exactly 1.
					if((1-shakesize)*0.6f != 0){
						Sound.Play("sun",MathHelper.Lerp(0.6f,0,shakesize),1);
					}
				}


				if(hitpoints > 1){
				if(frame % 2 == 0){
				// Regeneration alternates between the ceiling of a hundredth and the floor of a
				// 65th of the missing health. With 1000 missing, that is +10 on even frames and
				// +15 on odd ones. The ceiling keeps adding at least 1 while hitpoints is below
				// hitpointmax.
				hitpoints += (int)Math.Ceiling((float)(hitpointmax - hitpoints)/100f);
				} else {
				hitpoints += (int)Math.Floor((float)(hitpointmax - hitpoints)/65f);
				}
				}

				// The hit shape is rebuilt on every update: five 110-radius body circles, four
				// tapering circles (110, 80, 50, 20) below them, three 90-radius circles side by
				// side at -80, and one 200-radius circle on the head.
				collisionradius = new List<int>();
				collisionoffset = new List<Vector2>();
				for(int x = 0; x < 5; x++){
					collisionradius.Add(110);
					collisionoffset.Add(new Vector2(0,x*50));
				}
				for(int x = 0; x < 4; x++){
					collisionradius.Add(110 - x*30);
					collisionoffset.Add(new Vector2(0,250 + 50*x));
				}
				for(int x = -1; x <= 1; x++){
					collisionradius.Add(90);
					collisionoffset.Add(new Vector2(x * 40, -80));
				}


				collisionradius.Add(200);
				collisionoffset.Add(headpos);

				// Counts updates since any Gehligrukai last had throne set; a throne spawn below
				// needs 900.
				timesincethrone ++;
				for(int x = 0; x < enemies.Count(); x++){
					if(enemies[x] is Gehligrukai){
						if((enemies[x] as Gehligrukai).throne){
							timesincethrone = 0;
						}
					}
				}

				// The value is -1 during the intro, or while any dead Ulsev is still spawning;
				// otherwise it counts the dead Ulsev. It is fixed at 2 in the database, and once
				// it reaches 3 the boss takes CutsceneMaster, which unlocks the charge meter.
				int aekroscollide = 0;
				if(dispbar){
					aekroscollide = -1;
				} else if(! inDatabase){
						for(int x = 0; x < ulsevs.Count(); x++){
							if(ulsevs[x].dead){
								if(ulsevs[x].spawning){
									aekroscollide = -1;
								} else if(aekroscollide >= 0){
									aekroscollide ++;
								}
							}
						}
				} else {
					aekroscollide = 2;
				}

				if(aekroscollide == 3){
					CutsceneMaster = this;
				}

				int aekrosspawnrate = 6;

				int othersmax, increments;

				// Each dead Ulsev shortens the wave interval (200, 150, 100, 30) and widens the
				// rotation of enemy kinds. The last case also raises the cap on live enemies from
				// 6 to 10.
				if(aekroscollide == 0){
					othersmax = 200;
					increments = 2;
				} else if(aekroscollide == 1) {
					othersmax = 150;
					increments = 3;
				} else if(aekroscollide == 2) {
					othersmax = 100;
					increments = 5;
				} else {
					othersmax = 30;
					increments = 5;
					aekrosspawnrate = 10;
				}

				if(aekroscollide > 0){

				foreach(var v in Items.itempickups){
					// Once any Ulsev is dead, pickups are cleared every update. Health pickups
					// survive unless the player holds three holy weapons.
					if(! (v is Items.HealthPickup) || player.GetNumHolyWeapons() == 3){
						v.delete = true;

					}
				}
				}

				int enemiesalive = 0;
				
				for(int x = 0; x < enemies.Count(); x++){
					if(! (enemies[x] is Aekros || enemies[x] is Ulsev) && ! enemies[x].dead){
						enemiesalive ++;
					}
				}

				if(frame % othersmax == 0 && shakesize >= 1){

				// In the database only a limited number of waves are allowed: (frame - 700 -
				// othersmax) / othersmax must stay below increments.
				if(! inDatabase || (frame - 700 - othersmax)/othersmax < increments){
				if(! Enemy.hixantExists){
				if(enemiesalive < aekrosspawnrate && aekroscollide >= 0){
					bool spawnnew = true;
					// The spawn point is 150 to 199 units from the boss at a random angle, with
					// the vertical offset doubled.
					Vector2 spawnposition = position + AngleToVector(RandAngle())*(float)rand.Next(150,200) * new Vector2(1,2);
					Enemy n;
					// The wave slot is frame / othersmax % increments. For example, othersmax 100,
					// increments 5 and frame 1400 give 14 % 5 = 4, the throne slot. Slot 2 and up
					// only occur once increments is 3 or more.
					if(frame/othersmax % increments == 0){
						Enemy.nextversion = 2;
						n = new Exchikke(5,0,spawnposition,false);
						n.weapondrop = 9;
						n.weapondropsub = 2;
						n.ammodrop = maxammo/4;
						n.willdropweapon = true;
						// Reinforcements drop weapons only while no Ulsev is dead.
						if(aekroscollide != 0){
							n.willdropweapon =false;
						}
						if(aekroscollide == 0){
							n.hitpoints /= 2;
							n.hitpointmax /= 2;
						}
						n.ammochance = 0;
						n.healthchance = 0;
						n.score = 0;
					} else if(frame/othersmax % increments == 1) {
						
						
						Enemy.nextversion = 1;
						n = new Gehligrukai(1,0,spawnposition,true,false);
						(n as Gehligrukai).valkyriedamageoverride = 10;
						n.weapondrop = 1;
						n.weapondrop2 = -1;
						n.willdropweapon = true;
						if(aekroscollide != 0){
							n.willdropweapon =false;
						}
						n.hitpointmax /= 2;
						n.hitpoints /= 2;
						n.ammodrop = maxammo/4;
						n.ammochance = 0;
						n.healthchance = 0;
						n.score = 0;
					} else if(frame/othersmax % increments == 2) {
						
						
						Enemy.nextversion = 2;
						n = new Disaro(0,0,spawnposition,true);
						n.willdropweapon =false;
						n.ammochance = 0;
						n.healthchance = 0;
					} else if(frame/othersmax % increments == 3) {
						
						
						Enemy.nextversion = 0;
						n = new Gehligrukai(0,0,spawnposition,true,false);
						n.willdropweapon =false;
						n.ammochance = 0;
						n.healthchance = 0;
						n.score = 0;
					} else if(timesincethrone < 900) {
						spawnnew = false;
						n = null;
					} else {	
						timesincethrone = 0;
						Enemy.nextversion = 1;
						n = new Gehligrukai(0,1,spawnposition,true,false);
						n.weapondrop = 1;
						n.weapondrop2 = -1;
						n.willdropweapon = true;
						if(aekroscollide != 0){
							n.willdropweapon = false;
						}
						n.hitpointmax /= 2;
						n.hitpoints /= 2;
						n.ammochance = 0;
						n.healthchance = 0;
						n.score = 0;
					}

					if(spawnnew){
					SpawnThroughPortal(n,spawnposition);
					}
				}
				}
				}
				}

				
				if(! inDatabase){
				for(int x = 0; x < ulsevs.Count(); x++){
					// The Ulsev sit 120° apart on a slowly turning ellipse around a fixed Y of
					// 630. The ellipse scale falls from 4 at the end of the intro to 1 at full
					// shake, and each Ulsev closes a twentieth of the gap per update.
					Vector2 ulsevtarget = AngleToVector(x * MathHelper.Pi * 2/3 - frame/400f) 
					* new Vector2(500,400) * (4-shakesize*3);
					Vector2 target = position;
					target.Y = 630f;
					ulsevs[x].position += (target + ulsevtarget - ulsevs[x].position) / 20;
					if(skip){
						// On the spawn frame they start at twice their offset, so they sweep
						// inward.
						ulsevs[x].position = target + ulsevtarget * 2;
					}
				}
				}

				int width = 100;
				int height = 200;
				Rectangle rect = new Rectangle((int)position.X - width, (int)position.Y - height + brickheight, width * 2, height * 2);
				// Player damage applies only after the intro. Each check is preceded by its own
				// "plasma:2" entry, and the head circle is smaller than the 200-radius hit circle.
				if(! dispbar){
				collisioninfo.Add("plasma:2");
				CollisionAABBPlayer(rect,10,this);
				width = 140;
				height = brickheight;
				collisioninfo.Add("plasma:2");
				CollisionAABBPlayer(new Rectangle((int)position.X - width, (int)position.Y - height - 80, width * 2, height * 2),10,this);
				for(int x = 0; x < 4; x++){
					collisioninfo.Add("plasma:2");
					CollisionRadiusPlayer(position + new Vector2(0,250 + 50*x),110 - x*30,10,this);
				}

				collisioninfo.Add("plasma:2");
				CollisionRadiusPlayer(position + headpos,160,10,this);
				}
				// Other enemies, apart from Ulsev, whose position falls inside the body rectangle
				// are nudged away from the boss's position on every update until they leave it.
				for(int x = 0; x < enemies.Count; x++){
					if(enemies[x] != this){
						if(! (enemies[x] is Ulsev)){
							if(rect.Contains((int)enemies[x].position.X, (int)enemies[x].position.Y)){
								enemies[x].position += AngleToVector(AngleTo(position,enemies[x].position));
							}
						}
					}
				}
				base.Update();
			}

			override public void Delete(){

				base.Delete();
			}
			override public void Draw(SpriteBatch spriteBatch,Texture2D[] texture,Texture2D shottexture,Font font){
				// Only stores the font passed in.
				this.font = font;

				

			}

		}
	}
}
