using System;
using CoDIA.Infrastructure.DesignByContract;
using DeviceDriverAccess.Types;

namespace DeviceDriver
{
    /// <summary>
    /// Specialized subclass of CTLODataItem that forwards updates from an original DataItem
    /// and, depending on the proxy type, redirects value changes to it.
    /// 
    /// Reason for the use of this class is an inconsistent situation in the device description. There are
    /// different DataItems in faceplate and toolbar pointing to the same attribute/value in the device.
    /// </summary>
    public partial class CTLODataItemProxy : CTLODataItem
    {
        public enum ProxyType : int
        {
            None = 0,
            BitEnumWithMask = 1
        }

        /// <summary>
        /// The original parameter that should get all method calls that are intercepted by this object at the time
        /// </summary>
        protected CTLODataItem _OriginalDataItem = null;

        protected ProxyType _ProxyType = ProxyType.None;

        protected bool _InitializedOnline = false;

        protected bool _InitializedOffline = false;

        /// <summary>
        /// Explicit access to the original DataItem....
        /// </summary>
        public CTLODataItem GetOriginalDataItem()
        {
            return _OriginalDataItem;
        }

        /// <summary>
        /// Called when an attribute of the original DataItem has been updated
        /// </summary>
        /// <param name="newValue"></param>
        /// <param name="attributeId"></param>
        /// <param name="enOnline"></param>
        public void OnOriginalTLOUpdate(IAttributeValueBase newValue, tAttributeFlags byFlags, tParamFlags enFlags, int attributeId, eOnOfflineIdx enOnline)
        {
            // Turns the attribute ID into the attribute-array index that setAttribute and
            // TriggerObservers expect.
            short attributeIndex = CTLODataset.GetAttributesIndexFromAttributeId(attributeId);

            // The parameter flags are copied for every proxy type before the switch, even when the
            // attribute itself is then ignored.
            _enParamFlags = enFlags;

            switch (_ProxyType)
            {
                case ProxyType.None:
                    setAttribute(newValue, attributeIndex, enOnline, byFlags);
                    TriggerObservers(attributeIndex, enOnline, true, true);
                    break;

                // A bit-enum proxy with a mask keeps its own value and value state. Only the other
                // attributes, such as those describing the parameter, are mirrored from the
                // original.
                case ProxyType.BitEnumWithMask:
                    switch (attributeIndex)
                    {
                        case (short)ATTR.ATTR_VALUE:
                        case (short)ATTR.ATTR_VALUE_STATE:
                            break;

                        default:
                            setAttribute(newValue, attributeIndex, enOnline, byFlags);
                            TriggerObservers(attributeIndex, enOnline, true, true);

                            break;
                    }
                    break;

                default:
                    DbC.Fail(this, "CTLODataItemProxy::OnOriginalTLOUpdate(): Unknown proxy type");
                    break;
            }
        }

        /// <summary>
        /// Writes are the other way round from updates. A plain proxy drops them without calling
        /// the callback, while a masked bit-enum proxy sends them to the original item. Its value
        /// then comes back through OnOriginalTLOUpdate.
        /// </summary>
        public override void SetValue(short attributeIndex, eOnOfflineIdx enOnOffline, object value, tSetValueCallBack pCallback)
        {
            switch (_ProxyType)
            {
                case ProxyType.None:
                    return;

                case ProxyType.BitEnumWithMask:
                    _OriginalDataItem.SetValue(attributeIndex, enOnOffline, value, pCallback);
                    break;
                default:
                    // The message names OnOriginalTLOUpdate even though it is raised in SetValue.
                    DbC.Fail(this, "CTLODataItemProxy::OnOriginalTLOUpdate(): Unknown proxy type");
                    break;
            }
        }

        public override String ToString()
        {
            return String.Format("Proxy Parameter \"{0}\" (TLO-Id: {1})", _strTLOName, _TLOId);
        }
    }
}
