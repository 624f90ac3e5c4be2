using System;
using System.Collections.Generic;

namespace SydaTec.DDSDK1Manager
{
    /// <summary>
    /// Collects the audit-trail entries of a DTM instance in order. A function's entries form a
    /// sequence from AddAndStartSequence to AddAndEndSequence; sequences may nest. Each new entry
    /// is also reported through EntryAdded (for the frame's audit trail).
    /// </summary>
    public class SDKAuditTrailEventHelper
    {
        #region Variables
        private readonly List<SDKAuditTrailData> _lstEntries = new List<SDKAuditTrailData>();
        private readonly Stack<int> _stkOpenSequences = new Stack<int>();
        private int _iLastSequenceId;
        #endregion

        /// <summary>Raised for every entry added.</summary>
        public event Action<SDKAuditTrailData> EntryAdded;

        /// <summary>A copy of the entries, oldest first.</summary>
        public IList<SDKAuditTrailData> Entries
        {
            get { lock (_lstEntries) return _lstEntries.ToArray(); }
        }

        /// <summary>Adds an entry to the open sequence, if any.</summary>
        public void Add(SDKAuditTrailData oData)
        {
            lock (_lstEntries)
            {
                oData.SequenceId = (_stkOpenSequences.Count > 0) ? _stkOpenSequences.Peek() : 0;
            }
            Append(oData);
        }

        /// <summary>Opens a new sequence with this entry.</summary>
        public void AddAndStartSequence(SDKAuditTrailData oData)
        {
            lock (_lstEntries)
            {
                _stkOpenSequences.Push(++_iLastSequenceId);
                oData.SequenceId = _iLastSequenceId;
            }
            Append(oData);
        }

        /// <summary>Closes the open sequence with this entry (a closed or no sequence: 0).</summary>
        public void AddAndEndSequence(SDKAuditTrailData oData)
        {
            lock (_lstEntries)
            {
                oData.SequenceId = (_stkOpenSequences.Count > 0) ? _stkOpenSequences.Pop() : 0;
            }
            Append(oData);
        }

        private void Append(SDKAuditTrailData oData)
        {
            lock (_lstEntries)
            {
                _lstEntries.Add(oData);
            }
            Action<SDKAuditTrailData> handler = EntryAdded;
            if (handler != null) handler(oData);
        }
    }
}
