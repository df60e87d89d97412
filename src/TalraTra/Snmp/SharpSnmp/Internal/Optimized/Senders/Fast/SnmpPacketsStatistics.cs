/*
 * Accumulates counters for SNMP traffic and renders them as text lines. Senders call OnPending for
 * each packet sent. Each packet then ends in one of OnOk, OnTimeout or the two unmatched-packet
 * callbacks, and each of these lowers the pending count. Late replies go through OnOkAfterTimeout,
 * which feeds only latency histograms. A single SemaphoreSlim serializes the updates.
 * LogStatistics returns nothing unless OnPending ran since its previous call. Otherwise it emits
 * totals, byte sizes scaled to K, M or G, averages, percentages of sent packets and the latency
 * bucket breakdowns.
 */
using System.Text;

using SyriVik.Snmp;

using TalraTra.Snmp.Definition;
using TalraTra.Snmp.IO.Definition.Address;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast;

internal class SnmpPacketsStatistics : ISnmpPacketsStatistics, ISnmpPacketsStatisticsLogger, ISnmpPacketsStatisticsOptions
    {
    /// <summary>
    /// A latency histogram with ascending upper bounds. Each sample goes into the first bucket
    /// whose bound is at least the sample, and samples beyond the last bound go into other.
    /// </summary>
    private class LatencyStatistics
        {
        /// <summary>
        /// Bounds are compared with latencies computed from TickCount64 differences, so they are in
        /// milliseconds. Their ascending order matters because OnLatency stops at the first bound
        /// that fits.
        /// </summary>
        public static List<int> okBuckets = [10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 200, 300, 400, 500, 600, 1000, 2000, 3000, 4000, 5000, 6000, 7000, 8000, 9000, 10000, 20000, 30000, 40000, 50000, 60000];
        public static List<int> okAfterTimeout = [500, 600, 700, 800, 900, 1000, 2000, 3000, 4000, 5000, 6000, 7000, 8000, 9000, 10000, 20000, 30000, 40000, 50000, 60000];
        /// <summary>
        /// Same bounds as okAfterTimeout. These are used for the per-address sections that are kept
        /// only while the detailed option is on.
        /// </summary>
        public static List<int> okAfterTimeoutDetailed = [500, 600, 700, 800, 900, 1000, 2000, 3000, 4000, 5000, 6000, 7000, 8000, 9000, 10000, 20000, 30000, 40000, 50000, 60000];

        private long totalDataPoint;
        private TimeTicks_Values totalTime;
        /// <summary>
        /// Counts samples larger than the last bound. These still add to totalDataPoint and
        /// totalTime.
        /// </summary>
        private long other;

        private class LatencyBucket
            {
            public TimeTicks_Values Max;
            public long Count;
            }
        private readonly List<LatencyBucket> buckets;
        private readonly string header;
        public LatencyStatistics(List<int> intervals, string header)
            {
            // Each interval becomes a bucket with its Count starting at zero.
            this.buckets = intervals.Select(p => new LatencyBucket() { Max = p }).ToList();
            this.header = header;
            }
        public bool Any()
            {
            // Looks only at bucket counts. A histogram whose samples all fell into other therefore
            // reports false, and the caller skips its section.
            return buckets.Any(p => p.Count > 0);
            }
        /// <summary>
        /// Bounds are inclusive. A sample of 45 lands in the 50 bucket, 50 also lands in the 50
        /// bucket, and 70000 exceeds 60000 and is counted in other.
        /// </summary>
        public void OnLatency(TimeTicks_Values latency)
            {
            totalDataPoint++;
            totalTime += latency;
            for (var i = 0; i < buckets.Count; i++)
                {
                var thisBucket = buckets[i];
                if (latency <= thisBucket.Max)
                    {
                    thisBucket.Count++;
                    return;
                    }
                }
            other++;
            }

            /// <summary>
            /// Returns the header followed by one line per non-empty bucket, then the other line if
            /// it is nonzero, then the average. The average divides totalTime by totalDataPoint and
            /// is printed only when there is at least one sample, so there is no division by zero.
            /// </summary>
            public List<string> LogStatistics(int indent)
                {
                List<string> lines = [header];
                // Runs the formatting action and adds its line only when print is true. This lets
                // each line state its own condition.
                void Next(Action<StringBuilder> action, bool print = true)
                    {
                    if (!print)
                        {
                        return;
                        }
                    StringBuilder sb = new();
                    action(sb);
                    lines.Add(sb.ToString());
                    }
                    foreach (var bucket in buckets.Where(p => p.Count > 0))
                    {
                    void printNext(StringBuilder sb) => sb.Append(Tabs(indent))
                        .Append($"Latency < {bucket.Max,4}:  ")
                        .Append($"{bucket.Count,20} packets");
                    Next(printNext, print: true);
                    }
                void printOther(StringBuilder sb) => sb.Append(Tabs(indent))
                        .Append("Latency  other:  ")
                        .Append($"{other,20} packets");
                Next(printOther, print: other > 0);

                void printAvg(StringBuilder sb) => sb.Append(Tabs(indent))
                        .Append("Latency    Avg:  ")
                        .Append($"{totalTime/totalDataPoint,20} msec");
                Next(printAvg, print: totalDataPoint > 0);

                return lines;
                }
        }

    /// <summary>
    /// Two histograms are kept. One is for replies matched in time, and one is for replies that
    /// arrived after their request had already timed out.
    /// </summary>
    private readonly LatencyStatistics okLatencyStatistics = new(LatencyStatistics.okBuckets, "Ok Latency breakdown:");
    private readonly LatencyStatistics okAfterTimeoutLatencyStatistics = new(LatencyStatistics.okAfterTimeout, "Ok after Timeout Latency breakdown:");
    /// <summary>
    /// Holds one histogram per address. Entries are added only while
    /// useOkAfterTimeoutLatencyDetailed is true and are never removed.
    /// </summary>
    private readonly Dictionary<SnmpAddress, LatencyStatistics> okAfterTimeoutLatencyStatisticsDetails = new ();

    private long totalSend;
    private long totalMessageSizeSend;
    private long totalMessageSizeReceived;
    private long maxPending;
    /// <summary>
    /// The number of packets in flight. OnPending raises it, while OnOk and every failure reason
    /// lower it. maxPending records its peak.
    /// </summary>
    private long pending;
    private long ok;
    /// <summary>
    /// Set by OnPending and cleared by LogStatistics, so output is produced only when something was
    /// sent since the last report.
    /// </summary>
    private bool changed = false;
    private enum FailReason
        {
        OnTimeout,
        OnPacketWithoutCorrespondingAddress,
        OnPacketWithoutCorrespondingMessageId
        }
    /// <summary>
    /// Holds one counter per FailReason, and OnFail selects the counter to increment.
    /// </summary>
    private struct Fail
        {
        public long timeout;
        public long noAddress;
        public long noMessageId;
        }
    private Fail fail;

    private bool useOkAfterTimeoutLatencyDetailed = false;
    /// <summary>
    /// Binary units are used to scale byte totals, so K is 1024 bytes and M is 1048576 bytes.
    /// </summary>
    private const long K = 1_024;
    private const long M = 1_024 * 1_024;
    private const long G = 1_024 * 1_024 * 1_024;
    private const long T = 1_024L * 1_024 * 1_024 * 1_024;
    private const string TOTAL_SEND_____ = "Total send:      ";
    private const string TOTAL_SEND_SIZE = "Total send size: ";
    private const string AVG_SIZE_______ = "Avg send size:   ";
    private const string PENDING_MAX____ = "Pending Max:     ";
    private const string PENDING_CURRENT = "Pending Current: ";
    private const string OK_____________ = "Ok:              ";
    private const string OK_SIZE________ = "Ok size:         ";
    private const string AVG_OK_SIZE____ = "Avg Ok size:     ";
    private const string FAIL_TIMEOUT___ = "Fail-Timeout:    ";
    private const string FAIL_NO_ADDRESS = "Fail-No Address: ";
    private const string FAIL_NO_MSG_ID_ = "Fail-No MsgId:   ";
    /// <summary>
    /// Has an initial and maximum count of 1, so only one caller at a time updates the counters and
    /// the per-address dictionary.
    /// </summary>
    private readonly System.Threading.SemaphoreSlim semaphoreSlim = new (1,1);


    public SnmpPacketsStatistics()
        {
        }
    public void OnOk(TimeTicks_Values latency, long messageSize)
        {
        // Received bytes are accumulated only here, so replies that arrive after a timeout add
        // nothing to Ok size.
        semaphoreSlim.Wait();
        pending--;
        ok++;
        okLatencyStatistics.OnLatency(latency);
        totalMessageSizeReceived += messageSize;
        semaphoreSlim.Release();
        }

    public void OnPending(long messageSize)
        {
        // Is set before the semaphore is taken. It is what makes the next LogStatistics call
        // produce output.
        this.changed = true;
        semaphoreSlim.Wait();
        totalSend++;
        totalMessageSizeSend += messageSize;
        pending++;
        // Tracks the peak. With maxPending 3, a send that lifts pending from 3 to 4 raises
        // maxPending to 4.
        if (pending > maxPending)
            {
            maxPending = pending;
            }
        semaphoreSlim.Release();
        }
    /// <summary>
    /// Every reason lowers pending, since the packet is no longer awaited, and raises exactly one
    /// failure counter.
    /// </summary>
    void OnFail(FailReason reason)
        {
        semaphoreSlim.Wait();
        pending--;
        switch (reason)
            {
            case FailReason.OnTimeout:
                this.fail.timeout++;
                break;
            case FailReason.OnPacketWithoutCorrespondingAddress:
                this.fail.noAddress++;
                break;
            case FailReason.OnPacketWithoutCorrespondingMessageId:
                this.fail.noMessageId++;
                break;
            }
        semaphoreSlim.Release();
        }

    public void OnTimeout() => OnFail(FailReason.OnTimeout);
    public void OnPacketWithoutCorrespondingAddress() => OnFail(FailReason.OnPacketWithoutCorrespondingAddress);
    public void OnPacketWithoutCorrespondingMessageId() => OnFail(FailReason.OnPacketWithoutCorrespondingMessageId);

    /// <summary>
    /// Leaves pending and ok unchanged, because the request was already counted when its timeout
    /// fired. Only the latency histograms are updated.
    /// </summary>
    public void OnOkAfterTimeout(TimeTicks_Values latency, SnmpAddress snmpAddress)
        {
        semaphoreSlim.Wait();
        okAfterTimeoutLatencyStatistics.OnLatency(latency);
        if (this.useOkAfterTimeoutLatencyDetailed)
            {
            // The first late reply from an address creates that address's histogram, with a header
            // that names the address.
            if (!okAfterTimeoutLatencyStatisticsDetails.ContainsKey(snmpAddress))
                {
                okAfterTimeoutLatencyStatisticsDetails.Add(snmpAddress, new LatencyStatistics(LatencyStatistics.okAfterTimeoutDetailed, $"Ok after Timeout Latency breakdown for: ({snmpAddress.ToStringValue()}):"));
                }
            okAfterTimeoutLatencyStatisticsDetails[snmpAddress].OnLatency(latency);
            }
        semaphoreSlim.Release();
        }


    /// <summary>
    /// Returns n tab characters. With indent 1, each detail line starts with one tab.
    /// </summary>
    public static string Tabs(int n) => new ('\t', n);

    public List<string> LogStatistics ()
        {

        // Returns an empty list when nothing was sent since the previous call, so an idle period
        // does not repeat the same report.
        if (!changed)
            {
            return [];
            }
        changed = false;

        List<string> lines = [];
        const int indent = 1;
        lines.Add("Statistics for Snmp Packets:");

        void Next(Action<StringBuilder> action, bool print = true)
            {
            if (!print)
                {
                return;
                }
            StringBuilder sb = new();
            action(sb);
            lines.Add(sb.ToString());
            }

            void printTotalSend(StringBuilder sb) => sb.Append(Tabs(indent))
                .Append(TOTAL_SEND_____)
                .Append($"{totalSend,20} packets");
            Next(printTotalSend, print: true);

            void printTotalSendSize(StringBuilder sb) => sb.Append(Tabs(indent))
                .Append(TOTAL_SEND_SIZE)
                .Append($"{totalMessageSizeSend,20} bytes");
            Next(printTotalSendSize, print: true);

            // Totals up to 1024 bytes get only the bytes line. For example, 5000 bytes also prints
            // 4 Kbytes by integer division. 20000000 bytes is not below 16 M (16777216), so it
            // prints 19 Mbytes, and totals of 16 G or more print in Gbytes.
            if (totalMessageSizeSend > K)
                {
                if (totalMessageSizeSend < 16L * M)
                    {
                    void printKbytes(StringBuilder sb) => sb.Append(Tabs(indent))
                        .Append(TOTAL_SEND_SIZE)
                        .Append($"{totalMessageSizeSend / K,20} Kbytes");
                    Next(printKbytes, print: true);
                    }
                else if (totalMessageSizeSend < 16 * G)
                    {
                    void printMbytes(StringBuilder sb) => sb.Append(Tabs(indent))
                        .Append(TOTAL_SEND_SIZE)
                        .Append($"{totalMessageSizeSend / M,20} Mbytes");
                    Next(printMbytes, print: true);
                    }
                else
                    {
                    void printGbytes(StringBuilder sb) => sb.Append(Tabs(indent))
                        .Append(TOTAL_SEND_SIZE)
                        .Append($"{totalMessageSizeSend / G,20} Gbytes");
                    Next(printGbytes, print: true);
                    }
                }

            void printAvgSendSize(StringBuilder sb) => sb.Append(Tabs(indent))
                .Append(AVG_SIZE_______)
                .Append($"{totalMessageSizeSend / totalSend,20} bytes");
            // Printed only when at least one packet was sent, which avoids dividing by zero.
            Next(printAvgSendSize, print: totalSend > 0);

            void printMax(StringBuilder sb) => sb.Append(Tabs(indent))
                .Append(PENDING_MAX____)
                .Append($"{maxPending,20} packets");
            Next(printMax, print: true);

            void printPending(StringBuilder sb) => sb.Append(Tabs(indent))
                .Append(PENDING_CURRENT)
                .Append($"{pending,20} packets");
            Next(printPending, print: true);

            void printOk(StringBuilder sb) => sb.Append(Tabs(indent))
                .Append(OK_____________)
                .Append($"{ok,20} packets");
            Next(printOk, print: true);

            void printOkSize(StringBuilder sb) => sb.Append(Tabs(indent))
                .Append(OK_SIZE________)
                .Append($"{totalMessageSizeReceived,20} bytes");
            Next(printOkSize, print: true);

            // Uses the same scaling as the send size, applied to bytes received in matched
            // replies.
            if (totalMessageSizeReceived > K)
                {
                if (totalMessageSizeReceived < 16L * M)
                    {
                    void printKbytes(StringBuilder sb) => sb.Append(Tabs(indent))
                        .Append(OK_SIZE________)
                        .Append($"{totalMessageSizeReceived / K,20} Kbytes");
                    Next(printKbytes, print: true);
                    }
                else if (totalMessageSizeReceived < 16 * G)
                    {
                    void printMbytes(StringBuilder sb) => sb.Append(Tabs(indent))
                        .Append(OK_SIZE________)
                        .Append($"{totalMessageSizeReceived / M,20} Mbytes");
                    Next(printMbytes, print: true);
                    }
                else
                    {
                    void printGbytes(StringBuilder sb) => sb.Append(Tabs(indent))
                        .Append(OK_SIZE________)
                        .Append($"{totalMessageSizeReceived / G,20} Gbytes");
                    Next(printGbytes, print: true);
                    }
                }

            void printAvgOkSize(StringBuilder sb) => sb.Append(Tabs(indent))
                .Append(AVG_OK_SIZE____)
                .Append($"{totalMessageSizeReceived / ok,20} bytes");
            // Guarded by ok > 0, because the average divides by the count of matched replies.
            Next(printAvgOkSize, print: ok > 0);

            void printOkPercent(StringBuilder sb) => sb.Append(Tabs(indent))
                .Append(OK_____________)
                .Append($"{(100.0 * ok / totalSend),20:f3} %");
            Next(printOkPercent, print: totalSend > 0);

            void printTimeout(StringBuilder sb) => sb.Append(Tabs(indent))
                .Append(FAIL_TIMEOUT___)
                .Append($"{fail.timeout,20} packets ");
            Next(printTimeout, print: true);

            void printTimeoutPercent(StringBuilder sb) => sb.Append(Tabs(indent))
                .Append(FAIL_TIMEOUT___)
                .Append($"{(100.0 * fail.timeout / totalSend),20:f3} %");
            Next(printTimeoutPercent, print: totalSend > 0);

            void printFailNoAddress(StringBuilder sb) => sb.Append(Tabs(indent))
                .Append(FAIL_NO_ADDRESS)
                .Append($"{fail.noAddress,20} packets ");
            Next(printFailNoAddress, print: true);

            void printFailNoAddressPercent(StringBuilder sb) => sb.Append(Tabs(indent))
                .Append(FAIL_NO_ADDRESS)
                .Append($"{(100.0 * fail.noAddress / totalSend),20:f3} %");
            Next(printFailNoAddressPercent, print: totalSend > 0);

            void printFailNoMsgId(StringBuilder sb) => sb.Append(Tabs(indent))
                .Append(FAIL_NO_MSG_ID_)
                .Append($"{fail.noMessageId,20} packets ");
            Next(printFailNoMsgId, print: true);

            void printFailNoMsgIdPercent(StringBuilder sb) => sb.Append(Tabs(indent))
                .Append(FAIL_NO_MSG_ID_)
                .Append($"{(100.0 * fail.noMessageId / totalSend),20:f3} %");
            Next(printFailNoMsgIdPercent, print: totalSend > 0);
        
        // Latency sections are appended only when at least one bucket has a count.
        if(okLatencyStatistics.Any())
            {
            lines.AddRange(okLatencyStatistics.LogStatistics(indent));
            }
        if(okAfterTimeoutLatencyStatistics.Any())
            {
            lines.AddRange(okAfterTimeoutLatencyStatistics.LogStatistics(indent));
            }
        // Adds one detailed section per address seen while the option was on. Late replies add
        // addresses under the semaphore, so it is held while the sections are read.
        semaphoreSlim.Wait();
        foreach(var item in okAfterTimeoutLatencyStatisticsDetails)
            {
            lines.AddRange(item.Value.LogStatistics(indent));
            }
        semaphoreSlim.Release();

        return lines;
        }

    /// <summary>
    /// Affects only late replies that arrive afterwards. Per-address histograms that already exist
    /// are kept and still reported when the option is turned off.
    /// </summary>
    public void UseOkAfterTimeoutLatencyDetailed(bool value)
        {
        semaphoreSlim.Wait();
        this.useOkAfterTimeoutLatencyDetailed = value;
        semaphoreSlim.Release();
        }
    }
