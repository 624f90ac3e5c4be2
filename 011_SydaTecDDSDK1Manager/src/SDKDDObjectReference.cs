using SDKTYPELIBLib;

namespace SydaTec.DDSDK1Manager
{
    /// <summary>
    /// A reference to a DD object in a menu item, member or vector list: its name and kind.
    /// </summary>
    public class SDKDDObjectReference : ISDKDDObjectReference
    {
        public SDKDDObjectReference(string strName, enumSDKObjectType enType)
        {
            Name = strName;
            Type = enType;
        }

        public string Name { get; private set; }

        /// <summary>The object's kind (an <see cref="enumSDKObjectType"/>).</summary>
        public object Type { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
