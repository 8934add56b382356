/*
 * Holds the form state for creating a new melding from a captured bitmap or video: lookup lists
 * fetched through App.HttpHelper, the user's selections and texts, and the list of captured items.
 * Most selection setters re-run SetCanSend and then raise notifications for CanSend,
 * SendBackground, SendOpacity and CanReset, so the send button's state follows every edit. The
 * copy constructors take another instance's lists, selections and flags by reference and
 * optionally append a new capture, so the instances share the same collections. The usual order is
 * RefreshObservableCollections to fill the lists, TrySetDefaults to pick the configured defaults,
 * the Load methods to refill dependent lists after a parent changes, and
 * CallApplicationAddViewModel to build the request. ResetDefaults empties the form and keeps only
 * the last captured item.
 */
using DrataFen.Config;
using DrataFen.Extensions;
using DrataFen.Zalsavex.Classes;
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using Zalsavex.CallApplication.OutlookAddin.Models;

namespace DrataFen.Zalsavex.ViewModels
{
	public class CreateNewMeldingViewModel : ViewModelBase
	{
		/// <summary>
		/// Falls back to zero when Title is null, so "Crash" gives "5 character(s)" and null gives
		/// "0 character(s)". Bindings are refreshed only because the Title setter raises this name.
		/// </summary>
		public string TitleCounterText
		{
			get
			{
				if(TitleCounter.HasValue)
				{
					return $"{TitleCounter} character(s)";
				}
				else
				{
					return "0 character(s)";
				}
			}
		}

		/// <summary>
		/// Works like TitleCounterText for Description. The Description setter raises this name so
		/// the counter updates on each edit.
		/// </summary>
		public string DescriptionCounterText
		{
			get
			{
				if(DescriptionCounter.HasValue)
				{
					return $"{DescriptionCounter} character(s)";
				}
				else
				{
					return "0 character(s)";
				}
			}
		}

		/// <summary>
		/// Is null rather than 0 while Title is null. SetCanSend checks this value against the
		/// 500-character limit.
		/// </summary>
		public int? TitleCounter
		{
			get
			{
				return Title?.Length;
			}
		}

		/// <summary>
		/// Is null while Description is null. SetCanSend checks this value against the
		/// 4000-character limit.
		/// </summary>
		public int? DescriptionCounter
		{
			get
			{
				return Description?.Length;
			}
		}

		/// <summary>
		/// Backing value for CanEditReportedBy, which starts false. None of the three edit flags
		/// takes part in SetCanSend.
		/// </summary>
		private bool canEditReportedBy { get; set; } = false;

		/// <summary>
		/// Only this property's own notification is raised, because the flag affects whether the
		/// field can be edited, not whether the form can be sent.
		/// </summary>
		public bool CanEditReportedBy
		{
			get { return canEditReportedBy; }
			set
			{
				canEditReportedBy = value;
				OnPropertyChanged(nameof(CanEditReportedBy));
			}
		}

		private bool canEditAssignedTo { get; set; } = false;

		public bool CanEditAssignedTo
		{
			get { return canEditAssignedTo; }
			set
			{
				canEditAssignedTo = value;
				OnPropertyChanged(nameof(CanEditAssignedTo));
			}
		}

		private bool canEditStatus { get; set; } = false;

		public bool CanEditStatus
		{
			get { return canEditStatus; }
			set
			{
				canEditStatus = value;
				OnPropertyChanged(nameof(CanEditStatus));
			}
		}

		private bool isEnvironmentRequired { get; set; }
		/// <summary>
		/// When true, a null SelectedEnviroment blocks sending, so the setter recomputes CanSend.
		/// There is no equality check, so assigning the same value still recomputes and re-raises
		/// every notification.
		/// </summary>
		public bool IsEnvironmentRequired
		{
			get { return isEnvironmentRequired; }
			set
			{
				isEnvironmentRequired = value;
				SetCanSend();

				OnPropertyChanged(nameof(IsEnvironmentRequired));
				OnPropertyChanged(nameof(CanSend));
				OnPropertyChanged(nameof(SendBackground));
				OnPropertyChanged(nameof(SendOpacity));
			}
		}

		private bool isVersionRequired { get; set; }
		/// <summary>
		/// When true, a null DetectedInVersion blocks sending. The setter recomputes CanSend the
		/// same way IsEnvironmentRequired does.
		/// </summary>
		public bool IsVersionRequired
		{
			get { return isVersionRequired; }
			set
			{
				isVersionRequired = value;
				SetCanSend();

				OnPropertyChanged(nameof(IsVersionRequired));
				OnPropertyChanged(nameof(CanSend));
				OnPropertyChanged(nameof(SendBackground));
				OnPropertyChanged(nameof(SendOpacity));
			}
		}

		private bool isSubCategoryRequired;
		/// <summary>
		/// When true, a null SelectedSubCategory blocks sending. Setting it re-runs SetCanSend.
		/// </summary>
		public bool IsSubCategoryRequired
		{
			get { return isSubCategoryRequired; }
			set
			{
				isSubCategoryRequired = value;
				SetCanSend();

				OnPropertyChanged(nameof(IsSubCategoryRequired));
				OnPropertyChanged(nameof(CanSend));
				OnPropertyChanged(nameof(SendBackground));
				OnPropertyChanged(nameof(SendOpacity));
			}
		}

