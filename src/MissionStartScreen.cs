using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public class MissionStartScreen
    {
        public int cursor = 0;
        public float cursorlerp = 0;
        public float selectionbudge = 0;
        public float selectedweaponsalpha = 0;
        public float weaponanimation = 0;
        public int[] weaponlist;
        public int[] bonusweaponlist;
        public List<int>[] bonusweaponlistsubunlocks;
        public Texture2D[] enemytexture;
        public Texture2D shottexture;

        bool done = false;

        public MissionStartScreen(Font font, Random2 rand, int[] weaponlist, string[] bonusweapons, int numoptions, List<Main.Enemy> enemies, bool isolated)
        {
            this.weaponlist = weaponlist;
        }

        public bool IsDone()
        {
            return done;
        }

        public void End()
        {
            done = true;
        }

        public void Update(Font font, string title, string subtitle, Input input, Main.Player player)
        {
        }

        public void Draw(SpriteBatch spriteBatch, Texture2D itemgraphic, Texture2D happyfunmedal, Font font, Matrix cameramatrix, Vector2 offset)
        {
        }
    }
}
