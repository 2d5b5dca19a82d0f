/*
 * Level detail popup that shows a level's daily turns, stars, raid tickets, reward preview and
 * mode choice, and lets the player either start the level or raid it several times for rewards
 * without playing. SetLevelData must run first, since it loads the player, level and stage record
 * that the other methods read. A raid goes through RaidLevel, which checks and clamps the run
 * count, then StartRaidLevel, which rolls and merges each run's rewards, shows them, pays them
 * out, spends tickets, stamina and turns, saves and refreshes the view through UpdateData.
 */
using System.Collections;
using System.Collections.Generic;
using Solrezo.DK.UI;
using solrezo.DataManager;
using solrezo.Items;
using solrezo.model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.BaseController
{
    public class RaidLevelController : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text _txtLevel;

        [SerializeField]
        private Image[] _stars;

        [SerializeField]
        private Sprite _starOn;

        [SerializeField]
        private Sprite _starOff;

        [SerializeField]
        private Button btnRaidX1;
        [SerializeField]
        private Button btnRaidX10;

        [SerializeField]
        private TMP_Text _txtTicket;

        [SerializeField]
        private Button[] btnClose;

        [SerializeField]
        private Button _btnPlay;

        [SerializeField]
        private ItemEndGameRewardUI itemCoins;

        [SerializeField]
        private ItemEndGameRewardUI itemGems;

        [SerializeField]
        private ItemEndGameRewardUI[] listBonusRecipeUI;

        [SerializeField]
        private ItemEndGameRewardUI[] listMaterialsItemUI;

        [SerializeField]
        private GameObject raidPopupPrefabs;

        private GameObject raidPopup;
        private PopupRaid _raidPopup;

        [SerializeField]
        [Header("Select Level Mode")]
        private GameObject[] listLevelModeSelect;

        /// <summary>
        /// Set by RaidLevel before the payout and cleared at its end; OnEnable also resets it so a
        /// reopened popup starts unlocked.
        /// </summary>
        private bool _isInRaid;

        public bool IsInRaid
        {
            set
            {
                _isInRaid = value;
            }
            get
            {
                return _isInRaid;
            }
        }

        /// <summary>
        /// Per-raid merged rewards, one entry per recipe or material id; UpdateData clears them
        /// after each payout.
        /// </summary>
        private List<BonusRecipe> listRecipeRaid = new List<BonusRecipe>();
        private List<BonusMaterial> listItemsRaid = new List<BonusMaterial>();

        /// <summary>
        /// Stage record for this level (turns used, cleared modes, stars); it is changed here and
        /// written back through GameStageManager.
        /// </summary>
        private GameStageDBModel gameStageDBModel;
        private PlayerDataModel _myplayer;
        
        private LevelModel currentLevel;
        private LevelSaveModel curLevelModel;

        /// <summary>
        /// Run count after clamping in RaidLevel; StartRaidLevel uses it for both the reward rolls
        /// and the costs.
        /// </summary>
        private int numbRaid;
        private int counterRaid;

        /// <summary>
        /// Raid totals; StartRaidLevel adds into them, then UpdateData sets them back to zero.
        /// </summary>
        private int coinRaid;
        private int gemRaid;
        
        // Start is called before the first frame update
        void Start()
        {
            // Falls back to a child named BtnPlay when no button is assigned; if neither exists,
            // no click handler is attached.
            if (!_btnPlay)
            {
                _btnPlay = transform.Find("BtnPlay")?.GetComponent<Button>();
            }
            _btnPlay?.onClick.AddListener(OnButtonPlayClick);
        }

        void OnEnable()
        {
            IsInRaid = false;
        }
        
        public void SetLevelData(LevelModel _level, LevelSaveModel levelModel)
        {
            // The player data is cached here and read later by RaidLevel's guards and by the
            // ticket label.
            _myplayer = GameDataManager.GetInstance().playerData._playerdata;

            currentLevel = _level;
            curLevelModel = levelModel;
            
            // Stars come from the highest cleared mode flag (hard 3, normal 2, easy 1, none 0) and
            // overwrite numbStar on the shared stage record, which later saves store. The preset
            // level mode is the one the mode toggles then highlight.
            gameStageDBModel = GameStageManager.GetInstance().GetGameStage(_level.zoneId,_level.id);
            if (gameStageDBModel.hardMode == 1)
            {
                gameStageDBModel.numbStar = 3;
                currentLevel.leveMode = LevelMode.Hard;
            }
            else if(gameStageDBModel.normalMode == 1)
            {
                gameStageDBModel.numbStar = 2;
                currentLevel.leveMode = LevelMode.Hard;
            }
            else if(gameStageDBModel.easyMode == 1)
            {
                gameStageDBModel.numbStar = 1;
                currentLevel.leveMode = LevelMode.Normal;
            }
            else
            {
                gameStageDBModel.numbStar = 0;
                currentLevel.leveMode = LevelMode.Easy;
            }
            
            UpdateData();
        }

        private void UpdateData()
        {
            // Shows turns used over the daily cap, e.g. level 7 with 2 of 5 plays gives "Level 7 -
            // TURN 2/5", with the fraction tinted orange and shrunk.
            _txtLevel.text = string.Format("Level {0} - TURN <size=90%><color=#FFA800>{1}/{2}</color></size>", currentLevel.id, gameStageDBModel.dailyPlay, currentLevel.dailyPlay);
            // Lights the first numbStar star images; with 2 stars and 3 images, the last one stays
            // off.
            for (int i = 0; i < _stars.Length; i++)
            {
                if (i < gameStageDBModel.numbStar)
                {
                    _stars[i].sprite = _starOn;
                }
                else
                {
                    _stars[i].sprite = _starOff;
                }
            }

            // Raiding needs three stars, which SetLevelData only grants when the hard mode is
            // cleared.
            btnRaidX1.interactable = gameStageDBModel.numbStar >= 3;
            btnRaidX10.interactable = gameStageDBModel.numbStar >= 3;
            
            _txtTicket.text = _myplayer.raidTicket.ToString();

            // Resets the raid accumulators, which also empties the lists the last raid has just
            // claimed.
            coinRaid = 0;
            gemRaid = 0;
            listRecipeRaid.Clear();
            listItemsRaid.Clear();
            
            UpdateListReward();

            for (int i = 0; i < listLevelModeSelect.Length; i++)
            {
                // Highlights the toggle whose index equals the mode's integer value, the same
                // 0/1/2 indices that SelectGameMode uses.
                listLevelModeSelect[i].SetActive(i == (int)currentLevel.leveMode);
            }
        }

        void UpdateListReward()
        {
            // Coins are shown when the level can pay any; gems need both a positive rate and a
            // positive maximum.
            if (currentLevel.maxCoinRaid > 0)
            {
                itemCoins.gameObject.SetActive(true);
            }
            else
            {
                itemCoins.gameObject.SetActive(false);
            }

            if (currentLevel.gemRaidRate > 0 && currentLevel.maxGemRaid > 0)
            {
                itemGems.gameObject.SetActive(true);
            }
            else
            {
                itemGems.gameObject.SetActive(false);
            }

            // Fills one slot per configured bonus material and hides the spare slots; materials
            // beyond the slot count are not shown. The recipe loop below works the same way.
            for (int i = 0; i < listMaterialsItemUI.Length; i++)
            {
                if (i < currentLevel.listBonusMaterial.Count)
                {
                    listMaterialsItemUI[i].ShowItemBonusDetail(currentLevel.listBonusMaterial[i]);
                    listMaterialsItemUI[i].gameObject.SetActive(true);
                }
                else
                {
                    listMaterialsItemUI[i].gameObject.SetActive(false);
                }
            }

            for (int i = 0; i < listBonusRecipeUI.Length; i++)
            {
                if (i < currentLevel.listBonusRecipe.Count)
                {
                    listBonusRecipeUI[i].ShowRecipeDetail(currentLevel.listBonusRecipe[i]);
                    listBonusRecipeUI[i].gameObject.SetActive(true);
                }
                else
                {
                    listBonusRecipeUI[i].gameObject.SetActive(false);
                }
            }
        }

        public void RaidLevel(int _numbRaid)
        {

            // Ignores calls while a raid is still being processed.
            if (IsInRaid)
            {
                return;
            }
            numbRaid = _numbRaid;
            
            // A raid needs one stamina cost's worth of stamina, a free daily turn and one ticket;
            // each failed check shows its alert and leaves all state untouched.
            if (_myplayer.stamina < currentLevel.stamina)
            {
                MainController.GetInstance().ShowAlertNoCoins("", "Not enough stamina to play");
                return;
            }
            
            if (gameStageDBModel.dailyPlay >= currentLevel.dailyPlay)
            {
                MainController.GetInstance().ShowAlert("", "Maximum daily play");
                return;
            }

            if (_myplayer.raidTicket <= 0)
            {
                MainController.GetInstance().ShowAlertNoCoins("", "Not enough raid ticket to play");
                return;
            }
            IsInRaid = true;

            // Number of runs the current stamina can pay for, by integer division: 7 stamina at a
            // cost of 3 gives 2.
            int maxStamina = (_myplayer.stamina / currentLevel.stamina);

            // The requested count is cut to the lowest of remaining turns, stamina runs and
            // tickets. Example: asking for 10 with 3 of 5 turns used gives 2, stamina allowing 2
            // keeps it at 2, and 1 ticket cuts it to 1.
            if (numbRaid > currentLevel.dailyPlay - gameStageDBModel.dailyPlay)
            {
                numbRaid = currentLevel.dailyPlay - gameStageDBModel.dailyPlay;
            }

            if (numbRaid > maxStamina)
            {
                numbRaid = maxStamina;
            }

            if (numbRaid > _myplayer.raidTicket)
            {
                numbRaid = _myplayer.raidTicket;
            }

            counterRaid = numbRaid;

            // The coroutine has no yield before its end, so the whole raid runs inside this call.
            StartCoroutine(StartRaidLevel());
        }

        IEnumerator StartRaidLevel()
        {
            // These locals shadow the fields of the same name; the fields only receive the totals
            // after the loop.
            int coinRaid = 0;
            int gemRaid = 0;
            // Each run rolls its own coin, gem, recipe and material rewards; null entries are
            // skipped and repeats are merged by id.
            for (int i = 0; i < numbRaid; i++)
            {
                int _coinBonus = currentLevel.GetBonuRaidCoin();
                int _gemBonus = currentLevel.GetBonusRaidGem();
                coinRaid += _coinBonus;
                gemRaid += _gemBonus;
                
                List<BonusRecipe> listRecipeBonus = currentLevel.GetBonusRecipe();

                for (int j = 0; j < listRecipeBonus.Count; j++)
                {
                    BonusRecipe _recipeBonus = listRecipeBonus[j];
                    if (_recipeBonus == null)
                        continue;
                    
                    AddBonusRecipe(_recipeBonus);
                }

                List<BonusMaterial> listMaterialBonus = currentLevel.GetListBonusMaterial();
                for (int j = 0; j < listMaterialBonus.Count; j++)
                {
                    if (listMaterialBonus[j] == null)
                        continue;
                    
                    AddBonusMaterial(listMaterialBonus[j]);
                }
            }

            this.coinRaid += coinRaid;
            this.gemRaid += gemRaid;

            // The results popup is instantiated once, under this popup's parent with unit scale
            // and centred, and is reused by later raids.
            if (raidPopup == null)
            {
                raidPopup = Instantiate(raidPopupPrefabs, transform.parent);
                raidPopup.transform.localScale = new Vector3(1f, 1f, 1f);
                raidPopup.transform.localPosition = Vector3.zero;
                _raidPopup = raidPopup.GetComponent<PopupRaid>();
            }
            
            // Shown before the payout, with this raid's totals rather than the running fields.
            _raidPopup.Show(listRecipeRaid, listItemsRaid, coinRaid, gemRaid);

            PlayerDataModel _player = GameDataManager.GetInstance().playerData._playerdata;
            // Payout: currencies are added tagged as raid income, then one ticket, one stamina
            // cost and one daily turn are spent per run. Example: 2 runs at a cost of 5 take 2
            // tickets and 10 stamina.
            _player.IncreaseMoney(coinRaid, CurrencyDestination.Raid);
            _player.IncreaseDiamond(gemRaid, CurrencyDestination.Raid);
            _player.raidTicket = _player.raidTicket - numbRaid;
            _player.stamina = _player.stamina - (currentLevel.stamina * numbRaid);

            gameStageDBModel.dailyPlay += numbRaid;
            PlayerManager.GetInstance().SavePlayerData();
            PlayerManager.GetInstance().SavePlayerData();

            // Refreshes the player display only if a PlayerController instance exists.
            if (SingletonClass<PlayerController>.Instance != null)
            {
                SingletonClass<PlayerController>.Instance.UpdatePlayerData();
            }

            GameStageManager.GetInstance().SaveGameStage(gameStageDBModel);

            // Recipes and materials are granted only after the currencies and the stage record are
            // saved.
            for (int i = 0; i < listRecipeRaid.Count; i++)
            {
                ClaimRecipe(listRecipeRaid[i]);
            }
            for (int i = 0; i < listItemsRaid.Count; i++)
            {
                GameItemManager.GetInstance().ClaimItem(listItemsRaid[i]);
            }
            
            // Re-renders turns, stars, tickets and rewards, and clears the merged lists and
            // totals.
            UpdateData();

            // Unlocks raiding again once all the bookkeeping is done.
            IsInRaid = false;
            yield break;
        }

        /// <summary>
        /// Adds numbRecipe copies to the player's craft record for this recipe, creating the record
        /// with a count of zero when missing. It then copies the new count onto the craft model,
        /// saves that record and sets the recipe-change flag for notifications.
        /// </summary>
        private void ClaimRecipe(BonusRecipe _recipeBonus)
        {
            CraftModel _craftModel = CraftManager.GetInstance().GetCraftModelByID(_recipeBonus.recipeID);
            CraftDBModel _craftDB = GameDataManager.GetInstance().playerData.GetCraftDBModel(_craftModel.craftId);

            if (_craftDB == null)
            {
                _craftDB = new CraftDBModel();
                _craftDB.craftID = _craftModel.craftId;
                _craftDB.id = _craftModel.craftId;
                _craftDB.craftNumb = 0;
                GameDataManager.GetInstance().playerData.listCraftModel.Add(_craftDB);
            }

            _craftDB.craftNumb += _recipeBonus.numbRecipe;
            _craftModel.numbCraft = _craftDB.craftNumb;

            PlayerManager.GetInstance().SaveCraft(_craftDB);

            GameNotifiManager.GetInstance().changeItemRecipe = true;
        }

        /// <summary>
        /// Merges by recipeID: the first object for an id is kept in the list and later matches add
        /// their numbRecipe to it, so that object's count grows.
        /// </summary>
        private void AddBonusRecipe(BonusRecipe _bonusRecipe)
        {
            for (int i = 0; i < listRecipeRaid.Count; i++)
            {
                if (listRecipeRaid[i].recipeID == _bonusRecipe.recipeID)
                {
                    listRecipeRaid[i].numbRecipe += _bonusRecipe.numbRecipe;
                    return;
                }
            }
            listRecipeRaid.Add(_bonusRecipe);
        }

        private void Claim()
        {
            
        }

        /// <summary>
        /// Same merge as AddBonusRecipe, keyed by materialId and summing numbMaterial.
        /// </summary>
        private void AddBonusMaterial(BonusMaterial _bonusMaterial)
        {
            GameDataManager.GetInstance().GetItemWithId(_bonusMaterial.materialId);

            for (int i = 0; i < listItemsRaid.Count; i++)
            {
                if (listItemsRaid[i].materialId == _bonusMaterial.materialId)
                {
                    listItemsRaid[i].numbMaterial += _bonusMaterial.numbMaterial;
                    return;
                }
            }
            
            listItemsRaid.Add(_bonusMaterial);
        }
        
        /// <summary>
        /// Starting a normal play repeats the stamina and daily-turn checks but needs no ticket. It
        /// spends one stamina cost up front, hands the chosen level and save model to
        /// GameDataManager for the gameplay scene, then saves player and stage data.
        /// </summary>
        void OnButtonPlayClick()
        {
            PlayerDataModel _myplayer = GameDataManager.GetInstance().playerData._playerdata;
            if (_myplayer.stamina < currentLevel.stamina)
            {
                MainController.GetInstance().ShowAlertNoCoins("", "Not enough stamina to play");
                return;
            }
            else if (gameStageDBModel.dailyPlay >= currentLevel.dailyPlay)
            {
                MainController.GetInstance().ShowAlert("", "Maximum daily play");
                return;
            }
            else
            {
                _myplayer.stamina -= currentLevel.stamina;
                GameDataManager.GetInstance().curLevelSelect = curLevelModel;
                GameDataManager.GetInstance().levelSelect = currentLevel;
                MainController.GetInstance().goToScecen("GamePlayScene", true);
                PlayerManager.GetInstance().SavePlayerData();
                GameStageManager.GetInstance().SaveGameStage(gameStageDBModel);
            }
        }

        /// <summary>
        /// Easy (0) is always allowed, Normal (1) needs the easy mode cleared and Hard (2) needs
        /// the normal mode cleared. A locked choice shows an alert and returns before the highlight
        /// changes. Any other value leaves the mode unchanged but still moves the highlight to that
        /// index.
        /// </summary>
        public void SelectGameMode(int gameMode)
        {
            switch (gameMode)
            {
                case 0:
                    currentLevel.leveMode = LevelMode.Easy;
                    break;
                case 1:
                    if (gameStageDBModel.easyMode == 0)
                    {
                        MainController.GetInstance().ShowAlert("", "Need pass easy mode");
                        return;
                    }
                    currentLevel.leveMode = LevelMode.Normal;
                    break;
                case 2:
                    if (gameStageDBModel.normalMode == 0)
                    {
                        MainController.GetInstance().ShowAlert("", "Need pass normal mode");
                        return;
                    }
                    currentLevel.leveMode = LevelMode.Hard;
                    break;
            }
            
            for (int i = 0; i < listLevelModeSelect.Length; i++)
            {
                listLevelModeSelect[i].SetActive(i == gameMode);
            }

        }
        
        /// <summary>
        /// Closing goes through the shared GamePopupController rather than this object.
        /// </summary>
        public void ClosePopup()
        {
            GamePopupController.GetInstance().ClosePopup();
        }
    }
}
