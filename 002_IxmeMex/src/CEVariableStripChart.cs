using System;
using System.Windows.Forms;
using System.Reflection;
using Logger;

using SDKTYPELIBLib;
using IxmeMex.Controls;


namespace IxmeMex
{
    /// <summary>
    ///		This class is used for representing a Strip Chart view.
    /// </summary>
    public class CEVariableStripChart : CEData
    {
        /// <summary>
        /// Gets or sets a description for unit of variable. 
        /// </summary>
        public string sUnit;

        /// <summary>
        /// The input/output handling flags for a device description data item.
        /// </summary>
        public enumSDKHandlingFlags eHandling;

        protected CEStripChartCtrl oCEStripChartCtrl = null;

		/// <summary>
		/// C’tor
		/// </summary>
		/// <param name="oDataParent"></param>
        public CEVariableStripChart(CEData oDataParent, string sIdentifierValue)
		{
            // The identifier comes from the argument, not from the parent.
            sIdentifier = sIdentifierValue;
			eAccess = oDataParent.eAccess;
            ioISDKManager = oDataParent.ioISDKManager;
            // Here the parent is the given item itself, not that item's parent as in the text-box
            // variables.
            oParent = oDataParent;
            bValidity = oDataParent.bValidity;

            // The style is fixed to CHART whatever the parent's style is.
            eStyle = enumMenuType.CHART;
            oCDataLayer = CDataLayer.Instance();

			SetParameters();
            // The chart control takes the parent's identifier, which may differ from this item's
            // own identifier.
            oCEStripChartCtrl = new CEStripChartCtrl(this,oDataParent.sIdentifier);
        }

        public override Control GetControl()
        {
            return oCEStripChartCtrl;
        }

		/// <summary>
		/// Initializes all parameters, sets observer
		/// </summary>
        public override void SetParameters()
        {
            //Create observer
            ioSDKObservers = new ISDKObserver[8];
            // Both arrays have eight slots, matching SetObserverType and the loop in Release.
            iObserverHandle = new int[8];

            //Modul help
            if (sHelp == string.Empty || sHelp == null)
            {
                // Help is observed only while it is still empty or null.
                SetObserver(ref ioSDKObservers[0], ref iObserverHandle[0], enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_HELP);
            }

            //Modul label
            if (sLabel == string.Empty || sLabel == null)
            {
                SetObserver(ref ioSDKObservers[1], ref iObserverHandle[1], enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_LABEL);
            }
			
			//Modul unit
            SetObserver(ref ioSDKObservers[2], ref iObserverHandle[2], enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_UNIT);
			
			//Modul value
            SetObserver(ref ioSDKObservers[3], ref iObserverHandle[3], enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_RAW_VALUE);
            
            //Modul items
            SetObserver(ref ioSDKObservers[4], ref iObserverHandle[4], enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_ITEMS);

			//Modul Handling
            SetObserver(ref ioSDKObservers[5], ref iObserverHandle[5], enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_HANDLING);

			//Modul Validity
            SetObserver(ref ioSDKObservers[6], ref iObserverHandle[6], enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_VALIDITY);

			//Modul max_value
            SetObserver(ref ioSDKObservers[7], ref iObserverHandle[7], enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_MAX_VALUE);
        }

		/// <summary>
		/// Convert iObserver from eObserverType for CEData
		/// </summary>
		/// <param name="eObserverType"></param>
		/// <returns></returns>
        public override int SetObserverType(enumSDKStdAttributeObserver eObserverType)
        {
			// The indices here must match the slots in SetParameters and the cases in Update.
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
            else if (eObserverType == enumSDKStdAttributeObserver.STD_ATTR_OBSERVER_RAW_VALUE)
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
            else //none supported attribut
            {
                // -1 marks an attribute the chart does not handle, such as display or edit format.
                iAttributeModul = -1; //Can not handle this value in TrendGraph 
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
                    // The bound must equal the array length, currently eight.
                    for (int i = 0; i < 8; i++)
					{
						ClearObserver (ref ioSDKObservers[i],ref iObserverHandle[i]);
					}
				}
                oCEStripChartCtrl = null;

			}
			catch (Exception oException)
			{
                // Errors are logged and the base release below still runs.
                CLog.AddToErrorLog(oException.ToString(), "[CEVariableStripChart - " + MethodBase.GetCurrentMethod().Name + "] : ");
			}

			//Call Base Method
			base.Release();
		}

		/// <summary>
        /// Update attributes with observer values
        /// </summary>
		/// <param name="iObserver">Reference to observer attributes</param>
        /// <param name="oVarNewValue">Observerd changed4 value</param>
        public override void Update(int iObserver, Object oVarNewValue)
		{
			try
			{
				// Unlike the text-box variables, there is no null guard. Convert.ToString(null)
				// gives an empty string, so help, label, unit and value are then cleared.
				switch(iObserver)
				{
					case 0:
						sHelp = System.Convert.ToString(oVarNewValue);
						break;

					case 1:
						// The no-label qualifier is not applied here, so the label is always taken
						// as received.
						sLabel = System.Convert.ToString(oVarNewValue);
						break;

					case 2:
						sUnit = System.Convert.ToString(oVarNewValue);
						break;

					case 3:
                        sValue = System.Convert.ToString(oVarNewValue).Trim();
                        // Only value changes are reported to the control. Handling and error
                        // information changes are not.
                        OnAsyncResult(0, this, true);
						break;

					case 5:
						eHandling = (enumSDKHandlingFlags)Enum.ToObject(typeof(enumSDKHandlingFlags), oVarNewValue);
                        // READ_WRITE and WRITE_ONLY make the chart editable. Every other handling
                        // makes it read-only, and the read-only qualifier is not consulted.
                        if (eHandling == enumSDKHandlingFlags.HANDLING_READ_WRITE || eHandling == enumSDKHandlingFlags.HANDLING_WRITE_ONLY) //dependible variable strings are READ_WRITE, but we still need to be able to read them
						{
							ReadOnly = false;
						}
						else
						{
							ReadOnly = true;
						}
						break;

					case 7:
						// A null value gives null error information. A value that is not object[]
						// throws and is logged.
						oErrorInformation = (object[])oVarNewValue;
						break;

				}
			}
			catch (Exception oException)
			{
                CLog.AddToErrorLog(oException.ToString(), "[CEVariableStripChart - " + MethodBase.GetCurrentMethod().Name + "] : ");
			}
		}
    }
}
