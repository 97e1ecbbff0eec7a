using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    /// <summary>
    /// Scripted scenes. A scene is a list of steps run one after another:
    /// "~N" waits N frames, "#Name" raises trigger Name for OnTrigger, "@savant x y" fades the
    /// Savant in at (x, y), "@anim N" sets her animation, "@fade" fades her out, and
    /// "Speaker|Text" shows a dialogue box that waits for Select. A scene without a script ends
    /// on its first update.
    /// </summary>
    public static partial class Cutscene
    {
        /// <summary>
        /// Counts down while a step waits and keeps counting below zero, so callers can time
        /// things after a scene has ended.
        /// </summary>
        public static int dialoguedelay = 0;

        static List<DialogueBox> dialogue = new List<DialogueBox>();
        /// <summary>
        /// Frames each box in dialogue has been up; -1 for a scene's own lines, which leave when
        /// the scene moves on.
        /// </summary>
        static List<int> dialogueage = new List<int>();
        static string[] script = new string[0];
        static bool waitingforpush = false;
        static bool hadcontrol = false;

        static Dictionary<string, string[]> scenes = new Dictionary<string, string[]>
        {
            // Arikan drops the Astral blade for the player; the Savant versions end on his pose.
            { "Arikan", new[] { "~40", "Arikan|Take up this blade, and face me with everything you have!", "#ThrowSword", "~60" } },
            { "ArikanHard", new[] { "~40", "Arikan|Take up this blade once more. This time I will not be so gentle!", "#ThrowSword", "~60" } },
            { "ArikanS", new[] { "~40", "Arikan|Take up this blade, and face me with everything you have!", "#ThrowSword", "~60", "#ArikanPose", "~20" } },
            { "ArikanHardS", new[] { "~40", "Arikan|Take up this blade once more. This time I will not be so gentle!", "#ThrowSword", "~60", "#ArikanPose", "~20" } },
            { "ArikanPissedOff", new[] { "Arikan|Enough! If you will not take up the blade, then no one shall!", "#ArikanDestroyAstral", "~60", "#ArikanPissedOffEnd" } },
            { "ArikanSwordBroken", new[] { "~20", "Arikan|You dare shatter the blade I offered you?", "~20" } },
            { "ArikanNinja", new[] { "~60", "#EnemyEnd" } },
            { "KilledPlayer", new[] { "~30", "Arikan|Is that all you had?", "~30" } },
            // Scenes at the end of a level hand over to the results once they finish.
            { "DoubleMagnaExchikke", new[] { "~120", "#EndLevelCutsceneOver" } },
            { "SavantCombine", new[] { "~90", "#EndLevelCutsceneOver" } },
            { "SavantPrisonEscape", new[] { "~90", "#EndLevelCutsceneOver" } },
            { "Exchikkalibur", new[] { "~90", "#EndLevelCutsceneOver" } },
            { "ExchikkaliburSavant", new[] { "~90", "#EndLevelCutsceneOver" } },
            { "EmperorsChamber", new[] { "~90", "#EndLevelCutsceneOver" } },
            { "ReallyBigRobots", new[] { "~90", "#EndLevelCutsceneOver" } },
            { "ReallyBigRobotsStupid", new[] { "~90", "#EndLevelCutsceneOver" } },
            { "TasbehtsHard", new[] { "~90", "#EndLevelCutsceneOver" } },
            { "PenguinVaultHard", new[] { "~90", "#EndLevelCutsceneOver" } },
            { "Exgal", new[] { "~240" } },
            { "SavantPenguinError", new[] { "~60" } },
        };

        /// <summary>
        /// Every shutdown scene: the Savant appears in the middle of the black screen, waits, and
        /// ends on the ground smash (31, then 32) that the exit code fades out.
        /// </summary>
        static string[] shutdownscript = new[] { "@savant 400 400", "~120", "@anim 31", "~30" };

        public static void Init()
        {
            ClearDialogueFull();
            inCutscene = false;
            currentScene = "";
            script = new string[0];
            cutscenestep = 0;
            dialoguedelay = 0;
            waitingforpush = false;
            savantfade = 0f;
            savantfadetarget = 0f;
            savantanim = 0;
            savantframe = 0f;
        }

        public static void StartCutscene(string name)
        {
            bool wasrunning = inCutscene;
            currentScene = name;
            inCutscene = true;
            cutscenestep = 0;
            dialoguedelay = 0;
            waitingforpush = false;
            if (scenes.ContainsKey(name))
                script = scenes[name];
            else if (name.StartsWith("Shutdown"))
                script = shutdownscript;
            else
                script = new string[0];
            if (Main.player != null)
            {
                // A scene started over a running one gives back the control from before both.
                if (!wasrunning)
                    hadcontrol = Main.player.control;
                Main.player.control = false;
            }
        }

        /// <summary>
        /// A line that shows over play without stopping it and goes away after it has been read.
        /// </summary>
        public static void NonStoppingDialogue(DialogueBox box)
        {
            dialogue.Add(box);
            dialogueage.Add(0);
        }

        public static void ClearDialogue()
        {
            for (int i = 0; i < dialogue.Count(); i++)
                dialogue[i].Delete();
        }

        public static void ClearDialogueFull()
        {
            for (int i = 0; i < dialogue.Count(); i++)
                dialogue[i].DeleteFull();
            dialogue.Clear();
            dialogueage.Clear();
        }

        /// <summary>
        /// True once when the running scene has reached the trigger; the trigger is used up.
        /// </summary>
        public static bool OnTrigger(string trigger)
        {
            if (lastTrigger == trigger)
            {
                lastTrigger = "";
                return true;
            }
            return false;
        }

        /// <summary>
        /// True while the trigger is the last one reached; it stays set.
        /// </summary>
        public static bool OnTriggerNoDelete(string trigger)
        {
            return lastTrigger == trigger;
        }

        public static void ClearTrigger()
        {
            lastTrigger = "";
        }

        public static void UpdateCutscenes(Input input, Font font)
        {
            for (int i = dialogue.Count() - 1; i >= 0; i--)
            {
                if (dialogue[i].Update(font))
                {
                    dialogue.RemoveAt(i);
                    dialogueage.RemoveAt(i);
                }
                // A line that does not stop play leaves once it has been up long enough to read.
                else if (dialogueage[i] >= 0 && !dialogue[i].delete && ++dialogueage[i] > ReadingTime(dialogue[i]))
                    dialogue[i].Delete();
                // A scene's own line left behind by a scene that was stopped from outside.
                else if (dialogueage[i] < 0 && !inCutscene && !dialogue[i].delete)
                    dialogue[i].Delete();
            }

            // Fading in is instant, fading out eases, as in the training room.
            savantfade += (savantfadetarget - savantfade) / 10f + Math.Sign(savantfadetarget - savantfade) * .01f;
            if (savantfadetarget > savantfade)
                savantfade = savantfadetarget;
            savantfade = MathHelper.Clamp(savantfade, 0f, 1f);
            if (savantfade > 0)
            {
                savantframe += Main.Player.savantanimation[savantanim, 3];
                if (savantframe >= Main.Player.savantanimation[savantanim, 1])
                {
                    savantframe = 0f;
                    savantanim = (int)Main.Player.savantanimation[savantanim, 2];
                }
            }

            if (!inCutscene)
                return;

            dialoguedelay--;
            if (waitingforpush)
            {
                if (dialoguedelay <= -20 && input.Select() == input.push)
                {
                    waitingforpush = false;
                    ClearDialogue();
                    dialoguedelay = 0;
                }
                else
                    return;
            }
            while (dialoguedelay <= 0 && !waitingforpush)
            {
                if (cutscenestep >= script.Length)
                {
                    EndCutscene();
                    return;
                }
                RunStep(script[cutscenestep], font);
                cutscenestep++;
            }
        }

        static void RunStep(string step, Font font)
        {
            if (step[0] == '~')
            {
                dialoguedelay = int.Parse(step.Substring(1));
            }
            else if (step[0] == '#')
            {
                lastTrigger = step.Substring(1);
                // One frame passes so the enemy waiting for this trigger sees it.
                dialoguedelay = 1;
            }
            else if (step[0] == '@')
            {
                string[] parts = step.Substring(1).Split(' ');
                if (parts[0] == "savant")
                {
                    savantpos = new Vector2(float.Parse(parts[1]), float.Parse(parts[2]));
                    savantanim = 0;
                    savantframe = 0f;
                    savantfadetarget = 1f;
                }
                else if (parts[0] == "anim")
                {
                    savantanim = int.Parse(parts[1]);
                    savantframe = 0f;
                }
                else if (parts[0] == "fade")
                {
                    savantfadetarget = 0f;
                }
            }
            else
            {
                string[] parts = step.Split('|');
                dialoguedelay = 1;
                dialogue.Add(new DialogueBox(parts[1], font, new Vector2(400, 150), 400, parts[0], dialoguedelay, 0));
                dialogueage.Add(-1);
                waitingforpush = true;
            }
        }

        static void EndCutscene()
        {
            inCutscene = false;
            dialoguedelay = 0;
            ClearDialogue();
            if (Main.player != null)
                Main.player.control = hadcontrol;
        }

        static int ReadingTime(DialogueBox box)
        {
            int length = 0;
            foreach (var s in box.str)
                length += s.Length;
            return (int)(length * box.textspeed) + 150;
        }

        public static void DrawCutscenes(SpriteBatch spriteBatch, GraphicsDevice device, Texture2D dialoguebox, Texture2D[] savantgraphics, Texture2D[] savantgraphics2, Texture2D savantshirt, Effect savantEffect, int frame, Matrix globaloffsetmatrix)
        {
            if (savantfade > 0)
            {
                // Sheet cells are 100x128, ten to a row, eight rows to a texture page.
                int dex = (int)(Main.Player.savantanimation[savantanim, 0] + savantframe) - 1;
                Rectangle source = new Rectangle(dex % 10 * 100, dex / 10 * 128, 100, 128);
                int page = 0;
                while (source.Y >= 1024)
                {
                    source.Y -= 1024;
                    page++;
                }
                Vector2 pos = savantpos + new Vector2(0, (float)Math.Sin(frame / 30f) * 10f);
                pos.X = (int)pos.X;
                pos.Y = (int)pos.Y;
                savantEffect.Parameters["animation"].SetValue(0);
                savantEffect.Parameters["hixantpercent"].SetValue(1 - savantfade);
                savantEffect.Parameters["offset"].SetValue(((pos - new Vector2(dex % 10 * 100, dex / 10 * 128)) / savantgraphics[0].Width) + new Vector2(10, 10));
                savantEffect.Parameters["texnum"].SetValue(new Vector2(0, 0));
                savantEffect.Parameters["directionmult"].SetValue(1);
                savantEffect.Parameters["alltexturepercent"].SetValue(0);
                device.Textures[1] = savantgraphics2[page];
                device.Textures[2] = savantshirt;
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                savantEffect.Begin();
                savantEffect.CurrentTechnique.Passes[0].Begin();
                spriteBatch.Draw(savantgraphics[page], pos, source, Color.White, 0, new Vector2(48, 64), 1, SpriteEffects.None, 0);
                savantEffect.CurrentTechnique.Passes[0].End();
                savantEffect.End();
                spriteBatch.End();
                device.Textures[1] = null;
                device.Textures[2] = null;
            }

            if (Main.pausepercent2 < .5f && dialogue.Count() > 0)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                for (int i = 0; i < dialogue.Count(); i++)
                    dialogue[i].Draw(spriteBatch, dialoguebox);
                spriteBatch.End();
            }
        }

        /// <summary>
        /// Drawn behind the level during the Exgal scene: Boki's house fades in over the scene,
        /// with her reflection on its floor.
        /// </summary>
        public static void DrawCutscenesBack(SpriteBatch spriteBatch, GraphicsDevice device, Texture2D dialoguebox, int frame, Texture2D bokigraphic, Texture2D bokihouse)
        {
            float housepercent = MathHelper.Clamp(cutscenestep / (float)Math.Max(script.Length, 1), 0, 1);
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            spriteBatch.Draw(bokihouse, new Rectangle(0, 0, Main.screenwidth, Main.screenheight), new Rectangle(0, 0, Main.screenwidth, Main.screenheight),
                new Color(1f, 1f, 1f, housepercent));
            SpriteEffects flip = SpriteEffects.FlipVertically;
            if (Main.player.direction > 0)
                flip |= SpriteEffects.FlipHorizontally;
            spriteBatch.Draw(bokigraphic, new Vector2((int)Main.player.position.X + Main.camera, (int)(Main.player.position.Y - Main.cameray + 70)), Main.player.graphic,
                new Color(0, 0, 0, housepercent / 3), 0, new Vector2(48, 64), new Vector2(1, .35f), flip, 0);
            spriteBatch.End();
        }
    }
}
