// Stand-in for MahApps.Metro (MahApps.Metro.Controls): MetroWindow, Tile and NumericUpDown in plain WPF.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }

    public class Tile : Button
    {
    }

    /// <summary>A text box for a number with + and - buttons that step it by 1.</summary>
    public class NumericUpDown : ContentControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double?), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public double? Value
        {
            get => (double?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public NumericUpDown()
        {
            var text = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };
            text.SetBinding(TextBox.TextProperty, new Binding(nameof(Value)) { Source = this, Mode = BindingMode.TwoWay });
            var panel = new DockPanel();
            panel.Children.Add(StepButton("+", 1));
            panel.Children.Add(StepButton("-", -1));
            panel.Children.Add(text);
            Content = panel;
        }

        private RepeatButton StepButton(string label, double step)
        {
            var button = new RepeatButton { Content = label, Width = 20 };
            DockPanel.SetDock(button, Dock.Right);
            button.Click += (s, e) => SetCurrentValue(ValueProperty, (Value ?? 0) + step);
            return button;
        }
    }
}
