/*
 * A flags enum: Takeoff 1 and Landing 2 combine to 3, and None is 0.
 */
using System;

namespace IxbeRio.AirportManagement.AirportInformation;

[Flags]
public enum RunwayAvailableStage
{
    None = 0,
    Takeoff = 1,
    Landing = 2
}
