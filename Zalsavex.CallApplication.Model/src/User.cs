/*
 * A user account record with identity and contact fields, login and password-tracking state,
 * display preferences, and GUI and data culture choices. It also has a large set of collections,
 * one per kind of record the user created or last modified. The constructor sets four status flags
 * and creates every collection as an empty set, so a new User can be linked to other records at
 * once. User also refers to itself through CreatedBy, ModifiedBy and the user collections. The
 * class holds only data; whatever reads the password and lockout fields lies outside it.
 */
using System;
using System.Collections.Generic;

namespace Zalsavex.CallApplication.Model
{
    public class User
    {
        public User()
        {
            // A new user starts approved and active. Setting IsOnline and IsLockedOut to false
            // only restates the bool default, but it makes the starting state plain.
            // IsAdministrator is not set and stays null.
            this.IsApproved = true;
            this.IsActive = true;
            this.IsOnline = false;
            this.IsLockedOut = false;
            // Each collection is a separate empty HashSet, so adding to one never shows up in
            // another. These sets use default equality: the same instance added twice is kept
            // once, but two distinct objects with the same Id are both kept.
            this.HasCreatedCallHistoryOldCalls = new HashSet<CallHistoryOld>();
            this.HasModifiedCallHistoryOldCalls = new HashSet<CallHistoryOld>();
            this.HasCreatedCalls = new HashSet<Call>();
            this.HasModifiedCalls = new HashSet<Call>();
            this.HasCreatedCategories = new HashSet<Category>();
            this.HasModifiedCategories = new HashSet<Category>();
            this.HasCreatedChangeRequests = new HashSet<ChangeRequest>();
            this.HasModifiedChangeRequests = new HashSet<ChangeRequest>();
            this.HasCreatedDocuments = new HashSet<Document>();
            this.HasModifiedDocuments = new HashSet<Document>();
            this.HasCreatedEnvironments = new HashSet<Environment>();
            this.HasModifiedEnvironments = new HashSet<Environment>();
            this.HasCreatedGboPriorities = new HashSet<GboPriority>();
            this.HasModifiedGboPriorities = new HashSet<GboPriority>();
            this.HasCreatedOrganisations = new HashSet<Organisation>();
            this.HasModifiedOrganisations = new HashSet<Organisation>();
            this.HasCreatedPriorities = new HashSet<Priority>();
            this.HasModifiedPriorities = new HashSet<Priority>();
            this.HasCreatedReasons = new HashSet<Reason>();
            this.HasModifiedReasons = new HashSet<Reason>();
            // These two sets hold users whose creation or last change this user recorded. Together
            // with CreatedBy and ModifiedBy below, they make User point to itself.
            this.HasCreatedSiliconUsers = new HashSet<User>();
            this.HasModifiedSiliconUsers = new HashSet<User>();
            this.HasCreatedSources = new HashSet<Source>();
            this.HasCreatedStatuses = new HashSet<Status>();
            this.HasModifiedStatuses = new HashSet<Status>();
            this.HasCreatedSubcategories = new HashSet<Subcategory>();
            this.HasModifiedSubcategories = new HashSet<Subcategory>();
            this.HasModifiedVersions = new HashSet<Version>();
            this.HasModifiedSources = new HashSet<Source>();
            this.HasCreatedVersions = new HashSet<Version>();
            this.HasCreatedGboTypes = new HashSet<GboType>();
            this.HasModifiedGboTypes = new HashSet<GboType>();
            this.HasCreatedCultures = new HashSet<SiliconCulture>();
            this.HasModifiedCultures = new HashSet<SiliconCulture>();
            // Several collections come in same-typed pairs whose names do not say which side of
            // the link each holds: CallGridViews and CallGridViews_2, ZALSAVEXApplications and
            // ZALSAVEXApplications1, RelatedCalls and RelatedCalls1, Notifications and
            // Notifications1, and CategoryPriorities and CategoryPriorities1. Check how each one
            // is filled before using it.
            this.CallGridViews = new HashSet<CallGridView>();
            this.CallGridViews_2 = new HashSet<CallGridView>();
            this.ZALSAVEXApplications = new HashSet<ZALSAVEXApplication>();
            this.ZALSAVEXApplications1 = new HashSet<ZALSAVEXApplication>();
            this.ZALSAVEXApplicationUserRights = new HashSet<ZALSAVEXApplicationUserRight>();
            this.RelatedCalls = new HashSet<RelatedCall>();
            this.RelatedCalls1 = new HashSet<RelatedCall>();
            this.Notifications = new HashSet<Notification>();
            this.Notifications1 = new HashSet<Notification>();
            this.CategoryPriorities = new HashSet<CategoryPriority>();
            this.CategoryPriorities1 = new HashSet<CategoryPriority>();
        }

