/*
 * Shows a hero's skills in a fixed pool of SkillUIController slots: slot i gets skill i and is
 * shown, and slots past the hero's skill count are hidden.
 */
using System.Collections.Generic;
using solrezo.Character;
using UnityEngine;

namespace solrezo.BaseController
{
    public class ListSkillUIController : MonoBehaviour
    {
        [SerializeField]
        private List<SkillUIController> listSkill = new List<SkillUIController>();

        public void SetListSkillData(CharacterModel _hero)
        {
            // Skills beyond the number of slots are skipped; for example, 5 skills and 4 slots
            // show only the first 4.
            for (int i = 0; i < _hero.skillList.Count; i++)
            {
                if (i < listSkill.Count)
                {
                    listSkill[i].SetSkillData(_hero.skillList[i], _hero);
                    listSkill[i].gameObject.SetActive(value: true);
                }
            }
            for (int j = _hero.skillList.Count; j < listSkill.Count; j++)
            {
                listSkill[j].gameObject.SetActive(value: false);
            }
        }
    }
}
