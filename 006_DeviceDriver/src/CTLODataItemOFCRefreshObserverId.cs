/*
 * Pairs one observed TLO attribute id with a flag that can only be set one way.
 * TriggerRefreshMethod sets the flag on the first report for that id and checks it on later
 * reports.
 */
#region File details
#endregion

using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace DeviceDriver
{
    public class CTLODataItemOFCRefreshObserverId
    {
        public int  _attributeId;      // attribute id of the using TLO
        /// <summary>
        /// Only setTriggered changes it, and only to true. A new list built by
        /// InitializeRefreshMethodHandling starts every flag as false again.
        /// </summary>
        public bool _isTriggered;      // if true trigger the actions

        public CTLODataItemOFCRefreshObserverId()
        {
            this._attributeId = 0;
            this._isTriggered = false;
        }

        public int attributeId
        {
            get
            {
                return this._attributeId;
            }

            set
            {
                _attributeId = value;
            }
        }

        public bool isTriggered
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this._isTriggered;
            }
        }

        public void setTriggered()
        {
            this._isTriggered = true;
        }
    }
}
