namespace DeviceDriver
{
    /// <summary>Cyclic callback of the data set timer; returns true if it started an action.</summary>
    public delegate bool tTLODatasetTimerCallbackFunction();
}
