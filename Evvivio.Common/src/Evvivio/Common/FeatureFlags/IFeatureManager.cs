using System;

namespace Evvivio.Common.FeatureFlags;


/// <summary>
/// Provides accessing the application feature flags data.
/// </summary>
/// <typeparam name="T">Enum type that is the parent of application's featurs.</typeparam>
public interface IFeatureManager<T> where T : struct, Enum
{
	/// <summary>
	/// Determine enable or disable the current feature.
	/// </summary>
	/// <param name="feature">Flag parameter to determine enable or disable the currently used feature.</param>
	/// <returns>True if the selected feature has been enabled otherwise, false.</returns>
	public bool IsEnabled(T feature);
}
