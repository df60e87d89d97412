/*
 * Holds a string extension that parses an int and returns 0 when parsing fails, including on null.
 */
namespace TalraTra.Common.Services
{
    internal static class Helper
    {
        internal static int TryGetIntOrDefault(this string item)
        {
            if (!int.TryParse(item, out int result))
            {
                return 0;
            }

            return result;
        }
    }
}
