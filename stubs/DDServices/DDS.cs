// Declarations of the FF DD-services functions the device driver's own code needs beyond the
// externs of 006's Module.cs (item texts, menu styles, variable sizes, ranges and enumerations,
// and the registration of the driver's callbacks), bound to the stand-in libddsstandin.so.
// Strings are native-owned, NUL-terminated ASCII and never freed by managed code.
using System;
using System.Runtime.InteropServices;

public static unsafe class DDS
{
    [DllImport("ddsstandin")] public static extern sbyte* ItemGetLabel(VMBlockItem* item);
    [DllImport("ddsstandin")] public static extern sbyte* ItemGetHelp(VMBlockItem* item);
    [DllImport("ddsstandin")] public static extern sbyte* ItemGetName(VMBlockItem* item);
    [DllImport("ddsstandin")]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool ItemIsValid(VMBlockItem* item);

    /// <summary>"MENU", "WINDOW", "DIALOG", "PAGE", "GROUP" or "TABLE".</summary>
    [DllImport("ddsstandin")] public static extern sbyte* MenuGetStyle(VMMenu* menu);

    [DllImport("ddsstandin")] public static extern int VarGetSize(VMVar* variable);
    [DllImport("ddsstandin")] public static extern sbyte* VarGetEditFormat(VMVar* variable);
    [DllImport("ddsstandin")]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool VarIsDynamic(VMVar* variable);
    [DllImport("ddsstandin")] public static extern int VarGetRangeCount(VMVar* variable);
    [DllImport("ddsstandin")] public static extern double VarGetRangeMin(VMVar* variable, int index);
    [DllImport("ddsstandin")] public static extern double VarGetRangeMax(VMVar* variable, int index);
    [DllImport("ddsstandin")] public static extern int VarGetEnumCount(VMVar* variable);
    [DllImport("ddsstandin")] public static extern uint VarGetEnumValue(VMVar* variable, int index);
    [DllImport("ddsstandin")] public static extern sbyte* VarGetEnumLabel(VMVar* variable, int index);
    [DllImport("ddsstandin")] public static extern sbyte* VarGetEnumHelp(VMVar* variable, int index);

    /// <summary>
    /// Hands the DD services the function pointers of the driver's callbacks, in the order of
    /// DDS_CALLBACKS in ddsstandin.h.
    /// </summary>
    [DllImport("ddsstandin")] public static extern void DDSWrapperRegisterCallbacks(IntPtr[] functions, int count);
}
