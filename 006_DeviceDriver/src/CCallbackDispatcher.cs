/*
 * Routes pointer-based callbacks to the CDeviceDriver and CFFDeviceBlock that own them, keeping
 * three registries: block handles in _htBlockHandles, station addresses in _alStationAddresses and
 * connection keys in _htConnectionKeys. Each registry is locked with Monitor on the collection
 * itself. Every callback follows the same path: a getBlockBy... helper copies the matching
 * SCallbackDispatcherEntry into a local, the entry's OnOffline mode decides whether the device is
 * touched, and the call is forwarded to the block, the driver or the driver's method UI provider.
 * When the lookup fails, the callback returns a neutral value (false, 0, -1 or null) or does
 * nothing.
 */
using System;
using System.Threading;
using System.Collections;
using SDKTYPELIBLib;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Logging;
using CoDIA;

namespace DeviceDriver
{
	public partial class CCallbackDispatcher
	{
		/// <summary>
		/// Singleton slot filled lazily by getInstance; it stays null until the first call.
		/// </summary>
		private static CCallbackDispatcher _Instance = null;  


		/// <summary>
		/// Backs supportsVariableLists; as a bool field it reads false until something assigns it.
		/// </summary>
		bool  _bViewListsOn;
				 
		/// <summary>
		/// Keys are the objects returned by CFFDeviceBlock.GetBlockHandle for a given mode, and
		/// values are boxed SCallbackDispatcherEntry structs. Writes and removals lock this table.
		/// </summary>
		private Hashtable _htBlockHandles;
		/// <summary>
		/// A station address is simply an entry's position in this list, handed out by
		/// createStationAddress.
		/// </summary>
		private ArrayList _alStationAddresses;
		/// <summary>
		/// Maps an int connection key to a boxed entry; getBlockByConnectionKey reads it and
		/// closeDeviceConnection removes from it.
		/// </summary>
		private Hashtable _htConnectionKeys;

		/// <summary>
		/// Reinterprets the start of ENV_INFO as an int and uses those first four bytes as the
		/// block handle. Every method-execution and list callback taking env_info depends on this
		/// layout.
		/// </summary>
		unsafe private bool getBlockByEnvInfo(ref SCallbackDispatcherEntry entry, ENV_INFO* env_info) {
			return getBlockByHandle(ref entry, *(int*)env_info);
		}

		/// <summary>
		/// Indexes the list directly. A valid address returns true, while an address past the end
		/// makes ArrayList throw, and the finally block still releases the lock before the
		/// exception leaves.
		/// </summary>
		private bool getBlockByStationAddress(ref SCallbackDispatcherEntry entry, ushort stationAddress) {
			bool bRetVal = false;

			Monitor.Enter(_alStationAddresses);

			try {
				entry = (SCallbackDispatcherEntry)_alStationAddresses[stationAddress];
				bRetVal = true;
			}
			finally {
				Monitor.Exit(_alStationAddresses);
			}

			return bRetVal;
		}


		/// <summary>
		/// Hashtable returns null for a missing key, which this helper reports as false and leaves
		/// entry untouched. A found value is unboxed into a copy, so changing entry here does not
		/// alter the stored one.
		/// </summary>
		private bool getBlockByConnectionKey(ref SCallbackDispatcherEntry entry, int connectionKey) {
			bool bRetVal = false;

			Monitor.Enter(_htConnectionKeys);

			try {
				object found = _htConnectionKeys[connectionKey];
				if (found != null) {
					entry = (SCallbackDispatcherEntry)found;
					bRetVal = true;
				}
			}
			finally {
				Monitor.Exit(_htConnectionKeys);
			}

			return bRetVal;
		}


		/// <summary>
		/// Creates the dispatcher on the first call and returns the same instance afterwards; the
		/// check-and-assign has no lock around it.
		/// </summary>
		public static CCallbackDispatcher getInstance() {
			if (_Instance == null) {
				_Instance = new CCallbackDispatcher();
			}

			return _Instance;
		}


