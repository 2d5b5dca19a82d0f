/*
 * Turns pointer input into hero skill casts during play and announces each cast through three
 * events that other components subscribe to. One of the UsedX methods first arms an aiming mode: a
 * line, an area marker or strikes across the whole scene. While the button is held, Update turns
 * the line toward the pointer or moves the marker to it. On release, Update fires the matching
 * event or starts the strike coroutine, restores time scale to 1 and clears the mode flags. The
 * Auto methods fire the same events at a given enemy without aiming.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using solrezo.Character;
using solrezo.enemy;
using solrezo.UI;
using solrezo.model;
using solrezo.DataManager;

namespace solrezo.BaseController
{

    public class SkillIngameController : MonoBehaviour
    {
        [SerializeField] GameObject myPlayer;
        //SKill 1
        [SerializeField] GameObject lineSkill;
        [SerializeField] GameObject aoeSkill;
        [SerializeField] GameObject skillLine1;
        [SerializeField] GameObject skillAoe1;
        [SerializeField] GameObject skillAoeAllScene;
        [SerializeField] AoeSkillControll aoeSkillControll;
        /// <summary>
        /// isUsedSkill says a cast is armed; at most one of the three mode flags below is set by
        /// the UsedX methods, and Update checks them in the order line, aoe, all scene.
        /// </summary>
        bool isUsedSkill;
        bool isUsedSkillLine;
        bool isUsedSkillAoe;
        bool isUsedSkillAoeAllScene;
        [SerializeField] Transform aoeAllPos;

        /// <summary>
        /// Built only by UsedSkillAoe and by AutoUsedSkill3 for charID 1; GetSkillKind needs one of
        /// them to have run first.
        /// </summary>
        HeroDataModel _skillDataModel;

        void Update()
        {

            if (Input.GetMouseButton(0))
            {
                if (isUsedSkill)
                {
                    if (isUsedSkillLine)
                    {
                        Vector2 direction = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition) - (Vector2)lineSkill.transform.position;
                        // Atan2(x, y) measures the angle from the +y axis, and rotating around
                        // Vector3.back turns positive angles clockwise, so the indicator's up axis
                        // points at the pointer. For example, direction (1, 1) gives 45 degrees.
                        // Lerp with t = 1 returns the target, so the line snaps to it.
                        Quaternion toRotation = Quaternion.AngleAxis(Mathf.Atan2(direction.x, direction.y) * Mathf.Rad2Deg, Vector3.back);
                        lineSkill.transform.rotation = Quaternion.Lerp(lineSkill.transform.rotation, toRotation, 1);
                    }
                    else if (isUsedSkillAoe)
                    {
                        Vector2 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        // Keeps this object's z so the marker stays on the same depth plane while
                        // following the pointer.
                        aoeSkill.transform.position = new Vector3(position.x, position.y, gameObject.transform.position.z);
                    }
                }
                
            }

            if (Input.GetMouseButtonUp(0))
            {
                if (isUsedSkill)
                {
                    isUsedSkill = false;
                    lineSkill.SetActive(false);
                    skillAoeAllScene.SetActive(false);
                    if (isUsedSkillLine)
                    {
                        Vector2 direction = Camera.main.ScreenToWorldPoint(Input.mousePosition) - lineSkill.transform.position;
                        // Releasing below the line's origin cancels the cast: time scale is
                        // restored and no event fires. The mode flags are reset by the next UsedX
                        // call, since each of those sets all three.
                        if (direction.y < 0)
                        {
                            GamePlayController.GetInstance().SetTimeScale(1f);
                            return;
                        }
                        UsedSkill1(direction);
                    }
                    else if (isUsedSkillAoe)
                    {
                        Vector2 aoepos = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        // The area cast receives the pointer's world position, while the line cast
                        // receives a direction relative to the line's origin.
                        UsedSkill3(aoepos);
                        aoeSkillControll.ShowAoeSkillData();
                    }
                    else if (isUsedSkillAoeAllScene)
                    {
                        StartCoroutine(SkillAoeAllSceneAction());
                    }
                    GamePlayController.GetInstance().SetTimeScale(1f);

                    isUsedSkillLine = false;
                    isUsedSkillAoe = false;
                    isUsedSkillAoeAllScene = false;
                }
            }

        }

        public SkillKind GetSkillKind(int index)
        {
            return _skillDataModel.GetSkillKind(index);
        }

        public delegate void OneUsedSkill1(Vector2 direction);
        /// <summary>
        /// Each event starts with an empty delegate, so firing it with no subscribers does nothing
        /// instead of throwing.
        /// </summary>
        public event OneUsedSkill1 UsedSkill1 = delegate (Vector2 direction) { };
        public delegate void OneUsedSkill2();
        public event OneUsedSkill2 UsedSkill2 = delegate () { };
        public delegate void OneUsedSkill3(Vector2 direction);
        public event OneUsedSkill3 UsedSkill3 = delegate (Vector2 direction) { };


        /// <summary>
        /// Ten strikes 0.2 seconds apart, about two seconds in all, each at a random child of
        /// aoeAllPos. Random.Range with int arguments excludes the upper bound, so every child
        /// index can be picked. Each strike spawns an effect that is destroyed after 2 seconds. It
        /// then hits every collider within radius 1 on the Enemy layer that also carries the Enemy
        /// tag and an Enemy component.
        /// </summary>
        IEnumerator SkillAoeAllSceneAction()
        {
            for (int i = 0; i < 10; i++)
            {
                yield return new WaitForSeconds(0.2f);
                Transform _curTran = aoeAllPos.GetChild(Random.Range(0, aoeAllPos.childCount));
                GameObject _aoeObj = Instantiate(skillAoe1, _curTran.position, Quaternion.identity) as GameObject;
                _aoeObj.transform.localPosition = new Vector3(_curTran.position.x,_curTran.position.y, 0);
                Destroy(_aoeObj, 2f);
                Collider2D[] hitColliders = Physics2D.OverlapCircleAll(new Vector2(_curTran.position.x, _curTran.position.y), 1f, 1 << LayerMask.NameToLayer("Enemy"));
                for (int j = 0; j < hitColliders.Length; j++)
                {
                    if (hitColliders[j].CompareTag("Enemy"))
                    {
                        if (hitColliders[j].gameObject.GetComponent<Enemy>() != null)
                        {
                            hitColliders[j].gameObject.GetComponent<Enemy>().OnHitDamage(200, 0.2f, 2f);
                        }
                    }
                }
            }
            yield return true;
        }

        public void UsedLineSkill()
        {
            isUsedSkill = true;
            lineSkill.SetActive(true);
            skillAoeAllScene.SetActive(false);
            isUsedSkillLine = true;
            isUsedSkillAoe = false;
            isUsedSkillAoeAllScene = false;
        }

        public void UsedSkillAoe(CharacterModel _hero, SkillHeroInGameUI _skillIngame)
        {
            isUsedSkill = true;
            aoeSkill.SetActive(true);
            lineSkill.SetActive(false);
            skillAoeAllScene.SetActive(false);
            aoeSkill.transform.localPosition = new Vector3(0, 0, 0);
            isUsedSkillLine = false;
            isUsedSkillAoe = true;
            isUsedSkillAoeAllScene = false;

            // Reads the hero's third skill, so skillList must hold at least three entries.
            SkillModel _curSkill = _hero.skillList[2];
            _skillDataModel = new HeroDataModel();
            _skillDataModel.GetDataFromSkill(_curSkill, _hero);
            aoeSkillControll.SetAoeSkillData(_skillDataModel, _skillIngame);
        }

        public void UsedSkillAoeAllScene()
        {
            isUsedSkill = true;
            lineSkill.SetActive(false);
            skillAoeAllScene.SetActive(true);
            // This mode does not activate the area marker; it only moves it to local z -5.
            aoeSkill.transform.localPosition = new Vector3(0, 0, -5);
            isUsedSkillLine = false;
            isUsedSkillAoe = false;
            isUsedSkillAoeAllScene = true;
        }

        public void UseSkill1Action()
        {
            UsedSkill1(Vector2.zero);
        }

        public void UseSkill2Action()
        {
            UsedSkill2();
        }

        public void UseSkill3Action()
        {
            UsedSkill3(Vector2.zero);
        }

        /// <summary>
        /// Unlike AutoUsedSkill1, this passes the enemy's world position rather than a direction
        /// from the line.
        /// </summary>
        public void AutoUsedSkill1Hero3(GameObject enemy)
        {
            Vector2 detail = enemy.transform.position;
            UsedSkill1(detail);
        }
        public void AutoUsedSkill1(GameObject enemy)
        {
            // Uses the same rule as manual aiming: an enemy below the line's origin is ignored and
            // no event fires.
            Vector2 direction = enemy.transform.position - lineSkill.transform.position;
            if (direction.y < 0)
            {
                return;
            }
            UsedSkill1(direction);
        }

        public void AutoUsedSkill2(GameObject enemy)
        {
            UsedSkill2();
        }

        /// <summary>
        /// The event fires for every hero. Only charID 1 also places the area marker on the enemy
        /// at z -5, loads the third skill's data and shows the area result half a second later.
        /// </summary>
        public void AutoUsedSkill3(GameObject enemy, CharacterModel _hero, SkillHeroInGameUI _skillIngame)
        {
            UsedSkill3(Vector2.zero);
            if (_hero.charID == 1)
            {
                Vector2 pos = enemy.transform.position;
                SkillModel _curSkill = _hero.skillList[2];
                _skillDataModel = new HeroDataModel();
                _skillDataModel.GetDataFromSkill(_curSkill, _hero);
                aoeSkill.SetActive(true);
                aoeSkill.transform.position =  new Vector3(pos.x, pos.y,-5);
                aoeSkillControll.SetAoeSkillData(_skillDataModel, _skillIngame);
                PlayCoroutine(0.5f, () =>
                {
                    aoeSkillControll.ShowAoeSkillData();
                });

            }
        }

        /// <summary>
        /// The delay uses WaitForSeconds, which runs on scaled time, so it stretches with
        /// GamePlayController's time scale and does not elapse while time scale is 0.
        /// </summary>
        public void PlayCoroutine(float delayTime, System.Action action)
        {
            StartCoroutine(PlayCoroutine2(delayTime, action));
        }

        public IEnumerator PlayCoroutine2(float delayTime, System.Action action)
        {
            yield return new WaitForSeconds(delayTime);
            action();
        }
    }
}
