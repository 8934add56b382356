// Stand-in for DesktopToast: ToastRequest and ToastManager.CheckInstallShortcut. Installing a Start-menu shortcut
// is a Windows shell action that cannot run here, so the check only reports whether the shortcut is already there.
using System;
using System.IO;
using System.Threading.Tasks;

namespace DesktopToast
{
    public class ToastRequest
    {
        public string ToastXml { get; set; }
        public string ShortcutFileName { get; set; }
        public string ShortcutTargetFilePath { get; set; }
        public string AppId { get; set; }
        public Guid ActivatorId { get; set; }
    }

    public static class ToastManager
    {
        public static Task<bool> CheckInstallShortcut(ToastRequest request)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), request.ShortcutFileName);
            return Task.FromResult(File.Exists(path));
        }
    }
}
