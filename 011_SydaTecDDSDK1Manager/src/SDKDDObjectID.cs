using SDKTYPELIBLib;

namespace SydaTec.DDSDK1Manager
{
    /// <summary>
    /// Identifies a DD object of the device driver: its name, its TLO id and the access type it
    /// was asked for.
    /// </summary>
    public class SDKDDObjectID : ISDKDDObjectID
    {
        public SDKDDObjectID(string strName, int iID, enumSDKAccessType enAccessMode)
        {
            Name = strName;
            ID = iID;
            AccessMode = enAccessMode;
        }

        public string Name { get; private set; }
        public int ID { get; private set; }
        public enumSDKAccessType AccessMode { get; private set; }
    }
}
