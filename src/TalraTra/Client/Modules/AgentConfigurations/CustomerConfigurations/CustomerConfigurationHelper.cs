using System.Text;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.IO.Definition.Address;

namespace TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;

/// <summary>
/// SNMP parameters of a customer configuration: port, timeouts, retries, text encoding and walk mode.
/// </summary>
public static class CustomerConfigurationHelper
{
    public static ICommonParm GetCommonParm(this CustomerConfiguration configuration, string ip, IProtocolSettings protocol)
    {
        var port = configuration.DiscoverySettings.SnmpAlternativePort > 0
            ? configuration.DiscoverySettings.SnmpAlternativePort
            : SnmpPort.Default;
        var timeouts = configuration.TimeoutSettings;
        var sendTo = new SnmpSendToOptions.Builder()
            .With(OptionsSelector.Get, timeouts.Get, Retry(timeouts.GetRetryStrategy))
            .With(OptionsSelector.Walk, timeouts.Walk, Retry(timeouts.WalkRetryStrategy))
            .Build();

        return new CommonParm(new EndPointAndOptions(SnmpEndPoint.Factory.Create(ip, port), sendTo), protocol,
            GetEncoding(configuration.ContentType));
    }

    public static SnmpWalkOptions GetWalkOptions(this CustomerConfiguration configuration)
    {
        var discovery = configuration.DiscoverySettings;
        return new SnmpWalkOptions(!discovery.UseStandardWalk, discovery.BulkBatchSize > 0 ? discovery.BulkBatchSize : 10,
            false, !discovery.UseBulkWalkV3);
    }

    /// <summary>
    /// The number of retries is the strategy's first parameter; without one the default applies.
    /// </summary>
    private static ISnmpRetry? Retry(RetryStrategy strategy) =>
        strategy?.Parameters?.FirstOrDefault() is { } first && int.TryParse(first, out var retries)
            ? new SnmpRetry(retries)
            : null;

    private static Encoding GetEncoding(string contentType)
    {
        try
        {
            return string.IsNullOrEmpty(contentType) ? Encoding.UTF8 : Encoding.GetEncoding(contentType);
        }
        catch (ArgumentException)
        {
            return Encoding.UTF8;
        }
    }
}
