/*
 * Plain data record for one ingredient: its identity, sprite path and count.
 */
using UnityEngine;

namespace solrezo.Items
{
    public class CraftItem
    {
        public string itemsType;
        public string itemName;
        public string spritePath;
        public int itemId;
        public int numbItem;
    }
}
