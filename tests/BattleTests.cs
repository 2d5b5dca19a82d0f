using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PathologicalGames;
using Solrezo.Base;
using Solrezo.DK.Analytics;
using Solrezo.DK.Setting;
using Solrezo.DK.UI;
using Solrezo.UI.Ingame;
using solrezo;
using solrezo.BaseController;
using solrezo.bullet;
using solrezo.Character;
using solrezo.DataManager;
using solrezo.enemy;
using solrezo.gun;
using solrezo.hero;
using solrezo.Items;
using solrezo.model;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    public class BattleTests
    {
        // ---- the jobs ----

        [Fact]
        public void EnemyReachingCastleDamagesItAndCastleFallingEndsInLosePopup()
        {
            TestWorld.Start();
            var battle = new Battle(enemyBlood: 1000, heroShoots: false);
            long moneyBefore = battle.Player.money;
            Run(() => battle.Castle.GetCurCastleBlood() > 0, 60);
            float full = battle.Castle.GetCurCastleBlood();
            // Each of the goblin's blows (before the castle's armor) is a third of the castle's health.
            GameDataManager.GetInstance().GetEnemyWithID(1).trueDamage = full / 3f * 4f;

            Enemy enemy = null;
            Run(() => (enemy = battle.LiveEnemies().FirstOrDefault()) != null, 120);
            float startY = enemy.transform.position.y;

            // It walks down to the castle and strikes it on contact.
            Run(() => battle.Castle.GetCurCastleBlood() < full, 30 * 20);
            Assert.True(enemy.transform.position.y < startY - 5f);
            Assert.InRange(battle.Castle.GetCurCastleBlood(), 1f, full * 0.7f);
            Assert.Equal(GameStatus.Play, battle.GamePlay.gameStatus);

            // It keeps striking until the castle falls below zero: game over and the lose popup.
            Run(() => battle.GamePlay.gameStatus != GameStatus.Play, 30 * 20);
            Assert.Equal(GameStatus.GameOver, battle.GamePlay.gameStatus);
            Assert.Equal(0f, battle.Castle.GetCurCastleBlood());
            Assert.NotNull(battle.Popups.GetComponentInChildren<PopupLoseController>());
            Assert.Null(battle.Popups.GetComponentInChildren<PopupWinController>());
            // The lose reward (the level's 0-star coins, which are none, and the coins picked up) is added.
            Assert.Equal(moneyBefore + EnemyWaveManager.Instance.curMoney, battle.Player.money);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void HeroBulletKillsLastEnemyAndWinPopupAddsRewards()
        {
            TestWorld.Start();
            var battle = new Battle(enemyBlood: 30, heroShoots: true);
            long moneyBefore = battle.Player.money;
            long gemsBefore = battle.Player.diamond;

            // The hero prefab's attack event calls SpinAttackEndEvent (Inspector wiring, which the
            // stand-in's Instantiate does not copy): wired on the hero the castle placed.
            MainHeroIngameController hero = null;
            Run(() => (hero = battle.Castle.GetComponentInChildren<MainHeroIngameController>()) != null, 60);
            hero.GetComponent<AttackEndEvent>().eventAction.AddListener(hero.SpinAttackEndEvent);

            Enemy enemy = null;
            Run(() => (enemy = battle.LiveEnemies().FirstOrDefault()) != null, 120);
            Run(() => enemy.blood < 30, 30 * 10);
            // The damage came from the hero's arrows, spawned from the Bullet pool.
            Assert.NotEmpty(PoolManager.Pools["Bullet"].gameObject.GetComponentsInChildren<BulletPlayerNormal>(true));
            Assert.Equal(GameStatus.Play, battle.GamePlay.gameStatus);

            // Every enemy of the level is dead: slow motion, then the win popup and its rewards.
            Run(() => battle.GamePlay.gameStatus == GameStatus.Win, 30 * 30);
            Assert.Equal(Enemy.EnemyStatus.Die, enemy.enemyStatus);
            Assert.True(battle.Castle.GetCurCastleBlood() > 0);
            PopupWinController win = battle.Popups.GetComponentInChildren<PopupWinController>();
            Assert.NotNull(win);
            Run(() => battle.Player.money > moneyBefore, 30 * 5);

            int coinsPicked = EnemyWaveManager.Instance.curMoney;
            Assert.Equal(moneyBefore + Battle.WinCoins + coinsPicked, battle.Player.money);
            Assert.Equal(gemsBefore + Battle.WinGems, battle.Player.diamond);
            var stage = GameStageManager.GetInstance().GetGameStage(1, 1);
            Assert.Equal(1, stage.numbStar);
            Assert.Empty(Engine.Exceptions);
        }

        // ---- rules the battle rests on ----

        [Theory]
        [InlineData(0f, 0f, 0f, 0f, 300f)]       // no armor: the hero's damage
        [InlineData(100f, 0f, 0f, 0f, 200f)]     // armor divides: 300 / (1 + 0.005 * 100)
        [InlineData(100f, 0f, 100f, 50f, 300f)]  // a sure crit adds 50% before armor: 450 / 1.5
        [InlineData(100f, 100f, 0f, 0f, 150f)]   // an armor buff zone the enemy stands in adds 100 armor
        public void HeroHitDamageFollowsArmorBuffAndCrit(float armor, float buffArmor, float critRate, float crit, float expected)
        {
            TestWorld.Start();
            var battle = new Battle(enemyBlood: 1000, heroShoots: false);
            GameDataManager.GetInstance().GetEnemyWithID(1).armor = armor;
            Enemy enemy = null;
            Run(() => (enemy = battle.LiveEnemies().FirstOrDefault()) != null, 120);
            if (buffArmor > 0)
            {
                var zone = new GameObject("ArmorAura") { tag = "EnemyBuff" };
                zone.transform.position = enemy.transform.position;
                zone.AddComponent<BoxCollider2D>().size = new Vector2(20f, 20f);
                zone.AddComponent<EnemyBuff>().BuffInfo = new BuffInfo { EnemyId = 7, Buff = BuffType.Armor, ValueType = BuffValueType.Value, BuffValue = buffArmor };
                Engine.Frame();
            }

            var shot = new HeroDataModel { damage = 300f, CritRate = critRate, crit = crit };
            enemy.AttachByHero(shot, Vector2.up, false);

            Assert.Equal(expected, 1000f - enemy.blood, 2);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void SlowedEnemyWalksAtReducedSpeedUntilTheSlowEnds()
        {
            TestWorld.Start();
            var battle = new Battle(enemyBlood: 1000, heroShoots: false);
            Enemy enemy = null;
            Run(() => (enemy = battle.LiveEnemies().FirstOrDefault()) != null, 120);
            Func<float, float> walked = seconds =>
            {
                float y = enemy.transform.position.y;
                Engine.RunSeconds(seconds);
                return y - enemy.transform.position.y;
            };
            Assert.Equal(2f * 0.5f, walked(0.5f), 1);

            // A hit that always applies its effect: 50% slower for 2 s (the game's speed is 2).
            enemy.AttachByHero(new HeroDataModel { damage = 1f, slow = 50f, timeSlow = 2f, percentEffect = 100f }, Vector2.up, false);
            Engine.RunSeconds(0.2f);
            Assert.Equal(1f * 1f, walked(1f), 1);
            Engine.RunSeconds(1f);
            Assert.Equal(2f * 0.5f, walked(0.5f), 1);
            Assert.Empty(Engine.Exceptions);
        }

        // ---- the battle scene: the objects GamePlayScene holds, built as the scene would hand them ----

        private sealed class Battle
        {
            public const int WinCoins = 40;
            public const int WinGems = 3;

            public GamePlayController GamePlay;
            public CastleIngameController Castle;
            public EnemyWaveManager Waves;
            public GamePopupInGameController Popups;
            public PlayerDataModel Player { get { return GameDataManager.GetInstance().playerData._playerdata; } }

            public Battle(float enemyBlood, bool heroShoots)
            {
                new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
                new GameObject("GameTextAssets").AddComponent<GameTextAssets>();
                new GameObject("GameStats").AddComponent<GameStats>();

                // The level the player picked (its wave file is not shipped: the game holds it in
                // MapManager's cache, as after a load).
                var data = GameDataManager.GetInstance();
                var save = new LevelSaveModel { id = 1, zoneID = 1, levelJsonPath = "Level_1_1.json" };
                data.curLevelSelect = save;
                MapManager.GetInstance().dictAllLevel[save.levelJsonPath] = Level();
                EnemyModel goblin = data.GetEnemyWithID(1);
                goblin.trueBlood = enemyBlood;
                goblin.trueDamage = 4f;
                goblin.speed = 2f;

                var prefabs = new GameObject("GamePrefabsManager").AddComponent<GamePrefabsManager>();
                Set(prefabs, "enemyPrefabs", new[] { EnemyPrefab() });
                var inGame = new GameObject("PrefabsInGame").AddComponent<PrefabsInGame>();
                Set(inGame, "mainHeroPrefabs", new[] { HeroPrefab(), HeroPrefab(), HeroPrefab() });
                Set(inGame, "prefabCrit", Engine.NewPrefab("Crit"));
                Set(inGame, "prefabEnemyDie", Vfx("EnemyDie"));
                Set(inGame, "prefabEnemyHitBlood", Vfx("HitBlood"));

                var pools = new GameObject("Pools").transform;
                SpawnPool enemyPool = Child<SpawnPool>("EnemyPool", pools);
                SpawnPool coinPool = Child<SpawnPool>("CoinPool", pools);
                SpawnPool bulletPool = Child<SpawnPool>("Bullet", pools);
                Child<SpawnPool>("VFXPool", pools);
                Child<SpawnPool>("IngameItems", pools);

                // Game controller and UI.
                var canvas = new GameObject("Canvas").transform;
                var colors = new GameColorSetting();
                GamePlay = new GameObject("GamePlayController").AddComponent<GamePlayController>();
                GamePlay.fpsText = Child<Text>("Fps", canvas);
                GamePlay._colorSettings = colors;
                Set(GamePlay, "_autoAttack", Child<Toggle>("AutoAttack", canvas));
                Set(GamePlay, "_autoSkill", Child<Toggle>("AutoSkill", canvas));
                Set(GamePlay, "_textDamagePrefab", TextDamagePrefab());
                new GameObject("InGameAreaClick").AddComponent<InGameAreaClick>();

                // Waves: spawn points in rows of 21 at the top of the screen.
                Waves = new GameObject("EnemyWaveManager").AddComponent<EnemyWaveManager>();
                for (int i = 0; i < 21; i++)
                {
                    new GameObject("Spawn" + i).transform.SetParent(Waves.transform);
                    Waves.transform.GetChild(i).position = new Vector3(-5f + i * 0.5f, 4.5f, 0f);
                }
                Set(Waves, "lblWaveNumb", Child<Text>("Wave", canvas));
                Set(Waves, "lblLevelName", Child<Text>("LevelName", canvas));
                var panel = Child<PanelWaveStep>("PanelWaveStep", canvas);
                Set(panel, "_imgStageFrame", Child<Image>("StageFrame", panel.transform));
                Set(panel, "_txtStage", Child<TextMeshProUGUI>("Stage", panel.transform));
                Set(panel, "_txtStageContent", Child<TextMeshProUGUI>("StageContent", panel.transform));
                Set(panel, "_imgWaveFrame", Child<Image>("WaveFrame", panel.transform));
                Set(panel, "_txtWave", Child<TextMeshProUGUI>("WaveText", panel.transform));
                Set(Waves, "_panelWaveStep", panel);
                var bar = Child<WaveProgressBar>("WaveProgressBar", canvas);
                var pointer = Child<WaveProgressPointer>("Pointer", bar.transform);
                Set(pointer, "_trans", pointer.gameObject.AddComponent<RectTransform>());
                Set(pointer, "_imgIcons", new[] { Child<Image>("Normal", pointer.transform), Child<Image>("MiniBoss", pointer.transform), Child<Image>("BigBoss", pointer.transform) });
                var fill = Child<ProgressBarFill>("Fill", bar.transform);
                Set(fill, "_pointer", pointer);
                Set(bar, "_bgTrans", Child<RectTransform>("Bg", bar.transform));
                Set(bar, "_progressFill", fill);
                Set(bar, "_pointerTrans", pointer.GetComponent<RectTransform>());
                Set(bar, "_mileStoneTrans", new[] { Child<RectTransform>("Milestone", bar.transform) });
                Set(Waves, "_waveProgressBar", bar);
                var coinGroup = Child<CoinGroup>("CoinGroup", Child<RectTransform>("CoinPanel", canvas).transform);
                Set(coinGroup, "_textContent", Child<Text>("Coins", coinGroup.transform));
                Set(Waves, "_coinGroup", coinGroup);
                Set(Waves, "_coinPrefab", Engine.NewPrefab("Coin").AddComponent<EnemyCoin>().gameObject);
                Set(Waves, "_coinSpawnPool", coinPool);
                Set(Waves, "_spawnPool", enemyPool);
                Set(Waves, "bossPos", new Transform[0]);

                // Castle at the bottom, with the main hero; no allies are placed in a new save.
                var castleGo = new GameObject("Castle") { tag = "Castle" };
                castleGo.transform.position = new Vector3(0f, -4.5f, 0f);
                castleGo.AddComponent<BoxCollider2D>().size = new Vector2(16f, 1f);
                Castle = castleGo.AddComponent<CastleIngameController>();
                Set(Castle, "_imgCastleTakeDmg", Child<Image>("CastleHit", canvas));
                Set(Castle, "imgHeath", Child<Image>("Health", canvas));
                Set(Castle, "lblBlood", Child<Text>("Blood", canvas));
                foreach (string slot in new[] { "leftHero1", "leftHero2", "rightHero1", "rightHero2" })
                {
                    Set(Castle, slot, Child<AlliesHeroIngame>(slot, castleGo.transform));
                }
                var skills = Child<SkillIngameController>("Skills", canvas);
                var mainHero = Child<MainHeroIngame>("MainHero", castleGo.transform);
                Set(mainHero, "_skillIngamecontroller", skills);
                Set(mainHero, "_autoSkill", false);
                for (int i = 1; i <= 3; i++)
                {
                    var ui = Child<SkillHeroInGameUI>("Skill" + i, canvas);
                    ui.skillID = i;
                    Set(ui, "imgSkill", Child<Image>("Icon", ui.transform));
                    Set(ui, "lblLevel", Child<Text>("Level", ui.transform));
                    Set(ui, "imgBgFill", Child<Image>("Fill", ui.transform));
                    Set(ui, "_imgActiveBorder", Child<Image>("Active", ui.transform));
                    Set(ui, "_imgPassiveBorder", Child<Image>("Passive", ui.transform));
                    Set(ui, "_autoCaseEffect", new GameObject("Auto"));
                    Set(ui, "_skillInGameController", skills);
                    Set(mainHero, "_skill" + i + "UI", ui);
                }
                Set(mainHero, "_spawnPoolBullet", bulletPool);
                Set(Castle, "mainHero", mainHero);

                // The hero's auto-fire aims at enemies inside its range.
                var range = new GameObject("EnemyOnRange").AddComponent<ListEnemyOnRange>();
                var rangeBox = range.gameObject.AddComponent<BoxCollider2D>();
                rangeBox.isTrigger = true;
                rangeBox.size = new Vector2(18f, 10f);
                GamePlay.EnemyOnRange = range;
                var auto = Child<MainHeroAuto>("MainHeroAuto", castleGo.transform);
                Set(auto, "gun", mainHero.gameObject);
                Set(auto, "gamePlayController", GamePlay);
                Set(auto, "enemyOnRange", range);
                Set(auto, "_mainHeroIngame", mainHero);
                auto.enabled = heroShoots;

                // End-of-battle popups.
                Popups = Child<GamePopupInGameController>("Popups", canvas);
                Set(Popups, "blackFilter", Child<Image>("BlackFilter", canvas).gameObject);
                Set(Popups, "popupWinPrefabs", WinPopupPrefab());
                Set(Popups, "popupLosePrefabs", LosePopupPrefab());
            }

            public IEnumerable<Enemy> LiveEnemies()
            {
                return EnemyWaveManager.Instance == null ? new Enemy[0] : EnemyWaveManager.Instance.GetListEnemy().Where(e => e != null && e.GetCollider().enabled);
            }

            private static LevelModel Level()
            {
                var level = new LevelModel
                {
                    id = 1, zoneId = 1, leveMode = LevelMode.Easy, LevelDescription = "Test stage",
                    bonusCoin1Star = WinCoins, bonusGem1star = WinGems, stamina = 5, dailyPlay = 10,
                };
                level.listEnemyGoal.Add(new EnemyGoal { enemyID = 1, enemyZoneValue = 1f, moneyZoneValue = 1f });
                var wave = new WaveModel { waveID = 1, delayTime = 0.5f };
                wave.listEnemy.Add(new EnemyWaveModel { enemyID = 1, posX = 10, posY = 0 });
                level.listWaveLevel.Add(wave);
                return level;
            }

            private static GameObject EnemyPrefab()
            {
                GameObject go = Engine.NewPrefab("Goblin");
                go.tag = "Enemy";
                GameObject health = new GameObject("Health");
                health.transform.SetParent(go.transform);
                GameObject stun = new GameObject("Stun");
                stun.transform.SetParent(go.transform);
                go.AddComponent<MeshRenderer>();
                go.AddComponent<BoxCollider2D>().isTrigger = true;
                go.AddComponent<MoveObject>();
                var enemy = go.AddComponent<Enemy>();
                enemy.skeletonAnimation = go.AddComponent<SkeletonAnimation>();
                enemy.stunObj = stun;
                Set(enemy, "heathObj", health);
                Set(enemy, "heathSprite", health.AddComponent<SpriteRenderer>());
                return go;
            }

            private static GameObject HeroPrefab()
            {
                GameObject go = Engine.NewPrefab("Hero");
                var start = new GameObject("BulletStart").transform;
                start.SetParent(go.transform);
                var skeleton = go.AddComponent<SkeletonAnimation>();
                var data = new SkeletonDataAsset();
                skeleton.skeletonDataAsset = data;
                // The attack clip keys the "shoot" event that releases the bullet.
                var shoot = new Spine.EventData("shoot");
                Spine.SkeletonData sd = data.GetSkeletonData(false);
                sd.events.Add(shoot);
                var attackClip = new Spine.Animation("attack", 0.3f);
                attackClip.events.Add(new Spine.Event(0.1f, shoot));
                sd.animations.Add(attackClip);
                var hero = go.AddComponent<MainHeroIngameController>();
                hero.bulletPrefab = BulletPrefab();
                hero.bulletStartPos = start;
                Set(hero, "skeletonAnimation", skeleton);
                Set(hero, "_atk1Asset", Clip(data, "attack"));
                Set(hero, "_idleAsset", Clip(data, "idle"));
                Set(hero, "tiedUpObj", new GameObject("TiedUp"));
                Set(hero, "stunObj", new GameObject("StunHero"));
                var onShoot = go.AddComponent<AttackEndEvent>();
                onShoot.eventName = "shoot";
                onShoot.eventAction = new UnityEngine.Events.UnityEvent();
                return go;
            }

            private static AnimationReferenceAsset Clip(SkeletonDataAsset data, string name)
            {
                var clip = new AnimationReferenceAsset();
                clip.skeletonDataAsset = data;
                clip.animationName = name;
                return clip;
            }

            private static GameObject BulletPrefab()
            {
                GameObject go = Engine.NewPrefab("Arrow");
                go.tag = "Bullet";
                var col = go.AddComponent<CircleCollider2D>();
                col.isTrigger = true;
                col.radius = 0.2f;
                go.AddComponent<BulletPlayerNormal>();
                return go;
            }

            private static Transform Vfx(string name)
            {
                GameObject go = Engine.NewPrefab(name);
                go.AddComponent<AutoDestroy>();
                return go.transform;
            }

            private static GameObject TextDamagePrefab()
            {
                GameObject go = Engine.NewPrefab("TextDamage");
                var text = new GameObject("Number").AddComponent<TextMeshProUGUI>();
                text.transform.SetParent(go.transform);
                Set(go.AddComponent<TextDamage>(), "_txtNumber", text);
                return go;
            }

            private static ItemEndGameRewardUI Reward(string name, Transform parent)
            {
                var item = new GameObject(name).AddComponent<ItemEndGameRewardUI>();
                item.transform.SetParent(parent);
                item.lblNumb = new GameObject("Numb").AddComponent<Text>();
                item.lblNumb.transform.SetParent(item.transform);
                return item;
            }

            private static GameObject WinPopupPrefab()
            {
                GameObject go = Engine.NewPrefab("PopupWin");
                var stars = new GameObject[3];
                var particles = new GameObject[3];
                for (int i = 0; i < 3; i++)
                {
                    stars[i] = new GameObject("Star" + i);
                    stars[i].transform.SetParent(go.transform);
                    particles[i] = new GameObject("StarParticle" + i);
                    particles[i].transform.SetParent(go.transform);
                }
                var reward = new GameObject("Reward");
                reward.transform.SetParent(go.transform);
                var buttons = new GameObject("Buttons");
                buttons.transform.SetParent(go.transform);
                var x2 = new GameObject("X2Coins");
                x2.transform.SetParent(go.transform);
                ItemEndGameRewardUI coins = Reward("Coins", reward.transform), gems = Reward("Gems", reward.transform);
                foreach (GameObject star in stars) star.AddComponent<Animator>();
                x2.AddComponent<Button>();
                go.AddComponent<PopupController>();
                var win = go.AddComponent<PopupWinController>();
                Set(win, "listStar", stars);
                Set(win, "listStarParticle", particles);
                Set(win, "rewardObj", reward);
                Set(win, "buttonObj", buttons);
                Set(win, "itemCoins", coins);
                Set(win, "itemGems", gems);
                Set(win, "listBonusRecipeUI", new ItemEndGameRewardUI[0]);
                Set(win, "listMaterialsItemUI", new ItemEndGameRewardUI[0]);
                Set(win, "btnX2Coins", x2);
                return go;
            }

            private static GameObject LosePopupPrefab()
            {
                GameObject go = Engine.NewPrefab("PopupLose");
                var x2 = new GameObject("X2Coins");
                x2.transform.SetParent(go.transform);
                ItemEndGameRewardUI coins = Reward("Coins", go.transform), gems = Reward("Gems", go.transform);
                x2.AddComponent<Button>();
                go.AddComponent<PopupController>();
                var lose = go.AddComponent<PopupLoseController>();
                Set(lose, "itemCoins", coins);
                Set(lose, "itemGems", gems);
                Set(lose, "btnX2Coins", x2);
                return go;
            }
        }

        // ---- helpers ----

        /// <summary>Runs frames until the condition holds; fails with the engine's logged errors otherwise.</summary>
        private static void Run(Func<bool> condition, int maxFrames)
        {
            Assert.True(Engine.RunUntil(condition, maxFrames), "not reached; errors:\n" + string.Join("\n", Engine.Errors));
        }

        private static T Child<T>(string name, Transform parent) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>Sets a serialized field, as the scene or prefab would hold it.</summary>
        private static void Set(object target, string field, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    f.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
