namespace DeviceDriver
{
    using System.Runtime.InteropServices;
    using CoDIA.Infrastructure.Logging;
    using DeviceDriverAccess;

    public partial class CTLOAttributeFactoryOFC
    {
        /// <summary>
        /// Reference to the current app interface object.
        /// </summary>
        private CDeviceDriver _DeviceDriver;

        /// <summary>
        /// Stores the application setting SuppressRecordLabels (from devicedriver.cs).
        /// </summary>
        private bool _SuppressRecordLabels;

        /// <summary>
        /// Stores the application setting ShowTLONames (from devicedriver.cs).
        /// </summary>
        private bool _ShowTLONames;

        /// <summary>
        /// True if the TLO name should be shown besides values and labels
        /// </summary>
        public bool ShowTLONames
        {
            // Marshalled as a one-byte bool for native callers.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this._ShowTLONames;
            }
        }

        /// <summary>
        /// Converts DDS CfgCons::Size to DD_OFC Types::eNamedSize.
        /// </summary>
        private Types.eNamedSize convertNamedSize(uint ddsNamedSize)
        {
            Types.eNamedSize retVal;

            // Maps 1 to 7 onto XX_SMALL through XX_LARGE. Zero and every out-of-range value fall
            // back to MEDIUM.
            switch (ddsNamedSize)
            {
                case 1:
                    retVal = Types.eNamedSize.XX_SMALL;
                    break;
                case 2:
                    retVal = Types.eNamedSize.X_SMALL;
                    break;
                case 3:
                    retVal = Types.eNamedSize.SMALL;
                    break;
                case 4:
                    retVal = Types.eNamedSize.MEDIUM;
                    break;
                case 5:
                    retVal = Types.eNamedSize.LARGE;
                    break;
                case 6:
                    retVal = Types.eNamedSize.X_LARGE;
                    break;
                case 7:
                    retVal = Types.eNamedSize.XX_LARGE;
                    break;
                default:
                    retVal = Types.eNamedSize.MEDIUM;
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Adds an ddl member item as <see cref="CAttrValueMenuItem"/> to <see cref="CAttrValueMenuItems"/>.
        /// </summary>
        private unsafe void AddMemberToCollection(CAttrValueMenuItems collection, VMBlockItem* member, Types.eOnOfflineIdx enOnOffline, Types.eTLOKind kind)
        {
            // Uses the NONE menu item qualifier.
            this.AddMemberToCollection(collection, member, enOnOffline, kind, Types.eMenuItemQualifier.NONE);
        }
    }
}
