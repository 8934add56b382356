namespace DrataFen.Windows {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows.Threading;
    
    
    /// <summary>
    /// RegionRecordWindow
    /// </summary>
    public partial class RegionRecordWindow : System.Windows.Window, System.IDisposable, System.Windows.Markup.IComponentConnector {
        private void BtnArrow_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Clicking the tool that is already highlighted turns it off. It clears the pending
            // shape and restores the default cursor instead of arming the tool again.
            if (btnArrow.Foreground == highlightBrush) {
                CleanShapeProv();
                System.Windows.Input.Mouse.OverrideCursor = default(System.Windows.Input.Cursor);
                return;
            }
            CleanShapeProv();
            clickableRect.Visibility = System.Windows.Visibility.Visible;
            // The provider runs when a shape is placed, not when the button is clicked, so the
            // cursor position is read at placement time. The newest arrow already on the canvas is
            // passed to the generator, or null when there is none.
            ArrowShapeProvider = (() => {
                System.Windows.Point point = PointToScreenCorrected(System.Windows.Input.Mouse.GetPosition(this));
                // The last argument is the inverse of the drawing-options checkbox, so new arrows
                // start with their tools hidden while that box is unchecked.
                return new DrataFen.Windows.Controls.ArrowShape(baseImage, new System.Drawing.Point(((int)(point.X)), ((int)(point.Y))), DrataFen.Capture.AnnotateUtil.genArrowDrawingShape(LineWidths[CurrentLineWidthIdx], fgCol, bgCol, cvsMain.Children.OfType<DrataFen.Windows.Controls.ArrowShape>().LastOrDefault()), true, null, true, bigX, differentScalingFactors, scalingFactor, false, !(checkShowDrawingOptions.IsChecked.Value));
            });
            btnArrow.Foreground = highlightBrush;
        }
        
        private void BtnText_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (btnText.Foreground == highlightBrush) {
                CleanShapeProv();
                System.Windows.Input.Mouse.OverrideCursor = default(System.Windows.Input.Cursor);
                return;
            }
            CleanShapeProv();
            clickableRect.Visibility = System.Windows.Visibility.Visible;
            // The text placeholder uses the first font family whose name matches the configured
            // default font. If none matches, FirstOrDefault yields null.
            ShapeProvider = (() => {
                System.Windows.Point point = PointToScreenCorrected(System.Windows.Input.Mouse.GetPosition(this));
                DrataFen.Windows.Controls.ShapeWrapper ff = new DrataFen.Windows.Controls.ShapeWrapper(baseImage, new System.Drawing.Point(((int)(point.X)), ((int)(point.Y))), DrataFen.Capture.AnnotateUtil.genTextDrawingShape("aaa", FontFamilies.Where((System.Drawing.FontFamily x) => x.Name == DrataFen.Config.AppConfig.defaultFontName).FirstOrDefault(), null), false, null, false, bigX, differentScalingFactors, scalingFactor, false, !(checkShowDrawingOptions.IsChecked.Value));
                // The first Update lays the shape out so getTopLeft returns real bounds. The
                // second Update passes the gap between the cursor and that corner. For example, a
                // cursor at (400,300) and a top-left at (380,290) give (20,10).
                ff.Update(false);
                var (topX, topY) = ff.getTopLeft();
                ff.Update(new System.Drawing.Point((((int)(point.X)) - topX), (((int)(point.Y)) - topY)), false);
                return ff;
            });
            btnText.Foreground = highlightBrush;
        }
        
        private void BtnPixelate_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (btnPixelate.Foreground == highlightBrush) {
                CleanShapeProv();
                System.Windows.Input.Mouse.OverrideCursor = default(System.Windows.Input.Cursor);
                return;
            }
            CleanShapeProv();
            clickableRect.Visibility = System.Windows.Visibility.Visible;
            ShapeProvider = (() => {
                System.Windows.Point point = PointToScreenCorrected(System.Windows.Input.Mouse.GetPosition(this));
                return new DrataFen.Windows.Controls.ShapeWrapper(baseImage, new System.Drawing.Point(((int)(point.X)), ((int)(point.Y))), DrataFen.Capture.AnnotateUtil.genPixelateEffectShape(), true, null, false, bigX, differentScalingFactors, scalingFactor, false, !(checkShowDrawingOptions.IsChecked.Value));
            });
            btnPixelate.Foreground = highlightBrush;
        }
        
        private void BtnBlur_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (btnBlur.Foreground == highlightBrush) {
                CleanShapeProv();
                System.Windows.Input.Mouse.OverrideCursor = default(System.Windows.Input.Cursor);
                return;
            }
            CleanShapeProv();
            clickableRect.Visibility = System.Windows.Visibility.Visible;
            ShapeProvider = (() => {
                System.Windows.Point point = PointToScreenCorrected(System.Windows.Input.Mouse.GetPosition(this));
                return new DrataFen.Windows.Controls.ShapeWrapper(baseImage, new System.Drawing.Point(((int)(point.X)), ((int)(point.Y))), DrataFen.Capture.AnnotateUtil.getBlurEffectShape(), true, null, false, bigX, differentScalingFactors, scalingFactor, false, !(checkShowDrawingOptions.IsChecked.Value));
            });
            btnBlur.Foreground = highlightBrush;
        }
        
        private void btnFilledSquare_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (btnFilledSquare.Foreground == highlightBrush) {
                CleanShapeProv();
                System.Windows.Input.Mouse.OverrideCursor = default(System.Windows.Input.Cursor);
                return;
            }
            CleanShapeProv();
            clickableRect.Visibility = System.Windows.Visibility.Visible;
            ShapeProvider = (() => {
                System.Windows.Point point = PointToScreenCorrected(System.Windows.Input.Mouse.GetPosition(this));
                // The newest filled rectangle on the canvas, or null, is passed to the generator
                // in the same way the arrow tool passes its last arrow.
                return new DrataFen.Windows.Controls.ShapeWrapper(baseImage, new System.Drawing.Point(((int)(point.X)), ((int)(point.Y))), DrataFen.Capture.AnnotateUtil.genSolidRectangleDrawingShape(bgCol, cvsMain.Children.OfType<DrataFen.Windows.Controls.ShapeWrapper>().Where(x => x.Shape is DrataFen.Drawings.SolidRectangleDrawingShape).LastOrDefault()), true, null, false, bigX, differentScalingFactors, scalingFactor, false, !(checkShowDrawingOptions.IsChecked.Value));
            });
            btnFilledSquare.Foreground = highlightBrush;
        }
        
        private void BtnHighlight_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (btnHighlight.Foreground == highlightBrush) {
                CleanShapeProv();
                System.Windows.Input.Mouse.OverrideCursor = default(System.Windows.Input.Cursor);
                return;
            }
            CleanShapeProv();
            clickableRect.Visibility = System.Windows.Visibility.Visible;
            ShapeProvider = (() => {
                System.Windows.Point point = PointToScreenCorrected(System.Windows.Input.Mouse.GetPosition(this));
                return new DrataFen.Windows.Controls.ShapeWrapper(baseImage, new System.Drawing.Point(((int)(point.X)), ((int)(point.Y))), DrataFen.Capture.AnnotateUtil.genHighlightEffectShape(), true, null, false, bigX, differentScalingFactors, scalingFactor, false, !(checkShowDrawingOptions.IsChecked.Value));
            });
            btnHighlight.Foreground = highlightBrush;
        }
        
        private void btnTextWithArrow_Click(object sender, System.Windows.RoutedEventArgs e) {
            // The text-with-arrow button shows its state through three parts. Only textArrow1 is
            // tested, but all three are highlighted together below.
            if (textArrow1.Foreground == highlightBrush) {
                CleanShapeProv();
                System.Windows.Input.Mouse.OverrideCursor = default(System.Windows.Input.Cursor);
                return;
            }
            CleanShapeProv();
            clickableRect.Visibility = System.Windows.Visibility.Visible;
            ShapeProvider = (() => {
                System.Windows.Point point = PointToScreenCorrected(System.Windows.Input.Mouse.GetPosition(this));
                DrataFen.Windows.Controls.ShapeWrapper ff = new DrataFen.Windows.Controls.ShapeWrapper(baseImage, new System.Drawing.Point(((int)(point.X)), ((int)(point.Y))), DrataFen.Capture.AnnotateUtil.genTextDrawingWithArrowShape("aaa", FontFamilies.Where((System.Drawing.FontFamily x) => x.Name == DrataFen.Config.AppConfig.defaultFontName).FirstOrDefault(), null), false, null, false, bigX, differentScalingFactors, scalingFactor, false, !(checkShowDrawingOptions.IsChecked.Value));
                ff.Update(false);
                var (topX, topY) = ff.getTopLeft();
                ff.Update(new System.Drawing.Point((((int)(point.X)) - topX), (((int)(point.Y)) - topY)), false);
                return ff;
            });
            textArrow1.Foreground = highlightBrush;
            textArrow2.Foreground = highlightBrush;
            textArrow3.Foreground = highlightBrush;
        }
        
        /// <summary>
        /// Hiding the toolbar collapses every tool and shows a down chevron. Showing it restores
        /// the tools and shows an up chevron. Both branches set toggleStack opacity to 1.
        /// </summary>
        public bool Toggled {
            get {
                return toggled;
            }
            set {
                toggled = value;
                if ((value == false)) {
                    btnPause.Visibility = System.Windows.Visibility.Collapsed;
                    btnRecord.Visibility = System.Windows.Visibility.Collapsed;
                    btnStop.Visibility = System.Windows.Visibility.Collapsed;
                    btncancelgoback.Visibility = System.Windows.Visibility.Collapsed;
                    btnPauseRecordingHotKey.Visibility = System.Windows.Visibility.Collapsed;
                    btnEditRecordHotKey.Visibility = System.Windows.Visibility.Collapsed;
                    btnEditStopRecordHotKey.Visibility = System.Windows.Visibility.Collapsed;
                    btnShowHideToolsHotKey.Visibility = System.Windows.Visibility.Collapsed;
                    btnFilledSquare.Visibility = System.Windows.Visibility.Collapsed;
                    rect1.Visibility = System.Windows.Visibility.Collapsed;
                    btnUndoAll.Visibility = System.Windows.Visibility.Collapsed;
                    btnReset.Visibility = System.Windows.Visibility.Collapsed;
                    rect2.Visibility = System.Windows.Visibility.Collapsed;
                    btnStep.Visibility = System.Windows.Visibility.Collapsed;
                    btnBox.Visibility = System.Windows.Visibility.Collapsed;
                    btnArrow.Visibility = System.Windows.Visibility.Collapsed;
                    rect3.Visibility = System.Windows.Visibility.Collapsed;
                    btnText.Visibility = System.Windows.Visibility.Collapsed;
                    btnTextWithArrow.Visibility = System.Windows.Visibility.Collapsed;
                    rect4.Visibility = System.Windows.Visibility.Collapsed;
                    btnHighlight.Visibility = System.Windows.Visibility.Collapsed;
                    btnPixelate.Visibility = System.Windows.Visibility.Collapsed;
                    btnBlur.Visibility = System.Windows.Visibility.Collapsed;
                    rect5.Visibility = System.Windows.Visibility.Collapsed;
                    btnFreeHand.Visibility = System.Windows.Visibility.Collapsed;
                    btnDeleteFreeHand.Visibility = System.Windows.Visibility.Collapsed;
                    recordDelayStack.Visibility = System.Windows.Visibility.Collapsed;
                    btnRevert.Visibility = System.Windows.Visibility.Collapsed;
                    btnRecord.Visibility = System.Windows.Visibility.Collapsed;
                    btnEditRecordHotKey.Visibility = System.Windows.Visibility.Collapsed;
                    sep.Visibility = System.Windows.Visibility.Collapsed;
                    recttoggle.Visibility = System.Windows.Visibility.Collapsed;
                    settingsSeperator.Visibility = System.Windows.Visibility.Collapsed;
                    btnRecordSeperator.Visibility = System.Windows.Visibility.Collapsed;
                    toggleStack.Opacity = 1;
                    btnRestart.Visibility = System.Windows.Visibility.Collapsed;
                    recordTimerDuration.Visibility = System.Windows.Visibility.Collapsed;
                    RecordTimer.Visibility = System.Windows.Visibility.Collapsed;
                    btnToggleEdit.Content = new MahApps.Metro.IconPacks.PackIconMaterial() { Kind = MahApps.Metro.IconPacks.PackIconMaterialKind.ChevronDown, Width = 23, Height = 23 };
                }
                else {
                    // Pause and its hotkey appear only when stop/start recording is allowed in the
                    // config.
                    if (DrataFen.Config.AppConfig.allow_stop_start_recording) {
                        btnPause.Visibility = System.Windows.Visibility.Visible;
                        btnPauseRecordingHotKey.Visibility = System.Windows.Visibility.Visible;
                    }
                    // The elapsed-time display is shown again only while a recording is running.
                    if ((State == RegionRecordState.Recording)) {
                        recordTimerDuration.Visibility = System.Windows.Visibility.Visible;
                        RecordTimer.Visibility = System.Windows.Visibility.Visible;
                    }
                    btnEditStopRecordHotKey.Visibility = System.Windows.Visibility.Visible;
                    btnRecord.Visibility = System.Windows.Visibility.Visible;
                    btnStop.Visibility = System.Windows.Visibility.Visible;
                    btncancelgoback.Visibility = System.Windows.Visibility.Visible;
                    btnToggleEdit.Content = new MahApps.Metro.IconPacks.PackIconMaterial() { Kind = MahApps.Metro.IconPacks.PackIconMaterialKind.ChevronUp, Width = 23, Height = 23 };
                    toggleStack.Opacity = 1;
                    btnEditRecordHotKey.Visibility = System.Windows.Visibility.Visible;
                    btnShowHideToolsHotKey.Visibility = System.Windows.Visibility.Visible;
                    btnFilledSquare.Visibility = System.Windows.Visibility.Visible;
                    btnRecordSeperator.Visibility = System.Windows.Visibility.Visible;
                    settingsSeperator.Visibility = System.Windows.Visibility.Visible;
                    btnRevert.Visibility = System.Windows.Visibility.Visible;
                    btnRecord.Visibility = System.Windows.Visibility.Visible;
                    btnEditRecordHotKey.Visibility = System.Windows.Visibility.Visible;
                    rect1.Visibility = System.Windows.Visibility.Visible;
                    btnUndoAll.Visibility = System.Windows.Visibility.Visible;
                    btnReset.Visibility = System.Windows.Visibility.Visible;
                    rect2.Visibility = System.Windows.Visibility.Visible;
                    btnStep.Visibility = System.Windows.Visibility.Visible;
                    btnBox.Visibility = System.Windows.Visibility.Visible;
                    btnArrow.Visibility = System.Windows.Visibility.Visible;
                    rect3.Visibility = System.Windows.Visibility.Visible;
                    btnText.Visibility = System.Windows.Visibility.Visible;
                    btnTextWithArrow.Visibility = System.Windows.Visibility.Visible;
                    rect4.Visibility = System.Windows.Visibility.Visible;
                    btnHighlight.Visibility = System.Windows.Visibility.Visible;
                    btnPixelate.Visibility = System.Windows.Visibility.Visible;
                    btnBlur.Visibility = System.Windows.Visibility.Visible;
                    rect5.Visibility = System.Windows.Visibility.Visible;
                    btnFreeHand.Visibility = System.Windows.Visibility.Visible;
                    sep.Visibility = System.Windows.Visibility.Visible;
                    // The record-delay controls appear only before recording starts, never while
                    // recording or after stopping.
                    if (((State != RegionRecordState.Recording) 
                                && (State != RegionRecordState.Recorded))) {
                        recordDelayStack.Visibility = System.Windows.Visibility.Visible;
                    }
                    // The delete-freehand button is visible only when at least one freehand shape
                    // has strokes. An empty freehand layer keeps it collapsed.
                    if ((cvsMain.Children.OfType<DrataFen.Windows.Controls.FreehandShape>().Where(x => x.drawingCanvas.Strokes.Any()).Count() == 0)) {
                        btnDeleteFreeHand.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else {
                        btnDeleteFreeHand.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
        }
        
        private void btnToggleTools_Click(object sender, System.Windows.RoutedEventArgs e) {
            ToggleTools();
        }
        
        public void ToggleTools() {
            Toggled = !Toggled;
        }
        
        /// <summary>
        /// This returns false while any shape's own controls are in use, so a click on them is not
        /// taken as a new placement. The screen is captured again on every call.
        /// </summary>
        private bool CheckIfAllowedPlacement() {
            // The old capture is disposed before it is replaced. Effect shapes are then pointed at
            // the new capture so they no longer hold the disposed image.
            this.baseImage.Dispose();
            this.baseImage = DrataFen.Capture.CapUtil.TakeFullScreen();
            bool allowed = true;
            foreach (var item in cvsMain.Children) {
                if (item is DrataFen.Windows.Controls.ShapeWrapper sw) {
                    if (sw.Shape is DrataFen.Drawings.BaseEffectShape) {
                        sw.Full = this.baseImage;
                    }
                    // A wrapper allows placement only when its colour tabs are collapsed, the
                    // mouse is not over its dispose button, and its line-colour popup is closed.
                    if (!((sw.colorsTabs.Visibility == System.Windows.Visibility.Collapsed) 
                                && !sw.disposeButton.IsMouseDirectlyOver 
                                && !sw.disposeButton.IsMouseOver 
                                && (sw.rectangleLineColor2.IsOpen == false))) {
                        allowed = false;
                    }
                    continue;
                }
                if (item is DrataFen.Windows.Controls.ArrowShape ars) {
                    // hideTools is tested first, so ArrowActions is read only when the arrow's
                    // tools are shown.
                    if (!((ars.hideTools == true) 
                                || (!ars.ArrowActions.IsMouseDirectlyOver 
                                && !ars.ArrowActions.IsMouseOver 
                                && (ars.ArrowActions.lineColor.IsOpen == false)))) {
                        allowed = false;
                    }
                    continue;
                }
            }
            return allowed;
        }

        /// <summary>
        /// This renumbers the step markers so there are no gaps, then sets the number the next step
        /// will get.
        /// </summary>
        private void fixCounterButtons_Click(object sender, RoutedEventArgs e) {
            List<Tuple<DrataFen.Drawings.StepDrawingShape, DrataFen.Windows.Controls.ShapeWrapper>> shapeWrappers = new List<Tuple<DrataFen.Drawings.StepDrawingShape, DrataFen.Windows.Controls.ShapeWrapper>>();
            foreach (var item in cvsMain.Children) {
                if (item is DrataFen.Windows.Controls.ShapeWrapper) {
                    DrataFen.Windows.Controls.ShapeWrapper shapeWrapper = (item as DrataFen.Windows.Controls.ShapeWrapper);
                    if (shapeWrapper.Shape is DrataFen.Drawings.StepDrawingShape) {
                        DrataFen.Drawings.StepDrawingShape stepDrawingShape = (shapeWrapper.Shape as DrataFen.Drawings.StepDrawingShape);
                        shapeWrappers.Add(new Tuple<DrataFen.Drawings.StepDrawingShape, DrataFen.Windows.Controls.ShapeWrapper>(stepDrawingShape, shapeWrapper));
                    }
                }
            }
            int curr = 0;
            // OrderBy reads the keys once when enumeration starts, so changing Number inside the
            // loop does not reorder it. Ties keep canvas order. For example, numbers 1,3,3,7
            // become 1,2,3,4 and nextStep is 5. Numbers 1,1 stay 1,1, because a number is lowered
            // only when it is above the running value.
            foreach (var item in shapeWrappers.OrderBy(x => x.Item1.Number)) {
                if (item.Item1.Number > curr) {
                    
                    item.Item1.Number = (curr + 1);
                }
                // Every step is redrawn, including ones whose number did not change.
                item.Item2.Update(false);
                curr = item.Item1.Number;
            }
            // With no step markers, curr stays 0 and the next step is 1.
            nextStep = (curr + 1);
            UpdateFixStepsButton();
        }
        
        private void checkShowDrawingOptions_Checked(object sender, System.Windows.RoutedEventArgs e) {
            // The choice is stored in the config, so it carries over to later recordings.
            DrataFen.Config.AppConfig.show_drawing_options_for_recording = true;
            foreach (var item in cvsMain.Children) {
                if (item is DrataFen.Windows.Controls.ShapeWrapper sw) {
                    sw.hideTools = false;
                    sw.disposeButton.Visibility = System.Windows.Visibility.Visible;
                    sw.ShowHideResizeTools(true);
                }
                else if (item is DrataFen.Windows.Controls.ArrowShape ars) {
                    ars.hideTools = false;
                    ars.ShowHideResizeTools(true);
                    // Arrow action bars are created on first show and their delete, update and
                    // add-textbox events are wired then. Later shows only make the existing bar
                    // visible.
                    if (ars.ArrowActions == null) {
                        ars.ArrowActions = new DrataFen.Windows.Drawing.ArrowActions(ars.Shape, ars.ToolBarHiddenManually);
                        ars.ArrowActions.deleted += ars.ArrowActions_deleted;
                        ars.ArrowActions.updated += ars.ArrowActions_updated;
                        ars.ArrowActions.addTextboxBelow += ars.ArrowActions_addTextboxBelow;
                        ars.PlaceActions();
                    }
                    else {
                        ars.ArrowActions.Visibility = Visibility.Visible;
                    }
                }
            }
        }
        
        private void checkShowDrawingOptions_Unchecked(object sender, System.Windows.RoutedEventArgs e) {
            DrataFen.Config.AppConfig.show_drawing_options_for_recording = false;
            foreach (var item in cvsMain.Children) {
                if (item is DrataFen.Windows.Controls.ShapeWrapper sw) {
                    sw.hideTools = true;
                    sw.disposeButton.Visibility = System.Windows.Visibility.Collapsed;
                    sw.ShowHideResizeTools(false);
                }
                else if (item is DrataFen.Windows.Controls.ArrowShape ars) {
                    ars.hideTools = true;
                    ars.ArrowActions.Visibility = Visibility.Collapsed;
                    ars.ShowHideResizeTools(false);
                }
            }
        }
        
        private void recMinus_Click(object sender, System.Windows.RoutedEventArgs e) {
            // The delay steps down by one and stops at exactly 0. The slider is refreshed from the
            // config afterwards because the value was changed on the config, not through the
            // binding.
            if (DrataFen.Config.AppConfig.rec_delay != 0) {
                DrataFen.Config.AppConfig.rec_delay--;
                recDelaySlider.GetBindingExpression(MahApps.Metro.Controls.NumericUpDown.ValueProperty).UpdateTarget();
            }
        }
        
        private void recPlus_Click(object sender, System.Windows.RoutedEventArgs e) {
            // The delay steps up by one and stops at exactly 10, then the slider is refreshed from
            // the config.
            if (DrataFen.Config.AppConfig.rec_delay != 10) {
                DrataFen.Config.AppConfig.rec_delay++;
                recDelaySlider.GetBindingExpression(MahApps.Metro.Controls.NumericUpDown.ValueProperty).UpdateTarget();
            }
        }

        private void xDim_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e) {
            // Any typed text that contains a non-digit is rejected as a whole.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9]+");
            if (regex.IsMatch(e.Text)) {
                e.Handled = true;
            }
        }
        
        private void btnQualityOptions_Click(object sender, System.Windows.RoutedEventArgs e) {
        }
        
        private void btnWithInputAudio_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Events raised before the checkbox is initialized are ignored.
            if (((sender as System.Windows.Controls.CheckBox)?.IsInitialized ?? false)) {
                if (!(recordInputAudio)) {
                    if (((sender as System.Windows.Controls.CheckBox).IsChecked.Value == true)) {
                        // The device list is loaded on the first enable only. Devices whose names
                        // contain the output capture filter name are left out.
                        if (!(App.AudioDevices.Any())) {
                            App.AudioDevices = DrataFen.Helpers.DirectShowHelper.GetAudioDevices().Where(x => !x.Contains("virtual-audio-capturer")).ToList();
                            audioInputs.ItemsSource = App.AudioDevices;
                            audioInputs.SelectedItem = App.AudioDevices.FirstOrDefault();
                            audioInputs.SelectedIndex = 0;
                            // When no input device exists, the checkbox is reverted with its
                            // handlers detached so the revert does not re-enter this method, and
                            // the handlers are attached again afterwards.
                            if (!(App.AudioDevices.Any())) {
                                System.Windows.MessageBox.Show("No audio inputs found!", "Cannot enable audio input recording");
                                checkRecordInputAudio.Checked -= btnWithInputAudio_Click;
                                checkRecordInputAudio.Unchecked -= btnWithInputAudio_Click;
                                checkRecordInputAudio.IsChecked = false;
                                recordInputAudio = false;
                                DrataFen.Config.AppConfig.record_input_audio = false;
                                audioInputs.Visibility = Visibility.Collapsed;
                                checkRecordInputAudio.Checked += btnWithInputAudio_Click;
                                checkRecordInputAudio.Unchecked += btnWithInputAudio_Click;
                                return;
                            }
                        }
                    }
                }
                // The state flips from the field, not from IsChecked, so the field and the
                // checkbox must stay in step. After a successful first enable, the field is still
                // false here and becomes true.
                if (recordInputAudio) {
                    recordInputAudio = false;
                    DrataFen.Config.AppConfig.record_input_audio = false;
                    audioInputs.Visibility = Visibility.Collapsed;
                }
                else {
                    recordInputAudio = true;
                    DrataFen.Config.AppConfig.record_input_audio = true;
                    audioInputs.Visibility = Visibility.Visible;
                }
                SetRecordingIcon();
            }
        }
        
        private void btnWithAudio_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (((sender as System.Windows.Controls.CheckBox)?.IsInitialized ?? false)) {
                // The driver setup runs only when audio cannot be recorded yet and output audio is
                // off. Turning output audio off always takes the plain toggle at the end.
                if (!(App.CanRecordAudio)
                            && !DrataFen.Config.AppConfig.record_audio) {
                    string ap = "";
                    string apPath = (Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) 
                                + "\\Fenêtre\\Fenêtre Capture Tool\\");
                    // The DLL variant is chosen by operating-system bitness.
                    if (Environment.Is64BitOperatingSystem) {
                        ap = System.IO.Path.Combine(apPath, "virtual-audio-capturer-x64.dll");
                    }
                    else {
                        ap = System.IO.Path.Combine(apPath, "virtual-audio-capturer.dll");
                    }
                    // A missing DLL reverts the checkbox with its handlers detached, as for
                    // missing input devices, and the setup stops there.
                    if (!(System.IO.File.Exists(ap))) {
                        System.Windows.MessageBox.Show("Some files are missing from your installation. Please uninstall the capture tool and install the latest version!", "Cannot enable audio output recording!");
                        checkRecordAudio.Checked -= btnWithAudio_Click;
                        checkRecordAudio.Unchecked -= btnWithAudio_Click;
                        checkRecordAudio.IsChecked = false;
                        DrataFen.Config.AppConfig.record_audio = false;
                        recordAudio = false;
                        checkRecordAudio.Checked += btnWithAudio_Click;
                        checkRecordAudio.Unchecked += btnWithAudio_Click;
                        return;
                    }
                    // This message is shown when registration raised no exception but audio still
                    // cannot be recorded. If Process.Start throws, for example because the
                    // elevation prompt is declined, the exception message is shown instead.
                    string error = "Please reinstall the capture tool and try again.";
                    try {
                        var proc = new ProcessStartInfo();
                        proc.UseShellExecute = true;
                        proc.WorkingDirectory = Environment.CurrentDirectory;
                        // regsvr32 runs silently and elevated through the shell. The method waits
                        // for it to exit before checking again.
                        proc.FileName = "regsvr32.exe";
                        proc.Arguments = "/s \"" + ap + "\"";
                        proc.Verb = "runas";
                        using (Process process = new Process() { StartInfo = proc }) {
                            process.Start();
                            process.WaitForExit();
                        }
                    }
                    catch (Exception ex) {
                        error = ex.Message;
                    }
                    // Success is judged only by this fresh check, not by the result of regsvr32.
                    App.CanRecordAudio = DrataFen.Helpers.DirectShowHelper.CheckIfCanRecordAudio();
                    if (App.CanRecordAudio) {
                        DrataFen.Config.AppConfig.record_audio = true;
                        recordAudio = true;
                        SetRecordingIcon();
                        return;
                    }
                    else {
                        System.Windows.MessageBox.Show(error, "Cannot enable audio output recording!");
                        checkRecordAudio.Checked -= btnWithAudio_Click;
                        checkRecordAudio.Unchecked -= btnWithAudio_Click;
                        checkRecordAudio.IsChecked = false;
                        DrataFen.Config.AppConfig.record_audio = false;
                        recordAudio = false;
                        checkRecordAudio.Checked += btnWithAudio_Click;
                        checkRecordAudio.Unchecked += btnWithAudio_Click;
                        return;
                    }
                }
                // The plain toggle relies on recordAudio matching the checkbox, and the result is
                // stored in the config.
                recordAudio = !(recordAudio);
                DrataFen.Config.AppConfig.record_audio = recordAudio;
                SetRecordingIcon();
            }
        }
        
        private void checkScaleOutPut_Checked(object sender, System.Windows.RoutedEventArgs e) {
            try {    
                outputRes.Visibility = System.Windows.Visibility.Visible;
                DrataFen.Config.AppConfig.scale_recordings = true;
            }
            catch (Exception) {
                
            }
        }
        
        private void checkScaleOutPut_Unchecked(object sender, System.Windows.RoutedEventArgs e) {
            try {
                outputRes.Visibility = System.Windows.Visibility.Collapsed;
                DrataFen.Config.AppConfig.scale_recordings = false;
            }
            catch (Exception) {
                
            }
        }
        
        private void checkHideToolboxes_Checked(object sender, System.Windows.RoutedEventArgs e) {
        }
        
        private void checkHideToolboxes_Unchecked(object sender, System.Windows.RoutedEventArgs e) {
        }
    }
}
