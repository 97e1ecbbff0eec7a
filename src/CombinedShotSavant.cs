/*
 * Decides what a combined savant shot does when it touches terrain or an enemy, choosing behaviour
 * from the typesb flags made from its weapon types. Collision runs in a fixed order: early exits,
 * terrain carving, the type 4 wall branch (which always returns), the scythe hit burst, the type 2
 * explosion, then bouncing or base handling, and finally closing the laser trail. NotCollision
 * clears inwallframes, so that counter measures only unbroken runs of wall contact.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
    //I usually don't do this, but the Main class is broken up into many files
    public partial class Main : Game
    {
        public partial class CombinedShotSavant : PlayerShot
        {
			public override void Collision(bool isenemy)
			{
				if (quickdelay > 0)
				{ return; }
				if (delete)
				{ return; }
                // Once an explosive piercing shot (types 4 and 2) has spent a frame inside
                // terrain, enemy contacts are ignored until NotCollision resets the counter.
                if (typesb[4] && typesb[2] && inwallframes > 0)
				{
					if (isenemy)
					{ return; }
				}
				bool normcannon = typesb[3] && !typesb[9] && !typesb[0] && !typesb[8];
				if (!isenemy)
				{
					if (normcannon)
					{
						Main.DestroyTerrainCircle(position, 20, 3, 2);
					}
				}
				// Type 4 shots pass through terrain: this branch always returns, so the explosion,
				// bounce and base handling below never apply to their wall contacts.
				if (typesb[4] && !isenemy)
                {
					if (typesb[2] && frame > 10)
                    {
						// The counter starts at 0, so after frame 10 the first wall frame
						// explodes, then every tenth consecutive one (counts 0, 10, 20).
						if (inwallframes % 10 == 0)
                        {
							if (Main.OnScreen(position, 10))
							{
								playedsound = true;
								Sound.Play("explode2", 0.5f, 1f, true, position);
								// The delay is saved here and written back after the explosion is
								// built, so building it leaves the player's fire delay as it was.
								int shotdelaytemp = player.shotdelay;
								ExplodeS explode = new ExplodeS();
								explode.blue = true;
								explode.size = 1f;
								explode.nosplit = true;
								explode.createWindow = false;
								explode.position = position;
								explode.nosound = true;
								explode.Init();
								explode.shotid = shotid;
								explode.originalshottypes = originalshottypes;
								explode.delay = 30;
								explode.speed = Vector2.Zero;
								explode.damage = damage;
								explode.noflash = true;
								player.shotdelay = shotdelaytemp;
							}
                        }
						inwallframes++;
					}
					if (typesb[8])
					{
						// collided allows only one split. The two children start with it set, so
						// they never split again. They leave at the travel angle plus and minus 45
						// degrees, or 135 with type 3 or 9.
						if (!collided && OnScreen(position))
						{
							collided = true;
							int realshotdelay = player.shotdelay;
							for (int c = -1; c <= 1; c += 2)
							{
								int angle = 45;
								if (typesb[3])
								{
									angle = 135;
								}
								if (typesb[9])
								{
									angle = 135;
								}
								CombinedShotSavant s = new CombinedShotSavant(originalshottypes, originalshottypes, position, AngleTo(Vector2.Zero, speed) + MathHelper.ToRadians(c * angle), true, 0, false);
								s.createWindow = false;
								s.Init();
								s.shotid = shotid;
								s.damage = damage;
								s.collided = true;
							}
							player.shotdelay = realshotdelay;
						}
					}
					return;
                }
				if (typesb[3]) //scythe check
                {
					if (typesb[7] && typesb[8])
					{
						if (isenemy)
                        {
							Sound.Play("scythe", 1f, 1f, true, position);
							Sound.Play("explode2", 0.5f, 0.8f + RandUnit() * 0.2f, true, position);

							Main.FreezeForFrames(1);
                            for (int i = 0; i < 10; i++)
                            {
                                Vector2 angle = Vector2.One;
                                while (DistanceSq(Vector2.Zero, angle) >= 1)
                                {
                                    angle = new Vector2(RandUnit(), RandUnit());
                                }
                                angle *= 4f;

								new ParticleCircleExplosion(position - angle * 40, i, 10, (float)rand.NextDouble() / 2 + 0.5f, Color.Black, Color.White);
								int speed = rand.Next(10, 30);
								for (int z = 0; z < 2; z++)
								{
									Color color;
									// == binds tighter than ^, so this is (i even) XOR (z is 0).
									// Each burst gets one white and one black particle, in swapped
									// order on odd bursts; for example, i=0 gives black then
									// white.
									if (i % 2 == 0 ^ z == 0)
									{
										color = Color.White;
									}
									else 
									{
										color = Color.Black;
                                    }
									Particle p = new Particle(position, angle, 13, 6 * (0.4f - z * 0.1f), 0f, color, color, 0, speed, 4);

									p.isHitEffect = true;
								}
							}
						}
					}
				}
				if (delete)
				{
					return;
				}
				if (typesb[2])
				{
					if (!typesb[5] || !typesb[9])
					{
						if (!playedsound)
						{
							Sound.Play("explode", 0.75f, RandUnit() * 0.3f, true, position);
							Sound.Play("explode2", 0.75f, 1f, true, position);
						}
						playedsound = true;
						int realshotdelay = player.shotdelay;
						ExplodeS explode = new ExplodeS();
						if (typesb[4])
						{
							explode.blue = true;
						}
						explode.size = 1f;
						explode.nosplit = true;
						explode.createWindow = false;
						explode.position = position;
						explode.Init();
						explode.shotid = shotid;
						explode.originalshottypes = originalshottypes;
						if (speed != Vector2.Zero)
						{
							explode.angle = AngleTo(Vector2.Zero, speed);
							explode.speed = AngleToVector(explode.angle) * 5;
						}
						else
						{
							explode.speed = Vector2.Zero;
						}
						explode.damage = damage;
						explode.noflash = true;
						explode.Collision(isenemy);
						// A type 8 shot that touches terrain survives to bounce; every other
						// explosive contact removes the shot.
						if (!typesb[8] || isenemy)
						{
							delete = true;
						}
						player.shotdelay = realshotdelay;
					}
				}
				if (typesb[8] && !isenemy)
				{
					// Pins the current trail segment's end at the bounce point and fades it over
					// 10 frames; SetLaser after Bounce then starts a fresh segment in the new
					// direction.
					if (trailparticle != null)
					{
						trailparticle.position2 = position;
						trailparticle.deletetime = 10;
                    }
					Bounce(1, true);
					if (trailparticle != null)
					{
						SetLaser();
                    } 
				}
				else if (!isenemy || !typesb[9])
				{
					base.Collision(isenemy);
				}
				// On removal the trail gets a last short segment pointing 10 pixels back against
				// the travel direction, three times as wide. The reference is then dropped, so
				// Delete leaves its 5-frame fade alone.
				if (delete && trailparticle != null)
				{
					trailparticle.deletetime = 10;
					SetLaser();
					if (trailparticle != null)
                    {
						trailparticle.position = position;
						trailparticle.position2 = position + AngleToVector(AngleTo(Vector2.Zero, speed)) * -10;
						trailparticle.laserwidth *= 3;
						trailparticle.deletetime = 5;
						trailparticle = null;
					}
				}
			}
			public override void NotCollision()
			{
				inwallframes = 0;
				base.NotCollision();
            }
			public override void Delete()
			{
				if (trailparticle != null)
				{
					trailparticle.deletetime = 2;
				}
			}
		}
	}
}
