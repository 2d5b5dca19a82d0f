/*
 * Hosts the quest window. On start or first show it builds one QuestCell per story quest and per
 * daily quest from GameDataManager, and it keeps a single count of claimable quests that drives
 * the notification badges. It is a scene singleton reached through Instance: QuestCell uses it to
 * check daily completion and to refresh after a claim, and RewardGroup uses it for the reward
 * prefab. Show and Hide toggle the canvas and raycaster around animator triggers, and the two
 * toggles switch which list is visible. The count is either recomputed from all cells or adjusted
 * step by step, and every change ends in UpdateNotificationsBadge.
 */
using System.Collections.Generic;
using System.Linq;
using solrezo.DataManager;
using solrezo;
using DG.Tweening;
using solrezo.model;
using UnityEngine;
using UnityEngine.UI;

namespace Solrezo.DK.UI
{
    public class QuestPanel : MonoBehaviour
    {
        #region Variables.............
        
        [Header("UI references")] 
        [SerializeField] private Transform _mainContent;
        [SerializeField] private TMPro.TMP_Text _txtTitle;
        [SerializeField] private Transform _progressionQuestContent;
        [SerializeField] private Transform _dailyQuestContent;
        [SerializeField] private Animator _anim;
        private Canvas _canvas;
        private UnityEngine.UI.GraphicRaycaster _graphicCaster;
        
        [SerializeField] private Toggle _toggleStory;
        [SerializeField] private Toggle _toggleDaily;
        [SerializeField] private Button _btnClose;

        [Header("Button Daily")] 
        [SerializeField] private GameObject _btnDaily;
        [SerializeField] private Text[] _txtDailyNotification;

        [Space(10)] 
        [SerializeField] private GameObject _questCellPrefab;
        /// <summary>
        /// Reward icon prefab that RewardGroup instantiates, so this panel must exist before any
        /// cell shows rewards.
        /// </summary>
        public GameObject RewardCellPrefab;
        
        /// <summary>
        /// Cells in creation order, matching the data lists. Their sibling order in the layout can
        /// differ because cells move themselves to the top or bottom.
        /// </summary>
        private List<QuestCell> _progressionQuestCells = new List<QuestCell>();
        private List<QuestCell> _dailyQuestCells = new List<QuestCell>();

        /// <summary>
        /// Guards Init so that cells are built only once.
        /// </summary>
        private bool _isInited;
        /// <summary>
        /// Number of quests with a reward ready to claim, shown on the badges. RemoveNotification
        /// keeps it at zero or above.
        /// </summary>
        private int _currentNotification;
        private const string SHOW_TRIGGER = "Show";
        private const string HIDE_TRIGGER = "Hide";

        #endregion

        #region Singleton

        public static QuestPanel Instance { get; private set; }

        private void Awake()
        {
            // The first instance becomes Instance; any later one destroys its game object.
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
            _canvas = GetComponent<Canvas>();
            _graphicCaster = GetComponent<GraphicRaycaster>();
        }

        #endregion
        
        #region Methods ...............
        
        
        private void Start()
        {
            _btnClose.onClick.AddListener(Hide);
            // Builds the cells at scene start. Show also calls Init, which returns early once the
            // cells exist.
            Init();
        }

        public void Show()
        {
            _canvas.enabled = true;
            _graphicCaster.enabled = true;
            _anim.SetTrigger(SHOW_TRIGGER);
            // The cells already exist, so every cell is refreshed and the badge is recounted from
            // the fresh data.
            if (_isInited)
            {
                UpdateData();
                UpdateNotifications(true);
            }
            else
            {
                Init();
            }          
        }

        public void Hide()
        {
            _anim.SetTrigger(HIDE_TRIGGER);
            // The canvas and raycaster are turned off only when the 0.33 s tween completes, so the
            // hide animation plays while the canvas still renders.
            transform.DOScale(1, 0.33f).OnComplete(() =>
            {
                _canvas.enabled = false;
                _graphicCaster.enabled = false;
            });
        }

        public void OnToggleStoryChanged()
        {
            // The object two levels above each content transform is what gets shown or hidden.
            _progressionQuestContent.parent.parent.gameObject.SetActive(true);
            _dailyQuestContent.parent.parent.gameObject.SetActive(false);
        }

        public void OnToggleDailyChanged()
        {
            _progressionQuestContent.parent.parent.gameObject.SetActive(false);
            _dailyQuestContent.parent.parent.gameObject.SetActive(true);
        }

        public void UpdateData()
        {
            for (var i = 0; i < _progressionQuestCells.Count; i++)
            {
                _progressionQuestCells[i].UpdateData();
            }

            for (var i = 0; i < _dailyQuestCells.Count; i++)
            {
                _dailyQuestCells[i].UpdateData();
            }
        }

