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
