using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using VALVINOR.Core;

namespace VALVINOR.Logic;

/// <summary>
/// A script file: its steps under the root step (saved as Logic) and its parameters.
/// </summary>
[DataContract]
public class Script : PropertyChangedCatcher, IRobotizationFile
{
	public Script()
	{
		Logic = new RootStep();
		Parameters = new ObservableCollection<Parameter>();
	}

	/// <summary>
	/// The root step.
	/// </summary>
	[DataMember]
	public AbstractStep Logic { get; private set; }

	[DataMember]
	public ObservableCollection<Parameter> Parameters { get; private set; }

	[DataMember]
	public Version PlatformVersion { get; set; }

	/// <summary>
	/// Where the script was read from; not saved.
	/// </summary>
	public string Path { get; set; }
}
