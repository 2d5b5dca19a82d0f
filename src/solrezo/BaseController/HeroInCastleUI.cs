/*
 * Drives one castle lineup slot. slotID 0 holds the main hero and every other slot holds an ally.
 * SetHeroData is the single redraw path: the tap, drag-drop and unequip handlers call it after
 * flipping equip flags. It shows either the empty-slot plus icon or the hero's stars, name, level
 * and HeroOutGameUI preview, and it keeps the CastleManager support-hero entry for slotID in step
 * with the slot. After a change, the handlers either save the main-hero choice or report ally
 * changes to ListAlliesUI and CastleSlotUI. GetHeroCp reads the HeroData loaded by the most recent
 * SetHeroData.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

namespace solrezo.BaseController
{
    public class HeroInCastleUI : MonoBehaviour
    {
        [SerializeField]
        private Image imgHero;
        [SerializeField]
        private Text lblHeroName;
        [SerializeField]
        private Text lvlLevel;
        [SerializeField]
        private GameObject lockObj;
        [SerializeField]
        private GameObject heroInfoObj;

        [SerializeField]
        private GameObject[] heroStar;

        [SerializeField]
        private GameObject iconPlus;

        [SerializeField]
        private GameObject iconChoose;

        [SerializeField]
        private GameObject imgCheckMark;

        /// <summary>
        /// 0 marks the main-hero slot. Any other value is an ally slot; it serves both as the key
        /// into the CastleManager support-hero collection and as the slot argument to
        /// CastleSlotUI.UpdateAllies.
        /// </summary>
        [SerializeField]
        private int slotID;
        [SerializeField]
        private Character.HeroOutGameUI _heroUI;
        [SerializeField]
        private Character.HeroOutGameUI _hero3UI;
        private Character.CharacterModel curHero;
        CastleDBModel curCastleDBModel;

        [Header("Tutorial")]
        [SerializeField]
        private TutorialEquipHero _tutorialEquip;

        /// <summary>
        /// A locked slot ignores OnSelectHero, disables its Button, and hides both the hero info
        /// and the check mark.
        /// </summary>
        [SerializeField]
        bool _isLock = true;

        /// <summary>
        /// SetHeroData loads this with main-hero or ally stats depending on slotID; GetHeroCp reads
        /// whatever was loaded last.
        /// </summary>
        Character.HeroData _heroData = new Character.HeroData();

        public Character.CharacterModel GetCurentHero()
        {
            return curHero;
        }

        private void Update()
        {
           
            if (curHero != null)
                {
                    // Rewriting the level every frame picks up level changes on the shared model
                    // without another SetHeroData call.
                    lvlLevel.text = "lv " + curHero.level;

                }
          
          
        }

        public void SetHeroData(Character.CharacterModel heroModel, bool isLock, CastleDBModel _curCastleDBModel)
        {
            curHero = heroModel;
            _isLock = isLock;
            // This line requires a Button component on the same GameObject.
            gameObject.GetComponent<Button>().interactable = !_isLock;
            curCastleDBModel = _curCastleDBModel;
            // Empty slot: the plus icon appears only when the slot is unlocked. The slot's
            // support-hero entry is removed, and the early return skips the check-mark and
            // tutorial steps at the end.
            if (heroModel == null)
            {
                heroInfoObj.SetActive(false);
                iconPlus.SetActive(!isLock);
                if (lockObj != null)
                {
                    lockObj.SetActive(isLock);
                }
               
                if(imgCheckMark != null)
                {
                    imgCheckMark.SetActive(false);
                }
                DataManager.CastleManager.GetInstance().GetListSupportHero().Remove(slotID);
                return;
            }
            else
            {
                // evolutionLevel is not clamped here, so a value of 0 lights no star and falls
                // through to the base-name branch below.
                for (int i = 0; i < heroStar.Length; i++)
                {
                    if (i < curHero.evolutionLevel)
                    {
                        heroStar[i].SetActive(true);
                    }
                    else
                    {
                        heroStar[i].SetActive(false);
                    }
                }
                // Hero info stays hidden on a locked slot even when the slot holds a hero.
                heroInfoObj.SetActive(!isLock);
                iconPlus.SetActive(false);
                // Slot 0 reads main-hero stats and every other slot reads ally stats, matching the
                // two setters on HeroData. Only an ally slot overwrites its earlier occupant in the
                // shared support map; the main hero stays out of it.
                if (slotID == 0)
                {
                    _heroData.SetHeroModel(heroModel);
                }
                else
                {
                    _heroData.SetAlliesHeroModel(heroModel);
                    DataManager.CastleManager.GetInstance().GetListSupportHero()[slotID] = curHero;
                }
              
                if (lockObj != null)
                {
                    lockObj.SetActive(isLock);
                }
               
                if (curHero.evolutionList != null && curHero.evolutionList.Count > 0 && curHero.evolutionLevel >0)
                {
                    Character.EvolutionLevel ev = curHero.evolutionList[curHero.evolutionLevel - 1];
                    this.lblHeroName.text = ev.name;
                    this.lvlLevel.text = "lv " + curHero.level;
                }
                else
                {
                    this.lblHeroName.text = curHero.name;
                    this.lvlLevel.text = "lv " + curHero.level;
                }
               
                // charID 3 has its own preview object; when _hero3UI is not assigned, it falls
                // back to the shared _heroUI.
                if (curHero.charID == 3)
                {
                    if (_hero3UI != null)
                    {
                        _hero3UI.gameObject.SetActive(true);
                        _heroUI.gameObject.SetActive(false);
                        _hero3UI.setHeroData(curHero);
                    }
                    else
                    {
                        _heroUI.setHeroData(curHero);
                        _heroUI.gameObject.SetActive(true);
                    }
                }
                else
                {
                    if(_hero3UI != null)
                    {
                        _hero3UI.gameObject.SetActive(false);
                    }
                    // For other heroes, _heroUI is refreshed only while this slot is active in the
                    // hierarchy; otherwise the preview keeps its earlier hero.
                    if (gameObject.activeInHierarchy && _heroUI != null)
                    {
                        _heroUI.setHeroData(curHero);
                        _heroUI.gameObject.SetActive(true);
                    }
                   
                }
               
            }
           
            // Reached only when the slot holds a hero. The check mark then follows the unlock
            // state.
            if (imgCheckMark != null)
            {
                imgCheckMark.SetActive(!isLock);
            }
            // Every non-empty redraw notifies the equip tutorial, including the redraws triggered
            // by SelectHero and EndSelectHero.
            if(_tutorialEquip != null)
            {
                _tutorialEquip.EquipHero();
            }
            
        }

        /// <summary>
        /// Returns 0 for an empty slot or an unequipped hero. Otherwise it returns the same offense
        /// × defense CP as the castle hero cells; for example, offense 195 and defense 1500 give
        /// 292500, truncated to long.
        /// </summary>
        public long GetHeroCp()
        {
            if (_heroData != null &&curHero != null && curHero.equip)
            {
                float dame = _heroData.GetHeroDamage();
                float atkRate = _heroData.GetHeroAtkRate();
                float critRate = _heroData.GetHeroCritRate();
                float crit = _heroData.GetHeroCrit();

                float amor = _heroData.GetHeroArmor();
                float blood = _heroData.GetHeroBlood();

                float critPoint = critRate / 100 * crit / 100;

                float damePoint = dame * atkRate * (1 + critPoint);
                float defPoint = blood * (1 + 0.05f * amor);


                long cpPoint = (long)((damePoint * defPoint) * 1f);

                return cpPoint;
            }
          

            return 0;
        }

        /// <summary>
        /// Shows the drop target that EndSelectHero later hit-tests. Locked slots never show it.
        /// </summary>
        public void OnSelectHero()
        {
            if (_isLock)
            {
                return;
            }
            iconChoose.SetActive(true);
        }
        /// <summary>
        /// Only acts if the given hero is the one in this slot. curHero is cleared before the
        /// update call, so the removed hero is passed to it as the previous occupant.
        /// </summary>
        public void UnEquipHero(Character.CharacterModel _heroSelect)
        {
            if (_heroSelect == curHero)
            {
                _heroSelect.equip = false;
                curHero = null;
                // Passing null takes SetHeroData's empty-slot branch, which shows the plus icon
                // (if unlocked) and removes the slot's support-hero entry.
                SetHeroData(curHero, _isLock,curCastleDBModel);
                if (ListAlliesUI.Instance != null)
                {
                    ListAlliesUI.Instance.ReloadListAllies();
                }
              
                CastleSlotUI.Instance.UpdateAllies(_heroSelect, null,slotID);

            }
        }
        /// <summary>
        /// Tap-to-assign path, which does nothing when the hero is already in this slot. The old
        /// hero's equip flag is cleared before the new hero's is set. SetHeroData runs before the
        /// main-hero save or the ally notifications.
        /// </summary>
        public void SelectHero(Character.CharacterModel _heroSelect)
        {
            if (_heroSelect == curHero)
            {
                return;
            }
            Character.CharacterModel oldHero = curHero;
            if (curHero != null)
            {
                curHero.equip = false;
            }
            _heroSelect.equip = true;
            SetHeroData(_heroSelect, _isLock,curCastleDBModel);

            if (slotID == 0)
            {
                // The main hero is stored by charID in the player data and saved immediately; ally
                // slots are reported to CastleSlotUI instead.
                DataManager.GameDataManager.GetInstance().playerData._playerdata.mainHero = _heroSelect.charID;
                DataManager.PlayerManager.GetInstance().SavePlayerData();
                if (ListMainHeroTabCastleUI.Instance != null)
                {
                    ListMainHeroTabCastleUI.Instance.ReloadListHero();
                }
            }
            else
            {
                if (ListAlliesUI.Instance != null)
                {
                    ListAlliesUI.Instance.ReloadListAllies();
                }
                // The previous occupant is passed, since SetHeroData above replaced curHero.
                CastleSlotUI.Instance.UpdateAllies(oldHero, _heroSelect, slotID);
            }
        }
        /// <summary>
        /// Drag-and-drop path. pos is a world position, converted to screen space with Camera.main
        /// and tested against iconChoose's rect, so a drop lands only if it ends over this slot's
        /// drop target. iconChoose is hidden first, so a drop that misses still clears it.
        /// </summary>
        public void EndSelectHero(Vector2 pos, Character.CharacterModel _heroSelect)
        {
            iconChoose.SetActive(false);
            if (_heroSelect == curHero)
            {
                return;
            }
            Vector2 pos1 = Camera.main.WorldToScreenPoint(pos);
            
            if (RectTransformUtility.RectangleContainsScreenPoint(iconChoose.GetComponent<RectTransform>(), pos1, Camera.main))
            {
                if (curHero != null)
                {
                    if (!_heroSelect.equip)
                    {
                        curHero.equip = false;
                    }
                    curHero.equip = false;
                }
                _heroSelect.equip = true;
                if (slotID == 0)
                {
                    if (ListMainHeroTabCastleUI.Instance != null)
                    {
                        ListMainHeroTabCastleUI.Instance.ReloadListHero();
                    }
                    
                    DataManager.GameDataManager.GetInstance().playerData._playerdata.mainHero = _heroSelect.charID;
                    DataManager.PlayerManager.GetInstance().SavePlayerData();

                }
                else
                {
                    if(ListAlliesUI.Instance != null)
                    {
                        ListAlliesUI.Instance.ReloadListAllies();
                    }
                   
                    // Called before SetHeroData below, so curHero here is still the slot's
                    // previous occupant.
                    CastleSlotUI.Instance.UpdateAllies(curHero, _heroSelect, slotID);
                }

                // The redraw comes last here, after the main-hero save or ally notification, which
                // is the reverse of SelectHero's order.
                SetHeroData(_heroSelect, _isLock,curCastleDBModel);
            }
            
        }
        public void SelectHeroInLineUp(int slot)
        {
        }
    }
}
