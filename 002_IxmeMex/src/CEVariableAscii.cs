/*
 * Represents a text variable built from a generic CEVariable, edited through a CETextBoxCtrl. The
 * constructor copies identity, access, type, style, validity and two qualifiers from that
 * variable, then registers eight observers. Update stores help, label, legal characters, a maximum
 * element value, handling, error information and a display format. It calls OnAsyncResult after
 * legal-character, handling and error-info changes. Read-only state combines the handling flags
 * with the parent variable's current READ_ONLY qualifier, which is read again on every handling
 * update.
 */
using SDKTYPELIBLib;
using System;
using System.Windows.Forms;
using IxmeMex.Controls;
using VelledexCollectionLayer;

namespace IxmeMex
{
	public class CEVariableAscii : CEData
	{
        public enumSDKHandlingFlags eHandling;
        protected CETextBoxCtrl oTextBoxCtrl = null;

        // to hold a reference to the CEVariable data object
        private CEData oParentVariable = null;

        private System.Text.Encoding iso_8859_1 = System.Text.Encoding.GetEncoding("iso-8859-1");
        private System.Text.Encoding utf_8 = System.Text.Encoding.UTF8;

		public CEVariableAscii(CEData oDataParent)
		{
            oParentVariable = oDataParent;
			sIdentifier = oDataParent.sIdentifier ;
			eAccess = oDataParent.eAccess ;
			ioISDKManager = oDataParent.ioISDKManager ;
			// Takes the generic variable's own parent, so this object sits beside the CEVariable
			// rather than under it.
			oParent = oDataParent.oParent ;
			// Both casts throw InvalidCastException if the argument is not a CEVariable.
			ReadOnlyQualifier = ((CEVariable) oDataParent).ReadOnlyQualifier;
			NoLabelQualifier = ((CEVariable) oDataParent).NoLabelQualifier;
			eType = oDataParent.eType ;
			eStyle = oDataParent.eStyle ;
			bValidity = oDataParent.bValidity ;
			oMenuChildCollection = new CKeyedList();
			oCDataLayer = CDataLayer.Instance();
			 
			SetParameters();

            // has to be created after labels and validity are set - 77
            oTextBoxCtrl = new CETextBoxCtrl(this, oDataParent.sIdentifier);
		}

		#region Public Function
	
    
		public override System.Windows.Forms.Control GetControl()
		{ return oTextBoxCtrl; }


		public override void SetParameters()
		{
			// Eight slots. SetObserverType maps each observed type to the same index used here,
			// and Release clears all eight.
			ioSDKObservers = new SDKTYPELIBLib.ISDKObserver[8];
			iObserverHandle = new int[8];
			
			
			SetObserver(ref ioSDKObservers[0], ref iObserverHandle[0], (enumSDKStdAttributeObserver) enumSDKDDItemStdAttributeObserver.OBSERVER_HELP);
			SetObserver(ref ioSDKObservers[1], ref iObserverHandle[1], enumSDKStdAttributeObserver.OBSERVER_LABEL);
			SetObserver(ref ioSDKObservers[4], ref iObserverHandle[4], enumSDKStdAttributeObserver.OBSERVER_HANDLING);

            SetObserver(ref ioSDKObservers[7], ref iObserverHandle[7], enumSDKStdAttributeObserver.OBSERVER_DDVALIDITY);
						
			// do not change the order of 3,6,7&2 else it will break - 91
			SetObserver(ref ioSDKObservers[2], ref iObserverHandle[2], (enumSDKStdAttributeObserver) enumSDKAsciiAttributeObserver.OBSERVER_VAL_LEGALCHARS);
			SetObserver(ref ioSDKObservers[3], ref iObserverHandle[3], enumSDKStdAttributeObserver.OBSERVER_ERRORLEVEL);
			SetObserver(ref ioSDKObservers[5], ref iObserverHandle[5], (enumSDKStdAttributeObserver) enumSDKDDItemStdAttributeObserver.OBSERVER_ACCESSC);
			SetObserver(ref ioSDKObservers[6], ref iObserverHandle[6], (enumSDKStdAttributeObserver) enumSDKDDItemExStdAttributeObserver.OBSERVER_ITEM_ERROR_INFO);
		}

