/*
 * Builds an SGD set command writing "on" or "off" to ip.ftp.enable.
 */
namespace TalraTra.Zebra.Definition.Commands
{
    public class SetFtpStateCommand : SetSGDCommand
    {
        public SetFtpStateCommand(bool state) : base(new(
            "ip.ftp.enable",
            ZbrCommandType.SGD,
            state ? "on" : "off"))
        {
        }
    }
}
