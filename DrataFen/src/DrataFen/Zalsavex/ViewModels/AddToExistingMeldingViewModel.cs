/*
 * A WPF view model that gathers captured images, GIFs or MP4 clips together with a chosen
 * application, status and existing call ("melding"), and tracks whether sending is allowed.
 * Constructors either start a new set holding one media item, or copy the lists, selections and
 * log text of an earlier instance and then append a new item, so both instances share the same
 * collections. SetCanSend turns the three selections and the image-text error flag into CanSend,
 * and the selection setters call it before raising their change notifications.
 * RefreshObservableCollections loads calls, applications and statuses through App.HttpHelper one
 * after another, and ResetDefaults clears the selections and lists but keeps the last media item.
 */
using DrataFen.Config;
using DrataFen.Extensions;
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Zalsavex.CallApplication.Model;
using Telerik.Windows.Controls;
using System.Collections.Concurrent;
using Solvivia.SiliconCore.TeamsIntegration;

namespace DrataFen.Zalsavex.ViewModels
{
    public class AddToExistingMeldingViewModel : ViewModelBase
    {
        private ZALSAVEXApplication selectedApplication;
        private Status selectedStatus;
        private Call selectedMelding;
        private ObservableCollection<ImageWithFileName> imagesWithFilenames = new ObservableCollection<ImageWithFileName>();
        private ObservableCollection<Status> statuses;
        private ObservableCollection<ZALSAVEXApplication> applications;
        private ObservableCollection<Call> meldingen;
        private bool hasImageTextError;
        /// <summary>
        /// canSend is written only through the CanSend setter, which SetCanSend calls, so bindings
        /// always receive a notification when it is recomputed.
        /// </summary>
        private bool canSend, canEditStatus, canEditApplication;
        private string log;

        public ObservableCollection<ZALSAVEXApplication> Applications
        {
            get => applications;
            set
            {
                if (applications != value)
                {
                    applications = value;
                    OnPropertyChanged(nameof(Applications));
                }
            }
        }

        public ObservableCollection<Status> Statuses
        {
            get => statuses;
            set
            {
                if (statuses != value)
                {
                    statuses = value;
                    OnPropertyChanged(nameof(Statuses));
                }
            }
        }

        public ObservableCollection<Call> Meldingen
        {
            get => meldingen;
            set
            {
                if (meldingen != value)
                {
                    meldingen = value;
                    OnPropertyChanged(nameof(Meldingen));
                }
            }
        }

        /// <summary>
        /// The setter has no equality check, so every assignment, even of the same text, raises
        /// notifications for the length display and the send-related properties.
        /// </summary>
        public string Log
        {
            get { return log; }
            set
            {
                log = value;
                OnPropertyChanged(nameof(Log));
                OnPropertyChanged(nameof(CanSend));
                OnPropertyChanged(nameof(SendBackground));
                OnPropertyChanged(nameof(SendOpacity));
                OnPropertyChanged(nameof(CanReset));
                OnPropertyChanged(nameof(LogCounterText));
            }
        }

        /// <summary>
        /// Order matters: the field is stored first, then SetCanSend runs so CanSend already
        /// reflects the new selection, then the dependent properties are notified; CanReset also
        /// depends on this selection's Name.
        /// </summary>
        public ZALSAVEXApplication SelectedApplication
        {
            get { return selectedApplication; }
            set
            {
                if (selectedApplication != value)
                {
                    selectedApplication = value;
                    SetCanSend();
                    OnPropertyChanged(nameof(SelectedApplication));
                    OnPropertyChanged(nameof(CanSend));
                    OnPropertyChanged(nameof(SendBackground));
                    OnPropertyChanged(nameof(SendOpacity));
                    OnPropertyChanged(nameof(CanReset));
                }
            }
        }

