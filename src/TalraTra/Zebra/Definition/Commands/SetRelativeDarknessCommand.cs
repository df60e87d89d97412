/*
 * Builds an SGD set command writing the given string unchanged to zpl.relative_darkness.
 */
namespace TalraTra.Zebra.Definition.Commands
{
    public class SetRelativeDarknessCommand : SetSGDCommand
    {
        public SetRelativeDarknessCommand(string value) :
            base(new ZbrSettingToSet("zpl.relative_darkness", ZbrCommandType.SGD, value))
        {
        }
    }
}
