/*
 * Container that the JSON item catalogs deserialize into.
 */
using System.Collections.Generic;
using UnityEngine;

namespace solrezo.Items
{
    [SelectionBase]
    public class ListItemModel
    {
        public List<ItemModel> listItemModel = new List<ItemModel>();
    }
}
