/*
 * Holds the per-hero state of the game and the rules that read it. The many public fields carry
 * movement, combat, animation and effect state from frame to frame, and SpawnPlayer puts them all
 * back to their starting values. GetDamageHitbox picks the rectangle that can be hurt, from the
 * controlled enemy's shape or the hero's own pose. UpdateAstral charges or drains the astral gems
 * each frame. GetAstralPower turns a gem's raw charge into an integer level, and can also empty
 * it; that level drives the particles and the gem drawing in DrawGems. Two counters tally evil and
 * holy weapons in the first three slots.
 */
using System;
using System.Linq;

namespace kitty
{
public partial class Main : Microsoft.Xna.Framework.Game
{
	public partial class Player
	{
		/// <summary>
		/// Reseeded with 0 on every spawn, so each life draws the same sequence of random numbers.
		/// </summary>
		private Random rand;
		public Microsoft.Xna.Framework.Vector2 position;
		public Microsoft.Xna.Framework.Vector2 movedlastframe;
		public Microsoft.Xna.Framework.Vector2 positionsquare;
		public bool alive;
		public bool onground;
		public int ridingtime;
		public bool ongroundlastframe;
		public int onPlatformTime;
		public SpecialTile lastplatform;
		public float xspeed;
		public int direction;
		public int cutscenedirection;
		public int graphicdirection;
		public int shootangle;
		public float yspeed;
		public int action;
		public int shotdelay;
		/// <summary>
		/// SpawnPlayer makes this four slots, all -1. The evil and holy counters only look at the
		/// first three.
		/// </summary>
		public int[] weapon;
		public int[] weaponmod;
		public int[] weaponrandom;
		public int weaponrandomtime;
		/// <summary>
		/// Four entries, one per slot of weapon. SpawnPlayer creates them as zero.
		/// </summary>
		public int[] ammo;
		public int currentweapon;
		public bool completelyoutofammo;
		public bool cantjump;
		public bool doublejumped;
		public int doublejumptime;
		public bool projectileimmune;
		public int reflecttime;
		public float partialdamagepercent;
		public Input input;
		public int hitpoints;
		public int invincibilityframes;
		public bool rolling;
		public int stunframes;
		public int noinputframes;
		public int invincframesadd;
		public int stuntype;
		public int stunpar;
		public int lockedframes;
		public float slowpercent;
		public bool norapidfire;
		public bool noairdifference;
		public bool walksound;
		public int walktime;
		public bool touchingwall;
		public bool touchingceiling;
		public int touchingceilingtime;
		public int animation;
		public float frame;
		public int firstframe;
		public float animspeed;
		public Microsoft.Xna.Framework.Vector2 handpos;
		public int rapidfiretime;
		public bool rapidfireactive;
		public float invincanim;
		public bool underwater;
		public int lastshotdelay;
		public Microsoft.Xna.Framework.Rectangle graphic;
		public int page;
		public int lastpage;
		public Microsoft.Xna.Framework.Graphics.Color color1;
		public Microsoft.Xna.Framework.Graphics.Color color2;
		public Microsoft.Xna.Framework.Graphics.Color color3;
		public Microsoft.Xna.Framework.Graphics.Color color1target;
		public Microsoft.Xna.Framework.Graphics.Color color2target;
		public Microsoft.Xna.Framework.Graphics.Color color3target;
		public System.Collections.Generic.List<Microsoft.Xna.Framework.Vector2> shadowclones;
		public System.Collections.Generic.List<byte> shadowcloneopacity;
		public System.Collections.Generic.List<float> shadowcloneframe;
		public int rainbowtimer;
		public bool fulljump;
		public bool forcefulljump;
		public bool reverseanim;
		public int reverseto;
		public int crouched;
		public float angledraw;
		public float trailalpha;
		/// <summary>
		/// The trail arrays hold 16 entries each after a spawn, and trailpositionindex points into
		/// them.
		/// </summary>
		public Microsoft.Xna.Framework.Vector2[] trailpositions;
		public Microsoft.Xna.Framework.Rectangle[] trailposes;
		public float[] trailactive;
		public int[] traildirections;
		public float[] trailangles;
		public int[] trailpages;
		public int trailpositionindex;
		public int weapondisplaytime;
		public int ammodisplaytime;
		public bool ammodisplaycomboshot;
		public int swordswipenum;
		public int combotimer;
		public int numkicks;
		public float shield1;
		public float shield2;
		public Microsoft.Xna.Framework.Graphics.Color shieldcolor;
		public Microsoft.Xna.Framework.Graphics.Color shieldcolor2;
		public float dodgerolltime;
		public int bubbletimer;
		public float spawnanimationtime;
		public bool spawnsound;
		public int[] lastshotpress;
		public float xmomentum;
		public bool xmomentumdamage;
		/// <summary>
		/// SpawnPlayer reallocates this, so every new life starts with all counts at zero.
		/// </summary>
		public int[] powerups = new int[Items.numpowerups];
		public int lookinguptime;
		public int lookingdowntime;
		public int standstilltime;
		public float airpercent;
		public int airdisplaytime;
		public float airlastping;
		public int airnorefilltime;
		public bool control;
		public bool controlduck;
		public bool controllookup;
		public int controlanimoverride;
		public Microsoft.Xna.Framework.Vector2 target;
		public string comboweaponname;
		public float superpowerpercent;
		public float deathanimationpercent;
		public Microsoft.Xna.Framework.Vector2 deathspeed;
		public Enemy enemycontrolling;
		public Enemy lastenemycontrolling;
		public bool drawbelowenemies;
		public Tentacle cape;
		public string killedby;
		public int killedbytype;
		public int killedbysubtype;
		public int kiledbyversion;
		public bool running;
		public float runpercent;
		public float lavapercent;
		public float acidpercent;
		public float squishpercent;
		public int resetanimtimer;
		public int shotnum;
		public int[] lastshottype;
		public float weaponchangepercent;
		public bool forcecrouch;
		public int forcecrouchframes;
		public bool ignorecollision;
		public bool victory;
		public bool reversevictory;
		public bool overlappingspikes;
		public float reflectorammoadd;
		public int conveyorsuperspeedoverride;
		public float conveyorsuperyspeed;
		public bool isconveyorstun;
		public Microsoft.Xna.Framework.Graphics.Effect aekrosringeffect;
		public Microsoft.Xna.Framework.Graphics.Texture2D aekrosringtexture;
		public float[] aekrosringpercent;
		public int kickshotid;
		public bool allaekrosrings;
		public float[] aekrosringoverridepercent;
		public float[] aekrosringangleoverride;
		public float[] aekrosringdistanceoverride;
		public GodLaser aekrossuper;
		public int timesincemanashift;
		public bool hitspike;
		public Microsoft.Xna.Framework.Vector2 trailspeed;
		public int combinedshotammo;
		public bool noinvinceffect;
		public ShootState shootState;
		public float shootFrame;
		public int falltime;
		public int noswitchtime;
		public float astralpercent;
		public float astralanimation;
		public float astralcolorpercent;
		/// <summary>
		/// Reset to {0, 0, 1, 1} on spawn. GetAstralPower uses the last element as the level cap
		/// for Savant and the whole array as a lookup table for Boki.
		/// </summary>
		public int[] astrallevels;
		public Particle3D flamefg;
		public Particle3D flamebg;
		public float flamesize;
		public DPad[] dpads;
		public int dpadtime;

