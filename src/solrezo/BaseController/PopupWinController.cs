/*
 * Runs the victory popup shown after a level is won. ShowPopupWin works out the star count from
 * the tutorial flag or the level mode, records the clear, and then starts three coroutines at
 * once. Their order comes from the shared curPopupStatus field: the star animation sets
 * showReward, the reward coroutine waits for that, grants the rewards and then sets showButton,
 * and the footer coroutine waits for showButton. Rewarded-video handlers are attached in Start and
 * removed in OnDestroy. A rewarded-video completion schedules ClaimX2Coins, which grants the
 * stored coin bonus a second time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using solrezo.DataManager;
using solrezo.model;
using solrezo.Items;
using Firebase.Analytics;
using DarkTonic.MasterAudio;
using solrezo.Character;

namespace solrezo.BaseController
{
    public class PopupWinController : MonoBehaviour
    {
        /// <summary>
        /// Stages of the reveal sequence. Coroutines poll curPopupStatus for these values to know
        /// when the previous stage has finished.
        /// </summary>
        enum PopupWinStatus { showPopup = 1, showStar = 2, showReward = 3, showButton = 4}

        /// <summary>
        /// Animated by index for each earned star, so it needs at least three entries because
        /// numbStar can reach 3. listStarParticle is matched to it by the same index.
        /// </summary>
        [SerializeField]
        GameObject[] listStar;
        [SerializeField]
        GameObject[] listStarParticle;
        [SerializeField]
        GameObject rewardObj;
        [SerializeField]
        GameObject buttonObj;

        /// <summary>
        /// Set in ShowPopupWin and read again in ShowPopupReward and the rewarded-video handler.
        /// </summary>
        EnemyWaveManager enemyWaveManager = null;

        /// <summary>
        /// Coin row. Its amount is written to whichever of lblNumb or lblNumbTMP is assigned, here
        /// and again in ClaimX2Coins.
        /// </summary>
        [SerializeField]
        ItemEndGameRewardUI itemCoins;
        [SerializeField]
        ItemEndGameRewardUI itemGems;
        /// <summary>
        /// Recipe slots are filled in list order. Recipes beyond the slot count are not shown, and
        /// slots left over are hidden.
        /// </summary>
        [SerializeField]
        ItemEndGameRewardUI[] listBonusRecipeUI;
        [SerializeField]
        ItemEndGameRewardUI[] listMaterialsItemUI;

        [SerializeField]
        HeroSupportDetailUI _heroUnlock;
        /// <summary>
        /// Made interactable only if the internet check passes when the rewards appear, and
        /// disabled again once the doubled coins are claimed.
        /// </summary>
        [SerializeField]
        GameObject btnX2Coins;
        [SerializeField]
        TextMeshProUGUI lblRank;
        [SerializeField]
        TextMeshProUGUI lblUnlockMode;
        [SerializeField]
        GameObject btnUnlockMode;
        [SerializeField]
        GameObject timeplayObj;
        [SerializeField]
        TextMeshProUGUI lblTimePlay;

        [SerializeField]
        GameObject iconVip;

        /// <summary>
        /// Ranges from 1 to 3. It keeps the default of 1 when the level mode matches none of the
        /// switch cases.
        /// </summary>
        int numbStar = 1;
        PopupWinController.PopupWinStatus curPopupStatus;
        LevelModel currentLevel;
        GameStageDBModel gameStageDBModel;
        bool istutorial = false;
        /// <summary>
        /// Keeps the final coin amount, after the VIP bonus, so ClaimX2Coins can grant exactly the
        /// same amount again.
        /// </summary>
        private int coinBonus;

        [SerializeField]
        private GameObject handTutorial;

        void Start()
        {
            // WaitForSeconds in the reveal coroutines runs on scaled time. A timeScale left at 0
            // from gameplay would stop the sequence for good, so it is reset here.
            Time.timeScale = 1;
            IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
            IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
            IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
            IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
            IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
            IronSourceEvents.onRewardedVideoAdClickedEvent += RewardedVideoAdClickedEvent;
        }
        /// <summary>
        /// IronSourceEvents are static events. Removing the same handlers stops them from firing on
        /// this popup after it is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            IronSourceEvents.onRewardedVideoAdOpenedEvent -= RewardedVideoAdOpenedEvent;
            IronSourceEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent -= RewardedVideoAvailabilityChangedEvent;
            IronSourceEvents.onRewardedVideoAdStartedEvent -= RewardedVideoAdStartedEvent;
            IronSourceEvents.onRewardedVideoAdEndedEvent -= RewardedVideoAdEndedEvent;
            IronSourceEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent -= RewardedVideoAdShowFailedEvent;
            IronSourceEvents.onRewardedVideoAdClickedEvent -= RewardedVideoAdClickedEvent;
        }

        /// <summary>
        /// Entry point for the popup. The rank label, unlock button and hand hint are hidden first,
        /// and ShowPopupReward shows them again later when they apply.
        /// </summary>
        public void ShowPopupWin()
        {
            if (handTutorial != null)
            {
                handTutorial.SetActive(false);
            }
            if (lblRank != null)
            {
                lblRank.gameObject.SetActive(false);
            }
            
            if (btnUnlockMode != null)
            {
                btnUnlockMode.SetActive(false);
            }
            // Setting this before the coroutines start means the reward and footer coroutines
            // begin by waiting.
            curPopupStatus = PopupWinStatus.showStar;

            istutorial = GamePlayController.GetInstance().isTutorial;
            enemyWaveManager = EnemyWaveManager.Instance;
            if (lblTimePlay != null)
            {
                // The cast truncates the play time, so 42.9 seconds is shown as "42 s".
                lblTimePlay.text = ((int)GamePlayController.GetInstance().GetTimePlay()) + " s";
            }
            if (lblRank != null)
            {
                // The rank text is worked out from the current level, the play time and the
                // castle's remaining blood percentage.
                lblRank.text = TopUserManager.GetInstance().CheckTopOnWin(EnemyWaveManager.Instance.GetCurrentLevel(), GamePlayController.GetInstance().GetTimePlay(), CastleIngameController.GetInstance().GetBloodPecent());
            }
            if (istutorial)
            {
                // The tutorial always awards three stars. The main hero is reset to level 1 with
                // its first three skills at level 1, so skillList must have at least three
                // entries.
                numbStar = 3;
                CharacterModel _hero = GameDataManager.GetInstance().GetMainHero();
                PlayerDataModel _myplayer = GameDataManager.GetInstance().playerData._playerdata;
                if (_hero != null)
                {
                    _hero.equip = false;
                    _hero.level = 1;
                    _hero.evolutionLevel = 1;
                    _hero.skillList[0].level = 1;
                    _hero.skillList[1].level = 1;
                    _hero.skillList[2].level = 1;
                }
                FirebaseAnalytics.LogEvent("finish_tutorial_scene");
                GameItemManager.GetInstance().UnlockMainHero(1);
                // The unlocked hero takes over from the tutorial's hero 3, which the player does not own.
                _myplayer.mainHero = 1;
                // The tutorial clear grants 100 diamonds, marks tutorial step 1 and saves both the
                // player data and the ReadyTutorial preference.
                _myplayer.IncreaseDiamond(100, Solrezo.DK.UI.CurrencyDestination.Others);
                _myplayer.Tutorial = 1;
                PlayerManager.GetInstance().SavePlayerData();
                PlayerPrefs.SetInt("ReadyTutorial", 1);
                PlayerPrefs.Save();
            }
            else {
                currentLevel = enemyWaveManager.GetCurrentLevel();

                // The stage record loaded here is the same object that ShowPopupReward and
                // PlayNewMode read later, so both depend on this non-tutorial branch having run.
                gameStageDBModel = GameStageManager.GetInstance().GetGameStage(currentLevel.zoneId, currentLevel.id);
                // Counts plays of this stage. NextStageAction compares the next stage's count
                // against the level's dailyPlay limit.
                gameStageDBModel.dailyPlay++;
                // Only the flag for the mode just cleared is set to 1. Flags set by earlier clears
                // stay as they are, and later code reads the highest flag that is set.
                switch (currentLevel.leveMode)
                {
                    case LevelMode.Easy:
                        numbStar = 1;
                        gameStageDBModel.easyMode = 1;
                        break;
                    case LevelMode.Normal:
                        numbStar = 2;
                        gameStageDBModel.normalMode = 1;
                        PlayerPrefs.SetInt("player_happy", 1);
                        break;
                    case LevelMode.Hard:
                        numbStar = 3;
                        gameStageDBModel.hardMode = 1;
                        PlayerPrefs.SetInt("player_happy", 1);
                        break;
                }
                PlayerManager.GetInstance().SaveCompleteStage(currentLevel.id);
                TopUserManager.GetInstance().CheckTopLevel(currentLevel.id, currentLevel.zoneId);
            }
            // All three coroutines start in the same frame. The reveal order comes from polling
            // curPopupStatus, not from the order of these calls. Hiding rewardObj and buttonObj
            // right afterwards is still in time, because each coroutine yields before it touches
            // them.
            StartCoroutine(ShowStarEndGame(numbStar));
            StartCoroutine(ShowPopupReward());
            StartCoroutine(ShowButtonFooter());
            rewardObj.SetActive(false);
            buttonObj.SetActive(false);
            PlaylistController playlistController = (PlaylistController)PlaylistController.InstanceByName("PlaylistController", true);
            // The background playlist is turned down to 0.4 so the win sound stands out.
            playlistController.PlaylistVolume = 0.4f;
            SoundManager.GetInstance().PlaySound(SoundManager.YouWin, 1f);
        }
        /// <summary>
        /// Editor context-menu entry that plays the three-star animation on its own.
        /// </summary>
        [ContextMenu("ShowStarExample")]
        void ShowStarExample()
        {
            StartCoroutine(ShowStarEndGame(3));
        }

        /// <summary>
        /// Total time is 0.6 + 0.5 × stars + 0.6 seconds. With 3 stars the rewards appear after 2.7
        /// seconds.
        /// </summary>
        IEnumerator ShowStarEndGame(int _numbStar)
        {
            yield return new WaitForSeconds(.6f);
            for (int i = 0; i < _numbStar; i++)
            {
                listStar[i].GetComponent<Animator>().Play("ShowStarEndGame");
                listStarParticle[i].SetActive(true);
                SoundManager.GetInstance().PlaySound("star_explore", 1f);
                yield return new WaitForSeconds(0.5f);
            }
            yield return new WaitForSeconds(.6f);
            curPopupStatus = PopupWinStatus.showReward;
        }



        IEnumerator ShowPopupReward()
        {
            // Checks once per frame until the star animation sets showReward.
            while (curPopupStatus != PopupWinStatus.showReward)
            {
                yield return new WaitForEndOfFrame();
            }
            enemyWaveManager = EnemyWaveManager.Instance;

            rewardObj.SetActive(true);
            bool canClaimAllies = false;
            PlayerDataModel _myplayer= GameDataManager.GetInstance().playerData._playerdata;
            
            if (iconVip != null)
            {
                iconVip.SetActive(_myplayer.vipLevel > 1);
            }
            if (!istutorial)
            {
                // The coins are the level's bonus for the star count plus the money collected in
                // the match. VIP above 1 adds a truncated 50%: for example, 150 + 35 = 185 becomes
                // 185 + 92 = 277.
                coinBonus = currentLevel.GetBonusCoins(numbStar) + enemyWaveManager.curMoney;
                
                if (_myplayer.vipLevel > 1)
                {
                    coinBonus += (int)(coinBonus * 0.5f);
                }
                var _moneyBonus = coinBonus;
                int _gemBonus = 0;
                // This is checked before numbStar is saved below. Only a stage that had zero stars
                // before this win, meaning a first clear, qualifies for the ally unlock.
                if (gameStageDBModel.numbStar == 0)
                {
                    canClaimAllies = true;
                }
                
                // Gems are given only when the stage's best star count improves. If the best was 1
                // and this win gives 3, GetBonusGem(3) is paid and 3 is stored. Replaying for 3
                // stars again pays 0 gems.
                if (numbStar > gameStageDBModel.numbStar)
                {
                    _gemBonus = currentLevel.GetBonusGem(numbStar);
                    gameStageDBModel.numbStar = numbStar;
                    GameStageManager.GetInstance().SaveGameStage(gameStageDBModel);
                    TopUserManager.GetInstance().CheckTopStar();
                }
                else
                {
                    _gemBonus = 0;
                }

                // The coin row is hidden when the amount is zero. The gem row below follows the
                // same rule.
                itemCoins.gameObject.SetActive(_moneyBonus > 0);
                
                if (itemCoins.lblNumb != null) {
                    itemCoins.lblNumb.text = MPHelper.FormatGameMoney(_moneyBonus);
                }
                if (itemCoins.lblNumbTMP != null) {
                    itemCoins.lblNumbTMP.text = MPHelper.FormatGameMoney(_moneyBonus);
                }

                itemGems.gameObject.SetActive(_gemBonus > 0);
                if (itemGems.lblNumb != null) {
                    itemGems.lblNumb.text = MPHelper.FormatGameMoney(_gemBonus);
                }
                if (itemGems.lblNumbTMP != null) {
                    itemGems.lblNumbTMP.text = MPHelper.FormatGameMoney(_gemBonus);
                }

                _myplayer.IncreaseMoney(_moneyBonus, Solrezo.DK.UI.CurrencyDestination.UpgradingHero);
                
                _myplayer.IncreaseDiamond(_gemBonus, Solrezo.DK.UI.CurrencyDestination.UpgradingHero);
                
                
                // The stage advances only forward and only while the player's zone is not past the
                // stage's zone. If the player is on zone 1 stage 5 and clears zone 2 stage 1, this
                // check fails, and the zone branch then sets zone 2 with stageID 0.
                if (_myplayer.stageID < gameStageDBModel.stageID && _myplayer.zoneID <= gameStageDBModel.zoneID)
                    _myplayer.stageID = gameStageDBModel.stageID;
                
                if (_myplayer.zoneID < gameStageDBModel.zoneID)
                {
                    _myplayer.zoneID = gameStageDBModel.zoneID;
                    _myplayer.stageID = 0;
                }

                // Saves the currency and progress changes before the item rewards are handed out.
                PlayerManager.GetInstance().SavePlayerData();

                //bonus recipe
                List<BonusRecipe> recipes = currentLevel.GetBonusRecipe();
                // ClaimRecipe is called on each shown slot, and the slot is then made visible.
                for (int i = 0; i < recipes.Count; i++)
                {
                    BonusRecipe item = recipes[i];
                    if (i < listBonusRecipeUI.Length)
                    {
                        listBonusRecipeUI[i].ClaimRecipe(item);
                        listBonusRecipeUI[i].gameObject.SetActive(true);
                    }
                }
                for (int i = recipes.Count; i < listBonusRecipeUI.Length; i++)
                {
                    listBonusRecipeUI[i].gameObject.SetActive(false);
                }
                
                //limit claim itemmaterials
                List<BonusMaterial> listMaterials = currentLevel.GetListBonusMaterial();
                // Material rewards follow the same slot rules as the recipes: extra materials are
                // not shown and spare slots are hidden.
                for (int i = 0; i < listMaterials.Count; i++)
                {
                    if (i < listMaterialsItemUI.Length)
                    {
                        listMaterialsItemUI[i].gameObject.SetActive(true);
                        listMaterialsItemUI[i].ClaimItem(listMaterials[i]);
                    }
                }
                for (int i = listMaterials.Count; i < listMaterialsItemUI.Length; i++)
                {
                    listMaterialsItemUI[i].gameObject.SetActive(false);
                }
                listMaterials = null;


            }
            
            // The doubling button depends on a connection at the moment the rewards are shown. It
            // is not checked again later.
            if (MPHelper.checkInternetAvail())
                btnX2Coins.GetComponent<Button>().interactable = true;
            else btnX2Coins.GetComponent<Button>().interactable = false;

            // Two pauses of 0.3 seconds each separate the reward rows, the rank label and the
            // footer buttons.
            yield return new WaitForSeconds(0.3f);

            if (lblRank != null)
            {
                lblRank.gameObject.SetActive(true);
            }
            
            yield return new WaitForSeconds(.3f);

            // Setting this releases ShowButtonFooter, which is still waiting.
            curPopupStatus = PopupWinStatus.showButton;
            buttonObj.SetActive(true);
            if (currentLevel != null )
            if ((currentLevel.unlockAlliesID > 0) && canClaimAllies)
            {
                _heroUnlock = GamePopupInGameController.GetInstance().ShowPopupUnlockHero().GetComponent<HeroSupportDetailUI>();
                _heroUnlock.SetHeroData(GameDataManager.GetInstance().GetAlliesHeroWithID(currentLevel.unlockAlliesID));
                AllyHeroesDBModel _ally = new AllyHeroesDBModel();
                _ally.charID = currentLevel.unlockAlliesID;
                _ally.level = 1;
                _ally.items = "";
                _ally.skillLevel = "1";
                _ally.indexHero = GameDataManager.GetInstance().playerData.listSupportCharacter.GetNewHeroIndex();
                GameDataManager.GetInstance().playerData.listAllyHeroesDB[_ally.indexHero] = _ally;
                GameDataManager.GetInstance().playerData.AddNewAllies(_ally);
                PlayerManager.GetInstance().SaveAllyHeroes(_ally);
            }
            // The unlock button offers the mode after the highest one cleared. It stays hidden
            // once hard mode has been cleared.
            if (!istutorial)
            {
                if (gameStageDBModel.hardMode == 1)
                {
                    if (btnUnlockMode != null)
                    {
                        btnUnlockMode.SetActive(false);
                    }
                }
                else
                if (gameStageDBModel.normalMode == 1)
                {
                    if (btnUnlockMode != null)
                    {
                        btnUnlockMode.SetActive(true);
                        lblUnlockMode.text = "Unlock Hard Mode";
                    }
                }
                else if (gameStageDBModel.easyMode == 1)
                {
                    if (btnUnlockMode != null)
                    {
                        btnUnlockMode.SetActive(true);
                        lblUnlockMode.text = "Unlock Normal Mode";
                    }
                }

                LevelSaveModel lastLevel = GameDataManager.GetInstance().curLevelSelect;
                GameStageManager.GetInstance().GetNextLevel(lastLevel.id, lastLevel.zoneID);
                // Two analytics events are logged: one keyed by level id and zone, and one that
                // also includes the mode and the player's login day.
                FirebaseAnalytics.LogEvent("Win_Level_" + lastLevel.id + "_" + lastLevel.zoneID);
                FirebaseAnalytics.LogEvent("Win_Level_" + lastLevel.id + "_" + lastLevel.zoneID + "_" + currentLevel.leveMode + "_" + "d" + _myplayer.loginDay);

                // Zone 1 levels 1 to 5 raise the tutorial step to a minimum of 2, 3, 4, 6 or 7 and
                // never lower it. A player already past that step keeps the higher value.
                if (lastLevel.zoneID == 1 && lastLevel.id <= 5)
                {
                    if (lastLevel.id == 1)
                    {
                        if (_myplayer.Tutorial < 2)
                        {
                            _myplayer.Tutorial = 2;
                        }
                    }
                    else if (lastLevel.id == 2)
                    {
                        if (_myplayer.Tutorial < 3)
                        {
                            _myplayer.Tutorial = 3;
                        }
                    }
                    else if (lastLevel.id == 3)
                    {
                        if (_myplayer.Tutorial < 4)
                        {
                            _myplayer.Tutorial = 4;
                        }
                    }
                    else if (lastLevel.id == 4)
                    {
                        if (_myplayer.Tutorial < 6)
                        {
                            _myplayer.Tutorial = 6;
                        }
                    }
                    else if (lastLevel.id == 5)
                    {
                        if (_myplayer.Tutorial < 7)
                        {
                            _myplayer.Tutorial = 7;
                        }
                    }
                    // The hand hint is shown only when the step is exactly one of these values. It
                    // sets ReadyTutorial and hides the footer's second child and the unlock
                    // button, so a step such as 5 or 8 skips all of this.
                    if (_myplayer.Tutorial == 2 || _myplayer.Tutorial == 3
                        || _myplayer.Tutorial == 4 || _myplayer.Tutorial == 6 || _myplayer.Tutorial == 7)
                    {
                        PlayerPrefs.SetInt("ReadyTutorial", 1);
                        buttonObj.transform.GetChild(1).gameObject.SetActive(false);
                        if (btnUnlockMode != null)
                        {
                            btnUnlockMode.SetActive(false);
                        }
                        PlayerPrefs.Save();

                        if (handTutorial != null)
                        {
                            handTutorial.SetActive(true);
                            // The hand pulses between normal size and 1.15× every 0.3 seconds
                            // until it is hidden or destroyed.
                            LeanTween.scale(handTutorial, new Vector3(1.15f, 1.15f, 1.15f), 0.3f).setLoopPingPong();
                        }
                    }
                }


                // The bonus-pack offer is checked only when ShowAds returns false.
                if (!MainController.GetInstance().ShowAds())
                {
                    PackBonusManager.GetInstance().CheckShowBonusPackOnWin();
                }
            }
        }

        /// <summary>
        /// Waits each frame until ShowPopupReward reaches showButton, then shows the footer.
        /// </summary>
        IEnumerator ShowButtonFooter()
        {
            while (curPopupStatus != PopupWinStatus.showButton)
            {
                yield return new WaitForEndOfFrame();
            }
            buttonObj.SetActive(true);
        }

        public void ReplayAction()
        {
            // curLevelSelect is left unchanged, so reloading the gameplay scene replays the same
            // level.
            MainController.GetInstance().goToScecen("GamePlayScene", true);
        }

        /// <summary>
        /// Moves curLevelSelect to the next level and goes home when there is none. It sets that
        /// level's stored star count and launch mode from the highest cleared-mode flag, using the
        /// mapping in the branches below. If the stage's daily play count has reached the level's
        /// dailyPlay limit, it shows an alert and goes home instead of starting the level.
        /// </summary>
        public void NextStageAction()
        {
            LevelSaveModel lastLevel = GameDataManager.GetInstance().curLevelSelect;
            GameDataManager.GetInstance().curLevelSelect = GameStageManager.GetInstance().GetNextLevel(lastLevel.id, lastLevel.zoneID);
            if (GameDataManager.GetInstance().curLevelSelect != null)
            {
                LevelModel curLevel = MapManager.GetInstance().GetLevel(GameDataManager.GetInstance().curLevelSelect);
                GameStageDBModel gameStageDB = GameStageManager.GetInstance().GetGameStage(GameDataManager.GetInstance().curLevelSelect.zoneID, GameDataManager.GetInstance().curLevelSelect.id);
                if (gameStageDB.hardMode == 1)
                {
                    gameStageDB.numbStar = 3;
                    curLevel.leveMode = LevelMode.Hard;
                }
                else if (gameStageDB.normalMode == 1)
                {
                    gameStageDB.numbStar = 2;
                    curLevel.leveMode = LevelMode.Hard;
                }
                else if (gameStageDB.easyMode == 1)
                {
                    gameStageDB.numbStar = 1;
                    curLevel.leveMode = LevelMode.Normal;
                }
                else
                {
                    gameStageDB.numbStar = 0;
                    curLevel.leveMode = LevelMode.Easy;
                }
                if(gameStageDB.dailyPlay >= curLevel.dailyPlay)
                {
                    MainController.GetInstance().ShowAlert("", "Maximum daily play");
                    MainController.GetInstance().goToScecen("HomeScene", true);
                    return;
                }
                else
                MainController.GetInstance().goToScecen("GamePlayScene", true);
            }

            else MainController.GetInstance().goToScecen("HomeScene", true);
        }

        public void HomeAction()
        {
            MainController.GetInstance().goToScecen("HomeScene", true);
        }

        public void X2GoldAction()
        {
                // Nothing happens when no video is ready. The reward itself arrives later through
                // RewardedVideoAdRewardedEvent.
                if (IronSource.Agent.isRewardedVideoAvailable())
                {
                    IronSource.Agent.showRewardedVideo();
                }
        }

        /// <summary>
        /// Replays the current level one mode higher: Hard after a normal clear, Normal after an
        /// easy clear. It needs gameStageDBModel, which is set only in the non-tutorial branch of
        /// ShowPopupWin.
        /// </summary>
        public void PlayNewMode()
        {
            if (gameStageDBModel.normalMode == 1)
            {
                currentLevel.leveMode = LevelMode.Hard;
            }
            else if (gameStageDBModel.easyMode == 1)
            {
                currentLevel.leveMode = LevelMode.Normal;
            }
            MainController.GetInstance().goToScecen("GamePlayScene", true);
        }

        /// <summary>
        /// Grants coinBonus a second time, so the total earned is double, and the label shows
        /// coinBonus × 2 (277 becomes 554). The button is disabled so the same popup cannot claim
        /// twice.
        /// </summary>
        void ClaimX2Coins() {
            var _myplayer= GameDataManager.GetInstance().playerData._playerdata;
            btnX2Coins.GetComponent<Button>().interactable = false;
            Debug.Log("The ad was successfully shown.");
            // A running count of doubling claims is kept in PlayerPrefs and included in the
            // analytics event name.
            int _numbCoinX2Watched = PlayerPrefs.GetInt("x2CoinsOnWin", 0);
            _numbCoinX2Watched++;
            PlayerPrefs.SetInt("x2CoinsOnWin", _numbCoinX2Watched);
            PlayerPrefs.Save();
            
            FirebaseAnalytics.LogEvent("x2coins_total_" + _numbCoinX2Watched);
            
            _myplayer.IncreaseMoney(coinBonus, Solrezo.DK.UI.CurrencyDestination.UpgradingHero);
            if (itemCoins.lblNumb != null)
            {
                itemCoins.lblNumb.text = MPHelper.FormatGameMoney(coinBonus * 2);
            }
            if (itemCoins.lblNumbTMP != null)
            {
                itemCoins.lblNumbTMP.text = MPHelper.FormatGameMoney(coinBonus * 2);
            }

            PlayerManager.GetInstance().SavePlayerData();

            // Refreshes the player display, when one exists, so the new coin total shows.
            if (PlayerController.Instance != null) {
                PlayerController.Instance.UpdatePlayerData();
            }
        }

        /// <summary>
        /// An extra entry point that also claims the doubled coins. It is ignored while the popup
        /// is inactive, and the claim runs after a 0.5 second Invoke delay.
        /// </summary>
        public void RewardedVideoManagerVideoRewarded()
        {
            if (!(gameObject.activeInHierarchy))
                return;
            Invoke("ClaimX2Coins", .5f);
        }

        /************* Rewarded Video AdInfo API Delegates *************/
        void RewardedVideoAdOpenedEvent() {
        }
        /// <summary>
        /// These handlers do nothing. They exist so that every event attached in Start has a
        /// matching handler to remove in OnDestroy.
        /// </summary>
        void RewardedVideoAdClosedEvent() {
        }
        void RewardedVideoAvailabilityChangedEvent(bool available) {
        }
        void RewardedVideoAdStartedEvent() {
        }
        void RewardedVideoAdEndedEvent() {
        }
        /// <summary>
        /// The same guard and delay as RewardedVideoManagerVideoRewarded apply. It also logs
        /// analytics events, including the level id and zone when a current level is available.
        /// </summary>
        void RewardedVideoAdRewardedEvent (IronSourcePlacement placement) {
            if (!(gameObject.activeInHierarchy))
                return;
            Invoke("ClaimX2Coins", .5f);
            FirebaseAnalytics.LogEvent("Ads_rewarded");
            var _level = enemyWaveManager.GetCurrentLevel();
            if(_level != null)
            {
                FirebaseAnalytics.LogEvent("Ads_reward_win", "level", _level.id + "_" + _level.zoneId);
            }
        }
        void RewardedVideoAdShowFailedEvent (IronSourceError error) {
        }
        void RewardedVideoAdClickedEvent(IronSourcePlacement ssp) {
            // Logs the reward name of the clicked placement.
            Debug.Log("unity-script: I got RewardedVideoAdClickedEvent, name = " + ssp.getRewardName());
        }
    }
}
