/*
 * Keeps one shared, static array of level name strings in a fixed order, with no instance needed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace kitty
{
    public static class LevelOrderTest
    {
        /// <summary>
        /// Six entries: "zMysticLake" appears at both index 3 and index 5.
        /// </summary>
        public static string[] levelorders = { "ExchikkeAttack", "FloodCavern", "MeteoriteMadness", "zMysticLake", "zSkiesofSyndomera", "zMysticLake" };
    }
}
