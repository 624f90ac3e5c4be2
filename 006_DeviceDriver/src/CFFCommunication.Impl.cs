using System;
using SDKFFPROTOCOLLib;
using SDKTYPELIBLib;

namespace DeviceDriver
{
  public partial class CFFCommunication
  {
    static CFFCommunication()
      {
        _cstrCommExceptionWrongDTMState      = "The communication with the device is not started.";
        _cstrCommExceptionTransactionAborted = "The communication transaction was aborted.";
        _cstrCommExceptionNoDataReturned     = "The device returned no data.";
        _cstrCommExceptionWrongDataReturned  = "The device returned data of an unexpected size.";
      }

    /// <summary>The initialisation phase as text, e.g. "INIT2", for the traffic log.</summary>
    public string strInitProgress
      {
        get { return ((enInitProgress)_iInitProgress).ToString(); }
      }

    /// <summary>Forgets the replies read during the initialisation phases.</summary>
    public void ClearReadCache()
      {
        _synReadItemsCache.Clear();
      }

    /// <summary>
    /// Reads an object by index through the communication server and waits for the reply; a
    /// broken transaction, an FMS error or a missing reply raise CFFCommunicationException.
    /// </summary>
    public byte[] ReadIndex(UInt32 index, CommunicationPriority priority)
      {
        CSDKFFFmsReadIndexRequest fmsRequest = new CSDKFFFmsReadIndexRequest();
        fmsRequest.Index = index;
        return ExecuteRead(fmsRequest, () => fmsRequest.ReplyData);
      }

    public byte[] ReadSubIndex(UInt32 index, UInt32 subIndex, CommunicationPriority priority)
      {
        CSDKFFFmsReadSubIndexRequest fmsRequest = new CSDKFFFmsReadSubIndexRequest();
        fmsRequest.Index = index;
        fmsRequest.SubIndex = subIndex;
        return ExecuteRead(fmsRequest, () => fmsRequest.ReplyData);
      }

    private byte[] ExecuteRead(CSDKFFFmsServiceError fmsRequest, Func<object> fnReplyData)
      {
        if (!_bCommunicationAllowed)
        {
          throw (new CFFCommunicationException(_cstrCommExceptionWrongDTMState));
        }

        CSDKAsyncStatus transactionStatus = new CSDKAsyncStatus();
        AddTransaction(transactionStatus);
        try
        {
          _SDKCommServer.AsynchronousTransaction(transactionStatus, fmsRequest);
          transactionStatus.WaitOne();
        }
        finally
        {
          RemoveTransaction(transactionStatus);
        }

        if (transactionStatus.Status != enumSDKAsyncStatus.SDK_ASYNC_STATUS_COMPLETED)
        {
          throw (new CFFCommunicationException(fmsRequest, _cstrCommExceptionTransactionAborted));
        }
        if (fmsRequest.ErrorType != enumSDKFFFmsErrorType.SDK_FFFMS_NO_ERROR)
        {
          throw (new CFFCommunicationException(fmsRequest, fmsRequest.ErrorAdditionalDesc));
        }
        byte[] abReplyData = fnReplyData() as byte[];
        if (abReplyData == null)
        {
          throw (new CFFCommunicationException(fmsRequest, _cstrCommExceptionNoDataReturned, true));
        }
        return abReplyData;
      }

    /// <summary>The object description of an index (FMS GetOD, all attributes).</summary>
    public byte[] GetObjectDescription(UInt32 index)
      {
        CSDKFFFmsGetOdRequest fmsRequest = new CSDKFFFmsGetOdRequest();
        fmsRequest.Index = index;
        fmsRequest.StartFlag = true;
        fmsRequest.AllAttributes = true;
        fmsRequest.NumObjectDescriptions = 1;
        return ExecuteRead(fmsRequest, () => fmsRequest.ReplyData);
      }

    /// <summary>Copies the reply into the native value's buffer.</summary>
    private unsafe void Fill_OFC_DeviceValue(OFC_DeviceValue* pValue, byte[] abData)
      {
        if (abData.Length > pValue->BufferSize)
        {
          throw (new CFFCommunicationException(_cstrCommExceptionWrongDataReturned));
        }
        for (int i = 0; i < abData.Length; i++)
        {
          pValue->Data[i] = abData[i];
        }
        pValue->DataLength = abData.Length;
      }

    /// <summary>The DataLength bytes of a native value.</summary>
    private unsafe byte[] Extract_OFC_DeviceValue(OFC_DeviceValue* pValue)
      {
        byte[] abData = new byte[pValue->DataLength];
        for (int i = 0; i < abData.Length; i++)
        {
          abData[i] = pValue->Data[i];
        }
        return abData;
      }

    /// <summary>
    /// Splits the reply of a compound object into its members, in order: each member takes as
    /// many bytes as its DataLength declares (its buffer size when none is declared).
    /// </summary>
    private unsafe void DistributeCompoundMembers(uint index, byte[] abData, int numMembers, OFC_DeviceValue* pValues)
      {
        int position = 0;
        for (int i = 0; i < numMembers; i++)
        {
          OFC_DeviceValue* pMember = (OFC_DeviceValue*)((byte*)pValues + i * sizeof(OFC_DeviceValue));
          int length = pMember->DataLength > 0 ? pMember->DataLength : pMember->BufferSize;
          if (position + length > abData.Length)
          {
            throw (new CFFCommunicationException(string.Format("{0} (index {1}, member {2})", _cstrCommExceptionWrongDataReturned, index, i)));
          }
          byte[] abMember = new byte[length];
          Array.Copy(abData, position, abMember, 0, length);
          Fill_OFC_DeviceValue(pMember, abMember);
          position += length;
        }
      }
  }
}
