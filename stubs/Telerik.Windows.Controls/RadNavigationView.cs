// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): RadNavigationView as a pane of item buttons beside
// a content area; an item with sub-items opens and closes them, any other item is selected when clicked.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadNavigationView : ContentControl
    {
        private static readonly ControlTemplate ViewTemplate = CreateTemplate();

        public RadNavigationView()
        {
            Template = ViewTemplate;
        }

        public List<RadNavigationViewItem> Items { get; } = new List<RadNavigationViewItem>();

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Items are placed in the pane only when the template is applied, so items added to
            // Items later are not shown in this stub; Telerik's navigation view updates its pane
            // when its items change.
            AddItems((Panel)GetTemplateChild("PART_Pane"), Items);
        }

        internal void Select(RadNavigationViewItem selected) => Deselect(Items, selected);

        private void AddItems(Panel pane, List<RadNavigationViewItem> items)
        {
            foreach (var item in items)
            {
                item.Owner = this;
                pane.Children.Add(item);
                if (item.Items.Count > 0)
                {
                    item.SubItems = new StackPanel { Margin = new Thickness(16, 0, 0, 0), Visibility = Visibility.Collapsed };
                    AddItems(item.SubItems, item.Items);
                    pane.Children.Add(item.SubItems);
                }
            }
        }

        private static void Deselect(List<RadNavigationViewItem> items, RadNavigationViewItem selected)
        {
            foreach (var item in items)
            {
                if (item != selected)
                {
                    item.IsSelected = false;
                }
                Deselect(item.Items, selected);
            }
        }

        private static ControlTemplate CreateTemplate()
        {
            var pane = new FrameworkElementFactory(typeof(StackPanel), "PART_Pane");
            var scroll = new FrameworkElementFactory(typeof(ScrollViewer));
            scroll.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            scroll.SetValue(DockPanel.DockProperty, Dock.Left);
            scroll.AppendChild(pane);
            var root = new FrameworkElementFactory(typeof(DockPanel));
            root.AppendChild(scroll);
            root.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            return new ControlTemplate(typeof(RadNavigationView)) { VisualTree = root };
        }
    }

    /// <summary>A navigation button; its Click is the Button click event, so raising ButtonBase.ClickEvent reaches it.</summary>
    public class RadNavigationViewItem : Button
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(RadNavigationViewItem),
            new PropertyMetadata(false, (d, e) => ((RadNavigationViewItem)d).OnIsSelectedChanged()));

        internal RadNavigationView Owner;
        internal Panel SubItems;

        public RadNavigationViewItem()
        {
            HorizontalContentAlignment = HorizontalAlignment.Left;
        }

        public List<RadNavigationViewItem> Items { get; } = new List<RadNavigationViewItem>();

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        protected override void OnClick()
        {
            if (SubItems != null)
            {
                SubItems.Visibility = SubItems.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            }
            else
            {
                IsSelected = true;
            }
            base.OnClick();
        }

        private void OnIsSelectedChanged()
        {
            FontWeight = IsSelected ? FontWeights.Bold : FontWeights.Normal;
            if (IsSelected)
            {
                Owner?.Select(this);
            }
        }
    }
}
