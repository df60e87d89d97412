/*
 * Two reprint mode choices, numbered one and two, with no zero.
 */
namespace TalraTra.Zebra.Definition
{
    public enum AuxPort_ReprintMode_Values
    {
        Enabled = 1, //"1" Enabled
        Disabled = 2, //"2" Disabled
    }
}
