using System.Text;
using Microsoft.Extensions.Logging;
using System.Net.Sockets;

namespace TalraTra.Zebra.Definition
{
    /// <summary>
    /// Zebra Printer comms object using a TCP stream to the printer.
    /// </summary>
    /// <param name="stream">TCP stream to the printer</param>
    /// <param name="logger">logger object</param>
    public sealed class ZebraComms(NetworkStream stream, ILogger logger)
    {
        /// <summary>
        /// The stream comes from the caller; nothing here closes or disposes it.
        /// </summary>
        private NetworkStream networkStream = stream;
        private ILogger log = logger;

        /// <summary>
        /// Text encoding
        /// </summary>
        private readonly Encoding Encoder = Encoding.UTF8;

        /// <summary>
        /// line termination for printer commands
        /// </summary>
        private const string lineTerminator = "\r\n";

        /// <summary>
        /// devices settings are delimited when more than one setting specified
        /// </summary>
        private const string SettingDelimiter = "\"\"";

        /// <summary>
        /// Get a single setting from the printer
        /// </summary>
        /// <param name="settings">Settings to read</param>
        /// <returns>Success or not true/false </returns>
        public async Task<bool> SendZebraGetSetting(ZbrSettingBase settings, CancellationToken ct) =>
            await SendZebraGetSettings(new(1) { settings }, ct);

        /// <summary>
        /// Get multiple settings from the printer
        /// </summary>
        /// <param name="settings">Settings</param>
        /// <returns>Success path true/false</returns>
        public async Task<bool> SendZebraGetSettings(List<ZbrSettingBase> settings, CancellationToken ct)
        {
            var sb = new StringBuilder();
            // One setting uses the one-line "! U1" form. Anything else, even an empty list, is
            // sent as a "! U" block closed by "END", e.g. ! U getvar "a"\r\ngetvar "b"\r\nEND\r\n
            if (settings.Count() == 1)
            {
                sb.Append($"! U1 getvar \"{settings.First().CommandText}\"{lineTerminator}");
            }
            else
            {
                sb.Append("! U ");
                settings.ToList().ForEach((s) => sb.Append("getvar ").Append($"\"{s.CommandText}\"").Append(lineTerminator));
                sb.Append("END").Append(lineTerminator);
            }
            return await Send(Encoder.GetBytes(sb.ToString()), ct);
        }

        /// <summary>
        /// Set a single setting with the printer
        /// </summary>
        /// <param name="setting">Setting to read</param>
        /// <returns>Success or not true/false </returns>
        public async Task<bool> SendZebraSetSetting(ZbrSettingToSet setting, CancellationToken ct) =>
            await SendZebraSetSettings(new List<ZbrSettingToSet>(1) { setting }, ct);

        /// <summary>
        /// Set a multiple settings with the printer
        /// </summary>
        /// <param name="settings">Settings</param>
        /// <returns>Success path true/false</returns>
        public async Task<bool> SendZebraSetSettings(IList<ZbrSettingToSet> settings, CancellationToken ct)
        {
            var sb = new StringBuilder();
            if (settings.Count == 1)
            {
                // Name and Value go between quotes unchanged, so neither may contain a double
                // quote.
                sb.Append($"! U1 setvar \"{settings.First().Name}\" \"{settings.First().Value}\"{lineTerminator}");
            }
            else
            {
                sb.Append("! U ");
                settings.ToList().ForEach((s) => sb.Append("setvar ").Append($"\"{s.Name}\" \"{s.Value}\"").Append(lineTerminator));
                sb.Append("END").Append(lineTerminator);
            }
            return await Send(Encoder.GetBytes(sb.ToString()), ct);
        }

        /// <summary>
        /// Read a single setting from the printer
        /// </summary>
        /// <param name="requested">Setting</param>
        /// <returns>Print setting value</returns>
        public async Task<ZbrSettingValue> ReadZebraSetting(ZbrSettingBase requested, CancellationToken ct) =>
            (await ReadZebraSettings(new List<ZbrSettingBase>(1) { requested }, ct)).First();

        // read multiple settings from printer
        // that settings value of the printer are in the quoted pairs
        public async Task<IList<ZbrSettingValue>> ReadZebraSettings(IList<ZbrSettingBase> requested, CancellationToken ct)
        {
            // The reply is read in 512-byte blocks. Once a block would pass the 40960-byte end,
            // the Memory constructor in Read throws, Read returns 0 and reading stops.
            int blockSize = 512;
            var buffer = new byte[40960];
            int offset = 0;

            int expected = requested.Count();
            // Each value arrives quoted, so N settings are complete at 2N quote bytes, e.g. 6 for
            // three. The unread tail of the buffer is zero and never counts.
            while (buffer.Count(x => x == '"') < (expected * 2))
            {
                int bytesRead = await Read(buffer, offset, blockSize, ct);
                // Read returns 0 for a closed connection, a timeout, cancellation or any error.
                if (bytesRead == 0)
                    break;

                offset += bytesRead;
            }

            // At least the opening and closing quotes must have arrived.
            if (offset == 0 || offset < 2)
            {
                throw new InvalidOperationException("short read");
            }

            // remove surrounding quotes of returned string
            string[] records = Encoder.GetString(buffer, 1, offset - 2).Split(SettingDelimiter);
            // The reply "1""on" (8 bytes) is cut to 1""on and split into "1" and "on".
            if (records.Length != expected)
            {
                throw new InvalidOperationException($"requested {expected} settings but got {records.Length} settings");
            }
            // Values pair with requests by position, so the reply order must match the request
            // order.
            return records.Select((x, index) => new ZbrSettingValue(requested[index], x)).ToList();
        }

