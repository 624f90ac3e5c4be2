/*
 * Holds the identity and descriptive data of one device type behind the IDeviceType interface, as
 * a plain container with no logic of its own. Each property reads and writes its own private field
 * directly, with no validation and no link between fields. CDDLibReaderFileSystem.GetDeviceType
 * creates an instance, sets the four numeric ids, and then passes it to
 * FillDeviceTypeInformationFromCff. It returns the instance only when that call reports success.
 */
namespace DeviceDriver
{
    using DeviceDriverAccess;

    /// <summary>
    /// Datastructur for device type information.
    /// </summary>
    public class CDeviceTypeInformation : IDeviceType
    {
        /// <summary>
        /// The string fields stay null until they are assigned. Callers must allow for null from
        /// any text property that the CFF reading did not set.
        /// </summary>
        private string _DeviceTypeVersion;
        private string _DeviceName;
        private string _Information;
        /// <summary>
        /// These four ids identify the device type. GetDeviceType sets them before the CFF file
        /// path is looked up, so the lookup depends on them being set first.
        /// </summary>
        private uint _ManufacturerId, _DeviceTypeId, _DeviceRevisionId, _DDRevisionId;
        private string _SubDeviceType;
        private string _VendorName;
        /// <summary>
        /// This is signed, unlike the uint ids, and reads 0 until set.
        /// </summary>
        private int _ClassificationId;
        private string _ClassificationName;
        /// <summary>
        /// This reads DateTime.MinValue until set, so it cannot be told apart from a date that was
        /// never read.
        /// </summary>
        private System.DateTime _CompileDate;

        /// <summary>
        /// CTOR because of IDeviceType implementation.
        /// </summary>
        public CDeviceTypeInformation()
        {
        }

        /// <summary>
        /// The properties are virtual, so a subclass may change how values are stored or checked.
        /// As written, each setter keeps the value exactly as given.
        /// </summary>
        public virtual string DeviceTypeVersion
        {
            get
            {
                return this._DeviceTypeVersion;
            }
            set
            {
                this._DeviceTypeVersion = value;
            }
        }

        public virtual string DeviceName
        {
            get
            {
                return this._DeviceName;
            }
            set
            {
                this._DeviceName = value;
            }
        }

        public virtual string Information
        {
            get
            {
                return this._Information;
            }
            set
            {
                this._Information = value;
            }
        }

        public virtual uint ManufacturerId
        {
            get
            {
                return this._ManufacturerId;
            }
            set
            {
                this._ManufacturerId = value;
            }
        }

        public virtual uint DeviceTypeId
        {
            get
            {
                return this._DeviceTypeId;
            }
            set
            {
                this._DeviceTypeId = value;
            }
        }

        public virtual uint DeviceRevisionId
        {
            get
            {
                return this._DeviceRevisionId;
            }
            set
            {
                this._DeviceRevisionId = value;
            }
        }

        /// <summary>
        /// This value is passed as the ddRevision argument of GetDeviceType.
        /// </summary>
        public virtual uint DDRevisionId
        {
            get
            {
                return this._DDRevisionId;
            }
            set
            {
                this._DDRevisionId = value;
            }
        }

        public virtual string SubDeviceType
        {
            get
            {
                return this._SubDeviceType;
            }
            set
            {
                this._SubDeviceType = value;
            }
        }

        public virtual string VendorName
        {
            get
            {
                return this._VendorName;
            }
            set
            {
                this._VendorName = value;
            }
        }

        /// <summary>
        /// Any int is accepted here, and nothing ties it to ClassificationName.
        /// </summary>
        public virtual int ClassificationId
        {
            get
            {
                return this._ClassificationId;
            }
            set
            {
                this._ClassificationId = value;
            }
        }

        public virtual string ClassificationName
        {
            get
            {
                return this._ClassificationName;
            }
            set
            {
                this._ClassificationName = value;
            }
        }

        public virtual System.DateTime CompileDate
        {
            get
            {
                return this._CompileDate;
            }
            set
            {
                this._CompileDate = value;
            }
        }
    }
}
