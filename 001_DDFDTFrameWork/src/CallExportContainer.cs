using CodeWrights.Tracer.Trace;
using DeviceDriverAccess;
using CWGenericBase;
using System.Runtime.InteropServices;
using CodeWrights.Tracer;

namespace DDFDTFrameWork
{
	/// <summary>
	/// Carries the DTM module, invoke id and file name of an export.
	/// </summary>
    [ComVisible(false)]
	public class CallExportContainer
	{
        /// <summary>
        /// Public mutable fields, handed as is to whatever processes the export.
        /// </summary>
        public CWBaseDTM m_DTMModule;
        public string m_invokeID;
        public string m_strFileName;
        public CallExportContainer(
            CWBaseDTM DTMModule,
            string invokeID,
            string strFileName)
        {
            m_DTMModule = DTMModule;
            m_invokeID = invokeID;
            m_strFileName = strFileName;
        }
	}
}
