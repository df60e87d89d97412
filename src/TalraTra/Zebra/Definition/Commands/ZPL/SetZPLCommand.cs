/*
 * Sends its command text unchanged as ZPL. Validate reports success without reading anything back,
 * so commands built on this class are not checked against the printer here.
 */
namespace TalraTra.Zebra.Definition.Commands.ZPL
{
    public class SetZPLCommand : ZbrCommandBase
    {
        public SetZPLCommand(string commandText) : base(commandText, ZbrCommandType.ZPL)
        {
        }
        public override async Task<bool> Send(ZebraComms stream, TimeSpan timeout, CancellationToken ct)
        {
            return await stream.Send(CommandText, ct);
        }

        public override async Task<ZbrCommandResult> Validate(ZebraComms stream, TimeSpan timeout, CancellationToken ct)
        {
            return await Task.FromResult(ZbrCommandResult.FromSingle(this, ZbrResultState.Succeeded()));
        }
    }
}
