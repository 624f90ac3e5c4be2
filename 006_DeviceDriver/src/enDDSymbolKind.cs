namespace DeviceDriver
{
    /// <summary>Kind of a DD symbol of the symbol file.</summary>
    public enum enDDSymbolKind
    {
        Unknown = 0,
        Variable,
        Menu,
        Method,
        Block,
        Record,
        Array,
        Collection,
        ItemArray,
        List,
        Other
    }
}
