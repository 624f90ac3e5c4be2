/*
 * Computes widths and X/Y offsets for render objects laid out in a grid inside their parent. Each
 * parent's oMenuChildCollection is a flat list in which ROWBREAK entries start a new row and
 * COLUMNBREAK entries start a new column in the current row. Row and column numbers come from
 * counting these markers up to an object's position. Column counts from the object's own level and
 * its parent's level then pick widths from Default.enumContentWidth. CalculateSiblingsPosX resizes
 * every sibling in the row through ReCalculateChildsWidth and then sums the column widths to the
 * left. HeightTillRow sums the tallest cells of earlier rows plus the heights stacked above the
 * object, so the sizes written earlier feed later offsets.
 */
using System;
using Logger;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using VelledexCollectionLayer;

namespace RenderingEngine
{
    /// <summary>
    /// This class has the business logic to arrage the positioning, sizing of the render objects.
    /// </summary>
    public class CRules
    {
        #region Private Methods

        /// <summary>
        /// Returns a combined column-break count: the COLUMNBREAK entries in the parent's row that
        /// holds this object, plus the largest count reached in row iRows of this object's own
        /// children. For a parent list [A, COLUMNBREAK, B] with this object at B, and own children
        /// [x, COLUMNBREAK, y, ROWBREAK, z] with iRows 0, the result is 1 + 1 = 2. Callers turn the
        /// sum into Default.enumColumnType, so sitting in a multi-column parent row raises the
        /// column type.
        /// </summary>
        private static int MaxColumnsInRow(CRenderObject oRenderObject, int iRows)
        {
            int iColumns = 0;
            int iAcrossPageColumns = 0;
            int iTillPageRow = 0;
            int iRow = 0;

            // A top-level object has no parent row to inspect, so only its own columns count.
            if (oRenderObject.oParent != null)
            {
                int iParWidth = 0;
                int iParRowCount = 0;

                // Row index of this object inside its parent: the ROWBREAK entries up to and
                // including the object.
                int iParToRow = NoOfRowsTillChild(oRenderObject);

                for (int iParent = 0; iParent < oRenderObject.oParent.oMenuChildCollection.Count; iParent++)
                {
                    CRenderObject oParentChild = (CRenderObject)oRenderObject.oParent.oMenuChildCollection[iParent];

                    if (oParentChild.sType == "COLUMNBREAK")
                    {
                        iParWidth++;
                    }

                    if (oParentChild.sType == "ROWBREAK")
                    {
                        // A ROWBREAK closes the previous row, so the column count restarts for the
                        // row it opens.
                        iParRowCount++;
                        iParWidth = 0;
                    }

                    // Only the row holding this object matters; iParWidth only grows within a row,
                    // so the maximum kept here equals that row's total column breaks.
                    if (iParRowCount == iParToRow && iParWidth > iTillPageRow)
                    {
                        iTillPageRow = iParWidth;
                    }
                }
            }

            int iSelfInvRowColumns = 0;

            // Own children are scanned the same way; the ROWBREAK test runs before the row test,
            // so a break entry belongs to the row it opens, and row 0 is everything before the
            // first ROWBREAK.
            for (int i = 0; i < oRenderObject.oMenuChildCollection.Count; i++)
            {
                CRenderObject oInnerChild = (CRenderObject)oRenderObject.oMenuChildCollection[i];

                if (oInnerChild.sType == "ROWBREAK")
                {
                    iRow++;
                    iAcrossPageColumns = 0;
                }

                if (iRow == iRows)
                {
                    if (oInnerChild.sType == "COLUMNBREAK")
                    {
                        iAcrossPageColumns++;
                    }

                    if (iAcrossPageColumns > iSelfInvRowColumns)
                    {
                        iSelfInvRowColumns = iAcrossPageColumns;
                    }
                }
            }

            // The two counts are added, not compared. An object in the second column of its parent
            // row whose own row has one column break reports 2.
            iColumns += iTillPageRow;
            iColumns += iSelfInvRowColumns;

            return iColumns;
        }

        /// <summary>
        /// Counts the column breaks in row iRows of this object's own children, without the
        /// parent's row that MaxColumnsInRow adds. With children [a, COLUMNBREAK, b, COLUMNBREAK,
        /// c] and iRows 0 it returns 2. A row with no breaks, or a row index past the last
        /// ROWBREAK, returns 0.
        /// </summary>
        public static int MaxColumnsInRow2(CRenderObject oRenderObject, int iRows)
        {
            int iRow = 0;
            int iAcrossPageColumns = 0;
            int iAfterPageRow = 0;

            for (int i = 0; i < oRenderObject.oMenuChildCollection.Count; i++)
            {
                CRenderObject oInnerChild = (CRenderObject)oRenderObject.oMenuChildCollection[i];

                if (oInnerChild.sType == "ROWBREAK")
                {
                    iRow++;
                    iAcrossPageColumns = 0;
                }

                if (iRow == iRows)
                {
                    if (oInnerChild.sType == "COLUMNBREAK")
                    {
                        iAcrossPageColumns++;
                    }

                    if (iAcrossPageColumns > iAfterPageRow)
                    {
                        iAfterPageRow = iAcrossPageColumns;
                    }
                }
            }

            return iAfterPageRow;
        }

