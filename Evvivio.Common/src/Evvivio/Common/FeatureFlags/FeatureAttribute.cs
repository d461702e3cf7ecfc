using System;

namespace Evvivio.Common.FeatureFlags;



/// <summary>
/// Property is Enable or Disabled it depends on TargetFramework or TargetFrameworkVersion
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method)]
public sealed class FeatureAttribute : Attribute
{
	/// <summary>
	/// Typed object because System.Enum is not a valid attribute parameter type; any enum value is
	/// accepted, and anything else, including null, throws.
	/// </summary>
	public FeatureAttribute(object feature, bool isEnabled)
	{
		if (feature is Enum enumFeature)
		{
			Feature = enumFeature;
			IsEnabled = isEnabled;
		}
		else throw new ArgumentException(nameof(feature));
	}

	public object Feature { get; }

	public bool IsEnabled { get; }
}
