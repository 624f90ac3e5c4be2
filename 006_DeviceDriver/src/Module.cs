/*
 * Connects managed code to a native library in two directions. Much of the class declares extern
 * entry points for native memory, string, list, block, variable, menu, graph and waveform routines
 * that managed callers invoke directly. The remaining static methods are callbacks the native side
 * calls back into. Each callback finds a small native delegator object, either passed in or
 * created once and cached. It reads a GCHandle back out of a 32-bit slot in that object and
 * forwards its arguments unchanged to the matching CCallbackDispatcher method. A few helpers read
 * fixed byte offsets inside native block, variable and parameter objects, and others free or
 * retarget the stored handles.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using CoDIA.Infrastructure.Logging;
using DeviceDriver;
using ArrayList = DDServices.ArrayList;
using Thread = DDServices.Thread;

internal partial class Module
{
    /// <summary>
    /// Every extern here carries MethodImplOptions.Unmanaged and PreserveSig, so results come back
    /// exactly as the native routine produced them, with no HRESULT-to-exception translation.
    /// SuppressUnmanagedCodeSecurity skips the per-call code-access security check on runtimes that
    /// enforce one. Declarations without DllImport, such as this one, name no library in this file.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void DestroyErrorState(FFErrorState* errorState);

    /// <summary>
    /// Construct* entries take caller-supplied storage as their first argument and return a pointer
    /// of the same type, the same shape that ConstructDDSBuiltinDelegator shows in managed code,
    /// where the returned pointer is the storage passed in. Each has a Destroy* counterpart taking
    /// the same pointer type.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern EventListener* ConstructEventListener(EventListener* listener, sbyte* name);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void DestroyEventListener(EventListener* listener);

    [DllImport("ddsstandin", EntryPoint = "dds_delete")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void delete(void* pointer);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void DestroyException(exception* ex);

    /// <summary>
    /// DestroyString, StringCStr and both ConstructString overloads all work on std.y pointers.
    /// LogicErrorWhat below is the one managed caller here of StringCStr.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void DestroyString(std.y* text);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern sbyte* StringCStr(std.y* text);

    /// <summary>
    /// Pairs with NewArray below, which allocates by a uint size.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void DeleteArray(void* pointer);

    /// <summary>
    /// The @ prefix lets the C# keyword new serve as the method name. The size is a byte count: the
    /// provider and method UI delegator getters ask for 8 bytes and read a 4-byte slot at offset 4,
    /// and the builtin getter asks for 4 and uses offset 0.
    /// </summary>
    [DllImport("ddsstandin", EntryPoint = "dds_new")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* @new(uint size);

    /// <summary>
    /// Copy-style overload taking another std.y as its source; the overload further down takes a
    /// zero-terminated sbyte* instead. Which one runs is chosen by the static type of the second
    /// argument.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern std.y* ConstructString(std.y* text, std.y* source);

    /// <summary>
    /// Takes a source exception to copy from; the single-argument ConstructException further down
    /// takes only the storage.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern exception* ConstructException(exception* ex, exception* source);

    /// <summary>
    /// The returned pointer types match what DDSWrapperSetCommunicationsProvider and
    /// DDSWrapperSetMethodUIProvider accept. DestroyCommunicationsProvider and
    /// DestroyMethodUIProvider take the same types back.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern OFC_CommunicationsProvider* ConstructCommunicationsProvider(OFC_CommunicationsProvider* provider);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern OFC_MethodUIProvider* ConstructMethodUIProvider(OFC_MethodUIProvider* provider);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void DestroyVarReadWriteListener(VarReadWriteListener* listener);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void DestroyCommunicationsProvider(OFC_CommunicationsProvider* provider);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void DestroyMethodUIProvider(OFC_MethodUIProvider* provider);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern void NativeShutdown();

    /// <summary>
    /// Standard C strlen: counts the bytes before the first zero byte and returns that as uint. The
    /// argument must be non-null and zero-terminated, or the scan runs past the buffer.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint strlen(sbyte* text);

    /// <summary>
    /// The U1 return marshaling reads the native result as a single byte. Without it the marshaler
    /// would treat the result as a four-byte Win32 BOOL and could pick up stray upper bytes as
    /// true. Every DDSWrapper entry takes the OFC_DDSWrapper pointer that GetDDSWrapper returns.
    /// </summary>
    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool DDSWrapperInitialise(OFC_DDSWrapper* wrapper);

    /// <summary>
    /// deviceType and deviceRevision are ushort here, while DDSWrapperOpenBlock takes deviceType as
    /// uint. A value kept for one call needs an explicit cast for the other, and narrowing to
    /// ushort keeps only the low 16 bits, so 70000 becomes 4464.
    /// </summary>
    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool DDSWrapperLoadDevice(OFC_DDSWrapper* wrapper, uint manufacturer, ushort deviceType, ushort deviceRevision);

    /// <summary>
    /// The path is passed as a raw zero-terminated byte string, with no marshaling conversion from
    /// a managed string.
    /// </summary>
    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool DDSWrapperSetLibraryPath(OFC_DDSWrapper* wrapper, sbyte* path);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool DDSWrapperSetMethodUIProvider(OFC_DDSWrapper* wrapper, OFC_MethodUIProvider* provider);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool DDSWrapperSetCommunicationsProvider(OFC_DDSWrapper* wrapper, OFC_CommunicationsProvider* provider);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern OFC_DDSWrapper* GetDDSWrapper();

    /// <summary>
    /// The two SetConfigurationValue overloads are chosen by the static type of the third argument,
    /// bool or sbyte*. The bool parameter has no MarshalAs, so it goes out with the default
    /// four-byte BOOL marshaling, unlike the one-byte return values elsewhere.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void SetConfigurationValue(SystemConfiguration* configuration, sbyte* key, bool value);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void SetConfigurationValue(SystemConfiguration* configuration, sbyte* key, sbyte* value);

    /// <summary>
    /// Supplies the SystemConfiguration pointer that both SetConfigurationValue overloads take.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern SystemConfiguration* GetSystemConfiguration();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern sbyte* strip(sbyte* text);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* NewArray(uint size);

    /// <summary>
    /// VMList pointers come from BlockGetList. The managed idtm_list_* callbacks further down
    /// identify lists by a uint list_id and a signed int index, while these externs take a VMList*
    /// and a uint index.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool ListInsertElement(VMList* list, uint index, VMBlock* block, uint element);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMList* BlockGetList(VMBlock* block, uint itemId);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool ListDeleteElement(VMList* list, uint index);

    /// <summary>
    /// subelement and subsubelement appear with the same names in idtm_list_read_element. The value
    /// is written through the EVAL_VAR_VALUE pointer, which must point at writable storage.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool ListReadElement(VMList* list, EVAL_VAR_VALUE* value, uint index, VMBlock* block, uint subelement, uint subsubelement);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint ListCountElements(VMList* list);

    /// <summary>
    /// The BlockGet* family shares one shape: a VMBlock plus a uint itemId in, a typed item pointer
    /// out. Only some of them carry DllImport, so they do not all resolve the same way.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMCollection* BlockGetCollection(VMBlock* block, uint itemId);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMItemArray* BlockGetItemArray(VMBlock* block, uint itemId);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMParameter* BlockGetParameter(VMBlock* block, uint itemId);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMAxis* BlockGetAxis(VMBlock* block, uint itemId);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMChart* BlockGetChart(VMBlock* block, uint itemId);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMFile* BlockGetFile(VMBlock* block, uint itemId);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMGraph* BlockGetGraph(VMBlock* block, uint itemId);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMGrid* BlockGetGrid(VMBlock* block, uint itemId);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMImage* BlockGetImage(VMBlock* block, uint itemId);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMWaveForm* BlockGetWaveForm(VMBlock* block, uint itemId);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMSource* BlockGetSource(VMBlock* block, uint itemId);

    /// <summary>
    /// Unlike the BlockGet* lookups, this takes no itemId and yields a single VMVar.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMVar* BlockGetFirstVariable(VMBlock* block);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern exception* ConstructException(exception* ex);

    /// <summary>
    /// The key is a zero-terminated byte string. The bool flag has no MarshalAs, so it is passed
    /// with default four-byte marshaling.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* HashTableLookup(HashTable* table, sbyte* key, bool flag);

    /// <summary>
    /// Returns a LIST*, the type that freeList, getNextItem, getCurrentItem and resetTraversal
    /// accept.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern LIST* HashTableGetValues(HashTable* table);

    /// <summary>
    /// ArrayList here is the DDServices.ArrayList alias from the using directives, not
    /// System.Collections.ArrayList. Every ArrayList* in this class is a native object pointer.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint ArrayListCount(ArrayList* list);

    /// <summary>
    /// Differs from ArrayListGet below in returning void** rather than void*, one more level of
    /// indirection, so callers dereference once more before using the element.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void** ArrayListElementAt(ArrayList* list, uint index);

    /// <summary>
    /// Thread is aliased to DDServices.Thread by the using directives, so this getter and setter
    /// exchange native thread objects, not System.Threading.Thread instances.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern Thread* AgentGetThread(VarReadWriteAgent* agent);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void AgentSetThread(VarReadWriteAgent* agent, Thread* thread);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool BlockLoad(VMBlock* block, bool force);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void DeviceImageRegisterMenu(InterpreterDeviceImage* image, VMMenu* menu);

    /// <summary>
    /// Takes a signed int block handle, the same type DDSWrapperOpenBlock writes through its
    /// blockHandle pointer and AgentQueueRequest and ConstructDeviceImage take.
    /// </summary>
    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMBlock* DDSWrapperGetBlock(OFC_DDSWrapper* wrapper, int blockHandle);

    /// <summary>
    /// The items argument is a DDServices ArrayList, the same type BlockResolveReferences and
    /// ListGetElements take. DestroyDeviceImage is the matching teardown.
    /// </summary>
    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern InterpreterDeviceImage* ConstructDeviceImage(InterpreterDeviceImage* image, int blockHandle, short mode, bool online, ArrayList* items);

    /// <summary>
    /// blockHandle and status are output pointers and must point at writable ints. ddRevision and
    /// cffRevision are bytes, so they range from 0 to 255, and stationAddress and options are
    /// 16-bit.
    /// </summary>
    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool DDSWrapperOpenBlock(OFC_DDSWrapper* wrapper, sbyte* tag, uint manufacturer, uint deviceType, ushort deviceRevision, byte ddRevision, byte cffRevision, ushort stationAddress, ushort options, int* blockHandle, int* status, uint flags);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void DestroyDeviceImage(InterpreterDeviceImage* image);

    /// <summary>
    /// subindex is a signed int here, while AgentQueueRequest and DDSWrapperReadValue take it as
    /// uint.
    /// </summary>
    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMVar* BlockGetVariable(VMBlock* block, uint itemId, int subindex);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMMenu* BlockGetMenu(VMBlock* block, uint itemId);

    /// <summary>
    /// The second argument is an int, not a bool, so callers pass an integer flag.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void freeList(LIST* list, int freeItems);

    /// <summary>
    /// getNextItem, getCurrentItem and resetTraversal all take a caller-owned LISTCURSOR alongside
    /// the list, so the traversal position lives in that cursor, not in the list argument.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* getNextItem(LIST* list, LISTCURSOR* cursor);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool DependenciesIsEmpty(VMDependencies* dependencies);

    /// <summary>
    /// The returned VMDependencies pointer is what DependenciesIsEmpty tests.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMDependencies* BlockGetDependencies(VMBlock* block, VMVar* variable, bool recursive);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* getCurrentItem(LIST* list, LISTCURSOR* cursor);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void resetTraversal(LIST* list, LISTCURSOR* cursor);

    /// <summary>
    /// Produces an OP_REF_TRAIL, the type DDSWrapperResolveTrail consumes to yield an item id, a
    /// subindex and an index through output pointers.
    /// </summary>
    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern OP_REF_TRAIL* MenuGetItemTrail(VMMenu* menu, int index);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool AgentStart(VarReadWriteAgent* agent);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool AgentStop(VarReadWriteAgent* agent);

    /// <summary>
    /// Queues a read or write selected by the write flag for one item in the block identified by
    /// blockHandle.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool AgentQueueRequest(VarReadWriteAgent* agent, int blockHandle, uint itemId, uint subindex, bool write);

    /// <summary>
    /// The MSVC runtime helper behind dynamic_cast. With isReference zero, a failed pointer cast
    /// returns null. With isReference nonzero, a failed reference cast throws std::bad_cast.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* __RTDynamicCast(void* source, int offset, void* sourceType, void* targetType, int isReference);

    /// <summary>
    /// Both visibility queries take a device image, a variable and the menu to check against, and
    /// report their answer as a one-byte bool.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool DeviceImageIsVariableInMenu(InterpreterDeviceImage* image, VMVar* variable, VMMenu* menu);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool DeviceImageIsVariableVisible(InterpreterDeviceImage* image, VMVar* variable, VMMenu* menu);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool DeviceImageExecuteMethod(InterpreterDeviceImage* image, VMMethod* method, bool wait);

    /// <summary>
    /// Fills an FFErrorState with three numeric codes and a zero-terminated message.
    /// DestroyErrorState takes the same pointer type.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void SetErrorState(FFErrorState* errorState, uint errorClass, uint errorCode, uint additionalCode, sbyte* text);

    /// <summary>
    /// MSVC runtime entry that raises a C++ exception described by throwInfo. It does not return to
    /// its caller.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void _CxxThrowException(void* exceptionObject, _s__ThrowInfo* throwInfo);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern std.y* ConstructString(std.y* text, sbyte* source);

    /// <summary>
    /// DDSWrapperGetBlockCount and DDSWrapperGetStatus report through an int pointer as well as
    /// their bool result, so the pointer must be writable.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool DDSWrapperGetBlockCount(OFC_DDSWrapper* wrapper, int* count);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool DDSWrapperGetStatus(OFC_DDSWrapper* wrapper, int* status);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool BlockAddIssue(VMBlock* block, VMBlockIssue* issue);

    /// <summary>
    /// Builds an issue tied to a block from kind, severity, item id, code and a persistence flag;
    /// BlockAddIssue then attaches a VMBlockIssue to a block.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMBlockIssue* ConstructBlockIssue(VMBlockIssue* issue, VMBlock* block, int kind, int severity, uint itemId, int code, bool persistent);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMMenu* BlockFindMenu(VMBlock* block, uint itemId);

    /// <summary>
    /// The index comes back through a ushort pointer, so it ranges from 0 to 65535.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool DDSWrapperGetParameterIndex(OFC_DDSWrapper* wrapper, int blockHandle, uint itemId, ushort* index);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint FileGetMemberId(VMFile* file, int index);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int FileGetMemberCount(VMFile* file, bool resolve);

    /// <summary>
    /// Returns the variable pointers of a file through a VMVar*** and their number through an int
    /// pointer; both outputs must be writable.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool FileGetVariables(VMFile* file, VMVar*** variables, int* count);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void ArrayListClear(ArrayList* list, bool deleteItems);

    /// <summary>
    /// references and count describe the input array of OP_REF pointers; items is a DDServices
    /// ArrayList passed alongside them.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool BlockResolveReferences(VMBlock* block, OP_REF** references, int* count, ArrayList* items, bool resolve);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool ArrayListAdd(ArrayList* list, void* item);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void method_abort(sbyte* message, ENV_INFO2* envInfo);

    /// <summary>
    /// Converts an ENV_INFO into an ENV_INFO2. iDTM_method_exec_stmt_hook below goes the other way
    /// only by casting the pointer.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void env_to_env2(ENV_INFO* envInfo, ENV_INFO2* envInfo2);

    /// <summary>
    /// Standard C strncpy: copies at most count bytes and pads with zeros if the source is shorter.
    /// When the source is count bytes or longer, the destination is left without a terminating
    /// zero.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern sbyte* strncpy(sbyte* destination, sbyte* source, uint count);

    /// <summary>
    /// VarIsReadable, VarIsWritable, VarIsValid and VarIsLocal each report one property of a
    /// variable as a one-byte bool.
    /// </summary>
    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool VarIsReadable(VMVar* variable);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool VarIsWritable(VMVar* variable);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool VarIsValid(VMVar* variable);

    /// <summary>
    /// Label, help, unit, name and display format come back as raw zero-terminated byte pointers,
    /// not managed strings; ReportFatalError shows the new String(sbyte*) conversion when a managed
    /// string is needed.
    /// </summary>
    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern sbyte* VarGetLabel(VMVar* variable);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern sbyte* VarGetHelp(VMVar* variable);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int VarGetType(VMVar* variable);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern sbyte* VarGetUnit(VMVar* variable);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void VarSetEnvironment(VMVar* variable, ENV_INFO* envInfo);

    /// <summary>
    /// fromDevice selects the source of the value. VarReadValue below adds a changed output that
    /// reports through a separate bool pointer.
    /// </summary>
    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool VarGetValue(VMVar* variable, EVAL_VAR_VALUE* value, bool fromDevice);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMMethod* BlockGetMethod(VMBlock* block, uint itemId);

    /// <summary>
    /// Standard C fopen over zero-terminated path and mode strings; it returns null when the file
    /// cannot be opened. _iobuf is the runtime's FILE structure.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern _iobuf* fopen(sbyte* path, sbyte* mode);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int pc_read_param_value(ENV_INFO* envInfo, P_REF* paramRef);

    /// <summary>
    /// The uint ids and int subindices arrays have the same shape as var_ids and var_subindices in
    /// MethodUIDisplayContinuouslyUpdatingMsg. outputSize gives the capacity of the output buffer.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int bltin_format_string(sbyte* output, int outputSize, sbyte* format, uint* ids, int* subindices, ENV_INFO* envInfo);

    /// <summary>
    /// The time, duration and date converters write into a caller-supplied byte buffer. toDevice
    /// selects the direction, and only TimeToBytes takes an explicit size.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool TimeValueToBytes(VMVarTimeValue* value, byte* data, bool toDevice);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool TimeToBytes(VMVarTime* value, byte* data, int size, bool toDevice);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool DurationToBytes(VMVarDuration* value, byte* data, bool toDevice);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool DateToBytes(VMVarDate* value, byte* data, bool toDevice);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern double VarGetDoubleValue(VMVar* variable);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void free(void* pointer);

    /// <summary>
    /// Two results: the bool return of the call and the validity written through the valid pointer.
    /// Callers need to check both.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool VarValidateValue(VMVar* variable, EVAL_VAR_VALUE* value, bool* valid);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern sbyte* VarGetName(VMVar* variable);

    /// <summary>
    /// pc_open_block, get_abt_app_info and pc_conv_pc_p_ref_to_ip_ref all identify the block by an
    /// int handle and return an int status.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern int pc_open_block(int blockHandle);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int get_abt_app_info(int blockHandle, void** appInfo);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int pc_conv_pc_p_ref_to_ip_ref(int blockHandle, P_REF* pcRef, P_REF* ipRef);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool VarSetValue(VMVar* variable, EVAL_VAR_VALUE* value);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool ListGetElementValue(VMList* list, EVAL_VAR_VALUE* value, uint index, uint subelement);

    /// <summary>
    /// Standard C strcmp: returns a negative value, zero or a positive value as the first string
    /// sorts before, equal to or after the second.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int strcmp(sbyte* first, sbyte* second);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* ArrayListGet(ArrayList* list, uint index);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool ListGetElements(VMList* list, ArrayList* items);

    /// <summary>
    /// blockId, itemId and subindex are all uint here, unlike the signed int block handles the
    /// DDSWrapper block calls use.
    /// </summary>
    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool DDSWrapperReadValue(OFC_DDSWrapper* wrapper, uint blockId, uint itemId, uint subindex, uint options);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool DDSWrapperWriteValue(OFC_DDSWrapper* wrapper, uint blockId, uint itemId, uint subindex, uint options);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint RecordGetMemberId(VMRecord* record, int index);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool VarIsLocal(VMVar* variable);

    /// <summary>
    /// itemId, subindex and index are output pointers filled from the trail and must all be
    /// writable.
    /// </summary>
    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool DDSWrapperResolveTrail(OFC_DDSWrapper* wrapper, int blockHandle, OP_REF_TRAIL* trail, uint* itemId, int* subindex, ushort* index);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMBlock* DDSWrapperFindBlock(OFC_DDSWrapper* wrapper, uint blockId, int instance, int stationAddress);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMRecord* BlockGetRecord(VMBlock* block, uint itemId);

    /// <summary>
    /// ArrayGetCount gives the element count; indexes passed to ArrayGetElement are signed ints.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMVar* ArrayGetElement(VMArray* array, int index);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int ArrayGetCount(VMArray* array, bool resolve);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMArray* BlockGetArray(VMBlock* block, uint itemId);

    /// <summary>
    /// GridGetVectorCount gives the number of vectors; GridGetVector takes a signed int index.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VECTOR* GridGetVector(VMGrid* grid, int index);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int GridGetVectorCount(VMGrid* grid);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool VarReadValue(VMVar* variable, EVAL_VAR_VALUE* value, bool* changed, bool fromDevice);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool MethodIsAvailable(VMMethod* method);

    /// <summary>
    /// ChartGetSourceCount, at the end of the extern list, gives the count for this index.
    /// </summary>
    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMSource* ChartGetSource(VMChart* chart, int index);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int GraphGetHeight(VMGraph* graph);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int GraphGetWidth(VMGraph* graph);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint GraphGetCycleTime(VMGraph* graph);

    /// <summary>
    /// The resolve flag on the graph, waveform and source getters is a bool passed with default
    /// marshaling.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMAxis* GraphGetXAxis(VMGraph* graph, bool resolve);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMWaveForm* GraphGetWaveForm(VMGraph* graph, int index, bool resolve);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int GraphGetWaveFormCount(VMGraph* graph, bool resolve);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int GridGetHeight(VMGrid* grid);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int GridGetWidth(VMGrid* grid);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int GridGetOrientation(VMGrid* grid);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool GridIsReadOnly(VMGrid* grid);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool GridIsValid(VMGrid* grid);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int ImageGetFormat(VMImage* image);

    /// <summary>
    /// ImageGetLink returns a VMBlockItem; ImageIsInline reports how the image is held.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMBlockItem* ImageGetLink(VMImage* image);

    /// <summary>
    /// ImageGetData returns a raw byte pointer and ImageGetDataSize its length; the two belong
    /// together, because the byte pointer alone carries no length.
    /// </summary>
    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern byte* ImageGetData(VMImage* image);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint ImageGetDataSize(VMImage* image);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool ImageIsInline(VMImage* image);

    /// <summary>
    /// Line type and color are returned as plain ints.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int SourceGetLineType(VMSource* source);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int SourceGetLineColor(VMSource* source);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMAxis* SourceGetYAxis(VMSource* source, bool resolve);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMVar* SourceGetMember(VMSource* source, int index, bool resolve);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int SourceGetMemberCount(VMSource* source, bool resolve);

    /// <summary>
    /// The axis unit is a zero-terminated byte string; scaling is an int, and the limits are
    /// doubles.
    /// </summary>
    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern sbyte* AxisGetUnit(VMAxis* axis);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int AxisGetScaling(VMAxis* axis);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern double AxisGetMinValue(VMAxis* axis);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern double AxisGetMaxValue(VMAxis* axis);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern sbyte* VarGetDisplayFormat(VMVar* variable);

    /// <summary>
    /// MenuGetItem and MenuGetItemTrail both address a menu entry by the same signed int index.
    /// </summary>
    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMMenuItem* MenuGetItem(VMMenu* menu, int index);

    /// <summary>
    /// The X increment and X initial value are doubles.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern double WaveFormGetXIncrement(VMWaveForm* waveForm);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern double WaveFormGetXInitial(VMWaveForm* waveForm);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int WaveFormGetXValueCount(VMWaveForm* waveForm, bool resolve);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int WaveFormGetYValueCount(VMWaveForm* waveForm, bool resolve);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint WaveFormGetType(VMWaveForm* waveForm);

    /// <summary>
    /// The X and Y value getters, and the key-value getters further down, take a DATA_ITEM_LIST
    /// pointer and return one.
    /// </summary>
    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern DATA_ITEM_LIST* WaveFormGetXValues(VMWaveForm* waveForm, DATA_ITEM_LIST* values);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern DATA_ITEM_LIST* WaveFormGetYValues(VMWaveForm* waveForm, DATA_ITEM_LIST* values);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int WaveFormGetLineType(VMWaveForm* waveForm);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int WaveFormGetKeyXCount(VMWaveForm* waveForm, bool resolve);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int WaveFormGetKeyYCount(VMWaveForm* waveForm, bool resolve);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern DATA_ITEM_LIST* WaveFormGetKeyXValues(VMWaveForm* waveForm, DATA_ITEM_LIST* values);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern DATA_ITEM_LIST* WaveFormGetKeyYValues(VMWaveForm* waveForm, DATA_ITEM_LIST* values);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int WaveFormGetEmphasis(VMWaveForm* waveForm);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int WaveFormGetLineColor(VMWaveForm* waveForm);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint WaveFormGetNumberOfPoints(VMWaveForm* waveForm);

    /// <summary>
    /// WaveFormHasHandling, WaveFormIsValid and WaveFormIsEmphasised return one-byte bools, while
    /// WaveFormGetEmphasis returns an int.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool WaveFormHasHandling(VMWaveForm* waveForm);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern VMAxis* WaveFormGetYAxis(VMWaveForm* waveForm, bool resolve);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool WaveFormIsValid(VMWaveForm* waveForm);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool WaveFormIsEmphasised(VMWaveForm* waveForm);

    /// <summary>
    /// The init, refresh and exit action getters for sources and waveforms return an ITEM_ID_LIST
    /// and take a resolve flag.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern ITEM_ID_LIST* SourceGetInitActions(VMSource* source, bool resolve);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern ITEM_ID_LIST* SourceGetRefreshActions(VMSource* source, bool resolve);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern ITEM_ID_LIST* SourceGetExitActions(VMSource* source, bool resolve);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern ITEM_ID_LIST* WaveFormGetInitActions(VMWaveForm* waveForm, bool resolve);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern ITEM_ID_LIST* WaveFormGetRefreshActions(VMWaveForm* waveForm, bool resolve);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern ITEM_ID_LIST* WaveFormGetExitActions(VMWaveForm* waveForm, bool resolve);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern void outOfApplicationMemoryDDS();

    /// <summary>
    /// Standard C allocators: malloc takes a byte count, calloc takes a count and an element size
    /// and zero-fills the block, and all three return null on failure.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* malloc(uint size);

    /// <summary>
    /// Standard C realloc: on failure it returns null and leaves the original block allocated.
    /// Assigning the result straight over the only copy of the pointer would lose that block.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* realloc(void* pointer, uint size);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* calloc(uint count, uint size);

    [DllImport("ddsstandin")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int ChartGetSourceCount(VMChart* chart);

    /// <summary>
    /// Returns 2 whatever provider is passed.
    /// </summary>
    public unsafe static int CommunicationsProviderGetType(OFC_CommunicationsProvider* provider)
    {
        return 2;
    }

    /// <summary>
    /// Adds 12 bytes to the error's address, treats the memory there as a std.y and returns
    /// StringCStr of it. No copy is made here; the caller gets the pointer StringCStr produces.
    /// </summary>
    public unsafe static sbyte* LogicErrorWhat(std.logic_error* error)
    {
      return StringCStr((std.y*)((nint)error + 12));
    }

    /// <summary>
    /// Creates the communications provider delegator on the first call and returns the same pointer
    /// on every later call, caching it in a static field.
    /// </summary>
    public unsafe static CCommunicationsProviderDelegator* GetCommunicationsProviderDelegator()
    {
        if (_CommunicationsProviderDelegator == null)
        {
            // Eight bytes are requested: the GCHandle slot read by the communications callbacks
            // sits at byte offset 4.
            var memory = (CCommunicationsProviderDelegator*)@new(8u);
            bool constructed = false;
            CCommunicationsProviderDelegator* delegator;
            try
            {
                // The constructor ahq runs only when allocation succeeded; a null allocation
                // leaves delegator null.
                delegator = memory != null ? ahq(memory) : null;
                // Set only after ahq returns. If ahq throws, the flag stays false.
                constructed = true;
            }
            finally
            {
                // On a throwing constructor, the raw memory is returned with delete before the
                // exception propagates, and the cached field is never assigned.
                if (!constructed)
                {
                    delete((void*)memory);
                }
            }
            // Caching happens only after construction. A failed allocation stores null, so the
            // next call tries again.
            _CommunicationsProviderDelegator = delegator;
        }
        return _CommunicationsProviderDelegator;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static bool CommunicationsProviderInitialiseNetworkSegment(CCommunicationsProviderDelegator* delegator, OFC_RoutingInformation* route)
    {
      // Reads the 32-bit word at offset 4 of the delegator and widens it into a pointer-sized
      // value. The slot holds a GCHandle stored as an int, so it only fits when the handle value
      // fits in 32 bits.
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      // The explicit conversion calls GCHandle.FromIntPtr, which throws InvalidOperationException
      // when the slot holds zero.
      GCHandle handle = (GCHandle)handlePointer;
      // Target must be a CCallbackDispatcher: another type throws InvalidCastException, and a null
      // target throws NullReferenceException on the call. The dispatcher's bool result is returned
      // unchanged.
      return ((CCallbackDispatcher)handle.Target).initialiseNetworkSegment(route);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static bool CommunicationsProviderInitialiseDeviceConnection(CCommunicationsProviderDelegator* delegator, int connectionKey, OFC_RoutingInformation* route, ushort stationAddress)
    {
      // Each communications callback repeats this three-step pattern: slot at offset 4, handle
      // conversion, dispatcher call. Only the dispatcher method and its arguments differ.
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).initialiseDeviceConnection(connectionKey, route, stationAddress);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static bool CommunicationsProviderCloseDeviceConnection(CCommunicationsProviderDelegator* delegator, int connectionKey)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).closeDeviceConnection(connectionKey);
    }

    /// <summary>
    /// This overload describes the value by a type code, a size and an EVAL_VAR_VALUE. The overload
    /// taking OFC_DeviceValue is chosen by the static type of the last argument.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static bool CommunicationsProviderReadParameterValue(CCommunicationsProviderDelegator* delegator, int connectionKey, sbyte* blockTag, uint parameterOffset, uint subindex, int type, uint size, EVAL_VAR_VALUE* value)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).readParameterValue(connectionKey, blockTag, parameterOffset, subindex, type, size, value);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static bool CommunicationsProviderWriteParameterValue(CCommunicationsProviderDelegator* delegator, int connectionKey, sbyte* blockTag, uint parameterOffset, uint subindex, int type, uint size, EVAL_VAR_VALUE* value)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).writeParameterValue(connectionKey, blockTag, parameterOffset, subindex, type, size, value);
    }

    /// <summary>
    /// Forwards to the dispatcher's five-argument readParameterValue, which takes an
    /// OFC_DeviceValue with no type code or size.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static bool CommunicationsProviderReadParameterValue(CCommunicationsProviderDelegator* delegator, int connectionKey, sbyte* blockTag, uint parameterOffset, uint subindex, OFC_DeviceValue* value)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).readParameterValue(connectionKey, blockTag, parameterOffset, subindex, value);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static bool CommunicationsProviderWriteParameterValue(CCommunicationsProviderDelegator* delegator, int connectionKey, sbyte* blockTag, uint parameterOffset, uint subindex, OFC_DeviceValue* value)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).writeParameterValue(connectionKey, blockTag, parameterOffset, subindex, value);
    }

    /// <summary>
    /// numMembers tells the dispatcher how many members the value pointer addresses.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static bool CommunicationsProviderReadCompoundParameterValue(CCommunicationsProviderDelegator* delegator, int connectionKey, sbyte* blockTag, uint parameterOffset, OFC_DeviceValue* value, int numMembers)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).readCompoundParameterValue(connectionKey, blockTag, parameterOffset, value, numMembers);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static bool CommunicationsProviderWriteCompoundParameterValue(CCommunicationsProviderDelegator* delegator, int connectionKey, sbyte* blockTag, uint parameterOffset, OFC_DeviceValue* value, int numMembers)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).writeCompoundParameterValue(connectionKey, blockTag, parameterOffset, value, numMembers);
    }

    /// <summary>
    /// Addresses the data by odIndex rather than by a parameter offset; otherwise it has the same
    /// shape as the compound read.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static bool CommunicationsProviderReadVariableList(CCommunicationsProviderDelegator* delegator, int connectionKey, sbyte* blockTag, uint odIndex, OFC_DeviceValue* value, int numMembers)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).readVariableList(connectionKey, blockTag, odIndex, value, numMembers);
    }

    /// <summary>
    /// Takes no connection key: the answer comes from the dispatcher alone.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static bool CommunicationsProviderSupportsCompoundParameters(CCommunicationsProviderDelegator* delegator)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).supportsCompoundParameters();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static bool CommunicationsProviderSupportsVariableLists(CCommunicationsProviderDelegator* delegator)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).supportsVariableLists();
    }

    /// <summary>
    /// The two GetLastCommResult overloads look up the result by an int connection key or by a
    /// zero-terminated device id. Both return the FFErrorState pointer from the dispatcher as is.
    /// </summary>
    public unsafe static FFErrorState* CommunicationsProviderGetLastCommResult(CCommunicationsProviderDelegator* delegator, int connectionKey)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).getLastCommResult(connectionKey);
    }

    public unsafe static FFErrorState* CommunicationsProviderGetLastCommResult(CCommunicationsProviderDelegator* delegator, sbyte* deviceId)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).getLastCommResult(deviceId);
    }

    /// <summary>
    /// Takes no delegator argument, so it fetches the cached communications delegator and may
    /// create it on first use. The remaining iDTM_ communications functions below do the same.
    /// </summary>
    public unsafe static int iDTM_get_device_identifier_by_station_address(ushort station_address)
    {
      CCommunicationsProviderDelegator* delegator = GetCommunicationsProviderDelegator();
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).iDTM_get_device_identifier_by_station_address(station_address);
    }

    public unsafe static uint iDTM_get_last_response_code_for_block(int block_handle)
    {
      CCommunicationsProviderDelegator* delegator = GetCommunicationsProviderDelegator();
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).iDTM_get_last_response_code_for_block(block_handle);
    }

    public unsafe static sbyte* iDTM_get_response_code_string(int block_handle, uint response_code)
    {
      CCommunicationsProviderDelegator* delegator = GetCommunicationsProviderDelegator();
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).iDTM_get_response_code_string(block_handle, response_code);
    }

    /// <summary>
    /// Same lazy, cached construction as the communications getter, with aht as the constructor.
    /// The method UI callbacks read their handle from offset 4 of this 8-byte object.
    /// </summary>
    public unsafe static CMethodUIProviderDelegator* GetMethodUIProviderDelegator()
    {
        if (_MethodUIProviderDelegator == null)
        {
            var memory = (CMethodUIProviderDelegator*)@new(8u);
            bool constructed = false;
            CMethodUIProviderDelegator* delegator;
            try
            {
                // A throw from aht leaves constructed false, so the finally block returns the
                // memory and the static field stays unset.
                delegator = memory != null ? aht(memory) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete((void*)memory);
                }
            }
            _MethodUIProviderDelegator = delegator;
        }
        return _MethodUIProviderDelegator;
    }

    /// <summary>
    /// Each method UI callback returns the dispatcher's int result unchanged.
    /// </summary>
    public unsafe static int MethodUIDisplayMsgAndAcknowledge(CMethodUIProviderDelegator* delegator, ENV_INFO* env_info, sbyte* buffer)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).displayMsgAndAcknowledge(env_info, buffer);
    }

    public unsafe static int MethodUIDisplayMsgAndReturnImmediately(CMethodUIProviderDelegator* delegator, ENV_INFO* env_info, sbyte* buffer)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).displayMsgAndReturnImmediately(env_info, buffer);
    }

    public unsafe static int MethodUIDisplayMsgAndReturnAfterDelay(CMethodUIProviderDelegator* delegator, ENV_INFO* env_info, sbyte* buffer, int delay)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).displayMsgAndReturnAfterDelay(env_info, buffer, delay);
    }

    /// <summary>
    /// var_ids and var_subindices are passed through as raw pointers; their length is not given
    /// here.
    /// </summary>
    public unsafe static int MethodUIDisplayContinuouslyUpdatingMsg(CMethodUIProviderDelegator* delegator, ENV_INFO* env_info, sbyte* prompt, uint* var_ids, int* var_subindices)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).displayContinuouslyUpdatingMsg(env_info, prompt, var_ids, var_subindices);
    }

    public unsafe static int MethodUIUserInputVariableValue(CMethodUIProviderDelegator* delegator, ENV_INFO* env_info, sbyte* buffer, P_REF* pc_p_ref, EVAL_VAR_VALUE* var_value)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).userInputVariableValue(env_info, buffer, pc_p_ref, var_value);
    }

    /// <summary>
    /// The chosen entry comes back through the selection pointer, which must be writable.
    /// </summary>
    public unsafe static int MethodUIUserInputSelectionList(CMethodUIProviderDelegator* delegator, ENV_INFO* env_info, sbyte* buffer, SELECT_LIST* select_list, int* selection)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).userInputSelectionList(env_info, buffer, select_list, selection);
    }

    public unsafe static int MethodUIUserInputDisplayMenu(CMethodUIProviderDelegator* delegator, ENV_INFO* env_info, SELECT_LIST* select_list, int* selection, uint menuid)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).userInputDisplayMenu(env_info, select_list, selection, menuid);
    }

    /// <summary>
    /// processMethodStarting and processMethodComplete both take the method's item id; the
    /// completion call also carries the method's int result.
    /// </summary>
    public unsafe static int MethodUIProcessMethodStarting(CMethodUIProviderDelegator* delegator, ENV_INFO* env_info, uint meth_item_id)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).processMethodStarting(env_info, meth_item_id);
    }

    public unsafe static int MethodUIProcessMethodComplete(CMethodUIProviderDelegator* delegator, ENV_INFO* env_info, uint meth_item_id, int result)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).processMethodComplete(env_info, meth_item_id, result);
    }

    /// <summary>
    /// Takes only the error text, with no environment pointer.
    /// </summary>
    public unsafe static int MethodUIProcessMethodError(CMethodUIProviderDelegator* delegator, sbyte* errorStr)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).processMethodError(errorStr);
    }

    /// <summary>
    /// Unlike the other method UI callbacks, this one gets no delegator argument and fetches the
    /// cached one itself.
    /// </summary>
    public unsafe static void iDTM_method_exec_stmt_hook(ENV_INFO2* env_info)
    {
      CMethodUIProviderDelegator* delegator = GetMethodUIProviderDelegator();
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 4));
      GCHandle handle = (GCHandle)handlePointer;
      ((CCallbackDispatcher)handle.Target).iDTM_method_exec_stmt_hook((ENV_INFO*)env_info);
    }

    /// <summary>
    /// Listener delegators keep their GCHandle at byte offset 8, not 4 as the provider delegators
    /// do. Reading the wrong offset would turn an unrelated word into a handle.
    /// </summary>
    public unsafe static void ListenerOnReadWriteBegins(CVarReadWriteListenerDelegator* delegator, int block_handle, sbyte* varname)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 8));
      GCHandle handle = (GCHandle)handlePointer;
      ((CCallbackDispatcher)handle.Target).onReadWriteBegins(block_handle, varname);
    }

    /// <summary>
    /// Forwards only block_handle and varname to onReadWriteEnds.
    /// </summary>
    public unsafe static void ListenerOnReadWriteEnds(CVarReadWriteListenerDelegator* delegator, int block_handle, sbyte* varname, int type)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 8));
      GCHandle handle = (GCHandle)handlePointer;
      ((CCallbackDispatcher)handle.Target).onReadWriteEnds(block_handle, varname);
    }

    /// <summary>
    /// Forwards only block_handle and varname to onReadWriteError.
    /// </summary>
    public unsafe static void ListenerOnReadWriteError(CVarReadWriteListenerDelegator* delegator, int block_handle, sbyte* varname, int type)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 8));
      GCHandle handle = (GCHandle)handlePointer;
      ((CCallbackDispatcher)handle.Target).onReadWriteError(block_handle, varname);
    }

    public unsafe static void ListenerOnVariableRefresh(CVarReadWriteListenerDelegator* delegator, int block_handle, sbyte* varname)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 8));
      GCHandle handle = (GCHandle)handlePointer;
      ((CCallbackDispatcher)handle.Target).onVariableRefresh(block_handle, varname);
    }

    public unsafe static void ListenerOnVariableValidityChange(CVarReadWriteListenerDelegator* delegator, int block_handle, sbyte* varname)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 8));
      GCHandle handle = (GCHandle)handlePointer;
      ((CCallbackDispatcher)handle.Target).onVariableValidityChange(block_handle, varname);
    }

    public unsafe static void ListenerOnMenuRefresh(CVarReadWriteListenerDelegator* delegator, int block_handle, sbyte* menuname)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 8));
      GCHandle handle = (GCHandle)handlePointer;
      ((CCallbackDispatcher)handle.Target).onMenuRefresh(block_handle, menuname);
    }

    public unsafe static void ListenerOnMethodRefresh(CVarReadWriteListenerDelegator* delegator, int block_handle, sbyte* methodname)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 8));
      GCHandle handle = (GCHandle)handlePointer;
      ((CCallbackDispatcher)handle.Target).onMethodRefresh(block_handle, methodname);
    }

    /// <summary>
    /// Carries only the block handle, with no item name.
    /// </summary>
    public unsafe static void ListenerOnReadWriteQueueEmpty(CVarReadWriteListenerDelegator* delegator, int block_handle)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 8));
      GCHandle handle = (GCHandle)handlePointer;
      ((CCallbackDispatcher)handle.Target).onReadWriteQueueEmpty(block_handle);
    }

    /// <summary>
    /// The refresh callbacks from here on identify the changed item by a uint op_id instead of a
    /// name, each reaching the dispatcher method that matches its item kind.
    /// </summary>
    public unsafe static void ListenerOnCollectionRefresh(CVarReadWriteListenerDelegator* delegator, int block_handle, uint op_id)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 8));
      GCHandle handle = (GCHandle)handlePointer;
      ((CCallbackDispatcher)handle.Target).onCollectionRefresh(block_handle, op_id);
    }

    public unsafe static void ListenerOnItemArrayRefresh(CVarReadWriteListenerDelegator* delegator, int block_handle, uint op_id)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 8));
      GCHandle handle = (GCHandle)handlePointer;
      ((CCallbackDispatcher)handle.Target).onItemArrayRefresh(block_handle, op_id);
    }

    public unsafe static void ListenerOnParameterRefresh(CVarReadWriteListenerDelegator* delegator, int block_handle, uint op_id)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 8));
      GCHandle handle = (GCHandle)handlePointer;
      ((CCallbackDispatcher)handle.Target).onParameterRefresh(block_handle, op_id);
    }

    /// <summary>
    /// Forwards to onParameterRestructure, distinct from the plain parameter refresh above.
    /// </summary>
    public unsafe static void ListenerOnParameterRestructure(CVarReadWriteListenerDelegator* delegator, int block_handle, uint op_id)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 8));
      GCHandle handle = (GCHandle)handlePointer;
      ((CCallbackDispatcher)handle.Target).onParameterRestructure(block_handle, op_id);
    }

    public unsafe static void ListenerOnListRefresh(CVarReadWriteListenerDelegator* delegator, int block_handle, uint op_id)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 8));
      GCHandle handle = (GCHandle)handlePointer;
      ((CCallbackDispatcher)handle.Target).onListRefresh(block_handle, op_id);
    }

    public unsafe static void ListenerOnAxisRefresh(CVarReadWriteListenerDelegator* delegator, int block_handle, uint op_id)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 8));
      GCHandle handle = (GCHandle)handlePointer;
      ((CCallbackDispatcher)handle.Target).onAxisRefresh(block_handle, op_id);
    }

    public unsafe static void ListenerOnChartRefresh(CVarReadWriteListenerDelegator* delegator, int block_handle, uint op_id)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 8));
      GCHandle handle = (GCHandle)handlePointer;
      ((CCallbackDispatcher)handle.Target).onChartRefresh(block_handle, op_id);
    }

    public unsafe static void ListenerOnFileRefresh(CVarReadWriteListenerDelegator* delegator, int block_handle, uint op_id)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 8));
      GCHandle handle = (GCHandle)handlePointer;
      ((CCallbackDispatcher)handle.Target).onFileRefresh(block_handle, op_id);
    }

    public unsafe static void ListenerOnGraphRefresh(CVarReadWriteListenerDelegator* delegator, int block_handle, uint op_id)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 8));
      GCHandle handle = (GCHandle)handlePointer;
      ((CCallbackDispatcher)handle.Target).onGraphRefresh(block_handle, op_id);
    }

    public unsafe static void ListenerOnGridRefresh(CVarReadWriteListenerDelegator* delegator, int block_handle, uint op_id)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 8));
      GCHandle handle = (GCHandle)handlePointer;
      ((CCallbackDispatcher)handle.Target).onGridRefresh(block_handle, op_id);
    }

    public unsafe static void ListenerOnImageRefresh(CVarReadWriteListenerDelegator* delegator, int block_handle, uint op_id)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 8));
      GCHandle handle = (GCHandle)handlePointer;
      ((CCallbackDispatcher)handle.Target).onImageRefresh(block_handle, op_id);
    }

    public unsafe static void ListenerOnWaveFormRefresh(CVarReadWriteListenerDelegator* delegator, int block_handle, uint op_id)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 8));
      GCHandle handle = (GCHandle)handlePointer;
      ((CCallbackDispatcher)handle.Target).onWaveFormRefresh(block_handle, op_id);
    }

    public unsafe static void ListenerOnSourceRefresh(CVarReadWriteListenerDelegator* delegator, int block_handle, uint op_id)
    {
      nint handlePointer = new IntPtr(*(int*)((nint)delegator + 8));
      GCHandle handle = (GCHandle)handlePointer;
      ((CCallbackDispatcher)handle.Target).onSourceRefresh(block_handle, op_id);
    }

    /// <summary>
    /// GCHandle.Alloc(null) creates a normal handle whose Target is null. The dispatcher has to be
    /// assigned later, for example through AssignHandle, before any idtm_ callback runs, or the
    /// call through the null target throws NullReferenceException.
    /// </summary>
    public unsafe static CDDSBuiltinDelegator* ConstructDDSBuiltinDelegator(CDDSBuiltinDelegator* delegator)
    {
      GCHandle handle = GCHandle.Alloc(null);
      IntPtr handlePointer = (IntPtr)handle;
      *(int*)delegator = handlePointer.ToInt32();
      return delegator;
    }

    /// <summary>
    /// Lazily creates and caches the builtin delegator. Its whole 4-byte body is the handle slot,
    /// which the idtm_ callbacks read at offset 0.
    /// </summary>
    public unsafe static CDDSBuiltinDelegator* GetDDSBuiltinDelegator()
    {
        if (_DDSBuiltinDelegator == null)
        {
            var memory = (CDDSBuiltinDelegator*)@new(4u);
            bool constructed = false;
            CDDSBuiltinDelegator* delegator;
            try
            {
                // ConstructDDSBuiltinDelegator throws if GCHandle.Alloc or ToInt32 does. The
                // finally block then releases the 4 bytes and the static field stays null.
                delegator = memory != null ? ConstructDDSBuiltinDelegator(memory) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete((void*)memory);
                }
            }
            _DDSBuiltinDelegator = delegator;
        }
        return _DDSBuiltinDelegator;
    }

    public unsafe static int idtm_get_block_instance_by_index(ENV_INFO* env_info, uint objectIndex, uint* instance)
    {
      CDDSBuiltinDelegator* delegator = GetDDSBuiltinDelegator();
      // The builtin delegator stores its handle at offset 0, with no leading word as in the
      // provider delegators.
      nint handlePointer = new IntPtr(*(int*)delegator);
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).get_block_instance_by_index(env_info, objectIndex, instance);
    }

    public unsafe static int idtm_get_block_instance_by_tag(ENV_INFO* env_info, uint blockId, sbyte* blockTag, uint* instance)
    {
      CDDSBuiltinDelegator* delegator = GetDDSBuiltinDelegator();
      nint handlePointer = new IntPtr(*(int*)delegator);
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).get_block_instance_by_tag(env_info, blockId, blockTag, instance);
    }

    public unsafe static int idtm_get_block_instance_count(ENV_INFO* env_info, uint blockId, uint* count)
    {
      CDDSBuiltinDelegator* delegator = GetDDSBuiltinDelegator();
      nint handlePointer = new IntPtr(*(int*)delegator);
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).get_block_instance_count(env_info, blockId, count);
    }

    /// <summary>
    /// The list callbacks pass list_id and a signed index straight to the dispatcher; any range
    /// check is left to the dispatcher.
    /// </summary>
    public unsafe static int idtm_list_insert_element(ENV_INFO* env_info, uint list_id, int index, uint element)
    {
      CDDSBuiltinDelegator* delegator = GetDDSBuiltinDelegator();
      nint handlePointer = new IntPtr(*(int*)delegator);
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).listInsertElement(env_info, list_id, index, element);
    }

    public unsafe static int idtm_list_delete_element(ENV_INFO* env_info, uint list_id, int index)
    {
      CDDSBuiltinDelegator* delegator = GetDDSBuiltinDelegator();
      nint handlePointer = new IntPtr(*(int*)delegator);
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).listDeleteElement(env_info, list_id, index);
    }

    /// <summary>
    /// out_elem_data is the destination for the element and must be writable.
    /// </summary>
    public unsafe static int idtm_list_read_element(ENV_INFO* env_info, uint list_id, int index, uint subelement, uint subsubelement, EVAL_VAR_VALUE* out_elem_data)
    {
      CDDSBuiltinDelegator* delegator = GetDDSBuiltinDelegator();
      nint handlePointer = new IntPtr(*(int*)delegator);
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).listReadElement(env_info, list_id, index, subelement, subsubelement, out_elem_data);
    }

    public unsafe static int idtm_list_count_element(ENV_INFO* env_info, uint list_id, uint* count)
    {
      CDDSBuiltinDelegator* delegator = GetDDSBuiltinDelegator();
      nint handlePointer = new IntPtr(*(int*)delegator);
      GCHandle handle = (GCHandle)handlePointer;
      return ((CCallbackDispatcher)handle.Target).listCountElement(env_info, list_id, count);
    }

    /// <summary>
    /// Frees the GCHandle held in the first 4 bytes of root and zeroes the slot. A second call then
    /// finds zero, and the conversion throws InvalidOperationException instead of freeing a stale
    /// handle.
    /// </summary>
    public unsafe static void FreeHandle(an* root)
    {
      nint handlePointer = new IntPtr(*(int*)root);
      GCHandle handle = (GCHandle)handlePointer;
      handle.Free();
      *(int*)root = 0;
    }

    /// <summary>
    /// Copies only the dispatcher reference from the source handle into the handle already held by
    /// target. No handle is allocated or freed, so both slots keep their own handles, now with the
    /// same Target, and each needs its own FreeHandle.
    /// </summary>
    public unsafe static an* AssignHandle(an* target, an* source)
    {
      nint sourcePointer = new IntPtr(*(int*)source);
      GCHandle sourceHandle = (GCHandle)sourcePointer;
      // The cast throws InvalidCastException if the source target is not a CCallbackDispatcher. A
      // null target passes the cast and is copied as null.
      CCallbackDispatcher dispatcher = (CCallbackDispatcher)sourceHandle.Target;
      nint targetPointer = new IntPtr(*(int*)target);
      GCHandle targetHandle = (GCHandle)targetPointer;
      targetHandle.Target = dispatcher;
      return target;
    }

    /// <summary>
    /// Reads a pointer from offset 4 of the vector and releases it with delete when it is non-zero.
    /// It then zeroes the words at offsets 4, 8 and 12, so the object no longer points at freed
    /// memory and a repeated call deletes nothing.
    /// </summary>
    public unsafe static void VectorTidy(std.at* vector)
    {
      uint data = (uint)*(int*)((nint)vector + 4);
      if (data != 0)
      {
        delete((void*)data);
      }
      *(int*)((nint)vector + 4) = 0;
      *(int*)((nint)vector + 8) = 0;
      *(int*)((nint)vector + 12) = 0;
    }

    public unsafe static int BlockGetHandle(VMBlock* block)
    {
      // The block handle is the int stored 1840 bytes into the VMBlock.
      return *(int*)((nint)block + 1840);
    }

    public unsafe static VMParameter* VarGetParameter(VMVar* variable)
    {
      // Reads a 32-bit pointer stored 168 bytes into the variable, so this layout has 4-byte
      // pointers.
      return (VMParameter*)*(int*)((nint)variable + 168);
    }

    public unsafe static int VarGetMemberSubindex(VMVar* variable)
    {
      int result;
      // The flag byte is 160 bytes into the variable; bits 0x20 and 0x10 decide whether the
      // subindex field applies.
      sbyte flags = *(sbyte*)((nint)variable + 160);
      // Either bit selects the stored value. Flags 0x30 or 0x10 read the int at offset 176; flags
      // 0x41 match neither mask and give 0.
      if ((sbyte)(flags & 32) > 0 || (sbyte)(flags & 16) > 0)
      {
        result = *(int*)((nint)variable + 176);
      }
      else
      {
        result = 0;
      }
      return result;
    }

    public unsafe static uint ParameterGetId(VMParameter* parameter)
    {
      // The parameter id is the 32-bit value at offset 12, reinterpreted as unsigned.
      return (uint)*(int*)((nint)parameter + 12);
    }

    /// <summary>
    /// Maps size 0 through 6 onto codes 1 through 7. Any other size, such as 7 or uint.MaxValue,
    /// falls out of the switch and gives 0. For example, size 3 gives 4.
    /// </summary>
    public unsafe static int ConstructGetSizeCode(VMEDDLConstruct* construct, uint size)
    {
      switch (size)
      {
          case 0:
          {
              return 1;
          }
          case 1:
          {
              return 2;
          }
          case 2:
          {
              return 3;
          }
          case 3:
          {
              return 4;
          }
          case 4:
          {
              return 5;
          }
          case 5:
          {
              return 6;
          }
          case 6:
          {
              return 7;
          }
      }
      return 0;
    }

    /// <summary>
    /// Always returns 1.
    /// </summary>
    public static int fail_builtin_on_comm_error()
    {
        return 1;
    }

    public unsafe static void ReportFatalError(sbyte* message)
    {
        // new String(sbyte*) reads up to the first zero byte and decodes those bytes with the
        // runtime's default encoding.
        String text = new String(message);
        // Logging happens before CAssertion.Fail, so the message is recorded under the
        // CDeviceDriver type whatever Fail then does.
        Log.Fatal(typeof(CDeviceDriver), text);
        CAssertion.Fail(text);
    }

    /// <summary>
    /// Same release as the other FreeHandle: frees the handle in the first 4 bytes and zeroes the
    /// slot, so a second call throws InvalidOperationException instead of freeing twice.
    /// </summary>
    public unsafe static void FreeHandle(gn* root)
    {
      nint handlePointer = new IntPtr(*(int*)root);
      GCHandle handle = (GCHandle)handlePointer;
      handle.Free();
      *(int*)root = 0;
    }
}
