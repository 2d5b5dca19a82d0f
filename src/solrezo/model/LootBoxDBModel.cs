using SQLite4Unity3d;
using UnityEngine;
namespace solrezo.model
{
    [SelectionBase]
    public class LootBoxDBModel
    {
        /// <summary>
        /// One row per id; each row holds the purchase counts for all four box difficulties
        /// together.
        /// </summary>
        [PrimaryKey, Unique]
        public int id { get; set; }
        
        /// <summary>
        /// Counts start at 0 for a new row, since int properties default to 0.
        /// </summary>
        public int numbOpen { get; set; } // number purchase easy box
        public int numbMediumOpen { get; set; } // number purchase medium box
        public int numbHardOpen { get; set; } // number purchase hard box
        public int numbSuperHardOpen { get; set; } // number purchase super hard box

    }
}
