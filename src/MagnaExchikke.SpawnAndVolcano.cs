/*
 * Draws a magma enemy and spawns minions and volcano projectiles from a vent point on its sprite.
 * The sprite frame is chosen by graphic.X and graphic.Y, and topposition uses the same values to
 * place the vent, so minions and projectiles appear wherever the drawn top currently is. Spawn
 * creates one Exchikke per call, cycling through parallel type and subtype tables, sets that
 * minion's drops and emits a smoke puff. Draw renders those puffs. Damage halves certain shot
 * types before the base handling.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO.Compression;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace kitty {
    public partial class Main {
        public partial class MagnaExchikke : Enemy {
            private static Rectangle smokegraphic = new Rectangle(768, 768, 256, 256);
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font) {
                //smoke
                for(int a = smokepos.Count() - 1; a >= 0; a--) {
                    // Puffs are drawn from newest to oldest. W holds the rotation in degrees and
                    // the scale is 0.2 * (1 - Z), so a puff created with Z = -1 starts at 0.4.
                    DrawBasic(spriteBatch, texture[7], smokepos[a], smokegraphic, MathHelper.ToRadians(smokespeed[a].W), new Vector2(0.2f) * (1f - smokespeed[a].Z), Color.White);
                }

                Vector2 texcoords = new Vector2((float)Math.Round(graphic.X) + 3, (float)Math.Round(graphic.Y) + 3);
                // Graphic coordinates are shifted by 3 and flattened into a 7-wide index, and
                // indices of 36 or more move to the second texture. For example, graphic (0,0)
                // gives index 24 on tex[0], and graphic (3,3) gives 48, which becomes index 12 on
                // tex[1], the cell at (0,340) in the 6-column sheet.
                int textureint = (int)(texcoords.X + texcoords.Y * 7);
                int textureint2 = 0;
                if(textureint >= 36) {
                    textureint2++;
                    textureint -= 36;
                }

                if(version > 0) {
                    // a starts between 0.8 and 1.0 and drops by 0.2, giving about five pairs of
                    // magenta echo layers. The two layers in each pair rotate in opposite
                    // directions.
                    float a = (frame / 40f % 1f) / 5f + 0.8f;
                    while(a > 0) {
                        float scale = 0.5f;
                        // The spawn stretch is X = spawnframe/20 and Y = 8 - 7*spawnframe/20. This
                        // runs from (0,8), tall and thin, at frame 0 to (1,1) at frame 20.
                        DrawBasic(spriteBatch, tex[textureint2], position + offset + new Vector2(0, 0), new Rectangle((textureint % 6) * 170, (textureint / 6) * 170, 170, 170), frame / 30f - a, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7f) * new Vector2(1 + a * scale, (float)Math.Cos(a * (float)Math.PI / 2f * 7) * scale), new Color(1f, 0f, 1f, 0.5f));
                        DrawBasic(spriteBatch, tex[textureint2], position + offset + new Vector2(0, 0), new Rectangle((textureint % 6) * 170, (textureint / 6) * 170, 170, 170), frame / -30f + a, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7f) * new Vector2((float)Math.Cos(a * (float)Math.PI / 2f * 7) * scale, 1 + a * scale), new Color(1f, 0f, 1f, 0.5f));
                        a -= 0.2f;
                    }
                }

                // Upgraded versions pulse their red channel with sin(frame/5) over a blue base.
                DrawBasic(spriteBatch, tex[textureint2], position + offset, new Rectangle((textureint % 6) * 170, (textureint / 6) * 170, 170, 170), 0f, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7f), version > 0 ? new Color((float)Math.Sin(frame / 5f) * 0.5f + 0.5f, 0, 1, GetDefaultAlpha()) : GetDefaultColor());
            }

            public Vector2 topcenterpos() {
                return new Vector2(0, -50);
            }

            public Vector2 topposition() {
                // The vent lies on a flattened ellipse 50 pixels above centre. graphic.X sets the
                // angle in 30-degree steps from 90, and graphic.Y sets the radius, (graphic.Y + 3)
                // * 5.2, which is 15.6 at Y = 0.
                return (topcenterpos()) + AngleToVector(MathHelper.ToRadians(90f - graphic.X * 30f)) * new Vector2(1, 0.3f) * (graphic.Y + 3) * 5.2f;
            }

            public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid) {
                // Damage is halved by integer division, so 1 becomes 0. This applies to a single
                // shot type from 0 to 10, or otherwise to burn damage.
                if(shottype.Length == 1 && shottype[0] >= 0 && shottype[0] <= 10) {
                    damage /= 2;
                } else if(CheckCollisionInfo("burndamage") > 0) {
                    damage /= 2;
                }
                return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
            }

            public void Spawn() {
                    // Upgraded versions switch to the H spawn tables and set nextversion to 2;
                    // other versions set it to 0.
                    if(version > 0) {
                        spawntypes = spawntypesH;
                        spawnsubtypes = spawnsubtypesH;
                        nextversion = 2;
                    }
                    else nextversion = 0;

                timesincespawn = 0;
                Exchikke k;
                // Minions cycle through the table, and upgraded versions are shifted one entry
                // ahead. With 4 entries and lastspawned 5, c is 1, or 2 when upgraded.
                int c = lastspawned % spawntypes.Length;
                if(version > 0)
                    c = (c+1) % spawntypes.Length;
                lastspawned++;
                // In the database, calls after the fourth return after resetting the timer and
                // advancing the count, without spawning anything.
                if(inDatabase && lastspawned > 4) return;
                for(int b = 0; b < 7; b++) {
                    smokepos.Add(topposition() + position + AngleToVector(MathHelper.ToRadians((float)rand.Next(0, 360))) * 8);
                    // rand.Next(-1, 1) yields -1 or 0 and rand.Next(-3, 0) yields -3 to -1.
                    smokespeed.Add(new Vector4((float)rand.Next(-1, 1), (float)rand.Next(-3, 0), -1f, rand.Next(0, 360)));
                }
                k = new Exchikke(spawntypes[c], spawnsubtypes[c], position + topposition() * 0.8f, true);
                // Starting at 19 means the minion is one frame from fully spawned.
                k.spawnframe = 19;
                k.hitpoints /= 3;
                k.hitpointmax = k.hitpoints;
                k.willdropweapon = true;
                if(spawntypes[c] == 2) {
                    k.weapondrop = 2;
                }
                if(spawntypes[c] == 1 && spawnsubtypes[c] == 0) {
                    k.ammodrop = 100;
                }
                if(spawntypes[c] == 1 && spawnsubtypes[c] == 2) {
                    // Every third plasma minion drops weapon 6 and the rest drop 9.
                    if(plasmadrop % 3 == 2) {
                        k.weapondrop = 6;
                    } else {
                        k.weapondrop = 9;
                    }
                    plasmadrop++;
                }
                if(spawntypes[c] == 3) {
                    // When health drops are on, type 3 minions after the first have a one-in-three
                    // chance to drop health instead of a fifth of max ammo.
                    if(drophealth && lastspawned > 1 && rand.Next(0, 3) == 0) {
                        k.ammochance = 0;
                        k.healthchance = 100;
                        k.healthdrop = 10;
                        k.willdropweapon = false;
                    } else {
                        k.ammochance = 100;
                        k.healthchance = 0;
                        k.genericammodrop = maxammo / 5;
                        k.willdropweapon = false;
                    }
                } else {
                    k.ammodrop = (int)(maxammo / 3);
                    k.healthchance = 0;
                    k.ammochance = 0;
                }
                k.nokillincrement = true;
                k.smallerdeatheffect = true;
                k.speedraw = Vector2.Zero;
                k.traveltime = 0.5f;
                // Minions cannot be hurt, except in the database, where they can be hurt and drop
                // no weapon.
                k.invincible = true;
                if(inDatabase) {
                    k.willdropweapon = false;
                    k.invincible = false;
                }

                spawnedenemies.Add(k);
                float a = AngleTo(Vector2.Zero, topposition());
                // The minion is pushed outward from centre along the direction of the vent.
                k.knockback = AngleToVector(a) * 5;
            }

            public void Volcano() {
                // Fires 25 volcano projectiles from the vent, each 1.3 times faster than its
                // default speed.
                for(int a = 0; a < 25; a++) {
                    HoagallVolcano v = new HoagallVolcano(position + topposition(), this);
                    v.speed *= 1.3f;
                }
                // The shot sound plays twice, at pitches 1 and -1.
                Sound.Play("shot2", 0.8f, 1f, true, position);
                Sound.Play("shot2", 0.8f, -1f, true, position);
            }
        }
    }
}
