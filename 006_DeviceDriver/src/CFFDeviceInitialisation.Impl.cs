/*
 * Runs a device's online initialisation on a worker thread and reads its block list from the
 * static object dictionary. InitialisationThreadBody calls ReadFFDeviceBlocks and then
 * PerformIdentCheck, and publishes the identity result. It then adds each allowed block in
 * _FoundFFDeviceBlocks as an online block, collects those in _InitializedFFDeviceBlocks and posts
 * their initial reads. _InterruptInitialisation is checked between steps so that a stop request
 * ends the work early. GetFirstIndexSOD gives the starting index that ReadFFDeviceBlocksFromSOD
 * walks: directory objects first, then one record per block.
 */
using System;
using System.Collections;
using System.Text;
using CoDIA.Infrastructure.Logging;

namespace DeviceDriver
{
    public partial class CFFDeviceInitialisation
    {
        /// <summary>Byte offsets in the 62-byte block record (parameter 0 of a block).</summary>
        private const int _ciBlockTagLength = 32;
        /// <summary>
        /// The tag fills bytes 0-31, so the member id starts right after it; 32-bit fields take 4
        /// bytes (32, 36) and 16-bit fields take 2 bytes. Bytes 46-53 and 56-57 are not read by
        /// this code.
        /// </summary>
        private const int _ciBlockDDMemberId = 32;
        private const int _ciBlockDDItemId = 36;
        private const int _ciBlockDDRevision = 40;
        private const int _ciBlockProfile = 42;
        private const int _ciBlockProfileRevision = 44;
        private const int _ciBlockNumParams = 54;
        private const int _ciBlockViewIndex = 58;
        /// <summary>
        /// The two view counts are single bytes, read by direct indexing rather than through
        /// GetUInt16FromByteArray.
        /// </summary>
        private const int _ciBlockNumView3 = 60;
        private const int _ciBlockNumView4 = 61;

        /// <summary>
        /// In the mismatch messages, placeholder {0} takes the expected value and {1} the value
        /// read from the device.
        /// </summary>
        static CFFDeviceInitialisation()
        {
            _VarNameIdentCheckResult = "FFIdentCheckResult";
            _InitialisationThreadName = "CDD_FF_DD_OnlineInitialization_Thread";
            _MsgObtainingBlockList = "Reading the block list of the device...";
            _MsgInitialisationAborted = "The initialisation of the device was aborted.";
            _MsgNoBlocksFound = "No blocks were found in the device.";
            _MsgManIdWrongSize = "The manufacturer id read from the device has a wrong size.";
            _MsgManIdDoesntMatch = "The device's manufacturer id 0x{1:X6} doesn't match the expected 0x{0:X6}.";
            _MsgDevIdWrongSize = "The device type read from the device has a wrong size.";
            _MsgDevIdDoesntMatch = "The device type 0x{1:X4} doesn't match the expected 0x{0:X4}.";
            _MsgDevRevWrongSize = "The device revision read from the device has a wrong size.";
            _MsgDevRevDoesntMatch = "The device revision {1} doesn't match the expected {0}.";
            _MsgGetODWrongSize = "The object dictionary description read from the device has a wrong size.";
            _CfgKeyFirstIndexSOD = "first-index-sod";
        }

