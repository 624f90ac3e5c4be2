namespace UserInterfaceBase
{
    /// <summary>
    /// What a label observer reports: the value of a label.
    /// </summary>
    public enum enumLabelModuleObserverType
    {
        LABEL_VALUE = 0
    }
}
