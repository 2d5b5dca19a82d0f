/*
 * Drives the level list for one zone. It builds or reuses a cell for each saved level in the zone
 * and opens the player's next level. It scrolls toward that level and shows the zone's star
 * progress out of 30. It also unlocks the three treasure chests in sequence as star thresholds are
 * met. SetZoneID switches zones, SelectCell handles taps on cells, and ClaimTreasureBonusStar
 * claims the next chest and saves the zone record.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using solrezo.Character;
using Solrezo.DK.UI;
using solrezo.Items;
using solrezo.DataManager;
using solrezo.model;
namespace solrezo.BaseController
{
    public class LevelController : BaseGameController
    {
        [SerializeField] private GameObject listLevelUI;
        [SerializeField] private GameObject levelCell;
        /// <summary>
        /// The cell whose detail is open, which is also used by RaidLevel.
        /// </summary>
        private LevelCell _curLevelCell;
        [SerializeField]
        private List<LevelCell> listLevelCell = new List<LevelCell>();
        private ListLevelSave _listLevelSave = new ListLevelSave();
        [SerializeField]
        protected ScrollRect scrollRect;
        [SerializeField]
        protected RectTransform contentPanel;
        [SerializeField]
        private Image imgProgress;
        [SerializeField]
        private Text lblZoneStar;
        [SerializeField]
        private Button btnTreasureSilver;
        [SerializeField]
        private Button btnTreasureGold;
        [SerializeField]
        private Button btnTreasureDiamond;
        [SerializeField]
        private GameObject popupRaidLevel;

        /// <summary>
        /// The zone shown. A call to SetZoneID with this same value does nothing.
        /// </summary>
        public int stageID = 1;
        ZoneDBModel curZoneDBModel;
        int totalStar;
        /// <summary>
        /// Set only by CheckTreasureClaim, and cleared at once when a claim is made.
        /// </summary>
        private  bool canClaimTreasure = false;
        public override void Start()
        {
            base.Start();
            CharacterModel mainhero = GameDataManager.GetInstance().GetMainHero();
            GameDataManager.GetInstance().playerData._mainHeroData.SetHeroModel(mainhero);
            // The shown zone's chest record; SetZoneID switches it with the zone.
            curZoneDBModel = GameStageManager.GetInstance().listZoneID[stageID];
            _listLevelSave = GameDataManager.GetInstance()._listLevelSave;
            LoadListLevel();
        }
        #region Level Controller
        public void SetZoneID(int zoneid)
        {
            // Skipping the same zone avoids rebuilding the cells and resetting the scroll.
            if (stageID == zoneid) return;
            stageID = zoneid;
            curZoneDBModel = GameStageManager.GetInstance().listZoneID[stageID];
            LoadListLevel();
        }
        /// <summary>
        /// Existing cells are reused in order and new ones are created only when the zone has more
        /// levels than any zone before it; cells beyond this zone's levels are hidden.
        /// </summary>
        private void LoadListLevel()
        {

            PlayerDataModel playerdata = GameDataManager.GetInstance().playerData._playerdata;
            int target = 0;
            int countercell = 0;
            // Walks the whole save list and keeps only entries for this zone, so countercell
            // counts this zone's levels.
            for (int i = 0; i < _listLevelSave.listLevelSaveModel.Count; i++)
            {
                LevelSaveModel levelSavemodel = _listLevelSave.listLevelSaveModel[i];
                if (levelSavemodel.zoneID == stageID)
                {
                    GameObject _levelcell;
                    if (countercell < listLevelCell.Count)
                    {
                        _levelcell = listLevelCell[countercell].gameObject;
                        _levelcell.SetActive(true);
                    }
                    else
                    {
                        _levelcell = Instantiate(levelCell);
                        _levelcell.transform.SetParent(listLevelUI.transform);
                        _levelcell.transform.localScale = new Vector3(1f, 1f, 1f);
                        _levelcell.transform.localPosition = Vector3.zero;
                        _levelcell.SetActive(true);
                        listLevelCell.Add(_levelcell.GetComponent<LevelCell>());
                    }
                    LevelModel _levelmodel = MapManager.GetInstance().GetLevel(levelSavemodel);
                    GameStageDBModel gameSateStageDB = GameStageManager.GetInstance().GetGameStage(_levelmodel.zoneId, _levelmodel.id);
                    _levelcell.GetComponent<LevelCell>().SetLevelData(_levelmodel, levelSavemodel);
                    countercell++;
                    // The open level is the one after the player's last cleared stage in the
                    // player's zone. target keeps its index i in the full save list, and SnapTo
                    // uses that index.
                    if (gameSateStageDB.stageID == playerdata.stageID + 1 && gameSateStageDB.zoneID == playerdata.zoneID)
                    {
                        target = i;
                        _curLevelCell = _levelcell.GetComponent<LevelCell>();
                    }
                }
            }
            // Cells left from a larger zone are hidden, not destroyed, so later zones can reuse
            // them.
            for (int i = countercell; i < listLevelCell.Count; i++)
            {
                listLevelCell[i].gameObject.SetActive(false);
            }
            if (_curLevelCell != null)
            {
                _curLevelCell.ShowLevelDetail(true);
            }
            SnapTo(target);
            // The zone holds 30 stars, so 12 stars fills 0.4 of the bar and reads "12/30".
            imgProgress.fillAmount = GameStageManager.GetInstance().GetStarOnZone(stageID) / 30f;
            totalStar = GameStageManager.GetInstance().GetStarOnZone(stageID);
            lblZoneStar.text = totalStar + "/30";
            CheckTreasureClaim();
        }
        /// <summary>
        /// treasureClaim counts the chests already taken. With 0 taken, 15 stars enables silver.
        /// With 1 taken, 20 stars enables gold. With 2 taken, 30 stars enables diamond. At most one
        /// button is enabled at a time. Below the threshold, for example 1 taken and 18 stars, all
        /// buttons are disabled and nothing can be claimed.
        /// </summary>
        private void CheckTreasureClaim()
        {
            if(curZoneDBModel.treasureClaim < 1 && totalStar >= 15)
            {
                btnTreasureSilver.interactable = true;
                canClaimTreasure = true;
                btnTreasureGold.interactable = false;
                btnTreasureDiamond.interactable = false;
            }
            else
            if(curZoneDBModel.treasureClaim == 1 && totalStar >= 20)
            {
                btnTreasureSilver.interactable = false;
                canClaimTreasure = true;
                btnTreasureGold.interactable = true;
                btnTreasureDiamond.interactable = false;
            }
            else
            if (curZoneDBModel.treasureClaim == 2 && totalStar >= 30)
            {
                btnTreasureSilver.interactable = false;
                canClaimTreasure = true;
                btnTreasureGold.interactable = false;
                btnTreasureDiamond.interactable = true;
            }
            else
            if (curZoneDBModel.treasureClaim > 2)
            {
                canClaimTreasure = false;
                btnTreasureSilver.interactable = false;
                btnTreasureGold.interactable = false;
                btnTreasureDiamond.interactable = false;
            }
            else
            {
                canClaimTreasure = false;
                btnTreasureSilver.interactable = false;
                btnTreasureGold.interactable = false;
                btnTreasureDiamond.interactable = false;
            }
        }
        public void ClaimTreasureBonusStar()
        {
            if (canClaimTreasure)
            {
                canClaimTreasure = false;
                curZoneDBModel.treasureClaim += 1;
                // The treasure ID is read after the increment, so going from 0 claimed to 1
                // requests treasure ID 2. The buttons are recomputed against the new count before
                // the zone record is saved.
                TreaSureModel treasure =  LootBoxManager.GetInstance().GetTreaSureModelWithID(curZoneDBModel.treasureClaim +1);
                MainController.GetInstance().OpenLootBox(treasure,1);
                CheckTreasureClaim();
                GameStageManager.GetInstance().SaveZoneDbModel(curZoneDBModel);
            }
        }
        /// <summary>
        /// Tapping the open cell again toggles it with ShowHideLevel. Tapping another cell closes
        /// the old one and opens the new one.
        /// </summary>
        public void SelectCell(LevelCell _levelSelect)
        {
            if (_curLevelCell != null && _curLevelCell != _levelSelect)
            {
                _curLevelCell.ShowLevelDetail(false);
            }
            if (_curLevelCell == _levelSelect)
            {
                _curLevelCell.ShowHideLevel();
            }
            else
            {
                _curLevelCell = _levelSelect;
                _curLevelCell.ShowLevelDetail(true);
            }
            Canvas.ForceUpdateCanvases();
        }
        protected void SnapTo(int target)
        {
            Canvas.ForceUpdateCanvases();
            // Each step of target moves the content 160 units, so target 3 sets y to 480.
            contentPanel.localPosition = new Vector2(0, target * 160);
        }
        /// <summary>
        /// Reopens the stored cell's detail each time the object is re-enabled.
        /// </summary>
        void OnEnable()
        {
            if (_curLevelCell != null)
            {
                _curLevelCell.ShowLevelDetail(true);
            }
        }
        #endregion
        public void RaidLevel(int numbRaid)
        {
            popupRaidLevel.SetActive(true);
            popupRaidLevel.GetComponent<PopupController>().ShowPopup();
            // The popup reads its level data from the cell currently open.
            popupRaidLevel.GetComponent<RaidLevelController>().SetLevelData(_curLevelCell.currentLevel, _curLevelCell._levelModel);
        }
    }
}
