/*
 * Runs per-frame mission logic for the game class. It builds the end-of-level explosion from
 * layered sounds, shake, a freeze and several particle bursts, and crossfades two music tracks by
 * player position on one level. It drives tutorial hints as small state machines over
 * Training.lastdialogue and Training.timebeforehint, and scrolls the camera horizontally. It also
 * picks the next listed mission and toggles the floor and ceiling margins. HandleStageScripting
 * sets per-level state first and only then advances the shared hint timer and updates the dialogue
 * boxes, so each level's checks see the timer before this frame's increment.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Security.Policy;

namespace kitty
{
	public partial class Main : Game
	{
		void LevelEndExplosion()
		{
			
			// Intensity f comes from the combo timer: 4 gives 0.5, 1 gives 0.125, which is clamped
			// up to 0.3, and anything from 8 upward gives 1.
			float f = MathHelper.Clamp(Scoring.combotimer / 8f, 0.3f, 1f);
			if (lasttarget.version == 3 && f < 0.5f)
			{
				f = 0.5f;
			}
			Sound.Play("crash", 1f, 1f);
			Sound.Play("crash", 1f, -0.5f);
			Sound.Play("crash", f, -1f);
			Sound.Play("mechstep", f, 0f);
			Sound.Play("explode2", 1f, -1f);
			Sound.Play("enemyexplode", 1f, -1f);
			Sound.Play("bossexplode", f, 0.5f);
			// The extra boss explosion fades in above 0.7 and reaches volume 0.9 at f = 1; the
			// shine below reaches volume 1 at f = 1.
			if (f > 0.7f)
			{
				Sound.Play("bossexplode", (f - 0.7f) * 3f, 0.3f);
			}
			if (f > 0.8f)
			{
				Sound.Play("shine", (f - 0.8f) * 5f, -1f);
			}
			// Flash gray level before scaling by f; sky and angel backgrounds get darker flashes,
			// e.g. sky at f = 1 gives 0.4 gray.
			float bgcolor = 0.7f;
			if (bg.backgroundType == BackgroundType.Sky)
			{
				bgcolor = 0.4f;
			}
			if (bg.backgroundType == BackgroundType.Angel)
			{
				bgcolor = 0.2f;
			}
			// Radius runs from 160 to 220 with f, so f = 0.5 gives 190.
			BigExplosion(lasttarget.position, (int)MathHelper.Lerp(160f, 220f, f), MathHelper.Lerp(0.5f, 2f, f), 1f, new Color(f * bgcolor, f * bgcolor, f * bgcolor), true, false);
			ShakeScreen((int)(200f * f), 20f * f);
			FreezeForFrames((int)MathHelper.Lerp(15f, 45f, f));
			Particle particle = new Particle(lasttarget.position, Vector2.Zero, 0, 0.5f, 0f, Color.White, Color.TransparentWhite, (float)rand.Next(10, 20), brickheight);
			particle.rect = new Rectangle(961, 449, 62, 62);
			particle.draw = true;
			particle.isHitEffect = true;
			int count;
			// Rings are rotated by the angle from the screen centre, in world coordinates, toward
			// the target.
			float baseangle = AngleTo(new Vector2(screenwidth / 2 / camerazoom, screenheight / 2 / camerazoom + cameray), lasttarget.position);
			// Three rings of 40, 80 and 120 particles, with inner and outer radii of 200/450,
			// 400/900 and 600/1350.
			for (int ring = 0; ring < 3; ring++)
			{
				count = 40 * (ring + 1);
				for (int j = 0; j < count; j++)
				{
					int innerradius = 200 * (ring + 1);
					int outerradius = 450 * (ring + 1);
					float angle = j * 3.1415927f * 2f / count + baseangle;
					int lifetime = 180;
					// Only points where sin exceeds 0.3 survive, roughly the middle 80% of each
					// ring, which leaves an arc open on one side.
					float alpha = (float)Math.Sin((double)((float)j / (float)count * 3.1415927f));
					alpha -= 0.3f;
					if (alpha < 0f)
					{
						continue;
					}
					else
					{
						// At the arc's peak alpha is 0.7, becoming 0.637 here; each outer ring
						// divides it by 3 again, so ring 2 peaks near 0.071.
						alpha *= alpha * 1.3f;
						for (int k = 0; k < ring; k++)
						{
							alpha /= 3f;
						}
					}
					particle = new Particle(lasttarget.position + (AngleToVector(angle) * innerradius), AngleToVector(angle) * (outerradius - innerradius) / 180f * 2f, -1, 1f, 1f, new Color(1f, 1f, 1f, alpha), Color.TransparentWhite, 0f, lifetime - rand.Next(0, 20), Vector2.One, Vector2.One, angle - 1.5707964f);
					particle.draw = true;
					// The start speed is 2*(outer-inner)/180, and this deceleration removes it
					// over 180 frames, so a linear slowdown covers outer-inner: 250 pixels for the
					// first ring.
					particle.acceleration = -particle.speed / (float)lifetime;
					particle.texture = rainrainbow;
					particle.rect = new Rectangle(0, 0, 128, 64);
					particle.smoothcolor = true;
				}
			}
			// Two layers of 80 to 150 streaks each; layer 1 moves at half speed, and faster
			// streaks (higher speedfrac) live longer, from 90 up to 180 frames.
			count = (int)MathHelper.Lerp(80f, 150f, f);
			baseangle = RandAngle();
			for (int layer = 0; layer < 2; layer++)
			{
				for (int j = 0; j < count; j++)
				{
					float angle = j / (float)count * 3.1415927f * 2f;
					float speedfrac = (float)rand.NextDouble();
					float hue = (angle + baseangle) / 3.1415927f;
					float speedmult = 10f;
					if (layer == 1)
					{
						speedmult = 5f;
					}
					particle = new Particle(lasttarget.position, (AngleToVector(angle) * speedfrac) * speedmult, 4, 2f, 1f, HSV(hue, 0.5f, 1f, 1f), HSV(hue, 1f, 1f, 1f), 0f, (int)MathHelper.Lerp(90f, 180f, speedfrac), new Vector2(1f, 0.15f), new Vector2(1f, 0f), angle, 3);
					particle.isHitEffect = true;
				}
			}
			// 141 particles along a diagonal line from -700 to +700 on both axes through the
			// target.
			for (int j = -70; j <= 70; j++)
			{
				Vector2 vector = Vector2.One * (float)j * 10f;
				float scale = (float)rand.NextDouble() * 3f + 1f;
				Color color = new Color((float)rand.NextDouble() * 0.5f + 0.5f, (float)rand.NextDouble() * 0.5f + 0.5f, 1f, (float)rand.NextDouble() * 0.49f * f);
				// Picks every tenth j (-70, -60, ... 70), 15 in all, as larger, fainter accent
				// particles.
				if ((j + 1000) % 10 == 0)
				{
					scale = MathHelper.Lerp(scale, 1f, 0.5f);
					scale *= 4f;
					color.A /= 6;
					color.B = color.R;
					color.R = 1;
				}
				else if (rand.Next(0, 3) == 0)
				{
					scale *= 2f;
					color.A /= 4;
				}
				else if (rand.Next(0, 3) == 0)
				{
					scale /= 2f;
					color.A *= 2;
				}
				// The size multiplier is 0.25 at the centre, about 0.43 at |j| = 35 and 0 at the
				// ends, so the line tapers away.
				scale *= (float)(Math.Sin((double)(Math.Abs((float)j / 70f) * 3.1415927f * 3f / 2f)) + 1.0) / 4f;
				vector += AngleToVector(RandAngle()) * RandUnit() * scale * 10f;
				// Velocity points along the particle's own offset, so the line spreads outward
				// from the target.
				particle = new Particle(lasttarget.position + vector, vector / 240f, 4, scale, scale, color, new Color(color, 0), RandUnit() * 2f, 180, 3);
				particle.isHitEffect = true;
				particle.draw = true;
			}
		}

		void HandleDynamicMusic()
		{
			// Player centre relative to the camera's horizontal offset.
			Vector2 f = player.positioncenter() - new Vector2(camera, 0);

			if (IsLevel(mission, "VolcanicIsland"))
			{
				float center = 1038f;
				float range = 250f - 100f;
				// A span of 150 on each side of x = 1038; for example x = 1113 gives 0.5, so track
				// 2 aims at 0.75 and track 1 at 0.25.
				float fracv = MathHelper.Clamp((f.X - center) / range, -1f, 1f);
				if (IsLevelFlippedHorizontally())
				{
					fracv *= -1;
				}
				float frac = (fracv + 1) / 2;
				musicfade[2] = true;
				// Each frame moves 1/20 of the remaining gap, so the fade eases toward its target
				// instead of jumping.
				musicfadeadd[2] = (frac - musicfadepercent[2]) / 20f;

				float frac2 = (-fracv + 1) / 2;
				musicfade[1] = true;
				musicfadeadd[1] = (frac2 - musicfadepercent[1]) / 20f;
			}
		}

		void HandleStageScripting()
		{
			// A negative lastdialogue means no hint has been shown yet on these levels.
			if (IsLevel(mission, "TheKonsoobOlympics") && !hardmode)
			{
				showdialogueboxesinmission = true;
				if (dialogue == null)
				{
					dialogue = new List<DialogueBox>();
				}
				if (Training.PlayerInBox(new Rectangle(234, 1702, 234, 256)) && Training.lastdialogue < 0)
				{
					// Setting the timer to 1 starts it; the shared increment near the end keeps it
					// running while it is above 0.
					if (Training.timebeforehint == 0)
					{
						Training.timebeforehint++;
					}
					else if (Training.timebeforehint > 40 * 60)
					{
						Training.lastdialogue = 0;
						for (int i = 0; i < dialogue.Count<DialogueBox>(); i++)
						{
							dialogue[i].Delete();
						}
						// The stage advances to 0 even when the hint text is skipped because a
						// kill already happened.
						if (killsthisround == 0)
						{
							dialogue.Add(new DialogueBox("stand under the arrow and kick the jelly thing", font, new Vector2(screenwidth - 80, 80f), 500, "Computer2", 10, -1));
						}
					}
				}
				// Entering the second area restarts the timer when coming from stage 0, and shows
				// the drill-kick hint after 3000 updates there.
				if (Training.PlayerInBox(new Rectangle(950, brickheight * 20, 200, 250)) && Training.lastdialogue != 2)
				{
					if (Training.lastdialogue == 0)
					{
						Training.timebeforehint = 0;
						for (int i = 0; i < dialogue.Count; i++)
						{
							dialogue[i].Delete();
						}
					}
					if (Training.lastdialogue < 1)
					{
						Training.lastdialogue = 1;
					}
					if (Training.timebeforehint == 0)
					{
						Training.timebeforehint = 1;
					}
					if (Training.timebeforehint > 50 * 60)
					{
						Training.lastdialogue = 2;
						for (int i = 0; i < dialogue.Count; i++)
						{
							dialogue[i].Delete();
						}
						if (killsthisround == 0)
						{
							dialogue.Add(new DialogueBox("Press |" + font.D() + " and " + input.GetKeyName("Kick", true) + 
								"| in the air to drill-kick", font, new Vector2(screenwidth - 80, 80f), 500, "Computer2", 10, -1));
						}
					}
				}
				// Reaching this column after the drill-kick hint clears it and ends the sequence
				// at stage 3.
				if ((Training.PlayerInBox(new Rectangle(780, 752, 75, 1208)) && Training.lastdialogue == 2))
				{
					Training.lastdialogue = 3;
					for (int i = 0; i < dialogue.Count; i++)
					{
						dialogue[i].Delete();
					}
				}
			}
			
			// Runs only after the start screen is done and before the end explosion timer passes
			// 1.
			if (missionStartScreen.IsDone() && IsLevel(mission, "PricklyParade") && !hardmode && levelendexplosiontimer <= 1)
			{
				showdialogueboxesinmission = true;
				if (dialogue == null)
				{
					dialogue = new List<DialogueBox>();
				}
				// Waiting 600 updates in the left strip shows the spike hint once (stage 0) and
				// restarts the timer.
				if (Training.PlayerInBox(new Rectangle(0, 450, 250, playheight)))
				{
					if (Training.lastdialogue < 0)
					{
						if (Training.timebeforehint == 0)
						{
							Training.timebeforehint = 1;
						}
						if (Training.timebeforehint > 10 * 60)
						{
							Training.timebeforehint = 1;
							Training.lastdialogue = 0;
							for (int i = 0; i < dialogue.Count; i++)
							{
								dialogue[i].Delete();
							}
							dialogue.Add(new DialogueBox("You can walk behind spikes, but don't land on them",
								font, new Vector2(screenwidth - 80, 80f), 500, "Computer2", 10, -1));
						}
					}
				}
				else
				{
					
					// Hitting a spike elsewhere before any hint moves to stage 2 and restarts the
					// timer; 30 updates later the hint appears as stage 3.
					if (player.hitspike && Training.lastdialogue < 0)
					{
						Training.lastdialogue = 2;
						Training.timebeforehint = 1;
						player.hitspike = false;
					}
					if (Training.lastdialogue == 2 && Training.timebeforehint == 30)
					{
						Training.lastdialogue = 3;
						dialogue.Add(new DialogueBox("You can walk behind spikes, but don't land on them",
							font, new Vector2(screenwidth - 80, 80f), 500, "Computer2", 10, -1));
						Training.timebeforehint = 1;
					}
					
					
					// Reaching the column at x = 960, or the timer hitting exactly 600, clears any
					// shown hint and locks the sequence at stage 4.
					if (Training.PlayerInBox(new Rectangle(960, 0, 30, playheight)) || Training.timebeforehint == 600)
					{
						if (Training.lastdialogue == 0 || Training.lastdialogue == 2 || Training.lastdialogue == 3)
						{
							Training.lastdialogue = 4;
							Training.timebeforehint = 0;
							for (int i = 0; i < dialogue.Count; i++)
							{
								dialogue[i].Delete();
							}
						}
					}
					if (levelendtimer > 5)
					{
						if (Training.lastdialogue == 0 || Training.lastdialogue == 2 || Training.lastdialogue == 3)
						{
							Training.lastdialogue = 4;
							Training.timebeforehint = 0;
							for (int i = 0; i < dialogue.Count; i++)
							{
								dialogue[i].Delete();
							}
						}
					}
				}
			}
			
			if (IsLevel(mission, "RemoteLocation") && !hardmode)
			{
				showdialogueboxesinmission = true;
				if (dialogue == null)
				{
					dialogue = new List<DialogueBox>();
				}
				
				// The detonate hint appears only after exactly two kills and 900 updates in the
				// starting area.
				if (Training.PlayerInBox(new Rectangle(0, 1180, 520, 350)) && Training.lastdialogue < 0 && killsthisround == 2)
				{
					if (Training.timebeforehint == 0)
					{
						Training.timebeforehint++;
					}
					else if (Training.timebeforehint > 15 * 60)
					{
						Training.lastdialogue = 0;
						for (int i = 0; i < dialogue.Count; i++)
						{
							dialogue[i].Delete();
						}
						dialogue.Add(new DialogueBox("push |" + input.GetKeyName("Kick", true) + 
							"| to detonate a Remote", font, new Vector2(screenwidth - 80, 80f), 500, "Computer2", 10, -1));
					}
				}
				
				if (killsthisround > 2 && Training.lastdialogue == 0)
				{
					Training.lastdialogue = 1;
					for (int i = 0; i < dialogue.Count; i++)
					{
						dialogue[i].Delete();
					}
				}
			}
			
			// A timer value of 0 means stopped; any positive value counts up once per call, for
			// every level.
			if (Training.timebeforehint > 0)
			{
				Training.timebeforehint++;
			}
			if (dialogue != null)
			{
				// Walks backward so RemoveAt does not skip the next box; Update returning true
				// removes that box.
				for (int i = dialogue.Count<DialogueBox>() - 1; i >= 0; i--)
				{
					if (dialogue[i].Update(font))
					{
						dialogue.RemoveAt(i);
					}
				}
			}
			// Runs once, on frame 10, and only outside hard and marathon modes.
			if (totalframes == 10 && !hardmode && !marathonmode)
			{
				if (IsLevel(mission, "*ReallyBigRobots"))
				{
					int counter = 0;
					foreach (Enemy enemy in enemies)
					{
						// Every Virs is kept from exiting, and only the first one found is also
						// kept from entering.
						if (enemy is Virs)
						{
							(enemy as Virs).canexit = false;
							if (counter == 0)
							{
								(enemy as Virs).canenter = false;
							}
							counter++;
						}
					}
				}
				if (IsLevel(mission, "Unstoppable"))
				{
					foreach (Enemy enemy in enemies)
					{
						if (enemy is Dengrahx)
						{
							(enemy as Dengrahx).canexit = false;
						}
					}
				}
			}
		}

		void MissionCamera(int camerayadd)
		{
			// In the database view every camera offset is zeroed and nothing scrolls.
			if (inDatabase)
			{
				cameramove = 0;
				cameramovey = 0;
				camera = 0;
				cameray = 0;
				cameraunlimited = 0;
				camera2 = 0;
				return;
			}
			cameramove = 0;
			float xadd = 0;
			Vector2 focus;
			focus = player.positioncenter();
			int threshold = camerathreshold;
			// With focus points present, the player's position is added to the list and the focus
			// becomes the average of all entries, with the centre offsets cleared.
			if (camerafocuspoints.Count() > 0)
			{
				camerafocuspoints.Add(focus);
				focus = Vector2.Zero;
				for (int i = 0; i < camerafocuspoints.Count(); i++)
				{
					focus += camerafocuspoints[i];
				}
				focus /= (float)camerafocuspoints.Count();
				cameracenterx = 0;
				cameracentery = 0;
			}
			if (camerafocustype == CameraFocusType.Top)
			{
				// Near the top the focus is pulled toward y = 200: fully at or above y = 400, and
				// not at all from y = 600; for example y = 500 becomes 350.
				float ceilclose = MathHelper.Clamp(1f - (focus.Y - 400f) / 200f, 0f, 1f);
				focus.Y = MathHelper.Lerp(focus.Y, 200f, ceilclose);
			}
			if (camerafocustype == CameraFocusType.Bottom)
			{
				// Mirrors the top case, pulling toward playheight - 200 as the focus nears the
				// bottom.
				float ceilclose = MathHelper.Clamp((focus.Y - (playheight - 600)) / 200f, 0f, 1f);
				focus.Y = MathHelper.Lerp(focus.Y, (float)(playheight - 200), ceilclose);
			}

			float playerzoomadd = screenwidth * 0.5f;
			// Corrects for zoom: with screenwidth 1280 and zoom 2 the term is 320 - 640, so
			// focus.X rises by 320.
			focus.X = focus.X - ((playerzoomadd / camerazoom) - playerzoomadd);

			// xadd is how far the focus sits outside a dead zone of plus or minus threshold around
			// the screen centre.
			if (focus.X < screenwidth / 2 + cameracenterx - threshold)
			{
				xadd = focus.X - (screenwidth / 2 + cameracenterx - threshold);
			}
			if (focus.X > screenwidth / 2 + cameracenterx + threshold)
			{
				xadd = focus.X - (screenwidth / 2 + cameracenterx + threshold);
			}
			// The camera moves by -0.15*xadd; these loops nudge xadd until the result stays
			// between 0 and the far edge of the play area.
			while (camera - xadd * 0.15f > 0f)
			{
				xadd += 1f;
			}
			while (camera - xadd * 0.15f < (int)((-playwidth * lastcamerazoom + screenwidth) / lastcamerazoom))
			{
				xadd -= 1f;
			}
			if (!disablecamera)
			{
				// The player and edit cursor shift by the same amount as the camera.
				cameramove -= (int)(xadd * 0.15);
				player.position.X -= (int)(xadd * 0.15);
				editpos.X -= (int)(xadd * 0.15);
			}

			if (!inDatabase)
			{
				UpdateCameraY(camerayadd, focus);
				bigexplosioncenter.X += cameramove;
				camera += cameramove;
				cameraunlimited += cameramove;
				camera2 += cameramove * GetBGScrollSpeed() * camerazoom * camerazoom;
				// Adding screenwidth before the modulo keeps the parallax offset in the range 0 to
				// screenwidth for values above -screenwidth.
				camera2 = (camera2 + screenwidth) % screenwidth;

				xadd = 0;
			}
		}

		public float GetBGScrollSpeed()
		{
			// Pillar midgrounds or sky backgrounds scroll at 0.15, flat curves at 0.5, and
			// everything else at 0.25.
			if (bg.midgroundtype == MidgroundType.Pillar || bg.backgroundType == BackgroundType.Sky)
			{
				return 0.15f;
			}
			if (bg.BGCurve() == BackgroundCurveType.Flat)
			{
				return 0.5f;
			}
			return 0.25f;
		}

		/// <summary>
		/// Mission n refers to levelsboki[n - 1]. Starting from mission + 1, entries beginning with
		/// '/' or equal to "empty" are skipped. Past the end of the list it returns
		/// levelsboki.Length + 1; for example, with [a, /b, c], 1 yields 3.
		/// </summary>
		public static int GetNextMission(int mission = 0)
		{
			mission++;
			while (mission != 0 && mission - 1 < levelsboki.Length && (levelsboki[mission - 1][0] == '/' || levelsboki[mission - 1] == "empty"))
			{
				mission++;
			}
			return mission;
		}

		void ToggleFloorCeiling(bool extendblocks)
		{
			// Extension runs with the old thresholds before they toggle, so blocks touching either
			// margin grow outward by twice that margin.
			if (extendblocks)
			{
				foreach (SpecialTile s in specialobjects)
				{
					if (s.type == 0)
					{
						if (s.rect.Y <= screentopthreshold + 2)
						{
							s.rect.Y -= screentopthreshold * 2;
							s.rect.Height += screentopthreshold * 2;
							UpdateMetalGroundTerrainMap(s, true, false);
						}
						if (s.rect.Bottom >= playheight - screenbottomthreshold - 2)
						{
							s.rect.Height += screenbottomthreshold * 2;
							UpdateMetalGroundTerrainMap(s, true, false);
						}
					}
				}
				// Rows above the top margin copy the row at the margin, and rows below the bottom
				// margin copy the row just inside it.
				for (int i = 0; i < playwidth; i++)
				{
					byte b = terrainmap[i, screentopthreshold];
					for (int j = 0; j < screentopthreshold; j++)
					{
						terrainmap[i, j] = b;
					}
					byte b2 = terrainmap[i, playheight - screenbottomthreshold];
					for (int k = 0; k < screenbottomthreshold; k++)
					{
						terrainmap[i, playheight - k - 1] = b2;
					}
				}
			}
			// The thresholds toggle between 0 and 32, and top and bottom are always set equal.
			if (screenbottomthreshold <= 0)
			{
				screenbottomthreshold = 32;
			}
			else
			{
				screenbottomthreshold = 0;
			}
			screentopthreshold = screenbottomthreshold;
			if (extendblocks)
			{
				// Type 2 objects whose pos1 no longer sits on terrain are removed, iterating
				// backward so removal does not skip entries.
				for (int l = specialobjects.Count<SpecialTile>() - 1; l >= 0; l--)
				{
					if (specialobjects[l].type == 2 && !TerrainCheck(new Vector2((float)specialobjects[l].pos1.X, (float)specialobjects[l].pos1.Y)))
					{
						specialobjects.RemoveAt(l);
					}
				}
			}
		}

		bool IsOneSpawn()
		{
			// True when the first two spawn points are within 16 units, compared as a squared
			// distance against 256.
			return DistanceSq(spawnpoints[0], spawnpoints[1]) < 256;
		}
	}
}
