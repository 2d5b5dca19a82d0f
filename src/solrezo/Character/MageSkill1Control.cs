/*
 * Aims and fires a mage area skill. SetAoeSkillData must come first: it stores the skill stats and
 * hero and sizes the red targeting circle and particle radius to the range, capped at 8. While the
 * pointer is held the object follows it, and releasing fires once. Firing hides the circle, shows
 * the effect, plays the sound if enabled and starts the hero's skill animation. It hits every
 * collider within range that is on the Enemy layer, tagged Enemy and has an Enemy component. Then
 * it resets skill slot 1 in SkillGroupUI and destroys itself after 4 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using solrezo.enemy;
using solrezo.hero;
using Solrezo.DK.UI;
using Spine.Unity;
using UnityEngine;

namespace solrezo.Character
{
    public class MageSkill1Control : MonoBehaviour
    {
        [SerializeField] private GameObject redCycle;
        [SerializeField] private GameObject aoeSkill;
        [SerializeField] private ParticleSystem aoeParticle;
        [SerializeField] private AudioSource exploreAudio;
        private HeroDataModel _skillDataModel;
        private MainHeroIngameController mainHero;

        /// <summary>
        /// True while the skill can still be aimed and fired. Release clears it, so each
        /// SetAoeSkillData allows a single shot.
        /// </summary>
        private bool isUsedSkill;

        private Transform _tranfrom;
        private void Start()
        {
            isUsedSkill = true;
            _tranfrom = transform;
        }

        private void Update()
        {
            // GetMouseButton also reports a single touch on mobile through Unity's mouse
            // emulation, so the same code handles both.
            if (Input.GetMouseButton(0))
            {
                if(!isUsedSkill) return;
                Vector2 touchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                _tranfrom.transform.position = new Vector3(touchPosition.x, touchPosition.y, 0);
            }

            if (Input.GetMouseButtonUp(0))
            {
                if(!isUsedSkill) return;
                isUsedSkill = false;
                ShowAoeSkillData();
            }
        }

        public void SetAoeSkillData(HeroDataModel skillDataModel,MainHeroIngameController _mainHero)
        {
            mainHero = _mainHero;
            _skillDataModel = skillDataModel;
            // The cap writes into the model that was passed in, so the caller's object also ends
            // up with the reduced range.
            if (_skillDataModel.atkRange > 8)
            {
                _skillDataModel.atkRange = 8f;
            }
            redCycle.SetActive(true);
            aoeSkill.SetActive(false);
            // The circle's scale and the particle radius both use the capped range, so the visuals
            // match the hit radius used in HideAoeSkill.
            redCycle.transform.localScale = Vector3.one * _skillDataModel.atkRange;
            var shape = aoeParticle.shape;
            shape.radius = _skillDataModel.atkRange;
            isUsedSkill = true;
        }

        public void ShowAoeSkillData()
        {
            redCycle.SetActive(false);
            aoeSkill.SetActive(true);
            StartCoroutine(HideAoeSkill());
        }

        IEnumerator HideAoeSkill()
        {
            if (SoundManager.GetInstance().isPlaySound)
            {
                exploreAudio.Play();
            }

            mainHero.UsedSkill1Anim();
            // The hit test is centered on the effect object's world position, and the layer mask
            // is built from the Enemy layer's name.
            var listEnemy = Physics2D.OverlapCircleAll(aoeSkill.transform.position, _skillDataModel.atkRange,
                1 << LayerMask.NameToLayer("Enemy"));
            for (int i = 0; i < listEnemy.Length; i++)
            {
                if (listEnemy[i].CompareTag("Enemy") &&
                    listEnemy[i].gameObject.GetComponent<Enemy>() != null)
                {
                    listEnemy[i].gameObject.GetComponent<Enemy>().AttachByHero(_skillDataModel,true);
                }
            }
            SingletonClass<SkillGroupUI>.Instance.ResetSkill(1);
            // Destroying the object after the wait also ends this coroutine, so the effect stays
            // visible for 4 seconds before removal.
            yield return new WaitForSeconds(4);
            Destroy(gameObject);
        }

        
    }
}
