using System;
using System.Threading;
using System.Text;
using System.Collections;

using CoDIA.Infrastructure.Logging;
using DeviceDriverAccess;

namespace DeviceDriver
{
    /// <summary>
    /// Implementation of offline initialisation within the context of the DD
    /// </summary>
    public class COfflineInitialisation
    {
        #region vars

        private CDeviceDriver _DeviceDriver;                             // reference to the parent device driver
        private bool _InterruptInitialisation;                          // flag to transfer interrupt request to the init thread
        private Thread _InitialisationThread;                           // thread to execute offline initialisation
        private ArrayList _FoundFFDeviceBlocks; //found blocks and the information about the blocks


        static string _InitialisationThreadName = "CDD_FF_DD_OfflineInitialization_Thread";
        #endregion //vars

        #region creation

        /// <summary>
        /// Constructor; keeps a reference to the parent device driver
        /// </summary>
        /// <param name="deviceDriver"> reference to the corresponding device driver </param>
        public COfflineInitialisation(CDeviceDriver deviceDriver)
        {
            _DeviceDriver = deviceDriver;
            _InterruptInitialisation = false;
            _InitialisationThread = null;            
        }

        #endregion //creation

        #region methods

        /// <summary>
        /// Public starter method for the thread
        /// </summary>
        public void Initialize()
        {
            if (!_DeviceDriver.IsOfflineInitialisationComplete)
            {
                // A second call while a thread is still running starts nothing; a finished thread
                // is replaced by a new one.
                if ((null == _InitialisationThread) || (false == _InitialisationThread.IsAlive))
                {
                    // The flag is cleared before the new thread starts so an earlier Interrupt
                    // does not stop this run at once.
                    _InterruptInitialisation = false;
                    _InitialisationThread = new Thread(new ThreadStart(InitialisationThreadBody));
                    _InitialisationThread.Name = _InitialisationThreadName;
                    _InitialisationThread.Start();
                    // Yields the time slice so the new thread gets a chance to start before the
                    // caller continues.
                    Thread.Sleep(0);
                }
            }
        }


        /// <summary>
        /// Public control method for the thread
        /// </summary>
        public void Interrupt()
        {
            if ((null != _InitialisationThread) && _InitialisationThread.IsAlive)
            {
                // Interrupt blocks the caller until the current block is done and the completion
                // callback has run.
                _InterruptInitialisation = true;
                _InitialisationThread.Join();
            }
        }

        /// <summary>
        /// Main body of the thread
        /// </summary>
        private void InitialisationThreadBody()
        {
            StringBuilder deviceInfo = new StringBuilder();
            deviceInfo.AppendFormat("Initializing offline device '{0}' (", _DeviceDriver.DeviceName);
            deviceInfo.AppendFormat("manufacturer '{0}' ", _DeviceDriver.VendorName);
            // The manufacturer id is printed as six hex digits and the device type as four, zero
            // padded.
            deviceInfo.AppendFormat("id {0:X6}, ", _DeviceDriver.ManufacturerId);
            deviceInfo.AppendFormat("device type {0:X4}, ", _DeviceDriver.DeviceTypeId);
            deviceInfo.AppendFormat("device revision {0}, ", _DeviceDriver.DeviceRevisionId);
            deviceInfo.AppendFormat("dd revision {0})", _DeviceDriver.DDRevisionId);
            Log.Info(this, deviceInfo);

            try
            {
                // get the device blocks from the CFF (the offline definition)
                ArrayList deviceBlockInfos = GetDeviceBlockInfosFromCFF();

                // now iterate them (through the enumerator) and create the corresponding blocks
                //
                float sharedPercent = 0.0f;
                IEnumerator deviceBlockInfosEnum = deviceBlockInfos.GetEnumerator();
                // The interrupt flag is checked only between blocks, so a block being added always
                // finishes before the loop stops.
                while (deviceBlockInfosEnum.MoveNext() && !_InterruptInitialisation)
                {
                    CFFDeviceBlockInfo currentBlockInfo = deviceBlockInfosEnum.Current as CFFDeviceBlockInfo;
                    // Progress runs from 20 to 100 percent across the blocks: with 4 blocks the
                    // third block (sharedPercent 2) shows 2/4*80+20 = 60.
                    short percent = (short)((double)((sharedPercent / deviceBlockInfos.Count) * 80.0f) + 20.0f);
                    _DeviceDriver.ShowProgressBar(
                        String.Format("Initializing offline block \"{0}\"", currentBlockInfo.Name),
                        percent, true);
                    // A failing block is logged and reported but does not stop the loop, so the
                    // remaining blocks are still created.
                    try
                    {
                        _DeviceDriver.AddFFDeviceBlock(currentBlockInfo, Types.eOnOfflineIdx.OFFLINE);
                    }
                    catch (Exception ex)
                    {
                        String errorMessage = String.Format("Failed to initialize offline block: {0}",
                            currentBlockInfo.Tag);
                        Log.Error(this, errorMessage, ex);
                        _DeviceDriver.ShowErrorMessage(errorMessage);
                    }
                    sharedPercent++;
                }


            }
            catch (Exception ex)
            {
                Log.Error(this, "Failed to initialize offline device", ex);
            }
            finally
            {
                // Runs even when reading the block infos throws, so the progress bar is always
                // hidden and completion is always reported, with the interrupt flag telling
                // callers whether the loop was cut short.
                _DeviceDriver.ShowProgressBar(String.Empty, 0, false);
                _DeviceDriver.OnOfflineInitialisationComplete(_InterruptInitialisation);
            }
        }
        #endregion //methods

        #region helper methods

        /// <summary>
        /// Gets block infos from Online (NOT USED ANY LONGER!)
        /// </summary>
        private ArrayList GetDeviceBlockInfosFromOnline()
        {
            IEnumerator ffDeviceBlocksEnum = _DeviceDriver.GetFFDeviceBlocks().GetEnumerator();
            CFFDeviceBlockInfo currentBlockInfo;
            ArrayList deviceBlockInfos = new ArrayList();
            if (ffDeviceBlocksEnum.MoveNext())
                do
                {
                    currentBlockInfo = (ffDeviceBlocksEnum.Current as CFFDeviceBlock).GetBlockInfo();
                    if (_DeviceDriver.IsFFDeviceBlockAllowed(currentBlockInfo))
                        deviceBlockInfos.Add(currentBlockInfo);
                }
                while (ffDeviceBlocksEnum.MoveNext());
            return deviceBlockInfos;
        }


        /// <summary>
        /// Gets the blocks from CFF
        /// </summary>
        private ArrayList GetDeviceBlockInfosFromCFF()
        {
            // Only blocks accepted by IsFFDeviceBlockAllowed are returned; an empty result means
            // no blocks are created and only completion is reported.
            ArrayList allBlockInfos = _DeviceDriver.GetDDLibReaderFileSystem().GetBlockInfos(_DeviceDriver);
            IEnumerator blockInfosEnum = allBlockInfos.GetEnumerator();
            CFFDeviceBlockInfo currentBlockInfo;
            ArrayList deviceBlockInfos = new ArrayList();
            if (blockInfosEnum.MoveNext())
                do
                {
                    currentBlockInfo = blockInfosEnum.Current as CFFDeviceBlockInfo;
                    if (_DeviceDriver.IsFFDeviceBlockAllowed(currentBlockInfo))
                        deviceBlockInfos.Add(currentBlockInfo);
                } while (blockInfosEnum.MoveNext());
            return deviceBlockInfos;
        }
        #endregion //helper methods

    }//end class
}//end namespace
