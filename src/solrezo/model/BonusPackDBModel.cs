/*
 * A SQLite4Unity3d row type for bonus pack state, keyed by id, with open time and open count.
 */
using SQLite4Unity3d;
using UnityEngine;
namespace solrezo.model
{
    [SelectionBase]
    public class BonusPackDBModel
    {
        [PrimaryKey, Unique]
        public int id { get; set; }
        public string packName { get; set; }
        public string timeOpen { get; set; }
        public int numbOpen { get; set; }
        public string packOpen { get; set; }
    }
}
