/*
 * Represents a chart attached to a variable: it follows up to nine attribute observers, formats
 * incoming numeric values for display and supplies a CEChartCtrl. The constructor takes the
 * identifier from its argument, makes oDataParent itself the parent, registers the observers and
 * only then creates the chart control. Update stores label, help and unit text and the access
 * state. It converts each numeric value with sDisplayFormat, which a later case in the same switch
 * derives from a format code ending in f or e. Release clears all nine slots and then calls the
 * base release.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using Logger;

namespace IxmeMex
{
	/// <summary>
	/// The Chart class. Process specific to chart handling
	/// </summary>
	public class CEVariableChart : CEData
	{
		#region internal and protected objects
		public string							sUnit;
		public SDKTYPELIBLib.enumSDKHandlingFlags eHandling;
		
		protected Controls.CEChartCtrl			oChartCtrl			= null;
		#endregion
	
		public CEVariableChart( CEData oDataParent, string sIdentifierValue) : base()
		{
			this.sIdentifier = sIdentifierValue;
			this.eAccess = oDataParent.eAccess;
			this.ioISDKManager = oDataParent.ioISDKManager;
			// Unlike CEVariableBitEnum and CEVariableDateTime, this class sets oParent to
			// oDataParent itself, and the control below is keyed by the parent's identifier rather
			// than by sIdentifierValue.
			this.oParent = oDataParent;
			this.bValidity = oDataParent.bValidity;
			this.eStyle = enumMenuType.CHART;
			this.oCDataLayer = CDataLayer.Instance();
			SetParameters();

			oChartCtrl = new Controls.CEChartCtrl( this, oDataParent.sIdentifier);
		}

        public override System.Windows.Forms.Control GetControl()
        {
			return oChartCtrl;
        }

		public override void SetParameters()
		{
			ioSDKObservers = new SDKTYPELIBLib.ISDKObserver[9];
			iObserverHandle = new Int32[9];

			// The help and label observers are registered only while no text is set; otherwise
			// slots 0 and 1 keep a null observer and a zero handle, which Release still passes to
			// ClearObserver.
			if(sHelp==string.Empty || sHelp == null)
				SetObserver(ref ioSDKObservers[0],ref iObserverHandle[0], SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverINFO_HELP);

			if(sLabel==string.Empty || sLabel == null)
				SetObserver(ref ioSDKObservers[1],ref iObserverHandle[1], SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverINFO_LABEL);

			SetObserver(ref ioSDKObservers[5],ref iObserverHandle[5], SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverHANDLING);
			SetObserver(ref ioSDKObservers[8],ref iObserverHandle[8], SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverUNIT);
			SetObserver(ref ioSDKObservers[2],ref iObserverHandle[2], SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverCHART_HISTORICAL_INFO);
			SetObserver(ref ioSDKObservers[3],ref iObserverHandle[3], SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverVALUE);
			SetObserver(ref ioSDKObservers[4],ref iObserverHandle[4], SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverMIN_MAX);
			SetObserver(ref ioSDKObservers[6],ref iObserverHandle[6], SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverINFO_ENUM);
			SetObserver(ref ioSDKObservers[7],ref iObserverHandle[7], SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverRESPONSE_CODES);
		}

		/// <summary>
		/// Slot order is INFO_HELP 0, INFO_LABEL 1, CHART_HISTORICAL_INFO 2, VALUE 3, MIN_MAX 4,
		/// HANDLING 5, INFO_ENUM 6, RESPONSE_CODES 7 and UNIT 8, with -1 for any other type; the
		/// case numbers in Update follow it.
		/// </summary>
		public override Int32 SetObserverType( SDKTYPELIBLib.enumSDKStdAttributeObserver eObserverType)
		{
			Int32 iReturnValue;
			if(eObserverType == SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverINFO_HELP)
			{
				iReturnValue = 0;

			}
			else if(eObserverType == SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverINFO_LABEL)
			{
				iReturnValue = 1;
			}
			else if(eObserverType == SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverCHART_HISTORICAL_INFO)
			{
				iReturnValue = 2;
			}
			else if(eObserverType == SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverVALUE)
			{
				iReturnValue = 3;
			}
			else if(eObserverType == SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverMIN_MAX)
			{
				iReturnValue = 4;
			}
			else if(eObserverType == SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverHANDLING)
			{
				iReturnValue = 5;
			}
			else if(eObserverType == SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverINFO_ENUM)
			{
				iReturnValue = 6;
			}
			else if(eObserverType == SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverRESPONSE_CODES)
			{
				iReturnValue = 7;
			}
			else if(eObserverType == SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverUNIT)
			{
				iReturnValue = 8;
			}
			else
			{
				iReturnValue = -1;
			}
			return iReturnValue;
		}

		public override void Release()
		{
			try
			{
				if(ioSDKObservers != null && iObserverHandle != null)
				{
					for(Int32 index = 0; index < 9; ++index)
					{
						ClearObserver(ref ioSDKObservers[index],ref iObserverHandle[index]);
					}
				}
				oChartCtrl = null;
			}
			catch(Exception e)
			{
                CLog.AddToErrorLog(e.ToString(), "[CEVariableChart - " + MethodBase.GetCurrentMethod().Name + "] : ");
			}
            base.Release();
        }

		public override void Update( Int32 iObserver, object oVarNewValue )
		{
			try
			{
				if(oVarNewValue != null)
				{
					switch(iObserver)
					{
						case 0: //enumSDKStdAttributeObserverINFO_HELP:
							sHelp = oVarNewValue.ToString();
							break;
						case 1: //enumSDKStdAttributeObserverINFO_LABEL:
							sLabel = oVarNewValue.ToString();
							break;
						// Slot 2 is the CHART_HISTORICAL_INFO slot, and its text is what lands in
						// sUnit; the UNIT slot 8 sets sDisplayFormat instead.
						case 2:
							sUnit = oVarNewValue.ToString();
							break;
						case 3: //enumSDKStdAttributeObserverVALUE
							// Any conversion failure, such as non-numeric text, is swallowed
							// without logging: sValue keeps its old text and OnAsyncResult does
							// not fire.
							try
							{
								// Nonzero magnitudes at or below 1.175494352e-38, and infinity
								// text, both display as NaN, while zero passes through. Other
								// values use two decimals until slot 8 sets a format, so 3.14159
								// shows as 3.14.
								if (Math.Abs(Convert.ToDouble(oVarNewValue.ToString())) <= 1.175494352e-38 && Convert.ToDouble(oVarNewValue) != 0)
									sValue = "NaN";
								else if(oVarNewValue.ToString().ToLower() == "infinity" || oVarNewValue.ToString().ToLower() == "-infinity")   
                                    sValue = "NaN";
                                else if (sDisplayFormat == null)
									sValue = Convert.ToDouble(Convert.ToDecimal(oVarNewValue)).ToString("0.00");
								else
									sValue = Convert.ToDouble(oVarNewValue.ToString()).ToString(sDisplayFormat);
								OnAsyncResult(0, this, true);
							}
							catch (Exception)
							{
							}
							break;
						case 5: //enumSDKStdAttributeObserverHANDLING:
							eHandling = (SDKTYPELIBLib.enumSDKHandlingFlags)Enum.ToObject(typeof(SDKTYPELIBLib.enumSDKHandlingFlags), oVarNewValue );
							// Only ReadAndWrite and WriteOnly make the chart writable;
							// ReadOnlyQualifier is not consulted here, and no notification
							// follows.
							if(eHandling == SDKTYPELIBLib.enumSDKHandlingFlags.enumSDKHandlingReadAndWrite || eHandling == SDKTYPELIBLib.enumSDKHandlingFlags.enumSDKHandlingWriteOnly)
								ReadOnly = false;
							else
								ReadOnly = true;
							break;
						case 7: //enumSDKStdAttributeObserverRESPONSE_CODES:
							oErrorInformation = (object[])oVarNewValue;
							OnAsyncResult(0, this, true);
							break;
						case 8:
							// Single-character codes are ignored, and so are codes ending in
							// neither f nor e; both leave sDisplayFormat as it was.
							if (oVarNewValue.ToString().Length > 1)
							{
                                String[] sDisplay;
                                String[] sDisplayEng;
                                if (oVarNewValue.ToString().ToLower().EndsWith("f"))
                                {
                                    // Every f is removed and the rest is split on the dot; the
                                    // part after the dot sets the number of decimal zeros, so 2.3f
                                    // becomes "0.000". A non-numeric part makes Convert.ToInt16
                                    // throw, and the outer catch logs it.
                                    String sModDisplay = oVarNewValue.ToString().ToLower().Replace("f", "");
                                    sDisplay = sModDisplay.Split('.');
                                    if (sDisplay.Length == 2)
                                    {
                                        sDisplayFormat = "0.";
                                        sDisplayFormat = sDisplayFormat.PadRight(sDisplayFormat.Length + Convert.ToInt16(sDisplay[1]),'0');
                                    }
                                    else
                                    {
                                       sDisplayFormat = "0.";
                                    }

                                }
                                else if (oVarNewValue.ToString().ToLower().EndsWith("e"))
                                {
                                    String sModDisplay = oVarNewValue.ToString().ToLower().Replace("e", "");
                                    sDisplayEng = sModDisplay.Split('.');
                                    if (sDisplayEng.Length == 2)
                                    {
                                        sDisplayFormat = "0.";
                                        // The same scheme adds an exponent: 1.4e becomes
                                        // "0.0000E+000", and a code without a dot gives "0.E+000".
                                        sDisplayFormat = sDisplayFormat.PadRight(sDisplayFormat.Length + Convert.ToInt16(sDisplayEng[1]),'0') + "E+000";
                                    }
                                    else
                                    {
                                        sDisplayFormat = "0.E+000";
                                    }
                                }

							}
							break;
					}
				}
			}
			catch(Exception e)
			{
                // The error is logged and swallowed, so fields set earlier in this call keep their
                // new values.
                CLog.AddToErrorLog(e.ToString(), "[CEVariableChart - " + MethodBase.GetCurrentMethod().Name + "] : ");
			}
		}
	}
}
