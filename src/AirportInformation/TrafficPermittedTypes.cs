/*
 * A flags enum: Domestic 1 and International 2 combine to 3; the default value 0 names no member.
 */
using System;

namespace IxbeRio.AirportManagement.AirportInformation;

[Flags]
public enum TrafficPermittedTypes
{
    Domestic = 1,
    International = 2
}
