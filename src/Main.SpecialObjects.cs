using System;
using Microsoft.Xna.Framework;

namespace kitty
{
	public partial class Main : Game
	{
		/// <summary>
		/// Special object kinds (SpecialTile.type), in the order of the editor's object list:
		/// Metal Blocks, Spikes, Barriers, Acid, Platforms, Enemy Portals.
		/// </summary>
		public enum SpecialType : int
		{
			MetalBlock,
			Spike,
			Barrier,
			Acid,
			Platform,
			Portal
		}

		/// <summary>
		/// Platform kinds (SpecialTile.platformtype) that the terrain generator names: 0 is a plain
		/// platform that stands like land.
		/// </summary>
		public enum UnstoodState : int
		{
			Land = 0
		}
	}
}
