// Stand-in for the COM interop assembly of the product's XPDDSDK1Manager type library
// (NETXP_XPDDSDK1MANAGERLib): the one interface the repo uses. Declaration only.
namespace NETXP_XPDDSDK1MANAGERLib
{
    /// <summary>Receives the result of an asynchronous call (002 CEData implements it).</summary>
    public interface IXPAsyncStatusCallback
    {
        void OnAsyncResult(int AsyncObjectID, object Value, bool bSuccess);
    }
}
