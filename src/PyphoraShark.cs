/*
 * Drives a shark shot with Normal, Alert and Dash modes. Unfired, it hovers beside the nearest
 * copy of master's cinco and tilts upward. Once fired, Normal homes on the nearest player. When a
 * player is within 250 units, Normal switches to Alert, which slows and turns toward a locked
 * dashangle for 50 frames before a 50-frame Dash at speed 10. A hit during an attack freezes the
 * game, shakes the screen and drops back to Normal. animframe indexes an 8-column sprite sheet,
 * and DrawSpecial layers a trail, a red glow and the plain sprite.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
	public partial class Main
	{
		// shark with alert and dash states
	public class PyphoraShark : PyphoraShot
	{
		int direction;
		Texture2D tex;
		float animframe;
		int[] animstarts = new int[] {0, 8, 12, 20};
		int[] animlengths = new int[] {8, 4, 8, 4};
		private enum Mode
		{
			Normal, Alert, Dash
		}
		Mode mode;
		int modetimer;
		float dashangle;
		float trailpercent;
		float glowpercent;
		float angle;
		bool hideuntilshot;
		Vector2 homingoffset;
		Color c;
		float animspeed = 0.2f;

		public PyphoraShark(Vector2 pos, Vector2 homingoffset, bool hideuntilshot, int direction, Color c, Texture2D tex, Pyphora master)
		{
			this.master = master;
			this.direction = direction;
			this.position = pos;
			this.hideuntilshot = hideuntilshot;
			this.homingoffset = homingoffset;
			this.tex = tex;
			this.c = c;
			this.angle = -pi / 2;
			this.height = 128;

			Init ();
		}

		public override void Update ()
		{
			position.X += 70;
			position = Loop(position);
			position.X -= 70;

			float maxspeed = 3;
			// The base of 3 doubles to 6 at enemytype 1.
			maxspeed *= (1 + master.enemytype);

			if (!shoot)
			{
				// figure out which cinco we should be defending
				Vector2 cinco = master.position;
				Vector2 orbcinco = cinco;
				for (int i = -1; i <= 1; i+= 2)
				{
					if (DistanceSq(this.position, (cinco + new Vector2(playwidth * i, 0))) < DistanceSq(this.position, cinco))
					{
						orbcinco = cinco + new Vector2(playwidth * i, 0);
					}
				}
				cinco = orbcinco;

				this.position.Y += (cinco.Y + (float)Math.Sin(master.actiontimer / 240 * pi * 3) * 10 - position.Y) / 20;
				this.position.X += (cinco.X + direction * 70 - position.X) / 50;

				// rotating
				if (this.position.Y < master.portaly - this.height / 3)
				{
					// Leans toward straight up, offset 0.4 radians in direction, once a third of
					// its height above the portal line.
					this.angle += (-pi / 2 + direction * 0.4f - this.angle) / 20;
				}

				if (this.InPortalPercent() > 0.1f && this.InPortalPercent() < 0.9f)
				{
					for (int i = 0, loop = 1; i < loop; i++)
					{
						new Particle(new Vector2(position.X + RandUnit() * 30, master.portaly), new Vector2(0,RandUnit() * 1f), 2, 0.7f, 0, Color.White, c, 0, 30);
					}
				}
			}
			else
			{
				if (!firstframeshot)
				{
					firstframeshot = true;
					speed = AngleToVector(angle) * maxspeed;
				}

				// The horizontal sign of the heading sets direction, which picks the sprite flip
				// and origin in DrawSpecial.
				if (AngleToVector(angle).X < 0)
				{
					direction = -1;
				}
				else
				{
					direction = 1;
				}

				// vars
				float ideal = 300;
				// ideal (300 unless a mode lowers it) divides the gap closed toward idealspeed
				// each frame; angletarget is the minimum speed kept by the no-stopping step.
				float angletarget = 2;
				animspeed = 4f/12f;

				// friction
				if (mode == Mode.Normal && DistanceSq(Vector2.Zero, speed) > maxspeed * maxspeed)
				{
					// Only in Normal does speed above maxspeed lose 2% per frame, such as the 10
					// left over from a dash.
					speed *= 0.98f;
				}

				Vector2 idealspeed = speed; // used for deciding movement

				// modes
				if (mode == Mode.Dash)
				{
					position = Loop(position);

					trailpercent += (1F - trailpercent) / 10;

					ideal = 50;
					// Runs at 16/12 until modetimer 25, then falls linearly to 4/12 at 50; the
					// clamp argument is 0 at 25 and 1 at 50.
					animspeed = MathHelper.Lerp(16/12f, 4/12f, MathHelper.Clamp(modetimer / 50f * 2 - 1, 0, 1));
					modetimer++;

					// cooldown
					if (modetimer > 50)
					{
						mode = Mode.Normal;
						modetimer = 0;
					}
				}
				else if (mode == Mode.Alert)
				{
					glowpercent += (1F - glowpercent) / 20;

					angletarget = 0.2f;
					animspeed = 0.2f;
					// Turns speed by a tenth of the wrapped gap to dashangle each frame. With
					// idealspeed zero, ideal 20 and a minimum of 0.2, it nearly stops while
					// aiming.
					speed = RotateVectorAroundPoint(speed, Vector2.Zero, MathHelper.WrapAngle(dashangle - angle) / 10);
					modetimer++;

					// release!!!
					if (modetimer > 50)
					{
						Sound.Play("shot3", 1, 0, true, position, false, true);
						Sound.Play("shot3", 1, -0.5f, true, position, false, true);
						Sound.Play("shot3", 1, -1, true, position, false, true);
						Sound.Play("shot3", 1, 1, true, position, false, true);
						Sound.Play("shot2", 1, 0, true, position, false, true);
						Sound.Play("shot2", 1, -0.5f, true, position, false, true);
						Sound.Play("shot2", 1, -1, true, position, false, true);
						Sound.Play("explode2", 1, -1, true, position, false, true);

						mode = Mode.Dash;
						modetimer = 0;

						// dash
						speed = AngleToVector(angle) * 10;
						idealspeed = speed;

						// particles
						for (int i = -9; i <= 9; i++)
						{
							float ang = angle + i * 0.1f;
							int lifetime = rand.Next(25, 31);

							new Particle(position + AngleToVector(angle) * 20 + AngleToVector(ang) * 40, speed, 5, 0.5f, 0.5f, Color.White, Color.Red, MathHelper.ToDegrees(angle - ang) / lifetime, lifetime, new Vector2(0.1f, 1f), new Vector2(1, 0f), ang) { acceleration = AngleToVector(angle) * ((float)-rand.Next (2, 30)/3 / lifetime)};
						}
					}

					// These also apply on the release frame, so the new dash speed of 10 eases to
					// 9.5 before Dash takes over next frame.
					ideal = 20;
					idealspeed = Vector2.Zero;
					
				}
				else
				{
					trailpercent += (0 - trailpercent) / 10;
					glowpercent += (0 - glowpercent) / 10;

					// movement and homing
					if (frame < 600)
					{
						modetimer++;

						// alert upon seeing you near
						if (modetimer > 120 && DistanceSq(position, GetNearestPlayer(position)) < 62500 && (int)animframe == 7 )
						{
							Sound.Play("alert", 0.7f, 1f, true, position, false, true);
							mode = Mode.Alert;
							modetimer = 0;
							dashangle = AngleTo(position, GetNearestPlayer(position));
							// Starting at 2 and easing toward 1 makes the red glow overshoot at
							// first.
							glowpercent = 2;
						}

						// u move off scren it stays off screen and moves towards the player
						if (true)
						{
							// Wraps vertically with a 50-unit margin. If a player is within 450
							// units (202500), measured after the Y jump, X moves half a play width
							// from that player.
							if (this.position.Y < -50)
							{
								this.position.Y = playheight + 50;
								if (DistanceSq(position, GetNearestPlayer(position)) < 202500)
								{
									this.position.X = GetNearestPlayer(position).X + playwidth / 2;
								}
							}

							if (this.position.Y > playheight + 50)
							{
								this.position.Y = -50;
								if (DistanceSq(position, GetNearestPlayer(position)) < 202500)
								{
									this.position.X = GetNearestPlayer(position).X + playwidth / 2;
								}
							}
						}

						// figure out target
						Vector2 target = GetNearestPlayer(position);
						target += homingoffset;

						// figure out path
						idealspeed = target - position;
						idealspeed = AngleToVector(AngleTo(Vector2.Zero, idealspeed)) * maxspeed;
						// Adds a unit vector rotating with frame/40 in direction, so the homing
						// path weaves.
						idealspeed += AngleToVector(pi / 2 + frame / 40f * direction) * 1;
					}
					else
					{
						// shares movement with dolphin
						idealspeed = AngleToVector(AngleTo(Vector2.Zero, idealspeed)) * maxspeed;
						// After 600 frames it keeps its heading at maxspeed, halves X and adds 4
						// vertically away from the nearest player. Easing uses ideal 150 until the
						// shark leaves the screen and is deleted.
						idealspeed.X /= 2;
						if (position.Y < GetNearestPlayer(position).Y)
						{
							idealspeed.Y -= 4;
						}
						else
						{
							idealspeed.Y += 4;
						}

						ideal = 150;

						if (!OnScreen(position, 64))
						{
							delete = true;
						}
					}
				}

				// timers and movement
				frame++;
				// With ideal 300, a gap of 3 closes by only 0.01 per frame; Dash's 50 and Alert's
				// 20 respond much faster.
				speed += (idealspeed - speed) / ideal;

				// no stopping
				if (DistanceSq(Vector2.Zero, speed) < angletarget * angletarget)
				{
					// Keeps speed at least angletarget: 2 normally and 0.2 in Alert, so angle
					// always has a heading.
					speed.Normalize();
					speed *= angletarget;
				}

				angle = AngleTo(Vector2.Zero, speed);

				// trail
				if (trailpercent > 0.01f)
				{
					// Trail particles fade in and out with trailpercent and stop below 0.01.
					new Particle(this.position + AngleToVector(RandAngle()) * 5, AngleToVector(angle) * -3, 5, 0.5f * trailpercent, 0.5f * trailpercent, Color.White, Color.Red, 0, 20, new Vector2(1f, 0.5f), new Vector2(1, 0f), angle, 3);
				}

				// collision, 3 places cuz, heavy
				for (int i = 0; i < 3; i++)
				{
					// check for stab medium
					int r = 5;
					// Dash, and Alert once modetimer passes 15, raise the third
					// CollisionRadiusPlayer argument from 5 to 15 and add the slice and bite tags
					// on each of the three probes.
					bool check = (mode == Mode.Dash || (mode == Mode.Alert && modetimer > 15));
					if (check)
					{
						r = 15;
						collisioninfo.Add ("slice:1");
						collisioninfo.Add ("bite:1");
					}

					// Probes sit 25, 10 and -5 units along the heading. A result of 2 during an
					// attack freezes 20 frames, shakes the screen, restarts the animation and
					// returns to Normal with modetimer -60.
					if (CollisionRadiusPlayer(this.position + AngleToVector(angle) * (25 - i * 15), 10, r, master) == 2)
					{
						if (check)
						{
							FreezeForFrames(20);
							ShakeScreen(25, 20);

							animframe = 0;
							mode = Mode.Normal;
							modetimer = -60;
						}
					}
				}
			}

			// animation
			animframe += animspeed;
			if (mode == Mode.Normal)
			{
				if ((int)animframe == 8)
				{
					animframe -= 8;
				}
				// Only exactly 8 folds back, so a shark leaving Alert or Dash at frame 15 counts
				// on to 24 before wrapping to 0.
				if ((int)animframe >= 24)
				{
					animframe -= 24;
				}
			}
			else
			{
				if ((int)animframe >= 20)
				{
					// Alert and Dash climb through frames 8 to 19 and then loop 12 to 19, since 20
					// drops back to 12.
					animframe -= 8;
				}
			}

			base.Update();

			// go onscreen
			if (!OnScreen(position, 64) && shoot)
			{
				// Up to 13 extra speed steps per frame push an off-screen fired shark back into
				// view.
				for (int i = 0; i < 13; i++)
				{
					if (!OnScreen(position, 64))
					{
						position += speed;
					}
				}
			}
		}

		public override void Draw (SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
		{
			
		}

		public override void DrawSpecial (SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix)
		{
			if (hideuntilshot)
			{
				if (!shoot)
				{
					return;
				}
			}

			Vector2 thisposition = position;

			float shakestrength = 0;
			if (mode == Mode.Alert)
			{
				// Strength falls from 1 at modetimer 0 to 0 at 40. The clamp below applies 2s-1,
				// so the shake shows only while s exceeds 0.5, during the first 20 frames.
				shakestrength = (40 - modetimer) / 40f;
			}
			if (mode == Mode.Dash)
			{
				shakestrength = (brickheight - modetimer) / 60f;
			}
			if (shakestrength > 0)
			{
				// Offsets the draw position up to 5 units along an angle that steps with frame.
				thisposition += AngleToVector(frame / 2 * 3) * 5 * MathHelper.Clamp(shakestrength * 2 - 1, 0, 1);
			}

			SpriteEffects effects = (this.direction < 0) ? SpriteEffects.None : SpriteEffects.FlipVertically;
			// The rotation origin shifts 4 pixels vertically with direction, matching the flip.
			Vector2 rotate = new Vector2(64, 32 - this.direction * 4);

			spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
			enemyEffect.Begin();
			enemyEffect.CurrentTechnique.Passes[0].Begin();

			// dash trail
			if (trailpercent >= 0.01f)
			{
				// Three ghost copies trail 4, 8 and 12 speed-lengths back, scaled by trailpercent.
				// Each is smaller by trailpercent*i/8 and has a red value of (1 - i/4) *
				// trailpercent.
				for (int i = 3; i >= 1; i--)
				{
					Vector2 offset = speed * i * -4 * trailpercent;
					// Cells are 128x64 in 8 columns: frame 13 is column 5, row 1. InPortalPercent
					// trims the source width while in the portal.
					DrawBasicLooped(spriteBatch, tex, thisposition + offset, new Rectangle((int)animframe % 8 * 128, (int)animframe / 8 * 64, (int)(128 - 128 * InPortalPercent()), 64), angle + pi, Vector2.One * 128 / 128 * (1 - trailpercent * i / 8), new Color((1 - i / 4f) * trailpercent,0,0,0), effects, rotate);
				}
			}

			// alert red thing
			Color redcolor = Color.Lerp(new Color(c.R, c.B, c.G), Color.Red, glowpercent);
			redcolor.A = 0;
			for (int i = 0; i < 4; i++)
			{
				// Four glow copies orbit glowpercent*2 units out, a quarter turn apart, rotating
				// with frame/20.
				Vector2 offset = AngleToVector(i * 2 * pi / 4 + frame / 20f) * glowpercent * 2;
				DrawBasicLooped(spriteBatch, tex, thisposition + offset, new Rectangle((int)animframe % 8 * 128, (int)animframe / 8 * 64, (int)(128 - 128 * InPortalPercent()), 64), angle + pi, Vector2.One * 128 / 128, redcolor, effects, rotate);
			}

			enemyEffect.End();
			enemyEffect.CurrentTechnique.Passes[0].End();

			spriteBatch.End();

			// A second batch with enemyEffectH draws the plain sprite over the trail and glow.
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
			enemyEffectH.Begin();
			enemyEffectH.CurrentTechnique.Passes[0].Begin();

			// normal
			DrawBasicLooped(spriteBatch, tex, thisposition, new Rectangle((int)animframe % 8 * 128, (int)animframe / 8 * 64, (int)(128 - 128 * InPortalPercent()), 64), angle + pi, Vector2.One * 128 / 128, new Color(c.R, c.B, c.G), effects, rotate);
			enemyEffectH.End();
						enemyEffectH.CurrentTechnique.Passes[0].End();

			spriteBatch.End();
		}
	}
	}
}
