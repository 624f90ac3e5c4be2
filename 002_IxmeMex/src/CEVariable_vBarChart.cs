/*
 * Represents a variable shown as a vertical bar chart, feeding a CE_vBarChartCtrl. It takes
 * access, the SDK manager and validity from its parent node. It registers eight observers: help,
 * label, unit, item value, error level, handling, access and error information. Update stores
 * these values, derives ReadOnly from handling, and signals the control through OnAsyncResult when
 * the label or value changes. Release unsubscribes every slot, drops the control and then calls
 * the base release.
 */
using SDKTYPELIBLib;
using System;
using IxmeMex.Controls;
using System.Windows.Forms;

namespace IxmeMex
{
	public class CEVariable_vBarChart : CEData
	{
		#region Private Data

		public string sUnit;
		public SDKTYPELIBLib.enumSDKHandlingFlags eHandling;

		/// <summary>
		/// Chart control returned by GetControl. Release sets it to null.
		/// </summary>
		protected CE_vBarChartCtrl oCE_vBarChartCtrl = null;

		#endregion Private Data

		#region CEData Constructors

		public CEVariable_vBarChart(CEData oDataParent, string sIdentifierValue)
		{
			sIdentifier = sIdentifierValue;
			eAccess = oDataParent.eAccess ;
			ioISDKManager = oDataParent.ioISDKManager ;
			oParent = oDataParent;
			bValidity = oDataParent.bValidity;
			eStyle = enumMenuType.CHART;
			oCDataLayer = CDataLayer.Instance();

			SetParameters();
			
			// The control is created after the observers are registered. It receives the parent's
			// identifier rather than sIdentifierValue.
			oCE_vBarChartCtrl = new IxmeMex.Controls.CE_vBarChartCtrl(this, oDataParent.sIdentifier);
		}
		
		#endregion CEData Constructors

		#region Public Function


		public override System.Windows.Forms.Control GetControl()
		{ return oCE_vBarChartCtrl; }


		public override void SetParameters()
		{
			ioSDKObservers = new SDKTYPELIBLib.ISDKObserver[8];
			iObserverHandle = new int[8];
			// Help and label are subscribed only while empty or null. Otherwise slot 0 or 1
			// remains a null entry in the array.
			if (sHelp == string.Empty || sHelp == null)
			{
				SetObserver(ref ioSDKObservers[0], ref iObserverHandle[0], (enumSDKStdAttributeObserver) enumSDKDDItemStdAttributeObserver.OBSERVER_HELP);
			}

			if (sLabel == string.Empty || sLabel == null)
			{
				SetObserver(ref ioSDKObservers[1], ref iObserverHandle[1], enumSDKStdAttributeObserver.OBSERVER_LABEL);
			}
			
			SetObserver(ref ioSDKObservers[2], ref iObserverHandle[2], enumSDKStdAttributeObserver.OBSERVER_UNIT);
			SetObserver(ref ioSDKObservers[3], ref iObserverHandle[3], enumSDKStdAttributeObserver.OBSERVER_ITEMVALUE);
			SetObserver(ref ioSDKObservers[4], ref iObserverHandle[4], enumSDKStdAttributeObserver.OBSERVER_ERRORLEVEL);
			SetObserver(ref ioSDKObservers[5], ref iObserverHandle[5], enumSDKStdAttributeObserver.OBSERVER_HANDLING);
			SetObserver(ref ioSDKObservers[6], ref iObserverHandle[6], (enumSDKStdAttributeObserver) enumSDKDDItemStdAttributeObserver.OBSERVER_ACCESSC);
			SetObserver(ref ioSDKObservers[7], ref iObserverHandle[7], (enumSDKStdAttributeObserver) enumSDKDDItemExStdAttributeObserver.OBSERVER_ITEM_ERROR_INFO);
		}

		
		/// <summary>
		/// Uses the same slot layout as SetParameters: help 0 through error information 7.
		/// Unrecognised types return -1.
		/// </summary>
		public override int SetObserverType(enumSDKStdAttributeObserver eObserverType)
		{
			int iIndex;
			if (eObserverType == (enumSDKStdAttributeObserver) enumSDKDDItemStdAttributeObserver.OBSERVER_HELP)
				{iIndex = 0;}
			else if (eObserverType == enumSDKStdAttributeObserver.OBSERVER_LABEL)
				{iIndex = 1;}
			else if (eObserverType == enumSDKStdAttributeObserver.OBSERVER_UNIT)
				{iIndex = 2;}
			else if (eObserverType == enumSDKStdAttributeObserver.OBSERVER_ITEMVALUE)
				{iIndex = 3;}
			else if (eObserverType == enumSDKStdAttributeObserver.OBSERVER_ERRORLEVEL)
				{iIndex = 4;}
			else if (eObserverType == enumSDKStdAttributeObserver.OBSERVER_HANDLING)
				{iIndex = 5;}
			else if (eObserverType == (enumSDKStdAttributeObserver) enumSDKDDItemStdAttributeObserver.OBSERVER_ACCESSC)
				{iIndex = 6;}
			else if (eObserverType == (enumSDKStdAttributeObserver) enumSDKDDItemExStdAttributeObserver.OBSERVER_ITEM_ERROR_INFO)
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
						// Loops over all eight slots, matching the array size allocated in
						// SetParameters.
						for (int ii = 0; ii < 8; ii++)
							{ClearObserver(ref ioSDKObservers[ii], ref iObserverHandle[ii]);}
					}

					oCE_vBarChartCtrl = null;
			}
			catch(Exception ex)
			{	Logger.CLog.AddToErrorLog(ex.ToString(), "[CEVariable_vBarChart - " + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : " );}

			base.Release();
		}

		public override void Update(int iObserver, object oVarNewValue)
		{try
			{
					// No null check here. Convert.ToString maps null to an empty string, while a
					// null handling value throws inside Enum.ToObject and is logged.
					switch (iObserver)
					{
							case 0	: // help
								sHelp = System.Convert.ToString(oVarNewValue);
								break;

							case 1	:// label
								sLabel = System.Convert.ToString(oVarNewValue);
								OnAsyncResult(0, this, true);
								break;

							case 2	:// unit
								sUnit = System.Convert.ToString(oVarNewValue);
								break;

							case 3	:// itemvalue
								// The item value is stored as trimmed text. The OnAsyncResult call
								// lets the control pick up the new bar level.
								sValue = System.Convert.ToString(oVarNewValue).Trim();
                                OnAsyncResult(0, this, true);
								break;

							case 5	:
								eHandling = (enumSDKHandlingFlags) Enum.ToObject(typeof(enumSDKHandlingFlags), oVarNewValue);

								// Editable only for READ_WRITE or WRITE. READ and every other
								// handling value set ReadOnly to true.
								if (eHandling == enumSDKHandlingFlags.READ_WRITE || eHandling == enumSDKHandlingFlags.WRITE)
								{ReadOnly = false;}
								else
								{ReadOnly = true;}
	
								break;

							case 7	:// error information
								// The cast throws for anything but object[], and the exception is
								// logged. This case does not call OnAsyncResult.
								oErrorInformation = (object[]) oVarNewValue;
								break;
					}
			}
			
			catch(Exception ex)
			{	Logger.CLog.AddToErrorLog(ex.ToString(), "[CEVariable_vBarChart - " + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : " );}
		}

		#endregion Public Function
	}
	
}