		/// <summary>
		/// Stores by indexer, so registering the same handle again replaces the previous entry
		/// instead of throwing as Hashtable.Add would. The struct is boxed on storage, so later
		/// edits to the local do not reach the table.
		/// </summary>
		public void registerBlock(CDeviceDriver deviceDriver, CFFDeviceBlock ffDeviceBlock, Types.eOnOfflineIdx enOnOffline)
		{
			object blockHandle = ffDeviceBlock.GetBlockHandle(enOnOffline) ;
	        SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();
			entry.deviceDriver = deviceDriver;
            entry.ffBlock = ffDeviceBlock;
            entry.OnOffline = enOnOffline;

			Monitor.Enter(_htBlockHandles);

			try {
				_htBlockHandles[blockHandle] = entry;
			}
			finally {
				Monitor.Exit(_htBlockHandles);
			}			
		}

		/// <summary>
		/// The handle is recomputed from the block and mode, so the same pair used at registration
		/// must be passed. Removing a handle that is not present does nothing.
		/// </summary>
		public void unregisterBlock(CFFDeviceBlock ffDeviceBlock, Types.eOnOfflineIdx enOnOffline) 
		{
			object blockHandle = ffDeviceBlock.GetBlockHandle(enOnOffline);
			Monitor.Enter(_htBlockHandles);

			try {
				_htBlockHandles.Remove(blockHandle);
			}
			finally {
				Monitor.Exit(_htBlockHandles);
			}
		}
		
		/// <summary>
		/// Returns the list count taken before the Add, both under one lock, so the first caller
		/// gets 0, the next 1, and so on, and two threads cannot receive the same address. The cast
		/// to ushort limits addresses to the range 0 to 65535.
		/// </summary>
		public ushort createStationAddress(CDeviceDriver deviceDriver, CFFDeviceBlock ffDeviceBlock, Types.eOnOfflineIdx enOnOffline)
		{
			ushort retVal = 0;
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();
			entry.deviceDriver = deviceDriver;
			entry.ffBlock = ffDeviceBlock;
            entry.OnOffline = enOnOffline;

			Monitor.Enter(_alStationAddresses);

			try {
				retVal = (ushort)_alStationAddresses.Count;
				_alStationAddresses.Add(entry);
			}
			finally {
				Monitor.Exit(_alStationAddresses);
			}

			return retVal;
		}


		/// <summary>
		/// Reports success without using route.
		/// </summary>
		unsafe public bool initialiseNetworkSegment(OFC_RoutingInformation* route)
		{
			return true;
		}

		/// <summary>
		/// Removal of an absent key is ignored, so this returns true whether or not the key was
		/// registered.
		/// </summary>
		public bool closeDeviceConnection(int connectionKey)
		{
			Monitor.Enter(_htConnectionKeys);

			try {
				_htConnectionKeys.Remove(connectionKey);
			}
			finally {
				Monitor.Exit(_htConnectionKeys);
			}

			return true;

		}

		/// <summary>
		/// An unknown key returns false. An offline entry returns true without reading the device
		/// or filling val; once the driver's offline initialisation is complete, such a call also
		/// raises an assertion failure and logs an error before returning true. Online entries
		/// delegate to the block.
		/// </summary>
		unsafe public bool readParameterValue(int connectionKey, sbyte* blockTag, uint parameterOffset, uint subindex, OFC_DeviceValue* val)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByConnectionKey(ref entry, connectionKey) == false) return false;

