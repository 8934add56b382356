/*
 * Part of the region recording window that wires up hotkey editing, recording options, step-number
 * checking, drawing-tool reset and the send popups. Each hotkey button builds a new
 * RecordingHotKeys view inside a transparent RadCallout, shows it just below the clicked button,
 * and keeps it in the radcallout field, replacing any earlier reference. The checkbox and slider
 * handlers write straight into static AppConfig fields, and the sliders do so only once IsInit is
 * true. CleanShapeProv leaves exactly one subscription of each mouse handler and clears any active
 * shape provider. The two send handlers act only in the Recorded state: they switch State and then
 * close the window.
 */
using DrataFen.Config;
using DrataFen.Drawings;
using DrataFen.Helpers;
using DrataFen.Windows.Childwindows;
using DrataFen.Windows.Controls;
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using DrataFen.Hotkey;
using Telerik.Windows.Controls;
using static System.Net.Mime.MediaTypeNames;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Application = System.Windows.Application;
using Brushes = System.Windows.Media.Brushes;
using Cursor = System.Windows.Input.Cursor;
using Solvivia.SiliconCore.TeamsIntegration.Models;
using Color = System.Windows.Media.Color;
using static DrataFen.Config.AppConfig;
using Zalsavex.CallApplication.OutlookAddin.Models;
using CredentialManagement;
using Xceed.Wpf.Toolkit;

namespace DrataFen.Windows
{
    public partial class RegionRecordWindow : Window
    {
        /// <summary>
        /// Numeric state codes from 0 to 6, in order from ready to share; being static readonly
        /// rather than const, they are read at run time instead of being copied into calling code.
        /// </summary>
        public static readonly int STATE_READY = 0;
        public static readonly int STATE_INTERMEDIATE = 1;
        public static readonly int STATE_SELECTED = 2;
        public static readonly int STATE_RECORDING = 3;
        public static readonly int STATE_RECORDED = 4;
        public static readonly int STATE_SAVE = 5;
        public static readonly int STATE_SHARE = 6;
        /// <summary>
        /// Opens the general hotkey view, built with only the window and no HotkeyType, under the
        /// settings button.
        /// </summary>
        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            var content = new RecordingHotKeys(this);
            // The transparent background and border leave only the content's own look visible, and
            // the top arrow points up at the button, since the callout is placed below it.
            radcallout = new RadCallout
            {
                Background = Brushes.Transparent,
                BorderBrush = Brushes.Transparent,
                BorderThickness = new Thickness(1),
                Content = content,
                ArrowType = CalloutArrowType.Top
            };

