/*
 * Builds a small menu tree by hand, runs CalculateLayout over it and checks the sizes and
 * positions it assigns: each checked node gets a nonzero size that fits inside both the root's
 * area and its parent, a column break places groups side by side, and a row break starts a new row
 * below them. Add is shared with CRulesTests, and Abs turns parent-relative positions into
 * positions within the root.
 */
using System.Drawing;
using RenderingEngine;
using Xunit;

namespace RenderingEngine.Tests
{
    public class CalculateLayoutTests
    {
        /// <summary>Adds a child the way 002's CRenderControls does (parent link, keyed by identifier).</summary>
        internal static CRenderObject Add(CRenderObject oParent, string sId, string sType, string sText = null, int iHeight = 0)
        {
            // Only STATIC children get the static-text subclass carrying sText; for other types
            // sText is ignored.
            CRenderObject oChild = sType == Default.STATIC ? new CRenderStaticObject { sStaticText = sText } : new CRenderObject();
            oChild.sIdentifier = sId;
            oChild.sType = sType;
            // A given height comes with width 207; with none the child starts as 0×0, so any size
            // it has after layout was set by the engine.
            oChild.Size = new Size(iHeight > 0 ? 207 : 0, iHeight);
            oChild.oParent = oParent;
            oParent.oMenuChildCollection.Add(sId, oChild);
            return oChild;
        }

        static Rectangle Abs(CRenderObject o)
        {
            Point p = o.Position;
            // Adds each ancestor's offset but stops before the root, whose own position is left
            // out: a child at (5,5) in a page at (10,10) ends at (15,15).
            for (CRenderObject q = o.oParent; q != null && q.oParent != null; q = q.oParent)
                p.Offset(q.Position);
            return new Rectangle(p, o.Size);
        }

        [Fact]
        public void MenuTreeGetsSizesAndPositionsInsideTheArea()
        {
            CRenderObject oRoot = new CRenderObject { sIdentifier = "root_menu", sType = Default.MENU };
            CRenderObject oPage = Add(oRoot, "page", Default.PAGE);
            CRenderObject oGroup1 = Add(oPage, "g1", Default.GROUP);
            CRenderObject oVar1 = Add(oGroup1, "v1", Default.VARIABLE);
            CRenderObject oVar2 = Add(oGroup1, "v2", Default.VFLOATS);
            Add(oPage, "cb1", Default.COLUMNBREAK);
            CRenderObject oGroup2 = Add(oPage, "g2", Default.GROUP);
            CRenderObject oEnum = Add(oGroup2, "v3", Default.VENUMS);
            CRenderObject oLabel = Add(oGroup2, "s1", Default.STATIC, "Label");
            Add(oPage, "rb1", Default.ROWBREAK);
            CRenderObject oText = Add(oPage, "s2", Default.STATIC, "Text below");
            CRenderObject oVar4 = Add(oPage, "v4", Default.VARIABLE);
            // The root's size is the area the layout fills; the same 800×600 is used as the bounds
            // checked below.
            oRoot.Size = new Size(800, 600);

            IRenderingEngine oEngine = new CalculateLayout();
            // The engine lays out the tree in place and returns the same root object.
            Assert.Same(oRoot, oEngine.RenderDataObjects(oRoot));

            Rectangle rArea = new Rectangle(0, 0, 800, 600);
            foreach (CRenderObject o in new[] { oGroup1, oVar1, oVar2, oGroup2, oEnum, oLabel, oText, oVar4 })
            {
                Assert.True(o.Size.Width > 0 && o.Size.Height > 0, o.sIdentifier);
                Assert.True(rArea.Contains(Abs(o)), o.sIdentifier + " " + Abs(o));
                // inside its parent too (002 sizes the parent control from oParent)
                Assert.True(new Rectangle(Point.Empty, ((CLayout)o).oParent.Size).Contains(new Rectangle(o.Position, o.Size)), o.sIdentifier);
            }
            // The page's right edge sits 10 pixels inside the root's 800-pixel width.
            Assert.Equal(800, oPage.Position.X + oPage.Size.Width + 10);
            // the column break puts g2 in the next column, same row, not overlapping g1
            Assert.Equal(oGroup1.Position.Y, oGroup2.Position.Y);
            Assert.True(oGroup2.Position.X >= oGroup1.Position.X + oGroup1.Size.Width);
            // children of a group stack without overlap
            Assert.Equal(oVar1.Position.X, oVar2.Position.X);
            Assert.True(oVar2.Position.Y >= oVar1.Position.Y + oVar1.Size.Height);
            Assert.True(oLabel.Position.Y >= oEnum.Position.Y + oEnum.Size.Height);
            // the row break starts a new row at the left, below the tallest cell of the first row
            Assert.Equal(oGroup1.Position.X, oText.Position.X);
            Assert.True(oText.Position.Y >= oGroup1.Position.Y + System.Math.Max(oGroup1.Size.Height, oGroup2.Size.Height));
            Assert.True(oVar4.Position.Y >= oText.Position.Y + oText.Size.Height);
        }
    }
}
