/*
 * Sets up one sword attack of the AstralBlade shot and then sends each frame's update to the
 * routine for that attack. Init tries the BeamProjectile and Dash overrides first. A player-owned
 * shot then reads held input: down on ground, down in the air, up, or else the next combo swipe.
 * An enemy-owned shot uses the matching override instead. Each branch sets power, damage,
 * direction, cooldown and sounds, and shared code at the end places the shot at its owner, halves
 * values when power is 0 and writes the energy cost to Main.ammousageboki[19]. Update dispatches
 * on attacktype, so it depends on Init having set it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO.Compression;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using System.Security.Cryptography;
using System.Linq;
using System.Windows.Forms;

namespace kitty
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public partial class Main : Microsoft.Xna.Framework.Game
	{
		public partial class AstralBlade : Main.PlayerShot
		{
			/// <summary>
			/// For a player-owned shot, typeoverride matters only as BeamProjectile or Dash;
			/// otherwise input picks the attack. powerOverride becomes power for enemy shots and
			/// for BeamProjectile, and is always stored in poweroverride.
			/// </summary>
			public void Init(Main.AstralBlade.SwordTypeOverride typeoverride, int powerOverride)
			{
				// energycost is the cost written to ammousageboki[19] at the end; each branch sets
				// it (Dash, Down, Up and Normal3 6, Beam 12) and it is halved when power is 0, so
				// a cost of 6 becomes 3.
				int energycost = 0;
				// paysenergy starts true only when a player owns the shot; any ArikanD or ArikanS alive
				// clears it, and then the cost is written as 0 instead of energycost.
				bool paysenergy = this.player != null;
				for (int i = 0; i < Enumerable.Count<Main.Enemy>(Main.enemies); i++)
				{
					if (Main.enemies[i] is Main.ArikanD || Main.enemies[i] is Main.ArikanS)
					{
						paysenergy = false;
					}
				}
				// The single shot type 19 matches the ammousageboki index that the cost is written
				// to.
				this.originalshottypes = new int[]{19};
				this.dashslicepositions = new List<Vector2>();
				this.shotid = Main.NewShotID();
				this.framesuntilshot = -1;
				this.timeslowimmune = true;
				this.piercebarriers = true;
				// BeamProjectile sets no energycost, so it costs 0. Its damage of 36 drops to 18
				// when powerOverride is 0.
				if (typeoverride == Main.AstralBlade.SwordTypeOverride.BeamProjectile)
				{
					if (!this.ownedbyenemy)
					{
						// When not owned by an enemy, player must be non-null; otherwise arikan
						// must be. This holds for every owner lookup below.
						this.direction = this.player.direction;
					}
					else
					{
						this.direction = this.arikan.direction;
					}
					this.power = powerOverride;
					this.attacktype = Main.AstralBlade.SwordType.BeamProjectile;
					this.damage = 36;
				}
				else
				{
					if (typeoverride == Main.AstralBlade.SwordTypeOverride.Dash)
					{
						energycost = 6;
						if (!this.ownedbyenemy)
						{
							// Each attack passes its own index to GetAstralPower: Beam 0, Up 1,
							// third swipe 2, Down 3, Dash 4.
							this.power = this.player.GetAstralPower(ref this.player.astralpower, 4, true);
							this.SetCooldown(32f);
							this.direction = this.player.direction;
						}
						else
						{
							this.power = powerOverride;
							this.direction = this.arikan.direction;
						}
						this.attacktype = Main.AstralBlade.SwordType.Dash;
						// Since attacktype is already Dash, this call runs UpdateDash once inside
						// Init, before position is taken from the owner further down.
						this.Update();
						if (!this.ownedbyenemy)
						{
							this.player.SetPlayerAnim(34);
						}
						this.damage = 36;
						// Worked damage: at power 2 or more it is 50; at power 0 it starts at 36
						// and the halving at the end gives 18.
						if (this.power >= 2)
						{
							this.damage = 50;
						}
						this.PlaySoundsBoki(new int[]{1, 5}, 1f);
						if (this.power == 0)
						{
							Sound.Play("ninja", 0.3f, 1f);
						}
						else
						{
							Sound.Play("ninja", 0.4f, 0.7f);
						}
						if (this.power >= 2)
						{
							Sound.Play("ninja", 1f, 0f);
							Sound.Play("ninja", 1f, 1f);
						}
					}
					else
					{
						// The checks are ordered: down on ground, then down in the air, then up.
						// Holding down and up together therefore gives Beam or Down, never Up.
						if ((!this.ownedbyenemy && Main.input.Down() != 0 && this.player.onground && this.player.control) || (this.ownedbyenemy && typeoverride == Main.AstralBlade.SwordTypeOverride.Beam))
						{
							energycost = 12;
							this.PlaySoundsBoki(new int[]{1, 5}, 1f);
							if (!this.ownedbyenemy)
							{
								this.power = this.player.GetAstralPower(ref this.player.astralpower, 0, true);
								this.player.SetPlayerAnim(36, true);
								this.SetCooldown(30f);
								this.player.lockedframes = 18;
							}
							else
							{
								this.power = powerOverride;
							}
							this.attacktype = Main.AstralBlade.SwordType.Beam;
							// At power 0 this becomes 7, because integer division of 15 by 2
							// rounds down.
							this.damage = 15;
							Sound.Play("laser4", 0.8f, 1f);
							if (this.power > 0)
							{
								Sound.Play("laser4", 1f, 0.5f);
								Sound.Play("laser4", 0.7f, 0f);
							}
						}
						else
						{
							if ((!this.ownedbyenemy && Main.input.Down() != 0 && !this.player.onground && this.player.control) || (this.ownedbyenemy && typeoverride == Main.AstralBlade.SwordTypeOverride.Down))
							{
								energycost = 6;
								Sound.Play("pulse", 0.3f, 0f);
								Sound.Play("pulse", 0.3f, -0.1f);
								Sound.Play("charge", 1f, 1f);
								if (!this.ownedbyenemy)
								{
									this.power = this.player.GetAstralPower(ref this.player.astralpower, 3, true);
									this.direction = this.player.direction;
									this.SetCooldown(30f);
									this.player.lockedframes = 40;
								}
								else
								{
									this.direction = this.arikan.direction;
									this.power = powerOverride;
								}
								this.attacktype = Main.AstralBlade.SwordType.Down;
								this.damage = 30;
							}
							else
							{
								if ((!this.ownedbyenemy && Main.input.Up() != 0 && this.player.control) || (this.ownedbyenemy && typeoverride == Main.AstralBlade.SwordTypeOverride.Up))
								{
									energycost = 6;
									if (!this.ownedbyenemy)
									{
										this.power = this.player.GetAstralPower(ref this.player.astralpower, 1, true);
										this.player.SetPlayerAnim(37);
										this.player.lockedframes = 30;
										// Higher power shortens the Up cooldown: 40 at power 0, 29
										// at power 1 and 25 above that.
										if (this.power == 0)
										{
											this.SetCooldown(40f);
										}
										else
										{
											if (this.power == 1)
											{
												this.SetCooldown(29f);
											}
											else
											{
												this.SetCooldown(25f);
											}
										}
									}
									else
									{
										this.power = powerOverride;
									}
									this.attacktype = Main.AstralBlade.SwordType.Up;
									this.damage = 28;
									this.PlaySoundsBoki(new int[]{1, 5}, 1f);
									Sound.Play("harshlaser", 0.65f, 1f);
									Sound.Play("harshlaser", 0.65f, 0f);
								}
								else
								{
									if (!this.ownedbyenemy)
									{
										this.direction = this.player.direction;
										// The swipe counter is used directly as the SwordType
										// value. It cycles 0, 1, 2, 0 through the increment and
										// wrap below.
										this.attacktype = (Main.AstralBlade.SwordType)this.player.swordswipenum;
										int swordswipenum = this.player.swordswipenum;
										this.power = 0;
										// Only swipe 2 draws astral power. Swipes 0 and 1 stay at
										// power 0, so their damage of 20 is halved to 10.
										if (swordswipenum == 0)
										{
											this.player.SetPlayerAnim(34);
										}
										if (swordswipenum == 1)
										{
											this.player.SetPlayerAnim(36);
										}
										if (swordswipenum == 2)
										{
											this.player.SetPlayerAnim(37);
											if (!this.ownedbyenemy)
											{
												this.power = this.player.GetAstralPower(ref this.player.astralpower, 2, true);
											}
											else
											{
												this.power = powerOverride;
											}
										}
										this.player.swordswipenum++;
										if (this.player.swordswipenum > 2)
										{
											this.player.swordswipenum = 0;
										}
									}
									else
									{
										this.power = powerOverride;
										// For enemies, Combo gives a Normal1 swing with combo set.
										// Normal2 also sets combo, and Normal3 keeps powerOverride
										// as its power.
										if (typeoverride == Main.AstralBlade.SwordTypeOverride.Normal1 || typeoverride == Main.AstralBlade.SwordTypeOverride.Combo)
										{
											this.attacktype = Main.AstralBlade.SwordType.Normal1;
											this.power = 0;
											if (typeoverride == Main.AstralBlade.SwordTypeOverride.Combo)
											{
												this.combo = true;
											}
										}
										if (typeoverride == Main.AstralBlade.SwordTypeOverride.Normal2)
										{
											this.attacktype = Main.AstralBlade.SwordType.Normal2;
											this.power = 0;
											this.combo = true;
										}
										if (typeoverride == Main.AstralBlade.SwordTypeOverride.Normal3)
										{
											this.attacktype = Main.AstralBlade.SwordType.Normal3;
										}
										if (!this.ownedbyenemy)
										{
											this.player.swordswipenum++;
											if (this.player.swordswipenum > 2)
											{
												this.player.swordswipenum = 0;
											}
										}
									}
									this.damage = 20;
									if (this.power >= 2)
									{
										this.damage = 30;
									}
								}
							}
						}
					}
				}
				if (!this.ownedbyenemy)
				{
					// The player's blade starts at the hand offset from the player's position. An
					// enemy's blade starts at the arikan position.
					this.position = this.player.position;
					this.position += this.player.handpos;
				}
				else
				{
					this.position = this.arikan.position;
				}
				// The old absolute position is saved before it is recomputed. The new one is the
				// world position minus the camera offset, so x 500 with camera 200 gives 300.
				this.positionabsolutelastframe = this.positionabsolute;
				this.positionabsolute = this.position - new Vector2((float)Main.camera, 0f);
				this.time = 0f;
				this.delete = false;
				// The projectile is moved one brickheight ahead of its owner in the facing
				// direction. With direction -1 it sits one brickheight to the left.
				if (this.attacktype == Main.AstralBlade.SwordType.BeamProjectile)
				{
					if (!this.ownedbyenemy)
					{
						this.position = this.player.positioncenter() + new Vector2((float)(this.player.direction * brickheight), 0f);
					}
					else
					{
						this.position = this.arikan.position + new Vector2((float)(this.arikan.direction * brickheight), 0f);
					}
				}
				// Cooldown and combotimer shrink as speed grows, with the cast truncating. At
				// speed 2 they are 5 and 10; at speed 3 they are 3 and 6.
				if (this.attacktype == Main.AstralBlade.SwordType.Normal1 || this.attacktype == Main.AstralBlade.SwordType.Normal2)
				{
					if (!this.ownedbyenemy)
					{
						this.SetCooldown((int)(10f / this.speed));
						this.player.lockedframes = 18;
						this.player.combotimer = (int)(20f / this.speed);
					}
					this.PlaySoundsBoki(new int[]{1, 5}, 1f);
					Sound.Play("harshlaser", 0.5f, 1f);
				}
				else
				{
					if (this.attacktype == Main.AstralBlade.SwordType.Normal3)
					{
						// The combo branch sets no cost, so Normal3 gets its cost of 6 here. This
						// applies whether the shot is enemy-owned or not.
						energycost = 6;
						if (!this.ownedbyenemy)
						{
							this.SetCooldown(20f);
							this.player.lockedframes = 38;
							this.SetCooldown(20f);
						}
						// An extra sound index 7 plays only when the third swipe has power.
						if (this.power > 0)
						{
							this.PlaySoundsBoki(new int[]{1, 5, 7}, 1f);
						}
						else
						{
							this.PlaySoundsBoki(new int[]{1, 5}, 1f);
						}
						Sound.Play("harshlaser", 0.65f, 1f);
						Sound.Play("harshlaser", 0.65f, 0f);
						if (this.power == 1)
						{
							Sound.Play("flame", 0.5f, 1f);
						}
						if (this.power >= 2)
						{
							Sound.Play("flame", 1f, 0.3f);
						}
					}
				}
				this.lastposition = this.position;
				// Halving is applied after every branch, to damage and to energycost alike, and
				// rounds down: 15 becomes 7 and 6 becomes 3.
				if (this.power == 0)
				{
					this.damage /= 2;
				}
				this.poweroverride = powerOverride;
				if (this.power == 0)
				{
					energycost /= 2;
				}
				// The cost write ends Init here, so the zero below is written only when paysenergy
				// is false.
				if (paysenergy)
				{
					Main.ammousageboki[19] = energycost;
					return;
				}
				Main.ammousageboki[19] = 0;
			}
			
			/// <summary>
			/// Normal1, Normal2, Normal3, Beam and Up share UpdateNormal. Dash, BeamProjectile and
			/// Down each have their own routine, and any other attacktype does nothing per frame.
			/// </summary>
			public override void Update()
			{
				if (this.attacktype == Main.AstralBlade.SwordType.Normal1 || this.attacktype == Main.AstralBlade.SwordType.Normal2 || this.attacktype == Main.AstralBlade.SwordType.Normal3 || this.attacktype == Main.AstralBlade.SwordType.Beam || this.attacktype == Main.AstralBlade.SwordType.Up)
				{
					this.UpdateNormal();
					return;
				}
				if (this.attacktype == Main.AstralBlade.SwordType.Dash)
				{
					this.UpdateDash();
					return;
				}
				if (this.attacktype == Main.AstralBlade.SwordType.BeamProjectile)
				{
					this.UpdateBeam();
					return;
				}
				if (this.attacktype == Main.AstralBlade.SwordType.Down)
				{
					this.UpdateDownstab();
				}
			}
		}
	}
}
