namespace Evvivio.Common.FeatureFlags;

/// <summary>
/// The features of the application that appsettings.json can turn on or off.
/// </summary>
public enum Features
{
    TurnOffBrowserMonitoring,
    EnableCSharpExpressiaonAsCode,
    DisableScreenshotOnSnippingTool,
    DisableHidingOfTheWindowOnSnippingTool
}
