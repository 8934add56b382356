#pragma warning disable CA1416

using CredentialManagement;
using DrataFen.Config;
using DrataFen.FFmpeg;
using DrataFen.Helpers;
using DrataFen.Native;
#if Zalsavex
using DrataFen.Zalsavex;
#endif
using DrataFen.Windows.Childwindows;
using DrataFen.Windows.Popups;
using Solvivia.SiliconCore.TeamsIntegration.Models;
using Gma.System.MouseKeyHook;
using MahApps.Metro.Controls.Dialogs;
using Newtonsoft.Json.Linq;
using NotificationsExtensions.Toasts;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;

namespace DrataFen.Windows
{
    public partial class RegionRecordWindow : Window, IDisposable
    {
        public async void StopRecording()
        {
            Mouse.OverrideCursor = null;
            toggleStack.Visibility = Visibility.Collapsed;
            btnPauseRecordingHotKey.Visibility = Visibility.Collapsed;
            btnEditRecordHotKey.IsHitTestVisible = true;
            btnEditStopRecordHotKey.IsHitTestVisible = true;
            btnPauseRecordingHotKey.IsHitTestVisible = true;
            btnShowHideToolsHotKey.IsHitTestVisible = true;
            boxDims.Visibility = Visibility.Collapsed;
            btnReset.Visibility = Visibility.Collapsed;
            btnToggleTools.Visibility = Visibility.Collapsed;
            rect1.Visibility = Visibility.Collapsed;
            recordingType.Visibility = Visibility.Collapsed;
            dimsSeperator2.Visibility = Visibility.Collapsed;
            outputTypeText.Visibility = Visibility.Collapsed;
            btnUndoAll.Visibility = Visibility.Collapsed;
            rect2.Visibility = Visibility.Collapsed;
            btnStep.Visibility = Visibility.Collapsed;
            btnBox.Visibility = Visibility.Collapsed;
            btnArrow.Visibility = Visibility.Collapsed;
            rect3.Visibility = Visibility.Collapsed;
            btnFilledSquare.Visibility = Visibility.Collapsed;
            btnText.Visibility = Visibility.Collapsed;
            btnTextWithArrow.Visibility = Visibility.Collapsed;
            rect4.Visibility = Visibility.Collapsed;
            btnHighlight.Visibility = Visibility.Collapsed;
            btnPixelate.Visibility = Visibility.Collapsed;
            btnBlur.Visibility = Visibility.Collapsed;
            btnToggleTools.Visibility = Visibility.Collapsed;
            recttoggle.Visibility = Visibility.Collapsed;
            rect5.Visibility = Visibility.Collapsed;
            btnFreeHand.Visibility = Visibility.Collapsed;
            btnDeleteFreeHand.Visibility = Visibility.Collapsed;
            checkShowDrawingOptions.Visibility = Visibility.Collapsed;
            btnRestart.Visibility = Visibility.Visible;
            btnRevert.Visibility = Visibility.Visible;
            recordTimerDuration.Visibility = Visibility.Visible;
            RecordTimer.Visibility = Visibility.Visible;

            if (State == RegionRecordState.Recording)
            {
                rect.Stroke = Brushes.Green;
                btnRecord.Visibility = Visibility.Collapsed;
                btnEditRecordHotKey.Visibility = Visibility.Collapsed;
                btnRecordSeperator.Visibility = Visibility.Collapsed;
               
                btnRecord.Foreground = Brushes.White;
                btnStop.Visibility = Visibility.Collapsed;
                btnEditStopRecordHotKey.Visibility = Visibility.Collapsed;
                btnRecord.IsEnabled = false;
                btnRecord.IsHitTestVisible = false;
                btnPause.Visibility = Visibility.Collapsed;
                boxSave.Visibility = Visibility.Hidden;
                if (regionRecord)
                {
                    Canvas.SetLeft(boxSave, Math.Min(Cut_tl.X + boxDims.ActualWidth + 8,
                        this.Width - boxSave.ActualWidth - 35));
                    Canvas.SetTop(boxSave, Math.Max(Math.Min(Cut_tl.Y - 50, this.Height - 50 - 35), 5) + 10);

                }
                else if(fullScreenRecord)
                {
                    System.Drawing.Rectangle zeroBasedBounds = RectangleHelpers.GetPrimaryScreenBounds0Based();
                    Point newPoint = new Point(zeroBasedBounds.X / scalingFactor, zeroBasedBounds.Y / scalingFactor);
                    Canvas.SetLeft(boxSave, Math.Min(newPoint.X, this.Width) + 10);
                    Canvas.SetTop(boxSave, Math.Max(Math.Min(newPoint.Y - 50, this.Height - 50 - 35), 5) + 10);
                } 
                else
                {
                    Canvas.SetLeft(boxSave, Math.Min(Cut_tl.X, this.Width) + 10);
                    Canvas.SetTop(boxSave, Cut_tl.Y + 10);
                }

                boxSave.Visibility = Visibility.Visible;
                State = RegionRecordState.Recorded;

                if (App.TeamsClientApplication.Authenticated && Helpers.Helpers.CheckForInternetConnection())
                {
                    btnTeams.Visibility = Visibility.Visible;
                }
                else if (App.TeamsClientApplication.Authenticated)
                {
                    App.TeamsClientApplication.Authenticated = false;
                    App.TeamsUser = null;
                    App.MainScreen.SetTeamsStatus();
                }

                if (App.HttpHelper != null && App.HttpHelper.SetCanConnect() && App.ConnectedToZalsavex && Helpers.Helpers.CheckForInternetConnection())
                {
                    btnCreateNewZalsavexNotification.Visibility = Visibility.Visible;
                    btnAddToExistingZalsavexNotification.Visibility = Visibility.Visible;
                }
                else if (App.ConnectedToZalsavex)
                {
                    App.HttpHelper = null;
                    App.ConnectedToZalsavex = false;
                    App.MainPage.SetZalsavexStatus();

                    AppConfig.default_zalsavex_description = string.Empty;
                    AppConfig.default_zalsavex_category = string.Empty;
                    AppConfig.default_zalsavex_enviroment = string.Empty;
                    AppConfig.default_zalsavex_application = string.Empty;
                }

                
                recordingSeconds = timer.Elapsed;

                secondTime = firstTime + recordingSeconds;

                trimmingTimeStamps.Add(new Tuple<TimeSpan, TimeSpan>(firstTime, secondTime));

                timer.Stop();
                waitTimer.Start();
                recordingTimer.Stop();

                await Task.Run(() =>
                {
                    sr?.StopRecording();
                });
            }
            else if (State == RegionRecordState.Paused)
            {
                rect.Stroke = Brushes.Green;
                btnRecord.Visibility = Visibility.Collapsed;
                btnEditRecordHotKey.Visibility = Visibility.Collapsed;
                btnRecordSeperator.Visibility = Visibility.Collapsed;
                btnRecord.Foreground = Brushes.White;
                btnStop.Visibility = Visibility.Collapsed;
                btnEditStopRecordHotKey.Visibility = Visibility.Collapsed;
                btnPause.Visibility = Visibility.Collapsed;
                btnRecord.IsEnabled = false;
                btnRecord.IsHitTestVisible = false;
                boxSave.Visibility = Visibility.Hidden;
                if (regionRecord)
                {
                    Canvas.SetLeft(boxSave, Math.Min(Cut_tl.X + boxDims.ActualWidth + 8,
                            this.Width - boxSave.ActualWidth - 35));
                    Canvas.SetTop(boxSave, Math.Max(Math.Min(Cut_tl.Y - 50, this.Height - 50 - 35), 5) + 10);
                }
                else if (fullScreenRecord)
                {
                    System.Drawing.Rectangle zeroBasedBounds = RectangleHelpers.GetPrimaryScreenBounds0Based();
                    Point newPoint = new Point(zeroBasedBounds.X / scalingFactor, zeroBasedBounds.Y / scalingFactor);
                    Canvas.SetLeft(boxSave, Math.Min(newPoint.X, this.Width) + 10);
                    Canvas.SetTop(boxSave, Math.Max(Math.Min(newPoint.Y - 50, this.Height - 50 - 35), 5) + 10);
                }
                else
                {
                    Canvas.SetLeft(boxSave, Math.Min(Cut_tl.X, this.Width) + 10);
                    Canvas.SetTop(boxSave, Cut_tl.Y + 10);
                }

                boxSave.Visibility = Visibility.Visible;
                State = RegionRecordState.Recorded;
                stoppedWhilePaused = true;
                recordingTimer.Stop();

                if (App.TeamsClientApplication.Authenticated && Helpers.Helpers.CheckForInternetConnection())
                {
                    btnTeams.Visibility = Visibility.Visible;
                }
                else if (App.TeamsClientApplication.Authenticated)
                {
                    App.TeamsClientApplication.Authenticated = false;
                    App.TeamsUser = null;
                    App.MainScreen.SetTeamsStatus();
                }

                if (App.ConnectedToZalsavex && Helpers.Helpers.CheckForInternetConnection())
                {
                    btnCreateNewZalsavexNotification.Visibility = Visibility.Visible;
                    btnAddToExistingZalsavexNotification.Visibility = Visibility.Visible;
                }

                await Task.Run(() =>
                {
                    sr.ResumeRecording();
                });

                State = RegionRecordState.Recorded;

                await Task.Run(() =>
                {
                    sr.StopRecording(); 
                    sr.StopRecording();
                });

               
            }
        }
        private async void BtnSave_Click(object sender, RoutedEventArgs e)
        {

            if (State == RegionRecordState.Recorded)
            {
                State = RegionRecordState.Save;
                Mouse.OverrideCursor = null;
               
                Close();
            }
           
        }
        private void btnSaveAs_Click(object sender, RoutedEventArgs e)
        {
            if (State == RegionRecordState.Recorded)
            {
                State = RegionRecordState.SaveAs;
                 Mouse.OverrideCursor = null;
                Close();
            }
        }
        private void BtnShare_Click(object sender, RoutedEventArgs e)
        {
            if (State == RegionRecordState.Recorded)
            {
                State = RegionRecordState.Share;
                 Mouse.OverrideCursor = null;
                Close();
            }
        }
        private async void btnCopy_Click(object sender, RoutedEventArgs e)
       {
            if (State == RegionRecordState.Recorded)
            {
                State = RegionRecordState.Copied;
                 Mouse.OverrideCursor = null;
                Close();
            }
        }
        private void UserControl_SendClicked(Object sender, Object e)
        {
            if (State == RegionRecordState.Recorded)
            {
                selectedChannel = ((dynamic)e).Channel;
                selectedOrg = ((dynamic)e).Org;
                selectedTeam = ((dynamic)e).Team;
                optionalMessage = ((dynamic)e).Message;
                includeAttachment = ((dynamic)e).IncludeAttachment;
                filename = ((dynamic)e).FileName;

                CalloutPopupService.CloseAll();
                Mouse.OverrideCursor = null;
                State = RegionRecordState.TeamsShare;
                Close();
               
            }
        }
        private async void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Escape)
            {
                Mouse.OverrideCursor = null;
                if (State == RegionRecordState.Recording)
                {
                    await Task.Run(() =>
                    {
                        sr?.StopRecording(); 
                        sr?.StopRecording();
                    });
                }
                
                Close();
            }
        }
        private void OnPopupOpenened(object sender, RoutedEventArgs e)
        {
            RadBusyIndicator.Visibility = Visibility.Collapsed;
            boxEdit.Visibility = Visibility.Collapsed;
            boxDims.Visibility = Visibility.Collapsed;
            boxSave.Visibility = Visibility.Collapsed;
            resizeBL.Visibility = Visibility.Collapsed;
            resizeBR.Visibility = Visibility.Collapsed;
            resizeTL.Visibility = Visibility.Collapsed;
            resizeTR.Visibility = Visibility.Collapsed;
            Focus();
            Topmost = true;
            this.Focus();
        }
        private void OnPopupClosed(object sender, RoutedEventArgs e)
        {
            RadBusyIndicator.Visibility = Visibility.Visible;
            boxEdit.Visibility = Visibility.Visible;
            boxDims.Visibility = Visibility.Visible;
            boxSave.Visibility = Visibility.Visible;
        }
        public System.Drawing.Image Image { get; private set; }
        private void btnTeams_Click(object sender, RoutedEventArgs e)
        {

            if (!Helpers.Helpers.CheckForInternetConnection())
            {
                btnTeams.Visibility = Visibility.Collapsed;
                return;
            }


            TeamsIntegrationPopup teamsPopup = new TeamsIntegrationPopup(filename);
            teamsPopup.SendClicked += UserControl_SendClicked;

            radcallout = new RadCallout
            {
                Background = Brushes.Transparent,
                BorderBrush = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                Content = teamsPopup,
                ArrowType = CalloutArrowType.None
            };

            var settings = new CalloutPopupSettings
            {
                Placement = PlacementMode.Center,
                ShowAnimationDuration = 0.1,
                CloseAnimationDuration = 0.1,
                ShowAnimationType = CalloutAnimation.FadeAndScale,
                CloseAnimationType = CalloutAnimation.FadeAndScale,
                AutoClose = false
            };

            CalloutPopupService.AddPopupOpenedHandler(this, OnPopupOpenened);
            CalloutPopupService.AddPopupClosedHandler(this, OnPopupClosed);

            CalloutPopupService.Show(radcallout, rect, settings);
        }

        private void PreClose(object s, EventArgs e)
        {
            closed = true;
            try
            {
                DisposeShapes();
                baseImage?.Dispose();
                m_GlobalHook.MouseDown -= M_GlobalHook_MouseDown;
                m_GlobalHook.Dispose();

                sr?.StopRecording();
            }
            catch (OutOfMemoryException)
            {
                var genericPopup = new GenericPopup
                {
                    tbNotice = { Content = "Failed to capture due to memory issues" }
                };
                genericPopup.Show();
                genericPopup.Activate();
            }
            catch (FileNotFoundException)
            {
            }

            App.ActiveRecordWindow = null;
            App.captureRecordOpen = false;

            NativeMethods.TrimMemoryUse();
        }

        public void Dispose()
        {
            sr?.Dispose();
            m_GlobalHook?.Dispose();
        }
    }
}

#pragma warning restore CA1416
