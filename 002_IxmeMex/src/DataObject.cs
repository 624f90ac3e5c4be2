/*
 * Connects an SDK's attribute observers to menu data objects, and supplies a designer converter
 * for tooltip values. ToolTipInfoConverter turns a ToolTipInfo into a plain string, an XML ToolTip
 * element or an InstanceDescriptor for code serialization, and parses those strings back. CEData
 * holds each item's identity, access type, SDK manager, parent link and keyed child list. Its
 * SetObserver looks up the item's object observer by access and identifier, attaches the item as
 * callback, and records observer and handle in parallel arrays. Subclasses size those arrays,
 * choose the watched attributes in SetParameters, number each attribute in SetObserverType, and
 * store incoming values in Update under the same numbers; Release detaches observers before the
 * base clears references and unhooks the item from its parent.
 */
namespace IxmeMex
{
    using System;
    using VelledexCollectionLayer;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.IO;
    using System.Xml;
    using SDKTYPELIBLib;
    using NETXP_XPDDSDK1MANAGERLib;
    using Logger;
    using UserInterfaceBase;
    using System.Windows.Forms;
    using System.ComponentModel.Design.Serialization;
    using System.Reflection;
    using System.Text;
    using System.ComponentModel;


    /// <summary>
    /// Lets a ToolTipInfo be typed as one string in a property grid, expanded into its parts, and
    /// written into designer code; GetCreateInstanceSupported returning true makes the designer
    /// rebuild the value through CreateInstance after a part is edited.
    /// </summary>
    public class ToolTipInfoConverter : ExpandableObjectConverter 
    {
        /// <summary>
        /// Only string input is handled here; other source types go to ExpandableObjectConverter.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) 
        {
            if (sourceType == typeof(string)) 
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// InstanceDescriptor is accepted so designer serialization can emit a constructor call;
        /// string output is already allowed by the base TypeConverter.
        /// </summary>
        public override bool CanConvertTo(
            ITypeDescriptorContext context, 
            Type destinationType) 
        {
            if (destinationType == typeof(InstanceDescriptor)) 
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }
		
        /// <summary>
        /// Accepts two string forms: a ToolTip XML element, matched by a case-insensitive prefix,
        /// whose Text, Caption and Icon attributes are read, or any other text, which becomes the
        /// tooltip text itself. For example "Save file" gives Text "Save file", an empty caption
        /// and icon kind None.
        /// </summary>
        public override object ConvertFrom(
            ITypeDescriptorContext context,
            System.Globalization.CultureInfo info, 
            object value) 
        {
            if (value is string)
            {                    
                string sText            = String.Empty;
                string sCaption         = String.Empty;
                string sIconKind        = String.Empty;

                string sStringValue = (string)value;

                // Upper-casing makes only the prefix test case-insensitive; the attribute names
                // below are still matched exactly.
                if (sStringValue.ToUpper().StartsWith("<TOOLTIP"))
                {
                    try
                    {
                        using (StringReader reader = new StringReader(sStringValue))
                        {
                            XmlTextReader xtr = new XmlTextReader(reader);
                            try
                            {
                                // One Read moves onto the first node, the element, so only its
                                // attributes are read and any child content is ignored.
                                xtr.Read();
                                if (xtr.HasAttributes)
                                {
                                    for (int i = 0; i < xtr.AttributeCount; i++)
                                    {
                                        xtr.MoveToAttribute(i);
                                        // IsInterned returns the interned instance for a name
                                        // equal to a literal such as "Text" and null otherwise, so
                                        // unknown attribute names match no case and are skipped.
                                        switch (String.IsInterned(xtr.Name))
                                        {
                                            case "Text":
                                                sText = xtr.Value;
                                                break;
                                            case "Caption":
                                                sCaption = xtr.Value;
                                                break;
                                            case "Icon":
                                                sIconKind = xtr.Value;
                                                break;
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                xtr.Close();
                            }
                        }
                    }
                    catch
                    {
                        // Malformed XML is not reported: the whole input string is kept as the
                        // tooltip text.
                        sText = sStringValue;
                    }
                }
                else
                {
                    sText = sStringValue;
                }

                // An empty text, whether the string was empty or the element had no Text
                // attribute, yields ToolTipInfo.Empty and discards any caption or icon that was
                // read.
                if (sText == String.Empty)
                {
                    return ToolTipInfo.Empty;
                }
                else
                {
                    ToolTipIconKind eToolTipIconKind = ToolTipIconKind.None;
                    // IsDefined with a string checks for an exact, case-sensitive member name, so
                    // a missing, numeric or misspelled Icon value leaves the kind at None instead
                    // of reaching Enum.Parse.
                    if (Enum.IsDefined(typeof(ToolTipIconKind), sIconKind))
                    {
                        eToolTipIconKind = (ToolTipIconKind)Enum.Parse(typeof(ToolTipIconKind), sIconKind);
                    }
                    return new ToolTipInfo(sText, sCaption, eToolTipIconKind);
                }
            }
            // Non-string values fall to the base converter, which throws when it cannot convert
            // them.
            return base.ConvertFrom(context, info, value);
        }
        /// <summary>
        /// Produces the shortest string ConvertFrom reads back: empty text gives an empty string,
        /// text without caption gives the bare text, and only text plus caption produces XML.
        /// </summary>
        public override object ConvertTo(
            ITypeDescriptorContext context, 
            System.Globalization.CultureInfo culture, 
            object value, 
            Type destinationType)
        {
            if (value is ToolTipInfo) 
            {
                if (destinationType == typeof(string))
                {
                    ToolTipInfo oToolTipInfo = (ToolTipInfo)value;

                    if (oToolTipInfo.Text == String.Empty) 
                    {
                        return String.Empty;
                    }

                    // With no caption the icon kind is not written either, so an icon is only
                    // carried in string form when a caption is set.
                    if (oToolTipInfo.Caption == String.Empty)
                    {
                        return oToolTipInfo.Text;
                    }

                    // For Text "Save" and Caption "File" with icon None this writes <ToolTip
                    // Text="Save" Caption="File" />; XmlTextWriter escapes quotes and angle
                    // brackets inside the values.
                    StringBuilder sb = new StringBuilder();
                    using (StringWriter writer = new StringWriter(sb))
                    {
                        XmlTextWriter xtw = new XmlTextWriter(writer);
                        try
                        {
                            xtw.WriteStartElement("ToolTip");
                            xtw.WriteAttributeString("Text", oToolTipInfo.Text);
                            xtw.WriteAttributeString("Caption", oToolTipInfo.Caption);
                            if (oToolTipInfo.IconKind != ToolTipIconKind.None) 
                            {
                                xtw.WriteAttributeString("Icon", oToolTipInfo.IconKind.ToString());
                            }
                            xtw.WriteEndElement();
                        }
                        finally
                        {
                            // Closing the writer flushes the element into sb before sb is read
                            // below.
                            xtw.Close();
                        }
                    }
                    return sb.ToString();
                }
                else if (destinationType == typeof(InstanceDescriptor)) 
                {
                    // Builds constructor arguments and their types in step, choosing the one-,
                    // two- or three-argument ToolTipInfo constructor by how many parts are set; a
                    // later part is included only when every earlier one is.
                    ToolTipInfo oToolTipInfo = (ToolTipInfo)value;
                    ArrayList oArguments = new ArrayList();
                    ArrayList oParameterTypes = new ArrayList();
                    if (oToolTipInfo.Text != String.Empty) 
                    {
                        oParameterTypes.Add(typeof(string));
                        oArguments.Add(oToolTipInfo.Text);
                        if (oToolTipInfo.Caption != String.Empty) 
                        {
                            oParameterTypes.Add(typeof(string));
                            oArguments.Add(oToolTipInfo.Caption);
                            if (oToolTipInfo.IconKind != ToolTipIconKind.None) 
                            {
                                oParameterTypes.Add(typeof(ToolTipIconKind));
                                oArguments.Add(oToolTipInfo.IconKind);
                            }
                        }
                    }
                    else 
                    {
                        // Empty text still needs a constructor, so the one-argument form with an
                        // empty string is emitted.
                        oParameterTypes.Add(typeof(string));
                        oArguments.Add(String.Empty);
                    }
                    // GetConstructor is given the exact parameter types collected above, so
                    // ToolTipInfo must declare a constructor with that signature for each of the
                    // three cases.
                    return new InstanceDescriptor(
                        typeof(ToolTipInfo).GetConstructor((Type[])oParameterTypes.ToArray(typeof(Type))),
                        oArguments.ToArray(typeof(object)));
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Called by the designer with the edited sub-property values keyed by property name. The
        /// most specific overload whose key is present is chosen, reading Text and Caption
        /// alongside it; with none of the three keys the result is ToolTipInfo.Empty.
        /// </summary>
        public override object CreateInstance(
            ITypeDescriptorContext context, 
            IDictionary propertyValues) 
        {
            if (propertyValues.Contains("IconKind"))
            {
                return new ToolTipInfo(
                    (string)propertyValues["Text"], 
                    (string)propertyValues["Caption"], 
                    (ToolTipIconKind)propertyValues["IconKind"]);
            }
            else if(propertyValues.Contains("Caption"))
                {
                    return new ToolTipInfo (
                        (string)propertyValues ["Text"], 
                        (string)propertyValues ["Caption"]);
                }
                else if (propertyValues.Contains ("Text"))
                    {
                        return new ToolTipInfo((string)propertyValues["Text"]);
                    }
            return ToolTipInfo.Empty;
        } // CreateInstance


        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }

    /// <summary>
    /// Abstract base for a data item that receives SDK attribute change callbacks and asynchronous
    /// results, hidden from COM by ComVisible(false). Subclasses supply the observer layout through
    /// SetParameters, SetObserverType and Update.
    /// </summary>
    [Guid("B2502CEF-4B0D-4d69-A0B3-7716539AA647")]
        [ComVisible(false)]
    public abstract class CEData : IDisposable, ISDKObserverCallback ,IXPAsyncStatusCallback, IRelease
    {
		/// <summary>
		/// Used with eAccess to look the item up in the SDK manager, and as this item's key when
		/// Release removes it from its parent's child list.
		/// </summary>
		public string sIdentifier;

		public enumMenuType  eStyle;
		public bool bValidity;
		public string  sLabel;
	    public string  sValue;
	    public string sMinValue1;
	    public string sMinValue2;
		public string sMaxValue1;
	    public string sMaxValue2;
		public string sHelp;
	    public bool ReadOnly;
	    public bool ReadOnlyQualifier;
	    public bool NoLabelQualifier;
	    public bool NoUnitQualifier;
	    public bool InLineQualifier;
	    public string sDisplayFormat;
	    public string sEditFormat;
	    public ArrayList sGridData;
	    public string sHeight;
	    public string sWidth;
		/// <summary>
		/// Holds the raw menu item array last received from the SDK; subclasses clear it in
		/// Release.
		/// </summary>
		public System.Array oMenuItem=null;
		public enumSDKVariableType eType = new enumSDKVariableType();
		public enumSDKObserverStatusType eStatus = new enumSDKObserverStatusType();
		public enumSDKAccessType eAccess;

		/// <summary>
		/// Static, so one data layer reference is shared by every item.
		/// </summary>
		public static IDataLayer ioDataLayer =null;
		public ISDKManager ioISDKManager = null;
		/// <summary>
		/// Parallel to iObserverHandle: slot i holds the attribute observer whose attach handle is
		/// in iObserverHandle[i]; subclasses size both in SetParameters.
		/// </summary>
		public ISDKObserver[] ioSDKObservers = null;
		public int[] iObserverHandle = null;
		public CEData oParent = null;
		public CDataLayer oCDataLayer = null; 
		public CKeyedList oMenuChildCollection = null;
		public object[] oErrorInformation = null;

		/// <summary>
		/// Observer number chosen by SetObserverType for the most recent SetObserver call and
		/// passed to Attach.
		/// </summary>
		int iVariableObserver = 0;
		/// <summary>
		/// Receives OnAsyncResult notifications when set; while null, results are dropped.
		/// </summary>
		public CBaseAsync oBaseAsync = null;

		/// <summary>
		/// Creates the child list on first use; the returned flag is whatever the list's AddIfNew
		/// reports for this key.
		/// </summary>
		public bool AddChild (string sKey, CEData oCEDataValue)
		{
			bool bStatus = false;
			if (oMenuChildCollection == null)
			{
				oMenuChildCollection =new CKeyedList ();
			}
			bStatus = oMenuChildCollection.AddIfNew(sKey, oCEDataValue);
			return bStatus;
		}

		public bool ModifyChild (string sKey, CEData oCEDataValue)
		{
			bool bStatus = false;
			if (oMenuChildCollection == null)
			{
				oMenuChildCollection = new CKeyedList();
			}
			bStatus = oMenuChildCollection.ModifyChild(sKey, oCEDataValue);
			return bStatus ;
		}

		/// <summary>
		/// Expects oMenuChildCollection to exist already; unlike AddChild and ModifyChild it does
		/// not create it.
		/// </summary>
		public void RemoveChild(string sKey)
		{
			if (oMenuChildCollection.ContainsKey(sKey))
			{
				oMenuChildCollection.Remove(sKey);
			}
		}

		/// <summary>
		/// Looks up the object ID from eAccess and sIdentifier, then the object observer, then the
		/// standard attribute observer of the given type; each missing link returns false, and
		/// exceptions are logged and also return false. On success this item is attached as
		/// callback and the observer enabled, with observer and handle written through the refs,
		/// normally into one slot of ioSDKObservers and iObserverHandle.
		/// </summary>
		public bool SetObserver(ref ISDKObserver ioSdkAttributeObserver, ref int iHandleObserver, enumSDKStdAttributeObserver eObserverType) 
		{
			bool bStatus = true;
		    ISDKObjectObserver ioObjectObserver = null;
		    // Runs before the lookup so a subclass override decides the number Attach receives;
		    // the base version returns 0.
		    iVariableObserver = SetObserverType(eObserverType);

			try
			{
				ISDKDDObjectID ioObjectID = ioISDKManager.GetObjectID(eAccess, sIdentifier);
				if (ioObjectID != null)
				{
					ioObjectObserver = (ISDKObjectObserver) ioISDKManager.GetObjectObserver(ioObjectID);
					if (ioObjectObserver != null)
					{
						ioSdkAttributeObserver = (ISDKObserver) ioObjectObserver.GetStdAttributeObserver(eObserverType);
						if (ioSdkAttributeObserver != null)
						{
							iHandleObserver = ioSdkAttributeObserver.Attach(iVariableObserver, this);
							// The handle returned by Attach is the one Enable here, and Disable
							// and Detach in ClearObserver, operate on.
							ioSdkAttributeObserver.Enable(iHandleObserver);
						}
						else 
						{
							bStatus = false;
						}
					}
					else
					{
						bStatus = false;
					}
				}
				else
				{
					bStatus = false;
				}
			}
			catch(Exception ex) 
			{
				bStatus = false;
				CLog.AddToErrorLog(ex.ToString(),"[CEData - " + MethodInfo.GetCurrentMethod().Name + "] : ");
			}
			return bStatus;
		}

		/// <summary>
		/// Disables before detaching, then resets the caller's observer to null and handle to -1 so
		/// a second call does nothing. A slot that was never attached keeps a null observer and is
		/// skipped, even though its handle defaults to 0.
		/// </summary>
		public void ClearObserver(ref ISDKObserver ioSdkAttributeObserver, ref int iObserverHandle)
		{
			try
			{
				if ((ioSdkAttributeObserver != null) && (iObserverHandle > -1))
				{
					ioSdkAttributeObserver.Disable(iObserverHandle);
					ioSdkAttributeObserver.Detach(iObserverHandle);
					ioSdkAttributeObserver = null;
					iObserverHandle = -1;
				}
			}
			catch(Exception ex) 
			{
				CLog.AddToErrorLog(ex.ToString(),"[CEData - " + MethodInfo.GetCurrentMethod().Name + "] : ");
			}
		}

		/// <summary>
		/// Clears one slot of the parallel arrays; an index outside them throws inside the try and
		/// is only logged.
		/// </summary>
		public void ClearIndividualObserver(int iObserverIndex)
		{
			try
			{
				if ((ioSDKObservers != null) && (iObserverHandle != null))
				{
					ClearObserver(ref ioSDKObservers[iObserverIndex], ref iObserverHandle[iObserverIndex]);
				}
			}
			catch(Exception ex) 
			{
				CLog.AddToErrorLog(ex.ToString(),"[CEData - " + MethodInfo.GetCurrentMethod().Name + "] : ");
			}
		}

		/// <summary>
		/// Copy, GetControl, SetParameters, SetObserverType and Update do nothing in the base; each
		/// subclass overrides the ones it uses.
		/// </summary>
		public virtual void Copy(CEData oDataOld)
		{
		}

		public virtual System.Windows.Forms.Control GetControl()
		{
			return null;
		}

		public virtual void SetParameters()
		{
		}

		public virtual int SetObserverType(enumSDKStdAttributeObserver eObserverType)
		{
			return 0;
		}	

		/// <summary>
		/// Explicit interface implementation, so callers must cast to IDisposable; disposal runs
		/// the virtual Release, letting a subclass detach its observers first.
		/// </summary>
		void IDisposable.Dispose()
		{
			Dispose(true);
		}

	    protected void Dispose (bool disposing)
		{
			if (disposing)
			{
				Release();
			}
		}

		/// <summary>
		/// Drops the manager and observer arrays without detaching them, so subclasses detach their
		/// slots before calling this. Removing the item from its parent's child list by sIdentifier
		/// keeps the parent from holding a released item.
		/// </summary>
		public virtual  void Release()
		{
		    try
		    {
				ioISDKManager = null;
				ioSDKObservers = null;
				iObserverHandle = null;
				if (oParent != null)
				{
				    oParent.RemoveChild(sIdentifier);
				}
				if (oMenuChildCollection != null)
				{
					oMenuChildCollection.Clear();
				}
				oMenuChildCollection = null;
				oBaseAsync = null;
				oCDataLayer = null;
				oErrorInformation = null;
		    }
		    catch(Exception ex) 
		    {
				CLog.AddToErrorLog(ex.ToString(),"[CEData - " + MethodInfo.GetCurrentMethod().Name + "] : ");
		    }
		}

		/// <summary>
		/// Callback for a changed attribute value; subclasses switch on the same numbers their
		/// SetObserverType assigns.
		/// </summary>
		public virtual void Update(int hObserver, object varNewValue)
		{

		}
		
		/// <summary>
		/// Forwards an asynchronous result to oBaseAsync; subclasses also call it themselves, with
		/// ID 0 and the item as value, when a key attribute arrives.
		/// </summary>
		public void OnAsyncResult(int AsyncObjectID, object Value, bool bSuccess)
		{
			if (this.oBaseAsync != null)
			{
				this.oBaseAsync.OnAsyncResult( AsyncObjectID, Value, bSuccess);
			}
		}
    }

	/// <summary>
	/// Chart axis watching six attributes, stored into sLabel, sHelp, sMinValue, sMaxValue,
	/// sScaling and sConstUnit.
	/// </summary>
	public class CEAxis : CEData
	{
		public string sMinValue;
		public string sMaxValue;
		public string sScaling;
		public string sConstUnit;

		/// <summary>
		/// Builds an item for the same SDK object as oDataParent: identifier, access, manager and
		/// flags are copied, and its parent becomes oDataParent's parent, so it sits beside rather
		/// than under the item it was made from. Observers are attached at once.
		/// </summary>
		public CEAxis(CEData oDataParent)
		{
			sIdentifier = oDataParent.sIdentifier;
			eAccess = oDataParent.eAccess;
			ioISDKManager = oDataParent.ioISDKManager;
			oParent = oDataParent.oParent;
			ReadOnly = oDataParent.ReadOnly;
			eType = oDataParent.eType;
			bValidity = oDataParent.bValidity;

			eStyle = enumMenuType.CHART ;          
			oMenuChildCollection = new CKeyedList();
			oCDataLayer = CDataLayer.Instance();

			SetParameters();
		}

		/// <summary>
		/// Builds a child axis for a separate identifier under oDataParent; when bObserverExists is
		/// true no observers are attached, so the observer arrays stay null and Release skips them.
		/// </summary>
		public CEAxis (CEData oDataParent , string sIdentifierValue, bool bObserverExists)
		{
			sIdentifier = sIdentifierValue;
			eAccess = oDataParent.eAccess;
			ioISDKManager = oDataParent.ioISDKManager;
			oParent = oDataParent;
			ReadOnly = oDataParent.ReadOnly;
			eType = oDataParent.eType;
			bValidity = oDataParent.bValidity;
			oMenuChildCollection = new CKeyedList();
			oCDataLayer = CDataLayer.Instance();
			if (!bObserverExists)
			{
				SetParameters();
			}
		}

		/// <summary>
		/// Copies only style, label, validity and parent; this item's observers and stored values
		/// are kept.
		/// </summary>
		public override void Copy(CEData oCDataLayerOld)
		{
			eStyle = oCDataLayerOld.eStyle;
			sLabel = oCDataLayerOld.sLabel;
			bValidity = oCDataLayerOld.bValidity;
			oParent =oCDataLayerOld.oParent ;
		}

		/// <summary>
		/// Slot numbers match SetObserverType, so for example the eSSADOXMAX observer sits in slot
		/// 3 and its changes land in Update case 3. The label observer is attached only when no
		/// label is known yet; otherwise slot 0 stays null.
		/// </summary>
		public override void SetParameters()
		{
			ioSDKObservers = new ISDKObserver[6];	        
			iObserverHandle = new int[6];

			SetObserver(ref ioSDKObservers[1], ref iObserverHandle[1], enumSDKStdAttributeObserver.eSSADDLABEL);
			if ((sLabel  == "") || (sLabel == null))
			{
				SetObserver(ref ioSDKObservers[0], ref iObserverHandle[0], enumSDKStdAttributeObserver.eSSADLABEL);
			}
			SetObserver(ref ioSDKObservers[5], ref iObserverHandle[5], enumSDKStdAttributeObserver.eSSADCONSTUNIT);
			SetObserver(ref ioSDKObservers[4], ref iObserverHandle[4], enumSDKStdAttributeObserver.eSSADSCALING);
			SetObserver(ref ioSDKObservers[2], ref iObserverHandle[2], enumSDKStdAttributeObserver.eSSADOXMIN);
			SetObserver(ref ioSDKObservers[3], ref iObserverHandle[3], enumSDKStdAttributeObserver.eSSADOXMAX);
		}

		/// <summary>
		/// Maps each watched attribute to the slot and Update case it uses; -1 marks an attribute
		/// this class does not watch.
		/// </summary>
		public override int SetObserverType(enumSDKStdAttributeObserver eObserverType)
		{
			int iVarObserver =0;
			if (eObserverType == enumSDKStdAttributeObserver.eSSADLABEL)
			{
				iVarObserver = 0;
			}
			else if (eObserverType == enumSDKStdAttributeObserver.eSSADDLABEL)
			{
				iVarObserver = 1;
			}
			else if (eObserverType == enumSDKStdAttributeObserver.eSSADOXMIN)
			{
				iVarObserver = 2;
			}
			else if (eObserverType == enumSDKStdAttributeObserver.eSSADOXMAX)
			{
				iVarObserver = 3;
			}
			else if (eObserverType == enumSDKStdAttributeObserver.eSSADSCALING)
			{
				iVarObserver = 4;
			}
			else if (eObserverType == enumSDKStdAttributeObserver.eSSADCONSTUNIT)
			{
				iVarObserver = 5;
			}
			else 
			{
				iVarObserver = -1;
			}
			return iVarObserver;
		}

		/// <summary>
		/// Detaches all six slots before base.Release drops the arrays; ClearObserver skips slots
		/// that were never attached.
		/// </summary>
		public override void Release()
		{
			try
			{
				if ((ioSDKObservers != null) && (iObserverHandle != null))
				{
					for(int i = 0; i < 6; i++)
					{
						ClearObserver(ref ioSDKObservers[i], ref iObserverHandle[i]);
					}
				}
				oMenuItem =null;
			}
			catch(Exception ex)
			{
				CLog.AddToErrorLog(ex.ToString(),"[CEAxis -" + MethodInfo.GetCurrentMethod().Name + "] : ");
			}
			base.Release();
		}

		/// <summary>
		/// Null values are ignored and conversion errors are logged. Case 1 stores into sHelp, and
		/// case 3, the maximum, also reports through OnAsyncResult.
		/// </summary>
		public override void Update(int iObserver, object oVarNewValue)
		{
			try
			{
				if (oVarNewValue != null)
				{
					switch(iObserver)
					{
						case 0:
						{
							sLabel = Convert.ToString(oVarNewValue);
							break;
						}
						case 1:
						{
							sHelp = Convert.ToString(oVarNewValue);
							break;
						}
						case 2:
						{
							sMinValue = Convert.ToString(oVarNewValue);
							break;
						}
						case 3:
						{
							sMaxValue = Convert.ToString(oVarNewValue);
							OnAsyncResult(0, this, true);
							break;
						}
						case 4:
						{
							sScaling = Convert.ToString(oVarNewValue);
							break;
						}
						case 5:
						{
							sConstUnit = Convert.ToString(oVarNewValue);
							break;
						}
					}
				}
			}
			catch(Exception ex)
			{
			    CLog.AddToErrorLog(ex.ToString(),"[CEAxis -" + MethodInfo.GetCurrentMethod().Name + "] : ");
			}
		}
	}
		
	/// <summary>
	/// Chart item watching two attributes; a chart type change builds the chart's objects through
	/// the data layer.
	/// </summary>
	public class CEChart : CEData
	{
		public string sType;
		public string sHeight;
		public enumSDKDDChartType eChartType;
            public Control oControl=null;

		/// <summary>
		/// Always made as a child of oDataParent with validity true; when the parent is itself a
		/// chart with a control, the same control instance is shared by reference.
		/// </summary>
		public CEChart(CEData oDataParent , string sIdentifierValue)
		{
			sIdentifier = sIdentifierValue;
			eAccess = oDataParent.eAccess;
			ioISDKManager = oDataParent.ioISDKManager;
			eStyle = enumMenuType.CHART ;
			oParent = oDataParent;
			bValidity = true;
                if (oDataParent is CEChart )
                {
                    if(((CEChart)oDataParent).oControl != null)
                    {
                        this.oControl = ((CEChart)oDataParent).oControl;
                    }
                }
			oCDataLayer = CDataLayer.Instance();
								
			SetParameters();
		}

		public override void Copy(CEData oCDataLayerOld)
		{
			eStyle = oCDataLayerOld.eStyle;
			sLabel = oCDataLayerOld.sLabel;
			bValidity = oCDataLayerOld.bValidity;
			oParent =oCDataLayerOld.oParent ;
		}

		public override System.Windows.Forms.Control GetControl()
		{
			return oControl;
		}

		/// <summary>
		/// Slot 0 watches eSSCHERECORDTEMP, whose updates are ignored in Update; slot 1 watches the
		/// chart type only while sType is empty or null.
		/// </summary>
		public override void SetParameters()
		{
			ioSDKObservers = new ISDKObserver[2];	        
			iObserverHandle = new int[2];

			SetObserver(ref ioSDKObservers[0], ref iObserverHandle[0], enumSDKStdAttributeObserver.eSSCHERECORDTEMP);
			if ((sType == string.Empty) || (sType == null))
			{
				SetObserver(ref ioSDKObservers[1], ref iObserverHandle[1], enumSDKStdAttributeObserver.eSSCHTYPE);
			}
		}

		/// <summary>
		/// Numbers match the slots and Update cases; -1 for anything else.
		/// </summary>
		public override int SetObserverType(enumSDKStdAttributeObserver eObserverType)
		{
			int iVarObserver =0;

			if (eObserverType == enumSDKStdAttributeObserver.eSSCHERECORDTEMP)
			{
				iVarObserver = 0;
			}
			else if (eObserverType == enumSDKStdAttributeObserver.eSSCHTYPE)
			{
				iVarObserver = 1;
			}
			else 
			{
				iVarObserver = -1;
			}
			return iVarObserver;
		}

		/// <summary>
		/// Only the control reference is dropped; the control itself is not disposed here.
		/// </summary>
		public override void Release()
		{
			try
			{
				if ((ioSDKObservers != null) && (iObserverHandle != null))
				{
					for(int i = 0; i < 2; i++)
					{
						ClearObserver(ref ioSDKObservers[i], ref iObserverHandle[i]);
                        }
				}
                    oControl = null;
                }
			catch(Exception ex)
			{
			    CLog.AddToErrorLog(ex.ToString(),"[CEChart - " + MethodInfo.GetCurrentMethod().Name + "] : ");
			}
			base.Release();
		}

		/// <summary>
		/// Case 1 converts the raw value to enumSDKDDChartType with Enum.ToObject, which accepts
		/// any integral value even if it names no member, then asks the data layer to create the
		/// matching chart objects for this item; a non-integral value throws and is logged.
		/// </summary>
		public override void Update(int iObserver, object oVarNewValue)
		{
			try
			{
				if (oVarNewValue != null)
				{
					switch(iObserver)
					{
						case 0:
						{
							break;
						}
						case 1:
						{
							eChartType = (enumSDKDDChartType)Enum.ToObject(typeof(enumSDKDDChartType), oVarNewValue);
		                    oCDataLayer.CreateChartObjects( eChartType , this);
							break;
						}
					}
				}
			}
			catch(Exception ex)
			{
			    CLog.AddToErrorLog(ex.ToString(),"[CEChart - " + MethodInfo.GetCurrentMethod().Name + "] : ");
			}
		}
    }
	
	/// <summary>
	/// Chart item of the hBar kind watching eight attributes: label, help, height, width, length,
	/// cycle time, menu items and validity.
	/// </summary>
	public class CEChart_hBar : CEData
	{
		public string sType;
		public string sHeight;
		public string sCycleTime;
		public string sWidth;
		public string sLength;
		public string sMin;
		public string sMax;

		/// <summary>
		/// Like the first CEAxis constructor, it describes the same SDK object as oDataParent but
		/// is placed under oDataParent's parent and keeps its style; validity starts true until the
		/// validity observer reports.
		/// </summary>
		public CEChart_hBar(CEData oDataParent)
		{
			sIdentifier = oDataParent.sIdentifier;
			eAccess = oDataParent.eAccess;
			ioISDKManager = oDataParent.ioISDKManager;
			oParent = oDataParent.oParent;
			ReadOnly = oDataParent.ReadOnly;
			eType = oDataParent.eType;
			bValidity = true;
			eStyle = oDataParent.eStyle;
			oMenuChildCollection = new CKeyedList();
			oCDataLayer = CDataLayer.Instance();

			SetParameters();
		}

		/// <summary>
		/// Help and label are watched only when not yet known; the other six attributes are watched
		/// on every call, with slot numbers matching SetObserverType and Update.
		/// </summary>
		public override void SetParameters()
		{
			ioSDKObservers = new ISDKObserver[8];	        
			iObserverHandle = new int[8];

			if ((sHelp == "") || (sHelp == null))
			{
				SetObserver(ref ioSDKObservers[1], ref iObserverHandle[1], enumSDKStdAttributeObserver.eSSDDCHHELP);
			}
			if ((sLabel == "") || (sLabel == null))
			{
				SetObserver(ref ioSDKObservers[0], ref iObserverHandle[0], enumSDKStdAttributeObserver.eSSDDCHLABEL);
			}
			SetObserver(ref ioSDKObservers[7], ref iObserverHandle[7], enumSDKStdAttributeObserver.eSSDDCHACCVALID);
			SetObserver(ref ioSDKObservers[2], ref iObserverHandle[2], enumSDKStdAttributeObserver.eSSDDCHRECHEIGHT);
			SetObserver(ref ioSDKObservers[3], ref iObserverHandle[3], enumSDKStdAttributeObserver.eSSDDCHRECWIDTH);
			SetObserver(ref ioSDKObservers[4], ref iObserverHandle[4], enumSDKStdAttributeObserver.eSSDDCHRECHLENGTH);
			SetObserver(ref ioSDKObservers[5], ref iObserverHandle[5], enumSDKStdAttributeObserver.eSSDDCHCYCLETIMEW);
			SetObserver(ref ioSDKObservers[6], ref iObserverHandle[6], enumSDKStdAttributeObserver.eSSDDCHMENUITEM);
		}
		public override int SetObserverType(enumSDKStdAttributeObserver eObserverType)
		{
			int iVarObserver =0;

			if (eObserverType == enumSDKStdAttributeObserver.eSSDDCHLABEL)
			{
				iVarObserver = 0;
			}
			else if (eObserverType == enumSDKStdAttributeObserver.eSSDDCHHELP)
			{
				iVarObserver = 1;
			}
			else if (eObserverType == enumSDKStdAttributeObserver.eSSDDCHRECHEIGHT)
			{
				iVarObserver = 2;
			}
			else if (eObserverType == enumSDKStdAttributeObserver.eSSDDCHRECWIDTH)
			{
				iVarObserver = 3;
			}
			else if (eObserverType == enumSDKStdAttributeObserver.eSSDDCHRECHLENGTH)
			{
				iVarObserver = 4;
			}
			else if (eObserverType == enumSDKStdAttributeObserver.eSSDDCHCYCLETIMEW)
			{
				iVarObserver = 5;
			}
			else if (eObserverType == enumSDKStdAttributeObserver.eSSDDCHMENUITEM)
			{
				iVarObserver = 6;
			}
			else if (eObserverType == enumSDKStdAttributeObserver.eSSDDCHACCVALID)
			{
				iVarObserver = 7;
			}
			else 
			{
				iVarObserver = -1;
			}
			return iVarObserver;
		}

		/// <summary>
		/// Detaches all eight slots before base.Release drops the arrays.
		/// </summary>
		public override void Release()
		{
			try
			{
				if ((ioSDKObservers != null) && (iObserverHandle != null))
				{
					for(int i = 0; i < 8; i++)
					{
						ClearObserver(ref ioSDKObservers[i], ref iObserverHandle[i]);
					}
				}
				oMenuItem =null;
			}
			catch(Exception ex)
			{
			    CLog.AddToErrorLog(ex.ToString(),"[CEChart_hBar - " + MethodInfo.GetCurrentMethod().Name + "] : ");
			}
			base.Release();
		}

		public override void Update(int iObserver, object oVarNewValue)
		{
			try
			{
				if (oVarNewValue !=null)
				{
					switch(iObserver)
					{
						case 0:
						{
							sLabel = Convert.ToString(oVarNewValue);
							break;
						}
						case 1:
						{
							sHelp =  Convert.ToString(oVarNewValue);
							break;
						}
						case 2:
						{
							sHeight = Convert.ToString(oVarNewValue);
							break;
						}
						case 3:
						{
							sWidth = Convert.ToString(oVarNewValue);
							break;
						}
						case 4:						
						{
							sLength = Convert.ToString(oVarNewValue);
							break;
						}
						case 5:
						{
							sCycleTime = Convert.ToString(oVarNewValue);
							break;
						}
						case 6:
						{
							// Each element must be an ISDKDDObjectReference and is passed to the
							// data layer with this item as parent; completion is reported only
							// after the whole array is processed, while a wrong element type
							// throws, is logged and skips OnAsyncResult.
							oMenuItem = (System.Array)oVarNewValue;
							for(int i = 0; i < oMenuItem.GetLength(0); ++i)
							{
								oCDataLayer.NextLevelObjectReference((ISDKDDObjectReference)oMenuItem.GetValue(i), this);
							}
							OnAsyncResult(0, this, true);
							break;
						}
						case 7:
						{
							// Validity changes are also reported through OnAsyncResult.
							bValidity = Convert.ToBoolean(oVarNewValue);
							OnAsyncResult(0, this, true);
							break;
						}
					}
				}
			}
			catch(Exception ex)
			{
			    CLog.AddToErrorLog(ex.ToString(),"[CEChart_hBar - " + MethodInfo.GetCurrentMethod().Name + "] : ");
			}
		}
    }
}
