/// <summary>
/// Tutorial steps stored in PlayerDataModel.Tutorial, and the "ReadyTutorial" flag value.
/// </summary>
public class TutorialSeq
{
    public enum TutorialCondition
    {
        Start = 1,
        DONE_STEP_4 = 4,
        EQUIPITEM_DONE = 5,
        SUCCESS_EQUIPITEM = 6
    }
}
