/*
 * Builds ZPL text with two formats. The first sends ^MPM and saves settings with ^JUS. The second
 * sets the password with ^KP and saves again. The pin is checked only after the text is built, and
 * a non-integer pin or one longer than four characters, such as "12345", throws.
 */
using TalraTra.Zebra.Definition.Commands.ZPL;

namespace TalraTra.Zebra.Definition.Commands
{
    public class DefinePasswordAndResetCommand : SetZPLCommand
    {
        public DefinePasswordAndResetCommand(string pin) : base("^XA" + 
            $"\r\n^MPM" +
            $"\r\n^JUS" +                       //save settings to disk
            $"\r\n^XZ" + 
            $"\r\n^XA" +                        //new format
            $"\r\n^KP{pin}" +                   //password
            $"\r\n^JUS" +
            $"\r\n^XZ\r\n")
        {
           if(!int.TryParse(pin, out _))
            {
                throw new ArgumentOutOfRangeException(nameof(pin), "Pin is not an integer");
            }
           if(pin.Length > 4)
            {
                throw new ArgumentOutOfRangeException(nameof(pin), "Pin must be no longer than 4 digits");
            }
        }
    }
}
