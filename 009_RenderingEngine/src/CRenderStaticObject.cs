namespace RenderingEngine
{
	/// <summary>
	/// CRenderStaticObject class extended from CRenderObject
	/// </summary>
	public class CRenderStaticObject : CRenderObject
	{
		/// <summary>
		/// Text shown by a static element; layout only sizes STATIC from the parent and its
		/// children.
		/// </summary>
		public string sStaticText;
		public CRenderStaticObject()
		{

		}
	}
}
