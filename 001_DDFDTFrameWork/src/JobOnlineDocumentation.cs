using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using CodeWrights.JobManager;
using CWGenericBase;

namespace DDFDTFrameWork
{
	/// <summary>
	/// The DTM's asynchronous job that opens the online documentation of the device type (a
	/// document in the DTM's data folder) with the program the host associates with it. The DTM
	/// runs it through its job executer (DDFDTFrameWorkMain.ExecuteJob).
	/// </summary>
	[ComVisible(false)]
	public class JobOnlineDocumentation : clsAsyncJob
	{
		#region Variables
		private readonly CWBaseDTM _DTMModule;
		private readonly string _strDocumentPath;
		#endregion

		#region Constructor
		public JobOnlineDocumentation(CWBaseDTM pDTMModule, string strDocumentPath, delAsyncJobExecute delExecuter)
			: base((int)DDFDTFrameWorkMain.enumJob.JobOnlineDocumentation, "Online documentation", delExecuter)
		{
			_DTMModule = pDTMModule;
			_strDocumentPath = strDocumentPath;
		}
		#endregion

		#region Properties
		/// <summary>
		/// The DTM the documentation belongs to.
		/// </summary>
		public CWBaseDTM DTMModule
		{
			get { return _DTMModule; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Opens the document; false (and an error message to the frame) when it is missing or
		/// cannot be opened.
		/// </summary>
		public bool ExecuteStep()
		{
			bool bRetVal = false;
			try
			{
				if (File.Exists(_strDocumentPath))
				{
					bRetVal = Process.Start(new ProcessStartInfo(_strDocumentPath) { UseShellExecute = true }) != null;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("JobOnlineDocumentation: " + ex.Message);
			}
			if (!bRetVal)
			{
				_DTMModule.Events.OnErrorMessage("The online documentation '" + _strDocumentPath + "' could not be opened.");
			}
			return bRetVal;
		}
		#endregion
	}
}
