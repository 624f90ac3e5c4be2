/*
 * Wraps an SDK menu item whose style, label, validity, child list and status arrive through
 * observers, and keeps these values in the inherited CEData fields. The constructor takes over the
 * settings of an existing node. Unless that node's observers are kept, SetParameters registers
 * them in five fixed slots. SetObserverType and Update use the same slot numbers as SetParameters,
 * so the three must stay in step. A style update hands the node to CDataLayer.CreateMenuObjects, a
 * child-list update goes to NextLevelMenuItems, and Release clears all five slots before the base
 * release.
 */
namespace IxmeMex
{
	using System;
	using VelledexCollectionLayer;
	using System.Reflection;
	using System.Resources;
	using System.Windows.Forms;
	using Common;
	using IxmeMex;
	using SDKTYPELIBLib;
	using static Common.Global;
	using static Logger.CLog;

	/*****************************************CEDIalog******************************/
	public class CEDialog : CEData
	{
		protected Control oControl = null;
		protected bool IsGoNextLevel = true;
		public CEDialog(CEData oDataParent, bool bObserverExists) : base()
		{
			sIdentifier = oDataParent.sIdentifier;
			eAccess = oDataParent.eAccess;
			ioISDKManager = oDataParent.ioISDKManager;
			// Unlike CEGraph and CEGrid, the parent is oDataParent's own parent, not oDataParent
			// itself.
			oParent = oDataParent.oParent;
			ReadOnly = oDataParent.ReadOnly;
			eType = oDataParent.eType;
			bValidity = oDataParent.bValidity;
			eStyle = oDataParent.eStyle;
			oMenuChildCollection = new CKeyedList();
			oCDataLayer = CDataLayer.Instance();

			// IsGoNextLevel turns false only when menu display is on and the menu is not yet
			// opened; in every other case it stays true.
			if (Global.isMenuDisplay == true && Global.isMenuDisplayOpened == false)
			{
				IsGoNextLevel = false;
			}
			// With bObserverExists true, SetParameters is not called, so this constructor
			// allocates no observer slots.
			if (!bObserverExists)
			{
				SetParameters();
			}
		}

		public override void Copy(CEData oCDataLayerOld)
		{
			eStyle = oCDataLayerOld.eStyle;
			sLabel = oCDataLayerOld.sLabel;
			bValidity = oCDataLayerOld.bValidity;
			oParent = oCDataLayerOld.oParent;
		}

		public override Control GetControl()
		{
			return oControl;
		}

		public void SetControl(Control ctrl)
		{
			oControl = ctrl;
		}

		public override void SetParameters()
		{
			// Slots are 0 style, 1 label, 2 validity, 3 menu item list and 4 status. Style and
			// label are observed only while they are unknown or empty, so those two slots may stay
			// unset.
			ioSDKObservers = new ISDKObserver[5];
			this.iObserverHandle = new int[5];
			SetObserver(
				ref this.ioSDKObservers[2],
				ref this.iObserverHandle[2],
				enumSDKStdAttributeObserver.sdkObsrvValidity
			);
			if (this.eStyle == enumMenuType.UNKNOWN)
			{
				SetObserver(
					ref this.ioSDKObservers[0],
					ref this.iObserverHandle[0],
					enumSDKStdAttributeObserver.sdkObsrvStyle
				);
			}
			if (this.sLabel == String.Empty || this.sLabel == null)
			{
				SetObserver(
					ref this.ioSDKObservers[1],
					ref this.iObserverHandle[1],
					enumSDKStdAttributeObserver.sdkObsrvLabel
				);
			}
			SetObserver(
				ref this.ioSDKObservers[3],
				ref this.iObserverHandle[3],
				enumSDKStdAttributeObserver.sdkObsrvMenuItemList
			);
			SetObserver(
				ref this.ioSDKObservers[4],
				ref this.iObserverHandle[4],
				enumSDKStdAttributeObserver.sdkObsrvStatus
			);
		}

		public override int SetObserverType(enumSDKStdAttributeObserver eObserverType)
		{
			int iObserver;
			if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvStyle)
			{
				iObserver = 0;
			}
			else if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvLabel)
			{
				iObserver = 1;
			}
			else if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvValidity)
			{
				iObserver = 2;
			}
			else if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvMenuItemList)
			{
				iObserver = 3;
			}
			else if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvStatus)
			{
				iObserver = 4;
			}
			else
			{
				// Any other kind yields -1, which matches no case in Update.
				iObserver = -1;
			}
			return iObserver;
		}


		public override void Release()
		{
			try
			{
				if (ioSDKObservers != null && iObserverHandle != null)
				{
					// All five slots are cleared, including the style and label slots that
					// SetParameters may have left unset.
					for (int loop = 0; loop < 5; loop++)
					{
						ClearObserver(ref ioSDKObservers[loop], ref iObserverHandle[loop]);
					}
				}

				oMenuItem = null;
				oControl = null;
			}
			catch (Exception ex)
			{
				AddToErrorLog(
					ex.ToString(),
					"[CEDialog - " + MethodBase.GetCurrentMethod().Name + "] : "
				);
			}
			base.Release();
		}

		public override void Update(int iObserver, Object oVarNewValue)
		{
			try
			{
				// A null value is ignored for every slot, so each field keeps its previous value.
				if (oVarNewValue != null)
				{
					switch (iObserver)
					{
						case 0:
							// An empty string resets the style to UNKNOWN. A name that is not an
							// enumMenuType member makes Enum.Parse throw; the catch below logs it,
							// and CreateMenuObjects is not reached.
							if (Convert.ToString(oVarNewValue) != String.Empty)
							{
								eStyle = (enumMenuType)Enum.Parse(
									typeof(enumMenuType),
									Convert.ToString(oVarNewValue)
								);
							}
							else
							{
								eStyle = enumMenuType.UNKNOWN;
							}
							oCDataLayer.CreateMenuObjects(this);
							break;
						case 1:
							sLabel = Convert.ToString(oVarNewValue);
							// A label change raises the async result only when menu display is
							// off.
							if (!Global.isMenuDisplay)
							{
								OnAsyncResult(0, this, true);
							}
							break;
						case 2:
							bValidity = Convert.ToBoolean(oVarNewValue);
							break;
						case 3:
							// The value must be an Array; any other type throws
							// InvalidCastException into the catch.
							oMenuItem = (Array)oVarNewValue;
							oCDataLayer.NextLevelMenuItems(oMenuItem, this);
							break;
						case 4:
							eStatus = (enumSDKObserverStatusType)Enum.ToObject(
								typeof(enumSDKObserverStatusType),
								oVarNewValue
							);
							break;
					}
				}
			}
			catch (Exception ex)
			{
				AddToErrorLog(
					ex.ToString(),
					"[CEDialog - " + MethodBase.GetCurrentMethod().Name + "] : "
				);
			}
		}
	}
}
