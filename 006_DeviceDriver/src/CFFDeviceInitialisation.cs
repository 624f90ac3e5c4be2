/*
 * Describes the blocks found in an FF device and runs device initialisation, which finds those
 * blocks and checks that the device's identity matches what the driver expects. CFFDeviceBlockInfo
 * is an immutable record for each block. It sorts by StartIndex, compares equal on DDItemId plus
 * StartIndex, and builds a short display name from its type and type index.
 * CFFDeviceInitialisation starts InitialisationThreadBody on its own thread and uses a shared flag
 * to request an interrupt. ReadFFDeviceBlocks must succeed before PerformIdentCheck runs, because
 * the check reads the first found block as the resource block and adds parameter offsets to its
 * StartIndex. Static helpers decode big-endian integers from the byte buffers returned by
 * ReadIndex.
 */
using System;
using System.Collections;
using CoDIA.Infrastructure.Logging;
using System.Threading;

namespace DeviceDriver
{
    /// <summary>
    /// One block found in the device; every field is set once in the constructor and is exposed
    /// only through read-only properties.
    /// </summary>
    public class CFFDeviceBlockInfo : IComparable
    {
        /// <summary>
        /// Codes that Name matches against _Type; any other value counts as an unknown block type.
        /// </summary>
        public const short BlockTypeResource = 0;
        public const short BlockTypeTransducer = 1;
        public const short BlockTypeFunction = 2;

        private string _Tag;
        private ushort _Type;
        private ushort _TypeIndex;
        /// <summary>
        /// First object dictionary index of the block; PerformIdentCheck adds parameter offsets to
        /// it, and CompareTo orders blocks by it.
        /// </summary>
        private ushort _StartIndex;
        private uint _DDMemberId;
        private uint _DDItemId;
        private ushort _DDRevision;
        private ushort _Profile;
        private ushort _ProfileRevision;
        private ushort _ParameterCount;
        private ushort _ViewIndex;
        private byte _NumView3Objects;
        private byte _NumView4Objects;

        public CFFDeviceBlockInfo(string tag, ushort type, ushort typeIndex, ushort startIndex, uint ddMemberId, uint ddItemId,
            ushort ddRevision, ushort profile, ushort profileRevision, ushort parameterCount, ushort viewIndex,
            byte numView3Objects, byte numView4Objects)
        {
            _Tag = tag;
            _Type = type;
            _TypeIndex = typeIndex;
            _StartIndex = startIndex;
            _DDMemberId = ddMemberId;
            _DDItemId = ddItemId;
            _DDRevision = ddRevision;
            _Profile = profile;
            _ProfileRevision = profileRevision;
            _ParameterCount = parameterCount;
            _ViewIndex = viewIndex;
            _NumView3Objects = numView3Objects;
            _NumView4Objects = numView4Objects;
        }

        /// <summary>
        /// Orders blocks by ascending StartIndex. An argument whose exact runtime type is not
        /// CFFDeviceBlockInfo, including a subclass, gets int.MinValue. A null argument throws
        /// NullReferenceException from GetType.
        /// </summary>
        public virtual int CompareTo(object other)
        {
            if (other.GetType() != typeof(CFFDeviceBlockInfo))
            {
                return int.MinValue;
            }

            var otherBlockInfo = other as CFFDeviceBlockInfo;

            // Both ushort values widen to int, so the difference lies between -65535 and 65535 and
            // cannot overflow; for example, 300 - 400 gives -100, which sorts this block first.
            return _StartIndex - otherBlockInfo._StartIndex;
        }

        /// <summary>
        /// True only for an object of exactly this type with the same DDItemId and StartIndex; Tag,
        /// type and the other fields are ignored, and a null argument throws.
        /// </summary>
        public override bool Equals(object other)
        {
            bool result = false;

            if (other.GetType() == typeof(CFFDeviceBlockInfo))
            {
                var otherBlockInfo = other as CFFDeviceBlockInfo;
                if (otherBlockInfo.DDItemId == _DDItemId && otherBlockInfo.StartIndex == _StartIndex)
                {
                    result = true;
                }
            }

            return result;
        }

        public string Tag
        {
            get
            {
                return _Tag;
            }
        }

        public ushort Type
        {
            get
            {
                return _Type;
            }
        }

        public ushort TypeIndex
        {
            get
            {
                return _TypeIndex;
            }
        }

        public ushort StartIndex
        {
            get
            {
                return _StartIndex;
            }
        }

        public uint DDMemberId
        {
            get
            {
                return _DDMemberId;
            }
        }

