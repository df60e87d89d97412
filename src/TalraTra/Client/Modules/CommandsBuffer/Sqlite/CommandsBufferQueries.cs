/*
 * Holds the SQL for the SQLite CommandsBuffer table. It creates the table and its unique index,
 * reads a row by filter key, upserts and deletes rows by Id, clears the table, and reads the next
 * commands for a tenant.
 */
namespace TalraTra.Client.Modules.CommandsBuffer.Sqlite;

public class CommandsBufferQueries
{
    public static readonly string CreateTable = $@"
CREATE TABLE IF NOT EXISTS CommandsBuffer
(
    Id varchar(36) not null primary key,
    TenantId varchar(36) not null,
    Type varchar(255) not null,
    PrinterId varchar(20) null,
    Priority int not null DEFAULT 0,
    Attempts int not null,
    CreatedAt text not null,
    UpdatedAt text not null,
    Parameters text null
)";

    /// <summary>
    /// Allows at most one row per type, tenant, printer and priority. In SQLite, rows whose printer
    /// id is null do not collide with each other.
    /// </summary>
    public static readonly string CreateIxTypeAndTenantIdAndPrinterIdAndPriority = $@"
CREATE UNIQUE INDEX IF NOT EXISTS IX_CommandsBuffer_TypeAndTenantIdAndPrinterIdAndPriority
ON CommandsBuffer(Type, TenantId, PrinterId, Priority)";

    public static readonly string GetByTypeAndTenantIdAndPrinterId = $@"
SELECT Id, TenantId, Type, PrinterId, Priority, Attempts, CreatedAt, UpdatedAt, Parameters
FROM CommandsBuffer
WHERE Type = @Type AND TenantId = @TenantId AND PrinterId = @PrinterId AND Priority = @Priority";

    /// <summary>
    /// Keyed on Id: a new Id inserts a row, and an existing Id overwrites every column. A clash on
    /// the unique index fails instead of updating.
    /// </summary>
    public static readonly string UpsertCommand = $@"
INSERT INTO CommandsBuffer (Id, TenantId, Type, PrinterId, Priority, Attempts, CreatedAt, UpdatedAt, Parameters) 
VALUES (@Id, @TenantId, @Type, @PrinterId, @Priority, @Attempts, @CreatedAt, @UpdatedAt, @Parameters)
ON CONFLICT(Id) DO 
UPDATE SET TenantId = @TenantId, Type = @Type, PrinterId = @PrinterId, Priority = @Priority, Attempts = @Attempts, CreatedAt = @CreatedAt, UpdatedAt = @UpdatedAt, Parameters = @Parameters 
WHERE Id = @Id";

    public static readonly string DeleteCommand = $@"
DELETE FROM CommandsBuffer WHERE Id = @Id";

    /// <summary>
    /// Orders rows by highest priority first, then oldest. The doubled braces leave a literal {0},
    /// which is later formatted with the row limit.
    /// </summary>
    public static readonly string GetNextCommands = $@"
SELECT Id, TenantId, Type, PrinterId, Priority, Attempts, CreatedAt, UpdatedAt, Parameters
FROM CommandsBuffer
WHERE TenantId = @TenantId
ORDER BY Priority desc, CreatedAt, UpdatedAt
LIMIT {{0}}";

    /// <summary>
    /// Empties the table for every tenant.
    /// </summary>
    public static string DeleteAllCommand = @"
DELETE FROM CommandsBuffer";
}
