/*
 * Keeps music playback, loading-screen textures and shot-trail rendering in step with play.
 * SetLoadingImage stores two content names and clears doneloadingloadingimage, and
 * SetLoadingImageThread later loads those names and sets the flag, so it must run after
 * SetLoadingImage. UpdateMusicVariations advances a beat clock, steps per-track fades and sends
 * Pitch, Volume, Water and VolumeH variables to the audio engine. Losing window focus pauses
 * active gameplay. DrawShotBlurs redraws last frame's trail texture into an offscreen target,
 * darkens it with noise, adds new trails and then restores the target through SetDefaultTarget.
 */
namespace kitty
{
	using System;
	using System.Linq;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Content;

	public partial class Main : Microsoft.Xna.Framework.Game {

		/// <summary>
		/// Only stores the names, and the textures stay unloaded until SetLoadingImageThread runs,
		/// which is when doneloadingloadingimage becomes true again.
		/// </summary>
		public void SetLoadingImage(string image, string enemy) {
			Main.doneloadingloadingimage = false;
			this.loadingscreen1 = image;
			this.loadingscreen2 = enemy;
		}

		/// <summary>
		/// Reads both names once at the start. An empty enemy name loads no enemy texture.
		/// Otherwise it tries enemy + "loading", then the bare name, then a fixed fallback asset,
		/// and a failure of that last load is not caught.
		/// </summary>
		public void SetLoadingImageThread() {
			string image = this.loadingscreen1;
			string enemy = this.loadingscreen2;
			Main.loading = Content.Load<Texture2D>(image);
			if (enemy != "") {
				try {
					this.loadingenemy = Content.Load<Texture2D>(enemy + "loading");
				} catch (ContentLoadException) {
					try {
						this.loadingenemy = Content.Load<Texture2D>(enemy);
					} catch (ContentLoadException) {
						this.loadingenemy = Content.Load<Texture2D>("database\\makyrooni");
					}
				}
			}
			Main.doneloadingloadingimage = true;
		}

