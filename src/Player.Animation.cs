using System;
using Microsoft.Xna.Framework;

namespace kitty
{
	public partial class Main : Game
	{
		public partial class Player
		{
			/// <summary>
			/// Starts animation newanimation (a row of bokianimation for Boki, of savantanimation for
			/// Savant; -1 hides the player). Asking for the animation already playing keeps its
			/// progress unless restart is set. The shoot state is reset; callers that keep a kickback
			/// phase save and restore it around this call. For Boki the crouch state comes from the
			/// row's tinyhitbox column, and shooting rows move the hand to their muzzle offset.
			/// </summary>
			public void SetPlayerAnim(int newanimation, bool restart = false)
			{
				if (newanimation == animation && !restart)
				{
					return;
				}

				animation = newanimation;
				frame = 0;
				firstframe = 0;
				animspeed = 1;
				reverseanim = false;
				shootState = ShootState.None;

				if (animation < 0)
				{
					return;
				}

				if (this is Boki)
				{
					crouched = (int)bokianimation[animation, tinyhitbox];
					if (bokianimation[animation, shot] != 0)
					{
						handpos.X = (int)(bokianimation[animation, handx] + 8) * direction;
						handpos.Y = (int)bokianimation[animation, handy];
					}
				}
			}

			/// <summary>
			/// Called every frame once a stage is won. Boki strikes the pose of animation 66, which
			/// runs into its loop 67; while it plays, Boki.Update takes no input and lets the speed
			/// die down. The pose starts only on the ground and is not restarted once playing.
			/// </summary>
			public virtual void VictoryLoop()
			{
				victory = true;
				if (animation != 66 && animation != 67 && onground)
				{
					SetPlayerAnim(66);
				}
			}

			/// <summary>
			/// Runs each frame while the player is dead, from KillPlayer on. The body is thrown along
			/// deathspeed and falls until it rests on terrain, while deathanimationpercent rises to 1
			/// over 60 frames; the drawing code sinks the sprite and fades the grey flash with it.
			/// </summary>
			public void PlayDeathAnimation()
			{
				if (deathanimationpercent < 1)
				{
					deathanimationpercent += 1f / 60;
					if (deathanimationpercent > 1)
					{
						deathanimationpercent = 1;
					}
				}

				deathspeed.X *= 0.95f;
				deathspeed.Y += 0.3f;
				if (TerrainCheckCamera(position + new Vector2(deathspeed.X, 0)))
				{
					deathspeed.X = 0;
				}
				if (TerrainCheckCamera(position + new Vector2(0, deathspeed.Y)))
				{
					deathspeed.Y = 0;
				}
				position = Loop(position + deathspeed);
			}
		}
	}
}
