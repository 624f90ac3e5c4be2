// Stand-in for CodeWrights.Communication's status context (outside code of the CodeWrights DTM
// framework): the base of a communication request's status context, as 011 derives from it.
namespace CodeWrights.Communication
{
    /// <summary>State of a communication request (spelling enSucess as the callers write it).</summary>
    public enum enumStatus
    {
        enReady,
        enWorking,
        enRSC,
        enCommunicationError,
        enError,
        enErrorlimitReached,
        enRetryError,
        enSucess
    }

    /// <summary>
    /// State of one request. Nothing in the repo hands a context to the framework, so the state
    /// stays enReady and OnStatusChange is only the hook a derived context overrides.
    /// </summary>
    public class BaseStatusContextInfo
    {
        public BaseStatusContextInfo(string strName, string strDescription, uint nRetries)
        {
        }

        protected virtual void OnStatusChange(enumStatus newStatus)
        {
        }

        public virtual enumStatus GetCurrentState()
        {
            return enumStatus.enReady;
        }
    }
}
