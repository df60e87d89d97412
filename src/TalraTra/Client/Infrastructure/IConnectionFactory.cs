/*
 * Source of new database connections; callers open them via GetReadyConnection.
 */
using System.Data.Common;

namespace TalraTra.Client.Infrastructure;

public interface IConnectionFactory
{
    DbConnection GetConnection();
}
