using DrataFen.Capture;
using DrataFen.Config;
using DrataFen.Drawings;
using DrataFen.Enums;
using DrataFen.Extensions;
using DrataFen.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Point = System.Windows.Point;

namespace DrataFen.Windows.Controls
{
    /// <summary>
    /// Shows one annotation shape and lets the user move, resize and delete it. As in ArrowShape,
    /// what the shape draws starts at (0,0) in its own units, the control's canvas position
    /// carries the offset, and the drawing sits Pad units inside the control.
    /// </summary>
    public partial class ShapeWrapper : UserControl, IDisposable
    {
        public enum DragMode
        {
            Move, ResizeTL, ResizeBL, ResizeTR, ResizeBR
        }

        public BaseShape Shape;
        public System.Drawing.Image Full;
        public System.Drawing.Bitmap Shown;
        public System.Drawing.Rectangle imageOffset;
        public bool hideTools = false;

        public bool Resizable { get; private set; }
        public double scalingFactor { get; set; }
        public bool fromEditorWindow { get; set; }
        public double alternativeScalingFactor { get; set; }
        public System.Drawing.Point Point { get; private set; }

        public event EventHandler Deleted;
        public event EventHandler ShapeClicked;
        public event EventHandler AddTextboxBelow;

        private DragMode dragMode;
        private bool isDrag, isDrawLine;
        private Point? last;
        private double errX, errY;
        private ArrowPointDirection arrowDirection;
        private const int hitscanr = 10;

        /// <summary>
        /// Room around the rectangle for what is drawn outside it: borders, the text frame and the
        /// per-direction offsets of a text with an arrow.
        /// </summary>
        private int Pad => Shape is TextDrawingWithArrowShape ? 50 : Shape is TextDrawingShape ? 10 : 5;

        /// <summary>
        /// Takes the same arguments as ArrowShape; in editor-window mode the control renders at
        /// factor 1 and keeps the passed factor for drag deltas.
        /// </summary>
        public ShapeWrapper(System.Drawing.Image image, System.Drawing.Point point, BaseShape shape,
            bool resizable = true, System.Windows.Media.ScaleTransform parentScale = null, bool twoPoint = false, uint bigX = 96,
            bool differentScalingFactors = false, double scalingFactor = 1, bool fromEditorWindow = false, bool hideTools = false)
        {
            InitializeComponent();
            this.hideTools = hideTools;
            this.Shape = shape;
            this.Shape.scalingFactor = scalingFactor;
            this.fromEditorWindow = fromEditorWindow;
            if (fromEditorWindow)
            {
                alternativeScalingFactor = scalingFactor;
                scalingFactor = 1;
            }
            this.scalingFactor = scalingFactor;
            this.Full = image;
            Resizable = resizable;
            disposeButton.Visibility = hideTools ? Visibility.Collapsed : Visibility.Visible;
            ShowHideResizeTools(resizable && !hideTools);
            MouseLeftButtonDown += MainLMBDown;
            MouseLeftButtonUp += LMBUp;
            MouseMove += MouseMV;
            resizeTL.MouseLeftButtonDown += (s, e) => DragStart(s, e, DragMode.ResizeTL, true);
            resizeBR.MouseLeftButtonDown += (s, e) => DragStart(s, e, DragMode.ResizeBR, true);
            if (shape is BaseEffectShape effect)
            {
                ToolTip = effect.OverlayText;
            }
            // A new text is typed right away; a text with an arrow once its arrow is drawn.
            if (shape is TextDrawingShape && !(shape is TextDrawingWithArrowShape))
            {
                Loaded += (s, e) => BeginEdit();
            }
            Update(point);
        }

        private void disposeButton_Click(object sender, RoutedEventArgs e)
        {
            Deleted?.Invoke(this, null);
        }

        private void addTextButton_Click(object sender, RoutedEventArgs e)
        {
            AddTextboxBelow?.Invoke(this, null);
        }

