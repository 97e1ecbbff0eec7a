/*
 * Adapts the current background theme `bg` to the active terrain type, then resets weather timers,
 * retracts buzzsaws and, outside Mission mode, rebuilds metal ground and platforms before loading
 * or dropping terrain textures. ApplyTheme changes shared state in place: `bg`, `weather`,
 * `enemies`, `specialobjects` and the metal-block counters that other code reads.
 * CreateARandomMetalBlock places one randomly sized metal block, either beside a damaged
 * metal-ground tile or in free space. It adds copies offset by `playwidth` so the block wraps
 * horizontally. CreateAllPlatforms breaks a number of intact platforms, then lays new
 * multi-segment platforms until a length budget scaled to the play area runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.GamerServices;
using System.Windows.Forms;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// The terrain branches are separate if statements checked in order, each rewriting parts
        /// of `bg`; the weather, buzzsaw, metal-ground and platform steps follow them. The Volcano
        /// path with `bgeffect` 3 returns early, so on that path none of the later steps run,
        /// including LoadTerrainGraphics.
        /// </summary>
        public void ApplyTheme()
        {
            // Decoration and curve are reset first; among the branches below, only Forest sets a
            // decoration.
            bg.decorationtype = DecorationType.None;
            bg.bgcurve = BackgroundCurveType.Curve;

            if (terrainType == TerrainType.Volcano)
            {
                bg.fgtype = ForegroundType.Metal;
                bg.fgtypecolor = 1;
                bg.bgcurve = BackgroundCurveType.Double;

                // Before the theme is rerolled, `nextgroundtexnum` is set from the current ground
                // texture number. The method then returns without applying any Volcano colors.
                if (bg.bgeffect == 3)
                {
                    nextgroundtexnum = bg.groundtexnum;
                    RandomizeTheme(bg, bg.backgroundType);
                    return;
                }
                else
                {
                    bg.bgcolor1 = VolcanoizeColor(bg.bgcolor1);
                    // A red channel above 200 is lowered to 120, not to 200, so 210 becomes 120
                    // while 200 stays 200.
                    if (bg.bgcolor1.R > 200)
                    {
                        bg.bgcolor1.R = 120;
                    }

                    bg.bgcolor2 = VolcanoizeColor(bg.bgcolor2);

                    // This one is a true cap: any red value above 170 becomes exactly 170.
                    if (bg.bgcolor2.R > 170)
                    {
                        bg.bgcolor2.R = 170;
                    }


                    bg.circuitcolor = VolcanoizeColor(bg.circuitcolor);
                    bg.circuitcolor2 = VolcanoizeColor(bg.circuitcolor2);

                    bg.particlecolor = VolcanoizeColor(bg.particlecolor);
                    // Green and blue are halved and red is floored at 100, so a volcanoized (90,
                    // 120, 60) ends as (100, 60, 30).
                    bg.particlecolor.G /= 2;
                    bg.particlecolor.B /= 2;
                    if (bg.particlecolor.R < 100)
                    {
                        bg.particlecolor.R = 100;
                    }
                
                    // The check keeps effect 9 from being added twice when the theme is applied
                    // again.
                    if(!bg.fgeffect.Contains(9))
                        bg.fgeffect.Add(9);


                    SetMidground(MidgroundType.HexagonOneColor, bg.midgroundseed);

                }
            }
            if (terrainType == TerrainType.Cave)
            {
                bg.fgtype = ForegroundType.Cave;
                bg.lightingtype = LightingType.Dark;
                bg.bgcurve = BackgroundCurveType.Double;

                // bgcolor2 is blended halfway toward the original bgcolor1 before either one
                // passes through CaveColor. Reordering these lines would blend against the already
                // converted color.
                bg.bgcolor2 = Color.Lerp(bg.bgcolor2, bg.bgcolor1, 0.5f);

                bg.bgcolor1 = CaveColor(bg.bgcolor1);

                bg.bgcolor2 = CaveColor(bg.bgcolor2);


                bg.circuitcolor = CaveColor(bg.circuitcolor);
                bg.circuitcolor2 = CaveColor(bg.circuitcolor2);
                // Each channel of the second circuit color is inverted after CaveColor, so 40
                // becomes 215 and 255 becomes 0.
                bg.circuitcolor2.R = (byte)(255 - bg.circuitcolor2.R);
                bg.circuitcolor2.G = (byte)(255 - bg.circuitcolor2.G);
                bg.circuitcolor2.B = (byte)(255 - bg.circuitcolor2.B);

                bg.particlecolor = CaveColor(bg.particlecolor);

                SetMidground(MidgroundType.BrickOneColor, bg.midgroundseed);
            }
            if (terrainType == TerrainType.Factory)
            {
                bg.fgtype = ForegroundType.Metal;
                bg.bgcurve = BackgroundCurveType.Flat;
                bg.groundtexnum = 5;

                // Average brightness of bgcolor1, doubled and floored at 0.1. For (51, 102, 153)
                // the average is (0.2 + 0.4 + 0.6) / 3 = 0.4, which gives a grey target of 0.8.
                float colorval = (bg.bgcolor1.R / 255.0f + bg.bgcolor1.G / 255.0f + bg.bgcolor1.B / 255.0f) / 3.0f;
                colorval *= 2;
                if (colorval < 0.1f)
                    colorval = 0.1f;
                // The blend amount is in [0.5, 1.0), so the result is at least half grey.
                bg.bgcolor1 = Color.Lerp(bg.bgcolor1, new Color(colorval, colorval, colorval), (float)rand.NextDouble() / 2 + 0.5f);

                colorval = (bg.bgcolor2.R / 255.0f + bg.bgcolor2.G / 255.0f + bg.bgcolor2.B / 255.0f) / 3.0f;
                if (colorval < 0.2f)
                    colorval = 0.2f;
                // Unlike bgcolor1, this average is not doubled; it is floored at 0.2, and the
                // blend amount is in [0.4, 1.0).
                bg.bgcolor2 = Color.Lerp(bg.bgcolor2, new Color(colorval, colorval, colorval), (float)rand.NextDouble() * 0.6f + 0.4f);

                colorval = (bg.particlecolor.R / 255.0f + bg.particlecolor.G / 255.0f + bg.particlecolor.B / 255.0f) / 3.0f;

                bg.particlecolor = Color.Lerp(bg.particlecolor, new Color(colorval, colorval, colorval), (float)rand.NextDouble() / 2 + 0.5f);

                colorval = (bg.circuitcolor.R / 255.0f + bg.circuitcolor.G / 255.0f + bg.circuitcolor.B / 255.0f) / 3.0f;
                // The circuit color becomes fully grey at its own average brightness.
                bg.circuitcolor = new Color(colorval, colorval, colorval);

                // Factory removes every foreground effect, including any added earlier.
                bg.fgeffect.Clear();


                SetMidground(MidgroundType.HexagonOneColor, bg.midgroundseed);
            }
            if (terrainType == TerrainType.Sky)
            {
                bg.bgcurve = BackgroundCurveType.Flat;
                bg.backgroundType = BackgroundType.Sky;

                // Each bgcolor2 channel is capped at 180.
                byte greencap = 180;
                if (bg.bgcolor2.R > greencap)
                    bg.bgcolor2.R = greencap;
                if (bg.bgcolor2.G > greencap)
                    bg.bgcolor2.G = greencap;
                if (bg.bgcolor2.B > greencap)
                    bg.bgcolor2.B = greencap;

                // When red and green differ by less than `brickheight`, red and blue are swapped.
                // For example, (150, 160, 90) becomes (90, 160, 150) if that difference of 10 is
                // below `brickheight`.
                if (Math.Abs(bg.bgcolor2.R - bg.bgcolor2.G) < brickheight)
                {
                    byte b = bg.bgcolor2.R;
                    bg.bgcolor2.R = bg.bgcolor2.B;
                    bg.bgcolor2.B = b;
                }
                // After the swap, bgcolor2 is moved halfway toward its own grey average.
                float whicolor = (bg.bgcolor2.R / 255.0f + bg.bgcolor2.G / 255.0f + bg.bgcolor2.B / 255.0f) / 3.0f;
                bg.bgcolor2 = Color.Lerp(bg.bgcolor2, new Color(whicolor, whicolor, whicolor), 0.5f);

                // The floor for bgcolor1 channels is 30 when `backgroundtex1` is `gradient`, and
                // 40 otherwise.
                byte mintheme = 30;
                if (bg.backgroundtex1 != gradient)
                    mintheme = 40;

                // Byte compound multiplication wraps modulo 256 in the default unchecked context,
                // so 200 becomes 144 while 10 becomes 20. The floor below is applied afterwards,
                // so 10 ends at 30 or 40.
                bg.bgcolor1.R *= 2;
                bg.bgcolor1.G *= 2;
                bg.bgcolor1.B *= 2;
                if (bg.bgcolor1.R < mintheme)
                    bg.bgcolor1.R = mintheme;
                if (bg.bgcolor1.G < mintheme)
                    bg.bgcolor1.G = mintheme;
                if (bg.bgcolor1.B < mintheme)
                    bg.bgcolor1.B = mintheme;
                
            }
            if (terrainType == TerrainType.Space)
            {
                // This needs numbgfx to offer at least one effect other than 3, or the
                // loop never ends.
                while (bg.bgeffect == 3)
                    bg.bgeffect = rand.Next(0, numbgfx);
                bg.backgroundType = BackgroundType.Sky;
                bg.bgcurve = BackgroundCurveType.Planet;
                // A random hue at saturation 0.8 and full value, with blue capped at 220.
                bg.bgcolor2 = HSV((float)rand.NextDouble(), 0.8f, 1f, 1f);
                if (bg.bgcolor2.B > 220)
                    bg.bgcolor2.B = 220;
                // Each pass moves the color 10% toward pure blue at the same blue level until red
                // plus green is at most 170. A starting sum of 300 takes about six passes (300,
                // 270, 243, 219, 197, 177, 159).
                while (bg.bgcolor2.R + bg.bgcolor2.G > 170)
                {
                    bg.bgcolor2 = Color.Lerp(bg.bgcolor2, new Color((byte)0, (byte)0, bg.bgcolor2.B), 0.1f);
                }
                // Both textures are rerolled until neither is `noisebig` or `gradient`, and either
                // `backgroundtex1` is clouds, cloudstwirl or transition or `backgroundtex2` is
                // clouds2, cloudstwirl or transition. The loop has no attempt limit, so the
                // texture arrays have to contain such a pair.
                while (bg.backgroundtex1 == noisebig || bg.backgroundtex2 == noisebig || bg.backgroundtex1 == gradient || bg.backgroundtex2 == gradient || (bg.backgroundtex1 != clouds && bg.backgroundtex2 != clouds2 && bg.backgroundtex1 != cloudstwirl && bg.backgroundtex2 != cloudstwirl && bg.backgroundtex1 != transition && bg.backgroundtex2 != transition))
                {
                    bg.backgroundtex1 = effecttextures1[rand.Next(0, effecttextures1.Length)];
                    bg.backgroundtex2 = effecttextures2[rand.Next(0, effecttextures2.Length)];
                }
                // Effect 1 gets a black bgcolor1. Any other effect gets a random dark color, with
                // value below 0.3 and saturation from 0.7 to 1.
                if (bg.bgeffect == 1)
                    bg.bgcolor1 = Color.Black;
                else
                bg.bgcolor1 = HSV((float)rand.NextDouble(), (float)rand.NextDouble() * 0.3f + 0.7f, (float)rand.NextDouble() * 0.3f, 1);

                bg.particlecolor = new Color(0.5f, 0.5f, 0.5f, 1.0f);




                // Both effect direction vectors are scaled to unit length.
                Vector2 n = new Vector2(bg.bgeffectx1, bg.bgeffecty1);
                n.Normalize();
                Vector2 n2 = new Vector2(bg.bgeffectx2, bg.bgeffecty2);
                n2.Normalize();
                bg.bgeffectx1 = n.X;
                bg.bgeffectx2 = n2.X;
                bg.bgeffecty1 = n.Y;
                bg.bgeffecty2 = n2.Y;

                bg.bgeffectx1 = 0;
                bg.bgeffecty1 = 2;

                bg.fgeffect.Add(5);
            }
            if (terrainType == TerrainType.Forest)
            {
                // Forest uses foreground color 3, or 1 while a sandstorm is active.
                bg.fgtype = ForegroundType.Brick;
                bg.fgtypecolor = 3;
                if (IsWeather(WeatherEffect.Sandstorm))
                    bg.fgtypecolor = 1;
                bg.bgcolor1 = ForestColor(bg.bgcolor1);
                bg.bgcolor2 = ForestColor(bg.bgcolor2);
                bg.circuitcolor = ForestColor(bg.circuitcolor);
                bg.circuitcolor2 = ForestColor(bg.circuitcolor2);
                // The first circuit color ends as a fixed brown.
                bg.circuitcolor = new Color(141, 107, 41);
                // The second circuit color is darkened halfway to black, so a channel of 200
                // becomes 100.
                bg.circuitcolor2 = Color.Lerp(bg.circuitcolor2, Color.Black, 0.5f);
                

                bg.particlecolor = ForestColor(bg.particlecolor);
                // A random secondary pattern in [0, maxbgpattern).
                bg.bgpattern2 = rand.Next(0, maxbgpattern);
                bg.bgcurve = BackgroundCurveType.Reverse;
                SetMidground(MidgroundType.Pillar, bg.midgroundseed);
                bg.decorationtype = DecorationType.Grass;
                // A one in five chance replaces grass with flowers.
                if (rand.Next(0, 5) == 0)
                    bg.decorationtype = DecorationType.Flowers;
            }
            if (terrainType == TerrainType.Ocean)
            {
                bg.fgtype = ForegroundType.Circuit;
                bg.fgtypecolor = 2;
                bg.backgroundType = BackgroundType.Sky;
                bg.bgcolor1 = OceanColor(bg.bgcolor1);
                bg.bgcolor2 = OceanColor(bg.bgcolor2);
                bg.circuitcolor = OceanColor(bg.circuitcolor);
                bg.circuitcolor2 = OceanColor(bg.circuitcolor2);
                // Ocean does not keep background effect 4; it becomes 0.
                if (bg.bgeffect == 4)
                    bg.bgeffect = 0;
                bg.particlecolor = OceanColor(bg.particlecolor);
                bg.bgcurve = BackgroundCurveType.Reverse;
                SetMidground(MidgroundType.BrickOneColor, bg.midgroundseed);
                // The water target alternates by wave parity. With a `playheight` of 720, even
                // waves get 260 and odd waves get 460.
                waterleveltarget = playheight / 2;
                if (wavenum % 2 == 0)
                    waterleveltarget -= 100;
                else
                    waterleveltarget += 100;
            }
            if (terrainType == TerrainType.Desert)
            {
                // Desert adds sunny and sandstorm weather only outside Mission mode. It forces
                // effect 1, a black bgcolor1 and no secondary pattern (-1).
                if (gamemode != GameMode.Mission)
                {
                weather.Add(new WeatherInstance(WeatherEffect.Sunny, 1));
                weather.Add(new WeatherInstance(WeatherEffect.Sandstorm, 1));
                }
                bg.bgeffect = 1;
                bg.fgtype = ForegroundType.Brick;
                bg.fgtypecolor = 1;
                bg.bgcurve = BackgroundCurveType.Planet;
                bg.bgcolor1 = Color.Black;
                bg.bgcolor2 = DesertColor(bg.bgcolor2);
                bg.particlecolor = DesertColor(bg.particlecolor);
                bg.bgpattern2 = -1;
            }
            // For a sandstorm on any terrain but Forest, or for Desert, the theme is rerolled
            // until neither background texture is `noisebig`. `nextgroundtexnum` is refreshed
            // before each reroll, and the circuit colors are volcanoized once the loop exits.
            if ((IsWeather(WeatherEffect.Sandstorm) && terrainType != TerrainType.Forest) || terrainType == TerrainType.Desert)
            {
                while (bg.backgroundtex2 == noisebig || bg.backgroundtex1 == noisebig)
                {
                    nextgroundtexnum = bg.groundtexnum;
                    RandomizeTheme(bg, bg.backgroundType);
                }

                bg.circuitcolor = VolcanoizeColor(bg.circuitcolor);
                bg.circuitcolor2 = VolcanoizeColor(bg.circuitcolor2);
            }
            // Weather timers are reset on every theme application, whatever the weather.
            thunderdelay = -1000;
            tornadodelay = 0;
            // Thunder picks one of two cloud textures at even odds. It then pulls bgcolor1 80%
            // toward its doubled grey average and bgcolor2 80% toward its halved one. A bgcolor2
            // average of 0.4 gives a 0.2 grey target.
            if (IsWeather(WeatherEffect.Thunder))
            {
                if (rand.Next(0, 2) == 0)
                {
                    bg.backgroundtex1 = clouds;
                }
                else
                {
                    bg.backgroundtex1 = cloudstwirl;
                }

                float whicolor = (bg.bgcolor1.R / 255.0f + bg.bgcolor1.G / 255.0f + bg.bgcolor1.B / 255.0f) / 3.0f;
                whicolor *= 2;
                bg.bgcolor1 = Color.Lerp(bg.bgcolor1, new Color(whicolor, whicolor, whicolor), 0.8f);

                whicolor = (bg.bgcolor2.R / 255.0f + bg.bgcolor2.G / 255.0f + bg.bgcolor2.B / 255.0f) / 3.0f;
                whicolor *= 0.5f;
                bg.bgcolor2 = Color.Lerp(bg.bgcolor2, new Color(whicolor, whicolor, whicolor), 0.8f);
            }
           
                // Every buzzsaw already in `enemies` is set to retract. The Factory saws added
                // further down are created after this loop, so it does not touch them.
                for (int i = 0; i < enemies.Count(); i++)
                {
                    if (enemies[i] is Buzzsaw)
                        (enemies[i] as Buzzsaw).retracting = true;
                }

            if (gamemode != GameMode.Mission)
            {
                // The scan runs from the end of the list. A metal-ground tile qualifies when it
                // has crystal id 0, or when the terrain is not Cave, and it also has to have
                // `save` false. Its terrain is cleared and its hit points set to twice MaxHP.
                for (int i = specialobjects.Count() - 1; i >= 0; i--)
                {
                    if (specialobjects[i].type == (int)SpecialTile.Type.MetalGround)
                    {
                        if (specialobjects[i].crystalid == 0 || terrainType != TerrainType.Cave)
                        {
                            if (!specialobjects[i].save)
                            {
                                ClearTerrainUnderMetalGround(i, 1);
                                specialobjects[i].hitpoints = specialobjects[i].MaxHP() * 2;
                            }
                        }
                    }
                }
                // Metal-block quotas: 1 by default, 2 for Factory, Forest and Volcano, 0 for Sky
                // and Space, and 9 for Desert. Cave starts at 6 and loses one per crystal tile on
                // a coin flip, then is clamped to [0, 2].
                metalblockdelay = 0;
                metalblocksremaining = 1;
                if (terrainType == TerrainType.Factory || terrainType == TerrainType.Forest || terrainType == TerrainType.Volcano)
                    metalblocksremaining = 2;
                if (terrainType == TerrainType.Cave)
                {
                    metalblocksremaining = 6;
                    for (int i = 0; i < specialobjects.Count(); i++)
                    {
                        if (specialobjects[i].crystalid > 0)
                        {
                            if (rand.Next(0, 2) == 0)
                                metalblocksremaining--;
                        }
                    }
                    // The clamp means Cave only drops below 2 after at least five of its coin
                    // flips land. With three crystal tiles the result is always 2.
                    if (metalblocksremaining > 2)
                        metalblocksremaining = 2;
                    if (metalblocksremaining < 0)
                        metalblocksremaining = 0;
                }
                if (terrainType == TerrainType.Sky || terrainType == TerrainType.Space)
                    metalblocksremaining = 0;
                if (terrainType == TerrainType.Desert)
                    metalblocksremaining = 9;

                // Factory places two buzzsaws, one in the upper half between y 40 and half the
                // play height, and one lower, between half the play height and 100 above the
                // bottom. A position is accepted only when none of 16 points on a 30-unit circle
                // around it, shifted by the camera, reports terrain type 2.
                if (terrainType == TerrainType.Factory)
                {
                    Vector2 randpos = Vector2.Zero;
                    bool okay = false;
                    int done = 2000;

                    // Up to 2000 positions are tried. If none passes, the last random position is
                    // used anyway.
                    while (!okay && done > 0)
                    {
                        done--;
                        randpos = new Vector2(rand.Next(0, Main.playwidth), rand.Next(40, playheight / 2));
                        okay = true;
                        for (int i = 0; i < 16; i++)
                        {

                            if (TerrainCheckSpecific(randpos + AngleToVector(MathHelper.TwoPi * i / 16) * 30 + new Vector2(-Main.camera, 0)) == 2)
                            {
                                okay = false;
                            }
                        }
                    }

                    Buzzsaw b = new Buzzsaw(randpos, -1, true);
                    // The new saws start fully retracted and do not get the `retracting` flag set
                    // above.
                    b.retractpercent = 1;
                    enemies.Add(b);

                    okay = false;
                    done = 2000;
                    while (!okay && done > 0)
                    {
                        done--;
                        randpos = new Vector2(rand.Next(0, Main.playwidth), rand.Next(playheight / 2, playheight-100));
                        okay = true;
                        for (int i = 0; i < 16; i++)
                        {

                            if (TerrainCheckSpecific(randpos + AngleToVector(MathHelper.TwoPi * i / 16) * 30 + new Vector2(-Main.camera, 0)) == 2)
                            {
                                okay = false;
                            }
                        }
                    }

                    b = new Buzzsaw(randpos, 1, true);
                    b.retractpercent = 1;
                    enemies.Add(b);

                    // Platforms with no conveyor direction are broken first. If no conveyor
                    // platforms remain, all intact platforms are replaced; otherwise only 1 to 3
                    // are.
                    for (int i = specialobjects.Count() - 1; i >= 0; i--)
                    {
                        if (specialobjects[i].type == (int)SpecialTile.Type.Platform && specialobjects[i].conveyordirection == 0)
                        {
                            specialobjects[i].broken = true;
                        }
                    }

                    bool nocons = true;
                    for (int i = specialobjects.Count() - 1; i >= 0; i--)
                    {
                        if (specialobjects[i].type == (int)SpecialTile.Type.Platform && specialobjects[i].conveyordirection != 0)
                        {
                            nocons = false;
                        }
                    }
                    if (nocons)
                    {
                        CreateAllPlatforms(100);
                    }
                    else
                    {
                        CreateAllPlatforms(rand.Next(1, 4));
                    }
                }
                else
                {
                    // On every other terrain outside Mission mode, all platforms are broken before
                    // up to 100 are rebuilt.
                    for (int i = specialobjects.Count() - 1; i >= 0; i--)
                    {
                        if (specialobjects[i].type == (int)SpecialTile.Type.Platform)
                        {
                            specialobjects[i].broken = true;
                        }
                    }
                    CreateAllPlatforms(100);
                }
            }
            // The crusher texture is loaded only on Factory and only when not already held; on
            // other terrains the reference is dropped.
            if (terrainType == TerrainType.Factory)
            {
                if (crusher == null)
                    crusher = Content.Load<Texture2D>("crusher");
            }
            else
            {
                if (crusher != null)
                    crusher = null;
            }
            // The lighting type may have been changed above (Cave sets Dark), so the lighting
            // texture is updated last.
            LoadTerrainGraphics();
        }
        /// <summary>
        /// Any lighting type other than Normal needs the cave light texture. Normal lighting drops
        /// the reference.
        /// </summary>
        public void LoadTerrainGraphics()
        {
            
            if (bg.lightingtype != LightingType.Normal)
            {
                if (cavelight == null)
                    cavelight = Content.Load<Texture2D>("cavelight");
            }
            else
            {
                if (cavelight != null)
                    cavelight = null;
            }
            
        }
        /// <summary>
        /// Cave blocks are created with `vacuum` set. Other terrains reset the shared crystal id
        /// counter to 32 first.
        /// </summary>
        public static void CreateARandomMetalBlock()
        {
            bool vacuum = false;
            if (Main.terrainType == Main.TerrainType.Cave)
                vacuum = true;
            if (!vacuum)
                SpecialTile.nextcrystalid = 32;
            int minspace = 50;
            // The outer loop body runs exactly once. Each pass of the while loop is one placement
            // attempt.
            for (int times = 1; times > 0; times--)
            {
                int creationattempt = 0;
                bool okay = false;
                while (!okay)
                {
                    creationattempt++;

                    okay = true;
                    // Width and height are redrawn until the area is between 10000 and 40000.
                    // Volcano then redraws width in [100, 250) without rechecking area, so height
                    // 60 with width 100 gives 6000.
                    int randheight = rand.Next(50, 300);
                    int randwidth = rand.Next(50, 400);
                    while (randwidth * randheight < 10000 || randwidth*randheight>40000)
                    {
                        randheight = rand.Next(50, 300);
                        randwidth = rand.Next(50, 400);
                    }

                    if (terrainType == TerrainType.Volcano)
                        randwidth = rand.Next(100, 250);

                    List<SpecialTile> stickwith = new List<SpecialTile>();
                    Rectangle rect = Rectangle.Empty;
                    // Desert and Volcano always attach the block to an existing metal-ground tile.
                    // Other terrains do so two times in three and otherwise place it in free
                    // space.
                    if (rand.Next(0, 3) != 0 || terrainType == TerrainType.Desert || terrainType == TerrainType.Volcano)
                    {
                        int tries = 10;
                        bool badrect = false;
                        do
                        {
                            tries--;
                            badrect = false;
                            // The anchor is redrawn until it is a metal-ground tile that overlaps
                            // the play height vertically and is below its MaxHP. This loop has no
                            // limit, so at least one such tile has to exist.
                            do
                            {
                                stickwith.Clear();
                                stickwith.Add(specialobjects[rand.Next(0, specialobjects.Count())]);
                            }
                            while (stickwith[0].type != (int)SpecialTile.Type.MetalGround || stickwith[0].rect.Bottom < 0 || stickwith[0].rect.Top > playheight || stickwith[0].hitpoints >= stickwith[0].MaxHP());
                            try
                            {
                                int itesttest = 10;
                                // Direction 0 puts the block above the anchor, 1 below, 2 to the
                                // right and 3 to the left; Desert and Volcano only use above.
                                // `rect` is not reset between tries, so once it has a nonzero
                                // width and fits the play height, this loop does not run again.
                                while ((rect.Width == 0 || rect.Top < 0 || rect.Bottom > Main.playheight) && itesttest>0)
                                {
                                    itesttest--;
                                
                                    int goatdirection = rand.Next(0, 4);

                                    if (Main.terrainType == TerrainType.Desert || Main.terrainType == TerrainType.Volcano)
                                        goatdirection = 0;
                                    switch (goatdirection)
                                    {
                                        // Random.Next throws ArgumentOutOfRangeException when its
                                        // upper bound is below its lower bound, for example a
                                        // 100-wide anchor with a 150-wide block. The catch below
                                        // turns that into a bad try.
                                        case 0: rect = new Rectangle(rand.Next(stickwith[0].rect.Left, stickwith[0].rect.Right - randwidth), stickwith[0].rect.Top - randheight, randwidth, randheight); break;
                                        case 1: rect = new Rectangle(rand.Next(stickwith[0].rect.Left, stickwith[0].rect.Right - randwidth), stickwith[0].rect.Bottom, randwidth, randheight); break;
                                        case 2: rect = new Rectangle(stickwith[0].rect.Right, rand.Next(stickwith[0].rect.Top, stickwith[0].rect.Bottom - randheight), randwidth, randheight); break;
                                        default: rect = new Rectangle(stickwith[0].rect.Left - randwidth, rand.Next(stickwith[0].rect.Top, stickwith[0].rect.Bottom - randheight), randwidth, randheight); break;
                                    }
                                }

                                // The X position is shifted by one play width when the right edge
                                // lies at or beyond the right edge, or left of zero.
                                if (rect.Right >= playwidth)
                                    rect.X -= playwidth;
                                else if (rect.Right < 0)
                                    rect.X += playwidth;

                                if (terrainType == TerrainType.Desert || terrainType == TerrainType.Volcano)
                                {
                                    // A block too close to the top is rejected, and its height
                                    // shrinks by 50 for the next try, down to 64 (120 becomes 70,
                                    // then 64).
                                    if (rect.Y < screentopthreshold + 150)
                                    {
                                        badrect = true;
                                        randheight -= 50;
                                        if (randheight < 64)
                                            randheight = 64;
                                    }
                                }

                                if (!badrect)
                                {
                                    if (itesttest == 0)
                                        badrect = true;

                                    // `stickwith` gathers every tile with the anchor's Y, width
                                    // and height, including the anchor itself. These tiles are
                                    // exempt from the spacing test below.
                                    for (int i = 0; i < specialobjects.Count(); i++)
                                    {
                                        if (specialobjects[i].rect.Y == stickwith[0].rect.Y && specialobjects[i].rect.Width == stickwith[0].rect.Width && specialobjects[i].rect.Height == stickwith[0].rect.Height)
                                        {
                                            stickwith.Add(specialobjects[i]);
                                            badrect = false;
                                        }
                                    }
                                }
                            }
                            catch(ArgumentOutOfRangeException)
                            {
                                badrect = true;
                            }
                            // A rectangle that fits vertically and is not marked bad ends the
                            // tries. After ten failed tries the attempt is marked not okay.
                            if (rect.Top >= 0 && rect.Bottom <= playheight && !badrect)
                                break;
                        } while (tries > 0);
                        if (rect.Top < 0 || rect.Bottom > playheight || badrect)
                            okay = false;
                    }
                    else
                    {
                        // Free placement keeps a 50-unit margin inside the top and bottom screen
                        // thresholds.
                        rect = new Rectangle(rand.Next(0, playwidth - randwidth), rand.Next(screentopthreshold+minspace, Main.playheight - screenbottomthreshold - randheight - minspace), randwidth, randheight);
                    }

                    // A copy shifted one play width to the left covers the wrapped view. Both
                    // rectangles get a 50-unit margin for the spacing test.
                    Rectangle rect2 = rect;
                    rect2.X -= playwidth;
                    Rectangle inflateright = rect;
                    inflateright.Inflate(minspace, minspace);
                    Rectangle inflateright2 = rect2;
                    inflateright2.Inflate(minspace, minspace);
                    // The player box is 80 wide and 120 tall, relative to the camera. A block
                    // overlapping it in either copy is rejected.
                    Rectangle plrrect = new Rectangle((int)player.position.X - 40 - camera, (int)player.position.Y - 90, 80, 120);
                    if (rect.Intersects(plrrect) || rect2.Intersects(plrrect))
                        okay = false;
                    if (okay)
                    {
                        for (int i = 0; i < specialobjects.Count(); i++)
                        {
                            // Only damaged metal ground outside `stickwith` blocks placement.
                            // Tiles at full HP may overlap the padded rectangle.
                            if (specialobjects[i].type == (int)SpecialTile.Type.MetalGround && !stickwith.Contains(specialobjects[i]) && inflateright.Intersects(specialobjects[i].rect) && specialobjects[i].hitpoints < specialobjects[i].MaxHP())
                            {
                                okay = false;
                                break;
                            }
                            else if (specialobjects[i].type == (int)SpecialTile.Type.MetalGround && !stickwith.Contains(specialobjects[i]) && inflateright2.Intersects(specialobjects[i].rect) && specialobjects[i].hitpoints < specialobjects[i].MaxHP())
                            {
                                okay = false;
                                break;
                            }
                        }
                    }
                    if (okay)
                    {
                        // The crystal id counter is restored before each extra copy, so every copy
                        // is created from the same starting id. `save` is false on each copy,
                        // which makes them the tiles ApplyTheme clears on the next theme change.
                        byte prevcryst = SpecialTile.nextcrystalid;
                        SpecialTile t = Main.CreateMetalGround(rect, true, null, vacuum);
                        t.save = false;
                        SpecialTile.nextcrystalid = prevcryst;
                        t = Main.CreateMetalGround(rect2, true, null, vacuum);
                        t.save = false;

                        // A block starting left of zero gets a third copy one play width to the
                        // right.
                        if (rect.X < 0)
                        {
                            rect2 = rect;
                            rect2.X += playwidth;
                            SpecialTile.nextcrystalid = prevcryst;
                            t = Main.CreateMetalGround(rect2, true, null, vacuum);
                            t.save = false;
                        }
                    }

                    // After 31 attempts the loop ends with no block placed.
                    if (creationattempt > 30)
                        okay = true;
                }
            }
        }
        /// <summary>
        /// Desert gets no platforms. The length budget is 200–599 by default, 300–599 on Factory,
        /// 700 on Sky, 1100 on Forest and 600 on Volcano.
        /// </summary>
        public static void CreateAllPlatforms(int platforms)
        {
            if (Main.terrainType == TerrainType.Desert)
                return;
            int total = rand.Next(200, 600);
            if (Main.terrainType == TerrainType.Factory)
                total = rand.Next(300, 600);
            if (Main.terrainType == TerrainType.Sky)
                total = 700;
            if (Main.terrainType == TerrainType.Forest)
                total = 1100;
            if (Main.terrainType == TerrainType.Volcano)
                total = 600;

            // The budget scales with the play area. A 700 budget with a play width twice the
            // screen width and equal heights becomes 1400.
            total = (int)(total * (float)Main.playheight / Main.screenheight);
            total = (int)(total * (float)Main.playwidth / Main.screenwidth);

            // For each requested platform, the first intact platform among the entries present at
            // the start is broken. A request of 100 therefore breaks every intact platform when
            // there are at most 100.
            int jimmylimit = specialobjects.Count();
            for (int i = 0; i < platforms; i++)
            {
                int epic = 0;
                while (epic < jimmylimit && (epic < specialobjects.Count() && (specialobjects[epic].broken || specialobjects[epic].type != (int)SpecialTile.Type.Platform)))
                {
                    epic++;
                }
                if (epic < jimmylimit && epic < specialobjects.Count())
                {
                    specialobjects[epic].broken = true;
                }
            }

            // The horizontal length of every platform still intact is taken from the budget before
            // new ones are laid.
            for (int i = 0; i < specialobjects.Count(); i++)
            {
                if (specialobjects[i].type == (int)SpecialTile.Type.Platform && !specialobjects[i].broken)
                {
                    total -= specialobjects[i].pos2.X - specialobjects[i].pos1.X;
                }
            }

            int minLength = 100;
            int maxLength = 300;
            if (Main.terrainType == TerrainType.Forest)
            {
                minLength = 200;
                maxLength = 350;
            }


            // Each outer pass lays one chain of connected segments. `platforms` only gates the
            // loop and is not decremented.
            while (total > minLength && platforms > 0)
            {
                int miny = 100;
                int maxy = playheight - 100;
                Vector2 prevpoint = Vector2.Zero;
                // The chain start uses the default Y range of 100 to 100 above the bottom. The
                // terrain-specific `maxy` set below only limits where segments may end.
                Vector2 firstpoint = new Vector2(rand.Next(0, playwidth), rand.Next(miny, maxy + 1));
                int segments = rand.Next(1, 4);
                bool great = true;
                int direction = 0;
                int length = 0;

                if (Main.terrainType == TerrainType.Factory)
                {
                    segments++;
                    maxy = playheight - 100;
                    // Factory conveyors run at speed 1 in a random direction, or at 3 one time in
                    // ten.
                    direction = rand.Next(0, 2) * 2 - 1;
                    if (rand.Next(0, 10) == 0)
                        direction *= 3;
                }

                if (Main.terrainType == TerrainType.Forest)
                {
                    segments++;
                    maxy = playheight - 250;
                }

                if (Main.terrainType == TerrainType.Volcano)
                {
                    maxy = 450;
                }

                float slope = 0;

                // Two times in three the slope is flat; otherwise its size is in [0.5, 1) with a
                // random sign.
                if (rand.Next(0, 3) == 0)
                    slope = (float)rand.NextDouble() / 2 + 0.5f;
                if (rand.Next(0, 2) == 0)
                    slope = -slope;
                while (great)
                {
                    // The start X is wrapped into [0, playwidth) before each segment.
                    while (firstpoint.X >= playwidth)
                    {
                        prevpoint.X -= playwidth;
                        firstpoint.X -= playwidth;
                    }
                    while (firstpoint.X < 0)
                    {
                        prevpoint.X += playwidth;
                        firstpoint.X += playwidth;
                    }

                    prevpoint = firstpoint;
                    // Segment length is drawn below the remaining budget and clamped into
                    // [minLength, maxLength]. With a budget of 250, a draw of 80 becomes 100.
                    length = (int)MathHelper.Clamp(rand.Next(0, total), minLength, maxLength);
                    firstpoint.X += length;
                    firstpoint.Y += length * slope;

                    bool hasobstacle = false;

                    // A segment crossing any intact platform is an obstacle. On Forest, one time
                    // in four that is ignored.
                    foreach (SpecialTile t in specialobjects)
                    {
                        if (t.type == (int)SpecialTile.Type.Platform && !t.broken)
                        {
                            if(LineSegmentIntersection(new Vector2(t.pos1.X, t.pos1.Y), new Vector2(t.pos2.X, t.pos2.Y), firstpoint, prevpoint))
                                hasobstacle = true;
                        }
                    }

                    if (Main.terrainType == TerrainType.Forest)
                    {
                        if (rand.Next(0, 4) == 0)
                            hasobstacle = false;
                    }

                    // An accepted segment becomes a platform, and conveyors get `rolldown` 0.
                    if (firstpoint.Y >= miny && firstpoint.Y <= maxy && !hasobstacle)
                    {
                        SpecialTile stk = CreatePlatform(prevpoint, firstpoint);
                        stk.conveyordirection = direction;
                        if (direction != 0)
                            stk.rolldown = 0;
                        if (Main.terrainType == TerrainType.Forest)
                        {
                            stk.platformtype = 1;
                            stk.vineburncenter = (stk.pos1.X + stk.pos2.X) / 2;
                            // Forest platforms burn from their middle, with a start time of minus
                            // half the length minus 30. A 200-long platform gets -130.
                            stk.vineburntime = (stk.pos2.X - stk.pos1.X) / 2 * -1;
                            stk.vineburntime -= 30;
                        }

                        // The next segment's slope is redrawn until it differs from this one, so
                        // every bend changes angle. From a flat segment, each redraw has a one in
                        // three chance of a slope.
                        float prevslope = slope;
                        while (prevslope == slope)
                        {
                            slope = 0;
                            if (rand.Next(0, 3) == 0)
                                slope = (float)rand.NextDouble() / 2 + 0.5f;
                            if (rand.Next(0, 2) == 0)
                                slope = -slope;
                        }

                        total -= length;
                        segments--;
                    }
                    else
                    {
                        // A rejected segment ends the chain, and the outer loop starts a new chain
                        // at a new random point.
                        segments = 0;
                    }

                    // The chain stops when its segment count is used up or the budget is no longer
                    // above the minimum length.
                    if (segments <= 0 || total <= minLength)
                        break;
                }
            }
        }
    }
}
