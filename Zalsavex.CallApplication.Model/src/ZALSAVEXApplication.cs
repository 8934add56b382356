/*
 * Describes one application record: scalar properties for identity, audit fields, activity and
 * visibility flags and an email address, plus navigation properties to its calls, environments,
 * versions, user rights, category priorities and its creating and modifying users.
 */
using System;
using System.Collections.Generic;

namespace Zalsavex.CallApplication.Model
{
    // The Application
    public class ZALSAVEXApplication
    {
        #region properties
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime CreatedOnAt { get; set; }
        public int CreatedByUserId { get; set; }
        public DateTime ModifiedOnAt { get; set; }
        public int ModifiedByUserId { get; set; }
        public Byte[] RowVersion { get; set; } // Concurrency Control
        public Boolean IsActive { get; set; }
        public Boolean IsOnlyVisibleForZALSAVEXMember { get; set; }
        public string ZALSAVEXEmailAddress { get; set; }
        #endregion

        #region Navigation properties
        public virtual ICollection<Call> Calls { get; set; }
        public virtual ICollection<Environment> Environments { get; set; }
        /// <summary>
        /// Unlike the collections, these two are not set by the constructor and stay null until
        /// assigned.
        /// </summary>
        public virtual User CreatedBy { get; set; }
        public virtual User ModifiedBy { get; set; }
        public virtual ICollection<Version> Versions { get; set; }
        public virtual ICollection<ZALSAVEXApplicationUserRight> ZALSAVEXApplicationUserRights { get; set; }
        public virtual ICollection<CategoryPriority> CategoryPriorities { get; set; }
        #endregion

        /// <summary>
        /// Gives each of the five collection properties an empty HashSet, so items can be added to
        /// a new instance without null checks; the setters still allow null to be assigned later.
        /// </summary>
        public ZALSAVEXApplication()
        {
            Calls = new HashSet<Call>();
            Environments = new HashSet<Environment>();
            Versions = new HashSet<Version>();
            ZALSAVEXApplicationUserRights = new HashSet<ZALSAVEXApplicationUserRight>();
            CategoryPriorities = new HashSet<CategoryPriority>();
        }
    }
}
