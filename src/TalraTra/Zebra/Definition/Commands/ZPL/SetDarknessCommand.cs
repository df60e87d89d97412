/*
 * Builds ZPL that sets darkness with ^~SD as two digits and saves with ^JUS; for example 5 gives
 * "^~SD05".
 */
namespace TalraTra.Zebra.Definition.Commands.ZPL
{
    public class SetDarknessCommand : SetZPLCommand
    {
        public SetDarknessCommand(int darkness) :
            base("^XA" +
                 $"\r\n^~SD{darkness.ToString("D2")}" +
                 $"\r\n^JUS\r\n" +
                 $"^XZ\r\n")

        {
            // Checked after the text is built; values outside 0 to 30 throw.
            if (darkness is < 0 or > 30)
            {
                throw new ArgumentOutOfRangeException(nameof(darkness), "Darkness value must be 0 - 30");
            }
        }
    }
}
