/*
 * Adds the Outlook mail being handled to BaseViewModel. Setting it raises a change notice so bound
 * views refresh.
 */
using Microsoft.Office.Interop.Outlook;
using System.Windows;
using Zalsavex.CallApplication.OutlookAddin.IssueListMail;

namespace Zalsavex.CallApplication.OutlookAddin.ViewModels
{
    public class BaseMailViewModel : BaseViewModel
    {
        private MailItem currentMailItem;

        public MailItem CurrentMailItem
        {
            get { return currentMailItem; }
            set
            {
                currentMailItem = value;
                OnPropertyChanged("CurrentMailItem");
            }
        }
    }
}
