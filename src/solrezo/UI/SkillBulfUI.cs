/*
 * Runs a circular area skill around this object in the same way as the AOE skill control, except
 * that the attack range is not capped. SetAoeSkillData sizes the range marker and the particle
 * radius. ShowAoeSkillData swaps in the effect and starts a coroutine. After half a second, the
 * coroutine starts the cooldown and hits each enemy in range. After another half second, the
 * object deactivates itself and restores the marker. SetAoeSkillData must run first, because the
 * coroutine reads both stored references.
 */
using solrezo.Character;
using System.Collections;
using UnityEngine;

namespace solrezo.UI
{
    public class SkillBulfUI : MonoBehaviour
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
            redCycle.SetActive(true);
            aoeSkill.SetActive(false);
            // The range is used as given, with no upper limit. A range of 12, for example, scales
            // the marker to 12 and sets a 12-unit particle radius.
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
            // The centre is captured before the delay, so the hit test uses the starting position
            // even if the object moves.
            Vector2 direction = this.gameObject.transform.position;
            yield return new WaitForSeconds(0.5f);
            // Converts the layer index into a one-bit mask, so the overlap query sees only
            // colliders on the Enemy layer.
            LayerMask enemyLayer = 1 << LayerMask.NameToLayer("Enemy");
            Collider2D[] collider2Ds = Physics2D.OverlapCircleAll(new Vector2(direction.x, direction.y), this._skillDataModel.atkRange, enemyLayer);
            //cooldown skill start....
            skillInGameControll.CoundownSkill();
           
            for (int i = 0; i < collider2Ds.Length; i++)
            {
                // A collider must have the Enemy tag and an Enemy component. Anything else on that
                // layer is ignored.
                if (collider2Ds[i].CompareTag("Enemy") && collider2Ds[i].gameObject.GetComponent<enemy.Enemy>() != null)
                {
                    collider2Ds[i].gameObject.GetComponent<enemy.Enemy>().AttachByHero(this._skillDataModel,true);
                }
            }
            yield return new WaitForSeconds(0.5f);
            // Deactivating first, then resetting the marker and effect, leaves the object ready
            // for the next SetAoeSkillData and ShowAoeSkillData.
            this.gameObject.SetActive(false);
            redCycle.SetActive(true);
            aoeSkill.SetActive(false);
        }
    }
}
