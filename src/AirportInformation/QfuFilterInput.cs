/*
 * Filter input whose properties each carry a context-concern key naming the value they supply:
 * stage, aircraft type and EOSID type.
 */
using System;
using Volo.Abp.Data;
using IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter;
using IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Attributes;
using IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Context;

namespace IxbeRio.AirportManagement.AirportInformation
{
    public class QfuFilterInput : IHasExtraConcerns
    {
        [QfuFilterContextPropertyConcern("TakeoffLandingStage", nameof(Stage))]
        public TakeoffLandingStage Stage { get; set; }

        [QfuFilterContextPropertyConcern(QfuFilterContextConcerns.AircraftTypeId, nameof(AircraftTypeId))]
        public Guid AircraftTypeId { get; set; }

        [QfuFilterContextPropertyConcern(QfuFilterContextConcerns.RunwayEosidType, nameof(RunwayEosidType))]
        public RunwayEosidType RunwayEosidType { get; set; }

        /// <summary>
        /// Holds extra concerns beyond the tagged properties. It starts as an empty dictionary, so
        /// it is non-null unless reassigned.
        /// </summary>
        public ExtraPropertyDictionary ExtraConcerns { get; set; } = new ExtraPropertyDictionary();
    }
}
