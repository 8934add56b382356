/*
 * A WPF user control that shows one line-style drawing shape over a canvas, lets the user move it
 * or drag either end, and can draw it into a System.Drawing image. The shape is rendered into the
 * bitmap Shown at scalingFactor times its size with a 5-unit margin, then scaled back down into
 * the img element; Update(point) repositions the control, places the action toolbar and repaints.
 * The body and the resizeTL and resizeBR handles share isDrag, dragMode, last and the error
 * carries: a left press calls DragStart, MouseMV applies deltas while dragging, and release calls
 * DragStop. When no drag is running, MouseMV hit-tests Shown's pixels and sets the Hand cursor
 * that a press on the body needs before a move can start.
 */
using DrataFen.Capture;
using DrataFen.Drawings;
using DrataFen.Extensions;
using DrataFen.Windows.Drawing;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Point = System.Windows.Point;

namespace DrataFen.Windows.Controls
{
    public partial class ArrowShape : UserControl, IDisposable
    {
        private ArrowLine existingLine;
        /// <summary>
        /// Set once ArrowActions has been added to drawingCanvas, so PlaceActions adds it only on
        /// its first call and afterwards just repositions it.
        /// </summary>
        public bool ArrowActionsPlaced = false;
        public Point startPosition;
        public bool IsMoveArrow { get; set; }
        /// <summary>
        /// Fractional parts of the pointer deltas not yet applied as whole units; MouseMV carries
        /// them between moves and resets them on the first move of each drag.
        /// </summary>
        private double errX = 0;
        private double errY = 0;
        /// <summary>
        /// Result from the previous move of comparing each endpoint's X distance to the rectangle
        /// width; MouseMV compares it with the new result to flip the handle alignments, and
        /// DragStop resets both flags to false.
        /// </summary>
        public bool lastStartIsLeft = false;
        public bool lastStartIsTop = false;
        /// <summary>
        /// Cleared on the first move of a drag and set after each applied move.
        /// </summary>
        public bool lockv = false;
        public bool subX;
        public bool subY;
        private System.Drawing.Point point;
        /// <summary>
        /// Optional; when set, MouseMV refuses moves that would carry the control further past this
        /// canvas's edges.
        /// </summary>
        public Canvas EditorWindowCanvas { get; set; }
        public enum DragMode
        {
            Move, ResizeTL, ResizeBL, ResizeTR, ResizeBR
        }

        /// <summary>
        /// The mode a press on resizeBR resolves to on the first move of a drag; any other resize
        /// mode becomes its horizontal and vertical mirror, which is ResizeTL.
        /// </summary>
        private DragMode brAct = DragMode.ResizeBR;

        /// <summary>
        /// Static per-type rectangles; only StepDrawingShape has an entry.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0090:Use 'new(...)'", Justification = "<Pending>")]
        private static Dictionary<Type, Rectangle> offsets = new Dictionary<Type, Rectangle>
        {
            { typeof(StepDrawingShape), new Rectangle(0, 0, 5, 5) }
        };
        /// <summary>
        /// Control position in canvas units; MouseMV keeps the shape's bounding box at the local
        /// origin and moves this position instead. Update(point) is how it changes from outside.
        /// </summary>
        public System.Drawing.Point Point
        {
            get
            {
                return point;
            }
            protected set
            {
                point = value;
            }
        }

        public bool Resizable { get; private set; }

        public Drawings.BaseShape Shape;
        public System.Drawing.Image Full;
        public System.Drawing.Bitmap Shown;
        /// <summary>
        /// Offset added in Apply when drawing into a target image; GetShapeRect adds its size to
        /// the shape size.
        /// </summary>
        public System.Drawing.Rectangle imageOffset;

        private System.Windows.Media.ScaleTransform ParentScale;
        /// <summary>
        /// When true no ArrowActions toolbar is created and the resize handles are collapsed, so
        /// every toolbar access is guarded by this flag.
        /// </summary>
        public bool hideTools = false;

        private DragMode dragMode;

        public bool differentScalingFactors { get; set; }
        public bool TwoPoint { get; private set; }

        public bool ToolBarHiddenManually { get; set; }
        public ArrowActions ArrowActions { get; set; }

        #region events

