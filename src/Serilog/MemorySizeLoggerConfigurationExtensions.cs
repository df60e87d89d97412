/*
 * Public entry points that register the four memory enrichers on a logger configuration. Each one
 * rejects a null argument and returns the configuration so calls can be chained.
 */
using System;
using Serilog.Configuration;
using Serilog.Enrichers;

namespace Serilog;

public static class MemorySizeLoggerConfigurationExtensions
{
    /// <summary>
    /// Adds the process's private memory size as MemorySize.
    /// </summary>
    public static LoggerConfiguration WithMemorySize(this LoggerEnrichmentConfiguration enrichmentConfiguration)
    {
        if (enrichmentConfiguration == null)
            throw new ArgumentNullException(nameof(enrichmentConfiguration));

        // With<T> creates one enricher instance. It holds no state, so every event still gets a
        // fresh reading.
        return enrichmentConfiguration.With<MemorySizeEnricher>();
    }

    /// <summary>
    /// Adds cumulative garbage-collector allocated bytes as GCMemorySize.
    /// </summary>
    public static LoggerConfiguration WithGCMemorySize(this LoggerEnrichmentConfiguration enrichmentConfiguration)
    {
        ArgumentNullException.ThrowIfNull(enrichmentConfiguration);

        return enrichmentConfiguration.With<GarbageCollectorMemorySizeEnricher>();
    }

    /// <summary>
    /// Adds the process's working set as WorkingSetMemorySize.
    /// </summary>
    public static LoggerConfiguration WithWorkingSetMemorySize(this LoggerEnrichmentConfiguration enrichmentConfiguration)
    {
        ArgumentNullException.ThrowIfNull(enrichmentConfiguration);

        return enrichmentConfiguration.With<WorkingSetMemorySizeEnricher>();
    }

    /// <summary>
    /// Adds the process's virtual memory size as VirtualMemorySize.
    /// </summary>
    public static LoggerConfiguration WithVirtualMemorySize(this LoggerEnrichmentConfiguration enrichmentConfiguration)
    {
        ArgumentNullException.ThrowIfNull(enrichmentConfiguration);

        return enrichmentConfiguration.With<VirtualMemorySizeEnricher>();
    }
}
