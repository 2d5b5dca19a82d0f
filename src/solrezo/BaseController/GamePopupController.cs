/*
 * Scene-wide singleton that opens and closes the home screen's popups. Most Show methods record
 * the popup in curPopup, turn on the blackFilter backdrop, activate the popup and call its
 * PopupController.ShowPopup before passing it data. ClosePopup later closes whatever curPopup
 * holds and hides the backdrop at the end of the frame. Popups built from prefabs are instantiated
 * on first use under this object and reused afterwards, while Inspector-assigned popups are used
 * directly. The tutorial, offline coin, craft reward and allies reward methods leave curPopup and
 * the backdrop untouched.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using solrezo.Items;
using solrezo.DataManager;
using Solrezo.DK.UI;

namespace solrezo.BaseController
{
    public class GamePopupController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Start, so GetInstance returns null until this component's Start has run. A
        /// later instance's Start overwrites it.
        /// </summary>
        static GamePopupController instance;

        [SerializeField]
        GameObject blackFilter = null;

        #region Popup's Variables
        [SerializeField]
        GameObject popupSkillDetail = null;
        [SerializeField]
        GameObject popupItemDetail = null;
        /// <summary>
        /// Each prefab-backed popup pairs a runtime field with a serialized prefab field. The
        /// runtime field stays null until the popup is first shown. The same pattern repeats for
        /// raid level, daily gift, setting, tutorial, offline coins and star bonus.
        /// </summary>
        GameObject popupEvolutionHero = null;
        [SerializeField]
        GameObject popupEvolutionHeroPrefabs = null;
        [SerializeField]
        GameObject popupLootBoxInfo = null;
        GameObject popupRaidLevel = null;
        [SerializeField]
        GameObject popupRaidLevelPrefabs = null;
        GameObject popupDailyGift = null;
        [SerializeField]
        GameObject popupDailyGiftPrefabs = null;
        [SerializeField]
        GameObject popupSettingPrefabs = null;
        GameObject popupSetting = null;
        GameObject popupTutorialEquipHero = null;
        [SerializeField]
        GameObject popupTutorialEquipHeroPrefabs = null;
        [SerializeField]
        PopupCraftReward _craftRewardPopup = null;
        [SerializeField]
        PopupCraftReward _alliesReward = null;
        GameObject popupOfflineCoinInfo = null;
        [SerializeField]
        GameObject popupOfflineCoinInfoPrefabs = null;
        GameObject popupStarBonus = null;
        [SerializeField]
        GameObject popupStarBonusPrefab = null;
        #endregion
        Material blurMaterial;

        /// <summary>
        /// Target of ClosePopup and CloseCurrentPopup. Each Show method that sets it and
        /// SetCurPopup overwrite it, and closing does not clear it.
        /// </summary>
        GameObject curPopup = null;

        public static GamePopupController GetInstance()
        {
            return instance;
        }

        // Use this for initialization
        void Start()
        {
            instance = this;
            blurMaterial = blackFilter.GetComponent<UnityEngine.UI.Image>().material;
        }

        /// <summary>
        /// The backdrop is activated before the yield, so it appears in the same frame the popup is
        /// opened.
        /// </summary>
        IEnumerator ShowBlurAnim()
        {
            blackFilter.SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// The backdrop is hidden only after the end-of-frame wait, so it remains for the rest of
        /// the frame in which the popup closes.
        /// </summary>
        IEnumerator HideBlurAnim()
        {
            yield return new WaitForEndOfFrame();
            blackFilter.SetActive(false);
        }

        /// <summary>
        /// A popup with a PopupController closes through that component. Any other popup is simply
        /// deactivated. The backdrop is hidden even when curPopup is null.
        /// </summary>
        public void ClosePopup()
        {
            if (curPopup != null)
            {
                if (curPopup.GetComponent<PopupController>() != null)
                {
                    curPopup.GetComponent<PopupController>().ClosePopup();
                }
                else
                {
                    curPopup.SetActive(false);
                }
            }
            StartCoroutine(HideBlurAnim());
        }

        /// <summary>
        /// Hides the backdrop immediately, without the end-of-frame wait and without closing
        /// curPopup.
        /// </summary>
        public void HideBlackFilter()
        {
            if (gameObject != null)
            {
                if (blackFilter.activeSelf)
                {
                    blackFilter.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Lets a popup opened elsewhere become the target of ClosePopup and CloseCurrentPopup.
        /// </summary>
        public void SetCurPopup(GameObject _popup)
        {
            curPopup = _popup;
        }

        /// <summary>
        /// Opens the item detail popup and picks its view. Items with equip equal to 1 get the
        /// equipped view. Otherwise, when a hero is given, a weapon, armor or artifact is compared
        /// against the hero's item in the same slot if there is one. Every other case falls back to
        /// the plain detail view.
        /// </summary>
        public void SelectItem(ItemModel _item, HeroUIController heroSelect)
        {
            curPopup = popupItemDetail;
            StartCoroutine(ShowBlurAnim());

            PopupItemsController popup = popupItemDetail.GetComponent<PopupItemsController>();
            popup.gameObject.SetActive(true);
            popup.gameObject.GetComponent<PopupController>().ShowPopup();

            if (_item.equip == 1)
            {
                popup.showItemEquipDetail(_item);
            }
            else
            {
                if (heroSelect != null) //Show item detail from Hub screen, not field
                {
                    switch (_item.itemType)
                    {
                        case ItemType.Weapon:
                            // Both the slot and its equipped item must exist before a comparison
                            // is shown. An empty slot gives the plain view.
                            if (heroSelect.GetCurWeapon() != null && heroSelect.GetCurWeapon().GetItemEquip() != null)
                            {
                                popup.showItemDetailWithCurEquip(_item, heroSelect.GetCurWeapon().GetItemEquip());
                            }
                            else
                            {
                                popup.showItemDetail(_item);
                            }
                            break;
                        case ItemType.Armor:
                            if (heroSelect.GetCurArmor() != null && heroSelect.GetCurArmor().GetItemEquip() != null)
                            {
                                popup.showItemDetailWithCurEquip(_item, heroSelect.GetCurArmor().GetItemEquip());
                            }
                            else
                            {
                                popup.showItemDetail(_item);
                            }
                            break;
                        case ItemType.Artifact:
                            if (heroSelect.GetCurArtifact() != null && heroSelect.GetCurArtifact().GetItemEquip() != null)
                            {
                                popup.showItemDetailWithCurEquip(_item, heroSelect.GetCurArtifact().GetItemEquip());
                            }
                            else
                            {
                                popup.showItemDetail(_item);
                            }
                            break;
                        case ItemType.Material:
                            popup.showItemDetail(_item);
                            break;
                        default:
                            popup.showItemDetail(_item);
                            break;
                    }
                }
                else
                {
                    popup.showItemDetail(_item);
                }
            }
        }

        /// <summary>
        /// Shows the PopUp evolution hero.
        /// </summary>
        public void ShowPopupEvolutionHero(solrezo.Character.CharacterModel curHero, HeroUIController heroUI)
        {
            // Created once from the prefab at the world origin. Later calls reuse the same
            // instance.
            if (popupEvolutionHero == null)
            {
                popupEvolutionHero = Instantiate(popupEvolutionHeroPrefabs, Vector3.zero, Quaternion.identity);
                // SetParent keeps the world transform, so the local scale is reset to 1
                // afterwards.
                popupEvolutionHero.transform.SetParent(gameObject.transform);
                popupEvolutionHero.transform.localScale = new Vector3(1, 1, 1);
            }
            curPopup = popupEvolutionHero;
            StartCoroutine(ShowBlurAnim());
            popupEvolutionHero.SetActive(true);
            popupEvolutionHero.GetComponent<PopupController>().ShowPopup();
            // Hero data is set after ShowPopup, so the popup is already active when
            // EvolutionHeroUI receives it.
            popupEvolutionHero.GetComponent<EvolutionHeroUI>().SetHeroData(curHero, heroUI);
        }

        /// <summary>
        /// Shows the PopUp star bonus.
        /// </summary>
        public void ShowPopupStarBonus()
        {
            if (popupStarBonus == null)
            {
                popupStarBonus = Instantiate(popupStarBonusPrefab, transform);
                popupStarBonus.transform.localScale = new Vector3(1, 1, 1);
                popupStarBonus.transform.localPosition = Vector3.zero;
            }
            curPopup = popupStarBonus;
            StartCoroutine(ShowBlurAnim());
            popupStarBonus.SetActive(true);
            // Sibling index 1 places this popup right after the first child of this object, so
            // siblings further down the hierarchy draw over it.
            popupStarBonus.transform.SetSiblingIndex(1);
            popupStarBonus.GetComponent<PopupController>().ShowPopup();
        }

        /// <summary>
        /// Shows the PopUp raid level.
        /// </summary>
        public void ShowPopupRaidLevel(solrezo.model.LevelModel _level, solrezo.model.LevelSaveModel levelModel, LevelCell _curLevelCell = null)
        {
            if (popupRaidLevel == null)
            {
                popupRaidLevel = Instantiate(popupRaidLevelPrefabs, transform);
                popupRaidLevel.transform.localScale = new Vector3(1, 1, 1);
                popupRaidLevel.transform.localPosition = Vector3.zero;
            }
            curPopup = popupRaidLevel;
            StartCoroutine(ShowBlurAnim());
            popupRaidLevel.SetActive(true);
            popupRaidLevel.GetComponent<PopupController>().ShowPopup();
            popupRaidLevel.GetComponent<RaidLevelController>().SetLevelData(_level, levelModel);
        }

        /// <summary>
        /// Shows the PopUp Loot box info.
        /// </summary>
        public void ShowPopupLootBoxInfo(solrezo.model.TreaSureModel _lootBox)
        {
            // popupLootBoxInfo is assigned in the Inspector, so there is no creation step. It is
            // shared with ShowPopupLootBoxFreeInfo, which differs only in the data call.
            curPopup = popupLootBoxInfo;
            StartCoroutine(ShowBlurAnim());
            popupLootBoxInfo.SetActive(true);
            popupLootBoxInfo.GetComponent<PopupController>().ShowPopup();
            popupLootBoxInfo.GetComponent<PopupLootBoxInfo>().SetLootBoxData(_lootBox);
        }

        /// <summary>
        /// Shows the PopUp Loot box free info.
        /// </summary>
        public void ShowPopupLootBoxFreeInfo(solrezo.model.TreaSureModel _lootBox, solrezo.UI.LootBoxFreeUI lootBoxFree)
        {
            curPopup = popupLootBoxInfo;
            StartCoroutine(ShowBlurAnim());
            popupLootBoxInfo.SetActive(true);
            popupLootBoxInfo.GetComponent<PopupController>().ShowPopup();
            popupLootBoxInfo.GetComponent<PopupLootBoxInfo>().SetLootBoxFreeData(_lootBox, lootBoxFree);
        }

        /// <summary>
        /// Shows the PopUp daily gift.
        /// </summary>
        public void ShowPopupDailyGift()
        {
            if (popupDailyGift == null)
            {
                popupDailyGift = Instantiate(popupDailyGiftPrefabs, transform);
                popupDailyGift.transform.localScale = new Vector3(1, 1, 1);
                popupDailyGift.transform.localPosition = Vector3.zero;
            }
            curPopup = popupDailyGift;
            StartCoroutine(ShowBlurAnim());
            popupDailyGift.SetActive(true);
            popupDailyGift.GetComponent<PopupController>().ShowPopup();
        }
        /// <summary>
        /// Shows the PopUp setting.
        /// </summary>
        public void ShowPopupSetting()
        {
            if (popupSetting == null)
            {
                // Instantiating with a parent keeps the prefab's own local scale and position,
                // which are not reset here as they are for the other lazily created popups.
                popupSetting = Instantiate(popupSettingPrefabs, gameObject.transform);
            }
            curPopup = popupSetting;
            StartCoroutine(ShowBlurAnim());
            popupSetting.SetActive(true);
            popupSetting.GetComponent<PopupController>().ShowPopup();
        }

        /// <summary>
        /// The offline coin popup is not recorded in curPopup and gets no backdrop, so ClosePopup
        /// does not close it. coinsBonus and minutes go straight to OfflineCoinsClaim.
        /// </summary>
        public void ShowPoppupOfflieConInfo(int coinsBonus, int minutes)
        {
            if (popupOfflineCoinInfo == null)
            {
                popupOfflineCoinInfo = Instantiate(popupOfflineCoinInfoPrefabs, Vector3.zero, Quaternion.identity);
                popupOfflineCoinInfo.transform.SetParent(gameObject.transform);
                popupOfflineCoinInfo.transform.localScale = new Vector3(1, 1, 1);
            }
            popupOfflineCoinInfo.SetActive(true);
            popupOfflineCoinInfo.GetComponent<PopupController>().ShowPopup();
            popupOfflineCoinInfo.GetComponent<solrezo.ui.OfflineCoinsClaim>().SetOfflineCoinData(coinsBonus, minutes);
        }

        /// <summary>
        /// The four tutorial methods share one TutorialHomeUI instance and differ only in which of
        /// its show methods they call. None of them sets curPopup or the backdrop.
        /// </summary>
        public void ShowPopupTutorialEquipHero()
        {
            if (popupTutorialEquipHero == null)
            {
                popupTutorialEquipHero = Instantiate(popupTutorialEquipHeroPrefabs, transform);
                popupTutorialEquipHero.transform.localScale = new Vector3(1, 1, 1);
                popupTutorialEquipHero.transform.localPosition = Vector3.zero;
            }
            popupTutorialEquipHero.SetActive(true);
            popupTutorialEquipHero.GetComponent<TutorialHomeUI>().ShowPopupTutorial();
        }

        public void ShowPopupTutorialFight()
        {
            if (popupTutorialEquipHero == null)
            {
                popupTutorialEquipHero = Instantiate(popupTutorialEquipHeroPrefabs, transform);
                popupTutorialEquipHero.transform.localScale = new Vector3(1, 1, 1);
                popupTutorialEquipHero.transform.localPosition = Vector3.zero;
            }
            popupTutorialEquipHero.SetActive(true);
            popupTutorialEquipHero.GetComponent<TutorialHomeUI>().ShowPopupFight();
        }

        public void ShowPopupTutorialEquipItems()
        {
            if (popupTutorialEquipHero == null)
            {
                popupTutorialEquipHero = Instantiate(popupTutorialEquipHeroPrefabs, transform);
                popupTutorialEquipHero.transform.localScale = new Vector3(1, 1, 1);
                popupTutorialEquipHero.transform.localPosition = Vector3.zero;
            }
            popupTutorialEquipHero.SetActive(true);
            popupTutorialEquipHero.GetComponent<TutorialHomeUI>().ShowPopupEquipItems();
        }

        public void ShowPopupCastle()
        {
            if (popupTutorialEquipHero == null) {
                popupTutorialEquipHero = Instantiate(popupTutorialEquipHeroPrefabs, transform);
                popupTutorialEquipHero.transform.localScale = new Vector3(1, 1, 1);
                popupTutorialEquipHero.transform.localPosition = Vector3.zero;
            }
            popupTutorialEquipHero.SetActive(true);
            popupTutorialEquipHero.GetComponent<TutorialHomeUI>().ShowPopupEquipAllies();
        }

        /// <summary>
        /// Forwards the item to the craft reward popup placed in the scene, always passing true,
        /// without touching curPopup or the backdrop.
        /// </summary>
        public void ShowPopupCraftReward(ItemModel item, bool show = false) {
            _craftRewardPopup.UpdateData(item, true);
        }

        public void ShowPopupAlliesReward(solrezo.Character.CharacterModel item, bool show = false) {
            _alliesReward.ShowAlliesHero(item, true);
        }

        /// <summary>
        /// Returns true only when a recorded popup is still active and has been closed. If no popup
        /// is recorded or it is already inactive, the method returns false and leaves the backdrop
        /// as is.
        /// </summary>
        public bool CloseCurrentPopup()
        {
            if (curPopup != null && curPopup.activeSelf) {
                ClosePopup();
                return true;
            }
            return false;
        }
    }
}
