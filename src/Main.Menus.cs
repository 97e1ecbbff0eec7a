using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// The menu numbers that InitMenuNum takes: 0 main, 1 endless, 2 mission, 3 extras.
        /// </summary>
        public enum MenuType : int
        {
            Main = 0
        }

        /// <summary>
        /// Where the cursor goes when the main menu opens again. The first values are rows of the
        /// main menu (strings0). The others are extras function ids (strings2functions): coming
        /// back from one of those screens, the menu searches strings2functions for the id, so each
        /// must be present there.
        /// </summary>
        public enum MainMenuCursor : int
        {
            Single = 0,
            DeleteFiles = 0,
            SetMissionMenuNormal = 1,
            SetMissionMenuReverse = 2,
            Paint = 4, // the Extras row, which leads to the gallery
            Gallery = 1,
            SoundTest = 2,
            WatchReplay = 4,
            Screenshots = 5,
            AskBoki = 7
        }

        // Main menu rows: 0 Training, 1 and 2 Mission and Endless (UpdateString relabels and swaps
        // them when IsMenuReversed), 3 Options, 4 Extras, 5 Check for updates, 6 Exit. Back jumps
        // to the last row.
        string[] strings0 = { "Training", "Mission Mode", "Endless Mode", "Options", "Extras", "Check for updates", "Exit" };
        // Endless menu rows, set by MainMenuInit.
        string[] strings1;
        // Extras labels, indexed by function id.
        string[] strings2 = { "Enemy Database", "Gallery", "Sound Test", "Cheats", "Replays", "Screenshots", "Back", "Ask Boki" };
        // The extras menu rows, in order, as function ids into strings2.
        int[] strings2functions = { 0, 1, 7, 2, 3, 4, 5, 6 };

        /// <summary>
        /// The built-in levels in menu order, read once by PopulateLevelList. A "/" entry starts a
        /// world (the first entry must be one); "*" marks a level that must be beaten before
        /// later ones open; "%" hides a level until it is unlocked; "boki|savant" gives each
        /// character its own level in the same slot. Each name is a Content\levels\name.txt and
        /// .png pair. World 8 is the Extra world (firstbonusworld) and world 9 the secret one;
        /// musicnums holds one (song, variation, count) triple per world.
        /// </summary>
        public static string[] levelsbase = {
            "/World1", "Penguins101", "PestControl", "DandelionGrove", "BunnyJail", "TrickyDolls", "PricklyParade", "SqueakyQuadrant", "Everglade", "OldWell", "DeforestationDanger", "CastleMoat",
            "/World2", "BravetheElements", "FunwithLightning", "ClimbtotheTop", "GemsandColors", "Battlefield", "Aquamarine", "ExchikkeAttack", "DefeattheTasbehts", "ClockTower", "MinionHell", "ReptirexRuins", "GuardedRuins",
            "/World3", "ContainmentBreach", "MysticLake", "WaterTower", "BurningCanyon", "VolcanicIsland", "GrandArena", "SkyGarden", "BokisInferno", "ElectricDeath", "InShiningArmor", "Bioweapon",
            "/World4", "LayeredDescent", "FloodCavern", "GoldMine", "Unstoppable", "MagmaVents", "MoltenMantle", "CrystalQuarry", "GlisteningCavern", "TheTarClimb", "ThermalSmackdown", "MiasmaMonster|MiasmaMonster-s",
            "/World5", "MechanicalAlley", "PowerPlant", "DANGER", "RoboticWarehouse", "ScrapyardAssault", "MegatonKick", "SecurityTunnel", "ReactorCore", "SteamworkTyrant", "*ReallyBigRobots",
            "/World6", "PrisonEscape", "WateryDungeon", "ExecutionChamber", "TheKonsoobOlympics", "TreacherousMaze", "PuzzlingBoundaries", "AmethystVortex", "SparklingVoid", "FracturedSpace", "PerforatedNetwork", "ShadowZone", "WhiteRiftofSeht", "EtherealRealm",
            "/World7", "DragonsLair", "SlaytheDragon", "EntertheStronghold", "BattlementsBrawl", "PenguinVault", "EmperorsChamber", "CitySkyline", "DilapidatedSkyscraper", "DefendtheMountain", "AngelCrush", "SkiesofSyndomera", "AirshipAssault",
            "/World8", "SkysEdge", "MeteoriteMadness", "UnleashthePenguin", "SpaceStation", "KiteraPrime", "DefenseGrid", "Labyrinth", "Shootout", "PenguinPopper", "PenguinGolf", "Warzone", "WeaponsHangar", "FreakishExperiment", "CosmicDecimator", "RemoteLocation", "*arikan|*arikan-s", "*superrobots", "%superpopper|WhenSavantGetsBored",
            "/Extra", "Combine", "OceanofDarkness", "PathofSorrow", "DemonsCastle", "RedMirage", "exgal|Combine2",
            "/Secret", "DevilsMachine"
        };
    }
}
