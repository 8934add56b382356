using DrataFen.Drawings;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DrataFen.Windows.Controls
{
    /// <summary>
    /// Shows one annotation shape and lets the user move, resize and delete it.
    /// </summary>
    public partial class ShapeWrapper : UserControl, IDisposable
    {
        public enum DragMode
        {
            Move, ResizeTL, ResizeBL, ResizeTR, ResizeBR
        }

        public BaseShape Shape;
        public System.Drawing.Image Full;
        public bool hideTools = false;

        public bool Resizable { get; private set; }
        public double scalingFactor { get; set; }
        public bool fromEditorWindow { get; set; }
        public double alternativeScalingFactor { get; set; }

        public event EventHandler Deleted;
        public event EventHandler ShapeClicked;
        public event EventHandler AddTextboxBelow;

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

        internal void InvokeClick()
        {
            ShapeClicked?.Invoke(this, null);
        }

        public void ShowHideResizeTools(bool show)
        {
            resizeTL.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            resizeBR.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Re-renders the shape.
        /// </summary>
        public void Update(bool textChanged)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Moves the control to point on the canvas and re-renders it.
        /// </summary>
        public void Update(System.Drawing.Point point, bool textChanged = false)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Offset of the drawn shape's top-left corner inside the control.
        /// </summary>
        public (int, int) getTopLeft()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Position times scalingFactor, size unscaled, as ArrowShape.GetShapeRect.
        /// </summary>
        public System.Drawing.Rectangle GetShapeRect()
        {
            throw new NotImplementedException();
        }

        public void DragStart(object s, MouseButtonEventArgs e, DragMode drg, bool force = false)
        {
            throw new NotImplementedException();
        }

        public void DragStop(object s, MouseButtonEventArgs e)
        {
            throw new NotImplementedException();
        }

        public void MouseMV(object s, MouseEventArgs e, bool ext = false)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Starts dragging out the arrow of a text with an arrow.
        /// </summary>
        public void DrawLineStart(object s, MouseButtonEventArgs e)
        {
            throw new NotImplementedException();
        }

        public void DrawLineStop(object s, MouseButtonEventArgs e)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Burns the shape into img at the position it has on the canvas.
        /// </summary>
        public void Apply(System.Drawing.Image img)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
