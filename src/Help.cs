using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    /// <summary>
    /// The Instructions screen of the pause menu: a page of the controls as they are bound now,
    /// and a page of the weapons. Text goes to the pause letter list (1) and scrolls with
    /// PauseMenu.menuscroll like the other pause sub-screens.
    /// </summary>
    public class Help
    {
        public bool active = false;

        static string[] pagenames = new string[] { "Controls", "Weapons" };
        const int lineheight = 24;
        const int top = 60;

        int page = 0;
        int scroll = 0;
        int height = 0;
        /// <summary>
        /// Weapon ids and the y of their lines on the weapons page, for the icons drawn beside them.
        /// </summary>
        List<int> iconweapons = new List<int>();
        List<int> icony = new List<int>();

        public void Init(Font font, Input input)
        {
            Init(font, input, 0, 0);
        }

        /// <summary>
        /// Opens on page menunum, scrolled down submenu lines.
        /// </summary>
        public void Init(Font font, Input input, int menunum, int submenu)
        {
            active = true;
            page = (int)MathHelper.Clamp(menunum, 0, pagenames.Length - 1);
            DrawPage(font, input);
            scroll = (int)MathHelper.Clamp(submenu * lineheight, 0, Math.Max(height - 280, 0));
        }

        /// <summary>
        /// Returns 3 on the frame the screen closes and 0 while it stays open.
        /// </summary>
        public int Update(Input input, Font font)
        {
            int oldpage = page;
            if (input.Right() == input.push)
                page = (page + 1) % pagenames.Length;
            if (input.Left() == input.push)
                page = (page + pagenames.Length - 1) % pagenames.Length;
            if (page != oldpage)
            {
                Sound.Play("menumove", 1);
                font.EraseStrings(1, -1, AppearEffect.StretchHorizontal, 0.2f);
                DrawPage(font, input);
                scroll = 0;
            }
            if (input.DownRepeat())
                scroll += lineheight;
            if (input.UpRepeat())
                scroll -= lineheight;
            scroll = (int)MathHelper.Clamp(scroll, 0, Math.Max(height - 280, 0));
            PauseMenu.menuscrolltarget.Y = -scroll;

            if (input.Select() == input.push || input.Back() == input.push || input.Pause() == input.push)
            {
                active = false;
                Sound.Play("menuselect", 1);
                font.EraseStrings(1, -1, AppearEffect.StretchVertical, 0.1f);
                return 3;
            }
            return 0;
        }

        public void Draw(SpriteBatch spriteBatch, Texture2D itemgraphic, Texture2D pauseborder)
        {
            for (int i = 0; i < iconweapons.Count; i++)
            {
                Rectangle source = Main.GetPowerupRect(iconweapons[i], true);
                spriteBatch.Draw(itemgraphic, new Vector2(20, icony[i]) + PauseMenu.menuscroll, source, Color.White, 0, new Vector2(source.Width / 2, source.Height / 2), 0.12f, SpriteEffects.None, 0);
            }
        }

        void DrawPage(Font font, Input input)
        {
            iconweapons.Clear();
            icony.Clear();
            font.DrawStringCenter(1, 0, "- " + pagenames[page] + " -", new Vector2(200, 20), Color.White, 30, 24, AppearEffect.StretchVertical, 0.5f, FontEffect.Highlight);
            font.DrawStringCenter(1, 0, font.L() + "/" + font.R() + ": Page", new Vector2(200, 42), new Color(150, 150, 150), 18, 18, AppearEffect.StretchVertical, 0.5f, FontEffect.None);
            int y = top;
            if (page == 0)
            {
                // The names the current control scheme binds, each with its key or button.
                List<string> names = new List<string>();
                if (input.controlscheme == 0)
                {
                    names.AddRange(Input.keynames);
                    names.AddRange(Input.shotnames);
                }
                else
                    names.AddRange(Input.keynames2);
                foreach (string name in names)
                {
                    DrawLine(font, name + ": " + input.GetKeyName(name), ref y, Color.White);
                }
                y += lineheight / 2;
                DrawLine(font, "Menus: " + input.GetKeyName("Select") + " to choose, " + input.GetKeyName("Back") + " to go back", ref y, new Color(200, 200, 200));
            }
            else
            {
                string[] descriptions = GetWeaponMenu(input, false);
                for (int w = 0; w < Main.numweapons; w++)
                {
                    iconweapons.Add(w);
                    icony.Add(y + lineheight / 2);
                    DrawLine(font, Main.GetWeaponName(w), ref y, WeaponBar.GetBarColor(w));
                    foreach (string line in Font.SplitStringEven(descriptions[w], 340, 20))
                        DrawLine(font, line, ref y, new Color(200, 200, 200));
                    y += lineheight / 3;
                }
            }
            height = y;
        }

        void DrawLine(Font font, string str, ref int y, Color color)
        {
            font.DrawStringCenter(1, 0, str, new Vector2(210, y), color, 22, 20, AppearEffect.StretchVertical, 0.3f, FontEffect.Outline);
            y += lineheight;
        }

        /// <summary>
        /// The Regal weapon's five forms (weaponmod % 5), as ExchikkaliburWeapon attacks with them.
        /// </summary>
        public static string GetExchikkaliburDesc(int mod)
        {
            switch (mod)
            {
                case 0:
                    return "A lance that thrusts where you aim. Each strike costs 15 ammo.";
                case 1:
                    return "A sword that swings in an arc in front of you. Each swing costs 15 ammo.";
                case 2:
                    return "A heavy axe sweeping wide around you. Each swing costs 25 ammo.";
                case 3:
                    return "A pike that homes in on an enemy and strikes hard. Each strike costs 15 ammo.";
                default:
                    return "A bow that fires arrows where you aim. Each arrow costs 15 ammo.";
            }
        }

        /// <summary>
        /// One description per weapon id, indexed by id. The short form leaves out the keys.
        /// </summary>
        public static string[] GetWeaponMenu(Input input, bool isshort)
        {
            string[] descriptions = new string[(int)Items.Ids.COSMIC + 1];
            string fire = "";
            if (!isshort)
            {
                if (input.controlscheme == 0)
                    fire = "Fire with " + input.GetKeyName("Shoot 1") + "/" + input.GetKeyName("Shoot 2") + "/" + input.GetKeyName("Shoot 3") + " for its slot. ";
                else
                    fire = "Fire with " + input.GetKeyName("Shoot") + ", switch with " + input.GetKeyName("Switch L") + "/" + input.GetKeyName("Switch R") + ". ";
            }
            for (int w = 0; w < descriptions.Length; w++)
            {
                if (w < 10)
                    descriptions[w] = fire + "Combines with the other weapons you carry into one attack.";
                else if (w >= (int)Items.Ids.DEMONIC && w <= (int)Items.Ids.DEMONIC + 2)
                    descriptions[w] = fire + "One of three demonic weapons; carrying all three together unleashes chaos.";
                else if (w >= (int)Items.Weapons.Druid && w <= (int)Items.Weapons.Pyryn)
                    descriptions[w] = fire + "One of three holy weapons; carrying all three together brings judgment.";
                else
                    descriptions[w] = fire + "Works alone and does not combine with other weapons.";
            }
            return descriptions;
        }
    }
}
