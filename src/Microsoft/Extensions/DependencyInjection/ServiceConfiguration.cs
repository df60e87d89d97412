/*
 * Registers UdpSocketFactory as the singleton IUdpSocketFactory, leaving any IUdpSocketFactory
 * registration already in the collection untouched.
 */
using TalraTra.Snmp.IO;
using TalraTra.Snmp.IO.Definition;

using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class ServiceConfiguration
    {
        public static void AddSnmpIo(this IServiceCollection services)
        {
            services.TryAddSingleton<IUdpSocketFactory, UdpSocketFactory>();
        }
    }
}
