/*
 * Picks and starts the cutscene that opens a mission attempt, and forwards one results-display
 * call with default arguments. MissionStartCutscenes either plays a scene named by the caller at
 * once or derives one from the mission, player type (Boki or Savant), hard mode, two cheat flags
 * and the death and win counters. This derivation happens outside edit mode and when no checkpoint
 * was loaded. Entering a mission different from lastmission selects an intro, while repeating the
 * same mission selects a hint tied to an exact death count. Cutscene.lastintro is shared state: it
 * is cleared on a new mission, consulted to avoid replaying the last shown scene and to pick the
 * Arikan hint variant, and copied with the scene into the input replay data. The static fields at
 * the end hold the weapon bar and counters this selection reads.
 */
#region Using Statements

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#endregion


namespace kitty
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public partial class Main : Microsoft.Xna.Framework.Game
	{
		
		
		#region Helper Functions
		/// <summary>
		/// The argument is either a scene to play outright or empty to request automatic selection;
		/// within each block every matching if assigns scene in turn, so if several conditions hold
		/// in one call, the last assignment is the one used.
		/// </summary>
		public void MissionStartCutscenes(string scene)
		{
			// A named scene bypasses all gating below: it starts even in edit mode or after a
			// checkpoint load, and neither Cutscene.lastintro nor the replay data is touched.
			if (scene != "")
			{
				Cutscene.StartCutscene(scene);
				return;
			}
			
			
			// In edit mode the method returns with nothing played and no state changed, not even
			// the lastintro reset below.
			if (!editmode)
			{
				// Marathon mode gets cutscenes only when its dialogue options are on.
				if (!marathonmode || marathonmodedialogueoptions)
				{
					// After a checkpoint load no intro or hint is chosen, and the replay data
					// below keeps whatever it held before.
					if (!Checkpoint.loaded)
					{
                        // This flag only chooses the "Replay intro" or "Replay hint" label stored
                        // in lastintro; it does not affect whether the scene plays.
                        bool intro = false;
				        // Clearing lastintro on a new mission limits the repeat check at the end
				        // to scenes shown while retrying this same mission, so an intro plays
				        // again whenever the mission is entered anew.
				        if (mission != lastmission)
					        Cutscene.lastintro = "";
                        // With both cheats on, the only possible scene is the hint at the fifth
                        // death on DefeattheTasbehts; with exactly one of the two on, neither
                        // branch runs, scene stays empty and nothing plays.
                        if (Cheats.Active(Cheat.Yolomo) && Cheats.Active(Cheat.Yinimro) && !editmode)
                        {
                            // Hint
                            if (mission == lastmission && IsLevel(mission, "DefeattheTasbehts") && numtimesdied == 5 && !editmode)
                            {
                                // Although shown on a retry, this scene is labeled as an intro.
                                scene = "FirstLevelCrab";
                                intro = true;
                            }
                        }
                        else if (!Cheats.Active(Cheat.Yolomo) && !Cheats.Active(Cheat.Yinimro))
                        {
                            // Boki (non-hard) intros
                            if (player is Boki && mission != lastmission && !hardmode)
                            {
                                // This block runs only on entering a new mission with Boki outside
                                // hard mode, so a retry never reaches it; levels not listed get no
                                // intro.
                                if (IsLevel(mission, "BunnyJail"))
                                    scene = "BunnyJail";
                                if (IsLevel(mission, "SkiesofSyndomera"))
                                    scene = "SkiesofSyndomera";
                                if (IsLevel(mission, "PenguinVault"))
                                    scene = "PenguinVault";
                                if (IsLevel(mission, "ReactorCore"))
                                    scene = "ReactorCore";
                                if (IsLevel(mission, "PrisonEscape"))
                                    scene = "PrisonEscape";
                                if (IsLevel(mission, "BokisInferno"))
                                    scene = "BokisInferno";
                                if (IsLevel(mission, "CastleMoat"))
                                    scene = "CastleMoat";
                                if (IsLevel(mission, "TrickyDolls"))
                                    scene = "TrickyDolls";
                                if (IsLevel(mission, "AmethystVortex"))
                                    scene = "AmethystVortex";
                                if (IsLevel(mission, "CrystalQuarry"))
                                    scene = "CrystalQuarry";
                                if (IsLevel(mission, "PestControl"))
                                    scene = "PestControl";
                                if (IsLevel(mission, "DandelionGrove"))
                                    scene = "DandelionGrove";
                                if (IsLevel(mission, "KiteraPrime"))
                                    scene = "KiteraPrime";
                                if (IsLevel(mission, "FunwithLightning"))
                                    scene = "FunwithLightning";
                                if (IsLevel(mission, "ScrapyardAssault"))
                                    scene = "ScrapyardAssault";
                                if (IsLevel(mission, "Labyrinth"))
                                    scene = "Labyrinth";
                                if (IsLevel(mission, "GlisteningCavern"))
                                    scene = "GlisteningCavern";
                                if (IsLevel(mission, "MeteoriteMadness"))
                                    scene = "MeteoriteMadness";
                                if (IsLevel(mission, "Penguins101"))
                                    scene = "Penguins101";
                                if (IsLevel(mission, "DefenseGrid"))
                                    scene = "DefenseGrid";
                                if (IsLevel(mission, "WaterTower"))
                                    scene = "WaterTower";
                                if (IsLevel(mission, "AngelCrush"))
                                    scene = "AngelCrush";
                                if (IsLevel(mission, "MechanicalAlley"))
                                    scene = "MechanicalAlley";
                                // WeaponsHangar has two mutually exclusive intros, chosen by
                                // whether the EpicScarf cheat is active.
                                if (IsLevel(mission, "WeaponsHangar") && !Cheats.Active(Cheat.EpicScarf))
                                    scene = "WeaponsHangar";
                                if (IsLevel(mission, "WeaponsHangar") && Cheats.Active(Cheat.EpicScarf))
                                    scene = "WeaponsHangar2";
                                if (IsLevel(mission, "InShiningArmor"))
                                    scene = "InShiningArmor";
                                if (IsLevel(mission, "FreakishExperiment"))
                                    scene = "FreakishExperiment";
                                if (IsLevel(mission, "RemoteLocation"))
                                    scene = "RemoteLocation";
                                if (IsLevel(mission, "CitySkyline"))
                                    scene = "CitySkyline";
                            }


                            // Boki (in hard) intros
                            if (player is Boki && mission != lastmission && hardmode)
                            {
                                // Hard-mode intro names mostly add a Hard suffix, but TheTarClimb
                                // maps to TarClimbHard and exgal to ExgalHard; levels not listed
                                // get no hard-mode intro.
                                if (IsLevel(mission, "Warzone"))
                                    scene = "WarzoneHard";
                                if (IsLevel(mission, "ThermalSmackdown"))
                                    scene = "ThermalSmackdownHard";
                                if (IsLevel(mission, "TheTarClimb"))
                                    scene = "TarClimbHard";
                                if (IsLevel(mission, "ReallyBigRobots"))
                                    scene = "ReallyBigRobotsHard";
                                if (IsLevel(mission, "DANGER"))
                                    scene = "DANGERHard";
                                if (IsLevel(mission, "DevilsMachine"))
                                    scene = "DevilsMachineHard";
                                if (IsLevel(mission, "PathofSorrow"))
                                    scene = "PathofSorrowHard";
                                if (IsLevel(mission, "exgal"))
                                    scene = "ExgalHard";
                                if (IsLevel(mission, "ShadowZone"))
                                    scene = "ShadowZoneHard";
                                if (IsLevel(mission, "WateryDungeon"))
                                    scene = "WateryDungeonHard";
                                if (IsLevel(mission, "AngelCrush"))
                                    scene = "AngelCrushHard";
                                if (IsLevel(mission, "DefenseGrid"))
                                    scene = "DefenseGridHard";
                                if (IsLevel(mission, "WaterTower"))
                                    scene = "WaterTowerHard";
                            }


                            // Savant intros
                            if (player is Savant && mission != lastmission && !hardmode)
                            {
                                // Savant intro names are the level name with an S prefix.
                                if (IsLevel(mission, "ReactorCore"))
                                    scene = "SReactorCore";
                                if (IsLevel(mission, "SkiesofSyndomera"))
                                    scene = "SSkiesofSyndomera";
                                if (IsLevel(mission, "SpaceStation"))
                                    scene = "SSpaceStation";
                                if (IsLevel(mission, "DefenseGrid"))
                                    scene = "SDefenseGrid";
                                if (IsLevel(mission, "DandelionGrove"))
                                    scene = "SDandelionGrove";
                                if (IsLevel(mission, "MechanicalAlley"))
                                    scene = "SMechanicalAlley";
                                if (IsLevel(mission, "WhiteRiftofSeht"))
                                    scene = "SWhiteRiftofSeht";
                                if (IsLevel(mission, "PenguinPopper"))
                                    scene = "SPenguinPopper";
                                if (IsLevel(mission, "DevilsMachine"))
                                    scene = "SDevilsMachine";
                                if (IsLevel(mission, "ClimbtotheTop"))
                                    scene = "SClimbtotheTop";
                                if (IsLevel(mission, "DeforestationDanger"))
                                    scene = "SDeforestationDanger";
                                if (IsLevel(mission, "SqueakyQuadrant"))
                                    scene = "SSqueakyQuadrant";
                                if (IsLevel(mission, "VolcanicIsland"))
                                    scene = "SVolcanicIsland";
                                if (IsLevel(mission, "Penguins101"))
                                    scene = "SPenguins101";
                                if (IsLevel(mission, "TheKonsoobOlympics"))
                                    scene = "STheKonsoobOlympics";
                                if (IsLevel(mission, "EntertheStronghold"))
                                    scene = "SEntertheStronghold";
                                if (IsLevel(mission, "PenguinGolf"))
                                    scene = "SPenguinGolf";
                                if (IsLevel(mission, "BurningCanyon"))
                                    scene = "SBurningCanyon";
                                if (IsLevel(mission, "LayeredDescent"))
                                    scene = "SLayeredDescent";
                                if (IsLevel(mission, "CitySkyline"))
                                    scene = "SCitySkyline";
                            }


                            // Savant intros (hard)
                            if (player is Savant && mission != lastmission && hardmode)
                            {
                                // Savant hard-mode intros carry both the S prefix and the Hard
                                // suffix.
                                if (IsLevel(mission, "ShadowZone"))
                                    scene = "SShadowZoneHard";
                                if (IsLevel(mission, "FracturedSpace"))
                                    scene = "SFracturedSpaceHard";
                                if (IsLevel(mission, "BravetheElements"))
                                   scene = "SBravetheElementsHard";
                                if (IsLevel(mission, "DeforestationDanger"))
                                    scene = "SDeforestationDangerHard";
                                if (IsLevel(mission, "DragonsLair"))
                                    scene = "SDragonsLairHard";
                                if (IsLevel(mission, "BattlementsBrawl"))
                                   scene = "SBattlementsBrawlHard";
                                if (IsLevel(mission, "MoltenMantle"))
                                    scene = "SMoltenMantleHard";
                                if (IsLevel(mission, "DefenseGrid"))
                                    scene = "SDefenseGridHard";
                                if (IsLevel(mission, "MinionHell"))
                                    scene = "SMinionHellHard";
                            }


							// Intro blocks require mission != lastmission and hint blocks require
							// mission == lastmission, so a non-empty scene at this point can only
							// have come from an intro block.
							if (scene != "")
								intro = true;
							
							
							// Boki hints
							if (player is Boki && mission == lastmission)
							{
								// First Level Hint
								if (IsLevel(mission, "DefeattheTasbehts") && numtimesdied == 1)
                                {
									// The first and second deaths on the opening level each get
									// their own scene, and both are labeled as intros rather than
									// hints.
									scene = "BokiDiedInFirstLevel";
                                    intro = true;
                                }
								// First Level Hint(again?)
								if (IsLevel(mission, "DefeattheTasbehts") && numtimesdied == 2)
                                {
									scene = "BokiDiedInFirstLevelAgain";
                                    intro = true;
                                }


								// Hard Mode Hints
								if (IsLevel(mission, "EtherealRealm") && hardmode && numtimesdied == 2)
									scene = "BokiEtherealHint1H";
								// Each hint matches one exact death count, so it is offered only
								// on the attempt after that death, and a retry with any other
								// count passes it by.
								if (IsLevel(mission, "TheTarClimb") && hardmode && numtimesdied == 2)
									scene = "BokiTarClimbHint1H";
								if (IsLevel(mission, "ReactorCore") && hardmode && numtimesdied == 2)
									scene = "BokiReactorCoreHint1H";
								if (IsLevel(mission, "ScrapyardAssault") && hardmode && numtimesdied == 2)
									scene = "BokiScrapyardAssaultHint1H";


								// Hints for all modes
								if (IsLevel(mission, "GuardedRuins") && numtimesdied == 2)
									scene = "BokiGuardedRuinsHint1";
								if (IsLevel(mission, "WeaponsHangar") && numtimesdied == 2)
									scene = "BokiWeaponsHangarHint1";
								if (IsLevel(mission, "ReallyBigRobots") && numtimesdied == 2)
									scene = "BokiReallyBigRobotsHint1";
								// These three hard-mode hints appear after the very first death,
								// earlier than most others.
								if (IsLevel(mission, "DandelionGrove") && numtimesdied == 1 && hardmode)
									scene = "BokiDandelionGroveHint1";
								if (IsLevel(mission, "WateryDungeon") && numtimesdied == 1 && hardmode)
									scene = "BokiWateryDungeonHint1";
								if (IsLevel(mission, "UnleashthePenguin") && numtimesdied == 1 && hardmode)
									scene = "BokiUnleashthePenguinHint1";
								// ExecutionChamber waits for the third death and splits its hint
								// by mode.
								if (IsLevel(mission, "ExecutionChamber") && numtimesdied == 3 && !hardmode)
									scene = "BokiExecutionChamberHint1";
								if (IsLevel(mission, "ExecutionChamber") && numtimesdied == 3 && hardmode)
									scene = "BokiExecutionChamberHint1H";
								if (IsLevel(mission, "TreacherousMaze") && numtimesdied == 2 && hardmode)
									scene = "BokiTreacherousMazeHint1H";
								if (IsLevel(mission, "Combine") && !hardmode && numtimesdied == 2)
									scene = "BokiMagnaExchikkeHint1";
								if (IsLevel(mission, "Combine") && hardmode && numtimesdied == 2)
									scene = "BokiMagnaExchikkeHint1H";
								if (IsLevel(mission, "Bioweapon") && numtimesdied == 2)
									scene = "BokiVaerzetHint1";
								// In hard mode a second hint follows at the fourth death, while
								// the second-death hint above applies in either mode.
								if (IsLevel(mission, "Bioweapon") && hardmode && numtimesdied == 4)
									scene = "BokiVaerzetHint2H";
								if (IsLevel(mission, "MiasmaMonster") && !hardmode && numtimesdied == 2)
									scene = "BokiKumaloHint1";								
								if (IsLevel(mission, "MiasmaMonster") && hardmode && numtimesdied == 2)
									scene = "BokiKumaloHint1H";
								if (IsLevel(mission, "MiasmaMonster") && hardmode && numtimesdied == 4)
									scene = "BokiKumaloHint2H";
								if (IsLevel(mission, "ThermalSmackdown") && numtimesdied == 2)
									scene = "BokiYolomachoHint1";
                                if (IsLevel(mission, "ThermalSmackdown") && hardmode && numtimesdied == 4)
                                    scene = "BokiYolomachoHint2H";
								// In hard mode SteamworkTyrant escalates through three hints at
								// deaths 2, 4 and 6.
								if (IsLevel(mission, "SteamworkTyrant") && !hardmode && numtimesdied == 2)
									scene = "BokiMaszylgHint1";
								if (IsLevel(mission, "SteamworkTyrant") && hardmode && numtimesdied == 2)
                                    scene = "BokiMaszylgHint1H";
								if (IsLevel(mission, "SteamworkTyrant") && hardmode && numtimesdied == 4)
									scene = "BokiMaszylgHint2H";
								if (IsLevel(mission, "SteamworkTyrant") && hardmode && numtimesdied == 6)
									scene = "BokiMaszylgHint3H";
								if (IsLevel(mission, "FreakishExperiment") && !hardmode && numtimesdied == 2)
									scene = "BokiZerynexHint1";
								if (IsLevel(mission, "FreakishExperiment") && hardmode && numtimesdied == 1)
                                    scene = "BokiZerynexHint1H";
								if (IsLevel(mission, "FreakishExperiment") && hardmode && numtimesdied == 4)
									scene = "BokiZerynexHint2H";
								if (IsLevel(mission, "ElectricDeath") && !hardmode && numtimesdied == 2)
									scene = "BokiKrijylHint1";
								if (IsLevel(mission, "ElectricDeath") && hardmode && numtimesdied == 2)
                                    scene = "BokiKrijylHint1H";
								if (IsLevel(mission, "ElectricDeath") && hardmode && numtimesdied == 4)
									scene = "BokiKrijylHint2H";
								if (IsLevel(mission, "InShiningArmor") && numtimesdied == 2 && !hardmode)
									scene = "BokiExchikkaliburHint1";
								if (IsLevel(mission, "InShiningArmor") && numtimesdied == 2 && hardmode)
                                    scene = "BokiExchikkaliburHint1H";
								if (IsLevel(mission, "InShiningArmor") && numtimesdied == 4 && !hardmode)
									scene = "BokiExchikkaliburHint2";
								if (IsLevel(mission, "InShiningArmor") && numtimesdied == 4 && hardmode)
                                    scene = "BokiExchikkaliburHint2H";
								// The control hint needs the first death and a weapon bar display
								// type other than 0 or 2; its name contains ControlHint, which the
								// next two lines search for in lastintro.
								if (IsLevel(mission, "*arikan") && numtimesdied == 1 && weaponbar.displaytype != 0 && weaponbar.displaytype != 2)
									scene = "BokiArikanControlHint";
								// Because lastintro holds only the most recent scene, for example
								// "Replay hint: |BokiArikanControlHint" after the first death, the
								// second death picks the Alt hint when the control hint was shown
								// and the plain hint otherwise.
								if (IsLevel(mission, "*arikan") && numtimesdied == 2 && Cutscene.lastintro.IndexOf("ControlHint") < 0)
									scene = "BokiArikanHint1";
								if (IsLevel(mission, "*arikan") && numtimesdied == 2 && Cutscene.lastintro.IndexOf("ControlHint") >= 0)
                                    scene = "BokiArikanHint1Alt";
								if (IsLevel(mission, "*arikan") && numtimesdied == 4)
									scene = "BokiArikanHint2";
								if (IsLevel(mission, "CosmicDecimator") && !hardmode && numtimesdied == 2)
									scene = "BokiBurstHint1";
								if (IsLevel(mission, "CosmicDecimator") && !hardmode && numtimesdied == 4)
									scene = "BokiBurstHint2";
								if (IsLevel(mission, "CosmicDecimator") && hardmode && numtimesdied == 2)
                                    scene = "BokiBurstHint1H";
								if (IsLevel(mission, "CosmicDecimator") && hardmode && numtimesdied == 4)
									scene = "BokiBurstHint2H";
								if (IsLevel(mission, "*superrobots") && !hardmode && numtimesdied == 1 && !Checkpoint.loaded)
									scene = "BokiVirsHint1";
								if (IsLevel(mission, "*superrobots") && hardmode && numtimesdied == 2 && !Checkpoint.loaded)
									scene = "BokiVirsHint1H";
								if (IsLevel(mission, "*superrobots") && hardmode && numtimesdied == 4 && !Checkpoint.loaded)
									scene = "BokiVirsHint2H";
									
									
								// Hints for both hard and marathon modes
								if (IsLevel(mission, "DevilsMachine") && hardmode && numtimesdied == 2)
									scene = "BokiDevilsMachineHintH";
								if (IsLevel(mission, "OceanofDarkness") && hardmode && numtimesdied == 2)
									scene = "BokiOceanofDarknessHintH";
								if (IsLevel(mission, "DemonsCastle") && hardmode && numtimesdied == 2)
									scene = "BokiVampiresCastleHintH";
								if (IsLevel(mission, "PathofSorrow") && hardmode && numtimesdied == 2)
									scene = "BokiPathofSorrowHintH";
								if (IsLevel(mission, "RedMirage") && hardmode && numtimesdied == 1)
									scene = "BokiRedMirageHintH";
								// In hard mode exgal has three hints, at deaths 2, 4 and 7.
								if (IsLevel(mission, "exgal") && hardmode && numtimesdied == 2)
									scene = "BokiAekrosHint1H";
								if (IsLevel(mission, "exgal") && hardmode && numtimesdied == 4)
									scene = "BokiAekrosHint2H";
								if (IsLevel(mission, "exgal") && hardmode && numtimesdied == 7)
									scene = "BokiAekrosHint3H";
								if (IsLevel(mission, "ShadowZone") && hardmode && numtimesdied == 1)
									scene = "BokiShadowZoneHint1";
								if (IsLevel(mission, "ShadowZone") && hardmode && numtimesdied == 2)
									scene = "BokiShadowZoneHint2";
								if (IsLevel(mission, "SkyGarden") && hardmode && numtimesdied == 2)
									scene = "BokiSkyGardenHint";
								if (IsLevel(mission, "KiteraPrime") && hardmode && numtimesdied == 1)
									scene = "BokiKiteraPrimeHint";

									
								// Hints for Tales of Boki
								if (IsLevel(mission, "PenguinPopper") && numtimesbeaten == 1)
								{
									// This hint keys on numtimesbeaten rather than deaths, so it
									// fires on a retry after the level has been beaten once, and
									// it is labeled as an intro.
									scene = "BokiPenguinPopperRetry";
									intro = true;
								}
							}
							
							
							// Savant hints
							if (player is Savant && mission == lastmission)
							{
								// Hard Mode Hints
								if (IsLevel(mission, "EtherealRealm") && hardmode && numtimesdied == 2)
									scene = "SavantEtherealHint1H";
								// Except for EtherealRealm, these Savant hard-mode hints come at
								// the third death, one later than the matching Boki hints.
								if (IsLevel(mission, "TheTarClimb") && hardmode && numtimesdied == 3)
									scene = "SavantTarClimbHint1H";
								if (IsLevel(mission, "ReactorCore") && hardmode && numtimesdied == 3)
									scene = "SavantReactorCoreHint1H";
								if (IsLevel(mission, "ScrapyardAssault") && hardmode && numtimesdied == 3)
									scene = "SavantScrapyardAssaultHint1H";


								// Hints for all modes
								if (IsLevel(mission, "GuardedRuins") && numtimesdied == 2)
									scene = "SavantGuardedRuinsHint1";
								if (IsLevel(mission, "Combine") && !hardmode && numtimesdied == 2)
									scene = "SavantMagnaExchikkeHint1";
								if (IsLevel(mission, "Combine") && hardmode && numtimesdied == 2)
									scene = "SavantMagnaExchikkeHint1H";
								if (IsLevel(mission, "Bioweapon") && numtimesdied == 2)
									scene = "SavantVaerzetHint1";
								if (IsLevel(mission, "Bioweapon") && hardmode && numtimesdied == 4)
									scene = "SavantVaerzetHint2H";
								if (IsLevel(mission, "MiasmaMonster") && !hardmode && numtimesdied == 2)
									scene = "SavantKumaloHint1";
								if (IsLevel(mission, "MiasmaMonster") && hardmode && numtimesdied == 2)
									scene = "SavantKumaloHint1H";
								if (IsLevel(mission, "MiasmaMonster") && hardmode && numtimesdied == 4)
									scene = "SavantKumaloHint2H";
								if (IsLevel(mission, "ThermalSmackdown") && numtimesdied == 2)
									scene = "SavantYolomachoHint1";
								if (IsLevel(mission, "ThermalSmackdown") && hardmode && numtimesdied == 4)
                                    scene = "SavantYolomachoHint2H";
								// Unlike the Boki version, this first SteamworkTyrant hint applies
								// in both modes.
								if (IsLevel(mission, "SteamworkTyrant") && numtimesdied == 2)
									scene = "SavantMaszylgHint1";
								if (IsLevel(mission, "SteamworkTyrant") && hardmode && numtimesdied == 4)
									scene = "SavantMaszylgHint2H";
								if (IsLevel(mission, "SteamworkTyrant") && hardmode && numtimesdied == 6)
									scene = "SavantMaszylgHint3H";
								if (IsLevel(mission, "FreakishExperiment") && !hardmode && numtimesdied == 2)
									scene = "SavantZerynexHint1";
								if (IsLevel(mission, "FreakishExperiment") && hardmode && numtimesdied == 1)
									scene = "SavantZerynexHint1H";
								if (IsLevel(mission, "FreakishExperiment") && hardmode && numtimesdied == 4)
									scene = "SavantZerynexHint2H";
								if (IsLevel(mission, "ElectricDeath") && !hardmode && numtimesdied == 2)
                                                                        scene = "SavantKrijylHint1";
								if (IsLevel(mission, "ElectricDeath") && hardmode && numtimesdied == 2)
									scene = "SavantKrijylHint1H";
								if (IsLevel(mission, "ElectricDeath") && hardmode && numtimesdied == 4)
									scene = "SavantKrijylHint2H";
								// Savant gets the same InShiningArmor hints in both modes.
								if (IsLevel(mission, "InShiningArmor") && numtimesdied == 2)
									scene = "SavantExchikkaliburHint1";
								if (IsLevel(mission, "InShiningArmor") && numtimesdied == 4)
									scene = "SavantExchikkaliburHint2";
								if (IsLevel(mission, "*arikan") && numtimesdied == 1 && weaponbar.displaytype != 0 && weaponbar.displaytype != 2)
									scene = "SavantArikanControlHint";
								if (IsLevel(mission, "*arikan") && numtimesdied == 2 && Cutscene.lastintro.IndexOf("ControlHint") < 0)
									scene = "SavantArikanHint1";
								// Here the alternate hint is checked at the third death. If the
								// control hint was shown after the first death, the second death
								// matches neither line above, lastintro is left unchanged, and the
								// third death then finds ControlHint still stored.
								if (IsLevel(mission, "*arikan") && numtimesdied == 3 && Cutscene.lastintro.IndexOf("ControlHint") >= 0)
									scene = "SavantArikanHint1Alt";
								if (IsLevel(mission, "*arikan") && numtimesdied == 4)
									scene = "SavantArikanHint2";
								if (IsLevel(mission, "CosmicDecimator") && !hardmode && numtimesdied == 2)
									scene = "SavantBurstHint1";
								if (IsLevel(mission, "CosmicDecimator") && !hardmode && numtimesdied == 4)
									scene = "SavantBurstHint2";
								if (IsLevel(mission, "CosmicDecimator") && hardmode && numtimesdied == 2)
                                    scene = "SavantBurstHint1H";
								if (IsLevel(mission, "CosmicDecimator") && hardmode && numtimesdied == 3)
									scene = "SavantBurstHint2H";
								if (IsLevel(mission, "*superrobots") && !hardmode && numtimesdied == 1 && !Checkpoint.loaded)
									scene = "SavantDengrahxHint1";
								if (IsLevel(mission, "*superrobots") && hardmode && numtimesdied == 2 && !Checkpoint.loaded)
									scene = "SavantDengrahxHint1H";
							}
						}
						
						// This check blocks replaying the scene last shown in this mission. It is
						// a substring search over the labeled string: "Replay hint:
						// |BokiShadowZoneHint2" blocks BokiShadowZoneHint2 again but not
						// BokiShadowZoneHint1.
						if (scene != "" && Cutscene.lastintro.IndexOf(scene) < 0)
						{
							// The initial value is always replaced; the chosen label is prefixed
							// to the scene name, so lastintro reads like "Replay intro:
							// |SReactorCore".
							string str = "|";
							if (intro)
								str = "Replay intro: |";
							else
								str = "Replay hint: |";
							
							Cutscene.StartCutscene(scene);
							
							
							// Only the latest scene is remembered: each new one replaces the
							// previous entry rather than appending to it.
							Cutscene.lastintro = str + scene;
						}


						// Both fields are written whenever the automatic path gets this far, even
						// when scene is empty or was skipped as a repeat, so the replay data
						// records the selected name rather than whether it played.
						input.replayinitializationdata.startcutscene = scene;
						input.replayinitializationdata.lastintro = Cutscene.lastintro;
					}
				}
			}
		}
		
		
		/// <summary>
		/// This overload forwards to the fuller DisplayResults with a new all-false bool array of
		/// strings.Length elements, plus false and 0. strings must not be null, because its Length
		/// is read here.
		/// </summary>
		public void DisplayResults(string name, string[] strings, string[] answers, Color bgcolor, FontEffect effect)
		{
			DisplayResults(name, strings, answers, bgcolor, effect, new bool[strings.Length], false, 0);
        }
        #endregion


		/// <summary>
		/// Static, so one instance is shared across the class; its displaytype gates the Arikan
		/// control hints.
		/// </summary>
		public static WeaponBar weaponbar;
		/// <summary>
		/// Compared with mission to tell a fresh mission, which gets an intro, from a retry, which
		/// gets a hint; this method only reads it.
		/// </summary>
		public static int lastmission;
		/// <summary>
		/// Both are tested as exact values: each hint matches one value of numtimesdied, and
		/// numtimesbeaten matters only for the PenguinPopper retry scene.
		/// </summary>
		public static int numtimesbeaten, numtimesdied;
	}
}
