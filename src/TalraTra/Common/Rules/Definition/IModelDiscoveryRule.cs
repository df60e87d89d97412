/*
 * Declares a per-model rule: a model name with OIDs for its serial number and system name.
 */
namespace TalraTra.Common.Rules.Definition;

public interface IModelDiscoveryRule
{
    int Id { get; }
    string Model { get; }
    string[] SerialNumberOids { get; }
    string[] SystemNameOids { get; }
}
