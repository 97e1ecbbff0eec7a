using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Compression;
#if !DESKTOPGL
using System.Windows.Forms;
#endif

using Microsoft.Win32;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Color = Microsoft.Xna.Framework.Graphics.Color;

namespace kitty
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Main : Microsoft.Xna.Framework.Game
	{
		void DrawBackgroundFront()
		{
			if(bigtransitionactive == true)
				return;
            switch (bg.backgroundType)
            {
                case BackgroundType.Normal:
                    DrawBackgroundFrontNormal();
                    break;
                case BackgroundType.Demon:
                    DrawBackgroundFrontExgal();
                    break;
                case BackgroundType.Angel:
                    DrawBackgroundFrontAngel();
                    break;
                case BackgroundType.Shadow:
                    {
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                        spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight),
                        new Color(Color.Lerp(bg.circuitcolor, bg.circuitcolor2, (float)Math.Sin(bgframe /60f) * 0.5f + 0.5f ), 0.6f));
                        spriteBatch.End();
                        break;
                    }
                case BackgroundType.Sky:
                    {
                        DrawBackgroundFrontNormal();
                        break;
                    }
            }

            
			float opacity = 1;
			if(bg.backgroundType == BackgroundType.Angel)
			{
				opacity = 0.95f;
				if(GetGraphicMode() == GraphicMode.Simple)
					opacity *= 0.9f;
				else if(GetGraphicMode() == GraphicMode.Ugly)
					opacity *= 0.8f;
				opacity *= GetContrast();
				if(IsWeather(WeatherEffect.Sunny))
					opacity *= 0.85f;
			}
			else if(bg.backgroundType == BackgroundType.Demon)
			{
				if(GetGraphicMode() == GraphicMode.Simple)
					opacity *= 0.9f;
				else if(GetGraphicMode() == GraphicMode.Ugly)
					opacity *= 0.8f;
					opacity *= GetContrast() * GetContrast() ;
			}
			else
			{
				if(bg.bgeffect == 2)
					opacity *= 0.4f;
				if(bg.bgeffect == 3 && (bg.backgroundtex1 == transition || bg.backgroundtex2 == transition))
					opacity *= 0.5f;
				else if(bg.bgeffect == 3)
					opacity *= 0.8f;
				if(GetGraphicMode() == GraphicMode.Simple)
					opacity *= 0.9f;
				else if(GetGraphicMode() == GraphicMode.Ugly)
					opacity *= 0.8f;
				opacity *= GetContrast() * GetContrast();
			}
            if (Cheats.Active(Cheat.Kaleidoscope))
                opacity = 0.2f;
            if (missionStartScreen != null && !missionStartScreen.IsDone())
            {
                Color sscol = Color.Black;
                opacity = 0.4f;
                if(gamemode == GameMode.Endless)
                {
                    sscol = new Color(0, 255, 255);
                }
                else if(hardmode)
                {
                    sscol = new Color(255, 0, 255);
                }
                else
                {
                    sscol = new Color(0, 0, 255);
                }


                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight),
                new Color(sscol, 0.3f));
                spriteBatch.End();
            }

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

			
            
			spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight),
			new Color(0f, 0f, 0f, 1 - opacity));
			opacity = 1 - GetContrast();
			if(opacity > 0 && generateterrain)
			{
                if (missionStartScreen == null || missionStartScreen.IsDone() == true)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        float xpos = (GetScannerPos() + camera + playwidth) % playwidth - playwidth + i * playwidth;
                        float xmod = 1;
                        SpriteEffects e = 0;
                        Vector2 origin = new Vector2(1, 0);
                        if (bg.BGCurve() == BackgroundCurveType.Double && GetGraphicMode() != GraphicMode.Ugly)
                        { //plateau of gradient
                            xmod = (screenwidth / 2 - xpos) / 800;
                        }
                        else
                        {
                            if (i == 2)
                                continue;
                        }
                        if (xmod < 0)
                        {
                            e = SpriteEffects.FlipVertically;
                            xmod = -xmod;
                            origin.Y = 256;
                        }

                        spriteBatch.Draw(gradienttrans, new Vector2(xpos, 0), null, new Color(Color.Lerp(bg.circuitcolor, bg.circuitcolor2, 0.5f), opacity / (4)), -0.5f * MathHelper.Pi, origin, new Vector2(600, xmod), e, 0);
                    }
                }
			}
			spriteBatch.End();
            if (Cutscene.currentScene == "AekrosExplode")
            {
                DrawEnemiesInBackground();
            }
            DrawMidground();
            if (IsWeather(WeatherEffect.Sunny))
            {
                if (missionStartScreen == null || missionStartScreen.IsDone() == true)
                {
                    if (!(CutsceneMaster is Orzinav))
                    {
                        spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                        if (GetGraphicMode() != GraphicMode.Ugly)
                        {
                            for (int i = 0; i < 2; i++)
                            {

                                float testyyy = ((totalframes + (ulong)(i * 240 / 2)) % 240) / 240f;
                                Color cowb = new Color(1, 1, (float)Math.Sin(testyyy * MathHelper.Pi), (float)Math.Sin(testyyy * MathHelper.Pi) * 0.4f);
                                if (bg.backgroundType == BackgroundType.Angel)
                                    cowb.A /= 2;
                                float ps = testyyy * 20;
                                spriteBatch.Draw(particlegraphics, suncenter, new Rectangle(257, 1, 62, 62), cowb, 0, new Vector2(31, 31), ps, SpriteEffects.None, 0);
                            }
                        }
                        Random progressrandom = new Random(10001);
                        for (int i = 0; i < 10; i++)
                        {
                            float rota;

                            if (IsWeather(WeatherEffect.Sunny))
                            {
                                rota = MathHelper.ToRadians(i * 180 / 9f);
                            }
                            else
                            {
                                rota = MathHelper.ToRadians(i * 90 / 9f + 90);
                            }
                            int rotacycle = progressrandom.Next(200, 400);
                            rotacycle = 200;
                            float rotaseed = ((totalframes + (ulong)(progressrandom.Next(0, rotacycle))) % (ulong)rotacycle) / (float)rotacycle;
                            float rotaadd = (float)Math.Cos(rotaseed * Math.PI * 2);
                            rota -= (rotaadd / 10f);
                            Color col = new Color(1, 1, 1 - Math.Abs(rotaadd) * 0.3f, (1 - Math.Abs(rotaadd)) * Math.Abs(terrainfadepercent));
                            Vector2 ps = new Vector2(1f + rotaseed * 2, 0.5f * Math.Abs(terrainfadepercent));
                            spriteBatch.Draw(particlegraphics, suncenter, new Rectangle(641, 513, 254, 62), col, rota, new Vector2(11, 32), ps, SpriteEffects.None, 0);
                        }

                        if (IsWeather(WeatherEffect.Rain) && !IsWeather(WeatherEffect.Thunder))
                        {
                            Vector2 ac = new Vector2(400, 600 + 50);
                            float ad = 500;
                            float op = 0.15f + (float)Math.Sin((totalframes % 4) * MathHelper.Pi * 2f / 4) * 0.02f;
                            op *= GetContrast();
                            op *= Math.Abs(terrainfadepercent);
                            Color co = new Color(1, 1, 1, op);
                            for (int i = 0; i <= 18; i++)
                            {
                                int ag = i * -10;
                                spriteBatch.Draw(rainrainbow, ac + AngleToVector(MathHelper.ToRadians(ag)) * ad, null, co, MathHelper.ToRadians(ag - 90), new Vector2(64, 32), new Vector2(2f, 1.3f), 0, 0f);
                            }
                        }
                        spriteBatch.End();
                    }
                }
            }
		}
		void RandomizeThemeNormal(Background bg)
		{
			float rand1;
			if(rand.Next(0,3)==0)
			{
				if(rand.Next(0, 3) == 0)
				{
					bg.circuitcolor = RandomColorHSV(0.0f, 1.0f, 0.25f, 1f, 0.85f, 1f, 1f);
					bg.circuitcolor2 = RandomColorHSV(0.0f, 1.0f, 0.0f, 1f, 0.7f, 1f, 1f);
				}
				else
				{
					rand1 = rand.Next(0, 256) / 256f;
					bg.circuitcolor = RandomColorHSV(rand1, rand1, 0.25f, 1f, 0.85f, 1f, 1);
					bg.circuitcolor2 = RandomColorHSV(rand1-0.15f, rand1+0.15f, 0f, 1f, 0.7f, 1f, 1);
				}
			}
			else
			{
				bg.circuitcolor = RandomColorHSV(0.0f, 1.0f, 0.25f, 1f, 0.85f, 1f, 1f);
				bg.circuitcolor2 = bg.circuitcolor;
			}
			float hue1 = rand.Next(0, 256) / 256f;
			float sat1 = rand.Next(0, 256) / 256f * 0.1f + 0.3f;
			float val1 = rand.Next(0, 256) / 256f * 0.65f + 0.2f;
			bg.bgcolor1 = RandomColorHSV(hue1, hue1, val1 - 0.1f, val1 + 0.1f, -sat1 * 0.25f, sat1 * 0.25f, 1);
			bg.bgcolor2 = HSV(hue1, val1, sat1, 1f);
			if(rand.Next(0,3) != 0)
				bg.particlecolor = HSV(hue1, val1, sat1, 1f);
			else
			{
				if(rand.Next(0, 2) == 0)
					bg.particlecolor = RandomColorHSV(hue1 - 0.1f, hue1 - 0.1f, val1, val1, sat1, sat1, 1);
				else
					bg.particlecolor = RandomColorHSV(0, 1, val1, val1, sat1, sat1, 1);
			}
			bg.bgpattern1 = rand.Next(0, maxbgpattern);
			if(rand.Next(0,4) == 0)
				bg.bgpattern2 = rand.Next(0, maxbgpattern);
			else
				bg.bgpattern2 = -1;
			bg.bgpatternscroll = rand.Next(0, 9);
            bg.bgpatternscrolltimer = 0;

            if (nextgroundtexnum >= 0)
                bg.groundtexnum = nextgroundtexnum;
            else
                bg.groundtexnum = rand.Next(0, groundtexture.Count());

            groundtexunlock[bg.groundtexnum] = true;

            if (bg.groundtexnum == 8)
            {
                bg.circuitcolor = Color.Lerp(bg.circuitcolor, Color.White, 0.5f);
                bg.circuitcolor2 = Color.Lerp(bg.circuitcolor2, Color.Black, 0.5f);
            }
            nextgroundtexnum = -1;

            int[] amountofspawn = new int[] { 65, 10, 30, 00, 10, 70, 30, 00, 70 }; //from top to bottom
            int[] amountofjump = new int[] { 90, 80, 00, 00, 40, 70, 90, 60, 00 };
            int[] amountofdownspawns = new int[] { 00, 00, 00, 100, 00, 00, 100, 00, 00 };
            float[] xlength = new float[] { 1f, 1f, 1f, 1f, 0.4f, 1f, 1f, 1f, 0.2f };
            float[] ylength = new float[] { 1f, 3.0f, 1f, 2f, 0.4f, 1f, 1f, 0.5f, 1f };
            float[] ylength2 = new float[] { 1f, 0.2f, 0.5f, 1f, 0.4f, 0.2f, 0.2f, 1f, 0.1f };
            int[] wallheight = new int[] { 200, 100, 200, 50, 400, 200, 100, 100, 400 };

			TerrainGenerator.percentages[0] = amountofspawn[bg.groundtexnum];
			TerrainGenerator.percentages[1] = amountofjump[bg.groundtexnum];
			TerrainGenerator.percentages[2] = amountofdownspawns[bg.groundtexnum];
			TerrainGenerator.percentages[3] = 100;

			TerrainGenerator.lengthmod[0] = xlength[bg.groundtexnum];
			TerrainGenerator.lengthmod[1] = ylength[bg.groundtexnum];
			TerrainGenerator.lengthmod[2] = amountofdownspawns[bg.groundtexnum];
			TerrainGenerator.lengthmod[3] = ylength2[bg.groundtexnum];

			TerrainGenerator.wallheight = wallheight[bg.groundtexnum];
			bgframe = 0;
			bg.distorttexnum = rand.Next(0, numdistorttexture);

			bg.distortspeed = AngleToVector(MathHelper.ToRadians(rand.Next(0, 360))) * (((float)rand.NextDouble()) * 2 + 2);
			bg.distortproportion = new Vector2(1, 1);
			if(rand.Next(0, 2) == 0)
				bg.distortproportion.X = (float)rand.NextDouble();
			else
				bg.distortproportion.Y = (float)rand.NextDouble();
			if(rand.Next(0, 2) == 0)
				bg.rotatedistorttexture = true;
			else
				bg.rotatedistorttexture = false;
            bg.bgoffsetx = (float)rand.NextDouble();
            bg.bgoffsety = (float)rand.NextDouble();
            bg.bgoffsetx2 = (float)rand.NextDouble();
            bg.bgoffsety2 = (float)rand.NextDouble();
			bg.bgeffectx1 = (float)(rand.NextDouble() - 0.5) * 1;
			bg.bgeffecty1 = (float)(rand.NextDouble() - 0.5) * 2;
			bg.bgeffectx2 = (float)(rand.NextDouble() - 0.5) * 1;
			bg.bgeffecty2 = (float)(rand.NextDouble() - 0.5) * 2;
			
			bg.backgroundtex1 = clouds;
			bg.backgroundtex2 = clouds2;
			bg.bgeffect = rand.Next(0, numbgfx);
            while (bg.bgeffect == 1 || bg.bgeffect == 3)
            {
                if (terrainType != TerrainType.Factory)
                    break;
                bg.bgeffect = rand.Next(0, numbgfx);
            }
            while (bg.bgeffect == 2 && bg.groundtexnum == 3)
            {
                bg.bgeffect = rand.Next(0, numbgfx);
            }
            if (terrainType == TerrainType.Sky)
                bg.bgeffect = 2;
            if (terrainType == TerrainType.Cave)
                bg.bgeffect = 3;
            if (terrainType == TerrainType.Space)
            {
               if (rand.Next(0, 4) == 0)
                   bg.bgeffect = 5;
            }
			bool found = false;
			while(!found)
			{
				found = true;
				bg.backgroundtex1 = effecttextures1[rand.Next(0, effecttextures1.Length)];

                while (bg.backgroundtex1 == noisebig && (terrainType == TerrainType.Sky || terrainType == TerrainType.Space))
                {
                    bg.backgroundtex1 = effecttextures1[rand.Next(0, effecttextures1.Length)];
                }

				bg.backgroundtex2 = gradient;
                while (bg.backgroundtex2 == gradient || bg.backgroundtex2 == noisebig && (terrainType == TerrainType.Sky || terrainType == TerrainType.Space))
				{
					bg.backgroundtex2 = effecttextures2[rand.Next(0, effecttextures2.Length)];
				}
				if(bg.backgroundtex1 == gradient)
				{
					bg.bgeffecty2 = 0;
					bg.bgoffsety2 = 0;
				}
				if(bg.backgroundtex2 == noisebig && bg.backgroundtex1 == noisebig)
				{
					found = false;
				}
				if((bg.backgroundtex2 == stainedglass || bg.backgroundtex1 == stainedglass))
				{
					if(bg.bgeffect == 2)
						found = false;
				}
				if(bg.backgroundtex2 == noisebig && bg.bgeffect == 4)
				{
					found = false;
				}
				if(bg.backgroundtex1 == transition && bg.bgeffect == 3)
				{
					found = false;
				}
			}
			if(bg.backgroundtex2 == stainedglass && bg.bgeffect == 4)
			{
				bg.bgcolor1.R /= 2;
				bg.bgcolor1.G /= 2;
				bg.bgcolor1.B /= 2;
			}
            RandomizeParticles();

			bg.acidcolor = rand.Next(0, 4);

			bg.fgtype = ForegroundType.Circuit;
			bg.fgtypecolor = 0;
			SetMidground(MidgroundType.None, rand.Next(0,65535));

			bg.decorationtype = DecorationType.None;
			bg.lightingtype = LightingType.Normal;
            if (gamemode != GameMode.MainMenu && gamemode != GameMode.Story)
            {
                ApplyTheme();
            }

			if(bg.decorationtype == DecorationType.None)
				ClearDecorations(true);
            if (bg.backgroundType == BackgroundType.Demon)
            {
                bg.fgtype = ForegroundType.Noise;
            }

            
			bg.mgcolor1 = bg.bgcolor2;
			if (rand.Next(0, 3) == 0)
                bg.mgcolor2 = new Color(bg.mgcolor1.G, bg.mgcolor1.R, bg.mgcolor1.B);
			else
            if (rand.Next(0, 2) == 0)
                bg.mgcolor2 = new Color(bg.mgcolor1.R, bg.mgcolor1.B, bg.mgcolor1.G);
            else
                bg.mgcolor2 = new Color(bg.mgcolor1.B, bg.mgcolor1.G, bg.mgcolor1.R);
			if(terrainType == TerrainType.Forest)
            if(rand.Next(0, 2) == 0)
            {
                bg.mgcolor1 = new Color(bg.mgcolor1.G, bg.mgcolor1.R, (byte)(bg.mgcolor1.R/2));
                bg.mgcolor2 = ForestColor(bg.mgcolor2);
            }
			bg.watercolor = 0;
			bg.lavacolor = 0;
			InitBackground(Content, true);
			for(int i = 0; i < 120; i++)
			{
				UpdateBackgrounds(true);
			}
		}

        public void RandomizeParticles()
        {
            bg.fglines = new List<BGLine>();
            bg.fgparticles = new List<MenuParticle>();
            bg.fgshapes = new List<BGShape>();
            bg.fgeffect = new List<int>();
            int num = rand.Next(2, 4);
            if (terrainType == TerrainType.Space)
                num = 5;
            for (int i = 0; i < num; i++)
            {
                int n = rand.Next(0, 12);
                if (n == 0 || n == 1)
                {
                    bg.fgeffect.Add(rand.Next(0, 4));
                }
                else
                    bg.fgeffect.Add(n + 2);
            }
            if (bg.fgeffect.Contains(10))
            {
                bg.bg10data = new ShapeData();
                bg.bg10data.shape = rand.Next(3, 6);

                bg.bg10data.sizes1 = rand.Next(0, 30);
                bg.bg10data.sizes2 = rand.Next(1, 21);
                bg.bg10data.sizef1 = rand.Next(0, 30);
                bg.bg10data.sizef2 = rand.Next(1, 21);
                float speedmag = (float)rand.NextDouble() * 3;
                bg.bg10data.speed = AngleToVector(RandAngle()) * speedmag;
                bg.bg10data.angleadd = ((float)rand.NextDouble() - 0.5f) * 4;
                bg.bg10data.time = rand.Next(30, 120);
                bg.bg10data.frequency = rand.Next(2, 5);
            }

            bg.bg11data = new ShapeData[5];
            if (bg.fgeffect.Contains(11))
            {
                bool[] randombools = new bool[5];
                for (int i = 0; i < 5; i++)
                {
                    if (rand.Next(0, 4) == 0)
                        randombools[i] = true;
                }
                for (int i = 0; i < 5; i++)
                {
                    bg.bg11data[i] = new ShapeData();
                    if (i > 0)
                        bg.bg11data[i] = bg.bg11data[0];

                    bg.bg11data[i].position = new Vector2(rand.Next(0, screenwidth), rand.Next(50, screenheight - 50));
                    if (randombools[0] || i == 0)
                    {
                        bg.bg11data[i].shape = rand.Next(3, 6);
                    }
                    if (randombools[1] || i == 0)
                    {
                        bg.bg11data[i].sizes1 = rand.Next(10, 130);
                        bg.bg11data[i].sizes2 = rand.Next(1, 31);
                        bg.bg11data[i].sizef1 = rand.Next(10, 130);
                        bg.bg11data[i].sizef2 = rand.Next(1, 31);
                    }
                    if (randombools[2] || i == 0)
                    {
                        float speedmag = (float)rand.NextDouble() * 2 + 1;
                        bg.bg11data[i].speed = AngleToVector(RandAngle()) * speedmag;
                    }
                    if (randombools[3] || i == 0)
                    {
                        bg.bg11data[i].angleadd = ((float)rand.NextDouble() - 0.5f) * 14;
                    }
                    if (randombools[4] || i == 0)
                    {
                        bg.bg11data[i].time = rand.Next(300, 500);
                        bg.bg11data[i].frequency = rand.Next(30, brickheight);
                    }
                    bg.bg11data[i].angle = RandAngle();


                }
            }

            bg.bg12data = new ShapeData[8];
            if (bg.fgeffect.Contains(12))
            {
                int bombnum = rand.Next(2, 5);
                for (int i = 0; i < 8; i++)
                {
                    bg.bg12data[i] = new ShapeData();
                    if (i > 0)
                    {
                        bg.bg12data[i] = bg.bg12data[0];
                        bg.bg12data[i].speed = bg.bg12data[0].speed;
                    }
                    bg.bg12data[i].position = new Vector2(rand.Next(0, screenwidth), rand.Next(50, screenheight - 50));

                    bg.bg12data[i].angle = RandAngle();
                    bg.bg12data[i].sizes1 = 0.15f;
                    bg.bg12data[i].sizes2 = rand.Next(60, 210);
                    if (i == 0)
                    {
                        bg.bg12data[i].angleadd = (2*(float)Math.PI)/bombnum;
                        bg.bg12data[i].angleadd += RandUnit() / 18;
                        bg.bg12data[i].sizef1 = (float)rand.NextDouble();
                        bg.bg12data[i].sizef2 = (float)rand.NextDouble();

                        if (rand.Next(0, 2) == 0)
                            bg.bg12data[i].sizef1 = 0;
                        else
                            bg.bg12data[i].sizef2 = 0;
                        bg.bg12data[i].speed = AngleToVector(RandAngle()) * (float)rand.NextDouble() * 2;
                    }
                    else
                    {
                        bg.bg12data[i].speed *= (float)rand.NextDouble();
                    }

                    bg.bg12data[i].time = (float)rand.NextDouble() * 1.5f + 0.5f;
                    bg.bg12data[i].frequency = (int)(8 / bg.bg12data[i].time);
                }
            }


            bg.linespeed = (float)rand.NextDouble() * 0.5f + 0.5f;
        }
        void UpdateBackgrounds(bool firstframe)
        {
            switch (bg.backgroundType)
            {
                case BackgroundType.Normal:
                    UpdateBackgroundsNormal(firstframe);
                    break;
                case BackgroundType.Angel:
                    UpdateBackgroundsNormal(firstframe);
                    break;
                case BackgroundType.Demon:
                    UpdateBackgroundsExgal(firstframe);
                    break;
                case BackgroundType.Shadow:
                    {
                        silhouettepercent = 1;
                        UpdateBackgroundsNormal(firstframe);
                        bg.fglines.Clear();
                        bg.fgparticles.Clear();
                        bg.fgshapes.Clear();
                        break;
                    }
                case BackgroundType.Sky:
                    {
                        UpdateBackgroundsNormal(firstframe);
                        break;
                    }
            }
            
        }
	}
}
