/*
 * Holds the state of one floating-point variable and presents it through a text box. Construction
 * copies identity, access and qualifiers from the parent variable, then registers up to ten SDK
 * attribute observers. Update receives a slot number and the new value, then stores help, label,
 * unit, formatted value, range bounds, read-only state and error information. It also turns
 * incoming display and edit format specifications into .NET numeric format patterns. The display
 * pattern controls how later VALUE notifications are rendered into sValue. Release clears every
 * observer slot and the control before the base class releases the rest.
 */
using System;
using System.Windows.Forms;
using SDKTYPELIBLib;
using Logger;
using Common;
using VelledexCollectionLayer;

namespace IxmeMex
{
    ///<summary>
    /// Special Case of CEVariable. Called when the variable type is floating type
    /// </summary>
    public class CEVariableFloats :
                            CEData
    {
        #region Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public CEVariableFloats(CEData oDataParent)
        {
            sIdentifier = oDataParent.sIdentifier;
            eAccess = oDataParent.eAccess;
            ioISDKManager = oDataParent.ioISDKManager;
            oParent = oDataParent.oParent;
            // The parent must be a CEVariable, because both qualifier reads cast it.
            ReadOnlyQualifier = ((CEVariable)(oDataParent)).ReadOnlyQualifier;
            NoLabelQualifier = ((CEVariable)(oDataParent)).NoLabelQualifier;
            eType = oDataParent.eType;
            eStyle = oDataParent.eStyle;
            bValidity = oDataParent.bValidity;
            oMenuChildCollection = new CKeyedList();
            oCDataLayer = CDataLayer.Instance();
            SetParameters();
            // The text box is created after observers are registered; GetControl returns it and
            // Release sets it to null.
            oTextBoxCtrl=new CETextBoxCtrl(this,oDataParent.sIdentifier);
        }

        /// <summary>
        /// Inherited from CEData. Used from GUI for getting the control associated with the object
        /// </summary>
        /// <returns></returns>
        public override Control GetControl()
        {
            return (oTextBoxCtrl);
        }

        /// <summary>
        /// Allocation of all the observers
        /// </summary>        
        public override void SetParameters()
        {
            // Ten slots, indexed by enumDTFloat; each index also matches SetObserverType's result
            // and Update's case label for that kind.
            ioSDKObservers = new ISDKObserver[10];
            iObserverHandle = new int[10];
                // Help and label observers are registered only while those fields are null or
                // empty; otherwise their slots stay empty.
                if (sHelp == string.Empty || sHelp == null)
                {
                    SetObserver(ref ioSDKObservers[(int)enumDTFloat.HELP], ref iObserverHandle[(int)enumDTFloat.HELP], enumSDKStdAttributeObserver.BASIC_OBS_HELP);
                }
                if (sLabel == string.Empty || sLabel == null)
                {
                    SetObserver(ref ioSDKObservers[(int)enumDTFloat.LABEL], ref iObserverHandle[(int)enumDTFloat.LABEL], enumSDKStdAttributeObserver.BASIC_OBS_LABEL);
                }                
                // Handling, both formats, unit, value, range, valid value and validity observers
                // are registered in every case.
                SetObserver(ref ioSDKObservers[(int)enumDTFloat.HANDLING], ref iObserverHandle[(int)enumDTFloat.HANDLING], enumSDKStdAttributeObserver.BASIC_OBS_HANDLING);
                SetObserver(ref ioSDKObservers[(int)enumDTFloat.DISPLAY_FORMAT], ref iObserverHandle[(int)enumDTFloat.DISPLAY_FORMAT], enumSDKStdAttributeObserver.FLOAT_OBS_DISPLAY_FORMAT);
                SetObserver(ref ioSDKObservers[(int)enumDTFloat.EDIT_FORMAT], ref iObserverHandle[(int)enumDTFloat.EDIT_FORMAT], enumSDKStdAttributeObserver.FLOAT_OBS_EDIT_FORMAT);
                SetObserver(ref ioSDKObservers[(int)enumDTFloat.UNIT], ref iObserverHandle[(int)enumDTFloat.UNIT], enumSDKStdAttributeObserver.BASIC_OBS_UNIT);
                SetObserver(ref ioSDKObservers[(int)enumDTFloat.VALUE], ref iObserverHandle[(int)enumDTFloat.VALUE], enumSDKStdAttributeObserver.BASIC_OBS_RAW_VALUE);
                SetObserver(ref ioSDKObservers[(int)enumDTFloat.RANGE], ref iObserverHandle[(int)enumDTFloat.RANGE], enumSDKStdAttributeObserver.BASIC_OBS_RANGE);
                SetObserver(ref ioSDKObservers[(int)enumDTFloat.VALID_VALUE], ref iObserverHandle[(int)enumDTFloat.VALID_VALUE], enumSDKStdAttributeObserver.FLOAT_OBS_VALID_VALUE);
                SetObserver(ref ioSDKObservers[(int)enumDTFloat.VALIDITY], ref iObserverHandle[(int)enumDTFloat.VALIDITY], enumSDKStdAttributeObserver.BASIC_OBS_VALIDITY);
        }

        /// <summary>
        /// Function to get type of each observer
        /// </summary>
        /// <param name="eObserverType"></param>
        /// <returns></returns>
        public override int SetObserverType(enumSDKStdAttributeObserver eObserverType)
        {
            // Any kind not listed below maps to -1, which matches no Update case.
            int iType;
                if (eObserverType == enumSDKStdAttributeObserver.BASIC_OBS_HELP) //0 
            {
                iType = (int)enumDTFloat.HELP;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.BASIC_OBS_LABEL)// 1 
            {
                iType = (int)enumDTFloat.LABEL;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.BASIC_OBS_UNIT) //2 
            {
                iType = (int)enumDTFloat.UNIT;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.BASIC_OBS_RAW_VALUE) //3 
            {
                iType = (int)enumDTFloat.VALUE;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.BASIC_OBS_RANGE) // 4
            {
                iType = (int)enumDTFloat.RANGE;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.BASIC_OBS_HANDLING) // 5
            {
                iType = (int)enumDTFloat.HANDLING;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.FLOAT_OBS_VALID_VALUE) // 6
            {
                iType = (int)enumDTFloat.VALID_VALUE;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.BASIC_OBS_VALIDITY) // 7
            {
                iType = (int)enumDTFloat.VALIDITY;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.FLOAT_OBS_DISPLAY_FORMAT) // 8
            {
                iType = (int)enumDTFloat.DISPLAY_FORMAT;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.FLOAT_OBS_EDIT_FORMAT) // 9
            {
                iType = (int)enumDTFloat.EDIT_FORMAT;
            }
            else
            {
                iType = -1;
            }

            return iType;
        }

        /// <summary>
        /// Clears all the observers allocated to it
        /// </summary>
        public override void Release()
        {
            try
            {
                if (ioSDKObservers != null && iObserverHandle != null)
                {
                    // All ten slots are cleared, matching SetParameters.
                    for (int iIndex = 0; iIndex < 10; iIndex++)
                    {
                        ClearObserver(ref ioSDKObservers[iIndex], ref iObserverHandle[iIndex]);
                    }
                }

                // After this, GetControl returns null.
                oTextBoxCtrl = null;
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEVariableFloats - " + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] : ");
            }
            // This call sits outside the try, so base cleanup runs even if clearing an observer
            // throws.
            base.Release();
        }

