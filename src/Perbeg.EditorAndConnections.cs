/*
 * Draws Perbeg fillings in the level editor and finds the neighbouring Perbegs they link to.
 * DrawInEditor draws the sprite for the filling type, plus chevrons showing the move vector that
 * SetOptionNum builds from the editor option. GetConnections scans the enemy list, or in the
 * editor a list rebuilt from the enemy queue, for aligned Perbegs. It returns at most one per
 * direction and sets hasHorizontalConnection and hasVerticalConnection as a side effect.
 * DrawInEditorBottomLayer calls it and draws a coloured line to each result, so drawing also
 * refreshes those flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace kitty
{
	public partial class Main : Microsoft.Xna.Framework.Game
	{
		public partial class Perbeg : Enemy	//The filling you have to hack in plasma sections
		{

			private enum FillingType
			{
				Barrier,
				Solid,
				Wire
			}

			public void DrawInEditorBottomLayer(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size)
			{
				Vector2 beginningPos = GetEndPos();
				Effect shader = Main.invincEffectEnemy;
				// While the editor scrolls, a half-transparent copy is drawn at GetEndPos, shifted
				// like the screen position passed in. Frame 7 gives source x 448, and each filling
				// type moves one 64-pixel row down from y 512.
				if (editorscrolltimer > 0)
				{
					int filltype = 0;
					if (fillingtype == FillingType.Solid)
					{
						filltype = 1;
					}
					if (fillingtype == FillingType.Wire)
					{
						filltype = 2;
					}
					int framenum = 7;
					// The batch is restarted so the shader covers only these two sprites, then
					// restarted again without it.
					if (shadowmetal)
					{
						spriteBatch.End ();
						spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred,SaveStateMode.None);
						shader.Begin();
						shader.CurrentTechnique.Passes[0].Begin();
					}
					DrawBasic(spriteBatch, texture[32], GetEndPos() + (position - this.position), new Rectangle(((framenum) % 15) * 64, ((framenum) / 15) * 64 + 512+64*filltype, 64, 64), 0f, Vector2.One * size, new Color(1f,1f,1f,0.5f));
					DrawBasic(spriteBatch, texture[32], GetEndPos()+(position-this.position), new Rectangle((15) * 64, 512+64*filltype, 64,64), 0f, Vector2.One * size, new Color(1f,1f,1f,0.5f));
					if (shadowmetal)
					{
						shader.CurrentTechnique.Passes[0].End();
						shader.End();
						spriteBatch.End();
						spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred,SaveStateMode.None);
					}
				}
				List<Perbeg> connections = GetConnections();
				for (int i = 0; i < connections.Count(); i++)
				{
					Vector2 offset;
					// Mixed types list each other from both sides, and the 2-pixel perpendicular
					// offset points opposite ways from each end. The result is two parallel lines
					// in each piece's own colour rather than one overlapping line.
					if (connections[i].fillingtype != fillingtype)
					{
						offset = AngleToVector(Main.AngleTo(this.position, connections[i].position) + (float)Math.PI / 2) * 2f;
					}
					else
					{
						offset = Vector2.Zero;
					}

					Color color;
					if (fillingtype == FillingType.Solid)
					{
						color = new Color(0f, 0.8f, 0f);
					}
					else if (fillingtype == FillingType.Barrier)
					{
						color = new Color(1f, 0.2f, 0f);
					}
					else
					{
						color = new Color(0.5f, 0.5f, 0.5f);
					}
					
					Color color2 = Color.White;
					// Subtracting the camera vector adds camera to X and subtracts cameray from Y.
					// Lines join current positions when GetEndPos equals position, otherwise end
					// positions.
					if (beginningPos == this.position)
					{
						Main.DrawLine(spriteBatch, this.position - new Vector2(-Main.camera, Main.cameray) + offset, connections[i].position - new Vector2(-Main.camera, Main.cameray) + offset, color, color2);
					}
					else //connect end to end
					{
						Main.DrawLine(spriteBatch, GetEndPos() - new Vector2(-Main.camera, Main.cameray) + offset, connections[i].GetEndPos() - new Vector2(-Main.camera, Main.cameray) + offset, new Color(color, 1f), new Color(color2, 1f));
					}
				}
			}

			public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
			{ 
				Vector2 beginningPos = GetEndPos();
				int filltype = 0;
				if (fillingtype == FillingType.Solid)
				{
					filltype = 1;
				}
				if (fillingtype == FillingType.Wire)
				{
					filltype = 2;
				}
				int framenum = 7;
				int scrollTimerIndex = -1;
				if (editorscrolltimer > 0)
				{
					scrollTimerIndex = GetClosestEnemyToCursor();
				}
				// While scrolling, only the piece closest to the cursor is drawn here.
				if (editorscrolltimer == 0 || (scrollTimerIndex >= 0 && enemyqueue[scrollTimerIndex].enemy == this))
				{
					DrawBasic(spriteBatch, texture[32], position, new Rectangle(((framenum) % 15) * 64, ((framenum) / 15) * 64 + 512 + 64 * filltype, 64, 64), 0f, Vector2.One * size, GetDefaultColor());
					DrawBasic(spriteBatch, texture[32], position, new Rectangle((15) * 64, 512 + 64 * filltype, 64, 64), 0f, Vector2.One * size, GetDefaultColor());
				}
				if (move != Vector2.Zero && editmode && editorscrolltimer == 0)
				{
					int length = 1;
					// Long options have magnitude 2, whose square 4 exceeds 2.25, so they get
					// chevrons at 51 and 68 pixels instead of one at 51.
					if (Main.DistanceSq(Vector2.Zero, move) > 1.5f * 1.5f)
					{
						length = 2;
					}
					float angle = AngleTo(Vector2.Zero, move) - 0.01f;
					for (int j = 3; j < 3 + length; j++)
					{
						// Passes 0 to 3 draw a black outline offset 2 pixels in four directions 90
						// degrees apart, and pass 4 draws the coloured chevron unshifted on top.
						// Without shadowmetal every pass has alpha 0; with it, the outline passes
						// use 50.
						for (int i = 0; i <= 4; i++)
						{
							Color arrowcolor;
							if (i < 4)
							{
								arrowcolor = Color.Black;
							}
							else if (fillingtype == FillingType.Solid)
							{
								arrowcolor = new Color(0f, 0.5f, 1f);
							}
							else if (fillingtype == FillingType.Barrier)
							{
								arrowcolor = new Color(0.8f, 0f, 0.2f);
							}
							else
							{
								arrowcolor = new Color(1f, 1f, 0f);
							}

							if (!shadowmetal)
							{
								arrowcolor.A = 0;
							}
							else if (i < 4)
							{
								arrowcolor.A = 50;
							}

							Vector2 arrowoffset = AngleToVector(i * (float)Math.PI * 2f / 4f) * 2f;
							if (i == 4)
							{
								arrowoffset = Vector2.Zero;
							}
							// Both 2x20 strokes are pinned at one point by origins at opposite
							// ends and turned 45 degrees either side of the direction, forming a
							// chevron.
							spriteBatch.Draw(whitepixel, position + AngleToVector(angle) * (float)j * 17 + arrowoffset, new Rectangle(0, 0, 2, 20), arrowcolor, angle + (float)Math.PI / 4, new Vector2(2, 0), 1, SpriteEffects.None, 0f);
							spriteBatch.Draw(whitepixel, position + AngleToVector(angle) * (float)j * 17 + arrowoffset, new Rectangle(0, 0, 2, 20), arrowcolor, angle - (float)Math.PI / 4, new Vector2(2, 20), 1, SpriteEffects.None, 0f);
						}
					}
				}
			}

			public override string[] GetOptionStrings()
			{
				return new String[] { "Stationary", "Short - Up", "Short - Right", "Short - Down", "Short - Left", "Long - Up", "Long - Right", "Long - Down", "Long - Left" };
			}

			public override void SetOptionNum(int num)	//Sets its movement via the Editor
			{
				base.SetOptionNum(num);
				// Option 0 is stationary; otherwise num - 1 modulo 4 maps to up, right, down,
				// left, doubled from 4 on. Example: option 7, Long - Down, gives 6, 6 % 4 = 2 so
				// (0, 1), doubled to (0, 2).
				num -= 1;
				if (num == -1)
				{
					move = Vector2.Zero;
					return;
				}
				if (num % 4 == 0)
				{
					move = new Vector2(0f, -1f);
				}
				if (num % 4 == 1)
				{
					move = new Vector2(1f, 0f);
				}
				if (num % 4 == 2)
				{
					move = new Vector2(0f, 1f);
				}
				if (num % 4 == 3)
				{
					move = new Vector2(-1f, 0f);
				}
				if (num >= 4) //Longform
				{
					move *= 2f;
				}

				// Flipped levels negate the matching component, e.g. Short - Up becomes (0, 1)
				// when flipped vertically.
				if(Main.IsLevelFlippedVertically())
				{
					move.Y *= -1;
				}

				if(Main.IsLevelFlippedHorizontally())
				{
					move.X *= -1;
				}

			}

			private bool CanMix(FillingType t1, FillingType t2)
			{
				// Outside missions only equal filling types link; in missions any two may.
				if (gamemode != GameMode.Mission)
				{
					return t1 == t2;
				}

				return true;
			}

			public List<Perbeg> GetConnections()
			{
				// Any aligned candidate below sets these, even a same-type one on the left or
				// above that is not returned.
				hasHorizontalConnection = false;
				hasVerticalConnection = false;
				List<Perbeg> connections = new List<Perbeg>();	//Means the first valid connection found in each direction; only one per direction is allowed to ensure efficiency
				List<Perbeg> connectionsleft = new List<Perbeg>();	//If more than one is found in each direction, the link shall go to the ones closest to this object
				List<Perbeg> connectionsdown = new List<Perbeg>();
				List<Perbeg> connectionsright = new List<Perbeg>();
				List<Perbeg> connectionsup = new List<Perbeg>();
				List<Enemy> enemylist = enemies;
				List<EnemyQueue> queuelist = enemyqueue;
				EnemyQueue currentqueue = null;
				if (enemyqueue != null)
				{
					// Keeps the last queue entry whose enemy is this, for the portal check in the
					// editor.
					foreach (EnemyQueue queueentry in enemyqueue)
					{
						if (queueentry.enemy == this)
						{
							currentqueue = queueentry;
						}
					}
				}

				// In the editor the lists are rebuilt from enemyqueue so enemylist[i] and
				// queuelist[i] refer to the same entry, which the queuelist[i] lookup further down
				// depends on.
				if (editmode)
				{
					enemylist = new List<Enemy>();
					queuelist = new List<EnemyQueue>();
					foreach (EnemyQueue queueentry in enemyqueue)
					{
						queuelist.Add(queueentry);
						enemylist.Add(queueentry.enemy);
					}
				}
				for (int i = 0; i < enemylist.Count(); i++)
				{
					if (enemylist[i] is Perbeg && enemylist[i] != this && !enemylist[i].dead && !enemylist[i].delete)
					{	
						Perbeg perbeg = enemylist[i] as Perbeg;
						if (CanMix(fillingtype, perbeg.fillingtype))
						{
							bool framesync = Math.Abs(frame - perbeg.frame) < 4;
							
							if (editmode)
							{
								framesync = false;
								EnemyQueue queueentry = queuelist[i];
								// In the editor frame counters are ignored. Pieces count as
								// synchronised when both are outside portals, or when both are in
								// portals sharing one lockenemyqueue.
								if (queueentry.inPortal == currentqueue.inPortal)
								{
									if (!queueentry.inPortal || (queueentry.currentportal != null && currentqueue.currentportal != null && queueentry.currentportal.lockenemyqueue == currentqueue.currentportal.lockenemyqueue))
									{
										framesync = true;
									}
								}
							}
							// Horizontal links need Y within 4 and equal vertical movement, and
							// vertically moving pieces must also be synchronised; the vertical
							// check below mirrors this with X.
							if (Math.Abs(perbeg.position.Y - position.Y) < 4 && move.Y == perbeg.move.Y)
							{
								if (framesync || move.Y == 0)
								{
									hasHorizontalConnection = true;
									if (perbeg.position.X > position.X)
									{
										connectionsright.Add(perbeg);
									}
									else
									{
										connectionsleft.Add(perbeg);
									}
								}
							}
							if (Math.Abs(perbeg.position.X - position.X) < 4 && move.X == perbeg.move.X)
							{
								if (framesync || move.X == 0)
								{
									hasVerticalConnection = true;
									if (perbeg.position.Y > position.Y)
									{
										connectionsdown.Add(perbeg);
									}
									else
									{
										connectionsup.Add(perbeg);
									}
								}
							}
						}
					}
				}
				// Right and down keep the nearest candidate, e.g. right candidates at X 200 and
				// 136 give 136.
				if (connectionsright.Count() > 0)
				{
					int rightclosest = 0;
					for (int j = 0; j < connectionsright.Count(); j++)
					{
						if (connectionsright[j].position.X < connectionsright[rightclosest].position.X)
						{
							rightclosest = j;
						}
					}
					connections.Add(connectionsright[rightclosest]);
				}
				if (connectionsdown.Count() > 0)
				{
					int downclosest = 0;
					for (int j = 0; j < connectionsdown.Count(); j++)
					{
						if (connectionsdown[j].position.Y < connectionsdown[downclosest].position.Y)
						{
							downclosest = j;
						}
					}
					connections.Add(connectionsdown[downclosest]);
				}
				if (connectionsleft.Count() > 0)
				{
					int leftclosest = 0;
					for (int j = 0; j < connectionsleft.Count(); j++)
					{
						if (connectionsleft[j].position.X > connectionsleft[leftclosest].position.X)
						{
							leftclosest = j;
						}
					}
					// Left and up are added only for a differing type. A same-type pair is
					// therefore linked once, from its left or upper member, while mixed pairs
					// (possible only in missions) link from both sides.
					if (connectionsleft[leftclosest].fillingtype != fillingtype)
					{
						hasHorizontalConnection = true;
						connections.Add(connectionsleft[leftclosest]);
					}
				}
				if (connectionsup.Count() > 0)
				{
					int upclosest = 0;
					for (int j = 0; j < connectionsup.Count(); j++)
					{
						if (connectionsup[j].position.Y > connectionsup[upclosest].position.Y)
						{
							upclosest = j;
						}
					}
					if (connectionsup[upclosest].fillingtype != fillingtype)
					{
						hasVerticalConnection = true;
						connections.Add(connectionsup[upclosest]);
					}
				}
				return connections;
			}
		}
	}
}
