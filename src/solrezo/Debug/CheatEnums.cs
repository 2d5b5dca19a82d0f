/*
 * A one-member button action enum and two cheat panel kinds.
 */
namespace Solrezo.Debug
{
    public enum ButtonAction
    {
        Click
    }

    public enum CheatPanelType
    {
        Ingame,
        UI
    }
}
