/*
 * Declares an enum with a single member, CloseParent, equal to 0.
 */
namespace YoukiaUnity.GUI.AorUI
{
    public enum EUiSwitchType
    {
        CloseParent
    }
}