		private ObservableCollection<global::Zalsavex.CallApplication.Model.ZALSAVEXApplication> applications { get; set; }
		/// <summary>
		/// Like the other lookup lists, this raises a notification only when a different collection
		/// instance is assigned. Changes made inside the same collection rely on
		/// ObservableCollection's own change events.
		/// </summary>
		public ObservableCollection<global::Zalsavex.CallApplication.Model.ZALSAVEXApplication> Applications
		{
			get { return applications; }
			set
			{
				if(applications != value)
				{
					applications = value;
					OnPropertyChanged(nameof(Applications));
				}
			}
		}

		private ObservableCollection<global::Zalsavex.CallApplication.Model.Environment> enviroments { get; set; }
		/// <summary>
		/// Replaced by LoadEnviroments for the selected application, and by
		/// RefreshObservableCollections for the configured default application.
		/// </summary>
		public ObservableCollection<global::Zalsavex.CallApplication.Model.Environment> Enviroments
		{
			get { return enviroments; }
			set
			{
				if(enviroments != value)
				{
					enviroments = value;
					OnPropertyChanged(nameof(Enviroments));
				}
			}
		}

		private ObservableCollection<global::Zalsavex.CallApplication.Model.Category> categories { get; set; }
		public ObservableCollection<global::Zalsavex.CallApplication.Model.Category> Categories
		{
			get { return categories; }
			set
			{
				if(categories != value)
				{
					categories = value;
					OnPropertyChanged(nameof(Categories));
				}
			}
		}

		private ObservableCollection<global::Zalsavex.CallApplication.Model.Subcategory> subCategories { get; set; }
		/// <summary>
		/// RefreshObservableCollections fills this with the full list. Nothing here narrows it by
		/// the selected category.
		/// </summary>
		public ObservableCollection<global::Zalsavex.CallApplication.Model.Subcategory> SubCategories
		{
			get { return subCategories; }
			set
			{
				if(subCategories != value)
				{
					subCategories = value;
					OnPropertyChanged(nameof(SubCategories));
				}
			}
		}

		private ObservableCollection<global::Zalsavex.CallApplication.Model.Status> statuses { get; set; }
		public ObservableCollection<global::Zalsavex.CallApplication.Model.Status> Statuses
		{
			get { return statuses; }
			set
			{
				if(statuses != value)
				{
					statuses = value;
					OnPropertyChanged(nameof(Statuses));
				}
			}
		}

		private ObservableCollection<UserLookupModel> callApplicationUsers { get; set; }
		public ObservableCollection<UserLookupModel> CallApplicationUsers
		{
			get { return callApplicationUsers; }
			set
			{
				if(callApplicationUsers != value)
				{
					callApplicationUsers = value;
					OnPropertyChanged(nameof(CallApplicationUsers));
				}
			}
		}

		private ObservableCollection<global::Zalsavex.CallApplication.Model.Version> versions { get; set; }
		/// <summary>
		/// Filled only by LoadVersions, which queries by application and, when one is selected, by
		/// environment.
		/// </summary>
		public ObservableCollection<global::Zalsavex.CallApplication.Model.Version> Versions
		{
			get { return versions; }
			set
			{
				if(versions != value)
				{
					versions = value;
					OnPropertyChanged(nameof(Versions));
				}
			}
		}

		private ObservableCollection<global::Zalsavex.CallApplication.Model.Priority> priorities { get; set; }
		/// <summary>
		/// Filled per category, by LoadPriorities or by RefreshObservableCollections for the
		/// configured default category.
		/// </summary>
		public ObservableCollection<global::Zalsavex.CallApplication.Model.Priority> Priorities
		{
			get { return priorities; }
			set
			{
				if(priorities != value)
				{
					priorities = value;
					OnPropertyChanged(nameof(Priorities));
				}
			}
		}

		private ObservableCollection<global::Zalsavex.CallApplication.Model.Source> sources { get; set; }
		public ObservableCollection<global::Zalsavex.CallApplication.Model.Source> Sources
		{
			get { return sources; }
			set
			{
				if(sources != value)
				{
					sources = value;
					OnPropertyChanged(nameof(Sources));
				}
			}
		}

		private bool visibleForMembers { get; set; }
		/// <summary>
		/// Not part of the send rules, so SetCanSend is not called. CanReset is raised, though.
		/// TrySetDefaults sets this to true, and it is sent as IsVisibleForMembers.
		/// </summary>
		public bool VisibleForMembers
		{
			get { return visibleForMembers; }
			set
			{
				visibleForMembers = value;
				OnPropertyChanged(nameof(VisibleForMembers));
				OnPropertyChanged(nameof(CanSend));
				OnPropertyChanged(nameof(SendBackground));
				OnPropertyChanged(nameof(SendOpacity));
				OnPropertyChanged(nameof(CanReset));
			}
		}


		private global::Zalsavex.CallApplication.Model.ZALSAVEXApplication selectedApplication { get; set; }
		/// <summary>
		/// The setter does not reload Enviroments or Versions itself; LoadEnviroments and
		/// LoadVersions do that when they are called after a change.
		/// </summary>
		public global::Zalsavex.CallApplication.Model.ZALSAVEXApplication SelectedApplication
		{
			get { return selectedApplication; }
			set
			{
				if(selectedApplication != value)
				{
					selectedApplication = value;
					// CanSend is recomputed before the notifications, so bound controls read the
					// new value when they react to them.
					SetCanSend();
					OnPropertyChanged(nameof(SelectedApplication));
					OnPropertyChanged(nameof(CanSend));
					OnPropertyChanged(nameof(SendBackground));
					OnPropertyChanged(nameof(SendOpacity));
					OnPropertyChanged(nameof(CanReset));
				}
			}
		}


