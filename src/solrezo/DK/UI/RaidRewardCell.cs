/*
 * One slot in the raid reward grid. Its SetData overloads fill the icon, amount text and rarity
 * background and border for a coin or gem amount, a recipe or a material. The getters let
 * RaidRewardShower copy the same visuals for its animation. Show toggles the object and tracks
 * whether the pooling popup may reuse the cell, while ShowAllUI only toggles the inner content.
 */
using solrezo.DataManager;
using solrezo.model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Solrezo.DK.UI
{
    public class RaidRewardCell : MonoBehaviour
    {
        [Header("UI Refs")]
        [SerializeField] private Image _imgBg;
        [SerializeField] private Image _imgBorder;
        [SerializeField] private GameObject _content;
        [SerializeField] private Image _imgItemIcon;
        [SerializeField] private TMP_Text _txtAmount;

        [Header("Default Sprites")]
        [SerializeField] private Sprite _coinSprite;
        [SerializeField] private Sprite _gemSprite;
        [SerializeField] private Sprite _defaultBorderSprite;
        [SerializeField] private Sprite _defaultBGSprite;

        private bool _isUsed = false;

        public void SetData(bool isGem, int value)
        {
            // Coins and gems use the default background and border; 25 gems reads X25.
            _txtAmount.text = string.Format("X{0}", value);
            _imgItemIcon.sprite = isGem ? _gemSprite : _coinSprite;
            _imgBg.sprite = _defaultBGSprite;
            _imgBorder.sprite = _defaultBorderSprite;
        }

        public void SetData(BonusRecipe recipe)
        {
            // The bare count is written first and stays if the recipe lookup finds nothing; in
            // that case the icon, background and border keep their previous sprites.
            _txtAmount.text = recipe.numbRecipe.ToString();
            var recipeM = CraftManager.GetInstance().GetCraftModelByID(recipe.recipeID);

            if (recipeM == null)
                return;

            _txtAmount.text = string.Format("X{0}", recipe.numbRecipe);
            _imgItemIcon.sprite = GamePrefabsManager.GetInstance().GetImageRecipe(recipeM);
            // The recipe's gameItemType selects the rarity sprites by index.
            _imgBg.sprite = GamePrefabsManager.GetInstance().GetListImgRareBg()[(int)recipeM.gameItemType];
            _imgBorder.sprite = GamePrefabsManager.GetInstance().GetListImgRareBoder()[(int)recipeM.gameItemType];
        }

        public void SetData(BonusMaterial material)
        {
            // Uses the same fallback as the recipe overload: the bare count first, and full
            // visuals only when the material ID resolves.
            _txtAmount.text = material.numbMaterial.ToString();

            var materialM = GameDataManager.GetInstance().GetItemWithId(material.materialId);

            if (materialM != null)
            {
                _txtAmount.text = string.Format("X{0}", material.numbMaterial);
                _imgItemIcon.sprite = GamePrefabsManager.GetInstance().GetItemSprite(materialM);
                _imgBg.sprite = GamePrefabsManager.GetInstance().GetListImgRareBg()[(int)materialM.gameItemType];
                _imgBorder.sprite = GamePrefabsManager.GetInstance().GetListImgRareBoder()[(int)materialM.gameItemType];
            }
        }

        public void ShowAllUI(bool show)
        {
            _content.SetActive(show);
        }

        public void Show(bool show)
        {
            if (gameObject.activeSelf != show)
            {
                gameObject.SetActive(show);
                // The used flag follows the active state only when that state actually changes.
                _isUsed = show;
            }
        }

        public Sprite GetCurrentBG()
        {
            return _imgBg.sprite;
        }

        public Sprite GetCurrentBorder()
        {
            return _imgBorder.sprite;
        }

        public Sprite GetCurrentIcon()
        {
            return _imgItemIcon.sprite;
        }

        public string GetCurrentAmountText()
        {
            return _txtAmount.text;
        }

        public bool IsUsed()
        {
            return _isUsed;
        }

        public void Reset()
        {
            Show(false);
            ShowAllUI(false);
            // Clearing the flag directly frees the cell even when Show(false) found it already
            // inactive.
            _isUsed = false;
        }
    }
}
