/*
 * Draws a straight line between two points with an arrowhead at the second point, and can draw a
 * shadow copy under it. Both Draw overloads go through DrawLine. DrawLine draws the shadow first,
 * shifted by ShadowOffset, and then the line on top. Each pass uses a pen from CreatePen, whose
 * custom end cap forms the arrowhead. Move shifts every entry in Points, Resize drags one end, and
 * ArrowPointDirection reads which way the arrow points from the endpoints' difference.
 */
using DrataFen.Drawings;
using DrataFen.Enums;
using DrataFen.Extensions;
using DrataFen.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace DrataFen.Drawings
{
    public class LineDrawingShape : BaseDrawingShape
    {
        public override ShapeType ShapeType { get; } = ShapeType.DrawingLine;
        /// <summary>
        /// Starts as two points at the origin. Index 0 is the line's start and index 1 its end,
        /// where the cap is drawn; drawing reads only these two indices.
        /// </summary>
        public ObservableCollection<Point> Points { get; private set; } = new ObservableCollection<Point>() { new Point(), new Point() };

        public LineDrawingShape()
        {
            Points.CollectionChanged += Points_CollectionChanged;
        }

        private void Points_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        public ArrowPointDirection ArrowPointDirection
        {
            get
            {
                // The largest of the four signed offsets wins. From (10,10) to (50,20) the offsets
                // are -40, 40, -10 and 10, so the result is Right. The sort is stable, so ties go
                // to the earlier entry in the order Left, Right, Top, Bottom, and two equal points
                // give Left.
                int leftOffset = Points[0].X - Points[1].X;
                int rightOffset = Points[1].X - Points[0].X;
                int topOffset = Points[0].Y - Points[1].Y;
                int bottomOffset = Points[1].Y - Points[0].Y;

                return new List<Tuple<ArrowPointDirection, int>>()
                {
                    Tuple.Create(ArrowPointDirection.Left, leftOffset),
                    Tuple.Create(ArrowPointDirection.Right, rightOffset),
                    Tuple.Create(ArrowPointDirection.Top, topOffset),
                    Tuple.Create(ArrowPointDirection.Bottom, bottomOffset)
                }
                .OrderByDescending(t => t.Item2).First().Item1;
            }
        }

        public override void Draw(Graphics g, float scalingFactor)
        {
            DrawLine(g, scalingFactor);
        }

        public override void Draw(Graphics g, float scalingFactor, float alternativeScalingFactor = 1, bool fromEditorWindow = false)
        {
            DrawLine(g, scalingFactor);
        }

        protected void DrawLine(Graphics g, float scalingFactor = 1)
        {
            // A border size of zero or less still draws a one-unit line.
            int borderSize = Math.Max(BorderSize, 1);

            if (Shadow)
            {
                // The shadow uses a shifted copy of the points, so Points itself is left
                // unchanged. It is drawn first so the line paints over it.
                Point[] shadowPoints = new Point[Points.Count];

                for (int i = 0; i < shadowPoints.Length; i++)
                {
                    shadowPoints[i] = Points[i].Add(ShadowOffset);
                }
                DrawLine(g, ShadowColor, borderSize, new ObservableCollection<Point>(shadowPoints), scalingFactor);
            }

            DrawLine(g, BorderColor, borderSize, Points, scalingFactor);
        }

        protected void DrawLine(Graphics g, Color borderColor, int borderSize, ObservableCollection<Point> points, float scalingFactor = 1)
        {
            float lineWidth = Convert.ToSingle(borderSize);

            if (borderSize > 0 && borderColor.A > 0)
            {
                g.SmoothingMode = SmoothingMode.HighQuality;

                if (borderSize % 2 == 0)
                {
                    g.PixelOffsetMode = PixelOffsetMode.Half;
                }

                using (Pen borderPen = CreatePen(borderColor, lineWidth))
                {
                    // Each coordinate is scaled, then truncated by the int cast. With a factor of
                    // 1.5, (15, 7) becomes (22, 10).
                    Point end = points[1];
                    Point start = points[0];
                    end.X = (int)(end.X * scalingFactor);
                    end.Y = (int)(end.Y * scalingFactor);
                    start.X = (int)(start.X * scalingFactor);
                    start.Y = (int)(start.Y * scalingFactor);
                    g.DrawLine(borderPen, start, end);
                }

                // These settings are reset to None and Default, not to whatever the Graphics had
                // before the call.
                g.SmoothingMode = SmoothingMode.None;
                g.PixelOffsetMode = PixelOffsetMode.Default;
            }
        }

        protected virtual Pen CreatePen(Color borderColor, float borderSize)
        {
            using (GraphicsPath lineCapPath = new GraphicsPath())
            {
                // The cap's tip is at (0,0). Its curved back edge passes through (0,-5), fillInset
                // short of the barb ends at y = -6, and the same inset gives BaseInset 6 - 1 = 5.
                int barbWidth = 2, barbHeight = 6, fillInset = 1;

                lineCapPath.AddLine(new Point(0, 0), new Point(-barbWidth, -barbHeight));
                lineCapPath.AddCurve(new Point[] { new Point(-barbWidth, -barbHeight), new Point(0, -barbHeight + fillInset), new Point(barbWidth, -barbHeight) });
                lineCapPath.CloseFigure();

                // The pen keeps its own copy of the cap, so this one is disposed here.
                using (CustomLineCap arrowPointLineCap = new CustomLineCap(lineCapPath, null)
                {
                    BaseInset = barbHeight - fillInset
                })
                {
                    // The caller owns the returned pen and must dispose it, as DrawLine does with
                    // using.
                    return new Pen(borderColor, borderSize)
                    {
                        CustomEndCap = arrowPointLineCap,
                        LineJoin = LineJoin.Round
                    };
                }
            }
        }

        /// <summary>
        /// Every point moves by the same (x, y), so the line keeps its length and angle.
        /// </summary>
        public override void Move(int x, int y)
        {
            base.Move(x, y);

            for (int i = 0; i < Points.Count; i++)
            {
                Points[i] = Points[i].Add(x, y);
            }
        }

        /// <summary>
        /// Only one end moves by (x, y): the last point when dragging from the bottom-right,
        /// otherwise the first, while the other end stays put.
        /// </summary>
        public override void Resize(int x, int y, bool fromBottomRight)
        {
            if (fromBottomRight)
            {
                Points[Points.Count - 1] = Points[Points.Count - 1].Add(x, y);
            }
            else
            {
                Points[0] = Points[0].Add(x, y);
            }
        }

        public override void OnDraw(Graphics g)
        {
        }
    }
}
