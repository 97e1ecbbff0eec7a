/*
 * Drives a jelly shot. Unfired, it hovers beside the nearest copy of master's cinco, splashes at
 * the portal and loops its animation. Once fired, it alternates between Up, a diagonal thrust in
 * direction, and Down, a slow sink. It picks a new Up side toward the nearest player after sinking
 * below its target. After 700 frames it heads away and upward, deleting itself above the screen.
 * ShieldCollision turns the bounce into knockback that Update applies and decays, and only
 * DrawSpecial renders it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
	public partial class Main
	{
		// jelly that pulses upward and sinks, drifting toward the nearest player
	public class PyphoraJelly : PyphoraShot
	{
		int direction;
		Texture2D tex;
		float animframe;
		bool hideuntilshot;
		Vector2 homingoffset;
		private enum Mode
		{
			Down, Up
		}
		/// <summary>
		/// The launch frame also resets this to Up, with modetimer at 20.
		/// </summary>
		Mode mode = Mode.Up;
		int modetimer;
		float dashangle;
		float trailpercent;
		float glowpercent;
		Color c;
		float size = 96;

		public PyphoraJelly(Vector2 pos, Vector2 homingoffset, bool hideuntilshot, int direction, Color c, Texture2D tex, Pyphora master)
		{
			this.master = master;
			this.direction = direction;
			this.position = pos;
			this.hideuntilshot = hideuntilshot;
			this.homingoffset = homingoffset;
			this.tex = tex;
			this.c = c;
			this.height = 64;
			// size becomes 128 for height 64; it sets the draw scale (size/128) and the collision
			// radius argument (size/6, which is 21 after the int cast).
			size = height * 2;

			Init ();
		}

		public override void Update ()
		{
			// Wraps X with boundaries 70 units left of Loop's own, before this frame's movement.
			position.X += 70;
			position = Loop(position);
			position.X -= 70;

			if (!shoot)
			{
				// figure out which cinco we should be defending
				Vector2 cinco = master.position;
				Vector2 orbcinco = cinco;
				// Tests the copies one play width left and right; a copy is used only if it is
				// closer than the unshifted cinco.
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

				if (this.InPortalPercent() > 0.2f && this.InPortalPercent() < 0.8f)
				{
					for (int i = 0, loop = 1; i < loop; i++)
					{
						new Particle(new Vector2(position.X + RandUnit() * 30, master.portaly), new Vector2(0,RandUnit() * 1f), 2, 0.7f, 0, Color.White, c, 0, 30);
					}
				}

				// Advancing a quarter frame per update over 16 frames takes 64 updates per cycle.
				animframe+= 8f/32;
				animframe %= 16;
			}
			else
			{
				// Speed sways between 3 and 5 on a sine phased by homingoffset.Y. Sinking speed
				// sways between 2.5 and 3.5, phased by homingoffset.X, so jellies drift out of
				// step.
				float maxspeed = 4 + (float)Math.Sin(homingoffset.Y * pi * 2 + frame / 30f) * 1;
				float maxspeedup = -4;
				float maxspeeddown = 3 + (float)Math.Sin(homingoffset.X * pi * 2 + frame / 30f) * 0.5f;

				maxspeed *= (1 + master.enemytype/2);

				if (!firstframeshot)
				{
					firstframeshot = true;
					// On launch it already moves at full Up speed plus a fiftieth of homingoffset,
					// then rolls -1 or 1 as the side for later thrusts.
					speed.X = direction * maxspeed;
					speed.Y = maxspeedup;
					speed += homingoffset / 50;
					mode = Mode.Up;
					modetimer = 20;
					direction = rand.Next(0, 2) * 2 - 1;
				}

				// Past 700 frames, Up becomes half as wide and 1.5 times as fast upward. Down then
				// switches after 20 frames regardless of height and always faces away from the
				// target.
				bool dying = frame > 700;

				Vector2 idealspeed = Vector2.Zero; // used for deciding movement

				// The target leans 30% of homingoffset off the nearest player.
				Vector2 target = GetNearestPlayer(position) + homingoffset * new Vector2(0.3f, 0.3f);

				if (mode == Mode.Up)
				{
					animframe+= 8f/32;
					animframe %= 16;
					if ((int)animframe == 0)
					{
						animframe = 0;
					}

					int startuptime = 20;

					// Fires once per Up cycle, on the frame the thrust begins.
					if (modetimer == startuptime)
					{
						Sound.Play("blub", Sound.GetVolumeMultPlayerProximity(position, 200, 600), 1f, true, position);
					}
					
					// After a Down, Up restarts at modetimer 0, so idealspeed stays zero for 20
					// frames and the jelly slows before thrusting; launch starts at 20 to skip
					// this pause.
					if (modetimer >= startuptime)
					{
						idealspeed.X = direction * maxspeed;
						idealspeed.Y = maxspeedup;
					}

					if (dying)
					{
						idealspeed *= new Vector2(0.5f, 1.5f);

						if (position.Y < -64)
						{
							delete = true;
						}
					}

					modetimer++;
					// Up ends when modetimer passes 50, giving 30 frames of thrust.
					if (modetimer > 30 + startuptime)
					{
						mode = Mode.Down;
						modetimer = 0;
					}
				}
				else if (mode == Mode.Down)
				{
					animframe+= 8f/32;
					animframe %= 16;
					if ((int)animframe == 8)
					{
						animframe = 8;
					}

					// Keeps a slow 0.7 drift in the current horizontal sign while sinking at
					// maxspeeddown.
					idealspeed.X = Math.Sign(speed.X) * 0.7f;
					idealspeed.Y = maxspeeddown;

					modetimer++;
					// After 20 frames it rises again only once below the target (larger Y) or when
					// dying. A third of the time, or always when dying, it re-aims direction at
					// the target's side.
					if (modetimer > 20)
					{
						if (position.Y > target.Y || dying)
						{
							if (dying || rand.Next(0, 3) == 0)
							{
								if (this.position.X > target.X)
								{
									direction = -1;
								}
								else
								{
									direction = 1;
								}

								if (dying)
								{
									direction = -direction;
								}
							}
							mode = Mode.Up;
							modetimer = 0;
						}
					}
				}

				// collision
				collisioninfo.Add("electric:1");
				// The radius argument is size/6, which is 21 for the default size of 128.
				CollisionRadiusPlayer(this.position, (int)size / 6, 10, master);

				// frame and movement
				frame++;

				// During the first 30 frames speed closes 1/25 of the gap to idealspeed, later
				// 1/5, so mode changes turn sharply.
				if (frame < 30)
				{
					speed += (idealspeed - speed) / 25;
				}
				else
				{
					speed += (idealspeed - speed)  / 5;
				}

			}

			// Knockback decays 5% per frame: 10 falls to about 3.6 after 20 frames.
			this.position += knockback;
			knockback *= 0.95f;

			base.Update();

			// go onscreen
			if (!OnScreen(position, 64) && shoot)
			{
				// Moves an off-screen fired jelly up to 12 units sideways per frame, stopping once
				// it is visible.
				for (int i = 0; i < 4; i++)
				{
					if (!OnScreen(position, 64))
					{
						position.X += direction * 3;
					}
				}
			}
		}

		Vector2 knockback;

		public override void ShieldCollision ()
		{
			// Saves speed, lets the base react, then moves the resulting speed into knockback and
			// restores the old speed, so the push decays separately from the jelly's own course.
			Vector2 spd = speed;

			base.ShieldCollision();

			knockback = speed;
			speed = spd;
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

			SpriteEffects effects = SpriteEffects.None;
			Vector2 rotate = new Vector2(32, 32);

			spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
			enemyEffectH.Begin();
			enemyEffectH.CurrentTechnique.Passes[0].Begin();

			// Cells are 64x64 in one row; InPortalPercent trims the source height, hiding the
			// lower part while in the portal.
			DrawBasicLooped(spriteBatch, tex, thisposition, new Rectangle((int)animframe * 64, 0, 64, (int)(64 - 64 * InPortalPercent())), 0, Vector2.One * size / 128, new Color(c.R, c.B, c.G), effects, rotate);
			enemyEffectH.End();
						enemyEffectH.CurrentTechnique.Passes[0].End();

			spriteBatch.End();
		}
	}
	}
}
