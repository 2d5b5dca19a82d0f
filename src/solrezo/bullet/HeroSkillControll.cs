/*
 * Applies a hero skill's damage to enemies, either on contact through the trigger or all at once
 * with AttachEnemy. Both paths pass the model set by SetHeroData to Enemy.AttachByHero with true
 * as the second argument.
 */
using solrezo.Character;
using solrezo.enemy;
using UnityEngine;

namespace solrezo.bullet
{
    public class HeroSkillControll : MonoBehaviour
    {
        public HeroDataModel _heroDataModel;

        public virtual void SetHeroData(HeroDataModel _hero)
        {
            if (_hero == null)
            {
                // A null model is logged, but it is still stored.
                Debug.LogError("_hero == null " + gameObject.name);
            }

            _heroDataModel = _hero;
        }

        public void AttachEnemy()
        {
            var _pos = (Vector2) gameObject.transform.position;
            // The radius is 10 and only the Enemy layer is searched. Each match must also carry
            // the Enemy tag and an Enemy component.
            var hitCollider2Ds = Physics2D.OverlapCircleAll(new Vector2(_pos.x, _pos.y), 10,
                1 << LayerMask.NameToLayer("Enemy"));
            for (int i = 0; i < hitCollider2Ds.Length; i++)
            {
                if (hitCollider2Ds[i].CompareTag("Enemy") &&
                    hitCollider2Ds[i].gameObject.GetComponent<Enemy>() != null)
                {
                    hitCollider2Ds[i].gameObject.GetComponent<Enemy>().AttachByHero(_heroDataModel, true);
                }
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("Enemy"))
            {
                other.gameObject.GetComponent<Enemy>().AttachByHero(_heroDataModel, true);
            }
        }
    }
}
