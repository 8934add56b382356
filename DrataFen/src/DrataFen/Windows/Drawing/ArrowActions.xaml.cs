/*
 * Toolbar for one drawing shape that writes the picked colour straight into the shape's border
 * colour and reports to its owner through three events, leaving the redraw, the new text and the
 * removal to whoever subscribes; every event passes null arguments.
 */
using DrataFen.Drawings;
using DrataFen.Extensions;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DrataFen.Windows.Drawing
{
    /// <summary>
    /// Toolbar of an arrow shape: its colour, a text box below it, delete.
    /// </summary>
    public partial class ArrowActions : UserControl
    {
        private readonly BaseDrawingShape shape;

        public event EventHandler deleted;
        public event EventHandler updated;
        public event EventHandler addTextboxBelow;

        public ArrowActions(BaseShape shape, bool toolBarHiddenManually)
        {
            InitializeComponent();
            // The cast throws for a shape that is not a BaseDrawingShape; the field is set before
            // the picker so the colour handler can read it.
            this.shape = (BaseDrawingShape)shape;
            lineColor.SelectedColor = this.shape.BorderColor.ToMediaColor();
            Visibility = toolBarHiddenManually ? Visibility.Collapsed : Visibility.Visible;
        }

        private void lineColor_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color?> e)
        {
            // A cleared colour (null) leaves the shape unchanged and raises nothing.
            if (e.NewValue.HasValue)
            {
                shape.BorderColor = e.NewValue.Value.ToDrawingColor();
                updated?.Invoke(this, null);
            }
        }

        private void btnAddText_Click(object sender, RoutedEventArgs e)
        {
            addTextboxBelow?.Invoke(this, null);
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            deleted?.Invoke(this, null);
        }
    }
}
