/*
 * Plain data holders for lookup data: CallItemInfoViewModel groups choice lists and flags, and
 * CallItemInfoLookupItem is one choice with an id, a title and a display text.
 */
using System.Collections.Generic;
using Zalsavex.CallApplication.Model;
using Zalsavex.CallApplication.OutlookAddin.Models;

namespace Zalsavex.CallApplication.OutlookAddin.IssueListMail
{
    public class CallItemInfoViewModel
    {
        public List<string> StatusChoices { get; set; }
        public List<CallItemInfoLookupItem> CategoryChoices { get; set; }
        public List<CallItemInfoLookupItem> VersionChoices { get; set; }
        public List<CallItemInfoLookupItem> EnvironmentChoices { get; set; }
        public List<CallApplicationUser> AssignedToEmployees { get; set; }
        public bool HasApplicationField { get; set; }
        public bool IsEnvironmentLookup { get; set; }
        public bool IsVersionLookup { get; set; }
    }

    public class CallItemInfoLookupItem
    {
        public int Id { get; set; }        
        public string Title { get; set; }
        public string ParentTitle { get; set; }
        public int SpecialId { get; set; }
        /// <summary>
        /// Joins the parent and the title when a parent exists, for example ParentTitle "Web" and
        /// Title "Login" give "Web - Login". A null or empty ParentTitle gives Title alone.
        /// </summary>
        public string DisplayTitle
        {
            get
            {
                if(string.IsNullOrEmpty(ParentTitle))
                {
                    return Title;
                }
                return ParentTitle + " - " + Title;
            }
        }
    }
}