        /// <summary>
        /// Reads the block list, checks the device identity, creates the online blocks and asks them
        /// to read their initial values; the driver is told when initialisation failed or was
        /// interrupted (otherwise the last block's initial read completes it).
        /// </summary>
        private void InitialisationThreadBody()
        {
            bool bStarted = false;
            try
            {
                // iInitProgress goes from INIT1 to INIT3 as stages start, and is set to AFTER_INIT
                // in the finally block on every exit.
                _FFCommunication.iInitProgress = (int)CFFCommunication.enInitProgress.INIT1;
                _DeviceDriver.ShowProgressBar(_MsgObtainingBlockList, 10, true);
                int result = ReadFFDeviceBlocks();
                if (result == _ciResultOK && !_InterruptInitialisation)
                {
                    _FFCommunication.iInitProgress = (int)CFFCommunication.enInitProgress.INIT2;
                    result = PerformIdentCheck();
                }
                // The result is written before the failure check, so a failed block read or
                // identity check is also published.
                _DeviceDriver.SetTLOValue(_VarNameIdentCheckResult, (uint)result, Types.eOnOfflineIdx.ONLINE);
                if (result != _ciResultOK || _InterruptInitialisation)
                {
                    return;
                }
                _FFCommunication.iInitProgress = (int)CFFCommunication.enInitProgress.INIT3;
                // blockNumber counts every found block, skipped ones too, so progress keeps
                // moving. With 4 blocks the third shows 20 + 80*3/4 = 80; multiplying before
                // dividing keeps integer division from truncating to 0.
                int blockNumber = 0;
                foreach (CFFDeviceBlockInfo blockInfo in _FoundFFDeviceBlocks)
                {
                    if (_InterruptInitialisation)
                    {
                        break;
                    }
                    blockNumber++;
                    if (!_DeviceDriver.IsFFDeviceBlockAllowed(blockInfo))
                    {
                        continue;
                    }
                    _DeviceDriver.ShowProgressBar(string.Format("Initializing online block \"{0}\"", blockInfo.Name), (short)(20 + 80 * blockNumber / _FoundFFDeviceBlocks.Count), true);
                    // One failing block is logged and flagged, and the remaining blocks are still
                    // added.
                    try
                    {
                        _InitializedFFDeviceBlocks.Add(_DeviceDriver.AddFFDeviceBlock(blockInfo, Types.eOnOfflineIdx.ONLINE));
                    }
                    catch (Exception ex)
                    {
                        Log.Error(this, "Failed to initialize online block: " + blockInfo.Tag, ex);
                        _DeviceDriver.SetAnyDeviceInitialisationErrorsFlag();
                    }
                }
                if (!_InterruptInitialisation && _InitializedFFDeviceBlocks.Count > 0)
                {
                    // bStarted is set only when at least one block got its initial-read request;
                    // the finally block then leaves completion to those reads.
                    bStarted = true;
                    foreach (CFFDeviceBlock block in _InitializedFFDeviceBlocks)
                    {
                        block.PostReadInitialVariablesRequest();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(this, "Online initialisation failed", ex);
                _DeviceDriver.SetAnyDeviceInitialisationErrorsFlag();
            }
            finally
            {
                _FFCommunication.iInitProgress = (int)CFFCommunication.enInitProgress.AFTER_INIT;
                _DeviceDriver.ShowProgressBar(string.Empty, 0, false);
                // If no read was started, whether by an early return, an interrupt, no usable
                // blocks or an exception, the driver is told here that initialisation did not
                // complete.
                if (!bStarted)
                {
                    if (_InterruptInitialisation)
                    {
                        Log.Info(this, _MsgInitialisationAborted);
                    }
                    _DeviceDriver.OnOnlineInitialisationComplete(false);
                }
            }
        }

        /// <summary>
        /// The first index of the static object dictionary (S-OD): configured, or read from the
        /// object dictionary description (GetOD of index 0, bytes 17-18).
        /// </summary>
        private ushort GetFirstIndexSOD()
        {
            ushort configured;
            // A missing or non-numeric setting, or one outside 0-65535 such as 70000, falls back
            // to asking the device.
            if (ushort.TryParse(_DeviceDriver.GetConfiguration().GetString(_CfgKeyFirstIndexSOD), out configured))
            {
                return configured;
            }
            byte[] description = _FFCommunication.GetObjectDescription(0);
            // Only a response shorter than expected is rejected; longer ones are accepted.
            if (description.Length < _ciODExpectedResponseLength)
            {
                throw new CFFCommunicationException(_MsgGetODWrongSize);
            }
            return GetUInt16FromByteArray(description, _ciODStartByteOfSODIndex);
        }

        /// <summary>
        /// Reads the block list from the function block directory at the start of the S-OD: its
        /// composite list references give, for resource, transducer and function blocks, the
        /// directory entries (OD index, parameter count) of the blocks, whose records (parameter 0)
        /// are then read.
        /// </summary>
        private ArrayList ReadFFDeviceBlocksFromSOD(ushort firstIndexSOD)
        {
            // The object at the first S-OD index holds the count of directory objects, itself
            // included, which is why the loop starts at 1.
            byte[] header = _FFCommunication.ReadIndex(firstIndexSOD);
            ushort numDirObjects = GetUInt16FromByteArray(header, _ciSODStartByteOfNumSODObjects);
            byte[] directory = header;
            // With a count of 3 the loop reads firstIndexSOD+1 and +2 and appends them, so word
            // offsets run across all the directory objects as one array.
            for (ushort i = 1; i < numDirObjects; i++)
            {
                byte[] next = _FFCommunication.ReadIndex((uint)(firstIndexSOD + i));
                byte[] joined = new byte[directory.Length + next.Length];
                directory.CopyTo(joined, 0);
                next.CopyTo(joined, directory.Length);
                directory = joined;
            }
            ushort[] words = GetUInt16ArrayFromByteArray(directory);
            // Directory entry numbers are 1-based, and each entry takes two words after the header
            // entries; hence the "- 1" and "* 2" below.
            int clrEntry = GetUInt16FromByteArray(directory, _ciSODStartByteOfCLRIndex);
            int numClrs = GetUInt16FromByteArray(directory, _ciSODStartByteOfNumCLRs);
            ArrayList blocks = new ArrayList();
            // At most three composite list references are used, even if numClrs is larger.
            for (int clr = 0; clr < numClrs && clr < 3; clr++)
            {
                // For example, with clrEntry 2 and clr 0 the reference sits at word
                // _ciSODHeaderEntryCount + 2, and its two words give the first block entry and the
                // block count.
                int clrWord = _ciSODHeaderEntryCount + (clrEntry + clr - 1) * 2;
                int firstBlockEntry = words[clrWord];
                int numBlocks = words[clrWord + 1];
                // An interrupt stops reading further blocks; the blocks read so far are still
                // returned.
                for (int b = 0; b < numBlocks && !_InterruptInitialisation; b++)
                {
                    int blockWord = _ciSODHeaderEntryCount + (firstBlockEntry + b - 1) * 2;
                    ushort blockIndex = words[blockWord];
                    byte[] record = _FFCommunication.ReadIndex(blockIndex);
                    // The record must match the expected size exactly, because every field below
                    // is read at a fixed offset.
                    if (record.Length != _ciExpectedBlockSubIndex0Size)
                    {
                        throw new CFFCommunicationException(string.Format("The block record at index {0} has {1} bytes.", blockIndex, record.Length));
                    }
                    // The tag is ASCII with trailing spaces and NULs trimmed; clr and b record
                    // which list the block came from and its position in it.
                    blocks.Add(new CFFDeviceBlockInfo(Encoding.ASCII.GetString(record, 0, _ciBlockTagLength).TrimEnd(' ', '\0'),
                        (ushort)clr, (ushort)b, blockIndex,
                        GetUInt32FromByteArray(record, _ciBlockDDMemberId), GetUInt32FromByteArray(record, _ciBlockDDItemId),
                        GetUInt16FromByteArray(record, _ciBlockDDRevision), GetUInt16FromByteArray(record, _ciBlockProfile),
                        GetUInt16FromByteArray(record, _ciBlockProfileRevision), GetUInt16FromByteArray(record, _ciBlockNumParams),
                        GetUInt16FromByteArray(record, _ciBlockViewIndex), record[_ciBlockNumView3], record[_ciBlockNumView4]));
                }
            }
            // Sorting uses the block info objects' own comparison, so the list order does not
            // depend on the directory layout.
            blocks.Sort();
            return blocks;
        }

        /// <summary>The block list of the device type's CFF (null if there is none).</summary>
        private ArrayList ReadFFDeviceBlocksFromCFF()
        {
            // Returns whatever the DD library reader gives for this driver, null included, without
            // changes.
            return _DeviceDriver.GetDDLibReaderFileSystem().GetBlockInfos(_DeviceDriver);
        }
    }
}
