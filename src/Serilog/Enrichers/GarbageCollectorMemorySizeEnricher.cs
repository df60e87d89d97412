/*
 * Adds a formatted GCMemorySize property to each log event, using a value read from the garbage
 * collector.
 */
using System;
using Serilog.Core;
using Serilog.Events;

namespace Serilog.Enrichers;

internal sealed class GarbageCollectorMemorySizeEnricher : ILogEventEnricher
{
    public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
    {
        // GetTotalAllocatedBytes counts all allocations since the process started, including
        // memory that has already been collected.
        var memorySizeProperty =
            new LogEventProperty("GCMemorySize",
                new ScalarValue(GC.GetTotalAllocatedBytes().ByteCountToString())
                );

        // An existing GCMemorySize property on the event is left unchanged.
        logEvent.AddPropertyIfAbsent(memorySizeProperty);
    }
}