        /// <summary>
        /// The chosen colour goes where the shape shows its colour: the text, the step disc (its
        /// number turns black or white to stay legible, by the luminance test the recording window
        /// uses), fill and border of a filled rectangle, the border of other drawings, the tint of
        /// a highlight.
        /// </summary>
        private void rectangleLineColor2_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
        {
            if (!e.NewValue.HasValue)
            {
                return;
            }
            System.Drawing.Color color = e.NewValue.Value.ToDrawingColor();
            switch (Shape)
            {
                case TextDrawingShape text:
                    text.TextOptions.Color = color;
                    break;
                case StepDrawingShape step:
                    step.FillColor = color;
                    step.BorderColor = color.R * 0.2126 + color.G * 0.7152 + color.B * 0.0722 > 192 ? System.Drawing.Color.Black : System.Drawing.Color.White;
                    break;
                case SolidRectangleDrawingShape solid:
                    solid.BorderColor = color;
                    solid.FillColor = color;
                    break;
                case BaseDrawingShape drawing:
                    drawing.BorderColor = color;
                    break;
                case HighlightEffectShape highlight:
                    highlight.HighlightColor = color;
                    break;
            }
            colorButton.IsChecked = false;
            Update(false);
        }

        internal void InvokeClick()
        {
            ShapeClicked?.Invoke(this, null);
        }

        public void ShowHideResizeTools(bool show)
        {
            resizeTL.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            resizeBR.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        #region text

        private void BeginEdit()
        {
            textBox.Margin = new Thickness(Pad + Shape.Rectangle.X, Pad + Shape.Rectangle.Y, 0, 0);
            textBox.Text = ((TextDrawingShape)Shape).Text;
            textBox.Visibility = Visibility.Visible;
            textBox.Focus();
            textBox.SelectAll();
        }

        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((TextDrawingShape)Shape).Text = textBox.Text;
            Update(true);
        }

