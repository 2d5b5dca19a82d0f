/*
 * Holds one allied support hero in a slot. SetAlliesHero spawns the support prefab for the hero's
 * charID as a child of this object, at its position, and keeps that prefab's
 * SupportHeroInGameController; every other call is passed on to that controller. Stun and buff
 * calls do nothing until a hero is set. GetHeroDataModel and Attack use the controller without a
 * check, so SetAlliesHero must run first.
 */
using UnityEngine;
using solrezo.enemy;
using solrezo.Character;
using solrezo.DataManager;


namespace solrezo.BaseController
{
    public class AlliesHeroIngame : MonoBehaviour
    {
        public int slotID; 
         CharacterModel curHero;
        [HideInInspector] public SupportHeroInGameController heroController;
        GameObject alliesHero;
        public HeroDataModel GetHeroDataModel()
        {
            return heroController.GetHeroDataModel();
        }
        public void SetAlliesHero(CharacterModel _hero)
        {
            curHero = _hero;
            alliesHero = GameObject.Instantiate(PrefabsInGame.GetInstance().GetPrefabsSupport(curHero.charID));
            alliesHero.gameObject.SetActive(true);
            // The parent is set before the world position is copied, so the hero starts exactly on
            // the slot and then moves with it.
            alliesHero.transform.SetParent(gameObject.transform);
            alliesHero.transform.position = transform.position;
            heroController = alliesHero.GetComponent<SupportHeroInGameController>();
            heroController.SetAlliesHero(_hero);
        }

        public void Attack(Vector2 direction, Enemy enemy)
        {
            heroController.AttachNormal(enemy);
        }

        public void UsedSkillBulf(HeroDataModel _skillBulfData)
        {
            if (heroController != null)
            {
                heroController.UsedSkillBulf(_skillBulfData);
            }
        }

        public void TakePassiveBuff(SkillModel skill)
        {

        }

        public void StunHero(float time)
        {
            if (heroController != null)
            {
                heroController.StunHero(time);
            }
        }

        public void BulfFromMainHeroSkill(SkillModel skill)
        {
            if (heroController != null)
            {
                heroController.BulfFromMainHeroSkill(skill);
            }
        }
    }
}
