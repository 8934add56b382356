/*
 * Backs a form that turns an Outlook mail into a call in a remote service. The constructor copies
 * the subject and body into Title and Description and creates every lookup list empty.
 * FillCollections then loads the lists through DrataFen.App.HttpHelper, and SetDefaultValues picks
 * the e-mail source from them. The Get methods reload single lists from the current selections.
 * CreateIssue validates the form, posts the call, attaches the mail and stores the new id and
 * link, which CreateMailForClient needs to open a reply-all that points to the call.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Security.Principal;
using Zalsavex.CallApplication.Model;
using Zalsavex.CallApplication.OutlookAddin.Models;
using Zalsavex.CallApplication.OutlookAddin.ViewModels;
using APIEnvironment = Zalsavex.CallApplication.Model.Environment;

namespace Zalsavex.CallApplication.OutlookAddin.IssueListMail
{
    /// <summary>
    /// Most settable properties raise a change notice under their own name through
    /// OnPropertyChanged, so bound controls refresh. Failures are reported through the inherited
    /// ErrorMessage rather than thrown, except in FillCollections.
    /// </summary>
    public class CreateIssueFromMailViewModel : BaseMailViewModel
    {
        /// <summary>
        /// The choice lists are ObservableCollections, so bound lists follow each Add, Insert,
        /// RemoveAt and Clear. All of them are created in the constructor, which means Add never
        /// meets a null list.
        /// </summary>
        public ObservableCollection<CallItemInfoLookupItem> StatusLookupChoices { get; set; }
        public ObservableCollection<CallItemInfoLookupItem> PriorityLookupChoices { get; set; }
        public ObservableCollection<CallItemInfoLookupItem> CategoryLookupChoices { get; set; }
        public ObservableCollection<CallItemInfoLookupItem> SubCategoryLookupChoices { get; set; }
        public ObservableCollection<CallItemInfoLookupItem> VersionLookupChoices { get; set; }
        public ObservableCollection<CallItemInfoLookupItem> ApplicationLookupChoices { get; set; }
        public ObservableCollection<CallItemInfoLookupItem> EnvironmentLookupChoices { get; set; }
        public ObservableCollection<CallItemInfoLookupItem> SourceLookupChoices { get; set; }
        public ObservableCollection<UserLookupModel> AssignedToLookupChoices { get; set; }
        public ObservableCollection<UserLookupModel> CreatedByLookupChoices { get; set; }

        /// <summary>
        /// Backing fields for the properties below. The constructor writes title, description and
        /// budget directly, so those three start without a change notice.
        /// </summary>
        private CallItemInfoLookupItem selectedZalsavexApplication;
        private CallItemInfoLookupItem selectedEnvironment;
        private CallItemInfoLookupItem selectedCategory;
        private CallItemInfoLookupItem selectedSubCategory;
        private CallItemInfoLookupItem selectedStatus;
        private CallItemInfoLookupItem selectedVersion;
        private CallItemInfoLookupItem selectedSource;
        private bool hasVersionChoices;
        private string title;
        private string status;
        private string module;
        private string description;
        private UserLookupModel selectedAssignedToUser;
        private UserLookupModel selectedCreatedByUser;
        private string version;
        private CallItemInfoLookupItem selectedPriority;
        private CallItemInfoLookupItem selectedIssueType;
        private double budget;
        private bool isCreateClientMail;
        private int createdItemId;
        private string createdItemLink;
        private string questionForCustomer;

        /// <summary>
        /// Setting the application also raises IsZALSAVEXApplicationSelected, so controls bound to
        /// that flag re-evaluate without a separate notification.
        /// </summary>
        public CallItemInfoLookupItem SelectedZalsavexApplication
        {
            get { return selectedZalsavexApplication; }
            set
            {
                selectedZalsavexApplication = value;
                OnPropertyChanged("SelectedZalsavexApplication");
                OnPropertyChanged("IsZALSAVEXApplicationSelected");
            }
        }

        /// <summary>
        /// Also raises IsEnvironmentSelected, so bindings on that name re-evaluate whenever the
        /// environment changes.
        /// </summary>
        public CallItemInfoLookupItem SelectedEnvironment
        {
            get { return selectedEnvironment; }
            set
            {
                selectedEnvironment = value;
                OnPropertyChanged("SelectedEnvironment");
                OnPropertyChanged("IsEnvironmentSelected");
            }
        }

        /// <summary>
        /// CreateIssue requires this value. GetPriorities reads it to filter the priority list, but
        /// setting it does not start that reload.
        /// </summary>
        public CallItemInfoLookupItem SelectedCategory
        {
            get { return selectedCategory; }
            set
            {
                selectedCategory = value;
                OnPropertyChanged("SelectedCategory");
            }
        }

        public CallItemInfoLookupItem SelectedSubCategory
        {
            get { return selectedSubCategory; }
            set
            {
                selectedSubCategory = value;
                OnPropertyChanged("SelectedSubCategory");
            }
        }

        public CallItemInfoLookupItem SelectedStatus
        {
            get { return selectedStatus; }
            set
            {
                selectedStatus = value;
                OnPropertyChanged("SelectedStatus");
            }
        }

        public CallItemInfoLookupItem SelectedVersion
        {
            get { return selectedVersion; }
            set
            {
                selectedVersion = value;
                OnPropertyChanged("SelectedVersion");
            }
        }

        public CallItemInfoLookupItem SelectedSource
        {
            get { return selectedSource; }
            set
            {
                selectedSource = value;
                OnPropertyChanged("SelectedSource");
            }
        }

        /// <summary>
        /// Derived from SelectedZalsavexApplication and has no setter. Its change notice is raised
        /// from that property's setter.
        /// </summary>
        public bool IsZALSAVEXApplicationSelected
        {
            get
            {
                if(SelectedZalsavexApplication != null)
                {
                    return true;
                }
                return false;
            }
        }

        public bool HasVersionChoices
        {
            get { return hasVersionChoices; }
            set
            {
                hasVersionChoices = value;
                OnPropertyChanged("HasVersionChoices");
            }
        }

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                OnPropertyChanged("Title");
            }
        }

        public string Status
        {
            get { return status; }
            set
            {
                status = value;
                OnPropertyChanged("Status");
            }
        }

        public string Module
        {
            get { return module; }
            set
            {
                module = value;
                OnPropertyChanged("Module");
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }

        public UserLookupModel SelectedAssignedToUser
        {
            get { return selectedAssignedToUser; }
            set
            {
                selectedAssignedToUser = value;
            }
        }

        /// <summary>
        /// CreateIssue requires this value. FillCollections presets it to the user whose
        /// WindowsName matches the logged-on Windows account.
        /// </summary>
        public UserLookupModel SelectedCreatedByUser
        {
            get { return selectedCreatedByUser; }
            set
            {
                selectedCreatedByUser = value;
            }
        }

        public string Version
        {
            get { return version; }
            set
            {
                version = value;
                OnPropertyChanged("Version");
            }
        }

        public CallItemInfoLookupItem SelectedPriority
        {
            get { return selectedPriority; }
            set
            {
                selectedPriority = value;
                OnPropertyChanged("SelectedPriority");
            }
        }

        public CallItemInfoLookupItem SelectedIssueType
        {
            get { return selectedIssueType; }
            set
            {
                selectedIssueType = value;
                OnPropertyChanged("SelectedIssueType");
            }
        }

        public double Budget
        {
            get { return budget; }
            set
            {
                budget = value;
                OnPropertyChanged("Budget");
            }
        }

        /// <summary>
        /// Starts false. The constructor sets it through the property, so a change notice is
        /// raised.
        /// </summary>
        public bool IsCreateClientMail
        {
            get { return isCreateClientMail; }
            set
            {
                isCreateClientMail = value;
                OnPropertyChanged("IsCreateClientMail");
            }
        }

        /// <summary>
        /// Set only after CreateIssue has created the call and attached the mail.
        /// CreateMailForClient puts it in the reply subject.
        /// </summary>
        public int CreatedItemId
        {
            get { return createdItemId; }
            set
            {
                createdItemId = value;
                OnPropertyChanged("CreatedItemId");
            }
        }

        /// <summary>
        /// Stays null until CreateIssue succeeds. CreateMailForClient builds nothing while this is
        /// null or empty.
        /// </summary>
        public string CreatedItemLink
        {
            get { return createdItemLink; }
            set
            {
                createdItemLink = value;
                OnPropertyChanged("CreatedItemLink");
            }
        }

        /// <summary>
        /// When this is non-empty, CreateMailForClient leaves the reply body unchanged.
        /// </summary>
        public string QuestionForCustomer
        {
            get { return questionForCustomer; }
            set
            {
                questionForCustomer = value;
                OnPropertyChanged("QuestionForCustomer");
            }
        }

        /// <summary>
        /// These are public fields rather than properties, so they raise no notices. When a flag is
        /// true, CreateIssue treats the environment, version or subcategory selection as mandatory.
        /// All three default to false.
        /// </summary>
        public bool IsEnvironmentRequired = false;
        public bool IsVersionRequired = false;
        public bool IsSubCategoryRequired = false;

        public IEnumerable<CallItemInfoLookupItem> OpalIssuePriorityTypes
        {
            get
            {
                return null;
            }
        }

        public IEnumerable<CallItemInfoLookupItem> OpalIssueTypes
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The mail must be non-null because its Subject and Body are read at once. Lookup lists
        /// are only created here and get filled later by FillCollections.
        /// </summary>
        public CreateIssueFromMailViewModel(MailItem mail)
        {
            CurrentMailItem = mail;
            title = CurrentMailItem.Subject;

            // For HTML mail, Body holds Outlook's plain-text rendering. Each "\r\n\r\n" becomes
            // "\r\n", scanning left to right without overlap. "A\r\n\r\nB" becomes "A\r\nB", and
            // three line breaks in a row collapse to two.
            if (CurrentMailItem.BodyFormat == OlBodyFormat.olFormatHTML)
            {
                description = CurrentMailItem.Body.Replace("\r\n\r\n", "\r\n");
            }
            else
            {
                description = CurrentMailItem.Body;
            }

            this.budget = 0.0;
            this.IsCreateClientMail = false;
            StatusLookupChoices = new ObservableCollection<CallItemInfoLookupItem>();
            PriorityLookupChoices = new ObservableCollection<CallItemInfoLookupItem>();
            AssignedToLookupChoices = new ObservableCollection<UserLookupModel>();
            CreatedByLookupChoices = new ObservableCollection<UserLookupModel>();
            ApplicationLookupChoices = new ObservableCollection<CallItemInfoLookupItem>();
            EnvironmentLookupChoices = new ObservableCollection<CallItemInfoLookupItem>();
            SourceLookupChoices = new ObservableCollection<CallItemInfoLookupItem>();
            CategoryLookupChoices = new ObservableCollection<CallItemInfoLookupItem>();
            SubCategoryLookupChoices = new ObservableCollection<CallItemInfoLookupItem>();
            VersionLookupChoices = new ObservableCollection<CallItemInfoLookupItem>();
        }

        /// <summary>
        /// Call this after FillCollections, because it searches SourceLookupChoices for a title
        /// exactly equal to "E-mail". If the list is still empty or has no such title, the
        /// selection becomes null and CreateIssue later reports the missing source.
        /// </summary>
        public void SetDefaultValues()
        {
            this.SelectedSource = SourceLookupChoices.FirstOrDefault(s => s.Title == "E-mail");
        }

        /// <summary>
        /// Appends to ApplicationLookupChoices without clearing it. It returns true once every
        /// application is added. On an exception it stores the text in ErrorMessage and returns
        /// false, and any items added before the failure remain.
        /// </summary>
        public async Task<bool> LoadZALSAVEXApplications()
        {
            bool applicationsLoaded = false;
            try
            {
                var zalsavexApplications = await DrataFen.App.HttpHelper.GetZalsavexApplicationsAsync();
                foreach (var zalsavexApplication in zalsavexApplications)
                {
                    ApplicationLookupChoices.Add(new CallItemInfoLookupItem()
                    {
                        Id = zalsavexApplication.Id,
                        Title = zalsavexApplication.Name
                    });
                }

                applicationsLoaded = true;
            }
            catch(System.Exception exc)
            {
                ErrorMessage = exc.ToString();
            }

            return applicationsLoaded;
        }

        /// <summary>
        /// Returns true only when the call was created and the mail attached. Validation failures,
        /// a null reply and exceptions all return false, with the reason in ErrorMessage where one
        /// exists.
        /// </summary>
        public async Task<bool> CreateIssue()
        {
            bool createIssue = false;
            // IsLoading is set before the try, so the finally block clears it on every exit path,
            // including the early return after failed validation.
            IsLoading = true;
            try
            {
                bool validData = true;
                // ErrorMessage is reset and then appended to, so every missing field is reported
                // at once. For example, a missing title and category give "\nTitel is niet
                // ingevuld.\nCategorie is niet ingevuld.".
                ErrorMessage = string.Empty;
                if (SelectedZalsavexApplication == null)
                {
                    ErrorMessage += "\nApplicatie is niet ingevuld.";
                    validData = false;
                }
                if (string.IsNullOrEmpty(Title))
                {
                    ErrorMessage += "\nTitel is niet ingevuld.";
                    validData = false;
                }
                if (SelectedCategory == null)
                {
                    ErrorMessage += "\nCategorie is niet ingevuld.";
                    validData = false;
                }                
                if(SelectedStatus == null)
                {
                    ErrorMessage += "\nStatus is niet ingevuld.";
                    validData = false;
                }
                if (SelectedCreatedByUser == null)
                {
                    ErrorMessage += "\nGemeld door is niet gevuld.";
                    validData = false;
                }
                if (SelectedPriority == null)
                {
                    ErrorMessage += "\nPrioriteit is niet ingevuld.";
                    validData = false;
                }             
                if (SelectedSource == null)
                {
                    ErrorMessage += "\nBron is niet ingevuld.";
                    validData = false;
                }
                if(string.IsNullOrEmpty(Description))
                {
                    ErrorMessage += "\nOmschrijving is niet ingevuld.";
                    validData = false;                    
                }
                // These three checks only apply when the matching Is...Required flag is true.
                // Otherwise a null selection is allowed and sent as null.
                if(IsEnvironmentRequired && SelectedEnvironment == null)
                {
                    ErrorMessage += "\nOmgeving is niet ingevuld.";
                    validData = false;
                }
                if (IsVersionRequired && SelectedVersion == null)
                {
                    ErrorMessage += "\nGeconstateerd in versie is niet ingevuld.";
                    validData = false;
                }
                if (IsSubCategoryRequired && SelectedSubCategory == null)
                {
                    ErrorMessage += "\nSubcategorie is niet ingevuld.";
                    validData = false;
                }

                // Returns without calling the service. The finally block still resets IsLoading.
                if (validData == false)
                {
                    return false;
                }

                // Required ids are cast from int to short, whose range runs from -32768 to 32767.
                // Optional selections use ?. so an empty choice sends null instead of throwing.
                var dimCall = new Zalsavex.CallApplication.OutlookAddin.Models.CallAddViewModel
                {
                    ZALSAVEXApplicationId = SelectedZalsavexApplication.Id,
                    EnvironmentId = (short?)SelectedEnvironment?.Id,
                    Title = Title,
                    IsVisibleForMembers = true,
                    CategoryId = (short)SelectedCategory.Id,
                    SubCategoryId = (short?)SelectedSubCategory?.Id,
                    StatusId = (short)SelectedStatus.Id,
                    AssignedToUserId = SelectedAssignedToUser?.Id,
                    CreatedByUserId = SelectedCreatedByUser.Id,
                    SourceId = (short)SelectedSource.Id,                    
                    PriorityId = (short)SelectedPriority.Id,
                    Description = Description,
                    DetectedInFullVersionId = (short?)SelectedVersion?.Id,
                    InternalCommentZALSAVEX = "",
                    InternalCommentZALSAVEXSolvivia = ""
                };
                // A null result returns false with ErrorMessage still empty, since it was reset
                // during validation.
                var addedCall = await DrataFen.App.HttpHelper.CreateCallAsync(dimCall);
                if (addedCall != null)
                {
                    // The mail is attached only after the call exists. If attaching throws, the
                    // catch returns false even though the call was already created, and
                    // CreatedItemId and CreatedItemLink stay unset.
                    await DrataFen.App.HttpHelper.AddMailToCall(addedCall.Id, CurrentMailItem);

                    CreatedItemId = addedCall.Id;
                    CreatedItemLink = addedCall.CallViewLink;
                    return true;
                }
                return false;
            }
            catch (System.Exception exc)
            {
                ErrorMessage = exc.ToString();
                createIssue = false;
            }
            finally
            {
                IsLoading = false;
            }

            // Reached only through the catch block, so the value here is always false.
            return createIssue;
        }

        /// <summary>
        /// Requires a prior successful CreateIssue. It opens a reply-all with a fixed service
        /// address in CC and the call number in the subject, then shows it to the user. It returns
        /// true when no link exists, without creating any mail. It returns false only when an
        /// exception occurs.
        /// </summary>
        public bool CreateMailForClient()
        {
            bool returnBool = false;
            IsLoading = true;
            try
            {
                if (string.IsNullOrEmpty(CreatedItemLink) == false)
                {
                    MailItem outlookMail = CurrentMailItem.ReplyAll();
                    bool serviceReceiverExists = false;
                    // Only CC recipients are checked, by exact and case-sensitive address
                    // comparison. If the address is present only in To, it is still added to CC.
                    foreach (Recipient r in outlookMail.Recipients)
                    {
                        if (r.Type == (int)OlMailRecipientType.olCC)
                        {
                            if (r.Address == "service@helpdesk.example")
                            {
                                serviceReceiverExists = true;
                            }
                        }
                    }
                    if (serviceReceiverExists == false)
                    {
                        // Recipients.Add returns the new Recipient, and its Type is set to CC on
                        // that object. ResolveAll then resolves the entries against the address
                        // book.
                        outlookMail.Recipients.Add("service@helpdesk.example").Type = (int)OlMailRecipientType.olCC;
                        outlookMail.Recipients.ResolveAll();
                    }

                    // Uses the backing field for the id. With id 42 and a reply subject of "RE:
                    // Printer", the result is "Melding #42 aangemaakt in supportnet: RE: Printer".
                    outlookMail.Subject = string.Format("Melding #{0} aangemaakt in supportnet: {1}", this.createdItemId, outlookMail.Subject);
                    
                    string urlToCall = CreatedItemLink;
                    string callId = CreatedItemId.ToString();
                                                        
                    string htmlAdditionText = string.Empty;
                    string mailAdditionText = string.Empty;

                    // HTML replies are changed through HTMLBody and others through Body, so the
                    // reply keeps its original format.
                    if (string.IsNullOrEmpty(QuestionForCustomer))
                    {
                        if (outlookMail.BodyFormat == OlBodyFormat.olFormatHTML)
                        {
                            htmlAdditionText = string.Format(htmlAdditionText, callId, urlToCall);
                            outlookMail.HTMLBody = htmlAdditionText + outlookMail.HTMLBody;
                        }
                        else
                        {
                            mailAdditionText = string.Format(mailAdditionText, callId, urlToCall);
                            outlookMail.Body = mailAdditionText + outlookMail.Body;
                        }
                    }

                    // Display(false) opens the mail window without blocking, so the method returns
                    // while the user edits and sends the reply.
                    outlookMail.Display(false);
                }
                returnBool = true;
            }
            catch (System.Exception exc)
            {
                ErrorMessage = exc.ToString();
                returnBool = false;

            }
            // Runs after the catch, which handles every exception, so IsLoading is always reset
            // before returning.
            IsLoading = false;
            return returnBool;
        }

        /// <summary>
        /// async void: the caller cannot await it, so a failing service call is shown in
        /// ErrorMessage here. The list is refilled once the service answers, after the call has
        /// returned.
        /// </summary>
        public async void GetEnvironments()
        {
            // Without a selected application nothing is loaded, and the current environment list
            // stays as it is.
            if(SelectedZalsavexApplication != null)
            {
                IEnumerable<APIEnvironment> environments;
                try
                {
                    environments = await DrataFen.App.HttpHelper.GetEnvironmentsAsync(SelectedZalsavexApplication.Id);
                }
                catch(System.Exception exc)
                {
                    ErrorMessage = exc.ToString();
                    return;
                }

                // The list is cleared only after a successful fetch, so a failed request keeps the
                // previous entries.
                EnvironmentLookupChoices.Clear();
                foreach(APIEnvironment environment in environments)
                {
                    EnvironmentLookupChoices.Add(new CallItemInfoLookupItem
                    {
                        Id = environment.Id,
                        Title = environment.Name
                    });
                }
            }
        }

        /// <summary>
        /// Merges the category's priorities into the existing list instead of rebuilding it, so
        /// entries that are still valid keep their object identity. Nothing happens when no
        /// category is selected or the request fails.
        /// </summary>
        public async void GetPriorities()
        {
            if (SelectedCategory != null)
            {
                int categoryId = SelectedCategory.Id;
                IEnumerable<Priority> prioritiesBetweenCategory;
                try
                {
                    prioritiesBetweenCategory = await DrataFen.App.HttpHelper.GetPrioritiesAsync(categoryId);
                }
                catch(System.Exception exc)
                {
                    ErrorMessage = exc.ToString();
                    return;
                }

                // Walks backwards, so RemoveAt only shifts entries that have already been checked.
                for (int i = (PriorityLookupChoices.Count - 1); i >= 0; i--)
                {
                    CallItemInfoLookupItem priority = PriorityLookupChoices[i];

                    if (!prioritiesBetweenCategory.Any(p => p.Id == priority.Id))
                    {
                        PriorityLookupChoices.RemoveAt(i);
                    }
                }

                foreach (Priority priority in prioritiesBetweenCategory)
                {                    
                    if(!PriorityLookupChoices.Any(p => p.Id == priority.Id))
                    {
                        // The new entry goes before the first entry with a larger Id, which keeps
                        // an ascending list ascending. With ids [1,3,5], adding 4 finds 5 at index
                        // 2 and gives [1,3,4,5]. Adding 7 finds nothing: IndexOf(null) returns -1,
                        // so the entry is appended.
                        CallItemInfoLookupItem smallerPriority = PriorityLookupChoices.FirstOrDefault(p => p.Id > priority.Id);
                        int prioritiesIndex = PriorityLookupChoices.IndexOf(smallerPriority);

                        if (prioritiesIndex >= 0)
                        {
                            PriorityLookupChoices.Insert(prioritiesIndex, new CallItemInfoLookupItem
                            {
                                Id = priority.Id,
                                Title = priority.Title
                            });
                        }
                        else
                        {
                            PriorityLookupChoices.Add(new CallItemInfoLookupItem
                            {
                                Id = priority.Id,
                                Title = priority.Title
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears after the await, so two calls in quick succession do not both append to the
        /// cleared list. Null application or environment ids are passed through, which
        /// FillCollections also does to request all versions.
        /// </summary>
        public async void GetVersions()
        {
            // Ids are captured before the await, so a selection made during the request does not
            // change what was requested.
            int? applicationId = SelectedZalsavexApplication?.Id;
            int? environmentId = SelectedEnvironment?.Id;

            IEnumerable<Model.Version> versions;
            try
            {
                versions = await DrataFen.App.HttpHelper.GetVersionsAsync(applicationId, environmentId);
            }
            catch(System.Exception exc)
            {
                ErrorMessage = exc.ToString();
                return;
            }
            // If the request fails, the method returns before this Clear, and the old versions
            // remain.
            VersionLookupChoices.Clear();

            foreach(Model.Version version in versions)
            {
                VersionLookupChoices.Add(new CallItemInfoLookupItem
                {
                    Id = version.Id,
                    Title = version.Description
                });
            }
        }

        /// <summary>
        /// Loads all subcategories, not filtered by category. The list is cleared after the await.
        /// </summary>
        public async void GetSubCategories()
        {
            IEnumerable<Subcategory> subCategories;
            try
            {
                subCategories = await DrataFen.App.HttpHelper.GetSubCategoriesAsync();
            }
            catch(System.Exception exc)
            {
                ErrorMessage = exc.ToString();
                return;
            }
            // If the request fails, the method returns before this Clear, and the old
            // subcategories remain.
            SubCategoryLookupChoices.Clear();

            foreach(Subcategory subCategory in subCategories)
            {
                SubCategoryLookupChoices.Add(new CallItemInfoLookupItem
                {
                    Id = subCategory.Id,
                    Title = subCategory.Title,
                });
            }
        }

        /// <summary>
        /// Awaits each request in turn and appends to the lists without clearing them. There is no
        /// try/catch, so a failing request surfaces through the returned Task and leaves the lists
        /// partly filled. When it completes, it always returns true.
        /// </summary>
        public async Task<bool> FillCollections()
        {
            var zalsavexApplications = await DrataFen.App.HttpHelper.GetZalsavexApplicationsAsync();
            foreach (var zalsavexApplication in zalsavexApplications)
            {
                ApplicationLookupChoices.Add(new CallItemInfoLookupItem()
                {
                    Id = zalsavexApplication.Id,
                    Title = zalsavexApplication.Name
                });
            }

            var categories = await DrataFen.App.HttpHelper.GetCategoriesAsync();
            foreach (var category in categories)
            {
                CategoryLookupChoices.Add(new CallItemInfoLookupItem()
                {
                    Id = category.Id,
                    Title = category.Title
                });
            }

            var statusses = await DrataFen.App.HttpHelper.GetStatussesAsync();
            foreach (var status in statusses)
            {
                StatusLookupChoices.Add(new CallItemInfoLookupItem()
                {
                    Id = status.Id,
                    Title = status.Title
                });
            }

            IEnumerable<UserLookupModel> users = await DrataFen.App.HttpHelper.GetUsersAsync();
            foreach (var user in users)
            {
                // Both lists hold the same UserLookupModel instances, so a user picked in one list
                // is the same object as in the other.
                AssignedToLookupChoices.Add(user);
                CreatedByLookupChoices.Add(user);
            }

            string windowsAccountName = WindowsIdentity.GetCurrent().Name;
            string userName = windowsAccountName.Substring(windowsAccountName.IndexOf("\\") + 1);

            // Exact, case-sensitive match on WindowsName. With no match the value is null, and
            // CreateIssue then asks for a reporter.
            SelectedCreatedByUser = users.FirstOrDefault(u => u.WindowsName == userName);

            var versions = await DrataFen.App.HttpHelper.GetVersionsAsync(null, null);
            foreach(Model.Version version in versions)
            {
                VersionLookupChoices.Add(new CallItemInfoLookupItem()
                {
                    Id = version.Id,
                    Title = version.Description
                });
            }

            // Sources are loaded last, so SetDefaultValues can only find the e-mail source after
            // this loop has finished.
            var sources = await DrataFen.App.HttpHelper.GetSourcesAsync();
            foreach (Source source in sources)
            {
                SourceLookupChoices.Add(new CallItemInfoLookupItem()
                {
                    Id = source.Id,
                    Title = source.Title
                });
            }

            return true;
        }

        private void ClearCollections()
        {
            StatusLookupChoices.Clear();
            CategoryLookupChoices.Clear();
            ApplicationLookupChoices.Clear();
        }
    }
}
