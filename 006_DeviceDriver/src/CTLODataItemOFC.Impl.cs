#region File details
#endregion
using System;
using System.Globalization;
using System.Threading;
using CoDIA.Infrastructure.Logging;

namespace DeviceDriver
{
    public partial class CTLODataItemOFC
    {
        /// <summary>Name of the static revision parameter of a block.</summary>
        private static string _StRevSymbolName = "ST_REV";

        /// <summary>DDS item types (VMBlockItem.ItemType) and the TLO kinds they give.</summary>
        private static int[] _ItemTypes = { 1, 3, 5, 6, 9, 10, 12, 14, 15, 16, 20, 21, 22, 23, 24, 25, 26, 27, 28 };
        private static Types.eTLOKind[] _ItemKinds =
        {
            Types.eTLOKind.TLO_GENERIC_VARIABLE, Types.eTLOKind.TLO_MENU, Types.eTLOKind.TLO_METHOD, Types.eTLOKind.TLO_REFRESH,
            Types.eTLOKind.TLO_ITEM_ARRAY, Types.eTLOKind.TLO_COLLECTION, Types.eTLOKind.TLO_BLOCK, Types.eTLOKind.TLO_COLLECTION,
            Types.eTLOKind.TLO_ITEM_ARRAY, Types.eTLOKind.TLO_VARIABLE_LIST, Types.eTLOKind.TLO_FILE, Types.eTLOKind.TLO_CHART,
            Types.eTLOKind.TLO_GRAPH, Types.eTLOKind.TLO_AXIS, Types.eTLOKind.TLO_WAVEFORM, Types.eTLOKind.TLO_SOURCE,
            Types.eTLOKind.TLO_LIST, Types.eTLOKind.TLO_GRID, Types.eTLOKind.TLO_IMAGE
        };

        public CTLODataItemOFC(CDeviceDriver deviceDriver, string tloName)
        {
            _DeviceDriver = deviceDriver;
            InternalConstructor(deviceDriver, tloName, Types.eTLOKind.TLO_UNKNOWN);
        }

        /// <summary>The TLO kind of a DD item: enumerated variables are told apart by their type.</summary>
        private unsafe static Types.eTLOKind GetKind(VMBlockItem* pVMBlockItem)
        {
            int index = Array.IndexOf(_ItemTypes, pVMBlockItem->ItemType);
            Types.eTLOKind kind = (index < 0) ? Types.eTLOKind.TLO_UNKNOWN : _ItemKinds[index];
            if (kind == Types.eTLOKind.TLO_GENERIC_VARIABLE)
            {
                int varType = VMVarConvAccess.OFCGetVarType((VMVar*)pVMBlockItem);
                if (varType == CAttrValueConversion.DDS_ENUMERATED || varType == CAttrValueConversion.DDS_BIT_ENUMERATED)
                {
                    kind = Types.eTLOKind.TLO_ENUMERATED_VARIABLE;
                }
            }
            return kind;
        }

        /// <summary>
        /// Binds the item to its DD item of one side; false if the item could not be parsed.
        /// </summary>
        public unsafe bool Initialize(CFFDeviceBlock block, VMBlockItem* pVMBlockItem, Types.eOnOfflineIdx enOnOffline)
        {
            _FFDeviceBlock = block;
            if (enOnOffline == Types.eOnOfflineIdx.ONLINE)
            {
                _pVMBlockItemOnline = pVMBlockItem;
            }
            else
            {
                _pVMBlockItemOffline = pVMBlockItem;
            }
            if (_enTLOKind == Types.eTLOKind.TLO_UNKNOWN)
            {
                _enTLOKind = GetKind(pVMBlockItem);
            }
            if (!IsCorrectlyParsed(enOnOffline))
            {
                return false;
            }
            ComputeAttributeRelations(enOnOffline);
            Update(enOnOffline, false);
            return true;
        }

        /// <summary>True for the ST_REV variable of a block.</summary>
        public unsafe bool IsStRevParameter()
        {
            VMBlockItem* item = _pVMBlockItemOnline != null ? _pVMBlockItemOnline : _pVMBlockItemOffline;
            CSymbolicNames symbolicNames = _DeviceDriver.SymbolicNames;
            return item != null && symbolicNames != null && _StRevSymbolName.Equals(symbolicNames.GetSymbolName(item->ItemId));
        }

        /// <summary>
        /// Attributes 0..14 of every kind (Types.eAttributeIndex), up to the Y axis (23) for axes,
        /// sources, waveforms, charts, graphs, grids and images.
        /// </summary>
        public override short getMaxAttributeIndex()
        {
            bool isEnhancement = _enTLOKind >= Types.eTLOKind.TLO_AXIS && _enTLOKind <= Types.eTLOKind.TLO_IMAGE;
            return (short)(isEnhancement ? Types.eAttributeIndex.kYAxis : Types.eAttributeIndex.kErrorInfo);
        }

