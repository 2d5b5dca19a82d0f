/*
 * Runs the crafting tab. When it is enabled, it clicks the recipe button after a short delay.
 * During tutorial step 4, if the "ReadyTutorial" preference is 1, it grants what the crafting
 * tutorial uses and then shows the tutorial overlay. The tab selectors track which item type is
 * shown and skip reloading when that type is already shown.
 */
using System.Collections;
using System.Collections.Generic;
using solrezo.DataManager;
using solrezo.Items;
using UnityEngine;
using UnityEngine.UI;
using Solrezo.DK.UI;

namespace solrezo.BaseController
{
    public class CraftTabController : MonoBehaviour
    {
        [SerializeField] private Button btnRecipe;
        [SerializeField] private Transform listRecipeUI;
        [SerializeField] private GameObject recipeItemPrefab;
        [SerializeField] private GameObject tutorialCraft;

        /// <summary>
        /// Starts at Weapon, so the first SelectTabWeapon call returns without reloading.
        /// </summary>
        private ItemType curTabType = ItemType.Weapon;

        private List<GameObject> listRecipeWeapon = new List<GameObject>();
        private List<GameObject> listRecipeArmor = new List<GameObject>();
        private List<GameObject> listRecipeArtifact = new List<GameObject>();
        private List<GameObject> listRecipeMaterial = new List<GameObject>();

        [SerializeField]
        GameObject bgLockAction;

        /// <summary>
        /// Fires the button's onClick listeners in code, as if the user had clicked it.
        /// </summary>
        void SetTabCraft()
        {
            btnRecipe.onClick.Invoke();
        }

        private void OnEnable()
        {
            if (btnRecipe != null)
                Invoke("SetTabCraft", 0.1f);
            // This setup runs only during tutorial step 4, and only when the "ReadyTutorial"
            // preference equals 1.
            if (GameDataManager.GetInstance().playerData._playerdata.Tutorial == 4)
            {
                bool isTutorial = false;
                if(PlayerPrefs.GetInt("ReadyTutorial") == 1)
                {
                    isTutorial = true;
                }
                if (isTutorial == true)
                {
                    var craftModel10 = CraftManager.GetInstance().GetCraftModelByID(10);
                    var curCraft10 = GameDataManager.GetInstance().playerData.GetCraftDBModel(10);
                    // Makes sure recipe 10 can be crafted at least once. A missing record is
                    // created with one use and saved. A count of exactly 0 is raised to 1, and the
                    // runtime model gets the same count in both branches.
                    if (curCraft10 == null)
                    {
                        curCraft10 = new CraftDBModel();
                        curCraft10.craftID = craftModel10.craftId;
                        curCraft10.id = craftModel10.craftId;
                        curCraft10.craftNumb = 1;
                        GameDataManager.GetInstance().playerData.listCraftModel.Add(curCraft10);
                        craftModel10.numbCraft = curCraft10.craftNumb;
                        PlayerManager.GetInstance().SaveCraft(curCraft10);
                    }
                    else
                    {
                        if (curCraft10.craftNumb == 0)
                        {
                            curCraft10.craftNumb = 1;
                            craftModel10.numbCraft = curCraft10.craftNumb;
                            PlayerManager.GetInstance().SaveCraft(curCraft10);
                        }
                    }

                    var ingredient604 = GameDataManager.GetInstance().playerData.GetItemModelWithID(604);
                    var Itemcurrent604 = GameDataManager.GetInstance().GetItemWithId(604);
                    if (ingredient604 == null)
                    {
                        ingredient604 = GameDataManager.GetInstance().playerData.AddNewItems(Itemcurrent604, 2, 1);
                    }
                    else
                    {
                        // Tops the stack up to 2 and never lowers a larger count. The saved record
                        // is written before its item model is set to match.
                        if (ingredient604.numb < 2)
                        {
                            ingredient604.numb = 2;
                            PlayerManager.GetInstance().SaveItems(ingredient604);
                            ingredient604._itemModel.numb = ingredient604.numb;
                        }
                    }

                    var ingredient605 = GameDataManager.GetInstance().playerData.GetItemModelWithID(605);
                    var Itemcurrent605 = GameDataManager.GetInstance().GetItemWithId(605);
                    if (ingredient605 == null)
                    {
                        ingredient605 = GameDataManager.GetInstance().playerData.AddNewItems(Itemcurrent605, 2, 1);
                    }
                    else
                    {
                        if (ingredient605.numb < 2)
                        {
                            ingredient605.numb = 2;
                            PlayerManager.GetInstance().SaveItems(ingredient605);
                            ingredient605._itemModel.numb = ingredient605.numb;
                        }
                    }
                    // Refreshes the item list, if it exists, so the granted items show before the
                    // tutorial appears.
                    if (ListItemTabController.instance != null)
                    {
                        ListItemTabController.instance.ReloadItemList();
                    }

                    StartCoroutine(ShowTutorial());
                }
            }
        }

        private IEnumerator ShowTutorial()
        {
            yield return new WaitForSeconds(0.5f);
            tutorialCraft.SetActive(true);
            // Moves the overlay to the end of its parent's children so it draws above the other UI
            // there.
            tutorialCraft.GetComponent<RectTransform>().SetAsLastSibling();
        }

        private void OnDisable()
        {
            // Cancels a pending delayed click so it cannot fire after the tab has been disabled.
            CancelInvoke("SetTabCraft");
        }

        public void ReloadListRecipe()
        {
        }

        /// <summary>
        /// Each entry must carry an ItemRecipeUI; the same flag both shows or hides it and is
        /// passed to CheckRecipeData.
        /// </summary>
        private void ShowListrecipe(List<GameObject> listReciep, bool show)
        {
            for (int i = 0; i < listReciep.Count; i++)
            {
                GameObject itemUI = listReciep[i];
                itemUI.SetActive(show);
                itemUI.GetComponent<ItemRecipeUI>().CheckRecipeData(show);
            }
        }

        public void SelectTabWeapon()
        {
            // Returns early when the tab is already shown, so selecting it again does not reload
            // the list.
            if (curTabType == ItemType.Weapon)
            {
                return;
            }
            curTabType = ItemType.Weapon;
            ReloadListRecipe();
        }

        public void SelectTabArmor()
        {
            if (curTabType == ItemType.Armor)
            {
                return;
            }
            curTabType = ItemType.Armor;
            ReloadListRecipe();
        }

        public void SelectTabArtifact()
        {
            if (curTabType == ItemType.Artifact)
            {
                return;
            }
            curTabType = ItemType.Artifact;
            ReloadListRecipe();
        }

        public void SelectTabMaterial()
        {
            if (curTabType == ItemType.Material)
            {
                return;
            }
            curTabType = ItemType.Material;
            ReloadListRecipe();
        }
    }
}
