/*
 * Material catalog: reads GameItemsMaterial.json under Application.dataPath's Resources/Items
 * folder, uses an empty list if the file is missing, then builds names and the selection index.
 */
using TMPro;
using UnityEngine;

namespace solrezo.Items
{
    public class ItemsTypeMaterial : ItemsType
    {
        private const string editorItemsOtherPrefsName = "game_item_other_path";

        public override void GetListItemModel()
        {
            string path = Application.dataPath + "/Resources/Items/GameItemsMaterial.json";
            _lisItemModel = LoadJsonFile<ListItemModel>(path);
            if (_lisItemModel == null)
            {
                _lisItemModel = new ListItemModel();
            }

            GetListNameItems();
        }

        public override string ToString()
        {
            return "ItemsTypeMaterial";
        }
    }
}