            // AutoClose is off, so the callout does not dismiss itself;
            // MoveWithPlacementTargetParentWindow keeps it attached to the button when the window
            // moves.
            CalloutPopupSettings settings = new CalloutPopupSettings
            {
                Placement = PlacementMode.Bottom,
                ShowAnimationDuration = 0.1,
                CloseAnimationDuration = 0.1,
                MoveWithPlacementTargetParentWindow = true,
                AutoCenter = true,
                ShowAnimationType = CalloutAnimation.ScaleFromCenter,
                CloseAnimationType = CalloutAnimation.ScaleFromCenter,
                AutoClose = false
            };
            CalloutPopupService.Show(radcallout, btnSettings, settings);
        }
        /// <summary>
        /// Same callout as the settings button, but the view is built for the stop-recording hotkey
        /// and anchored to its own edit button.
        /// </summary>
        private void btnEditStopRecordHotKey_Click(object sender, RoutedEventArgs e)
        {
            var content = new RecordingHotKeys(HotkeyType.StopRecordingHotKeyType, this);
            radcallout = new RadCallout
            {
                Background = Brushes.Transparent,
                BorderBrush = Brushes.Transparent,
                BorderThickness = new Thickness(1),
                Content = content,
                ArrowType = CalloutArrowType.Top
            };

            CalloutPopupSettings settings = new CalloutPopupSettings
            {
                Placement = PlacementMode.Bottom,
                ShowAnimationDuration = 0.1,
                CloseAnimationDuration = 0.1,
                MoveWithPlacementTargetParentWindow = true,
                AutoCenter = true,
                ShowAnimationType = CalloutAnimation.ScaleFromCenter,
                CloseAnimationType = CalloutAnimation.ScaleFromCenter,
                AutoClose = false
            };

            // Show the RadCallout
            CalloutPopupService.Show(radcallout, btnEditStopRecordHotKey, settings);
        }
        /// <summary>
        /// Same callout pattern, with the view built for the start-recording hotkey and anchored to
        /// btnEditRecordHotKey.
        /// </summary>
        private void btnEditRecordHotKey_Click(object sender, RoutedEventArgs e)
        {
            var content = new RecordingHotKeys(HotkeyType.RecordingHotKeyType, this);
            radcallout = new RadCallout
            {
                Background = Brushes.Transparent,
                BorderBrush = Brushes.Transparent,
                BorderThickness = new Thickness(1),
                Content = content,
                ArrowType = CalloutArrowType.Top
            };

            CalloutPopupSettings settings = new CalloutPopupSettings
            {
                Placement = PlacementMode.Bottom,
                ShowAnimationDuration = 0.1,
                CloseAnimationDuration = 0.1,
                MoveWithPlacementTargetParentWindow = true,
                AutoCenter = true,
                ShowAnimationType = CalloutAnimation.ScaleFromCenter,
                CloseAnimationType = CalloutAnimation.ScaleFromCenter,
                AutoClose = false
            };

            // Show the RadCallout
            CalloutPopupService.Show(radcallout, btnEditRecordHotKey, settings);
        }
        /// <summary>
        /// Same callout pattern, with the view built for the show/hide-tools hotkey.
        /// </summary>
        private void btnShowHideToolsHotKey_Click(object sender, RoutedEventArgs e)
        {
            var content = new RecordingHotKeys(HotkeyType.ShowHideHotKeyType, this);
            radcallout = new RadCallout
            {
                Background = Brushes.Transparent,
                BorderBrush = Brushes.Transparent,
                BorderThickness = new Thickness(1),
                Content = content,
                ArrowType = CalloutArrowType.Top
            };

            CalloutPopupSettings settings = new CalloutPopupSettings
            {
                Placement = PlacementMode.Bottom,
                ShowAnimationDuration = 0.1,
                CloseAnimationDuration = 0.1,
                MoveWithPlacementTargetParentWindow = true,
                AutoCenter = true,
                ShowAnimationType = CalloutAnimation.ScaleFromCenter,
                CloseAnimationType = CalloutAnimation.ScaleFromCenter,
                AutoClose = false
            };

            // Show the RadCallout
            CalloutPopupService.Show(radcallout, btnShowHideToolsHotKey, settings);
        }
        /// <summary>
        /// Same callout pattern, with the view built for the pause-recording hotkey.
        /// </summary>
        private void btnPauseRecordingHotKey_Click(object sender, RoutedEventArgs e)
        {
            var content = new RecordingHotKeys(HotkeyType.PauseRecordingHotKeyType, this);
            radcallout = new RadCallout
            {
                Background = Brushes.Transparent,
                BorderBrush = Brushes.Transparent,
                BorderThickness = new Thickness(1),
                Content = content,
                ArrowType = CalloutArrowType.Top
            };

            CalloutPopupSettings settings = new CalloutPopupSettings
            {
                Placement = PlacementMode.Bottom,
                ShowAnimationDuration = 0.1,
                CloseAnimationDuration = 0.1,
                MoveWithPlacementTargetParentWindow = true,
                AutoCenter = true,
                ShowAnimationType = CalloutAnimation.ScaleFromCenter,
                CloseAnimationType = CalloutAnimation.ScaleFromCenter,
                AutoClose = false
            };

            // Show the RadCallout
            CalloutPopupService.Show(radcallout, btnPauseRecordingHotKey, settings);
        }
        /// <summary>
        /// Only the static AppConfig flag changes here; nothing is saved, and the Unchecked handler
        /// below reverses it.
        /// </summary>
        private void checkShowCursor_Checked(object sender, RoutedEventArgs e)
        {
            AppConfig.show_cursor = true;
        }

