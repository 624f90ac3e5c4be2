// Stand-in for an FDT frame application (a host program these machines lack). It does the frame's
// part and no more: creates the DTM by its ProgId, shows the catalogue, asks for an instance of
// the DTM's device type and reports the answer (the licence stand-in refuses every licence).
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using CWGenericBase;

namespace FrameStandIn
{
    public static class Program
    {
        private const string _cstrDtmProgId = "DDFDTFrameWork.DTMFF_WELVAZA";

        public static int Main(string[] args)
        {
            Type tDtm = FindByProgId(_cstrDtmProgId);
            if (tDtm == null)
            {
                Console.WriteLine("DTM " + _cstrDtmProgId + " is not installed.");
                return 1;
            }
            CWBaseDTM oDtm = (CWBaseDTM)Activator.CreateInstance(tDtm);
            oDtm.Events.ErrorMessage += strMessage => Console.WriteLine("DTM reports: " + strMessage);

            InformationInfo oCatalogue = oDtm.GetInformation();
            Console.WriteLine("Catalogue");
            Console.WriteLine("  DTM: " + oCatalogue.Name + " (" + oCatalogue.Vendor + "), version " + oCatalogue.Version + ", " + oCatalogue.Date.ToString("yyyy-MM-dd"));
            foreach (DeviceTypeInfo oType in oCatalogue.DeviceTypes)
            {
                Console.WriteLine("  Device type: " + oType.Name + " (" + oType.Vendor + "), version " + oType.Version + ", " + oType.Date.ToString("yyyy-MM-dd"));
            }
            if (oCatalogue.DeviceTypes.Count == 0)
            {
                return 1;
            }

            DeviceTypeInfo oRequested = oCatalogue.DeviceTypes[0];
            Console.WriteLine("Instance of '" + oRequested.Name + "' requested.");
            bool bCreated = oDtm.InitNew(oRequested);
            Console.WriteLine(bCreated ? "Instance created." : "Instance refused: no licence.");
            oDtm.Release();
            return 0;
        }

        /// <summary>The type registered under the ProgId, in the loaded assemblies or the
        /// assemblies beside this program.</summary>
        private static Type FindByProgId(string strProgId)
        {
            string strFolder = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string strFile in Directory.GetFiles(strFolder, "*.dll"))
            {
                try
                {
                    foreach (Type tType in Assembly.LoadFrom(strFile).GetExportedTypes())
                    {
                        ProgIdAttribute oProgId = Attribute.GetCustomAttribute(tType, typeof(ProgIdAttribute), false) as ProgIdAttribute;
                        if (oProgId != null && oProgId.Value == strProgId) return tType;
                    }
                }
                catch (Exception)
                {
                    // not a loadable .NET assembly: it holds no DTM
                }
            }
            return null;
        }
    }
}
