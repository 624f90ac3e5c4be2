// Stand-in for the COM interop assembly of the DD SDK type library (SDKTYPELIBLib): the interfaces
// and coclasses the repo's files call or implement, with exactly those members (the repo's own
// classes implement several of them: 011 SDKManagerProxy4Modules, 002 CEData, 003 CUpdateHeader,
// 006 CDeviceDriver). Pure declarations; the SDK manager (011) and its modules supply behaviour.
// SDKDDObjectID, SDKSingleValueList, SDKDDObjectReference and the audit-trail classes are the
// product's own (011, namespace SydaTec.DDSDK1Manager) and are not declared here.
using System;

namespace SDKTYPELIBLib
{
    #region Manager and its services

    /// <summary>The SDK manager a module talks to.</summary>
    public interface ISDKManager
    {
        ISDKCommServer CreateCommunicationObject();
        ISDKDDInformation DDInformation { get; }
        ISDKDDProcessing DDProcessing { get; }
        enumSDKQueryDisconnectResult DestroyModule(string moduleID);
        void FdtPrint(string xmlDocument, ISDKAsyncStatus pAsyncStatus);
        string GetInstanceRelatedPath();
        ISDKDDObjectID GetObjectID(enumSDKAccessType enAccessType, string bstrVarName);
        ISDKObjectObserver GetObjectObserver(ISDKDDObjectID pDDObject);
        string GetProjectRelatedPath();
        void LockGUI();
        void Print(object PrintData, int lType, ISDKAsyncStatus pAsyncStatus);
        void RequestModule(string moduleID, ISDKAsyncStatus pSDKAsyncObject);
        void UnlockGUI();
    }

    /// <summary>Dialogs the SDK shows on a module's behalf.</summary>
    public interface ISDKUserInteraction
    {
        enumSDKMessageBoxButton MessageBox(string moduleID, string bstrText, enumSDKMessageBoxTypes enType, enumSDKMessageBoxButtonGroup enButtons, enumSDKMessageBoxButton enDefault);
        void ProgressBar(string moduleID, string bstrTitle, short sValue, bool bShow);
        void ErrorMessage(string moduleID, string bstrErrorText);
        bool PrivateDialogEnabled();
        enumSDKMessageBoxButton InputBox(string moduleID, string bstrText, enumSDKMessageBoxTypes enType, enumSDKMessageBoxButtonGroup enButtons, enumSDKMessageBoxButton enDefault, object varDefault, out object varResult);
    }

    /// <summary>A module's request to go online or offline.</summary>
    public interface ISDKOnlineRequest
    {
        void RequestOnlineConnection(string bstrModuleId, bool bRequestsOnlineConnection, ISDKAsyncStatus pAsyncStatus);
    }

    /// <summary>DD menu, write-as-one, record and edit-display processing.</summary>
    public interface ISDKDDProcessing
    {
        void StartMenu(ISDKDDObjectID pMenuID, ISDKAsyncStatus pAsyncStatus);
        void EnterMenuObject(ISDKDDObjectID pMenuID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus);
        void ExecuteMenuObject(ISDKDDObjectID pMenuID, ISDKDDObjectID pElementID, object NewValue, ISDKAsyncStatus pAsyncStatus);
        void ExitMenuObject(ISDKDDObjectID pMenuID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus);
        void ExitMenu(ISDKDDObjectID pMenuID, ISDKAsyncStatus pAsyncStatus);
        void StartWriteAsOne(ISDKDDObjectID pWriteAsOneID, ISDKAsyncStatus pAsyncStatus);
        void EnterWriteAsOneObject(ISDKDDObjectID pWriteAsOneID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus);
        void ExecuteWriteAsOneObject(ISDKDDObjectID pWriteAsOneID, ISDKDDObjectID pElementID, object NewValue, ISDKAsyncStatus pAsyncStatus);
        void ExitWriteAsOneObject(ISDKDDObjectID pWriteAsOneID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus);
        void ExitWriteAsOne(ISDKDDObjectID pWriteAsOneID, ISDKAsyncStatus pAsyncStatus);
        void StartRecord(ISDKDDObjectID pRecordID, ISDKAsyncStatus pAsyncStatus);
        void EnterRecordObject(ISDKDDObjectID pRecordID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus);
        void ExecuteRecordObject(ISDKDDObjectID pRecordID, ISDKDDObjectID pElementID, object NewValue, ISDKAsyncStatus pAsyncStatus);
        void ExitRecordObject(ISDKDDObjectID pRecordID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus);
        void ExitRecord(ISDKDDObjectID pRecordID, ISDKAsyncStatus pAsyncStatus);
        void StartEditDisplay(ISDKDDObjectID pEditDisplayID, ISDKAsyncStatus pAsyncStatus);
        void EnterEditDisplayObject(ISDKDDObjectID pEditDisplayID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus);
        void ExecuteEditDisplayObject(ISDKDDObjectID pEditDisplayID, ISDKDDObjectID pElementID, object NewValue, ISDKAsyncStatus pAsyncStatus);
        void ExitEditDisplayObject(ISDKDDObjectID pEditDisplayID, ISDKDDObjectID pElementID, ISDKAsyncStatus pAsyncStatus);
        void ExitEditDisplay(ISDKDDObjectID pEditDisplayID, ISDKAsyncStatus pAsyncStatus);
        ISDKDDObjectID GetDDObjectIDFromName(enumSDKAccessType AccessMode, string ObjectName);
        ISDKDDObjectID GetDDObjectIDFromID(enumSDKAccessType AccessMode, int ID);
    }

