// Part of the CodeWrights.Communication.FFH1 stand-in: the object dictionary (OD) of a simulated
// FF H1 device, built from the device description that the DD services read (the .ddt and the
// .cff beside it in the DD library): the OD description (index 0), the function block directory
// at the start of the static OD, each block's record (its start index) and the variables of each
// block at start index + offset. It answers FMS Read, Write and GetOD.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace CodeWrights.Communication.FFH1
{
    /// <summary>The object dictionary of a simulated device.</summary>
    public class CWFFH1ObjectDictionary
    {
        /// <summary>An object: its value (big-endian bytes) and whether a write is refused.</summary>
        private class CObject
        {
            internal byte[] Value;
            internal bool ReadOnly;
        }

        /// <summary>A block of the CFF.</summary>
        private class CBlock
        {
            internal string Kind;
            internal string Tag;
            internal ushort StartIndex;
            internal uint DDItem;
            internal ushort NumParams;
        }

        /// <summary>First index of the static OD (S-OD): the function block directory.</summary>
        private const ushort _cnFirstIndexSOD = 256;
        /// <summary>Length of the OD description and the place of the S-OD's first index in it.</summary>
        private const int _ciODDescriptionLength = 41;
        private const int _ciODFirstIndexSOD = 17;
        /// <summary>The block kinds in the order of the directory's composite list references.</summary>
        private static readonly string[] _astrBlockKinds = { "Resource Block", "Transducer Block", "Function Block" };
        private static readonly Regex _rxPair = new Regex("(\\w+)=(\"([^\"]*)\"|\\S+)");

        private readonly Dictionary<ulong, CObject> _dictObjects = new Dictionary<ulong, CObject>();
        private readonly byte[] _abODDescription = new byte[_ciODDescriptionLength];

        /// <summary>Builds the OD from the .ddt file and the .cff of the same name beside it.</summary>
        public CWFFH1ObjectDictionary(string strDdtFile)
        {
            List<CBlock> lstBlocks = ReadCff(Path.ChangeExtension(strDdtFile, ".cff"));
            PutUInt(_abODDescription, _ciODFirstIndexSOD, 2, _cnFirstIndexSOD);
            AddDirectory(lstBlocks);
            CBlock uBlock = null;
            foreach (string strLine in File.ReadAllLines(strDdtFile))
            {
                Dictionary<string, string> dictKeys = new Dictionary<string, string>();
                foreach (Match m in _rxPair.Matches(strLine))
                {
                    dictKeys[m.Groups[1].Value] = m.Groups[3].Success ? m.Groups[3].Value : m.Groups[2].Value;
                }
                if (strLine.StartsWith("BLOCK "))
                {
                    uBlock = lstBlocks.Find(b => b.Tag == dictKeys["tag"]);
                }
                else if (strLine.StartsWith("VAR ") && uBlock != null)
                {
                    int iType = (int)ParseNumber(dictKeys["type"]);
                    string strSub;
                    Add((uint)(uBlock.StartIndex + ParseNumber(dictKeys["offset"])), dictKeys.TryGetValue("sub", out strSub) ? (uint)ParseNumber(strSub) : 0,
                        Encode(iType, (int)ParseNumber(dictKeys["size"]), dictKeys["value"]), dictKeys["rw"] == "RO");
                }
            }
        }

        #region FMS services
        /// <summary>FMS Read: the object's value, or the error code of the access class.</summary>
        public virtual FF_ERROR_CODE Read(uint nIndex, uint nSubIndex, out byte[] abData)
        {
            CObject uObject;
            lock (_dictObjects)
            {
                abData = _dictObjects.TryGetValue(Key(nIndex, nSubIndex), out uObject) ? (byte[])uObject.Value.Clone() : null;
            }
            return (abData != null) ? FF_ERROR_CODE.FF_ER_CODE_OTHER : FF_ERROR_CODE.FF_ER_CODE_OBJECT_NON_EXISTENT;
        }

        /// <summary>FMS Write: refused for an unknown object, a read-only one or a value of another size.</summary>
        public FF_ERROR_CODE Write(uint nIndex, uint nSubIndex, byte[] abData)
        {
            CObject uObject;
            lock (_dictObjects)
            {
                if (!_dictObjects.TryGetValue(Key(nIndex, nSubIndex), out uObject)) return FF_ERROR_CODE.FF_ER_CODE_OBJECT_NON_EXISTENT;
                if (uObject.ReadOnly) return FF_ERROR_CODE.FF_ER_CODE_OBJECT_ACCESS_DENIED;
                if (abData == null || abData.Length != uObject.Value.Length) return FF_ERROR_CODE.FF_ER_CODE_TYPE_CONFLICT;
                uObject.Value = (byte[])abData.Clone();
            }
            return FF_ERROR_CODE.FF_ER_CODE_OTHER;
        }

        /// <summary>FMS GetOD: the device answers it for the OD description (index 0) alone.</summary>
        public FF_ERROR_CODE GetObjectDescription(uint nIndex, out byte[] abData)
        {
            abData = (nIndex == 0) ? (byte[])_abODDescription.Clone() : null;
            return (abData != null) ? FF_ERROR_CODE.FF_ER_CODE_OTHER : FF_ERROR_CODE.FF_ER_CODE_OBJECT_NON_EXISTENT;
        }
        #endregion

        #region Building
        /// <summary>The blocks of the CFF's "[VFD n ... Block ...]" sections, in their order.</summary>
        private static List<CBlock> ReadCff(string strCffFile)
        {
            List<CBlock> lstBlocks = new List<CBlock>();
            CBlock uBlock = null;
            foreach (string strRaw in File.ReadAllLines(strCffFile))
            {
                string strLine = strRaw.Trim();
                if (strLine.StartsWith("["))
                {
                    string strKind = Array.Find(_astrBlockKinds, k => strLine.Contains(k));
                    uBlock = (strKind == null) ? null : new CBlock { Kind = strKind };
                    if (uBlock != null) lstBlocks.Add(uBlock);
                    continue;
                }
                int iEquals = strLine.IndexOf('=');
                if (uBlock == null || iEquals < 0) continue;
                string strValue = strLine.Substring(iEquals + 1).Trim().Trim('"');
                switch (strLine.Substring(0, iEquals).Trim())
                {
                    case "Block_Index": uBlock.StartIndex = (ushort)ParseNumber(strValue); break;
                    case "Block_Tag": uBlock.Tag = strValue; break;
                    case "DD_Item": uBlock.DDItem = (uint)ParseNumber(strValue); break;
                    case "Num_Of_Parms": uBlock.NumParams = (ushort)ParseNumber(strValue); break;
                }
            }
            return lstBlocks;
        }

        /// <summary>
        /// The directory (one object at the S-OD's first index): a header of six words (reserved,
        /// revision, number of directory objects, number of entries, entry of the first composite
        /// list reference, number of those), then two-word entries: per block kind the first block
        /// entry and the block count, per block its start index and parameter count. Each block's
        /// record (62 bytes: tag, DD item id at 36, parameter count at 54, the rest zero) is
        /// read-only at its start index.
        /// </summary>
        private void AddDirectory(List<CBlock> lstBlocks)
        {
            List<ushort> lstWords = new List<ushort> { 0, 1, 1, (ushort)(_astrBlockKinds.Length + lstBlocks.Count), 1, (ushort)_astrBlockKinds.Length };
            List<ushort> lstBlockEntries = new List<ushort>();
            foreach (string strKind in _astrBlockKinds)
            {
                List<CBlock> lstOfKind = lstBlocks.FindAll(b => b.Kind == strKind);
                lstWords.Add((ushort)(_astrBlockKinds.Length + 1 + lstBlockEntries.Count / 2));
                lstWords.Add((ushort)lstOfKind.Count);
                foreach (CBlock uBlock in lstOfKind)
                {
                    lstBlockEntries.Add(uBlock.StartIndex);
                    lstBlockEntries.Add(uBlock.NumParams);
                    byte[] abRecord = new byte[62];
                    Encoding.ASCII.GetBytes(uBlock.Tag.PadRight(32).Substring(0, 32)).CopyTo(abRecord, 0);
                    PutUInt(abRecord, 36, 4, uBlock.DDItem);
                    PutUInt(abRecord, 54, 2, uBlock.NumParams);
                    Add(uBlock.StartIndex, 0, abRecord, true);
                }
            }
            lstWords.AddRange(lstBlockEntries);
            byte[] abDirectory = new byte[lstWords.Count * 2];
            for (int i = 0; i < lstWords.Count; i++) PutUInt(abDirectory, i * 2, 2, lstWords[i]);
            Add(_cnFirstIndexSOD, 0, abDirectory, true);
        }

        private void Add(uint nIndex, uint nSubIndex, byte[] abValue, bool bReadOnly)
        {
            _dictObjects[Key(nIndex, nSubIndex)] = new CObject { Value = abValue, ReadOnly = bReadOnly };
        }

        private static ulong Key(uint nIndex, uint nSubIndex)
        {
            return ((ulong)nIndex << 32) | nSubIndex;
        }

        /// <summary>
        /// The value of a .ddt VAR on the device: "hex:" bytes as they are, strings (DDS types 9,
        /// 10, 11, 19) blank-padded to the size, float and double IEEE-754, other numbers as
        /// integers; all big-endian in size bytes.
        /// </summary>
        private static byte[] Encode(int iType, int iSize, string strValue)
        {
            byte[] abValue = new byte[iSize];
            if (strValue.StartsWith("hex:"))
            {
                for (int i = 0; i < iSize; i++) abValue[i] = Convert.ToByte(strValue.Substring(4 + 2 * i, 2), 16);
            }
            else if (iType == 9 || iType == 10 || iType == 11 || iType == 19)
            {
                Encoding.ASCII.GetBytes(strValue.PadRight(iSize).Substring(0, iSize)).CopyTo(abValue, 0);
            }
            else
            {
                double dValue = ParseNumber(strValue);
                byte[] abNumber = (iType == 4) ? BitConverter.GetBytes((float)dValue) : (iType == 5) ? BitConverter.GetBytes(dValue) : null;
                if (abNumber == null)
                {
                    PutUInt(abValue, 0, iSize, (ulong)(long)dValue);
                }
                else
                {
                    if (BitConverter.IsLittleEndian) Array.Reverse(abNumber);
                    abNumber.CopyTo(abValue, 0);
                }
            }
            return abValue;
        }

        /// <summary>A decimal (maybe negative or with a fraction) or 0x hex number.</summary>
        private static double ParseNumber(string strNumber)
        {
            return strNumber.StartsWith("0x") ? Convert.ToUInt64(strNumber.Substring(2), 16) : double.Parse(strNumber, CultureInfo.InvariantCulture);
        }

        /// <summary>Puts the low iSize bytes of the value big-endian at the position.</summary>
        private static void PutUInt(byte[] abData, int iPosition, int iSize, ulong nValue)
        {
            for (int i = iSize - 1; i >= 0; i--, nValue >>= 8) abData[iPosition + i] = (byte)nValue;
        }
        #endregion
    }
}
