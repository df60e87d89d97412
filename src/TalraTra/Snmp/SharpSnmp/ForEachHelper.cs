/*
 * Runs an async body over every item of a sequence, with at most dop bodies running at once, gated
 * by a semaphore that is disposed after all finish.
 */
namespace TalraTra.Snmp.SharpSnmp;

static internal class ForEachHelper
{
	public static async Task ForEachAsync<T>(this IEnumerable<T> source, int dop, Func<T, CancellationToken, Task> body, CancellationToken ct)
	{
		var semaphore = new SemaphoreSlim(dop, dop);
		try
		{
			await Task.WhenAll(
				source.Select(async item =>
				{
					await semaphore.WaitAsync(ct);
					try
					{
						await body(item, ct);
					}
					finally
					{
						semaphore.Release();
					}
				}));
		}
		finally
		{
			semaphore.Dispose();
		}
	}
}
