/*
 * Lets callers read and write device objects synchronously, either by index or by index and
 * subindex. Writes are submitted to the SDK communication server as asynchronous transactions,
 * tracked in a shared table and waited on until they finish; an abort or a protocol error raises
 * CFFCommunicationException. Start enables communication and opens an optional hex log of reads,
 * and Stop closes the log, disables communication and breaks every pending transaction. While
 * initialization progress is strictly between BEFORE_INIT and AFTER_INIT, reads are cached under a
 * 64-bit index/subindex key. Pointer overloads convert between OFC_DeviceValue structures and byte
 * arrays, and compound and view reads split one byte buffer into member values.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections;
using System.Runtime.InteropServices;
using SDKFFPROTOCOLLib;
using SDKTYPELIBLib;
using CoDIA.Infrastructure.Logging;
using System.Collections.Generic;


namespace DeviceDriver
{
  public partial class CFFCommunication
  {
    #region member variables

    /// <summary>
    /// Keys are the CSDKAsyncStatus objects of in-flight transactions and values are null; every
    /// access locks the table's SyncRoot.
    /// </summary>
    private Hashtable  _htActiveTransactions;

    /// <summary>
    /// Signaled while no transaction is in flight: AddTransaction resets it and RemoveTransaction
    /// sets it once the table is empty.
    /// </summary>
    private ManualResetEvent      _CommunicationIdleEvent;

    private ISDKCommServer        _SDKCommServer;
    /// <summary>
    /// Set by Start and cleared by Stop; writes throw the wrong-state exception while it is false.
    /// </summary>
    private bool                  _bCommunicationAllowed;

    private String                _CommunicationLogFile;
    /// <summary>
    /// Stays null when no log file was given or opening it failed, and then read logging is
    /// skipped.
    /// </summary>
    private StreamWriter          _CommunicationLogWriter;

    const int _ciODExpectedResponseLength			= 41;
    #endregion

    #region implementation --------------------------------------------------- CFFCommunication ----


    #region public member variables

    static private string     _cstrCommExceptionWrongDTMState        = null;
    static private string     _cstrCommExceptionTransactionAborted   = null;
    static private string     _cstrCommExceptionNoDataReturned       = null;
    static private string     _cstrCommExceptionWrongDataReturned    = null;

    public static string _logSeparator = " : ";
    #endregion // public member


    #region public callback methods



    /// <summary>
    /// Communication stays disallowed until Start is called; progress starts at BEFORE_INIT, so the
    /// read cache is inactive until iInitProgress is raised.
    /// </summary>
    public CFFCommunication(ISDKCommServer pSDKCommServer, String communicationLogFile)
      {
        _SDKCommServer                 = pSDKCommServer;
        _bCommunicationAllowed         = false;

        _CommunicationLogFile          = communicationLogFile;
        _CommunicationLogWriter        = null;

        _htActiveTransactions          = new Hashtable();
        // Created signaled so that WaitForIdle returns at once before any transaction has been
        // added.
        _CommunicationIdleEvent        = new ManualResetEvent(true);

		_htReadItemsCache               = new Hashtable();
        // All cache lookups and inserts go through this synchronized wrapper, not through the raw
        // table.
        _synReadItemsCache              = Hashtable.Synchronized(_htReadItemsCache);
        bReadCacheEnabled               = true;
        _iInitProgress                  = (int)enInitProgress.BEFORE_INIT;
      }

    /// <summary>
    /// A log file that cannot be opened only produces a warning; communication is enabled either
    /// way.
    /// </summary>
    public void Start()
      {
        if (_CommunicationLogFile != null)
        {
          try
          {
            _CommunicationLogWriter = new StreamWriter(_CommunicationLogFile);
          }
          catch (Exception ex)
          {
            Log.Warn(this, String.Format("Cannot open communication log file '{0}' to write", _CommunicationLogFile), ex);
          }
        }

        _bCommunicationAllowed = true;
      }

    /// <summary>
    /// The log is closed and the flag is cleared before pending transactions are broken, so later
    /// reads skip logging and AddTransaction sees communication as disallowed. Each waiting
    /// writer's finally block then calls RemoveTransaction; Hashtable.Remove ignores the missing
    /// key, and the empty table sets the idle event.
    /// </summary>
    public void Stop()
      {
        if (_CommunicationLogWriter != null)
        {
          _CommunicationLogWriter.Close();
          _CommunicationLogWriter = null;
        }

        _bCommunicationAllowed  = false;

        Monitor.Enter(_htActiveTransactions.SyncRoot);
        try
        {
          // The table is cleared only after the loop, because changing a Hashtable while
          // enumerating it throws.
          foreach (Object oKey in _htActiveTransactions.Keys)
          {
            CSDKAsyncStatus  status = oKey as CSDKAsyncStatus;

            if (status != null)
            {
              status.Break();
            }
          }

          _htActiveTransactions.Clear();
        }
        finally
        {
          Monitor.Exit(_htActiveTransactions.SyncRoot);
        }
      }


    public bool IsAvailable()
      {
        return _bCommunicationAllowed;
      }

    /// <summary>
    /// WaitOne has no timeout here, so this blocks until the active-transaction table is empty and
    /// then returns true.
    /// </summary>
    public bool WaitForIdle()
      {
        return _CommunicationIdleEvent.WaitOne();
      }

    /// <summary>
    /// In the cache window, a repeated read of the same index returns the stored bytes and logs
    /// "DOUBLE". For example, at progress INIT2 (2, inside 0..4), a second read of index 7 finds
    /// key 7 &lt;&lt; 32 and skips the device.
    /// </summary>
    public unsafe void ReadIndex(UInt32 index, OFC_DeviceValue *pReplyValue)
      {
        byte[]  abReplyData;
        object oKey;

		if(bReadCacheEnabled && _iInitProgress > (int)enInitProgress.BEFORE_INIT && _iInitProgress < (int)enInitProgress.AFTER_INIT)
			{
		        oKey = Get64bitKey(index , 0);
				if(_synReadItemsCache.Contains(oKey)){
					abReplyData =(byte[]) _synReadItemsCache[oKey];
					Log.Alert(this, strInitProgress +  _logSeparator + "DOUBLE"  + _logSeparator + "Index" + _logSeparator + Convert.ToString(index) );
				}
				else{
					abReplyData = ReadIndex(index);
					Log.Alert(this, strInitProgress +  _logSeparator + "ReadIndex"  + _logSeparator + "Index" + _logSeparator + Convert.ToString(index) );
					// Contains is checked again because another thread may have cached the same
					// key during the read, and Hashtable.Add throws on a duplicate key.
					if (_synReadItemsCache.Contains(oKey))
					{
			            _synReadItemsCache[oKey] = abReplyData;
					}
					else
					{
			            _synReadItemsCache.Add(oKey , abReplyData);
					}
				}
			}
		else{
			abReplyData = ReadIndex(index);
            Log.Alert(this, strInitProgress +  _logSeparator + "ReadIndex"  + _logSeparator + "Index" + _logSeparator + Convert.ToString(index) );
		}
        Fill_OFC_DeviceValue(pReplyValue, abReplyData);
      }

    /// <summary>
    /// Logs one line per read as the index, a colon and the reply bytes in two-digit hex. For
    /// example, index 1000 with reply {0x0A, 0xFF} gives "1000: 0a ff", and a null reply gives just
    /// "1000:".
    /// </summary>
    public byte[] ReadIndex(UInt32 index)
      {
        byte[]  abReplyData = ReadIndex(index, CommunicationPriority.CommPriority_Response);
        
        // If logging the communication, store the data in the log
        //
        if (_CommunicationLogWriter != null)
        {
          StringBuilder builder = new StringBuilder();
          builder.AppendFormat("{0}:", index);
          if (abReplyData != null)
          {
            for (int i = 0; i < abReplyData.Length; ++i)
            {
              builder.AppendFormat(" {0:x2}", abReplyData[i]);
            }
          }
          _CommunicationLogWriter.WriteLine(builder);
        }

        return abReplyData;
      }

    /// <summary>
    /// Works like the pointer ReadIndex, but the cache key includes the subindex, and one log call
    /// serves both hits and misses by switching the label to "DOUBLE".
    /// </summary>
    public unsafe void ReadSubIndex(UInt32 index, UInt32 subIndex, OFC_DeviceValue *pReplyValue)
      {
        byte[]  abReplyData;
        object oKey;
        string logLabel = "ReadSubIndex";

 		if(bReadCacheEnabled && _iInitProgress > (int)enInitProgress.BEFORE_INIT && _iInitProgress < (int)enInitProgress.AFTER_INIT)
        {
		        oKey = Get64bitKey(index , subIndex);

				if(_synReadItemsCache.Contains(oKey)){
					logLabel = "DOUBLE";
					abReplyData = (byte[])_synReadItemsCache[oKey];
				}
				else{
					abReplyData = ReadSubIndex(index, subIndex);
					if (_synReadItemsCache.Contains(oKey))
					{
			            _synReadItemsCache[oKey] = abReplyData;
					}
					else
					{
			            _synReadItemsCache.Add(oKey , abReplyData);
					}
				}
	            Log.Alert(this, strInitProgress + _logSeparator + logLabel  + _logSeparator + "Index" + _logSeparator + Convert.ToString(index) + _logSeparator + "subIndex" + _logSeparator + Convert.ToString(subIndex));
			}
		else
			{
				abReplyData = ReadSubIndex(index, subIndex);
	            Log.Alert(this, strInitProgress + _logSeparator + logLabel  + _logSeparator + "Index" + _logSeparator + Convert.ToString(index) + _logSeparator + "subIndex" + _logSeparator + Convert.ToString(subIndex));

			}
        Fill_OFC_DeviceValue(pReplyValue, abReplyData);
      }

    public byte[]  ReadSubIndex(UInt32 index, UInt32 subIndex)
      {
        byte[]  abReplyData = ReadSubIndex(index, subIndex, CommunicationPriority.CommPriority_Response);
        
        // If logging the communication, store the data in the log
        //
        if (_CommunicationLogWriter != null)
        {
          StringBuilder builder = new StringBuilder();
          // The prefix joins index and subindex with a dot, e.g. "1000.3: 0a".
          builder.AppendFormat("{0}.{1}:", index, subIndex);
          if (abReplyData != null)
          {
            for (int i = 0; i < abReplyData.Length; ++i)
            {
              builder.AppendFormat(" {0:x2}", abReplyData[i]);
            }
          }
          _CommunicationLogWriter.WriteLine(builder);
        }

        return abReplyData;
      }

    public unsafe void WriteIndex(UInt32 index, OFC_DeviceValue *pRequestValue)
      {
        byte[]  abRequestData = Extract_OFC_DeviceValue(pRequestValue);

        WriteIndex(index, abRequestData);
      }

    /// <summary>
    /// The transaction is registered before it is submitted so that Stop can break it, and the
    /// finally block removes it even if submitting throws. Status is checked before ErrorType, so a
    /// broken or aborted transaction reports the aborted message, while a completed one with a
    /// device error reports the SDK's additional description. Writes do not touch the read cache.
    /// </summary>
    public void WriteIndex(UInt32 index, [In] byte[] abRquestData)
      {
        if (!_bCommunicationAllowed)
        {
          throw (new CFFCommunicationException(_cstrCommExceptionWrongDTMState));
        }

        CSDKAsyncStatus              transactionStatus = new CSDKAsyncStatus();
        CSDKFFFmsWriteIndexRequest   fmsRequest        = new CSDKFFFmsWriteIndexRequest();

        fmsRequest.Index       = index;
        fmsRequest.RequestData = abRquestData;

        AddTransaction(transactionStatus);
        try
        {
          _SDKCommServer.AsynchronousTransaction(transactionStatus, fmsRequest);
          // Blocks with no timeout until the server completes the transaction or Stop breaks it.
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
      }

    public unsafe void WriteSubIndex(UInt32 index, UInt32 subIndex, OFC_DeviceValue *pRequestValue)
      {
        byte[]  abRequestData = Extract_OFC_DeviceValue(pRequestValue);

        WriteSubIndex(index, subIndex, abRequestData);
      }

    /// <summary>
    /// Same sequence as WriteIndex, with the subindex set on the request.
    /// </summary>
    public void  WriteSubIndex(UInt32 index, UInt32 subIndex, [In] byte[] abRquestData)
      {
        if (!_bCommunicationAllowed)
        {
          throw (new CFFCommunicationException(_cstrCommExceptionWrongDTMState));
        }

        CSDKAsyncStatus                     transactionStatus = new CSDKAsyncStatus();
        CSDKFFFmsWriteSubIndexRequest       fmsRequest        = new CSDKFFFmsWriteSubIndexRequest();

        fmsRequest.Index        = index;
        fmsRequest.SubIndex     = subIndex;
        fmsRequest.RequestData  = abRquestData;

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
      }

    /// <summary>
    /// Reads the whole record once and splits it into numMembers values. It caches under subindex
    /// 0, the same key as the pointer ReadIndex, so both share one cache entry for an index.
    /// </summary>
    public unsafe void  ReadCompoundIndex(uint index, OFC_DeviceValue *pReplyValues, int numMembers)
      {
        object oKey;
        byte[]  abReplyData;
        string logLabel = "ReadCompoundIndex";

		if(bReadCacheEnabled && _iInitProgress > (int)enInitProgress.BEFORE_INIT && _iInitProgress < (int)enInitProgress.AFTER_INIT)
        {
		    oKey = Get64bitKey(index, 0);

			if(_synReadItemsCache.Contains(oKey)){
				logLabel = "DOUBLE";
				abReplyData = (byte[])_synReadItemsCache[oKey];
			}
			else{
			  	abReplyData = ReadIndex(index);
					if (_synReadItemsCache.Contains(oKey))
					{
			            _synReadItemsCache[oKey] = abReplyData;
					}
					else
					{
			            _synReadItemsCache.Add(oKey , abReplyData);
					}
			}
	        Log.Alert(this, strInitProgress + _logSeparator + logLabel + _logSeparator + "Index" + _logSeparator  + Convert.ToString(index) + _logSeparator + "numMembers" + _logSeparator + Convert.ToString(numMembers) );
		}
		else{
		  	abReplyData = ReadIndex(index);
	        Log.Alert(this, strInitProgress + _logSeparator + logLabel + _logSeparator + "Index" + _logSeparator  + Convert.ToString(index) + _logSeparator + "numMembers" + _logSeparator + Convert.ToString(numMembers) );
		}
 
        DistributeCompoundMembers(index, abReplyData, numMembers, pReplyValues);
      }

    /// <summary>
    /// Reads numReads consecutive indexes without the cache and concatenates the replies in order.
    /// For example, startIndex 100 with replies of 4, 2 and 6 bytes gives a 12-byte buffer holding
    /// index 101 at offset 4 and index 102 at offset 6. A null reply from any read throws at the
    /// Length access.
    /// </summary>
    public unsafe void ReadViewIndex(UInt32 startIndex, Int32 numReads,
                                     OFC_DeviceValue *pReplyValues, Int32 numMembers)
      {
        Log.Alert(this, strInitProgress + _logSeparator + "ViewObject" + _logSeparator + "Index" + _logSeparator  + Convert.ToString(startIndex) + _logSeparator + "numReads"+_logSeparator+Convert.ToString(numReads) + _logSeparator + "numMembers"+_logSeparator + Convert.ToString(numMembers));

        // The replies are held first so that the combined buffer can be allocated at its exact
        // total size.
        Array[] aabReplyDatas = new Array[numReads];

        int     numBytesAvailable = 0;

        for (int i = 0; i < numReads; ++i)
        {
          byte[]  abReplyData = ReadIndex((UInt32)i + startIndex);

          numBytesAvailable += abReplyData.Length;
          aabReplyDatas[i]   = abReplyData;
        }

        byte[]  abAllReplyData = new byte[numBytesAvailable];
        abAllReplyData.Initialize();

        int     numBytesFilled = 0;

        for (int j = 0; j < numReads; ++j)
        {
          byte[]  abReplyData = aabReplyDatas[j] as byte[];
          abReplyData.CopyTo(abAllReplyData, numBytesFilled);
          numBytesFilled += abReplyData.Length;
        }

        // distribute/fill the data values from the structures to the returning container structure
        DistributeCompoundMembers(startIndex, abAllReplyData, numMembers, pReplyValues);
      }

    /// <summary>
    /// Makes two passes over numMembers contiguous OFC_DeviceValue structures: the first sums
    /// DataLength to size the buffer, and the second copies each extracted value at a running
    /// offset. The result is sent as one WriteIndex. For example, lengths 4, 1 and 2 give 7 bytes
    /// with members at offsets 0, 4 and 5. A numMembers of zero or less sends an empty array.
    /// </summary>
    public unsafe void  WriteCompoundIndex(UInt32 index, OFC_DeviceValue *pRequestValues, int numMembers)
      {
        UInt32                   membersToCopy;
        UInt32                   membersToSize;
        OFC_DeviceValue          *pValues;
        byte[]                   abData;
        OFC_DeviceValue          *pMmbrValues = pRequestValues;
        Int32                    nBytes       = 0;

        // The guard is needed because the do-while runs its body once before testing, and the
        // unsigned counter would wrap below zero.
        if (numMembers > 0)
        {
          membersToSize = (UInt32)numMembers;
          do
          {
            nBytes += pMmbrValues->DataLength;
            // Stepping by sizeof(OFC_DeviceValue) requires pRequestValues to point at a contiguous
            // array of at least numMembers structures.
            pMmbrValues = (OFC_DeviceValue *)((byte *)pMmbrValues + sizeof(OFC_DeviceValue));
          } while (--membersToSize > 0);
        }

        abData = new byte[nBytes];
        abData.Initialize();

        Int32    nBytePos     = 0;
        if (numMembers > 0)
        {
          pValues = pRequestValues;
          membersToCopy = (UInt32)numMembers;
          do
          {
						// Extract data From the OFC_DeviceValue
            byte[]   abComplex = Extract_OFC_DeviceValue(pValues);

						// Calculate how many bytes we have to move from the extracted data to the array with the data for all indexes.
            Int32    lengthOfComplex = abComplex.Length;

						// Copy the data from the extracted array to the array with the data for all indexes
						// Extracted array is always coherent.
            Array.Copy(
              abComplex, 0,							// Copy All the Extracted array
              abData,
              nBytePos,											// Offset of the data has already been copied.
              lengthOfComplex);							// This is also the size of the Extracted array

						// Calculate to which offset we need to Copy the data next time
            nBytePos += lengthOfComplex;

						// Move to the next OFC_DeviceValue
            pValues = (OFC_DeviceValue *)((byte *)pValues + sizeof(OFC_DeviceValue));
          } while (--membersToCopy > 0);
        }

        WriteIndex(index, abData);
      }


    #endregion // implementation public member


    #region implementation methods

    /// <summary>
    /// Under the lock, the idle event is reset together with the insert, so WaitForIdle cannot see
    /// idle while this transaction is pending. Each caller passes a new status object, so Add never
    /// meets a duplicate key here.
    /// </summary>
    private void AddTransaction(CSDKAsyncStatus transactionStatus)
      {
        Monitor.Enter(_htActiveTransactions.SyncRoot);
        try
        {
          CAssertion.Assert(_bCommunicationAllowed, "CFFCommunication::AddTransaction called, but commutication doesn't allowed.");

          _CommunicationIdleEvent.Reset();
          _htActiveTransactions.Add(transactionStatus, null);
        }
        finally
        {
          Monitor.Exit(_htActiveTransactions.SyncRoot);
        }
      }

    /// <summary>
    /// Only the removal of the last entry sets the idle event, which releases WaitForIdle callers.
    /// </summary>
    private void RemoveTransaction(CSDKAsyncStatus transactionStatus)
      {
        Monitor.Enter(_htActiveTransactions.SyncRoot);
        try
        {
          _htActiveTransactions.Remove(transactionStatus);

          if (_htActiveTransactions.Count == 0)
          {
            _CommunicationIdleEvent.Set();
          }
        }
        finally
        {
          Monitor.Exit(_htActiveTransactions.SyncRoot);
        }
      }

    /// <summary>
    /// Reverses the bit order by moving bit i to bit 7 - i. For example, 0x01 becomes 0x80, and
    /// 0x06 (00000110) becomes 0x60 (01100000).
    /// </summary>
    private Byte SwapBits(Byte value)
      {
        Byte     swapped = 0;

        for (int i = 0; i < 8; ++i)
        {
          if ((Byte)((1 << i) & value) != 0)
          {
            swapped |= (Byte)(0x80 >> i);
          }
        }

        return swapped;
      }

		#endregion // implementation methods

		/// <summary>
		/// Holds an enInitProgress value as an int and is compared numerically: the read cache is
		/// active only for 1 to 3 (INIT1 to INIT3). UNKNOWN_STATE (5) lies above AFTER_INIT, so it
		/// also leaves the cache off.
		/// </summary>
		private int _iInitProgress;
		public enum enInitProgress
        {
               UNKNOWN_STATE = 5,
               AFTER_INIT    = 4,
               INIT3          = 3,
               INIT2          = 2,
               INIT1          = 1,
               BEFORE_INIT   = 0
        };
		/// <summary>
		/// The setter does no validation; any int is stored and simply compared against the enum
		/// bounds.
		/// </summary>
		public int iInitProgress
		{
			get
			{
				return _iInitProgress;
			}
			set
			{
				_iInitProgress = value;
			}
		}

        private Hashtable _htReadItemsCache;
        private Hashtable _synReadItemsCache;
        private bool bReadCacheEnabled;

        /// <summary>
        /// Puts the index in the high 32 bits and the subindex in the low 32 bits and returns the
        /// result as a boxed ulong, which the Hashtable compares by value. For example, msb 5 and
        /// lsb 2 give 5 × 4294967296 + 2 = 21474836482. No overflow is possible, since both parts
        /// fit in 32 bits.
        /// </summary>
        private object Get64bitKey(UInt32 msb, UInt32 lsb)
        {
		    ulong key = msb;
		    key *= 0x100000000;
		    key += lsb;
		    return key;
        }

    #endregion // implementation ----------------------------------------- CFFCommunication ----
  }
}
