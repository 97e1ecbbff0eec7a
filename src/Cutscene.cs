/*
 * Shared static cutscene state: a running flag, the scene name and step, savant fade, position and
 * animation values, and a sound instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using kitty;
namespace kitty
{
    public static partial class Cutscene
    {
        private static string lastTrigger;

        public static bool inCutscene = false;
        public static string currentScene = "";
        /// <summary>
        /// Private, so only code in this partial class can read or advance the step.
        /// </summary>
        static int cutscenestep = 0;

		public static float savantfade = 0f;
		public static float savantfadetarget = 0f;
		static Vector2 savantpos;

		public static int savantanim = 0;
		static float savantframe = 0f;


		static SoundEffectInstance sound;

		public static string lastintro = "";
    }
}
