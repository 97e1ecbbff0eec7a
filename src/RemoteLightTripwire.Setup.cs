/*
 * A tripwire shot built from a wire type and the player's shot types: the constructor sets damage
 * and knockback, calls Init, then creates 9 beam particles (3 in Mission mode) all collapsed onto
 * the start position. Wire types 0 and 1 use lightning particles in a repeating three-colour
 * pattern, higher types thin lasers. HandleSound works on static state shared by every tripwire,
 * and CreatePortal opens portals at the centre of the triangle formed by position and the offsets
 * position2 and position3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {

        public partial class RemoteLightTripwire : PlayerShot
        {
            public Vector2 position2;

            public Vector2 position3;

            public Vector2 centerpos;

            public Vector2 positiontarget;

            public Vector2 position2target;

            int[] fulltype;

            int wiretype;

            /// <summary>
            /// Shared by all tripwires; HandleSound drains it by 0.05 per call and plays sounds
            /// only while it is positive.
            /// </summary>
            public static float soundvolume;

            public static int timebetweensound;

            /// <summary>
            /// Filled in the constructor, one entry per wire, indexed in creation order.
            /// </summary>
            public List<ParticleSp> lightnings = new List<ParticleSp>();

            int remainingtime;

            int remaininghits = 3;

            float explodepercent;

            List<DimensionalPortal> portals;

            public RemoteLightTripwire(int specialtype,Vector2 newposition, int time, int newdamage, int[] type)
            {
                wiretype = specialtype;
                position = newposition;
                position2 = newposition;
                remainingtime = time;
                damage = newdamage;
                // Damage is cut in steps: newdamage 20 with wire type 2 gives 10, type 3 in the
                // list gives 5, and type 4 or 0 gives (int)(5 / 1.5) = 3.
                if (wiretype == 2)
                {
                    damage /= 2;
                    piercedefense = true;
                    knockback = 1.5f;
                }
                else if (wiretype == 1)
                {
                    knockback = 2f;
                }
                if (type.Contains(3))
                {
                    damage /= 2;
                }
                if (type.Contains(4) || type.Contains(0))
                {
                    damage = (int)(damage / 1.5f);
                }
                fulltype = type;
                speed = Vector2.Zero;
                // Init runs before the wire particles exist.
                Init();
                int totalwires = 9;
                if (gamemode == GameMode.Mission)
                {
                    totalwires = 3;
                }
                for (int i = 0; i < totalwires; i++)
                {
                    if (wiretype < 2)
                    {
                        // The list starts empty, so lightnings[i] is the particle just added.
                        lightnings.Add(new ParticleSp(ParticleSpType.Lightning));
                        if (wiretype == 0)
                        {
                            // For wire type 0 every third wire (i % 3 == 2) keeps its default
                            // colour.
                            if (i % 3 == 0)
                            {
                                lightnings[i].colortarget = new Color(0, 128, 255);
                            }
                            else if (i % 3 == 1)
                            {
                                lightnings[i].colortarget = new Color(0, 255, 255);
                            }
                            lightnings[i].laserwidth = 1f;
                        }
                        else if (wiretype == 1)
                        {
                            // Wire type 1 alternates cyan, black, cyan.
                            if (i % 3 == 0)
                            {
                                lightnings[i].colortarget = new Color(0, 255, 255);
                            }
                            else if (i % 3 == 1)
                            {
                                lightnings[i].colortarget = new Color(0, 0, 0);
                            }
                            else
                            {
                                lightnings[i].colortarget = new Color(0, 255, 255);
                            }
                            lightnings[i].laserwidth = 0.5f;
                        }
                    }
                    else
                    {
                        lightnings.Add(new ParticleSp(ParticleSpType.Laser));
                        lightnings[i].particlepercent = 0.005f;
                        lightnings[i].laserwidth = 0.6f;

                    }
                    lightnings[i].position = position;
                    lightnings[i].position2 = position;
                    lightnings[i].wrap = false;
                    // Wires cycle through frames 0, 1 and 2.
                    lightnings[i].frame = i % 3;
                }
            }

            /// <summary>
            /// Each call advances the shared counter and lowers the volume: a pulse every 4 calls
            /// and a second sound every 25, both scaled by the volume; starting from 1 the volume
            /// stays positive for about 20 calls.
            /// </summary>
            public static void HandleSound()
            {
                timebetweensound++;
                soundvolume -= 0.05f;

                if (soundvolume > 0 && timebetweensound % 4 == 0)
                {
                    Sound.Play("pulse", soundvolume * 0.6f, -1);
                }
                if (soundvolume > 0 && timebetweensound % 25 == 0)
                {
                    Sound.Play("sun", soundvolume * 0.5f, -1);
                }
                else if (soundvolume < 0)
                {
                    soundvolume = 0;
                }
            }

            public override void Init()
            {
                base.Init();
            }

            public void CreatePortal()
            {
                // Replaces any earlier portal list.
                portals = new List<DimensionalPortal>();
                int start = 1;
                if (gamemode == GameMode.Mission)
                {
                    start = 0;
                }
                // i from -1 to 1 gives three portals, one play width apart; Mission mode gives
                // only the centre one.
                for (int i = -start; i <= start; i++)
                {
                    // Centroid of position, position + position2 and position + position3.
                    Vector2 outmiddle = (position + (position + position2) + (position + position3)) / 3;
                    DimensionalPortal p = new DimensionalPortal(outmiddle + new Vector2(i * playwidth, 0), (float)Math.PI * -0.5f, 0, Vector2.One, portalgfx, Color.Red, false, DimensionalPortal.PortalType.Hell);
                    // Triangle corners relative to the centroid, each with Z set to 1.
                    p.point1 = new Vector3(position - outmiddle, 1);
                    p.point2 = new Vector3(position + position2 - outmiddle, 1);
                    p.point3 = new Vector3(position + position3 - outmiddle, 1);
                    p.autoclosetime = 10;
                    p.scroll = new Vector2(0, 8);
                    portals.Add(p);
                }
                Sound.Play("demonblast", 0.7f, -1f);
                Sound.Play("demonblast", 0.7f, -0.7f);
                Sound.Play("demonblast", 0.7f, -0.4f);
            }
        }
    }
}
