/*
 * Adds the current process's private memory size, formatted, as a MemorySize property unless the
 * event already has one.
 */
using System.Diagnostics;
using Serilog.Core;
using Serilog.Events;

namespace Serilog.Enrichers;

internal sealed class MemorySizeEnricher : ILogEventEnricher
{
    public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
    {
        using var process = Process.GetCurrentProcess();

        // Refresh drops cached process data so the size read next is current.
        process.Refresh();

        var memorySizeProperty = new LogEventProperty("MemorySize", new ScalarValue(process.PrivateMemorySize64.ByteCountToString()));

        logEvent.AddPropertyIfAbsent(memorySizeProperty);
    }
}
