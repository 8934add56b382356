using System.Windows;
using System.Windows.Controls;

namespace DrataFen.Extensions
{
    public static class UIElementExtensions
    {
        public static void SetLeft(this UIElement element, double left)
        {
            Canvas.SetLeft(element, left);
        }

        public static void SetTop(this UIElement element, double top)
        {
            Canvas.SetTop(element, top);
        }
    }
}
