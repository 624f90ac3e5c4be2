// Part of the stand-in for CWGenericBase (outside code: the CodeWrights DTM framework): the
// communication and business-object modules of a DTM, and channels.
using System.Collections.Generic;
using CodeWrights.Communication;

namespace CWGenericBase
{
    /// <summary>Base of a DTM's communication module.</summary>
    public class CWBaseComm
    {
        public CWBaseDTM DTMModule { get; internal set; }
    }

    /// <summary>
    /// Communication module of a device DTM: gives the transactions for connect, upload and
    /// download and receives their responses. The framework runs them in blocks on the channel.
    /// </summary>
    public class CWBaseDeviceComm : CWBaseComm
    {
        private readonly List<TransactionBlock> _lstRunning = new List<TransactionBlock>();
        private CWCommXmlConverter _XMLConverter;

        public CWBaseDeviceComm()
        {
            Configuration = new CWCommConfiguration();
        }

        public long BusAddress { get; set; }

        public CWCommConfiguration Configuration { get; private set; }

        public CWCommXmlConverter SetXMLConverter
        {
            set { _XMLConverter = value; }
        }

        public CWCommXmlConverter XMLConverter
        {
            get { return _XMLConverter; }
        }

        protected internal virtual void OnInitialized()
        {
        }

        public virtual bool GetValidationTransactions(ref TransactionQueue TValidation, ref ITransactionCallback TCallback)
        {
            return true;
        }

        public virtual void GetUploadTransactions(string invokeID, ref TransactionQueue TUpload, ref ITransactionCallback TCallback)
        {
        }

        public virtual void GetDownloadTransactions(string invokeID, ref TransactionQueue TDownload, ref ITransactionCallback TCallback)
        {
        }

        public virtual void OnTransactionResponse(BaseTransactionInfo TInfo)
        {
        }

        /// <summary>Cancels the running transaction block of the invoke id; false if there is none.</summary>
        protected internal virtual bool HandleIDtmOnlineParameter_CancelAction(string invokeId)
        {
            lock (_lstRunning)
            {
                TransactionBlock uBlock = _lstRunning.Find(b => b.InvokeId == invokeId && b.IsRunning);
                if (uBlock == null) return false;
                uBlock.Cancel();
                return true;
            }
        }

        /// <summary>Runs the queued transactions as one block on the channel.</summary>
        internal BLOCK_RESULT RunBlock(TRANSACTION_TYPE enType, string strInvokeId, TransactionQueue uQueue, object oChannel)
        {
            TransactionBlock uBlock = new TransactionBlock(enType, strInvokeId);
            while (uQueue.Count > 0)
            {
                uBlock.AddTransaction(uQueue.Dequeue());
            }
            lock (_lstRunning) _lstRunning.Add(uBlock);
            try
            {
                return uBlock.Run(oChannel, OnTransactionResponse);
            }
            finally
            {
                lock (_lstRunning) _lstRunning.Remove(uBlock);
            }
        }
    }

    /// <summary>Base of a DTM's business object.</summary>
    public class CWBaseBusinessObject
    {
    }

    /// <summary>Business object of a DD device DTM.</summary>
    public class CWDDBusinessObject : CWBaseBusinessObject
    {
    }

    /// <summary>A channel of a DTM with its own communication and business object.</summary>
    public class CWChannel
    {
        public CWChannel(string strChannelName, CWBaseDTM pDTMModule, CWBaseComm pComm, CWBaseBusinessObject pBO, bool bIsGateway, string[] astrProtocols)
        {
        }
    }
}
