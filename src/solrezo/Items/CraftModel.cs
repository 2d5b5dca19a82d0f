/*
 * Data records for crafting. CraftModel describes a recipe with its ingredient list and counters,
 * and ItemShortModel is a light summary of an item that carries one CraftItem and can be refilled
 * from a full ItemModel. ItemEndGameRewardUI writes the saved recipe count into numbCraft.
 */
using System.Collections.Generic;
using solrezo.DataManager;
using UnityEngine;
using UnityEngine.Serialization;


namespace solrezo.Items
{
    [SelectionBase]
    public class CraftModel
    {
        public string name;
        public string description;
        public int craftId=0;
        private int numbCraftItem = 0;
        public Texture2D sprite;
        public string spritePath;
        
        private int prevCraftItems = 0;

        public bool isHave = false;
        public int itemID;
        public int coinCraft;
        public int numbCraft;
        public GameItemsType gameItemType;

        public List<CraftItem> listCraftItems = new List<CraftItem>();
    }
    

    [SelectionBase]
    public class ItemShortModel
    {
        public string name;
        public string description;
        public int itemID;
        Texture2D sprite;
        public string spritePath;
        public string itemsType;

        public CraftItem CraftItem;

        /// <summary>
        /// Copies only name, description, id and sprite path; itemsType, the texture field and
        /// CraftItem keep their current values.
        /// </summary>
        public void CopyDataFromItemModel(ItemModel item)
        {
            name = item.name;
            description = item.description;
            itemID = item.itemID;
            spritePath = item.spritePath;
        }
    }
}
