/*
 * Round states of a game and the main hero's two conditions.
 */
namespace solrezo.BaseController
{
    public enum GameStatus
    {
        Idle,
        Play,
        Pause,
        GameOver,
        Win
    }

    public enum MainHeroStatus
    {
        Normal,
        TiedUp
    }
}