        private void checkShowCursor_Unchecked(object sender, RoutedEventArgs e)
        {
            AppConfig.show_cursor = false;
        }

        /// <summary>
        /// Turns the click bubble on; the Unchecked handler below sets the same two names back to
        /// false.
        /// </summary>
        private void checkShowClicks_Checked(object sender, RoutedEventArgs e)
        {
            AppConfig.enableBubbleOnClick = true;
            enableBubbleOnClick = true;
        }


        private void checkShowClicks_Unchecked(object sender, RoutedEventArgs e)
        {
            AppConfig.enableBubbleOnClick = false;
            enableBubbleOnClick = false;
        }

        private void fixAudioRecording_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Changes are ignored until IsInit is set, so values the slider takes while the window is
        /// still being built are not written into AppConfig.
        /// </summary>
        private void slOutputVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsInit)
            {
                AppConfig.output_audio_volume = (sender as Slider).Value;
                // The label shows the volume rounded to a whole number in invariant culture, so
                // 72.6 is displayed as "73" whatever the user's locale.
                lblOutputVolume.Content = AppConfig.output_audio_volume.ToString("0", System.Globalization.CultureInfo.InvariantCulture);
            }
        }


        private void slInputVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsInit)
            {
                AppConfig.input_audio_volume = (sender as Slider).Value;
                lblInputVolume.Content = AppConfig.input_audio_volume.ToString("0", System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Shows the step-renumbering options only when the step shapes on the canvas are not
        /// numbered 1, 2, 3 and so on without gaps or repeats.
        /// </summary>
        private void UpdateFixStepsButton()
        {
            // Each step shape is collected together with its wrapper; only ShapeWrapper children
            // whose Shape is a StepDrawingShape are included.
            List<Tuple<StepDrawingShape, ShapeWrapper>> stepinformation = new List<Tuple<StepDrawingShape, ShapeWrapper>>();
            foreach (var child in cvsMain.Children)
            {
                if (child is ShapeWrapper)
                {
                    var wrapper = child as ShapeWrapper;
                    if (wrapper.Shape is StepDrawingShape)
                    {
                        var step = wrapper.Shape as StepDrawingShape;
                        stepinformation.Add(new Tuple<StepDrawingShape, ShapeWrapper>(step, wrapper));
                    }
                }
            }

            // Worked cases: numbers 1,2,3 end with currentStepNumber 3, equal to the count, so the
            // options stay hidden; 1,3 break at 3 with current 1, not 2; 2,3 break at once,
            // keeping current 1 while the minimum is 2; 1,1 break at the second 1 with current 1,
            // not 2; an empty canvas counts as in sequence.
            var currentStepNumber = 1;
            foreach (var step in stepinformation.OrderBy(x => x.Item1.Number))
            {
                // The list is re-sorted on each pass to find its first element, and the comparison
                // is by tuple reference, so only that exact entry takes this branch, even when two
                // steps share a number.
                if (step == stepinformation.OrderBy(x => x.Item1.Number).First())
                {
                    if (step.Item1.Number != currentStepNumber)
                    {
                        break; //Found faulty step, faulty step probably still first
                    }
                }
                else
                {
                    if (step.Item1.Number != currentStepNumber + 1)
                    {
                        break; //Found faulty step
                    }
                }
                // The counter moves on only after a step passes its check, so after the loop it
                // holds the last number of the unbroken run that starts at 1.
                currentStepNumber = step.Item1.Number;
            }
            // The walk gets through every step only when they run 1, 2, 3, ...; otherwise the button
            // that renumbers them is offered.
            bool inSequence = stepinformation.Count == 0 || (stepinformation.Min(x => x.Item1.Number) == 1 && currentStepNumber == stepinformation.Count);
            // Collapsed hides the options without reserving layout space for them.
            stepOptions.Visibility = inSequence ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Returns true when a shape, arrow or freehand provider was active and has been cleared,
        /// and false otherwise; the mouse handlers are reset in both cases.
        /// </summary>
        private bool CleanShapeProv()
        {
            //Clean up any existing shapes providers
            this.MouseLeftButtonDown -= RC_MouseLeftDown;
            // Removing before adding leaves exactly one subscription of each handler, whether or
            // not they were attached before, since removing a handler that is not attached does
            // nothing.
            this.MouseLeftButtonUp -= RC_MouseLeftUp;
            this.MouseMove -= RC_MouseMove;

            this.MouseLeftButtonDown += RC_MouseLeftDown;
            this.MouseLeftButtonUp += RC_MouseLeftUp;
            this.MouseMove += RC_MouseMove;


            if (ShapeProvider != null || ArrowShapeProvider != null || FreeHandShapeProvider != null)
            {
                if (State == RegionRecordState.Recording)
                {
                    // The clickable rectangle is hidden only while recording; in other states it
                    // keeps its visibility.
                    clickableRect.Visibility = Visibility.Collapsed;
                }

                // The drawing canvases of finished freehand shapes are disabled and made invisible
                // to hit testing, so they stop taking mouse input once no tool is active.
                foreach (var child in cvsMain.Children)
                {
                    if (child is FreehandShape)
                    {
                        var shape = child as FreehandShape;
                        shape.drawingCanvas.IsEnabled = false;
                        shape.drawingCanvas.IsHitTestVisible = false;
                    }
                }
                ShapeProvider = null;
                ArrowShapeProvider = null;
                FreeHandShapeProvider = null;

                // Reset Style of edit buttons
                foreach (var button in Helpers.Helpers.FindVisualChilds<Button>(boxEdit.Child as Grid))
                {
                    // A highlighted edit button goes back to btnSave's foreground, except
                    // btnToggleTools, which keeps its highlight; the check compares against the
                    // highlightBrush instance itself.
                    if (button.Foreground == highlightBrush &&
                        button.Name != "btnToggleTools")
                    {
                        button.Foreground = this.btnSave.Foreground;
                    }

                    if (button.Content is StackPanel)
                    {
                        // The loop variable's type casts each child, so every child of a button's
                        // StackPanel content must be a TextBlock; a child of another type would
                        // make this cast throw.
                        foreach (TextBlock contentItem in (button.Content as StackPanel).Children)
                        {
                            if (contentItem.Foreground == highlightBrush)
                            {
                                contentItem.Foreground = btnSave.Foreground;
                            }
                        }
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// In any state other than Recorded the send is ignored; otherwise the popup's view model
        /// is stored on App before the window closes.
        /// </summary>
        private void CreateNewMeldingPopup_SendClicked(object sender, CallAddViewModel e)
        {
            if (State == RegionRecordState.Recorded)
            {
                State = RegionRecordState.CreateNewZalsavexMelding;

                App.CallAddViewModel = e;

                // The cursor override is cleared before closing, so a cursor set by this window
                // does not stay in place after it is gone.
                Mouse.OverrideCursor = null;
                Close();

            }
        }

        /// <summary>
        /// Same flow as creating a new report, but with the add-to-existing state and no view model
        /// stored on App.
        /// </summary>
        private void AddToExistingMeldingPopup_SendClicked(object sender, object e)
        {
            if (State == RegionRecordState.Recorded)
            {
                State = RegionRecordState.AddToExistingZalsavexMelding;

                Mouse.OverrideCursor = null;
                Close();
            }
        }
    }
}
