/*
 * Tests the Splash scene and its daily-login rules. A new save goes straight to TutorialScene with
 * the start button disabled. A save with Tutorial 1 enables start and waits for a press before
 * loading HomeScene. DailyLogin reloads the save, sets its last-play time, stamina and zone, then
 * calls the private CheckDailyLogin at a fixed time, so results never depend on the clock.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Host;
using solrezo.BaseController;
using solrezo.DataManager;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>The Splash scene loads the data and sends the player on; the daily-login rules it applies.</summary>
    public class StartTests
    {
        /// <summary>
        /// Finds the private instance method CheckDailyLogin.
        /// </summary>
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        private static bool SplashLoaded(Button start)
        {
            // At least one frame has run, and the button became usable or a scene load began. A
            // new player never gets the button enabled, so the scene history is the other signal.
            return Time.frameCount > 0 && (start.interactable || Engine.SceneHistory.Count > 0);
        }

        [Fact]
        public void NewPlayerGoesToTutorialAndReturningPlayerPressesStartToHome()
        {
            TestWorld.Start();
            Button start = SplashScene.Build(out _);
            Assert.True(Engine.RunUntil(() => SplashLoaded(start), 600));
            // A new player is sent on without the start button ever being enabled.
            Assert.False(start.interactable);
            Assert.True(Engine.RunUntil(() => Engine.LoadedSceneName == "TutorialScene", 300));
            Assert.Equal(new[] { "TutorialScene" }, Engine.SceneHistory);
            PlayerDataModel player = GameDataManager.GetInstance().playerData._playerdata;
            // The starting values of a new save: 1000 money, 100 diamonds, 100 stamina, tutorial
            // 0.
            Assert.Equal((1000, 100, 100, 0), (player.money, player.diamond, player.stamina, player.Tutorial));
            Assert.Empty(Engine.Exceptions);

            // What the tutorial battle's win does (PopupWinController): the first hero and step 1.
            GameItemManager.GetInstance().UnlockMainHero(1);
            player.Tutorial = 1;
            PlayerManager.GetInstance().SavePlayerData();
            Engine.Frames(2);

            // The game starts again on the same save.
            Engine.Reset("Splash");
            TestWorld.ResetSingletons();
            Engine.SetPaths(Path.Combine(AppContext.BaseDirectory, "data"), TestWorld.SaveDir);
            start = SplashScene.Build(out _);
            Assert.True(Engine.RunUntil(() => SplashLoaded(start), 600));
            // A returning player gets the button enabled, and no scene loads until it is clicked.
            Assert.True(start.interactable);
            Assert.Empty(Engine.SceneHistory);
            start.onClick.Invoke();
            Assert.True(Engine.RunUntil(() => Engine.LoadedSceneName == "HomeScene", 300));
            Assert.Equal(new[] { "HomeScene" }, Engine.SceneHistory);
            Assert.Equal(1, GameDataManager.GetInstance().playerData._playerdata.Tutorial);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>Loads the data and the new player's save, and runs SplashController.CheckDailyLogin at the given time.</summary>
        private static PlayerDataModel DailyLogin(string lastTimePlay, DateTime now, int stamina, int zoneID, Action<PlayerDataModel> before = null)
        {
            TestWorld.ReloadGame();
            PlayerDataModel player = GameDataManager.GetInstance().playerData._playerdata;
            // These fields are set before CheckDailyLogin reads them; before allows extra setup on
            // the same model.
            player.lastTimePlay = lastTimePlay;
            player.stamina = stamina;
            player.zoneID = zoneID;
            before?.Invoke(player);
            SplashController splash = new GameObject("SplashController").AddComponent<SplashController>();
            typeof(SplashController).GetMethod("CheckDailyLogin", Private).Invoke(splash, new object[] { now });
            Engine.Frames(2);
            // Returns the model read from the save, so the assertions check what was persisted.
            return PlayerManager.GetInstance().GetSavePlayerDataModel();
        }

        [Theory]
        [InlineData(23, 50, 3, 54)]    // 4 whole periods of 5 minutes
        [InlineData(4, 50, 3, 50)]     // under 5 minutes: nothing
        [InlineData(300, 50, 1, 100)]  // capped at 100 in zone 1
        [InlineData(23, 138, 3, 140)]  // capped at 100 + 2 * 20 in zone 3
        [InlineData(60, 150, 3, 150)]  // already above the cap: kept, not lowered
        public void SameDayReturnRegainsOneStaminaPerFiveMinutesUpToTheZoneCap(int minutesAway, int stamina, int zoneID, int expected)
        {
            TestWorld.Start();
            var now = new DateTime(2026, 12, 13, 18, 0, 0);
            // The time is written in the same invariant MM/dd/yyyy HH:mm:ss form that the saved
            // lastTimePlay is expected to have afterwards.
            PlayerDataModel saved = DailyLogin(now.AddMinutes(-minutesAway).ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture), now, stamina, zoneID,
                p => { p.coinLootBox = 2; });

            Assert.Equal(expected, saved.stamina);
            Assert.Equal(2, saved.coinLootBox);
            Assert.Equal("12/13/2026 18:00:00", saved.lastTimePlay);
            // The offline minutes are stored even when they earn no stamina, as in the 4-minute
            // case.
            Assert.Equal(minutesAway, PlayerPrefs.GetInt("OflineMinutes"));
        }

        [Theory]
        [InlineData("12/12/2026 23:50:00")]
        [InlineData("12/12/2026")]           // older saves hold the date alone
        public void NewDayResetsLootBoxesDailyQuestsAndStamina(string lastTimePlay)
        {
            TestWorld.Start();
            // 23:50 and 00:10 are only 20 minutes apart but fall on different dates, so the
            // new-day path runs; the date-only form must take the same path.
            PlayerDataModel saved = DailyLogin(lastTimePlay, new DateTime(2026, 12, 13, 0, 10, 0), 30, 2, p =>
            {
                p.coinLootBox = 0;
                p.gemLootBox = 0;
                PlayerManager.GetInstance().AddDailyQuestClaimList(1, 1);
                Assert.True(PlayerManager.GetInstance().CheckQuestClaimState(true, 1, 1));
                PlayerPrefs.SetInt("DailyGiftLogin", 0);
            });

            // Zone 2's cap is 100 + 20 = 120, so stamina goes from 30 to 120, along with 5 coin
            // and 1 gem loot boxes and an empty DailyQuest.
            Assert.Equal((5, 1, "", 120), (saved.coinLootBox, saved.gemLootBox, saved.DailyQuest, saved.stamina));
            Assert.False(PlayerManager.GetInstance().CheckQuestClaimState(true, 1, 1));
            Assert.Equal(1, PlayerPrefs.GetInt("DailyGiftLogin"));
        }
    }
}
