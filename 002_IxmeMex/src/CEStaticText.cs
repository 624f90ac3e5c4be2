/*
 * Represents a static text entry under a parent menu node. It takes its access type and SDK
 * manager from that parent and subscribes to one label observer. Label updates arrive in Update
 * slot 0, are stored in sLabel and reported through OnAsyncResult so the CEStaticCtrl can show
 * them. Release unsubscribes, drops the control and detaches the entry from its parent.
 */
using System;
using VelledexCollectionLayer;
using IxmeMex.Controls;
using System.Windows.Forms;

namespace IxmeMex
{
	public class CEStaticText : CEData
	{

		protected CEStaticCtrl oStaticCtrl = null;

		public string sKey = null;
		
		public bool bColLayoutFound = false;

		public CEStaticText(CEData oDataParent, string sIdentifierValue, string key)
		{
			sIdentifier = sIdentifierValue;
			eAccess = oDataParent.eAccess ;
			oParent = oDataParent ;
			eStyle = enumMenuType.STATICTXT;
			bValidity = true;
            sKey = key;
			ioISDKManager = oDataParent.ioISDKManager ;
			oMenuChildCollection = new CKeyedList();
			SetParameters();
			

			// The control is built only after SetParameters, so the label observer is already
			// registered when the control starts reading from this object.
			oStaticCtrl = new CEStaticCtrl(this);
			
		}

		public override void SetParameters()
		{
			ioSDKObservers = new SDKTYPELIBLib.ISDKObserver[1];
			iObserverHandle = new int[1];

			
			SetObserver(ref ioSDKObservers[0], ref iObserverHandle[0], SDKTYPELIBLib.enumSDKStdAttributeObserver.OBSERVER_LABEL);
		}

		public override System.Windows.Forms.Control GetControl()
		{ return oStaticCtrl; }

		
		/// <summary>
		/// Returns the slot in ioSDKObservers that matches an observer type. OBSERVER_LABEL maps to
		/// 0 and every other type gives -1.
		/// </summary>
		public override int SetObserverType(SDKTYPELIBLib.enumSDKStdAttributeObserver eObserverType)
		{

			int iIndex;
			if (eObserverType == SDKTYPELIBLib.enumSDKStdAttributeObserver.OBSERVER_LABEL )
			{iIndex = 0;}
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
					// The bound of 1 matches the one-element arrays allocated in SetParameters.
					for (int ii = 0; ii < 1; ii++)
					{ClearObserver(ref ioSDKObservers[ii], ref iObserverHandle[ii]);}
				}

                oStaticCtrl = null;
                // The parent lists this text under sKey (name$row), not under sIdentifier.
                oParent?.RemoveChild(sKey);

		
			}
			catch(Exception ex)
			{	Logger.CLog.AddToErrorLog(ex.ToString(), "[CEStaticText - " + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : " );}

			base.Release();
		}
		
		public override void Update(int iObserver, object oVarNewValue)
		{try
			{
				// A null label is ignored, so sLabel keeps its previous text.
				if (oVarNewValue != null)
				{
					switch (iObserver)
					{
						// label
						case	0	:
							sLabel = System.Convert.ToString(oVarNewValue);

							OnAsyncResult(0, this, true);
							break;
						
						
					}
				}
			}
			catch(Exception ex)
			{	Logger.CLog.AddToErrorLog(ex.ToString(), "[CEStaticText - " + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : " );}
		}
	}
}
