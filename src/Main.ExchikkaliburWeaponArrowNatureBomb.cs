/*
 * Defines shot classes nested in the game class. ExchikkaliburWeapon starts attacks from the
 * player's aim and charges ammo from matching weapon slots. It renders through the static
 * DrawWeapon, which ExchikkaliburArrow also calls, so arrows get the same layered aura, filter and
 * flash passes. An arrow is owned by either a player or an enemy, and which field is set decides
 * whether it homes on enemies or steers at the player, and which side it can hit. NatureBomb falls
 * under gravity until it touches terrain or times out, then bursts into three friendly Gertar
 * spawns with pre-drawn trail particles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class ExchikkaliburWeapon : PlayerShot
        {
            /// <summary>
            /// Each kind picks its own sprite cell in Draw. Pike, Sword and Lance are pulled toward
            /// the player when attacking, Axe costs 25 ammo instead of 15, and Bow skips the thrust
            /// setup.
            /// </summary>
            public enum WType
            {
                Lance,
                Sword,
                Axe,
                Pike,
                Bow
            }
            /// <summary>
            /// DrawWeapon gives Fire and Shadow an afterimage trail, gives Shadow a shader-drawn
            /// main sprite with a red ring, and runs a texture-filter pass for Gold, Fire and
            /// Shadow. DarkGold is not tested anywhere here, so it renders exactly like Normal.
            /// </summary>
            public enum GraphicType
            {
                Normal,
                Gold,
                Fire,
                Shadow,
                DarkGold
            }
            /// <summary>
            /// Starts one attack. It returns without acting while attacktimer is above zero, while
            /// blocktime is above -20, before spawntime reaches 1, or once the weapon is deleting.
            /// </summary>
            public void Attack()
            {
                if (attacktimer > 0 || blocktime > -20 || spawntime < 1 || deleting)
                    return;
                // Ammo is charged only when no Exchikkalibur enemy exists.
                bool makeEx = true;
                for (int i = 0; i < enemies.Count(); i ++)
                {
                    if (enemies[i] is Exchikkalibur)
                    {
                        makeEx = false;
                    }
                }
                if (makeEx)
                {
                    // A slot pays when it holds weapon 22 and its mod equals internaltype, plus 5
                    // for the Fire look. For example, internaltype 2 with Fire matches mod 7.
                    // Every matching slot among the three pays.
                    for (int i = 0; i < 3; i++)
                    {
                        if (player.weapon[i] == 22)
                        {
                            if (player.weaponmod[i] == (int)internaltype + (gtype == GraphicType.Fire ? 5 : 0))
                            {
                                if (type == WType.Axe)
                                    UseAmmo(player, i, 25);
                                else
                                    UseAmmo(player, i, 15);
                            }
                        }
                    }
                }
                // Once a weapon marked to randomize has passed brickheight frames, its next attack
                // replaces it instead of swinging. Normal becomes Gold and Fire becomes Shadow,
                // keeping internaltype. The ammo charge above has already been taken at that
                // point.
                if (willRandomize && frame > brickheight)
                {
                    if (gtype == GraphicType.Normal || gtype == GraphicType.Fire)
                    {
                        // Setting deleting also makes the guard at the top reject all later Attack
                        // calls on this instance.
                        deleting = true;
                        willRandomize = false;
                        ExchikkaliburWeapon weapon = new ExchikkaliburWeapon(player, internaltype);
                        weapon.Init();
                        if (gtype == GraphicType.Normal)
                            weapon.gtype = GraphicType.Gold;
                        else
                            weapon.gtype = GraphicType.Shadow;
                        return;
                    }
                }
                // Melee kinds start each swing halfway between their current spot and the player's
                // center, so repeated attacks stay close to the player.
                if (type == WType.Pike || type == WType.Sword || type == WType.Lance)
                {
                    this.position = Vector2.Lerp(this.position, player.positioncenter(), 0.5f);
                }
                attackdelay = 0;
                swingnum = 0;
                shotid = NewShotID();
                // player.shootangle is in degrees. angle and shootvector hold the same aim in
                // radians and as a unit vector.
                this.angle = MathHelper.ToRadians(player.shootangle);
                shootvector = AngleToVector(MathHelper.ToRadians(player.shootangle));
                // While attacktimer stays above zero, new attacks are blocked. Draw also uses it
                // as the aura strength.
                attacktimer = 1f;
                if (type != WType.Bow)
                {
                    // Non-bow kinds draw a second id, which replaces the one taken just above.
                    // That id is the one passed to HomingAngle and to collision.
                    shotid = NewShotID();
                    if (type == WType.Pike)
                    {
                        // The pike bends its thrust toward a homing target. The returned amount
                        // rotates both the travel vector and the sprite angle, so the two stay
                        // aligned.
                        float amt = HomingAngle(this.position, AngleTo(Vector2.Zero, shootvector), 0.5f, 1, shotid);
                        shootvector = RotateVectorAroundPoint(shootvector, Vector2.Zero, amt);
                        angle += amt;
                    }
                    // Every non-bow kind thrusts at 30 units per frame along the aim.
                    this.speed = shootvector * 30;
                    direction = player.direction;
                    // Adding a random 0 to brickheight-1 to frame shifts when the frame >
                    // brickheight randomize check above can trigger.
                    frame += rand.Next(0, brickheight);
                }
            }
            /// <summary>
            /// Static renderer shared with ExchikkaliburArrow. It runs up to four sprite batches in
            /// order: an additive aura, an alpha-blended main sprite, an additive texture filter
            /// for Gold, Fire and Shadow, and an additive flash while hixantpercent is above zero.
            /// Each batch is begun and ended here, so the caller must not have one open.
            /// </summary>
            public static void DrawWeapon(GraphicType type, SpriteBatch spriteBatch, Vector2 position, float angle, Texture2D shotgraphics, Matrix cameraMatrix, int frameid, float aurapercent, Vector2 auraoffset, Color glowcolor, int glowframe, float scale, float spawnpercent, bool isenemy)
            {
                // Grow-in scale that overshoots and then settles. It is 0 at spawnpercent 0, 1.0
                // at 0.25, 1.5 at 0.5, and exactly 1 at 1.
                float spawnscale = (1 - (float)Math.Cos(spawnpercent * MathHelper.Pi * 2)) * (1 - spawnpercent) + spawnpercent;
                // The extra spin decays quadratically: 10 radians at spawnpercent 0, 2.5 at 0.5,
                // and none at 1.
                angle += (1 - spawnpercent) * (1 - spawnpercent) * 10;
                if (type == GraphicType.Gold)
                    glowcolor = Color.Yellow;
                if (type == GraphicType.Shadow)
                    glowcolor = Color.Red;
                // Every draw below reads cell frameid from a grid of 128-pixel cells, four per
                // row, starting at y 577 with a one-pixel inset. For example, frameid 7 gives x
                // 385, y 705. Origin 63,63 is the cell center, and the sprite is turned 45 degrees
                // past angle.
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameraMatrix);
                for (int k = -1; k <= 1; k ++)
                {
                    float rad = 80 * scale;
                    if (position.X + rad < 0 || position.X - rad < screenwidth)
                    {
                        if (type == GraphicType.Fire || type == GraphicType.Shadow)
                        {
                            // Fire and Shadow afterimages step i down from just under 1 to 0 in
                            // steps of 0.15. The glowframe term slides the start each frame so the
                            // copies appear to flow. Color runs from red at i 1, through orange at
                            // i 0.5 (green 0.5, blue 0), to white at i 0. Alpha fades toward the
                            // outer copies.
                            for (float i = 1 - (glowframe / 40f % 0.15f); i >= 0; i -= 0.15f)
                            {
                                // Copies spiral outward with i, with radius i*20*scale squared,
                                // halved for Shadow. Size grows to twice the base at i 1.
                                spriteBatch.Draw(shotgraphics, position + AngleToVector(i * 10 + glowframe / 20f) * (i * 20 * scale * scale) * (type == GraphicType.Fire ? 1 : 0.5f) + auraoffset * i * aurapercent, new Rectangle(frameid % 4 * 128 + 1, frameid / 4 * 128 + 577, 126, 126), new Color(1, MathHelper.Clamp((1 - i) * 3f - 1f, 0, 1), MathHelper.Clamp((1 - i) * 3f - 2f, 0, 1), (1 - Main.hixantpercent) * (1 - i) * 0.5f), angle + MathHelper.PiOver4, new Vector2(63, 63), (1 + i) * scale * spawnscale, SpriteEffects.None, 0.000f);
                            }
                        }
                        // The aura copies step by 0.3 and trail along auraoffset. Lerp amount
                        // (1-(1-i)*aurapercent) gives near-white at i 0 with full aurapercent, and
                        // the glow color with zero alpha at i 1.
                        for (float i = 1 - (glowframe / 20f % 0.3f); i >= 0; i -= 0.3f)
                        {
                            spriteBatch.Draw(shotgraphics, position + auraoffset * i * aurapercent, new Rectangle(frameid % 4 * 128 + 1, frameid / 4 * 128 + 577, 126, 126), Color.Lerp(new Color(1, 1, 1, 1 - Main.hixantpercent), new Color(glowcolor, (byte)0), (1 - (1 - i) * aurapercent) * (1 - Main.hixantpercent)), angle + MathHelper.PiOver4, new Vector2(63, 63), (1 + i) * scale * spawnscale, SpriteEffects.None, 0.000f);
                        }
                    }
                }
                spriteBatch.End();
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameraMatrix);
                // Shadow's main sprite and its ring are drawn inside the enemyEffect pass.
                if (type == GraphicType.Shadow)
                {
                    enemyEffect.Begin();
                    enemyEffect.CurrentTechnique.Passes[0].Begin();
                }
                for (int k = -1; k <= 1; k++)
                {
                    // Gold is tinted only when drawn for an enemy. Fire's green pulses between 0
                    // and 0.6 and takes its blue from glowcolor. Shadow uses a fully transparent
                    // color.
                    Color main;
                    if (type == GraphicType.Gold)
                        main = isenemy ? new Color(1, 0.9f, 0.3f, 1) : new Color(1, 1, 1, 1);
                    else if (type == GraphicType.Fire)
                        main = new Color(1, (float)Math.Sin(glowframe / 5f) * 0.3f + 0.3f, glowcolor.B / 255f, 1);
                    else if (type == GraphicType.Shadow)
                        main = isenemy ? Color.TransparentBlack: Color.TransparentWhite;
                    else
                        main = Color.White;
                    float rad = 80;
                    if (position.X + rad < 0 || position.X - rad < screenwidth)
                    {
                        if (type == GraphicType.Shadow)
                        {
                            // Eight red, zero-alpha copies sit 5 units out, 45 degrees apart, and
                            // the ring rotates with glowframe.
                            for (int i = 0; i < 8; i ++)
                            {
                                spriteBatch.Draw(shotgraphics, position + AngleToVector(i * MathHelper.Pi / 4 + glowframe / 6f) * 5, new Rectangle(frameid % 4 * 128 + 1, frameid / 4 * 128 + 577, 126, 126), new Color(1, 0, 0, 0f), angle + MathHelper.PiOver4, new Vector2(63, 63), scale * spawnscale, SpriteEffects.None, 0.000f);
                            }
                        }
                        spriteBatch.Draw(shotgraphics, position, new Rectangle(frameid % 4 * 128 + 1, frameid / 4 * 128 + 577, 126, 126), main, angle + MathHelper.PiOver4, new Vector2(63, 63), scale * spawnscale, SpriteEffects.None, 0.000f);
                    }
                }
                if (type == GraphicType.Shadow)
                {
                    enemyEffect.CurrentTechnique.Passes[0].End();
                    enemyEffect.End();
                }
                spriteBatch.End();

                // Second-stage filter. Each look binds a different texture to slot 1 and its own
                // filterColor. Slot 2 gets clouds, and texturescroll moves with glowframe/100.
                if (type == GraphicType.Gold || type == GraphicType.Fire || type == GraphicType.Shadow)
                {
                    Color filterColor;
                    if (type == GraphicType.Gold)
                    {
                        device.Textures[1] = transition;
                        filterColor = new Color(1, 0, 0, 0.8f);
                    }
                    else if (type == GraphicType.Fire)
                    {
                        device.Textures[1] = clouds2;
                        filterColor = new Color(1, 1, 0, 0.8f);
                    }
                    else
                    {
                        device.Textures[1] = stainedglass;
                        filterColor = new Color(0, 0, 0, 0.8f);
                    }
                    device.Textures[2] = clouds;
                    windowEffect.Parameters["texturescroll"].SetValue(glowframe / 100f);
                    windowEffect.Parameters["ystretch"].SetValue(1);
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameraMatrix);
                    windowEffect.Begin();
                    windowEffect.CurrentTechnique.Passes[0].Begin();
                    for (int k = -1; k <= 1; k++)
                    {
                        float rad = 80;
                        if (position.X + rad < 0 || position.X - rad < screenwidth)
                        {
                            spriteBatch.Draw(shotgraphics, position, new Rectangle(frameid % 4 * 128 + 1, frameid / 4 * 128 + 577, 126, 126), filterColor, angle + MathHelper.PiOver4, new Vector2(63, 63), scale * spawnscale, SpriteEffects.None, 0.000f);
                        }
                    }
                    windowEffect.CurrentTechnique.Passes[0].End();
                    windowEffect.End();
                    spriteBatch.End();
                }
                // Flash pass: a gray with zero alpha whose brightness equals hixantpercent, drawn
                // additively through enemyEffect.
                if (hixantpercent > 0)
                {
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameraMatrix);
                    enemyEffect.Begin();
                    enemyEffect.CurrentTechnique.Passes[0].Begin();
                    for (int k = -1; k <= 1; k++)
                    {
                        float rad = 80;
                        if (position.X + rad < 0 || position.X - rad < screenwidth)
                        {
                            spriteBatch.Draw(shotgraphics, position, new Rectangle(frameid % 4 * 128 + 1, frameid / 4 * 128 + 577, 126, 126), new Color(hixantpercent, hixantpercent, hixantpercent, (byte)0), angle + MathHelper.PiOver4, new Vector2(63, 63), scale * spawnscale, SpriteEffects.None, 0.000f);
                        }
                    }
                    enemyEffect.CurrentTechnique.Passes[0].End();
                    enemyEffect.End();
                    spriteBatch.End();
                }
            }
            public override void Draw(SpriteBatch spriteBatch, Texture2D shotgraphics, Matrix cameraMatrix, Effect effect3d)
            {
                // Nothing is drawn while frame is 0 or 1.
                if (frame <= 1)
                {
                    return;
                }
                //Drawing
                int frameid = 0;
                if (type == WType.Lance) frameid = 7;
                if (type == WType.Sword) frameid = 9;
                if (type == WType.Axe) frameid = 6;
                if (type == WType.Pike) frameid = 8;
                // The bow shows cell 5 when bowdelay is at or below zero. Otherwise it shows a
                // draw cell of 9-bowdelay*8 clamped to 1..4 and truncated. For example, bowdelay
                // 0.7 gives 3.4, so cell 3, and 0.5 gives 5, clamped to 4.
                if (type == WType.Bow)
                {
                    if (bowdelay <= 0)
                        frameid = 5;
                    else
                        frameid = (int)MathHelper.Clamp(9 - bowdelay * 8, 1, 4);
                }
                // The aura trails five frames of travel behind the weapon. Pike uses a fixed
                // 25-unit offset behind its angle at strength 2, and Gold always uses strength 1.
                float auraamt = attacktimer;
                Vector2 auraoffset = -speed * 5;
                Vector2 properpos = position;
                if (type == WType.Pike)
                {
                    auraamt = 2;
                    auraoffset = AngleToVector(angle) * -25;
                }
                if (gtype == GraphicType.Gold)
                {
                    auraamt = 1;
                }
                Vector2 pos = properpos;
                // Shake while blocking: the Random is seeded from frame/3, so the 3-unit offset
                // stays the same for three frames and then jumps.
                if (blocktime > 0)
                    pos += AngleToVector((float)new Random(frame / 3 * 1000).NextDouble() * MathHelper.Pi * 2) * 3;
                // The held weapon always glows blue at scale 0.75, and spawntime drives the
                // grow-in.
                DrawWeapon(gtype, spriteBatch, pos + Vector2.Zero, angle, shotgraphics, cameraMatrix, frameid, auraamt, auraoffset, Color.Blue, frame, 0.75f, spawntime, false);
            }
            /// <summary>
            /// Tests five points along the blade, spaced 20 units apart from -40 to +40 along
            /// angle. Each point adds one "slice:1" entry to collisioninfo. Each full non-bow hit
            /// with positive damage plays the sound and freezes for 3 frames, so up to five can
            /// fire in one call.
            /// </summary>
            void DoCollision()
            {
                for (int i = -2; i <= 2; i++)
                {
                    collisioninfo.Add("slice:1");
                    if (CollisionRadiusEnemy(position + AngleToVector(angle) * i * 20, radius, damage, shotid, originalshottypes, piercedefense, knockback, knockbackdirection, hitintensity, hitdistort) == DamageRet.HitFull && type != WType.Bow && damage > 0)
                    {
                        Sound.Play("shing", 1.0f, 0.0f, true, position);
                        FreezeForFrames(3);
                    }
                }
            }
            /// <summary>
            /// Empty override, so the base collision response does not run for this weapon.
            /// </summary>
            public override void Collision(bool isenemy)
            {
            }
        }
        /// <summary>
        /// Projectile fired by either a player or an enemy, with the other owner left null. The
        /// owner decides its steering, its hit target and its colors.
        /// </summary>
        public class ExchikkaliburArrow : PlayerShot
        {
            public Player player;
            public Enemy enemy;
            /// <summary>
            /// Frames since spawn, counted by this class itself. It limits wrapping and enemy
            /// homing to the first brickheight frames.
            /// </summary>
            int frame;
            public ExchikkaliburWeapon.GraphicType graphictype;
            /// <summary>
            /// A fixed 20-damage, radius-10, no-knockback shot that passes barriers. Both firing
            /// sounds play at construction.
            /// </summary>
            public ExchikkaliburArrow(Player p, Vector2 pos, Vector2 speed)
            {
                Sound.Play("bow", 1.0f, 0.0f, true, pos);
                Sound.Play("harshlaser", 1.0f, 1.0f, true, pos);
                player = p;
                radius = 10;
                damage = 20;
                knockback = 0;
                position = pos;
                frame = 0;
                this.speed = speed;
                piercebarriers = true;
                originalshottypes = new int[] { 23 };
            }
            public override void Init()
            {
                base.Init();
            }
            public override void Update()
            {
                // Enemy-owned arrows are kept when offscreen. In non-mission modes this is
                // overridden below once frame reaches brickheight.
                if (deletewhenoffscreen && enemy != null)
                {
                    deletewhenoffscreen = false;
                }
                // Applied only on the first update and only to arrows without an enemy owner. For
                // example, a speed of 10 becomes 15.
                if (frame == 0 && enemy == null)
                {
                    speed *= 1.5f;
                }
                // Outside mission mode, the arrow wraps across the playfield for its first
                // brickheight frames, then may be deleted offscreen.
                if (gamemode != GameMode.Mission)
                {
                    if (frame < brickheight)
                    {
                        position = Loop(position);
                        deletewhenoffscreen = false;
                    }
                    else
                    {
                        deletewhenoffscreen = true;
                    }
                }
                // Player arrows home through HomingAngle scaled to a tenth. Ownerless-player
                // arrows turn a fortieth of the wrapped angle to the player's center each frame
                // during the first brickheight frames, so a 0.4-radian gap turns 0.01. Speed is
                // rotated by the same amount to keep it aligned with angle.
                float amt = 0;
                    if (player != null)
                        amt = HomingAngle(position, angle, 0.7f, 150f, shotid) / 10f;
                else if (frame < brickheight)
                    amt = MathHelper.WrapAngle(AngleTo(position, Main.player.positioncenter()) - angle) / 40f;
                if (amt != 0)
                {
                    angle += amt;
                    speed = RotateVectorAroundPoint(speed, Vector2.Zero, amt);
                }
                frame++;
                base.Update();
                // Five hit points along the shaft, 20 units apart. Player arrows call
                // CollisionEnemy on a full enemy hit. Enemy arrows deal 10 to the player and run
                // the base collision when the check returns 2.
                for (int i = -2; i <= 2; i ++)
                {
                    if (player != null)
                    {
                        if (CollisionRadiusEnemy(position + AngleToVector(angle) * i * 20, radius, damage, shotid, originalshottypes, piercedefense, knockback, knockbackdirection, hitintensity, hitdistort) == DamageRet.HitFull)
                        {
                            CollisionEnemy();
                        }
                    }
                    else if (enemy != null)
                    {
                        if (CollisionRadiusPlayer(position + AngleToVector(angle) * i * 20, radius, 10, enemy) == 2)
                            base.Collision(true);
                    }
                }
                // The trail particle is yellow for Gold, otherwise blue for player arrows and red
                // for the rest. Fire arrows get a yellow glow. A particle is spawned every second
                // frame near the arrow, with the offset rotated by angle.
                Color main;
                Color glow = Color.White;
                if (graphictype == ExchikkaliburWeapon.GraphicType.Gold)
                {
                    main = Color.Yellow;
                }
                else if (player != null)
                {
                    main = Color.Blue;
                }
                else
                {
                    main = Color.Red;
                }
                if (graphictype == ExchikkaliburWeapon.GraphicType.Fire)
                    glow = Color.Yellow;
                if (frame % 2 == 0)
                    new Particle(position + RotateVectorAroundPoint(new Vector2(RandUnit() * 30, RandUnit() * 10), Vector2.Zero, angle), Vector2.Zero, 5, player != null ? 0.5f : 1, 0f, glow, main, 0f, rand.Next(20, 30), new Vector2(1, 0), new Vector2(1, 1), angle, 3);
            }
            /// <summary>
            /// Reuses DrawWeapon with cell 0, full aura strength (the variable named spawnpercent
            /// is passed as aurapercent), and a spawn value of 1, so no grow-in. The enemy tint is
            /// applied when no player owns the arrow.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D shotgraphics, Matrix cameraMatrix, Effect effect3d)
            {
                int frameid = 0;
                Color color;
                float spawnpercent = 1;
                Vector2 auraoffset = -speed * 5;
                if (player != null)
                    color = Color.Blue;
                else
                    color = Color.Red;
                // Outside mission mode, copies are drawn one playwidth to each side so wrapped
                // arrows appear at both edges.
                for (int i = -1; i <= 1; i++)
                {
                    if (i == 0 || gamemode != GameMode.Mission)
                        ExchikkaliburWeapon.DrawWeapon(graphictype, spriteBatch, position + new Vector2(i * playwidth, 0), angle, shotgraphics, cameraMatrix, frameid, spawnpercent, auraoffset, color, frame, 0.7f, 1f, player == null);
                }
            }
            /// <summary>
            /// Only player-owned arrows run the base response. Any enemy hit with positive damage
            /// still plays the sound and freezes 3 frames.
            /// </summary>
            public override void Collision(bool isenemy)
            {
                if (isenemy && player != null)
                {
                    base.Collision(isenemy);
                }
                if (isenemy && damage > 0)
                {
                    Sound.Play("shing", 1.0f, 0.0f, true, position);
                    FreezeForFrames(3);
                }
            }
        }
        /// <summary>
        /// Lobbed bomb that detonates on terrain contact or after brickheight frames, releasing
        /// three friendly Gertar spawns.
        /// </summary>
        public class NatureBomb : PlayerShot
        {
            int frame;
            /// <summary>
            /// Shared across all bombs. The constructor overwrites it from the last Vaerzet enemy
            /// found. Only if it is still null does it fall back to the static texture, so a later
            /// bomb keeps whatever an earlier one set.
            /// </summary>
            public static Texture2D tex;
            public Texture2D[] enemytex;
            /// <summary>
            /// Type 0 draws from enemytex and needs no texture here. Types 1 and 2 resolve tex, and
            /// type 2 selects the alternate static texture.
            /// </summary>
            public NatureBomb(int type)
            {
                this.type = type;
                if (type == 1 || type == 2)
                {
                    for (int i = 0; i < enemies.Count(); i ++)
                    {
                        if (enemies[i] is Vaerzet)
                        {
                            tex = (enemies[i] as Vaerzet).GetWeaponTexture();
                        }
                    }
                    if (tex == null)
                        tex = Vaerzet.GetWeaponTextureStatic(type == 2);
                }
            }
            int type;
            public override void Init()
            {
                originalshottypes = new int[] { 25 };
                base.Init();
                // Launch speed is taken from the angle set before Init, then Y is reduced by 2.
                // Only after that is angle replaced by a random spin value, so the order matters.
                speed = AngleToVector(angle) * 3;
                speed.Y -= 2;
                frame = 0;
                angle = RandAngle();
                if (type == 1)
                    Sound.Play("blub", 1, 0.8f);
                else
                    Sound.Play("swosh", 0.8f, 0.2f);
            }
            public override void Update()
            {
                // Gravity of 0.07 per frame is applied before moving.
                speed.Y += 0.07f;
                position += speed;
                bool c = false;
                int amt = 10;
                // Probes ten points on a circle whose radius grows one unit per frame up to 30. At
                // frame 0, all ten points test the center.
                for (int i = 0; i < amt; i ++)
                {
                    float ang = i * MathHelper.Pi * 2 / amt;
                    if (TerrainCheckCamera(position + AngleToVector(ang) * Math.Min(frame, 30)))
                    {
                        c = true;
                    }
                }
                if (speed.X > 0)
                    angle += 0.05f;
                else
                    angle -= 0.05f;
                Color glow = Color.TransparentWhite;
                Color main = new Color(0, 1, 0, 1);
                if (type == 1)
                {
                    glow = Color.White;
                    main = new Color(0.5f, 1, 0.5f);
                }
                // A particle every third frame, aligned with travel. Its scale is the speed length
                // divided by 5, so speed 5 gives 1. Its lifetime is 61-frame.
                if (frame % 3 == 0)
                {
                    float parangle = AngleTo(Vector2.Zero, speed * 3);
                    float scale = Distance(Vector2.Zero, speed * 2 * 3) / 30f;
                    new Particle(position, Vector2.Zero, 4, scale, scale, glow, main, 0f, 61 - frame, new Vector2(1, 0.7f), new Vector2(1, 0), parangle, 3);
                }
                frame ++;
                // Detonation: sounds, a type-specific burst, then three spawns. The bomb is
                // deleted in the same update.
                if (frame > brickheight || c)
                {
                    Sound.Play("squish", 1.0f, 1.0f, true, position);
                    Sound.Play("shot1", 0.8f, 0.5f, true, position);
                    Sound.Play("laser1", 0.8f, 1f, true, position);
                    if (type == 0)
                    {
                        for (int i = 0; i < 50; i++)
                        {
                            new Particle(position, AngleToVector(RandAngle()) * RandUnit() * 14, 2, 2f, 3f, Color.White, Color.TransparentWhite, RandUnit() * 10, rand.Next(5, 15));
                        }
                    }
                    if (type == 1)
                    {
                        for (int i = 0; i < 3; i ++)
                        {
                            new ParticleIthirandh(position, 2, 8, 2, true, rand.Next(10, 30), new Color((float)rand.NextDouble(), 1, (float)rand.NextDouble(), 0.5f), true, SpriteBlendMode.Additive);
                        }
                        Particle p = new Particle(position, Vector2.Zero, 3, 1, 5, Color.White, new Color(0.5f, 1, 0.5f, 0), 0, 10);
                        p.draw = true;
                        p.rect = new Rectangle(961, 385, 62, 62);
                        p = new Particle(position, Vector2.Zero, 3, 4, 0, Color.White, new Color(0.5f, 1, 0.5f, 0), 10, 10);
                        p.draw = true;
                        p.rect = new Rectangle(961, 449, 62, 62);
                    }
                    // Three directions 120 degrees apart, starting at the travel direction. For
                    // example, a direction of 0 gives 0, 2.09 and 4.19 radians.
                    int amount = 3;
                    angle = AngleTo(Vector2.Zero, speed);
                    Vector2[] speeds = new Vector2[amount];
                    for (int i = 0; i < amount; i ++)
                    {
                        speeds[i] = AngleToVector(angle + (Math.Abs(MathHelper.TwoPi) * i / amount));
                    }
                    // The helper may re-aim these directions at enemies within 400 units.
                    speeds = AimRemoteAtEnemy(position, speeds, 400f, amount, true);
                    for (int i = 0; i < amount; i ++)
                    {
                        Gertar gg = new Gertar(2, 0, position, false);
                        gg.isFriendly = true;
                        gg.spawnframe = 19;
                        gg.SetOptionNum(2);
                        gg.spore = true;
                        // Launch speed is 7.0 to 8.9 along the chosen direction, then lifted by 3
                        // in Y.
                        gg.speed = speeds[i] * rand.Next(70, 90) / 10f;
                        gg.speed.Y -= 3;
                        gg.popuptimer = 300;
                        gg.cannotattachtime = rand.Next(20, 30);
                        gg.takeFriendlyKnockback = true;
                        gg.noplatformtime = 20;
                        Vector2 trailpos = position;
                        Vector2 trailspeed = gg.speed;
                        int traillength = 30;
                        // Simulates 30 steps of the spawn's arc to pre-draw its trail. Rising
                        // speed loses 0.15 per step and falling speed gains 0.05, capped at 2,
                        // with 1% damping. A particle is placed at steps 2, 5, …, 29, ten in all,
                        // with later ones lasting longer and drawn thinner.
                        for (int j = 0; j < traillength; j ++)
                        {
                            if (j % 3 == 2)
                            {
                                float parangle = AngleTo(Vector2.Zero, trailspeed * 3);
                                float scale = Distance(Vector2.Zero, trailspeed * 2 * 3) / 30f;
                                new Particle(trailpos, Vector2.Zero, 4, scale, scale, glow, main, 0f, 12 + j / 2, new Vector2(1, 0.3f * (1 - j / (float)traillength)), new Vector2(1, 0), parangle, 3);
                            }
                            trailpos += trailspeed;
                            if (trailspeed.Y < 0)
                                trailspeed.Y += 0.15f;
                            else
                                trailspeed.Y += 0.05f;
                            if (trailspeed.Y > 2)
                                trailspeed.Y = 2;
                            trailspeed *= 0.99f;
                        }
                        // Changes only angle. The speeds were already computed above.
                        angle += MathHelper.TwoPi / amount;
                    }
                    delete = true;
                }
            }
            /// <summary>
            /// Both sprite kinds grow from 0 to 0.8 scale over the first 10 frames. Copies are
            /// drawn a playwidth to each side outside mission mode.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D shotgraphics, Matrix cameraMatrix, Effect effect3d)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameraMatrix);
                enemyEffect.Begin();
                enemyEffect.CurrentTechnique.Passes[0].Begin();
                for (int i = -1; i <= 1; i ++)
                {
                    if (gamemode != GameMode.Mission || i == 0)
                    {
                        if (type == 0)
                        {
                            spriteBatch.Draw(enemytex[42], position + new Vector2(i * playwidth, 0), new Rectangle(0, 0, 128, 128), Color.White, angle, new Vector2(64, 64), Vector2.One * MathHelper.Clamp((frame) / 10.0f, 0, 1) * 0.8f, SpriteEffects.None, 0.000f);
                        }
                        if (type == 1 || type == 2)
                        {
                            // Twelve-frame strip of 155-pixel cells at y 746, advancing every 2
                            // frames. For example, frame 25 gives index 12 % 12 = 0.
                            int index = frame / 2 % 12;
                            spriteBatch.Draw(tex, position + new Vector2(i * playwidth, 0), new Rectangle(index * 155, 746, 155, 150), Color.White, angle, new Vector2(77, 83), Vector2.One * MathHelper.Clamp((frame) / 10.0f, 0, 1) * 0.8f, SpriteEffects.None, 0.000f);
                        }
                    }
                }
                enemyEffect.CurrentTechnique.Passes[0].End();
                enemyEffect.End();
                spriteBatch.End();
            }
        }
        public partial class PowerBlaster : PlayerShot
        {
            public int type;
            public int ammocost;
            List<ParticleSp> particles;
            bool shooteffect;
            float random;
            int reaimdir;
        }
    }
}
