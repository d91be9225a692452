/*
 * Declares an enum where Confirm, Sure and Cost are 0, 1 and 2.
 */
namespace YoukiaUnity
{
    public enum PopView_Type
    {
        Confirm,
        Sure,
        Cost
    }
}
