/*
 * Helpers for an Outlook add-in that work on mail items. They make file names acceptable to
 * SharePoint, turn a mail into .msg bytes through a temporary file, read sender and recipient SMTP
 * addresses and domains, and move a mail to a folder named by a backslash-separated path. The
 * methods share no state. The only thread between them is the temporary file path used during
 * serialisation.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace Zalsavex.CallApplication.OutlookAddin.Classes
{
    public static class MailFile
    {
        /// <summary>
        /// Maps each character that the platform reports as invalid in file names to the replace
        /// character, so the length is kept; on Windows "a:b" becomes "a_b".
        /// </summary>
        private static string GetSafeFileName(string name, char replace = '_')
        {
            var invalids = System.IO.Path.GetInvalidFileNameChars();
            return new String(name.Select(c => invalids.Contains(c) ? replace : c).ToArray());
        }
        /// <summary>
        /// Extension method: null or empty input is returned unchanged, and a longer string keeps
        /// its first maxLength characters. A negative maxLength on a non-empty string makes
        /// Substring throw.
        /// </summary>
        public static string Truncate(this string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value)) return value;
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }
        public static byte[] GetBytesFromMailItem(MailItem mailItem)
        {
            // The same file name in the temp folder is used by every call. A leftover copy is
            // deleted first so SaveAs writes a fresh file, and the copy is deleted again once its
            // bytes are in memory.
            string tempPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), @"currentSubProjectMail.msg");
            if (File.Exists(tempPath))
                File.Delete(tempPath);

            mailItem.SaveAs(tempPath, OlSaveAsType.olMSG);
            byte[] returnVal = File.ReadAllBytes(tempPath);

            if (File.Exists(tempPath))
                File.Delete(tempPath);

            return returnVal;
        }

        /// <summary>
        /// Steps run in this order: invalid characters become '_', the text is cut to 120
        /// characters, a leading '_' gets a '-' prefix, the listed characters become spaces, and
        /// the ends are trimmed. For example, "_a#b" becomes "-_a b". Trimming comes after
        /// truncation, so spaces from the replacements can shorten the result below 120.
        /// </summary>
        public static string CreateSafeSharepointFilename(string filename)
        {
            var safeFilename = GetSafeFileName(filename, '_');
            safeFilename = safeFilename.Truncate(120);
            if (safeFilename.StartsWith("_"))
            {
                // The prefix is added after truncation, so the name can grow to 121 characters.
                safeFilename = "-" + safeFilename;
            }
            safeFilename = safeFilename.Replace("~", " ");
            safeFilename = safeFilename.Replace("#", " ");
            safeFilename = safeFilename.Replace("&", " ");
            safeFilename = safeFilename.Replace("*", " ");
            safeFilename = safeFilename.Replace("{", " ");
            safeFilename = safeFilename.Replace("}", " ");
            safeFilename = safeFilename.Replace("\\", " ");
            safeFilename = safeFilename.Replace(":", " ");
            safeFilename = safeFilename.Replace("<", " ");
            safeFilename = safeFilename.Replace(">", " ");
            safeFilename = safeFilename.Replace("?", " ");
            safeFilename = safeFilename.Replace("/", " ");
            safeFilename = safeFilename.Replace("+", " ");
            safeFilename = safeFilename.Replace("|", " ");
            safeFilename = safeFilename.Replace("\"", " ");
            safeFilename = safeFilename.Trim();
            return safeFilename;
        }

        private static string GetSenderEmailAddress(MailItem mail)
        {
            AddressEntry sender = mail.Sender;
            string email = "";

            // For Exchange senders, the primary SMTP address comes from the ExchangeUser, and an
            // empty string is returned when none is found. Other sender types use
            // SenderEmailAddress directly.
            if (sender.AddressEntryUserType ==
                OlAddressEntryUserType.olExchangeUserAddressEntry
                || sender.AddressEntryUserType ==
                OlAddressEntryUserType.olExchangeRemoteUserAddressEntry)
            {
                //Use the ExchangeUser object PrimarySMTPAddress
                ExchangeUser exchUser = sender.GetExchangeUser();
                if (exchUser != null)
                {
                    email = exchUser.PrimarySmtpAddress;
                }
            }
            else
            {
                email = mail.SenderEmailAddress;
            }
            return email;
        }

        private static List<string> GetRecipientsEmailAddresses(MailItem mail)
        {
            const string PR_SMTP_ADDRESS =
     "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";

            List<string> recipientsEmailAddresses = new List<string>();
            {
                // Reads the property named by PR_SMTP_ADDRESS through each recipient's
                // PropertyAccessor, adding one entry per recipient in collection order.
                foreach (Recipient recipient in mail.Recipients)
                {
                    PropertyAccessor pa = recipient.PropertyAccessor;
                    string smtpAddress = pa.GetProperty(PR_SMTP_ADDRESS).ToString();
                    recipientsEmailAddresses.Add(smtpAddress);
                }
            }
            return recipientsEmailAddresses;
        }
        private static List<string> GetRecipientsMailDomains(List<string> mailAddresses)
        {
            List<string> result = new List<string>();
            foreach (var item in mailAddresses)
            {
                // Keeps the part between the first and second '@'. An address with no '@' throws
                // IndexOutOfRangeException.
                result.Add(item.Split('@')[1]);
            }
            return result;
        }

        private static void MoveMailItemToDestinationFolder(Microsoft.Office.Interop.Outlook.Application application, MailItem item, string destinationFolderPath)
        {
            try
            {
                NameSpace nameSpace = application.GetNamespace("MAPI");
                MAPIFolder destinationFolder = null;

                // The first segment is looked up among the namespace's top-level folders and each
                // later segment among the previous folder's subfolders; "Box\Inbox\Done" descends
                // three levels.
                List<string> pad = destinationFolderPath.Split('\\').ToList();
                for (int i = 0; i < pad.Count(); i++)
                {
                    if (i == 0)
                    {
                        destinationFolder = nameSpace.Folders[pad[i]];
                    }
                    else
                    {
                        destinationFolder = destinationFolder.Folders[pad[i]];
                    }
                }
                item.Move(destinationFolder);
            }
            catch (System.Exception)
            {
            }
        }

    }
}