		/// <summary>
		/// While an enemy is being controlled, the centre is the raw position. Otherwise it is 40
		/// units higher on screen (smaller Y) than position.
		/// </summary>
		public Microsoft.Xna.Framework.Vector2 positioncenter()
		{
			if (enemycontrolling != null)
			{
				return position;
			}
			return position + new Microsoft.Xna.Framework.Vector2(0, -40);
		}

		/// <summary>
		/// Virtual so that a hero type can change its maximum. SpawnPlayer uses it to fill
		/// hitpoints.
		/// </summary>
		public virtual int GetMaxHP()
		{
			return 100;
		}

		/// <summary>
		/// The type tests run in order and the first match returns, so a type that passes more than
		/// one test always gets the earliest branch. Example for Virs at (500, 300): the box is
		/// (450, 210, 100, 150).
		/// </summary>
		public Microsoft.Xna.Framework.Rectangle GetDamageHitbox()
		{
			if (enemycontrolling is Virs)
			{
				int xradius = 50;
				int yradius = 75;
				return new Microsoft.Xna.Framework.Rectangle((int)enemycontrolling.position.X - xradius, (int)enemycontrolling.position.Y - yradius - 15, xradius * 2, yradius * 2);
			}
			if (enemycontrolling is FortressVirs)
			{
				int xradius = 150;
				int yradius = 400;
				// The box is 300 by 800. Its top moves down by 200 times jumpcharge, so a
				// jumpcharge of 0.5 lowers it by 100.
				return new Microsoft.Xna.Framework.Rectangle((int)enemycontrolling.position.X - xradius, (int)enemycontrolling.position.Y - yradius - 15 - 100 + (int)((enemycontrolling as FortressVirs).jumpcharge * 200), xradius * 2, yradius * 2);
			}
			if (enemycontrolling is GigaDengrahx)
			{
				// frame modulo 3 picks one of three fixed boxes, one for each pose in the cycle.
				if ((enemycontrolling as GigaDengrahx).frame % 3 == 0)
				{
					int xradius = 250;
					int yradius = 335;
					return new Microsoft.Xna.Framework.Rectangle((int)enemycontrolling.position.X - xradius - 40, (int)enemycontrolling.position.Y - yradius - 35, xradius * 2, yradius * 2);
				}
				else if ((enemycontrolling as GigaDengrahx).frame % 3 == 1)
				{
					int xradius = 170;
					int yradius = 405;
					return new Microsoft.Xna.Framework.Rectangle((int)enemycontrolling.position.X - xradius - 40, (int)enemycontrolling.position.Y - yradius - 85, xradius * 2, yradius * 2);
				}
				else
				{
					int xradius = 350;
					int yradius = 100;
					return new Microsoft.Xna.Framework.Rectangle((int)enemycontrolling.position.X - xradius + 50, (int)enemycontrolling.position.Y - yradius + 225, xradius * 2, yradius * 2);
				}
			}
			if (enemycontrolling is Dengrahx) //Dengrahx
			{
				Dengrahx d = enemycontrolling as Dengrahx;
				Microsoft.Xna.Framework.Rectangle hitbox;
				// Even frames use a wide box reaching down from the position. Odd frames use a
				// smaller box above the position, pushed back 40 units against the facing
				// direction.
				if (d.frame % 2 == 0)
				{
					int xradius = 120;
					int yradius = 95;
					int yshift = 0;
					hitbox = new Microsoft.Xna.Framework.Rectangle((int)d.position.X - xradius, (int)d.position.Y + yshift, xradius * 2, yradius);
				}
				else
				{
					int xradius = 70;
					int yradius = 80;
					hitbox = new Microsoft.Xna.Framework.Rectangle((int)d.position.X - xradius - d.direction * 40, (int)d.position.Y - yradius, xradius * 2, yradius);
				}
				if (Math.Abs(d.speed.X) > 1)
				{
					// While moving faster than 1 sideways, the box loses 7 units on every side,
					// which is 14 per dimension.
					hitbox.Inflate(-7, -7);
				}
				return hitbox;
			}
			// Any other controlled enemy with at least one collision radius gets a square at three
			// quarters of that radius. A radius of 40 gives a 60 by 60 box.
			if (enemycontrolling != null && enemycontrolling.collisionradius.Count() > 0)
			{
				int radius = (int)(enemycontrolling.collisionradius[0] * 0.75f);
				return new Microsoft.Xna.Framework.Rectangle((int)enemycontrolling.position.X - radius, (int)enemycontrolling.position.Y - radius, radius * 2, radius * 2);
			}
			Microsoft.Xna.Framework.Rectangle herobox;
			// crouched 0 is standing and 1 is crouching. Any other value uses the dive box. The
			// crouch box is also nudged 5 units in the facing direction and 5 down.
			if (crouched == 0)
			{
				herobox = new Microsoft.Xna.Framework.Rectangle((int)position.X + damagehitbox.X, (int)position.Y + damagehitbox.Y, damagehitbox.Width, damagehitbox.Height);
			}
			else if (crouched == 1)
			{
				herobox = new Microsoft.Xna.Framework.Rectangle((int)position.X + damagehitboxcrouched.X + 5 * direction, (int)position.Y + damagehitboxcrouched.Y + 5, damagehitboxcrouched.Width, damagehitboxcrouched.Height);
			}
			else
			{
				herobox = new Microsoft.Xna.Framework.Rectangle((int)position.X + damagehitboxdive.X, (int)position.Y + damagehitboxdive.Y, damagehitboxdive.Width, damagehitboxdive.Height);
			}
			if (hitpoints == 1 && !Cheats.Active(Cheat.OneHP))
			{
				// At 1 HP, unless the OneHP cheat is on, the hero's box shrinks by 6 per side,
				// which makes the last hit a little harder to take.
				herobox.Inflate(-6, -6);
			}

			return herobox;
		}
		#region flung
		public bool IsFlung()
		{
			// A type-2 stun counts as flung only if it came from a conveyor or stunpar is above 6.
			// Any other case falls through to the momentum test below.
			if (stuntype == 2 && stunframes > 0)
			{
				if (isconveyorstun || stunpar > 6)
				{
					return true;
				}
			}
			// Otherwise the hero is flung only while airborne, carrying more than 0.5 sideways
			// momentum, and with momentum damage enabled.
			return xmomentum > 0.5f && !onground && xmomentumdamage;
		}
		#endregion
		#region Astral gems
		public void UpdateAstral()
		{
			// Fades by 1/120 per frame, so the 1.5 set by a gem burst reaches zero after 180
			// frames.
			astralcolorpercent -= 1f / 120f;
			if (astralcolorpercent < 0)
			{
				astralcolorpercent = 0;
			}
			// Wraps within 0 to 1 once every 500 frames. The gem orbit, spin and blink timings are
			// all fractions of this cycle.
			astralanimation += 1f / 500f;
			if (astralanimation > 1)
			{
				astralanimation--;
			}

			// Eases a fifteenth of the remaining gap per frame, toward 1 while any of the first
			// three slots holds weapon 18 and toward 0 otherwise. It scales both the orbit size
			// and the visibility of the gems.
			if (weapon[0] == 18 || weapon[1] == 18 || weapon[2] == 18)
			{
				astralpercent += (1 - astralpercent) / 15f;
			}
			else
			{
				astralpercent += (0 - astralpercent) / 15f;
			}
			for (int i = 0; i < astralpower.Length; i++)
			{
				// Drilling: while a gem's disable counter runs, its charge drains and is turned
				// into drill power. The last astral level sets the rate. Level 3 drains over 240
				// frames at a factor of 1.5, level 2 over 180 at 0.99, and anything else over 120
				// at 0.49.
				if (astraldisableframe[i] > 0) //drilling
				{
					int drillingframes = 60 * 2;
					float drillingspeed = 0.49f;
					if (astrallevels[astrallevels.Length - 1] == 3)
					{
						drillingspeed = 1.5f;
						drillingframes = 120 * 2;
					}
					else if (astrallevels[astrallevels.Length - 1] == 2)
					{
						drillingspeed = 0.99f;
						drillingframes = 60 * 3;
					}
					float orig = astralpower[i];
					astralpower[i] -= 1f / drillingframes;
					if (astralpower[i] < 0)
					{
						astralpower[i] = 0f;
					}
					float previousdrillpower = astraldrillpower[i];
					// Only the charge actually removed is converted. From a full gem at the lowest
					// level, drill power ends near 0.49 after 120 frames.
					astraldrillpower[i] += (orig - astralpower[i]) * drillingspeed;
					int gemgraphicsetnum = 0;
					if (this is Savant)
					{
						gemgraphicsetnum = 1;
					}
					// A burst of eight particles and a colour flash fire on the first frame drill
					// power turns positive and again when it crosses 0.5.
					if ((previousdrillpower == 0 && astraldrillpower[i] > 0) || (previousdrillpower < 0.5f && astraldrillpower[i] >= 0.5f))
					{
						Microsoft.Xna.Framework.Vector2 gpos = GetAstralGemPosition(i, astralanimation, astralpercent) + positioncenter();
						for (int j = 0; j < 8; j++)
						{
							new Particle(gpos,
											  AngleToVector(Microsoft.Xna.Framework.MathHelper.ToRadians(45 + j * 45)) * 5,
											  (int)ParticleType.AstralShrink, 0.5f, 0, Microsoft.Xna.Framework.Graphics.Color.White, AstralBlade.GetColor(i, gemgraphicsetnum), 0, 20);
						}
						astralcolorpercent = 1.5f;
						new Particle(gpos, Microsoft.Xna.Framework.Vector2.Zero, (int)ParticleType.AstralShrink, 1, 1, new Microsoft.Xna.Framework.Graphics.Color(AstralBlade.GetColor(i, gemgraphicsetnum), 0.2f), Microsoft.Xna.Framework.Graphics.Color.Black, 0, 15, Microsoft.Xna.Framework.Vector2.Zero, Microsoft.Xna.Framework.Vector2.One * 5, (float)(Math.PI / 4));
					}
					// A larger shrinking ring marks crossing 0.5 and going past 1.
					if ((previousdrillpower < 0.5f && astraldrillpower[i] >= 0.5f) || (previousdrillpower <= 1 && astraldrillpower[i] > 1))
					{
						Microsoft.Xna.Framework.Vector2 gpos = GetAstralGemPosition(i, astralanimation, astralpercent) + positioncenter();
						new Particle(gpos, Microsoft.Xna.Framework.Vector2.Zero, (int)ParticleType.AstralShrink, 1, 1, new Microsoft.Xna.Framework.Graphics.Color(AstralBlade.GetColor(i, gemgraphicsetnum), 0.05f), Microsoft.Xna.Framework.Graphics.Color.Black, 0, 20, Microsoft.Xna.Framework.Vector2.Zero, Microsoft.Xna.Framework.Vector2.One * 20, (float)(Math.PI / 4));
					}
					// Once the charge was already empty at the start of the frame, drill power
					// falls back to zero, so it only lasts while there is charge left to drain.
					if (orig == 0)
					{
						astraldrillpower[i] = 0f;
					}
					astraldisableframe[i]--;
				}
				else //not drilling
				{
					astraldrillpower[i] = 0f;
					// The level before this frame's growth. It is compared afterwards to detect a
					// change of level.
					float orig = GetAstralPower(ref astralpower, i, false);

					//boki
					if (i == 2 && this is Boki)
					{
						// Boki's third gem refills in 300 frames. Every other gem gains 1/400 per
						// frame, so 400 frames from empty to full.
						astralpower[i] += 1f / 300f;
					}
					else
					{
						//normal
						astralpower[i] += 0.25f / 100f;
					}

					float max = 1f;
					if (astralpower[i] > max)
					{
						astralpower[i] = max;
					}
					// Effects show only once the gems are more than 10% visible. A full gem glows
					// every frame, with levels above 1 glowing at twice the strength.
					if (astralpercent > 0.1f)
					{
						int gemgraphicsetnum = 0;
						if (this is Savant)
						{
							gemgraphicsetnum = 1;
						}
						if (astralpower[i] > 1)
						{
							astralpower[i] = 1;
						}
						if (GetAstralPower(ref astralpower, i, false) > 1)
						{
							new Particle(GetAstralGemPosition(i, astralanimation, astralpercent) + positioncenter(), new Microsoft.Xna.Framework.Vector2(0, 0), (int)ParticleType.Pow, 1.0f * astralpercent, 0, AstralBlade.GetColor(i, gemgraphicsetnum), Microsoft.Xna.Framework.Graphics.Color.TransparentWhite, 0, 5, 3); //Make it fade out inside of the gems
						}
						else if (GetAstralPower(ref astralpower, i, false) == 1)
						{
							new Particle(GetAstralGemPosition(i, astralanimation, astralpercent) + positioncenter(), new Microsoft.Xna.Framework.Vector2(0, 0), (int)ParticleType.Pow, 0.5f * astralpercent, 0, AstralBlade.GetColor(i, gemgraphicsetnum), Microsoft.Xna.Framework.Graphics.Color.TransparentWhite, 0, 5, 3); //Make it fade out inside of the gems
						}
						// A shrinking particle marks any frame on which the integer level changed.
						if (GetAstralPower(ref astralpower, i, false) != orig)
						{
							new Particle(GetAstralGemPosition(i, astralanimation, astralpercent) + positioncenter(), new Microsoft.Xna.Framework.Vector2(0, 0), (int)ParticleType.AstralShrink, 0, GetAstralPower(ref astralpower, i, false), AstralBlade.GetColor(i, gemgraphicsetnum), Microsoft.Xna.Framework.Graphics.Color.TransparentWhite, 0, 10);
						}
					}
				}
				// Clamp so that drill power is never left below zero.
				if (astraldrillpower[i] < 0)
				{
					astraldrillpower[i] = 0;
				}
			}
		}
		/// <summary>
		/// The array parameter shadows the field of the same name, so it works on whatever array is
		/// passed in. The default result truncates the charge, which stays 0 until the charge is
		/// exactly 1.
		/// </summary>
		public int GetAstralPower(ref float[] astralpower, int num, bool drain)
		{
			float orig = astralpower[num];

			if (this is Boki)
			{
				// With the default levels {0, 0, 1, 1}, a charge of 0.5 indexes slot 1 and gives
				// 0, a charge of 0.7 indexes slot 2 and gives 1, and a full charge indexes slot 3
				// and gives 1.
				orig = astrallevels[(int)(orig * 3f)];
			}

			if (this is Savant)
			{

				float drillingspeed = 0.49f;
				if (astrallevels.Last() == 3)
				{
					drillingspeed = 1.5f;
				}
				else if (astrallevels.Last() == 2)
				{
					drillingspeed = 0.99f;
				}
				// Savant scales the charge by the drilling factor and doubles it, caps it at one
				// below the top level, then adds 1. With top level 3, a charge of 0.5 gives 1.5,
				// then 2.5, which returns 2.
				orig *= drillingspeed;
				orig *= 2;

				orig = Math.Min(orig, astrallevels.Last() - 1) + 1;
				// An empty Savant gem stays at level 0 despite the +1.
				if (astralpower[num] == 0)
				{
					orig = 0;
				}
			}
			// Draining empties the gem, sets the colour of entry 8 of weaponcolorsEX to that gem,
			// and plays effects by level. The tests use the unrounded value, so Savant's 2.5 gets
			// the larger ring but not the level-3 effect.
			if (drain)
			{
				astralpower[num] = 0;
				Microsoft.Xna.Framework.Vector2 gpos = GetAstralGemPosition(num, astralanimation, astralpercent) + positioncenter();
				int gemgraphicsetnum = 0;
				if (this is Savant)
				{
					gemgraphicsetnum = 1;
				}
				weaponcolorsEX[8] = AstralBlade.GetColor(num, gemgraphicsetnum);

				if (orig == 1)
				{
					for (int j = 0; j < 360; j += 360 / 8)
					{
						new Particle(gpos,
										  AngleToVector(Microsoft.Xna.Framework.MathHelper.ToRadians(j + 45)) * 5,
										  (int)ParticleType.AstralShrink, 0.5f, 0, Microsoft.Xna.Framework.Graphics.Color.White, AstralBlade.GetColor(num, gemgraphicsetnum), 0, 20);
					}
					//Copied from drill.
					astralcolorpercent = 1.5f;
					new Particle(gpos, Microsoft.Xna.Framework.Vector2.Zero, (int)ParticleType.AstralShrink, 1, 1, new Microsoft.Xna.Framework.Graphics.Color(AstralBlade.GetColor(num, gemgraphicsetnum), 0.2f), Microsoft.Xna.Framework.Graphics.Color.Black, 0, 15, Microsoft.Xna.Framework.Vector2.Zero, Microsoft.Xna.Framework.Vector2.One * 5, (float)(Math.PI / 4));
				}
				if (orig >= 2)
				{
					new Particle(gpos, Microsoft.Xna.Framework.Vector2.Zero, (int)ParticleType.AstralShrink, 1, 1, new Microsoft.Xna.Framework.Graphics.Color(AstralBlade.GetColor(num, gemgraphicsetnum), 0.05f), Microsoft.Xna.Framework.Graphics.Color.Black, 0, 20, Microsoft.Xna.Framework.Vector2.Zero, Microsoft.Xna.Framework.Vector2.One * 40, (float)(Math.PI / 4));
				}
				if (orig == 3)
				{
					new Particle(gpos, Microsoft.Xna.Framework.Vector2.Zero, (int)ParticleType.AstralShrink, 1, 1, Microsoft.Xna.Framework.Graphics.Color.Black, new Microsoft.Xna.Framework.Graphics.Color(AstralBlade.GetColor(num, gemgraphicsetnum), 0.05f), 0, 20, Microsoft.Xna.Framework.Vector2.One * 20, Microsoft.Xna.Framework.Vector2.Zero, (float)(Math.PI / 4));
				}
			}
			return (int)orig;
		}
		public Microsoft.Xna.Framework.Vector2 GetAstralGemPosition(int num, float astralanimation, float astralpercent)
		{
			// The gems lie on an orbit 50 wide and 20 tall, spaced 72 degrees apart. Over one
			// animation cycle the X phase turns twice and the Y phase three times, giving a
			// looping figure. The orbit is scaled by visibility and set 7 units lower.
			return Loop(new Microsoft.Xna.Framework.Vector2((float)Math.Cos((num + astralanimation * 10) * Microsoft.Xna.Framework.MathHelper.ToRadians(72)) * 50, (float)Math.Sin((num + astralanimation * 15) * Microsoft.Xna.Framework.MathHelper.ToRadians(72)) * 20) * astralpercent + new Microsoft.Xna.Framework.Vector2(0, 7));
		}

