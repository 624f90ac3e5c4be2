/*
 * Shows a string device variable, ASCII or packed ASCII, in a text box. The constructor copies
 * identity, access and qualifier settings from a parent CEVariable and keeps the parent itself,
 * then registers eight attribute observers and builds the text box that GetControl returns.
 * SetObserverType assigns slots 0 to 7, and Update switches on the same numbers to store help,
 * label, the trimmed value, maximum length, handling, error data and an edit format. Value,
 * handling and error updates are reported through OnAsyncResult. Release clears all eight slots
 * and then calls the base release.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using Logger;

using SDKTYPELIBLib;
using VelledexCollectionLayer;



namespace IxmeMex
{
	/// <summary>			
	///	        The class CEVariableStrings represents all Strings. packed ascii and ascii are handled by this class.
	/// </summary>
    public class CEVariableStrings : CEData
    {
        /// <summary>
        /// Handling
        /// </summary>
        public enumSDKHandlingFlags eHandling;

        /// <summary>
        /// Gets or sets value of the TextBox
        /// </summary>
        protected CETextBoxCtrl oTextBoxCtrl = null;

        /// <summary>
        /// The containing CEData.
        /// </summary>
        private CEData oCEData = null;

        // for coding issues in German language
        private System.Text.Encoding iso_8859_1 = System.Text.Encoding.GetEncoding("iso-8859-1");
        private System.Text.Encoding utf_8 = System.Text.Encoding.UTF8;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="oDataParent">reference to parent class</param>
		public CEVariableStrings(CEData oDataParent)
		{
            // The parent is kept so that handling updates can read its ReadOnlyQualifier as it is
            // at that moment.
            oCEData = oDataParent;
			//Set instance variables
			sIdentifier = oDataParent.sIdentifier;
			eAccess = oDataParent.eAccess;
			ioISDKManager = oDataParent.ioISDKManager;
			oParent = oDataParent.oParent;
            // Casting to CEVariable throws InvalidCastException if the parent is some other
            // CEData.
            ReadOnlyQualifier = ((CEVariable)oDataParent).ReadOnlyQualifier;
			NoLabelQualifier = ((CEVariable)oDataParent).NoLabelQualifier;
			eType = oDataParent.eType;
            eStyle = oDataParent.eStyle;
            bValidity = oDataParent.bValidity;
            oMenuChildCollection = new CKeyedList();
			
			//Set instances
			oCDataLayer = CDataLayer.Instance();
			
			//Set parameters
            this.SetParameters();

            oTextBoxCtrl = new CETextBoxCtrl(this, oDataParent.sIdentifier);
		}

        public override System.Windows.Forms.Control GetControl()
        {
            // Returns the text box built in the constructor, or null once Release has cleared it.
            return oTextBoxCtrl;
        }

        /// <summary>
		/// Initializes all parameters
		/// </summary>
		public override void SetParameters()
		{
			//Create observer
            ioSDKObservers = new ISDKObserver[8];//user selectable text(8 observers) , non user selectable text(7 observers)
            // Both arrays hold eight entries, indexed by the numbers from SetObserverType. Release
            // loops over exactly eight.
            iObserverHandle = new int[8];

			//Modul help
            SetObserver(ref ioSDKObservers[0],ref iObserverHandle[0],enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_HELP);
			
			//Modul label
            SetObserver(ref ioSDKObservers[1], ref iObserverHandle[1], enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_LABEL);
			
			//Modul Handling
            SetObserver(ref ioSDKObservers[4], ref iObserverHandle[4], enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_HANDLING);

			//Modul edit_format
            SetObserver(ref ioSDKObservers[7], ref iObserverHandle[7], enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_EDIT_FORMAT);
			
			//Modul value
            SetObserver(ref ioSDKObservers[2], ref iObserverHandle[2], enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_VALUE);
			
			//Modul items
            SetObserver(ref ioSDKObservers[3], ref iObserverHandle[3], enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_ITEMS);

			//Modul Validity
            SetObserver(ref ioSDKObservers[5], ref iObserverHandle[5], enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_VALIDITY);

			//Modul max_value
            SetObserver(ref ioSDKObservers[6], ref iObserverHandle[6], enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_MAX_VALUE);
		}

		/// <summary>
		/// Convert iObserver from eObserver for CEData
		/// </summary>
		/// <param name="eObserverType"></param>
		/// <returns></returns>
		public override int SetObserverType(enumSDKStdAttributeObserver eObserverType)
		{
			// Keep this numbering in step with the slots used in SetParameters and the cases in
			// Update. Any attribute kind not listed maps to -1.
			int iAttributeModul;

            if (eObserverType == enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_HELP)
                        {
                            iAttributeModul = 0;
			}
            else if (eObserverType == enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_LABEL)
                        {
                            iAttributeModul = 1;
			}
            else if (eObserverType == enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_VALUE)
                        {
                            iAttributeModul = 2;
			}
            else if (eObserverType == enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_ITEMS)
                        {
                            iAttributeModul = 3;
			}
            else if (eObserverType == enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_HANDLING)
                        {
                            iAttributeModul = 4;
			}
            else if (eObserverType == enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_VALIDITY)
                        {
                            iAttributeModul = 5;
			}
            else if (eObserverType == enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_MAX_VALUE)
                        {
                            iAttributeModul = 6;
			}
            else if (eObserverType == enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_EDIT_FORMAT)
                        {
                            iAttributeModul = 7;
			}
            else //not define
			{
                iAttributeModul = -1;
            }
			return (iAttributeModul);
		}

		/// <summary>
		/// Release all Observers and members
		/// </summary>
		public override void Release()
    {
        try
        {	
            //Clear observer
            if (ioSDKObservers != null && iObserverHandle != null)
            {
                for (int i = 0; i < 8; i++)
                {
                    // Clears every slot in turn. An exception is logged by the catch below, and
                    // base.Release still runs.
                    ClearObserver(ref ioSDKObservers[i], ref iObserverHandle[i]);
                }
            }

            oTextBoxCtrl = null;
        }
        catch (Exception oException)
        {
            CLog.AddToErrorLog(oException.ToString(), "[CEVariableStrings - " + MethodBase.GetCurrentMethod().Name + "] : ");
        }

        //Call Base Method
        base.Release();
    }

		/// <summary>
        /// Update attributes with observer value
        /// </summary>
		/// <param name="iObserver">Reference to observer attribute</param>
        /// <param name="oVarNewValue">Observerd changed4 value</param>
        public override void Update(int iObserver, object oVarNewValue)
		{
			try
			{
                //Don't change anything in none oVarNewValue
                if (oVarNewValue != null)
                {
				    switch(iObserver)
				    {
					    case 0:
                            {
                                sHelp = System.Convert.ToString(oVarNewValue);
					            break;
                            }

					    case 1:
                            {
                                // When NoLabelQualifier is set, the label is always replaced by an
                                // empty string.
                                if (NoLabelQualifier == false)//Not Display label
                                {
                                    sLabel = System.Convert.ToString(oVarNewValue);
                            }
                            else
                            {
                                    sLabel = string.Empty;
                            }
                                break;
                            }

					    case 2:
                            {
                                // The value is stored as trimmed text without any format
                                // conversion, then reported through OnAsyncResult.
                                sValue = System.Convert.ToString(oVarNewValue).Trim();
                                OnAsyncResult(0, this, true);
                                break;
                            }
					    case 3:
                            {
					            if(oVarNewValue != null)
					            {
						            // Element 1 of the items array gives the maximum string
						            // length. For example, {0, 32} sets sMaxValue1 to "32". A
						            // shorter array throws, and the outer catch logs it.
						            Array ioInfoArray = (Array)oVarNewValue;
						            if (ioInfoArray.GetValue(1) != null)
						            {
                                        sMaxValue1 = ioInfoArray.GetValue(1).ToString();//get maximum length of string
						            }
					            }
					            break;
                            }
					    case 4:
                            {
                                    // The qualifier is refreshed from the parent before the
                                    // handling flag is evaluated. READ_ONLY, or READ_WRITE with
                                    // the qualifier set, makes the value read-only. Any other
                                    // combination leaves it writable.
                                    ReadOnlyQualifier = ((CEVariable)oCEData).ReadOnlyQualifier;
                                    eHandling = (enumSDKHandlingFlags)Enum.ToObject(typeof(enumSDKHandlingFlags), oVarNewValue);
                                    if (eHandling == enumSDKHandlingFlags.HANDLING_READ_ONLY)
                                    {
                                        this.ReadOnly = true;
                                    }

                                    else if (this.eHandling == enumSDKHandlingFlags.HANDLING_READ_WRITE && this.ReadOnlyQualifier)//read-only qualifier
                                    {
                                        this.ReadOnly = true;
                                    }
                                    else
                                    {
                                        this.ReadOnly = false;
                                    }

                                    OnAsyncResult(0, this, true);

                                    break;
                            }
					    case 6:
                            {
					            // The cast requires an object[]. Any other type throws, and the
					            // outer catch logs it without reporting.
					            oErrorInformation = (object[])oVarNewValue;
                                OnAsyncResult(0, this, true);
					            break;
                            }
					    case 7:
                            {
                                //EditFormat
                                //Validate
                                if (oVarNewValue.ToString().Length > 1)
                                {
                                    // A format such as "12.3s" loses every "s" and is split on
                                    // ".", giving "12" and "3". Only the count after the dot is
                                    // used, producing "000". A value with no dot, such as "12s",
                                    // empties the format.
                                    if (oVarNewValue.ToString().ToLower().EndsWith("s"))
                                    {
                                        string sCount = oVarNewValue.ToString().ToLower().Replace("s", "");
                                        string[] sFormatParts = sCount.Split('.');
                                        if (sFormatParts.Length == 2)
                                        {
                                            sEditFormat = string.Empty;
                                            // The format is emptied first, so if the count is not
                                            // numeric and Convert.ToInt16 throws, the edit format
                                            // ends up empty.
                                            sEditFormat = sEditFormat.PadRight(sEditFormat.Length + Convert.ToInt16(sFormatParts[1]), '0');
                                        }
                                        else
                                        {
                                            sEditFormat = string.Empty;
                                        }
                                    }
                                }
					            break;
                            }
				    }
                }
			}
			catch (Exception oException)
			{
                CLog.AddToErrorLog(oException.ToString(), "[CEVariableStrings - " + MethodBase.GetCurrentMethod().Name + "] : ");
			}
		}
    }
}
