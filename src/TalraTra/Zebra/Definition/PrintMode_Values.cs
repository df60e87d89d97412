/*
 * Peel-off or tear-off print mode, numbered one and two.
 */
namespace TalraTra.Zebra.Definition
{
    public enum PrintMode_Values
    {
        PeelOff = 1, //"1" Peel-Off
        TearOff = 2, //"2" Tear-Off
    }
}
