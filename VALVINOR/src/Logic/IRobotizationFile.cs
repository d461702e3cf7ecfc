using System;

namespace VALVINOR.Logic;

/// <summary>
/// A file the savers write: a script or a project, stamped with the platform version that saved it.
/// </summary>
public interface IRobotizationFile
{
	Version PlatformVersion { get; set; }
}
