// Stand-in for the COM interop assembly of the CodeWrights base interfaces type library
// (CWBASEINTERFACESLib): the one interface the repo uses. Declaration only.
using System.Runtime.InteropServices;

namespace CWBASEINTERFACESLib
{
    /// <summary>A GUI control that hands out its SDK module (003 CApplicationGUI implements it;
    /// the host asks for it to reach the module).</summary>
    [ComVisible(true)]
    public interface ISDKModuleProvider
    {
        object GetSDKModuleInterface();
    }
}
