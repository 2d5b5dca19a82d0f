/*
 * Drives a Unity hero detail panel. SetHeroData takes a CharacterModel, points the shared HeroData
 * at it, fills the weapon, armor and artifact slots from that data's item list, chooses which of
 * two HeroOutGameUI views shows the hero, and sets up the level-up and evolution controls.
 * ReloadData redraws stats and buttons for the hero already held. It is reused by OnEnable, by
 * EquipItem after an item swap, and by SetHeroData when the same hero is passed again. curHero is
 * the state all of these read, so ReloadData, EquipItem and the action handlers expect SetHeroData
 * to have set it first.
 */
using Solrezo.DK.Setting;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using solrezo.Character;
using solrezo.DataManager;
using solrezo.Items;

namespace solrezo.BaseController
{
    public class HeroUIController : MonoBehaviour
    {
        /// <summary>
        /// Holds the item list and stat getters behind every figure on the panel. It is created
        /// once and repointed with SetHeroModel each time SetHeroData receives a different hero;
        /// EquipItem then adds and removes entries in its listItems.
        /// </summary>
        HeroData _heroData = new HeroData();
        [SerializeField] private Image imgHero;
        [SerializeField] private SpriteDataByString _classSprites;

        [Header("Basic Info")]
        [SerializeField] private TMP_Text _txtHeroName;
        [SerializeField] private TMP_Text _txtLevel;
        [SerializeField] private TMP_Text _txtHeroName2;
        [SerializeField] private TMP_Text _txtLevel2;
        [SerializeField] private TMP_Text _txtCP;
        [SerializeField] private Image _imgClassBagde;
        [SerializeField] private GameObject[] _evolutionStars;
        [SerializeField] private Text lblHeroDes;
        [SerializeField] private Text lblDamage;
        [SerializeField] private Text lblAttachSpeed;
        [SerializeField] private Text lblCrit;
        [SerializeField] private Text lblAmor;
        [SerializeField] private Text lblBlood;
        [SerializeField] private Text lblUpgradeTitle;
        [SerializeField] private Image progressLevel;

        [SerializeField] private Text btnUsed;
        /// <summary>
        /// Button on btnUsed's parent, looked up lazily and cached by UpdateButtonUseState.
        /// </summary>
        Button _btnUseState;
        [SerializeField] private ListSkillUIController listSkillUI;
        [SerializeField] private GameObject btnEvolution;
        [SerializeField] private GameObject btnLevelUp;
        [SerializeField] private GameObject popupHeroUpgrade;
        [SerializeField] private GameObject popupHeroEvolution;
        /// <summary>
        /// Hero on display. It stays null until SetHeroData first receives a non-null hero, and
        /// ReloadData, EquipItem, EvolutionHero and UsedHeroAction all dereference it without a
        /// null check.
        /// </summary>
        CharacterModel curHero;
        [SerializeField] ItemEquipController _itemEquipWeapon;
        [SerializeField] ItemEquipController _itemEquipArmor;
        [SerializeField] ItemEquipController _itemEquipArtifact;
        [SerializeField] HeroOutGameUI _heroUI;
        [SerializeField] HeroOutGameUI _hero3UI;
        [SerializeField] UpgradeHeroController upgradeHeroController; // upgrade popup

        [SerializeField] GameObject goldEvolution;
        [SerializeField] GameObject gemEvolution;
        [SerializeField] GameObject evolutionParticle;
        [SerializeField] GameObject btnEquip;
        private HeroDebugInfo heroDebugInfo;

        /// <summary>
        /// Each time the panel is shown, the slots are reset and the Use button is re-evaluated
        /// against the current main hero. The full reload runs only once a hero is held, because
        /// ReloadData indexes curHero.evolutionList directly.
        /// </summary>
        private void OnEnable()
        {
            _itemEquipWeapon.ResetItem();
            _itemEquipArmor.ResetItem();
            _itemEquipArtifact.ResetItem();
            UpdateButtonUseState();
            if (curHero != null)
            {
                ReloadData();
                ReloadListSkill();
            }
        }

        void Awake()
        {
        }

