#region File details
#endregion

using System;
using System.Collections;
using CoDIA.Infrastructure.Logging;

namespace DeviceDriver
{
    /// <summary>
    /// Uploads the variables of the DD's upload menu from the device into the data set (optionally
    /// copying them to the offline side) and downloads the offline values of the download menu's
    /// variables to the device.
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

        /// <summary>Reads every variable of the upload menu from the device; true if all were read.</summary>
        public bool Upload(bool bCopyToOffline)
        {
            return Transfer(_UploadMenuName, delegate(CTLODataItemOFC dataItem)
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

        /// <summary>Writes the offline value of every variable of the download menu to the device; true if all were written.</summary>
        public bool Download()
        {
            return Transfer(_DownloadMenuName, delegate(CTLODataItemOFC dataItem)
            {
                bool bWritten = false;
                Types.tAttributeFlags flags = 0;
                Types.IAttributeValueBase value = dataItem.getAttribute((short)Types.eAttributeIndex.kValue, Types.eOnOfflineIdx.OFFLINE, ref flags);
                if (value != null)
                {
                    dataItem.SetValue((short)Types.eAttributeIndex.kValue, Types.eOnOfflineIdx.ONLINE, value,
                        delegate(Types.IAttributeValueBase written, Types.tParamFlags paramFlags, int attributeId, Types.eOnOfflineIdx enOnOffline) { bWritten = (paramFlags & Types.tParamFlags.RECONCILE) != 0; });
                }
                return bWritten;
            });
        }

        private delegate bool TransferAction(CTLODataItemOFC dataItem);

        /// <summary>Runs the action on each variable of the menu (of every kind of variable); false if the menu is missing or an action failed.</summary>
        private bool Transfer(string strMenuName, TransferAction action)
        {
            bool bSuccess = true;
            _IsActive = true;
            _CancelRequested = false;
            try
            {
                CTLODataset dataset = _DeviceDriver.GetTLODataset();
                CTLODataItem menu = dataset.GetDataItem(strMenuName);
                Types.tAttributeFlags flags = 0;
                CAttrValueMenuItems items = (menu == null) ? null : menu.getAttribute((short)Types.eAttributeIndex.kValue, Types.eOnOfflineIdx.OFFLINE, ref flags) as CAttrValueMenuItems;
                bSuccess = items != null;
                for (ushort i = 0; items != null && i < items.GetItemCount() && !_CancelRequested; i++)
                {
                    CTLODataItemOFC dataItem = dataset.GetDataItem(items.GetItemAttribute_TLOId(i)) as CTLODataItemOFC;
                    if (dataItem != null && (dataItem.getTLOKind() == Types.eTLOKind.TLO_GENERIC_VARIABLE || dataItem.getTLOKind() == Types.eTLOKind.TLO_ENUMERATED_VARIABLE))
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
