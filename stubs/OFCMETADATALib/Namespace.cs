// Stand-in for the COM interop assembly of the OFC metadata type library (OFCMETADATALib).
// 006 CDeviceDriver.cs imports the namespace but uses none of its types, so the stand-in only
// makes the namespace exist; it declares nothing public.
namespace OFCMETADATALib
{
    /// <summary>Placeholder that makes the namespace exist for the import.</summary>
    internal static class CNamespaceMarker
    {
    }
}
