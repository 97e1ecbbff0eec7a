/*
 * Renders one frame of the game while holding locks on the graphics device and the sprite batch.
 * The scene is built layer by layer into maintarget. Helper targets for water, distortion and
 * lighting are filled first, then the background, terrain, player, enemies, shots, particles and
 * weather are drawn, with shader parameters pushed from Main's shared fields before each pass.
 * SetDefaultTarget then switches to the back buffer, where maintarget is copied through the pause,
 * water, shake, invert and explosion effects. Health bars, the HP warning, score, pause menu and
 * debug overlays follow. Passes follow one pattern: SpriteBatch.Begin, an optional effect and pass
 * Begin, the draws, then the matching Ends; most blend-function and texture-slot changes made for
 * a pass are set back right after it.
 */
#define WINDOWS
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Diagnostics;
using ICSharpCode.SharpZipLib.Zip;
#endregion

namespace kitty
{
	public partial class Main : Game
	{
		/// <summary>
		/// Draws a whole frame from the state kept in Main's fields. gameTime is not read here and
		/// is only handed to base.Draw at the end. Most of the work lands in maintarget, which is
		/// copied to the default target only after SetDefaultTarget near the end. Anything that
		/// must appear on the final screen without the post effects therefore has to be drawn after
		/// that switch, not before it.
		/// </summary>
		void GameDrawLoop(GameTime gameTime)
		{
			//Run main draw loop

			lock (device)
				lock (spriteBatch)
				{
					// Lighting is on for every background lighting type except Normal. It is
					// forced off while the mission start screen is still running, so the light
					// target is neither filled below nor subtracted from the scene at the end of
					// the frame.
					bool hasLighting = (bg.lightingtype != LightingType.Normal);
					if (missionStartScreen != null && !missionStartScreen.IsDone())
						hasLighting = false;

					// The four color-cycling shaders share one hue offset, totalframes modulo 360,
					// so their colors stay in step; at frame 725 each receives 5. The modulo is
					// taken on the unsigned frame counter before the cast, so the int value stays
					// in 0..359 however long the game runs.
					invincEffect.Parameters["coloradd"].SetValue((int)(totalframes % 360));
					invincEffectEnemy.Parameters["coloradd"].SetValue((int)(totalframes % 360));
					effect3d.Parameters["coloradd"].SetValue((int)(totalframes % 360));
					enemyEffectS.Parameters["coloradd"].SetValue((int)(totalframes % 360));

					// True while a mission or endless run still shows its start screen. Many
					// layers below (particles, player, enemies, weather, lava and water) are
					// skipped or replaced by flat colors while it is set. The big transition keeps
					// it set even after the start screen has finished.
					bool missionStartEffect = (gamemode == GameMode.Mission || gamemode == GameMode.Endless) && !missionStartScreen.IsDone();
					//if not in mission start anymore, but transition is still going, keep it going
					if (bigtransitionactive)
						missionStartEffect = true;

					// The previous depth-stencil buffer is kept in oldbuffer, and dbuffer is
					// installed for all render-target drawing in this frame.
					oldbuffer = device.DepthStencilBuffer;
					device.DepthStencilBuffer = dbuffer;

					// The swirl flag later hides the score layer, the UI and the foreground. It
					// needs a visible pause overlay, a negative pause menu column, three evil
					// weapons, and the menu animation counter modulo 5 below pausepercent times 5.
					// At pausepercent 1 every counter value passes; at 0.4 only remainders below 2
					// pass, so the effect flickers on and off while the overlay fades.
					bool swirlEffect = false;
					if (pausepercent > 0 && pause.menux < 0 && player.GetNumEvilWeapons() == 3 && pause.menuanim % 5 < pausepercent * 5)
						swirlEffect = true;

					// Vertical shake offset in pixels, added to every blit of maintarget onto the
					// back buffer below. It stays 0 while paused, so a paused frame does not
					// jitter.
					int groundshakenum = 0;
					if (groundshake > 0 && !paused)
						groundshakenum = GetGroundShake();

					// The empty array only gives the variable a value. Every read of its elements
					// happens after DrawEnemies has replaced it, inside the same block that skips
					// the mission start screen.
					bool[] queuedenemydraws = new bool[] { };

					//draw loop

					bool drawenemiesontop = false;

					// While the level is being resized, the whole scene build is skipped:
					// background, terrain, player, enemies, particles and weather. The training,
					// lighting, cutscene, UI and final blit steps below still run on whatever
					// maintarget holds.
					if (!levelresizing)
					{ //background
						if (training)
						{
							// The training title is drawn unless the training end cutscene is
							// running with a nonzero ending type.
							if (Training.endingtype == 0 || !Training.gameEndCutscene)
							{
								Training.DrawFluxTitle(device, maintarget, spriteBatch, clouds, clouds2, circle, grid, menuLightningEffect);
							}
						}

						// The pause layer is drawn only while the pause overlay is at least partly
						// shown, the menus are visible and no replay is playing.
						if (pausepercent > 0 && !menuinvisible && !input.isReplay)
						{
							PauseDrawLoop();
						}

						// A screenshot request hides the menus unless a weapon grid, the
						// achievements view or pause submenu 2 is open. With menuinvisible set,
						// the screen-effect blit below draws maintarget in black and the pause
						// menu panel is skipped.
						if (takescreenshot)
						{
							menuinvisible = true;
							if (weapongridboki.active || weapongridsavant.active || achievements.active || PauseMenu.submenu == 2)
							{
								menuinvisible = false;
							}
						}

						// The hixant fade minus the silhouette fade; for example, 0.6 and 0.2 give
						// 0.4. It is zero during the mission start screen. The same value goes to
						// every enemy, invincibility and 3D shader, and to the aekros ring effect
						// when it exists, so all of them fade together.
						float hixantpercent2 = hixantpercent - silhouettepercent;
						if (missionStartScreen != null && !missionStartScreen.IsDone())
							hixantpercent2 = 0;

						enemyEffect.Parameters["hixantpercent"].SetValue(hixantpercent2);
						enemyEffectNoRandom.Parameters["hixantpercent"].SetValue(hixantpercent2);
						enemyEffectD.Parameters["hixantpercent"].SetValue(hixantpercent2);
						enemyEffectH.Parameters["hixantpercent"].SetValue(hixantpercent2);
						enemyEffectF.Parameters["hixantpercent"].SetValue(hixantpercent2);
						enemyEffectS.Parameters["hixantpercent"].SetValue(hixantpercent2);
						invincEffectEnemy.Parameters["hixantpercent"].SetValue(hixantpercent2);
						invincEffect.Parameters["hixantpercent"].SetValue(hixantpercent2);

						effect3d.Parameters["hixantPercent"].SetValue(hixantpercent2);
						if (player.aekrosringeffect != null)
							player.aekrosringeffect.Parameters["hixantpercent"].SetValue(hixantpercent2);

						// Set when the Aekros cutscene master has drawn its own space background
						// into maintarget. In that case the regular background, lighting,
						// distortion, terrain and overlay chain below is skipped, and maintarget
						// is only made current again.
						bool drawnBackground = false;
						if (CutsceneMaster is Aekros)
						{
							//Draw infinite universe background
							device.SetRenderTarget(0, maintarget);
							drawnBackground = ((Aekros)CutsceneMaster).DrawSpaceBackground(spriteBatch, enemytexture, shotgraphics, cameramatrix, false);
						}

						// Once the aekros super's background percent is exactly 1, the regular
						// background chain is also skipped and only the render target is reset.
						if (player.aekrossuper == null || player.aekrossuper.bgpercent != 1)
						{
							if (!drawnBackground)
							{
								if (!bigtransitionactive)
									DrawBackground();

								//Water reflect background effect
								{
									// When the water line is above the bottom of the play area,
									// two strips of the mirrored gradient, one red and one green,
									// are tiled into watertarget, each scrolled by its own wave
									// offset. Taking the modulo of half the screen width and then
									// subtracting half the width puts the first tile's start at or
									// left of x = 0, for negative as well as positive offsets.
									// Water particles are then added on top.
									if (waterlevel < playheight)
									{
										device.SetRenderTarget(0, watertarget);
										device.Clear(ClearOptions.Target, Color.Black, 1, 0);
										spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
										TileImage(gradientmirror, new Vector2((camera + waterwave1) % (screenwidth / 2) - screenwidth / 2, -1), new Vector2(screenwidth / 2, 3), null, new Color(30, 0, 0), 4, 1, true);
										TileImage(gradientmirror, new Vector2((camera + waterwave2) % (screenwidth / 2) - screenwidth / 2, -1), new Vector2(screenwidth / 2, 3), null, new Color(0, 30, 0), 4, 1, true);
										spriteBatch.End();
										spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
										DrawParticles(spriteBatch, particleswater);
										spriteBatch.End();
									}
								}

								//Distort background
								{
									// The distort target collects what should bend the background.
									// That is the faded insane background while the terrain fades,
									// plus distort particles and the player shield outside the
									// mission start. It is cleared to black so empty areas add no
									// distortion. Begin comes before SetRenderTarget here; with
									// Deferred sorting the sprites are sent at End, once
									// distorttarget is current.
									spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Texture, SaveStateMode.None, cameramatrix);

									device.SetRenderTarget(0, distorttarget);
									device.Clear(ClearOptions.Target, Color.Black, 1, 0);

									//Draw insane background
									if (terrainfadepercent != 1)
										TileImage(bgdistorttexture[4], new Vector2((int)camera2 % screenwidth - screenwidth, cameray % screenheight - screenheight),
											new Vector2(screenwidth / 2, screenheight), new Rectangle(0, 0, 256, 256), new Color(1, 1, 0, (1f - Math.Abs(terrainfadepercent))), 4, 3);

									//Distort background
									if (!missionStartEffect)
									{
										DrawParticles(spriteBatch, particlesdistort, false);
										DrawPlayerShieldDistort();
									}

									spriteBatch.End();
								}

								//Add light effects
								if (hasLighting)
								{
									// The light target is cleared to a flat value, and dark
									// cavelight sprites are painted over it. At the end of the
									// frame it is subtracted from the scene. Bright areas of this
									// target therefore darken the screen, while the dark sprites
									// leave lit areas around the player and the crystals.
									device.SetRenderTarget(0, lighttarget);

									//Re-load lighting is cavelight doesn't exist (for mod users)
									if (hasLighting && cavelight == null)
										LoadTerrainGraphics();

									if (hasLighting && cavelight != null)
									{
										// Rotation angle that makes one full turn every 500
										// frames; frame 250 gives pi. Sprites use +flip or -flip,
										// so paired light layers spin against each other.
										float flip = (int)(totalframes % 500) * pi * 2 / 500;

										if (CutsceneMaster is FortressVirs)
										{
											device.Clear(ClearOptions.Target, Color.White, 1, 0);
											spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Texture, SaveStateMode.None, cameramatrix);
											spriteBatch.Draw(cavelight, player.positioncenter(), null, new Color(0f, 0f, 0f, .5f), -flip, Vector2.One * 128, 3.5f, SpriteEffects.None, 0);
											// The Ugly graphics mode skips the second light
											// sprite to save fill rate. The same rule is used
											// throughout this method.
											if (GetGraphicMode() != GraphicMode.Ugly)
												spriteBatch.Draw(cavelight, player.positioncenter(), null, new Color(0f, 0f, 0f, .5f), -flip, Vector2.One * 128, 2.8f, SpriteEffects.None, 0);

											// Each FortressVirs crystal gets its own pair of
											// lights. Their alpha is scaled by one minus the
											// shatter percent, so a fully shattered crystal
											// (shatterpercent 1) draws them fully transparent.
											for (int i = 0; i < enemies.Count(); i++)
												if (enemies[i] is FortressVirsCrystal)
												{
													float shatpercent = (1 - ((FortressVirsCrystal)enemies[i]).shatterpercent);
													spriteBatch.Draw(cavelight, enemies[i].position, null, new Color(0f, 0f, 0f, .5f * shatpercent), flip, Vector2.One * 128, 2.2f, SpriteEffects.None, 0);
													if (GetGraphicMode() != GraphicMode.Ugly)
														spriteBatch.Draw(cavelight, enemies[i].position, null, new Color(0f, 1f, 1f, shatpercent), -flip, Vector2.One * 128, 2.5f, SpriteEffects.FlipHorizontally, 0);
												}
											spriteBatch.End();
										}
										else if (Training.active && Training.gameEndCutscene)
										{
											// In the training end cutscene the player light stays
											// on until fadeoutpercent reaches 1.5. After that the
											// target is cleared to black, which subtracts nothing,
											// so the lighting stops darkening the screen.
											if (Training.fadeoutpercent < 1.5f)
											{
												device.Clear(ClearOptions.Target, Color.White, 1, 0);
												spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Texture, SaveStateMode.None, cameramatrix);
												spriteBatch.Draw(cavelight, player.positioncenter(), null, new Color(0f, 0f, 0f, .5f), -flip, Vector2.One * 128, 3.5f, SpriteEffects.None, 0);
												spriteBatch.Draw(cavelight, player.positioncenter(), null, new Color(0f, 0f, 0f, .9f), -flip, Vector2.One * 128, 2.8f, SpriteEffects.None, 0);
												spriteBatch.End();
											}
											else
											{
												device.Clear(ClearOptions.Target, Color.Black, 1, 0);
											}
										}
										else
										{
											// Because this target is subtracted, a higher
											// brightness value darkens the scene more. In the
											// level matched as Unstoppable it starts at 1 minus
											// the first music fade percent; a fade of 0.25 gives
											// 0.75. The DarkAtBottom branch below replaces
											// whatever value was set here.
											float brightness = 1f;

											if (IsLevel(mission, "Unstoppable"))
												brightness = 1f - musicfadepercent[0];

											// The darkening follows the camera height. max is the
											// play height minus the visible height, raised in
											// steps of 10 until it reaches at least 450, with
											// extra growing by 5 each step. Example: play height
											// 1200, screen 600, zoom 1 gives max 600 and no steps,
											// so cameray 300 gives 0.5. If max started at 400,
											// five steps make it 450 with extra 25, and cameray 0
											// gives about 0.056.
											if (bg.lightingtype == LightingType.DarkAtBottom)
											{
												//Less light at bottom

												//first calculate how far down the player is
												float max = playheight - screenheight / camerazoom;
												float extra = 0;
												while (max < 450)
												{
													max += 10;
													extra += 5;
												}
												brightness = MathHelper.Clamp((cameray + extra) / max, 0, 1);
											}
											else if (bg.lightingtype == LightingType.Medium)
												brightness *= 0.4f;

											// Every branch is then scaled by 1 minus
											// |hixantpercent| and, outside missions while a boss
											// health bar is shown, by a further 0.4. Example:
											// Medium gives 0.4, a hixant fade of 0.5 halves it to
											// 0.2, and a boss bar leaves 0.08.
											brightness *= (1f - Math.Abs(hixantpercent));

											if (gamemode != GameMode.Mission && Enemy.healthbardisplay[0] != null)
											{
												brightness *= 0.4f;
											}

											device.Clear(ClearOptions.Target, new Color(brightness, brightness, brightness, 1), 1, 0);

											//don't overdraw if lighting is maxxed
											if (brightness > 0)
											{
												// A brightness of 0 clears the target to black,
												// which subtracts nothing, so the sprite pass is not
												// needed.
												spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Texture, SaveStateMode.None, cameramatrix);
												spriteBatch.Draw(cavelight, player.positioncenter(), null, new Color(0f, 0f, 0f, 1), flip, Vector2.One * 128, 2.5f, SpriteEffects.None, 0);
												if (GetGraphicMode() != GraphicMode.Ugly)
													spriteBatch.Draw(cavelight, player.positioncenter(), null, new Color(1f, 1, 0f, brightness), -flip, Vector2.One * 128, 2.8f, SpriteEffects.FlipHorizontally, 0);
												spriteBatch.End();
											}
										}
									}
								}

								//draw background
								device.SetRenderTarget(0, maintarget);
								// From here the drawing goes back into maintarget. The alt-color
								// batch uses cameramatrix, so the color particles and the player
								// shield color follow the camera.
								DrawBackgroundBack();

								//Alt-color symbols use this
								spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
								if (!missionStartEffect && !bigtransitionactive)
								{
									DrawParticles(spriteBatch, particlescolor);
									DrawPlayerShieldColor();
								}
								spriteBatch.End();

								if (bigtransitionactive)
								{
									//during big transition, things don't get drawn, so instead just draw a solid screen of color

									spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
									// During the big transition the background shaders are
									// replaced by one full-screen rectangle. A Lerp toward black
									// with amount 0 returns bg.bgcolor2 unchanged.
									spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), Color.Lerp(bg.bgcolor2, Color.Black, 0));
									spriteBatch.End();
								}
								else
								{
									// Double-curve backgrounds go through the corridor shader
									// instead of the distort shader, except in Ugly mode, where
									// they take the flat path below.
									if (bg.BGCurve() == BackgroundCurveType.Double && GetGraphicMode() != GraphicMode.Ugly)
									{
										// The corridor shader bends bgtarget, here with scale 5,
										// no curve and no alpha target. uvoffset and uvmultiply
										// come from camerazoom. At zoom 1 they are (1, 1 − sin 0)
										// = (1, 1) and 1. At zoom 0.5 they are about (0.5, 0.293)
										// and 2.
										device.Clear(ClearOptions.Target, Color.Black, 1, 0);

										bgcorridorfx.Parameters["scalepercent"].SetValue(5);
										bgcorridorfx.Parameters["alphatarget"].SetValue(0);
										bgcorridorfx.Parameters["curvepercent"].SetValue(0);
										bgcorridorfx.Parameters["uvoffset"].SetValue(new Vector2(camerazoom, 1 - (float)Math.Sin((1 - camerazoom) * pi / 2)));
										bgcorridorfx.Parameters["uvmultiply"].SetValue(1f / camerazoom);

										// World y of the visible center. At zoom 0.5 on a
										// 600-pixel screen, that is cameray + 600.
										float cy = cameray + screenheight / camerazoom / 2;

										if (inDatabase)
										{
											bgcorridorfx.Parameters["ypivot"].SetValue(0.5f);
										}
										else if (playheight == screenheight)
										{
											bgcorridorfx.Parameters["ypivot"].SetValue(0.5f);
										}
										else
										{
											// The pivot is the camera center's distance from the
											// middle of the play area in 600-pixel units, clamped
											// to ±1. It is blended toward sin(pivot·π/2) by its
											// own size and then mapped to 0.5 − pivot·0.4.
											// Example: 300 pixels below the middle gives 0.5; sin
											// gives 0.707; the Lerp gives 0.604, so ypivot ≈
											// 0.259. The extremes give 0.1 and 0.9.
											float pivot = (cy - playheight / 2) / 600f;
											pivot = MathHelper.Clamp(pivot, -1, 1);
											float pivot2 = (float)Math.Sin(pivot * pi / 2);
											pivot = MathHelper.Lerp(pivot, pivot2, Math.Abs(pivot));
											bgcorridorfx.Parameters["ypivot"].SetValue(0.5f - pivot * 0.4f);
										}

										spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

										bgcorridorfx.Begin();
										bgcorridorfx.CurrentTechnique.Passes[0].Begin();
										// In the database the 800×600 source is stretched to the
										// full play height. Otherwise it is drawn one to one.
										if (inDatabase)
											spriteBatch.Draw(bgtarget.GetTexture(), new Rectangle(0, 0, 800, playheight),
												new Rectangle(0, 0, 800, 600), Color.White);
										else
											spriteBatch.Draw(bgtarget.GetTexture(), new Rectangle(0, 0, 800, 600),
												 new Rectangle(0, 0, 800, 600),
												 Color.White);
										bgcorridorfx.CurrentTechnique.Passes[0].End();
										bgcorridorfx.End();
										spriteBatch.End();

										// BgEffectsLayer is called from this double-curve path,
										// from the planet path or for flat sky and shadow
										// backgrounds. The curve types exclude one another, so it
										// runs at most once per frame.
										BgEffectsLayer();
									}
									else
									{
										// In every mode except Ugly, the distort shader bends
										// bgtarget. It reads distorttarget bound in texture slot
										// 3, with a scale of 1.8 times GetBGCurve of the curve
										// type. Ugly mode draws bgtarget straight. Slot 3 is
										// unbound afterwards, so the distortion texture is not
										// left bound for later passes.
										spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

										//Distort effect for curvy backgrounds
										if (GetGraphicMode() != GraphicMode.Ugly)
										{
											distortEffect.Parameters["scalepercent"].SetValue(1.8f * GetBGCurve(bg.BGCurve()));
											device.Textures[3] = distorttarget.GetTexture();

											distortEffect.Begin();
											distortEffect.CurrentTechnique.Passes[0].Begin();
										}

										spriteBatch.Draw(bgtarget.GetTexture(), Vector2.Zero, Color.White);

										if (GetGraphicMode() != GraphicMode.Ugly)
										{
											distortEffect.CurrentTechnique.Passes[0].End();
											distortEffect.End();
										}

										spriteBatch.End();

										device.Textures[3] = null;
									}
								}

