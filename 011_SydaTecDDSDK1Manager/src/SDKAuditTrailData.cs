using System;

namespace SydaTec.DDSDK1Manager
{
    /// <summary>
    /// One audit-trail entry: the variable (or function) and menu it concerns, the text shown
    /// for it and, for a value change, the old and the new value.
    /// </summary>
    public class SDKAuditTrailData
    {
        #region Constructors
        public SDKAuditTrailData(string strVarKey, string strMenuKey, string strDisplay)
            : this(strVarKey, strMenuKey, strDisplay, null, null)
        {
        }

        public SDKAuditTrailData(string strVarKey, string strMenuKey, string strDisplay, string strOldValue, string strNewValue)
        {
            VarKey = strVarKey;
            MenuKey = strMenuKey;
            Display = strDisplay;
            OldValue = strOldValue;
            NewValue = strNewValue;
            TimeStamp = DateTime.Now;
        }
        #endregion

        #region Properties
        public string VarKey { get; private set; }
        public string MenuKey { get; private set; }
        public string Display { get; private set; }
        /// <summary>null for a function entry.</summary>
        public string OldValue { get; private set; }
        /// <summary>null for a function entry.</summary>
        public string NewValue { get; private set; }
        public DateTime TimeStamp { get; private set; }
        /// <summary>The sequence (a function's start to end) the entry belongs to; 0 for none.</summary>
        public int SequenceId { get; internal set; }
        #endregion

        public override string ToString()
        {
            return (OldValue == null) ? Display : Display + ": '" + OldValue + "' -> '" + NewValue + "'";
        }
    }
}
