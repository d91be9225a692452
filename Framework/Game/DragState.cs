/*
 * Holds one int constant, InWorld, whose value is 0.
 */
namespace YoukiaUnity.Tools
{
    // TreasureInfoPanel.State.
    public static class DragState
    {
        public const int InWorld = 0;
    }
}
