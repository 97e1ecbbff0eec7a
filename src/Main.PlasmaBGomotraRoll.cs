/*
 * Defines two player shot types on top of Main.PlayerShot. PlasmaB moves fast in quarter steps,
 * checking enemies and terrain at each step, and draws a laser trail with side particles each
 * frame. It goes away when it leaves the screen, when its timer runs out or when it hits terrain.
 * GomotraRoll is a short hit zone placed at the player's centre. It clears nearby platforms and
 * adds a freeze, an explosion, a spark and a sound when it hits an enemy.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

namespace kitty
{
public partial class Main : Microsoft.Xna.Framework.Game
{
	//Contains all code dealing with things that are projectiles.

	#region PlasmaB
	public partial class PlasmaB : Main.PlayerShot
	{
		public override void Init()
		{
			originalshottypes = new int[] { 9 };
			
			base.Init();
			
			damage = 14;
			knockback = 1.5f;
			graphic = new Rectangle(0, 0, 0, 0);
			
			float mult = 20;
			
			// Sets a speed of 20 along angle, then adjusts it with SetSpeedRelativeToPlayer.
			speed = new Vector2((float)Math.Cos(angle) * mult, (float)Math.Sin(angle) * mult);
			SetSpeedRelativeToPlayer(Main.player);
			
			plasmabased = true;
			
			piercedefense = true;
			
			trail = new ParticleSp(ParticleSpType.Laser);
			if (shottypemod == 2)
			{
				trail.lasercolor = 5;
			}
			trail.position = position;
			// Makes the laser trail give off ten times as many particles.
			trail.particlepercent *= 10;
			
			PlasmaShotEffect();
			PlasmaShotEffectRing();
		}
		
		public override void Update()
		{
			// The first quarter step happens before the loop. The loop's three steps add the rest,
			// so the shot moves its full speed each frame. At speed 20 it is checked at three
			// points 5 px apart.
			position += speed / 4;
			
			for (int i = 0; i < 3; i++)
			{
				// Once the shot leaves the screen, delete stays set and the remaining steps are
				// skipped.
				if (OnScreen(position) == false)
				{
					delete = true;
				}
				
				if (delete == false)
				{
					collisioninfo.Add("plasma:1");
					if (CollisionRadiusEnemy(position, radius, damage, shotid, originalshottypes, piercedefense, knockback, knockbackdirection) != 0) { CollisionEnemy(); }
					
					byte tiletype = TerrainCheckSpecific(position - new Vector2(camera, 0));
					// Tile values from 1 to 31 count as solid and end the shot.
					if (tiletype > 0 && tiletype < 32) { Collision(false); }
					
					position += speed / 4;
				}
			}
			
			// The trail ends one quarter step behind the shot.
			trail.position2 = position - (speed / 4);
			if (shottypemod == 0)
			{
				for (int i = -1; i <= 1; i += 2)
				{
					// Sends two particles out from each side, at right angles to the motion, at
					// 1.5 plus 0.3 * RandUnit.
					Vector2 jiggle = AngleToVector(AngleTo(Vector2.Zero, speed) + 3.1415927f / 2) * i * (1.5f + RandUnit() * 0.3f);
					int frames = 8;
					Particle p = new Particle(trail.position2, jiggle, 4, 1, 1, trail.color, trail.color, 0, frames, new Vector2(0.6f, 0.2f), new Vector2(1, 0), angle);
					p.draw = true;
					p.rect = new Rectangle(128 * 5 + 1, 192 + 1, 62, 62);
				}
			}
			else
			{
				for (int i = -1; i <= 1; i += 2)
				{
					// In this mode the two particles stand still, offset by 15 * sin(timer/4) on
					// each side. As timer counts down they trace a braided wave.
					Vector2 jiggle = AngleToVector(AngleTo(Vector2.Zero, speed) + 3.1415927f / 2) * i * 15 * (float)Math.Sin(timer / 4f);
					int frames = 10;
					Particle p = new Particle(trail.position2 + jiggle, Vector2.Zero, 4, 1, 1, trail.color, trail.color, 0, frames, new Vector2(0.6f, 0.2f), new Vector2(1, 0), angle);
					p.draw = true;
					p.rect = new Rectangle(128 * 5 + 1, 192 + 1, 62, 62);
				}
			}
			
			timer--;
			if (timer <= 0)
			{
				delete = true;
			}
		}
		
		/// <summary>
		/// Enemy hits are ignored here, so the shot passes through enemies. Only terrain hits reach
		/// the base.
		/// </summary>
		public override void Collision(bool isenemy)
		{
			if (isenemy == false)
			{
				base.Collision(false);
			}
		}
		
		/// <summary>
		/// Sets the trail to fade instead of vanishing with the shot.
		/// </summary>
		public override void Delete()
		{
			if (trail != null)
			{
				trail.fade = true;
			}
		}
	}
	#endregion
	
	#region GomotraRoll
	public class GomotraRoll : Main.PlayerShot
	{
		public GomotraRoll(Vector2 s, int d)
		{
			speed = s;
			damage = d;
			// A zero vector is skipped, because normalising it would give NaN.
			if (speed != Vector2.Zero) { speed.Normalize(); }
		}
		
		public override void SetShotDelay()
		{
			// Runs Init at this point in place of the base behaviour.
			Init();
		}

		public override void Init()
		{
			originalshottypes = new int[] { };
			
			base.Init();
			
			timer = 3;
			
			radius = 25;
			
			piercedefense = true;
			piercebarriers = true;
			
			graphic = new Rectangle(0, 0, 0, 0);

			position = Main.player.positioncenter();
			
			// Destroys platforms within 30 of the player's centre as soon as the roll starts.
			DestroyPlatforms(30, position, 1, true);
		}
		
		public override void Update()
		{
			collisioninfo.Add("slice:1");
			collisioninfo.Add("buzzsawroll:1");
			
			base.Update();
		}
		
		public override void Collision(bool isenemy)
		{
			if (isenemy)
			{
				FreezeForFrames(2);
				BigExplosion(position, 2, 0.01f, 0.2f, Color.Orange);
				
				// The spark follows the direction of travel with a little random turn, and a
				// random angle is used when the roll has no speed.
				float angle = AngleTo(Vector2.Zero, speed) + (RandUnit() * 0.2f);
				if (speed == Vector2.Zero)
				{
					angle = RandAngle();
				}
				// A size 8 streak placed 40 px away in a random direction. Its height goes from
				// 0.03 to 0 over 10 frames, so it shows as a thin line.
				new Particle(position + AngleToVector(RandAngle()) * 40, Vector2.Zero, 4, 8, 8, Color.White, Color.White, 0, 10, new Vector2(1, 0.03f), new Vector2(1, 0), angle);
				Sound.Play("shing", 0.8f, 1, true, position);
			}
			
			base.Collision(isenemy);
		}
	}
	#endregion
}
}
