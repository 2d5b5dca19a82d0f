/*
 * Fills one stage entry of a level list from the static level data and the player's saved stage
 * record: label, stamina cost, raid tickets, coin, gem, recipe and material rewards, stars, and
 * whether the stage is unlocked. SetLevelData must run first because it caches the stage record
 * that ReloadData, UpdateRaidTicket and SelectLevel read. SelectLevel checks stamina and the daily
 * limit, deducts stamina, stores the chosen level in GameDataManager and requests the gameplay
 * scene, while ShowLevelDetail expands or collapses the cell with a size tween.
 */
using solrezo;
using solrezo.DataManager;
using solrezo.Items;
using solrezo.model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

public class LevelCell : MonoBehaviour
{
    public TextMeshProUGUI lblLevel;
    public LevelSaveModel _levelModel;
    [SerializeField] private GameObject titleObj;
    [SerializeField] private GameObject infoPlayObj;
    [SerializeField] private Animator animator;
    [SerializeField] Toggle[] listStar;
    [SerializeField] private Text lblDailyPlay;
    [SerializeField] private Text lblStamina;
    [SerializeField] private Text lblRaidTicket;
    [SerializeField] private Button btnRaidX1;
    [SerializeField] private Button btnRaidX10;
    [SerializeField] private GameObject lockObj;
    [SerializeField] private ItemEndGameRewardUI itemCoins;
    [SerializeField] private ItemEndGameRewardUI itemGems;
    [SerializeField]private ItemEndGameRewardUI[] listRecipeItemUI;
    [SerializeField]private ItemEndGameRewardUI[] listMaterialsItemUI;
    public LevelModel currentLevel;
    private GameStageDBModel gameStageDBModel;
    private bool isShow = false;

    public void SetLevelData(LevelModel _level,LevelSaveModel levelModel)
    {
        _levelModel = levelModel;
        currentLevel = _level;

        // A null level removes this cell and skips all setup.
        if (currentLevel == null)
        {
            Destroy(gameObject);
            return;
        }

        // Looked up by zone and stage id; this record supplies stars, daily plays and the ids used
        // for locking below.
        gameStageDBModel = GameStageManager.GetInstance().GetGameStage(currentLevel.zoneId, currentLevel.id);
        lblLevel.text = "Stage " + currentLevel.id;

        lblStamina.text = currentLevel.stamina.ToString();
        lblRaidTicket.text = MPHelper.FormatGameMoney(GameDataManager.GetInstance().playerData._playerdata.raidTicket);
        // Both amounts are requested with argument 3, and each reward item is shown only when its
        // amount is above zero.
        var coins = currentLevel.GetBonusCoins(3);
        var gems = currentLevel.GetBonusGem(3);
        itemCoins.gameObject.SetActive(coins > 0);
        if (itemCoins.lblNumb != null)
        {
            itemCoins.lblNumb.text = MPHelper.FormatGameMoney(coins);
        }

        if (itemCoins.lblNumbTMP != null)
        {
            itemCoins.lblNumbTMP.text = MPHelper.FormatGameMoney(coins);    
        }

        itemGems.gameObject.SetActive(gems > 0);
        if (itemGems.lblNumb != null)
        {
            itemGems.lblNumb.text = MPHelper.FormatGameMoney(gems);    
        }
        
        if (itemGems.lblNumbTMP != null)
        {
            itemGems.lblNumbTMP.text = MPHelper.FormatGameMoney(gems);    
        }

        BonusRecipe bonusRecipe = null; 
        // Recipes beyond the number of slots are not shown; the next loop hides slots left over,
        // e.g. 2 recipes and 4 slots hide slots 2 and 3.
        for (int i = 0; i < currentLevel.listBonusRecipe.Count; i++)
        {
            bonusRecipe = currentLevel.listBonusRecipe[i];
            if (i < listRecipeItemUI.Length)
            {
                listRecipeItemUI[i].gameObject.SetActive(bonusRecipe != null);
                if (bonusRecipe != null)
                {
                    // Writes the maximum count into the recipe model itself before it is
                    // displayed.
                    bonusRecipe.numbRecipe = bonusRecipe.maxNumbRecipe;
                    listRecipeItemUI[i].ShowRecipeDetail(bonusRecipe);
                }
            }
        }

        for (int i = currentLevel.listBonusRecipe.Count; i < listRecipeItemUI.Length; i++)
        {
            listRecipeItemUI[i].gameObject.SetActive(false);
        }

        var listBonusMaterials = currentLevel.listBonusMaterial;
        // Same slot rule as recipes: extra materials are dropped and unused slots are hidden
        // after.
        for (int i = 0; i < listBonusMaterials.Count; i++)
        {
            if (i < listMaterialsItemUI.Length)
            {
                listMaterialsItemUI[i].gameObject.SetActive(true);
                listMaterialsItemUI[i].ShowItemBonusDetail(listBonusMaterials[i]);
            }
        }
        
        for (int i = listBonusMaterials.Count; i < listMaterialsItemUI.Length; i++)
        {
            listMaterialsItemUI[i].gameObject.SetActive(false);
        }

        
        for (int i = 0; i < listStar.Length; i++)
        {
            // Toggle i is on while numbStar exceeds i, e.g. 2 stars turn on toggles 0 and 1 only.
            listStar[i].isOn = (gameStageDBModel.numbStar > i);
        }

        var playerdata = GameDataManager.GetInstance().playerData._playerdata;
        // A later zone is locked and an earlier zone is open; in the player's own zone only up to
        // the next stage is open, so with the player at stage 5, stage 6 plays and stage 7 is
        // locked.
        if (gameStageDBModel.zoneID > playerdata.zoneID)
        {
            canPlay = false;
        }
        else if(gameStageDBModel.zoneID == playerdata.zoneID)
        {
            if(gameStageDBModel.stageID > playerdata.stageID+1)
            {
                canPlay = false;
            }
            else
            {
                canPlay = true;
            }
        }
        else
        {
            canPlay = true;
        }

        // A locked cell deactivates itself while lockObj is turned on.
        gameObject.SetActive(canPlay);
        lockObj.SetActive(!canPlay);
        // Shown as used plays over the level's daily limit.
        lblDailyPlay.text = gameStageDBModel.dailyPlay + "/" + currentLevel.dailyPlay;
        // Raid buttons work only at exactly three stars.
        btnRaidX1.interactable = (gameStageDBModel.numbStar == 3);
        btnRaidX10.interactable = (gameStageDBModel.numbStar == 3);
    }

