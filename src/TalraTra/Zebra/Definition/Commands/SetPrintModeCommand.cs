/*
 * Builds an SGD set command for media.printmode, passing both the value and its expected response.
 */
namespace TalraTra.Zebra.Definition.Commands
{
    public class SetPrintModeCommand : SetSGDCommand
    {
        public SetPrintModeCommand(PrintMode_Values value)
            : base(new ZbrSettingToSet("media.printmode", ZbrCommandType.SGD, value.AsString(), value.AsResponse()))
        {
        }
    }
}
