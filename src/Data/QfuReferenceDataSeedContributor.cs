/*
 * Seeds QFU reference rows once, for the host only: it skips tenant contexts and any table that
 * already has rows, builds runway identifiers 01 to 18 with no suffix, L, R and C, pairs each with
 * its opposite identifier, and inserts all of them numbered from 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxbeRio.AirportManagement;
using IxbeRio.AirportManagement.AirportInformation;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Guids;
using IxbeRio.RunwayUtils;

namespace IxbeRio.AirportManagement.Data;

public class QfuReferenceDataSeedContributor : IDataSeedContributor, ITransientDependency
{
    private readonly IGuidGenerator _guidGenerator;
    private readonly IRepository<QfuReference, Guid> _qfuReferenceRepository;

    public QfuReferenceDataSeedContributor(
        IGuidGenerator guidGenerator,
        IRepository<QfuReference, Guid> qfuReferenceRepository)
    {
        _guidGenerator = guidGenerator;
        _qfuReferenceRepository = qfuReferenceRepository;
    }

    public async Task SeedAsync(DataSeedContext context)
    {
        // Only the host context, with no tenant, seeds these rows.
        if (context.TenantId.HasValue)
        {
            return;
        }

        // Any existing row stops seeding, so running it again adds no duplicates.
        if (await _qfuReferenceRepository.AnyAsync().ConfigureAwait(false))
        {
            return;
        }

        // generate identifiers in increasing order (for example 01, 01L, 01R, 01C, 02, 02L ... 18R, 18C)
        const int LASTIDENTIFIER = 18;

        List<int> identifiers = Enumerable.Range(1, LASTIDENTIFIER).ToList();
        List<string> positions = new() { string.Empty, "L", "R", "C" };

        // Each of the 18 numbers is crossed with each of the 4 suffixes, giving 72 identifiers
        // such as 07, 07L, 07R, 07C.
        List<string> qfuIdentifiers = identifiers
            .SelectMany(identifier => positions, (identifier, position) => $"{identifier:00}{position}")
            .ToList();
        // Each identifier is followed by its opposite, giving 144 entries; each entry's number is
        // its list index plus one.
        List<QfuReference> qfuReferences = qfuIdentifiers
            .Zip(qfuIdentifiers.Select(x => x.GetOppositeRunwayIdentifier()))
            .SelectMany(t => new[] { t.First, t.Second })
            .Select((identifier, i) => new QfuReference(_guidGenerator.Create(), i + 1, identifier))
            .ToList();
        
        await _qfuReferenceRepository.InsertManyAsync(qfuReferences, autoSave: true).ConfigureAwait(false);
    }
}
