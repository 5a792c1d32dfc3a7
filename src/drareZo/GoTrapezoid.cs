/*
 * Models a trapezoid whose four corners sit in one array and are read and written through four
 * coupled point properties. In horizontal orientation the setters keep the first and second points
 * on one Y and the fourth and third on another, with the first X at most the second X and the
 * fourth X at most the third X. Vertical orientation does the same on X for first/fourth and
 * second/third, bounding Y instead. DoResizeHandle, SetBounds and the Orientation setter change
 * points through those setters, while SetPoints copies all four without coupling. Each change
 * raises a subhint event that ApplyChange replays for undo and redo.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using App.Info;
using App.Main;
using Manuscript2;

namespace drareZo
{
    /// <summary>
    /// This graphic object represent a simple trapezoid.
    /// </summary>
    [Serializable]
    sealed class GoTrapezoid : GoShape
    {
        /// <summary>
        /// Subhint ids for change events; ApplyChange maps each one back to the property or call
        /// that restores it.
        /// </summary>
        private const int ChangedFirstPoint = 1460;
        private const int ChangedSecondPoint = 1461;
        private const int ChangedThirdPoint = 1462;
        private const int ChangedFourthPoint = 1463;
        private const int ChangedPoints = 1464;
        private const int ChangedOrientation = 1465;

        /// <summary>
        /// Ids for the mid-edge handles, all above 16, so ResizeByHandle handles them itself
        /// instead of passing them to the base.
        /// </summary>
        private const int HandleMiddleTop = 32;
        private const int HandleMiddleRight = 64;
        private const int HandleMiddleBottom = 128;
        private const int HandleMiddleLeft = 256;
        /// <summary>
        /// The corner handle ids are consecutive, so DoResizeHandle can match all four with one
        /// range test.
        /// </summary>
        private const int HandleFirstPoint = 1034;
        private const int HandleSecondPoint = 1035;
        private const int HandleThirdPoint = 1036;
        private const int HandleFourthPoint = 1037;

        /// <summary>
        /// Sets which pairs the point setters keep aligned: horizontal ties first/second and
        /// fourth/third by Y, and vertical ties first/fourth and second/third by X.
        /// </summary>
        private Orientation myOrientation;
        /// <summary>
        /// Corners in outline order (first, second, third, fourth); CreatePath joins them in this
        /// order and closes the figure back to the first.
        /// </summary>
        private PointF[] myPoints;
        /// <summary>
        /// This constructor creates a trapezoid in a 10x10 rectangle.
        /// </summary>
        public GoTrapezoid()
        {
            // The first point keeps its default (0,0), so the shape starts as (0,0), (8,0),
            // (10,10), (0,10), whose bounds run 0..10 on both axes. Bit 512 is added to the
            // inherited flags.
            myPoints = new PointF[4];
            myOrientation = Orientation.Horizontal;
            myInternalFlags = InternalFlags | 512;
            myPoints[1] = new PointF(8, 0);
            myPoints[2] = new PointF(10, 10);
            myPoints[3] = new PointF(0, 10);
        }
        /// <summary>
        /// Without highlight points the base handles apply. Otherwise the old handles are detached,
        /// and four mid-edge handles plus one handle per corner are placed. The points are first
        /// relabeled by whether the first point is left of the second and above the fourth, so that
        /// the mid-edge handles follow the shape's actual sides when it is flipped.
        /// </summary>
        public override void AddSelectionHandles(GoSelection sel, GoObject view)
        {
            if (!CanShow() || !CanAddHighlightPts())
            {
                base.AddSelectionHandles(sel, view);
                return;
            }
            PointF pXL, pXR, pXU, pXD;

            // isXCondi means the first X is not greater than the second X, and isYCondi means the
            // first Y is not greater than the fourth Y.
            var isXCondi = FirstPoint.X <= SecondPoint.X;
            var isYCondi = FirstPoint.Y <= FourthPoint.Y;

            sel.DetachHandles(this);
            if (isXCondi && isYCondi)
            {
                pXL = FirstPoint;
                pXR = SecondPoint;
                pXU = FourthPoint;
                pXD = ThirdPoint;
            }
            else if (!isXCondi && isYCondi)
            {
                pXL = SecondPoint;
                pXR = FirstPoint;
                pXU = ThirdPoint;
                pXD = FourthPoint;
            }
            else if (isXCondi && !isYCondi)
            {
                pXL = FourthPoint;
                pXR = ThirdPoint;
                pXU = FirstPoint;
                pXD = SecondPoint;
            }
            else
            {
                pXL = ThirdPoint;
                pXR = FourthPoint;
                pXU = SecondPoint;
                pXD = FirstPoint;
            }
            // Each mid-edge handle sits at the midpoint of a relabeled side. With the default
            // points the left handle is at (0,5), the right at (9,5), the top at (4,0) and the
            // bottom at (5,10).
            var p16 = new PointF((pXL.X + pXU.X) / 2, (pXL.Y + pXU.Y) / 2);
            sel.PlaceHandle(this, view, p16, HandleMiddleLeft, true);

            p16 = new PointF((pXR.X + pXD.X) / 2, (pXR.Y + pXD.Y) / 2);
            sel.PlaceHandle(this, view, p16, HandleMiddleRight, true);

            p16 = new PointF((pXL.X + pXR.X) / 2, (pXL.Y + pXR.Y) / 2);
            sel.PlaceHandle(this, view, p16, HandleMiddleTop, true);

            p16 = new PointF((pXU.X + pXD.X) / 2, (pXU.Y + pXD.Y) / 2);
            sel.PlaceHandle(this, view, p16, HandleMiddleBottom, true);

            // The corner handles follow the stored order and are not affected by the relabeling
            // above.
            sel.PlaceHandle(this, view, FirstPoint, HandleFirstPoint, true);
            sel.PlaceHandle(this, view, SecondPoint, HandleSecondPoint, true);
            sel.PlaceHandle(this, view, ThirdPoint, HandleThirdPoint, true);
            sel.PlaceHandle(this, view, FourthPoint, HandleFourthPoint, true);
        }

        /// <summary>
        /// Replays a recorded change for undo or redo, chosen by its subhint, and passes the undo
        /// flag to AppHelper to get the value to restore; other subhints go to the base. Single
        /// points are restored through their setters, so the partner point is realigned and a new
        /// change is raised. ChangedPoints replaces all four at once through SetPoints, which
        /// expects a four-element PointF array.
        /// </summary>
        public override void ApplyChange(GoChangedEventArgs e, bool undo)
        {
            switch (e.SubHint)
            {
                default:
                    base.ApplyChange(e, undo);
                    break;
                case ChangedFirstPoint:
                    FirstPoint = AppHelper.GetPointValue(e, undo);
                    break;
                case ChangedSecondPoint:
                    SecondPoint = AppHelper.GetPointValue(e, undo);
                    break;
                case ChangedThirdPoint:
                    ThirdPoint = AppHelper.GetPointValue(e, undo);
                    break;
                case ChangedFourthPoint:
                    FourthPoint = AppHelper.GetPointValue(e, undo);
                    break;
                case ChangedPoints:
                    SetPoints((PointF[])AppHelper.GetValue(e, undo));
                    break;
                case ChangedOrientation:
                    Orientation = (Orientation)AppHelper.GetValue(e, undo);
                    break;
            }
        }

        /// <summary>
        /// Returns the min/max box of the four points, so the outer corner of a slanted side sets
        /// that edge. The else-if chains are enough because min and max start equal. The default
        /// points give x 0..10 and y 0..10, a 10x10 rectangle.
        /// </summary>
        protected override RectangleF ComputePointBounds()
        {
            // no preferred size, so just size of Points...
            float minx = myPoints[0].X;
            float maxx = minx;
            if (myPoints[1].X < minx) minx = myPoints[1].X;
            else if (myPoints[1].X > maxx) maxx = myPoints[1].X;
            if (myPoints[2].X < minx) minx = myPoints[2].X;
            else if (myPoints[2].X > maxx) maxx = myPoints[2].X;
            if (myPoints[3].X < minx) minx = myPoints[3].X;
            else if (myPoints[3].X > maxx) maxx = myPoints[3].X;
            float miny = myPoints[0].Y;
            float maxy = miny;
            if (myPoints[1].Y < miny) miny = myPoints[1].Y;
            else if (myPoints[1].Y > maxy) maxy = myPoints[1].Y;
            if (myPoints[2].Y < miny) miny = myPoints[2].Y;
            else if (myPoints[2].Y > maxy) maxy = myPoints[2].Y;
            if (myPoints[3].Y < miny) miny = myPoints[3].Y;
            else if (myPoints[3].Y > maxy) maxy = myPoints[3].Y;
            return new RectangleF(minx, miny, maxx - minx, maxy - miny);
        }

        /// <summary>
        /// Gets a new resize rectangle based on the <paramref name="original"/> rectangle, the location of the handle being dragged <paramref name="dragPoint"/>,
        /// the handle value, the minimum size, and the maximum size.
        /// </summary>
        /// <param name="original">the original <see cref="RectangleF"/> to consider for the new resize rectangle</param>
        /// <param name="dragPoint">the point on the handle that has been dragged</param>
        /// <param name="handle">the resize handle value used for the object these points are from</param>
        /// <param name="min">the minimum size of the object</param>
        /// <param name="max">the maximum size of the object</param>
        /// <param name="reshape">whether or not the object is reshapable</param>
        public override RectangleF ResizeByHandle(RectangleF original, PointF dragPoint, int handle, SizeF min, SizeF max, bool reshape)
        {
            // Handle values up to 16 belong to the base resize logic. Only the four mid-edge
            // handles are handled below; any other value returns the original rectangle unchanged.
            if (handle <= 16) return base.ResizeByHandle(original, dragPoint, handle, min, max, reshape);

            var newRect = original;
            var ox = original.X;
            var oy = original.Y;
            var newRectRight = original.X + original.Width;
            var newRectBotton = original.Y + original.Height;


            // A mid-edge handle sits at its side's midpoint, which lies half the side's slant
            // inside the bounding edge when the side's outer end touches that edge; these offsets
            // map the drag point back to the edge. Horizontal uses the left and right slants and
            // vertical uses the top slant; the rest are 0. Example: first X 0 and fourth X 4 put
            // the left handle at X 2 and curDHandel at 2, so dragging it to X 5 moves the left
            // edge to 3.
            var curAHandel = Orientation == Orientation.Horizontal ? 0 : Math.Abs(this.FirstPoint.Y - this.SecondPoint.Y) / 2;
            var curBHandel = Orientation == Orientation.Horizontal ? Math.Abs(this.SecondPoint.X - this.ThirdPoint.X) / 2 : 0;
            var curDHandel = Orientation == Orientation.Horizontal ? Math.Abs(this.FirstPoint.X - this.FourthPoint.X) / 2 : 0;

            switch (handle)
            {
                case HandleMiddleTop:
                    // The bottom stays fixed, and the top is clamped so that the height lands
                    // between min and max.
                    newRect.Y = Math.Max(dragPoint.Y - curAHandel, newRectBotton - max.Height);
                    newRect.Y = Math.Min(newRect.Y, newRectBotton - min.Height);
                    newRect.Height = newRectBotton - newRect.Y;
                    // This applies when min.Height is zero or less and the drag reaches the
                    // bottom.
                    if (newRect.Height <= 0)
                        newRect.Height = 1;
                    return newRect;
                case HandleMiddleRight:
                    // The left edge stays fixed and the width is the drag X plus the right slant
                    // offset, minus the left edge. If min exceeds max, min wins because Math.Max
                    // runs last.
                    newRect.Width = Math.Min(dragPoint.X + curBHandel - ox, max.Width);
                    newRect.Width = Math.Max(newRect.Width, min.Width);
                    return newRect;
                case HandleMiddleBottom:
                    // The bottom handle gets no slant offset; the height is simply the drag Y
                    // minus the top, clamped.
                    newRect.Height = Math.Min(dragPoint.Y - oy, max.Height);
                    newRect.Height = Math.Max(newRect.Height, min.Height);
                    return newRect;
                case HandleMiddleLeft:
                    // The right edge stays fixed and the height logic of the top case is mirrored
                    // on X, including the width floor of 1.
                    newRect.X = Math.Max(dragPoint.X - curDHandel, newRectRight - max.Width);
                    newRect.X = Math.Min(newRect.X, newRectRight - min.Width);
                    newRect.Width = newRectRight - newRect.X;
                    if (newRect.Width <= 0)
                        newRect.Width = 1;
                    break;
            }
            return newRect;
        }

        public override bool ContainsPoint(PointF p)
        {
            // Only a point that passes the base test is checked against the filled outline path
            // from AppHelper.GetPath.
            if (!base.ContainsPoint(p)) return false;
            GraphicsPath ptC = AppHelper.GetPath(this);
            return ptC.IsVisible(p);
        }

        /// <summary>
        /// SetPoints and SetBounds raise ChangedPoints without values. For that subhint the new
        /// value is a clone of the array, so later edits to the points cannot alter what was
        /// recorded.
        /// </summary>
        public override void GetNewValue(GoChangedEventArgs e)
        {
            if (e.SubHint == ChangedPoints)
                e.myNewValue = myPoints.Clone();
            else
                base.GetNewValue(e);
        }

        /// <summary>
        /// Gives the copy its own point array, so dragging a corner of one object leaves the other
        /// unchanged.
        /// </summary>
        public override GoObject CreateCopy(GoCopyDictionary env)
        {
            GoTrapezoid tmp = ((GoTrapezoid)(base.CreateCopy(env)));
            if (tmp != null)
                tmp.myPoints = (PointF[])myPoints.Clone();
            return tmp;
        }

        /// <summary>
        /// For ChangedPoints the old value is filled in only after the change, from the NewValue of
        /// the matching event that AppHelper finds; if none is found the old value is left as it
        /// was. Other subhints use the base.
        /// </summary>
        public override void GetOldValue(GoChangedEventArgs e)
        {
            if (e.SubHint == ChangedPoints)
            {
                if (!e.IsBeforeChanging)
                {
                    GoChangedEventArgs cce = AppHelper.FindMatchingChangedEvent(e);
                    if (cce != null)
                        e.myOldValue = cce.NewValue;
                }
            }
            else
            {
                base.GetOldValue(e);
            }
        }

        /// <summary>
        /// There are three custom cases, each used only when highlight points are allowed and
        /// either resizing is real-time or the drag is finishing or being cancelled. Horizontal
        /// left/right handles slide one slanted side along X, vertical top/bottom handles slide one
        /// side along Y, and corner handles move a single point. firstdr serves as the handle's
        /// current position. Every other case goes to the base, including intermediate drag steps
        /// when resizing is not real-time.
        /// </summary>
        public override void DoResizeHandle(GoView view, RectangleF oldr, PointF firstdr, int handle, ResizeMode mode, SizeF mins, SizeF maxs)
        {
            var isHorizontal = Orientation == Orientation.Horizontal;
            if (isHorizontal && (handle == HandleMiddleLeft || handle == HandleMiddleRight) &&
                                   CanAddHighlightPts() &&
                                   (ResizesRealtime || mode == ResizeMode.Finish || mode == ResizeMode.Cancel))
            {
                // at least two points involved
                var isXCondi = FirstPoint.X <= SecondPoint.X;
                // isXCondi2 is true for the left handle and false for the right one. It chooses
                // the clamp direction and which stored points receive the result.
                var isXCondi2 = true;
                PointF pXL, pXR, pXU, pXD;
                // Relabels the points so that pXL and pXD are the moved side's top and bottom
                // ends, and pXR and pXU are their partners on the same rows. For the left handle
                // with the first point left of the second, first/fourth move against second/third.
                switch (handle)
                {
                    case HandleMiddleRight:
                        {
                            if (isXCondi)
                            {
                                pXL = SecondPoint;
                                pXD = ThirdPoint;
                                pXR = FirstPoint;
                                pXU = FourthPoint;
                            }
                            else
                            {
                                pXL = FirstPoint;
                                pXD = FourthPoint;
                                pXR = SecondPoint;
                                pXU = ThirdPoint;
                            }
                            isXCondi2 = false;
                        }
                        break;
                    default:
                        {
                            if (isXCondi)
                            {
                                pXL = FirstPoint;
                                pXD = FourthPoint;
                                pXR = SecondPoint;
                                pXU = ThirdPoint;
                            }
                            else
                            {
                                pXL = SecondPoint;
                                pXD = ThirdPoint;
                                pXR = FirstPoint;
                                pXU = FourthPoint;
                            }
                            isXCondi2 = true;
                        }
                        break;
                }

                // The side keeps its slant deltaX and is centred on the drag X. Example with the
                // default points and the left handle dragged to X 3: deltaX is 0, so first and
                // fourth both move to X 3.
                var deltaX = pXL.X - pXD.X;
                pXL.X = firstdr.X + deltaX / 2;
                pXD.X = firstdr.X - deltaX / 2;

                // The clamps stop either end from crossing its row partner, and the other end
                // shifts by the same amount so the slant is kept. Dragging the same left side to X
                // 9 puts first at 9, past second at 8, so it is pulled back to 8 and fourth
                // follows to 8.
                if (isXCondi2)
                {
                    if (pXL.X > pXR.X)
                    {
                        pXL.X = pXR.X;
                        pXD.X = pXL.X - deltaX;
                    }
                    if (pXD.X > pXU.X)
                    {
                        pXD.X = pXU.X;
                        pXL.X = pXD.X + deltaX;
                    }
                }
                else
                {
                    if (pXL.X <= pXR.X)
                    {
                        pXL.X = pXR.X;
                        pXD.X = pXL.X - deltaX;
                    }
                    if (pXD.X < pXU.X)
                    {
                        pXD.X = pXU.X;
                        pXL.X = pXD.X + deltaX;
                    }
                }

                // The moved points are written back through the setters to the stored points they
                // were taken from, which also keeps each row's shared Y.
                if (isXCondi2)
                {
                    if (isXCondi)
                    {
                        FirstPoint = pXL;
                        FourthPoint = pXD;
                    }
                    else
                    {
                        SecondPoint = pXL;
                        ThirdPoint = pXD;
                    }
                }
                else
                {
                    if (isXCondi)
                    {
                        SecondPoint = pXL;
                        ThirdPoint = pXD;
                    }
                    else
                    {
                        FirstPoint = pXL;
                        FourthPoint = pXD;
                    }
                }
            }
            else if (!isHorizontal && (handle == HandleMiddleTop || handle == HandleMiddleBottom) &&
                     CanAddHighlightPts() &&
                     (ResizesRealtime || mode == ResizeMode.Finish || mode == ResizeMode.Cancel))
            {
                // at least two points involved
                var isYCondi = (FirstPoint.Y <= FourthPoint.Y);
                // In the vertical case the top handle moves the first/second side (the
                // fourth/third side when the first point is below the fourth), and the bottom
                // handle moves the other side. Each end is checked against its partner in the same
                // column; isYCondi2 chooses the clamp direction.
                var isYCondi2 = true;
                PointF pYT, pYB, pYL, pYR;
                switch (handle)
                {
                    case HandleMiddleTop:
                        {
                            if (isYCondi)
                            {
                                pYT = FirstPoint;
                                pYB = SecondPoint;
                                pYL = FourthPoint;
                                pYR = ThirdPoint;
                            }
                            else
                            {
                                pYT = FourthPoint;
                                pYB = ThirdPoint;
                                pYL = FirstPoint;
                                pYR = SecondPoint;
                            }
                            isYCondi2 = true;
                        }
                        break;
                    default:
                        {
                            if (isYCondi)
                            {
                                pYT = FourthPoint;
                                pYB = ThirdPoint;
                                pYL = FirstPoint;
                                pYR = SecondPoint;
                            }
                            else
                            {
                                pYT = FirstPoint;
                                pYB = SecondPoint;
                                pYL = FourthPoint;
                                pYR = ThirdPoint;
                            }
                            isYCondi2 = false;
                        }
                        break;
                }
                // As in the horizontal case, the side keeps its Y slant deltaY, is centred on the
                // drag Y and is clamped so that neither end passes its column partner.
                var deltaY = pYT.Y - pYB.Y;
                pYT.Y = firstdr.Y + deltaY / 2;
                pYB.Y = firstdr.Y - deltaY / 2;

                if (isYCondi2)
                {
                    if (pYT.Y > pYL.Y)
                    {
                        pYT.Y = pYL.Y;
                        pYB.Y = pYT.Y - deltaY;
                    }
                    if (pYB.Y > pYR.Y)
                    {
                        pYB.Y = pYR.Y;
                        pYT.Y = pYB.Y + deltaY;
                    }
                }
                else
                {
                    if (pYT.Y < pYL.Y)
                    {
                        pYT.Y = pYL.Y;
                        pYB.Y = pYT.Y - deltaY;
                    }
                    if (pYB.Y < pYR.Y)
                    {
                        pYB.Y = pYR.Y;
                        pYT.Y = pYB.Y + deltaY;
                    }
                }
                // The results go back through the setters to the stored points they came from.
                if (isYCondi2)
                {
                    if (isYCondi)
                    {
                        FirstPoint = pYT;
                        SecondPoint = pYB;
                    }
                    else
                    {
                        FourthPoint = pYT;
                        ThirdPoint = pYB;
                    }
                }
                else
                {
                    if (isYCondi)
                    {
                        FourthPoint = pYT;
                        ThirdPoint = pYB;
                    }
                    else
                    {
                        FirstPoint = pYT;
                        SecondPoint = pYB;
                    }
                }
            }
            else if (handle >= HandleFirstPoint && handle <= HandleFourthPoint &&
                     CanAddHighlightPts() &&
                     (ResizesRealtime || mode == ResizeMode.Finish || mode == ResizeMode.Cancel))
            {
                // Corner drags are clamped only along the orientation axis. Horizontal keeps first
                // X ≤ second X and fourth X ≤ third X; vertical keeps first Y ≤ fourth Y and
                // second Y ≤ third Y. The setter then moves the partner onto the shared row or
                // column.
                switch (handle)
                {
                    case HandleFirstPoint:
                        {
                            // Horizontal example with the default points: dragging the first point
                            // to (9,2) clamps X to 8, and the setter then moves the second point
                            // to (8,2).
                            var t = firstdr;
                            if (isHorizontal)
                            {
                                if (t.X > SecondPoint.X)
                                    t.X = SecondPoint.X;
                            }
                            else
                            {
                                if (t.Y > FourthPoint.Y)
                                    t.Y = FourthPoint.Y;
                            }

                            FirstPoint = t;
                        }
                        return;
                    case HandleSecondPoint:
                        {
                            var t = firstdr;
                            if (isHorizontal)
                            {
                                if (t.X < FirstPoint.X)
                                    t.X = FirstPoint.X;
                            }
                            else
                            {
                                if (t.Y > ThirdPoint.Y)
                                    t.Y = ThirdPoint.Y;
                            }
                            SecondPoint = t;
                        }
                        return;
                    case HandleThirdPoint:
                        {
                            var t = firstdr;

                            if (isHorizontal)
                            {
                                if (t.X < FourthPoint.X)
                                    t.X = FourthPoint.X;
                            }
                            else
                            {
                                if (t.Y < SecondPoint.Y)
                                    t.Y = SecondPoint.Y;
                            }
                            ThirdPoint = t;
                        }
                        return;
                    case HandleFourthPoint:
                        {
                            var t = firstdr;
                            if (isHorizontal)
                            {
                                if (t.X > ThirdPoint.X)
                                    t.X = ThirdPoint.X;
                            }
                            else
                            {
                                if (t.Y < FirstPoint.Y)
                                    t.Y = FirstPoint.Y;
                            }
                            FourthPoint = t;
                        }
                        return;
                }
            }
            else
            {
                // Not a custom case, so the base handles the drag.
                base.DoResizeHandle(view, oldr, firstdr, handle, mode, mins, maxs);
            }
        }

        /// <summary>
        /// AppHelper first adjusts each corner for half the pen width. The four sides 0-1, 1-2, 2-3
        /// and 3-0 are then searched, and the candidate with the smallest squared distance to p
        /// wins. Squared distances rank candidates the same way true distances do, without a square
        /// root.
        /// </summary>
        public override bool FindNearestPoint(PointF p, PointF lp, out PointF result)
        {
            RectangleF r = Bounds;
            float w = InternalPenWidth / 2;
            var tmpUL = AppHelper.ComputeThickCorner(w, myPoints[0], r);
            var tmpU = AppHelper.ComputeThickCorner(w, myPoints[1], r);
            var tmpUR = AppHelper.ComputeThickCorner(w, myPoints[2], r);
            var tmpR = AppHelper.ComputeThickCorner(w, myPoints[3], r);

            float x = p.X, y = p.Y;
            // 1e21f means nothing was found. If no side yields a point the method returns false,
            // and result stays the default (0,0).
            float mindist = 1e21f;
            var best = new PointF();
            PointF newpoint;
            if (AppHelper.ComputeClosestPoint(tmpUL, tmpU, p, lp, out newpoint))
            {
                float newdist = (newpoint.X - x) * (newpoint.X - x) + (newpoint.Y - y) * (newpoint.Y - y);
                if (newdist < mindist)
                {
                    mindist = newdist;
                    best = newpoint;
                }
            }
            if (AppHelper.ComputeClosestPoint(tmpU, tmpUR, p, lp, out newpoint))
            {
                float newdist = (newpoint.X - x) * (newpoint.X - x) + (newpoint.Y - y) * (newpoint.Y - y);
                if (newdist < mindist)
                {
                    mindist = newdist;
                    best = newpoint;
                }
            }
            if (AppHelper.ComputeClosestPoint(tmpUR, tmpR, p, lp, out newpoint))
            {
                float newdist = (newpoint.X - x) * (newpoint.X - x) + (newpoint.Y - y) * (newpoint.Y - y);
                if (newdist < mindist)
                {
                    mindist = newdist;
                    best = newpoint;
                }
            }
            // The last side closes the outline from the fourth corner back to the first.
            if (AppHelper.ComputeClosestPoint(tmpR, tmpUL, p, lp, out newpoint))
            {
                float newdist = (newpoint.X - x) * (newpoint.X - x) + (newpoint.Y - y) * (newpoint.Y - y);
                if (newdist < mindist)
                {
                    mindist = newdist;
                    best = newpoint;
                }
            }
            result = best;
            return mindist < 1e21f;
        }

        public override GraphicsPath CreatePath()
        {
            // The lines join the points in array order and the figure is closed back to the first
            // point.
            var ptC = new GraphicsPath(FillMode.Winding);
            ptC.AddLines(myPoints);
            ptC.CloseAllFigures();
            return ptC;
        }

        /// <summary>
        /// base.SetBounds runs first, so Bounds already holds the new rectangle and oldr holds the
        /// previous one. If the size is unchanged the change is a move, and every point shifts by
        /// the offset. Otherwise each point is scaled from the old origin into the new rectangle.
        /// Updates are suspended while the four setters run, and a single ChangedPoints event for
        /// the whole change is raised unless updates were already suspended.
        /// </summary>
        protected override void SetBounds(RectangleF oldr)
        {
            base.SetBounds(oldr);
            var newSize = Size;
            var oldSize = oldr.Size;
            if (oldSize.Width == newSize.Width && oldSize.Height == newSize.Height)
            {
                var changedr = Bounds;
                // Example: moving from (0,0) to (5,5) with no size change shifts the default
                // second point (8,0) to (13,5).
                var changedx = changedr.X - oldr.X;
                var changedy = changedr.Y - oldr.Y;
                if (changedx != 0f || changedy != 0f)
                {
                    StartRecordingUpdates(ChangedPoints);
                    var suspendsUpdates = SuspendsUpdates;
                    SuspendsUpdates = true;  // don't cause recursive calls
                    var newA = FirstPoint;
                    newA.X += changedx;
                    newA.Y += changedy;
                    var newB = SecondPoint;
                    newB.X += changedx;
                    newB.Y += changedy;
                    var newC = ThirdPoint;
                    newC.X += changedx;
                    newC.Y += changedy;
                    var newD = FourthPoint;
                    newD.X += changedx;
                    newD.Y += changedy;
                    FirstPoint = newA;
                    SecondPoint = newB;
                    ThirdPoint = newC;
                    FourthPoint = newD;
                    // The points were just fitted to the stored bounds, so the bounds are marked
                    // valid rather than recomputed.
                    InvalidBounds = false;
                    SuspendsUpdates = suspendsUpdates;
                    // and send out one event that describes the total change in resize 
                    if (!suspendsUpdates)
                        RaiseChanged(ChangedPoints, 0, null, oldr, 0, null, changedr);
                }
            }
            else
            {
                // Despite its name, oldBounds holds the new bounds read after base.SetBounds.
                var oldBounds = Bounds;
                // A zero old width or height keeps that scale at 1 and avoids division by zero.
                // Example: oldr (0,0,10,10) resized to (5,5,20,10) gives scales 2 and 1, so the
                // third point (10,10) becomes (25,15).
                float prop1 = 1f;
                if (oldr.Width != 0)
                    prop1 = oldBounds.Width / oldr.Width;
                float prop2 = 1f;
                if (oldr.Height != 0)
                    prop2 = oldBounds.Height / oldr.Height;
                StartRecordingUpdates(ChangedPoints);
                var suspendsUpdates = SuspendsUpdates;
                SuspendsUpdates = true;  // don't cause recursive calls
                var newA = FirstPoint;
                newA.X = oldBounds.X + (newA.X - oldr.X) * prop1;
                newA.Y = oldBounds.Y + (newA.Y - oldr.Y) * prop2;
                var newB = SecondPoint;
                newB.X = oldBounds.X + (newB.X - oldr.X) * prop1;
                newB.Y = oldBounds.Y + (newB.Y - oldr.Y) * prop2;
                var newC = ThirdPoint;
                newC.X = oldBounds.X + (newC.X - oldr.X) * prop1;
                newC.Y = oldBounds.Y + (newC.Y - oldr.Y) * prop2;
                var newD = FourthPoint;
                newD.X = oldBounds.X + (newD.X - oldr.X) * prop1;
                newD.Y = oldBounds.Y + (newD.Y - oldr.Y) * prop2;
                FirstPoint = newA;
                SecondPoint = newB;
                ThirdPoint = newC;
                FourthPoint = newD;
                InvalidBounds = false;
                SuspendsUpdates = suspendsUpdates;
                // and send out one event that describes the total change in resize 
                if (!suspendsUpdates)
                    RaiseChanged(ChangedPoints, 0, null, oldr, 0, null, oldBounds);
            }
        }

        public override void Paint(Graphics g, GoView view)
        {
            SizeF shadowoffset = GetShadowOffset(view);
            if (Shadowed)
            {
                // The shadow is drawn by shifting the shared point array in place by the shadow
                // offset and then shifting it back. The final draw and every other reader of the
                // points therefore see the unshifted positions. A filled shape gets the shadow
                // brush and an outline-only shape gets the shadow pen.
                int length = myPoints.Length;
                for (int i = 0; i < length; i++)
                {
                    myPoints[i].X += shadowoffset.Width;
                    myPoints[i].Y += shadowoffset.Height;
                }
                if (Brush != null)
                {
                    var b = GetShadowBrush(view);
                    AppHelper.FillPolygon(g, view, null, b, myPoints);
                }
                else if (Pen != null)
                {
                    var p = GetShadowPen(view, InternalPenWidth);
                    AppHelper.FillPolygon(g, view, p, null, myPoints);
                }
                for (int i = 0; i < length; i++)
                {
                    myPoints[i].X -= shadowoffset.Width;
                    myPoints[i].Y -= shadowoffset.Height;
                }
            }
            // The shape itself is painted last, over its shadow.
            AppHelper.FillPolygon(g, view, Pen, Brush, myPoints);
        }

        /// <summary>
        /// Replaces all four points at once; a null array or any other count throws
        /// ArgumentException. The values are copied into the existing array, so the caller's array
        /// is not kept. Unlike the point setters, no pair alignment is applied.
        /// </summary>
        public void SetPoints(PointF[] value)
        {
            if (value == null || value.Length != 4)
                throw new ArgumentException("梯形总是四点");
            // PointF equality compares X and Y, so an identical set does nothing and raises no
            // event.
            if (value[0] != myPoints[0] || value[1] != myPoints[1]
                    || value[2] != myPoints[2] || value[3] != myPoints[3])
            {
                StartRecordingUpdates(ChangedPoints);
                // The old area is invalidated before the copy, and the bounds are marked for
                // recomputation after it.
                AppHelper.Invalidate(this);    // invalidate old area
                Array.Copy(value, 0, myPoints, 0, 4);
                InvalidBounds = true;
                // The event carries no old or new values of its own.
                RaiseChanged(ChangedPoints, 0, null, NullRect, 0, null, NullRect);
            }
        }

        /// <summary>
        /// Gets or sets the position of the first point.
        /// </summary>
        /// <value>梯形的第一点.</value>
        [TypeConverter(typeof(PointFConverter))]
        [Description("梯形的第一点.")]
        [Category("边界")]
        public PointF FirstPoint
        {
            get { return myPoints[0]; }
            set
            {
                var oldP = myPoints[0];
                // Changing the first point pulls its partner along. In horizontal orientation the
                // second point takes the same Y and its X is pushed right if needed; in vertical
                // orientation the fourth point takes the same X and its Y is raised to at least
                // this Y. The partner's setter then tries to realign this point, finds it already
                // matching, and the recursion stops at this equality check.
                if (oldP != value)
                {
                    myPoints[0] = value;
                    var newP = new PointF();
                    if (Orientation == Orientation.Horizontal)
                    {
                        newP = SecondPoint;
                        if (myPoints[0].X > SecondPoint.X)
                            newP.X = myPoints[0].X;
                        newP.Y = myPoints[0].Y;
                        SecondPoint = newP;
                    }
                    else
                    {
                        newP = FourthPoint;
                        if (myPoints[0].Y > FourthPoint.Y)
                            newP.Y = myPoints[0].Y;
                        newP.X = myPoints[0].X;
                        FourthPoint = newP;
                    }
                    InvalidBounds = true;
                    AppHelper.Invalidate(this);
                    // The event records the old and new point under ChangedFirstPoint for undo;
                    // the partner's setter raises a separate event.
                    RaiseChanged(ChangedFirstPoint, 0, null, AppHelper.CopyPoint(oldP), 0, null, AppHelper.CopyPoint(value));
                }
            }
        }

        /// <summary>
        /// Gets or sets the position of the second point.
        /// </summary>
        /// <value>梯形的第二点.</value>
        [TypeConverter(typeof(PointFConverter))]
        [Description("梯形的第二点.")]
        [Category("边界")]
        public PointF SecondPoint
        {
            get { return myPoints[1]; }
            set
            {
                var oldP = myPoints[1];
                // Mirrors FirstPoint. Horizontal pairs this point with the first point, sharing Y
                // and pulling the first X left when this point moves past it. Vertical pairs it
                // with the third point, sharing X and raising the third Y to at least this Y.
                if (oldP != value)
                {
                    myPoints[1] = value;
                    var newP = new PointF();
                    if (Orientation == Orientation.Horizontal)
                    {
                        newP = FirstPoint;
                        if (myPoints[1].X < FirstPoint.X)
                            newP.X = myPoints[1].X;
                        newP.Y = myPoints[1].Y;
                        FirstPoint = newP;
                    }
                    else
                    {
                        newP = ThirdPoint;
                        if (myPoints[1].Y > ThirdPoint.Y)
                            newP.Y = myPoints[1].Y;
                        newP.X = myPoints[1].X;
                        ThirdPoint = newP;
                    }
                    InvalidBounds = true;
                    AppHelper.Invalidate(this);
                    RaiseChanged(ChangedSecondPoint, 0, null, AppHelper.CopyPoint(oldP), 0, null, AppHelper.CopyPoint(value));
                }
            }
        }

        /// <summary>
        /// Gets or sets the position of the third point.
        /// </summary>
        /// <value>梯形的第三点.</value>
        [TypeConverter(typeof(PointFConverter))]
        [Description("梯形的第三点.")]
        [Category("边界")]
        public PointF ThirdPoint
        {
            get { return myPoints[2]; }
            set
            {
                var oldP = myPoints[2];
                // Horizontal pairs this point with the fourth point, sharing Y and pulling the
                // fourth X back to at most this X. Vertical pairs it with the second point,
                // sharing X and lowering the second Y to at most this Y.
                if (oldP != value)
                {
                    myPoints[2] = value;
                    var newP = new PointF();
                    if (Orientation == Orientation.Horizontal)
                    {
                        newP = FourthPoint;
                        if (myPoints[2].X < FourthPoint.X)
                            newP.X = myPoints[2].X;
                        newP.Y = myPoints[2].Y;
                        FourthPoint = newP;
                    }
                    else
                    {
                        newP = SecondPoint;
                        if (myPoints[2].Y < SecondPoint.Y)
                            newP.Y = myPoints[2].Y;
                        newP.X = myPoints[2].X;
                        SecondPoint = newP;
                    }
                    InvalidBounds = true;
                    AppHelper.Invalidate(this);
                    RaiseChanged(ChangedThirdPoint, 0, null, AppHelper.CopyPoint(oldP), 0, null, AppHelper.CopyPoint(value));
                }
            }
        }

        /// <summary>
        /// Gets or sets the position of the fourth point.
        /// </summary>
        /// <value>梯形的第四点.</value>
        [TypeConverter(typeof(PointFConverter))]
        [Description("梯形的第四点.")]
        [Category("边界")]
        public PointF FourthPoint
        {
            get { return myPoints[3]; }
            set
            {
                var oldP = myPoints[3];
                // Horizontal pairs this point with the third point, sharing Y and pushing the
                // third X to at least this X. Vertical pairs it with the first point, sharing X
                // and lowering the first Y to at most this Y.
                if (oldP != value)
                {
                    myPoints[3] = value;
                    var newP = new PointF();
                    if (Orientation == Orientation.Horizontal)
                    {
                        newP = ThirdPoint;
                        if (myPoints[3].X > ThirdPoint.X)
                            newP.X = myPoints[3].X;
                        newP.Y = myPoints[3].Y;
                        ThirdPoint = newP;
                    }
                    else
                    {
                        newP = FirstPoint;
                        if (myPoints[3].Y < FirstPoint.Y)
                            newP.Y = myPoints[3].Y;
                        newP.X = myPoints[3].X;
                        FirstPoint = newP;
                    }
                    InvalidBounds = true;
                    AppHelper.Invalidate(this);
                    RaiseChanged(ChangedFourthPoint, 0, null, AppHelper.CopyPoint(oldP), 0, null, AppHelper.CopyPoint(value));
                }
            }
        }

        /// <summary>
        /// Gets or sets the orientation.
        /// </summary>
        /// <value>The orientation of the trapezoid.</value>
        [Description("是否对顶点的高亮点垂直或水平")]
        [DefaultValue(0)]
        [Category("外观")]
        public Orientation Orientation
        {
            get { return myOrientation; }
            set
            {
                var oldValue = myOrientation;
                // Switching orientation drops the trapezoid shape and resets the points to the
                // corners of the current bounds, so the new alignment rules start from a
                // rectangle. Example: bounds (0,0,10,10) give (0,0), (10,0), (10,10), (0,10).
                if (oldValue != value)
                {
                    // Set before the points move, so the setters already apply the new pairing
                    // rules.
                    myOrientation = value;
                    // Bounds is read once, before any point moves, because each setter marks the
                    // bounds invalid.
                    var p16 = Bounds;
                    FirstPoint = new PointF(p16.X, p16.Y);
                    SecondPoint = new PointF(p16.X + p16.Width, p16.Y);
                    ThirdPoint = new PointF(p16.X + p16.Width, p16.Y + p16.Height);
                    FourthPoint = new PointF(p16.X, p16.Y + p16.Height);
                    RaiseChanged(ChangedOrientation, 0, oldValue, NullRect, 0, value, NullRect);
                    AppHelper.Invalidate(this);
                }
            }
        }
    }
}
