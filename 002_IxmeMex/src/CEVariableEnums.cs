/*
 * Keeps the state of one enumeration-typed variable and shows it through a combo box. The
 * constructor copies identity, access and qualifiers from the variable it is built from, then
 * registers eight SDK attribute observers. SetObserverType turns each SDK observer kind into a
 * slot number, and Update receives that number with the new value. Update stores the value in
 * Items, the label, help text, raw value, read-only state, selected position or error information.
 * Items is a key-to-text list filled from a two-column array, and SetIndex and Findkey translate
 * between list positions and keys. Release clears the observers and collections, then hands over
 * to the base class.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using SDKTYPELIBLib;
using Logger;
using Common;
using VelledexCollectionLayer;

namespace IxmeMex
{
    /// <summary>
    /// Called when the variable type is enumeration
    /// </summary>
    public class CEVariableEnums :
                            CEData
    {
        #region Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public CEVariableEnums(CEData oDataParent)
        {
            sIdentifier = oDataParent.sIdentifier;
            eAccess = oDataParent.eAccess;
            ioISDKManager = oDataParent.ioISDKManager;
            oParent = oDataParent.oParent;
            // The parent is cast to CEVariable to read the two qualifiers, so passing any other
            // CEData subtype throws InvalidCastException here.
            ReadOnlyQualifier = ((CEVariable)(oDataParent)).ReadOnlyQualifier;
            NoLabelQualifier = ((CEVariable)(oDataParent)).NoLabelQualifier;
            eType = oDataParent.eType;
            eStyle = oDataParent.eStyle;
            bValidity = oDataParent.bValidity;
            // Items and Ranges are created before SetParameters registers observers, so Items
            // exists for Update until Release sets it to null.
            oMenuChildCollection = new CKeyedList();
            Items = new CKeyedList();
            Ranges = new CKeyedList();
            oCDataLayer = CDataLayer.Instance();
            SetParameters();
            // GetControl returns this combo box; it is built after the observers are registered,
            // and Release sets it to null.
            oComboBoxCtrl = new CEComboBoxCtrl(this,oDataParent.sIdentifier); 
            // The selection starts at position 0, the first list entry, until a VALID_INDEX
            // notification replaces it.
            iSelectedIndex = 0;
        }

        /// <summary>
        /// Returns the edit control associated with CEVariableEnum
        /// </summary>
        /// <returns></returns>
        public override Control GetControl()
        {
            return (oComboBoxCtrl);
        }

        /// <summary>
        /// Returns the position in Items of the entry whose text equals element 1 of the incoming
        /// array, or -1 when no entry has that text. Only the text is compared, never the key in
        /// element 0. Example: Items holds key 10 "Off" then key 20 "On", and the array is {20,
        /// "On"}; position 0 gives "Off", position 1 matches, so the result is 1.
        /// </summary>
        private int SetIndex(object oIndex)
        {
            int iIndex = -1;
            // A value that is not an array throws InvalidCastException here; Update's catch logs
            // it, iSelectedIndex keeps its old value and no OnAsyncResult is raised.
            string sComputedKey = Convert.ToString(((Array)(oIndex)).GetValue(1));

            // ContainsValue returns -1 at once on a miss; otherwise the loop turns each position's
            // KeyOf into a ulong key and fetches that entry's text through GetValue.
            if(Items.ContainsValue(sComputedKey))
            {                
                for (int index = 0; index < Items.Count; index++)
                    {                       
                        string sItems = (string)Items.GetValue(Convert.ToUInt64(Items.KeyOf(index)));
                        // CompareTo is a culture-aware string comparison, and the first matching
                        // position wins if texts repeat.
                        if(sItems.CompareTo(sComputedKey) == 0)
                        {
                            iIndex = index;
                            break;
                        }
                    }                    
            }
            return iIndex;
        }

        /// <summary>
        /// Maps a list position back to its key as a ulong. It returns 0 when Items is null, which
        /// is the case after Release; a stored key of 0 also gives 0.
        /// </summary>
        public ulong Findkey(int index)
        {
            ulong lKey = 0;
            if(Items != null)
            {
                lKey = Convert.ToUInt64(Items.KeyOf(index));
            }
            return lKey;
        }

        /// <summary>
        /// Allocation of all the observers
        /// </summary>
        public override void SetParameters()
        {
            // Eight slots, indexed by enumDTEnum; each index also matches SetObserverType's result
            // and Update's case label for that kind.
            ioSDKObservers = new ISDKObserver[8];
            iObserverHandle = new int[8];
            // Each slot and handle is passed by ref so SetObserver fills them in place; Release
            // later hands the same pairs to ClearObserver.
            SetObserver(ref ioSDKObservers[(int)enumDTEnum.MENU_ITEMS], ref iObserverHandle[(int)enumDTEnum.MENU_ITEMS], enumSDKStdAttributeObserver.ENUM_OBS_ITEMS);
            SetObserver(ref ioSDKObservers[(int)enumDTEnum.HELP], ref iObserverHandle[(int)enumDTEnum.HELP], enumSDKStdAttributeObserver.BASIC_OBS_HELP);
            SetObserver(ref ioSDKObservers[(int)enumDTEnum.LABEL], ref iObserverHandle[(int)enumDTEnum.LABEL], enumSDKStdAttributeObserver.BASIC_OBS_LABEL);
            SetObserver(ref ioSDKObservers[(int)enumDTEnum.HANDLING], ref iObserverHandle[(int)enumDTEnum.HANDLING], enumSDKStdAttributeObserver.BASIC_OBS_HANDLING);
            SetObserver(ref ioSDKObservers[(int)enumDTEnum.VALID_INDEX], ref iObserverHandle[(int)enumDTEnum.VALID_INDEX], enumSDKStdAttributeObserver.ENUM_VALID_OBS_INDEX);
            SetObserver(ref ioSDKObservers[(int)enumDTEnum.VALUE], ref iObserverHandle[(int)enumDTEnum.VALUE], enumSDKStdAttributeObserver.BASIC_OBS_RAW_VALUE);
            SetObserver(ref ioSDKObservers[(int)enumDTEnum.RANGE], ref iObserverHandle[(int)enumDTEnum.RANGE], enumSDKStdAttributeObserver.BASIC_OBS_RANGE);
            SetObserver(ref ioSDKObservers[(int)enumDTEnum.VALIDITY], ref iObserverHandle[(int)enumDTEnum.VALIDITY], enumSDKStdAttributeObserver.BASIC_OBS_VALIDITY);
        }

        /// <summary>
        /// Function to get type of each observer
        /// </summary>
        /// <param name="eObserverType"></param>
        /// <returns></returns>
        public override int SetObserverType(enumSDKStdAttributeObserver eObserverType)
        {


            // Kinds not registered here map to -1, which matches no Update case, so their
            // notifications change nothing.
            int iType;

            if (eObserverType == enumSDKStdAttributeObserver.ENUM_OBS_ITEMS) //0  
            {
                iType = (int)enumDTEnum.MENU_ITEMS;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.BASIC_OBS_LABEL)// 1 
            {
                iType = (int)enumDTEnum.LABEL;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.BASIC_OBS_HELP) //2 
            {
                iType = (int)enumDTEnum.HELP;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.ENUM_VALID_OBS_INDEX) //3 
            {
                iType = (int)enumDTEnum.VALID_INDEX;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.BASIC_OBS_RAW_VALUE) //4 
            {
                iType = (int)enumDTEnum.VALUE;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.BASIC_OBS_HANDLING) //5 
            {
                iType = (int)enumDTEnum.HANDLING;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.BASIC_OBS_RANGE) // 6
            {
                iType = (int)enumDTEnum.RANGE;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.BASIC_OBS_VALIDITY) // 7
            {
                iType = (int)enumDTEnum.VALIDITY;
            }
            else
            {
               iType = -1;
            }

            return iType;
        }

        /// <summary>
        /// Clears all the alocated observers
        /// </summary>
        public override void Release()
        {
            try
            {
                if (ioSDKObservers != null && iObserverHandle != null)
                {
                    // The bound of 8 matches the array size set in SetParameters, so every slot
                    // reaches ClearObserver.
                    for (int iIndex = 0; iIndex < 8; iIndex++)
                    {
                        ClearObserver(ref ioSDKObservers[iIndex], ref iObserverHandle[iIndex]);
                    }
                }

                if (Items != null)
                {
                    // Items and Ranges are emptied and then nulled. Afterward Findkey returns 0,
                    // and a MENU_ITEMS or VALID_INDEX update throws NullReferenceException, which
                    // Update logs.
                    Items.Clear();
                    Items = null;
                }

                if (Ranges != null)
                {
                    Ranges.Clear();
                    Ranges = null;
                }

                oComboBoxCtrl = null;
            }
            catch (Exception ex)
            {
                // The log entry carries the class name and the current method name.
                CLog.AddToErrorLog(ex.ToString(), "[CEVariableEnum - " + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] : ");
            }
            // This call sits outside the try, so base cleanup still runs when clearing an observer
            // throws.
            base.Release();
        }

        /// <summary>
        /// Called when the observer is notified
        /// </summary>
        /// <param name="iObserver"></param>
        /// <param name="oVarNewValue"></param>
        public override void Update(int iObserver, object oVarNewValue)
        {
            try
            {
                // A null value is dropped before the switch, so no case runs for it, including the
                // ones that raise OnAsyncResult.
                if (oVarNewValue != null)
                {
                    switch (iObserver)
                    {
                        case (int)enumDTEnum.MENU_ITEMS:    //Enum Element List(Enum)
                                // The list is cleared first so each notification replaces the
                                // items rather than appending to them. The value is a
                                // two-dimensional array with the key in column 0 and the text in
                                // column 1; for example {{10,"Off"},{20,"On"}} yields keys 10 and
                                // 20.
                                Items.Clear();
                                for (int i = 0; i < ((Array)(oVarNewValue)).GetLength(0); i++)
                                {
                                    Items.Add(((Array)(oVarNewValue)).GetValue(i, 0), ((Array)(oVarNewValue)).GetValue(i, 1));
                                }
                            break;
                        case (int)enumDTEnum.LABEL:         //Label (String)
                                // With NoLabelQualifier set, the label is forced empty whatever
                                // the SDK sends.
                                if (!NoLabelQualifier)
                                {
                                    sLabel = Convert.ToString(oVarNewValue);
                                }
                                else
                                {
                                    sLabel = string.Empty;
                                }
                                break;

                        case (int)enumDTEnum.HELP:              //Help (String)
                                sHelp = Convert.ToString(oVarNewValue);
                            break;
                        case (int)enumDTEnum.VALID_INDEX:
                                if (oVarNewValue != null)
                                {
                                    iSelectedIndex = SetIndex(oVarNewValue);                                
                                }
                            // Only VALID_INDEX, HANDLING and VALIDITY raise OnAsyncResult; item,
                            // label, help and value changes are stored without it.
                            OnAsyncResult(0, this, true);

                                break;
                        case (int)enumDTEnum.VALUE:              //Value (Index)
                                // The raw value is kept as trimmed text and is not mapped to a
                                // list position here.
                                sValue = Convert.ToString(oVarNewValue).Trim();                                
                            break;
                        case (int)enumDTEnum.HANDLING:      //Handling (Enum)
                                eHandling = (enumSDKHandlingFlags)Enum.ToObject(typeof(enumSDKHandlingFlags), oVarNewValue);
                                // READ makes the variable read-only. READ_WRITE does so only when
                                // the ReadOnlyQualifier copied from the parent is set, and any
                                // other flag leaves it writable.
                                if (eHandling == enumSDKHandlingFlags.READ)
                                {
                                    ReadOnly = true;
                                }
                                else if ((eHandling == enumSDKHandlingFlags.READ_WRITE) && (ReadOnlyQualifier))
                                {
                                    ReadOnly = true;
                                }
                                else
                                {
                                    ReadOnly = false;
                                }
                            OnAsyncResult(0, this, true);
                            break;
                        case (int)enumDTEnum.RANGE:         //Range
                            if (oVarNewValue != null)
                            {
                                ArrayList alRangeBounds = new ArrayList();
                                if (((Array)(oVarNewValue)).GetValue(0) != null)
                                    alRangeBounds.Add(((Array)(oVarNewValue)).GetValue(0));
                                if (((Array)(oVarNewValue)).GetValue(1) != null)
                                    alRangeBounds.Add(((Array)(oVarNewValue)).GetValue(1));
                            }
                            break;
                        case (int)enumDTEnum.VALIDITY:      //Validity
                                // A value that is not an object[] throws InvalidCastException; the
                                // catch logs it and the notification is skipped.
                                oErrorInformation = (object[])oVarNewValue;
                            OnAsyncResult(0, this, true);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEVariableEnum - " + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] : ");
            }
        }
        #endregion
        #region Variables Declaration

        /// <summary>
        /// Holds state of handling qualifiers
        /// </summary>
        public enumSDKHandlingFlags eHandling;


        /// <summary>
        /// Holds enumeration list items
        /// </summary>
        public CKeyedList Items;

        /// <summary>
        /// Holds enumeration range list items
        /// </summary>
        public CKeyedList Ranges;

        /// <summary>
        /// Position in Items of the current selection, or -1 when the reported text is not in the
        /// list.
        /// </summary>
        public Int32 iSelectedIndex;
        #endregion
        #region Controls
        /// <summary>
        /// Created in the constructor, returned by GetControl and set to null by Release.
        /// </summary>
        protected CEComboBoxCtrl oComboBoxCtrl = null;
        #endregion
    }
}
