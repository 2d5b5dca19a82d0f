/*
 * The icon for one skill. Init loads the skill's sprite from its path; a failed load clears the
 * icon, and an empty path leaves the previous sprite in place, which matters when the pooled icon
 * is reused.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Solrezo.DK.UI.BuffDebuff
{
    [RequireComponent(typeof(Image))]
    public class BuffInfoUI : MonoBehaviour
    {
        [SerializeField] Image _skillIcon;
        [SerializeField] Image _cooldownRing;

        solrezo.Character.SkillModel _skillModel;
        float _duration;

        public void Init(solrezo.Character.SkillModel skill)
        {
            //Init Icon Skill
            if (!string.IsNullOrEmpty(skill.spritePath))
            {
                Sprite img = solrezo.MPHelper.LoadSkillImage(skill.spritePath);
                _skillIcon.sprite = img ? img : null;
            }
        }

        public void Reset(solrezo.Character.SkillModel skill)
        {
            
        }
    }
}
