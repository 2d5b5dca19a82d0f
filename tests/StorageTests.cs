/*
 * Tests the save database and the managers built over it. They cover a player saved through
 * PlayerManager and read back after the singletons are dropped, and a 500-gem refund for an old
 * save granted once across two reloads. They also cover DecreaseMoney clamping at zero while
 * counting the full amounts for quests, daily kill counts restarting at the daily reset, and stars
 * summed per zone and in total after a reload.
 */
using solrezo.DataManager;
using Solrezo.DK.UI;
using UnityEngine;
using UnityStandIn;
using Xunit;
using static solrezo.model.QuestModel;

namespace Game.Tests
{
    /// <summary>The save database and the managers over it.</summary>
    public class StorageTests
    {
        [Fact]
        public void PlayerSavedThroughPlayerManagerIsReadBackAfterARestart()
        {
            var game = TestWorld.LoadGame();
            game.playerData._playerdata.money = 4321;
            game.playerData._playerdata.Tutorial = 9;
            PlayerManager.GetInstance().SavePlayerData();
            Engine.Frame(); // saves are queued on the main thread

            // Dropping the singletons forces the next read to come from the save database.
            TestWorld.ResetSingletons();
            var player = PlayerManager.GetInstance().GetSavePlayerDataModel();

            Assert.Equal(4321, player.money);
            Assert.Equal(9, player.Tutorial);
        }

        [Fact]
        public void OneOffGemRefundForAnOldSaveIsGrantedOnlyOnce()
        {
            var game = TestWorld.LoadGame();
            // An old save: a hero evolved twice, before the refund (fixBug 0) existed.
            PlayerManager.GetInstance().ds._connection.Insert(new MainHeroesDBModel { charID = 1, level = 1, evolutionLevel = 2 });
            game.playerData._playerdata.Tutorial = 9;
            game.playerData._playerdata.fixBug = 0;
            game.playerData._playerdata.diamond = 0;
            PlayerManager.GetInstance().SavePlayerData();
            Engine.Frame();

            TestWorld.ReloadGame();
            Engine.Frame();
            Assert.Equal(500, GameDataManager.GetInstance().playerData._playerdata.diamond);
            TestWorld.ReloadGame();
            Engine.Frame();
            // The second reload still shows 500, not 1000, so the refund is not granted again.
            Assert.Equal(500, GameDataManager.GetInstance().playerData._playerdata.diamond);
        }

        [Fact]
        public void SpendingIsClampedAtZeroAndCountedForQuests()
        {
            var player = TestWorld.LoadGame().playerData._playerdata;
            player.money = 10;

            // 10 − 30 clamps to 0, and spending 5 more stays at 0. The counters take the requested
            // amounts, 30 + 5 = 35, while the shop quest counts only the 30 spent in the Shop.
            player.DecreaseMoney(30, CurrencyDestination.Shop);
            player.DecreaseMoney(5, CurrencyDestination.Castle);

            Assert.Equal(0, player.money);
            Assert.Equal(35, PlayerPrefs.GetInt("totalCoinsUsed"));
            var quests = PlayerManager.GetInstance();
            Assert.Equal(35, quests.GetCurrentUsingQuest(solrezo.model.QuestSequenceType.Progression, UsingQuestTarget.Coin));
            Assert.Equal(30, quests.GetCurrentShopQuest(solrezo.model.QuestSequenceType.Progression, ShopQuestTarget.Coin, ShopQuestAction.Buy));
        }

        [Fact]
        public void DailyKillQuestCountsOnlyTheKillsSinceTheDailyReset()
        {
            TestWorld.LoadGame();
            var quests = PlayerManager.GetInstance();
            // 3 kills of enemy 5 before the reset and 1 after: the daily count is 1, while the
            // progression count keeps all 4.
            quests.SaveKillQuestData(new System.Collections.Generic.Dictionary<int, int> { { 5, 3 } });
            quests.ResetDailyQuest();
            Engine.Frame();
            quests.SaveKillQuestData(new System.Collections.Generic.Dictionary<int, int> { { 5, 1 } });

            Assert.Equal(1, quests.GetCurrentKillQuest(solrezo.model.QuestSequenceType.Daily, 5));
            Assert.Equal(4, quests.GetCurrentKillQuest(solrezo.model.QuestSequenceType.Progression, 5));
        }

        [Fact]
        public void StarsAreSummedPerZoneAndInTotal()
        {
            TestWorld.LoadGame();
            var stages = GameStageManager.GetInstance();
            var zone1Stage1 = stages.GetGameStage(1, 1);
            var zone1Stage2 = stages.GetGameStage(1, 2);
            var zone2Stage1 = stages.GetGameStage(2, 1);
            zone1Stage1.numbStar = 3;
            zone1Stage2.numbStar = 2;
            zone2Stage1.numbStar = 1;
            stages.SaveGameStage(zone1Stage1);
            stages.SaveGameStage(zone1Stage2);
            stages.SaveGameStage(zone2Stage1);

            // The reload proves the stars were saved: zone 1 has 3 + 2 = 5, zone 2 has 1, and the
            // total is 6.
            TestWorld.ReloadGame();
            stages = GameStageManager.GetInstance();

            Assert.Equal(5, stages.GetStarOnZone(1));
            Assert.Equal(1, stages.GetStarOnZone(2));
            Assert.Equal(6, stages.GetTotalStar());
        }
    }
}