		/// <summary>
		/// With extraupdate set, the beat clock and warning-volume smoothing are skipped, but
		/// fades, water and the trumpet still update. With no music type, beatpercent resets to
		/// zero unless extraupdate is set.
		/// </summary>
		public void UpdateMusicVariations(GameTime gameTime, bool extraupdate)
		{
			if (Main.GetMusicType() > 0)
			{
				if (!extraupdate)
				{
					// The pitch is treated as octaves, so 2^pitch is a speed factor: 1 gives 2 and
					// -1 gives 0.5.
					float musicpitch = (float)Math.Pow(2.0, (double)Sound.lastmusicpitch);
					DateTime lastbeat = Sound.lastbeat;
					DateTime utcnow = DateTime.UtcNow;
					if (lastbeat.Ticks != utcnow.Ticks)
					{
						Sound.lastbeat = utcnow;
						// Ticks are 100 ns, so dividing by 10000 and 1000 gives seconds, which are
						// multiplied by beats per second and speed. For example, 50 ms at tempo
						// 120 and pitch 0 adds 0.05 * 2 * 1 = 0.1 beat.
						Sound.beatpercent += (Sound.lastbeat.Ticks - lastbeat.Ticks) / 10000.0 / 1000.0 * (Sound.musictempo / 60.0) * (double)musicpitch;
						Sound.musicpitch = MathHelper.Clamp(Sound.musicpitch, -1f, 1f);
						Sound.lastmusicpitch = Sound.musicpitch;
						Sound.audioEngine.SetGlobalVariable("Pitch", Sound.musicpitch);
					}
					// Only one beat is taken per call, so after a long stall beatpercent stays
					// above 1 and the following calls each set onbeat until it drops below 1.
					if (Sound.beatpercent >= 1.0)
					{
						Sound.beatpercent -= 1.0;
						Sound.beatnum += 1L;
						Main.onbeat = true;
					}
					else
					{
						Main.onbeat = false;
					}
				}
				for (int i = 0; i < Main.musicfade.Length; i++)
				{
					if (Main.musicfade[i])
					{
						// For song 7, outside edit mode, track 1 waits until beat 39 and track 0
						// only fades when its step is at least 0.9.
						if ((Sound.currentsong != 7 || i != 1 || Sound.beatnum >= 39L || Main.editmode) && (Sound.currentsong != 7 || i != 0 || Main.musicfadeadd[i] >= 0.9f || Main.editmode))
						{
							Main.musicfadepercent[i] += Main.musicfadeadd[i];
							if (Main.musicfadepercent[i] >= 1f)
							{
								Main.musicfadepercent[i] = 1f;
								Main.musicfade[i] = false;
							}
							if (Main.musicfadepercent[i] <= 0f)
							{
								Main.musicfadepercent[i] = 0f;
								Main.musicfade[i] = false;
							}
							// For song 7, track 1 drives pitch instead of volume, reaching 1/12 at
							// full fade, and ends the loop.
							if (Sound.currentsong == 7 && i == 1)
							{
								Sound.musicpitch = Main.musicfadepercent[i] * 1f / 12f;
								break;
							}
							else if (i <= Sound.GetNumMusicTracks(Sound.currentsong))
							{
								// Values strictly between 0 and 1 are squeezed into 0.25–0.75 and
								// then mapped by log base 96 of (v*96). So 1 stays 1, 0.5 becomes
								// log96(48) ≈ 0.85, and 0 gives negative infinity.
								float musicfadevolume = Main.musicfadepercent[i] * Main.musicvolume[i];
								if (musicfadevolume != 0f && musicfadevolume != 1f)
								{
									musicfadevolume = MathHelper.Lerp(0.25f, 0.75f, musicfadevolume);
								}
								musicfadevolume = (float)Math.Log(musicfadevolume * 96f) / (float)Math.Log(96.0);
								// Only indices below the track count set a variable, with index 0
								// setting Volume1. The value is scaled by 1.09 and capped at 1.3.
								if (i < Sound.GetNumMusicTracks(Sound.currentsong))
								{
									Sound.audioEngine.SetGlobalVariable("Volume" + Convert.ToString(i + 1), Math.Min(musicfadevolume * 1.09f, 1.3f));
								}
							}
							else
							{
								break;
							}
						}
					}
				}
				if (Main.player != null && (Main.gamemode == GameMode.Mission || Main.gamemode == GameMode.Endless || Main.gamemode == GameMode.Debug) && !Main.editmode && !Main.waterIsLava && (Main.missionStartScreen == null || Main.missionStartScreen.IsDone()))
				{
					// The player's distance from the water line is scaled by 50 pixels and shifted
					// into 0–1. Being 25 above it (smaller Y) gives 0, and 25 below gives 1.
					float waterdistmod = MathHelper.Clamp((Main.player.positioncenter().Y - Main.waterlevel) / 50f, -0.5f, 0.5f) + 0.5f;
					if (Main.IsWaterFlippedVertically())
					{
						waterdistmod = 1f - waterdistmod;
					}
					// Forces zero when the water level equals playheight, before the weather blend
					// is applied.
					if (Main.waterlevel == Main.playheight)
					{
						waterdistmod = 0f;
					}
					if (Main.IsWeather(WeatherEffect.Thunder))
					{
						waterdistmod = MathHelper.Lerp(waterdistmod, 1f, 0.7f);
					}
					else if (Main.IsWeather(WeatherEffect.Rain))
					{
						waterdistmod = MathHelper.Lerp(waterdistmod, 1f, 0.4f);
					}
					// The tiny sine of beatnum makes the value differ slightly on each beat.
					Sound.audioEngine.SetGlobalVariable("Water", (waterdistmod * 0.9f + (float)Math.Sin((double)Sound.beatnum) * 0.0005f) / 1.5f);
				}
				else
				{
					Sound.audioEngine.SetGlobalVariable("Water", (float)Math.Sin((double)Sound.beatnum) * 0.00001f);
				}
				if (!Main.paused)
				{
					Main.Gehligrukai.PlayTrumpet();
				}
				if (Main.musicwarningpercent > 0f)
				{
					// Decays by 1/450 per call, so a full warning fades out over 450 calls.
					Main.musicwarningpercent -= 0.00222222228f;
					if (Main.musicwarningpercent < 0f)
					{
						Main.musicwarningpercent = 0f;
					}
				}
				if (Main.player.hitpoints == 1 && Main.player.enemycontrolling == null)
				{
					Main.musicwarningpercent = 1f;
				}
				if (!extraupdate)
				{
					float warningvolumein;
					if (Main.player.enemycontrolling != null)
					{
						// Damage fraction minus 0.5, clamped to -0.1..0.5, using the controlled
						// enemy's health when there is one.
						warningvolumein = MathHelper.Clamp((float)(Main.player.enemycontrolling.hitpointmax - Main.player.enemycontrolling.hitpoints) / (float)Main.player.enemycontrolling.hitpointmax - 0.5f, -0.1f, 0.5f);
					}
					else
					{
						warningvolumein = MathHelper.Clamp((float)(Main.player.GetMaxHP() - Main.player.hitpoints) / (float)Main.player.GetMaxHP() - 0.5f, -0.1f, 0.5f);
					}
					// Values at or above half damage are remapped into 0.7–1.0. For example, a
					// fraction of 0.75 gives 0.25*0.6+0.7 = 0.85, which is then scaled by 0.85–1.0
					// according to musicwarningpercent.
					if (warningvolumein >= 0f)
					{
						warningvolumein *= 0.6f;
						warningvolumein += 0.7f;
					}
					warningvolumein = MathHelper.Clamp(warningvolumein * (0.85f + 0.15f * Main.musicwarningpercent), 0f, 1f);
					if (Main.warningsound == 0 || Main.editmode)
					{
						warningvolumein = 0f;
					}
					// Eases toward the target, moving 1/70 of the way toward two thirds of it
					// while paused or on results, and 1/10 of the way otherwise.
					if (this.resultsactive || Main.paused)
					{
						Main.musicwarningvolume += (warningvolumein / 1.5f - Main.musicwarningvolume) / 70f;
					}
					else
					{
						Main.musicwarningvolume += (warningvolumein - Main.musicwarningvolume) / 10f;
					}
					if (Main.gamemode != GameMode.SoundTest && !Main.exitinggame)
					{
						// A quarter-sine curve, so a volume of 0.5 gives sin 45° ≈ 0.71.
						Sound.audioEngine.SetGlobalVariable("VolumeH", (float)Math.Sin((double)MathHelper.ToRadians(Main.musicwarningvolume * 90f)) * 1f);
					}
				}
			}
			else
			{
				if (!extraupdate)
				{
					Sound.beatpercent = 0.0;
				}
			}
		}

