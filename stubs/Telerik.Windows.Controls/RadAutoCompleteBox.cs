// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): RadAutoCompleteBox as a text box with a drop-down
// list of the items whose text contains the typed text (single selection); RadButton as a plain Button.
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    public enum AutoCompleteSelectionMode
    {
        Single
    }

    public class RadButton : Button
    {
    }

    public class RadAutoCompleteBox : ContentControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(RadAutoCompleteBox));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(RadAutoCompleteBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));
        public static readonly RoutedEvent SelectionChangedEvent = Selector.SelectionChangedEvent.AddOwner(typeof(RadAutoCompleteBox));

        private readonly TextBox text = new TextBox();
        private readonly ListBox list = new ListBox { MaxHeight = 250 };
        private readonly Popup popup;
        private bool settingText;

        public RadAutoCompleteBox()
        {
            popup = new Popup { Child = list, PlacementTarget = text, StaysOpen = false };
            var root = new Grid();
            root.Children.Add(text);
            root.Children.Add(popup);
            Content = root;
            Focusable = true;
            IsTabStop = false;
            text.TextChanged += Text_TextChanged;
            text.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Down && list.HasItems)
                {
                    list.SelectedIndex = 0;
                    (list.ItemContainerGenerator.ContainerFromIndex(0) as UIElement)?.Focus();
                }
            };
            list.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    Choose();
                }
            };
            list.PreviewMouseLeftButtonUp += (s, e) =>
            {
                if (ItemsControl.ContainerFromElement(list, (DependencyObject)e.OriginalSource) != null)
                {
                    Choose();
                }
            };
        }

        public event SelectionChangedEventHandler SelectionChanged
        {
            add => AddHandler(SelectionChangedEvent, value);
            remove => RemoveHandler(SelectionChangedEvent, value);
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public string DisplayMemberPath { get; set; }

        /// <summary>
        /// SelectionMode is stored but has no effect in this stub, which only ever selects one
        /// item; Telerik's RadAutoCompleteBox also supports selecting several items.
        /// </summary>
        public AutoCompleteSelectionMode SelectionMode { get; set; }

        public string SearchText
        {
            get => text.Text;
            set => SetText(value);
        }

        public bool IsDropDownOpen => popup.IsOpen;

        /// <summary>True while the user works in the box: it has the keyboard focus or the mouse is over it.</summary>
        public bool IsHighlighted => IsKeyboardFocusWithin || IsMouseOver;

        /// <summary>Fills the drop-down with the items whose text contains searchText and opens it if any match.</summary>
        public void Populate(string searchText)
        {
            var matches = ItemsSource?.Cast<object>().Where(i => TextOf(i).IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) >= 0).ToList();
            list.DisplayMemberPath = DisplayMemberPath;
            list.ItemsSource = matches;
            popup.MinWidth = ActualWidth;
            popup.IsOpen = matches?.Count > 0;
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this)
            {
                text.Focus();
            }
        }

        private void Text_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (settingText)
            {
                return;
            }
            if (SelectedItem != null && TextOf(SelectedItem) != text.Text)
            {
                settingText = true;
                SetCurrentValue(SelectedItemProperty, null);
                settingText = false;
            }
            Populate(text.Text);
        }

        private void Choose()
        {
            if (list.SelectedItem == null)
            {
                return;
            }
            popup.IsOpen = false;
            text.Focus();
            SetCurrentValue(SelectedItemProperty, list.SelectedItem);
        }

        private void SetText(string value)
        {
            settingText = true;
            text.Text = value;
            text.CaretIndex = text.Text.Length;
            settingText = false;
        }

        private string TextOf(object item)
        {
            var value = string.IsNullOrEmpty(DisplayMemberPath) ? item : item.GetType().GetProperty(DisplayMemberPath)?.GetValue(item);
            return value?.ToString() ?? string.Empty;
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (RadAutoCompleteBox)d;
            if (!box.settingText)
            {
                box.SetText(e.NewValue == null ? string.Empty : box.TextOf(e.NewValue));
            }
            var removed = e.OldValue == null ? new object[0] : new[] { e.OldValue };
            var added = e.NewValue == null ? new object[0] : new[] { e.NewValue };
            box.RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent, removed, added));
        }
    }
}
