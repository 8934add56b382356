/*
 * Builds and shows the application's Windows toast notifications: a "still running in the
 * background" notice, an update offer, a display-settings restart prompt, and a capture result
 * with an optional image preview. Each public toast method lays out a ToastContent, converts it to
 * XML, wraps it in a ToastNotification, records that toast in App.CurrentToast and shows it
 * through DesktopNotificationManagerCompat. The Launch and button arguments are QueryString
 * strings, such as action=viewSavedImage&imagePath=..., which the app's activation handling reads
 * when the user clicks. TryRemoveToast hides whichever toast was last stored in App.CurrentToast.
 * The Dismissed handler re-enables DPI tracking after the display-change toast goes away.
 * CreateShortCutIfNotExist registers the shortcut and AppId that toasts from a desktop process
 * rely on.
 */
using DesktopToast;
using DrataFen.Capture;
using DrataFen.Config;
using DrataFen.Enums;
using Microsoft.QueryStringDotNET;
using NotificationsExtensions;
using NotificationsExtensions.Toasts;
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Windows.UI.Notifications;

namespace DrataFen.Helpers
{
    /// <summary>
    /// Every toast method catches and discards exceptions, so a toast that fails to build or show
    /// leaves the caller with no error and no return value to check.
    /// </summary>
    public static class ToastHelper
    {
        /// <summary>
        /// Shows a short informational toast with three lines of text and the logo, and no actions
        /// or launch arguments, so clicking it passes no action string.
        /// </summary>
        public static void CreateClosedToast()
        {
            try
            {
                var bigImageSource = string.Format("file:///{0}", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource", "solvivialogo.png"));
                ToastContent content = new()
                {
                    Visual = new ToastVisual()
                    {
                        BindingGeneric = new ToastBindingGeneric()
                        {
                            Children =
                            {
                                new AdaptiveText()
                                {
                                    Text = "The Fenêtre Capture Tool will continue running in the background."
                                },
                                new AdaptiveText()
                                {
                                    Text = "To bring it back up, press Ctrl+Up at the same time on your keyboard."
                                },
                                new AdaptiveText()
                                {
                                    Text = "You can also right click the tray icon to access the different options."
                                }
                            },
                            AppLogoOverride = new()
                            {
                                Source = bigImageSource,
                                AlternateText = "Fenêtre"
                            }
                        }
                    },
                    Duration = ToastDuration.Short,
                    Audio = new ToastAudio()
                    {
                        Silent = false
                    }
                };
                // ToastContent.GetContent yields an XML string, and the WinRT ToastNotification
                // accepts only a Windows.Data.Xml.Dom document, so the string is parsed into one
                // first.
                var xml = new global::Windows.Data.Xml.Dom.XmlDocument();
                xml.LoadXml(content.GetContent());

                // Create and show the toast
                var toast = new ToastNotification(xml);
                // The toast is stored before Show so that TryRemoveToast can hide it later; each
                // new toast replaces the previous reference.
                App.CurrentToast = toast;
                // A new notifier is created on each call rather than cached.
                var notifier = DesktopNotificationManagerCompat.CreateToastNotifier();
                notifier.Show(toast);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Offers an update through three buttons whose action values are updateApplication,
        /// remindMeLater and ignoreUntilStartup, while clicking the toast body sends openSettings.
        /// Long duration keeps it on screen longer than the capture toasts.
        /// </summary>
        public static void CreateNewUpdateToast()
        {
            try
            {
                var bigImageSource = string.Format("file:///{0}", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource", "solvivialogo.png"));
                // Each button carries an updateArgs key with an empty value beside its action, so
                // the activation side receives strings shaped like
                // action=remindMeLater&updateArgs=.
                ToastContent content = new()
                {
                    Visual = new ToastVisual()
                    {
                        BindingGeneric = new ToastBindingGeneric()
                        {
                            Children =
                            {
                                new AdaptiveText()
                                {
                                    Text = "New update available!"
                                },
                                new AdaptiveText()
                                {
                                    Text = "There is a new version available."
                                }
                            },
                            AppLogoOverride = new()
                            {
                                Source = bigImageSource,
                                AlternateText = "Fenêtre"
                            }
                        }
                    },

                    Actions = new ToastActionsCustom()
                    {
                        Buttons = {
                            new ToastButton("Update now", new QueryString()
                            {
                                {"action", "updateApplication" },
                                {"updateArgs", "" }
                            }.ToString()),

                            new ToastButton("Remind later", new QueryString()
                            {
                                {"action", "remindMeLater" },
                                {"updateArgs", "" }
                            }.ToString()),

                            new ToastButton("Ignore", new QueryString()
                            {
                                {"action", "ignoreUntilStartup" },
                                {"updateArgs", "" }
                            }.ToString())
                        }
                    },
                    Launch = new QueryString()
                    {
                        {"action", "openSettings" }
                    }.ToString(),
                    Duration = ToastDuration.Long,
                    Audio = new ToastAudio()
                    {
                        Silent = false
                    }
                };
                var xml = new global::Windows.Data.Xml.Dom.XmlDocument();
                xml.LoadXml(content.GetContent());

                // Create and show the toast
                var toast = new ToastNotification(xml);
                App.CurrentToast = toast;
                var notifier = DesktopNotificationManagerCompat.CreateToastNotifier();
                notifier.Show(toast);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Prompts a restart after a possible display-settings change. The body launch and the
        /// button both send restartApplication, and only fromButton (false or true) tells the two
        /// apart.
        /// </summary>
        public static async void CreateDpiChangeToast()
        {
            try
            {
                var bigImageSource = string.Format("file:///{0}", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource", "solvivialogo.png"));
                ToastContent content = new()
                {
                    Visual = new ToastVisual()
                    {
                        BindingGeneric = new ToastBindingGeneric()
                        {
                            Children =
                            {
                                new AdaptiveText()
                                {
                                    Text = "Attention!"
                                },
                                new AdaptiveText()
                                {
                                    Text = "Your Windows Display Settings may have changed. Please click restart to restart the application and ensure proper functionality."
                                }
                            },
                            AppLogoOverride = new()
                            {
                                Source = bigImageSource,
                                AlternateText = "Fenêtre"
                            }
                        }
                    },
                    Launch = new QueryString()
                            {
                                {"action", "restartApplication" },
                                {"fromButton", "false"}
                            }.ToString(),
                    Actions = new ToastActionsCustom()
                    {
                        Buttons = {
                            new ToastButton("Restart application", new QueryString()
                            {
                                {"action", "restartApplication" },
                                {"fromButton", "true"},
                            }.ToString())
                        }
                    },
                    Duration = ToastDuration.Long,
                    Audio = new ToastAudio()
                    {
                        Silent = false
                    }
                };
                // The inner try keeps a failure in XML loading or showing inside this method, as
                // the outer one does.
                try
                {
                    var xml = new global::Windows.Data.Xml.Dom.XmlDocument();
                    xml.LoadXml(content.GetContent());

                    // Create and show the toast
                    var toast = new ToastNotification(xml)
                    {
                        Tag = "capturetooldpinotification"
                    };
                    // When this toast is dismissed, Toast_Dismissed1 turns DPI tracking back on
                    // and refreshes the screen data. Clicking the toast raises Activated, not
                    // Dismissed, so that path does not run this handler.
                    toast.Dismissed += Toast_Dismissed1;
                    App.CurrentToast = toast;
                    try
                    {
                        // Any earlier copy with the same tag is removed from the notification
                        // history first, so repeated display changes leave a single restart prompt
                        // rather than a stack. A failure here is ignored so the new toast is still
                        // shown.
                        DesktopNotificationManagerCompat.History.Remove("capturetooldpinotification");
                    }
                    catch
                    {

                    }
                    var notifier = DesktopNotificationManagerCompat.CreateToastNotifier();

                    notifier.Show(toast);
                }
                catch
                {

                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows the result of a capture. From the tag tuple, Item2 is the image type used to pick
        /// the preview, Item3 the user action that selects the preview source, click arguments and
        /// button, and Item4 the link passed for the two link actions. Audio is silent and duration
        /// short.
        /// </summary>
        public static async void CreateToastWithImage(string text, Image capturedImage, ImageType imageType, Tuple<Image, ImageType, UserActionType, string> tag)
        {
            try
            {
                // The extension is only set for Static (png) and Animated (gif); any other
                // ImageType leaves it empty, so a temp file name would end in a bare dot.
                var imageAcceptedType = "";
                switch (imageType)
                {
                    case ImageType.Static:
                        imageAcceptedType = "png";
                        break;
                    case ImageType.Animated:
                        imageAcceptedType = "gif";
                        break;
                }
                var tempImagePath = "";
                // Copied, Teams-shared and melding captures have no file on disk of their own, so
                // they are written to a fresh file in the temp folder. The Guid name keeps two
                // captures from overwriting each other's preview.
                if (capturedImage != null &&
                    (tag.Item3 == UserActionType.ClipboardCopy || tag.Item3 == UserActionType.OpenTeamsLink || tag.Item3 == UserActionType.OpenZalsavexCallLink))
                {
                    // Path.GetTempPath ends with a separator, so this yields a name like
                    // <temp>\<guid>.png; the file is written by CaptureTasks.SaveLocal before the
                    // toast refers to it.
                    tempImagePath = Path.GetTempPath() + Guid.NewGuid().ToString() + "." + imageAcceptedType;
                    CaptureTasks.SaveLocal(capturedImage, tempImagePath, imageType);
                }
                else if (tag.Item2 == ImageType.Animated && AppConfig.output_type == OutputType.MP4 && AppConfig.show_preview_on_save)
                {
                    // For an animated capture saved as MP4 with previews on, the preview image
                    // comes from App.Mp4GifLink rather than the saved file. The branch tests
                    // tag.Item2, not the imageType parameter.
                    tempImagePath = App.Mp4GifLink;
                }
                else
                {
                    // In every remaining case the preview is App.SavedImagePath, which may be
                    // empty; an empty or whitespace path later means no image is attached.
                    tempImagePath = App.SavedImagePath;
                }
                var iconImageSource = "";
                QueryString operationArgs = new();
                ToastActionsCustom responses = new();
                // Sets the click arguments and the single button for the action. For an Item3
                // value not listed, both stay empty, so the toast has no buttons and an empty
                // launch string.
                switch (tag.Item3)
                {
                    case UserActionType.ClipboardCopy:
                        operationArgs = new QueryString()
                        {
                            {"action", "viewCopiedImage" },
                            {"imagePath", tempImagePath}
                        };
                        responses = new ToastActionsCustom()
                        {
                            Buttons = {
                                new ToastButton("Open in explorer", new QueryString()
                                {
                                    {"action", "openCopiedImageInExplorer" },
                                    {"imagePath", tempImagePath }
                                }.ToString())
                            }
                        };
                        break;
                    // Saved captures pass App.SavedImagePath in their arguments even when the
                    // preview above came from Mp4GifLink.
                    case UserActionType.SavedToLocal:
                        operationArgs = new QueryString()
                        {
                            {"action", "viewSavedImage" },
                            {"imagePath", App.SavedImagePath}
                        };
                        responses = new ToastActionsCustom()
                        {
                            Buttons = {
                                new ToastButton("Open in explorer", new QueryString()
                                {
                                    {"action", "openSavedImageInExplorer" },
                                    {"imagePath", App.SavedImagePath }
                                }.ToString())
                            }
                        };
                        break;
                    // For both link actions the body click and the button send the same action and
                    // link, so either gesture opens the link from Item4.
                    case UserActionType.OpenTeamsLink:
                        operationArgs = new QueryString()
                        {
                            { "action", "openTeamsLink" },
                            { "teamsLink", tag.Item4 }
                        };
                        responses = new ToastActionsCustom()
                        {
                            Buttons = { new ToastButton("Open in Teams", new QueryString()
                                {
                                    { "action", "openTeamsLink" },
                                    { "teamsLink", tag.Item4 }
                                }.ToString())
                            }
                        };
                        break;
                    case UserActionType.OpenZalsavexCallLink:
                        operationArgs = new QueryString()
                        {
                            { "action", "openZalsavexLink" },
                            { "zalsavexLink", tag.Item4 }
                        };
                        responses = new ToastActionsCustom()
                        {
                            Buttons = { new ToastButton("Open in ZALSAVEX Meldingen", new QueryString()
                                {
                                    { "action", "openZalsavexLink" },
                                    { "zalsavexLink",  tag.Item4 }
                                }.ToString())
                            }
                        };
                        break;
                }
                // The default logo is replaced only for OpenZalsavexCallLink, which uses a
                // different image from the Resource folder.
                iconImageSource = string.Format("file:///{0}", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource", "solvivialogo.png"));
                if (tag.Item3 == UserActionType.OpenZalsavexCallLink)
                {
                    iconImageSource = string.Format("file:///{0}", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource", "vnablogo.png"));
                }
                ToastVisual visual = new ToastVisual()
                {
                    BindingGeneric = new ToastBindingGeneric()
                    {
                        Children =
                            {
                                new AdaptiveText()
                                {
                                    Text = text
                                }
                            },
                        AppLogoOverride = new()
                        {
                            Source = iconImageSource,
                            AlternateText = "Fenêtre"
                        }
                    }
                };
                if (!string.IsNullOrWhiteSpace(tempImagePath))
                {
                    visual.BindingGeneric.Children.Add(new AdaptiveImage()
                    {
                        Source = tempImagePath,
                        HintRemoveMargin = true,
                        HintAlign = AdaptiveImageAlign.Stretch
                    });
                }
                // Construct the toast content
                var content = new ToastContent()
                {
                    Visual = visual,
                    Actions = responses,
                    Launch = operationArgs.ToString(),
                    Duration = ToastDuration.Short,
                    Audio = new ToastAudio()
                    {
                        Silent = true
                    }
                };
                try
                {
                    var xml = new global::Windows.Data.Xml.Dom.XmlDocument();
                    xml.LoadXml(content.GetContent());

                    // Create and show the toast
                    var toast = new ToastNotification(xml);
                    // CurrentToast is updated before Show, so even if showing fails,
                    // TryRemoveToast will target this toast.
                    App.CurrentToast = toast;
                    try
                    {
                        var notifier = DesktopNotificationManagerCompat.CreateToastNotifier();
                        notifier.Show(toast);
                    }
                    catch
                    {

                    }
                }
                catch
                {
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Handles every dismissal reason (user closed, timed out or hidden by the app) the same
        /// way, because args.Reason is not checked. It sets the flag before refreshing the
        /// per-screen DPI data and the active-monitor list, so listening resumes before the new
        /// data is read.
        /// </summary>
        private static void Toast_Dismissed1(ToastNotification sender, ToastDismissedEventArgs args)
        {
            App.StartListeningForDpiChanges = true;
            App.SetDpiPerScreen();
            App.activemonitors = App.GetActiveMonitors();
        }

        /// <summary>
        /// Hides the toast last stored in App.CurrentToast. If none was ever shown or it is already
        /// gone, the resulting exception is swallowed.
        /// </summary>
        public static void TryRemoveToast()
        {
            try
            {
                var notifier = DesktopNotificationManagerCompat.CreateToastNotifier();
                notifier.Hide(App.CurrentToast);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns true when the shortcut check and install finish, and false if any exception is
        /// thrown, so callers can tell whether desktop toasts are likely to work.
        /// </summary>
        public async static Task<bool> CreateShortCutIfNotExist()
        {
            // Only the shortcut fields matter here, so ToastXml is empty. The AppId and activator
            // Guid are written into the shortcut in the executing assembly's folder, and Windows
            // ties toasts from this process to that shortcut.
            var toastRequest = new ToastRequest()
            {
                ToastXml = "",
                ShortcutFileName = "Fenêtre Capture Tool.lnk",
                ShortcutTargetFilePath = Assembly.GetExecutingAssembly().Location,
                AppId = "TalleVia",
                ActivatorId = Guid.Parse("27d96710-1493-4741-8be9-bda8ccf8acb7")
            };
            try
            {
                // CheckInstallShortcut creates the shortcut only when it is not already in place,
                // so calling this at each start is harmless.
                await ToastManager.CheckInstallShortcut(toastRequest);
                return true;
            }
            catch (Exception)
            {
                // Any failure is reduced to false without detail, so the exception type and
                // message are not passed on.
                return false;
            }
        }
    }
}