			if(entry.OnOffline == Types.eOnOfflineIdx.OFFLINE)
			{
				if(entry.deviceDriver.IsOfflineInitialisationComplete)
				{
					CAssertion.Fail("CCallbackDispatcher::readParameterValue called Offline after offline initialization is completed.");
					Log.Error(this, "[OFFLINE] readParameterValue");
				}
				return true;
			}
			else
			{
				return entry.ffBlock.readParameterValue(parameterOffset, subindex, val);
			}
		}

		/// <summary>
		/// Writes are expected online only. If the assertion lets execution continue, an offline
		/// entry returns false, whereas the read paths report true for offline entries.
		/// </summary>
		unsafe public bool writeParameterValue(int connectionKey, sbyte* blockTag, uint parameterOffset, uint subindex, OFC_DeviceValue* val)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByConnectionKey(ref entry, connectionKey) == false) return false;


			CAssertion.Assert(entry.OnOffline == Types.eOnOfflineIdx.ONLINE, "CCallbackDispatcher::writeParameterValue called Offline.");

			if(entry.OnOffline == Types.eOnOfflineIdx.OFFLINE)
			{
				return false;
			}
			else
			{
				return entry.ffBlock.writeParameterValue(parameterOffset, subindex, val);
			}
		}

		/// <summary>
		/// Offline entries report success without filling val, and numMembers is passed through
		/// unchanged to the block for online entries.
		/// </summary>
		unsafe public  bool readCompoundParameterValue(int connectionKey, sbyte* blockTag, uint parameterOffset, 
								OFC_DeviceValue* val, int numMembers)
		{
			bool bRetVal;
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByConnectionKey(ref entry, connectionKey) == false) return false;

			if(entry.OnOffline == Types.eOnOfflineIdx.OFFLINE)
			{
				bRetVal = true;
			}
			else
			{
				bRetVal = entry.ffBlock.readCompoundParameterValue(parameterOffset, val,  numMembers);
			}

			return bRetVal;
		}

		/// <summary>
		/// Nests the mode check inside the lookup rather than returning early: an unknown key
		/// leaves the result false, and an offline entry yields true without writing.
		/// </summary>
		unsafe public  bool writeCompoundParameterValue(int connectionKey, sbyte* blockTag, uint parameterOffset, 
			OFC_DeviceValue* val, int numMembers)
		{
			bool bRetVal = false;
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByConnectionKey(ref entry, connectionKey))
			{
				if(entry.OnOffline == Types.eOnOfflineIdx.OFFLINE)
				{
					bRetVal = true;
				}
				else
				{
					bRetVal = entry.ffBlock.writeCompoundParameterValue(parameterOffset, val, numMembers);
				}
			}

			return bRetVal;
		}

		/// <summary>
		/// Tells callers compound reads and writes are available unconditionally.
		/// </summary>
		public bool supportsCompoundParameters()
		{
			return true;
		}

		/// <summary>
		/// Follows the same offline rule as readParameterValue: true without data, with an
		/// assertion failure and an error log once offline initialisation is complete.
		/// </summary>
		unsafe public bool readVariableList(int connectionKey, sbyte* blockTag, uint odIndex, 
				OFC_DeviceValue* val, int numMembers)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByConnectionKey(ref entry, connectionKey) == false) return false;


			if(entry.OnOffline == Types.eOnOfflineIdx.OFFLINE)
			{
				if(entry.deviceDriver.IsOfflineInitialisationComplete)
				{
					CAssertion.Fail( "CCallbackDispatcher::readVariableList called Offline after offline initialization is completed.");
					Log.Error(this, "[OFFLINE] readVariableList called offline");
				}
				return true;
			}
			else
			{
				return entry.ffBlock.readVariableList(odIndex, val, numMembers);
			}

		}

		/// <summary>
		/// Lets callers decide whether to use readVariableList.
		/// </summary>
		public bool supportsVariableLists()
		{
			return _bViewListsOn;
		}

		/// <summary>
		/// After DbC.Fail, allocates an 84-byte block with Module.@new and passes it to Module.ala.
		/// A null allocation returns null. If Module.ala throws, the block is freed with
		/// Module.delete and the exception is rethrown, so a returned pointer is owned by the
		/// caller.
		/// </summary>
		unsafe public FFErrorState *getLastCommResult(sbyte *device_id)
		{
			DbC.Fail(this, "CCallbackDispatcher::getLastCommResult(const char *device_id) is not implemented");
			FFErrorState *retVal = (FFErrorState *)Module.@new(84u);

			try {
				if (retVal != null) {
					Module.ala(retVal);
					return retVal;
				}
				else {
					return null;
				}
			}
			catch (Exception) {
				Module.delete(retVal);
				throw;
			}
		}

		/// <summary>
		/// An unknown key triggers DbC.Fail and returns null. Otherwise the block's own result
		/// pointer is returned after asserting the entry is online.
		/// </summary>
		unsafe public FFErrorState *getLastCommResult(int connection_key)
		{
			FFErrorState *retVal = null;
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByConnectionKey(ref entry, connection_key)) {
				CAssertion.Assert(entry.OnOffline == Types.eOnOfflineIdx.ONLINE, "CCallbackDispatcher::getLastCommResult called Offline.");
				retVal = entry.ffBlock.getLastCommResult();
			}
			else {
				DbC.Fail(this, "CCallbackDispatcher::getLastCommResult(): Invalid connection key");
			}

			return retVal;
		}

		/// <summary>
		/// Looks up by int handle rather than connection key; an unknown handle yields 0.
		/// </summary>
		unsafe public uint iDTM_get_last_response_code_for_block(int block_handle)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();
			uint retVal = 0;

			if (getBlockByHandle(ref entry, block_handle)) {
				retVal = entry.ffBlock.GetLastResponseCode();
			}
			
			return retVal;
		}

		/// <summary>
		/// This and the following display and user-input callbacks all resolve the block from
		/// env_info, return 0 if none is found, assert online mode, and then hand the block and
		/// env_info to the driver's method UI provider, whose result they return.
		/// </summary>
		unsafe public int displayMsgAndAcknowledge(ENV_INFO* env_info, sbyte* buffer) 
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (!getBlockByEnvInfo(ref entry, env_info)) return 0;
				
			CAssertion.Assert(entry.OnOffline == Types.eOnOfflineIdx.ONLINE, "CCallbackDispatcher::displayMsgAndAcknowledge is called for Offline, but Offline method execution isn't implemented yet.");

			return entry.deviceDriver.GetMethodUIProvider().displayMsgAndAcknowledge(entry.ffBlock, env_info, buffer);
		}

		unsafe public int displayMsgAndReturnImmediately(ENV_INFO* env_info, sbyte* buffer)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (!getBlockByEnvInfo(ref entry, env_info)) return 0;

			CAssertion.Assert(entry.OnOffline == Types.eOnOfflineIdx.ONLINE, "CCallbackDispatcher::displayMsgAndReturnImmediately is called for Offline, but Offline method execution isn't implemented yet.");

			return entry.deviceDriver.GetMethodUIProvider().displayMsgAndReturnImmediately(entry.ffBlock, env_info, buffer);
		}
	
		unsafe public int displayMsgAndReturnAfterDelay(ENV_INFO* env_info, sbyte* buffer, int delay)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (!getBlockByEnvInfo(ref entry, env_info)) return 0;

			CAssertion.Assert(entry.OnOffline == Types.eOnOfflineIdx.ONLINE, "CCallbackDispatcher::displayMsgAndReturnAfterDelay is called for Offline, but Offline method execution isn't implemented yet.");

			return entry.deviceDriver.GetMethodUIProvider().displayMsgAndReturnAfterDelay(entry.ffBlock, env_info, buffer, delay);
		}

		/// <summary>
		/// var_ids and var_subindices are passed through as raw pointers; their lengths are not
		/// checked here.
		/// </summary>
		unsafe public int displayContinuouslyUpdatingMsg(ENV_INFO* env_info, sbyte* prompt, uint *var_ids, int* var_subindices)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (!getBlockByEnvInfo(ref entry, env_info)) return 0;

			CAssertion.Assert(entry.OnOffline == Types.eOnOfflineIdx.ONLINE, "CCallbackDispatcher::displayContinuouslyUpdatingMsg is called for Offline, but Offline method execution isn't implemented yet.");

			return entry.deviceDriver.GetMethodUIProvider().displayContinuouslyUpdatingMsg(entry.ffBlock, env_info, prompt, var_ids, var_subindices);
		}
	
		unsafe public  int userInputVariableValue(ENV_INFO *env_info, sbyte *buffer, P_REF *pc_p_ref, EVAL_VAR_VALUE *var_value)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (!getBlockByEnvInfo(ref entry, env_info)) return 0;

			CAssertion.Assert(entry.OnOffline == Types.eOnOfflineIdx.ONLINE, "CCallbackDispatcher::userInputVariableValue is called for Offline, but Offline method execution isn't implemented yet.");

			return entry.deviceDriver.GetMethodUIProvider().UserInputVariableValue(entry.ffBlock, env_info, buffer, pc_p_ref, var_value);
		}

		unsafe public int userInputSelectionList(ENV_INFO* env_info, sbyte* buffer, SELECT_LIST* select_list, int* selection)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (!getBlockByEnvInfo(ref entry, env_info)) return 0;

			CAssertion.Assert(entry.OnOffline == Types.eOnOfflineIdx.ONLINE, "CCallbackDispatcher::userInputSelectionList is called for Offline, but Offline method execution isn't implemented yet.");

			return entry.deviceDriver.GetMethodUIProvider().userInputSelectionList(entry.ffBlock, env_info, buffer, select_list, selection);
		}

		unsafe public int userInputDisplayMenu(ENV_INFO* env_info, SELECT_LIST* select_list, int* selection, uint menuid)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (!getBlockByEnvInfo(ref entry, env_info)) return 0;

			CAssertion.Assert(entry.OnOffline == Types.eOnOfflineIdx.ONLINE, "CCallbackDispatcher::userInputDisplayMenu is called for Offline, but Offline method execution isn't implemented yet.");

			return entry.deviceDriver.GetMethodUIProvider().userInputDisplayMenu(entry.ffBlock, env_info, select_list, selection, menuid);
		}

		/// <summary>
		/// Start and completion notices take the same route as the display callbacks, so an unknown
		/// env_info returns 0 instead of reaching the provider.
		/// </summary>
		unsafe public int processMethodStarting(ENV_INFO* env_info, uint meth_item_id)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (!getBlockByEnvInfo(ref entry, env_info)) return 0;

			CAssertion.Assert(entry.OnOffline == Types.eOnOfflineIdx.ONLINE, "CCallbackDispatcher::processMethodStarting is called for Offline, but Offline method execution isn't implemented yet.");

			return entry.deviceDriver.GetMethodUIProvider().processMethodStarting(entry.ffBlock, env_info, meth_item_id);
		}

		unsafe public int processMethodComplete(ENV_INFO* env_info, uint meth_item_id, int rs)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (!getBlockByEnvInfo(ref entry, env_info)) return 0;

			CAssertion.Assert(entry.OnOffline == Types.eOnOfflineIdx.ONLINE, "CCallbackDispatcher::processMethodComplete is called for Offline, but Offline method execution isn't implemented yet.");

			return entry.deviceDriver.GetMethodUIProvider().processMethodComplete(entry.ffBlock, env_info, meth_item_id, rs);
		}

		/// <summary>
		/// Returns 0 without reading errorStr or consulting any registry.
		/// </summary>
		unsafe public int processMethodError(sbyte* errorStr)
		{
			return 0;
		}

		/// <summary>
		/// Returns nothing, so an unknown env_info is dropped silently instead of being reported.
		/// </summary>
		unsafe public void iDTM_method_exec_stmt_hook(ENV_INFO *env_info)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByEnvInfo(ref entry, env_info))
			{
				CAssertion.Assert(entry.OnOffline == Types.eOnOfflineIdx.ONLINE, "CCallbackDispatcher::iDTM_method_exec_stmt_hook is called for Offline, but Offline method execution isn't implemented yet.");

				entry.deviceDriver.GetMethodUIProvider().processMethodExecStmtHook(entry.ffBlock, env_info);
			}
		}

		/// <summary>
		/// This and every following on... notification resolve the block by int handle, silently
		/// ignore unknown handles, and forward the block together with its OnOffline mode, so the
		/// driver handles both modes itself.
		/// </summary>
		unsafe public void onReadWriteBegins(int block_handle, sbyte* varname)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByHandle(ref entry, block_handle)) {
				entry.deviceDriver.onReadWriteBegins(entry.ffBlock, entry.OnOffline, varname);
			}
		}


		unsafe public void onReadWriteEnds(int block_handle, sbyte *varname)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByHandle(ref entry, block_handle)) {
				entry.deviceDriver.onReadWriteEnds(entry.ffBlock, entry.OnOffline, varname);
			}
		}


		unsafe public void onReadWriteError(int block_handle, sbyte *varname)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByHandle(ref entry, block_handle)) {
				entry.deviceDriver.onReadWriteError(entry.ffBlock, entry.OnOffline, varname);
			}
		}

		unsafe public void onVariableRefresh(int block_handle, sbyte *varname)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByHandle(ref entry, block_handle)) {
				entry.deviceDriver.onVariableRefresh(entry.ffBlock, entry.OnOffline, varname);
			}
		}


		unsafe public void onVariableValidityChange(int block_handle, sbyte *varname)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByHandle(ref entry, block_handle)) {
				entry.deviceDriver.onVariableValidityChange(entry.ffBlock, entry.OnOffline, varname);
			}
		}

		unsafe public void onMenuRefresh(int block_handle, sbyte *menuname)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByHandle(ref entry, block_handle)) {
				entry.deviceDriver.onMenuRefresh(entry.ffBlock, entry.OnOffline, menuname);
			}
		}

		unsafe public void onMethodRefresh(int block_handle, sbyte *methodname)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByHandle(ref entry, block_handle)) {
				entry.deviceDriver.onMethodRefresh(entry.ffBlock, entry.OnOffline, methodname);
			}
		}

		/// <summary>
		/// Carries no name or id, only the block and its mode.
		/// </summary>
		public void onReadWriteQueueEmpty(int block_handle)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByHandle(ref entry, block_handle)) {
				entry.deviceDriver.onReadWriteQueueEmpty(entry.ffBlock, entry.OnOffline);
			}
		}


		/// <summary>
		/// The op_id is forwarded unchanged to the matching driver handler; the other refresh and
		/// restructure notifications below follow the same pattern.
		/// </summary>
		public void onCollectionRefresh(int block_handle, uint op_id)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByHandle(ref entry, block_handle)) {
				entry.deviceDriver.onCollectionRefresh(entry.ffBlock, entry.OnOffline, op_id);
			}
		}


		public void onItemArrayRefresh(int block_handle, uint op_id)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByHandle(ref entry, block_handle)) {
				entry.deviceDriver.onItemArrayRefresh(entry.ffBlock, entry.OnOffline, op_id);
			}
		}

		public void onParameterRefresh(int block_handle, uint op_id)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByHandle(ref entry, block_handle)) {
				entry.deviceDriver.onParameterRefresh(entry.ffBlock, entry.OnOffline, op_id);
			}
		}



		public void onParameterRestructure(int block_handle, uint op_id)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByHandle(ref entry, block_handle)) {
				entry.deviceDriver.onParameterRestructure(entry.ffBlock, entry.OnOffline, op_id);
			}
		}


		public void onListRefresh(int block_handle, uint op_id)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByHandle(ref entry, block_handle)) {
				entry.deviceDriver.onListRefresh(entry.ffBlock, entry.OnOffline, op_id);
			}
		}



		public void onAxisRefresh(int block_handle, uint op_id)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByHandle(ref entry, block_handle)) {
				entry.deviceDriver.onAxisRefresh(entry.ffBlock, entry.OnOffline, op_id);
			}
		}


		public void onChartRefresh(int block_handle, uint op_id)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByHandle(ref entry, block_handle)) {
				entry.deviceDriver.onChartRefresh(entry.ffBlock, entry.OnOffline, op_id);
			}
		}

		public void onFileRefresh(int block_handle, uint op_id)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByHandle(ref entry, block_handle)) {
				entry.deviceDriver.onFileRefresh(entry.ffBlock, entry.OnOffline, op_id);
			}
		}

		public void onGraphRefresh(int block_handle, uint op_id)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByHandle(ref entry, block_handle)) {
				entry.deviceDriver.onGraphRefresh(entry.ffBlock, entry.OnOffline, op_id);
			}
		}

		public void onGridRefresh(int block_handle, uint op_id)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByHandle(ref entry, block_handle)) {
				entry.deviceDriver.onGridRefresh(entry.ffBlock, entry.OnOffline, op_id);
			}
		}

		public void onImageRefresh(int block_handle, uint op_id)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByHandle(ref entry, block_handle)) {
				entry.deviceDriver.onImageRefresh(entry.ffBlock, entry.OnOffline, op_id);
			}
		}

		public void onWaveFormRefresh(int block_handle, uint op_id)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByHandle(ref entry, block_handle)) {
				entry.deviceDriver.onWaveFormRefresh(entry.ffBlock, entry.OnOffline, op_id);
			}
		}

		public void onSourceRefresh(int block_handle, uint op_id)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (getBlockByHandle(ref entry, block_handle)) {
				entry.deviceDriver.onSourceRefresh(entry.ffBlock, entry.OnOffline, op_id);
			}						 
		}
						 
		/// <summary>
		/// Instance queries return -1 when env_info resolves to no block; on success only the
		/// driver is consulted, and the resolved block itself is not passed.
		/// </summary>
		unsafe public int get_block_instance_by_index(ENV_INFO *env_info, uint objectIndex, uint *instance)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (!getBlockByEnvInfo(ref entry, env_info)) return -1;

			return entry.deviceDriver.get_block_instance_by_index(objectIndex, instance);
		}
						 
		unsafe public int get_block_instance_by_tag(ENV_INFO *env_info, uint blockId, sbyte *blockTag, uint *instance)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (!getBlockByEnvInfo(ref entry, env_info)) return -1;

			return entry.deviceDriver.get_block_instance_by_tag(blockId, blockTag, instance);
		}
						 
		unsafe public int get_block_instance_count(ENV_INFO *env_info, uint blockId, uint *count)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (!getBlockByEnvInfo(ref entry, env_info)) return -1;

			return entry.deviceDriver.get_block_instance_count(blockId, count);
		}

		/// <summary>
		/// The list operations differ from the instance queries in passing the resolved block to
		/// the driver, so the list is looked up relative to that block. An unknown env_info gives
		/// -1.
		/// </summary>
		unsafe public int listInsertElement(ENV_INFO *env_info, uint list_id, int index, uint element)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (!getBlockByEnvInfo(ref entry, env_info)) return -1;

			return entry.deviceDriver.listInsertElement(entry.ffBlock, list_id, index, element);
		}

		unsafe public int listDeleteElement(ENV_INFO *env_info, uint list_id, int index)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (!getBlockByEnvInfo(ref entry, env_info)) return -1;

			return entry.deviceDriver.listDeleteElement(entry.ffBlock, list_id, index);
		}

		/// <summary>
		/// subelement and subsubelement select within the element at index; the result is written
		/// through out_elem_data by the driver.
		/// </summary>
		unsafe public int listReadElement(ENV_INFO *env_info, uint list_id, int index, uint subelement, 
			uint subsubelement, EVAL_VAR_VALUE *out_elem_data)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (!getBlockByEnvInfo(ref entry, env_info)) return -1;

			return entry.deviceDriver.listReadElement(entry.ffBlock, list_id, index, subelement, subsubelement, out_elem_data);
		}

		unsafe public int listCountElement(ENV_INFO *env_info, uint list_id, uint *count)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();

			if (!getBlockByEnvInfo(ref entry, env_info)) return -1;

			return entry.deviceDriver.listCountElement(entry.ffBlock, list_id, count);
		}

		/// <summary>
		/// Value type holding what a lookup needs: the owning driver, the block, and whether the
		/// registration is online or offline. The lookup helpers copy it out through a ref
		/// parameter, so callers work on copies.
		/// </summary>
		private struct SCallbackDispatcherEntry {
			public CDeviceDriver		deviceDriver;
			public CFFDeviceBlock		ffBlock;
            public Types.eOnOfflineIdx         OnOffline;
		}
	}
}
