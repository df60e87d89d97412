/*
 * Stores buffered command envelopes in SQLite through Dapper. Each method gets its own connection
 * from the factory, and the await using disposes it when the call ends. Every call uses its own
 * connection, so no connection state is carried between calls. Command and tenant ids are passed
 * to the SQL as the string form of their Value. Documents are mapped to envelopes on the way out,
 * and envelopes to documents on the way in.
 */
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using TalraTra.Client.Infrastructure;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.CommandHandlers;

namespace TalraTra.Client.Modules.CommandsBuffer.Sqlite;

public class SqliteCommandsBufferRepository : ICommandsBufferRepository
{
    private readonly IConnectionFactory factory;

    public SqliteCommandsBufferRepository(IConnectionFactory factory)
    {
        this.factory = factory;
    }

    public async Task<CommandEnvelope?> GetActive(CommandFilter filter)
    {
        var type = filter.CommandType.Name;
        var tenantId = $"{filter.TenantId.Value}";
        var printerId = filter.PrinterId;
        var priority = filter.Priority;
        
        await using var connection = await factory.GetReadyConnection();
        
        
        // Returns null when no row matches. Dapper throws if more than one row comes back, so the
        // query must match at most one envelope.
        var document = await connection.QuerySingleOrDefaultAsync<CommandEnvelopeDocument>(CommandsBufferQueries.GetByTypeAndTenantIdAndPrinterId, new  { Type = type, TenantId = tenantId, PrinterId = printerId, Priority = priority});
        return document?.ToResource();
    }
    
    public async Task<CommandEnvelope[]> GetNext(TenantId tenantId, int limit)
    {
        // The limit goes into the SQL text through string.Format at the query's format
        // placeholder, not as a bound parameter.
        var query = string.Format(CommandsBufferQueries.GetNextCommands, limit);
        await using var connection = await factory.GetReadyConnection();
        
        
        var documents = await connection.QueryAsync<CommandEnvelopeDocument>(query, new { TenantId = $"{tenantId.Value}"} );
        return documents.Select(x => x.ToResource()).ToArray();
    }

     public async Task Upsert(CommandEnvelope envelope)
     {
         await using var connection = await factory.GetReadyConnection();
        
        var document = envelope.ToDocument();
        // Dapper binds the query's named parameters to the document's properties with the same
        // names.
        await connection.ExecuteAsync(CommandsBufferQueries.UpsertCommand, document);
     }

     public async Task Delete(CommandId id)
     {
         await using var connection = await factory.GetReadyConnection();
         
         await connection.ExecuteAsync(CommandsBufferQueries.DeleteCommand, new { Id = $"{id.Value}"});
     }

     public async Task DeleteAll()
     {
         await using var connection = await factory.GetReadyConnection();
         
         await connection.ExecuteAsync(CommandsBufferQueries.DeleteAllCommand);
     }
}