        public CharacterModel GetCurentHero()
        {
            return curHero;
        }

        /// <summary>
        /// These accessors hand out the slot controllers themselves, not the items they hold.
        /// </summary>
        public ItemEquipController GetCurWeapon()
        {
            return _itemEquipWeapon;
        }

        public ItemEquipController GetCurArmor()
        {
            return _itemEquipArmor;
        }

        public ItemEquipController GetCurArtifact()
        {
            return _itemEquipArtifact;
        }


        public void ReloadListSkill()
        {
            if (listSkillUI != null)
            {
                listSkillUI.SetListSkillData(curHero);
            }
        }

        /// <summary>
        /// Does nothing if btnUsed is unassigned or its parent has no Button. Otherwise it marks
        /// the held hero as in use when its charID matches the saved mainHero.
        /// </summary>
        public void UpdateButtonUseState()
        {
            if (!btnUsed) return;

            if (!_btnUseState)
            {
                Button b = btnUsed.transform.parent.GetComponent<Button>();
                if (b)
                    _btnUseState = b;
            }

            if (!_btnUseState) return;

            // With no hero held, the button reads Use and stays interactable.
            if (curHero != null && curHero.charID == GameDataManager.GetInstance().playerData._playerdata.mainHero)
            {
                _btnUseState.interactable = false;
                btnUsed.text = "Using";
            }
            else
            {
                _btnUseState.interactable = true;
                btnUsed.text = "Use";
            }
        }

        /// <summary>
        /// A null hero is ignored. Passing the hero already held only reloads, while a new hero
        /// rebuilds slots, views, skills and the upgrade controls from scratch.
        /// </summary>
        public void SetHeroData(CharacterModel _hero)
        {

            if (_hero == null)
            {
                return;
            }


            // The debug component is searched for only while the field is null, so it is handed a
            // hero only on the call that first finds it.
            if (heroDebugInfo == null)
            {
                heroDebugInfo = gameObject.GetComponentInChildren<HeroDebugInfo>();
                if (heroDebugInfo != null)
                    heroDebugInfo.SetHeroData(_hero);
            }

            // The same instance skips re-equipping, so slot contents built earlier, including
            // changes made by EquipItem, stay in place.
            if (curHero == _hero)
            {
                ReloadData();
                return;
            }

            // Slots are cleared before the refill below so that a type the new hero has no item
            // for shows empty instead of the previous hero's item.
            _itemEquipWeapon.EquipItem2(null);
            _itemEquipArmor.EquipItem2(null);
            _itemEquipArtifact.EquipItem2(null);
            curHero = _hero;
            UpdateButtonUseState();
 
            if (btnEquip != null)
            {
                btnEquip.GetComponent<Button>().interactable = !curHero.equip;
                btnEquip.GetComponentInChildren<TextMeshProUGUI>().text = curHero.equip ? "Un Equip" : "Equip";

                btnEquip.GetComponentInChildren<TextMeshProUGUI>().text = "Equip";
            }
            
            _heroData.SetHeroModel(curHero);
            if (listSkillUI != null)
            {
                listSkillUI.SetListSkillData(curHero);
            }

            // evolutionLevel is treated as 1-based: level 2 reads evolutionList[1] as the current
            // stage. A level of 0 would index out of range.
            var curEvolutionLevel = curHero.evolutionList[curHero.evolutionLevel - 1];
            // Stars light up to the evolution level; at level 2, stars 0 and 1 are on and the rest
            // are off.
            for (int i = 0; i < _evolutionStars.Length; i++)
            {
                _evolutionStars[i].SetActive(i < curHero.evolutionLevel);
            }
            
            // Each item is routed to the slot controller of its type. Only a weapon also updates
            // the hero view's animation, and item types other than the three listed are skipped.
            for(int i =0 ; i < _heroData.listItems.Count; i++)
            {
                var it = _heroData.listItems[i];
                if(it.itemType== ItemType.Weapon)
                {
                    _itemEquipWeapon.EquipItem2(it);
                    
                    if (_heroUI != null)
                    {
                        _heroUI.UpdateAnimationWithItem(it, false);
                    }
                    continue;
                }
                if (it.itemType == ItemType.Armor)
                {
                    _itemEquipArmor.EquipItem2(it);                   
                    continue;
                }
                if (it.itemType == ItemType.Artifact)
                {
                    _itemEquipArtifact.EquipItem2(it);
                  
                }
            }

            if (_heroUI != null)
            {

                // A hero with charID 3 uses _hero3UI and hides _heroUI when that view is assigned,
                // falling back to _heroUI otherwise. Every other hero shows _heroUI and hides
                // _hero3UI.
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
                    }
                }
                else
                {
                    _heroUI.gameObject.SetActive(true);
                    _heroUI.setHeroData(curHero);
                    if (_hero3UI != null)
                    {
                        _hero3UI.gameObject.SetActive(false);
                    }
                }
                
            }
            UpdateHeroInfo();
            // Below the current stage's maxLevel the panel offers Upgrade; for example, with
            // maxLevel 20, level 19 shows Upgrade and level 20 goes to the evolution branch.
            if (curHero.level < curEvolutionLevel.maxLevel)
            {
                if (btnLevelUp != null) btnLevelUp.SetActive(true);
                if (lblUpgradeTitle != null)
                {
                    lblUpgradeTitle.text = "Upgrade";
                }

                if (btnEvolution != null) btnEvolution.SetActive(false);
                if (upgradeHeroController != null) upgradeHeroController.gameObject.SetActive(true);
            }

