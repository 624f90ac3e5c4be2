#region File details
#endregion

using System;
using System.Collections;
using CoDIA.Infrastructure.Logging;

namespace DeviceDriver
{
    /// <summary>
    /// Uploads the static device variables from the device into the data set (optionally copying
    /// them to the offline side) and downloads the offline values to the device.
    /// </summary>
    public class CUploadDownloadHost : IUploadDownloadHost
    {
        private CDeviceDriver _DeviceDriver;
        private bool _IsActive;
        private bool _CancelRequested;

        private static string _PrintMenuName = "print_variables";
        private static string _UploadMenuName = "upload_variables";
        private static string _DownloadMenuName = "download_variables";

        public CUploadDownloadHost(CDeviceDriver deviceDriver)
        {
            _DeviceDriver = deviceDriver;
        }

        public bool IsActive
        {
            get { return _IsActive; }
        }

        string IUploadDownloadHost.PrintMenuName { get { return _PrintMenuName; } }
        string IUploadDownloadHost.UploadMenuName { get { return _UploadMenuName; } }
        string IUploadDownloadHost.DownloadMenuName { get { return _DownloadMenuName; } }

        /// <summary>Stops a running upload or download after the current variable.</summary>
        public void Cancel()
        {
            _CancelRequested = true;
        }

        /// <summary>Reads every static variable from the device; true if all were read.</summary>
        public bool Upload(bool bCopyToOffline)
        {
            return Transfer(delegate(CTLODataItemOFC dataItem)
            {
                if (!dataItem.ForceVariableValueUpdateFromDevice())
                {
                    return false;
                }
                if (bCopyToOffline)
                {
                    Types.tAttributeFlags flags = 0;
                    Types.IAttributeValueBase value = dataItem.getAttribute((short)Types.eAttributeIndex.kValue, Types.eOnOfflineIdx.ONLINE, ref flags);
                    dataItem.setAttribute(value, (short)Types.eAttributeIndex.kValue, Types.eOnOfflineIdx.OFFLINE, flags);
                    dataItem.TriggerObservers((short)Types.eAttributeIndex.kValue, Types.eOnOfflineIdx.OFFLINE, true, true);
                    _DeviceDriver.SetDatasetModified();
                }
                return true;
            });
        }

        /// <summary>Writes the offline value of every static variable to the device.</summary>
        public bool Download()
        {
            return Transfer(delegate(CTLODataItemOFC dataItem)
            {
                Types.tAttributeFlags flags = 0;
                Types.IAttributeValueBase value = dataItem.getAttribute((short)Types.eAttributeIndex.kValue, Types.eOnOfflineIdx.OFFLINE, ref flags);
                if (value != null)
                {
                    dataItem.SetValue((short)Types.eAttributeIndex.kValue, Types.eOnOfflineIdx.ONLINE, value, null);
                }
                return true;
            });
        }

        private delegate bool TransferAction(CTLODataItemOFC dataItem);

        private bool Transfer(TransferAction action)
        {
            bool bSuccess = true;
            _IsActive = true;
            _CancelRequested = false;
            try
            {
                CTLODataset dataset = _DeviceDriver.GetTLODataset();
                IEnumerator ids = dataset.GetTLOEnumerator();
                while (ids.MoveNext() && !_CancelRequested)
                {
                    CTLODataItemOFC dataItem = dataset.GetDataItem((short)ids.Current) as CTLODataItemOFC;
                    if (dataItem != null && dataItem.getTLOKind() == Types.eTLOKind.TLO_GENERIC_VARIABLE && dataItem.IsStatic())
                    {
                        try
                        {
                            bSuccess &= action(dataItem);
                        }
                        catch (Exception ex)
                        {
                            Log.Error(this, "Transfer failed for " + dataItem.getTLOName(), ex);
                            bSuccess = false;
                        }
                    }
                }
            }
            finally
            {
                _IsActive = false;
            }
            return bSuccess && !_CancelRequested;
        }
    }
}
