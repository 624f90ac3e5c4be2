// Declarations of the native types of the FF DD-services library (the DD interpreter the device
// driver was linked against). Only the fields and member functions the device driver uses are
// declared; the member functions pass their own address to the stand-in library libddsstandin.so
// (ddsstandin.h declares the same layouts).
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>Common leading part of every DD item of a block (variable, menu, method, ...).</summary>
public unsafe struct VMBlockItem
{
    public int ItemType;
    public uint ItemId;
    public sbyte* GetAlias() { fixed (VMBlockItem* self = &this) return VMBlockItem_GetAlias(self); }
    [DllImport("ddsstandin")] private static extern sbyte* VMBlockItem_GetAlias(VMBlockItem* self);
}

public unsafe struct VMVar { public VMBlockItem Base; }
public unsafe struct VMMenu { public VMBlockItem Base; }
public unsafe struct VMMethod { public VMBlockItem Base; }
public unsafe struct VMAxis { public VMBlockItem Base; }
public unsafe struct VMSource { public VMBlockItem Base; }
public unsafe struct VMWaveForm { public VMBlockItem Base; }
public unsafe struct VMChart { public VMBlockItem Base; }
public unsafe struct VMGraph { public VMBlockItem Base; }
public unsafe struct VMGrid { public VMBlockItem Base; }
public unsafe struct VMImage { public VMBlockItem Base; }
public unsafe struct VMCollection { public VMBlockItem Base; }
public unsafe struct VMItemArray { public VMBlockItem Base; }
public unsafe struct VMFile { public VMBlockItem Base; }
public unsafe struct VMRecord { public VMBlockItem Base; }
public unsafe struct VMArray { public VMBlockItem Base; }
public unsafe struct VMList { public VMBlockItem Base; public int modified; }

/// <summary>The variables of a block, by DDS name or by item id and subindex.</summary>
public unsafe struct VMVarTable
{
    public VMVar* GetByDDSName(sbyte* name) { fixed (VMVarTable* self = &this) return VMVarTable_GetByDDSName(self, name); }
    public VMVar* Get(uint id, int subindex) { fixed (VMVarTable* self = &this) return VMVarTable_Get(self, id, subindex); }
    [DllImport("ddsstandin")] private static extern VMVar* VMVarTable_GetByDDSName(VMVarTable* self, sbyte* name);
    [DllImport("ddsstandin")] private static extern VMVar* VMVarTable_Get(VMVarTable* self, uint id, int subindex);
}

public unsafe struct VMMenuTable
{
    public VMMenu* GetByDDSName(sbyte* name) { fixed (VMMenuTable* self = &this) return VMMenuTable_GetByDDSName(self, name); }
    public VMMenu* Get(uint id) { fixed (VMMenuTable* self = &this) return VMMenuTable_Get(self, id); }
    [DllImport("ddsstandin")] private static extern VMMenu* VMMenuTable_GetByDDSName(VMMenuTable* self, sbyte* name);
    [DllImport("ddsstandin")] private static extern VMMenu* VMMenuTable_Get(VMMenuTable* self, uint id);
}

public unsafe struct VMMethodTable
{
    public VMMethod* GetByDDSName(sbyte* name) { fixed (VMMethodTable* self = &this) return VMMethodTable_GetByDDSName(self, name); }
    [DllImport("ddsstandin")] private static extern VMMethod* VMMethodTable_GetByDDSName(VMMethodTable* self, sbyte* name);
}

/// <summary>A counted array of item pointers (axes, sources, charts, ...).</summary>
public unsafe struct VMItemPtrArray
{
    public IntPtr Count;
    public IntPtr* Items;
}

/// <summary>An instantiated block of a device image.</summary>
public unsafe struct VMBlock
{
    public int RootMenuId;
    public int stRevIndex;
    public VMVarTable* variables;
    public VMMenuTable* menus;
    public VMMethodTable* methods;
    public VMItemPtrArray* axis;
    public VMItemPtrArray* sources;
    public VMItemPtrArray* waveForm;
    public VMItemPtrArray* charts;
    public VMItemPtrArray* graphs;
    public VMItemPtrArray* grids;
    public VMItemPtrArray* images;
}

