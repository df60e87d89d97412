/*
 * Two ribbon low mode choices, numbered one and two, with no zero.
 */
namespace TalraTra.Zebra.Definition
{
    public enum AuxPort_RibbonLowMode_Values
    {
        Enabled = 1, //"1" Enabled
        Disabled = 2, //"2" Disabled
    }
}
