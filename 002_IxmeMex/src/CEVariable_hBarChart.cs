/*
 * Represents a variable shown as a horizontal bar chart. It takes access, the SDK manager and
 * validity from its parent node and registers eight observers. These cover help, label, unit, item
 * value, error level, handling, access and error information, and their values feed a
 * CE_hBarChartCtrl. Update keeps the latest attributes and turns handling into ReadOnly. It calls
 * OnAsyncResult after label and value changes so the chart can redraw. Release clears the
 * observers, drops the chart control and then runs the base release.
 */
using SDKTYPELIBLib;
using System;
using IxmeMex.Controls;
using System.Windows.Forms;

namespace IxmeMex
{
	public class CEVariable_hBarChart : CEData
	{
		#region Private Data

		public string sUnit;
		public SDKTYPELIBLib.enumSDKHandlingFlags eHandling;

		/// <summary>
		/// Chart control returned by GetControl. Release sets it to null.
		/// </summary>
		protected CE_hBarChartCtrl oCE_hBarChartCtrl = null;

		#endregion Private Data

		#region CEData Constructors

		public CEVariable_hBarChart(CEData oDataParent, string sIdentifierValue)
		{
			sIdentifier = sIdentifierValue;
			eAccess = oDataParent.eAccess ;
			ioISDKManager = oDataParent.ioISDKManager ;
			oParent = oDataParent;
			bValidity = oDataParent.bValidity;
			eStyle = enumMenuType.CHART;
			oCDataLayer = CDataLayer.Instance();

			SetParameters();
			
			// Built after SetParameters and given the parent's identifier, not sIdentifierValue.
			oCE_hBarChartCtrl = new IxmeMex.Controls.CE_hBarChartCtrl(this, oDataParent.sIdentifier);
		}
		
		#endregion CEData Constructors

		#region Public Function


		public override System.Windows.Forms.Control GetControl()
		{ return oCE_hBarChartCtrl; }


		public override void SetParameters()
		{
			ioSDKObservers = new SDKTYPELIBLib.ISDKObserver[8];
			iObserverHandle = new int[8];
			// Help and label are observed only while they are empty or null. A slot that is
			// skipped stays null in ioSDKObservers.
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
		/// Index layout matches SetParameters: help 0, label 1, unit 2, item value 3, error level
		/// 4, handling 5, access 6, error information 7. Anything else gives -1.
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
						// The bound of eight matches the array size in SetParameters.
						for (int ii = 0; ii < 8; ii++)
							{ClearObserver(ref ioSDKObservers[ii], ref iObserverHandle[ii]);}
					}

					oCE_hBarChartCtrl = null;
			}
			catch(Exception ex)
			{	Logger.CLog.AddToErrorLog(ex.ToString(), "[CEVariable_hBarChart - " + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : " );}

			base.Release();
		}

		public override void Update(int iObserver, object oVarNewValue)
		{try
			{
					// Null values are not filtered here. Convert.ToString turns null into an empty
					// string for help, label, unit and value. A null handling value makes
					// Enum.ToObject throw, and the exception is logged.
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
								// The value is kept as trimmed text in sValue; converting it for
								// the chart is left to the control after OnAsyncResult.
								sValue = System.Convert.ToString(oVarNewValue).Trim();
								OnAsyncResult(0, this, true);
								break;

							case 5	:
								eHandling = (enumSDKHandlingFlags) Enum.ToObject(typeof(enumSDKHandlingFlags), oVarNewValue);

								// Only READ_WRITE and WRITE make the chart editable. READ and any
								// other value make it read-only.
								if (eHandling == enumSDKHandlingFlags.READ_WRITE || eHandling == enumSDKHandlingFlags.WRITE)
								{ReadOnly = false;}
								else
								{ReadOnly = true;}
	
								break;

							case 7	:// error information
								// A value that is not an object[] throws and is logged. Unlike
								// label and value changes, this case does not call OnAsyncResult.
								oErrorInformation = (object[]) oVarNewValue;
								break;
					}
			}
			
			catch(Exception ex)
			{	Logger.CLog.AddToErrorLog(ex.ToString(), "[CEVariable_hBarChart - " + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : " );}
		}

		#endregion Public Function
	}
	
}
