namespace DeviceDriver
{
    using System;
    using System.Collections;

    public partial class CSymbolicNames
    {
        /// <summary>Symbol by DD item id, the reverse of <see cref="_htSymbols"/>.</summary>
        private Hashtable _htSymbolsById = new Hashtable();

        /// <summary>Adds a symbol of the DD's symbol file.</summary>
        public void AddSymbol(SDDSymbol symbol)
        {
            _htSymbols[symbol.SymbolName] = symbol;
            _htSymbolsById[symbol.DDItemId] = symbol;
        }

        public int Count
        {
            get { return _htSymbols.Count; }
        }

        /// <summary>The DD item id of a symbol name, 0 if it is unknown.</summary>
        public uint GetDDItemId(string symbolName)
        {
            object symbol = _htSymbols[symbolName];
            return (symbol == null) ? 0 : ((SDDSymbol)symbol).DDItemId;
        }

        /// <summary>The symbol name of a DD item id, or null.</summary>
        public string GetSymbolName(uint ddItemId)
        {
            object symbol = _htSymbolsById[ddItemId];
            return (symbol == null) ? null : ((SDDSymbol)symbol).SymbolName;
        }

        /// <summary>
        /// Name of a block instance: its tag (its short name when the tag is unknown), with the
        /// instance number appended for the second and later instances, e.g. "FB1_1".
        /// </summary>
        public string CreateTLOName(CFFDeviceBlockInfo blockInfo, int instance)
        {
            string tag = (blockInfo.Tag != null && blockInfo.Tag.Trim().Length > 0) ? blockInfo.Tag.Trim() : blockInfo.Name;
            return (instance == 0) ? tag : string.Format("{0}_{1}", tag, instance);
        }

        /// <summary>Native name of an item of a block: block name and item id, e.g. "PIC_101.0x80020001".</summary>
        public string CreateTLOName(CFFDeviceBlock block, int itemId)
        {
            return string.Format("{0}.{1}", block.TLOName, GetTLONameOfHandcraftedItem((uint)itemId));
        }

        public unsafe string CreateTLOName(CFFDeviceBlock block, VMBlockItem* pVMBlockItem)
        {
            return (pVMBlockItem == null) ? null : CreateTLOName(block, (int)pVMBlockItem->ItemId);
        }

        /// <summary>Native name of a device-level item (not bound to a block).</summary>
        public unsafe string CreateTLOName(CDeviceDriver deviceDriver, VMBlockItem* pVMBlockItem)
        {
            return (pVMBlockItem == null) ? null : string.Format("DEVICE.{0}", GetTLONameOfHandcraftedItem(pVMBlockItem->ItemId));
        }
    }
}
