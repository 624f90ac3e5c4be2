using System.Drawing;
namespace RenderingEngine

{
	/// <summary>
	/// Base class for CLayout which includes size and Position.
	/// </summary>
	public abstract class CLayout
	{
		private Size szSize;
		private Point pPosition;
		//CRenderObject Type Parent of current node (declared here so CLayout variables reach it).
		public CRenderObject oParent = null;

		public	Size Size
		{
			get
			{
				return szSize;
			}
			set
			{
				szSize = value;
			}
		}
		public	Point Position
		{
			get
			{
				return pPosition;
			}
			set
			{
				pPosition = value;
			}
		}
	}
}
