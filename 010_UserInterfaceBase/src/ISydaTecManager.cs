namespace UserInterfaceBase
{
    /// <summary>
    /// The component manager of a module: keeps named components (observers and the like) for the
    /// module's lifetime.
    /// </summary>
    public interface ISydaTecManager
    {
        void AddComponent(string strName, object oComponent);
        void RemoveComponent(string strName);
    }
}
