/*
 * Represents an image element: it observes label, validity, link, image data, help and data
 * quality for one identifier, and turns the base64 image data into an Image shown in a
 * CPictureBox. The constructor may receive a manual identifier ending in '*'; it is shortened for
 * observer setup and restored afterwards. Link updates hand the linked reference to
 * CDataLayer.NextLevelObjectReference, while image data and help updates raise OnAsyncResult.
 * GetControl returns the picture box only once image data exists. Release clears all six slots and
 * the image data.
 */
namespace IxmeMex {
using System;
using VelledexCollectionLayer;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Common;
using IxmeMex;
using IxmeMex.Controls;
using SDKTYPELIBLib;
using static Common.Global;
using static Logger.CLog;
/******************************CEImage *************************************/
#region Class CEImage
public class CEImage : CEData {
  #region Member Variables
  public string sLink;
  public ISDKDDImageData ioISDKDDImageData = null;
  public CPictureBox ImageCtrl = null;
  public ISDKDDObjectReference oMenuReference = null;
  public bool bAlreadyExist = false;
  public string sManualID = null;
  #endregion
  public CEImage(CEData oDataParent, string sIdentifierValue) : base() {
    // An identifier ending in '*' is kept whole in sManualID and cut at its first '$', so
    // "PUMP$2*" becomes "PUMP". Such an identifier must contain '$'; without one, IndexOf gives -1
    // and Remove throws ArgumentOutOfRangeException out of the constructor.
    if (sIdentifierValue.EndsWith("*")) {
      bAlreadyExist = true;
      sManualID = sIdentifierValue;
      sIdentifierValue =
          sIdentifierValue.Remove(sIdentifierValue.IndexOf("$"),
                                  sIdentifierValue.Length -
                                      sIdentifierValue.IndexOf("$"));
    }
    sIdentifier = sIdentifierValue;
    eAccess = oDataParent.eAccess;
    ioISDKManager = oDataParent.ioISDKManager;
    oParent = oDataParent;
    bValidity = oDataParent.bValidity;
    eStyle = enumMenuType.IMAGE;
    oMenuChildCollection = new CKeyedList();
    oCDataLayer = CDataLayer.Instance();
    // SetParameters runs while sIdentifier holds the shortened form; the full manual identifier is
    // put back only afterwards.
    SetParameters();
    if (sManualID != null) {
      sIdentifier = sManualID;
    }
    ImageCtrl = new CPictureBox(this);
  }
  public override void SetParameters() {
    // Slots are 0 label, 1 validity, 2 link, 3 image data, 4 help and 5 data quality. Label and
    // help are observed only while they are empty.
    ioSDKObservers = new ISDKObserver[6];
    iObserverHandle = new int[6];
    if (sLabel == string.Empty || sLabel == null) {
      SetObserver(ref ioSDKObservers[0],
                  ref iObserverHandle[0],
                  enumSDKStdAttributeObserver.sdkObsrvLabel);
    }
    SetObserver(ref ioSDKObservers[1],
                ref iObserverHandle[1],
                enumSDKStdAttributeObserver.sdkObsrvValidity);
    SetObserver(ref ioSDKObservers[2],
                ref iObserverHandle[2],
                enumSDKStdAttributeObserver.sdkObsrvLink);
    SetObserver(ref ioSDKObservers[3],
                ref iObserverHandle[3],
                enumSDKStdAttributeObserver.sdkObsrvImageData);
    if (sHelp == string.Empty || sHelp == null) {
      SetObserver(ref ioSDKObservers[4],
                  ref iObserverHandle[4],
                  enumSDKStdAttributeObserver.sdkObsrvHelpText);
    }
    SetObserver(ref ioSDKObservers[5],
                ref iObserverHandle[5],
                enumSDKStdAttributeObserver.sdkObsrvDataQuality);
  }
  public override int SetObserverType(enumSDKStdAttributeObserver eObserverType) {
    int iObserver;
    if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvLabel) {
      iObserver = 0;
    } else if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvValidity) {
      iObserver = 1;
    } else if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvLink) {
      iObserver = 2;
    } else if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvImageData) {
      iObserver = 3;
    } else if (eObserverType ==
               enumSDKStdAttributeObserver.sdkObsrvHelpText) {
      iObserver = 4;
    } else if (eObserverType ==
               enumSDKStdAttributeObserver.sdkObsrvDataQuality) {
      iObserver = 5;
    } else {
      iObserver = -1;
    }
    return iObserver;
  }
  public void GetLinkedObject(Object sLinkobject) {
    ISDKDDObjectReference linkObject = (ISDKDDObjectReference)(sLinkobject);
  }
  public override void Release() {
    try {
      if (ioSDKObservers != null && iObserverHandle != null) {
        for (int loop = 0; loop < 6; loop++) {
          ClearObserver(ref ioSDKObservers[loop], ref iObserverHandle[loop]);
        }
      }
      ioISDKDDImageData = null;
      ImageCtrl = null;
    } catch (Exception e) {
      AddToErrorLog(e.ToString(),
                    "[CEImage - " + MethodBase.GetCurrentMethod().Name +
                        "] : ");
    }
    base.Release();
  }
  public override Control GetControl() {
    // Returns null while ioISDKDDImageData is null, that is, before image data arrives and after
    // Release.
    if (GetImage() != null) {
      this.ImageCtrl.Image = GetImage();
    } else {
      return null;
    }
    return this.ImageCtrl;
  }
  public Image GetImage() {
    Image oImage = null;
    Byte[] imageBytes = null;
    if (ioISDKDDImageData != null) {
      // RawImageData must be valid base64. Otherwise FormatException reaches the caller, because
      // GetImage has no catch.
      imageBytes = Convert.FromBase64String(ioISDKDDImageData.RawImageData);
    }
    if (imageBytes != null) {
      // The stream is not closed, because Image.FromStream needs it open for as long as the image
      // is used.
      MemoryStream stmBLOBData = new MemoryStream(imageBytes);
      oImage = Image.FromStream(stmBLOBData);
    }
    return oImage;
  }
  public override void Update(int iObserver, Object oVarNewValue) {
    try {
      // A null value is ignored for every slot.
      if (oVarNewValue != null) {
        switch (iObserver) {
          case 0:
            this.sLabel = Convert.ToString(oVarNewValue);
            break;
          case 1:
            this.bValidity = Convert.ToBoolean(oVarNewValue);
            break;
          case 2:
            // The as-cast yields null for a value that is not an object reference, and that null
            // is still passed on to the data layer.
            this.oMenuReference = oVarNewValue as ISDKDDObjectReference;
            this.oCDataLayer.NextLevelObjectReference(oMenuReference, this);
            break;
          case 3:
            this.ioISDKDDImageData = (ISDKDDImageData)(oVarNewValue);
            OnAsyncResult(0, this, true);
            break;
          case 4:
            this.sHelp = Convert.ToString(oVarNewValue);
            OnAsyncResult(0, this, true);
            break;
          case 5:
            // Data quality lands in eStatus through Enum.ToObject, which accepts any integral
            // value even when no member matches it.
            eStatus = (enumSDKObserverStatusType)Enum.ToObject(
                typeof(enumSDKObserverStatusType), oVarNewValue);
            break;
        }
      }
    } catch (Exception e) {
      AddToErrorLog(e.ToString(),
                    "[CEImage - " + MethodBase.GetCurrentMethod().Name +
                        "] : ");
    }
  }
}
#endregion
} // namespace IxmeMex
