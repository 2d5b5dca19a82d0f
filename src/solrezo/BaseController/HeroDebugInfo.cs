using solrezo.Character;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.BaseController
{
    /// <summary>
    /// Debug panel on the hero screens: shows the raw stats of the selected hero.
    /// </summary>
    public class HeroDebugInfo : MonoBehaviour
    {
        [SerializeField] Text lblInfo;

        public void SetHeroData(CharacterModel hero)
        {
            if (lblInfo == null || hero == null)
                return;
            lblInfo.text = string.Format("Lv {0}/{1} Evo {2}\nDmg {3} Rate {4} Crit {5}/{6}\nHP {7} Armor {8} Range {9}",
                hero.level, hero.levelMax, hero.evolutionLevel, hero.damage, hero.atkRate, hero.crit, hero.critRate,
                hero.blood, hero.armor, hero.atkRange);
        }
    }
}
