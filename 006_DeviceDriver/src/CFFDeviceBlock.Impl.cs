/*
 * Opens one side (online or offline) of a device block in the DD services, builds its TLOs, and
 * serves the DD services' parameter reads and writes over the FF communication. Open stores a
 * block handle, VMBlock and device image for its side; CreateTLOs reads that side's VMBlock
 * through GetVMBlock, and ExecuteMethod asserts that the online image is present. Every parameter
 * access goes through Communicate, which records the outcome for the last-communication-result
 * fields and turns a CFFCommunicationException into false. The block's items are found by scanning
 * the driver's whole TLO dataset, and both the static refresh and the FILE member marking rely on
 * that scan.
 */
using System;
using System.Collections;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Logging;

namespace DeviceDriver
{
  public partial class CFFDeviceBlock
  {
    /// <summary>DDS item type of FILE items.</summary>
    private const int _ciItemTypeFile = 20;

    #region Opening

    /// <summary>
    /// Opens one side of the block in the DD services: the block handle, its VMBlock and its
    /// device image.
    /// </summary>
    public unsafe void Open(Types.eOnOfflineIdx enOnOffline)
    {
      OFC_DDSWrapper* wrapper = _DeviceDriver.GetOFCInterpreter();
      int blockHandle = _InvalidBlockHandle;
      int status = 0;
      // The station address is created through the callback dispatcher for this driver, block and
      // side, and is handed to the open call.
      ushort stationAddress = CCallbackDispatcher.getInstance().createStationAddress(_DeviceDriver, this, enOnOffline);
      // The tag falls back to the TLO name when the block info has none; the native string wrapper
      // must be destroyed explicitly, which the finally block does even when the open call fails.
      CStringWrapper tag = new CStringWrapper(_BlockInfo.Tag ?? _TLOName);
      try
      {
        // The online argument is 1 for ONLINE and 0 for OFFLINE. On failure the DD services status
        // goes into the exception, and no field of this side has been assigned yet.
        if (!Module.DDSWrapperOpenBlock(wrapper, tag.c_str(), _DeviceDriver.ManufacturerId, _DeviceDriver.DeviceTypeId,
          (ushort)_DeviceDriver.DeviceRevisionId, (byte)_DeviceDriver.DDRevisionId, 0, stationAddress,
          (ushort)(enOnOffline == Types.eOnOfflineIdx.ONLINE ? 1 : 0), &blockHandle, &status, 0))
        {
          throw new InvalidOperationException(string.Format("The DD services cannot open block '{0}' (status {1}).", _TLOName, status));
        }
      }
      finally
      {
        tag.__dtor();
      }
      VMBlock* vmBlock = Module.DDSWrapperGetBlock(wrapper, blockHandle);
      // The device image is allocated as native memory and then constructed in place; the
      // constructor's return value replaces the raw pointer.
      InterpreterDeviceImage* image = (InterpreterDeviceImage*)Module.@new((uint)sizeof(InterpreterDeviceImage));
      image = Module.ConstructDeviceImage(image, blockHandle, 0, enOnOffline == Types.eOnOfflineIdx.ONLINE, null);
      // Each side keeps its own handle, VMBlock and image, so opening one side leaves the other
      // side's fields untouched.
      if (enOnOffline == Types.eOnOfflineIdx.ONLINE)
      {
        _BlockHandleOnline = blockHandle;
        _VMBlockOnline = vmBlock;
        _InterpreterDeviceImageOnline = image;
      }
      else
      {
        _BlockHandleOffline = blockHandle;
        _VMBlockOffline = vmBlock;
        _InterpreterDeviceImageOffline = image;
      }
    }

    /// <summary>Creates the TLOs of one side: the block's root menu and its enhancement items.</summary>
    public unsafe void CreateTLOs(Types.eOnOfflineIdx enOnOffline)
    {
      VMBlock* vmBlock = GetVMBlock(enOnOffline);
      // Without a root menu no root TLO is created and _BlockRootMenuTLOId keeps its previous
      // value, but the enhancement TLOs are still created.
      VMMenu* rootMenu = ResolveMenu(enOnOffline, (uint)vmBlock->RootMenuId);
      if (rootMenu != null)
      {
        CTLODataItemOFC rootItem = AddTLODataItemOFC((VMBlockItem*)rootMenu, enOnOffline);
        if (rootItem != null)
        {
          _BlockRootMenuTLOId = rootItem.getTLOId();
        }
      }
      CreateEnhancementTLOs(enOnOffline);
      // OnTLOsCreated runs only after both the root menu and the enhancement TLOs exist.
      OnTLOsCreated();
    }

