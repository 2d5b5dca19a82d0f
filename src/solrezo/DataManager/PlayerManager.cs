/*
 * A lazily created singleton owns one SQLite connection to the game database and uses it to load
 * and save the player record, main heroes, allies, items, crafts and quest progress rows. Quest
 * progress lives in the in-memory list _questData, which mirrors PlayerQuestData rows. Each
 * Save*Quest method finds the row matching a quest type, a target and sometimes Value2, adds to
 * the lifetime counter Value1 and the daily counter DailyCurrentValue, and stamps DailyDate with
 * today; the GetCurrent*Quest methods read those counters back. Claimed quest keys of the form
 * "questId.childId" are kept twice: as lists, and as underscore-joined strings on the player
 * record that SetPlayerData turns back into lists. Many writes are queued on
 * UnityMainThreadDispatcher instead of running at once, so a method can return before its row is
 * written.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Solrezo.Base.Extensions;
using Solrezo.DK.UI;
using solrezo.Character;
using solrezo.model;
using static solrezo.model.QuestModel;
using SQLite4Unity3d;
using UnityEngine;

namespace solrezo.DataManager
{
    /// <summary>
    /// Code reaches it through GetInstance. Fields are shared by every caller, and the quest
    /// methods assume GetPlayerData or SetPlayerData has already filled _questData and _playerdata.
    /// </summary>
    public class PlayerManager
    {
        // Static
        private static PlayerManager _instance;
        /// <summary>
        /// Every read and write in this class goes through ds._connection. It is created once per
        /// instance in Initialize.
        /// </summary>
        public DataService ds;

        /// <summary>
        /// Two-digit month, two-digit day and four-digit year joined by slashes. It is used to
        /// write every DailyDate and to read it back through ToDate, so changing it would stop rows
        /// that are already stored from matching today.
        /// </summary>
        public const string DATE_FORMAT = "MM/dd/yyyy";
        /// <summary>
        /// Database file name handed to DataService when the instance is created.
        /// </summary>
        private const string DB_NAME = "gamedata2.sqlite";

        /// <summary>
        /// Walked by position in GetPlayerData and GetListItemsDB to collect equipped item ids.
        /// This class only reads it.
        /// </summary>
        public List<MainHeroesDBModel> listMainHeroes = new List<MainHeroesDBModel>();
        /// <summary>
        /// Keyed by indexHero, as built by GetListAllyHeroes, so several allies of the same charID
        /// can coexist.
        /// </summary>
        public Dictionary<int, AllyHeroesDBModel> listAlliesHeroes = new Dictionary<int, AllyHeroesDBModel>();
        

        // Quests
        private List<PlayerQuestData> _questData = new List<PlayerQuestData>();
        /// <summary>
        /// Claimed keys for non-daily quests, in step with _playerdata.Quest. AddQuestClaimList
        /// picks its separator from this list's count, so the two must stay aligned.
        /// </summary>
        private List<string> _questClaimedData = new List<string>();
        /// <summary>
        /// Daily counterpart of _questClaimedData, in step with _playerdata.DailyQuest.
        /// </summary>
        private List<string> _dailyQuestClaimedData = new List<string>();
        /// <summary>
        /// counterIDs of items worn by any ally or main hero, rebuilt from scratch in GetPlayerData
        /// and GetListItemsDB. An id worn by two heroes appears twice.
        /// </summary>
        public List<int> listItemEquip = new List<int>();
        
        // Private
        private PlayerDataModel _playerdata;

        /// <summary>
        /// Date part of the clock, set only in Initialize. Daily reads and DailyDate stamps keep
        /// using this day for as long as the instance lives, even past midnight.
        /// </summary>
        private DateTime _currentDate;

        /// <summary>
        /// Not locked. The first call builds the instance and runs Initialize, and later calls
        /// return it. After ResetData's queued action clears _instance, the next call builds a new
        /// instance with a new DataService.
        /// </summary>
        public static PlayerManager GetInstance()
        {
            if (_instance != null) return _instance;
            _instance = new PlayerManager();
            _instance.Initialize();
            return _instance;
        }

        /// <summary>
        /// Opens the database and fixes the day used for daily quests. Only the ally table is
        /// created here; the other tables are expected to exist already.
        /// </summary>
        private void Initialize()
        {
            _currentDate = DateTime.Now.Date;
            ds = new DataService(DB_NAME);
            // Makes the ally table exist, so the Table<AllyHeroesDBModel>() reads below do not
            // fail on a new database.
            ds._connection.CreateTable<AllyHeroesDBModel>();
        }

        /// <summary>
        /// Reloads allies from the database and raises support characters' skill levels to match
        /// them. It then rebuilds listItemEquip from allies first and main heroes second, and
        /// finally loads quest rows, which may reset their daily parts.
        /// </summary>
        public void GetPlayerData()
        {
            listAlliesHeroes = GetListAllyHeroes();
            CheckAlliesHero();
            listItemEquip.Clear();
            int[] keys = listAlliesHeroes.Keys.ToArray();
            for (int i = 0; i < keys.Length; i++)
            {
                AllyHeroesDBModel model = listAlliesHeroes[keys[i]];
                // An item id of 0 or less marks an empty slot, so only positive ids are recorded.
                if(model.itemWeapon > 0)
                    listItemEquip.Add(model.itemWeapon);
                if (model.itemArmor > 0)
                    listItemEquip.Add(model.itemArmor);
                if (model.itemArtifact > 0)
                    listItemEquip.Add(model.itemArtifact);
            }

            for (int i = 0; i < listMainHeroes.Count; i++)
            {
                MainHeroesDBModel model = listMainHeroes[i];
                if (model.itemWeapon > 0)
                    listItemEquip.Add(model.itemWeapon);
                if (model.itemArmor > 0)
                    listItemEquip.Add(model.itemArmor);
                if (model.itemArtifact > 0)
                    listItemEquip.Add(model.itemArtifact);
            }
            // Runs last. It reads _playerdata and falls back to GameDataManager's record when
            // SetPlayerData has not run yet.
            UpdateQuestDatabase();
        }

        /// <summary>
        /// Formats the fixed day with DATE_FORMAT. The 5th of March gives "03/05/" followed by the
        /// year.
        /// </summary>
        public string GetCurrentDate()
        {
            return _currentDate.ToString(DATE_FORMAT);
        }

        /// <summary>
        /// Replaces listAlliesHeroes with a fresh read. That read can also rewrite the ally table
        /// when a row has indexHero 0.
        /// </summary>
        private void UpdateAllyData()
        {
            listAlliesHeroes = GetListAllyHeroes();
        }

        /// <summary>
        /// Empties the in-memory dictionary and deletes every ally row right away, not through the
        /// dispatcher.
        /// </summary>
        public void ResetAllyDataAsNew()
        {
            listAlliesHeroes = new Dictionary<int, AllyHeroesDBModel>();
            ds._connection.DeleteAll<AllyHeroesDBModel>();
        }

        /// <summary>
        /// For each support character, looks at every loaded ally row with the same charID and
        /// raises the character's first skill to the highest stored level. Characters with no
        /// skills are skipped. int.Parse throws on text that is not a whole number.
        /// </summary>
        private void CheckAlliesHero()
        {
            ListCharacter supportCharacters = GameDataManager.GetInstance().GetlistSupportCharacter();
            
            for (int i = 0; i < supportCharacters.listCharacters.Count; i++)
            {
                var character = supportCharacters.listCharacters[i];
                // The rows are keyed by indexHero. Allies of one kind share the kind's skill, so the
                // highest level saved on any of them stands; each ally's own level is read in PlayerModel.
                foreach (AllyHeroesDBModel model in listAlliesHeroes.Values.Where(m => m.charID == character.charID))
                {
                    if (character.skillList.Count > 0)
                    {
                        SkillModel skill = character.skillList[0];
                        // An empty stored level counts as 1. The value is written only to the
                        // in-memory row and is not saved here.
                        if (model.skillLevel.Length == 0)
                            model.skillLevel = "1";
                        // Math.Max only ever raises the level. A skill at 2, with allies storing
                        // "3" and "1", ends at 3; a skill already at 4 stays at 4.
                        skill.level = Math.Max(skill.level, int.Parse(model.skillLevel));
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds _questData from every stored quest row. When the fixed day is later than the
        /// player's last play time, each row's daily part is reset and saved. If the table has no
        /// rows, the method returns at once and leaves _questData as it was.
        /// </summary>
        private void UpdateQuestDatabase()
        {
            // Check if table exist
            if (!ds._connection.Table<PlayerQuestData>().Any())
                return;

            var allData = ds._connection.Table<PlayerQuestData>();
            _questData = new List<PlayerQuestData>();
            // Falls back to the player record held by GameDataManager when SetPlayerData has not
            // been called.
            if (_playerdata == null)
            {
                _playerdata = GameDataManager.GetInstance().playerData._playerdata;
            }
            DateTime lastTimePlay;
            // The last play time is read first as date plus time, and then as a date only.
            // ParseExact throws if neither format matches.
            if(!DateTime.TryParseExact(_playerdata.lastTimePlay, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out lastTimePlay))
                lastTimePlay = DateTime.ParseExact(_playerdata.lastTimePlay, DATE_FORMAT, CultureInfo.InvariantCulture);
            foreach (var questData in allData)
            {
                // Today's midnight is compared with the full last play time. A last play of
                // yesterday at 23:00 comes before it, so rows reset; a last play earlier today
                // does not. The outcome is the same for every row.
                if (_playerdata != null && _playerdata.lastTimePlay != null && _playerdata.lastTimePlay.Length > 0 && _currentDate > lastTimePlay)
                {
                    // ResetDaily receives today's date string taken from the live clock.
                    questData.ResetDaily(DateTime.Now.Date.ToString(DATE_FORMAT));
                    // The save is queued, so the in-memory row changes now and the database row
                    // changes later on the main thread.
                    SaveQuestData(questData);
                }
                _questData.Add(questData);
            }    
        }

        /// <summary>
        /// Builds the key from both ids, so 12 and 3 give "12.3". A key already in the list is
        /// ignored. Otherwise the key is appended to _playerdata.Quest, with "_" in front except
        /// for the first key (for example "12.3" and then "12.3_4.1"), and the record's save is
        /// queued.
        /// </summary>
        public void AddQuestClaimList(int questId, int questChildId)
        {
            var isExisted = false;
            var questKeyResult = $"{questId}.{questChildId}";
            foreach (var q in _questClaimedData)
            {
                if (q.Equals(questKeyResult))
                {
                    isExisted = true;
                    break;
                }                
            }

            if (isExisted)
                return;

            if (_questClaimedData.Count == 0)
                _playerdata.Quest += $"{questKeyResult}";
            else
                _playerdata.Quest += $"_{questKeyResult}";
            _questClaimedData.Add(questKeyResult);
            SavePlayerData();
        }

        /// <summary>
        /// Exact string match of "questId.childQuestId" in the daily or the lifetime claim list,
        /// picked by isDaily.
        /// </summary>
        public bool CheckQuestClaimState(bool isDaily, int questId, int childQuestId)
        {
            List<string> questClaimedData = isDaily ? _dailyQuestClaimedData : _questClaimedData;
            var questKeyResult = $"{questId}.{childQuestId}";
            return questClaimedData.Find(q => q.Equals(questKeyResult)) != null;
        }
        
        /// <summary>
        /// Same steps as AddQuestClaimList, applied to _dailyQuestClaimedData and
        /// _playerdata.DailyQuest.
        /// </summary>
        public void AddDailyQuestClaimList(int questId, int questChildId)
        {
            var isExisted = false;
            var questKeyResult = $"{questId}.{questChildId}";
            foreach (var q in _dailyQuestClaimedData)
            {
                if (q.Equals(questKeyResult))
                {
                    isExisted = true;
                    break;
                }                
            }

            if (isExisted)
                return;

            if (_dailyQuestClaimedData.Count == 0)
                _playerdata.DailyQuest += $"{questKeyResult}";
            else
                _playerdata.DailyQuest += $"_{questKeyResult}";
            _dailyQuestClaimedData.Add(questKeyResult);
            SavePlayerData();
        }

        /// <summary>
        /// Fills the claim list by splitting _playerdata.Quest on "_", so "12.3_4.1" adds "12.3"
        /// and "4.1". It appends to the existing list without clearing it, and only replaces the
        /// list when the string is null or empty.
        /// </summary>
        private void UpdateQuestClaimList()
        {
            if (_playerdata == null || string.IsNullOrEmpty(_playerdata.Quest)) 
            {
                _questClaimedData = new List<string>();
                return;
            }
                
            var QUEST_CHECK_ARRAY = _playerdata.Quest.Split('_');
            for (var i = 0; i < QUEST_CHECK_ARRAY.Length; i++)
            {
                _questClaimedData.Add(QUEST_CHECK_ARRAY[i]);
            }
        }
        
        /// <summary>
        /// Daily counterpart of UpdateQuestClaimList, reading _playerdata.DailyQuest.
        /// </summary>
        private void UpdateDailyQuestClaimList()
        {
            if (_playerdata == null || string.IsNullOrEmpty(_playerdata.DailyQuest)) 
            {
                _dailyQuestClaimedData = new List<string>();
                return;
            }
                
            var QUEST_CHECK_ARRAY = _playerdata.DailyQuest.Split('_');
            for (var i = 0; i < QUEST_CHECK_ARRAY.Length; i++)
            {
                _dailyQuestClaimedData.Add(QUEST_CHECK_ARRAY[i]);
            }
        }

        /// <summary>
        /// Deletes every quest row right away and empties both claim lists. _questData and the
        /// claim strings on _playerdata are not changed here.
        /// </summary>
        public void ResetQuestAsNew()
        {
            ds._connection.DeleteAll<PlayerQuestData>();
            if (_dailyQuestClaimedData != null)
                _dailyQuestClaimedData.Clear();
            else
                _dailyQuestClaimedData = new List<string>();
            
            if(_questClaimedData != null)
                _questClaimedData.Clear();
            else
                _questClaimedData = new List<string>();
        }

        /// <summary>
        /// data maps a kill target id to a number of kills. Each entry adds to that target's Kill
        /// row, or inserts a new row with Value2 set to -1. These updates and inserts run at once
        /// rather than being queued.
        /// </summary>
        public void SaveKillQuestData(Dictionary<int, int> data)
        {
            foreach (var map in data)
            {
                var questRow = _questData.Find(q => q.Type == QuestType.Kill.ToString() && q.TargetID == map.Key);

                if (questRow != null)
                {
                    // A row holding Value1 10 and DailyCurrentValue 2 becomes 13 and 5 after 3
                    // kills. DailyCurrentValue is added to as it stands; resetting it is left to
                    // ResetDaily.
                    questRow.Value1 += map.Value;
                    questRow.DailyDate = _currentDate.ToString(DATE_FORMAT);
                    questRow.DailyCurrentValue = questRow.DailyCurrentValue + map.Value;
                    ds._connection.Update(questRow);
                }
                else
                {
                    var newData = new PlayerQuestData
                    {
                        Type = QuestType.Kill.ToString(),
                        Value1 = map.Value,
                        Value2= -1,
                        TargetID = map.Key,
                        DailyDate = _currentDate.ToString(DATE_FORMAT),
                        DailyCurrentValue = map.Value
                    };
                    
                    // The new row goes into _questData as well as the table, so later calls in
                    // this session find it.
                    _questData.Add(newData);
                    ds._connection.Insert(newData);
                }
            }
            // Tells the quest panel to refresh claimable Kill quests, but only when a panel
            // instance exists.
            var questPanel = QuestPanel.Instance;
            if (questPanel != null)
                QuestPanel.Instance.UpdateNewClaimable(QuestType.Kill);
        }

        /// <summary>
        /// Counts one completion of stageId. It updates or inserts a CompleteStage row, with Value2
        /// set to 0 on new rows, and then notifies the quest panel if it exists.
        /// </summary>
        public void SaveCompleteStage(int stageId)
        {
            var stageData = _questData.Find(q => q.Type == QuestType.CompleteStage.ToString() && q.TargetID == stageId);
            if (stageData != null)
            {
                stageData.Value1 += 1;
                stageData.DailyDate = _currentDate.ToString(DATE_FORMAT);
                stageData.DailyCurrentValue = stageData.DailyCurrentValue + 1;
                ds._connection.Update(stageData);
            }
            else
            {
                var newData = new PlayerQuestData
                {
                    Type = QuestType.CompleteStage.ToString(),
                    Value1 = 1,
                    Value2 = 0,
                    TargetID = stageId,
                    DailyDate = _currentDate.ToString(DATE_FORMAT),
                    DailyCurrentValue = 1,
                };
                
                _questData.Add(newData);
                ds._connection.Insert(newData);
            }
            var questPanel = QuestPanel.Instance;
            if (questPanel != null)
                QuestPanel.Instance.UpdateNewClaimable(QuestType.CompleteStage);
        }

        /// <summary>
        /// Rows are keyed by target and destination together, with the destination held in Value2.
        /// Spending toward two destinations therefore builds two separate rows for one target.
        /// </summary>
        public void SaveCurrentUsingQuest(UsingQuestTarget target, CurrencyDestination destination, int value)
        {
            var questRow = _questData.Find(q => q.Type == QuestType.Using.ToString() && q.Value2 == (int)destination && q.TargetID == (int)target);
            if (questRow != null)
            {
                questRow.Value1 += value;
                questRow.DailyDate = _currentDate.ToString(DATE_FORMAT);
                questRow.DailyCurrentValue = questRow.DailyCurrentValue + value;
                ds._connection.Update(questRow);
            }
            else
            {
                var newData = new PlayerQuestData
                {
                    Type = QuestType.Using.ToString(),
                    Value1 = value,
                    Value2 = (int)destination,
                    TargetID = (int)target,
                    DailyDate = _currentDate.ToString(DATE_FORMAT),
                    DailyCurrentValue = value,
                };
                
                _questData.Add(newData);
                ds._connection.Insert(newData);
            }
            var questPanel = QuestPanel.Instance;
            if (questPanel != null)
                QuestPanel.Instance.UpdateNewClaimable(QuestType.Using);
        }

        /// <summary>
        /// Update or insert of an Upgrade row keyed by target, adding times to both counters. Any
        /// exception inside is caught and discarded, so callers never see a failure from this
        /// method.
        /// </summary>
        public void SaveCurrentUpgradeQuest(UpgradeQuestTarget target, int times = 1)
        {
            try
            {
                var questRow = _questData.Find(
                    q => q.Type == QuestType.Upgrade.ToString() && q.TargetID == (int) target);
                if (questRow != null)
                {
                    questRow.Value1 += times;
                    questRow.DailyDate = _currentDate.ToString(DATE_FORMAT);
                    questRow.DailyCurrentValue = questRow.DailyCurrentValue + times;
                    ds._connection.Update(questRow);
                }
                else
                {
                    var newData = new PlayerQuestData
                    {
                        Type = QuestType.Upgrade.ToString(),
                        Value1 = times,
                        Value2 = -1,
                        TargetID = (int) target,
                        DailyDate = _currentDate.ToString(DATE_FORMAT),
                        DailyCurrentValue = times,
                    };

                    _questData.Add(newData);
                    ds._connection.Insert(newData);
                }
                var questPanel = QuestPanel.Instance;
                if (questPanel != null)
                    QuestPanel.Instance.UpdateNewClaimable(QuestType.Upgrade);
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Same update-or-insert pattern for Evovle rows keyed by target, with Value2 -1.
        /// </summary>
        public void SaveCurrentEvovleQuest(DevEvolveQuestTarget target, int times = 1)
        {
            var questRow = _questData.Find(q => q.Type == QuestType.Evovle.ToString() && q.TargetID == (int)target);
            if (questRow != null)
            {
                questRow.Value1 += times;
                questRow.DailyDate = _currentDate.ToString(DATE_FORMAT);
                questRow.DailyCurrentValue = questRow.DailyCurrentValue + times;
                ds._connection.Update(questRow);
            }
            else
            {
                var newData = new PlayerQuestData
                {
                    Type = QuestType.Evovle.ToString(),
                    Value1 = times,
                    Value2 = -1,
                    TargetID = (int)target,
                    DailyDate = _currentDate.ToString(DATE_FORMAT),
                    DailyCurrentValue = times,
                };
                
                _questData.Add(newData);
                ds._connection.Insert(newData);
            }
            var questPanel = QuestPanel.Instance;
            if (questPanel != null)
                QuestPanel.Instance.UpdateNewClaimable(QuestType.Evovle);
        }

        /// <summary>
        /// Same pattern for Chest rows keyed by targetId. On new rows the object initializer sets
        /// the fields again after the constructor has run.
        /// </summary>
        public void SaveCurrentChestQuest(int targetId, int times = 1)
        {
            var questRow = _questData.Find(q => q.Type == QuestType.Chest.ToString() && q.TargetID == targetId);
            if (questRow != null)
            {
                questRow.Value1 += times;
                questRow.DailyDate = _currentDate.ToString(DATE_FORMAT);
                questRow.DailyCurrentValue = questRow.DailyCurrentValue + times;
                ds._connection.Update(questRow);
            }
            else
            {
                var newData = new PlayerQuestData(QuestType.Chest, times, -1, targetId)
                {
                    Type = QuestType.Chest.ToString(),
                    Value1 = times,
                    Value2 = -1,
                    TargetID = targetId,
                    DailyDate = _currentDate.ToString(DATE_FORMAT),
                    DailyCurrentValue = times,
                };

                _questData.Add(newData);
                ds._connection.Insert(newData);
            }
            var questPanel = QuestPanel.Instance;
            if (questPanel != null)
                QuestPanel.Instance.UpdateNewClaimable(QuestType.Chest);
        }

        /// <summary>
        /// Each call touches two Shop rows for the same action: the row for the given target, and
        /// the catch-all row described below. Both are looked up before either insert, so if target
        /// is ShopQuestTarget.Something, both lookups find the same row.
        /// </summary>
        public void SaveCurrentShopQuest(ShopQuestTarget target, ShopQuestAction action, int value1)
        {
            var questRow = _questData.Find(q => q.Type == QuestType.Shop.ToString() && q.TargetID == (int)target && q.Value2 == (int)action);
            // anyTargetRow is the record for target 0 with the same action. It counts calls, not
            // amounts: buying 5 of target 3 adds 5 to the target 3 record and 1 to the target 0
            // record.
            var anyTargetRow = _questData.Find(q => q.Type == QuestType.Shop.ToString() && q.TargetID == (int)ShopQuestTarget.Something && q.Value2 == (int)action);

            // Update item must value first, after ANY_ITEM
            if (questRow != null)
            {
                // The given amount goes to the specific target's row. The catch-all row further
                // down only ever gets 1.
                questRow.Value1 += value1;
                questRow.DailyDate = _currentDate.ToString(DATE_FORMAT);
                questRow.DailyCurrentValue = questRow.DailyCurrentValue + value1;
                ds._connection.Update(questRow);
            }         
            else{
                var newData = new PlayerQuestData(QuestType.Shop, value1, (int)action, (int)target)
                {
                    Type = QuestType.Shop.ToString(),
                    Value1 = value1,
                    Value2 = (int)action,
                    TargetID = (int)target,
                    DailyDate = _currentDate.ToString(DATE_FORMAT),
                    DailyCurrentValue = value1,
                };
                _questData.Add(newData);
                ds._connection.Insert(newData);
            }

            // Updates or creates the catch-all row. A new one is stored with TargetID 0 and starts
            // at 1.
            if (anyTargetRow != null)
            {
                anyTargetRow.Value1 += 1;
                anyTargetRow.DailyDate = _currentDate.ToString(DATE_FORMAT);
                anyTargetRow.DailyCurrentValue = anyTargetRow.DailyCurrentValue + 1;
                ds._connection.Update(anyTargetRow);
            }
            else
            {
                var newData = new PlayerQuestData(QuestType.Shop, 1, (int)action, 0)
                {
                    Type = QuestType.Shop.ToString(),
                    Value1 = 1,
                    Value2 = (int)action,
                    TargetID = 0,
                    DailyDate = _currentDate.ToString(DATE_FORMAT),
                    DailyCurrentValue = 1,
                };
                _questData.Add(newData);
                ds._connection.Insert(newData);
            }
            
            var questPanel = QuestPanel.Instance;
            if (questPanel != null)
                QuestPanel.Instance.UpdateNewClaimable(QuestType.Shop);
        }

        /// <summary>
        /// A targetID above 0 reads the first Kill row for that target, and 0 or below sums every
        /// Kill row. With target 5 at Value1 13 (daily 5, stamped today) and target 7 at Value1 4
        /// (daily 2, stamped earlier), the lifetime sum is 17 and the daily sum is 5.
        /// </summary>
        public int GetCurrentKillQuest(QuestSequenceType type, int targetID)
        {
            if (type == QuestSequenceType.Daily)
            {
                // For one target, the daily branch returns DailyCurrentValue, and only if the
                // record is stamped today. The sum over all targets uses DailyCurrentValue too.
                if (targetID > 0)
                    return _questData.Where(t => t.Type == QuestType.Kill.ToString()).Where(t => t.TargetID == targetID).Where(t => t.DailyDate.ToDate(DATE_FORMAT).Equals(_currentDate)).Select(t => t.DailyCurrentValue).FirstOrDefault();
                else
                    return _questData.Where(t => t.Type == QuestType.Kill.ToString() && t.DailyDate.ToDate(DATE_FORMAT).Equals(_currentDate)).Sum(t => t.DailyCurrentValue);
            }

            if (targetID > 0)
                return _questData.Where(t => t.Type == QuestType.Kill.ToString()).Where(t => t.TargetID == targetID).Select(t => t.Value1).FirstOrDefault();

            return _questData.Where(t => t.Type == QuestType.Kill.ToString()).Sum(t => t.Value1);
        }

        /// <summary>
        /// Reads the furthest stage from the player record, first taking that record from
        /// GameDataManager if it is not set.
        /// </summary>
        public int GetCurrentStageId()
        {
            if (_playerdata == null)
            {
                _playerdata = GameDataManager.GetInstance().playerData._playerdata;
            }
            return _playerdata.stageID;
        }

        /// <summary>
        /// With moreTimes false, returns the player record's stageID and ignores stageId. With
        /// moreTimes true, returns how often stageId was completed, or 0 when no row exists.
        /// </summary>
        public int GetCurrentCompleteStage(int stageId, bool moreTimes)
        {
            if (!moreTimes)
                return _playerdata.stageID;

            var stageData = _questData.Find(q => q.Type == QuestType.CompleteStage.ToString() && q.TargetID == stageId);
            return stageData?.Value1 ?? 0;
        }
        
        /// <summary>
        /// Reads live counts from game state rather than from quest rows. A target not listed in
        /// the switch gives 0.
        /// </summary>
        public int GetCurrentGatherQuest(GatherQuestTarget target)
        {
            switch (target)
            {
                case GatherQuestTarget.Heroes:
                    return GameDataManager.GetInstance().playerData.listMainCharacter.listCharacters.Count;
                case GatherQuestTarget.Allies:
                    return GameDataManager.GetInstance().playerData.listSupportCharacter.listCharacters.Count;
                case GatherQuestTarget.Stars:
                    return GameStageManager.GetInstance().TotalStar;
            }

            return 0;
        }

        /// <summary>
        /// Adds up rows across every destination for the target. Destinations at 30 and 20 give 50;
        /// daily mode counts only rows stamped today.
        /// </summary>
        public int GetCurrentUsingQuest(QuestSequenceType type, UsingQuestTarget target)
        {
            if (type == QuestSequenceType.Daily)
            {
                return _questData.Where(t => t.Type == QuestType.Using.ToString() && t.TargetID == (int)target).Where(t => t.DailyDate.ToDate(DATE_FORMAT) == _currentDate).Sum(t => t.DailyCurrentValue);
            }

            return _questData.Where(t => t.Type == QuestType.Using.ToString() && t.TargetID == (int)target).Sum(t => t.Value1);
        }

        /// <summary>
        /// Counts characters whose evolutionLevel is at least rank. Any target other than Heroes
        /// counts support characters.
        /// </summary>
        public int GetCurrentDevelopmentQuest(DevEvolveQuestTarget target, int rank)
        {
            if (target == DevEvolveQuestTarget.Heroes)
            {
                return GameDataManager.GetInstance().playerData.listMainCharacter.listCharacters.Count(hero => hero.evolutionLevel >= rank);
            }
            else
            {
                return GameDataManager.GetInstance().playerData.listSupportCharacter.listCharacters.Count(hero => hero.evolutionLevel >= rank);
            }
        }

        /// <summary>
        /// FirstOrDefault gives 0 when no row exists or, in daily mode, when the row's DailyDate is
        /// not today.
        /// </summary>
        public int GetCurrentUpgradeQuest(QuestSequenceType type, UpgradeQuestTarget target)
        {
            if (type == QuestSequenceType.Daily)
            {
                return _questData.Where(t => t.Type == QuestType.Upgrade.ToString()).Where(t => t.DailyDate.ToDate(DATE_FORMAT) == _currentDate).Where(t => t.TargetID == (int)target).Select(t => t.DailyCurrentValue).FirstOrDefault();
            }

            return _questData.Where(t => t.Type == QuestType.Upgrade.ToString()).Where(t => t.TargetID == (int)target).Select(t => t.Value1).FirstOrDefault();
        }

        /// <summary>
        /// Same reading as GetCurrentUpgradeQuest, for Evovle rows.
        /// </summary>
        public int GetCurrentEvovleQuest(QuestSequenceType type, DevEvolveQuestTarget target)
        {
            if (type == QuestSequenceType.Daily)
            {
                return _questData.Where(t => t.Type == QuestType.Evovle.ToString()).Where(t => t.DailyDate.ToDate(DATE_FORMAT) == _currentDate).Where(t => t.TargetID == (int)target).Select(t => t.DailyCurrentValue).FirstOrDefault();
            }

            return _questData.Where(t => t.Type == QuestType.Evovle.ToString()).Where(t => t.TargetID == (int)target).Select(t => t.Value1).FirstOrDefault();
        }

        /// <summary>
        /// Same reading for Chest rows keyed by targetId.
        /// </summary>
        public int GetCurrentChestQuest(QuestSequenceType type, int targetId)
        {
            if (type == QuestSequenceType.Daily)
            {
                return _questData.Where(t => t.Type == QuestType.Chest.ToString()).Where(t => t.DailyDate.ToDate(DATE_FORMAT) == _currentDate).Where(t => t.TargetID == targetId).Select(t => t.DailyCurrentValue).FirstOrDefault();
            }

            return _questData.Where(t => t.Type == QuestType.Chest.ToString()).Where(t => t.TargetID == targetId).Select(t => t.Value1).FirstOrDefault();
        }

        /// <summary>
        /// Matches on action (Value2) and target together, so the catch-all Shop row is read by
        /// passing its target.
        /// </summary>
        public int GetCurrentShopQuest(QuestSequenceType type, ShopQuestTarget target, ShopQuestAction action)
        {
            if (type == QuestSequenceType.Daily)
            {
                return _questData.Where(t => t.Type == QuestType.Shop.ToString()).Where(t => t.Value2 == (int)action).Where(t => t.TargetID == (int)target).Where(t => t.DailyDate.ToDate(DATE_FORMAT) == _currentDate).Select(t => t.DailyCurrentValue).FirstOrDefault();
            }

            return _questData.Where(t => t.Type == QuestType.Shop.ToString()).Where(t => t.Value2 == (int)action).Where(t => t.TargetID == (int)target).Select(t => t.Value1).FirstOrDefault();
        }

        /// <summary>
        /// Stores the record and fills both claim lists from its strings. The record is inserted
        /// only when the PlayerDataModel table is empty; otherwise nothing is written here, and
        /// later changes reach the table through SavePlayerData.
        /// </summary>
        public void SetPlayerData(PlayerDataModel _player)
        {
            _playerdata = _player;
            UpdateQuestClaimList();
            UpdateDailyQuestClaimList();
            // Check if table exist
            bool isExisted = ds._connection.Table<PlayerDataModel>().Any();

            if (!isExisted)
            {
                ds._connection.Insert(_player);
            }
        }

        /// <summary>
        /// Returns the first stored player row. When the table is empty it returns a new, unsaved
        /// model.
        /// </summary>
        public PlayerDataModel GetSavePlayerDataModel()
        {
            // Check if table exist
            bool isExisted = ds._connection.Table<PlayerDataModel>().Any();
            if (isExisted)
            {
                var profile = ds._connection.Table<PlayerDataModel>();
                return profile.First();
            }
            else
            {
               return new PlayerDataModel();
            }
        }

        /// <summary>
        /// Queues an update of the current record. The null check runs when the action executes,
        /// not at the call. The lock on ds is taken only in this method.
        /// </summary>
        public void SavePlayerData()
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                if (_playerdata == null) 
                    return;
                lock (ds)
                {
                    ds._connection.Update(_playerdata);
                }
            });
            return;
        }

        /// <summary>
        /// Queues an update of one quest row. Callers have usually changed the row in memory
        /// already.
        /// </summary>
        public void SaveQuestData(PlayerQuestData quest)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                if (quest == null) 
                    return;
                ds._connection.Update(quest);
            });
            return;
        }
        /// <summary>
        /// A call with no arguments binds to the parameterless overload above, so this one runs
        /// only when an argument is passed. A null dictionary throws inside the queued action on
        /// the main thread, not at the call.
        /// </summary>
        public void SavePlayerData(Dictionary<string, object> _data = null)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                if (_data == null) throw new ArgumentNullException("_data");
                if (_playerdata != null)
                    ds._connection.Update(_playerdata, _data, _playerdata.id.ToString());
            });
            return;
        }

        #region Heroes

        /// <summary>
        /// Builds a dictionary keyed by charID from every main hero row. A later row with the same
        /// charID replaces an earlier one. An empty table gives an empty dictionary.
        /// </summary>
        public Dictionary<int, MainHeroesDBModel> GetListMainHeroes()
        {
            // Check if table exist
            bool isExisted = ds._connection.Table<MainHeroesDBModel>().Any();

            if (!isExisted)
            {
              return new Dictionary<int, MainHeroesDBModel>();
            }
            
            var query = ds._connection.Table<MainHeroesDBModel>();
            Dictionary<int, MainHeroesDBModel> listMainHero = new Dictionary<int, MainHeroesDBModel>();
            foreach (var mainHero in query)
            {
                listMainHero[mainHero.charID] = mainHero;
            }
            return listMainHero;
        }

        /// <summary>
        /// Queued update-or-insert. Update happens only when exactly one row has this charID; zero
        /// matching rows lead to Insert. The return value is always false and says nothing about
        /// the write.
        /// </summary>
        public bool SaveMainHeroes(MainHeroesDBModel _hero)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                // Check exist
                bool isExisted = ds._connection.Table<MainHeroesDBModel>().Count(x => x.charID == _hero.charID) == 1;

                if (isExisted)
                {
                    ds._connection.Update(_hero);
                }
                else
                {
                    ds._connection.Insert(_hero);
                }
            });
            return false;
        }

        /// <summary>
        /// Loads allies keyed by indexHero. Rows with indexHero 0 get new numbers, and evolution
        /// levels below 1 are raised to 1 in memory. If any row was renumbered, the table is
        /// dropped, recreated and refilled at once from the dictionary, which also saves the raised
        /// levels.
        /// </summary>
        public Dictionary<int, AllyHeroesDBModel> GetListAllyHeroes()
        {
            // Check if table exist
            bool isExisted = ds._connection.Table<AllyHeroesDBModel>().Any();

            if (!isExisted)
            {
                return new Dictionary<int, AllyHeroesDBModel>();
            }

            var query = ds._connection.Table<AllyHeroesDBModel>();
            Dictionary<int, AllyHeroesDBModel> listAllyHero = new Dictionary<int, AllyHeroesDBModel>();
            
            // Max is safe because Any was checked above. Stored indexes 3, 0, 5, 0 give a start of
            // 6, so the two zero rows become 6 and 7.
            int index = query.Max(h => h.indexHero) + 1;
            bool hasError = false;
            foreach (var hero in query)
            {
                // Rows with indexHero 0 are numbered in read order, starting after the highest
                // stored indexHero, so they do not share a key with existing rows.
                if (hero.indexHero == 0)
                {
                    hero.indexHero = index;
                    ++index;
                    hasError = true;
                }
                if (hero.evolutionLevel <= 1)
                {
                    hero.evolutionLevel = 1;
                }
                
                
                // Rows that share a nonzero indexHero leave only the last one read in the
                // dictionary.
                listAllyHero[hero.indexHero] = hero;
            }

            if (hasError)
            {
                // The rewrite stores the new indexHero values, so the next load finds no zero and
                // skips this step.
                ds._connection.DropTable<AllyHeroesDBModel>();
                ds._connection.CreateTable<AllyHeroesDBModel>();
                foreach (var hero in listAllyHero.Values.ToList())
                {
                    ds._connection.Insert(hero);
                }
            }
            
            return listAllyHero;
        }

        /// <summary>
        /// Queued update-or-insert keyed by indexHero. It first raises evolutionLevel to at least
        /// 1, matching what GetListAllyHeroes does on load.
        /// </summary>
        public bool SaveAllyHeroes(AllyHeroesDBModel hero)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                if (hero.evolutionLevel < 1)
                    hero.evolutionLevel = 1;
                // Check exist
                bool isExisted = ds._connection.Table<AllyHeroesDBModel>().Count(x => x.indexHero == hero.indexHero) == 1;

                if (isExisted)
                {
                    ds._connection.Update(hero);
                }
                else
                {
                    ds._connection.Insert(hero);
                }
            });
            return false;
        }

        /// <summary>
        /// Queued. It unequips every item in the hero's slots, using GameDataManager's item
        /// dictionary, and then deletes the ally row if exactly one matches its indexHero.
        /// </summary>
        public bool RemoveAllyHeroes(AllyHeroesDBModel hero, CharacterModel heroRemoveModel)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                var items = GameDataManager.GetInstance().playerData.listAllItemsDB;
                // Unequip
                if (hero.itemWeapon > 0)
                {
                    var item = items[hero.itemWeapon];
                    item.equip = 0;
                    item._itemModel.equip = 0;
                    // SaveItems queues another action, so the item write runs after this whole
                    // block has finished.
                    SaveItems(item);
                }
                if (hero.itemArmor > 0)
                {
                    var item = items[hero.itemArmor];
                    item.equip = 0;
                    item._itemModel.equip = 0;
                    SaveItems(item);
                }
                if (hero.itemArtifact > 0)
                {
                    var item = items[hero.itemArtifact];
                    item.equip = 0;
                    item._itemModel.equip = 0;
                    SaveItems(item);
                }
                // Check exist
                bool isExisted = ds._connection.Table<AllyHeroesDBModel>().Count(x => x.indexHero == hero.indexHero) == 1;

                if (isExisted)
                {
                    ds._connection.Delete(hero);
                }
            });
            return false;
        }

        #endregion

        #region Items
        /// <summary>
        /// Returns an empty dictionary when there are no items, without touching allies. Otherwise
        /// it reloads allies, rebuilds listItemEquip in the same way as GetPlayerData, and loads
        /// items keyed by counterID.
        /// </summary>
        public Dictionary<int, ItemsDBModel> GetListItemsDB()
        {
            // Check if table exist
            bool isExisted = ds._connection.Table<ItemsDBModel>().Any();

            if (!isExisted)
            {
                return new Dictionary<int, ItemsDBModel>();
            }
            
            listAlliesHeroes = GetListAllyHeroes();
            
            listItemEquip.Clear();
            int[] keys = listAlliesHeroes.Keys.ToArray();
            for (int i = 0; i < keys.Length; i++)
            {
                AllyHeroesDBModel model = listAlliesHeroes[keys[i]];
                if(model.itemWeapon > 0)
                    listItemEquip.Add(model.itemWeapon);
                if (model.itemArmor > 0)
                    listItemEquip.Add(model.itemArmor);
                if (model.itemArtifact > 0)
                    listItemEquip.Add(model.itemArtifact);
            }

            for (int i = 0; i < listMainHeroes.Count; i++)
            {
                MainHeroesDBModel model = listMainHeroes[i];
                if (model.itemWeapon > 0)
                    listItemEquip.Add(model.itemWeapon);
                if (model.itemArmor > 0)
                    listItemEquip.Add(model.itemArmor);
                if (model.itemArtifact > 0)
                    listItemEquip.Add(model.itemArtifact);
            }
            
            var query = ds._connection.Table<ItemsDBModel>();
            Dictionary<int, ItemsDBModel> listItemDB = new Dictionary<int, ItemsDBModel>();
            foreach (var col in query)
            {
                listItemDB[col.counterID] = col;
                // The equip flag is recomputed in memory from who wears the item, and not saved.
                // An item whose counterID 42 is an ally's weapon gets 1, and every unworn item
                // gets 0.
                if (listItemEquip.Contains(col.counterID))
                {
                    col.equip = 1;
                }
                else
                {
                    col.equip = 0;
                }
            }
            return listItemDB;
        }
        
        /// <summary>
        /// Queued update-or-insert keyed by counterID. The return value is always false.
        /// </summary>
        public bool SaveItems(ItemsDBModel items)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                // Check exist
                bool isExisted = ds._connection.Table<ItemsDBModel>().Count(x => x.counterID == items.counterID) == 1;

                if (isExisted)
                {
                    ds._connection.Update(items);
                }
                else
                {
                    ds._connection.Insert(items);
                }
            });
            return false;
        }

        /// <summary>
        /// Queued. It acts only when exactly one row has this counterID: a numb of 0 or less
        /// deletes the row, and 2 updates it to the remaining count.
        /// </summary>
        public bool RemoveItems(ItemsDBModel items)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                bool isExisted = ds._connection.Table<ItemsDBModel>().Count(x => x.counterID == items.counterID) == 1;

                if (isExisted)
                {
                    if (items.numb <= 0)
                        ds._connection.Delete(items);
                    else
                        ds._connection.Update(items);
                }
            });
            return false;
        }
        #endregion

        #region Crafts
        
        /// <summary>
        /// Returns null, not an empty list, when the craft table has no rows, so callers must check
        /// for null.
        /// </summary>
        public List<CraftDBModel> GetListCraft()
        {
            // Check if table exist
            bool isExisted = ds._connection.Table<CraftDBModel>().Any();

            if (!isExisted)
            {
                return null;
            }
            
            return ds._connection.Table<CraftDBModel>().ToList();
        }
        
        /// <summary>
        /// Queued update-or-insert keyed by the craft's id.
        /// </summary>
        public bool SaveCraft(CraftDBModel craft)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                // Check exist
                bool isExisted = ds._connection.Table<CraftDBModel>().Count(x => x.id == craft.id) == 1;

                if (isExisted)
                {
                    ds._connection.Update(craft);
                }
                else
                {
                    ds._connection.Insert(craft);
                }
            });
            return false;
        }

        /// <summary>
        /// Deletes right away instead of queuing, and only when exactly one row has this id. The
        /// return value is always false.
        /// </summary>
        public bool RemoveCraft(CraftDBModel craft)
        {
            bool isExisted = ds._connection.Table<CraftDBModel>().Count(x => x.id == craft.id) == 1;

            if (isExisted)
            {
                ds._connection.Delete(craft);
            }
            return false;
        }
        #endregion

        #region HeroInfo

        /// <summary>
        /// Reads GameDataManager's in-memory dictionary, not the database, and gives null for an
        /// unknown id.
        /// </summary>
        public MainHeroesDBModel GetMainHeroWithID(int heroID)
        {
            var mainHeroList = GameDataManager.GetInstance().playerData.listMainHeroesDB;
            if (mainHeroList.ContainsKey(heroID))
                return mainHeroList[heroID];
            return null;
        }
        
        #endregion

        /// <summary>
        /// Queued. It deletes every row of heroes, items, allies, crafts and quests, but not the
        /// player record, and then clears the singleton. Code still holding the old instance keeps
        /// its old connection and lists.
        /// </summary>
        public void ResetData()
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                ds._connection.DeleteAll<MainHeroesDBModel>();
                ds._connection.DeleteAll<ItemsDBModel>();
                ds._connection.DeleteAll<AllyHeroesDBModel>();
                ds._connection.DeleteAll<CraftDBModel>();
                ds._connection.DeleteAll<PlayerQuestData>();
                _instance = null;
                return;
            });
        }
        
        /// <summary>
        /// Empties the daily claim list and resets the daily part of every loaded quest row,
        /// queuing a save for each. _playerdata.DailyQuest is not changed here. The date comes from
        /// the live clock rather than from _currentDate.
        /// </summary>
        public void ResetDailyQuest()
        {
            if (_dailyQuestClaimedData != null)
                _dailyQuestClaimedData.Clear();
            else
                _dailyQuestClaimedData = new List<string>();
            
            for (int i = 0; i < _questData.Count; i++)
            {
                var item = _questData[i];
                item.ResetDaily(DateTime.Now.Date.ToString(DATE_FORMAT));
                SaveQuestData(_questData[i]);
            }
        }
    }
}
