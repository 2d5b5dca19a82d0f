/*
 * Drives whole battles frame by frame and checks their outcomes. The cases cover castle losses,
 * wins with rewards, a boss-called enemy, the tutorial run, the rating prompt and the cheat reset,
 * plus the damage, slow, burn and boss-placement rules. Every test calls TestWorld.Start and then
 * builds a Battle. The Battle creates the scene's objects in code, sets their serialized fields by
 * name, registers a one-goblin level in MapManager's cache and tunes that goblin's shared enemy
 * data. Tests then advance frames through Run or Engine.RunSeconds and read the results back from
 * the Battle's fields, the singletons and Player. Every test ends by asserting that the engine
 * recorded no exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using Solrezo.Base;
using Solrezo.Character;
using Solrezo.Debug;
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
using static Game.Tests.Scene;

namespace Game.Tests
{
    /// <summary>
    /// The tests read and write static state: Player, the enemy models in GameDataManager,
    /// PlayerPrefs and the named pools. Each test begins with TestWorld.Start before it creates any
    /// object. Frame limits are written as 30 frames times a number of seconds.
    /// </summary>
    public class BattleTests
    {
        // ---- the jobs ----

        [Fact]
        public void EnemyReachingCastleDamagesItAndCastleFallingEndsInLosePopup()
        {
            // Loss by enemy contact. The goblin has 1000 health and the hero's auto-fire is off,
            // so nothing kills it. It walks from the spawn row at y 4.5 to the castle at y -4.5
            // and keeps striking until the castle falls.
            TestWorld.Start();
            var battle = new Battle(enemyBlood: 1000, heroShoots: false);
            long moneyBefore = Player.money;
            // The castle's health starts at zero until the castle has set itself up. Waiting for a
            // positive value makes sure full is the real maximum and not zero.
            Run(() => battle.Castle.GetCurCastleBlood() > 0, 60);
            float full = battle.Castle.GetCurCastleBlood();
            // Each of the goblin's blows (before the castle's armor) is a third of the castle's health.
            GameDataManager.GetInstance().GetEnemyWithID(1).trueDamage = full / 3f * 4f;

            // The lambda assigns the first live enemy to the outer variable, so the wait both
            // detects the spawn and captures the enemy for the position checks that follow.
            Enemy enemy = null;
            Run(() => (enemy = battle.LiveEnemies().FirstOrDefault()) != null, 120);
            // The starting height is taken after the spawn. The later drop of more than 5 units is
            // therefore measured from where the goblin actually appeared.
            float startY = enemy.transform.position.y;

            // It walks down to the castle and strikes it on contact.
            Run(() => battle.Castle.GetCurCastleBlood() < full, 30 * 20);
            // Walking from y 4.5 toward the castle's 1-unit-tall collider centred at y -4.5 covers
            // about 8.5 units, so a drop of over 5 shows the goblin walked rather than spawning
            // next to the castle.
            Assert.True(enemy.transform.position.y < startY - 5f);
            // After the first blow the castle is still standing but clearly hurt. For example,
            // with a full health of 300 the value must lie between 1 and 210.
            Assert.InRange(battle.Castle.GetCurCastleBlood(), 1f, full * 0.7f);
            Assert.Equal(GameStatus.Play, battle.GamePlay.gameStatus);

            // It keeps striking until the castle falls below zero: game over and the lose popup.
            Run(() => battle.GamePlay.gameStatus != GameStatus.Play, 30 * 20);
            // The wait above only ends when the status leaves Play, so this assertion picks out
            // GameOver among the states it could have moved to.
            Assert.Equal(GameStatus.GameOver, battle.GamePlay.gameStatus);
            // Exactly zero, not a negative number, is expected even though the last blow takes the
            // health below zero.
            Assert.Equal(0f, battle.Castle.GetCurCastleBlood());
            Assert.NotNull(battle.Popups.GetComponentInChildren<PopupLoseController>());
            Assert.Null(battle.Popups.GetComponentInChildren<PopupWinController>());
            // The lose reward (the level's 0-star coins, which are none, and the coins picked up) is added.
            Assert.Equal(moneyBefore + EnemyWaveManager.Instance.curMoney, Player.money);
            // Run already fails with the logged errors if a wait times out. This final check
            // catches exceptions that were thrown without stopping the battle.
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Loss by damage over time alone. The hero does not fire and the goblin is never awaited,
        /// so the castle's health can only drop through the thorn's burn.
        /// </summary>
        [Fact]
        public void CastleBurnedToZeroByDamageOverTimeEndsInLosePopup()
        {
            TestWorld.Start();
            var battle = new Battle(enemyBlood: 1000, heroShoots: false);
            // The thorn's burn value is copied from the castle's current health, so this wait must
            // come first; without it the burn would be zero.
            Run(() => battle.Castle.GetCurCastleBlood() > 0, 60);
            // A poison thorn that does no harm on impact but burns the castle's whole health in its first tick.
            var thorn = new GameObject("ThornBullet").AddComponent<ThornBullet>();
            (thorn.damage, thorn.dpsDamage, thorn.dpsTime) = (0f, battle.Castle.GetCurCastleBlood(), 3f);
            // EnemyAttack is called directly with the thorn, bypassing any bullet flight or
            // collision. The whole effect therefore comes from its damage fields: zero on impact,
            // then a burn equal to the full health over 3 seconds.
            battle.Castle.EnemyAttack(thorn);
            // The limit is 90 frames, about the thorn's 3-second burn time. The test's own comment
            // expects the whole health to go in the first tick, well inside that window.
            Run(() => battle.GamePlay.gameStatus != GameStatus.Play, 30 * 3);
            Assert.Equal(0f, battle.Castle.GetCurCastleBlood());
            Assert.Equal(GameStatus.GameOver, battle.GamePlay.gameStatus);
            Assert.NotNull(battle.Popups.GetComponentInChildren<PopupLoseController>());
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Win through the hero's auto-fire. The goblin has only 30 health and heroShoots enables
        /// MainHeroAuto, so the hero's arrows do the killing and the level's single wave ends in a
        /// win.
        /// </summary>
        [Fact]
        public void HeroBulletKillsLastEnemyAndWinPopupAddsRewards()
        {
            TestWorld.Start();
            var battle = new Battle(enemyBlood: 30, heroShoots: true);
            long moneyBefore = Player.money;
            long gemsBefore = Player.diamond;

            // The hero prefab's attack event calls SpinAttackEndEvent (Inspector wiring, which the
            // stand-in's Instantiate does not copy): wired on the hero the castle placed.
            MainHeroIngameController hero = null;
            // The castle places the main hero from the prefab list during its own startup. The
            // hero only exists after some frames, hence the wait before wiring its event.
            Run(() => (hero = battle.Castle.GetComponentInChildren<MainHeroIngameController>()) != null, 60);
            // Without this listener, the "shoot" event on the attack clip would reach an empty
            // UnityEvent and SpinAttackEndEvent would never run.
            hero.GetComponent<AttackEndEvent>().eventAction.AddListener(hero.SpinAttackEndEvent);

            Enemy enemy = null;
            Run(() => (enemy = battle.LiveEnemies().FirstOrDefault()) != null, 120);
            // Blood below the starting 30 proves a hit landed. The next assertion ties that hit to
            // arrows spawned from the Bullet pool.
            Run(() => enemy.blood < 30, 30 * 10);
            // The damage came from the hero's arrows, spawned from the Bullet pool.
            Assert.NotEmpty(PoolManager.Pools["Bullet"].gameObject.GetComponentsInChildren<BulletPlayerNormal>(true));
            // One hit does not finish a 30-health goblin here. The status must still be Play, so
            // the win is checked separately after the kill.
            Assert.Equal(GameStatus.Play, battle.GamePlay.gameStatus);

            // Every enemy of the level is dead: slow motion, then the win popup and its rewards.
            Run(() => battle.GamePlay.gameStatus == GameStatus.Win, 30 * 30);
            // The enemy captured before the win is checked for the Die status. That shows the win
            // came from this goblin's death, the only enemy of the level.
            Assert.Equal(Enemy.EnemyStatus.Die, enemy.enemyStatus);
            Assert.True(battle.Castle.GetCurCastleBlood() > 0);
            PopupWinController win = battle.Popups.GetComponentInChildren<PopupWinController>();
            Assert.NotNull(win);
            // Money is credited some frames after the win popup appears. This wait keeps the
            // reward check from reading Player.money too early.
            Run(() => Player.money > moneyBefore, 30 * 5);

            // Coins dropped by the killed enemy and picked up during the battle are added on top
            // of the popup's reward. EnemyWaveManager keeps that count in curMoney.
            int coinsPicked = EnemyWaveManager.Instance.curMoney;
            // Expected money is the starting money plus WinCoins (the level's 1-star coins, 40)
            // plus the picked-up coins. For example, 500 + 40 + 3 = 543.
            Assert.Equal(moneyBefore + Battle.WinCoins + coinsPicked, Player.money);
            Assert.Equal(gemsBefore + Battle.WinGems, Player.diamond);
            var stage = GameStageManager.GetInstance().GetGameStage(1, 1);
            // The win is saved on stage 1 of zone 1 with one star. That rating matches the 1-star
            // coin and gem bonus credited just above.
            Assert.Equal(1, stage.numbStar);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void BossCalledEnemyHoldsTheWinUntilKilled()
        {
            // The win must wait for every live enemy, including one called in by a boss, not only
            // for the enemies listed in the level's waves.
            TestWorld.Start();
            var battle = new Battle(enemyBlood: 30, heroShoots: false);
            Enemy enemy = null;
            Run(() => (enemy = battle.LiveEnemies().FirstOrDefault()) != null, 120);
            // A boss calls in a goblin; the level's own enemy then dies.
            EnemyWaveManager.Instance.BossCallEnemySpawn(GamePrefabsManager.GetInstance().enemyPrefabs[0], new Vector2(0f, 4f), 1);
            // A hit of 1000 against the goblin's 30 health kills the level's own enemy at once.
            // The hero does not fire in this test, so this direct call is the only damage.
            enemy.AttachByHero(new HeroDataModel { damage = 1000f }, Vector2.up, false);
            // Three seconds give the game time to react to the kill. Play with no win popup shows
            // that the called goblin still holds the end of the battle.
            Engine.RunSeconds(3);
            Assert.Equal(GameStatus.Play, battle.GamePlay.gameStatus);
            Assert.Null(battle.Popups.GetComponentInChildren<PopupWinController>());

            // The called goblin is the last one alive: its death brings the win.
            battle.LiveEnemies().Single().AttachByHero(new HeroDataModel { damage = 1000f }, Vector2.up, false);
            Run(() => battle.GamePlay.gameStatus == GameStatus.Win, 30 * 30);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TutorialBattle_TourAndSkillHintLeadToAWinThatGivesTheFirstHero()
        {
            // The tutorial path: the game controller, the waves and the castle start inactive or
            // disabled, and the tour must finish before any of them run.
            TestWorld.Start();
            var battle = new Battle(enemyBlood: 30, heroShoots: true, tutorial: true);
            int gems = Player.diamond;
            // The hint's hand and its two skill slots are read from Step2's serialized fields. Get
            // reads a field of an object by name.
            var hand = Get<GameObject>(battle.Step2, "hand").transform;
            var (slot1, slot2) = (Get<RectTransform>(battle.Step2, "skillPos1"), Get<RectTransform>(battle.Step2, "skillPos2"));
            (slot1.localPosition, slot2.localPosition) = (new Vector3(100f, 0f, 0f), new Vector3(200f, 0f, 0f));
            // One frame lets the new positions and the just-built objects settle before the tour
            // is driven.
            Engine.Frame();

            // The tour: a tap before its last line starts nothing; two Next taps, then the tap that does.
            battle.Step1.FinishAction();
            // The GamePlayController object stays inactive after an early FinishAction. This shows
            // the tour ignores a finish before its last line.
            Assert.False(battle.GamePlay.gameObject.activeSelf);
            battle.Step1.NextAction();
            battle.Step1.NextAction();
            battle.Step1.FinishAction();
            // After two Next taps the tour is on its last line. FinishAction then activates the
            // waves object, which Battle left inactive in tutorial mode.
            Assert.True(battle.Waves.gameObject.activeSelf);
            MainHeroIngameController hero = null;
            Run(() => (hero = battle.Castle.GetComponentInChildren<MainHeroIngameController>()) != null, 60);
            // The tutorial's hero is placed only after the tour ends, so its shoot event is wired
            // here, as in the auto-fire win test.
            hero.GetComponent<AttackEndEvent>().eventAction.AddListener(hero.SpinAttackEndEvent);
            // The tutorial's castle: hero 3, castle level 10, four allies.
            Assert.Equal((3, 10), (Player.mainHero, CastleManager.GetInstance().curCastleModel.level));
            // The false argument counts only active allies. Four matches the four ally slots the
            // castle holds: leftHero1, leftHero2, rightHero1 and rightHero2.
            Assert.Equal(4, battle.Castle.gameObject.GetComponentsInChildren<SupportHeroInGameController>(false).Length);

            // 3 s in, the skill hint holds the battle until the player uses the skill.
            Run(() => battle.Step2.gameObject.activeInHierarchy, 30 * 5);
            // Idle while the hint is up means the battle is paused. It stays paused until the
            // player uses the skill.
            Assert.Equal(GameStatus.Idle, battle.GamePlay.gameStatus);
            // Its hand points from the first skill slot to the second and back again.
            Run(() => hand.localPosition == slot2.localPosition, 30 * 3);
            Run(() => hand.localPosition == slot1.localPosition, 30 * 2);
            battle.Step2.UsedSkill();
            // UsedSkill alone sets the status back to Play, with no frames run in between.
            Assert.Equal(GameStatus.Play, battle.GamePlay.gameStatus);

            // Both waves die: the win gives the first hero (now the main hero), 100 gems and tutorial step 1.
            Run(() => battle.GamePlay.gameStatus == GameStatus.Win, 30 * 30);
            // Player.Tutorial is set to 1 some frames after the win, so this wait comes before the
            // gem and save checks.
            Run(() => Player.Tutorial == 1, 30 * 5);
            Assert.Equal(gems + 100, Player.diamond);
            Assert.Equal(1, PlayerPrefs.GetInt("ReadyTutorial", 0));
            // The save database is read back through SavedDb to check that the first hero, the
            // tutorial step and the gems were also written to storage, not only to Player.
            var db = SavedDb();
            var saved = db.Table<PlayerDataModel>().First();
            Assert.Equal((1, 1, gems + 100), (saved.Tutorial, saved.mainHero, saved.diamond));
            // Exactly one owned main hero, with ID 1, is stored after the tutorial win.
            Assert.Equal(new[] { 1 }, db.Table<MainHeroesDBModel>().ToList().Select(h => h.charID));
            Assert.Empty(Engine.Exceptions);
            // This test also requires an empty error log, a stricter check than the exception
            // check the other tests make.
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void WinOnNormal_MakesTheFightTabShowTheRatingPopup()
        {
            // The win uses a direct kill rather than the hero's auto-fire. The level is switched
            // to Normal mode, the mode that sets the player_happy preference in this case.
            TestWorld.Start();
            var battle = new Battle(enemyBlood: 30, heroShoots: false);
            MapManager.GetInstance().dictAllLevel["Level_1_1.json"].leveMode = LevelMode.Normal;
            // A player past zone 1 and login day 2; MainController holds the rating popup's prefab.
            (Player.Tutorial, Player.zoneID, Player.loginDay) = (9, 2, 3);
            MainController main = Main();
            // Prefab registers the rating popup's prefab on MainController under popupRate at
            // index 0. The Fight tab takes the rating popup from there.
            Prefab<PopupController>(main, "popupRate", 0);
            var fightTab = new GameObject("FightTab");
            // The tab is created inactive and wired while still inactive. Show then makes it
            // appear the way a tab would.
            fightTab.SetActive(false);
            Wire(fightTab.AddComponent<FightTabController>());
            Show(fightTab);
            Engine.RunSeconds(1);
            // Before any win the rating popup has not been created, so MainController's
            // _popupRating field is still null.
            Assert.Null(Get<GameObject>(main, "_popupRating"));

            // A win on Normal marks the player happy; the Fight tab opened again asks for a rating.
            Enemy enemy = null;
            Run(() => (enemy = battle.LiveEnemies().FirstOrDefault()) != null, 120);
            enemy.AttachByHero(new HeroDataModel { damage = 1000f }, Vector2.up, false);
            // The kill leads to a win, and the win on Normal writes player_happy = 1 to
            // PlayerPrefs. The wait allows up to 10 seconds.
            Run(() => PlayerPrefs.GetInt("player_happy", 0) == 1, 30 * 10);
            // The tab is made inactive before showing it again, so the second Show opens it from
            // the same inactive state as the first.
            fightTab.SetActive(false);
            Show(fightTab);
            Engine.RunSeconds(1);
            // Now the rating popup exists and is active. This proves that reopening the Fight tab
            // read the happy flag set by the win.
            Assert.True(Get<GameObject>(main, "_popupRating").activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void CheatPanelReset_FindsTheSkillWidgetsByPathAndEndsTheirCooldowns()
        {
            TestWorld.Start();
            // The goblin's 1000 health keeps the battle running while the skill cooldowns are
            // checked.
            var battle = new Battle(enemyBlood: 1000, heroShoots: false);
            // Prefabs/CheatCanvas holds the panel on its canvas; a hidden cheat button in the battle opens it.
            var prefab = Engine.NewPrefab("CheatCanvas");
            prefab.AddComponent<Canvas>();
            prefab.AddComponent<CheatPanel>();
            // Registering the prefab under Prefabs/CheatCanvas lets the cheat button load the
            // panel by its resource path.
            Engine.ResourceObjects["Prefabs/CheatCanvas"] = prefab;
            var button = new GameObject("ButtonCheat").AddComponent<Button>();
            button.gameObject.AddComponent<ButtonCheat>();
            // One second of play starts the skill cooldowns, so every fill amount is positive
            // before the reset.
            Engine.RunSeconds(1);
            var mainHero = battle.Castle.GetComponentInChildren<MainHeroIngame>();
            // Each of the three skill widgets is read through MainHeroIngame's _skill1UI,
            // _skill2UI and _skill3UI fields, and then its imgBgFill image. These are the same
            // objects Battle wired by name.
            Image[] fills = Enumerable.Range(1, 3).Select(i => Get<Image>(Get<SkillHeroInGameUI>(mainHero, "_skill" + i + "UI"), "imgBgFill")).ToArray();
            Assert.All(fills, fill => Assert.True(fill.fillAmount > 0f));

            // The click comes first so the panel exists when CheatPanel.Instance is read on the
            // next line.
            button.onClick.Invoke();
            CheatPanel.Instance.ResetSkills();
            Engine.RunSeconds(1);
            // All three fills must be exactly 0 after the reset and a further second. That second
            // shows the reset holds and the cooldowns do not start again.
            Assert.All(fills, fill => Assert.Equal(0f, fill.fillAmount));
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
            // The goblin starts with 1000 health, so the damage of one hit is 1000 minus its blood
            // afterwards. The armor is set before the enemy is awaited, so the spawned goblin is
            // made after the change.
            TestWorld.Start();
            var battle = new Battle(enemyBlood: 1000, heroShoots: false);
            GameDataManager.GetInstance().GetEnemyWithID(1).armor = armor;
            Enemy enemy = null;
            Run(() => (enemy = battle.LiveEnemies().FirstOrDefault()) != null, 120);
            if (buffArmor > 0)
            {
                // The zone carries the EnemyBuff tag and a 20 by 20 box centred on the enemy, so
                // the enemy stands inside it.
                var zone = new GameObject("ArmorAura") { tag = "EnemyBuff" };
                zone.transform.position = enemy.transform.position;
                zone.AddComponent<BoxCollider2D>().size = new Vector2(20f, 20f);
                // A flat (Value) armor buff whose amount comes from the test data. The last case
                // adds 100 to the goblin's 100 armor: 300 / (1 + 0.005 * 200) = 150.
                zone.AddComponent<EnemyBuff>().BuffInfo = new BuffInfo { EnemyId = 7, Buff = BuffType.Armor, ValueType = BuffValueType.Value, BuffValue = buffArmor };
                // One frame lets the enemy register that it is inside the zone before it is hit.
                Engine.Frame();
            }

            // CritRate 100 makes the crit certain, so the case stays the same on every run. A
            // CritRate of 0 never crits.
            var shot = new HeroDataModel { damage = 300f, CritRate = critRate, crit = crit };
            enemy.AttachByHero(shot, Vector2.up, false);

            // The third argument is precision: the damage is compared to two decimal places,
            // allowing for floating-point rounding in the armor division.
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
            // walked measures how far the enemy went down in the given time: y before the run
            // minus y after, positive while it moves toward the castle.
            Func<float, float> walked = seconds =>
            {
                float y = enemy.transform.position.y;
                Engine.RunSeconds(seconds);
                return y - enemy.transform.position.y;
            };
            // At speed 2, half a second of walking covers 1 unit, checked to one decimal place.
            Assert.Equal(2f * 0.5f, walked(0.5f), 1);

            // A hit that always applies its effect: 50% slower for 2 s (the game's speed is 2).
            enemy.AttachByHero(new HeroDataModel { damage = 1f, slow = 50f, timeSlow = 2f, percentEffect = 100f }, Vector2.up, false);
            // A short 0.2 s pause lets the slow take effect before measuring.
            Engine.RunSeconds(0.2f);
            // At half speed, 1 unit per second, one second covers 1 unit. Without the slow the
            // same second would cover 2.
            Assert.Equal(1f * 1f, walked(1f), 1);
            // By now 0.2 + 1 + 1 = 2.2 seconds have passed, beyond the slow's 2 seconds. The next
            // half second should be at full speed again: 2 * 0.5 = 1 unit.
            Engine.RunSeconds(1f);
            Assert.Equal(2f * 0.5f, walked(0.5f), 1);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void BurnOnASpawnedEnemyTicksAndThenRunsOut()
        {
            TestWorld.Start();
            var battle = new Battle(enemyBlood: 1000, heroShoots: false);
            Enemy enemy = null;
            Run(() => (enemy = battle.LiveEnemies().FirstOrDefault()) != null, 120);
            // A hit whose passive burns: its damage at once, then one tick of the same damage.
            var burn = new CharacterPassive { BaseHeroDamagePercent = 100f };
            burn.AdditionEffect.Type = AdditionAttackEffect.Burn;
            burn.AdditionEffect.AValue1 = 1f;
            enemy.TakeDamage(DamageType.Physical, 100f, Vector2.up, burn);
            // The first 100 comes off at once: 1000 to 900.
            Assert.Equal(900f, enemy.blood, 1);
            Engine.RunSeconds(4f);
            // After 4 seconds exactly one more tick of 100 has landed, 900 to 800. A burn that
            // kept ticking would leave less.
            Assert.Equal(800f, enemy.blood, 1);
            // A hit whose passive adds no effect deals its plain damage.
            enemy.TakeDamage(DamageType.Physical, 100f, Vector2.up, new CharacterPassive { BaseHeroDamagePercent = 100f });
            // A passive with no added effect takes only its 100, 800 to 700, and no later burn is
            // left to lower it further.
            Assert.Equal(700f, enemy.blood, 1);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void OrcChiefPlacedAgainWithOneBossSpotKeepsThatSpot()
        {
            TestWorld.Start();
            // The Battle is built only for the scene and data it sets up. The boss is made by hand
            // below.
            new Battle(enemyBlood: 1000, heroShoots: false);
            var body = new GameObject("OrcChief");
            body.AddComponent<MeshRenderer>();
            // Wire sets the new boss's fields. The extra argument of 1 is passed through to it as
            // is.
            var orc = Wire(body.AddComponent<EnemyBossOrcChieftian>(), 1);
            var spot = new GameObject("BossPos").transform;
            spot.position = new Vector3(1f, 4f, 0f);
            // Placed once, then again (as when the pool hands the same boss out anew): the only spot stays.
            orc.SetBossPos(new[] { spot });
            // The second placement runs on a worker task and is given 5 seconds. If it never
            // returns, the test fails with this message instead of blocking.
            Assert.True(System.Threading.Tasks.Task.Run(() => orc.SetBossPos(new[] { spot })).Wait(5000), "placing the boss again never returned");
            // After being placed twice with the same single spot, the boss stands exactly at (1,
            // 4, 0).
            Assert.Equal(spot.position, orc.transform.position);
            Assert.Empty(Engine.Exceptions);
        }

        // ---- the battle scene: the objects GamePlayScene holds, built as the scene would hand them ----

        private sealed class Battle
        {
            /// <summary>
            /// These are the level's 1-star coin and gem bonus that Level writes. The hero win test
            /// expects them in Player.money and Player.diamond.
            /// </summary>
            public const int WinCoins = 40;
            public const int WinGems = 3;

            public GamePlayController GamePlay;
            public CastleIngameController Castle;
            public EnemyWaveManager Waves;
            public GamePopupInGameController Popups;
            /// <summary>
            /// Step1 and Step2 are set only by Tour, so they stay null outside tutorial battles.
            /// </summary>
            public TutorialInGameStep1 Step1;
            public TutorialInGameStep2 Step2;

            /// <summary>GamePlayScene, or with tutorial the first-run TutorialScene: the battle waits for the tour.</summary>
            public Battle(float enemyBlood, bool heroShoots, bool tutorial = false)
            {
                // The Battle keeps no own state beyond the fields above. Everything it builds
                // lives in the scene or in the singletons, which the tests reach again through
                // EnemyWaveManager.Instance and the data managers.
                new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
                new GameObject("GameTextAssets").AddComponent<GameTextAssets>();
                new GameObject("GameStats").AddComponent<GameStats>();

                // The level the player picked, or the tutorial's (their wave files are not shipped:
                // the game holds the level in MapManager's cache, as after a load).
                var data = GameDataManager.GetInstance();
                // The tutorial level is zone 0 and is not put into curLevelSelect. Only the normal
                // level is selected as the level the player picked.
                var save = new LevelSaveModel { id = 1, zoneID = tutorial ? 0 : 1, levelJsonPath = tutorial ? "Level_1_0.json" : "Level_1_1.json" };
                if (!tutorial)
                    data.curLevelSelect = save;
                MapManager.GetInstance().dictAllLevel[save.levelJsonPath] = Level(tutorial);
                // The goblin's enemy model is shared data. Changes the tests make after this
                // constructor, such as the damage or the armor, reach the same model.
                EnemyModel goblin = data.GetEnemyWithID(1);
                goblin.trueBlood = enemyBlood;
                goblin.trueDamage = 4f;
                // Speed 2 is the basis of the slow test's distances: 1 unit per half second.
                goblin.speed = 2f;

                var prefabs = new GameObject("GamePrefabsManager").AddComponent<GamePrefabsManager>();
                Set(prefabs, "enemyPrefabs", new[] { EnemyPrefab() });
                var inGame = new GameObject("PrefabsInGame").AddComponent<PrefabsInGame>();
                // Three hero prefabs are listed so that hero 3, placed in the tutorial, has a
                // prefab. Nine ally prefabs are built the same way.
                Set(inGame, "mainHeroPrefabs", new[] { HeroPrefab(), HeroPrefab(), HeroPrefab() });
                Set(inGame, "supportHeroPrefabs", Enumerable.Range(0, 9).Select(i => AllyPrefab()).ToArray());
                Set(inGame, "prefabCrit", Engine.NewPrefab("Crit"));
                Set(inGame, "prefabEnemyDie", Vfx("EnemyDie"));
                Set(inGame, "prefabEnemyHitBlood", Vfx("HitBlood"));

                var pools = new GameObject("Pools").transform;
                // The pool names matter: the win test looks up PoolManager.Pools["Bullet"], and
                // the enemy, coin and bullet pools are passed on to the waves and the hero.
                SpawnPool enemyPool = Child<SpawnPool>(pools, "EnemyPool");
                SpawnPool coinPool = Child<SpawnPool>(pools, "CoinPool");
                SpawnPool bulletPool = Child<SpawnPool>(pools, "Bullet");
                Child<SpawnPool>(pools, "VFXPool");
                Child<SpawnPool>(pools, "IngameItems");

                // Game controller and UI.
                var canvas = new GameObject("IngameCanvas").transform;
                var colors = new GameColorSetting();
                // In the tutorial the game controller and the waves wait, inactive, for the tour's end.
                var gameController = new GameObject("GamePlayController");
                // In tutorial mode both this object and the waves object start inactive. Step1's
                // FinishAction is what turns them on.
                gameController.SetActive(!tutorial);
                GamePlay = gameController.AddComponent<GamePlayController>();
                GamePlay.isTutorial = tutorial;
                GamePlay.fpsText = Child<Text>(canvas, "Fps");
                GamePlay._colorSettings = colors;
                Set(GamePlay, "_autoAttack", Child<Toggle>(canvas, "AutoAttack"));
                Set(GamePlay, "_autoSkill", Child<Toggle>(canvas, "AutoSkill"));
                Set(GamePlay, "_textDamagePrefab", TextDamagePrefab());
                new GameObject("InGameAreaClick").AddComponent<InGameAreaClick>();

                // Waves: spawn points in rows of 21 at the top of the screen.
                var wavesGo = new GameObject("EnemyWaveManager");
                wavesGo.SetActive(!tutorial);
                Waves = wavesGo.AddComponent<EnemyWaveManager>();
                // Spawn point i lies at x = -5 + 0.5 * i, so the 21 points run from x -5 to x 5 at
                // y 4.5. For example, point 20 is at x 5.
                for (int i = 0; i < 21; i++)
                {
                    Child(Waves.transform, "Spawn" + i);
                    Waves.transform.GetChild(i).position = new Vector3(-5f + i * 0.5f, 4.5f, 0f);
                }
                Set(Waves, "lblWaveNumb", Child<Text>(canvas, "Wave"));
                Set(Waves, "lblLevelName", Child<Text>(canvas, "LevelName"));
                var panel = Child<PanelWaveStep>(canvas, "PanelWaveStep");
                Set(panel, "_imgStageFrame", Child<Image>(panel.transform, "StageFrame"));
                Set(panel, "_txtStage", Child<TextMeshProUGUI>(panel.transform, "Stage"));
                Set(panel, "_txtStageContent", Child<TextMeshProUGUI>(panel.transform, "StageContent"));
                Set(panel, "_imgWaveFrame", Child<Image>(panel.transform, "WaveFrame"));
                Set(panel, "_txtWave", Child<TextMeshProUGUI>(panel.transform, "WaveText"));
                Set(Waves, "_panelWaveStep", panel);
                var bar = Child<WaveProgressBar>(canvas, "WaveProgressBar");
                var pointer = Child<WaveProgressPointer>(bar.transform, "Pointer");
                Set(pointer, "_trans", pointer.gameObject.AddComponent<RectTransform>());
                Set(pointer, "_imgIcons", new[] { Child<Image>(pointer.transform, "Normal"), Child<Image>(pointer.transform, "MiniBoss"), Child<Image>(pointer.transform, "BigBoss") });
                var fill = Child<ProgressBarFill>(bar.transform, "Fill");
                Set(fill, "_pointer", pointer);
                Set(bar, "_bgTrans", Child<RectTransform>(bar.transform, "Bg"));
                Set(bar, "_progressFill", fill);
                Set(bar, "_pointerTrans", pointer.GetComponent<RectTransform>());
                Set(bar, "_mileStoneTrans", new[] { Child<RectTransform>(bar.transform, "Milestone") });
                Set(Waves, "_waveProgressBar", bar);
                var coinGroup = Child<CoinGroup>(Child<RectTransform>(canvas, "CoinPanel").transform, "CoinGroup");
                Set(coinGroup, "_textContent", Child<Text>(coinGroup.transform, "Coins"));
                Set(Waves, "_coinGroup", coinGroup);
                Set(Waves, "_coinPrefab", Engine.NewPrefab("Coin").AddComponent<EnemyCoin>().gameObject);
                Set(Waves, "_coinSpawnPool", coinPool);
                Set(Waves, "_spawnPool", enemyPool);
                // An empty array of boss positions is set so the field is not left unset.
                Set(Waves, "bossPos", new Transform[0]);

                // Castle at the bottom, with the main hero; no allies are placed in a new save.
                var castleGo = new GameObject("Castle") { tag = "Castle" };
                // The castle sits at y -4.5 with a 16 by 1 box. Goblins walking down from y 4.5
                // reach it.
                castleGo.transform.position = new Vector3(0f, -4.5f, 0f);
                castleGo.AddComponent<BoxCollider2D>().size = new Vector2(16f, 1f);
                Castle = castleGo.AddComponent<CastleIngameController>();
                // In the tutorial the castle is disabled until the tour ends. The tour's Step1
                // holds a reference to it as _castle.
                Castle.enabled = !tutorial;
                Set(Castle, "isTutorial", tutorial);
                Set(Castle, "_imgCastleTakeDmg", Child<Image>(canvas, "CastleHit"));
                Set(Castle, "imgHeath", Child<Image>(canvas, "Health"));
                Set(Castle, "lblBlood", Child<Text>(canvas, "Blood"));
                foreach (string slot in new[] { "leftHero1", "leftHero2", "rightHero1", "rightHero2" })
                {
                    Set(Castle, slot, Child<AlliesHeroIngame>(castleGo.transform, slot));
                }
                var skills = Child<SkillIngameController>(canvas, "Skills");
                var skillGroup = Child(canvas, "SkillGroup").transform;
                SkillHeroInGameUI skill1 = null;
                var mainHero = Child<MainHeroIngame>(castleGo.transform, "MainHero");
                Set(mainHero, "_skillIngamecontroller", skills);
                Set(mainHero, "_autoSkill", false);
                for (int i = 1; i <= 3; i++)
                {
                    var ui = Child<SkillHeroInGameUI>(skillGroup, "Skill" + i + "UI");
                    ui.skillID = i;
                    Set(ui, "imgSkill", Child<Image>(ui.transform, "Icon"));
                    Set(ui, "lblLevel", Child<Text>(ui.transform, "Level"));
                    Set(ui, "imgBgFill", Child<Image>(ui.transform, "Fill"));
                    Set(ui, "_imgActiveBorder", Child<Image>(ui.transform, "Active"));
                    Set(ui, "_imgPassiveBorder", Child<Image>(ui.transform, "Passive"));
                    Set(ui, "_autoCaseEffect", new GameObject("Auto"));
                    Set(ui, "_skillInGameController", skills);
                    Set(mainHero, "_skill" + i + "UI", ui);
                    // The ?? keeps the first widget. skill1 ends up as Skill1UI, the slot the
                    // tutorial hint points to.
                    skill1 = skill1 ?? ui;
                }
                Set(mainHero, "_spawnPoolBullet", bulletPool);
                Set(Castle, "mainHero", mainHero);

                // The hero's auto-fire aims at enemies inside its range.
                var range = new GameObject("EnemyOnRange").AddComponent<ListEnemyOnRange>();
                var rangeBox = range.gameObject.AddComponent<BoxCollider2D>();
                rangeBox.isTrigger = true;
                // The range object sits at the origin, so the trigger box spans x from -9 to 9 and
                // y from -5 to 5. That covers the spawn row and the castle.
                rangeBox.size = new Vector2(18f, 10f);
                GamePlay.EnemyOnRange = range;
                var auto = Child<MainHeroAuto>(castleGo.transform, "MainHeroAuto");
                Set(auto, "gun", mainHero.gameObject);
                Set(auto, "gamePlayController", GamePlay);
                Set(auto, "enemyOnRange", range);
                Set(auto, "_mainHeroIngame", mainHero);
                // Only heroShoots turns on the hero's auto-fire component. The win test relies on
                // it, and the other tests leave it off.
                auto.enabled = heroShoots;

                // End-of-battle popups.
                Popups = Child<GamePopupInGameController>(canvas, "Popups");
                Set(Popups, "blackFilter", Child<Image>(canvas, "BlackFilter").gameObject);
                // The tutorial scene holds its win popup itself, closed; the battle scene a prefab.
                GameObject winPopup = WinPopupPrefab();
                // The tutorial uses a win popup placed in the scene and kept inactive. The normal
                // battle passes the prefab itself.
                if (tutorial)
                {
                    winPopup = UnityEngine.Object.Instantiate(winPopup, Popups.transform);
                    winPopup.SetActive(false);
                }
                Set(Popups, "popupWinPrefabs", winPopup);
                Set(Popups, "popupLosePrefabs", LosePopupPrefab());
                if (tutorial)
                    Tour(canvas, range, auto, skill1);
            }

            /// <summary>
            /// The tutorial's screens: the tour (TutorialInGameStep1) that starts the battle, and
            /// TutorialController with its steps, the first the skill hint (TutorialInGameStep2)
            /// that holds the hero's and the allies' auto-fire.
            /// </summary>
            private void Tour(Transform canvas, ListEnemyOnRange range, MainHeroAuto auto, SkillHeroInGameUI skill1)
            {
                // Tour is called only from the constructor, after the game controller, waves and
                // castle exist. It reads all three.
                var tourPopup = Child<PopupController>(canvas, "PopupTour");
                Step1 = Child<TutorialInGameStep1>(tourPopup.transform, "TutorialInGameStep1");
                Set(Step1, "gameController", GamePlay.gameObject);
                Set(Step1, "_castle", Castle);
                Set(Step1, "_popup", tourPopup);
                Set(Step1, "enemyWaveManager", Waves.gameObject);
                Wire(Step1);

                // One auto-gun per ally slot, each bound to that slot's ally and to the shared
                // enemy range. The hint holds these guns while it is shown.
                var guns = new[] { "leftHero1", "rightHero1", "leftHero2", "rightHero2" }.Select(slot =>
                {
                    var gun = Child<AutoGunShot>(Castle.transform, slot + "Auto");
                    Set(gun, "_ally", Get<AlliesHeroIngame>(Castle, slot));
                    Set(gun, "_enemyOnRange", range);
                    return gun;
                }).ToArray();
                var popup = Child(canvas, "PopupTutorial");
                popup.SetActive(false);
                // The tutorial steps start inactive inside the inactive tutorial popup. Step2's
                // component is put on the first of them.
                var steps = new[] { Child(popup, "TutorialInGameStep2"), Child(popup, "Step2") };
                foreach (var step in steps)
                    step.SetActive(false);
                var tutorial = GamePlay.gameObject.AddComponent<TutorialController>();
                Set(tutorial, "_autoAttack", Get<Toggle>(GamePlay, "_autoAttack"));
                Set(tutorial, "_autoSkill", Get<Toggle>(GamePlay, "_autoSkill"));
                Set(tutorial, "_gamePlayController", GamePlay);
                Set(tutorial, "stepsObj", steps);
                Set(tutorial, "popupTutorial", popup);
                Step2 = steps[0].AddComponent<TutorialInGameStep2>();
                Set(Step2, "alliesAuto", guns);
                Set(Step2, "mainHeroAuto", auto);
                Set(Step2, "_popup", popup.AddComponent<PopupController>());
                Set(Step2, "tutorialController", tutorial);
                Set(Step2, "skill1", skill1);
                Wire(Step2);
            }

            public IEnumerable<Enemy> LiveEnemies()
            {
                // Returns no enemies when the wave manager is gone. Otherwise it drops null
                // entries and enemies whose collider is disabled. The boss test's Single() depends
                // on this leaving out the goblin it killed.
                return EnemyWaveManager.Instance == null ? new Enemy[0] : EnemyWaveManager.Instance.GetListEnemy().Where(e => e != null && e.GetCollider().enabled);
            }

            private static LevelModel Level(bool tutorial)
            {
                // Every level here has one goal and one wave, each holding a single goblin of ID
                // 1. The wave starts after 0.5 s.
                var level = new LevelModel
                {
                    id = 1, zoneId = 1, leveMode = LevelMode.Easy, LevelDescription = "Test stage",
                    bonusCoin1Star = WinCoins, bonusGem1star = WinGems, stamina = 5, dailyPlay = 10,
                };
                level.listEnemyGoal.Add(new EnemyGoal { enemyID = 1, enemyZoneValue = 1f, moneyZoneValue = 1f });
                var wave = new WaveModel { waveID = 1, delayTime = 0.5f };
                wave.listEnemy.Add(new EnemyWaveModel { enemyID = 1, posX = 10, posY = 0 });
                level.listWaveLevel.Add(wave);
                if (tutorial)
                {
                    // A second wave, 4 s on: it waits while the skill hint holds the battle.
                    var second = new WaveModel { waveID = 2, delayTime = 4f };
                    second.listEnemy.Add(new EnemyWaveModel { enemyID = 1, posX = 12, posY = 0 });
                    level.listWaveLevel.Add(second);
                }
                return level;
            }

            private static GameObject EnemyPrefab()
            {
                // The goblin prefab carries the Enemy tag, a trigger collider for arrow hits, a
                // mover and the Enemy component, with its health bar and stun objects as children.
                GameObject go = Engine.NewPrefab("Goblin");
                go.tag = "Enemy";
                GameObject health = Child(go.transform, "Health");
                GameObject stun = Child(go.transform, "Stun");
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
                // BulletStart is the child the hero's arrows leave from.
                var start = Child(go.transform, "BulletStart").transform;
                var skeleton = go.AddComponent<SkeletonAnimation>();
                var data = AttackSkeleton(skeleton);
                var hero = go.AddComponent<MainHeroIngameController>();
                hero.bulletPrefab = BulletPrefab();
                hero.bulletStartPos = start;
                Set(hero, "skeletonAnimation", skeleton);
                Set(hero, "_atk1Asset", Clip(data, "attack"));
                Set(hero, "_idleAsset", Clip(data, "idle"));
                Set(hero, "_skill1Asset", Clip(data, "attack"));
                Set(hero, "tiedUpObj", new GameObject("TiedUp"));
                Set(hero, "stunObj", new GameObject("StunHero"));
                // The component listens for the clip's "shoot" event. Its UnityEvent starts empty;
                // the tests add SpinAttackEndEvent to it.
                var onShoot = go.AddComponent<AttackEndEvent>();
                onShoot.eventName = "shoot";
                onShoot.eventAction = new UnityEngine.Events.UnityEvent();
                return go;
            }

            /// <summary>Skeleton art whose attack clip keys the "shoot" event that releases the bullet.</summary>
            private static SkeletonDataAsset AttackSkeleton(SkeletonAnimation skeleton)
            {
                // The attack clip lasts 0.3 s and keys "shoot" at 0.1 s. The event is added both
                // to the skeleton's event list and to the clip.
                var data = new SkeletonDataAsset();
                skeleton.skeletonDataAsset = data;
                var shoot = new Spine.EventData("shoot");
                Spine.SkeletonData sd = data.GetSkeletonData(false);
                sd.events.Add(shoot);
                var attackClip = new Spine.Animation("attack", 0.3f);
                attackClip.events.Add(new Spine.Event(0.1f, shoot));
                sd.animations.Add(attackClip);
                return data;
            }

            /// <summary>An ally the castle places (the tutorial's allies): it shoots arrows on its attack clip.</summary>
            private static GameObject AllyPrefab()
            {
                // Each ally gets the same attack skeleton as the hero, so its attack clip also
                // fires "shoot" at 0.1 s.
                GameObject go = Engine.NewPrefab("Ally");
                var ally = go.AddComponent<SupportHeroInGameController>();
                var skeleton = go.AddComponent<SkeletonAnimation>();
                var data = AttackSkeleton(skeleton);
                Set(ally, "skeletonAnimation", skeleton);
                Set(ally, "bulletPrefab", BulletPrefab());
                Set(ally, "bulletStartPos", Child(go.transform, "BulletStart").transform);
                Set(ally, "stunObj", Child(go.transform, "Stun"));
                ally.attack = Clip(data, "attack");
                ally.idle = Clip(data, "idle");
                return go;
            }

            private static AnimationReferenceAsset Clip(SkeletonDataAsset data, string name)
            {
                // The clip only names an animation in the given skeleton data. Hero and ally
                // prefabs build their attack and idle references this way.
                var clip = new AnimationReferenceAsset();
                clip.skeletonDataAsset = data;
                clip.animationName = name;
                return clip;
            }

            private static GameObject BulletPrefab()
            {
                // An arrow with the Bullet tag and a trigger circle of radius 0.2. The win test
                // finds its BulletPlayerNormal components in the Bullet pool.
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
                // Each effect prefab carries an AutoDestroy component.
                go.AddComponent<AutoDestroy>();
                return go.transform;
            }

            private static GameObject TextDamagePrefab()
            {
                // The damage number's text is a TextMeshProUGUI child, set into TextDamage's
                // _txtNumber field.
                GameObject go = Engine.NewPrefab("TextDamage");
                var text = Child<TextMeshProUGUI>(go.transform, "Number");
                Set(go.AddComponent<TextDamage>(), "_txtNumber", text);
                return go;
            }

            private static GameObject WinPopupPrefab()
            {
                GameObject go = Engine.NewPrefab("PopupWin");
                // Three stars, each with an Animator, and three star particles. These are listed
                // into PopupWinController along with the coin and gem reward items.
                var stars = new GameObject[3];
                var particles = new GameObject[3];
                for (int i = 0; i < 3; i++)
                {
                    stars[i] = Child(go.transform, "Star" + i);
                    particles[i] = Child(go.transform, "StarParticle" + i);
                }
                var reward = Child(go.transform, "Reward");
                var buttons = Child(go.transform, "Buttons");
                var x2 = Child(go.transform, "X2Coins");
                ItemEndGameRewardUI coins = EndGameReward(reward.transform, "Coins"), gems = EndGameReward(reward.transform, "Gems");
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
                // The lose popup carries only the coin and gem reward items and the double-coins
                // button, with no stars.
                GameObject go = Engine.NewPrefab("PopupLose");
                var x2 = Child(go.transform, "X2Coins");
                ItemEndGameRewardUI coins = EndGameReward(go.transform, "Coins"), gems = EndGameReward(go.transform, "Gems");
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
            // RunUntil reports whether the condition held within maxFrames. On false the assertion
            // fails and its message lists every error the engine logged.
            Assert.True(Engine.RunUntil(condition, maxFrames), "not reached; errors:\n" + string.Join("\n", Engine.Errors));
        }
    }
}