            else
            {
                if (btnLevelUp != null) btnLevelUp.SetActive(false);

                if (lblUpgradeTitle != null)
                {
                    {
                        lblUpgradeTitle.text = "Max Level";
                        btnLevelUp.SetActive(true);
                    }
                }

                if (btnEvolution != null)
                {
                    // evolutionList[evolutionLevel] is the next stage. With three stages and
                    // evolutionLevel 2, index 2 exists and the button shows; at evolutionLevel 3
                    // there is no next stage and it hides.
                    btnEvolution.SetActive(curHero.evolutionLevel < curHero.evolutionList.Count);
                    if (goldEvolution != null && curHero.evolutionLevel < curHero.evolutionList.Count)
                    {
                        // Each cost object is shown only when that stage's cost is above zero, but
                        // its text is written either way.
                        goldEvolution.SetActive(curHero.evolutionList[curHero.evolutionLevel].goldEvolution > 0);
                        goldEvolution.GetComponentInChildren<Text>(true).text = curHero.evolutionList[curHero.evolutionLevel].goldEvolution.FormatGameMoney();
                    }

                    if (gemEvolution != null && curHero.evolutionLevel < curHero.evolutionList.Count)
                    {
                        gemEvolution.SetActive(curHero.evolutionList[curHero.evolutionLevel].gemEvolution > 0);
                        gemEvolution.GetComponentInChildren<Text>(true).text = curHero.evolutionList[curHero.evolutionLevel].gemEvolution.FormatGameMoney();
                    }
                }

                if (upgradeHeroController != null) upgradeHeroController.gameObject.SetActive(false);
            }

