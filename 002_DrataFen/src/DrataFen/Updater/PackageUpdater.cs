using DrataFen.Enums;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Threading.Tasks;

namespace DrataFen.Updater
{
    /// <summary>
    /// Checks for and installs new versions.
    /// </summary>
    public static class PackageUpdater
    {
        public static Task<(UpdateState, Version)> CheckForUpdateZalsavex()
        {
            throw new NotImplementedException();
        }

        public static Task ApplyUpdate(Version latest, ProgressDialogController controller)
        {
            throw new NotImplementedException();
        }
    }
}
