/*
 * Maps profile numbers to short block names through a single shared instance. GetInstance creates
 * that instance on its first call, and the private constructor fills a Hashtable once with every
 * entry. GetProfileName looks a number up in that table and returns null for a number it does not
 * hold.
 */
using System;
using System.Collections;

namespace DeviceDriver
{
    public class CProfileNames
    {
        /// <summary>
        /// Stays null until the first GetInstance call, which creates the only instance that later
        /// calls return.
        /// </summary>
        private static CProfileNames _Instance = null;
        private Hashtable _ProfileNameTable;

        public static CProfileNames GetInstance()
        {
            if (_Instance == null)
            {
                _Instance = new CProfileNames();
            }

            return _Instance;
        }

        /// <summary>
        /// Keys are boxed ints, so the parameter must stay int, because a boxed ushort of the same
        /// value would not match. For example, 0x0108 gives "PID", and an unlisted number gives
        /// null through the indexer and the as cast.
        /// </summary>
        public string GetProfileName(int profileNumber)
        {
            return _ProfileNameTable[profileNumber] as string;
        }

        /// <summary>
        /// Hashtable.Add throws ArgumentException on a repeated key, so each number may appear only
        /// once, or construction fails.
        /// </summary>
        private CProfileNames()
        {
            _ProfileNameTable = new Hashtable();

            //Device blocks
            _ProfileNameTable.Add(0x0101, "AI");
            _ProfileNameTable.Add(0x0102, "AO");
            _ProfileNameTable.Add(0x0103, "DI");
            _ProfileNameTable.Add(0x0104, "DO");
            _ProfileNameTable.Add(0x0105, "BG");
            _ProfileNameTable.Add(0x0106, "ML");
            _ProfileNameTable.Add(0x0107, "PD");
            _ProfileNameTable.Add(0x0108, "PID");
            _ProfileNameTable.Add(0x0109, "RA");
            _ProfileNameTable.Add(0x010A, "CS");
            _ProfileNameTable.Add(0x010B, "RB");
            _ProfileNameTable.Add(0x011B, "DC");
            _ProfileNameTable.Add(0x011C, "OS");
            _ProfileNameTable.Add(0x011D, "SC");
            _ProfileNameTable.Add(0x011E, "LL");
            _ProfileNameTable.Add(0x011F, "DT");
            _ProfileNameTable.Add(0x0120, "IT");
            _ProfileNameTable.Add(0x0121, "PI");
            _ProfileNameTable.Add(0x0122, "CAO");
            _ProfileNameTable.Add(0x0123, "CDO");
            _ProfileNameTable.Add(0x0124, "SOPID");
            _ProfileNameTable.Add(0x0125, "SPG");
            _ProfileNameTable.Add(0x0126, "IS");
            _ProfileNameTable.Add(0x0127, "AR");
            _ProfileNameTable.Add(0x0128, "CALA");
            // Insertion order has no effect on lookup, so this entry's position among the others
            // does not matter.
            _ProfileNameTable.Add(0x0135, "CALD");
            _ProfileNameTable.Add(0x0129, "TMR");
            _ProfileNameTable.Add(0x012A, "AAL");
            _ProfileNameTable.Add(0x012B, "DAL");
            _ProfileNameTable.Add(0x012C, "AHI");
            _ProfileNameTable.Add(0x012D, "DHI");
            _ProfileNameTable.Add(0x012E, "MDI");
            _ProfileNameTable.Add(0x012F, "MDO");
            _ProfileNameTable.Add(0x0130, "MAI");
            _ProfileNameTable.Add(0x0131, "MAO");
            // Obsolete Device Blocks
            _ProfileNameTable.Add(0x010D, "AP");
            _ProfileNameTable.Add(0x010F, "BP");
            _ProfileNameTable.Add(0x0111, "DP");
            _ProfileNameTable.Add(0x0113, "FL");
            _ProfileNameTable.Add(0x0115, "PR");
            _ProfileNameTable.Add(0x0117, "RL");
            _ProfileNameTable.Add(0x011A, "TEMP");
        }
    }
}
