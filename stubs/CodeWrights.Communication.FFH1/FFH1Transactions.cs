// Stand-in for CodeWrights.Communication.FFH1 (outside code: the CodeWrights FOUNDATION fieldbus
// H1 protocol stack, which cannot be had): the SM Identify and FMS Initiate transactions, their
// enums, the XML converter and bus information. Transactions are carried out on a CWFFH1Bus.
using System.Collections.Generic;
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
        FF_ER_CLASS_VFD_STATE
    }

    /// <summary>FMS error code; "other" (0) is the code of every class that has no finer one.</summary>
    public enum FF_ERROR_CODE
    {
        FF_ER_CODE_OTHER,
        FF_ER_CODE_PD_TAG_MISMATCH,
        FF_ER_CODE_VFD_UNKNOWN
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
            CWFFH1Device uDevice = null;
            if (uBus != null)
            {
                foreach (CWFFH1Device uCandidate in uBus.LiveList())
                {
                    if ((NodeAddress != 0 && uCandidate.NodeAddress == NodeAddress) ||
                        (NodeAddress == 0 && uCandidate.PDTag == PDTag))
                    {
                        uDevice = uCandidate;
                        break;
                    }
                }
            }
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