        /// <summary>
        /// Asks the DD services to read the variable from the device; the result arrives through
        /// the read/write listener (OnReadComplete).
        /// </summary>
        public unsafe void RefreshFromDevice()
        {
            if (_pVMBlockItemOnline == null || _FFDeviceBlock == null)
            {
                return;
            }
            updateParamFlags((int)Types.tParamFlags.kRefreshPending, 0);
            if (!Module.DDSWrapperReadValue(_DeviceDriver.GetOFCInterpreter(), (uint)_FFDeviceBlock.GetBlockHandle(Types.eOnOfflineIdx.ONLINE), _pVMBlockItemOnline->ItemId, 0, 0))
            {
                OnReadComplete(false, Types.eOnOfflineIdx.ONLINE);
            }
        }

        /// <summary>Reads the variable from the device now and updates its value; false if it was not read.</summary>
        public unsafe bool ForceVariableValueUpdateFromDevice()
        {
            if (_pVMBlockItemOnline == null)
            {
                return false;
            }
            EVAL_VAR_VALUE value = new EVAL_VAR_VALUE();
            bool changed = false;
            bool success = Module.VarReadValue((VMVar*)_pVMBlockItemOnline, &value, &changed, true);
            OnReadComplete(success, Types.eOnOfflineIdx.ONLINE);
            return success;
        }

        /// <summary>Reads the variable in the background (thread pool).</summary>
        public void ForceVariableValueUpdateFromDeviceAsync()
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(ForceVariableValueUpdateFromDeviceAsync), this);
        }

        /// <summary>Runs this method item in its block and waits for its end.</summary>
        public unsafe bool ExecuteMethod()
        {
            return _pVMBlockItemOnline != null && _FFDeviceBlock != null && _FFDeviceBlock.ExecuteMethod((VMMethod*)_pVMBlockItemOnline);
        }

        /// <summary>
        /// Writes a variable value: offline into the data set, online (once the online
        /// initialisation has succeeded) through the DD services to the device; a value the device
        /// refuses is replaced by the one held before. Other attributes and kinds are stored like
        /// host values.
        /// </summary>
        public override unsafe void SetValue(short attributeIndex, Types.eOnOfflineIdx enOnOffline, object value, Types.tSetValueCallBack pCallback)
        {
            VMBlockItem* item = GetVMBlockItem(enOnOffline);
            bool isVariable = _enTLOKind == Types.eTLOKind.TLO_GENERIC_VARIABLE || _enTLOKind == Types.eTLOKind.TLO_ENUMERATED_VARIABLE;
            if (attributeIndex != (short)Types.eAttributeIndex.kValue || !isVariable)
            {
                base.SetValue(attributeIndex, enOnOffline, value, pCallback);
                return;
            }
            Types.IAttrValueSingleValueBase singleValue = value as Types.IAttrValueSingleValueBase;
            string text = (singleValue != null) ? singleValue.GetValueString() : Convert.ToString(value, CultureInfo.InvariantCulture);
            bool success = item != null && (enOnOffline == Types.eOnOfflineIdx.OFFLINE || _DeviceDriver.IsOnlineInitialisationComplete);
            EVAL_VAR_VALUE evalValue = new EVAL_VAR_VALUE();
            evalValue.type = success ? (ushort)Module.VarGetType((VMVar*)item) : (ushort)0;
            EVAL_VAR_VALUE heldValue = new EVAL_VAR_VALUE();
            bool changed = false;
            byte[] heldBytes = success && enOnOffline == Types.eOnOfflineIdx.ONLINE && Module.VarReadValue((VMVar*)item, &heldValue, &changed, false) ? CAttrValueConversion.GetBytesFromEvalVarValue(&heldValue, heldValue.size) : null;
            sbyte* buffer = stackalloc sbyte[256];
            evalValue.val.s.str = buffer;
            evalValue.size = 256;
            success = success && CAttrValueConversion.SetEvalVarValue(&evalValue, text) && Module.VarSetValue((VMVar*)item, &evalValue);
            if (success && enOnOffline == Types.eOnOfflineIdx.ONLINE)
            {
                _pSetValueCallBack = pCallback;
                success = Module.DDSWrapperWriteValue(_DeviceDriver.GetOFCInterpreter(), (uint)_FFDeviceBlock.GetBlockHandle(enOnOffline), item->ItemId, 0, 0);
                if (!success && heldBytes != null && CAttrValueConversion.SetEvalVarValueFromBytes(&evalValue, heldBytes))
                {
                    Module.VarSetValue((VMVar*)item, &evalValue);
                }
            }
            if (!success)
            {
                Log.Warn(this, string.Format("Writing '{0}' to {1} failed.", text, _strTLOName));
            }
            Update(enOnOffline, attributeIndex);
            if (enOnOffline == Types.eOnOfflineIdx.OFFLINE)
            {
                _DeviceDriver.SetDatasetModified();
            }
            if (pCallback != null)
            {
                Types.tAttributeFlags flags = 0;
                pCallback(getAttribute(attributeIndex, enOnOffline, ref flags), _enParamFlags | (success ? Types.tParamFlags.RECONCILE : 0), CTLODataset.GetTLOAttributeIdFromIndex(_TLOId, attributeIndex), enOnOffline);
            }
        }
    }
}