								if (bg.BGCurve() == BackgroundCurveType.Planet)
								{
									//Bottom gradient above planet

									Color gco = new Color(1 - bg.bgcolor2.R / 255f, 1 - bg.bgcolor2.G / 255f, 1 - bg.bgcolor2.B / 255f);

									// gco is the inverse of bg.bgcolor2; (200, 100, 0) gives about
									// (55, 155, 255). The Lerp toward transparent black at 0.5
									// halves both its color and its alpha for this strip.
									spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
									spriteBatch.Draw(whitepixel, new Rectangle(0, 450, 800, 100), new Rectangle(0, 0, 1, 1024), Color.Lerp(gco, Color.TransparentBlack, 0.5f), 0, Vector2.Zero, SpriteEffects.None, 0);
									spriteBatch.End();

									// For planets the corridor shader runs with its curve on,
									// scale 20, alpha target 1 and a fixed pivot of 0.5. It draws
									// the lower half of bgtarget (source y 300 to 600) into a
									// 250-pixel strip starting at y 450.
									bgcorridorfx.Parameters["scalepercent"].SetValue(20);
									bgcorridorfx.Parameters["alphatarget"].SetValue(1);
									bgcorridorfx.Parameters["curvepercent"].SetValue(1);
									bgcorridorfx.Parameters["uvoffset"].SetValue(new Vector2(camerazoom, 1 - (float)Math.Sin((1 - camerazoom) * pi / 2)));
									bgcorridorfx.Parameters["uvmultiply"].SetValue(1f / camerazoom);
									bgcorridorfx.Parameters["ypivot"].SetValue(0.5f);

									spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

									bgcorridorfx.Begin();
									bgcorridorfx.CurrentTechnique.Passes[0].Begin();
									spriteBatch.Draw(bgtarget.GetTexture(), new Rectangle(0, 450, 800, 250),
										new Rectangle(0, 300, 800, 300), Color.White);
									bgcorridorfx.CurrentTechnique.Passes[0].End();
									bgcorridorfx.End();
									spriteBatch.End();

									//Bottom/Middle gradient above planet

									spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);

									// The inverse color is lightened 30% toward white for the
									// additive gradient from y 450. The second, vertically flipped
									// gradient covers y 250 to 450 in bgcolor2, lightened 20%.
									gco = Color.Lerp(gco, Color.White, 0.3f);

									spriteBatch.Draw(gradient, new Rectangle(0, 450, 800, 100), new Rectangle(0, 0, 1, 1024), new Color(gco, 0.9f), 0, Vector2.Zero, SpriteEffects.None, 0);
									spriteBatch.Draw(gradient, new Rectangle(0, 250, 800, 200), new Rectangle(0, 0, 1, 1024), Color.Lerp(bg.bgcolor2, Color.White, 0.20f), 0, Vector2.Zero, SpriteEffects.FlipVertically, 0);

									spriteBatch.End();

