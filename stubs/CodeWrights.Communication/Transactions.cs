// Stand-in for CodeWrights.Communication (outside code of the CodeWrights DTM framework, which
// cannot be had): transactions, the blocks and queues they run in, and the status context of a
// communication request. Transactions run against whatever channel object the frame connected the
// DTM to; protocol assemblies (FFH1) say how each transaction is carried out on it.
using System.Collections.Generic;

namespace CodeWrights.Communication
{
    /// <summary>Kind of a transaction block.</summary>
    public enum TRANSACTION_TYPE
    {
        START_CONNECTION,
        UPLOAD,
        DOWNLOAD,
        // A single request of the DTM or one of its components.
        TRANSACTION
    }

    /// <summary>Result of a transaction block.</summary>
    public enum BLOCK_RESULT
    {
        PENDING,
        SUCCEEDED,
        FAILED,
        CANCELLED
    }

    /// <summary>Communication result of one transaction.</summary>
    public enum COMM_ERROR
    {
        IEC_COMM_OK,
        IEC_COMM_NO_CHANNEL,
        IEC_COMM_NO_RESPONSE
    }

    /// <summary>Receives the responses of queued transactions (declaration only).</summary>
    public interface ITransactionCallback
    {
        void OnTransactionResponse(BaseTransactionInfo TInfo);
    }

    /// <summary>
    /// One transaction. The block it runs in is TBlock; Execute carries it out on the channel.
    /// </summary>
    public abstract class BaseTransactionInfo
    {
        public TransactionBlock TBlock { get; internal set; }

        /// <summary>Carries the transaction out on the channel and fills its response.</summary>
        protected internal abstract void Execute(object oChannel);
    }

    /// <summary>
    /// Transactions run one after another; a response handler may add transactions to the block
    /// or fail it, which stops the rest.
    /// </summary>
    public class TransactionBlock
    {
        private readonly List<BaseTransactionInfo> _lstTransactions = new List<BaseTransactionInfo>();
        private bool _bCancelled;

        public TransactionBlock(TRANSACTION_TYPE enType, string strInvokeId)
        {
            Type = enType;
            InvokeId = strInvokeId;
            BlockResult = BLOCK_RESULT.PENDING;
        }

        public TRANSACTION_TYPE Type { get; private set; }

        public string InvokeId { get; private set; }

        public BLOCK_RESULT BlockResult { get; set; }

        public bool IsRunning
        {
            get { return BlockResult == BLOCK_RESULT.PENDING; }
        }

        public void AddTransaction(BaseTransactionInfo TInfo)
        {
            TInfo.TBlock = this;
            _lstTransactions.Add(TInfo);
        }

        /// <summary>Stops the block before its next transaction.</summary>
        public void Cancel()
        {
            _bCancelled = true;
        }

        /// <summary>
        /// Runs the transactions in order, handing each response to onResponse, until the block
        /// fails, is cancelled or has none left. Returns the block result.
        /// </summary>
        public BLOCK_RESULT Run(object oChannel, System.Action<BaseTransactionInfo> onResponse)
        {
            for (int i = 0; i < _lstTransactions.Count && BlockResult == BLOCK_RESULT.PENDING; i++)
            {
                if (_bCancelled)
                {
                    BlockResult = BLOCK_RESULT.CANCELLED;
                    break;
                }
                _lstTransactions[i].Execute(oChannel);
                onResponse(_lstTransactions[i]);
            }
            if (BlockResult == BLOCK_RESULT.PENDING)
            {
                BlockResult = BLOCK_RESULT.SUCCEEDED;
            }
            return BlockResult;
        }
    }

    /// <summary>Transactions a DTM asks the framework to run, in order.</summary>
    public class TransactionQueue
    {
        private readonly Queue<BaseTransactionInfo> _quTransactions = new Queue<BaseTransactionInfo>();

        public int Count
        {
            get { return _quTransactions.Count; }
        }

        public void Enqueue(BaseTransactionInfo TInfo)
        {
            _quTransactions.Enqueue(TInfo);
        }

        public BaseTransactionInfo Dequeue()
        {
            return _quTransactions.Dequeue();
        }
    }

    /// <summary>Converter between the FDT communication XML and a protocol's transactions.</summary>
    public abstract class CWCommXmlConverter
    {
        /// <summary>Name of the protocol in the SDK.</summary>
        public abstract string SDKProtocolName { get; }
    }
}
