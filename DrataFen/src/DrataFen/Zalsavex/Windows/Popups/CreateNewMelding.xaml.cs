/*
 * A WPF pop-up form that builds a new call from screen captures (bitmaps, GIFs or MP4 streams),
 * lets the user fill in lookup fields and filenames, and hands the result to its host through
 * events. Each instance either resumes the form state kept in
 * ZalsavexGlobals.CreateNewMeldingViewModel or starts fresh and loads its lists on a
 * BackgroundWorker. Close, Send and Add-another store the current view model back in that global
 * so the next pop-up continues where this one stopped; Reset, and deleting every capture, clear
 * it. Selection handlers reload dependent lists, toggle combo boxes, and call Validate methods
 * that mark invalid fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Zalsavex.CallApplication.OutlookAddin.Models;
using Zalsavex.CallApplication.Model;
using Telerik.Windows.Controls;
using DrataFen.Zalsavex.Classes;
using DrataFen.Zalsavex.ViewModels;
using System.Windows.Controls.Primitives;
using Zalsavex.CallApplication.OutlookAddin.Models.Validation;
using System.Windows.Input;
using Button = System.Windows.Controls.Button;
using ListBox = System.Windows.Controls.ListBox;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;
using System.Windows.Media.Animation;
using Application = System.Windows.Application;

namespace DrataFen.Zalsavex.Windows.Popups
{
    public partial class CreateNewMelding : UserControl
    {
        /// <summary>
        /// Holds the form state and is set as DataContext at the end of each constructor; it may be
        /// stored in ZalsavexGlobals when the pop-up closes.
        /// </summary>
        public CreateNewMeldingViewModel viewmodel;
        /// <summary>
        /// SendClicked carries the view model's CallApplicationAddViewModel. The other three events
        /// pass null as their argument.
        /// </summary>
        public event EventHandler<CallAddViewModel> SendClicked;
        public event EventHandler<object> ResetClicked;
        public event EventHandler<object> AddAnotherClicked;
        public event EventHandler<object> CloseButtonClicked;
        public RadCallout callout;

        /// <summary>
        /// The capture's display filename comes from the bitmap's Tag, which is cast to string, so
        /// Tag must hold a string path. For example, "captures\shot1.png" becomes "shot1". When a
        /// saved view model exists it is copied together with the new capture, and LoadData is not
        /// run, so lists and combo enablement come from that copy.
        /// </summary>
        public CreateNewMelding(Bitmap addedImage, bool asGif = false, string actualSavedPath = null)
        {
            InitializeComponent();
            FixStyling();
            if (ZalsavexGlobals.CreateNewMeldingViewModel != null)
            {
                // Resume path: the saved view model supplies earlier field values and captures.
                viewmodel = new CreateNewMeldingViewModel(ZalsavexGlobals.CreateNewMeldingViewModel, addedImage, asGif, actualSavedPath);
            }
            else
            {
                // Fresh path: version, subcategory and environment start as optional. The category
                // chosen later may make some of them required again.
                viewmodel = new CreateNewMeldingViewModel(addedImage, asGif, actualSavedPath);
                viewmodel.IsVersionRequired = false;
                viewmodel.IsSubCategoryRequired = false;
                viewmodel.IsEnvironmentRequired = false;
                // When an add-to-existing view model is alive, the new capture goes into its list
                // and this view model points at that same collection. Changes made through either
                // one are therefore visible to both.
                if (ZalsavexGlobals.AddToExistingMeldingViewModel != null)
                {
                    if (asGif)
                    {
                        ZalsavexGlobals.AddToExistingMeldingViewModel.ImagesWithFilenames.Add(new ImageWithFileName(viewmodel.BitmapToImageSource(addedImage), Path.GetFileNameWithoutExtension((string)addedImage.Tag), FileType.Gif, actualSavedPath));
                    }
                    else
                    {
                        ZalsavexGlobals.AddToExistingMeldingViewModel.ImagesWithFilenames.Add(new ImageWithFileName(viewmodel.BitmapToImageSource(addedImage), Path.GetFileNameWithoutExtension((string)addedImage.Tag), FileType.Image, actualSavedPath));
                    }
                    viewmodel.ImagesWithFilenames = ZalsavexGlobals.AddToExistingMeldingViewModel.ImagesWithFilenames;
                }
                // Runs only on the fresh path, because a resumed view model already has its lists.
                LoadData();
            }
            // Assigned last, so bindings attach to the view model whichever branch built it.
            DataContext = viewmodel;
        }

        /// <summary>
        /// Same two paths as the bitmap constructor, but for a video capture held in a MemoryStream
        /// with an explicit filename.
        /// </summary>
        public CreateNewMelding(MemoryStream mp4, string filename, string actualSavedPath)
        {
            InitializeComponent();
            FixStyling();
            if (ZalsavexGlobals.CreateNewMeldingViewModel != null)
            {
                viewmodel = new CreateNewMeldingViewModel(ZalsavexGlobals.CreateNewMeldingViewModel, mp4, filename, actualSavedPath);
            }
            else
            {
                viewmodel = new CreateNewMeldingViewModel(mp4, filename, actualSavedPath);
                viewmodel.IsVersionRequired = false;
                viewmodel.IsSubCategoryRequired = false;
                viewmodel.IsEnvironmentRequired = false;
                if (ZalsavexGlobals.AddToExistingMeldingViewModel != null)
                {
                    ZalsavexGlobals.AddToExistingMeldingViewModel.ImagesWithFilenames.Add(new ImageWithFileName(mp4, filename, actualSavedPath));
                    viewmodel.ImagesWithFilenames = ZalsavexGlobals.AddToExistingMeldingViewModel.ImagesWithFilenames;
                }
                LoadData();
            }
            DataContext = viewmodel;
        }

        /// <summary>
        /// Gives each Telerik and input control the same Windows8 theme. It runs right after
        /// InitializeComponent, before any data is bound.
        /// </summary>
        private void FixStyling()
        {
            StyleManager.SetTheme(cmbApplications, new Windows8Theme());
            StyleManager.SetTheme(cmbEnviroments, new Windows8Theme());
            StyleManager.SetTheme(cmbCategories, new Windows8Theme());
            StyleManager.SetTheme(cmbSubCategories, new Windows8Theme());
            StyleManager.SetTheme(cmbStatusses, new Windows8Theme());
            StyleManager.SetTheme(cmbAssigedTo, new Windows8Theme());
            StyleManager.SetTheme(cmbReportedBy, new Windows8Theme());
            StyleManager.SetTheme(cmbDetectedInVersion, new Windows8Theme());
            StyleManager.SetTheme(Title, new Windows8Theme());
            StyleManager.SetTheme(description, new Windows8Theme());
            StyleManager.SetTheme(cmbPriorities, new Windows8Theme());
        }

        /// <summary>
        /// The DoWork lambda runs off the UI thread and blocks on each task's Result in turn.
        /// RunWorkerCompleted is raised back on the thread that called RunWorkerAsync, so it can
        /// touch busyIndicator and the combo boxes. If DoWork throws, RunWorkerCompleted still runs
        /// with the error in its event args, so the busy indicator is still cleared.
        /// </summary>
        private void LoadData()
        {
            var worker = new BackgroundWorker();

            worker.DoWork += (o, ea) =>
            {
                // Collections are refreshed before TrySetDefaults and the FirstOrDefault lookups
                // below, because those lookups search these lists.
                _ = viewmodel.RefreshObservableCollections().Result;
                viewmodel.TrySetDefaults();
                // The user id and support-role flag are fetched from the server only while
                // CurrentUser is null. Otherwise the values already in ZalsavexGlobals are used.
                if (ZalsavexGlobals.CurrentUser == null)
                {
                    ZalsavexGlobals.CurrentUserId = App.HttpHelper.GetUserIdByToken().Result;
                    ZalsavexGlobals.CurrentUserHasSupplierOrZalsavexSupportRight = App.HttpHelper.HasSupplierOrZalsavexSupportRole().Result;
                }
                // FirstOrDefault yields null when no user matches, which leaves ReportedBy empty
                // for the user to pick.
                viewmodel.ReportedBy = viewmodel.CallApplicationUsers.FirstOrDefault(x => x.Id == ZalsavexGlobals.CurrentUserId.Value);
                var zalsavexFbId = Config.AppConfig.vnabcallapplication_vnabfbuserid;
                // Picks the first category whose title contains "standaard" in any letter case;
                // the result is null if none does.
                viewmodel.SelectedCategory = viewmodel.Categories.FirstOrDefault(x => x.Title.IndexOf("standaard", StringComparison.OrdinalIgnoreCase) >= 0);
                viewmodel.AssignedTo = viewmodel.CallApplicationUsers.FirstOrDefault(x => x.Id == zalsavexFbId);
                // One flag opens or locks three fields together: reporter, status and assignee are
                // editable only for users with the support right.
                viewmodel.CanEditReportedBy = viewmodel.CanEditStatus = viewmodel.CanEditAssignedTo = ZalsavexGlobals.CurrentUserHasSupplierOrZalsavexSupportRight;
            };
            worker.RunWorkerCompleted += (o, ea) =>
            {
                busyIndicator.IsBusy = false;
                SetComboboxEnabled();
            };
            busyIndicator.IsBusy = true;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Removes the last capture in the list, which is the one this pop-up appended when it
        /// opened. Last throws on an empty list, so at least one capture is expected here.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            viewmodel.ImagesWithFilenames.Remove(viewmodel.ImagesWithFilenames.Last());
            if (ZalsavexGlobals.AddToExistingMeldingViewModel != null)
            {
                if (ZalsavexGlobals.AddToExistingMeldingViewModel.ImagesWithFilenames.Count != 0 && ZalsavexGlobals.AddToExistingMeldingViewModel.ImagesWithFilenames != viewmodel.ImagesWithFilenames)
                {
                    // A shared collection has already lost the capture above; a separate one is
                    // trimmed as well.
                    ZalsavexGlobals.AddToExistingMeldingViewModel.ImagesWithFilenames.Remove(ZalsavexGlobals.AddToExistingMeldingViewModel.ImagesWithFilenames.Last());
                }
            }
            // Saving the view model before closing lets the next pop-up resume the entered fields.
            ZalsavexGlobals.CreateNewMeldingViewModel = viewmodel;
            CalloutPopupService.CloseAll();
            CloseButtonClicked?.Invoke(this, null);
        }

        /// <summary>
        /// The == is a reference comparison against the Brushes.Red instance. When the button
        /// carries that brush, clicking only runs every validator so the missing or invalid fields
        /// get marked, and nothing is sent.
        /// </summary>
        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            if (btnSend.Background == System.Windows.Media.Brushes.Red)
            {
                ValidateApplications();
                ValidateEnviroments();
                ValidateCategories();
                ValidateSubCategories();
                ValidateTitle();
                ValidateStatuses();
                ValidateReportedBy();
                ValidateReportedBy();
                ValidateDetectedInVersion();
                ValidatePriorities();
                ValidateDescription();
                ValidateImageTextboxes();
            }
            else
            {
                // Stored before raising SendClicked, so a handler that opens a new pop-up already
                // finds the saved state.
                ZalsavexGlobals.CreateNewMeldingViewModel = viewmodel;
                if (ZalsavexGlobals.AddToExistingMeldingViewModel != null)
                {
                    // Replaces the other view model's list reference with this one's, so both end
                    // up sharing one collection.
                    ZalsavexGlobals.AddToExistingMeldingViewModel.ImagesWithFilenames = viewmodel.ImagesWithFilenames;
                }
                SendClicked?.Invoke(this, viewmodel.CallApplicationAddViewModel);
            }
        }

        /// <summary>
        /// Keeps the entered state and shared capture list, then lets the host start another
        /// capture.
        /// </summary>
        private void btnAddAnother_Click(object sender, RoutedEventArgs e)
        {
            ZalsavexGlobals.CreateNewMeldingViewModel = viewmodel;
            if (ZalsavexGlobals.AddToExistingMeldingViewModel != null)
            {
                ZalsavexGlobals.AddToExistingMeldingViewModel.ImagesWithFilenames = viewmodel.ImagesWithFilenames;
            }
            AddAnotherClicked?.Invoke(this, null);
        }

        /// <summary>
        /// Clearing both globals makes the next pop-up start fresh. LoadData then refills lists and
        /// defaults for this instance.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            ZalsavexGlobals.CreateNewMeldingViewModel = null;
            ZalsavexGlobals.AddToExistingMeldingViewModel = null;
            viewmodel.ResetDefaults();
            LoadData();
            ResetClicked?.Invoke(this, null);
        }
    
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateImageTextboxes();
        }

        /// <summary>
        /// The label's count is updated on every change, even to zero. The delete button is shown
        /// only while at least one item is selected.
        /// </summary>
        private void imagesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            deleteImageText.Text = $"Delete selected captures ({imagesListBox.SelectedItems.Count})";
            if (imagesListBox.SelectedItems != null && imagesListBox.SelectedItems.Count != 0)
            {
                btnDeleteSelected.Visibility = Visibility.Visible;
            }
            else
            {
                btnDeleteSelected.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Items and SelectedItems are copied into plain lists first, because both change while
        /// ImagesWithFilenames is edited. Streams are disposed only for Mp4 or Gif entries that
        /// have one. The collection is emptied and refilled in place rather than replaced, so any
        /// view model sharing this instance sees the result. Example: with three captures and one
        /// selected, Clear runs and the two remaining captures are re-added in their old order.
        /// </summary>
        private void btnDeleteSelected_Click(object sender, RoutedEventArgs e)
        {
            List<ImageWithFileName> imagesToRemove = new List<ImageWithFileName>();
            List<ImageWithFileName> images = new List<ImageWithFileName>();
            foreach (var item in imagesListBox.Items)
            {
                images.Add(item as ImageWithFileName);
            }
            foreach (var item in imagesListBox.SelectedItems)
            {
                imagesToRemove.Add(item as ImageWithFileName);
            }
            foreach (var item in imagesToRemove)
            {
                if (item.FileType == FileType.Mp4 || item.FileType == FileType.Gif)
                {
                    if (item.Mp4Stream != null)
                    {
                        item.Mp4Stream.Dispose();
                    }
                }
                images.Remove(item);
            }
            viewmodel.ImagesWithFilenames.Clear();
            foreach (var item in images)
            {
                viewmodel.ImagesWithFilenames.Add(item);
            }
            // Removing every capture ends the session: both globals are dropped and the pop-up
            // closes, so the next capture starts with a fresh form.
            if (viewmodel.ImagesWithFilenames.Count == 0)
            {
                ZalsavexGlobals.CreateNewMeldingViewModel = null;
                ZalsavexGlobals.AddToExistingMeldingViewModel = null;
                CalloutPopupService.CloseAll();
                CloseButtonClicked?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Each combo box and its drop-down button are enabled together, and only when the backing
        /// list is non-null and non-empty. CallApplicationUsers drives both the assigned-to and
        /// reported-by pairs.
        /// </summary>
        public void SetComboboxEnabled()
        {
            if (viewmodel.Applications == null || viewmodel.Applications.Count == 0)
            {
                cmbApplications.IsEnabled = false;
                cmbApplicationsDropDownButton.IsEnabled = false;
            }
            else
            {
                cmbApplications.IsEnabled = true;
                cmbApplicationsDropDownButton.IsEnabled = true;
            }
            if (viewmodel.Enviroments == null || viewmodel.Enviroments.Count == 0)
            {
                cmbEnviroments.IsEnabled = false;
                cmbEnviromentsDropdownButton.IsEnabled = false;
            }
            else
            {
                cmbEnviroments.IsEnabled = true;
                cmbEnviromentsDropdownButton.IsEnabled = true;
            }
            if (viewmodel.Categories == null || viewmodel.Categories.Count == 0)
            {
                cmbCategories.IsEnabled = false;
                cmbCategoriesDropDownButton.IsEnabled = false;
            }
            else
            {
                cmbCategories.IsEnabled = true;
                cmbCategoriesDropDownButton.IsEnabled = true;
            }
            if (viewmodel.SubCategories == null || viewmodel.SubCategories.Count == 0)
            {
                cmbSubCategories.IsEnabled = false;
                cmbSubCategoriesDropDownButton.IsEnabled = false;
            }
            else
            {
                cmbSubCategories.IsEnabled = true;
                cmbSubCategoriesDropDownButton.IsEnabled = true;
            }
            if (viewmodel.Statuses == null || viewmodel.Statuses.Count == 0)
            {
                cmbStatusses.IsEnabled = false;
                cmbStatussesDropDownButton.IsEnabled = false;
            }
            else
            {
                cmbStatusses.IsEnabled = true;
                cmbStatussesDropDownButton.IsEnabled = true;
            }
            if (viewmodel.CallApplicationUsers == null || viewmodel.CallApplicationUsers.Count == 0)
            {
                cmbAssigedTo.IsEnabled = false;
                cmbAssignedToDropDown.IsEnabled = false;
            }
            else
            {
                cmbAssigedTo.IsEnabled = true;
                cmbAssignedToDropDown.IsEnabled = true;
            }
            if (viewmodel.CallApplicationUsers == null || viewmodel.CallApplicationUsers.Count == 0)
            {
                cmbReportedBy.IsEnabled = false;
                cmbReportedByDropDownButton.IsEnabled = false;
            }
            else
            {
                cmbReportedBy.IsEnabled = true;
                cmbReportedByDropDownButton.IsEnabled = true;
            }
            if (viewmodel.Versions == null || viewmodel.Versions.Count == 0)
            {
                cmbDetectedInVersion.IsEnabled = false;
                cmbDetectedInVersionDropDownButton.IsEnabled = false;
            }
            else
            {
                cmbDetectedInVersion.IsEnabled = true;
                cmbDetectedInVersionDropDownButton.IsEnabled = true;
            }
            if (viewmodel.Priorities == null || viewmodel.Priorities.Count == 0)
            {
                cmbPriorities.IsEnabled = false;
                cmbPrioritiesDropDownButton.IsEnabled = false;
            }
            else
            {
                cmbPriorities.IsEnabled = true;
                cmbPrioritiesDropDownButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Dependent lists are cleared and reloaded only while cmbApplications reports
        /// IsHighlighted. Environments are awaited before versions. Validation runs only when a
        /// previous selection was removed. For example, going from null to an application has no
        /// removed items and marks nothing, while clearing a chosen application removes one item
        /// and marks the field.
        /// </summary>
        private async void cmbApplications_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbApplications.IsHighlighted)
            {
                viewmodel.Versions?.Clear();
                viewmodel.Enviroments?.Clear();
                viewmodel.DetectedInVersion = null;
                viewmodel.SelectedEnviroment = null;
                await viewmodel.LoadEnviroments();
                await viewmodel.LoadVersions();
            }
            SetComboboxEnabled();
            if (e.RemovedItems.Count != 0)
            {
                ValidateApplications();
            }
        }

        /// <summary>
        /// Changing the environment clears the version list and the chosen version before versions
        /// are reloaded. It is validated only while the environment is required.
        /// </summary>
        private async void cmbEnviroments_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbEnviroments.IsHighlighted)
            {
                viewmodel.Versions?.Clear();
                viewmodel.DetectedInVersion = null;
                await viewmodel.LoadVersions();
            }
            SetComboboxEnabled();
            if (e.RemovedItems.Count != 0 && viewmodel.IsEnvironmentRequired)
            {
                ValidateEnviroments();
            }
        }

        /// <summary>
        /// Priorities are reloaded first, so SetComboboxEnabled sees the new list. The category
        /// then decides which fields are shown and required. Id 3 makes the subcategory visible and
        /// required. Titles are compared in lower case: "fout" requires both environment and
        /// version, "st. verzoek" and "standaard verzoek" require only the environment and hide the
        /// version, and any other title hides both. When no category is selected, the visibility
        /// and required flags keep their last values.
        /// </summary>
        private async void cmbCategories_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            await viewmodel.LoadPriorities();
            SetComboboxEnabled();
            if (viewmodel.SelectedCategory != null)
            {
                if (viewmodel.SelectedCategory.Id == 3)
                {
                    lblSubcategory.Visibility = Visibility.Visible;
                    cmbSubCategories.Visibility = Visibility.Visible;
                    cmbSubCategoriesDropDownButton.Visibility = Visibility.Visible;
                    lblSubcategory.Text = "Subcategory: *";
                    viewmodel.IsSubCategoryRequired = true;
                }
                else
                {
                    lblSubcategory.Visibility = Visibility.Collapsed;
                    cmbSubCategories.Visibility = Visibility.Collapsed;
                    cmbSubCategoriesDropDownButton.Visibility = Visibility.Collapsed;
                    lblSubcategory.Text = "Subcategory: ";
                    viewmodel.IsSubCategoryRequired = false;
                }

                switch (viewmodel.SelectedCategory.Title.ToLower())
                {
                    case "fout":
                        viewmodel.IsVersionRequired = true;
                        viewmodel.IsEnvironmentRequired = true;
                        lblEnviroment.Visibility = Visibility.Visible;
                        cmbEnviroments.Visibility = Visibility.Visible;
                        cmbEnviromentsDropdownButton.Visibility = Visibility.Visible;
                        lblVersion.Visibility = Visibility.Visible;
                        cmbDetectedInVersion.Visibility = Visibility.Visible;
                        cmbDetectedInVersionDropDownButton.Visibility = Visibility.Visible;
                        lblEnviroment.Text = "Enviroment: *";
                        lblVersion.Text = "Found in version: *";
                        break;
                    case "st. verzoek":
                    case "standaard verzoek":
                        lblEnviroment.Visibility = Visibility.Visible;
                        cmbEnviroments.Visibility = Visibility.Visible;
                        cmbEnviromentsDropdownButton.Visibility = Visibility.Visible;
                        lblVersion.Visibility = Visibility.Collapsed;
                        cmbDetectedInVersion.Visibility = Visibility.Collapsed;
                        cmbDetectedInVersionDropDownButton.Visibility = Visibility.Collapsed;
                        lblEnviroment.Text = "Enviroment: *";
                        lblVersion.Text = "Found in version: ";
                        viewmodel.IsVersionRequired = false;
                        viewmodel.IsEnvironmentRequired = true;
                        break;
                    default:
                        lblEnviroment.Text = "Enviroment: ";
                        lblVersion.Text = "Found in version: ";
                        viewmodel.IsVersionRequired = false;
                        viewmodel.IsEnvironmentRequired = false;
                        lblEnviroment.Visibility = Visibility.Collapsed;
                        cmbEnviroments.Visibility = Visibility.Collapsed;
                        cmbEnviromentsDropdownButton.Visibility = Visibility.Collapsed;
                        lblVersion.Visibility = Visibility.Collapsed;
                        cmbDetectedInVersion.Visibility = Visibility.Collapsed;
                        cmbDetectedInVersionDropDownButton.Visibility = Visibility.Collapsed;
                        break;
                }
            }
            if (e.RemovedItems.Count != 0)
            {
                ValidateCategories();
            }
        }

        /// <summary>
        /// These selection handlers re-evaluate combo enablement and validate only after a previous
        /// value was removed. The subcategory, environment and version handlers also validate only
        /// while that field is required.
        /// </summary>
        private void cmbSubCategories_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetComboboxEnabled();
            if (e.RemovedItems.Count != 0 && viewmodel.IsSubCategoryRequired)
            {
                ValidateSubCategories();
            }
        }

        private void cmbStatusses_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetComboboxEnabled();
            if (e.RemovedItems.Count != 0)
            {
                ValidateStatuses();
            }
        }
        /// <summary>
        /// Only refreshes enablement; no validation exists for the assignee.
        /// </summary>
        private void cmbAssigedTo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetComboboxEnabled();
        }

        private void cmbReportedBy_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetComboboxEnabled();
            if (e.RemovedItems.Count != 0)
            {
                ValidateReportedBy();
            }
        }
        private void cmbDetectedInVersion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetComboboxEnabled();
            if (e.RemovedItems.Count != 0 && viewmodel.IsVersionRequired)
            {
                ValidateDetectedInVersion();
            }
        }
        private void cmbPriorities_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetComboboxEnabled();
            if (e.RemovedItems.Count != 0)
            {
                ValidatePriorities();
            }
        }
        /// <summary>
        /// The view model is updated from the text box before the binding is pushed, so validation
        /// sees the current text.
        /// </summary>
        private void description_TextChanged(object sender, TextChangedEventArgs e)
        {
            viewmodel.Description = description.Text;
            ValidateDescription();
        }

        private void Title_TextChanged(object sender, TextChangedEventArgs e)
        {
            viewmodel.Title = Title.Text;
            ValidateTitle();
        }

        /// <summary>
        /// Each drop-down button clears the current selection and focuses its combo box. If the
        /// list is closed, the search text is emptied and Populate is called with an empty string,
        /// so the full list is offered again.
        /// </summary>
        private void cmbApplicationsDropDownButton_Click(object sender, RoutedEventArgs e)
        {
            viewmodel.SelectedApplication = null;
            cmbApplications.Focus();
            if (cmbApplications != null && !cmbApplications.IsDropDownOpen)
            {
                cmbApplications.SearchText = string.Empty;
                cmbApplications.Populate(string.Empty);
            }
        }

        private void cmbEnviromentsDropdownButton_Click(object sender, RoutedEventArgs e)
        {
            viewmodel.SelectedEnviroment = null;
            cmbEnviroments.Focus();
            if (cmbEnviroments != null && !cmbEnviroments.IsDropDownOpen)
            {
                cmbEnviroments.SearchText = string.Empty;
                cmbEnviroments.Populate(string.Empty);
            }
        }

        private void cmbCategoriesDropDownButton_Click(object sender, RoutedEventArgs e)
        {
            viewmodel.SelectedCategory = null;
            cmbCategories.Focus();
            if (cmbCategories != null && !cmbCategories.IsDropDownOpen)
            {
                cmbCategories.SearchText = string.Empty;
                cmbCategories.Populate(string.Empty);
            }
        }

        private void cmbSubCategoriesDropDownButton_Click(object sender, RoutedEventArgs e)
        {
            viewmodel.SelectedSubCategory = null;
            cmbSubCategories.Focus();
            if (cmbSubCategories != null && !cmbSubCategories.IsDropDownOpen)
            {
                cmbSubCategories.SearchText = string.Empty;
                cmbSubCategories.Populate(string.Empty);
            }
        }

        private void cmbStatussesDropDownButton_Click(object sender, RoutedEventArgs e)
        {
            viewmodel.SelectedStatus = null;
            cmbStatusses.Focus();
            if (cmbStatusses != null && !cmbStatusses.IsDropDownOpen)
            {
                cmbStatusses.SearchText = string.Empty;
                cmbStatusses.Populate(string.Empty);
            }
        }

        private void cmbAssignedToDropDown_Click(object sender, RoutedEventArgs e)
        {
            viewmodel.AssignedTo = null;
            cmbAssigedTo.Focus();
            if (cmbAssigedTo != null && !cmbAssigedTo.IsDropDownOpen)
            {
                cmbAssigedTo.SearchText = string.Empty;
                cmbAssigedTo.Populate(string.Empty);
            }
        }

        private void cmbReportedByDropDownButton_Click(object sender, RoutedEventArgs e)
        {
            viewmodel.ReportedBy = null;
            cmbReportedBy.Focus();
            if (cmbReportedBy != null && !cmbReportedBy.IsDropDownOpen)
            {
                cmbReportedBy.SearchText = string.Empty;
                cmbReportedBy.Populate(string.Empty);
            }
        }

        private void cmbDetectedInVersionDropDownButton_Click(object sender, RoutedEventArgs e)
        {
            viewmodel.DetectedInVersion = null;
            cmbDetectedInVersion.Focus();
            if (cmbDetectedInVersion != null && !cmbDetectedInVersion.IsDropDownOpen)
            {
                cmbDetectedInVersion.SearchText = string.Empty;
                cmbDetectedInVersion.Populate(string.Empty);
            }
        }

        private void cmbPrioritiesDropDownButton_Click(object sender, RoutedEventArgs e)
        {
            viewmodel.SelectedPriority = null;
            cmbPriorities.Focus();
            if (cmbPriorities != null && !cmbPriorities.IsDropDownOpen)
            {
                cmbPriorities.SearchText = string.Empty;
                cmbPriorities.Populate(string.Empty);
            }
        }

        //Validation
        private void ValidateImageTextboxes()
        {
            viewmodel.HasImageTextError = false;
            // Walks every generated item container, but only realized containers exist; with a
            // virtualizing panel an off-screen index returns null and is skipped. Each pass starts
            // by clearing the flag and every mark, so one pass reflects only the current filenames.
            for (int i = 0; i < imagesListBox.Items.Count; i++)
            {
                var container = imagesListBox.ItemContainerGenerator.ContainerFromIndex(i);
                if (container == null)
                {
                    continue;
                }
                // FindVisualChild returns the first TextBox found depth-first in the row. That
                // TextBox's Tag must hold the row's ImageWithFileName.
                var textbox = FindVisualChild<TextBox>(container);
                RadComboboxValidation.ValidationClear(textbox);
                ImageWithFileName zalsavexFile = (ImageWithFileName)textbox.Tag;
                // The checks run in order and only the first failure is shown: empty or
                // whitespace, then characters from GetInvalidFileNameChars, then duplicates.
                if (string.IsNullOrWhiteSpace(zalsavexFile.Filename))
                {
                    RadComboboxValidation.ValidationMarkInvalid(textbox, "Filename cannot be empty");
                    viewmodel.HasImageTextError = true;
                }
                else if (zalsavexFile.Filename.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
                {
                    RadComboboxValidation.ValidationMarkInvalid(textbox, "Please enter a valid filename");
                    viewmodel.HasImageTextError = true;
                }
                else if (viewmodel.ImagesWithFilenames.Where(x => x.Filename == zalsavexFile.Filename).ToList().Count > 1)
                {
                    RadComboboxValidation.ValidationMarkInvalid(textbox, "Duplicate filename");
                    viewmodel.HasImageTextError = true;
                }
            }
            viewmodel.SetCanSend();
        }

        /// <summary>
        /// These validators only mark fields and never clear an earlier mark. With a null list,
        /// ?.Count == 0 is false, so the "no ... chosen" message is used instead of "none found".
        /// The "none found" message appears only for a list that exists but is empty.
        /// </summary>
        private void ValidateApplications()
        {
            if (viewmodel.SelectedApplication == null)
            {
                if (viewmodel.Applications?.Count == 0)
                {
                    RadComboboxValidation.ValidationMarkInvalid(cmbApplications, "No applications found.");
                }
                else
                {
                    RadComboboxValidation.ValidationMarkInvalid(cmbApplications, "No application chosen");
                }
            }
        }

        /// <summary>
        /// Environment, subcategory and version are marked only when their required flag is set.
        /// </summary>
        private void ValidateEnviroments()
        {
            if (viewmodel.SelectedEnviroment == null && viewmodel.IsEnvironmentRequired)
            {
                RadComboboxValidation.ValidationMarkInvalid(cmbEnviroments, "Please choose a valid enviroment");
            }
        }

        private void ValidateSubCategories()
        {
            if (viewmodel.SelectedSubCategory == null && viewmodel.IsSubCategoryRequired)
            {
                RadComboboxValidation.ValidationMarkInvalid(cmbSubCategories, "Please choose a subcategory");
            }
        }
        private void ValidateCategories()
        {
            if (viewmodel.SelectedCategory == null)
            {
                if (viewmodel.Categories?.Count == 0)
                {
                    RadComboboxValidation.ValidationMarkInvalid(cmbCategories, "No categories found");
                }
                else
                {
                    RadComboboxValidation.ValidationMarkInvalid(cmbCategories, "Please choose a valid category");
                }
            }
        }
        private void ValidateStatuses()
        {
            if (viewmodel.SelectedStatus == null)
            {
                if (viewmodel.Statuses?.Count == 0)
                {
                    RadComboboxValidation.ValidationMarkInvalid(cmbStatusses, "No statuses found");
                }
                else
                {
                    RadComboboxValidation.ValidationMarkInvalid(cmbStatusses, "Please choose a valid status");
                }
            }
        }
        private void ValidateReportedBy()
        {
            if (viewmodel.ReportedBy == null)
            {
                if (viewmodel.CallApplicationUsers?.Count == 0)
                {
                    RadComboboxValidation.ValidationMarkInvalid(cmbReportedBy, "No users found");
                }
                else
                {
                    RadComboboxValidation.ValidationMarkInvalid(cmbReportedBy, "Please choose a valid user");
                }
            }
        }

        private void ValidateDetectedInVersion()
        {
            if (viewmodel.DetectedInVersion == null && viewmodel.IsVersionRequired)
            {
                if (viewmodel.Versions?.Count == 0)
                {
                    RadComboboxValidation.ValidationMarkInvalid(cmbDetectedInVersion, "No versions found");
                }
                else
                {
                    RadComboboxValidation.ValidationMarkInvalid(cmbDetectedInVersion, "Please choose a valid version");
                }
            }
        }

        /// <summary>
        /// A missing priority is always marked. When the category has Id 1, priorities with Id 1 or
        /// 2 are rejected, and the message names both titles.
        /// </summary>
        private void ValidatePriorities()
        {
            if (viewmodel.SelectedPriority == null)
            {
                RadComboboxValidation.ValidationMarkInvalid(cmbPriorities, "Please choose a valid priority");
            }
            else
            {
                if (viewmodel.SelectedCategory != null)
                {
                    if (viewmodel.SelectedCategory.Id == 1)
                    {
                        if (viewmodel.SelectedPriority.Id == 1 || viewmodel.SelectedPriority.Id == 2)
                        {
                            RadComboboxValidation.ValidationMarkInvalid(cmbPriorities, "Cannot choose priority: " + viewmodel.SelectedPriority.Title + " when category " + viewmodel.SelectedCategory.Title + " is selected!");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pushing the binding to its source makes any validation on the bound Title property run
        /// now, not when the binding would normally update.
        /// </summary>
        private void ValidateTitle()
        {
            BindingExpression textbinding = Title.GetBindingExpression(TextBox.TextProperty);
            textbinding.UpdateSource();
        }
        private void ValidateDescription()
        {
            BindingExpression textbinding = description.GetBindingExpression(TextBox.TextProperty);
            textbinding.UpdateSource();
        }

        /// <summary>
        /// These clear the view model property, not the text box itself.
        /// </summary>
        private void btnClearTitle_Click(object sender, RoutedEventArgs e)
        {
            viewmodel.Title = String.Empty;
        }

        private void btnClearDescription_Click(object sender, RoutedEventArgs e)
        {
            viewmodel.Description = String.Empty;
        }

        /// <summary>
        /// Searches depth-first, in child-index order. Each child is tested before its own
        /// descendants, and the first match is returned. It returns null when the subtree holds no
        /// match, including when obj has no children.
        /// </summary>
        public static childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child is childItem ci)
                {
                    return ci;
                }
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        /// <summary>
        /// Image.FromStream depends on its stream staying open. Copying into a new Bitmap gives a
        /// result that stays usable after both usings dispose the stream and the source image.
        /// FileMode.Open throws if the file does not exist.
        /// </summary>
        public Bitmap ConvertToBitmap(string fileName)
        {
            Bitmap bitmap;
            using (Stream bmpStream = System.IO.File.Open(fileName, System.IO.FileMode.Open))
            using (System.Drawing.Image image = System.Drawing.Image.FromStream(bmpStream))
            {
                bitmap = new System.Drawing.Bitmap(image);
            }
            return bitmap;
        }

        private void playButton_Click(object sender, RoutedEventArgs e)
        {

        }

        private void pauseButton_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The button's Tag must be a Border whose Child is a Grid. The first MediaElement in that
        /// Grid is stopped and then played, so playback restarts from the beginning. If the Tag has
        /// any other shape, the resulting exception is caught and the click does nothing.
        /// </summary>
        private void Mp4PlayButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var mediaElementGrid = ((sender as Button).Tag as Border).Child as Grid;
                foreach (var item in mediaElementGrid.Children)
                {
                    if (item is MediaElement)
                    {
                        MediaElement mp4 = item as MediaElement;
                        mp4.Stop();
                        mp4.Play();
                        break;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Uses the same Tag layout as the play button and stops only the first MediaElement found.
        /// Errors are caught the same way.
        /// </summary>
        private void Mp4StopButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var mediaElementGrid = ((sender as Button).Tag as Border).Child as Grid;
                foreach (var item in mediaElementGrid.Children)
                {
                    if (item is MediaElement)
                    {
                        MediaElement mp4 = item as MediaElement;
                        mp4.Stop();
                        break;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Calls Play and then Stop as soon as the element loads, which leaves it stopped. Playback
        /// starts only through the MP4 play button.
        /// </summary>
        private void MediaElement_Loaded(object sender, RoutedEventArgs e)
        {
            MediaElement element = sender as MediaElement;
            element.Play();
            element.Stop();
        }

        private void Image_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Moves keyboard focus back to the main window and brings it to the foreground.
        /// </summary>
        private void btnRestoreFocus_Click(object sender, RoutedEventArgs e)
        {
            App.MainScreen.Focus();
            App.MainScreen.Activate();
        }
    }
}
