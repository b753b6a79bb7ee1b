// Compile placeholder for the Word stand-in (being written).
namespace Microsoft.Office.Core { [System.Runtime.InteropServices.ComImport, System.Runtime.InteropServices.Guid("000C0300-0000-0000-C000-000000000046")] public interface _IMsoDispObj { } }
namespace Microsoft.Office.Interop.Word
{
    [System.Runtime.InteropServices.ComImport, System.Runtime.InteropServices.Guid("0002096B-0000-0000-C000-000000000046")] public interface Document { Microsoft.Office.Core.SignatureSet Signatures { get; } }
    [System.Runtime.InteropServices.ComImport, System.Runtime.InteropServices.Guid("00020970-0000-0000-C000-000000000046"), System.Runtime.InteropServices.CoClass(typeof(ApplicationClass))] public interface Application : _Application { }
    public class ApplicationClass { }
}
