/*
 * Empty marker attribute, limited to methods, that the helper below detects by reflection.
 */
using System;

namespace IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Intercept;

[AttributeUsage(AttributeTargets.Method)]
public class QfuFilterContextAttribute : Attribute
{
}
