using System;

namespace kitty
{
    /// <summary>
    /// Makes up a name for a new level (or an unnamed replay): two words, short enough for the
    /// editor's name field, which holds 280 pixels of text at size 30.
    /// </summary>
    public static class LevelNameGenerator
    {
        // Its own generator, so naming a level never moves the game's replay random stream.
        static Random rand = new Random();

        static string[] adjectives = { "Windy", "Sunny", "Hidden", "Crumbling", "Frozen", "Misty", "Twisted", "Quiet", "Bouncy", "Shiny", "Sleepy", "Tangled", "Lonely", "Dizzy", "Rusty", "Secret", "Stormy", "Sandy", "Mossy", "Hollow" };
        static string[] nouns = { "Hills", "Valley", "Caverns", "Tower", "Garden", "Maze", "Ruins", "Bridge", "Lagoon", "Forest", "Canyon", "Fortress", "Meadow", "Tunnels", "Cliffs", "Island", "Factory", "Mines", "Peak", "Harbor" };

        public static string Get(Font font)
        {
            string name;
            do
            {
                name = adjectives[rand.Next(0, adjectives.Length)] + " " + nouns[rand.Next(0, nouns.Length)];
            }
            while (Font.GetStringWidth(name, 30) > 280);
            return name;
        }
    }
}
