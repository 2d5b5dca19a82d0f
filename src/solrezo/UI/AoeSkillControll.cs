/*
 * Runs a circular area attack around this object. SetAoeSkillData stores the hero model and the
 * skill UI, then sizes the red range marker and the particle emitter's radius from the attack
 * range. ShowAoeSkillData swaps the marker for the effect and starts a coroutine. After half a
 * second, that coroutine starts the skill cooldown and hits every enemy collider inside the
 * radius. Half a second later the object deactivates itself and restores the marker.
 * SetAoeSkillData must run first, because the coroutine reads both stored references.
 */
using solrezo.Character;
using solrezo.enemy;
using System.Collections;
using UnityEngine;

namespace solrezo.UI
{
    public class AoeSkillControll : MonoBehaviour
    {
        [SerializeField]
        private GameObject redCycle;

        [SerializeField]
        private GameObject aoeSkill;

        [SerializeField]
        private ParticleSystem aoeParticle;

        private HeroDataModel _skillDataModel;

        private SkillHeroInGameUI skillInGameControll;

        public void SetAoeSkillData(HeroDataModel skillDataModel, SkillHeroInGameUI _skillInGame)
        {
            this._skillDataModel = skillDataModel;
            skillInGameControll = _skillInGame;
            //可以改变 红圈伸缩
            if (_skillDataModel.atkRange>8)
            {
                _skillDataModel.atkRange = 8;
            }
            redCycle.SetActive(true);
            aoeSkill.SetActive(false);
            // The scale is uniform and follows the range directly. For example, a range of 5 gives
            // a scale of (5, 5, 5).
            redCycle.transform.localScale = new Vector3(1, 1, 1) * _skillDataModel.atkRange;
            ParticleSystem.ShapeModule shape = aoeParticle.shape;
            shape.radius = _skillDataModel.atkRange;
        }

        //显示AOE 技能
        public void ShowAoeSkillData()
        {
            redCycle.SetActive(false);
            aoeSkill.SetActive(true);
            StartCoroutine(HideAoeSkill());
        }


        //ẩn AOE 技能
        private IEnumerator HideAoeSkill()
        {
            // The position is captured before the wait, so hits are centred where the object stood
            // when the effect began, even if it moves during the delay.
            Vector2 direction = this.gameObject.transform.position;
            yield return new WaitForSeconds(0.5f);
            // NameToLayer returns a layer index. Shifting 1 by that index turns it into the
            // single-bit mask that OverlapCircleAll expects.
            LayerMask enemyLayer = 1 << LayerMask.NameToLayer("Enemy");
            Collider2D[] collider2Ds = Physics2D.OverlapCircleAll(new Vector2(direction.x, direction.y), this._skillDataModel.atkRange, enemyLayer);

            //cooldown skill start....
            skillInGameControll.CoundownSkill();
            for (int i = 0; i < collider2Ds.Length; i++)
            {
                // The tag check and the Enemy component check must both pass. A collider on the
                // Enemy layer without that tag or component is skipped.
                if (collider2Ds[i].CompareTag("Enemy") && collider2Ds[i].gameObject.GetComponent<Enemy>() != null)
                {
                    collider2Ds[i].gameObject.GetComponent<Enemy>().AttachByHero(this._skillDataModel,true);
                }
            }
            yield return new WaitForSeconds(0.5f);
            this.gameObject.SetActive(false);
            redCycle.SetActive(true);
            aoeSkill.SetActive(false);
        }
    }
}
