// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): themes, palette and ViewModelBase. The plain WPF
// controls of this stand-in keep the chosen theme and palette but are not restyled by them.
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    public class Theme
    {
    }

    public class FluentTheme : Theme
    {
    }

    public class Windows8Theme : Theme
    {
    }

    public static class StyleManager
    {
        private static readonly DependencyProperty ThemeProperty = DependencyProperty.RegisterAttached("Theme", typeof(Theme), typeof(StyleManager));

        public static Theme ApplicationTheme { get; set; }

        public static void SetTheme(DependencyObject element, Theme theme) => element.SetValue(ThemeProperty, theme);
    }

    public class FluentPalette
    {
        public static FluentPalette Palette { get; } = new FluentPalette();

        public Color AccentColor { get; set; }
        public Color MainColor { get; set; }
        public Color AccentPressedColor { get; set; }
        public Color PressedColor { get; set; }
    }

    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
