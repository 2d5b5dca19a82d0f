/*
 * Fills and toggles a reward popup for either a crafted item or a hero. Both entry points use the
 * numeric gameItemType as an index into the rarity background and border sprite lists and the
 * GameConstant color and rarity-name arrays, so each of these needs an entry for every rarity
 * value. Item rewards also get an icon and a single stat row chosen by item type, while hero
 * rewards hand the model to the hero display. Either entry point can open the popup through Show,
 * and the claim button closes it.
 */
using solrezo.Character;
using solrezo.DataManager;
using solrezo.Items;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Solrezo.DK.Setting;

namespace Solrezo.DK.UI
{
    public class PopupCraftReward : MonoBehaviour
    {
        [Header("UI refs")]
        [SerializeField] private Image _imgItemIcon;
        [SerializeField] private Image _imgItemBG;
        [SerializeField] private Image _imgItemBorder;
        [SerializeField] private Image _imgGlow;
        [SerializeField] private TMP_Text _txtRarity;
        [SerializeField] private TMP_Text _txtItemName;
        [SerializeField] private Image _imgStatIcon;
        [SerializeField] private TMP_Text _txtStatName;
        [SerializeField] private TMP_Text _txtStatValue;

        [Header("Sprite data")]
        [SerializeField] private SpriteDataByString _statIcons;
        [SerializeField] private Button _btnClaim;
        [SerializeField] private HeroOutGameUI _alliesUI;
        

        private void Start()
        {
            // The listener is added once; claiming only hides the popup.
            _btnClaim.onClick.AddListener(OnButtonClaimClicked);
        }

        /// <summary>
        /// Sets only the rarity visuals, the hero display and the name. The item icon and stat row
        /// keep whatever an earlier UpdateData left, and the popup is not moved to the last
        /// sibling.
        /// </summary>
        public void ShowAlliesHero(CharacterModel allies, bool show = false)
        {

            int index = (int)allies.gameItemType;
            _imgItemBG.sprite = GamePrefabsManager.GetInstance().GetListImgRareBg()[index];
            _imgItemBorder.sprite = GamePrefabsManager.GetInstance().GetListImgRareBoder()[index];

            Color _col = new Color();
            // The border color string is parsed as an HTML color and reused for both the glow and
            // the rarity text; rarity index 2, for example, takes colorItemBoder[2] for both.
            ColorUtility.TryParseHtmlString(GameConstant.colorItemBoder[index], out _col);
            _imgGlow.color = _col;
            _txtRarity.text = string.Format("{0} HERO", GameConstant.RarityText[index].ToUpper());
            _txtRarity.color = _col;

            _alliesUI.setHeroData(allies);
            _txtItemName.text = allies.name;

            if (show)
                Show(true);
        }

        public void UpdateData(ItemModel item, bool show = false)
        {
            //init with item data
            _imgItemIcon.sprite = GamePrefabsManager.GetInstance().GetItemSprite(item);
            _txtItemName.text = item.name;
            
            // Moving to the last sibling draws the popup above the other children of its parent.
            gameObject.transform.SetAsLastSibling();

            //colors 
            int index = (int)item.gameItemType;
            _imgItemBG.sprite = GamePrefabsManager.GetInstance().GetListImgRareBg()[index];
            _imgItemBorder.sprite = GamePrefabsManager.GetInstance().GetListImgRareBoder()[index];

            Color _col = new Color();
            ColorUtility.TryParseHtmlString(GameConstant.colorItemBoder[index], out _col);
            _imgGlow.color = _col;
            _txtRarity.text = string.Format("{0} ITEM", GameConstant.RarityText[index].ToUpper());
            _txtRarity.color = _col;

            //rarity and icon
            switch (item.itemType)
            {
                // Each equipment type shows one stat at the item's current level; weapons show
                // damage.
                case ItemType.Weapon:
                    _imgStatIcon.sprite = _statIcons.GetSprite("Damage");
                    _txtStatName.text = "Damage";
                    _txtStatValue.text = item.GetItemDamage(item.level).ToString();
                    break;
                case ItemType.Armor:
                    // Armor shows Armor when the parameterless armor buff is nonzero, otherwise
                    // Blood, and either value is read at the item's level.
                    if (item.GetItemArmorBulf() == 0)
                    {
                        _imgStatIcon.sprite = _statIcons.GetSprite("Blood");
                        _txtStatName.text = "Blood";
                        _txtStatValue.text = item.GetItemBloodBulf(item.level).ToString();
                    }
                    else
                    {
                        _imgStatIcon.sprite = _statIcons.GetSprite("Armor");
                        _txtStatName.text = "Armor";
                        _txtStatValue.text = item.GetItemArmorBulf(item.level).ToString();
                    }
                    break;
                case ItemType.Artifact:
                    // Artifacts show attack rate when it is above zero at this level, otherwise
                    // crit.
                    if (item.GetItemAtkRate(item.level) > 0)
                    {
                        _imgStatIcon.sprite = _statIcons.GetSprite("Rate");
                        _txtStatName.text = "Rate";
                        _txtStatValue.text = item.GetItemAtkRate(item.level).ToString();
                    }
                    else
                    {
                        _imgStatIcon.sprite = _statIcons.GetSprite("Crit");
                        _txtStatName.text = "Crit";
                        _txtStatValue.text = item.GetItemCrit(item.level).ToString();
                    }
                    break;
                // Materials and recipes set no stat, and their row is hidden below.
                case ItemType.Material:
                    break;
                case ItemType.Recipe:
                    break;
            }

            // The row is enabled again for other types, because a popup last used for a material
            // or recipe would still have it hidden.
            if (item.itemType == ItemType.Material || item.itemType == ItemType.Recipe)
            {
                _imgStatIcon.enabled = false;
                _txtStatName.enabled = false;
                _txtStatValue.enabled = false;
            }
            else
            {
                _imgStatIcon.enabled = true;
                _txtStatName.enabled = true;
                _txtStatValue.enabled = true;
            }

            if (show)
                Show(true);
        }

        /// <summary>
        /// Changes the active state only when it differs, so repeated calls have no further effect.
        /// </summary>
        public void Show(bool show)
        {
            if (show)
            {
                if (!gameObject.activeSelf)
                {
                    gameObject.SetActive(true);
                }
            }
            else
            {
                if (gameObject.activeSelf)
                {
                    gameObject.SetActive(false);
                }
            }
        }

        private void OnButtonClaimClicked()
        {
            Show(false);
        }
    }
}
