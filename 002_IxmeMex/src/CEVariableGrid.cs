/*
 * Represents a table-typed variable as a grid control. Unlike the other variable classes here, it
 * takes its identifier as an argument and keeps the passed data object itself as oParent. It
 * registers eight SDK attribute observers and maps their kinds to slot numbers in SetObserverType.
 * Update then stores help, label, unit, checked value, error information and read-only state.
 * Release clears the observer slots and the control, then calls the base release.
 */
using System;
using System.Windows.Forms;
using SDKTYPELIBLib;
using Logger;
using Common;
using IxmeMex.Controls;
namespace IxmeMex
{
    /// <summary>
    /// Special Case of CEVariable. Called when the variable type is Grid(Table)
    /// </summary>
    public class CEVariableGrid :
                            CEData
    {
        #region Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public CEVariableGrid(CEData oDataParent,string sIdentifierValue)
        {   
            sIdentifier = sIdentifierValue; //As we don't have any reference for this method we can't get the sIdentifier from the oDataParent
            eAccess = oDataParent.eAccess;
            ioISDKManager = oDataParent.ioISDKManager;
            // oParent is the passed object itself, not that object's own parent as in the
            // enumeration, float and index variables.
            oParent = oDataParent;
            bValidity = oDataParent.bValidity;
            oCDataLayer = CDataLayer.Instance();
            SetParameters();
            // The grid control receives the parent's sIdentifier rather than the identifier passed
            // in, so the two can differ.
            oCEGridCtrl = new CEGridCtrl(this,oDataParent.sIdentifier);
        }

        /// <summary>
        /// Gets control associated with the CEVariableGrid
        /// </summary>
        /// <returns></returns>
        public override Control GetControl()
        {
            return (oCEGridCtrl);
        }

        /// <summary>
        /// Allocation of all the observers
        /// </summary>
        public override void SetParameters()
        {
            // Eight slots indexed by enumDTGrid. The value slot observes the checked-value kind
            // rather than the raw value.
            ioSDKObservers = new ISDKObserver[8];
            iObserverHandle = new int[8];
            // Help and label observers are registered only while those fields are null or empty.
            if (sHelp == string.Empty || sHelp == null)
            {
                SetObserver(ref ioSDKObservers[(int)enumDTGrid.HELP], ref iObserverHandle[(int)enumDTGrid.HELP], enumSDKStdAttributeObserver.BASIC_OBS_HELP);
            }
            if (sLabel == string.Empty || sLabel == null)
            {
                SetObserver(ref ioSDKObservers[(int)enumDTGrid.LABEL], ref iObserverHandle[(int)enumDTGrid.LABEL], enumSDKStdAttributeObserver.BASIC_OBS_LABEL);
            }
            SetObserver(ref ioSDKObservers[(int)enumDTGrid.UNIT], ref iObserverHandle[(int)enumDTGrid.UNIT], enumSDKStdAttributeObserver.BASIC_OBS_UNIT);
            SetObserver(ref ioSDKObservers[(int)enumDTGrid.VALUE], ref iObserverHandle[(int)enumDTGrid.VALUE], enumSDKStdAttributeObserver.BASIC_OBS_CHECKED_VALUE);
            SetObserver(ref ioSDKObservers[(int)enumDTGrid.RANGE], ref iObserverHandle[(int)enumDTGrid.RANGE], enumSDKStdAttributeObserver.BASIC_OBS_RANGE);
            SetObserver(ref ioSDKObservers[(int)enumDTGrid.HANDLING], ref iObserverHandle[(int)enumDTGrid.HANDLING], enumSDKStdAttributeObserver.BASIC_OBS_HANDLING);
            SetObserver(ref ioSDKObservers[(int)enumDTGrid.MENU_ITEMS], ref iObserverHandle[(int)enumDTGrid.MENU_ITEMS], enumSDKStdAttributeObserver.ENUM_OBS_ITEMS);
            SetObserver(ref ioSDKObservers[(int)enumDTGrid.ERROR_INFORMATION], ref iObserverHandle[(int)enumDTGrid.ERROR_INFORMATION], enumSDKStdAttributeObserver.BASIC_OBS_VALIDITY);
        }

        /// <summary>
        /// Function to get type of each observer
        /// </summary>
        /// <param name="eObserverType"></param>
        /// <returns></returns>
        public override int SetObserverType(enumSDKStdAttributeObserver eObserverType)
        {
            // Unlisted kinds map to -1, which no Update case matches.
            int iType;
            if (eObserverType == enumSDKStdAttributeObserver.BASIC_OBS_HELP) //0 
            {
                iType = (int)enumDTGrid.HELP;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.BASIC_OBS_LABEL)// 1 
            {
                iType = (int)enumDTGrid.LABEL;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.BASIC_OBS_UNIT) //2 
            {
                iType = (int)enumDTGrid.UNIT;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.BASIC_OBS_CHECKED_VALUE) //3 
            {
                iType = (int)enumDTGrid.VALUE;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.BASIC_OBS_RANGE) // 4
            {
                iType = (int)enumDTGrid.RANGE;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.BASIC_OBS_HANDLING) // 5
            {
                iType = (int)enumDTGrid.HANDLING;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.ENUM_OBS_ITEMS) // 6
            {
                iType = (int)enumDTGrid.MENU_ITEMS;
            }
            else if (eObserverType == enumSDKStdAttributeObserver.BASIC_OBS_VALIDITY) // 7
            {
                iType = (int)enumDTGrid.ERROR_INFORMATION;
            }
            else
            {
                 iType = -1;
            }

            return iType;
        }

        /// <summary>
        /// Clears all the observers
        /// </summary>
        public override void Release()
        {
            try
            {
                if (ioSDKObservers != null && iObserverHandle != null)
                {
                    // All eight slots reach ClearObserver, including any left empty by the
                    // conditional help and label registration.
                    for (int iIndex = 0; iIndex < 8; iIndex++)
                    {
                        ClearObserver(ref ioSDKObservers[iIndex], ref iObserverHandle[iIndex]);
                    }
                }
                oCEGridCtrl = null;
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEVariableGrid - " + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] : ");
            }
            // This call is outside the try, so it runs even if clearing fails.
            base.Release();
        }

