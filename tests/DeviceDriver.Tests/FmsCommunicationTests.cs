using DeviceDriver;
using SDKFFPROTOCOLLib;
using SDKTYPELIBLib;
using Xunit;

namespace DeviceDriver.Tests
{
    /// <summary>
    /// CFFCommunication's own rules (reads, writes and service errors through the SDK manager's
    /// communication object are taken by the online job tests in DDFDTFrameWork.Tests).
    /// </summary>
    public class FmsCommunicationTests
    {
        /// <summary>A communication server that records the request it is given and completes it.</summary>
        private class FakeCommServer : ISDKCommServer
        {
            public object LastRequest;

            public void AsynchronousTransaction(ISDKAsyncStatus pAsyncStatus, object pRequest)
            {
                LastRequest = pRequest;
                pAsyncStatus.Status = enumSDKAsyncStatus.SDK_ASYNC_STATUS_COMPLETED;
            }
        }

        [Fact]
        public void StoppedCommunicationRefusesRequestsWithErrorClass8()
        {
            FakeCommServer server = new FakeCommServer();
            CFFCommunication communication = new CFFCommunication(server, null);
            communication.Start();
            communication.Stop();

            CFFCommunicationException ex = Assert.Throws<CFFCommunicationException>(() => communication.WriteIndex(1005, new byte[] { 1 }));
            Assert.Equal(8, ex.GetFmsError().ErrorClass);
            Assert.Null(server.LastRequest);
        }

        /// <summary>A communication server whose call fails, as on a communication error.</summary>
        private class FailingCommServer : ISDKCommServer
        {
            public void AsynchronousTransaction(ISDKAsyncStatus pAsyncStatus, object pRequest)
            {
                throw new System.InvalidOperationException("communication error");
            }
        }

        [Fact]
        public void AFailedWriteLeavesTheCommunicationIdle()
        {
            CFFCommunication communication = new CFFCommunication(new FailingCommServer(), null);
            communication.Start();

            Assert.Throws<System.InvalidOperationException>(() => communication.WriteIndex(1005, new byte[] { 1 }));
            Assert.Throws<System.InvalidOperationException>(() => communication.WriteSubIndex(1005, 2, new byte[] { 1 }));

            Assert.True(System.Threading.Tasks.Task.Run(() => communication.WaitForIdle()).Wait(5000));
        }
    }
}
