using System;

namespace Evvivio.Common.Files;


/// <summary>
/// Keeping item of validated feature flag item.
/// </summary>
/// <typeparam name="T">Data type of flag value, must be a enum.</typeparam>
/// <param name="Feature">Value of flag</param>
/// <param name="Enabled">Validated abilitiy of flag value is enabled by constraints.</param>
public record SettedFlag<T>(T Feature, bool Enabled) where T : struct, Enum;
