using System.Runtime.CompilerServices;
using System.Text;

namespace Hope.Tests
{
    /// <summary>
    /// The host's part: Unity's runtime has the Windows code pages that ExcelDataReader asks for; .NET needs them registered.
    /// </summary>
    static class CodePages
    {
        [ModuleInitializer]
        internal static void Register() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }
}
