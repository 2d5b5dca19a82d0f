/*
 * Hosts the player's main hero during a level. SetMainHero instantiates the hero prefab under this
 * object, gives its controller the bullet pool and fills the three skill UIs. Start subscribes to
 * the skill controller's three skill events, and OnDestroy removes them, forwarding each to the
 * hero's controller. Attack decides every normal-attack request: it is dropped while the screen is
 * held, a skill is active or no hero is set yet. In auto mode, a countdown ticked by Update
 * decides when the skill UIs are tried in order before a plain attack.
 */
using solrezo.Character;
using solrezo.DataManager;
using solrezo.hero;
using PathologicalGames;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace solrezo.BaseController
{
    public class MainHeroIngame : MonoBehaviour
    {
        #region Bind things in editor

        [SerializeField]
        private SkillIngameController _skillIngamecontroller;
        [SerializeField]
        private bool _autoSkill = true;
        #endregion

        private GameObject mainHero;

        private MainHeroIngameController _mainHeroController;

        [SerializeField]
        private SkillHeroInGameUI _skill1UI;
        [SerializeField]
        private SkillHeroInGameUI _skill2UI;
        [SerializeField]
        private SkillHeroInGameUI _skill3UI;
        [SerializeField]
        private SpawnPool _spawnPoolBullet;
        

        // Use this for initialization
        void Start()
        {
            _skillIngamecontroller.UsedSkill1 += OneUsedSkill1;
            _skillIngamecontroller.UsedSkill2 += OneUsedSkill2;
            _skillIngamecontroller.UsedSkill3 += OneUsedSkill3;
        }

        /// <summary>
        /// Starts at 10, so no auto skill is tried during roughly the first ten seconds. Each
        /// successful auto skill resets it to 5.
        /// </summary>
        private float counterTimeNextSkill = 10f;

        void Update(){
            // Not clamped, so it keeps going negative, and any value at or below zero lets Attack
            // try skills.
            counterTimeNextSkill -= Time.deltaTime;
        }

        public void SetMainHero(CharacterModel _hero)
        {
            mainHero = Instantiate(PrefabsInGame.GetInstance().GetMainHero(_hero.charID));
            mainHero.SetActive(true);
            mainHero.transform.SetParent(gameObject.transform);
            mainHero.transform.localScale = new Vector3(1, 1, 1);
            mainHero.transform.position = transform.position;
            _mainHeroController = mainHero.GetComponent<MainHeroIngameController>();
            _mainHeroController.SetMainHero(_hero);
            // The hero controller spawns its bullets from this pool, which is shared with the
            // scene.
            _mainHeroController._spawnPoolBullet = _spawnPoolBullet;

            // The hero's skillList must hold at least three entries, one per skill UI.
            _skill1UI.SetSkillData(_hero.skillList[0], _hero);
            _skill2UI.SetSkillData(_hero.skillList[1], _hero);
          	_skill3UI.SetSkillData(_hero.skillList[2], _hero);
        }

        /// <summary>
        /// Runs action after delayTime seconds through a coroutine on this component, so it stops
        /// if this GameObject is destroyed or deactivated first.
        /// </summary>
        void PlayCoroutine(float delayTime, System.Action action)
        {
            StartCoroutine(PlayCoroutine2(delayTime, action));
        }

        IEnumerator PlayCoroutine2(float delayTime, System.Action action)
        {
            yield return new WaitForSeconds(delayTime);
            action();
        }


        /// <summary>
        /// Removes the handlers so the skill controller no longer calls into this destroyed
        /// component.
        /// </summary>
        void OnDestroy()
        {
            _skillIngamecontroller.UsedSkill1 -= OneUsedSkill1;
            _skillIngamecontroller.UsedSkill2 -= OneUsedSkill2;
            _skillIngamecontroller.UsedSkill3 -= OneUsedSkill3;
        }

        public void BulfFromAlly(SkillModel skill) {
            // Fetches the controller lazily from mainHero, which therefore has to be set by
            // SetMainHero first.
            if (_mainHeroController == null) {
                _mainHeroController = mainHero.GetComponent<MainHeroIngameController>();
            }
            _mainHeroController.UsedPassiveSkill(skill);
        }

        private void OneUsedSkill1(Vector2 direction)
        {
            _mainHeroController.UsedSkill1(direction);
        }

        private void OneUsedSkill2(){
            _mainHeroController.UsedSkill2();
        }

        private void OneUsedSkill3(Vector2 direction)
        {
            _mainHeroController.UsedSkill3(direction);
        }

        public void UsedSkillBulf(HeroDataModel _skillBulfData)
        {
            if (_mainHeroController != null) {
                _mainHeroController.UsedSkillBulf(_skillBulfData);
            }
        }

        public void TiedUpHero(float time){
            _mainHeroController.TiedUpHero(time);
        }

  		/// <summary>
        /// Stuned for a moment
        /// </summary>
        public void StunHero(float time){
        	_mainHeroController.StunHero(time);
        }

        /// <summary>
        /// Attack with normal attack
        /// </summary>
        public void Attack(Vector2 direction, GameObject enemy)
        {
            if (_mainHeroController == null || InGameAreaClick.GetInstance().isHoldDown
                || _mainHeroController.GetUsingSkilState()) {
                return;
            }

            if (_autoSkill) {
                if (counterTimeNextSkill > 0) {
                    _mainHeroController.Attack(direction, enemy);
                } else {
                    // The skills are tried in order 1, 2, 3, and the first one that fires skips
                    // the rest and the plain attack. For example, with the counter at -0.2, skill
                    // 1 declining and skill 2 firing, the counter becomes 5 and neither skill 3
                    // nor a normal attack happens. If all three decline, a plain attack is made
                    // and the counter stays at or below zero, so the skills are tried again on the
                    // next call.
                    bool isAutoAttack = _skill1UI.AutoUsedSkill(enemy);
                    if (!isAutoAttack) {
                        isAutoAttack = _skill2UI.AutoUsedSkill(enemy);
                    } else {
                        counterTimeNextSkill = 5f;
                    }

                    if (!isAutoAttack) {
                    	isAutoAttack = _skill3UI.AutoUsedSkill(enemy);
                    } else {
                        counterTimeNextSkill = 5f;
                    }

                    if (!isAutoAttack) {
                        _mainHeroController.Attack(direction, enemy);
                    } else {
                        counterTimeNextSkill = 5f;
                    }
                }
            } else {
                _mainHeroController.Attack(direction, enemy);
            }
        }


        public void OnChangeAuto () {
            _autoSkill = !_autoSkill;
            // Stores the toggle as 1 or 0 under the AutoSkill key and writes it to disk at once.
            PlayerPrefs.SetInt("AutoSkill", _autoSkill ? 1 : 0);
            PlayerPrefs.Save();
        }

    }


}