									BgEffectsLayer();
								}

								if ((bg.backgroundType == BackgroundType.Sky || bg.backgroundType == BackgroundType.Shadow)
									&& (bg.BGCurve() != BackgroundCurveType.Planet && bg.BGCurve() != BackgroundCurveType.Double))
								{
									BgEffectsLayer();
								}

								DrawBackgroundFront();

								//draw black hole
								spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
								// Timeshifts are drawn here, before the terrain, unless the
								// mission start is showing. They are drawn again after the terrain
								// pass further down.
								if (!missionStartEffect)
									foreach (Timeshift t in timeshifts)
										t.Draw(spriteBatch);
								spriteBatch.End();

								if (terrainfadepercent != 1)
								{
									spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

									// Wrap addressing lets the noise source rectangles below run
									// past the texture edges. These sampler settings are not reset
									// afterwards in this method.
									device.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
									device.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
									// Noise alpha is the square of 1 minus |terrainfadepercent|: a
									// fade of 0.5 gives 0.25, and a fully faded terrain gives
									// none.
									float noisepercent = 1f - Math.Abs(terrainfadepercent);
									noisepercent *= noisepercent;

									// The seed uses integer division, so seven consecutive whole
									// backgroundscroll values share one seed. The random noise
									// offsets therefore jump only once per seven units of scroll,
									// rather than every frame.
									Random seededrandom = new Random((int)backgroundscroll / 7);

									float colorcomp = 0.5f;

									if (graphicmode == GraphicMode.Simple)
										colorcomp = 0.4f;
									if (graphicmode == GraphicMode.Ugly)
										colorcomp = 0.2f;

									if (inDatabase)
										colorcomp = 0.2f;

									colorcomp = 0;

									spriteBatch.Draw(noisebig, new Rectangle(0, 0, screenwidth, screenheight), new Rectangle(seededrandom.Next(0, 256) - camera / 4, seededrandom.Next(0, 256), screenwidth, screenheight)
									   , new Color(colorcomp, colorcomp, colorcomp, noisepercent));
									spriteBatch.Draw(noisebig, new Rectangle(0, 0, screenwidth, screenheight), new Rectangle(seededrandom.Next(0, 256) - camera / 2, seededrandom.Next(0, 256), screenwidth / 2, screenheight / 2),
									  new Color(colorcomp, colorcomp, colorcomp, noisepercent / 2));

									spriteBatch.End();
								}

								if (waterlevel < playheight)
								{
									// During the mission start, the water or lava area gets a flat
									// additive tint instead of the water shader, plus a 2-pixel
									// surface line lightened halfway to white. Unflipped water is
									// tinted from waterlevel down to the play height; flipped
									// water is tinted from 0 down to waterlevel.
									if (missionStartEffect)
									{
										Color wbg;

										if (waterIsLava)
										{
											if (bg.lavacolor == 1)
												wbg = new Color(50, 200, 50);
											else
												wbg = new Color(150, 30, 30);
										}
										else
										{
											if (bg.watercolor == 2)
												wbg = new Color(50, 20, 20);
											else if (bg.watercolor == 1)
												wbg = new Color(50, 50, 50);
											else
												wbg = new Color(30, 50, 50);
										}

										spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
										if (!IsWaterFlippedVertically())
										{
											spriteBatch.Draw(whitepixel, new Rectangle(0, (int)waterlevel, screenwidth, playheight - (int)waterlevel), wbg);
										}
										else
										{
											spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, (int)waterlevel), wbg);
										}
										spriteBatch.Draw(whitepixel, new Rectangle(0, (int)waterlevel, screenwidth, 2), Color.Lerp(wbg, Color.White, 0.5f));
										spriteBatch.End();

									}
								}

								DrawGirders();

								enemyEffectD.Parameters["alpha"].SetValue(1);
								enemyEffectS.Parameters["alpha"].SetValue(1);
								enemyEffectF.Parameters["alpha"].SetValue(1);
								if (player.alive && player.superpowerpercent > 0 && !bigtransitionactive && !Cheats.Active(Cheat.Ninja))
								{
									// The superpower halo alpha scales with its percent, is
									// reduced in Simple and Ugly modes, and is boosted four
									// times by the Particles cheat.
									float alpha2 = .2f * player.superpowerpercent;
									// For example, a superpower percent of 1 in Ugly mode with the
									// Particles cheat gives 0.2 × 0.25 × 4 = 0.2.
									if (GetGraphicMode() == GraphicMode.Simple)
										alpha2 *= .5f;
									if (GetGraphicMode() == GraphicMode.Ugly)
										alpha2 *= .25f;
									if (Cheats.Active(Cheat.Particles))
										alpha2 *= 4f;

									enemyEffectH.Parameters["alpha"].SetValue(alpha2);
									spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
									enemyEffectH.Begin();
									enemyEffectH.CurrentTechnique.Passes[0].Begin();

									// The two rainbow halos counter-rotate by invincanim·π/2.
									// Their scales swing between 1 and 2 in opposite phase, at a
									// rate set by totalframes/20.
									spriteBatch.Draw(superrainbow, player.positioncenter(), null, HSV(player.invincanim, 1, 1, 1), player.invincanim * pi / 2, Vector2.One * 256, 1.5f + (float)Math.Sin((float)totalframes / 20) / 2, SpriteEffects.None, 0);
									spriteBatch.Draw(superrainbow, player.positioncenter(), null, HSV(player.invincanim + .75f, 1, 1, 1), player.invincanim * -pi / 2, Vector2.One * 256, 1.5f - (float)Math.Sin((float)totalframes / 20) / 2, SpriteEffects.None, 0);

									enemyEffectH.CurrentTechnique.Passes[0].End();
									enemyEffectH.End();
									spriteBatch.End();
								}
								else if (player.GetNumEvilWeapons() == 3)
								{
									spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
									// The loop starts at the fractional part of invincanim·3
									// divided by 3 (0 to 0.333) and steps by 0.33. That gives
									// three rings, or four when the start is below 0.01. Example:
									// invincanim 0.5 gives i = 0.167, 0.497, 0.827. Alpha grows
									// with i while scale falls from 3 toward 0, so the rings
									// contract as invincanim rises.
									for (float i = player.invincanim * 3 % 1 / 3; i < 1; i += 0.33f)
										spriteBatch.Draw(superrainbow, player.positioncenter(), null, new Color(1, 0, 0, 0.5f * i), i * i * i * 3, Vector2.One * 256, (1 - i) * 3, SpriteEffects.None, 0);
									spriteBatch.End();
								}
								else if (player.GetNumHolyWeapons() == 3 || player.allaekrosrings)
								{
									//Draw blurry sky-colored rings

									spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);

									// The first disc is subtracted from the scene, darkening a
									// circle around the player. BlendFunction stays
									// ReverseSubtract until it is set back, so it is returned to
									// Add before the colored rings; otherwise they would subtract
									// too.
									device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
									spriteBatch.Draw(particlegraphics, player.positioncenter(), new Rectangle(257, 1, 62, 62), new Color(1, 1, 1, .4f), 0, Vector2.One * 31, 4, SpriteEffects.None, 0);

									spriteBatch.End();

									//Draw colored areas

									device.RenderState.BlendFunction = BlendFunction.Add;
									spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);

									for (float i = player.invincanim * 3 % 1 / 3; i < 1; i += 0.33f)
									{
										spriteBatch.Draw(particlegraphics, player.positioncenter(), new Rectangle(213, 257, 254, 254), new Color(player.color3, .3f * (1 - i)), i * i * 3, Vector2.One * 127, i * 2, SpriteEffects.None, 0);
										spriteBatch.Draw(particlegraphics, player.positioncenter(), new Rectangle(213, 257, 254, 254), new Color(player.color3, .3f * (1 - i)), i * i * -2, Vector2.One * 127, i * 2, SpriteEffects.None, 0);
									}
									spriteBatch.End();
								}

								// enemyEffectH's alpha is set back to 1 after the halo used it, so
								// the hue-change enemy pass later in the frame draws opaque.
								enemyEffectH.Parameters["alpha"].SetValue(1);

								if (waterIsLava && !missionStartEffect)
								{
									// Lava gets a layer here, behind the background entities and
									// terrain, with alpha 0.3 scaled by the hixant and silhouette
									// fades. The water pass after the final blit also draws when
									// waterIsLava is set.
									DrawWater(0, new Color(1f, 1f, 1f, .3f * (1 - Math.Abs(hixantpercent)) * (1f - silhouettepercent)), .5f, 0, .5f, true, groundshakenum);
								}

								//draw the background entities
								if (Cutscene.currentScene != "AekrosExplode")
									DrawEnemiesInBackground();

								// A negative groundtexnum means no terrain layer, and the Exgal
								// scene hides it too. Slot 1 gets the color map (the chess variant
								// for groundtexnum 8), and slots 2 and 3 get the ground and top
								// textures. The matrix applies only the zoom; the camera offset is
								// applied by hand through the normalized positions below.
								if (bg.groundtexnum >= 0 && Cutscene.currentScene != "Exgal")
								{
									spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, Matrix.CreateScale(camerazoom));

									//draw terrain with galaxy pictures
									Texture2D colorMap;
									if (bg.groundtexnum == 8)
										colorMap = groundcolormapchess;
									else
										colorMap = groundcolormap;
									device.Textures[1] = colorMap;
									device.Textures[2] = groundtexture[bg.groundtexnum];
									device.Textures[3] = groundtexturetop[bg.groundtexnum];

									Color g2c;
									// g2c tints every terrain tile, with alpha from circuitanim.
									// At contrast 1 it is circuitcolor; otherwise it is a Lerp
									// from circuitcolor2 toward circuitcolor by the contrast. The
									// mission start and shadow backgrounds override it below.
									if (GetContrast() == 1)
										g2c = new Color(bg.circuitcolor, circuitanim);
									else
										g2c = new Color(Color.Lerp(bg.circuitcolor2, bg.circuitcolor, GetContrast()), circuitanim);

									// The mission start draws the terrain through
									// missionStartEffect, tinted magenta in endless mode, red in
									// hard mode and green otherwise. The circuit shaders are not
									// begun in this case.
									if (missionStartEffect)
									{
										this.missionStartEffect.Begin();
										this.missionStartEffect.CurrentTechnique.Passes[0].Begin();

										if (gamemode == GameMode.Endless)
											g2c = new Color(255, 50, 255);
										else if (hardmode)
											g2c = new Color(255, 50, 50);
										else
											g2c = new Color(50, 255, 50);
									}
									else
									{
										// The shader contrast sits halfway between GetContrast and
										// 1, with a floor of 0.75. A contrast of 0.2 gives 0.6,
										// raised to 0.75; 0.8 gives 0.9.
										float contrast = MathHelper.Lerp(GetContrast(), 1, 0.5f);
										if (contrast < 0.75f)
											contrast = 0.75f;
										circuitEffect.Parameters["contrast"].SetValue(contrast);
										// fadepercent = (5·|f| − 4)·|f|. That gives 1 at f = 1,
										// 0.45 at 0.9 and 0 at 0.8, and it turns negative below
										// 0.8 (−0.75 at 0.5). The shader fade therefore ramps up
										// only over the last fifth of the terrain fade.
										circuitEffect.Parameters["fadepercent"].SetValue((Math.Abs(terrainfadepercent) * 5 - 4) * Math.Abs(terrainfadepercent));
										circuitEffect.Parameters["cameraoffset"].SetValue((float)camera / (float)screenwidth);
										circuitEffect.Parameters["mincolor"].SetValue(groundmincolor[bg.groundtexnum]);
										circuitEffect.Parameters["borderanim"].SetValue(circuitanim2);
										// Screen size divided by color map size; for a 1024×1024
										// map this is (0.78125, 0.5859375).
										circuitEffect.Parameters["colordistsize"].SetValue(new Vector2((float)800 / colorMap.Width, (float)600 / colorMap.Height));
										circuitEffect.Parameters["color2"].SetValue((bg.backgroundType == BackgroundType.Shadow) ? Vector3.Zero :
											((GetContrast() == 1) ? bg.circuitcolor2.ToVector3() : Color.Lerp(bg.circuitcolor, bg.circuitcolor2, GetContrast()).ToVector3()));

										circuitEffectUgly.Parameters["contrast"].SetValue(contrast);
										circuitEffectUgly.Parameters["fadepercent"].SetValue((Math.Abs(terrainfadepercent) * 5 - 4) * Math.Abs(terrainfadepercent));
										circuitEffectUgly.Parameters["cameraoffset"].SetValue((float)camera / (float)screenwidth);
										circuitEffectUgly.Parameters["colordistsize"].SetValue(new Vector2((float)800 / colorMap.Width, (float)600 / colorMap.Height));

										if (bg.groundtexnum == 6)
										{
											//colormult reversed for sketch pictures
											circuitEffectUgly.Parameters["colormult"].SetValue(2);
											circuitEffectUgly.Parameters["coloradd"].SetValue(0);
										}
										else
										{
											circuitEffectUgly.Parameters["colormult"].SetValue(groundcolormult[bg.groundtexnum]);
											circuitEffectUgly.Parameters["coloradd"].SetValue(groundcoloradd[bg.groundtexnum]);
										}
										circuitEffectUgly.Parameters["color2"].SetValue((bg.backgroundType == BackgroundType.Shadow) ? Vector3.Zero :
											((GetContrast() == 1) ? bg.circuitcolor2.ToVector3() : Color.Lerp(bg.circuitcolor, bg.circuitcolor2, GetContrast()).ToVector3()));

										// The effect begun here must be the same one ended after
										// the tile loop and in the lava row switch. All three
										// places pick it with the same Ugly-mode test.
										if (GetGraphicMode() != GraphicMode.Ugly)
										{
											circuitEffect.Begin();
											circuitEffect.CurrentTechnique.Passes[0].Begin();
										}
										else
										{
											circuitEffectUgly.Begin();
											circuitEffectUgly.CurrentTechnique.Passes[0].Begin();
										}
									}

									if (bg.backgroundType == BackgroundType.Shadow)
										g2c = Color.Black;

									// The camera is turned into non-negative world offsets by
									// adding the play width or height until the value is no longer
									// negative; camera 1000 with play width 2400 gives 1400. This
									// needs positive playwidth and playheight, or the loops do not
									// end.
									int normalizedscreenx = -camera;
									while (normalizedscreenx < 0)
										normalizedscreenx += playwidth;
									int normalizedscreeny = cameray;
									while (normalizedscreeny < 0)
										normalizedscreeny += playheight;

									// Visible area in world pixels: at zoom 0.5, an 800×600 screen
									// covers 1600×1200.
									int screenxend = (int)(screenwidth / camerazoom);
									int screenyend = (int)(screenheight / camerazoom);

									int psdrawnum = 0;

									// Each terrain tile is one screen in size. Rows and columns
									// run from offset / screen size up to, but not including, that
									// start plus ceil(visible / screen) + 1. Example: x offset
									// 1400 on an 800-wide screen at zoom 1 gives columns 1 and 2,
									// with tile 1 at x −600 and tile 2 at x 200.
									int screenxstart = normalizedscreenx / screenwidth;
									int screenystart = normalizedscreeny / screenheight;
									int screenxend2 = screenxstart + (int)Math.Ceiling((float)screenxend / screenwidth) + 1;
									int screenyend2 = screenystart + (int)Math.Ceiling((float)screenyend / screenheight) + 1;
									// Parity of the first row; the +200 keeps the modulo
									// non-negative for rows down to −200. In lava terrain
									// (groundtexnum 8), every row whose parity differs from the
									// current one triggers a color swap.
									int borderswitch = (screenystart + 200) % 2;//for border flicker in a lava level
									for (int y = screenystart; y < screenyend2; y++)
										for (int x = screenxstart; x < screenxend2; x++)
										{
											//flicker between white and black borders for lava levels
											//change color2 to reflect current lava color
											if (bg.groundtexnum == 8 && (y + 200) % 2 != borderswitch && !missionStartEffect && bg.backgroundType != BackgroundType.Shadow)
											{
												// With Deferred sorting, queued tiles are drawn at
												// End. The batch and shader are therefore ended
												// first, so the tiles already queued keep the old
												// colors. color2 and g2c are then swapped between
												// the two circuit colors before everything is begun
												// again. The guard rules out the mission start, so
												// the effect being ended is the circuit shader begun
												// above.
												borderswitch = (y + 200) % 2;

												Effect sfx;
												if (GetGraphicMode() != GraphicMode.Ugly)
													sfx = circuitEffect;
												else
													sfx = circuitEffectUgly;

												sfx.CurrentTechnique.Passes[0].End();
												sfx.End();
												spriteBatch.End();

												if (borderswitch == 1)
												{
													if (GetContrast() == 1)
														sfx.Parameters["color2"].SetValue(bg.circuitcolor.ToVector3());
													else
														sfx.Parameters["color2"].SetValue(Color.Lerp(bg.circuitcolor2, bg.circuitcolor, GetContrast()).ToVector3());

													if (GetContrast() == 1)
														g2c = new Color(bg.circuitcolor2, circuitanim);
													else
														g2c = new Color(Color.Lerp(bg.circuitcolor, bg.circuitcolor2, GetContrast()), circuitanim);
												}
												else
												{
													if (GetContrast() == 1)
														sfx.Parameters["color2"].SetValue(bg.circuitcolor2.ToVector3());
													else
														sfx.Parameters["color2"].SetValue(Color.Lerp(bg.circuitcolor, bg.circuitcolor2, GetContrast()).ToVector3());

													if (GetContrast() == 1)
														g2c = new Color(bg.circuitcolor, circuitanim);
													else
														g2c = new Color(Color.Lerp(bg.circuitcolor2, bg.circuitcolor, GetContrast()), circuitanim);
												}

												spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, Matrix.CreateScale(camerazoom));
												sfx.Begin();
												sfx.CurrentTechnique.Passes[0].Begin();
											}

											int iposx = x * screenwidth;
											int iposy = y * screenheight;

											int drawposx = iposx - normalizedscreenx;
											int drawposy = iposy - normalizedscreeny;
											//cull offscreen terrain
											if (drawposx > -screenwidth && drawposx < screenxend && drawposy > -screenheight && drawposy < screenyend)
											{
												// The terrain image grid repeats, with the column
												// and row wrapped by the number of images in each
												// direction.
												int pgx = (x) % numterraingraphics;
												int pgy = (y) % numterraingraphicsy;

												// Tiles that straddle the screen edge are clipped in
												// both source and destination. Tile 1 from the
												// example at x −600 draws source columns 600 to 800
												// at x 0 to 200. Tile 2 at x 200 is cut from 800 to
												// 600 wide, so it ends at the visible width.
												int x1 = 0;
												int x2 = screenwidth;
												if (drawposx < 0)
												{
													x1 = -drawposx;
													x2 = screenwidth - x1;
													drawposx = 0;
												}
												if (drawposx + x2 > screenxend)
													x2 = screenxend - drawposx;

												int y1 = 0;
												int y2 = screenheight;
												if (drawposy < 0)
												{
													y1 = -drawposy;
													y2 = screenheight - y1;
													drawposy = 0;
												}
												if (drawposy + y2 > screenyend)
													y2 = screenyend - drawposy;
												spriteBatch.Draw(terraingraphics[pgx, pgy], new Rectangle(drawposx, drawposy, x2, y2), new Rectangle(x1, y1, x2, y2), g2c);
												psdrawnum++;
											}
										}

									// Ends whichever effect was begun for the terrain, using the
									// same mission start and Ugly-mode tests as the Begin.
									if (missionStartEffect)
									{
										this.missionStartEffect.CurrentTechnique.Passes[0].End();
										this.missionStartEffect.End();
									}
									else
									{
										if (GetGraphicMode() != GraphicMode.Ugly)
										{
											circuitEffect.CurrentTechnique.Passes[0].End();
											circuitEffect.End();
										}
										else
										{
											circuitEffectUgly.CurrentTechnique.Passes[0].End();
											circuitEffectUgly.End();
										}
									}
									spriteBatch.End();
								}

								device.SetRenderTarget(0, maintarget);

								//terrain-writing special tiles (laser barriers)
								if (!missionStartEffect)
									if (editmode && InHardModeMenu())
									{
										// In the editor's hard-mode menu, hardmode is switched on
										// for this one call and set back to false afterwards.
										hardmode = true;
										DrawSpecialTiles();
										hardmode = false;
									}
									else
										DrawSpecialTiles();

								// Both the null check and the Count check guard this second
								// timeshift draw, which needs no mission-start test.
								if (timeshifts != null && timeshifts.Count() > 0)
								{
									//draw timeshift frames before drawing terrain
									spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
									foreach (Timeshift t in timeshifts)
										t.Draw(spriteBatch);
									spriteBatch.End();
								}

								if (training)
								{
									// The training background samples clouds2 from slot 1 during
									// this call; the slot is cleared afterwards.
									device.Textures[1] = clouds2;

									Training.DrawBG(device, maintarget, spriteBatch, dialoguebox, font, cameramatrix, bokigraphics[player.page], clouds, clouds2, circle, grid, menuLightningEffect);

									device.Textures[1] = null;
								}

								//boki house
								if (Cutscene.inCutscene && Cutscene.currentScene == "Exgal")
								{
									Cutscene.DrawCutscenesBack(spriteBatch, device, dialoguebox, frame, bokigraphics[player.page], bokihouse);
								}

								if (hixantpercent > 0)
								{
									//time transition: burn to black
									spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
									spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(0f, 0f, 0f, hixantpercent));
									spriteBatch.End();
								}
								else if (hixantpercent < 0)
								{
									//time transition: burn to white
									spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
									// In the AekrosExplode scene the negative fade also goes to
									// black instead of white.
									if (Cutscene.currentScene == "AekrosExplode")
										spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(0f, 0f, 0f, -hixantpercent));
									else
										spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(1f, 1f, 1f, -hixantpercent));
									spriteBatch.End();
								}
							}
							else
							{
								device.SetRenderTarget(0, maintarget);
							}
						}
						else
						{
							device.SetRenderTarget(0, maintarget);
						}

						// The aekros super's under layer is drawn before the player, so it sits
						// behind the player and everything after.
						if (player.aekrossuper != null)
							player.aekrossuper.DrawUnder(spriteBatch, shotgraphics, cameramatrix, effect3d);

						//draw player
						if (!missionStartEffect && !editmode)
						{
							// DrawBoki and DrawSavant take a layer index. Layer 0 is drawn here,
							// before the particles. Layer 1 is drawn before or after the enemies
							// depending on drawbelowenemies. Layer 2 is drawn near the end, above
							// the weather.
							if (player is Boki)
							{
								DrawBoki(0);
							}
							else if (player is Savant)
							{
								DrawSavant(0);
							}
						}

						//draw bottom particles
						if (particlesalphaunder.Count() > 0)
						{
							// In this method BeginHixantEffect gets true for every Additive batch
							// and false for every AlphaBlend batch, and each call is closed by
							// EndHixantEffect before spriteBatch.End.
							spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
							BeginHixantEffect(false);
							DrawParticles(spriteBatch, particlesalphaunder);
							EndHixantEffect();
							spriteBatch.End();
						}

						//M3D has an hixant effect
						effect3d.Parameters["hixantPercent"].SetValue(hixantpercent2);

						spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
						BeginHixantEffect(true);
						DrawParticles(spriteBatch, particlesunder);
						DrawParticlesSpecial(0);
						EndHixantEffect();
						spriteBatch.End();

						// The blend function is set back to Add before the 3D particles, so no
						// earlier subtractive setting carries into them.
						device.RenderState.BlendFunction = BlendFunction.Add;
						DrawParticles3D(true);

						spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
						BeginHixantEffect(false);
						if (!missionStartEffect)//item glow effect behind player
							item.Draw(spriteBatch, itemgraphic, shotgraphics);
						EndHixantEffect();
						spriteBatch.End();

						// The pixel trail is skipped in Ugly mode, in the editor and while Orzinav
						// directs a cutscene.
						if (GetGraphicMode() != GraphicMode.Ugly && !editmode && !(CutsceneMaster is Orzinav))
						{
							spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);

							BeginHixantEffect(true);
							float speedZoom = 0.7f;
							if (GetGraphicMode() == GraphicMode.Simple)
								speedZoom *= 0.5f;
							// The trail texture is drawn twice, one screen width apart and shifted
							// by cameramove, so the part pushed off one edge shows on the other.
							// Its alpha is 0.7, or 0.35 in Simple mode.
							spriteBatch.Draw(pixeltrailtarget.GetTexture(), new Rectangle(cameramove, cameray + cameramovey, screenwidth, screenheight), new Color(1, 1, 1, speedZoom));
							spriteBatch.Draw(pixeltrailtarget.GetTexture(), new Rectangle(-screenwidth + cameramove, cameray + cameramovey, screenwidth, screenheight), new Color(1, 1, 1, speedZoom));
							EndHixantEffect();

							spriteBatch.End();

							device.RenderState.BlendFunction = BlendFunction.Add;
						}

						if (!missionStartEffect)
						{
							// Players flagged drawbelowenemies get layer 1 here, under the
							// enemies; the others get it after the shots.
							if (player.drawbelowenemies && !editmode)
							{
								if (player is Boki)
								{
									DrawBoki(1);
								}
								else if (player is Savant)
								{
									DrawSavant(1);
								}
							}

							if (!editmode)
							{
								spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);

								BeginHixantEffect(false);

								foreach (Enemy e in enemies)
								{
									// Any overclocked Hixant seen while drawing the auras sets
									// drawenemiesontop. That later forces the Hixant redraw pass
									// near the end of the frame, even with no hixant fade or boss
									// warning.
									if (e is Hixant && ((Hixant)e).isOverclock)
										drawenemiesontop = true;

									e.DrawAura(spriteBatch, itemgraphic, e.position);
								}

								if (!IsCleanScreenshot() && !Cheats.Active(Cheat.Ninja) && !giftracking)
								{
									// Weapon ids 19–22 and 26–28 show no icon. The icon is drawn
									// only when weapondisplaytime is above −10, and its scale
									// follows how close that time is to 0.
									int per = player.weapon[player.currentweapon];

									//draw icon of current weapon if recently changed
									if (player.weapondisplaytime > -10 && !editmode && per != 19 && per != 20 && per != 21 && per != 22
										&& per != 26 && per != 27 && per != 28)
									{
										// Ids above 22 shift down by 4, so 23 uses the same cell
										// computation as 19.
										if (per >= 22)
											per -= 4;

										Rectangle srect;

										// Icons sit in an 8-column grid of 256-pixel cells. Ids
										// below 10 use their own cell: 5 gives (1280, 0). Higher
										// ids move 16 cells on: 12 becomes 28, giving (1024, 768),
										// and 23 becomes 19 then 35, giving (768, 1024).
										if (per < 10)
											srect = new Rectangle((per % 8) * 256, (per / 8) * 256, 256, 256);
										else
											srect = new Rectangle(((per + 16) % 8) * 256, ((per + 16) / 8) * 256, 256, 256);

										spriteBatch.Draw(itemgraphic, player.positioncenter() + new Vector2(1, -69), srect, new Color(0, 0, 0, 0), 0,
											new Vector2(128, 128), .15f * MathHelper.Clamp(player.weapondisplaytime / 10 + 1, 0, 1), SpriteEffects.None, 0);
										spriteBatch.Draw(itemgraphic, player.positioncenter() + new Vector2(0, -70), srect, Color.White, 0,
											new Vector2(128, 128), .15f * MathHelper.Clamp(player.weapondisplaytime / 10 + 1, 0, 1), SpriteEffects.None, 0);
									}

									//draw shot ammo of current weapon if recently changed or shot
									string ammostr = "";
									// The combo-shot count takes priority over the current
									// weapon's count. The weapon count shows only when it lies
									// between 1 and maxammo and the weapon is outside ids 18–21
									// and 26–28. A superpower of at least 0.2 appends x3 to
									// either.
									if (!editmode && player.ammodisplaytime > -10 && player.ammodisplaycomboshot && !inDatabase)
									{
										string strtemp = player.combinedshotammo.ToString();
										if (player.superpowerpercent >= .2f)
											strtemp += "x3";
										ammostr = strtemp;
									}
									else if (!editmode &&
											!inDatabase &&
											player.ammodisplaytime > -10 && GetRemainingShots(player.currentweapon) > 0 &&
											GetRemainingShots(player.currentweapon) <= maxammo)
									{
										if (player.weapon[player.currentweapon] < 18 || player.weapon[player.currentweapon] > 21)
											if (player.weapon[player.currentweapon] < 26 || player.weapon[player.currentweapon] > 28)
											{
												int remaining = GetRemainingShots(player.currentweapon);

												// Id 15 always shows 1, and id 14 shows remaining /
												// 5 + 1 in integer division, so 12 shots read as 3.
												if (player.weapon[player.currentweapon] == 15) //burst krijyl punch
													remaining = 1;

												if (player.weapon[player.currentweapon] == 14) //acid hole penetrator
													remaining = remaining / 5 + 1;

												string strtemp = remaining.ToString();
												if (player.superpowerpercent >= .2f)
													strtemp += "x3";
												ammostr = strtemp;
											}
									}

									// An empty string means there is no ammo text. Players other
									// than Boki get the text 3 pixels higher.
									if (ammostr != "")
									{
										if (player is Boki)
										{
											font.DrawStringCenterOneFrame(ammostr, player.positioncenter() + new Vector2(0, -60), Color.White, 24, (int)(20 * MathHelper.Clamp(player.ammodisplaytime / 10 + 1, 0, 1)));
										}
										else
										{
											font.DrawStringCenterOneFrame(ammostr, player.positioncenter() + new Vector2(0, -63), Color.White, 24, (int)(20 * MathHelper.Clamp(player.ammodisplaytime / 10 + 1, 0, 1)));
										}
									}
								}

								EndHixantEffect();

								spriteBatch.End();
							}

							//draw enemies
							spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
							// All enemies first go through enemyEffect. DrawEnemies and
							// DrawEnemyParts(−1) return flags naming extra passes. The flags are 0
							// for Dayelo (enemyEffectD), 1 for hue change, 2 for friendly, 5 for
							// shadow metal, 6 for the delta shader and 3 for the top layer.
							enemyEffect.Begin();
							enemyEffect.CurrentTechnique.Passes[0].Begin();

							// The OR loop reads the parts array up to the enemy array's length, so
							// DrawEnemyParts must return at least as many flags as DrawEnemies.
							queuedenemydraws = DrawEnemies();
							bool[] additional = DrawEnemyParts(-1);
							for (int i = 0; i < queuedenemydraws.Length; i++)
								queuedenemydraws[i] |= additional[i];

							// When any extra pass is needed, the enemyEffect batch is closed first
							// and each flagged group gets its own batch and shader. The top-layer
							// flag 3 is handled after the player instead.
							if (queuedenemydraws[0] || queuedenemydraws[1] || queuedenemydraws[2] || queuedenemydraws[5] || queuedenemydraws[6])
							{
								enemyEffect.CurrentTechnique.Passes[0].End();
								enemyEffect.End();
								spriteBatch.End();

								if (queuedenemydraws[0])
								{
									spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
									enemyEffectD.Begin();
									enemyEffectD.CurrentTechnique.Passes[0].Begin();

									DrawEnemiesDayelo();
									DrawEnemyParts(0);

									enemyEffectD.CurrentTechnique.Passes[0].End();
									enemyEffectD.End();

									spriteBatch.End();
								}
								if (queuedenemydraws[1])
								{
									spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
									enemyEffectH.Begin();
									enemyEffectH.CurrentTechnique.Passes[0].Begin();

									DrawEnemiesHueChange();
									DrawEnemyParts(1);

									enemyEffectH.CurrentTechnique.Passes[0].End();
									enemyEffectH.End();

									spriteBatch.End();
								}
								if (queuedenemydraws[2])
								{
									spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
									enemyEffectF.Begin();
									enemyEffectF.CurrentTechnique.Passes[0].Begin();

									DrawEnemiesFriendly();
									DrawEnemyParts(2);

									enemyEffectF.CurrentTechnique.Passes[0].End();
									enemyEffectF.End();

									spriteBatch.End();
								}
								if (queuedenemydraws[5])
								{
									// Shadow-metal enemies read noisebig from slot 1 through the
									// invincibility shader; the slot is cleared when the pass
									// ends.
									device.Textures[1] = noisebig;

									spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
									invincEffectEnemy.Begin();
									invincEffectEnemy.CurrentTechnique.Passes[0].Begin();

									DrawEnemiesShadowMetal();

									invincEffectEnemy.CurrentTechnique.Passes[0].End();
									invincEffectEnemy.End();

									spriteBatch.End();

									device.Textures[1] = null;
								}
								if (queuedenemydraws[6])
								{
									spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
									enemyEffectS.Begin();
									enemyEffectS.CurrentTechnique.Passes[0].Begin();

									DrawEnemiesDelta();

									enemyEffectS.CurrentTechnique.Passes[0].End();
									enemyEffectS.End();

									spriteBatch.End();
								}
							}
							else
							{
								enemyEffect.CurrentTechnique.Passes[0].End();
								enemyEffect.End();
								spriteBatch.End();
							}

							if (!editmode)
							{
								// Special effects are drawn for enemies that are not Lexem, not
								// drawn on the bottom layer and not idle. While Orzinav directs a
								// cutscene, only Orzinav itself gets them. Lexem text comes later,
								// above the particles.
								foreach (Enemy e in enemies)
									if (!(e is Lexem || e.IsDrawnOnBottom() || e.donothing))
									{
										if (!(CutsceneMaster is Orzinav) || e is Orzinav)
											e.DrawSpecial(spriteBatch, enemytexture, shotgraphics, cameramatrix, false);
									}
							}
							// Shots flagged drawOnBottomLayer are skipped here and drawn in a
							// second pass after the player's layer 1.
							if (!(CutsceneMaster is Orzinav))
								foreach (EnemyShot e in enemyshots)
									if (!e.drawOnBottomLayer)
										e.DrawSpecial(spriteBatch, enemytexture, shotgraphics, cameramatrix);

							// The hixant distortion copies maintarget through hixantDistortEffect
							// into temptarget, then copies temptarget back. One target cannot be
							// read and written in the same pass, hence the round trip.
							if (hixantpercent != 0)
							{
								// Slot 0 is cleared before the render target changes, so no
								// texture from the earlier passes stays bound during the switch.
								device.Textures[0] = null;

								device.SetRenderTarget(0, temptarget);

								spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
								hixantDistortEffect.Parameters["hixantpercent"].SetValue(-hixantpercent * hixantdirection);
								// The center is passed in 0–1 screen units: (400, 300) on an
								// 800×600 screen gives (0.5, 0.5).
								hixantDistortEffect.Parameters["center"].SetValue(hixantcenter / new Vector2(screenwidth, screenheight));

								// A positive ht uses a suck of 1. Otherwise the suck starts at
								// 3.5, doubled when the first enemy is a Hixant whose first fusing
								// enemy is a BurstKrijyl.
								float ht = -hixantpercent * hixantdirection;
								if (ht > 0)
								{
									hixantDistortEffect.Parameters["suckpercent"].SetValue(1);
								}
								else
								{
									float suck = 3.5f;

									//if hixant is using burst krijyl, make the effect much stronger
									if (enemies.Count() > 0 && enemies[0] is Hixant && ((Hixant)enemies[0]).fusingenemies.Count() > 0
										&& ((Hixant)enemies[0]).fusingenemies[0] is BurstKrijyl)
										suck *= 2;

									// The suck stays full while −ht is at most 1.5, then drops to
									// zero by 1.725. Example: −ht = 1.575 gives (1.05 − 1)·6.667 =
									// 0.333, so a suck of 3.5 becomes about 2.33.
									hixantDistortEffect.Parameters["suckpercent"].SetValue((1f - MathHelper.Clamp((-ht / 1.5f - 1f) * 6.66666666666f, 0, 1)) * suck);
								}
								hixantDistortEffect.Begin();
								hixantDistortEffect.CurrentTechnique.Passes[0].Begin();
								spriteBatch.Draw(maintarget.GetTexture(), new Rectangle(0, 0, screenwidth, screenheight), Color.White);
								spriteBatch.End();

								hixantDistortEffect.CurrentTechnique.Passes[0].End();
								hixantDistortEffect.End();

								device.SetRenderTarget(0, maintarget);

								spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
								spriteBatch.Draw(temptarget.GetTexture(), new Rectangle(0, 0, screenwidth, screenheight), Color.White);
								spriteBatch.End();
							}

							//draw player shots
							if (!(CutsceneMaster is Orzinav))
							{
								// Player shots, enemy shots and, when the player is alive, spawned
								// and not controlling an enemy, the powerups share one hixant
								// batch. Every branch below ends that effect and batch once.
								spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
								BeginHixantEffect(false);
								DrawPlayerShots();
								DrawEnemyShots();

								if (player.alive && player.spawnanimationtime <= 0 && player.enemycontrolling == null)
								{
									// On shadow backgrounds the hixant batch is closed before the
									// powerups, which then get a plain batch of their own without
									// the hixant shader.
									if (bg.backgroundType == BackgroundType.Shadow)
									{ //draw shadow cursor
										EndHixantEffect();
										spriteBatch.End();

										spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
										DrawPlayerPowerups(false);
										spriteBatch.End();
									}
									else
									{
										DrawPlayerPowerups(false);

										EndHixantEffect();
										spriteBatch.End();
									}
								}
								else
								{
									EndHixantEffect();
									spriteBatch.End();
								}

								//draw player shot specials
								DrawPlayerShotsSpecial();
							}
							else
							{
								// While Orzinav directs, shots are skipped and the top-layer flag
								// is cleared, so the top-layer pass below does not run.
								queuedenemydraws[3] = false; //Orzinav's flame lines bug
							}

							//draw player
							if (!missionStartEffect && !player.drawbelowenemies && !editmode)
							{
								if (player is Boki)
								{
									DrawBoki(1);
								}
								else if (player is Savant)
								{
									DrawSavant(1);
								}
							}

							// Second enemy shot pass, for the shots skipped earlier; they land
							// above the player's layer 1.
							if (!(CutsceneMaster is Orzinav))
								foreach (EnemyShot e in enemyshots)
									if (e.drawOnBottomLayer)
										e.DrawSpecial(spriteBatch, enemytexture, shotgraphics, cameramatrix);

							//draw enemies that are drawn on top
							if (queuedenemydraws[3])
							{
								// DrawEnemiesTopLayer is called outside any open batch. The enemy
								// parts for layer 0 are then drawn again through enemyEffect.
								DrawEnemiesTopLayer();

								spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
								enemyEffect.Begin();
								enemyEffect.CurrentTechnique.Passes[0].Begin();

								DrawEnemyParts(0);

								enemyEffect.CurrentTechnique.Passes[0].End();
								enemyEffect.End();

								spriteBatch.End();
							}
						}

						// The second special-tile layer gets the mission start flag, and the
						// editor's hard-mode menu forces hardmode around the call, as it does for
						// the first layer.
						if (editmode && InHardModeMenu())
						{
							hardmode = true;
							DrawSpecialTilesLayer2(missionStartEffect);
							hardmode = false;
						}
						else
							DrawSpecialTilesLayer2(missionStartEffect);

						// The mission start screen is drawn unless the game is in mission mode
						// with the editor open.
						if (missionStartScreen != null)
							if (gamemode != GameMode.Mission || !editmode)
								missionStartScreen.Draw(spriteBatch, itemgraphic, happyfunmedal, font, cameramatrix, Vector2.Zero);

						// Boki in animation 45 with drawbelowenemies gets one more layer-1 draw
						// here, above the special tiles and the start screen.
						if (player is Boki && player.animation == 45 && player.drawbelowenemies && !editmode)
						{
							if (player is Boki) {
								DrawBoki(1);
							} else if (player is Savant) {
								DrawSavant(1);
							}
						}

						// Lexem text comes after all enemy and shot passes, so it shows above
						// them.
						foreach (Enemy e in enemies) // lexem text
							if (e is Lexem)
								e.DrawSpecial(spriteBatch, enemytexture, shotgraphics, cameramatrix, false);

						spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
						BeginHixantEffect(false);
						DrawParticles(spriteBatch, particlesalpha);
						EndHixantEffect();
						spriteBatch.End();

						//M3D has an hixant effect
						effect3d.Parameters["hixantPercent"].SetValue(hixantpercent2);

						DrawParticles3D(false);

						graphics.GraphicsDevice.Textures[0] = null;
						graphics.GraphicsDevice.Textures[1] = null;
						spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
						BeginHixantEffect(true);
						DrawParticles(spriteBatch, particles);
						// Special particle layer 1 waits until the start screen is done; during
						// the start screen, layers 0 and 1 are drawn after the lighting instead.
						if (missionStartScreen == null || missionStartScreen.IsDone())
							DrawParticlesSpecial(1);
						EndHixantEffect();
						spriteBatch.End();

						// The blend function is switched after Begin and set back only after End.
						// The whole deferred batch of layer 2 particles is therefore drawn with
						// ReverseSubtract, and the effect subtracts from the scene.
						spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
						device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
						DrawParticlesSpecial(2);
						spriteBatch.End();
						device.RenderState.BlendFunction = BlendFunction.Add;

						// Aekros enemies flagged drawOnTop are redrawn with drawingTopLayer set
						// only for the duration of the call.
						if (player.aekrossuper != null)
							foreach (Enemy e in enemies)
								if (e is Aekros && ((Aekros)e).drawOnTop)
								{
									((Aekros)e).drawingTopLayer = true;
									e.DrawSpecial(spriteBatch, enemytexture, shotgraphics, cameramatrix, false);
									((Aekros)e).drawingTopLayer = false;
								}

						// During freeze frames with layer priority, each enemy still in its death
						// delay is redrawn on top in its own batch. Version 3 uses enemyEffectS;
						// hue-change enemies, and randomized ones not ignoring random color, use
						// enemyEffectH; the rest use enemyEffect. DrawSpecial follows outside the
						// batch.
						if (freezeframes > 0 && freezeframelayerpriority)
						{
							foreach (Enemy e in enemies)
								if (e.deathdelay > 0)
								{
									spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);

									Effect ef = enemyEffect;
									if (e.version == 3)
										ef = enemyEffectS;
									else if (e.huechange || (Enemy.Randomized && !e.ignorerandomcolor))
										ef = enemyEffectH;

									ef.Begin();
									ef.CurrentTechnique.Passes[0].Begin();

									e.Draw(spriteBatch, enemytexture, shotgraphics, font);
									ef.CurrentTechnique.Passes[0].End();
									ef.End();

									spriteBatch.End();

									e.DrawSpecial(spriteBatch, enemytexture, shotgraphics, cameramatrix, false);
								}
						}

						// Half the distance from the camera's bottom edge to the bottom of the
						// play area: play height 1200, screen 600 and cameray 300 give 150. The
						// bedrock strip is drawn at this y.
						int mosepointy = (playheight - screenheight - cameray) / 2;

						//draw terrain on screenwidth boundaries (bedrock)
						if (screenbottomthreshold <= 0 && !loopvertically && !missionStartEffect)
						{
							// With gravity the bedrock gets half alpha, and its scroll runs at
							// half speed through mostvibrant. The drawn alpha is
							// |terrainfadepercent| times clamp(1 − hixantpercent, 0, 1), so a
							// fully faded-in terrain at hixant 0 shows it fully.
							Color gc = Color.White;
							if (gravity != 0)
								gc = new Color(1f, 1f, 1f, .5f);

							float mostvibrant = 1;
							if (gravity != 0)
								mostvibrant = 0.5f;

							Texture2D tbg = textbg;

							lavaEffect.Parameters["softness"].SetValue(.05f);
							lavaEffect.Parameters["softness2"].SetValue(1.7f);
							lavaEffect.Parameters["colorpercent"].SetValue(0);
							lavaEffect.Parameters["acidcolorpercent"].SetValue(0);
							lavaEffect.Parameters["variation"].SetValue((float)waterlevelvariation / (float)screenheight);
							// The scroll runs 0 to 2 over 200 frames: frame 150 gives 1.5, scaled
							// by mostvibrant.
							lavaEffect.Parameters["scroll"].SetValue((((float)(totalframes % 200) / 100)) * mostvibrant);

							lavaEffect.Parameters["camera"].SetValue((float)(-camera) / (float)screenwidth);
							lavaEffect.Parameters["waterlevel"].SetValue(0.5f);
							lavaEffect.Parameters["xwave"].SetValue(0);
							lavaEffect.Parameters["yoffset"].SetValue(((float)(totalframes % 8600) / 860f));
							lavaEffect.Parameters["depthbrightness"].SetValue(1);

							spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);

							if (bg.backgroundType == BackgroundType.Shadow)
								device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;

							lavaEffect.Begin();
							lavaEffect.CurrentTechnique.Passes[0].Begin();

							spriteBatch.Draw(tbg, new Rectangle(0, mosepointy, screenwidth, screenheight),
								null, new Color(gc, Math.Abs(terrainfadepercent) * MathHelper.Clamp(1 - hixantpercent, 0, 1)), 0,
								Vector2.Zero, SpriteEffects.None, 0);

							lavaEffect.CurrentTechnique.Passes[0].End();
							lavaEffect.End();

							spriteBatch.End();

							// Only zero gravity gets the second, slower layer: 0 to 2 over 300
							// frames, using camera2 for its horizontal offset.
							if (gravity == 0)
							{ //0 gravity is more symmetrical
								lavaEffect.Parameters["scroll"].SetValue(((float)(totalframes % 300) / 150f) * mostvibrant);
								lavaEffect.Parameters["camera"].SetValue(-camera2 / screenwidth);

								spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);

								lavaEffect.Begin();
								lavaEffect.CurrentTechnique.Passes[0].Begin();

								spriteBatch.Draw(tbg, new Rectangle(0, mosepointy, screenwidth, screenheight),
									null, new Color(gc, Math.Abs(terrainfadepercent) * MathHelper.Clamp(1 - hixantpercent, 0, 1)), 0,
									Vector2.Zero, SpriteEffects.None, 0);

								lavaEffect.CurrentTechnique.Passes[0].End();
								lavaEffect.End();

								spriteBatch.End();
							}

							if (bg.backgroundType == BackgroundType.Shadow)
								device.RenderState.BlendFunction = BlendFunction.Add;
						}

						//draw terrain on top of enemies
						if (gravity != 0 && bg.backgroundType != BackgroundType.Shadow && !missionStartEffect)
						{
							float dist = player.positioncenter().Y - (screenheight / camerazoom / 2 + cameray);
							dist /= 200;

							MathHelper.Clamp(dist + 1, .3f, 1);
							MathHelper.Clamp(-dist + 1, .3f, 1);

							Color gc = Color.White;
							Texture2D tbg = bgdistorttexture[2];

							lavaEffect.Parameters["softness"].SetValue(1f / 65);
							lavaEffect.Parameters["softness2"].SetValue(1f);
							lavaEffect.Parameters["colorpercent"].SetValue(0);
							lavaEffect.Parameters["acidcolorpercent"].SetValue(0);
							lavaEffect.Parameters["variation"].SetValue(1);

							// The value falls from 2 toward 0 over 140 frames: frame 35 gives 1.5.
							float cameray2 = 2 - (float)(totalframes % 140) / 70;
							// Negative gravity flips the cycle to 1 minus the value, wrapped up by
							// 2 into the non-negative range (1.5 becomes −0.5, then 1.5). Positive
							// gravity doubles it, giving values in (0, 4].
							if (gravity < 0)
							{
								cameray2 = 1 - cameray2;
								while (cameray2 < 0)
									cameray2 += 2;
							}
							else
							{
								cameray2 *= 2;
								while (cameray2 < 0)
									cameray2 += 2;
							}
							lavaEffect.Parameters["camera"].SetValue(cameray2 + cameray / 200f);
							lavaEffect.Parameters["waterlevel"].SetValue(.15f);
							lavaEffect.Parameters["xwave"].SetValue(0);
							lavaEffect.Parameters["depthbrightness"].SetValue(2);

							lavaEffect.Parameters["scroll"].SetValue(cameray2);
							lavaEffect.Parameters["yoffset"].SetValue((1f - cameray2) * 1.5f);

							spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);

							lavaEffect.Begin();
							lavaEffect.CurrentTechnique.Passes[0].Begin();

							int height = 200;
							// Each 1500×256 source is rotated a quarter turn about its top-left
							// corner. The first strip therefore covers x from screenwidth − 200 to
							// screenwidth, and the second covers x 0 to 200. Both run the full
							// screen height, with the first mirrored.
							spriteBatch.Draw(tbg, new Rectangle(screenwidth, 0, screenheight, height),
							   new Rectangle(0, 0, 1500, 256), new Color(gc, Math.Abs(terrainfadepercent)), MathHelper.PiOver2, Vector2.Zero, SpriteEffects.FlipVertically, 0);
							spriteBatch.Draw(tbg, new Rectangle(height, 0, screenheight, height),
								new Rectangle(0, 0, 1500, 256), new Color(gc, Math.Abs(terrainfadepercent)), MathHelper.PiOver2, Vector2.Zero, SpriteEffects.None, 0);

							lavaEffect.CurrentTechnique.Passes[0].End();
							lavaEffect.End();

							spriteBatch.End();
						}

						//weather
						if (IsWeather(WeatherEffect.Rain) && !missionStartEffect)
						{
							spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);

							device.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
							device.SamplerStates[0].AddressV = TextureAddressMode.Wrap;

							// rainx follows the camera at 512 texels per screen width (camera 400
							// on 800 gives 256) and is wrapped up to non-negative. rainy scrolls
							// from 512 to 0 over 80 frames: frame 20 gives 384.
							int rainx = (int)(512f - 512f * camera / screenwidth);
							int rainy = (int)(512 - (float)(512 * (totalframes % 80)) / 80);

							while (rainx < 0)
								rainx += 512;
							while (rainy < 0)
								rainy += 512;

							float fade = Math.Abs(terrainfadepercent);

							float flip = (float)(totalframes % 480) / 480 * pi * 2;

							int iter1 = 0;
							int iter2 = 1;

							float raindisplacement = 0.05f;

							Texture2D drain = rain;

							// Thunder draws two layers (i = 1 and 2) with rain2 and a 0.15 sway.
							// Plain rain draws one layer (i = 0) with a 0.05 sway.
							if (IsWeather(WeatherEffect.Thunder))
							{
								iter1 = 1;
								iter2 = 3;
								raindisplacement = .15f;
								drain = rain2;
							}

							for (int i = 0; i < iter2; i++)
							{
								// Skipped iterations still advance the offsets at the end of the
								// loop, so thunder's layers start from shifted texture positions.
								if (i >= iter1)
								{
									spriteBatch.Draw(drain, new Vector2(screenwidth / 2, screenheight / 2),
										new Rectangle(rainx, rainy, rainx + 900, rainy + 700),
										new Color(1, 1, 1, fade), .12f + (float)Math.Cos(flip + i) * raindisplacement, new Vector2
										(900 * 1, 700 * 1) / 2, 1, SpriteEffects.None, 0);
									spriteBatch.Draw(drain, new Vector2(screenwidth / 2, screenheight / 2),
										new Rectangle(rainx + 256, rainy * 2, rainx + 256 + 900, rainy * 2 + 700),
										new Color(1, 1, 1, fade), .12f + (float)Math.Sin(flip + i) * raindisplacement, new Vector2
										(900 * 1, 700 * 1) / 2, 1, SpriteEffects.None, 0);
								}
								// Each layer moves both offsets by 128, and rainy also cancels
								// this frame's scroll and adds 512. At frame 20 that nets +512, so
								// each layer samples a different part of the texture.
								rainy += 128;
								rainx += 128;
								rainy -= (int)((float)(512 * (totalframes % 80)) / 80) - 512;
							}

							spriteBatch.End();
						}

						//big decimated sand
						if (IsWeather(WeatherEffect.Sandstorm) && !missionStartEffect)
						{
							VertexPositionColorTexture[] v = new VertexPositionColorTexture[6];

							// After the division by 1024, u = −camera/screenwidth + (frames mod
							// 110)/110. The sand texture moves one width per screen of camera
							// travel and per 110 frames, and v moves one height per 160 frames.
							float x1 = -camera * 1024f / screenwidth + (float)((int)(totalframes % 110) * 1024) / 110;
							float x2 = x1 + screenwidth;
							float y1 = (float)((int)(totalframes % 160) * 1024) / 160;
							float y2 = y1 + screenheight * 2;
							x1 /= 1024;//tile image
							y1 /= 1024;
							x2 /= 1024;
							y2 /= 1024;
							float x3 = Particle3D.NormalizeX(0);
							float x4 = Particle3D.NormalizeX(screenwidth);
							float y3 = Particle3D.NormalizeY(0);
							float y4 = Particle3D.NormalizeY(screenheight);

							float en = 0.8f;

							// The sand color is spread across two vertex colors so that one edge
							// of the quad is transparent.
							Color col = new Color(0.8666666666f, 0.7607843f, 0.5764705f, en * Math.Abs(terrainfadepercent));
							Color col2 = col;
							// Top vertices use col2 and bottom ones use col. With no floor
							// threshold, or with unflipped water, the bottom is transparent;
							// otherwise the top is. The sand fades toward that edge.
							if (screenbottomthreshold <= 0 || (waterlevel < playheight && !IsWaterFlippedVertically()))
								col.A = 0;
							else
								col2.A = 0;

							if (hixantpercent > 0)
							{
								col = Color.Lerp(col, Color.TransparentWhite, hixantpercent);
								col2 = Color.Lerp(col2, Color.TransparentWhite, hixantpercent);
							}
							if (hixantpercent < 0)
							{
								col = Color.Lerp(col, Color.TransparentBlack, hixantpercent);
								col2 = Color.Lerp(col2, Color.TransparentBlack, hixantpercent);
							}

							v[0] = new VertexPositionColorTexture(new Vector3(x3, y3, 0f), col2, new Vector2(x1, y1));
							v[1] = new VertexPositionColorTexture(new Vector3(x4, y3, 0f), col2, new Vector2(x2, y1));
							v[2] = new VertexPositionColorTexture(new Vector3(x4, y4, 0f), col, new Vector2(x2, y2));

							v[3] = new VertexPositionColorTexture(new Vector3(x4, y4, 0f), col, new Vector2(x2, y2));
							v[4] = new VertexPositionColorTexture(new Vector3(x3, y4, 0f), col, new Vector2(x1, y2));
							v[5] = new VertexPositionColorTexture(new Vector3(x3, y3, 0f), col2, new Vector2(x1, y1));

							effect3d.Parameters["hixantPercent"].SetValue(0);

							spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
							// Culling is turned off, so both triangles draw whatever their
							// winding. The 3D effect uses its TexturedNoShading technique on
							// noisebig with hixant set to 0.
							device.RenderState.CullMode = CullMode.None;

							effect3d.CurrentTechnique = effect3d.Techniques["TexturedNoShading"];
							effect3d.Parameters["xTexture"].SetValue(noisebig);

							effect3d.Begin();
							foreach (EffectPass pass in effect3d.CurrentTechnique.Passes)
							{
								pass.Begin();
								device.DrawUserPrimitives(PrimitiveType.TriangleList, v, 0, v.Length / 3);
								pass.End();
							}
							effect3d.End();
							spriteBatch.End();
						}

						//wind
						if (IsWeather(WeatherEffect.Wind) && !missionStartEffect)
						{
							// In Ugly mode, wind is not drawn on top of a sandstorm.
							if (GetGraphicMode() != GraphicMode.Ugly || !IsWeather(WeatherEffect.Sandstorm))
							{
								// Same edge test as the sandstorm: top picks the unflipped
								// gradient, otherwise it is flipped vertically.
								bool top = screenbottomthreshold <= 0 || (waterlevel < playheight && !IsWaterFlippedVertically());

								Color c4;

								if (IsWeather(WeatherEffect.Sandstorm))
								{
									//weather effect: sand
									c4 = new Color(1f, 0.8f, 0.6f, Math.Abs(terrainfadepercent) * 0.5f);
								}
								else if (IsWeather(WeatherEffect.Tornado))
								{
									c4 = new Color(0.7f, 1f, 0.7f, Math.Abs(terrainfadepercent) * 0.9f);
								}
								else
								{
									c4 = new Color(1f, 1f, 1f, Math.Abs(terrainfadepercent) * 0.9f);
								}

								// The vertical value is (cameray/screenheight mod 1 + 1)·2.
								// cameray 900 on a 600 screen gives 3; non-negative cameray gives
								// values in [2, 4).
								windEffect.Parameters["camera"].SetValue(new Vector2((float)-cameraunlimited / (float)screenwidth, ((float)cameray / (float)screenheight % 1f + 1f) * 2));

								windEffect.Parameters["scroll"].SetValue((float)(totalframes % 1200) / 1200f);
								device.Textures[1] = groundcolormap;
								device.Textures[2] = transition;

								spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
								windEffect.Begin();
								windEffect.CurrentTechnique.Passes[0].Begin();
								spriteBatch.Draw(gradient, new Rectangle(0, 0, screenwidth, screenheight), new Rectangle(0, 0, 1, 1024), c4, 0, Vector2.Zero, top ? SpriteEffects.None : SpriteEffects.FlipVertically, 0);
								windEffect.CurrentTechnique.Passes[0].End();
								windEffect.End();
								spriteBatch.End();

								device.Textures[1] = null;
								device.Textures[2] = null;
							}
						}

						//sunny
						if (IsWeather(WeatherEffect.Sunny) && !missionStartEffect && !(CutsceneMaster is Orzinav))
						{
							spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);

							// Four sun rings share a 240-frame cycle, each 60 frames apart.
							for (int i = 0; i < 4; i++)
							{
								// tf is each ring's phase from 0 to 1. Alpha is sin(tf·π) times
								// the terrain fade, peaking mid-cycle; ring 1 at frame 0 has tf
								// 0.25 and alpha ≈ 0.707 × fade. Scale grows to 12, or up to 32
								// when the terrain is faded out.
								float tf = (float)((totalframes + (ulong)(i * 240 / 4)) % 240) / 240;
								Color col = new Color(1f, 1f, 1f, (float)(Math.Sin(tf * pi) * Math.Abs(terrainfadepercent)));
								float dist = tf * (12 + (1 - Math.Abs(terrainfadepercent)) * 20);

								Vector2 pos = suncenter;
								spriteBatch.Draw(particlegraphics, pos, new Rectangle(257, 1, 62, 62), col, 0, new Vector2(31, 31), dist, SpriteEffects.None, 0);
							}

							spriteBatch.End();
						}

						// Boki in animation 45 draws layers 1 and 2 here. Otherwise layer 2 is
						// drawn unless the player overlaps spikes.
						if (!player.drawbelowenemies && !editmode)
						{
							if (player is Boki && player.animation == 45)
							{
								DrawBoki(1);
								DrawBoki(2);
							}
							else if (!player.overlappingspikes)
							{
								if (player is Boki) {
									DrawBoki(2);
								} else if (player is Savant) {
									DrawSavant(2);
								}
							}

							//Once again, firalite tower special case
							if (enemies.Count() > 0 && (enemies[0] is ArikanS || enemies[0] is ArikanD))
							{
								// The Arikan redraw runs only when the first enemy is an Arikan.
								// Then every Arikan is redrawn through the outline shader, with
								// the hixant value doubled and drawOnTop set for the call.
								for (int i = 0; i < enemies.Count(); i++)
									if (enemies[i] is ArikanS || enemies[i] is ArikanD)
									{
										playerEffectOutline.Parameters["hixantpercent"].SetValue(hixantpercent2 * 2);
										spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
										playerEffectOutline.Begin();
										playerEffectOutline.CurrentTechnique.Passes[0].Begin();

										enemies[i].drawOnTop = true;
										enemies[i].DrawSpecial(spriteBatch, enemytexture, shotgraphics, cameramatrix, false);
										enemies[i].drawOnTop = false;

										playerEffectOutline.CurrentTechnique.Passes[0].End();
										playerEffectOutline.End();
										spriteBatch.End();
									}
							}
						}

						device.Textures[1] = null;
					}

					// The training layer and its kick shots are drawn after the scene but before
					// the lighting, so the lighting still darkens them.
					if (training)
					{
						Training.Draw(device, spriteBatch, dialoguebox, font, cameramatrix, savantgraphics, savantgraphics2, savantshirt, savantEffect);
						for (int i = 0; i < playershots.Count(); i++)
							if (playershots[i] is SavantKick)
							{
								playershots[i].Draw(spriteBatch, shotgraphics, cameramatrix, effect3d);
							}
					}

					// The light target is subtracted from the finished scene. The big transition
					// skips it.
					if (hasLighting && !bigtransitionactive)
					{
						//draw lighting
						spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
						device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
						// At full terrain fade, a white light-target pixel removes 0.8 of red and
						// 0.4 of green and blue, so darkened areas shift toward cyan.
						spriteBatch.Draw(lighttarget.GetTexture(), new Rectangle(0, 0, screenwidth, screenheight), new Color(0.8f, 0.4f, 0.4f, Math.Abs(terrainfadepercent)));
						spriteBatch.End();

						device.RenderState.BlendFunction = BlendFunction.Add;
					}

					//flash screen
					if (screenflash > 0 && !editmode)
					{
						spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
						spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(1, 1, 1, screenflash));
						spriteBatch.End();
					}

					// flash is brickheight minus 80 times the death animation percent, and the
					// gray overlay has alpha flash/60.
					if (!player.alive && !editmode)
					{
						//gray screen as player dies
						int flash = brickheight - (int)(player.deathanimationpercent * 80);
						// Above 40 the overlay blinks on only when flash mod 4 is below 2 (49
						// shows, 50 does not); from 39 down it stays on while fading.
						if (flash > 0)
						{
							if (flash % 4 < 2 || flash < 40)
							{
								spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
								spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(.7f, .7f, .7f, flash / 60f));
								spriteBatch.End();
							}
						}
					}

					// During the start screen, both special particle layers are drawn here, above
					// the lighting.
					if (missionStartScreen != null && !missionStartScreen.IsDone())
					{
						spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
						DrawParticlesSpecial(0);
						DrawParticlesSpecial(1);
						spriteBatch.End();
					}

					//draw effects layer on lighting
					Cutscene.DrawCutscenes(spriteBatch, device, dialoguebox, savantgraphics, savantgraphics2, savantshirt, savantEffect, (int)(totalframes % int.MaxValue), globaloffsetmatrix);

					if (inDatabase)
						EnemyInfo.Draw(device, spriteBatch, font, textEffect, textbg, auroraEffect, clouds, groundcolormap, transition, input);

					//warning before battle
					if (bosswarning != null)
						bosswarning.Draw(spriteBatch);

					//hixant
					if (hixantpercent != 0 || bosswarning != null || drawenemiesontop)
					{
						// Hixants are redrawn on top during a hixant fade, a boss warning, or when
						// one is overclocked. An overclocked Hixant brings its fusing enemies
						// first and itself last.
						foreach (Enemy e in enemies)
							if (e is Hixant)
							{
								List<Enemy> fusing = new List<Enemy>();
								if (((Hixant)e).isOverclock)
								{
									for (int i = 0; i < ((Hixant)e).fusingenemies.Count(); i++)
										fusing.Add(((Hixant)e).fusingenemies[i]);
									fusing.Add(e);
								}
								else
									fusing = new List<Enemy>() { e };

								foreach (Enemy f in fusing)
								{
									spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
									// The shader is chosen in order: version 3, shadow metal, hue
									// change or randomized color, any non-Hixant, then the hixant
									// effect. The End block repeats the same tests, so the effect
									// ended is the one begun.
									if (f.version == 3)
									{
										enemyEffectS.Begin();
										enemyEffectS.CurrentTechnique.Passes[0].Begin();
									}
									else if (f.shadowmetal)
									{
										invincEffectEnemy.Begin();
										invincEffectEnemy.CurrentTechnique.Passes[0].Begin();
									}
									else if (f.huechange || (Enemy.Randomized && !f.ignorerandomcolor))
									{
										enemyEffectH.Begin();
										enemyEffectH.CurrentTechnique.Passes[0].Begin();
									}
									else if (!(f is Hixant))
									{
										enemyEffect.Begin();
										enemyEffect.CurrentTechnique.Passes[0].Begin();
									}
									else
									{
										BeginHixantEffect(false);
									}

									//draw necessary queued enemies above other enemies since they are more important
									if (f is Hixant)
										f.drawOnTop = true;

									// drawOnTop is set only for a Hixant's own Draw call and
									// cleared right after it.
									f.Draw(spriteBatch, enemytexture, shotgraphics, font);

									if (f is Hixant)
										f.drawOnTop = false;

									if (f.version == 3)
									{
										enemyEffectS.CurrentTechnique.Passes[0].End();
										enemyEffectS.End();
									}
									else if (f.shadowmetal)
									{
										invincEffectEnemy.CurrentTechnique.Passes[0].End();
										invincEffectEnemy.End();
									}
									else if (f.huechange || (Enemy.Randomized && !f.ignorerandomcolor))
									{
										enemyEffectH.CurrentTechnique.Passes[0].End();
										enemyEffectH.End();
									}
									else if (!(f is Hixant))
									{
										enemyEffect.CurrentTechnique.Passes[0].End();
										enemyEffect.End();
									}
									else
									{
										EndHixantEffect();
									}
									spriteBatch.End();

									f.DrawSpecial(spriteBatch, enemytexture, shotgraphics, cameramatrix, false);
								}
							}
					}

					//Draw main text
					device.Textures[1] = textbg;
					// The main text layer samples textbg from slot 1 and is scrolled by
					// textscroll. font.DrawAllStrings(3, n) draws its layers 0 to 3 across this
					// pass and the next.
					textEffect.Parameters["texturescroll"].SetValue(textscroll);
					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

					textEffect.Begin();
					textEffect.CurrentTechnique.Passes[0].Begin();

					font.DrawAllStrings(3, 0);

					textEffect.CurrentTechnique.Passes[0].End();
					textEffect.End();

					spriteBatch.End();

					//Draw back text
					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

					// Mission dialogue boxes and text layer 1 are hidden once the weapon info fade
					// pausepercent2 reaches 0.5.
					if (pausepercent2 < .5f)
					{
						//dialoguebox in missions
						if (showdialogueboxesinmission && gamemode == GameMode.Mission && dialogue != null && !training)
							for (int i = 0; i < dialogue.Count(); i++)
								dialogue[i].Draw(spriteBatch, dialoguebox);

						font.DrawAllStrings(3, 1);
					}

					font.DrawAllStrings(3, 2);
					font.DrawAllStrings(3, 3);

					if (letterboxpercent > 0)
					{
						// The top bar slides in from the right and the bottom bar from the left.
						// At 0.5 on an 800-wide screen, the top bar covers x 400 onward and the
						// bottom bar covers x up to 400; at 1 both span the width.
						int xx = (int)(letterboxpercent * screenwidth);

						spriteBatch.Draw(whitepixel, new Rectangle(screenwidth - xx, 0, screenwidth, 64), Color.Black);
						spriteBatch.Draw(whitepixel, new Rectangle(-screenwidth + xx, screenheight - 64, screenwidth, 64), Color.Black);
					}

					spriteBatch.End();

					//cutscenes above text and foreground/menus/stuff
					if (CutsceneMaster != null)
						CutsceneMaster.DrawCutscene(spriteBatch, device, enemytexture, maintarget, temptarget);

					//Savant specific
					if (SavantKick.setTexture && playershots != null && !exitinggame)
						foreach (PlayerShot ps in playershots)
							if (ps is SavantKick)
							{
								// While setTexture is set, each kick that has no texture yet gets
								// a snapshot of its area of maintarget.
								SavantKick k = (SavantKick)ps;

								if (k.texture == null)
								{
									// The kick rectangle is moved by the camera y and the kick's
									// x, then scaled by the zoom. Example: (−20, 100, 40, 60) with
									// kick x 300, cameray 50 and zoom 0.5 gives source x 140 and y
									// 25.
									Rectangle rect = k.rect;
									rect.Y -= cameray;
									rect.X += (int)k.position.X;
									rect.X = (int)((float)rect.X * camerazoom);
									rect.Y = (int)((float)rect.Y * camerazoom);

									// A render target is created at the unscaled size, here 40×60,
									// and made current for the copy.
									RenderTarget2D texture = new RenderTarget2D(device, rect.Width, rect.Height, 1, SurfaceFormat.Bgr32);

									device.SetRenderTarget(0, texture);
									spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

									int wi = rect.Width;
									int hi = rect.Height;
									// Only the source size is scaled by the zoom (20×30 in the
									// example), so the zoomed region is stretched back to the
									// kick's own size.
									rect.Width = (int)((float)rect.Width * camerazoom);
									rect.Height = (int)((float)rect.Height * camerazoom);

									spriteBatch.Draw(maintarget.GetTexture(), new Rectangle(0, 0, wi, hi), rect, Color.White);

									spriteBatch.End();
									SetDefaultTarget(device);

									k.texture = texture.GetTexture();
								}
							}

					// The snapshot request is cleared each frame unless the game is exiting.
					if (!exitinggame)
						SavantKick.setTexture = false;

					// From here on, drawing goes to the back buffer, and maintarget is read only
					// as a texture.
					SetDefaultTarget(device);

					//draw pause effect
					if (giftracking && !paused)
					{
						//Draws a preview of the gif instead of drawing the game as normal
						spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);

						// In GIF recording mode the frame is cleared to black. maintarget is drawn
						// at screenoffset plus the shake, with a blue border and, when
						// giftrackingtitle is set, the title and cloud layers. The else branch
						// only closes the batch opened above.
						device.Clear(ClearOptions.Target, Color.Black, 1, 0);
						spriteBatch.Draw(maintarget.GetTexture(), new Rectangle((int)screenoffset.X, (int)screenoffset.Y + groundshakenum, screenwidth, screenheight), new Rectangle(0, 0, screenwidth, screenheight), Color.White);

						DrawBorder(spriteBatch, whitepixel, new Color(0, 0, 255, 240), 512, 490, 300, 402, 402);

						if (giftrackingtitle)
						{
							Vector2 titleoffset = new Vector2(95, -30);//title offset
							float titlenatscale = 0.8f;
							float titlescale = (1f);
							float titleposxmax = 5f;

							spriteBatch.Draw(imgtitle, new Vector2(screenwidth / 2, (screenheight / 2) - (baremenu ? brickheight : 200) * titlenatscale) + titleoffset,
								new Rectangle(0, 600, (int)(1024 * Math.Min(titleposxmax, 1)), 300),
								new Color(0, 0, 0, 1 - titlescale * 0), 0, new Vector2(512, 0), 0.5f * titlenatscale, SpriteEffects.None, 0);
							spriteBatch.Draw(imgtitle, new Vector2(screenwidth / 2, (screenheight / 2) - (baremenu ? brickheight : 200) * titlenatscale) + new Vector2(5, 5) * titlenatscale * titlescale + titleoffset,
								new Rectangle(0, 300, (int)(1024 * Math.Min(titleposxmax, 1)), 300),
								new Color(0, 0, 0, 1 - titlescale * 0), 0, new Vector2(512, 0), 0.5f * titlenatscale, SpriteEffects.None, 0);

							spriteBatch.End();

							menuLightningEffectTitle.Parameters["maxx"].SetValue(titleposxmax);
							device.Textures[1] = clouds2;
							device.Textures[2] = imgtitle;

							menuLightningEffectTitle.Parameters["alpha"].SetValue(0.9f * 1f);
							spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
							menuLightningEffectTitle.Begin();
							menuLightningEffectTitle.CurrentTechnique.Passes[0].Begin();
							spriteBatch.Draw(clouds, new Vector2(screenwidth / 2, (screenheight / 2) - (baremenu ? brickheight : 200) * titlenatscale) + titleoffset, new Rectangle(0, 300, 1024, 300),
								new Color(cloudscroll % 512 / 512, cloudscroll / 1024 % 1, 1, 0), 0, new Vector2(512, 0), 0.5f * titlenatscale, SpriteEffects.None, 0);
							menuLightningEffectTitle.CurrentTechnique.Passes[0].End();
							menuLightningEffectTitle.End();
							spriteBatch.End();

							menuLightningEffectTitle.Parameters["alpha"].SetValue(1);
							spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
							menuLightningEffectTitle.Begin();
							menuLightningEffectTitle.CurrentTechnique.Passes[0].Begin();
							spriteBatch.Draw(clouds, new Vector2(screenwidth / 2, (screenheight / 2) - (baremenu ? brickheight : 200) * titlenatscale) + titleoffset, new Rectangle(0, 0, 1024, 300),
								new Color(cloudscroll % 512 / 512, cloudscroll / 1024 % 1, 0, 1), 0, new Vector2(512, 0), 0.5f * titlenatscale, SpriteEffects.None, 0);
							menuLightningEffectTitle.CurrentTechnique.Passes[0].End();
							menuLightningEffectTitle.End();
							spriteBatch.End();
						}
						else
						{
							spriteBatch.End();
						}
					}
					else if (pausepercent > 0 || particleshockwave.Count() > 0 || waterlevel < playheight)
					{
						//pause effect won't work unless pause image is completely redrawn
						device.SetRenderTarget(0, pixelizetarget);

						// This path runs while paused, while shockwave particles exist, or when
						// there is water. pixelizetarget is cleared to transparent, shockwaves
						// (not in Ugly mode) and non-lava water are drawn into it, and then
						// maintarget goes to the screen through screenEffect.
						spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);

						device.Clear(ClearOptions.Target, Color.TransparentBlack, 1, 0);
						if (GetGraphicMode() != GraphicMode.Ugly)
							DrawParticles(spriteBatch, particleshockwave, false);

						spriteBatch.End();

						// Non-lava water is drawn into pixelizetarget here, before
						// SetDefaultTarget, so it reaches the screen only through screenEffect's
						// slot-1 input.
						if (waterlevel < playheight && !missionStartEffect && !editmode && !waterIsLava)
							DrawWater(0, new Color(0, 0, 50), 0, 0, 1f, false, groundshakenum);

						SetDefaultTarget(device);

						spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);

						// The shader reads pixelizetarget from slot 1, and the sprite color passes
						// pausepercent in red and screeneffectscroll in alpha.
						device.Textures[1] = pixelizetarget.GetTexture();
						screenEffect.Begin();
						screenEffect.CurrentTechnique.Passes[0].Begin();

						// With ground shake the back buffer is cleared, so the strip uncovered by
						// the shifted blit shows black.
						if (groundshake != 0)
							device.Clear(ClearOptions.Target, Color.Black, 1, 0);

						// Hidden menus make this blit use black.
						if (!menuinvisible)
							spriteBatch.Draw(maintarget.GetTexture(), new Rectangle(0, groundshakenum, screenwidth, screenheight),
							new Rectangle(0, 0, screenwidth, screenheight), new Color(pausepercent, 0, 0, screeneffectscroll));
						else
							spriteBatch.Draw(maintarget.GetTexture(), new Rectangle(0, groundshakenum, screenwidth, screenheight),
							new Rectangle(0, 0, screenwidth, screenheight), Color.Black);

						screenEffect.CurrentTechnique.Passes[0].End();
						screenEffect.End();

						spriteBatch.End();

						//after the image is resolved, darken the screen (unless you're in the menus)
						if (gamemode != GameMode.MainMenu && !menuinvisible && !takescreenshot)
						{
							// Outside the main menu, and unless menus are hidden or a screenshot
							// is pending, the screen is darkened by half the pause percent.
							spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
							spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(0, 0, 0, pausepercent * .5f));
							spriteBatch.End();
						}
					}
					else
					{
						// The plain path copies maintarget straight to the screen, shifted by the
						// shake offset.
						spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);

						//ground shake
						if (groundshake != 0)
							device.Clear(ClearOptions.Target, Color.Black, 1, 0);

						//Final draw
						spriteBatch.Draw(maintarget.GetTexture(), new Rectangle(0, groundshakenum, screenwidth, screenheight),
							new Rectangle(0, 0, screenwidth, screenheight), Color.White);

						spriteBatch.End();
					}

					//after pause effect, can draw solid color (water)
					if (waterlevel < playheight || waterIsLava)
					{
						if (!missionStartEffect)
						{
							// Water is tinted after the blit. The default is white at 0.4 alpha
							// with opacity 0.3. Watercolor 1 gives gray-blue at 0.6 with opacity
							// 0.4, and watercolor 2 gives red at 0.6; both are ignored for lava.
							float opacity1 = .3f;

							Color c3 = new Color(1f, 1f, 1f, 0.4f);
							if (bg.watercolor == 1 && !waterIsLava)
							{
								c3 = new Color(.3f, .35f, .4f, .6f);
								opacity1 = .4f;
							}
							if (bg.watercolor == 2 && !waterIsLava)
							{
								c3 = new Color(1f, .2f, .2f, .6f);
								opacity1 = .3f;
							}

							// fade1 follows the hixant and silhouette fades, but in missions it
							// follows the terrain fade instead.
							float fade1 = (1f - Math.Abs(hixantpercent)) * (1f - silhouettepercent);
							if (gamemode == GameMode.Mission)
								fade1 = Math.Abs(terrainfadepercent);

							// The alpha byte is scaled directly: 0.6 (153) at a fade of 0.5
							// becomes 76.
							c3.A = (byte)(c3.A * fade1);

							DrawWater(0, c3, 0.2f, 0, opacity1, false, groundshakenum);
						}
					}

					//boss 2 red flash
					if (gravity != 0 && !missionStartEffect && gamemode == GameMode.Mission && bosslevel)
					{
						// Mission boss levels with gravity get a 0.75 copy of the scene on top. A
						// BurstKrijyl present adds the additive clone trail first.
						bool doHasBossesFlash = false;
						for (int i = 0; i < enemies.Count(); i++)
							if (enemies[i] is BurstKrijyl)
							{
								doHasBossesFlash = true;
								break;
							}

						//strong clone effect for bKrijyl
						if (doHasBossesFlash)
						{
							spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
							int count = 3;
							// Three copies sit 1/3 apart, starting at (frames/100) mod 1/3, and
							// are offset by gravity·limit·40 pixels. Alpha is (1 −
							// limit)·min(3·limit, 1): 0.27 at limit 0.1, 0.5 at 0.5 and 0.1 at
							// 0.9.
							for (float limit = (float)(totalframes) / 100 % (1f / count); limit < 1; limit += 1f / count)
							{
								float alpha = 1f - limit;
								alpha *= Math.Min((1 - alpha) * 3, 1);
								spriteBatch.Draw(maintarget.GetTexture(), new Vector2(screenwidth / 2, screenheight / 2 + gravity * limit * 40) + new Vector2(0, groundshakenum),
																				 new Rectangle(0, 0, screenwidth, screenheight),
																				 new Color(Color.White, alpha), 0, new Vector2(screenwidth / 2, screenheight / 2), 1, SpriteEffects.None, 0);
							}
							spriteBatch.End();
						}

						// This copy is drawn whether or not the clone trail ran.
						spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
						spriteBatch.Draw(maintarget.GetTexture(), new Vector2(screenwidth / 2, screenheight / 2 + groundshakenum), new Rectangle(0, 0, screenwidth, screenheight),
																	 new Color(Color.White, .75f), 0, new Vector2(screenwidth / 2, screenheight / 2), 1, SpriteEffects.None, 0);
						spriteBatch.End();
					}

					//extra 2d effects
					if (Cheats.Active(Cheat.Kaleidoscope))
					{
						//Kaleidoscope Effect
						spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
						// Seven copies are added at eighth-turn steps of i·3.14·2 (45° up to
						// 315°), each at 0.8 alpha and centered on the screen.
						for (float i = .125f; i < 1; i += .125f)
							spriteBatch.Draw(maintarget.GetTexture(), new Vector2(screenwidth / 2, screenheight / 2 + groundshakenum),
								new Rectangle(0, 0, screenwidth, screenheight),
								new Color(Color.White, 0.8f), i * 3.14f * 2, new Vector2(screenwidth / 2, screenheight / 2), 1, SpriteEffects.None, 0);
						spriteBatch.End();
					}
					// The big explosion is skipped in Ugly mode and on shadow backgrounds.
					if (bigexplosionpercent > 0 && GetGraphicMode() != GraphicMode.Ugly && bg.backgroundType != BackgroundType.Shadow)
					{
						//Big explosion effect
						bool doBEG = true;
						// It is also held back during freeze frames while taking a clean
						// screenshot, if any enemy's death delay is above 1.
						if (freezeframes > 0 && IsCleanScreenshot())
							foreach (Enemy e in enemies)
								if (e.deathdelay > 1)
									doBEG = false;
						if (doBEG)
						{
							float pcomp = 1f;
							if (GetGraphicMode() == GraphicMode.Simple)
								pcomp = 1f / 2f;

							spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
							for (float i = .125f; i < 1; i += .125f)
							{
								// Seven copies around bigexplosioncenter are scaled by 1 + i·(1 −
								// p)²·size when exploding outwards, or 1 + i·p²·size otherwise.
								// Outward with p 0.5, size 2 and i 0.5 gives 1.25. Alpha is
								// p²·intensity, halved in Simple mode.
								float multiplier;
								if (bigexplosionoutwards)
									multiplier = 1 + i * (1 - bigexplosionpercent) * (1 - bigexplosionpercent) * bigexplosionsize;
								else
									multiplier = 1 + i * (bigexplosionpercent) * (bigexplosionpercent) * bigexplosionsize;

								spriteBatch.Draw(maintarget.GetTexture(), new Vector2(bigexplosioncenter.X, bigexplosioncenter.Y + groundshakenum),
									new Rectangle(0, 0, screenwidth, screenheight),
									new Color(Color.Lerp(Color.White, bigexplosioncolor, i * 0.8f + 0.2f), (bigexplosionpercent * bigexplosionpercent) * bigexplosionintensity * pcomp), 0, bigexplosioncenter, multiplier, SpriteEffects.None, 0);
							}
							spriteBatch.End();
						}
					}
					if (invertpercent > 0)
					{
						// The invert overlay alpha is invertpercent capped at 1.
						float alpha = MathHelper.Min(invertpercent, 1);

						enemyEffectS.Parameters["alpha"].SetValue(alpha);
						// RainbowVision clears the back buffer to white and subtracts the shaded
						// scene from it, cycling the hue by frame.
						if (Cheats.Active(Cheat.RainbowVision))
						{
							enemyEffectS.Parameters["coloradd"].SetValue((int)(totalframes % 360));
							device.Clear(ClearOptions.Target, Color.White, 1, 0);
							device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
							spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
						}
						else
						{
							// Otherwise the hue is fixed at 210 while controlling a FortressVirs,
							// or cycles 0 to 358 in steps of 2 over 180 frames. The next frame's
							// opening step sets coloradd again.
							if (player.enemycontrolling != null && player.enemycontrolling is FortressVirs)
								enemyEffectS.Parameters["coloradd"].SetValue(210);
							else
								enemyEffectS.Parameters["coloradd"].SetValue((int)((totalframes % 180) * 2));

							spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
						}
						enemyEffectS.Begin();
						enemyEffectS.CurrentTechnique.Passes[0].Begin();
						spriteBatch.Draw(maintarget.GetTexture(), new Rectangle(0, groundshakenum, screenwidth, screenheight), new Rectangle(0, 0, screenwidth, screenheight), new Color(0f, 0, 0, alpha));
						enemyEffectS.CurrentTechnique.Passes[0].End();
						enemyEffectS.End();
						spriteBatch.End();

						// The blend function goes back to Add after the RainbowVision subtraction.
						device.RenderState.BlendFunction = BlendFunction.Add;
					}

					// Up to two health bars stack upward from 20 pixels above the bottom edge. An
					// empty slot still reserves 23 pixels.
					int healthbaroffset = 0;
					for (int i = 0; i < 2; i++)
					{
						if (Enemy.healthbardisplay[i] != null && player.control && !inEnemyCutscene)
						{
							// The fixed seed makes the exgal segment colors identical every frame;
							// only their alpha animates.
							Random scrand = new Random(0);
							Vector2 pos = new Vector2(screenwidth / 2, screenheight - 20 - healthbaroffset);

							int toprow = 1;
							// One segment per 200 HP, rounded and at least 1, and fixed at 14 for
							// the fortress and giga bosses. Example: max HP 2999 gives 15.
							int size = (int)Math.Round((float)(Enemy.healthbardisplay[i].GetMaxHP() + 1) / 200);
							if (Enemy.healthbardisplay[i] is FortressVirs || Enemy.healthbardisplay[i] is FortressVirsCrystal
								|| Enemy.healthbardisplay[i] is GigaDengrahx || Enemy.healthbardisplay[i] is GigaDengrahxCrystal)
								size = 14;

							if (size < 1)
								size = 1;
							// Twenty or more segments fold into three rows and ten or more into
							// two, using integer division: 15 becomes two rows of 7.
							if (size >= 20)
							{
								size /= 3;
								toprow = 3;
							}
							else if (size >= 10)
							{
								size /= 2;
								toprow = 2;
							}

							// Width is 150 plus 50 per segment, capped at 450, and height is 10
							// per row plus 10. Two rows of 7 give 450 by 30.
							int xsize = 150 + size * 50;
							if (xsize > 450)
								xsize = 450;
							int ysize = 10 + toprow * 10;

							for (int x = 0; x < size; x++)
								for (int y = 0; y < toprow; y++)
								{
									//draw from bottom to top
									int index = x + (toprow - y - 1) * size;

									// Integer cell edges come from fractions of the bar size, so
									// the cells tile the bar without gaps.
									int xposst = (int)((float)x / (float)size * xsize);
									int xposend = (int)((float)(x + 1) / (float)size * xsize);
									int yposst = (int)((float)y / (float)toprow * ysize);
									int yposend = (int)((float)(y + 1) / (float)toprow * ysize);

									spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);

									// Per-segment fill is the health fraction times the segment
									// count, minus the index. With 14 segments at 50%, segment 6
									// gets 1 and segment 7 gets 0. Full cells get values above 1
									// and empty ones below 0. The bottom row holds the lowest
									// indexes, so the top row drains first.
									healthBarEffect.Parameters["percent"].SetValue((float)(healthbarpercent[i] * size * toprow) - (float)index);
									healthBarEffect.Parameters["segments"].SetValue(size);

									healthBarEffect.Parameters["damage"].SetValue((float)Enemy.healthbardisplay[i].damagecolor / 255);

									healthBarEffect.Begin();
									healthBarEffect.CurrentTechnique.Passes[0].Begin();

									Texture2D tex = clouds;
									if (Enemy.healthbarname[i] == "exgal")
									{
										int r = scrand.Next(0, 2);
										Color col;
										if (r == 0)
											col = new Color((float)scrand.NextDouble(), 1, 0);
										else
											col = new Color(1, (float)scrand.NextDouble(), 0);
										// Each segment's alpha ramps down over 800 frames, offset
										// by 110 frames per index, so a glint travels along the
										// bar.
										col.A = (byte)((1 - (float)((totalframes + (ulong)(index * 110)) % 800) / 800) * 255);
										spriteBatch.Draw(tex, new Rectangle((int)(pos.X) - xsize / 2 + xposst, (int)(pos.Y) - ysize / 2 + yposst, xposend - xposst, yposend - yposst), null, col, 0, Vector2.Zero, SpriteEffects.None, 0);
									}
									else if (Enemy.healthbardisplay[i] is Zerynex && Enemy.healthbardisplay[i].version > 0)
									{ //zerynex shiny
										Color col = Color.Yellow;
										col.A = (byte)((1 - (float)((totalframes + (ulong)(index * 110)) % 800) / 800) * 255);
										spriteBatch.Draw(tex, new Rectangle((int)(pos.X) - xsize / 2 + xposst, (int)(pos.Y) - ysize / 2 + yposst, xposend - xposst, yposend - yposst), null, col, 0, Vector2.Zero, SpriteEffects.None, 0);
									}
									else if (Enemy.healthbardisplay[i] is FortressVirs || Enemy.healthbardisplay[i] is FortressVirsCrystal)
									{ //fortress virs
										tex = transition;
										// The hue depends on the distance of index/20 from 0.3,
										// scaled by −0.7, and the alpha cycle is 400 frames long.
										Color col = HSV(-Math.Abs(0.3f - ((float)index / 20)) * 0.7f, 1, 1, 1);
										col.A = (byte)((1 - (float)((totalframes + (ulong)(index * 110)) % 400) / 400) * 255);
										spriteBatch.Draw(tex, new Rectangle((int)(pos.X) - xsize / 2 + xposst, (int)(pos.Y) - ysize / 2 + yposst, xposend - xposst, yposend - yposst), null, col, 0, Vector2.Zero, SpriteEffects.None, 0);
									}
									else if (Enemy.healthbardisplay[i] is GigaDengrahx || Enemy.healthbardisplay[i] is GigaDengrahxCrystal)
									{
										tex = stainedglass;
										Color col = HSV(Math.Abs(0.3f - ((float)index / 20)), 1, 1, 1);
										col.A = (byte)((1 - (float)((totalframes + (ulong)(index * 110)) % 800) / 800) * 255);
										spriteBatch.Draw(tex, new Rectangle((int)(pos.X) - xsize / 2 + xposst, (int)(pos.Y) - ysize / 2 + yposst, xposend - xposst, yposend - yposst), null, col, 0, Vector2.Zero, SpriteEffects.None, 0);
									}
									else if (Enemy.healthbardisplay[i] is Aekros)
									{
										tex = cloudstwirl;
										// The color swings between yellow and magenta along the
										// segments, animated by the enemy's frame.
										Color col = Color.Lerp(Color.Yellow, Color.Magenta,
											(float)Math.Sin(index * 0.5f + (Enemy.healthbardisplay[i].frame / 40f)) * 0.5f + 0.5f);
										col.A = (byte)((1 - (float)((totalframes + (ulong)(index * 110)) % 800) / 800) * 255);
										spriteBatch.Draw(tex, new Rectangle((int)(pos.X) - xsize / 2 + xposst, (int)(pos.Y) - ysize / 2 + yposst, xposend - xposst, yposend - yposst), null, col, 0, Vector2.Zero, SpriteEffects.None, 0);
									}
									else
									{ //normal rainbow
										// Hue grows by 0.375 per index and saturation is 1.5 minus
										// index/10: index 2 gets hue 0.75 and saturation 1.3.
										// Alpha uses the same 800-frame glint.
										Color col = HSV(index / 8f + (index / 4f), 1f - (index / 10f) + .5f, 1, 1 - (float)((totalframes + (ulong)(index * 110)) % 800) / 800);
										spriteBatch.Draw(tex, new Rectangle((int)(pos.X) - xsize / 2 + xposst, (int)(pos.Y) - ysize / 2 + yposst, xposend - xposst, yposend - yposst), null, col, 0, Vector2.Zero, SpriteEffects.None, 0);
									}

									healthBarEffect.CurrentTechnique.Passes[0].End();
									healthBarEffect.End();

									spriteBatch.End();
								}

							if (Enemy.healthbarname[i] == "exgal")
							{
								// For exgal, two stained-glass layers are subtracted over the
								// whole bar, and then the blend function is set back to Add.
								spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
								device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
								spriteBatch.Draw(stainedglass,
									new Rectangle((int)(pos.X) - xsize / 2, (int)(pos.Y) - ysize / 2, xsize, ysize),
									new Rectangle(0, 0, 1024, 300), Color.White);
								spriteBatch.Draw(stainedglass,
									new Rectangle((int)(pos.X) - xsize / 2, (int)(pos.Y) - ysize / 2, xsize, ysize),
									new Rectangle(0, 300, 1024, 300), Color.Aqua);
								spriteBatch.End();
								device.RenderState.BlendFunction = BlendFunction.Add;
							}

							textEffect.Parameters["texturescroll"].SetValue(textscroll);
							textEffect.Begin();
							textEffect.CurrentTechnique.Passes[0].Begin();
							spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);

							// The white border and the row dividers are drawn under textEffect.
							DrawBorder(spriteBatch, whitepixel, Color.White, 1, (int)pos.X, (int)(pos.Y), xsize, ysize);

							// Each divider is a 4-pixel white line with a 2-pixel black core,
							// drawn at every row boundary.
							for (int j = 1; j < toprow; j++)
							{
								int sy = (int)pos.Y - ysize / 2;
								sy += ysize * j / toprow;

								spriteBatch.Draw(whitepixel, new Rectangle((int)pos.X - xsize / 2, sy - 2, xsize, 4), Color.White);
								spriteBatch.Draw(whitepixel, new Rectangle((int)pos.X - xsize / 2, sy - 1, xsize, 2), Color.Black);
							}

							spriteBatch.End();
							textEffect.CurrentTechnique.Passes[0].End();
							textEffect.End();

							// The aekros bar gets a half-alpha cloud overlay scrolled by 10 texels
							// per enemy frame, relying on wrap addressing.
							if (Enemy.healthbarname[i] == "aekros")
							{
								spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
								device.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
								device.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
								spriteBatch.Draw(clouds,
									new Rectangle((int)(pos.X) - xsize / 2, (int)(pos.Y) - ysize / 2, xsize, ysize),
									new Rectangle(Enemy.healthbardisplay[i].frame * 10, 300, 1024, 300), new Color(Color.White, .5f));
								spriteBatch.End();
							}

							// The next bar starts above this one with a 3-pixel gap.
							healthbaroffset += ysize + 3;
						}
						else
						{
							healthbaroffset += 23;
						}
					}

					// The beat term adds 1 on even beat numbers. Beat 2 at 0.25 gives 1.75, which
					// the Lerp pulls to 1.6. It is then scaled by the squared music warning volume
					// and by 1 − pausepercent.
					float warningvolume = MathHelper.Lerp(1 - (float)(Sound.beatpercent) + (Sound.beatnum + 1) % 2, 1, .2f) * musicwarningvolume * musicwarningvolume * (1 - pausepercent);
					if (warningsound != 1)
						warningvolume = 0;
					if (!player.control || resultsactive)
						warningvolume = 0;

					// Holding three evil weapons forces full volume.
					if (player.GetNumEvilWeapons() == 3)
					{
						warningvolume = 1;
						ulong tf = totalframes;

						// While paused, totalframes is temporarily replaced by the menu animation
						// modulo 512 so the warning keeps animating; it is restored right after
						// the call.
						if (paused)
							totalframes = (ulong)(pause.menuanim % 512);

						DrawHPWarning(warningvolume, spriteBatch);

						totalframes = tf;
					}
					else
						DrawHPWarning(warningvolume, spriteBatch);

					//film filter support
					if ((input.isReplay || replaytoload != null))
					{
						// Replays show film sprocket strips down both screen edges.
						spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
						Color c = new Color(255, 255, 255, 200);
						// Strips are 32 pixels apart, and their start moves with fpsframe within
						// 16 pixels above the top edge.
						for (int x = fpsframe / 2 % 16 - 16; x < screenheight; x += 32)
						{
							spriteBatch.Draw(filmtex, new Rectangle(0, x, 16, 32), c);
							spriteBatch.Draw(filmtex, new Rectangle(screenwidth - 16, x, 16, 32), c);
						}
						spriteBatch.End();
					}

					//score-related stuff
					if (player.control && !inEnemyCutscene && !inDatabase && Cutscene.currentScene != "Exgal" && Cutscene.currentScene != "DoubleMagnaExchikke" && Cutscene.currentScene != "AekrosExplode" && !disableui && !swirlEffect)
					{
						// The score text layer needs player control and no enemy cutscene,
						// database, listed cutscene, disabled UI or swirl.
						spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);

						device.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
						device.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
						if (bigtransitionactive)
						{
							// The transition line sweeps from right to left: tp 0.25 on an
							// 800-wide screen puts the 7-pixel line at x 597.
							float tp = (float)bigtransitionframe / GetBigTransitionTime();
							spriteBatch.Draw(whitepixel, new Rectangle((int)((1f - tp) * screenwidth) - 3, 0, 7, screenheight), Color.White);
							spriteBatch.Draw(binary, new Rectangle(0, 0, screenwidth, screenheight), new Rectangle(-camera, cameray, screenwidth, screenheight), Color.Black);
						}

						font.DrawAllStrings(0);

						spriteBatch.End();
					}
					else if (missionStartScreen != null && !missionStartScreen.IsDone())
					{
						//draw message for missions
						spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
						font.DrawAllStrings(0);
						spriteBatch.End();
					}

					// && binds tighter than ||, so this reads: not mission or endless, or (editor
					// closed and start screen done).
					if ((gamemode != GameMode.Mission && gamemode != GameMode.Endless) || !editmode && missionStartScreen.IsDone())
						if (player.control && !inEnemyCutscene && !inDatabase && Cutscene.currentScene != "Exgal" && Cutscene.currentScene != "DoubleMagnaExchikke" && Cutscene.currentScene != "AekrosExplode")
						{
							// The score UI is hidden during the second form of the Aekros
							// cutscene, when UI is disabled, during the swirl and while recording
							// GIFs.
							if (!(CutsceneMaster is Aekros && ((Aekros)CutsceneMaster).secondform))
							{//during final boss do not draw ui
								if (!disableui && !swirlEffect && !giftracking)
								{
									Scoring.Draw(spriteBatch, font, whitepixel, score, cameramatrix, globaloffsetmatrix, pause.menux < 0);
								}
							}
						}


					// In the hitbox overlay, W selects the color: 0 is red, 1 is green, and any
					// other value is translucent green.
					if (displayhitboxes)
					{
						spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
						foreach (Vector4 v in hitboxes)
						{
							Color c;

							if (v.W == 0)
								c = new Color(255, 0, 0, 255);
							else if (v.W == 1)
								c = new Color(0, 255, 0, 255);
							else
								c = new Color(0, 255, 0, 128);

							// The 64-pixel sprite scaled by Z/32 spans 2·Z pixels, so Z acts as a
							// radius.
							spriteBatch.Draw(particlegraphics, new Vector2(v.X, v.Y), new Rectangle(832, 0, 64, 64), c, 0, new Vector2(32, 32), v.Z / 32, SpriteEffects.None, 0);
						}

						foreach (Rectangle r in hitboxesrect)
						{
							spriteBatch.Draw(whitepixel, r, new Rectangle(0, 0, 1, 1), new Color(255, 0, 0, 128));
						}

						//player hitbox
						Rectangle pr = player.GetDamageHitbox();
						// The player box is shown only without invincibility frames, cyan while
						// rolling and blue otherwise.
						if (player.invincibilityframes == 0)
						{
							if (player.rolling)
								spriteBatch.Draw(whitepixel, pr, new Rectangle(0, 0, 1, 1), new Color(0, 255, 255, 200));
							else
								spriteBatch.Draw(whitepixel, pr, new Rectangle(0, 0, 1, 1), new Color(0, 0, 255, 200));
						}
						spriteBatch.End();
					}

					//Additional layers
					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);

					//foreground in post-processing
					if (!missionStartEffect && !inDatabase || bigtransitionactive)
						if (Cutscene.currentScene != "AekrosExplode" && !swirlEffect)
						{
							// The foreground runs inside the shared batch, skipped during the
							// mission start or database unless the big transition is active.
							DrawForeground();
						}

					//just for aekros cutscene special effects
					if (CutsceneMaster != null && CutsceneMaster is Aekros)
					{
						// The shared batch is closed while the Aekros top layer draws and reopened
						// for the pause menu.
						spriteBatch.End();
						((Aekros)CutsceneMaster).DrawCutsceneTop(spriteBatch, device, enemytexture, maintarget, temptarget);
						spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
					}

					//pause menu
					if (pausepercent > 0 && !menuinvisible && input.DisplaysPauseMenu(pause))
					{
						Rectangle scaledrect;
						Vector2 offset;
						// While pausing, the panel grows from its top-left corner to (screenwidth
						// − 400) × (screenheight − 300) at (200, 150). While unpausing, the source
						// and position move together so it shrinks toward the bottom-right: at 0.5
						// on 800×600 it is 200 × 150 starting at (400, 300).
						if (paused)
						{
							scaledrect = new Rectangle(0, 0, (int)((screenwidth - 400) * pausepercent), (int)((screenheight - 300) * pausepercent));
							offset = new Vector2(200, 150);
						}
						else
						{
							scaledrect = new Rectangle((int)((screenwidth - 400) * (1 - pausepercent)), (int)((screenheight - 300) * (1 - pausepercent)),
							  (int)((screenwidth - 400) * pausepercent), (int)((screenheight - 300) * pausepercent));
							offset = new Vector2(200 + scaledrect.X, 150 + scaledrect.Y);
						}

						// Every pause element adds GetPauseOffset, so the whole menu shifts
						// horizontally as one.
						offset.X += GetPauseOffset();

						spriteBatch.Draw(pausetarget.GetTexture(), offset, scaledrect, Color.White);

						if (pausepercent > 0)
						{
							if (pause.menux < 0)
								spriteBatch.Draw(whitepixel, offset, scaledrect, new Color(0, 0, 0, 0.6f));

							string kickStr = input.GetKeyName("Kick", true) + ": View Game";

							//optionstr
							string optionstr = "";
							if (input.weaponswitchmenu == 0 && pause.menux <= 0 && input.controlscheme == 1)
								optionstr = "" + input.GetKeyName("Switch L", false) + "/" + input.GetKeyName("Switch R", true) + ": Weapon Menu";

							// The font size starts at 20 and drops until the combined texts fit in
							// 390 pixels.
							int sc = 20;
							while (Font.GetStringWidth(kickStr + optionstr, sc) > 390)
								sc--;

							// Texts type in with the pause fade: 19 characters at 0.5 show 9.
							kickStr = kickStr.Substring(0, (int)((float)kickStr.Length * pausepercent));
							Color viewGameColor = new Color(200, 200, 200);
							// When hovered, the View Game text is drawn four times at ±2-pixel
							// offsets, blinking yellow every 15 animation frames.
							if (PauseMenu.submenu == 0 && pause.menux == 1 && pause.menuy <= 1)
								for (int i = -1; i <= 1; i += 2)
									for (int j = -1; j <= 1; j += 2)
									{
										font.DrawStringRightOneFrameShadow(kickStr, new Vector2(screenwidth / 2 + 200 + GetPauseOffset(), screenheight / 2 + 150), (pause.menuanim % 30 < 15) ?
											new Color(255, 255, 0) : new Color(255, 255, 255),
											Color.Black, sc + 2, 22, i * 2, j * 2);
									}
							else
								font.DrawStringRightOneFrameShadow(kickStr, new Vector2(screenwidth / 2 + 200 + GetPauseOffset(), screenheight / 2 + 150), viewGameColor, Color.TransparentBlack, sc, 20, 2, 2);

							if (optionstr != "")
							{
								kickStr = optionstr;
								// The weapon-menu hint is also hidden as the weapon info fades in.
								kickStr = kickStr.Substring(0, (int)((float)kickStr.Length * pausepercent * (1 - pausepercent2)));

								font.DrawStringOneFrameShadow(kickStr, new Vector2(screenwidth / 2 - 200 + GetPauseOffset(), screenheight / 2 + 150), viewGameColor, Color.TransparentBlack, sc, 20, 2, 2);
							}

							kickStr = "";
							// Missions other than exgal and training show number and name, with
							// marathon or hard mode noted. Endless and Pandemonium show the wave
							// and terrain name instead.
							if (gamemode == GameMode.Mission && !IsLevel(mission, "exgal") && !training)
							{
								kickStr = GetLevelNumString(mission, hardmode) + ": " + levelname;

								if (marathonmode)
								{
									if (hardmode)
										kickStr += " (Marathon Hard)";
									else
										kickStr += " (Marathon)";
								}
								else
								{
									if (hardmode)
										kickStr += " (Hard Mode)";
								}
							}
							if (gamemode == GameMode.Endless)
							{
								kickStr = (Enemy.Randomized ? "Pandemonium" : "Endless") + " - Wave " + wavenum;
								kickStr += " (" + GetFullTerrainName(wavenum - 1) + ")";
							}
							kickStr = kickStr.Substring(0, (int)((float)kickStr.Length * pausepercent));
							// An empty title, for example in the main menu, draws no box.
							if (kickStr.Length > 0)
							{
								//draw a pause for missions
								int sx = Font.GetStringWidth(kickStr, 22) + 20;
								// The box is the text width plus 20, 22 pixels tall, 177 pixels
								// above center.
								Rectangle pausetitle = new Rectangle(screenwidth / 2 - sx / 2 + GetPauseOffset(), screenheight / 2 - 177, sx, 22);

								spriteBatch.Draw(whitepixel, pausetitle, Color.White);

								// The 1-pixel inset keeps the white fill visible as a border.
								pausetitle.Inflate(-1, -1);
								// The background is tiled in 270-pixel pieces: a 598-wide inset
								// gives pieces of 270, 270 and 58.
								for (int i = 0; i < pausetitle.Width; i += 270)
								{
									//turn the background into looping, but keep the border without looping
									Rectangle r = pausetitle;
									r.Width -= i;
									if (r.Width > 270)
										r.Width = 270;
									r.X += i;
									spriteBatch.Draw(pauseborder, r, new Rectangle(1, 261, r.Width, pausetitle.Height), Color.White);
								}

								font.DrawStringCenterOneFrameShadow(kickStr, new Vector2(pausetitle.Center.X, pausetitle.Y),
								  Color.White, new Color(0, 0, 0, 0), 22, 22, 2, 2);
							}
						}

						if (pause.nobottombar)
							scaledrect.X += 512;

						spriteBatch.Draw(pauseborder, new Rectangle((int)offset.X, (int)offset.Y, scaledrect.Width, scaledrect.Height), scaledrect, Color.White);

						// A confirm dialog draws a 100×80 box with a rainbow border at the center.
						if (pause.confirming)
						{
							int cx = 100;
							int cy = 80;

							spriteBatch.Draw(whitepixel, new Rectangle(screenwidth / 2 - cx / 2 + GetPauseOffset(), screenheight / 2 - cy / 2, cx, cy), new Color(0, 0, 15));
							spriteBatch.Draw(gradienttrans, new Rectangle(screenwidth / 2 - cx / 2 + GetPauseOffset(), screenheight / 2 - cy / 2, cx, cy), new Color(15, 0, 30));
							DrawBorderRainbow(spriteBatch, whitepixel, gradienttrans, gradientmirror, 1, 1, 1, 2, screenwidth / 2 + GetPauseOffset(), screenheight / 2, cx, cy);
						}

						font.DrawAllStrings(2);
					}

					spriteBatch.End();

					if (pausepercent2 > 0)
					{
						// The weapon info draws while pausepercent2 is above 0.
						DrawWeaponInfo();
					}

					//enemies onscreen info
					if (paused && input.Melee() == input.hold && input.Drop() == input.hold)
					{
						// The enemy list shows each enemy's type name from its twelfth character
						// on, its enemytype and position, in columns 250 pixels wide.
						int xx = 0;
						int yy = 1;
						spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
						spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(0, 0, 0, 100));
						for (int i = 0; i < enemies.Count(); i++)
						{
							string str = enemies[i].GetType().ToString();
							// The Substring call needs type names longer than 11 characters.
							font.DrawStringOneFrameShadow(str.Substring(11) + enemies[i].enemytype + " @ " + (int)enemies[i].position.X + ", " + (int)(enemies[i].position.Y), new Vector2(10 + xx * 250, 10 + yy * 20), Color.White, Color.Black, 20, 20, 2, 2);
							yy++;
							// Each column holds 28 rows, 1 to 28.
							if (yy > 28)
							{
								yy = 1;
								xx++;
							}
						}
						spriteBatch.End();
					}

					//enemy appearing info
					if (enemyappearances != null && gamemode == GameMode.Debug)
					{
						int xx = 0;
						int yy = 0;
						spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
						spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(0, 0, 0, 200));
						for (int i = 0; i < enemyappearances.Count(); i++)
						{
							Color col = Color.White;
							// Entries starting with a space show in yellow. Columns hold 36 rows
							// and entries must be non-empty.
							if (enemyappearances[i][0] == ' ')
								col = Color.Yellow;
							font.DrawStringOneFrameShadow(enemyappearances[i], new Vector2(10 + xx * 200, 10 + yy * 16), col, Color.Black, 16, 16, 2, 2);
							yy++;
							if (yy > 35)
							{
								yy = 0;
								xx++;
							}
						}
						spriteBatch.End();
					}

					// base.Draw runs last, still inside both locks.
					base.Draw(gameTime);
				}
		}
	}
}
