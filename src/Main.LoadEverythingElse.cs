using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#if WINDOWS
using System.Windows.Forms;
namespace kitty
{
    public partial class Main : Game
    {
        public void LoadEverythingElse(bool OnlyCount)
        {
            device = graphics.GraphicsDevice;
            Enemy.Content = Content;

            clouds = Content.Load<Texture2D>("clouds");
            transition = Content.Load<Texture2D>("transition");
            clouds2 = Content.Load<Texture2D>("clouds2");
            cloudspixel = Content.Load<Texture2D>("cloudspixel");
            cloudstwirl = Content.Load<Texture2D>("cloudstwirl");
            noisebig = Content.Load<Texture2D>("noisebig");
            stainedglass = Content.Load<Texture2D>("stainedglass");
            gradient = Content.Load<Texture2D>("gradient");
            gradienttrans = Content.Load<Texture2D>("gradienttrans");
            gradientmirror = Content.Load<Texture2D>("gradientmirror");
            hexagon = Content.Load<Texture2D>("hexagon");
            circle = Content.Load<Texture2D>("circle");
            grid = Content.Load<Texture2D>("grid");
            whoosh = Content.Load<Texture2D>("whoosh");
            imgtitle = Content.Load<Texture2D>("title");
            background1 = Content.Load<Texture2D>("circuitglow");
            noise = Content.Load<Texture2D>("noise");
            terraincollision = Content.Load<Texture2D>("testterrain");
            terrainmap = TextureTo2DArray(terraincollision);
            shotgraphics = Content.Load<Texture2D>("shotsheet");
            particlegraphics = Content.Load<Texture2D>("effects");
            itemgraphic = Content.Load<Texture2D>("items");
            pauseborder = Content.Load<Texture2D>("pauseborder");
            enemyparts = Content.Load<Texture2D>("parts");
            binary = Content.Load<Texture2D>("binary");
            bigexplosion = Content.Load<Texture2D>("awesomeexplosion");
            groundcolormap = Content.Load<Texture2D>("colordistribution");
            groundcolormapchess = Content.Load<Texture2D>("colordistributionchess");
            textbg = Content.Load<Texture2D>("textbg");
            loading = Content.Load<Texture2D>("loading");
            emptylevel = Content.Load<Texture2D>("emptylevel");
            imgnew = Content.Load<Texture2D>("new");
            rainbow = Content.Load<Texture2D>("rainbow");
            spherecolors = Content.Load<Texture2D>("spherecolors");
            rainrainbow = Content.Load<Texture2D>("rainrainbow");
            superrainbow = Content.Load<Texture2D>("superrainbow");
            specialtiles = Content.Load<Texture2D>("specialtiles");
            editbar = Content.Load<Texture2D>("editbar");
            score = Content.Load<Texture2D>("score");
            happyfunmedal = Content.Load<Texture2D>("happyfunmedal");
            scrollbar = Content.Load<Texture2D>("scrollbar");
            watergfx = Content.Load<Texture2D>("water");
            lavagfx = Content.Load<Texture2D>("lava");
            dialoguebox = Content.Load<Texture2D>("dialoguebox");
            stagelocked = Content.Load<Texture2D>("locked");
            imgcheat = Content.Load<Texture2D>("cheat");
            filmtex = Content.Load<Texture2D>("film");
            portalgfx = Content.Load<Texture2D>("portal");
            rain = Content.Load<Texture2D>("rain");
            rain2 = Content.Load<Texture2D>("rain2");
            clock = Content.Load<Texture2D>("clock");
            warning = Content.Load<Texture2D>("warning");
            brickplatform = Content.Load<Texture2D>("brickplatform");
            anglegrid = Content.Load<Texture2D>("anglegrid");
            ParticleIthirandh.particlegraphics = particlegraphics;
            savantshirt = Content.Load<Texture2D>("savantshirt");
            savantwindow = Content.Load<Texture2D>("savantwindows");
            lastblurtexture = new Texture2D(device, screenwidth, screenheight);

            effect3d = Content.Load<Effect>("3deffects");
            distortEffect = Content.Load<Effect>("refraction");
            circuitEffect = Content.Load<Effect>("circuitfx");
            missionStartEffect = Content.Load<Effect>("missionstart");
            circuitEffectUgly = Content.Load<Effect>("circuitfxugly");
            circuitEffect2 = Content.Load<Effect>("circuitfx2");
            playerEffect = Content.Load<Effect>("playerfx");
            playerEffectOutline = Content.Load<Effect>("playerfx-outline");
            playerEffectRainbow = Content.Load<Effect>("playerfxrainbow");
            savantEffect = Content.Load<Effect>("savantfx");
            savantEffectCustom = Content.Load<Effect>("savantfxcustom");
            invincEffect = Content.Load<Effect>("invinceffect");
            invincEffectEnemy = Content.Load<Effect>("invinceffectenemy");
            hixantEffect = Content.Load<Effect>("hixantfx");
            hixantDistortEffect = Content.Load<Effect>("hixantdistort");
            enemyEffect = Content.Load<Effect>("enemyfx");
            enemyEffectNoRandom = Content.Load<Effect>("enemyfx");
            enemyEffectD = Content.Load<Effect>("enemyfx-dayelo");
            enemyEffectF = Content.Load<Effect>("enemyfx-friendly");
            enemyEffectH = Content.Load<Effect>("enemyfx-hue");
            enemyEffectS = Content.Load<Effect>("enemyfx-delta");
            portalEffect = Content.Load<Effect>("portalfx");
            VirsEffect = Content.Load<Effect>("virsfx");
            TankEffect = Content.Load<Effect>("tankfx");
            screenEffect = Content.Load<Effect>("screenfx");
            menuLightningEffect = Content.Load<Effect>("menulightning");
            menuLightningEffectTitle = Content.Load<Effect>("menulightningtitle");
            healthBarEffect = Content.Load<Effect>("healthbar");
            textEffect = Content.Load<Effect>("text");
            cursorEffect = Content.Load<Effect>("cursor");
            windowEffect = Content.Load<Effect>("window");
            gradientEffect = Content.Load<Effect>("gradientfx");
            thresholdEffect = Content.Load<Effect>("threshold");
            thresholdEffectGradient = Content.Load<Effect>("thresholdgradient");
            thresholdEffectRainbow = Content.Load<Effect>("thresholdrainbow");
            transitionEffect = Content.Load<Effect>("transfx");
            transitionEffect2 = Content.Load<Effect>("transfx2");
            auroraEffect = Content.Load<Effect>("aurora");
            tubeEffect = Content.Load<Effect>("tubefx");
            waterEffect = Content.Load<Effect>("waterfx");
            lavaEffect = Content.Load<Effect>("lavafx");
            windEffect = Content.Load<Effect>("windfx");
            tornadoEffect = Content.Load<Effect>("tornadofx");
            warningfx = Content.Load<Effect>("warningfx");
            bgcorridorfx = Content.Load<Effect>("bgcorridorfx");
            explode3d = Content.Load<Effect>("explode3d");
            secretmenufx = Content.Load<Effect>("secretmenu");

            bgfx = new Effect[numbgfx];
            for (int i = 0; i < numbgfx; i++)
                bgfx[i] = Content.Load<Effect>("bgfx" + (i + 1));

            dbuffer = new DepthStencilBuffer(device, screenwidth, screenheight, DepthFormat.Depth24);
            pixeltrailtarget = new RenderTarget2D(device, screenwidth, screenheight, 1, SurfaceFormat.Color, RenderTargetUsage.DiscardContents);
            watertarget = new RenderTarget2D(device, screenwidth, 1, 1, SurfaceFormat.Bgr32, RenderTargetUsage.DiscardContents);
            rtarget2 = new RenderTarget2D(device, screenwidth, screenheight, 1, SurfaceFormat.Color, RenderTargetUsage.DiscardContents);
            bgtarget = new RenderTarget2D(device, screenwidth, screenheight, 1, SurfaceFormat.Color, RenderTargetUsage.DiscardContents);
            distorttarget = new RenderTarget2D(device, screenwidth, screenheight, 1, SurfaceFormat.Color, RenderTargetUsage.DiscardContents);
            pausetarget = new RenderTarget2D(device, screenwidth, screenheight, 1, SurfaceFormat.Bgr32, RenderTargetUsage.DiscardContents);

            pixelizetarget = new RenderTarget2D(device, screenwidth, screenheight, 1, SurfaceFormat.Color, RenderTargetUsage.DiscardContents);
            lighttarget = new RenderTarget2D(device, screenwidth, screenheight, 1, SurfaceFormat.Bgr32, RenderTargetUsage.DiscardContents);
            maintarget = new RenderTarget2D(device, screenwidth, screenheight, 1, SurfaceFormat.Bgr32, RenderTargetUsage.DiscardContents);
            temptarget = new RenderTarget2D(device, screenwidth, screenheight, 1, SurfaceFormat.Bgr32, RenderTargetUsage.DiscardContents);

            effecttextures1 = new Texture2D[] { clouds, transition, gradient, cloudstwirl, noisebig, stainedglass, cloudspixel };
            effecttextures2 = new Texture2D[] { clouds2, transition, gradient, cloudstwirl, noisebig, stainedglass, cloudspixel };
            effecttexturenames = new string[] { "Clouds", "Spiked", "Gradient", "Swirly", "Noise", "Stained Glass", "Pixel Clouds" };
            effecttextureorder = new int[] { 0, 6, 1, 3, 4, 5, 2 };

            EnemyInfo.AddBreaksInEnemyDescriptions();

            LoadTitleImage();
        }

        public void UpdateGraphicModifiers()
        {
            lock (Content)
            {
                if (Cheats.Active(Cheat.Pumpkin))
                    enemytexture[15] = Content.Load<Texture2D>("enemies16-ex");
                else
                    enemytexture[15] = Content.Load<Texture2D>("enemies16");

                if (Cheats.Active(Cheat.Fruit))
                    shotgraphics = Content.Load<Texture2D>("shotsheetfruit");
                else
                    shotgraphics = Content.Load<Texture2D>("shotsheet");
            }
        }

        protected override void UnloadContent()
        {
            Content.Unload();
        }
    }
}
#endif