        /// <summary>
        /// Like SelectedApplication, a non-null status is one of the three conditions SetCanSend
        /// checks, and any selected status alone makes CanReset true.
        /// </summary>
        public Status SelectedStatus
        {
            get { return selectedStatus; }
            set
            {
                if (selectedStatus != value)
                {
                    selectedStatus = value;
                    SetCanSend();
                    OnPropertyChanged(nameof(SelectedStatus));
                    OnPropertyChanged(nameof(CanSend));
                    OnPropertyChanged(nameof(SendBackground));
                    OnPropertyChanged(nameof(SendOpacity));
                    OnPropertyChanged(nameof(CanReset));
                }
            }
        }

        

        /// <summary>
        /// The third condition for sending: with no call selected, CanSend stays false whatever
        /// else is chosen.
        /// </summary>
        public Call SelectedMelding
        {
            get { return selectedMelding; }
            set
            {
                if (selectedMelding != value)
                {
                    selectedMelding = value;
                    SetCanSend();
                    OnPropertyChanged(nameof(SelectedMelding));
                    OnPropertyChanged(nameof(CanSend));
                    OnPropertyChanged(nameof(SendBackground));
                    OnPropertyChanged(nameof(SendOpacity));
                    OnPropertyChanged(nameof(CanReset));
                }
            }
        }

        /// <summary>
        /// The setter raises no notification, and the copy constructors assign the earlier
        /// instance's collection here, so both view models then add to and clear one shared list.
        /// </summary>
        public ObservableCollection<ImageWithFileName> ImagesWithFilenames { get => imagesWithFilenames; set => imagesWithFilenames = value; }

        /// <summary>
        /// Example: Log "abc" gives "3 character(s)"; a null Log makes LogCounter null and gives "0
        /// character(s)".
        /// </summary>
        public string LogCounterText
        {
            get
            {
                if (LogCounter != null)
                    return $"{LogCounter} character(s)";
                else
                    return "0 character(s)";
            }
        }

        /// <summary>
        /// Null when Log is null; LogCounterText treats that the same as zero.
        /// </summary>
        public int? LogCounter
        {
            get
            {
                return Log?.Length;
            }
        }

        public bool CanEditStatus
        {
            get
            {
                return canEditStatus;
            }
            set
            {
                canEditStatus = value;
                OnPropertyChanged(nameof(CanEditStatus));
            }
        }

        public bool CanEditApplication
        {
            get
            {
                return canEditApplication;
            }
            set
            {
                canEditApplication = value;
                OnPropertyChanged(nameof(CanEditApplication));

            }
        }

        /// <summary>
        /// While this is true, SetCanSend forces CanSend to false whatever the selections are.
        /// </summary>
        public bool HasImageTextError
        {
            get => hasImageTextError;
            set
            {
                // Same order as for the selections: recompute CanSend first, then notify.
                hasImageTextError = value;
                SetCanSend();
                OnPropertyChanged(nameof(HasImageTextError));
                OnPropertyChanged(nameof(CanSend));
                OnPropertyChanged(nameof(SendOpacity));
            }
        }

        /// <summary>
        /// Setting this also refreshes SendBackground and SendOpacity, which are computed from it.
        /// </summary>
        public bool CanSend
        {
            get
            {
                return canSend;
            }
            set
            {
                canSend = value;
                OnPropertyChanged(nameof(CanSend));
                OnPropertyChanged(nameof(SendBackground));
                OnPropertyChanged(nameof(SendOpacity));
            }
        }

        /// <summary>
        /// True if any one condition holds. Example: a single image, the default application from
        /// AppConfig, no status and a null App.CallAddViewModel give false; adding a second image
        /// makes it true.
        /// </summary>
        public bool CanReset
        {
            get
            {
                if (App.CallAddViewModel != null)
                    return true;
                if (ImagesWithFilenames.Count > 1) return true;
                if (SelectedApplication != null && SelectedApplication.Name != AppConfig.default_zalsavex_application) return true;
                if (SelectedStatus != null) return true;
                return false;
            }
        }

