// Stand-in for CodeWrights.Communication's status context (outside code of the CodeWrights DTM
// framework): the state of one communication request with a number of retries.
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
    /// State of one request. Errors are counted; an error beyond the allowed retries becomes
    /// enErrorlimitReached, an earlier one enRetryError.
    /// </summary>
    public class BaseStatusContextInfo
    {
        private readonly uint _nRetries;
        private uint _nErrors;
        private enumStatus _enStatus = enumStatus.enReady;

        public BaseStatusContextInfo(string strName, string strDescription, uint nRetries)
        {
            Name = strName;
            Description = strDescription;
            _nRetries = nRetries;
        }

        public string Name { get; private set; }

        public string Description { get; private set; }

        /// <summary>Sets the new state of the request and reports it to OnStatusChange.</summary>
        public void SetStatus(enumStatus enNewStatus)
        {
            if (enNewStatus == enumStatus.enError || enNewStatus == enumStatus.enCommunicationError)
            {
                _nErrors++;
                OnStatusChange(enNewStatus);
                enNewStatus = (_nErrors > _nRetries) ? enumStatus.enErrorlimitReached : enumStatus.enRetryError;
            }
            _enStatus = enNewStatus;
            OnStatusChange(enNewStatus);
        }

        protected virtual void OnStatusChange(enumStatus newStatus)
        {
        }

        public virtual enumStatus GetCurrentState()
        {
            return _enStatus;
        }
    }
}
