namespace VALVINOR.Enums
{
    /// <summary>
    /// Платформы, на которых может работать активность
    /// </summary>
    public enum PlatformCompatibilityTypes
    {
        Windows,
        Linux,
        MacOS
    }
}
