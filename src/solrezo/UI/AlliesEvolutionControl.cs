/*
 * Runs the ally evolution screen, where the player picks an ally hero to evolve and up to two
 * material heroes of the same character, and sees the success rate, the gold and gem cost and an
 * optional rewarded-ad bonus. ReloadListAllies fills the main hero list. SelectHero builds
 * nextHeroUpgrade one level higher, and GetListHeroMat lists the materials that fit it.
 * SelectHeroMat fills the slots, and each slot or ad change runs UpgradeRateEvo to recompute
 * totalPecent. EvolitionHero charges the cost, rolls against that rate, consumes the materials,
 * raises or lowers the hero's level, saves, and then resets the screen.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using solrezo.BaseController;
using solrezo.Character;
using solrezo.DataManager;
using UnityEngine.UI;
 

namespace solrezo.ui
{
	 public class AlliesEvolutionControl : solrezo.BaseController.BaseGameController
	{	
		[SerializeField]	
		private  System.Collections.Generic.List<solrezo.BaseController.HeroCellTabCastleUI> listHeroMatCellUI = new  System.Collections.Generic.List<solrezo.BaseController.HeroCellTabCastleUI>();

		[SerializeField]
		private UnityEngine.Transform _listAllies;
		[SerializeField]
		private UnityEngine.Transform _listAlliesMat;
        [SerializeField]
		private UnityEngine.GameObject alliesCell;
		[SerializeField]
		private solrezo.BaseController.HeroCellTabCastleUI heroUpgradate;
		[SerializeField]
		private solrezo.BaseController.HeroCellTabCastleUI heroMat1;
		[SerializeField]
		private solrezo.BaseController.HeroCellTabCastleUI heroMat2;
		[SerializeField]
		private solrezo.BaseController.HeroCellTabCastleUI heroUpgradateSuccess;	 
		[SerializeField]
		private UnityEngine.GameObject btnRemoveMat1;
		[SerializeField]
		private UnityEngine.GameObject btnRemoveMat2;  
		[SerializeField]
		private UnityEngine.GameObject heroEvoNothing;   
		[SerializeField]
		private UnityEngine.GameObject matNothing1;   
		[SerializeField]
		private UnityEngine.GameObject matNothing2;  
		[SerializeField]
		private TMPro.TMP_Text lblHeroName;	 
		[SerializeField]
		private TMPro.TMP_Text lblSuccessRate;	 
        [SerializeField]
		private UnityEngine.UI.Image imgProgress;
        [SerializeField]
		private TMPro.TMP_Text lblAlert;	
		[SerializeField]
		private UnityEngine.UI.Text lblCoinsEvo;
		[SerializeField]
		private UnityEngine.UI.Text lblGemEvo;		 
		[SerializeField]
		private UnityEngine.GameObject coinsEvoObj;
		[SerializeField]
		private UnityEngine.GameObject gemEvoObj;  
		[SerializeField]
		private UnityEngine.UI.Button btnAds;
		[SerializeField]
		private UnityEngine.GameObject evoSuccessParticle;
		[SerializeField]
		private UnityEngine.GameObject evoLoseParticle;		 
		[SerializeField]
		private UnityEngine.GameObject alertPercent;
		[SerializeField]
		private TMPro.TMP_Text lblAlertEvolution; 
		/// <summary>
		/// Once ReloadListAllies has run, this refers to the same dictionary as
		/// playerData.listAllyHeroesDB, keyed by hero index; GetListHeroMat reads it, so material
		/// lookups depend on a reload having happened first.
		/// </summary>
		public System.Collections.Generic.Dictionary<int,AllyHeroesDBModel> listAllyHeroesDB = new System.Collections.Generic.Dictionary<int, AllyHeroesDBModel>(); 
		/// <summary>
		/// Heroes shown in the main list, rebuilt by ReloadListAllies; listAlliesHeroMat holds the
		/// material candidates rebuilt by GetListHeroMat.
		/// </summary>
		private  solrezo.Character.ListCharacter listAlliesHero = new solrezo.Character.ListCharacter();
		private  solrezo.Character.ListCharacter listAlliesHeroMat = new solrezo.Character.ListCharacter();
		/// <summary>
		/// Pooled cell objects for the two lists; cells are reused by position and surplus ones
		/// hidden rather than destroyed, so these lists only grow.
		/// </summary>
		private System.Collections.Generic.List<UnityEngine.GameObject> listAlliesCell = new System.Collections.Generic.List<UnityEngine.GameObject>();
		private System.Collections.Generic.List<UnityEngine.GameObject> listAlliesCellMat = new System.Collections.Generic.List<UnityEngine.GameObject>();

		/// <summary>
		/// Preview of the selected hero at its target evolution level; that level, minus one,
		/// indexes evolutionList for costs and is the reference level for material percentages.
		/// </summary>
		private  solrezo.Character.CharacterModel nextHeroUpgrade = new solrezo.Character.CharacterModel();
		
		/// <summary>
		/// Cell of the hero being evolved; EvolitionHero writes the new level to the hero held by
		/// this cell, not to the preview.
		/// </summary>
		private UnityEngine.GameObject currentCell;

		/// <summary>
		/// Heroes in the two material slots, supplied by heroMatCell1 and heroMatCell2; null means
		/// the slot is empty.
		/// </summary>
		private  solrezo.Character.CharacterModel mat1HeroModel;
		private  solrezo.Character.CharacterModel mat2HeroModel;

		private UnityEngine.GameObject heroMatCell1;
		private UnityEngine.GameObject heroMatCell2;

		/// <summary>
		/// Success rate in percent, 0 to 100, recomputed only in UpgradeRateEvo; pecentAdd is the
		/// ad bonus, 0 or 10, cleared at each evolution attempt.
		/// </summary>
		private float totalPecent = 0f;
		private float pecentAdd = 0f;
		private bool removeAds = false;
		public override void Start()
		{	
			 // Clearing both slots and the main hero first leaves nextHeroUpgrade as a blank model
			 // and no cell selected before any list is built.
			 base.Start();
			ResetHeroMat1();
			ResetHeroMat2();
			ResetMainHero();
			lblHeroName.text = "";
			// Overwrites the 0% that UpgradeRateEvo wrote during the resets, since nothing is
			// selected yet.
			lblSuccessRate.text = "--|--";
		   
         // Runs as a coroutine because newly created cells appear one at a time with a short
         // delay.
         StartCoroutine(ReloadListAllies());
		 if(btnAds != null)
            btnAds.interactable = MPHelper.checkInternetAvail();

		        //Add Video Ads Event 
            IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
            IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
            IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
            IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
            IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
            IronSourceEvents.onRewardedVideoAdClickedEvent += RewardedVideoAdClickedEvent;
		}
         
        void  OnDisable (){
        	if (removeAds)
        		return;
        	removeAds = true;
        }
        void OnDestroy()
        {
            // The IronSource events are static, so each handler added in Start is removed here;
            // otherwise the events would keep this destroyed component referenced and still call
            // its handlers.
            IronSourceEvents.onRewardedVideoAdOpenedEvent -= RewardedVideoAdOpenedEvent;
            IronSourceEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent -= RewardedVideoAvailabilityChangedEvent;
            IronSourceEvents.onRewardedVideoAdStartedEvent -= RewardedVideoAdStartedEvent;
            IronSourceEvents.onRewardedVideoAdEndedEvent -= RewardedVideoAdEndedEvent;
            IronSourceEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent -= RewardedVideoAdShowFailedEvent;
            IronSourceEvents.onRewardedVideoAdClickedEvent -= RewardedVideoAdClickedEvent;
            if (removeAds)
            	return;
            removeAds = true;
            
        }

		/// <summary>
		/// nextHeroUpgrade is replaced with a fresh model rather than left null, so later guards
		/// and UpgradeRateEvo still find an object; all material cells are hidden because they
		/// belong to a chosen hero.
		/// </summary>
		public void ResetMainHero(){  
			heroUpgradate.gameObject.SetActive(false);
			heroEvoNothing.SetActive(true);
			nextHeroUpgrade = null;

			nextHeroUpgrade = new CharacterModel();

			if (currentCell != null)
				currentCell.GetComponent<HeroCellTabCastleUI>().SelectHero(false);
			currentCell = null;
			lblCoinsEvo.text = "--";
			lblGemEvo.text = "--";
			coinsEvoObj.SetActive(true);
			gemEvoObj.SetActive(true);
			for (int i = 0; i < listAlliesCellMat.Count; i++)
			{
				listAlliesCellMat[i].SetActive(false);
			}
			lblAlert.text = "Select hero evolution first";
		}

		/// <summary>
		/// Empties material slot 1, removes the highlight from its cell and recomputes the rate;
		/// ResetHeroMat2 does the same for slot 2, and the remove buttons are visible only while a
		/// slot is filled.
		/// </summary>
		public void ResetHeroMat1(){ 
			heroMat1.gameObject.SetActive(false);
			mat1HeroModel = null;
			matNothing1.SetActive(true);
			btnRemoveMat1.SetActive(false);
			if (heroMatCell1 != null)
				heroMatCell1.GetComponent<HeroCellTabCastleUI>().SelectHero(false);
			heroMatCell1 = null;
				UpgradeRateEvo();
		}
		public void ResetHeroMat2(){
			heroMat2.gameObject.SetActive(false);
			mat2HeroModel = null;
			matNothing2.SetActive(true);
			btnRemoveMat2.SetActive(false);
			if (heroMatCell2 != null)
				heroMatCell2.GetComponent<HeroCellTabCastleUI>().SelectHero(false);
			heroMatCell2 = null;
			UpgradeRateEvo();
		}

		/// <summary>
		/// Called by name through Invoke after an evolution attempt, so renaming it breaks those
		/// delayed calls.
		/// </summary>
		private void HideParticle(){
			evoLoseParticle.SetActive(false);
			evoSuccessParticle.SetActive(false);
		}
 

/// <summary>
/// Applies the same guards and fund checks as EvolitionHero; at a rate of 100 it evolves at once,
/// below that it only opens the confirmation popup with the rate and the loss warning.
/// </summary>
public void EvolutionHeroAction()
{
    if (nextHeroUpgrade == null)
        return;
    // A zero rate happens when every placed material is more than four levels below the target and
    // no ad bonus is set.
    if (totalPecent == 0 || (mat1HeroModel == null && mat2HeroModel == null))
        return;

    PlayerDataModel playerDataModel = DataManager.GameDataManager.GetInstance().playerData._playerdata;
    // evolutionLevel is already the target here, so going from level 2 to 3 reads the cost at
    // evolutionList[2].
    EvolutionLevel evoData = nextHeroUpgrade.evolutionList[nextHeroUpgrade.evolutionLevel - 1];

    // Only checks funds; nothing is charged until EvolitionHero.
    if (playerDataModel.diamond < evoData.gemEvolution)
    {
        MainController.GetInstance().ShowAlertNoGem("", "Not enough gem to upgrade");
        return;
    }

    if (playerDataModel.money < evoData.goldEvolution)
    {
        MainController.GetInstance().ShowAlertNoCoins("", "Not enough coin to upgrade");
        return;
    }

    // Cập nhật trạng thái người chơi
    if (PlayerController.Instance != null)
        PlayerController.Instance.UpdatePlayerData();

    // Nếu tỉ lệ thành công chưa đạt 100%
    if (totalPecent < 100f)
    {
        // The rate is printed with the float's default format, so 60 reads as Your rate is 60%.
        alertPercent.SetActive(true);
        alertPercent.GetComponent<PopupController>().ShowPopup();
        lblAlertEvolution.text = "Your rate is " + totalPecent.ToString() +
            "%, remember if not success all Hero material will lost and Hero evolution will decrease 1 evolution level. Do you want to continue ? ";
    }
    else
    {
        EvolitionHero(); // Gọi nâng cấp trực tiếp nếu tỉ lệ 100%
    }
}

/// <summary>
/// Repeats the guards and fund checks so that it also stops on its own when called directly rather
/// than through EvolutionHeroAction.
/// </summary>
public void EvolitionHero()
{
    if (nextHeroUpgrade == null)
        return;
    if (totalPecent == 0 || (mat1HeroModel == null && mat2HeroModel == null))
        return;

    PlayerDataModel playerDataModel = DataManager.GameDataManager.GetInstance()
        .playerData._playerdata;
    EvolutionLevel evoData = nextHeroUpgrade.evolutionList[nextHeroUpgrade.evolutionLevel - 1];

    if (playerDataModel.diamond < evoData.gemEvolution)
    {
        MainController.GetInstance().ShowAlertNoGem("", "Not enough gem to upgrade");
        return;
    }

    if (playerDataModel.money < evoData.goldEvolution)
    {
        MainController.GetInstance().ShowAlertNoCoins("", "Not enough coin to upgrade");
        return;
    }

    // Trừ tiền khi bắt đầu nâng cấp
    playerDataModel.DecreaseMoney(evoData.goldEvolution, Solrezo.DK.UI.CurrencyDestination.Castle);
    playerDataModel.DecreaseDiamond(evoData.gemEvolution, Solrezo.DK.UI.CurrencyDestination.Castle);
    // Saving right after both deductions keeps the cost paid whatever the roll gives.
    PlayerManager.GetInstance().SavePlayerData();

    if (PlayerController.Instance != null)
        PlayerController.Instance.UpdatePlayerData();

    // EndVideoAds disables the ad button, so it is re-enabled here when a connection is available,
    // and the bonus is cleared for the next attempt.
    btnAds.interactable = MPHelper.checkInternetAvail();
    pecentAdd = 0;

    // Nếu nâng cấp thành công (random và vượt qua pecent)
    if (UnityEngine.Random.value <= totalPecent / 100.0f)
    {
        AllyHeroesDBModel allyDB;
        // The level change goes to the hero held by the selected cell, not to nextHeroUpgrade,
        // which is already one level higher.
        CharacterModel tmpVal = currentCell.GetComponent<HeroCellTabCastleUI>()
            .GetCurrentHero();
        tmpVal.evolutionLevel++;

        // A hero without an ally record gets one with a new index from listSupportCharacter,
        // written back onto the hero so later lookups by index find it; the record is saved on
        // creation and again below with the new level.
        if (GameDataManager.GetInstance().playerData.listAllyHeroesDB.ContainsKey(tmpVal.index))
        {
            allyDB = GameDataManager.GetInstance().playerData.listAllyHeroesDB[tmpVal.index];
        }
        else
        {
            allyDB = new AllyHeroesDBModel();
            allyDB.charID = tmpVal.charID;
            allyDB.level = tmpVal.level;
            allyDB.items = "";
            allyDB.skillLevel = "1";
            allyDB.indexHero = GameDataManager.GetInstance().playerData.listSupportCharacter
                .GetNewHeroIndex();
            tmpVal.index = allyDB.indexHero;
            GameDataManager.GetInstance().playerData.listAllyHeroesDB[allyDB.indexHero] = allyDB;
            GameDataManager.GetInstance().playerData.AddNewAllies(allyDB);
            PlayerManager.GetInstance().SaveAllyHeroes(allyDB);
        }

        allyDB.evolutionLevel = tmpVal.evolutionLevel;
        PlayerManager.GetInstance().SaveAllyHeroes(allyDB);

        // Xóa các tướng mồi nếu có
        if (mat1HeroModel != null &&
            GameDataManager.GetInstance().playerData.listAllyHeroesDB.ContainsKey(
                mat1HeroModel.index))
        {
            // Each material is removed from saved data, from the shared dictionary and from
            // GameDataManager; one without an ally record is skipped by the ContainsKey check.
            AllyHeroesDBModel mat1DB =
                GameDataManager.GetInstance().playerData.listAllyHeroesDB[mat1HeroModel.index];
            PlayerManager.GetInstance().RemoveAllyHeroes(mat1DB, mat1HeroModel);
            GameDataManager.GetInstance().playerData.listAllyHeroesDB.Remove(mat1HeroModel.index);
            GameDataManager.GetInstance().RemoveAlliesHero(mat1HeroModel);
        }

        if (mat2HeroModel != null &&
            GameDataManager.GetInstance().playerData.listAllyHeroesDB.ContainsKey(
                mat2HeroModel.index))
        {
            AllyHeroesDBModel mat2DB =
                GameDataManager.GetInstance().playerData.listAllyHeroesDB[mat2HeroModel.index];
            PlayerManager.GetInstance().RemoveAllyHeroes(mat2DB, mat2HeroModel);
            GameDataManager.GetInstance().playerData.listAllyHeroesDB.Remove(mat2HeroModel.index);
            GameDataManager.GetInstance().RemoveAlliesHero(mat2HeroModel);
        }

        // Slots are cleared before ResetMainHero so their cells lose the highlight while still
        // referenced; the reload then shows the new level and drops the consumed materials.
        ResetHeroMat1();
        ResetHeroMat2();
        ResetMainHero();
        lblHeroName.text = "";
        lblSuccessRate.text = "--|--";
        StartCoroutine(ReloadListAllies());
        evoSuccessParticle.SetActive(true);
        // Hides the success effect after five seconds; the failure branch makes the same call
        // after two.
        Invoke("HideParticle", 5);
        MainController.GetInstance().ShowAlert("", "Evolution Success!!!!");
        SoundManager.GetInstance().PlaySound(SoundManager.EvolutionSound);
    }
    else
    {
        MainController.GetInstance().ShowAlert("", "Evolution fail!!!!");

        // Nếu thất bại, xóa nguyên liệu mồi
        if (mat1HeroModel != null &&
            GameDataManager.GetInstance().playerData.listAllyHeroesDB.ContainsKey(
                mat1HeroModel.index))
        {
            AllyHeroesDBModel mat1DB =
                GameDataManager.GetInstance().playerData.listAllyHeroesDB[mat1HeroModel.index];
            PlayerManager.GetInstance().RemoveAllyHeroes(mat1DB, mat1HeroModel);
            GameDataManager.GetInstance().playerData.listAllyHeroesDB.Remove(mat1HeroModel.index);
            GameDataManager.GetInstance().RemoveAlliesHero(mat1HeroModel);
        }

        if (mat2HeroModel != null &&
            GameDataManager.GetInstance().playerData.listAllyHeroesDB.ContainsKey(
                mat2HeroModel.index))
        {
            AllyHeroesDBModel mat2DB =
                GameDataManager.GetInstance().playerData.listAllyHeroesDB[mat2HeroModel.index];
            PlayerManager.GetInstance().RemoveAllyHeroes(mat2DB, mat2HeroModel);
            GameDataManager.GetInstance().playerData.listAllyHeroesDB.Remove(mat2HeroModel.index);
            GameDataManager.GetInstance().RemoveAlliesHero(mat2HeroModel);
        }

        // Giảm một cấp evolution khi thất bại
        Invoke("HideParticle", 2);
        // On failure the hero loses one level but never drops below 1: level 3 becomes 2, level 1
        // stays 1.
        CharacterModel tmpVal = currentCell.GetComponent<HeroCellTabCastleUI>()
            .GetCurrentHero();
        tmpVal.evolutionLevel--;
        if (tmpVal.evolutionLevel < 1)
            tmpVal.evolutionLevel = 1;

        AllyHeroesDBModel allyDB;
        // Same lookup or creation of the ally record as on success, so a failed hero also ends
        // with a saved record.
        if (GameDataManager.GetInstance().playerData.listAllyHeroesDB.ContainsKey(tmpVal.index))
        {
            allyDB = GameDataManager.GetInstance().playerData.listAllyHeroesDB[tmpVal.index];
        }
        else
        {
            allyDB = new AllyHeroesDBModel();
            allyDB.charID = tmpVal.charID;
            allyDB.level = tmpVal.level;
            allyDB.items = "";
            allyDB.skillLevel = "1";
            allyDB.indexHero = GameDataManager.GetInstance().playerData.listSupportCharacter
                .GetNewHeroIndex();
            tmpVal.index = allyDB.indexHero;
            GameDataManager.GetInstance().playerData.listAllyHeroesDB[allyDB.indexHero] = allyDB;
            GameDataManager.GetInstance().playerData.AddNewAllies(allyDB);
            PlayerManager.GetInstance().SaveAllyHeroes(allyDB);
        }

        allyDB.evolutionLevel = tmpVal.evolutionLevel;
        PlayerManager.GetInstance().SaveAllyHeroes(allyDB);

        ResetHeroMat1();
        ResetHeroMat2();
        ResetMainHero();
        lblHeroName.text = "";
        lblSuccessRate.text = "--|--";
        StartCoroutine(ReloadListAllies());
    }
}


/// <summary>
/// Keeps only support characters that have an ally record, copying each record's level onto the
/// hero; OrderByDescending on equip puts equipped heroes first, since true sorts above false.
/// </summary>
private IEnumerator ReloadListAllies()
{
    listAllyHeroesDB = GameDataManager.GetInstance().playerData.listAllyHeroesDB;

    listAlliesHero.listCharacters.Clear();
    List<CharacterModel> tmpList = new List<CharacterModel>();
    ListCharacter tmpData = GameDataManager.GetInstance().playerData.listSupportCharacter;
    for (int i = 0; i < tmpData.listCharacters.Count; i++)
    {
        CharacterModel tmpVal = tmpData.listCharacters[i];
        if (listAllyHeroesDB.ContainsKey(tmpVal.index))
        {
            AllyHeroesDBModel allyDB = listAllyHeroesDB[tmpVal.index];
            tmpVal.level = allyDB.level;
            tmpList.Add(tmpVal);
        }
    }
    listAlliesHero.listCharacters = tmpList.OrderByDescending(o => o.equip).ToList();

    // Existing cells are refilled at once; only newly created cells wait 0.15 seconds each, so a
    // first load of 10 heroes takes about 1.5 seconds to appear fully.
    for (int i = 0; i < listAlliesHero.listCharacters.Count; i++)
    {
        // This local hides the component's own gameObject property inside the loop; each pass
        // declares a fresh variable, so each click listener captures its own cell.
        GameObject gameObject;

        if (i < listAlliesCell.Count)
        {
            gameObject = listAlliesCell[i];
            gameObject.SetActive(true);
            gameObject.GetComponent<HeroCellTabCastleUI>()
                .SetHeroData(listAlliesHero.listCharacters[i]);
        }
        else
        {
            gameObject = (GameObject.Instantiate(alliesCell, _listAllies));
            gameObject.transform.localScale = new Vector3(1, 1, 1);
            gameObject.transform.localPosition = new Vector3(0, 0, 0);

            listAlliesCell.Add(gameObject);

            // Listeners are attached only when a cell is created, so a reused cell keeps the
            // listener it got then.
            gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
            gameObject.GetComponent<Button>().onClick.AddListener(() => { SelectHero(gameObject); });
            gameObject.GetComponent<HeroCellTabCastleUI>()
                .SetHeroData(listAlliesHero.listCharacters[i]);
            yield return new WaitForSeconds(0.15f);
        }
    }

    // Cells beyond the current hero count are hidden for reuse on the next reload.
    for (int i = listAlliesHero.listCharacters.Count; i < listAlliesCell.Count; i++)
    {
        listAlliesCell[i].SetActive(false);
    }
}


		/// <summary>
		/// Clicking the current cell again does nothing, and a hero whose level is at or above the
		/// number of evolution entries is refused, which keeps the index below valid: with 5
		/// entries, level 4 targets 5 and reads index 4, while level 5 is rejected.
		/// </summary>
		public void SelectHero(GameObject cellSelect){
			if (currentCell != null && currentCell == cellSelect )
				return;

			CharacterModel tmpData = cellSelect.GetComponent<HeroCellTabCastleUI>().GetCurrentHero();
			if (tmpData.evolutionLevel >= tmpData.evolutionList.Count){
				MainController.GetInstance().ShowAlert("","Hero reach max eveolution");
				return;
			}

			if (currentCell != null )
				currentCell.GetComponent<HeroCellTabCastleUI>().SelectHero(false);
			currentCell = cellSelect;
			currentCell.GetComponent<HeroCellTabCastleUI>().SelectHero(true);

 
			// Copies into the existing preview object and raises it one level, so the panel shows
			// the result of evolving.
			nextHeroUpgrade.CopyDataFromOtherChar(tmpData); 

			nextHeroUpgrade.evolutionLevel++;

			heroUpgradate.SetHeroData(nextHeroUpgrade);

			lblHeroName.text = nextHeroUpgrade.name;

			// Slots are cleared and materials rebuilt only after nextHeroUpgrade is set, because
			// GetListHeroMat filters on its charID and index and the rates depend on its level.
			ResetHeroMat1();
			ResetHeroMat2();
			GetListHeroMat();

			lblCoinsEvo.text = MPHelper.FormatGameMoney(nextHeroUpgrade.evolutionList[nextHeroUpgrade.evolutionLevel -1].goldEvolution);
			lblGemEvo.text = MPHelper.FormatGameMoney(nextHeroUpgrade.evolutionList[nextHeroUpgrade.evolutionLevel -1].gemEvolution);
			// The coin or gem row is hidden when that cost is zero.
			coinsEvoObj.SetActive(nextHeroUpgrade.evolutionList[nextHeroUpgrade.evolutionLevel -1].goldEvolution >0 );
			gemEvoObj.SetActive(nextHeroUpgrade.evolutionList[nextHeroUpgrade.evolutionLevel -1].gemEvolution >0);
			heroUpgradate.gameObject.SetActive(true);
			heroEvoNothing.SetActive(false);
			UpgradeRateEvo();
		}

		/// <summary>
		/// A candidate needs an ally record, the same charID as the hero being evolved, a different
		/// index so the hero cannot consume itself, and must not be equipped; levels come from the
		/// ally record, and cells are pooled as in the main list but created without delay.
		/// </summary>
		private void GetListHeroMat(){
			listAlliesHeroMat.listCharacters.Clear();
			ListCharacter tmpData =
GameDataManager.GetInstance().playerData.listSupportCharacter;
			for (int i = 0; i < tmpData.listCharacters.Count; i++)
			{
				CharacterModel tmpVal = tmpData.listCharacters[i];
				if (listAllyHeroesDB.ContainsKey(tmpVal.index) &&
					tmpVal.charID == nextHeroUpgrade.charID &&
					tmpVal.index != nextHeroUpgrade.index &&
					tmpVal.equip == false)
				{
					AllyHeroesDBModel allyDB = listAllyHeroesDB[tmpVal.index];
					tmpVal.level = allyDB.level;
					listAlliesHeroMat.listCharacters.Add(tmpVal);
				}
			}
		
			for (int i = 0; i < listAlliesHeroMat.listCharacters.Count; i++)
			{
				GameObject _alliesCell;
				if (i < listAlliesCellMat.Count)
				{
					_alliesCell = listAlliesCellMat[i];
					_alliesCell.SetActive(true);
					_alliesCell.GetComponent<HeroCellTabCastleUI>().SetHeroData(listAlliesHeroMat.listCharacters[i]);
				}
				else
				{
					_alliesCell = (GameObject.Instantiate(alliesCell, _listAlliesMat));
					_alliesCell.transform.localScale = new Vector3(1, 1, 1);
					_alliesCell.transform.localPosition = new Vector3(0, 0, 0);

					listAlliesCellMat.Add(_alliesCell);

					_alliesCell.GetComponent<Button>().onClick.RemoveAllListeners();
					_alliesCell.GetComponent<Button>().onClick.AddListener(() => { SelectHeroMat(_alliesCell); });
					_alliesCell.GetComponent<HeroCellTabCastleUI>().SetHeroData(listAlliesHeroMat.listCharacters[i]);
				}
			}
			for (int i = listAlliesHeroMat.listCharacters.Count; i < listAlliesCellMat.Count; i++)
			{
				listAlliesCellMat[i].SetActive(false);
			}

			if(listAlliesHeroMat.listCharacters.Count == 0)
			    lblAlert.text = "No hero avaiable";
			else
			   lblAlert.text = "";			     
			 
		}


		/// <summary>
		/// Fills slot 1 before slot 2 and ignores clicks once both are full; a click on a cell
		/// already held in one slot while the other is free reaches the last branch, which only
		/// clears that cell's highlight and leaves the slot filled.
		/// </summary>
		public void SelectHeroMat(GameObject cellSelect){
			if (heroMatCell1 != null && heroMatCell2 != null)
				return;

			if (heroMatCell1 == null && cellSelect != heroMatCell2){
				heroMatCell1 = cellSelect;		 
				heroMatCell1.GetComponent<HeroCellTabCastleUI>().SelectHero(true);

				heroMat1.gameObject.SetActive(true);
				mat1HeroModel = heroMatCell1.GetComponent<HeroCellTabCastleUI>().GetCurrentHero();
				matNothing1.SetActive(false);
				btnRemoveMat1.SetActive(true);
				heroMat1.SetHeroData(mat1HeroModel);
			}else if (heroMatCell2 == null && cellSelect != heroMatCell1){
				heroMatCell2 = cellSelect;
				heroMatCell2.GetComponent<HeroCellTabCastleUI>().SelectHero(true);

				heroMat2.gameObject.SetActive(true);
				mat2HeroModel = heroMatCell2.GetComponent<HeroCellTabCastleUI>().GetCurrentHero();
				matNothing2.SetActive(false);
				btnRemoveMat2.SetActive(true);
				heroMat2.SetHeroData(mat2HeroModel);
			}else{
				cellSelect.GetComponent<HeroCellTabCastleUI>().SelectHero(false);
			}
			UpgradeRateEvo();

		}

		/// <summary>
		/// Rate one material adds, by how far its level sits below the target: at or above 100, one
		/// below 50, two below 20, three below 10, four below 4, further 0. For target 4, a level 2
		/// material gives 20 and a level 3 one gives 50.
		/// </summary>
		private float GetPecentEvo(CharacterModel matHeroModel){
			float pecent = 0;
			if (matHeroModel != null ){
				if (matHeroModel.evolutionLevel >= nextHeroUpgrade.evolutionLevel){
					pecent = 100f;
				}else if (matHeroModel.evolutionLevel == nextHeroUpgrade.evolutionLevel -1 ){
					pecent = 50f;
				}else if (matHeroModel.evolutionLevel == nextHeroUpgrade.evolutionLevel -2){
					pecent = 20f;
				}else if (matHeroModel.evolutionLevel == nextHeroUpgrade.evolutionLevel -3){
					pecent = 10f;
				}else if (matHeroModel.evolutionLevel == nextHeroUpgrade.evolutionLevel -4){
					pecent = 4f;
				}
			}
			return pecent;

		}
		/// <summary>
		/// Sums both slots and the ad bonus and caps at 100. One material one level below target
		/// (50) plus the bonus (10) gives 60, shown orange with the bar at 0.6; two such materials
		/// give 100, shown green.
		/// </summary>
		private void UpgradeRateEvo(){
			if (nextHeroUpgrade == null){
				lblSuccessRate.text = "--|--";
				 
				return;
			}

			totalPecent = 0;
			if (mat1HeroModel != null ){
				 totalPecent += GetPecentEvo(mat1HeroModel);
			}
			if (mat2HeroModel != null){
				 totalPecent += GetPecentEvo(mat2HeroModel);
			}

			totalPecent +=pecentAdd;
			if (totalPecent > 100f)
				totalPecent = 100f;

			lblSuccessRate.text = totalPecent.ToString("0.##") + "%";
			 
			// Above 80 is green, above 40 up to 80 orange, 40 and below red.
			if (totalPecent > 80f)
				lblSuccessRate.color = Color.green;
			else if (totalPecent > 40f && totalPecent <=80f)
				lblSuccessRate.color = new Color(1f,0.647058824f,0f,1f);
			else
				lblSuccessRate.color = Color.red;
			imgProgress.fillAmount = totalPecent /100f;
		}

		/// <summary>
		/// Does nothing when no rewarded video is ready; the bonus comes only through the rewarded
		/// callback.
		/// </summary>
		public void ShowVideoAds() {

            if (IronSource.Agent.isRewardedVideoAvailable())
            {
                IronSource.Agent.showRewardedVideo();
            }
        }

       /// <summary>
       /// Sets the bonus instead of adding to it, so watching again still gives 10, and disables
       /// the button until the next evolution attempt.
       /// </summary>
       void EndVideoAds() {
         
			pecentAdd = 10;
			btnAds.interactable = false;
			 UpgradeRateEvo();
		}

		/// <summary>
		/// Ignored while this screen is inactive; otherwise grants the bonus one second later.
		/// </summary>
		public void RewardedVideoManagerVideoRewarded(){			 
			if (!gameObject.activeInHierarchy)
				return;
			Invoke("EndVideoAds",1);
		}


		#region Video Ads Event
        /// <summary>
        /// Of the subscribed ad callbacks, only the rewarded one acts and the clicked one logs; the
        /// others are empty.
        /// </summary>
        void RewardedVideoAdOpenedEvent()
        {
        }
        void RewardedVideoAdClosedEvent()
        {
              
        }
        void RewardedVideoAvailabilityChangedEvent(bool available)
        {

        }
        void RewardedVideoAdStartedEvent()
        {

        }
        void RewardedVideoAdEndedEvent()
        {
              
        }
        /// <summary>
        /// While this screen is inactive the reward is dropped here; otherwise EndVideoAds runs
        /// half a second later and two analytics events are logged.
        /// </summary>
        void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
        {
            if (!gameObject.activeInHierarchy)
                return;
             
			Invoke("EndVideoAds",0.5f);

			Firebase.Analytics.FirebaseAnalytics.LogEvent("Ads_rewarded");
			Firebase.Analytics.FirebaseAnalytics.LogEvent("Ads_rewarded_alliesEvos");

		}
        void RewardedVideoAdShowFailedEvent(IronSourceError error)
        {
                
        }
        void RewardedVideoAdClickedEvent(IronSourcePlacement ssp)
        {
            Debug.Log("unity-script: I got RewardedVideoAdClickedEvent, name = " + ssp.getRewardName());
        }
		#endregion
	 } 
} 
