/*
 * Replay selection screen. Init scans the replays folder for ".replaykitty" files, builds a Replay
 * entry for each, reads each header through Input.LoadReplay, and sorts the entries so automatic
 * replays come first. Update moves the cursor menuy across two columns: orders 0 to
 * numautoreplays-1 are the left column, and the rest are saved replays on the right. From there it
 * opens a submenu to watch, save, rename or delete, and hands the choice to Main through
 * replaytoload and nextmode. Draw paints the column backgrounds, each Replay, the column titles
 * and a submenu window scaled by submenupercent. All state is static, so Init must run before
 * Update or Draw.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
	internal static class ReplayMenu
	{
		public enum ReplayMode
		{
			Normal,SetBoundaries,RecordVideo,RecordAudio
		}

		public static ReplayMode replayMode = ReplayMode.Normal;

		public static int startborder = 0, endborder = 0, captiontime = 0, captionnum=-1;
		
		/// <summary>
		/// Index i matches replaynames[i], but the on-screen position is Replay.order, which the
		/// sort changes, so lookups by cursor search for a matching order.
		/// </summary>
		static List<Replay> replays;
		/// <summary>
		/// menuy holds an order value, not a list index.
		/// </summary>
		static int menux, menuy;
		/// <summary>
		/// Eased every Update: x toward +200 for the left column or -200 for the right, and y
		/// toward the scroll row.
		/// </summary>
		public static float menucamerax, menucameray;
		static int frame;
		public static string[] replaynames;
		public static bool[] replayloaded;
		static int numreplays;
		/// <summary>
		/// Count of files named with a single digit 0-9; these take the lowest order values after
		/// sorting.
		/// </summary>
		public static int numautoreplays;
		static Thread thread;

		static bool subMenuOpen;
		/// <summary>
		/// Submenu row 0-2. Row 0 is a title in replay submenus but an editable field in name
		/// entry.
		/// </summary>
		static int submenucursor;
		enum SubMenuType
		{
			AutoReplay,SavedReplay,NameEntry,DeleteConfirmation
		}
		/// <summary>
		/// Selects which string table GetStr reads and how DrawMenuString colours and offsets rows.
		/// </summary>
		static SubMenuType menutype;

		/// <summary>
		/// Text being edited on the name entry screen. It is cleared for an automatic replay and
		/// pre-filled from a saved one.
		/// </summary>
		static string replayname, username;
		
		/// <summary>
		/// These tables are indexed by submenu row; GetStr replaces or extends entry 0.
		/// </summary>
		static string[] submenustringleft = new string[]{"","Watch Replay","Save Forever"};
		static string[] submenustringright = new string[]{"","Watch Replay","Rename Replay"};
		static string[] nameentry = new string[]{"Replay Name: ","Creator: ","Save"};
		
		/// <summary>
		/// Eases toward 1 while the submenu is open and toward 0 when closed; Draw skips the window
		/// below 0.05.
		/// </summary>
		static float submenupercent;
		
		/// <summary>
		/// Set when text entry starts here; comparing it with input.enteringstring detects the
		/// frame typing ends.
		/// </summary>
		static bool enteringstring;
		
		static bool warning = false;
		
		/// <summary>
		/// True when the selected replay's header failed to load. Row 2 then becomes "Delete
		/// Replay", row 1 is drawn red, and Watch only plays an error sound.
		/// </summary>
		static bool isOutdatedReplay = false;

		/// <summary>
		/// Resets game flags, sounds and on-screen text, then rebuilds the list from disk. If
		/// Main.replaytoload is set, it puts the cursor back on that replay before clearing it.
		/// Update also calls this after deleting or saving to refresh the list, which resets menuy
		/// to 0.
		/// </summary>
		public static void Init(Font font, Input input)
		{
			warning = false;
			Main.editmode = false;
			Main.marathonmode = false;
			Main.paused = false;
			font.EraseStrings(2,-1,AppearEffect.None,0);
			Sound.DeleteAll();
			Main.player.hitpoints = Main.player.GetMaxHP();
			List<string> replayfiles = Directory.GetFiles(Main.datapath + "\\replays\\").ToList();
			// Walks backwards so RemoveAt never shifts an entry not yet checked.
			for(int i=replayfiles.Count()-1; i>=0; i--)
			{
				// Keeps only paths ending in the 12-character ".replaykitty" suffix.
				if(replayfiles[i].Length < 11 || replayfiles[i].Substring(replayfiles[i].Length-12) != ".replaykitty")
				{
					replayfiles.RemoveAt(i);
				}
			}
			replaynames = replayfiles.ToArray();
			numreplays = replaynames.Length;
			replayloaded = new bool[numreplays];
			menux = 0;
			menuy = 0;
			frame = 0;
			menucamerax = -1;
			menucameray = 0;
			enteringstring = false;
			warning = false;
			subMenuOpen = false;
			submenupercent = 0;
			CreateReplayLists(input);
			// The path is wrapped to screenwidth-180 at size 26 and drawn one line per 24 px from
			// y 530, in font group 2 with the column text.
			List<string> replayfolderpath = Font.SplitString("Replay folder path: "+Main.datapath+"replays\\", Main.screenwidth-180, 26);
			for(int i=0; i<replayfolderpath.Count(); i++)
			{
				font.DrawString(2, 0, replayfolderpath[i], new Vector2(Main.screenwidth/2-65-310, 530+i*24),Color.White, 26, 26, AppearEffect.StretchVertical,0.2f,FontEffect.Outline);
			}
			// Runs on the calling thread and passes every index through LoadReplay again.
			LoadReplaysThread(input);
			// Steps menuy up from 0 until it equals the returning replay's order, or it reaches
			// the last entry. For example, with order 3 and six replays, menuy goes 0, 1, 2, 3 and
			// the loop breaks.
			while(Main.replaytoload != null)
			{
				if(menuy < replays.Count() - 1)
				{
					if(menuy != Main.replaytoload.order)
						menuy++;
					else
						break;
				}
				else
					break;
			}
			Main.replaytoload = null;
		}

		/// <summary>
		/// Creates one Replay per file, loads every header, then sorts. A file counts as automatic
		/// only when its name is one digit before the suffix, directly after a path separator.
		/// "…\replays\7.replaykitty" qualifies, but "17.replaykitty" does not, because the
		/// character before "7" is "1".
		/// </summary>
		static void CreateReplayLists(Input input)
		{
			bool isautoreplay;
			numautoreplays = 0;
			replays = new List<Replay>(numreplays);
			for(int i=0; i<numreplays; i++)
			{
				isautoreplay = false;
				for(int j=0; j<10; j++)
				{
					if(replaynames[i].Substring(replaynames[i].Length - 13) == j + ".replaykitty" && (replaynames[i].Substring(replaynames[i].Length - 14, 1) == "\\" || replaynames[i].Substring(replaynames[i].Length - 14, 1) == "/"))
					{
						numautoreplays ++;
						isautoreplay = true;
					}
				}
				replays.Add(new Replay(replaynames[i], File.GetLastWriteTime(replaynames[i]), i, isautoreplay, false));
			}
			for(int i=0; i<numreplays; i++)
			{
				LoadReplay(i, input);
			}
			// Repeats full pair scans until one makes no swap. A pair is swapped when the entry
			// with the higher order is automatic and the other is not, or when both are the same
			// kind and the higher one is newer. This pushes automatic and newer replays toward
			// lower order values.
			bool swapped = true;
			while(swapped)
			{
				swapped=false;
				for(int i=0; i<numreplays; i++)
				{
					for(int j=0; j<numreplays; j++)
					{
						if(i != j && replays[i].order > replays[j].order)
						{
							if(replays[i].isAuto && !replays[j].isAuto ||
								(replays[i].isAuto == replays[j].isAuto && replays[i].NewerThan(replays[j])))
							{
								replays[i].SwapPositions(replays[j]);
								swapped=true;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns false for an index out of range or one already flagged in replayloaded.
		/// Otherwise it reads the header under a lock on the entry and returns true. The true
		/// result means a read was tried: success shows in replays[i].loaded and failure in
		/// replays[i].error.
		/// </summary>
		static bool LoadReplay(int i, Input input)
		{
			if(i < 0 || i >= numreplays)
				return false;
			if(!replayloaded[i])
			{
				lock(replays[i]){
					// Entry 0 is blank so months 1-12 index directly; month 3 gives "Mar".
					string[] months = new string[]{"","Jan","Feb","Mar","Apr","May","June","July","Aug","Sep","Oct","Nov","Dec"};
					// The second argument asks Input for the header pass that fills
					// replayinitializationdata.
					Input.LoadReplayError status = input.LoadReplay(replays[i].replayname, true);
					if(status == Input.LoadReplayError.None)
					{
						replays[i].username = input.replayinitializationdata.username;
						replays[i].levelname = input.replayinitializationdata.levelname;
						replays[i].filename = input.replayinitializationdata.filename;
						replays[i].year = input.replayinitializationdata.year;
						replays[i].month = input.replayinitializationdata.month;
						replays[i].day = input.replayinitializationdata.day;
						replays[i].date = months[input.replayinitializationdata.month] + " " + input.replayinitializationdata.day + ", " + input.replayinitializationdata.year;
						replays[i].score = input.replayinitializationdata.score;
						replays[i].time = new Timer((int)input.replayinitializationdata.frames, (int)input.replayinitializationdata.seconds, input.replayinitializationdata.minutes);
						replays[i].hardmode = input.replayinitializationdata.difficulty;
						// Beaten is true only when the stored seconds value is zero or more.
						replays[i].beaten = input.replayinitializationdata.seconds >= 0;
						replays[i].cheats = input.replayinitializationdata.cheats;
						replays[i].character = input.replayinitializationdata.character;
						
						replays[i].loaded = true;
					}
					else{
						// For these two errors the level name is still copied so the row can name
						// the level; loaded stays false.
						if(status == Input.LoadReplayError.CustomLevelNotFound) 
						{
							replays[i].levelname = input.replayinitializationdata.levelname;
						}
						if(status == Input.LoadReplayError.VersionDifference) 
						{
							replays[i].levelname = input.replayinitializationdata.levelname;
						}
						replays[i].error = status;
					}
				}
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// The inner loop skips ahead while LoadReplay reports that nothing was read.
		/// </summary>
		static void LoadReplaysThread(Input input)
		{
			for(int i=0; i<numreplays; i++){
				while(!LoadReplay(i, input) && i < numreplays)
					i++;
			}
		}
		
		/// <summary>
		/// Empty; Update calls it when leaving for the main menu.
		/// </summary>
		public static void Exit()
		{
		}
		public static void Unload()
		{
		}
		/// <summary>
		/// Per-frame logic, in this order: finish text entry, handle Back, move the cursor, ease
		/// the camera, update the entries, then handle typing or Select.
		/// </summary>
		public static void Update(Input input, Font font)
		{
			// When Input stops taking text, redraw the edited row once in its normal style.
			if(!input.enteringstring && enteringstring)
			{
				DrawMenuString(GetStr(submenucursor), font, submenucursor, true, false, AppearEffect.StretchVertical, 0);
				enteringstring = false;
			}
			// Back, or Select while warning is shown, steps out one level. Name entry returns to
			// the replay submenu with the cursor on row 2; another open submenu closes; with none
			// open, the screen leaves for the main menu.
			if(input.Back()==input.push || (warning && input.Select() == input.push))
			{
				if(subMenuOpen)
				{
					Sound.Play("menuselect");
					EraseMenuStrings(font);
					if(menutype == SubMenuType.NameEntry)
					{
						submenucursor = 2;
						subMenuOpen = true;
						if(menuy < numautoreplays)
							menutype = SubMenuType.AutoReplay;
						else
							menutype = SubMenuType.SavedReplay;
						DrawMenuString(GetStr(0), font, 0, false, false, AppearEffect.StretchVertical, 10);
						DrawMenuString(GetStr(1), font, 1, false, false, AppearEffect.StretchVertical, 10);
						DrawMenuString(GetStr(2), font, 2, true, false, AppearEffect.StretchVertical, 10);
					}
					else
						subMenuOpen = false;
				}
				else{
					Main.missionmenupage = -1;
					font.EraseStrings(2,0,AppearEffect.StretchVertical,1);
					Main.nextmode = Main.GameMode.MainMenu;
					if(thread != null)
					{
						thread.Abort();
						thread = null;
					}
					Exit();
				}
				// Returning here keeps this frame's Select from also being handled below.
				if(warning)
				{
					warning = false;
					return;
				}
			}
			int tempmenuy = menuy;
			// Number of rows in the cursor's column, used to limit scrolling.
			int section;
			if(menuy < numautoreplays)
				section = numautoreplays;
			else
				section = numreplays - numautoreplays;
			if(!subMenuOpen)
			{
				if(input.DownRepeat())
				{
					// Down stops at the last automatic replay and at the last entry overall, so
					// the cursor never crosses columns.
					if(menuy < numreplays - 1 && menuy != numautoreplays - 1){
						menuy++;
					}
				}
				if(input.UpRepeat())
				{
					// Up stops at 0 and at the first saved replay.
					if(menuy > 0 && menuy != numautoreplays){
						menuy--;
					}
				}
				// Moves to the same row in the saved column, clamped to the last entry. With 10
				// automatic and 3 saved replays, menuy 7 becomes 17, then clamps to 12.
				if(input.Right() == input.push && menuy < numautoreplays && numreplays - numautoreplays > 0)
				{
					menuy += numautoreplays;
					if(menuy >= numreplays)
						menuy = numreplays-1;
				}
				// Moves to the same row in the automatic column, clamped to its last row. With 4
				// automatic and 9 saved replays, menuy 11 becomes 7, then 3.
				if(input.Left() == input.push && menuy >= numautoreplays && numautoreplays > 0)
				{
					menuy -= numautoreplays;
					if(menuy >= numautoreplays)
						menuy = numautoreplays-1;
				}
				submenupercent += (0 - submenupercent) / 5;
			}
			else
			{
				if(!input.enteringstring)
				{
					if(warning)
					{
						// Row 0 here marks that the warning text has not been drawn yet; setting
						// the row to 1 draws it only once.
						if(submenucursor == 0)
						{
							font.DrawStringCenter(0, 1, "Replay system is still being worked on!", new Vector2(400,270), Color.Yellow, 32, 32, AppearEffect.StretchVertical,0,FontEffect.None);
							font.DrawStringCenter(0, 1, "Some replays might desynch or play back wrong.", new Vector2(400,300), Color.White, 32, 32, AppearEffect.StretchVertical,0,FontEffect.None);
							font.DrawStringCenter(0, 1, "It will be fixed eventually!", new Vector2(400,330), Color.White, 32, 32, AppearEffect.StretchVertical,0,FontEffect.None);
							submenucursor = 1;
						}
					}
					else{
						// Lowest reachable row: 0 in name entry, where both fields are editable,
						// and 1 elsewhere, where row 0 is the title.
						int tempselect;
						if(menutype == SubMenuType.NameEntry){
							tempselect = 0;
						}
						else{
							tempselect = 1;
						}
						if(input.Down()==input.push)
						{
							if(submenucursor < 2)
							{
								DrawMenuString(GetStr(submenucursor), font, submenucursor, false, false, AppearEffect.StretchVertical, 10);
								submenucursor++;
								DrawMenuString(GetStr(submenucursor), font, submenucursor, true, false, AppearEffect.StretchVertical, 10);
								Sound.Play("menumove");
							}
						}
						if(input.Up()==input.push)
						{
							if(submenucursor > tempselect )
							{
								DrawMenuString(GetStr(submenucursor), font, submenucursor, false, false, AppearEffect.StretchVertical, 10);
								submenucursor--;
								DrawMenuString(GetStr(submenucursor), font, submenucursor, true, false, AppearEffect.StretchVertical, 10);
								Sound.Play("menumove");
							}
						}
					}
					submenupercent += (1 - submenupercent) / 5;
				}
			}
			// Keeps the selected row second from the top: the row within its column minus 1,
			// clamped to 0 and section-4. Columns of 4 or fewer rows never scroll. A saved column
			// of 9 with the cursor on its row 8 gives 7, clamped to 5.
			float cameray = menuy-1;
			if(menuy >= numautoreplays) cameray -= numautoreplays;
			if(cameray <= 0)
				cameray = 0;
			if(section > 4)
			{
				if(cameray > section-4)
					cameray = section-4;
			}
			else
				cameray = 0;
			menucameray += (cameray - menucameray) / 5;
			if(menuy >= numautoreplays)
				menucamerax += (-200 - menucamerax) / 7;
			else
				menucamerax += (200 - menucamerax) / 7;
			if(tempmenuy != menuy)
			{
				Sound.Play("menumove");
			}
			for(int i=0; i<replays.Count(); i++)
			{
				// Each entry is told it is selected when its order equals menuy.
				replays[i].Update(replays[i].order == menuy);
			}

			// Drops trailing characters until the width at size 30 is 245 or less, and writes the
			// result back to input.str so the buffer stays within that limit.
			if(menutype == SubMenuType.NameEntry && input.enteringstring){
				string tempname = input.GetEnteredString();
				while(Font.GetStringWidth(tempname,30)>245)
				{
					tempname = tempname.Remove(tempname.Length-1);
					input.str = tempname;
				}
				string cursor, space;
				// The cursor blinks: character 127 plus "_" while cursorflash is 0.5 or less, and
				// blanks otherwise.
				if(input.cursorflash <= 0.5f)
				{
					cursor = ((char)127).ToString();
					space = "_";
				}
				else
				{
					cursor = "  ";
					space = "  ";
				}
				string oldstring;
				if(submenucursor == 0) {
					oldstring = replayname;
					replayname = tempname;
					DrawMenuString(cursor+GetStr(0)+space, font, 0, true, true, AppearEffect.None, 0);
				}
				else {
					oldstring = username;
					username = tempname;
					DrawMenuString(cursor+GetStr(1)+space, font, 1, true, true, AppearEffect.None, 0);
				}
				// A click with a random pitch offset plays only when the text changed this frame.
				if(oldstring != tempname)
					Sound.Play("click", 1f, Main.RandUnit()*0.2f);
			}
			else if(input.Select()==input.push)
			{
				if(!subMenuOpen)
				{
					// Finds the entry at the cursor's order. Both branches below open the same
					// submenu with the cursor on row 1 and differ only in isOutdatedReplay.
					int savedreplaynumber = 0;
					while(replays[savedreplaynumber].order != menuy)
						savedreplaynumber++;
					
					if(!replays[savedreplaynumber].loaded)
					{
						isOutdatedReplay = true;
						Sound.Play("menuselect");
						submenucursor = 1;
						subMenuOpen = true;
						if(menuy < numautoreplays)
							menutype = SubMenuType.AutoReplay;
						else
							menutype = SubMenuType.SavedReplay;
						DrawMenuString(GetStr(0), font, 0, false, false, AppearEffect.StretchVertical, 10);
						DrawMenuString(GetStr(1), font, 1, true, false, AppearEffect.StretchVertical, 10);
						DrawMenuString(GetStr(2), font, 2, false, false, AppearEffect.StretchVertical, 10);
					}
					else if(replays[savedreplaynumber].loaded)
					{
						isOutdatedReplay = false;
						Sound.Play("menuselect");
						submenucursor = 1;
						subMenuOpen = true;
						if(menuy < numautoreplays)
							menutype = SubMenuType.AutoReplay;
						else
							menutype = SubMenuType.SavedReplay;
						DrawMenuString(GetStr(0), font, 0, false, false, AppearEffect.StretchVertical, 10);
						DrawMenuString(GetStr(1), font, 1, true, false, AppearEffect.StretchVertical, 10);
						DrawMenuString(GetStr(2), font, 2, false, false, AppearEffect.StretchVertical, 10);
					}
				}
				else
				{
					// Watch: the chosen entry goes to Main.replaytoload so a later Init can
					// restore the cursor to its order.
					if(submenucursor == 1 && (menutype == SubMenuType.AutoReplay || menutype == SubMenuType.SavedReplay))
					{
						//go to replay
						if(isOutdatedReplay)
						{
							Sound.Play("error", 1f);
						}
						else
						{
							Sound.Play("menuselect");
							EraseMenuStrings(font);
							font.EraseStrings(2,0,AppearEffect.StretchVertical,1);
							int savedreplaynumber = 0;
							while(replays[savedreplaynumber].order != menuy)
								savedreplaynumber++;
							Main.replaytoload = replays[savedreplaynumber];
							Main.nextmode = Main.GameMode.Replay;
						}
					}
					else if(submenucursor == 2 && (menutype == SubMenuType.AutoReplay || menutype == SubMenuType.SavedReplay))
					{
						// For an unreadable replay, row 2 deletes its file. If other replays
						// remain, the list is rebuilt. If it was the only one, the screen returns
						// to the main menu instead of showing an empty list.
						if(isOutdatedReplay)
						{
							// Clears the warning-text slots before the list is rebuilt.
							font.EraseStrings(0, 1, AppearEffect.StretchVertical,0);
							font.EraseStrings(0, 2, AppearEffect.StretchVertical,0);
							font.EraseStrings(0, 3, AppearEffect.StretchVertical,0);
							int savedreplaynumber = 0;
							while(replays[savedreplaynumber].order != menuy)
								savedreplaynumber++;
							if(numreplays > 1)
							{
								string replaytoerase = replaynames[savedreplaynumber];
								if(File.Exists(replaytoerase))
									File.Delete(replaytoerase);
								// Init resets menuy to 0, so the old value is restored. It steps
								// back one row when it now points past the shortened list.
								tempmenuy = menuy;
								Init(font, input);
								menuy = tempmenuy;
								if(menuy >= numreplays)
									menuy--;
								if(menuy >= numautoreplays)
									menucamerax = 200;
								Sound.Play("explode2", 0.8f);
							}
							else
							{
								string replaytoerase = replaynames[savedreplaynumber];
								if(File.Exists(replaytoerase))
									File.Delete(replaytoerase);
								Sound.Play("explode2", 0.8f);
								font.EraseStrings(2,0,AppearEffect.StretchVertical,1);
								Main.nextmode = Main.GameMode.MainMenu;
								if(thread != null)
								{
									thread.Abort();
									thread = null;
								}
								Exit();
							}
						}
						else
						{
							// Save Forever or Rename: automatic replays start with blank fields,
							// while saved ones start with their current name and creator. The
							// cursor then moves to row 0 of name entry.
							Sound.Play("menuselect");
							if(menutype == SubMenuType.AutoReplay)
							{
								replayname = "";
								username = "";
							}
							else
							{
								int savedreplaynumber = 0;
								while(replays[savedreplaynumber].order != menuy)
									savedreplaynumber++;
								replayname = replays[savedreplaynumber].replayname;
								username = replays[savedreplaynumber].username;
							}
							submenucursor = 0;
							menutype = SubMenuType.NameEntry;
							DrawMenuString(GetStr(0), font, 0, true, false, AppearEffect.StretchVertical, 10);
							DrawMenuString(GetStr(1), font, 1, false, false, AppearEffect.StretchVertical, 10);
							DrawMenuString(GetStr(2), font, 2, false, false, AppearEffect.StretchVertical, 10);
						}
					}
					else if(submenucursor < 2 && menutype == SubMenuType.NameEntry)
					{
						// Rows 0 and 1 start text entry seeded with the current field value.
						Sound.Play("menuselect");
						enteringstring = true;
						if(submenucursor == 0)
							input.EnterString(replayname);
						else
							input.EnterString(username);
					}
					else if(submenucursor == 2 && menutype == SubMenuType.NameEntry)
					{
						// Save: an empty name is replaced with a generated one. On success the
						// list is rebuilt and the cursor follows the entry named r, or the last
						// entry if none matches.
						string r = replayname;
						string u = username;
						if(r == "")
							r = LevelNameGenerator.Get(font);
						bool success = SaveReplayForever(input, menuy, r, u);
						if(success)
						{
							EraseMenuStrings(font);
							Init(font, input);
							int savedreplaynumber = 0;
							while(savedreplaynumber < replays.Count() - 1 && replays[savedreplaynumber].replayname != r)
								savedreplaynumber++;
							menuy = replays[savedreplaynumber].order;
							if(menuy >= numautoreplays)
								menucamerax = 200;
							Sound.Play("menuselect");
						}
						else
						{
							Sound.Play("error", 1);
						}
					}
				}
			}
			frame++;
		}

		/// <summary>
		/// Builds the text of submenu row i from menutype and the cursor entry. For an automatic
		/// replay, row 0 reads "Automatic Replay" followed by menuy+1, so the first gives
		/// "Automatic Replay 1".
		/// </summary>
		static string GetStr(int i)
		{
			if(isOutdatedReplay && i==2)
			{
				return("Delete Replay");
			}
			string rowtext;
			if(menutype == SubMenuType.AutoReplay)
			{
				rowtext = submenustringleft[i];
				if(i == 0)
					rowtext = "Automatic Replay " + (menuy+1);
			}
			else if(menutype == SubMenuType.SavedReplay)
			{
				rowtext = submenustringright[i];
				if(i == 0)
				{
					int savedreplaynumber = 0;
					while(replays[savedreplaynumber].order != menuy)
						savedreplaynumber++;
					rowtext = replays[savedreplaynumber].replayname;
				}
			}
			else
			{
				rowtext = nameentry[i];
				if(i == 0)
					rowtext = rowtext + replayname;
				if(i == 1)
					rowtext = rowtext + username;
			}
			return rowtext;
		}
		
		/// <summary>
		/// Finds the entry at the cursor and refuses when no entry has that order, or when the
		/// target file exists under a different name. It reads the full replay (false), restores
		/// its score, and writes it under the new name and creator, keeping the recorded date, time
		/// and beaten flag. The old file is deleted only when the name changed. It returns false if
		/// the read fails.
		/// </summary>
		public static bool SaveReplayForever(Input input, int num, string fileName, string userName)
		{
			int i=0;
			while(i<numreplays && replays[i].order != menuy)
				i++;
			if(i == numreplays)
			{
				//error
				return false;
			}
			bool overwritePreviousReplayName = false;
			// Saving under the replay's own current name is a rename to itself, so overwriting
			// that file is allowed.
			if(Font.SafeFilename(fileName) == replays[i].replayname)
				overwritePreviousReplayName = true;
			if(File.Exists(Main.datapath+"\\replays\\"+Font.SafeFilename(fileName)+".replaykitty") && !overwritePreviousReplayName)
			{
				//warning!
				return false;
			}
			Input.LoadReplayError status = input.LoadReplay(replays[i].replayname, false);
			if(status == Input.LoadReplayError.None)
			{
				Scoring.score = input.replayinitializationdata.score;
				input.SaveReplay(new Random2(), new DateTime(replays[i].year, replays[i].month, replays[i].day), replays[i].time, replays[i].beaten, fileName, userName);
				if(!overwritePreviousReplayName)
					File.Delete(Main.datapath+"\\replays\\"+replays[i].replayname+".replaykitty");
				
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Erases slot 1+position in font group 0 and redraws that submenu row. Colours: pink for
		/// text entry and for the title row of replay submenus, white with Flame when active, and
		/// dim blue-grey otherwise. Rows sit 30 px apart around y 300; label rows shift up 10 px
		/// and button rows down 10. For example, row 2 in a replay submenu lands at 300+30+10 =
		/// 340.
		/// </summary>
		static void DrawMenuString(string str, Font font, int position, bool isActive, bool isTextEntry, AppearEffect effect, float letterdelay)
		{
			// The old text fades over 0.5 when the new text animates in, and disappears at once
			// otherwise.
			font.EraseStrings(0, 1+position, effect, letterdelay > 0 ? 0.5f : 0);
			Color color;
			FontEffect fonteffect = FontEffect.None;
			if(isTextEntry)
			{
				color = new Color(255,128,128);
			}
			else
			{
				if(position == 0 && (menutype == SubMenuType.AutoReplay || menutype==SubMenuType.SavedReplay))
				{
					color = new Color(255,128,128);
				}
				else if(isActive)
				{
					color = Color.White;
					fonteffect = FontEffect.Flame;
					if(menutype == SubMenuType.NameEntry && position < 2)
					{
						// An active field still showing only its label gets the cursor character
						// and an underscore.
						if(str == nameentry[position])
							str = (char)127+str+"_";
					}
				}
				else
				{
					color = new Color(80,80,120);
				}
			}
			float pos = 0;
			if(menutype == SubMenuType.AutoReplay || menutype == SubMenuType.SavedReplay)
			{
				if(position < 1)
					pos = -1;
				else
					pos = 1;
			}
			if(menutype == SubMenuType.NameEntry)
			{
				if(position < 2)
					pos = -1;
				else
					pos = 1;
			}
			if(isOutdatedReplay && position == 1)
			{
				// Clearing green and blue tints the Watch row red for an unreadable replay.
				color.G=0;
				color.B=0;
			}
			// Dividing the delay by the length makes the whole string take about letterdelay to
			// appear.
			font.DrawStringCenter(0, 1 + position, str, new Vector2(400,300+(position-1)*30 + pos*10), color, 32, 32, effect, letterdelay/str.Length,fonteffect);
		}
		/// <summary>
		/// Clears font group 0 slots 0-3: the three submenu rows and the slots the warning text
		/// uses.
		/// </summary>
		static void EraseMenuStrings(Font font)
		{
			for(int i=0; i<4; i++)
				font.EraseStrings(0, i, AppearEffect.StretchVertical,1);
		}
		/// <summary>
		/// Draws in layers: column backgrounds, each entry, then font group 2 and the column titles
		/// under textEffect, then the submenu window under windowEffect, and finally font group 0
		/// on top.
		/// </summary>
		public static void Draw(SpriteBatch spriteBatch, Input input, Font font, Effect textEffect, Texture2D textbg, Texture2D happyfunmedal)
		{
			spriteBatch.GraphicsDevice.Textures[1] = textbg;
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
			int top = 0, bottom = 500;
			// The divider's x follows menucamerax, so the purple left and yellowish right panels
			// slide with the selected column.
			int vr = (int)Math.Round(Main.screenwidth/2 + menucamerax);
			spriteBatch.Draw(Main.whitepixel, new Rectangle(0,top,vr,bottom-top), new Color(0.15f,0,0.15f,0.7f));
			spriteBatch.Draw(Main.whitepixel, new Rectangle(vr,top,Main.screenwidth-vr,bottom-top), new Color(0.15f,0.15f,0,0.7f));
			spriteBatch.Draw(Main.whitepixel, new Rectangle(0,top-2,Main.screenwidth,2), new Color(1f,1f,1f,0.5f));
			spriteBatch.Draw(Main.whitepixel, new Rectangle(0,bottom,Main.screenwidth,2), new Color(1f,1f,1f,0.5f));
			spriteBatch.Draw(Main.whitepixel, new Rectangle(vr-1,top,2,bottom-top), new Color(1f,1f,1f,0.5f));
			
			spriteBatch.End();
			for(int i=0; i<replays.Count(); i++)
			{
				replays[i].Draw(spriteBatch, font, textEffect, textbg, happyfunmedal, 0);
			}
			spriteBatch.Begin();
			textEffect.Begin();
			textEffect.CurrentTechnique.Passes[0].Begin();
			font.DrawAllStrings(2);
			//Draw each text for autoreplays
			font.DrawStringOneFrame("Last 10 Games", new Vector2(menucamerax - 150+5,Main.screenheight/2+130+5), new Color(0,0,0,200), 64, 64, MathHelper.ToRadians(-90));
			font.DrawStringOneFrame("Last 10 Games", new Vector2(menucamerax - 150,Main.screenheight/2+130), Color.White, 64, 64, MathHelper.ToRadians(-90));
			
			//Draw each text for savedreplays
			font.DrawStringOneFrame("Saved Replays", new Vector2(menucamerax + Main.screenwidth + 150 - 64+5,Main.screenheight/2+110+5), new Color(0,0,0,200), 64, 64, MathHelper.ToRadians(-90));
			font.DrawStringOneFrame("Saved Replays", new Vector2(menucamerax + Main.screenwidth + 150 - 64,Main.screenheight/2+110), Color.White, 64, 64, MathHelper.ToRadians(-90));
			
			textEffect.CurrentTechnique.Passes[0].End();
			textEffect.End();
			spriteBatch.End();
			
			if(submenupercent > 0.05f)
			{
				int offsetx = 0;
				// At submenupercent 0.5 the window is offset 400 px and is 32 px half-height. It
				// slides in from the left for the automatic column and from the right for the
				// saved column.
				offsetx = (int)Math.Round(800*(1-submenupercent));
				if(menuy < numautoreplays) offsetx = -offsetx;
				int w = 450, h = (int)Math.Round(64*submenupercent);
				spriteBatch.GraphicsDevice.Textures[1] = Main.transition;
				spriteBatch.GraphicsDevice.Textures[2] = Main.clouds;
				Main.windowEffect.Parameters["texturescroll"].SetValue(frame/200f);
				Main.windowEffect.Parameters["ystretch"].SetValue(3);
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
				Main.windowEffect.Begin();
				Main.windowEffect.CurrentTechnique.Passes[0].Begin();
				spriteBatch.Draw(Main.whitepixel,new Rectangle(Main.screenwidth/2-w+offsetx,Main.screenheight/2-h-4,w*2,4),null,new Color(0,0,0,255),0,Vector2.Zero,SpriteEffects.None,0);
				spriteBatch.Draw(Main.whitepixel,new Rectangle(Main.screenwidth/2-w+offsetx,Main.screenheight/2+h,w*2,4),null,new Color(0,0,0,255),0,Vector2.Zero,SpriteEffects.None,0);
				// Tinted orange for the saved column and purple for the automatic one. The 4 px
				// black bars above and below frame it.
				spriteBatch.Draw(Main.clouds2,new Rectangle(Main.screenwidth/2-w+offsetx,Main.screenheight/2-h,w*2,h*2),null,menuy >= numautoreplays ? new Color((byte)(255),(byte)(100),(byte)(0),(byte)(255)) : new Color((byte)(128),(byte)(0),(byte)(255),(byte)(255)),0,Vector2.Zero,SpriteEffects.None,0);
				Main.windowEffect.CurrentTechnique.Passes[0].End();
				Main.windowEffect.End();
				spriteBatch.End();
			}
			
			spriteBatch.GraphicsDevice.Textures[1] = textbg;
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
			textEffect.Begin();
			textEffect.CurrentTechnique.Passes[0].Begin();
			
			// Group 0 is drawn last so the submenu rows sit above the window.
			font.DrawAllStrings(0);
			textEffect.CurrentTechnique.Passes[0].End();
			textEffect.End();
			spriteBatch.End();
			spriteBatch.GraphicsDevice.Textures[1] = null;
		}
	}
}
