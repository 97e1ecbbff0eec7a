/*
 * Runs a stage-hazard saw on a vertical stem. The constructor measures the stem from the saw's
 * spot to an anchor. Update slides the saw along the stem with retractpercent, spins it up, and at
 * high spin hurts players and enemies and carves terrain. Draw renders the stem that is left and
 * two saw layers. GetPos turns retractpercent into the saw's position, so Update and Draw share
 * it, and the spawnframe count from DeSpawning shrinks the drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
	public partial class Main
	{
		public partial class Buzzsaw : Enemy
		{
			public Buzzsaw(Vector2 pos, int stemDirection, bool connectOnlyToScreenEdges)
			{
				position = pos;
				stemdirection = stemDirection;
				rotation = RandAngle();
				isEnemy = false;
				nokillincrement = true;
				invincible = true;
				noaddtoenemycounter = true;
				immunetostomp = true;
				spikeimmune = true;
				acidimmune = true;
				lavaimmune = true;
				noithirandh = true;
				ignorerandomcolor = true;
				criticalmessagewhenfrozen = true;
				spinspeed = 0;

				hitpoints = 200;

				DrawOnBottom();

				healthdrop = 15;
				healthchance = 100;
				ammochance = 0;

				Init();
				var goal = Vector2.Zero;
				goal.X = position.X;
				goal.Y = position.Y;
				if (!connectOnlyToScreenEdges)
				{
					
					// Steps 10 px at a time toward the stem until terrain of kind 2 is found, then
					// backs off one pixel at a time, only while within 10 px of the saw; the search
					// stops past the screen edge if no such terrain lies in that direction.
					while (TerrainCheckSpecific(goal) != 2 && (stemdirection > 0 ? goal.Y <= playheight : goal.Y >= 0))
						goal.Y += 10 * stemdirection;
					while (TerrainCheckSpecific(goal) == 2 && System.Math.Abs(goal.Y - position.Y) < 10)
						goal.Y -= stemdirection;
				}
				else //stop at screen egdes
				{
					if (stemdirection > 0)
						goal.Y = playheight;
					else
						goal.Y = 0;
				}
				// stemlength is the vertical distance from the saw's spot to the anchor found
				// above, in pixels.
				stemlength = (int)System.Math.Abs(position.Y - goal.Y);
			}

			public override void Spawning()
			{
				spawning = false;
			}

			public override void DeSpawning()
			{
				spawnframe++;
				if (spawnframe > 20)
					spawning = false;
			}

			private Vector2 GetPos()
			{
				// retractpercent 0 puts the saw at position and 1 at the anchor; e.g. stemlength
				// 200, stemdirection 1, retractpercent 0.25 gives 50 px below position, rounded.
				return RoundVector(position + new Vector2(0, stemdirection * stemlength * retractpercent));
			}

			public override void Update()
			{
				// The base rate crosses the stem in about stemlength/3 frames and is scaled by the
				// distance from position over 50 px, clamped to 0.1..1, so moves ease near the
				// spot; e.g. stemlength 150 gives 0.02, and 10 px away 0.004 per frame.
				float retractspeed = 3f / stemlength;
				retractspeed *= MathHelper.Clamp((float)System.Math.Abs(position.Y - GetPos().Y) / 50, 0.1f, 1);
				if (retracting)
				{
					// A retracting saw first spins down, and only once stopped turns invincible
					// and climbs at 1.5 times the rate, deleted once past the anchor.
					spinspeed -= 1f / 30;
					if (spinspeed < 0)
					{
						invincible = true;
						spinspeed = 0;
						retractpercent += retractspeed * 1.5f;
						if (retractpercent > 1)
							delete = true;
					}
				}
				else if (retractpercent > 0)
				{
					retractpercent -= retractspeed;
					if (retractpercent < 0)
						retractpercent = 0;
				}
				else
				{
					// Fully out, the saw can be hurt and spins up to 1 over 120 frames, or winds
					// down six times as fast while stoptime is positive.
					invincible = false;
					if (stoptime > 0)
					{
						spinspeed -= 1f / 20;
						if (spinspeed < 0)
							spinspeed = 0;
					}
					else
					{
						spinspeed += 1f / 120;
						if (spinspeed > 1)
							spinspeed = 1;
					}
				}

				//flames
				if (spinspeed > 0.7f)
				{
					if (frame % 3 == 0)
					{
						var flame = new ParticleSp(ParticleSpType.Lightning);
						flame.position = position + AngleToVector(RandAngle()) * 64;
						flame.position2 = position + AngleToVector(RandAngle()) * 64;
						float speedtime = 20;
						flame.deletespeed = 1 / speedtime;
						flame.speed2 = (flame.position2 - position) / (speedtime * 2);
						flame.position2 += (position - flame.position2) / 2;
						flame.deletetime = 1; //more of a delay
						flame.wrap = false;
					}
					CollisionRadiusPlayer(GetPos(), 50, 10, null);
					collisioninfo.Add("stagehazard:1");
					collisioninfo.Add("slice:1");
					// Damage drops one per ten waves from 21, floored at 10; e.g. wavenum 50 gives
					// 16, wavenum 120 gives 9, raised to 10.
					var damage = 21 - wavenum / 10;
					if (damage < 10)
						damage = 10;
					CollisionRadiusEnemy(GetPos(), 50, damage, 0, new int[] { -1 }, true, 1f, Vector2.Zero, 1f, true, this, typeof(Buzzsaw));
					if (frame % 20 == 0)
					{
						// Every 20 frames one of eight 45° directions is probed 30 px out, all
						// eight every 160 frames; terrain there is carved at the probe and around
						// the saw.
						var ang = frame / 20 % 8;
						if (TerrainCheckCamera(position + AngleToVector(ang * MathHelper.ToRadians(45)) * 30))
						{
							DestroyTerrainCircle(position + AngleToVector(ang * MathHelper.ToRadians(45)) * 30, 30, 6, 4);
							DestroyTerrainCircle(position, 50, 10, 4);
						}
					}
				}

				rotation += spinspeed;
				base.Update();
			}

			public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
			{
				
				int progress = 0;
				int length = 0;
				var sawpos = GetPos();
				// length is the stem still between the saw and its anchor, laid from the saw in 32
				// px strips, the last cut short.
				length = (stemlength - (int)System.Math.Abs(GetPos().Y - position.Y));
				while (progress < length)
				{
					spriteBatch.Draw(shottexture, sawpos, new Rectangle(352, 480, 8, System.Math.Min(length - progress, 32)), huechange ? Color.Red : Color.White,
						stemdirection < 0 ? (float)System.Math.PI : 0, new Vector2(4, 0), new Vector2(1 - (float)spawnframe / 20, 1), SpriteEffects.None, 0);
					sawpos.Y += 32 * stemdirection;
					progress += 32;
				}
				float yellowness = 0;
				if (spinspeed > 0.5f)
					yellowness = (float)System.Math.Sin(rotation / 1.5f) * 0.2f + 0.2f;
				// Above spin 0.5 the saw pulses yellow, alpha dipping to 0.6 at full spin; below
				// it the saw is black with alpha 0.5 at rest rising to opaque.
				yellowness *= (spinspeed - 0.5f) * 2;
				Color sawcolor;
				if (spinspeed > 0.5f)
					sawcolor = Color.Lerp(new Color(1, 1, 0, 1 - yellowness), Color.TransparentWhite, (float)damagecolor / 255);
				else
					sawcolor = new Color(0, 0, 0, .5f + spinspeed / 0.5f * 0.5f);

				DrawBasic(spriteBatch, shottexture, GetPos(), new Rectangle(384,384, 128,128), rotation * 0.05f, Vector2.One * (1 - (float)spawnframe / 20), sawcolor);
				DrawBasic(spriteBatch, shottexture, GetPos(), new Rectangle(384, 384, 128, 128), rotation * 0.025f, Vector2.One * (1 - (float)spawnframe / 20) / 2, sawcolor);
			}
		}
	}
}
