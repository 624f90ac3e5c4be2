using System;

namespace RenderingEngine
{
    /// <summary>
    ///  To provide rendering functionality.
    /// </summary>
    public interface IRenderingEngine
    {
        /// <summary>
        /// Create a Render Object for a particular Class.
        /// </summary>
        /// <param name="oRenderObject"> CRenderObject </param>
        /// <returns> CRenderObject </returns>
        CRenderObject RenderDataObjects(CRenderObject oRenderObject);
    }

}
