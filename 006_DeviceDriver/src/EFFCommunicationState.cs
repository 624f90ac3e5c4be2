namespace DeviceDriver
{
    /// <summary>States of the FF communication, as held in CFFCommunication.iInitProgress.</summary>
    public enum EFFCommunicationState
    {
        eFFState_BeforeInit = CFFCommunication.enInitProgress.BEFORE_INIT,
        eFFState_Initializing = CFFCommunication.enInitProgress.INIT1,
        eFFState_Initialized = CFFCommunication.enInitProgress.AFTER_INIT
    }
}
