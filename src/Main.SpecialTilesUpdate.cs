/*
 * Advances every special tile by one frame: metal and crystal blocks, shot barriers, platforms and
 * conveyors, spikes, enemy-locking blocks, lava columns and burning decorations. The main list
 * `specialobjects` is walked from the end so entries can be removed in place, and the `type` field
 * picks one branch per entry. Platforms move the player, enemies and item pickups standing on
 * them. Lava in `specialobjectsacid` and decorations in `specialobjectsdecorations` are handled
 * after that. Shared static state in `SpecialTile` (three conveyor loudness levels, the crystal
 * damage array) is read and written across entries and turned into looping sounds at the end.
 * `lavatimer` is advanced last, so the lava gates see this frame's value.
 */
using System;
using System.IO.Compression;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Text = System.Text;
using Color = Microsoft.Xna.Framework.Graphics.Color;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using static kitty.Main;

namespace kitty{
	public partial class Main:Game{

		/// <summary>
		/// Meant to run once per game frame. The per-frame constants below (fades of 1/60, 1/40 and
		/// 1/30, 300-frame respawns) are counted in calls to this method. The three conveyor
		/// loudness levels carry over between calls and only decay here.
		/// </summary>
		public static void UpdateSpecialTiles(){
		    // These two flags are shared by all type 5 blocks in one call. Each of the two portal
		    // sounds therefore plays at most once per frame, even when several blocks cross the
		    // same threshold together.
		    bool playsndacidblock = false;
			bool playsndlavafall = false;
			// Each conveyor level loses 1/60 per call and is clamped at 0. A level of 1 dies out
			// after 60 frames unless a nearby conveyor raises it again later in this call. The
			// looping sounds at the end start while a level is above 0 and stop when it reaches 0.
			SpecialTile.conveyorvolume1 -= 1f / 60f;
			SpecialTile.conveyorvolume2 -= 1f / 60f;
			SpecialTile.conveyorvolume3 -= 1f / 60f;
			if(SpecialTile.conveyorvolume1 < 0){
				SpecialTile.conveyorvolume1 = 0;
			}
			if(SpecialTile.conveyorvolume2 < 0){
				SpecialTile.conveyorvolume2 = 0;
			}
			if(SpecialTile.conveyorvolume3 < 0){
				SpecialTile.conveyorvolume3 = 0;
			}
			// Created only when a type 5 block releases its enemy queue this frame. The Konthet
			// entries collected into it are given their protection targets after every tile has
			// been updated.
			List<EnemyQueue> konthets = null;
			// The player's damage hitbox is read once, before any platform moves the player. Every
			// spike check in this call compares against this snapshot.
			Rectangle playerhitbox = player.GetDamageHitbox();
			// Set when any crystal block applies `SpecialTile.damages`. The array is replaced with
			// a zeroed one only at the end of a frame where this happened, so damage entered
			// earlier is kept until some crystal applies it.
			bool damagesdone = false;
			// A value from 0 to 9 chosen once per frame. Only spikes whose list index mod 10
			// equals it check their terrain support this frame, so each spike is checked on about
			// one frame in ten.
			int rnd = rand.Next(0, 10);
			// The loop runs backwards so `RemoveAt(i)` only shifts entries that have already been
			// visited. Branches use `continue` after removing so that no further code reads the
			// removed slot.
			for(int i = specialobjects.Count() - 1;i >= 0;i--){
				// The index is checked again against the current count. This keeps an entry that
				// was removed while the loop was running from being read out of range.
				if(i < specialobjects.Count()){
					// Type 0 is a block that can be tied to an enemy (`lockenemy`) or to a queued
					// enemy (`lockenemyqueue`). A nonzero `crystalid` makes it a crystal that
					// shares damage with every block carrying the same id.
					if(specialobjects[i].type == 0){
						// In Mission edit mode, a queue link whose entry is no longer in
						// `enemyqueue` is cleared. Without this, the block would stay tied to an
						// enemy that can never spawn.
						if(gamemode == GameMode.Mission && editmode && enemyqueue != null && !enemyqueue.Contains(specialobjects[i].lockenemyqueue)){
							specialobjects[i].lockenemyqueue = null;
						}
						bool skipdraw = false;
						//shake
						specialobjects[i].animation4 -= 0.04f;
						if(specialobjects[i].animation4 < 0){
							specialobjects[i].animation4 = 0;
							// A fresh `Random` seeded from `crystalid * 1000`, the frame number
							// mod 6000 and the block's left edge gives a result fixed for that
							// block and frame, and leaves the shared `rand` untouched. For
							// example, crystalid 2, frame 6123 and left edge 40 give seed 2000 +
							// 123 + 40 = 2163.
							if(new Random(specialobjects[i].crystalid * 1000 + (int)(totalframes % 6000) + specialobjects[i].rect.Left).Next(0, 120)== 0){
								specialobjects[i].animation4 = 1 + (int)((uint)totalframes & 1);
							}
						}
						// Glitter particles appear on crystal blocks, and on any type 0 block in a
						// Cave or CaveDark foreground whose `fgtypecolor` is not 1. The whole
						// section, crystal damage included, is skipped while `Training.active` is
						// set.
						if(specialobjects[i].crystalid > 0 || ((bg.fgtype == ForegroundType.Cave || bg.fgtype == ForegroundType.CaveDark) && bg.fgtypecolor != 1)){
							if(!Training.active){
								// `shards` is the block area times 0.005. Each pass of the loop
								// spawns at most one particle with probability `shards`/1000, then
								// removes 1000. A 64x64 block gives 20.48, so about a 2% chance of
								// one particle per frame; an area above 200000 would guarantee one
								// particle per full 1000.
								float shards = specialobjects[i].rect.Width * specialobjects[i].rect.Height * 0.005f;
								while(rand.Next(0, 1000) < shards){
									Vector2 particlepos = new Vector2(rand.Next(specialobjects[i].rect.Left, specialobjects[i].rect.Right) + camera, rand.Next(specialobjects[i].rect.Top, specialobjects[i].rect.Bottom));
									Color partcol;
									// Against a Shadow background the particle is white with alpha
									// taken from `brickheight`; otherwise it is plain white.
									if(bg.backgroundType == BackgroundType.Shadow){
										partcol = new Color((byte)255, (byte)255, (byte)255, (byte)brickheight);
									}else{
										partcol = Color.White;
									}
									// The particle's velocity is its offset from the block centre
									// divided by the block size. A point on the right edge of a
									// 64-wide block therefore moves right at 0.5 per frame, and
									// points near the centre barely move.
									if(OnScreen(particlepos) && bg.groundtexnum >= 0){
										new Particle(particlepos, (particlepos - new Vector2(specialobjects[i].rect.Center.X + camera, specialobjects[i].rect.Center.Y)) / new Vector2(specialobjects[i].rect.Width, specialobjects[i].rect.Height), 2, 1, 0, partcol, partcol, 3, 40);
									}
									shards -= 1000;
								}
								// `SpecialTile.damages` is indexed by `crystalid`. Every block
								// with the same id receives the same damage in the same frame,
								// which is why the array is only cleared after the loop.
								if(SpecialTile.damages[specialobjects[i].crystalid] > 0){
									int crystalshardsbefore = (int)Math.Ceiling(3f * specialobjects[i].hitpoints / specialobjects[i].MaxHP());
									if(crystalshardsbefore > 3){
										crystalshardsbefore = 3;
									}
									// Each unit of stored damage adds 30 hitpoints. The stored
									// value is a byte, so at most 255 units (7650 hitpoints)
									// arrive per frame.
									specialobjects[i].hitpoints += SpecialTile.damages[specialobjects[i].crystalid] * 30;
									damagesdone = true;
									specialobjects[i].animation3 = 0.5f;
									int crystalshardsafter = (int)Math.Ceiling(3f * specialobjects[i].hitpoints / specialobjects[i].MaxHP());
									if(crystalshardsafter > 3){
										crystalshardsafter = 3;
									}
									if(crystalshardsbefore != crystalshardsafter){
										specialobjects[i].animation3 = 1;
										// The glass volume falls off with the player's distance to
										// the block centre. The centre is converted to screen
										// space by adding `camera` and wrapped with `Loop` first.
										Sound.Play("glass", Sound.GetVolumeMultPlayerProximity(Loop(new Vector2(specialobjects[i].rect.Center.X + camera, specialobjects[i].rect.Center.Y)), 500, 800));
										// `shards2` is the block's width plus height. Each loop
										// pass spawns four shards, one from each edge moving
										// outward, with probability `shards2`/100, then subtracts
										// 100. A 64x64 block gives 128: one certain pass and a 28%
										// chance of a second.
										float shards2 = specialobjects[i].rect.Width + specialobjects[i].rect.Height;
										while(rand.Next(0, 100) < shards2){
											new Particle(new Vector2(rand.Next(specialobjects[i].rect.Left, specialobjects[i].rect.Right) + camera, specialobjects[i].rect.Top), new Vector2(RandUnit(), (float)rand.NextDouble() * -1), 5, 1, 0, new Color((float)rand.NextDouble() * 0.5f + 0.5f, 0.5f, 1), Color.TransparentWhite, 0, rand.Next(20, 50), new Vector2(1, 0.2f), new Vector2(1, 0.2f), 0, 3);
											new Particle(new Vector2(rand.Next(specialobjects[i].rect.Left, specialobjects[i].rect.Right) + camera, specialobjects[i].rect.Bottom), new Vector2(RandUnit(), (float)rand.NextDouble() * 1), 5, 1, 0, new Color((float)rand.NextDouble() * 0.5f + 0.5f, 0.5f, 1), Color.TransparentWhite, 0, rand.Next(20, 50), new Vector2(1, 0.2f), new Vector2(1, 0.2f), 0, 3);
											new Particle(new Vector2(specialobjects[i].rect.Left + camera, rand.Next(specialobjects[i].rect.Top, specialobjects[i].rect.Bottom)), new Vector2((float)rand.NextDouble() * -1, RandUnit()), 5, 1, 0, new Color((float)rand.NextDouble() * 0.5f + 0.5f, 0.5f, 1), Color.TransparentWhite, 0, rand.Next(20, 50), new Vector2(0.2f, 1), new Vector2(0.2f, 1), 0, 3);
											new Particle(new Vector2(specialobjects[i].rect.Right + camera, rand.Next(specialobjects[i].rect.Top, specialobjects[i].rect.Bottom)), new Vector2((float)rand.NextDouble() * 1, RandUnit()), 5, 1, 0, new Color((float)rand.NextDouble() * 0.5f + 0.5f, 0.5f, 1), Color.TransparentWhite, 0, rand.Next(20, 50), new Vector2(0.2f, 1), new Vector2(0.2f, 1), 0, 3);
											shards2 -= 100;
										}
									}
								}
							}
						}
						// The flash decays by 0.04 per frame, so a full flash of 1 fades in 25
						// frames and a hit flash of 0.5 in about 13.
						specialobjects[i].animation3 -= 0.04f;
						if(specialobjects[i].animation3 < 0){
							specialobjects[i].animation3 = 0;
						}
						bool destructionstart = false;
						// Only blocks tied to an enemy that already exists are handled here;
						// blocks still waiting on a queue entry skip this.
						if(specialobjects[i].lockenemyqueue == null && specialobjects[i].lockenemy != null){
							// A crystal that is already deleted is skipped. Non-crystal blocks
							// keep running after being marked deleted so their shrink can finish.
							if((specialobjects[i].deleted == false || specialobjects[i].crystalid == 0)){
								// This runs while the block is not fully formed, or at any time
								// when no level-end explosion is under way.
								if(specialobjects[i].animation1 < 1 || levelendexplosiontimer == 0){
									
									// The block flashes along with its enemy: the enemy's 0–255
									// `damagecolor` becomes a 0–1 flash strength.
									specialobjects[i].animation3 = specialobjects[i].lockenemy.damagecolor/255f;
									// The enemy was deleted or no longer counts as a metal target,
									// so the block lets go.
									if(specialobjects[i].lockenemy.delete || specialobjects[i].lockenemy.deleteimmediately || !specialobjects[i].lockenemy.isMetalTarget){
										// A `pos1` of (0,0) means no release point has been stored
										// yet. The enemy's position at that moment is recorded
										// once, in camera-free coordinates.
										if(specialobjects[i].pos1.X == 0 && specialobjects[i].pos1.Y == 0){
											specialobjects[i].pos1 = new Point((int)specialobjects[i].lockenemy.position.X - camera, (int)specialobjects[i].lockenemy.position.Y);
										}
										if(specialobjects[i].crystalid != 0){
											specialobjects[i].hitpoints = specialobjects[i].MaxHP();
										}
										else if(!specialobjects[i].deleted && specialobjects[i].animation1 <= 0.5f){
											if(!training || !(specialobjects[i].lockenemy is Exchikke)){
												unlockedanymetalblocks = true;
											}
											ClearTerrainUnderMetalGround(i);
											specialobjects[i].deleted = true;
										}
										destructionstart = true;
										// The block shrinks by 1/60 per frame, so a full block
										// takes 60 frames. At 0 it is removed right away, and
										// `continue` keeps the code below from reading the shifted
										// list.
										specialobjects[i].animation1 -= 1f/60f/1f;
										if(specialobjects[i].animation1 <= 0){
											specialobjects.RemoveAt(i);
											continue;
										}
									}
									else if(!editmode && !training){
										specialobjects[i].animation1 += 1f/60f/1f;
									}
									if(specialobjects[i].animation1 > 1){
										specialobjects[i].animation1 = 1;
									}
								}
								
							}
						}
						// Any block that is neither deleted nor being released grows by 1/40 per
						// frame, reaching full size from 0 in 40 frames.
						if(!specialobjects[i].deleted && !destructionstart){
							specialobjects[i].animation1 += 1 / 40f;
							if(specialobjects[i].animation1 > 1){
								specialobjects[i].animation1 = 1;
							}
						}
						// Outside Mission mode in a level without vertical borders, type 0 blocks
						// always fade out. In any mode, a block whose hitpoints have reached
						// `MaxHP()` fades out too. The fade is 1/40 per frame. The one-time break
						// effects run only on the first frame, guarded by `deleted`.
						if(((gamemode != GameMode.Mission && !hasVerticalBorders) || specialobjects[i].hitpoints >= specialobjects[i].MaxHP())){
							specialobjects[i].animation1 -= 1 / 40f;
							if(specialobjects[i].deleted == false){
								if(specialobjects[i].crystalid > 0){
									ClearTerrainUnderMetalGround(i);
								}
								specialobjects[i].deleted = true;
								if(specialobjects[i].crystalid > 0){
									// `shards3` is the area times 0.03. Each pass spawns one shard
									// with probability `shards3`/10, then subtracts 10. A 64x64
									// crystal gives 122.88: twelve certain shards and a 29% chance
									// of a thirteenth, counted before the on-screen test removes
									// any.
									float shards3 = specialobjects[i].rect.Width * specialobjects[i].rect.Height * 0.03f;
									while(rand.Next(0, 10) < shards3){
										Vector2 particlepos = new Vector2(rand.Next(specialobjects[i].rect.Left, specialobjects[i].rect.Right) + camera, rand.Next(specialobjects[i].rect.Top, specialobjects[i].rect.Bottom));
										if(OnScreen(particlepos)){
											Color partcol = new Color((float)rand.NextDouble() * 0.5f + 0.5f, 0.5f, 1);
											new Particle(particlepos, (particlepos - new Vector2(specialobjects[i].rect.Center.X + camera, specialobjects[i].rect.Center.Y)) / new Vector2(specialobjects[i].rect.Width, specialobjects[i].rect.Height), rand.Next(0, 2) * 3 + 2, 0.5f, 1, partcol, new Color(partcol, (byte)0), RandUnit() * 2, rand.Next(brickheight, 120), new Vector2(1, 1), new Vector2(1, 0), rand.Next(0, 2) * (float)(Math.PI / 2));
										}
										shards3 -= 10;
									}
									ShakeScreen(20, 5);
									Sound.Play("glass", 1, 1);
									Sound.Play("glass", 1, 0.7f);
								}
							}
							// When the fade has reached 0, `animation2` is left at its last value
							// instead of being derived from a non-positive size.
							if(specialobjects[i].animation1 <= 0){
								skipdraw = true;
							}
						}
						if(!skipdraw){
							// `animation2` is twice the size, clamped to 0..1, so it reaches full
							// at half size. A size of 0.3 gives 0.6.
							specialobjects[i].animation2 = MathHelper.Clamp(specialobjects[i].animation1 * 2, 0, 1);
						}
						// A deleted block that has fully faded is removed. This is the end of the
						// branch, so no `continue` is needed.
						if(specialobjects[i].deleted && specialobjects[i].animation1 <= 0){
							specialobjects.RemoveAt(i);
						}
					}
					else if(specialobjects[i].type == 1){
						// Type 1 is a barrier segment from `pos1` to `pos2` that stops shots. It
						// may be tied to an enemy (`link`) that is told about every shot it
						// blocks.
						Vector2 pos1 = new Vector2(specialobjects[i].pos1.X, specialobjects[i].pos1.Y);
						Vector2 pos2 = new Vector2(specialobjects[i].pos2.X, specialobjects[i].pos2.Y);
						// The angle perpendicular to the segment, used to orient the barrier's
						// particles.
						float angle = AngleTo(pos1, pos2) + MathHelper.ToRadians(90);
						// Pass 0 tests shots against the current endpoints. Pass 1 runs only for a
						// linked barrier: it moves the endpoints to `nextpos1`/`nextpos2` and
						// tests again, so shots are checked both where the barrier was and where
						// it is now.
						for(int checkpoint = 0;checkpoint < 2;checkpoint++){
							if(checkpoint == 1){
								if(specialobjects[i].link == null){
									continue;
								}
								specialobjects[i].pos1 = specialobjects[i].nextpos1;
								specialobjects[i].pos2 = specialobjects[i].nextpos2;
								pos1 = new Vector2(specialobjects[i].pos1.X, specialobjects[i].pos1.Y);
								pos2 = new Vector2(specialobjects[i].pos2.X, specialobjects[i].pos2.Y);
								angle = AngleTo(pos1, pos2) + MathHelper.ToRadians(90);
							}
							//playershot collision
							for(int p = 0;p < playershots.Count();p++){
								// For a barrier linked to a Perbeg, only shots with
								// `framesuntilshot` below 0 are tested. Any other barrier ignores
								// shots until `framesuntilshot` has dropped to -3 or lower.
								if(specialobjects[i].link != null && specialobjects[i].link is Perbeg){
									if(playershots[p].framesuntilshot >= 0){
										continue;
									}
								}else if(playershots[p].framesuntilshot > -3){
									continue;
								}
								// SavantWindow shots are never tested against barriers.
								if(playershots[p] is SavantWindow){
									continue;
								}
								// A shot that pierces passes through and leaves five sparks. A
								// blocked shot is deleted with a clang after the linked enemy's
								// `OnShotBlocked` runs. `BarrierCheck` gets `!pierced` as its last
								// argument.
								bool pierced = specialobjects[i].PiercedByPlayerShot(playershots[p]);
								if(BarrierCheck(specialobjects[i], playershots[p], playershots[p].positionabsolute, playershots[p].positionabsolutelastframe, pos1, pos2, !pierced)){
									if(pierced){
										float sparkangle = AngleTo(pos1, pos2);
										Vector2 sparkaxis = AngleToVector(sparkangle + MathHelper.ToRadians(90));
										Vector2 sparkpos = (playershots[p].positionabsolutelastframe + playershots[p].positionabsolute) / 2 + new Vector2(camera, 0);
										// j from -2 to 2 gives five sparks at the midpoint of the
										// shot's last move. Their speeds run along the barrier's
										// normal from -4 to 4.
										for(int j = -2;j <= 2;j++){
											new Particle(sparkpos, sparkaxis * j * 2, 4, 1, 1f, Color.White, Color.Orange, 0, rand.Next(10, 20), new Vector2(0.3f, 1), new Vector2(0, 1), sparkangle);
										}
									}else{
										if(specialobjects[i].link != null){
											specialobjects[i].link.OnShotBlocked(playershots[p], specialobjects[i]);
										}
										playershots[p].delete = true;
										Sound.Play("clang", 0.5f, RandUnit() * 0.1f + 0.5f, true, playershots[p].position);
									}
								}
							}
							//enemyshot collision
							for(int e = 0;e < enemyshots.Count();e++){
								// Enemy shots are tested only after `barrierpierceframes` has gone
								// below 0 and while they are not deleted. A barrier never stops
								// shots fired by its own linked enemy.
								if(enemyshots[e].barrierpierceframes < 0 && !enemyshots[e].delete){
									if(specialobjects[i].link == null || specialobjects[i].link != enemyshots[e].owner){
										bool pierced = enemyshots[e].piercebarriers;
										// Both positions are shifted one step ahead by the shot's
										// speed, so the test covers where the shot is about to
										// move.
										if(BarrierCheck(enemyshots[e].positionabsolute + enemyshots[e].speed, enemyshots[e].positionabsolutelastframe + enemyshots[e].speed, pos1, pos2, !pierced)){
											if(pierced){
												float sparkangle = AngleTo(pos1, pos2);
												Vector2 sparkaxis = AngleToVector(sparkangle + MathHelper.ToRadians(90));
												Vector2 sparkpos = (enemyshots[e].positionabsolutelastframe + enemyshots[e].positionabsolute) / 2 + new Vector2(camera, 0);
												for(int j = -2;j <= 2;j++){
													new Particle(sparkpos, sparkaxis * j * 2, 4, 1, 1f, Color.White, Color.Orange, 0, rand.Next(10, 20), new Vector2(0.3f, 1), new Vector2(0, 1), sparkangle);
												}
											}else{
												if(specialobjects[i].link != null){
													specialobjects[i].link.OnShotBlocked(enemyshots[e], specialobjects[i]);
												}
												// `ShieldCollision` runs before the shot is marked
												// for deletion.
												enemyshots[e].ShieldCollision();
												enemyshots[e].delete = true;
												Sound.Play("clang", 0.5f, RandUnit() * 0.1f + 0.5f, true, enemyshots[e].position);
											}
										}
									}
								}
							}
						}
						specialobjects[i].animation1++;
						// Particles build up in proportion to length: `animation2` gains
						// length/400 per frame (length/150 for a Leethee link), and each whole
						// unit spawns one particle set. A 200 px barrier gets 0.5 per frame (one
						// set every other frame); a 200 px Leethee barrier gets about 1.33.
						float barrierdist = (float)Math.Sqrt(DistanceSq(pos1, pos2));
						if(specialobjects[i].link != null && specialobjects[i].link is Leethee){
							specialobjects[i].animation2 += barrierdist / 150;
						}else{
							specialobjects[i].animation2 += barrierdist / 400;
						}
						while(specialobjects[i].animation2 >= 1){
							// During a training transition, the built-up units are used up without
							// spawning anything, so nothing bursts out when the transition ends.
							if(Training.active && Training.transitionpercent < 1){
								specialobjects[i].animation2--;
								continue;
							}
							// `fromdist` is 18 px as a fraction of the length. Particles land in
							// [fromdist, 1 − fromdist] along the segment, keeping 18 px clear at
							// each end. A 180 px barrier uses 0.1 to 0.9.
							float fromdist = 18 / barrierdist;
							if(specialobjects[i].link != null && specialobjects[i].link is Leethee){
								// A Leethee barrier draws a white and a black particle on top of
								// each other. A third particle leaves the linked enemy with speed
								// (target − origin)/10 and a lifetime of 10, so it reaches the
								// barrier point as it dies.
								Vector2 barrierpos = Vector2.Lerp(pos1 + new Vector2(camera, 0), pos2 + new Vector2(camera, 0), (float)rand.NextDouble() * (1 - fromdist * 2) + fromdist);
								new Particle(barrierpos, Vector2.Zero, 5, 0.6f, 0.6f, Color.White, Color.White, 0, 10, new Vector2(0.25f, 1), new Vector2(0, 1), angle, 4);
								new Particle(barrierpos, Vector2.Zero, 5, 0.3f, 0.3f, Color.Black, Color.Black, 0, 8, new Vector2(0.25f, 1), new Vector2(0, 1), angle, 4);
								Vector2 fromlink = specialobjects[i].link.position;
								new Particle(fromlink, (barrierpos - fromlink) / 10, 5, 0, 0.6f, Color.Black, Color.White, 0, 10, new Vector2(1, 1), new Vector2(0, 1), angle, 3);
							}else{
								// Perbeg barriers pass style 3 to their particles; every other
								// barrier passes 0.
								int barriertype = 0;
								if(specialobjects[i].link != null && specialobjects[i].link is Perbeg){
									barriertype = 3;
								}
								Vector2 barrierpos = Vector2.Lerp(pos1 + new Vector2(camera, 0), pos2 + new Vector2(camera, 0), (float)rand.NextDouble() * (1 - fromdist * 2) + fromdist);
								new Particle(barrierpos, AngleToVector(angle) * RandUnit() * 0.3f, 5, 0.6f, 0.6f, Color.White, Color.Orange, 0, 30, new Vector2(0.15f, 1), new Vector2(0, 1), angle, barriertype);
							}
							specialobjects[i].animation2--;
						}
						// On even frames an endpoint particle appears, at `pos1` when the counter
						// is a multiple of 4 and at `pos2` otherwise, so the two ends alternate.
						// Barriers linked to a Perbeg get none.
						if(specialobjects[i].animation1 % 2 == 0){
							if(!Training.active || !(Training.transitionpercent < 1)){
								Vector2 shotpos;
								if(specialobjects[i].animation1 % 4 == 0){
									shotpos = pos1;
								}else{
									shotpos = pos2;
								}
								if(specialobjects[i].link != null && specialobjects[i].link is Leethee){
									Vector2 speed = AngleToVector(RandAngle()) * 2;
									new Particle(shotpos + new Vector2(camera, 0), speed, 5, 0.25f, 0, Color.White, Color.White, 0, 15, Vector2.One, Vector2.One, AngleTo(pos1, pos2), 4);
									new Particle(shotpos + new Vector2(camera, 0), speed, 5, 0.15f, 0, Color.Black, Color.Black, 0, 15, Vector2.One, Vector2.One, AngleTo(pos1, pos2), 4);
								}else if(specialobjects[i].link == null || !(specialobjects[i].link is Perbeg)){
									new Particle(shotpos + new Vector2(camera, 0), AngleToVector(RandAngle()) * 0.75f, 5, 0.15f, 0, Color.White, Color.Orange, 0, 20, Vector2.One, Vector2.One, AngleTo(pos1, pos2));
								}
							}
						}
						// A linked barrier is removed as soon as its enemy is deleted, dead or
						// still spawning.
						if(specialobjects[i].link != null){
							if(specialobjects[i].link.delete || specialobjects[i].link.dead || specialobjects[i].link.spawning || specialobjects[i].link.deleteimmediately){
								specialobjects.RemoveAt(i);
								continue;
							}
						}
						// A broken barrier is removed only when it is linked; an unlinked broken
						// barrier is kept.
						if(specialobjects[i].link != null && specialobjects[i].broken){
							specialobjects.RemoveAt(i);
						}
					}
					else if(specialobjects[i].type == 4){
                        if (specialobjects[i].animation3 >= 0 || specialobjects[i].platformtype == 1 || specialobjects[i].platformtype == 2 || specialobjects[i].platformtype == 3)
                        {
                            //stretch detection
                            int maxdup = 1;
                            // Outside Mission mode a second copy shifted by `playwidth` is
                            // processed, so riders near the wrap seam still touch the platform.
                            if(gamemode != GameMode.Mission){
                                maxdup = 2;
                            }
                            Vector2 pos1 = new Vector2(0, 0);
                            Vector2 pos2 = new Vector2(0, 0);
                            // The girder lengths are computed lazily, the first time both are
                            // zero, for moving conveyors and for types 1–3.
                            if (specialobjects[i].conveyordirection != 0 || specialobjects[i].platformtype == 1 || specialobjects[i].platformtype == 2 || specialobjects[i].platformtype == 3)
                            {
                                if (specialobjects[i].girderlength1 == 0 && specialobjects[i].girderlength2 == 0)
                                {
                                    specialobjects[i].CalculateGirders();
                                }
                            }
                            specialobjects[i].animation4 -= 1f / 60f / 1f;
                            if (specialobjects[i].animation4 < 0)
                            {
                                specialobjects[i].animation4 = 0;
                            }
                            // `vineburntime` is a signed state. Below 0 it is a regrowth countdown
                            // rising toward 0, above 0 a burn spreading from `vineburncenter`, and
                            // 0 means idle. Here a countdown is handled for types other than 3, or
                            // for any type in edit mode.
                            if (specialobjects[i].vineburntime < 0)
                            {
                                if (specialobjects[i].platformtype != 3 || editmode)
                                {
                                    if (specialobjects[i].broken)
                                    {
                                        specialobjects[i].vineburntime = -specialobjects[i].vineburntime;
                                        if (specialobjects[i].vineburntime % 2 == 1)
                                        {
                                            specialobjects[i].vineburntime += 1;
                                        }
                                    }
                                    else
                                    {
                                        // `conveyoranim` is a delay that must run out before the
                                        // countdown moves.
                                        if (specialobjects[i].conveyoranim > 0)
                                        {
                                            specialobjects[i].conveyoranim -= 1;
                                        }
                                        else
                                        {
                                            // Below -60 the countdown rises by 1 per frame; from
                                            // -60 upward only on even frames. Starting from -360
                                            // it takes 300 frames to reach -60 and 120 more to
                                            // reach 0. Edit mode adds an extra 1 per frame.
                                            if (specialobjects[i].vineburntime > -60)
                                            {
                                                specialobjects[i].vineburntime += (int)(1 - totalframes % 2);
                                            }
                                            else
                                            {
                                                specialobjects[i].vineburntime += 1;
                                            }
                                            if (editmode)
                                            {
                                                specialobjects[i].vineburntime += 1;
                                            }
                                            if (specialobjects[i].vineburntime >= 0)
                                            {
                                                specialobjects[i].vineburntime = 0;
                                            }
                                        }
                                    }
                                }
                            }
                            if ((specialobjects[i].platformtype >= 1 && specialobjects[i].platformtype <= 3) && specialobjects[i].broken && specialobjects[i].vineburntime < 0)
                            {
                                specialobjects[i].vineburntime = -specialobjects[i].vineburntime;
                                if (specialobjects[i].vineburntime % 2 == 1)
                                {
                                    specialobjects[i].vineburntime += 1;
                                }
                            }
                            // A burn moves its two fronts by 2 per frame (4 in edit mode). Adding
                            // an even step keeps the parity, so an odd burn stays fire and an even
                            // burn stays leaves.
                            if (specialobjects[i].vineburntime > 0)
                            {
                                bool firecol = (specialobjects[i].vineburntime % 2) == 1;
                                bool deleteburn = true;
                                specialobjects[i].vineburntime += 2;
                                if (editmode)
                                {
                                    specialobjects[i].vineburntime += 2;
                                }
                                // j = 0 is the front moving left and j = 1 the front moving right.
                                // Each sits `vineburntime` + 8 px from the centre. `gradentpos2`
                                // is 1 px nearer the centre and gives the local direction of the
                                // surface.
                                for (int j = 0; j < 2; j++){
                                    float gradentpos;
                                    float gradentpos2;
                                    if(j == 0){
                                        gradentpos = specialobjects[i].vineburncenter - specialobjects[i].vineburntime - 8;
                                        gradentpos2 = specialobjects[i].vineburncenter - specialobjects[i].vineburntime - 7;
                                    }else{
                                        gradentpos = specialobjects[i].vineburncenter + specialobjects[i].vineburntime + 8;
                                        gradentpos2 = specialobjects[i].vineburncenter + specialobjects[i].vineburntime + 7;
                                    }
                                    // A front counts as on the platform until it is this far past
                                    // an end: 65 px for fire, 15 for leaves. With the centre at
                                    // 100 on a 0–200 platform, the left fire front stays active
                                    // while 100 − t − 8 > −65, that is, while t < 157.
                                    int roundness = 65;
                                    if(!firecol){
                                        roundness = 15;
                                    }
                                    if (gradentpos > specialobjects[i].pos1.X - roundness && gradentpos < specialobjects[i].pos2.X + roundness)
                                    {
                                        deleteburn = false;
                                        // The front's height comes from `GetPlatformHeight`. Past
                                        // an end, both points snap to that end, so particles
                                        // gather there and the direction vector becomes zero.
                                        float jheight = specialobjects[i].GetPlatformHeight(gradentpos);
                                        float jheight2 = specialobjects[i].GetPlatformHeight(gradentpos2);
                                        if (gradentpos <= specialobjects[i].pos1.X)
                                        {
                                            gradentpos = specialobjects[i].pos1.X;
                                            jheight = specialobjects[i].pos1.Y;
                                            gradentpos2 = specialobjects[i].pos1.X;
                                            jheight2 = specialobjects[i].pos1.Y;
                                        }
                                        else if (gradentpos >= specialobjects[i].pos2.X)
                                        {
                                            gradentpos = specialobjects[i].pos2.X;
                                            jheight = specialobjects[i].pos2.Y;
                                            gradentpos2 = specialobjects[i].pos2.X;
                                            jheight2 = specialobjects[i].pos2.Y;
                                        }else{
                                            gradentpos = MathHelper.Clamp(gradentpos, specialobjects[i].pos1.X, specialobjects[i].pos2.X);
                                            gradentpos2 = MathHelper.Clamp(gradentpos2, specialobjects[i].pos1.X, specialobjects[i].pos2.X);
                                            // The flame sound plays when `vineburntime` mod 30 is
                                            // 1 for the left front and 15 for the right. Both
                                            // residues are odd, so leaf burns never play it. With
                                            // a step of 2 each front matches once every 15 frames.
                                            // It plays only while the front is inside the
                                            // platform.
                                            if((specialobjects[i].vineburntime % 30) == j * 14 + 1){
                                                Vector2 apos = new Vector2(gradentpos + camera, jheight);
                                                // Outside Mission mode the sound position is wrapped
                                                // into 0..`playwidth`, so proximity is measured on
                                                // the visible copy.
                                                if(gamemode != GameMode.Mission){
                                                    while(apos.X < 0){
                                                        apos.X += playwidth;
                                                    }
                                                    while(apos.X > playwidth){
                                                        apos.X -= playwidth;
                                                    }
                                                }
                                                Sound.Play("flame", Sound.GetVolumeMultPlayerProximity(apos, 200, 500) * 0.3f, (float)rand.NextDouble() * 0.2f + 0.8f, true, apos);
                                            }
                                        }
                                        // A unit vector from the front back toward the burn
                                        // centre. It stays zero when both points were snapped to
                                        // the same end.
                                        Vector2 particleaxis = new Vector2(gradentpos2, jheight2) - new Vector2(gradentpos, jheight);
                                        if(particleaxis != Vector2.Zero){
                                            particleaxis.Normalize();
                                        }
                                        if (firecol)
                                        {
                                            // A fire particle rises at a random speed, pushed
                                            // along the surface direction and jittered.
                                            ParticleSp FireSparticle = new ParticleSp(ParticleSpType.Fire);
                                            FireSparticle.position = new Vector2(gradentpos + camera, jheight);
                                            FireSparticle.speed = new Vector2(0, (float)rand.NextDouble() * -2) + particleaxis * 1;
                                            FireSparticle.speed += AngleToVector(RandAngle()) * RandUnit() * 0.5f;
                                            FireSparticle.scale = new Vector2(1, 1);
                                            FireSparticle.deletetime = rand.Next(10, 20);
                                            FireSparticle.angle = AngleTo(Vector2.Zero, FireSparticle.speed);
                                            // The scale shrinks by scale/lifetime each frame,
                                            // reaching 0 as the particle dies; a lifetime of 15
                                            // gives −1/15 per frame.
                                            FireSparticle.scaleadd = new Vector2(FireSparticle.scale.X / -FireSparticle.deletetime, FireSparticle.scale.Y / -FireSparticle.deletetime);
                                            FireSparticle.acceleration.Y = -0.1f;
                                        }
                                        else if (specialobjects[i].vineburntime % 8 == 0)
                                        {
                                            // Leaves spawn when `vineburntime` is a multiple of 8;
                                            // with a step of 2 that is every fourth frame.
                                            Vector2 fleafspeed = AngleToVector(RandAngle()) * ((float)(1 + rand.NextDouble()) / 2) + particleaxis * 2;
                                            // Non-type-3 leaves keep green at 255 and add up to 54
                                            // to red and blue. The sum is at most 199 + 54 = 253,
                                            // so the byte cast never wraps. Type 3 uses red 200
                                            // with low green and blue instead.
                                            byte leafcolor = (byte)rand.Next(50, 200);
                                            Color col;
                                            if(specialobjects[i].platformtype != 3){
                                                col = new Color((byte)(leafcolor + rand.Next(0, 55)), (byte)255, (byte)(leafcolor + rand.Next(0, 55)), (byte)200);
                                            }else{
                                                col = new Color((byte)200, (byte)rand.Next(20, 200), (byte)rand.Next(0, 20), (byte)200);
                                            }
                                            int time2 = rand.Next(15, 20);
                                            float size2 = 1;
                                            Particle newparticle = new Particle(new Vector2(gradentpos + camera, jheight), fleafspeed, 0, size2, size2, col, new Color(col, (byte)0), RandUnit() * 8, time2, 4);
                                            // The acceleration is (target − start)/lifetime, so
                                            // the leaf's speed turns linearly into a fall of 0.5
                                            // per frame exactly at the end of its life.
                                            newparticle.acceleration = (new Vector2(0, 0.5f) - fleafspeed)/ time2;
                                            newparticle.colorbias = 0.5f;
                                            newparticle.angle = AngleTo(Vector2.Zero, particleaxis);
                                            newparticle.rect = Particle.LeafRect();
                                        }
                                    }
                                }
                                if (deleteburn)
                                {
                                    if (specialobjects[i].broken)
                                    {
                                        specialobjects[i].animation3 -= (1/30f);
                                    }
                                    else
                                    {
                                        // The countdown starts 300 below the burn's own length: a
                                        // burn that ended at 60 restarts regrowth at −360.
                                        specialobjects[i].vineburntime = -specialobjects[i].vineburntime - 300;
                                        specialobjects[i].vineburncenter = (specialobjects[i].pos1.X + specialobjects[i].pos2.X) / 2;
                                    }
                                }
                            }
                            // With vertical looping, copies one `playheight` above and below are
                            // also processed, so riders touch the platform across the vertical
                            // seam.
                            int maxdup2 = 0;
                            if (loopvertically)
                            {
                                maxdup2 = 1;
                            }
                            for (int k = -maxdup2; k <= maxdup2; k++)
							{
                                for (int j = 0; j < maxdup; j++)
                                {
                                    Vector2 cam = new Vector2(camera, 0);
                                    cam.Y += k * playheight;
                                    if (loopvertically)
                                    {
                                        // Integer division counts the whole screen heights
                                        // scrolled by `cameray`, so the copies follow the vertical
                                        // camera in steps of `playheight`.
                                        int camx = cameray / playheight;
                                        cam.Y += camx * playheight;
                                    }
                                    cam.X += j * playwidth;

                                    // The platform's endpoints in the screen space of this copy.
                                    // Riders are compared against these.
                                    pos1 = new Vector2(specialobjects[i].GetPlatformPos1().X, specialobjects[i].GetPlatformPos1().Y) + cam;
                                    pos2 = new Vector2(specialobjects[i].GetPlatformPos2().X, specialobjects[i].GetPlatformPos2().Y) + cam;

                                    //conveyor sound
                                    if (specialobjects[i].conveyorspeed != 0 && j == 0)
                                    {
                                        // The conveyor sound is computed only from the first
                                        // horizontal copy, so a platform is not counted twice.
                                        float maxdist = 200;
                                        float cpos = player.position.X;
                                        // The player's x is moved by whole `playwidth` steps until
                                        // it is within 200 px of the belt's span. Without this, a
                                        // player across the wrap seam would sound far away.
                                        while (cpos > pos2.X + maxdist)
                                        {
                                            cpos -= playwidth;
                                        }
                                        while (cpos < pos1.X - maxdist)
                                        {
                                            cpos += playwidth;
                                        }
                                        float vpos = cpos;
                                        // The nearest belt point is the player's x clamped to the
                                        // span, with its height read from the line between the
                                        // endpoints.
                                        cpos = MathHelper.Clamp(cpos, pos1.X, pos2.X);
                                        float cheight = YOnLineFromX(pos1, pos2, cpos, pos1.Y);
                                        // Loudness falls linearly to 0 at 200 px, is scaled by
                                        // belt speed, then doubled and capped at 1. At speed 1, 50
                                        // px away gives 0.75 → 1 and 150 px gives 0.25 → 0.5. A
                                        // negative result never raises a level.
                                        float vol = 1 - Distance(new Vector2(cpos, cheight), new Vector2(vpos, player.positioncenter().Y)) / maxdist;
                                        vol *= specialobjects[i].conveyorspeed;
                                        vol = Math.Min(vol * 2, 1);
                                        //volume1
                                        if (vol > SpecialTile.conveyorvolume1)
                                        {
                                            SpecialTile.conveyorvolume1 = vol;
                                        }
                                        //volume2
                                        if (Math.Abs(specialobjects[i].conveyordirection) > 5)
                                        {
                                            if (vol > SpecialTile.conveyorvolume2)
                                            {
                                                SpecialTile.conveyorvolume2 = vol;
                                            }
                                        }
                                    }

                                    //moving
                                    Vector2 movedir = pos2 - pos1;
                                    // `movedir` is the belt direction as a unit vector times
                                    // `conveyorspeed`. Riders are moved by it times
                                    // `conveyordirection`.
                                    movedir.Normalize();
                                    movedir *= specialobjects[i].conveyorspeed;
                                    // On even frames a belt moving at least 1.5 throws a spark at
                                    // each end (pass 0 at `pos1`, pass 1 at `pos2`). The spark's
                                    // angle turns 1.16 radians per frame in the belt's direction,
                                    // so the ends appear to spin.
                                    if (j == 0 && Math.Abs(specialobjects[i].conveyordirection * specialobjects[i].conveyorspeed) >= 1.5f && specialobjects[i].animation1 % 2 == 0)
                                    {
                                        int sign = Math.Sign(specialobjects[i].conveyordirection);
                                        float conangle = specialobjects[i].animation1 * 1.16f * sign;
                                        Vector2 ppos = pos1;
                                        for (int k2 = 0; k2 < 2; k2++)
                                        {
                                            Particle newparticle = new Particle(ppos + new Vector2(0, 7) + AngleToVector(conangle + sign * (float)(Math.PI/2)) * 8, AngleToVector(conangle) * 3, 4, 0.3f, 0.3f, Color.White, Color.Yellow, 0, 10, new Vector2(1, 0.5f), new Vector2(1, 0), conangle, 3);
                                            ppos = pos2;
                                        }
                                    }
                                    // This decides whether the player can land. On types 1–3 the
                                    // player must be falling or still. On a belt, `SideOfLine` of
                                    // the player's velocity against the belt direction must be 0
                                    // or more.
                                    bool hasconversion;
                                    if (specialobjects[i].platformtype == 1 || specialobjects[i].platformtype == 2 || specialobjects[i].platformtype == 3)
                                    {
                                        hasconversion = player.yspeed >= 0;
                                    }else{
                                        hasconversion = SideOfLine(Vector2.Zero, pos2 - pos1, new Vector2(player.xspeed * player.direction, player.yspeed)) >= 0;
                                    }
                                    if(player is Boki){
                                        if(player.animation == 30 || player.animation == 31){
                                            hasconversion = false;
                                        }
                                    }
                                    // `onplat` records whether the player or any enemy is standing
                                    // on this copy. `leftplat` starts at the right end and
                                    // `rightplat` at the left, so Min/Max of the first foot
                                    // position replaces them.
                                    bool onplat = false;
                                    float leftplat = pos2.X;
                                    float rightplat = pos1.X;
                                    // Nothing lands in edit mode.
                                    if (hasconversion && !editmode)
                                    {
                                        float angle2 = AngleTo(pos1, pos2);
                                        float angle90 = MathHelper.ToRadians(90);
                                        // The pass runs once per timeshift loop, and at least
                                        // once. Pass k2 moves the feet back by k2 frames of
                                        // velocity and deepens the catch window by k2 windows, so
                                        // a player moving several steps per frame cannot skip
                                        // through the surface.
                                        for (int k2 = 0; k2 < Math.Max(GetLoopsInTimeshift(player.positioncenter()), 1); k2++){
                                            bool conv2 = false;
                                            for (int l = -1; l <= 1; l++)
                                            {
                                                // Three foot points 12 px apart: left, centre and
                                                // right of the player's position.
                                                Vector2 footpos = player.position;
                                                footpos.X += l * 12;
                                                footpos.X -= player.xspeed * player.direction * k2;
                                                footpos.Y -= player.yspeed * k2;
                                                // Outside Mission mode each foot is wrapped into the
                                                // platform's span before the test.
                                                if(gamemode != GameMode.Mission){
                                                    while(footpos.X < pos1.X){
                                                        footpos.X += playwidth;
                                                    }
                                                    while(footpos.X > pos2.X){
                                                        footpos.X -= playwidth;
                                                    }
                                                }
                                                if (footpos.X > pos1.X && footpos.X <= pos2.X)
                                                {
                                                    // `GetPlatformHeight` takes x in the platform's own
                                                    // coordinates, so the copy offset is removed from x
                                                    // and added back to the height.
                                                    float platformheight = specialobjects[i].GetPlatformHeight(footpos.X - cam.X) + cam.Y;

                                                    // The catch window is 30 px below the surface, or
                                                    // yspeed + 2 when falling faster. It grows by |sin|
                                                    // of the slope angle, so a 45° slope gives about 30
                                                    // × 1.71 ≈ 51 px.
                                                    float ysize = 30;
                                                    if (player.yspeed + 2 > ysize)
                                                    {
                                                        ysize = player.yspeed + 2;
                                                    }
                                                    float angle;
                                                    angle = (float)Math.Sin(AngleTo(pos1, pos2));
                                                    ysize *= 1 + Math.Abs(angle);

                                                    // A foot between the surface and the bottom of the
                                                    // window lands on the platform.
                                                    if (platformheight < footpos.Y && platformheight + ysize + ysize * k2 > footpos.Y)
                                                    {
                                                        if (specialobjects[i].platformtype != 0)
                                                        {
                                                            specialobjects[i].rolldown = 0;
                                                        }
                                                        onplat = true;
                                                        leftplat = Math.Min(footpos.X, leftplat);
                                                        rightplat = Math.Max(footpos.X, rightplat);
                                                        player.onground = true;
                                                        player.lastplatform = specialobjects[i];
                                                        // A belt with |direction| above 5 flings the player:
                                                        // it stuns them, faces them against the belt, sets
                                                        // xspeed to −9, and hands the belt's vertical speed
                                                        // to `conveyorsuperyspeed`.
                                                        if (Math.Abs(specialobjects[i].conveyordirection) > 5)
                                                        {
                                                            SpecialTile.conveyorvolume3 += 0.2f;
                                                            if(SpecialTile.conveyorvolume3 > 1){
                                                                SpecialTile.conveyorvolume3 = 1;
                                                            }
                                                            player.onPlatformTime = 1;
                                                            player.direction = -Math.Sign(specialobjects[i].conveyordirection);
                                                            player.stuntype = 2;
                                                            player.xspeed = -9;
                                                            player.stunframes = 20;
                                                            player.stunpar = 0;
                                                            player.touchingwall = false;
                                                            // `conveyorsuperspeedoverride` is set to 2 on every
                                                            // contact frame, so the shake and sound fire only on
                                                            // the first frame of a contact.
                                                            if(player.conveyorsuperspeedoverride == 0){
                                                                ShakeScreen(20, 10);
                                                                Sound.Play("shutdown", 0.5f, 1);
                                                            }
                                                            // The override value 2 is written here on every
                                                            // frame the player stays in contact.
                                                            player.conveyorsuperspeedoverride = 2;
                                                            player.conveyorsuperyspeed = (movedir * specialobjects[i].conveyordirection).Y;
                                                            player.isconveyorstun = true;
                                                            if(player is Boki){
                                                                player.SetPlayerAnim(27, true);
                                                            }
                                                            if (player is Savant)
                                                            {
                                                                player.SetPlayerAnim(21, true);
                                                            }
                                                            player.PlayerGraphicsHandling();
                                                        }else{
                                                            // On an ordinary platform, `onPlatformTime` is set
                                                            // to 4.
                                                            player.onPlatformTime = 4;
                                                        }
                                                        // Everyone except Savant is pressed down at 10 per
                                                        // frame, scaled by the timeshift speed and capped at
                                                        // 1×, which keeps them on the surface next frame.
                                                        if(!(player is Savant)){
                                                            bool intimeshift;
                                                            player.yspeed = 10f * Math.Min(GetSpeedInTimeshift(player.positioncenter(), false, out intimeshift), 1);
                                                        }
                                                        // The player is snapped to 1 px above the surface,
                                                        // or 2 px below it on types 1–3.
                                                        player.position.Y = platformheight - 1;
                                                        if (specialobjects[i].platformtype == 1 || specialobjects[i].platformtype == 2 || specialobjects[i].platformtype == 3)
                                                        {
                                                            player.position.Y += 3;
                                                        }
                                                        // `conv2` makes the belt push happen at most once
                                                        // per pass over the three feet, even if several feet
                                                        // land. A fast belt pushes twice as hard.
                                                        if (!conv2)
                                                        {
                                                            float multiplier = specialobjects[i].conveyordirection;
                                                            if (player.touchingwall)
                                                            {
                                                                multiplier = (Math.Sign(multiplier)) / 4;
                                                            }else if(Math.Abs(specialobjects[i].conveyordirection) > 5){
                                                                multiplier *= 2;
                                                            }
                                                            player.position += movedir * multiplier;
                                                            player.position += specialobjects[i].movedir;
                                                            player.position = Loop(player.position);
                                                            conv2 = true;
                                                        }
                                                        // If the player is pressed into a ceiling on a slope
                                                        // steeper than 6 px end to end, they slide 1 px at a
                                                        // time toward the lower end, up to 10 times. After
                                                        // each step the ceiling probe 70 px above the feet
                                                        // across the floor hitbox is rerun.
                                                        for (int attempts = 10; player.touchingceiling == true && (attempts > 0 && Math.Abs(pos1.Y - pos2.Y) > 6); attempts--)
                                                        {
                                                            int sign = -1;
                                                            if (pos2.Y > pos1.Y)
                                                            {
                                                                sign = 1;
                                                            }
                                                            player.position += AngleToVector(AngleTo(pos1, pos2)) * sign;
                                                            player.position += specialobjects[i].movedir;
                                                            player.position = Loop(player.position);
                                                            player.touchingceiling = false;
                                                            // Any terrain hit along the hitbox width keeps
                                                            // `touchingceiling` set, so the loop continues.
                                                            for (int l2 = Player.floorhitbox.Left + 1; l2 < Player.floorhitbox.Right; l2++)
                                                            {
                                                                if (TerrainCheckCamera(player.position + new Vector2(l2, -70)) == true)
                                                                {
                                                                    player.touchingceiling = true;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    //photonpods
                                    if (specialobjects[i].platformtype == 2 && gamemode == GameMode.Mission && !editmode)
                                    {
                                        // Type 2 platforms in Mission mode also block from below.
                                        // Probes sit 75 px above the player's feet (side probes 7
                                        // px lower) and check a head bump against the underside.
                                        int onplat2 = 0;
                                        bool movedhere = true;
                                        int countoutplayer = 0;
                                        if((player is Boki) && (player.animation == 30 || player.animation == 31)){
                                            countoutplayer = 10000;
                                        }
                                        // The loop repeats while a probe pushed the player, up to
                                        // 2·|xspeed| + 1 passes. A Boki in animation 30 or 31
                                        // starts the count at 10000, so no pass runs.
                                        while(movedhere && countoutplayer < Math.Abs(player.xspeed) * 2 + 1){
                                            movedhere = false;
                                            float angle2 = AngleTo(pos1, pos2);
                                            float angle90 = MathHelper.ToRadians(90);
                                            for (int k2 = 0; k2 < Math.Max(GetLoopsInTimeshift(player.positioncenter()), 1); k2++){
                                                for (int l = -1; l <= 1; l++)
                                                {
                                                    // The same three-probe, timeshift-rewound layout as
                                                    // the landing check, placed at head height.
                                                    Vector2 footpos = player.position + new Vector2(0, -75);
                                                    footpos.X += l * 12;
                                                    footpos.Y += Math.Abs(l) * 7;
                                                    footpos.X -= player.xspeed * player.direction * k2;
                                                    footpos.Y -= player.yspeed * k2;
                                                    if (footpos.X > pos1.X && footpos.X <= pos2.X)
                                                    {
                                                        float platformheight = specialobjects[i].GetPlatformHeight(footpos.X - cam.X) + cam.Y;
                                                        // During a burn or regrowth, the stretch within
                                                        // `|vineburntime|` + 20 px of the burn centre has no
                                                        // underside: its height is set to `float.MaxValue`
                                                        // so no probe can hit it.
                                                        if(specialobjects[i].vineburntime != 0){
                                                            float gradentpos = specialobjects[i].vineburncenter - Math.Abs(specialobjects[i].vineburntime) - 20;
                                                            float gradentpos2 = specialobjects[i].vineburncenter + Math.Abs(specialobjects[i].vineburntime) + 20;
                                                            if(footpos.X - cam.X > gradentpos && footpos.X - cam.X < gradentpos2){
                                                                platformheight = float.MaxValue;
                                                            }
                                                        }

                                                        // The window reaches 30 px above the underside, or
                                                        // −yspeed + 2 when rising faster.
                                                        float ysize = 30;
                                                        if (-player.yspeed + 2 > ysize)
                                                        {
                                                            ysize = -player.yspeed + 2;
                                                        }

                                                        // A hit always counts as contact for this frame.
                                                        // While `rolldown` is below 1 the player passes
                                                        // through, and the loop is ended by pushing the
                                                        // counter out of range.
                                                        if (platformheight > footpos.Y && platformheight - ysize - ysize * k2 < footpos.Y)
                                                        {
                                                            onplat2++;
                                                            // Once `rolldown` has reached 1 the underside is
                                                            // solid: an airborne player is moved just below it
                                                            // with a downward speed of at least 1, and a
                                                            // grounded player cannot jump.
                                                            if(specialobjects[i].rolldown < 1){
                                                                countoutplayer = 10000;
                                                            }else{
                                                                if(!player.onground){
                                                                    player.position.Y = platformheight + 1 + (player.position.Y - footpos.Y);
                                                                    player.yspeed = Math.Max(1, player.yspeed);
                                                                    movedhere = true;
                                                                }else{
                                                                    player.cantjump = true;
                                                                }
                                                                // The player is nudged 1 px in x each pass while
                                                                // moving. On a level pod the direction comes from
                                                                // the player's movement instead of the slope.
                                                                int direction = 1;
                                                                if (pos1.Y > pos2.Y){
                                                                    direction = -1;
                                                                }
                                                                if (pos1.Y == pos2.Y && player.xspeed != 0){
                                                                    direction = Math.Sign(player.xspeed) * player.direction;
                                                                }
                                                                if(player.xspeed != 0){
                                                                    player.position.X -= direction;
                                                                }
                                                                // In the first four passes, a player with platform
                                                                // time left is also lowered half a pixel.
                                                                if(player.onPlatformTime > 0 && countoutplayer < 4){
                                                                    player.position.Y += 0.5f;
                                                                }
                                                            }
                                                            movedhere = true;
                                                        }
                                                    }
                                                }
                                            }
                                            countoutplayer++;
                                        }
                                        // With no head contact this frame, `rolldown` rises by
                                        // 1/15 per frame, so the underside turns solid again 15
                                        // frames after the last contact.
                                        if(onplat2 == 0){
                                            specialobjects[i].rolldown += 1/15f;
                                            if(specialobjects[i].rolldown > 1){
                                                specialobjects[i].rolldown = 1;
                                            }
                                        }
                                    }
                                    
                                    //platformland
                                    for (int e = 0; e < enemies.Count(); e++)
                                    {
                                        // Enemies land using their own `platformCollisionPoint`
                                        // offsets, wrapped like the player's feet outside Mission
                                        // mode.
                                        for(int p = 0;p < enemies[e].platformCollisionPoint.Length;p++){
                                            Vector2 footpos = enemies[e].position + enemies[e].platformCollisionPoint[p];
                                            if(gamemode != GameMode.Mission){
                                                while(footpos.X < pos1.X){
                                                    footpos.X += playwidth;
                                                }
                                                while(footpos.X > pos2.X){
                                                    footpos.X -= playwidth;
                                                }
                                            }
                                            // Only enemies that are falling or still land. The
                                            // window below the surface is 20 px, or 30 on types
                                            // 1–3.
                                            if (enemies[e].speed.Y >= 0 && footpos.X > pos1.X && footpos.X <= pos2.X)
                                            {
                                                float onplatformrange = 20;
                                                if (specialobjects[i].platformtype == 1 || specialobjects[i].platformtype == 2 || specialobjects[i].platformtype == 3)
                                                {
                                                    onplatformrange = 30;
                                                }
                                                float platformheight = specialobjects[i].GetPlatformHeight(footpos.X - cam.X) + cam.Y;
                                                if (platformheight < footpos.Y && platformheight + onplatformrange > footpos.Y)
                                                {
                                                    onplat = true;
                                                    // Gertar, Disaro and Inensi count as standing on the
                                                    // platform but do not widen the stand span used by
                                                    // types 1–3.
                                                    if (!(enemies[e] is Gertar || enemies[e] is Disaro || enemies[e] is Inensi))
                                                    {
                                                        leftplat = Math.Min(footpos.X, leftplat);
                                                        rightplat = Math.Max(footpos.X, rightplat);
                                                    }
                                                    // An enemy with `breakplatforms` damages the
                                                    // platform by 20 where it stands. A type 2 platform
                                                    // is treated as type 1 during that call and then
                                                    // restored. The foot's x is turned back into
                                                    // platform coordinates by the copy offset.
                                                    if (enemies[e].breakplatforms == true){
                                                        short savetype = specialobjects[i].platformtype;
                                                        if(specialobjects[i].platformtype == 2){
                                                            specialobjects[i].platformtype = 1;
                                                        }
                                                        DamagePlatform(specialobjects[i], 20, footpos.X + (specialobjects[i].pos1.X - pos1.X));
                                                        specialobjects[i].platformtype = savetype;
                                                    }
                                                    // The enemy is told which point landed, the surface
                                                    // height and the slope angle.
                                                    enemies[e].HitPlatform(p, platformheight, AngleTo(pos1, pos2));
                                                    // The enemy is snapped so the landing point sits on
                                                    // the surface, unless its `platformAdjustYpos` entry
                                                    // for that point is false. A point with no entry is
                                                    // always snapped.
                                                    if (p >= enemies[e].platformAdjustYpos.Length || enemies[e].platformAdjustYpos[p] == true)
                                                    {
                                                        enemies[e].position.Y = platformheight - enemies[e].platformCollisionPoint[p].Y;
                                                        if (specialobjects[i].platformtype == 1 || specialobjects[i].platformtype == 2 || specialobjects[i].platformtype == 3)
                                                        {
                                                            enemies[e].position.Y += 3;
                                                        }
                                                    }
                                                    // Riders move with the belt and with the platform's
                                                    // own `movedir`, the same push the player gets.
                                                    enemies[e].position += movedir * specialobjects[i].conveyordirection;
                                                    enemies[e].position += specialobjects[i].movedir;
                                                    // A fast belt launches the enemy along the belt at
                                                    // twice its pull. Disaro is instead given a plain
                                                    // fall of 1.
                                                    if (Math.Abs(specialobjects[i].conveyordirection) > 5)
                                                    {
                                                        enemies[e].speed = movedir * specialobjects[i].conveyordirection * 2;
                                                        enemies[e].knockback = movedir * specialobjects[i].conveyordirection * 2;
                                                        if (enemies[e] is Disaro)
                                                        {
                                                            enemies[e].speed = new Vector2(0, 1f);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    
                                    // On types 1–3 outside edit mode, `leftstand` and `rightstand`
                                    // follow the stretch that riders cover. This happens in
                                    // camera-free coordinates, which is why the endpoints are read
                                    // again without `cam`.
                                    if (specialobjects[i].platformtype == 1 || specialobjects[i].platformtype == 2 || specialobjects[i].platformtype == 3)
                                    {
                                        if (!editmode)
                                        {
                                            pos1 = new Vector2(specialobjects[i].GetPlatformPos1().X, specialobjects[i].GetPlatformPos1().Y);
                                            pos2 = new Vector2(specialobjects[i].GetPlatformPos2().X, specialobjects[i].GetPlatformPos2().Y);
                                            // Each stand edge moves at most 1/20 of the platform
                                            // width per frame. A 200 px platform gives 10 px per
                                            // frame, crossing fully in 20 frames.
                                            float speed = (specialobjects[i].GetPlatformPos2().X - specialobjects[i].GetPlatformPos1().X) / 20;
                                            // With nobody on the platform, each edge heads for
                                            // whichever end it is already closer to.
                                            if (!onplat)
                                            {
                                                leftplat = pos1.X;
                                                rightplat = pos2.X;
                                                if (Math.Abs(specialobjects[i].leftstand - pos2.X) < Math.Abs(specialobjects[i].leftstand - pos1.X))
                                                {
                                                    leftplat = pos2.X;
                                                }
                                                if (Math.Abs(specialobjects[i].rightstand - pos1.X) < Math.Abs(specialobjects[i].rightstand - pos2.X))
                                                {
                                                    rightplat = pos1.X;
                                                }
                                            }
                                            else
                                            {
                                                // Foot x values were in screen space and are turned
                                                // back into platform coordinates here.
                                                leftplat -= cam.X;
                                                rightplat -= cam.X;
                                                // Outside Mission mode the span is moved by whole
                                                // `playwidth` steps until it overlaps the platform.
                                                if(gamemode != GameMode.Mission){
                                                    while(Math.Max(leftplat, rightplat) < specialobjects[i].GetPlatformPos1().X)
                                                    {
                                                        leftplat += playwidth;
                                                        rightplat += playwidth;
                                                    }
                                                    while(Math.Min(leftplat, rightplat) > specialobjects[i].GetPlatformPos2().X)
                                                    {
                                                        leftplat -= playwidth;
                                                        rightplat -= playwidth;
                                                    }
                                                }
                                                // An edge resting at its home end jumps to the far
                                                // end when the riders are closer to that end,
                                                // instead of sweeping across.
                                                if (specialobjects[i].leftstand == specialobjects[i].GetPlatformPos1().X && Math.Abs(leftplat - pos2.X) < Math.Abs(leftplat - pos1.X))
                                                {
                                                    specialobjects[i].leftstand = pos2.X;
                                                }
                                                if (specialobjects[i].rightstand == specialobjects[i].GetPlatformPos2().X && Math.Abs(rightplat - pos1.X) < Math.Abs(rightplat - pos2.X))
                                                {
                                                    specialobjects[i].rightstand = pos1.X;
                                                }
                                            }
                                            // Each edge snaps to its target once within one step
                                            // of it; otherwise it moves one step toward it.
                                            if (Math.Abs(leftplat - specialobjects[i].leftstand) <= speed)
                                            {
                                                specialobjects[i].leftstand = leftplat;
                                            }
                                            else
                                            {
                                                specialobjects[i].leftstand += Math.Sign(leftplat - specialobjects[i].leftstand) * speed;
                                            }

                                            if (Math.Abs(rightplat - specialobjects[i].rightstand) <= speed)
                                            {
                                                specialobjects[i].rightstand = rightplat;
                                            }
                                            else
                                            {
                                                specialobjects[i].rightstand += Math.Sign(rightplat - specialobjects[i].rightstand) * speed;
                                            }
                                            // An edge that reaches the opposite end is put back at
                                            // its home end: `leftstand` at `pos1`, `rightstand` at
                                            // `pos2`.
                                            if (specialobjects[i].leftstand == specialobjects[i].GetPlatformPos2().X)
                                            {
                                                specialobjects[i].leftstand = specialobjects[i].GetPlatformPos1().X;
                                            }
                                            if (specialobjects[i].rightstand == specialobjects[i].GetPlatformPos1().X)
                                            {
                                                specialobjects[i].rightstand = specialobjects[i].GetPlatformPos2().X;
                                            }
                                        }
                                    }
                                    // The endpoints are restored to this copy's screen space for
                                    // the item checks below.
                                    pos1 = new Vector2(specialobjects[i].GetPlatformPos1().X, specialobjects[i].GetPlatformPos1().Y) + cam;
                                    pos2 = new Vector2(specialobjects[i].GetPlatformPos2().X, specialobjects[i].GetPlatformPos2().Y) + cam;
                                    //items
                                    for (int f = 0; f < Items.itempickups.Count(); f++)
                                    {
                                        // Item pickups land like enemies. A pickup within 20 px
                                        // below the surface is put on it and given a downward
                                        // speed of 2, moved with the belt and platform, and then
                                        // `Collide` runs.
                                        Vector2 footpos = Items.itempickups[f].position;
                                        if(gamemode != GameMode.Mission){
                                            while(footpos.X < pos1.X){
                                                footpos.X += playwidth;
                                            }
                                            while(footpos.X > pos2.X){
                                                footpos.X -= playwidth;
                                            }
                                        }
                                        if (footpos.X > pos1.X && footpos.X <= pos2.X)
                                        {
                                            float platformheight = specialobjects[i].GetPlatformHeight(footpos.X - cam.X) + cam.Y;
                                            if (platformheight < footpos.Y && platformheight + 20 > footpos.Y)
                                            {
                                                Items.itempickups[f].position.Y = platformheight;
                                                Items.itempickups[f].speed.Y = 2;
                                                Items.itempickups[f].position += movedir * specialobjects[i].conveyordirection;
                                                Items.itempickups[f].position += specialobjects[i].movedir;
                                                Items.itempickups[f].Collide();
                                            }
                                        }
                                    }
                                }
                            }
                            // The length comes from the last copy processed; every copy has the
                            // same length.
                            float platdist2 = (float)Math.Sqrt(DistanceSq(pos1, pos2));
                            specialobjects[i].animation1++;
                            specialobjects[i].animation2 += platdist2 / 400;
                            // The platform's own movement has now been applied to riders in every
                            // copy and is cleared. A value set here applies to riders for one
                            // update only.
                            specialobjects[i].movedir = Vector2.Zero;

                            if (specialobjects[i].platformtype == 0)
                            {
                                specialobjects[i].conveyoranim += specialobjects[i].conveyorspeed * MathHelper.Lerp(Math.Abs(specialobjects[i].conveyordirection), 1, 0.5f);
                            }

                            // A broken platform, or one whose linked enemy has died, begins to go
                            // away.
                            if (specialobjects[i].broken || (specialobjects[i].link != null && specialobjects[i].link.dead == true))
                            {
                                if (specialobjects[i].platformtype == 1 || specialobjects[i].platformtype == 2 || specialobjects[i].platformtype == 3)
                                {
                                    if (specialobjects[i].vineburntime == 0)
                                    {
                                        specialobjects[i].vineburntime = 2;
                                        specialobjects[i].vineburncenter = (specialobjects[i].pos1.X + specialobjects[i].pos2.X) / 2;
                                    }
                                    if (specialobjects[i].animation3 < 0)
                                    {
                                        specialobjects.RemoveAt(i);
										continue;
                                    }
                                }
                                else
                                {
                                    //falling
                                    if (specialobjects[i].conveyorspeed > 0 && specialobjects[i].animation4 == 0)
                                    {
                                        // A broken belt first slows by 5/900 per frame while it is
                                        // not shaking, which takes 180 frames from full speed.
                                        specialobjects[i].conveyorspeed -= 5/900f;
                                    }else{
                                        specialobjects[i].conveyorspeed = 0;
                                        // `angleplatform` is the mean girder length. While
                                        // hitpoints are below 3, `rolldown` shrinks by 3 divided
                                        // by that each frame, so girders averaging 60 px wind in
                                        // over 20 frames.
                                        float angleplatform = (specialobjects[i].girderlength1 + specialobjects[i].girderlength2) / 2;
                                        if(angleplatform != 0 && specialobjects[i].platformtype == 0 && specialobjects[i].hitpoints < 3){
                                            angleplatform = 3/angleplatform;
                                            specialobjects[i].rolldown -= angleplatform;
                                            if(specialobjects[i].rolldown < 0){
                                                specialobjects[i].rolldown = 0;
                                            }
                                        }
                                        // With no girders, with `rolldown` at 0, or while shaking,
                                        // the belt fades by 1/30 per frame (30 frames from full).
                                        if(angleplatform == 0 || specialobjects[i].rolldown == 0 || specialobjects[i].animation4 > 0){
                                            specialobjects[i].animation3 -= 1f/30f;
                                            if(specialobjects[i].animation3 <= 0){
                                                if(gamemode == GameMode.Mission || specialobjects[i].link != null){
                                                    if(!editmode){
                                                        specialobjects[i].broken = false;
                                                        specialobjects[i].animation3 = -300;
                                                        specialobjects[i].hitpoints = 0;
                                                        specialobjects[i].animation4 = 0;
                                                    }else{
                                                        specialobjects.RemoveAt(i);
														continue;
                                                    }
                                                }else{
                                                    specialobjects.RemoveAt(i);
													continue;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // An intact platform fades in by 1/30 per frame to 1.
                                specialobjects[i].animation3 += 1f/30f;
                                if (specialobjects[i].animation3 >= 1){
                                    specialobjects[i].animation3 = 1;
                                }
                                // An intact type 0 belt unwinds its girders at 2/(mean girder
                                // length) per frame; a 40 px mean gives 0.05, so 20 frames. Once
                                // unwound, its speed ramps by 15/900 per frame to 1, which takes
                                // 60 frames.
                                float angleplatform = (specialobjects[i].girderlength1 + specialobjects[i].girderlength2) / 2;
                                if(angleplatform != 0 && specialobjects[i].platformtype == 0){
                                    angleplatform = 2/angleplatform;
                                    specialobjects[i].rolldown += angleplatform;
                                    if(specialobjects[i].rolldown > 1){
                                        specialobjects[i].rolldown = 1;
                                        specialobjects[i].conveyorspeed += 15/900f;
                                        if(specialobjects[i].conveyorspeed > 1){
                                            specialobjects[i].conveyorspeed = 1;
                                        }
                                    }
                                }
                            }
                            // The last copy's endpoints get `camera` added and, outside Mission
                            // mode, are wrapped by whole `playwidth` steps into [0, playwidth).
                            // They are then used for the on-screen test and the particle spawns
                            // below.
                            pos1.X += camera;
                            pos2.X += camera;
                            if(gamemode != GameMode.Mission){
                                while(pos1.X < 0){
                                    pos1.X += playwidth;
                                    pos2.X += playwidth;
                                }
                                while(pos2.X >= playwidth){
                                    pos1.X -= playwidth;
                                    pos2.X -= playwidth;
                                }
                            }
                            //particles
                            if (totalframes % 10 == 0 && (OnScreen(pos1) || OnScreen(pos2) || gamemode != GameMode.Mission))
                            {
                                // Every 10th frame the platform can shed particles, if it is on
                                // screen or the mode is not Mission.
                                float rainnum = platdist2;
                                if (IsWeather(WeatherEffect.Rain))
                                {
                                    // In rain, drops splash off the surface: each loop pass adds
                                    // one with probability (remaining length)/150. A 300 px
                                    // platform gets two drops per check. Drops under water are
                                    // skipped.
                                    while(rand.Next(0, 150) < rainnum){
                                        Vector2 wind = new Vector2(RandUnit() * 2, -(float)rand.NextDouble() * 2 - 1);
                                        int time = rand.Next(30, brickheight);
                                        int randomx = rand.Next((int)pos1.X, (int)pos2.X) - camera;
                                        Vector2 randompos = new Vector2(randomx, specialobjects[i].GetPlatformHeight(randomx - camera));
                                        if(!IsUnderWater(randompos)){
                                            Particle newweather = new Particle(randompos, wind, 5, 0.08f, 0, Color.White, Color.Black, 0, time, Vector2.One, Vector2.One);
                                            newweather.acceleration.Y = 0.1f;
                                            // Shiny graphics force the drop to be drawn and Ugly
                                            // graphics hide it. Other modes keep the particle's
                                            // default.
                                            if(GetGraphicMode() == GraphicMode.Shiny){
                                                newweather.draw = true;
                                            }
                                            if(GetGraphicMode() == GraphicMode.Ugly){
                                                newweather.draw = false;
                                            }
                                        }
                                        rainnum -= 150;
                                    }
                                }

                                rainnum = platdist2;
                                // A belt moving at |direction| × speed ≥ 1.5 throws yellow
                                // streaks, about one per 80 px. Each starts 20 px upstream and
                                // moves 4 per frame with the belt for 10 frames.
                                if(Math.Abs(specialobjects[i].conveyordirection) * specialobjects[i].conveyorspeed >= 1.5f){
                                    while(rand.Next(0, 80) < rainnum){
                                        Vector2 normpos2 = pos2 - pos1;
                                        normpos2.Normalize();
                                        int speedmultipler = Math.Sign(specialobjects[i].conveyordirection);
                                        int xpos = rand.Next((int)pos1.X, (int)pos2.X);
                                        Vector2 poszx = new Vector2(xpos, YOnLineFromX(pos1, pos2, xpos)) + new Vector2(0, 7);
                                        poszx += AngleToVector(RandAngle()) * 12;
                                        poszx.X -= camera;
                                        new Particle(poszx - normpos2 * speedmultipler * 20, normpos2 * speedmultipler * 4, 5, 0, 1, Color.White, Color.Yellow, 0, 10, new Vector2(0.3f, 0.3f), new Vector2(1, 0), AngleTo(Vector2.Zero, normpos2), 3);
                                        rainnum -= 80;
                                    }
                                }
                                // At 5 or more, red streaks are added at twice the density, about
                                // one per 40 px.
                                rainnum = platdist2 * 2;
                                if(Math.Abs(specialobjects[i].conveyordirection) * specialobjects[i].conveyorspeed >= 5){
                                    while(rand.Next(0, 80) < rainnum){
                                        Vector2 normpos2 = pos2 - pos1;
                                        normpos2.Normalize();
                                        int speedmultipler = Math.Sign(specialobjects[i].conveyordirection);
                                        int xpos = rand.Next((int)pos1.X, (int)pos2.X);
                                        Vector2 poszx = new Vector2(xpos, YOnLineFromX(pos1, pos2, xpos)) + new Vector2(0, 7);
                                        poszx += AngleToVector(RandAngle()) * 12;
                                        poszx.X -= camera;
                                        new Particle(poszx - normpos2 * speedmultipler * 20, normpos2 * speedmultipler * 4, 5, 0, 1, Color.White, Color.Red, 0, 10, new Vector2(0.3f, 0.3f), new Vector2(1, 0), AngleTo(Vector2.Zero, normpos2), 3);
                                        rainnum -= 80;
                                    }
                                }
                            }
                        }
                        else
                        {
                            specialobjects[i].animation3++;
                        }
                    }
					else if(specialobjects[i].type == 2){
						// Type 2 is a spike. `pos2` gives the way it points by sign: negative y is
						// up, positive y is down, negative x is left, anything else is right.
						if(specialobjects[i].broken == false){
							bool touchingplayer = false;
							Rectangle spikebounds;
							// An upward spike has a 20×40 box above `pos1`. It hurts only a player
							// falling faster than 3 and airborne, whose bottom edge is within 15
							// px of the box top, so walking into its side does not count.
							if(specialobjects[i].pos2.Y < 0){
								spikebounds = new Rectangle(specialobjects[i].pos1.X - 10, specialobjects[i].pos1.Y - 50, 20, 40);
								spikebounds.X += camera;
								if(playerhitbox.Intersects(spikebounds) && Math.Abs(playerhitbox.Bottom - spikebounds.Top) < 15 && player.yspeed > 3 && player.onground == false){
									touchingplayer = true;
								}
							}else if(specialobjects[i].pos2.Y > 0){
								// A downward spike hurts a player rising faster than 3 whose top
								// edge is within 15 px of the box bottom.
								spikebounds = new Rectangle(specialobjects[i].pos1.X - 10, specialobjects[i].pos1.Y + 10, 20, 40);
								spikebounds.X += camera;
								if(playerhitbox.Intersects(spikebounds) && Math.Abs(playerhitbox.Top - spikebounds.Bottom) < 15 && player.yspeed < -3){
									touchingplayer = true;
								}
							}else if(specialobjects[i].pos2.X < 0){
								// A left-pointing spike hurts a player facing right whose right
								// edge is within 10 px of the box's left edge.
								spikebounds = new Rectangle(specialobjects[i].pos1.X - 50, specialobjects[i].pos1.Y - 10, 40, 20);
								spikebounds.X += camera;
								if(playerhitbox.Intersects(spikebounds) && Math.Abs(playerhitbox.Right - spikebounds.Left) < 10 && player.direction > 0){
									touchingplayer = true;
								}
							}else{
								// A right-pointing spike hurts a player facing left whose left
								// edge is within 10 px of the box's right edge.
								spikebounds = new Rectangle(specialobjects[i].pos1.X + 10, specialobjects[i].pos1.Y - 10, 40, 20);
								spikebounds.X += camera;
								if(playerhitbox.Intersects(spikebounds) && Math.Abs(playerhitbox.Left - spikebounds.Right) < 10 && player.direction < 0){
									touchingplayer = true;
								}
							}
							// Any overlap, from any side, sets `overlappingspikes`.
							if(playerhitbox.Intersects(spikebounds)){
								player.overlappingspikes = true;
							}
							// A valid hit deals 35 unless the player is invincible, in edit mode,
							// or controlling an enemy.
							if(touchingplayer && player.invincibilityframes == 0 && !editmode && player.enemycontrolling == null){
								DamagePlayer(new Vector2(player.direction + player.position.X, player.position.Y), 35, 0, 0, true, null);
								player.hitspike = true;
								// After hurting the player, the spikes within 40 px of this one
								// are broken.
								BreakSpikesInRadius(specialobjects[i].pos1, 40);
							}

							// Virs break any spike they overlap. Other enemies take 5 damage under
							// `SpecialTile.shotid` unless they are excluded: invincible, spawning,
							// already hit this frame, spike immune, spike breaking, version 3, or
							// already hit by that id.
							if(editmode == false){
								foreach(Enemy e2 in enemies){
									if(e2 is Virs){
										for(int j = 0;j < e2.collisionradius.Count();j++){
											if(CollisionAABB(spikebounds, e2.position + e2.collisionoffset[j], e2.collisionradius[j])){
												BreakSpike(specialobjects[i]);
											}
										}
									}else{
										for(int j = 0;j < e2.collisionradius.Count();j++){
											if(CollisionAABB(spikebounds, e2.position + e2.collisionoffset[j], e2.collisionradius[j])){
												if(!e2.invincible && !e2.spawning && !e2.hitthisframe && !e2.spikeimmune && !e2.breakspikes && specialobjects[i].broken == false && e2.version != 3 && !e2.hitby.Contains(SpecialTile.shotid)){
													// A Thremnat is not damaged; its `spiketimer` is
													// started at 1 if it is idle.
													if(e2 is Thremnat){
														if(((Thremnat)e2).spiketimer == 0){
															((Thremnat)e2).spiketimer = 1;
														}
													}else{
														e2.Damage(new Vector2(specialobjects[i].pos1.X + camera, specialobjects[i].pos1.Y), 5, SpecialTile.shotid, new int[0], false, 1, false, 2, new Vector2(specialobjects[i].pos2.X, specialobjects[i].pos2.Y), j);
													}
												}
												// An enemy with `breakspikes` breaks spikes within
												// its own collision radius instead of being hurt.
												if(!e2.invincible && !e2.spawning && e2.breakspikes){
													BreakSpikesInRadius(specialobjects[i].pos1, e2.collisionradius[j]);
												}
											}
										}
									}
								}
							}
							// A 1-in-256 chance per frame of a glint of 4, which fades by 0.25 per
							// frame over 16 frames.
							if(rand.Next(0, 256) == 0){
								specialobjects[i].animation3 = 4;
							}
							specialobjects[i].animation3 -= 0.25f;
							if(specialobjects[i].animation3 < 0){
								specialobjects[i].animation3 = 0;
							}
							// Each spike checks its support on frames where its index mod 10
							// equals `rnd`. The check runs only if no terrain is at its own point.
							if((i % 10 == rnd) && !TerrainCheck(new Vector2(specialobjects[i].pos1.X, specialobjects[i].pos1.Y))){
								// The offsets are applied one after another, so the probe visits
								// x+1, then x−1, then (x, y+1), and ends back at the start. The
								// first terrain hit stops the loop, leaving `pos1` at that
								// neighbour.
								int[] relative = new int[]{1, -2, 1, 0};
								int[] relative2 = new int[]{0, 0, 1, -1};
								bool surrounded = false;
								for(int j = 0;j < 4;j++){
									specialobjects[i].pos1.X += relative[j];
									specialobjects[i].pos1.Y += relative2[j];
									if(TerrainCheck(new Vector2(specialobjects[i].pos1.X, specialobjects[i].pos1.Y))){
										surrounded = true;
										break;
									}
								}
								// A spike with no terrain at its point or at any probed neighbour
								// breaks.
								if(!surrounded){
									BreakSpike(specialobjects[i]);
								}
							}
						}else{
							// A broken spike falls with gravity 0.2 per frame and spins by
							// `pos2.X` degrees per frame. It is removed once 64 px below the play
							// area.
							specialobjects[i].animation3 = 0;
							specialobjects[i].breakpos += specialobjects[i].breakspeed;
							specialobjects[i].breakspeed.Y += 0.2f;
							specialobjects[i].animation1 += MathHelper.ToRadians(specialobjects[i].pos2.X);
							if(specialobjects[i].breakpos.Y > playheight + 64){
								specialobjects.RemoveAt(i);
							}
						}
					}
					else if(specialobjects[i].type == 5){
						// Type 5 is a block held by an enemy, a queued enemy, a countdown or the
						// count of remaining targets. A stale queue link is cleared in Mission
						// edit mode, as for type 0.
						if(gamemode == GameMode.Mission && editmode && enemyqueue != null && !enemyqueue.Contains(specialobjects[i].lockenemyqueue)){
							specialobjects[i].lockenemyqueue = null;
						}
						//randomize drifting behavior
						float target = 0;

						// The drift phase advances by (7 − 6 × `animation1`)/900 per frame and
						// wraps at 1. That is 7/900 when unformed and 1/900 when fully formed.
						specialobjects[i].animation2 += (7 - specialobjects[i].animation1 * 6)/900;
						specialobjects[i].animation2 %= 1;
    
						//lockenemy detection
						if(specialobjects[i].broken == false){
							// A positive `platformtype` is a countdown. `rolldown` drains 1/120
							// per frame unless this block is `metalblocklocking`. Each time it
							// empties it refills by 1 and `platformtype` drops one step, and at 1
							// the block breaks. Each step lasts 120 frames.
							if(specialobjects[i].platformtype > 0){
								specialobjects[i].animation1 += (1 - specialobjects[i].animation1) * 0.07f;
								target = specialobjects[i].platformtype;
								if(metalblocklocking != specialobjects[i]){
									specialobjects[i].rolldown -= 2/60f/4;
								}
								// The countdown advances only without a level-end explosion,
								// outside edit mode, and when the block is not hard-mode-only or
								// hard mode is on.
								if (specialobjects[i].rolldown <= 0 && levelendexplosiontimer == 0 && (!specialobjects[i].hardmodeonly || hardmode) && !editmode){
									specialobjects[i].rolldown += 1;
									if (specialobjects[i].platformtype > 1)
									{
										specialobjects[i].platformtype--;
									}
									else
									{
										// The break point is the block's centre, used when no
										// enemy position applies.
										specialobjects[i].broken = true;
										specialobjects[i].pos1 = specialobjects[i].rect.Center;
									}
								}
							}else{
								// A linked block aims its display at 1; an unlinked one aims at
								// the number of targets outside portals. `animation1` eases toward
								// 1 by 7% of the gap per frame.
								if(specialobjects[i].lockenemyqueue != null || specialobjects[i].lockenemy != null){
									target = 1;
								}else{
									target = targetsoutsideportals;
								}
								specialobjects[i].animation1 += (1 - specialobjects[i].animation1) * 0.07f;
								// Blocks only break without a level-end explosion, and when they
								// are not hard-mode-only or hard mode is on.
								if(levelendexplosiontimer == 0 && (!specialobjects[i].hardmodeonly || hardmode)){
									if(specialobjects[i].lockenemyqueue != null){
										if(editmode && !enemyqueue.Contains(specialobjects[i].lockenemyqueue)){
											specialobjects[i].lockenemyqueue = null;
										}
									}else if(specialobjects[i].lockenemy != null){
										// A linked block breaks when its enemy is gone or no
										// longer a metal target. It records the enemy's position
										// once, as type 0 does.
										if (specialobjects[i].lockenemy.delete || specialobjects[i].lockenemy.deleteimmediately || !specialobjects[i].lockenemy.isMetalTarget){
										    specialobjects[i].broken = true;
										    if (specialobjects[i].pos1.X == 0 && specialobjects[i].pos1.Y == 0)
										    {
										        specialobjects[i].pos1 = new Point((int)specialobjects[i].lockenemy.position.X - camera, (int)specialobjects[i].lockenemy.position.Y);
										    }
									    }
									}else if(targetsoutsideportals == 0 && !editmode){
										// An unlinked block breaks when no targets remain outside
										// portals, outside edit mode. It records the position of
										// `lasttarget` if none is set.
										specialobjects[i].broken = true;
										if (specialobjects[i].pos1.X == 0 && specialobjects[i].pos1.Y == 0)
										{
											specialobjects[i].pos1 = new Point((int)lasttarget.position.X - camera, (int)lasttarget.position.Y);
										}
									}
								}
							}
						}
						else{
							// A broken block closes at 1/70 per frame: from 1 it takes 35 frames
							// to reach 0.5 and 70 to reach 0.
							float form = specialobjects[i].animation1;
							specialobjects[i].animation1 -= 1f / 70f;
							// Crossing 0.7 plays one sound and crossing 0.5 another. The
							// frame-wide flags keep several blocks crossing together from stacking
							// the sound.
							if (specialobjects[i].animation1 < 0.7f && form >= 0.7f && !playsndacidblock)
							{
								Sound.Play("portalopen", 1, 0.2f);
								playsndacidblock = true;
							}
							if (specialobjects[i].animation1 < 0.5f && form >= 0.5f && !playsndlavafall)
							{
								Sound.Play("teleport", 1, 1);
								playsndlavafall = true;
							}
							// At half size, once (guarded by `deleted`), the enemy queue is
							// released.
							if(specialobjects[i].animation1 < 0.5f && specialobjects[i].deleted == false){
							    //portal delete code
							    List<Enemy> enemyList = new List<Enemy>();
							    for(int e = 0;e < enemies.Count();e++){
							        enemyList.Add(enemies[e]);
							    }

								// `deleted` is set before the queue is touched, so the release
								// cannot run twice for this block.
								specialobjects[i].deleted = true;
								SetEnemyQueuePortalStatus();
								if(konthets == null){
									konthets = new List<EnemyQueue>();
								}
								for(int k = enemyqueue.Count() - 1;k >= 0;k--){
									if(enemyqueue[k].Update()){
										if(enemyqueue[k].enemy is Konthet && enemyqueue[k].enemy.enemytype == 1){
											konthets.Add(enemyqueue[k]);
										}
										enemyqueue.RemoveAt(k);
									}
								}
								// The portal status is recomputed before and after the queue
								// update so both see the current state.
								SetEnemyQueuePortalStatus();
								Waihnt.AccountForBunnyStacks();
							}
							// Fully closed blocks are removed; `continue` skips the easing below.
							if(specialobjects[i].animation1 <= 0){
								specialobjects.RemoveAt(i);
								continue;
							}
						}
						// The shown lock level eases 10% of the way to its target per frame.
						specialobjects[i].animation4 += (target - specialobjects[i].animation4) * 0.1f;
						int cap = specialobjects[i].hitpoints;
						if(cap > 10){
							cap = 10;
						}
						// The hitpoint display eases 5% per frame toward `hitpoints` capped at 10.
						specialobjects[i].animation3 += (cap - specialobjects[i].animation3) * 0.05f;
					}
				}
			}

			// Lava columns are type 3 entries in `specialobjectsacid`, walked from the start.
			for(int i = 0;i < specialobjectsacid.Count();i++){
				if(specialobjectsacid[i].type == 3){
				    // A column updates once per `lavafrequency` frames. Odd-indexed columns are
				    // offset by half a period: with a frequency of 8, even columns run at
				    // `lavatimer` 0 and odd ones at 4.
				    if ((lavatimer + i % 2 * lavafrequency/2) % lavafrequency == 0)
                    {
                        if (gamemode != GameMode.Mission)
                        {
                            // Outside Mission mode the column is wrapped into the screen by whole
                            // `screenwidth` steps.
                            while (specialobjectsacid[i].rect.X + camera < 0)
                            {
                                specialobjectsacid[i].rect.X += screenwidth;
                            }
                            while (specialobjectsacid[i].rect.X + camera >= screenwidth)
                            {
                                specialobjectsacid[i].rect.X -= screenwidth;
                            }
                        }
                        if (!editmode)
                        {
                            Rectangle damagebox;
                            damagebox = player.GetDamageHitbox();
                            // The damage box is moved into the lava's camera-free coordinates.
                            damagebox.X -= camera;
                            // Only columns taller than four lava cells hurt, and the Hellfire
                            // Circle or Shield powerups prevent it.
                            if (player.invincibilityframes == 0 &&
                                specialobjectsacid[i].rect.Height > lavaheight * 4 &&
                                specialobjectsacid[i].rect.Intersects(damagebox) &&
                                !player.Powerup((int)Items.Powerups.HellfireCircle) &&
                                !player.Powerup((int)Items.Powerups.Shield))
                            {
                                // A player controlling an acid-immune enemy is not burned.
                                if (player.enemycontrolling == null || !player.enemycontrolling.acidimmune)
                                {
                                    int hitpoints = player.hitpoints;
                                    // Each active tick deals 0.2. If that hit lands while the
                                    // player has exactly 1 hitpoint and controls no enemy, a
                                    // second hit of 2 follows.
                                    bool dodamage = DamagePlayer(player.positioncenter(), 0.2f, -1, 0, false);
                                    if (dodamage && hitpoints == 1 && player.enemycontrolling == null)
                                    {
                                        DamagePlayer(player.positioncenter(), 2, -1, 0, false);
                                    }
                                }
                            }

                            // A column's slower tick comes when `lavatimer` equals its cell index
                            // (x / `lavawidth`) mod `lavafrequency`. `animation3` counts these
                            // ticks.
                            if (lavatimer == specialobjectsacid[i].rect.X / lavawidth % lavafrequency)
                            {
                                specialobjectsacid[i].animation3++;
                                // On the fifth tick, a column taller than two cells has a 1-in-3
                                // chance to hurt enemies in its lower half. The count then resets
                                // whether or not the chance hit.
                                if (specialobjectsacid[i].animation3 >= 5 && specialobjectsacid[i].rect.Height > lavaheight * 2)
                                {
                                    if (rand.Next(0, 3) == 0)
                                    {
										// The area is the lower half of the column in screen
										// space. Enemy radii are grown by 3 for this test, and
										// each overlapping collision circle takes 3 damage.
										Rectangle lavadamagearea = new Rectangle(specialobjectsacid[i].rect.X + camera, specialobjectsacid[i].rect.Center.Y, specialobjectsacid[i].rect.Width, specialobjectsacid[i].rect.Height/2);
                                        foreach(Enemy e in enemies){
											for(int a = 0;a < e.collisionradius.Count();a++){
												if(CollisionAABB(lavadamagearea, e.position + e.collisionoffset[a], e.collisionradius[a] + 3) && e.version != 3 && !e.invincible && !e.spawning && !e.hitthisframe && !e.acidimmune && !e.shadowmetal){
													e.Damage(new Vector2(lavadamagearea.Center.X, lavadamagearea.Center.Y), 3, -1, new int[0], true, 0.3f, false, 0, Vector2.Zero, a);
												}
											}
                                        }
                                    }

                                    // The tick count resets for the next round of five.
                                    specialobjectsacid[i].animation3 = 0;
                                }
                            }
                        }
						//sink lava downward
                        specialobjectsacid[i].pos1.Y = specialobjectsacid[i].rect.Y;

                        // The column falls 1 to `lavafallspeed` cells per active frame. It stops
                        // early when terrain is half a cell below its bottom.
                        int speed = rand.Next(1, lavafallspeed+1);
                        for (; speed > 0; speed--)
						{
                            if (!TerrainCheck(new Vector2(specialobjectsacid[i].rect.Center.X, specialobjectsacid[i].rect.Bottom + lavaheight / 2)))
                            {
                                specialobjectsacid[i].rect.Y += lavaheight;
                            }else{
								speed = 0;
							}
                        }
                        // If the bottom is inside terrain, the column is raised a cell at a time,
                        // at most 5 cells. `offset` reaching 5 means it is still buried.
                        int offset = 0;
                        for (; offset < 5 && TerrainCheck(new Vector2(specialobjectsacid[i].rect.Center.X, specialobjectsacid[i].rect.Bottom + lavaheight / 2)); offset++)
                        {
                            specialobjectsacid[i].rect.Y -= lavaheight;
                        }
                        //thin out lava column
                        if (lavatimer == specialobjectsacid[i].rect.X / lavawidth % lavafrequency && specialobjectsacid[i].rect.Height > lavaheight * 4 && specialobjectsacid[i].lavacolor > 0 && rand.Next(0, 200) < specialobjectsacid[i].rect.Height)
                        {
                            // On its own tick, a column taller than four cells with `lavacolor`
                            // above 0 loses one cell with chance height/200. A 100 px column has a
                            // 50% chance.
                            specialobjectsacid[i].rect.Height -= lavaheight;
                        }
                        //if off map or null delete it
                        if (offset == 5 || specialobjectsacid[i].rect.Y > playheight || specialobjectsacid[i].rect.Height < 0)
                        {
                            // A buried column, one below the play area, or one with negative
                            // height is removed.
                            specialobjectsacid.RemoveAt(i);
                        }
                        else
                        {
							// A surviving column is merged with the next entry when possible.
							FuseLava(i, i + 1);
							// A column that had to be raised, or one with a 1-in-8 chance, tries a
							// split; otherwise a 1-in-20 chance tries a split with the flag set.
							// Half the height in cells is passed.
							if (offset > 0 || rand.Next(0, 8) == 0)
							{
								AttemptSplitLava(i, 1, specialobjectsacid[i].rect.Height / lavaheight / 2, false);
							}
							else if (rand.Next(0, 20) == 0)
							{
								AttemptSplitLava(i, 1, specialobjectsacid[i].rect.Height / lavaheight / 2, true);
							}
						}
				    }
				}
			}
			// Konthets released from the queue this frame protect their recorded enemy if it is in
			// `enemies`, not dead and not deleted. Otherwise they are disabled.
			if (konthets != null)
			{
				foreach (EnemyQueue e in konthets)
				{
					// Entries without a protection target, or whose target has no enemy, end up
					// disabled.
					if (e.konthetprotecting != null && e.konthetprotecting.enemy != null)
					{
						(e.enemy as Konthet).disabled = false;
						if (enemies.Contains(e.konthetprotecting.enemy) && !e.konthetprotecting.enemy.dead && !e.konthetprotecting.enemy.delete)
						{
							(e.enemy as Konthet).SetEnemyToProtect(e.konthetprotecting.enemy);
						}
						else
						{
							(e.enemy as Konthet).disabled = true;
						}
					}else if(e.enemy != null){
						(e.enemy as Konthet).disabled = true;
					}
				}
			}
			// In edit mode each lava column's two animation values step down by 0.1 per frame
			// while positive.
			if (editmode)
			{
				for(int i = 0;i < specialobjectsacid.Count();i++) {
					if (specialobjectsacid[i].animation1 > 0)
						{
							specialobjectsacid[i].animation1 -= 0.1f;
						}
						if (specialobjectsacid[i].animation2 > 0)
						{
							specialobjectsacid[i].animation2 -= 0.1f;
						}
				}
			}

			// Decorations with type 100 or more are updated here.
			for(int i = 0;i < specialobjectsdecorations.Count();i++){
				if(specialobjectsdecorations[i].type >= 100){
					if(!specialobjectsdecorations[i].broken){
						if(specialobjectsdecorations[i].animation3 < 0){
							specialobjectsdecorations[i].animation3 += 5;
							if(specialobjectsdecorations[i].animation3 >= 0){
								specialobjectsdecorations[i].animation3 = 0;
							}
						}else{
							specialobjectsdecorations[i].animation3 += (1 - specialobjectsdecorations[i].animation3) * 0.1f;
						}
						// The decoration breaks when its base `pos1` is no longer in terrain or
						// its tip `pos2` is inside terrain.
						if((!TerrainCheck(new Vector2(specialobjectsdecorations[i].pos1.X, specialobjectsdecorations[i].pos1.Y))) || TerrainCheck(new Vector2(specialobjectsdecorations[i].pos2.X, specialobjectsdecorations[i].pos2.Y))){
							BreakSpike(specialobjectsdecorations[i]);
						}
						// While `animation4` is above 0 the decoration burns: it has a 1-in-5
						// chance per frame of a flame at its tip. The flame is tilted by
						// `animation1` less 90 degrees and fades as `animation4` grows.
						if (specialobjectsdecorations[i].animation4 > 0)
						{
							if(rand.Next(0, 5) == 0){
								ParticleSp FireSparticle = new ParticleSp(ParticleSpType.Fire);
								FireSparticle.position = new Vector2(specialobjectsdecorations[i].pos2.X + camera, specialobjectsdecorations[i].pos2.Y);
								FireSparticle.deletetime = 1;
								FireSparticle.scale = new Vector2(0.4f, 0.5f);
								FireSparticle.scaleadd = new Vector2(-0.01f, 0.01f);
								FireSparticle.angle = specialobjectsdecorations[i].animation1 - MathHelper.ToRadians(90);
								FireSparticle.color = new Color(1f, 1f, 1f, 1f - specialobjectsdecorations[i].animation4);
								FireSparticle.speed = RotateVectorAroundPoint(new Vector2(RandUnit() * 0.5f, (float)rand.NextDouble() * -2), Vector2.Zero, FireSparticle.angle);
							}
							// The burn advances by 1/(120..299) per frame, so it lasts roughly 120
							// to 300 frames. It then ends and the cooldown starts.
							specialobjectsdecorations[i].animation4 += 1/(float)rand.Next(120, 300);
							if (specialobjectsdecorations[i].animation4 > 1)
							{
								specialobjectsdecorations[i].animation4 = 0;
								specialobjectsdecorations[i].animation3 = -rand.Next(1000, 2000);
							}
						}
					}else{
						// A broken decoration falls and spins like a spike, fades by 1/30 per
						// frame, and is removed at 0.
						specialobjectsdecorations[i].breakpos += specialobjectsdecorations[i].breakspeed;
						specialobjectsdecorations[i].breakspeed.Y += 0.2f;
						specialobjectsdecorations[i].animation1 += MathHelper.ToRadians(specialobjectsdecorations[i].pos2.X);
						specialobjectsdecorations[i].animation3 -= 1f/30f;
						if(specialobjectsdecorations[i].animation3 <= 0){
							specialobjectsdecorations.RemoveAt(i);
						}
					}
				}
			}

			// Each loudness level drives one looping sound. The sound is started at volume 0 the
			// first time the level is above 0. Its volume is the global volume × multiplier ×
			// level × a fixed factor. It is stopped and dropped when the level reaches 0.
			if(SpecialTile.conveyorvolume1 > 0){
				if(SpecialTile.conveyorsound1 == null){
					SpecialTile.conveyorsound1 = Sound.Play("conveyor", 0, 0, false, Vector2.Zero, true);
				}
				SpecialTile.conveyorsound1.Volume = Sound.soundvolume * Sound.soundvolumemult * SpecialTile.conveyorvolume1 * 0.7f;
			}else if(SpecialTile.conveyorsound1 != null){
				SpecialTile.conveyorsound1.Stop();
				SpecialTile.conveyorsound1 = null;
			}
			// The second level also plays a chain sound every 24 frames, at 0.4 of that level.
			if(SpecialTile.conveyorvolume2 > 0){
                if(totalframes % 24 == 0){
                    Sound.Play("chains", SpecialTile.conveyorvolume2 * 0.4f, 0);
                }
				if(SpecialTile.conveyorsound2 == null){
					SpecialTile.conveyorsound2 = Sound.Play("conveyor", 0, -1, false, Vector2.Zero, true);
				}
				SpecialTile.conveyorsound2.Volume = Sound.soundvolume * Sound.soundvolumemult * SpecialTile.conveyorvolume2 * 1f;
				// Pitch follows the standing level: 0 gives −1 and 1 gives 0. It rises while the
				// player rides a fast belt and falls back over 60 frames.
				SpecialTile.conveyorsound2.Pitch = SpecialTile.conveyorvolume3 - 1f;
			}else if(SpecialTile.conveyorsound2 != null){
				SpecialTile.conveyorsound2.Stop();
				SpecialTile.conveyorsound2 = null;
			}
			// The third level rises by 0.2 on every foot contact with a fast belt and decays by
			// 1/60.
			if(SpecialTile.conveyorvolume3 > 0){
				if(SpecialTile.conveyorsound3 == null){
					SpecialTile.conveyorsound3 = Sound.Play("tank", 0, 0, false, Vector2.Zero, true);
				}
				SpecialTile.conveyorsound3.Volume = Sound.soundvolume * Sound.soundvolumemult * SpecialTile.conveyorvolume3 * 1f;
				// Its pitch runs from −1 at level 0 to +1 at level 1, the full range XNA allows
				// for a sound instance.
				SpecialTile.conveyorsound3.Pitch = SpecialTile.conveyorvolume3 * 2f - 1f;
			}else if(SpecialTile.conveyorsound3 != null){
				SpecialTile.conveyorsound3.Stop();
				SpecialTile.conveyorsound3 = null;
			}

			// `lavatimer` cycles from 0 to `lavafrequency` − 1 and is advanced after all the lava
			// gates have used this frame's value.
			lavatimer++;
			if(lavatimer == lavafrequency){
				lavatimer = 0;
			}
			
			// After a crystal has applied damage, a fresh zeroed array of 256 entries replaces the
			// old one, one slot per `crystalid` from 0 to 255. Damage is therefore never applied
			// twice.
			if(damagesdone){
				SpecialTile.damages = new byte[256];
			}
		}
	}
}
