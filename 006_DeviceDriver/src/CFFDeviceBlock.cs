using System;
using System.Runtime.InteropServices;
using System.Threading;
using Thread = DDServices.Thread;
using System.Windows;

using ICSharpCode.SharpZipLib.Zip;
using SDKFFPROTOCOLLib;
using SDKTYPELIBLib;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Logging;
using DeviceDriverAccess;

namespace DeviceDriver
{
  /// <summary>
  /// Functionblock-level implementation of device driver
  /// </summary>
  public partial class CFFDeviceBlock
  {
    #region Constructors

    /// <summary>
    /// Constructs an instance of this object.
    /// </summary>
    /// <param name="instanceNumber">Instance number of the block</param>
    /// <param name="blockInfo">Block Information</param>
    public unsafe CFFDeviceBlock(CDeviceDriver deviceDriver,
      CFFDeviceBlockInfo blockInfo,
      int instanceNumber)
    {
      DbC.RequireParameterNotNull(this, deviceDriver);
      DbC.RequireParameterNotNull(this, blockInfo);

      _DeviceDriver = deviceDriver;
      _BlockInfo = blockInfo;
      _InstanceNumber = instanceNumber;
      // The block's TLO name is fixed at construction from the block info and instance number.
      _TLOName = deviceDriver.SymbolicNames.CreateTLOName(blockInfo, instanceNumber);
      // Both handles start at -1 and both VM pointers at null, so IsInitialized is false for both
      // sides until they are assigned.
      _BlockHandleOnline = _InvalidBlockHandle;
      _BlockHandleOffline = _InvalidBlockHandle;
      _VMBlockOnline = (VMBlock*)IntPtr.Zero;
      _VMBlockOffline = (VMBlock*)IntPtr.Zero;
      _InterpreterDeviceImageOnline = (InterpreterDeviceImage*)IntPtr.Zero;
      _InterpreterDeviceImageOffline = (InterpreterDeviceImage*)IntPtr.Zero;
      _BlockRootMenuTLOId = 0;
      _InitialVariablesRead = false;
      _InitialVariablesReadResponsePending = false;
      _ReadWriteQueueEmpty = false;
      _MethodAbortionActive = false;
      _LastCommunicationException = null;
      _LastResponseCode = 0;
      _LastResponseCodeString = null;
      _LastCommResult = (FFErrorState*)IntPtr.Zero;
      // TLO creation is pending from construction until OnTLOsCreated is called.
      _CreateTLOsPending = true;
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// A side counts as initialized once its VMBlock pointer is set; an unknown side is never
    /// initialized.
    /// </summary>
    public unsafe bool IsInitialized(Types.eOnOfflineIdx enOnOffline)
    {
      return (GetVMBlock(enOnOffline) != (VMBlock*)IntPtr.Zero.ToPointer());
    }

    public int GetInstanceNumber()
    {
      return _InstanceNumber;
    }

    public CFFDeviceBlockInfo GetBlockInfo()
    {
      return _BlockInfo;
    }


    public string GetBlockTag()
    {
      return _BlockInfo.Tag;
    }

    public uint GetBlockStartIndex()
    {
      return _BlockInfo.StartIndex;
    }

    public uint GetBlockDDItemId()
    {
      return _BlockInfo.DDItemId;
    }

    public CFFDeviceBlock GetBlockByHandle(int blockHandle)
    {
      return _DeviceDriver.GetBlockByHandle(blockHandle);
    }
    public unsafe VMBlock* GetVMBlock(Types.eOnOfflineIdx enOnOffline)
    {
      VMBlock* vmBlock = (VMBlock*)IntPtr.Zero.ToPointer();

      switch (enOnOffline)
      {
        case Types.eOnOfflineIdx.OFFLINE:
          vmBlock = _VMBlockOffline;
          break;
        case Types.eOnOfflineIdx.ONLINE:
          vmBlock = _VMBlockOnline;
          break;
        default:
          break;
      }

      return vmBlock;
    }


    /// <summary>
    /// Returns -1 for an unknown side or one without a handle.
    /// </summary>
    public int GetBlockHandle(Types.eOnOfflineIdx enOnOffline)
    {
      int blockHandle = _InvalidBlockHandle;

      switch (enOnOffline)
      {
        case Types.eOnOfflineIdx.OFFLINE:
          blockHandle = _BlockHandleOffline;
          break;
        case Types.eOnOfflineIdx.ONLINE:
          blockHandle = _BlockHandleOnline;
          break;
        default:
          break;
      }

      return blockHandle;
    }
    /// <summary>
    /// Gets the name of this instance's Root TLO.  It will always return the Root Menu defined
    /// for Online.  If no Online exists, the Root Menu for Offline is returned.
    /// </summary>
    public unsafe string GetBlockRootMenuName()
    {
      // Online takes precedence; offline is used only if there is no online block or its name
      // could not be created.
      string tloName = null;
      if (_VMBlockOnline != (VMBlock*)IntPtr.Zero)
      {
        int id = _VMBlockOnline->RootMenuId;
        tloName = _DeviceDriver.SymbolicNames.CreateTLOName(this, id);
      }
      if (null == tloName)
      {
        if (_VMBlockOffline != (VMBlock*)IntPtr.Zero)
        {
          int id = _VMBlockOffline->RootMenuId;
          tloName = _DeviceDriver.SymbolicNames.CreateTLOName(this, id);
        }
      }
      return tloName;
    }
    /// <summary>
    /// Resolves the specified variablename within this devicedriver block
    /// </summary>
    public unsafe VMVar* GetVariableByDDSName(sbyte* itemName, Types.eOnOfflineIdx enOnOffline)
    {
      VMBlock* pBlock = GetVMBlock(enOnOffline);
      // DbC.Fail reports the uninitialized side; if it returns, the dereference below is on a null
      // block.
      if (null == pBlock)
      {
        DbC.Fail(this, string.Format("CFFDeviceBlock::GetVariableByDDSName: The {0} part of block isn't initialized.", enOnOffline));
      }

      return pBlock->variables->GetByDDSName(itemName);
    }

    /// <summary>
    /// Gets the menu with the specified DDS name
    /// </summary>
    public unsafe VMMenu* GetMenuByDDSName(sbyte* itemName, Types.eOnOfflineIdx enOnOffline)
    {
      VMBlock* pBlock = GetVMBlock(enOnOffline);
      if (null == pBlock)
      {
        DbC.Fail(this, string.Format("CFFDeviceBlock::GetMenuByDDSName: The {0} part of block isn't initialized.", enOnOffline));
      }

      return pBlock->menus->GetByDDSName(itemName);

    }

    /// <summary>
    /// Gets the method with the specified name
    /// </summary>
    public unsafe VMMethod* GetMethodByDDSName(sbyte* itemName, Types.eOnOfflineIdx enOnOffline)
    {
      VMBlock* pBlock = GetVMBlock(enOnOffline);
      if (null == pBlock)
      {
        DbC.Fail(this, string.Format("CFFDeviceBlock::GetMethodByDDSName: The {0} part of block isn't initialized.", enOnOffline));
      }

      return pBlock->methods->GetByDDSName(itemName);

    }

    /// <summary>
    /// Resolves the specified P_REF into a DD item ID and a Subindex
    /// </summary>
    /// <param name="ref">A P_REF</param>
    /// <param name="result">The DD item ID</param>
    /// <param name="arrayindex">The Subindex</param>
    /// <returns>True if successful, false if not</returns>
    public unsafe bool ResolveReference(P_REF* @ref, uint* result, int* arrayindex)
    {
      bool ok = false;
      // Only integer-valued references can be resolved; any other kind leaves the outputs
      // untouched and returns false.
      if ((@ref->flags & P_Flags.INTVAL) != 0)
      {
        *result = (uint)@ref->val.Int;
        *arrayindex = @ref->subindex;
        ok = true;
      }

      return ok;
    }

    /// <summary>
    /// No initialization check here: the requested side's VMBlock must already be set, or this
    /// dereferences null. An unknown side returns null.
    /// </summary>
    public unsafe VMVar* ResolveVariable(Types.eOnOfflineIdx enOnOffline, uint id, int subindex)
    {
      VMVar* pVarValue = (VMVar*)IntPtr.Zero.ToPointer();

      switch (enOnOffline)
      {
        case Types.eOnOfflineIdx.OFFLINE:
          pVarValue = _VMBlockOffline->variables->Get(id, subindex);
          break;
        case Types.eOnOfflineIdx.ONLINE:
          pVarValue = _VMBlockOnline->variables->Get(id, subindex);
          break;
        default:
          break;
      }

      return pVarValue;
    }

    public unsafe VMMenu* ResolveMenu(Types.eOnOfflineIdx enOnOffline, uint id)
    {
      VMMenu* pMenu = (VMMenu*)IntPtr.Zero.ToPointer();

      switch (enOnOffline)
      {
        case Types.eOnOfflineIdx.OFFLINE:
          pMenu = _VMBlockOffline->menus->Get(id);
          break;
        case Types.eOnOfflineIdx.ONLINE:
          pMenu = _VMBlockOnline->menus->Get(id);
          break;
        default:
          break;
      }

      return pMenu;
    }

    /// <summary>
    /// This method will create a TLO of the specified type and add it to the TloDataset.
    /// If that TLO already exists, only the name of the device block var will be added
    /// as a new name to the existing TLO in the Dataset.
    /// </summary>
    public unsafe CTLODataItemOFC AddTLODataItemOFC(VMBlockItem* pVMBlockItem,
      Types.eOnOfflineIdx enOnOffline)
    {
      CTLODataItemOFC pTLODataItem;

      // This is the native TLO name. 
      // It's usually
      // "FF_BlockTag.ItemHandleNumber"
      // e.g. "PIC_101.00455444"
      string tloName = _DeviceDriver.SymbolicNames.CreateTLOName(this,
        pVMBlockItem);

      // A given device has the chance to define one or more text-based
      // symbolic names to be aliases for a native TLO name. Via
      // DDSName and WAO_DDS_Alias attributes. We'll register these
      // aliases if they exist. 
      sbyte* pDDSAlias = pVMBlockItem->GetAlias();
      string additionalTloName = null;

      // Check to see if this TLO already exists by using the
      // Native TLO Name.
      short nTLOId = _DeviceDriver.GetTLOId(tloName);
      // A TLO id of 0 means the name is not registered.
      if (0 == nTLOId)
      {
        // Failed to locate the TLO by the Native TLO Name, let's
        // try again using the Alias TLO Name (the DDSName if available)
        if (null != pDDSAlias)
        {
          additionalTloName = new string(pDDSAlias);
          nTLOId = _DeviceDriver.GetTLOId(additionalTloName);
          if (0 != nTLOId)
          {
            // If we are successful (i.e. the alias name was found)
            // then the native name is registered as additional name
            // of the existing TLO.
            additionalTloName = tloName;
          }
        }
      }

      // If the TLO Id wasn't retrieved by either native name or alias,
      // then create a new TLO.
      if (0 == nTLOId)
      {
        // This is where we create a new TLO Item
        pTLODataItem = new CTLODataItemOFC(_DeviceDriver, tloName);
        _DeviceDriver.AddTLODataItem(pTLODataItem);
      }
      else
      {
        // Yields null if the existing TLO is not a CTLODataItemOFC, and the Initialize call below
        // would then throw.
        pTLODataItem = _DeviceDriver.GetTLODataItem(nTLOId) as CTLODataItemOFC;
      }

      // The Infrastructure assembly now has the ability to add a TLO and
      // name it with both its native name and its alias name, if one exists.
      if (null != additionalTloName)
      {
        _DeviceDriver.GetTLODataset().AddDataItemAlias(pTLODataItem, additionalTloName);
      }
      // Initialize the TLO
      if (pTLODataItem.Initialize(this,
        pVMBlockItem,
        enOnOffline) == false)
      {
        pTLODataItem = null;
      }
      else
      {
        // StRev parameters of the online side are registered with the dynamic-update observer so
        // changes to them can be tracked (it reads the online block).
        if (enOnOffline == Types.eOnOfflineIdx.ONLINE && pTLODataItem.IsStRevParameter())
        {
          _DeviceDriver.GetDynamicUpdates().UpdateStRevObserverInfo(pTLODataItem);
        }
      }

      return pTLODataItem;
    }

    /// <summary>
    /// The requested side must be initialized; each enhancement collection is optional and skipped
    /// when null. File members are made persistent only after all item TLOs exist.
    /// </summary>
    public unsafe void CreateEnhancementTLOs(Types.eOnOfflineIdx enOnOffline)
    {
      VMBlock* vmBlock = GetVMBlock(enOnOffline);

      #region Create Axis TLOs

      // The null check on the collection precedes the count read in the loop condition, so a
      // missing collection yields zero iterations.
      for (int i = 0; null != vmBlock->axis && i < vmBlock->axis->Count.ToInt32(); ++i)
      {
        VMAxis* pAxis = (VMAxis*)vmBlock->axis->Items[i].ToPointer();
        DbC.Assert(this, null != pAxis, string.Format("CreateEnhancementTLOs: Unable to locate Axis: Index={0}", i));

        AddTLODataItemOFC((VMBlockItem*)pAxis, enOnOffline);
      }
      #endregion

      #region Create Source TLOs

      for (int i = 0; null != vmBlock->sources && i < vmBlock->sources->Count.ToInt32(); ++i)
      {
        VMSource* pSource = (VMSource*)vmBlock->sources->Items[i].ToPointer();
        DbC.Assert(this, null != pSource, string.Format("CreateEnhancementTLOs: Unable to locate Source: Index={0}", i));

        AddTLODataItemOFC((VMBlockItem*)pSource, enOnOffline);
      }
      #endregion

      #region Create WaveForm TLOs

      for (int i = 0; null != vmBlock->waveForm && i < vmBlock->waveForm->Count.ToInt32(); ++i)
      {
        VMWaveForm* pWaveForm = (VMWaveForm*)vmBlock->waveForm->Items[i].ToPointer();
        DbC.Assert(this, null != pWaveForm, string.Format("CreateEnhancementTLOs: Unable to locate WaveForm: Index={0}", i));

        AddTLODataItemOFC((VMBlockItem*)pWaveForm, enOnOffline);
      }
      #endregion

      #region Create Chart TLOs

      for (int i = 0; null != vmBlock->charts && i < vmBlock->charts->Count.ToInt32(); ++i)
      {
        VMChart* pChart = (VMChart*)vmBlock->charts->Items[i].ToPointer();
        DbC.Assert(this, null != pChart, string.Format("CreateEnhancementTLOs: Unable to locate Chart: Index={0}", i));

        AddTLODataItemOFC((VMBlockItem*)pChart, enOnOffline);
      }
      #endregion

      #region Create Graph TLOs

      for (int i = 0; null != vmBlock->graphs && i < vmBlock->graphs->Count.ToInt32(); ++i)
      {
        VMGraph* pGraph = (VMGraph*)vmBlock->graphs->Items[i].ToPointer();
        DbC.Assert(this, null != pGraph, string.Format("CreateEnhancementTLOs: Unable to locate Graph: Index={0}", i));

        AddTLODataItemOFC((VMBlockItem*)pGraph, enOnOffline);
      }
      #endregion

      #region Create Grid TLOs

      for (int i = 0; null != vmBlock->grids && i < vmBlock->grids->Count.ToInt32(); ++i)
      {
        VMGrid* pGrid = (VMGrid*)vmBlock->grids->Items[i].ToPointer();
        DbC.Assert(this, null != pGrid, string.Format("CreateEnhancementTLOs: Unable to locate Grid: Index={0}", i));

        AddTLODataItemOFC((VMBlockItem*)pGrid, enOnOffline);
      }
      #endregion

      #region Create Image TLOs

      for (int i = 0; null != vmBlock->images && i < vmBlock->images->Count.ToInt32(); ++i)
      {
        VMImage* pImage = (VMImage*)vmBlock->images->Items[i].ToPointer();
        DbC.Assert(this, null != pImage, string.Format("CreateEnhancementTLOs: Unable to locate Image: Index={0}", i));

        AddTLODataItemOFC((VMBlockItem*)pImage, enOnOffline);
      }
      #endregion

      MakeFileMembersPersistent(vmBlock);
    }

    /// <summary>
    /// This method create a new TLO for the masked bit enum item.
    /// If TLO already exists, then it is reused.
    /// </summary>
    /// <param name="originalDataItem">Non-NULL reference to original data item according
    /// which new TLO is to be created</param>
    /// <param name="enOnOffline">Online or Offline type of TLO</param>
    /// <param name="bitMask">Bit mask</param>
    public CTLODataItemProxy CreateProxyTLOForMaskedBitEnum(CTLODataItemOFC originalDataItem,
      Types.eOnOfflineIdx enOnOffline,
      uint bitMask)
    {
      // The proxy name is derived from the original item's TLO name, so the original must belong
      // to this block.
      DbC.Assert(this, originalDataItem.GetFFDeviceBlock() == this, "CFFDeviceBlock::CreateProxyTLOForMaskedBitEnum(): Variable belongs to wrong block");

      CTLODataItemProxy pTLODataItem = null;

      // This is the native TLO name. 
      // It's usually
      // "FF_BlockTag.ItemHandleNumber[BitMask"
      // e.g. "PIC_101.00455444[0x40]"
      string tloName = string.Format("{0}[{1}]", originalDataItem.getTLOName(), bitMask);

      // Returns null both when the name is unknown and when it names a non-proxy item; in either
      // case a new proxy is created.
      pTLODataItem = _DeviceDriver.GetTLODataItem(tloName) as CTLODataItemProxy;
      if (null == pTLODataItem)
      {
        Log.Info(this, "Creating proxy TLO for masked bit enum: " + tloName);
        pTLODataItem = new CTLODataItemProxy(originalDataItem, tloName);
        _DeviceDriver.AddTLODataItem(pTLODataItem);
      }
      else
      {
        Log.Info(this, "Reusing proxy TLO for masked bit enum: " + tloName);
      }

      // Set bit reference
      pTLODataItem.SetSingleBitReference(enOnOffline, bitMask, _DeviceDriver.GetTLOAttributeFactoryOFC().ShowTLONames);

      return pTLODataItem;
    }

    /// <summary>
    /// This method will create a TLO for a given method.
    /// </summary>
    public unsafe CTLODataItemOFC AddMethodTLO(sbyte* methodName, Types.eOnOfflineIdx enOnOffline)
    {
      DbC.Assert(this, (IntPtr.Zero != (IntPtr) methodName), "'methodName' argument is null reference");

      // The requested side must be initialized; the block pointer is not checked here.
      VMMethod* pMethod = GetVMBlock(enOnOffline)->methods->GetByDDSName(methodName);

      DbC.Assert(this, null != pMethod, string.Format("AddMethodTLO: Unable to locate Method: {0}", new string(methodName)));

      return AddTLODataItemOFC((VMBlockItem*)pMethod, enOnOffline);
    }

    /// <summary>
    /// This method will create a TLO for a given menu.
    /// </summary>
    public unsafe CTLODataItemOFC AddMenuTLO(sbyte* menuName, Types.eOnOfflineIdx enOnOffline)
    {
      DbC.Assert(this, (IntPtr.Zero != (IntPtr)menuName), "'menuName' argument is null reference");

      VMMenu* pMenu = GetVMBlock(enOnOffline)->menus->GetByDDSName(menuName);

      DbC.Assert(this, null != pMenu, string.Format("AddMenuTLO: Unable to locate Menu: {0}", new string(menuName)));

      return AddTLODataItemOFC((VMBlockItem*)pMenu, enOnOffline);
    }

    /// <summary>
    /// The initial read is issued only once per block until ResetInitialVariablesRead; later calls
    /// just mark the response pending and flush callbacks, so completion still arrives through
    /// OnReadWriteQueueEmptyResponse.
    /// </summary>
    public unsafe void PostReadInitialVariablesRequest()
    {
      try
      {
        if (!_InitialVariablesRead)
        {
          // Initial reads and thread control go through the online image only, so these calls
          // require the online side to be set.
          _InterpreterDeviceImageOnline->Pool->ReadInitialVariables();
        }
        _InitialVariablesReadResponsePending = true;
        _InterpreterDeviceImageOnline->Pool->IssueCallbackEvents();
      }
      catch (Exception e)
      {
        // On failure the pending flag is cleared so a later queue-empty response does not report
        // an initial read that never started.
        _InitialVariablesReadResponsePending = false;
        Log.Error(this, "Failed to post ReadInitialVariablesRequest.", e);
      }
    }

    public void OnReadInitialVariablesResponse()
    {
      _InitialVariablesRead = true;
      _DeviceDriver.OnBlockReadInitialVariablesComplete(this);
    }

    public bool AreInitialVariablesRead
    {
      get
      {
        return _InitialVariablesRead;
      }
    }

    public void ResetInitialVariablesRead()
    {
      _InitialVariablesRead = false;
    }

    public unsafe void PostReadWriteQueueEmptyRequest()
    {
      try
      {
        // Cleared before issuing callbacks so the flag turns true only from a queue-empty response
        // that follows this request.
        _ReadWriteQueueEmpty = false;
        _InterpreterDeviceImageOnline->Pool->IssueCallbackEvents();
      }
      catch (Exception e)
      {
        Log.Error(this, "Failed to post ReadWriteQueueEmptyRequest.", e);
      }
    }

    public void OnReadWriteQueueEmptyResponse()
    {
      // A pending initial read completes only when the read/write queue drains, so the
      // initial-read completion is reported before the queue-empty notification.
      if (_InitialVariablesReadResponsePending)
      {
        _InitialVariablesReadResponsePending = false;
        OnReadInitialVariablesResponse();
      }
      _ReadWriteQueueEmpty = true;
      _DeviceDriver.OnBlockReadWriteQueueEmpty(this);
    }

    public bool IsReadWriteQueueEmpty
    {
      get { return _ReadWriteQueueEmpty; }
    }

    public void SetMethodAbortionActive(bool active)
    {
      _MethodAbortionActive = active;
    }

    public bool IsMethodAbortionActive()
    {
      return _MethodAbortionActive;
    }

    public CFFCommunicationException GetLastCommException()
    {
      return _LastCommunicationException;
    }

    public uint GetLastResponseCode()
    {
      return _LastResponseCode;
    }

    public string GetLastResponseCodeString()
    {
      return _LastResponseCodeString;
    }

    /// <summary>
    /// Rebuilds the error state from the last communication exception on every call, freeing the
    /// previous unmanaged block first. The pointer stays owned by this block and is valid only
    /// until the next call; callers must not free it. If no exception is recorded, the last result
    /// is returned unchanged, possibly a null pointer.
    /// </summary>
    public unsafe FFErrorState* getLastCommResult()
    {
      if (null != _LastCommunicationException)
      {
        if (_LastCommResult != null)
        {
          Marshal.FreeHGlobal((IntPtr)_LastCommResult);
        }
        // The block is reset before filling, so when the exception carries no FMS error the caller
        // gets a reset state rather than stale values.
        _LastCommResult = (FFErrorState*)Marshal.AllocHGlobal(sizeof(FFErrorState)).ToPointer();
        _LastCommResult->Reset();
        ISDKFFFmsServiceError fmsError = _LastCommunicationException.GetFmsError();
        if (null != fmsError)
        {
          _LastCommResult->set((uint)fmsError.ErrorClass,
            (uint)fmsError.ErrorCode,
            (uint)fmsError.ErrorAdditionalCode,
            new CStringWrapper(fmsError.ErrorAdditionalDesc).c_str());
        }
      }
      return _LastCommResult;
    }

    public bool IsCreateTLOsPending
    {
      get { return _CreateTLOsPending; }
    }

    public void OnTLOsCreated()
    {
      _CreateTLOsPending = false;
    }

    #endregion

    #region Public Properties
    public string TLOName
    {
      get
      {
        return _TLOName;
      }
    }
    #endregion

    #region Public Methods for Method Execution
    /// <summary>
    /// The returned thread pointer must be passed back to StopProcessingThreadDuringMethodExecution
    /// to end the thread.
    /// </summary>
    public unsafe Thread* StartProcessingThreadDuringMethodExecution()
    {
      return _InterpreterDeviceImageOnline->Pool->StartProcessingThreadDuringMethodExecution();
    }

    public unsafe void StopProcessingThreadDuringMethodExecution(Thread* threadToStop)
    {
      _InterpreterDeviceImageOnline->Pool->StopProcessingThreadDuringMethodExecution(threadToStop);
    }

    #endregion

    #region Private Members

    // Backward reference to containing CDeviceDriver object
    private CDeviceDriver _DeviceDriver;

    // Device block information
    private CFFDeviceBlockInfo _BlockInfo;

    // Instance number of this block
    private int _InstanceNumber;

    // The Block Handles (online and offline)
    private int _BlockHandleOnline;
    private int _BlockHandleOffline;

    // The VMBlock (Instantiated device image)
    private unsafe VMBlock* _VMBlockOnline;
    private unsafe VMBlock* _VMBlockOffline;

    // The InterpreterDeviceImage (multi-purpose struct to perform
    // many of the tasks in this wrapper)
    private unsafe InterpreterDeviceImage* _InterpreterDeviceImageOnline;
    private unsafe InterpreterDeviceImage* _InterpreterDeviceImageOffline;

    // The name of the TLO that represents this block instance
    private string _TLOName;

    // temporary storage
    private short _BlockRootMenuTLOId;

    private bool _MethodAbortionActive;

    // ReadInitialVariables Support
    private bool _InitialVariablesRead;
    private bool _InitialVariablesReadResponsePending;
    private bool _ReadWriteQueueEmpty;

    // CreateTLOs Support
    private bool _CreateTLOsPending;

    // Communication status for the last com operation.
    // Always update these when returning a CommError.
    // This assumes the device driver will always be asked for the 
    // last CommError after an operation returns False.  If this assumption
    // is not valid, then these instance data need to be instance data of 
    // CCommDDDataItemOFC so they will properly reflect the status of the last
    // communication error even if other databases were requested.
    private CFFCommunicationException _LastCommunicationException;
    private uint _LastResponseCode;
    private string _LastResponseCodeString;
    private unsafe FFErrorState* _LastCommResult;

    /// <summary>
    /// Marks a block handle not yet assigned.
    /// </summary>
    private static int _InvalidBlockHandle = -1;
    #endregion
  }
}
