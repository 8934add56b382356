// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): RadCallout and CalloutPopupService show a callout
// in a WPF Popup at its placement target. The enums hold the names the code uses (Top, Scaling and ScaleFromCenter
// included).
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Telerik.Windows.Controls
{
    public enum CalloutArrowType
    {
        None,
        Top
    }

    public enum CalloutAnimation
    {
        FadeAndScale,
        Scaling,
        ScaleFromCenter
    }

    /// <summary>A bordered content box, with an arrow above it when ArrowType is Top.</summary>
    public class RadCallout : ContentControl
    {
        public static readonly DependencyProperty ArrowTypeProperty = DependencyProperty.Register(nameof(ArrowType), typeof(CalloutArrowType), typeof(RadCallout));

        private static readonly ControlTemplate CalloutTemplate = CreateTemplate();

        public RadCallout()
        {
            Template = CalloutTemplate;
        }

        public CalloutArrowType ArrowType
        {
            get => (CalloutArrowType)GetValue(ArrowTypeProperty);
            set => SetValue(ArrowTypeProperty, value);
        }

        private static ControlTemplate CreateTemplate()
        {
            var arrow = new FrameworkElementFactory(typeof(Path), "arrow");
            arrow.SetValue(Path.DataProperty, Geometry.Parse("M0,10 L10,0 L20,10 Z"));
            arrow.SetValue(Shape.FillProperty, new TemplateBindingExtension(BackgroundProperty));
            arrow.SetValue(DockPanel.DockProperty, Dock.Top);
            arrow.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            border.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            var root = new FrameworkElementFactory(typeof(DockPanel));
            root.AppendChild(arrow);
            root.AppendChild(border);
            var template = new ControlTemplate(typeof(RadCallout)) { VisualTree = root };
            template.Triggers.Add(new Trigger { Property = ArrowTypeProperty, Value = CalloutArrowType.None, Setters = { new Setter(VisibilityProperty, Visibility.Collapsed, "arrow") } });
            return template;
        }
    }

    public class CalloutPopupSettings
    {
        public PlacementMode Placement { get; set; } = PlacementMode.Bottom;
        public double ShowAnimationDuration { get; set; }
        public double CloseAnimationDuration { get; set; }
        public CalloutAnimation ShowAnimationType { get; set; }
        public CalloutAnimation CloseAnimationType { get; set; }
        public bool AutoClose { get; set; } = true;
        public bool MoveWithPlacementTargetParentWindow { get; set; }
        public bool AutoCenter { get; set; }
    }

    /// <summary>
    /// Opens callouts in popups. PopupOpened and PopupClosed are raised on the placement target, so they bubble to
    /// the window that holds it; the callout is the event's source.
    /// </summary>
    public static class CalloutPopupService
    {
        public static readonly RoutedEvent PopupOpenedEvent = EventManager.RegisterRoutedEvent("PopupOpened", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CalloutPopupService));
        public static readonly RoutedEvent PopupClosedEvent = EventManager.RegisterRoutedEvent("PopupClosed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CalloutPopupService));

        private static readonly List<Popup> OpenPopups = new List<Popup>();

        public static void AddPopupOpenedHandler(UIElement element, RoutedEventHandler handler) => element.AddHandler(PopupOpenedEvent, handler);

        public static void RemovePopupOpenedHandler(UIElement element, RoutedEventHandler handler) => element.RemoveHandler(PopupOpenedEvent, handler);

        public static void AddPopupClosedHandler(UIElement element, RoutedEventHandler handler) => element.AddHandler(PopupClosedEvent, handler);

        public static void RemovePopupClosedHandler(UIElement element, RoutedEventHandler handler) => element.RemoveHandler(PopupClosedEvent, handler);

        /// <summary>Shows the callout at the target; with AutoClose a click outside closes it.</summary>
        public static void Show(RadCallout callout, FrameworkElement placementTarget, CalloutPopupSettings settings)
        {
            // The ShowAnimationType, CloseAnimationType and both duration settings are ignored in
            // this stub, which always uses the plain WPF Popup fade; Telerik's service plays the
            // chosen show and close animations for the given durations.
            var popup = new Popup
            {
                Child = callout,
                PlacementTarget = placementTarget,
                Placement = settings.Placement,
                StaysOpen = !settings.AutoClose,
                AllowsTransparency = true,
                PopupAnimation = PopupAnimation.Fade
            };
            var window = settings.MoveWithPlacementTargetParentWindow ? Window.GetWindow(placementTarget) : null;
            EventHandler follow = (s, e) =>
            {
                popup.HorizontalOffset += 1;
                popup.HorizontalOffset -= 1;
            };
            if (window != null)
            {
                window.LocationChanged += follow;
            }
            popup.Opened += (s, e) =>
            {
                if (settings.AutoCenter)
                {
                    popup.HorizontalOffset = (placementTarget.ActualWidth - callout.ActualWidth) / 2;
                }
                placementTarget.RaiseEvent(new RoutedEventArgs(PopupOpenedEvent, callout));
            };
            popup.Closed += (s, e) =>
            {
                OpenPopups.Remove(popup);
                popup.Child = null;
                if (window != null)
                {
                    window.LocationChanged -= follow;
                }
                placementTarget.RaiseEvent(new RoutedEventArgs(PopupClosedEvent, callout));
            };
            OpenPopups.Add(popup);
            popup.IsOpen = true;
        }

        public static void CloseAll()
        {
            foreach (var popup in OpenPopups.ToArray())
            {
                popup.IsOpen = false;
            }
        }
    }
}
