/*
 * An organisation record with a name, description, role id, optional type, two flags and
 * creator/modifier links. It also has four collections of records that belong to or refer to it.
 * The constructor starts each collection empty. The flags are left at false.
 */
using System;
using System.Collections.Generic;

namespace Zalsavex.CallApplication.Model
{
    public class Organisation
    {
        public Organisation()
        {
            this.CallHistoryOldCalls = new HashSet<CallHistoryOld>();
            this.Calls = new HashSet<Call>();
            // Users holds CallApplicationUser instances, not the User type used by CreatedBy and
            // ModifiedBy. The two kinds of user are separate.
            this.Users = new HashSet<CallApplicationUser>();
            this.CallGridViews = new HashSet<CallGridView>();
        }
    
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public System.DateTime CreatedOnAt { get; set; }
        public int CreatedByUserId { get; set; }
        public System.DateTime ModifiedOnAt { get; set; }
        public int ModifiedByUserId { get; set; }
        public byte[] RowVersion { get; set; }
        /// <summary>
        /// RoleId has no navigation property in this class, so the role it names cannot be reached
        /// from here.
        /// </summary>
        public int RoleId { get; set; }
        public Nullable<short> TypeInt { get; set; }
        /// <summary>
        /// Neither flag is set in the constructor, so a new Organisation is not a member and not
        /// active until code sets them.
        /// </summary>
        public bool IsZALSAVEXMember { get; set; }
        public bool IsActive { get; set; }
        
        public virtual ICollection<CallHistoryOld> CallHistoryOldCalls { get; set; }
        public virtual ICollection<Call> Calls { get; set; }
        public virtual User CreatedBy { get; set; }
        public virtual User ModifiedBy { get; set; }
        public virtual ICollection<CallApplicationUser> Users { get; set; }
        public virtual ICollection<CallGridView> CallGridViews { get; set; }
    }
}
