/*
 * WiFi band choices: all, 2.4 GHz or 5 GHz, numbered zero to two.
 */
namespace TalraTra.Zebra.Definition
{
    public enum WifiAllowedBand_Values
    {
        All = 0,
        Band2_4 = 1,
        Band5 = 2,
    }
}
