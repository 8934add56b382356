/*
 * A user control that hosts a freehand ink layer and lets the user drag it around a parent canvas.
 * The constructor either restores saved strokes in stroke-erase mode or sets up a pen for new
 * drawing, and keeps the FreehandDrawingShape's positions list in step with the ink. Redraw
 * renders the shape into the Shown bitmap, which hitdetect samples to switch the cursor between
 * Arrow and Hand. MainLMBDown starts a drag only while the cursor is Hand. MouseMV then moves the
 * control by screen deltas divided by the active scaling factor, and DragStop ends the drag and
 * resets the delta baseline.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using DrataFen.Drawings;
using DrataFen.Extensions;
using Color = System.Drawing.Color;
using Image = System.Drawing.Image;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Windows.Size;

namespace DrataFen.Windows.Controls
{
	/// <summary>
	/// Interaction logic for FreehandShape.xaml
	/// </summary>
	public partial class FreehandShape : UserControl, IDisposable
	{
		public enum DragMode
		{
			Move,
		}

		public System.Windows.Point startPosition;
		public bool isDrawLine;
		/// <summary>
		/// The default (0,0) point means no previous mouse sample. MouseMV treats it as the first
		/// step of a drag and only records a baseline.
		/// </summary>
		public System.Windows.Point last = new System.Windows.Point();
		/// <summary>
		/// Fractional pixels left over from earlier drag deltas, carried into later moves so slow
		/// drags are not lost to truncation.
		/// </summary>
		private double errX, errY;
		public bool lastStartIsLeft, lastStartIsTop;
		public bool lockv;
		public bool subX;
		public bool subY;
		private Point point;
		private double scalingFactor1;
		private static Dictionary<Type, Rectangle> offsets =
			new Dictionary<Type, Rectangle>()
			{
				[typeof(StepDrawingShape)] = new Rectangle(0, 0, 5, 5),
			};

		public Point Point
		{
			get => point;
			protected set
			{
				point = value;
			}
		}

		public BaseShape Shape;
		public Image Full;
		public uint BigX { get; set; }
		public bool Resizable { get; private set; }

		public bool firstAdd = true;
		/// <summary>
		/// Half-width of the square of pixels hitdetect scans around the cursor.
		/// </summary>
		private int hitscanr = 20;

		public bool fromEditorWindow { get; set; }

		public bool differentScalingFactors { get; set; }
		public System.Drawing.Bitmap Shown;
		public bool TwoPoint { get; private set; }
		public System.Drawing.Rectangle imageOffset = default;
		private System.Windows.Media.ScaleTransform ParentScale;

		public double scalingFactor
		{
			get => scalingFactor1;
			set { scalingFactor1 = value; }
		}

		public double alternativeScalingFactor { get; set; }
		public bool isDrag = false;
		public event EventHandler Deleted;
		public event EventHandler ShapeClicked;
		public bool Clicked { get; set; }
		public bool Dragged { get; set; }
		public bool ToolBarHiddenManually { get; set; }
		/// <summary>
		/// Maps each ink Stroke to its recorded points and its color and size. Strokes removed by
		/// the eraser are dropped from this map.
		/// </summary>
		public Dictionary<Stroke, KeyValuePair<IReadOnlyList<System.Drawing.Point>, KeyValuePair<System.Drawing.Color,int>>> strokes
		{
			get; set;
		}

		public FreehandShape(Image image, System.Windows.Shapes.Rectangle rect, Point point, BaseShape shape, bool resizable = true,
			ScaleTransform parentScale = null, bool twoPoint = false, uint bigX = 96u,
			bool differentScalingFactors = false, double scalingFactor = 1, bool fromEditorWindow = false,
			Dictionary<Stroke, KeyValuePair<IReadOnlyList<System.Drawing.Point>, KeyValuePair<System.Drawing.Color, int>>> strokes = null
			)
		{
			InitializeComponent();


			// Given strokes, the control restores a saved drawing and opens in stroke-erase mode.
			// Without them it sets up a pen whose color and width come from the shape's border.
			if (strokes != null)
			{
				
				this.strokes = strokes;
				// Each restored drawing gets the next z-index from the shared App counter, so it
				// sits above earlier ones.
				App.FreehandZIndex++;
				Panel.SetZIndex(this, App.FreehandZIndex);
				this.drawingCanvas.StrokeErased += DrawingCanvas_StrokeErased;
				foreach (var stroke in strokes)
				{
					this.drawingCanvas.Strokes.Add(stroke.Key);
					((shape as FreehandDrawingShape).positions).Add(new KeyValuePair<List<Point>, KeyValuePair<Color, int>>(
					stroke.Value.Key.ToList(), new KeyValuePair<Color,int>(stroke.Value.Value.Key, stroke.Value.Value.Value)));
				}

				drawingCanvas.EditingMode = InkCanvasEditingMode.EraseByStroke;
				// The ink canvas is 40 units smaller than the rectangle in each dimension. This
				// matches the 20-unit shift applied to the position below.
				drawingCanvas.Height = rect.Height - 40;
				drawingCanvas.Width = rect.Width - 40;


			}
			else {
				drawingCanvas.Cursor = System.Windows.Input.Cursors.Pen;
				this.drawingCanvas.UseCustomCursor = true;
				this.drawingCanvas.MoveEnabled = true;
				this.drawingCanvas.DefaultDrawingAttributes.Color = ((FreehandDrawingShape)shape).BorderColor.ToMediaColor();
				drawingCanvas.DefaultDrawingAttributes.IgnorePressure = true;
				this.drawingCanvas.DefaultDrawingAttributes.Width = ((FreehandDrawingShape)shape).BorderSize;
				this.drawingCanvas.DefaultDrawingAttributes.Height = ((FreehandDrawingShape)shape).BorderSize;
				drawingCanvas.Height = rect.Height - 40;
				drawingCanvas.Width = rect.Width - 40;

			}
			drawingCanvas.Background = System.Windows.Media.Brushes.Transparent;
			Shape = shape;
			Shape.scalingFactor = scalingFactor;
			this.fromEditorWindow = fromEditorWindow;
			if (this.fromEditorWindow)
			{
				// From the editor window, the real factor is kept for scaling drag deltas, while
				// drawing and bitmap sizing use 1.
				this.alternativeScalingFactor = scalingFactor;
				scalingFactor = 1;
			}


			this.scalingFactor = scalingFactor;

			this.differentScalingFactors = differentScalingFactors;
			Full = image;
			ParentScale = parentScale;

			if (strokes == null)
			{
				Update(new Point(point.X + 20, point.Y + 20));
			}
			else
			{
				Update(new Point(point.X + 20, point.Y + 20));
			}
		}

		private void DrawingCanvas_StrokeErased(object sender, RoutedEventArgs e)
		{
			(Shape as FreehandDrawingShape).positions.Clear();
			List<Stroke> stayOut = new List<Stroke>();
			// Erasing the last stroke raises Deleted instead of leaving an empty control.
			if (this.drawingCanvas.Strokes.Count == 0) {
				this.Deleted?.Invoke(this, null);
				return;
			}
			foreach (var stroke in strokes)
			{
				if (this.drawingCanvas.Strokes.Contains(stroke.Key))
				{
					(Shape as FreehandDrawingShape).positions.Add(
					new KeyValuePair<List<Point>, KeyValuePair<Color, int>>(
					stroke.Value.Key.ToList(), new KeyValuePair<Color, int>(stroke.Value.Value.Key, stroke.Value.Value.Value)));
				}
				else
				{
					stayOut.Add(stroke.Key);
				}

			}
			// Erased strokes are removed after the loop, because the dictionary cannot change
			// while it is being enumerated.
			foreach (Stroke stroke in stayOut)
			{
				strokes.Remove(stroke);
			}
		}

		~FreehandShape()
		{
			Dispose();
		}

		public void Update(Point point)
		{


			Point = point;


			// Point is given in parent canvas units and becomes the control's left and top.
			Canvas.SetLeft(this, point.X);
			Canvas.SetTop(this, point.Y);

		}

		public void Redraw()
		{
			Shown?.Dispose();
			int width;
			int height;

			// Ten units are added to each side so Draw has a 5-unit margin all round. For example,
			// a 100x50 rectangle at scaling 1.5 gives a 165x90 bitmap, shifted by (int)7.5 = 7
			// pixels.
			width = (Shape.Rectangle.Width + 10);
			height = (Shape.Rectangle.Height + 10);
			Shown = new Bitmap((int)(width * scalingFactor), (int)(height * scalingFactor));
			using (var imgGfx = Graphics.FromImage(Shown))
			{
				imgGfx.TranslateTransform((int)(5 * scalingFactor), (int)(5 * scalingFactor));
				Draw(imgGfx);
			}
		}

		public void Draw(Graphics g)
		{
			(Shape as BaseDrawingShape).Draw(g, (float)scalingFactor);
		}
		public void Update(bool applyImage = false)
		{
			// Redraw refreshes Shown, the bitmap that hitdetect reads. A copy is then drawn back
			// down at unscaled size.
			Redraw();
			using (var finalImage = new Bitmap((int)(Shown.Width / scalingFactor),
				(int)(Shown.Height / scalingFactor)))
			using (var finalImageGfx = Graphics.FromImage(finalImage))
			{
				finalImageGfx.InterpolationMode =
					System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				finalImageGfx.DrawImage(Shown, 0, 0, (int)(Shown.Width / scalingFactor),
					(int)(Shown.Height / scalingFactor));
			}
		}

		public void MainLMBDown(object s, MouseButtonEventArgs e)
		{
			ShapeClicked?.Invoke(this, e);
			// Double clicks are marked handled, but a drag can still begin from them.
			if (e.ClickCount >= 2)
			{
				e.Handled = true;
			}

			// The Hand cursor is set only by MouseMV when hitdetect finds drawn pixels, so drags
			// start only over visible ink.
			if (this.Cursor == System.Windows.Input.Cursors.Hand)
			{
				this.DragStart(s, e, DragMode.Move, true);
			}
		}

		public void DrawLineStart(object s, MouseButtonEventArgs e)
		{
			isDrawLine = true;
			this.CaptureMouse();
		}

		public void DragStart(object s, MouseButtonEventArgs e, DragMode drg, bool force = false)
		{
			// Without force, the event is left unhandled and no drag begins.
			if (!force)
			{
				e.Handled = false;
				return;
			}

			isDrag = true;
			e.Handled = true;
			this.CaptureMouse();
		}

		public void LMBUp(object s, MouseButtonEventArgs e)
		{
			DragStop(s, e);
		}

		internal void InvokeClick()
		{
			ShapeClicked?.Invoke(this, null);
		}

		public void DragStop(object s, MouseButtonEventArgs e)
		{

			Dragged = true;
			isDrag = false;
			this.ReleaseMouseCapture();
			Update(false);
			// Resetting last makes the next drag's first mouse move a baseline-only sample.
			last = new System.Windows.Point();
			e.Handled = true;
		}

		public void DrawLineStop(object s, MouseButtonEventArgs e)
		{
			isDrawLine = false;
			this.ReleaseMouseCapture();
			last = new System.Windows.Point();
		}

		public void Apply(Image img)
		{
			isDrag = false;
			using (Graphics imgGfx = Graphics.FromImage(img))
			{
				// Point is in unscaled units, so it is scaled before imageOffset is added.
				imgGfx.TranslateTransform(
					(float)(Point.X * scalingFactor + this.imageOffset.X), (float)(Point.Y * scalingFactor + this.imageOffset.Y));
				Draw(imgGfx);
			}
		}

		public void RemoveInkCanvas()
		{
			isDrag = false;
			// Clears the ink, then redraws Shown from the shape data.
			drawingCanvas.Strokes.Clear();
			Update(true);
		}

		public bool hitdetect(MouseEventArgs e)
		{
			System.Windows.Point point = e.GetPosition(this);
			int x = (int)point.X;
			int y = (int)point.Y;
			for (int i = -hitscanr; i <= hitscanr; i++)
			{
				for (int j = -hitscanr; j <= hitscanr; j++)
				{
					int mx = x + i + hitscanr;
					// The shift by hitscanr lines up control coordinates with the bitmap. For
					// example, cursor (0,0) scans pixels 0 to 40 on each axis.
					int my = y + j + hitscanr;
					if (0 <= mx && mx < Shown.Width && 0 <= my && my < Shown.Height)
					{
						if (Shown.GetPixel(mx, my).A > 0)
						{
							e.Handled = false;
							return true;
						}
					}
				}
			}

			return false;
		}

		public void MouseMV(object s, MouseEventArgs e)
		{
			MouseMV(s, e, false);
		}

		private Rectangle RectToRectangle(Rect rect)
		{
			return new Rectangle()
			{
				Width = (int)rect.Width,
				Height = (int)rect.Height
			};
		}

		private void drawingCanvas_MouseMove(object sender, MouseEventArgs e)
		{
			// An eraser drag is no stroke, so only the pen records points.
			if (e.LeftButton == MouseButtonState.Pressed && drawingCanvas.EditingMode == InkCanvasEditingMode.Ink)
			{
				var position = e.GetPosition(drawingCanvas);

				// The first sample creates the stroke entry with the current border color and
				// size. Later samples are all appended to that first entry.
				if ((Shape as FreehandDrawingShape).positions.Count == 0)
				{
					var points = new List<Point>();
					// Canvas positions are stored scaled. For example, (10.7, 4.2) at scaling 2
					// becomes (21, 8).
					points.Add(new Point((int)(position.X * scalingFactor), (int)(position.Y * scalingFactor)));
					(Shape as FreehandDrawingShape).positions.Add(new KeyValuePair<List<Point>, KeyValuePair<Color,int>>(
						points,
						new KeyValuePair<Color, int>(
							(Shape as FreehandDrawingShape).BorderColor,
							(Shape as FreehandDrawingShape).BorderSize
							)
						));
				}
				else
				{

					var point = new Point((int)(position.X * scalingFactor), (int)(position.Y * scalingFactor));
					(Shape as FreehandDrawingShape).positions.First().Key.Add(point);
				}
			}
		}

		public System.Windows.Point PointToScreenCorrected(System.Windows.Point point)
		{
			var screenPoint = this.PointToScreen(point);
			// Subtracting the virtual screen origin makes the coordinates relative to the top-left
			// of the whole desktop. With a monitor at Left = -1920, X grows by 1920.
			screenPoint.X -= System.Windows.Forms.SystemInformation.VirtualScreen.Left;
			screenPoint.Y -= System.Windows.Forms.SystemInformation.VirtualScreen.Top;
			return screenPoint;
		}

		public void MouseMV(object s, System.Windows.Input.MouseEventArgs e, bool ext = false)
		{
			var canvasRef = s as InkCanvas;
			// A drag is followed only for events from an InkCanvas, or when a caller passes ext.
			if (isDrag && (canvasRef != null || ext))
			{
				System.Windows.Point current = PointToScreenCorrected(Mouse.GetPosition(this));
				// The first move after a drag starts records only the baseline and clears the
				// fraction and lock state.
				if (last.Equals(new System.Windows.Point()))
				{
					last = current;
					lastStartIsLeft = false;
					lastStartIsTop = false;
					errX = 0;
					errY = 0;
					lockv = false;
					return;
				}

				// Screen deltas are divided by the factor in use, so the control follows the
				// cursor in canvas units.
				System.Windows.Vector difference = current - last;
				if (fromEditorWindow)
				{
					difference.X = difference.X / alternativeScalingFactor;
					difference.Y = difference.Y / alternativeScalingFactor;
				}
				else
				{
					difference.X = difference.X / scalingFactor;
					difference.Y = difference.Y / scalingFactor;
				}

				last = current;

				Point newPoint = new Point(Point.X, Point.Y);
				int intX = (int)difference.X;
				int intY = (int)difference.Y;
				// Whole units move at once and the fraction is stored. For example, deltas of 2.6
				// and 2.6 give moves of 2 and then 3, leaving errX at 0.2. A delta of -2.6 gives
				// -2 with errX at -0.6.
				errX += difference.X - (Math.Sign(difference.X) * Math.Floor(Math.Abs(difference.X)));
				errY += difference.Y - (Math.Sign(difference.Y) * Math.Floor(Math.Abs(difference.Y)));
				intX += Math.Sign(errX) * (int)Math.Floor(Math.Abs(errX));
				intY += Math.Sign(errY) * (int)Math.Floor(Math.Abs(errY));
				errX -= (Math.Sign(errX) * (int)Math.Floor(Math.Abs(errX)));
				errY -= (Math.Sign(errY) * (int)Math.Floor(Math.Abs(errY)));
				newPoint = new Point(Point.X + intX, Point.Y + intY);
				lockv = true;
				Rectangle offset =
				Shape.Rectangle;
				// The shape rectangle's origin, scaled, is added to the control position and
				// passed negated to Shape.Move. For example, X = 10 at scaling 2 shifts the
				// control by +20 and calls Move(-20, ...).
				offset.X = (int)(offset.X * scalingFactor);
				offset.Y = (int)(offset.Y * scalingFactor);
				newPoint = new Point(newPoint.X + offset.X, newPoint.Y + offset.Y);
				Shape.Move(-offset.X, -offset.Y);
				this.Update(newPoint);
			}
			else
			{
				// Outside a drag, the hit test only picks the cursor, and the event is always left
				// unhandled so it keeps routing.
				if (!this.hitdetect(e))
				{
					e.Handled = false;
					this.Cursor = System.Windows.Input.Cursors.Arrow;
				}
				else
				{
					e.Handled = false;
					this.Cursor = System.Windows.Input.Cursors.Hand;
				}
			}
		}

		public void Dispose()
		{
			// Only the Shown bitmap is released. The finalizer calls this too, and a second call
			// is harmless because Shown is null-checked.
			Shown?.Dispose();
		}
	}
}
