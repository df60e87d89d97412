// Stand-in for the backend: its storage. Answers are protobuf JSON files read on every request
// (<DataFolder>/<customerCode>/<file>, else <DataFolder>/default/<file>), posts are appended to one
// log file as JSON lines, and remote commands are files in the queue folder.
using System.Collections.Concurrent;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Google.Protobuf;

namespace Backend;

public sealed class BackendStore
{
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web) { Converters = { new JsonStringEnumConverter() } };
    private readonly object logLock = new();
    private readonly object queueLock = new();
    private readonly ConcurrentDictionary<string, int> printerIds = new();
    private int lastPrinterId;

    public BackendStore(string dataFolder, string queueFolder, string postLog)
    {
        DataFolder = dataFolder;
        QueueFolder = queueFolder;
        PostLog = postLog;
        Directory.CreateDirectory(queueFolder);
        Directory.CreateDirectory(Path.GetDirectoryName(postLog)!);
    }

    public string DataFolder { get; }
    public string QueueFolder { get; }
    public string PostLog { get; }

    /// <summary>
    /// The customer's own file when its folder has one, else the default one; an empty message
    /// when neither exists.
    /// </summary>
    public T Read<T>(string customerCode, string fileName) where T : IMessage<T>, new()
    {
        var path = FindFile(customerCode, fileName);
        return path is null ? new T() : JsonParser.Default.Parse<T>(File.ReadAllText(path));
    }

    /// <summary>
    /// A plain JSON data file (enums by name), found as Read finds its files; default when neither
    /// exists.
    /// </summary>
    public T? ReadJson<T>(string customerCode, string fileName) =>
        FindFile(customerCode, fileName) is { } path
            ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), JsonOptions)
            : default;

    public bool HasCustomerFolder(string customerCode) =>
        customerCode.Length > 0 && Directory.Exists(CustomerFolder(customerCode));

    public void Append(string rpc, string customerCode, string identifier, IMessage request)
    {
        var line = $"{{\"time\":{Quote(DateTime.UtcNow.ToString("o"))},\"rpc\":{Quote(rpc)},"
            + $"\"customerCode\":{Quote(customerCode)},\"identifier\":{Quote(identifier)},"
            + $"\"request\":{JsonFormatter.Default.Format(request)}}}";
        lock (logLock)
        {
            File.AppendAllText(PostLog, line + "\n");
        }
    }

    /// <summary>
    /// Every queued command file's text, oldest name first; each file handed out moves to sent/.
    /// </summary>
    public List<string> TakeQueuedCommands()
    {
        var messages = new List<string>();
        lock (queueLock)
        {
            var sent = Path.Combine(QueueFolder, "sent");
            foreach (var file in Directory.GetFiles(QueueFolder, "*.json").Order(StringComparer.Ordinal))
            {
                messages.Add(File.ReadAllText(file));
                Directory.CreateDirectory(sent);
                File.Move(file, Path.Combine(sent, Path.GetFileName(file)), overwrite: true);
            }
        }
        return messages;
    }

    /// <summary>
    /// The same printer (customer code and MAC, else serial number, else IP address) keeps its id;
    /// a new one gets the next number.
    /// </summary>
    public int PrinterId(string customerCode, string printerKey) =>
        printerIds.GetOrAdd($"{customerCode}|{printerKey}", _ => Interlocked.Increment(ref lastPrinterId));

    /// <summary>
    /// A stable positive id derived from a text (FNV-1a), so the same customer code always gets
    /// the same ids.
    /// </summary>
    public static int DerivedId(string text)
    {
        uint hash = 2166136261;
        foreach (var b in Encoding.UTF8.GetBytes(text))
        {
            hash = (hash ^ b) * 16777619;
        }
        return (int)(hash % 1_000_000) + 1;
    }

    private string? FindFile(string customerCode, string fileName)
    {
        if (customerCode.Length > 0 && Path.Combine(CustomerFolder(customerCode), fileName) is var own && File.Exists(own))
        {
            return own;
        }
        var fallback = Path.Combine(DataFolder, "default", fileName);
        return File.Exists(fallback) ? fallback : null;
    }

    private string CustomerFolder(string customerCode) => Path.Combine(DataFolder, Path.GetFileName(customerCode));

    private static string Quote(string value) => JsonSerializer.Serialize(value);
}
