/*
 * Runs the Arikan boss's attack choices, collision responses, damage handling, drawing and the
 * line he says after beating the player. Attack and AttackPrep check IsGemReady and GroundInWay
 * before committing. Committing to a non-forward attack turns off the gem for that type and lights
 * a random unlit one. Damage scales hits by elapsed frames, version and shot type, and keeps
 * hitpoints from resting at 1 until diedonce is set. DrawSpecial draws additive trail ghosts, back
 * gems, the body through the enemyEffectH effect, then front gems, each in separate SpriteBatch
 * Begin/End pairs; DrawCutscene adds the cut-in banners and clash icons.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
namespace kitty
{
	public partial class Main : Game
	{

		//class that handles ArikanD
		//he is capable of handling multiple attacks and has a few different movements
		//he tries to keep a tolerable distance from the player as he fights
		public partial class ArikanD : Enemy
		{
			//enums for action types
			public enum Action
			{
				open = 0, stand = 1, dash = 2, attack = 3, stunned = 4, poweringup = 5, dying = 6, taunt = 7, clashing = 8, retreatlight = 9
			}

            /// <summary>
            /// Switching animation also zeroes animframe and looptimes, so the new animation starts
            /// at its first frame and GetAnimationPercent starts again from zero.
            /// </summary>
            public void SetAnimation(int anim)
			{
				animation = anim;
				animframe = 0;
				looptimes = 0;
			}

			float GetAnimationPercent()
			{
				// Frames played so far, counting full loops through column 1 of the animations
				// row, divided by column 1 times column 4. This is the share of the whole
				// animation already played, and the gleam effect in DrawArikan reads it.
				return (animframe + animations[animation, 1] * looptimes) / (animations[animation, 1] * animations[animation, 4]);


			}
			/// <summary>
			/// Returns false while an astral drill exists and is not flagged delete. The six
			/// forward Shot and Drill types need no gem. Any other type is looked up in overrides,
			/// and the gem flag at the same index is returned.
			/// </summary>
			bool IsGemReady(AstralDrill.DrillTypeOverride type)
			{
				if (astral != null && !astral.delete)
				{
					return false;
				}
				if (type == AstralDrill.DrillTypeOverride.ShotF || type == AstralDrill.DrillTypeOverride.ShotFU || type == AstralDrill.DrillTypeOverride.ShotFD || type == AstralDrill.DrillTypeOverride.DrillF || type == AstralDrill.DrillTypeOverride.DrillFU || type == AstralDrill.DrillTypeOverride.DrillFD)
				{
					return true;
				}
				int i = 0;
				// The loop has no bound, so type must appear in overrides.
				while (overrides[i] != type)
				{
					i++;
				}
				return gems[i];
			}
			//checks if he is off cooldown and randomly decides to attack
			bool AttackRandomly()
			{
				// Allowed only after randomattacktimer passes 180. Even then, rand.Next(0, 100)
				// gives 0..99, so each call has a 1 in 100 chance.
				return randomattacktimer > 180 && rand.Next(0, 100) == 0;
			}
			
			bool AttackPrep(AstralDrill.DrillTypeOverride type)
			{
				// The cooldown restarts before any check, so a refused attempt also waits another
				// 180 ticks in AttackRandomly.
				randomattacktimer = 0;
				if (!(astral != null && !astral.delete))
				{
					if (IsGemReady(type))
					{
						// Terrain only blocks the attack while the player has control; otherwise a
						// ready gem is enough.
						if (GroundInWay() && player.control)
						{
							return false;
						}
						return true;
					}
				}
				return false;
			}
			//checks if terrain blocks the way to the nearest player
			bool GroundInWay()
			{
				// Casts six sample lines toward the nearest player, each shifted 20 units from the
				// direct line in directions 0, 60, ... 300 degrees. Returns false as soon as one
				// line touches no terrain, and true only when all six are blocked.
				float angle = 60;
				for (int i = 0; i < 6; i++)
				{
					//first, assume that it will hit
					bool willhit = true;
					
					float vectorto = Distance(position, GetNearestPlayer(position));
					Vector2 target = GetNearestPlayer(position) - position;
					// j runs from 0 to 1 along the line in steps of 0.5 / distance, so there is a
					// sample about every half unit. For example, a distance of 100 gives a step of
					// 0.005 and 200 samples.
					for (float j = 0; j < 1; j += 0.5f / vectorto)
					{
						if (TerrainCheckCamera(position + target * j + AngleToVector(i * MathHelper.ToRadians(angle)) * 20))
						{
							willhit = false;
						}
					}
					if (willhit)
					{
						return false;
					}
				}
				return true;
			}
			//readies an attack with gem checks
			bool Attack(AstralDrill.DrillTypeOverride type)
			{
				int stacks = 1;
				if (this.phase == 1)
				{
					stacks++;
				}

				if (version > 0)
				{
					stacks++;
				}

				// Forward Shot and Drill types skip all gem handling. Every other type needs no
				// live astral drill and a lit gem at the type's index in overrides.
				if(type != AstralDrill.DrillTypeOverride.DrillF && type != AstralDrill.DrillTypeOverride.DrillFD && type != AstralDrill.DrillTypeOverride.DrillFU && type != AstralDrill.DrillTypeOverride.ShotF && type != AstralDrill.DrillTypeOverride.ShotFD && type != AstralDrill.DrillTypeOverride.ShotFU) { 
				if (astral != null && !astral.delete)
				{
					return false;
				}
				int spaceindex = 0;
				while (overrides[spaceindex] != type) {
					spaceindex++;
				}
				if (!gems[spaceindex]) {
					return false;
				}

					// Spending the gem moves it. The loop draws from slots 0..4 until it finds an
					// unlit one, lights it, then clears the spent slot. At least one of the first
					// five must be unlit, or the loop never ends. The spent slot is lit, so it
					// can't be drawn.
					if (astral == null || astral.deleting || astral.delete) {

						int newactivegem = rand.Next(0, 5);
						while (gems[newactivegem]) {
							newactivegem = rand.Next(0, 5);
						}

						gems[newactivegem] = true;
						gems[spaceindex] = false;
		}
				}
					// Committing the attack: turns toward the player, stores the type for the
					// attack action, and zeroes the action timer, drill power and diagonal timer.
					FacePlayer();
					action = Action.attack;
					nextattack = type;
					actiontimer = 0;
					drillpower = 0f;
				diagonalattacktime = 0;
				return true;
			}
			void FacePlayer() {
				// When the X positions match exactly, the sign is 0 and direction keeps its old
				// value, so it stays at ±1.
				int worldCorrectSign = Math.Sign(player.position.X - position.X);
				if (worldCorrectSign != 0)
				{
					direction = worldCorrectSign;
				}
			}

			//the bouncy physics affect when he hits something
			public override void HitBottom()
			{
				onPlatform = true;
				onground = true;
				// Caps downward speed at 1 on landing and lifts him one unit off the surface.
				if (speed.Y > 1)
				{
					speed.Y = 1;
				}
				position.Y -= 1;
            }
			public override void HitSide(int side)
			{
                numpixelsonground++;
				// When the hit side equals |speed.X| (e.g. side 1 and speed.X of ±1), a third of
				// side is added to speed.X.
				if (Math.Abs(speed.X) == side)
				{
					speed.X += side / 3f;
				}
				// Keeps the size of movedir.X but points it away from the hit side: side 1 gives a
				// negative X.
				movedir.X = Math.Abs(movedir.X) * -side;
				base.HitSide(side);
			}
			public override void HitTop()
			{
				// Upward speed is only cancelled after the first 10 ticks of the current action.
				// Any ceiling hit clears the double jump.
				if (speed.Y < 0 && actiontimer > 10)
				{
					speed.Y = 0;
				}
				hasDoubleJump = false;
				base.HitTop();
			}

			//does nothing
			public override void Delete()
			{
				

				base.Delete();
			}

			//handles damage
			public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
			{
				//guards against damage when hes semiinvincible
				if (semiinvincible && hitpoints < hitpointmax - 20)
				{
					return DamageRet.Miss;
				}
				
				// Hits while the player lacks control or during a cutscene do nothing.
				if(!player.control || Cutscene.inCutscene) return DamageRet.Miss;

				// Grows linearly from 1 at frame 3000 to 2 at frame 6000. Frame 4500 gives 1.5.
				// Upgraded versions always use 1.
				float multiplier = 1 + MathHelper.Clamp((frame - 3000f) / 3000f, 0f, 1f);
				if (version > 0)
				{
					multiplier = 1;
				}

				damage = (int)(damage * multiplier);
				// A hit whose shottype is exactly the single value 19 is multiplied again, by 1.3,
				// or 1.5 when upgraded. For example, damage 10 becomes 13 or 15.
				if (shottype.Length == 1 && shottype[0] == 19)
				{
					float levelmultiplier = 1.3f;
					if (version > 0)
					{
						levelmultiplier = 1.5f;
					}
					damage = (int)Math.Round(damage * levelmultiplier);
				}

				// All other hits, including multi-entry shottypes that start with 19, have their
				// knockback cut to a third.
				if (shottype.Length < 1 || shottype[0] != 19)
				{
					hitknockback /= 3;
				}
				//determines the dialogue he says when he's semiinvincible
				if (semiinvincible && waitingtime < 1200 + 1)
				{

					// Setting waitingtime to 1201 fails the check above, so the taunt plays once
					// unless waitingtime is lowered again.
					waitingtime = 1200 + 1;

					if (CheckCollisionInfo("stomp") > 0)
					{
						Cutscene.NonStoppingDialogue(new DialogueBox("You immature little creature, I am not a trampoline!", this.font, new Vector2(200, 200), 400, "Arikan", 1));
					}
					else
					{
						// The second taunt is skipped while the player is controlling an enemy.
						if(player.enemycontrolling == null)
						Cutscene.NonStoppingDialogue(new DialogueBox("Hmph, so you wish to fight with your own four hands? Be warned, for I shall still hold nothing back!", this.font, new Vector2(200, 150), 400, "Arikan", 1));

					}
				}
				DamageRet ret = base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
				//saves the death of  the boss if it's damaged while at 1 hp

				if (hitpoints == 1 && !diedonce)
				{
					hitpoints++;
				}
				return ret;
			}

			public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
			{
				// Only stores the font on first call; Damage and KilledPlayerCutscene pass it to
				// their dialogue boxes. The body is drawn in DrawSpecial.
				if (this.font == null)
				{
					this.font = font;
				}
			}
			public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
			{

				if (donotdraw)
				{
					return;
				}
				// On-top drawing shows only the plain white body and stops here, and nothing at
				// all at 1 hitpoint or less or once dead.
				if (drawOnTop)
				{
					if (hitpoints <= 1 || dead)
					{
						return;
					}
					DrawArikan(Color.White, spriteBatch, Vector2.Zero);
					return;
				}


				// DrawGems takes the gem states as floats, 1 for lit and 0 for unlit.
				float[] bools = new float[gems.Length];
				for (int i = 0; i < bools.Length; i++)
				{
					if (gems[i])
					{
						bools[i] = 1f;
					}
					else
					{
						bools[i] = 0f;
					}
				}

				//picks the color of arikan's trail
				Color magenta;
				// Trail colour: version 0 is grey in phase 0 and blue in phase 1. Upgraded
				// versions are purple in phase 0, and in later phases a hue that cycles with frame
				// / 60.
				if (version == 0)
				{
					if (phase == 0)
					{
						magenta = new Color(128, 128, 128);
					}
					else
					{
						magenta = new Color(0, 128, 255);
					}
				}
				else
				{
					if (phase > 0)
					{
						magenta = HSV(frame / 60f, 0.8f, 1, 1f);
					}
					else
					{
						magenta = new Color(128, 0, 255);
					}
				}
				if (!spawning)
				{
					spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
					

					int i = 0;
					Vector2 posavg = Vector2.Zero;
					float trailwidth = 20f;
					if (phase == 1)
					{
						trailwidth = 10f;
					}
					// Four ghosts at j = offset, offset + 0.25 and so on. The offset is the
					// fractional part of frame / trailwidth divided by 4, so the ghosts slide
					// along. For example, frame 30 with width 20 gives j = 0.125, 0.375, 0.625,
					// 0.875. Phase 1 halves trailwidth, so the ghosts scroll twice as fast.
					for (float j = (frame / trailwidth) % 1 / 4; j < 1; j += 0.25f)
					{
						// posavg is a running sum that is never divided. Each ghost adds the
						// lastpositions entries with index below j * 15 and skips indexes past the
						// list's end. j = 0.375 has summed entries 0..5.
						while (i < j * 15)
						{
							if (i < lastpositions.Count())
							{
								posavg += lastpositions[i];
							}
							i++;
						}
						// Upgraded or phase 1 draws two ghosts per step, one rising up to 30 units
						// and one trailing behind and below. Every ghost fades as 1 - j.
						if (version > 0 || phase == 1)
						{
							DrawArikan(new Color(magenta, 1 - j), spriteBatch, new Vector2(0, j * -30) + posavg);
							DrawArikan(new Color(magenta, 1 - j), spriteBatch, new Vector2(j * direction * -20, j * 30) + posavg);
						}
						else
						{

							DrawArikan(new Color(magenta, 1 - j), spriteBatch, posavg);
						}
					}
					spriteBatch.End();
				}
				// Back gems come after the additive trail pass and before the body. Upgraded
				// versions then tint the body: a reversed hue cycle in phase 1, otherwise yellow
				// pulsing with sin(frame / 3).
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
				if (hitpoints > 1)
				{
					player.DrawGems(spriteBatch, position, particlegraphics, false, 1, bools, gemanimation, 1);
				}


				if (version > 0)
				{
					float a = (float)Math.Sin(frame / 3f) * 0.5f + 0.5f;
					if (phase == 1)
					{
						DrawArikan(HSV(-frame / 20f, 1f, 1, 1), spriteBatch, Vector2.Zero);
					}
					else
					{
						DrawArikan(new Color(a, a, 0, 1), spriteBatch, Vector2.Zero);
					}
				}
				spriteBatch.End();
				// Immediate sort mode makes the enemyEffectH pass begun next apply to the body
				// drawn inside it. Upgraded versions blend additively.
				if (version > 0)
				{
					spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);
				}
				else
				{
					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);
				}
				Effect flicker = enemyEffectH;
				flicker.Begin();
				flicker.CurrentTechnique.Passes[0].Begin();
				if (version > 0)
				{
					DrawArikan(new Color(1, 1, 1, GetDefaultAlpha()), spriteBatch, Vector2.Zero);


				}
				else
				{
					// Version 0 draws the body in red, upgraded versions in white, both at
					// GetDefaultAlpha.
					DrawArikan(new Color(1, 0, 0, GetDefaultAlpha()), spriteBatch, Vector2.Zero);

				}
				spriteBatch.End();
				flicker.CurrentTechnique.Passes[0].End();
				flicker.End();
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
				

				// Front gems are drawn last so they sit over the body.
				if (hitpoints > 1)
				{
					player.DrawGems(spriteBatch, position, particlegraphics, true, 1, bools, gemanimation, 1);
				}
				spriteBatch.End();

				//flashes the screen brightly while arikan dies
				if (spawning && deadframes < 30 && hitpoints <= 1)
				{
					// No camera matrix here, so the quad covers the whole screen. Alpha is 1 -
					// (deadframes % 10) / 10, giving three flashes over 30 frames; deadframes 13
					// gives 0.7.
					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
					
					spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(1, 1, 1, 1 - (deadframes % 10) / 10f));
					spriteBatch.End();
				}




				
			}
			//draws the cut-in banners and the clashing effect
			public override void DrawCutscene(SpriteBatch spriteBatch, GraphicsDevice device, Texture2D[] texture, RenderTarget2D maintarget, RenderTarget2D temptarget)
			{
				if (inEnemyCutscene)
				{
					//first, it goes over each banner

					for (int i = 0; i < 2; i++)
					{

						// Banner 0 takes side = direction and sits at height 430; banner 1 takes
						// -direction and sits at 170.
						int side = (i * 2 - 1) * -direction;
						int height = 300 - 130 * (i * 2 - 1);



						

						int currcutinanimation = cutinanimation;
						// Banner 0 starts 40 ticks later than banner 1, and each opens over 15
						// ticks. wobblex follows a sine ease from 0 to 200.
						float animationscale = MathHelper.Clamp((currcutinanimation - (1 - i) * 40) / 15f, 0, 1f);

						

						int wobblex = (int)(200 * (float)Math.Sin(animationscale * Math.PI / 2));

						// Capping by |cutinanimation - 100| / 10 pinches the banner shut in the
						// ten ticks either side of 100. wobbley is the drawn banner height, from 0
						// to 200.
						animationscale = Math.Min(animationscale, Math.Abs(currcutinanimation - 100) / 10f);

						

						int wobbley = (int)(200 * (float)Math.Sin(animationscale * Math.PI / 2));

						

						int cutinoffsetnx = i;
						int cutinoffsetscrollx = currcutinanimation * 30 * side;

						Color glowcolor = Color.Blue;
						Color darkcolor = Color.Black;
						if (i == 1)
						{
							glowcolor = Color.Red;
							darkcolor = Color.Black;
						}
						
						spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
						
						// Wrap addressing lets cutinoffsetscrollx, which grows 30 units a tick,
						// scroll the dark layer past the texture's width.
						device.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
						device.SamplerStates[0].AddressV = TextureAddressMode.Wrap;

						
						if (wobbley > 0)
						{
							// White strip 2 pixels taller than the banner on each edge, drawn
							// first as its border.
							spriteBatch.Draw(whitepixel, new Rectangle(0, height - wobbley / 2 - 2, screenwidth, wobbley + 4), new Rectangle?(new Rectangle(0, 512, screenwidth, wobbley)), Color.White);
						}
						spriteBatch.Draw(tex[2], new Rectangle(0, height - wobbley / 2, screenwidth, wobbley), new Rectangle?(new Rectangle(0, 512, screenwidth, wobbley)), glowcolor);

						
						spriteBatch.Draw(tex[2], new Rectangle(0, height - wobbley / 2, screenwidth, wobbley), new Rectangle?(new Rectangle(cutinoffsetscrollx, 768, screenwidth, wobbley)), darkcolor);

						//arikan, finally
						int cutinbaseoffsetx = 400 + currcutinanimation * -side;
						if (i == 1)
						{
							cutinbaseoffsetx += 200 * side;
						}
						if (i == 0)
						{
							cutinbaseoffsetx += 120 * side;
						}
						cutinbaseoffsetx += (200 - wobblex) * side * 2;

						float scale = 1.28f;
						// Source row 256 * i holds each banner's portrait. It is cropped around
						// its centre to the banner height times 1.28, and drawn 625 units wide
						// (800 / 1.28) about origin x 400, flipped to match direction.
						spriteBatch.Draw(tex[2], new Rectangle(cutinbaseoffsetx, height - wobbley / 2, (int)(800 / scale), wobbley), new Rectangle?(new Rectangle(0, 256 * cutinoffsetnx + (int)((200 - wobbley) * scale) / 2, 800, (int)(wobbley * scale))), Color.White, 0f, new Vector2(400, 0f), direction < 0 ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 0f);
						
						spriteBatch.End();
					}
					
				}

				//when arikan's blade is locked with a player's
				if (action == Action.clashing && !spawning && hitpoints > 0 && !inEnemyCutscene)
				{
					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
					// Three icons at x 290, 400 and 510, the middle one 10 units higher. Each
					// flips between two 64-pixel rows every 9, 5 or 7 frames.
					for (int i = 0; i < 3; i++)
					{
						int[] lengths = new int[]
						{
							9,
							5,
							7
						};
						int animate = frame / lengths[i] % 2;
						spriteBatch.Draw(tex[2], new Vector2(400 + (i - 1) * 110, 500 - Math.Abs(i - 1) * 10), new Rectangle?(new Rectangle(896, animate * 64, 128, 64)), Color.White, 0f, new Vector2(64, 32), 1, SpriteEffects.None, 0);
					}
					spriteBatch.End();
				}

			}
			//draws arikan's body
			void DrawArikan(Color color, SpriteBatch spriteBatch, Vector2 offset)
			{
				float gleamenhancement = 0;
							// Animation 11 ramps the gleam from 0 to 0.1 and animation 12 from 0.1
							// to 1, following GetAnimationPercent.
							if(animation == 11)
							{
								gleamenhancement = GetAnimationPercent() * 0.1f;
							}
							if(animation == 12)
							{
								gleamenhancement = GetAnimationPercent() * 0.9f + 0.1f;

							}
				if (animation >= 0)
				{
					

					//calculates animation position
					int animInd = (int)(animations[animation, 0] + (int)(animframe * Math.Sign(animations[animation, 1])));
					// Attack animations 21..25 shift 17 cells per attackanimationnum, and 26..29
					// shift 11 cells.
					if (animation >= 21 && animation <= 25)
					{
						animInd += 17 * attackanimationnum;
					}
					if (animation >= 26 && animation <= 29)
					{
						animInd += 11 * attackanimationnum;
					}
					// Each texture is a 12 by 12 grid of 170-pixel cells, 144 per file. Cell 150
					// is file 1, column 6, row 0.
					int x = animInd % 12;
					int y = (animInd / 12) % 12;
					int filenum = (animInd / 144);

					//draws

					DrawBasic(spriteBatch, tex[filenum], TruncVector(position) + offset + new Vector2(0, -6), new Rectangle(x * 170, y * 170, 170, 170), 0, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7), color, direction < 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None);

					
				}

				if(gleamenhancement > 0f)
							{
								// The afterimage shows on frames where frame % 5 < 5 - 5 * gleam,
								// so it flickers out as the gleam grows. Gleam 0.5 shows it on 3
								// of every 5 frames, and gleam 1 never. It moves up to 100 units
								// ahead along direction and follows a small vertical arc.
								if(frame % 5 < 5 - gleamenhancement * 5)
								{
									offset.X += (float)Math.Sin(gleamenhancement * Math.PI / 2) * direction * 100;
									offset.Y -= ((float)Math.Sin(gleamenhancement * Math.PI * 0.6f) * 50 - gleamenhancement * 50);


									int animInd = (int)(7);

									int x = animInd % 12;
									int y = (animInd / 12) % 12;
									int filenum = (animInd / 144);

									//draws

									DrawBasic(spriteBatch, tex[filenum], TruncVector(position) + offset + new Vector2(8 * direction, 8), new Rectangle(x * 170, y * 170, 170, 170), 0, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7), color, direction < 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
								}

							}
			}

			public override bool KilledPlayerCutscene()
			{
				// Three stages: the first call only sets invincible, the next plays the cutscene
				// once, and later calls return false.
				if (!invincible)
				{
					invincible = true;
					return true;
				}
				if (!playedCutscene)
				{


					CutsceneMaster = null;
					Cutscene.StartCutscene("KilledPlayer");

					float hppercent = hitpoints / (float)hitpointmax;

					bool skipped = skippedAstral;
					// savecheat is true when Cheats.AllowSave, given InfAmmo and Flip in its list
					// and false, refuses.
					bool savecheat = !Cheats.AllowSave(new List<Cheat>() {
							Cheat.InfAmmo,
							Cheat.Flip
						}, false);
					List<string> cutsceneline = new List<string>();
					// The first matching case picks the line. The order is the clash display, a
					// skipped astral, the Yinimro or Yolomo cheat, savecheat, OneHP with his hp
					// under 30%, OneHP with numtimesdied at 0, full hp, under 10%, and finally the
					// random pool.
					if (displaydrillsclashing)
					{

						if (hardmode)
						{
							cutsceneline.Add("You pathetic insect! I wish to die a warrior's death, and you deny me even that. Let me go out with a fight!");
						}
						else
						{
							cutsceneline.Add("Hmph! You were this close to besting me, but you let your resolve waver. A true warrior fights to the end, no matter what it takes!");
						}


					}
					else

					if (skipped)
					{
						cutsceneline.Add("Such is the fate of those who trifle with me.");
					}
					else
					if (Cheats.Active(Cheat.Yinimro) || Cheats.Active(Cheat.Yolomo))
					{
						cutsceneline.Add("Honorless traitor... you disgrace the very name of our Great Leader!");
					}
					else
					if (savecheat)
					{
						cutsceneline.Add("Underhanded cowards such as you cannot understand the true art of combat!");
					}
					else
					if (Cheats.Active(Cheat.OneHP) && hitpoints < hitpointmax * 0.3f)
					{
						cutsceneline.Add("Hmph! I am impressed by your tenacity, but your low stamina fails you. Next time, I might not be so lucky!");
					}
					else
					if (Cheats.Active(Cheat.OneHP) && numtimesdied == 0)
					{
						cutsceneline.Add("Was that all? If you cannot handle a single strike, I'm afraid you will have to train much harder if you wish to give me a challenge!");
					}
					else
					if (hppercent == 1)
					{
						if (hardmode)
						{
							cutsceneline.Add("Hmph, had a change of heart? Do not fear for me, and give it all you've got!");
						}
						else
						{
							cutsceneline.Add("This world belongs to warriors. I do not spare pacifists.");
						}

					}
					else
					if (hppercent < 0.1f)
					{
						cutsceneline.Add("You were a worthy opponent. May we fight again.");
					}
					else
					{
						// Random pool: under 30% adds the worthy line, hardmode adds its taunts,
						// 0.5 or more adds the apprentice line, and the drill line is always
						// added. At 60% hp this gives 7 lines in either mode.
						if (hppercent < 0.3f)
						{
							cutsceneline.Add("You were a worthy opponent. May we fight again.");
						}
						if (hardmode)
						{
							cutsceneline.Add("I have reclaimed my position once more. I will not let myself be deleted until you have grown stronger!");
							cutsceneline.Add("You wish to slay my allies in the real world? You can't even beat one in virtual reality.");
							if (hppercent > 0.2f)
							{
								cutsceneline.Add("I'm glad that I am being replaced - I do not wish to challenge the apprentice of such a weakling.");
							}
							cutsceneline.Add("What is your play now, former champion? Will you surrender, or will you rise to fight me again on my level?");
							cutsceneline.Add("You might wish to check your RPM if that's all your drill can accomplish.");
						}
						else
						{
							cutsceneline.Add("You have much to learn. Return when you can put up a fight!");
							cutsceneline.Add("Hm? Was that all? You seemed quite confident, but perhaps a sword would have better suited you after all.");
							cutsceneline.Add("I am the greatest warrior in the world. You will never conquer me!");
							cutsceneline.Add("This victory belongs to me!");
							cutsceneline.Add("I claim this victory in the name of the Cybers!");
						}

						if (hppercent >= 0.5f)
						{
							cutsceneline.Add("If you cannot even challenge me, how do you expect your apprentice to?");
						}
						cutsceneline.Add("The drill is a device that can pierce through any wall that stands in its way. You are no exception!");

					}


					// Every branch adds at least one line, so the uniform pick over 0..Count-1
					// always has a line to show.
					Cutscene.NonStoppingDialogue(new DialogueBox(cutsceneline[rand.Next(0, cutsceneline.Count())], font, new Vector2(400, 150), 600, "Arikan", 1, 0));
					playedCutscene = true;
				return true;
				}
				return false;
			}


		}
	}
}