		private global::Zalsavex.CallApplication.Model.Environment selectedEnviroment { get; set; }
		/// <summary>
		/// Optional unless IsEnvironmentRequired is set. It is sent as a nullable EnvironmentId.
		/// </summary>
		public global::Zalsavex.CallApplication.Model.Environment SelectedEnviroment
		{
			get { return selectedEnviroment; }
			set
			{
				if(selectedEnviroment != value)
				{
					selectedEnviroment = value;
					SetCanSend();
					OnPropertyChanged(nameof(SelectedEnviroment));
					OnPropertyChanged(nameof(CanSend));
					OnPropertyChanged(nameof(SendBackground));
					OnPropertyChanged(nameof(SendOpacity));
					OnPropertyChanged(nameof(CanReset));
				}
			}
		}

		private string title { get; set; }
		/// <summary>
		/// An empty or null title, or one longer than 500 characters, blocks sending. The setter
		/// also raises TitleCounterText so the counter follows the text.
		/// </summary>
		public string Title
		{
			get { return title; }
			set
			{
				if(title != value)
				{
					title = value;
					SetCanSend();
					OnPropertyChanged(nameof(Title));
					OnPropertyChanged(nameof(CanSend));
					OnPropertyChanged(nameof(SendBackground));
					OnPropertyChanged(nameof(SendOpacity));
					OnPropertyChanged(nameof(CanReset));
					OnPropertyChanged(nameof(TitleCounterText));
				}
			}
		}

		private global::Zalsavex.CallApplication.Model.Category selectedCategory { get; set; }
		/// <summary>
		/// Required for sending. Changing it does not reload Priorities; LoadPriorities does that
		/// and also clears SelectedPriority.
		/// </summary>
		public global::Zalsavex.CallApplication.Model.Category SelectedCategory
		{
			get { return selectedCategory; }
			set
			{
				if(selectedCategory != value)
				{
					selectedCategory = value;
					SetCanSend();
					OnPropertyChanged(nameof(SelectedCategory));
					OnPropertyChanged(nameof(CanSend));
					OnPropertyChanged(nameof(SendBackground));
					OnPropertyChanged(nameof(SendOpacity));
					OnPropertyChanged(nameof(CanReset));
				}
			}
		}

		private global::Zalsavex.CallApplication.Model.Subcategory selectedSubCategory { get; set; }
		/// <summary>
		/// Blocks sending only when IsSubCategoryRequired is true. It is sent as a nullable
		/// SubCategoryId.
		/// </summary>
		public global::Zalsavex.CallApplication.Model.Subcategory SelectedSubCategory
		{
			get { return selectedSubCategory; }
			set
			{
				if(selectedSubCategory != value)
				{
					selectedSubCategory = value;
					SetCanSend();
					OnPropertyChanged(nameof(SelectedSubCategory));
					OnPropertyChanged(nameof(CanSend));
					OnPropertyChanged(nameof(SendBackground));
					OnPropertyChanged(nameof(SendOpacity));
					OnPropertyChanged(nameof(CanReset));
				}
			}
		}

