/*
 * Handles damage to crystals, breakable platforms and vines, sets fire to vines and plants, builds
 * the metal border blocks, and names the foreground colour variants. DestroyPlatforms and
 * BurnVines both shift each platform by the camera, wrap it by playwidth (and playheight when
 * looping vertically) to the copy nearest the hit, and test distance to the platform line at the
 * hit x. A hit vine (platformtype 1 or 3) keeps a merged cut span in vineburncenter and a negative
 * vineburntime, while other platforms build up hitpoints and break. The static Particle.fireColor
 * and iceColor flags are cleared while particles are made and restored afterwards.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
namespace kitty
{
    public partial class Main : Game {
        /// <summary>
        /// Colour 0 is "Standard" for every foreground type; any pair not listed falls through to
        /// the number as text, so Noise with colour 2 gives "2".
        /// </summary>
        public static string GetFGColorName() {
            if (bg.fgtypecolor == 0) {
                return "Standard";
            }
            if (bg.fgtype == ForegroundType.Brick) {
                if (bg.fgtypecolor == 1) {
                    return "Desert";
                } else if (bg.fgtypecolor == 2) {
                    return "Dark";
                } else if (bg.fgtypecolor == 3) {
                    return "Forest";
                }
            } else if (bg.fgtype == ForegroundType.Solid) {
                if (bg.fgtypecolor == 1) {
                    return "Molten";
                } else if (bg.fgtypecolor == 2) {
                    return "Icy";
                } else if (bg.fgtypecolor == 3) {
                    return "Bright";
                }
            } else if (bg.fgtype == ForegroundType.Circuit) {
                if (bg.fgtypecolor == 1) {
                    return "Orange";
                } else if (bg.fgtypecolor == 2) {
                    return "Blue";
                } else if (bg.fgtypecolor == 3) {
                    return "Green";
                } else if (bg.fgtypecolor == 4) {
                    return "Charred";
                } else if (bg.fgtypecolor == 5) {
                    return "Dark Red";
                }
            } else if (bg.fgtype == ForegroundType.Noise) {
                if (bg.fgtypecolor == 1) {
                    return "Rainbow";
                }
            } else if (bg.fgtype == ForegroundType.Cave || bg.fgtype == ForegroundType.CaveDark) {
                if (bg.fgtypecolor == 1) {
                    return "Rock";
                } else if (bg.fgtypecolor == 2) {
                    return "Molten";
                }
            }
            return bg.fgtypecolor.ToString();
        }
        /// <summary>
        /// Adds one point of damage, but a counter already at 255 stays there.
        /// </summary>
        public static void DamageCrystal(byte id) {
            if (SpecialTile.damages[id] != 255) {
                SpecialTile.damages[id]++;
            }
        }
        /// <summary>
        /// The sum is worked out as an int before the compare, so 250 + 10 = 260 fails the test and
        /// the counter is set to 255 rather than wrapping.
        /// </summary>
        public static void DamageCrystal(byte id, byte damage) {
            if (SpecialTile.damages[id] + damage < 256) {
                SpecialTile.damages[id] += damage;
            } else {
                SpecialTile.damages[id] = 255;
            }
        }
        /// <summary>
        /// Mission mode forces onlyvines, so only vine platforms (types 1 and 3) can be hit there;
        /// type 1 also gets 15 extra units of reach.
        /// </summary>
        public static void DestroyPlatforms(float radius, Vector2 position, int damage, bool onlyvines) {
            if (gamemode == GameMode.Mission) {
                onlyvines = true;
            }
            Vector2 pos1, pos2;
            float checkradius;
            foreach (var item in specialobjects) {
                if (item.type == SpecialTile.platform && !item.broken) {
                    if (item.platformtype == 1 || item.platformtype == 3 || !onlyvines) {
                        checkradius = radius;
                        if (item.platformtype == 1) {
                            checkradius += 15;
                        }
                        // Endpoints are moved into camera space, then both are shifted by whole
                        // playwidths until the span is no longer wholly beyond the reach, keeping
                        // its length. Example: playwidth 1000, hit at x 50, reach 20, ends at 960
                        // and 990: both are more than 20 past 50, so they become -40 and -10.
                        pos1 = Vector2.Zero;
                        pos1.X = item.pos1.X + camera;
                        pos1.Y = item.pos1.Y;
                        pos2 = Vector2.Zero;
                        pos2.X = item.pos2.X + camera;
                        pos2.Y = item.pos2.Y;
                        while (pos1.X - checkradius > position.X && pos2.X - checkradius > position.X) { pos1.X -= playwidth; pos2.X -= playwidth; }
                        while (pos1.X + checkradius < position.X && pos2.X + checkradius < position.X) {
                            pos1.X += playwidth; pos2.X += playwidth;
                        }
                        // Vertical wrapping happens only in vertically looping worlds, with the
                        // same rule as the horizontal wrap.
                        if (loopvertically) {
                            while (pos1.Y - checkradius > position.Y && pos2.Y - checkradius > position.Y) { pos1.Y -= playheight; pos2.Y -= playheight; }
                            while (pos1.Y + checkradius < position.Y && pos2.Y + checkradius < position.Y) {
                                pos1.Y += playheight; pos2.Y += playheight;
                            }
                        }
                        // item.pos1.X - pos1.X undoes the camera and wrap shifts, so the height is
                        // looked up in the platform's stored coordinates; adding pos1.Y -
                        // item.pos1.Y puts the vertical wrap back before comparing with the hit.
                        float platformheight = item.GetPlatformHeight(position.X + (item.pos1.X - pos1.X));
                        float verticalDistance = Math.Abs(platformheight + (pos1.Y - item.pos1.Y) - position.Y);
                        // The hit must lie within reach of the span horizontally and of the line
                        // vertically; the x passed on is clamped onto the span and turned back
                        // into stored coordinates.
                        if (position.X > pos1.X - checkradius && position.X < pos2.X + checkradius && verticalDistance < checkradius) {
                            DamagePlatform(item, damage, MathHelper.Clamp(position.X, pos1.X, pos2.X) + (item.pos1.X - pos1.X));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Hits are ignored on broken platforms, when animation3 is negative, or while animation4
        /// is above 0.9; a non-vine hit sets animation4 to 1.
        /// </summary>
        public static void DamagePlatform(SpecialTile t, int damage, float xpos) {
            if (t.animation3 < 0 || t.broken || t.animation4 > 0.9f) {
                return;
            }
            // The flags are saved here and put back on each return path below.
            var fire = Particle.fireColor;
            var ice = Particle.iceColor;
            Particle.iceColor = false;
            Particle.fireColor = false;//1-bit particles dont look good on vines
            Vector2 pos1 = Vector2.Zero, pos2; //platformpos1 and platformpos2 but camera
            pos1.X = t.pos1.X + camera;
            pos1.Y = t.pos1.Y;
            pos2 = Vector2.Zero;
            pos2.X = t.pos2.X + camera;
            pos2.Y = t.pos2.Y;//platform pos and shift to camera position
            // For vines, a vineburntime of zero or less means the vine can be cut; a negative
            // value is the half-width of the cut so far. BurnVines sets it to 1, which this branch
            // skips.
            if (t.platformtype == 1 || t.platformtype == 3) {
                if (t.vineburntime <= 0) {
                    // The half-width is stored as a negative number: damage 1 or less gives -90, 2
                    // or more gives -180. So endburnx is the left edge and startburnx the right
                    // edge.
                    var radius = -90 * (int)MathHelper.Clamp((float)damage, 1, 2);
                    var endburnx = xpos + radius;
                    var startburnx = xpos - radius;

                    // An earlier cut is rebuilt from its centre and negative half-width: centre
                    // 300 with -90 spans 210 to 390. A new cut that lies inside it, allowing 5
                    // units of slack, does nothing.
                    if (t.vineburntime < 0) {
                        float oldendburnx = t.vineburncenter + t.vineburntime;
                        float oldstartburnx = t.vineburncenter - t.vineburntime;
                        float newendburnx = xpos + radius;
                        float newstartburnx = xpos - radius;
                        if (newendburnx >= oldendburnx - 5 && newstartburnx <= oldstartburnx + 5) {
                            Particle.fireColor = fire;
                            Particle.iceColor = ice;//restore particle colors
                            return;
                        }
                        // Old and new cuts are merged into one span. Old 210 to 390 and new 0 to
                        // 100 give a span from 0 to 390, with centre 195 and half-width -195.
                        // Because the new cut lies wholly left of the old one, the right edge
                        // moves to 210, so leaves also fall over the gap.
                        float minx = Math.Min(newendburnx, oldendburnx);
                        float maxx = Math.Max(newstartburnx, oldstartburnx);

                        radius = (int)((maxx - minx) / -2);
                        t.vineburncenter = (int)(maxx + minx) / 2;
                        if (newstartburnx < oldendburnx) {
                            startburnx = oldendburnx;
                        }
                        if (newendburnx > oldstartburnx) {
                            endburnx = oldstartburnx;
                        }

                        t.vineburntime = 0;
                    } else {
                        // A first cut is centred on the hit.
                        t.vineburncenter = (int)xpos;
                    }
                    // The sounds play only once animation4 has dropped below 0.2; setting it to
                    // 0.5 keeps a quick second cut silent.
                    if (t.animation4 < 0.2f) {
                        Sound.Play("enemyhit", 0.8f, 1f);
                        Sound.Play("leaf", 0.7f, 0f);
                        Sound.Play("leaf", 0.5f, -0.5f);
                    }
                    t.animation4 = 0.5f;
                    t.conveyoranim = 120;
                    // A leaf is made every 3 units from 10 units before the left edge to 10 past
                    // the right edge, but only inside the stored span. Type 3 leaves are reddish
                    // and others greenish. The duration runs from 30 up to brickheight.
                    for (float x = endburnx - 10; x < startburnx + 10; x += 3) {
                        if (x > t.pos1.X && x < t.pos2.X) {
                            var velocity = AngleToVector(RandAngle()) * ((float)(rand.NextDouble() * 2) + 2);
                            byte randomcolor = (byte)(rand.Next(50, 200));
                            Color col;
                            if (t.platformtype != 3) {
                                col = new Color((byte)(randomcolor + rand.Next(0, 55)), 255, (byte)(randomcolor + rand.Next(0, 55)), 200);
                            } else {
                                col = new Color(200, (byte)rand.Next(20, 200), (byte)rand.Next(0, 20), 200);
                            }
                            int duration = rand.Next(30, brickheight);
                            float scale = 0.7f + (float)rand.NextDouble() * 0.2f;
                            Main.Particle newleaf = new Particle(new Vector2(x + camera, t.GetPlatformHeight(x)), velocity, 0, scale, scale, col,
                                new Color(col, 0), RandUnit() * 8, duration, 4);
                            // Over duration steps this acceleration adds up to (0,1) - velocity,
                            // turning the leaf's velocity into a slow fall.
                            newleaf.acceleration = ((new Vector2(0, 1)) - velocity) / duration;
                            newleaf.colorbias = 0.5f;

                            newleaf.rect = Particle.LeafRect();
                        }
                    }
                    // The merged negative half-width becomes the vine's new cut state.
                    t.vineburntime = radius;
                }
                Particle.fireColor = fire;
                Particle.iceColor = ice;//restore particle colors
                return;
            } else {
                Sound.Play("enemyhit", 0.8f, 1f);
                t.animation4 = 1;
                t.hitpoints += damage;
                int particlechance = 50;
                int particleBaseDuration = 1;
                if (t.hitpoints >= 3) {
                    Sound.Play("glass", 0.8f, 0.5f);
                    t.broken = true;
                    ShakeScreen(10, 10);
                    particlechance = 15;
                    particleBaseDuration = 2;
                }
                float platformLength = Distance(pos1, pos2);
                float platformAngle = AngleTo(pos1, pos2);
                // Roughly one particle is made per particlechance units of length. A 150-long
                // platform gives about 3 when hit and about 10 when it breaks, and the last one
                // depends on the random roll.
                while (rand.Next(0, particlechance) < platformLength) {
                    platformLength -= particlechance;
                    // (0, RandUnit()) turned by the platform's angle sends each particle across
                    // the platform line.
                    Vector2 rnd = RotateVectorAroundPoint(new Vector2(0, RandUnit()), Vector2.Zero, platformAngle) * 5;
                    int duration = rand.Next(5, 15) * particleBaseDuration;
                    // rand.Next needs pos1.X no greater than pos2.X, so endpoints are expected in
                    // left-to-right order.
                    int randpos = rand.Next((int)pos1.X, (int)pos2.X);
                    Vector2 rndPosition = new Vector2(randpos, YOnLineFromX(pos1, pos2, randpos, 0f));
                    Color particleColor;
                    // Conveyor platforms give yellow pieces; others mix the two background circuit
                    // colours.
                    if (t.conveyordirection != 0) {
                        particleColor = Color.Yellow;
                    } else {
                        particleColor = Color.Lerp(bg.circuitcolor, bg.circuitcolor2, (float)rand.NextDouble());
                    }
                    Main.Particle newpart = new Particle(rndPosition, rnd, 5, particleBaseDuration,
                        particleBaseDuration, particleColor, Color.Black, 0, duration, new Vector2(1, 0.1f),
                        new Vector2(1,0),platformAngle);
                }

                Particle.fireColor = fire;
                Particle.iceColor = ice;//restore particle colors
            }
        }
        /// <summary>
        /// Sets fire to unbroken platforms of types 1 to 3 near the position and returns true if
        /// any caught. vineburntime must lie between -30 and 0, so burning vines and vines with a
        /// wider cut are skipped.
        /// </summary>
        public static bool BurnVines(Vector2 position, float radius) {
            var fire = Particle.fireColor;
            var ice = Particle.iceColor;
            Particle.iceColor = false;
            Particle.fireColor = false;//1-bit particles dont look good on vines
            bool success = false;
            foreach (var t in specialobjects) {
                if (t.type == SpecialTile.platform && t.vineburntime <= 0 && t.vineburntime >= -30) {
                    if (t.platformtype == 1 || t.platformtype == 2 || t.platformtype == 3) {
                        if (!t.broken) {
                            Vector2 pos1 = Vector2.Zero, pos2; //platformpos1 and platformpos2 but camera
                            pos1.X = t.pos1.X + camera;
                            pos1.Y = t.pos1.Y;
                            pos2 = Vector2.Zero;
                            pos2.X = t.pos2.X + camera;
                            pos2.Y = t.pos2.Y;//platform pos and shift to camera position
                            while (pos1.X - radius > position.X && pos2.X - radius > position.X) { pos1.X -= playwidth; pos2.X -= playwidth; }
                            while (pos1.X + radius < position.X && pos2.X + radius < position.X) {
                                pos1.X += playwidth; pos2.X += playwidth;
                            }
                            if (loopvertically) {
                                while (pos1.Y - radius > position.Y && pos2.Y - radius > position.Y) { pos1.Y -= playheight; pos2.Y -= playheight; }
                                while (pos1.Y + radius < position.Y && pos2.Y + radius < position.Y) {
                                    pos1.Y += playheight; pos2.Y += playheight;
                                }
                            }
                            // This is the same wrapped distance test as DestroyPlatforms, without
                            // the extra reach for type 1.
                            float verticalDistance = Math.Abs(t.GetPlatformHeight(position.X + (t.pos1.X - pos1.X)) + (pos1.Y - t.pos1.Y) - position.Y);
                            if (position.X > pos1.X - radius && position.X < pos2.X + radius && verticalDistance < radius) {
                                Sound.Play("flame", 0.8f, 1f);
                                Sound.Play("explode", 0.8f, 1f);
                                Sound.Play("explode", 0.8f, 0.5f);

                                // One fire sprite grows in place, then four shorter-lived ones
                                // shrink as they fly off in random directions.
                                ParticleSp explosion = new ParticleSp(ParticleSpType.Fire);
                                explosion.position = position;
                                explosion.deletetime = 1;
                                explosion.scale = new Vector2(1);
                                explosion.scaleadd = new Vector2(1) / 10;
                                explosion.angle = RandAngle();
                                explosion.rotationspeed = RandUnit() * 2;
                                for (int i = 0; i < 4; i++) {
                                    explosion = new ParticleSp(ParticleSpType.Fire);
                                    explosion.position = position;
                                    explosion.speed = AngleToVector(RandAngle()) * RandUnit() * 5;
                                    explosion.deletetime = rand.Next(10, 20);
                                    explosion.scale = new Vector2(1);
                                    explosion.scaleadd = new Vector2(1) / -rand.Next(20, 40);
                                    explosion.angle = RandAngle();
                                    explosion.rotationspeed = RandUnit() * 2;
                                }
                                // The burn centre is turned back into stored coordinates and
                                // clamped onto the span; a vineburntime of 1 marks the vine as
                                // burning.
                                t.vineburncenter = (int)(position.X + (t.pos1.X - pos1.X));
                                t.vineburncenter = (int)MathHelper.Clamp(t.vineburncenter, t.pos1.X, t.pos2.X);
                                t.vineburntime = 1;
                                success = true;
                            }
                        }
                    }
                }
            }
            {
                // Starting at a random offset from 0 to 3 and stepping by 4, each call looks at
                // only one decoration in four.
                for (int a = rand.Next(0, 4); a < specialobjectsdecorations.Count(); a += 4) {
                    var t = specialobjectsdecorations[a];
                    if (t.type == (int)DecorationType.Grass + 100 || t.type == (int)DecorationType.Flowers + 100 ||
                        t.type == (int)DecorationType.DeadGrass + 100) {
                        // Plants are flared only if not broken, not already flaring, and with
                        // animation3 above 0.5.
                        if (!t.broken && t.animation4 == 0 && t.animation3 > 0.5f) {
                            Vector2 pos2 = new Vector2(t.pos2.X + camera, t.pos2.Y);
                            // Plants wrap only horizontally, to within 50 units beyond the
                            // radius.
                            while (pos2.X < position.X - 50 - radius) { pos2.X += playwidth; }
                            while (pos2.X > position.X + 50 + radius) { pos2.X -= playwidth; }

                            // The cheap axis checks run before the squared distance; plants catch
                            // within radius + 20, and setting animation4 to 0.1 keeps them from
                            // flaring again.
                            if (Math.Abs(position.X - pos2.X) < radius + 20 && Math.Abs(position.Y - pos2.Y) < radius + 20
                                && DistanceSq(position, pos2) < (radius + 20) * (radius + 20)) {
                                ParticleSp explosion = new ParticleSp(ParticleSpType.Fire);
                                explosion.position = pos2;
                                explosion.deletetime = 1;
                                explosion.scale = new Vector2(1) / 2;
                                explosion.scaleadd = new Vector2(1) / 40;
                                explosion.angle = RandAngle();
                                explosion.rotationspeed = RandUnit() * 2;
                                t.animation4 = 0.1f;
                            }
                        }
                    }
                }
            }

            // The particle colour flags saved at the start are put back before returning.
            Particle.fireColor = fire;
            Particle.iceColor = ice;//restore particle colors
            return success;
        }

        /// <summary>
        /// With removePrevious, every special object whose save is false is removed; walking
        /// backwards keeps RemoveAt from skipping entries.
        /// </summary>
        public void SetBorderBlocks(bool removePrevious) {
            if (removePrevious) {
                for (int a = specialobjects.Count() - 1; a >= 0; a--) {
                    if (!specialobjects[a].save) {
                        specialobjects.RemoveAt(a);
                    }
                }
            }
            // Outside missions, border blocks are made only when screenbottomthreshold is
            // positive: four top strips each half a playwidth wide starting at -playwidth, and
            // five bottom strips shifted left by a quarter screen, every other one 50 taller
            // except in desert terrain.
            if (gamemode != GameMode.Mission) {
                //ugly horizontal lines along borders
                if (screenbottomthreshold > 0) {

                    for (int i = 0; i < 4; i++) {
                        CreateMetalGround(new Rectangle(-playwidth + playwidth / 2 * (i), -16, playwidth / 2, screentopthreshold + 17), false);
                    }

                    for (int i = 0; i < 5; i++) {
                        int height = screenbottomthreshold + (i % 2) * 50;
                        if (terrainType == TerrainType.Desert) {
                            height = screenbottomthreshold;
                        }
                        CreateMetalGround(new Rectangle(-playwidth + playwidth / 2 * (i) - screenwidth / 4, playheight - height, playwidth / 2, height + 17), true);
                    }
                }
            } else {
                // Edges are tiled in chunks of half a screen width. A chunk that would leave less
                // than 64 takes the rest. With width 850 and screenwidth 800, the chunks are 400
                // and then 450.
                for (int i = 0, width = playwidth - screensidesthreshold, length; i < width; i += length) {
                    length = screenwidth / 2;
                    if (i + length + 64 > width) { length += 64; }
                    while (i + length > width) { length--; }
                    if (screenbottomthreshold > 0) {
                        // These blocks are marked unsaved, so a later call with removePrevious
                        // clears them; the bottom strip is shifted right by screensidesthreshold.
                        CreateMetalGround(new Rectangle(i, -16, length, screentopthreshold + 17), false).save = false;
                        CreateMetalGround(new Rectangle(i + screensidesthreshold, playheight - screenbottomthreshold, length, screenbottomthreshold + 17), false).save = false;
                    }
                }
                // With no top threshold the side walls start 64 above, and with no bottom
                // threshold they run 64 further, so open edges are still walled in; chunk sizes
                // follow the same rule as above.
                for (int i = (screentopthreshold <= 0) ? -64 : 0, height = (playheight - screentopthreshold) + ((screenbottomthreshold <= 0) ? 64 : 0), length; i < height; i += length) {
                    length = screenheight / 2;
                    if (i + length + 64 > height) { length += 64; }
                    while (i + length > height) { length--; }
                    CreateMetalGround(new Rectangle(-16, i + screentopthreshold, screensidesthreshold + 16, length), false).save = false;
                    CreateMetalGround(new Rectangle(playwidth - screensidesthreshold, i, screensidesthreshold + 17, length), false).save = false;
                }
            }
        }
    }
}
