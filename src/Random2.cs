/*
 * Wraps System.Random, counts its calls and raises the desynced flag, which nothing in this class
 * clears. The flag is raised when a value is drawn while Main.isDrawing is set, when calls exceed
 * the expected count, or when SetMaxCalls finds the previous expected count unmet. In superdebug
 * mode, each call's shortened stack trace is either appended to calls or matched against the head
 * of expectedcalls when that list has entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace kitty
{
    public class Random2
    {
        private int numcalls;
        public List<string> calls = new List<string>();
        /// <summary>
        /// -1 means no limit.
        /// </summary>
        private int maxcalls = -1;
        private Random r;
        public bool desynced;
        public List<string> expectedcalls;
        private bool superdebug;

        public Random2(int seed)
        {
            r = new Random(seed);
        }

        public Random2()
        {
            r = new Random();
        }

        public int GetNumCalls()
        {
            return numcalls;
        }

        public int GetMaxCalls()
        {
            return maxcalls;
        }

        public void SetMaxCalls(int i)
        {
            // Flags a mismatch when an earlier limit was set and the call count does not equal it
            // exactly. Example: a limit of 10 with 9 calls made flags a desync.
            if (numcalls != maxcalls && maxcalls >= 0 && !desynced)
            {
                desynced = true;
            }
            maxcalls = i;
        }

        /// <summary>
        /// Accepts bounds in either order, so SafeNext(5, 2) returns Next(2, 5).
        /// </summary>
        public int SafeNext(int minValue, int maxValue)
        {
            if (maxValue < minValue)
            {
                return Next(maxValue, minValue);
            }
            else
            {
                return Next(minValue, maxValue);
            }
        }

        public int Next(int minValue, int maxValue)
        {
            if (Main.isDrawing && !desynced && Main.gamemode != Main.GameMode.SoundTest)
            {
                desynced = true;
            }
            // Equal bounds return without counting or advancing the generator, so such calls never
            // shift the sequence; the drawing check above still applies.
            if (minValue == maxValue)
                return minValue;
            if (superdebug && Main.nextmode != Main.GameMode.MainMenu && Main.nextmode != Main.GameMode.ReplayMenu && !desynced)
            {
                string s = ShrinkStackTrace(Environment.StackTrace);
                if (expectedcalls == null || expectedcalls.Count() == 0)
                {
                    calls.Add(s);
                }
                else
                {
                    if (expectedcalls[0] != s && !desynced)
                    {
                        desynced = true;
                    }
                    else
                    {
                        expectedcalls.RemoveAt(0);
                    }
                }
            }
            // The count rises before the limit test, so with a limit of 10 the eleventh call flags
            // a desync, except on the main and replay menus.
            numcalls++;
            if (numcalls > maxcalls && maxcalls >= 0 && !desynced && Main.gamemode != Main.GameMode.MainMenu
                && Main.gamemode != Main.GameMode.ReplayMenu)
            {
                desynced = true;
            }
            return r.Next(minValue, maxValue);
        }

        public double NextDouble()
        {
            // Unlike Next, there is no sound-test exemption and no equal-bounds shortcut.
            if (Main.isDrawing && !desynced)
            {
                desynced = true;
            }
            if (superdebug && Main.nextmode != Main.GameMode.MainMenu && Main.nextmode != Main.GameMode.ReplayMenu && !desynced)
            {
                string s = ShrinkStackTrace(Environment.StackTrace);
                if (expectedcalls == null || expectedcalls.Count() == 0)
                {
                    calls.Add(s);
                }
                else
                {
                    if (expectedcalls[0] != s && !desynced)
                    {
                        desynced = true;
                    }
                    else
                    {
                        expectedcalls.RemoveAt(0);
                    }
                }
            }
            numcalls++;
            if (numcalls > maxcalls && maxcalls >= 0 && !desynced && Main.gamemode != Main.GameMode.MainMenu
                && Main.gamemode != Main.GameMode.ReplayMenu)
            {
                desynced = true;
            }
            return r.NextDouble();
        }

        private string ShrinkStackTrace(string s)
        {
            string[] sarr = s.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            s = "";
            for (int i = 2; i < sarr.Length - 12; i++)
            {
                sarr[i] = sarr[i].Trim();
                sarr[i] = sarr[i].Replace(@"C:\Users\devuser\Documents\kitty\WindowsGame1\", "");
                sarr[i] = sarr[i].Replace("kitty.", "");
                s += " ## " + sarr[i];
            }
            return s;
        }
    }
}
