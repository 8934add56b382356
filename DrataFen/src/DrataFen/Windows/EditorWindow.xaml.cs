using DrataFen.Capture;
using DrataFen.Config;
using DrataFen.Drawings;
using DrataFen.Enums;
using DrataFen.Windows.Controls;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace DrataFen.Windows
{
    /// <summary>
    /// Annotates a screenshot and saves, copies or e-mails it.
    /// </summary>
    public partial class EditorWindow : Window
    {
        private readonly System.Drawing.Bitmap image;
        private int nextStep = 1;

        /// <summary>
        /// Works on a copy of image; the caller disposes it right after.
        /// </summary>
        public EditorWindow(System.Drawing.Image image)
        {
            InitializeComponent();
            this.image = new System.Drawing.Bitmap(image);
            // One image pixel per screen pixel; canvas units stay image pixels.
            DpiScale dpi = VisualTreeHelper.GetDpi(this);
            cvs.LayoutTransform = new ScaleTransform(1 / dpi.DpiScaleX, 1 / dpi.DpiScaleY);
            cvs.Width = this.image.Width;
            cvs.Height = this.image.Height;
            cvs.Background = new ImageBrush(CapUtil.ToImageSource(this.image));
            cvs.MouseLeftButtonDown += Cvs_MouseLeftButtonDown;
            Closed += (s, e) => this.image.Dispose();
        }

        /// <summary>
        /// Places a shape of the chosen tool at the click; the shape takes the mouse and the drag
        /// sizes it, or draws the arrow of a text with an arrow, whose text is typed after.
        /// </summary>
        private void Cvs_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point p = e.GetPosition(cvs);
            var point = new System.Drawing.Point((int)p.X, (int)p.Y);
            Color color = (Color)ColorConverter.ConvertFromString(AppConfig.default_drawing_color);
            int width = AppConfig.default_line_width;
            if (btnArrow.IsChecked == true)
            {
                var arrow = new ArrowShape(image, point, AnnotateUtil.genArrowDrawingShape(width, Colors.White, color, cvs.Children.OfType<ArrowShape>().LastOrDefault()),
                    true, null, true, 96, false, 1, true) { EditorWindowCanvas = cvs };
                arrow.Deleted += Shape_Deleted;
                arrow.AddTextboxBelow += Shape_AddTextboxBelow;
                cvs.Children.Add(arrow);
                arrow.DragStart(null, e, ArrowShape.DragMode.ResizeBR, true);
                return;
            }
            BaseShape shape = btnBox.IsChecked == true ? AnnotateUtil.genRectangleDrawingShape(width, color, cvs.Children.OfType<ShapeWrapper>().LastOrDefault(x => x.Shape.GetType() == typeof(RectangleDrawingShape)))
                : btnFilledSquare.IsChecked == true ? AnnotateUtil.genSolidRectangleDrawingShape(color, cvs.Children.OfType<ShapeWrapper>().LastOrDefault(x => x.Shape is SolidRectangleDrawingShape))
                : btnStep.IsChecked == true ? AnnotateUtil.genStepDrawingShape(nextStep++, color, Colors.White)
                : btnText.IsChecked == true ? AnnotateUtil.genTextDrawingShape("Text", null)
                : btnTextWithArrow.IsChecked == true ? AnnotateUtil.genTextDrawingWithArrowShape("Text", null)
                : btnHighlight.IsChecked == true ? AnnotateUtil.genHighlightEffectShape()
                : btnPixelate.IsChecked == true ? AnnotateUtil.genPixelateEffectShape()
                : btnBlur.IsChecked == true ? (BaseShape)AnnotateUtil.getBlurEffectShape() : null;
            if (shape == null)
            {
                return;
            }
            var sw = new ShapeWrapper(image, point, shape, !(shape is StepDrawingShape || shape is TextDrawingShape), null, false, 96, false, 1, true);
            // The shape's top-left at the click, not the control's.
            var (topX, topY) = sw.getTopLeft();
            sw.Update(new System.Drawing.Point(point.X - topX, point.Y - topY));
            sw.Deleted += Shape_Deleted;
            sw.AddTextboxBelow += Shape_AddTextboxBelow;
            cvs.Children.Add(sw);
            if (shape is TextDrawingWithArrowShape)
            {
                sw.DrawLineStart(null, e);
            }
            if (sw.Resizable)
            {
                sw.DragStart(null, e, ShapeWrapper.DragMode.ResizeBR, true);
            }
        }

        private void Shape_Deleted(object sender, EventArgs e)
        {
            cvs.Children.Remove((UIElement)sender);
        }

        /// <summary>
        /// A text under the shape, its left edge in line with the shape's, to be typed at once.
        /// </summary>
        private void Shape_AddTextboxBelow(object sender, EventArgs e)
        {
            System.Drawing.Rectangle r = sender is ShapeWrapper wrapper ? wrapper.GetShapeRect() : ((ArrowShape)sender).GetShapeRect();
            var text = new ShapeWrapper(image, r.Location, AnnotateUtil.genTextDrawingShape("Text", null), false, null, false, 96, false, 1, true);
            var (topX, topY) = text.getTopLeft();
            text.Update(new System.Drawing.Point(r.X + 5 - topX, r.Bottom + 10 - topY));
            text.Deleted += Shape_Deleted;
            text.AddTextboxBelow += Shape_AddTextboxBelow;
            cvs.Children.Add(text);
        }

        /// <summary>
        /// Lays an ink layer over the whole image; each finished stroke gets a fresh layer on top,
        /// as a layer burns its strokes in as one line.
        /// </summary>
        private void btnPen_Checked(object sender, RoutedEventArgs e)
        {
            var frame = new System.Windows.Shapes.Rectangle { Width = cvs.Width + 40, Height = cvs.Height + 40 };
            var layer = new FreehandShape(image, frame, new System.Drawing.Point(-20, -20),
                AnnotateUtil.genFreeHandDrawingShape(AppConfig.default_line_width, Colors.White, AppConfig.default_pencil_color, AppConfig.default_pencil_width, cvs.Children.OfType<FreehandShape>().LastOrDefault()),
                true, null, true, 96, false, 1, true);
            cvs.Children.Add(layer);
            layer.drawingCanvas.MouseLeftButtonUp += btnPen_Checked;
        }

        /// <summary>
        /// The ink layers would catch the clicks of the other tools.
        /// </summary>
        private void btnPen_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (FreehandShape layer in cvs.Children.OfType<FreehandShape>())
            {
                layer.IsHitTestVisible = false;
            }
        }

        /// <summary>
        /// A copy of the image with every shape burnt in, in the order they lie on the canvas.
        /// </summary>
        private System.Drawing.Bitmap Result()
        {
            var result = new System.Drawing.Bitmap(image);
            foreach (UIElement child in cvs.Children)
            {
                (child as ArrowShape)?.Apply(result);
                (child as ShapeWrapper)?.Apply(result);
                (child as FreehandShape)?.Apply(result);
            }
            return result;
        }

        /// <summary>
        /// Asks where to save, starting in the last folder saved to when save_last_saved_folder is set.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                FileName = Path.GetFileName(CaptureTasks.GetFilePath(ImageType.Static)),
                InitialDirectory = AppConfig.save_last_saved_folder && Directory.Exists(AppConfig.last_saved_folder) ? AppConfig.last_saved_folder : AppConfig.localSavePath,
                Filter = "PNG|*.png|JPEG|*.jpeg;*.jpg|GIF|*.gif|BMP|*.bmp",
                FilterIndex = (int)AppConfig.img_fmt + 1
            };
            if (dialog.ShowDialog(this) != true)
            {
                return;
            }
            if (AppConfig.save_last_saved_folder)
            {
                AppConfig.last_saved_folder = Path.GetDirectoryName(dialog.FileName);
            }
            using (var result = Result())
            {
                App.SavedImagePath = dialog.FileName;
                CaptureTasks.SaveLocal(result, dialog.FileName, ImageType.Static);
                CaptureTasks.PostActionPreClose(result, UserActionType.SavedToLocal, ImageType.Static);
            }
        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            using (var result = Result())
            {
                CaptureTasks.ToClipboard(result);
                CaptureTasks.PostActionPreClose(result, UserActionType.ClipboardCopy, ImageType.Static);
            }
        }

        private void btnEmail_Click(object sender, RoutedEventArgs e)
        {
            using (var result = Result())
            {
                CaptureTasks.SendEmail(result);
            }
        }
    }
}
