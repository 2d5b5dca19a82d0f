/*
 * Runs the in-game scene: it tracks the play state, pauses and resumes through Escape and
 * application pause, and manages Time.timeScale for slow motion and the speed-up button. Start
 * registers the static instance, restores the auto toggles, swaps the zone background and logs
 * analytics. DoSlowMotion starts a slow motion that Update ramps back to normal speed in unscaled
 * time before running its queued action. While the ramp runs, pause, continue and replay calls are
 * ignored. Pooled damage text and buff particles are spawned here for other gameplay code.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using solrezo.DataManager;
using solrezo.model;
using solrezo.ui;
using Firebase.Analytics;
using Solrezo.Base;
using Solrezo.Base.Extensions;
using PathologicalGames;

using solrezo.enemy;
using Solrezo.DK.Setting;
using Solrezo.DK.UI.BuffDebuff;
using Solrezo.DK.UI;
using solrezo.Character;

#pragma warning disable CS0618 // Suppress warning for usage of obsolete APIs

namespace solrezo.BaseController
{
    public class GamePlayController : BaseGameController
    {
        /// <summary>
        /// Assigned in Start after base.Start, so GetInstance returns no instance for this scene
        /// until Start has run.
        /// </summary>
        private static GamePlayController instance;

        public Camera GameCamera;
        public Transform castle;
        public ListEnemyOnRange EnemyOnRange;

        public Text fpsText;

        public float deltaTime = 0.0f;

        [SerializeField] BuffDebuffUIController _buffController;
        [SerializeField] SpawnPool _particlePool;
        
        [Header("Skill UI")]
        [SerializeField] SkillGroupUI _skillGroup;

        [Header("Text Damage Prefab")]
        [SerializeField] private GameObject _textDamagePrefab;

        [SerializeField] private Toggle _autoAttack;
        [SerializeField] private Toggle _autoSkill;

        [Header("Timescale")]
        [SerializeField] private float _slowDuration = 0.5f;
        /// <summary>
        /// Time scale during slow motion, capped at 1 by DoSlowMotion.
        /// </summary>
        [SerializeField] private float _slowMotionFactor = 0.05f;
        /// <summary>
        /// Runs once, when the slow motion ramp reaches normal speed.
        /// </summary>
        private Action _afterSlowMotionAction;

        [Header("Color Settings")]
        public GameColorSetting _colorSettings;

        [Header("Enemy Shader")]
        public Shader EnemyTintShader;
        public Shader EnemyDeadShader;

        [Header("BG Zone")]
        [SerializeField] GameObject bgParent;
        [SerializeField] GameObject[] bgPrefabs;

        public GameStatus gameStatus = GameStatus.Idle;

        [SerializeField] CanvasGroup btnSpeedUp;
        public bool isTutorial;

        /// <summary>
        /// True while the ramp runs; Escape in Play, pause, continue and replay do nothing
        /// meanwhile.
        /// </summary>
        bool _isSlowMotion;

        /// <summary>
        /// Scaled seconds spent in Play, so slow motion and speed-up change how fast it grows.
        /// </summary>
        private float timePlay;

        /// <summary>
        /// Speed-up toggle state, flipped by X2SpeedAction and applied whenever the time scale is
        /// brought back to 1.
        /// </summary>
        private bool isSpeedUp;

        public static GamePlayController GetInstance()
        {
            return instance;
        }

        public override void Start()
        {
            base.Start();
            fpsText.text = "";
            GameUIManager.GetInstance().inGamePlay = true;
            EnemyBulf.GetInstance().ResetBulf();
            instance = this;

            gameStatus = GameStatus.Play;
            // AutoAttack is written as 1 before it is read below, so the auto attack toggle starts
            // on outside the tutorial too.
            PlayerPrefs.SetInt("AutoAttack", 1);

            if(btnSpeedUp != null)
                btnSpeedUp.gameObject.SetActive(RemoteSettingSaveGame.GetInstance().speedX2);

            // The tutorial stores AutoSkill 0, and the next regular level reads that stored value.
            if (isTutorial)
            {
                PlayerPrefs.SetInt("AutoSkill", 0);
                PlayerPrefs.SetInt("AutoAttack", 1);

                _autoAttack.isOn = true;
                _autoSkill.isOn = false;
            }
            else
            {
                LevelModel _level = MapManager.GetInstance().GetLevel(GameDataManager.GetInstance().curLevelSelect);
                // Zone 1 keeps the scene's own background; higher zones replace the first child
                // with a prefab cycling through bgPrefabs, e.g. with 3 prefabs zone 2 uses index 1
                // and zone 4 wraps to index 0.
                if(_level.zoneId > 1)
                {
                    Destroy(bgParent.transform.GetChild(0).gameObject);
                    GameObject bg = Instantiate(bgPrefabs[(_level.zoneId-1) % bgPrefabs.Length],bgParent.transform);
                    bg.transform.localScale = new Vector3(1,1,1);
                }

                _autoAttack.isOn = (PlayerPrefs.GetInt("AutoAttack", 1) == 1);
                _autoSkill.isOn = (PlayerPrefs.GetInt("AutoSkill", 1) == 1);

                // Event names join the level id, zone and mode number, e.g. play_level_5_2_0; the
                // second event adds _d and the login day.
                FirebaseAnalytics.LogEvent("play_level_" + (_level.id) + "_" + _level.zoneId + "_" + (int)(_level.leveMode));
                FirebaseAnalytics.LogEvent("play_level_" + (_level.id) + "_" + _level.zoneId + "_" + (int)(_level.leveMode) + "_d" + GameDataManager.GetInstance().playerData._playerdata.loginDay );
            }
            SoundManager.GetInstance().PlayBackgroundMusicInGame();
        }

        public override void Update()
        {
            base.Update();
            // Escape pauses from Play, resumes from Pause and leaves for HomeScene after game over
            // or a win; during slow motion the Play case does nothing.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (gameStatus == GameStatus.Play)
                {
                    if (_isSlowMotion) return;
                    if (GamePopupInGameController.GetInstance() != null)
                    {
                        GamePopupInGameController.GetInstance().ShowPopupPause();
                        PauseGame();
                    }
                }
                else if (gameStatus == GameStatus.Pause)
                {
                    GamePopupInGameController.GetInstance().ClosePopup();
                    ContinueGame();
                }
                else if (gameStatus == GameStatus.GameOver || gameStatus == GameStatus.Win)
                {
                    GotoScene("HomeScene");
                }

            }
            if (gameStatus == GameStatus.Play)
            {
                timePlay += Time.deltaTime;
            }


            // The rest of Update ramps slow motion back to normal speed.
            if (!_isSlowMotion) return;

            // Unscaled time is used because scaled delta shrinks with the time scale; e.g. factor
            // 0.05 and duration 0.5 climb 2 per real second, reaching 1 after about 0.48 s.
            Time.timeScale += (1f / _slowDuration) * Time.unscaledDeltaTime;

            if (Time.timeScale >= 1f)
            {
                _isSlowMotion = false;
                // The action runs before the final scale is set, so any time scale it sets is
                // replaced right after.
                _afterSlowMotionAction?.Invoke();
                if (btnSpeedUp != null)
                {
                    if(!isSpeedUp)
                    {
                        Time.timeScale = 1;
                        btnSpeedUp.alpha = 0.5f; 
                    }
                    else
                    {
                        // The sped-up value here is a flat 1.5, not the zone-based value
                        // X2SpeedAction chooses; SetTimeScale does the same.
                        Time.timeScale = 1.5f;
                        btnSpeedUp.alpha = 1f; 
                    }
                }
                else Time.timeScale = 1;
            }
        }
        

        public void DoSlowMotion(Action action)
        {
            // A second call before the ramp ends replaces the pending action.
            _afterSlowMotionAction = action;

            if (_slowMotionFactor > 1) _slowMotionFactor = 1;

            Time.timeScale = _slowMotionFactor;
            _isSlowMotion = true;
        }

        public void SetTimeScale(float timeScale)
        {
            Time.timeScale = timeScale;
            // Only an exact request for 1, with the speed button present, is turned into the
            // speed-up scale when speed-up is on.
            if(timeScale == 1 && btnSpeedUp != null)
            {
                if(!isSpeedUp)
                {
                    Time.timeScale = 1;
                    btnSpeedUp.alpha = 0.5f; 
                }
                else
                {
                    Time.timeScale = 1.5f;
                    btnSpeedUp.alpha = 1f; 
                }
            }
        }

        public void ContinueGame()
        {
            if (_isSlowMotion) return;

            SetTimeScale(1);
            gameStatus = GameStatus.Play;

            SoundManager.GetInstance().ResumeSound();
        }

        public void HomeScene()
        {
            GotoScene("HomeScene");
        }

        public void PauseGame()
        {
            if (_isSlowMotion) return;

            // Only the status changes here; Time.timeScale is left as it is.
            gameStatus = GameStatus.Pause;
        }

        public void ReplayGame()
        {
            if (_isSlowMotion) return;

            SetTimeScale(1);
            // Reloads the gameplay scene after restoring normal or sped-up speed.
            MainController.GetInstance().goToScecen("GamePlayScene", true);
            SoundManager.GetInstance().ResumeSound();
        }

        public void UpdateSkillUI()
        {
            _skillGroup.UpdateSideArea();
        }

        private void OnApplicationPause(bool pause)
        {
            // The ad SDK is told about every pause and resume, before any of the checks below.
            IronSource.Agent.onApplicationPause(pause);
            if (_isSlowMotion) return;
            // Only going to the background during Play opens the pause popup.
            if (!pause || gameStatus != GameStatus.Play)
            {
                return;
            }

            GamePopupInGameController.GetInstance().ShowPopupPause();
            PauseGame();
        }

        public void MainHeroTakeBuff(Transform target, SkillModel skill)
        {
            // A missing or unloadable prefab only skips the particle; the buff is added to the UI
            // either way.
            if (!string.IsNullOrEmpty(skill.prefabPath))
            {
                var path = skill.prefabPath.RemoveRedundantResourceLink();
                var particlePrefab = Resources.Load<GameObject>(path);

                if (particlePrefab)
                {
                    SpawnParticle(particlePrefab, target, Vector3.zero);
                }
            }

            _buffController.AddBuff(skill);
        }

        public void SpawnParticle(GameObject obj, Transform parent, Vector3 position)
        {
            // Spawned at the parent's position and parented to it, so the particle follows the
            // target.
            var particleObj = _particlePool.Spawn(obj, parent.position, Quaternion.identity, parent);
        }

        public void ShowTextDamage(int damage, bool isCrit, Vector3 pos)
        {
            // Pooled text from the IngameItems pool, placed one unit above the hit point.
            var text = PoolManager.Pools["IngameItems"].Spawn(_textDamagePrefab, new Vector3(pos.x, pos.y + 1, pos.z), Quaternion.identity);
            text.GetComponent<TextDamage>().Show(damage, isCrit);
        }

        public void ShowTextDamage(string content, bool isCrit, Vector3 pos)
        {
            var text = PoolManager.Pools["IngameItems"].Spawn(_textDamagePrefab, new Vector3(pos.x, pos.y + 1, pos.z), Quaternion.identity);
            text.GetComponent<TextDamage>().Show(content, isCrit);
        }

        /// <summary>
        /// Toggles speed-up; when it is on, the scale depends on the current level's zone: 1.5 for
        /// zone 1, 1.3 for zone 2, 1.2 for others, and 1.5 if the level isn't found. btnSpeedUp
        /// must be assigned for this method.
        /// </summary>
        public void X2SpeedAction()
        {
            isSpeedUp = !isSpeedUp;
            if(!isSpeedUp)
            {
                Time.timeScale = 1;
                btnSpeedUp.alpha = 0.5f; 
            }
            else
            {
                LevelModel level = MapManager.GetInstance().GetLevel(GameDataManager.GetInstance().curLevelSelect);
                if(level != null)
                {
                    if(level.zoneId  == 1)
                    {
                        Time.timeScale = 1.5f;
                    }
                    else if(level.zoneId  == 2)
                    {
                        Time.timeScale = 1.3f;
                    }
                    else
                    {
                        Time.timeScale = 1.2f;
                    }
                }
                else
                {
                    Time.timeScale = 1.5f;
                }
                btnSpeedUp.alpha = 1f; 
            }
        }

        public float GetTimePlay()
        {
            return timePlay;
        }
    }
}
