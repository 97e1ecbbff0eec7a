/*
 * Drives a dolphin shot through two phases each frame. Before it is fired, it eases toward
 * whichever horizontal copy of master's cinco is nearest, tilts upward, and sheds particles at
 * master.portaly while partly through the portal. Once shoot is set, it launches along its current
 * angle, homes on the nearest player for 600 frames, then swims vertically away and deletes itself
 * once off screen. Fields such as speed, angle, frame and animframe carry this state between
 * frames, and only DrawSpecial renders it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
	public partial class Main
	{
		// a dolphin that waits by its cinco, then swims after the nearest player
	public partial class PyphoraDolphin : PyphoraShot
	{
		public override void Update ()
		{
			float maxspeed = 5;
			// With enemytype 0 the cap stays 5; with enemytype 1 it doubles to 10.
			maxspeed *= (1 + master.enemytype);
			if (!shoot)
			{
				// figure out which cinco we should be defending
				Vector2 cinco = master.position;
				Vector2 orbcinco = cinco;
				// Checks the copies one play width left and right, and each must beat the
				// unshifted cinco to win; if both do, the right copy (i = 1) wins because it is
				// checked last.
				for (int i = -1; i <= 1; i+= 2)
				{
					if (DistanceSq(this.position, (cinco + new Vector2(playwidth * i, 0))) < DistanceSq(this.position, cinco))
					{
						orbcinco = cinco + new Vector2(playwidth * i, 0);
					}
				}
				cinco = orbcinco;

				// Closes 1/20 of the vertical gap to a point bobbing 10 units around cinco.Y, and
				// 1/50 of the horizontal gap to a point 70 units to the direction side, so it
				// settles beside the cinco rather than on it.
				this.position.Y += (cinco.Y + (float)Math.Sin(master.actiontimer / 240 * pi * 3) * 10 - position.Y) / 20;
				this.position.X += (cinco.X + direction * 70 - position.X) / 50;

				// rotating
				if (this.position.Y < master.portaly - this.height / 2)
				{
					// Only above the portal line does it lean toward straight up (-pi/2) plus 0.4
					// radians in direction; this angle becomes the launch heading.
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
					// Runs once per launch: the starting speed is the facing angle times maxspeed.
					firstframeshot = true;
					speed = AngleToVector(angle) * maxspeed;

					dolphinnoisetimer = rand.Next(brickheight, 120);
				}

				dolphinnoisetimer--;
				if (dolphinnoisetimer <= 0)
				{
					Sound.Play("dolphin", Sound.GetVolumeMultPlayerProximity(position, 50, 350) * 0.4f, RandUnit() * 0.4f + 0.4f, true, position);
					dolphinnoisetimer = rand.Next(brickheight, 120);
				}

				animspeed = 0.5f;

				Vector2 idealspeed = speed; // used for deciding movement

				// movement and homing
				if (frame < 600)
				{
					position = Loop(position);

					// figure out target
					Vector2 target = GetNearestPlayer(position);
					// Scales homingoffset between 0 and 4 times over a sine of frame, phased by
					// the offset's own angle, so the aim point sweeps around the player.
					target += homingoffset * (1 + (float)Math.Sin(frame / 70f + AngleTo(Vector2.Zero, homingoffset)) ) * 2;

					// figure out path
					idealspeed = target - position;
					// Fixes the heading's length at maxspeed, then adds a unit vector that rotates
					// with frame/40 in direction, which makes the path weave.
					idealspeed = AngleToVector(AngleTo(Vector2.Zero, idealspeed)) * maxspeed;
					idealspeed += AngleToVector(pi / 2 + frame / 40f * direction) * 1;
				}
				else
				{
					// After 600 frames, homing stops: the current heading is kept at maxspeed, X
					// is halved, and Y is pushed by maxspeed/2 away from the nearest player until
					// it leaves the screen.
					idealspeed = AngleToVector(AngleTo(Vector2.Zero, idealspeed)) * maxspeed;
					idealspeed.X /= 2;
					if (position.Y < GetNearestPlayer(position).Y)
					{
						idealspeed.Y -= maxspeed / 2;
					}
					else
					{
						idealspeed.Y += maxspeed / 2;
					}

					if (!OnScreen(position, 64))
					{
						delete = true;
					}
				}

				// timers and movement
				frame++;
				// Each frame, speed closes only 1/60 of the gap to idealspeed, which gives wide,
				// slow turns.
				speed += (idealspeed - speed) / 60;

				// no stopping
				if (DistanceSq(Vector2.Zero, speed) < 1.2f * 1.2f)
				{
					// Lifts any speed below 1.2 back to 1.2 along the same heading, so it never
					// halts.
					speed.Normalize();
					speed *= 1.2f;
				}

				angle = AngleTo(Vector2.Zero, speed);

				// bubbles
				Vector2 bubbledir = RotateVectorAroundPoint(new Vector2(-45 , (float)Math.Sin(animframe / 8f * pi * 2 + 0.05f) * 15 * direction), Vector2.Zero, angle);
				// The offset (-45, wobble) rotated by angle points back from the tail; a thirtieth
				// of it becomes the bubble velocity.
				new Particle(this.position, bubbledir / 30, 5, 0.1f, 0, Color.White, c, 0, 30, Vector2.One, Vector2.One, 0, 3);

				// trying collision in 3 spots cuz i give up trying to make it as accurate as it should be
				CollisionRadiusPlayer(this.position + AngleToVector(angle) * (25), 10, 10, master);
				CollisionRadiusPlayer(this.position + AngleToVector(angle) * (10), 10, 10, master);
				CollisionRadiusPlayer(this.position + AngleToVector(angle) * (-5), 10, 10, master);
			}

			// animation
			animframe += animspeed;

			if (animframe >= 8)
			{
				// Subtracting instead of resetting keeps the fractional part, so the 8-frame cycle
				// stays even.
				animframe -= 8;
			}

			base.Update();

			// Shifting X by 70 around Loop moves the wrap boundaries 70 units left of Loop's own.
			this.position.X += 70;
			this.position = Loop(this.position);
			this.position.X -= 70;

			// go onscreen
			if (!OnScreen(position, 64) && shoot)
			{
				// A fired dolphin that is off screen takes up to two extra speed steps per frame,
				// stopping once it is visible.
				for (int i = 0; i < 2; i++)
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

			// Negative direction draws unflipped and any other value flips vertically, paired with
			// the angle + pi rotation below.
			SpriteEffects effects = (this.direction < 0) ? SpriteEffects.None : SpriteEffects.FlipVertically;

			spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
			enemyEffectH.Begin();
			enemyEffectH.CurrentTechnique.Passes[0].Begin();

			// Picks cell (int)animframe from a strip of 128x64 cells and trims its width by
			// InPortalPercent; at 0.25 only 96 source pixels show. A scale of 96/128 draws the
			// cell 96 wide.
			DrawBasicLooped(spriteBatch, tex, this.position, new Rectangle((int)animframe * 128, 0, (int)(128 - 128 * InPortalPercent()), 64), angle + pi, Vector2.One * 96 / 128, new Color(c.R, c.B, c.G), effects, new Vector2(64, 32));

			enemyEffectH.End();
						enemyEffectH.CurrentTechnique.Passes[0].End();

			spriteBatch.End();
		}
	}
	}
}