        public uint DDItemId
        {
            get
            {
                return _DDItemId;
            }
        }

        public ushort DDRevision
        {
            get
            {
                return _DDRevision;
            }
        }

        public ushort Profile
        {
            get
            {
                return _Profile;
            }
        }

        public ushort ProfileRevision
        {
            get
            {
                return _ProfileRevision;
            }
        }

        public ushort ParameterCount
        {
            get
            {
                return _ParameterCount;
            }
        }

        public ushort ViewIndex
        {
            get
            {
                return _ViewIndex;
            }
        }

        public byte NumView3Objects
        {
            get
            {
                return _NumView3Objects;
            }
        }

        public byte NumView4Objects
        {
            get
            {
                return _NumView4Objects;
            }
        }

        /// <summary>
        /// Joins a prefix chosen by _Type with _TypeIndex when that index is above zero. For
        /// example, type 2 with index 0 gives "FB", and type 1 with index 3 gives "TB3".
        /// </summary>
        public string Name
        {
            get
            {
                string resultName = String.Empty;
                switch (_Type)
                {
                    case (ushort)BlockTypeResource:
                        {
                            string indexString = String.Empty;
                            // Index 0 is left out, so the first block of a kind shows the bare
                            // prefix.
                            if (_TypeIndex > 0)
                            {
                                indexString = _TypeIndex.ToString();
                            }

                            resultName = String.Format("RB{0}", indexString);
                        }
                        break;

                    case (ushort)BlockTypeTransducer:
                        {
                            string indexString = String.Empty;
                            if (_TypeIndex > 0)
                            {
                                indexString = _TypeIndex.ToString();
                            }

                            resultName = String.Format("TB{0}", indexString);
                        }
                        break;

                    case (ushort)BlockTypeFunction:
                        {
                            string indexString = String.Empty;
                            if (_TypeIndex > 0)
                            {
                                indexString = _TypeIndex.ToString();
                            }

                            resultName = String.Format("FB{0}", indexString);
                        }
                        break;

                    default:
                        // An unknown type still returns the empty string that resultName started
                        // with.
                        CAssertion.Fail("Unknown block type.");
                        break;
                }

                return resultName;
            }
        }
    }

    /// <summary>
    /// The CFFDeviceInitialisation class reads the following elements from the object dictionary (OD)
    /// of the FF device:
    /// - device type id (from the resource block)
    /// - manufacturer id (from the resource block)
    /// - device revision (from the resource block)
    /// - available FF device blocks in the FF device
    /// </summary>
    public partial class CFFDeviceInitialisation
    {
        private CDeviceDriver _DeviceDriver;
        private CFFCommunication _FFCommunication;
        /// <summary>
        /// Set by ForceInterrupt and Interrupt, and reset to false by Initialize each time it
        /// starts a new thread.
        /// </summary>
        private bool _InterruptInitialisation;
        /// <summary>
        /// Null until the first Initialize; Initialize starts a new thread only when this is null
        /// or no longer alive.
        /// </summary>
        private Thread _InitialisationThread;
        /// <summary>
        /// Stays null until ReadFFDeviceBlocks gets a non-null list; PerformIdentCheck dereferences
        /// it, so it must run only after a successful read.
        /// </summary>
        private ArrayList _FoundFFDeviceBlocks;
        private ArrayList _InitializedFFDeviceBlocks;

        // const definitions -------------------------
        private const int _ciODExpectedResponseLength = 41;

        private const int _ciODStartByteOfSODIndex = 17;

        private const int _ciSODStartByteOfNumSODObjects = 4;
        private const int _ciSODStartByteOfNumSODEntries = 6;

        private const int _ciSODStartByteOfCLRIndex = 8;
        private const int _ciSODStartByteOfNumCLRs = 10;

        private const int _ciSODHeaderEntryCount = 6;
        private const int _ciExpectedBlockSubIndex0Size = 62;

        // Resource block identification parameters
        private const int _ciParamOffsetManufacturerId = 10;
        /// <summary>
        /// Added to the resource block's StartIndex to get the index to read; for example,
        /// StartIndex 400 puts the device type id at index 411.
        /// </summary>
        private const int _ciParamOffsetDeviceTypeId = 11;
        private const int _ciParamOffsetDeviceRevision = 12;
        private const int _ciParamOffsetDDRevision = 13;
        /// <summary>
        /// Exact byte lengths that PerformIdentCheck requires of each read; any other length fails
        /// the check with that parameter's result code.
        /// </summary>
        private const int _ciParamSizeManufacturerId = 4;
        private const int _ciParamSizeDeviceTypeId = 2;
        private const int _ciParamSizeDeviceRevision = 1;
        private const int _ciParamSizeDDRevision = 1;