    /// <summary>Audit-trail entries written by modules.</summary>
    public interface ISDKAuditTrail
    {
        void AuditTrailVariableEvent(ISDKModule pModule, string strVarKey, string strMenuKey, string strDisplay, string strFromValue, string strToValue);
        void AuditTrailFunctionEvent(ISDKModule pModule, string strVarKey, string strMenuKey, string strDisplay);
    }

    /// <summary>Passes interaction messages between modules.</summary>
    public interface ISDKInteractionMessageMediator
    {
        void SendMessage(ISDKInteractionMessage message);
        void RegisterReceiver(string moduleID, ISDKInteractionMessageReceiver receiver);
        void UnregisterReceiver(string moduleID);
    }

    /// <summary>A message between modules (no members are used).</summary>
    public interface ISDKInteractionMessage
    {
    }

    /// <summary>A module that receives interaction messages (the SDK manager delivers each sent
    /// message to every registered receiver).</summary>
    public interface ISDKInteractionMessageReceiver
    {
        void ReceiveMessage(ISDKInteractionMessage message);
    }

    /// <summary>A module hosted by the SDK (006 CDeviceDriver implements it).</summary>
    public interface ISDKModule
    {
        void LockGUI();
        enumSDKQueryDisconnectResult QueryDestroyModule(string moduleID);
        void UnlockGUI();
    }

    /// <summary>The communication server: runs one protocol request (e.g. an SDKFFPROTOCOLLib FMS
    /// request) and reports through the status object.</summary>
    public interface ISDKCommServer
    {
        void AsynchronousTransaction(ISDKAsyncStatus pAsyncStatus, object pRequest);
    }

    /// <summary>State of an asynchronous SDK call.</summary>
    public interface ISDKAsyncStatus
    {
        object WorkerData { get; set; }
        object Result { get; set; }
        object OwnerData { get; set; }
        string ErrorInformation { get; set; }
        enumSDKAsyncStatus Status { get; set; }
    }

    #endregion

    #region DD information and DD objects

    /// <summary>Information on the DD of the instance.</summary>
    public interface ISDKDDInformation
    {
        string DataPath { get; }
    }

    /// <summary>Third version of the DD information (reached with <c>as</c>).</summary>
    public interface ISDKDDInformation3 : ISDKDDInformation
    {
        string Manufacturer { get; }
        string DtmDescription { get; }
    }

    /// <summary>Identifies a DD object for one access type.</summary>
    public interface ISDKDDObjectID
    {
        enumSDKAccessType AccessMode { get; }
        int ID { get; }
        string Name { get; }
    }

    /// <summary>A reference to a DD object, as found in menu item, member and vector lists.</summary>
    public interface ISDKDDObjectReference
    {
        string Name { get; }
        /// <summary>The object's kind; its text is compared with names such as "sdkOTStaticText".</summary>
        object Type { get; }
    }

    /// <summary>One vector (column) of a grid.</summary>
    public interface ISDKDDGridVector
    {
        int Count { get; }
        object GetItem(int index);
        ISDKDDObjectReference Description { get; }
    }

    /// <summary>Image data of a DD image.</summary>
    public interface ISDKDDImageData
    {
        /// <summary>The image bytes, base64 encoded.</summary>
        string RawImageData { get; }
    }

    /// <summary>Line type of a source or waveform (only cast to and stored).</summary>
    public interface ISDKDDLineType
    {
    }

    /// <summary>Coclass: the X and Y value lists of a waveform.</summary>
    public class SDKDDWaveFormXYData
    {
        public object XValues { get; set; }
        public object YValues { get; set; }
    }

    #endregion

    #region Observers

    /// <summary>Gives the standard-attribute observers of one DD object.</summary>
    public interface ISDKObjectObserver
    {
        ISDKObserver GetStdAttributeObserver(enumSDKStdAttributeObserver enObserver);
    }

    /// <summary>One attribute observer; callbacks are attached under a caller-chosen id.</summary>
    public interface ISDKObserver
    {
        int Attach(int iObserverId, ISDKObserverCallback pCallback);
        void Enable(int hObserver);
        void Disable(int hObserver);
        void Detach(int hObserver);
    }

    /// <summary>Receives attribute values; <c>hObserver</c> is the id given to Attach.</summary>
    public interface ISDKObserverCallback
    {
        void Update(int hObserver, object varNewValue);
    }

    #endregion
}