            // The upgrade controller is refreshed last, after the visibility decisions above, and
            // is given this panel along with the hero.
            if (upgradeHeroController) upgradeHeroController.SetHeroData(curHero, this);
        }



        /// <summary>
        /// Hands the evolution popup the current hero and this panel; a successful evolution can
        /// then use EvolutionSuccess and ReloadData here.
        /// </summary>
        public void EvolutionHero()
        {
            GamePopupController.GetInstance().ShowPopupEvolutionHero(curHero, this);


        }

        /// <summary>
        /// Makes the held hero the main hero and saves player data immediately. The hero list is
        /// then asked to refresh its per-hero states.
        /// </summary>
        public void UsedHeroAction()
        {
            GameDataManager.GetInstance().playerData._playerdata.mainHero = curHero.charID;
            PlayerManager.GetInstance().SavePlayerData();
            ListHeroesController.Instance.UpdateHeroUIStates();
        }

        /// <summary>
        /// The new item is added before the old one is removed, and ReloadData afterwards redraws
        /// stats from _heroData. Either argument may be null to only equip or only unequip.
        /// </summary>
        public void EquipItem(ItemModel newItem, ItemModel oldItems)
        {
            if (newItem != null)
            {
                _heroData.listItems.Add(newItem);
                if (newItem.itemType == ItemType.Weapon)
                {
                    
                    if (curHero.charID == 3)
                    {
                        if (_hero3UI != null)
                        {
                            _hero3UI.UpdateAnimationWithItem(newItem, true);
                        }
                        else
                            _heroUI.UpdateAnimationWithItem(newItem, true);
                    }
                    else
                        _heroUI.UpdateAnimationWithItem(newItem, true);
                }
            }
            
            if (oldItems != null)
            {
                _heroData.listItems.Remove(oldItems);
                // The view drops to the default weapon only when the removed item was a weapon and
                // no weapon is left in the list. Swapping one weapon for another therefore keeps
                // the new weapon's animation.
                if ((_heroData.listItems.Find(w => w.itemType == ItemType.Weapon) == null) && (oldItems.itemType == ItemType.Weapon))
                {
                    if (curHero.charID == 3)
                    {
                        if (_hero3UI != null)
                        {
                            _hero3UI.gameObject.SetActive(true);
                            _hero3UI.UpdateToDefaultWeapon();
                        }

                        else
                            _heroUI.UpdateToDefaultWeapon();
                    }
                    else
                    {
                        if (_hero3UI != null)
                        {
                            _hero3UI.gameObject.SetActive(false);

                        }

                        _heroUI.UpdateToDefaultWeapon();
                    }
                }
                
            }
            ReloadData();
        }

        /// <summary>
        /// Reads all six stats once from _heroData and writes them only to labels that are
        /// assigned. curHero must already be set.
        /// </summary>
        private void UpdateHeroInfo()
        {
            var heroDamage = _heroData.GetHeroDamage();
            var heroAtkRate = _heroData.GetHeroAtkRate();
            var heroCritRate = _heroData.GetHeroCritRate();
            var heroCrit = _heroData.GetHeroCrit();
            float heroArmor = _heroData.GetHeroArmor();
            float heroBlood = _heroData.GetHeroBlood();



            if (_txtHeroName)
            {
                _txtHeroName.text = curHero.name;
            }

            if (_txtHeroName2)
            {
                _txtHeroName2.text = curHero.name;
            }

            if (_imgClassBagde)
            {
                // The badge sprite is looked up by the name of the hero's characterTypes value.
                _imgClassBagde.sprite = _classSprites.GetSprite(curHero.characterTypes.ToString());
            }

            if (_txtCP)
            {
                // Tính toán CP
                float critRate = heroCritRate / 100f;   // phần trăm chí mạng
                float critDamage = heroCrit / 100f;     // hệ số chí mạng

                float critBonus = critRate * critDamage; // trung bình tăng DPS từ crit

                float effectiveDps = heroDamage * heroAtkRate * (1f + critBonus);

                float armorFactor = 1f + 0.05f * heroArmor;
                float effectiveHp = heroBlood * armorFactor;

                // CP multiplies effective damage by effective health. For damage 100, rate 1.5,
                // crit rate 20 and crit 150: the crit bonus is 0.2 × 1.5 = 0.3, so DPS is 100 ×
                // 1.5 × 1.3 = 195. With armor 10 the factor is 1.5, so blood 1000 gives 1500. CP
                // is then 195 × 1500 = 292500, and the cast to long truncates any fraction.
                long cp = (long)((effectiveDps * effectiveHp) * 1f);

                _txtCP.text = string.Format("CP {0}", cp.FormatNumber());
            }
            

            if (lblHeroDes != null)
            {
                lblHeroDes.text = curHero.description;
            }
            if (lblDamage != null)
            {
                lblDamage.text = heroDamage.FormatGameMoney();
            }
            if (lblAttachSpeed != null)
            {
                // The attack rate is shown scaled by 100, so a rate of 1.5 displays as 150.
                lblAttachSpeed.text = (heroAtkRate * 100f).FormatGameMoney();
            }
            if (lblCrit != null)
            {
                lblCrit.text = string.Format("{0}%", heroCritRate.FormatGameMoney());
            }
            if (lblAmor != null)
            {
                lblAmor.text = heroArmor.FormatGameMoney();
            }
            if (lblBlood != null)
            {
                lblBlood.text = heroBlood.FormatGameMoney();
            }

            if (_txtLevel != null)
            {
                _txtLevel.text = string.Format("Level {0}", curHero.level);
            }

            if (_txtLevel2 != null)
            {
                _txtLevel2.text = string.Format("{0}", curHero.level);
            }


        }

        public void ReloadData()
        {
            // Repeats the stage lookup and button logic of SetHeroData for the held hero, without
            // re-equipping slots or switching hero views. level + 1 <= maxLevel is the same test
            // as level < maxLevel for whole-number levels.
            var curEvolutionLevel = curHero.evolutionList[curHero.evolutionLevel - 1];
            UpdateHeroInfo();

            // check open functions
            if (curHero.level + 1 <= curEvolutionLevel.maxLevel)
            {
                if (btnLevelUp != null) btnLevelUp.SetActive(true);
                if (lblUpgradeTitle != null)
                {
                    lblUpgradeTitle.text = "Upgrade";
                }
                if (btnEvolution != null) btnEvolution.SetActive(false);
            }     
            else
            {
                if (btnLevelUp != null) btnLevelUp.SetActive(false);
                if (lblUpgradeTitle != null)
                {
                    lblUpgradeTitle.text = "Max Level";
                    btnLevelUp.SetActive(true);
                }
                //check evolution
                if (btnEvolution != null)
                {
                    btnEvolution.SetActive(curHero.evolutionLevel < curHero.evolutionList.Count);
                    if (goldEvolution != null && curHero.evolutionLevel < curHero.evolutionList.Count)
                    {
                        goldEvolution.SetActive(curHero.evolutionList[curHero.evolutionLevel].goldEvolution > 0);
                        goldEvolution.GetComponentInChildren<Text>(true).text = curHero.evolutionList[curHero.evolutionLevel].goldEvolution.FormatGameMoney();
                    }

                    if (gemEvolution != null && curHero.evolutionLevel < curHero.evolutionList.Count)
                    {
                        gemEvolution.SetActive(curHero.evolutionList[curHero.evolutionLevel].gemEvolution > 0);
                        gemEvolution.GetComponentInChildren<Text>(true).text = curHero.evolutionList[curHero.evolutionLevel].gemEvolution.FormatGameMoney();
                    }
                }
            }

            // Slots are reset after the stat refresh; the items themselves are not re-equipped
            // here.
            _itemEquipWeapon.ResetItem();
            _itemEquipArmor.ResetItem();
            _itemEquipArtifact.ResetItem();


            // Keeps the upgrade popup in step with the hero's new level or stage after an upgrade,
            // evolution or item change.
            if (upgradeHeroController) upgradeHeroController.SetHeroData(curHero, this);

            if (btnEquip != null)
            {
                btnEquip.GetComponent<Button>().interactable = !curHero.equip;
                btnEquip.GetComponentInChildren<TextMeshProUGUI>().text = curHero.equip ? "Un Equip" : "Equip";

                btnEquip.GetComponentInChildren<TextMeshProUGUI>().text = "Equip";
            }

            // Refreshes the stars so a just-completed evolution shows its extra star.
            for (int i = 0; i < _evolutionStars.Length; i++)
            {
                _evolutionStars[i].SetActive(i < curHero.evolutionLevel);
            }
        }

        

        /// <summary>
        /// Clones the particle template under the same parent at its local position, activates the
        /// clone and destroys it after two seconds. The template object itself is left untouched,
        /// so each call plays a fresh copy.
        /// </summary>
        public void EvolutionSuccess()
        {
            if (evolutionParticle != null)
            {
                GameObject tmp = Instantiate(evolutionParticle, evolutionParticle.transform.position, Quaternion.identity);
                tmp.transform.SetParent(evolutionParticle.transform.parent);
                tmp.transform.localPosition = evolutionParticle.transform.localPosition;
                tmp.SetActive(true);
                Destroy(tmp, 2f);
            }
        }
    }
}
