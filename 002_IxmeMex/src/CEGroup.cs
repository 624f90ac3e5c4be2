/*
 * Represents a group in an SDK menu tree: it takes over an existing node's settings, observes its
 * style, label and child list in three slots, and owns the CEGroupCtrl that GetControl returns. A
 * style update sends the group to CDataLayer.CreateMenuObjects, a child-list update goes to
 * NextLevelMenuItems, and a label update raises OnAsyncResult. SetParameters, SetObserverType and
 * Update share slot numbers 0 to 2.
 */
namespace IxmeMex
{
	using System;
	using VelledexCollectionLayer;
	using System.Reflection;
	using System.Windows.Forms;
	using Common;
	using IxmeMex;
	using SDKTYPELIBLib;
	using static Common.Global;
	using static Logger.CLog;

	/******************************CEGroup *************************************/
	public class CEGroup : CEData
	{
		protected CEGroupCtrl oGroupCtrl = null;
		public bool bColumnFound = false;
		public CEGroup(CEData oDataParent, bool bObserverExists) : base()
		{
			sIdentifier = oDataParent.sIdentifier;
			eAccess = oDataParent.eAccess;
			ioISDKManager = oDataParent.ioISDKManager;
			// As in CEDialog, the parent is the given node's parent, not the node itself.
			oParent = oDataParent.oParent;
			ReadOnly = oDataParent.ReadOnly;
			eType = oDataParent.eType;
			bValidity = oDataParent.bValidity;
			eStyle = oDataParent.eStyle;
			oMenuChildCollection = new CKeyedList();
			oCDataLayer = CDataLayer.Instance();
			// The control is created after the copied fields are set and before SetParameters
			// runs.
			oGroupCtrl = new CEGroupCtrl(this);

			if (!bObserverExists)
			{
				SetParameters();
			}
		}

		public override void Copy(CEData oCData)
		{
			eStyle = oCData.eStyle;
			sLabel = oCData.sLabel;
			bValidity = oCData.bValidity;
			oParent = oCData.oParent;
		}

		public override Control GetControl()
		{
			return oGroupCtrl;
		}

		/// <summary>
		/// Set member observers
		/// </summary>
		public override void SetParameters()
		{
			ioSDKObservers = new ISDKObserver[3];
			this.iObserverHandle = new int[3];
			// Style and label are observed only while they are unknown or empty; the child list is
			// always observed.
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
				ref this.ioSDKObservers[2],
				ref this.iObserverHandle[2],
				enumSDKStdAttributeObserver.sdkObsrvMenuItemList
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
			else if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvMenuItemList)
			{
				iObserver = 2;
			}
			else
			{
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
					for (int loop = 0; loop < 3; loop++)
					{
						ClearObserver(ref ioSDKObservers[loop], ref iObserverHandle[loop]);
					}
				}
				oMenuItem = null;
				oGroupCtrl = null;
			}
			catch (Exception ex)
			{
				AddToErrorLog(
					ex.ToString(),
					"[CEGroup - " + MethodBase.GetCurrentMethod().Name + "] : "
				);
			}
			// base.Release is called after the try, so it runs even if clearing throws.
			base.Release();
		}

		/// <summary>
		/// Handles Observer Data and passes Supported type to Collection Handler
		/// </summary>
		/// <param name="iObserver"></param>
		/// <param name="oVarNewValue"></param>
		public override void Update(int iObserver, Object oVarNewValue)
		{
			try
			{
				if (oVarNewValue != null)
				{
					switch (iObserver)
					{
						case 0:
							// An empty style becomes UNKNOWN. An unknown name makes Enum.Parse
							// throw; the error is logged and CreateMenuObjects is skipped.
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
							// Unlike CEDialog, every label change raises the result, whatever the
							// menu display setting.
							OnAsyncResult(0, this, true);
							break;
						case 2:
							oMenuItem = (Array)oVarNewValue;
							// The child list is stored even when no data layer is set; it is just
							// not expanded.
							if (oCDataLayer != null)
							{
								oCDataLayer.NextLevelMenuItems(oMenuItem, this);
							}
							break;
					}
				}
			}
			catch (Exception ex)
			{
				AddToErrorLog(
					ex.ToString(),
					"[CEGroup - " + MethodBase.GetCurrentMethod().Name + "] : "
				);
			}
		}
	}
}