        public int Id { get; set; }
        public string Surname { get; set; }
        public string MiddleName { get; set; }
        public string FirstName { get; set; }
        public string Initials { get; set; }
        public string FirstLetters { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string JobTitle { get; set; }
        public string ExternalId { get; set; }
        public bool IsApproved { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// IsAdministrator is a nullable bool, so it has three states. A test such as
        /// IsAdministrator == true treats null the same as false, while reading .Value on a null
        /// throws.
        /// </summary>
        public Nullable<bool> IsAdministrator { get; set; }
        public bool IsOnline { get; set; }
        public bool IsLockedOut { get; set; }
        public string LoginName { get; set; }
        /// <summary>
        /// EncryptedPassword, PasswordQuestion and PasswordAnswer are plain strings here. This
        /// class does no hashing, encryption or checking.
        /// </summary>
        public string EncryptedPassword { get; set; }
        public string PasswordQuestion { get; set; }
        public string PasswordAnswer { get; set; }
        public Nullable<System.DateTime> LastPasswordChangedOnAt { get; set; }
        /// <summary>
        /// The attempt counters start as null, not 0. Lifted arithmetic keeps them null, so
        /// FailedPasswordAttemptCount + 1 on a new user is still null. Code that counts failures
        /// must first treat null as 0, for example (count ?? 0) + 1 gives 1.
        /// </summary>
        public Nullable<int> FailedPasswordAttemptCount { get; set; }
        public Nullable<System.DateTime> FailedPasswordAttemptStartOnAt { get; set; }
        public Nullable<int> FailedPasswordAnswerAttemptCount { get; set; }
        public Nullable<System.DateTime> FailedPasswordAnswerAttemptStartOnAt { get; set; }
        public Nullable<System.DateTime> LastLoginOnAt { get; set; }
        public Nullable<System.DateTime> LastActiveOnAt { get; set; }
        public Nullable<System.DateTime> LastLockedOutOnAt { get; set; }
        public string Comment { get; set; }
        public System.DateTime CreatedOnAt { get; set; }
        public System.DateTime ModifiedOnAt { get; set; }
        public bool IsHeaderMenuShown { get; set; }
        public bool IsAccordionMenuShown { get; set; }
        /// <summary>
        /// A null DefaultGridPageSize means no page size is chosen. Whoever reads it must supply a
        /// fallback.
        /// </summary>
        public Nullable<int> DefaultGridPageSize { get; set; }
        public int CreatedByUserId { get; set; }
        public int ModifiedByUserId { get; set; }
        /// <summary>
        /// GuiCultureCode and DataCultureCode are kept apart from the GuiCulture and DataCulture
        /// navigations further down. Changing one does not change the other.
        /// </summary>
        public string GuiCultureCode { get; set; }
        public byte[] RowVersion { get; set; }
        public string DataCultureCode { get; set; }
        /// <summary>
        /// This Organisation is a free-text string, not a link to the Organisation class in this
        /// namespace.
        /// </summary>
        public string Organisation { get; set; }
        public string AdditionalPhone { get; set; }
        /// <summary>
        /// From here on, most entries are paired Has-Created and Has-Modified collections for each
        /// kind of record, matching the CreatedBy and ModifiedBy links those records carry.
        /// </summary>
        public virtual ICollection<CallHistoryOld> HasCreatedCallHistoryOldCalls { get; set; }
        public virtual ICollection<CallHistoryOld> HasModifiedCallHistoryOldCalls { get; set; }
        public virtual ICollection<Call> HasCreatedCalls { get; set; }
        public virtual ICollection<Call> HasModifiedCalls { get; set; }
        public virtual ICollection<Category> HasCreatedCategories { get; set; }
        public virtual ICollection<Category> HasModifiedCategories { get; set; }
        public virtual ICollection<ChangeRequest> HasCreatedChangeRequests { get; set; }
        public virtual ICollection<ChangeRequest> HasModifiedChangeRequests { get; set; }
        public virtual ICollection<Document> HasCreatedDocuments { get; set; }
        public virtual ICollection<Document> HasModifiedDocuments { get; set; }
        public virtual ICollection<Environment> HasCreatedEnvironments { get; set; }
        public virtual ICollection<Environment> HasModifiedEnvironments { get; set; }
        public virtual ICollection<GboPriority> HasCreatedGboPriorities { get; set; }
        public virtual ICollection<GboPriority> HasModifiedGboPriorities { get; set; }
        public virtual ICollection<Organisation> HasCreatedOrganisations { get; set; }
        public virtual ICollection<Organisation> HasModifiedOrganisations { get; set; }
        public virtual ICollection<Priority> HasCreatedPriorities { get; set; }
        public virtual ICollection<Priority> HasModifiedPriorities { get; set; }
        public virtual ICollection<Reason> HasCreatedReasons { get; set; }
        public virtual ICollection<Reason> HasModifiedReasons { get; set; }
        public virtual ICollection<User> HasCreatedSiliconUsers { get; set; }
        /// <summary>
        /// CreatedBy and ModifiedBy are single User references with no initial value. They stay
        /// null until they are set or loaded.
        /// </summary>
        public virtual User CreatedBy { get; set; }
        public virtual ICollection<User> HasModifiedSiliconUsers { get; set; }
        public virtual User ModifiedBy { get; set; }
        public virtual ICollection<Source> HasCreatedSources { get; set; }
        public virtual ICollection<Status> HasCreatedStatuses { get; set; }
        public virtual ICollection<Status> HasModifiedStatuses { get; set; }
        public virtual ICollection<Subcategory> HasCreatedSubcategories { get; set; }
        public virtual ICollection<Subcategory> HasModifiedSubcategories { get; set; }
        public virtual ICollection<Version> HasModifiedVersions { get; set; }
        public virtual ICollection<Source> HasModifiedSources { get; set; }
        public virtual ICollection<Version> HasCreatedVersions { get; set; }
        public virtual ICollection<GboType> HasCreatedGboTypes { get; set; }
        public virtual ICollection<GboType> HasModifiedGboTypes { get; set; }
        public virtual ICollection<SiliconCulture> HasCreatedCultures { get; set; }
        public virtual ICollection<SiliconCulture> HasModifiedCultures { get; set; }
        /// <summary>
        /// GuiCulture and DataCulture are SiliconCulture objects, and that class lists users back
        /// through UserGuiCultures and UserDataCultures.
        /// </summary>
        public virtual SiliconCulture GuiCulture { get; set; }
        public virtual SiliconCulture DataCulture { get; set; }
        public virtual ICollection<CallGridView> CallGridViews { get; set; }
        public virtual ICollection<CallGridView> CallGridViews_2 { get; set; }
        public virtual ICollection<ZALSAVEXApplication> ZALSAVEXApplications { get; set; }
        public virtual ICollection<ZALSAVEXApplication> ZALSAVEXApplications1 { get; set; }
        /// <summary>
        /// ZALSAVEXApplicationUserRights is the only unpaired application collection here.
        /// </summary>
        public virtual ICollection<ZALSAVEXApplicationUserRight> ZALSAVEXApplicationUserRights { get; set; }
        public virtual ICollection<RelatedCall> RelatedCalls { get; set; }
        public virtual ICollection<RelatedCall> RelatedCalls1 { get; set; }
        public virtual ICollection<Notification> Notifications { get; set; }
        public virtual ICollection<Notification> Notifications1 { get; set; }
        public virtual ICollection<CategoryPriority> CategoryPriorities { get; set; }
        public virtual ICollection<CategoryPriority> CategoryPriorities1 { get; set; }
    }
}
