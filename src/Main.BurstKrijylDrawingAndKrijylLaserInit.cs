/*
 * Covers a boss enemy's rendering, minion spawning, reaction to a reflected laser and the dialogue
 * shown after it kills the player, plus a laser shot type it can fire. The rendering pieces share
 * one scaling rule: Rotate and Draw both lerp sizemult toward 1 by cutscenecameraoffset, so the
 * sprite and any rotated offsets grow together during the cutscene. DrawCutscene reuses the
 * position-taking Draw overload to draw the boss shifted down the screen. LaserReflected
 * increments numlasersfired, which KilledPlayerCutscene later reads when choosing its report
 * lines. KrijylLaser builds its optional guide beam in the constructor before calling Init.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Net;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
	{
		public partial class BurstKrijyl : Enemy
		{
			

			public override void OnCameraChange(int move)
			{
				// Shifts the stored move target by the same camera offset as the enemy, so it
				// stays on the same world point; for example X = 300 with move = -50 becomes 250.
				// A zero vector means no target and is left untouched.
				if (movetarget != Vector2.Zero) { movetarget.X += move; }
				base.OnCameraChange(move);
			}
			
            
			Vector2 Rotate(float x, float y)
			{
				// Rotates the offset about the origin by the enemy's angle, then scales it by
				// Lerp(sizemult, 1, cutscenecameraoffset). With sizemult 0.5 and offset 0.5 the
				// factor is 0.75, matching the scale Draw uses for the sprite.
				return RotateVectorAroundPoint(new Vector2(x, y), Vector2.Zero, angle) * MathHelper.Lerp(sizemult, 1, cutscenecameraoffset);
			}

			Vector2 Rotate(Vector2 v)
			{
				return RotateVectorAroundPoint(v, Vector2.Zero, angle) * MathHelper.Lerp(sizemult, 1, cutscenecameraoffset);
			}

			void LightningEffect(float xoffset, float xspeed, float width)
			{
				// Builds one vertical lightning segment 160 units tall, centred xoffset away from
				// the enemy. Both endpoints share the drift in temp but get separate random jitter
				// of up to 2, so the bolt bends as it moves.
				ParticleSp sp = new ParticleSp(ParticleSpType.Lightning);

				sp.position = position + new Vector2(xoffset, -80);
				sp.position2 = position + new Vector2(xoffset, +80);

				Vector2 temp = new Vector2(RandUnit() * xspeed, RandUnit() * 1);
				sp.speed = temp + (AngleToVector(RandAngle()) * RandUnit() * 2);
				sp.speed2 = temp + (AngleToVector(RandAngle()) * RandUnit() * 2);
				// rand.Next's upper bound is exclusive, so the bolt lives 1 to 19 frames; green is
				// likewise random in 0 to 254 over full blue.
				sp.deletetime = rand.Next(1, 20);
				sp.customlasercolor = true; sp.colortarget = new Color((byte)0, (byte)rand.Next(0, 255), (byte)255); sp.laserwidth = width; sp.layer = 0;
			}
			
			Konthet SpawnKonthet()
			{
				// Launch direction is random with length 8. The new minion guards this boss, drops
				// nothing, has 20 hit points and keeps updating off screen.
				Vector2 speed = AngleToVector(RandAngle());
				speed.X *= 8; speed.Y *= 8;
				// Enemy.nextversion is static and is set right before each constructor call, as in
				// every other spawner in this class.
				Enemy.nextversion = 0;
				Konthet k = new Konthet(1, 0, position, true);
				k.type = 27;
				k.ejectfromblocks = true;
				k.SetEnemyToProtect(this);
				k.spawnspeed = speed;
				k.healthchance = 0; k.ammochance = 0; k.hitpoints = 20; k.hitpointmax = 20; k.willdropweapon = false;
                k.processoffscreen = true;
				return k;
			}

			Enemy SpawnBunny()
			{
				Vector2 speed = AngleToVector(RandAngle());
				// Scaling X by 5 and Y by 3 turns the unit direction into an elliptical spread, so
				// bunnies fly wider than they fly high.
				speed.X *= 5; speed.Y *= 3;
				Enemy.nextversion = 2;
				Enemy b = new Waihnt(0, 0, position, true);
				b.type = 2;
				b.spawnframe = 18;
				b.speed = speed;
				b.healthchance = 0; b.ammochance = 0;
				// Boss version 0 spawns 16-HP bunnies; any other version spawns 24-HP ones.
				if (version == 0) { b.hitpoints = 16; b.hitpointmax = 16; }
				else { b.hitpoints = 24; b.hitpointmax = 24; }
				b.willdropweapon = false;
                b.processoffscreen = true;
				return b;
			}
			
			void LaserReflected(Vector2 pos)
			{
				// laserreflectedtime acts as a short lockout, so a reflection landing again inside
				// that window neither deals damage nor resets the laser.
				if (laserreflectedtime > 0) { return; }
				float olddef = defensepercent;
				// defensepercent is overridden for this one Damage call only and restored straight
				// after, so later hits use the normal value.
				defensepercent = 1;
				// Damage is capped at min(500, hitpoints - 1), so this hit can never finish the
				// boss: 300 HP takes 299, 1000 HP takes 500, and 1 HP takes 0.
				Damage(new Vector2(pos.X, cameray), Math.Min(500, hitpoints - 1), NewShotID(), new int[] { }, true, 1, true, 0, Vector2.Zero, 0);
				defensepercent = olddef;
				BigExplosion(pos, 120, 0.4f, 0.7f, Color.Orange);
                FreezeForFrames(brickheight);
                ShakeScreen(brickheight, 20);
				Particle p0 = new Particle(pos, Vector2.Zero, 0, 0.5f, 0, Color.White, Color.TransparentWhite, rand.Next(10, 20), brickheight); p0.rect = new Rectangle(961, 449, 62, 62); p0.draw = true;
				// Eight streak particles spaced 2π/8 apart, with the whole ring turned by 1
				// radian.
				int numstars = 8; float angleoffset = PIf * 2 / numstars;
				for (int n = 0; n < numstars; n++)
				{
					Vector2 sspeed = AngleToVector(n * angleoffset + 1) * 5; int lifespan = 80;
					Particle p = new Particle(pos, sspeed, 4, 3, 3, Color.White, Color.White, 0, lifespan, new Vector2(1, 0.07f), new Vector2(1, 0.01f), AngleTo(Vector2.Zero, sspeed));
					// The acceleration is the starting speed divided by the lifespan, so over the
					// 80 frames it removes the initial speed of 5 in steps of 0.0625.
					p.acceleration = -sspeed / lifespan;
					p.isHitEffect = true;
				}
				// Sets the lockout checked above and restarts the laser timers. numlasersfired
				// feeds the player-killed dialogue.
				laserreflectedtime = 2;
				laserfiretime = 200; laserstep = 10;
				numlasersfired++;
			}

			public override void Delete()
			{
				base.Delete();
			}
			
			public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
			{
				// Caches the first font passed in, because KilledPlayerCutscene builds its
				// dialogue box with this.font and the cutscene path passes no font.
				if (this.font == null) { this.font = font; }
				Draw(spriteBatch, position, texture, shottexture, font);
			}

			/// <summary>
			/// Takes an explicit position so DrawCutscene can draw the boss offset from its real
			/// location.
			/// </summary>
			public void Draw(SpriteBatch spriteBatch, Vector2 position, Texture2D[] texture, Texture2D shottexture, Font font)
			{
                float mult = sizemult;
                mult = MathHelper.Lerp(mult, 1, cutscenecameraoffset);
				// The sprite sheet has 4 columns of 512-pixel cells; spinanimation 6.7 gives frame
				// 6, which is column 2, row 1.
				int framex = (int)spinanimation % 4; int framey = (int)spinanimation / 4;
				Color color = GetDefaultColor();
				// The flash tint only shows while flashtimer is below 0.5.
				if (flash && flashtimer < 0.5f) { color = Color.Lerp(color, new Color(flashcolor, (byte)0), 0.7f); }
				Vector2 scale = Vector2.One;
				// While teleporting, three copies are drawn, each lagging 0.5 behind the previous
				// one in tanimation. The scale follows a vector swept from -90 to 180 degrees plus
				// One: (1,0) at 0 and (0,1) at 1, which squashes each copy one way and then the
				// other. It is blended back toward One as teleportanimation falls. Color carries
				// over between copies, so each copy tints from the previous copy's color.
				if (teleportanimation > 0)
				{
					for (int n = 0; n < 3; n++)
					{
						float tanimation = teleportanimation * 2 - n * 0.5f; tanimation = MathHelper.Clamp(tanimation, 0, 1);
						scale = AngleToVector(MathHelper.ToRadians(-90 + tanimation * 270)) + Vector2.One;
						scale = Vector2.Lerp(scale, Vector2.One, 1 - teleportanimation);
						color = Color.Lerp(color, new Color(1, n / 4f + 0.75f, 0, 0), tanimation);
						// spawnframe stretches the sprite: 0 gives scale (0, 8), a thin tall line,
						// and 20 gives (1, 1). The origin (256, 300) sits below the cell centre,
						// so the sprite scales about that point.
						DrawBasic(spriteBatch, tex, position, new Rectangle(framex * 512, framey * 512, 512, 512), angle, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * scale * mult, color, SpriteEffects.None, new Vector2(256, 300));
					}
				}
				else
				{
					DrawBasic(spriteBatch, tex, position, new Rectangle(framex * 512, framey * 512, 512, 512), angle, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * scale * mult, color, SpriteEffects.None, new Vector2(256, 300));
				}
				if (showreticle)
				{
					// Draws a column of targeters at the boss's X down the whole play height: two
					// per 180-unit block, at 0 and 90. The second is 0.6 times the size of the
					// first.
					for (int y = 0; y < playheight; y += 180)
					{
						float targetsize = 1.2f; if (showbigreticle) { targetsize = 2f; }
						for (int n = 0; n < 180; n += 90)
						{
							// Each targeter is drawn three times, offset by 4, 2 and 0 pixels,
							// layering shadow copies under the top one; the version picks the
							// palette.
							if (version == 0)
							{
								DrawTargeter(spriteBatch, texture[25], new Vector2(position.X, y + n) + (Vector2.One * 4), MathHelper.ToRadians(90), targetsize, new Color((byte)255, (byte)100, (byte)0, (byte)0));
								DrawTargeter(spriteBatch, texture[25], new Vector2(position.X, y + n) + (Vector2.One * 2), MathHelper.ToRadians(90), targetsize, new Color((byte)255, (byte)100, (byte)0, (byte)128));
								DrawTargeter(spriteBatch, texture[25], new Vector2(position.X, y + n) + (Vector2.One * 0), MathHelper.ToRadians(90), targetsize, new Color((byte)255, (byte)0, (byte)0, (byte)255));
							}
							else
							{
								DrawTargeter(spriteBatch, texture[25], new Vector2(position.X, y + n) + (Vector2.One * 4), MathHelper.ToRadians(90), targetsize, new Color((byte)0, (byte)255, (byte)0, (byte)0));
								DrawTargeter(spriteBatch, texture[25], new Vector2(position.X, y + n) + (Vector2.One * 2), MathHelper.ToRadians(90), targetsize, new Color((byte)255, (byte)255, (byte)0, (byte)0));
								DrawTargeter(spriteBatch, texture[25], new Vector2(position.X, y + n) + (Vector2.One * 0), MathHelper.ToRadians(90), targetsize, new Color((byte)255, (byte)255, (byte)255, (byte)0)); //White target
							}
							if (n == 0) { targetsize *= 0.6f; }
						}
					}
				}
			}

			public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
			{
				// The first additive pass draws the positive particles and lightning.
				spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);

				for (int n = 0; n < positiveparticles.Count(); n++)
				{
					spriteBatch.Draw(particlegraphics, positiveparticles[n].position, positiveparticles[n].rect, positiveparticles[n].color, positiveparticles[n].angle, new Vector2(positiveparticles[n].rect.Width / 2, positiveparticles[n].rect.Height / 2), positiveparticles[n].scale, positiveparticles[n].flip, 0);
				}

				for (int n = 0; n < positivelightning.Count(); n++)
				{
					positivelightning[n].Draw(spriteBatch, particlegraphics);
				}
				
				spriteBatch.End();

				spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
								
				// The second pass draws the negative lightning with reverse subtraction, darkening
				// what is underneath. The blend function is set back to Add after End so later
				// drawing is not subtractive.
				device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
				for (int n = 0; n < negativelightning.Count(); n++)
				{
					negativelightning[n].Draw(spriteBatch, particlegraphics);
				}	
				
				spriteBatch.End(); device.RenderState.BlendFunction = BlendFunction.Add;
			}

			void SpawnThroughPortal(int num)
			{
				// No enemies are spawned while inDatabase is set.
				if (inDatabase) { return; }
				for (int n = 0; n < num; n++)
				{
					Vector2 spawnpos = Vector2.Zero; int spawntries;
					// Always makes at least one try at a point 200 units away in a random
					// direction, and retries while the point is off the level, up to 100 tries. If
					// every try fails, the last candidate is used anyway.
					for (spawntries = 0; spawntries == 0 || (!OnLevel(spawnpos, 0) && spawntries < 100); spawntries++) { spawnpos = position + AngleToVector(RandAngle()) * 200; }
					Enemy e;
					if (spawntype == 1)
					{
						Enemy.nextversion = 2;
						e = new Waihnt(0, 0, spawnpos, true);
						e.healthchance = 0; e.ammochance = 0; e.hitpoints = 24; e.hitpointmax = 24; e.willdropweapon = true;
						if (bunnydrop) { e.weapondrop = 8; }
						else { e.weapondrop = 105; }
						// bunnydrop flips after each type-1 spawn, so weapon drops alternate
						// between 8 and 105.
						bunnydrop = !bunnydrop;
					}
					else
					{
						Enemy.nextversion = 1;
						e = new Vopila(0, 0, spawnpos, true);
						e.type = 22;
						e.healthchance = 0; e.ammochance = 0; e.hitpoints = 24; e.hitpointmax = 24; e.weapondrop = 2; e.weapondrop2 = -1; e.willdropweapon = true;
						e.ammodrop /= 2;
					}
                    e.processoffscreen = true;
                    // The enemy is not added directly. It goes into enemyqueue with its X made
                    // camera-relative, and a 100×100 portal is centred on the spawn point.
                    e.donothing = true;
                    EnemyQueue q = new EnemyQueue();
                    q.overrideenemy = e;
                    q.position = spawnpos - new Vector2(camera, 0);
                    enemyqueue.Add(q);
                    SpecialTile p = CreatePortal(new Rectangle((int)(spawnpos.X) - camera - 50, (int)(spawnpos.Y) - 50, 100, 100), null); p.platformtype = 2;
                    SetEnemyQueuePortalStatus();
                    Sound.Play("teleport", 0.5f);
				}
			}

			void DrawTargeter(SpriteBatch spriteBatch, Texture2D texture, Vector2 pos, float angle, float size, Color color)
			{
				int framespeed = 4;
				// cframe advances every 4 frames. Each of the three sprites is skipped in one
				// phase of the 3-phase cycle, so two of the three are visible at any time and the
				// gap rotates.
				int cframe = frame / framespeed;
				if (cframe % 3 != 0) { DrawBasic(spriteBatch, texture, pos, new Rectangle(896, 896, 128, 128), angle, new Vector2(0.3f, 1) * size, color); }
				if (cframe % 3 != 1) { DrawBasic(spriteBatch, texture, pos, new Rectangle(768, 896, 128, 128), angle, new Vector2(0.3f, 1) * size, color); }
				if (cframe % 3 != 2) { DrawBasic(spriteBatch, texture, pos, new Rectangle(640, 896, 128, 128), angle, new Vector2(0.3f, 1) * size, color); }
			}

			Vector2 EyePos()
			{
				// The eye bobs ±5 around 95 units above the position, repeating about every 126
				// frames (2π × 20).
				return position + new Vector2(0, -95 + (float)Math.Sin(frame / 20f) * 5);
			}
			
			public override void DrawCutscene(SpriteBatch spriteBatch, GraphicsDevice device, Texture2D[] texture, RenderTarget2D maintarget, RenderTarget2D temptarget)
			{
				float size = cutscenecameraoffset;
				device.Textures[0] = null;
				//Prepare the environment
				device.SetRenderTarget(0, temptarget);
				// campos pushes the scene down as the cutscene progresses: size 0.5 gives 1050
				// pixels. Everything is composed in temptarget first.
				int campos = (int)(size * 2100);
				device.Clear(ClearOptions.Target, Color.Black, 1, 0);
				spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
				if (stars != null)
				{
					for (int n = 0; n < stars.Count; n++)
					{
						Vector2 newposition = stars[n].position;
						newposition.Y += campos / 4;
						// Stars scroll at a quarter of campos and wrap with modulo screenheight so
						// they tile vertically.
						newposition.Y = newposition.Y % screenheight;
						spriteBatch.Draw(particlegraphics, newposition, stars[n].rect, stars[n].color, stars[n].angle, new Vector2(stars[n].rect.Width / 2), stars[n].scale, stars[n].flip, 0);
					}
				}
				spriteBatch.End();
				
				//Draw Shader
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
				// A black overlay fades from opaque at size 0 to clear at size 1. A gradient band
				// just above campos darkens the edge of the shifted scene.
				spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), null, new Color(0f, 0f, 0f, 1f - size), 0, Vector2.Zero, SpriteEffects.FlipVertically, 0);
				spriteBatch.Draw(gradienttrans, new Rectangle(0, (int)(0), screenwidth, screenheight), null, new Color(0f, 0f, 0.05f, size / 2), 0, Vector2.Zero, SpriteEffects.FlipVertically, 0);
				spriteBatch.Draw(gradienttrans, new Rectangle(0, (int)(campos - 300), screenwidth, 300), null, new Color((byte)0, (byte)0, (byte)0, (byte)230), 0, Vector2.Zero, SpriteEffects.FlipVertically, 0);
				Draw(spriteBatch, position + new Vector2(0, campos), texture, null, null);
				spriteBatch.End();

				//Draw rainbow
				spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
				for (int n = 0; n < particles.Count; n++) //Inbetween
				{
					Vector2 newposition = particles[n].position;
					newposition.Y += campos;
					// Particle alpha ramps with age: currentframe/frames × 2 × A/255, clamped to
					// 0..1. Frame 10 of 40 with A = 255 gives 0.5, and full opacity is reached at
					// half the lifetime.
					Color newcolor = new Color(particles[n].color, MathHelper.Clamp(((float)particles[n].currentframe / (float)particles[n].frames) * 2 * particles[n].color.A / 255, 0, 1));
					spriteBatch.Draw(particlegraphics, newposition, particles[n].rect, newcolor, particles[n].angle, new Vector2(particles[n].rect.Width / 2), particles[n].scale, particles[n].flip, 0);
				}
				// maintarget's contents are sampled here while temptarget is bound, shifted down
				// by campos. Only after that is maintarget bound again, so the finished temptarget
				// can be copied onto it.
				spriteBatch.Draw(maintarget.GetTexture(), new Rectangle(0, campos, screenwidth, screenheight), Color.White);
				spriteBatch.End();
				device.SetRenderTarget(0, maintarget);
				//Draw everything to main
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
				spriteBatch.Draw(temptarget.GetTexture(), new Rectangle(0, 0, screenwidth, screenheight), Color.White);
				spriteBatch.End();
			}
				
			public override bool KilledPlayerCutscene()
			{
				// These effects repeat on every call: the boss becomes invincible, every Hypercube
				// enemy is killed and gravity is zeroed. The dialogue runs only once, guarded by
				// playedCutscene, and true is returned only on that call.
				invincible = true;
                for (int n = 0; n < enemies.Count(); n++)
                {
                    if (enemies[n] is Hypercube)
                    {
                        enemies[n].Death();
                    }
                }
				gravity = 0;
				if (!playedCutscene)
				{
					Cutscene.StartCutscene("KilledPlayer");
					Cutscene.ClearDialogue();
					
					float healthpercent = (float)hitpoints / (float)hitpointmax;
					List<string> success = new List<string>();

                    string failtime; //Used in certain fail states
                    // Pads the minute to two digits for the time stamp, for example 5 becomes
                    // "05".
                    failtime = DateTime.Now.Minute.ToString(); if (failtime.Length == 1) { failtime = "0" + failtime; }
					
					string cheatsuccess;
					string cheatname = "SHE"; string possessive = "HER";
					bool boki = false; bool savant = false;
					// The subject name and pronouns come from the first matching case: both
					// cheats, then either cheat, then the player type, then the default.
					if (Cheats.Active(Cheat.Yinimro) && Cheats.Active(Cheat.Yolomo))
					{
						if (Cheats.Active(Cheat.Buster)) { cheatsuccess = "TANKCRAB"; }
						else { cheatsuccess = "EVIL CRAB"; }
					}
					else if (Cheats.Active(Cheat.Yinimro))
					{
						cheatsuccess = "CLOCK THING";
					}
					else if (Cheats.Active(Cheat.Yolomo))
					{
						cheatsuccess = "FAULTY WASHING MACHINE";
					}
					else if (player is Savant)
					{
						savant = true;
						cheatsuccess = "SENZAE IRGYLZH"; possessive = "HIS"; cheatname = "HE";
					}
					else
					{
						boki = true;
						cheatsuccess = "BOKI LAMIRA";
					}
					
					cheatsuccess = "\"" + cheatsuccess + "\"";

					//Standard dying quotes
					if (!Cheats.AllowSave(new List<Cheat>() { Cheat.Flip, Cheat.Yolomo, Cheat.Yinimro }, false) && numtimesdied == 0)
					{
						success.Add("STATUS REPORT: " + "SUBJECT " + cheatsuccess + " HAS MANAGED TO LOSE AGAINST ME, DESPITE HAVING THE HELP OF SO-CALLED \"CHEAT CODES.\" ENEMY'S THREAT LEVEL HAS NOW BEEN DOWNGRADED TO \"UTTERLY PATHETIC.\"");
					}
					else if (Cheats.Active(Cheat.OneHP) && numtimesdied == 0)
					{
						success.Add("STATUS REPORT: " + "IT APPEARS THAT SUBJECT " + cheatsuccess + " HAS THE STRUCTURAL INTEGRITY OF A TOOTHPICK. DISAPPOINTMENT LEVELS HAVE INCREASED BY APPROXIMATELY 78.21%.");
					}
					else if (numtimesdied == 4)
					{
						success.Add("STATUS REPORT: " + "SUBJECT " + cheatsuccess + " HAS FAILED TO DEFEAT ME 5 CONSECUTIVE TIMES. IT IS MY SPECULATION THAT " + cheatname + " SHOULD DODGE LASERS MORE SKILLFULLY.");
					}
					else
					{
						success.Add("STATUS REPORT: " + "SUBJECT " + cheatsuccess + " SUCCESSFULLY EXTERMINATED. RECORDING THE VAPORIZED PARTICLE COMPOSITION FOR FUTURE ANALYSIS.");
						success.Add("STATUS REPORT: " + "COMBATANT DEFEATED AT " + DateTime.Now.Hour + ":" + failtime + ". DAMAGE SUSTAINED TO EXTERIOR ARMOR IS WITHIN ACCEPTABLE SAFETY THRESHOLD. I AWAIT MY NEXT DIRECTIVE.");
						if (savant)
						{
							success.Add(@"STATUS REPORT: ENEMY SUCCESSFULLY DESTROYED. HAT APPEARS TO BE UNHARMED. I THEREFORE CLAIM THIS ITEM AS A SOUVENIER OF MY VICTORY.");
							success.Add(@"STATUS REPORT: ENEMY HAS BEEN DEFEATED. DEPLOYMENT OF OPTIONAL ""BUG ZAPPER"" ATTACHMENT WAS NOT NEEDED.");
							success.Add(@"STATUS REPORT: FORMER TARGET IDENTIFIED AS ""SENZAE IRGYLZH,"" ONE OF THE GREATEST MINDS IN ZOINCAILLA. HOWEVER, HIS BRAIN IS NOT NEARLY AS EFFECTIVE WHEN IT HAS BEEN TURNED TO VAPOR.");
						}
						else
						{
							success.Add("STATUS REPORT: " + @"ENEMY'S MOLECULAR BONDS HAVE BEEN BROKEN. THEREFORE IT IS SAFE TO ASSUME THAT THE ENEMY WILL NO LONGER BE A THREAT WITHIN THE FORSEEABLE FUTURE.");
							success.Add("STATUS REPORT: " + @"I HAVE SUCCESSFULLY VAPORIZED EVERY TRACE OF OUR ENEMY. IT IS WITHIN PROPER PROTOCOL FOR THIS SITUATION TO DECLARE THAT I AM, INDEED, AMAZING.");
							success.Add("STATUS REPORT: " + @"TARGET'S COORDINATES CANNOT BE IDENTIFIED FOR THE FOLLOWING REASON: I SEEM TO HAVE DESTROYED EVERY SQUARE INCH OF " + possessive + " BODY. MISSION COMPLETE.");
						}
						if (boki)
						{
							success.Add(@"STATUS REPORT: SUBJECT ""BOKI LAMIRA"" HAS BEEN VAPORIZED. THE YARN BALL WAS NOT DEPLOYED, AND WOULD NOT HAVE BEEN EFFECTIVE.");
							if (numlasersfired > 0) { success.Add(@"STATUS REPORT: FORMER TARGET ""BOKI LAMIRA"" HAS BEEN IDENTIFIED AS COLOR-BLIND. WHETHER THAT WAS CAUSED BY MY GIANT LASER BEAM HAS YET TO BE DETERMINED."); }
						}
						if (healthpercent < 0.25f)
						{
							success.Add("STATUS REPORT: " + "SUBJECT " + cheatsuccess + " HAS BEEN OBLITERATED. HOWEVER, MY EXTERIOR HAS TAKEN HEAVY DAMAGE IN THE PROCESS. MAINTENANCE WILL BE NECESSARY.");
						}
						if (numlasersfired == 0)
						{
							success.Add("STATUS REPORT: " + "ENEMY HAS BEEN DEFEATED. HIGH-YIELD WEAPONS WERE NOT NECESSARY. SUBMITTING QUERY AS TO WHY I WAS SENT TO FIGHT SUCH A WEAK FOE IN THE FIRST PLACE.");
						}
						// Kill-type lines are added three times to weight the random pick. With no
						// other extras the pool holds 5 base lines plus these 3, giving a 3/8
						// chance.
						if (player.killedbytype == 2) { for (int n = 0; n < 3; n++) { success.Add("STATUS REPORT: " + "SUBJECT " + cheatsuccess + " HAS BEEN DEFEATED BY... A RABBIT. INSERT APPROPRIATE LEVEL OF LAUGHTER HERE."); } }
						if (player.killedbytype == 22) { for (int n = 0; n < 3; n++) { success.Add("STATUS REPORT: " + "THE \"HOVERCRAB\" INITIATIVE IS SUCCESSFUL. TEST CRAB HAS DEFEATED THE SUBJECT."); } }
					}

					// Picks one line at random, lowercases it, and chooses the speaker by version.
					Cutscene.NonStoppingDialogue(new DialogueBox(success[rand.Next(0, success.Count())].ToLower(), font, new Vector2(400, 120), 500, version > 0 ? "HypercubeKrijyl" : "BurstKrijyl", 1, 0));
					playedCutscene = true;
					return true;
				}
				return false;
			}
		}
		
		public partial class KrijylLaser : EnemyShot
		{
			int timer;
			/// <summary>
			/// laserguide exists only when the guide time is positive; move holds the unit firing
			/// direction.
			/// </summary>
			ParticleSp laser, laserguide;
			Vector2 move;
			int guidetime, lasertime;
			float length;
			
			public KrijylLaser(Vector2 spawnposition, float angle, float length, int Guidetime, int Lasertime, Enemy Owner)
			{
				owner = Owner;
				// Creating the shot shakes the screen and makes it immune to time slowdown. It
				// cannot be reflected, though reflectdamage is set.
				ShakeScreen(20, 15);
				timeslowimmune = true;
				position = spawnposition;
				move = AngleToVector(angle);
				reflectdamage = 40; reflectable = false;
				this.length = length;
				guidetime = Guidetime;
				lasertime = Lasertime;

				// The guide beam starts with both ends at one point, so it has zero length. It
				// begins 100 units behind the spawn point along move, except for a
				// FortressVirsCrystal owner, where it starts on the spawn point.
				if (guidetime > 0)
				{
					laserguide = new ParticleSp(ParticleSpType.Laser);
					if (owner != null && owner as FortressVirsCrystal != null)
					{
						laserguide.position = position; laserguide.position2 = position;
					}
					else
					{
						laserguide.position = position - (move * 100); laserguide.position2 = position - (move * 100);
					}
					laserguide.laserwidth = 0.3f; laserguide.minlaserwidth = 1;
					laserguide.customlasercolor = true; laserguide.particlepercent = 0;
					laserguide.colortarget = new Color((byte)255, (byte)255, (byte)255); laserguide.wrap = false;
				}
				// Init runs last, after every field it might read has been set.
				Init();
			}

			public override void PlayerInit(Vector2 newposition, float newangle, int subtype)
			{
				base.PlayerInit(newposition, newangle, subtype);
				position = position;
				speed.Y = 0;
				// A player-fired laser moves horizontally at 3.5 in the player's facing direction
				// with no vertical speed.
				speed.X = player.direction * 3.5f;
				base.Init();
			}
			
			public override void Init()
			{
				base.Init();
			}
		}

	}
}