        public bool firstAdd = true;
        /// <summary>
        /// Hit-test radius in Shown pixels used by hitdetect.
        /// </summary>
        private int hitscanr = 20;

        /// <summary>
        /// Scale between control units and Shown pixels; it is 1 when the control comes from the
        /// editor window.
        /// </summary>
        private double scalingFactor1;
        public double scalingFactor { get=>scalingFactor1; 
            set {scalingFactor1 = value; } }

        public uint BigX { get; set; }
        public bool fromEditorWindow { get; set; }
        /// <summary>
        /// Holds the passed scaling factor when fromEditorWindow is set; MouseMV then divides drag
        /// deltas by it instead of by scalingFactor.
        /// </summary>
        public double alternativeScalingFactor { get; set; }

        public ArrowShape(System.Drawing.Image image, System.Drawing.Point point, BaseShape shape,
            bool resizable = true, System.Windows.Media.ScaleTransform parentScale = null, bool twoPoint = false, uint bigX = 96,
            bool differentScalingFactors = false, double scalingFactor = 1, bool fromEditorWindow = false, bool hideTools = false)
        {
            InitializeComponent();
            this.hideTools = hideTools;
            this.Shape = shape;
            // Shape.scalingFactor gets the passed value before the editor-window case below resets
            // the local one to 1, so the shape keeps it while the control's own factor becomes 1.
            this.Shape.scalingFactor = scalingFactor;
            this.fromEditorWindow = fromEditorWindow;
            // Z-index 4000 keeps the control above siblings on the same panel with lower indices.
            System.Windows.Controls.Panel.SetZIndex(this, 4000);
            if (fromEditorWindow) { 
                alternativeScalingFactor = scalingFactor;
                scalingFactor = 1;
            }
            this.differentScalingFactors = differentScalingFactors;
            this.Full = image;
            this.ParentScale = parentScale;
            Resizable = resizable;
            this.scalingFactor = scalingFactor;
            // The same LMBUp and MouseMV handlers serve the body and both handles, so a drag
            // started on a handle is moved and ended by shared code.
            this.MouseLeftButtonDown += MainLMBDown;
            this.MouseLeftButtonUp += LMBUp;
            this.MouseMove += MouseMV;

            resizeTL.MouseLeftButtonDown += TL_LMBDown;
            resizeTL.MouseLeftButtonUp += LMBUp;
            resizeTL.MouseMove += MouseMV;

            resizeBR.MouseLeftButtonDown += BR_LMBDown;
            resizeBR.MouseLeftButtonUp += LMBUp;
            resizeBR.MouseMove += MouseMV;

            // ArrowActions is created only when tools are shown and stays null otherwise.
            if (!hideTools)
            {
                this.ArrowActions = new ArrowActions(shape, ToolBarHiddenManually);
                this.ArrowActions.deleted += ArrowActions_deleted;
                this.ArrowActions.updated += ArrowActions_updated;
                this.ArrowActions.addTextboxBelow += ArrowActions_addTextboxBelow;
            }
            TwoPoint = twoPoint;
            // Shape must be a LineDrawingShape, since it is cast here and on every drag move.
            var newStartPos = ((LineDrawingShape)Shape).StartPosition;
            newStartPos = point;

            var newEndtPos = ((LineDrawingShape)Shape).EndPosition;
            newEndtPos = new System.Drawing.Point() { X = point.X + 100, Y = point.Y + 100 };
            // Handles are shown exactly when the toolbar exists.
            if(hideTools == true)
            {
                ShowHideResizeTools(false);
            }else
            {
                ShowHideResizeTools(true);
            }
            // Places the control at point, adds and positions the toolbar, and paints the first
            // image.
            Update(point);

        }
        public void ArrowActions_addTextboxBelow(object sender, EventArgs e)
        {
            AddTextboxBelow?.Invoke(this, null);
        }
        /// <summary>
        /// Frees Shown if the control is collected without Dispose being called.
        /// </summary>
        ~ArrowShape()
        {
            Dispose();
        }
        public void PlaceActions()
        {
            if (!hideTools)
            {
                if (!ArrowActionsPlaced)
                {
                    drawingCanvas.Children.Add(ArrowActions);
                    ArrowActionsPlaced = true;
                }

                var actionsPoint = resizeTL.TranslatePoint(new Point(0, 0), this);
                // The toolbar sits 39 units left of and 12 units below resizeTL's top-left corner;
                // this runs on each Update(point), so it follows the handle.
                ArrowActions.RenderTransform = new System.Windows.Media.TranslateTransform(actionsPoint.X - 39, actionsPoint.Y + 12);
            }
        }