        /// <summary>
        /// Both branches return the "SolviviaBlue" brush from application resources, so only
        /// SendOpacity tells the enabled state from the disabled one.
        /// </summary>
        public System.Windows.Media.Brush SendBackground
        {
            get
            {
                if (!CanSend)
                {
                    return (System.Windows.Media.Brush)System.Windows.Application.Current.Resources["SolviviaBlue"];
                }
                else
                {
                    return (System.Windows.Media.Brush)System.Windows.Application.Current.Resources["SolviviaBlue"];
                }
            }
        }

        /// <summary>
        /// Full opacity when sending is allowed, half otherwise.
        /// </summary>
        public double SendOpacity
        {
            get
            {
                if (CanSend)
                {
                    return 1;
                }
                else
                {
                    return 0.5;
                }
            }
        }

        /// <summary>
        /// Copied by reference in the copy constructors, like the media list.
        /// </summary>
        public ObservableCollection<FileInfo> AdditionalFiles { get; set; } = new ObservableCollection<FileInfo>();

        /// <summary>
        /// Starts a new set with one item. The display name comes from the bitmap's Tag, cast to
        /// string with the extension removed, e.g. a Tag of "C:\shots\img01.png" gives "img01"; a
        /// Tag that is not a string throws InvalidCastException. The selections start as null, so
        /// CanSend stays false.
        /// </summary>
        public AddToExistingMeldingViewModel(Bitmap newAddedImage, bool asGif, string actualSavedPath)
        {
            if (asGif)
            {
                ImagesWithFilenames.Add(new ImageWithFileName(BitmapToImageSource(newAddedImage), Path.GetFileNameWithoutExtension((string)newAddedImage.Tag), FileType.Gif, actualSavedPath));
            } else
            {
                ImagesWithFilenames.Add(new ImageWithFileName(BitmapToImageSource(newAddedImage), Path.GetFileNameWithoutExtension((string)newAddedImage.Tag),FileType.Image, actualSavedPath));
            }
        }

        /// <summary>
        /// Collections are copied before the selections. Each selection setter reruns SetCanSend,
        /// so CanSend is correct once all three are copied. hasImageTextError is not copied and
        /// starts as false. The new item is appended to the shared list, so the earlier instance
        /// sees it too.
        /// </summary>
        public AddToExistingMeldingViewModel(AddToExistingMeldingViewModel addToExistingMeldingViewModel, Bitmap newAddedImage, bool asGif, string actualSavedPath)
        {
            Applications = addToExistingMeldingViewModel.Applications;
            Statuses = addToExistingMeldingViewModel.Statuses;
            Meldingen = addToExistingMeldingViewModel.Meldingen;
            SelectedApplication = addToExistingMeldingViewModel.SelectedApplication;
            SelectedMelding = addToExistingMeldingViewModel.SelectedMelding;
            SelectedStatus = addToExistingMeldingViewModel.SelectedStatus;
            CanEditStatus = addToExistingMeldingViewModel.CanEditStatus;
            CanEditApplication = addToExistingMeldingViewModel.CanEditApplication;
            Log = addToExistingMeldingViewModel.log;
            ImagesWithFilenames = addToExistingMeldingViewModel.ImagesWithFilenames;
            if (asGif)
            {
                ImagesWithFilenames.Add(new ImageWithFileName(BitmapToImageSource(newAddedImage), Path.GetFileNameWithoutExtension((string)newAddedImage.Tag), FileType.Gif, actualSavedPath));
            }
            else
            {
                ImagesWithFilenames.Add(new ImageWithFileName(BitmapToImageSource(newAddedImage), Path.GetFileNameWithoutExtension((string)newAddedImage.Tag), FileType.Image, actualSavedPath));
            }
            AdditionalFiles = addToExistingMeldingViewModel.AdditionalFiles;
        }
        /// <summary>
        /// Same copying as the bitmap variant, but the item is built from the MP4 stream and the
        /// given file name instead of a converted bitmap.
        /// </summary>
        public AddToExistingMeldingViewModel(AddToExistingMeldingViewModel addToExistingMeldingViewModel, MemoryStream mp4,  string filename, string actualSavedPath)
        {
            Applications = addToExistingMeldingViewModel.Applications;
            Statuses = addToExistingMeldingViewModel.Statuses;
            Meldingen = addToExistingMeldingViewModel.Meldingen;
            SelectedApplication = addToExistingMeldingViewModel.SelectedApplication;
            SelectedMelding = addToExistingMeldingViewModel.SelectedMelding;
            SelectedStatus = addToExistingMeldingViewModel.SelectedStatus;
            CanEditStatus = addToExistingMeldingViewModel.CanEditStatus;
            CanEditApplication = addToExistingMeldingViewModel.CanEditApplication;
            Log = addToExistingMeldingViewModel.log;
            ImagesWithFilenames = addToExistingMeldingViewModel.ImagesWithFilenames;
            ImagesWithFilenames.Add(new ImageWithFileName(mp4, filename, actualSavedPath));
            AdditionalFiles = addToExistingMeldingViewModel.AdditionalFiles;
        }

