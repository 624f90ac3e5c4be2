// Stand-in for CodeWrights.Communication.FFH1 (outside code: the CodeWrights FOUNDATION fieldbus
// H1 protocol stack, which cannot be had): the SM Identify, FMS Initiate and FMS Read, Write and
// GetOD transactions, their enums, the XML converter and bus information. Transactions are
// carried out on a CWFFH1Bus.
using System.Collections.Generic;
using System.Linq;
using CodeWrights.Communication;

namespace CodeWrights.Communication.FFH1
{
    /// <summary>Reason code of an SM service response.</summary>
    public enum FF_REASON_CODE
    {
        FF_RC_POSITIVE,
        FF_RC_NO_RESPONSE
    }

    /// <summary>
    /// FMS error class. A transaction that reported no error keeps the first value.
    /// </summary>
    public enum FF_ERROR_CLASS
    {
        FF_ER_CLASS_APPLICATION,
        FF_ER_CLASS_INITIATE,
        FF_ER_CLASS_VFD_STATE,
        FF_ER_CLASS_ACCESS = 5
    }

    /// <summary>FMS error code; "other" (0) is the code of every class that has no finer one.</summary>
    public enum FF_ERROR_CODE
    {
        FF_ER_CODE_OTHER,
        FF_ER_CODE_PD_TAG_MISMATCH,
        FF_ER_CODE_VFD_UNKNOWN,
        // Codes of the access class.
        FF_ER_CODE_OBJECT_ACCESS_DENIED = 3,
        FF_ER_CODE_OBJECT_NON_EXISTENT = 7,
        FF_ER_CODE_TYPE_CONFLICT = 8
    }

    /// <summary>Connect option of an FMS Initiate.</summary>
    public enum FF_CONNECT_OPTION
    {
        FF_CO_UNDEFINED
    }

    /// <summary>One device answering an SM Identify.</summary>
    public class CWFFH1SmIdentifyResponseEntry
    {
        public CWFFH1SmIdentifyResponseEntry(ushort nNodeAddress, string strPDTag, string strDevId)
        {
            NodeAddress = nNodeAddress;
            PDTag = strPDTag;
            DevId = strDevId;
        }

        public ushort NodeAddress { get; private set; }

        public string PDTag { get; private set; }

        public string DevId { get; private set; }
    }

    /// <summary>
    /// SM Identify: asks the device at NodeId for its PD tag and device id; node 0 asks every
    /// device on the live list.
    /// </summary>
    public class CWFFH1SmIdentifyTransaction : BaseTransactionInfo
    {
        public CWFFH1SmIdentifyTransaction(ushort nLink, ushort nNodeAddress, ushort nTimeout)
        {
            NodeId = nNodeAddress;
            ResponseEntries = new List<CWFFH1SmIdentifyResponseEntry>();
            ReasonCode = FF_REASON_CODE.FF_RC_NO_RESPONSE;
        }

        public ushort NodeId { get; private set; }

        public FF_REASON_CODE ReasonCode { get; private set; }

        public COMM_ERROR CommError { get; private set; }

        public List<CWFFH1SmIdentifyResponseEntry> ResponseEntries { get; private set; }

        protected override void Execute(object oChannel)
        {
            CWFFH1Bus uBus = oChannel as CWFFH1Bus;
            ResponseEntries.Clear();
            if (uBus == null)
            {
                CommError = COMM_ERROR.IEC_COMM_NO_CHANNEL;
                return;
            }
            CommError = COMM_ERROR.IEC_COMM_OK;
            foreach (CWFFH1Device uDevice in uBus.LiveList())
            {
                if (NodeId == 0 || uDevice.NodeAddress == NodeId)
                {
                    ResponseEntries.Add(new CWFFH1SmIdentifyResponseEntry(uDevice.NodeAddress, uDevice.PDTag, uDevice.DevId));
                }
            }
            ReasonCode = (ResponseEntries.Count > 0) ? FF_REASON_CODE.FF_RC_POSITIVE : FF_REASON_CODE.FF_RC_NO_RESPONSE;
        }
    }

    /// <summary>
    /// FMS Initiate: opens the connection to the VFD named VfdTag of the device at NodeAddress
    /// whose PD tag is PDTag (node 0: the device with that PD tag).
    /// </summary>
    public class CWFFH1FmsInitiateTransaction : BaseTransactionInfo
    {
        public CWFFH1FmsInitiateTransaction(FF_CONNECT_OPTION enOption, string strPDTag, ushort nLink, ushort nNodeAddress, ushort nTimeout, string strVfdTag)
        {
            PDTag = strPDTag;
            NodeAddress = nNodeAddress;
            VfdTag = strVfdTag;
        }

        public string PDTag { get; private set; }

        public ushort NodeAddress { get; private set; }

        public string VfdTag { get; private set; }

        public bool TransactionSuccessful { get; private set; }

        public FF_ERROR_CLASS ErrorClass { get; private set; }

        public FF_ERROR_CODE ErrorCode { get; private set; }

