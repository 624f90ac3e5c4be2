#region File details
#endregion

using System.Collections;

namespace DeviceDriver
{
    /// <summary>
    /// Keeps the modified state of the offline data set and builds its persistent form: the
    /// offline values of the persistent items by TLO name.
    /// </summary>
    public class CPersistency
    {
        private CDeviceDriver _DeviceDriver;
        private bool _DatasetModified;

        public CPersistency(CDeviceDriver deviceDriver)
        {
            _DeviceDriver = deviceDriver;
        }

        public bool IsDatasetModified
        {
            get { return _DatasetModified; }
        }

        public void SetDatasetModified()
        {
            _DatasetModified = true;
        }

        /// <summary>
        /// A table of TLO name to value text of every persistent item's offline value; the
        /// modified flag is cleared.
        /// </summary>
        public object CreatePersistency()
        {
            Hashtable htValues = new Hashtable();
            CTLODataset dataset = _DeviceDriver.GetTLODataset();
            IEnumerator ids = dataset.GetTLOEnumerator();
            while (ids.MoveNext())
            {
                CTLODataItem dataItem = dataset.GetDataItem((short)ids.Current);
                if (dataItem != null && dataItem.Persistent)
                {
                    Types.tAttributeFlags flags = 0;
                    Types.IAttrValueSingleValueBase value = dataItem.getAttribute((short)Types.eAttributeIndex.kValue, Types.eOnOfflineIdx.OFFLINE, ref flags) as Types.IAttrValueSingleValueBase;
                    if (value != null)
                    {
                        htValues[dataItem.getTLOName()] = value.GetValueString();
                    }
                }
            }
            _DatasetModified = false;
            return htValues;
        }
    }
}
