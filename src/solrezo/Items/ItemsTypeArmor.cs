/*
 * Armor catalog: loads GameItemsArmor.json from Resources/Items under Application.dataPath, uses
 * an empty list when the file is absent, then builds the name list.
 */
using UnityEngine;
using TMPro;

namespace solrezo.Items
{
    public class ItemsTypeArmor : ItemsType
    {
        private const string editorItemsArcherPrefsName = "game_item_archer_path";

        public override void GetListItemModel()
        {
            string path = Application.dataPath + "/Resources/Items/GameItemsArmor.json";
            _lisItemModel = LoadJsonFile<ListItemModel>(path);
            if (_lisItemModel == null)
            {
                _lisItemModel = new ListItemModel();
            }

            GetListNameItems();
        }

        public override string ToString()
        {
            return "ItemsTypeArmor";
        }
    }
}