        protected override void Execute(object oChannel)
        {
            CWFFH1Bus uBus = oChannel as CWFFH1Bus;
            CWFFH1Device uDevice = (uBus == null) ? null : uBus.LiveList().FirstOrDefault(d => (NodeAddress != 0 && d.NodeAddress == NodeAddress) ||
                (NodeAddress == 0 && d.PDTag == PDTag));
            if (uDevice == null)
            {
                SetError(FF_ERROR_CLASS.FF_ER_CLASS_INITIATE, FF_ERROR_CODE.FF_ER_CODE_OTHER);
            }
            else if (uDevice.PDTag != PDTag)
            {
                SetError(FF_ERROR_CLASS.FF_ER_CLASS_INITIATE, FF_ERROR_CODE.FF_ER_CODE_PD_TAG_MISMATCH);
            }
            else if (!uDevice.VfdTags.Contains(VfdTag))
            {
                SetError(FF_ERROR_CLASS.FF_ER_CLASS_VFD_STATE, FF_ERROR_CODE.FF_ER_CODE_VFD_UNKNOWN);
            }
            else
            {
                uDevice.IsConnected = true;
                TransactionSuccessful = true;
            }
        }

        private void SetError(FF_ERROR_CLASS enClass, FF_ERROR_CODE enCode)
        {
            ErrorClass = enClass;
            ErrorCode = enCode;
            TransactionSuccessful = false;
        }
    }

    /// <summary>
    /// An FMS service on the connection an FMS Initiate opened to the device at NodeAddress: that
    /// device answers it from its object dictionary. Without such a connected device the
    /// transaction gets no response (CommError); a refusal of the device is an error of the access
    /// class.
    /// </summary>
    public abstract class CWFFH1FmsTransaction : BaseTransactionInfo
    {
        protected CWFFH1FmsTransaction(uint nIndex, uint nSubIndex)
        {
            Index = nIndex;
            SubIndex = nSubIndex;
            CommError = COMM_ERROR.IEC_COMM_NO_RESPONSE;
        }

        public uint Index { get; private set; }

        public uint SubIndex { get; private set; }

        /// <summary>The node address of the device whose connection carries the service.</summary>
        public ushort NodeAddress { get; set; }

        /// <summary>The reply of a read or GetOD.</summary>
        public byte[] Data { get; protected set; }

        public COMM_ERROR CommError { get; private set; }

        public bool TransactionSuccessful { get; private set; }

        public FF_ERROR_CLASS ErrorClass { get; private set; }

        public FF_ERROR_CODE ErrorCode { get; private set; }

        protected override void Execute(object oChannel)
        {
            CWFFH1Bus uBus = oChannel as CWFFH1Bus;
            CWFFH1Device uDevice = (uBus == null) ? null : uBus.LiveList().FirstOrDefault(d => d.NodeAddress == NodeAddress && d.IsConnected && d.ObjectDictionary != null);
            if (uDevice == null) return;
            CommError = COMM_ERROR.IEC_COMM_OK;
            ErrorCode = Serve(uDevice.ObjectDictionary);
            TransactionSuccessful = ErrorCode == FF_ERROR_CODE.FF_ER_CODE_OTHER;
            ErrorClass = TransactionSuccessful ? FF_ERROR_CLASS.FF_ER_CLASS_APPLICATION : FF_ERROR_CLASS.FF_ER_CLASS_ACCESS;
        }

        /// <summary>Carries the service out on the object dictionary: its error code, "other" when none.</summary>
        protected abstract FF_ERROR_CODE Serve(CWFFH1ObjectDictionary uObjectDictionary);
    }

    /// <summary>FMS Read of an object (sub-index 0: all of it).</summary>
    public class CWFFH1FmsReadTransaction : CWFFH1FmsTransaction
    {
        public CWFFH1FmsReadTransaction(uint nIndex, uint nSubIndex)
            : base(nIndex, nSubIndex)
        {
        }

        protected override FF_ERROR_CODE Serve(CWFFH1ObjectDictionary uObjectDictionary)
        {
            byte[] abData;
            FF_ERROR_CODE enCode = uObjectDictionary.Read(Index, SubIndex, out abData);
            Data = abData;
            return enCode;
        }
    }

    /// <summary>FMS Write of an object (sub-index 0: all of it).</summary>
    public class CWFFH1FmsWriteTransaction : CWFFH1FmsTransaction
    {
        private readonly byte[] _abRequestData;

        public CWFFH1FmsWriteTransaction(uint nIndex, uint nSubIndex, byte[] abRequestData)
            : base(nIndex, nSubIndex)
        {
            _abRequestData = abRequestData;
        }

        protected override FF_ERROR_CODE Serve(CWFFH1ObjectDictionary uObjectDictionary)
        {
            return uObjectDictionary.Write(Index, SubIndex, _abRequestData);
        }
    }

    /// <summary>FMS GetOD of one object description.</summary>
    public class CWFFH1FmsGetOdTransaction : CWFFH1FmsTransaction
    {
        public CWFFH1FmsGetOdTransaction(uint nIndex)
            : base(nIndex, 0)
        {
        }

        protected override FF_ERROR_CODE Serve(CWFFH1ObjectDictionary uObjectDictionary)
        {
            byte[] abData;
            FF_ERROR_CODE enCode = uObjectDictionary.GetObjectDescription(Index, out abData);
            Data = abData;
            return enCode;
        }
    }

    /// <summary>Converter of the FF H1 communication XML.</summary>
    public class CWFFH1CommXmlConverter : CWCommXmlConverter
    {
        public override string SDKProtocolName
        {
            get { return "FF_H1"; }
        }
    }

    /// <summary>Bus information of the FF H1 protocol (reported in a DTM's parameters).</summary>
    public class FFH1BusInformation
    {
        public string ProtocolName
        {
            get { return "FOUNDATION fieldbus H1"; }
        }
    }
}
