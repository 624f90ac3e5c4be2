/*
 * Checks CRules' grid arithmetic on small hand-built trees: column numbers and offsets after
 * column and row breaks, cell and row heights, and the wrapped size of static text. The trees come
 * from Add in CalculateLayoutTests, imported statically, which links each child to its parent so
 * CRules can walk the siblings before a child.
 */
using System.Drawing;
using System.Linq;
using RenderingEngine;
using Xunit;
using static RenderingEngine.Tests.CalculateLayoutTests;

namespace RenderingEngine.Tests
{
    public class CRulesTests
    {
        [Fact]
        public void ColumnsOfARowGetTheirOffsetsAndARowBreakRestarts()
        {
            CRenderObject oWindow = new CRenderObject { sIdentifier = "w", sType = Default.WINDOW };
            Add(oWindow, "a", Default.VARIABLE);
            Add(oWindow, "cb1", Default.COLUMNBREAK);
            CRenderObject oB = Add(oWindow, "b", Default.VARIABLE);
            Add(oWindow, "cb2", Default.COLUMNBREAK);
            CRenderObject oC = Add(oWindow, "c", Default.VARIABLE);
            Add(oWindow, "rb", Default.ROWBREAK);
            CRenderObject oD = Add(oWindow, "d", Default.VARIABLE);

            // c follows two column breaks in row 0, so it is column 2; d follows the row break, so
            // it is in row 1 and its column count restarts at 0.
            Assert.Equal(2, CRules.CurrentColumnNumber(oC, 0));
            Assert.Equal(1, CRules.NoOfRowsTillChild(oD));
            Assert.Equal(0, CRules.CurrentColumnNumber(oD, 1));
            // three columns: each is SINGLECOLUMNONE wide plus the 10-pixel gap
            Assert.Equal(257, CRules.CalculateSiblingsPosX(oB, 0));
            // Offsets grow by one column step per break: 2 × 257 = 514 for c, while d in row 1
            // starts again at 0.
            Assert.Equal(514, CRules.CalculateSiblingsPosX(oC, 0));
            Assert.Equal(0, CRules.CalculateSiblingsPosX(oD, 1));
            Assert.Equal(Default.VARABLE3CX, oC.Size.Width);

            // an empty column (two breaks in a row) still takes its width
            CRenderObject oWindow2 = new CRenderObject { sIdentifier = "w2", sType = Default.WINDOW };
            Add(oWindow2, "a", Default.VARIABLE);
            Add(oWindow2, "cb1", Default.COLUMNBREAK);
            Add(oWindow2, "cb2", Default.COLUMNBREAK);
            CRenderObject oC2 = Add(oWindow2, "c", Default.VARIABLE);
            // Same 514 as c in the first window: the offset follows the number of breaks before
            // the child, not the children between them.
            Assert.Equal(514, CRules.CalculateSiblingsPosX(oC2, 0));
        }

        [Fact]
        public void RowHeightIsTheTallestCellWithGaps()
        {
            CRenderObject oGroup = new CRenderObject { sIdentifier = "g", sType = Default.GROUP };
            Add(oGroup, "a", Default.VARIABLE, null, 40);
            Add(oGroup, "cb", Default.COLUMNBREAK);
            Add(oGroup, "b", Default.VARIABLE, null, 40);
            Add(oGroup, "c", Default.VARIABLE, null, 40);
            Add(oGroup, "rb", Default.ROWBREAK);
            CRenderObject oD = Add(oGroup, "d", Default.VARIABLE, null, 40);

            // The cell list is filled by hand, so each call sees exactly the children added to it,
            // in the order added.
            VelledexCollectionLayer.CKeyedList oRow = new VelledexCollectionLayer.CKeyedList();
            oRow.Add("a", oGroup.oMenuChildCollection[0]);
            Assert.Equal(40, CRules.HeightOfCellTillChild(oRow));           // lone child: no gap
            for (int i = 1; i < 4; i++)
                oRow.Add("k" + i, oGroup.oMenuChildCollection[i]);
            // Column 0 holds only a (40); column 1 stacks b and c to 40 + 8 + 40 + 8 = 96, which
            // is the larger and so the row height.
            Assert.Equal(96, CRules.MaxHeightAmongCellsOfCurrentRow(oRow));  // cell b + c, 8-pixel gaps
            // d starts below the first row (its tallest cell, 96, plus the 8-pixel row gap)
            Assert.Equal(104, CRules.HeightTillRow(oD, 1, false));
        }

        [Fact]
        public void StaticTextIsAtLeastFortyHighAndWrapsAtTheGivenWidth()
        {
            Assert.Equal(40, CRules.CalculateStaticText(336, "word").Height);
            string sLong = string.Join(" ", Enumerable.Repeat("word", 60));
            Size szNarrow = CRules.CalculateStaticText(207, sLong);
            Size szWide = CRules.CalculateStaticText(336, sLong);
            Assert.InRange(szNarrow.Width, 207 - 40, 207);                // lines filled up to the width
            // More lines at the narrower width: sixty words need more height at 207 than at 336,
            // and even at 336 they exceed the one-line minimum of 40.
            Assert.True(szNarrow.Height > szWide.Height && szWide.Height > 40);
        }
    }
}
