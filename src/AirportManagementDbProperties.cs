/*
 * Holds the connection string name, table prefix and optional schema used to map this module's
 * database tables.
 */
namespace IxbeRio.AirportManagement;

public static class AirportManagementDbProperties
{
    public const string ConnectionStringName = "AirportManagement";

    public static string DbTablePrefix { get; set; } = "AptMgr";

    public static string? DbSchema { get; set; } = null;
}
