/*
 * Drives the crafting screen for one recipe: it places up to six material slots around the recipe
 * display, totals the gem cost of any missing materials, and runs the craft animation.
 * SetRecipeData stores the recipe and target item, then places and fills each slot through
 * MaterialRecipeItemUI and adds each slot's gem cost into numbGemFill. FillAllMaterial later
 * charges that total and clears it. CraftItem asks each shown slot to consume its materials,
 * tweens every slot and the recipe display to the centre, and hands off to the ShowParticleCraft
 * coroutine, which plays the effects, restores the default layout through ResetMaterial and clears
 * the detail panel. When bgLockAction is assigned, it is shown from the start of CraftItem until
 * the coroutine ends.
 */
using System.Collections;
using System.Collections.Generic;
using solrezo.DataManager;
using solrezo.Items;
using Solrezo.DK.UI;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.BaseController
{
    /// <summary>
    /// A singleton, so other screens reach it through
    /// SingletonClass&lt;ListMaterialCraftUI&gt;.Instance, the same way this class reaches
    /// DetailCraftUI and PlayerController.
    /// </summary>
    public class ListMaterialCraftUI : SingletonClass<ListMaterialCraftUI>
    {
        /// <summary>
        /// The pos objects are layout anchors whose transform positions are copied onto the
        /// material slots. Their active flags are toggled for each layout, but a position is read
        /// even from an inactive marker, as with posBottom in the five- and six-material layouts.
        /// </summary>
        [SerializeField]
        private GameObject posBottom;

        [SerializeField]
        private GameObject posUp;

        [SerializeField]
        private GameObject posUpLeft;

        [SerializeField]
        private GameObject posUpRight;

        [SerializeField]
        private GameObject posBottomLeft;

        [SerializeField]
        private GameObject posBottomRight;

        /// <summary>
        /// The point that every slot and the recipe display tween to during CraftItem.
        /// </summary>
        [SerializeField]
        private GameObject posCenter;

        /// <summary>
        /// These are six slot objects, and each carries a MaterialRecipeItemUI. Slot n shows the
        /// recipe's material at index n-1, so a recipe with more than six materials matches no
        /// layout and leaves the slots untouched.
        /// </summary>
        [SerializeField]
        private GameObject material1;

        [SerializeField]
        private GameObject material2;

        [SerializeField]
        private GameObject material3;

        [SerializeField]
        private GameObject material4;

        [SerializeField]
        private GameObject material5;

        [SerializeField]
        private GameObject material6;

        /// <summary>
        /// Shows the recipe itself through the same MaterialRecipeItemUI component, using its
        /// SetRecipeData path instead of SetMaterialData.
        /// </summary>
        [SerializeField]
        private GameObject recipeUI;

        [SerializeField]
        private GameObject itemUI;

        /// <summary>
        /// This effect is shown while the hit sounds play. particleEnd follows it for two seconds,
        /// and ShowParticleCraft switches both.
        /// </summary>
        [SerializeField]
        private GameObject particleCraft;

        [SerializeField]
        private GameObject particleEnd;

        [SerializeField]
        private GameObject itemCraftDetail;

        /// <summary>
        /// These hold the recipe and item from the last SetRecipeData call. OnEnable and ReLoadItem
        /// use them to rebuild the slots with current inventory counts, and CraftItem and
        /// FillAllMaterial read the material count from curRecipe.
        /// </summary>
        private CraftModel curRecipe;

        private ItemModel itemCreate;

        [SerializeField]
        private Text lblNumbFillgems;

        [SerializeField]
        private GameObject btnFillMaterial;

        /// <summary>
        /// An optional blocking overlay; every use of it is null-checked, so the craft still runs
        /// when it is unassigned.
        /// </summary>
        [SerializeField]
        private GameObject bgLockAction;

        /// <summary>
        /// The gem price of the missing materials across all shown slots. Each SetRecipeData
        /// rebuilds it from zero, and a successful FillAllMaterial sets it back to zero.
        /// </summary>
        private int numbGemFill;

        /// <summary>
        /// Re-runs the layout whenever the panel is enabled again, but only after a recipe has been
        /// set once. This way, inventory changes made while the panel was hidden show up in the
        /// counts and in the fill cost.
        /// </summary>
        private void OnEnable()
        {
            if (curRecipe != null && itemCreate != null)
            {
                SetRecipeData(curRecipe, itemCreate);
            }
        }

        /// <summary>
        /// The same refresh as OnEnable, for callers that change inventory while the panel stays
        /// open.
        /// </summary>
        public void ReLoadItem()
        {
            if (curRecipe != null && itemCreate != null)
            {
                SetRecipeData(curRecipe, itemCreate);
            }
        }

        public void SetRecipeData(CraftModel _recipe, ItemModel _itemCreate)
        {
            curRecipe = _recipe;
            itemCreate = _itemCreate;
            // The material count picks one of six fixed layouts below. Any other count, including
            // zero, matches no branch, so the slots keep their previous state and the cost stays
            // 0.
            int count = _recipe.listCraftItems.Count;
            recipeUI.GetComponent<MaterialRecipeItemUI>().SetRecipeData(_recipe);
            // Cleared before the branch adds each slot's cost. A slot's GetGemFill is only current
            // after its SetMaterialData call just above it, because that call recomputes the
            // value.
            numbGemFill = 0;
            // Placement by count: 1 uses bottom-left; 2 adds bottom-right; 3 adds up; 4 uses the
            // four corners; 5 adds posBottom to the corners; 6 adds posUp and posBottom. Slots
            // beyond the count are deactivated.
            if (count == 1)
            {
                material1.SetActive(value: true);
                material2.SetActive(value: false);
                material3.SetActive(value: false);
                material4.SetActive(value: false);
                material5.SetActive(value: false);
                material6.SetActive(value: false);
                posBottom.SetActive(value: false);
                posUp.SetActive(value: false);
                posUpLeft.SetActive(value: false);
                posUpRight.SetActive(value: false);
                posBottomLeft.SetActive(value: true);
                posBottomRight.SetActive(value: false);
                material1.transform.position = posBottomLeft.transform.position;
                material1.GetComponent<MaterialRecipeItemUI>().SetMaterialData(curRecipe.listCraftItems[0]);
                numbGemFill += material1.GetComponent<MaterialRecipeItemUI>().GetGemFill();
            }
            else if (count == 2)
            {
                material1.SetActive(value: true);
                material2.SetActive(value: true);
                material3.SetActive(value: false);
                material4.SetActive(value: false);
                material5.SetActive(value: false);
                material6.SetActive(value: false);
                posBottom.SetActive(value: false);
                posUp.SetActive(value: false);
                posUpLeft.SetActive(value: false);
                posUpRight.SetActive(value: false);
                posBottomLeft.SetActive(value: true);
                posBottomRight.SetActive(value: true);
                material1.transform.position = posBottomLeft.transform.position;
                material1.GetComponent<MaterialRecipeItemUI>().SetMaterialData(curRecipe.listCraftItems[0]);
                material2.transform.position = posBottomRight.transform.position;
                material2.GetComponent<MaterialRecipeItemUI>().SetMaterialData(curRecipe.listCraftItems[1]);
                numbGemFill += material1.GetComponent<MaterialRecipeItemUI>().GetGemFill();
                numbGemFill += material2.GetComponent<MaterialRecipeItemUI>().GetGemFill();
            }
            else if (count == 3)
            {
                material1.SetActive(value: true);
                material2.SetActive(value: true);
                material3.SetActive(value: true);
                material4.SetActive(value: false);
                material5.SetActive(value: false);
                material6.SetActive(value: false);
                posBottom.SetActive(value: false);
                posUp.SetActive(value: true);
                posUpLeft.SetActive(value: false);
                posUpRight.SetActive(value: false);
                posBottomLeft.SetActive(value: true);
                posBottomRight.SetActive(value: true);
                material1.transform.position = posBottomLeft.transform.position;
                material1.GetComponent<MaterialRecipeItemUI>().SetMaterialData(curRecipe.listCraftItems[0]);
                material2.transform.position = posBottomRight.transform.position;
                material2.GetComponent<MaterialRecipeItemUI>().SetMaterialData(curRecipe.listCraftItems[1]);
                material3.transform.position = posUp.transform.position;
                material3.GetComponent<MaterialRecipeItemUI>().SetMaterialData(curRecipe.listCraftItems[2]);
                numbGemFill += material1.GetComponent<MaterialRecipeItemUI>().GetGemFill();
                numbGemFill += material2.GetComponent<MaterialRecipeItemUI>().GetGemFill();
                numbGemFill += material3.GetComponent<MaterialRecipeItemUI>().GetGemFill();
            }
            else if (count == 4)
            {
                material1.SetActive(value: true);
                material2.SetActive(value: true);
                material3.SetActive(value: true);
                material4.SetActive(value: true);
                material5.SetActive(value: false);
                material6.SetActive(value: false);
                posBottom.SetActive(value: false);
                posUp.SetActive(value: false);
                posUpLeft.SetActive(value: true);
                posUpRight.SetActive(value: true);
                posBottomLeft.SetActive(value: true);
                posBottomRight.SetActive(value: true);
                material1.transform.position = posBottomLeft.transform.position;
                material1.GetComponent<MaterialRecipeItemUI>().SetMaterialData(curRecipe.listCraftItems[0]);
                material2.transform.position = posBottomRight.transform.position;
                material2.GetComponent<MaterialRecipeItemUI>().SetMaterialData(curRecipe.listCraftItems[1]);
                material3.transform.position = posUpLeft.transform.position;
                material3.GetComponent<MaterialRecipeItemUI>().SetMaterialData(curRecipe.listCraftItems[2]);
                material4.transform.position = posUpRight.transform.position;
                material4.GetComponent<MaterialRecipeItemUI>().SetMaterialData(curRecipe.listCraftItems[3]);
                numbGemFill += material1.GetComponent<MaterialRecipeItemUI>().GetGemFill();
                numbGemFill += material2.GetComponent<MaterialRecipeItemUI>().GetGemFill();
                numbGemFill += material3.GetComponent<MaterialRecipeItemUI>().GetGemFill();
                numbGemFill += material4.GetComponent<MaterialRecipeItemUI>().GetGemFill();
            }
            else if (count == 5)
            {
                material1.SetActive(value: true);
                material2.SetActive(value: true);
                material3.SetActive(value: true);
                material4.SetActive(value: true);
                material5.SetActive(value: true);
                material6.SetActive(value: false);
                posBottom.SetActive(value: false);
                posUp.SetActive(value: false);
                posUpLeft.SetActive(value: true);
                posUpRight.SetActive(value: true);
                posBottomLeft.SetActive(value: true);
                posBottomRight.SetActive(value: true);
                material1.transform.position = posBottomLeft.transform.position;
                material1.GetComponent<MaterialRecipeItemUI>().SetMaterialData(curRecipe.listCraftItems[0]);
                material2.transform.position = posBottomRight.transform.position;
                material2.GetComponent<MaterialRecipeItemUI>().SetMaterialData(curRecipe.listCraftItems[1]);
                material3.transform.position = posUpLeft.transform.position;
                material3.GetComponent<MaterialRecipeItemUI>().SetMaterialData(curRecipe.listCraftItems[2]);
                material4.transform.position = posUpRight.transform.position;
                material4.GetComponent<MaterialRecipeItemUI>().SetMaterialData(curRecipe.listCraftItems[3]);
                material5.transform.position = posBottom.transform.position;
                material5.GetComponent<MaterialRecipeItemUI>().SetMaterialData(curRecipe.listCraftItems[4]);
                numbGemFill += material1.GetComponent<MaterialRecipeItemUI>().GetGemFill();
                numbGemFill += material2.GetComponent<MaterialRecipeItemUI>().GetGemFill();
                numbGemFill += material3.GetComponent<MaterialRecipeItemUI>().GetGemFill();
                numbGemFill += material4.GetComponent<MaterialRecipeItemUI>().GetGemFill();
                numbGemFill += material5.GetComponent<MaterialRecipeItemUI>().GetGemFill();
            }
            else if (count == 6)
            {
                material1.SetActive(value: true);
                material2.SetActive(value: true);
                material3.SetActive(value: true);
                material4.SetActive(value: true);
                material5.SetActive(value: true);
                material6.SetActive(value: true);
                posBottom.SetActive(value: false);
                posUp.SetActive(value: false);
                posUpLeft.SetActive(value: true);
                posUpRight.SetActive(value: true);
                posBottomLeft.SetActive(value: true);
                posBottomRight.SetActive(value: true);
                material1.transform.position = posBottomLeft.transform.position;
                material1.GetComponent<MaterialRecipeItemUI>().SetMaterialData(curRecipe.listCraftItems[0]);
                material2.transform.position = posBottomRight.transform.position;
                material2.GetComponent<MaterialRecipeItemUI>().SetMaterialData(curRecipe.listCraftItems[1]);
                material3.transform.position = posUpLeft.transform.position;
                material3.GetComponent<MaterialRecipeItemUI>().SetMaterialData(curRecipe.listCraftItems[2]);
                material4.transform.position = posUpRight.transform.position;
                material4.GetComponent<MaterialRecipeItemUI>().SetMaterialData(curRecipe.listCraftItems[3]);
                // In the six-material layout the fifth slot moves to posUp and the sixth takes
                // posBottom, which are the same points where ResetMaterial parks them.
                material5.transform.position = posUp.transform.position;
                material5.GetComponent<MaterialRecipeItemUI>().SetMaterialData(curRecipe.listCraftItems[4]);
                material6.transform.position = posBottom.transform.position;
                material6.GetComponent<MaterialRecipeItemUI>().SetMaterialData(curRecipe.listCraftItems[5]);
                numbGemFill += material1.GetComponent<MaterialRecipeItemUI>().GetGemFill();
                numbGemFill += material2.GetComponent<MaterialRecipeItemUI>().GetGemFill();
                numbGemFill += material3.GetComponent<MaterialRecipeItemUI>().GetGemFill();
                numbGemFill += material4.GetComponent<MaterialRecipeItemUI>().GetGemFill();
                numbGemFill += material5.GetComponent<MaterialRecipeItemUI>().GetGemFill();
                numbGemFill += material6.GetComponent<MaterialRecipeItemUI>().GetGemFill();
            }
            // Example: slots costing 30, 0 and 20 gems show 50 here, and the fill button is
            // visible. When every material is already owned, the total is 0 and the button is
            // hidden.
            lblNumbFillgems.text = MPHelper.FormatGameMoney(numbGemFill);
            // The fill button is optional; when it is unassigned, only the label is updated.
            if (btnFillMaterial != null)
            {
                btnFillMaterial.SetActive(numbGemFill > 0);
            }
        }

        /// <summary>
        /// Starts a craft: blocks input, hides the detail panel, consumes each shown slot's
        /// materials, then animates. It needs SetRecipeData to have run first, because it reads
        /// curRecipe and relies on the slots holding the material data set by that call.
        /// </summary>
        public void CraftItem()
        {
            if (bgLockAction != null)
            {
                bgLockAction.SetActive(value: true);
            }
            itemCraftDetail.SetActive(value: false);
            // Only slots within the recipe's count consume inventory. With a count outside 1 to 6
            // nothing is deducted, but the sound and the animation below still run.
            int count = curRecipe.listCraftItems.Count;
            if (count == 1)
            {
                material1.GetComponent<MaterialRecipeItemUI>().CraftItem();
            }
            else if (count == 2)
            {
                material1.GetComponent<MaterialRecipeItemUI>().CraftItem();
                material2.GetComponent<MaterialRecipeItemUI>().CraftItem();
            }
            else if (count == 3)
            {
                material1.GetComponent<MaterialRecipeItemUI>().CraftItem();
                material2.GetComponent<MaterialRecipeItemUI>().CraftItem();
                material3.GetComponent<MaterialRecipeItemUI>().CraftItem();
            }
            else if (count == 4)
            {
                material1.GetComponent<MaterialRecipeItemUI>().CraftItem();
                material2.GetComponent<MaterialRecipeItemUI>().CraftItem();
                material3.GetComponent<MaterialRecipeItemUI>().CraftItem();
                material4.GetComponent<MaterialRecipeItemUI>().CraftItem();
            }
            else if (count == 5)
            {
                material1.GetComponent<MaterialRecipeItemUI>().CraftItem();
                material2.GetComponent<MaterialRecipeItemUI>().CraftItem();
                material3.GetComponent<MaterialRecipeItemUI>().CraftItem();
                material4.GetComponent<MaterialRecipeItemUI>().CraftItem();
                material5.GetComponent<MaterialRecipeItemUI>().CraftItem();
            }
            else if (count == 6)
            {
                material1.GetComponent<MaterialRecipeItemUI>().CraftItem();
                material2.GetComponent<MaterialRecipeItemUI>().CraftItem();
                material3.GetComponent<MaterialRecipeItemUI>().CraftItem();
                material4.GetComponent<MaterialRecipeItemUI>().CraftItem();
                material5.GetComponent<MaterialRecipeItemUI>().CraftItem();
                material6.GetComponent<MaterialRecipeItemUI>().CraftItem();
            }
            SoundManager.GetInstance().PlaySound(SoundManager.Craft_sfx, 1f);
            // All six slots and the recipe display tween to posCenter over 0.5 seconds whatever
            // the count, and each hides itself on arrival. Slots that were inactive still end up
            // hidden at the centre until ResetMaterial moves them back and reactivates them.
            LeanTween.move(material1, posCenter.transform.position, 0.5f).setOnComplete(delegate
            {
                material1.SetActive(value: false);
            });
            LeanTween.move(recipeUI, posCenter.transform.position, 0.5f).setOnComplete(delegate
            {
                recipeUI.SetActive(value: false);
            });
            LeanTween.move(material2, posCenter.transform.position, 0.5f).setOnComplete(delegate
            {
                material2.SetActive(value: false);
            });
            LeanTween.move(material3, posCenter.transform.position, 0.5f).setOnComplete(delegate
            {
                material3.SetActive(value: false);
            });
            // The follow-up effects hang off material4's tween, which starts on every craft. So
            // the particle and ShowParticleCraft begin once, about 0.5 seconds after CraftItem,
            // for any material count.
            LeanTween.move(material4, posCenter.transform.position, 0.5f).setOnComplete(delegate
            {
                material4.SetActive(value: false);
                particleCraft.SetActive(value: true);
                StartCoroutine(ShowParticleCraft());
            });
            LeanTween.move(material5, posCenter.transform.position, 0.5f).setOnComplete(delegate
            {
                material5.SetActive(value: false);
            });
            LeanTween.move(material6, posCenter.transform.position, 0.5f).setOnComplete(delegate
            {
                material6.SetActive(value: false);
            });
        }

        /// <summary>
        /// Timeline after the tweens: five hit sounds 0.5 seconds apart (2.5 s), then the end
        /// effect and level-up sound for 2 s, then a 1 s pause. The screen therefore resets and
        /// unlocks about 5.5 s after the coroutine starts, or about 6 s after CraftItem.
        /// </summary>
        private IEnumerator ShowParticleCraft()
        {
            SoundManager.GetInstance().PlaySound(SoundManager.Craft_Hit_sfx, 1f);
            yield return new WaitForSeconds(0.5f);
            SoundManager.GetInstance().PlaySound(SoundManager.Craft_Hit_sfx, 1f);
            yield return new WaitForSeconds(0.5f);
            SoundManager.GetInstance().PlaySound(SoundManager.Craft_Hit_sfx, 1f);
            yield return new WaitForSeconds(0.5f);
            SoundManager.GetInstance().PlaySound(SoundManager.Craft_Hit_sfx, 1f);
            yield return new WaitForSeconds(0.5f);
            SoundManager.GetInstance().PlaySound(SoundManager.Craft_Hit_sfx, 1f);
            yield return new WaitForSeconds(0.5f);
            particleCraft.SetActive(value: false);
            particleEnd.SetActive(value: true);
            SoundManager.GetInstance().PlaySound(SoundManager.LevelUpItem, 1f);
            yield return new WaitForSeconds(2f);
            particleEnd.SetActive(value: false);
            yield return new WaitForSeconds(1f);
            // The slots are restored and DetailCraftUI is given a null recipe before the overlay
            // is removed. Input therefore stays blocked until the screen is back in its empty
            // state.
            ResetMaterial();
            SingletonClass<DetailCraftUI>.Instance.SetRecipeData(null);
            if (bgLockAction != null)
            {
                bgLockAction.SetActive(value: false);
            }
        }

        /// <summary>
        /// Returns every slot and the recipe display to an empty default. All six slots and
        /// recipeUI become active, all markers are hidden, the data is cleared with null, and each
        /// slot is parked where it sits in the six-material layout. It leaves curRecipe, itemCreate
        /// and numbGemFill unchanged.
        /// </summary>
        public void ResetMaterial()
        {
            material1.SetActive(value: true);
            material2.SetActive(value: true);
            material3.SetActive(value: true);
            material4.SetActive(value: true);
            material5.SetActive(value: true);
            material6.SetActive(value: true);
            posBottom.SetActive(value: false);
            posUp.SetActive(value: false);
            posUpLeft.SetActive(value: false);
            posUpRight.SetActive(value: false);
            posBottomLeft.SetActive(value: false);
            posBottomRight.SetActive(value: false);
            material1.transform.position = posBottomLeft.transform.position;
            material1.GetComponent<MaterialRecipeItemUI>().SetMaterialData(null);
            material2.transform.position = posBottomRight.transform.position;
            material2.GetComponent<MaterialRecipeItemUI>().SetMaterialData(null);
            material3.transform.position = posUpLeft.transform.position;
            material3.GetComponent<MaterialRecipeItemUI>().SetMaterialData(null);
            material4.transform.position = posUpRight.transform.position;
            material4.GetComponent<MaterialRecipeItemUI>().SetMaterialData(null);
            material5.transform.position = posUp.transform.position;
            material5.GetComponent<MaterialRecipeItemUI>().SetMaterialData(null);
            material6.transform.position = posBottom.transform.position;
            material6.GetComponent<MaterialRecipeItemUI>().SetMaterialData(null);
            recipeUI.SetActive(value: true);
            recipeUI.GetComponent<MaterialRecipeItemUI>().SetRecipeData(null);
            // The recipe display goes to posBottom, the same point where the sixth slot is parked.
            recipeUI.transform.position = posBottom.transform.position;
        }

        /// <summary>
        /// Buys every missing material for the current recipe with one gem charge of numbGemFill,
        /// then tops up each shown slot. The total comes from the last SetRecipeData, so it
        /// reflects inventory as it was at that call.
        /// </summary>
        public void FillAllMaterial()
        {
            // There is nothing to buy: hide the button and return without charging.
            if (numbGemFill <= 0)
            {
                if (btnFillMaterial != null)
                {
                    btnFillMaterial.SetActive(value: false);
                }
                return;
            }
            PlayerDataModel _playerdata = GameDataManager.GetInstance().playerData._playerdata;
            // Not enough diamonds: an alert is shown, and nothing is charged or filled. For
            // example, 40 owned against a cost of 50 stops here.
            if (_playerdata.diamond < numbGemFill)
            {
                MainController.GetInstance().ShowAlertNoGem("", "Not enough gem to buy");
                return;
            }
            // The charge is taken and saved first; then the top bar is refreshed if a
            // PlayerController exists, and only after that do the slots change the inventory.
            _playerdata.DecreaseDiamond(numbGemFill, CurrencyDestination.Others);
            PlayerManager.GetInstance().SavePlayerData();
            if (SingletonClass<PlayerController>.Instance != null)
            {
                SingletonClass<PlayerController>.Instance.UpdatePlayerData();
            }
            SoundManager.GetInstance().PlaySound(SoundManager.OpenBox, 1f);
            // Each shown slot fills only if its own cost is above 0, so slots whose material is
            // already covered are left as they are.
            int count = curRecipe.listCraftItems.Count;
            if (count == 1)
            {
                material1.GetComponent<MaterialRecipeItemUI>().FillAllMaterial();
            }
            else if (count == 2)
            {
                material1.GetComponent<MaterialRecipeItemUI>().FillAllMaterial();
                material2.GetComponent<MaterialRecipeItemUI>().FillAllMaterial();
            }
            else if (count == 3)
            {
                material1.GetComponent<MaterialRecipeItemUI>().FillAllMaterial();
                material2.GetComponent<MaterialRecipeItemUI>().FillAllMaterial();
                material3.GetComponent<MaterialRecipeItemUI>().FillAllMaterial();
            }
            else if (count == 4)
            {
                material1.GetComponent<MaterialRecipeItemUI>().FillAllMaterial();
                material2.GetComponent<MaterialRecipeItemUI>().FillAllMaterial();
                material3.GetComponent<MaterialRecipeItemUI>().FillAllMaterial();
                material4.GetComponent<MaterialRecipeItemUI>().FillAllMaterial();
            }
            else if (count == 5)
            {
                material1.GetComponent<MaterialRecipeItemUI>().FillAllMaterial();
                material2.GetComponent<MaterialRecipeItemUI>().FillAllMaterial();
                material3.GetComponent<MaterialRecipeItemUI>().FillAllMaterial();
                material4.GetComponent<MaterialRecipeItemUI>().FillAllMaterial();
                material5.GetComponent<MaterialRecipeItemUI>().FillAllMaterial();
            }
            else if (count == 6)
            {
                material1.GetComponent<MaterialRecipeItemUI>().FillAllMaterial();
                material2.GetComponent<MaterialRecipeItemUI>().FillAllMaterial();
                material3.GetComponent<MaterialRecipeItemUI>().FillAllMaterial();
                material4.GetComponent<MaterialRecipeItemUI>().FillAllMaterial();
                material5.GetComponent<MaterialRecipeItemUI>().FillAllMaterial();
                material6.GetComponent<MaterialRecipeItemUI>().FillAllMaterial();
            }
            // When the item list screen is present, it is reloaded so it shows the new material
            // counts.
            if (ListItemTabController.instance != null)
            {
                ListItemTabController.instance.ReloadItemList();
            }
            // The cost and the button are cleared without recomputing, since the slots have just
            // been filled; the next SetRecipeData recomputes them from inventory.
            numbGemFill = 0;
            if (btnFillMaterial != null)
            {
                btnFillMaterial.SetActive(value: false);
            }
        }
    }
}
