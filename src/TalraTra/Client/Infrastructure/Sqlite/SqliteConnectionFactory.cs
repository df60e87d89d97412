/*
 * Creates a new, unopened SqliteConnection on every call from one fixed connection string.
 */
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace TalraTra.Client.Infrastructure.Sqlite;

public class SqliteConnectionFactory : IConnectionFactory
{
    private readonly string connectionString;

    public SqliteConnectionFactory(string connectionString)
    {
        this.connectionString = connectionString;
    }

    public DbConnection GetConnection()
    {
        return new SqliteConnection(connectionString);
    }
}