		private global::Zalsavex.CallApplication.Model.Status selectedStatus { get; set; }
		/// <summary>
		/// Required for sending. TrySetDefaults picks the first status whose Title contains
		/// "Aangemeld".
		/// </summary>
		public global::Zalsavex.CallApplication.Model.Status SelectedStatus
		{
			get { return selectedStatus; }
			set
			{
				if(selectedStatus != value)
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

		private UserLookupModel assignedTo { get; set; }
		/// <summary>
		/// Not checked by SetCanSend, and it is sent as a nullable id. Any non-null value makes
		/// CanReset true.
		/// </summary>
		public UserLookupModel AssignedTo
		{
			get { return assignedTo; }
			set
			{
				if(assignedTo != value)
				{
					assignedTo = value;
					SetCanSend();
					OnPropertyChanged(nameof(AssignedTo));
					OnPropertyChanged(nameof(CanSend));
					OnPropertyChanged(nameof(SendBackground));
					OnPropertyChanged(nameof(SendOpacity));
					OnPropertyChanged(nameof(CanReset));
				}
			}
		}

		private UserLookupModel reportedBy { get; set; }
		/// <summary>
		/// Not checked by SetCanSend. CallApplicationAddViewModel reads ReportedBy.Id without a
		/// null check, so it must be set before that getter is read.
		/// </summary>
		public UserLookupModel ReportedBy
		{
			get { return reportedBy; }
			set
			{
				if(reportedBy != value)
				{
					reportedBy = value;
					SetCanSend();
					OnPropertyChanged(nameof(ReportedBy));
					OnPropertyChanged(nameof(CanSend));
					OnPropertyChanged(nameof(SendBackground));
					OnPropertyChanged(nameof(SendOpacity));
					OnPropertyChanged(nameof(CanReset));
				}
			}
		}

		private global::Zalsavex.CallApplication.Model.Version detectedInVersion { get; set; }
		/// <summary>
		/// Blocks sending only when IsVersionRequired is true. LoadVersions clears it before
		/// refilling Versions.
		/// </summary>
		public global::Zalsavex.CallApplication.Model.Version DetectedInVersion
		{
			get { return detectedInVersion; }
			set
			{
				if(detectedInVersion != value)
				{
					detectedInVersion = value;
					SetCanSend();
					OnPropertyChanged(nameof(DetectedInVersion));
					OnPropertyChanged(nameof(CanSend));
					OnPropertyChanged(nameof(SendBackground));
					OnPropertyChanged(nameof(SendOpacity));
					OnPropertyChanged(nameof(CanReset));
				}
			}
		}

		private global::Zalsavex.CallApplication.Model.Priority selectedPriority { get; set; }
		/// <summary>
		/// Required for sending. LoadPriorities sets it to null before it replaces the list.
		/// </summary>
		public global::Zalsavex.CallApplication.Model.Priority SelectedPriority
		{
			get { return selectedPriority; }
			set
			{
				if(selectedPriority != value)
				{
					selectedPriority = value;
					SetCanSend();
					OnPropertyChanged(nameof(SelectedPriority));
					OnPropertyChanged(nameof(CanSend));
					OnPropertyChanged(nameof(SendBackground));
					OnPropertyChanged(nameof(SendOpacity));
					OnPropertyChanged(nameof(CanReset));
				}
			}
		}

		private global::Zalsavex.CallApplication.Model.Source selectedSource { get; set; }
		/// <summary>
		/// Not checked by SetCanSend, but CallApplicationAddViewModel reads SelectedSource.Id
		/// directly. TrySetDefaults chooses it by a substring of the Title.
		/// </summary>
		public global::Zalsavex.CallApplication.Model.Source SelectedSource
		{
			get { return selectedSource; }
			set
			{
				if(selectedSource != value)
				{
					selectedSource = value;
					SetCanSend();
					OnPropertyChanged(nameof(SelectedSource));
					OnPropertyChanged(nameof(CanSend));
					OnPropertyChanged(nameof(SendBackground));
					OnPropertyChanged(nameof(SendOpacity));
					OnPropertyChanged(nameof(CanReset));
				}
			}
		}

		private string description { get; set; }
		/// <summary>
		/// An empty value, or one longer than 4000 characters, blocks sending. For CanReset, a
		/// value equal to the configured default description does not count as changed.
		/// </summary>
		public string Description
		{
			get { return description; }
			set
			{
				if(description != value)
				{
					description = value;
					SetCanSend();
					OnPropertyChanged(nameof(Description));
					OnPropertyChanged(nameof(CanSend));
					OnPropertyChanged(nameof(SendBackground));
					OnPropertyChanged(nameof(SendOpacity));
					OnPropertyChanged(nameof(CanReset));
					OnPropertyChanged(nameof(DescriptionCounterText));
				}
			}
		}

		/// <summary>
		/// Created empty so the single-capture constructors can add to it at once. The copy
		/// constructors replace it with the source instance's collection, so both instances then
		/// hold one shared list.
		/// </summary>
		private ObservableCollection<ImageWithFileName> imagesWithFilenames { get; set; } = new ObservableCollection<ImageWithFileName>();

		public ObservableCollection<ImageWithFileName> ImagesWithFilenames
		{
			get { return imagesWithFilenames; }
			// Assigning a new collection raises no notification, so views already bound keep the
			// collection they were given.
			set { imagesWithFilenames = value; }
		}

		/// <summary>
		/// Only the constructors that append a new capture carry this list over from another
		/// instance. The send rules and the request payload do not use it.
		/// </summary>
		public ObservableCollection<FileInfo> AdditionalFiles { get; set; } = new ObservableCollection<FileInfo>();

		private bool hasImageTextError { get; set; }

		/// <summary>
		/// Set from outside this class. While it is true, SetCanSend blocks sending whatever the
		/// other fields hold. The CanSend setter also raises SendBackground and SendOpacity.
		/// </summary>
		public bool HasImageTextError
		{
			get { return hasImageTextError; }
			set
			{
				hasImageTextError = value;
				SetCanSend();
				OnPropertyChanged(nameof(HasImageTextError));
				OnPropertyChanged(nameof(CanSend));
			}
		}

		/// <summary>
		/// Backing value for CanSend. It stays false until SetCanSend runs for the first time.
		/// </summary>
		private bool canSend { get; set; }

		/// <summary>
		/// Starts a form from one bitmap and leaves every list and selection null. The item's
		/// display name comes from newAddedImage.Tag, which the cast requires to be a string path,
		/// so a Tag of "shot1.png" gives "shot1".
		/// </summary>
		public CreateNewMeldingViewModel(Bitmap newAddedImage,bool asGif,string actualSavedPath)
		{
			// asGif changes only the FileType recorded for the item. The preview image is the same
			// BMP conversion in both branches.
			if (asGif)
			{
				ImagesWithFilenames.Add(new ImageWithFileName(BitmapToImageSource(newAddedImage), Path.GetFileNameWithoutExtension((string)newAddedImage.Tag), FileType.Gif,actualSavedPath));
			}
			else
			{
				ImagesWithFilenames.Add(new ImageWithFileName(BitmapToImageSource(newAddedImage), Path.GetFileNameWithoutExtension((string)newAddedImage.Tag), FileType.Image, actualSavedPath));
			}
		}

		//Constructor for recreating a MeldingViewModel e. with settings but no images
		public CreateNewMeldingViewModel(CreateNewMeldingViewModel createNewMeldingViewModel)
		{
			// Each value is assigned through the public setter, so SetCanSend and its
			// notifications run again for every copied field. The collections are the same
			// instances the source holds, not copies.
			Applications = createNewMeldingViewModel.Applications;
			Enviroments = createNewMeldingViewModel.Enviroments;
			Categories = createNewMeldingViewModel.Categories;
			SubCategories = createNewMeldingViewModel.SubCategories;
			Statuses = createNewMeldingViewModel.Statuses;
			CallApplicationUsers = createNewMeldingViewModel.CallApplicationUsers;
			Versions = createNewMeldingViewModel.Versions;
			Priorities = createNewMeldingViewModel.Priorities;
			Sources = createNewMeldingViewModel.Sources;

			SelectedApplication = createNewMeldingViewModel.SelectedApplication;
			SelectedEnviroment = createNewMeldingViewModel.SelectedEnviroment;
			SelectedSource = createNewMeldingViewModel.SelectedSource;
			Title = createNewMeldingViewModel.Title;
			SelectedCategory = createNewMeldingViewModel.SelectedCategory;
			SelectedSubCategory = createNewMeldingViewModel.SelectedSubCategory;
			SelectedStatus = createNewMeldingViewModel.SelectedStatus;
			AssignedTo = createNewMeldingViewModel.AssignedTo;
			ReportedBy = createNewMeldingViewModel.ReportedBy;
			DetectedInVersion = createNewMeldingViewModel.DetectedInVersion;
			SelectedPriority = createNewMeldingViewModel.SelectedPriority;
			Description = createNewMeldingViewModel.Description;
			CanEditAssignedTo = createNewMeldingViewModel.CanEditAssignedTo;
			// Reads the source's private backing field directly, which holds the same value as its
			// CanEditReportedBy.
			CanEditReportedBy = createNewMeldingViewModel.canEditReportedBy;
			CanEditStatus = createNewMeldingViewModel.CanEditStatus;

			// Takes over the source's capture list without adding anything. AdditionalFiles and
			// HasImageTextError are not copied, so they keep their defaults here.
			ImagesWithFilenames = createNewMeldingViewModel.ImagesWithFilenames;
			// The required flags are copied after every selection, so the SetCanSend run by their
			// setters sees the final copied values.
			IsEnvironmentRequired = createNewMeldingViewModel.IsEnvironmentRequired;
			IsSubCategoryRequired = createNewMeldingViewModel.IsSubCategoryRequired;
			IsVersionRequired = createNewMeldingViewModel.IsVersionRequired;
			VisibleForMembers = createNewMeldingViewModel.VisibleForMembers;
		}

        //Constructor for recreating a MeldingViewModel w. settings and new image
        public CreateNewMeldingViewModel(CreateNewMeldingViewModel createNewMeldingViewModel, Bitmap newAddedImage,bool asGif,string actualSavedPath)
        {
            // Copies the same lists, selections and flags as the constructor above and then
            // appends a new capture.
            Applications = createNewMeldingViewModel.Applications;
            Enviroments = createNewMeldingViewModel.Enviroments;
            Categories = createNewMeldingViewModel.Categories;
            SubCategories = createNewMeldingViewModel.SubCategories;
            Statuses = createNewMeldingViewModel.Statuses;
            CallApplicationUsers = createNewMeldingViewModel.CallApplicationUsers;
            Versions = createNewMeldingViewModel.Versions;
            Priorities = createNewMeldingViewModel.Priorities;
            Sources = createNewMeldingViewModel.Sources;

            SelectedApplication = createNewMeldingViewModel.SelectedApplication;
            SelectedEnviroment = createNewMeldingViewModel.SelectedEnviroment;
            SelectedSource = createNewMeldingViewModel.SelectedSource;
            Title = createNewMeldingViewModel.Title;
            SelectedCategory = createNewMeldingViewModel.SelectedCategory;
            SelectedSubCategory = createNewMeldingViewModel.SelectedSubCategory;
            SelectedStatus = createNewMeldingViewModel.SelectedStatus;
            AssignedTo = createNewMeldingViewModel.AssignedTo;
            ReportedBy = createNewMeldingViewModel.ReportedBy;
            DetectedInVersion = createNewMeldingViewModel.DetectedInVersion;
            SelectedPriority = createNewMeldingViewModel.SelectedPriority;
            Description = createNewMeldingViewModel.Description;
            CanEditAssignedTo = createNewMeldingViewModel.CanEditAssignedTo;
            CanEditReportedBy = createNewMeldingViewModel.canEditReportedBy;
            CanEditStatus = createNewMeldingViewModel.CanEditStatus;
            VisibleForMembers = createNewMeldingViewModel.VisibleForMembers;

            // The capture is added to the collection shared with the source instance, so that
            // instance's list grows by the same item.
            ImagesWithFilenames = createNewMeldingViewModel.ImagesWithFilenames;
			if (asGif)
			{
                ImagesWithFilenames.Add(new ImageWithFileName(BitmapToImageSource(newAddedImage), Path.GetFileNameWithoutExtension((string)newAddedImage.Tag), FileType.Gif, actualSavedPath));
            }
			else
			{
                ImagesWithFilenames.Add(new ImageWithFileName(BitmapToImageSource(newAddedImage), Path.GetFileNameWithoutExtension((string)newAddedImage.Tag), FileType.Image, actualSavedPath));
			}
            // Shared by reference with the source instance, like the capture list.
            AdditionalFiles = createNewMeldingViewModel.AdditionalFiles;
            // Copied last, so the final SetCanSend result reflects all the fields copied above.
            IsEnvironmentRequired = createNewMeldingViewModel.IsEnvironmentRequired;
            IsSubCategoryRequired = createNewMeldingViewModel.IsSubCategoryRequired;
            IsVersionRequired = createNewMeldingViewModel.IsVersionRequired;
        }


        /// <summary>
        /// Same copying as the bitmap variant, but the capture appended is a video held in a
        /// MemoryStream, named by filename rather than by a bitmap Tag.
        /// </summary>
        public CreateNewMeldingViewModel(CreateNewMeldingViewModel createNewMeldingViewModel, MemoryStream mp4,string filename,string actualSavedPath)
        {
            Applications = createNewMeldingViewModel.Applications;
            Enviroments = createNewMeldingViewModel.Enviroments;
            Categories = createNewMeldingViewModel.Categories;
            SubCategories = createNewMeldingViewModel.SubCategories;
            Statuses = createNewMeldingViewModel.Statuses;
            CallApplicationUsers = createNewMeldingViewModel.CallApplicationUsers;
            Versions = createNewMeldingViewModel.Versions;
            Priorities = createNewMeldingViewModel.Priorities;
            Sources = createNewMeldingViewModel.Sources;
            VisibleForMembers = createNewMeldingViewModel.VisibleForMembers;

            SelectedApplication = createNewMeldingViewModel.SelectedApplication;
            SelectedEnviroment = createNewMeldingViewModel.SelectedEnviroment;
            SelectedSource = createNewMeldingViewModel.SelectedSource;
            Title = createNewMeldingViewModel.Title;
            SelectedCategory = createNewMeldingViewModel.SelectedCategory;
            SelectedSubCategory = createNewMeldingViewModel.SelectedSubCategory;
            SelectedStatus = createNewMeldingViewModel.SelectedStatus;
            AssignedTo = createNewMeldingViewModel.AssignedTo;
            ReportedBy = createNewMeldingViewModel.ReportedBy;
            DetectedInVersion = createNewMeldingViewModel.DetectedInVersion;
            SelectedPriority = createNewMeldingViewModel.SelectedPriority;
            Description = createNewMeldingViewModel.Description;
            CanEditAssignedTo = createNewMeldingViewModel.CanEditAssignedTo;
            CanEditReportedBy = createNewMeldingViewModel.canEditReportedBy;
            CanEditStatus = createNewMeldingViewModel.CanEditStatus;

            ImagesWithFilenames = createNewMeldingViewModel.ImagesWithFilenames;
            // The stream is handed to the item as it is. The finalizer below disposes Mp4Stream
            // for items whose FileType is Video.
            ImagesWithFilenames.Add(new ImageWithFileName(mp4, filename,actualSavedPath));
            AdditionalFiles = createNewMeldingViewModel.AdditionalFiles;
            IsEnvironmentRequired = createNewMeldingViewModel.IsEnvironmentRequired;
            IsSubCategoryRequired = createNewMeldingViewModel.IsSubCategoryRequired;
            IsVersionRequired = createNewMeldingViewModel.IsVersionRequired;
        }

        /// <summary>
        /// Starts a form from one video stream. The lists and selections stay null until they are
        /// loaded.
        /// </summary>
        public CreateNewMeldingViewModel(MemoryStream mp4, string filename,string actualSavedPath)
        {
            ImagesWithFilenames.Add(new ImageWithFileName(mp4, filename, actualSavedPath));
        }


        /// <summary>
        /// Runs when this instance is garbage-collected and disposes the Mp4Stream of each Video
        /// item in the collection at that time. The copy constructors can share that collection
        /// with other instances.
        /// </summary>
        ~CreateNewMeldingViewModel()
		{
			foreach (var image in ImagesWithFilenames)
			{
				if (image.FileType == FileType.Video)
				{
					image.Mp4Stream.Dispose();
				}
			}
		}

		/// <summary>
		/// Starts from true and lets each failing rule set it to false, with no early exit. For
		/// example, a 501-character title with every other field valid gives false. A null Title
		/// takes the IsNullOrEmpty branch, so the length check is skipped.
		/// </summary>
		public void SetCanSend()
		{
			bool canSend = true;

			if(SelectedApplication == null)
			{
				canSend = false;
			}
			// The environment is checked only when IsEnvironmentRequired is true.
			if(IsEnvironmentRequired && SelectedEnviroment == null)
			{
				canSend = false;
			}
			if(string.IsNullOrEmpty(Title))
			{
				canSend = false;
			}
			else if(TitleCounter.HasValue)
			{

				// A title of 500 characters passes; 501 blocks sending.
				if(TitleCounter.Value > 500)
				{
					canSend = false;
				}
			}
			if(SelectedCategory == null)
			{
				canSend = false;
			}
			if(SelectedSubCategory == null && IsSubCategoryRequired)
			{
				canSend = false;
			}
			if(SelectedStatus == null)
			{
				canSend = false;
			}
			// Reads the backing field, which holds the same value as IsVersionRequired.
			if(isVersionRequired && DetectedInVersion == null)
			{
				canSend = false;
			}
			if(SelectedPriority == null)
			{
				canSend = false;
			}
			if(string.IsNullOrEmpty(Description))
			{
				canSend = false;
			}
			else if(DescriptionCounter.HasValue)
			{
				// A description of exactly 4000 characters passes; 4001 blocks sending.
				if(DescriptionCounter.Value>4000)
				{
					canSend = false;
				}
			}
			if(HasImageTextError)
			{
				canSend = false;
			}


			// The result is assigned through the property so that CanSend, SendBackground and
			// SendOpacity notifications fire.
			CanSend = canSend;
		}

		/// <summary>
		/// The setter is public, so outside code can override the value until the next SetCanSend
		/// call recomputes it.
		/// </summary>
		public bool CanSend
		{
			get { return canSend; }
			set
			{
				canSend = value;
				OnPropertyChanged(nameof(CanSend));
				OnPropertyChanged(nameof(SendBackground));
				OnPropertyChanged(nameof(SendOpacity));
			}
		}

		/// <summary>
		/// Returns true as soon as any field differs from the state a fresh form starts in, and
		/// always true while App.CallAddViewModel is non-null. Status, assignee, version and
		/// priority count as changed whenever they are non-null, because there is no default to
		/// compare them with. More than one captured item also counts.
		/// </summary>
		public bool CanReset
		{
			get
			{
				if(App.CallAddViewModel!=null)
				{
					return true;
				}
				else
				{
					if (ImagesWithFilenames.Count > 1)
					{
						return true;
					}
					if (SelectedApplication != null)
					{
						// Application, environment and category are compared against the AppConfig
						// default names, so a default picked by TrySetDefaults does not count as a
						// change.
						if ( SelectedApplication.Name != AppConfig.default_zalsavex_application)
						{
							return true;
						}
					}
					if (SelectedEnviroment != null)
					{
						if ( SelectedEnviroment.Name != AppConfig.default_zalsavex_enviroment)
						{
							return true;
						}
					}
					if (!string.IsNullOrEmpty(Title))
					{
						return true;
					}
					if (SelectedCategory != null)
					{
						if ( SelectedCategory.Title != AppConfig.default_zalsavex_category)
						{
							return true;
						}
					}
					if (SelectedStatus != null)
					{
						return true;
					}
					if (AssignedTo != null)
					{
						return true;
					}
					// ReportedBy counts only when the current user id is known and differs from
					// it. When CurrentUserId has no value, ReportedBy never makes this true.
					if (ReportedBy != null)
					{
						if (ZalsavexGlobals.CurrentUserId.HasValue)
						{
							if (ZalsavexGlobals.CurrentUserId.Value != ReportedBy.Id)
							{
								return true;
							}
						}
					}
					if (DetectedInVersion != null)
					{
						return true;
					}
					if (SelectedPriority != null)
					{
						return true;
					}
					// The description counts only when it is non-empty and differs from the
					// configured default text.
					if (!string.IsNullOrEmpty(Description) && Description != AppConfig.default_zalsavex_description)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Always returns the same application resource brush, "SolviviaBlue". Only SendOpacity
		/// changes with CanSend.
		/// </summary>
		public System.Windows.Media.Brush SendBackground
		{
			get
			{
				return (System.Windows.Media.Brush)System.Windows.Application.Current.Resources["SolviviaBlue"];
			}
		}

		/// <summary>
		/// Fully opaque when sending is allowed and half transparent otherwise, for example 0.5
		/// while Title is empty.
		/// </summary>
		public double SendOpacity
		{
			get
			{
				if(CanSend)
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
		/// Builds a new request object on every read. The application, category, status, reporter,
		/// source and priority are dereferenced directly, so all of them must be set. The
		/// environment, subcategory, assignee and version go through ?. and become null ids when
		/// unset. Both internal comments are sent as empty strings.
		/// </summary>
		public CallAddViewModel CallApplicationAddViewModel
		{
			get
			{
				return new CallAddViewModel
				{
					ZALSAVEXApplicationId = SelectedApplication.Id,
					EnvironmentId = SelectedEnviroment?.Id,
					Title = Title,
					IsVisibleForMembers = VisibleForMembers,
					CategoryId = SelectedCategory.Id,
					SubCategoryId = SelectedSubCategory?.Id,
					StatusId = SelectedStatus.Id,
					AssignedToUserId = AssignedTo?.Id,
					CreatedByUserId = ReportedBy.Id,
					SourceId = SelectedSource.Id,
					PriorityId = SelectedPriority.Id,
					Description = Description,
					DetectedInFullVersionId = DetectedInVersion?.Id,
					InternalCommentZALSAVEX = "",
					InternalCommentZALSAVEXSolvivia = ""

				};
			}
		}

        /// <summary>
        /// Does nothing when no application is selected. Otherwise it clears SelectedEnviroment,
        /// which re-runs SetCanSend, before fetching and replacing the list. It always returns
        /// true.
        /// </summary>
        public async Task<bool> LoadEnviroments()
        {
            if (SelectedApplication != null)
            {
                SelectedEnviroment = null;
                Enviroments = (await App.HttpHelper.GetEnvironmentsAsync(SelectedApplication.Id)).ToObservableCollection();

            }
            return true;
        }

        /// <summary>
        /// Queries with the selected environment's id, or with null when no environment is
        /// selected. Because LoadEnviroments clears SelectedEnviroment, calling LoadVersions right
        /// after it queries without an environment.
        /// </summary>
        public async Task<bool> LoadVersions()
        {
            if (SelectedApplication != null)
            {
                DetectedInVersion = null;
                if (SelectedEnviroment == null)
                {
                    var tempVersions = await App.HttpHelper.GetVersionsAsync(SelectedApplication?.Id, null);
                    Versions = tempVersions.ToObservableCollection();
                }
                else
                {
                    var tempVersions = await App.HttpHelper.GetVersionsAsync(SelectedApplication?.Id, SelectedEnviroment.Id);
                    Versions = tempVersions.ToObservableCollection();
                }
            }
            return true;
        }

        /// <summary>
        /// Does nothing without a category. Otherwise it clears SelectedPriority and replaces
        /// Priorities with the list for that category.
        /// </summary>
        public async Task<bool> LoadPriorities()
        {
            if (SelectedCategory != null)
            {
                SelectedPriority = null;
                Priorities = (await App.HttpHelper.GetPrioritiesAsync(SelectedCategory.Id)).ToObservableCollection();
            }
            return true;
        }

        /// <summary>
        /// Fetches each list with its own awaited request, one after another, and replaces the
        /// collections. It then preloads Enviroments and Priorities for the configured defaults so
        /// TrySetDefaults can find them. Versions are not loaded here. It must run before
        /// TrySetDefaults, which searches these collections.
        /// </summary>
        public async Task<bool> RefreshObservableCollections()
        {
            var applications = await App.HttpHelper.GetZalsavexApplicationsAsync();
            Applications = applications.ToObservableCollection();

            var categories = await App.HttpHelper.GetCategoriesAsync();
            Categories = categories.ToObservableCollection();

            var subcategories = await App.HttpHelper.GetSubCategoriesAsync();
            SubCategories = subcategories.ToObservableCollection();

            var statuses = await App.HttpHelper.GetStatussesAsync();
            Statuses = statuses.ToObservableCollection();

            var users = await App.HttpHelper.GetUsersAsync();
            CallApplicationUsers = users.ToObservableCollection();

            var sources = await App.HttpHelper.GetSourcesAsync();
            Sources = sources.ToObservableCollection();

            if (!string.IsNullOrEmpty(AppConfig.default_zalsavex_application))
            {
                // Matches by Name against the fetched list, the same comparison TrySetDefaults
                // makes against Applications.
                var applicationmodel = applications.FirstOrDefault(x => x.Name == AppConfig.default_zalsavex_application);
                if(applicationmodel!=null)
                {
                    var enviroments = await App.HttpHelper.GetEnvironmentsAsync(applicationmodel.Id);
                    Enviroments = enviroments.ToObservableCollection();
                }
            }
            
            if (!string.IsNullOrEmpty(AppConfig.default_zalsavex_category))
            {
                // Categories are matched by Title, not Name, both here and in TrySetDefaults.
                var categorymodel = categories.FirstOrDefault(x => x.Title == AppConfig.default_zalsavex_category);
                if (categorymodel != null)
                {
                    var priorities = await App.HttpHelper.GetPrioritiesAsync(categorymodel.Id);
                    Priorities = priorities.ToObservableCollection();
                }
            }

            return true;
        }

        /// <summary>
        /// Each configured default is applied only when its setting is non-empty and a matching
        /// item exists; otherwise the current selection stays. It reads Applications, Enviroments,
        /// Categories, Sources and Statuses directly, so those lists must already be loaded. It
        /// always returns true.
        /// </summary>
        public bool TrySetDefaults()
        {
            //APPLICATION
            if (!string.IsNullOrEmpty(AppConfig.default_zalsavex_application))
            {
                var app = Applications.FirstOrDefault(x => x.Name == AppConfig.default_zalsavex_application);
                if (app != null)
                {
                    SelectedApplication = app;
                }

            }

            //ENVIROMENT
            if (!string.IsNullOrEmpty(AppConfig.default_zalsavex_enviroment))
            {
                // Searches whatever Enviroments holds. After RefreshObservableCollections that is
                // the list for the default application.
                var enviroment = Enviroments.FirstOrDefault(x => x.Name == AppConfig.default_zalsavex_enviroment);
                if (enviroment != null)
                {
                    SelectedEnviroment = enviroment;
                }
            }
            //CATEOGRY
            if (!string.IsNullOrEmpty(AppConfig.default_zalsavex_category))
            {
                var category = Categories.FirstOrDefault(x => x.Title == AppConfig.default_zalsavex_category);
                if (category != null)
                {
                    SelectedCategory = category;
                }
            }

            //DESCRIPTION
            Description = AppConfig.default_zalsavex_description;


            //Source
            SelectedSource = Sources.FirstOrDefault(x => x.Title.Contains("CaptureTool"));
            if (SelectedSource == null)
            {
                SelectedSource = Sources.FirstOrDefault(x => x.Title.Contains("E-mail"));
            }
            //Status
            SelectedStatus = Statuses.FirstOrDefault(x => x.Title.Contains("Aangemeld"));

            VisibleForMembers = true;
            return true;
        }


        /// <summary>
        /// Keeps only the most recent capture: with items [a, b, c] the list becomes [c], and with
        /// exactly one item it is left alone. The selections are then cleared through their
        /// setters, so CanSend is recomputed. SelectedCategory, SelectedSubCategory, Categories,
        /// SubCategories and Sources are left as they are. It always returns true.
        /// </summary>
        public bool ResetDefaults()
        {
            if (ImagesWithFilenames?.Count != 1)
            {
                var tempImage = ImagesWithFilenames.Last();
                ImagesWithFilenames?.Clear();
                ImagesWithFilenames?.Add(tempImage);
            }
            SelectedApplication = null;
            SelectedEnviroment = null;
            AssignedTo = null;
            ReportedBy = null;
            SelectedSource = null;
            Title = string.Empty;
            SelectedStatus = null;
            DetectedInVersion = null;
            SelectedPriority = null;
            Description = string.Empty;

            // The lists are emptied in place rather than replaced, so existing bindings stay
            // attached. Any copied instance that shares these collections sees them empty too.
            Applications?.Clear();
            Enviroments?.Clear();
            Statuses?.Clear();
            Versions?.Clear();
            Priorities?.Clear();
            CallApplicationUsers?.Clear();


            return true;
        }

        /// <summary>
        /// Encodes the bitmap as BMP into a memory stream and rewinds it so decoding starts at byte
        /// 0. OnLoad makes EndInit read the whole image, so the stream can be disposed when the
        /// using block ends. Freeze makes the image immutable so it can be used from other threads.
        /// </summary>
        public BitmapImage BitmapToImageSource(Bitmap bitmap)
        {
            BitmapImage bitmapImage = new BitmapImage();
            using (MemoryStream memory = new MemoryStream())
            {
                bitmap.Save(memory, ImageFormat.Bmp);
                memory.Position = 0;
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memory;
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
            }
            bitmapImage.Freeze();
            return bitmapImage;
        }
    }
}
