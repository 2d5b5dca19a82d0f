/*
 * Holds recipes and moves owned ones (isHave true) to the front. OrderByDescending is stable, so
 * each group keeps its order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace solrezo.Items
{
    [SelectionBase]
    public class ListCraftRecipeModel
    {
        public void SortListCraftModel()
        {
            listCraftModel = listCraftModel.OrderByDescending(o => o.isHave).ToList();
        }

        public List<CraftModel> listCraftModel = new List<CraftModel>();
    }
}
