/*
 * A culture entry whose key is its string Code, with a name, audit fields and two user
 * collections. Those collections list the users who use this culture for the GUI and for data. The
 * constructor creates both collections empty.
 */
using System;
using System.Collections.Generic;

namespace Zalsavex.CallApplication.Model
{
    public class SiliconCulture
    {
        public SiliconCulture()
        {
            this.UserDataCultures = new HashSet<User>();
            this.UserGuiCultures = new HashSet<User>();
        }
    
        /// <summary>
        /// Code is the only identifying value here; there is no numeric Id. User has GuiCultureCode
        /// and DataCultureCode string properties beside navigations of this type.
        /// </summary>
        public string Code { get; set; }
        public string Name { get; set; }
        public byte[] RowVersion { get; set; }
        public System.DateTime CreatedOnAt { get; set; }
        public System.DateTime ModifiedOnAt { get; set; }
        public int CreatedByUserId { get; set; }
        public int ModifiedByUserId { get; set; }
        public virtual User CreatedBy { get; set; }
        public virtual User ModifiedBy { get; set; }
        public virtual ICollection<User> UserDataCultures { get; set; }
        public virtual ICollection<User> UserGuiCultures { get; set; }
    }
}
