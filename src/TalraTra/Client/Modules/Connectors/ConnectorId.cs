/*
 * Wraps a connector's string identifier so two instances compare by value.
 */
namespace TalraTra.Client.Modules.Connectors;

public record ConnectorId(string Value);
