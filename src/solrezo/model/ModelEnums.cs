/*
 * Plain enums for enemy, level, level mode and quest kinds and quest sequences, each numbered from
 * 0 in the order written.
 */
namespace solrezo.model
{
    public enum EnemyType
    {
        Normal,
        Boss
    }

    public enum LevelType
    {
        /// <summary>
        /// NONE is 0, so an unassigned LevelType reads as NONE.
        /// </summary>
        NONE,
        Normal,
        MiniBoss,
        bigBoss
    }

    // follows listLevelModeSelect in RaidLevelController
    public enum LevelMode
    {
        Easy,
        Normal,
        Hard
    }

    // names are stored in PlayerQuestData.Type
    public enum QuestType
    {
        Kill,
        CompleteStage,
        Gather,
        Using,
        Upgrade,
        Developement,
        Evovle,
        Chest,
        Shop,
        CompleteAllDaily
    }

    public enum QuestSequenceType
    {
        Progression,
        Daily
    }
}