        /// <summary>
        /// Validate a Zebra Printer setting
        /// </summary>
        /// <param name="setting">Setting to validate</param>
        /// <returns>Success or not true/false </returns>
        public async Task<ZbrResultState> ValidateZebraSetting(ZbrSettingToSet setting, CancellationToken ct)
        {
            // The send result is ignored; if nothing comes back, the read throws "short read" once
            // Read gives up.
            await SendZebraGetSetting(setting, ct);
            var read = await ReadZebraSetting(setting, ct);
            return setting.Validate(read);
        }

        /// <summary>
        /// Validate set settings
        /// </summary>
        /// <param name="settings">Settings to validate</param>
        /// <returns>Dictonary of Set settings keys/validation states as valaues</returns>
        public async Task<IDictionary<ZbrSettingToSet, ZbrResultState>> ValidateZebraSettings(IList<ZbrSettingToSet> settings, CancellationToken ct)
        {
            // ZbrSettingToSet passes its Name to the base as CommandText, so this reads back the
            // names that were set.
            var zbrSettings = settings.Cast<ZbrSettingBase>().ToList();
            _ = await SendZebraGetSettings(zbrSettings, ct);
            var read = await ReadZebraSettings(zbrSettings, ct);
            // Keys use record equality, so two equal entries in settings make ToDictionary throw.
            return settings.Select((input, index) => new { index, input }).ToDictionary(x => x.input, x => x.input.Validate(read[x.index]));
        }

        /// <summary>
        /// Read a setting and check that it has the given value
        /// </summary>
        /// <param name="requested">Setting to read</param>
        /// <param name="value">Value the setting should have</param>
        /// <returns>true when the read value matches, otherwise false</returns>
        public async Task<bool> SetZebraSetting(ZbrSettingBase requested, string value, CancellationToken ct)
        {
            var settingsToRead = new List<ZbrSettingBase> { requested };

            _ = await SendZebraGetSettings(settingsToRead, ct);
            var setting = await ReadZebraSettings(settingsToRead, ct);

            return setting != null && setting.First().Value == value;
        }

        #region TCPCommsChannel

        /// <summary>
        /// Read from printer
        /// </summary>
        /// <param name="buffer">Buffer to read into from strream</param>
        /// <param name="offset">Starting from specified offset</param>
        /// <param name="blockSize">Block size</param>
        /// <returns></returns>
        private async Task<int> Read(byte[] buffer, int offset, int blockSize, CancellationToken ct)
        {
            try
            {
                // NetworkStream's ReadTimeout does not apply to async reads, so WaitAsync applies
                // it here; the default of -1 ms waits without limit.
                var bytesRead = await networkStream.ReadAsync(new Memory<byte>(buffer, offset, blockSize), ct).AsTask().WaitAsync(
                    TimeSpan.FromMilliseconds(networkStream.ReadTimeout),
                    ct);
                log.LogTrace("<< {Read}", Encoder.GetString(buffer, offset, bytesRead));
                return bytesRead;

            }
            catch (Exception e)
            {
                // Errors, timeouts and cancellation are logged and turned into 0, the same as a
                // closed connection.
                log.LogError(e, null);
                return 0;
            }
        }

        /// <summary>
        /// Send string to printer
        /// </summary>
        /// <param name="data">String to send</param>
        /// <returns>true if sucessfull</returns>
        public async Task<bool> Send(string data, CancellationToken ct) =>
            await Send(Encoder.GetBytes(data), ct);

        /// <summary>
        /// Send 
        /// </summary>
        /// <param name="buffer">buffer to send</param>
        /// <returns></returns>
        private async Task<bool> Send(byte[] buffer, CancellationToken ct)
        {
            var text = Encoder.GetString(buffer);
            // A command mentioning "password" in any case, such as a wlan.password setvar, is
            // logged only as "<redacted>".
            log.LogTrace(">> {sending}", text.Contains("password", StringComparison.OrdinalIgnoreCase) ? "<redacted>" : text);
            try
            {
                // WaitAsync only stops waiting; after a timeout the write itself may still run.
                await networkStream.WriteAsync(buffer, ct).AsTask().WaitAsync(
                    TimeSpan.FromMilliseconds(networkStream.WriteTimeout),
                    ct);
                return true;
            }
            catch (Exception e)
            {
                log.LogError(e, null);
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Copy from a source stream to the printer stream asynchronously
        /// </summary>
        /// <param name="sourceStream">Stream to read from</param>
        /// <param name="timeout">timeout to copy in specified timespan</param>
        /// <returns></returns>
        public async Task<bool> CopyFromAsync(Stream sourceStream, TimeSpan timeout, CancellationToken ct)
        {
            try
            {
                // The timeout bounds the whole copy; on failure, bytes already written stay sent.
                await sourceStream.CopyToAsync(networkStream, ct).WaitAsync(timeout, ct);
                return true;
            }
            catch (Exception e)
            {
                log.LogError(e, null);
                return false;
            }
        }


    }
}
