/*
 * Collects the init, exit and refresh action lists of a source or waveform item from the online
 * side of its block, and turns each method id in a list into a method data item of that same
 * block. The constructor is the only place here that reads the lists; items of any other kind get
 * none.
 */
#region File details
#endregion

using System.Collections;

namespace DeviceDriver
{
    public partial class CTLODataItemOFCActions
    {
        public unsafe CTLODataItemOFCActions(CTLODataItemOFC dataItemOFC)
        {
            _DataItemOFC = dataItemOFC;
            VMBlockItem* item = dataItemOFC.GetVMBlockItem(Types.eOnOfflineIdx.ONLINE);
            // The item must already belong to a block, because that block is dereferenced at once;
            // both pointers come from the online side only.
            VMBlock* vmBlock = dataItemOFC.GetFFDeviceBlock().GetVMBlock(Types.eOnOfflineIdx.ONLINE);
            // Only sources and waveforms reach SetActionMethods; every other kind skips it.
            switch (dataItemOFC.getTLOKind())
            {
                case Types.eTLOKind.TLO_SOURCE:
                    SetActionMethods(vmBlock, Module.SourceGetInitActions((VMSource*)item, true),
                        Module.SourceGetExitActions((VMSource*)item, true), Module.SourceGetRefreshActions((VMSource*)item, true));
                    break;
                case Types.eTLOKind.TLO_WAVEFORM:
                    SetActionMethods(vmBlock, Module.WaveFormGetInitActions((VMWaveForm*)item, true),
                        Module.WaveFormGetExitActions((VMWaveForm*)item, true), Module.WaveFormGetRefreshActions((VMWaveForm*)item, true));
                    break;
            }
        }

        /// <summary>
        /// The method items of an action list, created in the data set as needed; null for an
        /// empty or missing list.
        /// </summary>
        private unsafe CTLODataItemOFC[] GetActionMethods(VMBlock* pVMBlock, ITEM_ID_LIST* actionIDs)
        {
            if (actionIDs == null || actionIDs->count == 0)
            {
                return null;
            }
            ArrayList methods = new ArrayList();
            CFFDeviceBlock block = _DataItemOFC.GetFFDeviceBlock();
            for (int i = 0; i < actionIDs->count; i++)
            {
                // An id that the block does not resolve to a method is skipped. So is a method
                // that the block does not add as an item.
                VMMethod* method = Module.BlockGetMethod(pVMBlock, actionIDs->list[i]);
                CTLODataItemOFC methodItem = (method == null) ? null : block.AddTLODataItemOFC((VMBlockItem*)method, Types.eOnOfflineIdx.ONLINE);
                if (methodItem != null)
                {
                    methods.Add(methodItem);
                }
            }
            // If nothing resolves, the result is null, the same as for an empty list. For example,
            // three ids of which none resolve give null, not an empty array.
            return (methods.Count == 0) ? null : (CTLODataItemOFC[])methods.ToArray(typeof(CTLODataItemOFC));
        }
    }
}
