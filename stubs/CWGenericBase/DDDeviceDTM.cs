// Part of the stand-in for CWGenericBase (outside code: the CodeWrights DTM framework): the base
// classes of DD-interpreting device DTMs. They create and hold the instance's device driver and
// build the catalogue's device types from the device-type assemblies found in the DTM's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CodeWrights.Tracer;
using DeviceDriverAccess;

namespace CWGenericBase
{
    /// <summary>Common part of the DD device DTMs.</summary>
    public abstract class CWDDBaseDTM : CWBaseDTM
    {
        /// <summary>Type name of the device driver of the DD device DTMs.</summary>
        private const string _cstrDeviceDriverType = "DeviceDriver.CDeviceDriver, DeviceDriver";
        /// <summary>Folder of the DD library (device type folders) in the DTM's data folder.</summary>
        private const string _cstrDDLibraryFolder = "DDLibrary";

        /// <summary>The device driver of this instance (null before the instance is created).</summary>
        public IDeviceDriver DeviceDriver
        {
            get { return _DeviceDriver; }
        }

        /// <summary>
        /// Adds the DTM's device type to the catalogue, then one entry per device type found in
        /// the device-type assemblies that GenerateDeviceName names.
        /// </summary>
        protected void AddDeviceTypeAssemblies(ref InformationInfo DtmInfo, DeviceTypeInfo uDeviceTypeInfo)
        {
            DtmInfo.DeviceTypes.Add(uDeviceTypeInfo);
            foreach (IDeviceType pDeviceType in LoadDeviceTypes(getCorrectedDeviceTypePath(DtmDataPath)))
            {
                string strName = null;
                string strInformation = null;
                string strVendor = null;
                if (GenerateDeviceName(pDeviceType, ref strName, ref strInformation))
                {
                    GenerateVendorName(pDeviceType, ref strVendor);
                    DtmInfo.DeviceTypes.Add(uDeviceTypeInfo.Derive(strName, strVendor, strInformation, pDeviceType));
                }
            }
        }

        /// <summary>The device types of the assemblies (*.dll) in the folder.</summary>
        private IEnumerable<IDeviceType> LoadDeviceTypes(string strPath)
        {
            List<IDeviceType> lstTypes = new List<IDeviceType>();
            if (strPath == null || !Directory.Exists(strPath)) return lstTypes;
            foreach (string strFile in Directory.GetFiles(strPath, "*.dll"))
            {
                try
                {
                    foreach (Type tType in Assembly.LoadFrom(strFile).GetExportedTypes())
                    {
                        if (typeof(IDeviceType).IsAssignableFrom(tType) && !tType.IsAbstract && tType.GetConstructor(Type.EmptyTypes) != null)
                        {
                            lstTypes.Add((IDeviceType)Activator.CreateInstance(tType));
                        }
                    }
                }
                catch (Exception ex)
                {
                    Tracer.Trace(TRACE_MODULE.TRM_CONFIG, TRACE_LEVEL.TRCL_ERROR, "device type assembly " + strFile + ": " + ex.Message);
                }
            }
            return lstTypes;
        }

        /// <summary>
        /// The DD interpreter's device driver (found by type name) for the device type, with the
        /// DTM's data folder and the DD library in it; it is initialised (loads the device type's
        /// DD) before the instance gets it. A driver whose initialisation fails is none.
        /// </summary>
        protected override IDeviceDriver CreateDeviceDriver(DeviceTypeInfo pDeviceType)
        {
            Type tDriver = Type.GetType(_cstrDeviceDriverType);
            if (tDriver == null)
            {
                Tracer.Trace(TRACE_MODULE.TRM_CONFIG, TRACE_LEVEL.TRCL_ERROR, "device driver " + _cstrDeviceDriverType + " not found");
                return null;
            }
            object oDriver = Activator.CreateInstance(tDriver, pDeviceType.DeviceType, DtmDataPath, Path.Combine(DtmDataPath, _cstrDDLibraryFolder));
            if (!(bool)tDriver.GetMethod("Initialize", Type.EmptyTypes).Invoke(oDriver, null))
            {
                Tracer.Trace(TRACE_MODULE.TRM_CONFIG, TRACE_LEVEL.TRCL_ERROR, "device driver of '" + pDeviceType.Name + "' not initialised");
                return null;
            }
            return (IDeviceDriver)oDriver;
        }

        protected virtual bool GenerateDeviceName(IDeviceType pDeviceType, ref string strDeviceName, ref string strDeviceTypeInformation)
        {
            strDeviceName = pDeviceType.DeviceName;
            strDeviceTypeInformation = pDeviceType.Information;
            return !string.IsNullOrEmpty(strDeviceName);
        }

        protected virtual void GenerateVendorName(IDeviceType pDeviceType, ref string strVendorName)
        {
            strVendorName = pDeviceType.VendorName;
        }

        protected virtual string getCorrectedDeviceTypePath(string assemblyPath)
        {
            return assemblyPath;
        }
    }

    /// <summary>A DD device DTM with online data.</summary>
    public abstract class DDDeviceDTM : CWDDBaseDTM
    {
    }

    /// <summary>A DD device DTM that keeps no online data set of its own.</summary>
    public abstract class DDDeviceDTMWithoutOnlineDataDTM : CWDDBaseDTM
    {
    }
}
