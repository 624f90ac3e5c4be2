using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DeviceDriver;
using System.Security;

/// <summary>
/// The rest of the C++/CLI module class: the cached delegator objects, the constructors of the
/// delegators, the native constructor of FFErrorState and the registration of the statics the DD
/// services call back.
/// </summary>
internal partial class Module
{
    /// <summary>Cached communications provider delegator.</summary>
    private static unsafe CCommunicationsProviderDelegator* _CommunicationsProviderDelegator;

    /// <summary>Cached method UI provider delegator.</summary>
    private static unsafe CMethodUIProviderDelegator* _MethodUIProviderDelegator;

    /// <summary>Cached DDS built-in delegator.</summary>
    private static unsafe CDDSBuiltinDelegator* _DDSBuiltinDelegator;

    /// <summary>
    /// The Module statics the DD services call back, in the order of DDS_CALLBACKS
    /// (stubs/DDServices/ddsstandin.h); kept here so that their function pointers stay valid.
    /// </summary>
    private static readonly Delegate[] _DDSCallbacks = CreateDDSCallbacks();

    /// <summary>
    /// Constructor of the communications provider delegator: the callbacks find the callback
    /// dispatcher through the GCHandle it stores as a 32-bit int at offset 4.
    /// </summary>
    public unsafe static CCommunicationsProviderDelegator* ahq(CCommunicationsProviderDelegator* delegator)
    {
      *(int*)((nint)delegator + 4) = ((IntPtr)GCHandle.Alloc(CCallbackDispatcher.getInstance())).ToInt32();
      return delegator;
    }

    /// <summary>Constructor of the method UI provider delegator, with the handle at offset 4 too.</summary>
    public unsafe static CMethodUIProviderDelegator* aht(CMethodUIProviderDelegator* delegator)
    {
      *(int*)((nint)delegator + 4) = ((IntPtr)GCHandle.Alloc(CCallbackDispatcher.getInstance())).ToInt32();
      return delegator;
    }

    /// <summary>Native constructor of FFErrorState.</summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern FFErrorState* ala(FFErrorState* errorState);

    /// <summary>
    /// Hands the communications and method UI delegators to the DD services as their providers,
    /// makes the callback dispatcher the target of the DDS built-in delegator's handle (which
    /// its constructor leaves empty) and hands the DD services the statics they call back.
    /// </summary>
    public unsafe static void RegisterCallbackDispatcher(OFC_DDSWrapper* wrapper)
    {
        DDSWrapperSetCommunicationsProvider(wrapper, (OFC_CommunicationsProvider*)GetCommunicationsProviderDelegator());
        DDSWrapperSetMethodUIProvider(wrapper, (OFC_MethodUIProvider*)GetMethodUIProviderDelegator());
        GCHandle handle = (GCHandle)new IntPtr(*(int*)GetDDSBuiltinDelegator());
        handle.Target = CCallbackDispatcher.getInstance();
        IntPtr[] functions = Array.ConvertAll(_DDSCallbacks, callback => Marshal.GetFunctionPointerForDelegate(callback));
        DDS.DDSWrapperRegisterCallbacks(functions, functions.Length);
    }

    /// <summary>One delegate per static, each bound to the overload its signature names.</summary>
    private unsafe static Delegate[] CreateDDSCallbacks()
    {
        return new Delegate[]
        {
            new DDServices.DeviceConnectionCallback(CommunicationsProviderInitialiseDeviceConnection),
            new DDServices.ParameterValueCallback(CommunicationsProviderReadParameterValue),
            new DDServices.ParameterValueCallback(CommunicationsProviderWriteParameterValue),
            new DDServices.LastCommResultCallback(CommunicationsProviderGetLastCommResult),
            new DDServices.ResponseCodeCallback(iDTM_get_last_response_code_for_block),
            new DDServices.ListenerVariableCallback(ListenerOnReadWriteEnds),
            new DDServices.ListenerVariableCallback(ListenerOnReadWriteError),
            new DDServices.ListenerBlockCallback(ListenerOnReadWriteQueueEmpty),
            new DDServices.MethodItemCallback(MethodUIProcessMethodStarting),
            new DDServices.MethodResultCallback(MethodUIProcessMethodComplete),
            new DDServices.MethodMessageCallback(MethodUIDisplayMsgAndAcknowledge),
            new DDServices.MethodMessageCallback(MethodUIDisplayMsgAndReturnImmediately),
            new DDServices.MethodInputCallback(MethodUIUserInputVariableValue),
            new DDServices.MethodSelectionCallback(MethodUIUserInputSelectionList),
        };
    }
}
