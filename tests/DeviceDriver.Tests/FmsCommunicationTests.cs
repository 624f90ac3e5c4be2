using System.Threading;
using DeviceDriver;
using SDKFFPROTOCOLLib;
using SDKTYPELIBLib;
using Xunit;

namespace DeviceDriver.Tests
{
    /// <summary>FMS reads and writes through CFFCommunication to the ISDKCommServer it was given.</summary>
    public class FmsCommunicationTests
    {
        /// <summary>A communication server that answers each request on another thread.</summary>
        private class FakeCommServer : ISDKCommServer
        {
            public byte[] Reply;
            public int ErrorClass;
            public int ErrorCode;
            public object LastRequest;

            public void AsynchronousTransaction(ISDKAsyncStatus pAsyncStatus, object pRequest)
            {
                LastRequest = pRequest;
                new Thread(() =>
                {
                    ISDKFFFmsServiceError error = (ISDKFFFmsServiceError)pRequest;
                    if (ErrorClass != 0)
                    {
                        error.ErrorType = enumSDKFFFmsErrorType.FMS_SERVICE_ERROR;
                        error.ErrorClass = ErrorClass;
                        error.ErrorCode = ErrorCode;
                        error.ErrorAdditionalDesc = "object access denied";
                    }
                    else if (pRequest is ISDKFFFmsReadIndexRequest)
                    {
                        ((ISDKFFFmsReadIndexRequest)pRequest).ReplyData = Reply;
                    }
                    pAsyncStatus.Status = enumSDKAsyncStatus.SDK_ASYNC_STATUS_COMPLETED;
                }).Start();
            }
        }

        [Fact]
        public void ReadAndWriteOfAnIndexGoThroughTheCommServer()
        {
            FakeCommServer server = new FakeCommServer { Reply = new byte[] { 0x00, 0x01, 0x23 } };
            CFFCommunication communication = new CFFCommunication(server, null);
            communication.Start();

            Assert.Equal(new byte[] { 0x00, 0x01, 0x23 }, communication.ReadIndex(410));
            Assert.Equal(410u, ((ISDKFFFmsReadIndexRequest)server.LastRequest).Index);

            communication.WriteSubIndex(1005, 2, new byte[] { 0x42 });
            ISDKFFFmsWriteSubIndexRequest write = (ISDKFFFmsWriteSubIndexRequest)server.LastRequest;
            Assert.Equal(1005u, write.Index);
            Assert.Equal(2u, write.SubIndex);
            Assert.Equal(new byte[] { 0x42 }, (byte[])write.RequestData);
        }

        [Fact]
        public void ServiceErrorComesBackAsExceptionWithClassAndCode()
        {
            FakeCommServer server = new FakeCommServer { ErrorClass = 6, ErrorCode = 3 };
            CFFCommunication communication = new CFFCommunication(server, null);
            communication.Start();

            CFFCommunicationException read = Assert.Throws<CFFCommunicationException>(() => communication.ReadIndex(410));
            Assert.Equal(6, read.GetFmsError().ErrorClass);
            Assert.Equal(3, read.GetFmsError().ErrorCode);

            CFFCommunicationException write = Assert.Throws<CFFCommunicationException>(() => communication.WriteIndex(1005, new byte[] { 1 }));
            Assert.Equal(6, write.GetFmsError().ErrorClass);
            Assert.Equal("object access denied", write.Message);
        }

        [Fact]
        public void StoppedCommunicationRefusesRequestsWithErrorClass8()
        {
            FakeCommServer server = new FakeCommServer { Reply = new byte[] { 1 } };
            CFFCommunication communication = new CFFCommunication(server, null);
            communication.Start();
            communication.Stop();

            CFFCommunicationException ex = Assert.Throws<CFFCommunicationException>(() => communication.WriteIndex(1005, new byte[] { 1 }));
            Assert.Equal(8, ex.GetFmsError().ErrorClass);
            Assert.Null(server.LastRequest);
        }
    }
}
