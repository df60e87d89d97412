/*
 * Result outcome, with failure as zero, the enum default.
 */
namespace TalraTra.Zebra.Definition
{
    public enum ZbrResultType
    {
        Failure = 0,
        Success = 1
    }
}
