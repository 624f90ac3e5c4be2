/*
 * Wraps a variable whose value is picked from an enumerated list, keeping its items, label, value,
 * help and access state up to date from seven attribute observers, and supplies a list box or a
 * check box to display it. The constructor copies identity and qualifiers from a CEVariable,
 * registers the observers through SetParameters, and then builds the one control that GetControl
 * later returns. Update handles each new attribute value in a switch whose case numbers match the
 * slots that SetParameters fills and that SetObserverType returns. Release unregisters all seven
 * slots before the base class releases its own state.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Collections;
using Logger;
using VelledexCollectionLayer;

namespace IxmeMex
{
	public class CEVariableBitEnum : CEData
	{
		#region internal and protected objects
		protected CECheckBoxCtrl		oCheckBoxCtrl	= null;
        protected CEListBoxCtrl			oListBoxCtrl	= null;
		#endregion

        /// <summary>
        /// Rebuilt from scratch on each enumeration update from the first two columns of the
        /// incoming table; Help keeps one entry per item at the same position.
        /// </summary>
        public CKeyedList Items;
        public CKeyedList Ranges;
        public ArrayList Help;

        /// <summary>
        /// Last handling flag received; Update derives ReadOnly from it.
        /// </summary>
        public SDKTYPELIBLib.enumSDKHandlingFlags eHandling;
        public CEVariableBitEnum( CEData oDataParent ) : base()
        {
            this.sIdentifier = oDataParent.sIdentifier;
            this.eAccess = oDataParent.eAccess;
            this.ioISDKManager = oDataParent.ioISDKManager;
            // oParent is taken from the given parent's own parent, so the control test below
            // checks that object's type rather than oDataParent's.
            this.oParent = oDataParent.oParent;
            // The cast requires oDataParent to be a CEVariable; any other CEData subclass throws
            // InvalidCastException here.
            this.ReadOnlyQualifier = ((CEVariable)oDataParent).ReadOnlyQualifier;
            this.NoLabelQualifier = ((CEVariable)oDataParent).NoLabelQualifier;
            this.eType    = oDataParent.eType;
			this.eStyle = oDataParent.eStyle;
			this.bValidity = oDataParent.bValidity;
			this.oMenuChildCollection = new CKeyedList();
			this.oCDataLayer = CDataLayer.Instance();

            Items = new CKeyedList();
            Ranges = new CKeyedList();
            Help = new ArrayList();

            SetParameters();
            // A list box is built when the enclosing item is itself a CEVariable, and a check box
            // otherwise; GetControl repeats the same test, so it returns whichever control was
            // built here while the other field stays null.
            if (oParent is CEVariable)
            {
                oListBoxCtrl = new CEListBoxCtrl(this, oDataParent.sIdentifier);
            }
            else
            {
                oCheckBoxCtrl = new CECheckBoxCtrl(this, oDataParent.sIdentifier);
            }
        }

        public override System.Windows.Forms.Control GetControl()
        {
            if (oParent is CEVariable)
            {
                return oListBoxCtrl;
            }
            else
            {
                return oCheckBoxCtrl;
            }
        }

        public override void SetParameters()
        {
            // We at least have 5 observers in this Variable Type
            ioSDKObservers = new SDKTYPELIBLib.ISDKObserver[7];
            iObserverHandle = new Int32[7];

            // Each call stores an observer and its handle in the slot that SetObserverType returns
            // for that attribute type. The slots 0 to 6 must stay in step with SetObserverType,
            // the case numbers in Update and the count of 7 in Release.
            SetObserver(ref ioSDKObservers[0], ref iObserverHandle[0], SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverINFO_ENUM);
            SetObserver(ref ioSDKObservers[6], ref iObserverHandle[6], SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverINFO_HELP);

            SetObserver(ref ioSDKObservers[1], ref iObserverHandle[1], SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverINFO_LABEL);
            SetObserver(ref ioSDKObservers[4], ref iObserverHandle[4], SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverHANDLING);
            SetObserver(ref ioSDKObservers[2], ref iObserverHandle[2], SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverVALUE);
            SetObserver(ref ioSDKObservers[3], ref iObserverHandle[3], SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverMIN_MAX);
            SetObserver(ref ioSDKObservers[5], ref iObserverHandle[5], SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverRESPONSE_CODES);
        }

        /// <summary>
        /// Slot order is INFO_ENUM 0, INFO_LABEL 1, VALUE 2, MIN_MAX 3, HANDLING 4, RESPONSE_CODES
        /// 5 and INFO_HELP 6; any other type gives -1.
        /// </summary>
        public override Int32 SetObserverType(SDKTYPELIBLib.enumSDKStdAttributeObserver eObserverType)
        {
            Int32 iReturnValue;
            if (eObserverType == SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverINFO_ENUM)
            {
                iReturnValue = 0;

            }
            else if (eObserverType == SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverINFO_LABEL)
            {
                iReturnValue = 1;
            }
            else if (eObserverType == SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverVALUE)
            {
                iReturnValue = 2;
            }
            else if (eObserverType == SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverMIN_MAX)
            {
                iReturnValue = 3;
            }
            else if (eObserverType == SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverHANDLING)
            {
                iReturnValue = 4;
            }
            else if (eObserverType == SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverRESPONSE_CODES)
            {
                iReturnValue = 5;
            }
            else if (eObserverType == SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverINFO_HELP)
            {
                iReturnValue = 6;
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
                // Both arrays come from SetParameters, and the loop bound of 7 must equal their
                // length, or the indexing throws and the catch only logs it.
                if (ioSDKObservers != null && iObserverHandle != null)
                {
                    for (Int32 index = 0; index < 7; ++index)
                    {
                        ClearObserver(ref ioSDKObservers[index], ref iObserverHandle[index]);
                    }
                }

                oCheckBoxCtrl = null;
                oListBoxCtrl = null;

                if (Items != null)
                {
                    Items.Clear();
                    Items = null;
                }

                if (Ranges != null)
                {
                    Ranges.Clear();
                    Ranges = null;
                }            
			}
			catch(Exception e)
			{
                CLog.AddToErrorLog(e.ToString(), "[CEVariableBitEnum - " + MethodBase.GetCurrentMethod().Name + "] : ");
			}
			// base.Release sits outside the try block, so it still runs when clearing the
			// observers or the lists fails.
			base.Release();
        }

        public override void Update(Int32 iObserver, object oVarNewValue)
        {
            try
            {
                // A null value is ignored for every observer, so it never resets a field.
                if (oVarNewValue != null)
                {
                    switch (iObserver)
                    {
                        case 0: //enumSDKStdAttributeObserverINFO_ENUM:
                            Items.Clear();
                            Help.Clear();
                            // The value is read as a two-dimensional array with one row per entry,
                            // and columns 0 and 1 of each row go to Items.Add; a 3 by 2 table, for
                            // example, yields three items and three empty help strings. A value
                            // that is not an Array throws InvalidCastException, which the outer
                            // catch logs after Items and Help have already been cleared.
                            for (int index = 0; index < ((Array)oVarNewValue).GetLength(0); ++index)
                            {
                                Items.Add(((Array)oVarNewValue).GetValue(index, 0), ((Array)oVarNewValue).GetValue(index, 1));
                                // Help texts come in a third column; without one each item gets
                                // an empty help, so Help stays as long as Items.
                                Help.Add(((Array)oVarNewValue).GetLength(1) > 2 ? ((Array)oVarNewValue).GetValue(index, 2) : string.Empty);
                            }
                            break;
                        case 1: //enumSDKStdAttributeObserverINFO_LABEL:
                            // With NoLabelQualifier set, the label is blanked whatever text
                            // arrives.
                            if (!NoLabelQualifier)
                            {
                                sLabel = oVarNewValue.ToString();
                            }
                            else
                            {
                                sLabel = string.Empty;
                            }
                            break;
                        case 2: //enumSDKStdAttributeObserverVALUE:

                            // The value is kept as trimmed text, and listeners are told through
                            // OnAsyncResult.
                            sValue = oVarNewValue.ToString().Trim();
                            OnAsyncResult(0, this, true);
                            break;
                        case 3: //enumSDKStdAttributeObserverMIN_MAX:
                            if (oVarNewValue != null)
                            {
                                ArrayList oRangeTable = new ArrayList();

                                if (((Array)oVarNewValue).GetValue(0) != null)
                                {
                                    oRangeTable.Add(((Array)oVarNewValue).GetValue(0));
                                }

                                if (((Array)oVarNewValue).GetValue(1) != null)
                                {
                                        oRangeTable.Add(((Array)oVarNewValue).GetValue(1));
                                }
                            }
                        	break;
                        case 4: //enumSDKStdAttributeObserverHANDLING:
                            // Enum.ToObject turns the raw integer into a handling flag. The
                            // variable is read-only for ReadOnly, and also for ReadAndWrite when
                            // ReadOnlyQualifier is set; any other flag, such as WriteOnly, makes
                            // it writable.
                            eHandling = (SDKTYPELIBLib.enumSDKHandlingFlags)Enum.ToObject(typeof(SDKTYPELIBLib.enumSDKHandlingFlags), oVarNewValue );
                            if (eHandling == SDKTYPELIBLib.enumSDKHandlingFlags.enumSDKHandlingReadOnly)
                            {
                                ReadOnly = true;
                            }
                            else if (eHandling == SDKTYPELIBLib.enumSDKHandlingFlags.enumSDKHandlingReadAndWrite && ReadOnlyQualifier)
                            {
                                ReadOnly = true;
                            }
                            else
                            {
                                ReadOnly = false;
                            }
							OnAsyncResult(0, this, true);
                            break;
                        case 5: //enumSDKStdAttributeObserverRESPONSE_CODES:
                            // Response codes must arrive as object[]; any other type throws, and
                            // the outer catch logs it.
                            oErrorInformation = (object[])oVarNewValue;
							OnAsyncResult(0, this, true);
							break;
						case 6: //enumSDKStdAttributeObserverINFO_HELP:
							sHelp = oVarNewValue.ToString();
							break;
                    }

                    // Once the enumeration table has been handled, ClearIndividualObserver is
                    // called for slot 0, while the other slots stay registered.
                    if (iObserver == 0)
                    {
                        ClearIndividualObserver(iObserver);
                    }
                }
            }
            catch (Exception e)
            {
				// Every failure is logged and swallowed, so a bad value leaves the fields in
				// whatever state they reached before the throw.
				CLog.AddToErrorLog(e.ToString(), "[CEVariableBitEnum - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }
        }
    }
}