/// <summary>The read/write request pool of a device image.</summary>
public unsafe struct VarReadWritePool
{
    public void ReadInitialVariables() { fixed (VarReadWritePool* self = &this) VarReadWritePool_ReadInitialVariables(self); }
    public void IssueCallbackEvents() { fixed (VarReadWritePool* self = &this) VarReadWritePool_IssueCallbackEvents(self); }
    public DDServices.Thread* StartProcessingThreadDuringMethodExecution() { fixed (VarReadWritePool* self = &this) return VarReadWritePool_StartProcessingThreadDuringMethodExecution(self); }
    public void StopProcessingThreadDuringMethodExecution(DDServices.Thread* thread) { fixed (VarReadWritePool* self = &this) VarReadWritePool_StopProcessingThreadDuringMethodExecution(self, thread); }
    [DllImport("ddsstandin")] private static extern void VarReadWritePool_ReadInitialVariables(VarReadWritePool* self);
    [DllImport("ddsstandin")] private static extern void VarReadWritePool_IssueCallbackEvents(VarReadWritePool* self);
    [DllImport("ddsstandin")] private static extern DDServices.Thread* VarReadWritePool_StartProcessingThreadDuringMethodExecution(VarReadWritePool* self);
    [DllImport("ddsstandin")] private static extern void VarReadWritePool_StopProcessingThreadDuringMethodExecution(VarReadWritePool* self, DDServices.Thread* thread);
}

public unsafe struct InterpreterDeviceImage { public VarReadWritePool* Pool; }

/// <summary>Communication error state, 84 bytes natively.</summary>
[StructLayout(LayoutKind.Sequential, Size = 84)]
public unsafe struct FFErrorState
{
    public uint ErrorClass;
    public uint ErrorCode;
    public uint AdditionalCode;
    public void Reset() { fixed (FFErrorState* self = &this) FFErrorState_Reset(self); }
    public void set(uint errorClass, uint errorCode, uint additionalCode, sbyte* text) { fixed (FFErrorState* self = &this) FFErrorState_set(self, errorClass, errorCode, additionalCode, text); }
    [DllImport("ddsstandin")] private static extern void FFErrorState_Reset(FFErrorState* self);
    [DllImport("ddsstandin")] private static extern void FFErrorState_set(FFErrorState* self, uint errorClass, uint errorCode, uint additionalCode, sbyte* text);
}

/// <summary>A raw device value: DataLength bytes at Data, in a buffer of BufferSize bytes.</summary>
public unsafe struct OFC_DeviceValue
{
    public int DataLength;
    public int BufferSize;
    public byte* Data;
}

[StructLayout(LayoutKind.Explicit)]
public struct P_REF_VAL
{
    [FieldOffset(0)] public int Int;
    [FieldOffset(0)] public uint Id;
}

public struct P_REF
{
    public ushort flags;
    public P_REF_VAL val;
    public int subindex;
}

public static class P_Flags
{
    public const ushort INTVAL = 0x0001;
}

public unsafe struct STRING
{
    public sbyte* str;
    public ushort len;
    public ushort flags;
}

[StructLayout(LayoutKind.Explicit)]
public unsafe struct EVAL_VAR_VALUE_UNION
{
    [FieldOffset(0)] public float f;
    [FieldOffset(0)] public double d;
    [FieldOffset(0)] public uint u;
    [FieldOffset(0)] public int i;
    [FieldOffset(0)] public STRING s;
    [FieldOffset(0)] public fixed byte ca[8];
}

/// <summary>An evaluated variable value: DDS type code, size in bytes and the value.</summary>
public struct EVAL_VAR_VALUE
{
    public ushort type;
    public ushort size;
    public EVAL_VAR_VALUE_UNION val;
}

public unsafe struct ITEM_ID_LIST
{
    public ushort count;
    public ushort limit;
    public uint* list;
}

/// <summary>Environment of a method or built-in call; begins with the block handle.</summary>
public struct ENV_INFO { public int block_handle; public IntPtr app_info; }
public struct ENV_INFO2 { public int block_handle; public IntPtr app_info; }

