/*
 * Defines two nested data holders for Main. EnemySpawnInfo orders spawn entries by wave first and
 * then by name. EnemyQueue holds the settings and runtime links of one queued enemy, including
 * portal flags and references to other enemies.
 */
using System;
using Microsoft.Xna.Framework;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        private class EnemySpawnInfo : IComparable<EnemySpawnInfo>
        {
            public int num;
            public int subnum;
            public int wave;
            public string name;
            #region IComparable<EnemySpawnInfo> Members

            /// <summary>
            /// Returns the wave difference when waves differ, so wave 2 against wave 5 gives -3 and
            /// sorts first. Equal waves fall back to ordering by name. A null name throws here.
            /// </summary>
            int IComparable<EnemySpawnInfo>.CompareTo(EnemySpawnInfo other)
            {
                if (wave == other.wave)
                    return name.CompareTo(other.name);
                else
                    return wave - other.wave;
            }

            #endregion
        }

        public partial class EnemyQueue
        {
            /// <summary>
            /// Static, so one counter is shared by every EnemyQueue entry.
            /// </summary>
            public static int nextID;

            public int type;
            public int subtype = 0;
            public int version = 0;
            public Vector2 position;
            public int weapon;
            public int ammopercent;
            public int minimumx;
            public int target;
            public bool iskey = false;
            public bool invincible = false;
            public int miscoption = 0;
            public int upgradeoption = 0;
            public Enemy enemy;
            public int enemyID;
            public bool inPortal = false;
            public bool wasInPortal = false;
            public bool inDeletingPortal;
            public SpecialTile currentportal = null;
            public Enemy overrideenemy;
            public EnemyQueue konthetprotecting;
        }
    }
}
