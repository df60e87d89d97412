/*
 * Message record that carries a SetProxyModel from the HTTP transport namespace.
 */
using TalraTra.Client.Modules.Connectors.Transports.Http;

namespace TalraTra.Client.Modules.Connectors;

public record SetProxyCommand(SetProxyModel ProxyModel);
