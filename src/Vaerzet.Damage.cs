/*
 * Applies hits to the Vaerzet boss and cleans it up on removal. Damage splits hits by hitbox:
 * hitboxes 0 and 1 are the body, while other hitboxes damage the orb, whose loss is measured
 * through a temporary change to hitpoints. When orb health falls to zero the boss flinches, its
 * current platform may be broken and set burning, and CheckForTooManyVines breaks excess linked
 * vines. Delete stops servo before the base cleanup runs.
 */
using System.Linq;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace kitty
{
    public partial class Main : Game
    {
        #region Bosses
		public partial class Vaerzet : Enemy
		{
			public override void Delete()
			{
				// servo is set to null after stopping, so a repeated Delete does not call Stop
				// again.
				if (servo != null)
				{
					servo.Stop();
					servo = null;
				}
				base.Delete();
			}
			void CheckForTooManyVines()
			{
				// s takes only -1 and 1; a vine is counted for side s when nextpos1.X times
				// nextpos1.Y equals s exactly.
				for (int s = -1; s <= 1; s += 2)
				{
					int n = 0;
					for (int i = 0; i < specialobjects.Count(); i++)
						if (specialobjects[i].link == this && !specialobjects[i].broken && specialobjects[i].nextpos1.X * specialobjects[i].nextpos1.Y == s)
							n++;
					// The limit is one unbroken vine per side at version 0 and three at higher
					// versions; for example, two matching vines at version 0 give n = 2, so one is
					// broken.
					if ((n > 1 && version == 0) || (n > 3 && version > 0))
						for (int i = 0; i < specialobjects.Count(); i++)
							if (specialobjects[i].link == this && !specialobjects[i].broken && specialobjects[i].nextpos1.X * specialobjects[i].nextpos1.Y == s)
							{
								specialobjects[i].broken = true;
								// After one break the method recurses to recount both sides from
								// scratch until every side is within its limit.
								CheckForTooManyVines();
								return;
							}
				}
			}
			public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
			{
				// The boss is invincible while orbregenanimation is below 0.8, unless it is dead.
				bool invinciblestate = (orbregenanimation < 0.8f);
				if (action == Action.Dead) invinciblestate = false;
				if (hitboxid == 0 || hitboxid == 1)
				{
					if (shottype.Length == 1 && shottype[0] == 12) //rod
						piercedefense = false;

					if (shottype.Length == 1 && shottype[0] == 25) //needle
					{
						new ParticleGuard(hitposition + AngleToVector(RandAngle()) * 20, 1, ParticleGuard.PType.Critical);
						Sound.Play("enemyexplode", 0.6f * hitintensity, 0.9f + RandUnit() * 0.1f, true, position);
						hitintensity *= 2f;
					}
					else if (version > 0)
						hitintensity *= 0.75f;


					if (invinciblestate)
					{
						// Unpierced body hits are halved here, and each remaining point cuts
						// orbregentime by 4; for example, 10 damage becomes 5 and orbregentime
						// drops by 20.
						if (!piercedefense)
							damage /= 2;
						orbregentime -= damage * 4;
						return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
					}
					else if (piercedefense && !(CheckCollisionInfo("kick") > 0 || CheckCollisionInfo("stomp") > 0))
					{
						DamageRet ret = base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
						shadowmetal = false;
						return ret;
					}
					else
					{
						// Non-piercing hits and hits during a kick or stomp reach the base with
						// shadowmetal set only for that call.
						shadowmetal = true;
						DamageRet ret = base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
						shadowmetal = false;
						return ret;
					}
					
				}
				else if (invinciblestate || orbhp <= 0)
					return DamageRet.Miss;

				if (shottype.Length == 1 && shottype[0] == 25) //needle
				{
					hitintensity /= 2;
					damage /= 2;
				}
				if (shottype.Length == 1 && shottype[0] == 10) //wand
				{
					damage /= 2;
					hitintensity /= 2f;
				}


				// hitpoints is raised by damage so the base can subtract from it; orbhp then loses
				// whatever the base removed. For example, if the base removes 8 of 10, orbhp drops
				// by 8 and hitpoints returns to oldhp.
				int oldhp = hitpoints;
				hitpoints += damage;
				DamageRet damageret = base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
				orbhp += hitpoints - (oldhp + damage);
				hitpoints = oldhp;

				orbhitflash = damagecolor;
				damagecolor = 0;

				// The orb stays at 1 until the whip attack has happened, unless inDatabase is set.
				if (orbhp <= 0 && !didwhipattack && !inDatabase) //if orb 0 health
					orbhp = 1;
				if (orbhp <= 0)
				{
					didwhipattack = false;
					attacks = 1;
					// A forced piercing hit of orbmaxhp lands at collisionoffset[2]; hitpoints is
					// first raised above that amount so this hit cannot kill.
					if (collisionoffset.Count() >= 20)
					{
						damage = orbmaxhp;
						if (hitpoints <= damage)
							hitpoints = damage + 1;
						damageret = base.Damage(position + collisionoffset[2], damage, shotid, shottype, true, 3f, true, hitknockback, knockbackdir, hitboxid);
					}

					if (action == Action.DashAim && platform != null)
					{
						lastvinedir = -lastvinedir;
						platform.broken = true;
                        // The burn starts only once; its center is pos2.X when nextpos1.X is
                        // negative, otherwise pos1.X.
                        if (platform.vineburntime == 0)
                        {
                            if (platform.nextpos1.X < 0)
                                platform.vineburncenter = platform.pos2.X;
                            else
                                platform.vineburncenter = platform.pos1.X;
                            platform.vineburntime = 1;
                        }
					}
					CheckForTooManyVines();
					action = Action.Flinch;
					actiontimer = 0;
					orbregentime = 1200;
					if (version > 0)
						orbregenanimation = 1500;
				}
				return damageret;
			}
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
			{
			}
		}
		#endregion
    }
}
