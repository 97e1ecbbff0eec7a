/*
 * Decides which campaign missions are open on normal and hard difficulty, using per-character
 * beaten flags, achievements and endless scores. It also builds hiscore IDs and save records for
 * level files, draws some menu text, and handles the per-frame input of the level-resize and
 * water-level editors. The lock checks build on one another: IsHardLocked falls back to IsLocked,
 * and both read the shared static levels and beaten arrays through IsLevel and IsRequired. IsExtra
 * caches firstextramission the first time it is called. In the resize editor, LevelResizingInit
 * must run first; LevelResizingInput then runs each frame and calls LevelResizingEnd once its exit
 * counter reaches 5.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;
using System.Threading;
using System.Windows.Forms;

namespace kitty
{
	public partial class Main:Game
	{
		/// <summary>
		/// The built-in page test comes first, so any page at or past missionmenunumbuiltinpages is
		/// green even if it is also below missionmenunumindexpages. Index pages are black and the
		/// rest are blue, all at 0.7 alpha.
		/// </summary>
		public Color GetPageBgColor(int page)
		{
			if(page>=missionmenunumbuiltinpages){
				return new Color(0,0.1f,0,0.7f);
			}else if(page<missionmenunumindexpages){
				return new Color(0,0,0,0.7f);
			}else{
				return new Color(0,0,0.1f,0.7f);
			}
		}
		/// <summary>
		/// Character 1 gets a copy of levelssavant and any other value gets levelsboki, so callers
		/// can change the returned array without touching the shared list.
		/// </summary>
		public static string[] CreateLevelList(int character)
		{
			string[] l;
			if(character==1){
				l=(string[])(levelssavant.Clone());
			}else{
				l=(string[])(levelsboki.Clone());
			}
			return l;
		}
		/// <summary>
		/// Checks run in priority order, and the first one that matches decides the result.
		/// Character 1 reads the "s" beaten arrays and any other value reads the "b" arrays, except
		/// in the required-mission loop, which only handles 0 and 1.
		/// </summary>
		public static bool IsLocked(int missionnum,int character)
		{
			// "/empty" placeholder slots can never be opened.
			if(Main.IsLevel(missionnum,"/empty")){
				return true;
			}
			if(missionnum>levels.Length||missionnum<0){ //in editor or a custom level
				return false;
			}

			//Levels specifically requiring Extra World
			if(Main.IsLevel(missionnum,"DevilsMachine")){
				return !Achievements.HasAchievement("fallen");
			}
			if(Main.IsLevel(missionnum,"OceanofDarkness")||Main.IsLevel(missionnum,"PathofSorrow")||Main.IsLevel(missionnum,"DemonsCastle")||Main.IsLevel(missionnum,"RedMirage")||Main.IsLevel(missionnum,"exgal")||Main.IsLevel(missionnum,"Combine2")){
				if(!Achievements.HasAchievement("fallen")){
					return true;
				}else{
					// Once "fallen" is held, the mission is locked unless the selected character's
					// beaten flag at missionnum-2 is set.
					return !(character!=1 && Main.levelsbeatenb[missionnum-2]) && !(character==1 && Main.levelsbeatens[missionnum-2]);
				}
			}

			//Previous level beaten
			if(missionnum>0){
				// A set flag at missionnum-1 unlocks the mission at once, before the achievement
				// and required-mission checks below.
				if((character!=1 && levelsbeatenb[missionnum-1])
				|| (character==1 && levelsbeatens[missionnum-1])){
					return false;
				}
			}

			if(Main.IsLevel(missionnum,"WhenSavantGetsBored")){
				return !Achievements.HasAchievement("savantclear");
			}
			if(Main.IsLevel(missionnum,"superpopper")){
				return !Achievements.HasAchievement("bokiclear");
			}

			if(Main.NoNormalMode(missionnum,character)){
				return Main.IsHardLocked(missionnum,character);
			}

			// Scans from missionnum-2 down to 1, since IsRequired is false for index 0. A single
			// unbeaten required mission (counting cheat clears) locks everything after it.
			for(int i=missionnum-2;i>=0;i--){
				if(Main.IsRequired(i)){
					if((character==0&&!levelsbeatencheatsb[i])||(character==1&&!levelsbeatencheatss[i])){
						return true;
					}
				}
			}
			// Each mission before this one counts as a free step if it was cleared with cheats or
			// on hard, or if it is a blank, "/"-prefixed or "empty" entry in levelsboki. The
			// mission opens only when the player is at most five missions past that count. For
			// example, at missionnum 12 with 4 clears and 1 blank the count is 5, and 12>10 means
			// locked; missionnum 10 would be open.
			int nonroommissions=0;
			for(int i=missionnum-1;i>=0;i--){
				if((character!=1&&(Main.levelsbeatencheatsb[i]||Main.levelsbeatenhardb[i]))
				|| (character==1&&(Main.levelsbeatencheatss[i]||Main.levelsbeatenhards[i]))){
					nonroommissions++;
				}
			}
			for(int i=0;i<missionnum;i++){
				if(Main.levelsboki[i].Length==0||Main.levelsboki[i][0]=='/'||Main.levelsboki[i]=="empty"){
					nonroommissions++;
				}
			}
			return missionnum>nonroommissions+5;
		}
		/// <summary>
		/// Hard mode adds its own gates on top of normal mode, and the final fallback also requires
		/// the normal lock to be open.
		/// </summary>
		public static bool IsHardLocked(int missionnum,int character)
		{
			if(Main.NoHardMode(missionnum,character)){
				return true;
			}
			if(missionnum>levels.Length||missionnum<0){
				return false;
			}

			//Levels specifically requiring Extra World
			if(Main.IsLevel(missionnum,"DevilsMachine")){
				// Extra World hard levels depend on the combined Final Challenge conditions in
				// ExtraHardUnlocked, not on a single achievement.
				return !Main.ExtraHardUnlocked();
			}
			if(Main.IsLevel(missionnum,"OceanofDarkness")||Main.IsLevel(missionnum,"PathofSorrow")||Main.IsLevel(missionnum,"DemonsCastle")||Main.IsLevel(missionnum,"RedMirage")||Main.IsLevel(missionnum,"exgal")||Main.IsLevel(missionnum,"Combine2")){
				if(!Main.ExtraHardUnlocked()){
					return true;
				}else{
					return !(character!=1 && Main.levelsbeatenhardb[missionnum-2]) && !(character==1 && Main.levelsbeatenhards[missionnum-2]);
				}
			}

			// When a minimum number of hard clears applies, the mission needs that many hard
			// clears plus the selected character's flag at missionnum-1. Otherwise it stays
			// locked, and the checks further down are skipped.
			if(missionnum<=Main.levels.Length && Main.GetRequiredNumberOfBeatenHardMissions(missionnum,character)>0){
				if(Main.GetNumLevelsBeatenHard(character)>=Main.GetRequiredNumberOfBeatenHardMissions(missionnum,character)){
					if(((character!=1 && levelsbeatenb[missionnum-1])
					|| (character==1 && levelsbeatens[missionnum-1]))){
						return false;
					}
				}
				return true;
			}
			// Unlike the checks above, this flag accepts either character's normal clear at
			// missionnum-1.
			bool killerbeat=false;
			if(Main.levelsbeatenb[missionnum-1]){
				killerbeat=true;
			}
			if(Main.levelsbeatens[missionnum-1]){
				killerbeat=true;
			}
			return Main.IsLocked(missionnum,character)||(missionnum<=Main.levels.Length && !killerbeat);
		}
		/// <summary>
		/// Returns how many hard clears a mission needs: the number of real (non-placeholder)
		/// entries before it, minus 10. For example, missionnum 20 with 2 blank or "/" entries
		/// before it gives 18-10=8. Any result of zero or less means no requirement.
		/// </summary>
		public static int GetRequiredNumberOfBeatenHardMissions(int missionnum,int character)
		{
			if(missionnum>levels.Length||!(missionnum>0)){ //in editor or a custom level
				return 0;
			}
			int nonroommissions=missionnum;
			for(int i=missionnum-1;i>=0;i--){
				if(Main.levelsboki[i].Length==0 || Main.levelsboki[i][0]=='/' || Main.levelsboki[i]=="empty"){
					nonroommissions--;
				}
			}
			return nonroommissions-10;
		}
		/// <summary>
		/// Index 0 and anything outside levels is never required; otherwise an empty entry or a
		/// name starting with '*' marks a required mission.
		/// </summary>
		public static bool IsRequired(int missionnum)
		{
			if(missionnum<=0||missionnum>=Main.levels.Length){
				return false;
			}
			return Main.levels[missionnum].Length==0 || Main.levels[missionnum][0]=='*';
		}
		/// <summary>
		/// A negative firstextramission means the index has not been computed yet; once set, it is
		/// reused on every later call.
		/// </summary>
		public static bool IsExtra(int missionnum)
		{
			if(Main.firstextramission<0){ //calculate Extra index on first use
				Main.firstextramission=0;
				// Stops at the first mission whose number string, taken for firstextramission+1,
				// starts with "extra" in any letter case, or at levels.Length.
				while(Main.GetLevelNumString(Main.firstextramission+1,false).Substring(0,5).ToLower()!="extra"&&Main.firstextramission<Main.levels.Length){
					Main.firstextramission++;
				}
			}
			// Every mission from the cached index to the end of levels counts as Extra.
			if(missionnum>=Main.firstextramission&&missionnum<Main.levels.Length){
				return true;
			}
			return false;
		}
		public static bool ExtraHardUnlocked() //if this logic changes, also update ExtraHardUnlockString(bool unlocked)
		{
			// The Savant character never unlocks this; every check below uses character 0.
			if(Main.currentCharacter==1){
				return false;
			}
			int character=0;

			if(character==0 && !Main.IsBeaten("exgal")){
				return false;
			}
			if(character==1 && !Main.IsBeaten("Combine2")){
				return false;
			}
			if(!Achievements.HasAchievement("fallen")){
				return false;
			}
			if(Main.GetNumLevelsBeatenHard(character)<90){
				return false;
			}
			// All three score conditions take the better of the two characters' records, so a high
			// score by either one counts.
			if(Scoring.highestwavenormal<Main.GetEndlessLoopPoint()){
				return false;
			}
			long endless=0;
			if(Scoring.endlesshighscorenormalboki>Scoring.endlesshighscorenormalsavant){
				endless=Scoring.endlesshighscorenormalboki;
			}else{
				endless=Scoring.endlesshighscorenormalsavant;
			}
			long pandemonium=0;
			if(Scoring.endlesshighscorerandomboki>Scoring.endlesshighscorerandomsavant){
				pandemonium=Scoring.endlesshighscorerandomboki;
			}else{
				pandemonium=Scoring.endlesshighscorerandomsavant;
			}
			if(endless<150000){
				return false;
			}
			if(pandemonium<50000){
				return false;
			}
			return true;
		}
		/// <summary>
		/// Adds a "The Final Challenge" entry to menumessages instead of returning text. When the
		/// content is still locked, the message lists each requirement prefixed with "{" if met or
		/// "-" if not. The checks mirror ExtraHardUnlocked.
		/// </summary>
		public static void ExtraHardUnlockString(bool unlocked)
		{
			int character=0;
			long endless=0;
			if(Scoring.endlesshighscorenormalboki>Scoring.endlesshighscorenormalsavant){
				endless=Scoring.endlesshighscorenormalboki;
			}else{
				endless=Scoring.endlesshighscorenormalsavant;
			}
			long pandemonium=0;
			if(Scoring.endlesshighscorerandomboki>Scoring.endlesshighscorerandomsavant){
				pandemonium=Scoring.endlesshighscorerandomboki;
			}else{
				pandemonium=Scoring.endlesshighscorerandomsavant;
			}
			string extrabeaten;
			if(character==0){
				extrabeaten=Main.IsBeaten("exgal")?"{":"-";
			}else{
				extrabeaten=Main.IsBeaten("Combine2")?"{":"-";
			}
			string text;
			if(unlocked){
				text="After countless trials and obstacles, the path to victory is in view at last. Ascend skyward and begin your final test! `` ";
			}else{
				text="If you wish to open the most difficult levels, then prove yourself!`` ";
			}
			if(!unlocked){
				// The wave shown is one below GetEndlessLoopPoint, because the check passes when
				// highestwavenormal reaches the loop point.
				text+=extrabeaten+" Beat the Extra World`"
				+(Main.GetNumLevelsBeatenHard(character)>=90?"{":"-")+" Beat 90 Missions on Hard`"
				+(Scoring.highestwavenormal>=Main.GetEndlessLoopPoint()?"{":"-")+" Beat Wave "+(Main.GetEndlessLoopPoint()-1)+" in Endless`"
				+(endless>=150000?"{":"-")+" Get 150,000 points in Endless`"
				+(pandemonium>=50000?"{":"-")+" Get 50,000 points in Pandemonium";
			}
			Main.menumessages.Add(new Main.MenuMessage("The Final Challenge",text,"icon-exalted",new Rectangle(0,0,128,181),new Color((byte)80,(byte)80,(byte)40),new Color((byte)50,(byte)50,(byte)50),0));
		}
		/// <summary>
		/// Walks back from the mission before the first Extra one to the nearest "*superrobots" or
		/// "*arikan" entry, and returns the index just after it.
		/// </summary>
		public static int GetLastMarathonMission()
		{
			Main.IsExtra(0); //makes sure the Extra index is calculated
			int last=Main.firstextramission-1;
			while(Main.levels[last]!="*superrobots"&&Main.levels[last]!="*arikan"){
				last--;
			}
			return last+1;
		}
		/// <summary>
		/// id -1 is the header line, and 0 and 1 are the No/Yes options, which read Dialogue on/off
		/// in marathon mode. In marathon mode the header text is empty.
		/// </summary>
		public void DrawConfirmationText(int id,bool selected)
		{
			string text="";
			Color c=Color.Black;
			int size=35;
			if(id==-1){
				if(creatingpack){
					text="Cancel pack?";
					c=new Color((byte)255,(byte)180,(byte)255);
				}else if(marathonmode){
					text="";
				}else{
					text=Main.selectmode<0?"Delete Level?":"Copy Level?";
				}
				// Outside pack creation, the header is red for delete (negative selectmode) and
				// blue for copy; this overrides the black default.
				if(!creatingpack){
					c=Main.selectmode<0?new Color((byte)255,(byte)110,(byte)110):new Color((byte)110,(byte)110,(byte)255);
				}
				size=43;
			}else if(id==0&&marathonmode){
				text="Dialogue on";
			}else if(id==1&&marathonmode){
				text="Dialogue off";
			}else if(id==0){
				text="No";
			}else{
				text="Yes";
			}
			FontEffect style=FontEffect.None;
			// Option lines ignore the header colors: white when selected, grey-blue otherwise.
			if(id>=0){
				c=selected?new Color((byte)255,(byte)255,(byte)255):new Color((byte)100,(byte)120,(byte)140);
			}
			if(selected){
				font.EraseStrings(2,1,AppearEffect.StretchVertical,0);
				style=FontEffect.Flame;
			}
			if(marathonmode){
				// Marathon spacing puts the rows at (id-0.5)*60 from the centre: header -90,
				// options -30 and +30. Otherwise rows are id*40 apart: header -40, No at the
				// centre, Yes at +40.
				font.DrawStringCenter(2,selected?1:0,text,new Vector2(Main.screenwidth/2,Main.screenheight/2+(id-0.5f)*60),c,size,size,AppearEffect.StretchVertical,1,style);
			}else{
				font.DrawStringCenter(2,selected?1:0,text,new Vector2(Main.screenwidth/2,Main.screenheight/2+id*40),c,size,size,AppearEffect.StretchVertical,1,style);
			}
		}

		public static bool NoHardMode(int mission,int character)
		{
			// Savant has no hard mode in the first bonus world, and the two named levels never
			// have one.
			if(character==1 && GetWorldNum(mission,true)==firstbonusworld){
				return true;
			}
			return IsLevel(mission,"WhenSavantGetsBored")||IsLevel(mission,"superpopper");
		}
		public static bool NoNormalMode(int mission,int character)
		{
			return false;
		}
		/// <summary>
		/// Returns true only when saving with cheats is off, the mission is in range and not yet
		/// beaten by the current character on this difficulty, and it is exgal or Combine2.
		/// </summary>
		public static bool NoCheatsAllowed(int mission,bool hardmode)
		{
			if(Cheats.AllowSave()){
				return false;
			}
			if(mission<=0||mission>Main.levels.Length){
				return false;
			}
			if(currentCharacter==0 && !hardmode && levelsbeatenb[mission-1]){
				return false;
			}
			if(currentCharacter==1 && !hardmode && levelsbeatens[mission-1]){
				return false;
			}
			if(currentCharacter==0 && hardmode && levelsbeatenhardb[mission-1]){
				return false;
			}
			if(currentCharacter==1 && hardmode && levelsbeatenhards[mission-1]){
				return false;
			}
			if(Main.IsLevel(mission,"exgal") || Main.IsLevel(mission,"Combine2")){
				return true;
			}
			return false;
		}

		//Get the level ID (string) for hiscores
		public static string GetLevelID(string path,bool appendname)
		{
			// This method only ever sets customlevel to true and never clears it, so a campaign
			// result depends on the flag's earlier value.
			if(path.Length>0 && path[0]=='\\')
				customlevel=true;
			// Paths too short to hold a four-character extension return an empty ID.
			if(path.Length<4)
				return "";
			string id=path;
			//extract file name from path
			int split=0;
			for(int i=id.Length-1;i>=0;i--){
				if(id[i]=='\\'||id[i]=='/'){
					split=i;
					break;
				}
			}
			// Keeps only the part after the last '/' or '\\', then removes the last four
			// characters as the extension.
			id=id.Remove(0,split+1);
			//remove extension
			id=id.Remove(id.Length-4,4);
			//if campaign level (first character not '\\')
			if(!customlevel){
				//combine with '/' for uniqueness across levels having the same file name but in different directories
				id="/"+id;
				// Removing a trailing "hard" gives the hard and normal files of a level the same
				// ID; "/forest" plus its level name is one example.
				if(id.Length>4 && id.Substring(id.Length-4)=="hard"){
					id=id.Remove(id.Length-4,4);
				}
				if(appendname){
					id+=Main.ReadTextFile(path,"NA",""); //add level name
				}
			}else{
				//never assigned by player, constructed at runtime instead
				string cr=Main.ReadTextFile(path,"ID","");
				if(cr==""){
					try{
						string nopathname=path;
						if(nopathname[0]=='\\'){ //relative path
							nopathname=nopathname.Substring(1);
						}
		      			string tick=System.IO.File.GetCreationTimeUtc(nopathname).Ticks.ToString(); //record creation UTC date, time zone can only change at most once per year, and those bugs can be dealt with if they occur
		      			while(tick.Length>16){ //fix date bug
		      				tick=tick.Substring(1);
		      			}
		      			cr=tick;
					}catch(Exception){
					}
				}
				id+=cr;
			}
			return id;
		}
		/// <summary>
		/// Savant records get a "/savant" suffix so they stay separate from Boki's records in
		/// levelsaves.
		/// </summary>
		public Main.LevelSaveData FindLevelData(string path,string id,bool AddIfNotFound,int character)
		{
			if(character==1){
				id+="/savant"; //actual level name may collide with the other "levelsaves" records
			}

			//load targeted scores from each level file
			targetscore=Convert.ToInt32(Main.ReadTextFile(path,"TSC","0"));
			targettime=Convert.ToInt32(Main.ReadTextFile(path,"TTI","0"));
			targetdamage=Convert.ToInt32(Main.ReadTextFile(path,"TDA","0"));

			// An empty id gets a zeroed record with no targets, and nothing is added to
			// levelsaves.
			if(id==""){
				return new Main.LevelSaveData(id,0,0,0,new Timer(),new Timer(),new Timer(),0,0,0,0,-1,-1,false);
			}
			if(levelsaves.ContainsKey(id)){
				// The stored record is refreshed with the current file targets, so edits to the
				// level file replace any target values stored in the save.
				Main.LevelSaveData save=levelsaves[id];
				save.targetscore=targetscore;
				save.targettime=new Timer(targettime,0);
				save.targetdamage=targetdamage;
				return save;
			}else{
				// Unknown ids get a new record carrying the file targets; AddIfNotFound is passed
				// to the constructor to decide whether it is kept.
				return new Main.LevelSaveData(id,0,0,targetscore,new Timer(),new Timer(),new Timer(targettime,0),0,0,0,0,-1,-1,AddIfNotFound){targetdamage=targetdamage};
			}
		}
		public void RandomizeRandomName()
		{
			string[] pandemoniumtitles=new string[]{"Pandemonium","  Hodgepodge Mode","Topsy-Turvy","  Randomized Name","Chaos Mode","Surprise!","Max Entropy"," Pandora's Box","Disorder"," Total Bedlam","Unruly Mode","Maelstrom","Disarray","Untidy Mode","  Discombobulator","  Gobbledygook","  Total Randomness","Random","Crazytown"};
			// Before wave 10 in random mode the first title is always used; afterwards any of the
			// titles, including the first, can be picked.
			if(Scoring.highestwaverandom<10){
				randomizedname=pandemoniumtitles[0];
			}else{
				randomizedname=pandemoniumtitles[rand.Next(0,pandemoniumtitles.Length)];
			}
		}

		//LEVEL RESIZING
		public void LevelResizingInit()
		{
			// The selection starts as the whole current play area, and the corner cursor starts at
			// the bottom-right.
			levelresizing=true;
			levelwidth=Main.playwidth;
			levelheight=Main.playheight;
			levelresizingexit=0;
			levelmove=Microsoft.Xna.Framework.Vector2.Zero;
			leveltopleft=Microsoft.Xna.Framework.Vector2.Zero;
			levelbottomright=new Microsoft.Xna.Framework.Vector2(levelwidth,levelheight);
			levelresizecursorx=1;
			levelresizecursory=1;
			disableinputtime=5; //avoid clicking cursor
		}
		public void WaterSettingInit()
		{
			levelresizingexit=0;
			// The water editor reuses levelresizecursory and the resize bounds, so its drawing can
			// share the resize layout.
			levelresizecursory=(int)(Main.waterlevel);
			waterlevelsetting=true;
			levelwidth=Main.playwidth;
			levelheight=Main.playheight;
			leveltopleft=Microsoft.Xna.Framework.Vector2.Zero;
			levelbottomright=new Microsoft.Xna.Framework.Vector2(levelwidth,levelheight);
			levelmove=Microsoft.Xna.Framework.Vector2.Zero;
			disableinputtime=5; //avoid clicking cursor
			movetime=0;
		}
		/// <summary>
		/// Selection coordinates are in level units, clamped to 0..2048, and the box never shrinks
		/// below 800 by 600. The method works in three states: a corner is grabbed and moving, no
		/// corner is grabbed and input picks a corner or button, or the exit countdown is running.
		/// </summary>
		public void LevelResizingInput()
		{
			if(levelresizingexit==0){
				if(levelresizegrab){
					int s=Main.screenheight-20;
					// correct is 16 times the screen pixels per level unit. For example,
					// screenheight 620 gives 600/2048*16, about 4.69, so a 10 px mouse move
					// becomes 46 unit steps.
					float correct=s/2048f;
					correct*=16;
					Microsoft.Xna.Framework.Vector2 prev=leveltopleft+levelbottomright;
					// The keyboard step grows with movetime, which is capped at 300, so it rises
					// from 5 to at most 42 units per frame.
					int amt=5+movetime/8;
					//smooth scrolling
					if(!input.mouseactive||levelresizeinputframe){
						if(input.Right()==input.hold||input.mouseactive){
							if(input.mouseactive){
								if(input.mousemove.X>0){
									amt=(int)(input.mousemove.X*correct);
								}else{
									amt=0;
								}
							}
							for(int i=0;i<amt;i++){
								//expand or shrink
								if(levelresizecursorx>0){
									levelbottomright.X++;
								}else if(levelresizecursorx<0&&levelbottomright.X-leveltopleft.X>800){
									leveltopleft.X++;
								}
								//scroll
								if(levelbottomright.X>2048){
									levelbottomright.X=2048;
									if(leveltopleft.X>0){ //prevent lockup when stretched fully to right
										levelmove.X--;
										leveltopleft.X--;
									}
								}
							}
						}
						if(input.Left()==input.hold||input.mouseactive){
							if(input.mouseactive){
								if(input.mousemove.X<0){
									amt=-(int)(input.mousemove.X*correct);
								}else{
									amt=0;
								}
							}
							for(int i=0;i<amt;i++){
								//expand or shrink
								if(levelresizecursorx>0&&levelbottomright.X-leveltopleft.X>800){
									levelbottomright.X--;
								}else if(levelresizecursorx<0){
									leveltopleft.X--;
								}
								//scroll
								if(leveltopleft.X<0){
									leveltopleft.X=0;
									if(levelbottomright.X<2048){ //prevent lockup when stretched fully to left
										levelmove.X++;
										levelbottomright.X++;
									}
								}
							}
						}
						if(input.Down()==input.hold||input.mouseactive){
							if(input.mouseactive){
								if(input.mousemove.Y>0){
									amt=(int)(input.mousemove.Y*correct);
								}else{
									amt=0;
								}
							}
							for(int i=0;i<amt;i++){
								//expand or shrink
								if(levelresizecursory>0){
									levelbottomright.Y++;
								}else if(levelresizecursory<0&&levelbottomright.Y-leveltopleft.Y>600){
									leveltopleft.Y++;
								}
								//scroll
								if(levelbottomright.Y>2048){
									levelbottomright.Y=2048;
									if(leveltopleft.Y>0){ //prevent lockup when stretched fully downwards
										levelmove.Y--;
										leveltopleft.Y--;
									}
								}
							}
						}
						if(input.Up()==input.hold||input.mouseactive){
							if(input.mouseactive){
								if(input.mousemove.Y<0){
									amt=-(int)(input.mousemove.Y*correct);
								}else{
									amt=0;
								}
							}
							for(int i=0;i<amt;i++){
								//expand or shrink
								if(levelresizecursory>0&&levelbottomright.Y-leveltopleft.Y>600){
									levelbottomright.Y--;
								}else if(levelresizecursory<0){
									leveltopleft.Y--;
								}
								//scroll
								if(leveltopleft.Y<0){
									leveltopleft.Y=0;
									if(levelbottomright.Y<2048){ //prevent lockup when stretched fully upwards
										levelmove.Y++;
										levelbottomright.Y++;
									}
								}
							}
						}
					}


					// The clamps run after all four directions so that no edge can leave 0..2048,
					// whatever the step order.
					leveltopleft.X=MathHelper.Clamp(leveltopleft.X,0,2048);
					leveltopleft.Y=MathHelper.Clamp(leveltopleft.Y,0,2048);
					levelbottomright.X=MathHelper.Clamp(levelbottomright.X,0,2048);
					levelbottomright.Y=MathHelper.Clamp(levelbottomright.Y,0,2048);

					//cursor increases speed over time
					if(prev!=leveltopleft+levelbottomright){
						if(movetime<300){
							movetime++;
						}
					}else{
						movetime=0;
					}

					if(levelresizeinputframe){
						//glide smoothly instead of snapping; mouse is assumed to be the device with four-way smooth scrolling (except when using a mouse wheel)
						SetMousePos();
					}
					levelresizeinputframe=!levelresizeinputframe;

					// A grab ends on Back, on Select, or when the left mouse button is no longer
					// held.
					if(input.Back()==input.push||input.Select()==input.push||input.mouseactive&&input.LeftClick(this)!=input.hold){
						levelresizegrab=false;
					}
				}else{
					// Arrow presses choose which corner to drag: positive values mean the right or
					// bottom edge, negative values the left or top edge.
					if(input.Right()==input.push&&levelresizecursorx<1){
						levelresizecursorx=1;
					}
					if(input.Left()==input.push&&levelresizecursorx>-1){
						levelresizecursorx=-1;
					}
					if(input.Down()==input.push&&levelresizecursory<1){
						levelresizecursory=1;
					}
					if(input.Up()==input.push&&levelresizecursory>-1){
						levelresizecursory=-1;
					}
					int s=Main.screenheight-20;
					float correct=s/2048f;
					levelresizegrabbable=false;
					if(input.mouseactive){
						// Hovering within 70 px of a corner selects it and allows a mouse grab.
						// When corners overlap, the later check wins.
						Microsoft.Xna.Framework.Vector2 mpos=new Microsoft.Xna.Framework.Vector2(input.MouseX(),input.MouseY());
						mpos.X-=10;
						mpos.Y-=10; //offset to play area, assumes width==height and border is 10px large
						int d=70; //regardless of scale of level, 70px means a lot on a 600px tall screen
						if(DistanceSq(mpos,leveltopleft*correct)<d*d){
							levelresizecursorx=-1;
							levelresizecursory=-1;
							levelresizegrabbable=true;
						}
						if(DistanceSq(mpos,levelbottomright*correct)<d*d){
							levelresizecursorx=1;
							levelresizecursory=1;
							levelresizegrabbable=true;
						}
						if(DistanceSq(mpos,new Microsoft.Xna.Framework.Vector2(leveltopleft.X,levelbottomright.Y)*correct)<d*d){
							levelresizecursorx=-1;
							levelresizecursory=1;
							levelresizegrabbable=true;
						}
						if(DistanceSq(mpos,new Microsoft.Xna.Framework.Vector2(levelbottomright.X,leveltopleft.Y)*correct)<d*d){
							levelresizecursorx=1;
							levelresizecursory=-1;
							levelresizegrabbable=true;
						}
					}
					if(input.Select()==input.push||(input.LeftClick(this)==input.push&&levelresizegrabbable)){
						levelresizeinputframe=false; //allow grab to immediately follow select to avoid input lag
						levelresizegrab=true;
						if(input.mouseactive){
							SetMousePos();
						}
					}


					// Clicks only count after disableinputtime has run out, so the click that
					// opened the editor doesn't press a button.
					if(input.LeftClick(this)==input.push&&input.mouseactive && disableinputtime==0){
						if(levelresizeconfirm.Contains(input.MouseX(),input.MouseY())){
							levelresizingexit=1;
						}
						if(levelresizeback.Contains(input.MouseX(),input.MouseY())){
							levelresizing=false;
							ClearPixelTrails();
						}
					}
					if(input.Back()==input.push){
						levelresizing=false;
						ClearPixelTrails();
					}
					if(input.Grab()==input.push){
						levelresizingexit=1;
					}
				}
			}else{
				// During exit, input is ignored and the counter steps once per frame; on the fifth
				// frame the resize is applied.
				levelresizingexit++;
				if(levelresizingexit==5){
					LevelResizingEnd();
				}
			}

			if(disableinputtime>0){
				disableinputtime--;
			}
		}

		public void WaterLevelSettingInput()
		{

			// Unlike the resize step, this step is not capped: it grows by one level unit every 5
			// frames held. Up lowers the waterlevel value.
			float amt=5+movetime/5f;
			if(input.Up()==input.hold){
				Main.waterlevel-=(int)amt;
				movetime++;
			}else if(input.Down()==input.hold){
				Main.waterlevel+=(int)amt;
				movetime++;
			}else{
				movetime=0;
			}

			// A held click inside the play area, padded by 10 px sideways and 50 px vertically,
			// sets the level by the click's height. For example, with bounds height 600, mouse Y
			// 310 gives 0.5 times playheight. While input is disabled, holding the button keeps
			// resetting the delay to 3.
			if(input.LeftClick(this)!=0&&input.mouseactive){
				if(disableinputtime==0){
					var bounds=new Rectangle(10,10,(int)(levelbottomright.X*(Main.screenheight-20)/2048f),(int)(levelbottomright.Y*(Main.screenheight-20)/2048f));
					var expanded=bounds;
					expanded.Inflate(10,50);
					if(expanded.Contains(input.MouseX(),input.MouseY())){
						float amount=(input.MouseY()-10)/(float)bounds.Height;
						Main.waterlevel=(int)(amount*Main.playheight);
					}
				}else{
					disableinputtime=3;
				}
			}

			// The padded click area and keyboard steps can overshoot, so waterlevel is kept within
			// 0..playheight here.
			Main.waterlevel=(int)MathHelper.Clamp(Main.waterlevel,0,Main.playheight);

			if(input.Select()==input.push){
				WaterLevelSettingConfirm();
			}
			if(input.Back()==input.push){
				WaterLevelSettingCancel();
			}
			if(input.Grab()==input.push){
				Main.waterIsLava=!Main.waterIsLava;
			}

			// These button clicks don't check disableinputtime, unlike the click handling above.
			if(input.LeftClick(this)==input.push&&input.mouseactive){
				if(levelresizeconfirm.Contains(input.MouseX(),input.MouseY())){
					WaterLevelSettingConfirm();
				}
				if(levelresizeback.Contains(input.MouseX(),input.MouseY())){
					WaterLevelSettingCancel();
				}
				if(levelresizelava.Contains(input.MouseX(),input.MouseY())){
					Main.waterIsLava=!Main.waterIsLava;
				}
			}
			if(disableinputtime>0){
				disableinputtime--;
			}
		}
	}
}