        /// <summary>
        /// Returns the width of the column that oRenderObject begins, used by WidthTillColumn. The
        /// width is chosen from Default.enumContentWidth by two counts: enumColLayout from the
        /// grandparent's row holding the parent, and enumColumnType from MaxColumnsInRow on the
        /// parent. The object needs a parent, because the parent's sType and collection are read
        /// without a null test. A parent type outside the listed ones, or an outer count with no
        /// matching case, leaves the width at 0.
        /// </summary>
        public static int ColumnWidths(CRenderObject oRenderObject)
        {
            int iWidth = 0;
            int iColumns = 0;
            // Without a grandparent, the parent is treated as lying in a row with no column
            // breaks.
            Default.enumColumnType enumColLayout = Default.enumColumnType.COLUMN0;
            if (oRenderObject.oParent != null && oRenderObject.oParent.oParent != null)
            {
                // Only the grandparent's own breaks in the parent's row are counted here
                // (MaxColumnsInRow2). The next count adds both levels.
                iColumns = MaxColumnsInRow2(oRenderObject.oParent.oParent, NoOfRowsTillChild(oRenderObject.oParent));
                // Enum.ToObject keeps the raw number even when no member has that value, so a
                // count with no matching member falls into the default branches below.
                enumColLayout = (Default.enumColumnType)Enum.ToObject(typeof(Default.enumColumnType), iColumns);
            }

            iColumns = MaxColumnsInRow(oRenderObject.oParent, NoOfRowsTillChild(oRenderObject));
            Default.enumColumnType enumColumnType = (Default.enumColumnType)Enum.ToObject(typeof(Default.enumColumnType), iColumns);

            switch (oRenderObject.oParent.sType)
            {
                case "PAGE":
                case "WINDOW":
                case "DIALOG":
                case "GROUP":
                case "IMAGE":
                case "GRAPH":
                case "GRID":
                case "CHART":
                case "METHOD":
                case "STATIC":
                case "COLUMNBREAK":
                    {
                        switch (enumColLayout)
                        {
                            case Default.enumColumnType.COLUMN0:
                                {
                                    // Under a single-column outer layout, the COLUMN0 and COLUMN1
                                    // cases mostly keep SINGLECOLUMN, and larger or undefined
                                    // counts drop to SINGLECOLUMNONE.
                                    switch (enumColumnType)
                                    {
                                        case Default.enumColumnType.COLUMN0:
                                            {
                                                iWidth = (int)Default.enumContentWidth.SINGLECOLUMN;
                                                break;
                                            }
                                        case Default.enumColumnType.COLUMN1:
                                            {
                                                // A group placed directly in a group keeps the width
                                                // it already has. This is why CalculateSiblingsPosX
                                                // resizes siblings before widths are read here.
                                                if (oRenderObject.sType == "GROUP" && oRenderObject.oParent.sType == "GROUP")
                                                {
                                                    iWidth = oRenderObject.Size.Width;
                                                }
                                                else
                                                    iWidth = (int)Default.enumContentWidth.SINGLECOLUMN;

                                                break;
                                            }
                                        case Default.enumColumnType.COLUMN2:
                                            {
                                                iWidth = (int)Default.enumContentWidth.SINGLECOLUMNONE;
                                                break;
                                            }
                                        default:
                                            {
                                                iWidth = (int)Default.enumContentWidth.SINGLECOLUMNONE;
                                                break;
                                            }
                                    }
                                    break;
                                }
                            case Default.enumColumnType.COLUMN1:
                                {
                                    // Once the outer layout has a column, every inner count except
                                    // COLUMN0 gives SINGLECOLUMNONE.
                                    switch (enumColumnType)
                                    {
                                        case Default.enumColumnType.COLUMN0:
                                            {
                                                iWidth = (int)Default.enumContentWidth.SINGLECOLUMN;
                                                break;
                                            }
                                        case Default.enumColumnType.COLUMN1:
                                        case Default.enumColumnType.COLUMN2:
                                            {
                                                iWidth = (int)Default.enumContentWidth.SINGLECOLUMNONE;
                                                break;
                                            }
                                        default:
                                            {
                                                iWidth = (int)Default.enumContentWidth.SINGLECOLUMNONE;
                                                break;
                                            }
                                    }
                                    break;
                                }
                            case Default.enumColumnType.COLUMN2:
                                {
                                    // A COLUMN2 outer layout gives SINGLECOLUMNONE whatever the
                                    // inner count.
                                    switch (enumColumnType)
                                    {
                                        case Default.enumColumnType.COLUMN0:
                                        case Default.enumColumnType.COLUMN1:
                                        case Default.enumColumnType.COLUMN2:
                                            {
                                                iWidth = (int)Default.enumContentWidth.SINGLECOLUMNONE;
                                                break;
                                            }
                                        default:
                                            {
                                                iWidth = (int)Default.enumContentWidth.SINGLECOLUMNONE;
                                                break;
                                            }
                                    }
                                    break;
                                }
                        }

                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            return iWidth;
        }

        /// <summary>
        /// Rewrites Size for each child in row iRows of oRenderObject, based on the child's type,
        /// the row's combined column count and the child's own column count. Children in other rows
        /// are left untouched. Any exception stops the loop, keeps the sizes already written, and
        /// is logged.
        /// </summary>
        public static void ReCalculateChildsWidth(CRenderObject oRenderObject, int iRows)
        {
            try
            {
                int iRow = 0;
                // Layout for the whole row combines the parent row's column breaks with this row's
                // breaks, as MaxColumnsInRow does.
                Default.enumColumnType enumColLayout = (Default.enumColumnType)Enum.ToObject(typeof(Default.enumColumnType), MaxColumnsInRow(oRenderObject, iRows));

                for (int i = 0; i < oRenderObject.oMenuChildCollection.Count; i++)
                {
                    CRenderObject oInnerChild = (CRenderObject)oRenderObject.oMenuChildCollection[i];
                    // The row counter moves before the row test, so a ROWBREAK counts as part of
                    // the row it opens. Marker entries then reach the default case and are not
                    // resized.
                    if (oInnerChild.sType == "ROWBREAK")
                    {
                        iRow++;
                    }
                    if (iRow == iRows)
                    {

                        // The child's row within its parent is also used as the row index into the
                        // child's own children. For a child in row 1, this counts the column
                        // breaks in row 1 of the child's list.
                        int iTillRow = NoOfRowsTillChild(oInnerChild);
                        Default.enumColumnType enumColumnType = (Default.enumColumnType)Enum.ToObject(typeof(Default.enumColumnType), MaxColumnsInRow2(oInnerChild, iTillRow));

                        switch (oInnerChild.sType)
                        {
                            case "PAGE":
                                {
                                    oInnerChild.Size = new Size(oInnerChild.Size.Width, oInnerChild.Size.Height);
                                    break;
                                }
                            case "WINDOW":
                            case "DIALOG":
                                {
                                    oInnerChild.Size = new Size(oInnerChild.Size.Width, oInnerChild.Size.Height);
                                    break;
                                }
                            case "IMAGE":
                                {

                                    // Images only shrink: finalwidth starts at the current width
                                    // and is replaced by a table width only when that width is
                                    // smaller. A COLUMN0 or undefined outer count takes the
                                    // default branch, which caps the width at SINGLECOLUMNONE. An
                                    // inner count with no matching case keeps the original width.
                                    int width = oInnerChild.Size.Width;
                                    int height = oInnerChild.Size.Height;
                                    int finalwidth = oInnerChild.Size.Width;
                                    switch (enumColLayout)
                                    {
                                        case Default.enumColumnType.COLUMN1:
                                            {
                                                switch (enumColumnType)
                                                {
                                                    case Default.enumColumnType.COLUMN0:
                                                        {
                                                            if ((int)Default.enumContentWidth.SINGLECOLUMN < oInnerChild.Size.Width)
                                                            {
                                                                finalwidth = (int)Default.enumContentWidth.SINGLECOLUMN;

                                                            }
                                                            break;
                                                        }
                                                    case Default.enumColumnType.COLUMN1:
                                                        {
                                                            if ((int)Default.enumContentWidth.TWOCOLUMN < oInnerChild.Size.Width)
                                                            {
                                                                finalwidth = (int)Default.enumContentWidth.TWOCOLUMN;

                                                            }
                                                            break;
                                                        }
                                                    case Default.enumColumnType.COLUMN2:
                                                        {
                                                            if ((int)Default.enumContentWidth.DOUBLECOLUMN < oInnerChild.Size.Width)
                                                            {
                                                                finalwidth = (int)Default.enumContentWidth.DOUBLECOLUMN;
                                                            }
                                                            break;
                                                        }
                                                }
                                                break;
                                            }
                                        case Default.enumColumnType.COLUMN2:
                                            {
                                                switch (enumColumnType)
                                                {
                                                    case Default.enumColumnType.COLUMN0:
                                                        {
                                                            if ((int)Default.enumContentWidth.SINGLECOLUMNONE < oInnerChild.Size.Width)
                                                            {
                                                                finalwidth = (int)Default.enumContentWidth.SINGLECOLUMNONE;

                                                            }
                                                            break;
                                                        }
                                                    case Default.enumColumnType.COLUMN1:
                                                        {
                                                            if ((int)Default.enumContentWidth.TWOCOLUMN < oInnerChild.Size.Width)
                                                            {
                                                                finalwidth = (int)Default.enumContentWidth.TWOCOLUMN;

                                                            }
                                                            break;
                                                        }
                                                    case Default.enumColumnType.COLUMN2:
                                                        {
                                                            if ((int)Default.enumContentWidth.DOUBLECOLUMN < oInnerChild.Size.Width)
                                                            {
                                                                finalwidth = (int)Default.enumContentWidth.DOUBLECOLUMN;
                                                            }
                                                            break;
                                                        }
                                                }
                                                break;
                                            }
                                        default:
                                            {
                                                if ((int)Default.enumContentWidth.SINGLECOLUMNONE < oInnerChild.Size.Width)
                                                {
                                                    finalwidth = (int)Default.enumContentWidth.SINGLECOLUMNONE;
                                                }
                                                break;
                                            }
                                    }

                                    // Height is scaled by the same factor as the width to keep the
                                    // aspect ratio. For example, 800 by 600 capped to a width of
                                    // 400 gives 600 * 400 / 800 = 300. An unchanged width gives a
                                    // factor of 1, so the height stays.
                                    double calcheight = (double)height * (System.Convert.ToDouble(finalwidth) / System.Convert.ToDouble(width));

                                    oInnerChild.Size = new Size(finalwidth, (int)Math.Round(calcheight));
                                    break;
                                }
                            case "GROUP":
                            case "GRAPH":
                            case "CHART":
                            case "GRID":
                                {
                                    // Container children get a fixed table width and keep their
                                    // height. In several branches the width is reduced by 20 when
                                    // the row itself sits in a GROUP.
                                    switch (enumColLayout)
                                    {
                                        case Default.enumColumnType.COLUMN0:
                                            {

                                                if (oRenderObject.sType == "GROUP")
                                                {
                                                    oInnerChild.Size = new Size((int)Default.enumContentWidth.DOUBLECOLUMN - 20, oInnerChild.Size.Height);
                                                }
                                                else
                                                    oInnerChild.Size = new Size((int)Default.enumContentWidth.DOUBLECOLUMN, oInnerChild.Size.Height);
                                                break;
                                            }
                                        case Default.enumColumnType.COLUMN1:
                                            {
                                                switch (enumColumnType)
                                                {
                                                    case Default.enumColumnType.COLUMN0:
                                                        {
                                                            // For a group inside a group, i == 0 tests the
                                                            // child's position in the whole child list, not in
                                                            // the row. Only the very first entry gets
                                                            // SINGLECOLUMNONE, and every later group gets 336.
                                                            if (oInnerChild.sType == "GROUP" && oRenderObject.sType == "GROUP")
                                                            {
                                                                if (i == 0)
                                                                {
                                                                    oInnerChild.Size = new Size((int)Default.enumContentWidth.SINGLECOLUMNONE, oInnerChild.Size.Height);
                                                                }
                                                                else
                                                                {
                                                                    oInnerChild.Size = new Size(336, oInnerChild.Size.Height);
                                                                }
                                                            }
                                                            else
                                                                oInnerChild.Size = new Size((int)Default.enumContentWidth.SINGLECOLUMN, oInnerChild.Size.Height);
                                                            break;
                                                        }
                                                    case Default.enumColumnType.COLUMN1:
                                                        {
                                                            oInnerChild.Size = new Size((int)Default.enumContentWidth.TWOCOLUMN, oInnerChild.Size.Height);
                                                            break;
                                                        }
                                                    case Default.enumColumnType.COLUMN2:
                                                        {
                                                            oInnerChild.Size = new Size((int)Default.enumContentWidth.DOUBLECOLUMN, oInnerChild.Size.Height);
                                                            break;
                                                        }
                                                    // An inner count with no case leaves the child's
                                                    // size unchanged.
                                                    default:
                                                        {
                                                            break;
                                                        }
                                                }
                                                break;
                                            }
                                        case Default.enumColumnType.COLUMN2:
                                            {
                                                switch (enumColumnType)
                                                {
                                                    case Default.enumColumnType.COLUMN0:
                                                        {
                                                            if (oRenderObject.sType == "GROUP")
                                                            {
                                                                oInnerChild.Size = new Size((int)Default.enumContentWidth.SINGLECOLUMNONE - 20, oInnerChild.Size.Height);
                                                            }
                                                            else
                                                                oInnerChild.Size = new Size((int)Default.enumContentWidth.SINGLECOLUMNONE, oInnerChild.Size.Height);
                                                            break;
                                                        }
                                                    case Default.enumColumnType.COLUMN1:
                                                        {
                                                            oInnerChild.Size = new Size((int)Default.enumContentWidth.TWOCOLUMN, oInnerChild.Size.Height);
                                                            break;
                                                        }
                                                    case Default.enumColumnType.COLUMN2:
                                                        {
                                                            oInnerChild.Size = new Size((int)Default.enumContentWidth.DOUBLECOLUMN, oInnerChild.Size.Height);
                                                            break;
                                                        }
                                                    default:
                                                        {
                                                            break;
                                                        }
                                                }
                                                break;
                                            }
                                        default:
                                            {
                                                if (oRenderObject.sType == "GROUP")
                                                {
                                                    oInnerChild.Size = new Size((int)Default.enumContentWidth.SINGLECOLUMNONE - 20, oInnerChild.Size.Height);
                                                }
                                                else
                                                    oInnerChild.Size = new Size((int)Default.enumContentWidth.SINGLECOLUMNONE, oInnerChild.Size.Height);

                                                break;
                                            }
                                    }

                                    break;
                                }
                            case "STATIC":
                                {
                                    // Any exception in this block is swallowed, and only the size
                                    // changes already made remain. For example, a child that is
                                    // not a CRenderStaticObject makes the 'as' result null and
                                    // leaves its size as it was.
                                    try
                                    {
                                        Size oStaticTextSize = new Size(0, 0);

                                        switch (enumColLayout)
                                        {
                                            case Default.enumColumnType.COLUMN0:
                                            case Default.enumColumnType.COLUMN1:
                                                {
                                                    // Null text is measured as an empty string. Text is
                                                    // trimmed first, so whitespace-only text gets the
                                                    // minimum height of 40 from CalculateStaticText.
                                                    if ((oInnerChild as CRenderStaticObject).sStaticText != null)
                                                    {
                                                        oStaticTextSize = CalculateStaticText(336, ((CRenderStaticObject)oInnerChild).sStaticText.Trim());
                                                    }
                                                    else
                                                    {
                                                        oStaticTextSize = CalculateStaticText(336, string.Empty);
                                                    }

                                                    // Only an exactly empty string gets the fixed 40.
                                                    // Null and non-empty text take the measured height,
                                                    // which CalculateStaticText never returns below 40.
                                                    if (((CRenderStaticObject)oInnerChild).sStaticText == "")
                                                    {
                                                        oInnerChild.Size = new Size(336, 40);
                                                    }
                                                    else
                                                    {
                                                        oInnerChild.Size = new Size(336, oStaticTextSize.Height);
                                                    }


                                                    // Inside a group nested in a group, the width is
                                                    // overridden. It becomes DOUBLECOLUMNGROUP when
                                                    // MaxColumnsInRow finds more than one column around
                                                    // this group in its parent, and otherwise 328 with
                                                    // 18 added to the height. The height was measured at
                                                    // width 336 and is not remeasured for the new width.
                                                    if (oRenderObject.sType == "GROUP" && oRenderObject.oParent.sType == "GROUP")
                                                    {
                                                        int iParentTillRow = NoOfRowsTillChild(oRenderObject);
                                                        int iColumnCount = MaxColumnsInRow(oRenderObject.oParent, iParentTillRow);

                                                        if (iColumnCount > 1)
                                                        {
                                                            oInnerChild.Size = new Size((int)Default.enumContentWidth.DOUBLECOLUMNGROUP, oInnerChild.Size.Height);
                                                        }
                                                        else
                                                        {
                                                            oInnerChild.Size = new Size(328, oInnerChild.Size.Height + 18);
                                                        }
                                                    }

                                                    break;
                                                }
                                            case Default.enumColumnType.COLUMN2:
                                            default:
                                                {
                                                    // Wider layouts measure and size the text at
                                                    // DOUBLECOLUMNGROUP, with the same empty-text rule
                                                    // as above.
                                                    if ((oInnerChild as CRenderStaticObject).sStaticText != null)
                                                    {
                                                        oStaticTextSize = CalculateStaticText((int)Default.enumContentWidth.DOUBLECOLUMNGROUP, ((CRenderStaticObject)oInnerChild).sStaticText.Trim());
                                                    }
                                                    else
                                                    {
                                                        oStaticTextSize = CalculateStaticText((int)Default.enumContentWidth.DOUBLECOLUMNGROUP, string.Empty);
                                                    }

                                                    if (((CRenderStaticObject)oInnerChild).sStaticText == "")
                                                    {
                                                        oInnerChild.Size = new Size((int)Default.enumContentWidth.DOUBLECOLUMNGROUP, 40);
                                                    }
                                                    else
                                                    {
                                                        oInnerChild.Size = new Size((int)Default.enumContentWidth.DOUBLECOLUMNGROUP, oStaticTextSize.Height);
                                                    }

                                                    break;
                                                }

                                        }
                                    }
                                    catch (Exception)
                                    {

                                    }
                                    break;
                                }
                            case "METHOD":
                            case "VFLOATS":
                            case "VINTEGERS":
                            case "VSTRINGS":
                            case "VENUMS":
                            case "INDEX":
                            case "VDATETIME":
                            case "VARIABLE":
                                {
                                    // Value-type entries keep their height and get a fixed width.
                                    // In COLUMN0 and COLUMN1 layouts outside nested groups the
                                    // width is Default.VARABLEX; in nested groups and wider
                                    // layouts it is SINGLECOLUMNGROUP.
                                    switch (enumColLayout)
                                    {
                                        case Default.enumColumnType.COLUMN0:
                                        case Default.enumColumnType.COLUMN1:
                                            {
                                                if (oRenderObject.sType == "GROUP" && oRenderObject.oParent.sType == "GROUP")
                                                {
                                                    oInnerChild.Size = new Size((int)Default.enumContentWidth.SINGLECOLUMNGROUP, oInnerChild.Size.Height);
                                                }
                                                else
                                                    oInnerChild.Size = new Size(Default.VARABLEX, oInnerChild.Size.Height);
                                                break;
                                            }
                                        case Default.enumColumnType.COLUMN2:
                                        default:
                                            {
                                                oInnerChild.Size = new Size((int)Default.enumContentWidth.SINGLECOLUMNGROUP, oInnerChild.Size.Height);
                                                break;
                                            }
                                    }

                                    break;
                                }
                            case "VBITENUM":
                                {
                                    // VBITENUM follows the same rule as the value entries above,
                                    // with Default.VBITENUMX as the width outside nested groups.
                                    switch (enumColLayout)
                                    {
                                        case Default.enumColumnType.COLUMN0:
                                        case Default.enumColumnType.COLUMN1:
                                            {
                                                if (oRenderObject.sType == "GROUP" && oRenderObject.oParent.sType == "GROUP")
                                                {
                                                    oInnerChild.Size = new Size((int)Default.enumContentWidth.SINGLECOLUMNGROUP, oInnerChild.Size.Height);
                                                }
                                                else
                                                    oInnerChild.Size = new Size(Default.VBITENUMX, oInnerChild.Size.Height);
                                                break;
                                            }
                                        case Default.enumColumnType.COLUMN2:
                                        default:
                                            {

                                                oInnerChild.Size = new Size((int)Default.enumContentWidth.SINGLECOLUMNGROUP, oInnerChild.Size.Height);
                                                break;
                                            }
                                    }

                                    break;
                                }
                            default:
                                {
                                    break;
                                }
                        }
                    }
                }
                Trace.WriteLine("");
            }
            catch (Exception exLog)
            {
                // The error text is logged with the method name as a prefix.
                CLog.AddToErrorLog(exLog.ToString(), "[CalculateLayout -" + MethodInfo.GetCurrentMethod().Name + "] : ");
            }
        }

        /// <summary>
        /// Returns a width for oRenderObject based on its parent. Most container parents pass their
        /// own width through. A GROUP parent picks a width from two MaxColumnsInRow counts: the
        /// grandparent's row holding the parent, and this object's row. Other parent types,
        /// undefined counts and exceptions all give 0; exceptions and undefined counts are logged.
        /// </summary>
        public static int ReCalculateParentWidth(CRenderObject oRenderObject)
        {
            int iWidth = 0;
            Default.enumColumnType enumColLayout;
            try
            {
                if (oRenderObject.oParent != null && oRenderObject.oParent.oParent != null)
                {
                    int iParentColumns = MaxColumnsInRow(oRenderObject.oParent.oParent, NoOfRowsTillChild(oRenderObject.oParent));
                    enumColLayout = (Default.enumColumnType)Enum.ToObject(typeof(Default.enumColumnType), iParentColumns);
                }
                else
                {
                    // With no grandparent, the parent's width is used as is. An object with no
                    // parent at all throws here, and the catch below returns 0.
                    return oRenderObject.oParent.Size.Width;
                }

                // This object's row index in its parent also serves as the row of its own children
                // to count.
                int iColumns = MaxColumnsInRow(oRenderObject, NoOfRowsTillChild(oRenderObject));
                Default.enumColumnType enumColumnType = (Default.enumColumnType)Enum.ToObject(typeof(Default.enumColumnType), iColumns);

                switch (oRenderObject.oParent.sType)
                {
                    case "PAGE":
                    case "WINDOW":
                    case "DIALOG":
                    case "IMAGE":
                    case "GRAPH":
                    case "CHART":
                    case "GRID":
                    case "METHOD":
                        {
                            // These parent types pass their current width straight through,
                            // whatever the column counts.
                            iWidth = oRenderObject.oParent.Size.Width;
                            break;
                        }
                    case "GROUP":
                        {
                            switch (enumColLayout)
                            {
                                case Default.enumColumnType.COLUMN0:
                                    {
                                        switch (enumColumnType)
                                        {
                                            case Default.enumColumnType.COLUMN0:
                                                {
                                                    // A single-column group never goes below
                                                    // SINGLECOLUMN but keeps a wider existing width.
                                                    if (oRenderObject.oParent.Size.Width <= (int)Default.enumContentWidth.SINGLECOLUMN)
                                                    {
                                                        iWidth = (int)Default.enumContentWidth.SINGLECOLUMN;
                                                    }
                                                    else
                                                    {
                                                        iWidth = oRenderObject.oParent.Size.Width;
                                                    }
                                                    break;
                                                }
                                            case Default.enumColumnType.COLUMN1:
                                            case Default.enumColumnType.COLUMN2:
                                                {
                                                    iWidth = (int)Default.enumContentWidth.DOUBLECOLUMN;
                                                    break;
                                                }
                                            default:
                                                {
                                                    // A count with no member is logged and leaves the
                                                    // width at 0.
                                                    Logger.CLog.AddToErrorLog(enumColumnType.ToString() + ": Columns not handled in the rendering engine.", "[CalculateLayout -" + MethodInfo.GetCurrentMethod().Name + "] : ");
                                                    break;
                                                }
                                        }
                                        break;
                                    }
                                case Default.enumColumnType.COLUMN1:
                                    {
                                        switch (enumColumnType)
                                        {
                                            case Default.enumColumnType.COLUMN0:
                                                {
                                                    iWidth = (int)Default.enumContentWidth.SINGLECOLUMN;
                                                    break;
                                                }
                                            case Default.enumColumnType.COLUMN1:
                                                {
                                                    iWidth = (int)Default.enumContentWidth.TWOCOLUMN;
                                                    break;
                                                }
                                            case Default.enumColumnType.COLUMN2:
                                                {
                                                    iWidth = (int)Default.enumContentWidth.DOUBLECOLUMN;
                                                    break;
                                                }
                                            default:
                                                {
                                                    Logger.CLog.AddToErrorLog(enumColumnType.ToString() + ": Columns not handled in the rendering engine.", "[CalculateLayout -" + MethodInfo.GetCurrentMethod().Name + "] : ");
                                                    break;
                                                }
                                        }
                                        break;
                                    }
                                case Default.enumColumnType.COLUMN2:
                                    {
                                        switch (enumColumnType)
                                        {
                                            case Default.enumColumnType.COLUMN0:
                                                {
                                                    iWidth = (int)Default.enumContentWidth.SINGLECOLUMNONE;
                                                    break;
                                                }
                                            case Default.enumColumnType.COLUMN1:
                                                {
                                                    iWidth = 1028;
                                                    break;
                                                }
                                            case Default.enumColumnType.COLUMN2:
                                                {
                                                    iWidth = 1275;
                                                    break;
                                                }
                                            default:
                                                {
                                                    Logger.CLog.AddToErrorLog(enumColumnType.ToString() + ": Columns not handled in the rendering engine.", "[CalculateLayout -" + MethodInfo.GetCurrentMethod().Name + "] : ");
                                                    break;
                                                }
                                        }
                                        break;
                                    }
                            }
                            // A group directly inside a group is narrowed by 20. The iWidth > 0
                            // test keeps unhandled cases at 0 rather than -20.
                            if (oRenderObject.oParent.sType == "GROUP" && oRenderObject.oParent.oParent.sType == "GROUP" && iWidth > 0)
                            {
                                iWidth = iWidth - 20;
                            }
                            break;
                        }
                    default:
                        {

                            break;
                        }
                }
            }
            catch (Exception exLog)
            {
                CLog.AddToErrorLog(exLog.ToString(), "[CalculateLayout -" + MethodInfo.GetCurrentMethod().Name + "] : ");
            }
            return iWidth;
        }

        /// <summary>
        /// Returns the X offset of oRenderObject inside its parent. It first resizes every sibling
        /// in row iRows, then finds the object's column and sums the widths of the columns to its
        /// left. Types not listed, such as the ROWBREAK and COLUMNBREAK markers, get 0, as does any
        /// exception, which is logged.
        /// </summary>
        public static int CalculateSiblingsPosX(CRenderObject oRenderObject, int iRows)
        {
            int iTempPosX = 0;
            try
            {
                // This must run before WidthTillColumn. ColumnWidths reads Size.Width for a group
                // nested in a group, so stale sizes would give wrong offsets.
                ReCalculateChildsWidth(oRenderObject.oParent, iRows);
                int iColumn = CurrentColumnNumber(oRenderObject, iRows);

                switch (oRenderObject.sType)
                {
                    case "PAGE":
                    case "WINDOW":
                    case "DIALOG":
                    case "GROUP":
                    case "IMAGE":
                    case "GRAPH":
                    case "CHART":
                    case "GRID":
                    case "METHOD":
                    case "STATIC":
                    case "VFLOATS":
                    case "VINTEGERS":
                    case "VSTRINGS":
                    case "VENUMS":
                    case "INDEX":
                    case "VBITENUM":
                    case "VDATETIME":
                    case "VARIABLE":
                        {
                            // An object in column 0 gets 0, because WidthTillColumn's loop only
                            // runs while the target column is greater than the count reached.
                            iTempPosX = WidthTillColumn(oRenderObject, iColumn, iRows);
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
            catch (Exception exLog)
            {
                CLog.AddToErrorLog(exLog.ToString(), "[CalculateLayout -" + MethodInfo.GetCurrentMethod().Name + "] : ");
            }
            return iTempPosX;
        }

        /// <summary>
        /// Counts the COLUMNBREAK entries in row iRows of the parent list up to and including
        /// oRenderObject, resetting at each ROWBREAK. For [A, COLUMNBREAK, B, ROWBREAK, C,
        /// COLUMNBREAK, D], D with iRows 1 gives 1, and B with iRows 0 gives 1. An object in a
        /// later row than iRows gets 0 because of the reset. A COLUMNBREAK entry counts itself, so
        /// it reports the column it opens.
        /// </summary>
        public static int CurrentColumnNumber(CRenderObject oRenderObject, int iRows)
        {
            int iColumn = 0;
            int iTillRow = 0;

            // The object's position is looked up by its sIdentifier key in the parent list, and
            // the scan stops there.
            int index = oRenderObject.oParent.oMenuChildCollection.IndexOf(oRenderObject.sIdentifier);

            for (int i = 0; i < oRenderObject.oParent.oMenuChildCollection.Count && i <= index; i++)
            {
                CRenderObject oInnerChild = (CRenderObject)oRenderObject.oParent.oMenuChildCollection[i];

                if (oInnerChild.sType == "ROWBREAK")
                {
                    iTillRow++;
                    iColumn = 0;
                }

                if (oInnerChild.sType == "COLUMNBREAK" && iRows == iTillRow)
                {
                    iColumn++;
                }
            }
            return iColumn;
        }

        /// <summary>
        /// Sums the widths of the columns left of column iColumn in row iRows. Each column's width
        /// is ColumnWidths of its first entry plus a gap of 10. The loop stops once iColumn breaks
        /// of that row have been passed, when a row beyond iRows starts, or at the object itself.
        /// For [A, COLUMNBREAK, B, COLUMNBREAK, C] with C in column 2, it adds width(A)+10 and
        /// width(B)+10, then stops before C.
        /// </summary>
        public static int WidthTillColumn(CRenderObject oRenderObject, int iColumn, int iRows)
        {
            int iTempPosX = 0;
            try
            {
                int iTempColumn = 0;
                int iRow = 0;
                // start marks the first entry of a column. Only that entry's ColumnWidths is used,
                // so later entries in the same column add nothing.
                bool start = true;

                int index = oRenderObject.oParent.oMenuChildCollection.IndexOf(oRenderObject.sIdentifier);

                for (int i = 0; i < oRenderObject.oParent.oMenuChildCollection.Count && iColumn > iTempColumn && iRow <= iRows && i <= index; i++)
                {
                    int iChildWidth = 0;
                    CRenderObject oInnerChild = (CRenderObject)oRenderObject.oParent.oMenuChildCollection[i];

                    if (start)
                    {
                        iChildWidth = ColumnWidths(oInnerChild);
                        start = false;
                    }

                    // Column breaks count only in the target row. Widths from earlier rows are
                    // still summed until the ROWBREAK below resets the total to 0.
                    if (oInnerChild.sType == "COLUMNBREAK")
                    {
                        if (iRow == iRows)
                            iTempColumn++;

                        // Two adjacent COLUMNBREAK entries describe an empty column, which still
                        // takes SINGLECOLUMNONE. Otherwise any width computed for a break entry
                        // that began a column is dropped.
                        if (i + 1 < oRenderObject.oParent.oMenuChildCollection.Count)
                        {
                            CRenderObject nextChild = (CRenderObject)oRenderObject.oParent.oMenuChildCollection[i + 1];

                            if (nextChild.sType == "COLUMNBREAK")
                            {
                                iChildWidth += (int)Default.enumContentWidth.SINGLECOLUMNONE;
                            }

                            else
                                iChildWidth = 0;
                        }

                        start = true;
                    }

                    if (oInnerChild.sType == "ROWBREAK")
                    {
                        iRow++;
                        // Consecutive ROWBREAK entries are collapsed. The row counter still
                        // advances, but only the last break of a run resets the total and marks a
                        // new column start.
                        if (i + 1 < oRenderObject.oParent.oMenuChildCollection.Count)
                        {
                            CRenderObject nextChild = (CRenderObject)oRenderObject.oParent.oMenuChildCollection[i + 1];
                            if (nextChild.sType == "ROWBREAK")
                            {
                                continue;
                            }
                        }
                        iTempPosX = 0;
                        start = true;
                    }

                    // A width of 0, such as ColumnWidths gives for an unsupported parent type,
                    // adds neither width nor gap.
                    if (iChildWidth > 0)
                    {
                        iTempPosX += iChildWidth;
                        iTempPosX += 10; //Vertical space between columns
                    }
                }
            }
            catch (Exception exLog)
            {
                CLog.AddToErrorLog(exLog.ToString(), "[CalculateLayout -" + MethodInfo.GetCurrentMethod().Name + "] : ");
            }
            return iTempPosX;
        }

        /// <summary>
        /// Takes the entries of one row, splits them at each COLUMNBREAK into cells, and returns
        /// the tallest cell's stacked height from HeightOfCellTillChild. For [A(40), COLUMNBREAK,
        /// B(30), C(20)] the cells measure 40 and 30+8+20+8 = 66, so it returns 66. An empty list
        /// returns 0.
        /// </summary>
        public static int MaxHeightAmongCellsOfCurrentRow(CKeyedList oChildCollection)
        {
            int iCurrentCellHeight = 0;
            int iCurrentRowHeight = 0;

            // Entries of the current cell are gathered in a temporary keyed list that is cleared
            // at each COLUMNBREAK.
            CKeyedList oCellCollection = new CKeyedList();

            for (int i = 0; i < oChildCollection.Count; i++)
            {
                CRenderObject oInnerChild = (CRenderObject)oChildCollection[i];

                if (oInnerChild.sType == "COLUMNBREAK")
                {
                    iCurrentCellHeight = HeightOfCellTillChild(oCellCollection);
                    if (iCurrentRowHeight < iCurrentCellHeight)
                        iCurrentRowHeight = iCurrentCellHeight;

                    oCellCollection.Clear();
                }
                else
                    oCellCollection.AddIfNew(oInnerChild.sIdentifier, oInnerChild);
            }

            // The last cell has no trailing COLUMNBREAK, so it is measured after the loop.
            if (oCellCollection.Count > 0)
            {
                iCurrentCellHeight = HeightOfCellTillChild(oCellCollection);
                if (iCurrentRowHeight < iCurrentCellHeight)
                    iCurrentRowHeight = iCurrentCellHeight;

                oCellCollection.Clear();
            }

            return iCurrentRowHeight;
        }

        /// <summary>
        /// Returns the Y offset of oRenderObject in its parent. Each ROWBREAK before the object
        /// adds the tallest cell of the row it closes plus a gap of 8. The unfinished row then adds
        /// either its tallest cell (bAllChilds, object included) or the heights stacked above the
        /// object in its own column. For [A(40), COLUMNBREAK, B(60), ROWBREAK, C] and C with
        /// bAllChilds false, the first row adds 60 + 8 = 68 and nothing precedes C in its row,
        /// giving 68.
        /// </summary>
        public static int HeightTillRow(CRenderObject oRenderObject, int iRows, bool bAllChilds)
        {
            // Number of rows spanned
            int iRow = 0;

            int iHeight = 0;
            try
            {
                CKeyedList oCellCollection = new CKeyedList();

                int index = oRenderObject.oParent.oMenuChildCollection.IndexOf(oRenderObject.sIdentifier);

                // The first entry has nothing above it when it is itself excluded.
                if (!bAllChilds && index == 0)
                {
                    return 0;
                }

                // bAllChilds decides whether the object's own entry is part of the scan.
                for (int i = 0; i < oRenderObject.oParent.oMenuChildCollection.Count && (bAllChilds == true ? i <= index : i < index); i++)
                {
                    CRenderObject oInnerChild = (CRenderObject)oRenderObject.oParent.oMenuChildCollection[i];

                    if (oInnerChild.sType == "ROWBREAK")
                    {
                        iRow++;
                        // The cell list keeps COLUMNBREAK entries because
                        // MaxHeightAmongCellsOfCurrentRow uses them to split the row into cells.
                        iHeight += MaxHeightAmongCellsOfCurrentRow(oCellCollection);
                        iHeight += 8; //Horizontal space between rows
                        oCellCollection.Clear();
                    }
                    else
                        oCellCollection.AddIfNew(oInnerChild.sIdentifier, oInnerChild);
                }

                if (oCellCollection.Count > 0)
                {
                    // With the object excluded, only its own column counts. The height above it
                    // comes from HeightOfCellTillChild, limited to row iRows and the object's
                    // column.
                    if (bAllChilds)
                    {
                        iHeight += MaxHeightAmongCellsOfCurrentRow(oCellCollection);
                    }
                    else
                        iHeight += HeightOfCellTillChild(oRenderObject, bAllChilds, iRows);

                }
            }
            catch (Exception exLog)
            {
                CLog.AddToErrorLog(exLog.ToString(), "[CalculateLayout -" + MethodInfo.GetCurrentMethod().Name + "] : ");
            }
            return iHeight;
        }

        /// <summary>
        /// Returns the row index of oRenderObject in its parent: the number of ROWBREAK entries up
        /// to and including it. Entries before the first ROWBREAK are in row 0, and a ROWBREAK
        /// entry is in the row it opens. An object with no parent is in row 0.
        /// </summary>
        public static int NoOfRowsTillChild(CRenderObject oRenderObject)
        {
            int iRows = 0;   // Number of rows spanned

            if (oRenderObject.oParent == null)
            {
                return 0;
            }

            int index = oRenderObject.oParent.oMenuChildCollection.IndexOf(oRenderObject.sIdentifier);

            for (int i = 0; i < oRenderObject.oParent.oMenuChildCollection.Count && i <= index; i++)
            {
                CRenderObject oInnerChild = (CRenderObject)oRenderObject.oParent.oMenuChildCollection[i];

                if (oInnerChild.sType == "ROWBREAK")
                {
                    iRows++;
                }
            }
            return iRows;
        }

        /// <summary>
        /// Sums the heights stacked above oRenderObject in its own cell, meaning row iRows and the
        /// column from CurrentColumnNumber; with bAllChilds true it includes the object. Each entry
        /// with a positive height adds that height, plus 8 when the parent list has more than one
        /// entry. For [A(40), B(30), C] in one cell, C without itself gives 40+8+30+8 = 86.
        /// </summary>
        public static int HeightOfCellTillChild(CRenderObject oRenderObject, bool bAllChilds, int iRows)
        {

            // Column number
            int iColumn = 0;

            // To calculate number of rows spanned
            int iRow = 0;

            int iHeight = 0;

            // The column is found with the same iRows used below, since column breaks count only
            // in that row.
            int iCurrentColumnNumber = CurrentColumnNumber(oRenderObject, iRows);

            int index = oRenderObject.oParent.oMenuChildCollection.IndexOf(oRenderObject.sIdentifier);

            // Lowering the index excludes the object itself from the scan.
            if (!bAllChilds)
                index = index - 1;

            // The iColumn < iCurrentColumnNumber + 1 test ends the scan once the object's column
            // has been left.
            for (int i = 0; i < oRenderObject.oParent.oMenuChildCollection.Count && iColumn < iCurrentColumnNumber + 1 && i <= index; i++)
            {
                CRenderObject oInnerChild = (CRenderObject)oRenderObject.oParent.oMenuChildCollection[i];

                if (oInnerChild.sType == "ROWBREAK")
                {
                    iRow++;
                }

                else if (iRow == iRows) // Index limit was set because of iRows Not getting incremented
                {
                    if (oInnerChild.sType == "COLUMNBREAK")
                    {
                        iColumn++;
                    }

                    else if (iColumn == iCurrentColumnNumber)
                    {
                        if (oInnerChild.Size.Height > 0)
                        {
                            iHeight = iHeight + oInnerChild.Size.Height;
                            // The gap of 8 depends on the size of the whole parent list, not of
                            // the cell, so a lone entry in one column of a multi-column row still
                            // gets it.
                            if (oRenderObject.oParent.oMenuChildCollection.Count > 1)
                                iHeight += 8; //Vertical space between cells
                        }
                    }
                }
            }
            return iHeight;
        }

        /// <summary>
        /// Stacks the heights of one cell's entries. Each positive height adds itself plus 8 when
        /// the list holds more than one entry, including after the last. Heights 20 and 30 give 66,
        /// and a single 20 gives 20. Zero heights add nothing but still count toward the
        /// more-than-one test.
        /// </summary>
        public static int HeightOfCellTillChild(CKeyedList oChildCollection)
        {
            int iHeight = 0;

            for (int i = 0; i < oChildCollection.Count; i++)
            {
                CRenderObject oInnerChild = (CRenderObject)oChildCollection[i];
                if (oInnerChild.Size.Height > 0)
                {
                    iHeight += oInnerChild.Size.Height;
                    if (oChildCollection.Count > 1)
                        iHeight += 8; //Vertical space between cells

                }
            }

            return iHeight;
        }

        /// <summary>
        /// Measures text wrapped at iWidth in a fixed 8.25-point font, using a Graphics made from a
        /// 1 by 1 bitmap because MeasureString needs one. Returns the size rounded to whole units,
        /// with the height floored at 40. The returned width can be smaller than iWidth when the
        /// text is short.
        /// </summary>
        public static Size CalculateStaticText(int iWidth, string sStaticText)
        {
            System.Drawing.Graphics newGraphics;
            System.Drawing.Bitmap newBitmap = new Bitmap(1, 1);
            newGraphics = System.Drawing.Graphics.FromImage(newBitmap);
            System.Drawing.Font font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            // Passing iWidth makes MeasureString wrap lines at that width, so longer text grows in
            // height rather than width.
            SizeF szfText = newGraphics.MeasureString(sStaticText, font, iWidth);

            // Short or empty text is raised to 40, the same height ReCalculateChildsWidth uses for
            // empty static text.
            if (szfText.Height < 40.00)
                szfText.Height = 40.00f;

            // Size.Round rounds both dimensions to the nearest integer.
            return Size.Round(szfText);
        }
        #endregion

    }

}
