namespace VALVINOR.Logic.Steps.Events;

/// <summary>
/// Событие получения nuget пакетов со списком активити.
/// </summary>
public class LoadNugetBroadcast
{
    /// <summary>
    /// False by default, so a broadcast that sets nothing reports a successful restore.
    /// </summary>
    public bool IsRestoreError { get; set; }
}