        /// <summary>
        /// Starts a new set holding a single MP4 item, with no selections.
        /// </summary>
        public AddToExistingMeldingViewModel(MemoryStream mp4, string filename, string actualSavedPath)
        {
            ImagesWithFilenames.Add(new ImageWithFileName(mp4, filename, actualSavedPath));
        }
        /// <summary>
        /// Sending needs an application, a status and a call selected, and no image-text error.
        /// Example: all three set with no error gives true; clearing the status gives false.
        /// </summary>
        public void SetCanSend()
        {
            bool canSend = true;
            if (SelectedApplication == null) canSend = false;
            if (SelectedStatus == null) canSend = false;
            if (SelectedMelding == null) canSend = false;
            if (hasImageTextError == true) canSend = false;
            CanSend = canSend;
        }

        /// <summary>
        /// Keeps only the most recent media item. Precondition: the list holds at least one item,
        /// because Last() throws on an empty sequence. Clearing Meldingen, Applications and
        /// Statuses also empties the same collection objects held by any instance that shares them.
        /// </summary>
        public bool ResetDefaults()
        {
            if (ImagesWithFilenames?.Count != 1)
            {
                var lastImage = ImagesWithFilenames.Last();
                ImagesWithFilenames?.Clear();
                ImagesWithFilenames?.Add(lastImage);
            }

            // Each null assignment goes through its setter, so CanSend falls to false and the
            // bound controls are notified.
            SelectedApplication = null;
            SelectedStatus = null;
            SelectedMelding = null;
            Meldingen?.Clear();
            Applications?.Clear();
            Statuses?.Clear();
            return true;
        }

        /// <summary>
        /// The three requests are awaited in turn, not at the same time. Each result replaces its
        /// collection with a new instance, which raises a change notification. If one request
        /// throws, the collections after it keep their old contents.
        /// </summary>
        public async Task<bool> RefreshObservableCollections()
        {
            var meldingen = await App.HttpHelper.GetCalls();
            Meldingen = meldingen.ToObservableCollection();
            var applications = await App.HttpHelper.GetZalsavexApplicationsAsync();
            Applications = applications.ToObservableCollection();
            var statusses = await App.HttpHelper.GetStatussesAsync();
            Statuses = statusses.ToObservableCollection();
            return true;
        }

        /// <summary>
        /// Returns true without changing any state.
        /// </summary>
        public bool TrySetDefaults()
        {
            return true;
        }

        ~AddToExistingMeldingViewModel()
        {
        }

        /// <summary>
        /// Converts a GDI+ bitmap for WPF by encoding it as BMP into memory. The stream is rewound
        /// because Save leaves its position at the end. OnLoad makes EndInit read the whole stream,
        /// so the image stays valid after the using block disposes it.
        /// </summary>
        public BitmapImage BitmapToImageSource(Bitmap bitmap)
        {
            BitmapImage bitmapimage = new BitmapImage();
            using (System.IO.MemoryStream memory = new System.IO.MemoryStream())
            {
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
                memory.Position = 0;
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memory;
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();
            }
            // Freezing makes the image immutable, so it can be used from threads other than the
            // one that created it.
            bitmapimage.Freeze();
            return bitmapimage;
        }
    }
}
