/*
 * Gives the Disaro enemy its level-editor behaviour and defines DisaroNova, an expanding circular
 * blast shot. The editor preview draws one tinted sprite cell, flipped by the facing option.
 * SetOptionNum turns that option into a travel direction. A DisaroNova sets its position and
 * radius in a constructor or PlayerInit, and then Init makes all of its particles, screen shake,
 * sound and explosion. Update then widens the hit circle for 30 ticks and deletes the shot once
 * explosionfade has run out. A player-fired nova with a subtype above 1 starts another nova with
 * the subtype one lower on its first tick, so the chain goes on until a link with subtype 1 ends
 * it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using System.Windows.Forms;
namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
		public partial class Disaro : Enemy
		{
            private static int[] startanimframe = new int[] { 1 , 11, 19, 40, 48, 63, 63, 65};
            private static int[] maxanimframe = new int[] { 10, 8, 21, 8, 15, 2, 1, 16};
            private static int[] nextanim = new int[] { 0, 2, 3, 0, 5, 5, 6, 0 };
            private static int[] animspeed = new int[] { 2, 2, 2, 2, 3, 3, 1, 3};

            /// <summary>
            /// Draws one 64x64 cell from texture[13], picked by frame index on a 16-column grid;
            /// frame 27 gives source x 27%16*64 = 704 and y 27/16*64 = 64, and frame 62 gives x 896
            /// and y 192.
            /// </summary>
            public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
            {
                SpriteEffects spriteEffects = SpriteEffects.None;
                // Option 1 is "Facing right", the second entry of GetOptionStrings, and it mirrors
                // the sprite.
                if (this.GetOptionNum() == 1)
                {
                    spriteEffects = SpriteEffects.FlipHorizontally;
                }
                int frame = 27;
                if (this.enemytype == 1)
                {
                    frame = 62;
                }
                // enemytype 1 is checked first, so its cyan tint wins over any version tint;
                // version 1 gets yellow-green, version 2 gets magenta, and any other value stays
                // white.
                Color color = new Color(1f, 1f, 1f, 1f);
                if (this.enemytype == 1)
                {
                    color = new Color(0f, 1f, 1f, 1f);
                }
                else if (this.version == 1)
                {
                    color = new Color(0.9f, 1f, 0f, 1f);
                }
                else if (this.version == 2)
                {
                    color = new Color(1f, 0f, 1f, 1f);
                }
                if (this.enemytype == 0)
                {
                    this.DrawBasic(spriteBatch, texture[13], position, new Rectangle(frame % 16 * 64, frame / 16 * 64, 64, 64), this.rotation, Vector2.One * size, color, spriteEffects);
                    return;
                }
                this.DrawBasic(spriteBatch, texture[13], position, new Rectangle(frame % 16 * 64, frame / 16 * 64, 64, 64), this.rotation, Vector2.One * size, color, spriteEffects);
            }

            /// <summary>
            /// The position of each string is the option number that SetOptionNum receives: 0 for
            /// left, 1 for right.
            /// </summary>
            public override string[] GetOptionStrings()
            {
                return new string[] { "Facing left", "Facing right" };
            }

            /// <summary>
            /// Option 0 gives direction -1 and any other number gives 1, and a horizontally flipped
            /// level negates the result; option 1 on a flipped level ends at -1. nextdirection is
            /// given the same value, so the two fields agree before the base call.
            /// </summary>
            public override void SetOptionNum(int num)
            {
                if (num == 0)
                {
                    this.traveldirection = -1;
                }
                else
                {
                    this.traveldirection = 1;
                }
                if (IsLevelFlippedHorizontally())
                {
                    this.traveldirection *= -1;
                }
                this.nextdirection = this.traveldirection;
                base.SetOptionNum(num);
            }

            public override string[] GetAttackNames()
            {
                return new string[] { "0Storm Nova"};
            }
        }


        public class DisaroNova : EnemyShot
		{
            /// <summary>
            /// Holds only the second wind particle made in Init, which Update slows once the blast
            /// stops growing.
            /// </summary>
            private ParticleSp effect;
			private int frame;
			/// <summary>
			/// Chooses particle and sound variety in Init; PlayerInit and the constructors set it
			/// from subtype or frame.
			/// </summary>
			private int index;
            /// <summary>
            /// The number of chain links still to come; PlayerInit sets it from subtype.
            /// </summary>
            private int spawnnewshots;
			/// <summary>
			/// The current hit radius in pixels, widened each tick by Update.
			/// </summary>
			private float distance;
			/// <summary>
			/// Scales the visuals, sound volume and growth rate: 1 by default, 2.2 for player
			/// novas, or the size given to the second constructor.
			/// </summary>
			public float explosionradius = 1;
			/// <summary>
			/// Used only for hits on the player; a value of 0 or below skips that check.
			/// </summary>
			public int damage = 30;
			/// <summary>
			/// Goes down by 1/60 each tick. After the 30 growth ticks the shot lasts until this
			/// reaches 0, so a value of 0 deletes it on the first tick after growth.
			/// </summary>
			private float explosionfade = 1;
            /// <summary>
            /// Does no setup; PlayerInit must be called before the shot is used.
            /// </summary>
            public DisaroNova()
            { }
			/// <summary>
			/// Sets up a player-fired nova. A Boki player is stunned for 2 frames and given a set
			/// animation, and every player gets 2 invincibility frames. subtype is both the variety
			/// index and the chain count. Hits use reflectdamage 3, not damage. Init is called last
			/// because it reads position and explosionradius.
			/// </summary>
			public override void PlayerInit(Vector2 newposition, float newangle, int subtype)
			{
                if (player is Boki)
                {
                    player.stunframes = 2;
                    player.stuntype = -1;
                }
				player.invincibilityframes = 2;
                isPlayerControlled = true;
				this.explosionradius = 2.2f;
				this.index = subtype;
				this.spawnnewshots = subtype;
				this.position = newposition;
				this.piercing = true;
				this.reflectable = false;
                if (player is Boki)
                {
                    player.SetPlayerAnim(45);
                }
                reflectdamage = 3;
				player.resetanimtimer = 10;
				Init();
			}

			/// <summary>
			/// Enemy-fired nova with radius 1. Init comes after position and radius are set,
			/// because it builds its effects from them.
			/// </summary>
			public DisaroNova(Vector2 newposition, int frame, Enemy Owner)
			{
				owner = Owner;
				this.index = frame;
				this.position = newposition;
				this.piercing = true;
				this.reflectable = false;
			    explosionradius = 1;
				Init();
			}
			/// <summary>
			/// Same as the constructor above, except that size becomes the radius.
			/// </summary>
			public DisaroNova(Vector2 newposition, int frame, Enemy Owner, float size)
			{
				owner = Owner;
				this.index = frame;
				this.position = newposition;
				this.piercing = true;
				this.reflectable = false;
			    explosionradius = size;
				Init();
			}

			public override void Init()
			{
				float randang = RandAngle();
                float randang2 = RandAngle();
				effect = new ParticleSp(ParticleSpType.Wind);
                effect.position = position + AngleToVector(randang2) * explosionradius * 5 * 30;
                effect.position2 = position + AngleToVector(randang2 + 0.2f) * explosionradius * 5 * 30;
                effect.laserwidth *= 2;
                effect.colortarget = new Color((byte)rand.Next(0, 255), (byte)rand.Next(0, 128), 0);
                effect.deletetime = 30;

                // This particle starts on the nova and moves outward at 4 to 6 pixels per tick
                // times the radius, and it stays in effect for Update.
                effect = new ParticleSp(ParticleSpType.Wind);

                effect.position2 = this.position;
                effect.speed = AngleToVector(randang) * ((float)rand.NextDouble() * 2 + 4) * explosionradius;
                effect.speed2 = AngleToVector(randang + 0.4f) * ((float)rand.NextDouble() * 2 + 4) * explosionradius;
                effect.position = this.position;
                effect.laserwidth *= 2 + explosionradius;

                effect.colortarget = new Color((byte)rand.Next(0, 255), (byte)rand.Next(0, 128), 0);
                effect.deletetime = 30;

                // Shots with no owner, such as player novas, shake the screen with 7 as the second
                // argument; owned shots use 3.
                if (owner != null)
                {
                    ShakeScreen(2, 3);
                }
                else
                {
                    ShakeScreen(2, 7);
                }

                Particle particle2;
                Color color;
                // In randomized mode an owned nova takes the owner's hue, lowers each channel at
                // random and uses alpha 200. The wind particle then aims for the complementary
                // colour. Desouck owners get a yellowish tint (full red and green). Every other
                // case gets full blue with random red and green.
                if (owner != null && Enemy.Randomized)
                {
                    color = HSV(owner.GetRandomHue(), 1f, 1f);
                    color = new Color((byte)rand.Next(0, color.R), (byte)rand.Next(0, color.G), (byte)rand.Next(0, color.B), (byte)200);
                    effect.colortarget = new Color((byte)(255 - color.R), (byte)(255 - color.G), (byte)(255 - color.B));
                }
                else if (owner == null || !(owner is Desouck))
                {
                    color = new Color((byte)rand.Next(0, 255), (byte)rand.Next(0, 255), (byte)(255), (byte)200);
                }
                else
                {
                    color = new Color((byte)(255), (byte)(255), (byte)rand.Next(0, 255), (byte)200);
                }
                // Only even indexes add the expanding ring particle, and every index adds one
                // spark moving at up to 20 times the radius. The companion nova uses index -1, and
                // C# gives -1 % 2 = -1, so it gets no ring.
                if (index % 2 == 0)
				{
				particle2 = new Particle(this.position, Vector2.Zero, 0, 7f * explosionradius, ((float)rand.NextDouble() * 7 + 7) * explosionradius, Color.TransparentBlack, color, RandUnit() * 5, 15, Vector2.One, new Vector2(1, 0), RandAngle());
				particle2.draw = true;
				}
                particle2 = new Particle(this.position, AngleToVector(RandAngle()) * (float)rand.NextDouble() * (explosionradius * 20), 2, 3f, 0, Color.White, color, 0, 40);
                particle2.draw = true;

				// Index 1, 21, 41 and so on always plays the sound, at 0.25 times the radius (0.55
				// at radius 2.2). Any other index has a 1-in-15 chance of a quieter one. Index -1
				// gives -1 % 20 = -1, so it never takes the first branch.
				if (index % 20 == 1)
				{
					Sound.Play("lightning", 0.25f*explosionradius, RandUnit() * 0.1f);
				}
				else if (rand.Next(0, 15) == 0)
				{
					Sound.Play("lightning", (float)rand.NextDouble() * 0.15f*explosionradius, RandUnit() * 0.5f - 0.3f);
				}
                // The explosion's second argument is 90 + (r-1)*40, giving 90 at r=1 and 138 at
                // r=2.2. The last size factor uses (r-1)*2+1, which is 1 or 3.4. The colour is the
                // owner's hue in randomized mode, yellow for Desouck, and blue otherwise,
                // including for player novas.
                if (owner != null && Enemy.Randomized)
                {
                    BigExplosion(this.position + AngleToVector(RandAngle()) * RandUnit() * 20, 90 + (int)((explosionradius - 1) * 40), 0.1f * explosionradius, ((float)rand.NextDouble() * 0.25f + 0.15f) * ((explosionradius - 1) * 2 + 1) * 0.2f, HSV(owner.GetRandomHue(), 1f, 1f));
                }
                else if (owner != null && owner is Desouck)
                {
                    BigExplosion(this.position + AngleToVector(RandAngle()) * RandUnit() * 20, 90 + (int)((explosionradius - 1) * 40), 0.1f * explosionradius, ((float)rand.NextDouble() * 0.25f + 0.15f) * ((explosionradius - 1) * 2 + 1) * 0.2f, Color.Yellow);
                }
                else
                {
                    BigExplosion(this.position + AngleToVector(RandAngle()) * RandUnit() * 20, 90 + (int)((explosionradius - 1) * 40), 0.1f * explosionradius, ((float)rand.NextDouble() * 0.25f + 0.15f) * ((explosionradius - 1) * 2 + 1) * 0.2f, Color.Blue);
                }
				base.Init();
			}

			public override void Update()
			{
				this.explosionfade -= 0.016666668f;
				// When the 30 growth ticks are over, the shot does nothing but wait for
				// explosionfade to reach 0.
				if (this.frame >= 30)
				{
					if (this.explosionfade <= 0f)
					{
						this.delete = true;
					}
					return;
				}
				// The first tick of a chain link zeroes its own fade, so it is deleted right after
				// it finishes growing. It then starts the next link with the count one lower, plus
				// a companion with subtype -1 and zero fade. Boki fires from the player's centre;
				// other players fire from a new SavantWindow. Subtype 3 starts 2 and -1, then 2
				// starts 1 and -1.
				if (this.frame == 0 && this.spawnnewshots > 1)
				{
                    explosionfade = 0;
                    if (player is Boki)
                    {
                        DisaroNova disaronova1 = new DisaroNova();
                        disaronova1.PlayerInit(player.positioncenter(), MathHelper.ToRadians(player.shootangle), this.spawnnewshots - 1);
                        disaronova1.shottypes = this.shottypes;
                        disaronova1 = new DisaroNova();
                        disaronova1.PlayerInit(player.positioncenter(), MathHelper.ToRadians(player.shootangle), -1);
                        disaronova1.shottypes = this.shottypes;
                        disaronova1.explosionfade = 0f;
                    }
                    else
                    {
                        SavantWindow savantwindow = new SavantWindow(player as Savant, -1);
                        savantwindow.Init();
                        DisaroNova Disaronova = new DisaroNova();
                        Disaronova.PlayerInit(savantwindow.position, MathHelper.ToRadians(player.shootangle), this.spawnnewshots - 1);
                        Disaronova.shottypes = this.shottypes;
                        Disaronova = new DisaroNova();
                        Disaronova.PlayerInit(savantwindow.position, MathHelper.ToRadians(player.shootangle), -1);
                        Disaronova.shottypes = this.shottypes;
                        Disaronova.explosionfade = 0f;
                    }
				}
				else if (this.frame == 0 && this.isPlayerControlled && spawnnewshots == 1)
                {
                    if (player is Boki)
                    {
                        player.SetPlayerAnim(17);
                    }
                    player.invincibilityframes = 120;
                }
				// At radius 1 the circle reaches 5*30 = 150 pixels, and at 2.2 it reaches 11*30 =
				// 330.
				this.distance += 5 * this.explosionradius;
				if (!this.isPlayerControlled)
				{
					// Enemy novas tag the hit as electric and hurt the player, unless the player
					// is projectile-immune or damage is not positive. Player novas hit enemies
					// with reflectdamage and this shot's shottypes.
					if (!player.projectileimmune && this.damage > 0)
					{
						collisioninfo.Add("electric:1");
						CollisionRadiusPlayer(this.position, (int)this.distance, this.damage, owner);
					}
				}
				else
				{
					CollisionRadiusEnemy(this.position, (int)this.distance, this.reflectdamage, this.shotid, this.shottypes, true,0.25f);
				}
				this.frame++;
				// This runs only once, on the tick where frame reaches 30, because every later
				// tick returns early at the top of Update.
				if(frame >= 30)
				{
				effect.speed /= 4;
				effect.speed2 /= 4;
				}
			}

			public override void Delete()
			{
				base.Delete();
			}

			/// <summary>
			/// The nova draws nothing itself. What appears on screen comes from the particles, wind
			/// effect and explosion made in Init.
			/// </summary>
			public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
			{
			}

            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix)
			{
			}
		}
    }
}
