namespace UserInterfaceBase
{
    /// <summary>
    /// An object that frees its observers, child controls and references when its owner is torn
    /// down.
    /// </summary>
    public interface IRelease
    {
        void Release();
    }
}