        // result codes
        private const int _ciResultOK = 1;
        /// <summary>
        /// Returned by ReadFFDeviceBlocks and PerformIdentCheck; only _ciResultOK means the step
        /// passed.
        /// </summary>
        private const int _ciResultInvalidManufacturer = 2;
        private const int _ciResultInvalidDevice = 3;
        private const int _ciResultInvalidDeviceRev = 4;
        private const int _ciResultDeviceNotFF = 7;

        private static string _VarNameIdentCheckResult;
        private static string _InitialisationThreadName;
        private static string _MsgObtainingBlockList;
        private static string _MsgInitialisationAborted;
        private static string _MsgNoBlocksFound;
        private static string _MsgManIdWrongSize;
        /// <summary>
        /// The "doesn't match" formats get the expected value as {0} and the value read from the
        /// device as {1}.
        /// </summary>
        private static string _MsgManIdDoesntMatch;
        private static string _MsgDevIdWrongSize;
        private static string _MsgDevIdDoesntMatch;
        private static string _MsgDevRevWrongSize;
        private static string _MsgDevRevDoesntMatch;
        private static string _MsgGetODWrongSize;
        private static string _CfgKeyFirstIndexSOD;

        /// <summary>
        /// Takes the communication object from the driver once; no thread starts until Initialize
        /// is called.
        /// </summary>
        public CFFDeviceInitialisation(CDeviceDriver deviceDriver)
        {
            _DeviceDriver = deviceDriver;
            _FFCommunication = deviceDriver.GetFFCommunication();
            _InterruptInitialisation = false;
            _InitialisationThread = null;
            _FoundFFDeviceBlocks = null;
            _InitializedFFDeviceBlocks = new ArrayList();
        }

        /// <summary>
        /// Does nothing while a previous initialisation thread is still alive. The interrupt flag
        /// is cleared before the new thread starts, so an earlier interrupt request does not stop
        /// the new run.
        /// </summary>
        public void Initialize()
        {
            if (_InitialisationThread == null || !_InitialisationThread.IsAlive)
            {
                _InterruptInitialisation = false;
                _InitialisationThread = new Thread(new ThreadStart(InitialisationThreadBody));
                _InitialisationThread.Name = _InitialisationThreadName;
                _InitialisationThread.Start();
                // Gives up the rest of the time slice so the new thread gets a chance to be
                // scheduled.
                Thread.Sleep(0);
            }
        }

        /// <summary>
        /// Only sets the flag and returns at once, without checking the thread or waiting for it,
        /// unlike Interrupt.
        /// </summary>
        public void ForceInterrupt()
        {
            _InterruptInitialisation = true;
        }

        /// <summary>
        /// Sets the flag and then blocks in Join, which has no timeout, until the thread body
        /// returns; if no thread is alive, nothing changes.
        /// </summary>
        public void Interrupt()
        {
            if (_InitialisationThread != null && _InitialisationThread.IsAlive)
            {
                _InterruptInitialisation = true;
                _InitialisationThread.Join();
            }
        }

        /// <summary>
        /// Tries the S-OD first, starting at the index from GetFirstIndexSOD. A
        /// CFFCommunicationException from either step is logged and the CFF route is used instead.
        /// Exceptions of other types propagate.
        /// </summary>
        private int ReadFFDeviceBlocks()
        {
            ArrayList foundBlocks = null;
            try
            {
                ushort firstIndexSOD = GetFirstIndexSOD();
                foundBlocks = ReadFFDeviceBlocksFromSOD(firstIndexSOD);
            }
            catch (CFFCommunicationException ex)
            {
                Log.Info(this, "Failed to read available FF device blocks from S-OD: " + ex.Message);
                foundBlocks = ReadFFDeviceBlocksFromCFF();
            }
            int resultCode;
            // A null list means neither source produced blocks; in that case _FoundFFDeviceBlocks
            // keeps its previous value.
            if (foundBlocks != null)
            {
                _FoundFFDeviceBlocks = foundBlocks;
                resultCode = _ciResultOK;
            }
            else
            {
                resultCode = _ciResultDeviceNotFF;
            }
            return resultCode;
        }