        public bool CheckAllDailyIsCompleted()
        {
            // Every daily cell except those whose last child is CompleteAllDaily must be fully
            // done. With no such cells, All returns true.
            return _dailyQuestCells.Where(cell => !cell.IsTheLastDailyQuest()).All(cell => cell.CheckIsDone());
        }

        public void GetClaimableTotal()
        {
            // Recounts from scratch. A cell counts when it is claimable, has been updated at least
            // once, and is not fully done. The result is stored in _currentNotification rather
            // than returned.
            _currentNotification = 0;
            foreach (QuestCell cell in _progressionQuestCells)
            {
                if (cell.CheckClaimable() && cell.CheckUpdatedData() && !cell.CheckIsDone())
                {
                    _currentNotification++;
                }
            }
            
            foreach (QuestCell cell in _dailyQuestCells)
            {
                if (cell.CheckClaimable() && cell.CheckUpdatedData() && !cell.CheckIsDone())
                {
                    _currentNotification++;
                }
            }
        }

        /// <summary>
        /// Only cells whose current child has the given type are checked. The first call reads the
        /// stored flag and the second recomputes it, so only a change from not claimable to
        /// claimable adds one; cells that were already claimable are not counted again.
        /// </summary>
        public void UpdateNewClaimable(QuestType type)
        {
            for (var i = 0; i < _progressionQuestCells.Count; i++)
            {
                if (_progressionQuestCells[i].GetCurrentChildQuest().questType == type)
                {
                    if (!_progressionQuestCells[i].CheckClaimable() && _progressionQuestCells[i].CheckClaimable(true))
                    {
                        _currentNotification++;
                    }
                }
            }
            
            for (var i = 0; i < _dailyQuestCells.Count; i++)
            {
                if (_dailyQuestCells[i].GetCurrentChildQuest().questType == type)
                {
                    if (!_dailyQuestCells[i].CheckClaimable() && _dailyQuestCells[i].CheckClaimable(true))
                    {
                        _currentNotification++;
                    }
                }
            }
            UpdateNotificationsBadge();
        }

        public void UpdateNotifications(bool updateFromData = false)
        {
            if (updateFromData)
            {
                GetClaimableTotal();
            }
            UpdateNotificationsBadge();
        }

        public void UpdateNotificationsBadge()
        {
            // Any positive count shows the daily button and every badge parent with the number;
            // zero hides them.
            if (_currentNotification <= 0)
            {
                _btnDaily.gameObject.SetActive(false);
            }
            else
            {
                _btnDaily.gameObject.SetActive(true);
            }

            for (var i = 0; i < _txtDailyNotification.Length; i++)
            {
                _txtDailyNotification[i].text = _currentNotification.ToString();
                _txtDailyNotification[i].transform.parent.gameObject.SetActive(_currentNotification > 0);
            }
        }

        public void RemoveNotification(int count)
        {
            // Lowers the count but never below zero; for example, removing 3 with 1 left gives 0.
            if (_currentNotification <= count)
            {
                _currentNotification = 0;
            }
            else
            {
                _currentNotification-=count;
            }
            UpdateNotificationsBadge();
        }

        private void Init()
        {
            if (_isInited)
            {
                return;
            }
            
            _progressionQuestContent.parent.parent.gameObject.SetActive(true);
            _dailyQuestContent.parent.parent.gameObject.SetActive(false);
            _progressionQuestCells.Clear();
            _dailyQuestCells.Clear();
            var questModels = GameDataManager.GetInstance().GetListQuestModel().listQuestModel;
            var dailyModels = GameDataManager.GetInstance().GetListDailyQuestModel().listQuestModel;
            // Each cell runs Init before it is added to its list, so any CompleteAllDaily check
            // made during Init sees only the daily cells added before it.
            for (int index = 0; index < questModels.Count; index++)
            {
                var go = Instantiate(_questCellPrefab);
                go.name = questModels[index].name;
                var cell = go.GetComponent<QuestCell>();
                cell.Init(questModels[index]);
                go.SetActive(true);
                _progressionQuestCells.Add(cell);
                // Assigning the parent keeps the world scale, so localScale is reset to one
                // afterward.
                go.transform.parent = _progressionQuestContent;
                go.transform.localScale = Vector3.one;
            }

            for (int index = 0; index < dailyModels.Count; index++)
            {
                var go = Instantiate(_questCellPrefab);
                go.name = dailyModels[index].name;
                var cell= go.GetComponent<QuestCell>();
                cell.Init(dailyModels[index]);
                go.SetActive(true);
                _dailyQuestCells.Add(cell);
                go.transform.parent = _dailyQuestContent;
                go.transform.localScale = Vector3.one;
            }

            // The badge count is computed only after every cell exists.
            UpdateNotifications(true);
            _isInited = true;
        }

        private void SortQuestList()
        {
        }
        #endregion
        
        
    }
}
