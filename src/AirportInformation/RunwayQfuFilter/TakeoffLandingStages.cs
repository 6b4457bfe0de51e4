/*
 * Stage bit flags, where Both is Takeoff|Landing (3) and Identify (4) lies outside Both.
 */
using System;

namespace IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter;

[Flags]
public enum TakeoffLandingStages
{
    Takeoff = 1,
    Landing = 2,
    Both = Takeoff + Landing,
    Identify = 4,
}
