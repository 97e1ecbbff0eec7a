/*
 * Spawns trail particles and plays firing sounds for a player shot, in two parallel variants, Boki
 * and Savant, that read the same shot state. Each sparkle method picks one shot type per call from
 * the types array, cycling the index with a frame counter. It then spawns particles whose texture,
 * color, size and lifetime depend on that type, its modifier, the typesb flags, water state and
 * shot fields such as speed, angle, scale, color and timer. Each sound method walks every entry of
 * types once, lowers the volume for each extra entry and sets playedsound so later calls on the
 * same shot stay silent. RemoteParticles and LightningWaterParticle are smaller helpers; both
 * thunder branches reuse LightningWaterParticle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using System.Linq;
using Mouse = Microsoft.Xna.Framework.Input.Mouse;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class PlayerShot
        {
            #region Visuals

            /// <summary>
            /// Spawns this frame's trail particles for a Boki shot. The entry is found by counting
            /// back from the end of types with timer % numtypes, so over numtypes consecutive
            /// frames the shot cycles through its last numtypes entries. typesmod holds a modifier
            /// at the same index as each type, typesb holds flags read by index, and acceltimer
            /// scales particle size through timermult. Types with no branch below, such as 6, 7 and
            /// 9, or 1 outside the combined case, spawn nothing.
            /// </summary>
            public void AddSparklesBoki(Vector2 position, int[] types, int[] typesmod, int numtypes, float acceltimer, bool colliding, int direction, bool[] typesb, Color trailcolor)
            {
                // Guard for the picked index. With types.Length 3, numtypes 3 and timer 7, the
                // index is 3 - (7 % 3) - 1 = 1. If numtypes exceeds types.Length the index can go
                // negative: Length 2, numtypes 4 and timer 3 give -2, and the call returns with no
                // particle. A negative timer is rejected too, because C# % keeps the sign of the
                // dividend and the index could then pass the end of the array. numtypes must not
                // be zero, since the modulo would throw DivideByZeroException.
                if (types.Length - timer % numtypes - 1 < 0 || timer < 0)
                {
                    return;
                }
                // Size fade-in factor: acceltimer of 0 or more gives 1, -0.25 gives 0.5, and -0.5
                // or less gives 0, which makes every size below zero.
                float timermult = MathHelper.Clamp(acceltimer * 2f + 1f, 0f, 1f);
                float size;
                // Doesn't wrap

                int type = types[types.Length - timer % numtypes - 1];
                // The loop keeps the modifier of the last index whose type equals the picked one,
                // so with duplicate entries the later modifier wins. The picked type always comes
                // from types, so the starting 0 is always overwritten.
                int mod = 0;
                for (int j = 0; j < types.Length; j++)
                {
                    if (types[j] == type)
                    {
                        mod = typesmod[j];
                    }
                }

                // WATERZOOKA WITH GLACISHOT
                if ((type == 4 && typesb[1]) || (type == 1 && typesb[4]))
                {
                    // WATERZOOKA
                    if (!(underwater && !Main.waterIsLava) || (timer % 2 == 0))
                    {
                        // In the combined watershot-and-glacishot case (type 4 with typesb[1], or
                        // type 1 with typesb[4]), this block runs unless the shot is in water that
                        // is not lava on an odd frame. It spawns a bubble only on even frames and
                        // then returns. Out of water, odd frames therefore spawn nothing. In
                        // water, odd frames fall through, so a type 4 entry draws its normal
                        // watershot bubbles between the combined bubbles.
                        if (timer % 2 == 0)
                        {
                            // Bubble size is a random 0.1 to 0.25, scaled by timermult and by 1.5
                            // in water, so it is at most 0.375.
                            float psize = ((float)Main.rand.NextDouble() * 0.15f) + 0.1f;
                            psize *= timermult;
                            if (underwater && !Main.waterIsLava)
                            {
                                psize *= 1.5f;
                            }

                            // Looks up the modifier of the type 4 entry, taking the last one if it
                            // repeats. It stays 0 when types has no 4, as for a type 1 shot that
                            // reached here through typesb[4].
                            int waterzookatype = 0;
                            for (int i = 0; i < types.Length; i++)
                            {
                                if (types[i] == 4)
                                {
                                    waterzookatype = typesmod[i];
                                }
                            }
                            // Random.Next excludes its upper bound, so red and green fall in 100
                            // to 254 with blue at 255, giving a random light blue.
                            Color wcol = new Color((byte)Main.rand.Next(100, 255), (byte)Main.rand.Next(100, 255), (byte)255);
                            // Modifier 1 on the type 4 entry together with typesb[0] switches to
                            // full red with random green and blue from 0 to 254.
                            if (waterzookatype == 1 && typesb[0])
                            {
                                wcol = new Color((byte)255, (byte)Main.rand.Next(0, 255), (byte)Main.rand.Next(0, 255));
                            }
                            // The arguments are positional: the bubble does not move, size and
                            // sizediff are both psize, it fades by -10 to 10 per frame, and its 10
                            // to 29 frame life goes through GetParticleMultiplier.
                            new Particle(
                                position,
                                Vector2.Zero,
                                5, //waterBubbleTex,
                                psize, //size
                                psize,
                                wcol,
                                Color.TransparentBlack,
                                Main.rand.Next(-10, 11), //amount to fade/animate per frame
                                GetParticleMultiplier(Main.rand.Next(10, 30)), //frames the Particle stays alive for
                                4
                            );
                        }
                        // Returning here skips every type branch below, so on these frames the
                        // combined case draws only its own bubble.
                        return;
                    }
                }

                // SNIPERSHOT
                if (type == 0)
                {
                    // Modifier 1 on type 0 spawns two still particles one frame ahead, at position
                    // + speed. The first fades from white to trailcolor and spins 0.1 radian per
                    // timer tick. The second lives longer, fades from white to red, and lines up
                    // with the shot's path from last frame's absolute position to this one.
                    if (mod == 1)
                    {
                        new Particle(
                            position + speed,
                            Vector2.Zero,
                            drawType: 2, //texture
                            size: 1.5f * timermult,
                            sizediff: 1f * timermult,
                            initialColor: Color.White,
                            initialColor2: trailcolor,
                            amountToChange: 0f,
                            frames: GetParticleMultiplier(7) + 3,
                            vector: new Vector2(0.5f, 1f),
                            vector2: new Vector2(1f, 0f),
                            angle: angle + timer / 10f
                        ).draw = true; //frames the Particle stays alive for
                        // Its life is GetParticleMultiplier(10) + 10, against
                        // GetParticleMultiplier(7) + 3 for the first particle. The added frames
                        // come after the multiplier, so they are not scaled by it.
                        new Particle(
                            position + speed,
                            Vector2.Zero,
                            drawType: 2, //texture
                            size: timermult,
                            sizediff: 1f * timermult,
                            initialColor: Color.White,
                            initialColor2: Color.Red,
                            amountToChange: 0f,
                            frames: GetParticleMultiplier(10) + 10,
                            vector: new Vector2(1f, 0.5f),
                            vector2: new Vector2(1f, 0f),
                            angle: AngleTo(positionabsolutelastframe, positionabsolute)
                        ); //frames the Particle stays alive for
                    }
                    else
                    {
                        // Without modifier 1, a single particle drifts backwards at -speed ×
                        // acceltimer × 0.5 to 0.9. Its size is timermult × 0.5 to 0.9 from a
                        // separate random draw, so speed and size vary independently. Its fixed
                        // 10-frame life does not go through GetParticleMultiplier.
                        new Particle(
                            position,
                            -(speed * acceltimer) * ((float)Main.rand.Next(5, 10) / 10f),
                            drawType: 2, //texture
                            size: 1f * timermult * (float)Main.rand.Next(5, 10) / 10f, //size
                            sizediff: 0f,
                            initialColor: trailcolor,
                            initialColor2: trailcolor,
                            amountToChange: 0f,
                            frames: 10
                        ); //frames the Particle stays alive for
                    }
                }

                // GLACISHOT
                else if (type == 2)
                {
                    // The first matching rule sets the color. typesb[0] with typesb[8] gives blue
                    // with random green. A non-white shot color is used as it is. After that,
                    // typesb[4] gives blue and typesb[5] yellow, a 3 in originalshottypes gives
                    // magenta, and modifier 1 gives a random red-green mix. Anything else is red.
                    Color col;
                    if (typesb[0] && typesb[8])
                    {
                        col = new Color(0f, (float)Main.rand.NextDouble(), 1f);
                    }
                    else if (color != Color.White)
                    {
                        col = color;
                    }
                    else if (typesb[4])
                    {
                        col = Color.Blue;
                    }
                    else if (typesb[5])
                    {
                        col = Color.Yellow;
                    }
                    else if (originalshottypes.Contains(3))
                    {
                        col = Color.Magenta;
                    }
                    else if (mod == 1)
                    {
                        col = new Color((float)Main.rand.NextDouble(), (float)Main.rand.NextDouble(), 0f);
                    }
                    else
                    {
                        col = Color.Red;
                    }
                    // Velocity is a random direction scaled by RandUnit() × 2, minus speed, so the
                    // particle falls behind the shot while scattering. It fades from white to col
                    // with a random change amount.
                    new Particle(
                        position, //position
                        AngleToVector(RandAngle()) * RandUnit() * 2f - speed,
                        drawType: 2, //texture
                        size: 1f * timermult, //size
                        sizediff: 0f,
                        initialColor: Color.White,
                        initialColor2: col,
                        amountToChange: Main.RandUnit() * 3f,
                        frames: GetParticleMultiplier(Main.rand.Next(15, 20)),
                        vector: Vector2.One,
                        vector2: Vector2.One,
                        angle: angle + 0f,
                        draworder: 3
                    ); //frames the Particle stays alive for
                    // With modifier 1, half the frames take this branch, because Next(0, 2)
                    // returns 0 or 1. Every other case, including all shots without modifier 1,
                    // takes the else branch.
                    if (mod == 1 && Main.rand.Next(0, 2) == 0)
                    {
                        Color cold;
                        // A coin flip picks red or yellow. The Lerp below moves it halfway toward
                        // white, which gives a pale red or pale yellow.
                        if (Main.rand.Next(0, 2) == 0)
                        {
                            cold = new Color(255, 0, 0);
                        }
                        else
                        {
                            cold = new Color(255, 255, 0);
                        }
                        cold = Color.Lerp(cold, Color.White, 0.5f);
                        // The spawn point lies 10 times a random-angle vector away from position,
                        // so these particles ring the trail instead of sitting on it.
                        Vector2 pos = position + AngleToVector(RandAngle()) * 10f;
                        // Starts at size 0 and grows by sizediff while fading from cold to black.
                        // Its draw flag is set to true right after construction.
                        new Particle(
                            position: pos, //position
                            speed: AngleToVector(RandAngle()) * 1f,
                            drawType: 14, //texture
                            size: 0f, //size
                            sizediff: 1f * timermult,
                            initialColor: cold,
                            initialColor2: Color.Black,
                            amountToChange: 2f,
                            frames: GetParticleMultiplier(20),
                            vector: Vector2.One,
                            vector2: Vector2.One,
                            angle: angle + 0f,
                            draworder: 3
                        ).draw = true; //frames the Particle stays alive for
                    }
                    else
                    {
                        // Uses this.position, the shot's own field, not the position parameter, so
                        // the particle sits on the shot even when the caller passes another point.
                        // Its angle turns -0.2 radian per timer tick, mirrored by direction. Its
                        // draw flag is true only in the Shiny graphic mode.
                        new Particle(
                            position: this.position, //position
                            speed: AngleToVector(RandAngle()) * RandUnit() * 2f,
                            drawType: 2, //texture
                            size: 1.5f * timermult, //size
                            sizediff: 0f,
                            initialColor: Color.White,
                            initialColor2: col,
                            amountToChange: Main.RandUnit() * 3f,
                            frames: GetParticleMultiplier(
                            Main.rand.Next(10, 15)
                        ),
                            vector: Vector2.One,
                            vector2: Vector2.One,
                            angle: (timer * direction) * -0.2f
                        ).draw = Main.GetGraphicMode() == Main.GraphicMode.Shiny;
                    }

                }

                // GREED
                else if (type == 3)
                {
                    // Greed leaves a still particle fading from white to purple at 1.5 ×
                    // timermult. Its change amount is -5 to 4, because the upper bound is
                    // excluded, and its life is 15 to 24 frames before the multiplier.
                    new Particle(
                        position, //position
                        new Vector2(0, 0),
                        drawType: 2, //texture
                        size: 1.5f * timermult, //size
                        sizediff: 0f,
                        initialColor: Color.White,
                        initialColor2: Color.Purple,
                        amountToChange: Main.rand.Next(-5, 5), //amount to fade/animate per frame
                        frames: GetParticleMultiplier(Main.rand.Next(15, 25))
                    ); //frames the Particle stays alive for

                }

                // WATERSHOT
                else if (type == 4)
                {
                    // glacishot wind
                    if (!(typesb[5] && typesb[9]))
                    {
                        // The whole watershot block is skipped when typesb[5] and typesb[9] are
                        // both set. Base bubble size is 50 to 149 hundredths, so 0.5 to 1.49,
                        // before timermult. drawtype is 3 in air, 2 when colliding and 4 in water.
                        size = Main.rand.Next(50, 150) / 100f;
                        size *= timermult;
                        int drawtype = 3; // bubbles
                        if (colliding)
                        {
                            drawtype = 2;
                        }
                        byte g = 100;
                        // In water the size is multiplied by 0.8, and by 3 more when not
                        // colliding, so 2.4 in total. The lower bound of the green channel rises
                        // from 100 to 200, which lightens the bubble colors.
                        if (underwater && !Main.waterIsLava)
                        {
                            size *= 0.8f;
                            drawtype = 4;
                            if (!colliding)
                            {
                                size *= 3f;
                            }
                            g = 200;
                        }

                        // LIGHTNING SHOT
                        if (mod == 1)
                        {
                            // The lightning modifier adds two arc particles at the same point with
                            // the same drift. The default color is dark blue. typesb[0], [2] or
                            // [9] turn it red; otherwise typesb[3] gives magenta and typesb[8]
                            // cyan.
                            float size2 = 0.5f;
                            int stayframes = 30;
                            Color col2 = new Color(0.1f, 0.1f, 1);
                            if (typesb[0] || typesb[2] || typesb[9])
                            {
                                col2 = Color.Red;
                            }
                            else if (typesb[3])
                            {
                                col2 = new Color(1f, 0f, 1f);
                            }
                            else if (typesb[8])
                            {
                                col2 = new Color(0f, 1f, 1f);
                            }

                            Vector2 arcendscale = new Vector2(1, 0);
                            Color col3 = Color.Black;
                            // Half the time, and never with typesb[0], the arc fades to
                            // transparent, lasts 10 frames instead of 30 and ends at half height.
                            // Otherwise it fades to black and the bubble size drops to a third,
                            // which shrinks the watershot particles spawned further down in this
                            // call.
                            if (Main.rand.Next(0, 2) == 0 && !typesb[0])
                            {
                                col3 = Color.TransparentBlack;
                                stayframes /= 3;
                                arcendscale = new Vector2(1, 0.5f);
                            }
                            else
                            {
                                size /= 3f;
                            }
                            // One drift vector is shared by both arc particles so they stay
                            // together. The second particle still gets its own random angle.
                            Vector2 speed2 = AngleToVector(RandAngle()) / 2f;

                            // The starting alpha is col2.A / 512, so an opaque col2 (A = 255)
                            // starts at about 0.5. Its life is stayframes and does not go through
                            // GetParticleMultiplier.
                            new Particle(
                                position, //position
                                speed2,
                                drawType: 11, //texture
                                size: size2 * timermult,
                                sizediff: size2 * timermult,
                                initialColor: new Color(col2, col2.A / 512f),
                                initialColor2: col3,
                                amountToChange: 0f, //amount to fade/animate per frame
                                frames: stayframes, //frames the Particle stays alive for
                                vector: new Vector2(1f, 0.7f),
                                vector2: arcendscale,
                                angle: RandAngle(),
                                draworder: 5
                            );

                            // The second copy starts at full color and vanishes within a fixed 5
                            // frames, a brief flash over the longer arc.
                            new Particle(
                                position, //position
                                speed2,
                                drawType: 11, //texture
                                size: size2 * timermult,
                                sizediff: size2 * timermult,
                                initialColor: col2,
                                initialColor2: Color.TransparentBlack,
                                amountToChange: 0f, //amount to fade/animate per frame
                                frames: 5, //frames the Particle stays alive for
                                vector: new Vector2(1f, 0.7f),
                                vector2: new Vector2(1, 1),
                                angle: RandAngle(),
                                draworder: 5
                            );
                        }

                        // collides WITHOUT wind
                        if (colliding)
                        {
                            // On collision the bubbles jitter sideways at -1.0 to 1.0 and spin at
                            // 10 × direction. Without typesb[5] the color is red 50 to 254, green
                            // g to 254 and blue 255. The wind variant fixes red at 255, which
                            // gives pink-white tones.
                            if (!typesb[5])
                            {
                                new Particle(
                                    position: position, //position
                                    speed: new Vector2((float)(Main.rand.Next(-10, 11)) / 10f, 0f),
                                    drawType: drawtype, //texture
                                    size: size, //size
                                    sizediff: size / 2f,
                                    initialColor: new Color((byte)Main.rand.Next(50, 255), (byte)Main.rand.Next(g, 255), (byte)255),
                                    initialColor2: Color.Black,
                                    amountToChange: 10f * direction,
                                    frames: GetParticleMultiplier(20), //frames the Particle stays alive for
                                    draworder: 3
                                );
                            }
                            else // glacishot wind
                            {
                                new Particle(
                                    position: position, //position
                                    speed: new Vector2((float)(Main.rand.Next(-10, 11)) / 10f, 0f),
                                    drawType: drawtype, //texture
                                    size: size, //size
                                    sizediff: size / 2f,
                                    initialColor: new Color((byte)255, (byte)Main.rand.Next(g, 255), (byte)255),
                                    initialColor2: Color.Black,
                                    amountToChange: 10f * direction,
                                    frames: GetParticleMultiplier(20), //frames the Particle stays alive for
                                    draworder: 3
                                );
                            }

                        }
                        else
                        {
                            // Away from collisions the bubble starts at a sixth of size and grows
                            // by a third, with slower sideways jitter of -0.5 to 0.5 and a change
                            // amount of 20 × direction. Without wind the color is dark blue (100,
                            // 100, g to 254); with wind it is the pink variant.
                            if (!typesb[5])
                            {
                                new Particle(
                                    position: position, //position
                                    speed: new Vector2((float)(Main.rand.Next(-5, 6)) / 10f, 0f),
                                    drawType: drawtype, //bubbles texture
                                    size: size / 6f, //size
                                    sizediff: size / 3f,
                                    initialColor: new Color((byte)100, (byte)100, (byte)Main.rand.Next(g, 255)),
                                    initialColor2: Color.Black,
                                    amountToChange: 20 * direction,
                                    frames: GetParticleMultiplier(20), //frames the Particle stays alive for
                                    draworder: 3
                                );
                            }
                            else // glacishot wind
                            {
                                new Particle(
                                    position: position, //position
                                    speed: new Vector2((float)(Main.rand.Next(-5, 6)) / 10f, 0f),
                                    drawType: drawtype, //bubbles texture
                                    size: size / 6f, //size
                                    sizediff: size / 3f,
                                    initialColor: new Color((byte)255, (byte)Main.rand.Next(g, 255), (byte)255),
                                    initialColor2: Color.Black,
                                    amountToChange: 20 * direction,
                                    frames: GetParticleMultiplier(20), //frames the Particle stays alive for
                                    draworder: 3
                                );
                            }
                        }
                    }
                }

                // THUNDERSHOT
                else if (type == 5 && underwater)
                {
                    // Thunder trails appear only under water. Out of water type 5 matches no
                    // branch and spawns nothing.
                    LightningWaterParticle(position, 10, 2f);
                }

                // FLAMESHOT
                else if (type == 8)
                {
                    // Pulsing flame size: 0.2 + sin(timer / 4) × 0.07 ranges from 0.13 to 0.27 and
                    // repeats about every 25 frames (8π). It is then scaled by timermult.
                    float timermult2 = 0.2f + (float)(Math.Sin((double)(timer / 4f))) * 0.07f;
                    timermult2 *= timermult;
                    Color fcol;
                    // Flame color: typesb[1] uses the shot's color. After that, typesb[2] gives
                    // red, typesb[6] green and typesb[5] yellow, with aqua as the fallback.
                    if (typesb[1])
                    {
                        fcol = color;
                    }
                    else if (typesb[2])
                    {
                        fcol = Color.Red;
                    }
                    else if (typesb[6])
                    {
                        fcol = Color.Green;
                    }
                    else if (typesb[5])
                    {
                        fcol = Color.Yellow;
                    }
                    else
                    {
                        fcol = Color.Aqua;
                    }
                    new Particle(
                        position, //position
                        Vector2.Zero,
                        drawType: 6, //texture
                        size: timermult2, //size
                        sizediff: 0f,
                        initialColor: Color.White,
                        initialColor2: fcol,
                        amountToChange: Main.rand.Next(-10, 11), //amount to fade/animate per frame
                        frames: GetParticleMultiplier(15)
                    ); //frames the Particle stays alive for
                }
            }

            /// <summary>
            /// Savant version of the trail, with sparkletimer as the cycling counter and sizemult
            /// built from acceltimer and scale. It returns true for an out-of-range index and for
            /// every branch that ends in an explicit return. It falls through to false for type 1,
            /// for type 3 when typesb[5] and typesb[7] are both set, for type 5 out of water, for
            /// type 7 with typesb[5], for type 9 even when it spawns a particle, and for any type
            /// not listed.
            /// </summary>
            public bool AddSparklesSavant(Vector2 position, int[] types, int numtypes, int sparkletimer, float acceltimer, bool[] typesb, Color trailcolor)
            {
                // Same index rule as in AddSparklesBoki: with types.Length 4, numtypes 2 and
                // sparkletimer 5, the index is 4 - 1 - 1 = 2. A negative result spawns nothing and
                // returns true.
                if (types.Length - sparkletimer % numtypes - 1 < 0)
                {
                    return true;
                }
                // Size factor: acceltimer 1 and scale (1.2, 0.8) give 1.0. Unlike timermult it is
                // not clamped, so it keeps growing with acceltimer and scale.
                float sizemult = acceltimer * ((scale.X + scale.Y) / 2f);
                float size;

                // Doesn't wrap
                int type = types[types.Length - sparkletimer % numtypes - 1];
                if (type == 0)
                {
                    // Both variants place the particle on a circle of radius this.radius around
                    // position at a random angle. They move backwards at 0.5 to 0.9 of speed,
                    // align with the shot's angle and live 10 frames. typesb[3] gives a
                    // white-to-purple fade; otherwise the particle keeps trailcolor with a thinner
                    // start shape.
                    if (typesb[3])
                    {
                        new Particle(
                            position + Main.AngleToVector(Main.RandAngle()) * this.radius,
                            -(this.speed * ((float)Main.rand.Next(5, 10) / 10f)),
                            drawType: 5, //texture
                            size: 0.2f * sizemult, //size
                            sizediff: 0.2f * sizemult,
                            initialColor: Color.White,
                            initialColor2: Color.Purple,
                            amountToChange: 0f, //amount to fade/animate per frame
                            frames: 10, //frames the Particle stays alive for
                            vector: new Vector2(1, 1),
                            vector2: new Vector2(1, 0),
                            angle: this.angle
                        );
                    }
                    else
                    {
                        new Particle(
                            position + Main.AngleToVector(Main.RandAngle()) * this.radius,
                            -(this.speed * ((float)Main.rand.Next(5, 10) / 10f)),
                            drawType: 5, //texture
                            size: 0.2f * sizemult, //size
                            sizediff: 0.2f * sizemult,
                            initialColor: trailcolor,
                            initialColor2: trailcolor,
                            amountToChange: 0f, //amount to fade/animate per frame
                            frames: 10, //frames the Particle stays alive for
                            vector: new Vector2(1, 0.5f),
                            vector2: new Vector2(1, 0),
                            angle: this.angle
                        );
                    }
                    return true;
                }
                else if (type == 1)
                {

                }
                // GLACISHOT
                else if (type == 2)
                {
                    Color col;
                    // Glacishot color: a non-white shot color comes first. After that, typesb[8]
                    // gives aqua and typesb[5] yellow, then a non-white trailcolor, with red as
                    // the fallback.
                    if (color != Color.White)
                    {
                        col = color;
                    }
                    else if (typesb[8])
                    {
                        col = Color.Aqua;
                    }
                    else if (typesb[5])
                    {
                        col = Color.Yellow;
                    }
                    else if (trailcolor != Color.White)
                    {
                        col = trailcolor;
                    }
                    else
                    {
                        col = Color.Red;
                    }
                    // Unlike the Boki glacishot, this particle uses a random angle instead of the
                    // shot's angle and scales with sizemult.
                    new Particle(
                        position, //position
                        AngleToVector(RandAngle()) * RandUnit() * 2f - speed,
                        drawType: 2, //texture
                        size: 1f * sizemult, //size
                        sizediff: 0f,
                        initialColor: Color.White,
                        initialColor2: col,
                        amountToChange: Main.RandUnit() * 3f,
                        frames: GetParticleMultiplier(
                            Main.rand.Next(15, 20)
                        ),
                        vector: Vector2.One,
                        vector2: Vector2.One,
                        angle: RandAngle(),
                        draworder: 3
                    ); //frames the Particle stays alive for
                    return true;
                }
                // GREED
                else if (type == 3)
                {
                    // glacishot wind
                    if (!(typesb[5] && typesb[7]))
                    {
                        // The greed streak is sized from the distance moved since last frame and
                        // is skipped entirely when typesb[5] and typesb[7] are both set.
                        Vector2 distancemove = positionabsolute - positionabsolutelastframe;

                        // Wrapping
                        for (int i = -1; i <= 1; i++)
                        {
                            // The loop shifts the movement by -playwidth, 0 and +playwidth
                            // horizontally and keeps the shortest result. With playwidth 800 and a
                            // move from x 795 to x 5, the raw -790 becomes 10, so wrapping across
                            // the edge does not draw a streak across the whole playfield.
                            Vector2 distancemove2 = distancemove + new Vector2(Main.playwidth * i, 0);
                            if (Main.DistanceSq(Vector2.Zero, distancemove2) < Main.DistanceSq(Vector2.Zero, distancemove))
                            {
                                distancemove = distancemove2;
                            }
                        }

                        // Streak length is a tenth of the distance moved, times numtypes: a
                        // 20-unit move with numtypes 2 gives 2 × 2 = 4.
                        float xsize = Main.Distance(Vector2.Zero, distancemove) / 10f;
                        xsize *= numtypes; // x size gets multiplied by the amount of rotates
                        // The streak lives 15 frames, or 25 with typesb[2] or typesb[0], before
                        // the multiplier.
                        int dd = 15;
                        if (typesb[2] || typesb[0])
                        {
                            dd = 25;
                        }
                        // The default color is pink. typesb[4] gives aqua; failing that, typesb[2]
                        // gives red and typesb[8] white.
                        Color ccol = new Color(255, 128, 255);
                        if (typesb[4])
                        {
                            ccol = Color.Aqua;
                        }
                        else if (typesb[2])
                        {
                            ccol = Color.Red;
                        }
                        else if (typesb[8])
                        {
                            ccol = Color.White;
                        }

                        // Centered halfway back along the movement and rotated to its direction,
                        // so one particle covers the path from last frame to this one. Width stays
                        // at xsize while height shrinks from 0.5 × sizemult to 0.
                        Particle p = new Particle(
                            position - distancemove / 2f, //position
                            Vector2.Zero,
                            drawType: 4, //texture
                            size: 0.5f,
                            sizediff: 0.5f,
                            initialColor: Color.TransparentWhite,
                            initialColor2: ccol,
                            amountToChange: 0f, //amount to fade/animate per frame
                            frames: GetParticleMultiplier(dd), //frames the Particle stays alive for
                            vector: new Vector2(xsize, 0.5f * sizemult),
                            vector2: new Vector2(xsize, 0f), //x stays the same, y is the surface area
                            angle: AngleTo(Vector2.Zero, distancemove)
                        );
                        // colorbias is changed after construction because the constructor call
                        // does not take it.
                        p.colorbias = 1.5f;
                        return true;
                    }
                }
                // WATERSHOT
                else if (type == 4 && ((underwater && !waterIsLava) || (typesb[7] && typesb[9])))
                {
                    // This branch needs water that is not lava, or typesb[7] with typesb[9]. Any
                    // other type 4 falls to the next branch, so type 4 always returns true. In
                    // water the base size of 0.5 to 1.49 × sizemult is multiplied by 2.4, and the
                    // lower bound of the green channel rises to 200.
                    size = Main.rand.Next(50, 150) / 100f;
                    size *= sizemult;
                    int drawtype = 3; // bubbles
                    byte g = 100;
                    if (underwater && !waterIsLava)
                    {
                        size *= 0.8f;
                        drawtype = 4;
                        size *= 3f;
                        g = 200;
                    }
                    // wind + light
                    if (typesb[9] && typesb[7])
                    {
                        // Checked before the wind test, so typesb[9] with typesb[7] wins even when
                        // typesb[5] is set. It draws a fixed-size white particle that ignores
                        // sizemult and drawtype.
                        new Particle(
                            position: position, //position
                            speed: new Vector2((float)(Main.rand.Next(-5, 6)) / 10f, 0f),
                            drawType: 2, //bubbles texture
                            size: 0.5f, //size
                            sizediff: 3f,
                            initialColor: Color.White,
                            initialColor2: Color.Black,
                            amountToChange: 10f,
                            frames: GetParticleMultiplier(20) //frames the Particle stays alive for
                        );
                    }
                    // no wind
                    else if (!typesb[5])
                    {
                        // Without wind the bubble is a quarter of size, grows by a fifth and is
                        // dark blue, with green lower bound g in the blue channel.
                        new Particle(
                            position: position, //position
                            speed: new Vector2((float)(Main.rand.Next(-5, 6)) / 10f, 0f),
                            drawType: drawtype, //bubbles texture
                            size: size / 4f, //size
                            sizediff: size / 5f,
                            initialColor: new Color((byte)100, (byte)100, (byte)Main.rand.Next(g, 255)),
                            initialColor2: Color.Black,
                            amountToChange: 20f,
                            frames: GetParticleMultiplier(20) //frames the Particle stays alive for
                        );
                    }
                    else // glacishot wind
                    {
                        // The wind variant keeps the same size and motion but uses red 255 and
                        // blue 255 with random green, giving pink-white bubbles.
                        new Particle(
                            position: position, //position
                            speed: new Vector2((float)(Main.rand.Next(-5, 6)) / 10f, 0f),
                            drawType: drawtype, //bubbles texture
                            size: size / 4f, //size
                            sizediff: size / 5f,
                            initialColor: new Color((byte)255, (byte)Main.rand.Next(g, 255), (byte)255),
                            initialColor2: Color.Black,
                            amountToChange: 20f,
                            frames: GetParticleMultiplier(20) //frames the Particle stays alive for
                        );
                    }
                    return true;
                }
                // WDSHOT
                else if (type == 4)
                {
                    // Each axis of the shot's scale is clamped to 0.8 to 1.5, so the particle
                    // follows the shot's shape within those limits. A scale of (3, 0.5) becomes
                    // (1.5, 0.8).
                    Vector2 scale2 = scale;
                    scale2.X = MathHelper.Clamp(scale2.X, 0.8f, 1.5f);
                    scale2.Y = MathHelper.Clamp(scale2.Y, 0.8f, 1.5f);
                    // Placed at a random offset of up to 30 × sizemult × RandUnit() from position,
                    // drifting back at half the shot's speed. Its end shape multiplies scale2 by a
                    // random 0.5 to 1.5 on each axis, so the particle stretches unevenly as it
                    // fades to transparent.
                    new Particle(
                        position + Main.AngleToVector(Main.RandAngle()) * sizemult * 30 * Main.RandUnit(),
                        -(this.speed / 2),
                        drawType: 100,
                        size: 0.25f * sizemult,
                        sizediff: 0.25f * sizemult,
                        initialColor: new Color((byte)Main.rand.Next(0, 255), (byte)Main.rand.Next(0, 255), (byte)255),
                        initialColor2: Color.TransparentWhite,
                        amountToChange: 0f,
                        frames: GetParticleMultiplier(20),
                        vector: Vector2.One * scale2,
                        vector2: Vector2.One * new Vector2(0.5f + (float)Main.rand.NextDouble(), 0.5f + (float)Main.rand.NextDouble()) * scale2,
                        angle: 0f
                    );
                    return true;
                }

                // THUNDERSHOT
                else if (type == 5 && underwater)
                {
                    // Same underwater thunder streak as in AddSparklesBoki: 10 frames at size 2.
                    LightningWaterParticle(position, 10, 2f);
                    return true;
                }

                // SPROOPER
                else if (type == 7 && !typesb[5])
                {
                    // The default color is orange. typesb[0] switches to trailcolor, and typesb[9]
                    // with typesb[4] is checked last, so white overrides both.
                    Color swcol = new Color(1, 0.7f, 0.2f, 1);
                    if (typesb[0])
                    {
                        swcol = trailcolor;
                    }
                    if (typesb[9] && typesb[4])
                    {
                        swcol = Color.White;
                    }
                    new Particle(
                        position,
                        Vector2.Zero,
                        drawType: 5, //texture
                        size: 0.1f * sizemult, //size
                        sizediff: 0.1f * sizemult,
                        initialColor: Color.White,
                        initialColor2: swcol,
                        amountToChange: 0f, //amount to fade/animate per frame
                        frames: GetParticleMultiplier(Main.rand.Next(25, 30)), //frames the Particle stays alive for
                        vector: Vector2.One,
                        vector2: Vector2.One,
                        angle: 0f,
                        draworder: 5
                    )
                    {
                        // The object initializer gives each particle a random acceleration, so it
                        // curves away instead of sitting still.
                        acceleration = AngleToVector(RandAngle()) * RandUnit() * 0.1f
                    };
                    return true;
                }

                // FLAMESHOT
                else if (type == 8)
                {
                    // Flame pulse: 0.3 + sin(sparkletimer / 4) × 0.1 ranges from 0.2 to 0.4, then
                    // is scaled by sizemult.
                    float timermult2 = 0.3f + (float)(Math.Sin((double)(sparkletimer / 4f))) * 0.1f;

                    // Placed within half of radius around position at a random angle and stretched
                    // along the direction of speed.
                    new Particle(
                        position + Main.AngleToVector(Main.RandAngle()) * this.radius / 2f,
                        Vector2.Zero,
                        drawType: 5, //texture
                        size: timermult2 * sizemult, //size
                        sizediff: timermult2 * sizemult,
                        initialColor: Color.White,
                        initialColor2: Color.Aqua,
                        amountToChange: 0f, //amount to fade/animate per frame
                        frames: GetParticleMultiplier(30), //frames the Particle stays alive for
                        vector: new Vector2(1, 0.5f),
                        vector2: new Vector2(1, 0),
                        angle: AngleTo(Vector2.Zero, speed)
                    );
                    return true;
                }
                else if (type == 9)
                {
                    // Spawns on one call in three, because Next(0, 3) returns 0, 1 or 2, and
                    // returns false even when it spawns.
                    if (Main.rand.Next(0, 3) == 0)
                    {
                        // sidedir is perpendicular to the shot's angle. The particle is offset
                        // along it by up to 30 × RandUnit() and moves at 3 times the vector of
                        // speed's direction, giving streaks beside the path.
                        Vector2 sidedir = Main.AngleToVector(angle + MathHelper.PiOver2);

                        new Particle(
                            position + sidedir * Main.RandUnit() * 30, //position
                            Main.AngleToVector(AngleTo(Vector2.Zero, speed)) * 3,
                            drawType: 5, //texture
                            size: 0.5f, //size
                            sizediff: 0.5f,
                            initialColor: Color.White,
                            initialColor2: trailcolor,
                            amountToChange: 0f, //amount to fade/animate per frame
                            frames: 13, //frames the Particle stays alive for
                            vector: new Vector2(0f, 1f),
                            vector2: new Vector2(1f, 0f),
                            angle: AngleTo(Vector2.Zero, speed)
                        );
                    }
                }
                // Reached by every branch without its own return; see the method comment for which
                // cases those are.
                return false;
            }
            #endregion

            #region AI

            /// <summary>
            /// Draws marker particles around a shot. The parameter color hides the field of the
            /// same name, and the local angle below hides the angle field, so both calls use the
            /// local values.
            /// </summary>
            public void RemoteParticles(bool colliding, float detonationpercent, Color color)
            {
                // Perpendicular to the direction of travel, flipped by π on even frames, so
                // consecutive particles land on opposite sides of the path.
                float angle = AngleTo(Vector2.Zero, speed) + MathHelper.PiOver2;
                if (timer % 2 == 0)
                {
                    angle += MathHelper.Pi;
                }

                if (!colliding)
                {
                    // The offset is sin(timer / 4) × 20 along that perpendicular. With the side
                    // flipping every frame, this traces two roughly mirrored wavy strands up to 20
                    // units from the path.
                    new Particle(
                        position + (AngleToVector(angle) * (float)Math.Sin(timer / 4f) * 20),
                        Vector2.Zero,
                        5,
                        0.4f,
                        0.4f,
                        color,
                        Color.Black,
                        0f,
                        GetParticleMultiplier(30),
                        new Vector2(0f, 1f),
                        new Vector2(0.5f, 1f),
                        angle
                    );
                }
                else
                {
                    // While colliding, particles spawn only on even frames at angle timer × 0.4.
                    // Because timer is even there, timer % 4 is 0 or 2, so the π flip applies on
                    // every other spawn. The angle advances 0.8 radian per spawn, giving two
                    // spiralling arms at radius detonationpercent × 30, for example 15 units when
                    // half detonated.
                    if (timer % 2 == 0)
                    {
                        angle = timer * 0.4f;
                        if (timer % 4 < 2)
                        {
                            angle += MathHelper.Pi;
                        }
                        new Particle(
                            position + (AngleToVector(angle) * detonationpercent * 30),
                            Vector2.Zero,
                            5,
                            0.4f,
                            0.4f,
                            color,
                            Color.Black,
                            0f,
                            GetParticleMultiplier(30),
                            new Vector2(0f, 1f),
                            new Vector2(0.5f, 1f),
                            angle
                        );
                    }
                }
            }

            /// <summary>
            /// Spawns one bright streak at a random angle, moving 2 along it. Size does not change
            /// over its life (sizediff 0), and it keeps the same (1, 0.5) shape from start to end.
            /// </summary>
            public void LightningWaterParticle(Vector2 pos, int frames, float size)
            {
                float rot = RandAngle();
                Vector2 streakscale = new Vector2(1f, 0.5f);
                new Particle(
                    position: pos, //position
                    speed: AngleToVector(rot) * 2f,
                    drawType: 2, //texture
                    size: size, //size
                    sizediff: 0f,
                    initialColor: Color.White,
                    initialColor2: Color.White,
                    amountToChange: 0f,
                    frames: frames, //frames the Particle stays alive for
                    vector: streakscale,
                    vector2: streakscale,
                    angle: rot
                );
            }

            #endregion

            #region Sounds

            /// <summary>
            /// Plays the firing sounds for a Boki shot once. nosound stops it outright; a zero or
            /// negative volumemult, or playedsound already set, makes it do nothing.
            /// </summary>
            public void PlaySoundsBoki(int[] types, float volumemult = 1)
            {
                if (nosound)
                {
                    return;
                }
                if (volumemult > 0f && !playedsound)
                {
                    // numfound becomes 1 at the first non-negative entry, and each later
                    // non-negative entry multiplies the volume by 0.8, so [0, 4, 9] plays at 1 ×
                    // 0.8 × 0.8 = 0.64. Negative entries are skipped here and match no branch in
                    // the playback loop.
                    int numfound = 0;
                    bool foundglacishot = false;
                    bool foundwind = false;
                    bool hasbow = false;
                    for (int i = 0; i < types.Length; i++)
                    {
                        if (types[i] >= 0)
                        {
                            if (numfound > 0)
                            {
                                volumemult *= 0.8f;
                            }
                            else
                            {
                                numfound++;
                            }
                            // Flags used by the combination sounds below: a type 1 entry, a type 9
                            // entry and a type 0 entry.
                            if (types[i] == 1)
                            {
                                foundglacishot = true;
                            }
                            if (types[i] == 9)
                            {
                                foundwind = true;
                            }
                            if (types[i] == 0)
                            {
                                hasbow = true;
                            }
                        }
                    }
                    if (foundglacishot && numfound > 1)
                    {
                        volumemult *= 0.8f;
                    }

                    // wavy sword
                    if (types.Contains(5) && !types.Contains(7) && types.Contains(1))
                    {
                        // Types containing 5 and 1 but not 7 add a quiet "shing-small", with a
                        // second one when the player's swordswipenum is 3. These ignore
                        // volumemult.
                        Sound.Play("shing-small", 0.15f, -0.5f);
                        if (player.swordswipenum == 3)
                        {
                            Sound.Play("shing-small", 0.15f, -0.4f);
                        }
                    }

                    // Set before the playback loop, so later calls on this shot skip, including
                    // PlayRemoteThrowSound and PlaySplitSplitSound, which check the flag.
                    playedsound = true;
                    // Plays one or more sounds per entry at the shared, already reduced volume.
                    // Duplicate entries play their sounds again.
                    for (int i = 0; i < types.Length; i++)
                    {
                        if (types[i] == 0)
                        {
                            Sound.Play("shot1", volumemult);
                        }
                        else if (types[i] == 1)
                        {
                            // A type 1 entry plays "shot1" with a random third argument from 0.2
                            // to 0.9, so repeated shots vary.
                            Sound.Play("shot1", volumemult, 0.2f + (float)Main.rand.NextDouble() * 0.7f);
                        }
                        else if (types[i] == 2)
                        {
                            Sound.Play("lasernew1", volumemult, 0f);
                            Sound.Play("shot3", volumemult, 0f);
                        }
                        else if (types[i] == 3)
                        {
                            Sound.Play("plasmatornado", volumemult, 1f);
                        }
                        else if (types[i] == 4)
                        {
                            // A type 4 entry plays quieter (0.5 and 0.4 of volume instead of 0.7
                            // and 0.8) when a type 1 entry is present.
                            if (!foundglacishot)
                            {
                                Sound.Play("shot0", volumemult * 0.7f, -0.5f - (float)Main.rand.NextDouble() * 0.4f);
                                Sound.Play("shot2", volumemult * 0.8f, (float)Main.rand.NextDouble() * 0.4f);
                            }
                            else
                            {
                                Sound.Play("shot0", volumemult * 0.5f, -0.5f - (float)Main.rand.NextDouble() * 0.4f);
                                Sound.Play("shot2", volumemult * 0.4f, (float)Main.rand.NextDouble() * 0.4f);
                            }
                        }
                        else if (types[i] == 5)
                        {
                            // With both type 1 and type 9 entries, type 5 adds "shine" at a fixed
                            // volume of 1, ignoring volumemult.
                            if (foundglacishot)
                            {
                                if (foundwind)
                                {
                                    Sound.Play("shine", 1f, .5f);
                                }
                            }
                            Sound.Play("shot5", volumemult * 0.2f, 0.7f);
                            Sound.Play("shot5", volumemult * 0.2f, -0.7f);
                        }
                        else if (types[i] == 6)
                        {
                            Sound.Play("plasmatornado", volumemult, -1.0f);
                            // During a sandstorm, type 6 layers two more "plasmatornado" sounds
                            // and "ninja" at half volume.
                            if (Main.IsWeather(WeatherEffect.Sandstorm))
                            {
                                Sound.Play("plasmatornado", volumemult * 0.5f, -0.8f);
                                Sound.Play("plasmatornado", volumemult * 0.5f, -0.6f);
                                Sound.Play("ninja", volumemult * 0.5f, 0.8f);
                            }
                            if (foundglacishot)
                            {
                                if (foundwind)
                                {
                                    Sound.Play("shine", 1f, .5f);
                                }
                                // With a type 1 entry and a type 0 entry, type 6 adds extra sounds
                                // at a fixed volume of 1; without type 0, the harsh lasers follow
                                // volumemult.
                                if (hasbow)
                                {
                                    Sound.Play("plasmatornado", 1f, -1f);
                                    Sound.Play("harshlaser", 1f, -1f);
                                    Sound.Play("harshlaser", 1f, 0f);
                                }
                                else
                                {
                                    Sound.Play("harshlaser", volumemult, 1f);
                                    Sound.Play("harshlaser", volumemult, 0f);
                                }
                            }
                        }
                        else if (types[i] == 7)
                        {
                            Sound.Play("lasernew1", volumemult, 0f);
                            Sound.Play("laser5", volumemult * 0.4f, 0f);
                        }
                        else if (types[i] == 8)
                        {
                            Sound.Play("lasernew3", volumemult, 1f);
                            Sound.Play("shot1", volumemult, 0.2f);
                        }
                        else if (types[i] == 9)
                        {
                            Sound.Play("shot5", volumemult * 0.35f, 1f);
                            Sound.Play("plasmatornado", volumemult * 0.8f, -0.6f + (float)Main.rand.NextDouble() * 0.4f);
                        }
                    }
                }
            }

            /// <summary>
            /// Savant version of the firing sounds, with the same guards and the same
            /// 0.8-per-extra-entry volume rule. It has no type 0 flag and no sword sound, and
            /// several types use different sounds.
            /// </summary>
            public void PlaySoundsSavant(int[] types, float volumemult = 1)
            {
                if (nosound)
                {
                    return;
                }
                if (volumemult > 0f && !playedsound)
                {
                    int numfound = 0;
                    bool foundglacishot = false;
                    bool foundwind = false;
                    for (int i = 0; i < types.Length; i++)
                    {
                        if (types[i] >= 0)
                        {
                            if (numfound > 0)
                            {
                                volumemult *= 0.8f;
                            }
                            else
                            {
                                numfound++;
                            }
                            if (types[i] == 1)
                            {
                                foundglacishot = true;
                            }
                            if (types[i] == 9)
                            {
                                foundwind = true;
                            }
                        }
                    }

                    playedsound = true;
                    for (int i = 0; i < types.Length; i++)
                    {
                        if (types[i] == 0)
                        {
                            Sound.Play("shot1", volumemult);
                        }
                        else if (types[i] == 1)
                        {
                            Sound.Play("shot1", volumemult, 0.2f + (float)Main.rand.NextDouble() * 0.7f);
                        }
                        else if (types[i] == 2)
                        {
                            // For a type 2 entry, a result of Main.ExplosionSize(position, 50)
                            // below 49 picks a quieter two-sound version; otherwise three louder
                            // sounds play.
                            if (Main.ExplosionSize(position, 50) < 49)
                            {
                                Sound.Play("explode2", volumemult * 0.7f, 1.0f);
                                Sound.Play("shot3", volumemult * 0.7f, 1.0f);
                            }
                            else
                            {
                                Sound.Play("explode2", volumemult, 1.0f);
                                Sound.Play("shot3", volumemult, -1.0f);
                                Sound.Play("shot3", volumemult, 0f);
                            }
                        }
                        else if (types[i] == 3)
                        {
                            Sound.Play("plasmatornado", volumemult, 1f);
                        }
                        else if (types[i] == 4)
                        {
                            Sound.Play("shot0", volumemult * 0.7f, -0.5f - (float)Main.rand.NextDouble() * 0.4f);
                            Sound.Play("shot2", volumemult * 0.8f, (float)Main.rand.NextDouble() * 0.4f);
                        }
                        else if (types[i] == 5)
                        {
                            Sound.Play("shot1", volumemult * 0.8f, Main.RandUnit() * 0.1f);
                            // The last zap instance is kept in the zap field and stopped before a
                            // new one starts, so repeated type 5 entries or calls leave one zap
                            // from this field playing.
                            if (zap != null)
                            {
                                zap.Stop();
                            }
                            zap = Sound.Play("zap", volumemult * 0.8f, Main.RandUnit() * 0.1f);
                        }
                        else if (types[i] == 6)
                        {
                            Sound.Play("plasmatornado", volumemult, -1.0f);
                            if (foundglacishot)
                            {
                                if (foundwind)
                                {
                                    // Unlike the Boki version, the "shine" here is scaled by
                                    // volumemult.
                                    Sound.Play("shine", volumemult * 1f, .5f);
                                }
                                Sound.Play("harshlaser", volumemult, 1f);
                                Sound.Play("harshlaser", volumemult, 0f);
                            }
                        }
                        else if (types[i] == 7)
                        {
                            Sound.Play("lasernew1", volumemult, 1f);
                            Sound.Play("laser5", volumemult * 0.4f, 0f);
                        }
                        else if (types[i] == 8)
                        {
                            Sound.Play("lasernew3", volumemult, 1f);
                            Sound.Play("shot1", volumemult, 0.2f);
                        }
                        else if (types[i] == 9)
                        {
                            // A type 9 entry plays "laser2" at 0.7 of volume with a third argument
                            // of 0.9 plus RandUnit() × 0.1.
                            Sound.Play("laser2", volumemult * 0.7f, (Main.RandUnit() * 0.1f) + 0.9f);
                        }
                    }
                }
            }

            /// <summary>
            /// Gated only by volumemult and playedsound, and it never sets playedsound, so it plays
            /// on each call until another method sets the flag.
            /// </summary>
            public void PlayRemoteThrowSound(float volumemult)
            {
                if (volumemult > 0f && !playedsound)
                {
                    Sound.Play("laser5", volumemult * 0.3f, 0f);
                    Sound.Play("shot0", volumemult * 0.6f, 0f);
                }
            }

            /// <summary>
            /// Same gating as PlayRemoteThrowSound: two quiet "shot5" layers and a "shot0", without
            /// setting playedsound.
            /// </summary>
            public void PlaySplitSplitSound(float volumemult = 1)
            {
                if (volumemult > 0f && !playedsound)
                {
                    Sound.Play("shot5", volumemult * 0.2f, 1f);
                    Sound.Play("shot5", volumemult * 0.2f, 0f);
                    Sound.Play("shot0", volumemult * 0.45f, 0f);
                }
            }

            #endregion
        }
    }
}
