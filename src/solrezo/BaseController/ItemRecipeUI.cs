/*
 * Shows one crafting-recipe entry. SetRecipeData binds a CraftModel and draws its image and rarity
 * art, plus a category icon chosen from the item it crafts; it refreshes the count and name on
 * every call. CheckRecipeData decides visibility from the recipe's craft count and a show flag.
 * SelectRecipe sends the recipe to the open DetailCraftUI, or opens the recipe popup when that
 * panel is not active.
 */
using solrezo.DataManager;
using solrezo.Items;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.BaseController
{
    public class ItemRecipeUI : MonoBehaviour
    {
        [SerializeField]
        private Text lblName;
        [SerializeField]
        private Text lblNumb;
        [SerializeField]
        private Image imgRecipe;
        [SerializeField]
        private Image imgCenter;
        [SerializeField]
        private Image imgBoder;
        [SerializeField]
        private Image imgRecipeType;
        /// <summary>
        /// Indexed by the crafted item's character type: 0 Archer, 1 Paladin, 2 Magic, and All
        /// reuses 0. The weapon array below follows the same order.
        /// </summary>
        [SerializeField]
        private Sprite[] sprArmor;
        [SerializeField]
        private Sprite[] sprWeapon;
        [SerializeField]
        private Sprite sprArtifact;
        [SerializeField]
        private Sprite sprMaterial;
        /// <summary>
        /// Recipe last bound by SetRecipeData. The visual rebuild is skipped while the same
        /// reference is passed again.
        /// </summary>
        private CraftModel curRecipe;
        public CraftModel GetCurRecipe()
        {
            return curRecipe;
        }
        /// <summary>
        /// A missing recipe or a craft count of 0 hides the entry whatever show says; otherwise
        /// show decides. For example, numbCraft 3 with show false hides it.
        /// </summary>
        public void CheckRecipeData(bool show)
        {
            if (curRecipe != null)
            {
               
                gameObject.SetActive(curRecipe.numbCraft > 0);
                if (curRecipe.numbCraft > 0)
                {
                    gameObject.SetActive(show);
                }
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        public void SetRecipeData(CraftModel _recipe)
        {
            // Images are rebuilt only when a different recipe object arrives. Passing the same
            // reference skips straight to the count and name update.
            if (curRecipe != _recipe)
            {
                
                curRecipe = _recipe;
                imgRecipe.sprite = GamePrefabsManager.GetInstance().GetImageRecipe(_recipe);
                if (imgCenter != null)
                {
                    imgCenter.sprite = GamePrefabsManager.GetInstance().GetListImgRareBg()[(int)curRecipe.gameItemType];

                }
                if (imgBoder != null)
                {
                    imgBoder.sprite = GamePrefabsManager.GetInstance().GetListImgRareBoder()[(int)curRecipe.gameItemType];
                }
                if (imgRecipeType != null)
                {

                    // The category icon comes from the item this recipe crafts, looked up by
                    // itemID. Armor or weapon items of any other character type leave the previous
                    // sprite in place.
                    ItemModel item = GameDataManager.GetInstance().GetItemWithId(curRecipe.itemID);
                    switch (item.itemType)
                    {
                        case ItemType.Armor:
                            if (item.characterType == CharacterType.Archer)
                            {
                                imgRecipeType.sprite = sprArmor[0];
                            }
                            else if (item.characterType == CharacterType.Paladin)
                            {
                                imgRecipeType.sprite = sprArmor[1];
                            }
                            else if (item.characterType == CharacterType.Magic)
                            {
                                imgRecipeType.sprite = sprArmor[2];
                            }
                            else if (item.characterType == CharacterType.All)
                            {
                                imgRecipeType.sprite = sprArmor[0];
                            }
                            break;
                        case ItemType.Weapon:
                            if (item.characterType == CharacterType.Archer)
                            {
                                imgRecipeType.sprite = sprWeapon[0];
                            }
                            else if (item.characterType == CharacterType.Paladin)
                            {
                                imgRecipeType.sprite = sprWeapon[1];
                            }
                            else if (item.characterType == CharacterType.Magic)
                            {
                                imgRecipeType.sprite = sprWeapon[2];
                            }
                            else if (item.characterType == CharacterType.All)
                            {
                                imgRecipeType.sprite = sprWeapon[0];
                            }
                            break;
                        case ItemType.Artifact:
                            imgRecipeType.sprite = sprArtifact;
                            break;
                        case ItemType.Material:
                            imgRecipeType.sprite = sprMaterial;
                            break;
                    }
                }
            }

            if (lblNumb != null)
            {
                // For example, a numbCraft of 3 reads "X3".
                lblNumb.text = "X" + _recipe.numbCraft;
            }
            lblName.text = curRecipe.name;
        }

        /// <summary>
        /// When DetailCraftUI exists and is active in the hierarchy, the recipe is loaded there.
        /// Otherwise MainController opens a recipe popup.
        /// </summary>
        public void SelectRecipe()
        {
            if (DetailCraftUI.Instance != null && DetailCraftUI.Instance.gameObject.activeInHierarchy)
            {
                DetailCraftUI.Instance.SetRecipeData(curRecipe);
            }
            else
            {
                MainController.GetInstance().ShowPopupRecipe(curRecipe);
            }
        }
    }
}
