/*
 * Media sensor choices, transmissive or reflective, numbered one and two.
 */
namespace TalraTra.Zebra.Definition
{
    public enum SensorType_Values
    {
        Transmissive = 1,
        Reflective = 2,
    }
}
