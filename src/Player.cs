namespace kitty
{
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Audio;
	using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.GamerServices;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input;
	using Microsoft.Xna.Framework.Media;

	using ICSharpCode.SharpZipLib.BZip2;

	public partial class Main : Microsoft.Xna.Framework.Game
	{
		public partial class Player
		{
			public static bool noColorLayer = false;

			public enum DPad
			{
				N = 0,
				U = 1,
				UR = 2,
				R = 3,
				DR = 4,
				D = 5,
			}
			public enum ShootState
			{
				Prep = 0,
				BigKickback = 1,
				SmallKickback = 2,
				Wait = 3,
				None = 4,
			}

			public bool WasInput(DPad[] buttons)
			{
				for (int i = 0; i < buttons.Length; i++)
				{
					// Compares against the tail of the dpads history, so the newest inputs must
					// match the end of the pattern. A pattern longer than the history would index
					// below zero.
					if (dpads[dpads.Length - buttons.Length + i] != buttons[i])
						return false;
				}
				return true;
			}

			public static float[,] bokianimation = new float[,]
		{
			//Starting point  stand walk jump next speed shot
			{1f, 20, 20, -1, 0.33333334f, 0, 0, 0, 0, 0, 0}, //0 standing
			{21, 20, 20, -1, 0.5f, 0, 0, 0, 0, 0, 0}, //1 walking frames 
			{41, 8, 8, -1, 0.5f, 0, 0, 0, 0, 0, 0}, //2 run start
			{49, 21, 1, 17, 0.5f, 0, 0, 0, 0, 0, 0}, //3 run shoot
			{70, 6, 1, 17, 0.33333334f, 0, 0, 0, 0, 0, 0}, //4 jump frames
			{71, 4, 0, 64, 0.33333334f, 0, 0, 0, 0, 0, 0}, //5 run back shoot
			{76, 10, 0, 7, 0.5f, 0, 1, 0, 0, 0, 0}, //6 stand shoot
			{87, 19, 19, -1, 0.33333334f, 0, 1, 0, 0, 0, 0}, //7 hang forward

			{106, 18, 0, 64, 0.5f, 1, 0, 5, 15, 18, -40}, //8 normal cannon
			{124, 18, 0, 64, 0.5f, 1, 0, 5, 15, 12, -54},
			{142, 18, 0, 42, 0.5f, 1, 0, 5, 15, 9, -61},
			{250, 18, 0, 7, 0.5f, 1, 1, 5, 15, 27, -22},
			{160, 18, 0, 17, 0.5f, 2, 0, 5, 15, 23, -40}, //12 bazooka cannon
			{178, 18, 0, 17, 0.5f, 2, 0, 5, 15, 14, -56},
			{196, 18, 0, 17, 0.5f, 2, 0, 5, 15, 7, -61},
			{214, 18, 0, 17, 0.5f, 2, 0, 5, 15, 20, -26},
			{232, 18, 0, 17, 0.5f, 2, 0, 5, 15, 9, -15},
		
			{634, 8, 8, -1, 0.5f, 0, 0, 0, 0, 0, 0}, //17

			{268, 7, 0, 1, 0.5f, 0, 0, 0, 0, 0, 0}, //18 lookup tilt
			{280, 3, 0, 1, 0.25f, 0, 0, 0, 0, 0, 0}, //19 drop-kick
			{283, 30, 0, 64, 0.6666667f, 3, 0, 0, 8, 47, -34}, //20 sabers
			{375, 15, 0, 7, 0.5f, 3, 1, 0, 5, 6, -85}, //21
			{406, 12, 12, -1, 1f, 4, 2, 0, 0, 1, 15}, //22 recoil
			{595, 1, 1, -1, 1f, 0, 0, 0, 0, 0, 0}, //23

			{344, 31, 0, 64, 0.6666667f, 3, 0, 0, 9, 39, -51}, //24 WS cannon
			{313, 31, 0, 64, 0.6666667f, 3, 0, 0, 9, 43, -12}, //25 W cannon
			{391, 15, 0, 17, 0.5f, 3, 0, 0, 4, 6, -85}, //26 WS bazooka
			{420, 10, 0, 7, 0.5f, 3, 0, 0, 0, 0, 0}, //27 WS cross-up
			{430, 10, 0, 7, 0.5f, 3, 0, 0, 0, 0, 0}, //28 W down-cross
			{459, 20, 0, 17, 0.6666667f, 3, 0, 0, 8, 47, -34}, //29 WS sabers

			{440, 3, 0, 31, 0.5f, 0, 0, 0, 0, 0, 0}, //30 dodge (1st)
			{443, 4, 4, -1, 0.5f, 0, 0, 0, 0, 0, 0}, //31 dodge (2nd)
			{447, 8, 0, 33, 0.5f, 0, 0, 0, 0, 0, 0}, //32 dodge (3rd)
			{455, 4, 4, -1, 0.5f, 0, 0, 0, 0, 0, 0}, //33 dodge (4th)

			{480, 1, 0, 35, 0.5f, 5, 0, 0, 0, 0, 0}, //34 drill (1st)
			{481, 8, 0, 64, 0.5f, 5, 0, 0, 0, 0, 0}, //35 drill (2nd)
			{489, 10, 0, 64, 0.5f, 5, 0, 0, 0, 0, 0}, //36 drill (3rd)
			{499, 12, 0, 35, 0.5f, 5, 0, 0, 0, 0, 0}, //37 drill (4th)
		
			{49, 6, 0, 39, 1f, 0, 0, 0, 0, 0, 0}, //38 downward diag lookup
			{519, 13, 20, -1, 1f, 0, 0, 0, 0, 0, 0}, //39 free fall
			{49, 20, 1, 17, 1f, 0, 0, 0, 0, 0, 0}, //40 double jump
		
			{532, 5, 0, 42, 0.5f, 0, 0, 0, 0, 0, 0}, //41 crouch
			{537, 20, 20, -1, 0.33333334f, 0, 0, 0, 0, 0, 0}, //42 crouch loop
			{557, 5, 0, 0, 0.5f, 0, 0, 0, 0, 0, 0}, //43 crouch end
		
			{564, 29, 0, 7, 1f, 0, 1, 0, 0, 0, 0}, //44 stand shoot up diag (3rd)
		
			{596, 8, 8, -1, 0.5f, 0, 0, 0, 0, 0, 0}, //45 reaching animation part 1
			{604, 10, 0, 7, 1f, 0, 1, 0, 0, 0, 0}, //46 reaching animation part 2
		
			{614, 20, 20, -1, 0.33333334f, 0, 0, 0, 0, 0, 0}, //47 item dash
		
			{642, 6, 0, 2, 1f, 0, 0, 0, 0, 0, 0}, //48 super run-and-gun
			{648, 40, 0, 50, 0.5f, 0, 0, 0, 0, 0, 0}, //49 hold item over head animation
			{688, 10, 10, -1, 0.25f, 0, 0, 0, 0, 0, 0}, //50 looking up bobbing animation
		
			{698, 7, 1, -1, 0.33333334f, 0, 0, 0, 0, 0, 0}, //51 stand wait
			{705, 13, 1, -1, 0.33333334f, 0, 0, 0, 0, 0, 0}, //52 stand start
			{718, 16, 16, -1, 0.33333334f, 0, 0, 0, 0, 0, 0}, //53 prehang
			{735, 3, 0, 64, 0.33333334f, 0, 0, 0, 0, 0, 0}, //54 hanging
			{276, 4, 4, -1, 0.33333334f, 0, 0, 0, 0, 0, 0}, //55 stunned
			{738, 4, 0, 64, 0.33333334f, 0, 0, 0, 0, 0, 0}, //56 stunned rolling
			{272, 4, 0, 1, 0.5f, 0, 0, 0, 0, 0, 0}, //57 looking up
			{646, 3, 0, 2, 0.5f, 0, 0, 0, 0, 0, 0}, //58 crouch looking up
			{742, 1, 0, -1, 0.5f, 0, 0, 0, 0, 0, 0}, //59 hurt
			{743, 9, 0, 61, 0.5f, 0, 0, 0, 0, 0, 0}, //60 super run-and-gun, shoot
			{668, 20, 0, 62, 0.5f, 0, 0, 0, 0, 0, 0}, //61 drop-kick shoot
			{688, 10, 10, -1, 0.25f, 0, 0, 0, 0, 0, 0}, //62 looking up bobbing animation

			{752, 18, 0, 7, 0.5f, 1, 1, 5, 15, 22, -8}, //63 straight-up air shot
			{770, 20, 20, -1, 0.33333334f, 0, 0, 0, 0, 0, 0}, //64 fall with muzzle flash

			{791, 10, 0, 64, 0.5f, 0, 0, 0, 0, 0, 0}, //65 launch (hitbox until frame 4)
			{801, 20, 0, 67, 0.5f, 0, 0, 0, 0, 0, 0}, //66 launch back
			{821, 10, 10, -1, 0.25f, 0, 0, 0, 0, 0, 0}, //67 launch back end
			{831, 21, 0, 69, 0.2f, 0, 0, 0, 0, 0, 0}, //68 short hop (jump frames on 20)
			{852, 1, 0, 70, 0.25f, 0, 0, 0, 0, 0, 0}, //69 standing eye squint 1
			{853, 1, 1, -1, 0.25f, 0, 0, 0, 0, 0, 0}, //70 unused
			{853, 8, 0, 0, 0.25f, 0, 0, 0, 0, 0, 0}, //71 swing
			{861, 20, 20, -1, 0.33333334f, 0, 0, 0, 0, 0, 0}, //72 stand fast exhausted
			{881, 4, 0, 74, 0.25f, 0, 0, 0, 0, 0, 0}, //73 swing fast
			{885, 20, 20, -1, 0.33333334f, 0, 0, 0, 0, 0, 0}, //74 back run fast
			{905, 20, 0, 74, 0.33333334f, 0, 0, 0, 0, 0, 0}, //75 back run fast casual
			{925, 5, 0, 17, 0.25f, 0, 0, 0, 0, 0, 0}, //76 burst

			{313, 26, 0, 6, 0.6666667f, 3, 1, 0, 9, 30, -10}, //77 up cannon

			{283, 4, 0, 21, 0.5f, 3, 1, 0, 5, 10, -80}, //78 up saber first frame

			{931, 9, 0, 7, 0.5f, 0, 1, 0, 0, 0, 0}, //79 up shoot end

			{942, 5, 0, 81, 0.33333334f, 0, 0, 0, 0, 0, 0}, //80
			{942, 5, 0, 82, 0.33333334f, 0, 0, 0, 0, 0, 0}, //81
			{942, 7, 0, 64, 0.33333334f, 0, 0, 0, 0, 0, 0}, //82

			{950, 8, 8, -1, 0.33333334f, 0, 0, 0, 0, 0, 0}, //83
			{958, 2, 2, -1, 0.33333334f, 0, 0, 0, 0, 0, 0}, //84

			{959, 4, 0, 86, 0.2f, 0, 0, 0, 0, 0, 0}, //85
			{963, 8, 8, -1, 0.33333334f, 0, 0, 0, 0, 0, 0}, //86
			{971, 4, 0, 88, 0.2f, 0, 0, 0, 0, 0, 0}, //87
			{975, 8, 8, -1, 0.33333334f, 0, 0, 0, 0, 0, 0}, //88

			{984, 7, 0, 1, 0.5f, 0, 0, 0, 0, 0, 0}, //89
			{992, 13, 0, 7, 0.5f, 0, 0, 0, 0, 0, 0} //90
		};

			public static int start = 0;
			public static int length = 1;
			public static int loop = 2;
			/// <summary>
			/// This column of bokianimation is also where the Savant table keeps "next".
			/// </summary>
			public static int next = 3; //-1 if you want to end the animation loop
			public static int speed = 4;
			public static int shot = 5;
			/// <summary>
			/// The meanings at 5 and 6 differ from the code. HandleShots reads "shot" values 1 and
			/// 2 as cannon animations and 3 and 4 as frozen attack animations, and column 6 is read
			/// as a tinyhitbox flag.
			/// </summary>
			public static int tinyhitbox = 6; //applies to next animation
			public static int doubleloop = 7; //restart at 'start' after 'doubleloop' amount
			public static int loopthreshold = 8; //percent into animation loop for next animation

			/// <summary>
			/// Columns 8 to 10 overlap loopthreshold. For shot rows, column 8 is the kick frame and
			/// columns 9 and 10 are the muzzle offset used for handpos.
			/// </summary>
			public static int kickframe = 8;
			public static int handx = 9;
			public static int handy = 10;



			/// <summary>
			/// The columns are start, length, next and speed. This table has only four columns, so
			/// the Boki column indices "shot" and above must never be used on it.
			/// </summary>
			public static float[,] savantanimation = new float[,]
		{
			//Starting point  stand walk next speed
			{1, 1, 0, 0.05f}, //0 standing
			{1, 15, 2, 0.33333334f}, //1 accelerate
			{16, 20, 2, 0.33333334f}, //walk
			{36, 5, 4, 0.33333334f}, //decelerate 3
			{41, 10, 4, 0.2f}, //crouch
			{51, 7, 2, 0.33333334f}, //stop big
			{58, 9, 7, 0.5f}, //slide 6
			{67, 1, 8, 0.05f}, //jump
			{67, 7, 9, 0.33333334f}, //fall start 8
			{73, 1, 9, 0.05f}, //fall 
			{74, 5, 11, 0.2f}, //turn (fall side) 10
			{78, 1, 11, 0.25f}, //turn end
			{81, 1, 12, 0.25f}, //slash start 12
			{81, 5, 11, 0.25f}, //slash flip
			{85, 6, 15, 0.16666667f}, //flip splash start 14
			{90, 1, 15, 0.25f}, //flip splash
			{90, 5, 2, 0.16666667f}, //kick
			{95, 12, 2, 0.33333334f}, //kneecap
			{107, 12, 2, 0.33333334f}, //flip
			{120, 7, 19, 0.5f}, //standing somersault (19)
			{127, 8, 5, 0.33333334f}, //intro
			{136, 4, 2, 0.25f}, //shoot
			{140, 7, 2, 0.33333334f}, //shoot loop
			{146, 4, 24, 0.33333334f}, //beginning of crouch
			{150, 10, 24, 0.2f}, //crouch loop (24)
			{160, 4, 2, 0.33333334f}, //end of crouch
			{165, 17, 27, 0.25f}, //pyroclasm precancel 26
			{181, 1, 27, 1f}, //precancel frame
			{182, 3, 27, 0.16666667f}, //cancel
			{184, 11, 2, 0.25f}, //fast run 29
			{196, 4, 2, 0.33333334f}, //skid (after fast cut)
			{201, 4, 32, 0.16666667f}, //ground smash ready (after dolphin) 31
			{205, 1, 32, 0.25f}, //ground smash freeze
			{205, 6, 34, 0.2f}, //ground smash
			{210, 1, 34, 0.25f}, //ground smash land anim
			{211, 4, 36, 0.25f}, //dolphin kick
			{215, 1, 36, 0.25f}, //dolphin kick land 36
			{216, 10, 37, 0.2f}, //shootdown 
			{225, 6, 39, 0.33333334f}, //jump-spin-aerial-slash anim
			{226, 5, 37, 0.2f} //shootdown run (39)
		};

			/// <summary>
			/// Boxes are relative to the feet: the top-left is at negative y and the height reaches
			/// up to the origin.
			/// </summary>
			public static Rectangle wallhitbox = new Rectangle(-16, -63, 32, 63);
			public static Rectangle floorhitbox = new Rectangle(-15, -63, 30, 63);
			/// <summary>
			/// Pixels taken off the top of the wall and floor boxes while crouching.
			/// </summary>
			public static int crouchhitboxshorten = 20;

			public static Rectangle damagehitbox = new Rectangle(-12, -62, 24, 45);
			public static Rectangle damagehitboxcrouched = new Rectangle(-10, -42, 20, 25);
			public static Rectangle damagehitboxdive = new Rectangle(-12, -62, 24, 30);

			public float[] astralpower = new float[5];
			public float[] astraldrillpower = new float[5];
			public int[] astraldisableframe = new int[5];
			public bool[] astralupgradedthisframe = new bool[5];

			public Vector2 endlesscameraoverride;

			public void ResetLastPlayerShotTime()
			{
				for (int i = 0; i < lastshotpress.Length; i++)
					lastshotpress[i] = 0;
			}

			public void PlayerGraphicsHandling()
			{
				if (animation < 0)
					return;
				if (this is Savant) //the sword trails on the sides of this character, as he rolls around in thin air, after his attack
					angledraw = MathHelper.Clamp(xmomentum * xspeed * -0.05f, -0.7f, 0.7f);
			
				if (!onground || this is Boki)
				{
					//rotate the character diagonabout aerially to suit movement more

					float target;

					// Overwritten on the next line; only the clamped yspeed value is used.
					target = 1;

					// Maps yspeed 0 to -1 and yspeed 10 or more to +1. Only the negative half
					// (yspeed below 5) tilts the sprite, by up to 0.15 rad per update, with
					// xspeed*4 clamped to +-15.
					target = MathHelper.Clamp((yspeed / 5) - 1, -1, 1);

					if (target < 0)
					{
						target *= 4;
						angledraw += MathHelper.Clamp((xspeed * target), -15, 15) * .01f;
					}
				}

				// For Savant this halves the tilt every update, so the tilt decays back to zero
				// once the input stops adding to it.
				if (this is Savant)
					angledraw /= 2;
				else if (this is Boki && animation == 22) //drill kick
				{
					((Boki)this).SetDrillKickAngle();
				}
				else
				{
					float jump_factor = 0;
					if (animation == 2) //jump rising
						jump_factor = 1;
					else if (animation == 4) //jump falling
					{
						// The falling tilt fades out over the first five frames of animation 4.
						jump_factor = 1 - MathHelper.Clamp((int)frame / 5f, 0, 1);
					}

					// Full tilt only while nearly still. xspeed 0 gives 1, xspeed 1.5 gives 0.5,
					// and 3 or more gives 0.
					float run_factor = 1 - MathHelper.Clamp(xspeed / 3, 0, 1);

					angledraw = run_factor * jump_factor * .15f;
				}

				// Stunned or dead players are always drawn upright, overriding every tilt computed
				// above.
				if (stunframes > 0 || !alive)
					angledraw = 0;

				drawbelowenemies = false;

				// Advances by 1/60 per update and wraps at 16, so it counts seconds at 60 updates
				// per second.
				invincanim += (float)(1.0 / 60.0);
				invincanim %= 16;


				int g; //frames created because of animation handling with speed

				if (this is Boki)
				{
					//system for Boki
					if (bokianimation[animation, shot] == 1 || bokianimation[animation, shot] == 2) //shooting animations
					{
						// Shooting animations are played at half rate, with the shared windup
						// frames taken off. During kickback, a negative lengthframe falls back to
						// shootFrame, so the pose keeps the frame reached when the shot was fired.
						int lengthframe = (int)(frame / 2f) - Boki.numwindupframes;
						int lengthframe2 = (int)(shootFrame / 2f) - Boki.numwindupframes;
						if (shootState == ShootState.Prep)
							g = (int)bokianimation[animation, start] + lengthframe + Boki.numwindupframes;
						else if (shootState == ShootState.BigKickback || shootState == ShootState.SmallKickback)
						{
							// The -1 in both kickback branches matches the one-based "start"
							// column, as in the non-shooting case.
							if (lengthframe < 0)
								g = (int)bokianimation[animation, start] + lengthframe2 + Boki.numwindupframes - 1;
							else
								g = (int)bokianimation[animation, start] + lengthframe + Boki.numwindupframes - 1;
						}
						else
							g = 0;
					}
					else
						g = (int)bokianimation[animation, start] + (int)frame - 1;
				}
				else
				{
					g = (int)savantanimation[animation, start] + (int)frame - 1;
				}

				// g is zero-based here, because the "start" column in the tables is one-based and
				// "frame" is added with a -1.
				page = g / 80;
				g %= 80;
				// Sprite sheets are 10 columns by 8 rows of 96x128 cells, 80 frames per page.
				// Example: g = 250 gives page 3, cell 10, so column 0, row 1, at pixel (0, 128).
				graphic = new Rectangle((g % 10) * 96, (g / 10) * 128, 96, 128);
			}

			public void ApplyRainbow(ref Color color, ref Color target)
			{
				// Each call moves every channel one step toward target. When all three already
				// match, a new random target is picked at full value, so colours drift endlessly.
				int rgbDone = 0;
				if (color.R < target.R)
					color.R += 1;
				else if (color.R > target.R)
					color.R -= 1;
				else
					rgbDone += 1;

				if (color.G < target.G)
					color.G += 1;
				else if (color.G > target.G)
					color.G -= 1;
				else
					rgbDone += 1;

				if (color.B < target.B)
					color.B += 1;
				else if (color.B > target.B)
					color.B -= 1;
				else
					rgbDone += 1;

				if (rgbDone == 3)
					target = HSV((float)rand.NextDouble(), (float)rand.NextDouble(), 1, 1);
			}

			public void PlayTerrainSound(byte terraintype)
			{
				// Leaf rustle only happens on ground whose platform type is 1 or 3. Any non-ground
				// terrain clears lastplatform.
				if (terraintype == 0 && lastplatform != null) //ground
				{
					if (lastplatform.platformtype == 1 || lastplatform.platformtype == 3)
						Sound.Play("leaf", .4f, RandUnit() * .1f, true, position);
				}
				else
					lastplatform = null;

				// The branches are checked in order. Inside the Noise foreground every type 2 or
				// higher uses the laser sound, so glass and clang are never reached there.
				if (terraintype >= 2 && bg.fgtype == ForegroundType.Noise) //metal but within datavirus
					Sound.Play("shortlaser2", .15f, 1, true, position);
				else if (terraintype > 2 || (terraintype == 2 && (bg.fgtype == ForegroundType.Cave || bg.fgtype == ForegroundType.CaveDark))) //special tile or wood in a cave
					Sound.Play("glass", .2f, 1, true, position);
				else if (terraintype == 2 && !inDatabase && bg.fgtype != ForegroundType.Brick) //metal not within database
					Sound.Play("clang", .1f, 1, true, position);
			}

			public bool CanSwitch()
			{
				if (player.enemycontrolling != null)
					return false;
				return !(CutsceneMaster is ArikanD || (CutsceneMaster is Aekros && (CutsceneMaster as Aekros).secondform)) &&
					!Cheats.Active(Cheat.Jump);
			}

			public void SwitchWeapon(int newweapon)
			{
				// Captured before currentweapon changes, so the change animation only runs when
				// the slot holds a different weapon id, not merely a different slot.
				int previousweapon = weapon[currentweapon];

				currentweapon = newweapon;

				weapondisplaytime = 120;
				ammodisplaytime = 120;
				ammodisplaycomboshot = false;

				//start weapon change animation
				if (weapon[currentweapon] != previousweapon)
					weaponchangepercent = 1;
			}

			/// <summary>
			/// Returns the animation offset from row 8 of bokianimation; a negative value means no
			/// animation change. The base version never starts an animation.
			/// </summary>
			public virtual int SetUpPlayerShot(int directionpressed, int slot)
			{
				return 0;
			}

			public float HandleShots(int directionpressed, float oldxspeed, int shotpressdelay)
			{
				if (!control || victory)
					return 0;

				// Slot 3 is the pickup slot used when no weapon slot was chosen.
				if (input.pickupauto != Input.PickupAuto.None) //automatically pick up all mod or item drops in the air
					item.PickUpItems(3, false, input.AutoSwitch(), (input.pickupauto == Input.PickupAuto.ItemsOnly) ? true : false);

				if (shotdelay < 1 && player is Boki)
				{
					// For frozen attack animations (shot 3 or 4), the shot timer is held at 1
					// while lockedframes lasts, so no new shot starts mid-attack.
					if (bokianimation[animation, shot] == 3 || bokianimation[animation, shot] == 4)
					{
						//animation frozen, stay shooting
						if (lockedframes > 0) //only shoot if in attack animation
							shotdelay = 1;
					}
				}

				bool pickedup = false;
				// Scheme 0 has one button per slot 0 to 3, and only the first button handled in a
				// frame acts. Only slots 0 to 2 can pick up items, and never while up is held.
				if (input.controlscheme == 0)
				{
					bool doneshooting = false;
					for (int i = 0; i < 4; i++)
					{
						if (!doneshooting)
						{
							//Check for item pickup
							pickedup = false;
							if (i < 3)
							{
								if ((input.pickuptype == Input.PickupType.DShoot && input.Down() == input.hold) ||
									input.pickuptype == Input.PickupType.Shoot)
								{
									if (input.Shot(i) == input.push && input.Up() != input.hold)
									{
										if (currentweapon != i)
										{
											if (weapon[currentweapon] != weapon[i])
											{
												//start weapon change animation
												weaponchangepercent = 1;
											}
										}

										currentweapon = i;
										pickedup = item.PickUpItems(i, true, input.AutoSwitch(), false);
										// A press used for pickup sets norapidfire, so holding the
										// button afterward does not also fire.
										norapidfire = pickedup;
										doneshooting = true;
									}
								}
							}

							if (!pickedup && input.Shot(i) == input.push)
							{
								//check for reserve, then current shot
								lastshotpress[i] = shotpressdelay;
								norapidfire = false;

								if (player is Savant)
									((Savant)player).CalculateShootAngle(directionpressed, true);
							}

							if (shotdelay <= 0 && !pickedup)
							{
								if (input.Shot(i) == input.hold || lastshotpress[i] > 0)
								{
									if (!norapidfire)
									{

										int previousdir = direction;
										if (directionpressed != 0)
											direction = directionpressed;

										if (direction != previousdir)
											handpos.X = -handpos.X;

										int starter = SetUpPlayerShot(directionpressed, i);
										if (starter >= 0 && this is Boki)
										{
											//change anim
											if (starter == 0 && Cheats.Active(Cheat.RunShoot)) //cheat
											{
												lockedframes = 0;

												// With the run-shoot cheat, the shooting pose only
												// replaces the animation when nearly still.
												// Otherwise only the hand position moves, so running
												// goes on.
												if (xspeed < .5f)
												{
													//new animation
													SetPlayerAnim(starter + 8, true);
												}
												handpos.X = (int)(bokianimation[starter + 8, handx] + 8) * direction;
												handpos.Y = (int)bokianimation[starter + 8, handy];
											}
											else
											{
												// SetPlayerAnim resets shootState; the state is
												// restored so the current kickback phase is kept.
												var shootstate = shootState;
												SetPlayerAnim(starter + 8, true);
												shootState = shootstate;
											}

											if (directionpressed != direction && directionpressed != 0)
											{
												direction = directionpressed;

												// Reversing both the current and the returned old
												// speed keeps momentum relative to the new facing.
												xspeed = -xspeed;

												oldxspeed = -oldxspeed;
											}
										}

										doneshooting = true;
									}
								}
							}
						}
					}
				}
				else
				{
					// The other scheme uses lastshotpress slots 3 (super) and 4 (current weapon),
					// so lastshotpress must have at least 5 entries.
					if (input.ShotSuper() == input.push || input.ShotCurrent() == input.push)
						norapidfire = false;

					if ((input.pickuptype == Input.PickupType.DShoot && input.Down() == input.hold) ||
						input.pickuptype == Input.PickupType.Shoot)
					{
						if (input.ShotCurrent() == input.push)
						{
							pickedup = item.PickUpItems(3, true, input.AutoSwitch(), false);
							norapidfire = pickedup;
						}
					}

					if (input.ShotSuper() == input.push)
					{
						//check for reserve, then current shot
						lastshotpress[3] = shotpressdelay;

						if (player is Savant)
							((Savant)player).CalculateShootAngle(directionpressed, true);
					}
					if (input.ShotCurrent() == input.push)
					{
						//check for reserve, then current shot
						lastshotpress[4] = shotpressdelay;

						if (player is Savant)
							if (!pickedup)
								((Savant)player).CalculateShootAngle(directionpressed, true);
					}

					bool supershot = false;
					if (shotdelay <= 0)
					{
						if (input.ShotSuper() == input.hold || lastshotpress[3] > 0)
						{
							//super shot
							supershot = true;
							int previousdir = direction;
							if (directionpressed != 0)
								direction = directionpressed;

							if (direction != previousdir)
								handpos.X = -handpos.X;

							int starter = SetUpPlayerShot(directionpressed, 4);
							if (starter >= 0 && this is Boki)
							{
								//change anim
								if (starter == 0 && Cheats.Active(Cheat.RunShoot)) //cheat
								{
									lockedframes = 0;

									if (xspeed < .5f)
									{
										//new animation
										SetPlayerAnim(starter + 8, true);
									}
									handpos.X = (int)(bokianimation[starter + 8, handx] + 8) * direction;
									handpos.Y = (int)bokianimation[starter + 8, handy];
								}
								else
								{
									var shootstate = shootState;
									SetPlayerAnim(starter + 8, true);
									shootState = shootstate;
								}

								if (directionpressed != direction && directionpressed != 0)
								{
									direction = directionpressed;

									xspeed = -xspeed;

									oldxspeed = -oldxspeed;
								}
							}
						}
					}

					// A super shot in the same update blocks the normal shot.
					if (!supershot && shotdelay <= 0 && !pickedup)
					{
						if (input.ShotCurrent() == input.hold || lastshotpress[4] > 0)
						{
							if (!norapidfire)
							{
								int previousdir = direction;
								if (directionpressed != 0)
									direction = directionpressed;

								if (direction != previousdir)
								{
									handpos.X = -handpos.X;
									// Unlike the super-shot path, this path negates xspeed on the
									// turn itself and may negate it again below.
									xspeed = -xspeed;
								}

								int starter = SetUpPlayerShot(directionpressed, currentweapon);
								if (starter >= 0 && this is Boki)
								{
									//change anim
									if (starter == 0 && Cheats.Active(Cheat.RunShoot)) //cheat
									{
										lockedframes = 0;

										if (xspeed < .5f)
										{
											//new animation
											SetPlayerAnim(starter + 8, true);
										}
										handpos.X = (int)(bokianimation[starter + 8, handx] + 8) * direction;
										handpos.Y = (int)bokianimation[starter + 8, handy];
									}
									else
									{
										var shootstate = shootState;
										SetPlayerAnim(starter + 8, true);
										shootState = shootstate;
									}

									if (directionpressed != direction && directionpressed != 0)
									{
										direction = directionpressed;

										xspeed = -xspeed;

										oldxspeed = -oldxspeed;
									}
								}

							}
						}
					}
				}
				


				if (Cheats.Active(Cheat.InfAmmo))
				{
					// Only slots holding a weapon (id above -1) are refilled.
					for (int i = 0; i < 3; i++)
					{
						if (this.weapon[i] > -1)
							ammo[i] = maxammo;
					}
				}
			
				// A pickup clears every buffered press, so it is never followed by a delayed shot.
				if (pickedup)
					ResetLastPlayerShotTime();

				for (int i = 0; i < lastshotpress.Length; i++)
				{
					if (lastshotpress[i] > 0)
						lastshotpress[i]--;
				}

				// The caller gets oldxspeed back, negated if the shot turned the player around.
				return oldxspeed;
			}

			public virtual void OnShot(bool pressedonly) { }
		}

		public partial class Boki : Player
		{
			private int dropkicktime;
			private int dropkicktotaltime;
			public int drillkickdelay;
			private bool bufferedjump;
			private bool buffereddown;
			private bool buffereddodge;
			private int buffertime;

		}
	}
}
