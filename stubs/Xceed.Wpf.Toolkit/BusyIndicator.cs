// Stand-in for Xceed Extended WPF Toolkit: BusyIndicator shows its content and, while IsBusy, a light overlay
// saying "Please wait..." over it.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class BusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(nameof(IsBusy), typeof(bool), typeof(BusyIndicator));

        private static readonly ControlTemplate BusyTemplate = CreateTemplate();

        public BusyIndicator()
        {
            Template = BusyTemplate;
        }

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        private static ControlTemplate CreateTemplate()
        {
            var busy = new FrameworkElementFactory(typeof(TextBlock));
            // The text is fixed in this stub; Xceed's BusyIndicator shows its BusyContent
            // property, whose default is this same text.
            busy.SetValue(TextBlock.TextProperty, "Please wait...");
            busy.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            busy.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            var overlay = new FrameworkElementFactory(typeof(Border));
            overlay.SetValue(Border.BackgroundProperty, new SolidColorBrush(Color.FromArgb(0xB0, 0xFF, 0xFF, 0xFF)));
            overlay.SetBinding(VisibilityProperty, new Binding(nameof(IsBusy)) { RelativeSource = RelativeSource.TemplatedParent, Converter = new BooleanToVisibilityConverter() });
            overlay.AppendChild(busy);
            var root = new FrameworkElementFactory(typeof(Grid));
            root.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            root.AppendChild(overlay);
            return new ControlTemplate(typeof(BusyIndicator)) { VisualTree = root };
        }
    }
}
