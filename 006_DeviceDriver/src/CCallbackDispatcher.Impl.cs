using System;
using System.Collections;
using System.Threading;
using CoDIA.Infrastructure.Logging;

namespace DeviceDriver
{
	public partial class CCallbackDispatcher
	{
		private CCallbackDispatcher()
		{
			_htBlockHandles = new Hashtable();
			_alStationAddresses = new ArrayList();
			_htConnectionKeys = new Hashtable();
		}

		/// <summary>
		/// Finds the entry of a registered block handle; false, leaving entry untouched, if unknown.
		/// </summary>
		private bool getBlockByHandle(ref SCallbackDispatcherEntry entry, int blockHandle)
		{
			Monitor.Enter(_htBlockHandles);
			try {
				object found = _htBlockHandles[blockHandle];
				if (found == null) return false;
				entry = (SCallbackDispatcherEntry)found;
				return true;
			}
			finally {
				Monitor.Exit(_htBlockHandles);
			}
		}

		/// <summary>
		/// Binds a connection key of the DD services to the block created for the station address.
		/// </summary>
		unsafe public bool initialiseDeviceConnection(int connectionKey, OFC_RoutingInformation* route, ushort stationAddress)
		{
			Monitor.Enter(_alStationAddresses);
			try {
				if (stationAddress >= _alStationAddresses.Count) return false;
				SCallbackDispatcherEntry entry = (SCallbackDispatcherEntry)_alStationAddresses[stationAddress];
				Monitor.Enter(_htConnectionKeys);
				try {
					_htConnectionKeys[connectionKey] = entry;
				}
				finally {
					Monitor.Exit(_htConnectionKeys);
				}
				return true;
			}
			finally {
				Monitor.Exit(_alStationAddresses);
			}
		}

		/// <summary>
		/// Reads a parameter into an evaluated value of the given DDS type and size (offline: no
		/// device, success without data as in the OFC_DeviceValue overload).
		/// </summary>
		unsafe public bool readParameterValue(int connectionKey, sbyte* blockTag, uint parameterOffset, uint subindex, int type, uint size, EVAL_VAR_VALUE* val)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();
			if (getBlockByConnectionKey(ref entry, connectionKey) == false) return false;
			if (entry.OnOffline == Types.eOnOfflineIdx.OFFLINE) return true;

			byte[] data = new byte[Math.Max(size, 8u)];
			fixed (byte* pData = data)
			{
				OFC_DeviceValue deviceValue = new OFC_DeviceValue();
				deviceValue.Data = pData;
				deviceValue.BufferSize = data.Length;
				if (!entry.ffBlock.readParameterValue(parameterOffset, subindex, &deviceValue)) return false;
				byte[] reply = new byte[deviceValue.DataLength];
				Array.Copy(data, reply, reply.Length);
				val->type = (ushort)type;
				return CAttrValueConversion.SetEvalVarValueFromBytes(val, reply);
			}
		}

		unsafe public bool writeParameterValue(int connectionKey, sbyte* blockTag, uint parameterOffset, uint subindex, int type, uint size, EVAL_VAR_VALUE* val)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();
			if (getBlockByConnectionKey(ref entry, connectionKey) == false) return false;
			if (entry.OnOffline == Types.eOnOfflineIdx.OFFLINE) return false;

			byte[] data = CAttrValueConversion.GetBytesFromEvalVarValue(val, (int)size);
			fixed (byte* pData = data)
			{
				OFC_DeviceValue deviceValue = new OFC_DeviceValue();
				deviceValue.Data = pData;
				deviceValue.BufferSize = data.Length;
				deviceValue.DataLength = data.Length;
				return entry.ffBlock.writeParameterValue(parameterOffset, subindex, &deviceValue);
			}
		}

		/// <summary>The DDS device handle of the driver owning the station address; -1 if unknown.</summary>
		public int iDTM_get_device_identifier_by_station_address(ushort stationAddress)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();
			Monitor.Enter(_alStationAddresses);
			try {
				if (stationAddress >= _alStationAddresses.Count) return -1;
				entry = (SCallbackDispatcherEntry)_alStationAddresses[stationAddress];
			}
			finally {
				Monitor.Exit(_alStationAddresses);
			}
			return entry.deviceDriver.GetDDSDeviceHandle(entry.OnOffline);
		}

		/// <summary>The text of a response code (owned by the driver); null for an unknown block.</summary>
		unsafe public sbyte* iDTM_get_response_code_string(int blockHandle, uint responseCode)
		{
			SCallbackDispatcherEntry entry = new SCallbackDispatcherEntry();
			if (!getBlockByHandle(ref entry, blockHandle)) return null;
			return entry.deviceDriver.GetResponseCodeString(responseCode);
		}
	}
}
