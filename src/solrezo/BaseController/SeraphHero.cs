/*
 * Support hero that keeps the base attack behaviour and, one second after being assigned, sends
 * the castle a passive all-hero buff raising damage and attack rate by 20 percent each.
 */
using System.Collections;
using solrezo.Character;
using UnityEngine;

namespace solrezo.BaseController
{
    public class SeraphHero : SupportHeroInGameController
    {
        public override void SetAlliesHero(CharacterModel hero)
        {
            base.SetAlliesHero(hero);

            StartCoroutine(BulfForAll());
        }

        IEnumerator BulfForAll()
        {
            // Runs once per SetAlliesHero call, so assigning a hero again sends another buff.
            yield return new WaitForSeconds(1f);

            SkillModel skillBulf = new SkillModel();
            skillBulf.damagePercentIncrease = 20;
            skillBulf.atkRatePercent = 20;
            skillBulf.Kind = SkillKind.Passive;
            skillBulf.skillTypes = SkillType.BulfAll;
            skillBulf.spritePath = "Assets/Resources/Sprites/skill_icon.png+Skill_H01_2";
            skillBulf.targetType = SkillTarget.Hero;
            
            CastleIngameController.GetInstance().BulfFromAlly(skillBulf);
        }
    }
}
