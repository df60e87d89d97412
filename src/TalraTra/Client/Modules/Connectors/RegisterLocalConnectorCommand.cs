/*
 * Message record with no data; its type alone tells what is requested.
 */
namespace TalraTra.Client.Modules.Connectors;

public record RegisterLocalConnectorCommand;
