using System;
using VelledexCollectionLayer;

namespace RenderingEngine
{
	/// <summary>
    /// CRenderObject class extended from CLayout. This class represents the 
    /// each png files and its dependencies that have been implemented so far.
    /// This class holds the size and position property of each png that will be 
    /// generated
	/// </summary>

    public class CRenderObject : CLayout
    {
        //string that populates the element identifier that holds any type e.g: WINDOW, PAGE....etc
        public string sIdentifier;
        //string that populates the element type CHART, GAUGE or BAR_METHODS etc considering 
        //the possible different combinations in the generated xsml
        public string sType;
        //string that populates the sub element SubType of element
        public string sSubType;
        //CKeyedList collection object that refers to the ParentChild and their childs recursively and stores them.
        public CKeyedList oMenuChildCollection = null;

        //Default Constructor
        public CRenderObject()
        { 
            // Always non-null so the layout loops can read Count on leaves; oParent stays null at
            // the root, and the layout code reads oParent without a null check.
            oMenuChildCollection = new CKeyedList();
        }

    }
}
