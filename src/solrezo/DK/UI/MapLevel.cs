/*
 * Shows one stage button on the zone map. It looks up three things for the serialized zone and
 * level: the stage's saved entry, its base definition and the player's stage record. From these it
 * sets the label, background, icon, stars and button state. A stage with no player record stays
 * non-interactive. Unlocking compares the stage's zone and stage IDs with the player's current
 * progress, and clicking an unlocked stage opens the raid popup.
 */
using DG.Tweening;
using solrezo.BaseController;
using solrezo.DataManager;
using solrezo.model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Solrezo.DK.UI
{
    public class MapLevel : MonoBehaviour
    {
        [SerializeField] private int _zone;
        [SerializeField] private int _level;

        [Header("UI Refs")]
        [SerializeField] private Button _button;
        [SerializeField] private Image _imgBG;
        [SerializeField] private Image _imgIcon;
        [SerializeField] private Image[] _imgStars;
        [SerializeField] private TMP_Text _txtLevel;

        [Header("Sprite Refs")]
        [SerializeField] private Sprite _spriteMapNormal;
        [SerializeField] private Sprite _spriteMapMiniBoss;
        [SerializeField] private Sprite _spriteMapBoss;

        [SerializeField] private Sprite _spriteMapOn;
        [SerializeField] private Sprite _spriteMapOff;

        [SerializeField] private Sprite _spriteStarOn;
        [SerializeField] private Sprite _spriteStarOff;

        [Header("Flags")]
        public bool IsDone = false;

        [SerializeField] private CurvedLineRenderer _curveLine;

        [Header("Private params")]
        public LevelSaveModel _levelSaveInfo;
        public LevelModel _levelBaseInfo;
        private GameStageDBModel _levelUserDBInfo;

        /// <summary>
        /// Set on the first UpdateData call and never cleared, so later calls do nothing; this also
        /// keeps AddListener from adding OnClick twice.
        /// </summary>
        private bool isUpdateData = false;
        public void UpdateData()
        {
            if (isUpdateData)
                return;

            isUpdateData = true;

            // The base model is found from the save entry, so the save lookup must run first.
            _levelSaveInfo = GameDataManager.GetInstance()._listLevelSave.GetLevel(_zone, _level);
            _levelBaseInfo = MapManager.GetInstance().GetLevel(_levelSaveInfo);
            _levelUserDBInfo = GameStageManager.GetInstance().GetGameStage(_zone, _level);

            //Stage is not open
            if (_levelUserDBInfo == null)
            {
                // No player record means the stage is not open: the button is disabled and the
                // visuals keep their prefab state.
                _button.interactable = false;
                _button.onClick.RemoveAllListeners();
                //nothing to update
                return;
            }


            //normal update
            _txtLevel.text = string.Format("{0}-{1}", _levelBaseInfo.zoneId, _levelBaseInfo.id);

            // A stage is unlocked when its zone is before the player's zone, or in the same zone
            // with a stage ID at most one past the player's; later zones stay locked. Example: a
            // player at zone 2, stage 3 unlocks all of zone 1 and zone 2 stages up to 4, but not
            // 5.
            bool isUnlocked = false;

            //clear, unlock next stage
            if (_levelUserDBInfo.zoneID < GameDataManager.GetInstance().playerData._playerdata.zoneID)
            {
                isUnlocked = true;
            }
            else if (_levelUserDBInfo.zoneID == GameDataManager.GetInstance().playerData._playerdata.zoneID)
            {
                isUnlocked = _levelUserDBInfo.stageID <= GameDataManager.GetInstance().playerData._playerdata.stageID + 1;
            }

            _imgBG.sprite = isUnlocked ? _spriteMapOn : _spriteMapOff;

            // The path line is active only for an unlocked stage that already has at least one
            // star.
            if (_curveLine)
                _curveLine.SetLineState(isUnlocked && _levelUserDBInfo.numbStar > 0);

            // Level types not listed keep the icon sprite from the prefab.
            switch (_levelBaseInfo.Type)
            {
                case LevelType.Normal:
                    _imgIcon.sprite = _spriteMapNormal;
                    break;
                case LevelType.MiniBoss:
                    _imgIcon.sprite = _spriteMapMiniBoss;
                    break;
                case LevelType.bigBoss:
                    _imgIcon.sprite = _spriteMapBoss;
                    break;
            }

            if (!isUnlocked)
            {
                _button.interactable = false;
                _button.onClick.RemoveAllListeners();

                HideAllStars();
            }
            else
            {
                _button.interactable = true;
                _button.onClick.AddListener(OnClick);
                UpdateStars(_levelUserDBInfo.numbStar);
            }
        }

        /// <summary>
        /// Sets the first amount star images to the on sprite and the rest to off, enabling each;
        /// with three images and amount 2, two are on and one off. It then repeats UpdateData's
        /// unlock test.
        /// </summary>
        void UpdateStars(int amount)
        {
            for (int i = 0; i < _imgStars.Length; i++)
            {
                _imgStars[i].sprite = i < amount ? _spriteStarOn : _spriteStarOff;

                if (!_imgStars[i].enabled)
                    _imgStars[i].enabled = true;
            }

            bool isUnlocked = false;

            //clear, unlock next stage
            if (_levelUserDBInfo.zoneID < GameDataManager.GetInstance().playerData._playerdata.zoneID)
            {
                isUnlocked = true;
            }
            else if (_levelUserDBInfo.zoneID == GameDataManager.GetInstance().playerData._playerdata.zoneID)
            {
                isUnlocked = _levelUserDBInfo.stageID <= GameDataManager.GetInstance().playerData._playerdata.stageID + 1;
            }

            if (isUnlocked && amount == 0)
            {
                // An unlocked stage with no stars is tinted red, and its alpha fades to 0.4 and
                // back every 0.5 s with no end (loop count -1, yoyo).
                _imgBG.color = Color.red;
                _imgBG.DOFade(0.4f, 0.5f).SetLoops(-1, LoopType.Yoyo);
            }
        }

        void HideAllStars()
        {
            for (int i = 0; i < _imgStars.Length; i++)
            {
                if (_imgStars[i].enabled)
                    _imgStars[i].enabled = false;
            }
        }

        public void OnClick()
        {
            GamePopupController.GetInstance().ShowPopupRaidLevel(_levelBaseInfo, _levelSaveInfo);

            PlayerPrefs.SetInt("ShowMapTutorial", 0); // click bo qua TUT     
        }
    }
}
