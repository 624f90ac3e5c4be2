namespace DeviceDriver
{
    using System;
    using CoDIA.Infrastructure.Logging;

    public partial class CTLOAttributeFactoryOFC
    {
        public CTLOAttributeFactoryOFC(CDeviceDriver deviceDriver)
        {
            _DeviceDriver = deviceDriver;
            CConfiguration configuration = deviceDriver.GetConfiguration();
            _ShowTLONames = "true".Equals(configuration.GetString("show-tlo-names"), StringComparison.OrdinalIgnoreCase);
            _SuppressRecordLabels = "true".Equals(configuration.GetString("suppress-record-labels"), StringComparison.OrdinalIgnoreCase);
        }

        private static unsafe string Text(sbyte* text)
        {
            return (text == null) ? string.Empty : new string(text);
        }

        /// <summary>
        /// Builds the value of an attribute of an OFC item from the DD services: for variables
        /// label (0), help (1), handling (2), unit (3), display format (4), range list (5),
        /// value (7) and error info (14); for menus their items (7). Null for any other attribute.
        /// </summary>
        public unsafe Types.IAttributeValueBase createAttribute(CTLODataItemOFC dataItem, short attributeIndex, Types.eOnOfflineIdx enOnOffline, ref Types.tAttributeFlags attrFlags)
        {
            VMBlockItem* item = dataItem.GetVMBlockItem(enOnOffline);
            if (item == null)
            {
                return null;
            }
            attrFlags = Types.tAttributeFlags.kValid;
            if (attributeIndex == (short)Types.eAttributeIndex.kErrorInfo)
            {
                return new CAttrValueErrorInfo(dataItem);
            }
            switch (dataItem.getTLOKind())
            {
                case Types.eTLOKind.TLO_GENERIC_VARIABLE:
                case Types.eTLOKind.TLO_ENUMERATED_VARIABLE:
                    return CreateVariableAttribute(dataItem, (VMVar*)item, attributeIndex, enOnOffline, ref attrFlags);
                case Types.eTLOKind.TLO_MENU:
                    if (attributeIndex == (short)Types.eAttributeIndex.kValue)
                    {
                        return CreateMenuItems(dataItem, (VMMenu*)item, enOnOffline);
                    }
                    break;
            }
            if (attributeIndex == (short)Types.eAttributeIndex.kLabel)
            {
                return new CAttrValueString(dataItem.getTLOName());
            }
            return null;
        }

        private unsafe Types.IAttributeValueBase CreateVariableAttribute(CTLODataItemOFC dataItem, VMVar* variable, short attributeIndex, Types.eOnOfflineIdx enOnOffline, ref Types.tAttributeFlags attrFlags)
        {
            switch (attributeIndex)
            {
                case (short)Types.eAttributeIndex.kLabel:
                    string label = Text(Module.VarGetLabel(variable));
                    return new CAttrValueString(_ShowTLONames ? string.Format("{0} [{1}]", label, dataItem.getTLOName()) : label);
                case (short)Types.eAttributeIndex.kHelp:
                    return new CAttrValueString(Text(Module.VarGetHelp(variable)));
                case (short)Types.eAttributeIndex.kHandling:
                    return new CAttrValueHandling(Module.VarIsReadable(variable), Module.VarIsWritable(variable));
                case (short)Types.eAttributeIndex.kUnit:
                    return new CAttrValueString(Text(Module.VarGetUnit(variable)));
                case 4:
                    return new CAttrValueString(Text(Module.VarGetDisplayFormat(variable)));
                case 5:
                    return new CAttrValueRange(dataItem.getTLOId(), variable, enOnOffline);
                case (short)Types.eAttributeIndex.kValue:
                    EVAL_VAR_VALUE value = new EVAL_VAR_VALUE();
                    if (!Module.VarGetValue(variable, &value, false))
                    {
                        attrFlags = 0;
                        return null;
                    }
                    attrFlags = Module.VarIsValid(variable) ? Types.tAttributeFlags.kValid : 0;
                    return CAttrValueConversion.FromEvalVarValue(&value);
                default:
                    return null;
            }
        }

        /// <summary>The items of a menu, resolved to TLOs of the menu's block.</summary>
        private unsafe CAttrValueMenuItems CreateMenuItems(CTLODataItemOFC dataItem, VMMenu* menu, Types.eOnOfflineIdx enOnOffline)
        {
            CAttrValueMenuItems items = new CAttrValueMenuItems();
            CFFDeviceBlock block = dataItem.GetFFDeviceBlock();
            VMBlock* vmBlock = block.GetVMBlock(enOnOffline);
            int blockHandle = block.GetBlockHandle(enOnOffline);
            for (int i = 0; Module.MenuGetItem(menu, i) != null; i++)
            {
                uint itemId = 0;
                int subindex = 0;
                ushort index = 0;
                if (!Module.DDSWrapperResolveTrail(_DeviceDriver.GetOFCInterpreter(), blockHandle, Module.MenuGetItemTrail(menu, i), &itemId, &subindex, &index))
                {
                    continue;
                }
                VMBlockItem* member = (VMBlockItem*)Module.BlockGetVariable(vmBlock, itemId, subindex);
                if (member == null) member = (VMBlockItem*)Module.BlockGetMenu(vmBlock, itemId);
                if (member == null) member = (VMBlockItem*)Module.BlockGetMethod(vmBlock, itemId);
                if (member != null)
                {
                    AddMemberToCollection(items, member, enOnOffline, Types.eTLOKind.TLO_UNKNOWN);
                }
                else
                {
                    Log.Warn(this, string.Format("Menu {0}: item 0x{1:x} cannot be resolved.", dataItem.getTLOName(), itemId));
                }
            }
            return items;
        }

        /// <summary>
        /// Adds a DD member to a menu item collection, creating its TLO in the member's block when
        /// it does not exist yet.
        /// </summary>
        private unsafe void AddMemberToCollection(CAttrValueMenuItems collection, VMBlockItem* member, Types.eOnOfflineIdx enOnOffline, Types.eTLOKind kind, Types.eMenuItemQualifier qualifier)
        {
            CTLODataItemOFC memberItem = null;
            CFFDeviceBlock block = null;
            foreach (CFFDeviceBlock blockLoop in _DeviceDriver.GetFFDeviceBlocks())
            {
                memberItem = _DeviceDriver.GetDataItemOFC(blockLoop, member);
                if (memberItem != null)
                {
                    break;
                }
                if (block == null && blockLoop.IsInitialized(enOnOffline))
                {
                    block = blockLoop;
                }
            }
            if (memberItem == null && block != null)
            {
                memberItem = block.AddTLODataItemOFC(member, enOnOffline);
            }
            if (memberItem != null)
            {
                collection.AddItem(new CAttrValueReference(memberItem.getTLOName(), memberItem.getTLOId(),
                    kind == Types.eTLOKind.TLO_UNKNOWN ? memberItem.getTLOKind() : kind), qualifier);
            }
        }
    }
}
