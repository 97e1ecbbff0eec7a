/*
 * Shows a character's line of text in a styled box: it wraps the text at construction, sends the
 * lines to the Font after a countdown, then animates the box open and closed and draws its
 * scrolling frame. Init maps the speaker name to a style index, `type`, which selects an entry in
 * every static table and a cell of the texture atlas. Update must run once per frame. While
 * `delay` is positive it only counts down; at zero it measures and places the text and queues
 * every line, and after that it goes negative and times the typing sounds. Delete starts the
 * shrink, and Update returns true once the box has closed; the static Azure fields are shared by
 * every type 7 box.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;
using System.Collections.Generic;

namespace kitty
{
    public class DialogueBox
    {
        /// <summary>
        /// Per-style tables hold 11 entries each, indexed by `type` 0–10; this one pushes the
        /// corner sprites outward from the inflated text rectangle.
        /// </summary>
        private static int[] boxcorneroffsets = new int[] { 16, 16, 24, 0, 16, 16, 16, 32, 16, 16, 16 };
        /// <summary>
        /// Shifts the left/right and top/bottom edge strips outward from the text rectangle, per
        /// style.
        /// </summary>
        private static int[] boxsideoffsets = new int[] { 16, 16, 32, 30, 24, 24, 16, 33, 24, 20, 16 };
        /// <summary>
        /// Background scroll rates: Draw multiplies each by the `animation` frame count and wraps
        /// the result modulo 128 for x and modulo 64 for y.
        /// </summary>
        private static float[] bgscrollx = new float[] { 45.3f, 0.5f, 16.25f, 0, 0.5f, 0, 0, 0.5f, 0, 0.5f, 0 };
        private static float[] bgscrolly = new float[] { 25.8f, 63.5f, 0.5f, 0, 0.5f, 0.5f, 0, 0, 63.5f, 0.5f, 0 };
        /// <summary>
        /// Border scroll rates: multiplied by the frame count, wrapped modulo 128 for the
        /// top/bottom strips and modulo 64 for the side strips.
        /// </summary>
        private static float[] borderscrollx = new float[] { 0.5f, 127.5f, 63.5f, 0, 0.4f, 127.5f, 1, 127.5f, 63.6f, 1, 1 };
        private static float[] borderscrolly = new float[] { 63.5f, 63.5f, 32.5f, 0, 0.4f, 63.5f, 1, 63.5f, 63.6f, 1, 1 };
        /// <summary>
        /// Appear effect per style, passed to Font.DrawString when text is queued and to
        /// EraseStrings on Delete.
        /// </summary>
        private static AppearEffect[] fx = new AppearEffect[] { AppearEffect.Matrix, AppearEffect.StretchHorizontal, AppearEffect.Point, AppearEffect.None, AppearEffect.Matrix, AppearEffect.StretchVertical, AppearEffect.Matrix, AppearEffect.Point, AppearEffect.Matrix, AppearEffect.WhiteFade, AppearEffect.Matrix };
        /// <summary>
        /// Text colour per style; Update also alternates it with white in the colour-switch list.
        /// </summary>
        private static Color[] color = new Color[] { new Color(220, 200, 255), new Color(200, 255, 255), new Color(255, 255, 150), new Color(128, 255, 128), new Color(255, 255, 255), new Color(200, 200, 200), Color.White, Color.White, new Color(255, 255, 255), new Color(255, 182, 121), Color.White };
        /// <summary>
        /// Incremented on every construction, so each box gets its own `boxnum` to pass with the
        /// constant 3 to DrawString and EraseStrings.
        /// </summary>
        private static int nextboxnum = 0;

        public bool showname = true;
        public Vector2 position;
        public int type;
        /// <summary>
        /// `width` stays 0 until the delay runs out and is then set once; `maxwidth` is the wrap
        /// width given to the constructor.
        /// </summary>
        private int width, maxwidth;
        /// <summary>
        /// Starts at 5 and grows by fontsize - 2 for each queued line, e.g. 5 + 2 × 28 = 61 for two
        /// lines at size 30.
        /// </summary>
        public int height;
        /// <summary>
        /// Open/close scale from 0 to 1, changed by 1/8 per frame, so opening or closing takes
        /// eight frames.
        /// </summary>
        private float percent;
        public bool delete;
        public bool nodraw;
        public float textspeed = 0.5f;
        private int boxnum;
        private Font _font;
        public FontEffect fontEffect = FontEffect.None;
        private int animation;
        /// <summary>
        /// Positive means frames left before the text appears; afterwards it keeps decreasing, so
        /// -delay counts the frames since the text was queued.
        /// </summary>
        private int delay;
        private bool altfont;
        private bool pulse;
        /// <summary>
        /// Starts at -1 and rises by 1/30 per frame after the delay, which staggers the one-off
        /// pulse rings in Draw.
        /// </summary>
        private float pulseanim = -1;
        private int fontsize = 30;
        private int justify;
        /// <summary>
        /// Advances only for types 6 and 10 and drives their background scroll and border jitter.
        /// </summary>
        private int counter;
        public List<string> str;

        /// <summary>
        /// Justify defaults to 1, which matches neither the -1 nor the 0 branch in Update, so
        /// `position` stays the left edge.
        /// </summary>
        public DialogueBox(string Dialogue, Font font, Vector2 Position, int Width, string character, int Delay)
        {
            Init(Dialogue, font, Position, Width, character, Delay, 1);
        }

        public DialogueBox(string Dialogue, Font font, Vector2 Position, int Width, string character, int Delay, int Justify)
        {
            Init(Dialogue, font, Position, Width, character, Delay, Justify);
        }

        /// <summary>
        /// Rewrites "Arikan" to "Arikan2" (style 8) when the player is a Savant outside AskBoki
        /// mode, and only then runs the name-to-style chain.
        /// </summary>
        private void Init(string Dialogue, Font font, Vector2 Position, int Width, string character, int Delay, int Justify)
        {
            if (character == "Arikan")
            {
                if (Main.player is Main.Savant)
                {
                    if (Main.gamemode != Main.GameMode.AskBoki)
                        character = "Arikan2";
                }
            }
            _font = font;
            boxnum = nextboxnum;
            nextboxnum++;
            width = 0;
            maxwidth = Width;
            height = 5;
            position = Position;
            // The whole box, text included, sits 15 px above the requested position.
            position.Y -= 15;

            // A name that no branch matches leaves `type` at its default of 0, which gives the
            // same style as "Savant".
            if (character == "Savant")
                type = 0;
            else if (character == "Boki")
                type = 2;
            else if (character == "Computer" || character == "Computer2")
            {
                type = 3;
                // The prompt prefix and trailing underscore are added before wrapping, so they
                // count toward the line widths.
                Dialogue = "C:\\> " + Dialogue + "_";
                altfont = true;
                if (character == "Computer2")
                    pulse = true;
            }
            else if (character == "Lymia")
                type = 1;
            else if (character == "Arikan")
                type = 4;
            else if (character == "Maszylg")
            {
                type = 5;
                fontsize = 60;
                fontEffect = FontEffect.Smoke;
                altfont = true;
            }
            else if (character == "BurstKrijyl")
            {
                type = 6;
                altfont = true;
            }
            else if (character == "Azure")
                type = 7;
            else if (character == "Arikan2")
                type = 8;
            else if (character == "Tonzid")
                type = 9;
            else if (character == "HypercubeKrijyl")
            {
                type = 10;
                altfont = true;
                fontEffect = FontEffect.Outline;
            }

            // The alternate font is switched on only around the split and switched back to 0
            // afterwards, so the setting does not carry over to later text.
            if (altfont)
                font.UseAltFont(1);
            // Style 7 wraps with SplitString, and all other styles use SplitStringEven with the
            // extra 0.7f argument.
            if (type != 7)
                str = Font.SplitStringEven(Dialogue, Width, fontsize, 0.7f);
            else
                str = Font.SplitString(Dialogue, Width, fontsize);
            if (altfont)
                font.UseAltFont(0);


            delay = Delay;
            justify = Justify;
        }

        /// <summary>
        /// Returns true when the caller should drop the box: either it was deleted before it ever
        /// appeared, or it has finished shrinking.
        /// </summary>
        public bool Update(Font font)
        {
            if (delay > 0)
            {
                // A box deleted while still waiting closes at once and never queues its text.
                if (delete)
                    return true;
                delay--;
                if (delay == 0)
                {
                    if (altfont)
                        font.UseAltFont(1);
                    // `width` becomes the widest line, e.g. lines of 120 and 200 px give 200, and
                    // style 7 takes `maxwidth` instead; justify -1 then shifts X left by 200
                    // (right-aligned), and justify 0 shifts it left by 100 (centred).
                    if (type != 7)
                        for (int i = 0; i < str.Count(); i++)
                        {
                            if (Font.GetStringWidth(str[i], fontsize) > width)
                                width = Font.GetStringWidth(str[i], fontsize);
                        }
                    else
                        width = maxwidth;
                    if (justify == -1)
                        position.X -= width;
                    if (justify == 0)
                        position.X -= (int)(width / 2);
                    for (int i = str.Count() - 1; i >= 0; i--)
                    {
                        if (altfont)
                            font.UseAltFont(1);
                        int d = 0;

                        if (type != 7)
                            for (int j = i - 1; j >= 0; j--)
                                d += (int)(str[j].Length * textspeed);

                        // The eight-entry list alternates white with the style colour and is
                        // handed to EnableColorSwitch before each line is drawn.
                        List<Color> c = new List<Color>();
                        c.Add(Color.White);
                        c.Add(color[type]);
                        c.Add(Color.White);
                        c.Add(color[type]);
                        c.Add(Color.White);
                        c.Add(color[type]);
                        c.Add(Color.White);
                        c.Add(color[type]);
                        font.EnableColorSwitch(c, true);
                        // In hardmode, styles 4 and 8 add smoke and flame copies of each line, but
                        // only when no mission start screen exists or it has finished; their
                        // delays are shifted by the same `d`.
                        if (type == 4 && Main.hardmode && (Main.missionStartScreen == null || Main.missionStartScreen.IsDone()))
                        {
                            var l = font.DrawString(3, boxnum, str[i], position + new Vector2(0, i * (fontsize - 2) + fontsize / 2), new Color(255, 255, 64, 180), fontsize, fx[type], textspeed, FontEffect.Smoke);
                            foreach (var e in l)
                                e.delay += d;
                            l = font.DrawString(3, boxnum, str[i], position + new Vector2(0, i * (fontsize - 2) + fontsize / 2), new Color(255, 255, 255, 180), fontsize, fx[type], textspeed, FontEffect.Flame);
                            foreach (var e in l)
                                e.delay += d;
                        }
                        if (type == 8 && Main.hardmode && (Main.missionStartScreen == null || Main.missionStartScreen.IsDone()))
                        {
                            var l = font.DrawString(3, boxnum, str[i], position + new Vector2(0, i * (fontsize - 2) + fontsize / 2), new Color(255, 64, 255, 180), fontsize, fx[type], textspeed, FontEffect.Smoke);
                            foreach (var e in l)
                                e.delay += d;
                            l = font.DrawString(3, boxnum, str[i], position + new Vector2(0, i * (fontsize - 2) + fontsize / 2), new Color(255, 255, 255, 180), fontsize, fx[type], textspeed, FontEffect.Flame);
                            foreach (var e in l)
                                e.delay += d;
                        }
                        // For style 7, `str2` is one space per character of all earlier lines. The
                        // text is drawn with that prefix while X moves left by its width, so the
                        // visible text lands at `position` and the padding takes the place of `d`.
                        string str2 = "";
                        if (type == 7)
                            for (int j = i - 1; j >= 0; j--)
                                for (int k = 0; k < str[j].Length; k++)
                                    str2 = " " + str2;
                        // Style 7 first draws a translucent black copy offset by (3, 3) as a drop
                        // shadow.
                        if (type == 7)
                            font.DrawString(3, boxnum, str2 + str[i], position + new Vector2(3, 3) + new Vector2(-Font.GetStringWidth(str2, fontsize), (i + ((type == 7) ? azureoffset : 0)) * (fontsize - 2) + fontsize / 2), new Color(0, 0, 0, 100), fontsize, fx[type], textspeed, fontEffect);
                        var l2 = font.DrawString(3, boxnum, str2 + str[i], position + new Vector2(-Font.GetStringWidth(str2, fontsize), (i + ((type == 7) ? azureoffset : 0)) * (fontsize - 2) + fontsize / 2), color[type], fontsize, fx[type], textspeed, fontEffect);
                        foreach (var l in l2)
                            l.delay += d;
                        height += fontsize - 2;
                        // Style 7 adds each line's reveal time to the shared `azuredelay`.
                        if (textspeed > 0 && type == 7)
                            azuredelay += (str[i].Length * textspeed);
                    }
                    // Moves the next style 7 box down by this box's line count plus half a line,
                    // e.g. 2.5 lines for two lines. Nothing in this class resets it.
                    if (type == 7)
                        azureoffset += str.Count() + 0.5f;
                }
            }
            else
            {
                // `l` is the total reveal time in frames, so blips play only while delay > -l.
                // Lines of 10 and 7 characters at 0.5 give l = 5 + 3 = 8.
                int l = 0;
                foreach (var s in str)
                    l += (int)(s.Length * textspeed);
                if (delay > -l && Main.gamemode != Main.GameMode.AskBoki)
                {
                    // Frames between blips, per style; a blip plays when `animation` is a multiple
                    // of this.
                    int animdelay = 5;
                    if (type == 0)
                        animdelay = 6;
                    if (type == 2)
                        animdelay = 4;
                    if (type == 6 || type == 10)
                        animdelay = 2;
                    if (animation % animdelay == 0)
                    {
                        // `o1` is true in the last `animdelay` frames of the reveal and `o2` in
                        // the last two windows. With l = 8 and animdelay 5, o1 holds from delay
                        // -3, and o2 (delay ≤ 2) holds throughout.
                        bool o1 = delay <= -(l - animdelay), o2 = delay <= -(l - animdelay * 2);
                        float pitch = 0;
                        char endchar = ' ';
                        // When there are no lines, or the last line is empty, `endchar` stays a
                        // space and no question-mark pitch rise applies.
                        if (str.Count() > 0)
                        {
                            string endstr = str[str.Count() - 1];
                            if (endstr.Length > 0)
                                endchar = endstr[endstr.Length - 1];
                        }
                        // A line ending in '?' raises the pitch near the end: +0.4 in the final
                        // window, or +0.2 in the window before it.
                        if (endchar == '?')
                        {
                            if (o1)
                                pitch += 0.4f;
                            else if (o2)
                                pitch += 0.2f;
                        }
                        // Random pitch variance is cleared in the final window, so the last blip
                        // of a line always has the same pitch.
                        float rng = Main.RandUnit() * 0.2f;
                        if (o1)
                            rng = 0;
                        // Styles 5, 7 and 9 match no branch here and make no typing sound.
                        if (type == 3)
                            Sound.Play("error", 0.8f, 1);
                        else if (type == 2)
                            Sound.Play("text", 0.8f, rng + pitch + 0.1f);
                        else if (type == 0)
                            Sound.Play("text", 0.7f, rng + pitch - 0.35f);
                        else if (type == 1)
                            Sound.Play("text", 0.8f, rng + pitch + 0.3f);
                        else if (type == 6 || type == 10)
                        {
                            Sound.Play("shortlaser1", 0.9f, Main.RandUnit() * 0.3f + 0.7f);
                            Sound.Play("error", 0.9f, Main.RandUnit() * 0.3f + 0.7f);
                        }
                        else if (type == 4 || type == 8)
                        {
                            // The same pair of sounds is pitched down for style 4 and up for style
                            // 8.
                            if (type == 4)
                                pitch -= 0.4f;
                            else
                                pitch += 0.6f;
                            Sound.Play("text", 0.3f, rng + pitch - 0.4f);
                            Sound.Play("error", 1f, -rng + pitch + 0.2f);
                        }
                    }
                }
                // Decrements on every frame after the reveal as well, which Delete relies on
                // through its `delay < -1` check.
                delay--;

                // Uses the same inflated, percent-scaled rectangle as Draw, and emits a particle
                // at each of its four corners every fourth frame; Y adds Main.cameray.
                if (type == 1)
                {
                    Rectangle rect = new Rectangle((int)position.X, (int)position.Y, width, height);
                    rect.Inflate((int)(fontsize / 3), 10);
                    rect.Width = (int)(rect.Width * percent);
                    rect.Height = (int)(rect.Height * percent);
                    if (animation % 4 == 0)
                    {
                        new Main.Particle(new Vector2(rect.Left, rect.Top + Main.cameray), Main.AngleToVector(Main.RandAngle()) * Main.RandUnit(), 2, 1, 0, new Color(255, 150, 255), Color.Black, 0, 30);
                        new Main.Particle(new Vector2(rect.Right, rect.Top + Main.cameray), Main.AngleToVector(Main.RandAngle()) * Main.RandUnit(), 2, 1, 0, new Color(255, 150, 255), Color.Black, 0, 30);
                        new Main.Particle(new Vector2(rect.Right, rect.Bottom + Main.cameray), Main.AngleToVector(Main.RandAngle()) * Main.RandUnit(), 2, 1, 0, new Color(255, 150, 255), Color.Black, 0, 30);
                        new Main.Particle(new Vector2(rect.Left, rect.Bottom + Main.cameray), Main.AngleToVector(Main.RandAngle()) * Main.RandUnit(), 2, 1, 0, new Color(255, 150, 255), Color.Black, 0, 30);
                    }
                }
                // Lightning from the top-left corner every fourth frame, except in AskBoki mode
                // and on the main menu.
                if (type == 4)
                {
                    Rectangle rect = new Rectangle((int)position.X, (int)position.Y, width, height);
                    rect.Inflate((int)(fontsize / 3), 10);
                    rect.Width = (int)(rect.Width * percent);
                    rect.Height = (int)(rect.Height * percent);
                    if (animation % 4 == 0 && Main.gamemode != Main.GameMode.AskBoki && Main.gamemode != Main.GameMode.MainMenu)
                    {
                        Main.ParticleSp particle = new Main.ParticleSp(Main.ParticleSpType.Lightning);
                        particle.position = new Vector2(rect.Left, rect.Top + Main.cameray);
                        particle.position2 = particle.position;
                        particle.speed = Main.AngleToVector(Main.RandAngle()) * Main.RandUnit();
                        particle.speed2 = Main.AngleToVector(Main.RandAngle()) * Main.RandUnit();
                        particle.deletetime = 10;
                    }
                }
                // Fire at the top-right corner every third frame, only once the box is fully open
                // and Main.particlesspecial exists.
                if (type == 8)
                {
                    Rectangle rect = new Rectangle((int)position.X, (int)position.Y, width, height);
                    rect.Inflate((int)(fontsize / 3), 10);
                    rect.Width = (int)(rect.Width * percent);
                    rect.Height = (int)(rect.Height * percent);
                    if (animation % 3 == 0 && percent == 1 && Main.particlesspecial != null)
                    {
                        Main.ParticleSp particle = new Main.ParticleSp(Main.ParticleSpType.Fire);
                        particle.position = new Vector2(rect.Right, rect.Top + Main.cameray);
                        particle.scale = new Vector2(1, 1);
                        particle.angle = Main.RandAngle();
                        particle.rotationspeed = 4;
                        particle.deletetime = 10;
                        particle.scaleadd = new Vector2(1, -1) * 1 / 20;
                        particle.color.A = 250;
                        particle.layer = 0;
                    }
                }
                if (type == 6 || type == 10)
                    counter++;

                animation++;
                pulseanim += 1 / 30f;
                // Each visible style 7 box lowers the shared `azuredelay` by one per frame, and it
                // never drops below 0.
                if (type == 7 && !nodraw)
                {
                    azuredelay--;
                    if (azuredelay < 0)
                        azuredelay = 0;
                }
                if (!delete)
                {
                    // Opening saturates at 1; closing returns true as soon as percent reaches 0 or
                    // below, e.g. eight frames after starting from 1.
                    percent += 1 / 8f;
                    if (percent > 1)
                        percent = 1;
                }
                else
                {
                    percent -= 1 / 8f;
                    if (percent <= 0)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets `delete` so Update shrinks the box, and erases this box's strings with its appear
        /// effect (0 for style 7, 0.5f otherwise). The bubble sound plays only in Mission mode,
        /// only on the first call, and only once the text has been queued for over a frame.
        /// </summary>
        public void Delete()
        {
            bool wasDeleted = delete;
            delete = true;
            if (type == 7)
                _font.EraseStrings(3, boxnum, fx[type], 0);
            else
                _font.EraseStrings(3, boxnum, fx[type], 0.5f);
            if (delay < -1)
            {
                if (Main.gamemode == Main.GameMode.Mission && !wasDeleted)
                    Sound.Play("bubble", 0.15f, 1f);
            }
        }

        /// <summary>
        /// Erases this box's strings with no effect but leaves `delete` unset, so Update keeps
        /// running the box.
        /// </summary>
        public void DeleteFull()
        {
            _font.EraseStrings(3, boxnum, AppearEffect.None, 0);
        }

        /// <summary>
        /// Draws nothing while the box waits or has `nodraw` set. The frame is the text area
        /// inflated by fontsize / 3 horizontally and 10 vertically; at size 30, width 200, height
        /// 61 and position (100, 50) that gives (90, 40, 220, 81).
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Texture2D texture)
        {
            if (delay > 0 || nodraw)
                return;
            Rectangle rect = new Rectangle((int)position.X, (int)position.Y, width, height);
            rect.Inflate((int)(fontsize / 3), 10);
            // Three one-off rings, drawn before the percent scaling. Ring i is visible while f = 1
            // - (pulseanim + i/3) lies in (0, 1), so each lasts 30 frames, ten frames apart, and
            // grows by f × 450 px.
            if (pulse)
                for (int i = 0; i < 3; i++)
                {
                    float f = 1 - (pulseanim + i / 3f);
                    if (f > 0 && f < 1)
                        Main.DrawBorder(spriteBatch, Main.whitepixel, new Color(1.0f, 1.0f, 1.0f, (1 - f) * 2 * percent), 2, rect.Center.X, rect.Center.Y, rect.Width + (int)(f * 450) - 8, rect.Height + (int)(f * 450) - 8);
                }
            // Only width and height are scaled, so the box grows out of its top-left corner.
            rect.Width = (int)(rect.Width * percent);
            rect.Height = (int)(rect.Height * percent);
            // Repeating rings: `i` starts at animation % 50 and steps by 50 below 100, so one or
            // two rings, each 50 frames apart, grow and fade as they go.
            if (pulse)
                for (int i = animation % 50; i < 100; i += 50)
                {
                    Main.DrawBorder(spriteBatch, Main.whitepixel, new Color(1.0f, 1.0f, 1.0f, (1 - i / 100f) * percent), 2, rect.Center.X, rect.Center.Y, rect.Width + i - 8, rect.Height + i - 8);

                }
            // Passed by value with zero size; DrawBG and the border loops set width and height
            // inside the loop body before each step reads them.
            Rectangle rectsource = new Rectangle(0, 0, 0, 0);
            // Style 7 draws two layers, the second shifted 64 px and at half alpha. Styles 6 and
            // 10 scroll by `counter`, and every other style uses the tables.
            if (type == 7)
            {
                DrawBG(spriteBatch, texture, rect, rectsource, (int)(bgscrollx[type] * animation) % 128, (int)(0.2f * animation) % 64, Color.White);
                DrawBG(spriteBatch, texture, rect, rectsource, ((int)(bgscrollx[type] * animation) + 64) % 128, ((int)(63.8f * animation + 0.5f)) % 64, new Color(255, 255, 255, 128));
            }
            else if (type == 6 || type == 10)
            {
                DrawBG(spriteBatch, texture, rect, rectsource, (int)(0.3f * counter) % 128, 0, Color.White);
                DrawBG(spriteBatch, texture, rect, rectsource, (int)(0.4f * counter) % 128, 32, new Color(255, 255, 255, 128));
            }
            else
                DrawBG(spriteBatch, texture, rect, rectsource, (int)(bgscrollx[type] * animation) % 128, (int)(bgscrolly[type] * animation) % 64, Color.White);
            // Style 1 adds a half-alpha layer at twice the x speed, shifted 32 px in y.
            if (type == 1)
                DrawBG(spriteBatch, texture, rect, rectsource, (int)(bgscrollx[type] * animation * 2) % 128, (int)((bgscrolly[type] * animation) + 32) % 64, new Color(1f, 1f, 1f, 0.5f));

            // For styles 6 and 10, a Random seeded with 0 adds counter / 3 draws of 12–20 to
            // `anim`. The same counter always gives the same border offset, and the offset jumps
            // once every three ticks.
            int anim = animation;
            if (type == 6 || type == 10)
            {
                Random rnd = new Random(0);
                for (int i = 0; i < counter / 3; i++)
                {
                    anim += rnd.Next(12, 21);
                }
            }

            // The side strips are 64 px tiles from the style's atlas cell (x = type / 8 × 256, y =
            // type % 8 × 128). The first tile is trimmed by the scroll `f` from its top, e.g. f =
            // 20 leaves 44 px, and the last tile is clipped at rect.Bottom.
            for (int i = rect.Top; i < rect.Bottom; i += rectsource.Height)
            {
                Rectangle tilesource = new Rectangle((type / 8) * 256, 32 + ((type % 8) * 128), 32, 64);
                rectsource.Y = i;
                rectsource.Height = 64;
                int f = (int)(borderscrolly[type] * anim) % 64;
                if (i == rect.Top)
                {
                    rectsource.Height -= f;
                    tilesource.Height -= f;
                    tilesource.Y += f;
                }
                if ((rectsource.Y + rectsource.Height) > rect.Bottom)
                {
                    rectsource.Height = rect.Bottom - rectsource.Y;
                    tilesource.Height = rectsource.Height;
                }
                rectsource.X = rect.X - boxsideoffsets[type];
                rectsource.Width = 32;
                spriteBatch.Draw(texture, rectsource, tilesource, Color.White);
                // The right strip's source sits 160 px to the right of the left strip's source.
                tilesource.X += 160;
                rectsource.X = rect.Right - 32 + boxsideoffsets[type];
                spriteBatch.Draw(texture, rectsource, tilesource, Color.White);
            }
            // Styles 6 and 10 scroll the top and bottom borders at twice their side speed.
            if (type == 6 || type == 10)
                anim *= 2;
            // Same trimming as the sides, but with 128 px-wide tiles; the bottom strip's source
            // sits 96 px below the top strip's.
            for (int i = rect.Left; i < rect.Right; i += rectsource.Width)
            {
                Rectangle tilesource = new Rectangle(32 + (type / 8) * 256, (type % 8) * 128, 128, 32);
                rectsource.X = i;
                rectsource.Width = 128;
                int f = (int)(borderscrollx[type] * anim) % 128;
                if (i == rect.Left)
                {
                    rectsource.Width -= f;
                    tilesource.Width -= f;
                    tilesource.X += f;
                }
                if ((rectsource.X + rectsource.Width) > rect.Right)
                {
                    rectsource.Width = rect.Right - rectsource.X;
                    tilesource.Width = rectsource.Width;
                }
                rectsource.Y = rect.Y - boxsideoffsets[type];
                rectsource.Height = 32;
                spriteBatch.Draw(texture, rectsource, tilesource, Color.White);
                tilesource.Y += 96;
                rectsource.Y = rect.Bottom - 32 + boxsideoffsets[type];
                spriteBatch.Draw(texture, rectsource, tilesource, Color.White);
            }

            // Style 9 centres a 64 px corner sprite on each rectangle corner at half scale. The `i
            // % 2` test picks left or right, and `i / 2` picks top or bottom.
            if (type == 9)
            {
                for (int i = 0; i < 4; i++)
                {
                    Vector2 pos = Vector2.Zero;
                    if (i % 2 == 0)
                        pos.X = rect.Left;
                    else
                        pos.X = rect.Right;
                    if (i / 2 == 0)
                        pos.Y = rect.Top;
                    else
                        pos.Y = rect.Bottom;
                    spriteBatch.Draw(texture, pos, new Rectangle(96 + (type / 8) * 256, 32 + ((type % 8) * 128), 64, 64), Color.White, 0, new Vector2(32, 32), 0.5f, SpriteEffects.None, 0);
                }
            }
            else
            {
                // The arguments give the corner's source cell column and row in 32 px units, then
                // an origin flag. Right and bottom corners anchor at their far edge (origin × 32),
                // so each corner extends outward from its point.
                DrawCorner(spriteBatch, texture, rect.Left - boxcorneroffsets[type], rect.Top - boxcorneroffsets[type], 0, 0, 0, 0);
                DrawCorner(spriteBatch, texture, rect.Right + boxcorneroffsets[type], rect.Top - boxcorneroffsets[type], 5, 0, 1, 0);
                DrawCorner(spriteBatch, texture, rect.Left - boxcorneroffsets[type], rect.Bottom + boxcorneroffsets[type], 0, 3, 0, 1);
                DrawCorner(spriteBatch, texture, rect.Right + boxcorneroffsets[type], rect.Bottom + boxcorneroffsets[type], 5, 3, 1, 1);
            }

            // The name tag is a 32×128 cell rotated -90° and drawn 24 px above `position`; its 32
            // px side is scaled by `percent`, so it opens with the box.
            if (showname)
                spriteBatch.Draw(texture, position + new Vector2(0, -24), new Rectangle(3 * 64 + (type / 8) * 256, (type % 8) * 128, 32, 128), Color.White, MathHelper.ToRadians(-90), new Vector2(16, 0), new Vector2(percent, 1), SpriteEffects.None, 0);
        }

        /// <summary>
        /// Tiles the style's 128×64 background region over `rect`. The first column and row are
        /// trimmed by the offsets to scroll the pattern, e.g. xoffset 30 leaves a 98 px first
        /// column sourced 30 px in, and the last column and row are clipped at the rectangle edge.
        /// </summary>
        private void DrawBG(SpriteBatch spriteBatch, Texture2D texture, Rectangle rect, Rectangle rect2, int xoffset, int yoffset, Color color)
        {
            if (nodraw)
                return;
            // Halves the alpha on the character-select menu unless the game is exiting; `color` is
            // a copy, so the caller's value is unchanged.
            if (Main.gamemode == Main.GameMode.MainMenu && Main.drawCharacterSelect && !Main.exitinggame)
                color.A /= 2;
            bool slowshake = false;
            // Style 9 uses 64 px-wide tiles and wraps xoffset to 64 to match.
            if (type == 9)
                slowshake = true;
            if (slowshake)
                xoffset %= 64;
            for (int i = rect.Left; i < rect.Right; i += rect2.Width)
            {
                for (int j = rect.Top; j < rect.Bottom; j += rect2.Height)
                {
                    Rectangle rect3 = new Rectangle((type / 8) * 256 + 32, (type % 8) * 128 + 32, 128, 64);
                    rect2.X = i;
                    rect2.Width = 128;
                    if (slowshake)
                    {
                        rect2.Width = 64;
                        rect3.Width = 64;
                    }
                    if (i == rect.Left)
                    {
                        rect2.Width -= xoffset;
                        rect3.Width -= xoffset;
                        rect3.X += xoffset;
                    }
                    if ((rect2.X + rect2.Width) > rect.Right)
                    {
                        rect2.Width = rect.Right - rect2.X;
                        rect3.Width = rect2.Width;
                    }
                    rect2.Y = j;
                    rect2.Height = 64;
                    if (j == rect.Top)
                    {
                        rect2.Height -= yoffset;
                        rect3.Height -= yoffset;
                        rect3.Y += yoffset;
                    }
                    if ((rect2.Y + rect2.Height) > rect.Bottom)
                    {
                        rect2.Height = rect.Bottom - rect2.Y;
                        rect3.Height = rect2.Height;
                    }
                    spriteBatch.Draw(texture, rect2, rect3, color);
                }
            }
        }

        /// <summary>
        /// Draws one 32 px corner cell from the style's atlas region, with its origin at (originx ×
        /// 32, originy × 32).
        /// </summary>
        private void DrawCorner(SpriteBatch spriteBatch, Texture2D texture, int x, int y, int sourcerectx, int sourcerecty, int originx, int originy)
        {
            spriteBatch.Draw(texture, new Vector2(x, y), new Rectangle(sourcerectx * 32 + (type / 8) * 256, sourcerecty * 32 + (type % 8) * 128, 32, 32), Color.White, 0, new Vector2(originx * 32, originy * 32), 1, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Accumulates reveal time from every style 7 line and is counted down by visible style 7
        /// boxes; it is shared by all instances.
        /// </summary>
        public static float azuredelay = 0;
        /// <summary>
        /// Line offset shared by every style 7 box, so successive boxes stack downward; it only
        /// grows here.
        /// </summary>
        public static float azureoffset = 0;
    }
}
