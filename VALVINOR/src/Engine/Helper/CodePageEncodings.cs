using System.Text;

namespace VALVINOR.Engine.Helper
{
    /// <summary>
    /// Code-page encodings, which .NET provides only once their provider is registered; the first
    /// read of any member registers it.
    /// </summary>
    public static class CodePageEncodings
    {
        static CodePageEncodings()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            CP866 = Encoding.GetEncoding(866);
        }

        /// <summary>DOS Cyrillic</summary>
        public static Encoding CP866 { get; }
    }
}
