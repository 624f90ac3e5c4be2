// Stand-in for CodeWrights.BaseDefinitions (outside code of the CodeWrights DTM framework, which
// cannot be had): the FDT enumerations the DTM and its framework share. ZenbeFen.BaseDefinitions is
// the same library; its users are pointed here.
namespace CodeWrights.BaseDefinitions
{
    /// <summary>FDT state of a DTM instance (FDT 1.2 state machine, as far as the DTM uses it).</summary>
    public enum FDT_STATE
    {
        STATE_CREATED,
        STATE_INITIALIZED,
        STATE_CONNECTED,
        STATE_ONLINE
    }

    /// <summary>Kind of DTM reported in the catalogue.</summary>
    public enum DTMACCESS
    {
        DEVICE_DTM,
        COMMUNICATION_DTM
    }

    /// <summary>Languages a DTM or device type supports.</summary>
    public enum LANGUAGE_ID
    {
        LANG_EN = 0x409
    }

    /// <summary>Bus categories (protocols) a DTM or device type supports.</summary>
    public enum BUSCATEGORIES
    {
        PROTOCOL_CAT_FF
    }

    /// <summary>How a device is reached over its bus category.</summary>
    public enum COMMTYPE
    {
        COMMTYPE_DIRECT
    }
}
