namespace DeviceDriver
{
    /// <summary>Phase of the REFRESH_ACTION handling of an item.</summary>
    public enum CTLODataItemOFCRefreshStatus
    {
        Initialized = 0,
        TriggeredOnce = 1,
        Running = 2
    }
}