        /// <summary>
        /// Called when the observers are notified
        /// </summary>
        /// <param name="iObserver"></param>
        /// <param name="oVarNewValue"></param>
        public override void Update(int iObserver, object oVarNewValue)
        {
            try
            {
                // No null check comes before the switch. Convert.ToString turns null into an empty
                // string for the text cases, a null error array is stored as null, and a null
                // handling value throws in Enum.ToObject and is logged.
                switch (iObserver)
                {
                    case (int)enumDTGrid.HELP://Help (String)
                        sHelp = Convert.ToString(oVarNewValue);
                        break;
                    case (int)enumDTGrid.LABEL:	//Label (String)
                        // The label is stored as received, with no NoLabelQualifier check.
                        sLabel = Convert.ToString(oVarNewValue);
                        break;
                    case (int)enumDTGrid.UNIT:	//UNIT (String)
                        sUnit = Convert.ToString(oVarNewValue);
                        break;

                    case (int)enumDTGrid.VALUE: //Value
                        sValue = Convert.ToString(oVarNewValue).Trim();
                        break;
                    case (int)enumDTGrid.ERROR_INFORMATION:	//Error Information	
                        oErrorInformation = (object[])oVarNewValue;
                        break;
                    case (int)enumDTGrid.HANDLING:      //Handling(Enum)
                        eHandling = (enumSDKHandlingFlags)Enum.ToObject(typeof(enumSDKHandlingFlags), oVarNewValue);

                        // Only WRITE and READ_WRITE make the grid writable; READ and any other
                        // flag make it read-only. ReadOnlyQualifier is not consulted.
                        if (eHandling == enumSDKHandlingFlags.WRITE)
                        {
                            ReadOnly = false;
                        }
                        else if (eHandling == enumSDKHandlingFlags .READ_WRITE )
                        {
                            ReadOnly = false;
                        }
                        else 
                        {
                            ReadOnly = true;
                        }       
                        
                        // HANDLING is the only case here that raises OnAsyncResult.
                        OnAsyncResult(0, this, true);
                        break;
                   
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                CLog.AddToErrorLog(ex.ToString(), "[CEVariableGrid - " + System.Reflection.MethodInfo.GetCurrentMethod().Name + "] : ");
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
        /// Data grid object
        /// </summary>
        public CEGridCtrl oCEGridCtrl = null;
        #endregion
    }
}
