// Stand-in for CodeWrights.Tracer (outside code of the CodeWrights DTM framework, which cannot be
// had): trace selections and levels, and the tracer a DTM writes through. Output goes to
// System.Diagnostics.Trace. ZenbeFen.Tracer is the same library; its users are pointed here.
namespace CodeWrights.Tracer
{
    /// <summary>Trace module a message belongs to (a trace selection cast to it).</summary>
    public enum TRACE_MODULE
    {
        TRM_CONFIG = 1
    }

    /// <summary>Trace selections; each is a module value.</summary>
    public enum TRACE_SELECTION
    {
        TRC_CONFIG = TRACE_MODULE.TRM_CONFIG
    }

    /// <summary>Severity of a trace message.</summary>
    public enum TRACE_LEVEL
    {
        TRCL_ERROR,
        TRCL_INFO
    }
}

namespace CodeWrights.Tracer.Trace
{
    using CodeWrights.Tracer;

    /// <summary>
    /// The tracer of one DTM instance; writes "[source] module level: text" lines.
    /// </summary>
    public class CTracer
    {
        private readonly string _strSource;

        public CTracer(string strSource)
        {
            _strSource = strSource;
        }

        /// <summary>Writes one trace line.</summary>
        public void Trace(TRACE_MODULE enModule, TRACE_LEVEL enLevel, string strText)
        {
            System.Diagnostics.Trace.WriteLine("[" + _strSource + "] " + enModule + " " + enLevel + ": " + strText);
        }
    }
}
