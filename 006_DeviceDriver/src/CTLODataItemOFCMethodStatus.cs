namespace DeviceDriver
{
    /// <summary>Execution state of a method item; ordered, Idle lowest.</summary>
    public enum CTLODataItemOFCMethodStatus
    {
        Idle = 0,
        Running = 1
    }
}