/// <summary>C runtime FILE.</summary>
public unsafe struct _iobuf
{
    public sbyte* _ptr;
    public int _cnt;
    public sbyte* _base;
    public int _flag;
    public int _file;
    public int _charbuf;
    public int _bufsiz;
    public sbyte* _tmpfname;
}

public struct CCommunicationsProviderDelegator { public int vtable; public int handle; }
public struct CMethodUIProviderDelegator { public int vtable; public int handle; }
public struct CVarReadWriteListenerDelegator { public int vtable; public int name; public int handle; }
public struct CDDSBuiltinDelegator { public int handle; }
public struct an { public int handle; }
public struct gn { public int handle; }

public struct VMParameter { }
public struct VMMenuItem { }
public struct VMDependencies { }
public struct VMBlockIssue { }
public struct VMEDDLConstruct { }
public struct VMVarDate { }
public struct VMVarTime { }
public struct VMVarDuration { }
public struct VMVarTimeValue { }
/// <summary>The choices of a method's selection: count texts (native-owned).</summary>
public unsafe struct SELECT_LIST { public int count; public sbyte** items; }
public struct OFC_RoutingInformation { }
public struct OFC_DDSWrapper { }
public struct OFC_CommunicationsProvider { }
public struct OFC_MethodUIProvider { }
public struct VarReadWriteAgent { }
public struct VarReadWriteListener { }
public struct EventListener { }
public struct exception { }
public struct SystemConfiguration { }
public struct HashTable { }
public struct LIST { }
public struct LISTCURSOR { }
public struct OP_REF { }
public struct OP_REF_TRAIL { }
public struct VECTOR { }
public struct DATA_ITEM_LIST { }
public struct _s__ThrowInfo { }

namespace std
{
    /// <summary>std::string.</summary>
    public struct y { }
    /// <summary>std::vector (three pointers after the allocator word).</summary>
    public struct at { public int allocator; public int first; public int last; public int end; }
    /// <summary>std::logic_error, holding its message string at offset 12.</summary>
    public struct logic_error { }
}

namespace DDServices
{
    /// <summary>The library's own list type (not System.Collections.ArrayList).</summary>
    public struct ArrayList { }
    /// <summary>The library's own thread type (not System.Threading.Thread).</summary>
    public struct Thread { }
}

namespace DDServices
{
    // The signatures of the driver's statics the DD services call back (registered through
    // DDS.DDSWrapperRegisterCallbacks, ddsstandin.h DDS_CALLBACKS).
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe delegate bool DeviceConnectionCallback(CCommunicationsProviderDelegator* delegator, int connectionKey, OFC_RoutingInformation* route, ushort stationAddress);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe delegate bool ParameterValueCallback(CCommunicationsProviderDelegator* delegator, int connectionKey, sbyte* blockTag, uint parameterOffset, uint subindex, OFC_DeviceValue* value);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate FFErrorState* LastCommResultCallback(CCommunicationsProviderDelegator* delegator, int connectionKey);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate uint ResponseCodeCallback(int blockHandle);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate void ListenerVariableCallback(CVarReadWriteListenerDelegator* delegator, int blockHandle, sbyte* varname, int type);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate void ListenerBlockCallback(CVarReadWriteListenerDelegator* delegator, int blockHandle);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate int MethodItemCallback(CMethodUIProviderDelegator* delegator, ENV_INFO* envInfo, uint methodId);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate int MethodResultCallback(CMethodUIProviderDelegator* delegator, ENV_INFO* envInfo, uint methodId, int result);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate int MethodMessageCallback(CMethodUIProviderDelegator* delegator, ENV_INFO* envInfo, sbyte* text);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate int MethodInputCallback(CMethodUIProviderDelegator* delegator, ENV_INFO* envInfo, sbyte* text, P_REF* reference, EVAL_VAR_VALUE* value);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate int MethodSelectionCallback(CMethodUIProviderDelegator* delegator, ENV_INFO* envInfo, sbyte* text, SELECT_LIST* selectList, int* selection);
}
