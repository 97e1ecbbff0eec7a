namespace kitty
{
	public partial class Main
	{
		/// <summary>
		/// The editor's feature kinds, in the order of the Features menu rows 1 to 6; featuretype
		/// holds one of them.
		/// </summary>
		public enum Feature { MetalBlock, Spike, Barrier, Lava, Platform, ShadowTiles }
	}
}
