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
        /// Builds the value of an attribute of an OFC item from the DD services: label (0), help
        /// (1) and validity (12) of every kind; for variables handling (2), unit (3), display
        /// format (4), range list (5) with its minimum and maximum values, edit format (6), value
        /// (7), type (9), size (10), enumeration (11) and error info (14); for menus their items
        /// (7) and style (13). Null for any other attribute.
        /// </summary>
        public unsafe Types.IAttributeValueBase createAttribute(CTLODataItemOFC dataItem, short attributeIndex, Types.eOnOfflineIdx enOnOffline, ref Types.tAttributeFlags attrFlags)
        {
            VMBlockItem* item = dataItem.GetVMBlockItem(enOnOffline);
            if (item == null)
            {
                return null;
            }
            attrFlags = Types.tAttributeFlags.kValid;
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
                    if (attributeIndex == (short)Types.eAttributeIndex.kStyle)
                    {
                        return new CAttrValueString(Text(DDS.MenuGetStyle((VMMenu*)item)));
                    }
                    break;
            }
            switch (attributeIndex)
            {
                case (short)Types.eAttributeIndex.kLabel:
                    return new CAttrValueString(Text(DDS.ItemGetLabel(item)));
                case (short)Types.eAttributeIndex.kHelp:
                    return new CAttrValueString(Text(DDS.ItemGetHelp(item)));
                case (short)Types.eAttributeIndex.kValidity:
                    return new CAttrValueIndex4(DDS.ItemIsValid(item) ? 1u : 0u);
                default:
                    return null;
            }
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
                case (short)Types.eAttributeIndex.kDisplayFormat:
                    return new CAttrValueString(Text(Module.VarGetDisplayFormat(variable)));
                case (short)Types.eAttributeIndex.kRange:
                    return new CAttrValueRange(dataItem.getTLOId(), variable, enOnOffline);
                case (short)Types.eAttributeIndex.kEditFormat:
                    return new CAttrValueString(Text(DDS.VarGetEditFormat(variable)));
                case (short)Types.eAttributeIndex.kValue:
                    EVAL_VAR_VALUE value = new EVAL_VAR_VALUE();
                    if (!Module.VarGetValue(variable, &value, false))
                    {
                        attrFlags = 0;
                        return null;
                    }
                    attrFlags = Module.VarIsValid(variable) ? Types.tAttributeFlags.kValid : 0;
                    return CAttrValueConversion.FromEvalVarValue(&value);
                case (short)Types.eAttributeIndex.kType:
                    return new CAttrValueUnsignedInt2((ushort)Module.VarGetType(variable));
                case (short)Types.eAttributeIndex.kSize:
                    return new CAttrValueUnsignedInt2((ushort)DDS.VarGetSize(variable));
                case (short)Types.eAttributeIndex.kEnumItems:
                    return (dataItem.getTLOKind() == Types.eTLOKind.TLO_ENUMERATED_VARIABLE) ? CreateEnumItems(variable) : null;
                case (short)Types.eAttributeIndex.kValidity:
                    return new CAttrValueIndex4(Module.VarIsValid(variable) ? 1u : 0u);
                case (short)Types.eAttributeIndex.kErrorInfo:
                    return new CAttrValueErrorInfo(dataItem);
                default:
                    return ((attributeIndex & 0xE000) == 0xA000 || (attributeIndex & 0xE000) == 0xC000) ? CreateRangeLimit(variable, attributeIndex) : null;
            }
        }

        /// <summary>
        /// The minimum (0xC000 | n) or maximum (0xA000 | n) of range pair n of a variable, as a
        /// value of the variable's type.
        /// </summary>
        private unsafe Types.IAttributeValueBase CreateRangeLimit(VMVar* variable, short attributeIndex)
        {
            int pair = attributeIndex & 0x1FFF;
            if (pair >= DDS.VarGetRangeCount(variable))
            {
                return null;
            }
            double limit = ((attributeIndex & 0xE000) == 0xC000) ? DDS.VarGetRangeMin(variable, pair) : DDS.VarGetRangeMax(variable, pair);
            EVAL_VAR_VALUE value = new EVAL_VAR_VALUE();
            value.type = (ushort)Module.VarGetType(variable);
            switch (value.type)
            {
                case CAttrValueConversion.DDS_INTEGER: value.val.i = (int)limit; break;
                case CAttrValueConversion.DDS_FLOAT: value.val.f = (float)limit; break;
                case CAttrValueConversion.DDS_DOUBLE: value.val.d = limit; break;
                default: value.val.u = (uint)limit; break;
            }
            return CAttrValueConversion.FromEvalVarValue(&value);
        }

        /// <summary>The entries of an enumeration: each a list of its value, label and help.</summary>
        private unsafe CAttrValueSingleValueList CreateEnumItems(VMVar* variable)
        {
            CAttrValueSingleValueList items = new CAttrValueSingleValueList();
            for (int i = 0; i < DDS.VarGetEnumCount(variable); i++)
            {
                CAttrValueSingleValueList entry = new CAttrValueSingleValueList();
                entry.AddItem(new CAttrValueIndex4(DDS.VarGetEnumValue(variable, i)));
                entry.AddItem(new CAttrValueString(Text(DDS.VarGetEnumLabel(variable, i))));
                entry.AddItem(new CAttrValueString(Text(DDS.VarGetEnumHelp(variable, i))));
                items.AddItem(entry);
            }
            return items;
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
                if (member == null) member = (VMBlockItem*)Module.BlockGetChart(vmBlock, itemId);
                if (member == null) member = (VMBlockItem*)Module.BlockGetGraph(vmBlock, itemId);
                if (member == null) member = (VMBlockItem*)Module.BlockGetGrid(vmBlock, itemId);
                if (member == null) member = (VMBlockItem*)Module.BlockGetImage(vmBlock, itemId);
                if (member != null)
                {
                    AddMemberToCollection(items, member, enOnOffline, Types.eTLOKind.TLO_UNKNOWN, Types.eMenuItemQualifier.NONE, block);
                }
                else
                {
                    Log.Warn(this, string.Format("Menu {0}: item 0x{1:x} cannot be resolved.", dataItem.getTLOName(), itemId));
                }
            }
            return items;
        }

        /// <summary>
        /// Adds a DD member to a menu item collection, creating its TLO in the member's block (the
        /// menu's, else the first initialized one) when it does not exist yet, or binding the TLO
        /// of the other side to this side's item.
        /// </summary>
        private unsafe void AddMemberToCollection(CAttrValueMenuItems collection, VMBlockItem* member, Types.eOnOfflineIdx enOnOffline, Types.eTLOKind kind, Types.eMenuItemQualifier qualifier, CFFDeviceBlock memberBlock = null)
        {
            CTLODataItemOFC memberItem = null;
            CFFDeviceBlock block = memberBlock;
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
            if ((memberItem == null || memberItem.GetVMBlockItem(enOnOffline) == null) && block != null)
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
