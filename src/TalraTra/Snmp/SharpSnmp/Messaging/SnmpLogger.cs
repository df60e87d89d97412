using Microsoft.Extensions.Logging;

namespace TalraTra.Snmp.SharpSnmp.Messaging;

/// <summary>
/// Logs with the method and line the message comes from in front.
/// </summary>
internal interface ISnmpLogger
{
    void LogTrace(string message, string method, int line, params object?[] args);

    void LogDebug(string message, string method, int line, params object?[] args);
}

internal sealed class SnmpLogger(ILogger logger) : ISnmpLogger
{
    public void LogTrace(string message, string method, int line, params object?[] args)
        => Log(LogLevel.Trace, message, method, line, args);

    public void LogDebug(string message, string method, int line, params object?[] args)
        => Log(LogLevel.Debug, message, method, line, args);

    private void Log(LogLevel level, string message, string method, int line, object?[] args)
    {
        if (logger.IsEnabled(level))
            logger.Log(level, "{method}:{line} " + message, [method, line, .. args]);
    }
}
