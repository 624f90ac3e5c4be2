using System.Windows.Forms;

using Common;
using Logger;

using RenderingEngine;

using UserInterfaceBase;

using SDKTYPELIBLib;

namespace IxmeMex
{
    /// <summary>
    /// Wrapping the IDD NativeType Separator
    /// </summary>
    public class CESeparator : CEData
    {

        /// <summary>
        /// Function creates a new instance of CESeparator
        /// </summary>
        public CESeparator(CEData oDataParent, string sIdentifierValue, string sSeparatorType)
            : base()
        {
            // A separator has no observers and is valid from the start; its type string is kept in
            // sValue.
            bValidity = true;
            sIdentifier = sIdentifierValue;
            sValue = sSeparatorType;
            eAccess = oDataParent.eAccess;
            eStyle = enumMenuType.SEPERATOR;
            oParent = oDataParent;
        }

        /// <summary>
        /// Function to release the CESeparator
        /// </summary>
        public override void Release()
        {
            base.Release();
        }

    }
}
