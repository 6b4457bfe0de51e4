/*
 * Maps every entity of the module to its table through ToModuleTable, setting required columns,
 * maximum lengths and indexes on the id columns that queries filter or join on. Each snapshot
 * table has an index on its (owner id, UnAnchorTime) pair, so a lookup by owner alone or by owner
 * and time can use it. Aggregates with child collections declare those rows as required,
 * cascade-deleted children with composite keys. Changing a length, key or index here changes the
 * database schema the model expects.
 */
using IxbeRio.AirportManagement.Airbus;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.Airspace;
using IxbeRio.AirportManagement.Bombardier;
using IxbeRio.AirportManagement.OperatingNorms;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace IxbeRio.AirportManagement.EntityFrameworkCore;

/// <summary>
/// The module's tables: DbTablePrefix + plural entity name, in DbSchema. Links between aggregates
/// are plain id columns (indexed, no foreign-key constraint); the join rows of an aggregate are
/// keyed by their (owner id, other id) pair and deleted with their owner.
/// </summary>
public static class AirportManagementDbContextModelCreatingExtensions
{
    /// <summary>
    /// Called from the DbContext's OnModelCreating, after the base configuration.
    /// </summary>
    public static void ConfigureAirportManagement(this ModelBuilder builder)
    {
        builder.Entity<Airport>(b =>
        {
            // The table name is DbTablePrefix followed by "Airports", placed in DbSchema.
            b.ToModuleTable("Airports");
            b.Property(x => x.Name).IsRequired().HasMaxLength(50);
            // Four characters for the ICAO identifier and three for the IATA code; the snapshot
            // table repeats the same limits so a snapshot can hold any airport's values.
            b.Property(x => x.IcaoIdentifier).IsRequired().HasMaxLength(4);
            b.Property(x => x.IataCode).IsRequired().HasMaxLength(3);
            b.HasIndex(x => x.IcaoIdentifier);
            // The region link is a plain indexed id column, with no relationship configured.
            b.HasIndex(x => x.FlightInformationRegionId);
        });

        builder.Entity<AirportSnapshot>(b =>
        {
            b.ToModuleTable("AirportSnapshots");
            b.Property(x => x.Name).IsRequired().HasMaxLength(50);
            b.Property(x => x.IcaoIdentifier).IsRequired().HasMaxLength(4);
            b.Property(x => x.IataCode).IsRequired().HasMaxLength(3);
            // The owner id leads the pair, so the index also serves lookups by airport id alone.
            b.HasIndex(x => new { x.AirportId, x.UnAnchorTime });
        });

        builder.Entity<Runway>(b =>
        {
            b.ToModuleTable("Runways");
            // The shared RunwayConst limits keep the live and snapshot columns the same size.
            b.Property(x => x.RunwayIdentification).IsRequired().HasMaxLength(RunwayConst.RunwayIdentificationMaxLength);
            // Strength is not marked required, unlike the identification.
            b.Property(x => x.Strength).HasMaxLength(RunwayConst.StrengthMaxLength);
            b.HasIndex(x => x.AirportId);
        });

        builder.Entity<RunwaySnapshot>(b =>
        {
            b.ToModuleTable("RunwaySnapshots");
            b.Property(x => x.RunwayIdentification).IsRequired().HasMaxLength(RunwayConst.RunwayIdentificationMaxLength);
            b.Property(x => x.Strength).HasMaxLength(RunwayConst.StrengthMaxLength);
            b.HasIndex(x => new { x.RunwayId, x.UnAnchorTime });
            b.HasIndex(x => x.AirportId);
        });

        builder.Entity<Qfu>(b =>
        {
            b.ToModuleTable("Qfus");
            // RunwayIdentifier is required, up to three characters, while Ident is optional, up to
            // ten.
            b.Property(x => x.RunwayIdentifier).IsRequired().HasMaxLength(3);
            b.Property(x => x.Ident).HasMaxLength(10);
            b.HasIndex(x => x.RunwayId);
            b.HasIndex(x => x.AirportId);
        });

        builder.Entity<QfuSnapshot>(b =>
        {
            b.ToModuleTable("QfuSnapshots");
            b.Property(x => x.RunwayIdentifier).IsRequired().HasMaxLength(3);
            b.Property(x => x.Ident).HasMaxLength(10);
            // QfuId leads the pair, so the index serves both per-QFU lookups and per-QFU-and-time
            // lookups.
            b.HasIndex(x => new { x.QfuId, x.UnAnchorTime });
            b.HasIndex(x => x.RunwayId);
        });

        builder.Entity<QfuReference>(b =>
        {
            b.ToModuleTable("QfuReferences");
            // The designation is required, up to three characters; QfuRefCode is indexed for
            // lookups by code.
            b.Property(x => x.Designation).IsRequired().HasMaxLength(3);
            b.HasIndex(x => x.QfuRefCode);
        });

        builder.Entity<Obstacle>(b =>
        {
            b.ToModuleTable("Obstacles");
            // Obstacles set no column rules, only indexes on the QFU and aerodrome-obstacle links.
            b.HasIndex(x => x.QfuId);
            b.HasIndex(x => x.AerodromeObstacleId);
        });

        builder.Entity<ObstacleSnapshot>(b =>
        {
            b.ToModuleTable("ObstacleSnapshots");
            b.HasIndex(x => new { x.ObstacleId, x.UnAnchorTime });
            b.HasIndex(x => x.QfuId);
        });

        builder.Entity<ObstacleType>(b =>
        {
            b.ToModuleTable("ObstacleTypes");
            // Both the name and the abbreviation are required, with a limit of 64 and 32
            // characters.
            b.Property(x => x.Name).IsRequired().HasMaxLength(64);
            b.Property(x => x.Abbreviation).IsRequired().HasMaxLength(32);
        });

        builder.Entity<AerodromeObstacle>(b =>
        {
            b.ToModuleTable("AerodromeObstacles");
            // The identifier is optional, up to 64 characters.
            b.Property(x => x.Identifier).HasMaxLength(64);
            b.HasIndex(x => x.AirportId);
        });

        builder.Entity<QfuAvailableLimit>(b =>
        {
            b.ToModuleTable("QfuAvailableLimits");
            // WithOne() has no back navigation. The child's limit id is a required foreign key,
            // and deleting a limit deletes its aircraft-type rows.
            b.HasMany(x => x.AircraftTypes).WithOne().HasForeignKey(x => x.QfuAvailableLimitId).IsRequired().OnDelete(DeleteBehavior.Cascade);
            b.HasIndex(x => x.QfuId);
            b.HasIndex(x => x.AirportId);
        });

        builder.Entity<QfuAvailableLimitAircraftType>(b =>
        {
            b.ToModuleTable("QfuAvailableLimitAircraftTypes");
            // The composite key stops the same aircraft type from appearing twice for one limit.
            // Its leading column is the limit id, so the separate AircraftTypeId index serves
            // lookups by aircraft type.
            b.HasKey(x => new { x.QfuAvailableLimitId, x.AircraftTypeId });
            b.HasIndex(x => x.AircraftTypeId);
        });

        builder.Entity<QfuEosidSetting>(b =>
        {
            b.ToModuleTable("QfuEosidSettings");
            b.HasMany(x => x.AircraftTypes).WithOne().HasForeignKey(x => x.QfuEosidSettingId).IsRequired().OnDelete(DeleteBehavior.Cascade);
            // A setting owns two child collections, and both are cascade-deleted with it.
            b.HasMany(x => x.Qfus).WithOne().HasForeignKey(x => x.QfuEosidSettingId).IsRequired().OnDelete(DeleteBehavior.Cascade);
            b.HasIndex(x => x.AirportId);
        });

        builder.Entity<QfuEosidSettingAircraftType>(b =>
        {
            b.ToModuleTable("QfuEosidSettingAircraftTypes");
            b.HasKey(x => new { x.QfuEosidSettingId, x.AircraftTypeId });
            b.HasIndex(x => x.AircraftTypeId);
        });

        builder.Entity<QfuEosidSettingQfu>(b =>
        {
            b.ToModuleTable("QfuEosidSettingQfus");
            // Keyed by (setting, QFU), so a QFU can appear once per setting; QfuId is indexed for
            // lookups from the QFU side.
            b.HasKey(x => new { x.QfuEosidSettingId, x.QfuId });
            b.HasIndex(x => x.QfuId);
        });

        builder.Entity<FlightInformationRegion>(b =>
        {
            b.ToModuleTable("FlightInformationRegions");
            b.Property(x => x.IcaoIdentifier).IsRequired().HasMaxLength(4);
            b.Property(x => x.Name).HasMaxLength(255);
            // Country rows belong to their region and go when the region is deleted.
            b.HasMany(x => x.Countries).WithOne().HasForeignKey(x => x.FlightInformationRegionId).IsRequired().OnDelete(DeleteBehavior.Cascade);
        });

        builder.Entity<FlightInformationRegionCountry>(b =>
        {
            b.ToModuleTable("FlightInformationRegionCountries");
            // A country appears once per region; CountryId is indexed for lookups by country.
            b.HasKey(x => new { x.FlightInformationRegionId, x.CountryId });
            b.HasIndex(x => x.CountryId);
        });

        builder.Entity<AuthorizedAirport>(b =>
        {
            b.ToModuleTable("AuthorizedAirports");
            // Aircraft-type rows are required children, deleted with their authorisation.
            b.HasMany(x => x.AircraftTypes).WithOne().HasForeignKey(x => x.AuthorizedAirportId).IsRequired().OnDelete(DeleteBehavior.Cascade);
            b.HasIndex(x => x.AirportId);
        });

        builder.Entity<AuthorizedAirportAircraftType>(b =>
        {
            b.ToModuleTable("AuthorizedAirportAircraftTypes");
            // An aircraft type appears once per authorisation.
            b.HasKey(x => new { x.AuthorizedAirportId, x.AircraftTypeId });
            b.HasIndex(x => x.AircraftTypeId);
        });

        builder.Entity<AirbusQfu>(b =>
        {
            b.ToModuleTable("AirbusQfus");
            // QfuId is indexed because GetManufacturerQfuListAsync joins AirbusQfus on it.
            b.HasIndex(x => x.QfuId);
            b.HasIndex(x => x.RunwayId);
        });

        builder.Entity<AirbusQfuSnapshot>(b =>
        {
            b.ToModuleTable("AirbusQfuSnapshots");
            // AirbusQfuId leads the pair, so the index serves lookups by owner alone or by owner
            // and time.
            b.HasIndex(x => new { x.AirbusQfuId, x.UnAnchorTime });
            b.HasIndex(x => x.QfuId);
        });

        builder.Entity<BombardierQfu>(b =>
        {
            b.ToModuleTable("BombardierQfus");
            // QfuId is indexed because GetManufacturerQfuListAsync joins BombardierQfus on it.
            b.HasIndex(x => x.QfuId);
            b.HasIndex(x => x.RunwayId);
        });

        builder.Entity<BombardierQfuSnapshot>(b =>
        {
            b.ToModuleTable("BombardierQfuSnapshots");
            // BombardierQfuId leads the pair, so the index serves lookups by owner alone or by
            // owner and time.
            b.HasIndex(x => new { x.BombardierQfuId, x.UnAnchorTime });
            b.HasIndex(x => x.QfuId);
        });
    }

    /// <summary>
    /// Every mapping above goes through this helper, so all tables share one prefix and schema.
    /// </summary>
    private static void ToModuleTable<TEntity>(this EntityTypeBuilder<TEntity> builder, string pluralName)
        where TEntity : class
    {
        builder.ToTable(AirportManagementDbProperties.DbTablePrefix + pluralName, AirportManagementDbProperties.DbSchema);
    }
}