		/// <summary>
		/// Pauses only in Endless, Debug, or Mission outside edit mode with player control, and
		/// never during a replay, results screen, database or existing pause. It repeats the
		/// in-game pause setup and plays the pause sound.
		/// </summary>
		protected override void OnDeactivated(object sender, EventArgs args) {
			Main.isactive = false;
			base.OnDeactivated(sender, args);
			if (Main.gamemode == GameMode.Endless || (Main.gamemode == GameMode.Mission && !Main.editmode && Main.player.control) || Main.gamemode == GameMode.Debug) {
				if (!Main.paused && !this.resultsactive && !Main.inDatabase && !input.isReplay) {
					this.pause.InitInGame();
					Main.paused = true;
					Main.pausetimer = 30;
					Main.pausepercent = 0f;
					Main.pausepercent2 = 0f;
					this.pause.Init(base.Content, this.font, Main.input, 0, 0);
					this.scrollarrowl = 0f;
					this.scrollarrowr = 0f;
					Sound.Play("pause", 1f);
				}
			}
		}

		protected override void OnActivated(object sender, EventArgs args) {
			Main.isactive = true;
			base.OnActivated(sender, args);
		}

		/// <summary>
		/// When onlycheatlasers is set, the old texture is copied without the camera offset, the
		/// noise pass is skipped, and only player-controlled enemy shot trails are drawn, along
		/// with DrawPlayerShotBlur.
		/// </summary>
		public void DrawShotBlurs(bool onlycheatlasers) {
			if (Main.GetGraphicMode() == GraphicMode.Ugly && !Main.clearpixeltrailtarget) {
				return;
			}
			// The depth buffer is detached while drawing into the trail target and put back at the
			// end.
			this.oldbuffer = Main.device.DepthStencilBuffer;
			Main.device.DepthStencilBuffer = null;
			Main.device.SetRenderTarget(0, this.pixeltrailtarget);
			this.spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
			Main.device.Clear(ClearOptions.Target, Color.Black, 1f, 0);
			if (onlycheatlasers) {
				this.spriteBatch.Draw(this.lastblurtexture, new Rectangle(0, 0, Main.screenwidth, Main.screenheight), new Rectangle?(new Rectangle(0, 0, Main.screenwidth, Main.screenheight)), Color.White);
			} else {
				// Shifts the old trails by the camera movement.
				this.spriteBatch.Draw(this.lastblurtexture, new Rectangle(Main.cameramove, Main.cameramovey, Main.screenwidth, Main.screenheight), new Rectangle?(new Rectangle(0, 0, Main.screenwidth, Main.screenheight)), Color.White);
			}
			this.spriteBatch.End();
			this.spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
			// When a clear was requested, only a full-screen subtract pass is drawn and no new
			// trails are added. The flag is reset at the end.
			if (Main.clearpixeltrailtarget) {
				Main.device.RenderState.BlendFunction = BlendFunction.Subtract;
				this.spriteBatch.Draw(Main.whitepixel, new Rectangle(0, 0, Main.screenwidth, Main.screenheight), Color.Black);
				Main.device.RenderState.BlendFunction = BlendFunction.Add;
			} else {
				// Noise is subtracted every other frame while the Particles cheat is active and
				// every frame otherwise. Outside Shiny mode, a second offset pass on every fourth
				// frame darkens more.
				if (!onlycheatlasers && (this.frame % 2 == 0 || !Cheats.Active(Cheat.Particles))) {
					Main.device.RenderState.BlendFunction = BlendFunction.Subtract;
					TileImage(Main.noise, new Vector2((float)(this.frame * 25 % 256 - 256), (float)((this.frame / 5 * 245 % 256) - 256)), new Rectangle?(new Rectangle(0, 0, 256, 256)), Color.Black, 4, 3);
					if (Main.GetGraphicMode() != GraphicMode.Shiny && this.frame % 4 == 0) {
						TileImage(Main.noise, new Vector2((float)(this.frame * 25 % 256 - 256), (float)((this.frame / 5 * 245 + 128) % 256 - 256)), new Rectangle?(new Rectangle(0, 0, 256, 256)), Color.Black, 4, 3);
					}
				}
				Main.device.RenderState.BlendFunction = BlendFunction.Add;
				this.DrawPlayerShotBlur(onlycheatlasers);
				for (int i = Main.enemyshots.Count<EnemyShot>() - 1; i >= 0; i--) {
					if (Main.enemyshots[i].isPlayerControlled || !onlycheatlasers) {
						Main.enemyshots[i].DrawTrail(this.spriteBatch, this.enemytexture, this.shotgraphics, new Vector2((float)(-Main.cameramove), (float)(-Main.cameray)));
					}
				}
			}
			this.spriteBatch.End();
			Main.SetDefaultTarget(Main.device);
			// The result becomes the next call's starting image, which is how trails carry over
			// and fade across frames.
			this.lastblurtexture = this.pixeltrailtarget.GetTexture();
			Main.device.DepthStencilBuffer = this.oldbuffer;
			Main.clearpixeltrailtarget = false;
		}

		/// <summary>
		/// Uses finaltarget when the width isn't 800, there is a side border, or the game is
		/// exiting. Otherwise it draws to the back buffer.
		/// </summary>
		public static void SetDefaultTarget(GraphicsDevice device) {
			if (Main.screenwidthd != 800 || Main.sideborder > 0 || Main.exitinggame) {
				device.SetRenderTarget(0, Main.finaltarget);
				return;
			}
			device.SetRenderTarget(0, null);
		}
	}

}
