using SDKTYPELIBLib;

namespace UserInterfaceBase
{
    /// <summary>
    /// Receives the values of a CSingleObserver: iVariable is the handle the observer was created
    /// with, enObserver the attribute it watches.
    /// </summary>
    public interface IXPObserverCallback
    {
        void OnUpdate(int iVariable, enumSDKStdAttributeObserver enObserver, object newValue);
    }
}
