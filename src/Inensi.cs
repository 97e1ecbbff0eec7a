using System;
using Microsoft.Xna.Framework;

namespace kitty
{
	public partial class Main : Game
	{
		public partial class Inensi : Enemy
		{
			/// <summary>
			/// The flyer's buzz loop: the pitch eases toward soundpitchtarget by 1/smoothing of the
			/// gap each frame, and volume and pan follow the flyer's place on the screen.
			/// </summary>
			void UpdateSoundThings(float smoothing)
			{
				soundpitch += (soundpitchtarget - soundpitch) / smoothing;
				if (sound == null)
					return;
				sound.Pitch = MathHelper.Clamp(soundpitch, -1f, 1f);
				sound.Volume = Sound.soundvolume * Sound.GetVolumeMult(position);
				sound.Pan = Sound.GetPan(position);
			}
		}
	}
}