        #endregion

        #region deletion / updation
        public event EventHandler Deleted;
        public void ArrowActions_deleted(object sender, EventArgs e)
        {
            Deleted?.Invoke(this, null);
        }

        /// <summary>
        /// Repaints at the current position after the toolbar reports a change to the shape.
        /// </summary>
        public void ArrowActions_updated(object sender, EventArgs e)
        {
            Update(point);
        }
        #endregion

        #region repaint

        public void Update(System.Drawing.Point point)
        {
            Point = point;
            Canvas.SetLeft(this, point.X);
            Canvas.SetTop(this, point.Y);

            PlaceActions();

            Update();
        }

        /// <summary>
        /// Disposes the previous Shown before replacing it. The bitmap is the shape's rectangle
        /// plus a 5-unit margin on each side, in scaled pixels: a 90 x 40 shape at scalingFactor
        /// 1.5 gives 100 x 50, so Shown is 150 x 75 and the drawing is offset by (int)(5 * 1.5) = 7
        /// pixels.
        /// </summary>
        public void Redraw(bool textChanged = false, bool alsoForTextArrow = false) {
            Shown?.Dispose();
            int width = Shape.Rectangle.Width + 10, height = Shape.Rectangle.Height + 10;
            Shown = new Bitmap((int)(width * scalingFactor), (int)(height * scalingFactor));
            using (var g = System.Drawing.Graphics.FromImage(Shown))
            {
                g.TranslateTransform((int)(5 * scalingFactor), (int)(5 * scalingFactor));
                Draw(g);
            }
        }
        /// <summary>
        /// Draws at the control's scaling factor, which is 1 for editor-window controls.
        /// </summary>
        public void Draw(System.Drawing.Graphics g)
        {
            ((BaseDrawingShape)Shape).Draw(g, (float)scalingFactor);
        }

        /// <summary>
        /// Scales Shown back to control units with bicubic filtering: the 150 x 75 bitmap above
        /// becomes 100 x 50, so the img element gets the control's unscaled size.
        /// </summary>
        public void Update()
        {
            Redraw();
            System.Drawing.Bitmap copy = new System.Drawing.Bitmap((int)(Shown.Width / scalingFactor), (int)(Shown.Height / scalingFactor));
            using (var g = System.Drawing.Graphics.FromImage(copy))
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(Shown, 0, 0, (int)(Shown.Width / scalingFactor), (int)(Shown.Height / scalingFactor));
            }
            img.Source = CapUtil.ToImageSource(copy);
            copy.Dispose();
        }
        #endregion

        /// <summary>
        /// Always raises ShapeClicked first. A double click is marked handled so it stops bubbling;
        /// a move drag starts only when the cursor is Hand, which MouseMV sets when hitdetect finds
        /// drawn pixels under the pointer, so presses on transparent parts start nothing.
        /// </summary>
        private void MainLMBDown(object s, MouseButtonEventArgs e)
        {
            this.ShapeClicked?.Invoke(this, e);
            if(e.ClickCount >= 2)
            {
                e.Handled = true;
            }
            if (this.Cursor == Cursors.Hand)
            {
                DragStart(s, e, DragMode.Move, true);
            }
            
        }
        /// <summary>
        /// A press on the top-left handle starts a ResizeTL drag even without the Hand cursor, as
        /// long as the handle is under the mouse.
        /// </summary>
        private void TL_LMBDown(object s, MouseButtonEventArgs e)
        {
            this.ShapeClicked?.Invoke(this, e);
            if (this.Cursor == Cursors.Hand || resizeTL.IsMouseOver)
            {
                DragStart(s, e, DragMode.ResizeTL, true);
            }
            
        }
        private void BR_LMBDown(object s, MouseButtonEventArgs e)
        {
            this.ShapeClicked?.Invoke(this, e);
            if (this.Cursor == Cursors.Hand|| resizeBR.IsMouseOver)
            {
                DragStart(s, e, DragMode.ResizeBR, true);
            }
            
        }
        
