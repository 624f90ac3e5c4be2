/*
 * Holds one strip's identifier, layer value and colour, along with a 600-entry data buffer and two
 * optional extra buffers.
 */
namespace IxmeMex.Controls
{
	public class CEStripData
	{
		public string scurrentIdentifier;
		public double dLayerVal;
		public int iLayerColour;
		public double[] data = new double[600];

		public double[] tempdata=null;
		public double[] Newtempdata = null;

		public CEStripData()
		{
		}
	}
}
