// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): RadBusyIndicator shows its content and, while
// IsBusy, a light overlay with BusyContent over it.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public class RadBusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(nameof(IsBusy), typeof(bool), typeof(RadBusyIndicator));
        public static readonly DependencyProperty BusyContentProperty = DependencyProperty.Register(nameof(BusyContent), typeof(object), typeof(RadBusyIndicator),
            new PropertyMetadata("Loading..."));

        private static readonly ControlTemplate BusyTemplate = CreateTemplate();

        public RadBusyIndicator()
        {
            Template = BusyTemplate;
        }

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public object BusyContent
        {
            get => GetValue(BusyContentProperty);
            set => SetValue(BusyContentProperty, value);
        }

        private static ControlTemplate CreateTemplate()
        {
            var busy = new FrameworkElementFactory(typeof(ContentPresenter));
            busy.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(BusyContentProperty));
            busy.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            busy.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            var overlay = new FrameworkElementFactory(typeof(Border));
            // The overlay in this stub shows only BusyContent on a light background and appears as
            // soon as IsBusy is true; Telerik's indicator also shows an animated progress
            // indicator.
            overlay.SetValue(Border.BackgroundProperty, new SolidColorBrush(Color.FromArgb(0xB0, 0xFF, 0xFF, 0xFF)));
            overlay.SetBinding(VisibilityProperty, new Binding(nameof(IsBusy)) { RelativeSource = RelativeSource.TemplatedParent, Converter = new BooleanToVisibilityConverter() });
            overlay.AppendChild(busy);
            var root = new FrameworkElementFactory(typeof(Grid));
            root.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            root.AppendChild(overlay);
            return new ControlTemplate(typeof(RadBusyIndicator)) { VisualTree = root };
        }
    }
}
