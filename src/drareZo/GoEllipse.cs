/*
 * Draws and hit-tests an ellipse that fills the shape's bounds. Hit testing and the nearest-point
 * search both widen the ellipse by half the pen width. Painting passes the bounds to
 * AppHelper.DrawBounds, first at the shadow offset when shadowing is on and then at the real
 * position.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Manuscript2;

namespace drareZo
{
    /// <summary>
    /// This graphic object represent a simple ellipse.
    /// </summary>
    [Serializable]
    sealed class GoEllipse : GoShape
    {
        public GoEllipse()
        {
        }

        public override bool ContainsPoint(PointF p)
        {
            // Only a point that passes the base test goes on to the ellipse equation.
            if (!base.ContainsPoint(p))
                return false;
            RectangleF r = Bounds;
            var width = r.Width;
            var height = r.Height;
            float cenw = width / 2;
            float cenh = height / 2;
            // The radii include half the pen width, so a click on the outer half of the outline
            // still counts. Example: bounds (0,0,10,6) with pen width 2 give centre (5,3) and
            // radii 6 and 4, so the point (11,3) gives 36/36 = 1 and is inside.
            float radw = cenw + InternalPenWidth / 2;
            float radh = cenh + InternalPenWidth / 2;
            // A zero radius, as from zero width with zero pen width, would divide by zero below,
            // so it counts as a miss.
            if (radw == 0 || radh == 0)
                return false;

            float centerx = r.X + cenw;
            float centery = r.Y + cenh;

            float dx = p.X - centerx;
            float dy = p.Y - centery;
            // This is the ellipse test: the two squared offsets, each divided by its squared
            // radius, sum to at most 1 on or inside the curve.
            return (dx * dx) / (radw * radw) + (dy * dy) / (radh * radh) <= 1;
        }

        public override bool FindNearestPoint(PointF pt, PointF lp, out PointF result)
        {
            var r = Bounds;
            // ContainsPoint adds the same half pen width to its radii; here it goes to the helper
            // that updates r by ref before the nearest-point search on r.
            float t = InternalPenWidth / 2;
            AppHelper.ComputeThickArcBoundingRect(ref r, t, t);
            return AppHelper.ComputeClosestPointOnArcAdvanced(pt, r, lp, out result);
        }

        public override GraphicsPath CreatePath()
        {
            var ptC = new GraphicsPath(FillMode.Winding);
            var bounds = Bounds;
            ptC.AddEllipse(bounds.X, bounds.Y, bounds.Width, bounds.Height);
            return ptC;
        }

        public override void Paint(Graphics g, GoView view)
        {
            var bounds = Bounds;
            if (Shadowed)
            {
                SizeF shadowoffset = GetShadowOffset(view);
                // A filled shape gets the shadow brush and an outline-only shape gets the shadow
                // pen at the pen width; with neither, no shadow is drawn.
                if (Brush != null)
                {
                    var b = GetShadowBrush(view);
                    AppHelper.DrawBounds(g, view, null, b,
                                          bounds.X + shadowoffset.Width,
                                          bounds.Y + shadowoffset.Height,
                                          bounds.Width, bounds.Height);
                }
                else if (Pen != null)
                {
                    var p = GetShadowPen(view, InternalPenWidth);
                    AppHelper.DrawBounds(g, view, p, null,
                                          bounds.X + shadowoffset.Width,
                                          bounds.Y + shadowoffset.Height,
                                          bounds.Width, bounds.Height);
                }
            }
            // The shape is drawn after its shadow, so it paints over it.
            AppHelper.DrawBounds(g, view, Pen, Brush, bounds.X, bounds.Y, bounds.Width, bounds.Height);
        }
    }
}
