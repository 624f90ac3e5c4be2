/*
 * Represents a generic variable node that learns its concrete type from the SDK. It watches
 * validity in slot 0 and type in slot 1. When the type arrives, Update stores it in eType and
 * hands this object to CDataLayer.CreateVariableObjects. The qualifier properties test flag bits
 * in eSDKDDMenuItemQualifiers, and CEVariableAscii copies ReadOnlyQualifier and NoLabelQualifier
 * from this object. GetControl returns oControl, which can be null unless it was set or taken from
 * a parent CEVariable.
 */
using SDKTYPELIBLib;
using IxmeMex.Controls;
using System;
using System.Windows.Forms;
using VelledexCollectionLayer;

namespace IxmeMex
{
	public class CEVariable : CEData
	{
		/// <summary>
		/// Bit flags read by the four qualifier properties below. Each property tests one flag with
		/// a mask.
		/// </summary>
		public SDKTYPELIBLib.enumSDKDDMenuItemQualifiers eSDKDDMenuItemQualifiers;

		/// <summary>
		/// Public control reference returned by GetControl. A child CEVariable created from this
		/// one takes the same instance.
		/// </summary>
		public System.Windows.Forms.Control oControl = null;

		/// <summary>
		/// CEVariable constructor.
		/// </summary>
		/// <param name="oSDKManager"></param>
		/// <param name="eAccessType"></param>
		/// <param name="sIdentifierValue"></param>
		public CEVariable(ISDKManager oSDKManager, enumSDKAccessType eAccessType, string sIdentifierValue)
		{
			sIdentifier = sIdentifierValue;
			eAccess = eAccessType;
			ioISDKManager = oSDKManager;
			oMenuChildCollection = new CKeyedList();
			oCDataLayer = CDataLayer.Instance();
			eStyle = enumMenuType.VARIABLE;
			
			SetParameters();
		}

		/// <summary>
		/// CEVariable constructor.
		/// CE_Variable(CEData oDataParent)
		/// oDataParent the reference to the parent object.
		/// </summary>
		/// <param name="oDataParent">The parent menu object.</param>
		public CEVariable(CEData oDataParent, string sIdentifierValue)
		{
			// This form does not create oMenuChildCollection. It copies access and the SDK manager
			// from the parent.
			sIdentifier = sIdentifierValue;
			eAccess = oDataParent.eAccess ;
			oParent = oDataParent;
			ioISDKManager = oDataParent.ioISDKManager ;
			eStyle = enumMenuType.VARIABLE;
			
			// Reuse the control of a parent variable if it has one
			if ((oDataParent is CEVariable) &&((CEVariable) oDataParent).oControl != null)
			{
				oControl = ((CEVariable) oDataParent).oControl;
			}

			oCDataLayer = CDataLayer.Instance();
			
			SetParameters();
		}

		#region Public Function

		public override System.Windows.Forms.Control GetControl()
		{ return oControl; }

		

		public override void SetParameters()
		{
			// Two slots, matching the indices SetObserverType returns and the loop bound in
			// Release.
			ioSDKObservers = new SDKTYPELIBLib.ISDKObserver[2];
			iObserverHandle = new int[2];

				SetObserver(ref ioSDKObservers[0], ref iObserverHandle[0], SDKTYPELIBLib.enumSDKStdAttributeObserver.OBSERVER_VALIDITY);

				SetObserver(ref ioSDKObservers[1], ref iObserverHandle[1], SDKTYPELIBLib.enumSDKStdAttributeObserver.OBSERVER_TYPE);
			
		}

		/// <summary>
		/// Maps OBSERVER_VALIDITY to 0 and OBSERVER_TYPE to 1. Any other type gives -1.
		/// </summary>
		public override int SetObserverType(SDKTYPELIBLib.enumSDKStdAttributeObserver eObserverType)
		{
			//DataDescCORE_SDK.enumSDKStdAttributeObserver.OBSERVER_VALIDITY
			//DataDescCORE_SDK.enumSDKStdAttributeObserver.OBSERVER_TYPE
			 
			int iIndex;
			if (eObserverType  == SDKTYPELIBLib.enumSDKStdAttributeObserver.OBSERVER_VALIDITY )
				{iIndex = 0;}
			else if (eObserverType == SDKTYPELIBLib.enumSDKStdAttributeObserver.OBSERVER_TYPE)
				{iIndex = 1;}
			else
				{iIndex = -1;}

			return iIndex;
			
		}


		public bool ReadOnlyQualifier
		{
			get 
			{
				// The mask keeps only the READ_ONLY bits, and the comparison needs every one of
				// them to be set. The same pattern is used for the other three qualifiers.
				if (((int)eSDKDDMenuItemQualifiers & (int)enumSDKDDItemQualifierFlags.READ_ONLY) == (int)enumSDKDDItemQualifierFlags.READ_ONLY)
				{return true;}
				else{return false;}
			}
		}

		public bool InLineQualifier
		{
			get 
			{
				if (((int)eSDKDDMenuItemQualifiers & (int)enumSDKDDItemQualifierFlags.IMMEDIATE) == (int)enumSDKDDItemQualifierFlags.IMMEDIATE)
				{return true;}
				else{return false;}
			}

		}

		public bool NoLabelQualifier
		{
			get 
			{
				if (((int)eSDKDDMenuItemQualifiers & (int)enumSDKDDItemQualifierFlags.NO_LABEL) == (int)enumSDKDDItemQualifierFlags.NO_LABEL)
				{return true;}
				else{return false;}
			}

		}

		public bool NoUnitQualifier
		{
			get 
			{
				if (((int)eSDKDDMenuItemQualifiers & (int)enumSDKDDItemQualifierFlags.NO_UNIT) == (int)enumSDKDDItemQualifierFlags.NO_UNIT)
				{return true;}
				else{return false;}
			}
		}

		public override void Release()
		{			
			try {

				// Clears both observer slots and drops the control reference. Exceptions are
				// logged, not rethrown.
				if (ioSDKObservers != null && iObserverHandle != null)
				{
					for (int ii = 0; ii < 2; ii++)
					{ClearObserver(ref ioSDKObservers[ii], ref iObserverHandle[ii]);}
				}

                oControl = null;

			}
			catch(Exception ex)
			{	Logger.CLog.AddToErrorLog(ex.ToString(), "[CEVariable - " + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : " );}
		}

		public override void Update(int iObserver, object oVarNewValue)
		{try 
			{if (oVarNewValue != null)
			 {
				switch (iObserver)
				{
					// DataDescCORE_SDK.enumSDKStdAttributeObserver.OBSERVER_VALIDITY
					case 0:
						bValidity = System.Convert.ToBoolean(oVarNewValue);
						break;
					// DataDescCORE_SDK.enumSDKStdAttributeObserver.OBSERVER_TYPE
					// DataDescCORE_SDK.enumSDKDDVariableType
					case 1:
						// Enum.ToObject converts the raw SDK value to the variable-type enum
						// without a range check. A number with no named member still produces an
						// enum value.
						eType = (SDKTYPELIBLib.enumSDKVariableType) Enum.ToObject(typeof(enumSDKVariableType), oVarNewValue);
						// Runs each time a type value arrives, passing this variable as the
						// source. This is how the type-specific objects are created for it.
						oCDataLayer.CreateVariableObjects(eType, this);
						break;
				}
			 }
			}
			catch(Exception ex)
			{	Logger.CLog.AddToErrorLog(ex.ToString(), "[CEVariable - " + System.Reflection.MethodBase.GetCurrentMethod().Name + "] : " );}
		}

		#endregion Public Function
	}
	
}
