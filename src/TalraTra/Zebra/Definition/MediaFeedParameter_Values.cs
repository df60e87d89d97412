/*
 * Media feed choices named by single letters, numbered one to five.
 */
namespace TalraTra.Zebra.Definition
{
    public enum MediaFeedParameter_Values
    {
        F = 1,
        C = 2,
        L = 3,
        N = 4,
        S = 5,
    }
}
