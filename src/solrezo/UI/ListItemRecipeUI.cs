/*
 * Builds and maintains a list of craftable recipe rows. On Start it pulls the weapon, armor,
 * artifact and material recipe lists from CraftManager, concatenates them into one combined list
 * and shows it. Tab buttons then switch the view to a single category through SelectRecipeType.
 * Row widgets are pooled: ShowListItem reuses existing ItemRecipeUI rows, clones the first row
 * when it runs out, and hides the leftovers. OnEnable shows the combined list again only when a
 * shared flag on GameNotifiManager says recipes changed and Start has already loaded the data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using solrezo.DataManager;
using solrezo.Items;
using solrezo.BaseController;
namespace solrezo.UI
{
public class ListItemRecipeUI : SingletonClass<ListItemRecipeUI>
{
    [SerializeField]
    private GameObject listItemUI;
    [SerializeField]
    private List<ItemRecipeUI> listItemRecipeUI = new List<ItemRecipeUI>();

    /// <summary>
    /// Tab currently shown. SelectRecipeType ignores a request for this same tab.
    /// </summary>
    private ItemType curTabType;

    List<CraftModel> _listCraftWeapon;
    List<CraftModel> _listCraftArmor;
    List<CraftModel> _listCraftArtifact;
    List<CraftModel> _listCraftMaterial;

    /// <summary>
    /// Concatenation of the four category lists, built once in Start. ReloadItem and OnEnable show
    /// this list.
    /// </summary>
    List<CraftModel> _listAllCraftModel = new List<CraftModel>();
    /// <summary>
    /// Set at the end of Start. Unity can call OnEnable before Start, so this flag keeps OnEnable
    /// from showing a list that has not been filled yet.
    /// </summary>
    bool isLoadData = false;

    // Start is called before the first frame update
    void Start()
    {
        this._listCraftWeapon = CraftManager.GetInstance().GetListCraftWeapon();
        this._listCraftArmor = CraftManager.GetInstance().GetListCraftArmor();
        this._listCraftArtifact = CraftManager.GetInstance().GetListCraftArtifact();
        this._listCraftMaterial = CraftManager.GetInstance().GetListCraftMaterial();

        // This order fixes the order of the combined list: weapons, then armors, then artifacts,
        // then materials.
        this.GetListRecipe(this._listCraftWeapon);
        this.GetListRecipe(this._listCraftArmor);
        this.GetListRecipe(this._listCraftArtifact);
        this.GetListRecipe(this._listCraftMaterial);

        this.ShowListItem(this._listAllCraftModel);
        this.isLoadData = true;
    }

    private void GetListRecipe(List<CraftModel> _listModel)
    {
        // A category that the manager returns as null is skipped rather than added.
        if (_listModel == null)
        {
            return;
        }
        for (int i = 0; i < _listModel.Count; i++)
        {
            this._listAllCraftModel.Add(_listModel[i]);
        }
    }

    private void OnEnable()
    {
        // The flag is cleared even when data is not loaded yet. Start shows the combined list on
        // its own in that case.
        if (GameNotifiManager.GetInstance().changeItemRecipe)
        {
            GameNotifiManager.GetInstance().changeItemRecipe = false;
            if (isLoadData)
            {
                this.ShowListItem(this._listAllCraftModel);
            }
        }
    }
    public void SelectRecipeType(int itemType)
    {
        if (curTabType == (ItemType)itemType)
        {
            return;
        }
        // Tab values 1 to 4 map to weapon, armor, artifact and material. Any other value changes
        // neither the list nor the tab.
        switch (itemType)
        {
            case 1:
                this.ShowListItem(this._listCraftWeapon);
                this.curTabType = ItemType.Weapon;
                break;
            case 2:
                this.ShowListItem(this._listCraftArmor);
                this.curTabType = ItemType.Armor;
                break;
            case 3:
                this.ShowListItem(this._listCraftArtifact);
                this.curTabType = ItemType.Artifact;
                break;
            case 4:
                this.ShowListItem(this._listCraftMaterial);
                this.curTabType = ItemType.Material;
                break;
        }
    }


    public void ReloadItem()
    {
        this.ShowListItem(this._listAllCraftModel);
    }

    /// <summary>
    /// The counter j counts the rows filled so far. Visible rows are packed in order, and recipes
    /// with numbCraft of zero or less are skipped. Example: for numbCraft values 2, 0, 5, the first
    /// and third recipes fill rows 0 and 1.
    /// </summary>
    private void ShowListItem(List<CraftModel> _listItem)
    {
        int j = 0;
        for (int i = 0; i < _listItem.Count; i++)
        {
            CraftModel _item = _listItem[i];
            if (_item.numbCraft > 0)
            {
                if (i < this.listItemRecipeUI.Count)
                {
                    this.listItemRecipeUI[j].SetRecipeData(_item);
                    this.listItemRecipeUI[j].gameObject.SetActive(true);
                }
                else
                {
                    // A new row is cloned from the first pooled row and reparented under
                    // listItemUI. Its scale is then reset to one, because reparenting keeps the
                    // world scale and can change the local scale.
                    GameObject item = GameObject.Instantiate(this.listItemRecipeUI[0].gameObject);
                    item.transform.SetParent(this.listItemUI.transform);
                    item.transform.localScale = new Vector3(1, 1, 1);

                    ItemRecipeUI _getItem = item.GetComponent<BaseController.ItemRecipeUI>();
                    this.listItemRecipeUI.Add(_getItem);
                    this.listItemRecipeUI[j].SetRecipeData(_item);
                    this.listItemRecipeUI[j].gameObject.SetActive(true);
                }
                j++;
            }
        }

        // Rows past the last filled one are hidden, not destroyed, so later calls can reuse them.
        for (int i = j; i < this.listItemRecipeUI.Count; i++)
        {
            this.listItemRecipeUI[i].gameObject.SetActive(false);
        }
    }


}

}
