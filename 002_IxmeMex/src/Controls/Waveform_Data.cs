using System.Collections.Generic;
using System.Collections;
using Common;
using System.Windows.Forms;
using VelledexCollectionLayer;

namespace IxmeMex.Controls
{
    /// <summary>
    /// Contains the data sources of a waveform, such as data points store with their respective young points label and 
    /// extractor ids.
    /// </summary>
    public class Waveform_Data
    {
        //Identity for each of the waveform - can be in the format W_1, W_2...
        public string W_ID = null;
        //Display text of Waveform id
        public string W_label = null;

        //List containing the extractor IDs of each of the Y point source made for the current waveform chart.
        public ArrayList yPointsIds = null;

        /// <summary>
        /// Dictionary containing the young points label as Keys and corresponding extractor id (of that YPoint data source)
        /// E.g: Key would be name of the legend/YPoint (like Chiller1CurrentIntensity) and value would be identity like:
        /// "EslMultiFromBufferExAll=edlmulfromexap1_95_1_1A;slType=string;sType=esl" (contains extractor configuration)
        /// </summary>
        public CKeyedList yPtsIds_Values = null;

        /// <summary>
        /// Value corresponding to all the y axis points stored with their key as young point labels.
        /// </summary>
        public double[] allYPoints = null;

        /// <summary>
        /// Values of the displayed y axis points which are shifted and rotated for their arrangement in image.
        /// Used for mouse mode, for getting the index of the point with greatest y coordinate value
        /// i.e. the closest point from the mouse.
        /// </summary>
        public double[] visibleYPts = null;

        /// <summary>
        /// Color of the current waveform.
        /// </summary>
        public int iWaveformColor = 0;
    }
}
