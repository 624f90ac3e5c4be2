namespace DeviceDriver
{
    /// <summary>
    /// A ddl symbol: the dd item id, the kind and the name of the symbol.
    /// </summary>
    public struct SDDSymbol
    {
        /// <summary>The dd item id of the symbol.</summary>
        public uint DDItemId;

        /// <summary>The kind of the symbol.</summary>
        public enDDSymbolKind SymbolKind;

        /// <summary>The name of the symbol.</summary>
        public string SymbolName;

        /// <summary>
        /// Plain value holder; no checks are made on the id, kind or name.
        /// </summary>
        public SDDSymbol(uint id, enDDSymbolKind kind, string name)
        {
            this.DDItemId = id;
            this.SymbolKind = kind;
            this.SymbolName = name;
        }
    }
}