        #region Dragging

        /// <summary>
        /// The toolbar is hidden even when force is false; in that case the event is left unhandled
        /// and no drag begins. With force, the mode is stored and the mouse captured so moves
        /// outside the control still arrive.
        /// </summary>
        public void DragStart(object s, MouseButtonEventArgs e, DragMode drg, bool force = false)
        {
            if (!this.ToolBarHiddenManually && !this.hideTools)
            {
                this.ArrowActions.Visibility = Visibility.Collapsed;
            }

            if (!force)
            {
                e.Handled = false;
                return;
            }

            dragMode = drg;
            isDrag = true;
            e.Handled = true;
            this.CaptureMouse();
        }
        private void LMBUp(object s, MouseButtonEventArgs e)
        {
            DragStop(s, e);
        }
        internal void InvokeClick()
        {
            ShapeClicked?.Invoke(this, null);
        }

        /// <summary>
        /// Resetting last to the default point makes the next drag's first move act as a fresh
        /// start in MouseMV. The toolbar reappears unless it was hidden manually or never created.
        /// </summary>
        public void DragStop(object s, MouseButtonEventArgs e)
        {
            Dragged = true;
            isDrag = false;
            this.ReleaseMouseCapture();
            resizeBR.ReleaseMouseCapture();
            resizeTL.ReleaseMouseCapture();
            Update();
            last = new Point();
            e.Handled = true;
            lastStartIsLeft = false;
            lastStartIsTop = false;
            if (!this.ToolBarHiddenManually && !this.hideTools)
            {
                this.ArrowActions.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Ends any drag and draws the shape into img at scaled image coordinates.
        /// </summary>
        public void Apply(System.Drawing.Image img)
        {
            isDrag = false;
            using (var g = System.Drawing.Graphics.FromImage(img))
            {
                // The drawing is placed in image pixels where Redraw shows it, 5 units inside the
                // control position, plus imageOffset.
                g.TranslateTransform((float)((Point.X + 5) * scalingFactor + imageOffset.X), (float)((Point.Y + 5) * scalingFactor + imageOffset.Y));
                Draw(g);
            }
        }

        public bool Clicked { get; set; } = false;
        public bool Dragged { get; set; } = false;
        public event EventHandler ShapeClicked;
        public event EventHandler AddTextboxBelow;
        public bool isDrag;
        private Point clickPos;
        private UIElement relativecontrol;

        /// <summary>
        /// The pointer position is multiplied by scalingFactor because Shown is stored at scaled
        /// size. On a hit it returns at once and marks the event unhandled.
        /// </summary>
        public bool hitdetect(MouseEventArgs e)
        {
            var mpos = e.GetPosition(this);
            int x = (int)(mpos.X * scalingFactor);
            int y = (int)(mpos.Y * scalingFactor);
            for (int dx = -hitscanr; dx <= hitscanr; dx++)
            {
                for (int dy = -hitscanr; dy <= hitscanr; dy++)
                {

                    // This samples a 41 x 41 window of Shown's pixels (hitscanr 20 on each side)
                    // around the pointer, which can mean up to 1681 GetPixel calls per move.
                    // Positions outside Shown are skipped, and any pixel with non-zero alpha
                    // counts as a hit.
                    int mx = x + dx;
                    int my = y + dy;
                    if (0 <= mx && mx < Shown.Width && 0 <= my && my < Shown.Height)
                    {

                        System.Drawing.Color c = Shown.GetPixel(mx, my);
                        if (c.A > 0)
                        {
                            e.Handled = false;
                            return true;
                        }
                    }
                }
            }
            return false;

        }
        /// <summary>
        /// Screen position of the previous drag move; the default Point (0, 0) means no move has
        /// been recorded yet for this drag.
        /// </summary>
        public System.Windows.Point last;

        private void MouseMV(object s, MouseEventArgs e)
        {
            MouseMV(s, e,false);
        }
        /// <summary>
        /// Shifts a screen point so it is measured from the virtual screen's top-left corner, which
        /// can lie at negative coordinates when monitors extend left of or above the primary one.
        /// </summary>
        public Point PointToScreenCorrected(Point point) {
            Point screenPoint = this.PointToScreen(point);
            screenPoint.X -= System.Windows.Forms.SystemInformation.VirtualScreen.Left;
            screenPoint.Y -= System.Windows.Forms.SystemInformation.VirtualScreen.Top;
            return screenPoint;
        }
        /// <summary>
        /// ext lets callers drive a drag with a sender that is not a UserControl; the canvas bounds
        /// check is then skipped because it needs the sender's canvas position.
        /// </summary>
        public void MouseMV(object s, MouseEventArgs e,bool ext = false)
        {
            UserControl shape = s as UserControl;
            if (isDrag && (shape != null ||  ext))
            {
                var newPos = PointToScreenCorrected(Mouse.GetPosition(this));

                // The first move of a drag only records the start and remaps the mode; nothing
                // moves until the next event. ResizeBR stays ResizeBR through brAct, and any other
                // resize mode becomes the vertical flip of the horizontal flip of ResizeBR, which
                // is ResizeTL.
                if (last.Equals(new Point()))
                {
                    last = newPos;
                    
                    lastStartIsLeft = false;
                    lastStartIsTop = false;

                    errX = 0;
                    errY = 0;
                    
                    lockv = false;
                    // This compares each endpoint's X with the rectangle width (and below, Y with
                    // the height) to decide which end is nearer that edge.
                    lastStartIsLeft = Math.Abs(((LineDrawingShape)Shape).Points[0].X - ((LineDrawingShape)Shape).Rectangle.Width) <
                         Math.Abs(((LineDrawingShape)Shape).Points[1].X - ((LineDrawingShape)Shape).Rectangle.Width);


                    lastStartIsTop = Math.Abs(((LineDrawingShape)Shape).Points[0].Y - ((LineDrawingShape)Shape).Rectangle.Height) <
                        Math.Abs(((LineDrawingShape)Shape).Points[1].Y - ((LineDrawingShape)Shape).Rectangle.Height);
                    if (dragMode == DragMode.ResizeBR)
                    {
                        dragMode = brAct;
                    } else if (dragMode != DragMode.Move)
                    {
                        dragMode = flipDragModeVertical(flipDragModeHorisontal(brAct));
                    }
                    return;
                }

                // Screen deltas are divided by the active factor to get control units: a 30-pixel
                // move at factor 1.5 is 20 units.
                Vector diff = newPos - last;
                if (fromEditorWindow) {
                    diff.X = diff.X / alternativeScalingFactor;
                    diff.Y = diff.Y / alternativeScalingFactor;
                }
                else {
                    diff.X = diff.X / scalingFactor;
                    diff.Y = diff.Y / scalingFactor;
                }


                #region Bounding

                // A move toward an edge the control has already crossed is rejected before last is
                // updated, so the skipped distance is included in the next accepted delta.
                if (EditorWindowCanvas != null && shape!=null)
                {
                    //calculate difference
                    var originalLeft = Canvas.GetLeft(shape);
                    var originalTop = Canvas.GetTop(shape);

                    bool horizontalPlus = last.X < newPos.X;
                    bool verticalMinus = last.Y > newPos.Y;
                    bool horizontalMinus = last.X > newPos.X;
                    bool verticalPlus = last.Y < newPos.Y;

                    // do bounds checking
                    //logic for X axis
                    
                    //called when shape passes right bound
                    if (horizontalPlus && originalLeft + Shape.Rectangle.Width > EditorWindowCanvas.ActualWidth) { e.Handled = true; return; }
                    //called when shape passes left bound
                    if (horizontalMinus && originalLeft < 0) { e.Handled = true; return; }
                    //Logic for Y axis
                    
                    //called when shape passes top bound
                    if (verticalMinus && originalTop < 0)
                    { e.Handled = true; return; }
                    //called when shape passes bottom bound
                    if (verticalPlus && originalTop + Shape.Rectangle.Height > EditorWindowCanvas.ActualHeight)
                    { e.Handled = true; return; }
                }
                #endregion

                last = newPos;

                var p = new System.Drawing.Point(Point.X, Point.Y);
                var dx = (int)diff.X;
                var dy = (int)diff.Y;

                // dx and dy take the delta's whole part toward zero while the fraction builds up
                // in errX and errY; whole units of the carry are added once they appear. For three
                // moves of 0.6, dx is 0, then 1 (carry 1.2 minus 1), then 0, leaving 0.8 carried.
                errX += diff.X - Math.Sign(diff.X) * Math.Floor(Math.Abs(diff.X));
                errY += diff.Y - Math.Sign(diff.Y) * Math.Floor(Math.Abs(diff.Y));

                dx += Math.Sign(errX) * (int)Math.Floor(Math.Abs(errX));
                dy += Math.Sign(errY) * (int)Math.Floor(Math.Abs(errY));

                errX -= Math.Sign(errX) * (int)Math.Floor(Math.Abs(errX));
                errY -= Math.Sign(errY) * (int)Math.Floor(Math.Abs(errY));

                Console.WriteLine($"dx: {dx} , dy: {dy}");

                // Each resize mode shifts p by the part of the delta that moves its own edges and
                // passes Resize the delta with the signs for that corner, for example ResizeTL
                // shifts p by (dx, dy) and resizes by (-dx, -dy).
                switch (dragMode)
                {
                    case DragMode.Move:

                        // The points move; the normalization below hands the offset to the control.
                        for (int i = 0; i < ((LineDrawingShape)Shape).Points.Count; i++)
                        {
                            ((LineDrawingShape)Shape).Points[i] = ((LineDrawingShape)Shape).Points[i].Add(dx, dy);
                        }
                        break;
                    case DragMode.ResizeBL:
                        p = new System.Drawing.Point(Point.X + dx, Point.Y);
                        Shape.Resize(-dx, +dy, true);
                        break;
                    case DragMode.ResizeBR:
                        p = new System.Drawing.Point(Point.X, Point.Y);
                        Shape.Resize(+dx, +dy, true);
                        break;
                    case DragMode.ResizeTL:
                        p = new System.Drawing.Point(Point.X + dx, Point.Y + dy);
                        Shape.Resize(-dx, -dy, true);
                        break;
                    case DragMode.ResizeTR:
                        p = new System.Drawing.Point(Point.X, Point.Y + dy);
                        Shape.Resize(+dx, -dy, true);
                        break;
                }
                // No drag mode flips: ResizeBR moves the tip and ResizeTL the tail for an arrow in
                // any direction, and the dragged end moves past the other one on its own.
                lockv = true;
                // Rebuilds the bounding rectangle from the points, so the orientation checks and
                // the normalization below see the shape after this move.
                Shape.Rectangle = RectangleExtensions.CreateRectangle(((LineDrawingShape)Shape).Points);

                bool currentStartIsLeft = Math.Abs(((LineDrawingShape)Shape).Points[0].X - ((LineDrawingShape)Shape).Rectangle.Width) <
                    Math.Abs(((LineDrawingShape)Shape).Points[1].X - ((LineDrawingShape)Shape).Rectangle.Width);

                bool currentStartIsTop = Math.Abs(((LineDrawingShape)Shape).Points[0].Y - ((LineDrawingShape)Shape).Rectangle.Height) <
                    Math.Abs(((LineDrawingShape)Shape).Points[1].Y - ((LineDrawingShape)Shape).Rectangle.Height);


                // For a two-point shape both handles swap sides in X or Y when the endpoint
                // comparison changes from the previous move.
                if (TwoPoint)
                {
                    if (currentStartIsLeft != lastStartIsLeft)
                    {
                        resizeTL.HorizontalAlignment = flipHA(resizeTL.HorizontalAlignment);
                        resizeBR.HorizontalAlignment = flipHA(resizeBR.HorizontalAlignment);
                    }

                    if (currentStartIsTop != lastStartIsTop)
                    {
                        resizeTL.VerticalAlignment = flipVA(resizeTL.VerticalAlignment);
                        resizeBR.VerticalAlignment = flipVA(resizeBR.VerticalAlignment);
                    }
                }
                lastStartIsLeft = currentStartIsLeft;
                lastStartIsTop = currentStartIsTop;

                // The rectangle's offset moves into the control position and Shape.Move gets the
                // opposite offset, keeping the shape's box at the local origin. Example: a Move of
                // dx 3 from a box at X 0 gives r.X 3, so p.X grows by 3 and the shape is moved
                // back by 3.
                var r = Shape.Rectangle;
                p = new System.Drawing.Point(p.X + r.X, p.Y + r.Y);
                Shape.Move(-r.X, -r.Y);
                
                Update(p);
            }
            else
            {
                // Without a drag, the cursor records whether drawn pixels are under the pointer;
                // MainLMBDown reads it to decide whether to start a move. The event is left
                // unhandled in both cases.
                if (!hitdetect(e))
                {
                    e.Handled = false;
                    this.Cursor = Cursors.Arrow;
                }
                else
                {
                    e.Handled = false;
                    this.Cursor = Cursors.Hand;
                }
            }
        }
        /// <summary>
        /// Swaps Left and Right; Center and Stretch are returned unchanged.
        /// </summary>
        private static HorizontalAlignment flipHA(HorizontalAlignment a)
        {
            switch (a)
            {
                case HorizontalAlignment.Left:
                    return HorizontalAlignment.Right;
                case HorizontalAlignment.Right:
                    return HorizontalAlignment.Left;
                default:
                    return a;
            }
        }

        /// <summary>
        /// Mirrors a resize mode left to right; Move is returned as is.
        /// </summary>
        private DragMode flipDragModeHorisontal(DragMode dragMode)
        {
            switch (dragMode)
            {
                case DragMode.ResizeBL:
                    dragMode = DragMode.ResizeBR; break;
                case DragMode.ResizeBR:
                    dragMode = DragMode.ResizeBL; break;
                case DragMode.ResizeTL:
                    dragMode = DragMode.ResizeTR; break;
                case DragMode.ResizeTR:
                    dragMode = DragMode.ResizeTL; break;
            }
            return dragMode;
        }
        /// <summary>
        /// Mirrors a resize mode top to bottom; Move is returned as is.
        /// </summary>
        private DragMode flipDragModeVertical(DragMode dragMode)
        {
            switch (dragMode)
            {
                case DragMode.ResizeBL:
                    dragMode = DragMode.ResizeTL; break;
                case DragMode.ResizeBR:
                    dragMode = DragMode.ResizeTR; break;
                case DragMode.ResizeTL:
                    dragMode = DragMode.ResizeBL; break;
                case DragMode.ResizeTR:
                    dragMode = DragMode.ResizeBR; break;
            }
            return dragMode;
        }
        private static VerticalAlignment flipVA(VerticalAlignment a)
        {
            switch (a)
            {
                case VerticalAlignment.Top:
                    return VerticalAlignment.Bottom;
                case VerticalAlignment.Bottom:
                    return VerticalAlignment.Top;
                default:
                    return a;
            }
        }

        /// <summary>
        /// Finds the monitor whose bounds equal those of the screen under the mouse and asks the
        /// GetDpiForMonitor extension for its factor, returning 0 when no monitor matches.
        /// </summary>
        private double GetSelectedScreenScalingFactor()
        {
            var mousePosition = this.PointToScreen(Mouse.GetPosition(this));
            var screen = System.Windows.Forms.Screen.GetBounds(
                new System.Drawing.Point(
                    (int)mousePosition.X,
                    (int)mousePosition.Y));

            foreach (var monitor in System.Windows.Forms.Screen.AllScreens)
            {
                if (monitor.Bounds == screen)
                    return monitor.GetDpiForMonitor(scalingFactor);
            }

            return 0;
        }
        #endregion



        /// <summary>
        /// Releases only Shown; Full and the event subscriptions are left as they are.
        /// </summary>
        public void Dispose()
        {
            if(Shown != null)
            {
                Shown.Dispose();
            }
        }

        public Rectangle GetShapeRect()
        {
            // Only the position is scaled. The size is the unscaled shape size plus the imageOffset
            // size.
            return new Rectangle(
                (int)(Point.X * scalingFactor),
                (int)(Point.Y * scalingFactor),
                Shape.Rectangle.Width + imageOffset.Width,
                Shape.Rectangle.Height + imageOffset.Height);

        }
        /// <summary>
        /// Collapsed handles take no layout space and receive no mouse input.
        /// </summary>
        public void ShowHideResizeTools(bool show)
        {
            if (show == true)
            {
                resizeBR.Visibility = Visibility.Visible;
                resizeTL.Visibility = Visibility.Visible;
            }else
            {
                resizeBR.Visibility = Visibility.Collapsed;
                resizeTL.Visibility = Visibility.Collapsed;
            }

        }

    }
}
