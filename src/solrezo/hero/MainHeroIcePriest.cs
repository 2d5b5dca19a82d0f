/*
 * Ice priest hero: skill 1 spawns its own AOE prefab, skills 2 and 3 hand the hero model to their
 * controls, and each normal shot is delayed slightly behind a muzzle particle.
 */
using System.Collections;
using System.Collections.Generic;
using solrezo.bullet;
using solrezo.BaseController;
using solrezo.Character;
using UnityEngine;

namespace solrezo.hero
{
    public class MainHeroIcePriest : MainHeroIngameController
    {
        private CastleIngameController _castle;

        [SerializeField]
        private GameObject skill1Prefabs;

        [SerializeField]
        private GameObject skill2Prefabs;

        [SerializeField]
        private GameObject skill3Prefabs;

        [SerializeField]
        private GameObject bulletStartParticle;

        [SerializeField]
        private Character.MageSkill2Control skill2Controll;

        [SerializeField]
        private Character.MageSkill3Control skill3Controll;


        /// <summary>
        /// This override skips the base method, so no skill animation plays and isUsedSkill is left
        /// unchanged.
        /// </summary>
        public override void UsedSkill1(Vector2 direction)
        {
            if(!GetSkill1State())
                return;
            // A zero direction spawns at the bullet origin and only passes the data. Any other
            // value is used as the circle's world position, and the circle is also shown.
            if (direction == Vector2.zero)
            {
                var clone1 = Instantiate(skill1Prefabs, bulletStartPos.position, Quaternion.identity);
                // The skill data is rebuilt from the first skill and the current hero on every
                // cast.
                var skillModel = CurHero.skillList[0];
                var heroDataModel = new HeroDataModel();
                heroDataModel.GetDataFromSkill(skillModel, CurHero);

                clone1.GetComponent<MageSkill1Control>().SetAoeSkillData(heroDataModel, this);
                return;
            }

            var circle = Instantiate(skill1Prefabs, direction, Quaternion.identity);
            var skillModel1 = CurHero.skillList[0];
            var dataModel = new HeroDataModel();
            dataModel.GetDataFromSkill(skillModel1,CurHero);
            
            circle.GetComponent<MageSkill1Control>().SetAoeSkillData(dataModel, this);
            circle.GetComponent<MageSkill1Control>().ShowAoeSkillData();
        }
        public override void UsedSkill2()
        {
            // The hero is set before the base call, so the control receives it even when
            // skill2Ready is false.
            skill2Controll.SetMainHero(this.CurHero);
            base.UsedSkill2();
        }
        
        public override void UsedSkill3(Vector2 _direction)
        {
            base.UsedSkill3(_direction);
            skill3Controll.SetMainHero(this.CurHero);
        }

        public override void SpinAttackEndEvent()
        {
            StartCoroutine(AttachRandom());
        }

        private IEnumerator AttachRandom()
        {
            // A random 0.02–0.07 s offset comes before the muzzle particle and before the base
            // shot or passive.
            yield return new WaitForSeconds(UnityEngine.Random.Range(.02f, .07f));
            var _clone = _spawnPoolBullet.Spawn(bulletStartParticle,
                bulletStartPos.position, Quaternion.identity).gameObject;
            base.SpinAttackEndEvent();
        }
    }
}
