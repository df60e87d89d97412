/*
 * Builds an SGD set command for display.password.level whose value is the chosen level converted
 * by AsString.
 */
namespace TalraTra.Zebra.Definition.Commands
{
    /// <summary>
    /// SGD: display.password.level
    /// </summary>
    public class SetDisplayPasswordLevelCommand : SetSGDCommand
    {
        public SetDisplayPasswordLevelCommand(DisplayPasswordLevel_Values level) 
            : base(new ZbrSettingToSet("display.password.level", ZbrCommandType.SGD, level.AsString()))
        {
        }
    }
}
