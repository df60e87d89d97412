/*
 * Builds an SGD set command writing the chosen print method to ezpl.print_method.
 */
namespace TalraTra.Zebra.Definition.Commands
{
    public class SetPrintMethodCommand : SetSGDCommand
    {
        public SetPrintMethodCommand(PrintMethod_Values value) 
            : base(new ZbrSettingToSet("ezpl.print_method", ZbrCommandType.SGD, value.AsString()))
        {
        }
    }
}