		/// <summary>
		/// Returns the slot index for an observer type, in the same layout as SetParameters.
		/// Unknown types give -1.
		/// </summary>
		public override int SetObserverType(enumSDKStdAttributeObserver eObserverType)
		{
			int iIndex;
			if (eObserverType == (enumSDKStdAttributeObserver) enumSDKDDItemStdAttributeObserver.OBSERVER_HELP)
			{iIndex = 0;}
			else if (eObserverType == enumSDKStdAttributeObserver.OBSERVER_LABEL)
			{iIndex = 1;}
			else if (eObserverType == (enumSDKStdAttributeObserver) enumSDKAsciiAttributeObserver.OBSERVER_VAL_LEGALCHARS)
			{iIndex = 2;}
			else if (eObserverType == enumSDKStdAttributeObserver.OBSERVER_ERRORLEVEL)
			{iIndex = 3;}
			else if (eObserverType == enumSDKStdAttributeObserver.OBSERVER_HANDLING)
			{iIndex = 4;}
			else if (eObserverType == (enumSDKStdAttributeObserver) enumSDKDDItemStdAttributeObserver.OBSERVER_ACCESSC)
			{iIndex = 5;}
			else if (eObserverType == (enumSDKStdAttributeObserver) enumSDKDDItemExStdAttributeObserver.OBSERVER_ITEM_ERROR_INFO)
			{iIndex = 6;}
			else if (eObserverType == enumSDKStdAttributeObserver.OBSERVER_DDVALIDITY)
			{iIndex = 7;}
			else
			{iIndex = -1;}

			return iIndex;
		}


		
		public override void Release()
		{			
			try
			{
				if (ioSDKObservers != null && iObserverHandle != null)
				{
					for (int ii = 0; ii < 8; ii++)
					{ClearObserver(ref ioSDKObservers[ii], ref iObserverHandle[ii]);}
				}

                oTextBoxCtrl = null;
			}
			catch(Exception ex)
			{	Logger.CLog.AddToErrorLog(ex.ToString(), "[CEVariableAscii - " + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : " );}

			base.Release();
		}
		
		public override void Update(int iObserver, object oVarNewValue)
		{try
			{
				// Null values are dropped before any case runs, so every field keeps its last
				// value.
				if (oVarNewValue != null)
				{
					switch (iObserver)
					{
						case	0	:// help							
							sHelp = System.Convert.ToString(oVarNewValue);
							break;
						
						case	1	:// label
							// With NO_LABEL set, the label is blanked even when the SDK sends one.
							// The flag was copied once in the constructor.
							if (!NoLabelQualifier)              
							{
								sLabel = System.Convert.ToString(oVarNewValue);
							}
							else
							{
								sLabel = string.Empty;
							}

							break;

						case 2	:// legal chars
							// Legal characters are kept, trimmed, in sValue.
							sValue = System.Convert.ToString(oVarNewValue).Trim();
							OnAsyncResult(0, this, true);
							break;
						case 3	:
							// AsciiVariable - MaxValue1 - MaxValue4 for elements and not min max value
							// MinValue and MaxValue are for INTEGER, FLOAT, FLOAT DOUBLE
							if (oVarNewValue != null)
							{
								// Only element 1 of the array goes into sMaxValue1; the other
								// elements are ignored. A value that is not an Array throws, and
								// the exception is logged.
								if (((Array)oVarNewValue).GetValue(1) != null)
								{sMaxValue1 = ((Array)oVarNewValue).GetValue(1).ToString();}
							}

							break;
						
						case 4	:
							// for fetching fresh qualifier information
							ReadOnlyQualifier = ((CEVariable) oParentVariable).ReadOnlyQualifier;

							eHandling = (enumSDKHandlingFlags) Enum.ToObject(typeof(enumSDKHandlingFlags), oVarNewValue);
							
							// Example: READ makes the field read-only. READ_WRITE makes it
							// read-only only when the parent's READ_ONLY qualifier is set. Any
							// other handling value leaves it editable.
							if (eHandling == enumSDKHandlingFlags.READ )
							{
								ReadOnly = true;
							}
							else if (eHandling == enumSDKHandlingFlags.READ_WRITE && ReadOnlyQualifier ) 
							{
								ReadOnly = true;
							}
							else
							{
								ReadOnly = false;
							}

							OnAsyncResult(0, this, true);
							break;
							
						case 6	:
							// A value that is not an object[] throws and is logged, leaving the
							// previous error information in place.
							oErrorInformation = (object[]) oVarNewValue;

							OnAsyncResult(0, this, true);
							
							break;

						case 7:
							// Only strings longer than one character that end in s (in any case)
							// are processed. Example: "3.2s" becomes "3.2", splits into "3" and
							// "2", and sEditFormat becomes "00". Input with no single dot clears
							// the format. A non-numeric fraction part makes Convert.ToInt16 throw,
							// and the exception is logged.
							if (oVarNewValue.ToString().Length > 1)
							{
								if (oVarNewValue.ToString().ToLower().EndsWith("s"))
								{
									string [] sa;
									string sTarget = oVarNewValue.ToString().ToLower().Replace("s","");
									sa = sTarget.Split('.');
									if(sa.Length==2)
									{
										sEditFormat = string.Empty;
										sEditFormat = sEditFormat.PadRight(sEditFormat.Length + System.Convert.ToInt16(sa[1]), '0');
									}
									else
									{sEditFormat = string.Empty;}
								}
							}
							break;
					}
				}
			}
			catch(Exception ex)
			{	Logger.CLog.AddToErrorLog(ex.ToString(), "[CEVariableAscii - " + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : " );}
		}

		#endregion Public Function	
	
	}
	
}
