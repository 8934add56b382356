using DrataFen.Zalsavex.ViewModels;
using Zalsavex.CallApplication.OutlookAddin.Models;

namespace DrataFen.Zalsavex.Classes
{
    /// <summary>
    /// State shared by the Meldingensysteem forms.
    /// </summary>
    public static class ZalsavexGlobals
    {
        /// <summary>
        /// Saved new-melding form, kept between captures until it is sent or reset.
        /// </summary>
        public static CreateNewMeldingViewModel CreateNewMeldingViewModel { get; set; }
        /// <summary>
        /// Saved add-to-existing form, kept the same way.
        /// </summary>
        public static AddToExistingMeldingViewModel AddToExistingMeldingViewModel { get; set; }
        public static UserLookupModel CurrentUser { get; set; }
        public static int? CurrentUserId { get; set; }
        public static bool CurrentUserHasSupplierOrZalsavexSupportRight { get; set; }
    }
}
