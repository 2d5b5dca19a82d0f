/*
 * Drives one row of the quest list. Given a quest made of ordered child quests, it finds the first
 * child the player has not claimed, reads that child's progress from PlayerManager, and fills the
 * title, progress text, dot bar, reward icons and action button. UpdateData walks the children and
 * calls UpdateCurrentProgressionContent, which sets the shared fields _currentQuest, _canClaim and
 * _currentProgression before the ratio is passed to the dot bar. QuestPanel creates each cell,
 * calls Init once and UpdateData later, then reads the state back through the Check methods to
 * count claimable quests. The button either claims the reward through GameItemManager or switches
 * to the home tab tied to the quest type.
 */
using System;
using solrezo;
using solrezo.DataManager;
using solrezo.BaseController;
using solrezo.model;
using Solrezo.Base;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Solrezo.DK.UI
{
    public class QuestCell : MonoBehaviour
    {
        #region Variables........
        
        [Header("UI references")] 
        [SerializeField] private TMP_Text _txtTitle;
        [SerializeField] private TMP_Text _txtContent;
        [SerializeField] private QuestProgressionGroup _progressionGroup;
        [SerializeField] private RewardGroup _rewardGroup;
        [SerializeField] private Button _btnClaim;
        [SerializeField] private TMP_Text _txtClaimButton;
        [Header("Button Sprites")] 
        [SerializeField] private Sprite _spriteDone;
        [SerializeField] private Sprite _spriteClaimable;
        [SerializeField] private Sprite _spriteNavigation;
        
        /// <summary>
        /// Parent quest set by Init. Every other method reads it, so Init must run before
        /// UpdateData.
        /// </summary>
        private QuestModel _quest;
        /// <summary>
        /// The child quest currently shown. It is the first unclaimed child, or the last child when
        /// all are claimed. ClaimReward and NavigateTo act on it, and QuestPanel reads its type.
        /// </summary>
        private QuestTypeModel _currentQuest;
        
        /// <summary>
        /// False until UpdateData has finished at least once. QuestPanel only counts cells where it
        /// is true.
        /// </summary>
        private bool _updatedData;
        /// <summary>
        /// True only when the last child quest has been claimed.
        /// </summary>
        private bool _questIsDone;
        /// <summary>
        /// Whether the shown child has reached its target. It is set in
        /// UpdateCurrentProgressionContent and read through CheckClaimable.
        /// </summary>
        private bool _canClaim;
        /// <summary>
        /// Progress ratio of current over target for the shown child, e.g. 3 kills of 10 gives 0.3.
        /// It can exceed 1, and QuestProgressionGroup clamps it.
        /// </summary>
        private float _currentProgression;

        #endregion
        
        public void Init(QuestModel quest)
        {
            // A null quest leaves the cell unchanged.
            if (quest == null)
            {
                return;
            }

            _quest = quest;

            // Stays disabled until UpdateCurrentProgressionContent decides the button state.
            _btnClaim.interactable = false;
            UpdateData();
        }

        public void UpdateData()
        {
            // Cleared while the cell is being rebuilt and set again at the end.
            _updatedData = false;
            
            _txtTitle.text = _quest.name;
            _txtContent.text = _quest.description;

            // Children are claimed in order. Example with three children where the first two are
            // claimed: indices 0 and 1 are passed over, index 2 becomes current, and the dots show
            // two Done and the third partly filled.
            for (var i = 0; i < _quest.listQuestType.Count; i++)
            {
                // The daily flag selects which set of claims PlayerManager checks for this quest
                // and child id.
                if (PlayerManager.GetInstance().CheckQuestClaimState(_quest.SequenceType == QuestSequenceType.Daily,_quest.id, _quest.listQuestType[i].Id))
                {
                    // All children are claimed, so the last one is shown as done with every dot
                    // filled. The cell then moves to the bottom of its list; this runs after the
                    // content update, so it overrides any move to the top.
                    if (i == _quest.listQuestType.Count - 1)
                    {
                        _progressionGroup.UpdateProgression(i + 1, _quest.listQuestType.Count, true);
                        UpdateCurrentProgressionContent(_quest.listQuestType[i], true);
                        _questIsDone = true;
                        transform.SetAsLastSibling();
                        break;
                    }

                    // A claimed child that is not the last, so the loop goes on to the next one.
                    _questIsDone = false;
                }
                else
                {
                    // The first unclaimed child becomes current. Its content is computed first
                    // because that sets _currentProgression, which the dot bar call below needs
                    // for the partial fill.
                    UpdateCurrentProgressionContent(_quest.listQuestType[i], false);
                    _progressionGroup.UpdateProgression(i + 1, _quest.listQuestType.Count, false, _currentProgression);
                    _questIsDone = false;
                    break;
                }
            }

            _updatedData = true;
        }

        public bool CheckUpdatedData() => _updatedData;
        public bool CheckIsDone() => _questIsDone;

        /// <summary>
        /// With updateData true, the whole cell is recomputed first; otherwise this returns the
        /// value from the last update. QuestPanel calls it both ways in a row to detect a change
        /// from not claimable to claimable.
        /// </summary>
        public bool CheckClaimable(bool updateData = false)
        {
            if (updateData)
            {
                UpdateData();
            }
            return _canClaim;
        }

        /// <summary>
        /// True for a daily quest whose final child is of type CompleteAllDaily. QuestPanel leaves
        /// such cells out when it checks whether every daily quest is done.
        /// </summary>
        public bool IsTheLastDailyQuest()
        {
            return _quest.SequenceType == QuestSequenceType.Daily &&
                   _quest.listQuestType[_quest.listQuestType.Count - 1].questType == QuestType.CompleteAllDaily;
        }

        public QuestTypeModel GetCurrentChildQuest() => _currentQuest;

        /// <summary>
        /// Computes the current count, claimability, progress ratio and progress text for one child
        /// quest, then refreshes the reward icons and the button. In most cases RequestValue1 is
        /// the target count and TargetID picks what is counted.
        /// </summary>
        private void UpdateCurrentProgressionContent(QuestTypeModel quest, bool claimed)
        {
            _currentQuest = quest;
            string progression;
            int current;
            string target;
            switch (quest.questType)
            {
                #region Kill

                case QuestType.Kill:
                    // Kill, Using, Upgrade, Evovle, Chest and Shop pass the parent's sequence type
                    // to their PlayerManager count; Gather and Development do not.
                    current = PlayerManager.GetInstance().GetCurrentKillQuest(_quest.SequenceType, quest.TargetID);
                    _canClaim = current >= quest.RequestValue1;
                    _currentProgression = (float)current / quest.RequestValue1;

                    // A TargetID of zero or below counts any enemy; a positive TargetID names one
                    // enemy.
                    progression = quest.TargetID <= 0 ? $"Kill <color=orange>{current}/{quest.RequestValue1}</color> Enemies" : $"Kill <color=orange>{current}/{quest.RequestValue1}</color> Enemy {quest.TargetID}";
                    break;

                #endregion
                #region CompleteStage

                case QuestType.CompleteStage:
                    current = PlayerManager.GetInstance().GetCurrentStageId();
                    // A RequestValue1 above 1 means stage TargetID must be cleared that many
                    // times. The player must also have reached that stage.
                    if (quest.RequestValue1 > 1)//Complete several times
                    {
                        var progress = PlayerManager.GetInstance().GetCurrentCompleteStage(quest.TargetID, true);
                        
                        _canClaim = current >= quest.TargetID && progress >= quest.RequestValue1;
                        _currentProgression = (float) progress / quest.RequestValue1;
                        progression = $"Complete stage <color=orange>{quest.TargetID}</color> - <color=orange>{progress}/{quest.RequestValue1}</color> times";
                    }
                    else//Just complete once
                    {
                        // A single clear is claimable once the current stage id reaches TargetID.
                        // For example, stage 3 with target 5 gives a ratio of 0.6, and stage 7
                        // gives 1.4, which the dot bar clamps to 1.
                        _canClaim = current >= quest.TargetID;
                        _currentProgression = (float) current / quest.TargetID;
                        progression = $"Complete stage <color=orange>{quest.TargetID}</color> ";
                    }
                    
                    break;
                #endregion
                #region Gather

                case QuestType.Gather:
                    // TargetID is cast to the gather target. Values outside the named cases
                    // display as "???", as in the other target switches.
                    var target1 = (QuestModel.GatherQuestTarget) quest.TargetID;
                    current = PlayerManager.GetInstance().GetCurrentGatherQuest(target1);
                    switch (target1)
                    {
                        case QuestModel.GatherQuestTarget.Heroes:
                            target = "Heroes";
                            break;
                        case QuestModel.GatherQuestTarget.Allies:
                            target = "Allies";
                            break;
                        case QuestModel.GatherQuestTarget.Stars:
                            target = "Stars";
                            break;
                        default:
                            target = "???";
                            break;
                    }
                    _canClaim = current >= quest.RequestValue1;
                    _currentProgression = (float) current / quest.RequestValue1;
                    progression = $"Gather <color=orange>{current}/{quest.RequestValue1}</color> {target}";
                    break;
                #endregion
                #region Using

                case QuestType.Using:
                    var target2 = (QuestModel.UsingQuestTarget) quest.TargetID;
                    current = PlayerManager.GetInstance().GetCurrentUsingQuest(_quest.SequenceType, target2);
                    switch (target2)
                    {
                        case QuestModel.UsingQuestTarget.Coin:
                            target = "Coins";
                            break;
                        case QuestModel.UsingQuestTarget.Gem:
                            target = "Gems";
                            break;
                        default:
                            target = "???";
                            break;
                    }
                    _canClaim = current >= quest.RequestValue1;
                    _currentProgression = (float) current / quest.RequestValue1;
                    progression = $"Using <color=orange>{current}/{quest.RequestValue1}</color> {target}";
                    break;

                #endregion
                #region Development

                case QuestType.Developement:
                    // RequestValue2 is the minimum rank. It is passed to the count query and shown
                    // in the text.
                    var target3 = (QuestModel.DevEvolveQuestTarget) quest.TargetID;
                    current =
                        PlayerManager.GetInstance().GetCurrentDevelopmentQuest(target3, quest.RequestValue2);
                    switch (target3)
                    {
                        case QuestModel.DevEvolveQuestTarget.Heroes:
                            target = "Heroes";
                            break;
                        case QuestModel.DevEvolveQuestTarget.Allies:
                            target = "Allies";
                            break;
                        default:
                            target = "???";
                            break;
                    }
                    _canClaim = current >= quest.RequestValue1;
                    _currentProgression = (float) current / quest.RequestValue1;
                    progression =
                        $"Have <color=orange>{current}/{quest.RequestValue1}</color> {target} with rank >= {quest.RequestValue2}";
                    break;

                #endregion
                #region Upgrade

                case QuestType.Upgrade:
                    var target4 = (QuestModel.UpgradeQuestTarget) quest.TargetID;
                    current = PlayerManager.GetInstance().GetCurrentUpgradeQuest(_quest.SequenceType, target4);
                    switch (target4)
                    {
                        case QuestModel.UpgradeQuestTarget.Heroes:
                            target = "Heroes";
                            break;
                        case QuestModel.UpgradeQuestTarget.Allies:
                            target = "Allies";
                            break;
                        case QuestModel.UpgradeQuestTarget.Items:
                            target = "Items";
                            break;
                        case QuestModel.UpgradeQuestTarget.Castle:
                            target = "Castle";
                            break;
                        case QuestModel.UpgradeQuestTarget.Skill:
                            target = "Skills";
                            break;
                        default:
                            target = "???";
                            break;
                    }
                    _canClaim = current >= quest.RequestValue1;
                    _currentProgression = (float) current / quest.RequestValue1;
                    progression = $"Upgrade {target} <color=orange>{current}/{quest.RequestValue1}</color> times";
                    break;

                #endregion
                #region Evovle

                case QuestType.Evovle:
                    var target5 = (QuestModel.DevEvolveQuestTarget) quest.TargetID;
                    current = PlayerManager.GetInstance().GetCurrentEvovleQuest(_quest.SequenceType, target5);
                    switch (target5)
                    {
                        case QuestModel.DevEvolveQuestTarget.Heroes:
                            target = "Heroes";
                            break;
                        case QuestModel.DevEvolveQuestTarget.Allies:
                            target = "Allies";
                            break;
                        default:
                            target = "???";
                            break;
                    }
                    _canClaim = current >= quest.RequestValue1;
                    _currentProgression = (float) current / quest.RequestValue1;
                    progression = $"Evovle {target} <color=orange>{current}/{quest.RequestValue1}</color> times";
                    break;

                #endregion
                #region Chest

                case QuestType.Chest:
                    current = PlayerManager.GetInstance()
                        .GetCurrentChestQuest(_quest.SequenceType, quest.TargetID);
                    // TargetID 0 shows Normal Chest; any other value shows Epic Chest.
                    target = quest.TargetID == 0 ? "Normal Chest" : "Epic Chest";
                    _canClaim = current >= quest.RequestValue1;
                    _currentProgression = (float) current / quest.RequestValue1;
                    progression =
                        $"open <color=orange>{current}/{quest.RequestValue1}</color> {target}";
                    break;

                #endregion
                #region Shop

                case QuestType.Shop:
                    var target6 = (QuestModel.ShopQuestTarget) quest.TargetID;
                    // RequestValue2 holds the shop action. Any value other than Buy is shown as
                    // Sell.
                    var target7 = (QuestModel.ShopQuestAction) quest.RequestValue2;

                    current = PlayerManager.GetInstance()
                        .GetCurrentShopQuest(_quest.SequenceType, target6, target7);
                    var action = target7 == QuestModel.ShopQuestAction.Buy ? "Buy" : "Sell";
                    if (target6 == QuestModel.ShopQuestTarget.Something)
                    {
                        _canClaim = current >= quest.RequestValue1;
                        progression =
                            $"{action} Something in shop <color=orange>{current}/{quest.RequestValue1}</color> times";
                    }
                    else
                    {
                        target = target6 == QuestModel.ShopQuestTarget.Coin ? "Coins" : "Gems";
                        _canClaim = current >= quest.RequestValue1;
                        progression =
                            $"{action} <color=orange>{current}/{quest.RequestValue1}</color> {target}";
                    }
                    _currentProgression = (float) current / quest.RequestValue1;
                    break;

                #endregion
                #region CompleteAllDaily

                // Claimable only when the panel reports every other daily quest cell as done. The
                // text is the quest description, and _currentProgression is left as it was.
                case QuestType.CompleteAllDaily:
                    _canClaim = QuestPanel.Instance.CheckAllDailyIsCompleted();
                    progression = _quest.description;
                    break;

                #endregion
                // Unknown quest types throw, after _currentQuest has already been set.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // A claimable cell moves to the top of its list.
            if (_canClaim)
            {
                transform.SetAsFirstSibling();
            }
            
            _txtContent.text = progression;
            UpdateRewardInfo(quest);
            // Listeners are cleared first so that repeated updates never stack more than one
            // handler on the button.
            _btnClaim.onClick.RemoveAllListeners();
            // The button has three states: claimed shows Done and is disabled, claimable shows
            // Claim, and otherwise Go navigates to where the progress is made.
            if (claimed)
            {
                _btnClaim.image.sprite = _spriteDone;
                _btnClaim.interactable = false;
                _txtClaimButton.text = "Done";
            }
            else
            {
                if (_canClaim)
                {
                    _txtClaimButton.text = "Claim";
                    _btnClaim.image.sprite = _spriteClaimable;
                    _btnClaim.interactable = true;
                    _btnClaim.onClick.AddListener(ClaimReward);
                }
                else
                {
                    _txtClaimButton.text = "Go";
                    _btnClaim.image.sprite = _spriteNavigation;
                    _btnClaim.interactable = true;
                    _btnClaim.onClick.AddListener(NavigateTo);
                }
            }
        }

        private void UpdateRewardInfo(QuestTypeModel quest)
        {
            _rewardGroup.UpdateData(quest.RewardItems);
        }

        /// <summary>
        /// Sends the daily flag, the shown child and the quest id to GameItemManager. When the
        /// claim completes, the badge count drops by one and every cell is refreshed, which moves
        /// this cell on to its next child quest.
        /// </summary>
        private void ClaimReward()
        {
            GameItemManager.GetInstance().ClaimQuestReward(_quest.SequenceType == QuestSequenceType.Daily,_currentQuest, _quest.id,()=>
            {
                QuestPanel.Instance.RemoveNotification(1);
                QuestPanel.Instance.UpdateData();
            });
        }

        private void NavigateTo()
        {
            // Before tutorial step 8, the panel only closes without switching tabs.
            if (GameDataManager.GetInstance().playerData._playerdata.Tutorial < 8)
            {
                QuestPanel.Instance.Hide();
                return;
            }
            switch (_currentQuest.questType)
            {
                case QuestType.Kill:
                case QuestType.CompleteStage:
                    HomeController.GetInstance().ShowTab(GameTabbar.Tabbar.Fight);
                    break;
                case QuestType.Using:
                case QuestType.Chest:
                case QuestType.Shop:
                    HomeController.GetInstance().ShowTab(GameTabbar.Tabbar.Shop);
                    break;
                case QuestType.Developement:
                    // TargetID 0 opens Heroes and 1 opens Upgrade. Any other value switches no
                    // tab, but the panel still closes below.
                    switch (_currentQuest.TargetID)
                    {
                        case 0:
                            HomeController.GetInstance().ShowTab(GameTabbar.Tabbar.Heroes);
                            break;
                        case 1:
                            HomeController.GetInstance().ShowTab(GameTabbar.Tabbar.Upgrade);
                            break;
                    }
                    break;
                case QuestType.Upgrade:
                    // TargetID 0 and 4 open Heroes, 1 and 3 open Upgrade, and 2 opens Craft.
                    switch (_currentQuest.TargetID)
                    {
                        case 0:
                        case 4:
                            HomeController.GetInstance().ShowTab(GameTabbar.Tabbar.Heroes);
                            break;
                        case 3:
                        case 1:
                            HomeController.GetInstance().ShowTab(GameTabbar.Tabbar.Upgrade);
                            break;
                        case 2:
                            HomeController.GetInstance().ShowTab(GameTabbar.Tabbar.Craft);
                            break;
                    }
                    break;
                case QuestType.Evovle:
                    switch (_currentQuest.TargetID)
                    {
                        case 0:
                            HomeController.GetInstance().ShowTab(GameTabbar.Tabbar.Heroes);
                            break;
                        case 1:
                            HomeController.GetInstance().ShowTab(GameTabbar.Tabbar.Upgrade);
                            break;
                    }
                    break;
                // These types have no destination tab, so the panel only closes.
                case QuestType.CompleteAllDaily:
                case QuestType.Gather:
                    break;
                
                default:
                    throw new ArgumentOutOfRangeException();
            }
            QuestPanel.Instance.Hide();
        }
    }
}
