// Part of the CodeWrights.Communication.FFH1 stand-in: a plain FF H1 bus segment with simulated
// devices (node address, PD tag, device id, VFD tags, object dictionary), on which the
// transactions are carried out.
using System.Collections.Generic;

namespace CodeWrights.Communication.FFH1
{
    /// <summary>A simulated FF H1 device.</summary>
    public class CWFFH1Device
    {
        public CWFFH1Device(ushort nNodeAddress, string strPDTag, string strDevId, params string[] astrVfdTags)
        {
            NodeAddress = nNodeAddress;
            PDTag = strPDTag;
            DevId = strDevId;
            VfdTags = new List<string>(astrVfdTags);
        }

        public ushort NodeAddress { get; private set; }

        public string PDTag { get; set; }

        public string DevId { get; private set; }

        public List<string> VfdTags { get; private set; }

        /// <summary>True once an FMS Initiate opened a connection to it.</summary>
        public bool IsConnected { get; set; }

        /// <summary>The objects FMS services reach (none: the device answers no FMS Read, Write or GetOD).</summary>
        public CWFFH1ObjectDictionary ObjectDictionary { get; set; }
    }

    /// <summary>An FF H1 segment: the devices on it form the live list.</summary>
    public class CWFFH1Bus
    {
        private readonly List<CWFFH1Device> _lstDevices = new List<CWFFH1Device>();

        public void AddDevice(CWFFH1Device uDevice)
        {
            _lstDevices.Add(uDevice);
        }

        /// <summary>The devices answering on the segment, by node address.</summary>
        public IEnumerable<CWFFH1Device> LiveList()
        {
            List<CWFFH1Device> lstSorted = new List<CWFFH1Device>(_lstDevices);
            lstSorted.Sort((a, b) => a.NodeAddress.CompareTo(b.NodeAddress));
            return lstSorted;
        }
    }
}
