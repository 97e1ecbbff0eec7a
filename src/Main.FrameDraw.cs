/*
 * Renders one frame: it picks what to draw from gamemode, then stacks shared layers on top in a
 * fixed order. Those layers are cheats, achievement popups, video captions, replay boundary
 * dimming, the replay console, two transition fades with loading-screen art and lettering, the
 * first queued menu message, and save or download status panels. When the display width is not
 * 800, there are side borders or the game is exiting, finaltarget is then copied to the back
 * buffer between black bars. Several branches return early, skipping every later layer for that
 * frame. Generators seeded from loadingseed make the jittered lettering repeat identically from
 * frame to frame.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Microsoft.Xna.Framework.Media;



namespace kitty
{
    public partial class Main : Game
    {

        /// <summary>
        /// Runs once per frame from the XNA game loop. Each return below leaves both locks, because
        /// lock statements release on any exit. Any layer placed after a return is skipped for the
        /// frames that take that return.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {

            // Holding both the batch and its device means code that locks the same objects cannot
            // begin its own batch or switch render targets halfway through this frame.
            lock (spriteBatch)
            {
                lock (spriteBatch.GraphicsDevice)
                {
                    isDrawing = true;

                    // Until the start screen reports done, it is the only thing drawn, and none of
                    // the counters below advance.
                    if (!Startscreen.done)
                    {
                        Startscreen.Draw(spriteBatch, font, background2, enemytexture[15]);
                        return;
                    }
                    else if (NoStartUntilBackspace == true)
                    {
                        // With NoStartUntilBackspace set, the frame is just a black screen on the
                        // default target.
                        device.SetRenderTarget(0, null);
                        device.Clear(ClearOptions.Target, Color.Black, 1, 0);
                        return;
                    }

                    // updategame counts down once per drawn frame and stops at zero. The check
                    // keeps it from going negative.
                    if (updategame > 0)
                    {
                        updategame -= 1;
                    }

                    // drawfps counts frames that actually reach drawing. framesskipped is reset
                    // here because a frame was drawn.
                    drawfps++;

                    framesskipped = 0;

                    // While freezeuntildraw is above zero, it is spent one per frame. Only a fully
                    // opened main menu (menupercent 1) turns the frozen frame into plain black;
                    // other modes still draw normally.
                    if (freezeuntildraw > 0)
                    {
                        freezeuntildraw -= 1;

                        if (gamemode == GameMode.MainMenu && menupercent == 1)
                        {
                            device.SetRenderTarget(0, null);
                            device.Clear(ClearOptions.Target, Color.Black, 1, 0);
                            return;
                        }
                    }

                    // While a replay records video, nothing is drawn until ten frames before
                    // startborder. For example, with startborder 500, frames 0 to 490 produce no
                    // picture. A startborder below 10 suppresses no frames.
                    if (gamemode != GameMode.ReplayMenu && ReplayMenu.replayMode == ReplayMenu.ReplayMode.RecordVideo)
                    {
                        // The subtraction is cast to ulong only after the >= 10 test. That keeps
                        // startborder - 10 from going negative and wrapping to a huge unsigned
                        // value that would suppress every frame.
                        if (ReplayMenu.startborder >= 10 && totalframes <= (ulong)(ReplayMenu.startborder - 10))
                        {
                            return;
                        }
                    }

                    // Audio recording draws nothing up to and including endborder. For example,
                    // with endborder 3000, frames 0 to 3000 produce no picture.
                    if (gamemode != GameMode.ReplayMenu && ReplayMenu.replayMode == ReplayMenu.ReplayMode.RecordAudio)
                    {
                        if (totalframes <= (ulong)(ReplayMenu.endborder))
                        {
                            return;
                        }
                    }

                    if (gamemode == GameMode.MainMenu)
                    {
                        // The main menu and gameplay modes each have their own draw loops. The
                        // results screen is layered over gameplay only while resultsactive is set.
                        MainMenuDrawLoop(gameTime);
                    }
                    else if (gamemode == GameMode.Endless || gamemode == GameMode.Mission || gamemode == GameMode.Debug)
                    {
                        GameDrawLoop(gameTime);
                        if (resultsactive) ResultsDrawLoop(gameTime);
                    }
                    else if (gamemode == GameMode.Gallery)
                    {
                        // Gallery, AskBoki and ReplayMenu share one pattern: menu background, the
                        // screen's own content, menu text, then SetDefaultTarget. After that,
                        // maintarget's texture is copied one to one, screenwidth by screenheight,
                        // through globaloffsetmatrix.
                        MainMenuBackgroundDrawLoop(gameTime);
                        Gallery.Draw(gameTime, spriteBatch, input,
                            whitepixel, gradienttrans, gradientmirror, scrollbar, font, circuitEffect2, textEffect, textbg, groundtexture[0], imgnew);
                        DrawMenuText();
                        SetDefaultTarget(device);
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                        spriteBatch.Draw(maintarget.GetTexture(), new Rectangle(0, 0, screenwidth, screenheight), new Rectangle(0, 0, screenwidth, screenheight), Color.White);
                        spriteBatch.End();
                    }
                    else if (gamemode == GameMode.AskBoki)
                    {
                        MainMenuBackgroundDrawLoop(gameTime);
                        AskBoki.Draw(spriteBatch, font, textEffect, textbg);
                        DrawMenuText();
                        SetDefaultTarget(device);
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                        spriteBatch.Draw(maintarget.GetTexture(), new Rectangle(0, 0, screenwidth, screenheight), new Rectangle(0, 0, screenwidth, screenheight), Color.White);
                        spriteBatch.End();
                    }
                    else if (gamemode == GameMode.ReplayMenu)
                    {
                        MainMenuBackgroundDrawLoop(gameTime);
                        ReplayMenu.Draw(spriteBatch, input, font, textEffect, textbg, happyfunmedal);
                        DrawMenuText();
                        SetDefaultTarget(device);
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                        spriteBatch.Draw(maintarget.GetTexture(), new Rectangle(0, 0, screenwidth, screenheight), new Rectangle(0, 0, screenwidth, screenheight), Color.White);
                        spriteBatch.End();
                    }
                    else if (gamemode == GameMode.SoundTest)
                    {
                        MainMenuBackgroundDrawLoop(gameTime);

                        // textEffect samples texture slot 1. Putting textbg there and setting the
                        // scroll offset before SoundTest.Draw lets the effect passed in read both.
                        device.Textures[1] = textbg;
                        textEffect.Parameters["texturescroll"].SetValue(textscroll);

                        SoundTest.Draw(spriteBatch, font, textEffect, enemytexture);

                        SetDefaultTarget(device);
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                        spriteBatch.Draw(maintarget.GetTexture(), new Rectangle(0, 0, screenwidth, screenheight), new Rectangle(0, 0, screenwidth, screenheight), Color.White);
                        spriteBatch.End();
                    }
                    else if (gamemode == GameMode.Exiting)
                    {
                        // Clearing while exiting is wrapped so an exception thrown during shutdown
                        // cannot end the frame.
                        SetDefaultTarget(device);

                        try
                        {
                            device.Clear(ClearOptions.Target, Color.Black, 1, 0);
                        }
                        catch (Exception) { }

                        // If no mission or endless game was ever played and the tutorial
                        // achievement is missing, both transition alphas are forced to 1 with
                        // loadingscreen on. The transition layers below then cover the screen
                        // using the loading texture.
                        if (Scoring.missionsplayed == 0 && Scoring.endlessplayed == 0 && !Achievements.HasAchievement("tutorial"))
                        {
                            loadingscreen = true;
                            transitionalpha2 = 1;
                            transitionalpha = 1;
                        }
                    }

                    // The overlays from here on are drawn over whatever the mode branch produced,
                    // in this order. Anything drawn later covers anything drawn earlier.
                    if (Cheats.active)
                    {
                        Cheats.Draw(spriteBatch, itemgraphic, pauseborder, font, circuitEffect2, textEffect, groundtexture[0], textbg, input);
                    }


                    achievements.Draw(spriteBatch, whitepixel, font);




                    VideoCaption.DrawAll(spriteBatch, textEffect, textbg);


                    if (takescreenshot)
                    {
                        // The flag is cleared so only one screenshot is taken per request. The
                        // return skips the boundary dimming, replay console, transitions,
                        // messages, status panels and final copy for this frame.
                        Screenshot();
                        takescreenshot = false;
                        return;
                    }

                    if (ReplayMenu.replayMode == ReplayMenu.ReplayMode.SetBoundaries)
                    {
                        // While boundaries are being set, frames outside startborder to endborder
                        // (inclusive) are darkened with alpha 200 of 255. For example, with
                        // borders 100 and 400, frame 50 is dimmed and frames 100 and 400 are not.
                        // The replay menu itself is never dimmed.
                        if (totalframes < (ulong)ReplayMenu.startborder || totalframes > (ulong)ReplayMenu.endborder)
                        {
                            if (gamemode != GameMode.ReplayMenu)
                            {
                                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                                spriteBatch.Draw(whitepixel, new Rectangle(0, 0, 800, 600), new Color(0, 0, 0, 200));
                                spriteBatch.End();
                            }
                        }
                    }

                    ReplayConsole.Draw(font, spriteBatch);

                    // First transition layer, drawn beneath the second. Its percent is alpha times
                    // 1.1, clamped to 0 to 1, so the effect reaches full strength early. At alpha
                    // 0.5 it is 0.55, and from about 0.91 on it is 1.
                    if (transitionalpha2 > 0)
                    {
                        device.Textures[1] = whitepixel;
                        transitionEffect.Parameters["percent"].SetValue(MathHelper.Clamp(transitionalpha2 * 1.1f, 0, 1));
                        transitionEffect2.Parameters["percent"].SetValue(MathHelper.Clamp(transitionalpha2 * 1.1f, 0, 1));
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                        transitionEffect.Begin();
                        transitionEffect.CurrentTechnique.Passes[0].Begin();

                        float temp;

                        // This layer uses the opposite direction from the second one. Here 1 -
                        // alpha is used when a mode change is pending, and alpha when it is not.
                        // The second layer swaps those two cases.
                        if (nextmode != gamemode)
                        {
                            temp = 1 - transitionalpha2;
                        }
                        else
                        {
                            temp = transitionalpha2;
                        }

                        // The noise draw is skipped only when the game is staying on the main menu
                        // with menunum other than 2.
                        if (gamemode != GameMode.MainMenu || nextmode != gamemode || menunum == 2)
                        {
                            // temp is divided by 5, so the green channel stays within 0 to 0.2.
                            // The color is not used as a tint: red carries the fractional part of
                            // loadingseed / 1000 (12345 gives 0.345), green carries temp, and both
                            // go to transitionEffect.
                            temp /= 5;
                            Color tempcolor = new Color(loadingseed / 1000.0f % 1.0f, temp, 0, 0);
                            spriteBatch.Draw(noisebig, new Rectangle(0, 0, screenwidth, screenheight), tempcolor);
                        }

                        transitionEffect.CurrentTechnique.Passes[0].End();
                        transitionEffect.End();
                        spriteBatch.End();
                    }

                    // Second transition layer, drawn over the first. When loadingscreen is set,
                    // slot 1 holds the loading texture in place of whitepixel. The blue channel of
                    // the noise color then becomes 1 so the effect can tell the two cases apart.
                    if (transitionalpha > 0)
                    {
                        if (loadingscreen)
                        {
                            device.Textures[1] = loading;
                        }
                        else
                        {
                            device.Textures[1] = whitepixel;
                        }
                        transitionEffect.Parameters["percent"].SetValue(MathHelper.Clamp(transitionalpha * 1.1f, 0, 1));
                        transitionEffect2.Parameters["percent"].SetValue(MathHelper.Clamp(transitionalpha * 1.1f, 0, 1));
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                        transitionEffect.Begin();
                        transitionEffect.CurrentTechnique.Passes[0].Begin();

                        float temp;

                        if (nextmode == gamemode)
                        {
                            temp = 1 - transitionalpha;
                        }
                        else
                        {
                            temp = transitionalpha;
                        }

                        if (gamemode != GameMode.MainMenu || nextmode != gamemode || menunum == 2)
                        {
                            temp /= 5;
                            Color tempcolor = new Color(loadingseed / 1000.0f % 1.0f, temp, loadingscreen ? 1 : 0, 0);
                            spriteBatch.Draw(noisebig, new Rectangle(0, 0, screenwidth, screenheight), tempcolor);
                        }

                        transitionEffect.CurrentTechnique.Passes[0].End();
                        transitionEffect.End();
                        spriteBatch.End();

                        // The enemy picture for the loading screen is drawn only after it has
                        // finished loading and when loadingscreentype names an entry (0 or more).
                        if (loadingscreentype >= 0 && doneloadingloadingimage)
                        {
                            device.Textures[1] = loadingenemy;
                            // The scale starts at 1.3 and drops in 0.05 steps until the picture is
                            // at most 500 pixels tall. For example, a 600-tall image needs ten
                            // steps: 1.3 falls to 0.8, giving 480. A picture exactly 800 by 600
                            // ignores this and is drawn at scale 1.
                            float enemyscale = 1.3f;

                            while (loadingenemy.Height * enemyscale > 500)
                            {
                                enemyscale -= 0.05f;
                            }

                            if (loadingenemy.Height == 600 && loadingenemy.Width == 800)
                            {
                                enemyscale = 1;
                            }

                            // The transition texture is drawn twice into a rectangle anchored at
                            // the bottom-left of the screen and sized like the scaled picture.
                            // Slot 1 holds the picture and size gives its pixel dimensions. Blue 0
                            // on the first draw and 1 on the second select between the two passes
                            // of the same draw.
                            transitionEffect2.Parameters["size"].SetValue(new Vector2(loadingenemy.Width, loadingenemy.Height));
                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                            transitionEffect2.Begin();
                            transitionEffect2.CurrentTechnique.Passes[0].Begin();

                            if (nextmode == gamemode)
                            {
                                temp = 1 - transitionalpha;
                            }
                            else
                            {
                                temp = transitionalpha;
                            }

                            spriteBatch.Draw(transition, new Rectangle(0, screenheight - (int)(loadingenemy.Height * enemyscale),
                                (int)(loadingenemy.Width * enemyscale), (int)(loadingenemy.Height * enemyscale)), new Color(0, temp, 0, 0));
                            spriteBatch.Draw(transition, new Rectangle(0, screenheight - (int)(loadingenemy.Height * enemyscale),
                                (int)(loadingenemy.Width * enemyscale), (int)(loadingenemy.Height * enemyscale)), new Color(0, temp, 1, 0));

                            transitionEffect2.CurrentTechnique.Passes[0].End();
                            transitionEffect2.End();
                            spriteBatch.End();

                            // The display name joins column 2 and column 1 of the enemy database
                            // row with a space. One name has its order rewritten as a special
                            // case.
                            string temps = EnemyInfo.enemydatabase[loadingscreentype, 2] + " " + EnemyInfo.enemydatabase[loadingscreentype, 1];

                            if (temps == "Sun Fist Yolomo")
                                temps = "Yolomo of the Sun Fist";

                            // Seeding with loadingseed replays the same sequence of NextDouble
                            // calls every frame, so hue, jitter and reveal speed per letter stay
                            // fixed while the seed is unchanged. Adding or reordering NextDouble
                            // calls shifts every later letter's values.
                            Random offseter = new Random(loadingseed);
                            Vector2 scale = new Vector2(0.7f, 0.7f);
                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                            thresholdEffect.Begin();
                            thresholdEffect.CurrentTechnique.Passes[0].Begin();
                            float letteroffset = 0;
                            float huestart = (float)offseter.NextDouble();

                            for (int i = 0; i < temps.Length; i++)
                            {
                                Color tempcolor = HSV(huestart + i / 80.0f, 0.7f, 0.65f, 1);
                                // Each letter reveals at its own speed: (alpha - 0.2) times a
                                // random factor in 1.2 to 3.2, capped at 1. For example, alpha 0.5
                                // with factor 2.2 gives 0.66, so the top 40 of the 62 glyph rows
                                // show.
                                float percent = (transitionalpha - 0.2f) * ((float)offseter.NextDouble() * (2) + 1.2f);
                                if (percent > 1) percent = 1;
                                // The name sits 20 pixels above the picture, clamped to y 30
                                // through 200. With screen height 600 and a 480-tall picture, that
                                // gives 100.
                                float yposition = screenheight - loadingenemy.Height * enemyscale - 20;
                                if (yposition > 200) yposition = 200;
                                if (yposition < 30) yposition = 30;
                                Vector2 posoff = AngleToVector((float)offseter.NextDouble() * (float)Math.PI * 2) * new Vector2(1, 2);
                                Vector2 sizeoff = AngleToVector((float)offseter.NextDouble() * (float)Math.PI * 2) * 0.2f;

                                // Copies 0 to 3 are colored and offset 1.5 pixels diagonally (45,
                                // 135, 225 and 315 degrees), plus a per-letter size jitter. Copy 4
                                // is drawn black at the center last, leaving a colored outline
                                // around a black letter.
                                for (int j = 0; j < 5; j++)
                                {
                                    Vector2 off = AngleToVector((j + 0.5f) * (float)Math.PI / 2) * 1.5f + sizeoff;

                                    if (j == 4)
                                    {
                                        off = Vector2.Zero;
                                    }

                                    // fontgraphicalt is a grid of 16 glyphs per row in 64-pixel
                                    // cells, cut 1 pixel in to 62 pixels. A character code c maps
                                    // to column c % 16 and row c / 16; for 'A' (65) that is source
                                    // x 65, y 257. Origin (32, 32) centers each glyph on its
                                    // position.
                                    spriteBatch.Draw(fontgraphicalt, new Vector2(100 + letteroffset, yposition) + off + posoff,
                                        new Rectangle(temps[i] % 16 * 64 + 1, temps[i] / 16 * 64 + 1,
                                        62, (int)(62 * percent)), j == 4 ? Color.Black : tempcolor,
                                        0, new Vector2(32, 32), scale, SpriteEffects.None, 0);
                                }

                                // Glyphs are centered on their positions, so the gap between two
                                // centers is the average of both widths. These are measured in the
                                // alternate font at size (int)(0.7 * 72) = 50.
                                if (i < temps.Length - 1)
                                {
                                    font.UseAltFont(1);
                                    letteroffset += (Font.GetStringWidth(temps[i], (int)(scale.X * 72)) + Font.GetStringWidth(temps[i + 1], (int)(scale.X * 72))) / 2;
                                    font.UseAltFont(0);
                                }
                            }

                            thresholdEffect.CurrentTechnique.Passes[0].End();
                            thresholdEffect.End();
                            spriteBatch.End();
                        }

                        if (marathonmode && nextmode == GameMode.Mission)
                        {
                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                            thresholdEffect.Begin();
                            thresholdEffect.CurrentTechnique.Passes[0].Begin();
                            Random offseter = new Random(loadingseed);

                            // Both counts exclude entries starting with '/' and entries equal to
                            // "empty" that lie before them. The remainder counts the current
                            // level. For example, last 10 and mission 4, with index 1 and index 7
                            // empty, gives 9 - 3 + 1 = 7 levels left.
                            int sizeofmarathon = GetLastMarathonMission();
                            int placeinmarathon = mission;

                            for (int i = sizeofmarathon - 1; i >= 0; i--)
                            {
                                if (levelsboki[i][0] == '/' || levelsboki[i] == "empty")
                                    sizeofmarathon--;
                            }

                            for (int i = placeinmarathon - 1; i >= 0; i--)
                            {
                                if (levelsboki[i][0] == '/' || levelsboki[i] == "empty")
                                    placeinmarathon--;
                            }

                            int marathonleft = sizeofmarathon - placeinmarathon + 1;
                            string text = marathonleft + " level" + Font.PluralString(marathonleft) + " left!";
                            // mlwidth is the digit count of the number. Characters from that index
                            // on (the words) are drawn smaller and bluish, while the number stays
                            // tall and yellowish.
                            int mlwidth = marathonleft.ToString().Length;

                            for (int j = 0; j < text.Length; j++)
                            {
                                float percent = (transitionalpha - 0.2f) * ((float)offseter.NextDouble() * (2) + 1.2f);
                                Vector2 posoff = AngleToVector((float)offseter.NextDouble() * (float)Math.PI * 2) * new Vector2(1, 2);
                                Vector2 sizeoff = AngleToVector((float)offseter.NextDouble() * (float)Math.PI * 2) * 0.2f;

                                for (int i = 0; i < 5; i++)
                                {
                                    Vector2 scal = new Vector2(0.6f, 1.1f);
                                    Color tempcolor = new Color(140, 140, 90);
                                    Vector2 off = AngleToVector((i + 0.5f) * (float)Math.PI / 2) * 2.5f;

                                    if (i == 4)
                                    {
                                        off = Vector2.Zero;
                                    }

                                    if (percent > 1) percent = 1;

                                    if (j >= mlwidth)
                                    {
                                        scal.Y = 0.8f;
                                        scal.X = 0.6f;
                                        tempcolor = new Color(90, 90, 128);
                                    }

                                    spriteBatch.Draw(fontgraphicalt, new Vector2(435 + j * 24, 340) + off + posoff,
                                        new Rectangle(text[j] % 16 * 64 + 1, text[j] / 16 * 64 + 1,
                                        62, (int)(62 * percent)), i == 4 ? Color.Black : tempcolor,
                                        0, new Vector2(32, 32), scal, SpriteEffects.None, 0);
                                }
                            }

                            // Three stat rows, 30 pixels apart, show continues, score and time.
                            // For the mission GetNextMission(0) returns, every row is empty and
                            // nothing is drawn.
                            for (int k = 0; k < 3; k++)
                            {
                                if (mission == GetNextMission(0))
                                    text = "";
                                else if (k == 0)
                                    text = "continues: " + marathondeaths;
                                else if (k == 1)
                                    text = "score: " + font.Format(Scoring.score.ToString());
                                else
                                    text = "time: " + endlesstimer.NumericTime();

                                Vector2 scale = new Vector2(0.4f, 0.5f);

                                for (int j = 0; j < text.Length; j++)
                                {
                                    Color tempcolor = HSV(j / 70.0f - k / 3.0f, 0.2f, 0.5f, 1);
                                    Vector2 posoff = AngleToVector((float)offseter.NextDouble() * (float)Math.PI * 2) * new Vector2(0, 0.5f);
                                    Vector2 sizeoff = AngleToVector((float)offseter.NextDouble() * (float)Math.PI * 2) * 0.2f;

                                    for (int i = 0; i < 5; i++)
                                    {
                                        Vector2 off = AngleToVector((i + 0.5f) * (float)Math.PI / 2) * 2f;

                                        if (i == 4)
                                        {
                                            off = Vector2.Zero;
                                        }

                                        // Unlike the lines above, this reveal uses alpha with no
                                        // 0.2 offset and draws a new random factor for each of the
                                        // five copies. The stats therefore start showing sooner,
                                        // and their outline copies reveal unevenly.
                                        float percent = transitionalpha * ((float)offseter.NextDouble() * (2) + 1.2f);
                                        if (percent > 1) percent = 1;

                                        spriteBatch.Draw(fontgraphicalt, new Vector2(530 + j * 17, 430 + k * 30) + off + posoff,
                                            new Rectangle(text[j] % 16 * 64 + 1, text[j] / 16 * 64 + 1,
                                            62, (int)(62 * percent)), i == 4 ? Color.Black : tempcolor,
                                            0, new Vector2(32, 32), scale, SpriteEffects.None, 0);
                                    }
                                }
                            }

                            thresholdEffect.CurrentTechnique.Passes[0].End();
                            thresholdEffect.End();
                            spriteBatch.End();
                        }
                        else if (loadingscreen)
                        {
                            // The plain loading text is used only when the marathon banner is not
                            // shown.
                            string temps = "Loading...";
                            Random offseter = new Random(loadingseed);
                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                            thresholdEffect.Begin();
                            thresholdEffect.CurrentTechnique.Passes[0].Begin();

                            for (int i = 0; i < temps.Length; i++)
                            {
                                float percent = (transitionalpha - 0.2f) * ((float)offseter.NextDouble() * (2) + 1.2f);
                                Vector2 posoff = AngleToVector((float)offseter.NextDouble() * (float)Math.PI * 2) * new Vector2(0.5f, 1);
                                Vector2 sizeoff = AngleToVector((float)offseter.NextDouble() * (float)Math.PI * 2) * 0.2f;

                                for (int j = 0; j < 5; j++)
                                {
                                    Vector2 scal = new Vector2(0.8f, 1.1f);
                                    Color tempcolor = HSV(0.7f - i / 50.0f, 0.7f, 0.5f, 1);
                                    Vector2 off = AngleToVector((j + 0.5f) * (float)Math.PI / 2) * 2.5f;

                                    if (j == 4)
                                    {
                                        off = Vector2.Zero;
                                    }

                                    if (percent > 1) percent = 1;

                                    // The first letter is drawn larger (0.8 by 1.1) and nudged
                                    // up-left by 3 and 2 pixels. Every later letter uses 0.6 by
                                    // 0.8. With no enemy (type -1), the whole word is raised 40
                                    // pixels.
                                    if (i >= 1)
                                    {
                                        scal.Y = 0.8f;
                                        scal.X = 0.6f;
                                    }
                                    else
                                    {
                                        off += new Vector2(-3, -2);
                                    }

                                    if (loadingscreentype == -1)
                                        off.Y -= 40;

                                    // Here percent trims the source width, not the height, so
                                    // "Loading..." is revealed left to right, whereas the names
                                    // and counters are revealed top to bottom.
                                    spriteBatch.Draw(fontgraphicalt, new Vector2(495 + i * 28, 340) + off + posoff,
                                        new Rectangle(temps[i] % 16 * 64 + 1, temps[i] / 16 * 64 + 1, (int)(62 * percent),
                                        62), j == 4 ? Color.Black : tempcolor,
                                        0, new Vector2(32, 32), scal, SpriteEffects.None, 0);
                                }
                            }

                            thresholdEffect.CurrentTechnique.Passes[0].End();
                            thresholdEffect.End();
                            spriteBatch.End();
                        }

                        // endtransitiondelay counts frames spent fully covered with no mode change
                        // pending.
                        if (gamemode == nextmode && transitionalpha >= 1)
                        {
                            endtransitiondelay++;
                        }
                    }


                    // Only the first queued message is drawn. menumessagepercent scales its box
                    // height, line spacing and text size, so zero draws nothing and 1 draws it
                    // fully open.
                    if (menumessages.Count() > 0)
                    {
                        if (menumessagepercent != 0)
                        {
                            float temp = menumessagepercent;

                            // The screen behind the box is darkened to at most 0.75 opacity.
                            temp *= 0.75f;

                            Texture2D tempimg;
                            Rectangle temprect;

                            try
                            {
                                // An external message loads its image from disk on every frame and
                                // disposes it at the end of this block. Any load failure falls
                                // back to whitepixel with an empty rectangle, which makes the
                                // image width zero. A texturerect width of -1 means the whole
                                // image.
                                if (menumessages[0].externalmessage)
                                {
                                    tempimg = Texture2D.FromFile(device, Content.RootDirectory + menumessages[0].texturename);
                                }
                                else
                                {
                                    tempimg = Content.Load<Texture2D>(menumessages[0].texturename);
                                }

                                temprect = menumessages[0].texturerect;

                                if (menumessages[0].texturerect.Width == -1)
                                {
                                    temprect = new Rectangle(0, 0, tempimg.Width, tempimg.Height);
                                }
                            }
                            catch (Exception)
                            {
                                tempimg = whitepixel;
                                temprect = Rectangle.Empty;
                            }

                            int isize = temprect.Width;

                            int namesize = 34;
                            float nameoffset = 30;
                            int messagesize = 30;
                            float messageoffset = 24;

                            int width = 600;
                            int msgwidth = 580;

                            font.UseAltFont(1);
                            // The name is wrapped with the alternate font at size 34, and the
                            // message with the normal font at size 30. Both wrap widths leave room
                            // for the image at the right.
                            var name = Font.SplitStringEven(menumessages[0].name, width - isize, namesize);
                            font.UseAltFont(0);


                            var msg = Font.SplitStringEven(menumessages[0].message, msgwidth - isize, messagesize);


                            List<bool> colorswap = new List<bool>();

                            // A line beginning with '{' is marked for the gray underlined style
                            // and loses that brace. colorswap stays index-aligned with msg.
                            for (int i = 0; i < msg.Count(); i++)
                            {
                                if (msg[i].Length > 0 && msg[i][0] == '{')
                                {
                                    colorswap.Add(true);
                                    msg[i] = msg[i].Remove(0, 1);
                                }
                                else
                                {
                                    colorswap.Add(false);
                                }
                            }

                            int largestlengthl = 0;

                            font.UseAltFont(1);
                            for (int i = 0; i < name.Count(); i++)
                            {
                                if (Font.GetStringWidth(name[i], namesize) > largestlengthl)
                                {
                                    largestlengthl = Font.GetStringWidth(name[i], namesize);
                                }
                            }
                            font.UseAltFont(0);

                            for (int i = 0; i < msg.Count(); i++)
                            {
                                if (Font.GetStringWidth(msg[i], messagesize) > largestlengthl)
                                {
                                    largestlengthl = Font.GetStringWidth(msg[i], messagesize);
                                }
                            }

                            while (msgwidth - isize > largestlengthl)
                            {
                                msgwidth--;
                                width--;
                            }

                            // Height is the name lines plus 0.8 of a line at 30 each, plus 24 per
                            // message line. One name line with three message lines gives 1.8 * 30
                            // + 72 = 126.
                            float height = (name.Count() + 0.8f) * nameoffset + msg.Count() * messageoffset;

                            // The box is centered on screen and its height grows with
                            // menumessagepercent. Inflating a copy by 1 and drawing it white
                            // before the black box leaves a one-pixel white frame.
                            var msgrect = new Rectangle(screenwidth / 2 - width / 2, screenheight / 2 - (int)(menumessagepercent * height / 2.0f) - 2,
                                width, (int)(menumessagepercent * height));

                            var border = msgrect;

                            border.Inflate(1, 1);

                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

                            spriteBatch.Draw(whitepixel, new Rectangle(0, 0, 800, 600), new Color(0, 0, 0, temp));
                            spriteBatch.Draw(whitepixel, border, msgrect, Color.White);
                            spriteBatch.Draw(whitepixel, msgrect, msgrect, Color.Black);

                            spriteBatch.End();

                            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);

                            circuitEffect2.Begin();
                            circuitEffect2.CurrentTechnique.Passes[0].Begin();

                            Color color1 = menumessages[0].color1;
                            Color color2 = menumessages[0].color2;

                            var srect = msgrect;

                            // The chosen background texture is drawn twice, additively, through
                            // circuitEffect2. The second draw uses a source shifted by (200, 150).
                            // The alphas wrap through 0 to 255 from menumessagetime, the first at
                            // double rate: at time 200 they are 144 and 200.
                            spriteBatch.Draw(groundtexture[menumessages[0].background], msgrect, srect, new Color(color1, (byte)(menumessagetime * 2 % 256)));

                            srect.Offset(200, 150);

                            spriteBatch.Draw(groundtexture[menumessages[0].background], msgrect, srect, new Color(color2, (byte)(menumessagetime % 256)));

                            spriteBatch.End();

                            circuitEffect2.CurrentTechnique.Passes[0].End();
                            circuitEffect2.End();



                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                            textEffect.Begin();
                            textEffect.CurrentTechnique.Passes[0].Begin();
                            spriteBatch.GraphicsDevice.Textures[1] = textbg;

                            // These offsets are scaled by menumessagepercent so that lines
                            // converge on the center as the box shrinks.
                            height *= menumessagepercent;
                            nameoffset *= menumessagepercent;
                            messageoffset *= menumessagepercent;

                            var colors = new List<Color>()
                            {
                                Color.Yellow, Color.White, Color.Yellow, Color.White, Color.Yellow, Color.White
                            };

                            for (int i = 0; i < msg.Count(); i++)
                            {
                                if (msg[i] != null)
                                {
                                    font.EnableColorSwitch(colors);

                                    // A marked line is drawn gray. It gets an underline made of
                                    // underscores, added until the run is at least 4 pixels wider
                                    // than the text, and drawn 0.3 of a line higher.
                                    if (colorswap[i])
                                    {
                                        font.DrawStringOneFrameShadow(msg[i], new Vector2(screenwidth / 2 - msgwidth / 2,
                                            screenheight / 2 - height / 2.0f + i * messageoffset + (name.Count() + 0.8f) * messageoffset),
                                            new Color(0.5f, 0.5f, 0.5f, menumessagepercent),
                                            new Color(0, 0, 0, menumessagepercent), messagesize, (int)(messagesize * menumessagepercent), 2, 2);

                                        int mwidth = Font.GetStringWidth(msg[i], messagesize);
                                        string mtemp = "";

                                        while (Font.GetStringWidth(mtemp, messagesize) < mwidth + 4)
                                        {
                                            mtemp = "_" + mtemp;
                                        }

                                        font.DrawStringOneFrame(mtemp, new Vector2(screenwidth / 2 - msgwidth / 2,
                                            screenheight / 2 - height / 2.0f + i * messageoffset + (name.Count() + 0.8f - 0.3f) * messageoffset),
                                            new Color(0.5f, 0.5f, 0.5f, menumessagepercent * 0.6f),
                                            messagesize, (int)(messagesize * menumessagepercent));
                                    }
                                    else
                                    {
                                        font.DrawStringOneFrameShadow(msg[i], new Vector2(screenwidth / 2 - msgwidth / 2,
                                            screenheight / 2 - height / 2.0f + i * messageoffset + (name.Count() + 0.8f) * messageoffset),
                                            new Color(1, 1, 1, menumessagepercent),
                                            new Color(0, 0, 0, menumessagepercent), messagesize, (int)(messagesize * menumessagepercent), 2, 2);
                                    }

                                    // On the last message line of a yes/no message, the two
                                    // choices share that line's height. Both blink pale yellow for
                                    // 10 frames out of every 20. The unselected one turns dim
                                    // gray, and the selected one is wrapped in dashes. Widths are
                                    // measured before the dashes are added.
                                    if (i == msg.Count() - 1 && menumessages[0].isYesNo)
                                    {
                                        var str1 = menumessages[0].choice1;
                                        var str2 = menumessages[0].choice2;
                                        var str1size = Font.GetStringWidth(str1, messagesize);
                                        var str2size = Font.GetStringWidth(str2, messagesize);

                                        var str1color = Color.White;
                                        var str2color = Color.White;

                                        if (menuframe % 20 < 10)
                                        {
                                            str1color = new Color(255, 255, 128);
                                            str2color = new Color(255, 255, 128);
                                        }

                                        if (menumessages[0].yesnocursor == 0)
                                        {
                                            str2color = Color.DimGray;
                                            str1 = "- " + str1 + " -";
                                        }
                                        else
                                        {
                                            str1color = Color.DimGray;
                                            str2 = "- " + str2 + " -";
                                        }

                                        font.DrawStringCenterOneFrameShadow(str1, new Vector2(screenwidth / 2 - isize / 2 - str1size / 2 + 10 - 30,
                                            screenheight / 2 - height / 2.0f + i * messageoffset + (name.Count() + 0.8f) * messageoffset),
                                            new Color(str1color, menumessagepercent),
                                            new Color(0, 0, 0, menumessagepercent), messagesize, (int)(messagesize * menumessagepercent), 2, 2);

                                        font.DrawStringCenterOneFrameShadow(str2, new Vector2(screenwidth / 2 - isize / 2 + str2size / 2 + 10 + 30,
                                            screenheight / 2 - height / 2.0f + i * messageoffset + (name.Count() + 0.8f) * messageoffset),
                                            new Color(str2color, menumessagepercent),
                                            new Color(0, 0, 0, menumessagepercent), messagesize, (int)(messagesize * menumessagepercent), 2, 2);
                                    }
                                }

                                font.UseAltFont(0);
                            }

                            textEffect.CurrentTechnique.Passes[0].End();
                            textEffect.End();
                            spriteBatch.End();

                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

                            font.UseAltFont(1);

                            if (menumessages[0].externalmessage)
                            {
                                // An external message gets a small header line just above the
                                // top-left of the box.
                                font.DrawStringOneFrameShadow("transmission from azure:", new Vector2(screenwidth / 2 - msgwidth / 2 - 8,
                                screenheight / 2 - height / 2.0f - 19),
                                new Color(1, 1, 1, menumessagepercent), new Color(0, 0, 0, menumessagepercent), 19,
                                (int)(19 * menumessagepercent), 2, 2);
                            }

                            // Each name line is drawn in black two pixels down and right, then in
                            // white on top, as a drop shadow.
                            for (int i = 0; i < name.Count(); i++)
                            {
                                font.DrawStringCenterOneFrame(name[i], new Vector2(screenwidth / 2 + 2 - isize / 2,
                                    screenheight / 2 - height / 2.0f + i * nameoffset + 2),
                                    new Color(0, 0, 0, menumessagepercent), namesize, (int)(namesize * menumessagepercent));

                                font.DrawStringCenterOneFrame(name[i], new Vector2(screenwidth / 2 - isize / 2,
                                    screenheight / 2 - height / 2.0f + i * nameoffset),
                                    new Color(1, 1, 1, menumessagepercent), namesize, (int)(namesize * menumessagepercent));
                            }

                            font.UseAltFont(0);

                            try
                            {
                                // The image is right-aligned inside the scaled box width and
                                // vertically centered, with its height scaled by
                                // menumessagepercent. Any exception from this draw is ignored.
                                spriteBatch.Draw(tempimg, new Rectangle(screenwidth / 2 + (int)(width * menumessagepercent) / 2 - isize,
                                    (int)(screenheight / 2 - temprect.Height * menumessagepercent / 2.0f),
                                    temprect.Width, (int)(temprect.Height * menumessagepercent)), temprect,
                                    new Color(1, 1, 1, menumessagepercent));
                            }
                            catch
                            { }

                            spriteBatch.End();

                            // Only images read from disk in this frame are disposed.
                            // Content-loaded images and the whitepixel fallback are left alone.
                            if (menumessages[0].externalmessage && tempimg != whitepixel)
                            {
                                tempimg.Dispose();
                            }
                        }
                    }

                    // Saving always shows the waiting panel. An update check shows it only after
                    // menuframe passes 20.
                    if (SaveLoad.savingFile || (Downloads.checkingForUpdate && menuframe > 20))
                    {
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                        spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(0, 0, 0, 0.75f));
                        font.UseAltFont(1);
                        font.DrawStringCenterOneFrame("waiting...", new Vector2(screenwidth / 2, screenheight / 2 - 32),
                            new Color(255, 255, 255, 200), 64, 64);
                        font.UseAltFont(0);
                        spriteBatch.End();
                    }
                    else if (Downloads.downloadingUpdate)
                    {
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                        spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(0, 0, 0, 0.75f));
                        font.UseAltFont(1);
                        font.DrawStringCenterOneFrame("downloading...", new Vector2(screenwidth / 2, screenheight / 2 - 32 - 22),
                            new Color(255, 255, 255, 200), 64, 64);
                        font.DrawStringCenterOneFrame((int)(Downloads.percentdownloaded * 100) + "%", new Vector2(screenwidth / 2, screenheight / 2),
                            new Color(255, 255, 255, 200), 32, 32);

                        if (Downloads.filesize > 0)
                        {
                            // filesize is converted from bytes to megabytes. For example, 52428800
                            // bytes at 30 percent downloaded shows "15.0/50.0 mb".
                            float totalsize = Downloads.filesize / 1024.0f / 1024.0f;

                            float cs = totalsize * Downloads.percentdownloaded;
                            font.DrawStringCenterOneFrame(string.Format("{0:0.0}", cs) + "/" + string.Format("{0:0.0}", totalsize) + " mb", new Vector2(screenwidth / 2, screenheight / 2 + 22),
                                new Color(255, 255, 255, 200), 28, 28);
                        }

                        font.UseAltFont(0);
                        spriteBatch.End();

                        // Sound-test enemies are drawn above the download panel.
                        if (SoundTest.enemies != null)
                        {
                            foreach (var e in SoundTest.enemies)
                            {
                                e.Draw(spriteBatch, enemytexture);
                            }
                        }
                    }
                    else if (saveconfirmationtimer > 0)
                    {
                        // The confirmation fades out over its last 60 frames. A timer of 30 gives
                        // ft 0.5, and anything from 60 up gives full strength.
                        float ft = (float)Math.Min(saveconfirmationtimer / 60.0f, 1);
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                        spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(SaveLoad.messagecolor,
                            SaveLoad.messagecolor.A * ft / 255));
                        font.UseAltFont(1);
                        font.DrawStringCenterOneFrame(SaveLoad.message, new Vector2(screenwidth / 2, screenheight / 2 - 32),
                            new Color(1, 1, 1, ft * 200 / 255), 64, 64);
                        font.UseAltFont(0);

                        var lines = Font.SplitString(SaveLoad.submessage, 400, 32);

                        // The submessage box appears only when the first wrapped line has more
                        // than 2 characters. It is 26 pixels per line plus 28 tall.
                        if (lines.Count() > 0 && lines[0].Length > 2)
                        {
                            int extraspace = 10;
                            var subrect = new Rectangle(screenwidth / 2 - 220, screenheight / 2 + 22 + extraspace, 440, lines.Count() * 26 + 28);
                            spriteBatch.Draw(whitepixel, subrect, new Color(0f, 0f, 0f, ft * 0.7f));
                            DrawBorder(spriteBatch, whitepixel, new Color(1f, 1f, 1f, 0.5f * ft), 1, subrect.Center.X, subrect.Center.Y, subrect.Width, subrect.Height);

                            for (int i = 0; i < lines.Count(); i++)
                            {
                                font.DrawStringCenterOneFrameShadow(lines[i], new Vector2(screenwidth / 2, screenheight / 2 + 32 + 26 * i + extraspace),
                                    new Color(1, 1, 1, ft * 200 / 255), new Color(0, 0, 0, ft * 200 / 255), 32, 32, 2, 2);
                            }
                        }

                        spriteBatch.End();
                    }

                    bool isfullscreen = graphics.IsFullScreen;

                    if (exitinggame)
                    {
                        DrawGameExiting(spriteBatch);
                    }

                    // The final copy to the back buffer runs only when the display width is not
                    // 800, side borders exist, or the game is exiting.
                    if (screenwidthd != 800 || sideborder > 0 || exitinggame)
                    {
                        // This capture happens once per request: setTexture is cleared whenever
                        // this block is reached. A texture is built only if the blip has none yet.
                        if (SavantKick.setTexture && exitinggame && exitingsavantblip != null)
                        {
                            var savant = exitingsavantblip as SavantKick;

                            if (savant.texture == null)
                            {
                                // The blip's rectangle is moved into screen space by subtracting
                                // cameray and adding its X position. That region of finaltarget is
                                // copied into a new render target of the same size, whose texture
                                // the blip then keeps.
                                var rect = savant.rect;
                                rect.Y -= cameray;
                                rect.X += (int)savant.position.X;

                                var target = new RenderTarget2D(device, rect.Width, rect.Height, 1, SurfaceFormat.Bgr32);
                                device.SetRenderTarget(0, target);
                                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                                int width = rect.Width;
                                int height = rect.Height;

                                spriteBatch.Draw(finaltarget.GetTexture(), new Rectangle(0, 0, width, height), rect, Color.White);
                                spriteBatch.End();

                                device.SetRenderTarget(0, null);

                                savant.texture = target.GetTexture();

                                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                                // After the default target is restored, a black rectangle 4 pixels
                                // larger on each side is drawn where the region was.
                                rect.Inflate(4, 4);
                                spriteBatch.Draw(whitepixel, rect, Color.Black);
                                spriteBatch.End();
                            }
                            SavantKick.setTexture = false;
                        }

                        device.SetRenderTarget(0, null);
                        device.DepthStencilBuffer = finalbuffer;
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

                        try
                        {
                            // Black bars cover each side border with one extra pixel of overlap.
                            // The finaltarget image is then stretched to screenwidthd by
                            // screenheightd, shifted right by sideborder. Exceptions from these
                            // draws are ignored.
                            spriteBatch.Draw(whitepixel, new Rectangle(0, 0, sideborder + 1, screenheightd), Color.Black);
                            spriteBatch.Draw(whitepixel, new Rectangle(screenwidthd + sideborder - 1, 0, sideborder + 1, screenheightd), Color.Black);

                            spriteBatch.Draw(finaltarget.GetTexture(), new Rectangle(sideborder, 0, screenwidthd, screenheightd), Color.White);
                        }
                        catch
                        { }

                        spriteBatch.End();
                    }
                }
            }
        }
    }
}
