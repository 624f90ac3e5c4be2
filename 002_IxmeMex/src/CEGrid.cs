/*
 * Represents a grid element: it observes nine attributes of one identifier and turns the grid
 * vectors it receives into two parallel DataTables held in one DataSet. Grid_Data holds cell text
 * and dataHandling holds a marker per cell, with one column per vector and one row per item
 * position. SetParameters, SetObserverType and Update share the same slot numbers. Every vector
 * item is also passed to CDataLayer.NextLevelObjectReference, and OnAsyncResult is raised once all
 * vectors are processed. GetControl returns oCEGridCtrl as it stands, which is null until
 * assigned.
 */
using System;
using VelledexCollectionLayer;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using Common;
using IxmeMex;
using IxmeMex.Controls;
using SDKTYPELIBLib;
using static Common.Global;
using static Logger.CLog;
namespace IxmeMex {
/// <summary>
///This class has the properties for a Grid
/// </summary>
#region class CEGrid
public class CEGrid : CEData {
#region Member Variables
/// <summary>
/// Holds the vector whose rows are being filled; after an update it refers to the last vector.
/// </summary>
public ISDKDDGridVector oGridVector = null;
public ArrayList gridData = new ArrayList();
public Array arrayData = null;
public string sCycleTime;
public CEGridCtrl oCEGridCtrl = null;
public string sLength;
public DataTable dataGriDTable = null;
/// <summary>
/// Holds each vector in turn while column headers are read, kept apart from oGridVector, which the
/// outer loop is still using.
/// </summary>
public ISDKDDGridVector objGridVector = null;
public DataTable dtHandling = null;
public DataSet dsAllDataTables = null;
public bool isGridFilled = false;
#endregion
#region Constructor
public
  CEGrid(CEData oDataParent, string sIdentifierValue)
    : base() {
  this.sIdentifier = sIdentifierValue;
  this.eAccess = oDataParent.eAccess;
  this.ioISDKManager = oDataParent.ioISDKManager;
  this.oParent = oDataParent;
  this.ReadOnly = oDataParent.ReadOnly;
  this.eType = oDataParent.eType;
  this.bValidity = true;
  this.eStyle = enumMenuType.GRID;
  // dataGriDTable and dtHandling are the same objects as Tables["Grid_Data"] and
  // Tables["dataHandling"], so Update can use either handle.
  this.dataGriDTable = new DataTable("Grid_Data");
  this.dtHandling = new DataTable("dataHandling");
  this.dsAllDataTables = new DataSet();
  this.dsAllDataTables.Tables.Add(dataGriDTable);
  this.dsAllDataTables.Tables.Add(dtHandling);
  this.oMenuChildCollection = new CKeyedList();
  this.oCDataLayer = CDataLayer.Instance();
  this.SetParameters();
}
#endregion
public override Control
GetControl() {
  return this.oCEGridCtrl;
}
public override void
SetParameters() {
  // Slots are 0 label, 1 help, 2 height, 3 width, 4 vectors, 5 cycle time, 6 members, 7 validity
  // and 8 length.
  this.ioSDKObservers = new ISDKObserver[9];
  this.iObserverHandle = new int[9];
  // If Label Observer is not set explicitly
  if (this.sLabel == "" || this.sLabel == null) {
    SetObserver(ref this.ioSDKObservers[0],
                ref this.iObserverHandle[0],
                enumSDKStdAttributeObserver.sdkObsrvLabel);
  }
  // If Help Observer is not set explicitly
  if (this.sHelp == "" || this.sHelp == null) {
    SetObserver(ref this.ioSDKObservers[1],
                ref this.iObserverHandle[1],
                enumSDKStdAttributeObserver.sdkObsrvHelpText);
  }
  SetObserver(ref this.ioSDKObservers[2],
              ref this.iObserverHandle[2],
              enumSDKStdAttributeObserver.sdkObsrvHeight);
  SetObserver(ref this.ioSDKObservers[3],
              ref this.iObserverHandle[3],
              enumSDKStdAttributeObserver.sdkObsrvWidth);
  SetObserver(ref this.ioSDKObservers[4],
              ref this.iObserverHandle[4],
              enumSDKStdAttributeObserver.sdkObsrvVectors);
  SetObserver(ref this.ioSDKObservers[5],
              ref this.iObserverHandle[5],
              enumSDKStdAttributeObserver.sdkObsrvCycleTime);
  SetObserver(ref this.ioSDKObservers[6],
              ref this.iObserverHandle[6],
              enumSDKStdAttributeObserver.sdkObsrvMembers);
  SetObserver(ref this.ioSDKObservers[7],
              ref this.iObserverHandle[7],
              enumSDKStdAttributeObserver.sdkObsrvValidity);
  SetObserver(ref this.ioSDKObservers[8],
              ref this.iObserverHandle[8],
              enumSDKStdAttributeObserver.sdkObsrvLength);
}
public override int SetObserverType(
    enumSDKStdAttributeObserver eObserverType) {
  int iObserver;
  if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvLabel) {
    iObserver = 0;
  } else if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvHelpText) {
    iObserver = 1;
  } else if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvHeight) {
    iObserver = 2;
  } else if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvWidth) {
    iObserver = 3;
  } else if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvVectors) {
    iObserver = 4;
  } else if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvCycleTime) {
    iObserver = 5;
  } else if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvMembers) {
    iObserver = 6;
  } else if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvValidity) {
    iObserver = 7;
  } else if (eObserverType == enumSDKStdAttributeObserver.sdkObsrvLength) {
    iObserver = 8;
  } else {
    iObserver = -1;
  }
  return iObserver;
}
public override void
Release() {
  try {
    if (this.ioSDKObservers != null && this.iObserverHandle != null) {
      for (int loop = 0;
           loop < 9;
           loop++) {
        ClearObserver(ref this.ioSDKObservers[loop],
                      ref this.iObserverHandle[loop]);
      }
    }
    oMenuItem = null;
  } catch (Exception e) {
    // Errors here go to Trace output rather than to the error log that the other element classes
    // use.
    Trace.WriteLine(e.ToString());
  }
  // base.Release runs after the try, so it runs even when clearing an observer throws.
  base.Release();
}
public override void
Update(int iObserver, Object oVarNewValue) {
  try {
    // There is no null check here: Convert.ToString(null) gives an empty string and
    // Convert.ToBoolean(null) gives false. A null vector array throws into the catch when
    // GetLength is called.
    switch (iObserver) {
      case 0:
        this.sLabel = Convert.ToString(oVarNewValue);
        break;
      case 1:
        this.sHelp = Convert.ToString(oVarNewValue);
        break;
      case 2:
        this.sHeight = Convert.ToString(oVarNewValue);
        break;
      case 3:
        this.sWidth = Convert.ToString(oVarNewValue);
        break;
      case 4:
        // Convert the objects to Grid Vectors
        this.oMenuItem = (Array)oVarNewValue;
        // Example: three vectors with 3, 5 and 2 items give three columns and five rows. The cells
        // below a shorter vector's last item stay empty.
        for (int iVector = 0; iVector < (oMenuItem.GetLength(0)); iVector++) {
          this.oGridVector =
              (ISDKDDGridVector)(oMenuItem.GetValue(iVector));
          // Find number of rows in each grid vector
          int iNumRows = oGridVector.Count;
          // Columns are built once, when the column count differs from the number of vectors.
          // Rows are added as far as the longest vector reaches.
          if (dsAllDataTables.Tables["Grid_Data"].Columns.Count !=
              oMenuItem.GetLength(0)) {
            // Retrieve the column header names
            string sName = string.Empty;
            for (int columnLoop = 0;
                 columnLoop < (oMenuItem.GetLength(0));
                 columnLoop++) {
              objGridVector =
                  (ISDKDDGridVector)(oMenuItem.GetValue(columnLoop));
              sName = objGridVector.Description.Name;
              // The header is the text after the last underscore, so "GRID_PRESSURE" becomes
              // "PRESSURE". A name without an underscore is kept whole, because LastIndexOf
              // returns -1. Two vectors with the same suffix make Columns.Add throw
              // DuplicateNameException, which ends the update in the catch.
              sName = sName.Substring(sName.LastIndexOf('_') + 1);
              dsAllDataTables.Tables["Grid_Data"].Columns.Add(sName);
              dsAllDataTables.Tables["dataHandling"].Columns.Add(sName);
            }
          }
          // Counting from the current row count means rows are only ever added, never removed.
          // Both tables get the same new rows, so their row indices stay aligned.
          for (int insertLoop = this.dataGriDTable.Rows.Count; insertLoop < iNumRows; insertLoop++) {
            DataRow rowAdd = this.dataGriDTable.NewRow();
            DataRow rowHandling = this.dtHandling.NewRow();
            dsAllDataTables.Tables["Grid_Data"].Rows.Add(rowAdd);
            dsAllDataTables.Tables["dataHandling"].Rows.Add(rowHandling);
          }
          string sType = string.Empty;
          for (int rowLoop = 0; rowLoop < iNumRows; rowLoop++) {
            // Check For Static Variables here
            sType = ((ISDKDDObjectReference)(oGridVector.GetItem(rowLoop)))
                        .Type.ToString();
            // A static text item puts its name, without the __DDC_STATICTEXT_ prefix, straight
            // into the cell and marks the matching dataHandling cell "readable". Other items leave
            // both cells untouched here.
            if (sType == "sdkOTStaticText") {
              string sTextName =
                  ((ISDKDDObjectReference)(oGridVector.GetItem(rowLoop)))
                      .Name.ToString();
              if (sTextName.StartsWith("__DDC_STATICTEXT_")) {
                sTextName = sTextName.Remove(0, "__DDC_STATICTEXT_".Length);
              }
              this.dsAllDataTables.Tables["Grid_Data"]
                  .Rows[rowLoop][iVector] = sTextName;
              this.dsAllDataTables.Tables["dataHandling"]
                  .Rows[rowLoop][iVector] = "readable";
            }
            // Every item, static text included, is also handed to the data layer with the grid as
            // parent.
            this.oCDataLayer.NextLevelObjectReference(
                (ISDKDDObjectReference)(oGridVector.GetItem(rowLoop)), this);
          }
        }
        // The result is raised once, after all vectors, not once per vector.
        OnAsyncResult(0, this, true);
        break;
      case 8:
        this.sLength = Convert.ToString(oVarNewValue);
        break;
      case 5:
        this.sCycleTime = Convert.ToString(oVarNewValue);
        break;
      case 7:
        this.bValidity = Convert.ToBoolean(oVarNewValue);
        break;
    }
  } catch (Exception e) {
    Trace.WriteLine(e.ToString());
  }
}
}
#endregion
} // namespace IxmeMex
