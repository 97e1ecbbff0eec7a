using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public class Help
    {
        public bool active = false;

        public void Init(Font font, Input input)
        {
            Init(font, input, 0, 0);
        }

        public void Init(Font font, Input input, int menunum, int submenu)
        {
            active = true;
        }

        public int Update(Input input, Font font)
        {
            return 0;
        }

        public void Draw(SpriteBatch spriteBatch, Texture2D itemgraphic, Texture2D pauseborder)
        {
        }

        public static string GetExchikkaliburDesc(int mod)
        {
            return "";
        }

        public static string[] GetWeaponMenu(Input input, bool savant)
        {
            return new string[0];
        }
    }
}
