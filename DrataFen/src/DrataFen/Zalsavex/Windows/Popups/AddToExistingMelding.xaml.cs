/*
 * Builds the add-to-existing-melding panel around a new capture: a still image, a GIF, or an MP4
 * recording. If a saved form exists in ZalsavexGlobals, the view model is built from it together
 * with the new capture. Otherwise a fresh view model loads its data in the background, and if a
 * new-melding form is saved, both forms use one shared capture list. Close, Send and Add another
 * each store the view model back in ZalsavexGlobals before raising their event, so the next
 * capture continues the same form. File name edits revalidate every list item, then SetCanSend
 * runs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DrataFen.Zalsavex.Classes;
using DrataFen.Zalsavex.ViewModels;
using Telerik.Windows.Controls;
using Zalsavex.CallApplication.OutlookAddin.Models.Validation;
using UserControl = System.Windows.Controls.UserControl;

namespace DrataFen.Zalsavex.Windows.Popups
{
    /// <summary>
    /// Adds a capture to an existing melding. Like CreateNewMelding, its form is kept in
    /// ZalsavexGlobals between captures, and a capture made while a new-melding form is kept goes
    /// into the list both forms share.
    /// </summary>
    public partial class AddToExistingMelding : UserControl
    {
        public AddToExistingMeldingViewModel viewmodel;
        public event EventHandler<object> SendClicked;
        public event EventHandler<object> AddAnotherClicked;
        public event EventHandler<object> CloseButtonClicked;

        public AddToExistingMelding(Bitmap addedImage, bool asGif = false, string actualSavedPath = null)
        {
            InitializeComponent();
            if (ZalsavexGlobals.AddToExistingMeldingViewModel != null)
            {
                // LoadData runs only on the fresh-form path, so this path shows no busy indicator.
                viewmodel = new AddToExistingMeldingViewModel(ZalsavexGlobals.AddToExistingMeldingViewModel, addedImage, asGif, actualSavedPath);
            }
            else
            {
                viewmodel = new AddToExistingMeldingViewModel(addedImage, asGif, actualSavedPath);
                if (ZalsavexGlobals.CreateNewMeldingViewModel != null)
                {
                    // The new capture is the list's last item. It is appended to the new-melding
                    // list, and then this view model takes that same collection. For example, a
                    // saved new-melding form with 2 captures ends with 3, and both forms see all
                    // 3.
                    ZalsavexGlobals.CreateNewMeldingViewModel.ImagesWithFilenames.Add(viewmodel.ImagesWithFilenames.Last());
                    viewmodel.ImagesWithFilenames = ZalsavexGlobals.CreateNewMeldingViewModel.ImagesWithFilenames;
                }
                LoadData();
            }
            DataContext = viewmodel;
        }

        public AddToExistingMelding(MemoryStream mp4, string filename, string actualSavedPath)
        {
            InitializeComponent();
            if (ZalsavexGlobals.AddToExistingMeldingViewModel != null)
            {
                viewmodel = new AddToExistingMeldingViewModel(ZalsavexGlobals.AddToExistingMeldingViewModel, mp4, filename, actualSavedPath);
            }
            else
            {
                viewmodel = new AddToExistingMeldingViewModel(mp4, filename, actualSavedPath);
                if (ZalsavexGlobals.CreateNewMeldingViewModel != null)
                {
                    ZalsavexGlobals.CreateNewMeldingViewModel.ImagesWithFilenames.Add(viewmodel.ImagesWithFilenames.Last());
                    viewmodel.ImagesWithFilenames = ZalsavexGlobals.CreateNewMeldingViewModel.ImagesWithFilenames;
                }
                LoadData();
            }
            DataContext = viewmodel;
        }

        private void LoadData()
        {
            // DoWork runs off the UI thread, so Wait blocks the worker and not the UI.
            // RunWorkerCompleted clears the indicator once the refresh and defaults are done.
            var worker = new BackgroundWorker();
            worker.DoWork += (o, ea) =>
            {
                viewmodel.RefreshObservableCollections().Wait();
                viewmodel.TrySetDefaults();
            };
            worker.RunWorkerCompleted += (o, ea) =>
            {
                busyIndicator.IsBusy = false;
            };
            // The indicator is set before the worker starts, so it shows at once.
            busyIndicator.IsBusy = true;
            worker.RunWorkerAsync();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Drops the capture that opened this panel, which is the last one added.
            viewmodel.ImagesWithFilenames.Remove(viewmodel.ImagesWithFilenames.Last());
            // When the list is shared with the new-melding form, the Remove above also takes the
            // capture out of that form.
            ZalsavexGlobals.AddToExistingMeldingViewModel = viewmodel;
            CalloutPopupService.CloseAll();
            CloseButtonClicked?.Invoke(this, null);
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            // The form is saved before the event, so a handler that reads ZalsavexGlobals sees the
            // current view model.
            ZalsavexGlobals.AddToExistingMeldingViewModel = viewmodel;
            SendClicked?.Invoke(this, viewmodel);
        }

        private void btnAddAnother_Click(object sender, RoutedEventArgs e)
        {
            // The form is kept so that the next capture's panel is rebuilt from it, with that
            // capture added.
            ZalsavexGlobals.AddToExistingMeldingViewModel = viewmodel;
            AddAnotherClicked?.Invoke(this, null);
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same file name rules as CreateNewMelding: not empty, valid, unique in the list. All
            // boxes are checked, since a change in one can make another a duplicate.
            viewmodel.HasImageTextError = false;
            for (int i = 0; i < imagesListBox.Items.Count; i++)
            {
                // Items without a generated container, such as off-screen items in a virtualized
                // list, are skipped and not checked in this pass.
                var container = imagesListBox.ItemContainerGenerator.ContainerFromIndex(i);
                if (container == null)
                {
                    continue;
                }
                var textbox = CreateNewMelding.FindVisualChild<System.Windows.Controls.TextBox>(container);
                // Tag holds the item's ImageWithFileName, and its Filename is what gets checked.
                var file = (ImageWithFileName)textbox.Tag;
                RadComboboxValidation.ValidationClear(textbox);
                if (string.IsNullOrWhiteSpace(file.Filename))
                {
                    RadComboboxValidation.ValidationMarkInvalid(textbox, "Filename cannot be empty");
                    viewmodel.HasImageTextError = true;
                }
                else if (file.Filename.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                {
                    RadComboboxValidation.ValidationMarkInvalid(textbox, "Please enter a valid filename");
                    viewmodel.HasImageTextError = true;
                }
                else if (viewmodel.ImagesWithFilenames.Count(x => x.Filename == file.Filename) > 1)
                {
                    RadComboboxValidation.ValidationMarkInvalid(textbox, "Duplicate filename");
                    viewmodel.HasImageTextError = true;
                }
            }
            // HasImageTextError is reset at the start, so a pass that finds no errors clears it
            // before SetCanSend reads it.
            viewmodel.SetCanSend();
        }
    }
}
