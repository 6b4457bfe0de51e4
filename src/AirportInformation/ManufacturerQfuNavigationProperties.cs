/*
 * Groups a Qfu with optional Airbus and Bombardier QFU records; either of those may be null, while
 * Qfu is declared non-nullable.
 */
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using IxbeRio.AirportManagement.Airbus;
using IxbeRio.AirportManagement.Bombardier;

namespace IxbeRio.AirportManagement.AirportInformation {
    public class ManufacturerQfuNavigationProperties
    {
        public Qfu Qfu { get; set; } = null!;

        public AirbusQfu? AirbusQfu { get; set; }

        public BombardierQfu? BombardierQfu { get; set; }

    }

}
