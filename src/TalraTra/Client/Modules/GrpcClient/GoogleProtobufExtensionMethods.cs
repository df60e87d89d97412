/*
 * Relabels a DateTime's ticks as UTC, without shifting them, so that Timestamp.FromDateTime
 * accepts it.
 */
using Google.Protobuf.WellKnownTypes;

namespace TalraTra.Client.Modules.GrpcClient;

public static class GoogleProtobufExtensionMethods {
    public static Timestamp ToTimestamp(this DateTime date) {
        return Timestamp.FromDateTime(new DateTime(date.Ticks, DateTimeKind.Utc));
    }
}
