namespace TalraTra.Snmp.Definition;

/// <summary>
/// The kind of request options are chosen for. SnmpGet (get and get-next requests) falls back to
/// Get's options and SnmpBulk to Walk's when they are not set.
/// </summary>
public enum OptionsSelector
{
    Get,
    Walk,
    SnmpGet,
    SnmpBulk
}

public interface ISnmpTimeout
{
    int ValueAsMilliSeconds { get; }
}

public interface ISnmpRetry
{
    /// <summary>
    /// Runs attempt(0), attempt(1)... until isFinal accepts a result or the retries are used up;
    /// then whenExhausted is returned.
    /// </summary>
    ValueTask<T> ExecuteAsync<T>(Func<int, ValueTask<T>> attempt, Func<T, bool> isFinal, T whenExhausted);
}

public interface ISnmpSendToOption
{
    ISnmpTimeout Timeout { get; }
    ISnmpRetry Retry { get; }
}

public interface ISnmpSendToOptions
{
    ISnmpSendToOption For(OptionsSelector selector);
}

public record SnmpTimeout(int ValueAsMilliSeconds) : ISnmpTimeout
{
    public override string ToString() => $"{ValueAsMilliSeconds} ms";
}

/// <summary>
/// Retries a request up to Retries more times.
/// </summary>
public record SnmpRetry(int Retries) : ISnmpRetry
{
    public async ValueTask<T> ExecuteAsync<T>(Func<int, ValueTask<T>> attempt, Func<T, bool> isFinal, T whenExhausted)
    {
        for (var n = 0; n <= Retries; n++)
        {
            var result = await attempt(n).ConfigureAwait(false);
            if (isFinal(result))
                return result;
        }
        return whenExhausted;
    }
}

public sealed class SnmpSendToOptions : ISnmpSendToOptions
{
    public const int DefaultTimeoutMilliSeconds = 3000;
    public const int DefaultRetries = 1;

    private static readonly ISnmpSendToOption Default = new Option(new SnmpTimeout(DefaultTimeoutMilliSeconds), new SnmpRetry(DefaultRetries));

    private readonly IReadOnlyDictionary<OptionsSelector, ISnmpSendToOption> options;

    private SnmpSendToOptions(IReadOnlyDictionary<OptionsSelector, ISnmpSendToOption> options)
    {
        this.options = options;
    }

    public ISnmpSendToOption For(OptionsSelector selector)
    {
        if (options.TryGetValue(selector, out var option))
            return option;
        var fallback = selector switch
        {
            OptionsSelector.SnmpGet => OptionsSelector.Get,
            OptionsSelector.SnmpBulk => OptionsSelector.Walk,
            _ => selector
        };
        return options.TryGetValue(fallback, out option) ? option : Default;
    }

    private sealed record Option(ISnmpTimeout Timeout, ISnmpRetry Retry) : ISnmpSendToOption;

    public sealed class Builder
    {
        private readonly Dictionary<OptionsSelector, ISnmpSendToOption> options = new();

        /// <summary>
        /// A missing or non-positive timeout (milliseconds) takes the default, a missing retry the
        /// default retry.
        /// </summary>
        public Builder With(OptionsSelector selector, int? timeout, ISnmpRetry? retry)
        {
            options[selector] = new Option(
                new SnmpTimeout(timeout is > 0 ? timeout.Value : DefaultTimeoutMilliSeconds),
                retry ?? new SnmpRetry(DefaultRetries));
            return this;
        }

        public SnmpSendToOptions Build() => new(new Dictionary<OptionsSelector, ISnmpSendToOption>(options));
    }
}
