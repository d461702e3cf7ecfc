namespace VALVINOR.Core
{
    /// <summary>
    /// What Activity.ImageData holds.
    /// </summary>
    public enum ImageKind
    {
        /// <summary>The main icons (16, 24, 16x-200%) compressed with GZip.</summary>
        GZippedIconSet = 0,
        /// <summary>One icon as given.</summary>
        SingleImage = 1
    }
}
