/*
 * Links one flight information region to one country; the entity has no Id of its own and is keyed
 * by the two ids together, region first, as GetKeys returns them.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Threading;
using IxbeRio.AirportManagement.Airspace;

namespace IxbeRio.AirportManagement.Airspace
{
    public class FlightInformationRegionCountry : Entity
    {
        public Guid FlightInformationRegionId { get; set; }
        public Guid CountryId { get; set; }

        /// <summary>
        /// Private parameterless constructor; new links are made with both ids.
        /// </summary>
        private FlightInformationRegionCountry()
        {

        }

        public FlightInformationRegionCountry(Guid flightInformationRegionId, Guid countryId)
        {
            FlightInformationRegionId = flightInformationRegionId;
            CountryId = countryId;
        }

        public override object[] GetKeys()
        {
            return new object[]
            {
                FlightInformationRegionId,
                CountryId
            };
        }
    }
}
