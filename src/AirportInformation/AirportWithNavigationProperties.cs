/*
 * Pairs an Airport with its FlightInformationRegion, so one query result can carry both together.
 */
using Volo.Abp.Domain.Entities;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.Airspace;

namespace IxbeRio.AirportManagement.AirportInformation {
    public class AirportWithNavigationProperties
    {
        public Airport Airport { get; set; } = null!;
        public FlightInformationRegion FlightInformationRegion { get; set; }
    }
}
