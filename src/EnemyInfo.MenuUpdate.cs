using System.Linq;
using System;
using System.Collections.Generic;
using System.Resources;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework;

namespace kitty
{
	partial class EnemyInfo
	{
		/// <summary>
		/// font draws and erases the titles and page text, input is the real player's controller,
		/// and content loads pictures and the textures some demonstrations need.
		/// </summary>
		public static void Update(Font font,Input input, ContentManager content)
		{
			// Recomputed every frame: true only in the details view while either shot button is
			// held.
			hiddentext = (input.ShotSuper() == input.hold || input.Shot(3) == input.hold) && currentmenu == EnemyInfoMenu.Details;
			// Moves one fifth of the remaining gap per frame: from 300 toward 600 it reads 360,
			// then 408, then 446.4.
			playheightsmooth += (Main.playheight - playheightsmooth) / 5;
			// While the player is not driven by a scripted InputDatabase, it drifts as an
			// untouchable figure. Spawn animation and invincibility are reset every frame, and
			// every 200 frames a random target is picked inside an 800 by 400 area offset by the
			// main camera.
			if(!(Main.player.input is InputDatabase))
			{
				Main.player.spawnanimationtime = 10;
				Main.player.invincibilityframes = 100;
				if(frame % 200 == 0)
				{
					playerpos = new Vector2(rand.Next(0,800)+Main.camera,rand.Next(0,400));
				}
				// Covers 1/80 of the distance per frame, so the figure slows as it nears the
				// target.
				Main.player.position += (playerpos-Main.player.position)/80;
			}
			// Set only on the path where a dying Exgal is still present, and read near the end to
			// darken the background and shake the screen.
			bool exploded = false;
			
			frame++;
			if(timesincespawn > 0)
			{
				timesincespawn--;
			}
			// Entries are laid out in columns of numpercolumn, so cursor/numpercolumn is the
			// highlighted column; subtracting half of numperrow centres it. With 5 per column,
			// cursor 17 is column 3.
			float targetcampos = cursor/numpercolumn-numperrow/2;
			if(currentmenu == EnemyInfoMenu.Type)
			{
				targetcampos = 0;
			}
			if(datacurrent != null)
			{
				// Stops the scroll at the last column: the column count is Length/numpercolumn
				// rounded up, minus the visible columns. With 23 entries and 5 per column that is
				// 5 columns, so showing 4 allows at most 1.
				targetcampos = MathHelper.Clamp(targetcampos,0,(float)(Math.Ceiling((float)datacurrent.Length/(float)numpercolumn)-numperrow));
			}
			if(currentmenu == EnemyInfoMenu.Details)
			{
				// Each details page moves the horizontal camera by two units, which makes page
				// turns slide sideways.
				targetcampos += detailspage*2;
			}
			camera += (targetcampos-camera)/5;
			// The vertical camera moves 0.08 per frame toward -1 for the enemy list, 0 for the
			// chooser and 1 for the misc list. It snaps once closer than a step, so a full move
			// takes 13 frames. The snap matters because input below checks for exactly 0 or
			// exactly ±1.
			if(currentmenu != EnemyInfoMenu.Details)
			{
				float targety = 0;
				if(currentmenu == EnemyInfoMenu.EnemyList)
				{
					targety = -1;
				}
				if(currentmenu == EnemyInfoMenu.MiscList)
				{
					targety = 1;
				}
				float cameraystep = 0.08f;
				if(Math.Abs(cameray - targety) < cameraystep)
				{
					cameray = targety;
				}
				else
				{
					cameray += Math.Sign(targety-cameray)*cameraystep;
				}
			}
			// Each percentage moves by one unit per frame toward its target, giving a linear
			// highlight animation.
			for(int i = 0; i < dataenemies.Length; i++)
			{
				percentages[i] += Math.Sign(percentagetargets[i] - percentages[i]);
			}
			if(currentmenu == EnemyInfoMenu.Type)
			{
				pictureopacity-=0.1f;
				if(pictureopacity < 0)
				{
					pictureopacity = 0;
				}
				// Input is ignored until the vertical camera has settled on the chooser, so a
				// selection can't fire in mid-slide.
				if(cameray == 0)
				{
					int cursorold = cursor;
					if (input.Up() == input.push)
					{
						cursor = 0;
					}
					if (input.Down() == input.push)
					{
						cursor = 1;
					}
					if(cursorold != cursor)
					{
						Sound.Play("menumove");
					}
					// Only the highlighted chooser item gets a non-zero highlight target.
					for (int i = 0; i < 2; i++)
					{
						if (cursor == i)
						{
							percentagetargets[i] = transitiontime;
						}
						else
						{
							percentagetargets[i] = 0;
						}
					}
					if (input.Select() == input.push)
					{
						// The enemy list opens at entry 0 and the misc list at entry 1, and
						// datacurrent is switched to the matching array.
						if(cursor == 0)
						{
							currentmenu = EnemyInfoMenu.EnemyList;
							datacurrent = dataenemies;
							cursor = 0;
						}
						else
						{
							currentmenu = EnemyInfoMenu.MiscList;
							datacurrent = datamisc;
							cursor = 1;
						}
						Sound.Play("menuselect");
					}
					if (input.Back() == input.push)
					{
						// Only requests the mode change; the switch to the main menu happens
						// outside this method.
						Main.nextmode = Main.GameMode.MainMenu;
					}
				}
			}
			else if(currentmenu == EnemyInfoMenu.EnemyList || currentmenu == EnemyInfoMenu.MiscList)
			{
				// Clears the exit flag left over from a details view that has just returned here.
				exiting = false;
				pictureopacity-=0.1f;
				if(pictureopacity < 0)
				{
					pictureopacity = 0;
				}
				// For the first 30 frames of a spawn cooldown, this runs the same full-mask,
				// radius-10000 collision pass that the details branch uses while exiting.
				if(timesincespawn < 30)
				{
					Main.CollisionRadiusEnemy(new Vector2(-100,0),10000,0b1111111111111111,-1,new int[]{},true,0,Vector2.Zero,1);
				}
				int cursorold = cursor;
				// Up and down step one entry and left and right step a whole column, because
				// entries fill each column top to bottom.
				if (input.DownRepeat())
				{
					cursor+=1;
				}
				if (input.UpRepeat())
				{
					cursor-=1;
				}
				if (input.RightRepeat())
				{
					cursor+=numpercolumn;
				}
				if (input.LeftRepeat())
				{
					cursor-=numpercolumn;
				}
				// In the misc list, entries flagged skip are passed over. The cursor goes forward
				// if Down is held, or if it sits at the top of a column and Up is not held;
				// otherwise it goes back. Because && binds tighter than ||, the test reads (top of
				// column && !Up) || Down. If the loop leaves the array, the range check below
				// restores the old cursor.
				while(currentmenu == EnemyInfoMenu.MiscList && cursor >= 0 && cursor < datacurrent.Length && datacurrent[cursor].skip)
				{
					if(cursor % numpercolumn == 0 && !input.UpRepeat() || input.DownRepeat())
					{
						cursor++;
					}
					else
					{
						cursor--;
					}
				}
				// Moving right into a partly filled last column lands on the last entry. With 23
				// entries and 5 per column, cursor 19 plus 5 gives 24, which becomes 22; with a
				// full last column the move is rejected instead.
				if(cursor >= datacurrent.Length && datacurrent.Length % numpercolumn != 0)
				{
					cursor = datacurrent.Length-1;
				}
				// Moves out of range are undone, and the move sound plays only when the cursor
				// really changed.
				if(cursor < 0 || cursor >= datacurrent.Length)
				{
					cursor = cursorold;
				}
				else if(cursor != cursorold)
				{
					Sound.Play("menumove");
				}
				// Music is left alone while the sound test has locked sound.
				if(!SoundTest.soundlocked)
				{
					// When a seen Exgal entry is newly highlighted, the four global volume
					// variables are set once, on that transition only.
					if(datacurrent[cursor].GetName() == "Exgal" && datacurrent[cursorold].GetName() != "Exgal" && datacurrent[cursor].isSeen)
					{
						Sound.audioEngine.SetGlobalVariable("Volume1",0.99f);
						Sound.audioEngine.SetGlobalVariable("Volume2",0.92f);
						Sound.audioEngine.SetGlobalVariable("Volume3",0.9f);
						Sound.audioEngine.SetGlobalVariable("Volume4",0.99f);
					}
					if(datacurrent[cursor].GetName() == "Exgal" && datacurrent[cursor].isSeen)
					{
						// While the entry stays highlighted, pitch wobbles ±0.05 around -0.25, one
						// cycle every 2π·70, about 440 frames.
						Sound.musicpitch = -0.25f + (float)Math.Sin(frame/70f)*0.05f;
					}
					// Leaving the Exgal entry zeroes all four volume variables and the pitch, then
					// restarts two music tracks.
					if(datacurrent[cursor].GetName() != "Exgal" && datacurrent[cursorold].GetName() == "Exgal")
					{
						
						hiddentext = false;
						Sound.musicpitch = 0;
						for (int i = 0; i < 4;i++)
						{
							Sound.audioEngine.SetGlobalVariable("Volume" + Convert.ToString(i+1),0);
						}
						Sound.MusicPlay(0,2,4,true,4);
						Sound.MusicPlay(0,1,4,true,4);
					}
				}
				// Only the highlighted entry is raised, and only once the vertical camera has
				// fully reached a list at ±1.
				for (int i = 0; i < dataenemies.Length; i++)
				{
					if (i == cursor && Math.Abs(cameray) == 1)
					{
						percentagetargets[i] = transitiontime;
					}
					else
					{
						percentagetargets[i] = 0;
					}
				}
				// The details view opens only for entries already seen, and only once the list has
				// settled into view.
				if (input.Select() == input.push && datacurrent[cursor].isSeen && Math.Abs(cameray) == 1)
				{
					// The type-37 entry gets a fixed "exgal" title drawn in alt font 2 instead of
					// its name.
					if(datacurrent[cursor].type == 37 && datacurrent[cursor].isSeen)
					{
						font.UseAltFont(2);
						font.DrawStringCenter(2,0,"exgal",new Vector2(Main.screenwidth/2,30),Color.White,50,50,AppearEffect.StretchVertical,1f,FontEffect.Boss);
					}
					else
					{
						// A name of the form "A - B" is shown as "B A": "Orzinav - Seeker" becomes
						// "Seeker Orzinav". The +3 skips the three-character separator.
						string showname = datacurrent[cursor].GetName();
						int s = showname.IndexOf(" - ");
						if(s >= 0)
						{
							showname = showname.Substring(s+3) + " " + showname.Substring(0,s);
						}
						if(showname == "Sun Fist Yolomo")
						{
							showname = "Yolomo of the Sun Fist";
						}
						if(showname == "Love Bunny")
						{
							// An empty title makes this entry open with no name drawn.
							showname = "";
						}
						font.UseAltFont(1);
						// Black copy 2 pixels right and down, then white on top, giving a drop
						// shadow.
						font.DrawStringCenter(2,0,showname,new Vector2(Main.screenwidth/2+2,32),Color.Black,50,50,AppearEffect.StretchVertical,1,FontEffect.Boss);
						font.UseAltFont(1);
						font.DrawStringCenter(2,0,showname,new Vector2(Main.screenwidth/2,30),Color.White,50,50,AppearEffect.StretchVertical,1,FontEffect.Boss);
					}
					// Misc entries are added to encyclopediaviewed only once, checked by a linear
					// scan of the names already stored.
					if(currentmenu == EnemyInfoMenu.MiscList)
					{
						bool alreadyviewed = false;
						foreach(string name in encyclopediaviewed)
						{
							if(name == datacurrent[cursor].name)
							{
								alreadyviewed = true;
							}
						}
						if(alreadyviewed==false)
						{
							encyclopediaviewed.Add(datacurrent[cursor].name);
						}
					}
					currentmenu = EnemyInfoMenu.Details;
					detailspage = 0;
					detailspagefloat = 0;
					// lastpage -1 makes the details branch draw on its first frame, since page 0
					// differs from it, and also picks the Matrix appear effect instead of a
					// scroll.
					lastpage = -1;
					rightAligned = false;
					// Some named entries start a live demonstration. Flux resizes the level and
					// restarts frame, so the background's frame % 600 timing starts fresh. Weather
					// names add one weather instance each.
					if(datacurrent[cursor].name == "Flux")
					{
						ResizeLevel(600);
						frame = 0;
					}
					if(datacurrent[cursor].name == "Rain")
					{
						Main.weather.Add(new Main.WeatherInstance(Main.WeatherEffect.Rain,1));
					}
					if(datacurrent[cursor].name == "Thunder")
					{
						Main.weather.Add(new Main.WeatherInstance(Main.WeatherEffect.Thunder,1));
					}
					if(datacurrent[cursor].name == "Cyclones")
					{
						Main.weather.Add(new Main.WeatherInstance(Main.WeatherEffect.Tornado,1));
					}
					if(datacurrent[cursor].name == "Sandstorm")
					{
						Main.weather.Add(new Main.WeatherInstance(Main.WeatherEffect.Sandstorm,1));
					}
					if(datacurrent[cursor].name == "Wind")
					{
						Main.weather.Add(new Main.WeatherInstance(Main.WeatherEffect.Wind,1));
					}
					if(datacurrent[cursor].name == "Sunny")
					{
						Main.weather.Add(new Main.WeatherInstance(Main.WeatherEffect.Sunny,1));
					}
					// Creates four Timeshift objects at random spots with two pairs of opposite
					// directions, plus the matching weather; Manashift below does the same with
					// kind 2 throughout.
					if(datacurrent[cursor].name == "Timeshift")
					{
						new Main.Timeshift(new Vector2(rand.Next(0,Main.playwidth),rand.Next(0,Main.screenheight)),new Vector2(1,0.5f),0);
						new Main.Timeshift(new Vector2(rand.Next(0,Main.playwidth),rand.Next(0,Main.screenheight)),new Vector2(0.5f,1),1);
						new Main.Timeshift(new Vector2(rand.Next(0,Main.playwidth),rand.Next(0,Main.screenheight)),new Vector2(1,0.5f)*-1,0);
						new Main.Timeshift(new Vector2(rand.Next(0,Main.playwidth),rand.Next(0,Main.screenheight)),new Vector2(0.5f,1)*-1,1);
						Main.weather.Add(new Main.WeatherInstance(Main.WeatherEffect.Timeshift,1));
					}
					if(datacurrent[cursor].name == "Manashift")
					{
						new Main.Timeshift(new Vector2(rand.Next(0,Main.playwidth),rand.Next(0,Main.screenheight)),new Vector2(1,0.5f),2);
						new Main.Timeshift(new Vector2(rand.Next(0,Main.playwidth),rand.Next(0,Main.screenheight)),new Vector2(0.5f,1),2);
						new Main.Timeshift(new Vector2(rand.Next(0,Main.playwidth),rand.Next(0,Main.screenheight)),new Vector2(1,0.5f)*-1,2);
						new Main.Timeshift(new Vector2(rand.Next(0,Main.playwidth),rand.Next(0,Main.screenheight)),new Vector2(0.5f,1)*-1,2);
						Main.weather.Add(new Main.WeatherInstance(Main.WeatherEffect.Manashift,1));
					}
					// Character entries replace Main.player with a new character driven by a
					// scripted InputDatabase picked by index. That also stops the idle drifting at
					// the top of this method.
					if(datacurrent[cursor].name == "Boki Lamira")
					{
						inputdatabase = new InputDatabase(0);
						Main.player = new Main.Boki();
						Main.player.position = new Vector2(Main.playwidth/2,Main.playheight-Main.screenbottomthreshold);
						Main.player.SpawnPlayer(0,true,inputdatabase);
						Main.player.spawnanimationtime = 1;
					}
					if(datacurrent[cursor].name == "Savant")
					{
						inputdatabase = new InputDatabase(1);
						Main.player = new Main.Savant();
						Main.player.position = new Vector2(Main.playwidth/2,Main.playheight-Main.screenbottomthreshold);
						Main.player.SpawnPlayer(0,true,inputdatabase);
						Main.player.spawnanimationtime = 1;
					}
					if(datacurrent[cursor].name == "Copycat")
					{
						inputdatabase = new InputDatabase(2);
						Main.player = new Main.Boki();
						Main.player.SpawnPlayer(0,true,inputdatabase);
						Main.player.position = new Vector2(Main.playwidth/2-150,Main.playheight-Main.screenbottomthreshold);
						Main.player.spawnanimationtime = 1;
						Main.player.direction = 1;
					}
					if(datacurrent[cursor].name == "FOUNDATION")
					{
						inputdatabase = new InputDatabase(3);
						Main.player = new Main.Savant();
						Main.player.SpawnPlayer(0,true,inputdatabase);
						// The Y value places the character's centre, not its position, at
						// mid-height by adding the position-to-centre offset.
						Main.player.position = new Vector2(Main.playwidth/2+150,Main.playheight/2+(Main.player.position.Y-Main.player.positioncenter().Y));
						Main.player.spawnanimationtime = 1;
						Main.player.direction = -1;
					}
					// Enemy entries build the picture path from name and subname with spaces and
					// hyphens removed and lower-cased: "Delta-Construct" becomes
					// "database\\deltaconstruct". The loop runs backwards so Remove doesn't shift
					// characters still to be checked. Misc entries use their own picture path.
					try
					{
						if(datacurrent[cursor].type >= 0)
						{
							if(datacurrent[cursor].name == "Gehligrukai" && datacurrent[cursor].subname == "Throne")
							{
								// rightAligned later moves the page text 300 pixels left for this
								// one entry.
								rightAligned = true;
							}
							picturetype = 0;
							string file = "database\\" + datacurrent[cursor].name + datacurrent[cursor].subname;
							for(int i = file.Length -1;i >= 0; i--)
							{
								if(file[i] == ' ' || file[i] == '-')
								{
									file = file.Remove(i,1);
								}
							}
							file = file.ToLower();
							picture = content.Load<Texture2D>(file);
						}
						else
						{
							picturetype = 1;
							picture = content.Load<Texture2D>(datacurrent[cursor].picture);
						}
							
					}
					catch(ContentLoadException)
					{
						//File does not exist. Load null picture.
						picture = content.Load<Texture2D>("database\\none");
					}
					catch (System.ArgumentNullException)
					{
						//No picture is available. Load white pixel instead.
						picture = content.Load<Texture2D>("whitepixel");
					}
					Sound.Play("menuselect");
				}
				// Back from a list returns to the chooser with the matching item highlighted and
				// all highlights cleared. Leaving a highlighted Exgal first restores the music as
				// on leaving it.
				if (input.Back() == input.push)
				{
					if(dataenemies[cursor].GetName() == "Exgal" && currentmenu == EnemyInfoMenu.EnemyList)
					{
						Sound.musicpitch = 0;
						for (int i = 0; i < 4;i++)
						{
							Sound.audioEngine.SetGlobalVariable("Volume" + Convert.ToString(i+1),0);
						}
						Sound.MusicPlay(0,2,4,true,4);
						Sound.MusicPlay(0,1,4,true,4);
						cursor++;
					}
					Sound.Play("menuselect");
					if(currentmenu == EnemyInfoMenu.EnemyList)
					{
						cursor = 0;
					}
					else
					{
						cursor = 1;
					}
					
					currentmenu = EnemyInfoMenu.Type;
					for (int i = 0; i < dataenemies.Length; i++)
					{
						percentagetargets[i] = 0;
					}
				}
			}
			else
			{
				// Fades the picture in by 0.1 per frame, fully visible after 10 frames.
				pictureopacity+=0.1f;
				if(pictureopacity > 1)
				{
					pictureopacity = 1;
				}
				// Advances the scripted input by one frame.
				inputdatabase.Update();
				// For Orguis, while no pickups exist, three pickups appear with distinct random
				// weapon indices 0 to 9, rerolled until they differ. Their timers are held at 3
				// each frame.
				if(datacurrent[cursor].name == "Orguis")
				{
					if(Items.itempickups.Count() == 0)
					{
						int g = rand.Next(0,10);
						int g2 = rand.Next(0,10);	
						int g3 = rand.Next(0,10);
						while(g2 == g)
						{
							g2 = rand.Next(0,10);
						}
						while(g3 == g || g3 == g2)
						{
							g3 = rand.Next(0,10);
						}
						new Items.WeaponPickup(new Vector2(Main.playwidth/2 + -150,Main.playheight/2+50),g,Main.maxammo,false);
						new Items.WeaponPickup(new Vector2(Main.playwidth/2,Main.playheight/2+50),g2,Main.maxammo,false);
						new Items.WeaponPickup(new Vector2(Main.playwidth/2+150,Main.playheight/2+50),g3,Main.maxammo,false);
					}
					for(int i = 0; i < Items.itempickups.Count(); i++)
					{
						Items.itempickups[i].timer = 3;
					}
				}
				// While details are open, every highlight target sits at -2·transitiontime, so
				// list highlights keep draining.
				for(int i = 0; i < datacurrent.Length; i++)
				{
					percentagetargets[i] = -transitiontime*2;
				}
				// Demo enemies respawn only after everything earlier is dead, the cooldown has run
				// out and no exit is under way. That is how Melee hits or kills bring back a fresh
				// set.
				if(datacurrent[cursor].type >= 0 || datacurrent[cursor].name == "Delta-Construct" || 
					datacurrent[cursor].name == "Construct" || datacurrent[cursor].name == "Ithirandh Crystal")
				{
					if(AllEnemiesDead() && timesincespawn == 0 && !exiting)
					{
						enemytospawn = cursor;
						if(datacurrent[cursor].name == "Construct")
						{
							// Construct is shown as its three parts, 150 pixels apart around the
							// centre.
							SpawnEnemy(1,0,0,new Vector2(Main.playwidth/2+Main.camera-150,150));
							SpawnEnemy(2,0,0,new Vector2(Main.playwidth/2+Main.camera,150));
							SpawnEnemy(3,0,0,new Vector2(Main.playwidth/2+Main.camera+150,150));
						}
						else if(datacurrent[cursor].name == "Delta-Construct")
						{
							SpawnEnemy(1,0,3,new Vector2(Main.playwidth/2+Main.camera,150));
							// Clears health-bar slot 0 after this spawn.
							Main.Enemy.healthbardisplay[0] = null;
						}
						else if(datacurrent[cursor].name == "Ithirandh Crystal")
						{
							new Main.FortressVirsCrystal(0,0,new Vector2(Main.playwidth/2,Main.playheight/2-20),false,content.Load<Texture2D>("bosses/fortressvirs-core"));
							Main.Enemy.healthbardisplay[0] = null;
						}
						else if(dataenemies[cursor].type == 1 && dataenemies[cursor].subtype == 1)
						{	
							//huge circle
							int[] subtypespawn = {1,2,0};
							// Each version forms a row, 80 pixels apart and centred vertically on
							// 150, with subtypes 1, 2 and 0 at -150, 0 and +150. Three versions
							// give rows at y 70, 150 and 230.
							for(int i = 0; i < dataenemies[cursor].versions.Count();i++)
							{
								for(int i2 = 0; i2 < 3; i2++)
								{
									SpawnEnemy(16,subtypespawn[i2],dataenemies[cursor].versions[i],new Vector2(Main.playwidth/2+Main.camera+(150*i2-150),150+i*80-(dataenemies[cursor].versions.Count-1)*40));
								}
							}
						}
						else if(dataenemies[cursor].type == 40 && dataenemies[cursor].subtype == 0)
						{
							//day/night
							for(int i = 0; i < dataenemies[cursor].versions.Count();i++)
							{
								// Each version is a column pair, baseSubtype at y 200 and subtype
								// 1 at y 100, with columns 150 apart and centred: two versions sit
								// at -75 and +75.
								SpawnEnemy(dataenemies[cursor].type,dataenemies[cursor].baseSubtype,dataenemies[cursor].versions[i],new Vector2(Main.playwidth/2+Main.camera+i*150-(dataenemies[cursor].versions.Count-1)*75,200));
								SpawnEnemy(dataenemies[cursor].type,1,dataenemies[cursor].versions[i],new Vector2(Main.playwidth/2+Main.camera+i*150-(dataenemies[cursor].versions.Count-1)*75,100));
							}
						}
						else if(dataenemies[cursor].type == 38)
						{
							//jaxorious spirit
							SpawnEnemy(dataenemies[cursor].type,0,0,new Vector2(Main.playwidth/2+Main.camera+300,250));
							// Subtypes 0 and 1 flank the centre at ±300 and y 250, with subtype 2
							// centred higher at 150.
							SpawnEnemy(dataenemies[cursor].type,1,0,new Vector2(Main.playwidth/2+Main.camera-300,250));
							SpawnEnemy(dataenemies[cursor].type,2,0,new Vector2(Main.playwidth/2+Main.camera,150));
						}
						else if(dataenemies[cursor].type == 25 && dataenemies[cursor].subtype == 0)
						{	
							//turret shoulder
							for(int i = 0; i < dataenemies[cursor].versions.Count()*2;i++)
							{
								int posx = 75;
								// Two enemies per version use versions[i/2] plus 0 or 1 and are
								// spaced 150 apart around the centre: one version gives offsets
								// -75 and +75.
								SpawnEnemy(dataenemies[cursor].type,dataenemies[cursor].baseSubtype,dataenemies[cursor].versions[i/2]+i%2,new Vector2(Main.playwidth/2+Main.camera+(i*posx*2-posx*(dataenemies[cursor].versions.Count*2-1)),150));
							}
						}
						else if(dataenemies[cursor].type == 53)
						{
							//glider
							SpawnEnemy(dataenemies[cursor].type,dataenemies[cursor].baseSubtype,0,new Vector2(Main.playwidth/2+Main.camera-100,150));
							SpawnEnemy(dataenemies[cursor].type,dataenemies[cursor].baseSubtype,0,new Vector2(Main.playwidth/2+Main.camera+100,150));
						}
						else if(dataenemies[cursor].type == 65)
						{
							//roivel heavy
							SpawnEnemy(dataenemies[cursor].type,0,0,new Vector2(Main.playwidth/2+Main.camera-50,150));
							SpawnEnemy(dataenemies[cursor].type,0,1,new Vector2(Main.playwidth/2+Main.camera+50,150));
						}
						else
						{
							for(int i = 0; i < dataenemies[cursor].versions.Count();i++)
							{
								int posx = 75;
								if(dataenemies[cursor].type == 39)
								{
									posx = 180;
								}
								// One enemy per version, spaced 2·posx and centred: three versions
								// with posx 75 sit at -150, 0 and +150. Type 39 spreads wider,
								// with posx 180.
								SpawnEnemy(dataenemies[cursor].type,dataenemies[cursor].baseSubtype,dataenemies[cursor].versions[i],new Vector2(Main.playwidth/2+Main.camera+i*posx*2-(dataenemies[cursor].versions.Count()-1)*posx,150));
							}
						}
					}
				}
				// Index of the last description page.
				int max = datacurrent[cursor].description.Length-1;
				int pagestart = 0;
				if(datacurrent[cursor].type == 37)
				{
					pagestart = 0;
				}
				if(input.Left() == input.push && detailspage > pagestart && !exiting)
				{
					detailspage--;
				}
				// Right or Select turns forward; the type-37 entry never turns pages.
				if((input.Right() == input.push || input.Select() == input.push) && detailspage < max && !exiting && datacurrent[cursor].type != 37)
				{
					detailspage++;
				}
				// Page text is rebuilt only when the page differs from the last drawn one, never
				// during an exit. Reaching the last page, or any page of type 37, marks the entry
				// viewed.
				if(detailspage != lastpage && !exiting)
				{
					if(detailspage == max || datacurrent[cursor].type == 37)
					{
						datacurrent[cursor].IsViewed();
					}
					Sound.Play("menumove");
					bool hasyello = false;
					string text;
					if(detailspage >= 0)
					{
						text = datacurrent[cursor].description[detailspage];
					}
					else
					{
						text = " ";
					}
					if(datacurrent[cursor].type == 37)
					{
						hasyello = true;
					}
					// On page 0 of an enemy entry, the win and loss counts are appended after a
					// backtick separator.
					if(detailspage == 0 && !hasyello)
					{
						if(datacurrent[cursor].type >= 0)
						{
							text += "`Wins: " + datacurrent[cursor].kills + ", Losses: " + datacurrent[cursor].deaths;
						}
					}
					// previewrightagain is a vertical offset added to the 300-pixel text baseline,
					// previewrightstart is the horizontal anchor, and textwidth is the wrap width.
					bool graphicalpage = false;
					int previewrightagain = 0;
					int previewrightstart = 780;
					int textwidth = 440;
					if(datacurrent[cursor].type >= 0)
					{
						// These enemy types get a 700-pixel text width and start 80 pixels lower;
						// types 44, 46 and 38 then come back up 20, 40 and 20 pixels.
						if(dataenemies[cursor].type == 34 || dataenemies[cursor].type == 28 || dataenemies[cursor].type == 38 || 
						dataenemies[cursor].type == 44 || dataenemies[cursor].type == 46 || dataenemies[cursor].type == 60 || dataenemies[cursor].type == 56)
						{
							textwidth = 700;
							previewrightagain+=80;
							if(dataenemies[cursor].type == 44)
							{
								previewrightagain-= 20;
							}
							if(dataenemies[cursor].type == 46)
							{
								previewrightagain-= 40;
							}
							if(dataenemies[cursor].type == 38)
							{
								previewrightagain-= 20;
							}
						}
						if(dataenemies[cursor].type == 37)
						{
							textwidth = 760;
							previewrightagain+=60;
						}
						if(dataenemies[cursor].type == 40 && detailspage < 2)
						{
							textwidth -= 50;
							previewrightagain+=50;
						}
					}
					else 
					{
						// Misc pages default to width 600 at anchor 700. A leading '<' or '>'
						// moves the text to anchor 490 or 750 at width 440, '^' is just stripped,
						// and the marker is removed before wrapping. Full 800×600 pictures, and
						// Flux, push the text 160 pixels lower.
						textwidth = 600;
						previewrightstart = 700;
						if(datacurrent[cursor].name == "Ploctite")
						{
							// Ploctite's first page ends at width 380 and anchor 430.
							if(detailspage == 0)
							{
								textwidth = 440;
								previewrightstart = 490;
								textwidth -= 60;
								if(detailspage == 0)
								{
									previewrightstart -= 60;
								}
							}
						}
						else if(datacurrent[cursor].name == "Kitera")
						{
							previewrightagain = -1000;
						}
						else if(text[0] == '<')
						{
							text = text.Remove(0,1);
							textwidth = 440;
							previewrightstart = 490;
						}
						else if(text[0] == '>')
						{
							text = text.Remove(0,1);
							textwidth = 440;
							previewrightstart = 750;
						}
						else if(text[0] == '^')
						{
							text = text.Remove(0,1);
						}
						else if(picture.Width == 800 && picture.Height == 600 || datacurrent[cursor].name == "Flux")
						{
							previewrightagain+=160;
							textwidth+=40;
							previewrightstart+=20;
						}
						if(datacurrent[cursor].name == "Astral")
						{
							textwidth-=60;
							previewrightstart-=60;
						}
						if(datacurrent[cursor].name == "Boki Lamira" && detailspage == 2)
						{
							textwidth+=30;
						}
						if(datacurrent[cursor].name == "Boki's Room")
						{
							textwidth+=40;
							previewrightstart+=20;
						}
						// These entries are graphical pages, which later make the matte follow the
						// page header.
						if(datacurrent[cursor].name == "Providence" || datacurrent[cursor].name == "Hypersynthesis" || datacurrent[cursor].name == "The Cybers" || 
						datacurrent[cursor].name == "Aekros" || datacurrent[cursor].name == "Ithirandh" || datacurrent[cursor].name == "Neurocomputer" || datacurrent[cursor].name == "Boki's Room" || 
						datacurrent[cursor].name == "Ministry of Time" || datacurrent[cursor].name == "Ploctite")
						{
							graphicalpage = true;
						}
					}
					
					if(hasyello)
					{
						font.UseAltFont(2);
					}
					List<string> lines = Font.SplitStringEven(text,textwidth,30,0.4f);
					AppearEffect swipe = AppearEffect.Matrix;
					float swipespeed = 0.5f;
					// The first draw of an entry uses the Matrix effect at speed 0.5. Later turns
					// scroll left when going back and right when going forward, and the old
					// strings are erased with the same effect.
					if(lastpage >= 0)
					{
						swipespeed = 0;
						if(detailspage < lastpage)
						{
							swipe = AppearEffect.ScrollLeft;
						}
						else
						{
							swipe = AppearEffect.ScrollRight;
						}
					}
					font.EraseStrings(1,0,swipe,swipespeed);
					//for stats stuff
					if(datacurrent[cursor].type >= 0)
					{
						// On enemy pages, leading blank lines are dropped and each one pushes the
						// text 32 pixels lower instead. Page 2 resets that offset to 0.
						while(lines.Count() > 1 && (lines[0] == "" || lines[0] == " "))
						{
							lines.RemoveAt(0);
							previewrightagain+=32;
						}
						if(detailspage == 2)
						{
							previewrightagain = 0;
						}
					}
					// Full-screen pictures push the text 800 pixels down; the fit loop below then
					// pulls it back up.
					if (picture.Width == 800 && picture.Height == 600)
					{
						previewrightagain += 800;
					}
					int textmaxheight = 200;
					string showpage;
					if(!hasyello)
					{
						//pages text
						if(datacurrent[cursor].type >= 0)
						{
							// Enemy pages take fixed titles by index: two pages when max is 1,
							// otherwise three.
							if(max == 1)
							{
								showpage = (new string[]{"Page 1 - Overview","Page 2 - Stats"})[detailspage];
							}
							else
							{
								showpage = (new string[]{"Page 1 - Overview","Page 2 - Strategy","Page 3 - Stats"})[detailspage];
							}
						}
						else
						{
							// Single-page misc entries get no title. Otherwise the title is "Page
							// N" plus the first wrapped line, and that line is removed from the
							// body even when it is blank.
							if(max == 0)
							{
								showpage = "";
							}
							else
							{
								showpage = "Page " + (detailspage+1);
								if(lines[0] != "" && lines[0] != " ")
								{
									showpage += " - " + lines[0];
								}
								lines.RemoveAt(0);
							}
						}
						// Arrow glyphs mark the sides that have another page, and padding spaces
						// keep the centring even. Page 0 reads "  title R", middle pages get both
						// arrows, the last page reads "L title  ", and a single page gets neither.
						if(detailspage == 0 && detailspage != max)
						{
							showpage = "  " + showpage + " " + font.R();
						}
						if(detailspage != 0 && detailspage != max)
						{					
							showpage = font.L()+" "+ showpage +" "+ font.R();
						}
						if(detailspage != 0 && detailspage == max)
						{	
							showpage = font.L() +" "+ showpage +"  ";
						}
						while((datacurrent[cursor].type < 0 && lines.Count() > 1) && (lines[0] == "" || lines[0] == " "))
						{
							lines.RemoveAt(0);
							previewrightagain+=32;
						}
						// Raises the text 4 pixels at a time until lines·26 plus offset is at most
						// 232. Three lines allow an offset of at most 154.
						while(lines.Count()*26+previewrightagain > textmaxheight+32)
						{
							previewrightagain-=4;
						}
						if(rightAligned)
						{
							previewrightstart -= 300;
						}
						// The header is centred on the text column and drawn twice, a gray
						// highlight under a white outline, with both results passed to
						// AnimateArrows.
						int textpos = previewrightstart-textwidth/2;
						font.AnimateArrows(font.DrawStringCenter(1,0,showpage,new Vector2(textpos,300+previewrightagain),Color.Gray,40,40,swipe,swipespeed,FontEffect.Highlight));
						font.AnimateArrows(font.DrawStringCenter(1,0,showpage,new Vector2(textpos,300+previewrightagain),Color.White,40,40,swipe,swipespeed,FontEffect.Outline));
						if(graphicalpage)
						{
							// The matte target follows the header. A matte still at full screen
							// height snaps straight to it instead of easing up from the bottom.
							matteheighttarget = 310 + previewrightagain;
							if(matteheight == Main.screenheight)
							{
								matteheight = matteheighttarget;
							}
						}
						// The body starts 32 pixels below the header.
						previewrightagain+=32;
					}
					for (int i = 0; i < lines.Count(); i++)
					{
						// Greek letter names in the text are replaced with the font's Greek
						// glyphs, by index.
						lines[i] = lines[i].Replace("Alpha",Font.Greek(0).ToString());
						lines[i] = lines[i].Replace("Beta",Font.Greek(1).ToString());
						lines[i] = lines[i].Replace("Gamma",Font.Greek(2).ToString());
						lines[i] = lines[i].Replace("Delta",Font.Greek(3).ToString());
						lines[i] = lines[i].Replace("Omega",Font.Greek(4).ToString());
						List<Color> colors = new List<Color>();
						colors.Add(new Color(255,255,100));
						font.EnableColorSwitch(colors);
						// The two-column stats layout applies to enemy pages from page 2, or from
						// page 1 when there are only two pages, and also to Boki Lamira page 2 and
						// Savant page 3.
						int minpagenum = 2;
						if(max == 1)
						{
							minpagenum = 1;
						}
						if(hasyello)
						{
							font.UseAltFont(2);
							font.DrawStringCenter(1,0,lines[i],new Vector2(Main.screenwidth/2,300+i*26+previewrightagain),Color.White,30,30,swipe,swipespeed,FontEffect.Outline);
						}
						else if(detailspage >= minpagenum && datacurrent[cursor].type >= 0 || (datacurrent[cursor].name == "Boki Lamira" && detailspage == 2 || 
						datacurrent[cursor].name == "Savant" && detailspage == 3))
						{
							if(i == 0)
							{
								previewrightagain += 32;
							}
							if(i == 5 || i == 6 || Font.GetStringWidth(lines[i],32) > 250)
							{
								font.DrawStringCenter(1,0,lines[i],new Vector2(previewrightstart-textwidth/2,300+i*32+previewrightagain),Color.White,30,30,swipe,swipespeed,FontEffect.Outline);
							}
							else if(i%2 == 0)
							{
								font.DrawStringCenter(1,0,lines[i],new Vector2(previewrightstart-textwidth/2 - 100,300+i*32+previewrightagain),Color.White,30,30,swipe,swipespeed,FontEffect.Outline);
								if(i != 4)
								{
									previewrightagain -= 32;
								}
							}
							else
							{
								// Lines containing "[infinity]" after their first character are
								// drawn as fixed text, with the last glyph turned 90 degrees.
								if(lines[i].IndexOf("[infinity]") > 0)
								{
									//eg. Defense: 8[infinity]
									List<Font.Letter> buffer = font.DrawStringCenter(1,0,"Defense: 8",new Vector2(previewrightstart-textwidth/2 + 100,300+i*32+previewrightagain),Color.White,30,30,swipe,swipespeed,FontEffect.Outline);
									buffer[buffer.Count()-1].angle += MathHelper.PiOver2;
								}
								else
								{
									font.DrawStringCenter(1,0,lines[i],new Vector2(previewrightstart-textwidth/2 + 100,300+i*32+previewrightagain),Color.White,30,30,swipe,swipespeed,FontEffect.Outline);
								}
							}
							if(i == 4)
							{
								previewrightagain += 32;
							}
						}
						else if(datacurrent[cursor].type >= 0 && detailspage == 0 && i == lines.Count()-1)
						{
							// The last line of page 0, which holds the win and loss counts, is
							// pinned at y 552.
							font.DrawStringCenter(1,0,lines[i],new Vector2(previewrightstart-textwidth/2,552),Color.White,30,30,swipe,swipespeed,FontEffect.Outline);
						}
						else if(lines[i][0] == '/')
						{
							// A leading '/' centres the line, and the slash is dropped.
							font.DrawStringCenter(1,0,lines[i].Substring(1,lines[i].Length-1),new Vector2(previewrightstart-textwidth/2,300+i*32+previewrightagain),Color.White,30,30,swipe,swipespeed,FontEffect.Outline);
						}
						else
						{
							// Default body lines are left-aligned at anchor minus width with
							// 26-pixel spacing. Two entries also get a black highlight underneath.
							if(datacurrent[cursor].name == "Providence" || datacurrent[cursor].name == "Hypersynthesis")
							{
								font.DrawString(1,0,lines[i],new Vector2(previewrightstart-textwidth,300+i*26+previewrightagain),Color.Black,30,30,swipe,swipespeed,FontEffect.Highlight);
							}
							font.DrawString(1,0,lines[i],new Vector2(previewrightstart-textwidth,300+i*26+previewrightagain),Color.White,30,30,swipe,swipespeed,FontEffect.Outline);
						}
					}
					// Recording the drawn page stops the text from being rebuilt on later frames.
					lastpage = detailspage;
				}
				else if((input.Select() == input.push && detailspage == max) || input.Back() == input.push)
				{
					if(!exiting)
					{
						Sound.Play("menuselect");
						exiting = true;
						
						// Leaving Flux puts back the default background and marks terrain
						// randomisation as finished.
						if(currentmenu == EnemyInfoMenu.Details && datacurrent[cursor].type < 0 && datamisc[cursor].name == "Flux")
						{
							Main.ChangeBackground("0");
							Main.terrainfadepercent = 0;
							Main.randomizationfinished = true;
						}
						if(Main.player is Main.Savant)
						{
							Main.player.SetPlayerAnim(0);
							Main.player.spawnanimationtime = 1;
							Sound.Play("teleport",0.5f);
							new Main.Particle(Main.player.positioncenter(),Vector2.Zero,3,0,6,Main.GetDistortionColor(-MathHelper.PiOver2,0.5f),Color.Black,4,80,7);
							int kickhori = 50;
							int kickvert = 80;
							new Main.SavantKick(new Rectangle((int)Main.player.position.X - kickhori,(int)Main.player.positioncenter().Y - kickvert,kickhori*2,kickvert*2),false,20,false);
						}
					}
				}
				if(datacurrent[cursor].type >= 0)
				{
					// The type-37 demonstration forces an exit once an Exgal enemy's frame count
					// reaches 10800.
					if(dataenemies[cursor].type == 37)
					{
						Main.Exgal exgal = null;
						for(int i = 0; i < Main.enemies.Count(); i++)
						{
							if(Main.enemies[i] is Main.Exgal)
							{
								exgal = Main.enemies[i] as Main.Exgal;
							}
						}
						if(exgal != null && exgal.frame >= 10800)
						{
							exiting = true;
						}
					}
					// While type 37 exits, the cooldown is held at 10 so nothing respawns. Once no
					// Exgal is left, the entry is removed from dataenemies, so this list can no
					// longer show it. The level, music and strings are then restored, and
					// everything is paused.
					if(exiting && dataenemies[cursor].type == 37)
					{
						timesincespawn = 10;
						Main.Exgal dyingexgal = null;
						for(int i = 0; i < Main.enemies.Count(); i++)
						{
							if(Main.enemies[i] is Main.Exgal)
							{
								dyingexgal = Main.enemies[i] as Main.Exgal;
							}
						}
						Main.CollisionRadiusEnemy(new Vector2(-100,0),10000,0b1111111111111111,-1,new int[]{},true,0,Vector2.Zero,1,false,dyingexgal);
						if(dyingexgal == null)
						{
							List<EnemyInfoEntry> remaining = dataenemies.ToList();
							remaining.RemoveAt(cursor);
							dataenemies = remaining.ToArray();
							datacurrent = dataenemies;
							exiting = false;
							currentmenu = EnemyInfoMenu.EnemyList;
							font.EraseStrings(2,0,AppearEffect.None,1);
							font.EraseStrings(1,0,AppearEffect.None,0.5f);
							Main.specialobjects.RemoveRange(6,Main.specialobjects.Count()-6);
							ResizeLevel(300);
							playheightsmooth = Main.playheight;
							if(!SoundTest.soundlocked)
							{
								Sound.musicpitch = 0;
								for (int i = 0; i < 4;i++)
								{
									Sound.audioEngine.SetGlobalVariable("Volume" + Convert.ToString(i+1),0);
								}
								Sound.MusicPlay(0,2,4,true,4);
								Sound.MusicPlay(0,1,4,true,4);
							}
							Sound.PauseAll();
						}
						else
						{
							// While the Exgal still exists, its hitpoints are zeroed and Death
							// runs only once, guarded by its dead flag.
							exploded = true;
							dyingexgal.hitpoints = 0;
							if(!dyingexgal.dead)
							{
								dyingexgal.Death();
								font.EraseStrings(1,0,AppearEffect.Matrix,6);
							}
						}
					}
					else
					{
						if(exiting)
						{
							Main.CollisionRadiusEnemy(new Vector2(-100,0),10000,0b1111111111111111,-1,new int[]{},true,0,Vector2.Zero,1);
						}
						if(exiting)
						{
							// Type-3 acid tiles shrink by 3 pixels of height per frame during an
							// exit.
							foreach(Main.SpecialTile tile in Main.specialobjectsacid)
							{
								if(tile.type == 3)
								{
									tile.rect.Height -= 3;
								}
							}
						}
						// The view returns to the enemy list only when no enemies and no acid
						// objects remain. Special objects past the first six are removed and the
						// level goes back to 300.
						if(exiting && AllEnemiesDead() && Main.specialobjectsacid.Count() == 0)
						{
							exiting = false;
							currentmenu = EnemyInfoMenu.EnemyList;
							font.EraseStrings(2,0,AppearEffect.StretchVertical,1);
							font.EraseStrings(1,0,AppearEffect.Matrix,0.5f);
							Main.specialobjects.RemoveRange(6,Main.specialobjects.Count()-6);
							ResizeLevel(300);
						}
					}
				}
				else
				{
					if(exiting)
					{
						Main.CollisionRadiusEnemy(new Vector2(-100,0),10000,0b1111111111111111,-1,new int[]{},true,0,Vector2.Zero,1);
					}
					bool savantleaving = false;
					if(Main.player is Main.Savant && exiting)
					{
						(Main.player as Main.Savant).shooting = false;
						savantleaving = true;
						Main.player.spawnanimationtime -= 1/30f;
						if(Main.player.spawnanimationtime <= 0)
						{
							Main.player = new Main.Boki();
							Main.player.SpawnPlayer(3,true,input);
							Main.player.spawnanimationtime = 1;
						}
					}
					// Any other scripted player raises spawnanimationtime by 0.1 per frame and
					// gets the real input back once past 1. That ends this branch, so later frames
					// reach the all-dead check.
					if(exiting && Main.player.input is InputDatabase)
					{
						if(!savantleaving)
						{
							Main.player.spawnanimationtime += 0.1f;
							if(Main.player.spawnanimationtime > 1)
							{
								Main.player.input = input;
							}
						}
					}
					else if(exiting && AllEnemiesDead())
					{
						exiting = false;
						currentmenu = EnemyInfoMenu.MiscList;
						font.EraseStrings(2,0,AppearEffect.StretchVertical,1);
						font.EraseStrings(1,0,AppearEffect.Matrix,0.5f);
						Main.specialobjects.RemoveRange(6,Main.specialobjects.Count()-6);
						ResizeLevel(300);
						// Weather and timeshifts added when the entry opened are cleared here.
						Main.weather.Clear();
						Main.timeshifts.Clear();
					}
				}
				// Melee hits each enemy that has collision points once, unless an Exgal is
				// present. The point is chosen at random and offset by a random point inside the
				// unit circle times its radius. The (-1,-1) start makes the rejection loop run at
				// least once. The cooldown of 20 then holds off any respawn.
				if(input.Melee() == input.push)
				{
					bool exgalpresent = false;
					foreach(Main.Enemy enemy in Main.enemies)
					{
						if(enemy is Main.Exgal)
						{
							exgalpresent = true;
						}
					}
					if(!exgalpresent)
					{
						foreach(Main.Enemy enemy in Main.enemies)
						{
							if(enemy.collisionoffset.Count() > 0)
							{
								int hitpoint = rand.Next(0,enemy.collisionoffset.Count());
								Vector2 offset = new Vector2(-1,-1);
								while(Main.DistanceSq(Vector2.Zero,offset) > 1)
								{
									offset = new Vector2(Main.RandUnit(),Main.RandUnit());
								}
								Main.collisioninfo.Add("kick:1");
								Main.CollisionRadiusEnemy(enemy.position+enemy.collisionoffset[hitpoint]+offset*enemy.collisionradius[hitpoint],10,5,-1,new int[]{},true,3,Main.AngleToVector(Main.RandAngle()),1);
							}
						}
					}
					timesincespawn = 20;
				}
			}
			// Pickup timers are capped at 3 except in the details view of "Orzinav - Seeker".
			if(currentmenu != EnemyInfoMenu.Details || dataenemies[cursor].GetName() != "Orzinav - Seeker")
			{
				for(int i = 0; i < Items.itempickups.Count();i++)
				{
					if(Items.itempickups[i].timer > 3)
					{
						Items.itempickups[i].timer = 3;
					}
				}
			}
			// Blacks out the background while a dying Exgal remains, shaking the screen every 5
			// frames.
			if(exploded)
			{
				Main.bg.backgroundType = Main.BackgroundType.Normal;
				Main.bg.bgcolor2 = Color.Black;
				Main.bg.bgcolor1 = Color.Black;
				Main.bg.backgroundtex1 = Main.clouds2;
				Main.bg.backgroundtex2 = Main.clouds;
				Main.bg.particlecolor = Color.Black;
				if(frame%5==0)
				{
					Main.ShakeScreen(8,2);
				}
			}
			{
				bool exgalisonscreen = false;
				for(int i = 0; i < Main.enemies.Count(); i++)
				{
					if(Main.enemies[i] is Main.Exgal)
					{
						exgalisonscreen = true;
					}
				}
				Main.generateterrain = false;
				// A highlighted, seen Exgal entry switches to the demon background once, keeping
				// the current fgeffect list across SetBackground, and shakes the screen every
				// frame.
				if(currentmenu == EnemyInfoMenu.EnemyList && dataenemies[cursor].GetName() == "Exgal" && dataenemies[cursor].isSeen)
				{
					if(Main.bg.backgroundType != Main.BackgroundType.Demon)
					{
						List<int> buffer = Main.bg.fgeffect;
						Main.Exgal.SetBackground(content);
						Main.bg.fgeffect = buffer;
					}
					Main.bg.particlecolor = Color.Black;
					Main.ShakeScreen(8,15);
					Main.groundshake = 15;
				}
				else if(currentmenu == EnemyInfoMenu.Details && datacurrent[cursor].type < 0 && datamisc[cursor].name == "Flux")
				{
					// Flux keeps terrain generation on and resets the terrain fade every 600
					// frames.
					Main.generateterrain = true;
					if(frame % 600 == 0)
					{
						Main.terrainfadepercent = -1;
					}
				}
				else if(!exgalisonscreen)
				{
					Main.bg.backgroundType = Main.BackgroundType.Normal;
					
					Main.bg.bgcurve = Main.BackgroundCurveType.Double;
					Main.bg.particlecolor = Main.HSV((float)(frame/2400f),1,0.3f,1);
					Main.bg.circuitcolor = Main.HSV((float)(frame/2400f-0.1f),0.7f,0.5f,1);
					Main.bg.circuitcolor2 = Main.HSV((float)(frame/2400f-0.2f),1,0.8f,1);
					Main.bg.bgcolor2 = Main.HSV((float)(frame/2400f+0.1f),0.7f,0.7f,1);
					Main.bg.bgcolor1 = Main.HSV((float)(frame/2400f+0.1f),0.7f,0.05f,1);
					Main.bg.backgroundtex1 = Main.clouds2;
					Main.bg.backgroundtex2 = Main.clouds;
					Main.bg.groundtexnum = 5;
				}
				if(currentmenu != EnemyInfoMenu.Details)
				{
					// Outside details, the matte is pinned at full screen height, so the next
					// graphical page snaps to its target.
					matteheighttarget = Main.screenheight;
					matteheight = matteheighttarget;
				}
				// Eases one fifth of the remaining distance per frame.
				matteheight += (matteheighttarget-matteheight)/5;
				//this is like this vvv because otherwise the swooping anim doesnt work half the time
				detailspagefloat += (detailspage - detailspagefloat)/5f;
			}
		}
	}
}
