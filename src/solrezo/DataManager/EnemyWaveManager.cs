/*
 * Drives a level's enemy waves in the scene. GameStart loads the level, updates labels, warms the
 * enemy pool, and starts a self-restarting SpawnEnemy coroutine that launches one wave per run
 * after that wave's delay. Every registered enemy goes into listEnemy and is subscribed to the
 * death handler. OnEnemyDieing removes the enemy and pays out coins. When the field empties, it
 * either shows the win popup after the final wave or launches the next wave early. Collected coins
 * accumulate in curMoney.
 */
using System.Collections;
using System.Collections.Generic;
using Solrezo.Base;
using Solrezo.DK.UI;
using Solrezo.UI.Ingame;
using solrezo.BaseController;
using solrezo.enemy;
using solrezo.model;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.DataManager
{
	public class EnemyWaveManager : MonoBehaviour
	{
		public static EnemyWaveManager Instance { get; private set; }
		/// <summary>
		/// Set to the current wave's delay each time SpawnEnemy starts a wave.
		/// </summary>
		[SerializeField] private float curTime = 5f;

		[SerializeField] private Text lblWaveNumb;

		[SerializeField] private Text lblLevelName;
		[SerializeField] private Text lblTimeNextWave;
		[SerializeField] private GameObject[] enemyPreFabs;
		/// <summary>
		/// Index of the next wave to launch, not the wave shown on screen, which is curWave + 1.
		/// </summary>
		[SerializeField] private int curWave;
		bool waveStart;
		[SerializeField] List<Enemy> listEnemy = new List<Enemy>();
		/// <summary>
		/// Set once the final wave has been launched. The win popup needs this flag plus an empty
		/// enemy list, and it is cleared before the popup so the win fires once.
		/// </summary>
		private bool checkEndGame;
		[SerializeField] private PanelWaveStep _panelWaveStep;
		[SerializeField] private WaveProgressBar _waveProgressBar;

		private void Awake()
		{
			Instance = this;
		}

		private void Start()
		{
			StartCoroutine(GameStart());
		}

		public PathologicalGames.SpawnPool GetEnemyPool()
		{
			return _spawnPool;
		}

		public LevelModel GetLevelMode()
		{
			return currentLevel;
		}

		IEnumerator GameStart()
		{
			yield return new WaitForSeconds(0.2f);
			enemyPreFabs = GamePrefabsManager.GetInstance().enemyPrefabs;
			if (GamePlayController.GetInstance().isTutorial)
			{
				LevelSaveModel tutorialLevelModel = new LevelSaveModel
				{
					id = 1,
					zoneID = 0,
					levelJsonPath = "Level_1_0.json"
				};
				// The tutorial ignores the player's selected level and always loads this fixed
				// level record.
				currentLevel = MapManager.GetInstance().GetLevel(tutorialLevelModel);
			}
			else
			{
				currentLevel = MapManager.GetInstance().GetLevel(GameDataManager.GetInstance().curLevelSelect);
			}

			lblLevelName.text =
				$"Stage {currentLevel.zoneId}_{currentLevel.id} {currentLevel.leveMode.ToString()}";
			_panelWaveStep.ShowStage(currentLevel.id, currentLevel.LevelDescription);
			_waveProgressBar?.SetUp();
			yield return new WaitForSeconds(0.1f);
			// Spawns and immediately despawns one instance per goal enemy at child 0, so the pool
			// already holds those prefabs before waves begin. Enemy IDs are 1-based: ID 3 uses
			// enemyPreFabs[2].
			for (int i = 0; i < currentLevel.listEnemyGoal.Count; i++)
			{
				EnemyGoal enemyGoal = currentLevel.listEnemyGoal[i];
				GameObject pool = _spawnPool.Spawn(enemyPreFabs[enemyGoal.enemyID - 1]).gameObject;
				pool.transform.position = transform.GetChild(0).position;
				_spawnPool.Despawn(pool.transform);
			}

			yield return new WaitForSeconds(0.2f);
			// With no waves no spawn chain starts and checkEndGame stays false, so no win can be
			// triggered from waves.
			if (currentLevel.listWaveLevel.Count > 0)
			{
				curWave = 0;

				// Stops any earlier chain so that only one SpawnEnemy coroutine is running at a
				// time.
				if (_SpawnEnemy != null)
				{
					StopCoroutine(_SpawnEnemy);
				}

				_SpawnEnemy = SpawnEnemy();
				StartCoroutine(_SpawnEnemy);
			}

			if (_coinGroup != null && _coinGroup.enabled)
			{
				_coinGroup.SetText(curMoney);
			}
		}

		public LevelModel GetCurrentLevel()
		{
			return currentLevel;
		}

		public List<Enemy> GetListEnemy()
		{
			return listEnemy;
		}

		public Enemy[] GetNereastEnemies(Vector2 from, int amount)
		{
			return null;
		}

		/// <summary>
		/// The total always grows, but the coin label is refreshed only while its parent object is
		/// active.
		/// </summary>
		public void CollectMoney(int value)
		{
			curMoney += value;
			if (_coinGroup != null && _coinGroup.transform.parent.gameObject.activeSelf)
			{
				_coinGroup.SetText(curMoney);
			}
		}

		/// <summary>
		/// Reads the wave at curWave, waits its delay, and, if play is still running, launches one
		/// spawn coroutine per enemy entry. It then advances curWave and restarts itself for the
		/// next wave, or marks the end after the last one. If the status is not Play after the
		/// wait, it restarts for the same wave, so the whole delay is waited again.
		/// </summary>
		IEnumerator SpawnEnemy()
		{
			WaveModel _curWave = currentLevel.listWaveLevel[curWave];
			curTime = _curWave.delayTime;
			waveStart = true;
			yield return new WaitForSeconds(_curWave.delayTime);
			if (GamePlayController.GetInstance().gameStatus == GameStatus.Play)
			{
				_panelWaveStep.ShowWave(curWave + 1,currentLevel.listWaveLevel.Count);
				lblWaveNumb.text = $"Wave {(curWave + 1)}/{currentLevel.listWaveLevel.Count}";
				// Counts spawn coroutines still in flight; each one decrements it when it
				// finishes.
				curSpawmEnemy = _curWave.listEnemy.Count;
				for (int i = 0; i < _curWave.listEnemy.Count; i++)
				{
					// Only the first entry flags a new wave, so the progress bar marks each wave
					// start once.
					StartCoroutine(SpawmEnemyRandom(_curWave, i, i == 0, curWave + 1));
				}

				curWave++;
				waveStart = false;

				if (curWave < currentLevel.listWaveLevel.Count)
				{
					if (_SpawnEnemy != null)
					{
						StopCoroutine(_SpawnEnemy);
					}

					_SpawnEnemy = SpawnEnemy();
					StartCoroutine(_SpawnEnemy);
				}
				else
				{
					checkEndGame = true;
				}
			}
			else
			{
				StopCoroutine(_SpawnEnemy);
				_SpawnEnemy = SpawnEnemy();
				StartCoroutine(_SpawnEnemy);
			}
		}

		/// <summary>
		/// Running total of enemies spawned from wave data across all waves. It feeds the progress
		/// bar and is never reset here.
		/// </summary>
		private int _spawnedEnemyCount;

		/// <summary>
		/// Spawn points are child transforms on a grid 21 wide: posX 3, posY 2 gives child 2*21+3 =
		/// 45. Blood is trueBlood times the mode factor, then times the goal's zone value when the
		/// level has a goal for this enemy. Damage becomes trueDamage*zone/4, so trueDamage 8 with
		/// zone 2 gives 4. The random animation speed lasts 0.1–0.5 s before it returns to 1.
		/// </summary>
		IEnumerator SpawmEnemyRandom(WaveModel currentWave, int index, bool isNewWave = false, int newWaveIndex = 0)
		{
			var tempEnemy = currentWave.listEnemy[index];
			EnemyModel model = GameDataManager.GetInstance().GetEnemyWithID(tempEnemy.enemyID);
			GameObject enemy = _spawnPool.Spawn(enemyPreFabs[model.charID - 1]).gameObject;
			int i = tempEnemy.posY * 21 + tempEnemy.posX;
			switch (currentLevel.leveMode)
			{
				case LevelMode.Easy:
					model.blood = model.trueBlood * currentLevel.easyFactor;
					break;
				case LevelMode.Normal:
					model.blood = model.trueBlood * currentLevel.normalFactor;
					break;
				case LevelMode.Hard:
					model.blood = model.trueBlood * currentLevel.hardFactor;
					break;
			}

			EnemyGoal enemyGoal = currentLevel.GetEnemyGoal(model.charID);
			if (enemyGoal != null)
			{
				model.blood = model.blood * enemyGoal.enemyZoneValue;
				model.damage = (model.trueDamage * enemyGoal.enemyZoneValue) / 4.0f;
				model.moneyZoneValue = enemyGoal.moneyZoneValue;
			}

			enemy.transform.position = transform.GetChild(i).position;
			Enemy enemySpawn = enemy.GetComponent<Enemy>();
			enemySpawn.OneEnemySpawning += OneEnemySpawning;
			enemySpawn.OnEnemyDieing += OnEnemyDieing;
			enemySpawn.OneEnemyAttacking += OneEnemyAttacking;
			enemySpawn._curEnemy = model;
			enemySpawn.SetBossPos(bossPos);
			enemySpawn.SetEnemy(model);
			listEnemy.Add(enemySpawn);
			_spawnedEnemyCount++;
			_waveProgressBar.UpdateProgress(_spawnedEnemyCount, isNewWave, newWaveIndex);
			enemySpawn.skeletonAnimation.timeScale = Random.Range(0.5f, 3f);
			yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
			enemySpawn.skeletonAnimation.timeScale = 1f;
			curSpawmEnemy--;
		}

		/// <summary>
		/// Registers an enemy that is already in the scene, using the model for parentID; hp -1 is
		/// passed through to SetEnemy. It returns without registering when no model exists. It does
		/// not apply mode or zone scaling, does not count toward _spawnedEnemyCount, and re-enables
		/// the collider.
		/// </summary>
		public void AddEnemy(Enemy info, int parentID, int hp = -1)
		{
			EnemyModel model = GameDataManager.GetInstance().GetEnemyWithID(parentID);
			if (model == null)
			{
				MPHelper.DebugLog("curEnemy == null");
				return;
			}

			info.OneEnemySpawning += OneEnemySpawning;
			info.OneEnemyAttacking += OneEnemyAttacking;
			info.OnEnemyDieing += OnEnemyDieing;
			info._curEnemy = model;
			info.SetEnemy(model, hp);
			info.GetCollider().enabled = true;
			listEnemy.Add(info);
		}

		void OneEnemySpawning(Enemy enemy)
		{
		}

		/// <summary>
		/// The coin reward is a random int from min*zone up to max*zone, truncated, with the upper
		/// bound exclusive under Unity's int Random.Range. For example, min 10, max 20 and zone 1.5
		/// give 15 to 29. An object named EnemyChildSpider gets a third of that by integer
		/// division. Handlers are removed so that a pooled instance reused later is not subscribed
		/// twice.
		/// </summary>
		public void OnEnemyDieing(Enemy enemy)
		{
			if (GamePlayController.GetInstance().isTutorial == false)
			{
				Solrezo.DK.Analytics.GameStats.Instance.AddNewKillStat(enemy._curEnemy.charID);
			}
			listEnemy.Remove(enemy);
			enemy._curEnemy.coinRefund = Random.Range((int)(enemy._curEnemy.minCoinRefund * enemy._curEnemy.moneyZoneValue), (int)(enemy._curEnemy.maxcoinRefund * enemy._curEnemy.moneyZoneValue));
			if (enemy.name == "EnemyChildSpider")
			{
				enemy._curEnemy.coinRefund = enemy._curEnemy.coinRefund / 3;
			}

			enemy.OneEnemySpawning -= OneEnemySpawning;
			enemy.OnEnemyDieing -= OnEnemyDieing;
			enemy.OneEnemyAttacking -= OneEnemyAttacking;
			if (GamePlayController.GetInstance().isTutorial == false)
			{
				var coin = _coinSpawnPool.Spawn(_coinPrefab, enemy.transform.position, Quaternion.identity)
					.GetComponent<EnemyCoin>();
				coin.SetData(enemy._curEnemy.coinRefund, _coinGroup.transform.position);
			}

			// Only after the final wave has launched does an empty field end the level, through
			// slow motion and then the win popup, unless the game is already over.
			if (listEnemy.Count == 0 && checkEndGame)
			{
				checkEndGame = false;
				GamePlayController.GetInstance()
					.DoSlowMotion(() =>
					{
						if (GamePlayController.GetInstance().gameStatus !=
						    GameStatus.GameOver)
						{
							GamePopupInGameController.GetInstance().ShowPopupWin();
						}
					});
			}
			else if (listEnemy.Count == 0 && curSpawmEnemy < 2 && curWave < currentLevel.listWaveLevel.Count - 1)
			{
				Debug.LogError("skip delayTime: " + curSpawmEnemy);
				if (_SpawnEnemy != null)
				{
					StopCoroutine(_SpawnEnemy);
				}

				WaveModel _curWave = currentLevel.listWaveLevel[curWave];

				_panelWaveStep.ShowWave(curWave + 1, currentLevel.listWaveLevel.Count);
				lblWaveNumb.text = $"Wave {(curWave + 1)}/{currentLevel.listWaveLevel.Count}";
				for (int i = 0; i < _curWave.listEnemy.Count; i++)
				{
					StartCoroutine(SpawmEnemyRandom(_curWave, i, i == 0, curWave + 1));
				}

				curWave++;
				waveStart = true;

				if (curWave < currentLevel.listWaveLevel.Count)
				{
					if (_SpawnEnemy != null)
					{
						StopCoroutine(_SpawnEnemy);
					}

					_SpawnEnemy = SpawnEnemy();
					StartCoroutine(_SpawnEnemy);
				}
				else
				{
					checkEndGame = true;
				}
			}

			// A zero-distance tween serves as a two-second timer before the body returns to the
			// pool.
			LeanTween.move(enemy.gameObject, enemy.transform.position, 0).setDelay(2f).setOnComplete(() =>
			{
				_spawnPool.Despawn(enemy.transform);
			});
		}

		private void OneEnemyAttacking(Enemy _enemy)
		{
		}

		/// <summary>
		/// Spawns a new enemy at the given position and sets its model, but leaves _curEnemy unset
		/// and applies no mode or zone scaling or progress update.
		/// </summary>
		public void BossCallEnemySpawn(GameObject enemy, Vector2 pos, int enemyID)
		{
			EnemyModel model = GameDataManager.GetInstance().GetEnemyWithID(enemyID);
			Enemy enemySpawn = _spawnPool.Spawn(enemy, pos, Quaternion.identity).gameObject.GetComponent<Enemy>();
			enemySpawn.OneEnemySpawning += OneEnemySpawning;
			enemySpawn.OnEnemyDieing += OnEnemyDieing;
			enemySpawn.OneEnemyAttacking += OneEnemyAttacking;
			enemySpawn.SetBossPos(bossPos);
			enemySpawn.SetEnemy(model);
			listEnemy.Add(enemySpawn);
		}

		/// <summary>
		/// Only subscribes and lists an existing object. It does not call SetEnemy, so the object
		/// must already have its data.
		/// </summary>
		public void SpawnNewEnemy(GameObject enemy)
		{
			Enemy enemySpawn = enemy.GetComponent<Enemy>();
			enemySpawn.OneEnemySpawning += OneEnemySpawning;
			enemySpawn.OnEnemyDieing += OnEnemyDieing;
			enemySpawn.OneEnemyAttacking += OneEnemyAttacking;
			enemySpawn.SetBossPos(bossPos);
			listEnemy.Add(enemySpawn);
		}

		[SerializeField] private Text lblMoney;
		[SerializeField] private CoinGroup _coinGroup;
		[SerializeField] private GameObject _coinPrefab;
		[SerializeField] private PathologicalGames.SpawnPool _coinSpawnPool;
		/// <summary>
		/// Running coin total, increased only through CollectMoney.
		/// </summary>
		public int curMoney;
		[SerializeField] private Transform[] bossPos;
		[SerializeField] private PathologicalGames.SpawnPool _spawnPool;

		[SerializeField] private Text lblNumbEnemy;

		LevelModel currentLevel;
		/// <summary>
		/// Handle to the running wave chain, kept so it can be stopped before a new chain starts.
		/// </summary>
		private IEnumerator _SpawnEnemy;
		private int curSpawmEnemy;
	}
}
