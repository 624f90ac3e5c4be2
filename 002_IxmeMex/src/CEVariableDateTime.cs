/*
 * Turns packed date and time attribute values into display text for a date-time control. The
 * constructor copies identity and qualifiers from a CEVariable, registers six observers and builds
 * a CEDateTimeCtrl. When the DATE observer delivers a value, Update passes it to ProcessDateTime.
 * ProcessDateTime picks a decoding by the variable type eType, renders the raw integer as a
 * fixed-width bit string with a ToBinary overload, and cuts bit fields out of that string. The
 * other observers set help, label, response codes and the read-only state, and Release clears the
 * six slots before the base release.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Collections.Generic;
using Logger;
using VelledexCollectionLayer;

namespace IxmeMex
{
	public class CEVariableDateTime : CEData
	{
		#region internal and protected objects
		protected CEDateTimeCtrl	oDateTimeCtrl	= null;
		public SDKTYPELIBLib.enumSDKHandlingFlags eHandling;
		#endregion
		public CEVariableDateTime( CEData oDataParent ) : base()
		{
            this.sIdentifier = oDataParent.sIdentifier;
            this.eAccess = oDataParent.eAccess;
            this.ioISDKManager = oDataParent.ioISDKManager;
            // oParent is taken from the given parent's own parent, not from oDataParent.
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
			SetParameters();
			oDateTimeCtrl = new CEDateTimeCtrl(this, oDataParent.sIdentifier);
        }

        public override System.Windows.Forms.Control GetControl()
        {
			return oDateTimeCtrl;
        }

        public override void SetParameters()
        {
			// We at least have 5 observers in this Variable Type
			ioSDKObservers = new SDKTYPELIBLib.ISDKObserver[6];
			iObserverHandle = new Int32[6];

			// We set the observer type here.
			SetObserver(ref ioSDKObservers[0],ref iObserverHandle[0], SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverINFO_HELP);
			SetObserver(ref ioSDKObservers[1],ref iObserverHandle[1], SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverINFO_LABEL);
			SetObserver(ref ioSDKObservers[3],ref iObserverHandle[3], SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverHANDLING);
			SetObserver(ref ioSDKObservers[2],ref iObserverHandle[2], SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverDATE);
			SetObserver(ref ioSDKObservers[4],ref iObserverHandle[4], SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverINFO_ENUM);
			SetObserver(ref ioSDKObservers[5],ref iObserverHandle[5], SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverRESPONSE_CODES);

		}

		/// <summary>
		/// Slot order is INFO_HELP 0, INFO_LABEL 1, DATE 2, HANDLING 3, INFO_ENUM 4 and
		/// RESPONSE_CODES 5, with -1 otherwise; this matches the slots in SetParameters and the
		/// cases in Update.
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
			else if(eObserverType == SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverDATE)
			{
				iReturnValue = 2;
			}
			else if(eObserverType == SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverHANDLING)
			{
				iReturnValue = 3;
			}
			else if(eObserverType == SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverINFO_ENUM)
			{
				iReturnValue = 4;
			}
			else if(eObserverType == SDKTYPELIBLib.enumSDKStdAttributeObserver.enumSDKStdAttributeObserverRESPONSE_CODES)
			{
				iReturnValue = 5;
			}
			else
			{
				iReturnValue = -1;
			}
			return iReturnValue;
        }

        /// <summary>
        /// Returns the text form of oDateTime for the current eType. The result is empty when the
        /// type has no case, the raw value has the wrong integer type, or decoding throws. Bit
        /// strings run most significant bit first, so Substring(start, len) on a 64-character
        /// string covers bits 63-start down to 64-start-len.
        /// </summary>
        protected string ProcessDateTime(object oDateTime)
        {
            string sDateTime = string.Empty;
            string sBinary = string.Empty;
            try
            {
                switch (eType)
                {
                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKVariableTypeDATE:
                        {
                            DateTime oTempDate = new DateTime();

                            // Only a UInt32 is decoded; anything else leaves sBinary empty, no
                            // length case matches, and the result stays empty.
                            if(oDateTime is UInt32)
                            {
                                sBinary = ToBinary((UInt32)oDateTime);
                            }

                            switch (sBinary.Length)
                            {
                                case 32:
								{
									// In the 32-bit layout the year sits in the lowest byte, the
									// month in the next byte and the day in the third, and the top
									// byte is not read. Starting from year 1, adding 1900 + y - 1
									// years, month - 1 months and day - 1 days lands on year 1900
									// + y with that month and day.
									Int32 iYear = Convert.ToInt32(sBinary.Substring(24, 8),2);
									oTempDate = oTempDate.AddYears(1900 + iYear - 1);

									Int32 iMonth = Convert.ToInt32(sBinary.Substring(16, 8),2);
									oTempDate = oTempDate.AddMonths(iMonth - 1);

									Int32 iDay = Convert.ToInt32(sBinary.Substring(8, 8),2);
									oTempDate = oTempDate.AddDays(iDay - 1);

									sDateTime = oTempDate.ToString("MM/dd/yyyy");
									break;
								}
                                case 64:
								{
									Int32 iYear = Convert.ToInt32(sBinary.Substring(55, 7),2);
									oTempDate = oTempDate.AddYears(1900 + iYear);

									Int32 iMonth = Convert.ToInt32(sBinary.Substring(47, 8),2);
									oTempDate = oTempDate.AddMonths(iMonth);

									Int32 iDay = Convert.ToInt32(sBinary.Substring(39, 8),2);
									oTempDate = oTempDate.AddDays(iDay);

									sDateTime = oTempDate.ToString("MM/dd/yy HH:mm:ss");
									break;
								}
                            }
							break;
                        }

                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKVariableTypeTIME:
                        {
                            DateTime oTempDate = new DateTime(1984, 1, 1);

                            // Only a UInt64 is decoded; for anything else sBinary is empty, so
                            // Substring throws ArgumentOutOfRangeException, which the
                            // ArgumentException catch logs, and the result stays empty.
                            if (oDateTime is UInt64)
                            {
                                sBinary = ToBinary((UInt64)oDateTime);
                            }

                            // The low 16 bits count days and bits 16 to 43 count milliseconds
                            // after the base date: 2 days with 3,600,000 ms lands two days later
                            // at 01:00:00.
                            Int32 iDay = Convert.ToInt32(sBinary.Substring(48, 16),2);
                            oTempDate = oTempDate.AddDays(iDay);

                            Int32 iMilSec = Convert.ToInt32(sBinary.Substring(20, 28),2);
                            oTempDate = oTempDate.AddMilliseconds(iMilSec);

                            sDateTime = oTempDate.ToString("MM/dd/yy HH:mm:ss");
							break;
                        }

                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKVariableTypeDATETIME:
                        {
                            if (oDateTime is UInt64)
                            {
                                sBinary = ToBinary((UInt64)oDateTime);
                            }

                            Int32 iYear = Convert.ToInt32(sBinary.Substring(57, 7), 2);  // years since 1900, shown with two digits
                            // Each field is cut straight from the bits with no DateTime checks:
                            // the month comes from bits 8 to 13, the day from 16 to 20, the hour
                            // from 24 to 28 and the minute from 32 to 37. An out-of-range value
                            // such as month 13 is printed as it is.
                            Int32 iMonth = Convert.ToInt32(sBinary.Substring(50, 6), 2);
                            Int32 iDay = Convert.ToInt32(sBinary.Substring(43, 5), 2);
                            Int32 iHour = Convert.ToInt32(sBinary.Substring(35, 5), 2);
                            Int32 iMin = Convert.ToInt32(sBinary.Substring(26, 6), 2);
                            // Bits 40 to 55 hold milliseconds, and integer division by 1000 keeps
                            // whole seconds, so 45,999 shows as 45.
                            Int32 iMilSec = (Convert.ToInt32(sBinary.Substring(8, 16), 2) / 1000);

                            sDateTime = iMonth.ToString("00") + "/" + iDay.ToString("00") + "/" + (iYear % 100).ToString("00") + " " +
                                        iHour.ToString("00") + ":" + iMin.ToString("00") + ":" + iMilSec.ToString("00");
							break;
                        }

                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKVariableTypeTIME_VALUE:
                        {
                            // The raw count is divided by 32 to get milliseconds and added to the
                            // base date. Only the time of day is kept, as seconds since midnight,
                            // so whole days are discarded.
                            DateTime oTempDate = new DateTime(1972, 1, 1);
                            // Stays 0 when the value is neither UInt64 nor Int64, so the result is
                            // then "0".
                            Int64 i64Tick = 0;

                            if (oDateTime is UInt64)
                            {
                                sBinary = ToBinary((UInt64)oDateTime);
                                // The top bit is dropped; a raw value of 64,000 gives 2,000 ms and
                                // therefore the text "2".
                                i64Tick = Convert.ToInt64(sBinary.Substring(1, 63), 2) / 32;
                            }
                            else if (oDateTime is Int64)
                            {
                                sBinary = ToBinary((Int64)oDateTime);

                                // ToBinary(Int64) emits the two's complement bits, so this sign
                                // bit is 1 for negative input.
                                if (Convert.ToInt32(sBinary.Substring(0, 1), 2) == 1)
                                {
                                    // For a negative value the remaining 63 bits are inverted and
                                    // 1 is added, which gives the magnitude: -64 yields 64 and
                                    // then 2 ms.
                                    sBinary = sBinary.Remove(0, 1);
                                    char[] acBits = sBinary.ToCharArray();
                                    string strBinary = string.Empty;

                                    for (int Index = 0; Index < acBits.Length; ++Index)
                                    {
                                        if (acBits[Index] == '1')
                                        {
                                            strBinary = strBinary + "0";
                                        }
                                        else
                                        {
                                            strBinary = strBinary + "1";
                                        }
                                    }
                                    i64Tick = (Convert.ToInt64(strBinary, 2) + 1) / 32;
                                }
                                else
                                {
                                    i64Tick = Convert.ToInt64(sBinary.Substring(1, 63), 2) / 32;
                                }
                            }

                            // If the milliseconds would carry past the DateTime range, the error
                            // is logged and oTempDate keeps the base date, whose time of day gives
                            // "0".
                            try
                            {
                                oTempDate = oTempDate.AddMilliseconds(Convert.ToDouble(i64Tick));
                            }
                            catch (OverflowException e)
                            {
                                CLog.AddToErrorLog(e.ToString(), "[CEVariableDateTime - " + MethodBase.GetCurrentMethod().Name + "] : ");
                            }
                            catch (ArgumentException e)
                            {
                                CLog.AddToErrorLog(e.ToString(), "[CEVariableDateTime - " + MethodBase.GetCurrentMethod().Name + "] : ");
                            }

                            int iHour = oTempDate.Hour;
                            int iMin = oTempDate.Minute;
                            int iSec = oTempDate.Second;

                            // For example, 3,600,000 ms after the base gives hour 1, minute 0 and
                            // second 0, so the text is "3600".
                            sDateTime = Convert.ToString(((long)iHour * 60 + iMin) * 60 + iSec);
							break;
                        }

                    case SDKTYPELIBLib.enumSDKVariableType.enumSDKVariableTypeDURATION:
                        {
                            if (oDateTime is UInt64)
                            {
                                sBinary = ToBinary((UInt64)oDateTime);
                            }

                            // Uses the same field layout as TIME, but the milliseconds are cut to
                            // whole seconds and split into hours, minutes and seconds. Day 1 with
                            // 3,723,000 ms gives 3,723 s, which is 1 h 2 min 3 s, shown as
                            // "01:01:02:03".
                            Int32 iDay = Convert.ToInt32(sBinary.Substring(48, 16),2);
                            Int32 iMilSec = Convert.ToInt32(sBinary.Substring(20, 28),2) / 1000;

                            Int32 iMin = iMilSec / 60;
                            iMilSec = iMilSec % 60;
                            Int32 iHour = iMin / 60;
                            iMin = iMin % 60;

                            sDateTime = iDay.ToString("00") + ":" + iHour.ToString("00")
                                + ":" + iMin.ToString("00") + ":" + iMilSec.ToString("00");
							break;
                        }
                }
            }
            catch (FormatException e)
            {
                CLog.AddToErrorLog(e.ToString(), "[CEVariableDateTime - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }
            catch (OverflowException e)
            {
                CLog.AddToErrorLog(e.ToString(), "[CEVariableDateTime - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }
            catch (ArgumentException e)
            {
                CLog.AddToErrorLog(e.ToString(), "[CEVariableDateTime - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }
            catch (Exception e)
            {
                CLog.AddToErrorLog(e.ToString(), "[CEVariableDateTime - " + MethodBase.GetCurrentMethod().Name + "] : ");
            }
            // Every catch only logs, so after any failure the method returns whatever sDateTime
            // already held, usually an empty string.
            return sDateTime;
        }

		/// <summary>
		/// Encodes str with UTF8Encoding; GetBytes adds no byte-order mark.
		/// </summary>
		public static byte[] StrToByteArray(string str)
		{
			System.Text.UTF8Encoding encoding=new System.Text.UTF8Encoding();
			return encoding.GetBytes(str);
		}

		/// <summary>
		/// Builds a 64-character string of '0' and '1', most significant bit first. The loop
		/// appends bits lowest first, padding on the right supplies the high zeros, and the reverse
		/// flips the order. For example, 6 gives "011", which becomes 61 zeros followed by "110"; 0
		/// gives 64 zeros.
		/// </summary>
		public string ToBinary(UInt64 Decimal)
		{
			// Declare a few variables we're going to need
			UInt64 BinaryHolder;
			char[] BinaryArray; 
			string strTemp = string.Empty;

			while (Decimal > 0)
			{
				BinaryHolder = Decimal % 2;
				strTemp += BinaryHolder;
				Decimal /= 2; 
			}

			strTemp = strTemp.PadRight(64, '0');
			BinaryArray = strTemp.ToCharArray();
			Array.Reverse(BinaryArray);
			strTemp = new string(BinaryArray);
			return strTemp;
		} 

		public string ToBinary(Int64 Decimal)
		{
			// Declare a few variables we're going to need
			Int64 BinaryHolder;
			char[] BinaryArray; 
			string strTemp = string.Empty;

			// A negative value is read as its two's complement bit pattern.
			UInt64 uValue = unchecked((UInt64)Decimal);
			// -1 becomes 64 ones, so index 0 holds 1 for every negative input, which
			// ProcessDateTime tests.
			while (uValue > 0)
			{
				BinaryHolder = (Int64)(uValue % 2);
				strTemp += BinaryHolder;
				uValue /= 2; 
			}

			strTemp = strTemp.PadRight(64, '0');
			BinaryArray = strTemp.ToCharArray();
			Array.Reverse(BinaryArray);
			strTemp = new string(BinaryArray);
			return strTemp;
		} 
		
		/// <summary>
		/// Same as the 64-bit form but fixed at 32 characters, which the DATE case needs to match
		/// its length case of 32.
		/// </summary>
		public string ToBinary(UInt32 Decimal)
		{
			// Declare a few variables we're going to need
			UInt32 BinaryHolder;
			char[] BinaryArray; 
			string strTemp = string.Empty;

			while (Decimal > 0)
			{
				BinaryHolder = Decimal % 2;
				strTemp += BinaryHolder;
				Decimal /= 2; 
			}

			strTemp = strTemp.PadRight(32, '0');
			BinaryArray = strTemp.ToCharArray();
			Array.Reverse(BinaryArray);
			strTemp = new string(BinaryArray);
			return strTemp;
		} 

        public override void Release()
        {
			try
			{
				if(ioSDKObservers != null && iObserverHandle != null)
				{
					// The bound of 6 must equal the array size set in SetParameters.
					for(Int32 index = 0; index < 6; ++index)
					{
						ClearObserver(ref ioSDKObservers[index],ref iObserverHandle[index]);
					}
				}
				oDateTimeCtrl = null;
			}
			catch(Exception e)
			{
                CLog.AddToErrorLog(e.ToString(), "[CEVariableDateTime - " + MethodBase.GetCurrentMethod().Name + "] : ");
			}
			// base.Release runs outside the try block, so it is reached even when clearing the
			// observers fails.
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
							if (!NoLabelQualifier)
							{
								sLabel = oVarNewValue.ToString();
							}
							else
							{
								sLabel = string.Empty;
							}
							break;
						case 2: //enumSDKStdAttributeObserverDATE
							// The decoded text replaces sValue even when it is empty, and
							// listeners are then notified.
							sValue = ProcessDateTime(oVarNewValue);
							OnAsyncResult(0, this, true);
							break;
						case 3: //enumSDKStdAttributeObserverHANDLING:
							// Same rule as CEVariableBitEnum: read-only for ReadOnly, or for
							// ReadAndWrite with ReadOnlyQualifier set, and writable otherwise;
							// unlike the value case, no notification follows.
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
							break;
						case 5: //enumSDKStdAttributeObserverRESPONSE_CODES:
							oErrorInformation = (object[])oVarNewValue;
							OnAsyncResult(0, this, true);
							break;
					}
				}
			}
			catch(Exception e)
			{
                // Errors, including an invalid cast of the response codes, are logged and
                // swallowed.
                CLog.AddToErrorLog(e.ToString(), "[CEVariableDateTime - " + MethodBase.GetCurrentMethod().Name + "] : ");
			}
		}
	}
}
