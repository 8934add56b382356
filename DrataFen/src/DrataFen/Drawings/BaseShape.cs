using DrataFen.Enums;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DrataFen.Drawings
{
    /// <summary>
    /// Base of every annotation shape: its kind and the rectangle it covers, in image pixels.
    /// </summary>
    public abstract class BaseShape
    {
        public abstract ShapeType ShapeType { get; }

        public Rectangle Rectangle { get; set; }

        public Point StartPosition { get; set; }

        public Point EndPosition { get; set; }

        public double scalingFactor { get; set; } = 1;

        /// <summary>
        /// Moves the rectangle and both positions by (x, y).
        /// </summary>
        public virtual void Move(int x, int y)
        {
            Rectangle = new Rectangle(Rectangle.X + x, Rectangle.Y + y, Rectangle.Width, Rectangle.Height);
            StartPosition = new Point(StartPosition.X + x, StartPosition.Y + y);
            EndPosition = new Point(EndPosition.X + x, EndPosition.Y + y);
        }

        /// <summary>
        /// Grows the rectangle by (x, y) at its bottom-right corner, or moves its top-left corner
        /// by (x, y) while the bottom-right corner stays.
        /// </summary>
        public virtual void Resize(int x, int y, bool fromBottomRight)
        {
            if (fromBottomRight)
            {
                Rectangle = new Rectangle(Rectangle.X, Rectangle.Y, Rectangle.Width + x, Rectangle.Height + y);
            }
            else
            {
                Rectangle = new Rectangle(Rectangle.X + x, Rectangle.Y + y, Rectangle.Width - x, Rectangle.Height - y);
            }
        }

        public virtual void OnShapePathRequested(GraphicsPath gp, Rectangle rect)
        {
            gp.AddRectangle(rect);
        }
    }
}