        /// <summary>
        /// Checks the manufacturer id, then the device type id, then the device revision. It stops
        /// at the first failure, shows an error message and returns that parameter's result code;
        /// an empty block list gives _ciResultDeviceNotFF.
        /// </summary>
        private int PerformIdentCheck()
        {
            if (_FoundFFDeviceBlocks.Count == 0)
            {
                _DeviceDriver.ShowErrorMessage(_MsgNoBlocksFound);
                return _ciResultDeviceNotFF;
            }
            uint dataValue;
            byte[] dataBuffer;
            // Assumes the list's first entry is the resource block; its StartIndex is the base of
            // all three parameter reads.
            CFFDeviceBlockInfo resourceBlockInfo = _FoundFFDeviceBlocks[0] as CFFDeviceBlockInfo;
            uint resourceBlockFirstIndex = resourceBlockInfo.StartIndex;
            dataBuffer = _FFCommunication.ReadIndex(resourceBlockFirstIndex + _ciParamOffsetManufacturerId);
            if (dataBuffer.Length != _ciParamSizeManufacturerId)
            {
                _DeviceDriver.ShowErrorMessage(_MsgManIdWrongSize);
                return _ciResultInvalidManufacturer;
            }
            // The four bytes are read big-endian; for example, 00 1A 2B 3C gives 0x001A2B3C.
            dataValue = GetUInt32FromByteArray(dataBuffer, 0);
            if (dataValue != _DeviceDriver.ManufacturerId)
            {
                UInt32 expected = _DeviceDriver.ManufacturerId;
                _DeviceDriver.ShowErrorMessage(string.Format(_MsgManIdDoesntMatch, expected, dataValue));
                return _ciResultInvalidManufacturer;
            }
            dataBuffer = _FFCommunication.ReadIndex(resourceBlockFirstIndex + _ciParamOffsetDeviceTypeId);
            if (dataBuffer.Length != _ciParamSizeDeviceTypeId)
            {
                _DeviceDriver.ShowErrorMessage(_MsgDevIdWrongSize);
                return _ciResultInvalidDevice;
            }
            // Two bytes are read big-endian; for example, 0x12 0x34 gives 0x1234 (4660).
            dataValue = GetUInt16FromByteArray(dataBuffer, 0);
            if (dataValue != _DeviceDriver.DeviceTypeId)
            {
                UInt32 expected = _DeviceDriver.DeviceTypeId;
                _DeviceDriver.ShowErrorMessage(string.Format(_MsgDevIdDoesntMatch, expected, dataValue));
                return _ciResultInvalidDevice;
            }
            dataBuffer = _FFCommunication.ReadIndex(resourceBlockFirstIndex + _ciParamOffsetDeviceRevision);
            if (dataBuffer.Length != _ciParamSizeDeviceRevision)
            {
                _DeviceDriver.ShowErrorMessage(_MsgDevRevWrongSize);
                return _ciResultInvalidDeviceRev;
            }
            // The single revision byte is compared directly, with no decoding.
            dataValue = dataBuffer[0];
            if (dataValue != _DeviceDriver.DeviceRevisionId)
            {
                UInt32 expected = _DeviceDriver.DeviceRevisionId;
                _DeviceDriver.ShowErrorMessage(string.Format(_MsgDevRevDoesntMatch, expected, dataValue));
                return _ciResultInvalidDeviceRev;
            }
            return _ciResultOK;
        }

        /// <summary>
        /// The first byte is the high byte; for example, {0x01, 0x02} at position 0 gives 0x0102
        /// (258). The array needs at least position + 2 bytes.
        /// </summary>
        private static ushort GetUInt16FromByteArray(byte[] data, int position)
        {
            return (ushort)((data[position + 1] << 0) + (data[position + 0] << 8));
        }

        /// <summary>
        /// Shifts the value left one byte per step and adds the next byte; for example, {0x00,
        /// 0x00, 0x01, 0x00} gives 256. The array needs four bytes starting at position.
        /// </summary>
        private static uint GetUInt32FromByteArray(byte[] data, int position)
        {
            uint result = 0;
            for (int i = 0; i < 4; i++)
            {
                result = (result << 8) + data[i + position];
            }
            return result;
        }

        /// <summary>
        /// Decodes consecutive big-endian byte pairs. The count is Length / 2, so an odd last byte
        /// is ignored; for example, 5 bytes give 2 values.
        /// </summary>
        private static ushort[] GetUInt16ArrayFromByteArray(byte[] data)
        {
            ushort[] result = new ushort[data.Length / 2];
            result.Initialize();
            for (int i = 0; i < result.Length; i++)
            {
                int pos = i * 2;
                result[i] = (ushort)((data[pos + 1] << 0) + (data[pos + 0] << 8));
            }
            return result;
        }
    }
}
