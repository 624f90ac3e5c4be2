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

        /// <summary>A variable with a value has one min/max pair, one without none.</summary>
        private unsafe void InitializeInternal(short tloID, VMVar* var, Types.eOnOfflineIdx enOnOffline)
        {
            _TLOId = tloID;
            _nSize = (var != null && Module.VarIsValid(var)) ? 1 : 0;
        }
    }
}