        /// <summary>
        /// Called when notified from observer
        /// </summary>
        /// <param name="iObserver"></param>
        /// <param name="oVarNewValue"></param>
        public override void Update(int iObserver, object oVarNewValue)
        {
            try
            {
                // Null values are ignored entirely: no field changes and no notification is
                // raised.
                if (oVarNewValue != null)
                {
                    // sFormatParts and cSeparators are scratch variables shared by the two format
                    // cases.
                    string[] sFormatParts = null;
                    Array oRangeArray;
                    char[] cSeparators;
                    switch (iObserver)
                    {
                        case (int)enumDTFloat.HELP:                 //Help(String) 
                                sHelp = Convert.ToString(oVarNewValue);
                                // A help change raises OnAsyncResult; label and unit changes below
                                // do not.
                                OnAsyncResult(0, this, true);
                            break;

                            case (int)enumDTFloat.LABEL:              //Label(String)
                                // NoLabelQualifier forces an empty label regardless of the value
                                // received.
                                if (!NoLabelQualifier)
                                {
                                    sLabel = Convert.ToString(oVarNewValue);
                                }
                                else
                                {
                                    sLabel = string.Empty;
                                }
                                break;

                            case (int)enumDTFloat.UNIT:              //Unit(String)
                                sUnit = Convert.ToString(oVarNewValue);
                                break;
                        case (int)enumDTFloat.VALUE:                //Value(Float)
                                // This inner try swallows conversion failures silently. sValue
                                // keeps its previous text, OnAsyncResult is not raised and nothing
                                // is logged.
                                try
                                {
                                    // Nonzero values whose magnitude is at or below
                                    // 1.175494352E-38 are shown as "NaN". Exact zero fails the
                                    // second test and is formatted normally, for example as
                                    // "0.000000".
                                    if (Math.Abs(Convert.ToDouble(Convert.ToString(oVarNewValue))) <= 1.175494352E-38 && Convert.ToDouble(oVarNewValue) != 0)
                                    {
                                        sValue = "NaN";
                                    }
                                    else if (oVarNewValue.ToString().ToLower() == "infinity" || oVarNewValue.ToString().ToLower() == "-infinity")
                                    {
                                        // Reached when the value's text is infinity or -infinity,
                                        // ignoring case; both are displayed as "NaN".
                                        sValue = "NaN";
                                    }
                                    else
                                    {
                                        // Without a display format, text already in exponent form
                                        // (containing 'e') is kept as received. Any other value is
                                        // shown with six decimals, so 2.5 becomes "2.500000".
                                        if (sDisplayFormat == null)
                                        {
                                            if (oVarNewValue.ToString().ToLower().IndexOf('e') > -1)
                                            {
                                                sValue = oVarNewValue.ToString();
                                            }
                                            else
                                            {                                                
                                                sValue = Convert.ToDouble(Convert.ToDecimal(oVarNewValue)).ToString("0.000000");
                                            }
                                        }
                                        else
                                        {
                                            // With a display format, the value is parsed from its
                                            // text and rendered with that pattern. For example
                                            // 3.14159 gives "3.14" with "0.00" and "3.14E+000"
                                            // with "0.00E+000".
                                            sValue = Convert.ToDouble(Convert.ToString(oVarNewValue)).ToString(sDisplayFormat);
                                        }
                                    }
                                    // The notification is raised for every value that converts,
                                    // including the "NaN" cases.
                                    OnAsyncResult(0, this, true);
                                }
                                catch (Exception) { }
                            break;
                            case (int)enumDTFloat.RANGE:                    //Range
                                 // The cast is outside the inner try, so a non-array value is
                                 // logged by the outer catch. Elements 0 and 1 fill the first
                                 // minimum/maximum pair, and elements 2 and 3 a second pair; {0,
                                 // 100} sets only the first pair and leaves the second as it was.
                                 oRangeArray = (Array)(oVarNewValue);
                                 try
                                 {
                                     // Fewer than two elements leave all bounds unchanged. A
                                     // three-element array sets sMinValue2, then throws on element
                                     // 3, and the empty catch swallows that.
                                     if (oRangeArray.Length >= 2)
                                     {
                                         sMinValue1 = oRangeArray.GetValue(0).ToString();
                                         sMaxValue1 = oRangeArray.GetValue(1).ToString();
                                         if (oRangeArray.Length > 2)
                                         {
                                             sMinValue2 = oRangeArray.GetValue(2).ToString();
                                             sMaxValue2 = oRangeArray.GetValue(3).ToString();
                                         }
                                     }
                                 }
                                 catch (Exception) { }
                            break;

                        case (int)enumDTFloat.HANDLING:             //Handling(Enum)
                                // READ, or READ_WRITE combined with ReadOnlyQualifier, makes the
                                // variable read-only; any other flag makes it writable.
                                // OnAsyncResult follows either way.
                                eHandling = (enumSDKHandlingFlags)Enum.ToObject(typeof(enumSDKHandlingFlags), oVarNewValue);
                                if (eHandling == enumSDKHandlingFlags.READ)
                                    ReadOnly = true;
                                else if ((eHandling == enumSDKHandlingFlags.READ_WRITE) && (ReadOnlyQualifier))
                                    ReadOnly = true;
                                else
                                    ReadOnly = false;
                                OnAsyncResult(0, this, true);
                            break;

                            case (int)enumDTFloat.VALIDITY:              //Validity
                        // A value that is not an object[] throws here and is logged by the outer
                        // catch, without a notification.
                        oErrorInformation = (object[])oVarNewValue;
                            OnAsyncResult(0, this, true);
                            break;
                        // A new display format does not reformat the current sValue; only values
                        // received afterward use it.
                        case (int)enumDTFloat.DISPLAY_FORMAT:           //DISPLAY_FORMAT
                            // Values of one character or fewer are ignored, and so are values
                            // ending in neither 'f' nor 'e'. In those cases sDisplayFormat keeps
                            // its previous pattern or stays null.
                            if (oVarNewValue.ToString().Length > 1)
                            {

                                if (oVarNewValue.ToString().ToLower().EndsWith("f"))
                                {
                                    // Every 'f' is removed and the rest is split on '.', and the
                                    // part after the point gives the number of decimals. For
                                    // example "6.3f" becomes "6.3", then parts "6" and "3", then
                                    // the pattern "0." padded with three zeros: "0.000".
                                    string s = (oVarNewValue.ToString().ToLower().Replace("f", ""));
                                    cSeparators = new char[] { '.' };
                                    sFormatParts = s.Split(cSeparators);
                                    if (sFormatParts.Length == 2)
                                    {
                                        sDisplayFormat = "0.";
                                        // A non-numeric decimal part makes Convert.ToInt16 throw
                                        // after sDisplayFormat was already set to "0."; the outer
                                        // catch logs it and that pattern stays.
                                        sDisplayFormat = sDisplayFormat.PadRight(sDisplayFormat.Length + Convert.ToInt16(sFormatParts[1]), '0');
                                    }
                                    else
                                    {
                                        // Without exactly one '.', as in "3f", the pattern is
                                        // "0.", which rounds to a whole number.
                                        sDisplayFormat = "0.";
                                    }
                                }
                                else if (oVarNewValue.ToString().ToLower().EndsWith("e"))
                                {
                                    // The exponent form is parsed the same way and "E+000" is
                                    // appended, so "8.2e" gives "0.00E+000".
                                    string s = (oVarNewValue.ToString().ToLower().Replace("e", ""));
                                    cSeparators = new char[] { '.' };
                                    sFormatParts = s.Split(cSeparators);
                                    if (sFormatParts.Length == 2)
                                    {
                                        sDisplayFormat = "0.";
                                        sDisplayFormat = sDisplayFormat.PadRight(sDisplayFormat.Length + Convert.ToInt16(sFormatParts[1]), '0') + "E+000";
                                    }
                                    else
                                    {
                                        // With no single '.', the mantissa is shown with no
                                        // decimals.
                                        sDisplayFormat = "0.E+000";
                                    }
                                }
                            }

                            break;
                        // This uses the same parsing as DISPLAY_FORMAT but stores the result in
                        // sEditFormat, so "10.4f" gives "0.0000". VALUE rendering in this class
                        // reads only sDisplayFormat.
                        case (int)enumDTFloat.EDIT_FORMAT:           //Edit Format
                            if (oVarNewValue.ToString().Length > 1)
                            {

                                if (oVarNewValue.ToString().ToLower().EndsWith("f"))
                                {
                                    string s = (oVarNewValue.ToString().ToLower().Replace("f", ""));
                                    cSeparators = new char[] { '.' };
                                    sFormatParts= s.Split(cSeparators);
                                    if(sFormatParts.Length==2)
                                    {
                                        sEditFormat = "0.";
                                        // As with the display format, a non-numeric decimal count
                                        // throws after sEditFormat is already "0.".
                                        sEditFormat =sEditFormat .PadRight(sEditFormat .Length + Convert.ToInt16(sFormatParts[1]), '0');
                                    }
                                    else
                                    {
                                        sEditFormat = "0.";
                                    }
                                }
                                else if (oVarNewValue.ToString().ToLower().EndsWith("e"))
                                {
                                    string s = (oVarNewValue.ToString().ToLower().Replace("e", ""));
                                    cSeparators = new char[] { '.' };
                                    sFormatParts = s.Split(cSeparators);
                                    if (sFormatParts.Length == 2)
                                    {
                                        sEditFormat = "0.";
                                        sEditFormat = sEditFormat.PadRight(sEditFormat.Length + Convert.ToInt16(sFormatParts[1]), '0') + "E+000";
                                    }
                                    else
                                    {
                                        sEditFormat = "0.E+000";
                                    }
                                }
                            }


                            break;

                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEVariableFloats - " + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] : ");
            }
        }
        #endregion
        #region Variables Declaration

        /// <summary>
        /// Contains the unit of measurement
        /// </summary>
        public string sUnit;

        /// <summary>
        /// Holds state of handling qualifiers
        /// </summary>
        public enumSDKHandlingFlags eHandling;
        #endregion

        #region Controls
        /// <summary>
        /// Created in the constructor, returned by GetControl and set to null by Release.
        /// </summary>
        protected CETextBoxCtrl oTextBoxCtrl = null;
        #endregion
    }
}
