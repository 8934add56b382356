using System;
using System.Windows;

namespace DrataFen.Windows
{
    /// <summary>
    /// Annotates a screenshot and saves, copies or e-mails it.
    /// </summary>
    public partial class EditorWindow : Window
    {
        /// <summary>
        /// Works on a copy of image; the caller disposes it right after.
        /// </summary>
        public EditorWindow(System.Drawing.Image image)
        {
            throw new NotImplementedException();
        }
    }
}