    /// <summary>
    /// Refreshes labels and raid buttons from the models cached by SetLevelData without fetching
    /// the stage record again.
    /// </summary>
    public void ReloadData()
    {
        lblDailyPlay.text = gameStageDBModel.dailyPlay + "/" + currentLevel.dailyPlay;
        btnRaidX1.interactable = (gameStageDBModel.numbStar == 3);
        btnRaidX10.interactable = (gameStageDBModel.numbStar == 3);
        lblStamina.text = currentLevel.stamina.ToString();
        lblRaidTicket.text = MPHelper.FormatGameMoney(GameDataManager.GetInstance().playerData._playerdata.raidTicket);
    }
    private bool canPlay = true;
    public void SelectLevel()
    {
        if (!canPlay)
        {
            return;
        }
        
        var playerdata = GameDataManager.GetInstance().playerData._playerdata;
        // Stamina is checked before the daily limit, and stamina is deducted only after both pass;
        // the player and stage records are saved after the scene load is requested.
        if (playerdata.stamina < currentLevel.stamina)
        {
            MainController.GetInstance().ShowAlertNoCoins("", "Not enough stamina to play");
            return;
        }

        if (gameStageDBModel.dailyPlay >= currentLevel.dailyPlay)
        {
            MainController.GetInstance().ShowAlert("", "Maximum daily play");
            return;
        }

        playerdata.stamina -= currentLevel.stamina;
        // Stored in GameDataManager so the gameplay scene can read which level was chosen.
        GameDataManager.GetInstance().curLevelSelect = _levelModel;
        GameDataManager.GetInstance().levelSelect = currentLevel;
        MainController.GetInstance().goToScecen("GamePlayScene", true);
        PlayerManager.GetInstance().SavePlayerData();
        GameStageManager.GetInstance().SaveGameStage(gameStageDBModel);
    }

    public void ShowHideLevel()
    {
        isShow = !isShow;
        ShowLevelDetail(isShow);
    }

    /// <summary>
    /// Sets isShow as well, so a later ShowHideLevel toggles from this state.
    /// </summary>
    public void ShowLevelDetail(bool show)
    {
        isShow = show;
        if (titleObj != null)
        {
            titleObj.SetActive(show);
        }
        if (infoPlayObj != null)
        {
            infoPlayObj.SetActive(show);
        }

        RectTransform rectTransform = this.gameObject.GetComponent<RectTransform>();
        // Tweens the height to 400 when shown or 210 when hidden over 0.3 s, keeping the current
        // width.
        if (show)
        {
            Vector2 newSize = new Vector2(rectTransform.sizeDelta.x, 400);
            LeanTween.size(rectTransform, newSize, 0.3f);
        }
        else
        {
            Vector2 newSize = new Vector2(rectTransform.sizeDelta.x, 210);
            LeanTween.size(rectTransform, newSize, 0.3f);
        }
    }

    public void UpdateRaidTicket()
    {
        lblRaidTicket.text = MPHelper.FormatGameMoney(GameDataManager.GetInstance().playerData._playerdata.raidTicket);
        lblDailyPlay.text = gameStageDBModel.dailyPlay + "/" + currentLevel.dailyPlay;
    }
}
