/*
 * Sets up a Satan player shot: it allocates a screen-sized render target and depth buffer, and
 * flags itself to pierce barriers and defense, ignore time slow, draw itself and stay alive
 * off-screen. It starts in the chargeup step with frame -1, an empty tentacle list and one Hell
 * portal of zero size at the origin. Init() is called last, after these fields are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main
    {
        public partial class Satan : PlayerShot
        {
            List<DimensionalPortal> portal;
            int frame;
            int totalframe;
            public Step step;
            Texture2D spellcircles;
            float percent;
            float portalradius;
            float spellcircleangle;
            float maxhearttimer = 120;
            float heartvolume = 1;
            RenderTarget2D target;
            DepthStencilBuffer buffer;
            List<Particle3D> tentacles;
            int hearttimer;
            public Font font;

            public Satan()
            {
                target = new RenderTarget2D(device, screenwidth, screenheight, 1, SurfaceFormat.Bgr32);
                buffer = new DepthStencilBuffer(device, screenwidth, screenheight, DepthFormat.Depth16);
                piercebarriers = true;
                piercedefense = true;
                timeslowimmune = true;
                overridedraw = true;
                deletewhenoffscreen = false;
                portal = new List<DimensionalPortal>();
                portal.Add(new DimensionalPortal(Vector2.Zero, 0, 0, Vector2.Zero, clouds, Color.White, true, DimensionalPortal.PortalType.Hell));
                // Takes the spell circle texture from an Exgal in enemies, the last one found if
                // there are several, and falls back to the static texture when there is none.
                for (int i = 0; i < enemies.Count(); i++) //get spell circle texture
                {
                    if (enemies[i] as Exgal != null)
                    {
                        spellcircles = (enemies[i] as Exgal).GetSpellTexture();
                    }
                }
                if (spellcircles == null)
                {
                    spellcircles = Exgal.GetSpellTextureStatic();
                }
                spellcircleangle = 0;
                portalradius = 0;
                step = Step.chargeup;
                frame = -1;
                tentacles = new List<Particle3D>();
                Sound.Play("beastrumble", 1f, 0);
                originalshottypes = new int[0];
                // Goes from the end so that indices not yet visited stay valid if RemoveFromBottom
                // takes the entry out of this list.
                for (int i = enemiesbottomlayer.Count() - 1; i >= 0; i--)
                {
                    if (enemiesbottomlayer[i] as Exgal != null)
                    {
                        enemiesbottomlayer[i].RemoveFromBottom();
                    }
                }
                Init();
            }
        }
    }
}
