/*
 * Carries the outcome of a settings read: the base success flag, result type and message, plus an
 * optional sequence of setting values. The static factories set the flag and type together, so
 * Success always pairs with true and Failure with false. ToString and ToJson render the record as
 * text or JSON.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;

namespace TalraTra.Zebra.Definition
{
    public sealed record ZbrGetSettingsResult(bool Result, ZbrResultType Type, IEnumerable<ZbrSettingValue>? Settings = null, string? Message = null) : ZbrResultState(Result, Type, Message)
    {
        public static new ZbrGetSettingsResult Succeeded(IEnumerable<ZbrSettingValue> settings) =>
            new(true, ZbrResultType.Success, settings, null);

        /// <summary>
        /// Success with Settings left null, so ToString prints an empty list after the flag.
        /// </summary>
        public static new ZbrGetSettingsResult Succeeded() =>
            new(true, ZbrResultType.Success, null, null);

        public static new ZbrGetSettingsResult Failed(string message) =>
            new(false, ZbrResultType.Failure, null, message);

        public static new ZbrGetSettingsResult Timeout() =>
            Failed("Timeout");

        public static new ZbrGetSettingsResult ConnectFailed() =>
            Failed("Connection failed");

        public static new ZbrGetSettingsResult Cancelled() =>
            Failed("Cancelled");

        public static new ZbrGetSettingsResult Exception(Exception ex) =>
            new(false, ZbrResultType.Failure, null, ex.Message);

        /// <summary>
        /// On success, each setting's text goes on its own CRLF-separated line, or nothing when
        /// Settings is null; on failure, only Message is shown.
        /// </summary>
        public override string ToString()
            => $"ZbrGetSettingsResult: {Result}: {(Result ? string.Join("\r\n", (Settings ?? Enumerable.Empty<ZbrSettingValue>()).Select(x => x.ToString())) : Message)}";

        public string ToJson(JsonSerializerOptions? options = null) => JsonSerializer.Serialize(this, options);
    }
}
