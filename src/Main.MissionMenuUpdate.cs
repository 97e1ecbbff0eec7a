/*
 * Runs one frame of the mission-select menu, choosing one of four modes by state: the level-pack
 * export dialogue (packmenu 1 and 2), the start options of a picked level
 * (missionmenulevelselected), or the paged level grid with its row of bottom buttons. The grid
 * uses missionmenucursorx, missionmenucursory and missionmenupage, and a row index equal to
 * missionmenupercolumn means the cursor is on the bottom buttons, picked by
 * missionmenucursorbottom. Before reading files or changing the mission, the code sets
 * abortLevelLoad and waits on levelLoadFinished so the background preview loader is idle; leaving
 * a picked level starts that loader again. A confirmation window, driven by selectmode (-1, 0 or
 * 1) and creatingpack, guards deleting, copying and pack building. At the end of every frame the
 * icons, scroll arrows and select-mode display are eased toward their targets whatever the mode.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using Graphics = Microsoft.Xna.Framework.Graphics;
using GraphicsDeviceManager = Microsoft.Xna.Framework.GraphicsDeviceManager;
using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
    public partial class Main : Game
    {
		public void UpdateMissionMenu()
        {
			int t;
			// A pending save or status screen takes over while saveconfirmationtimer is above
			// brickheight; any key then resets the timer to brickheight and ends the frame, so
			// that key press does nothing else in the menu.
			if (saveconfirmationtimer > brickheight)
			{
				// Runs once when a pack export has just finished: it leaves pack mode, tags every
				// collected level when that was asked for, rebuilds the current page and drops
				// both pack lists.
				if (creatingpack)
				{
					creatingpack = false;
					packmenu = 0;
					if (taglocals)
					{
						for (t = 0; t < levelpackstrings.Count(); t++)
						{
							SaveLoad.ReplaceTag(levelpackstrings[t] + ".txt", levelpackstrings[t] + ".txt", tag);
						}
						taglocals = false;
					}
					// When SaveLoad left a submessage, the cursor is put on the bottom row at
					// button 3 so it stays where the pack was started from.
					if (SaveLoad.submessage != "") //if there were errors opening a file - show the status screen
					{
						InitMissionMenu(missionmenupage);
						missionmenucursory = missionmenupercolumn;
						missionmenucursorbottom = 3;
					}
					else
						InitMissionMenu(missionmenupage);
					levelpackstrings = null;
					levelpackstringnames = null;
				}

				// Input is also disabled for two frames so the dismissing press is not read again
				// as a menu action.
				if (input.AnyKey())
				{
					input.DisableInputForFrames(2);
					saveconfirmationtimer = brickheight;
					return;
				}
				else if (saveconfirmationtimer > 70)
					if (SaveLoad.submessage != "")
						saveconfirmationtimer = 80;
			}

			// Display values move toward their targets by a fixed step of one sixth per frame and
			// snap once closer than a step, so a change from 0 to 1 takes about six frames.
			float lerp = 0.5f / 3f;
			packmenudisplay += Math.Sign(packmenu - packmenudisplay) * lerp;
			if (Math.Abs(packmenudisplay - packmenu) < lerp)
				packmenudisplay = packmenu;

			// First pack dialogue: two choices, 0 and 1, in missionmenucursorbottom; that choice
			// is later passed to SaveZipFile as a flag.
			if (packmenu == 1)
			{
				taglocals = false;
				packoptiondisplay += Math.Sign(missionmenucursorbottom - packoptiondisplay) * lerp;
				if (Math.Abs(missionmenucursorbottom - packoptiondisplay) < lerp)
					packoptiondisplay = missionmenucursorbottom;
				if (input.Down() == input.push)
					if (missionmenucursorbottom == 0)
					{
						Sound.Play("menumove");
						missionmenucursorbottom = 1;
					}
				if (input.Up() == input.push)
					if (missionmenucursorbottom == 1)
					{
						Sound.Play("menumove");
						missionmenucursorbottom = 0;
					}

				// Backing out returns to the grid with the cursor on bottom button 3, the pack
				// button.
				if (input.Back() == input.push)
				{
					Sound.Play("menuselect");
					packmenu = 0;
					missionmenucursorbottom = 3;
				}

				// Select moves to the second dialogue with an empty tag, the cursor on the tag
				// field and the typing buffer cleared.
				if (input.Select() == input.push)
				{
					Sound.Play("menuselect");
					tag = "";
					packmenu = 2;
					taglocals = false;
					input.str = "";
					missionmenucursorx = 0;
					packoptiondisplay = 0;
				}
			}
			else if (packmenu == 2)
			{
				packoptiondisplay += Math.Sign(missionmenucursorx - packoptiondisplay) * lerp;
				if (Math.Abs(missionmenucursorx - packoptiondisplay) < lerp)
					packoptiondisplay = missionmenucursorx;
				// With tagging of local files not allowed the display value is capped at 1,
				// because the cursor jumps straight from 0 to 2 and skips option 1.
				if (!allowtotaglocals && packoptiondisplay > 1)
					packoptiondisplay = 1;
				
				// Confirming saves all collected paths as a zip with the typed tag, then returns
				// to the grid on button 3; the export result is handled by the timer block at the
				// top on a later frame.
				if (input.Select() == input.push && missionmenucursorx == 2)
				{
					Sound.Play("menuselect");
					SaveLoad.SaveZipFile(levelpackstrings.ToArray(), new SaveLoad.WindowHandle(this.Window.Handle), tag, missionmenucursorbottom == 0);
					packmenu = 0;
					missionmenucursorbottom = 3;
					missionmenucursorx = 2;
					
				}
				if (input.noinputtime == 1 && input.enteringstring == false)
				{
					Sound.Play("menuselect");
				}
				// Select on the tag field starts text entry seeded with the current tag.
				if (input.Select() == input.push && missionmenucursorx == 0)
				{
					Sound.Play("menuselect");
					input.EnterString(tag);
				}
				if (input.Select() == input.push && missionmenucursorx == 1)
				{
					Sound.Play("menuselect");
					taglocals = !taglocals;
				}

				// The tag is read back from input every frame, even when not typing: null becomes
				// empty, more than 8 characters are cut to 8 and it is lower-cased. Writing it
				// back to input.str keeps the typing buffer equal to the trimmed tag, and any
				// change plays a click.
				string tagbefore = tag;
				tag = input.GetEnteredString();
				if (tag == null)
					tag = "";
				if (tag.Length > 8)
					tag = tag.Substring(0, 8);
				tag = tag.ToLower();
				input.str = tag;
				if (tag != tagbefore)
					Sound.Play("click", 1f, RandUnit() * 0.2f);
				// Back clears the tag and returns to the first dialogue.
				if (input.Back() == input.push)
				{
					Sound.Play("menumove");
					packmenu = 1;
					missionmenucursorx = 2;
					tag = "";
				}
				// Without tag-locals the cursor steps twice, so down from 0 lands on 2 and up from
				// 2 lands on 0.
				if (input.Down() == input.push && missionmenucursorx < 2)
				{
					Sound.Play("menumove");
					missionmenucursorx++;
					if (!allowtotaglocals)
						missionmenucursorx++;
				}
				if (input.Up() == input.push && missionmenucursorx > 0)
				{
					Sound.Play("menumove");
					missionmenucursorx--;
					if (!allowtotaglocals)
						missionmenucursorx--;
				}
			}
			else if (missionmenulevelselected)
			{
				int cursorchange = 0;
				if (input.Left() == input.push)
					cursorchange = -1;
				if (input.Right() == input.push)
					cursorchange = 1;
				// The cursor only moves while no menu message is open. In marathon mode option 1
				// is skipped when not unlocked and option 2 when no saved marathon data exists;
				// option 1 is tested again after skipping 2, so moving left from 3 with neither
				// can pass through 2 and 1 to reach 0.
				if (menumessages.Count() == 0)
				{
					cursor += cursorchange;
					if (cursor == 1 && marathonmode && !MarathonModeUnlocked(true))
						cursor += cursorchange;
					if (cursor == 2 && marathonmode && !MarathonDataExists())
						cursor += cursorchange;
					if (cursor == 1 && marathonmode && !MarathonModeUnlocked(true))
						cursor += cursorchange;
				}
				// Wrapping depends on the option count: page 4 forces 0; three options wrap with
				// modulo 3, so -1 becomes 2; marathon dialogue options clamp to 0 or 1; otherwise
				// four options wrap with modulo 4.
				if (levelinfopage == 4)
					cursor = 0;
				else if (!AllowCopy(mission) && !marathonmode)
					cursor = (3 + cursor) % 3;
				else if (marathonmodedialogueoptions)
					cursor = (int)(MathHelper.Clamp(cursor, 0, 1));
				else
					cursor = (4 + cursor) % 4;

				
				// Everything below redraws the options only when the cursor changed, so it runs
				// once per move rather than every frame.
				if (lastcursor != cursor)
				{
					// In marathon mode info page 3 is shown while option 2 is highlighted and page
					// 2 again when leaving it, except when moving on to 3.
					if (marathonmode && cursor == 2 && levelinfopage != 3)
						DrawLevelInfo(3);
					if (marathonmode && lastcursor == 2 && cursor != 3)
						DrawLevelInfo(2);

					if (!marathonmode)
					{
						// Difficulty shown in the info panel: 0 for option 0, 1 for option 1 when
						// hard is not locked, otherwise the last shown difficulty.
						int dif = levelinfodifficulty;
						if (cursor == 0)
							dif = 0;
						if (cursor == 1 && !IsHardLocked(mission, currentCharacter))
							dif = 1;
						DrawLevelInfo(levelinfopage, dif);
					}

					int levelstartoff = -50;
					if (marathonmode)
						levelstartoff += 20;

					AppearEffect appeffect;
					// A lastcursor of -1 marks the first drawing after a level was picked: it
					// stretches in and plays no move sound, while later moves scroll in the
					// direction of travel.
					if (lastcursor == -1)
						appeffect = AppearEffect.StretchVertical;
					else if (cursor > lastcursor)
						appeffect = AppearEffect.ScrollLeft;
					else
						appeffect = AppearEffect.ScrollRight;
					if (lastcursor != -1)
						Sound.Play("menumove");
					lastcursor = cursor;

				font.EraseStrings(2, 3, appeffect, 0.5f);

                    // The options are drawn twice, first in black shifted by two pixels, then in
                    // the chosen colour at the plain offset.
                    DrawLevelStartMenu(cursor, 3, Graphics.Color.Black, new Vector2(2, 2 + levelstartoff), FontEffect.Flame, appeffect);
					Color col = Graphics.Color.White;

					// Red marks a choice that can't be started: option 0 with no normal mode or
					// cheats blocked, option 1 with cheats blocked or hard locked. Otherwise
					// normal gets a blue tint and hard a red tint, and the copy option green.
					if (cursor == 0 && (NoNormalMode(mission, currentCharacter) || NoCheatsAllowed(mission, false)))
						col = new Graphics.Color(255, 0, 0);
					else if (cursor == 1 && NoCheatsAllowed(mission, true))
						col = new Graphics.Color(255, 0, 0);
					else if (!IsHardLocked(mission, currentCharacter))
                    {
                        if (marathonmodedialogueoptions)
                            col = Graphics.Color.White;
                        else if (cursor == 0 && !marathonmodedialogueoptions || (marathonmodedialogueoptions && hardmode == false))
                            col = new Graphics.Color(200, 200, 255);
                        else if (cursor < 2)
                            col = new Graphics.Color(255, 200, 200);
                    }
					else if (cursor == 1)
						col = new Graphics.Color(255, 0, 0);
					
					if (AllowCopy(mission) && cursor == 2)
						col = new Graphics.Color(200, 255, 200);

                    DrawLevelStartMenu(cursor, 3, col, new Vector2(0, levelstartoff), FontEffect.Flame, appeffect);

					// The previous message is kept so the bottom hint line is only redrawn when
					// its text changes.
					string lastlevelinfostring = levelinfostring;
					levelinfostring = "";

					bool beaten = false;
					// Only built-in missions, 1 to levels.Count(), are checked, so mission - 1 is
					// a valid index into the per-level beaten arrays; character 1 uses
					// levelsbeatencheatss and every other character levelsbeatencheatsb.
					if (mission > 0 && mission <= levels.Count())
					{

						bool cheatbeat = false;
						if (currentCharacter != 1 && levelsbeatencheatsb[mission - 1]) cheatbeat = true;
						if (currentCharacter == 1 && levelsbeatencheatss[mission - 1]) cheatbeat = true;
						if (cursor == 0 && NoCheatsAllowed(mission, false))
						{
							levelinfostring = "Beat this without cheats first!";
							beaten = true;
						}
                        else if (cursor == 1 && NoCheatsAllowed(mission, true))
                        {
                            levelinfostring = "Beat this without cheats first!";
                            beaten = true;
                        }
						// Hard locked shows what unlocks it: the extra-mission check, a required
						// count of hard wins when more are needed than beaten, or beating it on
						// normal.
						if (cursor == 1)
						{
							beaten = true;
							if (IsHardLocked(mission, currentCharacter))
							{
								if (IsExtra(mission - 1))
								{
									levelinfostring = "Unlock: Check with " + input.GetKeyName("Select", false) + "!";
								}
								else if (GetRequiredNumberOfBeatenHardMissions(mission, currentCharacter) > 0 && GetRequiredNumberOfBeatenHardMissions(mission, currentCharacter) > GetNumLevelsBeatenHard(currentCharacter))
								{
									levelinfostring = "Unlock: Beat " + GetRequiredNumberOfBeatenHardMissions(mission, currentCharacter) + " Hard missions!";
								}
                                else if (cheatbeat == true)
                                {
                                    levelinfostring = "Unlock: Beat this on Normal!";
                                }
								else
								{
									levelinfostring = "Unlock: Beat this on Normal!";

								}
							}
							// onedifficulty is a key, not text: the drawing code below swaps it
							// for a fixed sentence.
							if (NoHardMode(mission, currentCharacter))
							{
								levelinfostring = "onedifficulty";
							}
						}
						if (cursor == 0 && NoNormalMode(mission, currentCharacter))
						{
							levelinfostring = "onedifficulty";
						}
					}
					// The hint line is left alone in marathon mode and on page 4, and an empty
					// message shows the page-change hint instead.
					if (lastlevelinfostring != levelinfostring && !marathonmode && levelinfopage != 4) //update this message
					{
						font.EraseStrings(2, 10, AppearEffect.Matrix, 0.5f);
						if (levelinfostring != "")
						{
							if (levelinfostring == "onedifficulty")
								font.DrawStringCenter(2, 10, "This stage only has one difficulty!", new Vector2(screenwidth / 2, screenheight / 2 + 125 + levelstartoff), Graphics.Color.White, 23, 20, AppearEffect.Matrix, 0.5f, FontEffect.Outline);
							else if (levelinfostring == "nohardmode")
								font.DrawStringCenter(2, 10, "No hard mode for this stage yet, sorry!", new Vector2(screenwidth / 2, screenheight / 2 + 125 + levelstartoff), Graphics.Color.White, 23, 20, AppearEffect.Matrix, 0.5f, FontEffect.Outline);
							else
							{
								// Font size starts at 28 and drops one step at a time until the
								// text is no wider than 300.
								int fonts = 28;
								while (Font.GetStringWidth(levelinfostring, fonts) > 300)
									fonts--;
								// Drawn twice at the same place, a highlighted copy then a plain
								// copy, both red and white when the message reports a block.
								font.DrawStringCenter(2, 10, levelinfostring, new Vector2(screenwidth / 2, screenheight / 2 + 125 + levelstartoff), beaten ? Graphics.Color.Red : Graphics.Color.White, fonts, 25, AppearEffect.Matrix, 0.5f, FontEffect.Highlight);
								font.DrawStringCenter(2, 10, levelinfostring, new Vector2(screenwidth / 2, screenheight / 2 + 125 + levelstartoff), beaten ? Graphics.Color.White : Graphics.Color.Azure, fonts, 25, AppearEffect.Matrix, 0.5f);
							}
						}
						else
							font.DrawStringCenter(2, 10, "Up/down: change page", new Vector2(screenwidth / 2, screenheight / 2 + 125 + levelstartoff), new Graphics.Color(255, 255, 0), 23, 20, AppearEffect.Matrix, 0.5f, FontEffect.Outline);
					}
				}



				bool back = false;
				// Grab, up or down flip the info page between 0 and 1 by computing 1 -
				// levelinfopage; this is not offered in marathon mode or on page 4.
				if ((input.Grab() == input.push || input.Up() == input.push || input.Down() == input.push) && (!marathonmode && levelinfopage != 4 && menumessages.Count() == 0))
				{
					Sound.Play("menuselect");
					DrawLevelInfo(1 - levelinfopage, levelinfodifficulty);
				}
				else if (input.Select() == input.push && menumessages.Count() == 0)
				{
					// On page 4 any select just closes the options and erases the text groups 0 to
					// 3 and 10.
					if (levelinfopage == 4)
					{
						Sound.Play("menuselect");
						missionmenulevelselected = false;
						font.EraseStrings(2, 0, AppearEffect.StretchHorizontal);
						font.EraseStrings(2, 1, AppearEffect.StretchHorizontal);
						font.EraseStrings(2, 2, AppearEffect.StretchHorizontal);
						font.EraseStrings(2, 3, AppearEffect.StretchHorizontal);
						font.EraseStrings(2, 10, AppearEffect.StretchHorizontal);
					}
					else
					{
						// A blocked hard choice plays an error; for an extra mission with
						// character 0 it also shows the unlock hint.
						if (cursor == 1 && (IsHardLocked(mission, currentCharacter) || NoCheatsAllowed(mission, true)))
						{
							Sound.Play("error");
							if (IsExtra(mission - 1) && IsHardLocked(mission, currentCharacter) && currentCharacter == 0)
							{
								ExtraHardUnlockString(false);
							}
						}
						else if (cursor == 0 && (NoNormalMode(mission, currentCharacter) || NoCheatsAllowed(mission, false)))
						{
							Sound.Play("error");
						}
						else if (cursor == 0 || cursor == 1)
						{
							// In marathon mode the first select only records hardmode and shows
							// the follow-up options; the second select, with those options
							// showing, starts the run and stores the new choice in
							// marathonmodedialogueoptions.
							if (marathonmode && !marathonmodedialogueoptions)
							{
								Sound.Play("menuselect");
								if (cursor == 0)
									hardmode = false;
								else
									hardmode = true;
								DrawMarathonModeOptions(1);
							}
							else if (validlevel)
							{
								// A marathon starts from GetNextMission with deaths, score and hp
								// reset to 0.
								if (marathonmode)
								{
									mission = GetNextMission();
									marathondeaths = 0;
									marathonscore = 0;
									marathonhp = 0;
									if (cursor == 0)
										marathonmodedialogueoptions = false;
									else
										marathonmodedialogueoptions = true;
								}
								else
									hardmode = cursor == 1;
								// Any run starts with no checkpoint, lastmission -1 and zeroed
								// beaten and died counts before switching to mission mode.
								Checkpoint.Clear();
								lastmission = -1;
								numtimesbeaten = 0;
								numtimesdied = 0;
								editmode = false;
								Sound.Play("menuselect");
								nextmode = GameMode.Mission;
								MainMenuExit();
							}
						}
						else if ((cursor == 2 && (!AllowCopy(mission) && !marathonmode)) || (cursor == 3 && (AllowCopy(mission) || marathonmode)))
							back = true;
						else if (cursor == 2 && marathonmode)
						{
							Checkpoint.Clear();
							lastmission = -1;
							numtimesbeaten = 0;
							numtimesdied = 0;
							hardmode = cursor == 1;
							editmode = false;
							Sound.Play("menuselect");
							nextmode = GameMode.Mission;
							font.EraseStrings(2, 0, AppearEffect.StretchHorizontal);
							font.EraseStrings(2, 1, AppearEffect.StretchHorizontal);
							font.EraseStrings(2, 2, AppearEffect.StretchHorizontal);
							font.EraseStrings(2, 3, AppearEffect.StretchHorizontal);
							font.EraseStrings(2, 10, AppearEffect.StretchHorizontal);
							MainMenuExit();
							LoadMarathonData(false);
							marathoncontinued = true;
						}
						else if (cursor == 2 && !marathonmode)
						{
							// A mission past the built-in list is a custom level, so option 2
							// opens it in the editor with the custom level timer reset.
							if (mission > levels.Count())
							{
								incrementcustomleveltime = true;
								customleveltime = 0;
								editmode = true;
								Sound.Play("menuselect");
								nextmode = GameMode.Mission;
								font.EraseStrings(2, 0, AppearEffect.StretchHorizontal);
								font.EraseStrings(2, 1, AppearEffect.StretchHorizontal);
								font.EraseStrings(2, 2, AppearEffect.StretchHorizontal);
								font.EraseStrings(2, 3, AppearEffect.StretchHorizontal);
								font.EraseStrings(2, 10, AppearEffect.StretchHorizontal);
								MainMenuExit();
							}
							else
							{
								// For a built-in level option 2 leaves the options and opens a
								// copy confirmation, with selectmode 1 and answer 0 highlighted.
								Sound.Play("menuselect");
								missionmenulevelselected = false;
								font.EraseStrings(2, 0, AppearEffect.StretchHorizontal);
								font.EraseStrings(2, 1, AppearEffect.StretchHorizontal);
								font.EraseStrings(2, 2, AppearEffect.StretchHorizontal);
								font.EraseStrings(2, 3, AppearEffect.StretchHorizontal);
								font.EraseStrings(2, 10, AppearEffect.StretchHorizontal);
								levelinfopage = -1;
								selectmode = 1;
								confirmationwindow = true;
								missionmenucursorbottom = 0;
								for (int i = -1; i < 2; i++) //DRAW DIALOGUE OPTIONS
									DrawConfirmationText(i, false);
								DrawConfirmationText(0, true);
								Sound.Play("menuselect");
							}
						}
					}
				}

				// Back, or the back option, first returns from the marathon follow-up options to
				// the marathon first step.
				if ((input.Back() == input.push || back) && menumessages.Count() == 0)
				{
					if (marathonmode && marathonmodedialogueoptions)
					{
						Sound.Play("menuselect");
						DrawMarathonModeOptions(0);
					}
					else
					{
						// Leaving the picked level restarts the preview loader: abortLevelLoad and
						// levelLoadFinished are reset before the thread starts, so later waits on
						// levelLoadFinished block until this load is done.
						abortLevelLoad = false;
						levelLoadThread = new Thread(new ThreadStart(LoadLevelThread));
						levelLoadFinished = false;
						levelLoadThread.Start();
						Sound.Play("menuselect");
						missionmenulevelselected = false;
						font.EraseStrings(2, 0, AppearEffect.StretchHorizontal);
						font.EraseStrings(2, 1, AppearEffect.StretchHorizontal);
						font.EraseStrings(2, 2, AppearEffect.StretchHorizontal);
						font.EraseStrings(2, 3, AppearEffect.StretchHorizontal);
						font.EraseStrings(2, 10, AppearEffect.StretchHorizontal);
						levelinfopage = -1;
					}
				}
			}
			else //MISSION MENU IS SHOWING
			{
				// Grid mode. A page change drives missionmenutransitionpercent up by 1/14 per
				// frame to 1, when the page is rebuilt for menunum 2, and then back down to 0.
				marathonmode = false;
				if (missionmenupage != missionmenulastpage)
				{
					missionmenutransitionpercent += 0.5f / 7f;
					if (missionmenutransitionpercent >= 1)
					{
						missionmenutransitionpercent = 1;
						if (menunum == 2)
							InitMissionMenuPage();
					}
				}
				else
					if (missionmenutransitionpercent > 0)
                {
                    missionmenutransitionpercent -= 0.5f / 7f;
                    if (missionmenutransitionpercent < 0)
                        missionmenutransitionpercent = 0;
                }
                // Grid moves need the cursor on the grid, the page settled and no transition
                // running.
                if (missionmenucursory < missionmenupercolumn && missionmenupage == missionmenulastpage && missionmenutransitionpercent == 0)
                {
                    if (!confirmationwindow && menumessages.Count() == 0)
                    {
                        if (input.LeftRepeat() && missionmenucursorx > 0 && missionmenutransitionpercent == 0)
                        {
                            Sound.Play("menumove");
                            missionmenucursorx--;
                        }
                        else if (input.Undo() == input.hold && missionmenupage > 0 && input.controlscheme == 1 && (missionmenupage != missionmenunumbuiltinpages || missionmenulevelselected))
                        {
                            Sound.Play("menumove");
                            missionmenupage--;
                            missionmenutransitionpercent += 0.001f;
                        }
                        else if (input.Redo() == input.hold && missionmenupage < missionmenunumpages - 1 && input.controlscheme == 1 && (missionmenupage != missionmenunumbuiltinpages - 1 || missionmenulevelselected))
                        {
                            Sound.Play("menumove");
                            missionmenupage++;
                            missionmenutransitionpercent += 0.001f;
                        }
                        else if (input.LeftRepeat() && missionmenucursorx == 0 && missionmenupage > 0 && missionmenutransitionpercent == 0 && missionmenupage != missionmenunumbuiltinpages)
                        {
                            Sound.Play("menumove");
                            missionmenupage--;
                            missionmenutransitionpercent += 0.001f;
                            missionmenucursorx = missionmenuperrow - 1;
                        }

                        if (input.RightRepeat() && missionmenucursorx < missionmenuperrow - 1 && missionmenutransitionpercent == 0)
                        {
                            Sound.Play("menumove");
                            missionmenucursorx++;
                        }
                        else if (input.RightRepeat() && missionmenucursorx == missionmenuperrow - 1 && missionmenupage < missionmenunumpages - 1 && missionmenutransitionpercent == 0)
                        {
                            if (missionmenupage != missionmenunumbuiltinpages - 1 || missionmenulevelselected)
                            {
                                Sound.Play("menumove");
                                missionmenupage++;
                                missionmenutransitionpercent += 0.001f;
                                missionmenucursorx = 0;
                            }
                        }
                        // While on the grid the bottom cursor follows selectmode, so -1, 0 and 1
                        // map to buttons 0, 1 and 2.
                        missionmenucursorbottom = selectmode + 1;
                    }
                }
                else
                {
                    // On the bottom row left and right move through 0 to numbottombuttons - 1;
                    // both are locked while a pack is being built.
                    if (input.LeftRepeat() && missionmenucursorbottom > 0 && creatingpack == false)
                    {
                        Sound.Play("menumove");
                        missionmenucursorbottom--;
                    }
                    if (input.RightRepeat() && missionmenucursorbottom < numbottombuttons - 1 && creatingpack == false)
                    {
                        Sound.Play("menumove");
                        missionmenucursorbottom++;
                    }
                }

				if (!confirmationwindow)
				{
					if (menumessages.Count() == 0)
					{
						// Custom pages have two bottom rows, buttons 0 to 2 and 3 and up, so
						// vertical moves there add or subtract 3; while building a pack up from
						// the lower row returns to the grid.
						if (input.UpRepeat() && missionmenucursory == missionmenupercolumn && missionmenutransitionpercent == 0 && missionmenucursorbottom >= 3 && missionmenupage >= missionmenunumbuiltinpages)
						{
							Sound.Play("menumove");
							if (creatingpack)
								missionmenucursory--;
							else
								missionmenucursorbottom -= 3;
						}
						else if (input.UpRepeat() && missionmenucursory > 0 && missionmenutransitionpercent == 0)
						{
							Sound.Play("menumove");
							missionmenucursory--;
						}
						else if (input.DownRepeat() && missionmenucursory == missionmenupercolumn && missionmenutransitionpercent == 0 && missionmenucursorbottom < 3 && missionmenupage >= missionmenunumbuiltinpages)
						{
							Sound.Play("menumove");
							missionmenucursorbottom += 3;
							// Moving down from the upper row never lands on a button below 3.
							if (missionmenucursorbottom < 3)
								missionmenucursorbottom = 3;
						}
						else if (input.DownRepeat() && missionmenucursory < missionmenupercolumn && missionmenutransitionpercent == 0)
						{
							Sound.Play("menumove");
							missionmenucursory++;
							// Entering the bottom row picks a button by column: on custom pages
							// column 0 gives 0, column 4 gives 2 and any other 1, or 3 while
							// building a pack; on built-in pages columns 0 and 1 give 0 and the
							// rest 1.
							if (missionmenucursory == missionmenupercolumn)
							{
								if (missionmenupage >= missionmenunumbuiltinpages)
								{
									if (creatingpack)
										missionmenucursorbottom = 3;
									else if (missionmenucursorx == 0)
										missionmenucursorbottom = 0;
									else if (missionmenucursorx == 4)
										missionmenucursorbottom = 2;
									else
										missionmenucursorbottom = 1;
								}
								else if (missionmenucursorx < 2)
									missionmenucursorbottom = 0;
								else
									missionmenucursorbottom = 1;
							}
						}
					}
				}
				else
				{
					// In the confirmation window up picks answer 0 and down answer 1, redrawing
					// the highlight each time.
					if (input.Up() == input.push && missionmenucursorbottom > 0)
					{
                        Sound.Play("menumove");
						missionmenucursorbottom = 0;
						DrawConfirmationText(0, true);
					}
					if (input.Down() == input.push && missionmenucursorbottom < 1)
					{
						Sound.Play("menumove");
						missionmenucursorbottom = 1;
						DrawConfirmationText(1, true);
					}
				}
				if (input.Back() == input.push && menumessages.Count() == 0)
				{
					// Back closes a confirmation; for built-in missions it also leaves the select
					// mode.
					if (confirmationwindow)
					{
						confirmationwindow = false;
						font.EraseStrings(2, 0, AppearEffect.StretchVertical);
						font.EraseStrings(2, 1, AppearEffect.StretchVertical);
						if (creatingpack)
							missionmenucursorbottom = 3;
						Sound.Play("menuselect");
						if (mission <= levels.Length)
							selectmode = 0;
					}
					else if (creatingpack)
					{
						if (levelpackstrings.Count() > 0)
						{
							confirmationwindow = true;
							missionmenucursorbottom = 0;
							for (int i = -1; i < 2; i++) //DRAW DIALOGUE OPTIONS
								DrawConfirmationText(i, false);
							DrawConfirmationText(0, true);
						}
						else
							creatingpack = false;
						Sound.Play("menuselect");
                    }
                    else if (selectmode == 0)
                    {
                        // Back with no select mode goes up one level: custom pages return to the
                        // root folder, extra index pages to page 0, and the first pages leave the
                        // menu.
                        if (missionmenupage >= missionmenunumbuiltinpages)
                        {
                            SwitchDirectory("");
                        }
                        else if (missionmenupage >= missionmenunumindexpages)
                        {
                            missionmenupage = 0;
                            missionmenucursorx = 0;
                            missionmenucursory = 0;
                            Sound.Play("menumove");
                        }
                        else
                        {
                            ExitMissionMenu();
                            Sound.Play("menuselect");
                        }
                    }
                    else
                    {
                        selectmode = 0;
                        Sound.Play("menuselect");
                    }
                }

                // Select is ignored during a page transition or while a message is shown.
                if (input.Select() == input.push && menumessages.Count() == 0 && missionmenutransitionpercent == 0)
				{

					marathonmode = false;
					if (missionmenucursory == missionmenupercolumn && !confirmationwindow)
                    {
						if (missionmenupage >= missionmenunumbuiltinpages)
						{
							// Custom page buttons: 5 opens the level folder with the shell and
							// blocks input for 120 frames, 4 loads a zip, 3 builds a pack; 4 and 3
							// refuse in full screen.
							if (missionmenucursorbottom == 5)
							{
								Sound.Play("menuselect");
								System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = levelpath, UseShellExecute = true, Verb = "open" });
								input.DisableInputForFrames(120);
							}
							else if (missionmenucursorbottom == 4)
							{
								if (graphics.IsFullScreen)
									Sound.Play("error");
								else
								{
									Sound.Play("menuselect");
									selectmode = 0;
									SaveLoad.LoadZipFile(new SaveLoad.WindowHandle(this.Window.Handle));
								}
							}
							else if (missionmenucursorbottom == 3)
							{
								if (graphics.IsFullScreen)
									Sound.Play("error");
								else
								{
									Sound.Play("menuselect");
									selectmode = 0;
									// Button 3 cycles: first press starts empty lists, a press
									// with nothing collected stops, one level is saved at once
									// with no tag, and two or more open the pack dialogue.
									if (creatingpack == false)
									{
										creatingpack = true;
										levelpackstrings = new List<string>();
										levelpackstringnames = new List<string>();
									}
									else if (levelpackstrings.Count() == 0)
									{
										creatingpack = false;
									}
									else if (levelpackstrings.Count() == 1)
									{
										SaveLoad.SaveZipFile(levelpackstrings.ToArray(), new SaveLoad.WindowHandle(this.Window.Handle), "", false);
									}
									else
									{
										packmenu = 1;
										packoptiondisplay = 0;
										missionmenucursorbottom = 0;
									}
								}
							}
							else if (creatingpack)
								Sound.Play("error");
							else
							{
								// Buttons 0 and 2 toggle delete mode (-1) and copy mode (1); a
								// second press returns to 0.
								if (missionmenucursorbottom == 0)
								{
									Sound.Play("menuselect");
									if (selectmode != -1)
										selectmode = -1;
									else
										selectmode = 0;
								}
								if (missionmenucursorbottom == 2)
								{
									Sound.Play("menuselect");
									if (selectmode != 1)
										selectmode = 1;
									else
										selectmode = 0;
								}
								// Button 1 makes a new level: after the loader stops it gets a
								// generated name, mission -1, an empty terrain the size of the
								// screen and zero targets, then enters the editor.
								if (missionmenucursorbottom == 1)
								{
									abortLevelLoad = true;
									while (!levelLoadFinished)
									{
										Thread.Sleep(0);
									}
									incrementcustomleveltime = true;
									customleveltime = 0;
									selectmode = 0;
									levelname = LevelNameGenerator.Get(font);
									validlevel = false;
									mission = -1;
									RedrawMissionPreview();
									FreezeUntilDraw(3);
									playwidth = screenwidth;
									playheight = screenheight;
									terrainmap = new byte[playwidth, playheight];
									for (int i = 0; i < playwidth; i++)
									{
										for (int j = 0; j < playheight; j++)
										{
											terrainmap[i, j] = 0;
										}
									}
									UpdateTerrainGraphics();
									targetscore = 0;
									targettime = 0;
									editmode = true;
									Sound.Play("menuselect");
									nextmode = GameMode.Mission;
									font.EraseStrings(2, 0, AppearEffect.StretchHorizontal);
									font.EraseStrings(2, 1, AppearEffect.StretchHorizontal);
									MainMenuExit();
								}
							}
						}
						else if (missionmenucursorbottom == 0 && missionmenupage >= missionmenunumindexpages)
                        {
                            missionmenupage = 0;
                            missionmenucursorx = 0;
                            missionmenucursory = 0;
                            Sound.Play("menuselect");
                        }
                        else if (missionmenucursorbottom == 0) //marathon mode
                        {
                            // Marathon starts only when unlocked, available and no select mode is
                            // active, and shows the marathon options on the first step.
                            if (MarathonModeUnlocked(false) && !MarathonModeUnavailable() && selectmode == 0)
                            {
								abortLevelLoad = true;
								while (!levelLoadFinished)
								{
									Thread.Sleep(0);
								}
								marathonmode = true;
                                marathondied = false;
                                cursor = 0;
                                lastcursor = -1;
                                mission = GetNextMission();
                                marathondeaths = 0;
                                RedrawMissionPreview();
                                levelname = ReadTextFile("NA", "Level Name");
                                if (levelloadfail == mission)
                                    validlevel = false;
                                if (IsFromNewerVersion())
                                    validlevel = false;
                                Sound.Play("menuselect");
                                missionmenulevelselected = true;
                                DrawLevelInfo(2);
                                // A placeholder that none of the computed messages match, so the
                                // hint line is redrawn when the options are first drawn.
                                levelinfostring = "fdbaysygdvfbcda";
                                DrawMarathonModeOptions(0);
                            }
                            else
                                Sound.Play("error");
                        }
                        else if (missionmenucursorbottom == 1)
                        {
                            // Button 1 on built-in pages rebuilds the file list and jumps to the
                            // first custom page.
                            Sound.Play("menumove");
                            missionmenucursorx = 0;
                            missionmenucursory = 0;
                            InitLevelList(false);
                            missionmenupage = missionmenunumbuiltinpages;
                        }
                    }
                    else if (confirmationwindow)
                    {
						font.EraseStrings(2, 0, AppearEffect.StretchVertical);
						font.EraseStrings(2, 1, AppearEffect.StretchVertical);
						// Pack confirmation: answer 0 keeps collecting, the other answer drops
						// both lists and stops; either way the cursor returns to button 3.
						if (creatingpack)
                        {
                            if (missionmenucursorbottom != 0)
                            {
                                levelpackstrings.Clear();
                                levelpackstringnames.Clear();
                                creatingpack = false;
                            }
                            missionmenucursorbottom = 3;
                            confirmationwindow = false;
                        }
                        else if (missionmenucursorbottom == 0)
                        {
                            Sound.Play("menuselect");
                            confirmationwindow = false;
							
                            if (mission <= levels.Length)
                                selectmode = 0;
                        }
                        else
                        {
							// The other answer carries out the selected delete or copy after the
							// loader is idle.
							abortLevelLoad = true;
							while (!levelLoadFinished)
							{
								Thread.Sleep(0);
							}
							confirmationwindow = false;
                            // Grid position to mission number, counted from 1: with 5 per row and
                            // 3 per column, page 1, row 2, column 3 gives 2*5 + 3 + 1*15 + 1 = 29.
                            mission = missionmenucursory * missionmenuperrow + missionmenucursorx + missionmenupage * missionmenuperrow * missionmenupercolumn + 1;
                            bool doit = false;
                            if (selectmode < 0)
                            {
                                string m = "";
                                try
                                {
                                    // Deletion is limited to custom entries: the file entry loses
                                    // its last three characters and, when longer than 8, its first
                                    // 8, then the .txt and .png named from it are removed. An
                                    // emptied subfolder is deleted and the menu returns to the
                                    // root.
                                    if (mission - 1 < files.Count && mission > levels.Length)
                                    {
                                        m = files[mission - 1];
                                        m = m.Remove(m.Length - 3);
                                    }
                                    if (m.Length > 8)
                                        m = m.Substring(8);
                                    if (m != "")
                                    {
                                        File.Delete(m + "txt");
                                        File.Delete(m + "png");
                                        if (Directory.GetFiles(levelpath + levelsubdirectory).Count() == 0 && Directory.GetDirectories(levelpath + levelsubdirectory).Count() == 0)
                                        {
                                            Directory.Delete(levelpath + levelsubdirectory);
                                            SwitchDirectory("");
                                        }
                                        doit = true;
                                    }
                                }
                                catch (Exception) { }
                            }
                            if (selectmode > 0)
                                doit = CopyLevel();
                            if (doit)
                            {
                                // After a delete the cursor is put back where it was, since
                                // rebuilding the page resets it.
                                if (selectmode < 0)
                                {
                                    int before = missionmenucursorx;
                                    int before2 = missionmenucursory;
                                    InitMissionMenu(missionmenupage);
                                    missionmenucursorx = before;
                                    missionmenucursory = before2;
                                }
                                else
                                {
                                    InitMissionMenu(missionmenupage); //just to update which ones are unlocked
                                    selectmode = 0;
                                }
                                Sound.Play("menuselect");
                            }
                        }
                    }
                    else if (selectmode != 0 && !IsLevel(missionmenucursory * missionmenuperrow + missionmenucursorx + missionmenupage * missionmenuperrow * missionmenupercolumn + 1, "directory") && missionmenupage >= missionmenunumindexpages)
                    {
                        mission = missionmenucursory * missionmenuperrow + missionmenucursorx + missionmenupage * missionmenuperrow * missionmenupercolumn + 1;
                        if (mission - 1 < files.Count && (missionmenupage >= missionmenunumbuiltinpages || (mission <= levels.Count() && !IsLocked(mission, currentCharacter) && (missionmenupage >= missionmenunumbuiltinpages || selectmode == 1))))
                        {
                            if (AllowCopy(mission))
                            {
                                confirmationwindow = true;
                                missionmenucursorbottom = 0;
                                for (int i = -1; i < 2; i++) //DRAW DIALOGUE OPTIONS
                                    DrawConfirmationText(i, false);
                                DrawConfirmationText(0, true);
                                Sound.Play("menuselect");
                            }
                            else
                                Sound.Play("error");
                        }
                        else
                        {
                            Sound.Play("error");
                        }
                    }
                    else if (creatingpack && !IsLevel(missionmenucursory * missionmenuperrow + missionmenucursorx + missionmenupage * missionmenuperrow * missionmenupercolumn + 1, "directory"))
                    {
						// While building a pack, picking a level waits for the loader, checks it
						// and toggles its path (the text file path without its last four
						// characters) in the pack. Both lists are changed at the same index so
						// names stay paired with paths.
						while (!levelLoadFinished)
						{
							Thread.Sleep(0);
						}
						marathonmode = false;
                        mission = missionmenucursory * missionmenuperrow + missionmenucursorx + missionmenupage * missionmenuperrow * missionmenupercolumn + 1;
                        RedrawMissionPreview();
                        if (levelloadfail == mission)
							validlevel = false;
						if (IsFromNewerVersion())
							validlevel = false;
						if (validlevel)
                        {
                            string temppath = textfilepath.Remove(textfilepath.Length - 4);
                            if (!levelpackstrings.Contains(temppath))
                            {
                                levelpackstrings.Add(temppath);
                                levelpackstringnames.Add(ReadTextFile("NA", "Level Name"));
                                Sound.Play("menuselect");
                            }
                            else
                            {
                                int temporder = levelpackstrings.IndexOf(temppath);
                                levelpackstrings.RemoveAt(temporder);
                                levelpackstringnames.RemoveAt(temporder);
                                Sound.Play("menuselect", 1f, -1f);
                            }
                        }
                    }
                    else
                    {
                        abortLevelLoad = true;
                        while (!levelLoadFinished)
                        {
                            Thread.Sleep(0);
                        }
                        marathonmode = false;
                        cursor = 0;
                        lastcursor = -1;
                        mission = missionmenucursory * missionmenuperrow + missionmenucursorx + missionmenupage * missionmenuperrow * missionmenupercolumn + 1;
                        bool dontdraw = false;
						// Missions of the first bonus world stay closed until the fallen
						// achievement is earned, and a message explains it.
						if (GetWorldNum(mission, true) == firstbonusworld && !Achievements.HasAchievement("fallen"))
                        {
                            Color c1 = new Color(160, 0, 0);
                            Color c2 = new Color(80, 50, 80);
                            menumessages.Add(new MenuMessage("Extra Missions locked", "Sometimes the strongest opponents are the ones that are impossible to plan for...", "icon-fallen-black", new Rectangle(0, 0, 100, 100), c1, c2, 4));
                            validlevel = false;
                            dontdraw = true;
                        }
                        else if (IsLevel(mission, "worldmarker"))
                        {
                            // A world marker on an index page is matched to the same entry later
                            // in the file list: shift counts how many equal entries lie at or
                            // before it in the index pages, then the nth equal entry after them
                            // becomes the target. With shift 2 the second later match is chosen.
                            int id = mission - 1;
                            if (missionmenupage < missionmenunumindexpages)
                            {
                                int shift = 0;
                                for (int i = 0; i < missionmenunumindexpages * missionmenupercolumn * missionmenuperrow; i++)
                                    if (files[i] == files[mission - 1] && i <= mission - 1)
                                        shift++;
                                for (int i = missionmenunumindexpages * missionmenupercolumn * missionmenuperrow; i < files.Count(); i++)
                                    if (files[i] == files[mission - 1])
                                    {
                                        shift--;
                                        if (shift == 0)
                                            id = i;
                                    }
                            }
                            if (id != mission - 1)
                            {
                                Sound.Play("menuselect");
                                validlevel = false;
                                // The target index is turned back into a grid spot: with 15 per
                                // page and 5 per row, index 23 gives page 1, row 1, column 3.
                                int inpage = missionmenuperrow * missionmenupercolumn;
                                missionmenucursory = (id % inpage) / missionmenuperrow;
                                missionmenucursorx = (id % inpage) % missionmenuperrow;
                                missionmenupage = id / inpage;
                            }
                            else if (icons[missionmenucursory * missionmenuperrow + missionmenucursorx + numbottombuttons].worldmarkerstate < 0)
                            {
                                Sound.Play("error");
                                validlevel = false;
                            }
                            else
                                validlevel = true;
                        }
                        else if (IsLevel(mission, "directory"))
                        {
                            dontdraw = true;
                            // Folder entries have a one-character prefix that is dropped; in
                            // delete mode the root entry is not entered.
                            string newlevel = files[mission - 1].Substring(1);
                            if (newlevel == "" && levelsubdirectory == "" && selectmode < 0)
                            {
                                dontdraw = false;
                                validlevel = false;
                            }
                            else
                            {
                                SwitchDirectory(newlevel);
                            }
                        }
                        else if (IsLocked(mission, currentCharacter))
                        {
                            validlevel = false;
                        }
                        else
                        {
                            RedrawMissionPreview();
                            // A level with no normal mode starts with the cursor on hard.
                            if (NoNormalMode(mission, currentCharacter))
                                cursor = 1;
                            levelname = ReadTextFile("NA", "Level Name");
                            if (levelloadfail == mission)
                                validlevel = false;
                            if (IsFromNewerVersion())
                                validlevel = false;
                        }
                        // Opens the start options only for a valid level: markers get page 4 with
                        // one option, other levels the normal or custom option list with blocked
                        // options in dark red.
                        if (!dontdraw)
                        {
                            if (IsLevel(mission, "worldmarker"))
                            {
                                if (validlevel)
                                {
                                    Sound.Play("menuselect");
                                    missionmenulevelselected = true;
                                    DrawLevelInfo(4);
                                    DrawLevelStartMenu(0, 2, new Graphics.Color(140, 140, 160), new Vector2(0f, -50f));
                                }
                            }
                            else
                                if (validlevel && !IsLocked(mission, currentCharacter))
                            {
                                Sound.Play("menuselect");
                                missionmenulevelselected = true;
                                int levelstartoff = -50;
                                DrawLevelInfo();
                                levelinfostring = "fdbaysygdvfbcda";
                                string[] arr = missionmenuoptions;
                                if (AllowCopy(mission))
                                    arr = missionmenuoptionscustom;
                                for (int i = 0; i < arr.Length; i++)
                                {
                                    Color c = new Color(140, 140, 160);
                                    if ((NoNormalMode(mission, currentCharacter) && i == 0) || (IsHardLocked(mission, currentCharacter) && i == 1))
                                    {
                                        c = new Color(140, 0, 0);
                                    }
                                    if ((NoCheatsAllowed(mission, false) && i == 0) || (NoCheatsAllowed(mission, true) && i == 1))
                                    {
                                        c = new Color(140, 0, 0);
                                    }
                                    DrawLevelStartMenu(i, 2, c, new Vector2(0f, levelstartoff));
                                }
                            }
                            else
                            {
                                Sound.Play("error");
                            }
                        }
                    }
                }
            }
            // Grid icons follow the bottom buttons in icons, so grid cell (j, k) is at k *
            // missionmenuperrow + j + numbottombuttons; cells past the list end are skipped. An
            // icon is active only under the cursor with the page settled, no pack dialogue and no
            // pack confirmation.
            for (int j = 0; j < missionmenuperrow; j++)
                for (int k = 0; k < missionmenupercolumn; k++)
                    if (k * missionmenuperrow + j + numbottombuttons < icons.Count())
                        icons[k * missionmenuperrow + j + numbottombuttons].Update(j == missionmenucursorx && k == missionmenucursory && missionmenupage == missionmenulastpage && packmenu == 0 && !(confirmationwindow && creatingpack));
            for (int j = 0; j < numbottombuttons; j++)
                    icons[j].Update(missionmenucursory == missionmenupercolumn && missionmenucursorbottom == j && packmenu == 0 && !(confirmationwindow && creatingpack));

            // scrollarrowpos keeps growing by about 0.077 per frame, while scrollarrowframe cycles
            // from 0 to 8 in steps of one sixth.
            scrollarrowpos = scrollarrowpos + 0.5f / 6.5f;
			scrollarrowframe += 1 * 0.5f / 3f;
			scrollarrowframe %= 8;
			// An arrow shows only when a page exists on that side within the same group of
			// built-in or custom pages.
			if (missionmenunumpages > 1)
            {
                if (missionmenupage != 0 && missionmenupage != missionmenunumbuiltinpages)
                    scrollarrowltarget = 1;
                else
                    scrollarrowltarget = 0;
                if (missionmenupage != missionmenunumpages - 1 && missionmenupage != missionmenunumbuiltinpages - 1)
                    scrollarrowrtarget = 1;
                else
                    scrollarrowrtarget = 0;
            }
            else
            {
                scrollarrowltarget = 0;
                scrollarrowrtarget = 0;
            }
            // Arrows ease by one seventh of the distance per frame and fade out while a level is
            // picked.
            if (!missionmenulevelselected)
            {
                scrollarrowl += (scrollarrowltarget - scrollarrowl) / 7;
                scrollarrowr += (scrollarrowrtarget - scrollarrowr) / 7;
            }
            else
            {
                scrollarrowl += (0 - scrollarrowl) / 7;
                scrollarrowr += (0 - scrollarrowr) / 7;
            }

            // The select-mode display eases by one fifth per frame toward selectmode, or toward 1
            // while a pack is being built.
            if (creatingpack)
                selectmodedisplay += (1f - selectmodedisplay) / 5f;
            else
                selectmodedisplay += (selectmode - selectmodedisplay) / 5f;
        }
    }
}
