/*
 * Builds an SGD set command writing "on" or "off" to ip.telnet.enable from a bool.
 */
namespace TalraTra.Zebra.Definition.Commands
{
    public class SetTelnetStateCommand : SetSGDCommand
    {
        public SetTelnetStateCommand(bool state) : base(new ZbrSettingToSet(
            "ip.telnet.enable",
            ZbrCommandType.SGD,
            state ? "on" : "off"))
        {
        }
    }
}
