using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#if !XBOX360
using System.Windows.Forms;
#endif

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public static Texture2D[] bokigraphics;
        Font font;
        public static GameMode nextmode;
        public static float textscroll;
        public static bool inDatabase;

        SpriteBatch spriteBatch;
        public static GraphicsDevice device;
        public static Texture2D whitepixel;
        Texture2D terraincollision;
        public static Texture2D particlegraphics;
        public static Texture2D pauseborder;
        Texture2D emptylevel;
        public static Effect enemyEffectF;
        public static Effect VirsEffect, TankEffect;
        #region Declarations (background, mission, etc.)

        //Variables to do with the drawing areas
        public static int screenwidth = 800;
        public static int screenheight = 600;

        public static int camera; //The horizontal scroll of the game.
        public static int cameray;
        public static float camerazoom;
        public static float hixantpercent;


        public static bool customlevel;
        bool validlevel;
        public static string textfilepath = "";

        

        public static string backgroundtochangeto;
        public static string levelpathprevious;


        int[] availableweapons;
        int[] availableweaponsotherdifficulty;

        public static MissionStartScreen missionStartScreen;


        public static bool editmode;
        static bool edithardview;

        int editmultiply = 1000; // fixed-point scale of the background offsets and shapes in level files
        bool editnoinput;
        string errormessage;
        int errormessagetime;


        public UndoData[] undodata;

        //Menu options.
        string[] visualoptions2;
        #endregion

        

        public void DrawEditModeWeaponSelectMenu()
        {
            if (input.mouseactive)
            {
                for (int j = -1; j <= 1; j += 2)
                {
                    Rectangle rectangle = GetWeaponMenuClickArea(j);
                    Vector2 center = new Vector2(rectangle.Center.X, rectangle.Center.Y);
                    center.X += j * -20;
                    center.Y -= 10;
                    float hover = GetWeaponMenuClickArea(j).Contains(input.MouseX(), input.MouseY())?1:0;
                    float alpha = 0.5f + hover * 0.5f;
                    float scale = 0.8f + 0.3f * hover;
                    float animation = (textscroll*50) % 8;

                    spriteBatch.Draw(pauseborder, center + new Vector2((int)Math.Round(Math.Sin(textscroll * 20 * j) * 3), 0), new Rectangle((int)animation * 32, 400, 32, 86), new Color(Color.White, alpha), (j - 1) * (float)Math.PI * 0.5f, new Vector2(16, 43), scale, SpriteEffects.None, 0);
                    spriteBatch.Draw(pauseborder, center + new Vector2((int)Math.Round(Math.Sin(textscroll * 20 * j) * 3), 0), new Rectangle((int)((animation+1) % 8) * 32, 400, 32, 86), new Color(Color.White, alpha * (animation%1)), (j - 1) * (float)Math.PI * 0.5f, new Vector2(16, 43), scale, SpriteEffects.None, 0);
                }
            }
        }

        public void DrawPlayerSpawn(SpriteBatch spriteBatch, Vector2 position, Color c, string label, bool hardmode)
        {
            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
            enemyEffectF.Parameters["hixantpercent"].SetValue(0.5f);
            enemyEffectF.Parameters["alpha"].SetValue(1);
            enemyEffectF.Begin();
            enemyEffectF.CurrentTechnique.Passes[0].Begin();
            if (hardmode && hardoptions.Contains("FlipY"))
            {
                spriteBatch.Draw(bokigraphics[0], new Vector2(position.X + camera, position.Y - cameray), new Rectangle(0, 0, 96, 128), c, 0, new Vector2(38, 105), 1, SpriteEffects.FlipVertically | SpriteEffects.FlipHorizontally, 0);
                font.DrawStringCenterOneFrame(label, new Vector2(position.X + camera, position.Y - cameray + 0), c, 20, 20);
            }
            else
            {
                spriteBatch.Draw(bokigraphics[0], new Vector2(position.X + camera, position.Y - cameray), new Rectangle(0, 0, 96, 128), c, 0, new Vector2(38, 105), 1, SpriteEffects.FlipHorizontally, 0);
                font.DrawStringCenterOneFrame(label, new Vector2(position.X + camera, position.Y - cameray - 100), c, 20, 20);
            }
            enemyEffectF.CurrentTechnique.Passes[0].End();
            enemyEffectF.End();
            spriteBatch.End();
        }

        public void ErrorMessage(string str)
        {
            errormessagetime = 120;
            errormessage = str;
            Sound.Play("error", 1);
        }

        public bool IsVisualOptionDisabled(int index)
        {
            if (!customhardbg)
            {
                if (index != visualoptions2.Length - 1)
                {
                    if (settinghardbg)
                    {
                        return true;
                    }
                }
            }
            if (GetMaxFGColor() == 1)
            {
                if (index == 4)
                {
                    return true;
                }
            }
            if (bg.backgroundType == BackgroundType.Demon)
            {
                if (index == 7 || index == 8 || index == 9 || index == 12 || index == 15
                    )
                {
                    return true;
                }
            }
            if (bg.backgroundType == BackgroundType.Sky)
            {
                if (index == 7 || index == 8 || index == 9)
                {
                    return true;
                }
            }
            if (bg.backgroundType == BackgroundType.Shadow)
            {
                if (index == 4 || index == 7
                    || index == 8
                    || index == 9
                    || index == 16
                    || index == 17
                    || index == 19
                    || index == 20
                    || index == 23
                    || index == 24
                    || index == 25
                    )
                {
                    return true;
                }
            }
            if (index == 23)
            {
                if (waterIsLava == true)
                {
                    return true;
                }
            }
            if (index == 24)
            {
                if (waterIsLava == false)
                {
                    return true;
                }
            }
            if (bg.midgroundtype == MidgroundType.Waterfall)
            {
                if (index == 19 || index == 20 || index == 21)
                {
                    return true;
                }
            }
            if (bg.backgroundType == BackgroundType.Angel)
            {
                if (index == 6 || index == 7 || index == 8 || index == 9 || index == 12
                    || index == 14  || index == 15)
                {
                    return true;
                }
            }
            return false;
        }

        public void DrawArrow(Vector2 position, bool isTarget, bool isMetalTarget)
        {
            float arrowAlpha = (float)Math.Sin(totalframes / 3) * 0.2f + 0.9f;
            int invalidX = 0;
            int invalidY = 0;
            int arrowBorder = 45;
            int type = isTarget?1:2;
            if (!isTarget && isMetalTarget)
            {
                type = 3;
            }

            if(position.X < -50)
            {
                invalidX = -1;
            }
            if(position.X > screenwidth / camerazoom + 50)
            {
                invalidX = 1;
            }
            if(position.Y - cameray < -50)
            {
                invalidY = -1;
            }
            if(position.Y - cameray > screenheight / camerazoom + 50)
            {
                invalidY = 1;
            }

            if(invalidX != 0 && invalidY != 0)
            {
                int angle = invalidX > 0?45:135;
                if(invalidY < 0 )
                {
                    angle = -angle;
                }
                spriteBatch.Draw(particlegraphics, new Vector2(invalidX>0?screenwidth-arrowBorder:arrowBorder,invalidY>0?screenheight-arrowBorder:arrowBorder), new Rectangle(213 + type * 64, 129, 62, 62), new Color(Color.White, arrowAlpha), MathHelper.ToRadians(angle), new Vector2(32, 32), 0.75f, SpriteEffects.None, 0);
                return;
            }
            if(invalidX == -1)
            {
                spriteBatch.Draw(particlegraphics, new Vector2(arrowBorder, MathHelper.Clamp(position.Y - cameray, arrowBorder, screenheight - arrowBorder)), new Rectangle(213 + type * 64, 129, 62, 62), new Color(Color.White, arrowAlpha), 0, new Vector2(32, 32), 0.75f, SpriteEffects.FlipHorizontally, 0);
            }
            if(invalidX == 1)
            {
                spriteBatch.Draw(particlegraphics, new Vector2(screenwidth - arrowBorder, MathHelper.Clamp(position.Y - cameray, arrowBorder, screenheight - arrowBorder)), new Rectangle(213 + type * 64, 129, 62, 62), new Color(Color.White, arrowAlpha), 0, new Vector2(32, 32), 0.75f, SpriteEffects.None, 0);
            }
            if(invalidY == 1)
            {
                spriteBatch.Draw(particlegraphics, new Vector2(MathHelper.Clamp(position.X, arrowBorder, screenwidth - arrowBorder), screenheight - arrowBorder), new Rectangle(213 + type * 64, 129, 62, 62), new Color(Color.White, arrowAlpha), MathHelper.ToRadians(90), new Vector2(32, 32), 0.75f, SpriteEffects.None, 0);
            }
            if(invalidY == -1)
            {
                spriteBatch.Draw(particlegraphics, new Vector2(MathHelper.Clamp(position.X, arrowBorder, screenwidth - arrowBorder), arrowBorder), new Rectangle(213 + type * 64, 129, 62, 62), new Color(Color.White, arrowAlpha), MathHelper.ToRadians(-90), new Vector2(32, 32), 0.75f, SpriteEffects.None, 0);
            }
        }

        void InitWeaponMenu()
        {
            editpage = 101;
            editmenu = 0;
            AddWeaponToList(-2, 0);
            AddWeaponToList(-3, 0);
            if (hardoptions.Contains("Weapons"))
            {
                AddWeaponToList(-6, 0);
                editmenu++;
            }

            if (availableweapons[availableweapons.Length - 1] == -1)
            {
                RemoveWeaponFromList(availableweapons.Length - 1);
            }

            if (availableweaponsotherdifficulty == null)
            {
                availableweaponsotherdifficulty = new int[0];
            }

            AddWeaponToOtherList(-2, 0);
            AddWeaponToOtherList(-3, 0);
            AddWeaponToOtherList(-6, 0);

            missionStartScreen.cursor = 0;
            missionStartScreen.cursorlerp = 0;
            missionStartScreen.selectedweaponsalpha = 1;

            missionStartScreen.weaponanimation = 1;
            settinghardmodeweapons = false;
        }

        void UpdateWeaponMenu()
        {
            bool leave = false;

            if (input.LeftRepeat())
            {
                editmenu--;
                Sound.Play("menumove", 1);
            }
            if (input.RightRepeat())
            {
                editmenu++;
                Sound.Play("menumove", 1);
            }

            int dir = 0;
            bool clicked = false;
            bool rightclicked = false;
            

            if (input.LeftClick(this) == input.push)
            {
                Rectangle a = GetWeaponMenuClickArea(-1);
                if (a.Contains(input.MouseX(), input.MouseY()))
                {
                    editmenu--;
                    Sound.Play("menumove", 1);
                }
                Rectangle b = GetWeaponMenuClickArea(1);
                if (b.Contains(input.MouseX(), input.MouseY()))
                {
                    editmenu++;
                    Sound.Play("menumove", 1);
                }
                Rectangle c = GetWeaponMenuClickArea(0);
                if (c.Contains(input.MouseX(), input.MouseY()))
                {
                    Rectangle d = GetWeaponMenuClickArea(0);
                    int centery = d.Center.Y;
                    if (input.MouseY() > centery)
                    {
                        dir = -1;
                    }
                    else
                    {
                        dir = 1;
                    }
                    clicked = true;
                }
            }
            if (input.RightClick(this) == input.push)
            {
                Rectangle rect = GetWeaponMenuClickArea(0);
                if (rect.Contains(input.MouseX(), input.MouseY()))
                {
                    rightclicked = true;
                }
            }


            if (editmenu < 0)
            {
                editmenu += availableweapons.Length;
                missionStartScreen.cursorlerp += availableweapons.Length;
            }
            if (editmenu >= availableweapons.Length)
            {
                editmenu -= availableweapons.Length;
                missionStartScreen.cursorlerp -= availableweapons.Length;
            }

            missionStartScreen.selectionbudge -= Math.Sign(missionStartScreen.selectionbudge) * 0.08f;
            if (Math.Abs(missionStartScreen.selectionbudge) < 0.08f)
                missionStartScreen.selectionbudge = 0;
            

            if (input.Up() == input.push)
            {
                dir = 1;
            }
            if (input.Down() == input.push)
            {
                dir = -1;
            }
            if (input.Select() == input.push || clicked)
            {
                if (!editnoinput)
                {
                    if (availableweapons[editmenu] == -2)
                    {
                        dir = 0;
                        if ((availableweapons.Count() < 12 && !hardoptions.Contains("Weapons")) 
                            || (availableweapons.Count() < 13 && hardoptions.Contains("Weapons")))
                        {
                            Sound.Play("menuselect", 1);
                            int lowest = 0;

                            for (int k = 0; k < 10; k++)
                            {
                                for (int j = 0; j < availableweapons.Count(); j++)
                                {
                                    if (availableweapons[j] == lowest)
                                    {
                                        lowest++;
                                    }
                                }
                            }
                            if (hardoptions.Contains("Weapons"))
                            {
                                AddWeaponToList(lowest, 3);
                            }
                            else
                            {
                                AddWeaponToList(lowest, 2);
                            }
                            editmenu++;
                        }
                        else
                        {
                            Sound.Play("error", 1);
                        }
                    }
                    else if (availableweapons[editmenu] == -3)
                    {
                        dir = 0;
                        leave = true;
                    }
                    else if (availableweapons[editmenu] == -6)
                    {
                        Sound.Play("menuselect", 1);
                        int[] s = availableweapons;
                        availableweapons = availableweaponsotherdifficulty;
                        availableweaponsotherdifficulty = s;
                        settinghardmodeweapons = !settinghardmodeweapons;
                        if (settinghardmodeweapons)
                        {
                            missionStartScreen.cursorlerp -= 5;
                        }
                        else
                        {
                            missionStartScreen.cursorlerp += 5;
                        }
                    }
                    else if (!input.mouseactive)
                    {
                        dir = 1;
                    }
                }
            }
            if (dir != 0 && availableweapons[editmenu] >= 0)
            {
                missionStartScreen.selectionbudge = -dir;

                Sound.Play("menumove", 1);
                bool failsafe = true;
                while (failsafe)
                {
                    failsafe = false;
                    availableweapons[editmenu] += dir;
                    availableweapons[editmenu] = (availableweapons[editmenu] + 10) % 10;

                    for (int j = 0; j < availableweapons.Count(); j++)
                    {
                        if (availableweapons[editmenu] == availableweapons[j] && j != editmenu)
                        {
                            failsafe = true;
                        }
                    }
                }
            }
            if (input.Back() == input.push || rightclicked)
            {
                Sound.Play("menuselect", 1);
                if (editmenu == 0)
                {
                    leave = true;
                }
                else if (editmenu == 1)
                {
                    editmenu = 0;
                }
                else if (availableweapons[editmenu] >= -1)
                {
                    RemoveWeaponFromList(editmenu);
                    if (editmenu >= availableweapons.Length)
                    {
                        editmenu -= availableweapons.Length;
                        missionStartScreen.cursorlerp -= availableweapons.Length;
                    }
                }
            }
            if (leave)
            {
                input.DisableInputForFrames(3);
                if (settinghardmodeweapons)
                {
                    int[] s = availableweapons;
                    availableweapons = availableweaponsotherdifficulty;
                    availableweaponsotherdifficulty = s;
                }

                for (int j = availableweapons.Count() - 1; j >= 0; j--)
                {
                    if (availableweapons[j] < 0)
                    {
                        RemoveWeaponFromList(j);
                    }
                }
                if (availableweaponsotherdifficulty != null)
                {
                    for (int j = availableweaponsotherdifficulty.Count() - 1; j >= 0; j--)
                    {
                        if (availableweaponsotherdifficulty[j] < 0)
                        {
                            RemoveWeaponFromOtherList(j);
                        }
                    }
                }
                editnoinput = true;
                editmenu = editmenulast;
                editpage = 0;
                if (editmenulast == -1)
                {
                    editpage = 14;
                    editmenu = hardoptionstrings.GetLength(0) - 2;
                }
            }
            else
            {
                missionStartScreen.cursor = editmenu;
                missionStartScreen.cursorlerp += (editmenu - missionStartScreen.cursorlerp) / 5.0f;
                missionStartScreen.weaponlist = availableweapons;
            }
        }

        Rectangle GetWeaponMenuClickArea(int num)
        {
            int areawidth = 150;
            int areaheight = 150;
            if (num == 0)
            {
                areaheight += 32;
            }
            return new Rectangle(screenwidth / 2 - areawidth / 2 + num * areawidth, screenheight / 2 - areaheight / 2, areawidth, areaheight);
        }

        void RemoveWeaponFromList(int i)
        {
            List<int> list = availableweapons.ToList();
            list.RemoveAt(i);
            availableweapons = list.ToArray();
        }

        void RemoveWeaponFromOtherList(int i)
        {
            List<int> list = availableweaponsotherdifficulty.ToList();
            list.RemoveAt(i);
            availableweaponsotherdifficulty = list.ToArray();
        }

        void AddWeaponToList(int weapon, int pos)
        {
            List<int> list = availableweapons.ToList();
            list.Insert(pos, weapon);
            availableweapons = list.ToArray();
        }

        void AddWeaponToOtherList(int weapon, int pos)
        {
            List<int> list = availableweaponsotherdifficulty.ToList();
            list.Insert(pos, weapon);
            availableweaponsotherdifficulty = list.ToArray();
        }

        public string SetMissionImage()
        {
            textfilepath = "";
            validlevel = true;
            try
            {
                if (inDatabase)
                {
                    levelpathprevious = "\\-1";
                    customlevel = false;
                    terraincollision = Texture2D.FromFile(device, base.Content.RootDirectory + "\\levels\\0.png");
                    textfilepath = base.Content.RootDirectory + "\\levels\\0.txt";
                    return "";
                }
                if (nextmode == GameMode.MissionTest)
                {
                    string temporarypath = Main.datapath + "temporary.png";
                    customlevel = true;
                    terraincollision = Texture2D.FromFile(device, temporarypath);
                    textfilepath = temporarypath.Remove(temporarypath.Length - 3) + "txt";
                    return "";
                }
                if (mission == 0)
                {
                    levelpathprevious = "\\-1";
                    customlevel = false;
                    if (currentCharacter == 1)
                    {
                        terraincollision = Texture2D.FromFile(device, base.Content.RootDirectory + "\\levels\\training2.png");
                        textfilepath = base.Content.RootDirectory + "\\levels\\training2.txt";
                    }
                    else
                    {
                        terraincollision = Texture2D.FromFile(device, base.Content.RootDirectory + "\\levels\\training.png");
                        textfilepath = base.Content.RootDirectory + "\\levels\\training.txt";
                    }
                    return "";
                }
                if (mission - 1 < files.Count && mission > 0)
                {
                    string str = files[mission - 1];
                    if (str.Length > 0 && str[0] == '\\')
                    {
                        levelpathprevious = str;
                        customlevel = false;
                        try
                        {
                            if (hardmode)
                            {
                                str += "hard";
                            }
                            lock (terraincollision)
                            {
                                terraincollision = Texture2D.FromFile(device, base.Content.RootDirectory + "\\levels" + str + ".png");
                            }
                        }
                        catch (System.IO.FileNotFoundException)
                        {
                            str = levelpathprevious;
                            lock (terraincollision)
                            {
                                terraincollision = Texture2D.FromFile(device, base.Content.RootDirectory + "\\levels" + str + ".png");
                            }
                        }
                        textfilepath = base.Content.RootDirectory + "\\levels" + str + ".txt";
                    }
                    else if (str.Length > 0)
                    {
                        levelpathprevious = str.Remove(str.Length - 3).Substring(8);
                        customlevel = true;
                        lock (terraincollision)
                        {
                            terraincollision = Texture2D.FromFile(device, str.Substring(8));
                        }
                        textfilepath = levelpathprevious + "txt";
                    }
                    else
                    {
                        customlevel = false;
                        levelpathprevious = "";
                        textfilepath = "";
                        terraincollision = emptylevel;
                    }
                }
                else
                {
                    levelpathprevious = "";
                    textfilepath = "";
                    terraincollision = emptylevel;
                    validlevel = false;
                    return "";
                }
            }
            catch (FileNotFoundException)
            {
                terraincollision = whitepixel;
                validlevel = false;
                return "File not found.";
            }
            catch (DirectoryNotFoundException)
            {
                Directory.CreateDirectory(levelpath);
                terraincollision = whitepixel;
                validlevel = false;
                return "Directory not found.";
            }
            catch (ContentLoadException)
            {
                terraincollision = whitepixel;
                validlevel = false;
                return "File failed to load.";
            }
            if (terraincollision.Width < Main.screenwidth || terraincollision.Height < Main.screenheight)
            {
                validlevel = false;
                if (levelpathprevious == "")
                {
                    return "";
                }
                return "Level too small.";
            }
            if (terraincollision.Width > 2048 || terraincollision.Height > 2048)
            {
                if (customlevel == true)
                {
                    validlevel = false;
                    return "Level too large.";
                }
            }

            return "";
        }
        public static void ChangeBackground(string name)
        {
            backgroundtochangeto = name;
        }

        /// <summary>
        /// Returns the data after the first comma of the first line that matches the prefix.
        /// </summary>
        public static string ReadTextFile(string prefix, string defaultstring)
        {
            return ReadTextFile(textfilepath, prefix, defaultstring);
        }

        public static string ReadTextFile(string path, string prefix, string defaultstring)
        {
            string path2 = LevelTextFilePath(path);
            if (File.Exists(path2))
            {
                try
                {
                    string line;
                    int maxLines = -1;
                    if (prefix == "NA" || prefix == "NA2")
                    {
                        maxLines = 4;
                    }
                    if(prefix == "ID")
                    {
                        maxLines = 10;
                    }
                    StreamReader f = new StreamReader(path2);

                    int i = 0;
                    while ((line = f.ReadLine()) != null)
                    {
                        int j = 0;
                        for (; j < line.Length; j++)
                        {
                            if (line[j] == ',')
                            {
                                break;
                            }
                        }
                        if (line.Length > 1)
                        {
                            if (j < line.Length)
                            {
                                if (line.Remove(j) == prefix)
                                {

                                    f.Close();
                                    return line.Remove(0, j + 1);
                                }
                            }
                        }
                        i++;
                        if (i == maxLines)
                        {
                            break;
                        }
                    }
                    f.Close();
                }
                catch
                {
                    return defaultstring;
                }
            }
            return defaultstring;
        }
        public bool ReadTextFile(bool onlyBG)
        {
            return this.ReadTextFile(onlyBG, false);
        }

        ShapeData ReadShapeData(string[] words)
        {
            ShapeData sd;
            sd = new ShapeData();
            sd.position.X = Convert.ToInt32(words[2]) / (float)editmultiply;
            sd.position.Y = Convert.ToInt32(words[3]) / (float)editmultiply;
            sd.shape = Convert.ToInt32(words[4]) / (float)editmultiply;
            sd.sizes1 = Convert.ToInt32(words[5]) / (float)editmultiply;
            sd.sizes2 = Convert.ToInt32(words[6]) / (float)editmultiply;
            sd.sizef1 = Convert.ToInt32(words[7]) / (float)editmultiply;
            sd.sizef2 = Convert.ToInt32(words[8]) / (float)editmultiply;
            sd.speed.X = Convert.ToInt32(words[9]) / (float)editmultiply;
            sd.speed.Y = Convert.ToInt32(words[10]) / (float)editmultiply;
            sd.angleadd = Convert.ToInt32(words[11]) / (float)editmultiply;
            sd.angle = Convert.ToInt32(words[12]) / (float)editmultiply;
            sd.time = Convert.ToInt32(words[13]) / (float)editmultiply;
            sd.frequency = Convert.ToInt32(words[14]);
            return sd;
        }

        void WriteShapeData(string prefix, int index, StreamWriter sw, ShapeData shape)
        {
            sw.Write(prefix + "," + index + ",");
            sw.Write((int)(shape.position.X * editmultiply) + ",");
            sw.Write((int)(shape.position.Y * editmultiply) + ",");
            sw.Write((int)(shape.shape * editmultiply) + ",");
            sw.Write((int)(shape.sizes1 * editmultiply) + ",");
            sw.Write((int)(shape.sizes2 * editmultiply) + ",");
            sw.Write((int)(shape.sizef1 * editmultiply) + ",");
            sw.Write((int)(shape.sizef2 * editmultiply) + ",");
            sw.Write((int)(shape.speed.X * editmultiply) + ",");
            sw.Write((int)(shape.speed.Y * editmultiply) + ",");
            sw.Write((int)(shape.angleadd * editmultiply) + ",");
            sw.Write((int)(shape.angle * editmultiply) + ",");
            sw.Write((int)(shape.time * editmultiply) + ",");
            sw.Write(shape.frequency);
            sw.WriteLine();
        }
        public static bool InHardModeMenu()
        {
            if (editmode)
            {
                if (editpage != 13 && editpage != 14 && (editpage != 1 || !settinghardbg))
                {
                    return edithardview;
                }
                return true;
            }
            return false;
        }

        public void EndEditMode()
        {
            if (mission == -1)
            {
                mission = levels.Length + 1;
            }
            font.EraseStrings(2, -1, AppearEffect.StretchHorizontal, 0f);
            undodata = new UndoData[0];
            font.EraseStrings(0, -1, AppearEffect.None, 0f);
            nextmode = GameMode.MainMenu;
        }
    }
}
