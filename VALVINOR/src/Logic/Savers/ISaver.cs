namespace VALVINOR.Logic.Savers;

/// <summary>
/// Saves and reads the robotization files of one path.
/// </summary>
public interface ISaver
{
	string FilePath { get; set; }

	void Save<T>(T objectToSave) where T : IRobotizationFile;

	Script? ReadScript(out Exception? exception);

	RobotizationProject? ReadProject(out Exception? exception);
}
