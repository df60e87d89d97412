/*
 * Builds an SGD set command that writes "on" or "off" to device.print_reprogram_2key from a bool.
 */
namespace TalraTra.Zebra.Definition.Commands
{
    public class SetDevicePrintReprogram2KeyCommand : SetSGDCommand
    {
        public SetDevicePrintReprogram2KeyCommand(bool state) 
            : base(new ZbrSettingToSet("device.print_reprogram_2key", ZbrCommandType.SGD, state ? "on" : "off"))
        {
        }
    }
}
