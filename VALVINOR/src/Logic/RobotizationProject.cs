using System;
using System.Runtime.Serialization;
using VALVINOR.Core;

namespace VALVINOR.Logic;

/// <summary>
/// A robotization project file (*.pixproj), which the scripts of its folder tree belong to.
/// </summary>
[DataContract]
public class RobotizationProject : PropertyChangedCatcher, IRobotizationFile
{
	private string _name;

	[DataMember]
	public string Name
	{
		get => _name;
		set
		{
			if (!string.Equals(_name, value, StringComparison.Ordinal))
			{
				_name = value;
				RaisePropertyChanged();
			}
		}
	}

	[DataMember]
	public Version PlatformVersion { get; set; }

	/// <summary>
	/// Where the project was read from; not saved.
	/// </summary>
	public string FilePath { get; set; }
}
