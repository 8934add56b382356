/*
 * Each record carries one application id and one user id, with navigation properties to the
 * matching ZALSAVEXApplication and User, which stay null until assigned.
 */
using System;

namespace Zalsavex.CallApplication.Model
{
    public class ZALSAVEXApplicationUserRight
    {
        #region properties
        public int Id { get; set; }
        public int ZALSAVEXApplicationId { get; set; }
        public int UserId { get; set; }
        public Byte[] RowVersion { get; set; } // Concurrency Control
        #endregion

        #region navigation properties
        public virtual User User { get; set; }
        public virtual ZALSAVEXApplication ZALSAVEXApplication { get; set; }
        #endregion
    }
}