        /// <summary>
        /// Enter or Escape ends the typing; Escape is kept from the window, where it would close
        /// the capture.
        /// </summary>
        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Escape)
            {
                e.Handled = true;
                textBox.Visibility = Visibility.Collapsed;
            }
        }

        private void textBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            textBox.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region repaint

        /// <summary>
        /// Re-renders the shape. After a text change the text's rectangle is first fitted to the
        /// new text (and the arrow of a text with an arrow re-attached).
        /// </summary>
        public void Update(bool textChanged)
        {
            if (textChanged && Shape is TextDrawingShape text)
            {
                AnnotateUtil.FitText(text);
                if (text is TextDrawingWithArrowShape withArrow && withArrow.ArrowLine != null)
                {
                    Layout();
                    return;
                }
            }
            Redraw();
            // Shown is in device pixels; the Image (Stretch=None) needs it in layout units.
            using (var copy = new System.Drawing.Bitmap((int)(Shown.Width / scalingFactor), (int)(Shown.Height / scalingFactor)))
            {
                using (var g = System.Drawing.Graphics.FromImage(copy))
                {
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.DrawImage(Shown, 0, 0, copy.Width, copy.Height);
                }
                img.Source = CapUtil.ToImageSource(copy);
            }
        }

        /// <summary>
        /// Moves the control to point on the canvas and re-renders it.
        /// </summary>
        public void Update(System.Drawing.Point point, bool textChanged = false)
        {
            Point = point;
            Canvas.SetLeft(this, point.X);
            Canvas.SetTop(this, point.Y);
            Update(textChanged);
        }

        /// <summary>
        /// An effect shows itself on the part of Full under it; a drawing draws itself.
        /// </summary>
        public void Redraw()
        {
            Shown?.Dispose();
            System.Drawing.Rectangle bounds = Bounds();
            Shown = new System.Drawing.Bitmap((int)((bounds.Width + 2 * Pad) * scalingFactor), (int)((bounds.Height + 2 * Pad) * scalingFactor));
            using (var g = System.Drawing.Graphics.FromImage(Shown))
            {
                g.TranslateTransform((int)(Pad * scalingFactor), (int)(Pad * scalingFactor));
                if (Shape is BaseEffectShape effect)
                {
                    System.Drawing.Rectangle rect = ImageRect();
                    if (Full != null && rect.Width > 0 && rect.Height > 0)
                    {
                        using (var part = ImageHelpers.Crop(Full, rect))
                        {
                            effect.ApplyEffect(part);
                            g.DrawImage(part, 0, 0, part.Width, part.Height);
                        }
                    }
                }
                else
                {
                    Draw(g);
                }
            }
        }

        public void Draw(System.Drawing.Graphics g)
        {
            if (Shape is TextDrawingWithArrowShape withArrow)
            {
                withArrow.DrawWithArrow(g, (float)scalingFactor, arrowDirection, (float)alternativeScalingFactor, fromEditorWindow);
            }
            else
            {
                ((BaseDrawingShape)Shape).Draw(g, (float)scalingFactor, (float)alternativeScalingFactor, fromEditorWindow);
            }
        }

        /// <summary>
        /// Burns the shape into img where it is shown: an effect changes the pixels under it, a
        /// drawing is drawn on them.
        /// </summary>
        public void Apply(System.Drawing.Image img)
        {
            isDrag = false;
            if (Shape is BaseEffectShape effect)
            {
                effect.ApplyEffect(img, ImageRect());
                return;
            }
            using (var g = System.Drawing.Graphics.FromImage(img))
            {
                g.TranslateTransform((float)((Point.X + Pad) * scalingFactor + imageOffset.X), (float)((Point.Y + Pad) * scalingFactor + imageOffset.Y));
                Draw(g);
            }
        }

        /// <summary>
        /// Where the shape's rectangle lies on the image (Full, or the one Apply burns into).
        /// </summary>
        private System.Drawing.Rectangle ImageRect()
        {
            System.Drawing.Rectangle r = Shape.Rectangle;
            return new System.Drawing.Rectangle((int)((Point.X + Pad + r.X) * scalingFactor) + imageOffset.X, (int)((Point.Y + Pad + r.Y) * scalingFactor) + imageOffset.Y,
                (int)(r.Width * scalingFactor), (int)(r.Height * scalingFactor));
        }

        /// <summary>
        /// The rectangle, together with the arrow of a text with an arrow.
        /// </summary>
        private System.Drawing.Rectangle Bounds()
        {
            if (Shape is TextDrawingWithArrowShape withArrow && withArrow.ArrowLine != null)
            {
                ArrowLine line = withArrow.ArrowLine;
                return System.Drawing.Rectangle.Union(Shape.Rectangle, System.Drawing.Rectangle.FromLTRB(
                    (int)Math.Floor(Math.Min(line.X1, line.X2)), (int)Math.Floor(Math.Min(line.Y1, line.Y2)),
                    (int)Math.Ceiling(Math.Max(line.X1, line.X2)), (int)Math.Ceiling(Math.Max(line.Y1, line.Y2))));
            }
            return Shape.Rectangle;
        }

        /// <summary>
        /// Moves the shape so that its bounds start at (0,0) and returns p moved the other way.
        /// </summary>
        private System.Drawing.Point Normalize(System.Drawing.Point p)
        {
            System.Drawing.Rectangle bounds = Bounds();
            Shape.Move(-bounds.X, -bounds.Y);
            if (Shape is TextDrawingWithArrowShape withArrow && withArrow.ArrowLine != null)
            {
                withArrow.ArrowLine.X1 -= bounds.X;
                withArrow.ArrowLine.X2 -= bounds.X;
                withArrow.ArrowLine.Y1 -= bounds.Y;
                withArrow.ArrowLine.Y2 -= bounds.Y;
            }
            return new System.Drawing.Point(p.X + bounds.X, p.Y + bounds.Y);
        }

        /// <summary>
        /// The arrow of a text with an arrow leaves the middle of the box side that faces its tip.
        /// </summary>
        private void Layout()
        {
            var withArrow = (TextDrawingWithArrowShape)Shape;
            ArrowLine line = withArrow.ArrowLine;
            System.Drawing.Rectangle r = withArrow.Rectangle;
            double dx = line.X2 - (r.X + r.Width / 2.0), dy = line.Y2 - (r.Y + r.Height / 2.0);
            if (Math.Abs(dx) - r.Width / 2.0 > Math.Abs(dy) - r.Height / 2.0)
            {
                arrowDirection = dx > 0 ? ArrowPointDirection.Right : ArrowPointDirection.Left;
            }
            else
            {
                arrowDirection = dy > 0 ? ArrowPointDirection.Bottom : ArrowPointDirection.Top;
            }
            line.X1 = arrowDirection == ArrowPointDirection.Left ? r.Left : arrowDirection == ArrowPointDirection.Right ? r.Right : r.X + r.Width / 2.0;
            line.Y1 = arrowDirection == ArrowPointDirection.Top ? r.Top : arrowDirection == ArrowPointDirection.Bottom ? r.Bottom : r.Y + r.Height / 2.0;
            Update(Normalize(Point));
        }

        /// <summary>
        /// Offset of the drawn shape's top-left corner inside the control.
        /// </summary>
        public (int, int) getTopLeft()
        {
            return (Pad + Shape.Rectangle.X, Pad + Shape.Rectangle.Y);
        }

        /// <summary>
        /// The control position and the shape size, both times scalingFactor (device pixels).
        /// </summary>
        public System.Drawing.Rectangle GetShapeRect()
        {
            return new System.Drawing.Rectangle((int)(Point.X * scalingFactor), (int)(Point.Y * scalingFactor),
                (int)(Shape.Rectangle.Width * scalingFactor), (int)(Shape.Rectangle.Height * scalingFactor));
        }

        #endregion

        #region dragging

        private void MainLMBDown(object s, MouseButtonEventArgs e)
        {
            ShapeClicked?.Invoke(this, e);
            if (e.ClickCount >= 2 && Shape is TextDrawingShape)
            {
                e.Handled = true;
                BeginEdit();
            }
            // A body drag starts only where the last hover hit drawn pixels (hitdetect).
            else if (Cursor == Cursors.Hand)
            {
                DragStart(s, e, DragMode.Move, true);
            }
        }

        /// <summary>
        /// Without force, the event is left unhandled so it can route on.
        /// </summary>
        public void DragStart(object s, MouseButtonEventArgs e, DragMode drg, bool force = false)
        {
            if (!force)
            {
                e.Handled = false;
                return;
            }
            dragMode = drg;
            isDrag = true;
            e.Handled = true;
            CaptureMouse();
        }

        private void LMBUp(object s, MouseButtonEventArgs e)
        {
            if (isDrawLine)
            {
                DrawLineStop(s, e);
            }
            else if (isDrag)
            {
                DragStop(s, e);
            }
        }

        public void DragStop(object s, MouseButtonEventArgs e)
        {
            isDrag = false;
            ReleaseMouseCapture();
            last = null;
            Update(false);
            if (e != null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Starts dragging out the arrow of a text with an arrow; its tip starts at the box's
        /// top-left corner, where the click placed the box.
        /// </summary>
        public void DrawLineStart(object s, MouseButtonEventArgs e)
        {
            ((TextDrawingWithArrowShape)Shape).ArrowLine = new ArrowLine { StrokeThickness = AppConfig.default_line_width };
            isDrawLine = true;
            CaptureMouse();
        }

        public void DrawLineStop(object s, MouseButtonEventArgs e)
        {
            isDrawLine = false;
            ReleaseMouseCapture();
            last = null;
            Layout();
            BeginEdit();
            if (e != null)
            {
                e.Handled = true;
            }
        }

        private void MouseMV(object s, MouseEventArgs e)
        {
            MouseMV(s, e, false);
        }

        /// <summary>
        /// Only a UserControl sender or ext = true drives a drag. Screen-pixel moves are turned
        /// into shape units; the first move of a drag only records where it starts.
        /// </summary>
        public void MouseMV(object s, MouseEventArgs e, bool ext = false)
        {
            if (!((isDrag || isDrawLine) && (s is UserControl || ext)))
            {
                Cursor = hitdetect(e) ? Cursors.Hand : Cursors.Arrow;
                return;
            }
            Point newPos = PointToScreen(Mouse.GetPosition(this));
            if (last == null)
            {
                last = newPos;
                errX = 0;
                errY = 0;
                return;
            }
            Vector diff = (newPos - last.Value) / (fromEditorWindow ? alternativeScalingFactor : scalingFactor);
            last = newPos;
            if (isDrawLine)
            {
                ((TextDrawingWithArrowShape)Shape).ArrowLine.X2 += diff.X;
                ((TextDrawingWithArrowShape)Shape).ArrowLine.Y2 += diff.Y;
                Layout();
                return;
            }

            // Whole units move the shape; the fractions are carried to the next move.
            errX += diff.X;
            errY += diff.Y;
            int dx = (int)errX, dy = (int)errY;
            errX -= dx;
            errY -= dy;

            System.Drawing.Point p = Point;
            switch (dragMode)
            {
                case DragMode.Move:
                    p.Offset(dx, dy);
                    break;
                case DragMode.ResizeTL:
                    Shape.Resize(dx, dy, false);
                    break;
                case DragMode.ResizeTR:
                    Shape.Resize(0, dy, false);
                    Shape.Resize(dx, 0, true);
                    break;
                case DragMode.ResizeBL:
                    Shape.Resize(dx, 0, false);
                    Shape.Resize(0, dy, true);
                    break;
                case DragMode.ResizeBR:
                    Shape.Resize(dx, dy, true);
                    break;
            }
            // A corner dragged past the opposite edge becomes the corner on the other side.
            System.Drawing.Rectangle r = Shape.Rectangle;
            if (r.Width < 0)
            {
                dragMode = dragMode == DragMode.ResizeTL ? DragMode.ResizeTR : dragMode == DragMode.ResizeTR ? DragMode.ResizeTL : dragMode == DragMode.ResizeBL ? DragMode.ResizeBR : DragMode.ResizeBL;
            }
            if (r.Height < 0)
            {
                dragMode = dragMode == DragMode.ResizeTL ? DragMode.ResizeBL : dragMode == DragMode.ResizeBL ? DragMode.ResizeTL : dragMode == DragMode.ResizeTR ? DragMode.ResizeBR : DragMode.ResizeTR;
            }
            Shape.Rectangle = System.Drawing.Rectangle.FromLTRB(Math.Min(r.Left, r.Right), Math.Min(r.Top, r.Bottom), Math.Max(r.Left, r.Right), Math.Max(r.Top, r.Bottom));
            Update(Normalize(p));
        }

        /// <summary>
        /// True when Shown has a drawn pixel within hitscanr pixels of the pointer.
        /// </summary>
        public bool hitdetect(MouseEventArgs e)
        {
            Point mpos = e.GetPosition(this);
            int x = (int)(mpos.X * scalingFactor), y = (int)(mpos.Y * scalingFactor);
            for (int mx = Math.Max(0, x - hitscanr); mx <= x + hitscanr && mx < Shown.Width; mx++)
            {
                for (int my = Math.Max(0, y - hitscanr); my <= y + hitscanr && my < Shown.Height; my++)
                {
                    if (Shown.GetPixel(mx, my).A > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion

        public void Dispose()
        {
            Shown?.Dispose();
        }
    }
}
