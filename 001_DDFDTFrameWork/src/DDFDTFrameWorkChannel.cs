using DeviceDriverAccess;
using CodeWrights.Tracer;
using CodeWrights.Tracer.Trace;
using System.Runtime.InteropServices;

namespace DDFDTFrameWork
{
    /// <summary>
    ///     Additional channel class
    ///     This class can be used to implement a functionality that is different from the channels given by the standard framework.
    /// </summary>
    [ComVisible(false)]
    public class DDFDTFrameWorkChannel : CWGenericBase.CWChannel
    {
        /// <summary>
        ///     Constructor for the additional DDFDTFrameWorkChannel
        /// </summary>
        /// <param name="ChannelName">Name of the DDFDTFrameWorkChannel</param>
        /// <param name="DTMModule">DTM module reference to the encapsulating DTM instance</param>
        /// <param name="CommunicationModule">Reference to the communication module for that channel</param>
        /// <param name="BOModule">Reference to the business object module for this channel</param>
        public DDFDTFrameWorkChannel(
            string ChannelName,
            CWGenericBase.CWBaseDTM DTMModule,
            CWGenericBase.CWBaseComm CommunicationModule,
            CWGenericBase.CWBaseBusinessObject BOModule)
            : base(ChannelName, DTMModule, CommunicationModule, BOModule,
                  false, new string[0])
        {
        }
    }
}
