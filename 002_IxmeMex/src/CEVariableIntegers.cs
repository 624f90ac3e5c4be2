/*
 * Shows an integer-valued device variable in a text box. The constructor copies identity, access
 * and qualifier settings from a parent CEVariable, registers attribute observers in SetParameters,
 * and then builds the text box that GetControl returns. SetObserverType maps each observed
 * attribute kind to a slot from 0 to 8, and Update switches on the same numbering to store help,
 * label, unit, value, range, handling and error data in fields. The display-format slot controls
 * how later values are rendered: a format such as "4x" turns values into zero-padded uppercase
 * hex. Release clears all nine observer slots before the base release.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Reflection;

using SDKTYPELIBLib;
using Logger;
using VelledexCollectionLayer;


namespace IxmeMex
{
    /// <summary>			
    ///	        The class CEDataIntegers represents all data modeled as enum or bitenum in the device 
    ///         (e.g. "Keyboard_Status" in device type "Humidity_Sensor").
    ///			It inherits from the class CEData and handle the integer specific datas.
    /// </summary>
    public class CEVariableIntegers : CEData
    {
        /// <summary>
        /// Unit of the Data
        /// </summary>
        public string sUnit;

        /// <summary>
        /// Handling
        /// </summary>
        public enumSDKHandlingFlags eHandling;

        /// <summary>
        /// Gets or sets value of the TextBox
        /// </summary>
        protected CETextBoxCtrl oTextBoxCtrl = null;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="oDataParent"> </param>
		public CEVariableIntegers(CEData oDataParent)
		{
			//Set instance variables
            sIdentifier = oDataParent.sIdentifier;
            eAccess = oDataParent.eAccess;
            ioISDKManager = oDataParent.ioISDKManager;
            oParent = oDataParent.oParent;
            // The parent is cast to CEVariable to read its two qualifiers, so building this object
            // from any other kind of CEData throws InvalidCastException.
            ReadOnlyQualifier = ((CEVariable)oDataParent).ReadOnlyQualifier;
            NoLabelQualifier = ((CEVariable)oDataParent).NoLabelQualifier;
			eType = oDataParent.eType;
			eStyle = oDataParent.eStyle;
            bValidity = oDataParent.bValidity;
            // The child collection starts empty and is not shared with the parent. Observers are
            // registered before the text box is created, so the text box is built for an object
            // whose observer slots already exist.
            oMenuChildCollection = new CKeyedList();

            //Set instances
            oCDataLayer = CDataLayer.Instance();
			
			//Set parameters
			this.SetParameters();

            //Creates new TextBox
            oTextBoxCtrl = new CETextBoxCtrl(this, oDataParent.sIdentifier);
		}

        public override Control GetControl()
        {
            // Returns the text box created in the constructor, or null after Release has run.
            return oTextBoxCtrl;
        }
	
		/// <summary>
		/// Initializes all parameters
		/// </summary>
        public override void SetParameters()
        {
            //Create observer
            ioSDKObservers = new ISDKObserver[9];
            // The nine slots use the numbering from SetObserverType. Both arrays must stay nine
            // long, because Release walks them with a fixed count of nine.
            iObserverHandle = new int[9];

			//Modul help
			if (sHelp == string.Empty || sHelp == null)
            {
                // Help and label observers are registered only while that text is still null or
                // empty. If the text is already present, the slot is left unset, but Release still
                // passes it to ClearObserver.
                SetObserver(ref ioSDKObservers[0], ref iObserverHandle[0], enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_HELP);
			}		
			//Modul label
			if (sLabel == string.Empty || sLabel == null)
            {
                SetObserver(ref ioSDKObservers[1], ref iObserverHandle[1], enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_LABEL);
			}
			//Modul Handling
            SetObserver(ref ioSDKObservers[5], ref iObserverHandle[5], enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_HANDLING);

			//Modul display_format
            SetObserver(ref ioSDKObservers[8], ref iObserverHandle[8], enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_DISPLAY_FORMAT);

			//Modul unit
            SetObserver(ref ioSDKObservers[2], ref iObserverHandle[2], enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_UNIT);
			
			//Modul value
            SetObserver(ref ioSDKObservers[3], ref iObserverHandle[3], enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_VALUE);

			//Modul items
            SetObserver(ref ioSDKObservers[4], ref iObserverHandle[4], enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_ITEMS);

			//Modul Validity
            SetObserver(ref ioSDKObservers[6], ref iObserverHandle[6], enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_VALIDITY);

			//Modul max_value
            SetObserver(ref ioSDKObservers[7], ref iObserverHandle[7], enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_MAX_VALUE);

        }

		/// <summary>
		/// Convert iObserver from eObserver for CEData
		/// </summary>
		/// <param name="eObserverType"></param>
		/// <returns></returns>
        public override int SetObserverType(enumSDKStdAttributeObserver eObserverType)
        {
            // The number returned here must match the slot that SetParameters registers and the
            // case that Update handles. Adding an attribute means changing all three places and
            // enlarging both arrays. Any attribute kind not listed returns -1.
            int iAttributeModul;

            if (eObserverType == enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_HELP)
            {
                iAttributeModul = 0;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_LABEL)
            {
                iAttributeModul = 1;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_UNIT)
            {
                iAttributeModul = 2;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_VALUE)
            {
                iAttributeModul = 3;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_ITEMS)
            {
                iAttributeModul = 4;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_HANDLING)
            {
                iAttributeModul = 5;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_VALIDITY)
            {
                iAttributeModul = 6;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_MAX_VALUE)
            {
                iAttributeModul = 7;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_DISPLAY_FORMAT)
            {
                iAttributeModul = 8;
            }
            else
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
                    for (int i = 0; i < 9; i++)
					{
						// Clears every slot, including help or label slots that SetParameters
						// skipped.
						ClearObserver (ref ioSDKObservers[i],ref iObserverHandle[i]);
					}
				}

                oTextBoxCtrl = null;
			}
			catch (Exception oException)
			{
                // An exception while clearing is logged here, and base.Release still runs
                // afterwards.
                CLog.AddToErrorLog(oException.ToString(), "[CEVariableIntegers - " + MethodBase.GetCurrentMethod().Name + "] : ");
			}

			//Call Base Method
			base.Release();
		}

		/// <summary>
        /// Update attributes with observer value
        /// </summary>
		/// <param name="iObserver">Reference to observer attribute</param>
        /// <param name="oVarNewValue">Observerd changed4 value</param>
        public override void Update(int iObserver, Object oVarNewValue)
        {
            try
            {
                //Don't change anything in none oVarNewValue
                if (oVarNewValue != null)
                {
                    // The case numbers are the slot numbers returned by SetObserverType. Cases 3,
                    // 5 and 7 report the change through OnAsyncResult. The other cases only update
                    // fields.
                    switch (iObserver)
                    {
                        case 0:
                            {
                                sHelp = System.Convert.ToString(oVarNewValue);
                                break;
                            }
                        case 1:
                            {
                                // When NoLabelQualifier is set, the label is forced to empty
                                // whatever text the device sends.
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
                                sUnit = System.Convert.ToString(oVarNewValue);
                                break;
                            }
                        case 3:
                            {
                                // With no display format, the value is stored as trimmed text. If
                                // sDisplayFormat is set but does not end in "x", sValue is left
                                // unchanged and the result is still reported below.
                                if (string.IsNullOrEmpty(sDisplayFormat))
                                    sValue = System.Convert.ToString(oVarNewValue).Trim();
                                else if (sDisplayFormat.ToLower().EndsWith("x"))
                                {
                                    // The digit count is the format with every "x" removed. For
                                    // example, "4x" gives 4, so a value of " 255 " becomes "FF"
                                    // and is padded to "00FF". PadLeft never truncates, so with
                                    // "2x" the value 4096 still shows as "1000". A non-numeric
                                    // count or value throws, and the outer catch logs it before
                                    // OnAsyncResult is reached.
                                    int iCount = Convert.ToInt16(sDisplayFormat.ToLower().Replace("x", ""));
                                    sValue =  Convert.ToInt32(Convert.ToString(oVarNewValue).Trim()).ToString("X").PadLeft(iCount, '0');
                                }
                                OnAsyncResult(0, this, true);
                                break;
                            }
                        case 4:
                            {
                                Array ioRangeArray = (Array)oVarNewValue;
                                try
                                {
                                    // The items array holds min/max pairs. For example, {0, 100,
                                    // 200, 300} gives "0"/"100" as the first range and "200"/"300"
                                    // as the second. Any exception while reading is swallowed
                                    // here, so fields already assigned keep their new values and
                                    // the rest keep their old ones.
                                    if (ioRangeArray.Length >= 2)
                                    {
                                        sMinValue1 = ioRangeArray.GetValue(0).ToString();
                                        sMaxValue1 = ioRangeArray.GetValue(1).ToString();
                                        if (ioRangeArray.Length > 2)//CE8.3 and higher support multi MinMax ranges
                                        {
                                            sMinValue2 = ioRangeArray.GetValue(2).ToString();
                                            sMaxValue2 = ioRangeArray.GetValue(3).ToString();
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }

                                break;
                            }
                        case 5:
                            {
                                // READ_ONLY always makes the value read-only. READ_WRITE is made
                                // read-only only when the parent's ReadOnlyQualifier is set. Any
                                // other flag leaves the value writable.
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
                        case 7:
                            {
                                // A value that is not an object[] makes this cast throw, and the
                                // outer catch logs it without reporting a result.
                                oErrorInformation = (object[])oVarNewValue;
                                OnAsyncResult(0, this, true);
                                break;
                            }
                        case 8:
                            {
                                //DisplayFormat
                                if (oVarNewValue.ToString().Length > 1 && oVarNewValue.ToString().ToLower().EndsWith("x"))
                                {
                                    // The format is cleared before the numeric check. If the count
                                    // in front of "x" is not a number, Convert.ToInt16 throws and
                                    // the format stays empty. For example, "4x" is accepted, while
                                    // "abx" leaves the format empty. A value of one character, or
                                    // one not ending in "x", leaves the previous format unchanged.
                                    sDisplayFormat = string.Empty;
                                    Convert.ToInt16(oVarNewValue.ToString().ToLower().Replace("x", ""));
                                    sDisplayFormat = oVarNewValue.ToString();
                                }
                                break;
                            }
                    }
                }
            }
            catch (Exception oException)
            {
                CLog.AddToErrorLog(oException.ToString(),"[CEVariableIntegers - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
	}
}
