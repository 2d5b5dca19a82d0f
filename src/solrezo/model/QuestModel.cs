/*
 * Quest definitions: each QuestModel has an id, name, description, a sequence type and a list of
 * QuestTypeModel steps. Each step carries a quest type, two request values, a target id and its
 * QuestBonusItem rewards. Nested enums name the targets and actions for gather, upgrade, shop,
 * spending and evolve quests. ListQuestModel groups the quests with a version number, and
 * GetUniqueQuestTypeID hands out step ids one above the highest in use.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using solrezo.Items;
using UnityEngine.SocialPlatforms;
using System.Linq;

namespace solrezo.model
{
    [SelectionBase]
    public class QuestModel
    {
        public QuestSequenceType SequenceType;

        public int id { get; set; }
        public string name { get; set; }
        public string description { get; set; }

        public List<QuestTypeModel> listQuestType = new List<QuestTypeModel>();

        //Get the next ID after the max one
        public int GetUniqueQuestTypeID()
        {
            // A null or empty list starts at 1. Ids 1, 2 and 5 give 6, so gaps left by removed
            // steps are not filled.
            if (listQuestType == null || listQuestType.Count == 0) return 1;
            return listQuestType.Max(q => q.Id) + 1;
        }

        //GATHER QUEST TARGET
        public enum GatherQuestTarget
        {
            Heroes,
            Allies,
            Stars,
        }

        //UPGRADE QUEST TARGET
        public enum UpgradeQuestTarget
        {
            Heroes,
            Allies,
            Items,
            Castle,
            Skill,
        }
        //SHOP QUEST TARGET
        public enum ShopQuestTarget
        {
            Something,
            Coin,
            Gem,
        }
        //SHOP QUEST ACTION
        public enum ShopQuestAction
        {
            Buy,
            Sell,
        }
        //USING QUEST TARGET
        public enum UsingQuestTarget
        {
            Coin,
            Gem,
        }

        public enum DevEvolveQuestTarget
        {
            Heroes,
            Allies,
        }
    }

    [Serializable]
    public class QuestTypeModel
    {
        /// <summary>
        /// Step id, issued by GetUniqueQuestTypeID as one above the highest in the quest.
        /// </summary>
        public int Id;
        public QuestType questType;  //Gather , use , etc.
        public int RequestValue1;
        public int RequestValue2;
        public int TargetID;

        //Reward
        public List<QuestBonusItem> RewardItems = new List<QuestBonusItem>();
    }


    [SelectionBase]
    public class ListQuestModel
    {
        public int Version;
        public List<QuestModel> listQuestModel = new List<QuestModel>();
    }
}
