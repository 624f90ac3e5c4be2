namespace DeviceDriver
{
    using System;
    using System.Collections;
    using CoDIA.Infrastructure.Logging;
    using System.Text;
    using CoDIA.Infrastructure.DesignByContract;
    using System.Collections.Generic;

    /// <summary>
    /// Cares about all the ddl symbols defined in <see cref="SDDSymbol"/>.
    /// </summary>
    public partial class CSymbolicNames
    {
        /// <summary>
        /// Dictionary containing all symbolname -> ddid mappings.
        /// </summary>
        private Hashtable _htSymbols;

        /// <summary>
        /// Reference counting per DD
        /// </summary>
        private int _InstanceCount;

        /// <summary>
        /// DD specific symbol table cache
        /// </summary>
        private static Hashtable _SymbolicNamesCache = new Hashtable();

        /// <summary>
        /// Prefix of TLONames (symbols) that create static text items
        /// </summary>
        private static string _StaticTextTLONamePrefix = "__DDC_STATICTEXT_";

        /// <summary>
        /// Starts with no registrations; the count is raised only through
        /// GetAndRegisterDeviceTypeInstance.
        /// </summary>
        public CSymbolicNames()
        {
            this._htSymbols = new Hashtable();
            this._InstanceCount = 0;
        }

        /// <summary>
        /// Retrieves a SymbolicNames instance.
        /// </summary>
        /// <param name="deviceDriver">The currently loaded device type.</param>
        /// <returns>The requested instance or null on error.</returns>
        /// <remarks>This is a singleton, because symbolic names must be device specific, ddl is loaded as 'shared am ...' .</remarks>
        public static unsafe CSymbolicNames GetAndRegisterDeviceTypeInstance(CDeviceDriver deviceDriver)
        {
            DbC.RequireParameterNotNull(typeof(CSymbolicNames), deviceDriver);
            CSymbolicNames retVal = null;

            // One shared instance exists per manufacturer, device, device revision and dd revision
            // combination. Every register must be paired with an unregister on the same key.
            string key = CreateSymbolicNamesCacheKey(deviceDriver);
            lock (_SymbolicNamesCache.SyncRoot)
            {
                retVal = _SymbolicNamesCache[key] as CSymbolicNames;
                if (retVal == null)
                {
                    CDDLibReaderFileSystem reader = deviceDriver.GetDDLibReaderFileSystem();
                    retVal = reader.LoadSymbolicNames(deviceDriver);
                    if (retVal == null)
                    {
                        // A failed load throws and leaves no cache entry, so the next call retries
                        // the load.
                        throw new InvalidOperationException("CSymbolicNames::GetAndRegisterDeviceTypeInstance: Failed to load symbolic manes.");
                    }

                    _SymbolicNamesCache.Add(key, retVal);
                }

                // The native interpreter loads the device type only for the first registration.
                if (retVal._InstanceCount == 0)
                {
                    COFCInterpreterNative.LoadDeviceType(deviceDriver.GetOFCInterpreter(), deviceDriver.ManufacturerId, deviceDriver.DeviceTypeId, deviceDriver.DeviceRevisionId, deviceDriver.DDRevisionId);
                }

                retVal._InstanceCount++;
            }

            return retVal;
        }

        /// <summary>
        /// Releases the SymbolicNames instance.
        /// </summary>
        /// <param name="deviceDriver">The currently loaded device type.</param>
        public static unsafe void UnregisterDeviceTypeInstance(CDeviceDriver deviceDriver)
        {
            DbC.RequireParameterNotNull(typeof(CSymbolicNames), deviceDriver);

            string key = CreateSymbolicNamesCacheKey(deviceDriver);
            lock (_SymbolicNamesCache.SyncRoot)
            {
                CSymbolicNames symbolicNames = _SymbolicNamesCache[key] as CSymbolicNames;
                if (symbolicNames == null)
                {
                    throw new InvalidOperationException("CSymbolicNames::UnregisterDeviceTypeInstance: Failed to find symbolic manes.");
                }

                symbolicNames._InstanceCount--;
                // The last unregister unloads the native device type and drops the cache entry, so
                // the next register reloads the symbols.
                if (symbolicNames._InstanceCount == 0)
                {
                    COFCInterpreterNative.UnloadDeviceType(deviceDriver.GetOFCInterpreter(), deviceDriver.ManufacturerId, deviceDriver.DeviceTypeId, deviceDriver.DeviceRevisionId, deviceDriver.DDRevisionId);
                    _SymbolicNamesCache.Remove(key);
                }
            }
        }

        private static string CreateSymbolicNamesCacheKey(CDeviceDriver deviceDriver)
        {
            StringBuilder keyBuilder = new StringBuilder();

            // Fixed-width hex fields: 6 digits for the manufacturer, 4 for the device, 2 and 2 for
            // the revisions. For example, 0x1A2B, 0x0C, 1, 3 gives 001a2b000c0103. Values wider
            // than their field widen the string and could make two different combinations produce
            // the same key.
            keyBuilder.AppendFormat("{0:x6}", deviceDriver.ManufacturerId);
            keyBuilder.AppendFormat("{0:x4}", deviceDriver.DeviceTypeId);
            keyBuilder.AppendFormat("{0:x2}", deviceDriver.DeviceRevisionId);
            keyBuilder.AppendFormat("{0:x2}", deviceDriver.DDRevisionId);

            return keyBuilder.ToString();
        }

        /// <summary>
        /// Check if tloName is a TLOName that creates a static text item
        /// </summary>
        /// <param name="tloName">TLO Name to check</param>
        /// <returns>True if tloName represents a static text</returns>
        public static bool IsStaticTextTLOName(string tloName)
        {
            bool retVal = false;

            if (null != tloName)
            {
                // The comparison is culture-sensitive, because StartsWith is called without a
                // StringComparison.
                retVal = tloName.StartsWith(_StaticTextTLONamePrefix);
            }

            return retVal;
        }

        /// <summary>
        /// Build TLO Name to create a static text item
        /// </summary>
        /// <param name="staticText">Text of static item</param>
        /// <returns>TLO Name that represent the static text</returns>
        public static string CreateStaticTextTLOName(string staticText)
        {
            // Inverse of IsStaticTextTLOName; the text follows the prefix unchanged.
            return _StaticTextTLONamePrefix + staticText;
        }

        /// <summary>
        /// Translates the hardcoded constants of well known structures to names
        /// that are used by the CoDIA framework.
        /// </summary>
        private string GetTLONameOfHandcraftedItem(uint itemid)
        {
            string name;
            switch (itemid)
            {
                case 0xF0000002:
                    name = "HANDCRAFTED_BLOCK_METHODS_MENU";
                    break;
                case 0xF0000000:
                    name = "HANDCRAFTED_BLOCK_ROOT_MENU";
                    break;
                case 0xF0000001:
                    name = "HANDCRAFTED_BLOCK_REVIEW_MENU";
                    break;
                case 0xF0000003:
                    name = "HANDCRAFTED_DEVICE_ROOT_MENU";
                    break;
                case 0xFF00000F:
                    name = "HANDCRAFTED_BLOCK_NIVIEW_MENU";
                    break;
                default:
                    // Unknown ids fall back to lowercase hex, for example 0x1f.
                    name = string.Format("0x{0:x}", itemid);
                    break;
            }

            return name;
        }
    }
}
