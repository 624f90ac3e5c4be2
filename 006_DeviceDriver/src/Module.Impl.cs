using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DeviceDriver;
using System.Security;

/// <summary>
/// The rest of the C++/CLI module class: the cached delegator objects and the native
/// constructors of the delegators and of FFErrorState (functions of the DD services library).
/// </summary>
internal partial class Module
{
    /// <summary>Cached communications provider delegator.</summary>
    private static unsafe CCommunicationsProviderDelegator* jw;

    /// <summary>Cached method UI provider delegator.</summary>
    private static unsafe CMethodUIProviderDelegator* jx;

    /// <summary>Cached DDS built-in delegator.</summary>
    private static unsafe CDDSBuiltinDelegator* kb;

    /// <summary>Native constructor of the communications provider delegator.</summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern CCommunicationsProviderDelegator* ahq(CCommunicationsProviderDelegator* delegator);

    /// <summary>Native constructor of the method UI provider delegator.</summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern CMethodUIProviderDelegator* aht(CMethodUIProviderDelegator* delegator);

    /// <summary>Native constructor of FFErrorState.</summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public unsafe static extern FFErrorState* ala(FFErrorState* errorState);

    /// <summary>
    /// Hands the communications and method UI delegators to the DD services as their providers
    /// and makes the callback dispatcher the target of the DDS built-in delegator's handle (which
    /// its constructor leaves empty).
    /// </summary>
    public unsafe static void RegisterCallbackDispatcher(OFC_DDSWrapper* wrapper)
    {
        DDSWrapperSetCommunicationsProvider(wrapper, (OFC_CommunicationsProvider*)GetCommunicationsProviderDelegator());
        DDSWrapperSetMethodUIProvider(wrapper, (OFC_MethodUIProvider*)GetMethodUIProviderDelegator());
        GCHandle handle = (GCHandle)new IntPtr(*(int*)GetDDSBuiltinDelegator());
        handle.Target = CCallbackDispatcher.getInstance();
    }
}
