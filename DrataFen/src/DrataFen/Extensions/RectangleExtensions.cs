using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace DrataFen.Extensions
{
    public static class RectangleExtensions
    {
        public static Rectangle LocationOffset(this Rectangle rect, Point offset)
        {
            return new Rectangle(rect.X + offset.X, rect.Y + offset.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// The smallest rectangle that holds every point.
        /// </summary>
        public static Rectangle CreateRectangle(IEnumerable<Point> points)
        {
            return Rectangle.FromLTRB(points.Min(p => p.X), points.Min(p => p.Y), points.Max(p => p.X), points.Max(p => p.Y));
        }
    }
}
