// Stand-in for Microsoft.Office.Interop.Outlook: the mail types that MailFile.cs, BaseMailViewModel.cs and
// CreateIssueFromMailViewModel.cs use, and Application.CreateItem. Outlook cannot run here: a MailItem keeps its
// fields, SaveAs writes the mail as a small text (MIME-header) file, Display and Move leave it as it is.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType
    {
        olMailItem = 0
    }

    public enum OlBodyFormat
    {
        olFormatHTML = 2
    }

    public enum OlSaveAsType
    {
        olMSG = 3
    }

    public enum OlMailRecipientType
    {
        olTo = 1,
        olCC = 2
    }

    public enum OlAddressEntryUserType
    {
        olExchangeUserAddressEntry = 0,
        olExchangeRemoteUserAddressEntry = 5
    }

    public class Application
    {
        private readonly NameSpace mapi = new NameSpace();

        public NameSpace GetNamespace(string Type) => mapi;

        public object CreateItem(OlItemType ItemType) => new MailItem();
    }

    public class NameSpace
    {
        public Folders Folders { get; } = new Folders();
    }

    public class MAPIFolder
    {
        public Folders Folders { get; } = new Folders();
    }

    public class Folders
    {
        private readonly Dictionary<object, MAPIFolder> folders = new Dictionary<object, MAPIFolder>();

        public MAPIFolder this[object Index]
        {
            get
            {
                // A name that is not found makes and keeps a new empty folder here. Outlook raises
                // an error for a folder that does not exist.
                if (!folders.TryGetValue(Index, out var folder))
                    folders[Index] = folder = new MAPIFolder();
                return folder;
            }
        }
    }

    public class ExchangeUser
    {
        public string PrimarySmtpAddress { get; internal set; }
    }

    public class AddressEntry
    {
        public string Address { get; set; }
        public OlAddressEntryUserType AddressEntryUserType { get; set; }

        /// <summary>
        /// Returns an ExchangeUser whatever the entry type, with Address as its SMTP address.
        /// Outlook returns null when the entry is not an Exchange user.
        /// </summary>
        public ExchangeUser GetExchangeUser() => new ExchangeUser { PrimarySmtpAddress = Address };
    }

    public class PropertyAccessor
    {
        private readonly Dictionary<string, object> properties;

        internal PropertyAccessor(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object GetProperty(string SchemaName) => properties[SchemaName];
    }

    public class Recipient
    {
        public int Type { get; set; }
        public string Address { get; internal set; }

        public PropertyAccessor PropertyAccessor => new PropertyAccessor(new Dictionary<string, object>
        {
            ["http://schemas.microsoft.com/mapi/proptag/0x39FE001E"] = Address
        });
    }

    public class Recipients : IEnumerable
    {
        private readonly List<Recipient> items = new List<Recipient>();

        public Recipient Add(string Name)
        {
            var recipient = new Recipient { Address = Name, Type = (int)OlMailRecipientType.olTo };
            items.Add(recipient);
            return recipient;
        }

        /// <summary>
        /// Counts a recipient as resolved when its address contains '@'. Outlook looks each one up
        /// in the address book instead.
        /// </summary>
        public bool ResolveAll() => items.TrueForAll(r => r.Address.Contains("@"));

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class Attachments
    {
        internal readonly List<object> Sources = new List<object>();

        public void Add(object Source) => Sources.Add(Source);
    }

    public class MailItem
    {
        public string Subject { get; set; }
        public OlBodyFormat BodyFormat { get; set; }
        public string Body { get; set; }
        public string HTMLBody { get; set; }
        public AddressEntry Sender { get; set; }
        public string SenderEmailAddress => Sender?.Address;
        public Recipients Recipients { get; } = new Recipients();
        public Attachments Attachments { get; } = new Attachments();

        public MailItem ReplyAll()
        {
            var reply = new MailItem { Subject = "RE: " + Subject, BodyFormat = BodyFormat, Body = Body, HTMLBody = HTMLBody };
            if (Sender != null)
                reply.Recipients.Add(Sender.Address);
            foreach (Recipient r in Recipients)
                reply.Recipients.Add(r.Address).Type = r.Type;
            return reply;
        }

        public void SaveAs(string Path, object Type)
        {
            var recipients = Recipients.Cast<Recipient>().ToList();
            var text = new StringBuilder();
            text.Append("From: ").Append(SenderEmailAddress).Append("\r\n");
            text.Append("To: ").Append(string.Join(", ", recipients.Where(r => r.Type != (int)OlMailRecipientType.olCC).Select(r => r.Address))).Append("\r\n");
            text.Append("Cc: ").Append(string.Join(", ", recipients.Where(r => r.Type == (int)OlMailRecipientType.olCC).Select(r => r.Address))).Append("\r\n");
            text.Append("Subject: ").Append(Subject).Append("\r\n");
            foreach (var source in Attachments.Sources)
                text.Append("X-Attachment: ").Append(source).Append("\r\n");
            text.Append("Content-Type: ").Append(BodyFormat == OlBodyFormat.olFormatHTML ? "text/html" : "text/plain").Append("; charset=utf-8\r\n\r\n");
            text.Append(BodyFormat == OlBodyFormat.olFormatHTML ? HTMLBody : Body);
            File.WriteAllText(Path, text.ToString());
        }

        public object Move(MAPIFolder DestFldr) => this;

        public void Display(object Modal)
        {
        }
    }
}
