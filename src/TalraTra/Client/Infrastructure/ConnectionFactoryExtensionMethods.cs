/*
 * Hands out a connection that is already open, and disposes it if opening fails so a failed
 * connection never leaks; the bare throw rethrows the original exception with its stack. The
 * caller owns the returned connection and must dispose it.
 */
using System.Data.Common;

namespace TalraTra.Client.Infrastructure;

public static class ConnectionFactoryExtensionMethods
{
    public static async Task<DbConnection> GetReadyConnection(this IConnectionFactory factory)
    {
        var connection = factory.GetConnection();

        try
        {
            await connection.OpenAsync();
        }
        catch
        {
            await connection.DisposeAsync();
            throw;
        }

        return connection;
    }

    /// <summary>
    /// Same as the overload above, except the token can cancel OpenAsync; a cancellation also
    /// disposes the connection and rethrows.
    /// </summary>
    public static async Task<DbConnection> GetReadyConnection(this IConnectionFactory factory, CancellationToken ct)
    {
        var connection = factory.GetConnection();

        try
        {
            await connection.OpenAsync(ct);
        }
        catch
        {
            await connection.DisposeAsync();
            throw;
        }

        return connection;
    }
}
