/*
 * Tests the in-app gem purchase, the rewarded-video doubling of the offline-coin claim, and the
 * on-disk cache used before a cloud push. Each test starts from TestWorld.LoadGame, so it gets a
 * fresh engine, save folder and singletons. Purchases go from MoneyController.BuyITem through
 * IAPMoneyController to the test store. Results are read from the player's currency, PlayerPrefs
 * keys, the IAP events and Engine.Logs. The offline tests build the claim popup through
 * OpenOfflineClaim with 100 stored minutes, then call X2CoinAction with or without a ready
 * rewarded ad. Every test ends by checking that the engine recorded no exception.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json.Linq;
using solrezo;
using solrezo.BaseController;
using solrezo.ui;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using static Game.Tests.Scene;

namespace Game.Tests
{
    /// <summary>The shop (IAP), the rewarded video of the offline-coins claim, and the cloud backup cache.</summary>
    public class ShopTests
    {
        /// <summary>
        /// The product expected in slot 0 of the money popup, and the product the store is told to
        /// pay for in the receipt test.
        /// </summary>
        private const string GemPack = "com.game.gem1";

        // ---- buying gems ------------------------------------------------------------------

        [Fact]
        public void BuyGemPack_StoreAnswersUnpaid_GivesNothing()
        {
            // OpenShop leaves the money popup open with both controllers attached, so BuyITem can
            // reach the store.
            var shop = OpenShop();
            var player = Player;
            // These values are taken before buying, so equality afterwards shows that nothing was
            // granted.
            int diamond = player.diamond, money = player.money;
            var failures = new List<string>();
            // No SucceedNextPurchase is queued in this test, so the purchase is declined and the
            // handler collects the message the failure event carries.
            shop.Iap.OnIapFail += msg => failures.Add(msg);

            shop.Money.BuyITem(0);
            // Store callbacks arrive over simulated time; one second is enough for the purchase to
            // settle.
            Engine.RunSeconds(1);

            // Confirms that index 0 really is the gem pack, so the failure belongs to that
            // product.
            Assert.Equal(GemPack, shop.Money.listITemIap[0].ProductID);
            Assert.Equal(new[] { "Giao dịch bị huỷ." }, failures);
            Assert.Equal(diamond, player.diamond);
            Assert.Equal(money, player.money);
            // FirstPurchase keeps its default of 0, so a failed purchase does not mark the first
            // purchase as done.
            Assert.Equal(0, PlayerPrefs.GetInt("FirstPurchase", 0));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void BuyGemPack_PaidButReceiptFailsValidation_GrantsNothing()
        {
            var shop = OpenShop();
            var player = Player;
            int diamond = player.diamond;
            int successes = 0;
            shop.Iap.OnIapSuccess += t => successes++;

            // A well-formed Google Play receipt for this app, signed with a key that is not the game's licence key.
            string json = new JObject
            {
                ["orderId"] = "GPA.0001", ["packageName"] = Application.identifier, ["productId"] = GemPack,
                ["purchaseTime"] = 1700000000000L, ["purchaseState"] = 0
            }.ToString(Newtonsoft.Json.Formatting.None);
            // A key made here, not the app's, signs the exact UTF-8 bytes of json with SHA1 and
            // PKCS#1 padding. The signature is well formed, but it cannot verify against the
            // game's key.
            string signature;
            using (var rsa = System.Security.Cryptography.RSA.Create(2048))
            {
                signature = Convert.ToBase64String(rsa.SignData(System.Text.Encoding.UTF8.GetBytes(json),
                    System.Security.Cryptography.HashAlgorithmName.SHA1, System.Security.Cryptography.RSASignaturePadding.Pkcs1));
            }
            // Queues a paid answer carrying this receipt; the next purchase of GemPack consumes
            // it.
            StoreStandIn.TestStore.SucceedNextPurchase(GemPack, StoreStandIn.TestStore.GooglePlayReceipt(json, signature));

            shop.Money.BuyITem(0);
            Engine.RunSeconds(1);

            // The log line shows that the receipt was rejected. No success event fires, and
            // neither diamonds nor the numbInApp counter change.
            Assert.Contains("[Log] Invalid receipt, not unlocking content", Engine.Logs);
            Assert.Equal(0, successes);
            Assert.Equal(diamond, player.diamond);
            Assert.Equal(0, PlayerPrefs.GetInt("numbInApp", 0));
            Assert.Empty(Engine.Exceptions);
        }

        // ---- offline coins, doubled by a rewarded video --------------------------------------

        [Fact]
        public void OfflineCoins_RewardedVideoReady_DoublesTheClaim()
        {
            // The returned popup already shows 3,700 coins for the 100 stored minutes.
            var claim = OpenOfflineClaim(out var player);
            int money = player.money;

            // Without a ready ad, X2CoinAction pays nothing, as the third offline test shows.
            AdsStandIn.TestAds.MakeRewardedReady();
            claim.X2CoinAction();
            Engine.RunSeconds(1);

            // Zone 2, stage 1: 75 coins a minute, halved to 37; 100 minutes away, doubled by the video.
            Assert.Equal(money + 2 * 37 * 100, player.money);
            // SavedPlayer reads the save back, so the doubled amount (2 × 3,700 = 7,400) was
            // persisted and not only held in memory. The minutes are then cleared to 0 and the
            // popup is hidden.
            Assert.Equal(money + 2 * 37 * 100, SavedPlayer().money);
            Assert.Equal(0, PlayerPrefs.GetInt("OflineMinutes", -1));
            Assert.False(claim.gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void OfflineCoins_ClosedAndOpenedAgain_RewardedVideoStillDoublesTheClaim()
        {
            var claim = OpenOfflineClaim(out var player);
            int money = player.money;
            // The popup is hidden through its controller and reopened through the manager. The
            // test keeps using the first claim reference, so the reward must still reach it after
            // the hide and show.
            claim.GetComponent<PopupController>().ClosePopup();
            SingletonClass<OfflineCoinManager>.Instance.ClaimCoinOffline(); // the panel's claim button again
            // One frame lets the reopened popup activate before the ad is made ready.
            Engine.Frame();

            AdsStandIn.TestAds.MakeRewardedReady();
            claim.X2CoinAction();
            Engine.RunSeconds(1);

            Assert.Equal(money + 2 * 37 * 100, player.money);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void OfflineCoins_NoReward_WithoutReadyVideo_OrWhileTheClaimIsClosed()
        {
            var claim = OpenOfflineClaim(out var player);
            int money = player.money;

            // No ad ready: the button does nothing and the claim stays open.
            claim.X2CoinAction();
            // Two seconds give any pending callback time to arrive; money stays the same and the
            // popup stays open.
            Engine.RunSeconds(2);
            Assert.Equal(money, player.money);
            Assert.True(claim.gameObject.activeSelf);

            // A video watched for another screen while the claim is closed pays nothing here.
            claim.gameObject.SetActive(false);
            AdsStandIn.TestAds.MakeRewardedReady();
            // The ad is shown directly through the ad agent, not through the claim, so its reward
            // arrives while the claim is inactive.
            IronSource.Agent.showRewardedVideo();
            Engine.RunSeconds(2);
            Assert.Equal(money, player.money);
            // The 100 minutes stay stored, so the coins can still be claimed later.
            Assert.Equal(100, PlayerPrefs.GetInt("OflineMinutes", 0));
            Assert.Empty(Engine.Exceptions);
        }

        // ---- cloud backup cache ----------------------------------------------------------------

        [Fact]
        public void CloudBackup_CachesThePlayersData_AndReadsItBackNextSession()
        {
            TestWorld.LoadGame();
            Engine.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            var player = Player;

            // The frame lets the new component initialise before SaveItemCache is called.
            var cache = new GameObject("CacheSaveDataFirebase").AddComponent<CacheSaveDataFirebase>();
            Engine.Frame();
            // The save names the "players" table and keys the row by the player's id as a string.
            cache.SaveItemCache(player, new List<string> { "players" }, player.id.ToString());
            // The file is written on a worker thread; its continuation sets the state back to Idle.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => cache.stateHistory.Count >= 3, TimeSpan.FromSeconds(10)));
            // The state is back to Idle once at least three state changes are recorded. The cache
            // list file exists under persistentDataPath with the SAVED_CACHE_DATA name.
            Assert.Equal(CacheSaveDataFirebase.DataManagerState.Idle, cache.currentState);
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, CacheSaveDataFirebase.SAVED_CACHE_DATA)));

            // Next session: a fresh object loads the saved cache list and reads the cached row back from the save DB.
            UnityEngine.Object.Destroy(cache.gameObject);
            Engine.Frame();
            // Clearing the singletons means the next object can only learn of the cache from the
            // file on disk.
            TestWorld.ResetSingletons();
            var next = new GameObject("CacheSaveDataFirebase").AddComponent<CacheSaveDataFirebase>();
            Engine.Frame();
            // Logs are cleared here so the assertions see only what PushToServel writes.
            Engine.Logs.Clear();
            next.PushToServel();
            Engine.Frames(5);

            // One cached entry, its type resolved to PlayerDataModel, and one row read back from
            // the database.
            Assert.Contains("[Log] listDataCache :1", Engine.Logs);
            Assert.Contains("[Log] typeTemp : " + typeof(PlayerDataModel).FullName, Engine.Logs);
            Assert.Contains("[Log] itemsDBModel : 1", Engine.Logs);
            Assert.Empty(Engine.Exceptions);
        }

        // ---- scene pieces the tests build --------------------------------------------------------

        private sealed class Shop
        {
            /// <summary>
            /// Iap raises the purchase success and failure events; Money owns the popup's slots and
            /// starts purchases.
            /// </summary>
            public IAPMoneyController Iap;
            public MoneyController Money;
        }

        /// <summary>The Splash's MainController prefab (Canvas, IAPMoneyController, the add-money and shop popups),
        /// then MainController.ShowPopupMoney as the currency bar's add button does.</summary>
        private static Shop OpenShop()
        {
            TestWorld.LoadGame();
            var main = Main();
            var iap = main.gameObject.AddComponent<IAPMoneyController>();
            // Each controller gets two slots built by Slot, each with the Amount and Money labels.
            iap.listITemIap = new[] { Slot(main.transform), Slot(main.transform) };

            var popup = Child(main.transform, "PopupMoney");
            var money = popup.AddComponent<MoneyController>();
            popup.AddComponent<PopupController>();
            // lblX2Gem is assigned by name through Set, while lblCurCoins is assigned directly.
            Set(money, "lblX2Gem", Child(popup.transform, "X2Gem"));
            money.lblCurCoins = Child(popup.transform, "CurCoins").AddComponent<Text>();
            money.listITemIap = new[] { Slot(popup.transform), Slot(popup.transform) };
            // The popup starts inactive, so only ShowPopupMoney opens it, as the currency bar's
            // button would.
            popup.SetActive(false);
            main.popupMoney = popup;
            // One frame lets the new components start before the popup is shown.
            Engine.Frame();

            main.ShowPopupMoney();
            Engine.Frame();
            return new Shop { Iap = iap, Money = money };
        }

        /// <summary>HomeScene with offline minutes stored: the offline panel, the popup controller with the claim
        /// prefab, then the panel's claim button (OfflineCoinManager.ClaimCoinOffline).</summary>
        private static OfflineCoinsClaim OpenOfflineClaim(out PlayerDataModel player)
        {
            TestWorld.LoadGame();
            Engine.InternetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
            player = Player;
            player.Tutorial = 9;
            // Zone 2, stage 1 and 100 stored minutes give 37 coins a minute × 100 = 3,700, the
            // amount checked below.
            player.zoneID = 2;
            player.stageID = 1;
            PlayerPrefs.SetInt("OflineMinutes", 100);
            Main();

            // The prefab carries three TMP labels, the btnX2 button, a PopupController and the
            // claim component. The labels are wired to fields with the same names, in the same
            // order.
            var claimPrefab = Engine.NewPrefab("PopupOfflineCoins");
            var labels = new[] { "lblCoins", "lblTimes", "lblCurCoins" };
            var texts = new List<TMP_Text>();
            foreach (var name in labels)
                texts.Add(Child(claimPrefab.transform, name).AddComponent<TextMeshProUGUI>());
            var x2 = Child(claimPrefab.transform, "btnX2").AddComponent<Button>();
            claimPrefab.AddComponent<PopupController>();
            var claimTemplate = claimPrefab.AddComponent<OfflineCoinsClaim>();
            for (int i = 0; i < labels.Length; i++)
                Set(claimTemplate, labels[i], texts[i]);
            Set(claimTemplate, "btnX2", x2);
            // Kept inactive so that it acts only as the template the popup controller copies.
            claimPrefab.SetActive(false);

            var popups = Popups(null);
            // ClaimCoinOffline creates the claim from this prefab, so the instance appears under
            // popups, where it is looked up below.
            Set(popups, "popupOfflineCoinInfoPrefabs", claimPrefab);

            var panel = new GameObject("OfflineCoins");
            var offline = panel.AddComponent<OfflineCoinManager>();
            Set(offline, "lblCoins", Child(panel.transform, "lblCoins").AddComponent<TextMeshProUGUI>());
            Engine.Frame();

            offline.ClaimCoinOffline();
            Engine.Frame();
            var claim = popups.GetComponentInChildren<OfflineCoinsClaim>();
            Assert.NotNull(claim);
            // "3,700" with its thousands separator proves the rate and minutes before any
            // doubling.
            Assert.Equal("3,700", Get<TMP_Text>(claim, "lblCoins").text);
            return claim;
        }

        /// <summary>
        /// Builds one ItemIAP child holding the Amount and Money Text labels that the controllers
        /// fill.
        /// </summary>
        private static ItemIAPController Slot(Transform parent)
        {
            var slot = Child(parent, "ItemIAP").AddComponent<ItemIAPController>();
            slot.lblAmount = Child(slot.transform, "Amount").AddComponent<Text>();
            slot.lblMoney = Child(slot.transform, "Money").AddComponent<Text>();
            return slot;
        }
    }
}