    /// <summary>
    /// Creates the TLO of a device-level menu of this block, optionally listing it in the
    /// driver's root menu.
    /// </summary>
    public unsafe void LoadDeviceLevelMenu(string menuName, Types.eOnOfflineIdx enOnOffline, bool addToRootMenu)
    {
      CStringWrapper name = new CStringWrapper(menuName);
      try
      {
        // A menu name that the block doesn't define is only logged; no TLO is created and nothing
        // is thrown.
        if (GetVMBlock(enOnOffline)->menus->GetByDDSName(name.c_str()) == null)
        {
          Log.Info(this, string.Format("Device level menu '{0}' isn't defined in block {1}.", menuName, _TLOName));
          return;
        }
        CTLODataItemOFC menuItem = AddMenuTLO(name.c_str(), enOnOffline);
        if (menuItem != null && addToRootMenu)
        {
          _DeviceDriver.AddToRootMenu(menuItem);
        }
      }
      finally
      {
        name.__dtor();
      }
    }

    #endregion

    #region Parameter access for the DD services

    /// <summary>
    /// Parameter offsets are relative to the block's start index; for example, StartIndex 1000 and
    /// offset 5 give OD index 1005.
    /// </summary>
    private uint ParameterIndex(uint parameterOffset)
    {
      return _BlockInfo.StartIndex + parameterOffset;
    }

    /// <summary>Records the outcome of a communication for getLastCommResult.</summary>
    private void SetLastCommunicationResult(CFFCommunicationException ex)
    {
      _LastCommunicationException = ex;
      // Success clears all three fields; a failure stores the exception, the driver's response
      // code for it and its message.
      _LastResponseCode = (ex == null) ? 0 : _DeviceDriver.GetResponseCode(ex);
      _LastResponseCodeString = (ex == null) ? null : ex.Message;
    }

    private delegate void CommunicationAction(CFFCommunication communication);

    /// <summary>
    /// A missing communication is reported exactly like a device error. Only
    /// CFFCommunicationException is caught, so any other exception propagates and leaves the last
    /// result unchanged.
    /// </summary>
    private bool Communicate(CommunicationAction action)
    {
      CFFCommunication communication = _DeviceDriver.GetFFCommunication();
      try
      {
        if (communication == null)
        {
          throw new CFFCommunicationException("No communication with the device.");
        }
        action(communication);
        SetLastCommunicationResult(null);
        return true;
      }
      catch (CFFCommunicationException ex)
      {
        SetLastCommunicationResult(ex);
        Log.Warn(this, string.Format("Communication with block {0} failed: {1}", _TLOName, ex.Message));
        return false;
      }
    }

    public unsafe bool readParameterValue(uint parameterOffset, uint subindex, OFC_DeviceValue* val)
    {
      uint index = ParameterIndex(parameterOffset);
      return Communicate(delegate(CFFCommunication communication)
      {
        // Subindex 0 reads the whole object by its index; any other value reads just that
        // subindex.
        if (subindex == 0)
          communication.ReadIndex(index, val);
        else
          communication.ReadSubIndex(index, subindex, val);
      });
    }

    public unsafe bool writeParameterValue(uint parameterOffset, uint subindex, OFC_DeviceValue* val)
    {
      uint index = ParameterIndex(parameterOffset);
      return Communicate(delegate(CFFCommunication communication)
      {
        if (subindex == 0)
          communication.WriteIndex(index, val);
        else
          communication.WriteSubIndex(index, subindex, val);
      });
    }

    /// <summary>
    /// The val pointer is expected to hold numMembers consecutive values, which the communication
    /// fills member by member.
    /// </summary>
    public unsafe bool readCompoundParameterValue(uint parameterOffset, OFC_DeviceValue* val, int numMembers)
    {
      uint index = ParameterIndex(parameterOffset);
      return Communicate(delegate(CFFCommunication communication) { communication.ReadCompoundIndex(index, val, numMembers); });
    }

    public unsafe bool writeCompoundParameterValue(uint parameterOffset, OFC_DeviceValue* val, int numMembers)
    {
      uint index = ParameterIndex(parameterOffset);
      return Communicate(delegate(CFFCommunication communication) { communication.WriteCompoundIndex(index, val, numMembers); });
    }

