/*
 * Keeps the state of one index-typed variable and shows it through an index combo box. It holds a
 * key-to-text Items list filled from SDK notifications and tracks the selected position in
 * iSelectedIndex. The selection is set in two ways: a VALID_INDEX notification matches the item
 * text, and a raw VALUE notification matches the item key. Observers are registered at
 * construction. Release clears them, drops the collections and the control, then runs the base
 * release.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using SDKTYPELIBLib;
using Logger;
using Common;
using VelledexCollectionLayer;

namespace IxmeMex
{
    /// <summary>
    /// Called when the variable type is index
    /// </summary>
    public class CEVariableIndex :
                            CEData
    {
        #region Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public CEVariableIndex(CEData oDataParent)
        {
            sIdentifier = oDataParent.sIdentifier;
            eAccess = oDataParent.eAccess;
            ioISDKManager = oDataParent.ioISDKManager;
            oParent = oDataParent.oParent;
            // The parent must be a CEVariable for this cast. NoLabelQualifier is not copied,
            // unlike in the enumeration variable.
            ReadOnlyQualifier = ((CEVariable)(oDataParent)).ReadOnlyQualifier;
            eType = oDataParent.eType;
            eStyle = oDataParent.eStyle;
            bValidity = oDataParent.bValidity;
            oMenuChildCollection = new CKeyedList();
            oCDataLayer = CDataLayer.Instance();
            // Items and Ranges exist before observers are registered and remain until Release sets
            // them to null.
            Items = new CKeyedList();
            Ranges = new CKeyedList();
            SetParameters();
            // Returned by GetControl and set to null in Release.
            oComboBoxIndexCtrl=new CEComboBoxIndexCtrl(this,oDataParent.sIdentifier);
        }

        /// <summary>
        /// Returns the edit control associated with CEVariableIndex
        /// </summary>
        /// <returns></returns>
        public override Control GetControl()
        {
            return (oComboBoxIndexCtrl);
        }

        /// <summary>
        /// Finds the position of the entry whose text equals element 1 of the VALID_INDEX array, or
        /// -1 if there is none. The key in element 0 is not compared. Example: Items with key 1
        /// "Low" then key 2 "High" and the array {2, "High"} give 1.
        /// </summary>
        private int SetIndex(object oIndex)
        {
            int iIndex = -1;
            string sComputedKey = Convert.ToString(((Array)(oIndex)).GetValue(1));

            // ContainsValue skips the walk when the text is absent. The loop fetches each entry's
            // text through its key and stops at the first culture-aware match.
            if (Items.ContainsValue(sComputedKey))
            {
                for (int index = 0; index < Items.Count; index++)
                {
                    string sItems = (string)Items.GetValue(Convert.ToUInt64(Items.KeyOf(index)));
                    if (sItems.CompareTo(sComputedKey) == 0)
                    {
                        iIndex = index;
                        break;
                    }
                }
            }
            return iIndex;
        }

        /// <summary>
        /// Converts the key at a list position to ulong; with the list above, position 1 gives 2.
        /// It returns 0 when Items is null after Release, the same result as a stored key of 0.
        /// </summary>
        public ulong Findkey(int index)
        {
            ulong lKey = 0;
            if (Items != null)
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
            // Eight slots indexed by enumDTIndex; each index also matches SetObserverType's result
            // and Update's case label for that kind.
            ioSDKObservers = new ISDKObserver[8];
            iObserverHandle = new int[8];
            SetObserver(ref ioSDKObservers[(int)enumDTIndex.MENU_ITEMS], ref iObserverHandle[(int)enumDTIndex.MENU_ITEMS], enumSDKStdAttributeObserver.ENUM_OBS_ITEMS);
            SetObserver(ref ioSDKObservers[(int)enumDTIndex.HELP], ref iObserverHandle[(int)enumDTIndex.HELP], enumSDKStdAttributeObserver.BASIC_OBS_HELP);
            SetObserver(ref ioSDKObservers[(int)enumDTIndex.LABEL], ref iObserverHandle[(int)enumDTIndex.LABEL], enumSDKStdAttributeObserver.BASIC_OBS_LABEL);
            SetObserver(ref ioSDKObservers[(int)enumDTIndex.HANDLING], ref iObserverHandle[(int)enumDTIndex.HANDLING], enumSDKStdAttributeObserver.BASIC_OBS_HANDLING);
            SetObserver(ref ioSDKObservers[(int)enumDTIndex.VALID_INDEX], ref iObserverHandle[(int)enumDTIndex.VALID_INDEX], enumSDKStdAttributeObserver.ENUM_VALID_OBS_INDEX);
            SetObserver(ref ioSDKObservers[(int)enumDTIndex.VALUE], ref iObserverHandle[(int)enumDTIndex.VALUE], enumSDKStdAttributeObserver.BASIC_OBS_RAW_VALUE);
            SetObserver(ref ioSDKObservers[(int)enumDTIndex.RANGE], ref iObserverHandle[(int)enumDTIndex.RANGE], enumSDKStdAttributeObserver.BASIC_OBS_RANGE);
            SetObserver(ref ioSDKObservers[(int)enumDTIndex.VALIDITY], ref iObserverHandle[(int)enumDTIndex.VALIDITY], enumSDKStdAttributeObserver.BASIC_OBS_VALIDITY);
        }

        /// <summary>
        /// Function to get type of each observer
        /// </summary>
        /// <param name="eObserverType"></param>
        /// <returns></returns>
        public override int SetObserverType(enumSDKStdAttributeObserver eObserverType)
        {
            // Any kind not registered here gives -1, which no Update case matches.
            int iType;

            if (eObserverType == enumSDKStdAttributeObserver.ENUM_OBS_ITEMS) //0  
            {
                iType = (int)enumDTIndex.MENU_ITEMS;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.BASIC_OBS_LABEL)// 1 
            {
                iType = (int)enumDTIndex.LABEL;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.BASIC_OBS_HELP) //2 
            {
                iType = (int)enumDTIndex.HELP;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.ENUM_VALID_OBS_INDEX) //3 
            {
                iType = (int)enumDTIndex.VALID_INDEX;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.BASIC_OBS_RAW_VALUE) //4 
            {
                iType = (int)enumDTIndex.VALUE;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.BASIC_OBS_HANDLING) //5 
            {
                iType = (int)enumDTIndex.HANDLING;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.BASIC_OBS_RANGE) // 6
            {
                iType = (int)enumDTIndex.RANGE;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.BASIC_OBS_VALIDITY) // 7
            {
                iType = (int)enumDTIndex.VALIDITY;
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
                    for (int iIndex = 0; iIndex < 8; iIndex++)
                    {
                        // Every slot of the array filled at construction goes through
                        // ClearObserver.
                        ClearObserver(ref ioSDKObservers[iIndex], ref iObserverHandle[iIndex]);
                    }
                }

                if (Items != null)
                {
                    // Once Items is null, item, valid-index and value notifications throw and are
                    // logged, and Findkey returns 0.
                    Items.Clear();
                    Items = null;
                }

                if (Ranges != null)
                {
                    Ranges.Clear();
                    Ranges = null;
                }

                oComboBoxIndexCtrl = null;
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEVariableIndex - " + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] : ");
            }
            // This call is outside the try, so an earlier failure does not skip base cleanup.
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
                // Null values are ignored, so none of the notifications below are raised for them.
                if (oVarNewValue != null)
                {
                    switch (iObserver)
                    {
                        case (int)enumDTIndex.MENU_ITEMS:    //Enum Element List(Enum)
                            // The list is rebuilt from a two-column array, with the key in column
                            // 0 and the text in column 1. Clearing first means the latest
                            // notification replaces the earlier items.
                            Items.Clear();
                            for (int i = 0; i < ((Array)(oVarNewValue)).GetLength(0); i++)
                            {
                                Items.Add(((Array)(oVarNewValue)).GetValue(i, 0), ((Array)(oVarNewValue)).GetValue(i, 1));
                            }
                            break;
                        case (int)enumDTIndex.LABEL:         //Label (String)
                                // The label is always stored, with no NoLabelQualifier check.
                                sLabel = Convert.ToString(oVarNewValue);
                            break;

                        case (int)enumDTIndex.HELP:              //Help (String)
                            sHelp = Convert.ToString(oVarNewValue);
                            break;
                        case (int)enumDTIndex.VALID_INDEX:              //Valid Index
                            if (oVarNewValue != null)
                            {
                                // If the value is not an array, the cast in SetIndex throws before
                                // the notification; the old selection stays and the catch logs the
                                // error.
                                iSelectedIndex = SetIndex(oVarNewValue);
                            }
                            // VALID_INDEX, VALUE, HANDLING and VALIDITY notify; item, label, help
                            // and range changes are stored without notifying.
                            OnAsyncResult(0, this, true);

                            break;
                        case (int)enumDTIndex.VALUE:              //Value (Index)
                            // The trimmed text is stored before the key lookup, so sValue is
                            // updated even when the lookup then throws.
                            sValue = Convert.ToString(oVarNewValue).Trim();
                            if (oVarNewValue != null)
                            {
                                // The raw value is an item key; the selected position is where that
                                // key sits in Items, or -1 when absent. Text that
                                // is not an integer throws before the notification, and the outer
                                // catch only logs it.
                                ulong lRawKey = Convert.ToUInt64(oVarNewValue.ToString());
                                // For example, with keys 1 and 2, a raw value of 2 selects
                                // position 1 and a raw value of 5 leaves -1.
                                iSelectedIndex = -1;
                                for (int index = 0; index < Items.Count; index++)
                                {
                                    if (Convert.ToUInt64(Items.KeyOf(index)) == lRawKey)
                                    {
                                        iSelectedIndex = index;
                                        break;
                                    }
                                }
                            }
                            OnAsyncResult(0, this, true);
                            break;
                        case (int)enumDTIndex.HANDLING:      //Handling (Enum)
                            eHandling = (enumSDKHandlingFlags)Enum.ToObject(typeof(enumSDKHandlingFlags), oVarNewValue);
                            // READ, or READ_WRITE with ReadOnlyQualifier, makes the variable
                            // read-only; anything else makes it writable.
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
                        case (int)enumDTIndex.RANGE:         //Range
                            if (oVarNewValue != null)
                            {
                                ArrayList alRangeBounds = new ArrayList();
                                if (((Array)(oVarNewValue)).GetValue(0) != null)
                                    alRangeBounds.Add(((Array)(oVarNewValue)).GetValue(0));
                                if (((Array)(oVarNewValue)).GetValue(1) != null)
                                    alRangeBounds.Add(((Array)(oVarNewValue)).GetValue(1));
                            }
                            break;
                        case (int)enumDTIndex.VALIDITY:      //Validity
                            // A value that is not an object[] throws and is logged, with no
                            // notification.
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
                CLog.AddToErrorLog(ex.ToString(), "[CEVariableIndex - " + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] : ");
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
        /// Position in Items of the current selection, or -1 when the reported text or key is not
        /// found. The constructor leaves it at the field default of 0.
        /// </summary>
        public Int32 iSelectedIndex;
        #endregion
        #region Controls
        /// <summary>
        /// Created in the constructor and returned by GetControl.
        /// </summary>
        protected CEComboBoxIndexCtrl oComboBoxIndexCtrl = null;
        #endregion
    }
}
