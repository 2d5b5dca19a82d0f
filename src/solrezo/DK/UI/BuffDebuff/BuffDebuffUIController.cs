/*
 * Shows buff icons in a grid. AddBuff spawns an icon from the pool, resets its tweens and alpha,
 * initializes it from the skill and records it in a dictionary keyed by the skill. For SELF_BUFF
 * skills, a coroutine later blinks the icon and then despawns it and removes the skill entry.
 * Other skill types stay listed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;

namespace Solrezo.DK.UI.BuffDebuff
{
    public class BuffDebuffUIController : MonoBehaviour
    {
        [SerializeField] Transform _gridGroup;

        [Header("Pool")]
        [SerializeField]
        SpawnPool _buffUIPool;
        [Header("Prefabs")]
        [SerializeField]
        GameObject                              _buffUIPrefab;
        [SerializeField]
        Dictionary<solrezo.Character.SkillModel, BuffInfoUI> _dicBuffDebuff = new Dictionary<solrezo.Character.SkillModel, BuffInfoUI>();

        private void Awake()
        {
        }

        private void Start()
        {
        }

        public void AddBuff(solrezo.Character.SkillModel skill)
        {
            GameObject go = _buffUIPool.Spawn(_buffUIPrefab, _gridGroup).gameObject;
            go.SetActive(true);
            // A reused pooled object may still have a fade running or be left at zero alpha, so
            // its tweens are cancelled and it is set fully opaque at once.
            LeanTween.cancel(go);
            LeanTween.alpha(go, 1f, 0f);
            go.transform.localPosition = new Vector3(0, 0, 0);
            BuffInfoUI buff = go.GetComponent<BuffInfoUI>();
            buff.Init(skill);

            // Dictionary.Add throws ArgumentException when the same skill is added twice, and by
            // then the icon has already been spawned.
            _dicBuffDebuff.Add(skill, buff);
            if(skill.skillTypes == solrezo.Character.SkillType.SELF_BUFF)
            {
                StartCoroutine(RemoveBulfActive(skill, go));
            }
        }

        IEnumerator RemoveBulfActive(solrezo.Character.SkillModel skill,GameObject buffUI)
        {
            // Waits until 2 seconds before the buff ends. For example, with a duration of 10 the
            // icon blinks from second 8 and is removed at second 10.
            yield return new WaitForSeconds(skill.duaration - 2f);
            // Five loops of a 0.4-second fade span the 2-second wait that follows.
            LeanTween.alpha(buffUI, 0f, 0.4f).setLoopCount(5);
            yield return new WaitForSeconds(2f);
            _buffUIPool.Despawn(buffUI.transform);
            _dicBuffDebuff.Remove(skill);
        }
    }
}
