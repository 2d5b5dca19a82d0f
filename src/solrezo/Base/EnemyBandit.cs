/*
 * Enemy that turns invisible with the invisible tint after each pool reset. It becomes visible,
 * with the visible tint, once it comes within _distanceToVisable of the castle or is hit through
 * either AttachByHero or TakeDamage. Update checks that distance only while the bandit is still
 * invisible and its mover is enabled.
 */
using solrezo.BaseController;
using Solrezo.Character;
using solrezo.Character;
using solrezo.enemy;
using UnityEngine;

namespace Solrezo.Base
{
    public class EnemyBandit : Enemy
    {
        [Header("Bandit")]
        [SerializeField]
        private float _distanceToVisable = 12;
        
        private void Update()
        {
            // Once the bandit is visible or its mover is stopped, the per-frame distance check is
            // skipped.
            if (!_isInvisable || !_moveObj.enabled)
            {
                return;
            }
            
            if (Vector2.Distance(transform.position, CastleIngameController.GetInstance().transform.position) <=
                _distanceToVisable)
            {
                MakeVisable();
            }
        }

        public override void AttachByHero(HeroDataModel _herodataModel, bool isSkill)
        {
            // Base hit handling runs first, while _isInvisable is still true, and visibility is
            // set afterwards; both overrides below follow the same order.
            base.AttachByHero(_herodataModel, isSkill);
            MakeVisable();
        }

        public override void AttachByHero(HeroDataModel herodataModel, Vector2 direction, bool isSkill, bool ignoreFallback = false)
        {
            base.AttachByHero(herodataModel, direction, isSkill, ignoreFallback);
            MakeVisable();
        }

        public override void TakeDamage(DamageType dmgType, float damage, Vector2 direction,CharacterPassive characterPassive, string fromStr = "No Info")
        {
            base.TakeDamage(dmgType, damage, direction, characterPassive, fromStr);
            MakeVisable();
        }

        protected override void ResetFromPool()
        {
            base.ResetFromPool();
            // This runs after the base reset, so every reused bandit starts hidden again.
            MakeInvisable();
        }

        void MakeInvisable()
        {
            _isInvisable = true;
            SetTintColor(GamePlayController.GetInstance()._colorSettings.EnemyInvisableColor);
        }

        void MakeVisable()
        {
            _isInvisable = false;
            SetTintColor(GamePlayController.GetInstance()._colorSettings.EnemyVisableColor);
        }
    }
}
