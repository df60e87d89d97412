/*
 * Marks whether a setting or command travels as SGD or ZPL.
 */
namespace TalraTra.Zebra.Definition
{
    public enum ZbrCommandType
    {
        SGD = 1,
        ZPL = 2
    }
}
