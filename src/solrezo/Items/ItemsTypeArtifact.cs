/*
 * Artifact catalog: reads GameItemsArtifact.json under Application.dataPath's Resources/Items
 * folder, uses an empty list if the file is missing, then builds names and the selection index.
 */
using TMPro;
using UnityEngine;

namespace solrezo.Items
{
    public class ItemsTypeArtifact : ItemsType
    {
        private const string editorItemsMagicPrefsName = "game_item_magic_path";

        public override void GetListItemModel()
        {
            string path = Application.dataPath + "/Resources/Items/GameItemsArtifact.json";
            _lisItemModel = LoadJsonFile<ListItemModel>(path);
            if (_lisItemModel == null)
            {
                _lisItemModel = new ListItemModel();
            }

            GetListNameItems();
        }

        public override string ToString()
        {
            return "ItemsTypeArtifact";
        }
    }
}
