/*
 * Creates the MIB MAC lookup service, wired to a new MacAddressDiscoveryService.
 */
using TalraTra.Common.Services.Definition;

namespace TalraTra.Common.Services;

public class TryGetMacFromMibServiceFactory
{
    //Create correct service internally
    public static ITryGetMacFromMibService Create()
        => new TryGetMacFromMibService(new MacAddressDiscoveryService());
}
