/*
 * Holds the per-frame logic and drawing of a homing shot that can belong to an enemy or to the
 * player's side. Update eases totalsize toward 1, moves the shot and adds a light beam every other
 * frame while ageing the old ones. It also plays a distance-scaled sound every 40 frames and
 * checks for hits against enemies or the player, depending on isPlayerControlled. Finally it
 * steers toward the nearest valid target inside maxrange and clamps speed to maxspeed. Once the
 * shot is old or off the level, deletepercent falls by 1/40 per frame until the shot deletes.
 * DrawSpecial draws the beams around the shot for polarity 0, and at their stored spawn points
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
namespace kitty
{
    public partial class Main : Game
    {
        public partial class VirsSuperShot : EnemyShot
        {
            /// <summary>
            /// position is stored with the camera X subtracted and has the current camera X added
            /// back when drawn. A camera change since spawning therefore shifts the beam by the
            /// same amount.
            /// </summary>
            struct LightBeam
            {
                public float angle;
                public float time;
                public float spin;
                public Vector2 position;
            }
            public override void Update()
            {
                // totalsize closes 10% of its gap to 1 each frame: 0, 0.1, 0.19, 0.271, and so on.
                totalsize += (1f - totalsize) / 10f;
                position += speed * deletepercent;
                // positionadd pushes the shot vertically only while totalsize is small, and the
                // push fades as totalsize nears 1.
                if (!Enemy.Randomized) position.Y += positionadd * (1f - totalsize) * 8f;
                // Reverse iteration keeps RemoveAt from skipping entries. Because LightBeam is a
                // struct, the modified copy must be written back into the list.
                for (int i = beams.Count() - 1; i >= 0; i--)
                {
                    LightBeam t = beams[i];
                    // With no owner, or an owner of version 0, beams live 30 frames and turn at
                    // spin/4. Otherwise they live 60 frames and turn at spin/16.
                    if (owner == null || owner.version == 0)
                    {
                        t.time -= 1f / 30f;
                        t.angle += t.spin / 4f;
                    }
                    else
                    {
                        t.time -= 1f / 60f;
                        t.angle += t.spin / 16f;
                    }
                    if (t.time <= 0)
                    {
                        beams.RemoveAt(i);
                    }
                    else
                    {
                        beams[i] = t;
                    }
                }
                if ((frame + randomframeadd) % 40 == 0)
                {
                    // The volume falls linearly to 0 at 500 px and is then reduced by 1 - size. At
                    // 250 px with size 1 it is 0.5, then scaled by 0.7·glowsound. The third
                    // argument is 0.4 for polarity 0 and 1.0 for polarity 1.
                    float volume = 1f - (float)Distance(position, GetNearestPlayer(position)) / 500;
                    volume -= 1 - size;
                    if (volume > 0) Sound.Play("sun", volume * 0.7f * glowsound, 0.4f + polarity * 0.6f, true, position);
                }
                if (frame % 2 == 0)
                {
                    LightBeam t = new LightBeam();
                    t.angle = RandAngle();
                    t.time = 1f;
                    t.spin = RandUnit();
                    t.position = position - new Vector2(camera, 0);
                    beams.Add(t);
                }
                frame++;
                // Once deletepercent drops below 1, the last clause keeps the fade going every
                // frame. From 1 it takes about 40 frames to fall under 0.01.
                if (frame > 300f * timemult || (deletewhenoffscreen && !OnLevel(position, 5) || deletepercent < 1))
                {
                    deletepercent -= 1f / 40f;
                    if (deletepercent < 0.01f) delete = true;
                }
                // The hit radius is brickheight for polarity 0 and 40 otherwise, scaled by size.
                int hitbox = brickheight;
                if (polarity != 0) hitbox = 40;
                hitbox = (int)(hitbox * size);
                if (isPlayerControlled)
                {
                    // On the player's side, enemies can be hit only during the first half of the
                    // fade.
                    if (deletepercent > 0.5f)
                    {
                        if (owner is Virs) collisioninfo.Add("virs:1");
                        if (CollisionRadiusEnemy(position, hitbox, 20, shotid, new int[] { -1 }, false, 1, Vector2.Zero, owner) == DamageRet.HitFull)
                        {
                            BigExplosion(position, 7, 0.2f, 0.2f, new Color(0.7f, 0.7f, 1f));
                            FreezeForFrames(2);
                        }
                    }
                }
                else
                {
                    // Against the player, hits count only before deletepercent falls to 0.9, and
                    // the radius is 20 smaller.
                    if (deletepercent > 0.9f && (CollisionRadiusPlayer(position, hitbox - 20, playerdamage, owner) == 2))
                    {
                        BigExplosion(position, 7, 0.2f, 0.2f, Color.Yellow);
                        FreezeForFrames(4);
                    }
                }
                // On the player's side it targets every enemy that passes the filters. Otherwise
                // it targets the player, unless the player is controlling this shot's owner.
                List<Vector2> targetlist = new List<Vector2>();
                if (isPlayerControlled)
                {
                    foreach (Enemy e in enemies)
                    {
                        if (!e.invincible && !e.hitby.Contains(shotid) && !e.isFriendly && e.isEnemy && !e.spawning && !e.IsControlled() && e != owner)
                        {
                            targetlist.Add(e.position);
                        }
                    }
                }
                else
                {
                    if (player.enemycontrolling != owner) targetlist.Add(player.positioncenter());
                }
                Vector2 target = Vector2.Zero;
                // Squared distances are compared, starting from maxrange². Only targets strictly
                // closer than that replace the zero target, so with none in range the steering
                // below is skipped.
                float distance = maxrange * maxrange;
                foreach (Vector2 v in targetlist)
                {
                    float newdistance = (float)Math.Abs(DistanceSq(v, position));
                    if (newdistance < distance)
                    {
                        distance = newdistance;
                        target = v;
                    }
                }
                if (distance < maxrange * maxrange)
                {
                    float angle = AngleTo(position, target);
                    // amount is 1 at distance 0 and 1 - 1/1.25 = 0.2 at maxrange. Each frame adds
                    // 0.1·amount toward the target.
                    float amount = MathHelper.Lerp(1, 0, (float)Math.Sqrt(distance) / (maxrange * 1.25f));
                    speed.X += (float)Math.Cos(angle) * amount * 0.1f;
                    speed.Y += (float)Math.Sin(angle) * amount * 0.1f;
                    // This caps the speed's magnitude at maxspeed while keeping its direction.
                    if (DistanceSq(Vector2.Zero, speed) > maxspeed * maxspeed)
                    {
                        speed.Normalize();
                        speed *= maxspeed;
                    }
                }
                base.Update();
            }
            /// <summary>
            /// Draw is left empty because all rendering happens in DrawSpecial.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
            }
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix)
            {
                if (polarity == 0)
                {
                    // textureoffset swings ±0.25, so the two orb copies pulse in opposite
                    // directions.
                    float textureoffset = (float)Math.Sin(frame / 12f) / 4f;
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    if (bg.backgroundType == BackgroundType.Shadow)
                    {
                        // On a Shadow background the orb is subtracted from the scene and
                        // enemyEffectH is not used. The blend function is reset to Add after the
                        // batch ends.
                        device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
                    }
                    else
                    {
                        enemyEffectH.Begin();
                        enemyEffectH.CurrentTechnique.Passes[0].Begin();
                    }
                    Color c;
                    if (isPlayerControlled)
                    {
                        c = new Color(0.5f, 1, 1);
                    }
                    else
                    {
                        c = new Color(255, 0, 0);
                    }
                    if (bg.backgroundType == BackgroundType.Shadow) c = Color.White;
                    DrawBasicLooped(spriteBatch, shottexture, position, new Rectangle(385, 129, 126, 126),
                        0, new Vector2(size * (1 + textureoffset) * totalsize) * deletepercent, c);
                    DrawBasicLooped(spriteBatch, shottexture, position, new Rectangle(385, 129, 126, 126),
                        0, new Vector2(size * (1 - textureoffset) * totalsize) * deletepercent, c);
                    foreach (LightBeam b in beams)
                    {
                        // Beam alpha is 1 - (1 - deletepercent)·(2 - time), clamped to 0..1. It is
                        // 1 before fading starts; at deletepercent 0.5 and time 1 it is 0.5.
                        float alpha = 1 - deletepercent;
                        alpha *= (2f - b.time);
                        alpha = MathHelper.Clamp(1f - alpha, 0f, 1f);
                        // As a beam ages, its X scale 0.8·(1 - time) grows while its Y scale
                        // 2.6·time shrinks.
                        DrawBasicLooped(spriteBatch, shottexture, position, new Rectangle(385, 129, 126, 126),
                            b.angle, new Vector2(0.8f * (1 - b.time) * alpha, 2.6f * b.time * (3 - alpha * 2)) * size * totalsize, c);
                    }
                    if (bg.backgroundType != BackgroundType.Shadow)
                    {
                        enemyEffectH.CurrentTechnique.Passes[0].End();
                        enemyEffectH.End();
                    }
                    spriteBatch.End();
                    device.RenderState.BlendFunction = BlendFunction.Add;
                }
                else
                {

                    int rpolarity = polarity;
                    if (bg.backgroundType == BackgroundType.Shadow) rpolarity = -1;
                    float textureoffset = (float)Math.Sin(frame / 12f) / 4f;
                    // Pass 0 and pass 1 draw the same beams with different colours and blend
                    // modes.
                    for (int j = 0; j < 2; j++)
                    {
                        Rectangle r = new Rectangle(385, 129, 126, 126);
                        Color c;
                        if (bg.backgroundType == BackgroundType.Shadow)
                        {
                            device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
                            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);

                            if (j == 1) c = Color.White;
                            else c = Color.White;
                        }
                        else if (rpolarity < 0)
                        {
                            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);

                            // For negative polarity, pass 0 adds green-cyan and pass 1 subtracts
                            // yellow.
                            if (j == 1)
                            {
                                device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
                                c = Color.Yellow;
                            }
                            else
                            {
                                c = new Color(0, 255, 128);
                            }
                        }
                        else
                        {
                            // For positive polarity, pass 0 adds cyan and pass 1 alpha-blends red
                            // from a source rectangle 128 px lower.
                            if (j == 1)
                            {
                                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                                c = Color.Red;
                                r.Y += 128;
                            }
                            else
                            {
                                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                                c = new Color(0, 255, 255);
                            }
                        }
                        if (bg.backgroundType != BackgroundType.Shadow)
                        {
                            enemyEffectH.Begin();
                            enemyEffectH.CurrentTechnique.Passes[0].Begin();
                        }
                        foreach (LightBeam b in beams)
                        {
                            float alpha = 1 - deletepercent;
                            alpha *= (2f - b.time);
                            alpha = MathHelper.Clamp(1f - alpha, 0f, 1f);
                            float twice = 1;
                            // Once a beam has used about a tenth of its life, it is drawn at 70%
                            // scale.
                            if (b.time < 0.9f) twice = 0.7f;
                            // Each beam drifts outward along its angle by (1 - time)·80·size from
                            // the point where it spawned.
                            DrawBasicLooped(spriteBatch, shottexture, b.position + new Vector2(camera, 0) + AngleToVector(b.angle) * (1 - b.time) * 80 * size, r,
                                b.angle, new Vector2(1 * b.time * alpha * Math.Min(b.time * 5 - j * 0.2f, 1 - j * 0.2f), 1 * b.time * alpha) * size * totalsize * 0.75f * twice, c);
                        }
                        if (bg.backgroundType != BackgroundType.Shadow)
                        {
                            enemyEffectH.CurrentTechnique.Passes[0].End();
                            enemyEffectH.End();
                        }
                        spriteBatch.End();
                        device.RenderState.BlendFunction = BlendFunction.Add;
                    }
                }
            }
            public override void Reflect(int[] newshottype, Vector2 reflectpoint)
            {
                // Clearing owner first means later updates use the 30-frame beam timing and pass a
                // null owner to the collision checks.
                owner = null;
                base.Reflect(newshottype, reflectpoint);
            }
        }
    }
}
