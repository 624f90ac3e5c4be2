namespace UserInterfaceBase
{
    /// <summary>
    /// Receives label values: iVariable is the handle the label was watched with.
    /// </summary>
    public interface IXPLabelModuleObserverCallback
    {
        void OnUpdate(int iVariable, enumLabelModuleObserverType enObserver, object newValue);
    }
}
