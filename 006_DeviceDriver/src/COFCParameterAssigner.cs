using System;
using DeviceDriverAccess.Types;
using DeviceDriverAccess;
using int8 = System.SByte;
using int16 = System.Int16;
using int32 = System.Int32;

namespace DeviceDriver
{
    /// <summary>
    /// Central class for assigning variable results obtained from the DevDescr VM to CoDIA internal data structures.
    /// Singleton.
    /// </summary>
    public class COFCParameterAssigner
    {
        private static COFCParameterAssigner _Instance = null;

        /// <summary>
        /// Lazily created and without a lock, so two threads calling this at the same time could
        /// each build an instance.
        /// </summary>
        public static COFCParameterAssigner GetInstance()
        {
            if (_Instance == null)
                _Instance = new COFCParameterAssigner();

            return _Instance;
        }

        private COFCParameterAssigner() { }
    }
}
