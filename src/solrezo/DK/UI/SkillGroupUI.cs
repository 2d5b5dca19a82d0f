/*
 * Places the in-game hero skill group on the left or right side of the screen from a saved
 * preference, and forwards skill resets to one of three skill slots.
 */
using solrezo.Character;
using UnityEngine;
using UnityEngine.UI;

namespace Solrezo.DK.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class SkillGroupUI : MonoBehaviour
    {
        RectTransform _rectTransform;
        [SerializeField]
        SkillHeroInGameUI heroSkill1;
        [SerializeField]
        SkillHeroInGameUI heroSkill2;
        [SerializeField]
        SkillHeroInGameUI heroSkill3;

        private void Awake()
        {
            this._rectTransform = GetComponent<RectTransform>();
        }

        private void Start()
        {
            UpdateSideArea();
        }

        /// <summary>
        /// Can be run again after the preference changes. The RectTransform is fetched again if
        /// Awake has not run yet.
        /// </summary>
        public void UpdateSideArea()
        {
            if(this._rectTransform == null)
                this._rectTransform = GetComponent<RectTransform>();

            if (this._rectTransform == null)
                return;


            // A SKILL_AREA of 0, which is also the value when the key is unset, anchors the group
            // to the middle of the right edge, 72 units inside and 625 below center. Any other
            // value mirrors it on the left.
            if (PlayerPrefs.GetInt("SKILL_AREA",0) == 0)
            {
                _rectTransform.anchorMin = new Vector2(1f, 0.5f);
                _rectTransform.anchorMax = new Vector2(1f, 0.5f);
                _rectTransform.anchoredPosition = new Vector2(-72f, -625f);
            }
            else
            {
                _rectTransform.anchorMin = new Vector2(0f, 0.5f);
                _rectTransform.anchorMax = new Vector2(0f, 0.5f);
                _rectTransform.anchoredPosition = new Vector2(72f, -625f);
            }
        }

        /// <summary>
        /// IDs 1 to 3 start the countdown on the matching slot; other IDs are ignored.
        /// </summary>
        public void ResetSkill(int skillID)
        {
            switch (skillID)
            {
                case 1:
                    heroSkill1.CoundownSkill();
                    break;
                case 2:
                    heroSkill2.CoundownSkill();
                    break;
                case 3:
                    heroSkill3.CoundownSkill();
                    break;
            }
        }
    }
}
