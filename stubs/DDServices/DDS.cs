// Declarations of the FF DD-services functions the device driver's own code needs beyond the
// externs of 006's Module.cs (item texts, menu styles, variable sizes, ranges and enumerations,
// chart types and sizes, grid vectors, and the registration of the driver's callbacks), bound to
// the stand-in libddsstandin.so.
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

    /// <summary>DDS chart type code: 1 gauge, 2 horizontal bar, 3 scope, 4 strip, 5 sweep, 6 vertical bar.</summary>
    [DllImport("ddsstandin")] public static extern int ChartGetType(VMChart* chart);
    [DllImport("ddsstandin")] public static extern uint ChartGetCycleTime(VMChart* chart);
    /// <summary>Named sizes 1 (XX_SMALL) to 7 (XX_LARGE), 0 without one.</summary>
    [DllImport("ddsstandin")] public static extern int ChartGetHeight(VMChart* chart);
    [DllImport("ddsstandin")] public static extern int ChartGetWidth(VMChart* chart);
    /// <summary>Milliseconds of data shown.</summary>
    [DllImport("ddsstandin")] public static extern uint ChartGetLength(VMChart* chart);

    /// <summary>A grid's vectors: each a label and its variables.</summary>
    [DllImport("ddsstandin")] public static extern sbyte* GridGetVectorLabel(VMGrid* grid, int vector);
    [DllImport("ddsstandin")] public static extern int GridGetVectorItemCount(VMGrid* grid, int vector);
    [DllImport("ddsstandin")] public static extern VMVar* GridGetVectorItem(VMGrid* grid, int vector, int item);

    /// <summary>
    /// Hands the DD services the function pointers of the driver's callbacks, in the order of
    /// DDS_CALLBACKS in ddsstandin.h.
    /// </summary>
    [DllImport("ddsstandin")] public static extern void DDSWrapperRegisterCallbacks(IntPtr[] functions, int count);
}