		public float GetAstralGemLayer(int num, float astralanimation)
		{
			// Uses the same phase as the X cosine, so its sign tells whether a gem is on the near
			// or the far side of the orbit.
			return (float)Math.Sin((num + astralanimation * 10) * Microsoft.Xna.Framework.MathHelper.ToRadians(72));
		}
		public void DrawGems(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.Vector2 position, Microsoft.Xna.Framework.Graphics.Texture2D particlegraphics, bool layer, float astralpercent, float[] astralpower, float astralanimation, int gemgraphicset = 1)
		{
			// Each gem is drawn only in the call whose layer argument equals whether its layer
			// value is positive, and only when its level is above zero.
			if (astralpercent > 0.1f)
			{
				for (int i = 0; i < astralpower.Length; i++)
				{
					float distance = GetAstralGemLayer(i, astralanimation);
					if (distance > 0 == layer && GetAstralPower(ref astralpower, i, false) > 0)
					{
						// Levels above 2 are drawn at level-2 size. At full visibility with a
						// layer value of 1, a level-1 gem gets 0.8 and is drawn at half that, 0.4.
						float gemscale = Math.Min(GetAstralPower(ref astralpower, i, false), 2) * 0.8f * astralpercent * (distance / 5 + 0.8f);
						Microsoft.Xna.Framework.Graphics.Color gembgcolor = Microsoft.Xna.Framework.Graphics.Color.White;
						if (GetAstralPower(ref astralpower, i, false) == 2)
						{
							// A level-2 gem blinks its background between white and the gem
							// colour. The blink is offset per gem, and hixantpercent pulls the
							// colour toward white.
							if ((astralanimation * 150 + 2 * i / 5f) % 2 < 1)
							{
								if (hixantpercent == 0)
								{
									gembgcolor = AstralBlade.GetColor(i, gemgraphicset);
								}
								else
								{
									gembgcolor = Microsoft.Xna.Framework.Graphics.Color.Lerp(AstralBlade.GetColor(i, gemgraphicset), Microsoft.Xna.Framework.Graphics.Color.White, hixantpercent);
								}
							}
						}
						float angle = 0;
						if (GetAstralPower(ref astralpower, i, false) >= 2)
						{
							// Gems at level 2 or more spin 10 turns per animation cycle, each a
							// fifth of a turn apart. Level 3 spins twice as fast.
							angle = astralanimation * Microsoft.Xna.Framework.MathHelper.Pi * 2 * 10 + Microsoft.Xna.Framework.MathHelper.TwoPi * i / 5f;
						}
						if (GetAstralPower(ref astralpower, i, false) == 3)
						{
							angle *= 2;
							Microsoft.Xna.Framework.Graphics.Color c = AstralBlade.GetColor(i, gemgraphicset);
							// j starts in 0 to 0.5 and steps by 0.5, so there are always two
							// copies. Each grows from half size and fades as j rises, which makes
							// an outward pulse.
							for (float j = astralanimation * 10 % 1 / 2f; j < 1; j += 1 / 2f)
							{
								spriteBatch.Draw(particlegraphics, Loop(GetAstralGemPosition(i, astralanimation, astralpercent) + position), new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(i * 32, 352 + gemgraphicset * 64, 32, 32)), new Microsoft.Xna.Framework.Graphics.Color(c, 1 - j), angle, Microsoft.Xna.Framework.Vector2.One * 16, gemscale * (0.5f + j), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0);
							}
						}
						// The source rectangles are 32 by 32 cells. The column is the gem index
						// and the row block is chosen by gemgraphicset: 352 for the background and
						// 320 for the overlay, plus 64 per set.
						spriteBatch.Draw(particlegraphics, Loop(GetAstralGemPosition(i, astralanimation, astralpercent) + position), new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(i * 32, 352 + gemgraphicset * 64, 32, 32)), gembgcolor, angle, Microsoft.Xna.Framework.Vector2.One * 16, gemscale / 2, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0); //bg (full power)
						//yellow overlay
						if ((astralanimation * 50 + i / 5f) % 1 < 0.5f || GetAstralPower(ref astralpower, i, false) < 3)
						{
							// The overlay fades as hixantpercent rises. At level 3 it shows only
							// on alternate half periods, which makes it flicker.
							spriteBatch.Draw(particlegraphics, Loop(GetAstralGemPosition(i, astralanimation, astralpercent) + position), new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(i * 32, 320 + gemgraphicset * 64, 32, 32)), new Microsoft.Xna.Framework.Graphics.Color(1, 1, 1, 1 - hixantpercent), angle, Microsoft.Xna.Framework.Vector2.One * 16, gemscale / 2, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0); //fg
						}
					}
				}
			}
		}

		#endregion
		#region Evil/Holy Weapons
		public int GetNumEvilWeapons()
		{
			// Before the first spawn the weapon array can be null, so 0 is returned.
			if (weapon == null)
			{
				return 0;
			}
			int evilcount = 0;
			for (int i = 0; i < 3; i++)
			{
				// Only the first three slots are counted, and ids 19 to 21 count as evil.
				if (weapon[i] >= 19 && weapon[i] <= 21) //evil weapons
				{
					evilcount++;
				}
			}
			return evilcount;
		}

		public int GetNumHolyWeapons()
		{
			// Savant always reports zero holy weapons. Ids 26 to 28 count as holy.
			if (weapon == null || this is Savant)
			{
				return 0;
			}

			int holycount = 0;
			for (int i = 0; i < 3; i++)
			{
				if (weapon[i] >= 26 && weapon[i] <= 28) //holy weapons
				{
					holycount++;
				}
			}
			return holycount;
		}
		#endregion
		public virtual void SpawnPlayer(float delay, bool createspawn, Input input)
		{
			this.input = input;

			// Deletes any cape left from the previous life so that a new one is not stacked on it.
			if (cape != null)
			{
				cape.Delete();
				cape = null;
			}

			this.rand = new Random(0);

			if (createspawn)
			{
				CreatePlayerSpawnPoint();
			}
			alive = true;

			ongroundlastframe = true;
			onground = true;
			ridingtime = 0;
			onPlatformTime = 0;
			lastplatform = null;
			xspeed = 0;
			direction = 1;
			shootangle = 0;
			yspeed = 12;
			// Takes a new shot id on each spawn, so kicks from the previous life do not share it.
			kickshotid = NewShotID();
			action = 0;
			shotdelay = 0;
			comboweaponname = "";
			cantjump = false;
			doublejumped = false;
			doublejumptime = 0;
			projectileimmune = false;
			reflecttime = 0;
			forcecrouch = false;
			forcecrouchframes = 0;
			cutscenedirection = 0;
			reversevictory = false;
			weapon = new int[] { -1, -1, -1, -1 };
			weaponrandom = new int[] { -1, -1, -1, -1 };
			weaponmod = new int[4];
			ammo = new int[4];
			weaponrandomtime = 0;
			// All four slots are cleared to -1 first, and slot 0 is then set through
			// SetPlayerWeapon, which applies its own side effects.
			SetPlayerWeapon(0, -1, 0);
			if (Cheats.Active(Cheat.KungFu))
			{
				ammo[0] = maxammo;
				ammo[1] = maxammo;
				ammo[2] = maxammo;
				SetPlayerWeapon(0, (int)Items.Weapons.Sword, 0);
				SetPlayerWeapon(1, (int)Items.Weapons.Thunderholt, 0);
				SetPlayerWeapon(2, (int)Items.Weapons.Boku, 0);
			}
			// Runs after the KungFu block, so with both cheats active the sword in slot 0 is
			// replaced.
			if (Cheats.Active(Cheat.LightDark))
			{
				ammo[0] = maxammo;
				SetPlayerWeapon(0, (int)Items.Weapons.Light_Dark, 0);
			}
			weaponchangepercent = 0;
			// Starting at -60 gives the weapon and ammo readouts a delay before they count up from
			// zero.
			weapondisplaytime = -60;
			ammodisplaytime = -60;
			ammodisplaycomboshot = false;
			norapidfire = true;
			noairdifference = false;
			ignorecollision = false;
			rapidfiretime = 0;
			rapidfireactive = false;
			touchingwall = false;
			touchingceiling = false;
			touchingceilingtime = 0;
			noinputframes = 0;
			stunpar = 0;
			stunframes = 0;
			stuntype = 0;
			numkicks = 0;
			player.color1 = Microsoft.Xna.Framework.Graphics.Color.White;
			player.color1target = Microsoft.Xna.Framework.Graphics.Color.White;
			player.color2 = Microsoft.Xna.Framework.Graphics.Color.White;
			player.color2target = Microsoft.Xna.Framework.Graphics.Color.White;
			player.color3 = Microsoft.Xna.Framework.Graphics.Color.White;
			player.color3target = Microsoft.Xna.Framework.Graphics.Color.White;
			SetPlayerColor(-1, 0);
			walktime = 0;
			player.victory = false;
			runpercent = 0;
			overlappingspikes = false;
			lastshotpress = new int[5];
			powerups = new int[Items.numpowerups];
			shield1 = 0;
			shield2 = 0;
			shieldcolor = Microsoft.Xna.Framework.Graphics.Color.White;
			shieldcolor2 = Microsoft.Xna.Framework.Graphics.Color.Black;
			running = true;
			bubbletimer = 0;
			reverseanim = false;
			rapidfireactive = false;
			if (this is Boki)
			{
				animation = 0;
				// Boki's starting crouch value comes from its animation table instead of always
				// being standing.
				crouched = (int)bokianimation[0, tinyhitbox];
			}
			else
			{
				animation = 0;
				crouched = 0;
			}
			firstframe = 0;
			frame = 0;
			animspeed = 1;
			underwater = false;
			lavapercent = 0;
			acidpercent = 0;
			hitspike = false;
			shootState = ShootState.None;
			shootFrame = 0;
			noinvinceffect = true;
			completelyoutofammo = false;
			currentweapon = 0;
			color1 = color1target;
			color2 = color2target;
			color3 = color3target;
			fulljump = false;
			forcefulljump = false;
			reverseanim = false;
			xmomentum = 0;
			xmomentumdamage = false;
			graphic = new Microsoft.Xna.Framework.Rectangle(0, 0, 0, 0);
			slowpercent = 1.0f;

			//trail
			trailpositions = new Microsoft.Xna.Framework.Vector2[16];
			trailposes = new Microsoft.Xna.Framework.Rectangle[16];
			traildirections = new int[16];
			trailpages = new int[16];
			trailangles = new float[16];
			trailactive = new float[16];
			trailalpha = 0;
			trailpositionindex = 0;

			//health
			partialdamagepercent = 0;
			lockedframes = 0;
			timesincemanashift = 0;
			// Max HP, unless the OneHP cheat is on outside the main menu. In that case the
			// shrunken hitbox in GetDamageHitbox does not apply.
			hitpoints = GetMaxHP();
			if (Cheats.Active(Cheat.OneHP) && gamemode != GameMode.MainMenu)
			{
				hitpoints = 1;
			}
			// Two seconds of invincibility at 60 frames per second.
			invincibilityframes = 120;
			rolling = false;
			invincframesadd = 0;
			invincanim = 0;
			animspeed = 1; //for transitioning into sword swipe shot
			angledraw = 0;
			superpowerpercent = 0;
			airpercent = 1;
			airlastping = 1;
			airdisplaytime = 0;
			rainbowtimer = 0;
			swordswipenum = 0;
			combotimer = 0;
			falltime = 0;
			shotnum = 0;
			lastshottype = new int[0];
			shadowclones = new System.Collections.Generic.List<Microsoft.Xna.Framework.Vector2>();
			shadowcloneopacity = new System.Collections.Generic.List<byte>();
			shadowcloneframe = new System.Collections.Generic.List<float>();
			spawnanimationtime = delay;
			// The spawn sound is armed only for a non-negative delay. With a negative delay the
			// flag keeps its previous value.
			if (delay >= 0)
			{
				spawnsound = true;
			}
			lookingdowntime = 0;
			lookinguptime = 0;
			standstilltime = 0;
			dodgerolltime = 0;
			// Terrain collision is resolved right away in play, but not on the main menu.
			if (gamemode != GameMode.MainMenu)
			{
				PlayerTerrainCollision();
			}
			control = true;
			controlduck = false;
			controllookup = false;
			controlanimoverride = -1;
			deathanimationpercent = 0;
			walksound = false;
			enemycontrolling = null;
			lastenemycontrolling = null;
			drawbelowenemies = false;
			squishpercent = 0;
			resetanimtimer = 0;
			killedbysubtype = -1;
			killedbytype = -1;

			flamesize = 0;
			flamebg = null;
			flamefg = null;

			dpads = new DPad[5];
			dpadtime = 0;

			reflectorammoadd = 0;
			combinedshotammo = 0;

			conveyorsuperspeedoverride = 0;
			conveyorsuperyspeed = 0;
			isconveyorstun = false;

			movedlastframe = Microsoft.Xna.Framework.Vector2.Zero;

			trailspeed = Microsoft.Xna.Framework.Vector2.Zero;

			aekrosringeffect = null;
			aekrosringtexture = null;
			aekrosringpercent = new float[3];
			aekrosringpercent[0] = -1;
			aekrosringpercent[1] = -1;
			aekrosringpercent[2] = -1;
			allaekrosrings = false;
			aekrosringoverridepercent = new float[3];
			aekrosringangleoverride = new float[3];
			aekrosringdistanceoverride = new float[3];
			aekrossuper = null;
			endlesscameraoverride = Microsoft.Xna.Framework.Vector2.Zero;
			noswitchtime = 0;

			astralanimation = 0;
			astralpercent = 0;
			// Clears charge, disable counters and drill power for every gem, so no drilling or
			// glow carries over from the last life.
			for (int i = 0; i < astralpower.Length; i++)
			{
				astralpower[i] = 0;
				astraldisableframe[i] = 0;
				astraldrillpower[i] = 0;
			}
			astrallevels = new int[] { 0, 0, 1, 1 };

			// In this level the spawn animation is set to ten million frames, which keeps the hero
			// in the spawn state.
			if (IsLevel(mission, "WhenSavantGetsBored"))
			{
				spawnanimationtime = 10000000;
			}
		}

	}
}
}
