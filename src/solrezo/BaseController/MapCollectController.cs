/*
 * Holds a fixed, inspector-assigned set of map collect cells. SetItemId deactivates every one of
 * them.
 */
using UnityEngine;
using solrezo.Items;
using solrezo.model;

namespace solrezo.BaseController
{
    public class MapCollectController:MonoBehaviour
    {
        [SerializeField]
        private MapCollectCell[] listCollectCell;
        private ItemModel curItemModel;
        private ListLevelSave _listLevelSave;
        public void SetItemId(ItemModel _items)
        {
            for (int i = 0; i < listCollectCell.Length; i++)
            {
                listCollectCell[i].gameObject.SetActive(false);
            }
        
        }

    }
}
