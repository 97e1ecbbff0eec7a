/*
 * Skips death while this enemy is player-controlled, and keeps it at one hitpoint while a
 * GigaDengrahx is; despawning clears its flags, then updates.
 */
namespace kitty
{
public partial class Main
{
	public partial class FortressVirs : Enemy
	{
		public override void Death()
		{
			if (player.enemycontrolling == this)
			{
				return;
			}
			if (player.enemycontrolling != null && player.enemycontrolling is GigaDengrahx)
			{
				hitpoints = 1;
				return;
			}
			base.Death();
		}

		public override void DeSpawning()
		{
			spawning = false;
			dead = false;
			delete = false;
			Update();
		}
	};
};
}
