namespace DeviceDriver
{
    /// <summary>Menus the upload/download host offers at device level.</summary>
    public interface IUploadDownloadHost
    {
        string PrintMenuName { get; }
        string UploadMenuName { get; }
        string DownloadMenuName { get; }
    }
}
