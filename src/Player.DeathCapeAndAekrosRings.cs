/*
 * Runs player-side effects and movement helpers: handling a death, a scarf cape whose segments
 * emit particle trails, three ring sprites drawn with a shader, stepwise terrain-checked movement,
 * fall-speed limits and a combined-shot ammo count. KillPlayer resets the player's life state,
 * records the death, and switches the cape to free-hanging. UpdateCape and UpdateAekrosRings run
 * each update and fill shared state: cape physics, spawned particles, and a per-ring visibility
 * percent. UpdateAekrosRings also loads the ring shader and texture the first time a ring becomes
 * active. DrawAekrosRings returns early until that load has happened.
 */
using System;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Game
    {
		public partial class Player
        {

			public void KillPlayer(Vector2 pos, Enemy cause)
            {
				Sound.Play("death",0.7f, 0f);
				Sound.Play("death",0.5f, -0.5f);
				Sound.Play("explode3",0.7f, -1f);
				Sound.Play("explode3",0.7f, 0f);
				if (Cheats.Active(Cheat.Squeak))
				{
					Sound.Play("squeak",1f, -1f);
				}
				if (marathonmode)
				{
					marathondeaths++;
				}
				if (cape != null)
				{
					cape.freehanging = true;
				}
				alive = false;
				hitpoints = 0;
				deathanimationpercent = 0f;
				if (this is Boki)
				{
					SetPlayerAnim(27, true);
				}
				else
				{
					SetPlayerAnim(21, true);
				}
				// Faces the player toward pos, and deathspeed then throws them the other way and
				// up. Example: player X 100 and pos X 150 give direction 1 and deathspeed (-4,
				// -4).
				if (position.X < pos.X)
				{
					direction = 1;
				}
				else
				{
					direction = -1;
				}
				if (this is Savant)
                {
					// Runs after the death animation and direction are set, so the graphics update
					// sees the new state.
					PlayerGraphicsHandling();
                }
				deathspeed = new Vector2(direction * -4, -4);
				// Deaths are only counted in Endless or Mission, when saving is allowed, and when
				// no replay is loaded.
				if ((gamemode == GameMode.Endless || gamemode == GameMode.Mission) && Cheats.AllowSave() && replaytoload == null)
				{
					Scoring.deaths++;
				}
				// The checks run in order. On a Mission boss level every boss is credited, and the
				// other cases are skipped. Three special causes map to fixed ids. Any other
				// non-null cause is credited under its own type. A null cause records nothing.
				if (bosslevel && gamemode == GameMode.Mission)
				{
					for (int i = 0; i < bosses.Count(); i++)
					{
						EnemyInfo.AddEnemyDeath(bosses[i].type, bosses[i].enemytype, 1, bosses[i].version, bosses[i].GetName());
					}
				}
				else if (cause != null && cause.isDayelo)
				{
					EnemyInfo.AddEnemyDeath(8, 0, 1, cause.version, cause.GetName());
				}
				else if (cause != null && cause is Pirhibyt && (cause as Pirhibyt).wasEjectorLeethee)
				{
					EnemyInfo.AddEnemyDeath(3, 0, 1, 2, cause.GetName());
				}
				else if (cause is Gehligrukai && (cause as Gehligrukai).throne)
				{
					EnemyInfo.AddEnemyDeath(57, 0, 1, 0, cause.GetName());
				}
				else if (cause != null)
				{
					EnemyInfo.AddEnemyDeath(cause.type, cause.enemytype, 1, cause.version, cause.GetName());
				}
				PlayDeathAnimation();
			}

			public void TryAddCape(bool always)
            {
				// Passing true skips every check and replaces any existing cape. Otherwise a cape
				// is only created when the scarf cheat is on, neither blocking cheat is on, there
				// is no cape yet, and particles exist.
				if (always || (Cheats.Active(Cheat.EpicScarf) && !Cheats.Active(Cheat.Yinimro) && !Cheats.Active(Cheat.Yolomo) && cape == null && particles != null))
				{
					cape = new Tentacle(positioncenter(), whitepixel, 20, 20, 0f, 0.005f, 0.02f, true);
					cape.ResetPosition();
				}
			}

			public void UpdateCape()
            {
				if (Cheats.Active(Cheat.Ninja))
				{
					return;
				}
				if (exitinggame)
				{
					return;
				}
				if (Cutscene.inCutscene && Cutscene.currentScene == "Exgal")
				{
					return;
				}
				if (gamemode == GameMode.Mission && training)
				{
					return;
				}
				if (this is Savant)
                {
					return;
                }
				if (player.animation == 53)
				{
					return;
				}
				// One seed is drawn per update, and every random spread and interpolation in the
				// trail loop comes from a Random built on it.
				int seed = rand.Next(0,65536);
				// capelerp is 1 when standing still and falls to 0 at horizontal speed 4 or more.
				// Example: xspeed 2 gives 0.5.
				float capelerp = MathHelper.Clamp(1 - (Math.Abs(xspeed) / 4), 0, 1);
				int capetrailspertrail = 3;
				if (animation == 53)
                {
					capelerp = 0;
                }
				if (!alive)
                {
					capelerp = 0;
                }
				if (cape != null)
				{
					// In Aekros's Normal phase every segment is pushed 5 pixels left per update.
					// After Aekros dies the cape drifts down and right and speeds up falling,
					// unless all rings are held.
					if (CutsceneMaster is Aekros && (CutsceneMaster as Aekros).coreaction == Aekros.CoreAction.Normal)
					{
						capelerp = 0;
						for (int i = 0; i < cape.positions.Length; i++)
                        {
							cape.positions[i].X -= 5;
						}
					}
					else if (CutsceneMaster is Aekros && (CutsceneMaster as Aekros).coreaction == Aekros.CoreAction.Dead)
					{
						if (!allaekrosrings)
						{
							for (int i = 0; i < cape.positions.Length; i++)
							{
								cape.positions[i].Y += 1;
								cape.positions[i].X += 1;
								cape.speeds[i].Y += 0.1f;
							}
						}
					}
					else if (player.animation == 84)
					{
						capelerp = 0;
						for (int i = 0; i < cape.positions.Length; i++)
						{
							cape.positions[i].X -= player.direction * 5;
						}
					}
					Random seedrand = new Random(seed);
					// Faster movement means more gravity and damping and an anchor farther
					// forward. Example: capelerp 0.5 gives gravity 0.031, dampening 0.01 and an
					// anchor X offset of direction * -5.
					cape.gravity = (1 - capelerp) * 0.06f + 0.001f;
					cape.dampening = (1 - capelerp) * 0.02f;
					cape.position = positioncenter() + new Vector2(direction * MathHelper.Lerp(5, -15, capelerp), -5);
					if (crouched == 1)
                    {
						cape.position.Y += 15;
                    }
					if (capelerp != 1 && alive)
                    {
						for (int i = 0; i < cape.positions.Length; i++)
                        {
							// Adds a travelling sine ripple along the segments, phased by
							// invincanim. It only runs while moving and alive, and grows as
							// capelerp falls.
							cape.positions[i].Y += (float)Math.Sin(i - invincanim * 3.1415927f * 4) * (1f - capelerp) * 0.85f;
						}
                    }
					Color capecolor1 = this.color1;
					Color capecolor2 = this.color2;
					Color capecolor3 = Color.Black;
					bool trinary = false;
					if (Cheats.Active(Cheat.EpicScarf) && input.bokicapecoloron)
					{
						capecolor1 = HSV(input.bokicapecolor1, input.bokicapelightness1, 1, 1);
						capecolor2 = HSV(input.bokicapecolor2, input.bokicapelightness2, 1, 1);
						capecolor3 = HSV(input.bokicapecolor3, input.bokicapelightness3, 1, 1);
						trinary = true;
					}
					capecolor1.A = 255;
					capecolor2.A = 255;
					// A higher combo lengthens the trail, from half the segments up to all of them
					// at combotimer 10. Example: 20 segments and combotimer 4 give 14. The loop
					// stops two short because it reads segment j + 2.
					int trailcount = (int)(cape.positions.Length * (0.5f + Math.Min(Scoring.combotimer, 10) / 20f));
					for (int j = 0; j < trailcount - 2; j++)
					{
						Vector2 capepos1 = cape.positions[j];
						// The second point is picked at random between the next two segments,
						// which makes the trail jitter.
						Vector2 capepos2 = Vector2.Lerp(cape.positions[j + 1], cape.positions[j + 2], (float)seedrand.NextDouble());
						float anglebetween = AngleTo(capepos1, capepos2);
                        float distancebetween = Distance(capepos1, capepos2);
                        // This is 1 at the cape root and falls toward 0 at the tail.
                        float capecolorpercent = 1 - ((float)j / trailcount);
						if (superpowerpercent > 0)
						{
							capecolor1 = Color.Lerp(color1, HSV(invincanim * 2 + capecolorpercent, 1, 1, 1), superpowerpercent);
							capecolor2 = Color.Lerp(color2, HSV(invincanim * 2 + capecolorpercent - 0.1f, 1, 1, 1), superpowerpercent);
							capecolor1.A = 255;
							capecolor2.A = 255;
						}
						// Thins the first segments. Example: p = 1 gives 0.125, p = 0.95 gives
						// 0.525, and p = 0.9 stays 0.9.
						capecolorpercent = Math.Min(capecolorpercent, (1 - capecolorpercent) * 8 + 0.125f);
						capecolorpercent *= 1 + superpowerpercent / 2;
						// The sideways spread is 1.5 * (p + 1). Example: p = 0.9 gives 2.85.
						float capedistmul = 3 * MathHelper.Lerp(capecolorpercent, 1, 0.5f);
						// Powerup 4 narrows the spread fourfold. It also cycles hue over 360
						// frames, with white as the second color.
						if (Powerup(4))
						{
							capedistmul /= 4;
							capecolor1 = HSV((float)(totalframes % 360) / -360 + 0.5f, 1, 1, 1);
							capecolor2 = Color.White;
						}
						Vector2 capevelocity = new Vector2(distancebetween / 550, (0.006f + superpowerpercent * 0.01f) * capecolorpercent);
						Vector2 capegrav = capevelocity;
						if (input.bokicapecoloron)
                        {
							capegrav.Y += 0.007f * capecolorpercent;
                        }
						if (trinary)
						{
							float colorpercent2 = 1 - capecolorpercent * 1.2f;
							// The particle spawns midway between the two points, pushed sideways
							// by a random amount in the range plus or minus capedistmul.
							new Particle(cape.positions[j] + AngleToVector(anglebetween) * distancebetween / 2, AngleToVector(anglebetween + (float)Math.PI / 2) * (float)(seedrand.NextDouble() * 2 - 1) * capedistmul, 5, 10, 10, Color.Lerp(capecolor1, capecolor3, colorpercent2), Color.Lerp(capecolor2, capecolor3, colorpercent2), 0, 3, capevelocity, capegrav, anglebetween, capetrailspertrail).colorbias = 1.3f;
						}
						else
						{
							new Particle(cape.positions[j] + AngleToVector(anglebetween) * distancebetween / 2, AngleToVector(anglebetween + (float)Math.PI / 2) * (float)(seedrand.NextDouble() * 2 - 1) * capedistmul, 5, 10, 10, capecolor1, capecolor2, 0, 3, capevelocity, capegrav, anglebetween, capetrailspertrail).colorbias = 1.1f;
						}
					}
				}
			}

			/// <summary>
			/// Percent 0 means a ring is fully shown, and values near plus or minus 1 mean it is
			/// hidden. With all rings held, every ring eases toward 0 by a twentieth of the gap per
			/// update. Otherwise ring i shows while weapon 26 + i is equipped, easing by a tenth.
			/// Rings not shown ease toward 1 by a seventh. Any positive value jumps to -1 when
			/// shown, so the ring enters from the side opposite its exit. Example: a hidden ring at
			/// 1 becomes -1, then -0.9.
			/// </summary>
			public void UpdateAekrosRings()
            {
				bool resetsmooth = false;
				for (int i = 0; i < 3; i++)
                {
					if (allaekrosrings && player.alive)
					{
						resetsmooth = true;
						if (aekrosringpercent[i] > 0)
						{
							aekrosringpercent[i] = -1;
						}
						aekrosringpercent[i] += (0f - aekrosringpercent[i]) / 20;
					}
					else if (weapon[currentweapon] == 26 + i && player.alive)
					{
						resetsmooth = true;
						if (aekrosringpercent[i] > 0)
                        {
							aekrosringpercent[i] = -1;
                        }
						aekrosringpercent[i] += (0f - aekrosringpercent[i]) / 10;
					}
					else
					{
						aekrosringpercent[i] += (1f - aekrosringpercent[i]) / 7;
					}
				}
				// The shader and texture load lazily, the first time any ring is active.
				if (resetsmooth && aekrosringtexture == null)
				{
					aekrosringeffect = Aekros.GetSpellShaderStatic();
					aekrosringtexture = Aekros.GetSpellTextureStatic();
				}
            }

			public void DrawAekrosRings(SpriteBatch spriteBatch, Matrix cameramatrix, int layer)
            {
				// Returns during a big transition, or before UpdateAekrosRings has loaded the
				// texture.
				if (bigtransitionactive || (object)player.aekrosringtexture == null)
				{
					return;
				}
				// anim is set before the effect begins, and every draw below goes through its
				// first pass with additive blending.
				aekrosringeffect.Parameters["anim"].SetValue(invincanim);
				spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
				aekrosringeffect.Begin();
				aekrosringeffect.CurrentTechnique.Passes[0].Begin();
				bool specialflip = true;
				// specialflip holds only while all three percents are within 0.05 of ring 0's. It
				// mirrors ring 0's slide-in side.
				if (Math.Abs(aekrosringpercent[0] - aekrosringpercent[1]) > 0.05f || Math.Abs(aekrosringpercent[0] - aekrosringpercent[2]) > 0.05f)
				{
					specialflip = false;
				}
				for (int i = 0; i < 3; i++)
				{
					if (Math.Abs(aekrosringpercent[i]) > 0.99f)
					{
						continue;
					}
					int ringtype = i;
					Color ringcolor = Color.Magenta;
					if (ringtype == 1)
					{
						ringcolor = new Color(0, 255, 0);
					}
					if (ringtype == 2)
					{
						ringcolor = Color.Blue;
					}
					float ringrotation = 0;
					float ringangle = 0;
					if (ringtype == 0)
					{
						ringangle = -1.222f;
					}
					if (ringtype == 1)
					{
						ringangle = -1 / 0.4f;
					}
					if (ringtype == 2)
					{
						ringangle = -0.4f;
					}
					int ringflip = 1;
					if (allaekrosrings || specialflip)
					{
						if (i == 0)
						{
							ringflip = -1;
						}
					}
					int angleflipdir = 1;
					float ringangleoverride = -ringangle + aekrosringangleoverride[i];
					if (ringtype == 1)
					{
						ringangleoverride -= 0.35f;
					}
					// Rotation blends from 0 toward the override angle as
					// aekrosringoverridepercent rises.
					ringrotation += MathHelper.WrapAngle(ringangleoverride - ringrotation) * aekrosringoverridepercent[i];
					ringcolor.A = (byte)(255 - Math.Abs(aekrosringpercent[i]) * 255);
					Vector2 ringpos = positioncenter();
					// The ring slides up to 60 pixels along ringangle, in proportion to its
					// percent.
					ringpos += AngleToVector(ringangle) * aekrosringpercent[i] * -60 * ringflip;
					if (angleflipdir == -1)
					{
						if (ringtype == 0)
                        {
							ringpos += new Vector2(-5, 8);
                        }
						if (ringtype == 1)
						{
							ringpos += new Vector2(-5, 5);
						}
						if (ringtype == 2)
						{
							ringpos += new Vector2(-15, 5);
						}
					}
					int rotatedirection = 1;
					if (ringtype == 1)
					{
						rotatedirection = -1;
					}
					float angleoverride = aekrosringangleoverride[i];
					if (ringtype == 1)
					{
						angleoverride -= 0.05f;
					}
					// The override offset sweeps an extra 2 radians when the override is 0 and
					// none when it is 1, scaled by the override distance times the override
					// percent.
					ringpos += AngleToVector(angleoverride + (1 - aekrosringoverridepercent[i]) * 2 * rotatedirection) * aekrosringdistanceoverride[i] * aekrosringoverridepercent[i];
					if (ringtype != 2)
					{
						ringpos.Y -= 3 * (1 - aekrosringoverridepercent[i]) * angleflipdir;
					}
					if (ringtype == 1)
					{
						ringpos.X -= 10 * (1 - aekrosringoverridepercent[i]) * angleflipdir;
					}
					// Rounds the position so the ring sits on whole pixels.
					ringpos = RoundVector(ringpos);
					Vector2 ringscale = new Vector2(0.7f);
					if (ringtype == 0)
                    {
						ringscale.Y *= 1 + aekrosringoverridepercent[i] * 0.2f;
						ringscale *= 1 + aekrosringoverridepercent[i] * 0.9f;
                    }
					if (ringtype == 1)
					{
						ringscale *= 1 + aekrosringoverridepercent[i] * 0.75f;
						ringscale.Y *= 1 - aekrosringoverridepercent[i] * 0.4f;
					}
					if (ringtype == 2)
					{
						ringscale *= 1 - aekrosringoverridepercent[i] * 0.1f;
					}
					bool showafterimage = CutsceneMaster is Aekros && aekrossuper == null && noinputframes > 90;
					// Each echo pass starts at invincanim mod 0.5 and steps by 0.5, so it draws
					// exactly two echoes that fade and grow up to 30 percent. Example: invincanim
					// 1.3 gives 0.3 and 0.8.
					if (!showafterimage || GetGraphicMode() != 0)
					{
						float delaybetween = 0.5f;
						float drawpos = invincanim % delaybetween;
						while (drawpos < 1)
						{
							// Each ring is a 254-pixel cell in a 256 grid, with its column set by
							// ring type and its row by layer, and drawn around its center at 127.
							spriteBatch.Draw(aekrosringtexture, ringpos, new Rectangle(ringtype * 256 + 1, layer * 256 + 1, 254, 254), new Color(ringcolor, (byte)(ringcolor.A * (1 - drawpos))), ringrotation, Vector2.One * 127, ringscale * (1 + drawpos * 0.3f), SpriteEffects.None, 0);
							drawpos += delaybetween;
						}
					}
					// Afterimages step by 0.4, drawing two or three. They follow the player's past
					// path, looking back drawpos squared times 14 entries in the trailpositions
					// ring buffer.
					if (showafterimage)
                    {
						Vector2 laggedpos2 = ringpos;
						float delaybetween = 0.4f;
						float drawpos = invincanim % delaybetween;
						while (drawpos < 1)
						{
							// Adding three buffer lengths keeps the index positive before the
							// modulo. The fractional part interpolates between neighbouring
							// samples.
							float trailposition = (trailpositionindex - drawpos * drawpos * 14 + trailpositions.Length * 3 - 1) % trailpositions.Length;
							int pos = (int)trailposition;
							int posnext = (int)(trailposition + 1) % trailpositions.Length;
							float lerpamt = trailposition - pos;
							laggedpos2 = Vector2.Lerp(trailpositions[pos], trailpositions[posnext], lerpamt) + positioncenter() - position;
							laggedpos2.X += camera;
							spriteBatch.Draw(aekrosringtexture, laggedpos2, new Rectangle(ringtype * 256 + 1, layer * 256 + 1, 254, 254), new Color(ringcolor, (byte)(ringcolor.A * (1 - drawpos) * 0.5f)), ringrotation, Vector2.One * 127, ringscale * (1 + drawpos * 0.5f), SpriteEffects.None, 0);
							drawpos += delaybetween;
						}
					}
					// The main ring is drawn last, on top of its echoes.
					spriteBatch.Draw(aekrosringtexture, ringpos, new Rectangle(ringtype * 256 + 1, layer * 256 + 1, 254, 254), ringcolor, ringrotation, Vector2.One * 127, ringscale, SpriteEffects.None, 0);
				}
				aekrosringeffect.CurrentTechnique.Passes[0].End();
				aekrosringeffect.End();
				spriteBatch.End();
			}

            /// <summary>
            /// Walks toward newpos in 2-pixel steps, testing at each step the left and right wall
            /// columns and the floor hitbox's top and bottom rows. The tested spans are trimmed at
            /// their ends. On any terrain hit it steps back and returns false, leaving the player
            /// at the last clear spot. If no step hits, it snaps exactly to newpos. Example: a
            /// distance of 7 takes 4 steps before the snap, and a distance of 0 snaps at once.
            /// </summary>
            public bool MoveTo(Vector2 newpos)
            {
                Vector2 oldpos = position;
                float dist = Distance(oldpos, newpos);
				int movesize = 2;
				int deadzone = 3;
                Vector2 backonestep = AngleToVector(AngleTo(oldpos, newpos)) * movesize;
                for (int j = 0; j < dist / movesize; j++)
                {
                    // The floor top is read before the step moves position.
                    int floorhitboxtoppos = floorhitbox.Top;
					position += backonestep;
                    for (int i = wallhitbox.Top + deadzone; i < wallhitbox.Bottom - deadzone - 10; i++)
                    {
                        if (TerrainCheckCamera(position + new Vector2(wallhitbox.Left, i)) && true)
                        {
                            position -= backonestep;
                            return false;
                        }
						if (TerrainCheckCamera(position + new Vector2(wallhitbox.Right, i)) && true)
						{
							position -= backonestep;
							return false;
						}

					}
					for (int k = floorhitbox.Left + deadzone; k <= floorhitbox.Right - deadzone; k++)
                    {
						if (TerrainCheckCamera(position + new Vector2(k, floorhitboxtoppos)) && true)
						{
							position -= backonestep;
							return false;
						}
					}
					for (int k = floorhitbox.Left + deadzone; k <= floorhitbox.Right - deadzone - 10; k++)
					{
						if (TerrainCheckCamera(position + new Vector2(k, floorhitbox.Bottom)) && true)
						{
							position -= backonestep;
							return false;
						}
					}
				}
				position = newpos;
                return true;
            }

			/// <summary>
			/// Animation 22 forces a full stomp. Otherwise falltime is measured against 45 frames,
			/// or 120 when gravity is negative and 10 when it is positive. Results of 0.35 or below
			/// count as 0. Example: gravity 0 and falltime 20 give 0.444, while falltime 15 gives
			/// 0.
			/// </summary>
			public float StompPercent()
			{
				if (animation == 22)
                {
					return 1;
                }
				if (falltime <= 0 || underwater)
                {
					return 0;
                }
				float requiretime = 45;
				if (gravity < 0)
				{
					requiretime = 120;
				}
				if (gravity > 0)
				{
					requiretime = 10;
				}
				float stomppercent = MathHelper.Clamp((float)falltime / requiretime, 0, 1);
				if (stomppercent <= 0.35f)
				{
					return 0;
				}
				return stomppercent;
			}

			public float YSpeedCap()
            {
				// The cap runs from 13 to 20 with stomp, plus momentum. Later overrides win, so
				// dodge-rolling or Aekros's second form gives 1000 even with noinputframes set.
				float capamt = MathHelper.Lerp(13, 20, StompPercent()) + player.xmomentum * 50;
				if (noinputframes > 0)
				{
					capamt = 50;
				}
				if (this is Savant && dodgerolltime > 0)
				{
					capamt = 1000;
				}
				if (CutsceneMaster is Aekros && (CutsceneMaster as Aekros).secondform)
                {
					capamt = 1000;
                }
				// Slowdown raises the cap, at most 3.33 times. Example: a cap of 16.5 at
				// slowpercent 0.5 becomes 33.
				capamt /= (float)Math.Max(slowpercent, 0.3);
				return capamt;
            }

			/// <summary>
			/// Counts how many combined shots the slots with weapon ids 0 to 9 can pay for. Other
			/// slots get maxammo + 1 and a cost of 0, so they never end the loop. At least two
			/// fireable slots and some nonzero cost are needed. Example: ammo 10 and 7 at cost 3
			/// gives 3.
			/// </summary>
			public void RecalculateCombinedShotAmmo()
            {
				int ammoforcycle;
				if (this is Boki)
				{
					ammoforcycle = GetAmmoForCombinedShotBoki();
				}
				else
				{
					ammoforcycle = GetAmmoForCombinedShotSavant();
				}
				int[] fromeach = new int[3];
				int[] ammoafter = new int[3];
				int fireable = 0;
				for (int i = 0; i < 3; i++)
				{
					if (weapon[i] >= 0 && weapon[i] < 10)
					{
						// ammo[i] is read after this call.
						fromeach[i] = UseAmmo(this, i, ammoforcycle, true, false);
						ammoafter[i] = ammo[i];
						fireable += 1;
					}
					else
					{
						fromeach[i] = 0;
						ammoafter[i] = maxammo + 1;
					}
				}
				combinedshotammo = 0;
				if (fromeach[0] > 0 || fromeach[1] > 0 || fromeach[2] > 0)
				{
					if (fireable >= 2)
					{
						while (ammoafter[0] > 0 && ammoafter[1] > 0 && ammoafter[2] > 0)
						{
							for (int i = 0; i < 3; i++)
							{
								ammoafter[i] -= fromeach[i];
							}
							combinedshotammo += 1;
						}
					}
				}
			}
		}
	}
}
