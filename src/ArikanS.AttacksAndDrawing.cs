/*
 * Gives the ArikanS boss its attack choice, movement, damage handling and drawing. AttackPrep
 * checks that no blade is active, that the needed gem is lit and that terrain does not block the
 * player, then switches to the attack action and animation. Attack creates the AstralBlade and
 * moves the used gem to another random slot. Dash, Jump and the Hit handlers drive the dash and
 * jump states from floor, wall and ceiling contacts. DrawSpecial layers aura trails, gems and the
 * sprite over several SpriteBatch passes through DrawArikan, and KilledPlayerCutscene picks one
 * defeat line.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class ArikanS : Enemy
        {
            /// <summary>
            /// States for the action field; the code below sets attack, dash and jump.
            /// </summary>
            public enum Action
            {
                open,
                stand,
                dash,
                jump,
                attack,
                stunned,
                poweringup,
                dying,
                taunt,
            }

            /// <summary>
            /// Switching animation always restarts it from its first frame.
            /// </summary>
            public void SetAnimation(int anim)
            {
                animation = anim;
                animframe = 0;
            }

            bool IsGemReady(AstralBlade.SwordTypeOverride type)
            {
                // No gem counts as ready while a previous blade still exists and has not been
                // deleted.
                if (astral != null && astral.delete == false)
                    return false;

                // The two basic types need no gem.
                if (type == AstralBlade.SwordTypeOverride.Normal1 || type == AstralBlade.SwordTypeOverride.NormalShot)
                    return true;

                // Finds the slot whose override equals type and returns that slot's lit flag.
                int orb = 0;
                while (overrides[orb] != type)
                    orb++;
                
                return gems[orb];
            }

            bool AttackRandomly()
            {
                // Once randomattacktimer exceeds 180, each call has a 1 in 100 chance of returning
                // true; AttackPrep sets the timer back to 0.
                if (randomattacktimer > 180 && rand.Next(0, 100) == 0)
                    return true;

                return false;
            }

            bool AttackPrep(AstralBlade.SwordTypeOverride type)
            {
                // The timer resets on every call, even when the checks below reject the attack.
                randomattacktimer = 0;

                if (astral != null && astral.delete == false)
                    return false;

                if (IsGemReady(type) == false)
                    return false;

                // Every type except NormalShot also needs a clear line to the player, but this
                // check applies only while the player has control.
                if (type != AstralBlade.SwordTypeOverride.NormalShot && GroundInWay() && player.control == true)
                    return false;

                // On success the attack is only prepared: action, type and a zeroed actiontimer
                // are stored, and the blade itself is created by Attack.
                action = Action.attack;
                nextattack = type;
                actiontimer = 0;
                // Beam and Dash share animation 11; any other type keeps whatever animation was
                // already playing.
                if (type == AstralBlade.SwordTypeOverride.Normal1)
                {
                    SetAnimation(8);
                }
                else if (type == AstralBlade.SwordTypeOverride.NormalShot)
                {
                    SetAnimation(17);
                }
                else if (type == AstralBlade.SwordTypeOverride.Beam)
                {
                    SetAnimation(11);
                }
                else if (type == AstralBlade.SwordTypeOverride.Combo)
                {
                    SetAnimation(10);
                }
                else if (type == AstralBlade.SwordTypeOverride.Dash)
                {
                    SetAnimation(11);
                }

                return true;
            }

            bool GroundInWay()
            {
                float dist = Distance(position, GetNearestPlayer(position));

                Vector2 vectortoplayer = GetNearestPlayer(position) - position;

                // Samples points along the segment every half pixel, because the step .5/dist in
                // the fraction c, multiplied by the length dist, equals 0.5. For a player 200
                // pixels away, c advances by 0.0025 and 400 points are tested. At distance 0 the
                // step is infinite, so only the boss's own position is checked.
                for (float c = 0; c < 1; c += .5f / dist)
                {
                    if (TerrainCheckCamera(position + vectortoplayer * c))
                        return true;
                }

                return false;
            }

            bool Attack(AstralBlade.SwordTypeOverride type)
            {
                // Blade speed argument starts at 1, gains one in phase 1 and one more for an
                // upgraded version, so it ranges from 1 to 3.
                int speedrange = 1;
                if (phase == 1)
                    speedrange += 1;
                if (version > 0)
                    speedrange += 1;

                if (astral != null && astral.delete == false)
                    return false;

                // Normal1 creates a blade without touching any gem.
                if (type == AstralBlade.SwordTypeOverride.Normal1)
                {
                    astral = new AstralBlade(this, AstralBlade.SwordTypeOverride.Normal1, speedrange);
                }
                else
                {
                    int orb = 0;
                    while (overrides[orb] != type)
                        orb++;

                    // Every other type needs its matching gem lit.
                    if (gems[orb] == false)
                        return false;

                    nextattack = type;

                    if (astral == null || astral.delete == true)
                    {
                        astral = new AstralBlade(this, overrides[orb], speedrange);

                        // The used gem is replaced: a random unlit slot is lit, then the used slot
                        // is cleared. The used slot is still lit during the search, so a different
                        // slot is always chosen. Example: if only slot 0 is lit and used, one of
                        // slots 1 to 4 becomes lit and slot 0 goes dark, leaving the number of lit
                        // gems unchanged.
                        int randomorb = rand.Next(0, 5);
                        while (gems[randomorb] == true)
                            randomorb = rand.Next(0, 5);

                        gems[randomorb] = true;
                        gems[orb] = false;
                    }

                    // Down and Up set their animations here, after the blade exists.
                    if (type == AstralBlade.SwordTypeOverride.Down)
                    {
                        SetAnimation(14);
                    }
                    else if (type == AstralBlade.SwordTypeOverride.Up)
                    {
                        SetAnimation(9);
                    }
                }

                return true;
            }

            void FacePlayer()
            {
                // When the boss and the player share the same X, the sign is 0 and the old
                // direction is kept.
                int dif = Math.Sign(player.position.X - position.X);
                if (dif != 0)
                    direction = dif;
            }

            bool Dash(bool onlyshadowbreak)
            {
                // The dash attack is tried only when the nearest player is within 300 pixels
                // (compared as squares) and within 50 pixels vertically. AttackPrep, and so its
                // timer reset, runs only when both distance checks pass.
                if (DistanceSq(position, GetNearestPlayer(position)) < 300 * 300 && Math.Abs(position.Y - GetNearestPlayer(position).Y) < 50 && AttackPrep(AstralBlade.SwordTypeOverride.Dash))
                    return true;

                // If the attack did not start, a plain dash begins unless onlyshadowbreak forbids
                // it; the return value tells whether either one began.
                if (onlyshadowbreak == false)
                {
                    SetAnimation(1);
                    action = Action.dash;
                    actiontimer = 0;
                    return true;
                }

                return false;
            }

            public override void HitBottom()
            {
                onPlatform = true;
                onground = true;
                speed.Y = 1;
                position.Y-= 1;
            }

            public override void HitSide(int side)
            {
                // Every side contact is counted in numpixelsonground.
                numpixelsonground++;

                // A grounded dash into a wall turns into a jump with horizontal speed 4 and
                // vertical speed -15.
                if (action == Action.dash && onground == true)
                    Jump(4, -15);
                else if (side == direction && action == Action.jump && speed.Y > 0)
                {
                    // If the boss falls into a wall on its facing side during a jump, it steps one
                    // pixel back and turns around. If the double jump is still available, it then
                    // jumps away with speed 10.
                    position.X -= side;
                    direction = -side;
                    if (hasDoubleJump)
                        Jump(10, -15);
                }

                base.HitSide(side);
            }

            public override void HitTop()
            {
                // Upward speed is cancelled on a ceiling hit only once actiontimer exceeds 10.
                if (speed.Y < 0 && actiontimer > 10)
                    speed.Y = 0;

                // Any ceiling hit uses up the double jump.
                hasDoubleJump = false;

                base.HitTop();
            }

            void Jump(float x, float y)
            {
                // A jump needs ground contact or an unused double jump; otherwise nothing changes.
                if (onground  || hasDoubleJump)
                {
                    SetAnimation(4);
                    action = Action.jump;
                    actiontimer = 0;

                    speed.Y = y;
                    // x is a magnitude; its sign comes from direction.
                    speed.X = x * direction;

                    // An air jump consumes the double jump and bursts particles 55 pixels below
                    // position.
                    if (onground == false)
                    {
                        hasDoubleJump = false;
                        Vector2 bottomPos = position;
                        bottomPos.Y += 55;

                        new Particle(bottomPos, Vector2.Zero, 6, .5f, 3.5f, Color.White, Color.Black, 0, 30, new Vector2(1, .3f), new Vector2(1, .3f), 0);
                        new Particle(bottomPos, Vector2.Zero, 6, .5f, 2, Color.Yellow, Color.Black, 0, 15, new Vector2(1, .3f), new Vector2(1, .3f), 0);

                        // The angle step of π/7.5 gives about 15 directions around a full turn.
                        // Each direction gets two rings at speeds 1.5 and 3, squashed vertically
                        // to 0.3, with two particles per point.
                        for (float i = 0; i < 2 * Math.PI; i += (float)Math.PI / 7.5f)
                        {
                            for (int j = 1; j <= 2; j++)
                            {
                                new Particle(bottomPos, AngleToVector(i) * new Vector2(1, .3f) * 1.5f * j, 2, .9f + (float)Math.Sin(i) * .5f, 0, Color.White, Color.Yellow, 0, 40 / j, Vector2.One, Vector2.One, i + (float)Math.PI / 2, 4).rect = new Rectangle(643, 259, brickheight, brickheight);
                                new Particle(bottomPos, AngleToVector(i) * new Vector2(1, .3f) * 1.5f * j, 2, .9f + (float)Math.Sin(i) * .5f, 0, Color.White, Color.White, 0, 40 / j, Vector2.One, Vector2.One, i + (float)Math.PI / 2, 4).rect = new Rectangle(643, 323, brickheight, brickheight);
                            }
                        }
                    }
                    // onground is cleared only after the air-jump check above has read it.
                    onground = false;
                }
            }

            public override void Delete()
            {
                base.Delete();
            }

            public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
            {
                // While semiinvincible, hits are ignored once hitpoints are more than 20 below the
                // maximum, so only about 20 points can be lost in that state.
                if (semiinvincible == true && hitpoints < hitpointmax - 20)
                    return DamageRet.Miss;

                // No damage is taken while the player has no control or a cutscene is running.
                if (player.control == false || Cutscene.inCutscene)
                    return DamageRet.Miss;
                
                // Damage scaling grows with frame. It is 1 up to frame 3000, then rises linearly
                // to 2 at frame 6000 and stays there. At frame 4500 the multiplier is 1 +
                // 1500/3000 = 1.5, so a 10-point hit deals 15. Upgraded versions always use 1.
                float multiplier =  1 + MathHelper.Clamp((frame - 3000) / 3000f, 0, 1);

                if (version > 0)
                    multiplier = 1;

                damage = (int)(damage * multiplier);

                // Knockback is cut to a third unless the first shot type is 19; an empty shottype
                // array is also cut.
                if (shottype.Length < 1 || shottype[0] != 19)
                    hitknockback /= 3;

                // Setting waitingtime to 1201 keeps this block from running again while it holds
                // that value, so only one taunt appears. The line depends on whether the hit
                // counts as a stomp, a kick or neither. In the last case no line is shown while
                // the player controls an enemy.
                if (semiinvincible && waitingtime < 60 * 20 + 1)
                {
                    waitingtime = 60 * 20 + 1; 
                    
                    if (CheckCollisionInfo("stomp") > 0)
                        Cutscene.NonStoppingDialogue(new DialogueBox("You immature little creature, I am not a trampoline!", font, new Vector2(200, 200), 400, "Arikan", 1));
                    else if (CheckCollisionInfo("kick") > 0)
                        Cutscene.NonStoppingDialogue(new DialogueBox("Hmph, so you wish to fight with your own two feet? Be warned, for I shall still hold nothing back!", font, new Vector2(200, 150), 400, "Arikan", 1));
                    else if(player.enemycontrolling == null)
                        Cutscene.NonStoppingDialogue(new DialogueBox("Hmph, so you wish to fight with your own two hands? Be warned, for I shall still hold nothing back!", font, new Vector2(200, 150), 400, "Arikan", 1));
                }

                return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                // Draw only caches the font that the dialogue boxes use; all rendering happens in
                // DrawSpecial.
                if (this.font == null)
                    this.font = font;
            }
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                if (donotdraw == true)
                    return;

                // With drawOnTop, the boss is drawn once in white with nothing else, and not at
                // all once hitpoints reach 1 or it is dead.
                if (drawOnTop)
                {
                    if (hitpoints <= 1 || dead == true)
                        return;

                    DrawArikan(Color.White, spriteBatch, Vector2.Zero);

                    return;
                }

                // Gem flags are turned into 1 or 0 for DrawGems.
                float[] gemarray = new float[gems.Length];

                for (int i = 0; i < gemarray.Length; i++)
                {
                    if (gems[i] == true)
                        gemarray[i] = 1;
                    else
                        gemarray[i] = 0;
                }

                // Aura trail for an upgraded version or for phase 1. The colour is red for a
                // normal version in phase 1, yellow for an upgraded one outside phase 1, and a hue
                // cycling with frame for an upgraded one in phase 1.
                if (version > 0 || phase == 1)
                {
                    Color color = Color.Red;
                    if (version > 0)
                    {
                        if (phase == 1)
                            color = HSV(frame / 60f, .8f, 1, 1);
                        else
                            color = Color.Yellow;
                    }

                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);

                    // Three ghost copies drift outward. i starts at the fractional part of
                    // frame/20 divided by 3, so it lies in [0, 1/3) and steps by 1/3. At frame 10,
                    // i is about 0.17, 0.5 and 0.83. Each copy fades to 1 - i, shifts up by 30i
                    // and shifts 20i opposite to direction.
                    for (float i = (frame / 20f) % 1 / 3; i < 1; i += 1 / 3f)
                    {
                        DrawArikan(new Color(color, 1 - i), spriteBatch, new Vector2(0, i * -30));
                        DrawArikan(new Color(color, 1 - i), spriteBatch, new Vector2(i * direction * -20, 0));
                    }

                    spriteBatch.End();
                }

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);

                // Gems are drawn with the flag false here and true after the sprite, so the boss
                // lies between the two gem passes; both are skipped once hitpoints reach 1.
                if (hitpoints > 1)
                    player.DrawGems(spriteBatch, position, particlegraphics, false, 1, gemarray, gemanimation, 0);

                if (version > 0)
                {
                    // Upgraded versions get an extra tinted copy: in phase 1 a hue cycling the
                    // opposite way, otherwise a yellow whose brightness pulses between 0 and 1
                    // with sin(frame/3).
                    float red = (float)Math.Sin(frame / 3f) * .5f + .5f;
                    if (phase == 1)
                        DrawArikan(HSV(-frame / 20f), spriteBatch, Vector2.Zero);
                    else
                        DrawArikan(new Color(red, red, 0, 1), spriteBatch, Vector2.Zero);
                }
                
                spriteBatch.End();

                // The main sprite is drawn through enemyEffectH, white and additive for an
                // upgraded version, red and alpha-blended otherwise. Begin and End on the effect
                // and on its first pass wrap the draw.
                if (version > 0)
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                else
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                {
                    Effect effect = enemyEffectH;
                    effect.Begin();

                    effect.CurrentTechnique.Passes[0].Begin();

                    if (version > 0)
                        DrawArikan(new Color(1, 1, 1, GetDefaultAlpha()), spriteBatch, Vector2.Zero);
                    else
                        DrawArikan(new Color(1, 0, 0, GetDefaultAlpha()), spriteBatch, Vector2.Zero);
                    

                    effect.CurrentTechnique.Passes[0].End();

                    effect.End();
                }
                
                spriteBatch.End();

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);

                if (hitpoints > 1)
                    player.DrawGems(spriteBatch, position, particlegraphics, true, 1, gemarray, gemanimation, 0);

                spriteBatch.End();

                // While spawning with hitpoints at 1 or below, the screen flashes white for the
                // first 30 deadframes. Alpha is 1 - (deadframes % 10) / 10, which restarts every
                // 10 frames, so deadframes 13 gives 0.7. This batch has no camera matrix, so the
                // rectangle covers the screen.
                if (spawning == true && deadframes < 30 && hitpoints <= 1)
                {
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                    spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(1f, 1, 1, 1 - deadframes % 10 / 10f));
                    spriteBatch.End();
                }
            }

            void DrawArikan(Color color, SpriteBatch spriteBatch, Vector2 offset)
            {
                // A negative animation draws nothing.
                if (animation >= 0)
                {
                    // The frame index is the row's start value plus the current animframe. Each
                    // texture is an 8 by 8 grid of 256-pixel cells, 64 frames per texture, so
                    // frame 75 is column 3, row 1 of tex[1].
                    int frameanim = (int)(animations[animation, 0] + animframe);
                    Rectangle temprect = new Rectangle((frameanim % 8) * 256, ((int)(frameanim / 8) % 8) * 256, 256, 256);
                    int imagenum = (int)frameanim / 64;
                    // The sprite is drawn 30 pixels along direction and flipped when direction is
                    // positive. Its X scale grows from 0 to 1 and its Y scale shrinks from 8 to 1
                    // as spawnframe runs to 20, so spawnframe 10 gives (0.5, 4.5).
                    DrawBasic(spriteBatch, tex[imagenum], TruncVector(position) + new Vector2(direction * 30, 0) + offset, temprect, 0, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7), color, direction > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
                }
            }

            public override bool KilledPlayerCutscene()
            {
                // The first call only makes the boss invincible and returns true, the second shows
                // one defeat line, and later calls return false.
                if (invincible == false)
                {
                    invincible = true;
                    return true;
                }

                if (playedCutscene == false)
                {
                    Cutscene.StartCutscene("KilledPlayer");

                    // percent is the boss's remaining share of hit points and helps pick the line.
                    float percent = (float)hitpoints / hitpointmax;

                    bool unlawfulCheat1 = skippedAstral;
                    bool unlawfulCheat2 = !Cheats.AllowSave(new List<Cheat>() { Cheat.InfAmmo, Cheat.Flip }, false);

                    List<string> dialogues = new List<string>();

                    // The first matching case wins, in this order: skippedAstral set; Yolomo with
                    // InfAmmo but without Yinimro; either Yinimro or Yolomo; Cheats.AllowSave
                    // returning false for InfAmmo and Flip; two OneHP cases; then full or almost
                    // no remaining health.
                    if (unlawfulCheat1)
                        dialogues.Add("Such is the fate of those who trifle with me.");
                    else if (Cheats.Active(Cheat.Yolomo) && Cheats.Active(Cheat.InfAmmo) && !Cheats.Active(Cheat.Yinimro))
                        dialogues.Add("The sword triumphs over the fist.");
                    else if (Cheats.Active(Cheat.Yinimro) || Cheats.Active(Cheat.Yolomo))
                        dialogues.Add("Honorless traitor... you disgrace the very name of our Great Leader!");
                    else if (unlawfulCheat2)
                        dialogues.Add("Underhanded cowards such as you cannot understand the true art of combat!");
                    else if (Cheats.Active(Cheat.OneHP) && hitpoints < hitpointmax * .3f)
                        dialogues.Add("Hmph! I am impressed by your tenacity, but your low stamina fails you. Next time, I might not be so lucky!");
                    else if (Cheats.Active(Cheat.OneHP) && Main.numtimesdied == 0)
                        dialogues.Add("Was that all? If you cannot handle a single strike, I'm afraid you will have to train much harder if you wish to give me a challenge!");
                    else if (percent == 1)
                        dialogues.Add("This world belongs to warriors. I do not spare pacifists.");
                    else if (percent < 0.1f)
                        dialogues.Add("You were a worthy opponent. May we fight again.");
                    else
                    {
                        // Otherwise a random line is drawn from a pool. Below 30% health the
                        // worthy-opponent line joins the pool, and hardmode decides the rest of
                        // it, adding one extra line above 50% health in hardmode or at 50% and
                        // above otherwise.
                        if (percent < .3f)
                            dialogues.Add("You were a worthy opponent. May we fight again.");

                        if (hardmode)
                        {
                            dialogues.Add("You are defeated. With this victory, my honor has been restored.");
                            dialogues.Add("I have reclaimed my position once more. Our unending rivalry continues!");
                            dialogues.Add("What is your play now, former champion? Will you surrender, or will you rise to fight me again on my level?");
                            dialogues.Add("Your technique is lacking. You must wield the sword as though it were part of your arm!");
                            dialogues.Add("I am the greatest warrior in the world. You will never conquer me!");
                            if (percent > 0.5f)
                            {
                                dialogues.Add("Your training is insufficient. Try again once you have become stronger!");
                            }
                        }
                        else
                        {
                            dialogues.Add("You have much to learn. Return when you can put up a fight!");
                            dialogues.Add("Today I continue to stand between you and absolute glory.");
                            dialogues.Add("This victory belongs to me!");
                            if (percent >= .5f)
                                dialogues.Add("Swordfighting is an art. To tarnish it is unacceptible!");
                        }
                    }

                    // One entry is picked uniformly from the list and shown through
                    // NonStoppingDialogue.
                    Cutscene.NonStoppingDialogue(new DialogueBox(dialogues[rand.Next(0, dialogues.Count)], font, new Vector2(400, 200), 500, "Arikan", 1));

                    playedCutscene = true;

                    return true;
                }

                return false;
            }
        }
    }
}
