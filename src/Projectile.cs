namespace kitty
{
    /// <summary>
    /// Names for the weapon ids that WeaponGrid keeps statistics for (kills1 and uses1 hold ids
    /// 0 to 29).
    /// </summary>
    public static class Projectile
    {
        public enum Type
        {
            WaveShot = 1,
            FireShot = 5,
            ClusterMissleBull = 9,
            Gear = 10,
            Whip1 = 11,
            Mirror = 12,
            Bunny = 13,
            Gris = 14,
            Fish = 15,
            Gamma = 16,
            Astral = 18,
            Beam = 18,
            Supernova = 20,
            Typhoon = 21,
            Harvest = 23,
            Whip2 = 24,
            Forbidden = 26,
            LostVestige = 27,
            LostVestigeA = 28
        }
    }
}
