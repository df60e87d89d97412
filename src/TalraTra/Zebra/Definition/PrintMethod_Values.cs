/*
 * Print method choices, thermal or direct, numbered one and two.
 */
namespace TalraTra.Zebra.Definition
{
    public enum PrintMethod_Values
    {
        Thermal = 1,
        Direct = 2,
    }
}
