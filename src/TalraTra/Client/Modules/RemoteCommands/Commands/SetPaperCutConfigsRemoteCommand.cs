/*
 * Carries a PaperCut configuration for one customer ID, handing CommandId and Otp on to the
 * RemoteCommand base record.
 */
using TalraTra.Client.Modules.AgentConfigurations.Customers;

namespace TalraTra.Client.Modules.RemoteCommands.Commands;

public record SetPaperCutConfigsRemoteCommand(string CommandId, int CustomerId, PaperCutConfig PapercutConfig, string Otp) : RemoteCommand(CommandId, Otp);
