/*
 * Display password levels: none, selected or all, numbered one to three.
 */
namespace TalraTra.Zebra.Definition
{
    public enum DisplayPasswordLevel_Values
    {
        None = 1,
        Selected = 2,
        All = 3
    }
}
