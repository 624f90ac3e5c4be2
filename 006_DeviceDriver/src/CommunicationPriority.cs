namespace DeviceDriver
{
    /// <summary>Priority of an FMS request.</summary>
    public enum CommunicationPriority
    {
        CommPriority_Background = 0,
        CommPriority_Response = 1
    }
}
