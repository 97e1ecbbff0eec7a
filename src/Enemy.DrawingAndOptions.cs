/*
 * Sets up the nested Enemy class's look and drops: a final explosion burst, pulsing aura rings and
 * halos, sprite draws that wrap sideways, damage-flash tinting, health-bar registration, screen
 * clamping and weapon-drop setup. Sprite helpers go through DrawBasic or DrawBasicStatic. Outside
 * Mission, SoundTest and MainMenu modes, these draw a sprite a second time, shifted by playwidth,
 * when it crosses a side edge. GetDefaultColor and GetColorChangeAlpha both work out a red hurt
 * flash from frame and the share of hitpoints left. SetWeapon clears every drop field before
 * setting one, so each call replaces the last. Reload, Draw, DrawSpecial and DrawInBackground are
 * empty virtual bodies.
 */
using System;




using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace kitty
{
	public partial class Main
	{
		public partial class Enemy
		{
			#region effects
			/// <summary>
			/// Runs BossDespawning with bossdespawntimer 40, switches the enemy to version 3, stops
			/// it, and emits coloured sparks and smoke. particlepercent scales both the particle
			/// counts and their lifetimes. Lifetimes are then divided by mult. Example:
			/// particlepercent 0.5 gives 60 sparks and 100 smoke puffs.
			/// </summary>
			public void DeltaExplosion(float particlepercent)
			{
				// levelendexplosiontimer is saved and restored around BossDespawning, so that call
				// leaves it as it was.
				int savedexplosiontimer = levelendexplosiontimer;
				bossdespawntimer = 40;
				BossDespawning();
				levelendexplosiontimer = savedexplosiontimer;
				// Version 3 also turns off the super aura and the weapon halo in DrawAura, which
				// both need version < 3. It also makes DrawInEditorBase pick enemyEffectS.
				version = 3;
				int mult = 1;
				// The later checks overwrite this value: the database view sets 4 and Mission mode
				// sets 6, so the 3 only survives outside both.
				if (this is Nabbel && smallerdeatheffect)
					mult = 3;
				if (inDatabase)
					mult = 4;
				else if (kitty.Main.gamemode == GameMode.Mission)
					mult = 6;
				// The database view skips the shake and the big explosion but still spawns the
				// particles.
				if (!inDatabase)
				{
					ShakeScreen(300, 10);
					BigExplosion(position, 240, 0.3f, 0.5f, Color.White);
				}
				bossdespawntimer = 1;
				speed = Vector2.Zero;
				// DrawAura tests !spawning, so this also hides every super aura and weapon halo on
				// this enemy.
				spawning = true;
				for (int i = 0; i < 120f * particlepercent; i++)
				{
					float angle = RandAngle();
					// Each spark's hue follows its direction angle, so the burst forms a colour
					// wheel. Lifetime is 30 to 119 frames, times particlepercent, divided by mult.
					new Particle(position, AngleToVector(angle) * RandUnit() * 5f, 5, 0.3f, 1f, Color.White, HSV(angle / MathHelper.TwoPi, 0.7f, 1f, 1f), 0f, (int)(rand.Next(30, 120) * particlepercent) / mult, Vector2.One, new Vector2(1f, 0f), angle, 0);
				}
				for (int i = 0; i < 200f * particlepercent; i++)
				{
					int lifetime = (int)(rand.Next(200, 360) * particlepercent) / mult;
					Particle smoke = new Particle(position, AngleToVector(RandAngle()) * RandUnit() * 2f, 100,
						0.5f, 1.1f, Color.White, HSV((float)rand.NextDouble(), 0.5f, 1f, 1f), 0f, lifetime, new Vector2(1f, 1f),
						new Vector2(0, 0), 0f, 5);
					// Chooses one of two 64-pixel smoke cells, at x 0 or x 64 on row y 256.
					smoke.rect = new Rectangle(rand.Next(0, 2) * 64, 256, 64, 64);
					// Acceleration is divided by lifetime, so the total velocity change over a
					// puff's life comes from the same random vector whatever its lifetime.
					smoke.acceleration = AngleToVector(RandAngle()) * RandUnit() * 1f / lifetime;
				}
			}
			#endregion


			public virtual void Reload()
			{

			}

    #region draw
			/// <summary>
			/// Draws ringcount rings whose phases are offset by 1/ringcount. Each ring grows from
			/// minscale to maxscale over a 60-frame cycle. A coloured layer and a white layer share
			/// the same rotation and scale.
			/// </summary>
			public static void DrawSuperAura(SpriteBatch spriteBatch, Texture2D itemgraphic, Vector2 position, float alphamult, float minscale, float maxscale, int frame)
			{
				int ringcount = 4;
				Rectangle colorrect = new Rectangle(2 * 256, 7 * 256, 256, 256);
				Rectangle whiterect = new Rectangle(3 * 256, 7 * 256, 256, 256);
				for (int i = 0; i < ringcount; i++)
				{
					float alpha = alphamult;
					// Example at frame 90 with four rings: ring 0 has time 1.5 % 1 = 0.5, ring 1
					// has 0.75, ring 2 has 0.0 and ring 3 has 0.25, so the rings sit a quarter
					// cycle apart.
					float time = frame / 60f + (float)i / (float)ringcount;
					time = time % 1;
					// Fades each ring in over the first quarter of its cycle, capped at alphamult.
					alpha = Math.Min(time * 4, alpha);
					// The coloured layer is fully opaque until time 0.5 and fades to 0 at time 1.
					// The white layer below, with 4 - 4t, stays full until 0.75 and then fades
					// faster.
					Color c = HSV(time * .5f - frame / 40f, 1f, 1f, MathHelper.Clamp(2f - time * 2f, 0f, 1f) * alpha);
					DrawBasicStatic(spriteBatch, itemgraphic, position, colorrect, time * 3.1f - frame / 8f, Vector2.One * MathHelper.Lerp(minscale, maxscale, time), c, SpriteEffects.None, Vector2.One * 128);

					c = new Color(1f, 1f, 1f, MathHelper.Clamp(4f - time * 4f, 0f, 1f) * alpha);
					// On the Shadow background the white layer becomes opaque black and ignores
					// the fade.
					if (kitty.Main.bg.backgroundType == kitty.Main.BackgroundType.Shadow)
						c = Color.Black;
					DrawBasicStatic(spriteBatch, itemgraphic, position, whiterect, time * 3.1f - frame / 8f, Vector2.One * MathHelper.Lerp(minscale, maxscale, time), c, SpriteEffects.None, Vector2.One * 128);
				}
			}
			/// <summary>
			/// Draws four independently gated overlays centred on position + targetoffset. These
			/// are a super aura for random supers, a second super aura for bosses outside Mission
			/// mode, a pulsing halo for a weapon drop or shadowmetal, and a spinning halo while
			/// thronetime runs. Both super auras fade in over the enemy's first 30 frames.
			/// </summary>
			public void DrawAura(SpriteBatch spriteBatch, Texture2D itemgraphic, Vector2 position)
			{
				if (israndomsuper && !invisible && !isFriendly && !noaura && !spawning && !dead && !drawOnBottom && !kitty.Main.inDatabase && version < 3 && !donothing)
					DrawSuperAura(spriteBatch, itemgraphic, position + targetoffset, Math.Min(frame / 30f, 1f), aurasize * .5f * .3f, (aurasize + 1f) * .3f, frame);

				if (kitty.Main.gamemode != kitty.Main.GameMode.Mission)
				{
					// Bosses with enemytype 1 or below, or version 3, get no boss ring. This
					// ring's outer scale is aurasize * 0.25, smaller than the random-super ring's
					// (aurasize + 1) * 0.3.
					if (isBoss && version != 3 && !spawning && !dead && !noaura && enemytype > 1)
						DrawSuperAura(spriteBatch, itemgraphic, position + targetoffset, Math.Min(frame / 30f, 1f), aurasize * .5f * .3f, aurasize * .5f * .5f, frame);
				}
				// By operator precedence this reads as (willdropweapon && weapondrop >= 0 &&
				// !isDayelo) || shadowmetal. So shadowmetal shows a halo even without a weapon
				// drop.
				if (willdropweapon && weapondrop >= 0 && !isDayelo || shadowmetal)
				{
					if (!invisible && !isFriendly && !noaura && !spawning && !dead && !drawOnBottom && !kitty.Main.inDatabase && version < 3)
						if (!donothing || editmode)
						{
							// When a second drop is set, the halo alternates every 70 frames and
							// shows weapondrop2 during the first half of each 140-frame cycle.
							int usedwep = weapondrop;
							if (weapondrop2 >= 0)
								if (frame % 140 < 70)
									usedwep = weapondrop2;
							switch (usedwep)
							{
								case 0:
									{

										break;
									}
								case 5:
									{

										break;
									}
								default:
									{

										break;
									}
							}
							Rectangle powerrect;
							float rotation = 0;
							// shadowmetal uses a fixed sheet cell that spins with frame. Otherwise
							// GetPowerupRect supplies the cell for the chosen weapon, with no
							// rotation.
							if (shadowmetal)
							{
								if ((bg.fgtype == ForegroundType.Noise) && !editmode)
									powerrect = new Rectangle(1792, 1536, 256, 256);
								else
									powerrect = new Rectangle(1792, 1536, 256, 256);
								rotation = frame / 30f;
							}
							else
								powerrect = GetPowerupRect(usedwep, true);
							// shadowmetal draws four copies, each offset by a quarter of the
							// 70-frame pulse (17.5 frames) and by 1 radian of rotation. A weapon
							// halo draws a single copy.
							for (int i = 0; i < (shadowmetal ? 4 : 1); i++)
							{
								// Within each 70-frame pulse, scale grows from 0.5 to 1.5 times
								// aurasize * 0.2. Alpha follows 0.5 - cos/2: 0 at the start, 1 at
								// frame 35 and back to 0. The reset to small size therefore
								// happens while the halo is invisible.
								float pulseframe = frame + (i * 70f / 4f);
								DrawBasic(spriteBatch, itemgraphic, position + targetoffset, powerrect,
									rotation + i, Vector2.One * aurasize * .2f * ((pulseframe % 70) / 70 + .5f), new Color(1f, 1f, 1f, ((float)Math.Cos(pulseframe * Math.PI * 2.0 / 70.0)) * -.5f + .5f));
							}
						}
				}
				// An active thronetime adds the same four-copy spinning halo, slightly larger
				// (0.25 instead of 0.2). It skips every visibility check used above.
				if (thronetime > 0)
				{
					Rectangle powerrect;
					float rotation = 0;

					powerrect = new Rectangle(1792, 1536, 256, 256);
					rotation = frame / 30f;
					for (int i = 0; i < 4; i++)
					{
						float pulseframe = frame + (i * 70f / 4f);
						DrawBasic(spriteBatch, itemgraphic, position + targetoffset, powerrect,
							rotation + i, Vector2.One * aurasize * .25f * ((pulseframe % 70) / 70 + .5f), new Color(1f, 1f, 1f, ((float)Math.Cos(pulseframe * Math.PI * 2.0 / 70.0)) * -.5f + .5f));
					}
				}
			}
			#region helpers
			/// <summary>
			/// Same as the overload below, and also adds the freeze and burn hit types.
			/// </summary>
			public void HandleFriendlyEnemyPowerups()
			{
				HandleFriendlyEnemyPowerups(true);
			}
			/// <summary>
			/// Reacts to player powerups 7 and 8. Powerup 8 emits a fire particle every 4th frame
			/// and calls BurnVines every 30th frame. Powerup 7 emits two blue-to-cyan particles
			/// when frame % 4 == 2, so the two particle effects fall on different frames.
			/// </summary>
			public void HandleFriendlyEnemyPowerups(bool sethittypes)
			{
				if (player.Powerup(8) && frame % 4 == 0)
				{

					new ParticleSp(ParticleSpType.Fire) { deletetime = 1, scale = Vector2.One * 1.3f, position = position, scaleadd = Vector2.One / 30f, angle = RandAngle(), layer = 0, color = new Color(1f, 1f, 1f, .5f) };
				}
				if (player.Powerup(7) && frame % 4 == 2)
				{
					// Starts at (1,1), whose squared distance 2 is outside the bound, so the loop
					// runs at least once. It keeps drawing points until one lies within distance 1
					// of the origin.
					Vector2 pos = Vector2.One;
					while (DistanceSq(Vector2.Zero, pos) > 1)
						pos = new Vector2(RandUnit(), RandUnit());
					new Particle(position + pos * 20, Vector2.Zero, 2, 0.7f, 0.0f, Color.White, new Color(0, (float)rand.NextDouble(), 1), RandUnit() * 5, 20, 3);
					new Particle(position + pos * 2, Vector2.Zero, 2, 1.5f, 1f, Color.White, new Color(0, (float)rand.NextDouble(), 1, 0), RandUnit() * 5, 30, 3);
				}
				if (player.Powerup(8) && frame % 30 == 0)
				{
					BurnVines(position, 30);
				}
				// With sethittypes false, only the particle and vine effects run and collisioninfo
				// is left alone.
				if (sethittypes)
				{
					if (player.Powerup(7))
						collisioninfo.Add("freeze:300");
					if (player.Powerup(8))
						collisioninfo.Add("burn:300");
				}
			}
			#endregion
			public virtual void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
			{

			}
			#region editres
			/// <summary>
			/// Opens its own SpriteBatch and shader pass around DrawInEditor, so it cannot run
			/// inside another open SpriteBatch. The shader is picked in this order: version 3 uses
			/// enemyEffectS, shadowmetal uses invincEffect, huechange uses the enemyEffectH
			/// argument, and anything else uses enemyEffect.
			/// </summary>
			public void DrawInEditorBase(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, Effect enemyEffectH, Effect invincEffect, float size = 1f)
            {
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
				Effect editoreffect = enemyEffect;
				if (version == 3)
					editoreffect = enemyEffectS;
				else if (shadowmetal)
					editoreffect = invincEffect;
				else if (huechange)
					editoreffect = enemyEffectH;
				editoreffect.Begin();
				editoreffect.CurrentTechnique.Passes[0].Begin();
				DrawInEditor(spriteBatch, texture, shottexture, position, size, editoreffect);
				// The End calls run in the reverse order of the Begin calls.
				editoreffect.CurrentTechnique.Passes[0].End();
				editoreffect.End();
				spriteBatch.End();
			}
			public virtual void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
			{
				// Default editor icon: a 128-pixel cell from texture[11], pivoted at its centre
				// (64,64) and drawn at half scale times size.
				spriteBatch.Draw(texture[11], position, new Rectangle(8 * 64 + 16 - 2, 10 * 64 + 16 - 5, 128, 128), Color.White, 0f, Vector2.One * 64, new Vector2(.5f) * size, SpriteEffects.None, 0f);
			}			
		
			#endregion
			

			public virtual void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
			{

			}
			public virtual void DrawInBackground(SpriteBatch spriteBatch, Texture2D[] texture, Matrix cameramatrix)
			{
				
			}
			/// <summary>
			/// By default, copies maintarget into temptarget and then back into maintarget, each
			/// stretched to screenwidth by screenheight.
			/// </summary>
			public virtual void DrawCutscene(SpriteBatch spriteBatch, GraphicsDevice device, Texture2D[] texture, RenderTarget2D maintarget, RenderTarget2D temptarget)
			{
				device.Textures[0] = null;
				device.SetRenderTarget(0, temptarget);
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
				spriteBatch.Draw(maintarget.GetTexture(),
						new Rectangle(0, 0, screenwidth, screenheight),
						Color.White);
				spriteBatch.End();

				device.SetRenderTarget(0, maintarget);
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
				spriteBatch.Draw(temptarget.GetTexture(),
						new Rectangle(0, 0, screenwidth, screenheight),
						Color.White);
				spriteBatch.End();
			}
			/// <summary>
			/// Pivots at the sprite centre using integer division; a 255-wide cell gets origin x
			/// 127.
			/// </summary>
			public void DrawBasic(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Rectangle sourcerect, float rotation, Vector2 scale, Color color, SpriteEffects flip)
			{
				DrawBasic(spriteBatch, texture, position, sourcerect, rotation, scale, color,
					flip, new Vector2(sourcerect.Width / 2, sourcerect.Height / 2));
			}
			public void DrawBasic(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Rectangle sourcerect, float rotation, Vector2 scale, Color color)
			{
				DrawBasic(spriteBatch, texture, position, sourcerect, rotation, scale, color, SpriteEffects.None,
					new Vector2(sourcerect.Width / 2, sourcerect.Height / 2));
			}
			/// <summary>
			/// origin is added to the centre pivot, so a positive value moves the drawn sprite up
			/// and left of position.
			/// </summary>
			public void DrawBasicOffset(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Rectangle sourcerect, float rotation, Vector2 scale, Color color, SpriteEffects flip, Vector2 origin)
			{
				DrawBasic(spriteBatch, texture, position, sourcerect, rotation, scale, color, flip,
					new Vector2(sourcerect.Width / 2, sourcerect.Height / 2) + origin);
			}

			/// <summary>
			/// For isDayelo, the tint is replaced by a hue that shifts with frame, but the caller's
			/// alpha is kept. It is saved first because the HSV call is made with alpha 1.
			/// </summary>
			public void DrawBasic(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Rectangle sourcerect, float rotation, Vector2 scale, Color color, SpriteEffects flip, Vector2 origin)
			{
                byte thealpha = color.A;
                if (isDayelo)
                {
                    color = HSV(-frame / 180f, .8f, 1f, 1f);
                }
                color.A = thealpha;
				spriteBatch.Draw(texture, position, sourcerect, color, rotation, origin, scale, flip, 0f);
				// Here the edge test uses width * scale.X plus height * scale.Y as the margin,
				// wider than DrawBasicStatic's width-only test. Example: playwidth 800, a 64x64
				// cell at scale 1, X 790: 790 + 128 > 800, so a copy is drawn at X -10.
				if (gamemode != GameMode.Mission && gamemode != GameMode.SoundTest && gamemode != GameMode.MainMenu)
				{
					if (position.X + sourcerect.Width * scale.X + sourcerect.Height * scale.Y > playwidth)
						spriteBatch.Draw(texture, position + new Vector2(-playwidth, 0), sourcerect, color, rotation, origin, scale, flip, 0f);
					if (position.X - sourcerect.Width * scale.X - sourcerect.Height * scale.Y < 0)
						spriteBatch.Draw(texture, position + new Vector2(playwidth, 0), sourcerect, color, rotation, origin, scale, flip, 0f);
				}
			}
			/// <summary>
			/// Same as DrawBasic without the isDayelo tint, and with a width-only edge margin.
			/// </summary>
			public static void DrawBasicStatic(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Rectangle sourcerect, float rotation, Vector2 scale, Color color, SpriteEffects flip, Vector2 origin)
			{
				spriteBatch.Draw(texture, position, sourcerect, color, rotation, origin, scale, flip, 0f);
				if (gamemode != GameMode.Mission && gamemode != GameMode.SoundTest && gamemode != GameMode.MainMenu)
				{
					if (position.X + sourcerect.Width * scale.X > playwidth)
						spriteBatch.Draw(texture, position + new Vector2(-playwidth, 0), sourcerect, color, rotation, origin, scale, flip, 0f);
					if (position.X - sourcerect.Width * scale.X < 0)
						spriteBatch.Draw(texture, position + new Vector2(playwidth, 0), sourcerect, color, rotation, origin, scale, flip, 0f);
				}
			}
			/// <summary>
			/// Checks for wrapping in every game mode, with no gamemode test and no isDayelo tint,
			/// and always pivots at the centre.
			/// </summary>
			public void DrawBasicOverride(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Rectangle sourcerect, float rotation, Vector2 scale, Color color, SpriteEffects flip)
			{
				spriteBatch.Draw(texture, position, sourcerect, color, rotation, new Vector2(sourcerect.Width / 2, sourcerect.Height / 2), scale, flip, 0f);
				if (position.X + sourcerect.Width * scale.X > playwidth)
					spriteBatch.Draw(texture, position + new Vector2(-playwidth, 0), sourcerect, color, rotation, new Vector2(sourcerect.Width / 2, sourcerect.Height / 2), scale, flip, 0f);
				if (position.X - sourcerect.Width * scale.X < 0)
					spriteBatch.Draw(texture, position + new Vector2(playwidth, 0), sourcerect, color, rotation, new Vector2(sourcerect.Width / 2, sourcerect.Height / 2), scale, flip, 0f);
			}
			#endregion

			#region updates
			
			/// <summary>
			/// Picks the tint in priority order. A dying or shadowmetal enemy that is not
			/// controlled gets white or its random colour. A randomized enemy gets its hue, with
			/// alpha from GetColorChangeAlpha. A clean screenshot gets white. A controlled enemy
			/// blinks or turns orange while molten. Any other enemy turns orange while molten or
			/// fades with damagecolor. Last comes the red hurt flash.
			/// </summary>
			protected Color GetDefaultColor()
			{
				if (deathdelay > 0 || shadowmetal)
				{
					if (!IsControlled())
					{
						if (Randomized && !ignorerandomcolor)
						{
							return new Color(randomizedcolor, 1f);
						}
						return Color.White;
					}
				}
				if (Randomized && !ignorerandomcolor && !isFriendly && version != 3)
				{
                    // Black is treated as "not computed yet". The hue comes from two Random
                    // instances seeded from Randomseed, version, typesub, type and enemytype, so
                    // the same values give the same hue. It is then cached in randomizedcolor.
                    if (randomizedcolor == Color.Black)
                    {
                        Random seedrandom = new Random(Randomseed + version * 500 + typesub * 125 + type * 639 + enemytype * 303);
                        // The first draw is thrown away. The second, scaled to 0 to 299, goes into
                        // the hue seed.
                        seedrandom.NextDouble();
                        var huerandom = new Random(type * 139 + enemytype * 653 + typesub * 125 + version * 200 + (int)(seedrandom.NextDouble() * 300) + Randomseed);
                        randomizedcolor = HSV((float)huerandom.NextDouble(), 1f, 1f, 1f);
                    }
					return new Color(randomizedcolor, GetColorChangeAlpha());
				}
				
				if (IsCleanScreenshot())
				{
					return Color.White;
				}
				if (IsControlled())
				{
					if (GetControlledAlpha() != 1)
						return new Color(1f, 1f, 1f, GetControlledAlpha());
					else
					{
						if (moltenpercent > 0)
							return new Color(1f, .75f, .0f, 1f - moltenpercent * .3f);
					}
				}
				else
				{
					if (moltenpercent > 0)
						return new Color(1f, .75f, .0f, 1f - moltenpercent);

					if (damagecolor != 0)
					{
						return new Color(1, 1, 1, 1f - damagecolor / 255f);
					}
				}
				
				// Enemies with more HP start flashing later. Example: with hitpointmax 300,
				// flashstart is 0.5, so flashing begins below half health and reaches full
				// intensity at 0 HP. flashstart is capped at 0.8, which keeps 1/(1-flashstart)
				// finite.
				float flashstart = hitpointmax / 600f;
				flashstart = MathHelper.Clamp(flashstart, 0f, .8f);
				float hurtpercent = 1f - (float)hitpoints / (float)hitpointmax; ;
				hurtpercent = MathHelper.Clamp((hurtpercent - flashstart) * (1 / (1 - flashstart)), 0f, 1f);
				// Flashes when frame % 30 is 2, 3, 6 or 7: two short blips every 30 frames.
				// Example: with hitpointmax 300 and hitpoints 75, hurtpercent = (0.75 - 0.5) * 2 =
				// 0.5 and alpha = 0.5 * 0.9 + 0.1 = 0.55.
				if (frame % 30 < 8 && frame % 4 >= 2)
				{
					// The flash is suppressed only when Mission mode and editmode hold together.
					if (gamemode != GameMode.Mission || !editmode)
						if (!spawning && hurtpercent > 0)
							return new Color(1f, 0f, 0f, (1 - hurtpercent) * .9f + .1f);
				}

				return Color.White;
			}
			/// <summary>
			/// Gives the alpha that goes with randomizedcolor. It mirrors GetDefaultColor's cases,
			/// but the hurt flash maps into 0.55 to 1, and alwaysflashred forces full hurt. Damage
			/// alpha is at most about 0.5; damagecolor is capped at 235, so it never drops below
			/// about 0.04. A controlled blink gives 0.15.
			/// </summary>
			protected float GetColorChangeAlpha()
			{
				if (deathdelay > 0)
					return 1f;
				if (IsControlled() && GetControlledAlpha() != 1)
					return GetControlledAlpha() / 2;
				if (damagecolor != 0)
				{
					return (1f - (float)Math.Min(damagecolor, (byte)235) / 255f) / 2f;
				}
				if (IsCleanScreenshot())
				{
					return 1f;
				}
				float flashstart = hitpointmax / 600f;
				flashstart = MathHelper.Clamp(flashstart, 0f, .8f);
				float hurtpercent = 1f - (float)hitpoints / (float)hitpointmax; ;
				hurtpercent = MathHelper.Clamp((hurtpercent - flashstart) * (1 / (1 - flashstart)), 0f, 1f);
				if (alwaysflashred)
					hurtpercent = 1f;
				if (frame % 30 < 8 && frame % 4 >= 2)
				{
					if (gamemode != GameMode.Mission || !editmode)
						if (!spawning && hurtpercent > 0)
							return ((1 - hurtpercent) * .9f + .1f) / 2 + .5f; ;
				}

				return 1f;
			}
			/// <summary>
			/// Builds the whole default colour, so it can also fill the randomizedcolor cache.
			/// </summary>
			protected float GetDefaultAlpha()
			{
				return GetDefaultColor().A / 255f;
			}
			/// <summary>
			/// While the player has more than 5 invincibility frames, returns 0.3 on 3 of every 6
			/// frames, giving a blink. Clean screenshots do not blink.
			/// </summary>
			protected float GetControlledAlpha()
			{
				if (player.invincibilityframes > 5 && frame % 6 < 3 && !IsCleanScreenshot())
				{
					return .3f;
				}
				else
					return 1;
			}

			public int GetOptionNum()
			{
				return optionnum;
			}
			public virtual void SetOptionNum(int num)
			{
				this.optionnum = num;
			}
			public virtual string[] GetOptionStrings()
			{
				return new string[] { "---" };
			}
			public int GetUpgradeNum()
			{
				return upgradenum;
			}
			/// <summary>
			/// Replaces version only in hard mode or the hard-mode menu, and only while totalframes
			/// is 0. It passes nextupgrade, not upgradenum.
			/// </summary>
			public int GetUpgradeVersion(int version)
			{
				if ((hardmode || Main.InHardModeMenu()) && Main.totalframes == 0)
				{
					return GetUpgradeVersionHard(version, nextupgrade);
				}
				return version;
			}
			/// <summary>
			/// Default: 3 when hardmodeallowdelta is set, otherwise 2. Both arguments are ignored.
			/// </summary>
			public virtual int GetUpgradeVersionHard(int version, int upgradenum)
			{
				if (hardmodeallowdelta)
					return 3;
				return 2;
			}
			public virtual void SetUpgradeNum(int num)
			{
				upgradenum = num;
			}
			public virtual string[] GetUpgradeStrings()
			{
				return new string[] { "" };
			}
			/// <summary>
			/// Makes no bar while HixantExists() holds, or while the player controls a GigaDengrahx
			/// or FortressVirs and this enemy is neither. Mission hard mode adds the Greek suffix.
			/// The bar always goes in slot 0.
			/// </summary>
			public void CreateHealthBar(string Name)
			{
				if (HixantExists())
					return;
				if (player.enemycontrolling != null)
				{
					if (player.enemycontrolling is GigaDengrahx || player.enemycontrolling is FortressVirs)
					{
						if (!(this is FortressVirs) && !(this is GigaDengrahx))
						{
							return;
						}
					}
				}

				if (gamemode == GameMode.Mission && hardmode)
				{
					CreateHealthBar(Name, true, 0);
				}
				else
					CreateHealthBar(Name, false, 0);
			}
			/// <summary>
			/// Calling this overload directly skips the HixantExists check. hitpointmax is set to
			/// the current hitpoints, so the bar starts full at whatever health the enemy has now.
			/// Nothing is registered in the database view or while bosses is null.
			/// </summary>
			public void CreateHealthBar(string Name, bool hasOmega, int slot = 0)
			{
				if (player.enemycontrolling != null)
				{
					if (player.enemycontrolling is GigaDengrahx || player.enemycontrolling is FortressVirs)
					{
						if (!(this is FortressVirs) && !(this is GigaDengrahx))
						{
							return;
						}
					}
				}
				if (hasOmega)
					Name += " " + Font.Greek(4);
				if (!inDatabase && bosses != null)
				{
					isBoss = true;
					this.name = Name;
					healthbarrow = slot;
					hitpointmax = hitpoints;
					healthbardisplay[slot] = this;
					bosses.Add(this);
				}
			}
			public void KeepOnScreen()
			{

				// Version 3 enemies outside Mission mode wrap vertically unless overrideautoloop
				// or loopvertically is set. Below playheight + 50 they jump to -50, and above -50
				// they jump to playheight + 50. Vopila shifts both legs by the same amount the
				// body jumps, and it is excluded from the upward wrap.
				if (version == 3 && !overrideautoloop && position.Y > playheight + 50 && !loopvertically && gamemode != GameMode.Mission)
				{
					if (this is Vopila)
					{
						Vopila vopila = this as Vopila;
						vopila.leg[0].Y += (-50 - position.Y);
						vopila.leg[1].Y += (-50 - position.Y);
					}
					position.Y = -50;
				}
				if (version == 3 && !overrideautoloop && position.Y < -50 && !loopvertically && !(this is Vopila) && gamemode != GameMode.Mission)
				{
					position.Y = playheight + 50;
				}
				KeepOnScreen(1);

			}
			/// <summary>
			/// Does nothing outside Mission mode. Example: camera 1000, threshold 1 keeps X between
			/// 1001 and 999 + playwidth.
			/// </summary>
			public void KeepOnScreen(int threshold)
			{
				if (gamemode == GameMode.Mission)
				{
					// Only Mission clamps horizontally, relative to the camera. Both clamps add
					// the camera offset.
					if ((position.X - camera) < threshold)
						position.X = threshold + camera;
					if ((position.X - camera) > playwidth - threshold)
						position.X = playwidth - threshold + camera;
				}
			}

			/// <summary>
			/// Indices 0 and 1 map to -2 and -1, the health and ammo codes SetWeapon reads. From
			/// index 2 on, weapondroplist is read. Any index past its end also gives -2.
			/// </summary>
			public int GetWeaponAt(int index)
			{
				
				if (index < 2)
					return index - 2;
				if (index < weapondroplist.Length + 2)
					return weapondroplist[index - 2];
				return -2;
			}
			public void SetWeapon(int index, int percent)
			{
				// In hard mode, some enemy classes swap weapon indices first. These swaps run one
				// after another, so a later check sees the result of an earlier one.
				if (hardmode && this is Gehligrukai && ((Gehligrukai)this).throne && GetUpgradeNum() == 1)
				{
					if (index == 103)
						index = 25;
					if (index == brickwidth)
						index = 104;
				}
				else if (hardmode && this is Gehligrukai && enemytype == 2 && GetUpgradeNum() == 1)
				{
					if (index == 25)
						index = 103;
					if (index == 104)
						index = brickwidth;
				}

				if (hardmode)
				{
					if (this is Exchikke || this is Tasbeht || this is Yolomo)
					{
						if (hardoptions.Contains("Element"))
						{
							if (index == 107)
								index = brickwidth;
							else if (index == brickwidth)
								index = 107;
						}
					}
				}
				if (hardmode && this is Exchikke && hardoptions.Contains("Element") && index == 4)
				{
					index = brickwidth;
				}
				if (hardmode && this is Exchikke)
				{
					if (enemytype == 4 && index == 9)
						index = 4;
					if (enemytype == 5 && index == 4)
						index = 9;
				}
				// Every drop field is cleared first. An index below -2 leaves the enemy with no
				// drop at all.
				healthchance = 0;
				ammochance = 0;
				willdropweapon = false;
				weapondrop2 = -1;
				if (index >= -2)
				{
					// -2 gives a health drop and stores percent as healthdrop. -1 gives generic
					// ammo as a percentage of maxammo; for example, 50 with maxammo 200 gives 100.
					if (index == -2)
					{
						healthchance = 100;
						healthdrop = percent;

						return;

					}
					else if (index == -1)
					{
						ammochance = 100;
						genericammodrop = (int)(percent * maxammo / 100f);

						return;
					}
					willdropweapon = true;

					this.weapondrop = index;

					// Indices below 100 treat percent as a share of maxammo. Index 100 and above
					// store percent as a raw ammo amount.
					if (index < 100)
					{
						ammodrop = (int)((float)percent * (float)maxammo / 100f);
					}
					else
					{
						ammodrop = percent;
					}
				}
			}
			#endregion
		}
	}
}
