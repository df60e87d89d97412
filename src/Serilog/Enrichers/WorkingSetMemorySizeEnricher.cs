/*
 * Adds the current process's working set, formatted, as a WorkingSetMemorySize property unless the
 * event already has one.
 */
using System.Diagnostics;
using Serilog.Core;
using Serilog.Events;

namespace Serilog.Enrichers;

internal sealed class WorkingSetMemorySizeEnricher : ILogEventEnricher
{
    public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
    {
        // A new Process object is created and disposed on every call.
        using var process = Process.GetCurrentProcess();

        // Refresh drops cached process data so the value is current.
        process.Refresh();

        var memorySizeProperty = new LogEventProperty("WorkingSetMemorySize", new ScalarValue(process.WorkingSet64.ByteCountToString()));

        logEvent.AddPropertyIfAbsent(memorySizeProperty);
    }
}
