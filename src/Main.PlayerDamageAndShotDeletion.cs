/*
 * Applies a hit to the player, or to the enemy the player is controlling, and cancels or reflects
 * shots inside a circle or rectangle. It also pulls enemies toward a point and looks up enemy
 * traits in a sectioned description table. DamagePlayer reads and writes the static player,
 * CutsceneMaster, the cheat flags and the round tallies. It passes a hit through several stages in
 * order: blocking gates, invincibility, fractional damage, shields and armor, death or survival,
 * then effects, stun, invincibility frames and knockback, and finally score tallies. When
 * fractional damage crosses its threshold, DamagePlayer calls itself with 1 damage so that hit
 * takes the full path. The shot helpers walk the shared playershots and enemyshots lists and
 * return how many shots they removed or reflected.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;
using System.Diagnostics;
using System.Linq;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Base length of post-hit invincibility, in frames. In a sandstorm it is also the lower
        /// bound of the invincframesadd bonus.
        /// </summary>
        const int brickheight = 60;

        /// <summary>
        /// When this holds an Aekros, a player hit sets invincibility to 80 frames and restores the
        /// player's health to its value before the hit. In its second form the hit also pins the
        /// player in place.
        /// </summary>
        public static Enemy CutsceneMaster;
        // The build number: AddLevelProtection stamps levels with VE 1114 or more, and a level whose VE is
        // above it is refused as made by a newer version.
        public static int version = 1114;
        /// <summary>
        /// In Debug mode the hit is never added to Scoring.playerdamage. In Mission mode
        /// SuckInEnemies does not check the wrapped copies of the pull point.
        /// </summary>
        public static GameMode gamemode = GameMode.Debug;
        /// <summary>
        /// While true, the lethal branch of DamagePlayer is skipped, so the hit falls through to
        /// the clamp that leaves the player at 1 hitpoint.
        /// </summary>
        public static bool training = false;

        /// <summary>
        /// DamagePlayer sets this to 0.5 whenever fractional damage arrives and to 1 after a full
        /// hit above zero.
        /// </summary>
        public static float musicwarningpercent;
        public static Player player = new Player();
        /// <summary>
        /// Supplies random lifetimes for hit particles and plasma beams.
        /// </summary>
        static Random2 rand = new Random2();
        public static Achievements achievements = new Achievements();
        /// <summary>
        /// Horizontal size of the playfield. SuckInEnemies offsets the pull point by this amount on
        /// each side so enemies across the wrap seam are pulled too.
        /// </summary>
        public static int playwidth;
        /// <summary>
        /// While this or bosswarning is non-null, DamagePlayer returns false before doing anything.
        /// </summary>
        public static BossSpawner bossspawner;
        public static BossWarning bosswarning;
        /// <summary>
        /// damagethisround only grows while this is below 3.
        /// </summary>
        public static int levelendexplosiontimer;

        /// <summary>
        /// Shots on the player's side. The detect and delete helpers skip stuck shots, RemoteB
        /// shots and several special types.
        /// </summary>
        public static List<PlayerShot> playershots = new List<PlayerShot>();
        /// <summary>
        /// Sum of health lost per DamagePlayer call, measured against originalhealth. With the
        /// Yinimro or Yolomo cheat and a controlled enemy, it measures the enemy's health instead.
        /// </summary>
        public static int damagethisround = 0;
        public static Texture2D crusher;

        // Indexed by the enemy type number that SpawnAuto takes; 12 and 43 have no enemy of their own
        // and spawn a Disaro. The names are spelled as the enemy database lists them.
        public static string[] EnemyNames = new string[66] { "Exchikke", "Exchikke", "Waihnt", "Leethee", "Gomotra", "Gehligrukai", "Dayelo", "Dayelo", "Dayelo", "Yolomo",
            "Yinimro", "Hoagall", "Disaro", "Uwk", "Inensi", "Leethee", "Exchikke", "Disaro", "Pirhibyt", "Penguin",
            "Thremnat", "Desouck", "Vopila", "Hixant", "Krijyl", "Tasbeht", "Magna Exchikke", "Konthet", "Maszylg", "Virs",
            "Gertar", "Indmai", "Zerynex", "Arikan", "Krijyl", "Konsoob", "Kumalo", "Exgal", "Ulsev", "Lexem",
            "Pokkaf", "Dengrahx", "Exchikkalibur", "Disaro", "Virs", "Nabbel", "Dengrahx", "Nebwaht", "Orzinav", "Yolomacho",
            "Philyk", "Fwaffen", "Vaerzet", "Perbeg", "Greljant", "Kazaader", "Exchikke", "Gehligrukai", "Inkoyo", "Pyphora",
            "Eadrarm", "Krijyl", "Aekros", "Terebryll", "Ghemzaw", "Desibon" };
        // Variant names, [type, enemytype % 3], as the enemy database and descriptions list them.
        public static string[,] EnemyNames2 = new string[66, 3] {
            { "Drone", "Shadow", "Exalted" }, { "Slave", "Elemental", "Exploder" }, { "Bouncy", "Meanie", "" }, { "Blue Diamond", "Wire Spinner", "Mirror Diamond" }, { "Pinwheel", "Golden", "" },
            { "Guardian", "Valkyrie", "Fallen" }, { "3-Arms", "1-Arm", "" }, { "5-Arms", "", "" }, { "7-Arms", "", "" }, { "Heat", "Frigid", "" },
            { "Gear", "Paradox", "" }, { "Grinning", "Rabbit", "Battery" }, { "", "", "" }, { "", "", "" }, { "Scaler", "Flier", "" },
            { "Laser", "", "" }, { "Elemental Fire", "Elemental Water", "Elemental Wind" }, { "Charge", "Supercharge", "" }, { "", "", "" }, { "", "", "" },
            { "Soldier", "", "Gunner" }, { "", "", "" }, { "", "", "" }, { "Tuner", "Overclock", "" }, { "Dynamo", "", "" },
            { "Bullseye", "Infinity", "Sign" }, { "", "", "" }, { "Observer", "Satellite", "" }, { "Obliterator", "", "" }, { "Sun", "", "" },
            { "Boom", "Thorn", "" }, { "Blast", "Volt", "" }, { "", "", "" }, { "Blade", "Drill", "" }, { "Burst", "", "" },
            { "", "", "" }, { "", "", "" }, { "", "", "" }, { "", "", "" }, { "", "", "" },
            { "", "", "" }, { "", "", "" }, { "", "", "" }, { "", "", "" }, { "Fortress", "", "" },
            { "", "", "" }, { "Giga", "", "" }, { "", "Docile", "" }, { "Seeker", "Harvester", "" }, { "", "", "" },
            { "", "", "" }, { "", "", "" }, { "Symbiotic", "", "" }, { "Barrier", "Quarantine", "Shock" }, { "", "", "" },
            { "", "", "" }, { "Jumbo", "", "" }, { "Throne", "", "" }, { "", "", "" }, { "", "", "" },
            { "", "", "" }, { "Ancient", "", "" }, { "", "", "" }, { "", "", "" }, { "", "", "" },
            { "", "", "" } };

        /// <summary>
        /// Scanned by SuckInEnemies. Spawning enemies and entries whose isEnemy is false are
        /// skipped.
        /// </summary>
        public static List<Enemy> enemies = new List<Enemy>();
        /// <summary>
        /// Shots whose isPlayerControlled flag is set count as player-side for the delete helpers
        /// and the detect helpers.
        /// </summary>
        public static List<EnemyShot> enemyshots = new List<EnemyShot>();

        /// <summary>
        /// Returns true when a hit registered. It also returns true when invincibility absorbed the
        /// hit, or when a controlled FortressVirs or GigaDengrahx at 1 hitpoint soaked it. It
        /// returns false when a boss spawn or warning is active, when the controlled enemy is
        /// invincible, or when the player is dead, lacks control or is shielded by frames or
        /// rolling. The optional parameters tune knockback, let damage land during a roll, and name
        /// the attacking enemy for the matchup rules.
        /// </summary>
        public static bool DamagePlayer(Vector2 position, float damage, int knockbackoverride = 0, int knockbackdir = 0, bool damagewhilerolling = false, Enemy cause = null)
        {
            // Damage is ignored outright during boss introductions. Nothing is tallied and no
            // effect is played.
            if (bosswarning != null || bossspawner != null)
            {
                return false;
            }
            if (player.enemycontrolling != null)
            {
                // FortressVirs and GigaDengrahx are exempt here so that their invincible flag does
                // not hide them from the matchup rules further down.
                if (player.enemycontrolling.invincible && !(player.enemycontrolling is FortressVirs) && !(player.enemycontrolling is GigaDengrahx))
                {
                    return false;
                }
            }
            if (player.enemycontrolling != null)
            {
                if (player.enemycontrolling is FortressVirs || player.enemycontrolling is GigaDengrahx)
                {
                    // A controlled FortressVirs or GigaDengrahx at 1 hitpoint or below cannot go
                    // lower. The hit is absorbed with 10 frames of invincibility, and the method
                    // returns before any tally runs.
                    if (player.enemycontrolling.hitpoints <= 1)
                    {
                        if (player.enemycontrolling is GigaDengrahx)
                        {
                            // Under the kick collision context, a controlled GigaDengrahx hit by a
                            // FortressVirs deals 1 point of damage to itself through its own
                            // Damage method.
                            if (CheckCollisionInfo("kick") > 0)
                            {
                                if (cause is FortressVirs)
                                {
                                    player.enemycontrolling.Damage(position, 1, 0, new int[0], false, 1, true, 0);
                                }
                            }
                        }
                        player.invincibilityframes = 10;
                        return true;
                    }
                }
            }
            if (player is Savant)
            {
                // Savant loses any caller request to be hit while rolling, unless the current
                // collision context is crusher.
                if (CheckCollisionInfo("crusher") == 0)
                {
                    damagewhilerolling = false;
                }
            }
            if (player.enemycontrolling != null)
            {
                // A controlled enemy is always hittable while rolling or flung, whatever the
                // caller passed.
                damagewhilerolling = true;
            }
            bool invincible = player.Powerup((int)Items.Powerups.ShadowMetal) || Cheats.Active(Cheat.Invincible);
            // The matchup rules below set invincible when the hit comes from anything other than
            // the opposing boss. A controlled GigaDengrahx only takes damage from a FortressVirs
            // cause, and the reverse. A null cause therefore leaves both invincible.
            if (player.enemycontrolling != null)
            {
                if (player.enemycontrolling.shadowmetal)
                {
                    invincible = true;
                }
                if (player.enemycontrolling is GigaDengrahx && !(cause is FortressVirs))
                {
                    invincible = true;
                }
                if (player.enemycontrolling is FortressVirs && !(cause is GigaDengrahx))
                {
                    invincible = true;
                }
                if (player.enemycontrolling is FortressVirs || player.enemycontrolling is GigaDengrahx)
                {
                    // In boss-versus-boss hits the damage is scaled by the controlled enemy's
                    // version. Example: 10 damage becomes 25 when version is above 0, and 15
                    // otherwise.
                    if (cause is FortressVirs || cause is GigaDengrahx)
                    {
                        if (player.enemycontrolling.version > 0)
                        {
                            damage *= 2.5f;
                        }
                        else
                        {
                            damage *= 1.5f;
                        }
                    }
                }
                if (player.enemycontrolling is Virs)
                {
                    // A controlled Virs hit by a FortressVirs takes triple damage. Example: 4
                    // becomes 12.
                    if (cause != null)
                    {
                        if (cause is FortressVirs)
                        {
                            damage *= 3;
                        }
                    }
                }
                if (player.enemycontrolling is Dengrahx)
                {
                    // A controlled Dengrahx hit by a FortressVirs also takes triple damage. This
                    // happens before the 10-point Dengrahx armor is subtracted further down.
                    if (cause != null)
                    {
                        if (cause is FortressVirs)
                        {
                            damage *= 3;
                        }
                    }
                }
            }
            bool hit = false;
            // Baseline health for the tallies at the end of the method. With the Yinimro or Yolomo
            // cheat and a controlled enemy, the baseline is the enemy's hitpoints instead.
            int originalhealth = player.hitpoints;
            if (Cheats.Active(Cheat.Yinimro) || Cheats.Active(Cheat.Yolomo))
            {
                if (player.enemycontrolling != null)
                {
                    originalhealth = player.enemycontrolling.hitpoints;
                }
            }
            if (player.alive && player.control)
            {
                // Rolling or being flung dodges the hit unless damagewhilerolling survived the
                // Savant and controlling rules above.
                if (damagewhilerolling || (!player.rolling && !player.IsFlung()))
                {
                    // Any remaining invincibility frames drop the hit silently, apart from the
                    // tallies, and the method returns false.
                    if (player.invincibilityframes == 0)
                    {
                        if (invincible)
                        {
                            // Zero or negative damage against an invincible player returns true
                            // with no clang and no frames. Positive damage gives 25 frames, or 10
                            // for a controlled FortressVirs or GigaDengrahx.
                            if (damage > 0)
                            {
                                Sound.Play("clang", 0.5f, RandUnit() * 0.1f + 0.5f, true, position);
                                new ParticleGuard(position + AngleToVector(RandAngle()) * RandUnit() * 5, 1, ParticleGuard.PType.Immune);
                                if (player.enemycontrolling != null)
                                {
                                    if (player.enemycontrolling is FortressVirs || player.enemycontrolling is GigaDengrahx)
                                    {
                                        player.invincibilityframes = 10;
                                        goto hj;
                                    }
                                }
                                player.invincibilityframes = 25;
                            }
                            // This early return skips the score and round tallies at the end of
                            // the method.
                            hj:
                            return true;
                        }
                        // prevhp is the player's own health before this hit. The lethal check
                        // further down requires it to be exactly 1.
                        int prevhp = player.hitpoints;
                        // Damage strictly between 0 and 1 is accumulated rather than applied. No
                        // invincibility frames are set on this path.
                        if (damage < 1 && damage > 0)
                        {
                            if (player.enemycontrolling != null)
                            {
                                // A controlled Dengrahx ignores fractional damage completely and
                                // reports no hit.
                                if (player.enemycontrolling is Dengrahx)
                                {
                                    return false;
                                }
                            }
                            if (player.Powerup((int)Items.Powerups.Shield) || player.Powerup((int)Items.Powerups.HellfireCircle))
                            {
                                damage /= 2;
                            }
                            // Example: hits of 0.4 bring the total to 0.4, then 0.8, then 1.2. The
                            // third hit registers, and 0.2 carries over. With a shield each hit
                            // adds only 0.2.
                            player.partialdamagepercent += damage;
                            if (player.partialdamagepercent >= 1)
                            {
                                hit = true;
                                player.partialdamagepercent--;
                                Sound.Play("explode3", 0.3f, 0);
                                if (player.enemycontrolling == null)
                                {
                                    // At 2 hitpoints, or at 1 with the OneHP cheat, and when not
                                    // drowning, the point is applied through a nested full
                                    // 1-damage call so that it gets the normal effects, frames and
                                    // possible death. originalhealth is then reset so this outer
                                    // call tallies nothing the nested call already counted.
                                    if (player.hitpoints == 2 || (player.hitpoints == 1 && Cheats.Active(Cheat.OneHP)))
                                    {
                                        if (CheckCollisionInfo("drowning") == 0)
                                        {
                                            DamagePlayer(position, 1, knockbackoverride, knockbackdir, damagewhilerolling, cause);
                                            originalhealth = player.hitpoints;
                                            goto loc2;
                                        }
                                    }
                                    // Otherwise fractional damage lowers health by 1 but never
                                    // below 1. Example: at 1 hitpoint without OneHP, health goes
                                    // to 0 and is put back to 1.
                                    player.hitpoints--;
                                    if (player.hitpoints < 1)
                                    {
                                        player.hitpoints = 1;
                                    }
                                }
                                else
                                {
                                    // A controlled enemy loses 1 point. If that drops it below 1,
                                    // a nested full 1-damage call runs the death handling.
                                    player.enemycontrolling.hitpoints--;
                                    if (player.enemycontrolling.hitpoints < 1)
                                    {
                                        DamagePlayer(position, 1, knockbackoverride, knockbackdir, damagewhilerolling, cause);
                                    }
                                }
                            }
                            // Reached both after the nested call and after a fractional hit that
                            // stayed under the threshold.
                            loc2:
                            musicwarningpercent = 0.5f;
                        }
                        else
                        {
                            // Either shield powerup halves all incoming damage. Example: 10
                            // becomes 5.
                            if (player.Powerup((int)Items.Powerups.Shield) || player.Powerup((int)Items.Powerups.HellfireCircle))
                            {
                                damage /= 2;
                            }
                            // Scoring.PlayerHit counts only positive damage after halving. hit is
                            // still reported true for zero or negative damage.
                            if (damage > 0)
                            {
                                Scoring.PlayerHit();
                            }
                            hit = true;
                            if (player.enemycontrolling != null)
                            {
                                // A controlled Dengrahx subtracts 10 points of armor before damage
                                // applies. Example: 25 becomes 15. A hit of 8 becomes -2 and is
                                // blocked.
                                int armor = 0;
                                if (player.enemycontrolling is Dengrahx)
                                {
                                    armor = 10;
                                }
                                float realdamage = damage;
                                damage -= armor;
                                if (damage > 0)
                                {
                                    // Damage is truncated to an int when applied. Example: 2.5
                                    // removes 2 hitpoints.
                                    player.enemycontrolling.hitpoints -= (int)(damage);
                                    if (player.enemycontrolling.hitpoints <= 0)
                                    {
                                        // Controlled FortressVirs and GigaDengrahx are held at 1
                                        // hitpoint instead of dying.
                                        if (player.enemycontrolling is FortressVirs || player.enemycontrolling is GigaDengrahx)
                                        {
                                            player.enemycontrolling.hitpoints = 1;
                                        }
                                        else
                                        {
                                            // Any other controlled enemy dies. Under the Yinimro
                                            // or Yolomo cheat the player dies with it. Otherwise
                                            // the player is released back to their own body, so
                                            // later checks in this call see no controlled enemy.
                                            player.enemycontrolling.Death();
                                            if (Cheats.Active(Cheat.Yinimro) || Cheats.Active(Cheat.Yolomo))
                                            {
                                                player.alive = false;
                                                player.hitpoints = 0;
                                            }
                                            else
                                            {
                                                player.enemycontrolling = null;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // The armor absorbed everything. A clang plays and 15
                                    // invincibility frames are granted if the raw damage was
                                    // positive. Damage is then zeroed so none of the
                                    // damage-above-zero effects below run.
                                    if (realdamage > 0)
                                    {
                                        player.invincibilityframes = 15;
                                        Sound.Play("clang", 0.5f, RandUnit() * 0.1f + 0.5f, true, position);
                                        new ParticleGuard(position + AngleToVector(RandAngle()) * RandUnit() * 5, 1, ParticleGuard.PType.Immune);
                                    }
                                    damage = 0;
                                }
                            }
                            else
                            {
                                // The float damage is truncated here too. Example: 1.5 costs 1
                                // hitpoint.
                                player.hitpoints -= (int)(damage);
                            }
                            // The player dies only if they were at exactly 1 hitpoint before the
                            // hit. Example: a 5-damage hit at 3 hitpoints drops health to -2,
                            // skips this branch, and the clamp below sets health to 1. Training
                            // mode and controlling an enemy also block death.
                            if (player.hitpoints <= 0 && prevhp == 1 && training == false && player.enemycontrolling == null)
                            {
                                if (knockbackdir != 0)
                                {
                                    player.direction = -knockbackdir;
                                }
                                // damage here is the value after shield halving. Example: a
                                // 2-damage hit with a shield unlocks the onedamage achievement.
                                if (damage == 1)
                                {
                                    achievements.Add("onedamage", 1);
                                }
                                player.KillPlayer(position, cause);
                                ShakeScreen(30, 10);
                                FreezeForFrames(15);
                            }
                            else if (damage > 0)
                            {
                                player.noinvinceffect = false;
                                if (player.enemycontrolling == null)
                                {
                                    if (player is Boki)
                                    {
                                        Sound.Play("hit", 0.3f, 0f);
                                    }
                                    else
                                    {
                                        Sound.Play("explode3", 0.6f, 0);
                                    }
                                }
                                else
                                {
                                    Sound.Play("explode3", 0.6f, 0);
                                }
                                // Hit feedback scales in two tiers. Damage of 25 or more plays two
                                // low-pitched blasts and gives a 30-frame shake and a 15-frame
                                // freeze. Damage from 15 to just under 25 plays one blast and
                                // gives a 15-frame shake and a 7-frame freeze.
                                if (damage >= 25)
                                {
                                    Sound.Play("explode3", 0.6f, -0.5f);
                                    Sound.Play("explode3", 0.6f, -1.0f);
                                    ShakeScreen(30, 10);
                                    FreezeForFrames(15);
                                }
                                else if (damage >= 15)
                                {
                                    Sound.Play("explode3", 0.6f, -0.5f);
                                    ShakeScreen(15, 5);
                                    FreezeForFrames(7);
                                }
                                // In the electric context, three lightning particles are spawned
                                // across the line from the player toward the damage source. With
                                // vec of length 2, the segments reach 20, 30 and 40 units each
                                // side of a point 5 units from the player's centre. They last 4, 3
                                // and 2 frames.
                                if (CheckCollisionInfo("electric") > 0)
                                {
                                    FreezeForFrames(10);
                                    Sound.Play("zap", 0.7f, 0.8f);
                                    for (int i = 0; i < 3; i++)
                                    {
                                        float angle = AngleTo(player.positioncenter(), position) + RandUnit() * 0.5f;
                                        Vector2 me = player.positioncenter() + AngleToVector(angle) * 5;
                                        Vector2 vec = AngleToVector(angle) * 2;
                                        ParticleSp l = new ParticleSp(ParticleSpType.Lightning);
                                        l.deletetime = 4 - i;
                                        l.position = me + vec * (10 + i * 5);
                                        l.position2 = me - vec * (10 + i * 5);
                                        l.laserwidth = l.laserwidth * 30;
                                        l.isHitEffect = true;
                                    }
                                }
                                // In the slice context, one thin stretched particle is spawned at
                                // the player's centre, rotated a quarter turn from the direction
                                // toward the source.
                                if (CheckCollisionInfo("slice") > 0)
                                {
                                    Sound.Play("shing", 0.6f, 0);
                                    FreezeForFrames(10);
                                    float a = AngleTo(player.positioncenter(), position) + RandUnit() * 0.1f;
                                    new Particle(player.positioncenter(), Vector2.Zero, 4, 10, 10, Color.White, Color.White, 0, 15, new Vector2(1, 0.06f), new Vector2(1, 0), a + MathHelper.PiOver2).isHitEffect = true;
                                }
                                if (CheckCollisionInfo("bite") > 0)
                                {
                                    Sound.Play("bite", 1, 0);
                                    Sound.Play("bite", 1, -0.5f);
                                    FreezeForFrames(10);
                                }
                                // In the shadow context, a black burst is spawned plus ten red
                                // particles scattered at random angles and speeds.
                                if (CheckCollisionInfo("shadow") > 0)
                                {
                                    Sound.Play("demonblast", 0.7f, 1);
                                    FreezeForFrames(10);
                                    ShakeScreen(10, 5);
                                    Particle damageshadow = new Particle(player.positioncenter(), Vector2.Zero, (int)ParticleType.UnderpartBee, 1, 6, Color.Black, Color.TransparentBlack, 0, 40, 4);
                                    damageshadow.isHitEffect = true;
                                    damageshadow.colorbias = 0.3f;
                                    for (int i = 0; i < 10; i++)
                                    {
                                        damageshadow = new Particle(player.positioncenter(), AngleToVector(RandAngle()) * 5 * RandUnit(), (int)ParticleType.UnderpartBee, 1, 2 + RandUnit(), Color.Red, Color.TransparentBlack, 0, rand.Next(15, 30), 4);
                                        damageshadow.isHitEffect = true;
                                        damageshadow.colorbias = 0.4f;
                                    }
                                }
                                // In the plasma context, five lasers are spawned 36 degrees apart
                                // across a half turn. Each extends both ways, at a speed of 4.6 ×
                                // 1.8 = 8.28, so together they form a ten-ray star. A plasma value
                                // of exactly 2 turns the lasers and the backing ring yellow.
                                if (CheckCollisionInfo("plasma") > 0)
                                {
                                    Sound.Play("shine", 0.8f, 1, true, position);
                                    float angle = RandAngle();
                                    float speedmod = 1.8f;
                                    bool super4 = CheckCollisionInfo("plasma") == 2;
                                    for (int i = 0; i < 5; i++)
                                    {
                                        ParticleSp l = new ParticleSp(ParticleSpType.Laser);
                                        l.position = position;
                                        l.position2 = position;
                                        l.speed = AngleToVector(angle + MathHelper.Pi * i / 5) * 4.6f * speedmod;
                                        l.speed2 = -l.speed;
                                        l.deletetime = rand.Next(13, 17);
                                        l.deletespeed *= 2;
                                        l.isHitEffect = true;
                                        l.laserwidth *= 2;
                                        if (super4)
                                        {
                                            l.lasercolor = 5;
                                        }
                                    }
                                    Particle plasmaback = new Particle(position, Vector2.Zero, -1, 0, 3.5f * speedmod, super4 ? Color.Yellow : Color.Pink, Color.TransparentWhite, 0, 20);
                                    plasmaback.draw = true;
                                    plasmaback.rect = new Rectangle(961, 385, 62, 62);
                                    plasmaback.isHitEffect = true;
                                    plasmaback.colorbias = 0.5f;
                                }
                                Sound.Play("explode3", 0.8f, 0.5f);
                                if (Cheats.Active(Cheat.Squeak))
                                {
                                    Sound.Play("squeak", 1, 0);
                                }
                                // e maps damage onto 0 to 1. Example: damage 5 or less gives 0,
                                // 17.5 gives 0.5, and 30 or more gives 1. e enlarges the burst,
                                // lengthens the rings and shifts their hue.
                                float e = MathHelper.Clamp((damage - 5) / 25, 0, 1);
                                Particle p = new Particle(position, Vector2.Zero, 0, 2 + 1.5f * e, 0, Color.White, HSV(e * 0.8f, 1, 1, 1), rand.Next(10, 20), (int)(30 + e * 15));
                                p.rect = new Rectangle(961, 449, 62, 62);
                                p.isHitEffect = true;
                                p.draw = true;
                                for (int i = 0; i < 4; i++)
                                {
                                    p = new Particle(position, Vector2.Zero, 0, 0, 3 + 3 * e, HSV(e * 0.8f, 1, 1, 1), Color.TransparentBlack, rand.Next(10, 20), (int)(30 + e * 30 - i * 5));
                                    p.rect = new Rectangle(961, 449, 62, 62);
                                    p.isHitEffect = true;
                                    p.draw = true;
                                }
                                // Stun is skipped only for the Shield powerup; HellfireCircle
                                // halves damage but still stuns. The stun type is 0 on the ground
                                // and 1 in the air, lasting 20 frames.
                                if (!player.Powerup((int)Items.Powerups.Shield))
                                {
                                    player.stuntype = 0;
                                    if (!player.onground)
                                    {
                                        player.stuntype = 1;
                                    }
                                    player.stunframes = 20;
                                    player.stunpar = 0;
                                }
                                // A surviving player never stays at 0 or below. Any non-lethal hit
                                // that overshoots leaves exactly 1 hitpoint.
                                if (player.hitpoints <= 0)
                                {
                                    player.hitpoints = 1;
                                }
                                // Dropping to 1 hitpoint adds a 120-frame bonus to the coming
                                // invincibility. A controlled enemy never gets the bonus.
                                if (player.hitpoints == 1)
                                {
                                    player.invincframesadd = 120;
                                }
                                if (player.enemycontrolling != null)
                                {
                                    player.invincframesadd = 0;
                                }
                                if (IsWeather(WeatherEffect.Sandstorm))
                                {
                                    // Because stuntype was just set to 0 or 1 unless Shield is
                                    // held, this applies only with a Shield and a previous
                                    // stuntype of 2. It raises the bonus to at least 60.
                                    if (player.stuntype == 2)
                                    {
                                        if (player.invincframesadd < brickheight)
                                        {
                                            player.invincframesadd = brickheight;
                                        }
                                    }
                                }
                                // Frames are 20 for a controlled Virs hit by a FortressVirs and
                                // for a controlled FortressVirs or GigaDengrahx. Otherwise they
                                // are 60 plus the bonus. Example: a hit that leaves 1 hitpoint
                                // gives 60 + 120 = 180 frames.
                                if (player.enemycontrolling != null && player.enemycontrolling is Virs && cause is FortressVirs)
                                {
                                    player.invincibilityframes = 20;
                                }
                                else
                                {
                                    if (player.enemycontrolling != null)
                                    {
                                        if (player.enemycontrolling is FortressVirs || player.enemycontrolling is GigaDengrahx)
                                        {
                                            player.invincibilityframes = 20;
                                            goto skip3;
                                        }
                                    }
                                    player.invincibilityframes = brickheight + player.invincframesadd;
                                }
                                skip3:
                                if (CutsceneMaster is Aekros)
                                {
                                    player.invincibilityframes = 80;
                                }
                                // The bonus is raised by 70 and capped at 70, so any non-negative
                                // bonus leaves this method as 70. A later hit that does not reach
                                // 1 hitpoint then gets 60 + 70 = 130 frames.
                                player.invincframesadd += 70;
                                if (player.invincframesadd > 70)
                                {
                                    player.invincframesadd = 70;
                                }
                                // Without a shield the player plays a hit animation, which applies
                                // to Boki and Savant only. The player then turns to face away from
                                // the knockback direction, or toward the damage source. Example: a
                                // source left of the player gives direction -1.
                                if (!player.Powerup((int)Items.Powerups.Shield))
                                {
                                    if (player is Boki)
                                    {
                                        player.SetPlayerAnim(27, true);
                                    }
                                    if (player is Savant)
                                    {
                                        player.SetPlayerAnim(21, true);
                                    }
                                    player.PlayerGraphicsHandling();
                                    if (knockbackdir != 0)
                                    {
                                        player.direction = -knockbackdir;
                                    }
                                    else
                                    {
                                        if (position.X < player.position.X)
                                        {
                                            player.direction = -1;
                                        }
                                        else
                                        {
                                            player.direction = 1;
                                        }
                                    }
                                    if (CutsceneMaster is Aekros)
                                    {
                                        // In Aekros' second form the player is turned right,
                                        // Aekros targets a point 150 units left of the player, and
                                        // a small non-damaging push is set.
                                        if ((CutsceneMaster as Aekros).secondform)
                                        {
                                            player.direction = 1;
                                            (CutsceneMaster as Aekros).playertarget = player.positioncenter() + new Vector2(-150, 0);
                                            player.xmomentum = 1;
                                            player.xmomentumdamage = false;
                                        }
                                        (CutsceneMaster as Aekros).OnPlayerHit();
                                        // Restores health to originalhealth, so hits during the
                                        // Aekros cutscene cost nothing.
                                        player.hitpoints = originalhealth;
                                    }
                                }
                                // In a sandstorm, any hit above 1 damage forces the launching
                                // knockback and plays the sandstorm hit effect.
                                if (IsWeather(WeatherEffect.Sandstorm) && damage > 1)
                                {
                                    knockbackoverride = 2;
                                    SandstormHitEffect(position, 20);
                                }
                                // Knockback is skipped with a shield. A value of 1 always gives a
                                // short hop: yspeed -8, stun type 1, 4 more stun frames and 20
                                // more invincibility frames. A value of 2, or damage of 20 or
                                // more, gives a launch: yspeed -5 (Savant -2), stun type 2, 10
                                // more stun frames and 20 more invincibility frames. Any other
                                // value on the ground below 20 damage does nothing.
                                if (knockbackoverride != 0)
                                {
                                    if (!player.Powerup((int)Items.Powerups.Shield))
                                    {
                                        if (damage >= 20 || knockbackoverride == 2)
                                        {
                                            if (knockbackoverride != 1)
                                            {
                                                player.isconveyorstun = false;
                                                if (player is Savant)
                                                {
                                                    player.yspeed = -2;
                                                }
                                                else
                                                {
                                                    player.yspeed = -5;
                                                }
                                                player.stuntype = 2;
                                                player.stunframes += 10;
                                                player.invincibilityframes += 20;
                                            }
                                            else
                                            {
                                                player.yspeed = -8;
                                                player.stuntype = 1;
                                                player.stunframes += 4;
                                                player.invincibilityframes += 20;
                                            }
                                        }
                                        else if (!player.onground || knockbackoverride == 1)
                                        {
                                            {
                                                player.yspeed = -8;
                                                player.stuntype = 1;
                                                player.stunframes += 4;
                                                player.invincibilityframes += 20;
                                            }
                                        }
                                    }
                                }
                                if (player is Savant)
                                {
                                    // Savant is pushed away along the line from the source.
                                    // Normalizing a zero vector yields NaN when the two positions
                                    // coincide, so the fallback uses (-direction, 0), giving
                                    // xspeed -5 and yspeed 0.
                                    Vector2 vec6 = player.positioncenter() - position;
                                    vec6.Normalize();
                                    if (float.IsNaN(vec6.X))
                                    {
                                        vec6 = new Vector2(-player.direction, 0);
                                    }
                                    // The horizontal speed is always zero or negative; only its
                                    // size follows the hit angle. The vertical speed keeps the
                                    // sign of the offset from the source.
                                    player.xspeed = -System.Math.Abs(vec6.X) * 5;
                                    player.yspeed = vec6.Y * 5;
                                }
                            }
                            if (damage > 0)
                            {
                                musicwarningpercent = 1;
                            }
                            // Aekros' second form cancels any speed set above, so the player stays
                            // put for its scripted push.
                            if (CutsceneMaster is Aekros)
                            {
                                if ((CutsceneMaster as Aekros).secondform)
                                {
                                    player.yspeed = 0;
                                    player.xspeed = 0;
                                }
                            }
                        }
                    }
                }
            }
            // Score damage is tallied only outside Debug mode, when Cheats.AllowSave permits it,
            // and when the player is in their own body.
            if (gamemode != GameMode.Debug)
            {
                if (Cheats.AllowSave() && player.enemycontrolling == null)
                {
                    Scoring.playerdamage += originalhealth - player.hitpoints;
                }
            }
            if (player.enemycontrolling != null)
            {
                // A controlled enemy's hitpoints are floored at 0 after truncated damage.
                if (player.enemycontrolling.hitpoints < 0)
                {
                    player.enemycontrolling.hitpoints = 0;
                }
            }
            // Example: a 3-damage hit from 5 hitpoints adds 2 to damagethisround when the player
            // ends at 1 and the lethal branch was not taken.
            if (levelendexplosiontimer < 3)
            {
                if ((Cheats.Active(Cheat.Yinimro) || Cheats.Active(Cheat.Yolomo)) && player.enemycontrolling != null)
                {
                    damagethisround += originalhealth - player.enemycontrolling.hitpoints;
                }
                else
                {
                    damagethisround += originalhealth - player.hitpoints;
                }
            }
            return hit;
        }
        /// <summary>
        /// Lists the positions of player-side shots strictly inside the circle, comparing squared
        /// distance with the squared radius. Example: radius 10 compares against 100, so a shot at
        /// distance exactly 10 is excluded.
        /// </summary>
        static List<Vector2> DetectShotsCircle(Vector2 position, int radius)
        {
            radius *= radius;
            List<Vector2> points = new List<Vector2>();
            foreach (PlayerShot i in playershots)
            {
                if (!i.stuck)
                {
                    if (DistanceSq(position, i.position) < radius)
                    {
                        // The check compares exact types, so only shots whose runtime type is
                        // RemoteB itself are left out.
                        if (i.GetType() != typeof(RemoteB))
                        {
                            points.Add(i.position);
                        }
                    }
                }
            }
            foreach (EnemyShot i in enemyshots)
            {
                // Only enemy shots flagged isPlayerControlled are counted as player-side.
                if (i.isPlayerControlled)
                {
                    if (DistanceSq(position, i.position) < radius)
                    {
                        points.Add(i.position);
                    }
                }
            }
            return points;
        }
        /// <summary>
        /// Lists the positions of player-side shots inside the rectangle. Both edges are inclusive,
        /// so a shot at X equal to rect.Right is listed. Shot radius is ignored; only the centre is
        /// tested.
        /// </summary>
        static List<Vector2> DetectShotsRectangle(Rectangle rect)
        {
            List<Vector2> points = new List<Vector2>();
            foreach (PlayerShot i in playershots)
            {
                if (!i.stuck)
                {
                    if (i.position.X >= rect.X && i.position.Y >= rect.Y && i.position.X <= rect.Right && i.position.Y <= rect.Bottom)
                    {
                        if (i.GetType() != typeof(RemoteB))
                        {
                            points.Add(i.position);
                        }
                    }
                }
            }
            foreach (EnemyShot i in enemyshots)
            {
                if (i.isPlayerControlled)
                {
                    if (i.position.X >= rect.X && i.position.Y >= rect.Y && i.position.X <= rect.Right && i.position.Y <= rect.Bottom)
                    {
                        points.Add(i.position);
                    }
                }
            }
            return points;
        }
        /// <summary>
        /// Moves each eligible enemy by strength units toward position if it lies within radius. A
        /// negative strength pushes enemies away instead. Distances are compared squared. Example:
        /// radius 50 compares against 2500.
        /// </summary>
        public static void SuckInEnemies(Vector2 position, float radius, float strength)
        {
            foreach (Enemy i in enemies)
            {
                if (i.spawning == false && i.isEnemy == true)
                {
                    // These types, melting Greljants, and bosses and their crystals are never
                    // moved by the pull.
                    if (!(i is Inensi || i is Hixant || i is Zerynex || i is Perbeg || i is DayeloTeleport))
                    {
                        if (!(i is Greljant && (i as Greljant).meltpercent > 0))
                        {
                            if (!(i is Pyphora || i is Eadrarm || i is FortressVirs || i is GigaDengrahx || i is FortressVirsCrystal || i is GigaDengrahxCrystal || i is Kazaader || i is Tasbeht))
                            {
                                float dist = DistanceSq(i.position, position);
                                if (dist < radius * radius)
                                {
                                    i.position += AngleToVector(AngleTo(i.position, position)) * strength;
                                }
                                else if (gamemode != GameMode.Mission)
                                {
                                    dist = DistanceSq(i.position, position + new Vector2(playwidth, 0));
                                    if (dist < radius * radius)
                                    {
                                        i.position += AngleToVector(AngleTo(i.position, position + new Vector2(playwidth, 0))) * strength;
                                    }
                                    else
                                    {
                                        dist = DistanceSq(i.position, position - new Vector2(playwidth, 0));
                                        if (dist < radius * radius)
                                        {
                                            i.position += AngleToVector(AngleTo(i.position, position - new Vector2(playwidth, 0))) * strength;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Cancels or reflects shots within radius of position and returns how many were removed or
        /// reflected. isEnemy says which side owns the circle: true cancels player-side shots,
        /// false cancels ordinary enemy shots. displayring draws the circle, displayguard adds
        /// per-shot guard sparks and one clang, reflect sends shots back instead of destroying
        /// them, and ignorepiercing overrides the piercing, reflectable and deletion rules.
        /// </summary>
        public static int DeleteShotsInCircle(Vector2 position, float radius, bool isEnemy, bool displayring, bool displayguard, bool reflect = false, bool ignorepiercing = false)
        {
            if (displayring)
            {
                // In the kick context with the Reflector cheat, the ring is drawn as two copies
                // rotated plus and minus 45 degrees. In any other case a single fading ring is
                // drawn. Sizes scale with radius: a radius of 30 starts at 1 and ends at 2.
                if (CheckCollisionInfo("kick") > 0 && Cheats.Active(Cheat.Reflector))
                {
                    Particle p = new Particle(position, Vector2.Zero, 0, radius / 30, radius / 15, Color.White, Color.Yellow, 0, 10, Vector2.One, new Vector2(1, 0), MathHelper.PiOver4);
                    p.rect = new Rectangle(960, 384, 64, 64);
                    p = new Particle(position, Vector2.Zero, 0, radius / 30, radius / 15, Color.White, Color.Yellow, 0, 10, Vector2.One, new Vector2(1, 0), -MathHelper.PiOver4);
                    p.rect = new Rectangle(960, 384, 64, 64);
                }
                else
                {
                    Particle p = new Particle(position, Vector2.Zero, -1, 0, radius / 30, Color.White, Color.Black, 0, 10);
                    p.rect = new Rectangle(961, 385, 62, 62);
                    p.colorbias = 0.5f;
                }
            }
            int pops = 0;
            for (int i = (playershots.Count()) - 1; i >= 0; --i)
            {
                // Player shots are touched only by an enemy-side circle. Overlap uses the sum of
                // radii. Example: a shot of radius 4 and a circle of radius 20 overlap within 24
                // units.
                if (isEnemy)
                {
                    if (playershots[i].piercedefense == false || ignorepiercing)
                    {
                        // Exempt from this check are SavantWindow, Satan and GodLaser shots, shots
                        // whose framesuntilshot is still 0 or above, and shots owned by an enemy.
                        if (DistanceSq(playershots[i].position, position) < (playershots[i].radius + radius) * (playershots[i].radius + radius) && !(playershots[i] is SavantWindow) && !(playershots[i] is Satan) && !(playershots[i] is GodLaser) && playershots[i].framesuntilshot < 0 && playershots[i].ownedbyenemy == false)
                        {
                            // Collision decides whether the shot is removed. With ignorepiercing
                            // the shot is marked for deletion regardless, and only shots that end
                            // up marked are counted.
                            playershots[i].Collision(true);
                            if (ignorepiercing)
                            {
                                if (!playershots[i].delete)
                                {
                                    playershots[i].delete = true;
                                }
                            }
                            if (playershots[i].delete == true)
                            {
                                Particle p = new Particle(playershots[i].position, AngleToVector(AngleTo(position, playershots[i].position)) * 3, 2, 1, 0, Color.White, Color.Black, 0, 10);
                                if (displayguard)
                                {
                                    new ParticleGuard(playershots[i].position + AngleToVector(RandAngle()) * RandUnit() * 5, 0.75f, ParticleGuard.PType.Guard);
                                }
                                pops++;
                            }
                        }
                    }
                }
            }
            for (int i = (enemyshots.Count()) - 1; i >= 0; --i)
            {
                // The XOR test passes when isPlayerControlled equals isEnemy. An enemy-side circle
                // therefore hits player-controlled enemy shots, and a player-side circle hits
                // ordinary ones.
                if (!(enemyshots[i].isPlayerControlled ^ isEnemy))
                {
                    if (DistanceSq(enemyshots[i].position, position) < (enemyshots[i].radius + radius) * (enemyshots[i].radius + radius))
                    {
                        // A shot must be reflectable, unless ignorepiercing overrides that.
                        // Unbreakable shots and shots already marked for deletion are always left
                        // alone.
                        if (enemyshots[i].reflectable || ignorepiercing)
                        {
                            if (enemyshots[i].unbreakable == false)
                            {
                                if (!enemyshots[i].delete)
                                {
                                    if (CheckCollisionInfo("kick") > 0 && enemyshots[i] is CavitationBeam)
                                    {
                                        achievements.Add("reflectcrab", 1);
                                    }
                                    if (reflect)
                                    {
                                        // Reflect receives the circle centre as its reference
                                        // point for a stationary shot. For a moving shot it
                                        // receives the point five speed steps ahead on the shot's
                                        // path.
                                        if (enemyshots[i].speed == Vector2.Zero)
                                        {
                                            enemyshots[i].Reflect(new int[1] { -2 }, position);
                                        }
                                        else
                                        {
                                            enemyshots[i].Reflect(new int[1] { -2 }, enemyshots[i].position + enemyshots[i].speed * 5);
                                        }
                                        // Since only shots whose side matched isEnemy reach here,
                                        // these two checks count a reflected shot only if Reflect
                                        // changed its isPlayerControlled flag.
                                        if (isEnemy && !enemyshots[i].isPlayerControlled)
                                        {
                                            pops++;
                                        }
                                        if (!isEnemy && enemyshots[i].isPlayerControlled)
                                        {
                                            pops++;
                                        }
                                    }
                                    else
                                    {
                                        enemyshots[i].ShieldCollision();
                                        // Gears from Yinimro are always destroyed by a shield,
                                        // whatever ShieldCollision decided.
                                        if (enemyshots[i] is YinimroGear || enemyshots[i] is YinimroHomingGear)
                                        {
                                            enemyshots[i].delete = true;
                                        }
                                        if (enemyshots[i].delete == true)
                                        {
                                            Particle p = new Particle(enemyshots[i].position, AngleToVector(AngleTo(position, enemyshots[i].position)) * 3, 2, 1, 0, Color.White, Color.Black, 0, 10);
                                            if (displayguard)
                                            {
                                                new ParticleGuard(enemyshots[i].position + AngleToVector(RandAngle()) * RandUnit() * 5, 0.75f, reflect ? ParticleGuard.PType.Reflect : ParticleGuard.PType.Guard);
                                            }
                                            pops++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // At most one clang plays per call, however many shots were removed.
            if (pops > 0)
            {
                if (displayguard)
                {
                    Sound.Play("clang", 0.6f, RandUnit() * 0.1f + 0.5f, true, position);
                }
            }
            return pops;
        }
        /// <summary>
        /// The rectangle counterpart of DeleteShotsInCircle, with the same side rules. Here every
        /// reflected shot is counted, whether or not its side changed, and shots already marked for
        /// deletion are still processed. mustbecenter sets realmustbecenter to 0, so CollisionAABB
        /// receives a radius of 0 and tests only the shot's centre point. Otherwise it receives the
        /// full shot radius.
        /// </summary>
        public static int DeleteShotsInRectangle(Rectangle rect, bool isEnemy, bool displayguard, bool reflect, bool ignorepiercing, bool mustbecenter)
        {
            int realmustbecenter = 1;
            if (mustbecenter)
            {
                realmustbecenter = 0;
            }
            // The rectangle's integer centre stands in for the circle centre. It sets the
            // direction of the pop particles and the reflection point for stationary shots.
            Vector2 position = new Vector2(rect.Center.X, rect.Center.Y);
            int pops = 0;
            for (int i = (playershots.Count()) - 1; i >= 0; --i)
            {
                if (isEnemy)
                {
                    if (playershots[i].piercedefense == false || ignorepiercing)
                    {
                        // Exempt types and charging shots are not excluded here as they are in the
                        // circle version. Only the piercing rule filters player shots.
                        if (CollisionAABB(rect, playershots[i].position, playershots[i].radius * realmustbecenter))
                        {
                            playershots[i].Collision(true);
                            if (ignorepiercing)
                            {
                                if (!playershots[i].delete)
                                {
                                    playershots[i].delete = true;
                                }
                            }
                            if (playershots[i].delete == true)
                            {
                                Particle p = new Particle(playershots[i].position, AngleToVector(AngleTo(position, playershots[i].position)) * 3, 2, 1, 0, Color.White, Color.Black, 0, 10);
                                if (displayguard)
                                {
                                    new ParticleGuard(playershots[i].position + AngleToVector(RandAngle()) * RandUnit() * 5, 0.75f, ParticleGuard.PType.Guard);
                                }
                                pops++;
                            }
                        }
                    }
                }
            }
            for (int i = (enemyshots.Count()) - 1; i >= 0; --i)
            {
                if (!(enemyshots[i].isPlayerControlled ^ isEnemy))
                {
                    if (CollisionAABB(rect, enemyshots[i].position, enemyshots[i].radius * realmustbecenter))
                    {
                        if (enemyshots[i].reflectable || ignorepiercing)
                        {
                            if (enemyshots[i].unbreakable == false)
                            {
                                if (CheckCollisionInfo("kick") > 0 && enemyshots[i] is CavitationBeam)
                                {
                                    achievements.Add("reflectcrab", 1);
                                }
                                if (reflect)
                                {
                                    if (enemyshots[i].speed == Vector2.Zero)
                                    {
                                        enemyshots[i].Reflect(new int[1] { -2 }, position);
                                    }
                                    else
                                    {
                                        enemyshots[i].Reflect(new int[1] { -2 }, enemyshots[i].position + enemyshots[i].speed * 5);
                                    }
                                    pops++;
                                }
                                else
                                {
                                    enemyshots[i].ShieldCollision();
                                    if (enemyshots[i].delete == true)
                                    {
                                        Particle p = new Particle(enemyshots[i].position, AngleToVector(AngleTo(position, enemyshots[i].position)) * 3, 2, 1, 0, Color.White, Color.Black, 0, 10);
                                        if (displayguard)
                                        {
                                            new ParticleGuard(enemyshots[i].position + AngleToVector(RandAngle()) * RandUnit() * 5, 0.75f, reflect ? ParticleGuard.PType.Reflect : ParticleGuard.PType.Guard);
                                        }
                                        pops++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (pops > 0)
            {
                if (displayguard)
                {
                    Sound.Play("clang", 0.6f, RandUnit() * 0.1f + 0.5f, true, position);
                }
            }
            return pops;
        }
        /// <summary>
        /// enemytype indexes EnemyNames, which has 66 entries, and together with enemysubtype
        /// indexes EnemyNames2. Values out of range throw.
        /// </summary>
        public static bool EnemyIsFlying(int enemytype, int enemysubtype)
        {
            string enemyname = EnemyNames[enemytype];
            string enemysubname = EnemyNames2[enemytype, enemysubtype];
            // Returns true only if the name and variant pair appears in the Flying section of the
            // description table. An empty variant name must match an empty cell exactly.
            return SearchUnderDatabaseHeader(enemyname, enemysubname, "Flying");
        }
        public static bool EnemyIsGround(int enemytype, int enemysubtype)
        {
            string enemyname = EnemyNames[enemytype];
            string enemysubname = EnemyNames2[enemytype, enemysubtype];
            // Same lookup as EnemyIsFlying, but in the Ground-Based section.
            return SearchUnderDatabaseHeader(enemyname, enemysubname, "Ground-Based");
        }
        /// <summary>
        /// The table is read as rows, with column 0 as the name and column 1 as the variant or
        /// header title. A section runs from the first row whose column 1 equals headername up to
        /// the next row whose column 0 is "Header", or to the end of the table. The method returns
        /// true if any row in that range matches both name and subname exactly.
        /// </summary>
        public static bool SearchUnderDatabaseHeader(string name, string subname, string headername)
        {
            int i = 0;
            // This search has no bound, so a headername missing from the table runs past the last
            // row and throws.
            for (;EnemyInfo.enemydescriptions[i, 1] != headername; i++ ) { }
            int i2 = i + 1;
            for (; i2 < EnemyInfo.enemydescriptions.GetLength(0) && EnemyInfo.enemydescriptions[i2, 0] != "Header"; i2++) { }
            // The scan includes the header row itself. Example: a header at row 10 with the next
            // "Header" row at 25 searches rows 10 through 24.
            for (int i3 = i; i3 < i2; i3++)
            {
                if (EnemyInfo.enemydescriptions[i3, 0] == name && EnemyInfo.enemydescriptions[i3, 1] == subname)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
