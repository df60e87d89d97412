/*
 * Contract for applying pending database schema scripts, cancellable while connecting.
 */
namespace TalraTra.Client.Infrastructure.DbUp;

public interface IDbUpRunner
{
    Task Run(CancellationToken ct);
}
