/*
 * Brings the SQLite schema up to date using the SQL scripts embedded in this assembly. DbUp
 * applies only the scripts it has not yet recorded as run. SharedConnection lets DbUp use the
 * already-open connection without taking ownership of it, and the using declaration disposes it
 * when Run ends.
 */
using System.Reflection;
using DbUp;

namespace TalraTra.Client.Infrastructure.DbUp;

public class DbUpRunner : IDbUpRunner
{
    private readonly IConnectionFactory factory;

    public DbUpRunner(IConnectionFactory factory)
    {
        this.factory = factory;
    }


    /// <summary>
    /// The token only affects opening the connection, because PerformUpgrade runs synchronously.
    /// </summary>
    public async Task Run(CancellationToken ct)
    {
        using var connection = await factory.GetReadyConnection(ct);

        var upgrader =
            DeployChanges.To
                .SqliteDatabase(new global::DbUp.Sqlite.Helpers.SharedConnection(connection))
                .WithScriptsEmbeddedInAssembly(Assembly.GetExecutingAssembly())
                .LogToConsole()
                .Build();

        var result = upgrader.PerformUpgrade();

        // A failed upgrade surfaces as the exception DbUp recorded.
        if (!result.Successful)
        {
            throw result.Error;
        }
    }
}
