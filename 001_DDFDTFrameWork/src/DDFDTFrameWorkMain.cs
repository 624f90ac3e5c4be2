/*
 * Implements a COM-visible device DTM on top of a generic base class. The constructor wires up a
 * communication object, a business object, a license client, an SDK manager and a host resource,
 * and ReleaseComponents tears them down again. Catalog requests run through a license check:
 * HandleIDtmInformation_GetInformation caches the result in a flag, GenerateDeviceName reads it,
 * and UncheckLicense clears it. Version, date and custom naming come from a schema-validated XML
 * file beside the assembly, and a shutdown timeout comes from the registry. When no date is
 * configured, the date falls back to the link timestamp in the assembly's own PE header.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using CodeWrights.ACF;
using CodeWrights.BaseDefinitions;
using CodeWrights.Communication;
using CodeWrights.Communication.FFH1;
using CodeWrights.JobManager;
using CodeWrights.Tracer;
using Microsoft.Win32;

using DeviceDriverAccess;
using CWGenericBase;
using DeviceDriverAccess.Types;
using SydaTec.DDSDK1Manager;

namespace DDFDTFrameWork
{
	/// <summary>
	/// The ProgId and Guid here equal DTM_PROGID and DTM_CLASSID, which the registration functions
	/// and RegistryKeyParameterRead use, so they must be changed together.
	/// </summary>
	[ProgId("DDFDTFrameWork.DTMFF_WELVAZA")]
	[ComVisible(true)]
	[Guid("1CBC32AB-52FB-46c9-A506-DB7CC586C8D2")]
	public class DDFDTFrameWorkMain : CWGenericBase.DDDeviceDTMWithoutOnlineDataDTM
	{
		public const string DTM_CLASSID = "1CBC32AB-52FB-46c9-A506-DB7CC586C8D2";
		public const string DTM_PROGID = "DDFDTFrameWork.DTMFF_WELVAZA";

		// Device specific settings
		private const string _cstrDtmDeviceName = "DTM-FOUNDATION fieldbus"; 
		private const string _cstrVendorName = "Velledex";
		private const string _cstrVendorNameSuffix = "";
		private const string _cstrDeviceNamePrefix = "";
		/// <summary>
		/// Placed between device name and revision by GenerateDeviceName, so name "A" with revision
		/// 2 becomes "A Rev 2"; the prefix and addition are empty.
		/// </summary>
		private const string _cstrDeviceNameSuffix = " Rev ";
		private const string _cstrDeviceNameAddition = "";
		/// <summary>
		/// Used as both name and information for a catalog entry only when the user is unlicensed
		/// and the device type has no name.
		/// </summary>
		private const string _cstrUnlicensedDeviceTypeNameInCatalog = "FOUNDATION fieldbus not licensed";
		private const string _cstrUnlicensedDeviceTypeVendorInCatalog = "Velledex";
		private const string _cstrDeveloperKey = "iDTM-FF_WELVAZA";

		// ESPT related strings
		private const string _cstrProgIdGUI = "iDTM.FF.SDKMODULE.EDDUI.WELVAZA";
		private const string _cstrProgIdAboutBox = "CodeWrights.AboutBox.CiDTMFF_WELVAZA_AboutBox";
		
		// Custom Plug in strings
		private const string _cstrCustomerGUIContainerProgId = "CWGUICONTAINER.iDTMGUIContainer";
		private const string _cstrCustomerGUIContainerClassId = "2C64BCAE-AC10-4f0f-B5BA-719A7AC93ABF";

		private const string _cstrDeviceTypeInformationSuffix = "";
		private const string _cstrExportModuleOffline = "standardModuleOfflinePrint";
		private const string _cstrExportModuleOnline = "standardModuleOnlinePrint";
		private const string _cstrSDKManagerComponentName = "SDKManager";
		/// <summary>
		/// Device driver variable looked up in OnConfigured to receive the host locale.
		/// </summary>
		private const string _cstrHostLocaleVarName = "__DDC_ADDONS.0.__DDC__HOSTLOCALE";
		private const string _cstrLicenseServerName = "CWLicenseServer2";
		/// <summary>
		/// HKLM key that must already exist; the trigger value is written into it but the key is
		/// never created.
		/// </summary>
		private const string _cstrRegistryPathToFCUpdateCatalog = @"SOFTWARE\NORTEZO\FMP\Service Tools\Device Catalog";
		private const string _cstrRegistryKeyToFCUpdateCatalog = @"FMPFrameUpdated";
		private const string _cstrRegistryValueToFCUpdateCatalog = @"1";

		/// <summary>
		/// Root under which RegistryKeyParameterRead appends protocol name, ProgId and sub-device
		/// type.
		/// </summary>
		private const string _cstrRegistryKeyParameterRootPath = @"SOFTWARE\DDConverter";

		/// <summary>
		/// Windows API returning the user's geographic ID for the given geo class; OnConfigured
		/// passes class 16.
		/// </summary>
		[DllImport("kernel32.dll")]
		public static extern int GetUserGeoID(int geoClass);

		/// <summary>
		/// Created in the constructor, given the device driver in OnConfigured, released and nulled
		/// in ReleaseComponents.
		/// </summary>
		private CHostResource _HostResource = null;

		// The 'create time' of the dtm dll converted to local time.
		public readonly DateTime DTM_DATE;

		// The variable is set by CheckLicenseForCatalog() and reset by UncheckLicense() which always
		// enclose the calls to GenerateDeviceName().
		private bool _bIsLicensedForCatalog = false;

		/// <summary>
		/// Wraps ExecuteJob; cleared in ReleaseComponents.
		/// </summary>
		private CodeWrights.JobManager.delAsyncJobExecute _delJobExecuter;

		private DDFDTFrameWorkComm _Comm;
		private CWDDBusinessObject _BO;

		#region Private Members
		private CLicense2 _uLicense;
		/// <summary>
		/// Used as a set of currently open ActiveX function IDs: keys are IDs, values are always
		/// null.
		/// </summary>
		private HybridDictionary _OpenFunctions = new HybridDictionary();
		#endregion

		public DDFDTFrameWorkMain()
		{
			// Determine the DTM date
			DTM_DATE = GetDtmDate();
						
			// Create business objects
			_Comm = new DDFDTFrameWorkComm();
			_BO = new CWDDBusinessObject();
			
			// Initialize components 
			if (InitializeComponents(_Comm, _BO) == false)
			{
				// A failed initialization is only reported; construction continues.
				Events.OnErrorMessage("Environment could not be initialized!");
			}
			
			// Initialize License
			_uLicense = new CLicense2(this, _cstrLicenseServerName);
			License = _uLicense;
			
			// Create a CSDKManager Instance
			DDSDKManager uManager = new DDSDKManager();
			uManager.MaxReconnectCount = 4;

			// Add the component to the pool of the dtm.
			Components.AddComponent(_cstrSDKManagerComponentName, uManager);

			// define the HOST access.
			this._HostResource = new CHostResource();

			Resource.SetResourceManager(this._HostResource);

			Configuration.TriggerGCOnShutDown = true;
			Configuration.AuditTrailEnabled = false;
			Configuration.IsInterpreterDTM = true;
			_delJobExecuter = new CodeWrights.JobManager.delAsyncJobExecute(ExecuteJob);
		}

		#region ComRegisterFunction
		/// <summary>
		/// Registration and unregistration both write the same value "1" into the trigger key.
		/// </summary>
		[ComRegisterFunctionAttribute] 
		public static void RegisterClass(string strKey)
		{
			// Register CWBaseDTM
			CWBaseDTM.RegisterAll(strKey, DTM_CLASSID);			
			// Register FieldCare update catalog trigger in registry
			SetFieldCareUpdateCatalogTrigger();
		}
		[ComUnregisterFunctionAttribute] 
		public static void UnregisterClass(string strKey)
		{
			// Unregister CWBaseDTM
			CWBaseDTM.UnregisterAll(strKey, DTM_CLASSID);
			// Unregister FieldCare update catalog trigger in registry
			SetFieldCareUpdateCatalogTrigger();
		}
		/// <summary>
		/// Register FieldCare update catalog trigger in registry
		/// </summary>
		private static void SetFieldCareUpdateCatalogTrigger()
		{
			// Opened writable; returns null when the key is absent, in which case nothing is
			// written.
			RegistryKey writePath = Registry.LocalMachine.OpenSubKey(_cstrRegistryPathToFCUpdateCatalog, true);
			if (writePath != null)
			{
				writePath.SetValue(_cstrRegistryKeyToFCUpdateCatalog, _cstrRegistryValueToFCUpdateCatalog);
				writePath.Close();
			}
		}
		#endregion

		protected override void OnConfigured()
		{	
			// Any failure in the locale step is swallowed, so a driver without the locale variable
			// does not stop configuration.
			try
			{
				string strLocale = "";				
				int lLocaleType = 16;	// GEOCLASS_NATION
				// The ID becomes "0X" plus at least two hex digits, e.g. 244 gives "0XF4", which
				// matches no test and leaves 0x409; since the string always starts with "0X", only
				// the first comparison can ever match.
				strLocale = "0X" + GetUserGeoID(lLocaleType).ToString("X2");

				int lLocale = 0x409;	// default = en_US
				if (strLocale.ToUpper() == "0X7A" || strLocale.ToUpper() == "JPN" || strLocale.ToUpper() == "JP") 
				{
					lLocale = 0x0411;	// ja
				}

				// A zero TLO or attribute ID skips the write.
				short iTLO = this.DeviceDriver.GetTLOId(_cstrHostLocaleVarName);
				if (iTLO != 0)
				{
					int iTLOAttr = this.DeviceDriver.GetTLOAttributeId(iTLO, (short)eAttributeIndex.kValue);
					if (iTLOAttr != 0)
					{
						this.DeviceDriver.ValueMenuItemSetValue(iTLOAttr, 
							eOnOfflineIdx.ON_LINE_IDX, lLocale, null);
					}
				}
			}
			catch {}

			// The host resource created in the constructor receives the driver here.
			_HostResource.DeviceDriver = this.DeviceDriver;

			ActiveX.AddDelegate(new DelegateActiveXChange(OnActiveXChanged));

			// A missing key leaves ReleaseTimeOut unchanged; a non-integer value is traced and
			// also leaves it unchanged.
			string tmpString = RegistryKeyParameterRead("TimeOutToForceShutdown");
			if (tmpString != null) 
			{
				try
				{
					Configuration.ReleaseTimeOut	= System.Convert.ToInt32(tmpString); 
				}
				catch
				{
					Tracer.Trace((TRACE_MODULE)TRACE_SELECTION.TRC_CONFIG, TRACE_LEVEL.TRCL_ERROR, 
						"+-> invalid value in Windows Registry Key 'TimeOutToForceShutdown' !!");
				}
			}
			// Called last, after locale, host driver, ActiveX delegate and timeout are in place.
			base.OnConfigured();
		}

		/// <summary>
		/// Reads
		/// HKLM\SOFTWARE\DDConverter\&lt;SDKProtocolName&gt;\DDFDTFrameWork.DTMFF_WELVAZA\&lt;SubDeviceType&gt;;
		/// returns null when the key or value is missing, or when the value is not a string, since
		/// the failed cast is caught.
		/// </summary>
		protected string RegistryKeyParameterRead(string ParameterName) 
		{
			string strRetVal = null;
			string subPath = _cstrRegistryKeyParameterRootPath + "\\" + 
				this._Comm.XMLConverter.SDKProtocolName + "\\" + 
				DTM_PROGID + @"\" + this.DeviceDriver.SubDeviceType;
			Tracer.Trace((TRACE_MODULE)TRACE_SELECTION.TRC_CONFIG, 
				TRACE_LEVEL.TRCL_ERROR, "check Windows Registry Key : '" + subPath + @"\" + ParameterName + "'");
			RegistryKey actualKey = Registry.LocalMachine.OpenSubKey(subPath);
			if (actualKey != null) 
			{ 
				try 
				{
					// The value name is upper-cased, so "TimeOutToForceShutdown" is looked up as
					// "TIMEOUTTOFORCESHUTDOWN".
					strRetVal = (string)actualKey.GetValue(ParameterName.ToUpper());
					Tracer.Trace((TRACE_MODULE)TRACE_SELECTION.TRC_CONFIG, 
						TRACE_LEVEL.TRCL_ERROR, "+-> Windows Registry Key found: '" + ParameterName + "' = '" + strRetVal + "'");
				}
				catch
				{
					Tracer.Trace((TRACE_MODULE)TRACE_SELECTION.TRC_CONFIG, TRACE_LEVEL.TRCL_ERROR, 
						"+-> reading value from Windows Registry Key '" + ParameterName + "' failed !!");
				}
			};
			return strRetVal;
		}

		/// <summary>
		/// Releases license, job delegate, host resource and business objects before the base; the
		/// null checks make a second call skip the license and host release.
		/// </summary>
		protected override bool ReleaseComponents()
		{

			if(_uLicense != null)
			{
				_uLicense.Dispose();
				_uLicense = null;
			}

			_delJobExecuter = null;

			// reset access to the HOST.
			if (this._HostResource != null)
			{
				this._HostResource.Release();
				this._HostResource = null;		
			}

			this._Comm = null;
			this._BO = null;
			
			return base.ReleaseComponents();
		}
		
		#region Response Methods
		protected override void HandleIDtmInformation_GetInformation(ref InformationInfo DtmInfo)
		{
			DtmInfo.Initialize(_cstrDtmDeviceName, _cstrVendorName, DTMACCESS.DEVICE_DTM, GetVersionString(), DTM_DATE);

			// Increases the speed of plant asset management by caching the information if a license
			// exists for every device type in the catalogue.
			// The result is buffered and used again when GenerateDeviceName() is called.
			CheckLicenseForCatalog(_cstrDtmDeviceName);
			// The finally block runs UncheckLicense even if building the type info throws, so the
			// cached flag never stays true and the license client is detached.
			try
			{
                // The vendor shown depends on the license result cached just above.
                DeviceTypeInfo uInfo = new DeviceTypeInfo(_cstrDtmDeviceName,
                    ((_bIsLicensedForCatalog) ? (_cstrVendorName) : (_cstrUnlicensedDeviceTypeVendorInCatalog)),
                    string.Empty, string.Empty, string.Empty, DTMACCESS.DEVICE_DTM, GetVersionString(), DTM_DATE);
				uInfo.AddLanguage(LANGUAGE_ID.LANG_EN);
                uInfo.AddBusCategory(BUSCATEGORIES.PROTOCOL_CAT_FF, COMMTYPE.COMMTYPE_DIRECT);

				// Set device type icon
				string strIconPath = System.IO.Path.Combine(DtmDataPath, "Device" + ".ico");
				if(System.IO.File.Exists(strIconPath))
				{
					uInfo.SetIcon(strIconPath);
				}
				AddDeviceTypeAssemblies(ref DtmInfo, uInfo);
			}
			finally
			{
				UncheckLicense();
			}
		}

		/// <summary>
		/// Reports the same FOUNDATION fieldbus direct bus category as the catalog, adds H1 bus
		/// information and always succeeds.
		/// </summary>
		protected override bool CalculateParameters(ref ParameterInfo ParamInfo)
		{
			ParamInfo.Initialize(DtmDeviceName, ThisDeviceType.DeviceTypeVendor, DTMACCESS.DEVICE_DTM, GetVersionString(), DTM_DATE);
			ParamInfo.AddLanguage(LANGUAGE_ID.LANG_EN);
            ParamInfo.AddBusCategory(BUSCATEGORIES.PROTOCOL_CAT_FF, COMMTYPE.COMMTYPE_DIRECT);
            
			ParamInfo.BusInformation = new FFH1BusInformation();
			return true;
		}

		protected override bool CheckLicense(string strDtmDeviceName)
		{
			return CheckLicenseImpl(strDtmDeviceName);
		}

		/// <summary>
		/// Called before the Device Catalogue is displayed. Caches the information for the Device 
		/// Catalogue whether the user is licensed for all device types available. This method
		/// should speed up the plant asset management by avoiding multiple checks against the license
		/// server '<i>within</i>' the typically asynchronous calls to <c>GenerateDeviceName()</c>.
		/// </summary>
		private void CheckLicenseForCatalog(string strDtmDeviceName)
		{
			_bIsLicensedForCatalog = CheckLicenseImpl(strDtmDeviceName);
		}

		/// <summary>
		/// Checks whether the license for the device type is valid.
		/// </summary>
		/// <returns>
		/// <c>true</c> if the license is valid, <c>false</c> otherwise.
		/// </returns>
		private bool CheckLicenseImpl(string strDtmDeviceName)
		{					
			bool bIsLicensed = false;
			// IsLicensed is read only after AttachClient succeeds; a failed attach counts as
			// unlicensed.
			if (_uLicense.AttachClient(strDtmDeviceName, _cstrDeveloperKey, string.Empty, GetVersionString()) == true)
			{
				bIsLicensed = _uLicense.IsLicensed;
			}
			return bIsLicensed;
		}

		/// <summary>
		/// Releases the license which was acquired in <c>CheckLicense()</c>.
		/// </summary>
		protected override void UncheckLicense()
		{
			_bIsLicensedForCatalog = false;
			_uLicense.DetachClient();
		}

		/// <summary>
		/// Licensed example: DeviceName "X100", revision 3 and no custom name give "X100 Rev 3"
		/// with the type's own information; the result is true whenever licensed.
		/// </summary>
		protected override bool GenerateDeviceName(IDeviceType pDeviceType, ref string strDeviceName, ref string strDeviceTypeInformation)
		{
			bool bRetVal = false;
			if (_bIsLicensedForCatalog == true)
			{
				// If user has license: Either fetch the customer-specific device type name from the
				//	external configuration file or resort to the generic algorithm
				if (ParseConfigFileForBooleanSetting("UseCustomDeviceName", true))
				{
					bRetVal = CustomDefinitions.GenerateCustomDeviceName(pDeviceType, ref strDeviceName, ref strDeviceTypeInformation);
				}
				if (bRetVal == false)
				{
					strDeviceName = _cstrDeviceNamePrefix + 
						pDeviceType.DeviceName + _cstrDeviceNameSuffix + 
						pDeviceType.DeviceRevisionId + _cstrDeviceNameAddition;
					strDeviceTypeInformation = pDeviceType.Information + _cstrDeviceTypeInformationSuffix;

					bRetVal = true;
				}
			}
			else
			{
                // If User has no license: Generate device type name from scratch
				if ((pDeviceType.DeviceName == null) || (pDeviceType.DeviceName.Length == 0))
				{
					strDeviceName = _cstrUnlicensedDeviceTypeNameInCatalog;
					strDeviceTypeInformation = _cstrUnlicensedDeviceTypeNameInCatalog;
					bRetVal = true;
				}
				else
				{
					bRetVal = false;
				}
			}
			return bRetVal;
		}

		protected override void GenerateVendorName(IDeviceType pDeviceType, ref string strVendorName)
		{
			// The suffix is empty, so the vendor name passes through unchanged.
			strVendorName = pDeviceType.VendorName + _cstrVendorNameSuffix;
		}

		protected override bool HandleIDtmActiveXInformation_GetActiveXProgId(string functionCall,
			int iFunctionId, ref string ProgId)
		{
			// The base is called only for its return value; the ProgId is replaced by the
			// container's regardless.
			bool bRet = base.HandleIDtmActiveXInformation_GetActiveXProgId(functionCall, iFunctionId, ref ProgId);

			ProgId = _cstrCustomerGUIContainerProgId;

			return bRet;
		}

		protected override bool HandleIDtmActiveXInformation_GetActiveXGuid(string functionCall,
			int iFunctionId, ref string Guid)
		{
			// As with the ProgId, the GUID is always replaced by the container's class ID.
			bool bRet = base.HandleIDtmActiveXInformation_GetActiveXGuid(functionCall, iFunctionId, ref Guid);
			Guid = _cstrCustomerGUIContainerClassId;
			return bRet;
		}
		#endregion

		#region Customer Specific
		protected override string getCorrectedDeviceTypePath(string assemblyPath)
		{
			return CustomDefinitionsBase.OverrideDeviceTypeAssemblyPath(assemblyPath);
		}
		#endregion

		/// <summary>
		/// RecalculateFunctions runs only when the set of open function IDs actually changes; a
		/// repeated open or a close of an unknown ID does nothing.
		/// </summary>
		private void OnActiveXChanged(bool bOpened, int functionId, string instanceId, int nInstances)
		{
			if (bOpened == true)
			{
				if (_OpenFunctions.Contains(functionId) == false )
				{
					_OpenFunctions.Add(functionId, null);
					RecalculateFunctions(true);
				}
			}
			else
			{
				if (_OpenFunctions.Contains(functionId) == true )
				{
					_OpenFunctions.Remove(functionId);
					RecalculateFunctions(true);
				} 
			}
		}

		private string GetVersionString()
		{
			string versionString = null;

			versionString = ParseConfigFileForSetting("DtmVersion");

			if (versionString == null)
			{
				versionString = String.Format("{0}.{1:d2}.{2:d2}.{3:d2}", 
					AssemblyVersion.Major, AssemblyVersion.Minor, AssemblyVersion.Build, AssemblyVersion.Revision);
			}

			return versionString;
		}

		/// <summary>
		/// Uses "DtmDate" from the config file; a missing or unparsable value falls back to the PE
		/// link time. DateTime.Parse follows the current culture.
		/// </summary>
		private DateTime GetDtmDate()
		{
			string strDate = null;

			strDate = ParseConfigFileForSetting("DtmDate");

			if (strDate == null)
			{
				return DtmCompileDate();
			}
			else
			{
				try
				{
					return DateTime.Parse(strDate);
				}
				catch
				{
					return DtmCompileDate();
				}
			}
		}

		/// <summary>
		/// Returns the value attribute of the first Setting element whose name attribute equals the
		/// tag, or null. Any load, schema or validation error is rethrown as
		/// InvalidOperationException.
		/// </summary>
		private string ParseConfigFileForSetting(string strTagname)
		{
			string strRetVal = null;

			// The config folder sits beside the dll and is named after it without ".dll" (in any
			// case); the path keeps its case, as case-sensitive file systems need.
			string modulePathName = System.IO.Path.ChangeExtension(Assembly.GetExecutingAssembly().Location, null);

			// A null tag returns null without opening the file.
			if (strTagname != null)
			{
				string strConfigFilePath = System.IO.Path.Combine(modulePathName, "DT_DTMFF_WELVAZA/DT_DTMFF_WELVAZA/DTM-Configuration.xml");
				System.Xml.XmlReader reader = null;
				try
				{						
					//load xml config file
					reader = new System.Xml.XmlTextReader(strConfigFilePath) { XmlResolver = null };
					//load schema file for validation of xml config file
					string strConfigSchemaPath = System.IO.Path.Combine(modulePathName, "DT_DTMFF_WELVAZA/DT_DTMFF_WELVAZA/DTM-Configuration.xsd");
					System.IO.StreamReader schemaReader = null;

					try
					{
						schemaReader = new System.IO.StreamReader(strConfigSchemaPath);
						System.Xml.Schema.XmlSchema schema = System.Xml.Schema.XmlSchema.Read(schemaReader, null);
						// Validation happens while the loop below reads; with no handler attached,
						// a schema violation throws and is wrapped by the outer catch.
						System.Xml.XmlValidatingReader validatingReader = new System.Xml.XmlValidatingReader(reader);
						validatingReader.XmlResolver = null;
						validatingReader.Schemas.Add(schema);
						validatingReader.ValidationType = System.Xml.ValidationType.Schema;

						reader = validatingReader;
					}
					catch (Exception ex)
					{
						// This exception is caught by the outer catch and wrapped again, so
						// callers see it as the inner exception.
						throw new InvalidOperationException(string.Format("Failed to load configuration schema file {0}.", strConfigSchemaPath), ex);
					}
					finally
					{
						if (schemaReader != null)
						{
							schemaReader.Close();
						}
					}					

					//parse xml config file
					while (reader.Read())
					{
						if (reader.IsStartElement())
						{
							if (reader.Name == "Setting")
							{
								if (reader.HasAttributes)
								{
									string name = null;
									string value = null;
									// All attributes are visited, so their order in the element
									// does not matter.
									while (reader.MoveToNextAttribute())
									{
										if (reader.Name == "name")
										{
											name = reader.Value;
										}
										else if (reader.Name == "value")
										{
											value = reader.Value;
										}
									}
									// The first match ends the search; a matching Setting without
									// a value attribute yields null, and callers then use their
									// defaults.
									if (name == strTagname)
									{
										strRetVal = value;
										break;
									}
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					throw new InvalidOperationException(string.Format("Failed to load configuration file {0}.", strConfigFilePath), ex);
				}
				finally
				{
					if (reader != null)
					{
						reader.Close();
					}
				}
			}
			return strRetVal;
		}

		/// <summary>
		/// Case-insensitive "true" gives true ("TRUE" included), any other present value gives
		/// false, e.g. "yes"; an absent setting gives the default.
		/// </summary>
		private bool ParseConfigFileForBooleanSetting(string strTagname, bool defaultValue)
		{
			bool bRetVal = defaultValue;
			string tmpString = ParseConfigFileForSetting(strTagname);
			if (tmpString != null)
			{
				if (tmpString.ToLower().Equals("true"))
				{
					bRetVal = true;
				}
				else
				{
					bRetVal = false;
				}
			}
			return bRetVal;
		}

		/// <summary>
		/// Returns the upper-cased main module name of the current process, or an empty string.
		/// </summary>
		public string GetProcessName()
		{
			string strProcessName = string.Empty;
			Process myProcess = System.Diagnostics.Process.GetCurrentProcess();
			if (myProcess != null)
			{
				strProcessName = myProcess.MainModule.ModuleName;
			}
			if (strProcessName == null)
			{
				return string.Empty;
			}
			return strProcessName.ToUpper();
		}

		internal enum enumJob
		{
			JobOnlineDocumentation = 0
		}

		/// <summary>
		/// Only jobs whose exact type is JobOnlineDocumentation run a step; derived and other job
		/// types return false.
		/// </summary>
		private bool ExecuteJob(clsAsyncJob uAsyncJob, bool bSynchronous)
		{
			bool bRetVal = false;
			if (uAsyncJob.GetType() == typeof(JobOnlineDocumentation))
			{
				bRetVal = (uAsyncJob as JobOnlineDocumentation).ExecuteStep();
			}

			return bRetVal;
		}

		/// <summary>
		/// Mirrors the 20-byte COFF file header of a PE image; a struct's sequential layout lets
		/// PtrToStructure map the bytes in field order.
		/// </summary>
		struct _IMAGE_FILE_HEADER
		{
			public ushort Machine;
			public ushort NumberOfSections;
			public uint TimeDateStamp;
			public uint PointerToSymbolTable;
			public uint NumberOfSymbols;
			public ushort SizeOfOptionalHeader;
			public ushort Characteristics;
		};

		private DateTime DtmCompileDate()
		{
			DateTime retValue;
			retValue = new DateTime();

			string filePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
			// Large enough for the whole header (20 bytes) and for the 4-byte offset read first.
			byte[] tmp = new byte[System.Math.Max(
				System.Runtime.InteropServices.Marshal.SizeOf(typeof(_IMAGE_FILE_HEADER)),
				4)];

			using (System.IO.FileStream stream = new System.IO.FileStream(
				filePath, 
				System.IO.FileMode.Open, 
				System.IO.FileAccess.Read))
			{
				// Read position of 'pointer to PE header' (32 bit unsigned LE) from position 
				// 0x3C (60)
				stream.Position = 60;
				// The 32-bit little-endian value at 0x3C is the file offset of the PE signature.
				stream.Read(tmp, 0, 4);

				// Seek to PE header and skip 4 bytes to get the position of the
				// 'IMAGE_FILE_HEADER' where the 'time date stamp' can be found.
				stream.Position = BitConverter.ToUInt32(tmp, 0);
				stream.Read(tmp, 0, 4); // skip Pe signature ('PE00') 
				// After the 4-byte signature comes the file header, read in full into the buffer.
				stream.Read(tmp, 0, tmp.Length);
			}

			// Cast byte buffer to IMAGE_FILE_HEADER
			System.Runtime.InteropServices.GCHandle gch = 
				System.Runtime.InteropServices.GCHandle.Alloc(tmp,
				System.Runtime.InteropServices.GCHandleType.Pinned);
			try
			{
				_IMAGE_FILE_HEADER imgFileHdr = (_IMAGE_FILE_HEADER)
				System.Runtime.InteropServices.Marshal.PtrToStructure(
					gch.AddrOfPinnedObject(), 
					typeof(_IMAGE_FILE_HEADER));

				// seconds since 1970 (UTC) converted to local time
				retValue = TimeZone.CurrentTimeZone.ToLocalTime(
					new DateTime(1970, 1, 1) + new TimeSpan(imgFileHdr.TimeDateStamp * 10000000L));
			}
			finally
			{
				gch.Free();
			}
			return retValue;
		}
	}
}
