/*
 * Sets up an AstralDrill shot, fired either by a player or by an ArikanD through a SavantWindow,
 * and derives its sound and strength from a stored drill power. Init sorts the firing angle into
 * one of five DrillType directions and probes the terrain ahead. On contact it carves terrain and
 * throws sparks, and on the first forward-down hit it plants AstralCrystals and stops the window.
 * GetPower turns raw power into a tiered value and raises powerlevel, which GetPitch reads, so
 * higher tiers affect pitch only after GetPower has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace kitty
{
	public partial class Main : Game
	{
		public partial class AstralDrill : PlayerShot
		{
			public Player player;
			public ArikanD arikan;
			int frame;
			public int splitoffset;
			/// <summary>
			/// When nonzero, this replaces the window-based value in GetPitch.
			/// </summary>
			public float pitchoverride;
			int cycles = 1;
			SavantWindow window;
			SoundEffectInstance sound;
			/// <summary>
			/// Chosen in Init from the angle; it also indexes player.astraldrillpower.
			/// </summary>
			DrillType d;
			/// <summary>
			/// Set to +1 when aiming right and -1 otherwise.
			/// </summary>
			int direction;
			float power;
			float lastpower;
			float lastpowerflat;
			/// <summary>
			/// Tier from 0 to 2, only raised here by GetPower and read by GetPitch.
			/// </summary>
			int powerlevel;
			public static Texture2D meteor;

			List<DrillParticle> particles;

			/// <summary>
			/// Player constructor: takes the shot delay and shot number from the player before Init
			/// runs.
			/// </summary>
			public AstralDrill(float shootangle, Player p)
			{
				LoadImage(Enemy.Content);
				shottype = 19;
				originalshottypes = new int[1]{19};
				player = p;
				player.shotdelay = Drill.Delay - 2;
				ownedbyenemy = false;
				angle = shootangle;
				piercedefense = true;
				shotnum = player.shotnum;
				Init();
			}

            /// <summary>
            /// Enemy constructor: the window is required here because Init takes the shot's
            /// position from it.
            /// </summary>
            public AstralDrill(float shootangle, ArikanD a, SavantWindow window, int shotnum)
            {
                LoadImage(Enemy.Content);
                arikan = a;
                ownedbyenemy = true;
                piercedefense = true;
                angle = shootangle;
                this.shotnum = shotnum;
                this.window = window;
                window.arikandeletedelay = 20;
                Init();
            }

            public override void Init()
            {
				// Ammo is charged only for a player shot while no ArikanD or ArikanS is among the
				// enemies; the result is written to ammousagesavant[19] at the end.
				int ammo = 0;
				bool a = player != null;
				for (int i = 0; i < enemies.Count(); i++)
				{
					if (enemies[i] is ArikanD || enemies[i] is ArikanS)
					{
						a = false;
					}
				}
				if (a) ammo = 1;
				particles = new List<DrillParticle>();
				Vector2 v = AngleToVector(angle);
				// Vectors within 0.1 of an axis count as straight. A negative Y means up, so an
				// up-right angle gives FU.
				if (Math.Abs(v.X) < 0.1f)
				{
					if (v.Y < 0)
					{
						d = DrillType.U;
					}else{
						d = DrillType.D;
					}
				}else if (Math.Abs(v.Y) < 0.1f)
				{
					d = DrillType.F;
				}else if (v.Y < 0)
				{
					d = DrillType.FU;
				}else{
					d = DrillType.FD;
				}
				if (v.X > 0)
				{
					direction = 1;
				}else{
					direction = -1;
				}
				framesuntilshot = -1;
				base.Init();
				if (arikan != null) position = window.position;
				timeslowimmune = true;
				piercebarriers = true;
				piercedefense = true;
				damage = 7;
				radius = 30;
				if (window == null)
				{
					// A player drill attaches to the first player-owned SavantWindow that is not
					// deleting, and runs one Update immediately.
					for (int i = 0; i < playershots.Count(); i++)
					{
						if (playershots[i] is SavantWindow && !(playershots[i] as SavantWindow).deleting && (playershots[i] as SavantWindow).player != null)
						{
							window = playershots[i] as SavantWindow;
							if (window.drilldelay > 0) pitchoverride = 1;
							Update();
							break;
						}
					}
				}
				Vector2 angle2 = AngleToVector(angle);
				Vector2 checkpos = position + angle2 * 30;
				float checkradius = 25;
				int count = 0;
				// Eight probe points sit on a 25-pixel circle centred 30 pixels ahead, shifted by
				// camera. Terrain value 2 counts only for a forward-down drill with drilldirection
				// above 0.
				for (int i = 0; i < 8; i++)
				{
					byte b = TerrainCheckSpecific(checkpos + AngleToVector(i * MathHelper.ToRadians(45)) * checkradius - new Vector2(camera,0));
					if (b == 1 || b > 2 || (b == 2 && d == DrillType.FD && window.drilldirection > 0))
					{
						count++;
					}
				}
				if (count > 0 || (d == DrillType.FD && window.stopmoving))
				{
					// hitwall limits the crystal setup to the first forward-down hit, and it is
					// skipped when the arikan's next attack is DrillFD. The setup places one
					// crystal facing back from the wall and two at right angles to the shot, then
					// stops the window and reverses drilldirection.
					if (d == DrillType.FD && !window.hitwall)
					{
						if (arikan == null || arikan.nextattack != DrillTypeOverride.DrillFD)
						{
							window.hitwall = true;
							float crystalangle = GetWallAngle(checkpos, 30) + (float)Math.PI;
							int shotid = NewShotID();
							AstralCrystal c = new AstralCrystal(checkpos, crystalangle, 0, 0, shotid, player, arikan);
							window.stopmoving = true;
							window.drilldirection = -1;
							for (int i = 0; i < 2; i++)
							{
								new AstralCrystal(checkpos, angle + MathHelper.ToRadians(90 + i * 180), 449f, 0, shotid, player, arikan);
							}
						}
					}
					DestroyTerrainCircle(checkpos, 70, 5, 2);
					for (int i = 0; i < 2; i++)
					{
						// Sparks fly backwards, within 60 degrees either side of the reverse
						// direction.
						float bangle = angle + MathHelper.ToRadians(180 + RandUnit() * 60);
						Color c = Color.White;
						Particle p = new Particle(position + angle2 * 64, AngleToVector(bangle) * 7, 5, 1, 2, new Color(c.R, c.B, c.G), Color.White, 0, 20, new Vector2(1, 0.5f), new Vector2(1, 0), bangle);
						p.isHitEffect = true;
					}
					if (window != null) window.drilldelay = Delay / 2;
				}
				float p2 = 1;
				float r;
				if (arikan != null)
				{
					r = arikan.drillpower;
				}else{
					r = player.astraldrillpower[(int)d];
				}
				// For a forward drill, r = 0.25 gives volume 0.25 and pitch -0.625.
				if (d == DrillType.F)
				{
					Sound.Play("servo", Math.Min(r * 2, 1) * 0.5f, -1 + r * 1.5f);
				}
				// Shot 1 plays the start sound, later odd shot numbers play the loop, and even
				// ones play nothing.
				if (shotnum == 1)
				{
					sound = Sound.Play("drillstart", p2 * 0.7f, GetPitch());
					Sound.Play("shine", p2, 1f);
				}else if (shotnum % 2 == 1)
				{
					sound = Sound.Play("drill", p2 * 0.7f, GetPitch());
				}
				if (player != null)
				{
					DeleteShotsInCircle(position + AngleToVector(angle) * 20, 30, false, false, true);
					DeleteShotsInCircle(position + AngleToVector(angle) * -30, 55, false, false, true);
				}
				if (ammo > 0)
				{
					ammousagesavant[19] = ammo;
				}else{
					ammousagesavant[19] = 0;
				}
			}

			/// <summary>
			/// Pitch is 0 to 0.5 from window progress or pitchoverride, plus 0.5 per powerlevel.
			/// For example, drillpercent 0.2 at powerlevel 2 gives 0.8 * 0.5 + 1 = 1.4.
			/// </summary>
			private float GetPitch()
			{
				float p2 = 0;
				if (window != null && window.drilldirection == 1)
				{
					p2 = 1-window.drillpercent;
				}
				if (pitchoverride != 0)
				{
					p2 = pitchoverride;
				}
				p2 = MathHelper.Clamp(p2, 0.0f, 1.0f) * 0.5f;
				if (powerlevel >= 1) p2 += 0.5f;
				if (powerlevel >= 2) p2 += 0.5f;
				return p2;
			}

			/// <summary>
			/// Returns the raw drill power for the current direction, without banding.
			/// </summary>
			private float GetPowerFlat()
			{
				if (arikan != null)
				{
					return arikan.drillpower;
				}else{
					return player.astraldrillpower[(int)d];
				}
			}

			/// <summary>
			/// Maps raw power onto three bands: r = 0.25 gives 0.4, r = 0.75 gives 0.8 with
			/// powerlevel 1, and r = 1.5 gives 1.4 with powerlevel 2. Values above 1.5 keep
			/// extrapolating because Lerp does not clamp. Inside an ArikanD cutscene the result is
			/// fixed at 0.1.
			/// </summary>
			private float GetPower()
			{
				if (CutsceneMaster is ArikanD)
				{
					powerlevel = 1;
					return 0.1f;
				}
				float r;
				if (arikan != null)
				{
					r = arikan.drillpower;
				}else{
					r = player.astraldrillpower[(int)d];
				}
				if (r == 0) return 0;
				if (r < 0.5f)
				{
					r *= 2;
					r = MathHelper.Lerp(0.3f, 0.5f, r);
					//3 - 5
				}else if (r <= 1)
				{
					r *= 2;
					r -= 1;
					r = MathHelper.Lerp(0.7f, 0.9f, r);
					if (powerlevel < 1)
					{
						powerlevel = 1;
					}
					//7 - 9
				}else{
					r *= 2;
					r -= 2;
					r = MathHelper.Lerp(1.1f, 1.4f, r);
					if (powerlevel < 2)
					{
						powerlevel = 2;
					}
					//11 - 14
				}
				return r;
			}
		}
	}
}
