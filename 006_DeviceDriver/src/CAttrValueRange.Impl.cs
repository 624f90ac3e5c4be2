namespace DeviceDriver
{
    public partial class CAttrValueRange
    {
        /// <summary>A range list of a TLO with the given number of min/max pairs.</summary>
        public CAttrValueRange(short tloID, int nSize)
        {
            _TLOId = tloID;
            _nSize = nSize;
        }

        /// <summary>The min/max pairs of the variable's range in the DD.</summary>
        private unsafe void InitializeInternal(short tloID, VMVar* var, Types.eOnOfflineIdx enOnOffline)
        {
            _TLOId = tloID;
            _nSize = (var != null) ? DDS.VarGetRangeCount(var) : 0;
        }
    }
}
