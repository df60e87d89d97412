/*
 * Adds shared constants: the "?" marker and three ZPL templates for password, darkness and
 * auxiliary port, each saved with ^JUS.
 */
namespace TalraTra.Zebra.Definition
{
    public static partial class ZbrCommandStrings
    {
        public const string SettingNotFound = "?"; // Zebra specific

        public const string ZPL_DefinePasswordCommand = "^XA\r\n^MPM\r\n^JUS\r\n^XZ\r\n^XA\r\n^KP{0}\r\n^JUS\r\n^XZ\r\n";
        public const string ZPL_SetDarkness = "^XA\r\n^~SD{0}\r\n^JUS\r\n^XZ\r\n";
        /// <summary>
        /// Six placeholders, {0} to {5}, fill the comma-separated ^JJ parameters in order.
        /// </summary>
        public const string ZPL_SetAuxiliaryPort = "^XA\r\n^JJ{0},{1},{2},{3},{4},{5}\r\n^JUS\r\n^XZ\r\n";
    }
}
