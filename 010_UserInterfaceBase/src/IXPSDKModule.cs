using SDKTYPELIBLib;

namespace UserInterfaceBase
{
    /// <summary>
    /// The hand-over between the SDK manager and a module. The SDK manager takes the object a
    /// module's GetSDKModuleInterface() returns (a CBaseControl; it is also the module's
    /// ISDKModule), and calls InitializeModule once, ConnectionStateChange on each change of the
    /// connection, and ReleaseModule when the module goes.
    /// </summary>
    public interface IXPSDKModule
    {
        /// <summary>
        /// Gives the module its SDK manager (for a hosted module the per-module proxy), its init
        /// string ("&lt;key&gt; = &lt;menu name&gt;") and its component manager (may be null), then runs
        /// the module's OnInitialized. Call it on the thread that owns the module's window.
        /// </summary>
        void InitializeModule(ISDKManager pSDKManager, string strInitString, ISydaTecManager pComponentManager);

        /// <summary>
        /// Runs the module's OnConnectionStateChange.
        /// </summary>
        void ConnectionStateChange(enumSDKConnectionState enNewState);

        /// <summary>
        /// Runs the module's OnRelease once, then stops its label observers and releases the
        /// components still in its component manager.
        /// </summary>
        void ReleaseModule();
    }
}
