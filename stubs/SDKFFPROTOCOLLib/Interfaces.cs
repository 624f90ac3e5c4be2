// Stand-in for the COM interop assembly of the SDK's FOUNDATION fieldbus protocol type library
// (SDKFFPROTOCOLLib): the FMS request interfaces 006 implements and sends through
// SDKTYPELIBLib.ISDKCommServer, with exactly the members 006 has. Declarations only.
namespace SDKFFPROTOCOLLib
{
    /// <summary>Kind of error an FMS request ended with.</summary>
    public enum enumSDKFFFmsErrorType
    {
        // No error.
        FMS_NONE = 0,
        SDK_FFFMS_NO_ERROR = FMS_NONE,      // 006 CFFCommunication

        // The device answered with an FMS service error (class, code, additional code).
        FMS_SERVICE_ERROR = 1,
    }

    /// <summary>Access specification of a GetOD request (only its default is used).</summary>
    public enum enumSDKFFFmsOdAccessSpecificationType
    {
    }

    /// <summary>Error part of every FMS request.</summary>
    public interface ISDKFFFmsServiceError
    {
        int ErrorClass { get; set; }
        int ErrorCode { get; set; }
        int ErrorAdditionalCode { get; set; }
        string ErrorAdditionalDesc { get; set; }
        enumSDKFFFmsErrorType ErrorType { get; set; }
        uint ErrorOdIndex { get; set; }
    }

    /// <summary>FMS Read of an object by index.</summary>
    public interface ISDKFFFmsReadIndexRequest
    {
        uint VfdHandle { get; set; }
        uint Index { get; set; }
        object ReplyData { get; set; }
    }

    /// <summary>FMS Read of one sub-index of an object.</summary>
    public interface ISDKFFFmsReadSubIndexRequest : ISDKFFFmsReadIndexRequest
    {
        uint SubIndex { get; set; }
    }

    /// <summary>FMS Write of an object by index.</summary>
    public interface ISDKFFFmsWriteIndexRequest
    {
        uint VfdHandle { get; set; }
        uint Index { get; set; }
        object RequestData { get; set; }
    }

    /// <summary>FMS Write of one sub-index of an object.</summary>
    public interface ISDKFFFmsWriteSubIndexRequest : ISDKFFFmsWriteIndexRequest
    {
        uint SubIndex { get; set; }
    }

    /// <summary>FMS GetOD: reads object descriptions. The flags cross COM as one byte.</summary>
    public interface ISDKFFFmsGetOdRequest
    {
        uint VfdHandle { get; set; }
        bool StartFlag { get; set; }
        bool AllAttributes { get; set; }
        object ReplyData { get; set; }
        bool MoreFollows { get; set; }
        uint Index { get; set; }
        uint NumObjectDescriptions { get; set; }
        string Name { get; set; }
        enumSDKFFFmsOdAccessSpecificationType Type { get; set; }
    }
}
