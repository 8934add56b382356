// Stand-in for Xceed Extended WPF Toolkit: ColorPicker as a colour swatch button that opens a drop-down of a few
// standard colours.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    public class ColorPicker : ContentControl
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(nameof(SelectedColor), typeof(Color?), typeof(ColorPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(ColorPicker),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent(nameof(SelectedColorChanged), RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<Color?>), typeof(ColorPicker));

        /// <summary>
        /// Only these nine fixed colours can be picked in this stub; Xceed's ColorPicker also
        /// offers available and recent colours and an advanced mode for choosing any colour.
        /// </summary>
        private static readonly Color[] StandardColors =
        {
            Colors.Black, Colors.White, Colors.Gray, Colors.Red, Colors.Orange, Colors.Yellow, Colors.Green, Colors.Blue, Colors.Purple
        };

        private readonly ToggleButton swatch = new ToggleButton { MinWidth = 40, MinHeight = 20 };

        public ColorPicker()
        {
            swatch.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(IsOpen)) { Source = this, Mode = BindingMode.TwoWay });
            var colors = new WrapPanel { Width = 3 * 28, Background = Brushes.White };
            foreach (var color in StandardColors)
            {
                var button = new Button { Width = 24, Height = 24, Margin = new Thickness(2), Background = new SolidColorBrush(color) };
                button.Click += (s, e) =>
                {
                    SetCurrentValue(SelectedColorProperty, color);
                    SetCurrentValue(IsOpenProperty, false);
                };
                colors.Children.Add(button);
            }
            var popup = new Popup { Child = new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = colors }, PlacementTarget = swatch, StaysOpen = false };
            popup.SetBinding(Popup.IsOpenProperty, new Binding(nameof(IsOpen)) { Source = this, Mode = BindingMode.TwoWay });
            var root = new Grid();
            root.Children.Add(swatch);
            root.Children.Add(popup);
            Content = root;
        }

        public event RoutedPropertyChangedEventHandler<Color?> SelectedColorChanged
        {
            add => AddHandler(SelectedColorChangedEvent, value);
            remove => RemoveHandler(SelectedColorChangedEvent, value);
        }

        public Color? SelectedColor
        {
            get => (Color?)GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (ColorPicker)d;
            picker.swatch.Background = new SolidColorBrush((Color?)e.NewValue ?? Colors.Transparent);
            picker.RaiseEvent(new RoutedPropertyChangedEventArgs<Color?>((Color?)e.OldValue, (Color?)e.NewValue, SelectedColorChangedEvent));
        }
    }
}
