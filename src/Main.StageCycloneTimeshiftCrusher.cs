/*
 * Runs three per-frame stage hazards on a playfield that wraps horizontally, each drawn again at
 * ±playwidth so it shows across the seam. A tornado-like shot fades in and out and pulls and lifts
 * the player. When its lava blend is high it also burns enemies and the player, and a shader draws
 * it. A clock zone drifts with wrapping, emits particles and tests whether a point lies within its
 * radius. A giant crusher steps from warning to crushing, pause and retracting on frame counters,
 * carves terrain, squashes the player and tints the background until it restores the saved colour
 * and deletes itself.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace kitty {
	public partial class Main : Microsoft.Xna.Framework.Game {
		public partial class StageCyclone : EnemyShot {
			
			public override void Update() {
				base.Update();
				
				position = Loop(position);
				
				// maxtime is also decremented below while the player is lifted, so holding the
				// player shortens the cyclone's life.
				if(timer>=maxtime) {
					fading = true;
				}
				
				if(waterIsLava) {
					// Lava blend moves 1/120 per frame toward 1 or 0, so a full change takes 120
					// frames; the clamp keeps it in [0,1].
					lavapercent += 1/(20.0f*6);
				} else {
					lavapercent -= 1/(20.0f*6);
				}
				lavapercent = MathHelper.Clamp(lavapercent, 0, 1);
				
				timer++;
				if(!fading) {
					// Eases toward full strength by 1/30 of the remaining gap each frame, e.g. 0 →
					// 0.033 → 0.066, never quite reaching 1.
					percent += (1-percent)/30;
				} else {
					// Fading is linear: from 1 it takes 120 frames to reach 0 and delete.
					percent -= 1/(20.0f*6);
					if(percent<=0) {
						delete = true;
					}
				}
				
				// Hit points lie 200 px apart down the screen and scroll 30 px per frame, e.g.
				// timer 7 gives 210 % 200 = 10, so points sit at 10, 210, 410 and so on below
				// cameray.
				float ypos = timer*30;
				ypos = ypos%200;
				for(;ypos<screenheight;ypos+=200) {
					float xoff = RandUnit();
					// Each point is jittered sideways by up to 50 px times RandUnit. Its push
					// scales with percent, and its sideways push shrinks as the jitter moves away
					// from the centre line.
					CollisionRadiusEnemy(new Vector2(position.X + xoff*50, cameray + ypos), (int)40, 0, shotid, new int[]{}, true,
										 3*percent, new Vector2((float)Math.Sin(timer/5.0f)*percent*(1-Math.Abs(xoff)), RandUnit()/3));
				}
				
				if(lavapercent>0.5f) {
					// Random.Next(0,10) returns 0 to 9, so each qualifying enemy within 50 px has
					// a 1 in 10 chance per frame of lava damage.
					for(int i=0;i<enemies.Count();i++) {
						if(Math.Abs(enemies[i].position.X - position.X)<50 && rand.Next(0,10)==0 &&
							!enemies[i].acidimmune && !enemies[i].lavaimmune && !enemies[i].invincible && !enemies[i].dead && !enemies[i].spawning && enemies[i].version<3) {
							
							// Keeping the old hitpoints means the lava pillar check runs only on
							// the frame this damage takes the enemy from above zero to zero or
							// below.
							int oldhp = enemies[i].hitpoints;
							enemies[i].Damage(new Vector2(position.X, enemies[i].position.Y), 4, -1, new int[] {-1}, false, 1);
							enemies[i].moltenpercent = 1;
							enemies[i].damagecolor = 0;
							
							if(enemies[i].hitpoints<=0 && oldhp>0) {
								CheckIfExplosionCreatesLavaPillar(enemies[i].position + new Vector2(0, 40));
							}
						}
					}
				}
				
				// Volume target is 1 within 70 px and falls to 0 at 140 px, e.g. 105 px away gives
				// 2 - 1.5 = 0.5, then scaled by strength; volume is only raised here, never
				// lowered.
				float targetvolume = 2f-Math.Abs(player.position.X - position.X)/70;
				if(targetvolume>1) {
					targetvolume = 1;
				}
				targetvolume = targetvolume*percent;
				if(volume<targetvolume) {
					volume = targetvolume;
				}
				
				if(Math.Abs(player.position.X - position.X)<70 && player.alive && player.invincibilityframes==0 && player.crouched!=2) {
					
					// 0 at the centre and 1 at the 70 px edge; the pushes below use
					// (1-distpercent)², so at 35 px they get a quarter of full force.
					float distpercent = Math.Abs(player.position.X - position.X)/70;
					
					float sandstormmul = 1;
					if(IsWeather(WeatherEffect.Sandstorm)) {
						sandstormmul = 2;
					}
					// Drags the player 10% of the horizontal gap per frame, scaled by strength.
					player.position.X += (position.X - player.position.X)*0.1f*percent;
					
					if(player is Savant) {
						player.xspeed += (1-distpercent)*(1-distpercent) * (float)Math.Cos(timer/15.0f) * percent * 3 *sandstormmul;
						player.yspeed += (1-distpercent)*(1-distpercent) * (float)Math.Cos(timer/20.0f) * percent * 3 *sandstormmul;
					} else {
						// Players other than Savant get a sideways push that oscillates with their
						// own vertical speed and facing instead of with the timer.
						player.xspeed += (1-distpercent)*(1-distpercent) * (float)Math.Cos(player.yspeed*player.direction*0.5f) * percent * 3*sandstormmul;
					}
					if(player.input.Left()==input.hold) {
						player.xspeed -= player.direction;
					}
					if(player.input.Right()==input.hold) {
						player.xspeed += player.direction;
					}
					// Momentum closes a fifth of the gap to max(percent, xmomentum), so this step
					// can only raise it.
					player.xmomentum += (Math.Max(percent, player.xmomentum) - player.xmomentum)/5;
					player.xmomentumdamage = true;
					// Above half strength the player is lifted, popped off the ground at yspeed -2
					// and capped at -20 upward. Each such frame also takes one frame off maxtime.
					if(percent>0.5f) {
						player.yspeed -= 0.8f*percent;
						if(player.onground) {
							player.onground = false;
							player.yspeed = -2;
						}
						player.forcefulljump = true;
						if(player.yspeed<-20) {
							player.yspeed = -20;
						}
						maxtime--;
					}
					
					if(lavapercent>0.5f && percent>0.8f) {
						//poison lava effect
						player.lavapercent += lavapercent/10.0f;
						// Math.Max leaves the player's lava value at 2 or more after the
						// increment.
						player.lavapercent = Math.Max(player.lavapercent, 2);
						
						if(!player.Powerup(8)) {
							// Damage is 0.15 per frame at full lava blend and is skipped when
							// Powerup(8) returns true.
							DamagePlayer(player.positioncenter(), 30.0f/200.0f*lavapercent, 0, 0, false);
						}
					}
				}
				
				if(timer%5==0) {
					// The hitboxes above pass shotid, and it is renewed every 5 frames.
					shotid = NewShotID();
				}
				
				if(deleteduringnoweather) {
					// A cyclone flagged this way starts fading as soon as tornado weather ends.
					if(!IsWeather(WeatherEffect.Tornado)) {
						fading = true;
					}
				}
			}
			public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix) {
				float maxspeed = 1;
				
				// Scroll repeats every 35 frames and is shifted by half the strength; yoffset
				// cycles from 0 to 10 over 8600 frames.
				float scroll = (totalframes%35)/35.0f;
				scroll += percent*0.5f;
				
				// The texture is drawn rotated -90°, so its 1024 px height becomes the column's
				// width. Its source strip starts at playheight - cameray to follow the camera.
				Texture2D base_texture = transition;
				
				Effect effect = tornadoEffect;
				effect.Parameters["sandpercent"].SetValue(IsWeather(WeatherEffect.Sandstorm) ? 1 - lavapercent : 0);
				effect.Parameters["colorpercent"].SetValue(lavapercent);
				effect.Parameters["scroll"].SetValue(scroll);
				effect.Parameters["yoffset"].SetValue((totalframes % 8600) / 860.0f);
				
				spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None);
				
				effect.Begin();
				effect.CurrentTechnique.Passes[0].Begin();
				
				float height = 250;
				
				// Width is 250 at full strength and 125 at zero.
				height *= MathHelper.Lerp(0.5f, 1, percent);
				
				float terrainalpha = percent*Math.Min(1-hixantpercent, 1);
				if(IsWeather(WeatherEffect.Sandstorm)) {
					terrainalpha *= 0.7f;
				}
				
				// Copies at ±playwidth are drawn when within 80 px of the screen. For each, a
				// second pass flipped both ways at 60% alpha fills the other side.
				for(int i=-1;i<=1;i++) {
					if(position.X + i*playwidth + maxspeed*80 > 0 && position.X + i*playwidth - maxspeed*80 < screenwidth) {
						for(int j=0;j<2;j++) {
							spriteBatch.Draw(
								base_texture,
								new Vector2(i*playwidth + position.X, screenheight),
								new Rectangle(playheight-cameray, 0, screenheight, 1024),
								new Color(1,1,1, terrainalpha*(float)(1-0.4f*j)),
								-(float)(Math.PI/2),
								new Vector2(0, 512),
								new Vector2(1, height/1024),
								j==1 ? SpriteEffects.FlipVertically | SpriteEffects.FlipHorizontally : SpriteEffects.None,
								0
							);
						}
					}
				}
				
				spriteBatch.End();
				
				effect.CurrentTechnique.Passes[0].End();
				effect.End();
			}
		}
		/// <summary>
		/// A clock-like zone whose type sets its time rate: 0 is half speed, 1 is double, any other
		/// type is normal.
		/// </summary>
		public class Timeshift {
			Vector2 position;
			Vector2 speed;
			public int frame;
			float radius = 150;
			public int type;
			public float activationpercent;
			public Timeshift(Vector2 pos, Vector2 speed, int type) {
				position = pos;
				this.speed = speed;
				this.type = type;
				// A random start frame keeps several zones' animations and particle timing out of
				// step.
				frame = rand.Next(0, 1000);
				timeshifts.Add(this);
			}
			public void Update() {
				// Inside the database view the vertical wrap uses screen height instead of play
				// height.
				int playheight2 = playheight;
				if(inDatabase) {
					playheight2 = screenheight;
				}
				position += speed;
				position.X += cameramove;
				
				// Horizontal wrap moves by one playwidth per frame at most.
				if(position.X<0) {
					position.X += playwidth;
				}
				if(position.X>playwidth) {
					position.X -= playwidth;
				}
				if(loopvertically) {
					// With vertical looping the loops keep Y between cameray and cameray plus the
					// wrap height, however far out it starts.
					for(;position.Y<cameray;position.Y+=playheight2);
					for(;position.Y>cameray+playheight2;position.Y-=playheight2);
				} else {
					if(position.Y<0) {
						position.Y += playheight2;
					}
					if(position.Y>playheight2) {
						position.Y -= playheight2;
					}
				}
				
				// activationpercent is public and only decays here, by 0.1 per frame, so a value
				// of 1 fades out in 10 frames.
				activationpercent -= 1/10.0f;
				if(activationpercent<0) {
					activationpercent = 0;
				}
				
				
				frame++;
				// A particle every 30 frames, with an extra tinted one when the frame is also a
				// multiple of brickheight. Speed is divided and lifetime multiplied by the time
				// rate, so type 0 gives double speed and 60 frames of life.
				if(frame%30==0) {
					if(position.Y<=playheight || loopvertically) {
						Particle p = new Particle(position, speed/GetTimeSpeed(), 3, 0, 5, Color.White, Color.Black, RandUnit()*1, (int)(120*GetTimeSpeed()), 1);
						p.draw = true;
						if(frame%(brickheight)==0) {
							p = new Particle(position, speed/GetTimeSpeed(), -1, 0, 5, GetDistortionColor(RandAngle(), 0.2f), Color.Black, RandUnit()*1, (int)(120*GetTimeSpeed()), 7);
							p.draw = true;
							p.rect = new Rectangle(705, 385, 62, 62);
						}
					}
				}
			}
			public float GetTimeSpeed() {
				if(type==0) {
					return 0.5f;
				} else if(type==1) {
					return 2;
				}
				return 1;
			}
			/// <summary>
			/// The parameter shadows the field and is a Vector2 copy, so wrapping it leaves the
			/// caller's value unchanged.
			/// </summary>
			public bool isCollided(Vector2 position) {
				
				//Wraps the position.X around, so it's as close to this.position.X as it can be.
				float minx = position.X;
				float mindist = Math.Abs(position.X - this.position.X);
				// Of x, x - playwidth and x + playwidth, the copy nearest the centre is kept. E.g.
				// with playwidth 1000 and centre 980, a point at 10 becomes 1010, 30 away.
				if(Math.Abs(position.X-playwidth - this.position.X)<mindist) {
					minx = position.X-playwidth;
					mindist = Math.Abs(position.X-playwidth - this.position.X);
				}
				if(Math.Abs(position.X+playwidth - this.position.X)<mindist) {
					minx = position.X+playwidth;
					mindist = Math.Abs(position.X+playwidth - this.position.X);
				}
				position.X = minx;
				
				//Now for Y
				float miny = position.Y;
				mindist = Math.Abs(position.Y - this.position.Y);
				if(Math.Abs(position.Y-playheight - this.position.Y)<mindist) {
					miny = position.Y-playheight;
					mindist = Math.Abs(position.Y-playheight - this.position.Y);
				}
				if(Math.Abs(position.Y+playheight - this.position.Y)<mindist) {
					miny = position.Y+playheight;
					mindist = Math.Abs(position.Y+playheight - this.position.Y);
				}
				position.Y = miny;
				
				
				// Comparing squared distances avoids a square root: a radius of 150 gives a limit
				// of 22500.
				return DistanceSq(position, this.position) < radius*radius;
			}
			public void Draw(SpriteBatch spriteBatch) {
				// Nothing is drawn while a mission start screen is still running.
				if(missionStartScreen!=null && !missionStartScreen.IsDone()) {
					return;
				}
				int playheight2 = playheight;
				if(inDatabase) {
					playheight2 = screenheight;
				}
				
				
				float sizemul = 1.3f;
				
				Color col;
				if(type==0) {
					col = new Color(128, 128, 255);
				} else if(type==1) {
					col = new Color(255, 128, 128);
				} else {
					col = new Color(128, 255, 128);
				}
				if(type<=1) {
					// For types 0 and 1 the green channel pulses toward 200 in proportion to
					// activation. Other types blend toward a colour whose hue cycles with the
					// frame.
					col.G = (byte)MathHelper.Lerp(128, 200, (float)(Math.Sin(frame/1.4f)*0.5+0.5)*activationpercent);
				} else {
					col = Color.Lerp(col, HSV(frame / 20f, 0.5f, 1, 1), activationpercent);
				}
				
				float alpha = Math.Abs(terrainfadepercent)*0.5f;
				col.A = (byte)(100*alpha);
				
				int cameray2 = 0;
				if(loopvertically) {
					cameray2 = cameray;
				}
				
				for(int i=-1;i<=1;i++) {
					for(int o=-1;o<=1;o++) {
						Vector2 pos = position;
						pos.X += i*playwidth;
						pos.Y += o*playheight2;
						// Hand speed is frame/80, multiplied by 8 for type 1 and divided by 3
						// otherwise.
						float clocked = frame/80.0f;
						if(type==1) {
							clocked *= 8;
						} else {
							clocked /= 3f;
						}
						
						// Each of the nine wrapped copies is drawn only when its radius overlaps
						// the playfield and the camera band.
						if(pos.X + radius > 0 && pos.X - radius < playwidth && pos.Y + radius > cameray2 && pos.Y - radius < cameray2 + playheight2) {
							
							// Two ring layers rotate at different rates and pulse in opposite
							// sizes.
							spriteBatch.Draw(clock, pos, new Rectangle(0,0,256,256), col, frame/200.0f, Vector2.One*128, sizemul*0.9f+(float)Math.Sin(frame/40.0f)*0.1f, SpriteEffects.None, 0);
							spriteBatch.Draw(clock, pos, new Rectangle(0,0,256,256), col, frame/170.0f, Vector2.One*128, sizemul*0.9f-(float)Math.Sin(frame/40.0f)*0.1f, SpriteEffects.FlipHorizontally, 0);
							

							if(type<=1) {
								// Types 0 and 1 draw a face with two hands, the second turning at
								// 1/12 the speed. Other types draw eight hands at differing rates
								// and directions.
								spriteBatch.Draw(clock, pos, new Rectangle(256,0,256,256), new Color(1,1,1,alpha), 0, Vector2.One*128, sizemul, SpriteEffects.None, 0);
								spriteBatch.Draw(clock, pos, new Rectangle(0,256,32,256), new Color(1,1,1,alpha), clocked, new Vector2(16, 128), sizemul, SpriteEffects.None, 0);
								spriteBatch.Draw(clock, pos, new Rectangle(32,256,32,256), new Color(1,1,1,alpha), clocked/12, new Vector2(16, 128), sizemul, SpriteEffects.None, 0);
							} else {
								spriteBatch.Draw(clock, pos, new Rectangle(256,256,256,256), new Color(1,1,1,alpha), 0, Vector2.One*128, sizemul, SpriteEffects.None, 0);
								
								for(int p=0;p<4;p++) {
									spriteBatch.Draw(clock, pos, new Rectangle(64+p*32,256,32,256), new Color(1,1,1,alpha), -clocked*(2.3f+p*0.4f), new Vector2(16, 128), sizemul, SpriteEffects.None, 0);
								}
								
								for(int p=0;p<4;p++) {
									spriteBatch.Draw(clock, pos, new Rectangle(64+p*32,256,32,256), new Color(1,1,1,alpha), -clocked*(-1.1f+p*0.9f), new Vector2(16, 128), sizemul, SpriteEffects.None, 0);
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// The crusher is a shot that keeps reflection off, ignores time slowing and pierces. The
		/// constructor registers it, saves the background colour for restoring at the end, and
		/// keeps a sound only when playsound is set.
		/// </summary>
		public class GiantCrusher : EnemyShot {
			enum CrushState
			{
				Warning,
				Crushing,
				Pause,
				Retracting
			}
			public int timer;
			float phasetimer;
			public bool deleting;
			float bgpercent = 1;
			Texture2D image;
			float shakepercent;
			float retractspeeddecrement;
			CrushState state;
			Color bgcolor;
			SoundEffectInstance sound;
			bool playsound;
			public GiantCrusher(float x, Texture2D img, bool playsound) {
				reflectable = false;
				SetTerrainGeneratorMode(false);
				
				position.X = x;
				position.Y = 0;
				
				state = CrushState.Warning;
				
				enemyshots.Add(this);
				
				bgcolor = bg.bgcolor1;
				
				timeslowimmune = true;
				
				image = img;
				
				piercing = true;
				
				this.playsound = playsound;
				if(playsound) {
					sound = Sound.Play("maszylgappear", 1, -0.5f);
				}
			}
			public override void Update() {
				// The box has zero height unless a phase sets it, and terrain is carved at the end
				// only when the height is positive.
				Rectangle boxtodestroy = new Rectangle(-180, 0, 360, 0);
				if(state==CrushState.Warning) {
					// The alarm sounds at phase frames 0, 120 and 240.
					if(phasetimer%120==0 && phasetimer/120<3 && playsound) {
						Sound.Play("alarm");
					}
					phasetimer++;
					
					// Shake stays 0 until frame 200 and would reach 1 at 400, but the warning ends
					// after frame 300, so it peaks near 0.5.
					shakepercent = MathHelper.Clamp(phasetimer/200.0f-1, 0, 1);
					
					// Descends 1 px per frame to y 150, carving a 21 px box every 20 frames.
					if(position.Y<150) {
						position.Y += 1;
						if(phasetimer%20==0) {
							boxtodestroy.Height = 21;
						}
					} else {
						if(playsound) {
							sound.Volume = Math.Max(0, sound.Volume - 0.05f);
						}
					}
					
					if(phasetimer>300) {
						phasetimer = 0;
						state = CrushState.Crushing;
						if(playsound) {
							sound = Sound.Play("maszylgappear");
						}
					}
				} else if (state == CrushState.Crushing) {
					// Drops 5 px per frame and carves 26 px every 5 frames, covering the 25 px
					// travelled with overlap.
					position.Y += 5;
					if(phasetimer%5==0) {
						boxtodestroy.Height = 26;
					}
					
					phasetimer++;
					for(int i=-1;i<=1;i++) {
						// Outside Mission mode the hazard box is repeated at ±playwidth.
						if(i==0 || gamemode!=GameMode.Mission) {
							collisioninfo.Add("stagehazard:1");
							
							CollisionAABBEnemy(new Rectangle((int)position.X-170+i*playwidth, 0, 340, (int)position.Y+40), 255, shotid, new int[]{}, true, 1, true, 5, new Vector2(0, 1));
						}
					}
					// Landing counts only past half the play height. The crusher then backs up 1
					// px at a time until it leaves solid terrain and the play area bottom.
					if((TerrainCheckSpecific(position - new Vector2(camera, 0)) == 2 || position.Y > playheight)&& position.Y > playheight/2) {
						while((TerrainCheckSpecific(position - new Vector2(camera, 0)) == 2 || position.Y > playheight)&& position.Y > playheight/2) {
							position.Y -= 1;
						}
						state = CrushState.Pause;
						ShakeScreen(120, 20);
						shakepercent = 0;
						phasetimer = 0;
						
						if(playsound) {
							sound.Stop();
							Sound.Play("explode2", 1, 1);
							Sound.Play("explode2");
							Sound.Play("explode2", 1, -1);
							Sound.Play("explode", 1, -0.34f);
							Sound.Play("explode", 1, -1);
							Sound.Play("decompression");
						}
						
						//particles
						for(int i=0;i<100;i++) {
							Particle p = new Particle(new Vector2(position.X + RandUnit()*180, position.Y) + AngleToVector(RandUnit())*5*shakepercent, Vector2.Zero,
													  4, 0, 2, Color.White, Color.TransparentWhite, RandUnit(), rand.Next(40, 240));
							p.acceleration = new Vector2(0, -0.05f*(float)rand.NextDouble());
						}
					}
				} else if (state == CrushState.Pause) {
					phasetimer++;
					// phasetimer is a float, so the tint fades smoothly, e.g. 1 - 60/120 = 0.5 at
					// frame 60.
					bgpercent = 1-phasetimer/120;
					if(phasetimer>=120) {
						state = CrushState.Retracting;
						if(playsound) {
							sound = Sound.Play("maszylgappear", 0.8f, -0.4f);
						}
						phasetimer = 0;
						if(gamemode!=GameMode.Mission) {
							SetTerrainGeneratorMode(true);
						}
					}
				} else if (state == CrushState.Retracting) {
					bgpercent = 0;
					// Rises at 8 px per frame normally. After a squash resets the decrement to 1
					// it starts at 1 px per frame and recovers over 30 frames.
					position.Y -= 8-retractspeeddecrement*7;
					retractspeeddecrement -= 1/30.0f;
					if(retractspeeddecrement<0) {
						retractspeeddecrement = 0;
					}
					// Once above the top it lowers any sound and restores the saved colour,
					// deleting itself after 60 more frames.
					if(position.Y<0) {
						phasetimer++;
						if(playsound) {
							sound.Volume = Math.Max(0, sound.Volume - 1/60.0f);
						}
						bg.bgcolor1 = bgcolor;
						if(phasetimer>60) {
							delete = true;
							if(playsound) {
								sound.Stop();
							}
						}
					}
				}
				
				float particlex = position.X + RandUnit()*180;
				if(state==CrushState.Warning || state==CrushState.Crushing) {
					Particle p = new Particle(new Vector2(particlex, position.Y) + AngleToVector(RandUnit())*5*shakepercent, Vector2.Zero,
											  4, 0, 2, Color.White, Color.TransparentWhite, RandUnit(), rand.Next(40, brickheight));
					p.acceleration = new Vector2(0,-0.1f);
					if(state==CrushState.Crushing) {
						for(int i=0;i<4;i++) {
							new Particle(new Vector2(particlex, position.Y-40) + AngleToVector(RandUnit())*5*shakepercent, new Vector2(0, -10),
										 5, 4, 4, Color.White, Color.TransparentWhite, 0, rand.Next(10, 20), new Vector2(0,1), new Vector2(0.05f,1), 0);
						}
					}
				}
				
				int squishheight = 80;
				// Players in the 20 px bands just inside either edge are pushed out to the edge at
				// ±180.
				if(player.position.Y - squishheight < position.Y) {
					if(player.position.X > position.X - 180 && player.position.X < position.X - 160) {
						player.position.X = position.X - 180;
					}
					if(player.position.X < position.X + 180 && player.position.X > position.X + 160) {
						player.position.X = position.X + 180;
					}
				}
				
				if(player.position.X > position.X - 180 && player.position.X < position.X + 180 && player.position.Y - squishheight <= position.Y) {
					// Only a grounded player not on a platform, or a stunned one, is crushed;
					// otherwise the player is pushed to 80 px below the crusher.
					if((player.onground && player.onPlatformTime<=0) || player.stunframes>0) {
						if(state ==CrushState.Crushing || state ==CrushState.Pause) {
							//Player has been destroyed
							if(player is Savant) {
								if(player.dodgerolltime>0) {
									player.dodgerolltime = 0;
								}
							}
							collisioninfo.Add("crusher:1");
							DamagePlayer(position, 35, 2, 0, true);
							collisioninfo.Clear();
							player.yspeed = 0;
							player.squishpercent = 1;
							retractspeeddecrement = 1;
							if(player.position.Y<position.Y) {
								player.position.Y = position.Y;
							}
						}
						if(state==CrushState.Retracting || state==CrushState.Pause || state==CrushState.Crushing) {
							// Squash follows the gap below the crusher, e.g. 40 px below gives 1 -
							// 40/80 = 0.5, clamped to [0,1].
							player.squishpercent = 1 - (player.position.Y - position.Y)/squishheight;
							player.squishpercent = MathHelper.Clamp(player.squishpercent, 0, 1);
							retractspeeddecrement = 1;
						}
					} else {
						player.position.Y = position.Y + squishheight;
					}
					if(player.yspeed<0) {
						player.yspeed = 0;
					}
				}
				
				if(!delete) {
					float c = bgcolor.R/255.0f;
										
					// Pulls the saved red toward 0.7 on a cosine of roughly 82 frames, scaled by
					// the fading tint.
					c = MathHelper.Lerp(c, 0.7f, ((float)Math.Cos(timer/13.0f)*-0.5f + 0.5f) * bgpercent);
					
					bg.bgcolor1.R = (byte)(c*255);

					if(boxtodestroy.Height>0)
						DestroyTerrainBox(position - new Vector2(0, boxtodestroy.Height), boxtodestroy);
				}
				timer++;
				base.Update();
			}
			
			public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture) {
			}
			public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix) {
				
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
				
				// Clamping stops the stretched top row from sampling the texture's opposite edge.
				device.SamplerStates[0].AddressV = TextureAddressMode.Clamp;
				
				Vector2 shake = AngleToVector(timer*70)*(shakepercent)*4;
				
				// Green and blue dip to as low as 0.6 with the tint, giving a pulsing red cast.
				Color col = new Color(1f, 1f - ((float)Math.Sin(timer/5.0f)*0.2f+0.2f)*bgpercent, 1f);
				col.B = col.G;
				
				for(int i=-1;i<=1;i++) {
					if(position.X + i*playwidth + 256 > 0 && position.X + i*playwidth - 256 < screenwidth) {
						// Below y 500, the image's top row is stretched from the screen top to
						// fill the shaft above the 512 px sprite. That sprite's origin of
						// (256,500) places its bottom 12 px below the position.
						if(position.Y>500) {
							spriteBatch.Draw(image, new Vector2((int)position.X + i*playwidth, 0) + shake, new Rectangle(0, 0, 512, 1), col, 0, new Vector2(256, 0), new Vector2(1, (int)position.Y-500), SpriteEffects.None, 0);
						}
						
						spriteBatch.Draw(image, TruncVector(position) + new Vector2(i*playwidth, 0) + shake, new Rectangle(0, 0, 512, 512), col, 0, new Vector2(256, 500), 1, SpriteEffects.None, 0);
					}
				}
				
				spriteBatch.End();
			}
		}
		public partial class Buzzsaw : Enemy {
			public float retractpercent;
			public int stemdirection;
			public int stemlength;
			public float spinspeed;
			public float rotation;
			public bool retracting;
		}
	}
}
