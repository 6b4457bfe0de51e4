/*
 * Models a flight information region with an ICAO identifier, a type, a name and a set of country
 * links. The country methods keep at most one link per country id: adding an existing country and
 * removing an absent one both do nothing. Each link is created with this region's Id as its region
 * key.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using IxbeRio.AirportManagement.Airspace;

namespace IxbeRio.AirportManagement.Airspace;

public class FlightInformationRegion : FullAuditedAggregateRoot<Guid>
{
    public virtual string IcaoIdentifier { get; set; } = null!;
    public virtual FirType Type { get; set; }
    public virtual string Name { get; set; } = null!;
    /// <summary>
    /// Only the parameterised constructor creates the collection; the parameterless one leaves it
    /// null.
    /// </summary>
    public ICollection<FlightInformationRegionCountry> Countries { get; private set;} = null!;

    public FlightInformationRegion()
    {
    }

    public FlightInformationRegion(
        Guid id, string icaoIdentifier, FirType type, string name)
    : base(id)
    {
        Check.NotNull(icaoIdentifier, nameof(icaoIdentifier));
        Check.Length(icaoIdentifier, nameof(icaoIdentifier), 4);
        Check.Length(name, nameof(name), 255);
        IcaoIdentifier = icaoIdentifier;
        Type = type;
        Name = name;
        Countries = new Collection<FlightInformationRegionCountry>();
    }

    public void AddCountry(Guid countryId)
    {
        Check.NotNull(countryId, nameof(countryId));

        if (IsInCountries(countryId))
        {
            return;
        }

        Countries.Add(new FlightInformationRegionCountry(Id, countryId));
    }

    public void RemoveCountry(Guid countryId)
    {
        Check.NotNull(countryId, nameof(countryId));

        if (!IsInCountries(countryId))
        {
            return;
        }

        Countries.RemoveAll(x => x.CountryId == countryId);
    }

    public void RemoveAllCountriesExceptGivenIds(List<Guid> countryIds)
    {
      Check.NotNull(countryIds, nameof(countryIds));

      // Keeps only links whose country is in the list; with an empty list every link is removed.
      Countries.RemoveAll(x => !countryIds.Contains(x.CountryId));
    }

    public void RemoveAllCountries()
    {
        // Every link made by AddCountry carries this Id, so this clears all of them.
        Countries.RemoveAll(x => x.FlightInformationRegionId == Id);
    }

    private bool IsInCountries(Guid countryId)
    {
        return Countries.Any(x => x.CountryId == countryId);
    }
}