    /// <summary>Reads a view object (its OD index is absolute) as a compound value.</summary>
    public unsafe bool readVariableList(uint odIndex, OFC_DeviceValue* val, int numMembers)
    {
      // Unlike the parameter methods, odIndex is used as given and not offset by the block's start
      // index.
      return Communicate(delegate(CFFCommunication communication) { communication.ReadCompoundIndex(odIndex, val, numMembers); });
    }

    #endregion

    #region Items of the block

    /// <summary>The OFC items that belong to this block.</summary>
    public ArrayList GetDataItems()
    {
      // Each call walks every TLO in the driver's dataset, not just this block's, and keeps only
      // OFC items whose block is this one.
      ArrayList items = new ArrayList();
      CTLODataset dataset = _DeviceDriver.GetTLODataset();
      IEnumerator ids = dataset.GetTLOEnumerator();
      while (ids.MoveNext())
      {
        CTLODataItemOFC dataItem = dataset.GetDataItem((short)ids.Current) as CTLODataItemOFC;
        if (dataItem != null && dataItem.GetFFDeviceBlock() == this)
        {
          items.Add(dataItem);
        }
      }
      return items;
    }

    /// <summary>Re-reads every static variable of the block (after its static revision changed).</summary>
    public void RefreshAllStaticParameters()
    {
      foreach (CTLODataItemOFC dataItem in GetDataItems())
      {
        // Only static generic variables are re-read; the static revision parameter itself is
        // excluded, and each item is marked insecure before it is read again.
        if (dataItem.getTLOKind() == Types.eTLOKind.TLO_GENERIC_VARIABLE && dataItem.IsStatic() && !dataItem.IsStRevParameter())
        {
          dataItem.MakeInsecure();
          dataItem.RefreshFromDevice();
        }
      }
    }

    /// <summary>Local, read-only and dynamic state of a variable, from the DD.</summary>
    public unsafe void ComputeVariableAttributeRelations(CTLODataItemOFC dataItem, Types.eOnOfflineIdx enOnOffline)
    {
      VMVar* variable = (VMVar*)dataItem.GetVMBlockItem(enOnOffline);
      DbC.Assert(this, variable != null, "ComputeVariableAttributeRelations: no variable");
      // Each of the three flags lands in exactly one mask, so updateParamFlags always sets or
      // clears all three. For example, a local, writable, static variable gives setFlags = kLocal
      // and resetFlags = kReadOnly | 0x10000.
      int setFlags = 0;
      int resetFlags = 0;
      if (Module.VarIsLocal(variable))
        setFlags |= (int)Types.tParamFlags.kLocal;
      else
        resetFlags |= (int)Types.tParamFlags.kLocal;
      if (Module.VarIsWritable(variable))
        resetFlags |= (int)Types.tParamFlags.kReadOnly;
      else
        setFlags |= (int)Types.tParamFlags.kReadOnly;
      // 0x10000: the dynamic flag CTLODataItemOFC.IsDynamic/IsStatic read.
      if (DDS.VarIsDynamic(variable))
        setFlags |= 0x10000;
      else
        resetFlags |= 0x10000;
      dataItem.updateParamFlags(setFlags, resetFlags);
    }

    /// <summary>The variables that are members of FILE items are kept with the data set.</summary>
    private unsafe void MakeFileMembersPersistent(VMBlock* vmBlock)
    {
      foreach (CTLODataItemOFC dataItem in GetDataItems())
      {
        // FILE items are recognised on their offline block item; items without an offline block
        // item are skipped.
        VMBlockItem* item = dataItem.GetVMBlockItem(Types.eOnOfflineIdx.OFFLINE);
        if (item == null || item->ItemType != _ciItemTypeFile)
        {
          continue;
        }
        VMVar** variables = null;
        int count = 0;
        if (Module.FileGetVariables((VMFile*)item, &variables, &count))
        {
          for (int i = 0; i < count; i++)
          {
            // A FILE member variable that has no TLO in this block is skipped.
            CTLODataItemOFC member = _DeviceDriver.GetDataItemOFC(this, (VMBlockItem*)variables[i]);
            if (member != null)
            {
              member.Persistent = true;
            }
          }
        }
      }
    }

    /// <summary>Runs a method of the block in its online device image and waits for its end.</summary>
    public unsafe bool ExecuteMethod(VMMethod* method)
    {
      // The method runs only in the online device image, so the online side must have been opened
      // first.
      DbC.Assert(this, _InterpreterDeviceImageOnline != null, "ExecuteMethod: the online block isn't open");
      return Module.DeviceImageExecuteMethod(_InterpreterDeviceImageOnline, method, true);
    }

    #endregion
  }
}
