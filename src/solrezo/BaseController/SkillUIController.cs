/*
 * Drives one skill slot on the hero screen: it shows the skill's icon and level and locks the slot
 * when the hero lacks the required evolution or level. Selecting the slot opens the shared detail
 * popup and passes this slot in, so an upgrade there can call ReloadSkill to redraw the slot.
 */
using solrezo.Character;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.BaseController
{

    public class SkillUIController : MonoBehaviour
    {
        [SerializeField] Image imgSkill;
        [SerializeField] Text lblLevel;
        [SerializeField] GameObject lockObj;
        [SerializeField] GameObject popupSkillDetail;
        /// <summary>
        /// Set per slot in the inspector; SkillDetailUI uses it to pick the arrow anchor, so the
        /// first slot is 1.
        /// </summary>
        [SerializeField] int skillID;
        private SkillModel curSkill;
        private CharacterModel curHero;

        private bool canUsed = false;

        /// <summary>
        /// Evolution is checked first and returns early. The level check then decides between
        /// unlocked (white icon, lock hidden) and locked (grey icon, lock shown, level text
        /// cleared). A null skill leaves the slot unchanged.
        /// </summary>
        public void SetSkillData(SkillModel _skill, CharacterModel _hero)
        {
            curSkill = _skill;
            curHero = _hero;
            if (curSkill != null)
            {
                if (!string.IsNullOrEmpty(curSkill.spritePath))
                {
                    // The existing icon is kept when the path is empty or no sprite loads.
                    Sprite sprite = MPHelper.LoadSkillImage(curSkill.spritePath);
                    if (sprite)
                    {
                        imgSkill.sprite = sprite;
                    }
                }

                lblLevel.text = "lv " +curSkill.level;

                if (_hero.evolutionLevel < curSkill.characterEvolution)
                {
                    imgSkill.color = Color.gray;
                    if (lockObj != null)
                    {
                        lockObj.SetActive(true);
                    }
                    lblLevel.text = "";
                    return;
                }

                if (_hero.level >= curSkill.characterLevel)
                {
                    imgSkill.color = Color.white;
                    if (lockObj != null)
                    {
                        lockObj.SetActive(false);
                    }
                }
                else
                {
                    imgSkill.color = Color.gray;
                    if (lockObj != null)
                    {
                        lockObj.SetActive(true);
                    }
                    lblLevel.text = "";
                }
            }
        }

        public void SetSkillSpirte(Sprite _imgSkill)
        {

        }

        public void SelectSkill()
        {
            if (curSkill != null)
            {
                if (popupSkillDetail != null)
                {
                    // Registers the popup with GamePopupController on every selection. The open
                    // animation runs only when the popup was inactive; an already open popup is
                    // simply refilled with this slot's skill.
                    GamePopupController.GetInstance().SetCurPopup(popupSkillDetail);

                    if (!popupSkillDetail.activeSelf)
                    {
                        popupSkillDetail.SetActive(true);
                        popupSkillDetail.GetComponent<PopupController>().ShowPopup();
                        popupSkillDetail.GetComponent<SkillDetailUI>().SetSkillDetail(curSkill, curHero,this, skillID,imgSkill.sprite);
                    }
                    else
                    {
                        popupSkillDetail.GetComponent<SkillDetailUI>().SetSkillDetail(curSkill, curHero, this, skillID, imgSkill.sprite);
                    }
                }
            }
        }
        public void ReloadSkill()
        {
            SetSkillData(curSkill, curHero);
        }

    }
}
