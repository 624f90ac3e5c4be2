using System.Collections.Generic;

namespace SydaTec.DDSDK1Manager
{
    /// <summary>
    /// A list of values as the modules read it (menu items, members, a waveform's points).
    /// </summary>
    public class SDKSingleValueList
    {
        private readonly List<object> _lstItems = new List<object>();

        public int Count
        {
            get { return _lstItems.Count; }
        }

        public object GetItem(int iIndex)
        {
            return _lstItems[iIndex];
        }

        internal void Add(object oItem)
        {
            _lstItems.Add(oItem);
        }
    }
}
